/*
 * Runs one level of a grid sliding puzzle. LoadMap turns the integer grid from MapScript into
 * child sprites, and the pieces slide in from the left. A swipe that starts inside the board's
 * vertical band picks one of four directions. Every piece in listCircle is tested with
 * CheckCanMove while all pieces are still in place, and then the movable ones tween one cell
 * through DoMove while the rest shake. DoMove and DoPunch share the counters stepSound and
 * stepMove, so one sound plays and step rises once per swipe, and the punch that settles the swipe
 * unlocks input and runs CheckWin. A win leads through GameWinner and WaitingAnimBox to the win
 * panel, and the Next button reloads the scene with level raised only when the PlayerPrefs unlock
 * count allows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Scene controller for one puzzle level: builds the grid from the map, moves every piece one cell
/// per swipe, counts moves and shows the win or lock panel. Statics circleRed, circleYellow,
/// listCircle and level are shared across scene reloads; level is what Start reads, so it must
/// be set before this scene loads.
/// </summary>
public class MainScript : MonoBehaviour {
	public GameObject boxGrayPrefab;
	public GameObject boxBluePrefab;
	public GameObject circleBluePrefab;
	public GameObject boxRedPrefab;
	public GameObject circleRedPrefab;
	public GameObject boxYellowPrefab;
	public GameObject circleYellowPrefab;
	/// <summary>
	/// Every red or yellow cell in LoadMap reassigns these, so with more than one such piece
	/// CheckWin only sees the last one spawned.
	/// </summary>
	public static GameObject circleRed;
	public static GameObject circleYellow;
	public GameObject buttonBack;
	public TextMesh textLevel;
	public GameObject buttonReload;
	public GameObject buttonNext;
	public TextMesh textMove;
	public TextMesh textPerfect;
	public GameObject winScreen;
	public GameObject lockScreen;
	/// <summary>
	/// Half the board sprite's width and height in world units, taken from the renderer bounds in
	/// Awake; x0 and y0 place cell centres in LoadMap and bound moves in CheckAreaCanMove.
	/// </summary>
	private float x0;
	private float y0;
	/// <summary>
	/// Side of one grid cell: a third of the board width, so the grid is three cells across.
	/// </summary>
	private float sizeBox;
	public ObjectMap objectMap;
	private int[,] arrayBox;
	private Vector3 touchBegin;
	private Vector3 touchEnd;
	private float touchLengthX;
	private float touchLengthY;
	/// <summary>
	/// Reassigned to a fresh list in every Awake, so pieces from an earlier load of the scene never
	/// stay in it.
	/// </summary>
	public static List<GameObject> listCircle;
	private List<GameObject> listBoxGray;
	private List<Vector2> listPositionWin;
	/// <summary>
	/// Indices into listCircle of the pieces allowed to move on the current swipe; its Count is the
	/// number of slide completions DoMove and DoPunch wait for before the swipe counts as finished.
	/// </summary>
	private List<int> listMove;
	private Vector2 scale;
	private float speedMove;
	/// <summary>
	/// True from the first DoMove of a swipe until DoPunch settles it, and set for good by
	/// GameWinner; while true, On_TouchUp ignores swipes but still handles buttons.
	/// </summary>
	private bool isMove;
	/// <summary>
	/// Swipe direction code used by every check: 1 right, 2 left, 3 up, 4 down.
	/// </summary>
	private int direction;
	public static int level;
	private Vector2 positionWinRed;
	private Vector2 positionWinYellow;
	private tk2dSprite sprite;
	private tk2dSprite tk2dButtonBack, tk2dButtonReload, tk2dButtonNext, tk2dLockScreen;
	public int step;
	public int maxStep;
	public int perfect;
	/// <summary>
	/// Level set selector (1, 2 or 3), copied from StartScript.state in Awake; it chooses the map,
	/// the win rule and which unlock key Next reads.
	/// </summary>
	private int state;
	private GameObject boxRed;
	private GameObject boxYellow;
	private List<GameObject> listArrow;
	public AudioClip audioClick;
	public AudioClip audioNextLevel;
	public AudioClip am1;
	public AudioClip am2;
	public AudioClip am3;
	public AudioClip am4;
	public AudioClip audioComplete;
	private int randomSound;
	public GameObject arrow;
	public GameObject block;
	/// <summary>
	/// Raised after each finished slide and lowered by DoPunch once the whole swipe has settled.
	/// </summary>
	public static bool moveDone;
	/// <summary>
	/// Completed slides in the current swipe; the first one raises step, and reaching
	/// listMove.Count lets DoPunch end the swipe.
	/// </summary>
	private int stepMove;
	/// <summary>
	/// Completed slides counted for sound only; the first one plays a clip, and it returns to zero
	/// when it reaches listMove.Count.
	/// </summary>
	private int stepSound;

	void Awake() {
		sprite = GetComponent<tk2dSprite>();
		// Ratio of the screen to a 640 by 1136 reference layout; world move distances and bounds
		// are multiplied by it, for example 1280 pixels wide gives scale.x 2.
		scale = new Vector2((float)Screen.width / 640, (float)Screen.height / 1136);
		x0 = gameObject.renderer.bounds.size.x / 2;
		y0 = gameObject.renderer.bounds.size.y / 2;
		// With bounds 6 units wide, x0 is 3 and sizeBox is 2, so the column centres in LoadMap
		// fall at -2, 0 and 2.
		sizeBox = gameObject.renderer.bounds.size.x / 3;
		listCircle = new List<GameObject>();
		listBoxGray = new List<GameObject>();
		listArrow = new List<GameObject>();
		listMove = new List<int>();
		listPositionWin = new List<Vector2>();
		speedMove = 0.08f;
		isMove = false;
		// Sorting order 1 draws the text meshes above sprites left at the default order 0.
		textLevel.GetComponent<MeshRenderer>().sortingOrder = 1;
		textMove.GetComponent<MeshRenderer>().sortingOrder = 1;
		textPerfect.GetComponent<MeshRenderer>().sortingOrder = 1;
		tk2dButtonBack = buttonBack.GetComponent<tk2dSprite>();
		tk2dButtonReload = buttonReload.GetComponent<tk2dSprite>();
		tk2dButtonNext = buttonNext.GetComponent<tk2dSprite>();
		tk2dLockScreen = lockScreen.GetComponent<tk2dSprite>();
		step = 0;
		winScreen.SetActive(false);
		state = StartScript.state;
	}

	void Start() {
		textLevel.text = "LEVEL " + (level + 1);
		// Runs after Awake, so state is already copied; level must hold the wanted index before
		// the scene loads.
		LoadMap(level, state);
	}

	void OnEnable() {
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}
	
	void OnDisable() {
		UnsubscribeEvent();
	}
	
	void OnDestroy() {
		UnsubscribeEvent();
	}
	
	/// <summary>
	/// Called from both OnDisable and OnDestroy; removing a handler that is no longer attached
	/// leaves a C# event unchanged, so the second call does nothing.
	/// </summary>
	void UnsubscribeEvent() {
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	public void On_TouchStart(Gesture gesture) {
		// The touch point is projected to world space at depth 10 and kept as the swipe start that
		// On_TouchUp measures from.
		touchBegin = gesture.GetTouchToWordlPoint(10f, false);

		if (gesture.pickObject == buttonBack) {
			// Sounds in this class play only when the "mute" preference holds 1.
			if (PlayerPrefs.GetInt("mute") == 1) {
				audio.PlayOneShot(audioClick);
			}
			tk2dButtonBack.spriteId = sprite.GetSpriteIdByName("button_back_press"); 
		} else if (gesture.pickObject == buttonReload) {
			if (PlayerPrefs.GetInt("mute") == 1) {
				audio.PlayOneShot(audioClick);
			}
			tk2dButtonReload.spriteId = sprite.GetSpriteIdByName("main_btn_press"); 
		} else if (gesture.pickObject == buttonNext) {
			if (PlayerPrefs.GetInt("mute") == 1) {
				audio.PlayOneShot(audioNextLevel);
			}
			tk2dButtonNext.spriteId = sprite.GetSpriteIdByName("main_btn_press"); 
		} 
	}

	public void On_TouchDown(Gesture gesture) {
		// This fires repeatedly while the finger is held, so touchEnd ends up as the last held
		// position, which On_TouchUp treats as the swipe end.
		touchEnd = gesture.GetTouchToWordlPoint(10f, false);
	}

	public void On_TouchUp(Gesture gesture) {
		// Swipes are ignored while a previous swipe is still animating or after a win; the button
		// handling below runs either way.
		if (!isMove) {
			listMove.Clear();
			touchLengthX = touchEnd.x - touchBegin.x;
			touchLengthY = touchEnd.y - touchBegin.y;

			// The swipe counts only if it started within half the scaled board height of the
			// board's centre; its horizontal start is not checked.
			if (touchBegin.y < transform.position.y + y0 * scale.y) {
				if (touchBegin.y > transform.position.y - y0 * scale.y) {
					float moveTo;

					// The larger displacement picks the axis; when both lengths are equal, for
					// example a tap with no movement, neither branch runs and nothing moves.
					if (Mathf.Abs(touchLengthX) > Mathf.Abs(touchLengthY)) {
						if (touchLengthX > 0) {
							direction = 1;

							// Every piece is checked first, while all still sit at their pre-swipe
							// positions, and the moves start only in the next loop; this way
							// listMove is complete before any DoMove reads its Count.
							for (int i = 0; i < listCircle.Count; i++) {
								moveTo = listCircle[i].transform.position.x + sizeBox * scale.x;

								if (CheckCanMove(listCircle[i], moveTo, direction)) {
									listMove.Add(i);
								} else {
									StartCoroutine(DoPunchBlocked(listCircle[i], true));
								}
							}

							// moveTo is recomputed from the current position, one scaled cell
							// along the swipe.
							for (int i = 0; i < listMove.Count; i++) {
								moveTo = listCircle[listMove[i]].transform.position.x + sizeBox * scale.x;
								StartCoroutine(DoMove(listCircle[listMove[i]], moveTo, true));
							}
						} else {
							direction = 2;

							for (int i = 0; i < listCircle.Count; i++) {
								moveTo = listCircle[i].transform.position.x - sizeBox * scale.x;

								if (CheckCanMove(listCircle[i], moveTo, direction)) {
									listMove.Add(i);
								} else {
									StartCoroutine(DoPunchBlocked(listCircle[i], true));
								}
							}

							for (int i = 0; i < listMove.Count; i++) {
								moveTo = listCircle[listMove[i]].transform.position.x - sizeBox * scale.x;
								StartCoroutine(DoMove(listCircle[listMove[i]], moveTo, true));
							}
						}
					} else if (Mathf.Abs(touchLengthX) < Mathf.Abs(touchLengthY)) {
						if (touchLengthY > 0) {
							direction = 3;

							for (int i = 0; i < listCircle.Count; i++) {
								moveTo = listCircle[i].transform.position.y + sizeBox * scale.y;

								if (CheckCanMove(listCircle[i], moveTo, direction)) {
									listMove.Add(i);
								} else {
									StartCoroutine(DoPunchBlocked(listCircle[i], false));
								}
							}

							for (int i = 0; i < listMove.Count; i++) {
								moveTo = listCircle[listMove[i]].transform.position.y + sizeBox * scale.y;
								StartCoroutine(DoMove(listCircle[listMove[i]], moveTo, false));
							}
						} else {
							direction = 4;

							for (int i = 0; i < listCircle.Count; i++) {
								moveTo = listCircle[i].transform.position.y - sizeBox * scale.y;

								if (CheckCanMove(listCircle[i], moveTo, direction)) {
									listMove.Add(i);
								} else {
									StartCoroutine(DoPunchBlocked(listCircle[i], false));
								}
							}

							for (int i = 0; i < listMove.Count; i++) {
								moveTo = listCircle[listMove[i]].transform.position.y - sizeBox * scale.y;
								StartCoroutine(DoMove(listCircle[listMove[i]], moveTo, false));
							}
						}
					}
				}
			}
		}

		// On release, a pressed button gets its normal sprite back and acts; Back and Reload
		// reload scenes at once.
		if (gesture.pickObject == buttonBack) {
			tk2dButtonBack.spriteId = sprite.GetSpriteIdByName("button_back_normal");
			Application.LoadLevel("StateScene");
		} else if (gesture.pickObject == buttonReload) {
			tk2dButtonReload.spriteId = sprite.GetSpriteIdByName("main_btn_reload");
			Application.LoadLevel("MainScene");
		} else if (gesture.pickObject == buttonNext) {
			tk2dButtonNext.spriteId = sprite.GetSpriteIdByName("main_btn_next");

			// Next reloads this scene with the following level only if its index is within that
			// set's unlock count in PlayerPrefs; otherwise it shows the lock panel.
			if (state == 1) {
				if (level + 1 <= PlayerPrefs.GetInt("openLevelState1")) {
					level++;
					Application.LoadLevel("MainScene");
				} else {
					// Below the last level of the set, per StateScript.maxLevel, the panel shows
					// the locked image, and on the last level it shows the all-done image.
					if (level < StateScript.maxLevel - 1) {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_lock");
					} else {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_full");
					}
					
					lockScreen.SetActive(true);
					// Only the state 1 branch moves the win panel to local (0, 50) before the lock
					// panel slides in.
					winScreen.transform.localPosition = new Vector2(0, 50);
					lockScreen.transform.DOMoveY(5 * scale.y, 0.25f);
				}
			} else if (state == 2) {
				if (level + 1 <= PlayerPrefs.GetInt("openLevelState2")) {
					level++;
					Application.LoadLevel("MainScene");
				} else {
					if (level < StateScript.maxLevel - 1) {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_lock");
						
					} else {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_full");
					}
					
					lockScreen.SetActive(true);
					lockScreen.transform.DOMoveY(5 * scale.y, 0.25f);
				}
			} else if (state == 3) {
				if (level + 1 <= PlayerPrefs.GetInt("openLevelState3")) {
					level++;
					Application.LoadLevel("MainScene");
				} else {
					if (level < StateScript.maxLevel - 1) {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_lock");
						
					} else {
						tk2dLockScreen.spriteId = sprite.GetSpriteIdByName("main_bg_level_full");
					}
					
					lockScreen.SetActive(true);
					lockScreen.transform.DOMoveY(5 * scale.y, 0.25f);
				}
			}
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel("StateScene");
		}
	}

	/// <summary>
	/// On a null map nothing is built and the counters stay unset. Row i runs from the top and
	/// column j from the left. Cell codes pick prefabs: 99 wall, 1 to 3 blue, red and yellow
	/// pieces, 4 to 6 blue, red and yellow boxes, and 7 to 15 a box of one colour with a piece of
	/// one colour on the same cell.
	/// </summary>
	public void LoadMap(int level, int state) {
		objectMap = MapScript.GetObjectMap(level, state);

		if (objectMap != null) {
			arrayBox = objectMap.listMap;
			maxStep = objectMap.maxStep;
			perfect = objectMap.perfect;
			textMove.text = "MOVE " + step + "/" + maxStep;
			textPerfect.text = "PERFECT " + perfect;
			Vector2 pos;
		
			for (int i = 0; i < arrayBox.GetLength(0); i++) {
				for (int j = 0; j < arrayBox.GetLength(1); j++) {
					// Cell centre in world space: with x0 3, y0 3, sizeBox 2 and the board at y 0,
					// cell (0, 0) is at (-2, 2) and cell (2, 2) is at (2, -2).
					pos = new Vector2(-x0 + j * sizeBox + sizeBox / 2, y0 + transform.position.y - i * sizeBox - sizeBox / 2);

					// Walls go into listBoxGray, which NextIsBoxGray searches on every move check.
					if (arrayBox[i, j] == 99) {
						GameObject box = Instantiate(boxGrayPrefab, pos, Quaternion.identity) as GameObject;
						box.transform.parent = gameObject.transform;
						box.transform.localScale = new Vector2(1f, 1f);
						listBoxGray.Add(box);

						// State 1 level 1 lays an extra block sprite over each wall.
						if (state == 1 && level == 1) {
							GameObject block1 = Instantiate(block, box.transform.position, Quaternion.identity) as GameObject;
							block1.transform.parent = box.transform;
							block1.transform.localScale = new Vector2(1f, 1f);
						}
					} else if (arrayBox[i, j] == 1) {
						// Pieces spawn far left at x -60 on their row, and DoMoveBegin slides them
						// to the column's scaled x.
						GameObject circle = Instantiate(circleBluePrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circle, pos.x * scale.x, true));
 						circle.transform.parent = gameObject.transform;
 						circle.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circle);

						// State 1 levels 0 and 1 add arrow sprites to blue pieces; level 1 only
						// adds them in rows 0 and 2, turned -90 degrees. DoPunch removes them on a
						// win.
						if (state == 1) {
							if (level == 0) {
								GameObject arrow1 = Instantiate(arrow, circle.transform.position, Quaternion.identity) as GameObject;
								arrow1.transform.parent = circle.transform;
								arrow1.transform.localScale = new Vector2(0.2f, 0.2f);
								listArrow.Add(arrow1);
							} else if (level == 1) {
								if (i == 0 || i == 2) {
									GameObject arrow1 = Instantiate(arrow, circle.transform.position, Quaternion.identity) as GameObject;
									arrow1.transform.Rotate(0, 0, -90);
									arrow1.transform.parent = circle.transform;
									arrow1.transform.localScale = new Vector2(0.2f, 0.2f);
									listArrow.Add(arrow1);
								}
							}
						}
					} else if (arrayBox[i, j] == 2) {
						// Red and yellow pieces also join listCircle, so they block and move like
						// blue ones and can cover blue targets.
						circleRed = Instantiate(circleRedPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleRed, pos.x * scale.x, true));
						circleRed.transform.parent = gameObject.transform;
 						circleRed.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleRed);
 					} else if (arrayBox[i, j] == 3) {
						circleYellow = Instantiate(circleYellowPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleYellow, pos.x * scale.x, true));
						circleYellow.transform.parent = gameObject.transform;
 						circleYellow.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleYellow);
					} else if (arrayBox[i, j] == 4) {
						// Blue boxes add their cell centre to listPositionWin, the list of targets
						// CheckWin tests.
						GameObject box = Instantiate(boxBluePrefab, pos, Quaternion.identity) as GameObject;
						box.transform.parent = gameObject.transform;
						listPositionWin.Add(pos);
						box.transform.localScale = new Vector2(1f, 1f);
					} else if (arrayBox[i, j] == 5) {
						boxRed = Instantiate(boxRedPrefab, pos, Quaternion.identity) as GameObject;
						boxRed.transform.parent = gameObject.transform;
						positionWinRed = pos;
						boxRed.transform.localScale = new Vector2(1f, 1f);
					} else if (arrayBox[i, j] == 6) {
						boxYellow = Instantiate(boxYellowPrefab, pos, Quaternion.identity) as GameObject;
						boxYellow.transform.parent = gameObject.transform;
						positionWinYellow = pos;
						boxYellow.transform.localScale = new Vector2(1f, 1f);
					} else if (arrayBox[i, j] == 7) {
						GameObject box = Instantiate(boxBluePrefab, pos, Quaternion.identity) as GameObject;
						box.transform.parent = gameObject.transform;
						listPositionWin.Add(pos);
						box.transform.localScale = new Vector2(1f, 1f);
						
						GameObject circle = Instantiate(circleBluePrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circle, pos.x * scale.x, true));
						circle.transform.parent = gameObject.transform;
 						circle.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circle);
					} else if (arrayBox[i, j] == 8) {
						GameObject box = Instantiate(boxBluePrefab, pos, Quaternion.identity) as GameObject;
						box.transform.parent = gameObject.transform;
						listPositionWin.Add(pos);
						box.transform.localScale = new Vector2(1f, 1f);
						
						circleRed = Instantiate(circleRedPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleRed, pos.x * scale.x, true));
						circleRed.transform.parent = gameObject.transform;
 						circleRed.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleRed);
					} else if (arrayBox[i, j] == 9) {
						GameObject box = Instantiate(boxBluePrefab, pos, Quaternion.identity) as GameObject;
						box.transform.parent = gameObject.transform;
						listPositionWin.Add(pos);
						box.transform.localScale = new Vector2(1f, 1f);
						
						circleYellow = Instantiate(circleYellowPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleYellow, pos.x * scale.x, true));
						circleYellow.transform.parent = gameObject.transform;
 						circleYellow.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleYellow);
					} else if (arrayBox[i, j] == 10) {
						boxRed = Instantiate(boxRedPrefab, pos, Quaternion.identity) as GameObject;
						boxRed.transform.parent = gameObject.transform;
						positionWinRed = pos;
						boxRed.transform.localScale = new Vector2(1f, 1f);
						
						GameObject circle = Instantiate(circleBluePrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circle, pos.x * scale.x, true));
						circle.transform.parent = gameObject.transform;
 						circle.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circle);
					} else if (arrayBox[i, j] == 11) {
						boxRed = Instantiate(boxRedPrefab, pos, Quaternion.identity) as GameObject;
						boxRed.transform.parent = gameObject.transform;
						positionWinRed = pos;
						boxRed.transform.localScale = new Vector2(1f, 1f);
						
						circleRed = Instantiate(circleRedPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleRed, pos.x * scale.x, true));
						circleRed.transform.parent = gameObject.transform;
 						circleRed.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleRed);
					} else if (arrayBox[i, j] == 12) {
						boxRed = Instantiate(boxRedPrefab, pos, Quaternion.identity) as GameObject;
						boxRed.transform.parent = gameObject.transform;
						positionWinRed = pos;
						boxRed.transform.localScale = new Vector2(1f, 1f);
						
						circleYellow = Instantiate(circleYellowPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleYellow, pos.x * scale.x, true));
						circleYellow.transform.parent = gameObject.transform;
 						circleYellow.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleYellow);
					} else if (arrayBox[i, j] == 13) {
						boxYellow = Instantiate(boxYellowPrefab, pos, Quaternion.identity) as GameObject;
						boxYellow.transform.parent = gameObject.transform;
						positionWinYellow = pos;
						boxYellow.transform.localScale = new Vector2(1f, 1f);
						
						GameObject circle = Instantiate(circleBluePrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circle, pos.x * scale.x, true));
						circle.transform.parent = gameObject.transform;
 						circle.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circle);
					} else if (arrayBox[i, j] == 14) {
						boxYellow = Instantiate(boxYellowPrefab, pos, Quaternion.identity) as GameObject;
						boxYellow.transform.parent = gameObject.transform;
						positionWinYellow = pos;
						boxYellow.transform.localScale = new Vector2(1f, 1f);
						
						circleRed = Instantiate(circleRedPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleRed, pos.x * scale.x, true));
						circleRed.transform.parent = gameObject.transform;
 						circleRed.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleRed);
					} else if (arrayBox[i, j] == 15) {
						boxYellow = Instantiate(boxYellowPrefab, pos, Quaternion.identity) as GameObject;
						boxYellow.transform.parent = gameObject.transform;
						positionWinYellow = pos;
						boxYellow.transform.localScale = new Vector2(1f, 1f);
						
						circleYellow = Instantiate(circleYellowPrefab, new Vector2(-60, pos.y), Quaternion.identity) as GameObject;
						StartCoroutine(DoMoveBegin(circleYellow, pos.x * scale.x, true));
						circleYellow.transform.parent = gameObject.transform;
 						circleYellow.transform.localScale = new Vector2(5f, 5f);
						listCircle.Add(circleYellow);
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides one piece to moveTo along one axis in speedMove seconds, then updates the shared
	/// swipe counters and starts the bounce; every piece in listMove runs its own copy of this at
	/// once.
	/// </summary>
	public IEnumerator DoMove(GameObject box, float moveTo, bool isMoveX) {
		// Locks swipes until DoPunch sees that every slide of this swipe has ended.
		isMove = true;

		Tween myTween;

		if (isMoveX) {
			myTween = box.transform.DOMoveX(moveTo, speedMove).SetEase(Ease.InOutCubic);
		} else {
			myTween = box.transform.DOMoveY(moveTo, speedMove).SetEase(Ease.InOutCubic);
		}

		yield return myTween.WaitForCompletion();

		// Only the first completion of the swipe plays a clip, so several pieces landing together
		// make one sound.
		stepSound += 1;

		if (stepSound == 1) {		
			if (PlayerPrefs.GetInt("mute") == 1) {
				// The integer overload of Random.Range excludes its upper bound, so this yields 1
				// to 4 and one of the four branches always plays.
				randomSound = Random.Range(1,5);
				
				if (randomSound == 1) {
					audio.PlayOneShot(am1);
				} else if (randomSound == 2) {
					audio.PlayOneShot(am2);
				} else if (randomSound == 3) {
					audio.PlayOneShot(am3);
				} else if (randomSound == 4) {
					audio.PlayOneShot(am4);
				}
			}
		}

		moveDone = true;
		stepMove += 1;

		// Resets the sound counter for the next swipe once all listMove.Count slides have
		// reported.
		if (stepSound == listMove.Count) {
			stepSound = 0;
		}

		// The move counter rises once per swipe, however many pieces moved.
		if (stepMove == 1) {
			step += 1;
			textMove.text = "MOVE " + step + "/" + maxStep;
		}

		// The bounce follows the direction of travel: +1.5 for right and up, -1.5 for left and
		// down.
		if (direction == 1 || direction == 3) {
			StartCoroutine(DoPunch(box, 1.5f, isMoveX));
		} else if (direction == 2 || direction == 4) {
			StartCoroutine(DoPunch(box, -1.5f, isMoveX));
		}
	}

	/// <summary>
	/// Entry slide for a piece spawned by LoadMap; it always moves along x, and isMoveX only steers
	/// the bounce that follows.
	/// </summary>
	public IEnumerator DoMoveBegin(GameObject box, float moveTo, bool isMoveX) {
		yield return box.transform.DOMoveX(moveTo, speedMove).WaitForCompletion();

		moveDone = true;
		StartCoroutine(DoPunch(box, 1.5f, isMoveX));
	}

	/// <summary>
	/// Bounces the piece along one axis for 0.5 s with 8 vibrations; after it ends, this is where a
	/// swipe is finished off.
	/// </summary>
	public IEnumerator DoPunch(GameObject box, float sizePunch, bool isMoveX) {
		Tween myTween;

		if (isMoveX) {
			myTween = box.transform.DOPunchPosition(new Vector3(sizePunch, 0, 0), 0.5f, 8, 1f, false).SetEase(Ease.InOutCubic);
		} else {
			myTween = box.transform.DOPunchPosition(new Vector3(0, sizePunch, 0), 0.5f, 8, 1f, false).SetEase(Ease.InOutCubic);
		}

		yield return myTween.WaitForCompletion();

		// The first bounce to end after all listMove.Count slides have finished resets the
		// counters, unlocks input and tests for a win; later bounces see stepMove at 0 and skip
		// this. At load listMove is empty and stepMove is 0, so each entry bounce also takes this
		// branch.
		if (stepMove == listMove.Count) {
			moveDone = false;
			stepMove = 0;
			isMove = false;

			if (CheckWin()) {
				// Tutorial arrows exist only in state 1 levels 0 and 1, and they are removed
				// before the win animation.
				if (state == 1 && level < 2) {
					foreach (GameObject arrowGame in listArrow) {
						Destroy(arrowGame);
					}

					listArrow.Clear();
				}

				GameWinner();
			}
		}
	}

	/// <summary>
	/// Shake for a piece that cannot move: a small positive punch on the swipe axis. It touches
	/// neither isMove nor the counters, so a swipe where nothing moves leaves input open.
	/// </summary>
	public IEnumerator DoPunchBlocked(GameObject box, bool isMoveX) {
		Tween myTween;
		
		if (isMoveX) {
			myTween = box.transform.DOPunchPosition(new Vector3(0.5f, 0, 0), 0.5f, 10, 1f, false).SetEase(Ease.InOutQuint);
		} else {
			myTween = box.transform.DOPunchPosition(new Vector3(0, 0.5f, 0), 0.5f, 10, 1f, false).SetEase(Ease.InOutQuint);
		}
		
		yield return myTween.WaitForCompletion();
	}

	/// <summary>
	/// Keeps moveTo strictly inside half the scaled board size, measured from world zero; a
	/// direction outside 1 to 4 returns false.
	/// </summary>
	public bool CheckAreaCanMove(GameObject box, float moveTo, int direction) {
		if (direction == 1) {
			if (moveTo < x0 * scale.x) {
				return true;
			}
		} else if (direction == 2) {
			if (moveTo > -x0 * scale.x) {
				return true;
			}
		} else if (direction == 3) {
			if (moveTo < y0 * scale.y) {
				return true;
			}
		} else if (direction == 4) {
			if (moveTo > -y0 * scale.y) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Reports whether a wall sits at moveTo on the moving piece's row (directions 1 and 2) or
	/// column (3 and 4).
	/// </summary>
	public bool NextIsBoxGray(GameObject box, float moveTo, int direction) {
		int checkNextIsBoxGray = 0;

		if (direction == 1 || direction == 2) {
			for (int i = 0; i < listBoxGray.Count; i++) {
				// Casting to int truncates toward zero, so any difference between -1 and 1 counts
				// as equal; for example moveTo 2.4 against a wall at 1.7 gives 0.7, truncated to
				// 0, a match.
				if ((int)(moveTo - listBoxGray[i].transform.position.x) == 0) {
					if ((int)(box.transform.position.y - listBoxGray[i].transform.position.y) == 0) {
						checkNextIsBoxGray += 1;
						break;
					}
				}
			}
		} else if (direction == 3 || direction == 4) {
			for (int i = 0; i < listBoxGray.Count; i++) {
				if ((int)(moveTo - listBoxGray[i].transform.position.y) == 0) {
					if ((int)(box.transform.position.x - listBoxGray[i].transform.position.x) == 0) {
						checkNextIsBoxGray += 1;
						break;
					}
				}
			}
		}

		if (checkNextIsBoxGray != 0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same test as NextIsBoxGray but against listCircle, which holds the red and yellow pieces
	/// as well as the blue ones, so all of them block. The moving piece itself is in the list,
	/// but its own cell never matches moveTo one cell away.
	/// </summary>
	public bool NextIsCircle(GameObject box, float moveTo, int direction) {
		int checkNextIsCircle = 0;

		if (direction == 1 || direction == 2) {
			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(moveTo - listCircle[i].transform.position.x) == 0) {
					if ((int)(box.transform.position.y - listCircle[i].transform.position.y) == 0) {
						checkNextIsCircle += 1;
						break;
					}
				}
			}
		} else if (direction == 3 || direction == 4) {
			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(moveTo - listCircle[i].transform.position.y) == 0) {
					if ((int)(box.transform.position.x - listCircle[i].transform.position.x) == 0) {
						checkNextIsCircle += 1;
						break;
					}
				}
			}
		}
		
		if (checkNextIsCircle != 0) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// A piece may move when its next cell holds no wall and either holds no piece and lies inside
	/// the board, or holds a piece while the cell after that holds no wall and no piece and is
	/// inside the board. The lookahead is one cell, so the piece ahead is expected to move out of
	/// the way on the same swipe.
	/// </summary>
	public bool CheckCanMove(GameObject box, float moveTo, int direction) {
		if (direction == 1) {
			if (NextIsBoxGray(box, moveTo, direction)) {
				return false;
			} else {
				if (!NextIsBoxGray(box, moveTo, direction)) {
					if (!NextIsCircle(box, moveTo, direction)) {
						if (CheckAreaCanMove(box, moveTo, direction)) {
							return true;
						} else {
							return false;
						}
					} else {
						if (NextIsCircle(box, moveTo, direction)) {
							// For example, swiping right with pieces in columns 0 and 1 and column
							// 2 empty: the piece in column 1 moves freely, and the piece in column
							// 0 sees a piece ahead, finds column 2 clear and moves as well. With a
							// third piece in column 2, column 0 is blocked.
							if (NextIsBoxGray(box, moveTo + sizeBox * scale.x, direction)) {
								return false;
							} else {
								if (!NextIsBoxGray(box, moveTo + sizeBox * scale.x, direction)) {
									if (!NextIsCircle(box, moveTo + sizeBox * scale.x, direction)) {
										if (CheckAreaCanMove(box, moveTo + sizeBox * scale.x, direction)) {
											return true;
										} else {
											return false;
										}
									} else {
										if (NextIsCircle(box, moveTo + sizeBox * scale.x, direction)) {
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
		} else if (direction == 2) {
			if (NextIsBoxGray(box, moveTo, direction)) {
				return false;
			} else {
				if (!NextIsBoxGray(box, moveTo, direction)) {
					if (!NextIsCircle(box, moveTo, direction)) {
						if (CheckAreaCanMove(box, moveTo, direction)) {
							return true;
						} else {
							return false;
						}
					} else {
						if (NextIsCircle(box, moveTo, direction)) {
							if (NextIsBoxGray(box, moveTo - sizeBox * scale.x, direction)) {
								return false;
							} else {
								if (!NextIsBoxGray(box, moveTo - sizeBox * scale.x, direction)) {
									if (!NextIsCircle(box, moveTo - sizeBox * scale.x, direction)) {
										if (CheckAreaCanMove(box, moveTo - sizeBox * scale.x, direction)) {
											return true;
										} else {
											return false;
										}
									} else {
										if (NextIsCircle(box, moveTo - sizeBox * scale.x, direction)) {
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
		} else if (direction == 3) {
			if (NextIsBoxGray(box, moveTo, direction)) {
				return false;
			} else {
				if (!NextIsBoxGray(box, moveTo, direction)) {
					if (!NextIsCircle(box, moveTo, direction)) {
						if (CheckAreaCanMove(box, moveTo, direction)) {
							return true;
						} else {
							return false;
						}
					} else {
						if (NextIsCircle(box, moveTo, direction)) {
							if (NextIsBoxGray(box, moveTo + sizeBox * scale.y, direction)) {
								return false;
							} else {
								if (!NextIsBoxGray(box, moveTo + sizeBox * scale.y, direction)) {
									if (!NextIsCircle(box, moveTo + sizeBox * scale.y, direction)) {
										if (CheckAreaCanMove(box, moveTo + sizeBox * scale.y, direction)) {
											return true;
										} else {
											return false;
										}
									} else {
										if (NextIsCircle(box, moveTo + sizeBox * scale.y, direction)) {
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
		} else if (direction == 4) {
			if (NextIsBoxGray(box, moveTo, direction)) {
				return false;
			} else {
				if (!NextIsBoxGray(box, moveTo, direction)) {
					if (!NextIsCircle(box, moveTo, direction)) {
						if (CheckAreaCanMove(box, moveTo, direction)) {
							return true;
						} else {
							return false;
						}
					} else {
						if (NextIsCircle(box, moveTo, direction)) {
							if (NextIsBoxGray(box, moveTo - sizeBox * scale.y, direction)) {
								return false;
							} else {
								if (!NextIsBoxGray(box, moveTo - sizeBox * scale.y, direction)) {
									if (!NextIsCircle(box, moveTo - sizeBox * scale.y, direction)) {
										if (CheckAreaCanMove(box, moveTo - sizeBox * scale.y, direction)) {
											return true;
										} else {
											return false;
										}
									} else {
										if (NextIsCircle(box, moveTo - sizeBox * scale.y, direction)) {
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Compares each target's stored world position with a piece's local x and with the board's
	/// local y plus the piece's local y, using the same truncated tolerance as the move checks.
	/// </summary>
	public bool CheckWin() {
		int checkWin = 0;

		if (state == 1) {
			for (int i = 0; i < listCircle.Count; i++) {
				// A blue target counts if any piece covers it, red and yellow included; the loop
				// stops at the first match so a target counts once.
				if ((int)(listPositionWin[0].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[0].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}

			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(listPositionWin[1].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[1].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}

			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(listPositionWin[2].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[2].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}

			// State 1 reads listPositionWin[0] to [2], so its maps need at least three blue boxes
			// or the index lookup throws.
			if (checkWin == 3) {
				return true;
			}
		} else if (state == 2) {
			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(listPositionWin[0].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[0].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}
			
			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(listPositionWin[1].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[1].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}

			if ((int)(circleRed.transform.localPosition.x - positionWinRed.x) == 0) {
				if ((int)(transform.localPosition.y + circleRed.transform.localPosition.y - positionWinRed.y) == 0) {
					checkWin += 1;
				}
			}

			if (checkWin == 3) {
				return true;
			}
		} else if (state == 3) {	
			for (int i = 0; i < listCircle.Count; i++) {
				if ((int)(listPositionWin[0].x - listCircle[i].transform.localPosition.x) == 0) {
					if ((int)(listPositionWin[0].y - (transform.localPosition.y + listCircle[i].transform.localPosition.y)) == 0) {
						checkWin += 1;
						break;
					}
				}
			}
			
			if ((int)(circleRed.transform.localPosition.x - positionWinRed.x) == 0) {
				if ((int)(transform.localPosition.y + circleRed.transform.localPosition.y - positionWinRed.y) == 0) {
					checkWin += 1;
				}
			}

			if ((int)(circleYellow.transform.localPosition.x - positionWinYellow.x) == 0) {
				if ((int)(transform.localPosition.y + circleYellow.transform.localPosition.y - positionWinYellow.y) == 0) {
					checkWin += 1;
				}
			}

			if (checkWin == 3) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets isMove so no further swipe is accepted in this scene, shrinks the pieces to 3.2 and
	/// starts their Animator before the panel appears.
	/// </summary>
	public void GameWinner() {
		isMove = true;

		if (PlayerPrefs.GetInt("mute") == 1) {
			audio.PlayOneShot(audioComplete);
		}

		foreach (GameObject circle in listCircle) {
			circle.transform.localScale = new Vector2(3.2f, 3.2f);
			circle.GetComponent<Animator>().enabled = true;
		}

		StartCoroutine(WaitingAnimBox());
	}

	/// <summary>
	/// After 0.617 s the pieces are hidden and the win panel slides to y 5 times scale.y over half
	/// a second.
	/// </summary>
	public IEnumerator WaitingAnimBox() {
		yield return new WaitForSeconds(0.617f);

		foreach (GameObject circle in listCircle) {
			circle.SetActive(false);
		}

		winScreen.SetActive(true);
		winScreen.transform.DOMoveY(5 * scale.y, 0.5f);
	}
}
