/*
 * Keeps the date of the last chamber snapshot click in "Chamber.config" under the user folder, so
 * IsSameDayClick can tell whether a click already happened today. Load replaces the static
 * Instance from the file and Save writes it back. The file holds DateTime.ToBinary as invariant
 * decimal text encoded in big-endian UTF-16.
 */
namespace Torridex.Client
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    public class StressChamberSnapshotConfig
    {
        public static StressChamberSnapshotConfig Instance;

        /// <summary>
        /// 上次点击日期
        /// </summary>
        private DateTime _clickDate;

        /// <summary>
        /// 上次点击日期
        /// </summary>
        public DateTime ClickDate {
            get {
                return this._clickDate;
            }
            set {
                this._clickDate = value;
            }
        }

        private static string GetFilename() {
            return Path.Combine(AppPath.User, "Chamber.config");
        }

        /// <summary>
        /// 读入（登录时）：文件是 Save 写的大端 UTF-16 数字；没有文件时为没有点击过。
        /// </summary>
        public static void Load() {
            // Instance is replaced before the file check, so a missing file leaves ClickDate at
            // DateTime.MinValue and IsSameDayClick returns false.
            Instance = new StressChamberSnapshotConfig();
            if (File.Exists(GetFilename())) {
                Instance.ClickDate = DateTime.FromBinary(long.Parse(Encoding.BigEndianUnicode.GetString(File.ReadAllBytes(GetFilename())), CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static void Save() {
            // Before any Load there is nothing to write, and no file is created.
            if (Instance == null) {
                return;
            }
            var text = Instance.ClickDate.ToBinary().ToString(CultureInfo.InvariantCulture);
            // File.Create truncates an existing file, so the file always holds only the latest
            // value.
            using (var fs = File.Create(GetFilename())) {
                // 属性
                var properties = Encoding.BigEndianUnicode.GetBytes(text);
                
                // 写入
                fs.Write(properties, 0, properties.Length);
                fs.Flush();
            }
        }

        public static bool IsSameDayClick() {
            // Compares only the date part with today's local date; it is false when Load has not
            // run.
            return Instance != null && Instance.ClickDate.Date == DateTime.Today;
        }
    }
}
