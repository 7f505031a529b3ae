/*
 * Shows the result screen for a finished level and saves progress. Start compares the step count
 * against the perfect and maxStep thresholds to choose zero to three stars, sets the caption and
 * star sprites, and keeps the best star count in PlayerPrefs under a key built from
 * StartScript.state and MainScript.level. Any non-failing result also unlocks the next level
 * through SetOpenLevel. EasyTouch events are subscribed in OnEnable and removed in OnDisable and
 * OnDestroy. Tapping buttonFace plays a click, then pulses the button and either shares or briefly
 * shows a no-connection dialog.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class WinScript : MonoBehaviour {

	public MainScript mainScript;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject buttonFace;
	public TextMesh textPerfect;

	private tk2dSprite sprite;
	private tk2dSprite tk2dstar1;
	private tk2dSprite tk2dstar2;
	private tk2dSprite tk2dstar3;
	public AudioClip audioClick;
	public ShareFBScript shareFBScript;
	public GameObject dialogNoConnect;

	/// <summary>
	/// Caches the sprite components that Start needs, puts the caption's renderer on the named
	/// sorting layer at order 5, and hides the no-connection dialog until a share attempt fails.
	/// </summary>
	void Awake() {
		sprite = GetComponent<tk2dSprite>();
		textPerfect.GetComponent<MeshRenderer>().sortingLayerName = "New Layer 2";
		textPerfect.GetComponent<MeshRenderer>().sortingOrder = 5;
		tk2dstar1 = star1.GetComponent<tk2dSprite>();
		tk2dstar2 = star2.GetComponent<tk2dSprite>();
		tk2dstar3 = star3.GetComponent<tk2dSprite>();
		dialogNoConnect.SetActive(false);
	}

	void Start() {	
		// Star bands, for example with perfect 10 and maxStep 20, so the middle bound is 10 + (20
		// - 10) / 2 = 15: step 8 gives three stars, 12 gives two, 18 gives one, 21 fails.
		if(mainScript.step <= mainScript.perfect) {
			SetOpenLevel();
			textPerfect.text = "PERFECT";
			tk2dstar1.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			tk2dstar2.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			tk2dstar3.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			if(StartScript.state == 1) {
				// Three stars is the highest result, so it is written directly without comparing
				// against the stored value.
				PlayerPrefs.SetInt("numStartState1" + MainScript.level, 3);

			} else if(StartScript.state == 2) {
				PlayerPrefs.SetInt("numStartState2" + MainScript.level, 3);
				
			} else if(StartScript.state == 3) {
				PlayerPrefs.SetInt("numStartState3" + MainScript.level, 3);
			}
		} 

		else if(mainScript.step > mainScript.perfect && mainScript.step <= mainScript.perfect + (mainScript.maxStep - mainScript.perfect)/2) {
			SetOpenLevel();
			textPerfect.text = "LEVEL COMPLETE!";
			tk2dstar1.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			tk2dstar2.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			tk2dstar3.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			if(StartScript.state == 1) {
				// Writes only when the stored count is lower, so replaying with a worse result
				// never lowers a saved best.
				if(2 > PlayerPrefs.GetInt("numStartState1" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState1" + MainScript.level, 2);
				}
			} else if(StartScript.state == 2) {
				if(2 > PlayerPrefs.GetInt("numStartState2" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState2" + MainScript.level, 2);
				}
			} else if(StartScript.state == 3) {
				if(2 > PlayerPrefs.GetInt("numStartState3" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState3" + MainScript.level, 2);
				}
			}
		} 

		else if(mainScript.step > mainScript.perfect + (mainScript.maxStep - mainScript.perfect)/2 && mainScript.step <= mainScript.maxStep) {
			SetOpenLevel();
			textPerfect.text = "LEVEL COMPLETE!";
			tk2dstar1.spriteId = sprite.GetSpriteIdByName("main_star_normal");
			tk2dstar2.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			tk2dstar3.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			if(StartScript.state == 1) {
				if(1 > PlayerPrefs.GetInt("numStartState1" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState1" + MainScript.level, 1);
				}
			} else if(StartScript.state == 2) {
				if(1 > PlayerPrefs.GetInt("numStartState2" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState2" + MainScript.level, 1);
				}
			} else if(StartScript.state == 3) {
				if(1 > PlayerPrefs.GetInt("numStartState3" + MainScript.level)) {
					PlayerPrefs.SetInt("numStartState3" + MainScript.level, 1);
				}
			}
		} 

		else if(mainScript.step > mainScript.maxStep) {
			// A failed level does not call SetOpenLevel, so nothing is unlocked, and the stored
			// star count stays as it was.
			textPerfect.text = "LEVEL FAILED!";
			tk2dstar1.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			tk2dstar2.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			tk2dstar3.spriteId = sprite.GetSpriteIdByName("main_star_hide");
			if(StartScript.state == 1) {
				if(PlayerPrefs.GetInt("numStartState1" + MainScript.level) == 0) {
					PlayerPrefs.SetInt("numStartState1" + MainScript.level, 0);
				}
			} else if(StartScript.state == 2) {
				if(PlayerPrefs.GetInt("numStartState2" + MainScript.level) == 0) {
					PlayerPrefs.SetInt("numStartState2" + MainScript.level, 0);
				}
			} else if(StartScript.state == 3) {
				if(PlayerPrefs.GetInt("numStartState3" + MainScript.level) == 0) {
					PlayerPrefs.SetInt("numStartState3" + MainScript.level, 0);
				}
			}
		} 
	}

	// SET OPEN LEVEL
	public void SetOpenLevel() {
		// Skips the last level; for example, with maxLevel 10, finishing level 8 raises the stored
		// open level to 9, while finishing level 9 changes nothing.
		if(MainScript.level < StateScript.maxLevel - 1) {
			if(StartScript.state == 1) {
				if(MainScript.level + 1 > PlayerPrefs.GetInt("openLevelState1")) {
					PlayerPrefs.SetInt("openLevelState1", MainScript.level + 1);
				}
			} else if(StartScript.state == 2) {
				if(MainScript.level + 1 > PlayerPrefs.GetInt("openLevelState2")) {
					PlayerPrefs.SetInt("openLevelState2", MainScript.level + 1);
				}
			} else if(StartScript.state == 3) {
				if(MainScript.level + 1 > PlayerPrefs.GetInt("openLevelState3")) {
					PlayerPrefs.SetInt("openLevelState3", MainScript.level + 1);
				}
			}
		}
	}

	// Subscribe to events
	void OnEnable()
	{
		// Handlers stay attached only while the component is enabled, because these are static
		// events that outlive this object.
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}
	
	void OnDisable()
	{
		UnsubscribeEvent();
	}
	
	void OnDestroy()
	{
		UnsubscribeEvent();
	}
	
	/// <summary>
	/// Called from both OnDisable and OnDestroy; removing a handler that is not attached leaves a
	/// C# event unchanged, so the repeat does no harm.
	/// </summary>
	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	public void On_TouchStart(Gesture gesture){
		if(gesture.pickObject == buttonFace) {
			// The click sound plays only when the stored "mute" value equals 1.
			if(PlayerPrefs.GetInt("mute") == 1) {
				audio.PlayOneShot(audioClick);
			}	
		}
	}

	public void On_TouchDown(Gesture gesture){
	}

	public void On_TouchUp(Gesture gesture){
		if(gesture.pickObject == buttonFace) {
			StartCoroutine(AnimZoomOut(buttonFace));
		}
	}

	void Update() {
	}

	public IEnumerator AnimZoomOut(GameObject game) {
		// Scales the button up to 1.3 over 0.4 seconds, then AnimZoomIn scales it back over
		// another 0.4, so the share or dialog follows about 0.8 seconds after release.
		yield return game.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.4f).WaitForCompletion();
		StartCoroutine(AnimZoomIn(game));
	}
	
	public IEnumerator AnimZoomIn(GameObject game) {
		yield return game.transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).WaitForCompletion();
		if(shareFBScript.HasConnection()) {
			shareFBScript.ShareFB();
		} else {
			// The dialog is shown for one second, then Waiting hides it again.
			dialogNoConnect.SetActive(true);
			StartCoroutine(Waiting());
		}
	}
	
	public IEnumerator Waiting() {
		yield return new WaitForSeconds(1);
		dialogNoConnect.SetActive(false);
	}
}
