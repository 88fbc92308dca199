/*
 * Base component for board objects that borrow child objects such as sprites, effects and
 * attachments from a shared flyweight pool, keyed by prefab name. NewStage installs the static
 * stage and pool that every instance uses. GetObject then acquires and registers objects, and
 * RemoveObject or RemoveAllObject hand them back. Acquired objects that carry a breakable
 * StageObjectAttachment are also tracked by instance ID, and the damage, burst and game-start
 * methods fan out over that table. Effect helpers forward to the stage at this object's position
 * and release pooled effects when they finish.
 */
using Extensions;
using Fabric;
using DorroRa.InGame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Momo;

/// <summary>
/// 게임 오브젝트 베이스
/// </summary>
public class StageObject : MonoBehaviour
{
	#region private fields
	/// <summary>
	/// Found lazily by AttachedSpritesOn among the children, inactive ones included.
	/// </summary>
	private AttachedSprites attachedSprites;
	#endregion

	#region protected fields
	/// <summary>
	/// Shared by every StageObject; NewStage sets it and the OnDestroy of any instance clears it.
	/// </summary>
	protected static Stage _stage;					//! 스테이지
	#endregion

	#region static fields
	private static Flyweights _flyweights;					//! 재활용 프리팹 관리 객체

	/// <summary>
	/// Reset callback that RemoveOverrayColoredBlock builds once and reuses on later calls.
	/// </summary>
	private static Action<GameObject> cht;
	#endregion

	public static Flyweights flyweights
	{
		get { return _flyweights; }
		set { _flyweights = value; }
	}

	#region public static functions
	/// <summary>
	/// Must run before pooled objects are requested, since GetObject returns null while the pool is
	/// unset.
	/// </summary>
	public static void NewStage(Stage s)
	{
		_stage = s;
		_flyweights = s.flyweights;
	}

	#endregion

	#region public functions

	public bool HasAttachment
	{
		get
		{
			if (_attachmentTable.Count > 0)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// True only when every tracked attachment hides on damage; an empty table also yields true.
	/// </summary>
	public bool HideOnDamageAttachment
	{
		get
		{
			foreach (StageObjectAttachment so in _attachmentTable.Values)
			{
				if (so.HideOnDamage() == false)
				{
					return false;
				}
			}

			return true;
		}
	}
	/// <summary>
	/// 오브젝트 초기
	/// </summary>
	protected virtual void OnInit()
	{
		AttachedSpritesOn();
	}

	/// <summary>
	/// Because the stage and pool are static, this clears them for all instances until NewStage is
	/// called again.
	/// </summary>
	public virtual void OnDestroy()
	{
		RemoveAllObject();
		_stage = null;
		_dictObjects = null;

		_flyweights = null;
	}

	public void ReadyToDamageAttachment()
	{
		// The table counts as full at two attachments, or three when a PlusStar block is held;
		// e.g. Jelly plus Ice without PlusStar gives 2 >= 2, so Jelly is skipped and only Ice gets
		// ready.
		bool checkNormalAttachments = _attachmentTable.Values.Count >= (ExistObject<Transform>(PrefabNames.Block_PlusStar) == null ? 2 : 3);

		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			if (checkNormalAttachments)
			{
				if (attach.gameObject.name == PrefabNames.Jelly ||
					attach.gameObject.name == PrefabNames.Block_PlusStar)
				{
					continue;
				}
			}

			attach.OnReadyToDamage();
		}
	}
	
	/// <summary>
	/// Attachment Damage
	/// 블록에 Attachment 가 있을시 Attachment만 제거 한다.
	/// </summary>
	public virtual void DamageAttachment(bool useItem = false, bool questionBoxOpen = false)
	{
		// Same threshold as ReadyToDamageAttachment; when it holds, Jelly and PlusStar attachments
		// are damaged only when a question box opens.
		bool checkNormalAttachments = _attachmentTable.Values.Count >= (ExistObject<Transform>(PrefabNames.Block_PlusStar) == null ? 2 : 3);

		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			if (checkNormalAttachments)
			{
				if (attach.gameObject.name == PrefabNames.Jelly ||
					attach.gameObject.name == PrefabNames.Block_PlusStar)
				{
					if(questionBoxOpen)
					{
						attach.Damage();
					}
					continue;
				}
			}

			// 열리지 않은 물음표블럭만 데미지를 처리한다.
			// 특수 상황에서 비지니스 로직 처리가 필요해서 조건을 추가.
			if (attach.DamageProof == false ||
				(useItem == true && questionBoxOpen == false)) // 아이템 사용시 물음표 블럭 못깨게 처리 추가
			{
				// Damage proofing is bypassed when an item is used while questionBoxOpen is false.
				attach.Damage();
			}
		}
	}

	// 특정 상황에서, DamageAttachment 함수는 DamageProof를 달고 있을경우 수행되지 않는 현상이 있어, 그 것을 처리하기 위해 만들어진 함수 입니다.
	public void DamageAllAttachment()
	{
		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			attach.DamageAll();
		}
	}

	public bool IsAlreadyDamaged()
	{
		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			if (attach.gameObject.name == PrefabNames.Block_Ice ||
				attach.gameObject.name == PrefabNames.Block_Chain
				)
			{
				// Returns the answer of the first Ice or Chain attachment met in dictionary order;
				// no other attachment is consulted.
				return attach.IsAlreadyDamaged();
			}
		}

		return false;
	}

	public void OnGameStart()
	{
		foreach (StageObjectAttachment attachment in _attachmentTable.Values)
		{
			attachment.OnGameStart();
		}
	}

	public virtual bool NotifiedNeighborBlockDamage()
	{
		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			if (!attach.DamageProof)
				attach.OnNeighborBlockBurst();
		}

		// True when no attachments remain in the table.
		return _attachmentTable.Values.IsNullOrEmpty();
	}

	public void BurstAttachment()
	{
		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			attach.OnBurst(_stage);
		}
	}

	public void PareAttachment()
	{
		// Iterates over a copy of the values, so the loop does not enumerate the live table while
		// OnPared runs.
		StageObjectAttachment[] arrayAttachment = _attachmentTable.Values.ToArray();

		foreach (StageObjectAttachment attach in arrayAttachment)
		{
			attach.OnPared();
		}
	}

	public void InvokeActionToAttachments(Action<StageObjectAttachment> action)
	{
		foreach (StageObjectAttachment attach in _attachmentTable.Values)
		{
			action(attach);
		}
	}
	#endregion

	#region flyweight functions
	/// <summary>
	/// 재사용 객체 얻어오기
	/// </summary>
	/// <param name="prefabName"></param>
	/// <param name="onCreateSuccessFunc"></param>
	/// <returns></returns>
	public GameObject GetObject(string prefabName, Action onCreateSuccessFunc = null)
	{
		// Returns null when no pool is set or when OnDestroy has cleared the name map.
		if (flyweights == null || _dictObjects == null)
			return null;

		GameObject retObj = null;

		//이미 할당되어 있는 오브젝트인가 확인한다.
		if (_dictObjects.TryGetValue(prefabName, out retObj))
		{
			// Each prefab name maps to at most one object, so a repeated request returns the same
			// instance without passing onCreateSuccessFunc on.
			return retObj;
		}

		//재활용 객체 풀에서 이미 만들어져있는 오브젝트를 찾아본다.
		retObj = (GameObject)flyweights.Acquire(prefabName);

		//만들어졌군.
		//오브젝트 사전에 오브젝트 등록
		if (retObj != null)
		{
			// Registered under its prefab name even when it has no attachment.
			_dictObjects[prefabName] = retObj;

			StageObjectAttachment attachment = retObj.GetComponent<StageObjectAttachment>();

			if (attachment != null)
			{
				// Attachments are keyed by instance ID; every new one is initialised with this
				// object as owner, but only breakable ones enter the table.
				int instanceID = retObj.GetInstanceID();

				if (_attachmentTable.ContainsKey(instanceID))
				{
					Logger.LogError("[StageObject]already registered attachment - " + retObj.name);
				}
				else
				{
					attachment.OnInitialize(gameObject, onCreateSuccessFunc);
					if (attachment.IsBreakable)
					{
						_attachmentTable.Add(retObj.GetInstanceID(), attachment);
					}
				}
			}
		}

		return retObj;
	}

	/// <summary>
	/// 재사용 객체를 만들어보자.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="prefabName"></param>
	/// <returns></returns>
	public T GetObject<T>(string prefabName) where T : Component
	{
		// Scale is reset to one after acquiring, also when an object that is already held is
		// returned.
		GameObject obj = GetObject(prefabName);

		if (obj != null)
		{
			obj.transform.localScale = Vector3.one;
		}

		return obj == null ? default(T) : obj.GetComponent<T>();
	}


	// _dictObject 를 검색해서 적용시켜준다.
	/// <summary>
	/// Exist Object
	/// </summary>
	/// <param name="prefabName"></param>
	/// <returns></returns>
	public T ExistObject<T>(string prefabName) where T : Component
	{
		// Null when the name is missing or maps to a null or destroyed object.
		if (_dictObjects.ContainsKey(prefabName) && _dictObjects[prefabName] != null)
		{
			return _dictObjects[prefabName].GetComponent<T>();
		}

		return null;
	}


	// _dictObject 에 있는 오브젝트 중에 가지고 있는 gameObject 의 name 이 prefabName 과 일치하는 오브젝트를 Destroy 시켜준다.
	/// <summary>
	/// 만든 오브젝트를 제거해줍니다.
	/// </summary>
	/// <param name="prefabName"></param>
	public void RemoveObject(string prefabName, Action<GameObject> actionBeforeRemove = null)
	{
		// Does nothing unless the pool reports HasBusy.
		if (flyweights == null || flyweights.HasBusy() == false)
			return;

		GameObject removeObj = null;

		// Order: the caller's hook sees the object first, then its attachment gets OnRemove, then
		// the object goes back to the pool and the name is freed.
		if (_dictObjects != null && _dictObjects.TryGetValue(prefabName, out removeObj))
		{
			//스테이지 오브젝트에서 제거하기 직전에 할일.
			if (actionBeforeRemove != null)
				actionBeforeRemove(removeObj);

			//Attachment를 제거한다.
			int instanceID = removeObj.GetInstanceID();

			if (_attachmentTable.ContainsKey(instanceID))
			{
				_attachmentTable[instanceID].OnRemove();
				_attachmentTable.Remove(instanceID);
			}
			else if (removeObj != null)
			{
				// Non-breakable attachments were never put in the table, so they are found on the
				// object itself to receive OnRemove.
				StageObjectAttachment attachment = removeObj.GetComponent<StageObjectAttachment>();
				if (attachment != null)
				{
					attachment.OnRemove();
				}
			}

			if (removeObj)
			{
				flyweights.Release(removeObj);		
			}

			_dictObjects.Remove(prefabName);
		}
	}

	/// <summary>
	/// 만든 모든 오브젝트를 제거 해줍니다.
	/// </summary>
	public void RemoveAllObject()
	{
		// When the pool is unset or not busy, only the name map is cleared; the attachment table
		// and attached sprites are left as they are.
		if (flyweights == null || flyweights.HasBusy() == false)
		{
			if (_dictObjects != null)
			{
				_dictObjects.Clear();
			}

			return;
		}

		if (_dictObjects != null)
		{
			// Null entries are skipped, and the map is cleared only after the loop, since removing
			// keys during enumeration would throw.
			foreach (string key in _dictObjects.Keys)
			{
				if (_dictObjects[key] != null)
				{
					flyweights.Release(_dictObjects[key]);
				}
			}

			_dictObjects.Clear();
		}

		_attachmentTable.Clear();

		AttachedSpritesOFF();
	}


	public void AttachedSpritesOFF()
	{
		if (attachedSprites != null)
		{
			attachedSprites.OFF();
		}
	}

	public void AttachedSpritesOn()
	{
		if (attachedSprites == null)
		{
			// Looked up once, inactive children included, and then cached.
			attachedSprites = gameObject.GetComponentInChildren<AttachedSprites>(true);
		}

		if (attachedSprites != null)
		{
			attachedSprites.ON();
		}
	}

	public bool ContainObject(string prefabName)
	{
		if (flyweights == null || _dictObjects == null)
			return false;

		return _dictObjects.ContainsKey(prefabName);
	}

	public GameObject GetContainObject(string prefabName)
	{
		if (flyweights == null || _dictObjects == null)
			return null;

		return _dictObjects.ContainsKey(prefabName) == false ? null : _dictObjects[prefabName];
	}
	#endregion

	#region effect functions
	public tk2dSprite GetOverrayColoredBlock(Transform parent)
	{
		return GetSprite("OverrayColoredBlock", parent);
	}

	public void RemoveOverrayColoredBlock()
	{
		if (cht == null)
		{
			// Resets the sprite to the red basic block before it returns to the pool.
			cht = (spriteObject) =>
			{
				tk2dSprite sprite = spriteObject.GetComponent<tk2dSprite>();

				if (sprite != null)
				{
					sprite.SetBasicBlock(Category.Red);
				}
			};
		}

		RemoveSprite("OverrayColoredBlock", cht);
	}

	public GameObject CreateVertexColorAniEffect(string animationName, Vector3 offset, Action onComplete = null)
	{
		// Effect helpers place the effect at this object's position plus offset through the static
		// stage.
		return _stage.CreateVertexColorAniEffect(animationName, transform.position + offset, onComplete);
	}

	public void CreateVertexColorAniEffectWithoutHeightAdjust(string animationName, Vector3 offset, Action onComplete = null)
	{
		_stage.CreateVertexColorAniEffectWithoutHeightAdjust(animationName, transform.position + offset, onComplete);
	}

	public void CreateAddativeColorAniEffect(string animationName, Vector3 offset, Action onComplete = null)
	{
		_stage.CreateAddativeColorAniEffect(animationName, transform.position + offset, onComplete);
	}

	public MomoEffectBase PlayMomoEffect(GameObject prefab, Action<MomoEffectBase> onSetting = null, Action onComplete = null)
	{
		GameObject effectObj = _stage.CreateFlyweightObject(prefab, transform.position);
		return _PlayMomoEffect(effectObj, onSetting, onComplete);
	}

	public MomoEffectBase PlayMomoEffect(string prefabName, Action<MomoEffectBase> onSetting = null, Action onComplete = null)
	{
		return PlayMomoEffect(prefabName, transform.position, onSetting, onComplete);
	}

	public MomoEffectBase PlayMomoEffect(string prefabName, Vector3 position, Action<MomoEffectBase> onSetting = null, Action onComplete = null)
	{
		GameObject effectObj = _stage.CreateFlyweightObject(prefabName, position);
		return _PlayMomoEffect(effectObj, onSetting, onComplete);
	}

	/// <summary>
	/// The effect goes back to the pool when Play completes, then onComplete runs; when the object
	/// or its MomoEffectBase is missing, onComplete runs at once and null is returned.
	/// </summary>
	private MomoEffectBase _PlayMomoEffect(GameObject effectObj, Action<MomoEffectBase> onSetting = null, Action onComplete = null)
	{
		if (effectObj != null)
		{
			effectObj.transform.localScale = Vector3.one;

			MomoEffectBase momoEffectBase = effectObj.GetComponent<MomoEffectBase>();

			if (momoEffectBase != null)
			{
				if (onSetting != null)
				{
					onSetting(momoEffectBase);
				}

				momoEffectBase.Play(() => {
					ReleaseFlyweightObject(effectObj);

					if (onComplete != null)
					{
						onComplete();
					}
				});

				return momoEffectBase;
			}
		}

		if (onComplete != null)
		{
			onComplete();
		}

		return null;
	}
	#endregion

	public GameObject CreateFlyweightObject(string prefabName, Vector3 offset)
	{
		return _stage.CreateFlyweightObject(prefabName, transform.position + offset);
	}

	public void ReleaseFlyweightObject(GameObject target)
	{
		if (_flyweights != null)
		{
			_flyweights.Release(target);
		}
	}

	public tk2dSprite GetSprite(string flyweightName, Transform parent = null)
	{
		tk2dSprite retVal = this.GetObject<tk2dSprite>(flyweightName);

		if (retVal != null)
		{
			// Parents to this object when no parent is given, then resets the local transform so
			// the sprite sits on the parent's origin.
			retVal.transform.parent = (parent == null ? transform : parent);
			retVal.transform.localPosition = Vector3.zero;
			retVal.transform.localScale = Vector3.one;
			retVal.transform.localRotation = Quaternion.identity;
		}

		return retVal;
	}

	public void RemoveSprite(string flyweightName, Action<GameObject> customAction = null)
	{
		// This reset runs before RemoveObject releases the sprite: it restores scale, rotation,
		// position, alpha 1 and the block effect sorting order, then runs the caller's action.
		RemoveObject(flyweightName, (spriteObject) =>
		{
            spriteObject.transform.localScale = Vector3.one;
            spriteObject.transform.localRotation = Quaternion.identity;
            spriteObject.transform.position = Vector3.zero;
            tk2dSpriteAnimator animator = spriteObject.GetComponent<tk2dSpriteAnimator>();

			if (animator != null)
			{
				animator.Stop();
			}

			tk2dSprite sprite = spriteObject.GetComponent<tk2dSprite>();

			if (sprite != null)
			{
				sprite.SetAlpha(1f);
				sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.Effect;
			}

			if (customAction != null)
			{
				customAction(spriteObject);
			}
		});
	}

	public List<BaseHold> CollectBaseHold(ref List<BaseHold> lowPriorityList, Func<BaseHold, bool> skipFunction = null)
	{
		// Both overloads return null when no stage is installed.
		if (_stage == null)
			return null;

		return _stage.CollectBaseHold(ref lowPriorityList, skipFunction);
	}

	public List<BaseHold> CollectBaseHold(Func<BaseHold, bool> skipFunction = null)
	{
		if (_stage == null)
			return null;

		return _stage.CollectBaseHold(skipFunction);
	}

	public void BlockFlyTo(Vector3 startPosition, Transform to, string prefabName, float flyingTime, Action<GameObject> customAction, Action onComplete = null)
	{
		// Taken straight from the stage pool and not recorded in the name map, so RemoveObject
		// never sees it.
		GameObject flyingBlockObject = (GameObject)_stage.flyweights.Acquire(prefabName);
		flyingBlockObject.transform.position = startPosition;

		if (customAction != null)
		{
			customAction(flyingBlockObject);
		}

		// Scale and rotation tween linearly toward the target over flyingTime, while the position
		// follows a curved path to the target.
		LeanTween.scale(flyingBlockObject, to.localScale, flyingTime).setEase(LeanTweenType.linear);
		LeanTween.rotateLocal(flyingBlockObject, to.eulerAngles, flyingTime).setEase(LeanTweenType.linear);
		flyingBlockObject.MoveWithDrawingCurveRandomAngle(to.position, 30, 60, flyingTime, onComplete);

		// After flyingTime the object is deactivated and released, separately from the move's
		// onComplete.
		DelegationWorker.DriveCoroutineWaitForSeconds(flyingTime, () =>
		{
			flyingBlockObject.SetActive(false);
			_stage.flyweights.Release(flyingBlockObject);
		});
	}
	#region private fields
	/// <summary>
	/// Maps each prefab name to its acquired object; public, and null after OnDestroy, which the
	/// lookup methods check for.
	/// </summary>
	public Dictionary<string, GameObject> _dictObjects = new Dictionary<string, GameObject>(new StringEqualityComparer());			//재활용 객체로 사용한 것들의 리스트
	/// <summary>
	/// Maps instance IDs to breakable attachments; holds only objects that were also registered in
	/// _dictObjects.
	/// </summary>
	private Dictionary<int, StageObjectAttachment> _attachmentTable = new Dictionary<int, StageObjectAttachment>(new IntEqualityComparer());
	#endregion
}

/// <summary>
/// Enum parsing helpers that log failures instead of throwing.
/// </summary>
internal static class EnumHelper
{
	public static object Parse(Type type, string val)
	{
		try
		{
			return Enum.Parse(type, val);
		}
		catch (Exception e)
		{
			Logger.LogError(e);
		}
		// On failure a boxed int.MinValue is returned, not an enum value, which callers can
		// compare against.
		return int.MinValue;
	}

	public static T Parse<T>(string value)
	{
		try
		{
			return (T)Enum.Parse(typeof(T), value);
		}
		catch (Exception e)
		{
			Logger.LogError(e.Message);
		}

		// On failure default(T) is returned, the enum's zero value, which may equal a real member.
		return default(T);
	}
}
