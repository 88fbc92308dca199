namespace DorroRa
{
	/// <summary>A long held for game logic; converts to and from long.</summary>
	public class SecLong
	{
		public long Value { get; set; }

		public SecLong() { }

		public SecLong(long value)
		{
			Value = value;
		}

		public static implicit operator SecLong(long value) => new SecLong(value);

		public static implicit operator long(SecLong secLong) => secLong.Value;

		public override string ToString() => Value.ToString();
	}
}
