/*
 * Maps an EventPriority value to localized text for WPF bindings. Convert compares
 * value.ToString() with each EventPriority member name and swaps in the matching string resource.
 * Any other text comes back unchanged, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using EVT;

namespace Viewer
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    public sealed class PriorityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            string resourceStringPriorityHighest = "stringConstantEventPriorityHighest";
            string resourceStringPriorityHigh = "stringConstantEventPriorityHigh";
            string resourceStringPriorityMedium = "stringConstantEventPriorityMedium";
            string resourceStringPriorityLow = "stringConstantEventPriorityLow";
            string resourceStringPriorityLowest = "stringConstantEventPriorityLowest";

            // Precondition: value must not be null, since ToString is called on it directly.
            string priority = value.ToString();

            // Example: for EventPriority.High the text "High" fails this check, matches the next
            // one and becomes the resource stored under stringConstantEventPriorityHigh.
            if (String.Compare(priority, EventPriority.Highest.ToString()) == 0)
                priority = Application.Current.FindResource(resourceStringPriorityHighest).ToString();

            if (String.Compare(priority, EventPriority.High.ToString()) == 0)
                priority = Application.Current.FindResource(resourceStringPriorityHigh).ToString();

            if (String.Compare(priority, EventPriority.Medium.ToString()) == 0)
                priority = Application.Current.FindResource(resourceStringPriorityMedium).ToString();

            if (String.Compare(priority, EventPriority.Low.ToString()) == 0)
                priority = Application.Current.FindResource(resourceStringPriorityLow).ToString();

            if (String.Compare(priority, EventPriority.Lowest.ToString()) == 0)
                priority = Application.Current.FindResource(resourceStringPriorityLowest).ToString();
            
            return priority;
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns null for any input.
            return null;
        }
    }
}
