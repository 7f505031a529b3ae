using UnityEngine;

/// <summary>
/// The levels of each mode, with the cell codes of MainScript.LoadMap.
/// </summary>
public class MapScript : MonoBehaviour {
	// [state - 1, level]
	private static ObjectMap[,] maps = {
		{
			new ObjectMap(new int[,] { { 4, 4, 4 }, { 1, 1, 1 }, { 0, 0, 0 } }, 3, 1),
			new ObjectMap(new int[,] { { 1, 0, 4 }, { 99, 7, 99 }, { 1, 0, 4 } }, 4, 2),
			new ObjectMap(new int[,] { { 0, 99, 4 }, { 99, 4, 4 }, { 1, 1, 1 } }, 8, 4)
		}, {
			new ObjectMap(new int[,] { { 1, 0, 4 }, { 2, 0, 5 }, { 1, 0, 4 } }, 4, 2),
			new ObjectMap(new int[,] { { 5, 2, 1 }, { 4, 1, 0 }, { 99, 4, 99 } }, 6, 3),
			new ObjectMap(new int[,] { { 1, 1, 99 }, { 0, 4, 4 }, { 0, 5, 2 } }, 8, 4)
		}, {
			new ObjectMap(new int[,] { { 2, 0, 5 }, { 1, 0, 4 }, { 3, 0, 6 } }, 4, 2),
			new ObjectMap(new int[,] { { 1, 0, 6 }, { 2, 3, 99 }, { 0, 4, 5 } }, 10, 5),
			new ObjectMap(new int[,] { { 99, 0, 4 }, { 99, 6, 5 }, { 3, 1, 2 } }, 10, 5)
		}
	};

	/// <summary>
	/// The map of that level in that mode, or null where there is none.
	/// </summary>
	public static ObjectMap GetObjectMap(int level, int state) {
		if (state < 1 || state > maps.GetLength(0) || level < 0 || level >= maps.GetLength(1)) {
			return null;
		}

		return maps[state - 1, level];
	}
}
