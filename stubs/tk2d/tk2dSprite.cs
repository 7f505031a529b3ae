// Replacement for 2D Toolkit (tk2d), written for this game from its calls: a sprite shows one named
// sprite of its collection. The art itself is a blank placeholder; only the names are kept.
using UnityEngine;

public class tk2dSpriteCollectionData {
	public string[] spriteNames;
}

public class tk2dSprite : MonoBehaviour {
	public tk2dSpriteCollectionData Collection;
	public int spriteId;

	public string CurrentSpriteName { get { return Collection.spriteNames[spriteId]; } }

	public int GetSpriteIdByName(string name) {
		return System.Array.IndexOf(Collection.spriteNames, name);
	}
}
