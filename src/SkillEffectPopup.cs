/*
 * A popup that plays the skill intro effect with the user's transport car, tracked in one static
 * instance. Show reuses an open instance or opens a new one: it disables stage input, hides the
 * background texture and plays the effect, and the caller hooks OnEndEffect to learn when the
 * effect ends. Ready opens the popup to prepare a car for a skill id, then closes it after 0.1 s.
 * Close restores the background, stops the effect and clears the static reference, so the next
 * Show opens a fresh popup.
 */
using Momo;
using System;
using UnityEngine;

public class SkillEffectPopup : PopupController
{
    [Serializable]
    public class UIObjects
    {
        public GameObject PrefabAnchor;
    }
    /// <summary>
    /// Shared by Ready, Show and Close. A non-null value is taken to mean a popup is open.
    /// </summary>
    private static SkillEffectPopup s_effectPopup;

    public UIObjects UI;

    public System.Action OnEndEffect;

    private DorroRa.InGame.UISkillIntro uiSkillIntro;

    private GameObject linkedCarPrefab = null;

    /// <summary>
    /// Opens the popup, builds the intro with the given skill id, and closes it again through the
    /// 0.1 s timer.
    /// </summary>
    public static void Ready(InGameUIController inGameUI, int skillID)
    {
        s_effectPopup = PopupManager.Instance.OpenPopup<SkillEffectPopup>("SkillEffectPopup", popup => {
            popup.Ready(skillID);

            // 출동 시간 강제
            DelegationWorker.DriveCoroutineWaitForSeconds(0.1f, () => {
                SkillEffectPopup.Close();
            });
        }, null, null, "Prefabs/UI/Popup/");
    }

    public static SkillEffectPopup Show(InGameUIController inGameUI)
    {
        if(s_effectPopup != null)
        {
            return s_effectPopup;
        }

        s_effectPopup = PopupManager.Instance.OpenPopup<SkillEffectPopup>("SkillEffectPopup", popup=>{
            inGameUI.SetStageInputEnabled(false);
            PopupManager.Instance.ToggleBackgroundTexture(false);

            popup.PlayEffect();

        }, null, null /* onClose */, "Prefabs/UI/Popup/");
        return s_effectPopup;
    }

    public static void Close()
    {
        if(s_effectPopup != null)
        {
            // 이펙트는 반드시 닫는다. 어떤 상황이든지 여기서
            PopupManager.Instance.ToggleBackgroundTexture(true);
            s_effectPopup.StopEffect();

            s_effectPopup.OnClosePopup();
            s_effectPopup = null;
        }
    }

    /// <summary>
    /// Every call instantiates a new intro prefab under PrefabAnchor. The car name falls back to
    /// the hard-coded default when the user's transport texture name is empty, and an error is
    /// logged in that case.
    /// </summary>
    public void Ready(int skillID = 0)
    {
        //Skill_Function으로 넘어온 경우. => 스킬 카드 ID만 던져준다
        string prefabPath = "Prefabs/UI/Popup/SkillIntro_SkillActive";
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        if (null == prefab)
        {
            Logger.LogError("[SkillEffectPopup/Ready]prefab path error : " + prefabPath);
            return;
        }

        GameObject EffectPrefab = MonoBehaviour.Instantiate(prefab);
        uiSkillIntro = EffectPrefab.GetComponent<DorroRa.InGame.UISkillIntro>();
        uiSkillIntro.SetTransform(UI.PrefabAnchor.transform, UI.PrefabAnchor.layer);

        var carName = "car_200001";
        if (UserManager.MyTransportTextureName.IsNullOrEmpty())
        {
            Logger.LogError("[SkillEffectPopup/Ready]My Car Skill Prefab name is not found");
        }
        else
        {
            carName = UserManager.MyTransportTextureName;
        }
        this.linkedCarPrefab = uiSkillIntro.CreateCar(carName, prefab.layer, skillID);
    }

    public void PlayEffect()
    {
        if (null == this.linkedCarPrefab)
        {
            // The car is built lazily with skill id 0 when Show plays the effect before Ready has
            // run on this instance.
            this.Ready();

            if (null == this.linkedCarPrefab)
            {
                Logger.LogError("[SkillEffectPopup/Show]Car prefab is not found");
                return;
            }
        }

        if(uiSkillIntro != null)
        {
            uiSkillIntro.PlayEffect(()=> {
                if(OnEndEffect != null)
                {
                    OnEndEffect();
                    // Cleared after the call, so the end handler, which is Execute when opened
                    // from SkillFunction.Play, runs at most once for each assignment.
                    OnEndEffect = null;
                }
            }, cds);
        }
    }

    /// <summary>
    /// Static second callback for the intro effect. It closes the shared popup and then broadcasts
    /// OnSkillEffectEnd.
    /// </summary>
    static Action cds = delegate{
        Close();
        NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillEffectEnd);
    };

    public void StopEffect()
    {
        // Only logs and returns when no car was built, so Close can still go on to close the
        // popup.
        if (null == this.linkedCarPrefab)
        {
            Logger.LogError("[SkillEffectPopup/StopTransport]Car prefab is not found");
            return;
        }

        if(uiSkillIntro != null)
        {
            uiSkillIntro.StopEffect();
        }
    }

}
