// Stand-in for LeanTween (Dented Pixel, MIT): tweens of position, local position, scale, rotation
// and plain values, stepped on the engine's player loop by one hidden driver object ("~LeanTween",
// kept across scene loads). Each tween waits its delay, calls onStart, moves its target from the
// value it has then (or setFrom) to its end value over its time through its ease, calls onUpdate each
// frame, loops (clamp or ping-pong, with counts) and then calls onComplete. A tween whose target
// object is destroyed is dropped without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInOutCubic, easeInOutQuart, easeOutSine,
	easeOutBounce, easeInBack, easeOutBack, easeOutElastic, easeSpring, once, clamp, pingPong, animationCurve
}

public class LeanTween : MonoBehaviour
{
	static LeanTween driver;
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static int nextId = 1;
	static int globalCounter;

	static Transform Driver()
	{
		if (driver == null)
		{
			tweens.Clear();
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<LeanTween>();
		}
		return driver.transform;
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, Vector3 to, float time)
	{
		var empty = Driver();
		var d = new LTDescr(kind, gameObject == null ? null : gameObject.transform, to, time, nextId++);
		if (kind == LTDescr.Kind.Value || kind == LTDescr.Kind.Callback)
			d.target = gameObject is null ? empty : (gameObject == null ? null : gameObject.transform); // a destroyed object's tween is dropped
		tweens.Add(d);
		globalCounter++;
		return d;
	}

	/// <summary>
	/// The count is ignored here, whereas LeanTween itself sizes its tween pool by it.
	/// </summary>
	public static void init(int maxSimultaneousTweens) { Driver(); }

	// Drops every tween without calling anything.
	public static void reset()
	{
		foreach (var d in tweens)
			d.removed = true;
		tweens.Clear();
	}

	// Ids stay unique across resets, so an id the game still holds never cancels a newer tween.
	public static void resetGlobalCount() { globalCounter = 0; }

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Move, gameObject, to, time);
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.MoveLocal, gameObject, to, time);
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Scale, gameObject, to, time);
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Rotate, gameObject, to, time);
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.RotateLocal, gameObject, to, time);

	public static LTDescr value(GameObject gameObject, float from, float to, float time) => Add(LTDescr.Kind.Value, gameObject, new Vector3(to, 0, 0), time).setFrom(from);
	public static LTDescr value(float from, float to, float time) => value(null, from, to, time);
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) => value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

	public static LTDescr delayedCall(float delayTime, Action callback) => Add(LTDescr.Kind.Callback, null, Vector3.zero, delayTime).setOnComplete(callback);

	public static LTSeq sequence() => new LTSeq(nextId++);

	public static LTDescr descr(int uniqueId) => tweens.Find(d => d.uniqueId == uniqueId);

	public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		if (gameObject == null)
			return;
		var trans = gameObject.transform;
		foreach (var d in tweens.ToArray())
			if (!d.removed && d.target == trans)
				Cancel(d, callOnComplete);
	}

	public static void cancel(int uniqueId) { cancel(uniqueId, false); }

	public static void cancel(int uniqueId, bool callOnComplete)
	{
		foreach (var d in tweens.ToArray())
			if (!d.removed && (d.uniqueId == uniqueId || d.sequenceId == uniqueId))
				Cancel(d, callOnComplete);
	}

	public static void cancelAll() { reset(); }

	static void Cancel(LTDescr d, bool callOnComplete)
	{
		d.removed = true;
		tweens.Remove(d);
		if (callOnComplete)
			d.Complete();
	}

	public static bool isTweening(GameObject gameObject = null)
	{
		if (gameObject == null)
			return tweens.Count > 0;
		var trans = gameObject.transform;
		return tweens.Exists(d => d.target == trans);
	}

	public static bool isTweening(int uniqueId) => tweens.Exists(d => d.uniqueId == uniqueId || d.sequenceId == uniqueId);

	internal override void EngineUpdate()
	{
		if (driver != this)
			return;
		foreach (var d in tweens.ToArray())
		{
			if (d.removed)
				continue;
			if (d.target == null || d.target.gameObject == null)
			{
				d.removed = true;
				tweens.Remove(d);
				continue;
			}
			if (d.Step(d.useUnscaled ? Time.unscaledDeltaTime : Time.deltaTime))
			{
				d.removed = true;
				tweens.Remove(d);
				d.Complete();
			}
		}
	}
}

public class LTDescr
{
	internal enum Kind { Move, MoveLocal, Scale, Rotate, RotateLocal, Value, Callback }

	readonly Kind kind;
	internal Transform target;
	internal bool removed, useUnscaled;
	internal int sequenceId = -1;
	bool started, fromSet, paused, destroyOnComplete;
	int direction = 1, loopCount;
	LeanTweenType loopType = LeanTweenType.once, ease = LeanTweenType.linear;
	AnimationCurve curve;
	Action onStart, onComplete;
	Action<object> onCompleteObject;
	object onCompleteParam;
	Action<float> onUpdateFloat;
	Action<Vector3> onUpdateVector3;

	public float time, delay, passed;
	public Vector3 from, to;

	internal LTDescr(Kind kind, Transform target, Vector3 to, float time, int uniqueId)
	{
		this.kind = kind;
		this.target = target;
		this.to = to;
		this.time = time;
		this.uniqueId = uniqueId;
	}

	public int uniqueId { get; }
	public int id => uniqueId;
	public Transform trans => target;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setEase(AnimationCurve easeCurve) { curve = easeCurve; ease = LeanTweenType.animationCurve; return this; }
	public LTDescr setEaseLinear() => setEase(LeanTweenType.linear);
	public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
	public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);
	public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setFrom(Vector3 from) { this.from = from; fromSet = true; return this; }
	public LTDescr setFrom(float from) => setFrom(new Vector3(from, 0, 0));
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { useUnscaled = useUnScaledTime; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { useUnscaled = useEstimatedTime; return this; }
	public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }

	// LeanTween's loop counts: a ping-pong loop counts each way, and 0 or -1 loops forever.
	public LTDescr setLoopPingPong() { loopType = LeanTweenType.pingPong; if (loopCount == 0) loopCount = -1; return this; }
	public LTDescr setLoopPingPong(int loops) { loopType = LeanTweenType.pingPong; loopCount = loops == -1 ? loops : loops * 2; return this; }
	public LTDescr setLoopClamp() { loopType = LeanTweenType.clamp; if (loopCount == 0) loopCount = -1; return this; }
	public LTDescr setLoopClamp(int loops) { loopType = LeanTweenType.clamp; loopCount = loops; return this; }
	public LTDescr setLoopCount(int loopCount) { if (loopType == LeanTweenType.once) loopType = LeanTweenType.clamp; this.loopCount = loopCount; return this; }

	public LTDescr setRepeat(int repeat)
	{
		loopCount = repeat;
		if ((repeat > 1 || repeat < 0) && loopType == LeanTweenType.once)
			loopType = LeanTweenType.clamp;
		return this;
	}

	public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam) { onCompleteObject = onComplete; this.onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdateVector3(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }

	public LTDescr pause() { paused = true; return this; }
	public LTDescr resume() { paused = false; return this; }

	// Advances by dt seconds; true when the tween has finished.
	internal bool Step(float dt)
	{
		if (paused)
			return false;
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
				return false;
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			if (!fromSet)
				from = Read();
			if (kind == Kind.Rotate || kind == Kind.RotateLocal)
				to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
			onStart?.Invoke();
			if (removed)
				return false;
		}
		passed += dt * direction;
		bool end = direction > 0 ? passed >= time : passed <= 0f;
		float ratio = time > 0f ? Math.Clamp(passed / time, 0f, 1f) : 1f;
		if (end)
			ratio = direction > 0 ? 1f : 0f;
		Apply(ratio);
		if (!end)
			return false;
		if (loopType == LeanTweenType.once || loopCount == 1)
			return true;
		if (loopCount > 1)
			loopCount--;
		if (loopType == LeanTweenType.pingPong)
		{
			direction = -direction;
			passed = direction > 0 ? 0f : time;
		}
		else
			passed = 0f;
		return false;
	}

	internal void Complete()
	{
		onComplete?.Invoke();
		onCompleteObject?.Invoke(onCompleteParam);
		if (destroyOnComplete && target != null)
			UnityEngine.Object.Destroy(target.gameObject);
	}

	Vector3 Read()
	{
		switch (kind)
		{
			case Kind.Move: return target.position;
			case Kind.MoveLocal: return target.localPosition;
			case Kind.Scale: return target.localScale;
			case Kind.Rotate: return target.eulerAngles;
			case Kind.RotateLocal: return target.localEulerAngles;
			default: return from;
		}
	}

	void Apply(float ratio)
	{
		if (kind == Kind.Callback)
			return;
		float eased = Ease(ratio);
		var value = from + (to - from) * eased;
		switch (kind)
		{
			case Kind.Move: target.position = value; break;
			case Kind.MoveLocal: target.localPosition = value; break;
			case Kind.Scale: target.localScale = value; break;
			case Kind.Rotate: target.eulerAngles = value; break;
			case Kind.RotateLocal: target.localEulerAngles = value; break;
		}
		onUpdateFloat?.Invoke(kind == Kind.Value ? value.x : eased);
		onUpdateVector3?.Invoke(value);
	}

	// The turn from a to b the short way round, in degrees.
	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	static float Pow(float a, float b) => (float)Math.Pow(a, b);
	static float Sin(float a) => (float)Math.Sin(a);

	float Ease(float t)
	{
		const float s = 1.70158f, pi = (float)Math.PI;
		switch (ease)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(2f - 2f * t, 3f) / 2f;
			case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Pow(2f - 2f * t, 4f) / 2f;
			case LeanTweenType.easeOutSine: return Sin(t * pi / 2f);
			case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case LeanTweenType.easeOutElastic: return t <= 0f ? 0f : t >= 1f ? 1f : Pow(2f, -10f * t) * Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
			case LeanTweenType.easeSpring: return (Sin(t * pi * (0.2f + 2.5f * t * t * t)) * Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case LeanTweenType.animationCurve: return curve != null ? curve.Evaluate(t) : t;
			default: return t;
		}
	}
}

public class LTSeq
{
	float totalDelay;

	internal LTSeq(int id) { this.id = id; }

	public int id { get; }

	public LTSeq append(float delay) { totalDelay += delay; return this; }

	public LTSeq append(Action callback) => append(LeanTween.delayedCall(0f, callback));

	// The tween starts when everything appended before it has finished.
	public LTSeq append(LTDescr tween)
	{
		tween.delay += totalDelay;
		tween.sequenceId = id;
		totalDelay = tween.delay + tween.time;
		return this;
	}
}
