using UniRx;

namespace DorroRa
{
	/// <summary>
	/// A reactive property whose value is a SecValue of T: subscribers get the value now and on each
	/// change, and the value converts to and from T.
	/// </summary>
	public class SecReactiveProperty<T> : ReactiveProperty<SecValue<T>>
	{
		public SecReactiveProperty() : base(new SecValue<T>(default(T))) { }

		public SecReactiveProperty(T initialValue) : base(new SecValue<T>(initialValue)) { }
	}
}
