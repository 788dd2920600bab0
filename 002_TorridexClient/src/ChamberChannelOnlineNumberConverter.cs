using System;
using System.Windows.Data;
using System.Globalization;

namespace Torridex.Client
{
    /// <summary>
    /// Declared int to string; Convert returns null for every count.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class ChamberChannelOnlineNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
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
