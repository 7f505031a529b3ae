// Stand-in for the Unity engine (not the engine itself): objects, components and their life cycle
// as the game's scripts use them. Nothing is drawn; Host.cs runs the frames and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;
		internal bool doomed;

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
				return !a == !b;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		internal Object Clone() {
			return (Object)MemberwiseClone();
		}

		/// <summary>
		/// The rotation argument is ignored and the original must be a GameObject, unlike Unity,
		/// which applies the rotation and can also clone a component together with its object.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = ((GameObject)original).Copy();
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.Wake();
			return copy;
		}

		public static void Destroy(Object obj) {
			obj.doomed = true;
			Host.doomed.Add(obj);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public bool activeSelf { get; private set; }

		public GameObject(string name) {
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component {
			if (includeInactive || activeInHierarchy) {
				found.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children) {
					child.gameObject.Collect(found, includeInactive);
				}
			}
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was && !activeInHierarchy) {
				Sleep();
			} else if (!was) {
				Wake();
			}
		}

		// Awake (once) then OnEnable for each behaviour, then the active children.
		internal void Wake() {
			if (Host.building || !activeInHierarchy) {
				return;
			}
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				if (!b.awake) {
					b.awake = true;
					b.Call("Awake");
				}
				if (b.enabled && activeInHierarchy) {
					b.Call("OnEnable");
				}
			}
			foreach (Transform child in transform.children.ToList()) {
				child.gameObject.Wake();
			}
		}

		internal void Sleep() {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				b.Disable();
			}
			foreach (Transform child in transform.children.ToList()) {
				if (child.gameObject.activeSelf) {
					child.gameObject.Sleep();
				}
			}
		}

		internal void Bury() {
			foreach (Transform child in transform.children.ToList()) {
				child.gameObject.Bury();
			}
			foreach (Component c in components) {
				if (c is MonoBehaviour b && b.awake) {
					b.Call("OnDestroy");
				}
				c.destroyed = true;
			}
			destroyed = true;
			Host.objects.Remove(this);
		}

		internal GameObject Copy() {
			GameObject copy = new GameObject(name);
			copy.activeSelf = activeSelf;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.eulerAngles = transform.eulerAngles;
			foreach (Component c in components) {
				if (!(c is Transform)) {
					Component k = (Component)c.Clone();
					k.gameObject = copy;
					copy.components.Add(k);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Copy().transform.Attach(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awake;
		internal bool started;

		internal void Call(string method) {
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) {
				((Action)Delegate.CreateDelegate(typeof(Action), this, m))();
			}
		}

		internal void Disable() {
			if (awake && enabled) {
				Call("OnDisable");
			}
			Host.routines.RemoveAll(r => r.owner == this);
		}

		public void StartCoroutine(IEnumerator routine) {
			Host.Run(this, routine);
		}
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;

		// Setting the parent keeps the world position.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				Attach(value);
				position = world;
			}
		}

		internal void Attach(Transform p) {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = p;
			if (p != null) {
				p.children.Add(this);
			}
		}

		Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		/// <summary>
		/// World position only adds parent positions scaled by parent scales and ignores
		/// eulerAngles, unlike Unity, where a parent's rotation also turns its children's offsets.
		/// </summary>
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set {
				if (parentTransform == null) {
					localPosition = value;
				} else {
					Vector3 s = parentTransform.lossyScale;
					Vector3 d = value - parentTransform.position;
					localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
				}
			}
		}

		/// <summary>
		/// Adds the angles to eulerAngles, unlike Unity, which composes the rotation about the
		/// object's own axes.
		/// </summary>
		public void Rotate(float x, float y, float z) {
			eulerAngles = eulerAngles + new Vector3(x, y, z);
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}
}
