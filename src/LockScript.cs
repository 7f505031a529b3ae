/*
 * Runs a panel with an OK button that listens to global EasyTouch touch events only while enabled.
 * A touch on the button shows the pressed sprite and may play a click. Release restores the normal
 * sprite, tweens the panel upward, then deactivates it, which unsubscribes the handlers.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LockScript : MonoBehaviour {
	private tk2dSprite sprite;
	private tk2dSprite tk2dBtnOK;
	public GameObject buttonOk;
	public TextMesh textOk;
	private Vector2 scale;
	public AudioClip audioClick;

	// Use this for initialization
	void Awake () {
		// Scale is relative to a 640x1136 layout; a screen 2272 high gives scale.y 2.
		scale = new Vector2 (Screen.width / 640f,Screen.height / 1136f);
		sprite = this.GetComponent<tk2dSprite>();
		textOk.GetComponent<MeshRenderer> ().sortingLayerName = "New Layer 3";
		textOk.GetComponent<MeshRenderer> ().sortingOrder = 3;
		tk2dBtnOK =  buttonOk.GetComponent<tk2dSprite>();
	}

	void Start () {
	
	}

	void OnEnable(){		
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable(){
		UnsubscribeEvent();
	}
	
	void OnDestroy(){
		UnsubscribeEvent();
	}

	void UnsubscribeEvent(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	public void On_TouchStart(Gesture gesture){
		if (gesture.pickObject == buttonOk) {
			// The click plays only when the "mute" preference equals 1.
			if(PlayerPrefs.GetInt("mute") == 1) {
				audio.PlayOneShot(audioClick);
			}
			tk2dBtnOK.spriteId = sprite.GetSpriteIdByName ("start_btn_press");
		}
	}

	public void On_TouchDown(Gesture gesture){

	}

	public void On_TouchUp(Gesture gesture){
		if (gesture.pickObject == buttonOk) {
			tk2dBtnOK.spriteId = sprite.GetSpriteIdByName ("start_btn_normal");
			StartCoroutine(DoMoveBegin());
		}
	}

	public IEnumerator DoMoveBegin() {
		// Tweens world y to 50*scale.y over 0.25 seconds and waits for it to finish before hiding
		// the panel.
		yield return gameObject.transform.DOMoveY (50*scale.y, 0.25f).WaitForCompletion ();
		this.gameObject.SetActive (false);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
