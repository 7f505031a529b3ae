// Stand-in for the Unity engine (not the engine itself): the frame loop, simulated time,
// coroutines and scene loading that the engine runs, with the calls a host (the example) needs to
// register scenes, run frames and press keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace UnityEngine {
	public static class Host {
		public const float frameTime = 1f / 60f;
		public static int frame;
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static bool building;
		internal static string pendingLoad;

		public static float time { get { return frame * frameTime; } }

		// Nothing left to do: no tween running, no coroutine waiting, no load or key pending and
		// no behaviour waiting for its Start.
		public static bool idle {
			get { return Tween.running.Count == 0 && routines.Count == 0 && pendingLoad == null && Input.pressed == null && !Live().Any(b => !b.started); }
		}

		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name);
			objects.Remove(go);
			return go;
		}

		public static void Press(KeyCode key) {
			Input.pressed = key;
		}

		public static void RunUntilIdle(Action afterEachFrame = null) {
			for (int i = 0; i < 100000 && !idle; i++) {
				Frame();
				if (afterEachFrame != null) {
					afterEachFrame();
				}
			}
		}

		public static void Frame() {
			frame++;
			foreach (MonoBehaviour b in Live()) {
				if (!b.started && Ready(b)) {
					b.started = true;
					b.Call("Start");
				}
			}
			Tween.Advance(frameTime);
			foreach (MonoBehaviour b in Live()) {
				if (b.started && Ready(b)) {
					b.Call("Update");
				}
			}
			foreach (Routine r in routines.ToList()) {
				if (routines.Contains(r) && r.frame < frame && !(r.e.Current is YieldInstruction y && y.keepWaiting)) {
					Step(r);
				}
			}
			foreach (Object o in doomed.ToList()) {
				Kill(o);
			}
			doomed.Clear();
			Input.pressed = null;
			if (pendingLoad != null) {
				Load();
			}
		}

		static List<MonoBehaviour> Live() {
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(Ready).ToList();
		}

		static bool Ready(MonoBehaviour b) {
			return b.awake && b.enabled && !b.doomed && !b.destroyed && b.gameObject.activeInHierarchy;
		}

		internal static void Run(MonoBehaviour owner, IEnumerator e) {
			Routine r = new Routine { owner = owner, e = e };
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r) {
			r.frame = frame;
			if (!r.e.MoveNext()) {
				routines.Remove(r);
			}
		}

		static void Kill(Object o) {
			if (o.destroyed) {
				return;
			}
			if (o is GameObject go) {
				if (go.activeInHierarchy) {
					go.Sleep();
				}
				go.Bury();
				go.transform.Attach(null);
			} else {
				Component c = (Component)o;
				if (c is MonoBehaviour b) {
					if (c.gameObject.activeInHierarchy) {
						b.Disable();
					}
					if (b.awake) {
						b.Call("OnDestroy");
					}
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		// Every object of the current scene is destroyed, then the registered builder makes the
		// new scene's objects and sets their fields before any of them wakes.
		static void Load() {
			string name = pendingLoad;
			pendingLoad = null;
			foreach (GameObject go in objects.ToList()) {
				Kill(go);
			}
			routines.Clear();
			Tween.running.Clear();
			Application.loadedLevelName = name;
			building = true;
			scenes[name]();
			building = false;
			foreach (GameObject go in objects.ToList()) {
				if (go.transform.parent == null) {
					go.Wake();
				}
			}
		}
	}

	class Routine {
		public MonoBehaviour owner;
		public IEnumerator e;
		public int frame;
	}

	public class YieldInstruction {
		internal virtual bool keepWaiting { get { return false; } }
	}

	public class WaitForSeconds : YieldInstruction {
		readonly float until;

		public WaitForSeconds(float seconds) {
			until = Host.time + seconds;
		}

		internal override bool keepWaiting { get { return Host.time < until; } }
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly List<string> openedURLs = new List<string>();

		public static void LoadLevel(string name) {
			Host.pendingLoad = name;
		}

		/// <summary>
		/// Only records the address for the host to print, unlike Unity, which opens it in the
		/// system's browser.
		/// </summary>
		public static void OpenURL(string url) {
			openedURLs.Add(url);
		}
	}

	public enum NetworkReachability {
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Input {
		internal static KeyCode? pressed;

		public static bool GetKeyDown(KeyCode key) {
			return pressed == key;
		}
	}

	public enum KeyCode {
		None = 0,
		Escape = 27
	}

	public static class Screen {
		public static int width { get; private set; }
		public static int height { get; private set; }

		/// <summary>
		/// The fullscreen argument is ignored here, unlike Unity, which also switches between
		/// windowed and fullscreen.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in memory for one run, unlike Unity's PlayerPrefs, which are saved on
		/// the device and read back in later sessions.
		/// </summary>
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key) {
			int value;
			return values.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static void DeleteAll() {
			values.Clear();
		}
	}
}
