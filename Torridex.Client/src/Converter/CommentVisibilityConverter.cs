/*
 * Turns a bound value into a WPF Visibility: null, an empty string or the text "0" collapse the
 * element, and any other value shows it. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Torridex.Client.Converter
{
    public class CommentVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == null)
                return System.Windows.Visibility.Collapsed;

            // The test compares ToString() text, so the int 0 and the string "0" both collapse,
            // while "0.0" or " " stay visible.
            if (value.ToString() == "0" || value.ToString() == "")//评论
            {
                return System.Windows.Visibility.Collapsed;
            }
            return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
