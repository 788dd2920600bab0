namespace Torridex.Client.Converter {
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// 字体字重转换器
    /// </summary>
    [ValueConversion(typeof(FontWeight), typeof(bool))]
    public class FontWeightConverter : IValueConverter {

        /// <summary>
        /// Shared instance so bindings can reference one converter, for example through x:Static;
        /// it is assigned when the type is first used.
        /// </summary>
        public static FontWeightConverter Instance = new FontWeightConverter();

        /// <summary>
        /// 正向转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The attribute declares FontWeight to bool, but it is not enforced; returning null
            // sets the bound target to null.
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
            // In a TwoWay binding, this null is written back into the source.
            return null;
        }
    }
}
