/*
 * Runs the modal storage server group settings window: the combo box picks a group, and
 * FilterBySSG narrows the camera, storage server and user lists, which are bound through
 * XmlDataProviders. Button states follow VCM_ConfigMngr permissions, the cap of five storage
 * servers and the cap of 24 users, and are recomputed when the selection, the group or a
 * permission changes. Actions open modal children through LaunchConfigChildModalWindow or call
 * DeleteFromConfig, and manager callbacks warn of conflicts, close children and refresh the
 * window. Retention limits are checked on focus loss, cached per group and written back only while
 * closing, where a declined shorter maximum cancels the close.
 */
namespace Viewer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using SSC;
    using VCM;
    using ViewerComm.CMN;
    using VLM;
    using Viewer.Interfaces;

    public sealed partial class StorageServerGroupSettings : Window, IConfigRootParentWindow, IConfigUpdateController, IModalProperty
    {
        #region IModalProperty implementation
        /// <summary>
        /// Tells IModalProperty callers that this window is always shown modally; the answer never
        /// depends on state.
        /// </summary>
        bool IModalProperty.IsModal()
        {  
            return true;
        }
        #endregion

        #region constants
        /// <summary>
        /// Fallback quantity when a group's config has no LowWaterMark or HighWaterMark:
        /// PopulateServerVideoStorage then shows an unticked minimum of 1 Days and an unticked
        /// maximum of 1 Weeks.
        /// </summary>
        private const int DefaultRetainedHistoryValue = 1; // day(s)
        private const int DefaultMinValue = 0;
        private const int DefaultMaximumValue = 99;
        /// <summary>
        /// Must match the x:Name values of the TabItems in the XAML, because HideShowUsersTab finds
        /// the tabs with FindName; if a tab is renamed in markup only, the lookup returns null and
        /// the hide logic does nothing.
        /// </summary>
        private const string ServersTabName  = "controlTabItemStorageServers";
        private const string UsersTabName    = "controlTabItemUsers";
       
        /// <summary>
        /// Cap on storage servers per group as counted by GetStorageServerCount. At 5 or more,
        /// EnableDisbleAddSS and UpdateDialog disable Add on the Storage Servers tab; below 5, the
        /// SSAdded and DeleteStorageServerSuccess paths enable it.
        /// </summary>
        private const int MaxStorageServer = 5;
        #endregion

        #region member variables
        /// <summary>
        /// The modal child window currently open through LaunchConfigChildModalWindow, or null when
        /// there is none; it is exposed as TopMost and owns conflict message boxes while it is
        /// open.
        /// </summary>
        private IConfigChildWindow m_topMost;
        /// <summary>
        /// Configuration DOM taken from ViewerUIUtilities.VcmConfigMngr at construction. The group
        /// combo, the Storage Servers tab and the Users tab bind to it, and OnUserCountUpdate and
        /// PopulateServerVideoStorage query it.
        /// </summary>
        private XmlDocument m_docConfig;
        /// <summary>
        /// One CollectionViewSource per list. Each wraps an XmlDataProvider and carries the
        /// FilterBySSG handler and the sort settings; ClearBinding releases them.
        /// </summary>
        private CollectionViewSource m_srcViewCameras;
        private CollectionViewSource m_srcViewStorageServers;
        private CollectionViewSource m_srcViewUsers;
        /// <summary>
        /// The providers are static, so every instance of this window reuses the same four objects.
        /// Each Populate method repoints their Document and XPath, and ClearBinding sets both to
        /// null on close so the providers stop referencing the configuration documents.
        /// </summary>
        private static XmlDataProvider m_xmlDataProvSSG;
        private static XmlDataProvider m_xmlDataProvCamTab;
        private static XmlDataProvider m_xmlDataProvSSTab;
        private static XmlDataProvider m_xmlDataProvUsersTab;
        /// <summary>
        /// Most recently constructed window, returned by GetInstance; ClearBinding resets it to
        /// null when the window closes.
        /// </summary>
        private static StorageServerGroupSettings m_self;
        #endregion

        #region member classes/structs/enums
        /// <summary>
        /// Snapshot of one group's Video Storage controls, kept in m_videoStorage so edits survive
        /// switching groups until SaveChanges writes them. Quantities are kept as the text box
        /// strings, not as numbers. Being a struct, every read from the collection is a copy, so
        /// changing a field never updates the cached entry by itself; UpdateVideoStorageInformation
        /// removes the entry and adds it again instead.
        /// </summary>
        private struct SsgVideoStorage
        {
            /// <summary>
            /// The enum names double as the XML text: ToString gives Days or Weeks for
            /// RetainedDurationUnit, and MapStringToDurationUnit reads the same words back.
            /// </summary>
            public enum DurationUnit { Days, Weeks }

            private string m_ssgId;
            private bool m_isMinChecked;
            private string m_minValue;
            private DurationUnit m_minUnit;
            private bool m_isMaxChecked;
            private string m_maxValue;
            private DurationUnit m_maxUnit;

            /// <summary>
            /// Translates a unit combo index. Only 0 is Days; every other value is Weeks, including
            /// -1 when nothing is selected.
            /// </summary>
            public static DurationUnit MapIndexToDurationUnit(int selectedIndex)
            {
                // 0 days
                // 1 weeks
                if (selectedIndex == 0)
                {
                    return DurationUnit.Days;
                }
                return DurationUnit.Weeks;
            }

            /// <summary>
            /// Inverse of MapIndexToDurationUnit: gives the SelectedIndex of the Days or Weeks item
            /// in the unit combos.
            /// </summary>
            public static int MapDurationUnitToIndex(DurationUnit unit)
            {
                // 0 days
                // 1 weeks
                if (unit == DurationUnit.Days)
                {
                    return 0;
                }
                return 1;
            }

            /// <summary>
            /// The comparison is case-sensitive. Only the exact text Days yields Days; anything
            /// else, such as days, an empty string or null, maps to Weeks.
            /// </summary>
            public static DurationUnit MapStringToDurationUnit(string strDuration)
            {
                if (string.Compare(strDuration, "Days") == 0)
                {
                    return DurationUnit.Days;
                }
                return DurationUnit.Weeks;
            }

            public string SsgId
            {
                get { return m_ssgId; }
                set { m_ssgId = value; }
            }

            public bool IsMinChecked
            {
                get { return m_isMinChecked; }
                set { m_isMinChecked = value; }
            }

            public string MinValue
            {
                get { return m_minValue; }
                set { m_minValue = value; }
            }

            /// <summary>
            /// The setter stores Days for Days and Weeks for every other value, so an enum value
            /// cast from an out-of-range integer becomes Weeks.
            /// </summary>
            public DurationUnit MinUnit
            {
                get
                {
                    return m_minUnit;
                }
                set
                {
                    if (value == DurationUnit.Days)
                    {
                        m_minUnit = DurationUnit.Days;
                    }
                    else
                    {
                        m_minUnit = DurationUnit.Weeks;
                    }
                }
            }

            public bool IsMaxChecked
            {
                get { return m_isMaxChecked; }
                set { m_isMaxChecked = value; }
            }

            public string MaxValue
            {
                get { return m_maxValue; }
                set { m_maxValue = value; }
            }

            /// <summary>
            /// Same rule as MinUnit: any value other than Days is stored as Weeks.
            /// </summary>
            public DurationUnit MaxUnit
            {
                get
                {
                    return m_maxUnit;
                }
                set
                {
                    if (value == DurationUnit.Days)
                    {
                        m_maxUnit = DurationUnit.Days;
                    }
                    else
                    {
                        m_maxUnit = DurationUnit.Weeks;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// View over the StorageServerGroupObject nodes that feed the group combo box;
        /// PopulateSSGComboBox rebuilds it each time it runs.
        /// </summary>
        private CollectionViewSource m_srcViewSSG;
        /// <summary>
        /// Sort state shared by all three lists: the header clicked last and its direction. A
        /// second click on the same header reverses the order, while a click on any other header,
        /// even in another tab, starts ascending.
        /// </summary>
        private GridViewColumnHeader m_lastSelectedHeader;
        private ListSortDirection m_lastSortDirection = ListSortDirection.Ascending;
        /// <summary>
        /// ID of the group whose retention the controls show and whose permissions gate the
        /// buttons. Only PopulateServerVideoStorage assigns it, so it stays null until a group is
        /// selected, and it still holds the previous group during the first part of
        /// OnSSGSelectionChanged.
        /// </summary>
        private string m_currentSsgId;
		/// <summary>
		/// This camera ID and m_isCameraPropertiesLaunched are set only while the CameraProperties
		/// dialog is open. OnReceivedNotificationCallback uses them to react to
		/// ModifyOpaqueDataSuccess only when it concerns that camera.
		/// </summary>
		private string m_currentCamId;
        /// <summary>
        /// Cache of per-group video storage settings with at most one entry per SsgId. Entries are
        /// appended the first time a group is shown and replaced by UpdateVideoStorageInformation.
        /// SaveChanges writes every entry, so edits made to several groups are all saved when the
        /// window closes.
        /// </summary>
        private Collection<SsgVideoStorage> m_videoStorage;
        /// <summary>
        /// Toggled at the end of every PopulateServerVideoStorage call that finds its group. When
        /// true, the next call rereads the retention from the XML even for a cached group; when
        /// false, a cached group's stored values are shown. Example: the first visit to a group
        /// reads and caches the XML and sets the flag; the next call rereads the XML without
        /// caching and clears the flag.
        /// </summary>
        private bool m_isVideoStorageRefresh;
        /// <summary>
        /// Upper limit on users per group: OnUserCountUpdate enables Add on the Users tab only
        /// while the group's UserObject count is below 24.
        /// </summary>
        private int MaxUserCount = 24;
        /// <summary>
        /// True while the settings-conflict message box is open. MessageBox.Show runs a nested
        /// message loop, so other callbacks and focus-loss handlers can run in the meantime; they
        /// check this flag so that no second box appears and validation is skipped.
        /// </summary>
        private bool m_hasMessageBox;
        private bool m_isCameraPropertiesLaunched;
		/// <summary>
		/// True while a duration LostFocus handler shows its empty-value warning, so the focus
		/// change caused by that message box does not run the same validation again.
		/// </summary>
		private bool m_hasMinMaxDurationMessageBox;
        private VCM_ConfigMngr m_configMngr;
                
        /// <summary>
        /// Order matters here. The views must exist before EnableDisableSettingsTabs reads their
        /// View properties. The four manager callbacks are registered only after every list is
        /// bound, and each has a matching unregistration in OnClosing. Turning the input method off
        /// on both duration boxes means text reaches them only as direct keystrokes, which the
        /// preview handlers filter through InputValidator.
        /// </summary>
        public StorageServerGroupSettings()
        {
            InitializeComponent();
            // Every group, server and user list binds to this document, so its contents are what
            // the window shows.
            m_docConfig = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM; // read from copy
            m_configMngr = VCM_ConfigMngr.GetInstance();
            m_videoStorage = new Collection<SsgVideoStorage>();

            // Disable the add storage server button here as depending on the selected index of the SSG, this will already be disabled.
            controlButtonAdd002.IsEnabled = false;
            controlButtonGroups.IsEnabled = false;
            
            // The group combo is populated first, then each tab's view. Each tab lists the items
            // of all groups until a group is selected and OnSSGSelectionChanged attaches
            // FilterBySSG.
            PopulateSSGComboBox();
            PopulateCamerasTab();
            PopulateServersTab();
            PopulateUsersTab();
            
            // Applies permission-based enablement once all views exist; at this point
            // m_currentSsgId is still null, because no group has been loaded yet.
            EnableDisableSettingsTabs();

            // Register the update and notify callbacks.
            ViewerUIUtilities.VcmConfigMngr.RegisterClient(UpdateDialog);
            ViewerUIUtilities.VcmConfigMngr.RegisterForNotifyConfigUpdate(OnReceivedNotificationCallback);
            ViewerUIUtilities.VcmConfigMngr.RegisterForUserGroupUpdate(ReceivedUserUpdates);
            ViewerUIUtilities.VcmConfigMngr.RegisterForPermissions(UpdateForPermissionChange);

            // Disable input method on min/max duration textbox
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(controlTextBoxMinDuration, false);
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(controlTextBoxMaxDuration, false);

            // OnClosed releases the bindings and providers after the window is gone; the Closing
            // handler wired in the XAML is where saving and unregistering happen.
            Closed += OnClosed;
            m_self = this;
        }
        /// <summary>
        /// Static access to the open window for other code; returns null before any instance is
        /// built and after that instance's Closed event.
        /// </summary>
        public static StorageServerGroupSettings GetInstance()
        {
            return m_self;
        }
        /// <summary>
        /// The Cameras tab needs the camera-properties permission for the list grid, Find and Add.
        /// Disabling the grid also blocks selecting rows and sorting by header. Edit and Remove
        /// also need a selected row, and OnListViewSelectionChanged narrows Edit further by the
        /// camera's Header value.
        /// </summary>
        private void EnableDisableCamerasTab()
        {
            bool hasEditSSGSettings = m_configMngr.HasPermission(m_currentSsgId, VCM_PermissionType.VCM_PERM_EDITCAMERA);
            bool enableDisableSelectedItems = false;
          
            // determine if any items are selected
            if (m_srcViewCameras.View != null && controlListViewCameras.Items.Count > 0 && controlListViewCameras.SelectedItems.Count > 0)
            {
               enableDisableSelectedItems = hasEditSSGSettings;
                
            }

            // set the tab control's default state and item based on edit ssg settings permissions
            controlGrid004.IsEnabled = hasEditSSGSettings;
            controlButtonFindCamera.IsEnabled = hasEditSSGSettings;
            controlButtonAdd001.IsEnabled = hasEditSSGSettings;

            // set the enable/disable state of the selected items
            controlButtonEdit001.IsEnabled = enableDisableSelectedItems;
            controlButtonRemove001.IsEnabled = enableDisableSelectedItems;

        }
        /// <summary>
        /// The Storage Servers tab follows the storage-server permission for the list, Add, Edit
        /// and the Video Storage group box. Remove also needs more than one listed server, so a
        /// group's last server cannot be removed. Example: with the permission, two servers enable
        /// Remove and one does not.
        /// </summary>
        private void EnableDisableServersTab()
        {
            bool hasEditSSGSettings = m_configMngr.HasPermission(m_currentSsgId, VCM_PermissionType.EditSSGSettings);
            bool enableDisableSelectedItems = false;

            // determine if any items are selected
            // determine if has only 1 storage server count
            if (m_srcViewStorageServers.View != null && controlListViewStorageServers.Items.Count > 1)
            {
                enableDisableSelectedItems = hasEditSSGSettings;
            }

            // set the tab control's default state and items based on edit storage server settings permissions
            controlGrid006.IsEnabled = hasEditSSGSettings;
            controlButtonAdd002.IsEnabled = hasEditSSGSettings;
            controlButtonEdit002.IsEnabled = hasEditSSGSettings;
            
            // set the enable/disable state of the selected items
            controlButtonRemove002.IsEnabled = enableDisableSelectedItems;
            
            // set the video storage
            controlGroupBoxVideoStorage.IsEnabled = hasEditSSGSettings;
            
            
        }
        /// <summary>
        /// The Users tab follows the users-and-groups permission for Add and Edit. Remove needs
        /// more than one listed user, and when the permission holds, OnUserCountUpdate may turn Add
        /// off again at the user cap.
        /// </summary>
        private void EnableDisableUsersTab()
        {
            bool hasEditUsersGroupSettings = m_configMngr.HasPermission(m_currentSsgId, VCM_PermissionType.EditUsersAndGroups);
            bool enableDisableSelectedItems = false;

            //determine if any items are selected
            //determine if has only1 child count
            if (m_srcViewUsers.View != null && controlListViewUsers.Items.Count > 1)
            {
                enableDisableSelectedItems = hasEditUsersGroupSettings;
            }

            // set the tab control's default state and items based on edit users group settings permissions
            controlButtonAdd003.IsEnabled = hasEditUsersGroupSettings;
            controlButtonEdit003.IsEnabled = hasEditUsersGroupSettings;
            
            // set the enable/disable state of the selected items
            controlButtonRemove003.IsEnabled = enableDisableSelectedItems;

            if (hasEditUsersGroupSettings)
            {
                OnUserCountUpdate(m_currentSsgId);
            }
        }
        /// <summary>
        /// Recomputes the buttons of every tab. It runs after construction, after a group change
        /// and after a settings conflict.
        /// </summary>
        private void EnableDisableSettingsTabs()
        {
            EnableDisableCamerasTab();
            EnableDisableServersTab();
            EnableDisableUsersTab();

            controlButtonAdd002.IsEnabled = false;
            EnableDisbleAddSS();
        }
        /// <summary>
        /// Enables Add on the Storage Servers tab only with a group selected, fewer than
        /// MaxStorageServer servers and the storage-server permission. Example: 4 servers with the
        /// permission enable it, and 5 servers disable it. With no group selected, or below the cap
        /// without the permission, the button keeps its current state.
        /// </summary>
        private void EnableDisbleAddSS()
        {
            XmlElement component = controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string strSsgId = component.SelectSingleNode("ID").InnerXml;
                int iSSgCount = m_configMngr.GetStorageServerCount(strSsgId);
                if (iSSgCount >= MaxStorageServer)
                {
                    controlButtonAdd002.IsEnabled = false;
                    return;
                }
                if (m_configMngr.HasPermission(strSsgId, VCM_PermissionType.EditSSGSettings))
                {
                    controlButtonAdd002.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Hides the Users tab when the current group lacks the users-and-groups permission and
        /// shows it otherwise, including while m_currentSsgId is still null. Visibility.Hidden
        /// keeps the header's layout slot, unlike Collapsed.
        /// </summary>
        private void HideShowUsersTab()
        {
            TabItem usersTab = controlTabControlForTabs.FindName(StorageServerGroupSettings.UsersTabName) as TabItem;

            if (usersTab != null)
            {
                // Handles scenario where the viewer is registered to 2 different SSGs A+B
                // UserAccountSettings changes the viewer connection from A to B 
                // This only unlocks the UserTab for user A and not B
                if ((m_currentSsgId != null) && (!VCM_ConfigMngr.GetInstance().HasPermission(m_currentSsgId, VCM_PermissionType.EditUsersAndGroups)))
                {
                    usersTab.Visibility = System.Windows.Visibility.Hidden;

                    // A hidden tab that stays selected keeps its content on screen, so focus moves
                    // to the Storage Servers tab; focusing a TabItem makes the TabControl select
                    // it.
                    if (usersTab.IsSelected)
                    {
                        TabItem serversTab = controlTabControlForTabs.FindName(StorageServerGroupSettings.ServersTabName) as TabItem;
                        if (serversTab != null)
                        {
                            serversTab.Focus();
                        }
                    }
                }
                else
                {
                    usersTab.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Selects a tab from a one-based tag: tag 1 picks the Cameras tab (index 0) and tag 3 the
        /// Users tab (index 2). A tag of 0, a negative tag or a tag past the last tab changes
        /// nothing. Focusing the TabItem is what selects it.
        /// </summary>
        public void FocusSelectedTab(int tag)
        {
            int index = 0;

            if (tag > 0)
            {
                // This selects the appropriate tab, as specified by tag.
                for (int i = 0; i < controlTabControlForTabs.Items.Count; i++)
                {
                    TabItem currentTabItem = controlTabControlForTabs.Items[i] as TabItem;

                    // This is to assure that the zero based enum tags are transformed for index usage.
                    index = tag - 1;

                    if (Object.Equals(index, i))
                    {
                        currentTabItem.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// This callback is used to inform the viewer that a config update has been made to the system.  
        /// This is triggered by updates coming from other viewers.  It is registered on launch, and removed on exit.
        /// </summary>
        /// <param name="ssgId"> The id of the SSG that the update applies to.</param>
        private void UpdateDialog(string ssgId, string camId, VCM_UpdateType type)
        {
            // Counted for the group named in the callback, which need not be the group shown here;
            // the storage-server cases compare this count with MaxStorageServer.
            int iSsgCount = m_configMngr.GetStorageServerCount(ssgId);

            switch (type)
            {
                // The camera provider already points at XmlCameras, so only the view is refreshed,
                // which reapplies its filter and sort.
                case VCM_UpdateType.UpdateType_ConfigCameraSettings:
                    // When we add camera, no need for new xmlprovider, just do a refresh on the xml node collection view
					
                    if (m_srcViewCameras != null && m_srcViewCameras.View != null) 
                    {
                        m_srcViewCameras.View.Refresh();
                    }
                    break;
                // A renamed group rebinds the combo box, then selects the first row of every
                // non-empty list.
                case VCM_UpdateType.ServerName:
                    // When we modify SSG, we can reuse the existing storage server xml provider here
                    PopulateSSGComboBox();
                    SelectFirstItem();

                    break;
                case VCM_UpdateType.UpdateType_SSNameChanged:
                    if (iSsgCount >= MaxStorageServer)
                    {
                        controlButtonAdd002.IsEnabled = false;                        
                    }
                    break;

                // Re-enables Add while the group is still below the storage server cap.
                case VCM_UpdateType.UpdateType_SSAdded:
                    if (iSsgCount < MaxStorageServer)
                    {
                        controlButtonAdd002.IsEnabled = true;
                    }
                    break;
                case VCM_UpdateType.UpdateType_SSSettingsChanged:
                    break;
            }
        }
        /// <summary>
        /// Recomputes the Add user button for the group named in the callback when users or
        /// settings change; it does not check whether that group is the one shown.
        /// </summary>
        private void ReceivedUserUpdates(string ssgId, VCM_UpdateType type)
        {
            switch (type)
            {
                case VCM_UpdateType.UpdateType_UserUpdated:                
                case VCM_UpdateType.UpdateType_SSSettingsChanged:
                    OnUserCountUpdate(ssgId);
                    break;
            }
        }
        /// <summary>
        /// Finds the Configuration element whose StorageServerGroupObject ID equals ssgId, then
        /// counts that element's direct UserObject children. Example: 23 users leave Add enabled
        /// and 24 disable it. If no Configuration matches, the button is left unchanged. The
        /// permission is not checked here; EnableDisableUsersTab calls this only when the
        /// permission holds.
        /// </summary>
        private void OnUserCountUpdate(string ssgId)
        {
            // check if number of users added is not max allowed
            // if Max, disable the AddUser button
            // else, if !Max, Enable the AddUser button

            XmlNode foundSSGNode = null;
            XmlNode idNode = null;
            
            // The search runs over Configuration elements so that the users are counted in the
            // same element as the group ID, because UserObject nodes sit beside
            // StorageServerGroupObject.
            XmlNodeList configNodes = m_docConfig.SelectNodes("descendant::Configuration");
            foreach (XmlNode configNode in configNodes)
            {
                idNode = configNode.SelectSingleNode("descendant::StorageServerGroupObject/ID");
                
                if (idNode != null)
                {
                    if (ssgId.Equals(idNode.InnerText))
                    {
                        foundSSGNode = configNode;
                        break;
                    }
                }
            }

            if (foundSSGNode != null)
            {
                XmlNodeList userNodes = foundSSGNode.SelectNodes("UserObject");
                if (userNodes != null)
                {
                    controlButtonAdd003.IsEnabled = userNodes.Count < MaxUserCount;
                }
            }
        }
        /// <summary>
        /// This callback is used to inform the viewer that an external change has been applied to the system.  
        /// This is triggered by updates coming from a source outside the viewer, such as another program like Configuration Wizard.
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="csId"></param>
        /// <param name="updateName"></param>
        private void OnReceivedNotificationCallback(string ssgId, string csId, string updateName)
        {                            
			// Notifications for any group other than the one shown are ignored.
			if (ssgId.Equals(m_currentSsgId))
			{
                int iSsgCount = m_configMngr.GetStorageServerCount(ssgId);
                switch (updateName)
                {
                    // Each of these updates can leave the data under open dialogs out of date, so
                    // the user is warned, and then the child dialogs are closed and the window is
                    // refreshed.
                    case "AddCameraServerSuccess":
                    case "ModifyCameraSuccess":
                    case "DeleteCameraServerSuccess":
                    case "ModifyLocalDriveSuccess":
                    case "DeleteGroupSuccess":
                    case "AddUserSuccess":
                    case "ModifyUserSuccess":
                    case "ModifyPasswordSuccess":
                    case "DeleteUserSuccess":
                    case "AddGroupSuccess":
                    case "ModifyGroupSuccess":
                    case "ConfigureDiskManagementSuccess":
                    case "ConfigureGroupNameSuccess":
                    case "ModifyCameraServerSuccess":
                        DisplaySettingsConflictMessage();
                        ExecuteOnSettingsConflict();
                        break;
                    // Opaque-data changes matter only while CameraProperties is open for the exact
                    // camera the notification names; otherwise no warning is shown.
                    case "ModifyOpaqueDataSuccess":
                        if (m_isCameraPropertiesLaunched)
                        {                       
                            if (csId.Equals(m_currentCamId) == true)
                            {
                                DisplaySettingsConflictMessage();
                                ExecuteOnSettingsConflict();
                            }
                        }
                        break;
                    case "AddStorageServerSuccess":
                        DisplaySettingsConflictMessage();
                        ExecuteOnSettingsConflict();
                        break;
                    // Re-enables Add when the deletion brought the group below the cap, before the
                    // usual conflict handling.
                    case "DeleteStorageServerSuccess":
                        if (iSsgCount < MaxStorageServer)
                        {
                            controlButtonAdd002.IsEnabled = true;
                        }
                        DisplaySettingsConflictMessage();
                        ExecuteOnSettingsConflict();
                        break;
                    default:
                        break;
                }
			}
        }
        /// <summary>
        /// Shows one warning at a time. The flag is raised before the blocking MessageBox.Show and
        /// lowered after it, so callbacks that run during its nested message loop return without
        /// opening a second box. When a modal child is open, the box is owned by that child so it
        /// appears above the child rather than behind it.
        /// </summary>
        private void DisplaySettingsConflictMessage() 
        {
            if (!m_hasMessageBox)
            {
                m_hasMessageBox = true;
                String msgCaption = Application.Current.FindResource("MsgProductName").ToString();
                String msgText = String.Format(Application.Current.FindResource("MsgSettingsConflictError") as string);

                if (TopMost == null)
                {
                    MessageBox.Show(this, msgText, msgCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(TopMost as Window, msgText, msgCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                m_hasMessageBox = false;
            }
        }        
		/// <summary>
		/// Acts only when both IDs are present and groupId is the group this viewer is connected
		/// through for ssgId. The four permission names listed trigger a settings refresh. Any
		/// matching change, listed or not, shows the permission-changed message on the main window
		/// unless an UpdateThumbnail instance exists.
		/// </summary>
		private void UpdateForPermissionChange(string ssgId, string groupId, Collection<string> keywords, string permissionType, VCM_UpdateType updateType)
        {
            string connectedGrpId = string.Empty;
            connectedGrpId = VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(groupId))
            {
                if (connectedGrpId.Equals(groupId))
                {
                    switch (permissionType)
                    {
                        case "ViewStorageServerGroupSettings":
                        case "EditStorageServerGroupSettings":
                        case "EditCameraProperties":
                        case "ViewEditUsersAndGroups":
                            ExecuteOnSettingsConflict();
                            break;
                        default:
                            break;
                    }

                    if (!UpdateThumbnail.HasInstance())
                    {
                        ViewerUIUtilities.DisplayPermissionChangedMessage(ViewerUIUtilities.GetCurMainWindow());
                    }

                }
            }
        }
        /// <summary>
        /// Shared refresh after an outside change: closes open children, reloads the video storage
        /// controls, re-evaluates the Users tab and every button, and closes the window if viewing
        /// group settings is no longer permitted.
        /// </summary>
        private void ExecuteOnSettingsConflict()
        {
            // Children are closed only when no conflict message is showing. CloseAllChildDialogs
            // recurses, so grandchildren close before their owners.
            if (!m_hasMessageBox)
            {
                CloseAllChildDialogs(this);
            }

            // Reloading here also flips m_isVideoStorageRefresh, so whether the values come from
            // the XML or from the cache depends on the flag's state at this call.
            PopulateServerVideoStorage();
            HideShowUsersTab();

            // Null event args are fine, because the handler uses only the sender.
            OnListViewSelectionChanged(controlListViewCameras, null);
            OnListViewSelectionChanged(controlListViewStorageServers, null);

            EnableDisableSettingsTabs();

            // check if user can still view ssg settings
            if ((m_currentSsgId != null) && !VCM_ConfigMngr.GetInstance().HasPermission(m_currentSsgId, VCM_PermissionType.EditSSGSettings))
            {
                // Close raises Closing, so OnClosing can still cancel it, for example when the
                // maximum duration box does not hold an integer or the user declines a shorter
                // maximum.
                Close();
            }
        }

        /// <summary>
        /// Binds the group combo to the StorageServerGroupObject nodes of the config document
        /// through the shared static provider. NotifyOnTargetUpdated together with
        /// AddTargetUpdatedHandler routes every target update to OnSSGComboBoxUpdated. This runs at
        /// construction and again when a group is renamed, and each call creates a new view and
        /// binding.
        /// </summary>
        private void PopulateSSGComboBox()
        {
            Binding myBinding = new Binding();
            Binding.AddTargetUpdatedHandler(controlComboBoxGroupName, this.OnSSGComboBoxUpdated);

            m_srcViewSSG = new CollectionViewSource();
            
            if (m_xmlDataProvSSG == null)
	        {
                m_xmlDataProvSSG = new XmlDataProvider();
	        }
            
            m_srcViewSSG.Source = m_xmlDataProvSSG;

			m_xmlDataProvSSG.Document = m_docConfig;
            m_xmlDataProvSSG.XPath = "/ConfigManager/Configuration/StorageServerGroupObject";
            
            myBinding.Source = m_srcViewSSG;
            myBinding.Mode = BindingMode.OneWay;
            myBinding.NotifyOnTargetUpdated = true;

            controlComboBoxGroupName.SetBinding(ItemsControl.ItemsSourceProperty, myBinding);
        }
        /// <summary>
        /// After an update, a combo with items and a selected item but empty Text has not rendered
        /// the selected node's Name. Refreshing the provider reruns its XPath query, so the items
        /// and the displayed name are rebuilt.
        /// </summary>
        private void OnSSGComboBoxUpdated(object sender, DataTransferEventArgs e)
        {
            ComboBox ssgCB = sender as ComboBox;
            if (ssgCB != null)
            {
                if (ssgCB.Items.Count > 0 && ssgCB.SelectedItem != null)
                {
                    if (string.IsNullOrEmpty(ssgCB.Text))
                    {
                        m_xmlDataProvSSG.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other tabs, cameras come from the separate XmlCameras document of the
        /// configuration manager, one row per Camera element. FilterBySSG later matches each row to
        /// a group by its GroupId.
        /// </summary>
        private void PopulateCamerasTab()
	    {
		    Binding myBinding = new Binding();

            m_srcViewCameras = new CollectionViewSource();

            if (m_xmlDataProvCamTab == null)
            {
                m_xmlDataProvCamTab = new XmlDataProvider();
            }

            m_srcViewCameras.Source = m_xmlDataProvCamTab;
            m_xmlDataProvCamTab.Document = ViewerUIUtilities.VcmConfigMngr.XmlCameras;
            m_xmlDataProvCamTab.XPath = "/Cameras/Camera";

            myBinding.Source = m_srcViewCameras;
            myBinding.Mode = BindingMode.OneWay;

            controlListViewCameras.SetBinding(ItemsControl.ItemsSourceProperty, myBinding);

            // Sets Edit and Remove for the initial empty selection; the handler ignores the event
            // args.
            OnListViewSelectionChanged(controlListViewCameras, null);
        }
        /// <summary>
        /// Setting index 0 raises each list's SelectionChanged, which recomputes that list's Edit
        /// and Remove buttons; empty lists are left alone.
        /// </summary>
        private void SelectFirstItem()
        {
            if (controlListViewCameras.Items.Count != 0)
            {
                controlListViewCameras.SelectedIndex = 0;
            }
            if (controlListViewStorageServers.Items.Count != 0)
            {
                controlListViewStorageServers.SelectedIndex = 0;
            }
            if (controlListViewUsers.Items.Count != 0)
            {
                controlListViewUsers.SelectedIndex = 0;
            }        
        }
        /// <summary>
        /// Once the window is first drawn, each list is sorted ascending by its first column and
        /// then its first row is selected. Sorting first means the selected row is the first in
        /// sorted order. A missing view is logged instead of sorted.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            if (m_srcViewCameras != null)
            {
                // Sort by camera name when the tab is displayed
                SortCamerasTab(0, ListSortDirection.Ascending);

                if (controlListViewCameras.Items.Count > 0)
                {
                    controlListViewCameras.SelectedIndex = 0;
                }
            }
            else
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Cameras tab was not sorted.");
            }

            if (m_srcViewStorageServers != null)
            {
                // Sort by storage server name when the tab is displayed
                SortStorageServersTab(0, ListSortDirection.Ascending);

                if (controlListViewStorageServers.Items.Count > 0)
                {
                    controlListViewStorageServers.SelectedIndex = 0;
                }
            }
            else
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Storage Servers tab was not sorted.");
            }

            if (m_srcViewUsers != null)
            {
                // Sort by username when the tab is displayed
                SortUsersTab(0, ListSortDirection.Ascending);

                if (controlListViewUsers.Items.Count > 0)
                {
                    controlListViewUsers.SelectedIndex = 0;
                }
            }
            else
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Users tab was not sorted.");
            }
        }       
        /// <summary>
        /// Binds every StorageServerObject of every group. FilterBySSG keeps only the servers whose
        /// grandparent StorageServerGroupObject matches the selected group. The Add button is then
        /// evaluated for the group shown.
        /// </summary>
        private void PopulateServersTab()
        {
            Binding myBinding = new Binding();
            m_srcViewStorageServers = new CollectionViewSource();

            if (m_xmlDataProvSSTab == null)
            {
                m_xmlDataProvSSTab = new XmlDataProvider();
            }

            m_srcViewStorageServers.Source = m_xmlDataProvSSTab;
            m_xmlDataProvSSTab.Document = m_docConfig;
            m_xmlDataProvSSTab.XPath = "/ConfigManager/Configuration/StorageServerGroupObject/StorageServers/StorageServerObject";

            myBinding.Source = m_srcViewStorageServers;
            myBinding.Mode = BindingMode.OneWay;

            controlListViewStorageServers.SetBinding(ItemsControl.ItemsSourceProperty, myBinding);
            
            OnListViewSelectionChanged(controlListViewStorageServers, null);
            EnableDisbleAddSS();
        }
        /// <summary>
        /// Binds every UserObject under any Configuration element and sorts by UserName before the
        /// binding is set, so the list's first view is already sorted.
        /// </summary>
        private void PopulateUsersTab()
        {
            Binding myBinding = new Binding();
            m_srcViewUsers = new CollectionViewSource();

            if (m_xmlDataProvUsersTab == null)
            {
                m_xmlDataProvUsersTab = new XmlDataProvider();
            }

            m_srcViewUsers.Source = m_xmlDataProvUsersTab;
            m_xmlDataProvUsersTab.Document = m_docConfig;
            m_xmlDataProvUsersTab.XPath = "/ConfigManager/Configuration/UserObject";

            SortUsersTab(0, ListSortDirection.Ascending);

            myBinding.Source = m_srcViewUsers;
            myBinding.Mode = BindingMode.OneWay;

            controlListViewUsers.SetBinding(ItemsControl.ItemsSourceProperty, myBinding);

            // Disables Edit and Remove while nothing is selected; both arguments are ignored.
            OnUsersSelectionChanged(null, null);
        }
        /// <summary>
        /// Loads the selected group's retention into the Video Storage controls, from the cache or
        /// from the group's DiskManagement/RetainedHistory XML, and records the group in
        /// m_currentSsgId. A LowWaterMark or HighWaterMark node means a ticked checkbox with its
        /// unit and quantity; no node means unticked with the defaults. Any exception, such as one
        /// from a missing child node, ends the method silently with the controls only partly set.
        /// </summary>
        private void PopulateServerVideoStorage()
        {
            try
            {
                XmlElement component = controlComboBoxGroupName.SelectedItem as XmlElement;

                if (component != null)
                {
                    m_currentSsgId = component.SelectSingleNode("ID").InnerXml;

                    // The ID is placed between single quotes inside the XPath to find this group's
                    // node in the config document.
                    XmlNode ssgNameId = m_docConfig.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + m_currentSsgId + "']");
                    if (ssgNameId != null)
                    {
                        // Start by creating a new video storage entry for this group.
                        SsgVideoStorage videoStorage = new SsgVideoStorage();
                        videoStorage.SsgId = m_currentSsgId;

                        bool isStored = false;
                        for (int i = 0; i < m_videoStorage.Count; i++)
                        {
                            if (m_currentSsgId == m_videoStorage[i].SsgId) // Determine if there is a currently stored entry for this group.
                            {
                                videoStorage = m_videoStorage[i];
                                isStored = true;
                                break;
                            }
                        }

                        // If this method is being called because of a refresh or there are no
                        // previously stored entries for this group, ...
                        if (m_isVideoStorageRefresh || !isStored)
                        {
                            // populate fields and status of video storage controls in settings window
                            XmlNode minNode = ssgNameId.SelectSingleNode("DiskManagement/RetainedHistory/LowWaterMark");

                            // Example: a LowWaterMark with RetainedDurationUnit Weeks and
                            // RetainedDurationQuantity 2 gives a ticked minimum of 2 Weeks.
                            if (minNode != null)
                            {
                                videoStorage.MinUnit = SsgVideoStorage.MapStringToDurationUnit(minNode.SelectSingleNode("RetainedDurationUnit").InnerText);
                                videoStorage.MinValue = minNode.SelectSingleNode("RetainedDurationQuantity").InnerText;
                                videoStorage.IsMinChecked = true;
                            }
                            else // If no minimum duration is set in the config file...
                            {
                                videoStorage.MinUnit = SsgVideoStorage.DurationUnit.Days;
                                videoStorage.MinValue = DefaultRetainedHistoryValue.ToString();
                                videoStorage.IsMinChecked = false;
                            }

                            XmlNode maxNode = ssgNameId.SelectSingleNode("DiskManagement/RetainedHistory/HighWaterMark");

                            if (maxNode != null)
                            {
                                videoStorage.MaxUnit = SsgVideoStorage.MapStringToDurationUnit(maxNode.SelectSingleNode("RetainedDurationUnit").InnerText);
                                videoStorage.MaxValue = maxNode.SelectSingleNode("RetainedDurationQuantity").InnerText;
                                videoStorage.IsMaxChecked = true;
                            }
                            else // If no maximum duration is set in the config file...
                            {
                                videoStorage.MaxUnit = SsgVideoStorage.DurationUnit.Weeks;
                                videoStorage.MaxValue = DefaultRetainedHistoryValue.ToString();
                                videoStorage.IsMaxChecked = false;
                            }
                        }

                        // Only a first visit is cached. A reread for
                        // a cached group changes only this local copy, so the entry in
                        // m_videoStorage keeps its earlier values.
                        if (!isStored)
                        {
                            //cache video storage
                            m_videoStorage.Add(videoStorage);
                        }
                        // Flipping the flag rather than clearing it makes successive calls
                        // alternate between rereading the XML and using the cache.
                        m_isVideoStorageRefresh = !m_isVideoStorageRefresh;

                        // populate the controls with data stored in cache
                        this.controlComboBoxMinDuration.SelectedIndex = SsgVideoStorage.MapDurationUnitToIndex(videoStorage.MinUnit);
                        this.controlTextBoxMinDuration.Text = videoStorage.MinValue;
                        this.controlCheckBoxEnsureMinDuration.IsChecked = videoStorage.IsMinChecked;
                        this.controlComboBoxMaxDuration.SelectedIndex = SsgVideoStorage.MapDurationUnitToIndex(videoStorage.MaxUnit);
                        this.controlTextBoxMaxDuration.Text = videoStorage.MaxValue;
                        this.controlCheckBoxRestrictMaxDuration.IsChecked = videoStorage.IsMaxChecked;
                        // Nothing else in this class enables this checkbox again, so once a group
                        // has been shown, the ticked state of the maximum comes only from what is
                        // loaded.
                        this.controlCheckBoxRestrictMaxDuration.IsEnabled = false;      // Prevent the overriding of the limit checkbox behavior.
                        // Calling both click handlers with null arguments syncs the enabled state
                        // of the text boxes and unit combos with their checkboxes and, when both
                        // limits are ticked, enforces minimum ≤ maximum. int.Parse on an empty
                        // quantity throws here, and the catch below swallows it.
                        OnMinDurationClick(null, null);
                        OnMaxDurationClick(null, null);
                    }
                }
            }
            catch
            {
            }
        }
        private void ShowOrHideUsersTab()
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;
                
            if (component != null)
            {
                if (component != null)
                {
                    string strSsgId = component.SelectSingleNode("ID").InnerText;
                    if (!string.IsNullOrEmpty(strSsgId))
                    {
                        if (!ViewerUIUtilities.VcmConfigMngr.HasPermission(strSsgId, VCM_PermissionType.EditUsersAndGroups))
                        {
                            controlTabItemUsers.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            controlTabItemUsers.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens FindCamera for the selected group as a modal child. TopMost is reset afterwards,
        /// so later conflict messages are owned by this window.
        /// </summary>
        private void OnFindCameraClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string ssgID = component.SelectSingleNode("ID").InnerXml;

                // Creates FindCamera window and sends the SSG name
                FindCamera IpScan = new FindCamera(ssgID);
                LaunchConfigChildModalWindow(IpScan);
                this.TopMost = null;
            }

        }
        /// <summary>
        /// Opens AddCamera modally for the selected group, clears its bindings once it has closed,
        /// and resets TopMost.
        /// </summary>
        private void OnAddCameraClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string ssgID = component.SelectSingleNode("ID").InnerXml;

                // Creates AddCamera window and sends the SSG name
                AddCamera Camera = new AddCamera(ssgID);
                LaunchConfigChildModalWindow(Camera);
                Camera.ClearBinding();
                this.TopMost = null;
            }
            
        }
        /// <summary>
        /// Opens CameraProperties only with a group selected and a selected camera whose Header
        /// text is exactly false; any other camera does nothing. This matches the Edit button,
        /// which OnListViewSelectionChanged enables only for that value.
        /// </summary>
        private void OnEditCameraClick(object sender, RoutedEventArgs e)
        {
            //Gets the Selected SSG ID
            XmlElement SSGcomponent = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            //Gets the Selected Camera
            XmlElement Cameracomponent = controlListViewCameras.SelectedItem as XmlElement;
            
            if (Cameracomponent != null)
            {

                XmlNode crossDomain = Cameracomponent.SelectSingleNode("descendant::Header");

                    if(crossDomain != null)
                    {
						string crossDomainStr = crossDomain.InnerText;
                        if (crossDomainStr != null)
                        {

                            if (SSGcomponent != null && Cameracomponent != null && crossDomainStr == "false")
                            {
                                string strSsgId = SSGcomponent.SelectSingleNode("ID").InnerXml;
                                string strCamId = Cameracomponent.SelectSingleNode("ID").InnerXml;

                                // launches the edit window
                                CameraProperties Prop = new CameraProperties(strSsgId, strCamId);
								// Set before ShowDialog blocks and cleared after it returns, so
								// these two fields mark the camera whose properties are open while
								// the notification callback runs.
								m_currentCamId = strCamId;
                                m_isCameraPropertiesLaunched = true;
                                LaunchConfigChildModalWindow(Prop);

                                m_currentCamId = string.Empty;
                                m_isCameraPropertiesLaunched = false;
                            }
                        }
                    }

            }

        }
        /// <summary>
        /// After a Yes, looks up the group node through GetSsgConfigNode with the group ID, then
        /// passes a clone of the matching CameraServerObject, not the Camera row itself, to
        /// DeleteFromConfig.
        /// </summary>
        private void OnRemoveCameraClick(object sender, RoutedEventArgs e)
        {
            //Gets the Selected SSG ID
            XmlNode SSGcomponent = this.controlComboBoxGroupName.SelectedItem as XmlNode;
            //Gets the Selected Camera
            XmlNode Cameracomponent = controlListViewCameras.SelectedItem as XmlNode;
            
            if (SSGcomponent != null && Cameracomponent != null)
            {
                // Asks if the user wants to remove the camera 
                string ssgName = SSGcomponent.SelectSingleNode("ID").InnerXml;
                string camName = Cameracomponent.SelectSingleNode("CameraName").InnerText;
                
                string msgText = String.Format(Application.Current.FindResource("MsgConfirmCameraRemovalWarning") as string, camName);
                MessageBoxResult result = MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                
                if (result == MessageBoxResult.Yes)
                {
                    VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();
                    XmlNode targetSsgNode = vcmCfgMngr.GetSsgConfigNode(ssgName);
                    XmlNode idNode = Cameracomponent.SelectSingleNode("ID");
                    
                    if(targetSsgNode != null && idNode != null && !string.IsNullOrEmpty(idNode.InnerText))
                    {
                        // The camera server ID is the part of the camera ID before the first dot:
                        // a camera ID of 12.3 selects CameraServerObject 12. The ID must contain a
                        // dot; otherwise IndexOf returns -1 and Remove(-1) throws.
                        string xPath = idNode.InnerText;
                        
                        XmlNode targetCsNode = targetSsgNode.SelectSingleNode("CameraServerObject[ID=\"" + (xPath.Remove(xPath.IndexOf('.'))) + "\"]");
                        
                        if (targetCsNode != null)
                        {
                            XmlNode cloneNode = targetCsNode.Clone();
                            vcmCfgMngr.DeleteFromConfig(ssgName, cloneNode);
                        }
                    }                   
                }
            }
        }

        /// <summary>
        /// Adds a storage server. Only when the dialog returns true and the group now has exactly
        /// two servers are time sync checked and the recording mode dialog opened. Example: adding
        /// the second server with an integer NTPSettings value pings it on port 80; if it answers
        /// and NTPHostEnabled is true, a warning appears when IsSSTimeInSync reports a difference.
        /// </summary>
        private void OnAddStorageServerClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string strSsgId = component.SelectSingleNode("ID").InnerXml;
                AddStorageServer storageServer = new AddStorageServer(strSsgId);
                if (LaunchConfigChildModalWindow(storageServer))
                {
                    this.TopMost = null;
                    int iSsgCount = VCM_ConfigMngr.GetInstance().GetStorageServerCount(strSsgId);
                    if (iSsgCount == 2)
                    {
                        int result;
                        string ntpEnabled = CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(keyWords.CEKW_AppConfig_NTPSettings);
                        if (int.TryParse(ntpEnabled, out result))
                        {
                            // The host text is read from the closed dialog's text box and passed
                            // through ConvertToIPAddress before the ping.
                            string targetSS = ViewerUIUtilities.ConvertToIPAddress(storageServer.controlTextBoxHostNameorIP.Text);
                            string timeString = string.Empty;
                            SSC_PingTimeInfo pingTimeInfo = new SSC_PingTimeInfo();
                            bool isLocalSSG = false;
                            bool isSSGRegisterToAnySSG = false;
                            bool canConnectSSGToItsSS = SSC_Utilities.PingSS(targetSS, 80, ref timeString, ref pingTimeInfo, ref isLocalSSG, ref isSSGRegisterToAnySSG);
                            if (canConnectSSGToItsSS)
                            {
                                // bool.Parse accepts only true or false, ignoring case and
                                // surrounding spaces, and throws on any other text.
                                bool isHostEnabled = bool.Parse(CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(keyWords.CEKW_AppConfig_NTPHostEnabled));
                                if (isHostEnabled)
                                {       
                                    // Check if there is significant time difference
                                    if (!SSC_Utilities.IsSSTimeInSync(pingTimeInfo))
                                    {
                                        MessageDisplayer.TimeOutOfSynchMsg(this);
                                    }           
                                }
                            }
                           
                            // Opened whenever the NTP setting parsed as an integer, whether or not
                            // the ping succeeded.
                            StorageServerGroupRecordingMode recordingMode = new StorageServerGroupRecordingMode(strSsgId);
                            LaunchConfigChildModalWindow(recordingMode);
                            this.TopMost = null;
                        }
                        // Recomputes Edit and Remove, since a second server now makes Remove
                        // possible.
                        OnListViewSelectionChanged(controlListViewStorageServers, null);
                    }
                }
            }
        }
        /// <summary>
        /// Opens StorageServerSettings for the selected server of the selected group, with its name
        /// box given focus before the dialog is shown.
        /// </summary>
        private void OnEditStorageServerClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;
            XmlElement componentInnerXml = this.controlListViewStorageServers.SelectedItem as XmlElement;

            if (component != null && componentInnerXml != null)
            {
                string strSsgId = component.SelectSingleNode("ID").InnerXml;
                string strSsId = componentInnerXml.SelectSingleNode("ID").InnerXml;

                StorageServerSettings editStorageServer = new StorageServerSettings(strSsgId, strSsId);
                editStorageServer.controlTextBoxStoragerServerName.Focus();
                LaunchConfigChildModalWindow(editStorageServer);
                this.TopMost = null;
            }
        }
        /// <summary>
        /// After a Yes, passes the group ID and a clone of the selected StorageServerObject to
        /// DeleteFromConfig, then recomputes Edit and Remove.
        /// </summary>
        private void OnRemoveStorageServerClick(object sender, RoutedEventArgs e)
        {
            XmlNode component = this.controlComboBoxGroupName.SelectedItem as XmlNode;
            XmlNode componentInnerXml = this.controlListViewStorageServers.SelectedItem as XmlNode;

            if (component != null && componentInnerXml != null)
            {
                // Asks if the user wants to remove the storage server
                String msgText = String.Format(Application.Current.FindResource("MsgConfirmRemoveStorageServerWarning") as string);
                MessageBoxResult result = MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.Yes)
                {
                    VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();
                    string ssgName = component.SelectSingleNode("ID").InnerXml;
                    XmlNode cloneNode = componentInnerXml.Clone();
                    vcmCfgMngr.DeleteFromConfig(ssgName, cloneNode);

                    OnListViewSelectionChanged(controlListViewStorageServers, null);
                }
            }
        }

        /// <summary>
        /// Enables the minimum's quantity and unit to match its checkbox. When both limits are
        /// ticked, it compares them in days and lowers the minimum to the maximum's text and unit
        /// if the minimum is larger. Example: a minimum of 3 Weeks (21 days) against a maximum of
        /// 14 Days sets the minimum to 14 Days. int.Parse throws if either box is empty.
        /// </summary>
        private void OnMinDurationClick(object sender, RoutedEventArgs e)
        {
            this.controlTextBoxMinDuration.IsEnabled = (bool)this.controlCheckBoxEnsureMinDuration.IsChecked;
            this.controlComboBoxMinDuration.IsEnabled = (bool)this.controlCheckBoxEnsureMinDuration.IsChecked;

            if (this.controlCheckBoxRestrictMaxDuration.IsChecked == true && this.controlCheckBoxEnsureMinDuration.IsChecked == true)
            {
                int minDuration;
                int maxDuration;

                minDuration = int.Parse(this.controlTextBoxMinDuration.Text);
                maxDuration = int.Parse(this.controlTextBoxMaxDuration.Text);

                if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                {
                    minDuration *= 7;
                }

                if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                {
                    maxDuration *= 7;
                }

                if (minDuration > maxDuration)
                {
                    this.controlTextBoxMinDuration.Text = this.controlTextBoxMaxDuration.Text;
                    this.controlComboBoxMinDuration.SelectedIndex = this.controlComboBoxMaxDuration.SelectedIndex;
                }
            }
        }
        /// <summary>
        /// Mirror of OnMinDurationClick, but when the minimum is larger it raises the maximum to
        /// the minimum's text and unit. Example: a minimum of 2 Weeks (14 days) and a maximum of 10
        /// Days set the maximum to 2 Weeks.
        /// </summary>
        private void OnMaxDurationClick(object sender, RoutedEventArgs e)
        {
            this.controlTextBoxMaxDuration.IsEnabled = (bool)this.controlCheckBoxRestrictMaxDuration.IsChecked;
            this.controlComboBoxMaxDuration.IsEnabled = (bool)this.controlCheckBoxRestrictMaxDuration.IsChecked;

            if (this.controlCheckBoxRestrictMaxDuration.IsChecked == true && this.controlCheckBoxEnsureMinDuration.IsChecked == true)
            {
                int minDuration;
                int maxDuration;

                minDuration = int.Parse(this.controlTextBoxMinDuration.Text);
                maxDuration = int.Parse(this.controlTextBoxMaxDuration.Text);

                if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                {
                    minDuration *= 7;
                }

                if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                {
                    maxDuration *= 7;
                }

                if (minDuration > maxDuration)
                {
                    this.controlTextBoxMaxDuration.Text = this.controlTextBoxMinDuration.Text;
                    this.controlComboBoxMaxDuration.SelectedIndex = this.controlComboBoxMinDuration.SelectedIndex;
                }
            }
        }
        
        /// <summary>
        /// Opens the Groups dialog modally for the selected group and resets TopMost afterwards.
        /// </summary>
        private void OnGroupsClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string ssgID = component.SelectSingleNode("ID").InnerXml;

                Groups groups = new Groups(ssgID);
                LaunchConfigChildModalWindow(groups);
                this.TopMost = null;
            }
        }
        /// <summary>
        /// Opens AddUser for the selected group; the button itself is gated by the permission and
        /// the 24-user cap.
        /// </summary>
        private void OnAddUserClick(object sender, RoutedEventArgs e)
        {
            XmlElement component = this.controlComboBoxGroupName.SelectedItem as XmlElement;

            if (component != null)
            {
                string ssgId = component.SelectSingleNode("ID").InnerXml;

                AddUser addUser = new AddUser(ssgId);
                LaunchConfigChildModalWindow(addUser);
                this.TopMost = null;
            }
        }
        /// <summary>
        /// Blocks editing a non-administrator user whom IsUserCurrentlyConnected reports as
        /// connected. Otherwise it opens EditUser with the group ID, the connected group ID and the
        /// user ID. The check for administrator is case-sensitive.
        /// </summary>
        private void OnEditUserClick(object sender, RoutedEventArgs e)
        {
            XmlElement ssgComponent = this.controlComboBoxGroupName.SelectedItem as XmlElement;
            XmlElement userComponent = this.controlListViewUsers.SelectedItem as XmlElement;
            XmlNode userNameNode = userComponent != null ? userComponent.SelectSingleNode("UserName") : null;

            if (ssgComponent != null && userComponent != null)
            {
                string ssgId = ssgComponent.SelectSingleNode("ID").InnerXml;
                string connectedGrpId = m_configMngr.GetConnectedGrpId(ssgId);
                string strUserId = userComponent.SelectSingleNode("ID").InnerXml;
                string userName = userNameNode.InnerText;

                VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();

                // if username is not administrator, and user is currently connected, show error
                if (String.Compare(userName,"administrator") != 0 && vcmCfgMngr.IsUserCurrentlyConnected(userName))
                {
                    string strMsg = string.Format(Application.Current.FindResource("MsgErrCannotModifyUserCurrentlyConnected") as string, Application.Current.FindResource("stringErrorMsgMinimumDuration").ToString());
                    MessageBox.Show(strMsg, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // else, if username is administrator, or user not currently connected, allow editing user.
                    EditUser editUser = new EditUser(ssgId, connectedGrpId, strUserId);
                    // The overload that takes the user name locks the name and group fields when
                    // editing administrator.
                    LaunchConfigChildModalWindow(editUser, userName);
                    this.TopMost = null;
                }
            }
        }
        /// <summary>
        /// Refuses to remove a user whose name appears in any LoggedInUsers list of any storage
        /// server in the config, across all groups. Otherwise it asks for confirmation and passes a
        /// clone of the UserObject to DeleteFromConfig.
        /// </summary>
        private void OnRemoveUserClick(object sender, RoutedEventArgs e)
        {
            XmlNode ssgComponent = this.controlComboBoxGroupName.SelectedItem as XmlNode;
            XmlNode userComponent = this.controlListViewUsers.SelectedItem as XmlNode;

            if (ssgComponent != null && userComponent != null)
            {
                XmlNodeList xmlNodeListLoggedInUsers = null;

                int iCounter = 0;
                // Retries the query up to 100 times and logs each NullReferenceException. A
                // non-null list ends the loop at once, which is what SelectNodes normally returns.
                do
                {
                    try
                    {
                        ++iCounter;
                        xmlNodeListLoggedInUsers = m_configMngr.XmlConfigDOM.SelectNodes("/ConfigManager/Configuration/StorageServerGroupObject/StorageServers/StorageServerObject/StorageServerStatusObject/LoggedInUsers/UserDetails");

                        if (xmlNodeListLoggedInUsers != null)
                        {
                            break;
                        }
                    }
                    catch (NullReferenceException excp)
                    {
                        VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, excp.Message);
                        VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, excp.StackTrace);
                    }
                }
                while (iCounter < 100);

                string userName = userComponent.SelectSingleNode("UserName").InnerText;
                int i;
                // On a match the loop breaks with i below the count, so the confirmation below is
                // skipped; only a full pass with no match leaves i equal to Count. Example: three
                // logged-in entries and no match end with i = 3.
                for (i = 0; i < xmlNodeListLoggedInUsers.Count; i++)
                {
                    string dummyUserName = xmlNodeListLoggedInUsers[i].SelectSingleNode("descendant::UserName").InnerText;
                    if (String.Compare(userName, dummyUserName) == 0)
                    {
                        // print error message
                        string strMsg = string.Format(Application.Current.FindResource("MsgErrCannotRemoveUserCurrentlyConnected") as string, Application.Current.FindResource("stringErrorMsgMinimumDuration").ToString());
                        MessageBox.Show(strMsg, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    }
                }

                if (i == xmlNodeListLoggedInUsers.Count)
                {

                    String msgText = String.Format(Application.Current.FindResource("MsgConfirmRemoveUser") as string);
                    MessageBoxResult result = MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResult.Yes)
                    {
                        VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();
                        string ssgName = ssgComponent.SelectSingleNode("ID").InnerText;
                        XmlNode cloneNode = userComponent.Clone();
                        vcmCfgMngr.DeleteFromConfig(ssgName, cloneNode);
                    }
                }
            }
        }

        /// <summary>
        /// Header click handler for all three lists. It ignores the padding header to the right of
        /// the last column, toggles or resets the direction, sorts the selected tab's list by the
        /// clicked column's index, and moves the arrow template to the clicked header.
        /// </summary>
        private void OnSort(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null)
            {
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;

                    if (headerClicked != m_lastSelectedHeader)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (m_lastSortDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    GridViewHeaderRowPresenter gridHeader = headerClicked.Parent as GridViewHeaderRowPresenter;

                    if (gridHeader != null)
                    {
                        // The column's position selects the sort key in the Sort methods. An index
                        // outside their cases leaves the order unchanged but still updates the
                        // arrow.
                        int index = gridHeader.Columns.IndexOf(headerClicked.Column);

                        // The list to sort is chosen by the selected tab, not by the ListView that
                        // raised the event.
                        if (controlTabItemCameras.IsSelected)
                        {
                            if (m_srcViewCameras != null)
                            {
                                SortCamerasTab(index, direction);
                            }
                            else
                            {
                                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Cameras tab was not sorted.");
                            }
                        }
                        else if (controlTabItemStorageServers.IsSelected)
                        {
                            if (m_srcViewStorageServers != null)
                            {
                                SortStorageServersTab(index, direction);
                            }
                            else
                            {
                                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Storage Servers tab was not sorted.");
                            }
                        }
                        else if (controlTabItemUsers.IsSelected)
                        {
                            if (m_srcViewUsers != null)
                            {
                                SortUsersTab(index, direction);
                            }
                            else
                            {
                                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.WARNING, "Users tab was not sorted.");
                            }
                        }
                    }

                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate = Application.Current.FindResource("HeaderTemplateArrowUp") as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate = Application.Current.FindResource("HeaderTemplateArrowDown") as DataTemplate;
                    }

                    // Only one header shows an arrow at a time: the previous header loses its
                    // template when a different header is clicked, even one in another tab.
                    if (m_lastSelectedHeader != null && m_lastSelectedHeader != headerClicked)
                    {
                        m_lastSelectedHeader.Column.HeaderTemplate = null;
                    }

                    m_lastSelectedHeader = headerClicked;
                    m_lastSortDirection = direction;
                }
            }
        }

        /// <summary>
        /// Maps the column index to the XML child name used as the sort key and installs a
        /// CustomColumnSort on the camera view; setting CustomSort on a ListCollectionView replaces
        /// any SortDescriptions.
        /// </summary>
        private void SortCamerasTab(int index, ListSortDirection direction)
        {
            string keyword = string.Empty;

            switch (index)
            {
                case 0:
                    keyword = "CameraName";
                    break;
                case 1:
                    keyword = "CameraServerType";
                    break;
                case 2:
                    keyword = "Host";
                    break;
                case 3:
                    keyword = "Port";
                    break;
                default:
                    return;
            }

            // A custom item comparer is used each time a column in this tab is sorted.
            ListCollectionView listView = (ListCollectionView)CollectionViewSource.GetDefaultView(m_srcViewCameras.View);
            if (listView != null)
            {
                listView.CustomSort = new CustomColumnSort(keyword, direction);
            }            
        }

        /// <summary>
        /// Sorts servers by Host or TotalDiskSpaceLimit through SortDescriptions. For
        /// TotalDiskSpaceLimit a CustomSort is installed as well, and on a ListCollectionView the
        /// CustomSort then decides the order.
        /// </summary>
        private void SortStorageServersTab(int index, ListSortDirection direction)
        {
            string keyword = string.Empty;

            switch (index)
            {
                case 0:
                    keyword = "Host";
                    break;
                case 1:
                    keyword = "TotalDiskSpaceLimit";
                    break;
                default:
                    return;
            }

            // Clearing first leaves exactly one sort key on the view.
            SortDescription sort = new SortDescription(keyword, direction);
            m_srcViewStorageServers.SortDescriptions.Clear();
            m_srcViewStorageServers.SortDescriptions.Add(sort);

            // only if TotalDiskSpaceLimit will the CustomSort be applied
            // this is because there is no problem sorting the Name column using the SortDescription command
            ListCollectionView myView = m_srcViewStorageServers.View as ListCollectionView;
            if (myView != null && string.Equals(keyword, "TotalDiskSpaceLimit"))
            {
                myView.CustomSort = new CustomSort(keyword, direction);
            }            
        }

        /// <summary>
        /// Sorts users by UserName or by the nested group-name path that the Group column also
        /// binds to; any other index returns without a change.
        /// </summary>
        private void SortUsersTab(int index, ListSortDirection direction)
        {
            string keyword = string.Empty;

            switch (index)
            {
                case 0:
                    keyword = "UserName";
                    break;
                case 1:
                    keyword = "BelongsTo/GroupObject/GroupName";
                    break;
                default:
                    return;
            }           

            SortDescription sort = new SortDescription(keyword, direction);
            m_srcViewUsers.SortDescriptions.Clear();
            m_srcViewUsers.SortDescriptions.Add(sort);
        }

        /// <summary>
        /// Writes the current controls into the cached entry for m_currentSsgId. The struct is
        /// copied out, changed, then put back with RemoveAt and Add, which moves the entry to the
        /// end; the order does not matter, because lookups go by SsgId. If the group has no cached
        /// entry, nothing is stored.
        /// </summary>
        private void UpdateVideoStorageInformation()
        {
            for (int i = 0; i < m_videoStorage.Count; i++)
            {
                SsgVideoStorage videoStorage;

                if (m_currentSsgId == m_videoStorage[i].SsgId)
                {
                    videoStorage = m_videoStorage[i];
                    videoStorage.IsMinChecked = controlCheckBoxEnsureMinDuration.IsChecked.Value;
                    videoStorage.MinValue = controlTextBoxMinDuration.Text;
                    videoStorage.MinUnit = SsgVideoStorage.MapIndexToDurationUnit(controlComboBoxMinDuration.SelectedIndex);
                    videoStorage.IsMaxChecked = controlCheckBoxRestrictMaxDuration.IsChecked.Value;
                    videoStorage.MaxValue = controlTextBoxMaxDuration.Text;
                    videoStorage.MaxUnit = SsgVideoStorage.MapIndexToDurationUnit(controlComboBoxMaxDuration.SelectedIndex);

                    // perform remove and add so we can update the state of the server video storage struct in the list
                    m_videoStorage.RemoveAt(i);
                    m_videoStorage.Add(videoStorage);
                    break;
                }
            }
        }

        /// <summary>
        /// This runs before m_currentSsgId changes, so ShortenedMaxRetention and
        /// UpdateVideoStorageInformation still check and store the controls against the group being
        /// left. If the check fails or is declined, that group's edits are dropped, and the
        /// selection still changes.
        /// </summary>
        private void OnSSGSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            XmlNode component = this.controlComboBoxGroupName.SelectedItem as XmlNode;
            
            if (ShortenedMaxRetention())
            {
                UpdateVideoStorageInformation();
            }

            if (component != null)
            {
                if (string.Compare(component.Name, "StorageServerGroupObject") == 0)
                {
                    // FilterBySSG reads the combo's current selection, so once it is attached,
                    // every list shows only the rows of the newly selected group.
                    m_srcViewCameras.Filter += this.FilterBySSG;
                    m_srcViewStorageServers.Filter += this.FilterBySSG;
                    m_srcViewUsers.Filter += this.FilterBySSG;
                    // Loads the new group's retention and sets m_currentSsgId, which the
                    // permission checks below then use.
                    PopulateServerVideoStorage();
                }
            }

            HideShowUsersTab();
            EnableDisableSettingsTabs();
        }

        /// <summary>
        /// Accepts a row only when its group ID equals the selected group's ID. A camera carries a
        /// GroupId descendant, a StorageServerObject's group is its grandparent through
        /// StorageServers, and a UserObject's group is the StorageServerGroupObject beside it under
        /// the same Configuration. A row with no parent node or no group ID node, or one that
        /// throws, keeps the default Accepted value of true and stays visible.
        /// </summary>
        private void FilterBySSG(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement xItemCheck;
                xItemCheck = e.Item as XmlElement;

                if (xItemCheck != null)
                {
                    // AddCamera got changed recently.
                    // It has null parent node when passing to FilterBySSG causing AddCamera to fail during launch.
                    // Similar scenario exists for every other cases.
                    // Also, if another viewer edits the settings of the SSG where other SSGs who are opened will have its parent node as null.
                    // The SSG being edited by another viewer is also null, which is unintended
                    if (xItemCheck.ParentNode != null)
                    {
                        XmlElement ssgName = this.controlComboBoxGroupName.SelectedItem as XmlElement;

                        if (ssgName != null)
                        {
                            string strIteminput = ssgName.SelectSingleNode("ID").InnerText;
                            XmlNode parentNode = null;
                            XmlNode xItemName = null;

                            // The sender is the CollectionViewSource doing the filtering, which is
                            // how one handler serves all three lists.
                            if (sender.Equals(m_srcViewCameras))
                            {
                                xItemName = xItemCheck.SelectSingleNode("descendant::GroupId");
                            }
                            else if (sender.Equals(m_srcViewStorageServers))
                            {
                                parentNode = xItemCheck.ParentNode.ParentNode;
                                xItemName = parentNode.SelectSingleNode("ID");
                            }
                            else if (sender.Equals(m_srcViewUsers))
                            {
                                parentNode = xItemCheck.ParentNode;
                                xItemName = parentNode.SelectSingleNode("StorageServerGroupObject/ID");
                            }

                            if (xItemName != null)
                            {

                                if (string.Compare(xItemName.InnerText, strIteminput) == 0)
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
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes every cached group's retention back and returns false only when
        /// ShortenedMaxRetention declines. For each group it clones the group node from the
        /// manager's DOM, edits a further clone of DiskManagement, and calls ModifyConfig only if
        /// the edited InnerXml differs from the original. Example: a ticked minimum of 2 Weeks with
        /// no LowWaterMark yet creates one holding Weeks and 2, placed before HighWaterMark.
        /// </summary>
        private bool SaveChanges()
        {
            if (ShortenedMaxRetention())
            {
                XmlNode tempSSGNode = null;
                XmlNode checkSSGNode = null;
                int iCounter = 0;
                string xPath = null;

                for (int i = 0; i < m_videoStorage.Count; i++)
                {
                    SsgVideoStorage videoStorage = m_videoStorage[i];
                    iCounter = 0;
                    xPath = "descendant::StorageServerGroupObject[ID='" + videoStorage.SsgId + "']";
                    // Retries the lookup up to 100 times and stops as soon as the node is found; a
                    // NullReferenceException is logged before the next try.
                    do
                    {
                        try
                        {
                            ++iCounter;
                            tempSSGNode = m_configMngr.XmlConfigDOM.SelectSingleNode(xPath);
                            if (tempSSGNode != null)
                            {
                                checkSSGNode = tempSSGNode.Clone();
                                break;
                            }
                        }
                        catch (NullReferenceException excp)
                        {
                            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, excp.Message);
                            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, excp.StackTrace);
                        }
                    }
                    while (iCounter < 100);

                    if (checkSSGNode != null)
                    {
                        XmlNode retainedDurationNodes = checkSSGNode.SelectSingleNode("DiskManagement");
                        // Editing a clone leaves retainedDurationNodes untouched, so the InnerXml
                        // comparison afterwards shows whether anything changed.
                        XmlNode cloneRetainedDurationNodes = retainedDurationNodes.Clone();
                        if (cloneRetainedDurationNodes != null)
                        {                            
                            XmlNode retainedHistoryObjNode = cloneRetainedDurationNodes.SelectSingleNode("RetainedHistory");
                            if (retainedHistoryObjNode != null)
                            {
                                XmlNode lowWaterMarkNode = retainedHistoryObjNode.SelectSingleNode("LowWaterMark");
                                if (videoStorage.IsMinChecked)
                                {
                                    if (lowWaterMarkNode != null)
                                    {
                                        lowWaterMarkNode.SelectSingleNode("RetainedDurationUnit").InnerText = videoStorage.MinUnit.ToString();
                                        lowWaterMarkNode.SelectSingleNode("RetainedDurationQuantity").InnerText = videoStorage.MinValue.ToString();
                                    }
                                    else
                                    {
                                        XmlNode newLowWaterMarkNode = m_docConfig.CreateNode(XmlNodeType.Element, "LowWaterMark", string.Empty);
                                        XmlNode newRetainedDurationUnitNode = m_docConfig.CreateNode(XmlNodeType.Element, "RetainedDurationUnit", string.Empty);
                                        XmlNode newRetainedDurationQuantityNode = m_docConfig.CreateNode(XmlNodeType.Element, "RetainedDurationQuantity", string.Empty);

                                        if (newRetainedDurationUnitNode != null)
                                        {
                                            newRetainedDurationUnitNode.InnerText = videoStorage.MinUnit.ToString();
                                        }

                                        if (newRetainedDurationQuantityNode != null)
                                        {
                                            newRetainedDurationQuantityNode.InnerText = videoStorage.MinValue.ToString();
                                        }

                                        newLowWaterMarkNode.AppendChild(newRetainedDurationUnitNode);
                                        newLowWaterMarkNode.AppendChild(newRetainedDurationQuantityNode);

                                        // Inserting before HighWaterMark keeps LowWaterMark first;
                                        // with no HighWaterMark the reference node is null and
                                        // InsertBefore appends at the end.
                                        retainedHistoryObjNode.InsertBefore(newLowWaterMarkNode, retainedHistoryObjNode.SelectSingleNode("HighWaterMark"));                                        
                                    }
                                }
                                else
                                {
                                    if (lowWaterMarkNode != null)
                                    {
                                        retainedHistoryObjNode.RemoveChild(lowWaterMarkNode);
                                    }
                                }

                                XmlNode highWaterMarkNode = retainedHistoryObjNode.SelectSingleNode("HighWaterMark");
                                if (videoStorage.IsMaxChecked)
                                {
                                    if (highWaterMarkNode != null)
                                    {
                                        highWaterMarkNode.SelectSingleNode("RetainedDurationUnit").InnerText = videoStorage.MaxUnit.ToString();
                                        highWaterMarkNode.SelectSingleNode("RetainedDurationQuantity").InnerText = videoStorage.MaxValue.ToString();
                                    }
                                    else 
                                    {
                                        XmlNode newHighWaterMarkNode = m_docConfig.CreateNode(XmlNodeType.Element, "HighWaterMark", string.Empty);
                                        XmlNode newRetainedDurationUnitNode = m_docConfig.CreateNode(XmlNodeType.Element, "RetainedDurationUnit", string.Empty);
                                        XmlNode newRetainedDurationQuantityNode = m_docConfig.CreateNode(XmlNodeType.Element, "RetainedDurationQuantity", string.Empty);

                                        if (newRetainedDurationUnitNode != null)
                                        {
                                            newRetainedDurationUnitNode.InnerText = videoStorage.MaxUnit.ToString();
                                        }

                                        if (newRetainedDurationQuantityNode != null) 
                                        {
                                            newRetainedDurationQuantityNode.InnerText = videoStorage.MaxValue.ToString();
                                        }

                                        newHighWaterMarkNode.AppendChild(newRetainedDurationUnitNode);
                                        newHighWaterMarkNode.AppendChild(newRetainedDurationQuantityNode);

                                        // Appending keeps HighWaterMark after any LowWaterMark.
                                        retainedHistoryObjNode.AppendChild(newHighWaterMarkNode);
                                    }
                                }
                                else
                                {
                                    if (highWaterMarkNode != null)
                                    {
                                        retainedHistoryObjNode.RemoveChild(highWaterMarkNode);
                                    }
                                }

                                // If the settings are unchanged, nothing is sent to the
                                // configuration manager.
                                if (string.Compare(cloneRetainedDurationNodes.InnerXml, retainedDurationNodes.InnerXml) != 0)
                                {
                                    ViewerUIUtilities.VcmConfigMngr.ModifyConfig(videoStorage.SsgId, cloneRetainedDurationNodes);
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether the retention in the controls may be accepted. It takes the current
        /// group's cached maximum in days, then the text box maximum in days. Text that is not an
        /// integer returns false. If the new maximum is shorter, or the cached one was unticked, an
        /// unticked checkbox returns true; otherwise the user is asked, and Yes returns true. A
        /// maximum that is not shorter returns true. Example: cached 2 Weeks (14) and 10 Days
        /// typed, with the maximum ticked, prompt.
        /// </summary>
        private bool ShortenedMaxRetention()
        {
            // With no cached entry for the group, the previous maximum counts as 0 and ticked, so
            // any integer passes without a prompt.
            int prevMaxValue = 0, currMaxValue = 0;
            bool prevMaxChecked = true;
            SsgVideoStorage videoStorage;

            for (int i = 0; i < m_videoStorage.Count; i++)
            {
                // Get previous settings of retention high watermark
                if (m_currentSsgId == m_videoStorage[i].SsgId)
                {
                    videoStorage = m_videoStorage[i];
                    prevMaxValue = int.Parse(videoStorage.MaxValue);
                    prevMaxChecked = videoStorage.IsMaxChecked;
                    if (videoStorage.MaxUnit == SsgVideoStorage.DurationUnit.Weeks)
                    {
                        prevMaxValue *= 7; // convert previous settings to days
                    }
                    break;
                }
            }

            // Get current settingss of retention high watermark
            if (int.TryParse(this.controlTextBoxMaxDuration.Text, out currMaxValue))
            {
                // Convert computation of high watermark to days
                if (this.controlComboBoxMaxDuration.SelectedIndex == SsgVideoStorage.MapDurationUnitToIndex(SsgVideoStorage.DurationUnit.Weeks))
                {
                    currMaxValue *= 7;
                }

                //Check which setting is shorter
                if (currMaxValue < prevMaxValue || !prevMaxChecked)
                {
                    if(this.controlCheckBoxRestrictMaxDuration.IsChecked != true)
                    {
                        return true;
                    }
                    string msgText = Application.Current.FindResource("MsgShortenedMaxRetention") as string;
                    MessageBoxResult result = MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                    if(result == MessageBoxResult.Yes)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Detaches the four bound lists, empties the static providers and the views, and clears
        /// m_self; after this the window cannot show data again.
        /// </summary>
        private void ClearBinding()
        {
            BindingOperations.ClearAllBindings(this.controlComboBoxGroupName);
            BindingOperations.ClearAllBindings(this.controlListViewCameras);
            BindingOperations.ClearAllBindings(this.controlListViewStorageServers);
            BindingOperations.ClearAllBindings(this.controlListViewUsers);

            m_xmlDataProvSSG.Document = null;
            m_xmlDataProvSSG.XPath = null;

            m_xmlDataProvCamTab.Document = null;
            m_xmlDataProvCamTab.XPath = null;

            m_xmlDataProvSSTab.Document = null;
            m_xmlDataProvSSTab.XPath = null;

            m_xmlDataProvUsersTab.Document = null;
            m_xmlDataProvUsersTab.XPath = null;

            m_srcViewSSG.Source = null;
            m_srcViewCameras.Source = null;
            m_srcViewStorageServers.Source = null;
            m_srcViewUsers.Source = null;

            m_srcViewSSG = null;
            m_srcViewCameras = null;
            m_srcViewStorageServers = null;
            m_srcViewUsers = null;

            m_self = null;
        }

        /// <summary>
        /// Clean up internal references to documents and objects held by it's view of the world.
        /// This is necessary because these items appear to be held by both this window and main window references.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosed(object sender, EventArgs e)
        {
            ClearBinding();
        }

        /// <summary>
        /// Closing is allowed only if ShortenedMaxRetention accepts the current controls. The
        /// controls are then stored in the cache, every cached group is saved, and the filters and
        /// callbacks are removed. SaveChanges asks ShortenedMaxRetention again, so a shorter
        /// maximum can prompt twice. A failed check cancels the close and keeps the window open
        /// with its controls as they are.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ShortenedMaxRetention())
            {
                UpdateVideoStorageInformation();

                if (SaveChanges())
                {
                    m_srcViewSSG.Filter -= this.FilterBySSG;
                    m_srcViewCameras.Filter -= this.FilterBySSG;
                    m_srcViewStorageServers.Filter -= this.FilterBySSG;
                    m_srcViewUsers.Filter -= this.FilterBySSG;

                    // Unregister the update and notify callbacks.
                    ViewerUIUtilities.VcmConfigMngr.UnregisterClient(UpdateDialog);
                    ViewerUIUtilities.VcmConfigMngr.UnregisterForNotifyConfigUpdate(OnReceivedNotificationCallback);
                    ViewerUIUtilities.VcmConfigMngr.UnregisterForUserGroupUpdate(ReceivedUserUpdates);
                    ViewerUIUtilities.VcmConfigMngr.UnregisterForPermissions(UpdateForPermissionChange);
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Checks the maximum when its text box loses focus, unless a message box is open. Leading
        /// zeros are dropped, 0 is rejected, values over 90 days are clamped, and a ticked minimum
        /// above the new maximum is lowered to match. If the box is empty and the maximum is
        /// ticked, a warning is shown and the box is reset to 1.
        /// </summary>
        private void OnMaxDurationLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox maxDuration = sender as TextBox;

            if (m_hasMinMaxDurationMessageBox || m_hasMessageBox)
            {
                return; // Do nothing
            }

            if (!string.IsNullOrEmpty(maxDuration.Text))
            {
                // Example: 07 becomes 7. MaxLength 2 limits the text to two characters.
                maxDuration.Text = (Int32.Parse(maxDuration.Text)).ToString(); // Removes any leading zeroes. 
                int maxval = int.Parse(maxDuration.Text);

                if (this.controlCheckBoxRestrictMaxDuration.IsChecked==true)
                {
                    if (maxval < 1)
                    {
                        string msgText = Application.Current.FindResource("MsgInvalidVideoStorageMaxDur") as string;
                        MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                        // After the box is set to 1, the handler is raised again on the same box,
                        // so the clamping and ordering checks run for the value 1.
                        maxDuration.Text = 1.ToString();
                        maxDuration.RaiseEvent(new RoutedEventArgs(TextBox.LostFocusEvent));
                    }
                    else
                    {
                        if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                        {
                            maxval *= 7;
                        }

                        // Limit the maximum duration, as higher numbers of weeks cause restart issues
                        if (maxval > 90)
                        {
                            // Example: 95 Days becomes 90, and 15 Weeks (105 days) becomes 12
                            // Weeks (84 days).
                            if (this.controlComboBoxMaxDuration.SelectedIndex == 0)
                            {
                                maxDuration.Text = 90.ToString();
                            }
                            else
                            {
                                maxDuration.Text = 12.ToString();
                            }
                        }

                        // When focus has moved to either checkbox, the ordering check is left to
                        // that checkbox's click handler.
                        if (!this.controlCheckBoxRestrictMaxDuration.IsFocused && !this.controlCheckBoxEnsureMinDuration.IsFocused)
                        {
                            if (this.controlCheckBoxEnsureMinDuration.IsChecked == true)
                            {
                                int minval = int.Parse(this.controlTextBoxMinDuration.Text);

                                if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                                {
                                    minval *= 7;
                                }

                                // Example: a maximum of 5 Days against a minimum of 1 Week (7
                                // days) sets the minimum to 5 Days.
                                if (maxval < minval)
                                {
                                    this.controlTextBoxMinDuration.Text = maxDuration.Text;
                                    this.controlComboBoxMinDuration.SelectedIndex = this.controlComboBoxMaxDuration.SelectedIndex;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.controlCheckBoxRestrictMaxDuration.IsChecked == true)
                {
                    string temp = string.Empty;
                    temp = string.Format(Application.Current.FindResource("MsgEmptyValue") as string, Application.Current.FindResource("stringErrorMsgMaximumDuration").ToString());
                    // The flag stays up while the warning is shown, so losing focus to the message
                    // box does not run this handler's checks again.
                    m_hasMinMaxDurationMessageBox = true;
                    MessageBox.Show(temp, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Warning);
                    m_hasMinMaxDurationMessageBox = false;
                    maxDuration.Text = 1.ToString();
                }
            }
        }

        /// <summary>
        /// Mirror of OnMaxDurationLostFocus for the minimum: drops leading zeros, rejects 0, clamps
        /// values over 90 days, and raises a ticked maximum to the minimum when the maximum is
        /// lower. While a message box is open, the event is only marked handled.
        /// </summary>
        private void OnMinDurationLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox minDuration = sender as TextBox;

            if (m_hasMinMaxDurationMessageBox || m_hasMessageBox)
            {
                e.Handled = true; // Do nothing
            }
            else
            {
                if (!string.IsNullOrEmpty(minDuration.Text))
                {
                    minDuration.Text = (Int32.Parse(minDuration.Text)).ToString(); // Removes any leading zeroes. 
                    int minval = int.Parse(minDuration.Text);

                    if (this.controlCheckBoxEnsureMinDuration.IsChecked == true)
                    {
                        if (minval < 1)
                        {
                            string msgText = Application.Current.FindResource("MsgInvalidVideoStorageMinDur") as string;
                            MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                            minDuration.Text = 1.ToString();
                            minDuration.RaiseEvent(new RoutedEventArgs(TextBox.LostFocusEvent));
                        }
                        else
                        {
                            if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                            {
                                minval *= 7;
                            }

                            // Limit the minimum duration, as higher numbers of weeks cause restart issues
                            if (minval > 90)
                            {
                                // Example: 13 Weeks is 91 days, so it becomes 12 Weeks; 99 Days
                                // becomes 90.
                                if (this.controlComboBoxMinDuration.SelectedIndex == 0)
                                {
                                    minDuration.Text = 90.ToString();
                                }
                                else
                                {
                                    minDuration.Text = 12.ToString();
                                }
                            }

                            if (!this.controlCheckBoxRestrictMaxDuration.IsFocused && !this.controlCheckBoxEnsureMinDuration.IsFocused)
                            {
                                if (this.controlCheckBoxRestrictMaxDuration.IsChecked == true)
                                {
                                    int maxval = int.Parse(this.controlTextBoxMaxDuration.Text);

                                    if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                                    {
                                        maxval *= 7;
                                    }

                                    // Example: a minimum of 3 Weeks (21 days) against a maximum of
                                    // 14 Days sets the maximum to 3 Weeks.
                                    if (minval > maxval)
                                    {
                                        this.controlTextBoxMaxDuration.Text = minDuration.Text;
                                        this.controlComboBoxMaxDuration.SelectedIndex = this.controlComboBoxMinDuration.SelectedIndex;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (this.controlCheckBoxEnsureMinDuration.IsChecked == true)
                    {
                        string msgText = string.Empty;
                        msgText = string.Format(Application.Current.FindResource("MsgEmptyValue") as string, Application.Current.FindResource("stringErrorMsgMinimumDuration").ToString());
                        m_hasMinMaxDurationMessageBox = true;
                        MessageBox.Show(msgText, Application.Current.FindResource("MsgProductName") as string, MessageBoxButton.OK, MessageBoxImage.Warning);
                        m_hasMinMaxDurationMessageBox = false;
                        minDuration.Text = 1.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// When the maximum's unit combo loses focus, a ticked maximum in weeks over 90 days is
        /// clamped to 12 Weeks. Then a larger ticked minimum is lowered to the maximum's text and
        /// unit. Example: 13 Weeks becomes 12 Weeks, and a minimum of 90 Days, which exceeds 84,
        /// becomes 12 Weeks.
        /// </summary>
        private void OnMaxDurationComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Prevent an out of range value when the unit is weeks
            if (this.controlCheckBoxRestrictMaxDuration.IsChecked == true && this.controlComboBoxMaxDuration.SelectedIndex == 1)
            {
                int maxval = int.Parse(this.controlTextBoxMaxDuration.Text);
                maxval = maxval * 7;

                if (maxval > 90)
                {
                    this.controlTextBoxMaxDuration.Text = (12).ToString();
                }
            }

            if (this.controlCheckBoxEnsureMinDuration.IsChecked == true && this.controlCheckBoxRestrictMaxDuration.IsChecked == true)
            {
                int minval = int.Parse(this.controlTextBoxMinDuration.Text);
                int maxval = int.Parse(this.controlTextBoxMaxDuration.Text);

                if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                {
                    minval *= 7;
                }

                if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                {
                    maxval *= 7;
                }

                if (minval > maxval)
                {
                    this.controlTextBoxMinDuration.Text = this.controlTextBoxMaxDuration.Text;
                    this.controlComboBoxMinDuration.SelectedIndex = this.controlComboBoxMaxDuration.SelectedIndex;
                }
            }
        }
        /// <summary>
        /// With both limits ticked, a minimum in weeks over 90 days is clamped to 12 Weeks, counted
        /// as 84 days, and then a smaller maximum is raised to the minimum's text and unit. If
        /// either checkbox is unticked, nothing is clamped. Example: a minimum of 13 Weeks and a
        /// maximum of 60 Days both become 12 Weeks.
        /// </summary>
        private void OnMinDurationComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.controlCheckBoxEnsureMinDuration.IsChecked == true && this.controlCheckBoxRestrictMaxDuration.IsChecked == true)
            {
                int minval = int.Parse(this.controlTextBoxMinDuration.Text);
                int maxval = int.Parse(this.controlTextBoxMaxDuration.Text);

                if (this.controlComboBoxMinDuration.SelectedIndex == 1)
                {
                    minval *= 7;
                }

                if (this.controlComboBoxMaxDuration.SelectedIndex == 1)
                {
                    maxval *= 7;
                }

                if (minval > 90 && this.controlComboBoxMinDuration.SelectedIndex == 1)
                {
                    this.controlTextBoxMinDuration.Text = (12).ToString();
                    minval = 84;
                }

                if (minval > maxval)
                {
                    this.controlTextBoxMaxDuration.Text = this.controlTextBoxMinDuration.Text;
                    this.controlComboBoxMaxDuration.SelectedIndex = this.controlComboBoxMinDuration.SelectedIndex;
                }
            }
        }
        /// <summary>
        /// Input that InputValidator.IsNumeric rejects is dropped by marking the event handled
        /// before it reaches the text box.
        /// </summary>
        private void OnMinMaxDurationPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            InputValidator.NumericKeyDownHandler(sender, e);
        }
        /// <summary>
        /// Cancels a paste whose string content fails IsNumeric; data with no string form is not
        /// cancelled here.
        /// </summary>
        private void OnMinMaxDurationPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsNumeric(text))
                {
                    e.CancelCommand();
                }
            }
        }
        /// <summary>
        /// Selecting the whole text means typed digits replace the value instead of being appended,
        /// which matters with MaxLength 2.
        /// </summary>
        private void OnMinMaxDurationGotFocus(object sender, RoutedEventArgs e)
        {
            // Select any curent text in the control
            TextBox minMaxDurationCtrl = sender as TextBox;
            if (minMaxDurationCtrl != null)
            {
                minMaxDurationCtrl.SelectAll();
            }
        }
        
        /// <summary>
        /// Recomputes Edit and Remove for the cameras list or the storage servers list; any other
        /// sender, including null, changes nothing. The event args are not used, so callers pass
        /// null.
        /// </summary>
        private void OnListViewSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;

            if (listView != null)
            {
                if (listView.Equals(this.controlListViewCameras))
                {
                    XmlNode xmlCameraSelected = listView.SelectedItem as XmlNode;

                    // Determine whether or not to enable/disable edit/remove buttons

                    // check if we have a selected item
                    if (xmlCameraSelected != null)
                    {
                        // Edit needs the Header text false, while Remove needs only a selection
                        // and the permission; a camera with no Header node disables both. Example:
                        // a selected camera with Header true and the permission gets Remove but
                        // not Edit.
                        XmlNode headerNode = xmlCameraSelected.SelectSingleNode("descendant::Header");

                            // check if we have a header node
                            if (headerNode != null)
                            {
                                string camera = headerNode.InnerText;

                                if (camera != null)
                                {
                                    VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();
                                    bool hasEditSSGSettings = vcmCfgMngr.HasPermission(m_currentSsgId, VCM_PermissionType.VCM_PERM_EDITCAMERA);
                                    if ((listView.SelectedIndex != -1) && (hasEditSSGSettings == true))
                                    {
                                        if (camera == "false")
                                        {
                                            controlButtonEdit001.IsEnabled = true;
                                        }
                                        else
                                        {
                                            controlButtonEdit001.IsEnabled = false;
                                        }

                                        controlButtonRemove001.IsEnabled = true;                                        
                                    }
                                    else
                                    {
                                        controlButtonEdit001.IsEnabled = false;
                                        controlButtonRemove001.IsEnabled = false;
                                    }
                                }
                            }
                            else
                            {
                                controlButtonEdit001.IsEnabled = false;
                                controlButtonRemove001.IsEnabled = false;
                            }
                    }
                    else
                    {
                        controlButtonEdit001.IsEnabled = false;
                        controlButtonRemove001.IsEnabled = false;
                    }
                }
                else if (listView.Equals(this.controlListViewStorageServers))
                {
                    // Determine whether or not to enable/disable edit/remove buttons
                    VCM_ConfigMngr vcmCfgMngr = VCM_ConfigMngr.GetInstance();
                    bool hasEditSSGSettings = vcmCfgMngr.HasPermission(m_currentSsgId, VCM_PermissionType.EditSSGSettings);
                    // Example: with the permission, one listed server enables Edit and disables
                    // Remove, and two enable both.
                    if ((listView.SelectedIndex != -1) && (hasEditSSGSettings == true))
                    {
                        controlButtonEdit002.IsEnabled = true;

                        // the remove button is only enabled when more than one storage server is listed
                        if (listView.Items.Count > 1)
                        {
                            controlButtonRemove002.IsEnabled = true;
                        }
                        else
                        {
                            controlButtonRemove002.IsEnabled = false;
                        }
                    }
                    else
                    {
                        controlButtonEdit002.IsEnabled = false;
                        controlButtonRemove002.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Sets Edit and Remove from the selected user and the user this viewer is logged in as for
        /// the group, taken from GetSSGUser. Administrator can be edited only by administrator and
        /// is never removable; the viewer's own account can be edited but not removed; any other
        /// user can be edited and removed. If either name is empty, the buttons keep their state,
        /// and with no selection both are disabled.
        /// </summary>
        private void OnUsersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (controlListViewUsers.SelectedIndex != -1)
            {
                XmlNode userComponent = controlListViewUsers.SelectedItem as XmlNode;
                XmlNode ssgComponent = controlComboBoxGroupName.SelectedItem as XmlNode;

                if (userComponent != null && ssgComponent != null && string.Compare(ssgComponent.Name, "StorageServerGroupObject") == 0)
                {
                    XmlNode userName = userComponent.SelectSingleNode("UserName");
                    if (userName != null)
                    {
                        string dummyUser = userName.InnerText;
                        string ssgId = ssgComponent.SelectSingleNode("ID").InnerText;

                        // get viewer user
                        string viewerUser = SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                        if (!string.IsNullOrEmpty(dummyUser) && !string.IsNullOrEmpty(viewerUser))
                        {                         
                            if (dummyUser.Equals("administrator"))  // administrator cannot be removed
                            {
                                if (string.Equals(viewerUser, "administrator"))
                                {
                                    controlButtonEdit003.IsEnabled = true;
                                }
                                else
                                {
                                    controlButtonEdit003.IsEnabled = false;
                                }
                                controlButtonRemove003.IsEnabled = false;
                            }
                            else if (dummyUser.Equals(viewerUser))  // users other than administrator
                            {
                                controlButtonEdit003.IsEnabled = true;
                                controlButtonRemove003.IsEnabled = false;
                            }
                            else
                            {
                                controlButtonEdit003.IsEnabled = true;
                                controlButtonRemove003.IsEnabled = true;
                            }
                        }
                    }
                }
            }
            else
            {
                controlButtonEdit003.IsEnabled = false;
                controlButtonRemove003.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes every window owned by owner, depth first, so each child's own dialogs close
        /// before the child does.
        /// </summary>
        private void CloseAllChildDialogs(Window owner)
        {
            WindowCollection windows = owner.OwnedWindows;

            for (int i = 0; i < windows.Count; ++i)
            {
                CloseAllChildDialogs(windows[i]);
                windows[i].Close();
            }
        }

        /// <summary>
        /// Shows a child window modally, owned by this window and using its icon. The window must
        /// implement IConfigChildWindow, or the cast throws. The child receives this window as root
        /// parent and as update controller, and it is TopMost while open. The dialog result is
        /// returned, and callers reset TopMost afterwards.
        /// </summary>
        private bool LaunchConfigChildModalWindow(Window configChildWindow)
        {
            configChildWindow.Owner = this;
            configChildWindow.Icon = this.Icon;

            IConfigChildWindow childConfigWindow = (IConfigChildWindow)configChildWindow;
            childConfigWindow.SetRootParentWindow(this);
            childConfigWindow.SetConfigUpdatingClientController(this);

            this.TopMost = childConfigWindow;
            bool bRet = (bool)configChildWindow.ShowDialog();
            return bRet;
        }

        // overloaded to disable editing the administrator user name 
        private bool LaunchConfigChildModalWindow(Window configChildWindow, string username)
        {
            // Same steps as the single-argument overload. For the exact name administrator, the
            // window must be an EditUser, and its name and group fields are disabled before it is
            // shown.
            configChildWindow.Owner = this;
            configChildWindow.Icon = this.Icon;
            
            IConfigChildWindow childConfigWindow = (IConfigChildWindow)configChildWindow;
            childConfigWindow.SetRootParentWindow(this);
            childConfigWindow.SetConfigUpdatingClientController(this);

            // disables the administrator user name
            if (username.Equals("administrator"))
            {
                (configChildWindow as EditUser).controlTextBoxUserName.IsEnabled = false;
                (configChildWindow as EditUser).controlComboBoxGroups.IsEnabled = false;                    
            }

            this.TopMost = childConfigWindow;
            bool bRet = (bool)configChildWindow.ShowDialog();
            return bRet;
        }

        #region IConfigUpdateController implementation

        /// <summary>
        /// Called by a child that passes itself as sender; the child's own Update does the work,
        /// and its result is returned. The sender must implement IConfigUpdatingClient.
        /// </summary>
        bool IConfigUpdateController.UpdateEventCallback(object sender, EventArgs e)
        {
            IConfigUpdatingClient configUpdatingClient = sender as IConfigUpdatingClient;

            // Invoke the client's callback
            return configUpdatingClient.Update();
        }

        #endregion

        #region IConfigRootParentWindow Implementation

        /// <summary>
        /// The open modal child, set by LaunchConfigChildModalWindow and reset to null by callers
        /// once it closes; DisplaySettingsConflictMessage uses it as the owner of its box.
        /// </summary>
        public IConfigChildWindow TopMost
        {
            get { return this.m_topMost; }
            set { this.m_topMost = value; }
        }

        #endregion

        /// <summary>
        /// Fixes the TabControl's Width and Height to the size measured at load, so switching
        /// between tabs with content of different heights does not resize the SizeToContent window.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.controlTabControlForTabs.Width = this.controlTabControlForTabs.DesiredSize.Width;
            this.controlTabControlForTabs.Height = this.controlTabControlForTabs.DesiredSize.Height;
        }
    }
}
