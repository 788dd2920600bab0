/*
 * Converts a gender number to display text from StringResources and back. Unknown numbers show the
 * no-sex text, and unknown text maps to 0.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client.Converter {
    /// <summary>
    /// 男女 <-> 性别ID
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class SexConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Convert.ToInt32 accepts any convertible value, such as an enum or a numeric string;
            // null gives 0.
            switch(System.Convert.ToInt32(value)) {
                case (int)Contact.GenderEnum.Male:
                    return StringResources.Instance.Boy;
                case (int)Contact.GenderEnum.Female:
                    return StringResources.Instance.Girl;
                // Any number other than Male or Female gives the no-sex text.
                default:
                    return StringResources.Instance.NoSex;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string sexString = (string)value;
            // A null value throws here at Equals.
            if(sexString.Equals(StringResources.Instance.Boy))
                return (int)Contact.GenderEnum.Male;
            if(sexString.Equals(StringResources.Instance.Girl))
                return (int)Contact.GenderEnum.Female;

            // Any other text, the no-sex text included, maps to 0.
            return 0; //无
        }
    }
}
