using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Windows.Input;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for TimeEditSpinBox.xaml
    /// Control to display time.
    /// </summary>
    public sealed partial class TimeEditSpinBox : UserControl
    {
        /// <summary>
        /// Spin Up
        /// </summary>
        private const int SPIN_UP = -1;

        /// <summary>
        /// Spin Down
        /// </summary>
        private const int SPIN_DOWN = 1;

        /// <summary>
        /// Spin reset.
        /// </summary>
        private const int SPIN_RESET = 0;

        /// <summary>
        /// Maximum hour to display.
        /// </summary>
        private const int MAX_HOUR = 24;

        /// <summary>
        /// Maximum mins or seconds to display.
        /// </summary>
        private const int MAX_MINSEC = 60;

        /// <summary>
        /// Minimum possible hour or mins or sec.
        /// </summary>
        private const int ZERO = 0;

        /// <summary>
        /// Minimum possible hour or mins or sec as a string
        /// </summary>
        private const string IDS_MINVAL = "00";

        /// <summary>
        /// Static, so it is shared by every instance of the control; focus on any one of them
        /// clears it.
        /// </summary>
        private static bool m_flag;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEditSpinBox"/> class.
        /// </summary>
        public TimeEditSpinBox()
        {
            InitializeComponent();
            // diable IME input
            InputMethod.SetIsInputMethodEnabled(controlTextBoxHour, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxMinute, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxSeconds, false);
            this.GotFocus += new RoutedEventHandler(HasFocus);
            controlTextBoxHour.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
            controlTextBoxMinute.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
        }

        /// <summary>
        /// Nothing in this class ever sets the flag to true.
        /// </summary>
        public static bool FocusFlag { get { return m_flag; } }
        
        /// <summary>
        /// Gets or sets time displayed in the control
        /// </summary>
        public System.DateTime Time
        {
            // Seconds are not read back; the result always has second 0 and date 1/1/1.
            // Non-numeric text makes int.Parse throw.
            get
            {
                //return time
                return new System.DateTime(1, 1, 1, int.Parse(controlTextBoxHour.Text),
                    int.Parse(controlTextBoxMinute.Text), ZERO);
            }
            set
            {
                // Only hour and minute are written; the seconds box keeps its old text.
                controlTextBoxHour.Text = DisplayStringFormatters.FormatTimeToString(value.Hour);
                controlTextBoxMinute.Text = DisplayStringFormatters.FormatTimeToString(value.Minute);
            }
        }

        private void HasFocus(object sender, System.EventArgs args)
        {
            m_flag = false;
        }

        /// <summary>
        /// Handler for spin event.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">spin event argument.</param>
        private void OnSpin(object sender, RoutedEventArgs e)
        {
            //User has not spinned
            if (controlScrollBarTime.Value == SPIN_RESET)
            {
                return;
            }

            //if a value is non numerical, set to default zero.
            if (!CheckValues())
            {
                if (controlTextBoxSeconds.IsFocused)
                {
                    controlTextBoxSeconds.Text = IDS_MINVAL;
                }
                else if (controlTextBoxMinute.IsFocused)
                {
                    controlTextBoxMinute.Text = IDS_MINVAL;
                }
                else
                {
                    controlTextBoxHour.Text = IDS_MINVAL;
                }
                // Resetting here and at the end lets the next click on the same arrow change the
                // value again.
                controlScrollBarTime.Value = SPIN_RESET;
                return;
            }

            int value;

            //if the spin is up.
            if (controlScrollBarTime.Value == SPIN_UP)
            {

                if (controlTextBoxSeconds.IsFocused)
                {
                    if (int.TryParse(controlTextBoxSeconds.Text, out value))
                    {
                        controlTextBoxSeconds.Text = FormatTimeToString(++value, false);
                    }
                    controlTextBoxSeconds.SelectAll();
                }
                else if (controlTextBoxMinute.IsFocused)
                {
                    if (int.TryParse(controlTextBoxMinute.Text, out value))
                    {
                        controlTextBoxMinute.Text = FormatTimeToString(++value, false);
                    }
                    controlTextBoxMinute.SelectAll();
                }
                else
                {
                    if (int.TryParse(controlTextBoxHour.Text, out value))
                    {
                        controlTextBoxHour.Text = FormatTimeToString(++value, true);
                    }
                    controlTextBoxHour.Focus();
                    controlTextBoxHour.SelectAll();
                }
            }

            //  if the spin is down
            else if (controlScrollBarTime.Value == SPIN_DOWN)
            {
                if (controlTextBoxSeconds.IsFocused)
                {
                    if (int.TryParse(controlTextBoxSeconds.Text, out value))
                    {
                        controlTextBoxSeconds.Text = FormatTimeToString(--value, false);
                    }
                    controlTextBoxSeconds.SelectAll();
                }
                else if (controlTextBoxMinute.IsFocused)
                {
                    if (int.TryParse(controlTextBoxMinute.Text, out value))
                    {
                        controlTextBoxMinute.Text = FormatTimeToString(--value, false);
                    }
                    controlTextBoxMinute.SelectAll();
                }
                else
                {
                    if (int.TryParse(controlTextBoxHour.Text, out value))
                    {
                        controlTextBoxHour.Text = FormatTimeToString(--value, true);
                    }
                    controlTextBoxHour.Focus();
                    controlTextBoxHour.SelectAll();
                }
            }
            controlScrollBarTime.Value = SPIN_RESET;
        }

        private bool CheckValues()
        {
            if (ViewerUIUtilities.IsNumber(controlTextBoxHour.Text) && 
                ViewerUIUtilities.IsNumber(controlTextBoxMinute.Text) && 
                ViewerUIUtilities.IsNumber(controlTextBoxSeconds.Text))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Format the hour, min, sec values to display as a string
        /// </summary>
        /// <param name="value">Value of hour, min or second.</param>
        /// <param name="isHour">Is the value of hour.</param>
        /// <returns>String format value.</returns>
        private string FormatTimeToString(int value, bool isHour)
        {            
            // Spinning wraps around: hour 23+1 gives 00 and 0-1 gives 23; minute or second 59+1
            // gives 00 and 0-1 gives 59.
            if (isHour && value > 23)
            {
                value = ZERO;
            }

            if (isHour && value < ZERO)
            {
                value = 23;
            }
            else
            {
                if (value > 59)
                {
                    value = ZERO;
                }
                if (value < 0)
                {
                    value = 59;
                }
            }

            if (value < 10)
            {
                // Pads single digits to two characters, e.g. 7 gives "07".
                return IDS_MINVAL[0] + value.ToString();
            }

            return value.ToString();
        }

        /// <summary>
        /// Formats the input on LostFocus.
        /// </summary>
        /// <param name="value">Input value as a string.</param>
        /// <param name="isHour">Is the value of hour.</param>
        /// <returns>String representation of value.</returns>
        private string FormatTimeToStringOnLostFocus(int value, bool isHour)
        {         
            // On focus loss, values are clamped rather than wrapped: an hour of 30 becomes 23 and
            // a minute of 75 becomes 59.
            if (isHour)
            {
                if (value > 23)
                {
                    value = 23;
                }
            }
            else
            {
                if (value > 59)
                {
                    value = 59;
                }
            }

            if (value < 10)
            {
                return IDS_MINVAL[0] + value.ToString();
            }

            return value.ToString();
        }

        /// <summary>
        /// When the control gets focus, select all the content so user can overwrite.
        /// </summary>
        /// <param name="sender">object sent</param>
        /// <param name="e">argument</param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox focusedElement = sender as TextBox;
            //select all
            if (focusedElement != null)
            {
                focusedElement.SelectAll();
            }
        }

        /// <summary>
        /// Handle the PreviewKeyDown event.
        /// </summary>
        /// <param name="sender">Object sent.</param>
        /// <param name="e">Key Event argument</param>
        /// <remarks>Enable spin when up/down arrow pressed while in focus.
        /// Handle when enter or return is clicked.</remarks>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {

             // Space is swallowed so it cannot enter the text box.
             if (e.Key == Key.Space)
             {
                 //To avoid multiple beep sound while pressing space key.
                 SystemSounds.Beep.Play();
                 e.Handled = true;
             }
            
            //if up or down arrow keys are pressed,
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                //spin up or down.
                OnUpDownKeyPressed(sender, e.Key);
                //focus should not be moved to the previous/next object by the use of arrow keys.
                TextBox keyHandledComponent = sender as TextBox;
                if (keyHandledComponent != null)
                {
                    // Raising LostFocus by hand runs the clamping and padding in OnLostFocus
                    // without moving focus away.
                    keyHandledComponent.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                    keyHandledComponent.SelectAll();
                    // Marking the key handled stops the arrow key from moving focus to the next
                    // control.
                    e.Handled = true;
                }

            }
            //if enter or return is pressed
            else if (e.Key == Key.Return)
            {
                TextBox keyHandledComponent = sender as TextBox;
                if (keyHandledComponent != null)
                {
                    keyHandledComponent.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                    keyHandledComponent.SelectAll();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Checks if input value is valid numerical value.
        /// Either make required change to the string or 
        /// make the incorrect-input-value, default to zero. 
        /// </summary>
        /// <param name="sender">Object sent.</param>
        /// <param name="e">Event argument.</param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            /* Check numeric */
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
            // Resync text manually as we handled the input event.
            TextBox txtInput = sender as TextBox;
            string txt = txtInput.Text;
            string inText = e.Text;
            // With Insert toggled on and nothing selected, the character under the caret is
            // replaced instead of being pushed aside.
            bool isInsertKeyToggled = Keyboard.IsKeyToggled(Key.Insert);
            int selectedLength = txtInput.SelectionLength;
            // Handled replace the input character at caret when insert mode is ON
            if (isInsertKeyToggled && selectedLength == 0)
            {
                selectedLength = 1;
            }
            int deleteIndex = txtInput.CaretIndex;
            // At the end of the text, overwrite mode has nothing to remove, so the character is
            // only inserted.
            if ((deleteIndex + selectedLength) <= txt.Length)
            {
                txt = txt.Remove(deleteIndex, selectedLength);
            }
            // The candidate text is built from what the box would hold after the keystroke, so "2"
            // followed by "5" is checked as 25 and rejected.
            txt = txt.Insert(deleteIndex, inText);
            if (txtInput.Equals(controlTextBoxHour))
            {
                // Hours 0 to 23 pass; 24 or more is refused.
                if (int.Parse(txt) >= MAX_HOUR)
                {
                    e.Handled = true; // don't accept Input.
                    return;
                }
            }
            else if (txtInput.Equals(controlTextBoxMinute) || txtInput.Equals(controlTextBoxSeconds))
            {
                if (int.Parse(txt) >= MAX_MINSEC)
                {
                    e.Handled = true; // don't accept Input.
                    return;
                }
                else if (int.Parse(controlTextBoxHour.Text) == MAX_HOUR)
                {
                    if (int.Parse(e.Text) == 0)
                    {
                        e.Handled = false; // accept Input.
                        return;
                    }
                    else
                    {
                        e.Handled = true; // don't accept Input.
                    }
                }
            }
        }

        /// <summary>
        /// Check for integral numbers and spaces.
        /// notifies when spaces are not paste-able.
        /// </summary>
        /// <param name="sender">object sent</param>
        /// <param name="e">event argument</param>
        /// <remarks>Hour, minute and second to pasted.
        /// Condn : 0 >= Hour  >= 23, 0 >= Min, Sec >= 59 and Format "HH:MM:SS"</remarks>
        private void OnPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                TextBox txtInput = sender as TextBox;
                string txt = txtInput.Text;
                string inText = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsNumeric(inText))
                {
                    e.CancelCommand();
                    return;
                }
                // The pasted text is checked against the whole field it would produce, not just
                // the clipboard text.
                txt = txt.Remove(txtInput.CaretIndex, txtInput.SelectionLength);
                txt = txt.Insert(txtInput.CaretIndex, inText);
                if (txtInput.Equals(controlTextBoxHour))
                {
                    if (!HandleHourPasting(txt))
                    {
                        e.CancelCommand();
                        return;
                    }
                }
                else if (txtInput.Equals(controlTextBoxMinute) || txtInput.Equals(controlTextBoxSeconds))
                {
                    if (!HandleMinutesSecondsPasting(txt))
                    {
                        e.CancelCommand();
                    }
                }
            }
        }

        /// <summary>
        /// Validate hour.
        /// </summary>
        /// <param name="hour">hour.</param>
        /// <returns>bool true if its a valid hour else false.</returns>
        /// <remarks>Condition for condition.
        /// Hour : 24 >= Hour  >= 0 and if length is greater than 2, paste not allowed.</remarks>
        private bool HandleHourPasting(string hour)
        {
            int value;
            if (!int.TryParse(hour, out value) || value >= MAX_HOUR)
            {
                return false;
            }
            if (hour.Length > 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validate minute and seconds.
        /// </summary>
        /// <param name="value">minute or seconds.</param>
        /// <returns>bool true if its a valid value of minute or second. else, false.</returns>
        /// <remarks>Condition for condition.
        /// Minute & Seconds : 60 >= value  >= 0 and if length is greater than 2, paste not allowed.</remarks>
        private bool HandleMinutesSecondsPasting(string value)
        {
            int number;
            if (!int.TryParse(value, out number) || number >= MAX_MINSEC)
            {
                return false;
            }
            if (value.Length > 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handler for key up or down key press.
        /// </summary>
        /// <param name="sender">object sent</param>
        /// <param name="key">up or down key.</param>
        private void OnUpDownKeyPressed(object sender, Key key)
        {
            TextBox txtInput = sender as TextBox;
            if (txtInput != null)
            {
                if (ViewerUIUtilities.IsNumber(txtInput.Text))
                {
                    // The TryParse result is ignored; the IsNumber check above is relied on to
                    // make parsing succeed.
                    int iValue = ZERO;
                    int.TryParse(txtInput.Text, out iValue);
                    if (key == Key.Up)
                    {
                        if (txtInput.Equals(controlTextBoxHour))
                        {
                            txtInput.Text = FormatTimeToString(++iValue, true);
                        }
                        else
                        {
                            txtInput.Text = FormatTimeToString(++iValue, false);
                        }
                    }
                    else if (key == Key.Down)
                    {
                        if (txtInput.Equals(controlTextBoxHour))
                        {
                            txtInput.Text = FormatTimeToString(--iValue, true);
                        }
                        else
                        {
                            txtInput.Text = FormatTimeToString(--iValue, false);
                        }
                    }
                }
                else
                {
                    txtInput.Text = IDS_MINVAL;
                }
            }
        }

        /// <summary>
        /// Format the text when control loses focus.
        /// </summary>
        /// <param name="sender">object sent</param>
        /// <param name="e">event args</param>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtInput = sender as TextBox;
            if (txtInput != null)
            {
                // Non-numeric or empty text becomes "00" when focus leaves the box.
                if (ViewerUIUtilities.IsNumber(txtInput.Text))
                {
                    int iValue = ZERO;
                    int.TryParse(txtInput.Text, out iValue);
                    if (txtInput.Equals(controlTextBoxHour))
                    {
                        txtInput.Text = FormatTimeToStringOnLostFocus(iValue, true);
                    }
                    else
                    {
                        txtInput.Text = FormatTimeToStringOnLostFocus(iValue, false);
                    }
                }
                else
                {
                    txtInput.Text = IDS_MINVAL;
                }
            }
        }

        /// <summary>
        /// Handle PreviewMouseLeftButtonDown event.
        /// </summary>
        /// <param name="sender">Object sent</param>
        /// <param name="e">Mouse button event argument.</param>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // The first click only focuses the box, so the select-all from OnGotFocus is not
            // cleared by the click placing a caret.
            if ((txtBox != null) && (!txtBox.IsKeyboardFocusWithin))
            {
                e.Handled = true;
                txtBox.Focus();
            }
        }
    }
}
