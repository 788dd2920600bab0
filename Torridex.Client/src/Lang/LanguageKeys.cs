/*
 * Holds string-resource keys as constants, each equal to its own name, so code refers to a key by
 * symbol and the compiler catches a misspelled one.
 */
namespace Torridex.Client.Lang
{
    /// <summary>
    /// 重新启动提示的语言串键。
    /// </summary>
    public static class Restart
    {
        public const string RESTART_SETTINGSAPPLY = "RESTART_SETTINGSAPPLY";
        public const string RESTART_SETTINGSAPPLY_CAPTION = "RESTART_SETTINGSAPPLY_CAPTION";
    }

    /// <summary>
    /// 设置面板的语言串键。
    /// </summary>
    public static class SettingsPanel
    {
        public const string SETTINGSPANEL_GRAPHICS_RENDERLEVEL = "SETTINGSPANEL_GRAPHICS_RENDERLEVEL";
    }
}
