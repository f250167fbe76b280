/*
 * Edits the outgoing mail server part of one storage server group's event settings. The
 * constructor finds the group's EventSettings by ID in the VCM_ConfigMngr configuration. It copies
 * the SMTP server, the port and whichever authentication element is present into the controls,
 * then runs OnAuthenticationSelectionChanged to enable the matching fields and set the OK button.
 * Input handlers filter what may be typed or pasted, and lost-focus handlers fill in and normalize
 * the ports. On OK the server names are validated and a new EmailServerSettings element is built
 * into a fresh clone of EventSettings held in m_modifiedSettings; the update controller is then
 * asked to save, and Update sends that clone to ModifyConfig and closes the dialog on success.
 */
using System;
using System.Net.Sockets;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Xml;
using VCM;
using Viewer.Interfaces;
using System.Runtime.Remoting;

namespace Viewer
{
	public sealed partial class MailServerSettings : Window, IConfigChildWindow, IConfigUpdatingClient
	{
        #region Data
        /// <summary>
        /// Defaults written into an empty port box: 25 for SMTP when that box loses focus, and 110
        /// for POP when its box loses focus or when POP before SMTP is selected while the box is
        /// empty.
        /// </summary>
        private const string DefaultSmtpPortNumber = "25";
        private const string DefaultPopPortNumber = "110";
        /// <summary>
        /// Group ID used both to find the group's config node and as the key passed to
        /// ModifyConfig; it stays null when the constructor is given a null or empty ID.
        /// </summary>
        private string m_ssgId;
		/// <summary>
		/// Set through SetConfigUpdatingClientController; OnOkClick asks it to save only when it is
		/// not null.
		/// </summary>
		private IConfigUpdateController m_configUpdateController;
		private IConfigRootParentWindow m_rootParentWindow;
		/// <summary>
		/// The edited clone of the group's EventSettings, built by OnOkClick and passed by Update
		/// to ModifyConfig. It is null until OK has built it, so Update relies on OnOkClick having
		/// run first.
		/// </summary>
		private XmlNode m_modifiedSettings = null;
		/// <summary>
		/// Reset in Update and then filled by ModifyConfig through its ref parameter; OnOkClick
		/// shows a message for it only when the save callback returns false and this value is no
		/// longer VCM_NO_PROTOCOL_ERROR.
		/// </summary>
		private VCM_ProtocolError m_protocolError = VCM_ProtocolError.VCM_NO_ERROR;
		/// <summary>
		/// Result of the last Update call: cleared at its start and set true only after
		/// ModifyConfig succeeds.
		/// </summary>
		private bool m_statusUpdate = false;
        #endregion Data

        #region Constructor
        public MailServerSettings(string ssgId)
		{
			InitializeComponent();
            // Turns the input method editor off for the server, port, user name and password
            // fields, so composed IME text is not entered into them.
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxSMTPUserName, false);
            InputMethod.SetIsInputMethodEnabled(this.controlPasswordBoxEmailServerPassword, false);
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxSMTPServer, false);
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxPOPServer, false);
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxPOPPort, false);
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxSMTPPort, false);

            // Populate the email server settings.
            if (!string.IsNullOrEmpty(ssgId)) 
            {
				// Any failure while reading leaves the remaining controls at their XAML defaults,
				// and the dialog still opens.
				try
				{
                    m_ssgId = ssgId;

                    VCM_ConfigMngr configManager = VCM_ConfigMngr.GetInstance();
					XmlNode ssgConfigNode = configManager.GetSsgConfigNode(m_ssgId);

					if (ssgConfigNode != null)
					{
						// ToXPathLiteral quotes the ID so that an ID containing quote marks still
						// forms a valid XPath predicate; descendant:: finds the group object at
						// any depth under the group's config node.
						XmlNode ssgNode = ssgConfigNode.SelectSingleNode("descendant::StorageServerGroupObject[ID=" + ToXPathLiteral(m_ssgId) + "]");

                        if (ssgNode != null)
                        {
                            // Clone the event settings node.
                            XmlNode eventSettings = ssgNode.SelectSingleNode("EventSettings").Clone();

                            if (eventSettings != null)
                            {
                                // Reads go to the clone, so nothing here changes the live
                                // configuration; a missing EmailServerSettings element leaves
                                // every field empty.
                                XmlNode emailServerSettings = eventSettings.SelectSingleNode("EmailServerSettings");

                                if (emailServerSettings != null)
                                {
                                    XmlNode smtpServer = emailServerSettings.SelectSingleNode("SMTPServer");
                                    XmlNode port = emailServerSettings.SelectSingleNode("Port");

                                    // Populate common fields.
                                    if(smtpServer != null)
                                    {
                                        controlTextBoxSMTPServer.Text = smtpServer.InnerText;
                                    }

                                    if (port != null)
                                    {
                                        controlTextBoxSMTPPort.Text = port.InnerText;
                                    }

                                    // Select the appropriate authentication type.
                                    if (emailServerSettings.SelectSingleNode("AuthenticationNone") != null)
                                    {
                                        // Combo box indexes follow the XAML item order: 0 None, 1
                                        // POP before SMTP, 2 SMTP AUTH. The elements are tried in
                                        // that order, so if several were present the first one
                                        // wins; when none is present the box keeps no selection
                                        // (index -1).
                                        controlComboBoxAuthentication.SelectedIndex = 0;
                                    }
                                    else
                                    {

                                        if (emailServerSettings.SelectSingleNode("POPBeforeSMTP") != null)
                                        {
                                            // Setting the index fires SelectionChanged before the
                                            // POP fields below are filled, which may put the
                                            // default 110 into the POP port; a stored Port element
                                            // then overwrites it.
                                            controlComboBoxAuthentication.SelectedIndex = 1;
                                            XmlNode popB4SMTP = emailServerSettings.SelectSingleNode("POPBeforeSMTP");

                                            if (popB4SMTP != null)
                                            {
                                                // The user name and password boxes are shared by
                                                // both authentication types, so each branch fills
                                                // the same two controls.
                                                XmlNode mailServerUserName = popB4SMTP.SelectSingleNode("MailServerUserName");
                                                XmlNode popServer = popB4SMTP.SelectSingleNode("POPServer");
                                                XmlNode popPort = popB4SMTP.SelectSingleNode("Port");
                                                XmlNode popPassword = popB4SMTP.SelectSingleNode("Password");

                                                if (mailServerUserName != null)
                                                {
                                                    controlTextBoxSMTPUserName.Text = mailServerUserName.InnerText;
                                                }

                                                if (popServer != null)
                                                {
                                                    controlTextBoxPOPServer.Text = popServer.InnerText;
                                                }

                                                if (popPort != null)
                                                {
                                                    controlTextBoxPOPPort.Text = popPort.InnerText;
                                                }

                                                if (popPassword != null)
                                                {
                                                    controlPasswordBoxEmailServerPassword.Password = popPassword.InnerText;
                                                }
                                            }
                                        }
                                        else if (emailServerSettings.SelectSingleNode("SMTPAuth") != null)
                                        {
                                            controlComboBoxAuthentication.SelectedIndex = 2;
                                            XmlNode smtpAuth = emailServerSettings.SelectSingleNode("SMTPAuth");

                                            if (smtpAuth != null)
                                            {
                                                XmlNode smtpUserName = smtpAuth.SelectSingleNode("MailServerUserName");
                                                XmlNode smtpPassword = smtpAuth.SelectSingleNode("Password");

                                                if (smtpUserName != null)
                                                {
                                                    controlTextBoxSMTPUserName.Text = smtpUserName.InnerText;
                                                }

                                                if (smtpPassword != null)
                                                {
                                                    controlPasswordBoxEmailServerPassword.Password = smtpPassword.InnerText;
                                                }
                                            }
                                        }
                                    }
                                    // Runs the handler again after every field is loaded, so the
                                    // enabled states and the OK button reflect the loaded text.
                                    // With no selection neither branch in the handler matches,
                                    // which leaves user name and password enabled and the POP
                                    // fields disabled.
                                    OnAuthenticationSelectionChanged(null, null);
                                }
                            }
                        }
					}
				}
				catch {}
			}
        }
        #endregion Constructor

        #region Events handlers
        /// <summary>
        /// Validates the server names, then rebuilds the email server part on a fresh clone of the
        /// group's EventSettings and hands it to the update controller. The dialog stays open when
        /// validation fails or any exception is thrown; closing on success happens in Update.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (HasNoErrors())
            {
                try
                {
                    VCM_ConfigMngr configManager = VCM_ConfigMngr.GetInstance();
                    XmlNode ssgConfigNode = configManager.GetSsgConfigNode(m_ssgId);

                    if (ssgConfigNode != null)
                    {
                        XmlNode ssgNode = ssgConfigNode.SelectSingleNode("descendant::StorageServerGroupObject[ID=" + ToXPathLiteral(m_ssgId) + "]");

                        if (ssgNode != null)
                        {
                            // Clone the event settings node.
                            m_modifiedSettings = ssgNode.SelectSingleNode("EventSettings").Clone();

                            if (m_modifiedSettings != null)
                            {
                                // Edits go to the clone held in m_modifiedSettings; the live
                                // configuration changes only when Update passes it to
                                // ModifyConfig.
                                XmlNode emailServerSettings = m_modifiedSettings.SelectSingleNode("EmailServerSettings");

                                if (emailServerSettings != null)
                                {
                                    XmlNode eventSourcesNode = CreateEmailServerSettingsNode();

                                    if (eventSourcesNode != null)
                                    {
                                        // Copies only the children, so the existing
                                        // EmailServerSettings element keeps its place among its
                                        // siblings while its content is replaced.
                                        emailServerSettings.InnerXml = eventSourcesNode.InnerXml;
                                    }
                                }
                                else
                                {
                                    XmlNode eventSourcesNode = CreateEmailServerSettingsNode();
                                    if (eventSourcesNode != null)
                                    {
                                        // The new element is placed before EventPriorities; when
                                        // that element is absent the reference is null, and
                                        // InsertBefore then appends at the end.
                                        XmlNode newLogEvents = m_modifiedSettings.SelectSingleNode("EventPriorities");
                                        m_modifiedSettings.InsertBefore(eventSourcesNode, newLogEvents);
                                    }
                                }

                                // An error is shown only when the controller exists, its callback
                                // reports failure and a protocol error was recorded; a false
                                // result with VCM_NO_PROTOCOL_ERROR shows nothing.
                                if ((m_configUpdateController != null) && !m_configUpdateController.UpdateEventCallback(this, null) && (m_protocolError != VCM_ProtocolError.VCM_NO_ERROR))
                                {
                                    ViewerUIUtilities.DisplayError(m_protocolError);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Wraps a value as an XPath 1.0 string literal, which has no escape for quotes. For
        /// example, abc gives 'abc' and a'b gives "a'b". The value a"b'c contains both kinds, so
        /// each apostrophe becomes its own double-quoted piece: concat('a"b',"'",'c'). Null is
        /// treated as empty and gives ''.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Puts the cursor in the SMTP server box when the window opens.
        /// </summary>
        private void OnMailServerSettingsLoaded(object sender, EventArgs e)
        {
            this.controlTextBoxSMTPServer.Focus();
        }

        /// <summary>
        /// Builds a detached EmailServerSettings element in the configuration DOM from the current
        /// field values: SMTPServer and Port, then one authentication child chosen by the combo box
        /// index. For SMTP AUTH the result holds SMTPServer, Port and SMTPAuth, with
        /// MailServerUserName and Password inside it. Returns null if anything throws, and
        /// OnOkClick then leaves the clone unchanged.
        /// </summary>
        private XmlNode CreateEmailServerSettingsNode()
        {
            try
            {
                VCM_ConfigMngr configManager = VCM_ConfigMngr.GetInstance();

                XmlDocument doc = configManager.XmlConfigDOM;
                XmlNode emailServerSettings = doc.CreateNode(XmlNodeType.Element, "EmailServerSettings", string.Empty);

                if (emailServerSettings != null)
                {
                    XmlNode smtpServer = doc.CreateNode(XmlNodeType.Element, "SMTPServer", string.Empty);
                    XmlNode port = doc.CreateNode(XmlNodeType.Element, "Port", string.Empty);
                    smtpServer.InnerText = controlTextBoxSMTPServer.Text;
                    port.InnerText = controlTextBoxSMTPPort.Text;
                    emailServerSettings.AppendChild(smtpServer);
                    emailServerSettings.AppendChild(port);

                    // With no selection (index -1) no case matches, and the element holds only the
                    // server and the port.
                    switch (controlComboBoxAuthentication.SelectedIndex)
                    {
                        case 0:
                            XmlNode authenticationNoneNode = doc.CreateNode(XmlNodeType.Element, "AuthenticationNone", string.Empty);
                            emailServerSettings.AppendChild(authenticationNoneNode);
                            break;

                        case 1:
                            XmlNode popB4SmtpNode = doc.CreateNode(XmlNodeType.Element, "POPBeforeSMTP", string.Empty);

                            XmlNode popServerNode = doc.CreateNode(XmlNodeType.Element, "POPServer", string.Empty);
                            XmlNode portNode = doc.CreateNode(XmlNodeType.Element, "Port", string.Empty);
                            XmlNode mailServerUserNameNode = doc.CreateNode(XmlNodeType.Element, "MailServerUserName", string.Empty);
                            XmlNode popPasswordNode = doc.CreateNode(XmlNodeType.Element, "Password", string.Empty);
                            popServerNode.InnerText = controlTextBoxPOPServer.Text;
                            portNode.InnerText = controlTextBoxPOPPort.Text;
                            // The user name is trimmed but the password is stored exactly as
                            // typed. This matches OnTextChanged, which treats an all-space user
                            // name as empty but accepts any non-empty password.
                            mailServerUserNameNode.InnerText = controlTextBoxSMTPUserName.Text.Trim();
                            popPasswordNode.InnerText = controlPasswordBoxEmailServerPassword.Password;
                            popB4SmtpNode.AppendChild(popServerNode);
                            popB4SmtpNode.AppendChild(portNode);
                            popB4SmtpNode.AppendChild(mailServerUserNameNode);
                            popB4SmtpNode.AppendChild(popPasswordNode);
                            emailServerSettings.AppendChild(popB4SmtpNode);

                            break;

                        case 2:
                            XmlNode smtpAuthNode = doc.CreateNode(XmlNodeType.Element, "SMTPAuth", string.Empty);

                            XmlNode smtpServerUserNameNode = doc.CreateNode(XmlNodeType.Element, "MailServerUserName", string.Empty);
                            XmlNode smtpPasswordNode = doc.CreateNode(XmlNodeType.Element, "Password", string.Empty);
                            smtpServerUserNameNode.InnerText = controlTextBoxSMTPUserName.Text.Trim();
                            smtpPasswordNode.InnerText = controlPasswordBoxEmailServerPassword.Password;
                            smtpAuthNode.AppendChild(smtpServerUserNameNode);
                            smtpAuthNode.AppendChild(smtpPasswordNode);
                            emailServerSettings.AppendChild(smtpAuthNode);
                            break;
                    }
                }

                return emailServerSettings;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns true when each checked server field holds either an IP address or text that
        /// passes IsLabelInRange. Otherwise it shows a resource-based message for the first bad
        /// field and returns false, so only one message appears per OK click.
        /// </summary>
        private bool HasNoErrors()
        {
            string str;
            // validate SMTP server field
            if (!ViewerUIUtilities.IsValidIpAddress(controlTextBoxSMTPServer.Text))
            {
                if (!ViewerUIUtilities.IsLabelInRange(controlTextBoxSMTPServer.Text))
                {
                    str = string.Format((string)Application.Current.FindResource("MsgInvalidLabel"), Application.Current.FindResource("stringErrorMsgSmtpServer").ToString());
                    System.Windows.MessageBox.Show(str, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            // if POP server is specified, validate POP server field.
            if (!ViewerUIUtilities.IsValidIpAddress(controlTextBoxPOPServer.Text) && controlTextBoxPOPPort.IsEnabled)
            {
                // The POP port box is enabled only for POP before SMTP, so for the other
                // authentication types the POP server text is not checked at all.
                if (!ViewerUIUtilities.IsLabelInRange(controlTextBoxPOPServer.Text) && controlTextBoxPOPPort.IsEnabled)
                {
                    str = string.Format((string)Application.Current.FindResource("MsgInvalidLabel"), Application.Current.FindResource("stringErrorMsgPopServer").ToString());
                    System.Windows.MessageBox.Show(str, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resets to the SMTP AUTH layout (user name and password on, POP fields off), then adjusts
        /// it. None also turns off user name and password, while POP before SMTP turns the POP
        /// fields on and fills an empty POP port with 110. The constructor also calls this with
        /// null arguments.
        /// </summary>
        private void OnAuthenticationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controlTextBoxSMTPUserName.IsEnabled = true;
            this.controlPasswordBoxEmailServerPassword.IsEnabled = true;
            this.controlTextBoxPOPServer.IsEnabled = false;
            this.controlTextBoxPOPPort.IsEnabled = false;
            if (controlComboBoxAuthentication.SelectedIndex == 0)
            {
                this.controlTextBoxSMTPUserName.IsEnabled = false;
                this.controlPasswordBoxEmailServerPassword.IsEnabled = false;
            }
            else if (controlComboBoxAuthentication.SelectedIndex == 1)
            {
                this.controlTextBoxPOPServer.IsEnabled = true;
                this.controlTextBoxPOPPort.IsEnabled = true;
                if (string.Compare(this.controlTextBoxPOPPort.Text, string.Empty) == 0)
                {
                    this.controlTextBoxPOPPort.Text = DefaultPopPortNumber;
                }
            }
            // The enabled states decide which fields OnTextChanged requires, so the OK button is
            // recomputed after every change; switching from None to POP before SMTP with an empty
            // POP server, for example, disables OK.
            OnTextChanged(null, null);
        }

        /// <summary>
        /// Selects the whole content of a text or password box on focus, so typing replaces the old
        /// value; other senders are ignored.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (null == tb)
            {
                PasswordBox pb = sender as PasswordBox;
                if (null != pb)
                {
                    pb.SelectAll();
                }
            }
            else
            {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Marking the event handled drops any typed text that InputValidator.IsNumeric rejects
        /// before it reaches the port box.
        /// </summary>
        private void OnPortPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Cancels a paste whose text IsNumeric rejects, so pasting cannot get past the typing
        /// filter; a paste with no string data is not cancelled.
        /// </summary>
        private void OnPortPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string pasteText = (String)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsNumeric(pasteText))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// This functions check for blank fields to
        /// enable or disable OK button The logic varies
        /// depending on the authentication type.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            // The null check keeps the handler harmless if it runs before the OK button field is
            // assigned.
            if (null != this.controlButtonOk)
            {
                // The mode is read from the enabled states set by
                // OnAuthenticationSelectionChanged: POP server on means POP before SMTP, user name
                // on means SMTP AUTH or no selection, and neither means None.
                if (controlTextBoxPOPServer.IsEnabled)   // POP Before SMTP
                {
                    // Every field must be non-empty, and the user name also fails when it holds
                    // only spaces, while a password made of spaces is accepted.
                    if (string.IsNullOrEmpty(controlTextBoxSMTPServer.Text) || string.IsNullOrEmpty(controlTextBoxSMTPPort.Text) ||
                        InputValidator.IsEmptyOrContainsAllSpaces(controlTextBoxSMTPUserName.Text) || string.IsNullOrEmpty(controlPasswordBoxEmailServerPassword.Password) ||
                        string.IsNullOrEmpty(controlTextBoxPOPServer.Text) || string.IsNullOrEmpty(controlTextBoxPOPPort.Text)) 
                    {
                        this.controlButtonOk.IsEnabled = false;
                    }
                    else
                    {
                        this.controlButtonOk.IsEnabled = true;
                    }
                }
                else if (controlTextBoxSMTPUserName.IsEnabled)   // SMTP Auth
                {
                    if (string.IsNullOrEmpty(controlTextBoxSMTPServer.Text) || string.IsNullOrEmpty(controlTextBoxSMTPPort.Text) ||
                        InputValidator.IsEmptyOrContainsAllSpaces(controlTextBoxSMTPUserName.Text) || string.IsNullOrEmpty(controlPasswordBoxEmailServerPassword.Password))
                    {
                        this.controlButtonOk.IsEnabled = false;
                    }
                    else
                    {
                        this.controlButtonOk.IsEnabled = true;
                    }
                }
                else // None
                {
                    // None needs only a server and a port.
                    if (string.IsNullOrEmpty(controlTextBoxSMTPServer.Text) || string.IsNullOrEmpty(controlTextBoxSMTPPort.Text))
                    {
                        this.controlButtonOk.IsEnabled = false;
                    }
                    else
                    {
                        this.controlButtonOk.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels a paste into the password box when IsValidCameraPassword rejects the text;
        /// OnPasswordPreviewTextInput applies the same check to typed text.
        /// </summary>
        private void PasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string pasteText = (String)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsValidCameraPassword(pasteText))
                {
                    e.CancelCommand();
                }
            }
        }

        private void OnPasswordPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!InputValidator.IsValidCameraPassword(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// An empty POP port gets the default 110; otherwise a parsed number goes through
        /// ConfigUtilities.GetMinMaxPortNumber and the returned value is written back. Text that
        /// int.TryParse rejects, such as 99999999999, which overflows an int, is left as it is.
        /// </summary>
        private void OnPopPortTxtboxLostFocus(Object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(controlTextBoxPOPPort.Text))
            {
                this.controlTextBoxPOPPort.Text = DefaultPopPortNumber;
            }
            else
            {
                int temp;
                if (int.TryParse(this.controlTextBoxPOPPort.Text, out temp))
                {
                    temp = ConfigUtilities.GetMinMaxPortNumber(temp);
                    this.controlTextBoxPOPPort.Text = temp.ToString();
                }
            }
        }

        /// <summary>
        /// Same rule for the SMTP port with 25 as the default; writing the default fires
        /// TextChanged, which re-enables OK if the other required fields are filled.
        /// </summary>
        private void OnSmtpPortTxtboxLostFocus(Object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(controlTextBoxSMTPPort.Text))
            {
                this.controlTextBoxSMTPPort.Text = DefaultSmtpPortNumber;
            }
            else
            {
                int temp;
                if (int.TryParse(this.controlTextBoxSMTPPort.Text, out temp))
                {
                    temp = ConfigUtilities.GetMinMaxPortNumber(temp);
                    this.controlTextBoxSMTPPort.Text = temp.ToString();
                }
            }
        }

        /// <summary>
        /// Server boxes accept only typed text that IsValidCameraHostnameOrIPAddress allows; the
        /// paste handler below checks pasted text the same way.
        /// </summary>
        private void OnServerPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!InputValidator.IsValidCameraHostnameOrIPAddress(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnServerPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string pasteText = (String)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsValidCameraHostnameOrIPAddress(pasteText))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Key presses in the server boxes are handed to InputValidator.KeyDownHandler, while the
        /// port boxes use NumericKeyDownHandler instead.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.KeyDownHandler(e);
        }

        private void OnPortPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.NumericKeyDownHandler(sender, e);
        }

        /// <summary>
        /// Username pastes and typing are both checked with IsValidMailServerUsername; rejected
        /// pastes are cancelled and rejected typing is dropped.
        /// </summary>
        private void UserNamePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string pasteText = (String)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText);
                if (!InputValidator.IsValidMailServerUsername(pasteText))
                {
                    e.CancelCommand();
                }
            }
        }

        private void OnUserNamePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!InputValidator.IsValidMailServerUsername(e.Text))
            {
                e.Handled = true;
            }
        }

        #endregion Events handlers

        #region IConfigUpdatingClient Members
        /// <summary>
        /// Saves m_modifiedSettings for the group through ModifyConfig, which reports failures in
        /// m_protocolError. On success the dialog result is set true and the window closes. On
        /// failure the window stays open and false is returned, leaving the error for OnOkClick to
        /// show.
        /// </summary>
        public bool Update()
        {
            m_statusUpdate = false;
            m_protocolError = VCM_ProtocolError.VCM_NO_ERROR;

            VCM_ConfigMngr configManager = VCM_ConfigMngr.GetInstance();
            if (configManager.ModifyConfig(m_ssgId, m_modifiedSettings, out m_protocolError))
            {
                DialogResult = true;
                m_statusUpdate = true;
                Close();
            }

            return m_statusUpdate;
        }

        /// <summary>
        /// The controller is what OnOkClick calls to save; without it, OK builds the new settings
        /// but saves nothing.
        /// </summary>
        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }

        #endregion
    }
}
