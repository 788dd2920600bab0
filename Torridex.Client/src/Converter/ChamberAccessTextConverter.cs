/*
 * Turns a channel access type number into display text for a one-way binding, reading the text
 * from StringResources.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Torridex.Service;

namespace Torridex.Client.Converter {
    /// <summary>
    /// 频道访问类型数值 <-> 字符串值
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class ChamberAccessTextConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // (int)value unboxes, so the value must be a boxed int; 0 maps to normal, 1 to
            // private.
            if((int)value == 0)
                return StringResources.Instance.ChannelAccessType_Normal;
            else if((int)value == 1)
                return StringResources.Instance.ChannelAccessType_Private;

            // Any other number gives null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Always returns null.
            return null;
        }
    }
}
