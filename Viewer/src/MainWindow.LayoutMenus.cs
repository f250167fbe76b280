/*
 * Handles the main window's menu and toolbar events. Window-menu handlers toggle single-instance
 * tool dialogs: a click closes the dialog if it is visible, or shows and fills it otherwise.
 * Menu-opened handlers enable or disable items from the layout manager, the communication manager,
 * permissions and restriction limits. The Layouts menus are rebuilt from m_browser, a cursor that
 * is moved with SetRoot, DownOneLevel, MoveToNext and UpOneLevel, so every descent must be matched
 * by a climb back up. DeriveLogicalPath rebuilds a layout's path from the Tags of its parent menu
 * items. The Back and Forward buttons move the current tab's history index, and DisplayLayout
 * loads the layout at that index or removes the entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Schema;
using ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class MainWindow : Window
    {
        #region Event Handler

        /*This function handles the click event of Camera Control menu item in Window menu.*/

        private void OnMenuWindowCameraControlClick(object sender, RoutedEventArgs e)
        {
            // The Window-menu handlers below work as toggles. If the dialog is already on screen,
            // the click closes it and returns. Otherwise the dialog is launched and its content is
            // set up.
            CameraControl camInstance = CameraControl.GetInstance();
            if (camInstance.IsVisible)
            {
                camInstance.Close();
                return;
            }
            else
            {
                MainWindowUtilities.LaunchDialog(camInstance, MainWindowUtilities.ShowDialogType.ShowActivate);
                // Camera-specific controls are filled only when exactly one video window is
                // selected. Any other count, including zero, disables camera control and the zoom
                // slider.
                if (m_lytUIMngr.GetSelVWCount() == 1)
                {
                    bool isSingleSelected = false;
                    DateTime time = new DateTime();
                    bool liveVideo = false;
                    VVM.PlaybackRate rate = new VVM.PlaybackRate();

                    // GetSelectedVWInfo fills all four ref locals, but only isSingleSelected is
                    // read afterwards. The time, live flag and playback rate are discarded.
                    m_lytUIMngr.SrcCurView.GetSelectedVWInfo(ref isSingleSelected, ref time, ref liveVideo,
                                                             ref rate);

                    if (isSingleSelected)
                    {
                        VideoWindowFrameworkElement vwLoc =
                            m_lytUIMngr.GetSelectedVideoWindows()[0] as VideoWindowFrameworkElement;

                        // A camera-control request is sent only when the sender is a Button, no
                        // camera control is held yet for the selected SSG and camera, and live
                        // video has started on the selected window. A MenuItem sender fails the
                        // Button cast, so a menu click never requests control.
                        if ((sender as Button) != null && !m_videoMngr.HasCameraControl(m_selSsgId, m_selId) &&
                            vwLoc.IsLiveVideoStarted)
                        {
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.NotifyVWDisplayMessage(m_selSsgId, m_selId);
                                // message is displayed until a frame of camera control is received
                            m_videoMngr.GetCameraControl(m_selSsgId, m_selId);
                        }
                        // The dialog UI is refreshed with m_selId and m_selSsgId, not with the ids
                        // of vwLoc. The slider is enabled before the view pushes the camera's zoom
                        // value into it.
                        CameraControl.UpdateCamControlUI(m_selId, m_selSsgId);
                        camInstance.UpdateZoomSlider(true);

//Update the Zoom Slider UI (in Camera Control) for the selected camera.
                        m_lytUIMngr.SrcCurView.UpdateZoomSlider(m_selSsgId, m_selId);
                    }
                    else
                    {
                        camInstance.DisableCameraCtrl();
                        camInstance.UpdateZoomSlider(false);
                    }
                }
                else
                {
                    camInstance.DisableCameraCtrl();
                    camInstance.UpdateZoomSlider(false);
                }
                // Activation runs on every path that opens the dialog, so it comes to the front
                // even when its controls were disabled.
                camInstance.Activate();
            }
        }

        /*This function handles Camera Selector menu item in Window menu*/

        private void OnMenuWindowCameraSelectorClick(object sender, RoutedEventArgs e)
        {
            // Same toggle pattern: a visible selector is closed, a hidden one is launched through
            // LaunchDialog with the ShowActivate mode.
            CameraSelector cameraSelectInstance = CameraSelector.GetInstance();
            if (cameraSelectInstance.IsVisible)
            {
                cameraSelectInstance.Close();
                return;
            }
            else
            {
                MainWindowUtilities.LaunchDialog(cameraSelectInstance, MainWindowUtilities.ShowDialogType.ShowActivate);
            }
        }

        /*This function handles Live Events Log menu item in Window menu*/

        private void OnMenuWindowLiveEventsLogClick(object sender, RoutedEventArgs e)
        {
            // IsVisible reports whether the window is actually on screen, while Visibility is the
            // requested state. So when the dialog is not on screen, this branch flips the
            // requested state instead of showing it unconditionally.
            LiveEventsList NetEventsList = LiveEventsList.GetInstance();
            if (NetEventsList.IsVisible)
            {
                NetEventsList.Close();
                return;
            }
            else
            {
                // The owner is set before the visibility changes, so the events list is attached
                // to the main window when it appears.
                MainWindowUtilities.SetOwner(NetEventsList);
                if ((NetEventsList.Visibility) == Visibility.Visible)
                    NetEventsList.SetVisibility(Visibility.Hidden);
                else
                {
                    NetEventsList.SetVisibility(Visibility.Visible);
                    // The grid is refreshed only when the list is made visible, so it shows
                    // current events rather than those from its last display.
                    NetEventsList.EventsGridInstance.RefreshView();
                }
            }
        }

        /*This function handles Panorama menu item in Window menu*/

        private void OnMenuWindowPanoramaClick(object sender, RoutedEventArgs e)
        {
            // The instance is fetched for the currently selected SSG and camera. After Show,
            // UpdatePanoramaUI loads those same ids into the window.
            Panorama panoramaInstance = Panorama.GetInstance(m_selSsgId, m_selId);
            if (panoramaInstance.IsVisible)
            {
                panoramaInstance.Close();
                return;
            }
            else
            {
                panoramaInstance.Owner = this; // Set main window as a owner of Panaroma.
                panoramaInstance.Icon = Icon;
                panoramaInstance.Show();
                panoramaInstance.UpdatePanoramaUI(m_selSsgId, m_selId);
            }
        }

        /*This function handles Resume menu item in View menu.*/

        private void OnResumeLayoutSequenceClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.DeselectAllVW(m_lytUIMngr.SrcCurView);
                // deselect the selected video window before resuming.
            m_lytUIMngr.ResumeCurrentLytSeq();
        }

        /*This function handles Viewer PTZ menu item in the Window menu.*/

        private void OnMenuWindowViewerPTZClick(object sender, RoutedEventArgs e)
        {
            ViewerPTZ viewerPTZInstance = ViewerPTZ.GetInstance();
            if (viewerPTZInstance.IsVisible)
            {
                viewerPTZInstance.Close();
                return;
            }
            else
            {
                // When the helper returns a video window, the PTZ dialog is pointed at that
                // window's SSG and camera before it is shown. When it returns null,
                // UpdateViewerPTZUI is not called.
                VideoWindowFrameworkElement selectedVideoWindows = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                if (selectedVideoWindows != null)
                {
                    viewerPTZInstance.UpdateViewerPTZUI(selectedVideoWindows.SsgId, selectedVideoWindows.CamId);
                }

                viewerPTZInstance.Owner = this;
                    // Set main window as a owner of Viewer PTZ.
                viewerPTZInstance.Icon = Icon;
                viewerPTZInstance.Show();
            }
        }

        /*This function handles the Mouse Enter event of Layout menu in menu bar.*/

        private void MenuLayoutMouseEnter(object sender, RoutedEventArgs e)
        {
            // Recording the menubar location lets CloseLayoutSubMenu later close this menu rather
            // than the toolbar one.
            m_layoutMenuLocation = "LayoutMenuInMenubar";
            if (!(controlMenuItemLayouts.IsSubmenuOpen))
            {
                // The first 13 items of the menubar Layouts menu are kept and everything after
                // them is removed before MenuLayoutRefresh adds it again. For example, 20 items
                // become 13. This runs only while the submenu is closed, so an open menu is never
                // rebuilt under the pointer.
                while (controlMenuItemLayouts.Items.Count > 13)
                {
                    controlMenuItemLayouts.Items.RemoveAt(controlMenuItemLayouts.Items.Count - 1);
                }
                MenuLayoutRefresh();
            }

            // m_prevItem's highlight is reset to the system menu colours. This handler does not
            // clear or replace m_prevItem.
            if (!(m_prevItem == null))
            {
                m_prevItem.Background = (Brush)SystemColors.MenuBrush;
                m_prevItem.Foreground = (Brush)SystemColors.MenuTextBrush;
            }
        }

        /*This function handles the Menu opened event of the Edit Menu in toolbar */

        private void OnEditMenuOpened(object sender, RoutedEventArgs e)
        {
            // Opening the Edit menu pauses the current layout sequence, so the selection the items
            // act on does not change while the menu is open.
            m_lytUIMngr.PauseCurrentLytSeq();
            LYT.LYT_Layout lyt = m_lytUIMngr.GetCurrentLayout();
            int selVWCount = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount();

            // Cut, Copy and Delete are enabled together, only when at least one video window is
            // selected and the layout is not a dynamic layout.
            if (selVWCount == 0 || lyt is LYT.LYT_DynamicLayout)
            {
                controlMenuItemCut.IsEnabled = false;
                controlMenuItemCopy.IsEnabled = false;
                controlMenuItemDelete.IsEnabled = false;
            }
            else
            {
                controlMenuItemCut.IsEnabled = true;
                controlMenuItemCopy.IsEnabled = true;
                controlMenuItemDelete.IsEnabled = true;
            }

            // Paste needs clipboard data in the "ViewerVideoWindow" format and a static layout.
            // Dynamic layouts and any other layout type keep it disabled.
            IDataObject iData = Clipboard.GetDataObject();
            if (iData.GetDataPresent("ViewerVideoWindow") && m_lytUIMngr.GetCurrentLayout() is LYT.LYT_StaticLayout)
            {
                controlMenuItemPaste.IsEnabled = true;
            }
            else
            {
                controlMenuItemPaste.IsEnabled = false;
            }

            // Select All is disabled when every window is already selected. This includes a layout
            // with no windows, where 0 equals 0.
            if (m_lytUIMngr.GetSelVWCount() == m_lytUIMngr.GetVWCount())
            {
                controlMenuItemSelectAll.IsEnabled = false;
            }
            else
            {
                controlMenuItemSelectAll.IsEnabled = true;
            }
        }

        /*This function handles the Menu opened event of the File Menu in menuBar */

        private void OnFileMenuOpened(object sender, RoutedEventArgs e)
        {
            // SSGs that are still disconnecting are not counted as connected. For example, 3
            // connected with 1 disconnecting gives 2.
            int connectedSSCCount = m_commMngr.GetConnectedSsgIds().Count -
                                    m_commMngr.GetOngoingDisconnectionSsgsCount();
            // Disconnect starts enabled and is turned off when one or fewer SSGs count as
            // connected, so the menu never offers to disconnect the last one.
            controlMenuItemDisconnectFromStorageServerGroup.IsEnabled = true;

            if (connectedSSCCount <= 1)
            {
                controlMenuItemDisconnectFromStorageServerGroup.IsEnabled = false;
            }

            // Connect is disabled once the count reaches MaximumSSGConnected. With a limit of 2
            // and a count of 2, it is disabled.
            if (connectedSSCCount >= m_restrictionInfos.MaximumSSGConnected)
            {
                controlMenuItemConnectToStorageServerGroup.IsEnabled = false;
            }
            else
            {
                controlMenuItemConnectToStorageServerGroup.IsEnabled = true;
            }

            // New Window is compared against MaximumMainWindow only when a count handler is
            // attached. Without one, its enabled state is left as it was.
            if (GetMainWindowCountHandler != null)
            {
                controlMenuItemNewWindow.IsEnabled = (GetMainWindowCountHandler.Invoke() <
                                                      m_restrictionInfos.MaximumMainWindow);
            }

            // New Tab is only ever disabled here. Re-enabling it is left to other code.
            if (m_lytUIMngr.IsMaxNumTabs())
            {
                controlMenuItemNewTab.IsEnabled = false;
            }
        }

        /*This function handles the Menu opened event of the Settings Menu in menu bar */

        private void OnSettingsMenuOpened(object sender, RoutedEventArgs e)
        {
            Collection<String> connectedSsgIds = m_commMngr.GetConnectedSsgIds();

            // The Viewer Settings permission check is skipped when connected with SSLite, and the
            // item then keeps whatever enabled state it had.
            if (!SSC.SSC_Utilities.IsConnectedWithSSLite())
            {
                // HasPermissions is given every connected SSG id together with the
                // ViewViewerSettings permission, and its result is used directly as the enabled
                // state.
                controlMenuItemViewerSettings.IsEnabled = m_configMngr.HasPermissions(connectedSsgIds,
                                                                                      VCM.VCM_PermissionType.
                                                                                          ViewViewerSettings);
            }
        }

        /*This function handles the Menu opened event of the View Menu in menu bar */

        private void OnViewMenuOpened(object sender, RoutedEventArgs e)
        {
            // The View menu reuses the split-menu focus logic. Its sender and event arguments are
            // not read, so nulls are passed.
            OnMenuFocused(null, null);
        }

        /*This function handles the Menu opened event of the Window Menu in menu bar */

        private void OnWindowMenuOpened(object sender, RoutedEventArgs e)
        {
            // The check marks are set from the dialogs' current state each time the menu opens.
            // Camera Selector and Camera Control are checked by whether an instance exists, the
            // log and Panorama by visibility, and PTZ needs both an instance and visibility.
            controlMenuItemCameraSelector.IsChecked = CameraSelector.HasInstance();
            controlMenuItemCameraControl.IsChecked = CameraControl.HasInstance();
            controlMenuItemLiveEventsLog.IsChecked = LiveEventsList.IsDialogVisible();
            controlMenuItemPanorama.IsChecked = Panorama.IsDialogVisible();
            controlMenuItemAudioPanel.IsChecked = !Audio.IsAudioClosed;
            controlMenuItemViewerPTZ.IsChecked = ViewerPTZ.HasInstance() && ViewerPTZ.IsDialogVisible();
        }

        /*This function handles the Focused event of any one of the split Menus present in the menu bar */

        private void OnMenuFocused(object sender, RoutedEventArgs e)
        {
            // Resume is enabled only when GetCurItemType returns 2. The sequence is then paused on
            // every call, so after any of these menus is used, Resume is the way to restart it.
            if (m_lytUIMngr.GetCurItemType() == 2)
            {
                controlMenuItemResumeLayoutSequence.IsEnabled = true;
            }
            else
            {
                controlMenuItemResumeLayoutSequence.IsEnabled = false;
            }
            m_lytUIMngr.PauseCurrentLytSeq();
        }

        /*This function handles the event when the layout Menu in menu bar is closed.*/

        private void ParentMenuItemUnloadedMenubar(object sender, RoutedEventArgs e)
        {
            // Called both as the Unloaded handler of the menubar layout items and directly from
            // CloseLayoutSubMenu with null arguments. It closes the submenu and clears the checked
            // state.
            controlMenuItemLayouts.IsSubmenuOpen = false;
            controlMenuItemLayouts.IsChecked = false;
        }

        /*This function handles the event when the layout Menu in toolbar is closed.*/

        private void ParentMenuItemUnloadedToolbar(object sender, RoutedEventArgs e)
        {
            // Toolbar counterpart: closes the toolbar layout submenu and unchecks the Layouts
            // toggle button.
            controlMenuItemLayoutMenu.IsSubmenuOpen = false;
            controlToggleButtonLayouts.IsChecked = false;
        }

        /*This function closes the sub menu of Layout.*/

        private void CloseLayoutSubMenu()
        {
            // Nothing happens until a layout menu has recorded its location. Any value other than
            // the menubar string is treated as the toolbar, and focus moves to the toolbar toggle
            // in both cases.
            if (!(string.IsNullOrEmpty(m_layoutMenuLocation)))
            {
                if (m_layoutMenuLocation.Equals("LayoutMenuInMenubar"))
                {
                    ParentMenuItemUnloadedMenubar(null, null);
                }
                else
                {
                    ParentMenuItemUnloadedToolbar(null, null);
                }

                controlToggleButtonLayouts.Focus();
            }
        }

        /*This function creates the low-level layout context menu.*/

        private void CreateLayoutContextMenu(MenuItem contextMenu)
        {
            // Builds the right-click menu attached to each layout entry: Open, Open in New Window,
            // Open in New Tab, then Delete and Properties, each group separated. Headers come from
            // application resources via FindResource, which throws if a key is missing.
            ContextMenu layoutCM = new ContextMenu();

            MenuItem openLayoutItem = new MenuItem();
            openLayoutItem.Header = Application.Current.FindResource("MenuOpen").ToString();
            openLayoutItem.Click += OnOpenLayoutClick;
            layoutCM.Items.Add(openLayoutItem);

            MenuItem openLayoutInNewWindow = new MenuItem();
            openLayoutInNewWindow.Header = Application.Current.FindResource("MenuOpenInNewWindow").ToString();
            openLayoutInNewWindow.Click += OnOpenLayoutInNewWindowClick;
            layoutCM.Items.Add(openLayoutInNewWindow);

            MenuItem openLayoutInNewTab = new MenuItem();
            openLayoutInNewTab.Header = Application.Current.FindResource("MenuOpenInNewTab").ToString();
            openLayoutInNewTab.Click += OnOpenLayoutInNewTabClick;
            layoutCM.Items.Add(openLayoutInNewTab);

            Separator separator = new Separator();
            layoutCM.Items.Add(separator);

            MenuItem deleteLayout = new MenuItem();
            deleteLayout.Header = Application.Current.FindResource("MenuDelete").ToString();
            deleteLayout.Click += OnDeleteLayoutClick;
            layoutCM.Items.Add(deleteLayout);

            Separator separator2 = new Separator();
            layoutCM.Items.Add(separator2);

            MenuItem lytProperty = new MenuItem();
            lytProperty.Header = Application.Current.FindResource("MenuProperties").ToString();
            lytProperty.Click += OnLayoutPropertiesClick;
            layoutCM.Items.Add(lytProperty);

            contextMenu.ContextMenu = layoutCM;
        }

        /// <summary>
        /// This function is used to derive the LogicalPath.
        /// This function will recursively call itself untill it finds the parent menuItem as controlMenuLayouts.
        /// This function will keep on inserting the Tag of parent MenuItem starting from index 0 and add to
        /// parameter logicalPath.
        /// </summary>
        /// <param name="item">MenuItem.</param>
        /// <param name="logicalPath">The Logical Path.</param>
        public void DeriveLogicalPath(MenuItem item, ref LYT.LYT_LogicalPath logicalPath)
        {
            // Recursion stops when item is null or its parent is controlMenuItemLayouts. The
            // entry's own Tag, its id, is never added, only the Tags of its ancestors.
            if ((item != null) && !(Equals(item.Parent, this.controlMenuItemLayouts)))
            {
                MenuItem parentItem = item.Parent as MenuItem;
                if (parentItem != null)
                {
                    // A parent with no logical parent or a ContextMenu parent is treated as top
                    // level. Its Tag is added and the recursion ends there.
                    if (parentItem.Parent == null || (parentItem.Parent is ContextMenu))
                    {
                        // Double underscores in the Tag are collapsed to single ones before the
                        // Tag becomes a path part.
                        string str = ((string) parentItem.Tag).Replace("__", "_");

                        // Each new part goes in front of the existing ones, so the finished path
                        // reads from the root down. Example: an entry inside folder B, inside
                        // folder A, inside SSG item S gives [B], then [A,B], then [S,A,B], and the
                        // walk stops because S's parent is controlMenuItemLayouts.
                        if (!LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath))
                        {
                            logicalPath.InsertPathPartAt(0, new LYT.LYT_InvariantLogicalPathPart(str));
                        }
                        else
                        {
                            logicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(str));
                        }
                    }
                    else
                    {
                        // Intermediate folders with a null Tag add nothing, but the walk still
                        // continues upward through them.
                        if (parentItem.Tag != null)
                        {
                            string str = ((string) parentItem.Tag).Replace("__", "_");
                            if (!LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath))
                            {
                                logicalPath.InsertPathPartAt(0, new LYT.LYT_InvariantLogicalPathPart(str));
                            }
                            else
                            {
                                logicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(str));
                            }
                        }

                        DeriveLogicalPath(parentItem, ref logicalPath);
                    }
                }
            }
        }

        /// <summary>
        /// To Get Menu Items from the XMLs.
        /// </summary>
        /// <param name="parent">Parent MenuItem.</param>
        /// <param name="objControl">Control MenuItem.</param>
        private void GetMenuItems(MenuItem parent, object objControl)
        {
            // Builds one MenuItem for the browser entry under the cursor, adds it to parent, then
            // recurses to the next sibling. When there are no more siblings it climbs one level,
            // so each successful DownOneLevel made by the caller is balanced.
            string iName = m_browser.GetName();
            MenuItem currMenuItem = new MenuItem();
            // WPF treats a single underscore in a Header as an access-key marker. Doubling it
            // makes names containing underscores display literally.
            currMenuItem.Header = iName.Replace("_", "__");
            currMenuItem.GotKeyboardFocus += LytMenuItemsGotKeyboardFocus;

            if (m_browser.IsFolder())
            {
                // An empty folder, where DownOneLevel returns false, still gets a menu item but no
                // children. A non-empty one is filled recursively before its Tag and icon are set.
                if (m_browser.DownOneLevel())
                {
                    GetMenuItems(currMenuItem, objControl);
                }
                // Folders are tagged with their name, while layout entries are tagged with their
                // id, which is what DeriveLogicalPath collects from ancestors.
                currMenuItem.Tag = iName;
                Image folderImage = new Image();
                folderImage.Source = ((Image) Application.Current.FindResource("LayoutFolderIcon")).Source;
                currMenuItem.Icon = folderImage;
            }
            else
            {
                Image layoutImage;
                Image dynamicLayoutImage;
                Image layoutSequenceImage;
                // File type 0 and file type 1 share the handler m_routedEventHandler3; every other type uses m_routedEventHandler4.
                if (m_browser.GetFileType() == 0)
                {
                    currMenuItem.AddHandler(MenuItem.ClickEvent, m_routedEventHandler3);
                    layoutImage = new Image();
                    layoutImage.Source = ((Image) Application.Current.FindResource("LayoutIcon")).Source;
                    currMenuItem.Icon = layoutImage;
                }
                else if (m_browser.GetFileType() == 1)
                {
                    currMenuItem.AddHandler(MenuItem.ClickEvent, m_routedEventHandler3);
                    dynamicLayoutImage = new Image();
                    dynamicLayoutImage.Source =
                        ((Image) Application.Current.FindResource("DynamicLayoutIcon")).Source;
                    currMenuItem.Icon = dynamicLayoutImage;
                }
                else
                {
                    // Any file type other than 0 or 1 falls through to the layout-sequence handler
                    // and icon.
                    currMenuItem.AddHandler(MenuItem.ClickEvent, m_routedEventHandler4);
                    layoutSequenceImage = new Image();
                    layoutSequenceImage.Source = ((Image) Application.Current.FindResource("LayoutSequenceIcon")).Source;
                    currMenuItem.Icon = layoutSequenceImage;
                }

                string iId = m_browser.GetId();
                currMenuItem.Tag = iId;

                // objControl is passed unchanged through the recursion, so every entry in one
                // build gets the same context-menu-opening handler. The toolbar menu is matched by
                // reference, and anything else is treated as the menubar.
                if (objControl == controlMenuItemLayoutMenu) // for the toolbar
                {
                    currMenuItem.ContextMenuOpening += OnLayoutToolbarContextMenuOpening;
                }
                else // for the menubar
                {
                    currMenuItem.ContextMenuOpening += OnLayoutMenuContextMenuOpening;
                }
                CreateLayoutContextMenu(currMenuItem);
            }

            // Items are added in the order the browser visits them, so the menu keeps the
            // browser's order.
            parent.Items.Add(currMenuItem);
            // Each sibling costs one more recursion level, so the stack depth grows with the
            // number of entries in a folder.
            if (m_browser.MoveToNext())
            {
                GetMenuItems(parent, objControl);
            }
            else
            {
                m_browser.UpOneLevel();
            }
        }

        /// <summary>
        /// This function handles the event when one of the layout on the menu items got the keyboard focus.
        /// </summary>
        private void LytMenuItemsGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            MenuItem currentFocus = sender as MenuItem;
            // The previous highlight is cleared only when focus lands on an item whose own submenu
            // is not open.
            if (currentFocus != null && currentFocus.IsSubmenuOpen == false)
            {
                if (m_prevItem != null)
                {
                    m_prevItem.Background = (Brush)SystemColors.MenuBrush;
                    m_prevItem.Foreground = (Brush)SystemColors.MenuTextBrush;
                }
            }
        }

        /// <summary>
        /// This function checks whether the layout to be displayed is missing from both the layout and the layout sequence lists.
        /// </summary>
        /// <returns></returns>
        private bool IsLayoutInList()
        {
            // Returns true only when both lookups return -1, meaning neither the layout list nor
            // the sequence list contains m_lytName at m_strCurLogicalPath.
            if (((App) Application.Current).LytMngr.FindLayoutInList(m_lytName, m_strCurLogicalPath) == -1 &&
                ((App) Application.Current).LytMngr.FindLayoutSeqInList(m_lytName, m_strCurLogicalPath) == -1)
            {
                return true;
            }

            return false;
        }

        /*This function is the timer callback that opens the layout in a new window.*/

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped and disposed first, so this callback acts once.
            ViewerComm.CMN.ViewerTimer lclTimer = ((ViewerComm.CMN.ViewerTimer) sender);
            lclTimer.Stop();
            lclTimer.Dispose();
            m_OpenLayoutClickDelegate = OpenInNewWindow;
            // The target window receives the item, name and path first, and then OpenInNewWindow
            // is queued on the dispatcher at Input priority with that window as its argument.
            MainWindow window = ViewerUIUtilities.GetMainWindow.Invoke(0);
            if (window != null)
            {
                window.LayoutItem = m_item;
                window.LayoutName = m_lytName;
                window.LayoutPath = m_strCurLogicalPath;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, m_OpenLayoutClickDelegate, window);
            }
        }

        /*This function is the timer callback that updates the audio UI.*/

        private void OnAudioIntervalElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Same one-shot pattern as OnTimerElapsed. The window returned by GetMainWindow is
            // only checked for null, and UpdateAudioUI is queued on this window's dispatcher.
            ViewerComm.CMN.ViewerTimer lclTimer = ((ViewerComm.CMN.ViewerTimer) sender);
            lclTimer.Stop();
            lclTimer.Dispose();
            m_UpdateAudioUIDelegate = UpdateAudioUI;
            MainWindow window = ViewerUIUtilities.GetMainWindow.Invoke(0);
            if (window != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, m_UpdateAudioUIDelegate);
            }
        }

        /*This function is responsible for constructing the menus of "Layouts" in the application: in menubar.*/

        private void SetLayoutMenuItems(object objControl)
        {
            // The browser is reset to the root and lowered to the first top-level entry. Each
            // top-level entry is either the "Personal" folder or an SSG id.
            m_browser.SetRoot();
            m_browser.DownOneLevel();
            MenuItem parent = objControl as MenuItem;
            do
            {
                string iName = m_browser.GetName();
                MenuItem currMenuItem = new MenuItem();

                // The Unloaded handler is picked by which control is being filled. A ContextMenu
                // target matches neither, so its items get no Unloaded handler.
                if (Equals(parent, controlMenuItemLayouts))
                {
                    currMenuItem.Unloaded += ParentMenuItemUnloadedMenubar;
                }
                else if (Equals(parent, controlMenuItemLayoutMenu))
                {
                    currMenuItem.Unloaded += ParentMenuItemUnloadedToolbar;
                }

                // TryFindResource returns null when the style is missing, and the item then keeps
                // its default style.
                currMenuItem.Style = TryFindResource("LayoutMenuItemDefaultStyle") as Style;

                // Any top-level name other than "Personal" is treated as an SSG id.
                if (iName.CompareTo("Personal") != 0)
                {
                    // Before trying to Form the SSG MenuItem check whether i have View Layout Permission for that SSG.
                    if (!m_configMngr.HasPermission(iName, VCM.VCM_PermissionType.ViewSharedLayouts))
                        continue;

                    currMenuItem.Tag = iName;
                    currMenuItem.Header = m_commMngr.GetSSGName(iName).Replace("_", "__");

                    // GetMenuItems ends with UpOneLevel, which returns the cursor to the top level
                    // for the outer MoveToNext.
                    if (m_browser.DownOneLevel())
                    {
                        GetMenuItems(currMenuItem, objControl);
                    }
                }
                else
                {
                    currMenuItem.Tag = "Personal";
                    currMenuItem.Header = Application.Current.FindResource("stringConstantIdsPersonal").ToString();
                    // hasUserFolders records whether the descent happened, so the climb afterwards
                    // is made only when it is needed.
                    bool hasUserFolders = m_browser.DownOneLevel();

                    do
                    {
                        // Personal sub-folders are named "user/ssgId" and are shown only when
                        // their SSG is connected. A folder "u/S" whose SSG display name is N gets
                        // the header "u (N)" and the Tag "u/S".
                        if (ViewerUIUtilities.IsFolderUserSSGIdConnected(m_browser.GetName()))
                        {
                            MenuItem _tempMenuItem = new MenuItem();
                            char[] sep = { '/' };
                            string[] ssgUser = m_browser.GetName().Split(sep);
                            String ssgName = m_commMngr.GetSSGName(ssgUser[1]);

                            _tempMenuItem.Header = ssgUser[0] + " (" + ssgName + ")";
                            _tempMenuItem.Tag = ssgUser[0] + "/" + ssgUser[1];

                            Image folderImage = new Image();
                            folderImage.Source = ((Image) Application.Current.FindResource("LayoutFolderIcon")).Source;
                            _tempMenuItem.Icon = folderImage;

                            // With more than one SSG connected, each user folder becomes its own
                            // child item. With one, the folder item is dropped and its layouts go
                            // straight under Personal, whose Tag becomes "Personal", a directory
                            // separator, then "u/S".
                            if (m_commMngr.GetConnectedSSGCount() > 1)
                            {
                                currMenuItem.Items.Add(_tempMenuItem);
                            }
                            else
                            {
                                _tempMenuItem = currMenuItem;
                                _tempMenuItem.Tag = "Personal" + Path.DirectorySeparatorChar +
                                                    ssgUser[0] + "/" + ssgUser[1];
                            }
                            if (m_browser.DownOneLevel())
                            {
                                GetMenuItems(_tempMenuItem, objControl);
                            }
                        }
                    } while (m_browser.MoveToNext());
                    if (hasUserFolders)
                    {
                        m_browser.UpOneLevel();
                    }
                }
                // The finished top-level item is added to objControl if that is a MenuItem,
                // otherwise to a ContextMenu. Any other type receives nothing.
                MenuItem controlMenuItem = objControl as MenuItem;

                Image folderImage1 = new Image();
                folderImage1.Source = ((Image) Application.Current.FindResource("LayoutFolderIcon")).Source;
                currMenuItem.Icon = folderImage1;

                if (controlMenuItem != null)
                {
                    controlMenuItem.Items.Add(currMenuItem);
                }
                else
                {
                    ContextMenu controlContextMenu = objControl as ContextMenu;

                    if (controlContextMenu != null)
                    {
                        controlContextMenu.Items.Add(currMenuItem);
                    }
                }
            } while (m_browser.MoveToNext());
        }

        /*This function set the acknowledge event button state.*/

        public void SetAcknowledgeEventState(EventItem item)
        {
            // A non-null item is stored and enables the command. A null item only disables it,
            // leaving the previously stored item in place.
            if (item != null)
            {
                m_eventItemToBeAcknowledged = item;
                controlMenuItemAcknowledgeEvent.IsEnabled = true;
            }
            else
            {
                controlMenuItemAcknowledgeEvent.IsEnabled = false;
            }
        }

        /// <summary>
        /// This function iterates through the item list that is present in the instance of hstory,
        /// check if the Layout present in the list still exists or not, if not it removes from the list.
        /// </summary>
        /// <param name="lytHistory">Instance of LytHistory</param>
        private void DisplayLayout(UI.LytHistory lytHistory, int layoutIndex, int tabIndex, HistoryAction action)
        {
            // An index outside the history does nothing. Otherwise the entry's name and logical
            // path are looked up again from its OpqId and SsgId.
            int num = lytHistory.History.Count;
            if ((layoutIndex >= 0) && (layoutIndex < num))
            {
                string layoutName = ((App) Application.Current).DirMngr.GetName(lytHistory.History[layoutIndex].OpqId,
                                                                                lytHistory.History[layoutIndex].SsgId);

                LYT.LYT_LogicalPath logicalPath = ((App) Application.Current).DirMngr.GetNewLogicalPath(
                    lytHistory.History[layoutIndex].OpqId, lytHistory.History[layoutIndex].SsgId);

                if (!(string.IsNullOrEmpty(layoutName)) && !(LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath)))
                {
                    // When the entry is the layout already active in this tab, with the same name
                    // and path, it is simply reloaded.
                    if (string.Compare(layoutName, m_lytUIMngr.ActiveLytList[tabIndex].Name) == 0 &&
                        logicalPath == m_lytUIMngr.ActiveLytList[tabIndex].LogicalPath)
                    {
                        LoadLayout(layoutName, logicalPath);
                    }
                    else
                    {
                        // When either the layout list or the sequence list contains the entry, a
                        // message is shown, the entry is removed and the history buttons are
                        // updated, and the layout is not loaded.
                        if (((App) Application.Current).LytMngr.FindLayoutInList(layoutName, logicalPath) != -1 ||
                            ((App) Application.Current).LytMngr.FindLayoutSeqInList(layoutName, logicalPath) != -1)
                        {
                            string str = layoutName + (string) Application.Current.FindResource("MsgHistoryOpen");
                            NVR30MessageBox.Show(this, str, MessageBoxButton.OK, MessageBoxImage.Error);
                            lytHistory.History.RemoveAt(layoutIndex);
                            m_lytUIMngr.LayoutHistory[tabIndex] = lytHistory;
                            // After a Forward removal the index moves back by one. For example, 2
                            // to 3, remove entry 3, index set to 2. After a Back removal the index
                            // is left alone and now points at the entry that followed the removed
                            // one.
                            if (action.Equals(HistoryAction.Forward))
                            {
                                m_lytUIMngr.SetCurIndex(layoutIndex - 1);
                            }
                            UpdateLayoutsHistoryButtons();
                            return;
                        }
                        LoadLayout(layoutName, logicalPath);
                    }
                }
                else
                {
                    // An empty name or path means the entry no longer resolves, so the message
                    // uses the entry's stored Name, and the entry is removed as above.
                    string str = string.Format(Application.Current.FindResource("MsgHistoryDeleted").ToString(),
                                               lytHistory.History[layoutIndex].Name);
                    NVR30MessageBox.Show(this, str, MessageBoxButton.OK, MessageBoxImage.Error);
                    lytHistory.History.RemoveAt(layoutIndex);
                    m_lytUIMngr.LayoutHistory[tabIndex] = lytHistory;
                    if (action.Equals(HistoryAction.Forward))
                    {
                        m_lytUIMngr.SetCurIndex(layoutIndex - 1);
                    }
                    UpdateLayoutsHistoryButtons();
                    return;
                }
                // The history object is written back to the tab's slot after a successful load.
                m_lytUIMngr.LayoutHistory[tabIndex] = lytHistory;
            }
        }

        /// <summary>
        /// This function loads the specified layout from All Layouts or Personal folder.
        /// </summary>
        /// <param name="lytName">Name of Layout</param>
        /// <param name="lytLogicalPath">Path of Layout</param>
        private void LoadLayout(string lytName, LYT.LYT_LogicalPath lytLogicalPath)
        {
            // Both lookups run. A layout wins over a sequence with the same name and path. If
            // neither exists, nothing is removed or loaded, but the tab icon is still refreshed.
            LYT.LYT_Layout layout = ((App) Application.Current).LytMngr.GetLayoutInfo(lytName, lytLogicalPath);
            LYT.LYT_LayoutSequence layoutSeq = ((App) Application.Current).LytMngr.GetLayoutSeqInfo(lytName,
                                                                                                     lytLogicalPath);
            if (layout != null)
            {
                m_lytUIMngr.RemoveCurrentLayout();
                m_lytUIMngr.LoadLayout(controlGridLayout, lytName, lytLogicalPath, false);
            }
            else if (layoutSeq != null)
            {
                m_lytUIMngr.RemoveCurrentLayout();
                m_lytUIMngr.CreateLayoutSeq(controlGridLayout, lytName, lytLogicalPath);
            }
            m_lytUIMngr.SetLayoutTabIcon();
        }

        /// <summary>
        /// This functions performs the Back History actions.
        /// </summary>
        private void OnBtnBackClicked(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when DisplaySavePrompt returns true. The index is read back
            // from the history after SetCurIndex, so the entry displayed is the one SetCurIndex
            // recorded.
            if (DisplaySavePrompt())
            {
                int curTabIndex = m_lytUIMngr.GetCurrentIndex();
                m_lytUIMngr.SetCurIndex(m_lytUIMngr.LayoutHistory[curTabIndex].CurIndex - 1);
                UI.LytHistory lytHistory = m_lytUIMngr.LayoutHistory[curTabIndex];
                lytHistory.IsNewLayout = false;
                int index = (lytHistory.CurIndex);
                DisplayLayout(lytHistory, index, curTabIndex, HistoryAction.Back);
            }
        }

        /// <summary>
        /// This functions performs the Forward History actions.
        /// </summary>
        private void OnBtnForwardClicked(object sender, RoutedEventArgs e)
        {
            // Mirror of Back: the index moves one forward, and HistoryAction.Forward lets
            // DisplayLayout step the index back if that entry is removed.
            if (DisplaySavePrompt())
            {
                int curTabIndex = m_lytUIMngr.GetCurrentIndex();
                m_lytUIMngr.SetCurIndex(m_lytUIMngr.LayoutHistory[curTabIndex].CurIndex + 1);
                UI.LytHistory lytHistory = m_lytUIMngr.LayoutHistory[curTabIndex];
                lytHistory.IsNewLayout = false;
                int index = (lytHistory.CurIndex);
                DisplayLayout(lytHistory, index, curTabIndex, HistoryAction.Forward);
            }
        }

        /// <summary>
        /// This function is called to capture the still frame of all selected/All Video Windows which are supportable.
        /// </summary>
        private void OnCaptureStillFrame(object sender, RoutedEventArgs e)
        {
            // The dialog is built with the current main window's selected SSG and camera ids and
            // shown modally, so this handler blocks until it closes.
            CaptureStillFrame dlg = new CaptureStillFrame(ViewerUIUtilities.GetCurMainWindow().SelSsgId, ViewerUIUtilities.GetCurMainWindow().SelId);
            dlg.Owner = this;
            dlg.Icon = Icon;
            dlg.ShowDialog();
        }

        /// <summary>
        /// This function handles the click event of layoutMenu control menu item.
        /// </summary>
        private void OnLayoutMenuClick(object sender, RoutedEventArgs e)
        {
            // Unlike the menubar menu, which keeps its first 13 items, the toolbar layout menu is
            // cleared entirely and rebuilt, but only while its submenu is closed.
            m_layoutMenuLocation = "LayoutMenuInToolbar";

            if (!(controlMenuItemLayoutMenu.Items == null) && !(controlMenuItemLayoutMenu.IsSubmenuOpen))
            {
                controlMenuItemLayoutMenu.Items.Clear(); // clear the previous items
                SetLayoutMenuItems(controlMenuItemLayoutMenu); // add the items to it.
            }

            if (!(m_prevItem == null))
            {
                m_prevItem.Background = (Brush)SystemColors.MenuBrush;
                m_prevItem.Foreground = (Brush)SystemColors.MenuTextBrush;
            }
        }

        /// <summary>
        /// This function handles the MouseClick event of Grids MenuItem.
        /// </summary>
        private void OnGridsClick(object sender, RoutedEventArgs e)
        {
            // The clicked item's Items collection is passed to LayoutGridsMenuLoaded, which fills
            // it with grid choices.
            ViewerUIUtilities.LayoutGridsMenuLoaded(((MenuItem)sender).Items);
        }

        /// <summary>
        /// This function handles the keyboard event of Layout Menu item.
        /// </summary>
        private void OnLayoutMenuKeyboardAccess(object sender, KeyEventArgs e)
        {
            // The toolbar layout menu is a tab stop only after an opening key. Every other key
            // leaves it out of the tab order.
            m_layoutMenuLocation = "LayoutMenuInToolbar";
            controlMenuItemLayoutMenu.IsTabStop = false;
            switch (e.Key)
            {
                case Key.Return:
                case Key.Space:
                case Key.Up:
                case Key.Down:
                    {
                        controlMenuItemLayoutMenu.IsTabStop = true;
                        // The order matters: OnLayoutMenuClick rebuilds only while the submenu is
                        // closed, so the rebuild runs before IsSubmenuOpen is set to true.
                        if (!controlMenuItemLayoutMenu.IsSubmenuOpen)
                        {
                            OnLayoutSubMenuOpened(this, null);
                            OnLayoutMenuClick(this, null);
                            controlMenuItemLayoutMenu.IsSubmenuOpen = true;
                        }
                    }
                    break;
                case Key.Right:
                    break;
            }
        }

        /// <summary>
        /// This function handles the keyboard event of Grid Menu item.
        /// </summary>
        private void OnGridToggleButtonKeyDown(object sender, KeyEventArgs e)
        {
            // Opening keys put focus on the Grids item, fill it, then open its submenu. Navigation
            // keys are ignored, and Tab, Left and Right drop it from the tab order. Other keys
            // change nothing.
            switch (e.Key)
            {
                case Key.Space:
                case Key.Return:
                case Key.Up:
                case Key.Down:
                    {
                        controlGridMenuItem.IsTabStop = true;
                        if (!controlGridMenuItem.IsKeyboardFocused && !controlGridMenuItem.IsKeyboardFocusWithin)
                        {
                            controlGridMenuItem.Focus();
                        }
                        ViewerUIUtilities.LayoutGridsMenuLoaded(controlGridMenuItem.Items);
                        controlGridMenuItem.IsSubmenuOpen = true;
                    }
                    break;
                case Key.Home:
                case Key.End:
                case Key.PageUp:
                case Key.PageDown:
                    break;
                case Key.Tab:
                case Key.Left:
                case Key.Right:
                    {
                        controlGridMenuItem.IsTabStop = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// This functions stops the ContextMenu from appearing whichever is not in Configure mode.
        /// </summary>
        private void OnLayoutMenuContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Menubar layout items hand straight to the shared LayoutContextMenuOpening routine.
            MenuItem lytMenu = sender as MenuItem;
            if (lytMenu != null) LayoutContextMenuOpening(lytMenu);
        }

        /// <summary>
        /// This functions stops the ContextMenu from appearing whichever is not in Configure mode.
        /// </summary>
        private void OnLayoutToolbarContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The toolbar variant first checks the Layouts toggle button, so it stays pressed
            // while the entry's context menu is open.
            controlToggleButtonLayouts.IsChecked = true;
            MenuItem lytMenu = sender as MenuItem;
            if (lytMenu != null) LayoutContextMenuOpening(lytMenu);
        }

        #endregion
    }
}
