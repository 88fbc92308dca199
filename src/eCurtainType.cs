/// <summary>
/// Nine curtain kinds numbered 0 to 8, ForCommon being the zero default.
/// </summary>
public enum eCurtainType
{
	ForCommon,
	ForEffect,
	ForEffectFadeIn,
	ForMagic,
	ForSwap,
	ForBombTrigger,
	ForRefresh,
	ForSponge,
	ForInGameItem
}
