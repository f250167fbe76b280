/*
 * Manages video windows on the layout views and the dynamic layouts built from tags. Windows are
 * opened or reused for an event's camera, given a free spot away from open dialogs and other
 * windows, and made the only selection. Audio is stopped on windows that lose selection. When a
 * window is removed, camera events and the camera connection are released once no other window on
 * the layout shows that camera. Predefined dynamic layouts ("per tag", "all cameras", "recording
 * cameras") are created and kept in step with the tag list, in part on a worker thread. Selection
 * and time changes are passed on to registered callbacks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using CMN = ViewerComm.CMN;
using System.ComponentModel;
using System;

namespace Viewer
{
    #region LayoutUIMngr class
    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        #region Methods

        //*****************
        // Video window mgmt
        //*****************
        public void RemoveVWFromDynamicLayout(VideoWindowFrameworkElement vw)
        {
            // Any exception from the whole removal is swallowed, so a failure partway leaves
            // whatever steps already ran in place.
            try
            {
                Grid grid = vw.Parent as Grid;

                //save this ssg id and cam id
                //so when we leave function we can align the others vw
                string curDeletedSsgId = vw.SsgId;
                string curDeletedCamId = vw.CamId;

                int mwIdx = -1;
                int tabIdx = -1;
                // Works out which main window and which layout tab own the grid holding the
                // window; both indexes stay -1 if the grid is not found.
                ViewerUIUtilities.GetGridMWIdxTabIdx(grid, ref mwIdx, ref tabIdx);

                MainWindow mw = ViewerUIUtilities.GetMainWindow(mwIdx);
                if (mw != null)
                {
                    LayoutScrollViewer lsv = ViewerUIUtilities.GetLayoutScrollViewer(mwIdx, tabIdx);
                    // The player is looked up by the active layout on that tab (name, logical path
                    // and opaque data id), so a tab without a dynamic player skips all the cleanup
                    // below.
                    DynamicLayoutPlayer dynamicLytPlayer = mw.LytUIMngr.GetDynamicLayoutPlayer(mw.LytUIMngr.ActiveLytList[tabIdx].Layout.Name, mw.LytUIMngr.ActiveLytList[tabIdx].Layout.LogicalPath, mw.LytUIMngr.ActiveLytList[tabIdx].OpqDataId);

                    if (dynamicLytPlayer != null)
                    {
                        // Index of the window in the player's list; -1 means the player never
                        // tracked it.
                        int id = dynamicLytPlayer.DynVWList.IndexOf(vw);
                        // The position is recorded before the window is cleaned up, while it still
                        // has its layout placement.
                        if (-1 != id) dynamicLytPlayer.RememberVWPosition(vw);

                        // While the window holds mouse capture, rubberbands are cleared on every
                        // window, not just this one, because a drag may have drawn them elsewhere.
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
                        CleanUpVideoWindow(lsv, vw, true);

                        // remove from saved vw list
                        if (-1 != id)
                        {
                            // DynVWList and SsgCamIdPairList are parallel lists, so the same index
                            // is removed from both to keep them aligned.
                            dynamicLytPlayer.DynVWList.RemoveAt(id);
                            dynamicLytPlayer.SsgCamIdPairList.RemoveAt(id);
                        }

                        // back below the maximum number of video windows?
                        if (GetVWCountInTab(tabIdx) < 32)
                            dynamicLytPlayer.HasReachedMaxVW = false;

                        // The window count shown in the status bar is refreshed now that one
                        // window is gone.
                        RefreshStatusBar((CMN.StatusBarItem.VIDEO_WINDOW_COUNT));

                        // Check if the deleted camera still has other video windows on
                        // the mainwindow srccurview (same layout user is working on)

                        // Stop communication thread of camera if no other video window
                        // showing this camera on the mainwindow srccurview

                        if (!IsCameraStillOnLayout(lsv, curDeletedSsgId, curDeletedCamId))
                        {
                            // Camera events are deleted only when the window came from the view
                            // the user is currently working on; for other grids only the camera
                            // list and connection are released.
                            if (grid == (Grid)m_srcCurView.Content)
                            {
                                Collection<EVT.GroupCameraIds> camIdSet = new Collection<EVT.GroupCameraIds>();
                                EVT.GroupCameraIds deletedGroupCameraIds = new EVT.GroupCameraIds(curDeletedSsgId, curDeletedCamId);
                                camIdSet.Add(deletedGroupCameraIds);
                                DeleteCameraEvents(camIdSet);
                            }

                            // Entries in m_camOnLayoutList are keyed by the SSG id and camera id
                            // joined with no separator, e.g. "S1" and "C4" give "S1C4".
                            m_camOnLayoutList.Remove(curDeletedSsgId + curDeletedCamId);
                            VVM.VVM_VideoMngr.GetInstance().DisconnectCameraObject(curDeletedSsgId, curDeletedCamId);
                        }

                        // refresh the status bar if needed
                        RefreshStatusBar((CMN.StatusBarItem.CURRENT_VIDEO_WINDOW));

                        // The layout grid is resized to fit the remaining windows.
                        AutoAdjustLayoutGridSize();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts a drag of an event item. DoDragDrop blocks until the drop ends, so m_dragging and
        /// the reset wait handle mark the whole drag span for CheckDragAction.
        /// </summary>
        public void DragItemToVideoWindow(DependencyObject sender, EventItem item)
        {
            // The data is keyed by the EventItem type, so drop targets read it back by that type.
            DataObject d = new DataObject(typeof(EventItem), item);

            // Copy is offered only when the event has video and the user may play back that
            // camera; otherwise the drag still runs but with no allowed effect, so nothing can be
            // dropped.
            if ((item.HasAvailableVideo()) && VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(item.SsgId, item.CamId, VCM.VCM_PermissionType.PlaybackVideo))
            {
                m_dragevent.Reset();
                m_dragging = true;
                try
                {
                    // Exceptions from the drag are swallowed so that the flag is always cleared
                    // and the handle set below.
                    DragDrop.DoDragDrop(sender, d, DragDropEffects.Copy);
                }
                catch { }
                // Clearing the flag and setting the handle releases any thread waiting in
                // CheckDragAction.
                m_dragging = false;
                m_dragevent.Set();
            }
            else
            {
                m_dragevent.Reset();
                m_dragging = true;
                try
                {
                    DragDrop.DoDragDrop(sender, d, DragDropEffects.None);
                }
                catch { }
                m_dragging = false;
                m_dragevent.Set();
            }

            // The video window count in the status bar is refreshed after either kind of drag.
            RefreshStatusBarCallback(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
        }

        /// <summary>
        /// Stops audio on windows that were selected before but are no longer selected. Windows are
        /// matched by camera id, SSG id and live/playback state, not by instance. The caller's
        /// collection is changed in place: on return it holds only the windows whose audio was
        /// stopped.
        /// </summary>
        public void StopAudioOfNotSelectedVideoWindows(Collection<VideoWindowFrameworkElement> prevSelectedVW)
        {
            if (prevSelectedVW.Count > 0)
            {
                // Selected windows are read now, after the caller has changed the selection.
                Collection<VideoWindowFrameworkElement> curSelectedVW = GetSelectedVideoWindows();
                foreach (VideoWindowFrameworkElement vw in curSelectedVW)
                {
                    for (int i = 0; i < prevSelectedVW.Count; ++i)
                    {
                        if (vw.CamId == prevSelectedVW[i].CamId &&
                            vw.SsgId == prevSelectedVW[i].SsgId &&
                            vw.IsLive == prevSelectedVW[i].IsLive)
                        {
                            // After RemoveAt the next element moves into slot i, so i is stepped
                            // back to check that element too. Example: prev [A live, A live, B
                            // live] and current [A live] leaves prev [B live].
                            prevSelectedVW.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // Only windows with no matching current selection remain here; e.g. prev [A live,
                // B live] with current [A live] stops audio on B only.
                foreach (VideoWindowFrameworkElement vw in prevSelectedVW)
                {
                    StopAudioOfVW(vw);
                }
            }
        }

        /// <summary>
        /// Blocks the caller until a drag in progress ends, then lets each layout tab run its own
        /// drag check.
        /// </summary>
        public void CheckDragAction()
        {
            if (m_dragging)
            {
                // Waits on the handle set at the end of DragItemToVideoWindow.
                m_dragevent.WaitOne();
            }
            if (m_tabControl != null)
            {
                foreach (LayoutTabItem lti in m_tabControl.Items)
                {
                    lti.CheckDragAction();
                }
            }
        }

        //this function is used in main window
        //recorded alert will call this function when recorded alert come in
        //recorded alert knows the cam_id and ssg_id;
        //so , here is the way main window to use; this function
        //should open/locate the only video window alert needs
        //for this event
        public void OpenVideoWindow(EventItem item)
        {
            //No need to open video window for data player.
            if (GetCurItemType() == (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DATA)
            {
                // Data layouts have no video windows, so nothing is opened.
                return;
            }

            if (GetCurItemType() == (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC)
            {
                // The dynamic layout sequence is paused so it does not switch layouts away from
                // the window being shown.
                PauseCurrentLytSeq();
            }

            VideoWindowFrameworkElement vwFrmEle = null;
            // Windows already showing the event's camera, in the view's order; the code below
            // takes the last one in that order.
            Collection<VideoWindowFrameworkElement> existingVw = GetExistingVideoWindow(item);

            // An existing window is reused instead of opening a second one for the same camera.
            if (existingVw.Count > 0)
            {
                if (GetSelVWCount() > 0)
                {
                    // Scanning from the end picks the last selected window showing the camera,
                    // matching the fallback choice below.
                    for (int i = existingVw.Count - 1; i >= 0; --i)
                    {
                        if (existingVw[i].IsSelected)
                        {
                            vwFrmEle = existingVw[i];
                            break;
                        }
                    }
                }

                if (vwFrmEle == null)
                {
                    // With no matching window selected, the last window for the camera is used.
                    vwFrmEle = existingVw[existingVw.Count - 1];
                }
            }
            else
            {
                // A new 320x240 window goes to the first free spot; OpenVideoWindow returns null
                // when the current layout is not static, and the selection step below is then
                // skipped.
                Point nextAvailableVideoWindowPosition = GetNextAvailableVideoWindowPosition();
                LYT.LYT_VideoWindow videoWindow = SetUpVideoWindow(item);
                vwFrmEle = OpenVideoWindow(nextAvailableVideoWindowPosition, videoWindow);
            }

            // If more than 32 display warning
            int vwCount = GetVWCount();
            // Above 32 windows a warning is logged, but the window is still opened;
            // PlaySingleEvent instead refuses to open at 32.
            if (vwCount > 32)
            {
                string pVWCE = string.Format("There are already {0} video windows.", vwCount);
                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.WARNING, __MODULE_NAME__, pVWCE);
            }

            if (vwFrmEle != null)
            {
                Collection<VideoWindowFrameworkElement> prevSelectedVW = GetSelectedVideoWindows();
                foreach (VideoWindowFrameworkElement lastSelectedVW in prevSelectedVW)
                {
                    // Rubberbands and the hand-style cursor are cleared from every previously
                    // selected window, including the chosen one, before it is selected again.
                    ViewerUIUtilities.DeleteRubberband((Grid)m_srcCurView.Content, lastSelectedVW.VideoWindowId);
                    DeleteCalloutRubberband(lastSelectedVW);
                    lastSelectedVW.Cursor = Cursors.Arrow;
                }
                // The chosen window is taken out of the list so it is neither deselected nor has
                // its audio stopped.
                prevSelectedVW.Remove(vwFrmEle);

                DeselectVideoWindows(m_srcCurView, prevSelectedVW);

                // Leaves in prevSelectedVW only the windows that lost selection and stops their
                // audio.
                StopAudioOfNotSelectedVideoWindows(prevSelectedVW);
                // Brought to the front so it is not hidden under overlapping windows, then made
                // the selection.
                m_srcCurView.BringVWToFront(vwFrmEle);
                vwFrmEle.SelectVideoWindow();
            }
        }

        /// <summary>
        /// This function plays the selected event.  
        /// </summary>
        public void PlaySingleEvent(EventItem item)
        {
            // Holds the message logged when playback fails.
            string strError = string.Empty;

            try
            {
                if (m_mainWindow != null)
                {
                    // If IgnoreResponse is set, we should ignore the PlaySingleEvent request.
                    if (m_mainWindow.TimelineUI.IsIgnoreResponse == true)
                    {
                        // While the timeline is set to ignore responses, play requests are dropped
                        // with no logging.
                        return;
                    }
                }

                if (GetCurItemType() == (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC)
                {
                    // The dynamic layout sequence is paused so it does not switch away from the
                    // event being played.
                    PauseCurrentLytSeq();
                }

                // Events with no video do nothing here, not even a timeline update.
                if (item.HasAvailableVideo())
                {
                    VideoWindowFrameworkElement vwFrmEle = null;
                    Collection<VideoWindowFrameworkElement> existingVw = GetExistingVideoWindow(item);

                    // An existing window for the camera is reused rather than opening another.
                    if (existingVw.Count > 0)
                    {
                        bool selectVwOnCurrentLayout = false;
                        if (GetSelVWCount() > 0)
                        {
                            Collection<VideoWindowFrameworkElement> selectedVws = GetSelectedVideoWindows();
                            foreach (VideoWindowFrameworkElement vw in existingVw)
                            {
                                if (selectedVws.Contains(vw))
                                {
                                    // If any window for the camera is already selected, the
                                    // selection is left as it is and only the timeline moves.
                                    selectVwOnCurrentLayout = true;
                                    break;
                                }
                            }
                        }

                        if (!selectVwOnCurrentLayout)
                        {
                            LayoutUIMngr lyMgr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                            // The selection is captured before it changes so
                            // StopAudioOfNotSelectedVideoWindows can find the windows that lost
                            // it.
                            Collection<VideoWindowFrameworkElement> prevSelectVw = lyMgr.GetSelectedVideoWindows();

                            // The last window showing the camera becomes the only selected window.
                            vwFrmEle = existingVw[existingVw.Count - 1];
                            DeselectAllVW(SrcCurView);
                            SrcCurView.BringVWToFront(vwFrmEle);
                            vwFrmEle.SelectVideoWindow();

                            StopAudioOfNotSelectedVideoWindows(prevSelectVw);
                        }
                    }
                    else
                    {
                        int vwCount = GetVWCount();
                        // No new window is opened once 32 are shown; the user gets a message and a
                        // warning is logged.
                        if (vwCount >= 32)
                        {
                            MessageDisplayer.ExceededMaximumVideoWindows(ViewerUIUtilities.GetCurMainWindow());
                            string pVWCE = string.Format("Cannot display any more video windows because there are already {0} displayed.", 32);
                            VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.WARNING, __MODULE_NAME__, pVWCE);
                            return;
                        }

                        LayoutUIMngr lyMgr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                        // Captured before opening because OpenVideoWindow changes the selection
                        // itself.
                        Collection<VideoWindowFrameworkElement> prevSelectVw = lyMgr.GetSelectedVideoWindows();

                        Point nextAvailableVideoWindowPosition = GetNextAvailableVideoWindowPosition();
                        LYT.LYT_VideoWindow videoWindow = SetUpVideoWindow(item);

                        // Returns null when the current layout is not a static layout; that case
                        // is logged as an error and play stops.
                        vwFrmEle = OpenVideoWindow(nextAvailableVideoWindowPosition, videoWindow);
                        if (vwFrmEle == null)
                        {
                            strError = "Attempt to playback selected event failed. No Video Window instantiated." +
                                        " Layout Name = " +
                                        lyMgr.GetCurLayoutName() +
                                        ", CamId = " + item.CamId + 
                                        ", Event Description = " +
                                        item.EventDescription + ".";
                            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, strError);
                            return;
                        }

                        // Selection and audio stop are repeated here against the selection
                        // captured before the window opened.
                        DeselectAllVW(SrcCurView);
                        SrcCurView.BringVWToFront(vwFrmEle);
                        vwFrmEle.SelectVideoWindow();
                        StopAudioOfNotSelectedVideoWindows(prevSelectVw);

                        // Update Audio UI here when video window is selected
                        // Checking to see if audio object is initialized since this
                        // callback may be received before creation of object is complete
                        if (Audio.HasInstance())
                        {
                            // The audio UI is refreshed to reflect the newly selected window; the
                            // instance check covers the audio object not yet being created.
                            Audio.GetInstance().UpdateAudioUI();
                        }
                    }
                    // The timeline shows the event and moves to its time stamp both for a reused
                    // window and for a new one.
                    ViewerUIUtilities.GetCurMainWindow().TimelineUI.SetSelectedEvent(item);
                    ViewerUIUtilities.GetCurMainWindow().TimelineUI.MoveTimelineToDateTime(item.TimeStamp);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with its type name, the current layout name, camera and
                // event description; it is not rethrown.
                strError = "Attempt to playback selected event failed due to " +
                            (e.GetType()).ToString() +
                            ". Layout Name = " +
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutName() +
                            ", CamId = " + item.CamId +
                            ", Event Description = " +
                            item.EventDescription + ".";
                // Uses Log rather than LogEx, with no module name.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, strError);
            }

        }

        /// <summary>
        /// Open a video window on the desired position with a videowindow
        /// it also updates the videowindow id in the videowindow instance
        /// after it put the videowindow in the final layout structure
        /// </summary>
        /// <param name="vwPosition">its position</param>
        /// <param name="videoWindow">the videowindow declared</param>
        private VideoWindowFrameworkElement OpenVideoWindow(Point vwPosition, LYT.LYT_VideoWindow videoWindow)
        {
            #region Open a Video Window
            // Only static layouts accept windows here; for any other layout type the cast yields
            // null and the method returns null without changing anything.
            LYT.LYT_StaticLayout lyMgr = GetCurrentLayout() as LYT.LYT_StaticLayout;

            // Sort of propagate the unique identifier back into the control
            // object referenced by the VideoWindowFrameworkElement. This really
            // seems more like some work that should be propagated into the 
            // VideoWindowFrameworkElement, but it is not clear how to do that 
            // right now, since we don't have an instance of it.
            VideoWindowFrameworkElement vwf = null;
            if (lyMgr != null)
            {
                // The layout model issues the id, and the same id is given to the framework
                // element below, linking the view window to its layout entry.
                videoWindow.Id = lyMgr.GetUniqueId();
                // The layout's position mirrors the requested point, and the element's margin
                // below uses the same values, so model and view agree.
                CMN.Position p = new CMN.Position();
                p.X = vwPosition.X;
                p.Y = vwPosition.Y;
                videoWindow.Position = p;
                // Adding to the layout model changes it, so the layout is marked modified.
                lyMgr.AddVW(videoWindow);

                // set the status of the layout to unsaved
                SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);

                // Windows are always created at 320x240 here; GetNextAvailableVideoWindowPosition
                // and HasDialog use the same size.
                vwf = new VideoWindowFrameworkElement(
                    videoWindow.SsgID,                          //m_opqSsg         
                    videoWindow.CameraID,                       //m_opqCam
                    320,                                        //width
                    240,                                        //height
                    true,                                       //onStaticLayout
                    false,                                      //isPlayingback
                    false                                       //isDetached
                    );
                // Placement in the grid is by top-left margin, which HasVideoWindowIn later
                // compares exactly.
                Thickness t = new Thickness();
                t.Top = vwPosition.Y;
                t.Left = vwPosition.X;

                vwf.Margin = t;
                vwf.VideoWindowId = videoWindow.Id;
                vwf.Resolution = videoWindow.Resolution;
                // The second argument is passed as false when adding the window to the view.
                m_srcCurView.AddVideoWindow(vwf, false);         //Internal structure

                // The selection is read before deselecting so audio can be stopped on windows that
                // lose it.
                Collection<VideoWindowFrameworkElement> prevSelectedVW = GetSelectedVideoWindows();
                DeselectAllVW(m_srcCurView);
                vwf.SelectVideoWindow();
                StopAudioOfNotSelectedVideoWindows(prevSelectedVW);
                // Replace information stored in corresponding ActiveLayout
                UpdateCurLayoutInfo(videoWindow);

                // refresh the status bar if needed
                RefreshStatusBarCallback(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
                // Both the window count and the current window are refreshed in the status bar.
                RefreshStatusBar((CMN.StatusBarItem.CURRENT_VIDEO_WINDOW));
                // The layout grid is resized to take in the new window.
                AutoAdjustLayoutGridSize();
            }
            #endregion
            return vwf;
        }

        /// <summary>
        /// Collects the corners of every visible window other than main windows, converted into the
        /// coordinates of the current view's grid. The two collections are parallel: entry i in
        /// each belongs to the same window.
        /// </summary>
        private void GetDialogs(ref Collection<Point> dialogPointTopLeft, ref Collection<Point> dialogPointBottomRight)
        {
            Grid parent = (Grid)m_srcCurView.Content;
            foreach (Window win in Application.Current.Windows)
            {
                // Main windows are skipped because the layout itself lives in one; hidden windows
                // do not cover anything.
                if (win is MainWindow || !win.IsVisible)
                {
                    continue;
                }

                // Each corner goes from window coordinates to screen coordinates and then to grid
                // coordinates, so dialogs and video windows are compared in one space.
                dialogPointTopLeft.Add(parent.PointFromScreen(win.PointToScreen(new Point(0, 0))));
                dialogPointBottomRight.Add(parent.PointFromScreen(win.PointToScreen(new Point(win.ActualWidth, win.ActualHeight))));
            }
        }

        /// <summary>
        /// Finds a top-left spot for a new 320x240 window: first a spot clear of dialogs, then
        /// shifted diagonally past any window already at that exact spot.
        /// </summary>
        private Point GetNextAvailableVideoWindowPosition()
        {
            int x = 0;
            int y = 0;

            Collection<Point> dialogPointTopLeft = new Collection<Point>();
            Collection<Point> dialogPointBottomRight = new Collection<Point>();

            GetDialogs(ref dialogPointTopLeft, ref dialogPointBottomRight);

            bool screenFull = false;

            // Scans in steps of 20 across each row and then down. Example: with a viewport 1000
            // wide, x runs 0, 20 … 680; at 700 (over 1000 - 320) it wraps to x = 0 and y goes up
            // by 20.
            while (HasDialog(x, y, dialogPointTopLeft, dialogPointBottomRight))
            {
                x += 20;
                if (x > m_srcCurView.ViewportWidth - 320)
                {
                    x = 0;
                    y += 20;
                }
                // Once y passes viewport height minus 240, no spot is clear of dialogs.
                if (y > m_srcCurView.ViewportHeight - 240)
                {
                    screenFull = true;
                    break;
                }
            }

            if (screenFull)
            {
                // With no clear spot the search restarts from the top-left corner, ignoring
                // dialogs.
                x = 0;
                y = 0;
            }

            // Only a window at exactly the same top-left counts; each step of 20 to the right and
            // down makes a cascade. This loop checks neither the viewport nor dialogs.
            while (HasVideoWindowIn(x, y))
            {
                x += 20;
                y += 20;
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Tests whether a 320x240 window at (x, y) overlaps any dialog box. The comparisons are
        /// inclusive, so touching edges count as overlap: a window at x = 0 reaches 320, and a
        /// dialog whose left edge is 320 is a hit.
        /// </summary>
        private bool HasDialog(int x, int y, Collection<Point> dialogPointTopLeft, Collection<Point> dialogPointBottomRight)
        {
            for (int i = 0; i < dialogPointBottomRight.Count; ++i)
            {
                // Corners are cut to whole numbers so they compare with the integer scan
                // positions.
                int dLeft = (int)dialogPointTopLeft[i].X;
                int dRight = (int)dialogPointBottomRight[i].X;
                int dTop = (int)dialogPointTopLeft[i].Y;
                int dBottom = (int)dialogPointBottomRight[i].Y;

                int leftTopX = x;
                int leftTopY = y;
                int rightBottomX = x + 320;
                int rightBottomY = y + 240;

                if (rightBottomX >= dLeft && leftTopY <= dBottom
                    && leftTopX <= dRight && rightBottomY >= dTop)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns every window in the current view showing the item's camera, matched by both SSG
        /// id and camera id with ordinal string equality. The view's order is kept, which callers
        /// rely on when they take the last entry.
        /// </summary>
        private Collection<VideoWindowFrameworkElement> GetExistingVideoWindow(EventItem item)
        {
            Collection<VideoWindowFrameworkElement> vwarr = new Collection<VideoWindowFrameworkElement>();
            foreach (VideoWindowFrameworkElement vw in m_srcCurView.VideoWindows)
            {
                if (System.String.Equals(item.SsgId, vw.SsgId)
                    && System.String.Equals(item.CamId, vw.CamId))
                {
                    vwarr.Add(vw);
                }
            }

            return vwarr;
        }

        /// <summary>
        /// Looks through the current view grid's children for a video window whose margin top and
        /// left equal (x, y) exactly; other child types are ignored.
        /// </summary>
        private bool HasVideoWindowIn(int x, int y)
        {
            Grid parent = (Grid)m_srcCurView.Content;
            for (int i = 0; i < parent.Children.Count; ++i)
            {
                if (parent.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement vw = (VideoWindowFrameworkElement)parent.Children[i];
                    if (vw.Margin.Top == y)
                    {
                        if (vw.Margin.Left == x)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //this function use item to set a videowindow
        public LYT.LYT_VideoWindow SetUpVideoWindow(EventItem item)
        {
            // Any exception while building the window returns null instead.
            try
            {
                LYT.LYT_VideoWindow video = new LYT.LYT_VideoWindow();
                // With a null item the window comes back with only default values and no camera
                // data.
                if (video != null && item != null)
                {
                    // get information from item
                    video.CameraID = item.CamId;
                    video.SsgID = item.SsgId;

                    //  set position to new Position(0,0), this position will be reset
                    //  while creating VWFrameworkElement
                    CMN.Position p = new CMN.Position();
                    // Only X is set; OpenVideoWindow later replaces the whole position with the
                    // chosen spot.
                    p.X = 0;
                    video.Position = p;

                    //  set mode to live
                    video.Mode = CMN.VWMode.Live;

                    //  set timestamp, videoformat, resolution
                    video.TimeCode = System.DateTime.Now;
                    // New windows always start as live MPEG4 at 320x240, stamped with the current
                    // local time.
                    video.VideoFormat = VVM.VideoFormatType.MPEG4;
                    video.Resolution = VVM.VWResolutionType.VR_VWR_320x240;
                    video.SsgName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(video.SsgID);
                    string hostName = string.Empty;
                    int port = 0;
                    // Host and port are filled by reference; if the SSG is unknown they stay an
                    // empty string and 0.
                    SSC.SSC_SSGCommMngr.GetInstance().GetSSGHostAndPort(video.SsgID, ref hostName, ref port);
                    video.HostName = hostName;
                    video.Port = port;
                }
                return video;
            }
            catch
            {
                return null;
            }
        }

        //Camera Status update callback Function
        private void CameraStatusUpdateCallback(string ssgId, string camId, VCM.VCM_CameraStatusType camStatus)
        {
            // A collection refresh follows any status change for a named camera; updates with an
            // empty id are ignored.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                RefreshCamCollection();
            }
        }

        /// <summary>
        /// Builds the predefined dynamic layouts under a root logical path. The tag folder is
        /// cleared of layouts for tags that no longer exist, and layouts are saved for each tag,
        /// all cameras of the SSG, and recording cameras. Any exception ends the work silently,
        /// keeping whatever was already created.
        /// </summary>
        private void CreatePredefinedDynamicLayouts(object objParam)
        {
            try
            {
                // The parameter arrives as object and must be a logical path; anything else does
                // nothing.
                if (objParam != null)
                {
                    LYT.LYT_LogicalPath rootLogicalPath = objParam as LYT.LYT_LogicalPath;
                    if (rootLogicalPath != null)
                    {
                        // Layout and folder names come from application resources, so they follow
                        // the resource dictionary's language.
                        string tagBasedLayoutName = Application.Current.FindResource("TagBasedLayout").ToString();
                        string allCameraLayoutName = Application.Current.FindResource("AllCameras").ToString();
                        string recordingCameraLayoutName = Application.Current.FindResource("RecordingCameras").ToString();

                        // Define logical path which points to the node where this function should place the predefined dynamic layouts.
                        // The purpose to clone rootLogicalPath is we should use the original rootLogicalPath object to work on other layout which we just created
                        // in the for-loop.
                        LYT.LYT_LogicalPath logicalPath = rootLogicalPath.Clone();
                        // A clone is used so appending the tag folder does not change
                        // rootLogicalPath, which the other layouts still build on.
                        logicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(tagBasedLayoutName));

                        // This function will only be called if all these root node are available. So I don't need to check if they are already exists or not.
                        VIO.VIO_DirectoryMngr dirMngr = ((App)Application.Current).DirMngr;
                        LYT.LYT_ViewerLayoutMngr lytMngr = ((App)Application.Current).LytMngr;
                        // The root name of the path is used as the id for tag and SSG config
                        // lookups.
                        string soId = rootLogicalPath.GetRootName();
                        dirMngr.CreateFolder(tagBasedLayoutName, rootLogicalPath);
                        dirMngr.CreateFolder(allCameraLayoutName, rootLogicalPath);
                        dirMngr.CreateFolder(recordingCameraLayoutName, rootLogicalPath);

                        // Get all of tag names in this system.
                        Collection<VCM.VCM_TagData> tags = ViewerUIUtilities.VcmConfigMngr.GetTagList(soId);

                        // Create two list to remember what exactly names should use to create folders.
                        List<string> tagsList = new List<string>();
                        List<string> tagsFullList = new List<string>();
                        // Tag names are trimmed, blanks dropped and duplicates removed. Example: "
                        // Dock", "Dock ", "Lobby" become "Dock", "Lobby".
                        for (int i = 0; i < tags.Count; i++)
                        {
                            string name = tags[i].TagName;
                            if (!string.IsNullOrEmpty(name))
                            {
                                string trimmedName = name.Trim();
                                if (!tagsList.Contains(trimmedName))
                                {
                                    tagsList.Add(trimmedName);
                                }
                            }
                        }
                        // Sorted so layouts are created in name order, and tagsFullList below is
                        // built index by index from this list.
                        tagsList.Sort();

                        string tagResource = Application.Current.FindResource("Tag").ToString();
                        for (int i = 0; i < tagsList.Count; i++)
                        {
                            // Layout names are the Tag resource text, a colon and space, then the
                            // tag; tagsFullList[i] always pairs with tagsList[i].
                            string fullName = tagResource + ": " + tagsList[i];
                            tagsFullList.Add(fullName);
                        }

                        // Take out previous old pre-defined tag based layouts.
                        Collection<CMN.ActiveLayout> layouts = lytMngr.GetFiles(logicalPath);
                        if (layouts != null)
                        {
                            foreach (CMN.ActiveLayout layout in layouts)
                            {
                                // Layouts in the tag folder whose names match no current tag are
                                // deleted; matching ones stay and are saved again below.
                                if (!tagsFullList.Contains(layout.Name))
                                {
                                    dirMngr.DeleteFromDir(layout.Name, layout.LogicalPath, (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC, false);
                                }
                            }
                        }

                        // Create a dynamic layout for each tag.
                        for (int i = 0; i < tagsList.Count; i++)
                        {
                            // Each tag layout uses a 3x3 grid, must match all rules, and times out
                            // after a duration of 30, with one rule "Tags is <tag>".
                            LYT.LYT_DynamicLayout dlyt = new LYT.LYT_DynamicLayout();
                            dlyt.Name = tagsFullList[i];
                            // Each layout gets its own clone of the root path so appending the
                            // folder part does not affect the next one.
                            dlyt.LogicalPath = rootLogicalPath.Clone();
                            dlyt.LogicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(tagBasedLayoutName));
                            dlyt.Grid.Type = CMN.GridType.VR_GT_3x3;
                            dlyt.Grid.SetGridSize(dlyt.Grid.Type);
                            dlyt.MatchFlag = CMN.DynamicLytCondType.ALL;
                            dlyt.TimeoutFlag = true;
                            dlyt.Duration = 30;

                            CMN.DynamicLytRule rule = new CMN.DynamicLytRule();
                            rule.Prop = "Tags";
                            rule.Oper = "is";
                            rule.Criteria = tagsList[i];
                            dlyt.RuleList.Add(rule);

                            lytMngr.SaveLayout(dlyt);
                        }

                        // Create All Cameras layout.
                        XmlNode ssgNode = ViewerUIUtilities.VcmConfigMngr.GetSsgConfigNode(soId);
                        // The all-cameras layout is created only when the SSG config has a group
                        // object with a name; otherwise it is skipped without error.
                        XmlNode ssgObjNode = ssgNode.SelectSingleNode("StorageServerGroupObject");
                        if (ssgObjNode != null)
                        {
                            XmlNode ssgNameNode = ssgObjNode.SelectSingleNode("StorageServerGroupName");
                            if (ssgNameNode != null)
                            {
                                string ssgName = ssgNameNode.InnerXml.ToString();
                                LYT.LYT_DynamicLayout dlyt = new LYT.LYT_DynamicLayout();
                                string layoutName = allCameraLayoutName;
                                // The SSG name is added in parentheses so each group gets its own
                                // layout name.
                                layoutName = layoutName + " (" + ssgName + ")";
                                dlyt.Name = layoutName;
                                dlyt.LogicalPath = rootLogicalPath.Clone();
                                dlyt.LogicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(allCameraLayoutName));
                                dlyt.Grid.Type = CMN.GridType.VR_GT_3x3;
                                dlyt.Grid.SetGridSize(dlyt.Grid.Type);
                                dlyt.MatchFlag = CMN.DynamicLytCondType.ALL;
                                dlyt.TimeoutFlag = true;
                                dlyt.Duration = 30;

                                CMN.DynamicLytRule rule = new CMN.DynamicLytRule();
                                rule.Prop = "Storage Server Group";
                                rule.Oper = "is";
                                rule.Criteria = ssgName;
                                XmlNode ssgIdNode = ssgObjNode.SelectSingleNode("ID");
                                if (ssgIdNode != null)
                                {
                                    // The SSG id goes into the rule's Info next to the display
                                    // name in Criteria.
                                    rule.Info = ssgIdNode.InnerXml.ToString();
                                }
                                dlyt.RuleList.Add(rule);

                                lytMngr.SaveLayout(dlyt);
                            }
                        }


                        // Create Recording Cameras layout.
                        LYT.LYT_DynamicLayout recordingDLyt = new LYT.LYT_DynamicLayout();
                        recordingDLyt.Name = recordingCameraLayoutName;
                        recordingDLyt.LogicalPath = rootLogicalPath.Clone();
                        recordingDLyt.LogicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(recordingCameraLayoutName));
                        recordingDLyt.Grid.Type = CMN.GridType.VR_GT_3x3;
                        recordingDLyt.Grid.SetGridSize(recordingDLyt.Grid.Type);
                        recordingDLyt.MatchFlag = CMN.DynamicLytCondType.ALL;
                        recordingDLyt.TimeoutFlag = true;
                        recordingDLyt.Duration = 30;
                        {
                            CMN.DynamicLytRule rule = new CMN.DynamicLytRule();
                            rule.Prop = "Status";
                            rule.Oper = "is";
                            rule.Criteria = "Recording";
                            recordingDLyt.RuleList.Add(rule);
                            lytMngr.SaveLayout(recordingDLyt);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the tag layout update on a new thread so the random delay and file work stay off
        /// the caller. IsBackground is false, so the process keeps running until the update
        /// finishes.
        /// </summary>
        private void StartUpdateTagBasedDynamicLayoutThread(string ssgId)
        {
            System.Threading.ParameterizedThreadStart pts = new System.Threading.ParameterizedThreadStart(UpdateTagBasedDynamicLayout);
            System.Threading.Thread thread = new System.Threading.Thread(pts);
            thread.IsBackground = false;
            thread.Start(ssgId);
        }

        /// <summary>
        /// Thread body that brings the tag layouts under "&lt;ssgId&gt;/TagBasedLayout" in line
        /// with the Keyword entries in the SSG config: obsolete ones are deleted and missing ones
        /// created.
        /// </summary>
        private void UpdateTagBasedDynamicLayout(object ssgIdObj)
        {
            try
            {
                string soId = ssgIdObj as string;
                XmlNode ssgNode = ViewerUIUtilities.VcmConfigMngr.GetSsgConfigNode(soId);
                XmlNodeList list = ssgNode.SelectNodes("descendant::Keyword");
                List<string> tagsList = new List<string>();
                List<string> tagsFullList = new List<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    // Each Keyword must have a Name child; one without it throws, and the catch
                    // below ends the whole update with no changes made.
                    string name = list[i]["Name"].InnerText.Trim();
                    if (!tagsList.Contains(name))
                    {
                        tagsList.Add(name);
                    }
                }
                // Sorting and the index-built full names keep tagsList and tagsFullList parallel,
                // as in CreatePredefinedDynamicLayouts.
                tagsList.Sort();

                string tagResource = Application.Current.FindResource("Tag").ToString();
                for (int i = 0; i < tagsList.Count; ++i)
                {
                    string fullName = tagResource + ": " + tagsList[i];
                    tagsFullList.Add(fullName);
                }

                LYT.LYT_LogicalPath logicalPath = new LYT.LYT_LogicalPath(new LYT.LYT_InvariantLogicalPathPart(soId));
                logicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(Application.Current.FindResource("TagBasedLayout").ToString()));

                // The existing layouts are read before the delay, so the delete pass below uses
                // that earlier listing.
                Collection<CMN.ActiveLayout> layouts = ((App)Application.Current).LytMngr.GetFiles(logicalPath);

                // Sleep a random time to make the file accessed is diffrent from other viewers.
                int hashCode = Guid.NewGuid().GetHashCode();
                System.Random rand = new System.Random(hashCode);
                int randomTime = rand.Next(0, 10000);
                System.Threading.Thread.Sleep(randomTime);

                // Take out obsolete layout
                if (layouts != null)
                {
                    foreach (CMN.ActiveLayout layout in layouts)
                    {
                        // Layouts for tags that no longer exist are deleted as dynamic layouts.
                        if (!tagsFullList.Contains(layout.Name))
                        {
                            ((App)Application.Current).DirMngr.DeleteFromDir(layout.Name, layout.LogicalPath, (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC, false);
                        }
                    }
                }

                // Add new layout if it's not created in this user's profile.
                AddNewTagBasedLayouts(logicalPath, tagsFullList, tagsList);
            }
            catch { }
        }

        /// <summary>
        /// Saves a tag layout for each full name not already at the given path, with the same
        /// settings and single "Tags" rule as the predefined ones. The two lists must be parallel,
        /// and every new layout is given the same logicalPath object. Null arguments do nothing and
        /// exceptions stop the loop silently.
        /// </summary>
        private void AddNewTagBasedLayouts(LYT.LYT_LogicalPath logicalPath, List<string> tagsFullList, List<string> tagsList)
        {
            try
            {
                if (logicalPath != null && tagsFullList != null && tagsList != null)
                {
                    // A name already available is skipped, so running this again does not
                    // duplicate layouts.
                    for (int index = 0; index < tagsFullList.Count; index++)
                    {
                        string name = tagsFullList[index];
                        if (!((App)Application.Current).LytMngr.IsLayoutAvailable(name, logicalPath))
                        {
                            LYT.LYT_DynamicLayout dlyt = new LYT.LYT_DynamicLayout();
                            dlyt.Name = name;
                            dlyt.LogicalPath = logicalPath;
                            dlyt.Grid.Type = CMN.GridType.VR_GT_3x3;
                            dlyt.Grid.SetGridSize(dlyt.Grid.Type);
                            dlyt.MatchFlag = CMN.DynamicLytCondType.ALL;
                            dlyt.TimeoutFlag = true;
                            dlyt.Duration = 30;

                            CMN.DynamicLytRule rule = new CMN.DynamicLytRule();
                            rule.Prop = "Tags";
                            rule.Oper = "is";
                            rule.Criteria = tagsList[index];
                            dlyt.RuleList.Add(rule);

                            ((App)Application.Current).LytMngr.SaveLayout(dlyt);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Renames a keyword in the rules of dynamic layouts that are already open, so they keep
        /// matching after the rename. An empty new name leaves them unchanged.
        /// </summary>
        private void UpdateActiveTagBasedDynamicLayouts(string oldKeywordName, string newKeywordName, string ssgId)
        {
            if (!string.IsNullOrEmpty(newKeywordName))
            {
                foreach (CMN.ActiveLayout activeLayout in m_activeLytList)
                {
                    // Only dynamic layouts have rule lists; other open layouts are skipped.
                    if (activeLayout.Type == (int)CMN.ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC)
                    {
                        LYT.LYT_DynamicLayout activeLYT = (LYT.LYT_DynamicLayout)activeLayout.Layout;
                        for (int i = 0; i < activeLYT.RuleList.Count; ++i)
                        {
                            CMN.DynamicLytRule dRule = activeLYT.RuleList[i];
                            // Only "Tags" rules whose criteria equal the old name exactly are
                            // changed.
                            if (dRule.Prop == "Tags" && dRule.Criteria == oldKeywordName)
                            {
                                dRule.Criteria = newKeywordName;
                                // Removing and reinserting at i writes the updated rule back at
                                // the same index, so rule order is kept and the loop does not skip
                                // any entry.
                                activeLYT.RuleList.RemoveAt(i);
                                activeLYT.RuleList.Insert(i, dRule);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Passes a selection change on: the count callback first, then the view's selected list,
        /// then the state listeners, so listeners see the updated list.
        /// </summary>
        public void NotifyVWSelectedState(string ssgId, string camId, bool isSelected)
        {
            int selCount = GetSelVWCount();
            if (VWSelectedCount != null)
            {
                VWSelectedCount(selCount);
            }

            // With nothing selected the view's selected window record is reset before the list
            // update.
            if (selCount == 0)
            {
                m_srcCurView.ResetSelectedVW();
            }

            if (m_srcCurView != null)
            {
                m_srcCurView.UpdateSelectedVWList(ssgId, camId, isSelected);
            }

            if (VWSelectedState != null)
            {
                VWSelectedState();
            }
        }

        /// <summary>
        /// Passes a window's date and time to the single registered callback; RegisterVWDateTime
        /// must be called first, since invoking a null delegate throws.
        /// </summary>
        public void NotifyVWDataTime(DateTime dateTime)
        {
            VWDateTime(dateTime);
        }

        #region Event Registration

        /// <summary>
        /// Several listeners can subscribe; each is added to the multicast delegate.
        /// </summary>
        public void RegisterForVWSelectedState(VWSelectedStateCallback callback)
        {
            VWSelectedState += callback;
        }

        public void UnregisterForVWSelectedState(VWSelectedStateCallback callback)
        {
            if (VWSelectedState != null)
            {
                VWSelectedState -= callback;
            }
        }

        public void RegisterForSelectedVWCount(VWSelectedCountCallback callback)
        {
            // Assignment replaces any earlier callback, so only the most recent one is called.
            VWSelectedCount = callback;
        }

        #endregion

        #region Event Registrations

        public void RegisterVWDateTime(VWDateTimeCallback callback)
        {
            // Assignment replaces any earlier callback; NotifyVWDataTime calls only this one.
            VWDateTime = callback;
        }

        #endregion
    }
    #endregion
}
