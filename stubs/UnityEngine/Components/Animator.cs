// Stand-in for the Unity engine (UnityEngine): Animator (Mecanim), AnimatorStateInfo,
// RuntimeAnimatorController and StateMachineBehaviour. The controller's states and transitions
// are editor assets that are not known here: the Animator keeps its parameters, enters the state
// that Play names (on its next update, as Unity does), and the current state's time advances by
// Time.deltaTime times speed; each state lasts 1 second, so normalizedTime reaches 1 after a
// second. Triggers are kept until reset, since no transition consumes them.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Parameters, one base layer and the state that Play names are kept; no blending, transitions,
	/// damping or root motion take place, and behaviours get enter, update and exit calls only,
	/// never OnStateMove or OnStateIK.
	/// </summary>
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public struct AnimatorStateInfo
	{
		internal int _fullPath, _short, _tag;
		internal float _normalizedTime, _length, _speed;
		internal bool _loop;

		public int fullPathHash => _fullPath;
		public int nameHash => _fullPath;
		public int shortNameHash => _short;
		public int tagHash => _tag;
		public float normalizedTime => _normalizedTime;
		public float length => _length;
		public float speed => _speed;
		public float speedMultiplier => 1f;
		public bool loop => _loop;
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == _fullPath || h == _short; }
		public bool IsTag(string tag) => Animator.StringToHash(tag) == _tag;
	}

	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController() { }
		public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0];
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public class Animator : Behaviour
	{
		const string BaseLayer = "Base Layer";
		internal const float StateLength = 1f;

		// Copy-on-write, so that the field-by-field copy that Instantiate makes never shares
		// a collection that is later changed.
		Dictionary<int, object> _params = new Dictionary<int, object>();
		StateMachineBehaviour[] _behaviours = new StateMachineBehaviour[0];
		string _state = "";
		float _stateTime;
		bool _entered;
		string _pending;
		float _pendingTime = float.NegativeInfinity;

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public bool isInitialized => true;
		public bool hasBoundPlayables => false;
		public int layerCount => 1;
		public int parameterCount => _params.Count;

		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		void SetParam(int id, object v)
		{
			var d = new Dictionary<int, object>(_params);
			d[id] = v;
			_params = d;
		}

		T GetParam<T>(int id) => _params.TryGetValue(id, out var v) && v is T t ? t : default;

		public void SetTrigger(string name) => SetParam(StringToHash(name), true);
		public void SetTrigger(int id) => SetParam(id, true);
		public void ResetTrigger(string name) => SetParam(StringToHash(name), false);
		public void ResetTrigger(int id) => SetParam(id, false);
		public void SetBool(string name, bool value) => SetParam(StringToHash(name), value);
		public void SetBool(int id, bool value) => SetParam(id, value);
		public bool GetBool(string name) => GetParam<bool>(StringToHash(name));
		public bool GetBool(int id) => GetParam<bool>(id);
		public void SetInteger(string name, int value) => SetParam(StringToHash(name), value);
		public void SetInteger(int id, int value) => SetParam(id, value);
		public int GetInteger(string name) => GetParam<int>(StringToHash(name));
		public int GetInteger(int id) => GetParam<int>(id);
		public void SetFloat(string name, float value) => SetParam(StringToHash(name), value);
		public void SetFloat(int id, float value) => SetParam(id, value);
		/// <summary>
		/// dampTime and deltaTime are ignored and the value is set at once, unlike Unity, which
		/// moves the parameter toward it over the damp time.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
		public float GetFloat(string name) => GetParam<float>(StringToHash(name));
		public float GetFloat(int id) => GetParam<float>(id);
		public bool IsParameterControlledByCurve(string name) => false;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			_pending = stateName ?? "";
			_pendingTime = normalizedTime;
		}

		/// <summary>
		/// Unity plays any state of the controller by its hash; here a hash whose name
		/// GetCurrentAnimatorStateInfo has not yet recorded does nothing.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			// Only a name seen before can be found back from its hash.
			if (_hashes.TryGetValue(stateNameHash, out var n)) Play(n, layer, normalizedTime);
		}

		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) =>
			Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / StateLength);

		/// <summary>
		/// The transition duration is ignored: the state is entered on the next update with no
		/// blend, and IsInTransition stays false, where Unity fades over the duration.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => PlayInFixedTime(stateName, layer, fixedTimeOffset);

		static readonly Dictionary<int, string> _hashes = new Dictionary<int, string>();

		static string ShortName(string s) { int i = s.LastIndexOf('.'); return i >= 0 ? s.Substring(i + 1) : s; }
		static string FullPath(string s) => s.IndexOf('.') >= 0 ? s : BaseLayer + "." + s;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (_state.Length == 0) return new AnimatorStateInfo { _length = StateLength, _speed = 1f, _normalizedTime = _stateTime / StateLength };
			lock (_hashes) { _hashes[StringToHash(ShortName(_state))] = _state; _hashes[StringToHash(FullPath(_state))] = _state; }
			return new AnimatorStateInfo
			{
				_fullPath = StringToHash(FullPath(_state)),
				_short = StringToHash(ShortName(_state)),
				_normalizedTime = _stateTime / StateLength,
				_length = StateLength,
				_speed = 1f,
			};
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
		public bool IsInTransition(int layerIndex) => false;
		/// <summary>
		/// Always true in this stub, where Unity answers from the controller's states.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) => true;
		public string GetLayerName(int layerIndex) => layerIndex == 0 ? BaseLayer : "";
		public int GetLayerIndex(string layerName) => layerName == BaseLayer ? 0 : -1;
		public float GetLayerWeight(int layerIndex) => 1f;
		/// <summary>
		/// Ignored in this stub, so GetLayerWeight always gives 1; Unity keeps the weight.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight) { }

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (var b in _behaviours) if (b is T t) return t;
			return null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			var l = new List<T>();
			foreach (var b in _behaviours) if (b is T t) l.Add(t);
			return l.ToArray();
		}

		// For the stand-ins and the start program: the behaviours the controller asset would attach.
		internal void AddBehaviour(StateMachineBehaviour b)
		{
			var a = new StateMachineBehaviour[_behaviours.Length + 1];
			_behaviours.CopyTo(a, 0);
			a[a.Length - 1] = b;
			_behaviours = a;
		}

		public void Rebind()
		{
			if (_entered && _state.Length > 0) Exit();
			_state = "";
			_stateTime = 0f;
			_entered = false;
			_pending = null;
		}

		public void Update(float deltaTime) => Step(deltaTime);
		public void StopPlayback() { }
		public void StartPlayback() { }

		void Exit()
		{
			var info = GetCurrentAnimatorStateInfo(0);
			foreach (var b in _behaviours) b.OnStateExit(this, info, 0);
		}

		void Step(float dt)
		{
			if (_pending != null)
			{
				string next = _pending;
				float t = _pendingTime;
				_pending = null;
				if (next != _state || !float.IsNegativeInfinity(t))
				{
					if (_entered && _state.Length > 0 && next != _state) Exit();
					bool changed = next != _state || !_entered;
					_state = next;
					_stateTime = float.IsNegativeInfinity(t) ? 0f : t * StateLength;
					_entered = true;
					if (changed)
					{
						var info = GetCurrentAnimatorStateInfo(0);
						foreach (var b in _behaviours) b.OnStateEnter(this, info, 0);
					}
				}
			}
			_stateTime += dt * speed;
			if (_state.Length > 0)
			{
				var info = GetCurrentAnimatorStateInfo(0);
				foreach (var b in _behaviours) b.OnStateUpdate(this, info, 0);
			}
		}

		internal override void EngineUpdate()
		{
			base.EngineUpdate();
			Step(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}
	}

	public class Avatar : Object
	{
		public Avatar() { }
		public bool isValid => true;
		public bool isHuman => false;
	}
}
