/*
 * Gathers the trail renderers at Awake and clears them on each play, so a reused effect starts
 * with no old trail.
 */
using UnityEngine;

public class MomoEffect_Trail : MomoEffectBase
{
	private TrailRenderer[] trailRenderers;

	protected override void OnAwake()
	{
		trailRenderers = GetComponentsInChildren<TrailRenderer>(true);
	}

	protected void ClearTrailRenderer()
	{
		TrailRenderer[] array = trailRenderers;
		foreach (TrailRenderer trailRenderer in array)
		{
			if (trailRenderer != null)
			{
				trailRenderer.Clear();
			}
		}
	}

	protected override void OnPlay()
	{
		ClearTrailRenderer();
	}
}
