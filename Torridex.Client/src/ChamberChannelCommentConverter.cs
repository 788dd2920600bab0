using System;
using System.Windows.Data;
using System.Globalization;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Declared string to string: the comment, or null when there is none.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class ChamberChannelCommentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 没有说明的频道不显示提示
            return string.IsNullOrEmpty((string)value) ? null : value;
        }

        /// <summary>
        /// Returns null, so a two-way binding writes null back to its source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
