/*
 * Manages one shared recording-schedule window. It binds sorted camera and storage server group
 * lists from the config manager's XML, and builds one schedule row per camera for the weekly tab
 * (tab 0) and the special-day tab (tab 1). Each ContentRendered rebuilds the rows: the first pass
 * picks the initial selection and later passes restore the special-date selection. Zoom scales
 * item widths and left margins. UpdateSchedules and UpdateSchedTypes queue network changes, and
 * OnReceivedNotificationCallback tells the user, closes child dialogs, re-clones the group config,
 * then applies queued special-day changes before queued schedule changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using VCM;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        // Window OnLoaded executes everytime the user navigates to the dialog
        // via the breadcrumbs.  The RecordingSchedules window may be opened
        // an indeterminate number of times, so it is better to use the window's
        // ContentRendered event.
        // Though, this event fires not only after the initial loading finishes,
        // but also on invocation of the system 'Window Menu',
        // the application activation and deactivation, and the window resizing event.
        // 1) Initialize camera lists and set the window accordingly
        // 2) Load the content normally for the rest of noninitial ContentRendered events
        void OnRecordingSchedulesContentRendered(object sender, EventArgs e)
        {
            // Callers may pass a null sender and args to run this as plain initialization; then
            // the camera provider is not refreshed and ActivateWindows is skipped. Any exception
            // is swallowed, and the finally block still clears the override cursor.
            try
            {
                // Non initializing events
                if (sender != null && e != null)
                {
                    // Refresh makes the shared provider re-query its document, so both camera list
                    // views, which use this one provider, rebuild from current nodes.
                    if (m_CamXmlDp != null)
                        m_CamXmlDp.Refresh();
                }

                // Initialize recording schedules
                SetupCameraSchedules();

                // Update schedules
                LoadScheduleItems();

                // Each tab's schedule UI is refreshed only when that tab's slider control exists.
                if (controlSliderNormal != null)
                    RefreshNormalScheduleUI();

                if (controlSliderSpecial != null)
                    RefreshSpecialScheduleUI();

                // Set the window according to the camera properties window
                m_isInitialized = true;
                // m_isLoaded separates the first render from later ones such as resize or
                // activation. The first pass chooses what to show; later passes only re-run the
                // special-type selection.
                if (!m_isLoaded)
                {
                    // When opened from camera properties, SetCamItemDisplay shows that camera.
                    // Otherwise OnSsgSelectionChanged is called with null arguments, as if a group
                    // had been picked.
                    if (m_isLoadedFromCamProperties)
                    {
                        // open up schedule associated with camera properties window
                        SetCamItemDisplay();
                    }
                    else
                    {
                        // open up first item in ssg or normal tab
                        OnSsgSelectionChanged(null, null);
                    }

                    // Set only after the initial selection, so every later render takes the
                    // refresh branch.
                    m_isLoaded = true;
                }
                else
                {
                    // Refresh
                    int selIndex = -1;
                    // The selected date index is read before the special-type handler runs,
                    // because that handler may change the dates list. It stays -1 when the dates
                    // list is empty, and then nothing is restored.
                    if (controlListBoxSpecialDates.Items.Count > 0)
                        selIndex = controlListBoxSpecialDates.SelectedIndex;
                    if (controlListBoxSpecialTypes.Items.Count > 0)
                    {
                        // The handler is called directly with nulls only when at least one special
                        // type exists.
                        OnSpecialTypesSelectionChanged(null, null);
                        if (selIndex != -1)
                            controlListBoxSpecialDates.SelectedIndex = selIndex;
                    }
                }

                // Disable add button
                if (!m_configMngr.HasPermission(m_ssgId, VCM_PermissionType.VCM_PermissionScheduleItem) ||
                    controlListBoxCamerasSpecial.Items.Count == 0)
                {
                    // Add is disabled when the user lacks special-day permission for this group or
                    // the special tab has no cameras. This method never re-enables it.
                    controlButtonAdd002.IsEnabled = false;
                }
            }
            catch { /* No need to catch. Some events may be called before init */ }
            finally
            {
                // Set back the wait cursor
                Mouse.OverrideCursor = null;

                // Activate windows
                if (sender != null && e != null)
                    ActivateWindows();
            }
        }

        // Executed when permissions are changed over the network
        void UpdateForPermissionChange(string ssgId, string groupId, XmlNodeList permissionRefNodes, VCM_UpdateType updateType)
        {
            string csGroupId = string.Empty;

            // The group connected for the notified storage server group is looked up, so it can be
            // matched against the group named in the notice.
            csGroupId = VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            // The notice is ignored unless it is for the group this window shows and its group id
            // matches the connected one.
            if (!string.IsNullOrEmpty(ssgId) && ssgId.Equals(m_ssgId) && csGroupId.Equals(groupId))
            {
                // Only assignment and removal are handled; other update types fall through with no
                // effect.
                switch (updateType)
                {
                    case VCM_UpdateType.AddedToGroup:
                    case VCM_UpdateType.CAM_GROUP_CONTROL_PERMISSION_REMOVED:
                        foreach (XmlNode permissionRefNode in permissionRefNodes)
                        {
                            // Only permission references whose text is exactly the Update
                            // permission name trigger a recompute. Repeated Update references
                            // recompute the same state again.
                            if (!string.Equals(permissionRefNode.InnerText, VCM_PermissionType.VCM_PermissionScheduleItem.ToString()))
                                continue;

                            EnableDisableContextMenuItems();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Recomputes Update Thumbnail and Properties for whichever camera list's context menu is
        /// open, so a permission change takes effect while the menu is showing. Closed menus are
        /// left alone.
        /// </summary>
        void EnableDisableContextMenuItems()
        {
            // For cameras
            if (controlListBoxCamerasNormal.ContextMenu.IsOpen)
            {
                // SelectedItem is the first selected camera, so permission is checked for that
                // camera only. Both items also require exactly one selection, so with two cameras
                // selected both are disabled whatever the permission.
                XmlNode camNode = controlListBoxCamerasNormal.SelectedItem as XmlNode;

                if (camNode != null)
                {
                    string groupId = camNode.SelectSingleNode("GroupId").InnerText;
                    string camId = camNode.SelectSingleNode("ID").InnerText;

                    // With an empty group or camera id, the menu items keep their current enabled
                    // state.
                    if (!string.IsNullOrEmpty(groupId) && !string.IsNullOrEmpty(camId))
                    {
                        bool hasUpdatePermission = m_configMngr.HasPermissionForCamera(groupId, camId, VCM_PermissionType.VCM_PermissionScheduleItem);
                        int numCamSelected = controlListBoxCamerasNormal.SelectedItems.Count;

                        controlMenuItemUpdateThumbnail001.IsEnabled = numCamSelected == 1 && hasUpdatePermission;
                        controlMenuItemProperties001.IsEnabled = numCamSelected == 1 && hasUpdatePermission;
                    }
                }
            }

            // Same rule for the special-day tab's camera list and its own pair of menu items.
            if (controlListBoxCamerasSpecial.ContextMenu.IsOpen)
            {
                XmlNode camNode = controlListBoxCamerasSpecial.SelectedItem as XmlNode;

                if (camNode != null)
                {
                    string groupId = camNode.SelectSingleNode("GroupId").InnerText;
                    string camId = camNode.SelectSingleNode("ID").InnerText;

                    if (!string.IsNullOrEmpty(groupId) && !string.IsNullOrEmpty(camId))
                    {
                        int numCamSelected = controlListBoxCamerasSpecial.SelectedItems.Count;
                        bool hasUpdatePermission = m_configMngr.HasPermissionForCamera(groupId, camId, VCM_PermissionType.VCM_PermissionScheduleItem);

                        controlMenuItemUpdateThumbnail002.IsEnabled = numCamSelected == 1 && hasUpdatePermission;
                        controlMenuItemProperties002.IsEnabled = numCamSelected == 1 && hasUpdatePermission;
                    }
                }
            }
        }

        void RecordingSchedulesClosed(object sender, EventArgs e)
        {
            // Runs only while the shared instance is still set, so repeated Closed events do the
            // work once.
            if (m_self != null)
            {
                // A minimized window is set back to Normal before it is passed to
                // UpdateSharedDialogInfo.
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;

                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.RecordingSched, m_closeType); 
                // Clearing the shared instance makes the next GetInstance build a new window and
                // HasInstance return false.
                m_self = null;
            }
        }

        /// <summary>
        /// Bindings on the two camera lists and the group combo box are cleared so they drop their
        /// collection views. Schedule items are then finalized, and the closed flag is set.
        /// </summary>
        void OnDialogClosing(object sender, EventArgs e)
        {
            // Unset the type of close for Mainwindow
            ViewerUIUtilities.UnsetClosingTypeOfMW(CloseType);

            // Clear all bindings
            BindingOperations.ClearAllBindings(this.controlListBoxCamerasNormal);
            BindingOperations.ClearAllBindings(this.controlListBoxCamerasSpecial);
            BindingOperations.ClearAllBindings(this.controlComboBoxSsgName);

            // Finalize the schedule items
            RemoveSchedules();

            // Set Closed to true so that it won't be called again when the 
            // main application is terminated.
            m_isRecSchedulesClosed = true;
        }

        // Singleton
        public static RecordingSchedules GetInstance()
        {
            // An existing window is returned as is; a new one is built only when none exists.
            if (m_self == null)
                m_self = new RecordingSchedules();

            return m_self;
        }

        public static RecordingSchedules GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            // The size, position and state arguments are used only when no window exists yet; an
            // open window ignores them.
            if (m_self == null)
                m_self = new RecordingSchedules(winSize, iTop, iLeft, winState);

            return m_self;
        }

        public static RecordingSchedules GetInstance(string ssgId, string camId, string camHost)
        {
            // When a window already exists, the camera and host arguments are ignored and the
            // window is not retargeted.
            if (m_self == null)
                m_self = new RecordingSchedules(ssgId, camId, camHost);

            return m_self;
        }

        // flag is use to determine whether the RecordingSchedules object has been instantiated.
        public static bool HasInstance()
        {
            return m_self != null;
        }

        /// <summary>
        /// Both camera views share one XmlDataProvider but keep their own sort and filter.
        /// Refreshing m_CamXmlDp therefore updates both lists.
        /// </summary>
        void SetUpDataAndCamList()
        {
            // Set up for cameras
            m_camCollectionNormal = new CollectionViewSource();
            // An existing provider is reused and only its document and path are reset.
            if (m_CamXmlDp == null)
                m_CamXmlDp = new XmlDataProvider();

            m_CamXmlDp.Document = m_configMngr.XmlCameras;
            // Each Camera element under the Cameras root becomes one list item.
            m_CamXmlDp.XPath = "/Cameras/Camera";

            m_camCollectionNormal.Source = m_CamXmlDp;
            // Sorting is by the CameraName child of each camera element, ascending.
            m_camCollectionNormal.SortDescriptions.Add(new SortDescription("CameraName", ListSortDirection.Ascending));
            Binding camBindingNormal = new Binding();
            camBindingNormal.Source = m_camCollectionNormal;
            controlListBoxCamerasNormal.SetBinding(ListBox.ItemsSourceProperty, camBindingNormal);

            m_camCollectionSpecial = new CollectionViewSource();
            m_camCollectionSpecial.Source = m_CamXmlDp;
            m_camCollectionSpecial.SortDescriptions.Add(new SortDescription("CameraName", ListSortDirection.Ascending));
            Binding camBindingSpecial = new Binding();
            camBindingSpecial.Source = m_camCollectionSpecial;
            controlListBoxCamerasSpecial.SetBinding(ListBox.ItemsSourceProperty, camBindingSpecial);

            // Set up for SSG
            m_ssgCollection = new CollectionViewSource();
            if (m_SsgXmlDp == null)
                m_SsgXmlDp = new XmlDataProvider();

            m_SsgXmlDp.Document = m_doc;
            // Each StorageServerGroupObject under ConfigManager/Configuration becomes one combo
            // box item, sorted by StorageServerGroupName.
            m_SsgXmlDp.XPath = "/ConfigManager/Configuration/StorageServerGroupObject";
            m_ssgCollection.Source = m_SsgXmlDp;
            m_ssgCollection.SortDescriptions.Add(new SortDescription("StorageServerGroupName", ListSortDirection.Ascending));
            Binding ssgBinding = new Binding();
            ssgBinding.Source = m_ssgCollection;
            controlComboBoxSsgName.SetBinding(ComboBox.ItemsSourceProperty, ssgBinding);

            // Set up timers
            m_dispatcherTimerNormal.Tick += new EventHandler(OnDispatcherTimerTickNormal);
            // Both timers tick once per second. Each call of this method attaches another Tick
            // handler.
            m_dispatcherTimerNormal.Interval = new TimeSpan(0, 0, 1);

            m_dispatcherTimerSpecial.Tick += new EventHandler(OnDispatcherTimerTickSpecial);
            m_dispatcherTimerSpecial.Interval = new TimeSpan(0, 0, 1);

            // Disable buttons and menu items if needed
            controlButtonSearchNormal.ContextMenuOpening += new ContextMenuEventHandler(OnContextMenuOpeningNormal);
            controlButtonSearchSpecial.ContextMenuOpening += new ContextMenuEventHandler(OnContextMenuOpeningSpecial);

            controlListBoxCamerasNormal.ContextMenuOpening += new ContextMenuEventHandler(OnListContextMenuOpening);
            controlListBoxCamerasSpecial.ContextMenuOpening += new ContextMenuEventHandler(OnListContextMenuOpening);

            // Use this callback to avoid the topmost camera node from being added in the
            // data grid and recording schedule templates.
            m_camCollectionNormal.Filter += new FilterEventHandler(FilterHeaderNode);
            m_camCollectionSpecial.Filter += new FilterEventHandler(FilterHeaderNode);
        }

        void OnListContextMenuOpening(object sender, RoutedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // The list's context menu is closed as it tries to open, and marking the event handled
            // stops further processing.
            listBox.ContextMenu.IsOpen = false;

            e.Handled = true;
        }

        void FilterHeaderNode(object sender, FilterEventArgs e)
        {
            // Only header nodes are rejected; every other item keeps the default Accepted value of
            // true.
            if (IsCamItemHeader(e.Item as XmlElement))
                e.Accepted = false;
        }

        void FilterListByPermission(object sender, FilterEventArgs e)
        {
            try
            {
                // Items that are not XmlElement keep their default acceptance. An exception leaves
                // Accepted as it was.
                XmlElement node = e.Item as XmlElement;
                if (node != null)
                {
                    // An element is shown only if the user has Schedule permission for it and it
                    // is not the header node.
                    if (HasPermission(node) && !IsCamItemHeader(node))
                        e.Accepted = true;
                    else
                        e.Accepted = false;
                }
            }
            catch { }
        }

        bool HasPermission(XmlElement item)
        {
            if (item != null)
            {
                // Camera id and group id come from the ID and GroupId children of the camera
                // element.
                string camId = item.SelectSingleNode("ID").InnerText;
                string groupId = item.SelectSingleNode("GroupId").InnerText;

                if (!string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(groupId))
                {
                    // Note if you need to hide the camera in the list if the you do not 
                    // have permissions. You need to add the condition hasPermission  
                    return VCM_ConfigMngr.GetInstance().HasPermissionForCamera(
                        groupId, camId, VCM_PermissionType.ViewRecordingSchedule);
                }
            }

            // A null item or an empty camera or group id counts as no permission.
            return false;
        }

        void SetupCameraSchedules()
        {
            // Normal schedule
            m_camSchedListNormal = CreateCameraScheduleList(false);
            // The flag picks the special-day variant: false builds weekly rows and true builds
            // special-day rows.
            m_camSchedListSpecial = CreateCameraScheduleList(true);

            m_camSchedCollectionNormal = new CollectionViewSource();
            m_camSchedCollectionNormal.Source = m_camSchedListNormal;
            // Both schedule views sort rows by the camName property, ascending.
            m_camSchedCollectionNormal.SortDescriptions.Add(new SortDescription("camName", ListSortDirection.Ascending));
            Binding schedBindingNormal = new Binding();
            schedBindingNormal.Source = m_camSchedCollectionNormal;
            controlListBoxSchedNormal.SetBinding(ListBox.ItemsSourceProperty, schedBindingNormal);

            // Special day schedule
            m_camSchedCollectionSpecial = new CollectionViewSource();
            m_camSchedCollectionSpecial.Source = m_camSchedListSpecial;
            m_camSchedCollectionSpecial.SortDescriptions.Add(new SortDescription("camName", ListSortDirection.Ascending));
            Binding schedBindingSpecial = new Binding();
            schedBindingSpecial.Source = m_camSchedCollectionSpecial;
            controlListBoxSchedSpecial.SetBinding(ListBox.ItemsSourceProperty, schedBindingSpecial);

            // Install filter permission onto cameraschedule item
            if (m_isLoadedFromCamProperties)
            {
                m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
            }
            else
            {
                m_schedFilterHandlerNormal = new FilterEventHandler(FilterListByPermission);
                m_schedFilterHandlerSpecial = new FilterEventHandler(FilterListByPermission);
            }

            m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
            m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;

            // Runs only on the first pass, before ContentRendered sets m_isInitialized.
            if (!m_isInitialized)
                FilterListByPermissionNormal();

            // Opened from camera properties, the cameras are further narrowed by host name or IP.
            if (m_isLoadedFromCamProperties)
                FilterCamerasByHostNameOrIP();
        }

        /// <summary>
        /// Scales one tab's schedule items by zoomFactor and sets each row grid, and the schedule
        /// list, to the absolute width. Tab 0 is weekly and any other value is special. Nothing
        /// happens unless both lists exist, and errors are ignored.
        /// </summary>
        void SetCameraSchedulesWidth(int tab, double width, double zoomFactor)
        {
            try
            {
                if (m_camSchedListNormal != null && m_camSchedListSpecial != null)
                {
                    if (tab == 0)
                    {
                        // The scroll offset is scaled first so the same time stays in view. For
                        // example, an offset of 300 at factor 2 becomes 600.
                        controlScrollViewerSchedAreaNormal.ScrollToHorizontalOffset(controlScrollViewerSchedAreaNormal.HorizontalOffset * zoomFactor);

                        for (int i = 0; i < m_camSchedListNormal.Count; i++)
                        {
                            m_camSchedListNormal[i].controlGridSched.Width = width;
                            foreach (RecordingScheduleItem schedItem in m_camSchedListNormal[i].controlGridSched.Children)
                            {
                                schedItem.MaxSchedWidth = m_NormalMaxSchedItemWidth;
                                schedItem.MinSchedWidth = m_NormalMinSchedItemWidth;
                                schedItem.MaxRightMargin = m_NormalMaxRightMargin;
                                // Width and left margin scale by the same factor. For example, an
                                // item at margin 120 with width 40 becomes margin 180 with width
                                // 60 at factor 1.5.
                                schedItem.Width = schedItem.Width * zoomFactor;
                                Thickness t = schedItem.Margin;
                                t.Left = t.Left * zoomFactor;
                                schedItem.Margin = t;
                            }
                        }
                        controlListBoxSchedNormal.Width = width;
                    }
                    else
                    {
                        controlScrollViewerSchedAreaSpecial.ScrollToHorizontalOffset(controlScrollViewerSchedAreaSpecial.HorizontalOffset * zoomFactor);

                        for (int i = 0; i < m_camSchedListSpecial.Count; i++)
                        {
                            m_camSchedListSpecial[i].controlGridSched.Width = width;

                            // Special rows are scaled here only when they use the weekly schedule
                            // or no special types exist. Items held by the group's special objects
                            // are scaled in the loop below.
                            if (m_camSchedListSpecial[i].IsUseWeeklySchedChecked || controlListBoxSpecialTypes.Items.Count == 0)
                            {
                                foreach (RecordingScheduleItem schedItem in m_camSchedListSpecial[i].controlGridSched.Children)
                                {
                                    SetCameraScheduleSpecialWidth(schedItem, zoomFactor);

                                    // White-mask items also get the special max and min widths
                                    // through SetMaxMinSchedWidth.
                                    if (schedItem.IsWhiteMask)
                                        schedItem.SetMaxMinSchedWidth(m_SpecialMaxSchedItemWidth, m_SpecialMinSchedItemWidth);
                                }
                            }
                        }

                        for (int i = 0; i < m_ssgSpecialList.Count; i++)
                        {
                            // Each entry of m_ssgSpecialList is cast to SsgSpecialSched; entries
                            // of any other type would throw and be swallowed by the catch.
                            SsgSpecialSched ssgSched = (SsgSpecialSched)m_ssgSpecialList[i];

                            // special day items
                            SpecialObject specialObj = null;
                            for (int j = 0; j < ssgSched.SpecialObjectList.Count; j++)
                            {
                                specialObj = ssgSched.SpecialObjectList[j] as SpecialObject;
                                // Special objects without an item list are skipped.
                                if (specialObj != null && specialObj.SchedItemList != null)
                                {
                                    foreach (RecordingScheduleItem schedItem in specialObj.SchedItemList)
                                    {
                                        SetCameraScheduleSpecialWidth(schedItem, zoomFactor);
                                    }
                                }
                            }
                        }
                        controlListBoxSchedSpecial.Width = width;
                    }
                }
            }
            catch { /* no need to log */ }
        }

        /// <summary>
        /// Applies the special-tab width limits, then multiplies width and left margin by
        /// zoomFactor, as the weekly tab does.
        /// </summary>
        void SetCameraScheduleSpecialWidth(RecordingScheduleItem schedItem, double zoomFactor)
        {
            schedItem.MaxSchedWidth = m_SpecialMaxSchedItemWidth;
            schedItem.MinSchedWidth = m_SpecialMinSchedItemWidth;
            schedItem.MaxRightMargin = m_SpecialMaxSchedItemWidth;
            schedItem.Width = schedItem.Width * zoomFactor;
            Thickness t = schedItem.Margin;
            t.Left = t.Left * zoomFactor;
            schedItem.Margin = t;
        }

        void OnContextMenuOpeningNormal(object sender, RoutedEventArgs e)
        {
            // Closing the menu and marking the event handled keeps the normal search button's
            // context menu from showing.
            controlButtonSearchNormal.ContextMenu.IsOpen = false;
            e.Handled = true;
        }

        void OnContextMenuOpeningSpecial(object sender, RoutedEventArgs e)
        {
            // Same suppression for the special-day search button.
            controlButtonSearchSpecial.ContextMenu.IsOpen = false;
            e.Handled = true;
        }

        void UpdateSchedules(string ssgId, string camId, string schedId, int tab, VCM_UpdateType type)
        {
            // A change is queued only when group, camera and schedule ids are all non-empty;
            // otherwise it is dropped.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(schedId))
            {
                // The working document and root are taken from the config manager's current DOM,
                // so later XPath lookups in RefreshSchedItems read the updated configuration.
                m_doc = m_configMngr.XmlConfigDOM;
                m_root = m_doc.DocumentElement;

                SchedUpdateInfo schedUpdate = new SchedUpdateInfo(ssgId, camId, schedId, tab, type);
                m_schedUpdateList.Add(schedUpdate);
            }
        }

        void RemoveUpdateSchedules(string ssgId, string camId, string schedId, int tab)
        {
            // Removes only the first queued entry whose schedule and group ids match, leaving any
            // duplicates queued. Camera id and tab are not compared.
            for (int i = 0; i < m_schedUpdateList.Count; i++)
            {
                if (schedId.Equals(m_schedUpdateList[i].SchedId) &&
                    ssgId.Equals(m_schedUpdateList[i].SsgId))
                {
                    m_schedUpdateList.RemoveAt(i);
                    break;
                }
            }
        }

        void OnReceivedNotificationCallback(string ssgId, string csId, string updateName)
        {
            if (!string.IsNullOrEmpty(ssgId))
            {
                // These are the schedule add, modify and delete success notices; special-day
                // notices go to the branch below.
                if (updateName == "AddScheduleSuccess" ||
                    updateName == "ModifyScheduleSuccess" ||
                    updateName == "DeleteScheduleSuccess")
                {
                    // While a message box from an earlier notice is open, a new notice is dropped
                    // entirely, not deferred, because the modal box can let callbacks re-enter.
                    if (!m_hasMessageBox)
                    {
                        string ssgName = m_configMngr.GetSsgName(ssgId);
                        // An unknown group name skips everything, and the queued updates stay
                        // queued.
                        if (!string.IsNullOrEmpty(ssgName))
                        {
                            m_hasMessageBox = true;

                            Window topWindow = this;
                            // The topmost window becomes the owner of the message box. The
                            // previously active window, or that topmost one, is reactivated
                            // afterwards.
                            GetTopMostWindow(this, ref topWindow);

                            Window activeWindow = ViewerUIUtilities.GetActiveWindow();
                            if (activeWindow == null)
                                activeWindow = topWindow;

                            // Prevent this RecordingSchedType from being updated
                            if (!m_doNotRecordFromSchedType)
                            {
                                // Deselection and the message are skipped while a special-day add
                                // or delete has set the flag, but the refresh below still runs.
                                DeselectAll(controlTabControlRecordingSchedules.SelectedIndex);

                                string message = (string)Application.Current.FindResource("MsgRecordingSchedulesUpdate");
                                // The group name is inserted into the localized message text.
                                message = string.Format(message, ssgName);
                                MessageBox.Show(topWindow, message,
                                        (string)Application.Current.FindResource("MsgProductName"),
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }

                            m_hasMessageBox = false;
                            activeWindow.Activate();

                            // Child dialogs are closed and the group config is cloned again before
                            // the queues run. Special-day changes run before schedule changes, so
                            // schedule refreshes that look up special objects find the current
                            // ones.
                            CloseAllChildDialogs(this);
                            CreateSsgConfigClone(ssgId);
                            ExecuteSchedTypeUpdates();
                            ExecuteOnScheduleUpdates();

                            // Set back the flag to false
                            m_doNotRecordFromSchedType = false;
                        }
                    }
                }
                else if (updateName == "AddSpecialDaySuccess" ||
                         updateName == "DeleteSpecialDaySuccess" ||
                         updateName == "ModifySpecialDaySuccess")
                {
                    // Only special-day adds and deletes set this flag; modifications do not. It is
                    // set before the message box check, so it stays set even when this notice is
                    // dropped.
                    if (updateName == "AddSpecialDaySuccess" ||
                        updateName == "DeleteSpecialDaySuccess")
                    {
                        m_doNotRecordFromSchedType = true;
                    }

                    if (!m_hasMessageBox)
                    {
                        string ssgName = m_configMngr.GetSsgName(ssgId);
                        if (!string.IsNullOrEmpty(ssgName))
                        {
                            m_hasMessageBox = true;

                            Window topWindow = this;
                            GetTopMostWindow(this, ref topWindow);

                            Window activeWindow = ViewerUIUtilities.GetActiveWindow();
                            if (activeWindow == null)
                                activeWindow = topWindow;

                            // Unlike the schedule branch, this branch always deselects and shows
                            // its message.
                            DeselectAll(controlTabControlRecordingSchedules.SelectedIndex);

                            string message = (string)Application.Current.FindResource("MsgRecordingSchedulesTypeUpdate");
                            message = string.Format(message, ssgName);
                            MessageBox.Show(topWindow, message,
                                            (string)Application.Current.FindResource("MsgProductName"),
                                            MessageBoxButton.OK, MessageBoxImage.Exclamation);

                            m_hasMessageBox = false;
                            // Focus returns to the window that was active before the box was
                            // shown.
                            activeWindow.Activate();

                            CloseAllChildDialogs(this);
                            // Same order as the schedule branch: close child dialogs, clone the
                            // group config, apply special-day changes, then schedule changes.
                            CreateSsgConfigClone(ssgId);
                            ExecuteSchedTypeUpdates();
                            ExecuteOnScheduleUpdates();

                            // Set back the flag to false
                            m_doNotRecordFromSchedType = false;
                        }
                    }
                }
            }
        }

        void ExecuteOnScheduleUpdates()
        {
            // An item in the middle of a drag is restored to its pre-drag position and width
            // before the updates are applied.
            if (m_hDraggedSchedItem != null)
                m_hDraggedSchedItem.ResizeSchedItem(m_hDraggedSchedItem.PosBeforeVerticalDrag,
                    m_hDraggedSchedItem.WidthBeforeHorizontalDrag);

            // After the updates, all drag and click state is cleared and mouse capture is
            // released, so an interrupted drag does not continue against rebuilt items.
            ExecuteSchedUpdates();

            // clean up
            m_isClickedOnGrid = false;
            m_isPerformingLeftButtonUp = false;
            m_schedItemForDragging = null;
            m_hDraggedSchedItem = null;
            Mouse.Capture(null);
        }

        void ExecuteSchedUpdates()
        {
            // Tabs that had a deletion are collected once each, so SetButtons runs once per tab.
            // For example, three deletions on tab 1 give one SetButtons(1).
            Collection<int> lstTabSelectionChanged = new Collection<int>();

            SchedUpdateInfo update = new SchedUpdateInfo();
            for (int i = 0; i < m_schedUpdateList.Count; i++)
            {
                update = m_schedUpdateList[i];

                switch (update.UpdateType)
                {
                    case VCM_UpdateType.ScheduleDeleted:
                        if (!lstTabSelectionChanged.Contains(update.Tab))
                            lstTabSelectionChanged.Add(update.Tab);

                        // If nothing is removed from the notified camera, the row currently under
                        // drag, found through m_dragCurCamIndex, is tried with the same schedule
                        // id.
                        if (!RemoveExistingSchedItem(update.Tab, update.SsgId, update.CamId, update.SchedId, update.SsgId))
                        {
                            CameraSchedule camSchedule = GetCamSchedInList(update.Tab, m_dragCurCamIndex);

                            if (camSchedule != null)
                            {
                                string schedTargetCamId = camSchedule.camId;
                                string schedTargetSsgId = camSchedule.ssgId;

                                if (!string.IsNullOrEmpty(schedTargetCamId) && !string.IsNullOrEmpty(schedTargetSsgId))
                                    RemoveExistingSchedItem(update.Tab, schedTargetSsgId, schedTargetCamId, update.SchedId, update.SsgId);
                            }
                        }
                        break;
                    case VCM_UpdateType.ScheduleModified:
                        // Note has to be a 1:1 correspondence between schedules and schedule id per camera id.
                        int camIndex = FindCamInList(update.SsgId, update.CamId, update.Tab);

                        // fall through case for composite cam nodes case, when the SelectionChanged event fires after the message MW received.
                        Collection<RecordingScheduleItem> delSchedItems = GetCamItemListForDelete(camIndex, update.Tab, update.SchedId);

                        if (update.Tab == 0)
                        {
                            if (delSchedItems.Count > 0)
                                DeleteNormalScheduleItems(delSchedItems, camIndex);
                            else
                            {
                                // When the notified camera has no items for the schedule, the row
                                // under drag is searched instead.
                                CameraSchedule camSchedule = GetCamSchedInList(update.Tab, m_dragCurCamIndex);
                                if (camSchedule != null)
                                {
                                    int dragCamIndex = FindCamInList(camSchedule.ssgId, camSchedule.camId, update.Tab);
                                    delSchedItems = GetCamItemListForDelete(dragCamIndex, update.Tab, update.SchedId);
                                    if (delSchedItems.Count > 0)
                                        DeleteNormalScheduleItems(delSchedItems, dragCamIndex);
                                }
                            }
                        }
                        RefreshSchedItems(update.SsgId, update.CamId, update.SchedId);
                        break;
                    case VCM_UpdateType.ScheduleAdded:
                        // A newly added schedule is built from the current document through the
                        // same refresh path.
                        RefreshSchedItems(update.SsgId, update.CamId, update.SchedId);
                        break;
                }

                // Adding schedules to visible repeated schedules
                if(controlTabControlRecordingSchedules.SelectedIndex == 1)
                    ReloadUseWeeklyOnSpecialDay();
            }
            // The queue is cleared only after every entry has been processed.
            m_schedUpdateList.Clear();

            // If necessary, deselect schedules when the number of selected is reduced to one
            for (int i = 0; i < lstTabSelectionChanged.Count; i++)
                SetButtons(lstTabSelectionChanged[i]);
        }

        Collection<RecordingScheduleItem> GetCamItemListForDelete(int index, int tab, string schedId)
        {
            Collection<RecordingScheduleItem> delSchedItems = new Collection<RecordingScheduleItem>();
            // An index of -1 returns an empty collection.
            if (index != -1)
            {
                // Getting the list of CameraSchedule containing schedules of the selected camera/group node.
                CameraSchedule items = null;
                if (tab == 0)
                    items = m_camSchedListNormal[index];
                else if (tab == 1)
                    items = m_camSchedListSpecial[index];

                // Get and add the camindex and the corresponding recordingscheduleitem to the collection.
                RecordingScheduleItem firstItem = null;
                // Every child whose schedule id matches is collected, so all items that share one
                // schedule id are returned together.
                for (int i = 0; i < items.controlGridSched.Children.Count; i++)
                {
                    firstItem = items.controlGridSched.Children[i] as RecordingScheduleItem;

                    if (firstItem != null && firstItem.SchedId.Equals(schedId))
                        delSchedItems.Add(firstItem);
                }
            }
            return delSchedItems;
        }

        void RefreshSchedItems(string ssgId, string camId, string schedId)
        {
            // Nothing is refreshed without Schedule permission for the camera.
            if (m_configMngr.HasPermissionForCamera(ssgId, camId, VCM_PermissionType.ViewRecordingSchedule))
            {
                // The group is found by ID, and the schedule is then searched under that group's
                // parent configuration node.
                XmlNode ssgNode = m_doc.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + ssgId + "']");
                if (ssgNode != null)
                {
                    XmlNode configNode = ssgNode.ParentNode;
                    if (configNode != null)
                    {
                        XmlNode schedNode = configNode.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");

                        if (schedNode != null)
                        {
                            XmlNode modesNode = schedNode.SelectSingleNode("RecordingModes");
                            // The color and label come from RecordingModes; an empty modes node or
                            // an empty label skips the refresh.
                            if (modesNode != null && !string.IsNullOrEmpty(modesNode.InnerText))
                            {
                                Brush color = GetColor(modesNode);
                                string modes = GetSchedItemLabel(modesNode, ssgId);

                                if (color != null && !string.IsNullOrEmpty(modes))
                                {
                                    // A schedule with a Normal child goes through the weekly
                                    // loader, and one with a Special child goes through the
                                    // special path. A node with both children gets both.
                                    if (schedNode.SelectSingleNode("Normal") != null)
                                    {
                                        XmlNodeList weeklyTimeRangeNodes = schedNode.SelectNodes("descendant::WeeklyTimeRange");
                                        LoadNormalSchedule(weeklyTimeRangeNodes, ssgId, camId, schedId, color, modes);
                                    }

                                    if (schedNode.SelectSingleNode("Special") != null)
                                    {
                                        RefreshSpecialSchedItem(ssgId, camId, schedId, color, modes, schedNode);
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        void RefreshSpecialSchedItem(string ssgId, string camId, string schedId, Brush color, string modes, XmlNode schedNode)
        {
            XmlNode specialDayRefNode = schedNode.SelectSingleNode("descendant::SpecialDayRef");
            if (specialDayRefNode != null)
            {
                // The special object is found by the SpecialDayRef text within this group's
                // special list; no match means nothing changes.
                SpecialObject specialObj = GetSpecialObjectFromSsgList(ssgId, specialDayRefNode.InnerText);
                if (specialObj != null)
                {
                    XmlNode startNode = schedNode.SelectSingleNode("descendant::StartTime");
                    double position = -1d;
                    double length = -1d;
                    if (startNode != null)
                    {
                        DateTime startTime = XmlConvert.ToDateTime(startNode.InnerText, XmlDateTimeSerializationMode.Unspecified);
                        // Only hour, minute and second are kept, moved onto 1 January of year 1.
                        // For example, any date at 08:30:00 becomes 08:30 on that base day before
                        // the position is computed.
                        startTime = new DateTime(1, 1, 1, startTime.Hour, startTime.Minute, startTime.Second);
                        position = ComputeSchedItemPosition(0, startTime, 1);
                    }

                    XmlNode durationNode = schedNode.SelectSingleNode("descendant::Duration");
                    if (durationNode != null)
                    {
                        length = ComputeSchedItemLength(durationNode.InnerText, 1);
                    }

                    // Both a start time and a duration are required; if either is missing, the -1
                    // markers stay and nothing changes.
                    if (position != -1d && length != -1d)
                    {
                        // Get existing scheditems
                        RecordingScheduleItem schedItem = GetSchedItem(schedId, specialObj);
                        // An existing item is updated in place for label, color, margin and width.
                        // Otherwise a new item is created and added both to the special object's
                        // list and to tab 1.
                        if (schedItem != null)
                        {
                            // Modify
                            schedItem.Label = modes;
                            schedItem.SetColor(color);
                            schedItem.Margin = new Thickness(position, 0, 0, 0);
                            schedItem.Width = length;
                        }
                        else
                        {
                            // Add
                            schedItem = CreateSchedItem(ssgId, camId, schedId, length, position, color, modes, 1);
                            if (schedItem != null)
                            {
                                specialObj.AddScheduleItemToList(schedItem);
                                AddScheduleItem(schedItem, 1);
                            }
                        }
                    }
                }
            }
        }

        void SelectNewSchedules(string ssgId, string camId, string schedId, int tab)
        {
            // Nothing is selected when the camera has no row on that tab.
            int camIndex = FindCamInList(ssgId, camId, tab);
            if (camIndex != -1)
            {
                if (tab == 0)
                {
                    CameraSchedule camSchedule = m_camSchedListNormal[camIndex];
                    if (camSchedule != null)
                    {
                        // On the weekly tab, items already selected are skipped. Each new one is
                        // added without a button refresh, and SetButtons runs once after the loop.
                        Collection<RecordingScheduleItem> schedItems = GetScheduleItems(ssgId, schedId, camSchedule, false);

                        foreach (RecordingScheduleItem schedItem in schedItems)
                        {
                            if (!schedItem.IsSelected)
                            {
                                schedItem.SelectRepeatedScheduleItem();
                                AddToSelectedListNoSetButton(tab, schedItem);
                            }
                        }
                        SetButtons(tab);
                    }
                }
                else
                {
                    CameraSchedule camSchedule = m_camSchedListSpecial[camIndex];
                    if (camSchedule != null)
                    {
                        RecordingScheduleItem schedItem = null;
                        for (int i = 0; i < camSchedule.controlGridSched.Children.Count; i++)
                        {
                            schedItem = camSchedule.controlGridSched.Children[i] as RecordingScheduleItem;

                            // On the special tab, matching items are selected unless they are
                            // dummy items; their current selection state is not checked.
                            if (schedItem != null && schedItem.SchedId.Equals(schedId) && !schedItem.IsDummy)
                            {
                                schedItem.SelectRepeatedScheduleItem();
                                AddToSelectedListNoSetButton(tab, schedItem);
                            }
                        }
                        SetButtons(tab);
                    }
                }
            }
        }

        void SelectImportedSchedules(Collection<RecordingScheduleItem> importedSchedules)
        {
            // Imported items are always selected on the special tab (tab 1), with one SetButtons
            // call at the end.
            foreach (RecordingScheduleItem schedItem in importedSchedules)
            {
                schedItem.SelectRepeatedScheduleItem();
                AddToSelectedListNoSetButton(1, schedItem);
            }
            SetButtons(1);
        }

        RecordingScheduleItem GetSchedItem(string schedId, SpecialObject specialObj)
        {
            // Returns the first item in the special object's list with a matching schedule id, or
            // null.
            if (!string.IsNullOrEmpty(schedId) && specialObj != null && specialObj.SchedItemList != null)
            {
                RecordingScheduleItem scheditem = null;
                for (int i = 0; i < specialObj.SchedItemList.Count; i++)
                {
                    scheditem = specialObj.SchedItemList[i];
                    if (scheditem != null && scheditem.SchedId.Equals(schedId))
                        return scheditem;
                }
            }
            return null;
        }
        void UpdateSchedTypes(string ssgId, string specialId, VCM_UpdateType type)
        {
            // The special dates list is cleared even when the ids are empty and nothing is queued.
            controlListBoxSpecialDates.Items.Clear();

            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(specialId))
            {
                SchedTypeUpdateInfo schedTypeUpdate = new SchedTypeUpdateInfo(ssgId, specialId, type);
                m_schedTypeUpdateList.Add(schedTypeUpdate);
            }
        }

        /// <summary>
        /// Applies queued special-day changes in arrival order. Adds and deletes set
        /// m_isSchedTypeUpdate, modifications do not, and the queue is cleared after all entries
        /// run.
        /// </summary>
        void ExecuteSchedTypeUpdates()
        {
            SchedTypeUpdateInfo schedTypeUpdate = new SchedTypeUpdateInfo();
            for (int i = 0; i < m_schedTypeUpdateList.Count; i++)
            {
                schedTypeUpdate = m_schedTypeUpdateList[i];

                switch (schedTypeUpdate.UpdateType)
                {
                    case VCM_UpdateType.SpecialDayAdded:
                        m_isSchedTypeUpdate = true;
                        AddSpecialDay(schedTypeUpdate.SsgId, schedTypeUpdate.SpecialId);
                        break;

                    case VCM_UpdateType.SpecialDayDeleted:
                        m_isSchedTypeUpdate = true;
                        DeleteSpecialDay(schedTypeUpdate.SsgId, schedTypeUpdate.SpecialId, true);
                        break;

                    case VCM_UpdateType.SpecialDayModified:
                        ModifySpecialDay(schedTypeUpdate.SsgId, schedTypeUpdate.SpecialId);
                        break;
                }
            }
            m_schedTypeUpdateList.Clear();
        }
    }
}
