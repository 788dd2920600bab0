/*
 * Always returns Visible, whatever the value, parameter or culture, so a binding using it never
 * hides its target. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Torridex.Client.Converter
{
    public class UrlBehaviorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
