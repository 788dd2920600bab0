namespace Torridex.Client.Converter {
	using System;
	using System.Windows;
	using System.Windows.Data;
	using Torridex.Service.Data;

	/// <summary>
	/// Multi-value converter; Convert and ConvertBack both return null for every input.
	/// </summary>
	public class ChamberUserStatusOpacityConverter : IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}
