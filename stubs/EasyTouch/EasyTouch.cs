// Replacement for EasyTouch, written for this game from its calls: the touch events its scripts
// subscribe to, fed by the host (the example, acting as the device's touch screen).
using System;
using UnityEngine;

public class EasyTouch {
	public static event Action<Gesture> On_TouchStart;
	public static event Action<Gesture> On_TouchDown;
	public static event Action<Gesture> On_TouchUp;

	// One touch from a start to an end point (screen pixels) over an object, which is picked only
	// while it is active with an enabled Collider2D.
	public static void Touch(Vector2 from, Vector2 to, GameObject under) {
		GameObject picked = under != null && under.activeInHierarchy && under.collider2D != null && under.collider2D.enabled ? under : null;
		if (On_TouchStart != null) {
			On_TouchStart(new Gesture(from, picked));
		}
		if (On_TouchDown != null) {
			On_TouchDown(new Gesture(to, picked));
		}
		if (On_TouchUp != null) {
			On_TouchUp(new Gesture(to, picked));
		}
	}
}

public class Gesture {
	public Vector2 position;
	public GameObject pickObject;

	public Gesture(Vector2 position, GameObject pickObject) {
		this.position = position;
		this.pickObject = pickObject;
	}

	// z is the distance from the camera, or the world z when worldZ is true.
	public Vector3 GetTouchToWordlPoint(float z, bool worldZ) {
		Camera camera = Camera.main;
		return camera.ScreenToWorldPoint(new Vector3(position.x, position.y, worldZ ? z - camera.transform.position.z : z));
	}
}
