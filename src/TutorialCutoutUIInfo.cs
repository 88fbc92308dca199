/*
 * Holds per-tutorial lists of UI targets set in the Inspector and returns one tutorial's targets
 * keyed by their index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialCutoutUIInfo : MonoBehaviour
{
	[Serializable]
	public class Target
	{
		public int index;
		public Transform transform;
		public int width;
		public int height;
	}


	[Serializable]
	public class Info
	{
		public TutorialID tutorialID;
		public TutorialCutoutUIInfo.Target[] targets;
	}

	[SerializeField]
	private TutorialCutoutUIInfo.Info[] infos;

	public Dictionary<int, TutorialCutoutUIInfo.Target> GetTargetDatas(TutorialID tutorialID)
	{
		var results = new Dictionary<int, TutorialCutoutUIInfo.Target>();
		for (int i = 0; i < infos.Length; ++i)
		{
			// Only the first matching entry is used. No match gives an empty dictionary, and a
			// repeated index makes Add throw.
			if(infos[i].tutorialID == tutorialID)
			{
				for(int j = 0; j < infos[i].targets.Length; ++j)
				{
					results.Add(infos[i].targets[j].index, infos[i].targets[j]);
				}
				break;
			}
		}
		return results;
	}
}
