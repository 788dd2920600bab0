using System;
using System.Windows;
using System.Windows.Data;

namespace Torridex.Client.Converter {
    /// <summary>
    /// 频道会话用户状态图像
    /// </summary>
    public class ChamberUserStatusImageConverter : IMultiValueConverter {
        /// <summary>
        /// Always returns null, so a binding that uses it gets no image.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
