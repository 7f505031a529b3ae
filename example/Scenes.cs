// The host's part: builds the objects of the game's scenes with the real scripts on them and every
// field they read set, as the engine would load the scenes. Art is a blank placeholder: sprites
// are names only.
using UnityEngine;
using Spriter2Unity.Runtime;
using System.Collections.Generic;

public static class Scenes {
	/// <summary>
	/// Each builder sets these fields to the objects it makes. After another load they still point
	/// at the old, destroyed objects.
	/// </summary>
	public static MainScript main;
	public static WinScript win;
	public static LockScript lockPanel;
	public static List<LevelScript> levels;
	public static AnimationTestScript character;
	public static GameObject rendererless;
	/// <summary>
	/// Each builder adds one here. Program.Watch compares this count with its own to notice that a
	/// scene was loaded.
	/// </summary>
	public static int loads;

	/// <summary>
	/// Every sprite shares this one collection, and Sprite looks each sprite name up in this list.
	/// </summary>
	static readonly tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData {
		spriteNames = new string[] {
			"main_bg", "button_back_normal", "button_back_press", "main_btn_reload", "main_btn_next", "main_btn_press",
			"main_bg_level_lock", "main_bg_level_full", "main_star_normal", "main_star_hide", "start_btn_normal",
			"start_btn_press", "state_normal", "state_lock", "state_start_normal", "state_start_hide"
		}
	};

	/// <summary>
	/// The indexer overwrites existing entries, so calling Register again, as Begin and Character
	/// both do, does no harm.
	/// </summary>
	public static void Register() {
		Host.scenes["MainScene"] = BuildMain;
		Host.scenes["StateScene"] = BuildState;
		Host.scenes["CharacterScene"] = BuildCharacter;
	}

	static GameObject Make(string name, float x, float y, GameObject parent) {
		GameObject go = new GameObject(name);
		// The position is set before parenting. Transform.parent keeps the world position, so x
		// and y are world coordinates for children too.
		go.transform.position = new Vector3(x, y, 0);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	static GameObject Sprite(string name, float x, float y, GameObject parent, string spriteName) {
		GameObject go = Make(name, x, y, parent);
		go.AddComponent<MeshRenderer>();
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.Collection = collection;
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
		return go;
	}

	static GameObject Button(string name, float x, float y, GameObject parent, string spriteName) {
		GameObject go = Sprite(name, x, y, parent, spriteName);
		// EasyTouch picks an object only if it has an enabled Collider2D, so only buttons can be
		// tapped.
		go.AddComponent<Collider2D>();
		return go;
	}

	static TextMesh Text(string name, float x, float y, GameObject parent) {
		GameObject go = Make(name, x, y, parent);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	static GameObject Prefab(string name, bool animated) {
		// Host.Prefab takes the object out of Host.objects, so the prefab is never woken, updated
		// or destroyed with the scene; only its clones take part.
		GameObject go = Host.Prefab(name);
		go.AddComponent<SpriteRenderer>();
		if (animated) {
			go.AddComponent<Animator>().enabled = false;
		}
		return go;
	}

	static void MakeCamera() {
		// The camera sits at the origin. Camera.main returns the first active object with a
		// Camera, which Program.Tap and Gesture use.
		GameObject go = Make("Main Camera", 0, 0, null);
		go.AddComponent<Camera>();
		go.AddComponent<MainCamera>();
	}

	static void BuildMain() {
		loads++;
		MakeCamera();
		GameObject board = Sprite("Board", 0, 0, null, "main_bg");
		// A width of 6 gives Program.Board a cell size of 2.
		board.renderer.bounds = new Bounds(Vector3.zero, new Vector3(6, 6, 0));
		board.AddComponent<AudioSource>();
		main = board.AddComponent<MainScript>();
		// The camera's view spans y from -5 to 5 in world units, so the texts and buttons sit near
		// its top and bottom edges.
		main.textLevel = Text("TextLevel", -1, 4, null);
		main.textMove = Text("TextMove", 0, -4, null);
		main.textPerfect = Text("TextPerfect", 0, -4.5f, null);
		main.buttonBack = Button("ButtonBack", -2, 4.5f, null, "button_back_normal");
		main.buttonReload = Button("ButtonReload", 1, 4.5f, null, "main_btn_reload");
		main.buttonNext = Button("ButtonNext", 2, 4.5f, null, "main_btn_next");
		main.boxGrayPrefab = Prefab("boxGray", false);
		main.boxBluePrefab = Prefab("boxBlue", false);
		main.boxRedPrefab = Prefab("boxRed", false);
		main.boxYellowPrefab = Prefab("boxYellow", false);
		main.circleBluePrefab = Prefab("circleBlue", true);
		main.circleRedPrefab = Prefab("circleRed", true);
		main.circleYellowPrefab = Prefab("circleYellow", true);
		main.arrow = Prefab("arrow", false);
		main.block = Prefab("block", false);
		main.audioClick = Clip("click");
		main.audioNextLevel = Clip("nextLevel");
		main.am1 = Clip("move1");
		main.am2 = Clip("move2");
		main.am3 = Clip("move3");
		main.am4 = Clip("move4");
		main.audioComplete = Clip("complete");

		// The win panel is built far above the camera's view, at y = 50, and its children are
		// placed around that height.
		GameObject winPanel = Sprite("WinPanel", 0, 50, null, "main_bg");
		winPanel.AddComponent<AudioSource>();
		win = winPanel.AddComponent<WinScript>();
		win.mainScript = main;
		win.star1 = Sprite("Star1", -1.5f, 50, winPanel, "main_star_hide");
		win.star2 = Sprite("Star2", 0, 50.5f, winPanel, "main_star_hide");
		win.star3 = Sprite("Star3", 1.5f, 50, winPanel, "main_star_hide");
		win.buttonFace = Button("ButtonFace", 0, 47, winPanel, "main_bg");
		win.textPerfect = Text("TextPerfect", 0, 49, winPanel);
		win.audioClick = Clip("click");
		win.dialogNoConnect = Sprite("DialogNoConnect", 0, 48, winPanel, "main_bg");
		win.shareFBScript = winPanel.AddComponent<ShareFBScript>();
		// ShareFB escapes this link into the query of the share address it opens.
		win.shareFBScript.link = "https://example.com/game";
		main.winScreen = winPanel;

		GameObject lockGo = Sprite("LockPanel", 0, 50, null, "main_bg_level_lock");
		lockGo.AddComponent<AudioSource>();
		lockPanel = lockGo.AddComponent<LockScript>();
		lockPanel.buttonOk = Button("ButtonOk", 0, 47, lockGo, "start_btn_normal");
		lockPanel.textOk = Text("TextOk", 0, 47, lockGo);
		lockPanel.audioClick = Clip("click");
		// During the build, Wake returns early, and the lock panel is inactive when the load wakes
		// the root objects. Its behaviours therefore do not Awake until it is shown.
		lockGo.SetActive(false);
		main.lockScreen = lockGo;
	}

	static void BuildState() {
		loads++;
		MakeCamera();
		levels = new List<LevelScript>();
		// One button per level. x = (i - 1) * 2 places three buttons at -2, 0 and 2.
		for (int i = 0; i < StateScript.maxLevel; i++) {
			GameObject button = Button("Level" + (i + 1), (i - 1) * 2, 0, null, "state_normal");
			LevelScript levelScript = button.AddComponent<LevelScript>();
			levelScript.level = i;
			// A level is locked when its index is above the stored value for this mode, such as
			// "openLevelState1". With nothing stored, GetInt gives 0, so only index 0 is open.
			levelScript.isLock = i > PlayerPrefs.GetInt("openLevelState" + StartScript.state);
			levelScript.textLevel = Text("Text", (i - 1) * 2, 0, button);
			// The three stars sit one unit below the button, at x offsets of -0.5, 0 and +0.5.
			levelScript.star1 = Sprite("Star1", (i - 1) * 2 - 0.5f, -1, button, "state_start_hide");
			levelScript.star2 = Sprite("Star2", (i - 1) * 2, -1, button, "state_start_hide");
			levelScript.star3 = Sprite("Star3", (i - 1) * 2 + 0.5f, -1, button, "state_start_hide");
			levels.Add(levelScript);
		}
	}

	// A character of Spriter parts: three with a renderer (one inactive) and one without.
	static void BuildCharacter() {
		loads++;
		// This scene has no camera; ShowCharacter prints objects and reads no screen positions.
		GameObject body = Make("Character", 0, 0, null);
		body.AddComponent<Animator>();
		character = body.AddComponent<AnimationTestScript>();
		// The material gets a name so ShowCharacter can print which material each part received.
		body.AddComponent<SpriterEntity>().SpriteMaterial = new Material { name = "CharacterMaterial" };
		for (int i = 0; i < 3; i++) {
			GameObject part = Make("Part" + (i + 1), 0, i, body);
			part.AddComponent<SpriteRenderer>();
			part.AddComponent<SortingOrderUpdate>().SortingOrder = 2.7f;
			// Only the third part (i = 2) is made inactive, to check that inactive parts are
			// handled as well.
			part.SetActive(i != 2);
		}
		rendererless = Make("NoRenderer", 0, 0, body);
		// This part has no SpriteRenderer, so ShowCharacter reports whether its SortingOrderUpdate
		// is still there after loading.
		rendererless.AddComponent<SortingOrderUpdate>();
	}
}
