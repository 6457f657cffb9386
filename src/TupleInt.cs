/// <summary>
/// A pair of ints, e.g. a board slot (row, column) or a requirement's two parameters.
/// </summary>
public struct TupleInt {
	public int Val1;
	public int Val2;

	public TupleInt (int Val1, int Val2) {
		this.Val1 = Val1;
		this.Val2 = Val2;
	}
}
