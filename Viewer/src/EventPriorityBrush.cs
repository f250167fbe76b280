/*
 * Supplies two color converters for event lists. EventPriorityBkgdConverter gives rows alternating
 * backgrounds based on each item's position in its ListBox. EventPriorityBrushConverter maps each
 * EventPriority to a brush from application resources. Both are one-way: nothing converts a color
 * back to a value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using EVT;

namespace Viewer
{
    // Converter that returns an alternate color for the event priority box. Used when events are displayed in a list.
    public sealed class EventPriorityBkgdConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be the ListBoxItem container itself, not the data item, because
            // the row position is read from the container.
            ListBoxItem cont = (ListBoxItem)value;
      
            ListBox listBox = ItemsControl.ItemsControlFromItemContainer(cont) as ListBox;


            // The index is zero-based, so index 0 (first row) gives 1 % 2 != 0 and stays white,
            // and index 1 (second row) gives 2 % 2 == 0 and turns grey.
            int index = listBox.ItemContainerGenerator.IndexFromContainer(cont);

            if ((index + 1) % 2 == 0){

                //event is even => grey
                return Application.Current.FindResource("ListViewItemGreyBkgd");
            }

            else
            {
                //event is odd => white
                return Brushes.White;
            }
        }

        /// <summary>
        /// Returning null here leaves the source unchanged, so the binding must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    // Converter used to determine the color of priority boxes 
    public sealed class EventPriorityBrushConverter : TypeConverter
    {

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Advertises conversion from EventPriority, which ConvertFrom handles, and defers any
            // other source type to the base converter.
            if (sourceType == typeof(EventPriority))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is EventPriority)
            {
                // Transparent is kept for any priority value outside the five named cases, so such
                // events show no colored box.
                Brush returnValue = Brushes.Transparent;

                switch ((EventPriority)value)
                {
                    case EventPriority.Highest:
                        {
                            returnValue = (Brush)Application.Current.FindResource("PriorityHighest");
                            break;
                        }

                    case EventPriority.High:
                        {
                            returnValue = (Brush)Application.Current.FindResource("PriorityHigh");
                            break;
                        }

                    case EventPriority.Medium:
                        {
                            returnValue = (Brush)Application.Current.FindResource("PriorityMedium");
                            break;
                        }

                    case EventPriority.Low:
                        {
                            returnValue = (Brush)Application.Current.FindResource("PriorityLow");
                            break;
                        }
                    case EventPriority.Lowest:
                        {
                            returnValue = (Brush)Application.Current.FindResource("PriorityLowest");
                            break;
                        }
                }
                return returnValue;
            }

            // Values that are not EventPriority are passed to the base TypeConverter unchanged.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
