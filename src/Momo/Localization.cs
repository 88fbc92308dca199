/*
 * Holds one lazily created localization state: the supported languages, the big and small font
 * paths, and the dynamic-font flags, all read from a JSON resource, plus the selected language and
 * its string table. Creation first reads the settings and then picks the language from
 * PlayerPrefs, because both the language choice and the saving step check the supported set. The
 * static methods route through Instance. Changing the language reloads strings, saves the choice
 * and calls the registered observers. The font helpers pick between a Unity Font and a bitmap
 * UIFont from the per-language dynamic flag and hand the result to caller-supplied setters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorroRa.UI;
using UnityEngine;

namespace Momo
{
    /// <summary>
    /// 로컬라이제이션 시스템 싱글턴 클래스
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Built on first access to Instance and replaced by Reset; Log is the only member that
        /// reads it without creating it.
        /// </summary>
        private static Localization s_instance = null;

        /// <summary>
        /// PlayerPrefs key under which the language is stored as its SystemLanguage enum name, for
        /// example "Korean".
        /// </summary>
        public static readonly string PreferenceKey = "Momo_Language";
        /// <summary>
        /// Resources path of the settings JSON, read once per created instance.
        /// </summary>
        public static readonly string SettingJsonPath = "Localization/Localization";

        private SystemLanguage _selectedLanguage = SystemLanguage.English;
        /// <summary>
        /// Filled only from the JSON "languages" list. If it stays empty, every language falls back
        /// to English and nothing is saved to PlayerPrefs.
        /// </summary>
        private HashSet<SystemLanguage> _supportedLanguageSet = new HashSet<SystemLanguage>();
        private StringTable _stringTable = new StringTable();
        /// <summary>
        /// Per-language resource paths for big text; only languages already in the supported set
        /// get an entry.
        /// </summary>
        private Dictionary<SystemLanguage, string> _bigFontPathTable = new Dictionary<SystemLanguage, string>();
        private Dictionary<SystemLanguage, string> _smallFontPathTable = new Dictionary<SystemLanguage, string>();
        /// <summary>
        /// True selects a Unity Font; false or a missing entry selects a bitmap UIFont.
        /// </summary>
        private Dictionary<SystemLanguage, bool> _dynamicFlagTable = new Dictionary<SystemLanguage, bool>();
        /// <summary>
        /// Callbacks run after a successful ChangeLanguage; Reset clears them on the old instance,
        /// so they are not carried over.
        /// </summary>
        private List<Action> _actionListOnChangeLanguage = new List<Action>();

        public SystemLanguage SelectedLanguage
        {
            get { return _selectedLanguage; }
            private set 
            { 
                _selectedLanguage = value;
                // Every assignment reloads the string table for the new language. Callers unload
                // the previous table first where one may already be loaded.
                _stringTable.LoadStringTable("Localization/Localization", _selectedLanguage.ToString());
            }
        }

        private Localization()
        {
        }

        /// <summary>
        /// The settings must be loaded before the preference, since SupportLanguageOnSystem and
        /// SaveToUnityPreference consult the supported set.
        /// </summary>
        private static Localization Create()
        {
            var newLocalization = new Localization();
            newLocalization.LoadLocalizingSettingInfo();
            newLocalization.LoadFromUnityPreference();

            return newLocalization;
        }

        private static Localization Instance
        {
            get 
            {
                if (s_instance == null)
                {
                    s_instance = Create();
                }
                return s_instance; 
            }
        }

        /// <summary>
        /// Looks up the key in the currently loaded language's table; the first call also builds
        /// the instance.
        /// </summary>
        public static string Get(string key)
        {
            return Instance._stringTable.Get(key, false);
        }

        /// <summary>
        /// Uses the localized text as a composite format pattern. For example, if Get returns
        /// "Score: {0}" and args is {10}, the result is "Score: 10".
        /// </summary>
        public static string Format(string key, params object[] args)
        {
            return string.Format(Get(key), args);
        }

        public static bool HasKey(string key)
        {
            return Instance._stringTable.IsExist(key, false);
        }

        /// <summary>
        /// 선택된 로컬라이제이션에 의해 적절한 폰트 적용
        /// </summary>
        public static void ApplyLocalizedFont<T>(Action<Font> onDynamicFontApplied, Action<UIFont> onBitmapFontApplied, 
                                                 eLocalizedTextSizeType sizeType)
        {
            // Only Big chooses the big path table; any other size value uses the small table.
            var bBigSize = false;
            if (sizeType == eLocalizedTextSizeType.Big)
            {
                bBigSize = true;
            }
            
            // A language with no dynamic flag makes this false, so it takes the bitmap branch.
            if (Instance.UseDynamicFont)
            {
                Font fontToApply = null; 
                if (bBigSize)
                {
                    fontToApply = Instance.GetBigUnityFont();
                }
                else
                {
                    fontToApply = Instance.GetSmallUnityFont();
                }

                // With no font found, or no callback, nothing is called and the target keeps the
                // font it already had.
                if (fontToApply != null && onDynamicFontApplied != null)
                {
                    onDynamicFontApplied(fontToApply);
                }
            }
            else
            {
                UIFont fontToApply = null; 
                if (bBigSize)
                {
                    fontToApply = Instance.GetBigNguiFont();
                }
                else
                {
                    fontToApply = Instance.GetSmallNguiFont();
                }

                if (fontToApply != null && onBitmapFontApplied != null)
                {
                    onBitmapFontApplied(fontToApply);
                }
            }
        }

        /// <summary>
        /// UIEmojiLabel에 폰트 설정
        /// </summary>
        public static void ApplyLocalizedFont(UIEmojiLabel target, eLocalizedTextSizeType sizeType)
        {
            // Passes setters that write to the label's font properties, so the label gets only the
            // font kind that matches the current language's flag.
            Localization.ApplyLocalizedFont<UIEmojiLabel>(
                                            (Font dynamicFont) =>
                                            {
                                                target.TrueTypeFont = dynamicFont;
                                            },
                                            (UIFont bitmapFont) =>
                                            {
                                                target.BitmapFont = bitmapFont;
                                            },
                                            sizeType);
        }

        /// <summary>
        /// UILabel에 폰트 설정
        /// </summary>
        public static void ApplyLocalizedFont(UILabel target, eLocalizedTextSizeType sizeType)
        {
            Localization.ApplyLocalizedFont<UILabel>(
                                          (Font dynamicFont) =>
                                          {
                                              target.trueTypeFont = dynamicFont;
                                          },
                                          (UIFont bitmapFont) =>
                                          {
                                              target.bitmapFont = bitmapFont;
                                          },
                                          sizeType);
        }

        /// <summary>
        /// tk2dTextMesh에 폰트 설정
        /// </summary>
        public static void ApplyCommonTk2dFont(tk2dTextMesh target)
        {
            // Applies no font; it only logs an error that names the target object.
            Logger.LogError("[Localization]tk2d text not supported - " + target.name);
        }

        public static SystemLanguage GetSelectedLanguage()
        {
            return Instance.SelectedLanguage;
        }

        /// <summary>
        /// The returned action removes this registration; calling it after Reset has no effect on
        /// the new instance's list.
        /// </summary>
        public static Action AddObserverToChangeLanguage(Action refreshAction)
        {
            return Instance._addObserverToChangeLanguage(refreshAction);
        }

        /// <summary>
        /// Returns false without changing anything when the language is not in the supported set.
        /// </summary>
        public static bool ChangeLanguage(SystemLanguage language)
        {
            return Instance._changeLanguage(language);
        }

        public static void Reset()
        {
            if (s_instance != null)
            {
                // Clears the old instance's tables and observers before it is dropped.
                s_instance.UnloadLocalizingInfoes();
                s_instance = null;
            }

            // The new instance rereads the settings JSON and PlayerPrefs, so the saved language is
            // restored.
            s_instance = Localization.Create();
        }

        public static void Log()
        {
            if (s_instance != null)
            {
                s_instance.LogLocalizingInfoes();
            }
        }

        /// <summary>
        /// Returns the instance's own set object, not a snapshot.
        /// </summary>
        public static IEnumerable<SystemLanguage> SupportedLanguages()
        {
            return Instance._supportedLanguageSet;
        }

        private bool UseDynamicFont
        {
            get
            {
                // Logs an error and falls back to bitmap fonts when the settings gave no "dynamic"
                // value for this language.
                if (!_dynamicFlagTable.ContainsKey(SelectedLanguage))
                {
                    var logString = string.Format("[Localization/{0}]Dynamic flag is null or empty", SelectedLanguage);
                    Logger.LogError(logString);
                    return false;
                }

                return _dynamicFlagTable[SelectedLanguage];
            }
        }
        
        private UIFont GetBigNguiFont()
        {
            return GetFont<UIFont>(_bigFontPathTable);
        }

        private UIFont GetSmallNguiFont()
        {
            return GetFont<UIFont>(_smallFontPathTable);
        }

        private Font GetBigUnityFont()
        {
            return GetFont<Font>(_bigFontPathTable);
        }

        private Font GetSmallUnityFont()
        {
            return GetFont<Font>(_smallFontPathTable);
        }

        /// <summary>
        /// Resolves the current language's path in the given table and loads it as T through
        /// Resources. A missing table entry returns null silently, while an empty path or a failed
        /// load logs an error and returns null.
        /// </summary>
        private T GetFont<T>(Dictionary<SystemLanguage, string> fontPathTable) where T : UnityEngine.Object
        {
            if (!fontPathTable.ContainsKey(SelectedLanguage))
            {
                return null;
            }

            var fontPath = fontPathTable[SelectedLanguage];
            // An empty or null path stops here before Resources.Load is called.
            if (fontPath.IsNullOrEmpty())
            {
                var logString = string.Format("[Localization/{0}]font path is null or empty", SelectedLanguage);
                Logger.LogError(logString);
                return null;
            }

            var font = Resources.Load<T>(fontPath);
            if (null == font)
            {
                var logString = string.Format("[Localization/{0}]not found ngui font - {1}", SelectedLanguage, fontPath);
                Logger.LogError(logString);
            }
            return font;
        }

        /// <summary>
        /// Adding the same action twice stores it twice; each returned remover takes out one
        /// occurrence, because List.Remove drops only the first match.
        /// </summary>
        private Action _addObserverToChangeLanguage(Action action)
        {
            _actionListOnChangeLanguage.Add(action);
            // The closure captures the list field itself, so removing works until the instance is
            // unloaded.
            var removeAction = new Action(() =>
            {
                _actionListOnChangeLanguage.Remove(action);
            });
            return removeAction;
        }

        private void UnloadLocalizingInfoes()
        {
            _smallFontPathTable.Clear();
            _bigFontPathTable.Clear();
            _stringTable.UnloadAll();
            _supportedLanguageSet.Clear();
            _actionListOnChangeLanguage.Clear();
            
            _supportedLanguageSet = null;
            _stringTable = null;
            _bigFontPathTable = null;
            _smallFontPathTable = null;
        }

        /// <summary>
        /// Writes one line that lists the supported languages, with the selected one highlighted in
        /// rich-text color, and then one line per language with the file part of each font path.
        /// </summary>
        private void LogLocalizingInfoes()
        {
            var stringBuilder = new StringBuilder(128);
            stringBuilder.Append("Supported Languages: ");
            foreach (var language in _supportedLanguageSet)
            {
                if (language == SelectedLanguage)
                {
                    stringBuilder.Append(string.Format("<color=cyan><b>[{0}]</b></color>, ", language));
                }
                else 
                {
                    stringBuilder.Append(string.Format("{0}, ", language));
                }
            }
            stringBuilder.AppendLine();
            foreach (var language in _supportedLanguageSet)
            {
                var biggerFontPath = string.Empty;
                if (_bigFontPathTable.ContainsKey(language))
                {
                    biggerFontPath = _bigFontPathTable[language];
                    // Keeps the text from the last slash on, including the slash:
                    // "Fonts/Big/Latin" becomes "/Latin". A path with no slash gives -1, which is
                    // clamped to 0, so the whole path is kept.
                    biggerFontPath = biggerFontPath.Substring(Math.Max(0, biggerFontPath.LastIndexOf('/')));
                }

                var smallFontPath = string.Empty;
                if (_smallFontPathTable.ContainsKey(language))
                {
                    smallFontPath = _smallFontPathTable[language];
                    smallFontPath = smallFontPath.Substring(Math.Max(0, smallFontPath.LastIndexOf('/')));
                }

                stringBuilder.Append(string.Format("<b>{0}</b> BIG[<i>{1}</i>], SMALL[<i>{2}</i>]", language, biggerFontPath, smallFontPath));
                stringBuilder.AppendLine();
            }
            Logger.Log(stringBuilder.ToString());
        }

        private void LoadFromUnityPreference()
        {
            // PlayerPrefs에 값이 없다면 게임에 구현되어 있는 디폴트 값으로 처리해야한다
            // 만일 PlayerPrefs에 값이 있다면 그 값을 읽어 들여서 시작하고  
            var newSystemLanguage = SystemLanguage.English;
            // An absent key returns the empty string, which selects the first-run branch.
            var savedLanguageString = UnityEngine.PlayerPrefs.GetString(PreferenceKey);
            if (savedLanguageString.IsNullOrEmpty())
            {
                // Always resolves to English, whether or not English is supported. It is saved
                // only if it is in the supported set.
                newSystemLanguage = SupportLanguageOnSystem(SystemLanguage.English);
                SaveToUnityPreference(newSystemLanguage);
            }
            else
            {
                // 기본값을 한번 바꿨으니 초기화하고 시작
                _stringTable.UnloadAll();

                // A stored name that is not a SystemLanguage member makes Enum.Parse throw. A
                // valid but now unsupported language falls back to English.
                var savedSystemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), savedLanguageString);
                newSystemLanguage = SupportLanguageOnSystem(savedSystemLanguage);
            }

            SelectedLanguage = newSystemLanguage;
        }

        private bool _changeLanguage(SystemLanguage newLanguage)
        {
            // The check comes before any unloading, so a rejected call leaves the current strings
            // loaded.
            if (!_supportedLanguageSet.Contains(newLanguage))
            {
                return false;
            }

            // Unloads the old language's strings before the setter loads the new table.
            _stringTable.UnloadAll();

            SelectedLanguage = newLanguage;
            // Saves before the observers run, so an observer that reads PlayerPrefs sees the new
            // value.
            SaveToUnityPreference(newLanguage);
            // The observers are copied once, so observers added during this loop are not invoked
            // until the next change.
            var changeLanguageActions = _actionListOnChangeLanguage.ToArray();
            var numOfChangeLanguageAction = changeLanguageActions.Length;
            // The array is a snapshot, so an observer may call its own remover during the loop
            // without disturbing iteration.
            if (numOfChangeLanguageAction > 0)
            {
                for (var i = 0; i < numOfChangeLanguageAction; ++i)
                {
                    changeLanguageActions[i].Invoke();
                }
            }

            return true;
        }

        /// <summary>
        /// 게임에서 지원하는 언어일 경우에만 PlayerPrefs에 저장합니다
        /// </summary>
        private void SaveToUnityPreference(SystemLanguage language)
        {
            // Keeps unsupported languages out of PlayerPrefs, so a later start never restores one.
            if (!_supportedLanguageSet.Contains(language))
            {
                return;
            }

            UnityEngine.PlayerPrefs.SetString(PreferenceKey, language.ToString());
        }

        /// <summary>
        /// 주어진 언어가 게임에서 지원하는지 체크하고 게임에서 지원하는 언어가 아니면 English로 취급
        /// </summary>
        /// <param name="systemLanguage">확인할 언어</param>
        private SystemLanguage SupportLanguageOnSystem(SystemLanguage systemLanguage)
        {
            // English is returned even when the set does not contain it, so it acts as the final
            // default.
            if (_supportedLanguageSet.Contains(systemLanguage))
            {
                return systemLanguage;
            }
            return SystemLanguage.English;
        }

        /// <summary>
        /// Expects an object with a "languages" string list and a "fonts" list of entries that
        /// carry "language" and optional "big", "small" and "dynamic" keys.
        /// </summary>
        private void LoadLocalizingSettingInfo()
        {
            // A missing resource leaves every table empty, and construction continues.
            var localizingJsonText = UnityEngine.Resources.Load<TextAsset>(SettingJsonPath);
            if (null == localizingJsonText)
            {
                Logger.LogError("[Localization]not found setting json - " + SettingJsonPath);
                return;
            }

            var localizingInfo = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(localizingJsonText.text);
            if (!localizingInfo.ContainsKey("languages"))
            {
                Logger.LogError("[Localization]Not found supported language list");
                return;
            }
            // Each name goes through GetSystemLanguage; a repeated language is logged and added
            // only once.
            var languageList = localizingInfo["languages"] as List<object>;
            for (var i = 0; i < languageList.Count; ++i)
            {
                var language = MomoExtension.GetSystemLanguage(languageList[i].ToString());
                // A repeated language is reported and skipped, so the set keeps its first
                // occurrence.
                if (_supportedLanguageSet.Contains(language))
                {
                    Logger.LogError("[Localization]already registered locale code - " + language);
                    continue;
                }
                _supportedLanguageSet.Add(language);
            }

            // Font entries for languages absent from the supported set are logged and ignored.
            var fontInformationList = localizingInfo["fonts"] as List<object>;
            for (var i = 0; i < fontInformationList.Count; ++i)
            {
                var fontDataDict = fontInformationList[i] as Dictionary<string, object>;
                if (!fontDataDict.ContainsKey("language"))
                {
                    Logger.LogError("[Localization]Not found language for mapping font - " + i);
                    continue;
                }
                var systemLanguage = MomoExtension.GetSystemLanguage(fontDataDict["language"].ToString());
                if (!_supportedLanguageSet.Contains(systemLanguage))
                {
                    Logger.LogError("[Localization]Not found in support language set - " + systemLanguage);
                    continue;
                }

                // A duplicate "big", "small" or "dynamic" value skips the rest of that entry, so
                // the keys after it in the same entry are not registered either.
                if (fontDataDict.ContainsKey("big"))
                {
                    if (_bigFontPathTable.ContainsKey(systemLanguage))
                    {
                        Logger.LogError("[Localization]Already registered locale code for big font - " + systemLanguage);
                        continue;
                    }
                    _bigFontPathTable.Add(systemLanguage, fontDataDict["big"].ToString());
                }
                if (fontDataDict.ContainsKey("small"))
                {
                    if (_smallFontPathTable.ContainsKey(systemLanguage))
                    {
                        Logger.LogError("[Localization]Already registered locale code for small font - " + systemLanguage);
                        continue;
                    }

                    _smallFontPathTable.Add(systemLanguage, fontDataDict["small"].ToString());
                }
                if (fontDataDict.ContainsKey("dynamic"))
                {
                    if (_dynamicFlagTable.ContainsKey(systemLanguage))
                    {
                        Logger.LogError("[Localization]Already registered locale code for dynamic flag - " + systemLanguage);
                        continue;
                    }

                    // The value must be a JSON boolean, since it is unboxed directly to bool.
                    _dynamicFlagTable.Add(systemLanguage, (bool)fontDataDict["dynamic"]);
                }
            }
        }
    }
}
