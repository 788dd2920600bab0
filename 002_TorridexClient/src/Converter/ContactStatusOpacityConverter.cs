namespace Torridex.Client.Converter {
	using System;
	using System.Windows.Data;
	using Torridex.Service.Data;

	/// <summary>
	/// Declared to convert ContactStatus to double; both directions return null for every input.
	/// </summary>
	[ValueConversion(typeof(ContactStatus), typeof(double))]
	public class ContactStatusOpacityConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}
