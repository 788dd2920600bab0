/*
 * Loads the chat-room icon images once, on first access, and keeps them as byte arrays in a static
 * cache.
 */
using System;
using System.IO;
using System.Linq;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室图标：聊天室目录下 Icons 中的图片，按文件名排序；下标就是 ChamberView.Icon 中保存的编号。
    /// </summary>
    public static class Workspace
    {
        private static ToolIcon[] _toolIcons;

        public static ToolIcon[] ToolIcons
        {
            get
            {
                if (_toolIcons == null)
                {
                    // Falls back to a Chamber folder under the base directory when AppPath.Chamber
                    // is null. A missing Icons folder gives an empty array, which is cached as
                    // well.
                    string folder = Path.Combine(AppPath.Chamber ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Chamber"), "Icons");
                    // A case-insensitive ordinal sort, so a.png, B.png and c.png keep that order.
                    // Adding or removing files shifts the indexes of the icons after them.
                    _toolIcons = !Directory.Exists(folder) ? new ToolIcon[0] :
                        Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                            .Select(f => new ToolIcon { Data = File.ReadAllBytes(f) }).ToArray();
                }
                return _toolIcons;
            }
        }
    }

    /// <summary>
    /// 一个图标的图片数据。
    /// </summary>
    public class ToolIcon
    {
        public byte[] Data { get; set; }
    }
}
