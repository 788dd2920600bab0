/*
 * Maps a contact portrait path to the path the UI should load, by passing it to FileProperty under
 * the ContactGroup push type. The static helper does the work, so code outside a binding can use
 * it too.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Torridex.Client.Converter {
    /// <summary>
    /// 联系人头像地址 -> 联系人头像图片
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class PortraitConverter : IValueConverter {
        /// <summary>
        /// Runs CheckFileAntiTouch before GetActualPath on the same sourcePath.
        /// </summary>
        public static string PortraitActualPathHandle(string sourcePath) {
            FileProperty.Instance.CheckFileAntiTouch(FileProperty.FilePushType.ContactGroup, sourcePath);
            return FileProperty.Instance.GetActualPath(FileProperty.FilePushType.ContactGroup, sourcePath);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The cast throws on a non-string value; null passes through to the helper.
            return PortraitActualPathHandle((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Always returns null.
            return null;
        }
    }
}
