/*
 * Maps console-style command words to handler methods and runs them from a typed string such as
 * "auto_clear 3000". GetCommandExecuter finds or creates the scene instance, OnEnable fills the
 * command table, and ExecuteCommand splits the input into a command word and comma-separated
 * arguments before invoking the matching handler. Handlers reach into game singletons like
 * StageControl, UserManager, SceneController and PopupManager to force stage clears, log stage
 * data, change language, adjust time scale or open popups. Most handlers first check play mode and
 * whether a stage or lobby is active, logging an error and returning otherwise.
 */
using UnityEngine;

using System.Collections.Generic;

using System;
using SceneController = DorroRa.Scene.SceneController;

/// <summary>
/// With ExecuteInEditMode, OnEnable also runs in the editor, so commands are registered outside
/// play mode; that is why many handlers check Application.isPlaying themselves.
/// </summary>
[ExecuteInEditMode]
public class CommandExecuter : MonoBehaviour 
{
    /// <summary>
    /// Every handler takes the parsed argument array, which is null when the command was typed with
    /// no space after the word.
    /// </summary>
    public delegate void CommandDelegate(string[] arguments);
    /// <summary>
    /// Keyed by the exact, case-sensitive command word; filled by OnEnable and read by
    /// ExecuteCommand and GetCommandList.
    /// </summary>
    private Dictionary<string, CommandDelegate> _commandTable = new Dictionary<string, CommandDelegate>();

    /// <summary>
    /// Returns an instance already in the scene if there is one; otherwise builds a new GameObject
    /// carrying the component. AddComponent enables the new component, so OnEnable has filled the
    /// table before it is returned.
    /// </summary>
    public static CommandExecuter GetCommandExecuter()
    {
        CommandExecuter executer = FindObjectOfType(typeof(CommandExecuter)) as CommandExecuter;
        if (null == executer)
        {
            GameObject container = new GameObject("CommandExecuter");
            executer = container.AddComponent<CommandExecuter>();
        }
        return executer;
    }

    [SerializeField]
    public bool Test = false;

    /// <summary>
    /// Registers each command word with its handler. Dictionary.Add throws on a key that is already
    /// present, so each word may appear only once here.
    /// </summary>
    void OnEnable()
    {
        _commandTable.Add("intro", OnIntro);
        _commandTable.Add("language", OnChangeLanguage);
        _commandTable.Add("string", OnString);
        _commandTable.Add("momo_punch", OnMomoPunch);
        _commandTable.Add("danma_arms", OnDanmaArms);
        _commandTable.Add("sam_bomb", OnSamBomb);
        _commandTable.Add("refresh", OnRefreshBlocks);
        // These two entries ignore any typed arguments and call OnAutoClear with a fixed score
        // string, so "auto_clear_5000 9" still uses 5000.
        _commandTable.Add("auto_clear_5000",(string[] arg)=>{OnAutoClear(new string[] {"5000"});});
        _commandTable.Add("auto_clear_20000",(string[] arg)=>{OnAutoClear(new string[] {"20000"});});
        _commandTable.Add("auto_clear",OnAutoClear);
        _commandTable.Add("clear_bonus", OnShowClearBonus);
        _commandTable.Add("api_test",OnAPITest);
        _commandTable.Add("stage_passive",OnLogPassives);
        _commandTable.Add("stage_event", OnLogStageEvent);
        _commandTable.Add("delete_all_pref", OnDeleteAllPref);
        _commandTable.Add("lock_items", OnLockItemButtons);
        _commandTable.Add("skill_remove", OnSkillBlockRemove);
        _commandTable.Add("skill_color", OnSkillBlockColor);
        _commandTable.Add("skill_turn", OnSkillTurnPlus);
        _commandTable.Add("skill_rocket", OnSkillRocket);
        _commandTable.Add("skill_triangle", OnSkillTriangle);
        _commandTable.Add("skill_effect", OnTransportSkillEffect);
        _commandTable.Add("system_popup", OnSystemPopup);
        _commandTable.Add("sync_offline", OnSyncOfflinePlay);
        _commandTable.Add("tutorial_reset", OnTutorialReset);
        _commandTable.Add("speed_up", OnSpeedUp);
        _commandTable.Add("speed_down", OnSpeedDown);
        _commandTable.Add("BoosterItemOpen", OnBoosterOpen);
        _commandTable.Add("OnPlusTurn", OnPlusTurn);
        _commandTable.Add("story", OnStoryPopup);     
    }

    /// <summary>
    /// Copies the keys into a new list, so callers can change it without affecting the table; the
    /// order is the dictionary's enumeration order, not necessarily registration order.
    /// </summary>
    public List<string> GetCommandList()
    {
        List<string> list = new List<string>();
        foreach(KeyValuePair<string, CommandDelegate> command in _commandTable)
        {
            list.Add(command.Key);
        }
        return list;
    }

    /// <summary>
    /// Splits at the first space: text before it is the command word, text after it is trimmed,
    /// split on commas, and each piece loses its leading spaces. For "auto_clear 3000, 7" the
    /// handler gets ["3000", "7"]. Input with no space is looked up whole and its handler gets
    /// null.
    /// </summary>
    public void ExecuteCommand(string command)
    {
        if (command.Length <= 0)
        {
            return;
        }
        #region Parse command & parameters
        int popStartIndex = command.IndexOf(' ');
        if (popStartIndex >= 0)
        {
            string commandWord = command.Substring(0, popStartIndex);
            if (_commandTable.ContainsKey(commandWord) == false)
            {
                Debug.Log(string.Format("[CommandExecuter]Unregisterd command - {0}", commandWord));
                return;
            }
            // The substring starts at the space itself; the Trim on the next line removes it along
            // with any trailing spaces.
            string commandParams = command.Substring(popStartIndex);
            commandParams = commandParams.Trim();
            // A command followed only by spaces reaches here as "", so the handler gets [""]
            // rather than null.
            string[] words = commandParams.Split(',');
            for (int index = 0;index<words.Length;index++)
            {
                // Only leading spaces are removed; a space before a comma stays, so "a ,b" gives
                // "a " and "b".
                words[index]= words[index].TrimStart(' ');
            }
            _commandTable[commandWord].Invoke(words);
        }
        else
        {
            // Unknown words are only logged, never thrown.
            if (_commandTable.ContainsKey(command) == false)
            {
                Debug.Log(string.Format("[CommandExecuter]Unregisterd command - {0}", command));
                return;
            }
            _commandTable[command].Invoke( null );
        }
        #endregion
    }

    #region Behaviours
    void OnIntro(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/intro]Play mode only");
            return;
        }

        // User data must be loaded, because the switch below reads
        // UserManager.Instance.UserStatus.
        if (!UserManager.IsAvailableUserData)
        {
            Logger.LogError("[CommandExecuter/intro]Network mode only");
            return;
        }
        
        // Goes back to the intro scene only from the lobby status; the game status logs an error,
        // and any other status does nothing.
        switch( UserManager.Instance.UserStatus)
        {
        case eUserStatus.eUSERSTATUS_LOBBY:
                SceneController.Instance.BackToIntroFromLobby();
                break;

            case eUserStatus.eUSERSTATUS_GAME:    
            Logger.LogError("[CommandExecuter/intro]In Lobby only");
                break;
        }
    }

    void OnEnableInGameItem(string[] arguments)
    {
        Momo.InGameUIController ingameUI = FindObjectOfType<Momo.InGameUIController>();
        Logger.Log("[CommandExecuter/enable_ingame_item]Executed");
        ingameUI.EnableAllButtons();
    }

    void OnDisableInGameItem(string[] arguments)
    {
        Momo.InGameUIController ingameUI = FindObjectOfType<Momo.InGameUIController>();
        Logger.Log("[CommandExecuter/disable_ingame_item]Executed");
        ingameUI.DisableAllButtons();
    }

    void OnLockItemButtons(string[] arguments)
    {
        // The presence of an InGameUIController in the scene is the test for being inside a stage.
        Momo.InGameUIController ingameUI = FindObjectOfType<Momo.InGameUIController>();
        if (ingameUI == null)
        {
            Logger.LogError("[CommandExecuter/lock_items]InGame only");
            return;
        }
        Logger.Log("[CommandExecuter/lock_items]Executed");
        ingameUI.LockAllItemButtons();
    }

    void OnChangeLanguage(string[] arguments)
    {
        // Expects arguments[0] to be a SystemLanguage enum name such as "English"; Enum.Parse here
        // is case-sensitive.
        if (arguments.IsNullOrEmpty() == true)
        {
            Logger.LogError("[CommandExecuter/language]It needs to argument as locale code");
            return;
        }
        // If parsing fails the value stays English, and the change below is still attempted with
        // English.
        SystemLanguage language = SystemLanguage.English;
        try
        {
            language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), arguments[0]);
        }
        catch (Exception exception)
        {
            Logger.LogError("[CommandExecuter/language]Locale code parsing error");
            Logger.LogError(exception.Message);
        }

        // ChangeLanguage returns false for a language it does not support, which is logged as an
        // error.
        if (Momo.Localization.ChangeLanguage(language) == true)
        {
            Logger.Log("[CommandExecuter/language]Executed - " + language);
        }
        else
        {
            Logger.LogError("[CommandExecuter/language]Not Supported - " + language);
        }
    }

    void OnString(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/string]Play mode only");
            return;
        }
        if (arguments.IsNullOrEmpty() == true)
        {
            Logger.LogError("[CommandExecuter/string]It needs to argument as locale code");
            return;
        }
        // arguments[0] is used as the localization key to look up in the current language.
        string code = arguments[0];

        // Newlines in the localized text become ", " so the entry logs on a single line.
        string localizedString = Momo.Localization.Get(code).Replace("\n", ", ");
        string log = string.Format("[string/{0}/{1}]{2}", Momo.Localization.GetSelectedLanguage(), code, localizedString);
        Logger.Log(log);
    }

    void OnLogPassives(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/stage_passive]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/stage_passive]InGame only");
            return;
        }
        // Logs the passives of the stage held by StageControl; requires play mode and a running
        // stage.
        StageControl.instance._stage.LogPassives();
    }

    void OnLogStageEvent(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/stage_event]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/stage_event]InGame only");
            return;
        }
        StageControl.instance._stage.LogEvent();
    }

    void OnDeleteAllPref(string[] arguments)
    {
        PlayerPrefs.DeleteAll();
        Logger.Log("[CommandExecuter/delete_all_pref]Executed");
    }

    /// <summary>
    /// Forces a stage clear with a chosen score: the first argument is parsed as the score, and
    /// with no arguments the score is 100000. A non-numeric argument makes Int32.Parse throw before
    /// the stage is touched. With no stage running it does nothing and logs nothing.
    /// </summary>
    void OnAutoClear(string[] arguments)
    {
        if (StageControl.instance != null)
        {
            if (arguments != null && arguments.Length > 0)
            {
                Scoreboard.instance.Score = Int32.Parse(arguments[0]);
            }
            else
            {
                Scoreboard.instance.Score = 100000;
            }
            // The stage is marked finished before NotifyStageClear is called.
            StageControl.instance._stage.isFinished = true;
            StageControl.instance._stage.NotifyStageClear();
        }
    }

    void OnShowClearBonus(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/clear_bonus]Play mode only");
            return ;
        }

        // Finds the Stage component directly rather than through StageControl; isPartyTime is set
        // before ProcessStageClear runs.
        Stage stage = FindObjectOfType<Stage>();
        if (stage == null)
        {
            Logger.LogError("[CommandExecuter/clear_bonus]InGame only");
            return;
        }
        stage.isPartyTime = true;
        stage.ProcessStageClear();
    }

    void OnLogItems(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false || UserManager.Instance.userData == null)
        {
            Logger.LogError ("[CommandExecuter/log_items]Log-In state only");
            return;
        }
        #endregion
    }

    void OnBuyBooster(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/buy_booster]Play mode only");
            return;
        }
        if (arguments == null || arguments.Length != 1)
        {
            Logger.LogError("[CommandExecuter/buy_booster]It needs to one argument as item id");
            return;
        }
        int index = Int32.Parse(arguments[0]);
        #endregion
        Logger.LogError("Unsupported Command - OnBuyBooster");
    }

    void OnBuyInGameItem(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/buy_ingame_item]Play mode only");
            return;
        }
        if (arguments == null || arguments.Length != 1)
        {
            Logger.LogError("[CommandExecuter/buy_ingame_item]It needs to one argument as item id");
            return;
        }
        int index = Int32.Parse(arguments[0]);
        #endregion
        Logger.LogError("Unsupported Command - OnBuyInGameItem");
    }

    void OnMomoPunch(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/momo_punch]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/momo_punch]InGame only");
            return;
        }
        #endregion
        // Uses the InGameRayGun item, passing the UI's ReadyToMomoPunch as the UseItem callback;
        // danma_arms and sam_bomb follow the same pattern.
        Momo.InGameUIController animationController = StageControl.instance.InGameUI;
        StageControl.instance.UseItem(DorroRa.ItemId.InGameRayGun, animationController.ReadyToMomoPunch);
    }

    void OnDanmaArms(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/danma_arms]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/danma_arms]InGame only");
            return;
        }
        #endregion
        Momo.InGameUIController animationController = StageControl.instance.InGameUI;
        // Same as momo_punch but with InGameTransporter and ReadyToDanmaArms.
        StageControl.instance.UseItem(DorroRa.ItemId.InGameTransporter, animationController.ReadyToDanmaArms);
    }

    void OnSamBomb(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/sam_bomb]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/sam_bomb]InGame only");
            return;
        }
        #endregion
        Momo.InGameUIController animationController = StageControl.instance.InGameUI;
        // Same pattern with InGameMagicBomb and ReadyToSamBomb.
        StageControl.instance.UseItem(DorroRa.ItemId.InGameMagicBomb, animationController.ReadyToSamBomb);
    }

    void OnRefreshBlocks(string[] arguments)
    {
        #region Return scope. Log - In Only
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/refresh]Play mode only");
            return;
        }
        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/refresh]InGame only");
            return;
        }
        #endregion
        
		// NoMoreMoves gets an empty callback, so this command runs nothing of its own after it.
		StageControl.instance._stage.NoMoreMoves(()=>{});
    }

    void OnLoading(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/loading]Play mode only");
            return;
        }
		SceneHandler ingameUI = FindObjectOfType<SceneHandler>();
		if (ingameUI != null) 
		{
			if(arguments[0]=="1")
			{
				ingameUI.OnStartNetworkLoading(null);
			}
			else
			{
				ingameUI.OnFinishNetworkLoading(false);
			}
		} 
		else 
		{
			Logger.LogError("[CommandExecuter/loading]not found scene handler");
		}
    }

    void OnAPITest(string[] arguments)
    {
        if(Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/api_test]Play mode only");
            return;
        }
        // Returns to the intro scene like the intro command, but without the user-data and
        // lobby-status checks.
        SceneController sceneSwitcher = SceneController.Instance;
        sceneSwitcher.BackToIntroFromLobby();
    }

    void OnSkillBlockRemove(string[] arguments)
    {
    }
    void OnSkillBlockColor(string[] arguments)
    {
    }

    void OnSkillTurnPlus(string[] arguments)
    {
    }

    void OnSkillRocket(string[] arguments)
    {
        Logger.Log("[CommandExecuter/skill_rocket]Executed");
    }

    void OnSkillTriangle(string[] arguments)
    {
    }

    void OnTransportSkillEffect(string[] arguments)
    {
        if( Application.isPlaying == false )
        {
            Logger.LogError("[CommandExecuter/skill_effect]Play mode only");
            return;
        }

        if (StageControl.instance == null)
        {
            Logger.LogError("[CommandExecuter/skill_effect]InGame only");
            return;
        }
        Stage stage = StageControl.instance._stage;
        // Opens the skill effect popup on the in-game UI of the stage held by StageControl.
        SkillEffectPopup.Show(stage.InGameUI);
    }

    void ReadyToTestSkill(Stage stage)
    {
        StageControl.instance.InGameUI.ToggleTransportSection(true);
        StageControl.instance.InGameUI.SetBlockIconOfSkillGauge(stage.CategoryToFillSkillGauge);
        stage.RegisterSkillGaugeObserver((int gauge)=>{
            stage.InGameUI.SetSkillGauge(gauge, stage.SkillMaxGauge);
        });
    }

    void OnSystemPopup(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/system_popup]Play mode only");
            return ;
        }
        // Shows a fixed message; needs only play mode, not a particular scene.
        SystemPopupController.ShowSimpleMessage("TEST");
    }

    void OnSyncOfflinePlay(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/sync_offline]Play mode only");
            return ;
        }
        Logger.LogError("[CommandExecuter/sync_offline]Executed");
        // The as cast yields null whenever the active scene handler is not a LobbySceneHandler,
        // which the next check treats as not being in the lobby.
        LobbySceneHandler lobby = SceneController.Instance.ActiveSceneHandler as LobbySceneHandler;
        if (lobby == null)
        {
            Logger.LogError("[CommandExecuter/sync_offline]In Lobby only");
            return;
        }
        lobby.SynchronizeOfflinePlay(null, true);
    }

    private void OnTutorialReset(string[] arguments)
    {
        if (Application.isPlaying == false)
        {
            Logger.LogError("[CommandExecuter/tutorial_reset]Play mode only");
            return ;
        }
        // Clears stored tutorial progress first, then reads the clear ids again, in that order.
        OutGameTutorialController.RemoveCleardData();
        OutGameTutorialController.ReadClearIds();
    }

	private void OnSpeedUp(string[] arguments)
	{
		// Raises the time scale by 0.1 and caps it at 1.0, so it never goes past normal speed:
		// 0.95 becomes 1.0.
		Time.timeScale += 0.1f;
		Time.timeScale = Mathf.Min (Time.timeScale, 1.0f);
		Logger.Log ("time scale changed - "+Time.timeScale);
	}

	private void OnSpeedDown(string[] arguments)
	{
		// Lowers the time scale by 0.1 with a floor of 0.1, so the game never fully stops: 0.15
		// becomes 0.1.
		Time.timeScale -= 0.1f;
		Time.timeScale = Mathf.Max (Time.timeScale, 0.1f);
		Logger.Log ("time scale changed - "+Time.timeScale);
	}

    void OnBoosterOpen(string[] arguments)
    {
		// Acts only while the GameStartPopupController popup is open; otherwise nothing happens.
		if (PopupManager.Instance.IsOpenedPopup("GameStartPopupController")) 
		{
			PopupManager.Instance.GetController<GameStartPopupController> ("GameStartPopupController", (GameStartPopupController controller) => 
			{
				// Opens and closes slots 1, 0 and 2 in that order, with the second open argument
				// rising 0.2, 0.4, 0.6.
				controller.BoosterItemOpen(1, 0.2f);
				controller.BoosterItemClose(1);

				controller.BoosterItemOpen(0, 0.4f);
				controller.BoosterItemClose(0);

				controller.BoosterItemOpen(2, 0.6f);
				controller.BoosterItemClose(2);
			});
		}
    }

	void OnPlusTurn(string[] arguments)
	{
		// Only the StageControl check guards this command; unlike most others it has no play-mode
		// check.
		if (StageControl.instance == null)
		{
			Logger.LogError("[CommandExecuter/OnPlusTurn]InGame only");
			return;
		}
		// Adds six turns.
		StageControl.instance._stage.turn += 6;
	}

	void OnStoryPopup(string[] arguments)
	{
		// Used when no arguments were typed (arguments is null); otherwise arguments[0] must
		// convert to an int or Convert.ToInt32 throws.
		int id = 500301;
		if (arguments != null) 
		{
			id = System.Convert.ToInt32(arguments[0]);
		}
		// The popup prefab name is derived from the id and loaded from the StoryToonPath folder;
		// the open callback passes 3 and the id to SetStoryPopup.
		string popupName = DorroRa.Name.StoryPrefabName(id);

		PopupManager.Instance.OpenPopup<StoryPopupController>(popupName, (StoryPopupController popup)=>
			{
				popup.SetStoryPopup(3, id);
			}, null, null, Momo.ConstantValues.Path.StoryToonPath);
	}
    #endregion
}
