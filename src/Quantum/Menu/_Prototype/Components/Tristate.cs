/// <summary>
/// Three-valued flag stored as an sbyte: True is 1, False is -1 and Null is 0. default(Tristate)
/// therefore equals Null.
/// </summary>
public struct Tristate
{
	private readonly sbyte _value;

	private Tristate(sbyte value)
	{
		_value = value;
	}

	public static readonly Tristate True = new Tristate(1);
	public static readonly Tristate False = new Tristate(-1);
	public static readonly Tristate Null = new Tristate(0);

	public bool IsNotNull() => _value != 0;

	/// <summary>
	/// Only True converts to true. False and Null both give false, so use IsNotNull to tell them
	/// apart.
	/// </summary>
	public static implicit operator bool(Tristate state) => state._value > 0;

	public static bool operator ==(Tristate a, Tristate b) => a._value == b._value;

	public static bool operator !=(Tristate a, Tristate b) => a._value != b._value;

	public override bool Equals(object obj) => obj is Tristate other && other._value == _value;

	public override int GetHashCode() => _value;
}
