/*
 * Multiplies a slider position by a length inside a WPF multi-binding and returns the product as a
 * double; ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Viewer
{
    [ValueConversion(typeof(Object), typeof(Double))]
    public class SliderTranslater : IMultiValueConverter
    {
        public Object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {

            // values[0] must already be a boxed double, or the cast throws, while values[1] only
            // needs to be convertible to double; for example, 0.25 and 400 give 100.
            double position = (double)values[0];
            double length = System.Convert.ToDouble(values[1]);

            double calcLength = position * length;

            return calcLength;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            // we don't need this one but it has to be there.
            return null;
        }
    }
}
