/*
 * Adds a random alphanumeric string helper to Torridex.Client.Util, and defines a separate
 * Torridex.Util.Util with a list-joining helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Torridex.Client
{
    public static partial class Util
    {
        /// <summary>
        /// 由字母和数字组成的随机字符串（缓存文件名）。
        /// </summary>
        public static string RandomStringGenerator(int length)
        {
            // Each of the length characters is drawn from the 62 letters and digits by the
            // cryptographic generator.
            return RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length);
        }
    }
}

namespace Torridex.Util
{
    public static class Util
    {
        /// <summary>
        /// 把各项以 ';' 连成一个字符串。
        /// </summary>
        public static string stringSplicingFromList(List<string> list)
        {
            // A null list gives an empty string; for example, ["a", "b"] gives "a;b".
            return list == null ? "" : string.Join(";", list);
        }
    }
}
