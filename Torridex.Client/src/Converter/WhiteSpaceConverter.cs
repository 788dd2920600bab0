/*
 * One-way binding converter that passes the value's text through
 * SensitiveWord.BracketWhitespaceToTegs; ConvertBack returns its input unchanged.
 */
using System;
using System.Windows.Data;
using Torridex.Service.Data;
using Torridex.Zdh.Common;

namespace Torridex.Client.Converter
{
    [ValueConversion(typeof(string), typeof(string))]
    public class WhiteSpaceConverter : IValueConverter
    {
        /// <summary>
        /// Calls ToString on the value, so the binding must not supply null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return SensitiveWord.BracketWhitespaceToTegs(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 不需要
            return value;
        }
    }
}
