/*
 * Renames one group in the shared XML configuration and hands the change to a controller. The
 * constructor finds the group node by the storage server group ID and the group ID. OK checks the
 * new name in a fixed order: allowed characters, no duplicate among sibling groups, and the group
 * still present. It then renames a copy of the node and passes control to the controller. Update
 * later writes that copy through the config manager. Typing, paste and key handlers filter the
 * input before it reaches the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Viewer.Interfaces;
using VCM;

namespace Viewer
{
    public sealed partial class EditGroup : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region Fields
        /// <summary>
        /// Both IDs are kept so GroupStillExists can look the group up again, instead of relying on
        /// the node cached in m_groupObj.
        /// </summary>
        private string m_ssgId;
        private string m_groupId;
        /// <summary>
        /// The live group node inside the shared configuration document; it is cloned, never edited
        /// here.
        /// </summary>
        private XmlNode m_groupObj;
        /// <summary>
        /// The renamed copy that Update passes to ModifyConfig; OnOkClick assigns it just before
        /// the controller callback.
        /// </summary>
        private XmlNode m_groupObjClone;
        /// <summary>
        /// Stays null until SetConfigUpdatingClientController runs; while it is null, OK validates
        /// the name but saves nothing.
        /// </summary>
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every field null, so the validation and save paths rely on the other constructor.
        /// </summary>
        public EditGroup()
        {
            InitializeComponent();
        }

        public EditGroup(string ssgId, string groupId)
        {
            InitializeComponent();

            controlTextBoxGroupName.Focus();
            // put textbox on English keyboard
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(controlTextBoxGroupName, false);

            // A missing storage server group throws at ParentNode, and the catch leaves all three
            // fields null; a missing group leaves only m_groupObj null.
            try
            {
                XmlDocument config = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
                // The group is found as a GroupObject child of the storage server group node's
                // parent, so it is a sibling of that node rather than a descendant.
                XmlNode ssgNode = config.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + ssgId + "']");
                XmlNode parent = ssgNode.ParentNode;
                ssgNode = parent.SelectSingleNode("GroupObject[ID='" + groupId + "']");

                m_groupObj = ssgNode;
                m_ssgId = ssgId;
                m_groupId = groupId;
            }
            catch
            {
            }
        }
        #endregion

        #region Event handling
        // handle Ok button click
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (HasNoErrors())
            {
                // XmlNode.Clone copies the whole subtree, so the live configuration stays
                // unchanged on Cancel or a failed update.
                XmlNode newGroupObj = m_groupObj.Clone();
                XmlNode groupName = newGroupObj.SelectSingleNode("GroupName");
                groupName.InnerText = controlTextBoxGroupName.Text;
                if (m_configUpdateController != null)
                {
                    // Update reads m_groupObjClone, so it must be set before the callback runs.
                    m_groupObjClone = newGroupObj;
                    // Assigning DialogResult closes a window opened with ShowDialog, whichever
                    // bool the callback returns.
                    this.DialogResult = m_configUpdateController.UpdateEventCallback(this, null);
                }
            }
        }

        /// <summary>
        /// The checks stop at the first failure, and each failure shows its own message box.
        /// </summary>
        private bool HasNoErrors()
        {
            bool status = true;
            string msgText;
            if (!ViewerUIUtilities.IsAlphaNumeric(controlTextBoxGroupName.Text, 1))
            {
                msgText = string.Format((string)Application.Current.FindResource("MsgInvalidCharacters"), Application.Current.FindResource("stringErrorMsgGroupName").ToString());
                MessageBox.Show(msgText, (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                status = false;
            }
            else if (GroupAlreadyExists())
            {
                msgText = string.Format((string)Application.Current.FindResource("MsgDuplicateEditGroupNameError"), controlTextBoxGroupName.Text);
                MessageBox.Show(msgText, (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                // Selecting the text and refocusing the box lets the user type over the duplicate
                // name at once.
                controlTextBoxGroupName.SelectAll();
                controlTextBoxGroupName.Focus();
                status = false;
            }
            else if (!GroupStillExists())
            {
                msgText = (string)Application.Current.FindResource("MsgGroupAlreadyDeleted");
                MessageBox.Show(this, msgText, (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                status = false;
                // The group is gone, so the dialog closes; the false result keeps OnOkClick from
                // cloning a stale node.
                this.Close();
            }
            return status;
        }

        // Linear search each group object to see if there is an existing
        // group with the same Group Name as the specified new Group Name.
        // A Group Name cannot be duplicated in a Storage Server Group.
        private bool GroupAlreadyExists()
        {
            // Any exception, such as a null m_groupObj or a sibling with no GroupName, ends the
            // search and reports no duplicate.
            try
            {
                XmlNode parent = m_groupObj.ParentNode;
                XmlNodeList groups = parent.SelectNodes("GroupObject");
                if (groups != null)
                {
                    for (int j = 0; j < groups.Count; j++)
                    {
                        // The group itself is skipped by reference, so keeping its current name is
                        // not a duplicate.
                        if (Object.ReferenceEquals(groups[j], m_groupObj) == false)
                        {
                            // string.Compare is case-sensitive, so "Sales" and "sales" count as
                            // different names.
                            if (string.Compare(controlTextBoxGroupName.Text, groups[j].SelectSingleNode("GroupName").InnerText) == 0)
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

        private bool GroupStillExists()
        {
            try
            {
                // The lookup runs again through the config manager by ID, so a group removed after
                // the dialog opened is caught; any exception counts as deleted.
                XmlNode ssgNode = VCM_ConfigMngr.GetInstance().GetSsgConfigNode(m_ssgId);
                if (ssgNode != null)
                {
                    XmlNode groupNode = ssgNode.SelectSingleNode("descendant::GroupObject[ID='" + m_groupId + "']");
                    if (groupNode != null)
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
        #region User Input Validation
        private void GroupNamePastingHandler(Object sender, DataObjectPastingEventArgs e)
        {
            // The whole pasted text is tested, so one rejected character cancels the entire paste
            // rather than filtering it.
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string dataString = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (InputValidator.IsAlpanumericUnderscore(dataString) == false)
                {
                    e.CancelCommand();
                }
            }
        }

        private void OnGroupNamePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the typed text from reaching the TextBox.
            if (InputValidator.IsAlpanumericUnderscore(e.Text) == false)
            {
                e.Handled = true;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.KeyDownHandler(e);
        }
        #endregion

        // select all upon the event of entering a field
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // XAML wires this handler only to controlTextBoxGroupName, so the cast yields a
            // TextBox.
            TextBox box = sender as TextBox;
            box.SelectAll();
        }

        //Handler that handles controlTextBoxGroupName TextChanged event 
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // if the Group Name TextBox is empty, disable the OK button
            controlButtonOk.IsEnabled = (!string.IsNullOrEmpty(controlTextBoxGroupName.Text.Trim()));
        }
        #endregion

        #region IConfigUpdatingClient members
        public bool Update()
        {
            bool status = false;
            // The result is exactly whether ModifyConfig accepted the renamed clone for the group
            // of m_ssgId.
            if (VCM_ConfigMngr.GetInstance().ModifyConfig(m_ssgId, m_groupObjClone) == true)
            {
                status = true;
            }
            return status;
        }

        /// <summary>
        /// This must be called before OK is clicked, or OnOkClick never reaches the controller and
        /// Update.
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
