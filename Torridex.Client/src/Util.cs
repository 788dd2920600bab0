/*
 * Returns true only for non-empty text made entirely of ASCII digits 0–9. Null, "" and "12a" all
 * give false.
 */
using System.Linq;

namespace Torridex.Client
{
    /// <summary>
    /// 通用的小工具。
    /// </summary>
    public static partial class Util
    {
        /// <summary>
        /// 是否全部为数字（帐号）。
        /// </summary>
        public static bool IsMyNumber(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c >= '0' && c <= '9');
        }
    }
}
