using UnityEngine;

/// <summary>
/// Shares the game's link on Facebook through its web share dialog.
/// </summary>
public class ShareFBScript : MonoBehaviour {
	public string link;

	public bool HasConnection() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void ShareFB() {
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + System.Uri.EscapeDataString(link));
	}
}
