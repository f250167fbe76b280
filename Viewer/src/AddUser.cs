/*
 * Collects a new user's name, password, password confirmation and group for one storage server
 * group, and passes the user to the config manager. The constructor taking an ID binds the group
 * combo box through a static XmlDataProvider over the config DOM, filtered by FilterGroupsBySSG to
 * groups under that storage server group; closing the window tears the binding down. Typing and
 * pasting are screened as they happen, and OnTextChanged enables OK only when all three fields
 * hold text. OnOkClick validates through HasNoErrors, builds a VCM_User into m_user and asks the
 * update controller to apply it, while Update adds m_user through the config manager.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Xml;
using VCM;
using Viewer.Interfaces;
using System.Windows.Input;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for AddUser.xaml
    /// </summary>
    public sealed partial class AddUser : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region Fields

        /// <summary>
        /// ID of the storage server group the user joins; the group filter, the duplicate-name
        /// check and Update all use it.
        /// </summary>
        string                      m_ssgId;                     // Need to know to set the appropriate filters
        /// <summary>
        /// Static, so every AddUser instance shares one provider; each binding constructor replaces
        /// its Document and XPath, and ClearBinding empties them again on close.
        /// </summary>
        private static XmlDataProvider m_xmlDataProvGroups = null;// Binding source for groups
        CollectionViewSource        m_srcViewGroups;             // The filtered version of the groups binding source
        VCM_ConfigMngr              m_configMngr = null;         // Config manager singleton
        /// <summary>
        /// Holds the user built in OnOkClick until Update hands it to the config manager.
        /// </summary>
        VCM_User                    m_user;
        /// <summary>
        /// While this is null, OK still validates but neither stores the user nor closes the
        /// dialog.
        /// </summary>
        IConfigUpdateController     m_configUpdateController = null;
        IConfigRootParentWindow     m_rootParentWindow = null;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="AddUser"/> class.
        /// </summary>
        public AddUser()
        {
            InitializeComponent();
            // The parameterless constructor only disables input methods; it sets up no group
            // binding, filter or storage server group ID.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBox, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxConfirm, false);
        }//end ctor

        /// <summary>
        /// The provider yields every GroupName element in the config DOM. The collection view
        /// filters them, and the combo box shows the filtered view through a one-way binding.
        /// </summary>
        public AddUser(string ssgId)
	    {
            InitializeComponent();
            
            // Bind the group combobox
            XmlDocument xmlConfigDOM =
                ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
            Binding groupBinding = new Binding();
            m_srcViewGroups = new System.Windows.Data.CollectionViewSource();

            // Created by the first dialog that needs it and reused by later ones, because the
            // field is static.
            if (m_xmlDataProvGroups == null)
            {
                m_xmlDataProvGroups = new System.Windows.Data.XmlDataProvider();
            }

            m_srcViewGroups.Source = m_xmlDataProvGroups;
            m_xmlDataProvGroups.Document = xmlConfigDOM;

            // Items are GroupName elements rather than GroupObject elements, which is why
            // FilterGroupsBySSG and OnOkClick step up through ParentNode.
            m_xmlDataProvGroups.XPath =
                "/ConfigManager/Configuration/GroupObject/GroupName";

            // Create the binding
            groupBinding.Source = m_srcViewGroups;
            groupBinding.Mode = BindingMode.OneWay;
            controlComboBoxGroup.SetBinding(ItemsControl.ItemsSourceProperty, groupBinding);

            // The ID is stored before the Filter handler is attached, because that handler
            // compares each group against it.
            m_ssgId = ssgId;
            m_srcViewGroups.Filter +=
                new System.Windows.Data.FilterEventHandler(FilterGroupsBySSG);
            // Every close releases the binding, so the shared provider no longer refers to the
            // config DOM.
            Closed += new EventHandler(OnClosed);
            
            controlTextBoxUserName.Focus();

            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBox, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxConfirm, false);

            m_configMngr = VCM_ConfigMngr.GetInstance();
		}//end ctor

        void OnClosed(object sender, EventArgs e)
        {
            ClearBinding();
        }//OnClosed

        /// <summary>
        /// Make sure the bindings get destroyed.
        /// </summary>
        void ClearBinding()
        {
            // The combo box binding is cleared before the provider and view are emptied.
            // m_srcViewGroups is null afterwards, so this must not run a second time on the same
            // window.
            BindingOperations.ClearAllBindings(controlComboBoxGroup);
            m_xmlDataProvGroups.Document = null;
            m_xmlDataProvGroups.XPath = null;
            m_srcViewGroups.Source = null;
            m_srcViewGroups = null;
        }//ClearBinding

        /// <summary>
        /// Selects the whole content of whichever field gains focus. The sender is tried first as a
        /// TextBox and then as a PasswordBox, and any other sender is ignored.
        /// </summary>
        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                PasswordBox passWordBox = sender as PasswordBox;
                if (passWordBox != null)
                {
                    passWordBox.SelectAll();
                }
            }
            else
            {
                textBox.SelectAll();
            }
        }//end OnGotFocus

        void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Validate the input
            if (HasNoErrors())
            {
                // Nothing happens without a selected group, and the dialog stays open.
                XmlElement groupElement = controlComboBoxGroup.SelectedItem as XmlElement;

                if (groupElement != null)
                {
                    // Go up a level
                    groupElement = (XmlElement)groupElement.ParentNode;

                    // Get the ID
                    string groupRef = groupElement.SelectSingleNode("ID").InnerText;

                    VCM_User newUser = new VCM_User();
                    newUser.Password = controlPasswordBox.Password;
                    newUser.UserName = controlTextBoxUserName.Text;
                    newUser.GroupRef = groupRef;

                    if (m_configUpdateController != null)
                    {
                        // m_user is assigned before the callback because Update reads it.
                        m_user = newUser;
                        // The controller's answer becomes DialogResult, and setting it, whether to
                        // true or false, closes the dialog.
                        DialogResult = m_configUpdateController.UpdateEventCallback(this, null);
                    }
                }//end if we made a selection
            }//end if the input is valid
		}//end OnOkClick

        /// <summary>
        /// Handler for when something is pasted into the username and password fields.
        /// We will not permit:
        ///     - special characters
        ///     - non-alphanumeric characters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UserNameAndPasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            
            // Only string data is checked, and it is read as Unicode text. A paste that fails the
            // check is cancelled as a whole rather than trimmed.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(DataFormats.UnicodeText);
                
                if (!InputValidator.IsAlpanumericUnderscore(
                    text))
                {
                    e.CancelCommand();
                }
            }
        }//end UserNameAndPasswordPastingHandler

        /// <summary>
        /// This handler will pevent the user from typing bad characters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnUserNameAndPasswordPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the typed text from reaching the field.
            if (!InputValidator.IsAlpanumericUnderscore(e.Text))
            {
                e.Handled = true;
            }
        }//end OnUserNamePreviewTextInput

        /// <summary>
        /// For each GroupName element, this climbs two levels to the node above GroupObject and
        /// accepts the group only if that node's StorageServerGroupObject/ID exactly equals
        /// m_ssgId. FilterEventArgs.Accepted starts as true, so an item with no such ID node stays
        /// listed. An exception also leaves the item's acceptance unchanged.
        /// </summary>
        void FilterGroupsBySSG(object sender, System.Windows.Data.FilterEventArgs e)
        {
            try
            {
                XmlElement groupNode = e.Item as XmlElement;
                if (groupNode != null)
                {
                    if (sender.Equals(m_srcViewGroups))
                    {
                        XmlNode configNode = groupNode.ParentNode.ParentNode;
                        XmlNode idNode = configNode.SelectSingleNode("StorageServerGroupObject/ID");
                        if (idNode != null)
                        {
                            if (string.Compare(idNode.InnerText, m_ssgId) == 0)
                            {
                                e.Accepted = true;
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }//end if we're filtering on the list of groups
                }//end if the item is an element
            }
            catch
            {; }//purposefully ignore exceptions
        }//end FilterGroupsBySSG

        /// <summary>
        /// The checks run in order and stop at the first failure, so only one message is shown:
        /// invalid characters in the name, then mismatched passwords, then a name already used in
        /// this storage server group.
        /// </summary>
        bool HasNoErrors()
        {
            bool hasNoErrors = true;
            string message;            
            if (!ViewerUIUtilities.IsAlphaNumeric(controlTextBoxUserName.Text, 1))
            {
                // "The following fields CANNOT contain any of these characters 
                // <Username>: %1
                message = String.Format((string)Application.Current.FindResource("MsgInvalidCharacters"),
                                       Application.Current.FindResource("stringErrorMsgUserName").ToString());
                MessageBox.Show(message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                hasNoErrors = false;
            }
            else if (String.Compare(
                controlPasswordBox.Password,
                controlPasswordBoxConfirm.Password) != 0)
            {
                message = (string)Application.Current.FindResource("MsgNonmatchingPasswords");
                MessageBox.Show(message,
                    (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                // Focus returns to the first password box with its text selected, so it can be
                // retyped.
                controlPasswordBox.SelectAll();
                controlPasswordBox.Focus();
                hasNoErrors = false;
            }//end if the passwords don't match
            else if (UserAlreadyExists())
            {
                message = (string)Application.Current.FindResource("MsgDuplicateUserNameError");
                MessageBox.Show(message,
                    (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                // The name is selected and focused so a different one can be typed straight away.
                controlTextBoxUserName.SelectAll();
                controlTextBoxUserName.Focus();
                hasNoErrors = false;
            }//end if the user already exists

            return hasNoErrors;
        }//end HasNoErrors

        /// <summary>
        /// Finds the StorageServerGroupObject with ID m_ssgId anywhere in the DOM, moves to its
        /// parent, and compares the typed name case-sensitively with each UserObject's UserName
        /// there.
        /// </summary>
        bool UserAlreadyExists()
        {
            try
            {
                XmlDocument xmlConfigDOM =
                    ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
                XmlNode ssgNode = xmlConfigDOM.SelectSingleNode(
                    "descendant::StorageServerGroupObject[ID='" + m_ssgId + "']");
                ssgNode = ssgNode.ParentNode;
                XmlNodeList userList = ssgNode.SelectNodes("UserObject");
                if (userList != null)
                {
                    for (int loop = 0; loop < userList.Count; loop++)
                    {
                        if (String.Compare(controlTextBoxUserName.Text,
                            userList[loop].SelectSingleNode("UserName").InnerText) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {; }
            // This is also the result when any step throws. For example, if no group has that ID,
            // ssgNode is null and the ParentNode access throws.
            return false;
        }//end UserAlreadyExists

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.KeyDownHandler(e);
        }//end OnPreviewKeyDown

        /// <summary>
        /// Handles the name box's TextChanged and both PasswordChanged events.
        /// </summary>
        void OnTextChanged(object sender, RoutedEventArgs e)
        {
            controlButtonOk.IsEnabled =
                !string.IsNullOrEmpty(controlPasswordBox.Password) &&
                !string.IsNullOrEmpty(controlTextBoxUserName.Text) &&
                !string.IsNullOrEmpty(controlPasswordBoxConfirm.Password);

            // The confirmation box is usable only while the first password has text. Clearing the
            // first password disables confirmation but keeps its contents, and OK turns off
            // because the password is empty.
            if (controlPasswordBox.Password.Length > 0)
            {
                controlPasswordBoxConfirm.IsEnabled = true;
            }
            else
            {
                controlPasswordBoxConfirm.IsEnabled = false;
            }
        }//end OnTextChanged

        #endregion Methods

        #region IConfigUpdatingClient Members

        /// <summary>
        /// Adds m_user, built in OnOkClick, to storage server group m_ssgId and returns the config
        /// manager's result.
        /// </summary>
        public bool Update()
        {
            return this.m_configMngr.AddUser(this.m_ssgId, this.m_user);
        }

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            this.m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            this.m_rootParentWindow = value;
        }

        #endregion
    }
}
