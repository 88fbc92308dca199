/*
 * Shows one chapter's constellation in the lobby through its StarController and handles taps on
 * the bonus button. UpdateData hides the stars when the chapter or its constellation data is
 * missing. Otherwise it remembers the chapter id, resets and sets up the stars, and passes on the
 * start popup callbacks. OnBonusButton opens the bonus stage for the remembered chapter and sends
 * touch events.
 */
using UnityEngine;

using Momo;
using DorroRa;
using DorroRa.Data;
using DorroRa.Service;
using DorroRa.Scene;
using DorroRa.Network;
using System;

public class ConstellationItem : MonoBehaviour
{
    [SerializeField]
    private StarController _starController;

    /// <summary>
    /// Stays 0 until UpdateData succeeds; OnBonusButton uses it as both the stage and the zone
    /// number.
    /// </summary>
    int chapterLevel = 0;

    void Reset()
    {
        _starController.Reset();
    }

    public void UpdateData(ChapterInfoData chapterInfo, Action onOpenStartPopup = null, Action onCloseStartPopup = null)
    {
        if(chapterInfo == null)
        {
            Logger.LogWarning.Invoke("Lobby map data is null.");
            _starController.gameObject.SetActive(false);
            return;
        }

        ConstellationInfoData constellationInfo = ChapterDataManager.Instance.GetConstellationInfo(chapterInfo.ConstellationId);
        if(constellationInfo == null)
        {
            Logger.LogWarning.Invoke("Lobby constellation data is null. constellation id " + chapterInfo.ConstellationId);
            _starController.gameObject.SetActive(false);
            return;
        }
         
        chapterLevel = chapterInfo.ChapterId;
        _starController.gameObject.SetActive(true);
        _starController.mTexture.color = DiaryStarViewController.ConstellationTextureColor;
        // Clears the previous stars before they are set up for the new constellation.
        Reset();
        _starController.SetStarController(constellationInfo, chapterInfo.ChapterId, false);
        _starController.OnOpenStartPopup = onOpenStartPopup;
        _starController.OnClosedStartPopup = onCloseStartPopup;
    }

    void OnBonusButton()
    {
        var lobby = SceneController.Lobby;
        if(lobby != null)
        {
            lobby.OpenBonusStage(chapterLevel, null, null);
        }

        // 별자리 터치 이벤트
        Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("UX Constellation Icon Touch Ch", null, null,
            AppEventParam.New("ZoneNo", chapterLevel));

        // The per-chapter event goes only to chapters 1 to 3. For example, chapter 2 sends "UX
        // Constellation Icon Chapter 2 Touch" with the key "ConstellationTouch_2".
        if (1 <= chapterLevel && chapterLevel <= 3)
        {
            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(string.Format("UX Constellation Icon Chapter {0} Touch", chapterLevel),
                string.Format("ConstellationTouch_{0}", chapterLevel), null,
                AppEventParam.New("ZoneNo", chapterLevel));
        }
    }
}
