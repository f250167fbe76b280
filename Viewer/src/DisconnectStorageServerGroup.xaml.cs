using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LYT;
using VCM;
using VIO;
using SSC;
using ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Handles the group selection and disconnecting from the server group
    /// </summary>
    public sealed partial class DisconnectStorageServerGroup : Window
    {
        #region Data Members
                
        private SSC_SSGCommMngr m_commMngr;
        private SSC_ConnectionBridge m_connectionBridge;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of DisconnectStorageServerGroup
        /// </summary>
        public DisconnectStorageServerGroup()
        {
            InitializeComponent();
            m_commMngr = SSC_SSGCommMngr.GetInstance();
            m_connectionBridge = SSC_ConnectionBridge.GetInstance();
            // Every disconnect reloads the list while the dialog is open. This registration is
            // undone in OnClosing.
            m_commMngr.RegisterForSSGDisconnectionEvents(OnSsgDisconnect);

            LoadSSGNames();
        }
        #endregion

        #region Event Handlers

               
        /// <summary>
        /// Method which will be called in case of SSG disconnection to change the Ssg list
        /// </summary>
        private void OnSsgDisconnect()
        {
            LoadSSGNames();
        }

        /// <summary>
        /// Loads all the active gui servers
        /// </summary>
        void LoadSSGNames()
        {
            Collection<string> ssgIds = m_commMngr.GetConnectedSsgIds();

            // disable the apply button if there is only one active ssg

            if (ssgIds.Count <= 1)
            {
                // With one group or none left, disconnecting is not allowed. Any pending
                // disconnect confirmation is closed so it cannot be answered.
                MessageDisplayer.CloseDisconnectFromSsgMessageBox();
                controlButtonDisconnect.IsEnabled = false;
            }
            else
            {
                controlButtonDisconnect.IsEnabled = true;
            }

            int selectedIndex;
            // The current selection is kept across the rebuild. If the last item was selected, the
            // selection moves back one because the list has just shrunk. With one item going to
            // zero, this yields -1, which means no selection.
            if (controlComboBoxGroup.SelectedIndex != -1)
            {
                selectedIndex = controlComboBoxGroup.SelectedIndex;
                // if we are removing an ssg which was after the selected index then 
                // switch the selection to the prior ssg
                if (selectedIndex == controlComboBoxGroup.Items.Count - 1) selectedIndex--;
            }
            else
            {
                selectedIndex = 0;
            }

            controlComboBoxGroup.Items.Clear();

            // The list is sorted before filling so that the stored index maps to the same sorted
            // order every time.
            ViewerUIUtilities.SortSSGCollection(ref ssgIds);
            // fill list of active gui servers
            for (int i = 0; i < ssgIds.Count; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // The id is kept in Tag for the disconnect. Content holds only the display name.
                item.Tag = ssgIds[i];
                item.Content = m_commMngr.GetSSGName(ssgIds[i]);
                controlComboBoxGroup.Items.Add(item);
            }
            controlComboBoxGroup.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Function to Handle the "Disconnect" button click event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
            ComboBoxItem selectedItem = controlComboBoxGroup.SelectedItem as ComboBoxItem;
            bool disconnectResult = MessageDisplayer.DisconnectFromSSGMsg(selectedItem.Content.ToString(), this);
            if (disconnectResult)
            {
                // Getting ssgid for the selected ssg
                string ssgId = selectedItem.Tag.ToString();

                // Getting all main windows to restore their state if any and release resources
                int i = 0;
                // The loop walks the main windows by index until GetMainWindow returns null.
                MainWindow window = ViewerUIUtilities.GetMainWindow(i);
                while (window != null)
                {
                    // retrieving layouts of the disconnected ssg
                    for (int j = 0; j < window.LytUIMngr.ActiveLytList.Count; ++j)
                    {
                        ActiveLayout activeLyt = window.LytUIMngr.ActiveLytList[j];
                        string rootName = activeLyt.LogicalPath.GetRootName();

                        // Personal layouts are not rooted at a storage group, so the group id is
                        // the second '/'-separated segment of the path part at index 1. For
                        // example, "a/ssg7/b" gives "ssg7". A name without a '/' has no such
                        // segment.
                        if (String.Compare(rootName, "Personal") == 0)
                        {
                            String logicalName = activeLyt.LogicalPath.GetPathPartAt(1).Name;
                            String[] storageServerName = logicalName.Split(new char[] { '/' });
                            rootName = storageServerName.Length > 1 ? storageServerName[1] : rootName;
                        }

                        if (rootName.Equals(ssgId))
                        {
                            // Only if the tab which needs to be set as active tab is different from the existing active tab
                            // we can modify selected index and selected tab and this handler ("SelectedViewChanged") is going to fire

                            if (window.LytUIMngr.TabControl != null)
                            {
                                // This brings tab j to the front before any prompt. Setting it to
                                // the tab that is already selected does not raise
                                // SelectedViewChanged.
                                window.LytUIMngr.TabControl.SelectedIndex = j;
                                window.LytUIMngr.TabControl.SelectedItem = (LayoutTabItem)(window.LytUIMngr.TabControl.Items[j]);
                            }

                            // AutoSave
                            string bAutoSaveData = CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(keyWords.CFG_AUTO_SAVE);
                            // The setting must read "True" or "False" (case-insensitive). Any
                            // other value makes bool.Parse throw.
                            bool bAutoSave = bool.Parse(bAutoSaveData);

                            // Modified dynamic layouts that were never saved are not offered for
                            // saving. Their changes are dropped with the tab.
                            if (activeLyt.IsModified && activeLyt.Type != (int)ActiveLayoutType.DynamicLayoutNotSaved)
                            {
                                // The save prompt only appears when auto save is on. With it off,
                                // modified layouts are closed without asking.
                                if (bAutoSave)
                                {
                                    window.LytUIMngr.PauseCurrentLytSeq();

                                    MessageBoxResult l_msgBxRet = MessageBox.Show(Application.Current.FindResource("MsgSaveChangesToLayout").ToString(),
                                        Application.Current.FindResource("MsgProductName").ToString(),
                                        MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                                    if (l_msgBxRet == MessageBoxResult.Yes)
                                    {
                                        SaveLayout(activeLyt, window.LytUIMngr);
                                    }
                                    else if (l_msgBxRet == MessageBoxResult.Cancel)
                                    {
                                        // Cancel ends the whole operation. Layouts already closed
                                        // in earlier windows or tabs stay closed, and the
                                        // disconnect is never started.
                                        return;
                                    }

                                    ActiveLayout curLyt = window.LytUIMngr.GetCurLayoutData();
                                    if (String.Compare(curLyt.Name, activeLyt.Name) != 0 ||
                                          curLyt.LogicalPath != activeLyt.LogicalPath)
                                    {
                                        // Remove the cloned layout from the layout manager list
                                        LYT_Layout l = ((App)Application.Current).LytMngr.GetLayoutInList(curLyt.Name, curLyt.LogicalPath);
                                        if (l != null)
                                        {
                                            ((App)Application.Current).LytMngr.RemoveLayoutInList(l);
                                        }
                                    }
                                }
                            }

                            // If there is 1 ActiveLayout, we need not set active tab, because layout manager and Ui manager handle the single layout mode
                            if (window.LytUIMngr.ActiveLytList.Count != 1)
                            {
                                // When this is the only active layout, the list entry is removed
                                // in the branch that has no tab control.
                                window.LytUIMngr.ActiveLytList.RemoveAt(j);
                            }

                            // This drops the manager's cached copies of the layout and its
                            // sequence, keyed by the name and logical path of the closed layout.
                            LYT_Layout LytClone = ((App)Application.Current).LytMngr.GetLayoutInList(activeLyt.Name, activeLyt.LogicalPath);
                            LYT_LayoutSequence LytSeqClone = ((App)Application.Current).LytMngr.GetLayoutSeqInList(activeLyt.Name, activeLyt.LogicalPath);
                            if (LytClone != null)
                            {
                                ((App)Application.Current).LytMngr.RemoveLayoutInList(LytClone);
                            }
                            if (LytSeqClone != null)
                            {
                                ((App)Application.Current).LytMngr.RemoveLayoutSeqInList(LytSeqClone);
                            }

                            if (window.LytUIMngr.TabControl != null)
                            {
                                window.LytUIMngr.TabControl.Items.RemoveAt(j);

                                // Closing a tab brings the count below the tab limit again, so the
                                // New Tab menu item is re-enabled.
                                if (window.LytUIMngr.TabControl.Items.Count < 5)
                                {
                                    window.controlMenuItemNewTab.IsEnabled = true;
                                }

                                // While closing the tab, if only one tab remains, go to single layout mode
                                if (window.LytUIMngr.TabControl.Items.Count == 1)
                                {
                                    // With one tab left, its scroll viewer is moved out of the tab
                                    // into the main layout grid and the tab control is removed.
                                    // The window then returns to single layout mode.
                                    Grid gEle = (Grid)((TabItem)window.LytUIMngr.TabControl.Items[0]).Content;
                                    window.LytUIMngr.SrcCurView = (LayoutScrollViewer)(gEle.Children[0]);

                                    gEle.Children.Remove(window.LytUIMngr.SrcCurView);
                                    window.LytUIMngr.SetSingleLayoutView(window.controlGridLayout);
                                    window.LytUIMngr.RemoveTabControl(window.controlGridLayout);
                                }
                            }
                            else
                            {
                                // In single layout mode a tab control is built so that the one
                                // layout can be removed through the tab path like any other tab.
                                window.LytUIMngr.CreateNewTabLayout(window.controlGridLayout);

                                // TabControl is being created only forthe active storage server group
                                // so, here, we are handling the removal of the single created tab

                                window.LytUIMngr.ActiveLytList.RemoveAt(0);
                                window.LytUIMngr.TabControl.Items.RemoveAt(0);

                                Grid gEle = (Grid)((TabItem)window.LytUIMngr.TabControl.Items[0]).Content;

                                window.LytUIMngr.SrcCurView = (LayoutScrollViewer)(gEle.Children[0]);

                                gEle.Children.Remove(window.LytUIMngr.SrcCurView);
                                window.LytUIMngr.SetSingleLayoutView(window.controlGridLayout);
                                window.LytUIMngr.RemoveTabControl(window.controlGridLayout);
                            }

                            // step back, so that the for loop does not skip the entry following the removed one
                            j--;
                        }
                    }
                    i++;
                    window = ViewerUIUtilities.GetMainWindow(i);
                }

                // And finally StartDisconnecting the ssgId cause we have completed all the release/backup tasks.
                m_connectionBridge.StartDisconnectingToSSG(ssgId, true);
                // Other open dialogs tied to storage groups are closed once the disconnect has
                // begun.
                ViewerUIUtilities.GetCurMainWindow().CloseDialogsOnSSGDisconnection();
            }
        }

        /// <summary>
        /// Handles the window closing and unregisters from the SSG disconnection events
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">System.ComponentModel.CancelEventArgs</param>
        void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This must match the registration in the constructor, otherwise a closed dialog would
            // keep reloading its list on each disconnect.
            m_commMngr.UnregisterForSSGDisconnectionEvents(OnSsgDisconnect);
        }

        /// <summary>
        /// Save layout method please refer to the comments in the function MainWindow.SaveLayoutCommand_DoneExecuting
        /// </summary>
        /// <param name="activeLyt">ActiveLayout</param>
        /// <param name="lytUiMngr">LayoutUIMngr</param>
        void SaveLayout(ActiveLayout activeLyt, LayoutUIMngr lytUiMngr)
        {
            if (activeLyt.IsDeleted)
            {
                MessageBox.Show(Application.Current.FindResource("MsgLayoutDeletedByAnotherUser").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                // A deleted layout loses its path, which forces the Save As dialog below.
                activeLyt.LogicalPath = new LYT_LogicalPath();
            }

            if (activeLyt.IsStale)
            {
                MessageBox.Show(Application.Current.FindResource("MsgStaleLayoutWarning").ToString(),
                                Application.Current.FindResource("MsgProductName").ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Information);

                // A stale layout is also saved under a new path, not over the newer copy on the
                // server.
                activeLyt.LogicalPath = new LYT_LogicalPath();
            }

            if (activeLyt.LogicalPath.Empty)
            {
                SaveLayout saveDlg = new SaveLayout();
                saveDlg.Owner = this;
                saveDlg.Icon = this.Icon;
                saveDlg.ShowDialog();
            }
            else
            {
                String rootName = activeLyt.LogicalPath.GetRootName();
                // Saving to a non-personal server needs read-write layout permission. Without it
                // the user gets the Save As dialog, and the in-place save is skipped.
                if (!String.IsNullOrEmpty(rootName) && !VIO_DirectoryMngr.IsPersonalServer(rootName) &&                        
                    !VCM_ConfigMngr.GetInstance().HasPermission(rootName, VCM_PermissionType.AddEditSharedLayouts))
                {
                    SaveLayout saveDlg = new SaveLayout();
                    MainWindowUtilities.SetOwner(saveDlg);
                    saveDlg.ShowDialog();
                    return;
                }

                LYT_Layout cloneLyt = null;

                MainWindowUtilities.CloneLayout(activeLyt, ref cloneLyt);
                if (cloneLyt != null)
                {
                    // Update the video window info
                    if (cloneLyt is LYT_StaticLayout)
                    {
                        // Static layouts get the current video window state written into the clone
                        // before saving.
                        lytUiMngr.UpdateVideoWindowInfo(ref cloneLyt);
                    }

                    ((App)(Application.Current)).LytMngr.SaveLayout(activeLyt.SavedName, cloneLyt.LogicalPath, cloneLyt);

                    // The active layout is kept in step with what was just saved, so it does not
                    // differ from the stored version.
                    activeLyt.SavedName = cloneLyt.Name;
                    activeLyt.Layout.FileVersion = cloneLyt.FileVersion;
                    activeLyt.Layout.Background.PhysicalName = cloneLyt.Background.PhysicalName;
                }
            }
        }

        /// <summary>
        /// This Event will get triggered after the window loaded.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            ViewerUIUtilities.SetDialogMinWidth(this);
        }
        #endregion
    }
}
