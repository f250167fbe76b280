/*
 * Converts tree-view item data for WPF bindings: a nesting level becomes a left margin and an
 * expandability flag becomes a visibility. Conversion runs one way only, and each ConvertBack
 * throws NotSupportedException, so bindings that use these converters must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Viewer
{
    public sealed class LevelToIndentConverter : IValueConverter
    {
        /// <summary>
        /// Each level adds 19 units of left margin: level 2 gives Thickness(38,0,0,0). The value
        /// must be a boxed int, or the unboxing cast throws.
        /// </summary>
        const double IndentSize = 19.0;

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            return new Thickness((int)o * IndentSize,0,0,0);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class CanExpandConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Hidden, unlike Collapsed, keeps the expander's space, so items that cannot expand
            // stay aligned with those that can.
            if((bool)o)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class TreeViewImageConverter : IValueConverter
    {
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            System.Globalization.CultureInfo culture)
        {
            object bmp = new object();
            return bmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
