// The start: plays the host's part for the game on the engine stand-in. It builds the scenes
// (Scenes.cs), runs frames, feeds touches and keys as the device would and prints the screen.
using UnityEngine;
using Spriter2Unity.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Program {
	/// <summary>
	/// Drag offsets in screen pixels, with y pointing up. Do adds one to the screen centre, so with
	/// a 640 by 1136 screen "up" drags from (320, 568) to (320, 668).
	/// </summary>
	static readonly Dictionary<string, Vector2> swipes = new Dictionary<string, Vector2> {
		{ "up", new Vector2(0, 100) }, { "down", new Vector2(0, -100) }, { "left", new Vector2(-100, 0) }, { "right", new Vector2(100, 0) }
	};
	/// <summary>
	/// Maps prefab names, with "(Clone)" removed, to the characters Board prints: lower case for a
	/// target, upper case for a piece. Board looks up every child of the board here with no
	/// fallback, so each child must have one of these names.
	/// </summary>
	static readonly Dictionary<string, char> symbols = new Dictionary<string, char> {
		{ "boxGray", '#' }, { "boxBlue", 'b' }, { "boxRed", 'r' }, { "boxYellow", 'y' }, { "circleBlue", 'B' }, { "circleRed", 'R' }, { "circleYellow", 'Y' }
	};
	/// <summary>
	/// These count how many loads, sounds and opened addresses Watch has already printed, so that
	/// each event is printed only once.
	/// </summary>
	static int loads, heard, opened;
	/// <summary>
	/// The last seen activeInHierarchy of the win panel, the lock panel and the no-connection
	/// notice, in the order of Watch's panels array.
	/// </summary>
	static bool[] shown = new bool[3];

	public static int Main(string[] args) {
		int mode, level;
		// The word "character" on its own prints the character scene. Any other run needs a mode
		// and a level as integers, followed by actions, as in "1 0 up next". The exit code is 2
		// for bad usage, 1 for an unknown action and 0 otherwise.
		if (args.Length == 1 && args[0] == "character") {
			ShowCharacter();
			return 0;
		}
		if (args.Length < 2 || !int.TryParse(args[0], out mode) || !int.TryParse(args[1], out level)) {
			Console.Error.WriteLine("usage: dotnet run --project example -- MODE LEVEL [ACTION...] | character");
			return 2;
		}
		Begin(mode, level);
		// LoadLevel in Begin only queues the scene, so this first Run performs the load and prints
		// the start screen before any action runs.
		Run();
		foreach (string action in args.Skip(2)) {
			Console.WriteLine("> " + action);
			if (!Do(action)) {
				Console.Error.WriteLine("unknown action: " + action);
				return 1;
			}
			// Every action is followed by running frames until idle, so its effects, tweens and
			// coroutines are done before the screen is printed again.
			Run();
		}
		return 0;
	}

	// Sets up the device and the stored values as the start screen leaves them, then loads the level.
	public static void Begin(int mode, int level) {
		// Do and Tap turn world positions into pixels from Screen.width and Screen.height, so the
		// resolution must be set before any touch.
		Screen.SetResolution(640, 1136, false);
		PlayerPrefs.SetInt("mute", 1);
		// Host.Load looks the scene name up in Host.scenes, so the builders must be registered
		// before the queued load runs.
		Scenes.Register();
		StartScript.state = mode;
		MainScript.level = level;
		Application.LoadLevel("MainScene");
	}

	public static bool Do(string action) {
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 d;
		if (swipes.TryGetValue(action, out d)) {
			// A swipe passes no object, so nothing is picked; only the start and end points count.
			EasyTouch.Touch(centre, new Vector2(centre.x + d.x, centre.y + d.y), null);
		} else if (action == "back") {
			Tap(Scenes.main.buttonBack);
		} else if (action == "reload") {
			Tap(Scenes.main.buttonReload);
		} else if (action == "next") {
			Tap(Scenes.main.buttonNext);
		} else if (action == "ok") {
			Tap(Scenes.lockPanel.buttonOk);
		} else if (action == "share") {
			Tap(Scenes.win.buttonFace);
		} else if (action == "offline") {
			// Nothing sets the reachability back, so the device stays offline for the rest of the
			// run.
			Application.internetReachability = NetworkReachability.NotReachable;
		} else if (action == "escape") {
			// The key counts for one frame only: Host.Frame clears Input.pressed at the end of the
			// next frame.
			Host.Press(KeyCode.Escape);
		} else {
			return false;
		}
		return true;
	}

	// A tap where the object is on the screen.
	public static void Tap(GameObject go) {
		Camera camera = Camera.main;
		// World units per pixel. With the camera's default orthographicSize of 5 and a height of
		// 1136, this is 10 / 1136, about 0.0088.
		float unit = 2 * camera.orthographicSize / Screen.height;
		Vector3 p = go.transform.position - camera.transform.position;
		// For ButtonBack at (-2, 4.5) with the camera at the origin, the tap lands at about (320 -
		// 227.2, 568 + 511.2) = (92.8, 1079.2).
		Vector2 at = new Vector2(Screen.width / 2f + p.x / unit, Screen.height / 2f + p.y / unit);
		// The start and end are the same point, and EasyTouch picks go only while it is active
		// with an enabled Collider2D.
		EasyTouch.Touch(at, at, go);
	}

	// The board's cells, rows top to bottom: # wall, b r y an empty target, B R Y a piece.
	public static string[] Board() {
		// The cell size is a third of the board's width. Scenes gives the board bounds 6 wide, so
		// each cell is 2 units.
		float size = Scenes.main.renderer.bounds.size.x / 3;
		char[,] cells = { { '.', '.', '.' }, { '.', '.', '.' }, { '.', '.', '.' } };
		// Enumerating a Transform gives its direct children, so only objects parented to the board
		// are read.
		foreach (Transform t in Scenes.main.transform) {
			char c = symbols[t.gameObject.name.Replace("(Clone)", "")];
			// For x = -2, 0 and 2 this gives columns 0, 1 and 2. For the row, y = 2 gives 0 (top)
			// and y = -2 gives 2 (bottom).
			int col = (int)Math.Round(t.position.x / size + 1);
			int row = (int)Math.Round(1 - t.position.y / size);
			// Inactive children and positions outside the 3 by 3 grid are skipped. A piece
			// overwrites whatever is in its cell, but a target fills only an empty one, so a piece
			// standing on a target shows as the piece.
			if (t.gameObject.activeSelf && row >= 0 && row < 3 && col >= 0 && col < 3 && (cells[row, col] == '.' || char.IsUpper(c))) {
				cells[row, col] = c;
			}
		}
		return Enumerable.Range(0, 3).Select(r => cells[r, 0] + " " + cells[r, 1] + " " + cells[r, 2]).ToArray();
	}

	public static int Count(string name) {
		// Counts only active objects under the board, since includeInactive is false, whose name
		// ends in "(Clone)", which Instantiate appends.
		return Scenes.main.gameObject.GetComponentsInChildren<Transform>(false).Count(t => t.gameObject.name == name + "(Clone)");
	}

	static void Run() {
		// Watch runs after each frame, so each event is stamped with the time of the frame it
		// appeared in.
		Host.RunUntilIdle(Watch);
		Show();
	}

	static void Say(string what) {
		// Time is shown with two decimals. Frames are 1/60 s apart, so frame 30 prints as 0.50s.
		Console.WriteLine("[{0:0.00}s] {1}", Host.time, what);
	}

	// What happens as it happens: scenes loaded, sounds, addresses opened, panels shown or hidden.
	static void Watch() {
		// This must be read before loads is updated below. On the frame of a load, the panel
		// states are only recorded, not reported, because the new scene's panels are new objects.
		bool loaded = loads != Scenes.loads;
		// Each loop resumes from the last index it printed and stops at the list's current end.
		for (; heard < AudioSource.played.Count; heard++) {
			Say("sound " + AudioSource.played[heard].name);
		}
		for (; opened < Application.openedURLs.Count; opened++) {
			Say("opened " + Application.openedURLs[opened]);
		}
		if (loaded) {
			loads = Scenes.loads;
			Say("scene " + Application.loadedLevelName + " loaded");
		}
		// The panels exist only in MainScene. The Scenes fields keep pointing at the last built
		// objects after the scene changes.
		if (Application.loadedLevelName == "MainScene") {
			GameObject[] panels = { Scenes.main.winScreen, Scenes.main.lockScreen, Scenes.win.dialogNoConnect };
			string[] names = { "win panel", "lock panel", "no-connection notice" };
			for (int i = 0; i < 3; i++) {
				if (!loaded && shown[i] != panels[i].activeInHierarchy) {
					Say(names[i] + (panels[i].activeInHierarchy ? " shows" : " hides"));
				}
				shown[i] = panels[i].activeInHierarchy;
			}
		}
	}

	static string Names(params GameObject[] sprites) {
		// Every object passed in must carry a tk2dSprite; the result is its current sprite names,
		// separated by spaces.
		return string.Join(" ", sprites.Select(s => s.GetComponent<tk2dSprite>().CurrentSpriteName));
	}

	static void Show() {
		Console.WriteLine("--- " + Application.loadedLevelName);
		if (Application.loadedLevelName == "MainScene") {
			MainScript main = Scenes.main;
			Console.WriteLine(main.textLevel.text + " | " + main.textMove.text + " | " + main.textPerfect.text);
			foreach (string row in Board()) {
				Console.WriteLine("  " + row);
			}
			Console.WriteLine("hints: " + Count("arrow") + " arrows, " + Count("block") + " blocks");
			if (main.winScreen.activeSelf) {
				WinScript win = Scenes.win;
				Console.WriteLine("win panel: " + win.textPerfect.text + "; stars " + Names(win.star1, win.star2, win.star3));
			}
			if (main.lockScreen.activeSelf) {
				Console.WriteLine("lock panel: " + Names(main.lockScreen) + "; OK button " + Names(Scenes.lockPanel.buttonOk));
			}
		} else {
			// Any scene other than MainScene is printed as the level-select screen, from the
			// LevelScripts that BuildState built last.
			foreach (LevelScript level in Scenes.levels) {
				Console.WriteLine("level " + level.textLevel.text + ": " + Names(level.gameObject) + ", collider " + (level.collider2D.enabled ? "on" : "off") + "; stars " + Names(level.star1, level.star2, level.star3));
			}
		}
	}

	// Loads the character, sets the trigger Jump and Speed 1.5, applies the material, runs a frame.
	public static AnimationTestScript Character() {
		Scenes.Register();
		Application.LoadLevel("CharacterScene");
		// With no callback, this only runs the load and the frames until every behaviour has had
		// its Start.
		Host.RunUntilIdle();
		AnimationTestScript character = Scenes.character;
		character.SetTrigger(AnimationTestScript.TriggerType.Jump);
		character.Speed = 1.5f;
		character.GetComponent<SpriterEntity>().ApplyMaterial();
		// Host.Frame runs Update once for every live behaviour, after the trigger, speed and
		// material are set.
		Host.Frame();
		return character;
	}

	static void ShowCharacter() {
		AnimationTestScript character = Character();
		Animator animator = character.GetComponent<Animator>();
		// Triggers are listed in the order SetTrigger added them, and GetFloat gives 0 for a name
		// that was never set.
		Console.WriteLine("animator: triggers " + string.Join(", ", animator.triggers) + "; Speed " + animator.GetFloat("Speed"));
		// includeInactive is true, so the inactive third part is listed too, marked as inactive.
		foreach (SpriteRenderer part in character.gameObject.GetComponentsInChildren<SpriteRenderer>(true)) {
			Console.WriteLine(part.gameObject.name + (part.gameObject.activeSelf ? "" : " (inactive)") + ": material " + part.material.name + ", sorting order " + part.sortingOrder);
		}
		// A destroyed component compares equal to null, so a SortingOrderUpdate destroyed on this
		// object reads as removed.
		Console.WriteLine("SortingOrderUpdate on the part without a renderer: " + (Scenes.rendererless.GetComponent<SortingOrderUpdate>() == null ? "removed" : "kept"));
	}
}
