/*
 * Manages the user groups of one storage server group and edits their permissions, reading and
 * writing through the VCM_ConfigMngr singleton and its XML configuration document. The list box is
 * bound to every GroupObject in that document and filtered down to the groups stored beside this
 * server group's element. Selecting a group loads its permissions into the check boxes while
 * m_isSelectionChanged is raised, so the Checked and Unchecked handlers skip writing; later user
 * toggles go straight to the config manager through those handlers. Camera tags chosen for one
 * parent permission are applied to all three checked parents and their checked children.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Xml;

using System.Collections.ObjectModel;

using VCM;
using SSC;

namespace Viewer
{
    public sealed partial class Groups : Window, Viewer.Interfaces.IConfigChildWindow, Viewer.Interfaces.IConfigUpdatingClient
    {
        /// <summary>
        /// Upper bound on GroupObject entries per configuration. OnGroupCountUpdate enables Add
        /// only while the count is below it, so with 11 groups Add stays enabled and with 12 it is
        /// disabled.
        /// </summary>
        private const int MaxGroupCount = 12;
        /// <summary>
        /// Stays false until the constructor's last line, so permission and partial-control
        /// handlers that fire while the window is being built do not write to the configuration.
        /// </summary>
        private bool m_isInitialized = false;
        /// <summary>
        /// Raised for the whole of OnGroupsSelectionChanged. While true, OnCheckedPermission and
        /// OnUncheckedPermission ignore the check box changes made by loading a group, so loading a
        /// group never writes back to the configuration.
        /// </summary>
        private bool m_isSelectionChanged;

        /// <summary>
        /// Filtered view over the provider's GroupObject nodes; FilterGroupsBySSG decides which of
        /// them the list box shows.
        /// </summary>
        private CollectionViewSource m_srcViewGroups;
        /// <summary>
        /// Static, so every instance of this window shares one provider; each constructor points it
        /// at the current document and ClearBinding detaches it when the window closes.
        /// </summary>
        private static XmlDataProvider m_xmlDataProvGroups;

        private XmlDocument m_docConfig;
        /// <summary>
        /// The StorageServerGroupObject whose ID matches the constructor argument. Its parent node
        /// is where this server group's group and user entries are looked up. It stays null if no
        /// element matches, which the Add, Edit and Remove handlers check.
        /// </summary>
        private XmlElement m_ssgObj;
        private string m_ssgId;
        /// <summary>
        /// IDs of the built-in Administrator and Operator groups, read by GetAdminAndOperId and
        /// compared in OnRemoveGroupClick to refuse their removal.
        /// </summary>
        private string m_adminId;
        private string m_operatorId;
        private VCM_ConfigMngr m_configMngr;
        /// <summary>
        /// The three permissions that own a camera tag link: LiveViewing, PlaybackVideo and
        /// ViewRecordingSchedule. Loops over this list apply a tag list to each parent and then to
        /// its checked children, in this order.
        /// </summary>
        private System.Collections.ObjectModel.Collection<VCM_PermissionType> m_parentPermissionsForCameras;
        /// <summary>
        /// Notified in OnClosing; it may stay null, which OnClosing checks.
        /// </summary>
        private Interfaces.IConfigUpdateController m_configUpdateController;
        /// <summary>
        /// Dereferenced without a null check whenever a child dialog is launched or closed, so
        /// SetRootParentWindow must run before any of the Add, Edit or tag dialogs can open.
        /// </summary>
        private Interfaces.IConfigRootParentWindow m_rootParentWindow = null;

        public Groups(string ssgId)
        {
            this.InitializeComponent();
            // The permission boxes stay locked until a group is selected and partial control
            // applies.
            controlStackPanelGroup.IsEnabled = false;

            CreateParentPermissions();

            // get the vc manager and get permission objects
            m_configMngr = VCM_ConfigMngr.GetInstance();
            // From here on the config manager calls UpdateKeywordsFromEnabledPermission when a
            // permission changes; OnClosing unregisters it.
            m_configMngr.RegisterForPermissions(new PermissionUpdateCallback(UpdateKeywordsFromEnabledPermission));
            m_docConfig = m_configMngr.XmlConfigDOM;

            Binding templatebinding = new Binding();

            m_srcViewGroups = new CollectionViewSource();
            // Created only by the first window; later windows reuse the same provider and just
            // replace its Document and XPath below.
            if (m_xmlDataProvGroups == null)
            {
                m_xmlDataProvGroups = new XmlDataProvider();
            }

            m_srcViewGroups.Source = m_xmlDataProvGroups;

            //get the list of ssg admin/operator
            m_xmlDataProvGroups.Document = m_docConfig;
            // Selects the GroupObject elements of every Configuration in the document, not only
            // this server group's; the filter attached below narrows them.
            m_xmlDataProvGroups.XPath = "/ConfigManager/Configuration/GroupObject";

            templatebinding.Source = m_srcViewGroups;
            templatebinding.Mode = BindingMode.OneWay;
            // One-way, so the list only reflects the document; all edits go through the config
            // manager.
            this.controlListBoxGroupName.SetBinding(ListBox.ItemsSourceProperty, templatebinding);

            //get the specific configuration and update the ui
            XmlElement root = m_docConfig.DocumentElement as XmlElement;
            // Takes the first storage server group element anywhere in the document whose ID text
            // equals ssgId in a case-sensitive comparison.
            foreach (XmlNode ssgNode in root.SelectNodes("descendant::StorageServerGroupObject"))
            {
                XmlNode ssgIdNode = ssgNode.SelectSingleNode("ID");
                if (ssgIdNode != null && string.Compare(ssgIdNode.InnerText, ssgId) == 0)
                {
                    this.m_ssgObj = ssgNode as XmlElement;
                    break;
                }
            }

            // Attached only after m_ssgObj is known, because the filter reads that element's ID
            // for every item.
            this.m_srcViewGroups.Filter += FilterGroupsBySSG;
            this.m_ssgId = ssgId;

            // get the admin, operator id
            this.GetAdminAndOperId();

            // Sets the Add button's state from the current group count; it is evaluated again on
            // every Added or Removed group notification.
            OnGroupCountUpdate();

            m_configMngr.RegisterForUserGroupUpdate(new UpdateUserGroupCallback(ReceivedGroupUpdates));
            this.Closed += new EventHandler(OnClosed);
            // Only from now on may the check box and radio button handlers write to the
            // configuration.
            m_isInitialized = true;
        }

        #region Permission items

        /// <summary>
        /// The order of this list is the order in which OnCameraTagsHyperlinkClicked and
        /// SetTagsForPartial process the parents; in the tag dialog path the last parent enabled
        /// successfully decides the text shown afterwards.
        /// </summary>
        private void CreateParentPermissions()
        {
            m_parentPermissionsForCameras = new Collection<VCM_PermissionType>();
            m_parentPermissionsForCameras.Add(VCM_PermissionType.LiveViewing);
            m_parentPermissionsForCameras.Add(VCM_PermissionType.PlaybackVideo);
            m_parentPermissionsForCameras.Add(VCM_PermissionType.ViewRecordingSchedule);
        }

        /// <summary>
        /// Config manager callback. When any permission becomes enabled for a named group, that
        /// permission's link text is redrawn from its stored tags; other update types and an empty
        /// group id are ignored. Neither ssgId nor groupId is compared with this window's server
        /// group or selection. The permission arrives as its enum name, which the string overload
        /// of RefreshTagsForPermission matches.
        /// </summary>
        private void UpdateKeywordsFromEnabledPermission(string ssgId, string groupId, System.Collections.ObjectModel.Collection<string> keywords, string permissionType, VCM_UpdateType updateType)
        {
            if (updateType == VCM_UpdateType.Enabled && !string.IsNullOrEmpty(groupId))
            {
                RefreshTagsForPermission(groupId, permissionType);
            }
        }

        /// <summary>
        /// Looks among the GroupObject siblings of the server group element for the entries whose
        /// GroupName is exactly Administrator or Operator and keeps their ID text. Any exception,
        /// such as from a missing entry or a null m_ssgObj, is swallowed and leaves the ids not yet
        /// read as null.
        /// </summary>
        private void GetAdminAndOperId()
        {
            try
            {
                XmlNode ssgParentObj = m_ssgObj.ParentNode;
                this.m_adminId = ssgParentObj.SelectSingleNode("GroupObject" + "[" + "GroupName" + "=" + "'" + "Administrator" + "'" + "]" + "/" + "ID").InnerText;
                this.m_operatorId = ssgParentObj.SelectSingleNode("GroupObject" + "[" + "GroupName" + "=" + "'" + "Operator" + "'" + "]" + "/" + "ID").InnerText;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the tag selector for the clicked link and, on OK, stores the chosen tags on every
        /// checked camera parent and its checked children, so the three parents share one tag list.
        /// Example: with Live viewing and Playback checked and the schedule unchecked, choosing
        /// Lobby and Dock enables Live viewing and Playback with {Lobby, Dock}, plus Control
        /// cameras or Extract video if those are checked; the schedule stays disabled but its link
        /// also shows Lobby, Dock afterwards.
        /// </summary>
        private void OnCameraTagsHyperlinkClicked(object sender, EventArgs e)
        {
            // The selector is given the parent of the server group element, the node holding this
            // server group's configuration entries.
            SelectTags cameraTags = new SelectTags(m_ssgObj.ParentNode as XmlElement);
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                string groupId = GetGroupIdOfSelected();
                // get the permission type that matches this text block
                VCM_PermissionType parentPermissionId = VCM_PermissionType.None;
                VCM_PermissionType senderType = VCM_PermissionType.None;
                // senderType here only chooses whose stored tags seed the dialog; the loop below
                // reuses the variable for each parent in turn.
                if (sender.Equals(controlTextBlockAllCameras001))
                {
                    senderType = VCM_PermissionType.LiveViewing;
                }
                else if (sender.Equals(controlTextBlockAllCameras002))
                {
                    senderType = VCM_PermissionType.PlaybackVideo;
                }
                else if (sender.Equals(controlTextBlockAllCameras003))
                {
                    senderType = VCM_PermissionType.ViewRecordingSchedule;
                }
                
                // populate with existing tags if any
                cameraTags.CheckAssociatedTags(m_configMngr.GetTagsOfPermission(m_ssgId, groupId, senderType));
                // Cancel skips every write; restoring TopMost to this window below runs either
                // way.
                if (LaunchConfigChildModalWindow(cameraTags) == true)
                {
                    // update all permissions for parent type since not uniform at this point
                    for (int i = 0; i < m_parentPermissionsForCameras.Count; ++i)
                    {
                        senderType = m_parentPermissionsForCameras[i];
                        if (!string.IsNullOrEmpty(groupId) && senderType != VCM_PermissionType.None)
                        {
                            // Unchecked parents are skipped, so their stored tags stay as they
                            // were.
                            if (IsPermissionTypeChecked(senderType))
                            {
                                System.Collections.ObjectModel.Collection<string> keywords = cameraTags.TagList;
                                // A null tag list becomes an empty one, which
                                // RefreshTagsForPermission and SetTagsToUniform display as the
                                // all-cameras text.
                                if (keywords == null)
                                {
                                    keywords = new System.Collections.ObjectModel.Collection<string>();
                                }
                                // parentPermissionId records the last parent whose enable call
                                // succeeded; its stored tags are what SetTagsToUniform shows
                                // afterwards.
                                if (m_configMngr.EnablePermissionForGroup(m_ssgId, senderType, groupId, keywords) == true)
                                {
                                    RefreshTagsForPermission(groupId, senderType);
                                    parentPermissionId = senderType;
                                }
                                // grab children
                                System.Collections.ObjectModel.Collection<VCM_PermissionType> childList = GetCheckedChildPermissions(senderType);
                                // Children receive the same list whatever the parent's enable
                                // result, so a checked Record now follows the tags chosen for Live
                                // viewing.
                                if (childList != null && childList.Count > 0)
                                {
                                    for (int j = 0; j < childList.Count; ++j)
                                    {
                                        m_configMngr.EnablePermissionForGroup(m_ssgId, childList[j], groupId, keywords);
                                    }
                                }
                            }
                        }
                    }

                    // no change has been made, don't update that
                    if (parentPermissionId != VCM_PermissionType.None)
                    {
                        // Copies that parent's stored tags, or the all-cameras text if there are
                        // none, into all three links, including those of unchecked parents.
                        SetTagsToUniform(groupId, parentPermissionId);
                    }
                }

                // restore topmost of the dialog
                m_rootParentWindow.TopMost = this;
            }
        }

        /// <summary>
        /// Returns the checked dependent permissions of one camera parent, read from the boxes
        /// rather than from the configuration: Control cameras, Send and receive audio and Record
        /// now under Live viewing; Extract video and Play recorded audio under Playback; Add and
        /// edit recording schedule under the schedule. Any other parent gives an empty collection,
        /// never null.
        /// </summary>
        private System.Collections.ObjectModel.Collection<VCM_PermissionType> GetCheckedChildPermissions(VCM_PermissionType parentType)
        {
            System.Collections.ObjectModel.Collection<VCM_PermissionType> permissions = new System.Collections.ObjectModel.Collection<VCM_PermissionType>();
            switch (parentType)
            {
                case VCM_PermissionType.LiveViewing:
                    if (IsPermissionTypeChecked(VCM_PermissionType.Control) == true)
                    {
                        permissions.Add(VCM_PermissionType.Control);
                    }
                    if (IsPermissionTypeChecked(VCM_PermissionType.SendReceiveAudio) == true)
                    {
                        permissions.Add(VCM_PermissionType.SendReceiveAudio);
                    }
                    if (IsPermissionTypeChecked(VCM_PermissionType.RecordNow) == true)
                    {
                        permissions.Add(VCM_PermissionType.RecordNow);
                    }
                    break;
                case VCM_PermissionType.PlaybackVideo:
                    if (IsPermissionTypeChecked(VCM_PermissionType.ExtractVideo) == true)
                    {
                        permissions.Add(VCM_PermissionType.ExtractVideo);
                    }
                    if (IsPermissionTypeChecked(VCM_PermissionType.PlayRecordedAudio) == true)
                    {
                        permissions.Add(VCM_PermissionType.PlayRecordedAudio);
                    }
                    break;
                case VCM_PermissionType.ViewRecordingSchedule:
                    if (IsPermissionTypeChecked(VCM_PermissionType.VCM_PermissionScheduleItem))
                    {
                        permissions.Add(VCM_PermissionType.VCM_PermissionScheduleItem);
                    }
                    break;
            }
            return permissions;
        }

        /// <summary>
        /// Same mapping as the sender checks in OnCameraTagsHyperlinkClicked, compared by
        /// reference; any other text block gives None.
        /// </summary>
        private VCM_PermissionType ConvertTextBlockToPermissionType(TextBlock sender)
        {
            if (sender == controlTextBlockAllCameras001)
            {
                return VCM_PermissionType.LiveViewing;
            }
            else if (sender == controlTextBlockAllCameras002)
            {
                return VCM_PermissionType.PlaybackVideo;
            }
            else if (sender == controlTextBlockAllCameras003)
            {
                return VCM_PermissionType.ViewRecordingSchedule;
            }
            return VCM_PermissionType.None;
        }

        /// <summary>
        /// Check the state of the corresponding permission type
        /// </summary>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        private bool IsPermissionTypeChecked(VCM_PermissionType permissionType)
        {
            // No box in the markup is three-state and the code only assigns true or false, so
            // IsChecked.Value is always set here. Types without a box, such as None, count as
            // unchecked.
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing: return this.controlCheckBoxLiveViewing.IsChecked.Value;
                case VCM_PermissionType.Control: return this.controlCheckBoxControlCameras.IsChecked.Value;
                case VCM_PermissionType.SendReceiveAudio: return this.controlCheckBoxSendRecvAudio.IsChecked.Value;
                case VCM_PermissionType.RecordNow: return this.controlCheckBoxRecordNow.IsChecked.Value;
                case VCM_PermissionType.VCM_PERM_EDITCAMERA: return this.controlCheckBoxEditCamProperties.IsChecked.Value;
                case VCM_PermissionType.PlaybackVideo: return this.controlCheckBoxPlaybackVideo.IsChecked.Value;
                case VCM_PermissionType.ExtractVideo: return this.controlCheckBoxExtractVideo.IsChecked.Value;
                case VCM_PermissionType.PlayRecordedAudio: return this.controlCheckBoxPlayRecordedAudio.IsChecked.Value;
                case VCM_PermissionType.ViewSharedLayouts: return this.controlCheckBoxViewSharedLayouts.IsChecked.Value;
                case VCM_PermissionType.AddEditSharedLayouts: return this.controlCheckBoxAddEditSharedLayouts.IsChecked.Value;
                case VCM_PermissionType.ViewRecordingSchedule: return this.controlCheckBoxViewRecSched.IsChecked.Value;
                case VCM_PermissionType.VCM_PermissionScheduleItem: return this.controlCheckBoxAddEditRecSched.IsChecked.Value;

                case VCM_PermissionType.ViewViewerSettings: return this.controlCheckBoxViewViewerSettings.IsChecked.Value;
                case VCM_PermissionType.EditViewerSettings: return this.controlCheckBoxEditViewerSettings.IsChecked.Value;
                case VCM_PermissionType.EditViewerPlugins: return this.controlCheckBoxEditViewerPlugins.IsChecked.Value;
                case VCM_PermissionType.ViewSSGSettings: return this.controlCheckBoxViewSSGSettings.IsChecked.Value;
                case VCM_PermissionType.EditSSGSettings: return this.controlCheckBoxEditSSGSettings.IsChecked.Value;
                case VCM_PermissionType.AddRemovePlugins: return this.controlCheckBoxAddRemovePlugins.IsChecked.Value;
                case VCM_PermissionType.BackupSchedules: return this.controlCheckBoxBackupSchedules.IsChecked.Value;
                case VCM_PermissionType.EditUsersAndGroups: return this.controlCheckBoxUsersAndGroups.IsChecked.Value;

                default:
                    return false;
            }
        }

        #region event handlers

        /// <summary>
        /// The AddGroup dialog's result is not used; the Add button is evaluated again only when
        /// the config manager reports an Added or Removed group.
        /// </summary>
        private void OnAddGroupClick(object sender, RoutedEventArgs e)
        {
            if (this.m_ssgObj != null)
            {
                string ssgId = this.m_ssgObj.SelectSingleNode("ID").InnerText;
                AddGroup addGroup = new AddGroup(ssgId);
                LaunchConfigChildModalWindow(addGroup);

                // restore topmost of the dialog
                m_rootParentWindow.TopMost = this;
            }
        }

        /// <summary>
        /// Renames the selected group through EditGroup, prefilled with the current name. On OK the
        /// name is read again from the same bound node, so the header becomes the MsgPermissionsFor
        /// text followed by, for example, Night shift: if the dialog changed that node.
        /// </summary>
        private void OnEditGroupClick(object sender, RoutedEventArgs e)
        {
            XmlElement selectedGroup = this.controlListBoxGroupName.SelectedItem as XmlElement;
            if (selectedGroup != null && this.m_ssgObj != null)
            {
                string ssgId = this.m_ssgObj.SelectSingleNode("ID").InnerText;
                string groupId = selectedGroup.SelectSingleNode("ID").InnerText;
                string groupName = selectedGroup.SelectSingleNode("GroupName").InnerText;

                EditGroup editGroup = new EditGroup(ssgId, groupId);
                editGroup.controlTextBoxGroupName.Text = groupName;
                if (LaunchConfigChildModalWindow(editGroup) == true)
                {
                    // update the display
                    XmlNode groupNameNode = selectedGroup.SelectSingleNode("GroupName");
                    // An empty or missing name leaves the header as it was.
                    if (groupNameNode != null && !string.IsNullOrEmpty(groupNameNode.InnerText))
                    {
                        controlTextBlockPermissions.Text = Application.Current.FindResource("MsgPermissionsFor") + groupNameNode.InnerText + ":";
                    }
                }

                // restore topmost of the dialog
                m_rootParentWindow.TopMost = this;
            }
        }

        /// <summary>
        /// Refuses removal for the Administrator and Operator ids and for any group a user of this
        /// server group still belongs to; otherwise a clone of the selected node, not the bound
        /// list item itself, is handed to DeleteFromConfig together with the server group ID.
        /// </summary>
        private void OnRemoveGroupClick(object sender, RoutedEventArgs e)
        {
            XmlNode selectedGroup = this.controlListBoxGroupName.SelectedItem as XmlNode;
            if (selectedGroup != null && this.m_ssgObj != null)
            {
                string groupId = selectedGroup.SelectSingleNode("ID").InnerText;
                string msg;

                //make sure that admin and op cant be removed
                if (String.Compare(groupId, this.m_adminId) == 0 || String.Compare(groupId, this.m_operatorId) == 0)
                {
                    msg = string.Format((string)Application.Current.FindResource("MsgErrCannotRemoveAdminOrOperator"));

                    MessageBox.Show(
                        msg,
                        (string)Application.Current.FindResource("MsgProductName"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                }
                else if (CanRemoveGroup(groupId))
                {
                    string ssgId = this.m_ssgObj.SelectSingleNode("ID").InnerText;
                    VCM_ConfigMngr configMngr = VCM_ConfigMngr.GetInstance();

                    XmlNode groupNode = selectedGroup.Clone();
                    configMngr.DeleteFromConfig(ssgId, groupNode);
                }
                else
                {
                    string error = selectedGroup.SelectSingleNode("GroupName").InnerText;
                    // The group's name is passed as the first format argument of the error text.
                    msg = string.Format((string)Application.Current.FindResource("MsgCantRemoveGroupError"), error);

                    MessageBox.Show(
                        msg,
                        (string)Application.Current.FindResource("MsgProductName"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Switching a group to partial control enables the panel, then resets the boxes to the
        /// operator default set; each box that changes raises Checked or Unchecked, which writes
        /// that change because m_isSelectionChanged is false here. SetTagsForPartial then clears
        /// the tags of all three camera parents. Setting this radio button in code raises no Click,
        /// so this handler runs only for user clicks.
        /// </summary>
        private void OnPartialControlClick(object sender, RoutedEventArgs e)
        {
            controlStackPanelGroup.IsEnabled = true;

            // With no group selected only the panel is enabled and nothing is written.
            if (m_isInitialized && controlListBoxGroupName.SelectedIndex != -1)
            {
                XmlNode selectedListItem = controlListBoxGroupName.SelectedItem as XmlNode;
                if (selectedListItem != null)
                {
                    // get the ID from the selection
                    XmlNode groupIdNode = selectedListItem.SelectSingleNode("ID");
                    if (groupIdNode != null)
                    {
                        string groupId = groupIdNode.InnerText;

                        // reset all permissions that are parents to go along with restrictions or enabled/disabled state
                        SetPartialControlPermissions();
                        // Runs after the defaults so the parents are already checked and their
                        // checked children can be found; every parent and those children are
                        // stored with an empty list, shown as all cameras.
                        SetTagsForPartial(groupId);
                        // Unlocks each dependent box only when its parent is checked, matching the
                        // defaults just set.
                        SetPermissionItemsEnabledCondition();

                        // set hyperlink state based checked state of owner
                        EnableDisableHyperlinks(this.controlCheckBoxLiveViewing.IsChecked.Value,
                            VCM_PermissionType.LiveViewing);
                        EnableDisableHyperlinks(this.controlCheckBoxPlaybackVideo.IsChecked.Value,
                            VCM_PermissionType.PlaybackVideo);
                        EnableDisableHyperlinks(this.controlCheckBoxViewRecSched.IsChecked.Value,
                            VCM_PermissionType.ViewRecordingSchedule);
                    }
                }
            }
        }

        /// <summary>
        /// Enables each camera parent with a fresh empty tag list and gives its checked children
        /// the same empty list, whether or not the parent's call succeeded. Example: Live viewing
        /// with Control cameras checked leaves both stored without tags and the first link showing
        /// all cameras.
        /// </summary>
        private void SetTagsForPartial(string groupId)
        {
            for (int i = 0; i < m_parentPermissionsForCameras.Count; ++i)
            {
                System.Collections.ObjectModel.Collection<string> keywords = new System.Collections.ObjectModel.Collection<string>();
                if (this.m_configMngr.EnablePermissionForGroup(m_ssgId, m_parentPermissionsForCameras[i],
                    groupId, keywords) == true)
                {
                    RefreshTagsForPermission(groupId, m_parentPermissionsForCameras[i]);
                }
                // grab children
                System.Collections.ObjectModel.Collection<VCM_PermissionType> childList = GetCheckedChildPermissions(m_parentPermissionsForCameras[i]);
                if (childList != null && childList.Count > 0)
                {
                    for (int j = 0; j < childList.Count; ++j)
                    {
                        m_configMngr.EnablePermissionForGroup(m_ssgId, childList[j], groupId, keywords);
                    }
                }
            }

        }

        /// <summary>
        /// Each dependent box is enabled only while the box above it is checked, down three levels
        /// in the settings chains: Edit camera properties needs Edit server settings checked, and
        /// that box needs View server settings. Only IsEnabled changes, so nothing is written to
        /// the configuration.
        /// </summary>
        private void SetPermissionItemsEnabledCondition()
        {
            this.controlCheckBoxControlCameras.IsEnabled = this.controlCheckBoxLiveViewing.IsChecked.Value;
            this.controlCheckBoxSendRecvAudio.IsEnabled = this.controlCheckBoxLiveViewing.IsChecked.Value;
            this.controlCheckBoxRecordNow.IsEnabled = this.controlCheckBoxLiveViewing.IsChecked.Value;

            this.controlCheckBoxExtractVideo.IsEnabled = this.controlCheckBoxPlaybackVideo.IsChecked.Value;
            this.controlCheckBoxPlayRecordedAudio.IsEnabled = this.controlCheckBoxPlaybackVideo.IsChecked.Value;

            this.controlCheckBoxAddEditSharedLayouts.IsEnabled = this.controlCheckBoxViewSharedLayouts.IsChecked.Value;
            this.controlCheckBoxAddEditRecSched.IsEnabled = this.controlCheckBoxViewRecSched.IsChecked.Value;

            this.controlCheckBoxEditViewerSettings.IsEnabled = this.controlCheckBoxViewViewerSettings.IsChecked.Value;
            this.controlCheckBoxEditViewerPlugins.IsEnabled = this.controlCheckBoxEditViewerSettings.IsChecked.Value;

            this.controlCheckBoxEditSSGSettings.IsEnabled = this.controlCheckBoxViewSSGSettings.IsChecked.Value;
            this.controlCheckBoxEditCamProperties.IsEnabled = this.controlCheckBoxEditSSGSettings.IsChecked.Value;
            this.controlCheckBoxAddRemovePlugins.IsEnabled = this.controlCheckBoxEditSSGSettings.IsChecked.Value;
            this.controlCheckBoxBackupSchedules.IsEnabled = this.controlCheckBoxEditSSGSettings.IsChecked.Value;
            this.controlCheckBoxUsersAndGroups.IsEnabled = this.controlCheckBoxEditSSGSettings.IsChecked.Value;
        }

        /// <summary>
        /// Greys or restores one parent's link to match that parent's checked state.
        /// </summary>
        private void EnableDisableHyperlinks(bool isChecked, VCM_PermissionType permission)
        {
            if (isChecked == false)
            {
                DisableHyperlink(permission);
            }
            else
            {
                EnableHyperlink(permission);
            }
        }

        /// <summary>
        /// Locks the panel, checks every box and then makes sure the configuration holds every
        /// permission enabled without tags. With a group selected and writes allowed, each box that
        /// flips to checked is written by OnCheckedPermission first; SetFullControl covers whatever
        /// is still disabled or restricted. Also called with null arguments when the selection is
        /// cleared, where m_isSelectionChanged is true and no group id exists, so nothing is
        /// written.
        /// </summary>
        private void OnFullControlClick(object sender, RoutedEventArgs e)
        {
            controlStackPanelGroup.IsEnabled = false;

            // set all permissions
            RefreshPermissionsListForAdmin();

            SetFullControl();
        }

        /// <summary>
        /// A toggle raises Checked or Unchecked before Click, so the parent's own permission is
        /// already written when this runs. Unchecking it then clears the three children in code,
        /// and their Unchecked events disable those permissions too.
        /// </summary>
        private void OnLiveViewingClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxLiveViewing.IsChecked.Value;
            controlCheckBoxControlCameras.IsEnabled = isChecked;
            controlCheckBoxSendRecvAudio.IsEnabled = isChecked;
            controlCheckBoxRecordNow.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxControlCameras.IsChecked = false;
                this.controlCheckBoxSendRecvAudio.IsChecked = false;
                this.controlCheckBoxRecordNow.IsChecked = false;
            }
        }

        /// <summary>
        /// Same cascade as for live viewing, applied to Extract video and Play recorded audio.
        /// </summary>
        private void OnPlaybackVideoClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxPlaybackVideo.IsChecked.Value;
            controlCheckBoxExtractVideo.IsEnabled = isChecked;
            controlCheckBoxPlayRecordedAudio.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxExtractVideo.IsChecked = false;
                this.controlCheckBoxPlayRecordedAudio.IsChecked = false;
            }
        }

        /// <summary>
        /// Keeps Add and edit shared layouts usable only while viewing shared layouts is allowed,
        /// clearing it otherwise.
        /// </summary>
        private void OnViewSharedLayoutsClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxViewSharedLayouts.IsChecked.Value;
            controlCheckBoxAddEditSharedLayouts.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxAddEditSharedLayouts.IsChecked = false;
            }
        }

        /// <summary>
        /// Keeps Add and edit recording schedule usable only while viewing the schedule is allowed,
        /// clearing it otherwise.
        /// </summary>
        private void OnViewRecSchedClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxViewRecSched.IsChecked.Value;
            controlCheckBoxAddEditRecSched.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxAddEditRecSched.IsChecked = false;
            }
        }

        /// <summary>
        /// Clearing Edit viewer settings in code does not raise its Click, so its own child, Edit
        /// viewer plug-ins, is locked and cleared explicitly here.
        /// </summary>
        private void OnViewViewerSettingsClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxViewViewerSettings.IsChecked.Value;
            controlCheckBoxEditViewerSettings.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxEditViewerSettings.IsChecked = false;
                this.controlCheckBoxEditViewerPlugins.IsEnabled = false;
                this.controlCheckBoxEditViewerPlugins.IsChecked = false;
            }
        }

        /// <summary>
        /// Clearing Edit viewer plug-ins raises its Unchecked event, which disables that
        /// permission.
        /// </summary>
        private void OnEditViewerSettingsClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxEditViewerSettings.IsChecked.Value;
            controlCheckBoxEditViewerPlugins.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxEditViewerPlugins.IsChecked = false;
            }
        }

        /// <summary>
        /// Handles two levels: Edit server settings and, because its Click does not fire on a
        /// change made in code, the four boxes below it as well.
        /// </summary>
        private void OnViewSSGSettingsClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxViewSSGSettings.IsChecked.Value;
            controlCheckBoxEditSSGSettings.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxEditSSGSettings.IsChecked = false;
                this.controlCheckBoxEditCamProperties.IsEnabled = false;
                this.controlCheckBoxBackupSchedules.IsEnabled = false;
                this.controlCheckBoxUsersAndGroups.IsEnabled = false;
                this.controlCheckBoxAddRemovePlugins.IsEnabled = false;

                this.controlCheckBoxEditCamProperties.IsChecked = false;
                this.controlCheckBoxBackupSchedules.IsChecked = false;
                this.controlCheckBoxUsersAndGroups.IsChecked = false;
                this.controlCheckBoxAddRemovePlugins.IsChecked = false;
            }
        }

        /// <summary>
        /// Keeps the four server-level children in step with Edit server settings; when it is
        /// unchecked each child is cleared, and each clear disables its permission through
        /// OnUncheckedPermission.
        /// </summary>
        private void OnEditSSGSettingsClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = this.controlCheckBoxEditSSGSettings.IsChecked.Value;
            controlCheckBoxEditCamProperties.IsEnabled = isChecked;
            controlCheckBoxBackupSchedules.IsEnabled = isChecked;
            controlCheckBoxUsersAndGroups.IsEnabled = isChecked;
            controlCheckBoxAddRemovePlugins.IsEnabled = isChecked;
            if (isChecked == false)
            {
                this.controlCheckBoxEditCamProperties.IsChecked = false;
                this.controlCheckBoxBackupSchedules.IsChecked = false;
                this.controlCheckBoxUsersAndGroups.IsChecked = false;
                this.controlCheckBoxAddRemovePlugins.IsChecked = false;
            }
        }

        #endregion event handlers

        /// <summary>
        /// Accepts a GroupObject only when the first StorageServerGroupObject under the same parent
        /// has this window's server group ID, which hides groups of other configurations. Items
        /// whose parent has no such ID keep the default Accepted value of true, and any exception
        /// is swallowed with the same result.
        /// </summary>
        private void FilterGroupsBySSG(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement groupNode = e.Item as XmlElement;
                XmlNode ssgParentObj;
                XmlNode ssgIdNode = null;

                // get the ssg.id in the group propery sheet , we need its ssg id
                string ssgId = m_ssgObj.SelectSingleNode("ID").InnerText;

                if (groupNode != null)
                {
                    // Only the filter of m_srcViewGroups is handled; for any other sender
                    // ssgIdNode stays null and the item keeps the default.
                    if (sender.Equals(m_srcViewGroups))
                    {
                        ssgParentObj = groupNode.ParentNode;
                        ssgIdNode = ssgParentObj.SelectSingleNode("StorageServerGroupObject" + "/" + "ID");
                    }

                    if (ssgIdNode != null)
                    {
                        if (String.Compare(ssgIdNode.InnerText, ssgId) == 0)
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

        /// <summary>
        /// Scans the BelongsTo group IDs of every UserObject beside the server group element; one
        /// exact match blocks removal. Example: if users list IDs 3 and 7, groups 3 and 7 cannot be
        /// removed but group 5 can; with no users the result is always true.
        /// </summary>
        private bool CanRemoveGroup(string groupId)
        {
            XmlNode ssgParentObj = m_ssgObj.ParentNode;

            // get the ids of all groups that users are members of
            XmlNodeList t = ssgParentObj.SelectNodes("UserObject/BelongsTo/GroupObject/ID");

            // compare the id against the selected group
            if (t != null)
            {
                for (int i = 0; i < t.Count; i++)
                {
                    string id = t[i].InnerText;
                    if (String.Compare(groupId, id) == 0)
                    {
                        // cant delete the groups someone is a member of
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region Display permission items based on group selection

        /// <summary>
        /// Loads the selected group into the panel while m_isSelectionChanged is true, so box
        /// changes made by loading never reach the configuration. Administrator is shown as full
        /// control and Operator with the fixed partial set, both read-only; any other group is read
        /// from the configuration and is editable unless the user logged in to this server group
        /// belongs to it. With no selection the controls are locked and the panel is reset to full
        /// control.
        /// </summary>
        private void OnGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_isSelectionChanged = true;
            if (m_isInitialized && controlListBoxGroupName.SelectedIndex != -1)
            {
                XmlNode selectedListItem = controlListBoxGroupName.SelectedItem as XmlNode;
                if (selectedListItem != null)
                {
                    XmlNode groupNameNode = selectedListItem.SelectSingleNode("GroupName");
                    XmlNode groupIdNode = selectedListItem.SelectSingleNode("ID");
                    if (groupNameNode != null && groupIdNode != null)
                    {
                        string groupName = groupNameNode.InnerText;   // the select group name

                        // fill the permissions header
                        controlTextBlockPermissions.Text = Application.Current.FindResource("MsgPermissionsFor") + groupName + ":";

                        if (!string.IsNullOrEmpty(groupName))
                        {
                            // The built-in groups are recognised by their exact names here,
                            // whereas removal protection compares their IDs.
                            if (groupName.Equals("Administrator") || groupName.Equals("Operator"))
                            {
                                // select the appropriate radio button based on user
                                if (groupName.Equals("Administrator"))
                                {
                                    // Setting IsChecked in code raises no Click, so the matching
                                    // refresh is called directly.
                                    controlRadioButtonFullControl.IsChecked = true;

                                    //for admin and op refresh all permissions since they have hardcoded values
                                    RefreshPermissionsListForAdmin();
                                }
                                else
                                {
                                    controlRadioButtonPartialControl.IsChecked = true;

                                    //for admin and op refresh all permissions since they have hardcoded values
                                    RefreshPermissionsListForOperator();
                                }

                                // these groups' permissions cannot be edited
                                EnableDisablePermissionControls(false);
                            }
                            else
                            {
                                // Computed before the refresh; the controls are unlocked only when
                                // it is true.
                                bool usrNotInSameGrp = UserNotMemberOfSelectedGroup(groupName);
                                // update the permissions for the group - update radio button state
                                RefreshPermissionsList(groupIdNode.InnerText);
                                // Runs after RefreshPermissionsList because it reads the radio
                                // button the refresh has just chosen.
                                EnableDisablePermissionControls(usrNotInSameGrp);
                            }
                        }
                    }
                }
            }
            else
            {
                // nothing is selected in the list reset everything
                EnableDisablePermissionControls(false);
                // OnFullControlClick is called by hand because setting the radio button in code
                // raises no Click; with no group selected it only resets the boxes.
                controlRadioButtonFullControl.IsChecked = true; // matches what we do w/ no selection
                OnFullControlClick(null, null);
            }
            // Cleared on every path, so later user toggles write again.
            this.m_isSelectionChanged = false;
        }

        /// <summary>
        /// Locks or unlocks Edit, Remove, both radio buttons and the panel; the panel is usable
        /// only when editing is allowed and partial control is selected. Links then follow their
        /// parent boxes when the panel is usable and are greyed otherwise. Example: an editable
        /// group in full control gets enabled buttons and radio buttons but a locked panel with
        /// grey links.
        /// </summary>
        private void EnableDisablePermissionControls(bool isEnabled)
        {
            bool isFullControlChecked = this.controlRadioButtonFullControl.IsChecked.Value;
            this.controlButtonEdit001.IsEnabled = isEnabled;
            this.controlButtonRemove001.IsEnabled = isEnabled;
            this.controlRadioButtonFullControl.IsEnabled = isEnabled;
            this.controlRadioButtonPartialControl.IsEnabled = isEnabled;
            this.controlStackPanelGroup.IsEnabled = isEnabled && !isFullControlChecked;
            if (isEnabled == true && !isFullControlChecked)
            {
                // we want to restore the hyperlinks to usable state since permission can be edited
                EnableDisableHyperlinks(this.controlCheckBoxLiveViewing.IsChecked.Value,
                    VCM_PermissionType.LiveViewing);
                EnableDisableHyperlinks(this.controlCheckBoxPlaybackVideo.IsChecked.Value,
                    VCM_PermissionType.PlaybackVideo);
                EnableDisableHyperlinks(this.controlCheckBoxViewRecSched.IsChecked.Value,
                    VCM_PermissionType.ViewRecordingSchedule);
            }
            else
            {
                DisableHyperlink(VCM_PermissionType.LiveViewing);
                DisableHyperlink(VCM_PermissionType.PlaybackVideo);
                DisableHyperlink(VCM_PermissionType.ViewRecordingSchedule);
            }
        }

        /// <summary>
        /// Asks the server communication manager for the user logged in to this server group and
        /// returns false when the config manager places that user in the named group, so the group
        /// a user belongs to is shown read-only.
        /// </summary>
        private bool UserNotMemberOfSelectedGroup(string groupname)
        {
            bool displayEdit = true;
            SSC_SSGCommMngr scm = SSC_SSGCommMngr.GetInstance();

            //get the current logged in user
            string user = scm.GetSSGUser(this.m_ssgId);

            //get the list of groups the selected user belongs to
            if (this.m_configMngr.IsUserInSameGroup(user, groupname))
            {
                displayEdit = false;
            }

            return displayEdit;
        }

        /// <summary>
        /// Checks all twenty boxes and shows all cameras on every link. The links are greyed after
        /// the boxes are checked, because checking a parent while writes are allowed runs
        /// OnCheckedPermission, which enables that parent's link.
        /// </summary>
        private void RefreshPermissionsListForAdmin()
        {
            controlCheckBoxLiveViewing.IsChecked = true;
            controlCheckBoxControlCameras.IsChecked = true;
            controlCheckBoxSendRecvAudio.IsChecked = true;
            controlCheckBoxRecordNow.IsChecked = true;

            controlCheckBoxPlaybackVideo.IsChecked = true;
            controlCheckBoxExtractVideo.IsChecked = true;
            controlCheckBoxPlayRecordedAudio.IsChecked = true;

            controlCheckBoxViewSharedLayouts.IsChecked = true;
            controlCheckBoxAddEditSharedLayouts.IsChecked = true;

            controlCheckBoxViewRecSched.IsChecked = true;
            controlCheckBoxAddEditRecSched.IsChecked = true;

            controlCheckBoxViewViewerSettings.IsChecked = true;
            controlCheckBoxEditViewerSettings.IsChecked = true;
            controlCheckBoxEditViewerPlugins.IsChecked = true;

            controlCheckBoxViewSSGSettings.IsChecked = true;
            controlCheckBoxEditSSGSettings.IsChecked = true;
            controlCheckBoxEditCamProperties.IsChecked = true;
            controlCheckBoxAddRemovePlugins.IsChecked = true;
            controlCheckBoxBackupSchedules.IsChecked = true;
            controlCheckBoxUsersAndGroups.IsChecked = true;

            this.DisableHyperlink(VCM_PermissionType.LiveViewing);
            this.DisableHyperlink(VCM_PermissionType.PlaybackVideo);
            this.DisableHyperlink(VCM_PermissionType.ViewRecordingSchedule);

            // set the tag all cameras (this should only show a string)
            controlTextBlockAllCameras001.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
            controlTextBlockAllCameras002.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
            controlTextBlockAllCameras003.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
        }

        /// <summary>
        /// Shows the fixed operator set and greys the links after SetPartialControlPermissions,
        /// which leaves their text at all cameras.
        /// </summary>
        private void RefreshPermissionsListForOperator()
        {
            SetPartialControlPermissions();

            // disable hyperlinks (but preserve state)
            this.DisableHyperlink(VCM_PermissionType.LiveViewing);
            this.DisableHyperlink(VCM_PermissionType.PlaybackVideo);
            this.DisableHyperlink(VCM_PermissionType.ViewRecordingSchedule);
        }

        /// <summary>
        /// Configures the check boxes for partial control on all cameras.
        /// </summary>
        private void SetPartialControlPermissions()
        {
            // Live viewing, playback and their children are on, plus viewing shared layouts, the
            // recording schedule and viewer settings; every add, edit and server-level permission
            // is off. Each box that changes raises Checked or Unchecked, so outside a selection
            // load these assignments are written to the configuration.
            controlCheckBoxLiveViewing.IsChecked = true;
            controlCheckBoxControlCameras.IsChecked = true;
            controlCheckBoxSendRecvAudio.IsChecked = true;
            controlCheckBoxRecordNow.IsChecked = true;

            controlCheckBoxPlaybackVideo.IsChecked = true;
            controlCheckBoxExtractVideo.IsChecked = true;
            controlCheckBoxPlayRecordedAudio.IsChecked = true;

            controlCheckBoxViewSharedLayouts.IsChecked = true;
            controlCheckBoxAddEditSharedLayouts.IsChecked = false;

            controlCheckBoxViewRecSched.IsChecked = true;
            controlCheckBoxAddEditRecSched.IsChecked = false;

            controlCheckBoxViewViewerSettings.IsChecked = true;
            controlCheckBoxEditViewerSettings.IsChecked = false;
            controlCheckBoxEditViewerPlugins.IsChecked = false;

            controlCheckBoxViewSSGSettings.IsChecked = false;
            controlCheckBoxEditSSGSettings.IsChecked = false;
            controlCheckBoxEditCamProperties.IsChecked = false;
            controlCheckBoxAddRemovePlugins.IsChecked = false;
            controlCheckBoxBackupSchedules.IsChecked = false;
            controlCheckBoxUsersAndGroups.IsChecked = false;

            // set the tag all cameras (this should only show a string)
            controlTextBlockAllCameras001.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
            controlTextBlockAllCameras002.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
            controlTextBlockAllCameras003.Text = Application.Current.FindResource("stringConstantAllCameras").ToString();
        }

        /// <summary>
        /// Rebuilds the whole panel from the configuration: full control is chosen only when every
        /// permission is enabled and none is restricted, each box mirrors HasPermissionForGroup,
        /// and each dependent box is enabled only while its parent is checked. An empty group id
        /// leaves everything unchanged. Outside a selection load the box changes made here raise
        /// the permission handlers, which write back the values just read.
        /// </summary>
        private void RefreshPermissionsList(string groupId)
        {
            if (!string.IsNullOrEmpty(groupId))
            {
                // set the full radiobutton for this configuration
                if (m_configMngr.AreAllPermissionsEnabled(m_ssgId, groupId) &&
                    m_configMngr.AreAllPermissionsNotRestricted(m_ssgId, groupId))
                {
                    this.controlRadioButtonFullControl.IsChecked = true;
                }
                else
                {
                    this.controlRadioButtonPartialControl.IsChecked = true;
                }

                this.controlCheckBoxLiveViewing.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.LiveViewing);
                this.controlCheckBoxControlCameras.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.Control);
                this.controlCheckBoxSendRecvAudio.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.SendReceiveAudio);
                this.controlCheckBoxRecordNow.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.RecordNow);

                bool isLiveView = this.controlCheckBoxLiveViewing.IsChecked.Value;

                this.controlCheckBoxControlCameras.IsEnabled = isLiveView;
                this.controlCheckBoxSendRecvAudio.IsEnabled = isLiveView;
                this.controlCheckBoxRecordNow.IsEnabled = isLiveView;

                this.controlCheckBoxPlaybackVideo.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.PlaybackVideo);
                this.controlCheckBoxExtractVideo.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.ExtractVideo);
                this.controlCheckBoxPlayRecordedAudio.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.PlayRecordedAudio);

                bool isPlaybackVideo = this.controlCheckBoxPlaybackVideo.IsChecked.Value;

                this.controlCheckBoxExtractVideo.IsEnabled = isPlaybackVideo;
                this.controlCheckBoxPlayRecordedAudio.IsEnabled = isPlaybackVideo;

                this.controlCheckBoxViewSharedLayouts.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.ViewSharedLayouts);
                this.controlCheckBoxAddEditSharedLayouts.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.AddEditSharedLayouts);
                this.controlCheckBoxAddEditSharedLayouts.IsEnabled = this.controlCheckBoxViewSharedLayouts.IsChecked.Value;

                this.controlCheckBoxViewRecSched.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.ViewRecordingSchedule);
                this.controlCheckBoxAddEditRecSched.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.VCM_PermissionScheduleItem);
                this.controlCheckBoxAddEditRecSched.IsEnabled = this.controlCheckBoxViewRecSched.IsChecked.Value;

                this.controlCheckBoxViewViewerSettings.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.ViewViewerSettings);
                this.controlCheckBoxEditViewerSettings.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.EditViewerSettings);
                this.controlCheckBoxEditViewerSettings.IsEnabled = this.controlCheckBoxViewViewerSettings.IsChecked.Value;
                this.controlCheckBoxEditViewerPlugins.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.EditViewerPlugins);
                this.controlCheckBoxEditViewerPlugins.IsEnabled = this.controlCheckBoxEditViewerSettings.IsChecked.Value;

                this.controlCheckBoxViewSSGSettings.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.ViewSSGSettings);
                this.controlCheckBoxEditSSGSettings.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.EditSSGSettings);

                this.controlCheckBoxEditCamProperties.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.VCM_PERM_EDITCAMERA);
                this.controlCheckBoxAddRemovePlugins.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.AddRemovePlugins);
                this.controlCheckBoxBackupSchedules.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.BackupSchedules);
                this.controlCheckBoxUsersAndGroups.IsChecked = m_configMngr.HasPermissionForGroup(m_ssgId, groupId, VCM_PermissionType.EditUsersAndGroups);

                // Edit server settings depends on View server settings, while its four children
                // depend on Edit server settings being checked, not on View.
                controlCheckBoxEditSSGSettings.IsEnabled = this.controlCheckBoxViewSSGSettings.IsChecked.Value;
                bool isEditSSGSettings = this.controlCheckBoxEditSSGSettings.IsChecked.Value;

                this.controlCheckBoxEditCamProperties.IsEnabled = isEditSSGSettings;
                this.controlCheckBoxAddRemovePlugins.IsEnabled = isEditSSGSettings;
                this.controlCheckBoxBackupSchedules.IsEnabled = isEditSSGSettings;
                this.controlCheckBoxUsersAndGroups.IsEnabled = isEditSSGSettings;

                // refresh tags for parent permissions
                RefreshTagsForPermission(groupId, VCM_PermissionType.LiveViewing);
                RefreshTagsForPermission(groupId, VCM_PermissionType.PlaybackVideo);
                RefreshTagsForPermission(groupId, VCM_PermissionType.ViewRecordingSchedule);
                // Each link was drawn from its own stored tags; this collapses them to one shared
                // text, as the tag dialog applies one list to all parents.
                SetTagsToUniform();
            }
        }

        /// <summary>
        /// Display only: when the three link texts differ, the first that is not the all-cameras
        /// text, checked in the order Live viewing, Playback, schedule, is copied to all three.
        /// Since they are not all equal, at least one differs from the all-cameras text, so result
        /// is always replaced before use. Example: all cameras, Lobby, all cameras becomes Lobby on
        /// all three.
        /// </summary>
        private void SetTagsToUniform()
        {
            // if all uniform, don't do anything
            string result = string.Empty;
            if (string.Compare(controlTextBlockAllCameras001.Text, controlTextBlockAllCameras002.Text) == 0 &&
                string.Compare(controlTextBlockAllCameras001.Text, controlTextBlockAllCameras003.Text) == 0)
            {
                return;
            }

            // determine which one is not all cameras
            if (string.Compare(controlTextBlockAllCameras001.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
            {
                result = controlTextBlockAllCameras001.Text;
            }
            else if (string.Compare(controlTextBlockAllCameras002.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
            {
                result = controlTextBlockAllCameras002.Text;
            }
            else if (string.Compare(controlTextBlockAllCameras003.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
            {
                result = controlTextBlockAllCameras003.Text;
            }

            // set all textblocks as such
            controlTextBlockAllCameras001.Text = result;
            controlTextBlockAllCameras002.Text = result;
            controlTextBlockAllCameras003.Text = result;
        }

        /// <summary>
        /// Shows one permission's stored tags on all three links, joined with commas, or the
        /// all-cameras text when none are stored.
        /// </summary>
        private void SetTagsToUniform(string groupId, VCM_PermissionType permission)
        {
            System.Collections.ObjectModel.Collection<string> keywords = m_configMngr.GetTagsOfPermission(m_ssgId, groupId, permission);
            string result = ConvertKeywordsToSingleString(keywords);
            if (string.IsNullOrEmpty(result))
            {
                result = Application.Current.FindResource("stringConstantAllCameras").ToString();
            }

            // set all textblocks as such
            controlTextBlockAllCameras001.Text = result;
            controlTextBlockAllCameras002.Text = result;
            controlTextBlockAllCameras003.Text = result;
        }

        /// <summary>
        /// Refresh the camera restrictions based on permission type
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="permissionType"></param>
        private void RefreshTagsForPermission(string groupId, VCM_PermissionType permissionType)
        {
            // Converts the permission to its enum name so the window's own calls and the config
            // manager callback, which passes names, share one lookup.
            if (!string.IsNullOrEmpty(groupId))
            {
                RefreshTagsForPermission(groupId, permissionType.ToString());
            }
        }

        /// <summary>
        /// Joins the stored tags and writes them to the link of the named parent, using the
        /// all-cameras text for an empty list. Names other than the three parents, such as
        /// RecordNow, change nothing, and a null tag list leaves the text alone.
        /// </summary>
        private void RefreshTagsForPermission(string groupId, string permissionType)
        {
            if (!string.IsNullOrEmpty(groupId))
            {
                System.Collections.ObjectModel.Collection<string> keywords = m_configMngr.GetTagsOfPermission(m_ssgId, groupId, permissionType);
                if (keywords != null)
                {
                    string tags = ConvertKeywordsToSingleString(keywords);
                    if (tags != null)
                    {
                        if (string.Compare(tags, string.Empty) == 0)
                        {
                            tags = Application.Current.FindResource("stringConstantAllCameras").ToString();
                        }

                        // Matching is on the exact enum name; PlaybackVideo, for example, selects
                        // the second link.
                        if (permissionType.Equals(VCM_PermissionType.LiveViewing.ToString()))
                        {
                            controlTextBlockAllCameras001.Text = tags;
                        }
                        else if (permissionType.Equals(VCM_PermissionType.PlaybackVideo.ToString()))
                        {
                            controlTextBlockAllCameras002.Text = tags;
                        }
                        else if (permissionType.Equals(VCM_PermissionType.ViewRecordingSchedule.ToString()))
                        {
                            controlTextBlockAllCameras003.Text = tags;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trims each tag and joins them with a comma and a space, with no trailing separator: {
        /// Lobby , Dock} gives Lobby, Dock. An empty collection gives the empty string, which
        /// callers turn into the all-cameras text.
        /// </summary>
        private string ConvertKeywordsToSingleString(System.Collections.ObjectModel.Collection<string> keywords)
        {
            string tags = string.Empty;
            for (int i = 0; i < keywords.Count; ++i)
            {
                if (i == (keywords.Count - 1))
                {
                    // do not add a comma
                    tags += keywords[i].Trim();
                }
                else
                {
                    tags += keywords[i].Trim() + ", ";
                }
            }
            return tags;
        }

        /// <summary>
        /// Determine if the permission to be enabled should have keyword definitions attached to it (such that
        /// operators can't get full access)
        /// </summary>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        private bool HasKeywordRestrictions(VCM_PermissionType permissionType)
        {
            // True for the three camera parents and their children, the same types for which
            // GetKeywordsFromUI reads a link.
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing: return true;
                case VCM_PermissionType.Control: return true;
                case VCM_PermissionType.SendReceiveAudio: return true;
                case VCM_PermissionType.RecordNow: return true;

                case VCM_PermissionType.PlaybackVideo: return true;
                case VCM_PermissionType.ExtractVideo: return true;
                case VCM_PermissionType.PlayRecordedAudio: return true;

                case VCM_PermissionType.ViewRecordingSchedule: return true;
                case VCM_PermissionType.VCM_PermissionScheduleItem: return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Determine if the permission being passed in has clickable restrictions attached to it
        /// </summary>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        private bool IsParentPermission(VCM_PermissionType permissionType)
        {
            // Exactly the entries of m_parentPermissionsForCameras.
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing: return true;
                case VCM_PermissionType.PlaybackVideo: return true;
                case VCM_PermissionType.ViewRecordingSchedule: return true;
            }
            return false;
        }

        /// <summary>
        /// Based on permissionType, retrieve the text from the UI used to set this permission
        /// </summary>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        private System.Collections.ObjectModel.Collection<string> GetKeywordsFromUI(VCM_PermissionType permissionType)
        {
            System.Collections.ObjectModel.Collection<string> tags = new System.Collections.ObjectModel.Collection<string>();
            string[] keywords = null;
            // Reverses ConvertKeywordsToSingleString: the link text for the permission's row is
            // split on commas and trimmed, so Lobby, Dock gives {Lobby, Dock}. The all-cameras
            // text, or a permission without a link, gives an empty collection.
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing:
                case VCM_PermissionType.Control:
                case VCM_PermissionType.SendReceiveAudio:
                case VCM_PermissionType.RecordNow:
                    if (string.Compare(this.controlTextBlockAllCameras001.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
                    {
                        keywords = this.controlTextBlockAllCameras001.Text.Split(",".ToCharArray());
                    }
                    break;
                case VCM_PermissionType.PlaybackVideo:
                case VCM_PermissionType.ExtractVideo:
                case VCM_PermissionType.PlayRecordedAudio:
                    if (string.Compare(this.controlTextBlockAllCameras002.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
                    {
                        keywords = this.controlTextBlockAllCameras002.Text.Split(",".ToCharArray());
                    }
                    break;
                case VCM_PermissionType.ViewRecordingSchedule:
                case VCM_PermissionType.VCM_PermissionScheduleItem:
                    if (string.Compare(this.controlTextBlockAllCameras003.Text, Application.Current.FindResource("stringConstantAllCameras").ToString()) != 0)
                    {
                        keywords = this.controlTextBlockAllCameras003.Text.Split(",".ToCharArray());
                    }
                    break;
                default:
                    return tags;
            }
            if (keywords != null)
            {
                for (int i = 0; i < keywords.Length; ++i)
                {
                    tags.Add(keywords[i].Trim());
                }
            }
            return tags;
        }

        #endregion

        #region UI handlers

        /// <summary>
        /// Writes a newly checked permission for the selected group, unless the window is still
        /// initialising or a selection is being loaded. Tags already stored for that permission are
        /// kept; otherwise they come from its row's link text, so checking Extract video under a
        /// Playback link reading Lobby stores it restricted to Lobby. For a camera parent the link
        /// becomes clickable and its checked children are enabled again with the same tags.
        /// </summary>
        private void OnCheckedPermission(object sender, System.EventArgs e)
        {
            if (m_isInitialized && !m_isSelectionChanged)
            {
                // react to the value of the current selection
                string groupId = GetGroupIdOfSelected();

                if (!string.IsNullOrEmpty(groupId))
                {
                    CheckBox checkbox = sender as CheckBox;
                    if (checkbox != null)
                    {
                        // enable permission in the config manager and fill with restrictions if any
                        VCM_PermissionType permissionType = GetPermissionType(checkbox);
                        if (permissionType != VCM_PermissionType.None)
                        {
                            // get tags if the owner exists and there are tags, otherwise set this to the default full access
                            System.Collections.ObjectModel.Collection<string> keywords = m_configMngr.GetTagsOfPermission(m_ssgId, groupId, permissionType);
                            // An empty stored list falls back to the link text, which itself
                            // yields an empty list when it shows all cameras or the permission has
                            // no link.
                            if (keywords.Count == 0)
                            {
                                keywords = GetKeywordsFromUI(permissionType);
                            }
                            m_configMngr.EnablePermissionForGroup(m_ssgId, permissionType, groupId, keywords);

                            if (HasKeywordRestrictions(permissionType))
                            {
                                if (IsParentPermission(permissionType))
                                {
                                    // enable hyperlinks
                                    EnableHyperlink(permissionType);

                                    // enable all children if child permissions exist
                                    System.Collections.ObjectModel.Collection<VCM_PermissionType> childrenList = GetCheckedChildPermissions(permissionType);
                                    if (childrenList != null && childrenList.Count > 0)
                                    {
                                        for (int i = 0; i < childrenList.Count; ++i)
                                        {
                                            m_configMngr.EnablePermissionForGroup(m_ssgId, childrenList[i], groupId, keywords);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables the unchecked permission for the selected group under the same guards as
        /// OnCheckedPermission. For a camera parent the link is greyed and the panel is reloaded
        /// from the configuration, so the boxes show what the config manager now stores.
        /// </summary>
        private void OnUncheckedPermission(object sender, System.EventArgs e)
        {
            if (m_isInitialized && !m_isSelectionChanged)
            {
                // react to the value of the current selection
                string groupId = GetGroupIdOfSelected();

                if (!string.IsNullOrEmpty(groupId))
                {
                    CheckBox checkbox = sender as CheckBox;
                    if (checkbox != null)
                    {
                        VCM_PermissionType permissionType = GetPermissionType(checkbox);
                        if (permissionType != VCM_PermissionType.None)
                        {
                            m_configMngr.DisablePermissionForGroup(m_ssgId, permissionType, groupId);
                            if (IsParentPermission(permissionType) == true && HasKeywordRestrictions(permissionType))
                            {
                                DisableHyperlink(permissionType);
                                RefreshPermissionsList(groupId);    // permissions disabled
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting IsEnabled false also stops the link's mouse click from opening the tag dialog;
        /// types other than the three parents are ignored.
        /// </summary>
        private void DisableHyperlink(VCM_PermissionType permissionType)
        {
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing:
                    controlTextBlockAllCameras001.IsEnabled = false;
                    controlTextBlockAllCameras001.Foreground = Brushes.Gray;
                    break;
                case VCM_PermissionType.PlaybackVideo:
                    controlTextBlockAllCameras002.IsEnabled = false;
                    controlTextBlockAllCameras002.Foreground = Brushes.Gray;
                    break;
                case VCM_PermissionType.ViewRecordingSchedule:
                    controlTextBlockAllCameras003.IsEnabled = false;
                    controlTextBlockAllCameras003.Foreground = Brushes.Gray;
                    break;
            }
        }

        /// <summary>
        /// Restores the clickable black link for one camera parent; other types are ignored.
        /// </summary>
        private void EnableHyperlink(VCM_PermissionType permissionType)
        {
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing:
                    controlTextBlockAllCameras001.IsEnabled = true;
                    controlTextBlockAllCameras001.Foreground = Brushes.Black;
                    break;
                case VCM_PermissionType.PlaybackVideo:
                    controlTextBlockAllCameras002.IsEnabled = true;
                    controlTextBlockAllCameras002.Foreground = Brushes.Black;
                    break;
                case VCM_PermissionType.ViewRecordingSchedule:
                    controlTextBlockAllCameras003.IsEnabled = true;
                    controlTextBlockAllCameras003.Foreground = Brushes.Black;
                    break;
            }
        }

        /// <summary>
        /// Returns the selected group's ID text, or the empty string when nothing is selected or
        /// the ID is missing or empty; callers treat the empty string as no group and skip their
        /// writes.
        /// </summary>
        private string GetGroupIdOfSelected()
        {
            if (controlListBoxGroupName.SelectedIndex != -1)
            {
                XmlNode selectedListItem = controlListBoxGroupName.SelectedItem as XmlNode;
                if (selectedListItem != null)
                {
                    XmlNode groupIdNode = selectedListItem.SelectSingleNode("ID");
                    if (groupIdNode != null && !string.IsNullOrEmpty(groupIdNode.InnerText))
                    {
                        return groupIdNode.InnerText;
                    }
                }
            }
            // default to nothing
            return string.Empty;
        }

        /// <summary>
        /// Maps each of the twenty permission boxes to its type by reference; any other check box
        /// gives None, which both permission handlers ignore.
        /// </summary>
        public VCM_PermissionType GetPermissionType(CheckBox checkbox)
        {
            if (checkbox == controlCheckBoxLiveViewing)
            {
                return VCM_PermissionType.LiveViewing;
            }
            else if (checkbox == controlCheckBoxControlCameras)
            {
                return VCM_PermissionType.Control;
            }
            else if (checkbox == controlCheckBoxSendRecvAudio)
            {
                return VCM_PermissionType.SendReceiveAudio;
            }
            else if (checkbox == controlCheckBoxRecordNow)
            {
                return VCM_PermissionType.RecordNow;
            }
            else if (checkbox == controlCheckBoxEditCamProperties)
            {
                return VCM_PermissionType.VCM_PERM_EDITCAMERA;
            }
            else if (checkbox == controlCheckBoxPlaybackVideo)
            {
                return VCM_PermissionType.PlaybackVideo;
            }
            else if (checkbox == controlCheckBoxExtractVideo)
            {
                return VCM_PermissionType.ExtractVideo;
            }
            else if (checkbox == controlCheckBoxPlayRecordedAudio)
            {
                return VCM_PermissionType.PlayRecordedAudio;
            }
            else if (checkbox == controlCheckBoxViewSharedLayouts)
            {
                return VCM_PermissionType.ViewSharedLayouts;
            }
            else if (checkbox == controlCheckBoxAddEditSharedLayouts)
            {
                return VCM_PermissionType.AddEditSharedLayouts;
            }
            else if (checkbox == controlCheckBoxViewRecSched)
            {
                return VCM_PermissionType.ViewRecordingSchedule;
            }
            else if (checkbox == controlCheckBoxAddEditRecSched)
            {
                return VCM_PermissionType.VCM_PermissionScheduleItem;
            }
            else if (checkbox == controlCheckBoxViewViewerSettings)
            {
                return VCM_PermissionType.ViewViewerSettings;
            }
            else if (checkbox == controlCheckBoxEditViewerSettings)
            {
                return VCM_PermissionType.EditViewerSettings;
            }
            else if (checkbox == controlCheckBoxEditViewerPlugins)
            {
                return VCM_PermissionType.EditViewerPlugins;
            }
            else if (checkbox == controlCheckBoxViewSSGSettings)
            {
                return VCM_PermissionType.ViewSSGSettings;
            }
            else if (checkbox == controlCheckBoxEditSSGSettings)
            {
                return VCM_PermissionType.EditSSGSettings;
            }
            else if (checkbox == controlCheckBoxAddRemovePlugins)
            {
                return VCM_PermissionType.AddRemovePlugins;
            }
            else if (checkbox == controlCheckBoxBackupSchedules)
            {
                return VCM_PermissionType.BackupSchedules;
            }
            else if (checkbox == controlCheckBoxUsersAndGroups)
            {
                return VCM_PermissionType.EditUsersAndGroups;
            }
            return VCM_PermissionType.None;
        }
        #endregion

        /// <summary>
        /// Runs after OnClosing and releases the list binding and the shared provider's document.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {   
            ClearBinding();
        }

        /// <summary>
        /// Tells the update controller this window is closing, passing itself and null, then
        /// unregisters the two callbacks the constructor registered, using delegates for the same
        /// methods.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_configUpdateController != null)
            {
                m_configUpdateController.UpdateEventCallback(this, null);
            }
            m_configMngr.UnregisterForPermissions(new PermissionUpdateCallback(UpdateKeywordsFromEnabledPermission));
            m_configMngr.UnregisterForUserGroupUpdate(new UpdateUserGroupCallback(ReceivedGroupUpdates));
        }

        /// <summary>
        /// Detaches the list box and the shared provider from the configuration document. Because
        /// the provider is static, the next window's constructor sets its Document and XPath again.
        /// </summary>
        private void ClearBinding()
        {
            BindingOperations.ClearAllBindings(controlListBoxGroupName);

            //get rid of the config info provider handle
            m_xmlDataProvGroups.Document = null;
            m_xmlDataProvGroups.XPath = null;
            m_srcViewGroups.Source = null;

            // clean up bindings
            m_srcViewGroups = null;
        }

        /// <summary>
        /// Calls EnableAllPermissions only when some permission of the selected group is still
        /// disabled or tag-restricted, so a group that already has full control is not rewritten;
        /// with no selection it does nothing.
        /// </summary>
        private void SetFullControl()
        {
            string groupId = GetGroupIdOfSelected();
            if (!string.IsNullOrEmpty(groupId))
            {
                // force all Enabled = true, restrictions = false
                if (!m_configMngr.AreAllPermissionsEnabled(m_ssgId, groupId) ||
                    !m_configMngr.AreAllPermissionsNotRestricted(m_ssgId, groupId))
                {
                    m_configMngr.EnableAllPermissions(m_ssgId, groupId);
                }
            }
        }

        /// <summary>
        /// Finds the first Configuration whose StorageServerGroupObject ID equals m_ssgId and
        /// compares its count of direct GroupObject children with MaxGroupCount. If no
        /// configuration matches, the Add button keeps its current state.
        /// </summary>
        private void OnGroupCountUpdate()
        {
            // find ssg group config object associated with this window
            XmlNode ssgGroupConfigObject = null;
            XmlNode ssgIdNode = null;
            XmlNodeList ssgGroupConfigList = m_docConfig.SelectNodes("descendant::Configuration");

            foreach(XmlNode storageServerGroup in ssgGroupConfigList)
            {
                ssgIdNode = storageServerGroup.SelectSingleNode("descendant::StorageServerGroupObject/ID");
                if (ssgIdNode != null)
                {
                    if (m_ssgId.Equals(ssgIdNode.InnerText))
                    {
                        ssgGroupConfigObject = storageServerGroup;
                        break;
                    }
                }
            }
            if (ssgGroupConfigObject != null)
            {
                XmlNodeList groupList = ssgGroupConfigObject.SelectNodes("GroupObject");
                if (groupList != null)
                {
                    this.controlButtonAddGroup.IsEnabled = (groupList.Count < MaxGroupCount);
                }
            }
        }

        // group info
        private void ReceivedGroupUpdates(string ssgId, VCM_UpdateType type)
        {
            // only if we are in the appropriate state
            switch (type)
            {
                // Only additions and removals change the count; the ssgId argument is not
                // compared, so every such notification recounts this window's server group.
                case VCM_UpdateType.Added:
                case VCM_UpdateType.Removed:
                    this.OnGroupCountUpdate();
                    break;
            }
        }

        /// <summary>
        /// Shows a child dialog modally over this window and returns its result. The child must
        /// implement IConfigChildWindow or the cast throws; it receives the root parent both as its
        /// root window and as its update controller. TopMost passes to the child here, and callers
        /// hand it back to this window after the dialog closes.
        /// </summary>
        private bool LaunchConfigChildModalWindow(Window configChildWindow)
        {
            configChildWindow.Owner = this;
            configChildWindow.Icon = this.Icon;

            // Even though it's a Window, it's really a ConfigChildWindow.  Strategy pattern violation.
            Interfaces.IConfigChildWindow children = (Interfaces.IConfigChildWindow)configChildWindow;
            children.SetRootParentWindow(m_rootParentWindow);
            children.SetConfigUpdatingClientController(m_rootParentWindow);

            // sync topmost of the dialogs and root
            m_rootParentWindow.TopMost = children;

            bool result = (bool)configChildWindow.ShowDialog();

            return result;
        }

        #region IConfigUpdatingClient Interface
        /// <summary>
        /// Reports success without further work; permission changes are written as each box is
        /// toggled.
        /// </summary>
        public bool Update()
        {
            return true;
        }

        /// <summary>
        /// Stores the controller that OnClosing notifies.
        /// </summary>
        public void SetConfigUpdatingClientController(Interfaces.IConfigUpdateController value)
        {
            this.m_configUpdateController = value;
        }

        /// <summary>
        /// Stores the root parent used for every child dialog and TopMost handover; it must be set
        /// before any dialog opens.
        /// </summary>
        public void SetRootParentWindow(Interfaces.IConfigRootParentWindow value)
        {
            this.m_rootParentWindow = value;
        }
        #endregion
    }
}
