/*
 * Binds the map tool's stage-setting inputs and category toggles to fields of the current stage's
 * Data. Init must run before use: it hands the stage to the mystery box panel and points each
 * input's submit event at a handler that parses the text, stores it on the stage data and writes
 * the stored value back into the input. Open and RefreshOptions copy stage data into the UI, while
 * InitOptions only fills the inputs with default text. The OnChange methods take toggle selections
 * back into the stage's category fields.
 */
namespace DorroRa.Tool
{
    using UnityEngine;

    public class UIMapToolMenuContents_Setting : UIMapToolMenuContents
    {
        //Setting
        public UIMapToolSetting_MisteryBox uiMisteryBoxSetting = null;

        public UIInput _inputMaxCategory = null;
        public UIInput _inputPlayTurn = null;
        public UIInput _inputTutorialIndex = null;
        public UIInput _inputBonusRate = null;

        public UIInput _inputEventOffset = null;
        /// <summary>
        /// Kept only in this field and its input; nothing shown here writes it to stage data.
        /// </summary>
        private int _eventOffset = 0;

        public UIInput _inputMagicPotLevel = null;

        public UIInput _inputMaxBombTimer = null;
        public UIInput _inputMinBombTimer = null;
        /// <summary>
        /// Cap on the maximum bomb timer used by OnSubmitBombTimer. With the default of 100, a
        /// submitted maximum above 100 becomes 100.
        /// </summary>
        private int _maxBombTimer = 100;        // 100  : 0~99

        public UIInput _inputBombRatio = null;
        public UIInput _inputWindmillRatio = null;
        public UIInput _inputMisteryRatio = null;
        public UIInput _inputChameleonRatio = null;

        public UIInput _inputCupCakeRatio = null;
        public UIInput _inputCupCakeTurn = null;

        public UIInput _inputBombTurnJewelRatio = null;
        public UIInput _inputBombTurnJewelTurn = null;
        public UIInput _inputBombTurnJewelLimit = null;
        public UIInput _inputBombTurnJewelMax = null;

        public UIInput _inputBujangTurn = null;

        public UIInput _inputCBRatio = null;
        public UIInput _inputCWRatio = null;
        public UIInput _inputCCRatio = null;

        public int maxBombTimer
        {
            get { return _maxBombTimer; }
            set { _maxBombTimer = value; }
        }

        /// <summary>
        /// The setter mirrors the value into the input without the 20001..30000 clamp that
        /// OnSubmitEventOffset applies.
        /// </summary>
        public int EventOffset
        {
            get { return _eventOffset; }
            set
            {
                _eventOffset = value;
                _inputEventOffset.value = _eventOffset.ToString();
            }
        }

        public override void Open()
        {
            base.Open();

            // Toggles are looked up by group and name suffix in UIToggle.list, so the matching
            // toggle objects must be registered there when the panel opens.
            SelectChameleonToggle(_controls._stage.Data.canChangeToAllCategories);
            SelectCupCakeToggle(_controls._stage.Data.cupCakeCategory);
            SelectBombTurnJewelToggle(_controls._stage.Data.bombTurnJewelCategory);
        }

        public override void Init(StageControl control)
        {
            base.Init(control);

            if (null != uiMisteryBoxSetting)
            {
                // The mystery box panel receives the stage object, not the control.
                uiMisteryBoxSetting.Init(control._stage);
            }

            // set event 
            EventDelegate.Set(_inputEventOffset.onSubmit, OnSubmitEventOffset);
            // Each Set replaces the input's submit list, so re-running Init does not double the
            // handlers. Min and max bomb timer share one handler, and so do the three conveyor
            // ratios, because each pair or triple is validated together.
            EventDelegate.Set(_inputMaxCategory.onSubmit, OnSubmitMaxCategory);
            EventDelegate.Set(_inputMagicPotLevel.onSubmit, OnSubmitMagicPotLevel);
            EventDelegate.Set(_inputPlayTurn.onSubmit, OnSubmitPlayTurn);

            EventDelegate.Set(_inputMaxBombTimer.onSubmit, OnSubmitBombTimer);
            EventDelegate.Set(_inputMinBombTimer.onSubmit, OnSubmitBombTimer);

            EventDelegate.Set(_inputBombRatio.onSubmit, OnSubmitBombRatio);
            EventDelegate.Set(_inputWindmillRatio.onSubmit, OnSubmitWindmillRatio);
            EventDelegate.Set(_inputMisteryRatio.onSubmit, OnSubmitMisteryRatio);
            EventDelegate.Set(_inputChameleonRatio.onSubmit, OnSubmitChameleonRatio);

            EventDelegate.Set(_inputCupCakeRatio.onSubmit, OnSubmitCupCakeRatio);
            EventDelegate.Set(_inputCupCakeTurn.onSubmit, OnSubmitCupCakeTurn);

            EventDelegate.Set(_inputBombTurnJewelRatio.onSubmit, OnSubmitBombTurnJewelRatio);
            EventDelegate.Set(_inputBombTurnJewelTurn.onSubmit, OnSubmitBombTurnJewelTurn);
            EventDelegate.Set(_inputBombTurnJewelLimit.onSubmit, OnSubmitBombTurnJewelLimit);
            EventDelegate.Set(_inputBombTurnJewelMax.onSubmit, OnSubmitBombTurnJewelMax);

            EventDelegate.Set(_inputBujangTurn.onSubmit, OnSubmitBujangTurn);

            EventDelegate.Set(_inputCBRatio.onSubmit, OnSubmitConveyorRatio);
            EventDelegate.Set(_inputCWRatio.onSubmit, OnSubmitConveyorRatio);
            EventDelegate.Set(_inputCCRatio.onSubmit, OnSubmitConveyorRatio);

            EventDelegate.Set(_inputTutorialIndex.onSubmit, OnSubmitTutorialIndex);
            EventDelegate.Set(_inputBonusRate.onSubmit, OnSubmitBonusRate);
        }

        public override void SubmitAll()
        {
            // Commits the inputs in this order. Each handler has its own empty-text guard, so a
            // blank field keeps the stage's current value.
            OnSubmitMaxCategory();
            OnSubmitPlayTurn();
            OnSubmitBombTimer();
            OnSubmitBombRatio();
            OnSubmitWindmillRatio();
            OnSubmitMisteryRatio();
            OnSubmitChameleonRatio();
            OnSubmitCupCakeRatio();
            OnSubmitCupCakeTurn();
            OnSubmitBujangTurn();
            OnSubmitTutorialIndex();

            if (null != uiMisteryBoxSetting)
            {
                uiMisteryBoxSetting.SubmitAll();
            }
        }

        public override void InitOptions()
        {
            // Display defaults only: stage data changes when the fields are submitted. Max 10 and
            // min 9 keep min no greater than max.
            _inputMaxCategory.value = "7";
            _inputMagicPotLevel.value = "1";
            _inputPlayTurn.value = "50";

            _inputMaxBombTimer.value = "10";
            _inputMinBombTimer.value = "9";

            _inputBombRatio.value = "0";
            _inputWindmillRatio.value = "0";
            _inputMisteryRatio.value = "0";
            _inputChameleonRatio.value = "0";

            _inputCupCakeRatio.value = "0";
            _inputCupCakeTurn.value = "0";

            _inputBombTurnJewelRatio.value = "0";
            _inputBombTurnJewelTurn.value = "0";
            // At -1 the limit stays below the value that makes OnSubmitBombTurnJewelLimit turn on
            // the Turn toggle.
            _inputBombTurnJewelLimit.value = "-1";
            _inputBombTurnJewelMax.value = "1";

            _inputBujangTurn.value = "0";

            _inputTutorialIndex.value = "-1";

            _inputBonusRate.value = "1";
        }

        public override void RefreshOptions()
        {
            // A straight copy from stage data into each input, with no validation.
            _inputMaxCategory.value = _controls._stage.Data.maxCategory.ToString();

            if (null != uiMisteryBoxSetting) { uiMisteryBoxSetting.UpdateUIMisteryBoxProb(); }

            _inputMagicPotLevel.value = _controls._stage.Data.magicpotGrade.ToString();
            _inputPlayTurn.value = _controls._stage.Data.turnInitializer.ToString();
            _inputMaxBombTimer.value = _controls._stage.Data.maxBombTimer.ToString();
            _inputMinBombTimer.value = _controls._stage.Data.minBombTimer.ToString();

            _inputBombRatio.value = _controls._stage.Data.bombRatio.ToString();
            _inputWindmillRatio.value = _controls._stage.Data.windmillRatio.ToString();
            _inputMisteryRatio.value = _controls._stage.Data.misteryRatio.ToString();
            _inputChameleonRatio.value = _controls._stage.Data.chameleonRatio.ToString();

            _inputCupCakeRatio.value = _controls._stage.Data.cupCakeRatio.ToString();
            _inputCupCakeTurn.value = _controls._stage.Data.cupCakeTurn.ToString();

            _inputBombTurnJewelRatio.value = _controls._stage.Data.bombTurnJewelRatio.ToString();
            _inputBombTurnJewelTurn.value = _controls._stage.Data.bombTurnJewelTurn.ToString();
            _inputBombTurnJewelLimit.value = _controls._stage.Data.bombTurnJewelLimit.ToString();
            _inputBombTurnJewelMax.value = _controls._stage.Data.bombTurnJewelMax.ToString();

            _inputBujangTurn.value = _controls._stage.Data.bujangTurn.ToString();

            _inputCBRatio.value = _controls._stage.Data.conveyorBombRatio.ToString();
            _inputCWRatio.value = _controls._stage.Data.conveyorWindmillRatio.ToString();
            _inputCCRatio.value = _controls._stage.Data.conveyorChamleonRatio.ToString();

            _inputTutorialIndex.value = _controls._stage.Data.tutorialIndex.ToString();

            // The bonus rate input is always shown as "1", since it is not read from stage data.
            _inputBonusRate.value = "1";

            // After the inputs, the three radio groups are moved to match the stored categories.
            SelectChameleonToggle(_controls._stage.Data.canChangeToAllCategories);
            SelectCupCakeToggle(_controls._stage.Data.cupCakeCategory);
            SelectBombTurnJewelToggle(_controls._stage.Data.bombTurnJewelCategory);
        }

        public void OnSubmitEventOffset()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitEventOffset");
            var text = _inputEventOffset.value;
            if (text != string.Empty)
            {
                // Example: "15000" becomes 20001 and "45000" becomes 30000. The clamped number is
                // written back, so the field shows the accepted value.
                _eventOffset = Mathf.Clamp(System.Convert.ToInt32(text), 20001, 30000);
                _inputEventOffset.value = _eventOffset.ToString();
            }
        }

        public void OnSubmitMaxCategory()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitMaxCategory");
            var text = _inputMaxCategory.value;
            if (text != string.Empty)
            {
                // The pattern repeats in the handlers below. Empty text leaves the data untouched.
                // Otherwise the parsed int is stored and echoed back, which turns text such as
                // "007" into "7". Convert.ToInt32 throws FormatException on text that is not an
                // integer.
                _controls._stage.Data.maxCategory = System.Convert.ToInt32(text);
                _inputMaxCategory.value = _controls._stage.Data.maxCategory.ToString();
            }
        }

        private void OnSubmitMagicPotLevel()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitMagicPotLevel");
            var text = _inputMagicPotLevel.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.magicpotGrade = System.Convert.ToInt32(text);
                _inputMagicPotLevel.value = _controls._stage.Data.magicpotGrade.ToString();
            }
        }

        private void OnSubmitPlayTurn()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitPlayTurn Start");
            var text = _inputPlayTurn.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.turnInitializer = System.Convert.ToInt32(text);
                // The stage's live turn counter is reset together with the initial value. The
                // MapInfoTool label is then redrawn from the echoed text, for example "Turn : 50".
                _controls._stage.turn = _controls._stage.Data.turnInitializer;
                _inputPlayTurn.value = _controls._stage.Data.turnInitializer.ToString();

                //Turn Label Change
                MapInfoTool.instance._selectMapTurn.text = "Turn : " + _inputPlayTurn.value;
            }
            else
            {
                Logger.Log.Invoke("text is empty");
            }
            Logger.Log.Invoke("MapToolInfo : OnSubmitPlayTurn End");
        }

        private void OnSubmitBombTimer()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitMaxBombTimer");
            var textMax = _inputMaxBombTimer.value;
            var textMin = _inputMinBombTimer.value; 

            // Both fields must be non-empty. If either is blank, neither value changes.
            if (textMax != string.Empty && textMin != string.Empty)
            {
                var maxTimer = System.Convert.ToInt32(textMax);
                var minTimer = System.Convert.ToInt32(textMin);

                // Max is capped by maxBombTimer first, and then min is capped by that max. Example
                // with the cap at 100: max 150 and min 120 become 100 and 100; max 10 and min 12
                // become 10 and 10.
                maxTimer = Mathf.Min(maxBombTimer, maxTimer);
                minTimer = Mathf.Min(maxTimer, minTimer);

                _controls._stage.Data.maxBombTimer = maxTimer;
                _controls._stage.Data.minBombTimer = minTimer;
                
                _inputMaxBombTimer.value = maxTimer.ToString();
                _inputMinBombTimer.value = minTimer.ToString();
            }
        }

        private void OnSubmitBombRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBombRatio");
            var text = _inputBombRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bombRatio = System.Convert.ToInt32(text);
                _inputBombRatio.value = _controls._stage.Data.bombRatio.ToString();
            }
        }

        private void OnSubmitWindmillRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitWindmillRatio");
            var text = _inputWindmillRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.windmillRatio = System.Convert.ToInt32(text);
                _inputWindmillRatio.value = _controls._stage.Data.windmillRatio.ToString();
            }
        }

        private void OnSubmitMisteryRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitMisteryRatio");
            var text = _inputMisteryRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.misteryRatio = System.Convert.ToInt32(text);
                _inputMisteryRatio.value = _controls._stage.Data.misteryRatio.ToString();
            }
        }

        private void OnSubmitChameleonRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitChameleonRatio");
            var text = _inputChameleonRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.chameleonRatio = System.Convert.ToInt32(text);
                _inputChameleonRatio.value = _controls._stage.Data.chameleonRatio.ToString();
            }
        }

        private void OnSubmitCupCakeRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitCupCakeRatio");
            var text = _inputCupCakeRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.cupCakeRatio = System.Convert.ToInt32(text);
                _inputCupCakeRatio.value = _controls._stage.Data.cupCakeRatio.ToString();
            }
        }

        private void OnSubmitCupCakeTurn()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitCupCakeTurn");
            var text = _inputCupCakeTurn.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.cupCakeTurn = System.Convert.ToInt32(text);
                _inputCupCakeTurn.value = _controls._stage.Data.cupCakeTurn.ToString();
            }
        }

        private void OnSubmitBombTurnJewelRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBombTurnJewelRatio");
            var text = _inputBombTurnJewelRatio.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bombTurnJewelRatio = System.Convert.ToInt32(text);
                _inputBombTurnJewelRatio.value = _controls._stage.Data.bombTurnJewelRatio.ToString();

                // A positive ratio turns on the Ratio toggle of the bomb-turn-jewel group. Zero or
                // a negative value leaves the toggles as they are.
                if (_controls._stage.Data.bombTurnJewelRatio > 0)
                {
                    SelectBombTurnJewelToggle(BombTurnJewelCategory.Ratio);
                }
            }
        }

        private void OnSubmitBombTurnJewelTurn()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBombTurnJewelTurn");
            var text = _inputBombTurnJewelTurn.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bombTurnJewelTurn = System.Convert.ToInt32(text);
                _inputBombTurnJewelTurn.value = _controls._stage.Data.bombTurnJewelTurn.ToString();

                // A positive turn count turns on the Turn toggle.
                if (_controls._stage.Data.bombTurnJewelTurn > 0)
                {
                    SelectBombTurnJewelToggle(BombTurnJewelCategory.Turn);
                }
            }
        }

        private void OnSubmitBombTurnJewelLimit()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBombTurnJewelLimit");
            var text = _inputBombTurnJewelLimit.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bombTurnJewelLimit = System.Convert.ToInt32(text);
                _inputBombTurnJewelLimit.value = _controls._stage.Data.bombTurnJewelLimit.ToString();

                // Any limit of 0 or more turns on the Turn toggle. The InitOptions default of -1
                // leaves the toggles alone.
                if (_controls._stage.Data.bombTurnJewelLimit > -1)
                {
                    SelectBombTurnJewelToggle(BombTurnJewelCategory.Turn);
                }
            }
        }

        private void OnSubmitBombTurnJewelMax()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBombTurnJewelMax");
            var text = _inputBombTurnJewelMax.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bombTurnJewelMax = System.Convert.ToInt32(text);
                _inputBombTurnJewelMax.value = _controls._stage.Data.bombTurnJewelMax.ToString();
            }
        }

        private void OnSubmitBujangTurn()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitBujangTurn");
            var text = _inputBujangTurn.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.bujangTurn = System.Convert.ToInt32(text);
                _inputBujangTurn.value = _controls._stage.Data.bujangTurn.ToString();
            }
        }

        private void OnSubmitTutorialIndex()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmittutorialIndex");
            var text = _inputTutorialIndex.value;
            if (text != string.Empty)
            {
                _controls._stage.Data.tutorialIndex = System.Convert.ToInt32(text);
                _inputTutorialIndex.value = _controls._stage.Data.tutorialIndex.ToString();
            }
        }

        private void OnSubmitBonusRate()
        {
        }

        private void OnSubmitConveyorRatio()
        {
            Logger.Log.Invoke("MapToolInfo : OnSubmitConveyorRatio");
            // There is no empty check here. All three fields are parsed on any one submit, so each
            // must hold an integer. Only values that differ from stage data are stored and echoed
            // back.
            var bombRatio = System.Convert.ToInt32(_inputCBRatio.value);
            var windmillRatio = System.Convert.ToInt32(_inputCWRatio.value);
            var chameleonRatio = System.Convert.ToInt32(_inputCCRatio.value);

            if (bombRatio != _controls._stage.Data.conveyorBombRatio)
            {
                _controls._stage.Data.conveyorBombRatio = bombRatio;
                _inputCBRatio.value = _controls._stage.Data.conveyorBombRatio.ToString();
            }

            if (windmillRatio != _controls._stage.Data.conveyorWindmillRatio)
            {
                _controls._stage.Data.conveyorWindmillRatio = windmillRatio;
                _inputCWRatio.value = _controls._stage.Data.conveyorWindmillRatio.ToString();
            }

            if (chameleonRatio != _controls._stage.Data.conveyorChamleonRatio)
            {
                _controls._stage.Data.conveyorChamleonRatio = chameleonRatio;
                _inputCCRatio.value = _controls._stage.Data.conveyorChamleonRatio.ToString();
            }
        }

        private void SelectChameleonToggle(bool canChangeToAllCategories)
        {
            // Matched as a suffix within toggle group 3. For example, true picks the first group-3
            // toggle whose name ends in "All". Setting a grouped NGUI toggle on turns the others
            // in its group off.
            var name = canChangeToAllCategories ? "All" : "Two";

            foreach (var toggle in UIToggle.list)
            {
                if(toggle.group == 3 &&
                   toggle.gameObject.name.EndsWith(name))
                {
                    toggle.value = true;
                    break;
                }
            }
        }

        private void SelectCupCakeToggle(CupCakeCategory category)
        {
            // The category's enum name is matched as a suffix within group 2, and the first
            // matching toggle is turned on.
            var name = System.Enum.GetName(typeof(CupCakeCategory), category);

            if (name == string.Empty)
            {
                Logger.LogError.Invoke("Category is wrong. : " + category);
                return;
            }

            foreach (var toggle in UIToggle.list)
            {
                if (toggle.group == 2 &&
                    toggle.gameObject.name.EndsWith(name))
                {
                    toggle.value = true;
                    break;
                }
            }
        }

        private void SelectBombTurnJewelToggle(BombTurnJewelCategory category)
        {
            // The same lookup for group 6, matched on the BombTurnJewelCategory name, for example
            // Ratio or Turn.
            var name = System.Enum.GetName(typeof(BombTurnJewelCategory), category);

            if(name == string.Empty)
            {
                Logger.LogError.Invoke("Category is wrong. : " + category);
                return;
            }

            foreach (var toggle in UIToggle.list)
            {
                if(toggle.group == 6 &&
                   toggle.gameObject.name.EndsWith(name))
                {
                    toggle.value = true;
                    break;
                }
            }  
        }

        public void OnChangeCupCakeCategory(string toggleName, bool value)
        {
            // Deselect events are ignored. In a radio group the newly selected toggle sends true,
            // so only that toggle writes the category.
            if (!value)
            {
                return;
            }

            if (toggleName == string.Empty)
            {
                Logger.Log.Invoke("OnChangeCupCakeCategory : toggleName is none");
                return;
            }

            // The toggle name must parse as a CupCakeCategory, and None is rejected, so that
            // selection cannot clear the category.
            var category = (CupCakeCategory)EnumHelper.Parse(typeof(CupCakeCategory), toggleName);
            if (category == CupCakeCategory.None)
            {
                Logger.LogError.Invoke("OnChangeCupCakeCategory : Selected toggle name is wrong.");
                return;
            }

            Logger.Log.Invoke("OnChangeCupCakeCategory : " + category);
            _controls._stage.Data.cupCakeCategory = category;
        }

        public void OnChangeBobmTurnCategory(string toggleName, bool value)
        {
            if (!value)
            {
                return;
            }

            if (toggleName == string.Empty)
            {
                Logger.Log.Invoke("OnChangeBobmTurnCategory : toggleName is none");
                return;
            }

            // The same rule applies to bomb turn jewel toggles: the name must parse to a category
            // other than None.
            var category = (BombTurnJewelCategory)EnumHelper.Parse(typeof(BombTurnJewelCategory), toggleName);
            if (category == BombTurnJewelCategory.None)
            {
                Logger.LogError.Invoke("OnChangeBobmTurnCategory : Selected toggle name is wrong.");
                return;
            }

            Logger.Log.Invoke("OnChangeBobmTurnCategory : " + category);
            _controls._stage.Data.bombTurnJewelCategory = category;
        }

        public void OnChangeChameleonColorType(string toggleName, bool value)
        {
            if (!value)
            {
                return;
            }

            if (toggleName == string.Empty)
            {
                Logger.Log.Invoke("OnChangeChameleonType : name is none");
                return;
            }

            Logger.Log.Invoke("OnChangeChameleonColorType : " + toggleName);

            // A name ending in neither "All" nor "Two" leaves the setting unchanged.
            if (toggleName.EndsWith("All"))
            {
                _controls._stage.Data.canChangeToAllCategories = true;
            }
            else if (toggleName.EndsWith("Two"))
            {
                _controls._stage.Data.canChangeToAllCategories = false;
            }
        }
    }
}
