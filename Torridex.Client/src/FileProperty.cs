/*
 * Copies a pushed file into the portrait folder once and keeps that first local copy from then on.
 */
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 推送到本机的文件：按类别存放在程序的数据目录下。
    /// </summary>
    public class FileProperty
    {
        public static readonly FileProperty Instance = new FileProperty();

        /// <summary>
        /// 文件类别。
        /// </summary>
        public enum FilePushType
        {
            /// <summary>
            /// 联系人头像（AppPath.Portrait）。
            /// </summary>
            ContactGroup
        }

        /// <summary>
        /// 本机还没有这个文件时，从来源路径复制一份到类别目录。
        /// </summary>
        public void CheckFileAntiTouch(FilePushType type, string sourcePath)
        {
            string actualPath = GetActualPath(type, sourcePath);
            // Nothing is copied when the source is missing or a local file with that name already
            // exists, so an existing local copy is never overwritten.
            if (File.Exists(sourcePath) && !File.Exists(actualPath))
            {
                // Creates the portrait folder if needed; CreateDirectory does nothing when the
                // folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(actualPath));
                File.Copy(sourcePath, actualPath);
            }
        }

        /// <summary>
        /// 文件在本机类别目录下的路径。
        /// </summary>
        public string GetActualPath(FilePushType type, string sourcePath)
        {
            // Only the file name is kept and type is not used, so C:\a\x.png and D:\b\x.png map to
            // the same local file.
            return Path.Combine(AppPath.Portrait, Path.GetFileName(sourcePath));
        }
    }
}
