/*
 * Declared as a WPF converter from ChamberUserRole to string, but both directions return null for
 * every input.
 */
using System;
using System.Windows.Data;
using Torridex.Service.Data;

namespace Torridex.Client.Converter
{
    [ValueConversion(typeof(ChamberUserRole), typeof(string))]
    public class ChamberUserRoleImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
