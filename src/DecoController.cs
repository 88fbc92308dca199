using System;
using System.Collections;
using System.Collections.Generic;
using DorroRa.Util;
using UnityEngine;

/// <summary>
/// The decorations of a planet, made from ChapterManager's deco prefab. A deco with a stage position is
/// tied to the player's progress (activated): it shows once that stage of the chapter is cleared, and
/// appears with its animation when the player gets there. The map editor creates and deletes decos here.
/// </summary>
public class DecoController : MonoBehaviour
{
	public List<DecoUIObject> objects = new List<DecoUIObject>();

	/// <summary>Called with the deco whose visibility changed.</summary>
	public Action<DecoUIObject> OnDecoObjectStateChanged;

	int _chapterId;

	public void Reset()
	{
		foreach (var obj in objects)
		{
			if (obj != null)
			{
				obj.Reset();
				Destroy(obj.gameObject);
			}
		}
		objects.Clear();
	}

	public void SetObjectData(ChapterInfoData chapterInfo)
	{
		Reset();
		_chapterId = chapterInfo.ChapterId;
		bool inTool = null != LobbyMapInfoTool.Instance;
		foreach (var data in chapterInfo.DecoDataList)
		{
			var obj = Create();
			if (obj == null)
				break;
			obj.SetDecoUIObject(data);
			obj.IsActivated = data.StagePos > 0;
			obj.gameObject.SetActive(inTool || !obj.IsActivated || IsStageReached(data.StagePos));
		}
		OnDecoObjectStateChanged?.Invoke(null);
	}

	/// <summary>The editor places a new deco (the image chosen in the editor) at position.</summary>
	public void CreateObject(Vector3 position)
	{
		var obj = Create();
		if (obj == null)
			return;
		obj.transform.position = position;
		obj.SetDecoUIObject();
	}

	public void DeleteObject(UIObject uiObj)
	{
		var deco = uiObj as DecoUIObject;
		if (deco == null || !objects.Remove(deco))
			return;
		Destroy(deco.gameObject);
	}

	public void DeleteAllObject()
	{
		Reset();
	}

	public List<DecoInfoData> GetObjectInfoDataList()
	{
		var list = new List<DecoInfoData>();
		foreach (var obj in objects)
		{
			if (obj != null && obj.GetObjectInfoData != null)
				list.Add(new DecoInfoData(obj.GetObjectInfoData));
		}
		return list;
	}

	/// <summary>
	/// Shows, one after another with their appear animation, the hidden decos of the stages up to
	/// stageLevel; onComplete gets whether any appeared.
	/// </summary>
	public void ClearAnimation(int stageLevel, Action<bool> onComplete)
	{
		var appearing = objects.FindAll(o => o != null && o.IsActivated && !o.gameObject.activeSelf && IsStageReached(o.GetObjectInfoData.StagePos, stageLevel));
		StartCoroutine(Appear(appearing, onComplete));
	}

	IEnumerator Appear(List<DecoUIObject> appearing, Action<bool> onComplete)
	{
		foreach (var obj in appearing)
		{
			bool done = false;
			obj.gameObject.SetActive(true);
			OnDecoObjectStateChanged?.Invoke(obj);
			obj.ClearAnimation(_ => done = true);
			while (!done)
				yield return null;
		}
		onComplete?.Invoke(appearing.Count > 0);
	}

	public void SetDecoEnabled(int index, bool enabled)
	{
		if (index < 0 || index >= objects.Count || objects[index] == null)
			return;
		objects[index].gameObject.SetActive(enabled);
		OnDecoObjectStateChanged?.Invoke(objects[index]);
	}

	DecoUIObject Create()
	{
		var prefab = Singleton<ChapterManager>.Instance.DecoPrefab;
		if (prefab == null)
			return null;
		var go = NGUITools.AddChild(gameObject, prefab);
		var obj = go.GetComponent<DecoUIObject>() ?? go.AddComponent<DecoUIObject>();
		objects.Add(obj);
		return obj;
	}

	// The deco's stage position counts within the chapter (1..CHAPTER_STAGE_COUNT): reached once the
	// player's next stage is past it, or once it is not after stageLevel.
	bool IsStageReached(int stagePos, int? stageLevel = null)
	{
		int stageNo = (_chapterId - 1) * DateUtil.CHAPTER_STAGE_COUNT + stagePos;
		return stageLevel.HasValue ? stageNo <= stageLevel.Value : stageNo < UserManager.Instance.userData.NextStageNo;
	}
}
