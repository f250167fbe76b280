using System;
using System.Collections.Generic;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.ComponentModel;



namespace Viewer
{
    /// <summary>
    /// Orders strings by String.CompareTo, which is culture-sensitive; a null left string throws.
    /// </summary>
    class CustomListSort : IComparer<string>
    {
        public CustomListSort() { }

        public int Compare(string leftString, string rightString)
        {
            // Returns negative, zero or positive as CompareTo does, so equal strings keep no
            // defined order in a sort.
            return leftString.CompareTo(rightString);
        }
    }

    /// <summary>
    /// Interaction logic for ErrorMessageBox.xaml
    /// </summary>
    public sealed partial class ErrorMessageBox : Window
    {
        public ErrorMessageBox()
        {
            InitializeComponent();

            //set the window title to the default value; this can be overridden once the control is instantiated
            this.Title = Application.Current.FindResource("MsgProductName").ToString();
        }

        // Constructor used when displaying a list of unsupported media files that can't be loaded.
        public ErrorMessageBox(MessageBoxImage image, string message, 
                               MessageBoxButton msgButton, string list, int count)
            : this()
        {
            // The icon is looked up by the enum name of image on SystemIcons; a MessageBoxImage
            // name with no matching SystemIcons property makes the lookup return null and this
            // line throw.
            this.controlImage001.Source = (ImageSource)SystemIconConverter.GetIconImage(image);
            this.controlTextBlockErrorMsg.Text = message;
            // Only the OK button is ever shown, whatever msgButton is passed.
            this.SetButtons(msgButton);
            // The list is expected one file per line; the text box does not wrap, so long names
            // scroll sideways instead.
            this.textBox1.Text = list;

            // If there are fewer than 10 unsupported files, don't display the textbox border.
            // Otherwise, display a scroll bar.
            if (count < 10)
            {
                // With fewer than 10 entries the list stays under the 160 maximum height, so the
                // box is drawn without a border to read as plain text.
                this.textBox1.BorderBrush = Brushes.Transparent;
                this.textBox1.BorderThickness = new Thickness(0);
            }
        }

        private void SetButtons(MessageBoxButton msgButton)
        {
            this.ButtonOkInErrorMessageBoxWindow.Visibility = Visibility.Visible;
        }

        private void controlButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    #region SystemIconConverter

    [ValueConversion(typeof(string), typeof(BitmapSource))]
    public class SystemIconConverter : IValueConverter
    {
        /// <summary>
        /// dialogImageType must name a public static SystemIcons property, for example "Warning";
        /// value is ignored and a null parameter throws.
        /// </summary>
        public object Convert(object value, Type type, object dialogImageType,
                              System.Globalization.CultureInfo cultureInfo)
        {
            System.Drawing.Icon icon = (System.Drawing.Icon)typeof(System.Drawing.SystemIcons).GetProperty((
                                                dialogImageType.ToString()), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).GetValue(null, null);

            // Builds a WPF bitmap from the native icon handle at the icon's own size.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type type, object dialogImageType,
                                  System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }

        // Create an icon based on MessageBoxImage value (question mark, warning symbol etc.)
        public static System.Windows.Media.Imaging.BitmapSource GetIconImage(MessageBoxImage image)
        {
            // MessageBoxImage has several names sharing one value, so GetName returns just one of
            // them and the icon follows that name.
            System.Drawing.Icon icon = (System.Drawing.Icon)typeof(System.Drawing.SystemIcons).GetProperty(
                System.Enum.GetName(typeof(MessageBoxImage), image), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).GetValue(null, null);

            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }

    #endregion

    #region DateTimeConverter

    public sealed class DateTimeFormatConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A null value throws; the text is reformatted for the current date and time format.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ViewerUIUtilities.GetCurrentDateTimeFormat(value.ToString()).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    #endregion

    #region DisplayStringFormatters

    // This class serves as a repository for custom format functions for strings being displayed in the viewer control on the UI.
    public static class DisplayStringFormatters
    {
        /// <summary>
        /// Pads to at least two digits, so 5 gives "05" while 123 stays "123"; a negative value
        /// such as -5 gives "-5".
        /// </summary>
        public static string FormatTimeToString(Int32 timeComponent)
        {
            // Ensure the time strings (hours, minutes, seconds) are at least two digits.
            return timeComponent.ToString().PadLeft(2, '0');
        }
    }

    #endregion

}
