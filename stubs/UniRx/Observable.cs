// Stand-in for UniRx (MIT, neuecc): the `Observable` factories and operators the game uses. Plain operators forward to
// System.Reactive; time and frame based ones run in scaled game time on the engine's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		FixedUpdate,
		EndOfFrame,
	}

	public static partial class Observable
	{
		// ---- factories ----
		public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
		public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) { return Rx.Defer(observableFactory); }
		public static IObservable<T> Throw<T>(Exception error, System.Reactive.Concurrency.IScheduler scheduler) { return Rx.Throw<T>(error, scheduler); }
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }
		public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) { return Rx.CombineLatest(sources); }

		public static IObservable<long> Interval(TimeSpan period) { return Timer(period, period); }

		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Rx.Create<long>(observer => MainThreadDispatcher.AddTimer(dueTime.TotalSeconds, 0, () =>
			{
				observer.OnNext(0L);
				observer.OnCompleted();
			}));
		}

		public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
		{
			return Rx.Create<long>(observer =>
			{
				long count = 0;
				return MainThreadDispatcher.AddTimer(dueTime.TotalSeconds, Math.Max(period.TotalSeconds, 0.000001), () => observer.OnNext(count++));
			});
		}

		/// <summary>
		/// frameCountType is ignored here and every frame is counted on the same update loop,
		/// unlike UniRx, where it picks the Update, FixedUpdate or end-of-frame loop.
		/// </summary>
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<long>(observer => MainThreadDispatcher.EveryFrame(() =>
			{
				observer.OnNext(0L);
				observer.OnCompleted();
				return false;
			}, Math.Max(0, dueTimeFrameCount - 1)));
		}

		// Emits 0, 1, 2 ... once per frame, starting with the next frame.
		public static IObservable<long> EveryUpdate()
		{
			return Rx.Create<long>(observer =>
			{
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() => { observer.OnNext(count++); return true; });
			});
		}

		/// <summary>
		/// As in TimerFrame, frameCountType is ignored here, while UniRx waits for the loop that it
		/// names.
		/// </summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<Unit>(observer => MainThreadDispatcher.EveryFrame(() =>
			{
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
				return false;
			}));
		}

		// Runs the coroutine on the player loop; emits Unit when it ends (and on every yield if publishEveryYield).
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return Rx.Create<Unit>(observer =>
			{
				var cancel = new BooleanDisposable();
				var handle = MainThreadDispatcher.RunCoroutine(Wrap(coroutine(), observer, cancel, publishEveryYield));
				return Disposable.Create(() => { cancel.Dispose(); MainThreadDispatcher.CancelCoroutine(handle); });
			});
		}

		static IEnumerator Wrap(IEnumerator routine, IObserver<Unit> observer, BooleanDisposable cancel, bool publishEveryYield)
		{
			while (true)
			{
				if (cancel.IsDisposed) yield break;
				bool moved;
				try { moved = routine.MoveNext(); }
				catch (Exception e) { if (!cancel.IsDisposed) observer.OnError(e); yield break; }
				if (!moved) break;
				if (publishEveryYield && !cancel.IsDisposed) observer.OnNext(Unit.Default);
				yield return routine.Current;
			}
			if (cancel.IsDisposed) yield break;
			if (!publishEveryYield) observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		// ---- operators ----
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) { return Rx.Select(source, selector); }
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) { return Rx.Select(source, selector); }
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate) { return Rx.Where(source, predicate); }
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return Rx.Do(source, onNext, onError); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return Rx.Do(source, onNext, onCompleted); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) { return Rx.Do(source, onNext, onError, onCompleted); }
		public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) { return Rx.Do(source, _ => { }, onError); }
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) { return Rx.SelectMany(source, selector); }
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) { return Rx.SelectMany(source, other); }
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, GameTimeScheduler.Instance); }
		public static IObservable<TR> Zip<TL, TRight, TR>(this IObservable<TL> left, IObservable<TRight> right, Func<TL, TRight, TR> selector) { return Rx.Zip(left, right, selector); }
		public static IObservable<TR> CombineLatest<TL, TRight, TR>(this IObservable<TL> left, IObservable<TRight> right, Func<TL, TRight, TR> selector) { return Rx.CombineLatest(left, right, selector); }
		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) { return Rx.ToObservable(source); }

		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext)
		{
			return source.Subscribe(x => onNext(x, state));
		}

		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext, Action<Exception, TState> onError)
		{
			return source.Subscribe(x => onNext(x, state), ex => onError(ex, state));
		}

		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext, Action<Exception, TState> onError, Action<TState> onCompleted)
		{
			return source.Subscribe(x => onNext(x, state), ex => onError(ex, state), () => onCompleted(state));
		}
	}
}
