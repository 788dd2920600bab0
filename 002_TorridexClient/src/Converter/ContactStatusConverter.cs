using System;
using System.Windows.Data;
using Torridex.Service.Data;

namespace Torridex.Client.Converter
{
    /// <summary>
    /// The attribute only declares the intended ContactStatus to int mapping for designers and
    /// tooling; WPF does not enforce it at runtime.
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
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
