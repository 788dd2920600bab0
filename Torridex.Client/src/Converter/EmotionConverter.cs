/*
 * A two-way WPF value converter that hands the bound value back unchanged in both directions,
 * ignoring the target type, parameter and culture.
 */
namespace Torridex.Client.Converter {

	using System;
	using System.Windows.Data;

	[ValueConversion(typeof(string), typeof(string))]
	public class EmotionConverter : IValueConverter {
		#region IValueConverter 成员

		public object Convert(object value,
			Type targetType, object parameter,
			System.Globalization.CultureInfo culture) {

			return value;
		}

		public object ConvertBack(object value,
			Type targetType, object parameter,
			System.Globalization.CultureInfo culture) {

			return value;
		}


		#endregion
	}
}
