/*
 * Keeps open layouts, layout sequences and their video windows in step with configuration changes
 * reported for servers and cameras. ConfigUpdateCallback is the entry point: it registers new
 * servers, starts a thread that re-resolves logical paths, updates camera names, reconnects
 * windows and schedules refreshes of tag-based and dynamic layouts. Camera-off updates go through
 * CameraServerUpdateCallback, which removes matching windows via RemoveVideoWindowsFromLayout and
 * CleanUpVideoWindow, with its audio, callout, rubberband, event and pending-playback state.
 * Requests to refresh dynamic layouts are merged by one timer and the m_refreshTimerStarted flag,
 * and the work runs on the dispatcher in DynamicLayoutRefreshCallback. Several loops assume that
 * tab i and m_activeLytList[i] describe the same layout.
 */
using System;
using System.IdentityModel;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;
using System.IO;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Timers;
using System.Xml;
using Timer = System.Timers.Timer;

using CMN = ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        #region  public method

        /// <summary>
        /// Re-resolves names and logical paths for every active layout against the directory
        /// manager. For each one, the elements of its sequence player are checked first. Then, if
        /// the layout's root matches srcSsgId, the layout itself is renamed or moved, along with
        /// every layout sequence that refers to it.
        /// </summary>
        public void CheckForLogicalPath(string srcSsgId)
        {
            // These holders are reused across loop iterations and overwritten before each use, so
            // nothing carries from one layout to the next.
            LYT.LYT_LogicalPath newLogicalPath = new LYT.LYT_LogicalPath();
            string name = string.Empty;
            // Filled by GetSSGOpaqueDataID through out parameters; -1 and empty are only initial
            // values.
            int newOpqDataId = -1;
            string newSsgId = string.Empty;

            //check active layouts stored in lytMngr
            for (int i = 0; i < m_activeLytList.Count; i++)
            {
                // The index i is also passed to SetLogicalPath, so it must stay aligned with
                // m_activeLytList.
                CMN.ActiveLayout lyt = m_activeLytList[i];

                //Check each active layout sequence
                LayoutSequencePlayer lytSeqPlayer = GetLayoutSequencePlayer(lyt.Name, lyt.LogicalPath);

                // Layouts with no sequence player skip element checks but still go through the
                // active-layout check below.
                if (lytSeqPlayer != null)
                {
                    //update layout element's logical path if needed
                    bool status;
                    string rootName;
                    // Each element carries the opaque data id and root that let the directory
                    // report its current path and name.
                    foreach (LYT.LYT_LayoutSeqElement elem in lytSeqPlayer.LytSeq.LayoutSeqElemList)
                    {
                        rootName = elem.LogicalPath.GetRootName();
                        newLogicalPath = ((App)Application.Current).DirMngr.GetNewLogicalPath(elem.OpqDataId, rootName);
                        name = ((App)Application.Current).DirMngr.GetName(elem.OpqDataId, rootName);

                        // Changes happen only when the directory returns a non-empty path that
                        // differs from the element's path, or a differing name; an unknown element
                        // (empty path) is left alone.
                        if (!LYT.LYT_LogicalPath.IsNullOrEmpty(newLogicalPath) && ((newLogicalPath != elem.LogicalPath) || (string.Compare(name, elem.LayoutName) != 0)))
                        {
                            ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(name, newLogicalPath, out newSsgId, out newOpqDataId);

                            // UpdateAllLytSeq is keyed by the old opaque id and root, so it finds
                            // every sequence that holds this element and gives it the new name,
                            // path and id.
                            status = ((App)Application.Current).LytMngr.UpdateAllLytSeq(
                                name, newLogicalPath, elem.OpqDataId, rootName, newOpqDataId);

                            // A failed update is only logged as a warning; the loop continues with
                            // the remaining elements.
                            VLM.VLM_LogMngr.GetInstance().LogIf(!status, VLM.VLM_LogLevel.WARNING, "Failed to update layout sequences that contain layout sequence element: " +
                                elem.LogicalPath.ToXml() + " " + elem.LayoutName);
                        }
                    }
                }


                //Check each active layout
                {
                    //Check for SSG added to the Layout tree.
                    string rootName = lyt.LogicalPath.GetRootName();
                    // Only layouts whose logical path is rooted at the server that triggered this
                    // check are re-resolved.
                    if (string.Equals(srcSsgId, rootName))
                    {
                        // A count of zero from the directory means the layout file was not found,
                        // and the layout is left unchanged.
                        newLogicalPath = ((App)Application.Current).DirMngr.GetNewLogicalPath(lyt.OpqDataId, rootName);
                        name = ((App)Application.Current).DirMngr.GetName(lyt.OpqDataId, rootName);

                        //newLogicalpath.Count > 0 means that the lyt(layout) file exist in Viewer Directory
                        if (newLogicalPath.Count > 0 && string.Compare(rootName, "Personal") != 0)
                        {
                            // Static layouts are renamed directly on their sequence player and
                            // active-layout entry. Other layouts go through SetLogicalPath and the
                            // paused-slot bookkeeping.
                            if (lyt.Type == (int)LYT.LYT_Layout.LayoutType.LAYOUT_TYPE_STATIC)
                            {
                                // Compared with IsEqual on paths and exact string equality on
                                // names; identical values skip all updates.
                                if (!LYT.LYT_LogicalPath.IsEqual(newLogicalPath, lyt.LogicalPath) || !string.Equals(name, lyt.Name))
                                {
                                    //first, update lytSeq
                                    for (int j = 0; j < m_lytSeqPlayerList.Count; j++)
                                    {
                                        // Only the first player whose sequence matches the old
                                        // path and name is updated, which is why the loop breaks
                                        // after one hit.
                                        if (LYT.LYT_LogicalPath.IsEqual(lyt.LogicalPath, m_lytSeqPlayerList[j].LytSeq.LogicalPath) &&
                                            string.Equals(lyt.Name, m_lytSeqPlayerList[j].LytSeq.Name))
                                        {
                                            LayoutSequencePlayer player = m_lytSeqPlayerList[j];
                                            player.LytSeq.LogicalPath = newLogicalPath;
                                            player.LytSeq.Name = name;
                                            SetCurrentLytStatus(false, CMN.LayoutStatus.INSEQUENCE);
                                            break;
                                        }
                                    }

                                    //then, update active layout
                                    lyt.Name = name;
                                    // The sequence players are searched with the old name and
                                    // path, so this entry is renamed only after that search.
                                    lyt.LogicalPath = newLogicalPath;

                                    ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(name, newLogicalPath, out newSsgId, out newOpqDataId);
                                    //then, update layout sequences
                                    bool status = ((App)Application.Current).LytMngr.UpdateAllLytSeq(name, newLogicalPath, lyt.OpqDataId, rootName, newOpqDataId);
                                    // The new path and name are logged, since the active layout
                                    // has already been renamed at this point.
                                    VLM.VLM_LogMngr.GetInstance().LogIf(!status, VLM.VLM_LogLevel.WARNING, "Failed to update layout sequences that contain layout: " + newLogicalPath.ToXml() + " " + name);

                                    // The opaque id is replaced last because UpdateAllLytSeq still
                                    // needs the old id to find matching sequence elements.
                                    lyt.OpqDataId = newOpqDataId;
                                }
                            }
                            else
                            {
                                // Non-static layouts use operator != on the path and an
                                // ordinal-style Compare on the name to detect a change.
                                if (lyt.LogicalPath != newLogicalPath || string.Compare(lyt.Name, name) != 0)
                                {
                                    // Both indexes stay -1 unless GetPausedIndex finds a paused
                                    // slot for this layout; the pair is used only when both are
                                    // set.
                                    int pausedIdx = -1, slotIdx = -1;

                                    // Updates the active layout at index i, which is why the outer
                                    // loop index is passed rather than the layout object.
                                    SetLogicalPath(newLogicalPath, i);
                                    ViewerUIUtilities.GetPausedIndex(lyt.Name, lyt.LogicalPath, ref pausedIdx, ref slotIdx);
                                    if (pausedIdx != -1 && slotIdx != -1)
                                    {
                                        // Keeps the paused-slot record pointing at the new path so
                                        // that resuming finds the moved layout.
                                        ViewerUIUtilities.UpdateLogicalPath(pausedIdx, slotIdx, newLogicalPath);
                                    }

                                    ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(name, newLogicalPath, out newSsgId, out newOpqDataId);
                                    //update layout sequences
                                    bool status = ((App)Application.Current).LytMngr.UpdateAllLytSeq(name, newLogicalPath, lyt.OpqDataId, rootName, newOpqDataId);
                                    // Unlike the static branch, lyt.OpqDataId is not reassigned
                                    // here.
                                    VLM.VLM_LogMngr.GetInstance().LogIf(!status, VLM.VLM_LogLevel.WARNING, "Failed to update layout sequences that contain layout: " + newLogicalPath.ToXml() + " " + name);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles camera on/off reports by removing every window showing one of the listed cameras
        /// of ssgId. This runs across all tabs when a tab control exists, otherwise in the single
        /// m_srcCurView, and finishes with a dynamic-layout refresh.
        /// </summary>
        private void CameraServerUpdateCallback(string ssgId, string csId,
            Collection<string> camIdList, VCM.VCM_UpdateType type)
        {
            // Any other update type, or missing ids or list, is ignored, and no refresh is
            // scheduled.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(csId) && camIdList != null && type == VCM.VCM_UpdateType.TYPE_CAMERA_ON_OFF)
            {
                // Used only in the m_srcCurView branch; the tab branch replaces it with each tab's
                // own layout.
                LYT.LYT_Layout layout = GetCurrentLayout();

                if (m_tabControl != null)
                {
                    for (int i = 0; i < m_tabControl.Items.Count; i++)
                    {
                        // Assumes tab i shows m_activeLytList[i]; the tab loop is bounded by the
                        // tab count, not by the list.
                        layout = m_activeLytList[i].Layout;
                        LayoutTabItem layoutTabItem = m_tabControl.Items[i] as LayoutTabItem;

                        if (layoutTabItem != null)
                        {
                            Grid grid = layoutTabItem.Content as Grid;

                            if (grid != null)
                            {
                                // Each camera id is handled in turn. For camIdList ["1","2"] on
                                // server S, all windows showing S/1 are removed first, then those
                                // showing S/2.
                                for (int j = 0; j < camIdList.Count; j++)
                                {
                                    // Dynamic layouts need RemoveVWFromDynamicLayout so their
                                    // player's bookkeeping stays consistent; other layouts use the
                                    // general removal.
                                    if (layout is LYT.LYT_DynamicLayout)
                                    {
                                        // The first child of the tab grid is expected to be the
                                        // LayoutScrollViewer; the cast throws if it is not.
                                        ReadOnlyCollection<VideoWindowFrameworkElement> vwList = ((LayoutScrollViewer)grid.Children[0]).VideoWindows;
                                        for (int k = 0; k < vwList.Count; k++)
                                        {
                                            if (ssgId == vwList[k].SsgId && camIdList[j] == vwList[k].CamId)
                                            {
                                                // Removal shrinks the list, so the index steps back
                                                // to re-check the window that moved into this slot.
                                                RemoveVWFromDynamicLayout(vwList[k]);
                                                k--;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        RemoveVideoWindowsFromLayout((LayoutScrollViewer)grid.Children[0], ssgId, camIdList[j]);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (m_srcCurView != null)
                {
                    for (int i = 0; i < camIdList.Count; i++)
                    {
                        // Uses the current layout from GetCurrentLayout to decide between dynamic
                        // and general removal for the single view.
                        if (layout is LYT.LYT_DynamicLayout)
                        {
                            ReadOnlyCollection<VideoWindowFrameworkElement> vwList = m_srcCurView.VideoWindows;
                            for (int j = 0; j < vwList.Count; j++)
                            {
                                if (ssgId == vwList[j].SsgId && camIdList[i] == vwList[j].CamId)
                                {
                                    RemoveVWFromDynamicLayout(vwList[j]);
                                    j--;
                                }
                            }
                        }
                        else
                        {
                            RemoveVideoWindowsFromLayout(m_srcCurView, ssgId, camIdList[i]);
                        }                        
                    }
                }

                // Schedules one merged refresh so dynamic layouts can fill the freed space or
                // re-filter cameras.
                RefreshCamCollection();
            }
        }

        /// <summary>
        /// Removes every window in one scroll viewer that shows camera ssgId/camId. If any were
        /// removed, the camera is dropped from the on-layout list, its events are deleted, and the
        /// status bar and grid size are refreshed.
        /// </summary>
        private void RemoveVideoWindowsFromLayout(LayoutScrollViewer layout, string ssgId, string camId)
        {
            if ((object)layout != null && !string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {                
                // Tracks whether anything was removed, so the bookkeeping below runs at most once
                // per call.
                bool defaultLayoutCleaned = false;
                for (int i = 0; i < layout.VideoWindows.Count; i++)
                {
                    VideoWindowFrameworkElement vw = layout.VideoWindows[i];
                    if (vw != null && vw.SsgId == ssgId && vw.CamId == camId)
                    {
                        // A window holding mouse capture may be mid-drag, so rubberbands are
                        // removed from all windows. Otherwise only this window's rubberband, taken
                        // from m_srcCurView's grid, and its callout rubberband are removed.
                        if (vw.IsMouseCaptured)
                        {
                            ViewerUIUtilities.DeleteRubberbandForAllVWs();
                            DeleteCalloutRubberbandForAllVWs();
                        }
                        else
                        {
                            ViewerUIUtilities.DeleteRubberband((Grid)m_srcCurView.Content, vw.VideoWindowId);
                            DeleteCalloutRubberband(vw);
                        }
                        // Passes false so callout cleanup does not update the layout status for
                        // each window.
                        CleanUpVideoWindow(layout, vw, false);

                        defaultLayoutCleaned = true;
                        // CleanUpVideoWindow removes the window from layout.VideoWindows, so the
                        // index steps back to avoid skipping the next one.
                        --i;
                    }
                }

                // The key removed from m_camOnLayoutList is ssgId + camId, e.g. "S1" + "C7" gives
                // "S1C7", matching how this file builds per-camera keys.
                if (defaultLayoutCleaned)
                {
                    //remove the camera from camOnCollectionList
                    m_camOnLayoutList.Remove(ssgId + camId); 

                    // The layout count is refreshed before events are deleted and the layout
                    // setting afterwards.
                    RefreshStatusBar(CMN.StatusBarItem.LAYOUT_COUNT);

                    //cleanup event
                    Collection<EVT.GroupCameraIds> cameraIdlist = new Collection<EVT.GroupCameraIds>();
                    // DeleteCameraEvents takes a collection, so the single camera is wrapped in a
                    // one-item list.
                    EVT.GroupCameraIds iDs = new EVT.GroupCameraIds(ssgId, camId);
                    cameraIdlist.Add(iDs);                    
                    DeleteCameraEvents(cameraIdlist);

                    RefreshStatusBar(CMN.StatusBarItem.LAYOUT_SETTING);
                    // Resizes the grid after the windows are gone, so the remaining ones take up
                    // the freed space.
                    AutoAdjustLayoutGridSize();
                }
            }
        }

        /// <summary>
        /// Tears down one video window. The order is: PTZ and selection state, dialogs and full
        /// screen, audio, then video streams and callbacks, then removal from the layout. Next come
        /// per-camera defaults, disposal, and finally the pending-playback and audio UI updates.
        /// </summary>
        private void CleanUpVideoWindow(LayoutScrollViewer layout, VideoWindowFrameworkElement videoWindow, bool shouldUpdateLayoutStatus)
        {
            // A window with a PTZ id other than -1 counts toward the scaled window total, so that
            // count is lowered once.
            if (videoWindow.ViewerPTZId != -1)
            {
                ViewerPTZ.DecrementScaledVWCount();
            }
            if (videoWindow.IsSelected)
            {
                videoWindow.DeselectVideoWindow();
            }

            // The window's parent is expected to be a Grid; any confirmation dialog for the
            // full-screen switch is closed before the window leaves full screen.
            CloseFullScreenConfirmationDialog((Grid)videoWindow.Parent);
            videoWindow.CloseFullScreenVideoWindow();

            // Audio is stopped while the window still reports IsLive or IsPlaying, which
            // StopAudioOfVW uses to choose what to stop.
            StopAudioOfVW(videoWindow);

            videoWindow.StopLiveVideo();
            videoWindow.StopPlaybackVideo();
            videoWindow.UnregisterCallbacks();
            // With a null layout, streams and callbacks are still stopped, but callout info is
            // kept and no removal from a layout is done.
            if ((object)layout != null)
            {
                if (videoWindow.MenuItemCalloutModeInVideoWindow.IsChecked)
                {
                    DeleteCalloutInfo(videoWindow, layout, shouldUpdateLayoutStatus);
                }

                layout.RemoveVideoWindow(videoWindow);
            }

            // Counted after the removal above, so a count of zero means no other window in the
            // current tab shows this camera.
            int tabIdx = GetCurrentIndex();
            int count = GetVideoWindowCountInTab(videoWindow.SsgId, videoWindow.CamId, tabIdx);
            if (count == 0)
            {
                LYT.LYT_Layout curLayout = GetCurrentLayout();
                if ((object)curLayout != null)
                {
                    // Only when the last window for the camera is gone are its resolution and
                    // format reset to defaults in the current layout, keyed by ssgId + camId.
                    curLayout.AddToResolutionList(videoWindow.SsgId + videoWindow.CamId, VVM.VWResolutionType.USE_DEFAULT);
                    curLayout.AddToFormatList(videoWindow.SsgId + videoWindow.CamId, VVM.VideoFormatType.USE_DEFAULT);
                }
            }

            // Clears the window's self-removal handler before disposal so it cannot call back into
            // removal.
            videoWindow.RegisterRemoveSelf(null);
            videoWindow.Dispose();

            // Must follow Dispose, because UpdateIgnoreResponse checks whether every window of a
            // pending playback request is disposed.
            UpdateIgnoreResponse(videoWindow);

            // The audio UI is refreshed only if an Audio instance already exists; none is created
            // here.
            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
        }

        /// <summary>
        /// Closes confirmation dialog that is opened when switching between 
        /// non-scaled and scaled view.
        /// </summary>
        /// <param name="grid">Grid containing videowindows</param>
        private void CloseFullScreenConfirmationDialog(Grid grid)
        {
            // Stays null when the grid is null or its main window cannot be found, in which case
            // nothing is closed.
            MainWindow mainWindow = null;
            if (grid != null)
            {
                int mainWindowIndex = -1;
                int tabIndex = -1;

                // Resolves which main window and tab the grid belongs to; only the main-window
                // index is used.
                ViewerUIUtilities.GetGridMWIdxTabIdx(grid, ref mainWindowIndex, ref tabIndex);
                mainWindow = ViewerUIUtilities.GetMainWindow(mainWindowIndex);
            }

            if (mainWindow != null)
            {
                //Close the pop-up dialog.
                Type curMsgBoxType = null;
                WindowCollection ownedWnds = mainWindow.OwnedWindows;

                // The dialog is recognized by comparing its text with this resource string, since
                // it has no other marker here.
                string confirmSetToFullScrnModeMsg = Application.Current.FindResource
                        ("MsgSetVideoWindowToFullScreenModeCofirmation").ToString();

                for (int i = 0; i < ownedWnds.Count; i++)
                {
                    curMsgBoxType = ownedWnds[i].GetType();
                    // The exact type is required; subclasses of CustomMsgBox do not match.
                    if (curMsgBoxType.Equals(typeof(CustomMsgBox)))
                    {
                        CustomMsgBox customMsgWindow = (CustomMsgBox)ownedWnds[i];
                        // Only the first dialog with the confirmation text is closed.
                        if (confirmSetToFullScrnModeMsg.Equals(customMsgWindow.controlTextBlockCustomMsg.Text))
                        {
                            ownedWnds[i].Close();
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Removes from the current tab's layout history every entry with no server id, the
        /// "Personal" id, or the given ssgID, then resets the untitled counter.
        /// </summary>
        public void ClearLayoutHistory(string ssgID)
        {
            // Only the history of the currently selected tab is cleared.
            int idx = GetCurrentIndex();
            string itemSsgId = string.Empty;

            UI.LytHistory lytHistory = m_lytHistory[idx];

            Collection<UI.UI_LayoutInfo> layoutHistoryView = lytHistory.History;

            for (int i = 0; i < layoutHistoryView.Count; ++i)
            {
                itemSsgId = layoutHistoryView[i].SsgId;
                // Entries with an empty or null server id are always removed, whatever ssgID is
                // passed.
                if (string.IsNullOrEmpty(itemSsgId) || string.Equals("Personal", itemSsgId) ||
                    string.Equals(ssgID, itemSsgId))
                {
                    layoutHistoryView.RemoveAt(i);
                    // RemoveAt shifts the later entries down, so the index steps back to examine
                    // the entry that moved into slot i.
                    --i;
                }
            }

            // The possibly changed history object is stored back into its slot in m_lytHistory.
            m_lytHistory[idx] = lytHistory;

            // Untitled numbering starts again at 1 after every clear.
            m_numUntitled = 1;
        }

        /// <summary>
        /// Stops audio tied to one window, and does nothing when no Audio instance exists. Live
        /// windows stop listening only when no selected window shows the same camera, but always
        /// release the microphone. Playback windows stop playback audio through the video manager.
        /// </summary>
        public void StopAudioOfVW(VideoWindowFrameworkElement vw)
        {
            if (Audio.HasInstance())
            {
                Audio audio = Audio.GetInstance();

                // A window that is neither live nor playing has no audio to stop.
                if (vw.IsLive)
                {
                    Collection<LYT.LYT_VideoWindow> selectedVideoWindowInfo = ViewerUIUtilities.GetAllSelVWs();
                    // Starts true and becomes false when any selected window matches both camera
                    // and server ids. For example, two windows on S1/C2, one of them selected,
                    // keep listening on.
                    bool stopListen = true;

                    for (int j = 0; j < selectedVideoWindowInfo.Count; j++)
                    {
                        if (selectedVideoWindowInfo[j].CameraID == vw.CamId && selectedVideoWindowInfo[j].SsgID == vw.SsgId)
                        {
                            stopListen = false;
                            break;
                        }
                    }

                    if (stopListen)
                    {
                        audio.StopListenToAudio(vw.SsgId, vw.CamId);
                    }

                    // The microphone is released for the camera even when listening continues for
                    // another window.
                    audio.StopUseMic(vw.SsgId, vw.CamId);

                }
                else if (vw.IsPlaying)
                {
                    // Playback audio is identified by server, camera, client id and the window's
                    // camera callback.
                    VVM.VVM_VideoMngr.GetInstance().StopPlaybackAudio(vw.SsgId, vw.CamId,
                        vw.ClientId, vw.CameraCallback);
                }
            }
        }

        /// <summary>
        /// Ends the ignore-response state of a pending playback request once every window in that
        /// request has been disposed. The flag is cleared on the layout's timeline info and, if
        /// that layout is current, in the timeline UI.
        /// </summary>
        private void UpdateIgnoreResponse(VideoWindowFrameworkElement videoWindow)
        {
            RequestKey requestKey = null;
            // GetRequestKey leaves the key unchanged when the window is in no pending request, so
            // it must start as null here.
            GetRequestKey(videoWindow, ref requestKey);

            if (requestKey != null)
            {
                // Set to false by the first window that is not disposed; an empty window list
                // counts as all disposed.
                bool allDisposed = true;
                for (int i = 0; i < requestKey.VideoWindows.Count; ++i)
                {
                    if (!requestKey.VideoWindows[i].Disposed)
                    {
                        allDisposed = false;
                        break;
                    }
                }

                if (allDisposed)
                {
                    // The timeline UI shows only the current tab's layout, so it is updated only
                    // when the request belongs to that layout.
                    if (m_activeLytList[GetCurrentIndex()] == requestKey.Layout)
                    {
                        m_mainWindow.TimelineUI.SetIgnoreResponse(false);
                    }

                    // The timeline info is read, changed and assigned back through the
                    // TimelineInfo property so that the change is stored on the layout.
                    CMN.LayoutTimelineInfo info = requestKey.Layout.TimelineInfo;
                    info.IgnoreResponse = false;
                    requestKey.Layout.TimelineInfo = info;
                }
            }
        }

        /// <summary>
        /// Finds the first pending playback request whose window collection contains videoWindow
        /// and returns its key by reference. When there is no match, or no pending requests exist,
        /// key keeps its incoming value.
        /// </summary>
        public void GetRequestKey(VideoWindowFrameworkElement videoWindow, ref RequestKey key)
        {
            if (m_pendingPlaybackRequests != null)
            {
                foreach (KeyValuePair<RequestKey, Collection<VideoWindowFrameworkElement>> pair in m_pendingPlaybackRequests)
                {
                    // Matching uses Collection.Contains, so it finds the same window instance, or
                    // one its Equals accepts.
                    if (pair.Value.Contains(videoWindow))
                    {
                        key = pair.Key;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Config update

        /// <summary>
        /// Entry point for configuration changes. Server-level types need only ssgId, camera-level
        /// types need both ids, and the Start Recording All button is updated only when both are
        /// present.
        /// </summary>
        private void ConfigUpdateCallback(string ssgId, string camId, VCM.VCM_UpdateType type)
        {
            // The server-level branch runs even when camId is empty; camera-level handling below
            // needs camId as well.
            if (!string.IsNullOrEmpty(ssgId))
            {
                //CS is added
                if (type == VCM.VCM_UpdateType.TYPE_CAMERA_SERVER)
                {
                    // Adds the server to the directory before the layout thread starts, so the
                    // logical-path lookups can resolve the server's layouts.
                    VIO.VIO_DirectoryMngr dirMngr = ((App)Application.Current).DirMngr;

                    //Add the SSG to directory
                    dirMngr.AddServer(ssgId);

                    //Start a thread to check for logical paths
                    StartLayoutHandlerThread(ssgId);

                    // Every camera listed for the new server gets its current name pushed to
                    // matching windows, and then its windows reconnected.
                    string camName = string.Empty;

                    VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                    Collection<string> camIdList = configMngr.GetCameraIdsFromConfig(ssgId);

                    for (int i = 0; i < camIdList.Count; i++)
                    {
                        camName = configMngr.GetCameraName(ssgId, camIdList[i]);

                        UpdateVideoWindowsInWindow(ssgId, camIdList[i], camName);

                        ReconnectVideoWindows(ssgId, camIdList[i]);
                    }
                }
                else if (type == VCM.VCM_UpdateType.TYPE_GROUP_TAG_MODIFIED)
                {
                    // Tag changes can alter which cameras a tag-based dynamic layout shows, so
                    // that layout update runs on its own thread.
                    StartUpdateTagBasedDynamicLayoutThread(ssgId);
                }
            }

            // Camera-level updates; note that TYPE_CAMERA_SERVER with a non-empty camId is handled
            // both above and here.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                // Reads the camera name from the server's configuration XML, trying up to MaxRetry
                // times until the CameraName node is found.
                if (type == VCM.VCM_UpdateType.TYPE_CAMERA)
                {
                    XmlNode ssgConfigNode = null;
                    XmlNode csConfigNode = null;
                    XmlNode camConfigNode = null;
                    // Counts attempts. With MaxRetry of 3, the loop tries at most three reads and
                    // leaves camName null if none succeeds.
                    int retry = 0;
                    string camName = null;

                    do
                    {
                        try
                        {
                            retry++;
                            ssgConfigNode = VCM.VCM_ConfigMngr.GetInstance().GetSsgConfigNode(ssgId);

                            if (ssgConfigNode != null)
                            {
                                // Selects the CameraObject whose ID child equals camId, under
                                // CameraServerObject/Cameras, and reads its CameraName child.
                                csConfigNode = ssgConfigNode.SelectSingleNode("CameraServerObject/Cameras/CameraObject[ID=\"" + camId + "\"]");
                                if (csConfigNode != null)
                                {
                                    camConfigNode = csConfigNode.SelectSingleNode("CameraName");
                                    if (camConfigNode != null)
                                    {
                                        camName = camConfigNode.InnerText;
                                        // Leaves the do-while at once when the name is found, so
                                        // no further attempts run.
                                        break;
                                    }
                                }
                            }
                        }
                        catch (NullReferenceException e)
                        {
                            // A NullReferenceException during lookup is logged with its stack
                            // trace and counts as a failed attempt; other exceptions are not
                            // caught.
                            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.RELEASE, e.Message);
                            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.RELEASE, e.StackTrace);
                        }

                    }
                    while (retry < MaxRetry);

                    // Windows are updated even if camName is still null after all attempts.
                    UpdateVideoWindowsInWindow(ssgId, camId, camName);

                    // The name change may affect filters, so a merged dynamic-layout refresh is
                    // scheduled along with the tag-based update.
                    RefreshCamCollection();

                    StartUpdateTagBasedDynamicLayoutThread(ssgId);
                }
                else if (type == VCM.VCM_UpdateType.TYPE_CAMERA_ON_OFF)
                {
                    // On/off changes only trigger the tag-based update here; windows are removed
                    // in CameraServerUpdateCallback.
                    StartUpdateTagBasedDynamicLayoutThread(ssgId);
                }
                else if (type == VCM.VCM_UpdateType.TYPE_CAMERA_SERVER_CONNECTED)
                {
                    // Restarts live or playback video in the selected tab's windows for this
                    // camera.
                    ReconnectVideoWindows(ssgId, camId);
                }
                else if (type == VCM.VCM_UpdateType.TYPE_CAMERA_SERVER_DISCONNECTED)
                {
                    // Upon disconnection of a camera, close existing resources at Ssg Level
                    VVM.VVM_VideoMngr.GetInstance().DisconnectFromCamera(ssgId, camId);
                }

                // Just in case when the "Start Recording All" button is enabled and no camera exist
                ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecordingAll.IsEnabled = false;
                // The button is first disabled, then enabled only if the observable camera
                // collection has at least one camera.
                if (VCM.VCM_ConfigMngr.GetInstance().ObservableCameraCollection.Count == 0)
                {
                    ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecordingAll.IsEnabled = false;
                }
                else
                {
                    ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecordingAll.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Starts LayoutsHandlerThread with the server id and a logical path whose only part is
        /// that server id. The thread works independently of the calling thread.
        /// </summary>
        private void StartLayoutHandlerThread(string ssgId)
        {
            // The thread entry takes one object, so both values are packed in order: the server id
            // at index 0 and the root logical path at index 1.
            object[] args = new object[2];
            args[0] = ssgId;    //ssgId
            args[1] = new LYT.LYT_LogicalPath(new LYT.LYT_InvariantLogicalPathPart(ssgId));

            Thread thread = new Thread(LayoutsHandlerThread);
            // A foreground thread keeps the process alive until the layout handling finishes.
            thread.IsBackground = false;
            thread.Start(args);
        }

        /// <summary>
        /// Reconnects matching windows in the selected tab only, or in m_srcCurView when no tab
        /// control exists.
        /// </summary>
        private void ReconnectVideoWindows(string ssgId, string camId)
        {
            if (m_tabControl != null)
            {
                foreach (LayoutTabItem controlTabItem in m_tabControl.Items)
                {
                    // Only the first selected tab is handled; the loop ends after it.
                    if (controlTabItem.IsSelected)
                    {
                        LayoutScrollViewer layoutScrollViewer =
                            ((Grid)controlTabItem.Content).Children[0] as LayoutScrollViewer;

                        // The content is expected to be a Grid; if its first child is not a
                        // LayoutScrollViewer, nothing is reconnected.
                        if (layoutScrollViewer == null)
                        {
                            break;
                        }

                        ReconnectVideoWindowsInLayout(layoutScrollViewer, ssgId, camId);
                        break;
                    }
                }
            }
            else
            {
                ReconnectVideoWindowsInLayout(m_srcCurView, ssgId, camId);
            }
        }

        /// <summary>
        /// Stops playback on every non-live window in the viewer whose server matches and whose
        /// camera id matches camId up to the first '.'.
        /// </summary>
        public void StopVwPlaybackInLayout(LayoutScrollViewer scrViewer, string ssgId, string camId)
        {
            Grid layoutGrid = scrViewer.Content as Grid;
            // Drops everything from the first '.', e.g. "12.3" becomes "12", so windows for "12.0"
            // and "12.7" both match.
            string modCamId = camId.Remove(camId.IndexOf("."));
            if (layoutGrid != null)
            {
                for (int i = 0; i < layoutGrid.Children.Count; i++)
                {
                    VideoWindowFrameworkElement vw = layoutGrid.Children[i] as VideoWindowFrameworkElement;
                    // Live windows are skipped, so only playback is stopped.
                    if (vw != null && vw.SsgId == ssgId && vw.CamId.Remove(vw.CamId.IndexOf(".")) == modCamId
                     && !vw.IsLive)
                    {
                        vw.StopPlaybackVideo();
                    }
                }
            }
        }

        /// <summary>
        /// Restarts video for every window in the viewer matching ssgId and the camera id without
        /// its '.' suffix. Live windows restart live video, and playing windows resume at their
        /// current time.
        /// </summary>
        private void ReconnectVideoWindowsInLayout(LayoutScrollViewer scrViewer, string ssgId, string camId)
        {
            Grid layoutGrid = scrViewer.Content as Grid;
            string modCamId = camId.Remove(camId.IndexOf(".")); //schema 4.4(Indexed) - strip out the suffix
            if (layoutGrid != null)
            {
                for (int i = 0; i < layoutGrid.Children.Count; i++)
                {
                    VideoWindowFrameworkElement vw = layoutGrid.Children[i] as VideoWindowFrameworkElement;
                    // Matching ignores the suffix after the first '.', so every indexed variant of
                    // the camera is reconnected.
                    if (vw != null && vw.SsgId == ssgId && vw.CamId.Remove(vw.CamId.IndexOf(".")) == modCamId)
                    {
                        //when CS is reconnecting through ConfigUpdateCallback, reset the flag
                        vw.IsSsgDisconnected = false;

                        // Live takes priority; playback is resumed only for non-live windows whose
                        // rate is not STOP.
                        if (vw.IsLive)
                        {
                            vw.StartLiveVideo();
                        }
                        else if (vw.PlayBackRate != VVM.PlaybackRate.STOP)
                        {
                            // Resumes at the window's own CurrentDateTime rather than at a shared
                            // time.
                            vw.StartPlaybackVideo(vw.CurrentDateTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets cameraName on every direct child window of the grid that shows exactly ssgId/camId.
        /// </summary>
        private void UpdateVideoWindowsInLayout(Grid grid, string ssgId, string camId, string cameraName)
        {
            if ((object)grid != null && !string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                for (int i = 0; i < grid.Children.Count; ++i)
                {
                    VideoWindowFrameworkElement videoWindow = grid.Children[i] as VideoWindowFrameworkElement;
                    // Unlike reconnection, the camera id must match exactly, with no suffix
                    // stripping.
                    if (videoWindow != null && videoWindow.SsgId == ssgId && videoWindow.CamId == camId)
                    {
                        videoWindow.UpdateCameraName(cameraName);
                    }
                }
            }
        }

        /// <summary>
        /// Update the video window when its camera server is added or a camera in the layout is updated.
        /// </summary>
        /// <param name="ssgId">Could be a SSG or CS id.</param>
        /// <param name="camId">This could be null</param>
        /// <param name="cameraName">The camera name to show</param>
        private void UpdateVideoWindowsInWindow(string ssgId, string camId, string cameraName)
        {
            // Every tab is updated, not only the selected one, so names stay right in background
            // tabs.
            if (m_tabControl != null)
            {
                foreach (LayoutTabItem controlTabItem in m_tabControl.Items)
                {
                    // Each tab's content is cast to Grid; the first child must be a
                    // LayoutScrollViewer or the tab is skipped.
                    LayoutScrollViewer layoutScrollViewer = ((Grid)controlTabItem.Content).Children[0] as LayoutScrollViewer;

                    if (layoutScrollViewer != null)
                    {
                        UpdateVideoWindowsInLayout(layoutScrollViewer.controlGridTabLayout, ssgId, camId, cameraName);
                    }
                }
            }
            else
            {
                // Without a tab control, m_srcCurView must be set, because it is used here without
                // a null check.
                UpdateVideoWindowsInLayout(m_srcCurView.controlGridTabLayout, ssgId, camId, cameraName);
            }
        }

        /// <summary>
        /// Requests a dynamic-layout refresh. Calls made while the timer is pending are merged, so
        /// several updates in quick succession lead to one refresh.
        /// </summary>
        public void RefreshCamCollection()
        {
            // The flag is 0 when no refresh is pending; only then is the timer started.
            if (m_refreshTimerStarted == 0)
            {
                // Sets the pending flag before starting the timer, so a later call sees 1 and does
                // not start it again.
                Interlocked.Exchange(ref m_refreshTimerStarted, 1);
                m_dynLytRefreshTimer.Start();
            }
        }

        /// <summary>
        /// Fires once per merged request. It stops the timer, clears the pending flag, then queues
        /// the refresh on the dispatcher.
        /// </summary>
        private void OnDynLytRefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            m_dynLytRefreshTimer.Stop();
            // Clearing the flag before the refresh runs lets updates that arrive during the
            // refresh schedule another one.
            Interlocked.Exchange(ref m_refreshTimerStarted, 0);

            // Make a callback to the UI thread as we modify UI elements
            RefreshDynLytDelegate method = new RefreshDynLytDelegate(DynamicLayoutRefreshCallback);
            // BeginInvoke queues the work and returns without waiting for it.
            Dispatcher.BeginInvoke(method);
        }

        /// <summary>
        /// Re-filters every active dynamic layout. Windows whose camera left the filtered set get a
        /// removal timer, and cameras that newly match are added up to the player's window limit.
        /// Windows whose camera matches again have their timer stopped.
        /// </summary>
        public void DynamicLayoutRefreshCallback()
        {
            for (int i = 0; i < m_activeLytList.Count; i++)
            {
                // The index i also selects the tab below, so the active layout list and the tabs
                // must line up.
                LYT.LYT_DynamicLayout layout = m_activeLytList[i].Layout as LYT.LYT_DynamicLayout;
                if (layout != null)
                {
                    // The player is looked up by name, logical path and opaque id; layouts without
                    // a player are skipped.
                    DynamicLayoutPlayer player = GetDynamicLayoutPlayer(layout.Name, layout.LogicalPath, m_activeLytList[i].OpqDataId);

                    if (player != null)
                    {
                        // Gives the player the current layout object before filtering, so the
                        // filter uses its current conditions.
                        player.Layout = m_activeLytList[i].Layout as LYT.LYT_DynamicLayout;
                        player.FilterCameraCollection();
                        // SsgCamIdPairList and DynVWList are indexed together, so entry j in one
                        // describes window j in the other.
                        for (int j = 0; j < player.SsgCamIdPairList.Count; j++)
                        {
                            bool isCameraFound = false;
                            // Searches the filtered view for this window's camera by group id and
                            // camera id.
                            foreach (VCM.VCM_CameraData cameraData in player.CamCollection.View)
                            {
                                if (string.Equals(cameraData.GroupId, player.SsgCamIdPairList[j].SsgId))
                                {
                                    if (string.Equals(cameraData.CamId, player.SsgCamIdPairList[j].CamId))
                                    {
                                        isCameraFound = true;
                                        break;
                                    }
                                }
                            }

                            // Windows of event-rule layouts are always put on a timer, so their
                            // windows expire; other layouts time out only cameras that left the
                            // filter.
                            if (!isCameraFound || player.HasEventRule)
                            {
                                string ssgId = player.DynVWList[j].SsgId;
                                string camId = player.DynVWList[j].CamId;

                                // Cameras under PTZ control are never timed out here.
                                bool isPTZEnabled = VVM.VVM_VideoMngr.GetInstance().HasCameraControl(ssgId, camId);

                                // A running timer is left alone, so repeated refreshes do not
                                // restart a window's countdown.
                                if (player.DynVWList[j].Timer == null || (player.DynVWList[j].Timer != null && !player.DynVWList[j].Timer.Enabled))
                                {
                                    // Only live windows are timed out; playback windows stay until
                                    // removed by other means.
                                    if (player.DynVWList[j].IsLive && !isPTZEnabled)
                                    {
                                        // With TimeoutFlag set the layout's Duration is used;
                                        // otherwise a value of 1 is passed, so the window is
                                        // removed almost at once.
                                        if (layout.TimeoutFlag)
                                        {
                                            player.DynVWList[j].StartTimer(player.Layout.Duration);
                                        }
                                        else
                                        {
                                            player.DynVWList[j].StartTimer(1);
                                        }
                                    }
                                }
                            }
                        }

                        // Event-rule layouts that match all rules get new cameras only
                        // through RefreshCamCollection(EventItem), not here (as ShowDynamicLayout).
                        if (!player.HasEventRule || player.Layout.MatchFlag != CMN.DynamicLytCondType.ALL)
                        {
                            // Stays null if the tab has no ScrollViewer child. Cameras are then
                            // not added, but timers are still stopped.
                            LayoutScrollViewer scrViewer = null;
                            if (m_tabControl == null)
                            {
                                scrViewer = m_srcCurView;
                            }
                            else
                            {
                                // Takes the first ScrollViewer child of tab i's grid and casts it
                                // to LayoutScrollViewer.
                                for (int j = 0; j < ((Grid)((TabItem)m_tabControl.Items[i]).Content).Children.Count; j++)
                                {
                                    UIElement element = ((Grid)((TabItem)m_tabControl.Items[i]).Content).Children[j];
                                    ScrollViewer e = element as ScrollViewer;

                                    if (e != null)
                                    {
                                        scrViewer = (LayoutScrollViewer)element;
                                        break;
                                    }
                                }
                            }

                            // Both the collection and its view must exist before cameras are
                            // checked against the layout.
                            if (player.CamCollection != null && player.CamCollection.View != null)
                            {
                                foreach (VCM.VCM_CameraData cameraData in player.CamCollection.View)
                                {
                                    // Returns -1 when the camera is not yet in the layout;
                                    // otherwise returns the index of its window.
                                    int camIndex = GetCameraIndexInLayout(player, cameraData);

                                    if (camIndex == -1)
                                    {
                                        // Missing cameras are skipped when there is nowhere to add
                                        // them or the player is full. The loop continues so that
                                        // cameras already shown still reach the timer check.
                                        if (scrViewer == null || player.HasReachedMaxVW)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // A fresh server and camera pair built from the
                                            // filtered camera data is handed to the player.
                                            VCM.VCM_SsgCamIdPair ssgCamIdPair = new VCM.VCM_SsgCamIdPair();
                                            ssgCamIdPair.SsgId = cameraData.GroupId;
                                            ssgCamIdPair.CamId = cameraData.CamId;

                                            // Passes the tab index i and false to the player's add
                                            // method; a false result stops further additions.
                                            if (!player.AddVwToDynamicLayout(ssgCamIdPair, scrViewer, i, false))
                                            {
                                                VLM.VLM_LogMngr.GetInstance().Log(
                                                    VLM.VLM_LogLevel.WARNING,
                                                    string.Format((string)Application.Current.FindResource(
                                                        "MsgSomeVideosCannotDisplay"),
                                                    25));
                                                // Stops adding cameras for this layout only; the
                                                // outer loop continues with the next active layout.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A camera that matches again keeps its window: any
                                        // running removal timer is stopped.
                                        if (player.DynVWList[camIndex].Timer != null && player.DynVWList[camIndex].Timer.Enabled)
                                        {
                                            player.DynVWList[camIndex].StopTimer();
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
        /// Returns the position in the player's pair list of the first pair matching cameraData's
        /// group and camera ids, or -1. For example, with pairs [(S1,C1),(S1,C2)], camera S1/C2
        /// gives 1 and S2/C1 gives -1.
        /// </summary>
        private int GetCameraIndexInLayout(DynamicLayoutPlayer dlPlayer, VCM.VCM_CameraData cameraData)
        {
            Collection<VCM.VCM_SsgCamIdPair> ssgCamIdPairs = dlPlayer.SsgCamIdPairList;
            int count = ssgCamIdPairs.Count;
            string camId = cameraData.CamId;
            string ssgId = cameraData.GroupId;

            for (int i = 0; i < count; i++)
            {
                string vwCamId;
                string vwSsgId;
                VCM.VCM_SsgCamIdPair ssgCamIdPair = ssgCamIdPairs[i];
                vwCamId = ssgCamIdPair.CamId;
                vwSsgId = ssgCamIdPairs[i].SsgId;

                // A pair matches only when all four ids are non-empty and both pairs of ids are
                // equal, so an empty id never matches.
                if (!string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(vwCamId) &&
                    !string.IsNullOrEmpty(vwSsgId) && vwSsgId == ssgId && vwCamId == camId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Adds the camera of one event to every active event-rule dynamic layout whose filter
        /// accepts it, and starts that window's removal timer with the layout's duration.
        /// </summary>
        public void RefreshCamCollection(EventItem eventItem)
        {
            for (int i = 0; i < m_activeLytList.Count; i++)
            {
                LYT.LYT_DynamicLayout layout = m_activeLytList[i].Layout as LYT.LYT_DynamicLayout;
                if (layout != null)
                {
                    DynamicLayoutPlayer player = GetDynamicLayoutPlayer(layout.Name, layout.LogicalPath, m_activeLytList[i].OpqDataId);
                    // Only layouts with event rules react to events; others refresh through the
                    // timer-driven path.
                    if (player != null && player.HasEventRule)
                    {
                        player.Layout = m_activeLytList[i].Layout as LYT.LYT_DynamicLayout;
                        // This overload of the filter decides from the event alone whether its
                        // camera belongs in the layout.
                        if (player.FilterCameraCollection(eventItem))
                        {
                            LayoutScrollViewer scrViewer = null;
                            if (m_tabControl == null)
                            {
                                scrViewer = m_srcCurView;
                            }
                            else
                            {
                                for (int j = 0; j < ((Grid)((TabItem)m_tabControl.Items[i]).Content).Children.Count; j++)
                                {
                                    UIElement element = ((Grid)((TabItem)m_tabControl.Items[i]).Content).Children[j];
                                    ScrollViewer e = element as ScrollViewer;

                                    if (e != null)
                                    {
                                        scrViewer = (LayoutScrollViewer)element;
                                        break;
                                    }
                                }
                            }

                            // Nothing is added when the tab has no scroll viewer or the player
                            // already holds its maximum number of windows.
                            if ((scrViewer != null) && !player.HasReachedMaxVW)
                            {
                                VCM.VCM_SsgCamIdPair ssgCamIdPair;
                                ssgCamIdPair = new VCM.VCM_SsgCamIdPair();
                                ssgCamIdPair.SsgId = eventItem.SsgId;
                                ssgCamIdPair.CamId = eventItem.CamId;

                                // The camera is added even if the layout already shows it; no
                                // index check is done here.
                                if (!player.AddVwToDynamicLayout(ssgCamIdPair, scrViewer, i, false))
                                {
                                    VLM.VLM_LogMngr.GetInstance().Log(
                                        VLM.VLM_LogLevel.WARNING,
                                        string.Format((string)Application.Current.FindResource(
                                            "MsgSomeVideosCannotDisplay"),
                                        25));
                                    // A failed add logs a warning and ends the whole call, so
                                    // later layouts do not receive this event.
                                    return;
                                }

                                // The new window is taken to be the last entry of DynVWList, and
                                // its timer uses the layout's Duration.
                                player.DynVWList[(player.DynVWList.Count - 1)].StartTimer(player.Layout.Duration);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a new timer duration to every timed window in m_srcCurView, but only when the
        /// current layout is dynamic.
        /// </summary>
        public void UpdateVWTimer(int duration)
        {
            LYT.LYT_DynamicLayout layout = GetCurrentLayout() as LYT.LYT_DynamicLayout;
            if (layout != null)
            {
                Grid _grid;
                // Works on m_srcCurView's grid directly, whatever tab is selected.
                _grid = (Grid)m_srcCurView.Content;
                for (int j = 0; j < _grid.Children.Count; j++)
                {
                    VideoWindowFrameworkElement vw = _grid.Children[j] as VideoWindowFrameworkElement;
                    // Windows with no timer are skipped; only running or existing timers get the
                    // new duration.
                    if (vw != null && vw.Timer != null)
                    {
                        vw.UpdateTimer(duration);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the first dynamic layout player whose layout has oldLayout's name and logical
        /// path. It returns true if one was found and false otherwise.
        /// </summary>
        public bool UpdateDynamicLayoutPlayer(LYT.LYT_DynamicLayout oldLayout, string layoutName, LYT.LYT_LogicalPath logicalPath)
        {
            bool finished = false;
            for (int i = 0; i < m_DynamicLayoutPlayerList.Count; i++)
            {
                // Name matching uses string.Compare and path matching uses operator ==; only the
                // first match is changed.
                if (string.Compare(m_DynamicLayoutPlayerList[i].Layout.Name, oldLayout.Name) == 0 && m_DynamicLayoutPlayerList[i].Layout.LogicalPath == oldLayout.LogicalPath)
                {
                    m_DynamicLayoutPlayerList[i].Layout.Name = layoutName;
                    m_DynamicLayoutPlayerList[i].Layout.LogicalPath = logicalPath;
                    finished = true;
                    break;

                }
            }

            // false means no player used the old name and path, and nothing was changed.
            return finished;
        }

        #endregion

    }
}
