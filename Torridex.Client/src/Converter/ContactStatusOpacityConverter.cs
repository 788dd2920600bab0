/*
 * Maps a contact status to an opacity for one-way bindings; converting back yields null.
 */
namespace Torridex.Client.Converter {
	using System;
	using System.Windows.Data;
	using Torridex.Service.Data;

	/// <summary>
	/// 联系人状态 -> 不透明度：离线的半透明。
	/// </summary>
	[ValueConversion(typeof(ContactStatus), typeof(double))]
	public class ContactStatusOpacityConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// ContactStatusConverter first turns the value into an int, and only Offline gives
			// 0.5, so Hide stays opaque.
			return (int)ContactStatusConverter.Instance.Convert(value, typeof(int), parameter, culture) == (int)ContactStatus.Offline ? 0.5 : 1.0;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}
