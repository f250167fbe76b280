using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for ViewerMessageBox.xaml
    /// </summary>
    public sealed partial class ViewerMessageBox : Window
    {
        public ViewerMessageBox()
        {
            InitializeComponent();  
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog already closes it. The later
        /// Close is there for a window that was not shown as a dialog.
        /// </summary>
        private void OnYesClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void OnNoClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Prepares the message text when the window is loaded
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            //For all errors
            if (controlTextBlockMessage.Text.Contains("_"))
            {//Replace "_" with "__" to display only "_" and not as the accelerator
                // Text that holds no underscore is left as it is.
                controlTextBlockMessage.Text = controlTextBlockMessage.Text.Replace("_", "__");
            }
        }
    }
}
