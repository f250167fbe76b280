/*
 * Shows a Windows Forms MonthCalendar inside WPF so the user can pick one date on or after the
 * minimum, and disposes the host when the window closes.
 */
using System;
using System.Windows;

namespace Viewer 
{
    /// <summary>
    /// Interaction logic for SelectDate.xaml
    /// </summary>
    public sealed partial class SelectDate : Window
    {
        /// <summary>
        /// Earliest date the calendar allows.
        /// </summary>
        private readonly DateTime MinimumDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);

        public SelectDate() {
            InitializeComponent();
            controlFormsMonthCalendar.MinDate = MinimumDateTime;
            // Limits the selection to a single day.
            controlFormsMonthCalendar.MaxSelectionCount = 1;          
        }

        private void OnOkClick(object sender, EventArgs e) {
            DialogResult = true; 
        }

        private void OnClosed(object sender, EventArgs e) {
            // Releases the hosted Forms calendar along with its host.
            controlWindowsFormsHost001.Dispose();
        }

    }
}
