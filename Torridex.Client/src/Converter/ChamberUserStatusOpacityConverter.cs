namespace Torridex.Client.Converter {
	using System;
	using System.Windows;
	using System.Windows.Data;
	using Torridex.Service.Data;

	/// <summary>
	/// Multi-value converter: the user's status (values[0]) to an opacity, faint when offline or hidden.
	/// </summary>
	public class ChamberUserStatusOpacityConverter : IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return values[0] is ContactStatus && ((ContactStatus)values[0] == ContactStatus.Offline || (ContactStatus)values[0] == ContactStatus.Hide) ? 0.5 : 1.0;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}
