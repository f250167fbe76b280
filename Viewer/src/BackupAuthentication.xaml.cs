/*
 * Modal credential prompt that starts with focus in the user name box; OK sets DialogResult to
 * true, which closes the dialog, and Cancel closes it through IsCancel, so callers read the
 * entered values after ShowDialog returns true.
 */
using System.Windows;

namespace Viewer
{
    public sealed partial class BackupAuthentication : Window
    {
        public BackupAuthentication()
        {
            InitializeComponent();
            controlTextBoxUserName.Focus();
        }
        
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
