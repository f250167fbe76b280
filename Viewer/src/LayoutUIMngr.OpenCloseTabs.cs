/*
 * Loads static layouts, dynamic layouts and layout sequences into the viewer's scroll-viewer area,
 * and manages the tabbed workspace that holds them. ShowLayout and CreateLayoutSeq each register
 * the new content with InsertActiveLayout at the current index. The active-layout list, the layout
 * history list and the tab control's items are kept aligned by index, and CloseTab removes the
 * entry at that one index from all three. Dynamic layouts each get a DynamicLayoutPlayer kept in
 * m_DynamicLayoutPlayerList, and sequences get a LayoutSequencePlayer kept in m_lytSeqPlayerList.
 * CreateNewTabLayout builds the tab control on its first call and moves the existing viewer into
 * the first tab. Several branches read the live Ctrl and T key states to choose which tab receives
 * content and whether it is selected or played.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CMN = ViewerComm.CMN;
using System.Windows.Threading;

namespace Viewer
{
    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        /// <summary>
        /// Rebuilds the current view for the given layout: swaps in an empty scroll viewer, records
        /// the layout as active at the current index (type code 0 for static, 1 for dynamic),
        /// starts a dynamic player when needed, then sets the grid, zoom buttons, status, tab icon,
        /// audio panel and timeline.
        /// </summary>
        public void ShowLayout(LYT.LYT_Layout layout, Grid layoutGrid)
        {
            // Zero means no earlier player was found for this layout, which makes
            // ShowDynamicLayout assign a fresh negative id.
            int dynamicLayoutID = 0;
            LoadEmptyScrollVwr(layoutGrid);
            SetTitleAndTabName(layout.Name);

            // The cast yields null for any non-dynamic layout, which selects type code 0 and skips
            // the dynamic branch below.
            LYT.LYT_DynamicLayout dynamicLayout = layout as LYT.LYT_DynamicLayout;
            int type = (dynamicLayout == null) ? 0 : 1;

            InsertActiveLayout(GetCurrentIndex(), layout.Name, layout.LogicalPath, layout.Name,
                                                                                                type, layout);
            if (null != dynamicLayout)
            {
                //Once we apply a filter of Any/All, we should look for the dynamic player that
                //contains this layout and remove it from the dynamic list. The way it works is
                //that when the user load again the layout, the reference points to another dynamic
                //player object, this way we avoid duplicate players for the same layout.
                //We use the OPQ DataID since in this point we already inserted the instance in the
                //activelayoutlist
                DynamicLayoutPlayer dynamicLytPlayer = GetDynamicLayoutPlayer(dynamicLayout.Name, dynamicLayout.LogicalPath, ActiveLytList[GetCurrentIndex()].OpqDataId);
                // When a player already exists for this layout, its id is carried over to the new
                // player and the old one is taken out of the list, so the list keeps one player
                // per layout.
                if (dynamicLytPlayer != null)
                {
                    dynamicLayoutID = dynamicLytPlayer.DynamicId;
                    RemoveDynamicPlayerInList(dynamicLytPlayer);
                }

                // m_srcCurView was just replaced by LoadEmptyScrollVwr, so the dynamic video
                // windows are added to the new viewer; true is passed through as isLoadLayout.
                ShowDynamicLayout(dynamicLayout, m_srcCurView, dynamicLayoutID, true);
                ((App)Application.Current).LytMngr.AddLayoutToList(layout);
            }
            // Custom grids carry an explicit width and height, while every other grid type is
            // resolved by DisplayGrid from the type alone.
            if (CMN.GridType.Custom == layout.Grid.Type)
            {
                DisplayCustomGrid(layout.Grid.Size.Width, layout.Grid.Size.Height);
            }
            else
            {
                DisplayGrid(layout.Grid.Type);       // Display number of grid based on the layout info
            }
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "ShowLayout(" + GetHashCode() + ") " + "{Grid type loaded.}");

            // Zoom state is read from the new viewer, so this call must come after
            // LoadEmptyScrollVwr.
            SetZoomBtnEnableState(m_srcCurView.CurrentIdxZoomLevel);
            SetCurrentLytStatus(true, default(CMN.LayoutStatus));
            SetLayoutTabIcon();

            // The audio panel is refreshed only when an Audio instance already exists.
            if (Audio.HasInstance())
            {
                Audio audio = Audio.GetInstance();
                audio.UntoggleAudioPanelButtons();
                audio.UpdateAudioUI();
            }
            UpdateTimelineUI(false);

            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "ShowLayout(" + GetHashCode() + ") " + "{UI timeline updated.}");
        }

        /// <summary>
        /// Creates a new LayoutScrollViewer, places it either directly in layoutGrid or in a tab's
        /// content grid, and makes it m_srcCurView. The old view's video windows are removed first
        /// unless the layout was loaded into a new tab, and the new-tab flag is reset on each call
        /// so that it affects only one load.
        /// </summary>
        void LoadEmptyScrollVwr(Grid layoutGrid)
        {
            //remove all video windows
            if (!IsLoadedInNewTab)
            {
                RemoveAllVW(m_srcCurView, false);
            }
            m_isLoadedInNewTab = false;
            LayoutScrollViewer srcLayout = new LayoutScrollViewer();
            // An empty grid means no viewer and no tab control exist yet, so the viewer goes
            // straight into the grid.
            if (0 == layoutGrid.Children.Count) // If you first load the empty layout.
            {
                layoutGrid.Children.Add(srcLayout);
                m_srcCurView = srcLayout;
            }
            else if (layoutGrid.Children[0] is ScrollViewer) // In the case of retiling().
            {
                // A ScrollViewer as the first child means there is still no tab control; the old
                // viewer is discarded and the new one takes its place.
                layoutGrid.Children.Clear();
                layoutGrid.Children.Add(srcLayout);
                m_srcCurView = srcLayout;
            }
            else // Load empty layout on tab.
            {
                // With Ctrl held but not T, the last tab receives the layout; with Ctrl+T, or with
                // no Ctrl, the selected tab does. Example: with three tabs, the first one selected
                // and Ctrl alone pressed, the layout goes into the third tab. This matches
                // CreateNewTabLayout, which does not select its new tab in that key state.
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    if (!Keyboard.IsKeyDown(Key.T))
                    {
                        m_tabCurTabItem = (LayoutTabItem)m_tabControl.Items[m_tabControl.Items.Count - 1];
                    }
                    else
                    {
                        m_tabCurTabItem = (LayoutTabItem)m_tabControl.SelectedItem;
                    }
                }
                else
                {
                    m_tabCurTabItem = (LayoutTabItem)m_tabControl.SelectedItem;
                }
                // Whatever the chosen tab showed before is cleared from its content grid.
                Grid gridContent = GetGridContent(m_tabCurTabItem);
                gridContent.Children.Clear();
                gridContent.Children.Add(srcLayout);
                m_srcCurView = srcLayout;
            }
            // Zoom buttons follow the zoom level of the viewer created here.
            SetZoomBtnEnableState(m_srcCurView.CurrentIdxZoomLevel);
        }


       public void DisplayUnsupportedFileFormat()
       {
            // Shows the localized unsupported-format error in a dialog owned by m_owner.
            string message = Application.Current.FindResource("MsgUnsupportedFileFormat").ToString();
            MessageDisplayer.ErrorMessageWithOkButton(m_owner, message);
            return;
        }

       /// <summary>
       /// Checks the caller's support flag first. If the format is unsupported, it shows the error
       /// and returns false without touching the layout's background. Otherwise it delegates to the
       /// three-argument overload.
       /// </summary>
       public bool AddBackground(LayoutScrollViewer layout, LYT.LYT_Background lytBkgrd, LYT.LYT_LogicalPath logicalPath, bool isBgSupported)
       {
           
           if (!isBgSupported)
           {
               // If its not a supported file format, then it displays message and just return.
               // (No need to load and show the background)
               DisplayUnsupportedFileFormat();
               return false;
           }
           
           return AddBackground(layout, lytBkgrd, logicalPath);
           
       }

        /// <summary>
        /// Loads a background image into an ImageBrush and assigns it to the layout. Returns true
        /// when the background is cleared (empty name) or the image is set. Returns false for a
        /// null layout or background, a decode failure, or any exception, which the outer catch
        /// absorbs. Unsaved backgrounds are read from PhysicalPath; saved ones from PhysicalName
        /// joined to the base directory of the logical path's root.
        /// </summary>
        public bool AddBackground(LayoutScrollViewer layout, LYT.LYT_Background lytBkgrd, LYT.LYT_LogicalPath logicalPath)
        {
            try
            {
                if (layout != null)
                {
                    if (lytBkgrd != null)
                    {
                        // An empty name means no background: the current brush is removed and this
                        // counts as success.
                        if (string.IsNullOrEmpty(lytBkgrd.Name))
                        {
                            layout.LayoutBackground = null;
                            return true;
                        }

                        // Get the background path
                        string strBkgrdPath = string.Empty;
                        // A saved background with an empty logical path leaves strBkgrdPath empty;
                        // opening it throws, and the method ends through the outer catch with
                        // false.
                        if (lytBkgrd.IsSaved == false)
                        {
                            strBkgrdPath = lytBkgrd.PhysicalPath;
                        }
                        else if (!logicalPath.Empty)
                        {
                            string baseDirPath = ((App)Application.Current).DirMngr.GetBaseDirPath(logicalPath.GetRootName());
                            strBkgrdPath = Path.Combine(baseDirPath, lytBkgrd.PhysicalName);
                        }

                        // Load the saved background
                        Stream fileStream = new FileStream(strBkgrdPath, FileMode.Open, FileAccess.Read, FileShare.Read);

                        if (fileStream != null)
                        {
                            // The file stream is closed right after conversion, before any
                            // decoding, and decoding works only on memStream.
                            Stream memStream = VIO.VIO_ViewerIOUtilities.ConvertStreamToMemStream(fileStream);
                            fileStream.Close();

                            if (memStream != null)
                            {
                                // Rewinds to the start, since the decoder reads from the stream's
                                // current position.
                                memStream.Seek(0, SeekOrigin.Begin);
                                ImageBrush imgBrush = null;
                                try
                                {
                                    // Only the first frame is used, so a multi-frame image shows
                                    // its first frame.
                                    BitmapDecoder bd = BitmapDecoder.Create(memStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                                    imgBrush = new ImageBrush(bd.Frames[0]);
                                }
                                catch (NotSupportedException)
                                {
                                    // An undecodable image shows the error and leaves imgBrush
                                    // null, so the method falls through to return false.
                                    DisplayUnsupportedFileFormat();
                                }

                                if (imgBrush != null)
                                {
                                    // Stretch None with left/top alignment draws the image at its
                                    // native size, anchored at the viewer's top-left corner.
                                    imgBrush.Stretch = Stretch.None;
                                    imgBrush.AlignmentX = AlignmentX.Left;
                                    imgBrush.AlignmentY = AlignmentY.Top;

                                    // Set as layout background
                                    layout.LayoutBackground = imgBrush;
                                    return true;
                                }
                            } // memStream
                        } // filestream
                    } // lytBkrd
                } // layout
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Creates a DynamicLayoutPlayer, gives it an id, registers it, and clears the target
        /// viewer's video windows. When the rule condition below holds, it adds one video window
        /// per camera in the player's collection, possibly filtered, until the player reports its
        /// maximum or an add fails.
        /// </summary>
        public void ShowDynamicLayout(LYT.LYT_DynamicLayout layout,LayoutScrollViewer layoutScrollVwr,int dynamicID, bool isLoadLayout)
        {
            string layoutHash = this.GetHashCode().ToString();
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "ShowDynamicLayout(" + layoutHash + ") " + "{Show dynamic layout started.}");

            DynamicLayoutPlayer dynLayoutPlayer = new DynamicLayoutPlayer(layout, this);
            //Assign dynamic id. It will be called to setup dynamic layout when resumed.
            //Let's say dynamic layout id is 0, negative id will be assigned because
            //positive ids are from viewer
            if (0 == dynamicID)
            {
                // Count is read before the Add below. Example: with two players already listed,
                // the new player gets id -3.
                dynLayoutPlayer.DynamicId = -(m_DynamicLayoutPlayerList.Count + 1);
            }
            else
            {
                dynLayoutPlayer.DynamicId = dynamicID;
            }

            // The player starts from the shared camera collection; FilterCameraCollection then
            // works on this collection.
            dynLayoutPlayer.CamCollection = m_camCollection;
            
            m_DynamicLayoutPlayerList.Add(dynLayoutPlayer);
            // Existing windows in the target viewer are removed before new ones are added, so
            // windows from an earlier layout are not mixed in.
            RemoveAllVW(layoutScrollVwr, false);

            //Conditions for showing dynamic layout.
            //1. Event is not assigned or
            //2. Event is assigned and the match flag is Any
            if (!dynLayoutPlayer.HasEventRule ||
                (dynLayoutPlayer.HasEventRule && dynLayoutPlayer.Layout.MatchFlag == CMN.DynamicLytCondType.SINGLE))
            {
                // Filtering runs only when rules exist; with no rules, every camera in the
                // collection's view is a candidate.
                if (layout.RuleList.Count != 0)
                {
                    dynLayoutPlayer.FilterCameraCollection();
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "ShowDynamicLayout(" + layoutHash + ") " + "{Camera Collection filtered.}");
                }

                foreach (VCM.VCM_CameraData camData in dynLayoutPlayer.CamCollection.View)
                {
                    // Once the maximum is reached, later cameras are skipped; the loop continues
                    // but adds nothing more.
                    if (!dynLayoutPlayer.HasReachedMaxVW)
                    {
                        VCM.VCM_SsgCamIdPair ssgCamId;
                        ssgCamId.SsgId = camData.GroupId;
                        ssgCamId.CamId = camData.CamId;
                        // GetCurrentIndex ties the new windows to the current tab's slot in the
                        // active-layout list.
                        if (!dynLayoutPlayer.AddVwToDynamicLayout(ssgCamId, layoutScrollVwr, GetCurrentIndex(), isLoadLayout))
                        {
                            //If there is any error in adding a new video window, we should make sure that we don't add more video windows and
                            //break the loop if somehow we aren't able to display a new video window and warn the user about it.
                            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error,
                                                String.Format((String)Application.Current.FindResource("MsgSomeVideosCannotDisplay"), 25)
                                                );
                            break;
                        }
                    }
                }
            }

            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "ShowDynamicLayout(" + layoutHash + ") " + "{Show dynamic layout ended.}");
        }

        /// <summary>
        /// Loads a layout sequence by name and path, reusing the copy already in the manager's list
        /// or fetching it and adding it there. Elements whose layouts are missing, or which are
        /// themselves sequences, are dropped, and the trimmed sequence is saved with a warning. The
        /// empty case is handled, then the sequence replaces the current layout and starts. Any
        /// exception is swallowed.
        /// </summary>
        public void CreateLayoutSeq(System.Windows.Controls.Grid layoutGrid, string strName, LYT.LYT_LogicalPath strPath)
        {
            try
            {
                int lytSeqIndex = ((App)Application.Current).LytMngr.FindLayoutSeqInList(strName, strPath);
                LYT.LYT_LayoutSequence lytSeq = null;

                // -1 means the sequence is not in the manager's list yet, so it is fetched and
                // added.
                if (-1 != lytSeqIndex)
                {
                    lytSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInList(strName, strPath);
                }
                else
                {
                    lytSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(strName, strPath);
                    ((App)Application.Current).LytMngr.AddLayoutSeqToList(lytSeq);
                }

                // A null sequence, from either source, shows a load error naming the sequence, and
                // loading stops.
                if (null == lytSeq)
                {
                    String errMsg = Application.Current.FindResource("MsgErrLoadingLayoutSequence").ToString();
                    String msg = string.Format(errMsg, strName);
                    MessageDisplayer.ErrorMessageWithOkButton(m_owner, msg);
                    return;
                }

                bool bLayoutPresent;
                string deletedLayoutNames = string.Empty;

                // GetFirst and GetNext move an internal cursor, while i counts only kept elements;
                // each deletion shrinks Count instead. Example: three elements with the second
                // missing: the first is kept (i=1), the second is deleted (Count=2, i stays 1),
                // the third is kept (i=2), and the loop ends.
                LYT.LYT_LayoutSeqElement lytSeqElement = lytSeq.GetFirst();

                int i = 0;
                while (i < lytSeq.LayoutSeqElemList.Count)
                {
                    bLayoutPresent = ((App)Application.Current).LytMngr.IsLayoutAvailable(lytSeqElement.OpqDataId, lytSeqElement.LayoutName, lytSeqElement.LogicalPath);
                    // An element name that resolves to a layout sequence is treated as absent, so
                    // sequences never contain other sequences.
                    LYT.LYT_LayoutSequence bLytSeqAvail = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(lytSeqElement.LayoutName, lytSeqElement.LogicalPath);
                    if (bLytSeqAvail != null)
                    {
                        bLayoutPresent = false;
                    }
                    if (!bLayoutPresent)
                    {
                        lytSeq.DeleteLayoutFromSeq(lytSeqElement.Order);
                        // Names build up as a list that starts with a space and is separated by
                        // commas, for example " A, B", and this is appended directly to the
                        // warning text.
                        if (!string.IsNullOrEmpty(deletedLayoutNames))
                        {
                            deletedLayoutNames = deletedLayoutNames + ", " + lytSeqElement.LayoutName;
                        }
                        else
                        {
                            deletedLayoutNames = " " + lytSeqElement.LayoutName;
                        }
                    }
                    else
                    {
                        i += 1;
                    }
                    lytSeqElement = lytSeq.GetNext();
                }

                // The trimmed sequence is saved back so the removals persist, then the user is
                // warned.
                if (!String.IsNullOrEmpty(deletedLayoutNames))
                {
                    ((App)Application.Current).LytMngr.SaveLayoutSeq(strName, strPath, lytSeq);
                    String warningMsg = (string)Application.Current.FindResource("MsgCantFindLayout") + deletedLayoutNames;
                    MessageDisplayer.WarningMessage(m_owner, warningMsg);
                }

                // An empty sequence can only be edited by a user with shared-layout edit
                // permission for a named root, after confirming and then accepting the editor
                // dialog. Without that permission, a new untitled layout is loaded instead.
                if (0 == lytSeq.LayoutSeqElemList.Count)
                {
                    bool bLoadNewUntitled = false;
                    bool bIsDoEdit = false;
                    bool bShowConfirmationMsg = false;
                    string rootName = strPath.GetRootName();

                    if (!string.IsNullOrEmpty(rootName) && ViewerUIUtilities.HasPermissionToEditSharedLyt(rootName))
                    {
                        bShowConfirmationMsg = DisplayConfirmEditLayoutSeqMessage();
                        if (bShowConfirmationMsg)
                        {
                            bIsDoEdit = new NewLayoutSequence(lytSeq.Name, lytSeq.LogicalPath)
                            {
                                Owner = ViewerUIUtilities.GetCurMainWindow(),
                                Icon = ViewerUIUtilities.GetCurMainWindow().Icon
                            }.ShowDialog().Value;
                        }
                    }
                    else
                    {
                        bLoadNewUntitled = true;
                    }

                    // Unless the user confirmed and the editor dialog returned true, the sequence
                    // is taken off the manager's list and loading stops. Only the no-permission
                    // path also loads a new untitled layout; when the edit was accepted, loading
                    // goes on with this sequence.
                    if (!bIsDoEdit || !bShowConfirmationMsg)
                    {

                        ((App)Application.Current).LytMngr.RemoveLayoutSeqInList(lytSeq);

                        if (bLoadNewUntitled)
                        {
                            LoadNewUntitledLayout();
                        }
                        return;
                    }
                }

                // The history entry is read, changed and written back, so the stored entry carries
                // IsHistoryClicked as false.
                UI.LytHistory lytInfo = LayoutHistory[GetCurrentIndex()];
                lytInfo.IsHistoryClicked = false;
                LayoutHistory[GetCurrentIndex()] = lytInfo;

                // m_lytBeforeSeq is read after RemoveCurrentLayout, so it reflects the state after
                // removal.
                RemoveCurrentLayout();

                m_lytBeforeSeq = GetCurrentLayout();

                // Type code 2 marks the slot as a sequence, which CreateNewTabLayout and CloseTab
                // check; no layout object is stored for it.
                InsertActiveLayout(GetCurrentIndex(), lytSeq.Name, lytSeq.LogicalPath, string.Empty, 
                                                                                                    2, null);

                if (lytSeq != null)
                {
                    ShowLayoutSequence(lytSeq);
                }

                SetZoomBtnEnableState(m_srcCurView.CurrentIdxZoomLevel);
                SetLayoutTabIcon();
            }
            catch { }
        }

        //In case load of file failed during the parsing, just load the new untitled layout
        private void LoadNewUntitledLayout()
        {
            // The counter is post-incremented, so each untitled name differs. Example: with
            // m_numUntitled at 3 the name ends in 3 and the counter becomes 4. The layout is shown
            // in the grid that holds the current viewer.
            LYT.LYT_StaticLayout staticLayout = new LYT.LYT_StaticLayout { Name = (Application.Current.FindResource("stringConstantUntitled").ToString() + m_numUntitled++), 
                                                                            LogicalPath = new LYT.LYT_LogicalPath() };

            ShowLayout(staticLayout, m_srcCurView.Parent as Grid);
        }

        public void ShowLayoutSequence(LYT.LYT_LayoutSequence layoutSeq)
        {
            // The player loads each element through LoadLayoutUI and stops live video through
            // StopAllLiveVideo. It is kept in m_lytSeqPlayerList so tab creation and closing can
            // find it.
            LayoutSequencePlayer lytSeqPlayer = new LayoutSequencePlayer(layoutSeq);
            lytSeqPlayer.SetLoadLayoutHandler(LoadLayoutUI);
            lytSeqPlayer.SetStopAllLiveVideoHandler(StopAllLiveVideo);

            lytSeqPlayer.LytUIMngr = this;

            // Keeping list of layout sequence
            m_lytSeqPlayerList.Add(lytSeqPlayer);

            // If Ctrl key is not pressed while loading the LytSeq from SSC, it loads the sequence
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // With Ctrl held, the player stays registered but does not start playing.
                lytSeqPlayer.PlayLayoutSeq();
            }
        }

        /// <summary>
        /// Returns false only when the tab limit is reached; otherwise it returns true, even if an
        /// exception was swallowed partway. The first call builds the tab control and moves the
        /// current viewer into its first tab. Every call then appends a history entry, an untitled
        /// static layout at the end of the active list, and a new tab item.
        /// </summary>
        public bool CreateNewTabLayout(System.Windows.Controls.Grid layoutGrid)
        {
            //if max number of tabs
            if (IsMaxNumTabs())
            {
                return false;
            }

            try
            {
                // A null m_tabLytCntrl means the workspace has no tabs yet. The existing viewer is
                // taken out of layoutGrid and becomes the content of the first tab item.
                if (null == m_tabLytCntrl)           // In case of loading first tab layout
                {
                    m_tabLytCntrl = new LayoutTabControl();
                    layoutGrid.Children.Remove(m_srcCurView);
                    (m_tabLytCntrl.controlViewerLayoutTabItem.Content as System.Windows.Controls.Grid).Children.Clear();
                    (m_tabLytCntrl.controlViewerLayoutTabItem.Content as System.Windows.Controls.Grid).Children.Add(m_srcCurView);

                    // Text of the first layout tab is initialized.
                    CMN.ActiveLayout layout = m_activeLytList[0];
                    
                    // When slot 0 holds a sequence, its matching player remembers its state and is
                    // paused. The tab text then shows the sequence name, the paused suffix if
                    // paused, and the current element's name.
                    if (layout.Type == 2)
                    {
                        foreach (LayoutSequencePlayer lsp in m_lytSeqPlayerList)
                        {
                            if (lsp.LytSeq.Name == layout.Name && lsp.LytSeq.LogicalPath == layout.LogicalPath)
                            {
                                lsp.RememberState();
                                m_fromCreateTab = true;
                                lsp.PauseDisplay();

                                //keep Pause state - force changing actual active tab value
                                String strP = (string)Application.Current.FindResource("MsgPaused");
                                // Example: sequence "S" paused on element "L" gives "S", then the
                                // localized paused text, then " : L".
                                String curLytSeqText = layout.Name + ((true == lsp.IsPause) ? strP : String.Empty) + " : " + 
                                                                                                               lsp.CurrElement.LayoutName;
                                CreateToolTipForTabItem(m_tabLytCntrl.controlViewerLayoutTabItem, curLytSeqText);
                                m_tabLytCntrl.controlViewerLayoutTabItem.controlTextBlockTabName.Text = curLytSeqText;
                                m_tabLytCntrl.controlViewerLayoutTabItem.controlImageTabIcon.Source =
                                                                    GetImageSourceForTabIcon(GetCurItemType());
                            }
                        }

                    }
                    else
                    {
                        m_tabLytCntrl.controlViewerLayoutTabItem.controlTextBlockTabName.Text = GetCurLayoutName();
                        m_tabLytCntrl.controlViewerLayoutTabItem.controlImageTabIcon.Source =
                            GetImageSourceForTabIcon(GetCurItemType());
                    }

                    // The tooltip mirrors whichever tab text either branch set.
                    CreateToolTipForTabItem(m_tabLytCntrl.controlViewerLayoutTabItem, 
                                        m_tabLytCntrl.controlViewerLayoutTabItem.controlTextBlockTabName.Text);

                    // The tab control replaces the viewer in layoutGrid, and later code reaches
                    // content through m_tabControl.
                    layoutGrid.Children.Add(m_tabLytCntrl);

                    m_tabCurTabItem = m_tabLytCntrl.controlViewerLayoutTabItem;
                    m_tabControl = m_tabLytCntrl;

                    // Specific properties to Count event - bug 89: need to remove handler when each tab is closed
                    m_tabControl.AddHandler(Selector.SelectionChangedEvent, TabSelChangeHandler);

                    SetCloseButtonHandler(m_tabLytCntrl.controlViewerLayoutTabItem.controlButtonCloseTab);
                    SetAutomationId(m_tabCurTabItem);
                    
                } // first tab


                // Create New Layout and add tab
                m_lytHistory.Add(new UI.LytHistory());
                // m_numUntitled is not incremented until SetLayoutTabName, so the layout name,
                // main title, tooltip and tab text all share one number. Example: counter 5 gives
                // names ending in 5, and the counter becomes 6.
                LYT.LYT_StaticLayout staticLayout = new LYT.LYT_StaticLayout() { Name = Application.Current.FindResource("stringConstantUntitled").ToString() + 
                                                                                  m_numUntitled, LogicalPath= new LYT.LYT_LogicalPath()};
                // The new layout's resolution list starts from the cameras currently on layouts.
                staticLayout.InitializeResolutionList(m_camOnLayoutList);
                //Initialize the ActiveLytList dynamically at the end of the list
                InsertActiveLayout(m_activeLytList.Count, staticLayout.Name, staticLayout.LogicalPath, String.Empty,
                                                 0, staticLayout);

                // Create new tab
                LayoutTabItem tabItem = new LayoutTabItem();
                // Add tab item to tab control
                m_tabControl.Items.Add(tabItem);
                // SetAutomationId uses the item's index in m_tabControl.Items, so it must follow
                // the Add.
                SetAutomationId(tabItem);

                SetMainTitle(Application.Current.FindResource("stringConstantUntitled").ToString() + m_numUntitled);
                CreateToolTipForTabItem(tabItem, Application.Current.FindResource("stringConstantUntitled").ToString() + m_numUntitled.ToString());

                SetLayoutTabName(tabItem, Application.Current.FindResource("stringConstantUntitled").ToString() + 
                                                                                            (m_numUntitled++).ToString());
                SetCloseButtonHandler(tabItem.controlButtonCloseTab);

                // The new tab is selected and set to a 1x1 grid unless Ctrl is held without T. In
                // that case the tab is created in the background, and LoadEmptyScrollVwr then
                // targets this last tab.
                if (!((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && !Keyboard.IsKeyDown(Key.T)))
                {
                    m_tabControl.SelectedItem = tabItem;
                    DisplayGrid(CMN.GridType.SIZE_1x1);
                }
            }
            catch { }
            return true;
        }

        /*
         * This function updates the tab control with the automation id
         */
        private void SetAutomationId(LayoutTabItem tabItem)
        {
            // Builds the id from the tab's Uid with its last underscore suffix cut off, then "_",
            // the main window id and the tab index. Example: Uid "tab_2", window id "W", index 3
            // gives "tab_W3".
            string automationId = string.Empty;
            string tabUid = tabItem.Uid;
            string windowUID = ViewerUIUtilities.GetCurMainWindow().MainWindowId;

            int index = m_tabControl.Items.IndexOf(tabItem);

            if (tabUid.Contains("_"))
            {
                int u = tabUid.LastIndexOf("_");
                automationId = tabUid.Substring(0, u);
            }
            else
            {
                automationId = tabUid;
            }

            tabUid = automationId + "_" + windowUID + index;
            AutomationProperties.SetAutomationId(tabItem, tabUid);      
        }

        #region Layout tab functions

        /// <summary>
        /// Serves both the close button (sender is the button) and the keyboard path (null sender).
        /// It resolves and selects the tab, optionally prompts to save a modified layout, records
        /// tab info, then closes the tab through CloseTab(TabItem). Any exception is swallowed and
        /// leaves the tab open.
        /// </summary>
        private void CloseTab(object sender, RoutedEventArgs e)
        {
            try
            {
                TabItem currentTabItem = null;

                if (null != sender)
                {
                    // Resume stays invalid while the prompt may be shown; CloseTab(TabItem) sets
                    // it back to true once the tab is gone.
                    m_isResumeLytSeqValid = false;

                    Button closeButton = (Button)sender;
                    //the close button is always inside a panel that's inside a tab, so...
                    DockPanel panel = (DockPanel)closeButton.Parent;
                    currentTabItem = (TabItem)panel.Parent;

                    // For selecting tab which has close button.
                    TabControl.SelectedItem = currentTabItem;
                }

                #region validate for option used to save the modified layout before closing
                //check for option set to save the modified layout
                string prefValue = CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(CMN.keyWords.SET_SAVE_LAYOUT_NOTIFICATION);
                // A setting value that is not "True" or "False" makes Parse throw, and the catch
                // below leaves the tab open.
                bool saveConfiguration = Boolean.Parse(prefValue);
                //if file is modified and save config option is set to true
                if (IsCurrentLytModified() && saveConfiguration)
                {
                    // The sequence is paused before any dialog, so it does not advance while the
                    // user decides.
                    PauseCurrentLytSeq();

                    bool flagResult = true;
                    // When connected with SSLite, the prompt is skipped and the tab closes without
                    // saving or recording tab info.
                    if (SSC.SSC_Utilities.IsConnectedWithSSLite())
                    {
                        flagResult = false;
                    }
                    if (flagResult)
                    {
                        //If the layout has been modified prompt the user to save it
                        string message = Application.Current.FindResource("MsgSaveChangesToLayout").ToString();
                        MessageBoxResult result = MessageDisplayer.WarningMessageWithYesNoCancel(m_owner, message);
                        switch (result)
                        {
                            // OK leaves the switch and the tab closes without saving.
                            case MessageBoxResult.OK:
                                {
                                    break;
                                }
                            case MessageBoxResult.Yes:
                                {
                                    SaveLayoutHandler(null, null);

                                    // if user cancels the filedialog. 
                                    MainWindow owner = ViewerUIUtilities.GetCurMainWindow();
                                    // Returning here keeps the tab open and skips recording its
                                    // info.
                                    if (owner.IsCloseCanceled)
                                    {
                                        return;
                                    }
                                    UI.UI_LayoutInfo curtTab = GetCurLayoutInfo();
                                    // Only layout info that passes validation is added to the tab
                                    // list.
                                    if (ViewerUIUtilities.IsLytInfoValid(curtTab.Name, curtTab.SsgId, curtTab.OpqId))
                                    {
                                        if (m_listTabs != null)
                                        {
                                            AddTabInfoInList(curtTab);
                                        }
                                    }
                                    break;
                                }
                            // A button cancel always keeps the tab. A keyboard cancel keeps it
                            // only while some SSG is connected; otherwise the close goes ahead.
                            case MessageBoxResult.None:
                            case MessageBoxResult.Cancel:
                                {
                                    //if the user cancels the closing of layout, 
                                    //we should not be closing the SSG, so return.
                                    //A cancel on the tab's close button also keeps the tab.
                                    if (SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 0 || null != sender)
                                    {
                                        return;
                                    }
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    #region save tab info before closing

                    UI.UI_LayoutInfo lytInfo = GetCurLayoutInfo();
                    if (m_listTabs != null)
                    {
                        AddTabInfoInList(lytInfo);
                    }

                    #endregion
                }
                #endregion validate for option used to save the modified layout before closing
                 
                if (null != sender)
                {
                    Button closeButton = (Button)sender;

                    //the close button is always inside a panel that's inside a tab, so...
                    DockPanel panel = (DockPanel)closeButton.Parent;
                    currentTabItem = (TabItem)panel.Parent;
                }
                else
                {
                    // With no sender, the currently selected tab is closed.
                    currentTabItem = (TabItem)m_tabControl.SelectedItem;
                }

                #region close selected tab
                CloseTab(currentTabItem);
                #endregion close tab selected
            }
            catch { }
        }



        /// <summary>
        /// Works on GetCurrentIndex, not the given tab's position, so the tab to close must already
        /// be selected, as the handler above ensures. It drops the layout or sequence from the
        /// manager's lists with its dynamic players, removes video windows, then removes the index
        /// from the active list, history and tab items. m_tabClosing is true throughout.
        /// </summary>
        public void CloseTab(System.Windows.Controls.TabItem tabItem)    // TabItem to be closed
        {
            m_tabClosing = true;
            int index = GetCurrentIndex();
            //If it is a layout sequence then stop it first and remove all stuff from it 
            if (m_activeLytList[index].Type == 2)
            {
                // The sequence is stopped before its data is removed.
                StopCurrentLytSeq();
                LYT.LYT_LayoutSequence lytSeq;
                lytSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInList(GetCurLayoutName(), GetCurLayoutPath());
                if ( lytSeq != null)
                        
                {
                    ((App)Application.Current).LytMngr.RemoveLayoutSeqInList(lytSeq);
                    // For a sequence, each element's dynamic player is looked up by name and path
                    // only, then cleared and dropped from the player list.
                    for (int i = 0; i < lytSeq.LayoutSeqElemList.Count; ++i)
                    {
                        DynamicLayoutPlayer dynLytPlayer = GetDynamicLayoutPlayer(lytSeq.LayoutSeqElemList[i].LayoutName, lytSeq.LayoutSeqElemList[i].LogicalPath);
                        if (dynLytPlayer != null)
                        {
                            dynLytPlayer.DynVWList.Clear();
                            m_DynamicLayoutPlayerList.Remove(dynLytPlayer);
                        }
                    }
                }
            }
            else // We need to remove the layout from the active list and also we need
            { // to remove it from the dynamic player list.
                LYT.LYT_Layout lyt;
                lyt = ((App)Application.Current).LytMngr.GetLayoutInList(GetCurLayoutName(), GetCurLayoutPath());
                if ( lyt != null )
                {
                    ((App)Application.Current).LytMngr.RemoveLayoutInList(lyt);
                    if (lyt is LYT.LYT_DynamicLayout)
                    {
                        // The lookup includes OpqDataId, matching how ShowLayout finds the player
                        // for the same layout.
                        DynamicLayoutPlayer dynLytPlayer = GetDynamicLayoutPlayer(m_activeLytList[index].Name, m_activeLytList[index].LogicalPath, m_activeLytList[index].OpqDataId);
                        if (dynLytPlayer != null)
                        {
                            dynLytPlayer.DynVWList.Clear();
                            m_DynamicLayoutPlayerList.Remove(dynLytPlayer);
                        }
                    }
                }
                
                if (lyt != null)
                {
                    // The closed layout's video format list is kept in m_prevFormatList.
                    m_prevFormatList = lyt.VideoFormatList;
                }
                
            }
            // true is passed here, while ShowLayout's reload paths pass false.
            RemoveAllVW(m_srcCurView, true);

            // Remove the corresponding tab
            m_activeLytList.RemoveAt(index);
            // The three lists are trimmed at the same index so they stay aligned.
            m_lytHistory.RemoveAt(index);
            m_tabControl.Items.Remove(tabItem);
            // Reset the tab index to the current tab index
            m_tabControl.SelectedIndex = index;
            m_tabCurTabItem = (LayoutTabItem)(m_tabControl.SelectedItem);

            // Update key list in the VVW Mngr and also in the VVM Mngr
            VVM.VVM_VideoMngr.GetInstance().UpdateKeysOfStreams(index);

            // When tab is closed, the resume selection becomes valid.
            m_isResumeLytSeqValid = true;

            // When the newly selected tab holds a sequence that the user had not paused, it
            // resumes.
            if (GetCurItemType() == 2)
            {
                LayoutSequencePlayer lytSeq = GetCurrentLytSeqPlayer();
                if (lytSeq != null && !lytSeq.WasPaused)
                {
                    // To get the status bar updated accordingly when a tab changes to the layout seq tab.
                    ResumeCurrentLytSeq();
                }
            }

            if (OnCloseButtonClick != null)
            {
                // With one tab left, its viewer is detached from the tab's content grid and
                // becomes m_srcCurView, and the main title takes the tab text, before the close
                // handler is raised.
                if (m_tabControl.Items.Count == 1)
                {
                    Grid gridContent = GetGridContent((TabItem)m_tabControl.Items[0]);
                    m_srcCurView = (LayoutScrollViewer)(gridContent.Children[0]);
                    gridContent.Children.Remove(m_srcCurView);
                    SetMainTitle(GetActiveTabCtrlText());
                }

                // This block runs only when a handler is attached; afterwards the viewer is
                // re-laid out and the grid is resized.
                OnCloseButtonClick(m_tabControl, null);
                m_srcCurView.UpdateLayout();
                AutoAdjustLayoutGridSize();
            }

            m_tabClosing = false;
        }

        // This function is for Count event - Key.Ctrl + W
        public void CloseTab()
        {
            // A null sender closes the selected tab, and a cancel on the save prompt keeps it only
            // while an SSG is connected.
            CloseTab(null, null);
        }

		#endregion Layout tab functions
    }
}
