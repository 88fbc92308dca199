/// <summary>
/// LANG_UNKNOWN is zero, seven languages take 1 to 7, LANG_ALL is 255.
/// </summary>
public enum STAR_LanguageType
{
	LANG_UNKNOWN,
	LANG_KO,
	LANG_EN,
	LANG_FR,
	LANG_ES,
	LANG_PT,
	LANG_TH,
	LANG_ID,
	LANG_ALL = 255
}
