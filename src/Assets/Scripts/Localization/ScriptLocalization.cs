/*
 * Exposes localized menu strings as static properties under I2.Loc; each read calls
 * LocalizationManager.GetTranslation with a fixed "Menu/..." term, so the text follows the current
 * language.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static class Menu
		{
			public static string CommunityEvent => LocalizationManager.GetTranslation("Menu/CommunityEvent");
			public static string Fight => LocalizationManager.GetTranslation("Menu/Fight");
			public static string NewWave => LocalizationManager.GetTranslation("Menu/NewWave");
			public static string Overtime => LocalizationManager.GetTranslation("Menu/Overtime");
			public static string TeamGreen => LocalizationManager.GetTranslation("Menu/TeamGreen");
			public static string TeamYellow => LocalizationManager.GetTranslation("Menu/TeamYellow");
		}
	}
}
