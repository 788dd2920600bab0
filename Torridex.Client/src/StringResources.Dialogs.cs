/*
 * Adds dialog and panel strings to StringResources, plus a width choice that depends on the
 * interface language.
 */
namespace Torridex.Service
{
    /// <summary>
    /// 对话框与面板的界面字符串。
    /// </summary>
    public partial class StringResources
    {
        public string NeedToInputPassword { get { return Find("NeedToInputPassword"); } }

        public string PasswordTooShort { get { return Find("PasswordTooShort"); } }

        /// <summary>
        /// 按界面语言取显示宽度：中文界面用 widthCN，其他语言用 width。
        /// </summary>
        public int ShowWidth(int width, int widthCN)
        {
            // Compares the Language entry with "zh-CN" exactly. An unset dictionary or a missing
            // key makes Find return null, so width is used. For example, ShowWidth(80, 60) gives
            // 60 only under zh-CN.
            return Find("Language") == "zh-CN" ? widthCN : width;
        }
    }
}
