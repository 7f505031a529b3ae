/// <summary>
/// One level: the cell codes of its board (rows top to bottom), the most moves that still win and
/// the fewest moves that solve it.
/// </summary>
public class ObjectMap {
	public int[,] listMap;
	public int maxStep;
	public int perfect;

	public ObjectMap(int[,] listMap, int maxStep, int perfect) {
		this.listMap = listMap;
		this.maxStep = maxStep;
		this.perfect = perfect;
	}
}
