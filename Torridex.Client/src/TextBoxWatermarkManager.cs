/*
 * Adds a Watermark attached property for TextBox. Setting it hooks the box's text and focus
 * events, and each event either paints the background with a gray text brush or restores it. On
 * anything other than a TextBox, setting the property has no effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 文本框的水印：文本框为空且没有焦点时显示的提示文字。
    /// </summary>
    public static class TextBoxWatermarkManager
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxWatermarkManager), new PropertyMetadata(null, OnWatermarkChanged));

        public static string GetWatermark(DependencyObject d)
        {
            return (string)d.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject d, string value)
        {
            d.SetValue(WatermarkProperty, value);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = d as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Handlers are removed before they are added, so setting the watermark again never
            // subscribes Update twice.
            textBox.TextChanged -= Update;
            textBox.GotFocus -= Update;
            textBox.LostFocus -= Update;
            textBox.TextChanged += Update;
            textBox.GotFocus += Update;
            textBox.LostFocus += Update;
            // Applies the new value at once rather than waiting for the next text or focus event.
            // Setting the property to null or empty therefore clears the watermark immediately.
            Update(textBox, null);
        }

        private static void Update(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            string watermark = GetWatermark(textBox);
            // The watermark appears only when all three hold: no text, no focus, and a non-empty
            // watermark. Typing one character or focusing the box removes it.
            if (string.IsNullOrEmpty(textBox.Text) && !textBox.IsFocused && !string.IsNullOrEmpty(watermark))
            {
                textBox.Background = new VisualBrush(new TextBlock() { Text = watermark, Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) })
                {
                    AlignmentX = AlignmentX.Left,
                    Stretch = Stretch.None
                };
            }
            else
            {
                // ClearValue drops the local brush, so the background returns to whatever the
                // style or default gives.
                textBox.ClearValue(Control.BackgroundProperty);
            }
        }
    }
}
