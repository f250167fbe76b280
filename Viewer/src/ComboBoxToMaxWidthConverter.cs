using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace Viewer
{
    /// <summary>
    /// This class is used on the cam settings page to resize the comboboxes so all the comboboxes are the size of the longest text value
    /// </summary>
    public sealed class ComboBoxToMaxWidthConverter : IValueConverter
    {
        const int MinWidth = 25;

        /// <summary>
        /// Method for converting values
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Type being converted to</param>
        /// <param name="parameter">Parameter that is unused but necessary to implement IValueConverter</param>
        /// <param name="culture">Culture that is unused but necessary to implement IValueConverter</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is never narrower than MinWidth, or narrower than an explicit Width when
            // one is set.
            double maxWidth = MinWidth;
            // This is a direct cast, so a non-ComboBox value throws InvalidCastException; a null
            // passes the cast and returns MinWidth.
            ComboBox comboBox = (ComboBox)value;
            
            if (comboBox != null)
            {
                if( !Double.IsNaN(comboBox.Width) )
                {
                    // initiliaze maxWidth to currently set Width.
                    maxWidth = comboBox.Width;
                }
                foreach (Object item in comboBox.Items)
                {
                    // Items must be ComboBoxItem instances, or the cast throws; data-bound items
                    // of other types are not supported.
                    ComboBoxItem cItem = (ComboBoxItem)item;
                    if (cItem != null)
                    {
                        cItem.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                        if (cItem.DesiredSize.Width > maxWidth)
                        {
                            // MinWidth is added as padding only when an item is wider than the
                            // current maximum. For example, a 100 wide item on a 90 wide box gives
                            // 125.
                            maxWidth = cItem.DesiredSize.Width + MinWidth;
                        }
                    }
                }             
            }

            return maxWidth;
        }

        /// <summary>
        /// Method for converting back
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Type being converted to</param>
        /// <param name="parameter">Parameter that is unused but necessary to implement IValueConverter</param>
        /// <param name="culture">Culture that is unused but necessary to implement IValueConverter</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
