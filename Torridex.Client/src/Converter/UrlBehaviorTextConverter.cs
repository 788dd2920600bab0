/*
 * Builds a pass/fail label for a WPF multi-binding. values[0] is the text to test, values[1] the
 * display name, and values[2] a regex pattern or the keyword "匹配". The result is "通过：" or "未通过："
 * followed by the name, or by "保存链接" when the name is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Torridex.Service;
using System.Windows;
using System.Text.RegularExpressions;

namespace Torridex.Client.Converter
{
    public class UrlBehaviorTextConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // Checks whether all inputs are available.
            foreach (var value in values)
            {
                // An unset value is not null and would fail the string casts below, so any missing
                // input yields null.
                if (null == value || value == DependencyProperty.UnsetValue)
                    return null;
            }

            LogFile.WriteLine("获取的名称和状态为 name=" + values[1] + "; state=" + values[2]);


            //匹配对应名称的正则表达式
            if ("匹配" == values[2] as string)
            {
                values[2] = @"^(http:\/\/www|https:\/\/www|ftp:\/\/|^www)\.[\S]*\.([a-zA-Z]{2,3}|jobs|museum)[\S]*$";
            }

            // An empty pattern falls back to "h", which matches any text containing the letter h.
            Regex reg = new Regex((values[2] == null || (string)values[2] == "") ? @"h" : (string)values[2]);
            Match m = reg.Match((string)values[0]);

            if (m.Success)
                return "通过：" + (values[1] == null || (string)values[1] == "" ? "保存链接" : (string)values[1]);
            else
                return "未通过：" + (values[1] == null || (string)values[1] == "" ? "保存链接" : (string)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
    object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
