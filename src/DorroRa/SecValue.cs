using System.Collections.Generic;

namespace DorroRa
{
	/// <summary>
	/// A value held for game logic that converts to and from T. Two holders are equal when their
	/// values are, so a reactive property of them publishes real changes only.
	/// </summary>
	public class SecValue<T>
	{
		public T Value { get; set; }

		public SecValue() { }

		public SecValue(T value)
		{
			Value = value;
		}

		public static implicit operator SecValue<T>(T value) => new SecValue<T>(value);

		public static implicit operator T(SecValue<T> secValue) => secValue.Value;

		public override bool Equals(object obj) => obj is SecValue<T> other && EqualityComparer<T>.Default.Equals(Value, other.Value);

		public override int GetHashCode() => EqualityComparer<T>.Default.GetHashCode(Value);

		public override string ToString() => Value?.ToString() ?? string.Empty;
	}
}
