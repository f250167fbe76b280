/*
 * Edits one user node of the shared configuration DOM, found by storage server group ID and user
 * ID, without touching the live node until the save step. The constructor reads the user's name
 * and group, binds the group combo box to every GroupObject through a static XmlDataProvider, and
 * FilterGroupsBySSG narrows that list to groups of the same storage server group. OK runs
 * HasNoErrors, applies the new name and group to a deep copy of the user node, and changes the
 * password through the config manager. It then stores the copy and the new group ID and hands
 * itself to the update controller. Update reads those two fields, so it only works after OnOkClick
 * has set them, and writes the copy with ModifyUser. Closing the window detaches the binding and
 * the provider's document.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using Viewer.Interfaces;

#endregion

namespace Viewer
{
    /// <summary>
    /// Interaction logic for EditUser.xaml
    /// </summary>
    public sealed partial class EditUser : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region IConfigChildWindow implementation

        /// <summary>
        /// Stores the controller that OnOkClick calls after the password change succeeds; while it
        /// is null, the edited copy is never stored for Update.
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

        #region Private member data declaration

        /// <summary>
        /// Storage server group ID that scopes the group filter, the password change, the existence
        /// check and ModifyUser.
        /// </summary>
        private string m_ssgId;
        /// <summary>
        /// Group ID of the signed-in user; when it equals "1", the old-password box is disabled and
        /// the OK button no longer waits for an old password.
        /// </summary>
        private string m_loggedInGroupId;
        /// <summary>
        /// Set only when the user node was found; if it stays null, OnContentRendered preselects no
        /// group.
        /// </summary>
        private string m_userId;
        /// <summary>
        /// Node inside the live configuration DOM; it is only read and cloned, never edited here.
        /// </summary>
        private XmlNode m_userObj;
        /// <summary>
        /// Name and group at open time; Update compares them with the edited values to decide
        /// whether ModifyUser is needed.
        /// </summary>
        private string m_oldUserName;
        private string m_oldGroupId;
        /// <summary>
        /// Filled by OnOkClick just before the update callback and read by Update.
        /// </summary>
        private string m_groupId;
        private XmlNode m_userObjClone;
        /// <summary>
        /// View over the group provider; its Filter event keeps only groups of m_ssgId.
        /// </summary>
        private CollectionViewSource m_srcViewGroups;
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;
        /// <summary>
        /// Static, so every EditUser instance shares one provider; each constructor repoints its
        /// Document and XPath, and ClearBinding nulls them.
        /// </summary>
        static private XmlDataProvider m_xmlDataProvGroups;

        #endregion

        #region Constructors

        /// <summary>
        /// Designer-only constructor: no user node is loaded, so m_userObj and the IDs stay null.
        /// </summary>
        public EditUser()
        {
            InitializeComponent();
            //
            // To disable IME for the following input fields.
            //
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxOldPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxNewPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxConfirmPassword, false);
        }

        public EditUser(string ssgId, string loggedInGroupId, string userId)
        {
            InitializeComponent();

            XmlDocument tempXmlDomForUsers = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
            // Finds the StorageServerGroupObject whose ID child equals ssgId, at any depth of the
            // DOM.
            XmlNode ssgObj = tempXmlDomForUsers.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + ssgId + "']");

            if (ssgObj != null)
            {
                // UserObject nodes are siblings of the StorageServerGroupObject, so the search
                // moves to their shared parent; for example, under a parent holding
                // StorageServerGroupObject(ID=ssgId) and UserObject(ID=userId), m_userObj becomes
                // that UserObject.
                ssgObj = ssgObj.ParentNode;
                m_userObj = ssgObj.SelectSingleNode("UserObject[ID='" + userId + "'" + "]");
                if (m_userObj != null)
                {
                    // These reads require the user node to have ID, UserName and
                    // BelongsTo/GroupObject/ID children.
                    m_userId = m_userObj.SelectSingleNode("ID").InnerText;
                    controlTextBoxUserName.Text = m_userObj.SelectSingleNode("UserName").InnerText;
                    // Taken from the text box right after it is filled, so Update sees a rename as
                    // any difference from this value.
                    m_oldUserName = controlTextBoxUserName.Text;
                    m_oldGroupId = m_userObj.SelectSingleNode("BelongsTo/GroupObject/ID").InnerText;
                }
            }

            // Setup binding to the GroupObject nodes of current XmlDOM
            Binding binding = new Binding();
            m_srcViewGroups = new CollectionViewSource();
            // Created on first use and reused by later dialogs.
            if (m_xmlDataProvGroups == null)
            {
                m_xmlDataProvGroups = new XmlDataProvider();
            }
            m_srcViewGroups.Source = m_xmlDataProvGroups;

            m_xmlDataProvGroups.Document = tempXmlDomForUsers;
            // Selects every top-level GroupObject, whatever storage server group it belongs to;
            // FilterGroupsBySSG does the narrowing.
            m_xmlDataProvGroups.XPath = "/ConfigManager/Configuration/GroupObject";
            binding.Source = m_srcViewGroups;
            // OneWay: the combo box shows the group nodes but never writes back into the DOM.
            binding.Mode = BindingMode.OneWay;
            controlComboBoxGroups.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            m_ssgId = ssgId;
            m_loggedInGroupId = loggedInGroupId;
            m_srcViewGroups.Filter += new FilterEventHandler(FilterGroupsBySSG);
            // Clean up references when we're closed
            this.Closed += new EventHandler(OnClosed);
            // Old-password entry is switched off entirely for group "1" and on for every other
            // group.
            if (m_loggedInGroupId == "1")
            {
                this.controlPasswordBoxOldPassword.IsEnabled = false;
            }
            else
            {
                this.controlPasswordBoxOldPassword.IsEnabled = true;
            }
            // Called with null arguments to set the starting state: the confirm box is disabled
            // because the new password is empty, and OK is enabled only if a name is loaded and,
            // outside group "1", an old password exists, which at startup it never does.
            OnNewPasswordChanged(null, null);

            // auto focus to the UserName TextBox at startup
            this.controlTextBoxUserName.Focus();
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxOldPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxNewPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxConfirmPassword, false);
        }

        #endregion

        #region Private and interface methods

        /// <summary>
        /// Runs once the window has closed, so bindings are released after they are no longer
        /// shown.
        /// </summary>
        private void OnClosed(Object sender, EventArgs e)
        {
            ClearBinding();
        }

        /// <summary>
        /// The combo box binding is cleared first, and only then are the provider's document and
        /// the view's source dropped, so the static provider no longer references this
        /// configuration DOM.
        /// </summary>
        private void ClearBinding()
        {
            // tell WPF to drop the data binding
            System.Windows.Data.BindingOperations.ClearAllBindings(controlComboBoxGroups);

            // and then drop the underlying XmlDataProvider source
            m_xmlDataProvGroups.Document = null;
            m_xmlDataProvGroups.XPath = null;
            
            m_srcViewGroups.Source = null;
            m_srcViewGroups = null;
        }

        /// <summary>
        /// Runs after the window is first rendered, when the combo box has generated its filtered
        /// items; it selects the item whose ID text matches the user's group, e.g. user group "3"
        /// with items "2","3" gives SelectedIndex 1. If the group is not among the filtered items,
        /// nothing is selected.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            // Select the user's current group in the combobox.
            if (!String.IsNullOrEmpty(m_userId))
            {
                XmlNode groupNode2 = m_userObj.SelectSingleNode("BelongsTo/GroupObject/ID");
                if (groupNode2 != null)
                {
                    string groupId = groupNode2.InnerText;
                    for (int i = 0; i < this.controlComboBoxGroups.Items.Count; i++)
                    {
                        XmlElement element = this.controlComboBoxGroups.Items[i] as XmlElement;
                        if (element != null)
                        {
                            string str2 = element.SelectSingleNode("ID").InnerText;
                            if (String.Compare(groupId, str2) == 0)
                            {
                                this.controlComboBoxGroups.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Shared by the name box and all three password boxes; whichever one gets focus has its
        /// whole content selected, and other senders are ignored.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tableRowTextBox = sender as TextBox;
            //
            // To select the entire editing area when focus is received.
            //
            if (tableRowTextBox == null)
            {
                PasswordBox tablePasswordBox = sender as PasswordBox;
                if (tablePasswordBox != null)
                    tablePasswordBox.SelectAll();
            }
            else
                tableRowTextBox.SelectAll();
        }

        /// <summary>
        /// Nothing happens when validation fails or no group is selected; with no group selected,
        /// the password is not changed either.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (HasNoErrors() == true)
            {
                // Get the selected group
                XmlElement xmlGroup = controlComboBoxGroups.SelectedItem as XmlElement;
                if (xmlGroup != null)
                {
                    // Deep copy of the user node, detached from the document, so the live
                    // configuration is changed only if Update's ModifyUser succeeds.
                    string newGroupId = xmlGroup.SelectSingleNode("ID").InnerText;

                    // Clone the current user object so that using this copy the changes will be made.
                    XmlNode tempUserObj = m_userObj.Clone();

                    // Update the user name & group id.
                    tempUserObj.SelectSingleNode("UserName").InnerText = controlTextBoxUserName.Text;
                    tempUserObj.SelectSingleNode("BelongsTo/GroupObject/ID").InnerText = newGroupId;

                    // Get the user id, as it is needed in the operation of modifying the password.
                    string userIDTemp = tempUserObj.SelectSingleNode("ID").InnerText;

                    // Get the password.
                    string tempPassword = string.Empty;
                    // An empty new password means keep the current one: the old password is sent
                    // as both values, e.g. old "abc" and empty new gives ModifyPassword(ssg, id,
                    // "abc", "abc").
                    if (String.IsNullOrEmpty(controlPasswordBoxNewPassword.Password))
                    {
                        tempPassword = controlPasswordBoxOldPassword.Password;
                    }
                    else
                    {
                        tempPassword = controlPasswordBoxNewPassword.Password;
                    }

                    // Modify the password that we store in the configuration
                    VCM.VCM_ConfigMngr instance = VCM.VCM_ConfigMngr.GetInstance();
                    // A false result is treated as a wrong old password: the old password is
                    // selected and focused so it can be retyped.
                    if (instance.ModifyPassword(m_ssgId, userIDTemp, controlPasswordBoxOldPassword.Password, tempPassword))
                    {
                        if (m_configUpdateController != null)
                        {
                            // Saved only here, just before the callback, which is why Update
                            // depends on this path having run.
                            m_userObjClone = tempUserObj;
                            m_groupId = newGroupId;
                            m_configUpdateController.UpdateEventCallback(this, null);
                        }
                    }
                    else
                    {
                        // The entering password is not equal to the stored password.
                        string tempString = (string)Application.Current.FindResource("MsgIncorrectOldPassWord");
                        MessageBox.Show(tempString, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);

                        this.controlPasswordBoxOldPassword.SelectAll();
                        this.controlPasswordBoxOldPassword.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once for each GroupObject in the view; the group's parent is expected to also hold
        /// a StorageServerGroupObject whose ID is compared with m_ssgId.
        /// </summary>
        private void FilterGroupsBySSG(object sender, FilterEventArgs e)
        {
            // this callback is used to suppress all the GroupObjects that don't belong to the current SSG
            try
            {
                XmlElement xmlElement = e.Item as XmlElement;
                XmlNode ssgParentNode;
                XmlNode ssgNodeId = null;

                // get the element and walk up the ancestor chain to get the parent SSG Id
                if (xmlElement != null)
                {
                    // Only events from this dialog's own view are evaluated.
                    if (sender.Equals(m_srcViewGroups))
                    {
                        // get the parent and then grab the specific child off it
                        ssgParentNode = xmlElement.ParentNode;
                        if (ssgParentNode != null)
                        {
                            ssgNodeId = ssgParentNode.SelectSingleNode("StorageServerGroupObject" + "/" + "ID");
                        }
                    }

                    // do the comparison and set the return value
                    if (ssgNodeId != null)
                    {
                        // If no StorageServerGroupObject/ID is found, Accepted keeps its default
                        // of true and the group stays visible; any exception also leaves Accepted
                        // as it was.
                        if (String.Compare(ssgNodeId.InnerText, m_ssgId) == 0)
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                }
            }

            catch
            {
            }
        }

        // Checks that the entered text does not cause a duplicate entry error
        private bool HasNoErrors()
        {
            // Checks run in a fixed order and stop at the first failure, which shows a message and
            // focuses the field concerned; later checks are not run.
            bool retVal = true;

            // Check for this error First
            if (!String.IsNullOrEmpty(controlPasswordBoxNewPassword.Password) &&
                String.Compare(controlPasswordBoxNewPassword.Password, controlPasswordBoxConfirmPassword.Password) != 0)
            {
                // The confirm box is compared only when a new password was typed; an empty new
                // password skips this check.
                string temp = (string)Application.Current.FindResource("MsgNonmatchingPasswords");
                MessageBox.Show(temp, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.controlPasswordBoxNewPassword.SelectAll();
                this.controlPasswordBoxNewPassword.Focus();

                retVal = false;
            }
            // Check for duplicate error next
            else if (this.UserAlreadyExists())
            {
                // Duplicate check against sibling users; the message is formatted with the typed
                // name.
                string temp = String.Format((string)Application.Current.FindResource("MsgDuplicateEditUserNameError"), controlTextBoxUserName.Text);
                MessageBox.Show(temp, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.controlTextBoxUserName.SelectAll();
                this.controlTextBoxUserName.Focus();

                retVal = false;
            }
            else if (!UserStillExists())
            {
                // The user was removed from the configuration while the dialog was open, so the
                // window is closed instead of asking for new input.
                string msg = (string)Application.Current.FindResource("MsgUserAlreadyDeleted");
                MessageBox.Show(this, msg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

                retVal = false;
                this.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Compares the typed name with the UserName of every other UserObject under the same
        /// parent; keeping one's own name is never a duplicate. The comparison is case-sensitive,
        /// so "Bob" and "bob" are not duplicates. Any exception counts as no duplicate.
        /// </summary>
        private bool UserAlreadyExists()
        {
            try
            {
                XmlNode parent_of_user = m_userObj.ParentNode;
                XmlNodeList list = parent_of_user.SelectNodes("UserObject");
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Reference comparison skips the node being edited.
                        if ((object)list[i] != (object)m_userObj)
                        {
                            if (String.Compare(this.controlTextBoxUserName.Text, list[i].SelectSingleNode("UserName").InnerText) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Determine if the node still exists and has not been deleted
        /// </summary>
        /// <returns>true if the node is still there, false if it has been deleted</returns>
        private bool UserStillExists()
        {
            // Looks up the storage server group's node from the config manager at call time, not
            // from m_userObj, and searches any depth below it for a UserObject with the stored ID;
            // a missing node or any exception returns false.
            try
            {
                // There are many levels to navigate through so use the SelectSingleNode call on the root node
                XmlNode nodeScoper = VCM.VCM_ConfigMngr.GetInstance().GetSsgConfigNode(m_ssgId);
                if (nodeScoper != null)
                {
                    XmlNode userNode = nodeScoper.SelectSingleNode("descendant::UserObject[ID='" + m_userId + "']");
                    if (userNode != null)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// OK needs a non-empty name, and outside group "1" also a non-empty old password.
        /// </summary>
        private void OnUserNameTextChanged(Object sender, RoutedEventArgs e)
        {
            if (m_loggedInGroupId == "1")
            {
                this.controlButtonOk.IsEnabled = !String.IsNullOrEmpty(this.controlTextBoxUserName.Text);
            }
            else
            {
                this.controlButtonOk.IsEnabled = !(String.IsNullOrEmpty(controlTextBoxUserName.Text) || String.IsNullOrEmpty(this.controlPasswordBoxOldPassword.Password));
            }
        }

        /// <summary>
        /// Prevent the user pasting illegal characters into the UserName and Password boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserNameAndPasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is checked; the Unicode text is validated as a whole, so a single
            // disallowed character cancels the entire paste.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(DataFormats.UnicodeText);

                if (InputValidator.IsAlpanumericUnderscore(text) == false)
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Prevent the user entering illegal characters into the UserName and Password boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUserNameAndPasswordPreviewTextInput(Object sender, TextCompositionEventArgs e)
        {
            // Marking typed text as handled keeps it out of the name and password boxes.
            if (InputValidator.IsAlpanumericUnderscore(e.Text) == false)
            {
                e.Handled = true;   // prevent illegal characters from making it into the text box
            }
        }

        // Single spaces are only allowed between non-space characters. 
        private void OnPreviewKeyDown(Object sender, KeyEventArgs e)
        {
            // Space handling is delegated to InputValidator.
            InputValidator.KeyDownHandler(e);
        }

        /// <summary>
        /// Applies the old-password rule without checking the group; for group "1" the old-password
        /// box is disabled, so typing cannot raise this.
        /// </summary>
        private void OnOldPasswordChanged(Object sender, RoutedEventArgs e)
        {
            this.controlButtonOk.IsEnabled = !(String.IsNullOrEmpty(controlTextBoxUserName.Text) 
                || String.IsNullOrEmpty(this.controlPasswordBoxOldPassword.Password));
        }

        private void OnNewPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_loggedInGroupId == "1")
            {
                this.controlButtonOk.IsEnabled = !String.IsNullOrEmpty(this.controlTextBoxUserName.Text);
            }
            else
            {
                this.controlButtonOk.IsEnabled = !(String.IsNullOrEmpty(this.controlTextBoxUserName.Text)
                    || String.IsNullOrEmpty(controlPasswordBoxOldPassword.Password));
            }

            // Confirmation is only possible once a new password exists.
            if (controlPasswordBoxNewPassword.Password.Length > 0)
            {
                controlPasswordBoxConfirmPassword.IsEnabled = true;
            }
            else
            {
                controlPasswordBoxConfirmPassword.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same OK-button rule as the name and new-password handlers; the confirm text does not
        /// affect it, because a mismatch is caught later by HasNoErrors.
        /// </summary>
        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_loggedInGroupId == "1")
            {
                this.controlButtonOk.IsEnabled = !String.IsNullOrEmpty(this.controlTextBoxUserName.Text);
            }
            else
            {
                if (String.IsNullOrEmpty(controlTextBoxUserName.Text) || String.IsNullOrEmpty(this.controlPasswordBoxOldPassword.Password))
                {
                    this.controlButtonOk.IsEnabled = false;
                }
                else
                {
                    this.controlButtonOk.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Saves the user name if any modification was made.
        /// </summary>
        public bool Update()
        {
            // The password was already changed in OnOkClick; this only writes name and group.
            // ModifyUser is called when either changed and the new name is not "administrator";
            // otherwise it succeeds without writing. For example, name unchanged and group "2"
            // changed to "3" calls ModifyUser, while a name of "administrator" skips it. Setting
            // DialogResult closes a window shown with ShowDialog.
            bool status = false;

            // Update the existing user
            if (((String.Compare(m_oldUserName, controlTextBoxUserName.Text) != 0) ||
                (String.Compare(m_oldGroupId, m_groupId) != 0)) &&
                String.Compare(controlTextBoxUserName.Text, "administrator") != 0)
            {
                // Update the same name
                if (ViewerUIUtilities.VcmConfigMngr.ModifyUser(m_ssgId, m_userObjClone, m_oldUserName))
                {
                    this.DialogResult = status = true;
                }
                else
                {
                    // One retry after a 100 ms pause on the calling thread; only a second failure
                    // shows the error message and leaves DialogResult unset.
                    Thread.Sleep(100);
                    if (ViewerUIUtilities.VcmConfigMngr.ModifyUser(m_ssgId, m_userObjClone, m_oldUserName))
                    {
                        this.DialogResult = status = true;
                    }
                    else
                    {
                        // if the update failed show a meessage box.
                        string tempString = (string)Application.Current.FindResource("MsgErrModifyUser");
                        MessageBox.Show(tempString, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                this.DialogResult = status = true;
            }

            return status;
        }

        #endregion

    }
}
