using System;
using System.Windows.Data;
using System.Globalization;

namespace Torridex.Client
{
    /// <summary>
    /// Declared int to string: the online count in brackets.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class ChamberChannelOnlineNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 在线人数，如 "(3)"
            return "(" + value + ")";
        }

        /// <summary>
        /// Also returns null, so only one-way binding gives meaningful results.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
