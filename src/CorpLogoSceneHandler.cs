/*
 * Boots the app from the logo scene. PreStart resets and logs localization, keeps the screen
 * awake, starts the logo coroutine, initializes the Toast SDK, then hands off to the base handler.
 * The coroutine waits one frame, keeps the audio controller alive across scenes, and ties the BGM
 * and SFX categories to the mute settings. After 1.5 seconds it loads "Intro" and hides the
 * company logo once that load completes.
 */
using UnityEngine;
using System.Collections;
using ClockStone;
using Momo;
using DorroRa;
using DorroRa.Scene;

public class CorpLogoSceneHandler : SceneHandler
{
    [SerializeField]
    private GameObject companyLogo;
    [SerializeField]
    private UIIntroLogo momoLogo;
    [SerializeField]
    private UILabel versionInfo;

    public override void PreStart()
    {
        Momo.Localization.Reset();
        Momo.Localization.Log();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // StartCoroutine runs the coroutine only up to its first yield here, so the audio setup
        // inside it happens on a later frame, after Toast and base.PreStart have run.
        StartCoroutine(StartCorpLogo());

        Toast.ToastSdk.Initialize();

        base.PreStart();
    }

    protected override void OnEscapeFromScene()
    {

    }

    protected override void OnApplicationPause(bool pauseStatus)
    {

    }

    IEnumerator StartCorpLogo()
    {
        Logger.LogAppTaskTime("App Started");
        yield return null;
        Logger.LogAppTaskTime("Company Logo Start");

        RefreshFBSDK();

        // Keeping the audio controller across scene loads lets the volume links below stay in
        // effect after "Intro" replaces this scene.
        Object.DontDestroyOnLoad(AudioController.Instance.gameObject);
        Settings.LinkBgmVolume(AudioController.Instance.gameObject, delegate(bool bgmMute)
        {
            // A muted setting gives category volume 0 and an unmuted one gives 1, with no level in
            // between; SFX below follows the same rule.
            AudioController.SetCategoryVolume("BGM", bgmMute ? 0f : 1f);
        });
        Settings.LinkSfxVolume(AudioController.Instance.gameObject, delegate(bool soundMute)
        {
            AudioController.SetCategoryVolume("SFX", soundMute ? 0f : 1f);
        });

        yield return new WaitForSeconds(1.5f);
        Logger.LogAppTaskTime("Company Logo Finished");
        // The null check skips hiding when the logo is unassigned or already destroyed.
        SceneController.Instance.SceneLoad("Intro", delegate
        {
            if (companyLogo != null)
            { companyLogo.SetActive(false); }
        });
    }

    void SetDebugVersionInfo()
    {
        System.Version executingAssemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        System.DateTime baseDate = new System.DateTime(2000, 1, 1, 0, 0, 0);
        // The TimeSpan is built as days = Build and seconds = Revision * 2, added to 2000-01-01;
        // for example, Build 7000 and Revision 100 give 7000 days plus 200 seconds.
        System.TimeSpan span = new System.TimeSpan(executingAssemblyVersion.Build, 0, 0, executingAssemblyVersion.Revision * 2);

        System.DateTime buildDate = baseDate.Add(span);
        string versionStr = executingAssemblyVersion.Major.ToString() + "." + executingAssemblyVersion.Minor.ToString() + "." + executingAssemblyVersion.MajorRevision.ToString();

        versionInfo.text = "Ver : " + versionStr + "(Build Date :" + buildDate.ToString() + ")";
    }
}
