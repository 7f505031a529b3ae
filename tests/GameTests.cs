using UnityEngine;
using Spriter2Unity.Runtime;
using System.Linq;
using Xunit;

// The engine stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for every test, so this clears stored prefs, recorded clips and
	/// opened URLs each time. It also restores an online reachability, which the share tests depend
	/// on.
	/// </summary>
	public GameTests() {
		PlayerPrefs.DeleteAll();
		AudioSource.played.Clear();
		Application.openedURLs.Clear();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	// Loads the level as the example does, then does each action and runs until nothing is pending.
	static void Play(int mode, int level, params string[] actions) {
		Program.Begin(mode, level);
		Host.RunUntilIdle();
		foreach (string action in actions) {
			// Do must report the action as handled, so a typo in an action name fails the test
			// here rather than passing silently.
			Assert.True(Program.Do(action));
			Host.RunUntilIdle();
		}
	}

	static string Sprite(GameObject go) {
		return go.GetComponent<tk2dSprite>().CurrentSpriteName;
	}

	static string[] Sprites(params GameObject[] gos) {
		return gos.Select(Sprite).ToArray();
	}

	static string[] Clips() {
		// Clip names come in play order and build up from the constructor onward, across every
		// Play in the test.
		return AudioSource.played.Select(c => c.name).ToArray();
	}

	[Fact]
	public void LoadLevelBuildsTheBoardWithTutorialHints() {
		Play(1, 1);
		Assert.Equal("LEVEL 2", Scenes.main.textLevel.text);
		Assert.Equal("MOVE 0/4", Scenes.main.textMove.text);
		Assert.Equal("PERFECT 2", Scenes.main.textPerfect.text);
		Assert.Equal(new[] { "B . b", "# B #", "B . b" }, Program.Board());
		Assert.Equal(2, Program.Count("arrow"));
		Assert.Equal(2, Program.Count("block"));
	}

	[Fact]
	public void SwipeMovesEveryPieceThatCanAndCountsOneMove() {
		Play(1, 2, "up");
		Assert.Equal(new[] { ". # b", "# B B", "B . ." }, Program.Board());
		Assert.Equal("MOVE 1/8", Scenes.main.textMove.text);
		// Single requires exactly one clip. Only the "move" prefix is checked, so any move clip
		// passes.
		Assert.StartsWith("move", Clips().Single());
	}

	[Fact]
	public void PiecesAreBlockedByEdgesAndBlockedPiecesButNotByMovingOnes() {
		Play(1, 2, "right");
		Assert.Equal(new[] { ". # b", "# b b", "B B B" }, Program.Board());
		// The swipe moves no piece, so no move is counted and no sound plays.
		Assert.Equal("MOVE 0/8", Scenes.main.textMove.text);
		Assert.Empty(Clips());

		Play(2, 1, "left");
		Assert.Equal(new[] { "R B .", "B . .", "# b #" }, Program.Board());
		Assert.Equal("MOVE 1/6", Scenes.main.textMove.text);
	}

	[Fact]
	public void SwipesOutsideTheBandOrDuringAMoveDoNothing() {
		Play(1, 1);
		// These horizontal swipes start and end at y 968 and y 168. Both fall outside the band the
		// game accepts, so the move count stays at 0.
		EasyTouch.Touch(new Vector2(320, 968), new Vector2(420, 968), null);
		EasyTouch.Touch(new Vector2(320, 168), new Vector2(420, 168), null);
		Host.RunUntilIdle();
		Assert.Equal("MOVE 0/4", Scenes.main.textMove.text);

		// The second swipe is issued before RunUntilIdle, while the first move is still pending.
		// Only one move lands and only one is counted.
		Program.Do("right");
		Program.Do("right");
		Host.RunUntilIdle();
		Assert.Equal(new[] { ". B b", "# B #", ". B b" }, Program.Board());
		Assert.Equal("MOVE 1/4", Scenes.main.textMove.text);
	}

	[Fact]
	public void WinRemovesHintsHidesPiecesAndSlidesThePanelIn() {
		Play(1, 0);
		Assert.Equal(3, Program.Count("arrow"));
		Assert.False(Scenes.main.winScreen.activeSelf);
		Program.Do("up");
		Host.RunUntilIdle();
		Assert.Equal(0, Program.Count("arrow"));
		Assert.Equal(new[] { "b b b", ". . .", ". . ." }, Program.Board());
		Assert.True(Scenes.main.winScreen.activeSelf);
		// After sliding in, the panel rests at y 5. The lock panel test shows that the hidden
		// position is y 50.
		Assert.Equal(5, Scenes.main.winScreen.transform.position.y);
		Assert.Equal("complete", Clips().Last());
	}

	[Fact]
	public void BlueOnTheRedTargetDoesNotWinInModesTwoAndThree() {
		Play(2, 1, "right", "down", "left", "left", "down");
		Assert.Equal(new[] { "B . .", "R . .", "# B #" }, Program.Board());
		Assert.False(Scenes.main.winScreen.activeSelf);

		Play(3, 1, "right", "up", "left", "down", "down", "right");
		// Cells sit at characters 0, 2 and 4 of a row, so this reads the last cell of the bottom
		// row.
		Assert.Equal("B", Program.Board()[2].Substring(4));
		Assert.False(Scenes.main.winScreen.activeSelf);
	}

	// Mode 1 level 0: perfect 1, maxStep 3. A stored best is raised, never lowered.
	[Theory]
	[InlineData(1, "PERFECT", 3, 2, 3, 1)]
	[InlineData(2, "LEVEL COMPLETE!", 2, 3, 3, 1)]
	[InlineData(3, "LEVEL COMPLETE!", 1, 0, 1, 1)]
	[InlineData(4, "LEVEL FAILED!", 0, 2, 2, 0)]
	public void ResultGivesStarsKeepsTheBestAndUnlocksTheNextLevel(int moves, string text, int stars, int before, int stored, int unlocked) {
		PlayerPrefs.SetInt("numStartState10", before);
		Play(1, 0);
		// Setting step to moves minus 1 makes the single "up" end the level at exactly `moves`
		// moves. With moves 2 the count reaches 2, which gives two stars. The stored 3 stays,
		// because a best is never lowered. With moves 4, over maxStep 3, the level fails, gives no
		// stars, unlocks nothing and leaves the stored 2 alone.
		Scenes.main.step = moves - 1;
		Program.Do("up");
		Host.RunUntilIdle();
		WinScript win = Scenes.win;
		Assert.Equal(text, win.textPerfect.text);
		// Star i should show the normal sprite when i is below the expected star count, and the
		// hidden sprite otherwise.
		Assert.Equal(Enumerable.Range(0, 3).Select(i => i < stars ? "main_star_normal" : "main_star_hide"), Sprites(win.star1, win.star2, win.star3));
		Assert.Equal(stored, PlayerPrefs.GetInt("numStartState10"));
		Assert.Equal(unlocked, PlayerPrefs.GetInt("openLevelState1"));
	}

	[Fact]
	public void UnlocksOnlyMoveForwardAndStopAtTheLastLevel() {
		PlayerPrefs.SetInt("openLevelState2", 2);
		Play(2, 0, "right", "right");
		// Winning level 0 would unlock 1, but the stored 2 is already higher and is kept.
		Assert.Equal(2, PlayerPrefs.GetInt("openLevelState2"));

		Play(2, 2, "left", "left", "down", "right");
		// Winning the last level stores its stars, but the unlock value does not go past 2.
		Assert.Equal(3, PlayerPrefs.GetInt("numStartState22"));
		Assert.Equal(2, PlayerPrefs.GetInt("openLevelState2"));
	}

	[Fact]
	public void ButtonsAndEscapeLoadTheirScenes() {
		Play(1, 0, "back");
		Assert.Equal("StateScene", Application.loadedLevelName);
		Play(1, 0, "escape");
		Assert.Equal("StateScene", Application.loadedLevelName);
		int loads = Scenes.loads;
		Play(1, 0, "reload");
		// A reload counts as two scene loads.
		Assert.Equal(loads + 2, Scenes.loads);
		Assert.Equal("LEVEL 1", Scenes.main.textLevel.text);
		Play(1, 0, "up", "next");
		Assert.Equal("LEVEL 2", Scenes.main.textLevel.text);
		// Move clip names are mapped to "move" so that the whole clip sequence can be compared.
		Assert.Equal(new[] { "click", "click", "move", "complete", "nextLevel" }, Clips().Select(c => c.StartsWith("move") ? "move" : c));
	}

	[Fact]
	public void LockedNextShowsTheLockPanelAndOkHidesIt() {
		Play(1, 0, "next");
		GameObject lockScreen = Scenes.main.lockScreen;
		Assert.True(lockScreen.activeSelf);
		Assert.Equal("main_bg_level_lock", Sprite(lockScreen));
		Assert.Equal(5, lockScreen.transform.position.y);
		Assert.Equal("LEVEL 1", Scenes.main.textLevel.text);
		Program.Do("ok");
		Host.RunUntilIdle();
		Assert.False(lockScreen.activeSelf);
		Assert.Equal(50, lockScreen.transform.position.y);
		// The Ok button's sprite is back to its normal state after the press.
		Assert.Equal("start_btn_normal", Sprite(Scenes.lockPanel.buttonOk));
	}

	[Fact]
	public void NextOnTheLastLevelShowsTheFullPanel() {
		Play(3, 2, "next");
		Assert.True(Scenes.main.lockScreen.activeSelf);
		Assert.Equal("main_bg_level_full", Sprite(Scenes.main.lockScreen));
	}

	[Fact]
	public void ShareOpensTheShareDialogWhenOnline() {
		Play(1, 0, "up", "share");
		Assert.Equal("https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fexample.com%2Fgame", Application.openedURLs.Single());
		// The share button's scale returns to 1 after the press.
		Assert.Equal(1, Scenes.win.buttonFace.transform.localScale.x);
		Assert.False(Scenes.win.dialogNoConnect.activeSelf);
	}

	[Fact]
	public void ShareOfflineShowsTheNoticeForOneSecond() {
		Play(1, 0, "up", "offline");
		Program.Do("share");
		float shown = -1, hidden = -1;
		// The callback runs after each host step. It records the first time the notice is active
		// and the first later time it is inactive. The range 0.99 to 1.02 allows for step
		// granularity.
		Host.RunUntilIdle(() => {
			if (shown < 0 && Scenes.win.dialogNoConnect.activeSelf) {
				shown = Host.time;
			} else if (shown >= 0 && hidden < 0 && !Scenes.win.dialogNoConnect.activeSelf) {
				hidden = Host.time;
			}
		});
		Assert.True(shown > 0);
		Assert.InRange(hidden - shown, 0.99f, 1.02f);
		Assert.Empty(Application.openedURLs);
	}

	[Fact]
	public void LevelButtonsShowNumberLockAndStoredStars() {
		// With level 1 unlocked and two stars stored for level 0, the first button is open and
		// shows two stars. The third button stays locked.
		PlayerPrefs.SetInt("openLevelState1", 1);
		PlayerPrefs.SetInt("numStartState10", 2);
		Play(1, 0, "back");
		LevelScript first = Scenes.levels[0], last = Scenes.levels[2];
		Assert.Equal("1", first.textLevel.text);
		Assert.Equal("state_normal", Sprite(first.gameObject));
		Assert.True(first.collider2D.enabled);
		Assert.Equal(new[] { "state_start_normal", "state_start_normal", "state_start_hide" }, Sprites(first.star1, first.star2, first.star3));
		Assert.Equal("3", last.textLevel.text);
		Assert.Equal("state_lock", Sprite(last.gameObject));
		// A locked button's collider is disabled, so it cannot be clicked.
		Assert.False(last.collider2D.enabled);
	}

	[Fact]
	public void CameraFitsTheScreenHeight() {
		Play(1, 0);
		// The last argument compares the two values rounded to 4 decimal places.
		Assert.Equal(5.68f, Camera.main.orthographicSize, 4);
	}

	[Fact]
	public void CharacterPartsGetTriggersSpeedMaterialAndSortingOrder() {
		// This test builds the character without loading a level.
		AnimationTestScript character = Program.Character();
		SpriterEntity entity = character.GetComponent<SpriterEntity>();
		Animator animator = character.GetComponent<Animator>();
		Assert.Equal(new[] { "Jump" }, animator.triggers);
		Assert.Equal(1.5f, animator.GetFloat("Speed"));
		SpriteRenderer[] parts = character.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		Assert.Equal(3, parts.Length);
		Assert.All(parts, p => Assert.Same(entity.SpriteMaterial, p.material));
		// Sorting orders are listed in child order. The last part keeps order 0.
		Assert.Equal(new[] { 2, 2, 0 }, parts.Select(p => p.sortingOrder));
		// An object without a renderer gets no SortingOrderUpdate component.
		Assert.Null(Scenes.rendererless.GetComponent<SortingOrderUpdate>());
	}
}
