/*
 * A WPF value converter declared for int-to-string bindings, in which Convert and ConvertBack both
 * return null whatever the value, target type, parameter or culture.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Microsoft.Xna.Framework;

namespace Torridex.Client.Converter
{
    [ValueConversion(typeof(int), typeof(string))]
    public class ChamberImageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// This shared static instance lets bindings reuse one converter object instead of creating
        /// their own.
        /// </summary>
        static public ChamberImageConverter Instance = new ChamberImageConverter();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
