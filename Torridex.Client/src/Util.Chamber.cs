/*
 * Remainder helper. C# % keeps the sign of value, so a negative result is shifted up by divisor;
 * for example, mod(-7, 3) gives 2.
 */
namespace Torridex.Client
{
    public static partial class Util
    {
        /// <summary>
        /// 非负的余数：mod(-1, 6) 为 5。
        /// </summary>
        public static int mod(int value, int divisor)
        {
            int r = value % divisor;
            return r < 0 ? r + divisor : r;
        }
    }
}
