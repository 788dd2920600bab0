/*
 * Marked as converting a file transfer state to a Visibility for bindings, but both Convert and
 * ConvertBack return null whatever value, target type, parameter or culture they receive.
 */
namespace Torridex.Client.Converter {
	using System;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// 文件传送条目：操作模式改变引起的可见性转换器
	/// </summary>
	[ValueConversion(typeof(FileTransferState), typeof(Visibility))]
	public class FileTransferOperateConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return null;
		}
	}
}
