// Stand-in for UniRx (MIT, neuecc): the hidden main-thread driver. Frame callbacks, game-time timers, AddTo watches
// and coroutines of the UniRx stand-in (and the SDK stand-ins' callbacks) all run from its Update, on the engine's
// player loop, as UniRx's MainThreadDispatcher does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		internal sealed class Item : IDisposable
		{
			internal float due, period;
			internal int startFrame;
			internal Func<bool> tick;
			internal Action action;
			internal bool cancelled;
			public void Dispose() { cancelled = true; }
		}

		static MainThreadDispatcher instance;
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		readonly List<Item> timers = new List<Item>();
		readonly List<Item> frameItems = new List<Item>();
		readonly List<KeyValuePair<GameObject, IDisposable>> watched = new List<KeyValuePair<GameObject, IDisposable>>();

		internal static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("UniRx.MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
					mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
				}
				return instance;
			}
		}

		// Runs the action on the player loop during the next frame (safe from any thread).
		internal static void Post(Action action)
		{
			posted.Enqueue(action);
			if (mainThreadId == 0 || System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId) { var _ = Instance; }
		}
		static int mainThreadId;

		// Calls tick once per frame, from the frame after this one, until it returns false or the item is disposed.
		internal static Item EveryFrame(Func<bool> tick, int skipFrames = 0)
		{
			var item = new Item { startFrame = Time.frameCount + skipFrames, tick = tick };
			Instance.frameItems.Add(item);
			return item;
		}

		// Runs action after `seconds` of scaled game time (Time.time), then every `period` seconds if period > 0.
		internal static Item AddTimer(double seconds, double period, Action action)
		{
			var item = new Item { due = Time.time + (float)Math.Max(0, seconds), period = (float)period, action = action };
			Instance.timers.Add(item);
			return item;
		}

		internal static void Watch(GameObject target, IDisposable disposable)
		{
			Instance.watched.Add(new KeyValuePair<GameObject, IDisposable>(target, disposable));
		}

		internal static Coroutine RunCoroutine(IEnumerator routine) { return Instance.StartCoroutine(routine); }
		internal static void CancelCoroutine(Coroutine coroutine) { if (instance != null && coroutine != null) instance.StopCoroutine(coroutine); }

		void Update()
		{
			mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
			// Subscriptions tied to destroyed objects end first, before anything else this frame can reach them.
			for (int i = watched.Count - 1; i >= 0; i--)
			{
				if (watched[i].Key == null)
				{
					var d = watched[i].Value;
					watched.RemoveAt(i);
					Guard(d.Dispose);
				}
			}
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--) Guard(action);

			if (timers.Count > 0)
			{
				float now = Time.time;
				var due = timers.FindAll(t => t.cancelled || t.due <= now);
				due.Sort((a, b) => a.due.CompareTo(b.due));
				foreach (var t in due)
				{
					if (t.cancelled) { timers.Remove(t); continue; }
					if (t.period > 0) { t.due += t.period; if (t.due <= now) t.due = now + t.period; } else timers.Remove(t);
					Guard(t.action);
					if (t.cancelled) timers.Remove(t);
				}
			}

			if (frameItems.Count > 0)
			{
				int frame = Time.frameCount;
				foreach (var f in frameItems.ToArray())
				{
					if (f.cancelled) { frameItems.Remove(f); continue; }
					if (frame <= f.startFrame) continue;
					bool keep = false;
					Guard(() => keep = f.tick());
					if (!keep || f.cancelled) frameItems.Remove(f);
				}
			}
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
	}

	public static class Scheduler
	{
		public static IScheduler MainThread { get { return GameTimeScheduler.Instance; } }
	}

	// System.Reactive scheduler in scaled game time on the player loop (UniRx's Scheduler.MainThread).
	internal sealed class GameTimeScheduler : IScheduler
	{
		internal static readonly GameTimeScheduler Instance = new GameTimeScheduler();
		static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		public DateTimeOffset Now { get { return epoch + TimeSpan.FromSeconds(Time.time); } }

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, TimeSpan.Zero, action);
		}

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var work = new Work();
			work.item = MainThreadDispatcher.AddTimer(dueTime.TotalSeconds, 0, () => { if (!work.disposed) work.inner = action(this, state); });
			return work;
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, dueTime - Now, action);
		}

		sealed class Work : IDisposable
		{
			internal MainThreadDispatcher.Item item;
			internal IDisposable inner;
			internal bool disposed;
			public void Dispose() { disposed = true; item?.Dispose(); inner?.Dispose(); }
		}
	}
}
