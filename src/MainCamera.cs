using UnityEngine;

public class MainCamera : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	void Start () {
		// Half the screen height at 100 pixels per unit, e.g. 1136 pixels gives 5.68.
		camera.orthographicSize = Screen.height / 100.00f / 2f;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
