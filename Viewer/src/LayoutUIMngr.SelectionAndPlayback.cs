/*
 * Handles video window selection, synchronized multi-window playback and the per-tab active layout
 * entries of the layout UI. SelectAllVW and MultiSelectVW read a reference time, rate and play
 * state from the parent LayoutScrollViewer, then sort each window into paused, live or playback
 * groups. They pass two or more windows to StartPlaybackMultiple, which registers a RequestKey
 * through AddPlaybackRequest before sending an asynchronous request.
 * StartPlaybackMultipleCompleted runs its work on the dispatcher thread and ends with
 * RemovePlaybackRequest, which clears the ignore-response flag once no pending request for that
 * layout remains. Layout edits go through m_activeLytList at the slot given by GetCurrentIndex.
 */
namespace Viewer
{
    #region Usings
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.ObjectModel;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Automation.Peers;
    using System.Windows.Shapes;
    using CMN = ViewerComm.CMN;
    #endregion

    /// <summary>
    /// Defines the UI part for layouts
    /// </summary>
    public sealed partial class LayoutUIMngr: DependencyObject, IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Notification from LayoutPanel or LayoutWindow grid type selection event.
        /// </summary>
        /// <param name="gridType"></param>
        public void OnGridTypeSelection(CMN.GridType gridType)
        {
            // The layout is fetched before any pause, so a layout sequence of item type 2 is
            // paused even when no current layout exists and nothing else changes.
            LYT.LYT_Layout layout = GetCurrentLayout();
            // When the current item type is 2, the running sequence is paused first, so the grid
            // change applies to a stopped sequence rather than one that may move to its next
            // element.
            if (GetCurItemType() == 2)
            {
                PauseCurrentLytSeq();
            }
            if(layout != null)
            {
                // The grid size is set before the type, and both are set before the aspect ratio
                // below.
                layout.Grid.SetGridSize(gridType);
                layout.Grid.Type = gridType;

                // Only the three 16x9 grid types give AR16V9. For example, GRID_16X9_MEDIUM gives
                // AR16V9, while GRID_SMALL, GridType_None and GridType_Alignment all fall to
                // FourThree.
                if ((gridType == CMN.GridType.GRID_16X9_SMALL) || (gridType == CMN.GridType.GRID_16X9_MEDIUM) || (gridType == CMN.GridType.GRID_16X9_LARGE))
                {
                    layout.Grid.AspectRatio = CMN.AspectRatioType.AR16V9;
                }
                else
                {
                    layout.Grid.AspectRatio = CMN.AspectRatioType.FourThree;
                }

                // Callout info is cleared before the background is redrawn. DeleteAllCalloutInfo
                // ignores GridType_None and GridType_Alignment, so only a sized grid removes
                // callouts.
                DeleteAllCalloutInfo(gridType);
                DisplayGrid(gridType);

                // SetCurrentLayout stores a clone of the edited layout in the active list entry,
                // so the grid changes above only persist through this call.
                SetCurrentLayout(layout);

                // The tab is flagged modified only after the layout has been stored, so the status
                // and the stored layout agree.
                SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            }
        }

        /// <summary>
        /// Deselects all Video Window that are highlighted as selected
        /// </summary>
        /// <param name="layout">Layout of the currently active window</param>
        public void DeselectAllVW(LayoutScrollViewer layout)
        {
            // The multi-select flag is cleared even when layout is null, so a later selection
            // starts as a single selection.
            m_isSelectMultipleVW = false;

            // The loop walks the selected IDs from last to first and, for each ID, deselects the
            // first window in m_srcCurView whose VideoWindowId matches. IDs with no matching
            // window are skipped.
            if(layout != null)
            {
                // De-Highlight all video windows that are selected
                for (int i = m_srcCurView.SelVwIDs.Count - 1; i >= 0; i--)
                {
                    foreach (VideoWindowFrameworkElement item in m_srcCurView.VideoWindows)
                    {
                        if (item.VideoWindowId == m_srcCurView.SelVwIDs[i])
                        {
                            item.DeselectVideoWindow();
                            break;
                        }
                    }
                }
                
                // With nothing selected, the camera control, still frame capture and recording
                // buttons on the current main window are all disabled.
                ViewerUIUtilities.GetCurMainWindow().controlButtonGetCameraControl.IsEnabled = false;
                ViewerUIUtilities.GetCurMainWindow().controlButtonCaptureStillFrame.IsEnabled = false;
                ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecording.IsEnabled = false;

                // The selection state is reset on the parent of the given viewer, not on the
                // viewer itself. When that parent is not a LayoutScrollViewer, the reset is
                // skipped.
                LayoutScrollViewer pF = layout.Parent as LayoutScrollViewer;
                if (pF != null)
                {
                    pF.ResetSelectedVW();
                }
            }
        }

        /// <summary>
        /// Desects the Video Window specified
        /// </summary>
        /// <param name="layout">Layout of the currently active window</param>
        /// <param name="videoWindows">Collection of video windows to deselect</param>
        public void DeselectVideoWindows(LayoutScrollViewer layout, Collection<VideoWindowFrameworkElement> videoWindows)
        {
            if (layout != null)
            {
                // Only windows that belong to the given layout's VideoWindows are deselected.
                // Windows from other layouts in the collection are left alone.
                foreach (VideoWindowFrameworkElement vw in videoWindows)
                {
                    if (layout.VideoWindows.Contains(vw))
                    {
                        vw.DeselectVideoWindow();
                    }
                }
            }

            // After deselection the remaining selection count decides the mode: fewer than two
            // selected windows clears the multi-select flag. This check runs even when layout is
            // null.
            if (this.GetSelectedVideoWindows().Count < 2)
            {
                m_isSelectMultipleVW = false;
            }
        }

        /// <summary>
        /// Selects all Video Window in a layout
        /// </summary>
        /// <param name="grid">Grid of the currently active layout</param>
        public void SelectAllVW(Grid grid)
        {
            // Nothing happens unless the grid's parent is a LayoutScrollViewer, because that
            // parent supplies the reference window info that drives the playback sync below.
            if (grid != null)
            {
                LayoutScrollViewer pF = grid.Parent as LayoutScrollViewer;
                
                if (pF != null)
                {
                    // Windows whose time or state differs from a paused reference collect here and
                    // are started together after the loop. Windows that play along with a playing
                    // reference collect in selectedVWList.
                    Collection<VideoWindowFrameworkElement> multiPlaybackVideoWindowList = new Collection<VideoWindowFrameworkElement>();

                    bool isAlreadySelected = false;
                    DateTime referenceTimeUTC = default(DateTime);
                    bool isReferenceVWPlaying = false;
                    bool canCheckSelectedVW = false;
                    VVM.PlaybackRate playbackRate = VVM.PlaybackRate.Normal;

                    Collection<VideoWindowFrameworkElement> selectedVWList = new Collection<VideoWindowFrameworkElement>();

                    // One-shot gate: true until the first window matching a paused reference is
                    // found. That window is queued once as the frame to show when paused.
                    bool selectReferenceVWOnly = false;

                    // Children are walked from last to first, so the topmost window in z-order is
                    // the one that becomes the reference when none exists yet.
                    for(int i = grid.Children.Count - 1; i >= 0; i--)
                    {
                        UIElement child = grid.Children[i];
                        if (child is VideoWindowFrameworkElement)
                        {
                            m_isSelectMultipleVW = true;
                            VideoWindowFrameworkElement vw = (VideoWindowFrameworkElement)child;

                            // When there is no reference yet, the first window reached is selected
                            // and becomes the reference, and GetSelectedVWInfo then fills the
                            // time, rate, play state and already-selected flag from it.
                            if(pF.HasSelectedVW() == false || m_referenceVWSelected == false)
                            {
                                vw.SelectVideoWindow();
                                pF.GetSelectedVWInfo(ref isAlreadySelected, ref referenceTimeUTC, ref isReferenceVWPlaying, ref playbackRate);
                                canCheckSelectedVW = true;
                                selectReferenceVWOnly = true;
                                m_referenceVWSelected = true;
                            }

                            // When a reference already existed, its info is read once, at the
                            // first video window reached, and every later window reuses the same
                            // values.
                            if (canCheckSelectedVW == false)
                            {
                                pF.GetSelectedVWInfo(ref isAlreadySelected, ref referenceTimeUTC, ref isReferenceVWPlaying, ref playbackRate);
                                canCheckSelectedVW = true;
                                selectReferenceVWOnly = true;
                            }

                            // For a new selection, windows are synced to the reference. When the
                            // reference was already selected, unselected windows are instead
                            // returned to live view below.
                            if (isAlreadySelected == false)
                            {
                                // New selection
                                if (GetVWCount() > 1)
                                {
                                    // With one window or fewer in the layout, no sync is attempted
                                    // and the windows are only selected.
                                    if (isReferenceVWPlaying == false)
                                    {
                                        // If reference vw is paused, sync the selected vws' date/time
                                        vw.PauseNow = false;
                                        // The reference window itself matches this test: it is
                                        // selected, paused, not live and at the reference time. It
                                        // is queued once so the group has a frame to show, and the
                                        // gate is closed so later matches skip this branch.
                                        if (selectReferenceVWOnly == true && vw.IsSelected == true && vw.IsPlaying == false && vw.IsLive == false && vw.CurrentDateTime == referenceTimeUTC)
                                        {
                                            // No change, pause below but show one frame
                                            selectReferenceVWOnly = false;
                                            multiPlaybackVideoWindowList.Add(vw);
                                            vw.PauseNow = true;
                                        }

                                        // A live or playing window, or one at a different time,
                                        // must be restarted at the reference time, so it is queued
                                        // and marked to pause. For example, a live window joining
                                        // a reference paused at 10:00 is queued, while an idle
                                        // window already at 10:00 only gets its start point set.
                                        if (vw.IsLive == true || vw.IsPlaying == true || vw.CurrentDateTime != referenceTimeUTC)
                                        {
                                            multiPlaybackVideoWindowList.Add(vw);
                                            vw.PauseNow = true;
                                        }
                                        else if (vw.IsStartPlaybackSet == false)
                                        {
                                            vw.SetToStartPlayback(referenceTimeUTC, playbackRate);
                                        }

                                        // Every window in the paused branch ends marked not
                                        // playing at the reference time, whether or not it was
                                        // queued.
                                        vw.IsPlaying = false;
                                        vw.CurrentDateTime = referenceTimeUTC;
                                    }
                                    else
                                    {
                                        // Play all selected
                                        vw.StopLiveVideo();
                                        // With a playing reference, each window leaves live view
                                        // and is added to the playback group only when
                                        // SetToStartPlayback reports success.
                                        if (vw.SetToStartPlayback(referenceTimeUTC, playbackRate))
                                        {
                                            selectedVWList.Add(vw);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Continue the selection
                                if (vw.IsSelected == false && vw.IsLive == false)
                                {
                                    // Keeping an existing selection: an unselected window that is
                                    // not live stops its playback and returns to live video.
                                    vw.StopPlaybackVideo();
                                    vw.StartLiveVideo();
                                }
                            }

                            // Windows already selected, including the reference picked above, are
                            // not selected a second time.
                            if (vw.IsSelected == false)
                            {
                                vw.SelectVideoWindow();
                            }
                        }
                    }

                    // To set new top level element
                    this.SetVideoWindowsZOrder();

                    // Sync to one of the selected VW if none is paused yet
                    if (multiPlaybackVideoWindowList.Count > 1)
                    {
                        // The queued windows are restarted only when at least two are queued,
                        // since a single window cannot form a synced group. Each one stops live
                        // video, and only those whose start point was set join the playback group.
                        foreach (VideoWindowFrameworkElement item in multiPlaybackVideoWindowList)
                        {
                            item.StopLiveVideo();
                            if (item.SetToStartPlayback(referenceTimeUTC, playbackRate))
                            {
                                selectedVWList.Add(item);
                            }
                        }
                    }

                    // Start MultiPlayback
                    if (selectedVWList.Count > 1)
                    {
                        // Synced playback needs two or more windows, the same minimum that
                        // StartPlaybackMultiple itself checks. The reference time is converted to
                        // UTC before it is passed on.
                        StartPlaybackMultiple(selectedVWList, referenceTimeUTC.ToUniversalTime(), playbackRate, isReferenceVWPlaying);
                        // For a paused reference, the windows are marked paused at the reference
                        // time right after the request, and the timeline shows the Play button.
                        if (isReferenceVWPlaying == false)
                        {
                            foreach (VideoWindowFrameworkElement item in selectedVWList)
                            {
                                item.IsPlaying = false;
                                item.CurrentDateTime = referenceTimeUTC;
                            }
                            ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPlayButton();
                        }
                    }
                    else if (isReferenceVWPlaying == false)
                    {
                        // With no group to start and a paused reference, the timeline still shows
                        // the Play button so it matches the paused state.
                        ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPlayButton();
                    }

                    // If audio item, update slider thumb date & time
                    if (Audio.HasInstance())
                    {
                        // The audio UI is refreshed only when an Audio instance already exists, so
                        // that its slider date and time follow the new selection.
                        Audio.GetInstance().UpdateAudioUI();
                    }
                }
            }
        }

        /// <summary>
        /// Selects a group of Video Window that is inside the area of a user-generated rectangle outline
        /// </summary>
        /// <param name="grid">Grid of the currently active layout</param>
        /// <param name="outline">Video Window container</param>
        public void MultiSelectVW(Grid grid, Rectangle outline)
        {
            // Both the grid and the outline are required, because the outline's margin and size
            // define the selection area.
            if (grid != null && outline != null)
            {
                LayoutScrollViewer pF = grid.Parent as LayoutScrollViewer;

                if (pF != null)
                {
                    bool isAlreadySelected = false;
                    DateTime referenceTimeUTC = default(DateTime);
                    bool isReferenceVWPlaying = false;
                    bool canCheckSelectedVW = false;
                    VVM.PlaybackRate playbackRate = VVM.PlaybackRate.Normal;

                    Collection<VideoWindowFrameworkElement> multiPlaybackVideoWindowList = new Collection<VideoWindowFrameworkElement>();

                    Collection<VideoWindowFrameworkElement> selectedVWList = new Collection<VideoWindowFrameworkElement>();

                    // When a reference already exists, its info is read here, before any window
                    // inside the outline is selected.
                    if (pF.HasSelectedVW() == true && m_referenceVWSelected == true)
                    {
                        // This fills the same four values that the first contained window would
                        // otherwise provide. canCheckSelectedVW then acts as the one-shot gate for
                        // the no-change frame below.
                        pF.GetSelectedVWInfo(ref isAlreadySelected, ref referenceTimeUTC, ref isReferenceVWPlaying, ref playbackRate);
                        canCheckSelectedVW = true;
                    }

                    int i;
                    // Children are walked from last to first, so the topmost contained window
                    // becomes the reference when none exists.
                    for (i = grid.Children.Count - 1; i >= 0; i--)
                    {
                        UIElement child = grid.Children[i];
                        if (child is VideoWindowFrameworkElement)
                        {
                            // A window is picked only when it lies fully inside the outline, using
                            // Margin as the position and ActualWidth and ActualHeight as the size.
                            // For example, an outline at left 100, top 50 with size 300x200
                            // accepts windows spanning left 100 to 400 and top 50 to 250. A window
                            // starting at left 90 is skipped.
                            VideoWindowFrameworkElement vw = child as VideoWindowFrameworkElement;

                            // Check if Video Window's position in relation to the rectangle outline can be selected

                            //If VideoWindow's top in the row is more than or equal the outline's top
                            if (vw.Margin.Top >= outline.Margin.Top)
                            {
                                //If VideoWindow's top + height is less than or equal the outline's top + height
                                if ((vw.Margin.Top + vw.ActualHeight) <= (outline.Margin.Top + outline.ActualHeight))
                                {
                                    //If VideoWindow's left in the column is more than or equal the outline's left
                                    if (vw.Margin.Left >= outline.Margin.Left)
                                    {
                                        //If VideoWindow's left + width is less than or equal the outline's left + width
                                        if ((vw.Margin.Left + vw.ActualWidth) <= (outline.Margin.Left + outline.ActualWidth))
                                        {
                                            m_isSelectMultipleVW = true;

                                            // This is the same reference rule as SelectAllVW: the
                                            // first contained window becomes the reference when
                                            // none exists or no reference flag is set.
                                            if (pF.HasSelectedVW() == false || m_referenceVWSelected == false)
                                            {
                                                vw.SelectVideoWindow();
                                                pF.GetSelectedVWInfo(ref isAlreadySelected, ref referenceTimeUTC, ref isReferenceVWPlaying, ref playbackRate);
                                                canCheckSelectedVW = true;
                                                m_referenceVWSelected = true;
                                            }

                                            if (isAlreadySelected == false)
                                            {
                                                // New selection
                                                if (GetVWCount() > 1)
                                                {
                                                    if (isReferenceVWPlaying == false)
                                                    {
                                                        // If reference vw is paused, sync the selected vws' date/time
                                                        vw.PauseNow = false;
                                                        // The reference window passes this test once and is
                                                        // queued as the frame to show. Clearing
                                                        // canCheckSelectedVW stops later windows at the same
                                                        // time from taking this branch.
                                                        if (canCheckSelectedVW == true && vw.IsSelected == true && vw.IsPlaying == false && vw.IsLive == false && vw.CurrentDateTime == referenceTimeUTC)
                                                        {
                                                            // No change, pause below but show one frame
                                                            canCheckSelectedVW = false;
                                                            multiPlaybackVideoWindowList.Add(vw);
                                                            vw.PauseNow = true;
                                                        }

                                                        if (vw.IsLive == true || vw.IsPlaying == true || vw.CurrentDateTime != referenceTimeUTC)
                                                        {
                                                            multiPlaybackVideoWindowList.Add(vw);
                                                            vw.PauseNow = true;
                                                        }
                                                        else if (vw.IsStartPlaybackSet == false)
                                                        {
                                                            vw.SetToStartPlayback(referenceTimeUTC, playbackRate);
                                                        }

                                                        vw.IsPlaying = false;
                                                        vw.CurrentDateTime = referenceTimeUTC;
                                                    }
                                                    else
                                                    {
                                                        // Play all selected
                                                        vw.StopLiveVideo();
                                                        if (vw.SetToStartPlayback(referenceTimeUTC, playbackRate))
                                                        {
                                                            selectedVWList.Add(vw);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Continue the selection
                                                if (vw.IsSelected == false && vw.IsLive == false)
                                                {
                                                    vw.StopPlaybackVideo();
                                                    vw.StartLiveVideo();
                                                }
                                            }

                                            // Every contained window is selected at the end of its
                                            // pass, whatever branch it took.
                                            vw.SelectVideoWindow();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // To set new top level element
                    this.SetVideoWindowsZOrder();

                    // If only 1 video window, show camera controls if necessary
                    if (GetSelVWCount() == 1)
                    {
                        // A single selected window gets camera controls only when it is live. The
                        // first selected live child found is the one updated.
                        for(int j=0; j<grid.Children.Count; j++)
                        {
                            var selectedVw = grid.Children[j] as VideoWindowFrameworkElement;
                            if(selectedVw != null && selectedVw.IsSelected == true && selectedVw.IsLive == true)
                            {
                                selectedVw.ShowHideCameraControl();
                                break;
                            }
                        }
                    }

                    // Sync to one of the selected VW if none is paused yet
                    if (multiPlaybackVideoWindowList.Count > 1)
                    {
                        // As in SelectAllVW, two or more queued windows are restarted at the
                        // reference time, and only those whose start point is set join the group.
                        foreach (VideoWindowFrameworkElement item in multiPlaybackVideoWindowList)
                        {
                            item.StopLiveVideo();
                            if (item.SetToStartPlayback(referenceTimeUTC, playbackRate))
                            {
                                selectedVWList.Add(item);
                            }
                        }
                    }

                    // Start MultiPlayback
                    if (selectedVWList.Count > 1)
                    {
                        // A group of two or more starts synced playback. With a paused reference,
                        // the windows are then shown paused at the reference time.
                        StartPlaybackMultiple(selectedVWList, referenceTimeUTC.ToUniversalTime(), playbackRate, isReferenceVWPlaying);
                        if (isReferenceVWPlaying == false)
                        {
                            foreach (VideoWindowFrameworkElement item in selectedVWList)
                            {
                                item.IsPlaying = false;
                                item.CurrentDateTime = referenceTimeUTC;
                            }
                            ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPlayButton();
                        }
                    }
                    else if (isReferenceVWPlaying == false)
                    {
                        ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPlayButton();
                    }

                    // If audio item, update slider thumb date & time
                    if (Audio.HasInstance())
                    {
                        Audio.GetInstance().UpdateAudioUI();
                    }
                }
            }
        }

        /// <summary>
        /// Add playback request info to dictionary
        /// </summary>
        /// <param name="requestKey"></param>
        public void AddPlaybackRequest(RequestKey requestKey, Collection<VideoWindowFrameworkElement> vwForPlayback)
        {
            // The pending request map is created on first use.
            if (m_pendingPlaybackRequests == null)
            {
                m_pendingPlaybackRequests = new Dictionary<RequestKey, Collection<VideoWindowFrameworkElement>>();
            }
            // Dictionary.Add throws when the same RequestKey is added twice, so each request must
            // be registered only once.
            m_pendingPlaybackRequests.Add(requestKey, vwForPlayback);

            // Find main window that contains layout/tab of given request
            int gridID = -1;
            int tabIdx = -1;
            // The first window's parent grid identifies the main window that owns this request. An
            // empty collection would fail here, so callers pass at least one window. m_mainWindow
            // is kept for RemovePlaybackRequest.
            var vwParent = vwForPlayback[0].Parent as Grid;
            if (vwParent != null)
            {
                ViewerUIUtilities.GetGridMWIdxTabIdx(vwParent, ref gridID, ref tabIdx);
                m_mainWindow = ViewerUIUtilities.GetMainWindow(gridID);
            }

            // The timeline ignores responses only when the request targets the layout in the
            // current tab.
            CMN.ActiveLayout layoutData = m_activeLytList[GetCurrentIndex()];
            if (requestKey.Layout == layoutData)
            {
                // When the first window's parent is not a Grid, m_mainWindow keeps its earlier
                // value and is used here as it stands.
                m_mainWindow.TimelineUI.SetIgnoreResponse(true);
            }

            if (requestKey.Request != RequestKey.RequestType.PausePlaybackVideo &&
                requestKey.Request != RequestKey.RequestType.PausePlaybackAudio)
            {
                // Mark all vw as expecting a new play stream
                foreach (VideoWindowFrameworkElement vw in requestKey.VideoWindows)
                {
                    // For any request except a pause, each window expects a new play stream, its
                    // stream ID is raised by one (for example 4 becomes 5), and its playback
                    // thread is stopped before the new stream arrives.
                    vw.CameraCallback.ExpectingPlayStart = true;
                    vw.CameraCallback.InternalStreamId = vw.CameraCallback.InternalStreamId + 1;
                    vw.CameraCallback.StopPlaybackThread();
                }
            }

            if (requestKey.Request == RequestKey.RequestType.PausePlaybackVideo)
            {
                foreach (VideoWindowFrameworkElement vw in requestKey.VideoWindows)
                {
                    // A video pause only raises the stream ID and keeps the playback thread
                    // running. An audio pause changes neither.
                    vw.CameraCallback.InternalStreamId = vw.CameraCallback.InternalStreamId + 1;
                }
            }

            // Update pending timeline info ignore response flag
            CMN.LayoutTimelineInfo reqLayoutTimelineInfo = requestKey.Layout.TimelineInfo;
            // The layout's timeline info is read, changed and assigned back, so the flag is stored
            // on the layout through its TimelineInfo setter.
            reqLayoutTimelineInfo.IgnoreResponse = true;
            requestKey.Layout.TimelineInfo = reqLayoutTimelineInfo;
        }

        /// <summary>
        /// Remove playback request info to dictionary
        /// </summary>
        /// <param name="requestKey"></param>
        public void RemovePlaybackRequest(RequestKey requestKey)
        {
            // Unknown or null keys are ignored, so a request that has already been removed can be
            // removed again without effect.
            if (requestKey != null && m_pendingPlaybackRequests != null &&
                m_pendingPlaybackRequests.ContainsKey(requestKey))
            {
                m_pendingPlaybackRequests.Remove(requestKey);

                CMN.ActiveLayout reqLayout = requestKey.Layout;
                Dictionary<RequestKey, Collection<VideoWindowFrameworkElement>>.KeyCollection keys = m_pendingPlaybackRequests.Keys;
                bool layoutFound = false;
                // The flag is kept while any other pending request targets the same layout. For
                // example, with requests A and B on one layout, removing A keeps it and removing B
                // clears it.
                foreach (RequestKey key in keys)
                {
                    if (key.Layout == reqLayout)
                    {
                        layoutFound = true;
                        break;
                    }
                }
                if (layoutFound == false)
                {
                    // No other request for that layout, remove flag
                    CMN.LayoutTimelineInfo reqLayoutTimelineInfo = requestKey.Layout.TimelineInfo;
                    // The last pending request for the layout is gone, so its timeline info and
                    // the remembered main window's timeline accept responses again.
                    reqLayoutTimelineInfo.IgnoreResponse = false;
                    requestKey.Layout.TimelineInfo = reqLayoutTimelineInfo;
                    // m_mainWindow is the window last set by AddPlaybackRequest, which may differ
                    // from the window of this request's layout.
                    if (m_mainWindow != null)
                    {
                        m_mainWindow.TimelineUI.SetIgnoreResponse(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a synched playback of videos of multiple Video Windows
        /// </summary>
        /// <param name="vwForPlayback">A collection of Video Windows to be played</param>
        /// <param name="startTimeUTC">The synched playback start time</param>
        /// <param name="playbackRate">The synched playback rate</param>
        /// <param name="isPlaying">Indicates if synched playback is playing or not</param>
        public void StartPlaybackMultiple(Collection<VideoWindowFrameworkElement> vwForPlayback, DateTime startTimeUTC, VVM.PlaybackRate playbackRate, bool isPlaying)
        {
            // Fewer than two windows sends no request, so single-window playback is handled
            // elsewhere.
            if (vwForPlayback != null && vwForPlayback.Count > 1)
            {
                Collection<VVM.PlaybackParam> playbackParams = new Collection<VVM.PlaybackParam>();
                foreach (VideoWindowFrameworkElement item in vwForPlayback)
                {
                    // Each window contributes one parameter set built from its IDs and camera
                    // callback, in the same order as the collection.
                    VVM.PlaybackParam playbackParam = new VVM.PlaybackParam(item.SsgId, item.CamId, item.ClientId, item.CameraCallback);
                    playbackParams.Add(playbackParam);
                    // Each window's play state is set up front from isPlaying, and
                    // StartPlaybackMultipleCompleted sets it again from the request key.
                    item.IsPlaying = isPlaying;

                    // Make sure not checking for connection recovery
                    item.SetDataConnectionRecovery(false);
                }

                Collection<VVM.PlayStreamResult> playStreamResults = new Collection<VVM.PlayStreamResult>();

                // The key ties the request to the current tab's layout and window collection. It
                // is registered before sending so the pending state exists before any completion
                // can arrive.
                RequestKey requestKey = new RequestKey(m_activeLytList[GetCurrentIndex()], RequestKey.RequestType.StartPlaybackVideo, vwForPlayback);
                requestKey.IsPlaying = isPlaying;
                AddPlaybackRequest(requestKey, vwForPlayback);

                VVM.StartPlaybackRequestMultiple startPlaybackRequestMultiple = new VVM.StartPlaybackRequestMultiple(
                    requestKey, m_activeLytList[GetCurrentIndex()], playbackParams, startTimeUTC.ToUniversalTime(), (double)playbackRate, new VVM.PlaybackResultMultiDelegate(StartPlaybackMultipleCompleted), ref playStreamResults);

                // The request is sent asynchronously. StartPlaybackMultipleCompleted later
                // receives the results with this RequestKey as requestId.
                VVM.VVM_VideoMngr.GetInstance().SendAsyncPlaybackRequest(startPlaybackRequestMultiple);
            }
        }
        /// <summary>
        /// Callback to when starting multi-playback is completed
        /// </summary>
        /// <param name="results">Playback response from VVM</param>
        /// <param name="requestId">Playback sender identifier</param>
        private void StartPlaybackMultipleCompleted(Collection<VVM.PlayStreamResult> results, object requestId)
        {
            // The result handling is wrapped in a delegate so it can run on the dispatcher thread,
            // where the window elements can be touched.
            MultiPlaybackDelegate multiPlaybackDelegate = delegate(Collection<VVM.PlayStreamResult> resultsB)
            {
                Collection<VideoWindowFrameworkElement> updateVideoWindows = new Collection<VideoWindowFrameworkElement>();
                Collection<VideoWindowFrameworkElement> removeVideoWindows = new Collection<VideoWindowFrameworkElement>();

                // requestId is the RequestKey built in StartPlaybackMultiple, and it carries the
                // windows and the intended play state.
                RequestKey requestKey = requestId as RequestKey;

                // Get the vw that satisfy the result
                foreach (VVM.PlayStreamResult result in resultsB)
                {
                    // Windows are matched to results by ClientId with an ordinal string compare. A
                    // window with several matching results is added more than once, which does not
                    // change the Contains test below.
                    foreach (VideoWindowFrameworkElement vw in requestKey.VideoWindows)
                    {
                        if (string.Equals(vw.ClientId, result.ClientId))
                        {
                            updateVideoWindows.Add(vw);
                        }
                    }
                }

                // Go through all vw and update their play/pause status
                for (int i = 0; i < requestKey.VideoWindows.Count; i++)
                {
                    // Every window in the request is visited, not only those with results, so each
                    // non-disposed window ends with the request's play state.
                    VideoWindowFrameworkElement vw = requestKey.VideoWindows[i];

                    // If the vw was disposed, set to true so as to stop playback after looping
                    if (vw.Disposed)
                    {
                        // Disposed windows are collected and stopped after this loop, rather than
                        // being updated.
                        removeVideoWindows.Add(vw);
                    }
                    else
                    {
                        if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(vw.SsgId, vw.CamId, VCM.VCM_PermissionType.VCM_MULTI_CONTROL))
                        {
                            // Only windows with multi-control permission on their camera update
                            // their started state. The argument is true for a window that got no
                            // matching result and false for one that did.
                            vw.SetToStartedPlayback(!updateVideoWindows.Contains(vw));
                        }
                        vw.IsPlaying = requestKey.IsPlaying;
                    }
                }

                // stop any disposed vw 
                for (int i = 0; i < removeVideoWindows.Count; i++)
                {
                    VideoWindowFrameworkElement vw = removeVideoWindows[i];
                    // Stop playback
                    if (VVM.VVM_VideoMngr.HasInstance())
                    {
                        // Stopping a disposed window's playback is skipped when no video manager
                        // instance exists.
                        VVM.VVM_VideoMngr.GetInstance().StopPlaybackVideo(vw.SsgId, vw.CamId, vw.ClientId, vw.CameraCallback);
                    }
                }

                // Removing the request last lets the ignore-response flag clear only after all
                // window states are updated.
                RemovePlaybackRequest(requestKey);
            };

            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the calling
            // thread waits until the updates are done.
            this.Dispatcher.Invoke(multiPlaybackDelegate, results);
        }

        /// <summary>
        /// Captures a snapshot of the selected Video Window then delete its and any other Video Window selected in the layout
        /// </summary>
        /// <returns>Returns true of there is Video Window selected in the layout, false otherwise</returns>
        public bool DeleteSelVWInCurrentLayout()
        {
            // Any exception inside the try block is caught and dropped, and the method returns
            // this flag as it stood at that moment.
            bool bItemsRemoved = false;

            try
            {
                Collection<EVT.GroupCameraIds> cameCheckStream = new Collection<EVT.GroupCameraIds>();

                // Check the selected vw frameworkelement
                for (int i = 0; i < m_srcCurView.VideoWindows.Count; i++)
                {
                    // The count is read again on each pass, because removing a window shortens
                    // VideoWindows.
                    VideoWindowFrameworkElement vw = m_srcCurView.VideoWindows[i];

                    if (vw != null && vw.IsSelected == true)
                    {
                        string ssgId = vw.SsgId;
                        string camGuid = vw.CamId;

                        // Clear VideoWindow
                        CleanUpVideoWindow(m_srcCurView, vw, true);
                        // The removed window's slot is taken by the next one, so the index steps
                        // back to visit it. For example, with windows A, B and C and B selected at
                        // index 1, the index returns to 0, then 1, and C is checked next.
                        i -= 1; // Decrement the loop counter since there is a vw removed
                        bItemsRemoved = true;

                        // Check if the camera is still visible in another CC
                        if (IsCameraStillOnLayout(m_srcCurView, ssgId, camGuid) == false)
                        {
                            // A camera is released only when no other window in the view still
                            // shows it: it leaves the frame rate check list and its connection is
                            // dropped.
                            EVT.GroupCameraIds gci = new EVT.GroupCameraIds(ssgId, camGuid);

                            // Each camera is listed once for the delete event, even when several
                            // removed windows showed it.
                            if (!cameCheckStream.Contains(gci))
                            {
                                cameCheckStream.Add(gci);
                            }

                            // Remove SSGID+CamGUID from frame per sec check list
                            m_camOnLayoutList.Remove(ssgId + camGuid);

                            //Disconnect from camera since it is not viewable in any layout
                            VVM.VVM_VideoMngr.GetInstance().DisconnectCameraObject(ssgId, camGuid);
                        }
                    }
                }

                // The count display is refreshed first, then the camera delete events are sent,
                // and only after that is the displayed events item refreshed.
                RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
                // Let others know that cameras are removed from the layout
                DeleteCameraEvents(cameCheckStream);
                RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);

                // The selection is reset after all selected windows are gone.
                m_srcCurView.ResetSelectedVW();

                // The grid size is adjusted to the windows that remain.
                AutoAdjustLayoutGridSize();
            }
            catch
            {
            }

            // The result is true when at least one selected window was removed.
            return bItemsRemoved;
        }

        /// <summary>
        /// Gets the currently selected layout's index
        /// </summary>
        /// <returns>The index of the currently selected layout</returns>
        public int GetCurrentIndex()
        {
            // The index falls back to 0 when there is no tab control or no current tab item.
            int index = 0;

            if(m_tabControl != null)
            {
                if (m_tabCurTabItem != null)
                {
                    // IndexOf returns -1 when the current tab item is not in the tab control. That
                    // value is mapped to 0 below, so the result is always a valid index whenever
                    // the list has entries.
                    index = m_tabControl.Items.IndexOf(m_tabCurTabItem);
                }                
            }

            if (index == -1)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Sets current layout at active list
        /// </summary>
        /// <param name="layout"></param>
        public void SetCurrentLayout(LYT.LYT_Layout layout)
        {
            // The current entry is read, given a clone of the layout, and written back.
            CMN.ActiveLayout lytSt = GetCurLayoutData();
            LYT.LYT_StaticLayout staticLayout = layout as LYT.LYT_StaticLayout;
            LYT.LYT_DynamicLayout dynamicLayout = layout as LYT.LYT_DynamicLayout;
            if(staticLayout != null)
            {
                // Only static and dynamic layouts are cloned. Any other layout type leaves the
                // stored Layout unchanged, and the entry is still written back.
                lytSt.Layout = (LYT.LYT_Layout)staticLayout.Clone();
            }
            else if (dynamicLayout != null)
            {
                lytSt.Layout = (LYT.LYT_Layout)dynamicLayout.Clone();
            }

            // The entry is written back, so the stored entry holds the new layout.
            SetCurLayoutData(lytSt);
        }

        /// <summary>
        /// Inserts an active layout at anywhere at the active layout list
        /// </summary>
        /// <param name="index">Index position where layout is to be inserted</param>
        /// <param name="name">The layout name</param>
        /// <param name="logicalPath">The layout logical path</param>
        /// <param name="savedName">The layout name saved on file</param>
        /// <param name="type">The type of layout to be inserted: Static, Sequence, Paused_Layout</param>
        /// <param name="layout">Layout instance</param>
        public void InsertActiveLayout(int index, string name, LYT.LYT_LogicalPath logicalPath, string savedName, int type, LYT.LYT_Layout layout)
        {
            // A new entry always starts unmodified.
            CMN.ActiveLayout active_Layout_Info = new CMN.ActiveLayout();
            active_Layout_Info.Name = name;
            active_Layout_Info.LogicalPath = logicalPath;
            active_Layout_Info.Type = type;
            active_Layout_Info.SavedName = savedName;
            active_Layout_Info.IsModified = false;

            LYT.LYT_StaticLayout staticLayout = layout as LYT.LYT_StaticLayout;
            LYT.LYT_DynamicLayout dynamicLayout = layout as LYT.LYT_DynamicLayout;
            if (staticLayout != null)
            {
                active_Layout_Info.Layout = (LYT.LYT_Layout)staticLayout.Clone();
            }
            else if (dynamicLayout != null)
            {
                active_Layout_Info.Layout = (LYT.LYT_Layout)dynamicLayout.Clone();
            }

            //Remove 1st before inserting in the correct position
            if (m_activeLytList.Count != 0)
            {
                // An existing entry at the index is replaced: with three entries and index 1,
                // entry 1 is removed and the new one is inserted at 1. An index equal to Count
                // removes nothing and appends. List.Insert throws for an index greater than Count.
                if (index >= 0 && index < m_activeLytList.Count)
                {
                    m_activeLytList.RemoveAt(index);
                }
            }

            string opaqueData = string.Empty;
            int opqDataID = -1;
            (App.Current as App).DirMngr.GetSSGOpaqueDataID(active_Layout_Info.Name, active_Layout_Info.LogicalPath, out opaqueData, out opqDataID);
            active_Layout_Info.OpqDataId = opqDataID;

            // A dynamic layout with no stored ID gets a negative ID from the count of dynamic
            // layout players. For example, with two players it gets -3.
            if (active_Layout_Info.OpqDataId == -1 && dynamicLayout != null)
            {
                active_Layout_Info.OpqDataId = -(m_DynamicLayoutPlayerList.Count + 1);
            }

            m_activeLytList.Insert(index, active_Layout_Info);

            // History is skipped only when the layout is not new or has a logical path, and at the
            // same time a history entry was clicked or the path is empty. For example, a new
            // layout with an empty path is always added.
            bool isUpdatingLayout = false;
            bool addToHistory = true;
            UI.LytHistory tabLytHistory = m_lytHistory[GetCurrentIndex()];
            // History is read from the current tab through GetCurrentIndex, not from the index
            // argument.
            if (!tabLytHistory.IsNewLayout || !logicalPath.Empty)
            {
                UI.LytHistory tabLytHistory2 = m_lytHistory[GetCurrentIndex()];
                if (tabLytHistory2.IsHistoryClicked || logicalPath.Empty)
                {
                    addToHistory = false;
                }
            }

            if (addToHistory)
            {
                //following Audacity history behavior, any new layout added after an update will remove forward history.
                ViewerUIUtilities.GetCurMainWindow().controlButtonForwardTo.IsEnabled = false;
                // Adding to history disables the forward button, so any forward history is
                // dropped.
                AddToHistory(active_Layout_Info.Name, opqDataID, opaqueData);
                isUpdatingLayout = true;
            }

            if (!isUpdatingLayout)
            {
                // When nothing was added and the history is not empty, a new layout moves the
                // history position forward by one.
                UI.LytHistory tabLytHistory2 = m_lytHistory[GetCurrentIndex()];
                if (tabLytHistory2.History.Count != 0)
                {
                    UI.LytHistory tabLytHistory3 = m_lytHistory[GetCurrentIndex()];
                    if (tabLytHistory3.IsNewLayout)
                    {
                        this.SetCurIndex(m_lytHistory[GetCurrentIndex()].CurIndex + 1);
                    }
                }
            }

            // The history buttons are refreshed in every path.
            UpdateLayoutsHistoryButtons();
        }

        /// <summary>
        /// Checks of the current layout is modified
        /// </summary>
        /// <returns>Returns true if the layout is modified, false otherwise</returns>
        public bool IsCurrentLytModified()
        {
            // The entry of the current tab is read, using index 0 when no current tab is found.
            return m_activeLytList[GetCurrentIndex()].IsModified;
        }

        /// <summary>
        /// Sets Status of specific layout to modified or deleted or stale.
        /// 
        /// </summary>
        /// <param name="status">True/ModifiedaStatus</param>
        /// <param name="updateType">Modified/Deleted/Stale</param>
        public void SetCurrentLytStatus(bool status, CMN.LayoutStatus updateType)
        {
            // Only the field chosen by updateType is changed, and any other status value leaves
            // the entry as it was before it is written back.
            CMN.ActiveLayout lytData = GetCurLayoutData();
            switch (updateType)
            {
                case CMN.LayoutStatus.MODIFIED:
                    lytData.IsModified = status;
                    break;
                case CMN.LayoutStatus.STALE:
                    lytData.IsStale = status;
                    break;
                case CMN.LayoutStatus.DELETED:
                    lytData.IsDeleted = status;
                    break;
            }
            SetCurLayoutData(lytData);
        }

        /// <summary>
        /// Returns count of active layout
        /// </summary>
        /// <returns>Returns int count of active layout</returns>
        public int GetActiveLytListCount()
        {
            // This is the number of active layout entries, one for each tab slot used by
            // GetCurrentIndex.
            return m_activeLytList.Count;
        }

        /// <summary>
        /// GridPanel corresponding LytGridSize will be set as background
        /// </summary>
        /// <param name="grid">Grid type corresponding to the GridPanel grid setting</param>
        public void DisplayGrid(CMN.GridType grid)
        {
            //Get the grid background rectangle of the current view
            Rectangle rectangle = m_srcCurView.controlRectangle001;

            // Each grid type sets the background rectangle's maximum size and its brush from an
            // application resource. FindResource throws when a key is missing, and any grid type
            // not listed here leaves the rectangle unchanged.
            if (grid == CMN.GridType.GridType_None)
            {
                // No grid gives a transparent fill with the larger maximum size.
                rectangle.MaxHeight = 2000;
                rectangle.MaxWidth = 2600;
                rectangle.Fill = Brushes.Transparent;
            }
            else if (grid == CMN.GridType.GridType_Alignment)
            {
                rectangle.MaxHeight = 2000;
                rectangle.MaxWidth = 2600;
                // The alignment grid keeps the same maximum size as no grid and only swaps the
                // brush.
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("AlignmentGrid");
            }
            else if (grid == CMN.GridType.GRID_SMALL)
            {
                rectangle.MaxHeight = 1920;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("SmallGrid");
            }
            else if (grid == CMN.GridType.GRID_MEDIUM)
            {
                rectangle.MaxHeight = 1920;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("MediumGrid");
            }
            else if (grid == CMN.GridType.GRID_LARGE)
            {
                rectangle.MaxHeight = 1920;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("LargeGrid");
            }
            else if (grid == CMN.GridType.GRID_16X9_SMALL)
            {
                rectangle.MaxHeight = 1980;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("Small16x9");
            }
            else if (grid == CMN.GridType.GRID_16X9_MEDIUM)
            {
                rectangle.MaxHeight = 1980;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("Medium16x9");
            }
            else if (grid == CMN.GridType.GRID_16X9_LARGE)
            {
                rectangle.MaxHeight = 1800;
                rectangle.MaxWidth = 2560;
                rectangle.Fill = (System.Windows.Media.Brush)App.Current.FindResource("Large16x9");
            }
        }

        /// <summary>
        /// Removes zones and pan tilt zoom settings for all video windows
        /// </summary>
        public void DeleteAllCalloutInfo(CMN.GridType grid)
        {
            // Check if changed grid type is neither grid off nor alignment
            if (grid != CMN.GridType.GridType_None && grid != CMN.GridType.GridType_Alignment)
            {
                // Only sized grids, not none or alignment, clear callout info. It is removed from
                // every window in the current view whose callout menu item is checked.
                for (int i = 0; i < m_srcCurView.VideoWindows.Count; i++)
                {
                    VideoWindowFrameworkElement vw = m_srcCurView.VideoWindows[i];
                    if (vw != null && vw.MenuItemCalloutModeInVideoWindow.IsChecked)
                    {
                        DeleteCalloutInfo(vw, m_srcCurView, true);
                    }
                }
            }
        }

        /// <summary>
        /// Finds a paused layout in the list of active layouts
        /// </summary>
        /// <param name="name">The paused layout name</param>
        /// <param name="logicalPath">The paused layout logical path</param>
        /// <returns>The index of the particular paused layout</returns>
        public int FindPausedLayoutInActiveList(string name, LYT.LYT_LogicalPath logicalPath)
        {
            // The first matching entry wins. An entry matches when its Type is 2, it has a Layout,
            // and both the name and the logical path are equal.
            for (int i = 0; i < m_activeLytList.Count; i++)
            {
                CMN.ActiveLayout layoutInfo = m_activeLytList[i];
                if (layoutInfo.Type == 2)
                {
                    if (layoutInfo.Layout != null)
                    {
                        // String.Compare here is case-sensitive and culture-sensitive.
                        if (String.Compare(name, layoutInfo.Layout.Name) == 0)
                        {
                            // The logical path is compared with ==, which uses the type's equality
                            // operator if one is defined, or reference equality otherwise.
                            if (logicalPath == layoutInfo.Layout.LogicalPath) 
                            {
                                return i;
                            }
                        }
                    }
                }
            }

            // -1 means no paused layout with that name and path is open.
            return -1;
        }

        /// <summary>
        /// Sets the layout name
        /// </summary>
        /// <param name="newName">The new layout name</param>
        /// <param name="tabIdx">The tab index of the layout</param>
        public void SetLayoutTabName(string newName, int tabIdx)
        {
            // The entry is read by tab index and assigned back at the end, so the rename is stored
            // in the list.
            CMN.ActiveLayout layoutInfo = m_activeLytList[tabIdx];
            bool isSequencePaused = false;

            if (layoutInfo.Equals(null) == false)
            {
                // Types 0 and 1 rename both the entry and its layout. Any other type with a layout
                // renames only the inner layout and is shown with the paused suffix.
                if (layoutInfo.Type == 0 || layoutInfo.Type == 1)
                {
                    layoutInfo.Name = newName;
                    layoutInfo.Layout.Name = newName;
                }
                else if (layoutInfo.Layout != null)
                {
                    isSequencePaused = true;
                    layoutInfo.Layout.Name = newName;
                }
            }

            m_activeLytList[tabIdx] = layoutInfo;

            string tabName = String.Empty;
            string mainTitle = String.Empty;
            // For the paused case the tab shows the entry name plus the paused suffix, and the
            // main title joins the entry name, the colon form of the suffix and the new name.
            if (isSequencePaused == true)
            {
                string addedInformation1 = (string)App.Current.FindResource("MsgPaused");
                string addedInformation2 = (string)App.Current.FindResource("MsgPausedWithColon");
                tabName = layoutInfo.Name + addedInformation1;
                mainTitle = layoutInfo.Name + addedInformation2 + newName;
            }
            else
            {
                tabName = newName;
                mainTitle = newName;
            }

            // With a tab control, the tab text is updated and the title changes only for the
            // current tab. Without one, the title is set directly.
            if (m_tabControl != null)
            {
                LayoutTabItem tabItem = (LayoutTabItem)m_tabControl.Items[tabIdx];
                tabItem.controlTextBlockTabName.Text = tabName;
                if (tabItem.Equals(m_tabCurTabItem))
                {
                    SetMainTitle(mainTitle);
                }                
            }
            else
            {
                // This scenario is for the jog strip
                SetMainTitle(mainTitle);
            }
        }

        /// <summary>
        /// Sets Layout sequence name while it is playing a sequence
        /// </summary>
        /// <param name="name">new name</param>
        /// <param name="tabIdx">The tab index of the layout sequence</param>
        public void SetLayoutSeqName(string newName, int tabIdx)
        {
            // The sequence entry is renamed and stored back by tab index.
            CMN.ActiveLayout layoutInfo = m_activeLytList[tabIdx];

            if (layoutInfo.Equals(null) == false)
            {
                layoutInfo.Name = newName;
                m_activeLytList[tabIdx] = layoutInfo;
                // The colon form of the suffix is used in the main title and the plain form in the
                // tab text.
                string addedInformation2 = (string)App.Current.FindResource("MsgPausedWithColon");

                if (m_tabControl != null)
                {
                    LayoutTabItem tabItem = (LayoutTabItem)m_tabControl.Items[tabIdx];
                    string addedInformation1 = (string)App.Current.FindResource("MsgPaused");
                    // The tab text always shows the new name with the paused suffix, whether or
                    // not the tab is current.
                    tabItem.controlTextBlockTabName.Text = layoutInfo.Name + addedInformation1;
                    if (tabItem.Equals(m_tabCurTabItem))
                    {
                        // The main title joins the sequence name with the layout name of the
                        // sequence player's current element, and it is left unchanged when that
                        // name is null.
                        string currentLayoutSequenceName = GetCurrentLytSeqPlayer().CurrElement.LayoutName;
                        if (currentLayoutSequenceName != null)
                        {
                            SetMainTitle(layoutInfo.Name + addedInformation2 + currentLayoutSequenceName);
                        }
                    }
                }
                else
                {
                    // This scenario is for the jog strip
                    string currentLayoutSequenceName = GetCurrentLytSeqPlayer().CurrElement.LayoutName;
                    if (currentLayoutSequenceName != null)
                    {
                        SetMainTitle(layoutInfo.Name + addedInformation2 + currentLayoutSequenceName);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the layout logical path
        /// </summary>
        /// <param name="newPath">The new logical path</param>
        /// <param name="tabIdx">The tab index of the layout</param>
        public void SetLogicalPath(LYT.LYT_LogicalPath newPath, int tabIdx)
        {
            // The entry is read by tab index and stored back at the end, so the path change is
            // kept.
            CMN.ActiveLayout layoutInfo = m_activeLytList[tabIdx];

            if (layoutInfo.Equals(null) == false)
            {
                // Types 0 and 1 set the path on both the entry and its layout.
                if (layoutInfo.Type == 0 || layoutInfo.Type == 1)
                {
                    layoutInfo.LogicalPath = newPath;
                    layoutInfo.Layout.LogicalPath = newPath;
                }
                else if (layoutInfo.Layout != null)
                {
                    // For other types with a layout, the inner layout always takes the new path,
                    // and the entry takes it only while a sequence properties instance exists.
                    if (NewLayoutSequence.GetPropertiesInstance() != null)
                    {
                        layoutInfo.LogicalPath = newPath;
                    }
                    layoutInfo.Layout.LogicalPath = newPath;
                }
                else
                {
                    // An entry without a layout stores the path on the entry alone.
                    layoutInfo.LogicalPath = newPath;
                }
            }

            m_activeLytList[tabIdx] = layoutInfo;
        }
        #endregion
    }
}
