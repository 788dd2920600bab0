/*
 * Converts a chamber icon stored as index text into a list index for WPF bindings, and back again.
 * Text that does not parse becomes -1, the index that means no selection.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Torridex.Client
{
    [ValueConversion(typeof(string), typeof(int))]
        public class IconIndexConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                // 图标（序号的文字）到图标列表的序号；没有的为 -1
                int index;
                // A null value gives -1; a non-string value fails the cast.
                return int.TryParse((string)value, out index) ? index : -1;
            }

            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                return value.ToString();
            }
        }
}
