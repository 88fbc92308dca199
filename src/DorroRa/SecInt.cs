namespace DorroRa
{
	/// <summary>An int held for game logic (scores, turns, goals); converts to and from int.</summary>
	public class SecInt
	{
		public int Value { get; set; }

		public SecInt() { }

		public SecInt(int value)
		{
			Value = value;
		}

		public static implicit operator SecInt(int value) => new SecInt(value);

		public static implicit operator int(SecInt secInt) => secInt.Value;

		public override string ToString() => Value.ToString();
	}
}
