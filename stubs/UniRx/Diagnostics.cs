// Stand-in for UniRx (MIT, neuecc): UniRx.Diagnostics' Debug operator (logs subscription, values, end and cancel
// through UnityEngine.Debug in debug builds), and the UniRx.InternalUtil namespace that the game imports.
using System;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Diagnostics
{
	public static class ObservableDebugExtensions
	{
		public static IObservable<T> Debug<T>(this IObservable<T> source, string label = null)
		{
#if DEBUG
			var l = label == null ? "" : "[" + label + "]";
			return Rx.Create<T>(observer =>
			{
				UnityEngine.Debug.Log(l + "OnSubscribe");
				bool stopped = false;
				var subscription = source.Subscribe(
					x => { UnityEngine.Debug.Log(l + "OnNext(" + x + ")"); observer.OnNext(x); },
					ex => { stopped = true; UnityEngine.Debug.Log(l + "OnError(" + ex + ")"); observer.OnError(ex); },
					() => { stopped = true; UnityEngine.Debug.Log(l + "OnCompleted()"); observer.OnCompleted(); });
				return Disposable.Create(() => { if (!stopped) UnityEngine.Debug.Log(l + "OnCancel"); subscription.Dispose(); });
			});
#else
			return source;
#endif
		}
	}
}

namespace UniRx.InternalUtil
{
	// A namespace of a referenced assembly exists for `using` only when it holds a type.
	internal static class __NamespaceMarker { }
}
