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
            // 没有用户目录时不记；已记下的颜色不再重复
            if (userPath == null)
                return;
            Directory.CreateDirectory(userPath);
            var file = Path.Combine(userPath, "Colors.txt");
            if (File.Exists(file) && Array.IndexOf(File.ReadAllLines(file), color) >= 0)
                return;
            File.AppendAllText(file, color + Environment.NewLine);
        }
    }
}
