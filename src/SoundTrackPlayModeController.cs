/*
 * Runs a soundtrack play screen. SetController fills the visuals from a GameInfoRecord and stores
 * the page index, constellation count and close callback. Play starts the record's audio and the
 * constellation music items; each item gets a callback that loads the next chapter info into it.
 * musicItemIndex is a shared 1-based cursor that wraps to 1 after maxConstellationCount. The pause
 * button toggles between Pause and Play(true), and stop restores the linked BGM, stops the items
 * and calls the close callback.
 */
using System;
using DorroRa;
using DorroRa.Data;
using DorroRa.Service;
using UnityEngine;

public class SoundTrackPlayModeController : MonoBehaviour {
    [SerializeField] private UITexture bgTexture;
    [SerializeField] private UITexture landBgTexture;
    [SerializeField] private UISprite spIcon;
    [SerializeField] private UILabel lbPlayName;

    [SerializeField] private UIWidget wgNameBgFake;
    [SerializeField] private UISprite spNameBg;
    [SerializeField] private UISprite spPlayButtonImage;

    [SerializeField] private MPUIButton pauseButton;
    [SerializeField] private MPUIButton stopButton;

    [SerializeField] private ParticleSystemRenderer particle;

    [SerializeField] private UITexture bottomTexture;
    [SerializeField] private UISprite bottomSprite;

    [SerializeField] private TweenRotation iconTween;

    [SerializeField] private ConstellationItemMusic[] itemMusics;

    [SerializeField] private System.Collections.Generic.List<UIEffectEmitterWidget> particleList;

    private HSBCHandler bottomSpriteHsbcHandler;
    private HSBCHandler bottomTextureHsbcHandler;
    private HSBCHandler particleHsbcHandler;

    private GameInfoRecord gameInfoRecord = null;
    private int currentPageIndex = 0;

    /// <summary>
    /// Cursor shared by ResetDatas and the item callbacks; NextConstellationInfo advances it and
    /// wraps it.
    /// </summary>
    private int musicItemIndex = 1;
    private int maxConstellationCount = 0;
    private bool isPause = false;
    private bool isPlaying;

    private Action onCloseEvent;

    private void Start() {
        pauseButton.Initialized(OnPauseButton);
        stopButton.Initialized(OnStopButton);

        StartCoroutine(OnRegisterEffectMaterial());
    }

    /// <summary>
    /// Waits half a second before the particle effects register their materials.
    /// </summary>
    private System.Collections.IEnumerator OnRegisterEffectMaterial() {
        yield return new WaitForSeconds(0.5f);

        for (var i = 0; i < particleList.Count; i++) {
            particleList[i].RegisterEffectMaterial();
        }
    }

    public void SetController(GameInfoRecord record, int pageIndex, int maxConstellationCnt, Action onClosed) {
        // Activates the object first; Unity can't start coroutines on an inactive GameObject, and
        // SetNameBg needs one.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }


        gameInfoRecord = record;
        currentPageIndex = pageIndex;
        maxConstellationCount = maxConstellationCnt;

        onCloseEvent = onClosed;

        // Each handler is created once for its material and reused on later calls. The bottom
        // sprite and texture get the same BottomMenu values.
        if (particleHsbcHandler == null)
            particleHsbcHandler = new HSBCHandler(particle.material);

        particleHsbcHandler.SetHSBC(record.GetFieldData<float>("ParticleHue"), record.GetFieldData<float>("ParticleSaturation"), record.GetFieldData<float>("ParticleBrightness"),
            record.GetFieldData<float>("ParticleContrast"), true);

        if (bottomSpriteHsbcHandler == null)
            bottomSpriteHsbcHandler = new HSBCHandler(bottomSprite.material);

        bottomSpriteHsbcHandler.SetHSBC(record.GetFieldData<float>("BottomMenuHue"), record.GetFieldData<float>("BottomMenuSaturation"), record.GetFieldData<float>("BottomMenuBrightness"),
            record.GetFieldData<float>("BottomMenuContrast"), true);

        if (bottomTextureHsbcHandler == null)
            bottomTextureHsbcHandler = new HSBCHandler(bottomTexture.material);

        bottomTextureHsbcHandler.SetHSBC(record.GetFieldData<float>("BottomMenuHue"), record.GetFieldData<float>("BottomMenuSaturation"), record.GetFieldData<float>("BottomMenuBrightness"),
            record.GetFieldData<float>("BottomMenuContrast"), true);

        var backgroundName = record.GetFieldData<string>("Background");
        var backgroundTexture = Resources.Load<Texture2D>(backgroundName);
        // If the texture is missing, the previous background stays in place.
        if (null != backgroundTexture)
        {
            bgTexture.mainTexture = backgroundTexture;
        }
        var landBackgroundName = record.GetFieldData<string>("LandBackground");
        var landBackgroundTexture = Resources.Load<Texture2D>(landBackgroundName);
        if (null != landBackgroundTexture)
        {
            landBgTexture.mainTexture = landBackgroundTexture;
        }

        spIcon.spriteName = record.GetFieldData<string>("AlbumArt");
        lbPlayName.text = global::Momo.Localization.Get(record.GetFieldData<string>("LocalizationKey"));
        spNameBg.color = record.GetFieldData<Color>("TitleColorOnPlay");

        StartCoroutine(SetNameBg());
    }

    /// <summary>
    /// Waits one frame before reading the width widget, then uses it with a floor of 142. Example:
    /// 100 gives 142, and 200 stays 200.
    /// </summary>
    private System.Collections.IEnumerator SetNameBg() {
        yield return null;
        spNameBg.width = wgNameBgFake.width <= 142 ? 142 : wgNameBgFake.width;
    }

    /// <summary>
    /// With isUnPause true, only the visuals and items resume. Otherwise, the current music fades
    /// out over 1 second, the record's AudioName starts, and the items are reset.
    /// </summary>
    public void Play(bool isUnPause = false) {
        isPause = false;

        spPlayButtonImage.spriteName = "diary_starbtn_bgm_stop";

        if (!isUnPause) {
            var audioName = gameInfoRecord.GetFieldData<string>("AudioName");
            AudioController.StopMusic(1f);
            AudioController
                .PlayMusic(audioName, 1f, 0f, 0f);
            Debug.Log("bgmKey : " + audioName);
            ResetDatas();
        }


        iconTween.PlayForward();

        // Runs on every call, including resumes from pause.
        GameServiceHandler.HandleAchievement(AchievementConditionType.ListenLullaby, c => c + 1, gameInfoRecord.ID, AchievementComp.Equals, true);

        foreach (var itemMusic in itemMusics)
            itemMusic.Play(c => {
                var data = NextConstellationInfo();
                if (data != null)
                    c.UpdateData(data);
            });
    }

    private void Pause() {
        isPause = true;

        spPlayButtonImage.spriteName = "diary_starbtn_bgm_play";

        iconTween.enabled = false;

        foreach (var itemMusic in itemMusics)
            itemMusic.Pause();
    }

    /// <summary>
    /// Starts at pageIndex * 5 + 1, so page 2 gives 11. That falls back to 1 if it exceeds
    /// maxConstellationCount (for example 8). Items get consecutive infos, and the cursor advances
    /// between items but not after the last: three items from 11 get 11, 12 and 13, leaving the
    /// cursor at 13.
    /// </summary>
    private void ResetDatas() {
        musicItemIndex = currentPageIndex * 5 + 1;

        if (maxConstellationCount < musicItemIndex) {
            musicItemIndex = 1;
        }

        for (var i = 0; i < itemMusics.Length; i++) {
            var data = ChapterDataManager.Instance.GetChapterInfo(musicItemIndex);
            if (data != null)
                itemMusics[i].UpdateData(data);

            if (i < itemMusics.Length - 1)
                NextConstellationInfo();
        }
    }

    /// <summary>
    /// Example: with a maximum of 8, the cursor goes 8 to 9, then wraps to 1.
    /// </summary>
    private ChapterInfoData NextConstellationInfo() {
        musicItemIndex++;

        if (maxConstellationCount < musicItemIndex) {
            musicItemIndex = 1;
        }

        var data = ChapterDataManager.Instance.GetChapterInfo(musicItemIndex);
        return data;
    }

    private void OnPauseButton() {
        // The flag is toggled first, so true here means pausing now. The music pauses with a 0.7
        // fade and resumes with a 0.5 fade before Play(true).
        isPause = !isPause;

        if (isPause) {
            AudioController.PauseMusic(0.7f);
            Pause();
        }
        else {
            AudioController.UnpauseMusic(0.5f);
            Play(true);
        }
    }

    /// <summary>
    /// Public; it switches music through PlayLinkedBgm rather than stopping it directly, then
    /// invokes onCloseEvent if one is set.
    /// </summary>
    public void OnStopButton() {
        iconTween.enabled = false;

        CommonSceneHandler.PlayLinkedBgm();

        foreach (var itemMusic in itemMusics)
            itemMusic.Stop();

        if(onCloseEvent != null)
        {
            onCloseEvent();
        }
    }
}
