using UnityEngine;

/// <summary>
/// The mode picked on the start screen: 1, 2 or 3.
/// </summary>
public class StartScript : MonoBehaviour {
	public static int state;
}
