/*
 * Adds or edits one EmailNotification entry inside a server group's EventSettings element. The
 * constructor picks the mode, and in edit mode it fills the fields and snapshots them. The input
 * handlers filter the address boxes and keep OK enabled only while To, From and Subject are all
 * non-blank. OK checks both addresses and builds an edited clone of EventSettings in
 * m_modifiedEventSettingsNode, then passes this dialog to the update controller. Update sends that
 * clone to the config manager and closes the dialog on success. The live configuration DOM is
 * never edited directly; all changes go to the clone until Update commits it.
 */
namespace Viewer
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Xml;
    using Viewer.Interfaces;
    using VCM;
    using System.Resources;
    using System.Windows.Forms.Integration;


    /// <summary>
    /// Email Notification pop-up dialog..
    /// </summary>
    public sealed partial class AddEmailNotification : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region data members

        // Priorities, for email settings criteria
        private const string HIGHEST_PRIORITY = "1";
        private const string HIGH_PRIORITY = "2";
        private const string MEDIUM_PRIORITY = "3";
        private const string LOW_PRIORITY = "4";
        private const string LOWEST_PRIORITY = "5";

        /// <summary>
        /// Group ID, used both to fetch the group's config node and as the ID value in the XPath
        /// match.
        /// </summary>
        private string m_ssgId;
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;
        /// <summary>
        /// The entry being edited, as passed to the edit constructor. Its original values are the
        /// key used to find the same entry again in a fresh EventSettings clone.
        /// </summary>
        private XmlNode m_emailObj;
        /// <summary>
        /// Edited clone built on OK. Update reads it, so it must be set by OnOkClick before Update
        /// runs.
        /// </summary>
        private XmlNode m_modifiedEventSettingsNode;

        /// <summary>
        /// True only when the add constructor runs; the edit constructor leaves it false.
        /// </summary>
        private bool m_isAddEmailNotification;
        private string m_oldToEmailAdd;
        private string m_oldFromEmailAdd;

        /// <summary>
        /// Field values captured when the edit dialog opens, so HasNoChanges can skip a write when
        /// nothing was altered.
        /// </summary>
        private string m_previousToEmailAdd;
        private string m_previousFromEmailAdd;
        private string m_previousSubject;
        private string m_previousPriority;
        #endregion

        #region constructors/destructors

        /// <summary>
        /// Constructor for adding a new email notification.
        /// Initializes the email configuration stuff.
        /// </summary>
        public AddEmailNotification(string ssgId)
        {           
            // Data Members
            InitializeComponent();

            // Add mode starts with every snapshot empty and no source entry.
            m_ssgId = ssgId;
            m_isAddEmailNotification = true;
            m_oldFromEmailAdd = string.Empty;
            m_oldToEmailAdd = string.Empty;
            m_previousFromEmailAdd = string.Empty;
            m_previousToEmailAdd = string.Empty;           
            m_previousPriority = string.Empty;
            m_previousSubject = string.Empty;

            // Setting Text raises TextChanged, which recalculates the OK state. OK is then forced
            // off because To and From are still empty.
            this.controlTextBoxEmailSubject.Text = Application.Current.FindResource("stringConstantDefaultEmailSubject").ToString();
            controlButtonOk.IsEnabled = false;

            // Restrict the textbox in forcing the input method to English, so as to be able to accept English text irrespective of 
            // the default input language of the OS.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxEmailTo, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxEmailFrom, false);            
        }

        // used for modifying an existing email notification
        public AddEmailNotification(string ssgId, XmlNode emailNode)
        {          
            // Data Members
            InitializeComponent();

            // m_isAddEmailNotification keeps its default of false, so OK takes the modify path.
            m_ssgId = ssgId;
            m_emailObj = emailNode;
            m_oldFromEmailAdd = string.Empty;
            m_oldToEmailAdd = string.Empty;

            // OK starts enabled because the entry already exists; TextChanged recalculates it as
            // each field is filled below.
            controlButtonOk.IsEnabled = true;

            // populate the email settings into the corresponding fields
            if (emailNode != null)
            {
                // Only an element named EmailNotification fills the fields; any other node leaves
                // them blank.
                if (string.Compare(emailNode.Name, "EmailNotification") == 0)
                {
                    this.controlTextBoxEmailTo.Text = emailNode.SelectSingleNode("EmailAddress/EmailAddressTo").InnerText;
                    this.controlTextBoxEmailFrom.Text = emailNode.SelectSingleNode("EmailAddress/EmailAddressFrom").InnerText;
                    this.controlTextBoxEmailSubject.Text = emailNode.SelectSingleNode("Subject").InnerText;

                    string minPriotity = emailNode.SelectSingleNode("MinPriority").InnerText;
                    if (!string.IsNullOrEmpty(minPriotity))
                    {
                        int priorityIndex = -1;                        
                        if (Int32.TryParse(minPriotity, out priorityIndex))
                        {
                            // Stored priority is 1-based while the combo box index is 0-based: "3"
                            // gives index 2, "3 - Medium". Text that does not parse leaves no item
                            // selected.
                            this.controlComboBoxMinPriority.SelectedIndex = priorityIndex - 1;
                        }
                    }
                }
            }       
            // The snapshot is taken after the fields are filled, so it reflects what the user sees
            // when the dialog opens.
            m_previousFromEmailAdd = this.controlTextBoxEmailFrom.Text;
            m_previousToEmailAdd = this.controlTextBoxEmailTo.Text;
            m_previousSubject = this.controlTextBoxEmailSubject.Text;
            m_previousPriority = this.controlComboBoxMinPriority.Text;

            // Restrict the textbox in forcing the input method to English, so as to be able to accept English text irrespective of 
            // the default input language of the OS.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxEmailTo, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxEmailFrom, false);
        }

        #endregion

        #region callbacks

        // check the key when pressed
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            InputValidator.KeyDownHandler(e);
        }

        // OK button on clicked
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Addresses are trimmed before validation; the add and modify helpers trim them again
            // when writing.
            string eAdd = this.controlTextBoxEmailTo.Text.Trim();
            string fAdd = this.controlTextBoxEmailFrom.Text.Trim();

            // input validation
            if(ViewerUIUtilities.IsValidEmailFormat(eAdd) && ViewerUIUtilities.IsValidEmailFormat(fAdd))
            {
                // Receives the edited EventSettings clone from the add or modify helper. If either
                // address fails the format check, nothing is written and the dialog stays open
                // without a message.
                XmlNode eventSettingsNode = null;

                // when adding
                if (m_isAddEmailNotification)
                {
                    // Builds a new entry into a clone of the group's EventSettings.
                    AddNewEmailNotification(ref eventSettingsNode);
                    m_modifiedEventSettingsNode = eventSettingsNode;
                }
                else // when modifying
                {
                    // An unchanged edit closes with DialogResult true and skips both the XML work
                    // and the controller call.
                    if (HasNoChanges())
                    {
                        this.DialogResult = true;
                        Close();
                        return;
                    }
                    else
                    {
                        ModifyEmailNotification(ref eventSettingsNode);
                        if (eventSettingsNode == null)
                        {
                            return;
                        }
                        m_modifiedEventSettingsNode = eventSettingsNode;
                    }
                }

                // The controller is handed this dialog. Update is the member that commits
                // m_modifiedEventSettingsNode.
                if (m_configUpdateController != null)
                {
                    m_configUpdateController.UpdateEventCallback(this, null);
                }                                                
            }
        }

        // Select all when get focus
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Shared by all three text boxes, so focusing any of them selects its whole content.
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }
        #endregion
        
        #region util

        // set priority string
        private void SetPriorityValue(XmlNode node)
        {
            // An empty combo box text means no priority is chosen. The node is then left as it
            // was: empty for a new entry, or the old value for an edited one.
            if(node != null && (!string.IsNullOrEmpty(this.controlComboBoxMinPriority.Text)))
            {
                // Index plus one gives the stored value: "4 - Low" is index 3, which writes "4".
                node.InnerText = (this.controlComboBoxMinPriority.SelectedIndex + 1).ToString();
            }
        }

        /// <summary>
        /// Add into the configuration file a new email notification.
        /// </summary>
        private void AddNewEmailNotification(ref XmlNode eventSettingsNode)
        {
            try
            {
                // Nodes are created through the config DOM, so they share an owner document with
                // the cloned EventSettings and can be inserted into it.
                VCM_ConfigMngr vcmMngr = VCM_ConfigMngr.GetInstance();
                XmlDocument myVcmXml = vcmMngr.XmlConfigDOM;

                XmlNode outterNode = myVcmXml.CreateNode(XmlNodeType.Element, "EmailNotification", string.Empty);
                XmlNode middleNode = myVcmXml.CreateNode(XmlNodeType.Element, "EmailAddress", string.Empty);

                XmlNode addTo = myVcmXml.CreateNode(XmlNodeType.Element, "EmailAddressTo", string.Empty);
                XmlNode addFrom = myVcmXml.CreateNode(XmlNodeType.Element, "EmailAddressFrom", string.Empty);
                addTo.InnerText = this.controlTextBoxEmailTo.Text.Trim();
                addFrom.InnerText = this.controlTextBoxEmailFrom.Text.Trim();

                XmlNode subject = myVcmXml.CreateNode(XmlNodeType.Element, "Subject", string.Empty);
                subject.InnerText = this.controlTextBoxEmailSubject.Text.Trim();

                XmlNode priority = myVcmXml.CreateNode(XmlNodeType.Element, "MinPriority", string.Empty);
                SetPriorityValue(priority);

                middleNode.AppendChild(addTo);
                middleNode.AppendChild(addFrom);

                // Child order of the new entry is Subject, then EmailAddress (To, From), then
                // MinPriority.
                outterNode.AppendChild(subject);
                outterNode.AppendChild(middleNode);        
                outterNode.AppendChild(priority);            
                           
                XmlNode ssNode = vcmMngr.GetSsgConfigNode(m_ssgId);             
                // The group is found by matching its ID child against m_ssgId.
                XmlNode myNode = ssNode.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + m_ssgId + "']");
                // Changes go into a clone, leaving the live config untouched until Update hands it
                // to the config manager.
                eventSettingsNode = myNode.SelectSingleNode("EventSettings").Clone();

                // if to have the email server settings, insert ahead of email server settings section, otherwise, append at the end
                XmlNode emailSvrSettingNode = eventSettingsNode.SelectSingleNode("EmailServerSettings");
                // The new entry goes before EmailServerSettings when that element is present.
                if (emailSvrSettingNode != null)
                {
                    eventSettingsNode.InsertBefore(outterNode, emailSvrSettingNode);
                }
                else
                {
                    XmlNode eventPrioritiesNode = eventSettingsNode.SelectSingleNode("EventPriorities");
                    // With no EmailServerSettings, it goes before EventPriorities. If that is
                    // absent too, InsertBefore gets a null reference node and appends at the end.
                    eventSettingsNode.InsertBefore(outterNode, eventPrioritiesNode);
                }
            }
            catch
            {
                // to avoid crash
            }            
        }

        /// <summary>
        /// Modifies the configuration file, by replacing the changed parameters
        /// on the existing email notification setting.
        /// </summary>
        private void ModifyEmailNotification(ref XmlNode eventSettingsNode)
        {
            try
            {
                VCM_ConfigMngr vcmMngr = VCM_ConfigMngr.GetInstance();
                
                XmlNode ssNode = vcmMngr.GetSsgConfigNode(m_ssgId);
                XmlNode myNode = ssNode.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + m_ssgId + "']");
                // A fresh clone is taken, so the edit applies to the group's current EventSettings
                // rather than to m_emailObj.
                eventSettingsNode = myNode.SelectSingleNode("EventSettings").Clone();

                XmlNode expectedNode = null;
                XmlNodeList emailNodeList = eventSettingsNode.SelectNodes("EmailNotification");
                // With no EmailNotification children, no entry can match, so the not-found
                // message below is shown.
                if (emailNodeList != null)
                {
                    // The search key is the entry's values as they were when the dialog opened,
                    // not the edited text.
                    string expectedTo = m_emailObj.SelectSingleNode("EmailAddress/EmailAddressTo").InnerText;
                    string expectedFrom = m_emailObj.SelectSingleNode("EmailAddress/EmailAddressFrom").InnerText;
                    string expectedSubject = m_emailObj.SelectSingleNode("Subject").InnerText;
                    string expectedPriority = m_emailObj.SelectSingleNode("MinPriority").InnerText;

                    int i = 0;
                    for (; i < emailNodeList.Count; i++)
                    {
                        string to = emailNodeList[i].SelectSingleNode("EmailAddress/EmailAddressTo").InnerText;
                        string from = emailNodeList[i].SelectSingleNode("EmailAddress/EmailAddressFrom").InnerText;
                        string subject = emailNodeList[i].SelectSingleNode("Subject").InnerText;
                        string priority = emailNodeList[i].SelectSingleNode("MinPriority").InnerText;

                        // All four values must match exactly, case-sensitively. If several entries
                        // match, only the first one is edited.
                        if ((string.Compare(expectedTo, to) == 0)
                            && (string.Compare(expectedFrom, from) == 0)
                            && (string.Compare(expectedSubject, subject) == 0)
                            && (string.Compare(expectedPriority, priority) == 0))
                        {
                            expectedNode = emailNodeList[i];
                            break;
                        }
                    }

                    // The loop reached Count without a break, so no entry matched. The user is
                    // told, and no clone is returned.
                    if(i == emailNodeList.Count)
                    {
                        string msg = string.Format(Application.Current.FindResource("MsgErrEmailNotFound") as string);
                        MessageBox.Show(msg, 
                                        Application.Current.FindResource("MsgProductName") as string, 
                                        MessageBoxButton.OK, 
                                        MessageBoxImage.Error);
                        eventSettingsNode = null;
                        return;
                    }

                    // The new values are written into the matched node inside the clone, trimmed
                    // as in the add path.
                    expectedNode.SelectSingleNode("EmailAddress/EmailAddressTo").InnerText = this.controlTextBoxEmailTo.Text.Trim();
                    expectedNode.SelectSingleNode("EmailAddress/EmailAddressFrom").InnerText = this.controlTextBoxEmailFrom.Text.Trim();
                    expectedNode.SelectSingleNode("Subject").InnerText = this.controlTextBoxEmailSubject.Text.Trim();

                    SetPriorityValue(expectedNode.SelectSingleNode("MinPriority"));
                }
            }
            catch
            {
                // to avoid crash
            }                      
        }
        #endregion

        #region event handlers

        /// <summary>
        /// refresh the values of the fields
        /// </summary>        
        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            // OK is enabled only while To, From and Subject each contain a non-space character.
            // The priority is not required.
            controlButtonOk.IsEnabled = (!InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxEmailTo.Text))
                && (!InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxEmailFrom.Text))
                && (!InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxEmailSubject.Text));
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that InputValidator does not accept for an e-mail address, so
            // the text never reaches the box.
            if (!InputValidator.IsValidEmailAddress(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles when paste
        /// </summary>
        private void OnPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // The whole pasted string is checked at once, and the paste is cancelled entirely if
            // any part of it is rejected.
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string pastedText = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsValidEmailAddress(pastedText))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Matches the previous entered values before pop-up with the ones entered before pressing OK
        /// </summary> 
        /// <returns>true - if the previous value entered is the same as the present value. false - if not.</returns>
        private bool HasNoChanges()
        {
            bool isSame = false;

            // Compares untrimmed text, so adding only a trailing space counts as a change even
            // though the trimmed value written would be the same.
            if (string.Compare(this.controlTextBoxEmailFrom.Text, m_previousFromEmailAdd) == 0 &&
                string.Compare(this.controlTextBoxEmailTo.Text, m_previousToEmailAdd) == 0 &&
                string.Compare(this.controlTextBoxEmailSubject.Text, m_previousSubject) == 0 &&
                string.Compare(this.controlComboBoxMinPriority.Text, m_previousPriority) == 0)
            {
                isSame = true;
            }

            return isSame;
        }
        #endregion
        
        #region IConfigUpdatingClient Members

        /// <summary>
        /// Set the configuration update controller
        /// </summary>
        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            // Called by the controller's owner. Without it, OK builds the clone but never triggers
            // Update.
            m_configUpdateController = value;
        }

        /// <summary>
        /// Update the configuration value.
        /// </summary>
        /// <returns>true if operation is successful, otherwise false.</returns>
        public bool Update()
        {
            // FirstError is the value treated as success here. The config manager reports any
            // failure through the out value.
            ViewerError protocolError = ViewerError.FirstError;

            // Commits the clone built on OK for this group.
            VCM_ConfigMngr.GetInstance().ModifyConfig(m_ssgId, m_modifiedEventSettingsNode, out protocolError);

            bool bUpdateSuccess = false;

            // Invalid email address, show an error
            if (protocolError != ViewerError.FirstError)
            {
                // Every failure code, whatever its cause, produces the same invalid-address
                // message, and the dialog stays open for correction.
                string msg = string.Format(Application.Current.FindResource("MsgInvalidEmailAddress") as string);
                MessageBox.Show(msg, 
                                Application.Current.FindResource("MsgProductName") as string, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Error);
            }
            else
            {
                // Success sets DialogResult to true before closing, which is how the caller can
                // tell a commit happened.
                this.DialogResult = true;
                bUpdateSuccess = true;
                Close();
            }

            return bUpdateSuccess;
        }

        #endregion

        #region IConfigChildWindow Members

        /// <summary>
        /// Set the configuration root window
        /// </summary>
        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            // Stored only; nothing else in this class reads it.
            m_rootParentWindow = value;
        }

        #endregion
    }
}
