// Stand-in for UniRx (MIT, neuecc): the Unity-side parts - AddTo (disposal with a GameObject), awaiting yield
// instructions and coroutines, ObservableWWW (HTTP through the engine's WWW, results delivered on the player loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			if (disposable == null) throw new ArgumentNullException("disposable");
			if (container == null) throw new ArgumentNullException("container");
			container.Add(disposable);
			return disposable;
		}

		// Disposed when the GameObject is destroyed (at once if it already is).
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (disposable == null) throw new ArgumentNullException("disposable");
			if (gameObject == null) { disposable.Dispose(); return disposable; }
			// Unlike UniRx, which adds an ObservableDestroyTrigger to the GameObject and disposes
			// from its OnDestroy, this stub only records the pair. The dispatcher's Update
			// disposes it on a later frame, once the object reads as destroyed, so the
			// subscription can still receive values until then.
			MainThreadDispatcher.Watch(gameObject, disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
			return AddTo(disposable, gameObjectComponent.gameObject);
		}
	}

	// `await` on a Coroutine, a YieldInstruction or an IEnumerator (WaitUntil...): resumes on the player loop.
	public static class UnityAwaitExtensions
	{
		public static YieldAwaiter GetAwaiter(this Coroutine coroutine) { return YieldAwaiter.Start(coroutine); }
		public static YieldAwaiter GetAwaiter(this YieldInstruction instruction) { return YieldAwaiter.Start(instruction); }
		public static YieldAwaiter GetAwaiter(this CustomYieldInstruction instruction) { return YieldAwaiter.Poll(instruction); }
		public static YieldAwaiter GetAwaiter(this IEnumerator coroutine) { return YieldAwaiter.Start(coroutine); }
	}

	public sealed class YieldAwaiter : INotifyCompletion
	{
		bool completed;
		Action continuation;

		internal static YieldAwaiter Start(object instruction)
		{
			var awaiter = new YieldAwaiter();
			MainThreadDispatcher.RunCoroutine(awaiter.Run(instruction));
			return awaiter;
		}

		internal static YieldAwaiter Poll(CustomYieldInstruction instruction)
		{
			var awaiter = new YieldAwaiter();
			if (!instruction.keepWaiting) awaiter.completed = true;
			else MainThreadDispatcher.EveryFrame(() =>
			{
				if (instruction.keepWaiting) return true;
				awaiter.Complete();
				return false;
			}, -1);
			return awaiter;
		}

		IEnumerator Run(object instruction)
		{
			yield return instruction;
			Complete();
		}

		void Complete()
		{
			completed = true;
			var c = continuation;
			continuation = null;
			c?.Invoke();
		}

		public bool IsCompleted { get { return completed; } }
		public void OnCompleted(Action continuation) { if (completed) continuation(); else this.continuation += continuation; }
		public void GetResult() { }
	}

	public class WWWErrorException : Exception
	{
		public string RawErrorMessage { get; private set; }
		public bool HasResponse { get; private set; }
		public string Text { get; private set; }
		public HttpStatusCode StatusCode { get; private set; }
		public Dictionary<string, string> ResponseHeaders { get; private set; }
		public WWW WWW { get; private set; }

		public WWWErrorException(WWW www, string text) : base(www.error)
		{
			WWW = www;
			RawErrorMessage = www.error;
			ResponseHeaders = www.responseHeaders;
			Text = text;
			HasResponse = false;
			var parts = (RawErrorMessage ?? "").Split(' ');
			if (parts.Length > 0 && int.TryParse(parts[0], out var code)) { HasResponse = true; StatusCode = (HttpStatusCode)code; }
			if (ResponseHeaders != null && ResponseHeaders.TryGetValue("STATUS", out var status))
			{
				var s = status.Split(' ');
				if (s.Length > 1 && int.TryParse(s[1], out var c)) { HasResponse = true; StatusCode = (HttpStatusCode)c; }
			}
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
		}
	}

	// Each request starts when subscribed; a failed request (www.error set) ends in OnError(WWWErrorException).
	public static class ObservableWWW
	{
		public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => headers == null ? new WWW(url) : new WWW(url, null, headers), progress, true).Select(w => w.text);
		}

		public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), progress, true).Select(w => w.text);
		}

		public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), progress, false);
		}

		static IObservable<WWW> Fetch(Func<WWW> request, IProgress<float> progress, bool disposeAfter)
		{
			return Rx.Create<WWW>(observer =>
			{
				var www = request();
				bool done = false;
				var item = MainThreadDispatcher.EveryFrame(() =>
				{
					if (!www.isDone)
					{
						progress?.Report(www.progress);
						return true;
					}
					done = true;
					progress?.Report(1f);
					if (!string.IsNullOrEmpty(www.error))
					{
						string text = null;
						try { text = www.text; } catch { }
						observer.OnError(new WWWErrorException(www, text));
					}
					else
					{
						observer.OnNext(www);
						observer.OnCompleted();
					}
					if (disposeAfter) www.Dispose();
					return false;
				}, -1);
				return System.Reactive.Disposables.Disposable.Create(() => { item.Dispose(); if (!done) www.Dispose(); });
			});
		}
	}
}
