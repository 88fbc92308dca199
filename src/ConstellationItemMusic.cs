/*
 * Builds and animates a constellation prefab under this object. UpdateData destroys any earlier
 * instance. For a chapter with its bonus stage unlocked, it creates the chapter's finished prefab
 * at completeConstellation scale with its sprite animations disabled. Otherwise it creates the
 * "0000" prefab at the other scale and starts its random blinking. Play runs movementSlerp; once
 * progress reaches fFracStarted, it starts the star sign and its sprite animations once, and calls
 * onComplete at the end. Stop halts movement and destroys the instance.
 */
using System;
using Momo;
using DorroRa;
using DorroRa.Data;
using UnityEngine;

public class ConstellationItemMusic : MonoBehaviour
{
	[SerializeField]
	private MovementSlerp movementSlerp;

	private GameObject target;
	private StarSignController starSignController;
	private UISpriteAnimation[] spriteAnimation;
    
	/// <summary>
	/// Keeps the star sign from being started more than once during one Play.
	/// </summary>
	private bool isPlaying;

	[SerializeField]
	private Vector3 completeConstellation = new Vector3(0.8f, 0.8f, 1f);
    [SerializeField]
	private Vector3 notCompleteConstellation = new Vector3(1.2f, 1.2f, 1f);

	/// <summary>
	/// Fraction of the movement at which the star sign starts; 0.35 means once 35% of the movement
	/// is done.
	/// </summary>
	[SerializeField]
	private float fFracStarted = 0.35f;

	public void UpdateData(ChapterInfoData chapterInfoData) 
	{
		// Blinking is stopped before the old instance is destroyed; only the locked-chapter prefab
		// is set to blink here.
		if(null != target)
		{
			StarController DestroytargetStarController = target.GetComponent<StarController>();
			if(null != DestroytargetStarController)
			{
				DestroytargetStarController.StopRandomBlink();
			}

			GameObject.DestroyImmediate(target);
			target = null;
			spriteAnimation = null;
		}
			
		ConstellationInfoData constellationData = ChapterDataManager.Instance.GetConstellationInfo(chapterInfoData.ConstellationId);
		if (constellationData != null)
		{
			if(ZoneDataHelper.IsBonusStageUnlock(chapterInfoData.ChapterId))
			{
				target = CreateConstellation(constellationData._constellationTexture, completeConstellation);
                if (null != target)
				{
					starSignController = target.GetComponent<StarSignController>();
                    if (null != starSignController)
					{
						starSignController.UpdateData(chapterInfoData.ChapterId);
					}

					// 기존에 있던 UISpriteAnimation begin 시 가장 처음 고동작.
					spriteAnimation = target.GetComponentsInChildren<UISpriteAnimation>();
					if(spriteAnimation != null)
					{
						for(int i = 0; i < spriteAnimation.Length; i++)
						{
							// Kept disabled so these animations begin only when Play passes
							// fFracStarted.
							spriteAnimation[i].enabled = false;
						}
					}
				}
			}
            else
            {
	            target = CreateConstellation("0000", notCompleteConstellation);
    
				if (null != target)
				{
					StarController targetStarController = target.GetComponent<StarController>();
					if(null != targetStarController)
					{
						targetStarController.SetStarController(constellationData, chapterInfoData.ChapterId, false);
						targetStarController.RewardVisible = false;
						targetStarController.StartRandomBlink();
					}
				}
            }
		}
	}

	/// <summary>
	/// Loads "Prefabs/StarSign/" + prefabName from Resources and returns null, with an error
	/// logged, when nothing is found. The copy is parented here at local origin with no rotation
	/// and the given scale.
	/// </summary>
	private GameObject CreateConstellation(string prefabName, Vector3 scale)
    {
        var pre = Resources.Load("Prefabs/StarSign/" + prefabName);
		if(null == pre)
		{
			Logger.LogError.Invoke("[ConstellationItemMusic/OnCreateConstellation]Prefab not found " + prefabName);
			return null;
		}

        var starSign = Instantiate(pre, this.transform) as GameObject;
        if (null != starSign)
        {
            starSign.transform.localPosition = Vector3.zero;
            starSign.transform.localRotation = Quaternion.identity;
            starSign.transform.localScale = scale;

            return starSign;
        }

        return null;
    }

	public void Play(Action<ConstellationItemMusic> onComplete = null)
	{
		// Cleared so each new Play can trigger the star sign again.
		isPlaying = false;
		movementSlerp.Play();

        movementSlerp.SetOnComplete(() =>
		{
            isPlaying = false;

            if(null != onComplete)
			{
                onComplete(this);
			}
		});

		movementSlerp.SetOnUpdate(fFrac =>
		{
			if(!isPlaying && fFrac >= fFracStarted)
			{
				isPlaying = true;

				// MovementSlerp 진행도가 fFracStarted 이상이면 별자리 재생 시작.
				if(null != starSignController)
				{
					starSignController.Play();
				}

				// 기존에 있던 UISpriteAnimation
                if (spriteAnimation != null)
                {
					for(int i = 0; i < spriteAnimation.Length; i++)
					{
						spriteAnimation[i].enabled = true;
						spriteAnimation[i].Play();
					}
                }
			}
		});
	}

	public void Stop()
	{
		movementSlerp.Stop();

		if(null != target)
		{
			GameObject.DestroyImmediate(target);
			target = null;
			starSignController = null;
			spriteAnimation = null;
		}
	}

	/// <summary>
	/// Only the movement is paused; star sign and sprite animations already started are not
	/// touched.
	/// </summary>
	public void Pause()
	{
		movementSlerp.Pause();
	}
}
