/// <summary>
/// A weighted option: an int value (e.g. a formation id or a power multiplier) with its chance.
/// </summary>
public struct IntAndFloat {
	public int IntValue;
	public float FloatValue;

	public IntAndFloat (int IntValue, float FloatValue) {
		this.IntValue = IntValue;
		this.FloatValue = FloatValue;
	}
}
