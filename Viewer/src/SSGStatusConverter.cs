/*
 * Localizes status text by matching the literal names Started, Stopped and Disconnected and
 * replacing each with a string resource. Anything else, including case variants such as "started",
 * passes through unchanged, and null gives an empty string.
 */
using System;
using System.Windows.Data;

namespace Viewer
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    public sealed class SSGStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            string resourceStringStarted = "stringConstantSSGStarted";
            // Used exactly as spelled here, so the resource dictionary entry must have the same
            // spelling or FindResource throws.
            string resourceStringStopped = "stringConstantSSGSttopped";
            string resourceStringDisconnected = "stringConstantSSGDisconnected";

            string ssgStatusText = string.Empty;
            if (value != null)
            {
                ssgStatusText = value.ToString();
                if (String.Compare(ssgStatusText, "Started") == 0)
                    ssgStatusText = System.Windows.Application.Current.FindResource(resourceStringStarted).ToString();

                // Stopped and Disconnected form an if/else-if pair, while Started is checked on
                // its own; because the three literals differ, raw input matches at most one of
                // them.
                if (String.Compare(ssgStatusText, "Stopped") == 0)
                    ssgStatusText = System.Windows.Application.Current.FindResource(resourceStringStopped).ToString();

                else if (String.Compare(ssgStatusText, "Disconnected") == 0)
                    ssgStatusText = System.Windows.Application.Current.FindResource(resourceStringDisconnected).ToString();

                return ssgStatusText;
            }
            
            return ssgStatusText;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
        {
            // Returns null for any input.
            return null;
        }
    }
}
