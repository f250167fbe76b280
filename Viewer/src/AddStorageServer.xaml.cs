/*
 * Collects a host, user name and password for a recording server, filters what may be typed or
 * pasted into the host and password boxes, and enables Add only when the fields hold text. On Add,
 * the input is checked, the server is pinged on the group's port, and its reported version is
 * tested for compatibility. Then the server is handed to the configuration-update controller set
 * through SetConfigUpdatingClientController. The submission itself runs in Update, which writes
 * its protocol error into a field that OnOkClick reads after the controller returns, so m_server
 * and m_error must be set before the callback. A static helper class maps weekday names to indexes
 * 0 through 6 and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using Viewer.Interfaces;
using SSC;

namespace Viewer
{   // class AddStorageServer
    /// <summary>
    /// Interaction logic for AddStorageServer.xaml
    /// </summary>
    public sealed partial class AddStorageServer : Window, IConfigChildWindow, IConfigUpdatingClient
    {   // AddStorageServer constructors
        #region constructors

        /// <summary>
        /// Builds the controls without a group ID, so m_ssgId and the configuration fields stay
        /// null.
        /// </summary>
        public AddStorageServer()
        {   // AddStorageServer()
            InitializeComponent();
            // Turning off the input method editor makes characters reach the PreviewTextInput
            // filters below as plain text input rather than through an input method composition.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlPasswordBoxPassword, false);
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlTextBoxHostNameorIP, false);
        }   // AddStorageServer()

        /// <summary>
        /// Binds the dialog to one server group: the ID selects the group's element from the shared
        /// configuration document and is kept for the port lookup and the final submission.
        /// </summary>
        public AddStorageServer(string ssgId)
        {   // AddStorageServer(string ssgId)
            // Only a non-empty ID leads to building the controls and reading the configuration;
            // for null or empty the constructor returns without doing either.
            if (!string.IsNullOrEmpty(ssgId))
            {
                InitializeComponent();

                this.m_docConfig = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
                XmlElement xmlRoot = this.m_docConfig.DocumentElement;
                // The XPath picks the first StorageServerGroupObject whose ID child equals ssgId;
                // if none matches, SelectSingleNode returns null and m_ssgObj is null.
                this.m_ssgObj = (XmlElement)xmlRoot.SelectSingleNode(
                    "/ConfigManager/Configuration/StorageServerGroupObject[ID='" + ssgId + "']");
                this.m_ssgId = ssgId;

                System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlPasswordBoxPassword, false);
                System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlTextBoxHostNameorIP, false);
            }
        }   // AddStorageServer(string ssgId)

        #endregion

        #region events

        /// <summary>
        /// Shared by the host box's TextChanged and the password box's PasswordChanged, so the Add
        /// button state is recomputed after each edit in either.
        /// </summary>
        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            // Host and user name are trimmed but the password is not, so a password of a single
            // space counts as present while a host of "   " keeps Add disabled.
            this.controlButtonAddNoDot.IsEnabled = !string.IsNullOrEmpty(controlPasswordBoxPassword.Password) &&
                !string.IsNullOrEmpty(controlTextBoxHostNameorIP.Text.Trim()) &&
                !string.IsNullOrEmpty(controlTextBoxUserName.Text.Trim());
        }

        /// <summary>
        /// Runs when Add is clicked or Enter is pressed, since the button is the default button.
        /// Order matters: local validation, then ping and compatibility, then submission through
        /// the controller; a stage that fails shows its message and leaves the dialog open for
        /// another try.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {   // OnOkClick(object sender, RoutedEventArgs e)
            //show the mouse waiting cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;

            // HasNoErrors shows its own message box on failure and resets the cursor to an arrow,
            // so nothing else is done here when it returns false.
            if (this.HasNoErrors())
            {   // if (this.HasNoErrors())
                VCM.VCM_StorageServer server = new VCM.VCM_StorageServer();

                //set Host
                server.Host = ViewerUIUtilities.ConvertToIPAddress(this.controlTextBoxHostNameorIP.Text);
                // The user name and password are passed as typed, untrimmed, while the host is
                // converted to an address first.
                server.User = this.controlTextBoxUserName.Text;
                server.Password = this.controlPasswordBoxPassword.Password;

                // check if the has a overlap or has two large cameras
                SSC_PingTimeInfo pingInfo = new SSC_PingTimeInfo();
                bool largeAspectRatio = false;
                bool overlapping = false;
                int errorCode = 0;
                string warningMsg = string.Empty;
                bool showMsgAndQuit = false;

                string ssgHost = string.Empty;
                Int32 ssgPort = 0;

                // Only the group's port is used below; the ping goes to the new server's host on
                // that port.
                SSC.SSC_SSGCommMngr.GetInstance().GetSSGHostAndPort(this.m_ssgId, ref ssgHost, ref ssgPort);

                // PingSS also fills m_version and the overlap and aspect-ratio flags that the
                // compatibility test needs. When the ping fails, the compatibility test is skipped
                // and the flow goes on to the submission.
                if (!SSC.SSC_Utilities.PingSS(server.Host, ssgPort, ref this.m_version, ref pingInfo, ref largeAspectRatio, ref overlapping))
                {
                    // Do nothing
                }
                else
                {
                    // showError is false so the test stays silent; this method shows its own
                    // incompatible-version message instead.
                    if (!SSC.SSC_SSGObject.IsSsgCompatible(
                                version: this.m_version,
                                hasOverlap: overlapping,
                                hasLargeAspectRatio: largeAspectRatio,
                                showError: false,
                                errorCode: out errorCode))
                    {
                        warningMsg = (string)Application.Current.FindResource("MsgIncompatibleStorageServerVersionError");
                        showMsgAndQuit = true;
                    }
                }

                // At this point only a failed compatibility test sets this, and the return keeps
                // the dialog open so the user can enter another server.
                if (showMsgAndQuit)
                {
                    MessageBox.Show(warningMsg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Cursor = null;
                    return;
                }

                // Without a controller the click ends here with no submission and the dialog stays
                // open.
                if (null == this.m_configUpdateController)
                {   // if (null == this.m_configUpdateController)
                    // Do nothing
                }   // if (null == this.m_configUpdateController)
                else
                {   // else if (null == this.m_configUpdateController)
                    // m_server is what Update submits, and m_error is reset so a code left from an
                    // earlier attempt cannot be mistaken for this one's.
                    this.m_server = server;
                    this.m_error = VCM.VCM_ProtocolError.VCM_NO_ERROR;

                    // Either a false return or any protocol error recorded in m_error counts as
                    // failure; for example, a callback returning true with m_error set to
                    // PROTOCOL_NOT_AUTHORIZED still shows the user-name-or-password message.
                    if (!this.m_configUpdateController.UpdateEventCallback(this, null) ||
                        VCM.VCM_ProtocolError.VCM_NO_ERROR != this.m_error)
                    {   // if (!this.m_configUpdateController.UpdateEventCallback(this, null) ||
                        // VCM.VCM_ProtocolError.VCM_NO_ERROR != this.m_error)
                        warningMsg = (string)Application.Current.FindResource("MsgUnexpectedError");

                        showMsgAndQuit = true;
                        // The generic message set above stays for any code the switch does not
                        // map, including PROTOCOL_NONE when the callback returned false.
                        switch (this.m_error)
                        {   // switch (this.m_error)
                            // The connection messages take the typed host text, not the converted
                            // address, as their format argument.
                            case VCM.VCM_ProtocolError.PROTOCOL_CONNECTION_REFUSED: warningMsg = string.Format((string)Application.Current.FindResource("MsgConnectionRefusedWhenAddingSS"), this.controlTextBoxHostNameorIP.Text); break;
                            case VCM.VCM_ProtocolError.PROTOCOL_COULD_NOT_CONNECT:
                            case VCM.VCM_ProtocolError.PROTOCOL_ALREADY_CONNECTED:
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER:
                            case VCM.VCM_ProtocolError.PROTOCOL_DEVICE_COUNT_EXCEEDED: warningMsg = string.Format((string)Application.Current.FindResource("MsgCannotEstablishedWhenAddingSS"), this.controlTextBoxHostNameorIP.Text); break;
                            case VCM.VCM_ProtocolError.HttpAuthenticationFailure: warningMsg = string.Format((string)Application.Current.FindResource("MsgIncorrectUserNameOrPassWord"), this.controlTextBoxHostNameorIP.Text); break;
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_DUPLICATE_SERVER: warningMsg = (string)Application.Current.FindResource("MsgStorageServerAlreadyAdded"); break;
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_USED_DIFFERENT_PROFILE: warningMsg = (string)Application.Current.FindResource("MsgStorageServerInAnotherGroup"); break;
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_ADD_SERVER:
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_DELETE_SERVER: warningMsg = (string)Application.Current.FindResource("MsgCannotAddStorageServer"); break;
                            case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_OPERATION_CANCELLED: warningMsg = string.Empty; showMsgAndQuit = false; this.Cursor = null; break;
                            default: break;
                        }   // switch (this.m_error)

                        if (showMsgAndQuit)
                        {   // if (showMsgAndQuit)
                            // The dialog stays open after this message, so the user can correct
                            // the input and click Add again.
                            MessageBox.Show(warningMsg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);

                            //restore the cursor to normal
                            this.Cursor = null;
                        }   // if (showMsgAndQuit)
                    }   // if (!this.m_configUpdateController.UpdateEventCallback(this, null) ||
                    else
                    {   // else if (!this.m_configUpdateController.UpdateEventCallback(this, null))
                        // Setting DialogResult closes a window shown with ShowDialog and hands
                        // true back to the caller; this is the only success path.
                        this.DialogResult = true;
                    }   // else if (!this.m_configUpdateController.UpdateEventCallback(this, null))
                }   // else if (null == this.m_configUpdateController)
            }   // if (this.HasNoErrors())
        }   // OnOkClick(object sender, RoutedEventArgs e)
        #endregion

        #region private function

        /// <summary>
        /// Checks the host and then the user name, stopping at the first failure so only one
        /// message box appears; the password is not checked here. Any exception, such as a missing
        /// string resource from FindResource, is caught and reported as false with no message.
        /// </summary>
        private bool HasNoErrors()
        {   // bool HasNoErrors()
            bool bReturn = true;
            try
            {   // try
                string msg;

                // The host must pass IsLabelInRange; its message is built from the MsgInvalidLabel
                // format with the host-field name inserted.
                if (!ViewerUIUtilities.IsLabelInRange(this.controlTextBoxHostNameorIP.Text))
                {   // if (!ViewerUIUtilities::IsLabelInRange(this->controlTextBoxHostNameorIP->Text))
                    msg = string.Format(
                        (string)Application.Current.FindResource("MsgInvalidLabel"),
                        Application.Current.FindResource("stringErrorMsgHostNameAndIp").ToString());
                    MessageBox.Show(msg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    bReturn = false;
                }   // if (!ViewerUIUtilities::IsLabelInRange(this->controlTextBoxHostNameorIP->Text))
                else if (!ViewerUIUtilities.IsAlphaNumeric(this.controlTextBoxUserName.Text, 1))
                {   // if (!ViewerUIUtilities::IsAlphaNumeric(this->controlTextBoxUserName->Text. 1))
                    msg = string.Format(
                        (string)Application.Current.FindResource("MsgInvalidCharacters"),
                        Application.Current.FindResource("stringErrorMsgUserName").ToString());
                    MessageBox.Show(msg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    bReturn = false;
                }   // if (!ViewerUIUtilities::IsAlphaNumeric(this->controlTextBoxUserName->Text. 1))
                else if (string.IsNullOrEmpty(this.controlTextBoxUserName.Text))
                {   // if (String.IsNullOrEmpty(this->controlTextBoxUserName->Text))
                    msg = string.Format(
                        (string)Application.Current.FindResource("MsgEmptyValue"),
                        Application.Current.FindResource("stringErrorMsgUserName").ToString());
                    MessageBox.Show(msg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    bReturn = false;
                }   // if (String.IsNullOrEmpty(this->controlTextBoxUserName->Text))

                //restore the cursor to normal
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }   // try
            catch
            {   // catch
                // When an exception is thrown, the cursor reset at the end of the try block is
                // skipped.
                bReturn = false;
            }   // catch

            return bReturn;
        }   // bool HasNoErrors()

        /// <summary>
        /// Wired to both the host box and the password box; selecting all on focus lets a new value
        /// replace the old one by typing.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {   // OnGotFocus(object sender, RoutedEventArgs e)

            TextBox textBox = sender as TextBox;
            if (null != textBox)
            {   // if (null != textBox)
                textBox.SelectAll();
            }   // if (null != textBox)
            else
            {   // else if (null != textBox)
                // PasswordBox does not derive from TextBox, so a second cast is needed for the
                // password field.
                PasswordBox passwordBox = sender as PasswordBox;

                // Select all of the texts in the control
                if (null != passwordBox)
                {   // if (null != passwordBox)
                    passwordBox.SelectAll();
                }   // if (null != passwordBox)
            }   // else if (null != textBox)
        }   // OnGotFocus(object sender, RoutedEventArgs e)

        /// <summary>
        /// Setting Handled drops the typed text before it reaches the box; validation sees only the
        /// newly typed text, not the whole resulting value.
        /// </summary>
        private void OnHostNameOrIPPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!InputValidator.IsValidHostnameOrIPAddress(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Validates pasted text as a whole, mirroring the per-keystroke filter; CancelCommand
        /// stops the paste so the box keeps its old content.
        /// </summary>
        private void OnHostNameOrIPPastingHandler(object sender, DataObjectPastingEventArgs e)
        {   // OnHostNameOrIPPastingHandler(object sender, DataObjectPastingEventArgs e)
            // Pastes without a text format are neither checked nor cancelled.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {   // if (e.DataObject.GetDataPresent(typeof(String)))
                String copyPastedText = (string)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsValidHostnameOrIPAddress(copyPastedText))
                {   // if (!InputValidator.IsValidHostnameOrIPAddress(copyPastedText))
                    e.CancelCommand();
                }   // if (!InputValidator.IsValidHostnameOrIPAddress(copyPastedText))
            }   // if (e.DataObject.GetDataPresent(typeof(String)))
        }   // OnHostNameOrIPPastingHandler(object sender, DataObjectPastingEventArgs e)

        /// <summary>
        /// Shared by the host and password boxes; because this runs in the preview phase, a key
        /// that KeyDownHandler marks handled never reaches the box.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {   // OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)

            // Invoke the function to do 'paste' key input validation.
            InputValidator.KeyDownHandler(e);
        }   // OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)

        /// <summary>
        /// Same paste check as for the host box, but using the character rule applied to typed
        /// password input.
        /// </summary>
        private void PasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {   // if (e.DataObject.GetDataPresent(typeof(String)))
                String copyPastedText = (string)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsAlpanumericUnderscore(copyPastedText))
                {   // if (!InputValidator.IsAlpanumericUnderscore(copyPastedText))
                    e.CancelCommand();
                }   // if (!InputValidator.IsAlpanumericUnderscore(copyPastedText))
            }   // if (e.DataObject.GetDataPresent(typeof(String)))
        }

        /// <summary>
        /// Keeps typed password characters to the same set that pastes must satisfy, so both ways
        /// into the box follow one rule.
        /// </summary>
        private void OnPasswordPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!InputValidator.IsAlpanumericUnderscore(e.Text))
            {
                e.Handled = true;
            }
        }

        #endregion

        #region IConfigChildWindow Members

        /// <summary>
        /// Update the value
        /// </summary>
        /// <returns>True, if successful. Otherwise return false</returns>
        public bool Update()
        {   // bool Update()
            // Submits m_server to group m_ssgId; the out parameter writes straight into m_error,
            // which OnOkClick reads after the controller callback returns.
            return VCM.VCM_ConfigMngr.GetInstance().AddStorageServer(this.m_ssgId, this.m_server, out this.m_error);
        }   // bool Update()

        #endregion

        #region IConfigUpdatingClient Members

        /// <summary>
        /// Set the controller of updating the configuration data
        /// </summary>
        /// <param name="value">The controller of updating the configuration data</param>
        public void SetConfigUpdatingClientController(Viewer.Interfaces.IConfigUpdateController value)
        {   // void SetConfigUpdatingClientController(IConfigUpdateController value)
            // Must be set before Add is clicked; with no controller, OnOkClick never submits.
            this.m_configUpdateController = value;
        }   // void SetConfigUpdatingClientController(IConfigUpdateController value)

        #endregion

        #region IConfigChildWindow Members

        /// <summary>
        /// The parent window which is a IConfigRootParentWindow type
        /// </summary>
        /// <param name="value">The parent window which is a IConfigRootParentWindow type</param>
        public void SetRootParentWindow(Viewer.Interfaces.IConfigRootParentWindow value)
        {   // void SetRootParentWindow(IConfigRootParentWindow value)
            this.m_rootParentWindow = value;
        }   // void SetRootParentWindow(IConfigRootParentWindow value)

        #endregion


        #region private variables

        /// <summary>
        /// Set by the ID constructor from the shared configuration document; null when the
        /// parameterless constructor is used.
        /// </summary>
        private System.Xml.XmlElement m_ssgObj;
        private string m_ssgId;

        private VCM.VCM_StorageServer m_server;
        /// <summary>
        /// Filled by PingSS and passed to the compatibility test; stays null until a ping has run.
        /// </summary>
        private string m_version;
        /// <summary>
        /// PROTOCOL_NONE means no error; it is reset before each submission.
        /// </summary>
        private VCM.VCM_ProtocolError m_error = VCM.VCM_ProtocolError.VCM_NO_ERROR;
        private Viewer.Interfaces.IConfigUpdateController m_configUpdateController;
        private Viewer.Interfaces.IConfigRootParentWindow m_rootParentWindow;
        private XmlDocument m_docConfig;
        #endregion
    }   // class AddStorageServer
}   // Viewer

namespace Viewer
{
    /// <summary>
    ///  Provides functions to convert schedule day values into their corresponding display values and back.
    /// </summary>
    public static class ScheduleValueConverters
    {
        /// <summary>
        /// Maps an exact, case-sensitive English weekday name to its index, Monday 0 through Sunday
        /// 6; for example, "Wednesday" gives 2, while "wednesday" or an empty string falls to the
        /// default.
        /// </summary>
        public static Int32 GetDayOfWeek(string day)
        {
            switch (day)
            {   // switch(day)
                case "Monday":
                    return 0;
                case "Tuesday":
                    return 1;
                case "Wednesday":
                    return 2;
                case "Thursday":
                    return 3;
                case "Friday":
                    return 4;
                case "Saturday":
                    return 5;
                case "Sunday":
                    return 6;
                // -1 marks an unknown name, so callers can test for a negative result.
                default:
                    return -1;
            }   // switch(day)
        }

        /// <summary>
        /// Inverse of GetDayOfWeek for 0 through 6, so GetStrDayOfWeek(GetDayOfWeek("Friday"))
        /// returns "Friday" via index 4.
        /// </summary>
        public static string GetStrDayOfWeek(int day)
        {
            switch (day)
            {   // switch(day)
                case 0:
                    return "Monday";
                case 1:
                    return "Tuesday";
                case 2:
                    return "Wednesday";
                case 3:
                    return "Thursday";
                case 4:
                    return "Friday";
                case 5:
                    return "Saturday";
                case 6:
                    return "Sunday";
                case 7:
                    return "Monday";
                // Values not listed, such as -1 from an unknown name, yield an empty string rather
                // than an exception.
                default:
                    return string.Empty;
            }   // switch(day)
        }
    }
}
