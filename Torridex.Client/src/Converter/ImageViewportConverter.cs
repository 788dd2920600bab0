/*
 * Value converter for WPF bindings that turns an ImageSource into a Rect at the origin with the
 * image's width and height, a rectangle covering the whole image.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Torridex.Client.Converter
{
    /// <summary>
    /// Converts an image source into a viewport rectangle covering the whole image.
    /// </summary>
    [ValueConversion(typeof(System.Windows.Media.ImageSource), typeof(System.Windows.Rect))]
    public class ImageViewportConverter : System.Windows.Data.IValueConverter
    {
        #region Methods

        /// <summary>
        /// Converts an image source to a rectangle of its width and height.
        /// </summary>
        /// <param name="value">The image source.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>A System.Windows.Rect starting at the origin.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // UnsetValue makes the binding fall back to the property's default value instead
                // of receiving a rectangle.
                return DependencyProperty.UnsetValue;
            }

            // A non-null value that is not an ImageSource throws InvalidCastException here. Width
            // and Height are in device-independent units, not pixels.
            ImageSource imageSource = (ImageSource)value;
            return new Rect(0, 0, imageSource.Width, imageSource.Height);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way: converting back always yields UnsetValue, so the source
            // is never written.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
