// Stand-in for the Unity engine (UnityEngine): yield instructions, Coroutine, AsyncOperation and the coroutine
// scheduler that the player loop (EngineHost.Step) drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.unscaledTimeD + waitTime;
				if (Time.unscaledTimeD + 1e-6 < until) return true;
				until = -1;
				return false;
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Wait wait;
		internal object waitObject;
		internal double waitUntil;
		internal int readyFrame;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal Action onApply; // runs when the operation completes at a frame start
		bool allowActivation = true;
		public bool isDone => done;
		/// <summary>
		/// Progress jumps straight from its waiting value to 1 here: 0 while pending, 0.9 while
		/// allowSceneActivation is false, 1 once done. Unity instead reports loading progress as it
		/// goes, up to 0.9 before activation.
		/// </summary>
		public float progress => done ? 1f : (allowActivation ? 0f : 0.9f);
		/// <summary>
		/// This stub only stores the priority. Unity uses it to order pending async operations.
		/// </summary>
		public int priority { get; set; }
		public bool allowSceneActivation { get => allowActivation; set => allowActivation = value; }
		public event Action<AsyncOperation> completed
		{
			add { if (done) value(this); else completedHandlers += value; }
			remove { completedHandlers -= value; }
		}
		Action<AsyncOperation> completedHandlers;
		internal AsyncOperation() { }
		internal void Complete()
		{
			if (done) return;
			done = true;
			var h = completedHandlers; completedHandlers = null;
			try { h?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset => loaded;
		internal ResourceRequest() { }
	}

	internal static class Coroutines
	{
		internal enum Wait { Frame, Scaled, Fixed, EndOfFrame, Custom, Other, Async }
		internal static readonly List<Coroutine> active = new List<Coroutine>();
		internal static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner == null || owner.gameObjectInternal == null || !owner.gameObjectInternal.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			owner.coroutines.Add(co);
			active.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var co in owner.coroutines.ToArray()) if (!co.done && match(co)) Finish(co);
		}

		internal static void Finish(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			co.owner?.coroutines.Remove(co);
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					co.stack.Push(nested);
					continue;
				}
				SetWait(co, y);
				return;
			}
		}

		static void SetWait(Coroutine co, object y)
		{
			co.waitObject = y;
			co.readyFrame = Time.frameCount + 1;
			switch (y)
			{
				case WaitForSeconds w: co.wait = Wait.Scaled; co.waitUntil = Time.timeD + w.seconds; break;
				case WaitForFixedUpdate _: co.wait = Wait.Fixed; break;
				case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; co.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; break;
				case CustomYieldInstruction _: co.wait = Wait.Custom; break;
				case Coroutine _: co.wait = Wait.Other; break;
				case AsyncOperation _: co.wait = Wait.Async; break;
				default: co.wait = Wait.Frame; break;
			}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case Wait.Frame: case Wait.Fixed: case Wait.EndOfFrame: return true;
				case Wait.Scaled: return Time.timeD + 1e-6 >= co.waitUntil;
				case Wait.Custom:
					try { return !((CustomYieldInstruction)co.waitObject).keepWaiting; }
					catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return false; }
				case Wait.Other: return ((Coroutine)co.waitObject).done;
				case Wait.Async: return ((AsyncOperation)co.waitObject).isDone;
				default: return false;
			}
		}

		// phase: Fixed (after FixedUpdate), Frame (after Update: null, seconds, custom, coroutine, async) or EndOfFrame.
		internal static void Run(Wait phase)
		{
			int frame = Time.frameCount;
			foreach (var co in active.ToArray())
			{
				if (co.done || co.readyFrame > frame) continue;
				bool inPhase = phase == Wait.Frame ? co.wait != Wait.Fixed && co.wait != Wait.EndOfFrame : co.wait == phase;
				if (!inPhase) continue;
				if (co.owner == null || co.owner.destroyed) { Finish(co); continue; }
				if (Ready(co)) Advance(co);
			}
			active.RemoveAll(c => c.done);
		}

		internal static void Clear()
		{
			foreach (var co in active) co.done = true;
			active.Clear();
		}
	}
}
