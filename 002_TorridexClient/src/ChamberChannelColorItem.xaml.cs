namespace Torridex.Client {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// ChamberChannelColorItem.xaml 的交互逻辑
    /// </summary>
    public partial class ChamberChannelColorItem : UserControl {
        /// <summary>
        /// The template is an empty grid, so this item shows nothing by itself.
        /// </summary>
        public ChamberChannelColorItem() {
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// 聊天室频道颜色转换器
    /// </summary>
    public class ChamberChannelColorConverter : IValueConverter {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null result makes the binding set the target property to null.
            return null;
        }

        /// <summary>
        /// 背景转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // With a TwoWay binding through this converter, null is written back into the source.
            return null;
        }
    }
}
