/*
 * Turns a contact status value into the integer that bindings use, collapsing friendship states so
 * that only Published counts as Online.
 */
using System;
using System.Windows.Data;
using Torridex.Service.Data;

namespace Torridex.Client.Converter
{
    /// <summary>
    /// 联系人状态 -> 状态号（ContactStatus）。好友关系的状态（ContactStatusEnum）中 Published 为在线，其余为离线。
    /// </summary>
    [ValueConversion(typeof(ContactStatus), typeof(int))]
    public class ContactStatusConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance lets XAML bind through x:Static without declaring a resource.
        /// </summary>
        public static ContactStatusConverter Instance = new ContactStatusConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This check runs before ToInt32 so friendship states are remapped rather than passed
            // through as their own numbers.
            if (value is ContactStatusEnum)
                return (int)((ContactStatusEnum)value == ContactStatusEnum.Published ? ContactStatus.Online : ContactStatus.Offline);
            // A ContactStatus or an int passes straight through; null becomes 0.
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, or unboxing throws.
            return (ContactStatus)(int)value;
        }
    }
}
