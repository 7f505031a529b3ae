using UnityEngine;

public class StateScript : MonoBehaviour {
	// The number of levels in each mode.
	public static int maxLevel = 3;
}
