using System;
using System.Windows;
using System.Windows.Data;

namespace Torridex.Client.Converter {

    /// <summary>
    /// 文件传输状态 -> 传输完毕时可见
    /// </summary>
    [ValueConversion(typeof(FileTransferState), typeof(Visibility))]
    public class FileTransferCompleteConverter : IValueConverter {

        /// <summary>
        /// The value must be a FileTransferState; only a completed send or receive is visible, every
        /// other state is collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            FileTransferState state = (FileTransferState)value;

            return state == FileTransferState.CompletedSend || state == FileTransferState.CompletedReceive ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
