/*
 * Opens the scheduled-backup window; the constructor only loads the XAML layout, so the frequency
 * list and start-time box carry no code-side logic.
 */
using System.Windows;
using System.Windows.Controls;


using VCM;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for BackupSettings.xaml
    /// </summary>
    public sealed partial class BackupSettings : Window
    {

        #region Constructor
        /// <summary>
        /// BackupSettings constructor
        /// </summary>
        public BackupSettings()
        {
            InitializeComponent();
        }
        #endregion
    }
}
