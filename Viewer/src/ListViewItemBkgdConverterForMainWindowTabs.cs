using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;

namespace Viewer
{
    /// <summary>
    /// A class that implements IValueConverter for assigning bkgd color to a listview item. 
    /// *Mainly used for the Main Window  for Event tab and RecordMessageTab
    /// </summary>
    public sealed class ListViewItemBkgdConverterForMainWindowTabs : IValueConverter
    {
        /// <summary>
        /// Converts a value into a bkgdColor based on container index parity
        /// </summary>
        /// <param name="value">value from ListViewItem</param>
        /// <param name="targetType">type of value</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">cultureInfo</param>
        /// <returns>bkgdColor</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ListViewItem lvi = (ListViewItem)value;

            //find list view parent
            ListView lv = ItemsControl.ItemsControlFromItemContainer(lvi) as ListView;

            //determine index of item container
            int itemContainerIndex = lv.ItemContainerGenerator.IndexFromContainer(lvi);

            //background colors based on container index parity
            if (itemContainerIndex % 2 == 0)
            {
                return Application.Current.FindResource("GenericBackgroundLightGrey");
            }
            else
            {
                return Application.Current.FindResource("GenericBackgroundDarkGrey");
            }

        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value">value to convert back</param>
        /// <param name="targetType">type of value</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">cultureInfo</param> 
        /// <returns>null</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter; nothing is converted back.
            return null;
        }
    }


}
