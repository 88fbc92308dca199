using System;
using System.Collections;
using System.Collections.Generic;
using DorroRa;
using UnityEngine;

/// <summary>
/// The stage buttons of a planet, made from ChapterManager's stage prefab, one per stage of the zone,
/// with their medals; it also plays the star that flies from a cleared stage and the medal change.
/// </summary>
public class StageController : MonoBehaviour
{
	[SerializeField] Transform[] stagePositions;
	[SerializeField] GameObject flyingStarPrefab;
	[SerializeField] TweenRotation baseTerrain;

	readonly List<StageUIObject> _stages = new List<StageUIObject>();

	public void Reset()
	{
		foreach (var stage in _stages)
		{
			if (stage != null)
				Destroy(stage.gameObject);
		}
		_stages.Clear();
	}

	// The planet's chapter id is its zone number (ChapterController passes ChapterId).
	public void SetStageData(int zoneNo)
	{
		Reset();
		int first = ZoneDataHelper.GetFirstStageNo(zoneNo);
		int last = ZoneDataHelper.GetLastStageNo(zoneNo);
		var prefab = Singleton<ChapterManager>.Instance.StagePrefab;
		for (int stageNo = first; stageNo <= last && prefab != null; stageNo++)
		{
			int order = stageNo - first;
			Transform anchor = stagePositions != null && order < stagePositions.Length ? stagePositions[order] : transform;
			var go = NGUITools.AddChild(anchor.gameObject, prefab);
			var stage = go.GetComponent<StageUIObject>() ?? go.AddComponent<StageUIObject>();
			stage.SetStage(stageNo, StageDataHelper.GetStageClearGrade(stageNo));
			_stages.Add(stage);
		}
	}

	public List<StageUIObject> GetStageUIObjects()
	{
		return _stages;
	}

	StageUIObject Find(int stageNo)
	{
		return _stages.Find(s => s != null && s.StageNo == stageNo);
	}

	/// <summary>A star flies from the stage's button to endPoint after delayTime, then onComplete.</summary>
	public void FlyingStar(int stageNo, Vector3 endPoint, float delayTime, Action onComplete)
	{
		var stage = Find(stageNo);
		if (stage == null || flyingStarPrefab == null)
		{
			onComplete?.Invoke();
			return;
		}
		var star = NGUITools.AddChild(gameObject, flyingStarPrefab);
		star.transform.position = stage.transform.position;
		StartCoroutine(Fly(star, endPoint, delayTime, onComplete));
	}

	IEnumerator Fly(GameObject star, Vector3 endPoint, float delayTime, Action onComplete)
	{
		if (delayTime > 0f)
			yield return new WaitForSeconds(delayTime);
		const float duration = 0.5f;
		Vector3 start = star.transform.position;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			star.transform.position = Vector3.Lerp(start, endPoint, t / duration);
			yield return null;
		}
		Destroy(star);
		onComplete?.Invoke();
	}

	/// <summary>Shows the stage's new medal (after the previous one), then onComplete.</summary>
	public void ChangeMedal(int stageNo, StageClearGrade prevMedal, StageClearGrade currMedal, Action onComplete)
	{
		var stage = Find(stageNo);
		if (stage != null)
		{
			stage.gameObject.SetActive(true);
			stage.SetMedal(currMedal > prevMedal ? currMedal : prevMedal);
		}
		onComplete?.Invoke();
	}

	/// <summary>Lights every stage button up (the planet was unlocked).</summary>
	public void Bright()
	{
		foreach (var stage in _stages)
		{
			foreach (var widget in stage.GetComponentsInChildren<UIWidget>(true))
				widget.color = Color.white;
		}
	}

	/// <summary>Turns the planet's ground around once over the given seconds.</summary>
	public void RotateAtBaseTerrain(float duration)
	{
		if (baseTerrain == null)
			return;
		baseTerrain.duration = duration;
		baseTerrain.ResetToBeginning();
		baseTerrain.PlayForward();
	}
}
