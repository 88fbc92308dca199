// Stand-in for UniRx (MIT, neuecc): Unit, Subject, ReactiveProperty, ReactiveCollection and CompositeDisposable,
// built on System.Reactive's subjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using RxSubject = System.Reactive.Subjects;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		public static Unit Default { get { return default(Unit); } }
		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
		public static bool operator ==(Unit a, Unit b) { return true; }
		public static bool operator !=(Unit a, Unit b) { return false; }
	}

	public sealed class Subject<T> : RxSubject.ISubject<T>, IDisposable
	{
		readonly RxSubject.Subject<T> inner = new RxSubject.Subject<T>();
		public bool HasObservers { get { return inner.HasObservers; } }
		public void OnNext(T value) { inner.OnNext(value); }
		public void OnError(Exception error) { inner.OnError(error); }
		public void OnCompleted() { inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
		public void Dispose() { inner.Dispose(); }
	}

	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
		bool HasValue { get; }
	}

	public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		new T Value { get; set; }
	}

	// Subscribing sends the current value first, then every change; setting an equal value sends nothing.
	[Serializable]
	public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
	{
		[NonSerialized] readonly RxSubject.Subject<T> publisher = new RxSubject.Subject<T>();
		[NonSerialized] bool isDisposed;
		T value;

		public ReactiveProperty() : this(default(T)) { }
		public ReactiveProperty(T initialValue) { SetValue(initialValue); }

		protected virtual IEqualityComparer<T> EqualityComparer { get { return EqualityComparer<T>.Default; } }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer.Equals(this.value, value)) return;
				SetValue(value);
				if (!isDisposed) publisher.OnNext(this.value);
			}
		}

		public bool HasValue { get { return true; } }

		protected virtual void SetValue(T value) { this.value = value; }

		public void SetValueAndForceNotify(T value)
		{
			SetValue(value);
			if (!isDisposed) publisher.OnNext(this.value);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (isDisposed) { observer.OnCompleted(); return Disposable.Empty; }
			observer.OnNext(value);
			return publisher.Subscribe(observer);
		}

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed) return;
			isDisposed = true;
			publisher.OnCompleted();
		}

		public override string ToString() { return value == null ? "(null)" : value.ToString(); }
	}

	/// <summary>
	/// Only count changes can be observed here; UniRx's ReactiveCollection also has ObserveAdd,
	/// ObserveRemove, ObserveMove, ObserveReplace and ObserveReset.
	/// </summary>
	[Serializable]
	public class ReactiveCollection<T> : Collection<T>, IDisposable
	{
		[NonSerialized] RxSubject.Subject<int> countChanged;
		[NonSerialized] bool isDisposed;

		public ReactiveCollection() { }
		public ReactiveCollection(IEnumerable<T> collection) { foreach (var item in collection) Add(item); }

		void NotifyCount() { countChanged?.OnNext(Count); }

		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); NotifyCount(); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); NotifyCount(); }
		protected override void ClearItems()
		{
			int before = Count;
			base.ClearItems();
			if (before > 0) NotifyCount();
		}

		// With notifyCurrentCount the count at subscription time comes first.
		public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
		{
			if (isDisposed) return System.Reactive.Linq.Observable.Empty<int>();
			var subject = countChanged ?? (countChanged = new RxSubject.Subject<int>());
			if (!notifyCurrentCount) return subject;
			return System.Reactive.Linq.Observable.Defer(() => System.Reactive.Linq.Observable.StartWith(subject, Count));
		}

		public void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;
			countChanged?.OnCompleted();
		}
	}

	// Disposes what it holds on Clear/Dispose; anything added after Dispose is disposed at once.
	public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
	{
		readonly object gate = new object();
		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool disposed;

		public CompositeDisposable() { }
		public CompositeDisposable(params IDisposable[] items) { disposables.AddRange(items); }
		public CompositeDisposable(IEnumerable<IDisposable> items) { disposables.AddRange(items); }

		public bool IsDisposed { get { return disposed; } }
		public int Count { get { lock (gate) return disposables.Count; } }
		public bool IsReadOnly { get { return false; } }

		public void Add(IDisposable item)
		{
			if (item == null) throw new ArgumentNullException("item");
			bool now;
			lock (gate) { now = disposed; if (!disposed) disposables.Add(item); }
			if (now) item.Dispose();
		}

		public bool Remove(IDisposable item)
		{
			bool removed;
			lock (gate) removed = !disposed && disposables.Remove(item);
			if (removed) item.Dispose();
			return removed;
		}

		public void Clear()
		{
			IDisposable[] items;
			lock (gate) { items = disposables.ToArray(); disposables.Clear(); }
			foreach (var d in items) d.Dispose();
		}

		public void Dispose()
		{
			lock (gate) { if (disposed) return; disposed = true; }
			Clear();
		}

		public bool Contains(IDisposable item) { lock (gate) return disposables.Contains(item); }
		public void CopyTo(IDisposable[] array, int arrayIndex) { lock (gate) disposables.CopyTo(array, arrayIndex); }
		public IEnumerator<IDisposable> GetEnumerator() { lock (gate) return ((IEnumerable<IDisposable>)disposables.ToArray()).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
