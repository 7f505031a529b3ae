/*
 * Drives one level-select tile, showing its one-based level number, a locked or normal sprite, and
 * zero to three star sprites. Awake caches the sprite components and Start then uses them. Start
 * reads the saved star count from PlayerPrefs, using a key built from StartScript.state and the
 * level index, and passes it to SetStar.
 */
using UnityEngine;

public class LevelScript : MonoBehaviour {
	private tk2dSprite sprite;
	private tk2dSprite tk2dLevelSprite;
	private tk2dSprite tk2dStar1;
	private tk2dSprite tk2dStar2;
	private tk2dSprite tk2dStar3;
	public TextMesh textLevel;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public int level;
	public bool isLock;
	public int numStar;
	// Use this for initialization
	void Awake () {
		sprite = this.GetComponent<tk2dSprite>();
		// Both fields fetch the same tk2dSprite on this object; sprite is used for name-to-id
		// lookups, tk2dLevelSprite for assignment.
		tk2dLevelSprite = this.GetComponent<tk2dSprite>();
		tk2dStar1 = star1.GetComponent<tk2dSprite>();
		tk2dStar2 = star2.GetComponent<tk2dSprite>();
		tk2dStar3 = star3.GetComponent<tk2dSprite>();
		// Sorting order 3 draws the number in front of renderers with a lower order in the same
		// sorting layer.
		textLevel.GetComponent<MeshRenderer> ().sortingOrder = 3;
	}
	void Start () {
		// level is a zero-based index, so level 0 is labelled "1".
		textLevel.text = (level+1)+"";
		if(isLock) {
			tk2dLevelSprite.spriteId = sprite.GetSpriteIdByName("state_lock");
			// A locked tile has its 2D collider turned off, so touches cannot pick it.
			this.gameObject.collider2D.enabled = false;
		}else {
			tk2dLevelSprite.spriteId = sprite.GetSpriteIdByName("state_normal");
			this.gameObject.collider2D.enabled = true;		
		}

		// Example key: state 2 and level 4 give "numStartState24". A missing key reads as 0, so
		// stars stay hidden. Any state other than 1–3 skips SetStar entirely.
		if(StartScript.state == 1) {
			SetStar(PlayerPrefs.GetInt("numStartState1"+level));
		}else if(StartScript.state == 2) {
			SetStar(PlayerPrefs.GetInt("numStartState2"+level));
		}else if(StartScript.state == 3) {
			SetStar(PlayerPrefs.GetInt("numStartState3"+level));
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Only 0–3 change the stars; any other count leaves them as they were. Filled stars come
	/// first, so 2 fills stars one and two.
	/// </summary>
	public void SetStar(int num) {
		if(num == 0) {
			tk2dStar1.spriteId = sprite.GetSpriteIdByName("state_start_hide");
			tk2dStar2.spriteId = sprite.GetSpriteIdByName("state_start_hide");
			tk2dStar3.spriteId = sprite.GetSpriteIdByName("state_start_hide");
		}else if(num == 1) {
			tk2dStar1.spriteId = sprite.GetSpriteIdByName("state_start_normal");
			tk2dStar2.spriteId = sprite.GetSpriteIdByName("state_start_hide");
			tk2dStar3.spriteId = sprite.GetSpriteIdByName("state_start_hide");
		}else if(num == 2) {
			tk2dStar1.spriteId = sprite.GetSpriteIdByName("state_start_normal");
			tk2dStar2.spriteId = sprite.GetSpriteIdByName("state_start_normal");
			tk2dStar3.spriteId = sprite.GetSpriteIdByName("state_start_hide");
		}else if(num == 3) {
			tk2dStar1.spriteId = sprite.GetSpriteIdByName("state_start_normal");
			tk2dStar2.spriteId = sprite.GetSpriteIdByName("state_start_normal");
			tk2dStar3.spriteId = sprite.GetSpriteIdByName("state_start_normal");
		}

	}
}
