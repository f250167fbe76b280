using System;
using System.Globalization;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Viewer
{
    // Validator Class for Inputs
    public static class InputValidator
    {
        // Validation check for valid alphanumeric(a-z,A-Z,0-9_) + underscore characters
        private const String AlphanumericUnderscore = @"^[A-Za-z0-9_]+$";

        // Validation check for license management
        private const String LicenseKeys = "^[A-HJ-NP-Z0-9]+$";

        // Validation check for valid alphanumeric(a-z,A-Z,0-9) characters
        private const String Alphanumeric = @"^\w+$";

        // Validation check for valid numbers(0-9) characters 
        private const String Numeric = @"^\d+$";

        // Validation check for valid alphanumeric, Underscore(_) and hyphen(-) characters
        private const String AlphanumericUnderscoreHyphen = @"^[A-Za-z0-9_-]+$";

        // Camera settings, allow IP address
        private const String CameraHostnameIPCharacters = @"^[A-Za-z0-9:._-]+$";

        // Camera settings, allow URLs
        private const String HostnameIPCharacters = @"^[A-Za-z0-9.:%-]+$";

        // Validation check for valid space character
        private const String Space = @"\s";

        // SMTP email server address
        private const String Email = @"^[A-Za-z0-9-_.@]+$";

        // Validation check for frame rate of live and playback demo
        private const String FrameRatePattern = @"^([0-9]{0,2})(\.[0-9]{0,1})?$";
        /// <summary>
        /// Used when the current culture's decimal separator is a comma; at most two integer digits
        /// and one decimal digit, and every part may be empty so partly typed text like "," or ""
        /// matches.
        /// </summary>
        private const String FrameRatePatternComma = @"^([0-9]{0,2})(\,[0-9]{0,1})?$";

        // Min frame rate live viewer
        private const double MinFrameRate = 0.1;

        // Min frame rate viewer settings, max frame rate
        private const double MinFrameRateViewerSettings = 0.2;
        private const double MaxFrameRate = 30.0;

        // Max frame rate live viewer
        private const double MaxFrameRateLive = 30.0;

        // Default frame rate index selection
        private const int MaxLiveFrameRateDefaultIndex = 7;

        // Input validation on text typing, allow alphanumeric and underscore.
        // Return false, if entered characters are wrong.
        public static Boolean IsAlpanumericUnderscore(String text)
        {
            Boolean result = true;
            Regex regex = new Regex(AlphanumericUnderscore);

            // Empty or null input counts as invalid and beeps.
            if (String.IsNullOrEmpty(text) || (!regex.IsMatch(text)))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Input validation on text typing, allow camera passwords.
        // Return false, if entered characters are wrong.
        public static Boolean IsValidCameraPassword(String text)
        {
            // Empty or null input fails without a beep, unlike a bad character.
            if (String.IsNullOrEmpty(text))
                return false;

            for (int i = 0; i < text.Length; ++i)
            {
                // Only printable ASCII from space (0x20) to '~' (0x7E) is accepted; control
                // characters, DEL and any non-ASCII letter fail.
                if (text[i] > '~' || text[i] < ' ')
                {
                    SystemSounds.Beep.Play();
                    return false;
                }
            }

            return true;
        }

        // Input validation on text typing, allow mail server username.
        // Return false, if entered characters are wrong.
        public static Boolean IsValidMailServerUsername(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            for (var i = 0; i < text.Length; ++i)
            {
                // Same printable-ASCII range as camera passwords, but the double quote is also
                // rejected.
                if (text[i] > '~' || text[i] < ' ' || text[i] == '"')
                {
                    SystemSounds.Beep.Play();
                    return false;
                }
            }

            return true;
        }

        // Verification check for non empty input for given name string
        // Return true, if entered name is empty or contains only spaces
        public static Boolean IsEmptyOrContainsAllSpaces(String name)
        {
            return (String.IsNullOrEmpty(name) || (String.IsNullOrEmpty(name.Trim())));
        }

        // Input validation on text typing, allow alphanumeric, underscore and hyphen
        // Return false, if entered characters are wrong.
        public static Boolean IsAlpanumericUnderscoreHyphen(String text)
        {
            Boolean result = true;
            Regex regex = new Regex(AlphanumericUnderscoreHyphen);

            if (String.IsNullOrEmpty(text) || (!regex.IsMatch(text)))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Input validation on text typing, only number is allowed.
        // Return false, if entered characters are wrong.
        public static Boolean IsNumeric(String text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            for (int i = 0; i < text.Length; ++i)
            {
                if (text[i] > '9' || text[i] < '0')
                {
                    SystemSounds.Beep.Play();
                    return false;
                }
            }
            return true;
        }

        // Input validation on text typing, allow alphanumeric, hyphen, colon, percent and dot for hostname or IP Address.
        // https://tools.ietf.org/html/rfc3986#page-16
        // Return false, if entered characters are wrong.
        public static Boolean IsValidHostnameOrIPAddress(String text)
        {
            Boolean result = true;
            Regex regex = new Regex(HostnameIPCharacters);
 
            if (String.IsNullOrEmpty(text) || (!regex.IsMatch(text)))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Input validation on text typing, allow alphanumeric, :, ., _, - for hostname or IP Address.
        // Return false, if entered characters are wrong.
        public static Boolean IsValidCameraHostnameOrIPAddress(String text)
        {
            Boolean result = true;
            Regex regex = new Regex(CameraHostnameIPCharacters);

            if (String.IsNullOrEmpty(text) || (!regex.IsMatch(text)))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Validation check for valid email address characters
        // Return false, if entered characters are wrong.
        public static Boolean IsValidEmailAddress(String text)
        {
            Boolean result = true;
            Regex regex = new Regex(Email);

            if (String.IsNullOrEmpty(text) || (!regex.IsMatch(text)))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        /// <summary>
        /// Matches the parameterless lambda so it can be passed to Dispatcher.BeginInvoke on .NET
        /// Framework 4.5.
        /// </summary>
        private delegate void EditBoxLoadedDelegate();

        public static void SetIsInputMethodEnabled(ComboBox comboBox)
        {
            if (comboBox != null)
            {
                // comboBox.Template is null until the ApplyTemplate() is called at comboBox.
                // Because of this template is null, template.FindName is returning a null value with Button.Loaded event.
                // To avoid this issue, this code that finds the editable TextBox is done when the comboBox is laid out.
                Dispatcher dispatcher = comboBox.Dispatcher;

                // DispatcherPriority.Loaded runs the lookup after layout, when the template has
                // been applied.
                dispatcher.BeginInvoke(new EditBoxLoadedDelegate(() =>
                                {
                                    TextBox editBox = (TextBox) comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                                    if (editBox != null)
                                    {
                                        // Turning off the input method for the edit box stops IME
                                        // composition, so only direct key input reaches the
                                        // validation handlers.
                                        InputMethod.SetIsInputMethodEnabled(editBox, false);
                                    }
                                }), DispatcherPriority.Loaded);
            }
        }

        // Input validation method of removing white space.
        public static String RemoveWhiteSpace(String text)
        {
            // \s covers tabs and line breaks as well as spaces; a null text throws
            // ArgumentNullException.
            return Regex.Replace(text, Space, String.Empty);
        }

        // This KeyDown Eventhandler of framerate is for handling, space,enter & use to define pattern for delete & backspace key
        public static void FrameRateKeyDownHandler(object sender, KeyEventArgs e)
        {
            var cmb = sender as ComboBox;
            // The handler expects an editable ComboBox whose template holds PART_EditableTextBox;
            // the Delete/Back checks and SelectAll go through that inner TextBox.
            var cmbTextBox = cmb.Template.FindName("PART_EditableTextBox", cmb) as TextBox;
            switch (e.Key)
            {
                case Key.Space:
                {
                    SystemSounds.Beep.Play();
                    e.Handled = true;
                    break;
                }

                case Key.Return:
                {
                    // Raising LostFocus by hand makes Enter commit the value with the same
                    // clamping as leaving the box, and SelectAll lets the next typing replace it.
                    cmb.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                    cmbTextBox.SelectAll();
                    e.Handled = true;
                    break;
                }

                case Key.Delete:
                {
                    // Handled is true only when the deletion would leave text that breaks the
                    // frame-rate pattern.
                    e.Handled = IsInvalidFrameRateValue(cmbTextBox, Key.Delete);
                    break;
                }

                case Key.Back:
                {
                    e.Handled = IsInvalidFrameRateValue(cmbTextBox, Key.Back);
                    break;
                }
            }
        }

        // This KeyDown Eventhandler is for handling, space
        public static void KeyDownHandler(KeyEventArgs e)
        {
            // ImeProcessedKey catches a space that an active IME has taken over, where Key alone
            // reports ImeProcessed.
            if ((e.Key == Key.Space) || (e.ImeProcessedKey == Key.Space))
            {
                SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        // This KeyDown Eventhandler is for handling, space , enter & numeric input
        public static void NumericKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender is TextBox textBox)
                {
                    textBox.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                    textBox.SelectAll();
                    e.Handled = true;
                }
                else if (sender is ComboBox cmb)
                {
                    var cmbTextBox = cmb.Template.FindName("PART_EditableTextBox", cmb) as TextBox;
                    if (cmbTextBox != null)
                    {
                        cmb.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
                        cmbTextBox.SelectAll();
                        e.Handled = true;
                    }
                }
            }
            else
                KeyDownHandler(e);
        }

        // This FramerateProperty handler handles valid value for copy paste operation
        public static void FrameRatePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                var cmb = sender as ComboBox;
                var cmbTextBox = (TextBox)cmb.Template.FindName("PART_EditableTextBox", cmb);
                var pastedText = cmbTextBox.Text;
                string pasteContent = (String)e.DataObject.GetData(DataFormats.UnicodeText);
                // The selection is replaced by the pasted text at the caret, giving the box's
                // final content, and the paste is cancelled if that fails the pattern.
                pastedText = pastedText.Remove(cmbTextBox.CaretIndex, cmbTextBox.SelectionLength);
                pastedText = pastedText.Insert(cmbTextBox.CaretIndex, pasteContent);
                if (!IsValidFrameRatePattern(pastedText))
                {
                    e.CancelCommand();
                }
            }
        }

        // This FramerateProperty handler handles valid value for Preview Text Input 
        public static void FrameRatePreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            var cmb = sender as ComboBox;
            var cmbTextBox = (TextBox)cmb.Template.FindName("PART_EditableTextBox", cmb);
            var formerValue = cmbTextBox.Text;
            string textEntered = e.Text;
            bool insertKeyToggled = Keyboard.IsKeyToggled(Key.Insert);
            var selectionLength = cmbTextBox.SelectionLength;
            // With Insert toggled to overwrite mode and nothing selected, the typed character
            // replaces the one at the caret, so one character is treated as selected.
            if (insertKeyToggled && selectionLength == 0)
            {
                selectionLength = 1;
            }
            var start = cmbTextBox.CaretIndex;
            // CaretIndex is assumed to be the start of the selection, so the selected text (or one
            // overwritten character) is removed before the typed text goes in at that index.
            if (start + selectionLength <= formerValue.Length)
            {
                formerValue = formerValue.Remove(start, selectionLength);
            }
            // The candidate text is rebuilt exactly as it would look after the keystroke, so the
            // check sees the result rather than the single character; e.Text can hold more than
            // one character from an IME.
            formerValue = formerValue.Insert(start, textEntered);
            // Setting Handled drops the keystroke, so the box only ever holds text that matches
            // the frame-rate pattern, such as "12.5", "7." or "".
            if (!IsValidFrameRatePattern(formerValue))
            {
                e.Handled = true;
            }
        }

        // Lost Focus Eventhandler of framerate property
        public static void FrameRateLostFocusHandler(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            // AllowDecimalPoint allows no sign or thousands separator, so "-1" or "1,000" fail to
            // parse and fall back to the default index. The separator comes from the current
            // culture, matching what the pattern checks let in.
            bool isParsed = Double.TryParse(cmb.Text, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out var result);
            // Rounds to one decimal place, for example 12.46 becomes 12.5, before clamping.
            result = Math.Round(result, 1);
            if (!isParsed)
            {
                // If textbox is left empty or holds no valid number
                cmb.SelectedIndex = MaxLiveFrameRateDefaultIndex;
            }
            else
            {
                SetLiveFrameRateValue(cmb, result);
            }
        }

        public static void FrameRateLostFocusHandlerViewerSettings(object sender, RoutedEventArgs e)
        {
            var cmb = sender as ComboBox;
            bool isParsed = Double.TryParse(cmb.Text, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out var result);
            if (!isParsed)
            {
                // If textbox is left empty or holds no valid number
                cmb.SelectedIndex = MaxLiveFrameRateDefaultIndex;
            }
            else
            {
                result = Math.Round(result, 1);
                SetLiveFrameRateValueViewerSettings(cmb, result);
            }
        }

        // Valid Framerate Set for Live viewer input threshold values
        public static void SetLiveFrameRateValue(ComboBox cmbFrameRate, double value)
        {
            // Clamped to 0.1 to 30, so a value that passes the pattern, like "99", is shown as 30.
            if (value < MinFrameRate)
            {
                value = MinFrameRate;
            }
            if (value > MaxFrameRateLive)
            {
                value = MaxFrameRateLive;
            }
            String valString = value.ToString(CultureInfo.CurrentCulture);
            cmbFrameRate.Text = valString;
        }

        // Valid Framerate Set for viewer settings input threshold values
        public static void SetLiveFrameRateValueViewerSettings(ComboBox cmbFrameRate, double value)
        {
            // The lower bound here is 0.2, not 0.1; rounding happens first, so 0.14 becomes 0.1
            // and is then raised to 0.2.
            if (value < MinFrameRateViewerSettings)
            {
                value = MinFrameRateViewerSettings;
            }
            if (value > MaxFrameRateLive)
            {
                value = MaxFrameRateLive;
            }
            String valString = value.ToString(CultureInfo.CurrentCulture);
            cmbFrameRate.Text = valString;
        }

        // Valid Framerate Set for playback viewer input threshold values
        public static void SetFrameRateValue(ComboBox cmbFrameRate, double value)
        {
            if (value < MinFrameRate)
            {
                value = MinFrameRate;
            }
            if (value > MaxFrameRate)
            {
                value = MaxFrameRate;
            }
            String valString = value.ToString(CultureInfo.CurrentCulture);
            cmbFrameRate.Text = valString;
        }

        // Valid Framerate Set for Live start recording input threshold values
        public static double SetRecordingFrameRateValue(double value, bool isCheckBoxChecked)
        {
            // Rounding comes before clamping, so 30.04 rounds to 30.0 and stays inside the range.
            value = Math.Round(value, 1);

            if (value > MaxFrameRateLive)
            {
                value = MaxFrameRateLive;
            }
            else if (value < MinFrameRate)
            {
                value = MinFrameRate;
            }
            // When the checkbox is checked the rate is also capped at 10 after the normal clamp,
            // for example 25 becomes 10.
            if (isCheckBoxChecked && value > 10)
            {
                value = 10;
            }
            return value;
        }

        // Validation check for space on string
        public static Boolean HasWhiteSpace(string text)
        {
            Boolean result = false;
            // A null text throws ArgumentNullException; an empty text has no whitespace and
            // returns false.
            if (System.Text.RegularExpressions.Regex.IsMatch(text, Space))
            {
                result = true;
                SystemSounds.Beep.Play();
            }

            return result;
        }

        // Validation check for valid License Key Values
        public static Boolean IsValidLicenseKeyValues(string text)
        {
            Boolean result = true;
            if (!System.Text.RegularExpressions.Regex.IsMatch(text, LicenseKeys))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Checking for system number seperator as comma
        public static bool IsNumberDecimalSeparatorComma()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(",");
        }

        // Framerate pattern validation method
        private static Boolean IsValidFrameRatePattern(string frameRate)
        {
            var result = true;
            Regex regex;
            // Read on each call, so the pattern follows the current culture at the moment of
            // input.
            if (IsNumberDecimalSeparatorComma())
            {
                // For system number decimal separator is comma, allow comma
                regex = new Regex(FrameRatePatternComma);
            }
            else
            {
                regex = new Regex(FrameRatePattern);
            }
            if (!regex.IsMatch(frameRate))
            {
                result = false;
                SystemSounds.Beep.Play();
            }
            return result;
        }

        // Validation method for Framerate key operation(Delete,Backspace)
        private static Boolean IsInvalidFrameRateValue(TextBox cmbTextBox, Key key)
        {
            var isValueInvalid = false;
            var pastUpValue = cmbTextBox.Text;
            var startIndex = cmbTextBox.CaretIndex;
            var length = 1;
            if (cmbTextBox.SelectionLength != 0)
            {
                length = cmbTextBox.SelectionLength;
            }
            else if (key == Key.Back)
            {
                startIndex--;
            }
            // Delete at the end of the text or Backspace at position 0 removes nothing and is let
            // through.
            if (!(String.IsNullOrEmpty(pastUpValue)) && startIndex >= 0 && startIndex < cmbTextBox.Text.Length)
            {
                // Example: "12.5" with the caret at 3 and Backspace removes index 2 and gives
                // "125", which fails the two-digit limit, so the key is suppressed.
                pastUpValue = pastUpValue.Remove(startIndex, length);
                // An empty result is always allowed, so the whole value can be cleared; the
                // lost-focus handler then restores the default entry.
                if ((!(String.IsNullOrEmpty(pastUpValue))) && (!IsValidFrameRatePattern(pastUpValue)))
                {
                    isValueInvalid = true;
                }
            }
            return isValueInvalid;
        }
    }
}
