/*
 * Treats the particle systems under root as one effect. At Awake each system is wrapped in an Info
 * that caches its modules, starting alpha and sorting order, and then all of them are stopped.
 * Play starts every system and takes duration from root's main duration, so the base class's timed
 * Stop lines up with it. Color, emission and sorting order are applied to every wrapped system.
 */
using System.Collections.Generic;
using UnityEngine;

public class MomoEffect_ParticleSystem : MomoEffectBase
{
	public class Info
	{
		public float originalAlpha;

		public int originalOrder;

		/// <summary>
		/// Unity's module structs write through to the live system, so setting their properties
		/// changes the system directly.
		/// </summary>
		public ParticleSystem.MainModule main;

		public ParticleSystem particleSystem;

		private ParticleSystem.EmissionModule emission;

		private ParticleSystemRenderer renderer;

		public Info(ParticleSystem particle, bool playOnAwake = false)
		{
			particleSystem = particle;
			emission = particleSystem.emission;
			main = particleSystem.main;
			main.playOnAwake = playOnAwake;
			originalAlpha = main.startColor.color.a;
			renderer = particle.gameObject.GetComponent<ParticleSystemRenderer>();
			originalOrder = renderer.sortingOrder;
		}

		public void SetColor(Color color, bool fixAlpha = true)
		{
			if (fixAlpha)
			{
				// Keeps the authored transparency, so a tint changes only the RGB values.
				color.a = originalAlpha;
			}
			main.startColor = color;
		}

		public void SetLoop(bool loop)
		{
			main.loop = loop;
		}

		public void SetEmission(bool enable)
		{
			emission.enabled = enable;
		}

		public void SetSortingOrder(int order)
		{
			renderer.sortingOrder = originalOrder + order;
		}

		public void Play()
		{
			particleSystem.Play();
		}

		public void Stop()
		{
			if (particleSystem.isPlaying)
			{
				particleSystem.Stop();
			}
		}
	}

	public ParticleSystem root;

	/// <summary>
	/// Systems listed here keep their authored start color when SetColor runs.
	/// </summary>
	public List<ParticleSystem> fixColorList = new List<ParticleSystem>();

	private Info rootMain;

	private ParticleSystem[] particles;

	private List<Info> particleInfos = new List<Info>();

	protected override void OnAwake()
	{
		if (root != null)
		{
			rootMain = null;
			rootMain = new Info(root);
			particles = root.gameObject.GetComponentsInChildren<ParticleSystem>(true);
			particleInfos.Clear();
			ParticleSystem[] array = particles;
			foreach (ParticleSystem particle in array)
			{
				particleInfos.Add(new Info(particle));
			}
			// Makes sure nothing is playing until Play is called.
			OnStop();
		}
	}

	public override void SetColor(Color color)
	{
		foreach (Info particleInfo in particleInfos)
		{
			if (!fixColorList.Contains(particleInfo.particleSystem))
			{
				particleInfo.SetColor(color);
			}
		}
	}

	public override void SetEmission(bool enable)
	{
		foreach (Info particleInfo in particleInfos)
		{
			particleInfo.SetEmission(enable);
		}
	}

	public override void SetLoop(bool enable)
	{
	}

	protected override void OnPlay()
	{
		if (root != null)
		{
			foreach (Info particleInfo in particleInfos)
			{
				// A non-looping play turns looping off, while a looping play leaves each system's
				// authored setting.
				if (!loop)
				{
					particleInfo.SetLoop(loop);
				}
				particleInfo.Play();
			}
			// One frame is subtracted, so the timed Stop falls just inside the root's run, e.g.,
			// 2s at 0.016s frames gives 1.984s.
			duration = root.main.duration - Time.deltaTime;
		}
	}

	protected override void OnStop()
	{
		base.OnStop();
		if (root != null)
		{
			foreach (Info particleInfo in particleInfos)
			{
				particleInfo.Stop();
			}
		}
	}

	public override void SetSortingOrder(int order)
	{
		base.SetSortingOrder(order);
		foreach (Info particleInfo in particleInfos)
		{
			particleInfo.SetSortingOrder(order);
		}
	}
}
