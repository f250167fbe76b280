using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Viewer
{
    public sealed partial class EditSpinBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = 
                DependencyProperty.Register("Text", typeof(string), typeof(EditSpinBox));
        /// <summary>
        /// The scroll bar runs from -1 to 1, so its top arrow lowers the value to -1; that is why
        /// up maps to -1.
        /// </summary>
        private const int SPIN_UP = -1;
        private const int SPIN_DOWN = 1;
        private const int SPIN_RESET = 0;
        private const string TextName = "Text";
        public string Text
        {
            get { return ((string)GetValue(TextProperty)); }
            set { SetValue(TextProperty, value); }
        }
        private int m_minValue;
        private int m_minDefaultValue;
        public int MinValue
        {
            get { return m_minValue; }
            set { m_minValue = value; }
        }

        /// <summary>
        /// Min defaults to 0 and max to 1 until SetMinMaxValues is called.
        /// </summary>
        private int m_maxValue = 1;
        public int MaxValue
        {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }

        public EditSpinBox()
        {
            InitializeComponent();
  
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxValue, false);
            this.controlTextBoxValue.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
        }

        public void SetMinMaxValues(int min, int max)
        {
            // The out-of-range fallback on lost focus becomes min when no separate default is
            // given.
            this.m_minValue = this.m_minDefaultValue = min;
            this.m_maxValue = max;
        }

        public void SetMinMaxValues(int min, int max ,int minDefault)
        {
            this.m_minValue = min;
            this.m_maxValue = max;
            // minDefault is used only when the text is not a number; values below min still clamp
            // to min.
            this.m_minDefaultValue = minDefault;
        }

        /// <summary>
        /// sets the seconds edit box of Go to time control
        /// </summary>
        public void SetDefaultValue(int value)
        {
            this.controlTextBoxValue.Text = value.ToString();
        }

        // Event handler for Up & Down clicks in the control (integer counter)
        private void OnSpin(object sender, RoutedEventArgs e)
        {
            // Setting the value back to 0 at the end of a spin raises this handler again; that
            // reset call must do nothing.
            if (this.controlScrollBarSpin.Value == SPIN_RESET)
            {
                //this is a reset
                return;
            }

            if (!ViewerUIUtilities.IsNumber(this.controlTextBoxValue.Text))
            {
                // Reset comes first so the scroll bar is back at 0 before the text changes.
                this.controlScrollBarSpin.Value = SPIN_RESET;
                this.controlTextBoxValue.Text = this.m_minValue.ToString();
                return;
            }

            int number;
            if (!Int32.TryParse(this.controlTextBoxValue.Text, out number))
            {
                // Digits too large for an int start from min, so 99999999999 plus up gives min + 1
                // after limits.
                number = m_minValue;
            }

            if (this.controlScrollBarSpin.Value == SPIN_UP)
            {
                number++;
            }
            else if (this.controlScrollBarSpin.Value == SPIN_DOWN)
            {
                number--;
            }

            // Clamps so stepping past max stays at max; with min 0 and max 59, 59 up stays 59.
            number = CheckLimits(number);
            this.controlTextBoxValue.Text = number.ToString();
            this.controlTextBoxValue.Focus();
            this.controlTextBoxValue.SelectAll();
            // Resetting to 0 lets the next click on the same arrow register as a change again.
            this.controlScrollBarSpin.Value = SPIN_RESET;
        }

        /// <summary>
        /// Checks whether the value is within specified limits
        /// </summary>
        /// <param name="value">value to be checked</param>
        /// <returns>
        /// maxvalue - if value is greater than max value
        /// minvalue - if value is smaller than min value
        /// else returns the value itself
        /// </returns>
        private int CheckLimits(int value)
        {
            if (value > this.m_maxValue)
            {
                return this.m_maxValue;
            }

            if (value < this.m_minValue)
            {
                return this.m_minValue;
            }

            return value;
        }

        ///<summary>
        ///Select all the text of the text box on got focus
        ///</summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            this.controlTextBoxValue.SelectAll();
        }

        ///<summary>
        ///Checks the number in the text box on lost focus
        ///</summary>        
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            CheckValue();
        }

        /// <summary>
        /// Checks if the current value in the text is valid
        /// </summary>
        /// <returns>true if the value CheckValue is valid else returns false</returns>
        private bool CheckValue()
        {
            if (ViewerUIUtilities.IsNumber(this.controlTextBoxValue.Text))
            {
                int value;
                if (!Int32.TryParse(this.controlTextBoxValue.Text, out value))
                {
                    // A number too large to parse is treated as above max.
                    this.controlTextBoxValue.Text = this.m_maxValue.ToString();
                    return false;
                }

                if (value > this.m_maxValue)
                {
                    this.controlTextBoxValue.Text = this.m_maxValue.ToString();
                    return false;
                }

                if (value < this.m_minValue)
                {
                    // Below-min values clamp to min yet still report true, unlike the above-max
                    // case.
                    this.controlTextBoxValue.Text = this.m_minValue.ToString();
                }
                else
                {
                    this.controlTextBoxValue.Text = value.ToString();
                }
            }
            else
            {
                this.controlTextBoxValue.Text = this.m_minDefaultValue.ToString();
            }

            return true;
        }

        ///<summary>
        ///Key events on the seconds edit box of Go to time control
        ///</summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Space:
                {
                    // Spaces are refused with a beep because they would otherwise reach the
                    // numeric box.
                    System.Media.SystemSounds.Beep.Play();
                    e.Handled = true;
                    break;
                }

                case System.Windows.Input.Key.Up:
                case System.Windows.Input.Key.Down:
                {
                    OnUpDownKeyPressed(e.Key);

                    // Selecting all lets the next typed digit replace the stepped value.
                    this.controlTextBoxValue.SelectAll();
                    e.Handled = true;
                    break;
                }

                // If the enter key is pressed verify that the value is valid. When the textbox loses focus if will be revalidated.
                case System.Windows.Input.Key.Return:
                {
                    // Return validates without moving focus; losing focus validates again.
                    CheckValue();
                    this.controlTextBoxValue.SelectAll();
                    e.Handled = true;
                    break;
                }

                case System.Windows.Input.Key.Right:
                default:
                break;

            }

        }

        /// <summary>
        /// Disables the space bar and alphabets for the textbox
        /// </summary>
        private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Blocks typed characters that are not numeric; pasted text is checked separately
            // below.
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }

        ///<summary>
        ///Event handler to check the insertion of the alphabets, space, tab in the edit box 
        ///by copy and paste option 
        ///</summary>        
        private void OnPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                // Only text pastes are checked; other formats pass through unchanged.
                String text = (string)e.DataObject.GetData(DataFormats.UnicodeText);

                if (!InputValidator.IsNumeric(text))
                {
                    e.CancelCommand();
                }
            }
        }
        

        private void OnUpDownKeyPressed(Key key)
        {
            if (ViewerUIUtilities.IsNumber(this.controlTextBoxValue.Text))
            {

                int number;
                if (!Int32.TryParse(this.controlTextBoxValue.Text, out number))
                {
                    number = this.m_minValue;
                }

                if (key == Key.Up)
                {
                    number++;
                }
                else if (key == Key.Down)
                {
                    number--;
                }

                number = CheckLimits(number);
                this.controlTextBoxValue.Text = number.ToString();
                return;
            }

            // Non-numeric text resets to min instead of stepping.
            this.controlTextBoxValue.Text = this.m_minValue.ToString();
        }

        /// <summary>
        /// Removes the Value Changed handler to the scroll bar of Go to control
        /// </summary>
        public void RemoveHandler()
        {
            // Detaches the scroll bar handler, after which arrow clicks no longer change the
            // value.
            this.controlScrollBarSpin.ValueChanged -= new
            RoutedPropertyChangedEventHandler<double>(OnSpin);
        }

        /// <summary>
        /// Removes the lost focus handler to the edit box of Go to control
        /// </summary>
        public void RemoveEditBoxLostFocusHandler()
        {
            // After this, leaving the box no longer clamps or corrects its text.
            this.controlTextBoxValue.LostFocus -= new
            RoutedEventHandler(OnLostFocus);
        }


    }
}
