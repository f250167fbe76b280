/*
 * Shows a dialog that collects a new group name for the storage server group id given to the
 * constructor, filtering keystrokes, typed text and pasted text as they arrive. OK stays disabled
 * while the trimmed name is empty. On OK, HasNoErrors checks the characters and then looks for a
 * duplicate name in the configuration DOM, showing a message box on the first failure. Only when
 * both checks pass and a controller has been supplied through SetConfigUpdatingClientController is
 * the controller's UpdateEventCallback called with this window, and its result becomes the
 * DialogResult. Update builds a VCM_Group from the typed name and asks the configuration manager
 * singleton to add it under the stored id.
 */
namespace Viewer
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;
    using Viewer.Interfaces;

    /// <summary>
    /// This class creates a window for adding a group
    /// </summary>
    public sealed partial class AddGroup : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region Attributes

        /// <summary>
        /// Storage server group id
        /// </summary>
        private string m_ssgId;

        /// <summary>
        /// Controller that performs the configuration update
        /// </summary>
        private IConfigUpdateController m_configUpdateController;

        /// <summary>
        /// Root parent window of the configuration dialogs
        /// </summary>
        private IConfigRootParentWindow m_rootParentWindow;

        #endregion
       
        #region Operations

        /// <summary>
        /// Initializes a new instance of the AddGroup class.
        /// </summary>
        /// <param name="ssgId">Storage server group id</param>
        public AddGroup(string ssgId)
        {
            // InitializeComponent has to run first, because it creates the named controls used in
            // the rest of the constructor.
            this.InitializeComponent();

            // The id is used later in two places: the XPath lookup for duplicates and the AddGroup
            // call in Update.
            this.m_ssgId = ssgId;
            
            // Enable the OK button only when the user types text into the name field
            this.controlButtonOk.IsEnabled = !string.IsNullOrEmpty(this.controlTextBoxGroupName.Text.Trim());

            // Set the focus on the group name edit box
            this.controlTextBoxGroupName.Focus();

            // Input method editors are switched off for the name box, so typed text reaches the
            // PreviewTextInput filter directly.
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxGroupName, false);
        }

        /// <summary>
        /// Event handler for clicking the OK button
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // If validation fails, a message has already been shown and the dialog stays open for
            // another try.
            if (this.HasNoErrors())
            {
                // Without a controller, OK does nothing and the dialog stays open, so the setter
                // must be called before the user can confirm.
                if (this.m_configUpdateController != null)
                {
                    // When the window was opened with ShowDialog, assigning DialogResult closes
                    // it, whether the value is true or false.
                    this.DialogResult = this.m_configUpdateController.UpdateEventCallback(this, null);
                }
            }
        }

        /// <summary>
        /// Validate user input.
        /// </summary>
        /// <returns>true if input is valid.</returns>
        private bool HasNoErrors()
        {
            bool validated = true;
            string message;

            // Check if group name has any invalid character
            if (!ViewerUIUtilities.IsAlphaNumeric(this.controlTextBoxGroupName.Text, 1))
            {
                // The resource format string gets the localized field name inserted into it.
                message = string.Format(
                    (string)Application.Current.FindResource("MsgInvalidCharacters"),
                    Application.Current.FindResource("stringErrorMsgGroupName").ToString());

                MessageBox.Show(
                    message,
                    (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                // The character check runs first, and the duplicate lookup runs only if it passes,
                // so the user sees at most one message per click.
                validated = false;
            }
            else if (this.GroupAlreadyExists())
            {
                // Check if group name already exists
                message = string.Format(
                    (string)Application.Current.FindResource("MsgDuplicateGroupNameError"), 
                    this.controlTextBoxGroupName.Text);

                MessageBox.Show(
                    message,
                    (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                
                // Selecting the whole name and refocusing the box lets the user type over the
                // duplicate at once.
                this.controlTextBoxGroupName.SelectAll();   
                this.controlTextBoxGroupName.Focus();
                validated = false;
            }

            return validated;
        }

        /// <summary>
        /// Query the VCM configuration to see if the group already exists
        /// </summary>
        /// <returns>true if the group already exists</returns>
        private bool GroupAlreadyExists()
        {
            try
            {
                // The duplicate check reads the in-memory XML configuration.
                XmlDocument vcmSchema = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
                // The storage server group node is found by its ID child element, with the id
                // concatenated into the XPath. If no node matches, ssgNode is null and the next
                // line throws; the empty catch then makes the method return false.
                XmlNode ssgNode = vcmSchema.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + this.m_ssgId + "']");
                XmlNode rootNode = ssgNode.ParentNode;

                // Existing groups are read as GroupObject children of the server group node's
                // parent, which makes them siblings of that node.
                XmlNodeList groupList = rootNode.SelectNodes("GroupObject");

                if (groupList != null)
                {
                    for (int groupIndex = 0; groupIndex < groupList.Count; groupIndex++)
                    {
                        // string.Compare is case-sensitive and compares the untrimmed text, so
                        // "Alpha" and "alpha" count as different names. A GroupObject without a
                        // GroupName child throws, and the catch below turns that into false.
                        if (string.Compare(this.controlTextBoxGroupName.Text, groupList[groupIndex].SelectSingleNode("GroupName").InnerText) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            // Reached when no name matched or when any step above threw.
            return false;
        }

        /// <summary>
        /// Called when pasting text to validate the pasted text
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void GroupNamePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Check if it is a string being pasted
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // The paste is either accepted whole or cancelled whole; it is never trimmed down
                // to the allowed characters.
                string pastedText = (string)e.DataObject.GetData(DataFormats.UnicodeText);

                // Check to see if the string is alphanumeric or underscore
                if (!InputValidator.IsAlpanumericUnderscore(pastedText))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Event handler for previewing text input
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void OnGroupNamePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!InputValidator.IsAlpanumericUnderscore(e.Text))
            {
                // Marking the event handled drops the typed text before the TextBox inserts it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Event handler for key down preview
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // All key filtering for the box is handed over to InputValidator.KeyDownHandler.
            InputValidator.KeyDownHandler(e);
        }

        /// <summary>
        /// Select all text when the text box has the focus
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox != null)
            {
                // Because the text is selected on focus, the first keystroke replaces the whole
                // current name.
                textbox.SelectAll();
            }
        }

        /// <summary>
        /// Event handler for text change event
        /// </summary>
        /// <param name="sender">Object triggering the event</param>
        /// <param name="e">Event arguments</param>
        private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Enable the OK button only when the user types text into the name field
            this.controlButtonOk.IsEnabled = !string.IsNullOrEmpty(this.controlTextBoxGroupName.Text.Trim());
        }

        /// <summary>
        /// Pass the new group name to Configuration
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Update()
        {
            bool success = false;

            VCM.VCM_Group newGroup = new VCM.VCM_Group();
            // The name is stored exactly as typed, without trimming, which matches the text the
            // duplicate check compared.
            newGroup.GroupName = this.controlTextBoxGroupName.Text;

            // Returns false whenever the configuration manager reports that the add failed.
            if (VCM.VCM_ConfigMngr.GetInstance().AddGroup(this.m_ssgId, newGroup))
            {
                success = true;
            }

            return success;
        }

        #endregion

        #region Events

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            // This controller is the only path by which OnOkClick reaches an update.
            this.m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            this.m_rootParentWindow = value;
        }

        #endregion
    }
}
