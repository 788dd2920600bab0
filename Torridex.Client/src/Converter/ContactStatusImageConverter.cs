/*
 * Picks one of the status images held by ContactStatusSelector for a contact's status, so a
 * binding can show a status icon. The bound value is first normalized through
 * ContactStatusConverter.Instance, and the result is cast to int and then to ContactStatus before
 * the switch chooses the image. Conversion works in one direction only.
 */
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
            // 状态图标与状态选择（ContactStatusSelector）的相同；离线与隐身同图
            switch ((ContactStatus)(int)ContactStatusConverter.Instance.Convert(value, typeof(int), parameter, culture)) {
                // Online and OnlineMobile each have an image of their own.
                case ContactStatus.Online:
                    return ContactStatusSelector.OnlineImage;
                case ContactStatus.OnlineMobile:
                    return ContactStatusSelector.OnlineMobileImage;
                // Busy and AwayFromKeyboard fall through to share the busy image.
                case ContactStatus.Busy:
                case ContactStatus.AwayFromKeyboard:
                    return ContactStatusSelector.OnlineBusyImage;
                // Any status not listed above, including a number that matches no named member,
                // ends up here.
                default:
                    return ContactStatusSelector.OnlineHideImage;
            }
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
            // Images are never mapped back to a status.
            return null;
        }
    }
}
