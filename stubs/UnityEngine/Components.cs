// Stand-in for the Unity engine (not the engine itself): the built-in components and assets that
// the game's scripts use. Nothing is drawn or played: renderers and sources only keep what they
// were given, for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Renderer : Component {
		public Bounds bounds;
		public string sortingLayerName;
		public int sortingOrder;
		public Material material;
	}

	public class MeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
	}

	public class Material : Object {
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		// Every clip played by any source, in order.
		public static readonly List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) {
			played.Add(clip);
		}
	}

	public class Animator : Behaviour {
		public readonly List<string> triggers = new List<string>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetTrigger(string name) {
			triggers.Add(name);
		}

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public float GetFloat(string name) {
			float value;
			return floats.TryGetValue(name, out value) ? value : 0;
		}
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public static Camera main {
			get { return Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		// Orthographic: the screen's height spans twice orthographicSize world units.
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = 2 * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public class Collider2D : Behaviour {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}
}
