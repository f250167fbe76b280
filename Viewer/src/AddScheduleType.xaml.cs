/*
 * A dialog where the user types a new schedule type name. The OK button starts disabled in the
 * markup, and every text change re-checks the box so OK is enabled only while the text is not
 * blank. Clicking OK sets DialogResult to true, while Cancel closes the dialog through IsCancel.
 * The name box is focused at construction and selects its whole text whenever it gains focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// AddScheduleType Window.
    /// </summary>
    public sealed partial class AddScheduleType : Window 
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AddScheduleType()
        {
            InitializeComponent();
            // Focus is asked for straight after InitializeComponent so typing starts in the name
            // box; OnGotFocus then selects any text already there.
            controlTextBoxSpecialType.Focus();
        }

        /// <summary>
        /// Ok Click event handler.
        /// </summary>
        /// <param name="sender">The instance where the event handler is attached.</param>
        /// <param name="e">Event data.</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, setting DialogResult closes it and makes
            // that call return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Selects the text when the control gets the focus.
        /// </summary>
        /// <param name="sender">The instance where the event handler is attached.</param>
        /// <param name="e">Event data.</param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Changes the Ok button's enabled state when the text
        /// of scheduletype box is changed.
        /// </summary>
        /// <param name="sender">The instance where the event handler is attached.</param>
        /// <param name="e">Event data.</param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs on every keystroke, so OK always matches the current text; an empty or
            // all-space box leaves it disabled.
            this.controlButtonOk.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxSpecialType.Text);
        }
    }
}
