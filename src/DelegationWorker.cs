using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs delayed jobs, per-frame jobs and coroutines for callers that are not MonoBehaviours or may
/// be gone before the work ends. Its runner object survives scene loads; Reset cancels everything
/// still pending.
/// </summary>
public static class DelegationWorker
{
	private class Job
	{
		public float Elapsed;
		public float Duration;
		public float Period;
		public float NextRun;
		public Action Action;
		public bool EveryFrame;
		public bool Stopped;
	}

	/// <summary>The component that carries the jobs and coroutines from frame to frame.</summary>
	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			var deltaTime = Time.deltaTime;
			foreach (var job in jobs.ToArray())
			{
				if (job.Stopped)
					continue;
				job.Elapsed += deltaTime;
				if (job.EveryFrame)
				{
					job.Action();
					if (job.Elapsed >= job.Duration)
						job.Stopped = true;
				}
				else if (job.Period > 0f)
				{
					while (!job.Stopped && job.Elapsed >= job.NextRun && job.NextRun <= job.Duration)
					{
						job.NextRun += job.Period;
						job.Action();
					}
					if (job.Elapsed >= job.Duration)
						job.Stopped = true;
				}
				else if (job.Elapsed >= job.Duration)
				{
					job.Stopped = true;
					job.Action();
				}
			}
			jobs.RemoveAll(job => job.Stopped);
		}
	}

	private static readonly List<Job> jobs = new List<Job>();
	private static Runner runner;

	private static Runner Worker
	{
		get
		{
			if (runner == null)
			{
				var go = new GameObject("DelegationWorker");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			return runner;
		}
	}

	private static Job Add(Job job)
	{
		var _ = Worker;
		jobs.Add(job);
		return job;
	}

	/// <summary>Calls action once, after seconds.</summary>
	public static void CreateReservedJob(float seconds, Action action)
	{
		Add(new Job { Duration = seconds, Action = action });
	}

	/// <summary>Calls action every frame for seconds.</summary>
	public static void CreateJobOnUpdate(float seconds, Action action)
	{
		Add(new Job { Duration = seconds, Action = action, EveryFrame = true });
	}

	/// <summary>Calls action every period seconds until duration has passed; the returned action stops it early.</summary>
	public static Action CreateJobOnPeriod(float period, float duration, Action action)
	{
		var job = Add(new Job { Period = period, NextRun = period, Duration = duration, Action = action });
		return () => job.Stopped = true;
	}

	public static Coroutine DriveCoroutine(IEnumerator routine)
	{
		return Worker.StartCoroutine(routine);
	}

	/// <summary>Runs routine on the worker; yielding the result waits for it to end.</summary>
	public static Coroutine DriveCoroutineAndYield(IEnumerator routine)
	{
		return Worker.StartCoroutine(routine);
	}

	/// <summary>Calls action after seconds, on a coroutine of the worker.</summary>
	public static Coroutine DriveCoroutineWaitForSeconds(float seconds, Action action)
	{
		return Worker.StartCoroutine(WaitAndCall(seconds, action));
	}

	public static void StopDelegationCoroutine(IEnumerator routine)
	{
		if (runner != null && routine != null)
			runner.StopCoroutine(routine);
	}

	/// <summary>Cancels every pending job and coroutine.</summary>
	public static void Reset()
	{
		foreach (var job in jobs)
			job.Stopped = true;
		jobs.Clear();
		if (runner != null)
			runner.StopAllCoroutines();
	}

	private static IEnumerator WaitAndCall(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}
