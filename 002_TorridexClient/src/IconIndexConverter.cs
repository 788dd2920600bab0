#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Torridex.Client
{
    /// <summary>
    /// Both directions return null, so a binding that uses this converter never receives a value.
    /// </summary>
    [ValueConversion(typeof(string), typeof(int))]
        public class IconIndexConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                return null;
            }

            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                return null;
            }
        }
}
