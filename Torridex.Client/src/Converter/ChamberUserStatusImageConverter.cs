/*
 * Turns the contact status in values[0] of a multi-binding into a status icon from the
 * application's Resources/Status folder, or returns null when no icon applies. The binding is
 * one-way, since ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Torridex.Client.Converter {
    /// <summary>
    /// 频道会话用户状态图像
    /// </summary>
    public class ChamberUserStatusImageConverter : IMultiValueConverter {
        /// <summary>
        /// The user's status (values[0]) to its image in Resources/Status; offline shows none.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string name;
            // A null or non-status value is treated as Offline, which falls through to the default
            // case and shows no image.
            switch (values[0] is Torridex.Service.Data.ContactStatus ? (Torridex.Service.Data.ContactStatus)values[0] : Torridex.Service.Data.ContactStatus.Offline) {
                case Torridex.Service.Data.ContactStatus.Online: name = "Online"; break;
                case Torridex.Service.Data.ContactStatus.OnlineMobile: name = "OnlineMobile"; break;
                case Torridex.Service.Data.ContactStatus.Hide: name = "OnlineHide"; break;
                case Torridex.Service.Data.ContactStatus.Busy:
                // Busy and AwayFromKeyboard share the OnlineBusy icon.
                case Torridex.Service.Data.ContactStatus.AwayFromKeyboard: name = "OnlineBusy"; break;
                default: return null;
            }
            // Example: Hide builds the path Resources/Status/OnlineHide.png inside the application
            // package.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Status/" + name + ".png"));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
