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
            // 频道的颜色序号到 AppData 颜色表中那一色的画刷；没有的为 null
            if (value == null || AppData.ChamberChannelColor == null || (int)value < 0 || (int)value >= AppData.ChamberChannelColor.Items.Length)
                return null;
            return new System.Windows.Media.BrushConverter().ConvertFromString(AppData.ChamberChannelColor.Items[(int)value].Color1);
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
