/*
 * Drives a mascot and its vehicle built from several part objects. It shows, hides and mounts the
 * parts, shifts their widget depths, grays the vehicle sprites and plays clips on two Animation
 * components. One tracked coroutine plays a clip, waits for its length, then either re-enters
 * itself or calls CheckAnimationState, which runs the callback SetMomoState chose for the current
 * state. playingAniType records what is playing and blocks replaying the same type, while
 * StopAnimation resets it together with the state and callback. Clips are looked up by position in
 * arrays captured once by Init.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

/// <summary>
/// ExecuteInEditMode makes Awake, OnEnable and OnDestroy run in the editor too, so Init and the
/// animation resume also happen outside play mode.
/// </summary>
[ExecuteInEditMode]
public class TransportController : MonoBehaviour
{
	/// <summary>
	/// Depth gap between consecutive parts in SetDepth.
	/// </summary>
	public static int differenceDepth		= 20;

	/// <summary>
	/// Unknown means nothing tracked is playing; PlayAnimation returns early when asked for the
	/// type already stored here.
	/// </summary>
	private MomoAnimationType playingAniType= MomoAnimationType.Unknown;
	/// <summary>
	/// Holds only the coroutine from StartIdleAnimation or PlayAnimation(type). The Start methods
	/// and PlayAnimation stop it before beginning their own.
	/// </summary>
	private Coroutine coroutine				= null;
	private bool isGrayTextures				= false;

	private MomoState currentMomoState		= MomoState.Normal;
	[SerializeField] UISprite[] transportSprites = null;

	[SerializeField] bool isMomoAni			= false;
	[SerializeField] Animation momoAni		= null;
	/// <summary>
	/// Indexed by AnimationIndex values, so the clip order on momoAni must follow that enum.
	/// </summary>
	AnimationClip[] momoClips				= null;

	[SerializeField] bool isTransportAni	= false;
	[SerializeField] Animation transportAni	= null;
	AnimationClip[] transportClips			= null;

	[System.Serializable]
	public class MomoParts
	{
		public GameObject Parts;
		/// <summary>
		/// Marks the vehicle part: HideMomo(false) keeps it visible, SetMount never deactivates it,
		/// and Init takes transportSprites from it.
		/// </summary>
		public bool ItsCar = false;
	}

	[SerializeField] List<MomoParts> momoParts = new List<MomoParts>();
	List<Texture> prevTextures = new List<Texture>();

	public int MomoPartsCount
	{
		get
		{
			return momoParts.Count;
		}
	}

	public MomoParts GetMomoParts(int index)
	{
		return momoParts[index];
	}

	public void RemoveMomoParts(int index)
	{
		momoParts.RemoveAt(index);
	}

	/// <summary>
	/// Inserts at index Count, which appends an empty entry, with Parts null, at the end of the
	/// list.
	/// </summary>
	public void AddMomoPartsAtHead()
	{
		momoParts.Insert(MomoPartsCount, new MomoParts());
	}

	public MomoState CurrentMomoState
	{
		get
		{
			return currentMomoState;
		}
	}

	/// <summary>
	/// Moves the entry up one place; index 0 stays put.
	/// </summary>
	public void UpperTemplate(int index)
	{
		if (index > 0) 
			SwapTemplate(index, index - 1);
	}

	public void LowerTemplate(int index)
	{
		if (index < MomoPartsCount - 1)
			SwapTemplate(index, index + 1);
	}

	/// <summary>
	/// Copies index1 into a new MomoParts before overwriting. Index1 ends up holding index2's
	/// object, and index2 holds the copy.
	/// </summary>
	void SwapTemplate(int index1, int index2)
	{
		MomoParts parts = new MomoParts();
		parts.Parts = momoParts[index1].Parts;
		parts.ItsCar = momoParts[index1].ItsCar;
		momoParts[index1] = momoParts[index2];
		momoParts[index2] = parts;
	}

	public bool IsMomoAni
	{
		get { return isMomoAni;}
		set { isMomoAni = value;}
	}

	public Animation MomoAni
	{
		get{return momoAni;}
		set{momoAni = value;}
	}

	public bool IsTransportAni
	{
		get { return isTransportAni;}
		set { isTransportAni = value;}
	}

	public Animation TransportAni
	{
		get{return transportAni;}
		set{transportAni = value;}
	}

	int baseDepth		= 0;
	int minDepth		= 0;
	public int BaseDepth
	{
		get {return baseDepth;}
		set {baseDepth = value;}
	}
	public int MinDepth
	{
		get {return minDepth;}
		set {minDepth = value;}
	}

	/// <summary>
	/// Returns the first part whose object name contains partsName, or null when none does.
	/// </summary>
	public GameObject GetParts(string partsName)
	{
		for (int i = 0; i < momoParts.Count; ++i)
		{
			if(momoParts[i].Parts.name.Contains(partsName))
				return momoParts[i].Parts.gameObject;
		}

		return null;
	}

	void Awake()
	{
		Init();
	
	}

	bool init = false;
	/// <summary>
	/// The init flag makes this run once per instance, so the coroutines can call it again freely.
	/// Clips are captured only when the matching flag is set and the component exists. If several
	/// parts are flagged ItsCar, the last one supplies transportSprites; with none, the array stays
	/// null.
	/// </summary>
	void Init()
	{
		if(init)
			return;
		init = true;
		if ( isMomoAni && null != momoAni)
		{
			momoAni.playAutomatically = false;
			momoClips = this.momoAni.GetClips();
		}

		if (isTransportAni && null != transportAni)
		{
			transportAni.playAutomatically = false;
			transportClips = this.transportAni.GetClips();
		}

		for (int i = 0; i < momoParts.Count; ++i)
		{
			if (momoParts[i].ItsCar)
				this.transportSprites = momoParts[i].Parts.transform.GetComponentsInChildren<UISprite>();
		}
	}

	/// <summary>
	/// Unity stops coroutines when an object is disabled. On re-enable the idle loop is restarted
	/// through StartIdleAnimation, and any other type just replays momoAni's current clip.
	/// </summary>
	void OnEnable()
	{
		if (playingAniType != MomoAnimationType.Unknown)
		{
			if (IsMomoAni && null != momoAni)
			{
				if (playingAniType == MomoAnimationType.Idle)
					StartIdleAnimation(true);
				else
					momoAni.Play();
			}

			if (isTransportAni && null != transportAni)
				transportAni.Play();
		}
	}


	void OnDestroy()
	{
		StopAnimation();

		momoClips = null;
		transportClips = null;

		for(int i = 0, max = transportSprites.Length; i < max; ++i)
			transportSprites[i] = null;
		transportSprites = null;
	}

	/// <summary>
	/// true hides every part; false shows only the ItsCar parts and hides the rest.
	/// </summary>
	public void HideMomo(bool isAll=true)
	{
		for(int i = 0; i < momoParts.Count; ++i)
		{
			if(isAll)
			{
				momoParts[i].Parts.SetActive(false);
				continue;
			}

			if(momoParts[i].ItsCar)
				momoParts[i].Parts.SetActive(true);
			else
				momoParts[i].Parts.SetActive(false);
		}
	}

	/// <summary>
	/// SetMomoState returns early when the state is already Normal, so the state callback runs here
	/// only if the state was something else.
	/// </summary>
	public void ActiveMomo()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);

		for(int i = 0; i < momoParts.Count; ++i)
		{
			momoParts[i].Parts.SetActive(true);
		}

		SetMomoState(MomoState.Normal, true);
	}

	/// <summary>
	/// Each part i is shifted to baseDepth + i * differenceDepth, rebased by minDepth. With
	/// baseDepth 100, minDepth 0 and i = 2, a widget at depth 5 becomes 145. The shift is relative
	/// to each widget's current depth.
	/// </summary>
	public void SetDepth()
	{
		var names = new List<string>();
		for (int i = 0; i < momoParts.Count; ++i)
			names.Add(momoParts[i].Parts.name);

		for(int i = 0; i < momoParts.Count; ++i)
		{
			var depth = baseDepth + i * differenceDepth;
			momoParts[i].Parts.DoActionToChildRecursively<UIWidget>((widget) => { widget.depth = widget.depth - minDepth + depth; Logger.LogWarning(widget.name + "_" + widget.depth); }, names);
		}
	}

	/// <summary>
	/// Shows or hides every non-vehicle part while vehicle parts keep their state. When mounting,
	/// each vehicle part triggers CheckAnimationState.
	/// </summary>
	public void SetMount(bool isMount, bool checkIdleAnimation = true)
	{
		for(int i = 0; i < momoParts.Count; ++i)
		{
			if(momoParts[i].ItsCar)
			{
				if(isMount && checkIdleAnimation)
					CheckAnimationState();
				
				continue;
			}

			momoParts[i].Parts.SetActive(isMount);
		}
	}

	/// <summary>
	/// The isGrayTextures flag makes repeated calls no-ops; ReverseTexture undoes the effect under
	/// the same guard.
	/// </summary>
	public void SetGrayTexture()
	{
		if (isGrayTextures == true)
			return;

		for(int i = 0, max = transportSprites.Length; i < max; ++i)
		{
			transportSprites[i].GrayScale(true);
		}

		isGrayTextures = true;
	}

	public void ReverseTexture()
	{
		if (isGrayTextures == false)
			return;
		
		for(int i = 0, max = transportSprites.Length; i < max; ++i)
		{
			transportSprites[i].GrayScale(false);
		}
		
		isGrayTextures = false;
	}

	/// <summary>
	/// Clearing the callback and resetting playingAniType to Unknown means the next
	/// CheckAnimationState falls back to the idle loop.
	/// </summary>
	public void StopAnimation()
	{
		currentMomoState = MomoState.Normal;
		onCheckAnimationState = null;

		playingAniType = MomoAnimationType.Unknown;

		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		if (isMomoAni && null != momoAni && momoAni.isPlaying)
			momoAni.Stop();

		if (isTransportAni && null != transportAni && transportAni.isPlaying)
			transportAni.Stop();
	}

	/// <summary>
	/// Without a callback, it first forces Normal. If the state was already Normal, the callback
	/// stays null and the idle loop starts unless idle is already playing. Otherwise the callback
	/// chosen for the state decides what follows.
	/// </summary>
	public void CheckAnimationState()
	{
		if( null == onCheckAnimationState)
			SetMomoState (MomoState.Normal, false);

		if (null != onCheckAnimationState)
			onCheckAnimationState();
		else if (playingAniType != MomoAnimationType.Idle)
		{
			playingAniType = MomoAnimationType.Idle;
			StartIdleAnimation(true);
		}
	}

	Action onCheckAnimationState = null;

	/// <summary>
	/// True while Idle2 is the current idle clip. OnIdleAnimation then forces Idle1 next, so Idle2
	/// never plays twice in a row.
	/// </summary>
	bool isPlayingIdle2 = false;
	enum AnimationIndex
	{
		Idle1 = 0,
		Idle2,
		InGame_Good,
		InGame_Great,
		InGame_Awesome,
		InGame_Clear,
		InGame_RewardStar,
		InGame_Rainbowball,
		InGame_NotMatch,
		InGame_DontLike,
		InGame_Angry,
		InGame_Landing,
		InGame_Jump,
		InGame_Laugh04,
		Popup_Idle,
	}

	/// <summary>
	/// StartCoroutine needs an active object, so on an inactive one the loop is simply not started.
	/// </summary>
	void StartIdleAnimation(bool isFirst)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		if(gameObject.activeInHierarchy) coroutine = StartCoroutine(OnIdleAnimation(isFirst));
	}

	/// <summary>
	/// The first pass plays Idle1, and later passes pick Idle1 or Idle2 with Random.Range(0, 2),
	/// which returns 0 or 1. After waiting for the clip length it restarts only while
	/// playingAniType is still Idle.
	/// </summary>
	System.Collections.IEnumerator OnIdleAnimation(bool isFirst)
	{
		Init();

		if (isMomoAni && null != momoAni)
		{
			if (momoAni.isPlaying)
				momoAni.Stop();
			
			if (isFirst || isPlayingIdle2)
			{
				momoAni.clip = momoClips[Convert.ToInt32(AnimationIndex.Idle1)];
				isPlayingIdle2 = false;
			}
			else
			{
				var index = UnityEngine.Random.Range(0, 2);
				isPlayingIdle2 = (index == 1);
				momoAni.clip = momoClips[Convert.ToInt32(index == 0 ? AnimationIndex.Idle1 : AnimationIndex.Idle2)];
			}
				
			momoAni.Play();
		}

		PlayTransportIdleAnimation();

		// Waits one frame when the mascot has no animation or clip assigned.
		yield return new WaitForSeconds(null != momoAni && null != momoAni.clip ? momoAni.clip.length : 0f);

		// 자기 자신 다시 들어옴.
		if (playingAniType == MomoAnimationType.Idle)
			StartIdleAnimation(false);
	}

	enum TransportAniType
	{
		eTransportAniType_Unknown	=-1,
		eTransportAniType_Idle		= 0,
		eTransportAniType_Move		   ,
	}

	/// <summary>
	/// Plays the transport clip at index 0 unless it is already playing, so repeated calls don't
	/// restart it mid-cycle.
	/// </summary>
	void PlayTransportIdleAnimation()
	{
		if (isTransportAni && null != transportAni)
		{
			int iAniIdle = Convert.ToInt32(TransportAniType.eTransportAniType_Idle);

			if (transportClips.Length > iAniIdle
				&& null != transportClips[iAniIdle])
			{
				if (transportAni.IsPlaying(transportClips[iAniIdle].name) == true)
					return;
			
				if (transportAni.isPlaying)
					transportAni.Stop();

				transportAni.Play(transportClips[iAniIdle].name);
			}
		}
	}

	/// <summary>
	/// Plays each component's default clip, ignoring the isMomoAni and isTransportAni flags.
	/// </summary>
	public void MoveAnimationAsPrefab()
	{
		if(momoAni != null)
			momoAni.Play();

		if(transportAni != null)
			transportAni.Play();
	}

	/// <summary>
	/// This coroutine is not stored in coroutine; playingAniType is set to OutGame_Rideon before it
	/// starts.
	/// </summary>
	public void StartLobbyRideAnimation(Action onFinished)
	{
		playingAniType = MomoAnimationType.OutGame_Rideon;

		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		StartCoroutine(OnStartLobbyRideAnimation(onFinished));
	}

	System.Collections.IEnumerator OnStartLobbyRideAnimation(Action onFinished)
	{
		Init();

		if (momoAni != null && momoAni.isPlaying)
			momoAni.Stop();

		if (isMomoAni && null != momoAni)
		{
			AnimationClip clip = momoAni.GetClip("MomoT_RideOn");
			if(clip != null)
			{
				momoAni.clip = clip;
				momoAni.Play();
			}
		}
	
		PlayTransportIdleAnimation();

		// If the RideOn clip is missing, momoAni.clip is still the previous clip, and that clip's
		// length sets the wait.
		yield return new WaitForSeconds(null != momoAni && null != momoAni.clip ? momoAni.clip.length : 0f);

		// Ends in CheckAnimationState before onFinished, so the next state's animation is already
		// chosen when the caller is notified.
		CheckAnimationState();

		if (onFinished != null)
			onFinished();
	}

	/// <summary>
	/// StopAnimation first resets the state and callback. The popup clip plays directly without a
	/// coroutine, and if it is missing the idle loop runs instead.
	/// </summary>
	public void StartPopupAnimation()
	{
		Init();
		StopAnimation();

		if (momoAni != null && momoAni.isPlaying)
			momoAni.Stop();

		if (isMomoAni && null != momoAni)
		{
			AnimationClip clip = momoAni.GetClip("Momo_Popup_Idle");
			if(clip != null)
			{
				playingAniType = MomoAnimationType.OutGame_Popup;
				momoAni.clip = clip;
				momoAni.Play();
			}
			else
			{
				playingAniType = MomoAnimationType.Idle;
				StartIdleAnimation(true);
			}
		}
	}

	/// <summary>
	/// Loops Idle1 only: OnStartGarageAnimation calls this again after each clip, with no random
	/// Idle2 and no state callback.
	/// </summary>
	public void StartGarageAnimation()
	{
		playingAniType = MomoAnimationType.Idle;

		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		StartCoroutine(OnStartGarageAnimation());
	}

	System.Collections.IEnumerator OnStartGarageAnimation()
	{
		Init();

		if (momoAni != null && momoAni.isPlaying)
			momoAni.Stop();

		if (isMomoAni && null != momoAni)
		{
			momoAni.clip = momoClips[(Int32)(AnimationIndex.Idle1)];
			momoAni.Play();
		}

		PlayTransportIdleAnimation();

		yield return new WaitForSeconds(null != momoAni && null != momoAni.clip ? momoAni.clip.length : 0f);

		StartGarageAnimation();
	}



	public System.Collections.IEnumerator PlayAnimation(float delay, MomoAnimationType type)
	{
		yield return new WaitForSeconds(delay);

		PlayAnimation(type);
	}

	/// <summary>
	/// Plays type, then schedules addMotion after the returned length. For example, InGame_Good
	/// with a 1.5 s clip and addMotion InGame_Jump starts Jump 1.5 s later. If type is already
	/// playing, the length is 0 and addMotion starts at once.
	/// </summary>
	public void PlayAnimation(MomoAnimationType type, MomoAnimationType addMotion = MomoAnimationType.Unknown)
	{
		float motionTime = PlayAnimation(type);

		if (addMotion != MomoAnimationType.Unknown)
			StartCoroutine(PlayAnimation(motionTime, addMotion));
	}

	/// <summary>
	/// StartCoroutine runs OnPlayAnimation up to its first yield before returning, so momoAni.clip
	/// is already the new clip when its length is returned here.
	/// </summary>
	public float PlayAnimation(MomoAnimationType type)
	{
		if (type == this.playingAniType)
			return 0f;

		playingAniType = type;

		if (coroutine != null)
		{
			this.StopCoroutine(coroutine);
			coroutine = null;
		}

		if(gameObject.activeInHierarchy) coroutine = StartCoroutine(OnPlayAnimation(type));

		if (isMomoAni && null != momoAni)
			return this.momoAni.clip.length;

		return 0f;
	}

	System.Collections.IEnumerator OnPlayAnimation(MomoAnimationType type)
	{
		Init();
		float animLength = 0f;
		int clipindex = this.GetAnimationClipIndex(type);

		if (momoAni != null && momoAni.isPlaying)
			momoAni.Stop();

		if (IsMomoAni && null != momoAni
			&& null != this.momoClips && this.momoClips.Length > clipindex)
		{
			momoAni.clip = momoClips[clipindex];
			momoAni.Play();
			animLength = momoAni.clip.length;
		
			yield return new WaitForSeconds(animLength);

			// Reset to Unknown so the equality check in PlayAnimation does not block the next play
			// of the same type.
			playingAniType = MomoAnimationType.Unknown;

			// IsLoop is false for every type, so this always reaches CheckAnimationState. In the
			// Angry, DontLike and Clear states, that callback replays the animation, repeating it
			// until the state changes.
			if (this.IsLoop(type))
				PlayAnimation(type);
			else
				CheckAnimationState();
		}
	}

	/// <summary>
	/// Each value equals the matching AnimationIndex position, for example InGame_Angry is 10. Any
	/// unlisted type maps to 0, which is Idle1.
	/// </summary>
	int GetAnimationClipIndex(MomoAnimationType type)
	{
		var result = 0;
		switch (type)
		{
			case MomoAnimationType.InGame_Angry: 		result = 10; break;
			case MomoAnimationType.InGame_Awesome: 		result = 4; break;
			case MomoAnimationType.InGame_Clear: 		result = 5; break;
			case MomoAnimationType.InGame_DontLike:		result = 9; break;
			case MomoAnimationType.InGame_Good: 		result = Convert.ToInt32(AnimationIndex.InGame_Good); break;
			case MomoAnimationType.InGame_Great: 		result = Convert.ToInt32(AnimationIndex.InGame_Great); break;
			case MomoAnimationType.InGame_NotMatch:		result = 8; break;
			case MomoAnimationType.InGame_Rainbowball: 	result = 7; break;
			case MomoAnimationType.InGame_RewardStar: 	result = 6; break;
			case MomoAnimationType.InGame_Landing: 		result = 11; break;
			case MomoAnimationType.InGame_Jump: 		result = 12; break;
			case MomoAnimationType.InGame_Laugh04: 		result = 13; break;
		}

		return result;
	}

	bool IsLoop(MomoAnimationType type)
	{
		var result = false;
		switch (type)
		{
			case MomoAnimationType.InGame_Angry: 		result = false; break;
			case MomoAnimationType.InGame_Awesome: 		result = false; break;
			case MomoAnimationType.InGame_Clear: 		result = false; break;
			case MomoAnimationType.InGame_DontLike: 	result = false; break;
			case MomoAnimationType.InGame_Good: 		result = false; break;
			case MomoAnimationType.InGame_Great: 		result = false; break;
			case MomoAnimationType.InGame_NotMatch: 	result = false; break;
			case MomoAnimationType.InGame_Rainbowball: 	result = false; break;
			case MomoAnimationType.InGame_RewardStar: 	result = false; break;
			case MomoAnimationType.InGame_Landing: 		result = false; break;
			case MomoAnimationType.InGame_Jump: 		result = false; break;
			case MomoAnimationType.InGame_Laugh04: 		result = false; break;
		}

		return result;
	}

	/// <summary>
	/// Only a change of state takes effect. It stores the callback CheckAnimationState will run,
	/// and playState runs that callback immediately.
	/// </summary>
	public void SetMomoState(MomoState state, bool playState = false)
	{
		if (currentMomoState == state)
			return;

		currentMomoState = state;
		
		switch (currentMomoState)
		{
			// An empty callback makes CheckAnimationState do nothing while the state is
			// InGame_Ready.
			case MomoState.InGame_Ready:
				onCheckAnimationState = () => {};
				break;

			case MomoState.InGame_InComming:
				// One-shot: switching to Normal replaces this callback with the default one, then
				// the idle loop starts unless idle is already playing.
				onCheckAnimationState = () => 
				{ 
					SetMomoState(MomoState.Normal, false);
					if (playingAniType == MomoAnimationType.Idle)
						return;

					playingAniType = MomoAnimationType.Idle;
					StartIdleAnimation(true); 
				};
				break;

			case MomoState.InGame_Angry:
				onCheckAnimationState = () => { PlayAnimation(MomoAnimationType.InGame_Angry); }; 
				break;

			case MomoState.InGame_DontLike:
				onCheckAnimationState = () => { PlayAnimation(MomoAnimationType.InGame_DontLike); }; 
				break;

			case MomoState.InGame_Clear:
				onCheckAnimationState = () => { PlayAnimation(MomoAnimationType.InGame_Clear); }; 
				break;

			default:
				onCheckAnimationState = () => 
				{ 
					SetMomoState(MomoState.Normal, false);
					if (playingAniType == MomoAnimationType.Idle)
						return;
					
					playingAniType = MomoAnimationType.Idle;
					StartIdleAnimation(true); 
				}; 
				break;
		}

		if ( playState && null != onCheckAnimationState)
			onCheckAnimationState();
	}
}
