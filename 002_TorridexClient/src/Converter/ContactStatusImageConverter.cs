namespace Torridex.Client.Converter {
    using System;
    using System.Windows;
    using System.Windows.Data;
    using Torridex.Service.Data;

    /// <summary>
    /// 联系人状态图像转换器
    /// </summary>
    [ValueConversion(typeof(ContactStatus), typeof(string))]
    public class ContactStatusImageConverter : IValueConverter {

        /// <summary>
        /// 正向转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The ValueConversion attribute is only metadata for tools; it does not limit what
            // value reaches this method. A null result sets the target to null.
            return null;
        }

        /// <summary>
        /// 反向转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // ConvertBack gives null, so a TwoWay binding writes null into the source status.
            return null;
        }
    }
}
