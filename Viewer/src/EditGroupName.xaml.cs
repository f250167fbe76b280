/*
 * Renames a storage server group by editing a cloned copy of its XML node. On OK it renames the
 * group's special "All Cameras" layout and any open window showing it, then notifies the update
 * controller. Update writes the clone back through ModifyConfig and closes the window only when
 * that succeeds, so OK by itself never closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using LYT;
using Viewer.Interfaces;

namespace Viewer 
{
    /// <summary>
    /// Interaction logic for EditGroupName.xaml
    /// </summary>
    public sealed partial class EditGroupName : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        private XmlDocument m_doc;
        /// <summary>
        /// Deep copy of the group node; edits stay out of the shared configuration DOM until Update
        /// commits them.
        /// </summary>
        private XmlNode m_ssgObjOwnCopy;
        private string m_ssgId;
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;

        public string GroupName {
            get {return controlTextBoxGroupName.Text;}
        }

        /// <summary>
        /// Leaves all fields unset; only the id constructor loads a group.
        /// </summary>
        public EditGroupName() {
            InitializeComponent();
        }

        public EditGroupName(string ssgId) {
            InitializeComponent();
            m_doc = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
            // Picks the first StorageServerGroupObject whose ID child equals ssgId; the id must
            // exist in the configuration, since the query returns null when nothing matches.
            m_ssgObjOwnCopy = m_doc.SelectSingleNode("descendant::StorageServerGroupObject[ID='"+ ssgId + "']");
            m_ssgObjOwnCopy = m_ssgObjOwnCopy.Clone();
            controlTextBoxGroupName.Text = m_ssgObjOwnCopy.SelectSingleNode("StorageServerGroupName").InnerText;
            // Focusing raises GotFocus, which selects the whole current name so typing replaces
            // it.
            controlTextBoxGroupName.Focus();
            m_ssgId = ssgId;
        }

        private void OnOkClick(object sender, RoutedEventArgs e) {
            //specail item name
            XmlNode ssgName = m_ssgObjOwnCopy.SelectSingleNode("StorageServerGroupName");

            // The old layout name is built before the node text is overwritten, for example "<All
            // Cameras resource> (Lobby)" for a group named Lobby.
            string m_oldSsgName = System.Windows.Application.Current.FindResource("stringConstantAllCameras").ToString() + " (" + ssgName.InnerText + ")";
            // Only the clone changes here; the live configuration is updated later in Update.
            ssgName.InnerText = controlTextBoxGroupName.Text;          
            // The path uses the group id and an untranslated part, so it stays the same whatever
            // the display language and whatever the group's name.
            LYT_LogicalPath filePath = new LYT_LogicalPath(new LYT_LogicalPathPart[] {
                new LYT_InvariantLogicalPathPart(m_ssgId),
                new LYT_InvariantLogicalPathPart("All Cameras")  //--no need  translate
            });
            //modying layout's Name attribute
            string m_ssgName = System.Windows.Application.Current.FindResource("stringConstantAllCameras").ToString() + " (" + controlTextBoxGroupName.Text + ")";
            ((App)System.Windows.Application.Current).LytMngr.RenameFile(m_oldSsgName, filePath, m_ssgName, (int)LYT_ViewerLayoutMngr.LayoutType.SPECIAL);

            // update the opened layout Name
            int windowIndex = -1;
            // Both indexes start at -1, and the open layout is renamed only when the lookup sets
            // both of them.
            int layoutIndex = -1;
            ViewerUIUtilities.GetDisplayWindowIndex.Invoke(m_oldSsgName, filePath, ref windowIndex, ref layoutIndex);
            if (windowIndex != -1 && layoutIndex != -1){
                ViewerUIUtilities.RenameLayout.Invoke(windowIndex, layoutIndex, m_ssgName);
            }

            // We do not call the Close() method here as it will be called after the config table is updated
            if (m_configUpdateController != null) {
                // With no controller set, nothing commits the change and the window stays open.
                m_configUpdateController.UpdateEventCallback(this, null);
            }
        }

        /// <summary>
        /// OK is disabled while the name is empty or only spaces.
        /// </summary>
        private void OnGroupNameChanged(object sender, RoutedEventArgs e) {
            //Work [#117785] At least ensure that we have a space checking 
            //as this will help to avoid overlapping name
            controlButtonOk.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(controlTextBoxGroupName.Text) ? true : false;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e) {
            controlTextBoxGroupName.SelectAll();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            // Keystroke filtering is left to InputValidator.
            InputValidator.KeyDownHandler(e);
        }

        /// <summary>
        /// Restrict user from pasting text with white-space to EditStorageServerGroupName textbox
        /// </summary>
        private void EditGroupNamePastingHandler(object sender, DataObjectPastingEventArgs e) {
            // Only string data is checked; a paste that contains any whitespace is cancelled as a
            // whole rather than trimmed.
            if (e.DataObject.GetDataPresent(typeof(String))) {
                string pastedText = (String)e.DataObject.GetData(DataFormats.UnicodeText);
                if (InputValidator.HasWhiteSpace(pastedText)) {
                    e.CancelCommand();
                }
            }
        }

        #region IConfigChildWindow Members

        /// <summary>
        /// Returns false and keeps the window open when ModifyConfig rejects the clone.
        /// </summary>
        public bool Update() {
            bool result = false;
            if (ViewerUIUtilities.VcmConfigMngr.ModifyConfig(m_ssgId,m_ssgObjOwnCopy)) {
                result = true;
                this.Close();
            }
            return result;
        }

        #endregion

        #region IConfigUpdatingClient Members

        /// <summary>
        /// Stored for OnOkClick, which reports the finished edit through it.
        /// </summary>
        public void SetConfigUpdatingClientController(IConfigUpdateController value) {
            m_configUpdateController = value;
        }

        #endregion

        #region IConfigChildWindow Members


        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        public void SetRootParentWindow(IConfigRootParentWindow value) {
            m_rootParentWindow = value;
        }

        #endregion
    }
}
