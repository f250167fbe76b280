/*
 * Runs the advanced settings window for one storage server group, reading and writing that group's
 * element in the XML configuration held by the configuration manager singleton. The constructor
 * binds the group combo box, resolves the chosen group into m_ssgObj and registers seven manager
 * callbacks; OnClosing removes them and OnClosed clears the bindings, so a new registration needs
 * its counterpart in both places. PopulateUI fills the recording, events and backup tabs from
 * m_ssgObj. OK saves only disk management, while backup settings are saved when a network path is
 * set, when another tab gets focus with scheduled backup chosen, or when a running backup is
 * stopped. Plugin add and update run on worker threads and post every list change back through the
 * Dispatcher, using PlaceHolder nodes in m_docSSPlugin to show progress; OK is refused while a
 * pending placeholder remains.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace Viewer
{
    public sealed partial class AdvancedStorageServerGroupSettings : Window, Interfaces.IConfigRootParentWindow, Interfaces.IConfigUpdateController, Interfaces.IModalProperty
    {
        #region constants
            /// <summary>
            /// Bounds in megabytes for the size/duration text box while its unit box shows MB;
            /// OnMaxSizeDurationLostFocus clamps to them, and MaxFileSize is also the text put in
            /// the box when MB is chosen or a size limit is found in the configuration.
            /// </summary>
            private const int MinFileSize = 512;
            private const int MaxFileSize = 1024;
            /// <summary>
            /// Bounds in hours for the same text box while the unit box shows Hours; on lost focus
            /// a typed 30 becomes 24 and a 0 becomes 1, and MaxFileDuration is the text shown when
            /// Hours is chosen.
            /// </summary>
            private const int MinFileDuration = 1;
            private const int MaxFileDuration = 24;
            private const int MaxSliderVal = 5;
            private const int MinSliderVal = 1;
            private const int MinMonth = 1;
            private const int MaxMonth = 12;
            /// <summary>
            /// Progress value at which OnHiddenStatusTextChanged marks the backup finished; after
            /// that, a non-numeric status is read as a completion timestamp rather than as waiting
            /// to start.
            /// </summary>
            private const int BackupCompletePercentage = 100;
            /// <summary>
            /// Level strings used as constant one-way binding sources for each priority row's Tag
            /// in PopulateEventsTab, giving "5", "4", "3" and "1".
            /// </summary>
            private const string HighestSliderVal = "5";
            private const string HighSliderVal = "4";
            private const string MediumSliderVal = "3";
            private const string LowestSliderVal = "1";
            private const int DefaultHoursMaxFileSize = 12;//12 Hours
            private const int DefaultMBMaxFileSize = 1024;
            private const int DefaultLowDiskSpaceThreshold = 10;//10%
            /// <summary>
            /// Character limits for the size/duration box: two digits cover 1 to 24 hours and four
            /// cover 512 to 1024 MB; OnMaxSizeDurationSelectionChanged swaps MaxLength when the
            /// unit changes.
            /// </summary>
            private const int HourMaxLength = 2;
            private const int MBMaxLength = 4;
        #endregion constants

        /// <summary>
        /// Backing field for TopMost: holds the child dialog currently shown through
        /// LaunchConfigChildModalWindow, or null once the caller resets it, and decides which
        /// window owns the settings-conflict message box.
        /// </summary>
        private Interfaces.IConfigChildWindow m_topMost;
        /// <summary>
        /// ssgID picks the group shown first; ssId is kept only to be handed to the network drive
        /// dialog. The configuration document must be captured before the combo box is bound and
        /// before RefreshSSGReference looks the group up, since both read m_docConfig and m_root.
        /// </summary>
        public AdvancedStorageServerGroupSettings(string ssgID, string ssId)
        {
            InitializeComponent();
            // Both are cleared here and again in RefreshSSGReference, so they start empty before
            // PopulateRecordingSettingsTab records which kind of limit came from the
            // configuration.
            m_hourSettingFromConfig = String.Empty;
            m_sizeSettingFromConfig = String.Empty;
            // m_docConfig and m_root come from the configuration manager singleton and are the
            // source for the group combo box, the e-mail list binding and every lookup of a group
            // element by id.
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
            m_docConfig = (XmlDocument)m_configMngr.XmlConfigDOM;
            m_root = m_docConfig.DocumentElement;

            m_ssgId = ssgID;
            m_ssId = ssId;

            // PopulateSSGComboBox creates the static m_SsgXmldp that ClearBinding later resets,
            // and RefreshSSGReference sets m_ssgObj, which everything populated afterwards reads.
            PopulateSSGComboBox();
            RefreshSSGReference(ssgID, m_root);
            // Permission-based enabling needs m_ssgId, set just above; OnSSGSelectionchanged
            // applies it again whenever another group is chosen.
            EnableDisableRecSettingsEventsTabs();

            // Each of the seven registrations below is paired with an unregistration of the same
            // method in OnClosing, built with a new delegate; adding a callback here means adding
            // its removal there.
            m_configMngr.RegisterForBackupUpdateStatus(
                new VCM.UpdateBackupStatusCallback(OnBackupStatusReceived));
            m_configMngr.RegisterForAdvSSGSettingsUpdateStatus(
                new VCM.UpdateAdvSSGSettingsCallback(OnAdvSSGSettingsUpdateReceived));
            m_configMngr.RegisterClient(new VCM.ConfigUpdateCallback(UpdateDialog));

            m_configMngr.RegisterForStorageServerGroupListUpdate(
                new VCM.StorageServerGroupListUpdateCallback(StorageServerGroupListUpdate));
            
            m_configMngr.RegisterForOpaqueData(
                new VCM.OpaqueDataUpdateCallback(RefreshUiBasedOnModifiedOpaqueData));

            m_configMngr.RegisterForEmailNotificationUpdate(
                new VCM.EmailNotificationUpdateCallback(EnableDisableAddEmailButton));

            // External configuration changes for the group arrive through
            // ExecuteOnSettingsConflict, which warns the user and reloads the tabs.
            m_configMngr.RegisterForNotifyConfigUpdate(
                new VCM.NotifyConfigUpdateFromExternal(ExecuteOnSettingsConflict));
            
            // With the input method off, the three numeric boxes take text only through key
            // presses, filtered by OnPreviewTextInput and OnPreviewKeyDown, and through paste,
            // checked by OnPastingHandler.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxMaxSizeDuration, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxReduceFrameRate, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxMaxBandwidth, false);
            InputValidator.SetIsInputMethodEnabled(controlComboBoxFramesPerSecond);

            // Closed fires after Closing, so ClearBinding runs once OnClosing has already removed
            // all manager callbacks.
            this.Closed += new EventHandler(OnClosed);
        }

        #region IModalPropertyImplementation

        /// <summary>
        /// Fixed answer for anything that asks this window through IModalProperty whether it is
        /// modal.
        /// </summary>
        bool Viewer.Interfaces.IModalProperty.IsModal()
        {
            return true;
        }

        #endregion

        #region IConfigCallbackImplementation

        /// <summary>
        /// Child windows pass themselves as sender; the sender must implement
        /// IConfigUpdatingClient, the role set up when LaunchConfigChildModalWindow makes this
        /// window their update controller, and the child's own Update decides the result.
        /// </summary>
        bool Viewer.Interfaces.IConfigUpdateController.UpdateEventCallback(object sender, EventArgs e)
        {
            Viewer.Interfaces.IConfigUpdatingClient client = sender as Viewer.Interfaces.IConfigUpdatingClient;
            return client.Update();
        }

        #endregion

        #region event callbacks

        /// <summary>
        /// Enable or disable the recording settings and events tab controls based on the user's permission
        /// </summary>
        private void EnableDisableRecSettingsEventsTabs()
        {
            VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
            // One check of the plugin-list permission for the current group gates the recording
            // settings grid, the event labels, every event priority row and the group-name Edit
            // button; there is no separate permission per tab.
            bool hasPermission = configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.PERMISSION_PLUGIN_LIST);
            controlGrid002.IsEnabled = hasPermission;
            controlGrid011.IsEnabled = false;
            controlTextBlockEmailNotification.IsEnabled = hasPermission;
            controlTextBlockEventPriorities.IsEnabled = hasPermission;
            // The items are the ListBoxItem elements declared in XAML, one per event priority row,
            // so the cast in the loop holds for every row.
            foreach (ListBoxItem item in controlListBox001.Items)
            {
                item.IsEnabled = hasPermission;
            }
            controlButtonEdit004.IsEnabled = hasPermission;
        }
        
        /// <summary>
        /// Execute on config settings conflicts
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="csId"></param>
        /// <param name="updateName"></param>
        private void ExecuteOnSettingsConflict(string ssgId, string csId, string updateName)
        {
            // Only notifications for the group now shown count; m_ssgId changes with the combo
            // box, so an update for a group shown earlier is ignored.
            if (ssgId.Equals(m_ssgId))
            {
                switch (updateName)
                {
                    // These three update names cover the group name, disk management and event
                    // settings that the dialog shows; any other name leaves the dialog untouched.
                    case "ConfigureGroupNameSuccess":
                    case "ConfigureDiskManagementSuccess":
                    case "ConfigureEventSettingsSuccess":
                    {
                        // m_hasMessageBox is shared with RefreshUiBasedOnModifiedOpaqueData.
                        // MessageBox.Show runs a nested message loop, so a second notification
                        // handled while the first box is open is dropped instead of stacking
                        // another box and another reload.
                        if (!m_hasMessageBox)
                        {
                            m_hasMessageBox = true;
                            DisplaySettingsConflictMessage();
                            m_hasMessageBox = false;
                            // Child dialogs are closed before PopulateUI, so none of them keeps
                            // editing values the reload is about to replace; each closed modal
                            // child returns false from its ShowDialog.
                            CloseAllChildDialogs();
                            PopulateUI();
                        }
                        break;
                    }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Display settings conflict to user
        /// </summary>
        private void DisplaySettingsConflictMessage()
        {
            string title = Application.Current.FindResource("MsgProductName").ToString();
            string settingsConflictMsg = string.Format(Application.Current.FindResource("MsgSettingsConflictError") as string);
            // While a child dialog launched through LaunchConfigChildModalWindow is open, TopMost
            // is that child and the message box is parented to it so it appears above it;
            // otherwise this window owns the box.
            if (TopMost == null)
            {
                MessageBox.Show(this, settingsConflictMsg, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                MessageBox.Show(TopMost as Window, settingsConflictMsg, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Switches the dialog to another group: finds the group element by id, snapshots its
        /// retained-history node, reloads that group's plugin document and rebinds the plugin list.
        /// It does not fill the tabs; callers run PopulateUI, which on the constructor path happens
        /// later in OnLoaded.
        /// </summary>
        private void RefreshSSGReference(string ssgId, XmlElement root)
        {
            m_hourSettingFromConfig = String.Empty;
            m_sizeSettingFromConfig = String.Empty;

            // The query is /CONFIG_MANAGER/CONFIGURATION/SSG_OBJECT[ID='ssgId'] built from the
            // Constants values; ssgId must name an existing group, because m_ssgObj is used
            // straight away below.
            m_ssgObj = (XmlElement)root.SelectSingleNode(
            Constants.SLASH + Constants.CONFIG_MANAGER +
            Constants.SLASH + Constants.CONFIGURATION +
            Constants.SLASH + Constants.SSG_OBJECT +
            Constants.LEFT_SQUARE_BKT + Constants.ID + Constants.EQUAL + Constants.SINGLE_QUOTE +
            ssgId + Constants.SINGLE_QUOTE + Constants.RIGHT_SQUARE_BKT);

            m_ssgId = ssgId;

            // descendant:: finds the retained-history element at any depth in the group; the clone
            // is a detached copy that OnAdvSSGSettingsUpdateReceived compares with newer copies.
            // When the node is absent the earlier snapshot is kept.
            XmlNode retainedHistory = m_ssgObj.SelectSingleNode("descendant::" + Constants.RETAINED_HISTORY);
            if (retainedHistory != null)
            {
                m_retainedHistoryClone = retainedHistory.Clone();
            }

            // ShowSSPlugin only ever makes the Plugins tab visible, so once shown it stays visible
            // after switching to another group.
            ShowSSPlugin();
            VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
            // The plugin manager supplies the group's plugin manifests as a document; an empty one
            // gets a bare Root element so placeholders can still be appended and the list binding
            // has a root to query.
            m_docSSPlugin = pluginMngr.GetAllSSPluginInfos(m_ssgId);
            if (m_docSSPlugin.DocumentElement == null)
            {
                m_docSSPlugin.LoadXml("<Root/>");
            }
            if (m_docSSPlugin != null)
            {
                // The provider is a static field shared by every instance of this window; it is
                // created once and only its Document and XPath are swapped.
                if (m_SSPluginXmldp == null)
                {
                    m_SSPluginXmldp = new XmlDataProvider();
                }
                m_SSPluginXmldp.Document = m_docSSPlugin;
                // The union lists installed manifest nodes and PlaceHolder nodes together in
                // document order, so an appended placeholder shows at the end of the list and one
                // swapped in with ReplaceChild keeps the replaced plugin's position.
                m_SSPluginXmldp.XPath = @"/Root/manifest | /Root/PlaceHolder";
                Binding myBinding = new Binding();
                myBinding.Source = m_SSPluginXmldp;
                controlMarginListBoxInstalledPlugins.SetBinding(ListBox.ItemsSourceProperty, myBinding);
            }
            // A fresh collection drops placeholders tracked for the previous group, so
            // CountInstallingPlugins counts only work started after this call.
            m_placeHolderNodes = new Collection<XmlNode>();

            // No plugin is selected right after rebinding, so Remove and Update start disabled
            // until OnSelected judges a selection.
            controlButtonRemove001.IsEnabled = false;
            controlButtonUpdate.IsEnabled = false;
        }

        private void StorageServerGroupListUpdate(string ssgID)
        {
            // Mirror recording is disabled when the notified group has fewer than two storage
            // servers; nothing in this callback turns it back on.
            if (m_configMngr.GetStorageServerCount(ssgID) < 2)
            {
                controlRadioButtonMirrorRec.IsEnabled = false;
            }
        }

        /// <summary>
        /// Callback to update dialog
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="camId"></param>
        /// <param name="type"></param>
        private void UpdateDialog(string ssgId, string camId, VCM.VCM_UpdateType type)
        {
            // Only adding a storage server group rebinds the group combo box; every other update
            // type leaves the dialog as it is.
            switch (type)
            {
                case VCM.VCM_UpdateType.ADD_SG_ITEM:
                    PopulateSSGComboBox();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Bind the group name combo box to the storage server groups
        /// </summary>
        private void PopulateSSGComboBox()
        {
            Binding b = new Binding();
            //When the SSGComboBox is updated, we want to ensure it is properly formatted. This is done in OnSSGComboBoxUpdated(...)
            Binding.AddTargetUpdatedHandler(controlComboBoxGroupName, OnSSGComboBoxUpdated);
            // The view wraps the provider, which lists every group element under the configuration
            // node; the combo box items are those elements, later read back as XmlNode by
            // OnSSGSelectionchanged and OnEditGroupNameClick.
            m_srcViewSSG = new CollectionViewSource();
            if (m_SsgXmldp == null)
            {
                m_SsgXmldp = new XmlDataProvider();
            }
            m_srcViewSSG.Source = m_SsgXmldp;
            m_SsgXmldp.Document = m_docConfig;
            m_SsgXmldp.XPath = Constants.SLASH + Constants.CONFIG_MANAGER +
                Constants.SLASH + Constants.CONFIGURATION +
                Constants.SLASH + Constants.SSG_OBJECT;
            b.Source = m_srcViewSSG;
            b.Mode = BindingMode.OneWay;
            // NotifyOnTargetUpdated makes the binding raise TargetUpdated each time it pushes a
            // new ItemsSource, which is what calls OnSSGComboBoxUpdated.
            b.NotifyOnTargetUpdated = true;
            controlComboBoxGroupName.SetBinding(ItemsControl.ItemsSourceProperty, b);
        }

        private void OnSSGComboBoxUpdated(object sender, DataTransferEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // When items exist and one is selected but the combo box shows no text, refreshing the
            // provider re-runs its query and regenerates the items so the selected group's text is
            // produced again.
            if (comboBox != null && comboBox.Items.Count > 0 && comboBox.SelectedItem != null && String.IsNullOrEmpty(comboBox.Text))
            {
                m_SsgXmldp.Refresh();
            }
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            PopulateUI();
            // DesiredSize is already measured when Loaded fires; pinning Width and Height to it
            // keeps the tab control at its first size when tabs with different content are
            // selected, even though the window sizes to its content.
            controlTabControl001.Width = controlTabControl001.DesiredSize.Width;
            controlTabControl001.Height = controlTabControl001.DesiredSize.Height;
        }

        /// <summary>
        /// Selection changed event for group name combo box 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSSGSelectionchanged(object sender, SelectionChangedEventArgs e)
        {
            XmlNode ssg = controlComboBoxGroupName.SelectedItem as XmlNode;
            if (ssg != null)
            {
                // Items come from the group provider, so a selected item is an SSG_OBJECT element;
                // the text of its descendant ID picks the group.
                if (String.Compare(ssg.Name, Constants.SSG_OBJECT) == 0)
                {
                    string newSSG = ssg.SelectSingleNode("descendant::" + Constants.ID).InnerText;
                    // An empty id skips the reload but still reapplies permission-based enabling
                    // for the group that stays current.
                    if (!String.IsNullOrEmpty(newSSG))
                    {
                        // RefreshSSGReference must come before PopulateUI, because PopulateUI
                        // reads the m_ssgObj and m_ssgId that it sets.
                        RefreshSSGReference(newSSG, m_root);
                        PopulateUI();
                        // With fewer than two storage servers in the new group the mirror option
                        // is disabled; with two or more it keeps the state
                        // PopulateRecordingSettingsTab left.
                        if (m_configMngr.GetStorageServerCount(newSSG) < 2)
                        {
                            controlRadioButtonMirrorRec.IsEnabled = false;
                        }

                    }
                    EnableDisableRecSettingsEventsTabs();
                    EnableDisableAddEmailButton();
                }
            }
        }

        /// <summary>
        /// OnEditEditGroupNameClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditGroupNameClick(object sender, RoutedEventArgs e)
        {
            XmlElement ssgObj = controlComboBoxGroupName.SelectedItem as XmlElement;
            if (ssgObj != null)
            {
                // Here SelectSingleNode looks at direct ID children only, unlike the descendant::
                // query in OnSSGSelectionchanged, and InnerXml supplies the id text.
                string ssgId = ssgObj.SelectSingleNode(Constants.ID).InnerXml;
                EditGroupName egn = new EditGroupName(ssgId);
                LaunchConfigChildModalWindow(egn);
                // TopMost is reset once the modal child has returned, whatever its result, so
                // later conflict messages are owned by this window again.
                TopMost = null;
            }
        }

        /// <summary>
        /// OnClosed (from Window)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosed(object sender, EventArgs e)
        {
            ClearBinding();
        }
        /// <summary>
        /// Clears all the bindings explicitly to avoid the leak
        /// </summary>
        private void ClearBinding()
        {
            // The three providers are static fields, so besides clearing the bindings on each
            // bound control their Document is set to null below; otherwise the static fields would
            // keep this window's configuration document referenced after it closes.
            BindingOperations.ClearAllBindings(controlMarginListBoxInstalledPlugins);
            BindingOperations.ClearAllBindings(controlComboBoxGroupName);
            BindingOperations.ClearAllBindings(controlListViewEmailList);
            BindingOperations.ClearAllBindings(controlTextBlockManualRecordingSlider);
            BindingOperations.ClearAllBindings(controlTextBlockRecordingStartedorStoppedSlider);
            BindingOperations.ClearAllBindings(controlTextBlockHighLoadSlider);
            BindingOperations.ClearAllBindings(controlTextBlockLowDiskSpaceWarningSlider);
            BindingOperations.ClearAllBindings(controlTextBlockLowDiskSpaceSlider);
            BindingOperations.ClearAllBindings(controlTextBlockRecordingSuspendedSlider);
            BindingOperations.ClearAllBindings(controlTextBlockCamCommunicationErrorSlider);
            BindingOperations.ClearAllBindings(controlTextBlockServerStartOrStopSlider);
            BindingOperations.ClearAllBindings(controlTextBlockServerCommunicationErrorSlider);
            BindingOperations.ClearAllBindings(controlTextBlockBackupStartOrStopSlider);
            BindingOperations.ClearAllBindings(controlTextBlockBackupFrameRateChangedSlider);
            BindingOperations.ClearAllBindings(controlTextBlockBackupFailedSlider);
            BindingOperations.ClearAllBindings(controlMarginListBoxInstalledPlugins);
            BindingOperations.ClearAllBindings(controlTextBoxHiddenStatus);
            
            m_SsgXmldp.Document = null;
            m_SsgXmldp.XPath = null;
            
            m_SSPluginXmldp.Document = null;
            m_SSPluginXmldp.XPath = null;

            m_EmailXmldp.Document = null;
            m_EmailXmldp.XPath = null;

            // The view sources belong to this instance and are dropped; m_srcViewEmail may already
            // have had its Source cleared by OnOkClick.
            m_srcViewEmail.Source = null;
            m_srcViewEmail = null;

            m_srcViewSSG.Source = null;
            m_srcViewSSG = null;


        }

        /// <summary>
        /// OnClosing (from Window), unregisters all callbacks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Every callback registered in the constructor is removed here, each matched by a new
            // delegate over the same method, before Closed runs ClearBinding.
            m_configMngr.UnregisterForBackupUpdateStatus(
                new VCM.UpdateBackupStatusCallback(OnBackupStatusReceived));
            m_configMngr.UnregisterForAdvSSGSettingsUpdateStatus(
                new VCM.UpdateAdvSSGSettingsCallback(OnAdvSSGSettingsUpdateReceived));
            m_configMngr.UnregisterForStorageServerGroupListUpdate(
                new VCM.StorageServerGroupListUpdateCallback(StorageServerGroupListUpdate));
            m_configMngr.UnregisterForEmailNotificationUpdate(
                new VCM.EmailNotificationUpdateCallback(EnableDisableAddEmailButton));
            m_configMngr.UnregisterForNotifyConfigUpdate(
                new VCM.NotifyConfigUpdateFromExternal(ExecuteOnSettingsConflict));
            m_configMngr.UnregisterForOpaqueData(
                new VCM.OpaqueDataUpdateCallback(RefreshUiBasedOnModifiedOpaqueData));
            m_configMngr.UnregisterClient(new VCM.ConfigUpdateCallback(UpdateDialog));

            // Drops the arrow header templates that OnSort took from application resources, so no
            // column keeps one after the window closes.
            controlGridViewColumnEmailAddress.HeaderTemplate = null;
            controlGridViewColumnMinimumPriority.HeaderTemplate = null;
        }

        #endregion

        #region populate UI
        /// <summary>
        /// Fills the three tabs from m_ssgObj in this order. It runs from OnLoaded, after a group
        /// change, after a settings conflict and after a plugin-list change, so each tab method
        /// must cope with controls that are already filled.
        /// </summary>
        private void PopulateUI()
        {
            PopulateRecordingSettingsTab();
            PopulateEventsTab();
            PopulateBackupTab();
        }

        private void PopulateRecordingSettingsTab()
        {
            if (m_ssgObj != null)
            {
                // MirrorRecordingMode must exist under DISK_MANAGEMENT; its text is compared
                // case-sensitively with true, so any other text counts as single-copy recording.
                string multipleCopies = m_ssgObj.SelectSingleNode(Constants.DISK_MANAGEMENT +
                                            Constants.SLASH + "MirrorRecordingMode").InnerXml;
                if (String.Compare(multipleCopies, "true") == 0)
                {
                    controlRadioButtonMirrorRec.IsChecked = true;
                    // The handlers are called directly with null sender and arguments, which they
                    // ignore, to set the matching diagram and radio states.
                    OnRecordTwoCopiesClick(null, null);
                }
                else
                {
                    controlRadioButtonSingleRec.IsChecked = true;
                    OnRecordOneCopyClick(null, null);
                }

                // With the limit box forced checked and disabled, SaveRecordingSettings always
                // takes its branch that writes a size or a duration when a limit node exists.
                controlCheckBoxMaxSizeDuration.IsChecked = true;
                controlCheckBoxMaxSizeDuration.IsEnabled = false;

                // A MAX_FILE_SIZE child wins; MAX_FILE_DURATION is checked only when it is absent,
                // and with neither present the unit box keeps its earlier selection.
                XmlNode maxFileSize = m_ssgObj.SelectSingleNode
                                    (Constants.DISK_MANAGEMENT + Constants.SLASH +
                                    Constants.MAX_FILE_SIZE);
                if (maxFileSize != null)
                {
                    controlTextBoxMaxSizeDuration.Text = MaxFileSize.ToString();
                    controlTextBoxMaxSizeDuration.IsEnabled = false;
                    m_sizeSettingFromConfig = controlTextBoxMaxSizeDuration.Text;
                    // Setting SelectedIndex raises OnMaxSizeDurationSelectionChanged only when the
                    // index really changes; that handler then also sets MaxLength and the text for
                    // the unit.
                    controlComboBoxMaxSizeDuration.SelectedIndex = 0;
                }
                else
                {
                    XmlNode maxFileDuration = m_ssgObj.SelectSingleNode
                                    (Constants.DISK_MANAGEMENT + Constants.SLASH +
                                    Constants.MAX_FILE_DURATION);
                    if (maxFileDuration != null)
                    {
                        controlTextBoxMaxSizeDuration.Text = MaxFileDuration.ToString();
                        controlTextBoxMaxSizeDuration.IsEnabled = false;
                        m_hourSettingFromConfig = controlTextBoxMaxSizeDuration.Text;
                        controlComboBoxMaxSizeDuration.SelectedIndex = 1;
                    }
                }

                // The threshold lives at
                // DISK_MANAGEMENT/PERFORMANCE_SETTINGS/LOW_DISK_SPACE_THRESHOLD and is shown as
                // the percentage warning level; the node must exist.
                controlTextBoxReduceFrameRate.Text = m_ssgObj.SelectSingleNode(Constants.DISK_MANAGEMENT 
                    + Constants.SLASH + Constants.PERFORMANCE_SETTINGS + Constants.SLASH 
                    + Constants.LOW_DISK_SPACE_THRESHOLD).InnerXml;

                controlCheckBoxReduceFrameRate.IsChecked = true;
                controlCheckBoxReduceFrameRate.IsEnabled = false;
            }
        }

        /// <summary>
        /// Populate Events tab
        /// </summary>
        private void PopulateEventsTab()
        {
            if (m_ssgObj != null)
            {
                // A new view source is created on every call, so a sort chosen through OnSort is
                // dropped on reload and SortEmailListView at the end sets ascending order by
                // address again.
                Binding bind = new Binding();
                m_srcViewEmail = new CollectionViewSource();

                if (m_EmailXmldp == null)
                {
                    m_EmailXmldp = new XmlDataProvider();
                }
                m_EmailXmldp.Document = m_docConfig;
                // The query selects every EMAIL_NOTIFICATION element under the current group's
                // EVENT_SETTINGS, so each list row is one notification element and the XAML
                // columns read EmailAddress/EmailAddressTo and MinPriority from it.
                m_EmailXmldp.XPath = Constants.SLASH + Constants.CONFIG_MANAGER +
                Constants.SLASH + Constants.CONFIGURATION +
                Constants.SLASH + Constants.SSG_OBJECT +
                Constants.LEFT_SQUARE_BKT + Constants.ID + Constants.EQUAL + Constants.SINGLE_QUOTE +
                m_ssgId + Constants.SINGLE_QUOTE + Constants.RIGHT_SQUARE_BKT +
                Constants.SLASH + Constants.EVENT_SETTINGS +
                Constants.SLASH + Constants.EMAIL_NOTIFICATION;

                m_srcViewEmail.Source = m_EmailXmldp;
                bind.Source = m_srcViewEmail;
                bind.Mode = BindingMode.OneWay;
                controlListViewEmailList.SetBinding(ItemsControl.ItemsSourceProperty, bind);
                

                controlListViewEmailList.IsEnabled = false;
                controlButtonMailServerSettings.IsEnabled = false;
                // A Binding with a string Source and no Path binds the Tag to that string, giving
                // each row a fixed level: Recording started or stopped and Backup started or
                // stopped get 1, Low disk space warning 3, Low disk space 4, and the other eight
                // rows 5.
                Binding slider1 = new Binding();
                slider1.Source = HighestSliderVal;
                slider1.Mode = BindingMode.OneWay;
                Binding slider2 = new Binding();
                slider2.Source = LowestSliderVal;
                slider2.Mode = BindingMode.OneWay;
                Binding slider3 = new Binding();
                slider3.Source = HighestSliderVal;
                slider3.Mode = BindingMode.OneWay;
                Binding slider4 = new Binding();
                slider4.Source = MediumSliderVal;
                slider4.Mode = BindingMode.OneWay;
                Binding slider5 = new Binding();
                slider5.Source = HighSliderVal;
                slider5.Mode = BindingMode.OneWay;
                Binding slider6 = new Binding();
                slider6.Source = HighestSliderVal;
                slider6.Mode = BindingMode.OneWay;
                Binding slider7 = new Binding();
                slider7.Source = HighestSliderVal;
                slider7.Mode = BindingMode.OneWay;
                Binding slider8 = new Binding();
                slider8.Source = HighestSliderVal;
                slider8.Mode = BindingMode.OneWay;
                Binding slider9 = new Binding();
                slider9.Source = HighestSliderVal;
                slider9.Mode = BindingMode.OneWay;
                Binding slider10 = new Binding();
                slider10.Source = LowestSliderVal;
                slider10.Mode = BindingMode.OneWay;
                Binding slider11 = new Binding();
                slider11.Source = HighestSliderVal;
                slider11.Mode = BindingMode.OneWay;
                Binding slider12 = new Binding();
                slider12.Source = HighestSliderVal;
                slider12.Mode = BindingMode.OneWay;

                controlTextBlockManualRecordingSlider.SetBinding(TextBlock.TagProperty, slider1);
                controlTextBlockRecordingStartedorStoppedSlider.SetBinding(TextBlock.TagProperty, slider2);
                controlTextBlockHighLoadSlider.SetBinding(TextBlock.TagProperty, slider3);
                controlTextBlockLowDiskSpaceWarningSlider.SetBinding(TextBlock.TagProperty, slider4);
                controlTextBlockLowDiskSpaceSlider.SetBinding(TextBlock.TagProperty, slider5);
                controlTextBlockRecordingSuspendedSlider.SetBinding(TextBlock.TagProperty, slider6);
                controlTextBlockCamCommunicationErrorSlider.SetBinding(TextBlock.TagProperty, slider7);
                controlTextBlockServerStartOrStopSlider.SetBinding(TextBlock.TagProperty, slider8);
                controlTextBlockServerCommunicationErrorSlider.SetBinding(TextBlock.TagProperty, slider9);
                controlTextBlockBackupStartOrStopSlider.SetBinding(TextBlock.TagProperty, slider10);
                controlTextBlockBackupFrameRateChangedSlider.SetBinding(TextBlock.TagProperty, slider11);
                controlTextBlockBackupFailedSlider.SetBinding(TextBlock.TagProperty, slider12);
                controlSliderManualRecording.IsEnabled = false;
                controlSliderRecordingStartedorStopped.IsEnabled = false;
                controlSliderHighLoad.IsEnabled = false;
                controlSliderLowDiskSpaceWarning.IsEnabled = false;
                controlSliderLowDiskSpace.IsEnabled = false;
                controlSliderRecordingSuspended.IsEnabled = false;
                controlSliderCamCommunicationError.IsEnabled = false;
                controlSliderServerStartOrStop.IsEnabled = false;
                controlSliderServerCommunicationError.IsEnabled = false;
                controlSliderBackupStartOrStop.IsEnabled = false;
                controlSliderBackupFrameRateChanged.IsEnabled = false;
                controlSliderBackupFailed.IsEnabled = false;

                // Index 0 selects the e-mail address column; SortEmailListView maps it to the
                // address path.
                SortEmailListView(0, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Populate Backup Tab
        /// </summary>
        private void PopulateBackupTab()
        {
            if (m_ssgObj != null)
            {
                // The hidden text box is bound one way to the group's BackupStatus child; each
                // status change in the document fires OnHiddenStatusTextChanged, which turns it
                // into the visible status label.
                Binding bind = new Binding();
                bind.Source = m_ssgObj;
                bind.XPath = "BackupStatus";
                bind.Mode = BindingMode.OneWay;
                controlTextBoxHiddenStatus.SetBinding(TextBox.TextProperty, bind); 

                controlRadioButtonScheduledBackup.IsEnabled = false;

                // Whether BACKUP_SETTINGS/BACKUP_ENABLED exists, not what it holds, decides
                // between scheduled backup and no backup.
                XmlNode backupEnabled = m_ssgObj.SelectSingleNode(
                    Constants.BACKUP_SETTINGS + Constants.SLASH + Constants.BACKUP_ENABLED);
                if (backupEnabled != null)
                {
                    controlRadioButtonScheduledBackup.IsChecked = true;
                    controlGridScheduledBackupSettings.IsEnabled = true;
                    // Called directly to enable the schedule, path and resource controls before
                    // they are filled in below.
                    OnScheduledBackupClick(null, null);
                    XmlElement schedule = (XmlElement)m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH +
                        Constants.BACKUP_SCHEDULE + Constants.SLASH + Constants.WEEKLY_BACKUP);
                    // A WEEKLY_BACKUP element means weekly, and its DAYOFWEEK text selects the day
                    // by name in the day combo box; without it the schedule is daily and the day
                    // box is hidden.
                    if (schedule != null)
                    {
                        controlComboBoxScheduledBackupSettings.Text = Application.Current.FindResource("MsgWeekly") as string;
                        controlComboBoxStartTime.Text = schedule.SelectSingleNode(Constants.DAYOFWEEK).InnerXml;
                    }
                    else
                    {
                        controlComboBoxScheduledBackupSettings.Text = Application.Current.FindResource("MsgDaily") as string;
                        controlComboBoxStartTime.Visibility = Visibility.Hidden;
                    }

                    string startTime = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH +
                        Constants.BACKUP_SCHEDULE + Constants.SLASH + Constants.START_TIME).InnerXml;
                    // The stored start time must have three colon-separated parts; 02:30:00 gives
                    // 02, 30 and 00 for the hour, minute and seconds boxes.
                    string[] time = startTime.Split(":".ToCharArray());
                    controlViewerTimeEditSpinBoxFrequency.controlTextBoxHour.Text = time[0];
                    controlViewerTimeEditSpinBoxFrequency.controlTextBoxMinute.Text = time[1];
                    controlViewerTimeEditSpinBoxFrequency.controlTextBoxSeconds.Text = time[2];

                    controlTextBoxNetworkPathForBackups.Text = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH + Constants.NETWORK_PATH).InnerXml;
                    // m_backupPath mirrors the shown path; SaveBackupSettings writes m_backupPath,
                    // not the text box, into the saved settings.
                    m_backupPath = controlTextBoxNetworkPathForBackups.Text;

                    // The user name and password are kept only in fields for
                    // SetBackupUserNameAndPassword; when a node is missing, its field keeps any
                    // value set earlier.
                    XmlNode userNode = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH + Constants.USERNAME);
                    if (userNode != null)
                    {
                        m_backupUserName = userNode.InnerText;
                    }

                    XmlNode passNode = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH + Constants.PASSWORD);
                    if (passNode != null)
                    {
                        m_backupPassword = passNode.InnerText;
                    }
                    // Each resource limit's presence checks its box and an absent limit disables
                    // its input; OnLimitFrameRateClick and OnMaxBandwidthClick below then
                    // recompute enabling from the check boxes.
                    XmlNode frameRateNode = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS +
                        Constants.SLASH + Constants.BACKUP_ENABLED + Constants.SLASH +
                        Constants.RESOURCE_USAGE + Constants.SLASH + Constants.LIMIT_FRAME_RATE);
                    if (frameRateNode != null)
                    {
                        controlComboBoxFramesPerSecond.Text = frameRateNode.InnerXml;
                        controlCheckBoxLimitFrameRate.IsChecked = true;
                    }
                    else
                    {
                        controlComboBoxFramesPerSecond.IsEnabled = false;
                        controlCheckBoxLimitFrameRate.IsChecked = false;
                    }

                    XmlNode maxBandwidthNode = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS + Constants.SLASH +
                        Constants.BACKUP_ENABLED + Constants.SLASH + Constants.RESOURCE_USAGE + Constants.SLASH +
                        Constants.MAX_BANDWIDTH);
                    if (maxBandwidthNode != null)
                    {
                        controlTextBoxMaxBandwidth.Text = maxBandwidthNode.InnerXml;
                        controlCheckBoxMaxBandwidth.IsChecked = true;
                    }
                    else
                    {
                        controlTextBoxMaxBandwidth.IsEnabled = false;
                        controlCheckBoxMaxBandwidth.IsChecked = false;
                    }
                }
                else
                {
                    // No BACKUP_ENABLED element means backup is off; OnDoNotBackupClick then
                    // disables the backup controls or, if a backup is reported running, asks the
                    // user what to do.
                    controlRadioButtonNoBackup.IsChecked = true;
                    controlGridScheduledBackupSettings.IsEnabled = false;
                    OnDoNotBackupClick(null, null);
                }
            }
            // These run whether or not m_ssgObj was found, deriving each limit input's enabling
            // from its check box and the day box's visibility from the frequency selection.
            OnLimitFrameRateClick(null, null);
            OnMaxBandwidthClick(null, null);
            OnFrequencySelectionChanged(null, null);

            // Without backup permission the tab is hidden rather than disabled, and Hidden still
            // reserves its header space; nothing here makes it visible again, so it stays hidden
            // after switching to a group that has the permission.
            if (!m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.BackupSchedules))
            {
                controlTabItemBackup.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// OnHiddenStatusTextChanged when backup is ongoing in the group
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHiddenStatusTextChanged(object sender, TextChangedEventArgs e)
        {
            // The status text is read three ways: empty means waiting to start unless a finished
            // run was seen; an integer is a progress percentage; any other text is a timestamp,
            // shown as completion time only after 100 percent was seen.
            if (String.IsNullOrEmpty(controlTextBoxHiddenStatus.Text) && !m_isBackupFinished)
            {
                controlLabelScheduledStatus.Content = Application.Current.FindResource(Constants.WAITING_TO_START).ToString();
            }
            else
            {
                int percentage;
                // For example 42 shows the backing-up message with 42 and leaves
                // m_isBackupFinished false; 100 sets it true, so a timestamp that follows is shown
                // as the completion time.
                if (int.TryParse(controlTextBoxHiddenStatus.Text, out percentage))
                {
                    controlLabelScheduledStatus.Content = string.Format(
                                        Application.Current.FindResource(Constants.BACKING_UP).ToString(), percentage);
                    m_isBackupFinished = percentage == BackupCompletePercentage;
                }
                else
                {
                    if (!m_isBackupFinished)
                    {
                        controlLabelScheduledStatus.Content = Application.Current.FindResource(Constants.WAITING_TO_START).ToString();
                    }
                    else
                    {
                        // The timestamp is parsed by ViewerUIUtilities, converted to local time
                        // and shown as long time followed by long date.
                        DateTime lastBackupTime = ViewerUIUtilities.GetCurrentDateTimeFormat(controlTextBoxHiddenStatus.Text).ToLocalTime();
                        controlLabelScheduledStatus.Content = string.Format(
                                    Application.Current.FindResource(Constants.BACKUP_COMPLETED).ToString(),
                                    lastBackupTime.ToLongTimeString() + " " + lastBackupTime.ToLongDateString());
                    }
                }
            }
        }

        /// <summary>
        /// OnContentRendered from Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContentRendered(object sender, EventArgs e)
        {
            EnableDisableAddEmailButton();
        }

        /// <summary>
        /// OnAddEmailNotificationClick for add email notification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddEmailNotificationClick(object sender, RoutedEventArgs e)
        {
            AddEmailNotification addEmail = new AddEmailNotification(m_ssgId);
            bool ok = LaunchConfigChildModalWindow(addEmail);
            if (ok)
            {
                // Only a true result from the child dialog re-applies ascending sort by address;
                // TopMost is cleared either way.
                SortEmailListView(0, ListSortDirection.Ascending);
            }
            TopMost = null;
        }

        /// <summary>
        /// OnEditEmailNotificationClick for editing email notification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditEmailNotificationClick(object sender, RoutedEventArgs e)
        {
            XmlNode email = controlListViewEmailList.SelectedItem as XmlNode;
            if (email != null)
            {
                // The selected row is the EMAIL_NOTIFICATION element itself, handed to the child
                // dialog for editing.
                AddEmailNotification addEmail = new AddEmailNotification(m_ssgId, email);
                LaunchConfigChildModalWindow(addEmail);
                TopMost = null;
            }
        }

        /// <summary>
        /// OnRemoveEmailNotificationClick to handle remove email notification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemoveEmailNotificationClick(object sender, RoutedEventArgs e)
        {
            XmlNode email = controlListViewEmailList.SelectedItem as XmlNode;
            if (email != null)
            {
                // The matching notification is removed from a clone of EVENT_SETTINGS and the
                // whole copy goes to ModifyConfig; the live configuration node is not edited here.
                XmlNode eventNode = m_ssgObj.SelectSingleNode(Constants.EVENT_SETTINGS).Clone();
                XmlNodeList emailNodeList = eventNode.SelectNodes(Constants.EMAIL_NOTIFICATION);
                string sEmail = email.SelectSingleNode(Constants.EMAIL_ADDRESS).InnerText;
                string sPriority = email.SelectSingleNode(Constants.MIN_PRIORITY).InnerText;

                // An entry matches on both address and minimum priority text, and only the first
                // match is removed, so two identical entries need two removals.
                for (int index = 0; index < emailNodeList.Count; index++)
                {
                    String sEmail1 = emailNodeList[index].SelectSingleNode(Constants.EMAIL_ADDRESS).InnerText;
                    String sPriority1 = emailNodeList[index].SelectSingleNode(Constants.MIN_PRIORITY).InnerText;

                    if ((String.Compare(sEmail, sEmail1) == 0) &&
                        (String.Compare(sPriority, sPriority1) == 0))
                    {
                        eventNode.RemoveChild(emailNodeList[index]);
                        break;
                    }
                }

                VCM.VCM_ProtocolError ret = VCM.VCM_ProtocolError.VCM_NO_ERROR;
                m_configMngr.ModifyConfig(m_ssgId, eventNode, out ret);

                // On failure a general event-settings error is shown; since only the clone was
                // edited here, the list keeps showing the entry.
                if (ret != VCM.VCM_ProtocolError.VCM_NO_ERROR)
                {
                    String errMsg = string.Format(
                        Application.Current.FindResource("MsgErrConfigureEventSettings") as string);
                    MessageBox.Show(errMsg, Application.Current.FindResource("MsgProductName") as string,
                              MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This method disables add email button
        /// </summary>
        private void EnableDisableAddEmailButton()
        {
            controlButtonAdd002.IsEnabled = false;
            XmlNode eventSettingsChildConfigNode = m_configMngr.GetSsgConfigNode(m_ssgId);
            XmlNode ssgObj = (XmlNode)eventSettingsChildConfigNode.SelectSingleNode(
            "descendant::" + Constants.SSG_OBJECT + Constants.LEFT_SQUARE_BKT + Constants.ID + "='" + m_ssgId + "'" + Constants.RIGHT_SQUARE_BKT);
            if (ssgObj != null)
            {
                XmlNodeList emailNodeList = ssgObj.SelectNodes(Constants.EVENT_SETTINGS + Constants.SLASH + Constants.EMAIL_NOTIFICATION);
                if (emailNodeList != null)
                {
                    if (emailNodeList.Count < 10)
                    { 
                        controlButtonAdd002.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set recording mode in the storage server to Single
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecordOneCopyClick(object sender, RoutedEventArgs e)
        {
            // Both mode handlers are reached only from PopulateRecordingSettingsTab, as the radio
            // buttons have no Click handler in XAML; each shows its diagram, enables the radio
            // button that matches the configuration and disables the other.
            controlImageSingleRecordingMode.Visibility = Visibility.Visible;
            controlImageMirrorRecordingMode.Visibility = Visibility.Hidden;
            controlRadioButtonSingleRec.IsEnabled = true;
            controlRadioButtonMirrorRec.IsEnabled = false;
        }

        /// <summary>
        /// Set recording to dual copy (mirror) recording on the storage server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecordTwoCopiesClick(object sender, RoutedEventArgs e)
        {
            controlImageSingleRecordingMode.Visibility = Visibility.Hidden;
            controlImageMirrorRecordingMode.Visibility = Visibility.Visible;
            controlRadioButtonMirrorRec.IsEnabled = true;
            controlRadioButtonSingleRec.IsEnabled = false;
        }

        /// <summary>
        /// Set limit file settings either by size in MB or hours
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaxSizeDurationClick(object sender, RoutedEventArgs e)
        {
            // The limit check box is two-state, so IsChecked always has a value here.
            controlTextBoxMaxSizeDuration.IsEnabled = controlCheckBoxMaxSizeDuration.IsChecked.Value;
            controlComboBoxMaxSizeDuration.IsEnabled = controlCheckBoxMaxSizeDuration.IsChecked.Value;
        }

        /// <summary>
        /// change max size or max duration based on selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaxSizeDurationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is MB and 1 is Hours, following the XAML item order; MaxLength is set before
            // the text so the default fits, e.g. Hours gives MaxLength 2 and the text 24.
            if (controlComboBoxMaxSizeDuration.SelectedIndex == 0)
            {
                controlTextBoxMaxSizeDuration.MaxLength = MBMaxLength;
                controlTextBoxMaxSizeDuration.Text = MaxFileSize.ToString();
                controlTextBoxMaxSizeDuration.IsEnabled = false;
            }
            else
            {
                controlTextBoxMaxSizeDuration.MaxLength = HourMaxLength;
                controlTextBoxMaxSizeDuration.Text = MaxFileDuration.ToString();
                controlTextBoxMaxSizeDuration.IsEnabled = false;
            }
        }
        #endregion
        #region Events Tab Functions
        /// <summary>
        /// OnMailServerSettingsClick for mail server settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMailServerSettingsClick(object sender, RoutedEventArgs e)
        {
            MailServerSettings mailServer = new MailServerSettings(m_ssgId);
            LaunchConfigChildModalWindow(mailServer);
            TopMost = null;
        }
        #endregion
        #region Backup Tab Functions

        /// <summary>
        /// BackupTab- Set the network path for backups
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetNetworkPathClick(object sender, RoutedEventArgs e)
        {
            bool isSucess = false;
            while (!isSucess)
            {
                // Each pass opens a fresh AddNetworkDrive dialog prefilled with the last path; a
                // failed SaveBackupSettings shows its own error and the loop reopens the dialog
                // with the entered path, while Cancel restores m_backupPath from the text box and
                // returns.
                AddNetworkDrive networkDialog = new AddNetworkDrive(m_ssgId, m_ssId);
                networkDialog.Owner = this;
                networkDialog.Icon = this.Icon;
                networkDialog.controlTextBoxFolder.Text = m_backupPath;
                bool? result = networkDialog.ShowDialog();
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    m_backupUserName = networkDialog.controlTextBoxUserName.Text;
                    // The password is kept only in the form EncodePassword returns, and
                    // SetBackupUserNameAndPassword writes that form into the settings.
                    m_backupPassword = m_configMngr.EncodePassword(networkDialog.controlPasswordBox.Password);
                    m_backupPath = networkDialog.controlTextBoxFolder.Text;


                }
                else
                {
                    m_backupPath = controlTextBoxNetworkPathForBackups.Text;
                    return;
                }

                // SaveBackupSettings reads m_backupPath, m_backupUserName and m_backupPassword, so
                // they are set before this call; the text box shows the new path only after the
                // save succeeds.
                if (SaveBackupSettings())
                {
                    isSucess = true;
                    controlTextBoxNetworkPathForBackups.Text = networkDialog.controlTextBoxFolder.Text;
                    networkDialog.Close();
                }
            }
        }
        #endregion
        #region plug-in functions

        /// <summary>
        /// Adds a place holder node to the installed plugin list
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        private void AddPlaceholder(int placeHolderId, string filename)
        {
            // Appends a placeholder so the list shows the file being installed, and tracks it in
            // m_placeHolderNodes, which CountInstallingPlugins uses to hold OK back.
            XmlNode ssPluginRoot = m_docSSPlugin.DocumentElement;
            if (ssPluginRoot != null)
            {
                XmlDocument ssPluginPlaceHoderUiInfoDoc = CreatePlaceHolderNode(placeHolderId, filename);
                XmlNode ssPluginPlaceHoderUiInfoNode = m_docSSPlugin.ImportNode(ssPluginPlaceHoderUiInfoDoc.DocumentElement, true);
                ssPluginRoot.AppendChild(ssPluginPlaceHoderUiInfoNode);
                m_placeHolderNodes.Add(ssPluginPlaceHoderUiInfoNode);
            }
        }

        /// <summary>
        /// Creates XmlNode  for PlaceHolder, used while adding or Updating plugin.
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private XmlDocument CreatePlaceHolderNode(int placeHolderId, string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The placeholder is built in its own document, so callers import it into
            // m_docSSPlugin before inserting it.
            xmlDoc.LoadXml("<PlaceHolder/>");

            XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "id", "");
            // id and filename together identify the placeholder in later XPath lookups: for an add
            // the id comes from m_pluginPlaceHolderCount, for an update it is the plugin's unified
            // id; isfailed starts as false.ToString(), the text CountInstallingPlugins compares
            // with.
            xmlNode.InnerText = placeHolderId.ToString();
            xmlDoc.DocumentElement.AppendChild(xmlNode);

            xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "filename", "");
            xmlNode.InnerText = filename;
            xmlDoc.DocumentElement.AppendChild(xmlNode);

            xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "isfailed", "");
            xmlNode.InnerText = false.ToString();
            xmlDoc.DocumentElement.AppendChild(xmlNode);

            xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "error", "");
            xmlNode.InnerText = string.Empty;
            xmlDoc.DocumentElement.AppendChild(xmlNode);

            return xmlDoc;
        }

        /// <summary>
        /// Updates XmlNode  for PlaceHolder, used while Roling back in case of failure .
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <param name="errorMessage"></param>
        private void UpdatePlaceHolderFailed(int placeHolderId, string filename, string errorMessage)
        {
            // Runs on the UI thread through the Dispatcher. It finds the placeholder by id and
            // quoted file name, marks it failed, appends the error to the install-failed text and
            // shows an error box; the node stays in the list and in m_placeHolderNodes but no
            // longer counts as installing.
            XmlNode ssPluginRoot = m_docSSPlugin.DocumentElement;
            XmlNode ssPluginPlaceHolderUiInfoNode = ssPluginRoot.SelectSingleNode("PlaceHolder[id=" + placeHolderId.ToString()
                                     + " and filename=\"" + filename + "\"]");
            if (ssPluginPlaceHolderUiInfoNode != null)
            {
                XmlNode isFailedNode = ssPluginPlaceHolderUiInfoNode.SelectSingleNode("isfailed");
                isFailedNode.InnerText = "true";

                XmlNode errorNode = ssPluginPlaceHolderUiInfoNode.SelectSingleNode("error");
                errorNode.InnerText = Application.Current.FindResource("MsgPluginInstallFailed").ToString() + " " + errorMessage;
                MessageBox.Show(Application.Current.FindResource("stringErrorMsgInstallFailed") as string,
                                Application.Current.FindResource("MsgProductName") as string,
                                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

                EnableDisableRemoveAndUpdateButtons();
            }



        }

        /// <summary>
        /// Enable or Disable Remove and Update buttons
        /// </summary>
        private void EnableDisableRemoveAndUpdateButtons()
        {
            // Same decision as OnSelected, applied to the current selection after the document
            // changes: a plugin IsPluginSelected reports for this group enables Update, and Remove
            // unless built in; otherwise both need remove permission. A placeholder has no
            // UnifiedId, so selecting one leaves both disabled.
            controlButtonRemove001.IsEnabled = false;
            controlButtonUpdate.IsEnabled = false;
            XmlNode selectedItem = controlMarginListBoxInstalledPlugins.SelectedItem as XmlNode;
            if (selectedItem != null)
            {
                XmlNode manifestUnifiedIdNode = selectedItem.SelectSingleNode("descendant::UnifiedId");
                if (manifestUnifiedIdNode != null)
                {
                    int tmpPluginId = INVALID_UNIFIED_ID;
                    if (int.TryParse(manifestUnifiedIdNode.InnerText, out tmpPluginId))
                    {
                        XmlNode ssUiPluginInfoNode = null;
                        VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
                        if (pMngr.IsPluginSelected(m_ssgId, tmpPluginId, out ssUiPluginInfoNode))
                        {
                            controlButtonUpdate.IsEnabled = true;
                            if (!pMngr.IsPluginBuiltin(ssUiPluginInfoNode))
                            {
                                controlButtonRemove001.IsEnabled = true;
                            }
                        }
                        else
                        {
                            VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                            Collection<string> connectedSsgIds = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                            // This permission is checked across all connected group ids, not only
                            // m_ssgId.
                            if (configMngr.HasPermission(connectedSsgIds, VCM.VCM_PermissionType.AddRemovePlugins))
                            {
                                controlButtonRemove001.IsEnabled = true;
                                controlButtonUpdate.IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method rollback the place holder image and 
        /// replaces with the image fetch from the server
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <param name="pluginNode"></param>
        /// <param name="errorMessage"></param>
        private void RollbackPlaceHolderThreadProc(int placeHolderId, string filename, 
                                                        XmlNode pluginNode, string errorMessage)
        {
            XmlNode ssPluginRoot = m_docSSPlugin.DocumentElement;
            if (ssPluginRoot != null)
            {
                // Runs on the UI thread, queued by RollbackPlaceHolder, and puts the plugin node
                // fetched for the plugin back where the placeholder stood.
                XmlNode ssPluginPlaceHolderUiInfoNode =
                    ssPluginRoot.SelectSingleNode("PlaceHolder[id=" + placeHolderId.ToString() 
                                         + " and filename=\"" + filename + "\"]");
                // The node is imported into m_docSSPlugin so it can be inserted there;
                // ReplaceChild keeps the restored plugin at the placeholder's position, and the
                // placeholder leaves the tracked set.
                if (ssPluginPlaceHolderUiInfoNode != null)
                {
                    XmlNode ssPluginUiInfoNode = m_docSSPlugin.ImportNode(pluginNode, true); 
                    ssPluginRoot.ReplaceChild(ssPluginUiInfoNode, ssPluginPlaceHolderUiInfoNode);
                    m_placeHolderNodes.Remove(ssPluginPlaceHolderUiInfoNode);
                }
            }

            controlButtonRemove001.IsEnabled = false;
            controlButtonUpdate.IsEnabled = false;
            MessageBox.Show(errorMessage, Application.Current.FindResource("MsgProductName") as string,
                                       MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        /// <summary>
        /// This method replaces the plugin node with a place holder 
        /// while the plugin is being updated.
        /// </summary>
        /// <param name="unifieId"></param>
        /// <param name="filename"></param>
        private bool UpdatePlaceHolder(int unifieId, string filename)
        {
            bool result = false;
            XmlNode ssPluginRoot = m_docSSPlugin.DocumentElement;
            if (ssPluginRoot != null)
            {
                // Swaps the manifest with this UnifiedId for a placeholder keyed by the same id,
                // so the update's later success or rollback finds it by id and file name; when no
                // manifest has the id, nothing changes and false is returned.
                XmlNode pluginNodeTobeReplaced =
                       m_docSSPlugin.DocumentElement.SelectSingleNode("descendant::manifest[UnifiedId=\"" + unifieId + "\"]");
                if (pluginNodeTobeReplaced != null)
                {
                    XmlDocument ssPluginPlaceHoderUiInfoDoc = CreatePlaceHolderNode(unifieId, filename);
                    XmlNode ssPluginPlaceHoderUiInfoNode = m_docSSPlugin.ImportNode(ssPluginPlaceHoderUiInfoDoc.DocumentElement, true);
                    ssPluginRoot.ReplaceChild(ssPluginPlaceHoderUiInfoNode, pluginNodeTobeReplaced);
                    m_placeHolderNodes.Add(ssPluginPlaceHoderUiInfoNode);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Activates the newly added plugin. Performs rollback on failure.
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="unifiedId"></param>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="pluginNode"></param>
        private void ActivatePlugin(string ssgId, int unifiedId, string filename, int placeHolderId, XmlNode pluginNode)
        {
            bool ret = false;
            string msg = string.Empty;
            Dictionary<VPM.SupportedUiPluginTypes, int> pluginViewsSubIdDict;

            // Runs on the UI thread after AddPluginToSSThreadProc installed the plugin, activating
            // one add-in per view type the plugin reports. ret holds the last activation's result
            // and stays false when there are no views or an exception is caught; both caught cases
            // set the message for rollback.
            try
            {
                pluginViewsSubIdDict = VPM.VPM_PluginMngr.GetInstance().GetPluginViewsSubIds(ssgId, unifiedId);
                foreach (KeyValuePair<VPM.SupportedUiPluginTypes, int> entry in pluginViewsSubIdDict)
                {
                    ret = VPM.VPM_PluginMngr.GetInstance().ActivateSsUiAddin(ssgId, unifiedId, entry.Key);
                }
            }
            catch (VPM.VPM_PluginMissingDependenciesException)
            {
                msg = GetPluginInstallErrorMessage(VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING);
            }
            catch (VPM.VPM_PluginInternalErrorException)
            {
                msg = GetPluginInstallErrorMessage(VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INTERNAL_ERROR);
            }

            // Success swaps the placeholder for the plugin's manifest; failure starts
            // PerformRollbackInstallation on a new thread, which calls the manager's
            // PerformRollback off the UI thread and then posts UpdatePlaceHolderFailed back
            // through the Dispatcher.
            if (ret)
            {
                PluginInstallSuccess(filename, placeHolderId, pluginNode);
            }
            else
            {
                //Perform Rollback.
                Thread performRollback = new Thread(new ParameterizedThreadStart(PerformRollbackInstallation));
                PluginInstallInfo pInstallInfo = new PluginInstallInfo();
                pInstallInfo.SSGId = ssgId;
                pInstallInfo.UnifiedId = unifiedId;
                pInstallInfo.Filename = filename;
                pInstallInfo.PlaceHolderId = placeHolderId;
                // msg stays empty when activation merely returned false without an exception, so
                // the failed placeholder then carries only the general install-failed text.
                pInstallInfo.Message = msg;
                performRollback.Start(pInstallInfo);

            }
        }

        /// <summary>
        /// Activates New Plugin , Again calls resatorePluginThreadProc in-case of failure .
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="unifiedId"></param>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="ssUiPluginInfoNode"></param>
        /// <param name="restore"></param>
        private void ActivateNewPlugin(string ssgId, int unifiedId, string filename, int placeHolderId, 
                                             XmlNode ssUiPluginInfoNode, VPM.VPM_PluginBackupRestore restore)
        {
            bool ret = true;
            VPM.VPM_PluginLoadErr errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
            VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
            Dictionary<VPM.SupportedUiPluginTypes, int> pluginViewsSubIdDict
                                            = pMngr.GetPluginViewsSubIds(ssgId, unifiedId);

            try
            {
                // Runs on the UI thread after an update installed new files. Results are combined
                // with &=, so one failed view fails the whole update, and since ret starts true a
                // plugin that reports no views counts as activated.
                foreach (KeyValuePair<VPM.SupportedUiPluginTypes, int> entry in pluginViewsSubIdDict)
                {
                    ret &= VPM.VPM_PluginMngr.GetInstance().ActivateSsUiAddin(ssgId, unifiedId, entry.Key);
                }
            }
            catch (VPM.VPM_PluginMissingDependenciesException)
            {
                errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING;
            }
            catch (VPM.VPM_PluginInternalErrorException)
            {
                // An internal error during an update is recorded as an invalid plugin, so
                // GetPluginUpdateErrorMessage shows the invalid-plugin text.
                errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN;
            }

            // On success the old plugin's backup is deleted first, then the new plugin info is
            // written and the group's plugin list saved, and only then is the placeholder
            // replaced; on failure RestorePreviousPlugin brings the backup back on a worker
            // thread.
            if (ret && errorCode == VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE)
            {
                //Delete Backup
                restore.PluginBackupCleanup();

                //Add Plugin node to DOM
                pMngr.ModifySsUiPluginInfoNodeToDOM(ssgId, ssUiPluginInfoNode, unifiedId);
                pMngr.SaveSsgPluginList(ssgId);
                XmlNode pluginNode = null;
                VPM.VPM_PluginMngr.GetInstance().GetPluginInfoFromNode(ssUiPluginInfoNode, out pluginNode);
                PluginInstallSuccess(filename, placeHolderId, pluginNode);
            }
            else
            {
                //Restore  Previous Plugin.
                RestorePreviousPlugin(ssgId, unifiedId, filename, placeHolderId, ssUiPluginInfoNode, errorCode, restore);
            }
        }

        /// <summary>
        /// Restore previous plugin on failure of Activating New Plugin.
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="unifiedId"></param>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="ssUiPluginInfoNode"></param>
        /// <param name="err"></param>
        /// <param name="restore"></param>
        private void RestorePreviousPlugin(string ssgId, int unifiedId, string filename, int placeHolderId, XmlNode ssUiPluginInfoNode, VPM.VPM_PluginLoadErr err, VPM.VPM_PluginBackupRestore restore)
        {
            // Called from the UI thread by ActivateNewPlugin and from the update worker thread; it
            // only queries the plugin manager and starts a thread, touching no controls. The view
            // ids are read before the restore so the same views can be reactivated afterwards, and
            // the ssUiPluginInfoNode argument is replaced by the node the manager now holds.
            VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
            Dictionary<VPM.SupportedUiPluginTypes, int> pluginViewsSubIds = pluginMngr.GetPluginViewsSubIds(ssgId, unifiedId);

            Thread performRestoration = new Thread(new ParameterizedThreadStart(RestorePluginThreadProc));
            pluginMngr.GetSsUiPluginInfoNode(ssgId, unifiedId, out ssUiPluginInfoNode);
            // The array holds the install info first and the backup object second, matching the
            // casts in RestorePluginThreadProc.
            object[] args = new object[2];
            PluginInstallInfo pInstallInfo = new PluginInstallInfo();
            pInstallInfo.SSGId = ssgId;
            pInstallInfo.UnifiedId = unifiedId;
            pInstallInfo.Filename = filename;
            pInstallInfo.PlaceHolderId = placeHolderId;
            pInstallInfo.Message = GetPluginUpdateErrorMessage(err);
            pInstallInfo.PluginInfoNode = ssUiPluginInfoNode;
            pInstallInfo.SetPluginViewList(pluginViewsSubIds);
            args[0] = pInstallInfo;
            args[1] = restore;
            performRestoration.Start(args);
        }

        /// <summary>
        /// Restores Previous Plugin.
        /// This function calls on failure of Plugin Update and Activation of New Plugin.  
        /// </summary>
        /// <param name="args"></param>
        private void RestorePluginThreadProc(object args)
        {
            // Runs on a worker thread: takes the plugin's display node from the saved info,
            // restores the backed-up files and deletes the backup, then queues reactivation and
            // the placeholder rollback on the Dispatcher at Background priority, reactivation
            // first.
            object[] threadArgs = args as object[];
            PluginInstallInfo pi = (PluginInstallInfo)threadArgs[0];
            VPM.VPM_PluginBackupRestore restore = (VPM.VPM_PluginBackupRestore)threadArgs[1];
            VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
            XmlNode pluginNode = null;
            pMngr.GetPluginInfoFromNode(pi.PluginInfoNode, out pluginNode);
            restore.PluginRestore();
            restore.PluginBackupCleanup();
            //Activate Restored plugin.

            ActivateRestoredPluginDelegate d = new ActivateRestoredPluginDelegate(ActivatePlugin);
            Dispatcher.BeginInvoke(d, DispatcherPriority.Background, new object[] { pi });

            RollbackPlaceHolder(pi.PlaceHolderId, pi.Filename, pluginNode, pi.Message);

        }

        /// <summary>
        /// Activates Plugin, This function activates Restored Plugin. 
        /// </summary>
        /// <param name="pInstallInfo"></param>
        private void ActivatePlugin(PluginInstallInfo pInstallInfo)
        {
            string ssgId = pInstallInfo.SSGId;
            int unifiedId = pInstallInfo.UnifiedId;
            // Reactivates each view recorded before the restore, on the UI thread; the activation
            // results are ignored.
            foreach (KeyValuePair<VPM.SupportedUiPluginTypes, int> entry in pInstallInfo.PluginViewList) 
            {
                //Activates the Plugin.
                VPM.VPM_PluginMngr.GetInstance().ActivateSsUiAddin(ssgId, unifiedId, entry.Key);
            }
        }

        /// <summary>
        /// Replaces the Place holder node , and selects the newly installed plugin if its in enabled state.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="pluginNode"></param>
        private void PluginInstallSuccess(string filename, int placeHolderId, XmlNode pluginNode)
        {
           
            XmlNode ssPluginRoot = m_docSSPlugin.DocumentElement;
            if (ssPluginRoot != null)
            {
                // The manifest is inserted right after the placeholder before the placeholder is
                // removed, so the plugin takes its position in the list; when the placeholder is
                // not found, for example after switching groups rebuilt m_docSSPlugin, the list is
                // left unchanged.
                XmlNode ssPluginPlaceHoderUiInfoNode = ssPluginRoot.SelectSingleNode("PlaceHolder[id=" + placeHolderId.ToString()
                                     + " and filename=\"" + filename + "\"]");
                if (ssPluginPlaceHoderUiInfoNode != null)
                {
                    XmlNode ssPluginUiInfoNode = m_docSSPlugin.ImportNode(pluginNode, true);
                    ssPluginRoot.InsertAfter(ssPluginUiInfoNode, ssPluginPlaceHoderUiInfoNode);
                    ssPluginRoot.RemoveChild(ssPluginPlaceHoderUiInfoNode);
                    m_placeHolderNodes.Remove(ssPluginPlaceHoderUiInfoNode);
                    EnableDisableRemoveAndUpdateButtons();
                }
            }
        }


        /// <summary>
        /// Delegate calls from UpdateSSPluginThreadProc.
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <param name="pluginNode"></param>
        /// <param name="errorMessage"></param>
        private delegate void RollbackPlaceHolderDelegate(int placeHolderId, string filename, XmlNode pluginNode, string errorMessage);
        
        /// <summary>
        /// Delegate calls from AddPluginToSSThreadProc and PerformRollbackInstallation.
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <param name="errorMessage"></param>
        private delegate void PlaceHolderUpdateDelegate(int placeHolderId, string filename, string errorMessage);
        
        /// <summary>
        /// Delegate calls from ActivatePlugin and ResotrePluginThreadProc 
        /// </summary>
        /// <param name="pInstallInfo"></param>
        private delegate void ActivateRestoredPluginDelegate(PluginInstallInfo pInstallInfo);
        
        /// <summary>
        /// Delegate calls from UpdateSSPluginThreadProc to Activate Plugin after Update.
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="pluginId"></param>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="pluginNode"></param>
        /// <param name="restore"></param>
        private delegate void ActivateNewPluginDelegate(string ssgId, int pluginId, string filename, int placeHolderId, XmlNode pluginNode, VPM.VPM_PluginBackupRestore restore);
        
        /// <summary>
        /// Delegate calls from AddPluginToSSThreadProc to Activate Plugin.
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="pluginId"></param>
        /// <param name="filename"></param>
        /// <param name="placeHolderId"></param>
        /// <param name="pluginNode"></param>
        private delegate void ActivatePluginDelegate(string ssgId, int pluginId, string filename, int placeHolderId, XmlNode pluginNode);


        /// <summary>
        /// Thread function for UpdateSSPlugin.
        /// It creates new dispatcher for activating the the plugin in main UI thread. 
        /// If the plugin update is not successful, thread performs restoration and 
        /// calls (ActivatePlugin , passes restored values) to activate the previous plugin.  
        /// </summary>
        /// <param name="args">object [], containing the values pluginPath, unifiedId and ssgId </param>
        private void UpdateSSPluginThreadProc(object args)
        {
            bool ret = false;
            object[] tempArgs = args as object[];
            string pluginPath = (string)tempArgs[0];
            int unifiedId = (int)tempArgs[1];
            string ssgId = (string)tempArgs[2];

            VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
            if (pMngr != null)
            {
                // args is the array from OnUpdatePluginClick: the chosen manifest path, the
                // plugin's unified id, which also serves as the placeholder id set by
                // UpdatePlaceHolder, and the group id. The update call below reports through refs
                // the error code, whether a new plugin was added and the plugin's previous info
                // node.
                VPM.VPM_PluginLoadErr errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                XmlNode preSsUiPluginInfoNode = null;
                XmlNode retXmlNode = null;
                bool isAddNew = false;
                //Update the plugin
                ret = pMngr.UpdatePluginInSS(pluginPath, ssgId, unifiedId, ref errorCode, ref isAddNew, ref preSsUiPluginInfoNode);
                // The backup object is built after the update call from the previous info node and
                // the current view ids; every outcome below either restores from it or cleans it
                // up.
                Dictionary<VPM.SupportedUiPluginTypes, int> pluginViewsSubIds = pMngr.GetPluginViewsSubIds(ssgId, unifiedId);
                
                // backup plugin 
                VPM.VPM_PluginBackupRestore restore = new VPM.VPM_PluginBackupRestore(ssgId, unifiedId, preSsUiPluginInfoNode, pluginViewsSubIds);

                if (ret)
                {
                    //Activate the new plugin
                    ActivateNewPluginDelegate d = new ActivateNewPluginDelegate(ActivateNewPlugin);
                    // The unified id is passed twice, as plugin id and placeholder id, and the
                    // manifest path is the file name that identifies the placeholder.
                    Dispatcher.BeginInvoke(d, DispatcherPriority.Background, new object[] { ssgId, unifiedId, pluginPath, unifiedId, preSsUiPluginInfoNode, restore });
                }
                else
                {
                    //Restore Previous Plugin
                    if (isAddNew == true)
                    {
                        // When isAddNew is set the failed update is undone by restoring the backup
                        // and reactivating it; otherwise the placeholder is just swapped back for
                        // the previous plugin's node and the backup is discarded.
                        RestorePreviousPlugin(ssgId, unifiedId, pluginPath, unifiedId, preSsUiPluginInfoNode, errorCode, restore);
                    }
                    else
                    {
                        //Rollback
                        pMngr.GetPluginInfoFromNode(preSsUiPluginInfoNode, out retXmlNode);
                        RollbackPlaceHolder(unifiedId, pluginPath, retXmlNode, GetPluginUpdateErrorMessage(errorCode));
                        restore.PluginBackupCleanup();
                    }
                }
            }
        }

        /// <summary>
        /// Rollback Place Holder.
        /// This funtion gets called when Plugin Update fails.
        /// </summary>
        /// <param name="placeHolderId"></param>
        /// <param name="filename"></param>
        /// <param name="pluginNode"></param>
        /// <param name="errorMessage"></param>
        private void RollbackPlaceHolder(int placeHolderId, string filename, XmlNode pluginNode, string errorMessage)
        {
            // Safe to call from any thread: it only queues RollbackPlaceHolderThreadProc on the
            // window's Dispatcher, which owns m_docSSPlugin and the controls.
            RollbackPlaceHolderDelegate d =
                   new RollbackPlaceHolderDelegate(RollbackPlaceHolderThreadProc);
            Dispatcher.BeginInvoke(d, DispatcherPriority.Background,
                            new object[] { placeHolderId, filename, pluginNode, errorMessage });
        }

        /// <summary>
        /// Thread function for AddPluginToSS
        /// It creates new dispatcher for activating the the plugin in main UI thread. 
        /// If the plugin Addition is not successful, thread performs FC removal to delete files from PluginRepo.  
        /// </summary>
        /// <param name="args"></param>
        private void AddPluginToSSThreadProc(object args)
        {
            // args holds the manifest path, placeholder id and group id from OnAddPluginClick.
            // Installation runs on this worker thread; only its results are posted to the UI
            // thread.
            bool ret = false;
            object[] tempArgs = args as object[];
            string pluginPath = (string)tempArgs[0];
            int placeHolderId = (int)tempArgs[1];
            string ssgId = (string)tempArgs[2];

            VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
            if (pMngr != null)
            {
                int unifiedId = INVALID_UNIFIED_ID;
                VPM.VPM_PluginLoadErr errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                ret = pMngr.AddPluginToSS(pluginPath, ssgId, out unifiedId, out errorCode);

                // A true result with the invalid unified id is handled like a failure:
                // PerformRollback is called with that id and the placeholder is marked failed.
                if (ret && unifiedId != INVALID_UNIFIED_ID)
                {
                    XmlNode ssUiPluginInfoNode = null;
                    ret = pMngr.GetSsUiPluginInfoNode(ssgId, unifiedId, out ssUiPluginInfoNode);
                    XmlNode pluginNode = null;
                    pMngr.GetPluginInfoFromNode(ssUiPluginInfoNode, out pluginNode);
                    if (ret)
                    {
                        ActivatePluginDelegate d = new ActivatePluginDelegate(ActivatePlugin);
                        Dispatcher.BeginInvoke(d, DispatcherPriority.Background, new object[] { ssgId, unifiedId, pluginPath, placeHolderId, pluginNode });
                    }
                    else
                    {
                        PlaceHolderUpdateDelegate fd = new PlaceHolderUpdateDelegate(UpdatePlaceHolderFailed);
                        pMngr.PerformRollback(ssgId, unifiedId);
                        Dispatcher.BeginInvoke(fd, DispatcherPriority.Background, new object[] { placeHolderId, pluginPath, GetPluginInstallErrorMessage(errorCode) });
                    }
                }
                else
                {
                    // PerformRollback runs here on the worker thread before the UI update is
                    // queued, so the failed placeholder appears only after it has returned.
                    PlaceHolderUpdateDelegate d = new PlaceHolderUpdateDelegate(UpdatePlaceHolderFailed);
                    pMngr.PerformRollback(ssgId, unifiedId);
                    Dispatcher.BeginInvoke(d, DispatcherPriority.Background, new object[] { placeHolderId, pluginPath, GetPluginInstallErrorMessage(errorCode) });
                }
            }

        }

        /// <summary>
        /// This method performs  FC removal if the newly added plugins activation fails.
        /// </summary>
        /// <param name="args"></param>
        private void PerformRollbackInstallation(object args)
        {
            PluginInstallInfo info = (PluginInstallInfo)args;
            VPM.VPM_PluginMngr.GetInstance().PerformRollback(info.SSGId, info.UnifiedId);

            // Worker-thread counterpart of the failure branch in AddPluginToSSThreadProc, started
            // by ActivatePlugin with a PluginInstallInfo; the cast expects exactly that type.
            PlaceHolderUpdateDelegate d =
                   new PlaceHolderUpdateDelegate(UpdatePlaceHolderFailed);
            Dispatcher.BeginInvoke(d, DispatcherPriority.Background,
                            new object[] { info.PlaceHolderId, info.Filename, info.Message });

        }

        /// <summary>
        /// Gets Plugin Install Error Message
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        private string GetPluginInstallErrorMessage(VPM.VPM_PluginLoadErr err)
        {
            string message = string.Empty;
            // A missing manifest and a bad plugin path share one message, and any code not listed,
            // including none, gives the unknown-error text.
            switch (err)
            {
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING:
                    message = Application.Current.FindResource("MsgPluginDependenciesMissing").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INTERNAL_ERROR:
                    message = Application.Current.FindResource("MsgPluginInternalError").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.ErrPluginAlreadyLoaded:
                    message = Application.Current.FindResource("MsgPluginAlreadyloaded").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_MANIFEST_NOTFOUND:
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_PATH:
                    message = Application.Current.FindResource("MsgPluginManifestDoNotMatch").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_CONFIG_ERR_NO_PERMISSION:
                    message = Application.Current.FindResource("stringErrorMsgPluginNoPermissionToAddPlugin") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN:
                    message = Application.Current.FindResource("MsgPluginInvalidPlugin").ToString();
                    break;
                default:
                    message = Application.Current.FindResource("MsgPluginUnknownError").ToString();
                    break;
            }
            return message;
        }
        
        /// <summary>
        /// Gets Plugin Remove Error Message.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        private string GetPluginRemoveErrorMessage(VPM.VPM_PluginLoadErr err)
        {
            string message = string.Empty;
            // Only the in-use and no-remove-permission codes have messages; any other code returns
            // an empty string.
            switch (err)
            {
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INUSE:
                    message = Application.Current.FindResource("stringErrorMsgPluginInUse") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_CONFIG_ERR_NO_REMOVE_PERMISSION:
                    message = Application.Current.FindResource("stringErrorMsgPluginNoPermissionToRemovePlugin") as string;
                    break;
            }
            return message;
        }

        /// <summary>
        /// Gets Plugin Update Error Message.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        private string GetPluginUpdateErrorMessage(VPM.VPM_PluginLoadErr err)
        {
            string message = string.Empty;
            // Uses update-specific wording for a missing manifest and a same-version file, unlike
            // the install mapping; codes not listed return an empty string.
            switch (err)
            {
                case VPM.VPM_PluginLoadErr.ErrPluginManifestDoNotMatch:
                    message = Application.Current.FindResource("stringErrorMsgPluginMismatchedAssemblyInformation") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_MANIFEST_NOTFOUND:
                    message = Application.Current.FindResource("stringErrorMsgPluginUpdateManifestNotFound") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING:
                    message = Application.Current.FindResource("MsgPluginDependenciesMissing").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_SAME_VERSION:
                    message = Application.Current.FindResource("stringErrorMsgPluginUpdateSameVersion") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN:
                    message = Application.Current.FindResource("MsgPluginInvalidPlugin").ToString();
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INUSE:
                    message = Application.Current.FindResource("stringErrorMsgPluginInUse") as string;
                    break;
                case VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_PATH:
                    message = Application.Current.FindResource("MsgPluginManifestDoNotMatch").ToString();
                    break;
                
            }
            return message;
        }

        /// <summary>
        /// OnAddPluginClick for adding plugin
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddPluginClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = Environment.CurrentDirectory;
            // Only .xml manifest files are offered; RestoreDirectory puts the process's current
            // directory back after the dialog closes.
            dlg.Filter = "xml files (*.xml)|*.xml";
            dlg.RestoreDirectory = true;

            bool? result = dlg.ShowDialog();
            if (result.GetValueOrDefault() && result.HasValue)
            {
                // Post-increment hands out 0, 1, 2 and so on for successive adds in this window
                // and is never reset, so two adds of the same file still get different
                // placeholders.
                int placeholderId = m_pluginPlaceHolderCount++;
                AddPlaceholder(placeholderId, dlg.FileName);
                // The placeholder was added on the UI thread before this thread starts, so it
                // already exists when the worker posts its results back.
                Thread aPluginThread = new Thread(new ParameterizedThreadStart(AddPluginToSSThreadProc));
                object[] args = new object[3];
                args[0] = dlg.FileName;
                args[1] = placeholderId;
                args[2] = m_ssgId;
                aPluginThread.Start(args);
            }
        }

        private void OnUpdatePluginClick(object sender, RoutedEventArgs e)
        {
            // Only a selected manifest with a parsable UnifiedId can be updated; its placeholder
            // replaces it before the worker starts.
            if (controlMarginListBoxInstalledPlugins.SelectedItem != null)
            {
                XmlNode pluginForUpdate = controlMarginListBoxInstalledPlugins.SelectedItem as XmlNode;

                if (pluginForUpdate != null)
                {
                    XmlNode manifestUnifiedIdNode = pluginForUpdate.SelectSingleNode("descendant::UnifiedId");
                    if (manifestUnifiedIdNode != null)
                    {
                        int unifiedId = INVALID_UNIFIED_ID;
                        if (int.TryParse(manifestUnifiedIdNode.InnerText, out unifiedId))
                        {
                            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                            dlg.InitialDirectory = Environment.CurrentDirectory;
                            dlg.Filter = "xml files (*.xml)|*.xml";
                            dlg.RestoreDirectory = true;
                            bool? result = dlg.ShowDialog();
                                if (result.GetValueOrDefault() && result.HasValue)
                            {
                                // The placeholder is keyed by the unified id and the chosen file
                                // name, the same pair UpdateSSPluginThreadProc passes on to
                                // success or rollback.
                                UpdatePlaceHolder(unifiedId, dlg.FileName);
                                Thread updateThread = new Thread(new ParameterizedThreadStart(UpdateSSPluginThreadProc));
                                object[] args = new object[3];
                                args[0] = dlg.FileName;
                                args[1] = unifiedId;
                                args[2] = m_ssgId;
                                updateThread.Start(args);
                            }
                        }
                    }
                }
            }
        }

        private void OnRemovePluginClick(object sender, RoutedEventArgs e)
        {
            if (controlMarginListBoxInstalledPlugins.SelectedItem != null)
            {
                XmlNode selectedPlugin = controlMarginListBoxInstalledPlugins.SelectedItem as XmlNode;
                if (selectedPlugin != null)
                {
                    XmlNode manifestUnifiedIdNode = selectedPlugin.SelectSingleNode("descendant::UnifiedId");
                    if (manifestUnifiedIdNode != null)
                    {
                        int unifiedId = INVALID_UNIFIED_ID;
                        if (int.TryParse(manifestUnifiedIdNode.InnerText, out unifiedId))
                        {
                            VPM.VPM_PluginLoadErr errorCode = VPM.VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                            VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
                            bool ret = false;
                            // Removal runs synchronously on the UI thread; an
                            // UnauthorizedAccessException from the manager becomes a permission
                            // warning and nothing else changes.
                            try
                            {
                                ret = pMngr.RemovePlugin(m_ssgId, unifiedId, out errorCode);
                            }
                            catch (UnauthorizedAccessException)
                            {
                                string message = Application.Current.FindResource("stringErrorMsgPluginNoPermissionToRemovePlugin") as string;
                                MessageBox.Show(message, Application.Current.FindResource("MsgProductName") as string,
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;	
                            }
                            if (ret)
                            {
                                // On success the manifest is removed from the bound document,
                                // which drops it from the list.
                                XmlNode pluginToRemove = m_docSSPlugin.DocumentElement;
                                string path = "descendant::manifest[UnifiedId=\"" + unifiedId + "\"]";
                                XmlNode pluginMenifest = pluginToRemove.SelectSingleNode(path);
                                if (pluginMenifest != null)
                                {
                                    XmlNode parent = pluginMenifest.ParentNode;
                                    if (parent != null)
                                    {
                                        parent.RemoveChild(pluginMenifest);
                                    }
                                }
                                // Removing the selected node clears the selection to -1, the case
                                // in which both buttons are disabled; if an item is still selected
                                // they keep their state.
                                if (controlMarginListBoxInstalledPlugins.SelectedIndex == -1)
                                {
                                    controlButtonRemove001.IsEnabled = false;
                                    controlButtonUpdate.IsEnabled = false;
                                }
                            }
                            else
                            {
                                string message = GetPluginRemoveErrorMessage(errorCode);
                                MessageBox.Show(message, Application.Current.FindResource("MsgProductName") as string,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region do not backup
        /// <summary>
        /// OnDoNotBackupClick for No Backup radio button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDoNotBackupClick(object sender, RoutedEventArgs e)
        {
            // While a backup runs the user chooses: Yes stops it and saves no-backup at once; No
            // keeps Scheduled checked and sets m_isWaitingtoFinish so backup is disabled when the
            // run ends or at the next save; Cancel just restores the Scheduled choice.
            if (m_isBackupOngoing)
            {
                string title = Application.Current.FindResource("MsgProductName").ToString();
                string backupInProgressMsg = string.Format(Application.Current.FindResource("MsgBackupInProgressWarning") as string);

                MessageBoxResult backupDialogResult = MessageBox.Show(backupInProgressMsg,
                                title, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                if (backupDialogResult == MessageBoxResult.Cancel)
                {
                    controlRadioButtonNoBackup.IsChecked = false;
                    controlRadioButtonScheduledBackup.IsChecked = true;
                }
                else if (backupDialogResult == MessageBoxResult.Yes)
                {
                    // If StopBackup fails an error is shown, and the no-backup button stays
                    // checked as clicked but nothing is saved.
                    if (m_configMngr.StopBackup(m_ssgId))
                    {
                        m_isBackupOngoing = false;
                        LoadNoBackupSettings();
                        SaveBackupSettings();
                    }
                    else
                    {
                        backupInProgressMsg = string.Format(Application.Current.FindResource("MsgNoActiveBackupToCancelError") as string);
                        backupDialogResult = MessageBox.Show(backupInProgressMsg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (backupDialogResult == MessageBoxResult.No)
                {
                    controlRadioButtonNoBackup.IsChecked = false;
                    controlRadioButtonScheduledBackup.IsChecked = true;
                    m_isWaitingtoFinish = true;
                }
            }
            else
            {
                // With no backup running, choosing no backup only updates the controls; no
                // configuration call is made here.
                LoadNoBackupSettings();
            }
        }

        /// <summary>
        /// Set No Backup settings.
        /// This has been factored out for reuse. No external use.
        /// </summary>
        private void LoadNoBackupSettings()
        {
            controlGridScheduledBackupSettings.IsEnabled = false;
            controlTextBoxNetworkPathForBackups.IsEnabled = false;
            controlButtonSetNetworkPath.IsEnabled = false;
            controlCheckBoxLimitFrameRate.IsEnabled = false;
            controlCheckBoxMaxBandwidth.IsEnabled = false;
            controlComboBoxFramesPerSecond.IsEnabled = false;
            controlTextBoxMaxBandwidth.IsEnabled = false;
            // OnEditNumericTextChange disables OK while any of the three numeric boxes is empty,
            // this one included even when disabled, so an empty bandwidth is filled in and OK
            // enabled again.
            if (String.IsNullOrEmpty(controlTextBoxMaxBandwidth.Text))
            {
                controlTextBoxMaxBandwidth.Text = "20";
                controlButtonOk.IsEnabled = true;
            }
            controlLabelDoNotBackupStatus.Visibility = Visibility.Visible;
            controlLabelScheduledStatus.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// OnBackupStatusReceived
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="status"></param>
        private void OnBackupStatusReceived(string ssgId, bool status)
        {
            // status is true while a backup of this group runs. m_isBackupTriggered records that a
            // run was seen, so disabling happens only when status turns false after a run was seen
            // and the user answered No in OnDoNotBackupClick; PopulateBackupTab then reloads the
            // tab from m_ssgObj.
            if (String.Compare(m_ssgId, ssgId) == 0)
            {
                m_isBackupOngoing = status;
                if (m_isBackupOngoing)
                {
                    m_isBackupTriggered = m_isBackupOngoing;
                }
                if (!m_isBackupOngoing && m_isBackupTriggered && m_isWaitingtoFinish)
                {
                    if (m_configMngr.DisableBackup(m_ssgId))
                    {
                        m_isBackupTriggered = false;
                        m_isWaitingtoFinish = false;
                        PopulateBackupTab();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Selection changed event for plugin list box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelected(object sender, RoutedEventArgs e)
        {
            // Wired through the item container style, so it fires for each ListBoxItem when
            // selected; Content is the manifest or PlaceHolder node behind the item.
            XmlNode plugin = ((ListBoxItem)sender).Content as XmlNode;

            if (plugin != null)
            {
                // Both buttons are reset first, so a placeholder, which has no UnifiedId, leaves
                // both disabled.
                controlButtonRemove001.IsEnabled = false;
                controlButtonUpdate.IsEnabled = false;

                XmlNode manifestUnifiedIdNode = plugin.SelectSingleNode("descendant::UnifiedId");
                if (manifestUnifiedIdNode != null)
                {
                    int tmpPluginId = INVALID_UNIFIED_ID;
                    if (int.TryParse(manifestUnifiedIdNode.InnerText, out tmpPluginId))
                    {
                        XmlNode ssUiPluginInfoNode = null;
                        VPM.VPM_PluginMngr pMngr = VPM.VPM_PluginMngr.GetInstance();
                        if (pMngr.IsPluginSelected(m_ssgId, tmpPluginId, out ssUiPluginInfoNode))
                        {
                            controlButtonUpdate.IsEnabled = true;
                            if (!pMngr.IsPluginBuiltin(ssUiPluginInfoNode))
                            {
                                controlButtonRemove001.IsEnabled = true;
                            }
                        }
                        else
                        {
                            VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                            Collection<string> connectedSsgIds = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                            if (configMngr.HasPermission(connectedSsgIds, VCM.VCM_PermissionType.AddRemovePlugins))
                            {
                                controlButtonRemove001.IsEnabled = true;
                                controlButtonUpdate.IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }
        #region scheduled enable backup
        /// <summary>
        /// OnScheduledBackupClick for enabling backup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScheduledBackupClick(object sender, RoutedEventArgs e)
        {
            // Enables the backup controls and then lets the two check-box handlers decide whether
            // each limit input is enabled.
            controlGridScheduledBackupSettings.IsEnabled = true;
            controlTextBoxNetworkPathForBackups.IsEnabled = true;
            // The path box stays read-only, so the path changes only through Set..., which also
            // stores the credentials that go with it.
            controlTextBoxNetworkPathForBackups.IsReadOnly = true;
            controlButtonSetNetworkPath.IsEnabled = true;
            controlCheckBoxLimitFrameRate.IsEnabled = true;
            controlCheckBoxMaxBandwidth.IsEnabled = true;
            OnLimitFrameRateClick(null, null);
            OnMaxBandwidthClick(null, null);
            controlLabelScheduledStatus.Visibility = Visibility.Visible;
            controlLabelDoNotBackupStatus.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// OnLimitFrameRateClick for enabling frame rate limitation in backup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLimitFrameRateClick(object sender, RoutedEventArgs e)
        {
            controlComboBoxFramesPerSecond.IsEnabled = (bool)controlCheckBoxLimitFrameRate.IsChecked;
            // The no-backup choice overrides the check box, so the frame-rate box stays disabled
            // while backup is off even when Limit frame rate is checked.
            if (controlRadioButtonNoBackup.IsChecked == true)
            {
                controlComboBoxFramesPerSecond.IsEnabled = false;
            }
        }

        /// <summary>
        /// OnMaxBandwidthClick for enabling max bandwidth in backup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaxBandwidthClick(object sender, RoutedEventArgs e)
        {
            controlTextBoxMaxBandwidth.IsEnabled = (bool)controlCheckBoxMaxBandwidth.IsChecked;
            // Same rule as for the frame rate: no backup keeps the bandwidth box disabled whatever
            // the check box says.
            if (controlRadioButtonNoBackup.IsChecked == true)
            {
                controlTextBoxMaxBandwidth.IsEnabled = false;
            }
        }

        /// <summary>
        /// OnFrequencySelectionChanged for frequency change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFrequencySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Satisfy Prefast
            if ((controlComboBoxScheduledBackupSettings != null) && (controlComboBoxStartTime != null))
            {
                // Index 0 is Daily and 1 Weekly, following the XAML order; the day box is visible
                // only for weekly, and with nothing selected (-1) its visibility is left as it
                // was.
                if (controlComboBoxScheduledBackupSettings.SelectedIndex == 0)
                {
                    controlComboBoxStartTime.Visibility = Visibility.Hidden;
                }
                else if (controlComboBoxScheduledBackupSettings.SelectedIndex == 1)
                {
                    controlComboBoxStartTime.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion scheduled backup
        /// <summary>
        /// Sorting Email List View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSort(object sender, RoutedEventArgs e)
        {
            // The padding header beyond the last column is ignored; the clicked column's index
            // comes from the header row presenter and SortEmailListView maps it to a sort path.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
            {
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // Clicking a different header starts ascending; clicking the same header again
                    // flips the last direction.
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

                    GridViewHeaderRowPresenter presenter = headerClicked.Parent as GridViewHeaderRowPresenter;
                    if (presenter != null)
                    {
                        int index = presenter.Columns.IndexOf(headerClicked.Column);
                        SortEmailListView(index, direction);
                    }

                    // The arrow templates come from application resources and stay on the column
                    // until another header is clicked or OnClosing clears them.
                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                            Application.Current.FindResource("HeaderTemplateArrowUp") as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                            Application.Current.FindResource("HeaderTemplateArrowDown") as DataTemplate;
                    }

                    // Remove arrow from previously sorted header 
                    if (m_lastSelectedHeader != null && m_lastSelectedHeader != headerClicked)
                    {
                        m_lastSelectedHeader.Column.HeaderTemplate = null;
                    }

                    // Remembering the header and direction is what makes a second click on the
                    // same column toggle Ascending to Descending and back.
                    m_lastSelectedHeader = headerClicked;
                    m_lastSortDirection = direction;
                }
            }
        }

        /// <summary>
        /// SortListView (Email List)
        /// </summary>
        /// <param name="index"></param>
        /// <param name="direction"></param>
        private void SortEmailListView(int index, ListSortDirection direction)
        {
            string name = string.Empty;

            // Index 0 sorts by the address path the first column shows, 1 by MIN_PRIORITY; any
            // other index returns and keeps the current sort.
            switch (index)
            {
                case 0:
                    name = "EmailAddress/EmailAddressTo";
                    break;
                case 1:
                    name = Constants.MIN_PRIORITY;
                    break;
                default:
                    return;
            }


            SortDescription sd = new SortDescription(name, direction);
            // Clearing before adding keeps a single sort key, so the newest choice fully replaces
            // the previous one.
            m_srcViewEmail.SortDescriptions.Clear();
            m_srcViewEmail.SortDescriptions.Add(sd);
       }

        #region Save
        /// <summary>
        /// OnOkClick to save changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            bool okClick = true;
            VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();

            // Without the plugin-list permission nothing is saved and the window just closes.
            if (configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.PERMISSION_PLUGIN_LIST))
            {
                // OK is refused while any placeholder is still pending; failed ones do not count.
                if (CountInstallingPlugins() == 0)
                {
                    if (!SaveChanges())
                    {
                        okClick = false;
                    }
                    // The e-mail view is detached whether or not the save succeeded; a failed save
                    // keeps the window open.
                    m_srcViewEmail.Source = null;
                }
                else
                {
                    String errorMsg = (String)Application.Current.FindResource("MsgPluginInstallOngoing");
                    MessageBox.Show(errorMsg,
                                    (String)Application.Current.FindResource("MsgProductName"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning,
                                    MessageBoxResult.OK);
                    okClick = false;
                }
            }

            if (okClick)
            {
                this.Close();
            }
        }

        private int CountInstallingPlugins()
        {
            int result = 0;
            // Counts tracked placeholders whose isfailed text is still false.ToString(); failed
            // ones stay tracked but are skipped, and finished ones were removed by
            // PluginInstallSuccess or RollbackPlaceHolderThreadProc. Two adds, one failed and one
            // still running, give 1.
            for (int i = 0; i < m_placeHolderNodes.Count; i++)
            {
                XmlNode placeholderNode = m_placeHolderNodes[i] as XmlNode;
                XmlNode isFailedNode = placeholderNode.SelectSingleNode("isfailed");
                if (isFailedNode.InnerText == false.ToString())
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// SaveChanges to store settings changed in the UI
        /// </summary>
        /// <returns></returns>
        private bool SaveChanges()
        {
            // Only the disk-management settings are written on OK; backup settings are saved by
            // the backup tab's own paths.
            if (SaveRecordingSettings())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Save Recording settings
        /// </summary>
        /// <returns></returns>
        private bool SaveRecordingSettings()
        {
            // Edits a clone of DISK_MANAGEMENT and passes the whole copy to ModifyConfig; this
            // method does not edit the live node.
            XmlNode newDiskMngt = m_ssgObj.SelectSingleNode(Constants.DISK_MANAGEMENT).Clone();
            XmlNode mirrorRecord = newDiskMngt.SelectSingleNode("MirrorRecordingMode");
            // bool?.ToString() gives True or False, lowered to the true or false text that
            // PopulateRecordingSettingsTab compares with.
            mirrorRecord.InnerText = controlRadioButtonMirrorRec.IsChecked.ToString().ToLower();

            // Finds which of the three alternative limit nodes exists, DEFAULT_MAX_LIMIT first;
            // when none exists no limit is written.
            XmlNode prevSizeOrDuration = newDiskMngt.SelectSingleNode(Constants.DEFAULT_MAX_LIMIT);
            if (prevSizeOrDuration == null)
            {
                prevSizeOrDuration = newDiskMngt.SelectSingleNode(Constants.MAX_FILE_SIZE);
                if (prevSizeOrDuration == null)
                {
                    prevSizeOrDuration = newDiskMngt.SelectSingleNode(Constants.MAX_FILE_DURATION);
                }
            }

            if (prevSizeOrDuration != null)
            {
                if (controlCheckBoxMaxSizeDuration.IsChecked == true)
                {
                    // When the chosen unit matches the existing node its text is overwritten;
                    // otherwise the node is replaced by the other kind, so exactly one limit node
                    // remains.
                    if (controlComboBoxMaxSizeDuration.SelectedIndex == 0)
                    {
                        if (String.Compare(prevSizeOrDuration.Name, Constants.MAX_FILE_SIZE) == 0)
                        {
                            prevSizeOrDuration.InnerText = controlTextBoxMaxSizeDuration.Text;
                        }
                        else
                        {
                            // The new node is created by m_docConfig, and the clone still belongs
                            // to that document, so ReplaceChild accepts it.
                            XmlNode maxFileSizeNode = m_docConfig.CreateNode(XmlNodeType.Element, Constants.MAX_FILE_SIZE, String.Empty);
                            maxFileSizeNode.InnerText = controlTextBoxMaxSizeDuration.Text;
                            //Remove maxfileduration node and add maxfilesize node.
                            newDiskMngt.ReplaceChild(maxFileSizeNode, prevSizeOrDuration);
                        }
                    }
                    else if (controlComboBoxMaxSizeDuration.SelectedIndex == 1)
                    {
                        if (String.Compare(prevSizeOrDuration.Name, Constants.MAX_FILE_DURATION) == 0)
                        {
                            // Hours are stored as a time span string: a box holding 24 becomes a
                            // 24-hour TimeSpan formatted by ConvertTimeSpanToStringPattern.
                            // int.Parse throws on empty or non-numeric text; OK is disabled while
                            // the box is empty and typed or pasted text passes
                            // InputValidator.IsNumeric.
                            int fileDuration = int.Parse(controlTextBoxMaxSizeDuration.Text);
                            TimeSpan d = new TimeSpan(fileDuration, 0, 0);
                            prevSizeOrDuration.InnerText = ViewerUIUtilities.ConvertTimeSpanToStringPattern(d);
                        }
                        else
                        {
                            XmlNode maxFileDurationNode = m_docConfig.CreateNode(XmlNodeType.Element, Constants.MAX_FILE_DURATION, String.Empty);
                            int fileDuration = int.Parse(controlTextBoxMaxSizeDuration.Text);
                            TimeSpan d = new TimeSpan(fileDuration, 0, 0);
                            maxFileDurationNode.InnerText = ViewerUIUtilities.ConvertTimeSpanToStringPattern(d);
                            //Remove maxfilesize node and add maxfileduration node.
                            newDiskMngt.ReplaceChild(maxFileDurationNode, prevSizeOrDuration);
                        }
                    }
                }
                else
                {
                    //Removing both maxfilesize and max file duration.
                    if (String.Compare(prevSizeOrDuration.Name, Constants.DEFAULT_MAX_LIMIT) != 0)
                    {
                        // Reached only when the limit box is unchecked: the size or duration node
                        // is replaced by an empty DEFAULT_MAX_LIMIT element unless that element is
                        // already there.
                        XmlNode maxDefLimitSizeNode = m_docConfig.CreateNode(XmlNodeType.Element, Constants.DEFAULT_MAX_LIMIT, String.Empty);
                        newDiskMngt.ReplaceChild(maxDefLimitSizeNode, prevSizeOrDuration);
                    }
                }
            }

            // The warning percentage and the reduce-frame-rate flag are written under
            // PERFORMANCE_SETTINGS; both child nodes must already exist in the configuration.
            XmlNode performanceSettings = newDiskMngt.SelectSingleNode(Constants.PERFORMANCE_SETTINGS);
            performanceSettings.SelectSingleNode(Constants.LOW_DISK_SPACE_THRESHOLD).InnerText = controlTextBoxReduceFrameRate.Text;           
            XmlNode frameRateReductionNode = performanceSettings.SelectSingleNode(Constants.FRAME_RATE_REDUCTION);
            frameRateReductionNode.InnerText = controlCheckBoxReduceFrameRate.IsChecked.ToString().ToLower();

            if (m_configMngr.ModifyConfig(m_ssgId, newDiskMngt))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convert double to string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private String ConvertPriorityValue(double value)
        {
            // Slider positions run opposite to stored priorities: position 1 is stored as 5,
            // position 5 as 1, and a slider at 2 saves the text 4.
            return (6 - value).ToString();
        }

        /// <summary>
        /// Convert value to String value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private String ConvertToSliderValue(String value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                double sliderValue;
                if (Double.TryParse(value, out sliderValue))
                {
                    return ConvertPriorityValue(sliderValue);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Save event tab setting
        /// </summary>
        private bool SaveEventSettings()
        {
            XmlNode eventSet = m_ssgObj.SelectSingleNode(Constants.EVENT_SETTINGS).Clone();

            if (eventSet != null)
            {
                XmlNode eventPriorities = eventSet.SelectSingleNode(Constants.EVENT_PRIORITIES);
                eventPriorities.SelectSingleNode(Constants.REMOTE_TRIGGER).InnerText =
                    ConvertPriorityValue(controlSliderManualRecording.Value);
                eventPriorities.SelectSingleNode(Constants.RECORDING).InnerText =
                    ConvertPriorityValue(controlSliderRecordingStartedorStopped.Value);
                eventPriorities.SelectSingleNode(Constants.CHANGE_RECORDING_FRAME_RATE).InnerText =
                    ConvertPriorityValue(controlSliderHighLoad.Value);
                eventPriorities.SelectSingleNode(Constants.LOW_DISK_SPACE_WARNING).InnerText =
                    ConvertPriorityValue(controlSliderLowDiskSpaceWarning.Value);
                eventPriorities.SelectSingleNode(Constants.LOW_DISK_SPACE_DELETE).InnerText =
                    ConvertPriorityValue(controlSliderLowDiskSpace.Value);
                eventPriorities.SelectSingleNode(Constants.RECORDING_SUSPENDED).InnerText =
                    ConvertPriorityValue(controlSliderRecordingSuspended.Value);
                eventPriorities.SelectSingleNode(Constants.CAMERA_SERVER_CONNECTION_ERROR).InnerText =
                    ConvertPriorityValue(controlSliderCamCommunicationError.Value);
                eventPriorities.SelectSingleNode(Constants.STORAGE_SERVER_STARTED).InnerText =
                    ConvertPriorityValue(controlSliderServerStartOrStop.Value);
                eventPriorities.SelectSingleNode("StorageServerStartupFailure").InnerText =
                    ConvertPriorityValue(controlSliderServerCommunicationError.Value);
                eventPriorities.SelectSingleNode(Constants.SCHEDULED_BACKUP).InnerText =
                    ConvertPriorityValue(controlSliderBackupStartOrStop.Value);
                eventPriorities.SelectSingleNode(Constants.BACKUP_FRAME_RATE_CHANGED).InnerText =
                    ConvertPriorityValue(controlSliderBackupFrameRateChanged.Value);
                eventPriorities.SelectSingleNode(Constants.SCHEDULED_BACKUP_FAILED).InnerText =
                    ConvertPriorityValue(controlSliderBackupFailed.Value);

                VCM.VCM_ProtocolError ret = VCM.VCM_ProtocolError.VCM_NO_ERROR;
                m_configMngr.ModifyConfig(m_ssgId, eventSet, out ret);
                if (ret != VCM.VCM_ProtocolError.VCM_NO_ERROR)
                {
                    String errMsg = string.Format(
                        Application.Current.FindResource("MsgErrConfigureEventSettings") as string);
                    MessageBox.Show(errMsg, Application.Current.FindResource("MsgProductName") as string,
                                         MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Save Backup tab setting
        /// </summary>
        /// <returns></returns>
        private bool SaveBackupSettings()
        {
            if (controlRadioButtonScheduledBackup.IsChecked == true)
            {
                // A pending wait set by answering No in OnDoNotBackupClick wins: the save disables
                // backup instead of enabling it, clears the flag and reports success.
                if (m_isWaitingtoFinish)
                {
                    m_configMngr.DisableBackup(m_ssgId);
                    m_isWaitingtoFinish = false;
                    return true;
                }
                XmlNode newBackupSettings = m_ssgObj.SelectSingleNode(Constants.BACKUP_SETTINGS).Clone();
                if (newBackupSettings != null)
                {
                    // Replacing InnerXml leaves a template holding every optional element; the
                    // steps below fill or remove them, so daily removes WeeklyBackup and keeps
                    // DailyBackup, while weekly fills DayOfWeek and removes DailyBackup.
                    newBackupSettings.InnerXml = "<BackupEnabled><BackupSchedule><WeeklyBackup><DayOfWeek></DayOfWeek></WeeklyBackup>" +
                        "<DailyBackup></DailyBackup><StartTime></StartTime></BackupSchedule><NetworkPath></NetworkPath><UserName></UserName><Password></Password>" +
                        "<ResourceUsage><LimitFrameRate></LimitFrameRate><MaxBandwidth></MaxBandwidth></ResourceUsage></BackupEnabled>";
                    
                    XmlNode backupEnabled = newBackupSettings.SelectSingleNode("descendant::" + Constants.BACKUP_ENABLED);
                    
                    if (backupEnabled != null)
                    {
                        XmlNode schedule = backupEnabled.SelectSingleNode(Constants.BACKUP_SCHEDULE);

                        if (schedule != null)
                        {
                            SetBackupSchedule(schedule);
                        }

                        // The saved path comes from m_backupPath; when it is empty NetworkPath
                        // stays empty, and the save stops with a missing-path error only while the
                        // Backup tab is selected and the path box is empty too.
                        if (!String.IsNullOrEmpty(m_backupPath))
                        {
                            XmlNode networkPath = backupEnabled.SelectSingleNode("descendant::" + Constants.NETWORK_PATH);
                            if (networkPath != null)
                            {
                                networkPath.InnerText = m_backupPath;
                            }
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(controlTextBoxNetworkPathForBackups.Text))
                            {
                                if (controlTabItemBackup.IsSelected)
                                {
                                    String errMsg = (String)Application.Current.FindResource("MsgMissingNetworkPath");
                                    MessageBox.Show(errMsg,
                                                    (String)Application.Current.FindResource("MsgProductName"),
                                                    MessageBoxButton.OK,
                                                    MessageBoxImage.Error);

                                    controlTabItemBackup.Focus();
                                    return false;
                                }
                            }
                        }

                        SetBackupUserNameAndPassword(backupEnabled);
                        SetResourceUsageSettings(backupEnabled);


                        // When the new subtree's InnerText equals the current BackupEnabled
                        // InnerText, no manager call is made and the save counts as done;
                        // InnerText joins the text of all descendants, so two subtrees match when
                        // their texts in order are equal.
                        if (m_ssgObj.SelectSingleNode("descendant::BackupEnabled") != null)
                        {
                            if (String.Compare(backupEnabled.InnerText, m_ssgObj.SelectSingleNode("descendant::BackupEnabled").InnerText) == 0)
                            {
                                return true;
                            }
                        }
                        // A refused EnableBackup is reported as a bad path, user name or password,
                        // with m_backupPath put into the message, and the Backup tab is focused.
                        if (m_configMngr.EnableBackup(m_ssgId, backupEnabled))
                        {
                            return true;
                        }
                        else
                        {
                            String errMsg = String.Format(Application.Current.FindResource("MsgInvalidNetworkPathUserNameOrPassword") as string, m_backupPath);
                            MessageBox.Show(errMsg, Application.Current.FindResource("MsgProductName") as string,
                                         MessageBoxButton.OK, MessageBoxImage.Error);
                            controlTabItemBackup.Focus();
                            return false;
                        }
                    }
                }
            }
            else if (controlRadioButtonNoBackup.IsChecked == true)
            {
                // An existing BackupDisabled element means backup is already off, so no manager
                // call is made.
                if (m_ssgObj.SelectSingleNode("descendant::BackupDisabled") != null)
                {
                    return true;
                }
                if (m_configMngr.DisableBackup(m_ssgId))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion save
        #region events tab
        /// <summary>
        /// OnEmailListSelectionChanged for SelectionChanged event
        /// This function decides edit and remove buttons consistent with email list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEmailListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edit and Remove act on SelectedItem, so they are enabled only while a row is
            // selected.
            if (controlListViewEmailList.SelectedIndex != -1)
            {
                controlButtonEdit001.IsEnabled = true;
                controlButtonRemove002.IsEnabled = true;
            }
            else
            {
                controlButtonEdit001.IsEnabled = false;
                controlButtonRemove002.IsEnabled = false;
            }
        }
        #endregion events tab
        #region general utilities
        /// <summary>
        /// OnPreviewTextInput callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Shared by the three numeric boxes; marking the event handled drops text that
            // InputValidator.IsNumeric rejects before it reaches the box.
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Paste handler callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is checked, and the pasted text is judged as a whole, so if
            // IsNumeric rejects it the entire paste is cancelled rather than trimmed.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String clipboard = (String)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsNumeric(clipboard))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// OnPreviewKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.NumericKeyDownHandler(sender, e);
        }

        /// <summary>
        /// OnFrameRatePreviewKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFrameRatePreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.FrameRateKeyDownHandler(sender, e);
        }

        /// <summary>
        /// OnGotFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                // Selecting everything on focus lets a typed value replace the old one outright.
                box.SelectAll();
            }
        }

        /// <summary>
        /// Check upper and lower bounds for framerate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFrameRateLostFocus(object sender, RoutedEventArgs e)
        {            
            ComboBox comboBox = sender as ComboBox;
            double framerate;
            if (double.TryParse(comboBox.Text, out framerate))
            {
                framerate = Math.Round(framerate, 1);
                InputValidator.SetFrameRateValue(comboBox, framerate);
            }
            else
            {
                comboBox.SelectedIndex = 6;
            }
        }

        /// <summary>
        /// FrameRatePastingHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameRatePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            InputValidator.FrameRatePastingHandler(sender, e);
        }

        /// <summary>
        /// OnFrameRatePreviewTextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFrameRatePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            InputValidator.FrameRatePreviewTextInputHandler(sender, e);
        }

        /// <summary>
        /// Set backup schedule node with values.
        /// </summary>
        /// <param name="scheduleNode"></param>
        private void SetBackupSchedule(XmlNode scheduleNode)
        {
            if (scheduleNode != null)
            {
                // Works on the template from SaveBackupSettings: daily (index 0) drops
                // WeeklyBackup, weekly (index 1) writes the day name and drops DailyBackup.
                XmlNode weeklyBackup = scheduleNode.SelectSingleNode("descendant::" + Constants.WEEKLY_BACKUP);
                if (weeklyBackup != null)
                {
                    if (controlComboBoxScheduledBackupSettings.SelectedIndex == 0)
                    {
                        scheduleNode.RemoveChild(weeklyBackup);
                    }
                    else if (controlComboBoxScheduledBackupSettings.SelectedIndex == 1)
                    {
                        XmlNode dayOfWeek = weeklyBackup.SelectSingleNode("descendant::" + Constants.DAYOFWEEK);
                        if (dayOfWeek != null)
                        {
                            dayOfWeek.InnerText = controlComboBoxStartTime.Text;
                            XmlNode dailyBackupNode = scheduleNode.SelectSingleNode("descendant::" + Constants.DAILY_BACKUP);
                            if (dailyBackupNode != null)
                            {
                                scheduleNode.RemoveChild(dailyBackupNode);
                            }
                        }
                    }
                    XmlNode startTime = scheduleNode.SelectSingleNode("descendant::" + Constants.START_TIME);
                    if (startTime != null)
                    {
                        // The start time is written as hour:minute:seconds from the spin box, e.g.
                        // 02:30:00, the colon format PopulateBackupTab splits when reading it
                        // back.
                        startTime.InnerText = controlViewerTimeEditSpinBoxFrequency.controlTextBoxHour.Text + ":" +
                            controlViewerTimeEditSpinBoxFrequency.controlTextBoxMinute.Text + ":" +
                            controlViewerTimeEditSpinBoxFrequency.controlTextBoxSeconds.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Set resource usage settings.
        /// </summary>
        /// <param name="backupEnabled"></param>
        private void SetResourceUsageSettings(XmlNode backupEnabled)
        {
            if (backupEnabled != null)
            {
                XmlNode resourceUsage = backupEnabled.SelectSingleNode("descendant::" + Constants.RESOURCE_USAGE);
                if (resourceUsage != null)
                {
                    // With both limits unchecked the whole ResourceUsage element is removed, so
                    // PopulateBackupTab later finds neither limit and leaves both boxes unchecked.
                    if ((controlCheckBoxLimitFrameRate.IsChecked == false) &&
                        (controlCheckBoxMaxBandwidth.IsChecked == false))
                    {
                        backupEnabled.RemoveChild(resourceUsage);
                    }
                    else
                    {
                        // Each checked limit gets its control's text and each unchecked one loses
                        // its element, so the presence of an element records the check box state.
                        XmlNode limitFrameRate = resourceUsage.SelectSingleNode("descendant::" + Constants.LIMIT_FRAME_RATE);
                        if (limitFrameRate != null)
                        {
                            if (controlCheckBoxLimitFrameRate.IsChecked == true)
                            {
                                limitFrameRate.InnerText = controlComboBoxFramesPerSecond.Text;
                            }
                            else
                            {
                                resourceUsage.RemoveChild(limitFrameRate);
                            }
                        }
                        XmlNode maxBandwidth = resourceUsage.SelectSingleNode("descendant::" + Constants.MAX_BANDWIDTH);
                        if (maxBandwidth != null)
                        {
                            if (controlCheckBoxMaxBandwidth.IsChecked == true)
                            {
                                maxBandwidth.InnerText = controlTextBoxMaxBandwidth.Text;
                            }
                            else
                            {
                                resourceUsage.RemoveChild(maxBandwidth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set Backup username and password 
        /// </summary>
        /// <param name="backupEnableNode"></param>
        private void SetBackupUserNameAndPassword(XmlNode backupEnableNode)
        {
            if (backupEnableNode != null)
            {
                // Copies the remembered fields into the template; the password field holds the
                // EncodePassword result from OnSetNetworkPathClick or the stored password text
                // read by PopulateBackupTab.
                XmlNode host = backupEnableNode.SelectSingleNode("descendant::" + Constants.USERNAME);
                if (host != null)
                {
                    host.InnerText = m_backupUserName;
                }
                XmlNode passwordNode = backupEnableNode.SelectSingleNode("descendant::" + Constants.PASSWORD);
                if (passwordNode != null)
                {
                    passwordNode.InnerText = m_backupPassword;
                }
            }
        }

        /// <summary>
        /// On focus from tab item we save changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTabFocused(object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles up from controls inside a tab, so this runs on many focus changes,
            // not only tab switches. When the Backup tab is not selected and scheduled backup is
            // chosen, backup settings are saved, or the user is sent back with an error if no path
            // is set.
            if (controlTabItemBackup.IsSelected)
            {
            }
            else
            {
                if (controlRadioButtonScheduledBackup.IsChecked == true)
                {
                    if (String.IsNullOrEmpty(controlTextBoxNetworkPathForBackups.Text))
                    {
                        String errMsg = (String)Application.Current.FindResource("MsgMissingNetworkPath");
                        MessageBox.Show(errMsg,
                                        (String)Application.Current.FindResource("MsgProductName"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                        controlTabItemBackup.Focus();
                    }
                    else
                    {
                        if (SaveBackupSettings() == false)
                        {
                            controlTabItemBackup.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnAdvSSGSettingsUpdateReceived for check config conflict
        /// </summary>
        /// <param name="ssgId"></param>
        /// <param name="isDiskMngtFlag"></param>
        private void OnAdvSSGSettingsUpdateReceived(string ssgId, bool isDiskMngtFlag)
        {
            // Only disk-management updates are handled: the notified group's newest
            // retained-history node replaces the snapshot when its text differs.
            if (isDiskMngtFlag)
            {
                //get the new config node
                XmlNode newConfigNode = m_configMngr.GetSsgConfigNode(ssgId);
                if (newConfigNode != null)
                {
                    // The new node is looked up at any depth in the configuration node the manager
                    // returns for the notified group.
                    XmlNode newDiskManagmentNode = newConfigNode.SelectSingleNode("descendant::" + Constants.RETAINED_HISTORY);
                    if (newDiskManagmentNode != null)
                    {
                        XmlNode newDiskManagementClone = newDiskManagmentNode.Clone();
                        if (newDiskManagementClone == null ||
                           String.Compare(newDiskManagementClone.InnerText, m_retainedHistoryClone.InnerText) != 0)
                        {
                            m_retainedHistoryClone = newDiskManagmentNode.Clone();
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// OnEditNumericTextChange
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditNumericTextChange(object sender, RoutedEventArgs e)
        {
            if ((controlTextBoxMaxBandwidth != null) &&
                (controlTextBoxMaxSizeDuration != null) &&
                (controlTextBoxReduceFrameRate != null))
            {
                // Handlers on all three numeric boxes share this check: OK is enabled only when
                // bandwidth, size/duration and warning level are all non-empty, counting the
                // bandwidth box even while backup is off.
                if (String.IsNullOrEmpty(controlTextBoxMaxBandwidth.Text) ||
                    String.IsNullOrEmpty(controlTextBoxMaxSizeDuration.Text) ||
                    String.IsNullOrEmpty(controlTextBoxReduceFrameRate.Text))
                {
                    if (controlButtonOk != null)
                    {
                        controlButtonOk.IsEnabled = false;
                    }
                }
                else
                {
                    if (controlButtonOk != null)
                    {
                        controlButtonOk.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// OnMaxSizeDurationLostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaxSizeDurationLostFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(controlTextBoxMaxSizeDuration.Text))
            {
                // Clamps to the range of the chosen unit: in MB 300 becomes 512 and 2000 becomes
                // 1024; in hours 0 becomes 1 and 30 becomes 24. int.Parse throws if the text is
                // not an integer.
                int value = int.Parse(controlTextBoxMaxSizeDuration.Text);
                if (controlComboBoxMaxSizeDuration.SelectedIndex == 0)
                {
                    if (value < MinFileSize)
                    {
                        controlTextBoxMaxSizeDuration.Text = MinFileSize.ToString();
                    }
                    if (value > MaxFileSize)
                    {
                        controlTextBoxMaxSizeDuration.Text = MaxFileSize.ToString();
                    }
                }
                if (controlComboBoxMaxSizeDuration.SelectedIndex == 1)
                {
                    if (value < MinFileDuration)
                    {
                        controlTextBoxMaxSizeDuration.Text = MinFileDuration.ToString();
                    }
                    if (value > MaxFileDuration)
                    {
                        controlTextBoxMaxSizeDuration.Text = MaxFileDuration.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// OnReduceFrameRateLostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReduceFrameRateLostFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(controlTextBoxReduceFrameRate.Text))
            {
                // Round-tripping through int normalizes the text, so 007 becomes 7; no range check
                // is applied here.
                controlTextBoxReduceFrameRate.Text = int.Parse(controlTextBoxReduceFrameRate.Text).ToString();
            }
        }

        /// <summary>
        /// Determine if Advanced Group Settings Storage Server should be shown
        /// </summary>
        private void ShowSSPlugin()
        {
            // The Plugins tab becomes visible only when the SSPlugin option of the CMD interpreter
            // is on and the signed-in user of at least one connected group belongs to the group
            // named Administrator in that group's configuration; the first match ends the search.
            bool showSSPlugin = CMD.CMD_Interpreter.GetInstance().CMDOptions.SSPlugin;
            if (showSSPlugin)
            {
                Collection<string> ssgIds = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                bool hasAdminRoleTypeOrHigher = false;
                for (int index = 0; index < ssgIds.Count; index++)
                {
                    string currentSsgId = ssgIds[index];
                    XmlNode ssgConfigNode = VCM.VCM_ConfigMngr.GetInstance().GetSsgConfigNode(currentSsgId);
                    string userName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGUser(currentSsgId);
                    // The user is found by name in each group's configuration; that user's node
                    // and its group-name node must exist, and the name comparison is exact and
                    // case-sensitive.
                    XmlNode userObjNode = ssgConfigNode.SelectSingleNode("descendant::" + Constants.USER_OBJECT + "[" + Constants.USERNAME + "='" + userName + "']");
                    XmlNode groupNameObj = userObjNode.SelectSingleNode("descendant::" + Constants.GROUP_NAME);
                    if (groupNameObj.InnerText.Equals("Administrator"))
                    {
                        hasAdminRoleTypeOrHigher = true;
                        break;
                    }
                }

                if (hasAdminRoleTypeOrHigher)
                {
                    this.controlTabItemPlugins.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// This method closes all the child dialogs that are currently in focus.
        /// </summary>
        private void CloseAllChildDialogs()
        {
            WindowCollection wc = OwnedWindows;
            // Every window this one owns is closed in turn; closing a modal child ends its
            // ShowDialog, so LaunchConfigChildModalWindow then returns false.
            for (int i = 0; i < wc.Count; i++)
            {
                wc[i].Close();
            }
        }

        /// <summary>
        /// Launches specified dialog.
        /// </summary>
        /// <param name="configChildWindow"></param>
        /// <returns></returns>
        private bool LaunchConfigChildModalWindow(Window configChildWindow)
        {
            //Set Owner
            configChildWindow.Owner = this;

            //Set Icon
            configChildWindow.Icon = this.Icon;

            //Implement childwindow
            Viewer.Interfaces.IConfigChildWindow childWindow = configChildWindow as Viewer.Interfaces.IConfigChildWindow;

            //Set root 
            childWindow.SetRootParentWindow(this);

            //Set Im dirty status
            childWindow.SetConfigUpdatingClientController(this);

            //Ensures that target of all touch events is always the root dialog and not
            //the child dialog. Required to prevent loss of focus to lowermost dialog 
            //when a child dialog is spawned from root dialog.
            TopMost = childWindow;

            //Launch child window
            bool ret = configChildWindow.ShowDialog().Value;

            // TopMost still points at the child after this returns; each caller resets it to null.
            return ret;
        }

        /// <summary>
        /// Update certain Ui based on the modified Opaque Data node
        /// </summary>
        private void RefreshUiBasedOnModifiedOpaqueData(string ssgId, XmlNode opqNode, VCM.VCM_UpdateType type)
        {
            if ((opqNode != null) && ssgId.Equals(m_ssgId))
            {
                string opqDataName = opqNode.SelectSingleNode(Constants.OPAQUE_DATA_NAME).InnerText;
                // Only the PluginsList.xml opaque data of the shown group triggers a reload,
                // sharing the m_hasMessageBox guard with ExecuteOnSettingsConflict.
                if (opqDataName == "PluginsList.xml")
                {
                    if (!m_hasMessageBox)
                    {
                        m_hasMessageBox = true;
                        DisplaySettingsConflictMessage();
                        m_hasMessageBox = false;
                        CloseAllChildDialogs();
                        PopulateUI();
                        // PopulateUI runs before RefreshSSGReference here, so the tabs reload from
                        // the current group element while the plugin list is rebuilt afterwards,
                        // which also empties m_placeHolderNodes.
                        RefreshSSGReference(ssgId, m_root);
                    }
                }
            }
        }

        /// <summary>
        /// Change value of slider using mouse wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSliderMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Slider slider = sender as Slider;
            // Each wheel event moves one SmallChange whatever the size of Delta: up raises, down
            // lowers, and the checks stop at the XAML bounds of 1 and 5.
            if (e.Delta > 0)
            {
                if (slider.Value < slider.Maximum)
                {
                    slider.Value += slider.SmallChange;
                }
            }
            else
            {
                if (slider.Value > slider.Minimum)
                {
                    slider.Value -= slider.SmallChange;
                }
            }
        }

        /// <summary>
        /// Change value of slider using mouse wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListBoxMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // When the wheel is over a slider the preview event is passed to OnSliderMouseWheel
            // and marked handled, so the list box does not scroll and the slider's own MouseWheel
            // handler does not add a second step.
            if (e.Source.GetType() == typeof(Slider))
            {
                OnSliderMouseWheel(e.Source, e);
                e.Handled = true;
            }
        }

        #region member variables

        /// <summary>
        /// TopMost window
        /// </summary>
        public Interfaces.IConfigChildWindow TopMost
        {
            get
            {
                return m_topMost;
            }
            set
            {
                m_topMost = value;
            }
        }

        /// <summary>
        /// Static: the three providers are shared by every instance of this window and created on
        /// first use; each instance points them at its own document and XPath, and ClearBinding
        /// detaches them again.
        /// </summary>
        private static XmlDataProvider m_SSPluginXmldp;
        private static XmlDataProvider m_SsgXmldp;
        private static XmlDataProvider m_EmailXmldp;

        XmlDocument m_docConfig;
        VCM.VCM_ConfigMngr m_configMngr;

        //Initialize  GridViewColumnHeader to record the column by which the grid is sorted
        GridViewColumnHeader m_lastSelectedHeader = null;
        //Initialize ListSortDirection to record the direction ( Descending/ascending) by which the grid is sorted
        ListSortDirection m_lastSortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Views over the providers; m_srcViewEmail carries the e-mail sort descriptions and is
        /// replaced on every PopulateEventsTab.
        /// </summary>
        CollectionViewSource m_srcViewEmail;
        CollectionViewSource m_srcViewSSG;

        /// <summary>
        /// m_ssgId is the group now shown and follows the combo box; m_ssId is only passed to
        /// AddNetworkDrive.
        /// </summary>
        private string m_ssgId, m_ssId;

        /// <summary>
        /// m_ssgObj is the shown group's element in the configuration document; every populate and
        /// save reads it, and the saves clone its subtrees instead of editing it.
        /// </summary>
        XmlElement m_ssgObj;
        XmlNode m_retainedHistoryClone;
        bool m_hasMessageBox = false;
        /// <summary>
        /// Backup user name, password and path are carried between PopulateBackupTab,
        /// OnSetNetworkPathClick and SaveBackupSettings; the password holds EncodePassword output
        /// or the stored password text.
        /// </summary>
        string m_backupUserName;
        /// <summary>
        /// Backup flags driven by OnBackupStatusReceived and OnDoNotBackupClick: ongoing mirrors
        /// the last reported status, triggered records that a run was seen, and m_isWaitingtoFinish
        /// asks for backup to be disabled once the run ends.
        /// </summary>
        bool m_isBackupOngoing = false;
        bool m_isBackupTriggered = false;
        /// <summary>
        /// m_docSSPlugin is the plugin manager's document for the group plus any placeholders; the
        /// plugin list is bound to it, so it is edited on the UI thread, through the Dispatcher
        /// when the work starts on a worker.
        /// </summary>
        XmlDocument m_docSSPlugin;
        /// <summary>
        /// Starting value for unified id variables; AddPluginToSSThreadProc treats a returned -1 as
        /// a failed add.
        /// </summary>
        const int INVALID_UNIFIED_ID = -1;
        Collection<XmlNode> m_placeHolderNodes;
        String m_hourSettingFromConfig;
        String m_sizeSettingFromConfig;
        bool m_isWaitingtoFinish;
        /// <summary>
        /// Set once a 100 percent status is seen; it changes how OnHiddenStatusTextChanged reads
        /// empty and non-numeric status text.
        /// </summary>
        bool m_isBackupFinished;
        string m_backupPassword;
        string m_backupPath;

        /// <summary>
        /// Next placeholder id for adds; it is never reset, so ids stay unique within one window
        /// even across group changes.
        /// </summary>
        private int m_pluginPlaceHolderCount;
        /// <summary>
        /// Root element of the configuration document, used to look up a group's element by id.
        /// </summary>
        private XmlElement m_root;

        #endregion member variables
    }
}
