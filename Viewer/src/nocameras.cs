/*
 * Asks whether to add cameras when none are configured. Yes opens the add-camera dialog only if at
 * least one storage server group is connected, and otherwise closes with a false result. No closes
 * the dialog through its cancel button.
 */
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for NoCameras.xaml
    /// </summary>
    public sealed partial class NoCameras : System.Windows.Window
    {
        public NoCameras()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method called when the Yes button is pressed.
        /// Do we have SSGs we can take cameras from?
        /// If so, invoke the dialog that adds cameras.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnYesClick(object sender, RoutedEventArgs e)
        {

            if (SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 0)
            {
                AddCamera addCamera = new AddCamera();

                // The new dialog takes this window's owner and icon before this one closes, so it
                // stays attached to the main window; ShowDialog then keeps it modal until
                // dismissed.
                addCamera.Owner = this.Owner;
                addCamera.Icon = this.Owner.Icon;
                this.Close();
                addCamera.ShowDialog();
            }
            else
            {
                // Setting DialogResult closes this dialog, and the caller's ShowDialog returns
                // false.
                this.DialogResult = false;
            }
        }
    }
}
