/*
 * Handles the main window's menu commands for files, editing, layouts, view toggles, settings and
 * the audio panel. Most handlers hand the work to m_lytUIMngr for the current tab, to the
 * application's LytMngr and DirMngr for stored layouts, and to MainWindowUtilities for modal
 * dialogs. Selecting a layout or sequence goes from a menu item through SetLayoutLogicalPath,
 * which stores the normalized path in m_strCurLogicalPath. If a tab already shows that item, the
 * tab is activated; otherwise the item is loaded through UpdateLayoutTab. The layout submenu
 * actions take their target from m_lytName, m_strCurLogicalPath and m_item. The view toggles
 * record their state in fields such as m_statusBar, m_toolBar, m_timelineBar and m_titleBar.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

using SSC;
using ViewerComm.CMN;
using VLM;
using LYT;
using VIO;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Shell;


namespace Viewer
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Opens the properties dialog for the current layout. Static and dynamic layouts are
        /// tested separately, and only the static branch reloads the layout UI afterwards.
        /// </summary>
        void OnMenuEditPropertiesClick(object sender, RoutedEventArgs e)
        {
            LYT_Layout layout = m_lytUIMngr.GetCurrentLayout();
            // Each as cast yields null when the layout is not of that type, so a layout of neither
            // type makes the click do nothing.
            LYT_StaticLayout staticLayout = layout as LYT_StaticLayout;
            LYT_DynamicLayout dynamicLayout = layout as LYT_DynamicLayout;
            if (staticLayout != null)
            {
                // The dialog is built from the layout's current name and logical path.
                NewLayout newLayout = new NewLayout(
                                staticLayout.Name,
                                staticLayout.LogicalPath,
                                false);
                // The old name is passed alongside the dialog. Only when the check returns true is
                // the layout UI reloaded from the dialog, with null as the second argument.
                if (MainWindowUtilities.IsOpenLayoutPropertiesOk(newLayout, layout.Name))
                {
                    m_lytUIMngr.LoadLayoutUI(newLayout, null);
                }
            }
            if (dynamicLayout != null)
            {
                NewDynamicLayout newDynamicLayout = new NewDynamicLayout(
                                dynamicLayout.Name,
                                dynamicLayout.LogicalPath);
                // The result of the properties flow is not used here, so nothing is reloaded for a
                // dynamic layout.
                MainWindowUtilities.IsOpenLayoutPropertiesOk(newDynamicLayout, dynamicLayout.Name);
            }
        }

        /// <summary>
        /// Selects every video window in the current view's grid.
        /// </summary>
        void OnMenuEditSelectAllClick(object sender, RoutedEventArgs e)
        {
            // When the current item type is 2 and the view holds at least one video window, the
            // layout sequence is paused before selecting.
            if (m_lytUIMngr.GetCurItemType() == 2)
                if (m_lytUIMngr.SrcCurView.VideoWindows.Count > 0)
                {
                    m_lytUIMngr.PauseCurrentLytSeq();
                }
            // The cast requires SrcCurView.Content to be a Grid; any other content type throws
            // InvalidCastException.
            m_lytUIMngr.SelectAllVW((Grid)m_lytUIMngr.SrcCurView.Content);
        }

        /// <summary>
        /// If the first child of the layout area is a ScrollViewer, the whole window closes instead
        /// of a single tab. With no children the click does nothing.
        /// </summary>
        void OnMenuFileCloseTabClick(object sender, RoutedEventArgs e)
        {
            if (controlGridLayout.Children.Count != 0)
            {
                if (controlGridLayout.Children[0] is ScrollViewer)
                {
                    Close();
                    // Returning here keeps CloseTab from running on a window that is already
                    // closing.
                    return;
                }
                m_lytUIMngr.CloseTab();
            }
        }

        void OnMenuFileConnectToStorageServerGroupClick(object sender, RoutedEventArgs e)
        {
            // The connect dialog comes from GetInstance, so repeated clicks reuse whatever
            // instance that method returns. The disconnect dialog below is created fresh each
            // time.
            ConnectToStorageServerGroup connectWindow = ConnectToStorageServerGroup.GetInstance();
            MainWindowUtilities.LaunchDialog(connectWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
        }

        void OnMenuFileDisconnectStorageServerGroupClick(object sender, RoutedEventArgs e)
        {
            DisconnectStorageServerGroup disconnectWindow = new DisconnectStorageServerGroup();
            MainWindowUtilities.LaunchDialog(disconnectWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
        }

        void OnMenuFileExitClick(object sender, RoutedEventArgs e)
        {
            CloseWindows();
        }

        void OnMenuFileNewTabClick(object sender, RoutedEventArgs e)
        {
            // The return value of CreateNewTabLayout becomes the New Tab item's enabled state, so
            // a false return greys the item out.
            controlMenuItemNewTab.IsEnabled = m_lytUIMngr.CreateNewTabLayout(controlGridLayout);
        }

        void OnMenuFileNewWindowClick(object sender, RoutedEventArgs e)
        {
            // New main windows are requested through the m_openNewMainWindowHandler delegate, with
            // this window as the sender.
            m_openNewMainWindowHandler(this, e);
        }

        /// <summary>
        /// Switches the viewer to a backup folder. After the user confirms and picks a folder, it
        /// closes all tabs, disconnects every storage server group and connects through the SSLite
        /// manager.
        /// </summary>
        void OnMenuFileOpenBackupClick(object sender, RoutedEventArgs e)
        {
            // The sequence is paused before any prompt appears, so it stays paused even if the
            // user cancels.
            m_lytUIMngr.PauseCurrentLytSeq();

            String backupFolderPath = null;
             if (MessageDisplayer.ConnectToBackupVideoMsg(this))
             {
                 System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                 folderBrowserDialog.ShowNewFolderButton = false;
                 // The description text comes from the application resource dictionary;
                 // FindResource throws if the key is missing.
                 folderBrowserDialog.Description = (string)((Application)(Application.Current)).FindResource("BackupFolderBrowserDescription");
                 System.Windows.Forms.DialogResult  result = folderBrowserDialog.ShowDialog();
                 // Any result other than OK, including Cancel, leaves the tabs and connections as
                 // they were.
                 if (result == System.Windows.Forms.DialogResult.OK) 
                 {
                     // Order matters: tabs are closed first, then all groups are disconnected, and
                     // only then is the SSLite connection started.
                     CloseAllTabs();
                     backupFolderPath = folderBrowserDialog.SelectedPath.ToString();
                     m_connectionBridge.DisconnectAllSSGs(true);

                     // m_ssLiteMngr is fetched again from GetInstance on every backup open.
                     m_ssLiteMngr = SSC_SSLiteManager.GetInstance();
                     // Without a timeline UI, SetSSLiteInfo is skipped. The folder path and the
                     // timeline's enable/disable backup mode callbacks are then not registered
                     // before connecting.
                     if (m_timelineUI != null)
                     {
                         m_ssLiteMngr.SetSSLiteInfo(backupFolderPath, m_timelineUI.EnableBackupMode, m_timelineUI.DisableBackupMode);
                     }
                     // If InitiateConnectionToSSLite throws, the update callback is skipped.
                     // Exceptions from either call are logged at debug level and go no further.
                     try
                     {
                         m_ssLiteMngr.InitiateConnectionToSSLite();
                         m_updateForSSLiteConnectionCallback();
                     }
                     catch (Exception ex)
                     {
                         VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_DEBUG, ex.Message);
                     }
                 }

             }
        }

        /// <summary>
        /// Save As checks the 32 video window limit, enables the Save Layout menu item and opens
        /// the SaveLayout dialog.
        /// </summary>
        void OnMenuFileSaveLayoutAsClick(object sender, RoutedEventArgs e)
        {
            string msg;
            // Pauses the sequence when the current item type is 2, before any check or dialog.
            if (m_lytUIMngr.GetCurItemType() == 2)
            { m_lytUIMngr.PauseCurrentLytSeq(); }
            // More than 32 windows, for example 33, shows the error and returns before any dialog.
            // Exactly 32 windows passes.
            if (m_lytUIMngr.GetVWCount() > 32)
            {
                msg = (System.Windows.Application.Current.FindResource("MsgErrExceededMaxVidWindowsInLyt") as String).ToString();
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), msg);
                return;
            }
            // The Save item is enabled on the window returned by GetCurMainWindow rather than on
            // this instance directly.
            ViewerUIUtilities.GetCurMainWindow().controlMenuItemSaveLayout.IsEnabled = true;
            
            SaveLayout saveWindow = new SaveLayout();
            // When the layout already has a logical path, the name box is cleared, so Save As
            // starts with an empty name.
            if (!LYT_LogicalPath.IsNullOrEmpty(m_lytUIMngr.GetCurLayoutPath()))
            {
                saveWindow.controlTextBoxLayoutName.Text = string.Empty;
            }
            MainWindowUtilities.LaunchDialog(saveWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
        }

        /// <summary>
        /// Saves the current layout in place. It falls back to the SaveLayout dialog when the
        /// layout has no logical path, when the user lacks edit rights on a shared root, or, via
        /// Save As, when the layout was deleted or has gone stale. m_closecanceled is set to true
        /// when a SaveLayout dialog is cancelled and to false after a successful save.
        /// </summary>
        void OnMenuFileSaveLayoutClick(object sender, RoutedEventArgs e)
        {
            if (m_lytUIMngr.GetCurItemType() == 2)
            { m_lytUIMngr.PauseCurrentLytSeq(); }
            // curActiveLayout is read before the limit check. It is later changed and written back
            // through SetCurLayoutData.
            ActiveLayout curActiveLayout = m_lytUIMngr.GetCurLayoutData();
            if (m_lytUIMngr.GetVWCount() > 32)
            {
                String msg = (System.Windows.Application.Current.FindResource("MsgErrExceededMaxVidWindowsInLyt") as String).ToString();
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), msg);
                return;
            }
            
            // An empty logical path means the layout has no saved location, so the name must come
            // from the dialog.
            if (LYT_LogicalPath.IsNullOrEmpty(curActiveLayout.LogicalPath))
            {
                SaveLayout saveWindow = new SaveLayout();
                MainWindowUtilities.SetOwner(saveWindow);
                // With more than one storage server group connected, the dialog's OK button starts
                // disabled.
                if (SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 1)
                {
                    saveWindow.controlButtonOk.IsEnabled = false;
                }
                bool? show = saveWindow.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true counts as saved.
                if (show != null && (bool)show)
                {
                    m_closecanceled = false;
                    VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Saved new layout: " + curActiveLayout.LogicalPath + curActiveLayout.SavedName);
                }
                else
                {
                    m_closecanceled = true;
                }
            }
            else
            {
                // If the path no longer resolves in the directory manager, the layout is marked
                // stale, which sends it to the stale branch below unless its type is 2.
                if (((App)(Application.Current)).DirMngr.TraverseLogicalPath(curActiveLayout.LogicalPath) == null)
                {
                    curActiveLayout.IsStale = true;
                }

                LYT_ViewerLayoutMngr lytMngr = ((App)(Application.Current)).LytMngr;
                // If the same layout is open for editing or is used by an active layout sequence,
                // the user must confirm. Any answer but Yes returns without touching
                // m_closecanceled.
                if (ViewerUIUtilities.IsLytOpenForEditing(curActiveLayout.Name, curActiveLayout.LogicalPath)
                    || lytMngr.IsInActiveLytSeq(curActiveLayout.Name, curActiveLayout.LogicalPath) != -1)
                {
                    MessageBoxResult boxResult = NVR30MessageBox.ShowResourceString(this, "MsgDuplicateLayoutNameExistingWarning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (boxResult != MessageBoxResult.Yes)
                    {
                        return;
                    }
                } 
                // The deleted check runs before the stale check, and layouts of type 2 skip both.
                // A deleted layout is re-saved through Save As.
                if (curActiveLayout.IsDeleted && (curActiveLayout.Type != 2))
                {
                    NVR30MessageBox.ShowResourceString(this, "MsgLayoutDeletedByAnotherUser", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    OnMenuFileSaveLayoutAsClick(null, null);
                    return;
                } 
                else if (curActiveLayout.IsStale && (curActiveLayout.Type != 2))
                {
                    NVR30MessageBox.ShowResourceString(this, "MsgStaleLayoutWarning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // For a stale layout, the cached copy is refreshed before Save As opens.
                    lytMngr.RefreshFromCache(curActiveLayout.SavedName, curActiveLayout.LogicalPath);
                    OnMenuFileSaveLayoutAsClick(null, null);
                    return;
                }

                // The root name of the current tab's layout path drives the permission check; an
                // empty root skips it.
                string shortName = m_lytUIMngr.ActiveLytList[m_lytUIMngr.GetCurrentIndex()].LogicalPath.GetRootName();
                // A root that is not a personal server needs shared-layout edit permission.
                // Without it, the save is redirected to SaveLayout and never overwrites the shared
                // layout.
                if (!string.IsNullOrEmpty(shortName) 
                    && !VIO_DirectoryMngr.IsPersonalServer(shortName)
                    && !ViewerUIUtilities.HasPermissionToEditSharedLyt(shortName))
                {
                    SaveLayout saveWindow = new SaveLayout();
                    MainWindowUtilities.SetOwner(saveWindow);
                    saveWindow.ShowDialog();
                    if ((bool)saveWindow.DialogResult == false)
                    {
                        m_closecanceled = true;
                        return;
                    }
                    m_closecanceled = false;
                    return;
                }

                // Make a clone
                LYT_Layout layout = null;
                // CloneLayout fills layout through ref. A null result skips saving and leaves
                // m_closecanceled unchanged.
                MainWindowUtilities.CloneLayout(curActiveLayout, ref layout);

                if (layout != null)
                {
                    if (layout is LYT_StaticLayout)
                    {
                        // Only static layouts have their video window info copied from the UI into
                        // the clone.
                        m_lytUIMngr.UpdateVideoWindowInfo(ref layout);
                    }

                    curActiveLayout.SavedName = curActiveLayout.SavedName;
                    // When the current item type is 2 and a sequence player exists, a dynamic
                    // clone is replaced by the layout of the player's current element. That layout
                    // is looked up first in the loaded list, then through GetLayoutInfo.
                    if (m_lytUIMngr.GetCurItemType() == 2)
                    {
                        LayoutSequencePlayer lytSeqPlayer = m_lytUIMngr.GetCurrentLytSeqPlayer();
                        if (layout is LYT_DynamicLayout && lytSeqPlayer != null)
                        {
                            layout = lytMngr.
                                GetLayoutInList(lytSeqPlayer.CurrElement.LayoutName,
                                                lytSeqPlayer.CurrElement.LogicalPath)
                                as LYT_DynamicLayout;
                            // GetLayoutInfo is the fallback when the element's layout is not in
                            // the loaded list, or when the found layout is not dynamic and the as
                            // cast gives null.
                            if (layout == null)
                            {
                                layout = lytMngr.
                                    GetLayoutInfo(lytSeqPlayer.CurrElement.LayoutName,
                                                    lytSeqPlayer.CurrElement.LogicalPath)
                                                    as LYT_DynamicLayout;
                            }
                        }
                    }
                    //make sure that dynamic layout is never null at this point
                    if (layout != null)
                    {
                        // The save uses the active layout's saved name with the clone's path. The
                        // active record then takes the clone's name, file version and background
                        // physical name, so it matches what was written.
                        lytMngr.SaveLayout(curActiveLayout.SavedName, layout.LogicalPath, layout);
                        curActiveLayout.SavedName = layout.Name;
                        curActiveLayout.Layout = layout;
                        curActiveLayout.Layout.FileVersion = layout.FileVersion;
                        // Update the background physical name
                        curActiveLayout.Layout.Background.PhysicalName = layout.Background.PhysicalName;
                        // The updated record is stored back, and the tab status is reset to
                        // NotEdited so the layout no longer counts as edited.
                        m_lytUIMngr.SetCurLayoutData(curActiveLayout);
                       
                        m_lytUIMngr.SetCurrentLytStatus(false, LayoutStatus.NotEdited);
                    }
                    // Runs whenever cloning produced a layout, including when the sequence lookup
                    // above left layout null.
                    m_closecanceled = false;
                }
            }
        }

        void OnMenuHelpAboutClick(object sender, RoutedEventArgs e)
        {
            About AboutWindow = new About();
            MainWindowUtilities.LaunchDialog(AboutWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
        }

        /// <summary>
        /// Opens a layout sequence chosen from a menu item. If a tab already shows it, that tab is
        /// activated and the audio UI refreshed; otherwise it is loaded through UpdateLayoutTab.
        /// </summary>
        void LayoutSeqMenuItemSelected(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            string strName = (string)item.Header;
            // WPF treats a single underscore in a header as an access key marker, so headers carry
            // doubled underscores. Replacing them restores the name, e.g. "Lobby__Cam" becomes
            // "Lobby_Cam".
            strName = strName.Replace("__", "_"); ;
            LYT_LogicalPath strPath = new LYT_LogicalPath();

            // Besides building the path, this stops all audio and stores the path in
            // m_strCurLogicalPath.
            SetLayoutLogicalPath(item, ref strPath);

            // Only sequences in the loaded list can already be on screen, so the tab search runs
            // only then. A failed search still falls through to loading.
            if (((App)(Application.Current)).LytMngr.FindLayoutSeqInList(strName, strPath) != -1)
            {
                int tabNum = 0;
                int index = 0;

                if (ViewerUIUtilities.GetDisplayWindowIndex(strName, strPath, ref tabNum, ref index))
                {
                    ViewerUIUtilities.SetActivatedWindowTab(tabNum, index);

                    if (Audio.HasInstance())
                    {
                        Audio.GetInstance().UpdateAudioUI();
                    }
                    VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loading an opened Layout Sequence: " + strPath + strName);
                    return;
                }
            }
            // e is passed on so UpdateLayoutTab can tell a real click, where Ctrl opens a new tab,
            // from a call made with null.
            UpdateLayoutTab(strName, strPath, e, LayoutType.Sequence);
            DisableCameraToolbarButtons();
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded sequence layout: " + strPath + strName);
        }

        /// <summary>
        /// Same flow as for sequences, but for layouts found through FindLayoutInList and loaded as
        /// LayoutType.Layout.
        /// </summary>
        void LayoutMenuItemSelected(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            string strName = (string)item.Header;
            strName = strName.Replace("__", "_"); ;
            LYT_LogicalPath strPath = new LYT_LogicalPath();
            SetLayoutLogicalPath(item, ref strPath);
            

            if (((App)(Application.Current)).LytMngr.FindLayoutInList(strName, strPath) != -1)
            {
                int tabNum = 0;
                int index = 0;

                if (ViewerUIUtilities.GetDisplayWindowIndex(strName, strPath, ref  tabNum, ref  index))
                {
                    //Set focus
                    ViewerUIUtilities.SetActivatedWindowTab(tabNum, index);
                    // For a layout that is already open, the audio UI update is deferred through a
                    // ViewerTimer created with 100 that calls OnAudioIntervalElapsed, instead of
                    // running at once.
                    if (Audio.HasInstance())
                    {
                        ViewerComm.CMN.ViewerTimer timerAudio = new ViewerComm.CMN.ViewerTimer(100);
                        timerAudio.SetElapsedEventHandler(OnAudioIntervalElapsed);
                        timerAudio.Start();
                    }
                    VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loading an opened Layout: " + strPath + strName);
                    return;
                }
            } 
            UpdateLayoutTab(strName, strPath, e, LayoutType.Layout);
            DisableCameraToolbarButtons();
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded Layout: " + strPath + strName);
        }

        #region Graphics Management

        /// <summary>
        /// When keyboard focus leaves the Layouts menu and it is not highlighted, items beyond the
        /// first 13 are removed from the end.
        /// </summary>
        void MenuLytKeyboardFocusLost(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!controlMenuItemLayouts.IsHighlighted)
            {
                while (controlMenuItemLayouts.Items.Count > 13)
                {
                    controlMenuItemLayouts.Items.RemoveAt(controlMenuItemLayouts.Items.Count - 1);
                }
                Debug.Print("Lost Focus....");

            }
        }

        void MenuLytKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            Debug.Print("Has keyboard focus");
            // Records that the layout menu was reached from the menu bar before the entries are
            // refreshed.
            m_layoutMenuLocation = "LayoutMenuInMenubar";
            MenuLayoutRefresh();
        }

        private void MenuLayoutRefresh()
        {
            // Entries are added only when the menu holds exactly 13 items, the count the trimming
            // above leaves. A menu that is already filled is therefore not filled twice.
            if (controlMenuItemLayouts.Items.Count == 13)
                SetLayoutMenuItems(controlMenuItemLayouts);
        }

        /// <summary>
        /// Deletes the layout or sequence named by m_lytName at m_strCurLogicalPath. It refuses if
        /// the item is in an active sequence or loaded as a layout or sequence, and otherwise asks
        /// for confirmation first.
        /// </summary>
        void OnDeleteLayoutClick(object sender, RoutedEventArgs e)
        {   
          
            // All layout menus and the Layouts toggle are closed before any message box appears.
            controlMenuItemLayoutMenu.IsSubmenuOpen = false;
            controlMenuItemLayouts.IsSubmenuOpen = false;
            controlToggleButtonLayouts.IsChecked = false;

            string strMsg = string.Empty;
            //Check whether this function can proceed
            if (((App)(Application.Current)).LytMngr.IsInActiveLytSeq(m_lytName, m_strCurLogicalPath) != -1)
            {
                strMsg = string.Format((string)(Application.Current).FindResource("MsgErrCannotDeleteLayout2"), m_lytName);
                NVR30MessageBox.Show(this, strMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (((App)(Application.Current)).LytMngr.FindLayoutInList(m_lytName, m_strCurLogicalPath) != -1)
            {
                strMsg = string.Format((string)(Application.Current).FindResource("MsgErrCannotDeleteLayout"), m_lytName);
                NVR30MessageBox.Show(this, strMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (((App)(Application.Current)).LytMngr.FindLayoutSeqInList(m_lytName, m_strCurLogicalPath) != -1)
            {
                strMsg = string.Format((string)(Application.Current).FindResource("MsgErrCannotDeleteLayoutSequence"), m_lytName);
                NVR30MessageBox.Show(this, strMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // If both a layout and a sequence exist under this name and path, the sequence wording
            // wins because it is assigned last. If neither exists, strMsg stays empty.
            LYT_Layout lytOpenLayout = ((App)(Application.Current)).LytMngr.GetLayoutInfo(m_lytName, m_strCurLogicalPath);
            LYT_LayoutSequence lytOpenLayoutSeq = ((App)(Application.Current)).LytMngr.GetLayoutSeqInfo(m_lytName, m_strCurLogicalPath);

            if (lytOpenLayout != null)
            {
                strMsg = string.Format((string)(Application.Current).FindResource("MsgConfirmLayoutDeleteWarning"), m_lytName);
            }
            if (lytOpenLayoutSeq != null)
            {
                strMsg = string.Format((string)(Application.Current).FindResource("MsgConfirmLayoutSeqDeleteWarning"), m_lytName);
            }
            
            MessageBoxResult result = NVR30MessageBox.Show(this, strMsg, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            { return; }
            
            ((App)(Application.Current)).DirMngr.DeleteFromDir(m_lytName,
                                                                m_strCurLogicalPath,
                                                                ((App)(Application.Current)).DirMngr.FILE,
                                                                false);

        }
        /// <summary>
        /// Logs the click, then continues only if DisplaySavePrompt returns true. When the dialog
        /// is accepted, it refreshes the history buttons and disables the camera toolbar buttons.
        /// </summary>
        void OnMenuLayoutsNewDynamicLayoutClick(object sender, RoutedEventArgs e)
        {
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "New Dynamic Layout was clicked.");
            if (!DisplaySavePrompt())
            {
                return;
            }
            NewDynamicLayout dynamicLayoutWindow = new NewDynamicLayout();
            MainWindowUtilities.LaunchDialog(dynamicLayoutWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
            // DialogResult is nullable; comparing it to true treats null the same as a cancel.
            if (dynamicLayoutWindow.DialogResult == true)
            {
                UpdateLayoutsHistoryButtons();
                DisableCameraToolbarButtons();
            }
        }

        /// <summary>
        /// Continues only if the save prompt allows it. When the dialog is accepted, the dialog
        /// itself is passed to LoadLayoutUI as the source of the new layout.
        /// </summary>
        void OnMenuLayoutsNewLayoutClick(object sender, RoutedEventArgs e)
        {
            if (!DisplaySavePrompt())
            {
                return;
            }
            NewLayout layoutWindow = new NewLayout();
            MainWindowUtilities.LaunchDialog(layoutWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
            if (layoutWindow.DialogResult == true)
            {
                m_lytUIMngr.LoadLayoutUI(layoutWindow, null);
                DisableCameraToolbarButtons();
            }
        }

        /// <summary>
        /// After the save prompt and an accepted dialog, the current layout is removed and the
        /// history flags are set. The flags are: new entry true, and history-clicked false for the
        /// current index.
        /// </summary>
        void OnMenuLayoutsNewLayoutSequenceClick(object sender, RoutedEventArgs e)
        {
            if (!DisplaySavePrompt())
            {
                return;
            }
            NewLayoutSequence lytSeqWindow = new NewLayoutSequence();
            MainWindowUtilities.SetOwner(lytSeqWindow);
            bool? show = lytSeqWindow.ShowDialog();
            if (show != null && (bool)show)
            {
                m_lytUIMngr.RemoveCurrentLayout();

                m_lytUIMngr.SetNewEntryForHistoryFlag(true);
                m_lytUIMngr.SetHistoryClickedFlagForCurIdx(false);

                // The sequence is created in controlGridLayout from the name and logical path held
                // by the dialog's LayoutSeq.
                m_lytUIMngr.CreateLayoutSeq(controlGridLayout, lytSeqWindow.LayoutSeq.Name, lytSeqWindow.LayoutSeq.LogicalPath);
                DisableCameraToolbarButtons();
            }
        }

        void OnMenuLayoutsOrganiseLayoutsClick(object sender, RoutedEventArgs e)
        {
            // All layout sequences are reset before the organiser dialog opens.
            m_lytUIMngr.ResetAllLayoutSequence();
            OrganiseLayouts organiseLayoutsWindow = new OrganiseLayouts();
            MainWindowUtilities.LaunchDialog(organiseLayoutsWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
        }
        private void OnMenuSettingsViewerSettingsClick(object sender, RoutedEventArgs e)
        {
            ViewerSettings viewerSettingsWindow = new ViewerSettings();
            // m_viewerSettings refers to the dialog only while it is shown modally, and is cleared
            // once ShowDialog returns.
            m_viewerSettings = viewerSettingsWindow;
            MainWindowUtilities.LaunchDialog(viewerSettingsWindow, MainWindowUtilities.ShowDialogType.ShowDialog);
            m_viewerSettings = null;

        }
        /// <summary>
        /// Opens the item named by m_lytName and m_strCurLogicalPath by replaying the selection of
        /// m_item. If both a layout and a sequence match, both handlers run, layout first.
        /// </summary>
        void OnOpenLayoutClick(object sender, RoutedEventArgs e)
        {
            CloseLayoutSubMenu();
            if (((App)(Application.Current)).LytMngr.GetLayoutInfo(m_lytName, m_strCurLogicalPath) != null)
            {
                // A null e makes UpdateLayoutTab ignore Ctrl, so the item either activates its
                // existing tab or replaces the current tab's content.
                LayoutMenuItemSelected(m_item, null);
            }
            if (((App)(Application.Current)).LytMngr.GetLayoutSeqInfo(m_lytName, m_strCurLogicalPath) != null)
            {
                LayoutSeqMenuItemSelected(m_item, null);
            }

        }
        void OnOpenLayoutInNewTabClick(object sender, RoutedEventArgs e)
        {
            // IsLoadedInNewTab is set before any tab is created or any layout loads.
            m_lytUIMngr.IsLoadedInNewTab = true;
            CloseLayoutSubMenu();

            // A new tab is made only when IsLayoutInList is true; otherwise the layout opens in
            // the current tab.
            if (IsLayoutInList())
            {
                OnMenuFileNewTabClick(null, null);
            }
            OnOpenLayoutClick(null, null);
        }

        void OnOpenLayoutInNewWindowClick(object sender, RoutedEventArgs e)
        {
            CloseLayoutSubMenu();
            if (IsLayoutInList())
            {
                // A new main window is requested only when IsLayoutInList holds, but the timer
                // below starts in both cases.
                m_openNewMainWindowHandler(null, null);
            }
            //Give the new window more time to start
            ViewerComm.CMN.ViewerTimer newWindow = new ViewerComm.CMN.ViewerTimer(1);
            newWindow.SetElapsedEventHandler(OnTimerElapsed);
            newWindow.Start();
        }
        /// <summary>
        /// Runs the open-layout handler on another main window, which uses that window's own
        /// m_lytName, m_strCurLogicalPath and m_item.
        /// </summary>
        private void OpenInNewWindow(MainWindow mw)
        {
            mw.OnOpenLayoutClick(null, null);
        }

        void UpdateAudioUI()
        {
            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
        }

        /// <summary>
        /// Fills the path from the menu item and normalizes it. Stopping audio here means every
        /// menu selection silences audio before anything loads.
        /// </summary>
        void SetLayoutLogicalPath(MenuItem item, ref LYT_LogicalPath strPath)
        {
            DeriveLogicalPath(item, ref strPath);
            strPath = LYT_LogicalPathBuilder.NormalizeLogicalPath(strPath);

            if (Audio.HasInstance())
            {
                Audio.GetInstance().StopAllAudio();
            }
            m_strCurLogicalPath = strPath;
        }

        /// <summary>
        /// Loads a layout or sequence into the current tab, or into a new tab when Ctrl is held
        /// during a real click. Ctrl with a null e is ignored.
        /// </summary>
        public void UpdateLayoutTab(string strLayoutName, LYT_LogicalPath strPath,
                                    RoutedEventArgs e, LayoutType type)
        {
            // With Ctrl held on a real click, nothing is removed. A new tab is created instead,
            // unless the tab limit is reached, in which case the click ends.
            if ((Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl)) && e != null)
            {
                //Check if max tabs exceeded
                if (m_lytUIMngr.IsMaxNumTabs()) { return; }

                m_lytUIMngr.IsLoadedInNewTab = true;
                OnMenuFileNewTabClick(null, null);
            }
            else
            {
                // Without Ctrl, the name must still exist as a layout or as a sequence. If both
                // lookups fail, the "history deleted" error shows and nothing changes.
                LYT_Layout curClickedLayout = ((App)(Application.Current)).LytMngr.GetLayoutInfo(strLayoutName, strPath);
                if (curClickedLayout == null)
                {
                    LYT_LayoutSequence curClickedLayoutSeq = ((App)(Application.Current)).LytMngr.GetLayoutSeqInfo(strLayoutName, strPath);
                    if (curClickedLayoutSeq == null)
                    {
                        string closeCurrentTabMsg = (System.Windows.Application.Current.FindResource("MsgHistoryDeleted") as String).ToString();
                        string strMsg = string.Format(closeCurrentTabMsg, strLayoutName);
                        MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), strMsg);
                        return;
                    }
                }
                // The user can stop here through the save prompt, before the current layout is
                // removed.
                if (!DisplaySavePrompt())
                {
                    return;
                }
                m_lytUIMngr.RemoveCurrentLayout();
            }

            // The current index's history entry is read, changed and assigned back to the same
            // index.
            UI.LytHistory layoutHistory = m_lytUIMngr.LayoutHistory[m_lytUIMngr.GetCurrentIndex()];
            layoutHistory.IsHistoryClicked = false;
            m_lytUIMngr.LayoutHistory[m_lytUIMngr.GetCurrentIndex()] = layoutHistory;

            if (type.Equals(LayoutType.Sequence))
            {
                m_lytUIMngr.CreateLayoutSeq(controlGridLayout, strLayoutName, strPath);
            }
            else if (type.Equals(LayoutType.Layout))
            {
                // LoadLayout takes m_strCurLogicalPath rather than strPath. Both callers shown
                // store strPath in that field first, so the two match.
                m_lytUIMngr.LoadLayout(controlGridLayout, strLayoutName, m_strCurLogicalPath, false);
            }
            // The tab icon is refreshed after either kind of load.
            m_lytUIMngr.SetLayoutTabIcon();
             
            // If the audio panel has been constructed, update the audio UI
            // to display the correct audio camera.
            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
        }
        /// <summary>
        /// Normalizes the path, stops audio and stores it just as SetLayoutLogicalPath does. It
        /// then loads as a plain layout with a null e, so Ctrl never forces a new tab.
        /// </summary>
        public void UpdateLayoutTab(string strLayoutName, LYT_LogicalPath strPath)
        {
            strPath = LYT_LogicalPathBuilder.NormalizeLogicalPath(strPath);

            if (Audio.HasInstance())
            {
                Audio.GetInstance().StopAllAudio();
            }
            m_strCurLogicalPath = strPath;
            UpdateLayoutTab(strLayoutName, strPath, null, LayoutType.Layout);
        }
        private void OnMenuViewActualSizeClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.ZoomToActualSizeCurrentScrollViewer();
        }

        private void OnMenuViewFullScreenClick(object sender, RoutedEventArgs e)
        {
            SetFullScreenMainWindow(true);
        }
        /// <summary>
        /// The checked and unchecked handlers route to ShowHideStatusBar, which also keeps the menu
        /// item's check state in sync.
        /// </summary>
        void OnMenuViewStatusBarChecked(object sender, RoutedEventArgs e)
        {
            ShowHideStatusBar(true);
            m_statusBar = true;
        }

        void OnMenuViewStatusBarUnChecked(object sender, RoutedEventArgs e)
        {
            ShowHideStatusBar(false);
            m_statusBar = false;
        }

        void OnMenuViewTimelineChecked(object sender, RoutedEventArgs e)
        {
            ShowHideTimeline(true);
        }

        void OnMenuViewTimelineUnChecked(object sender, RoutedEventArgs e)
        {
            ShowHideTimeline(false);
        }


        void OnMenuViewToolbarChecked(object sender, RoutedEventArgs e)
        {
            ShowHideToolbar(true);
        }

        void OnMenuViewToolbarUnChecked(object sender, RoutedEventArgs e)
        {
            ShowHideToolbar(false);
        }

        /// <summary>
        /// Description: Show or hide the video window titlebars in all main windows
        /// </summary>
        void OnMenuViewVideoWindowTitlebarsClick(object sender, RoutedEventArgs e)
        {
            // Walks main windows by index from 0 until GetMainWindow returns null. Each window's
            // titlebars flip according to its own check state. m_titleBar on this window ends up
            // holding the last window's new state.
            int i = 0;
            MainWindow curWindow = ViewerUIUtilities.GetMainWindow(i);

            while (curWindow != null)
            {
                if (curWindow.controlMenuItemVideoWindowTitleBars.IsChecked)
                {
                    curWindow.ShowHideVideoWindowTitlebars(false);
                    curWindow.controlMenuItemVideoWindowTitleBars.IsChecked = false;
                    m_titleBar = false;
                }
                else
                {
                    curWindow.ShowHideVideoWindowTitlebars(true);
                    curWindow.controlMenuItemVideoWindowTitleBars.IsChecked = true;
                    m_titleBar = true;
                }
                i += 1;
                curWindow = ViewerUIUtilities.GetMainWindow(i);
            }
            
        }

        /// <summary>
        /// OnMenuViewZoomInClick
        /// </summary>
        private void OnMenuViewZoomInClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.ZoomInCurrentScrollViewer();
        }

        /// <summary>
        /// OnMenuViewZoomOutClick
        /// </summary>
        void OnMenuViewZoomOutClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.ZoomOutCurrentScrollViewer();
        }

        //==========================================================

        private void ShowHideStatusBar(bool bShow)
        {
            // Records the requested state, then sets both the bar's visibility and the menu check
            // to match, so callers other than the menu keep the two consistent.
            m_statusBar = bShow;
            if (bShow)
            {
                controlStatusBarMain.Visibility = Visibility.Visible;
                controlMenuItemStatusBar.IsChecked = true;
            }
            else
            {
                controlStatusBarMain.Visibility = Visibility.Collapsed;
                controlMenuItemStatusBar.IsChecked = false;
            }
        }

        private void ShowHideTimeline(bool bShow)
        {
            // The timeline panel is detached and re-added on every call, even when hiding, so it
            // stays in this window's grid.
            m_timelineBar = bShow;
            // Clear the grid first so that only one timeline panel is ever placed in the main window.
            if (GridTimelineInMainWindow.Children.Count > 0)
                GridTimelineInMainWindow.Children.Clear();
            GridTimelineInMainWindow.Children.Add(m_timelineUI);
            if (bShow)
            {
                GridTimelineInMainWindow.Visibility = Visibility.Visible;
                controlGridSplitterMain.Visibility = Visibility.Visible;
                controlRowDefinitionSplitter.Height = new GridLength(7.0, GridUnitType.Pixel);
                controlRowDefinitionTimeline.MinHeight = 93;
                // A stored height of 0, such as on the first show, falls back to 113 pixels.
                // MinHeight 93 keeps the splitter from shrinking the row below that.
                if (m_timelineHeight == 0)
                    m_timelineHeight = 113;
                controlRowDefinitionTimeline.Height = new GridLength(m_timelineHeight, GridUnitType.Pixel);
            }
            else
            {
                GridTimelineInMainWindow.Visibility = Visibility.Collapsed;
                controlGridSplitterMain.Visibility = Visibility.Collapsed;
                controlRowDefinitionSplitter.Height = new GridLength(0, GridUnitType.Pixel);
                // The current height is saved before collapsing, so a height the user dragged to,
                // say 150, comes back on the next show. MinHeight must be cleared first, or the 0
                // height below would be raised back to 93.
                m_timelineHeight = controlRowDefinitionTimeline.Height.Value;
                controlRowDefinitionTimeline.MinHeight = 0;
                controlRowDefinitionTimeline.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        private void ShowHideToolbar(bool bShow)
        {

            // The toolbar row is 43 pixels when shown and 0 when hidden, so a hidden toolbar
            // leaves no empty space.
            m_toolBar = bShow;

            if (bShow)
            {
                controlToolBarTrayMainWindow.Visibility = Visibility.Visible;
                controlRowDefinitionToolbar.Height = new GridLength(43, GridUnitType.Pixel);
            }
            else
            {
                controlToolBarTrayMainWindow.Visibility = Visibility.Collapsed;
                controlRowDefinitionToolbar.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        void OnMenuWindowAudioPanelClick(object sender, RoutedEventArgs e)
        {
            // Toggles the audio panel from GetInstance: closes it when visible, otherwise shows
            // and activates it and refreshes its audio UI.
            Audio audioPanel = Audio.GetInstance();

            if (audioPanel.IsVisible)
            {
                audioPanel.Close();

            }
            else
            {
                MainWindowUtilities.LaunchDialog(audioPanel, MainWindowUtilities.ShowDialogType.ShowActivate);
                audioPanel.UpdateAudioUI();
            }
        }
        #endregion


    }
}
