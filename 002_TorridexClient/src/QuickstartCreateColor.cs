using System;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 用户自定义的消息颜色，逐行记在用户目录的 Colors.txt 中。
    /// </summary>
    public static class QuickstartCreateColor
    {
        public static void AppendColor(string userPath, string color)
        {
            Directory.CreateDirectory(userPath);
            File.AppendAllText(Path.Combine(userPath, "Colors.txt"), color + Environment.NewLine);
        }
    }
}
