/*
 * Handles mouse editing of a video window's place in the layout grid, and the drag-to-move
 * pan-tilt gesture inside a window. While the pointer moves, UpdateMovedVideoWindow and
 * UpdateResizedVideoWindow compute a candidate margin and size from the pointer's travel since
 * m_prevGridPoint and draw only a rubberband preview. UpdateVwMouseLeftButtonUp then reads that
 * rubberband back, snaps it through GetCorrectSizeMargin and commits the margin and size; the
 * current cursor tells it whether the gesture was a move or a resize. The mouse-down helpers
 * handle a Ctrl+click on selection, a double-click that asks for camera control, and a click on
 * the icon that opens the context menu. ProcessDragToMoveMode clips the drag vector to the window,
 * caps it at half the window size, draws an arrow and a start icon, and passes the result on for
 * pan-tilt control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using CMN = ViewerComm.CMN;

using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Viewer
{ 
    /// <summary>
    /// Interaction logic for VideoWindowFrameworkElement.xaml
    /// </summary>
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, System.IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        #region ChangeVideoWindow UI (Drag, Resize)
        /// <summary>
        /// It updates the moved video window when it is over the grid.
        /// The video window is moved within the grid area.
        /// </summary>
        /// <param name="location">New margin of the video window</param>
        /// <param name="thick">The margin of video window</param>
        /// <param name="objVW">The video window will be updated.</param>
        private void UpdateMovedVideoWindow(VideoWindowFrameworkElement objVW, Point location, ref Thickness thick)
        {
            // thick starts at the pointer's grid location. The next steps subtract the grab offset
            // (m_prevGridPoint minus the window's margin) so the window keeps the same grip.
            // Example: Margin.Left 100 and grabbed at grid X 130 gives an offset of 30, so a
            // pointer at X 200 yields Left 170.
            thick.Top = location.Y;
            thick.Left = location.X;

            // If subtracting the grab offset would put the edge above or left of the grid origin,
            // the edge is pinned at 0 instead of going negative.
            if (thick.Top - (m_prevGridPoint.Y - objVW.Margin.Top) >= 0)
                thick.Top -= (m_prevGridPoint.Y - objVW.Margin.Top);
            else
                thick.Top = 0;
            if (thick.Left - (m_prevGridPoint.X - objVW.Margin.Left) >= 0)
                thick.Left -= (m_prevGridPoint.X - objVW.Margin.Left);
            else
                thick.Left = 0;

            // When the pointer's horizontal travel, added to the value from
            // GetLeftmostVideoWindow, would fall below zero, Left is instead set from this
            // window's margin minus that value. This happens only when that value is not this
            // window's own left margin.
            if (GetLeftmostVideoWindow() + (location.X - m_prevGridPoint.X) < 0)
            {
                if (GetLeftmostVideoWindow() != objVW.Margin.Left)
                    thick.Left = objVW.Margin.Left - GetLeftmostVideoWindow();
            }

            // Vertical counterpart of the check above, using GetTopmostVideoWindow and the
            // pointer's vertical travel.
            if (GetTopmostVideoWindow() + (location.Y - m_prevGridPoint.Y) < 0)
            {
                if (GetTopmostVideoWindow() != objVW.Margin.Top)
                    thick.Top = objVW.Margin.Top - GetTopmostVideoWindow();
            }

            // Only the preview moves: the rubberband is drawn in the window's parent grid with the
            // window's current width and height. The window itself keeps its margin until the
            // mouse-up handler commits it.
            ViewerUIUtilities.DrawRubberband((Grid)(objVW.Parent), thick, objVW.Width,
                objVW.Height, objVW.VideoWindowId);
            // In callout mode a matching callout rubberband is drawn with the same margin and
            // size, so both previews move together.
            if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DrawCalloutRubberband(objVW, thick,
                    objVW.Width, objVW.Height);
        }

        /// <summary>
        /// It updates resized video window when it is over the grid. 
        /// The video window is resized within the grid area.
        /// </summary>
        /// <param name="location">New point of the video window</param>
        /// <param name="thick">The margin of video window</param>
        /// <param name="objVW">The video window will be updated.</param>
        private void UpdateResizedVideoWindow(VideoWindowFrameworkElement objVW, Point location, ref Thickness thick)
        {
            // w and h stay 0 if the press point (m_prevVWPoint) was not within m_resizeOffset of a
            // corner. The drawing at the end then uses a zero size.
            double w = 0, h = 0;

            // The corner being dragged is picked from where the press landed inside the window,
            // tested in this order: bottom-right, top-left, top-right, bottom-left. For
            // bottom-right the size grows with the pointer's travel and the top-left corner stays
            // fixed.
            if (m_prevVWPoint.X >= this.Width - m_resizeOffset &&
                m_prevVWPoint.Y >= this.Height - m_resizeOffset)
            {
                w = objVW.Width + (location.X - m_prevGridPoint.X);
                h = objVW.Height + (location.Y - m_prevGridPoint.Y);

                AdjustOutlineWidthHeight(objVW, ref w, ref h);

                // A negative w or h means the pointer crossed the fixed opposite edge. The margin
                // shifts by that negative amount so the preview flips to the other side, and
                // Math.Abs below supplies its size. Example: Width 100, dragged 130 to the left,
                // gives w -30, so Left moves 30 to the left.
                if (w < 0 && h < 0)
                {
                    thick.Top += h;
                    thick.Left += w;
                }
                else if (w < 0)
                {
                    thick.Left += w;
                }
                else if (h < 0)
                {
                    thick.Top += h;
                }
            }
            else if (m_prevVWPoint.X <= m_resizeOffset &&
                m_prevVWPoint.Y <= m_resizeOffset)
            {
                // Top-left corner: the travel is subtracted because dragging up or left enlarges
                // the window. The margin then moves by the size change so the bottom-right corner
                // stays put. Example: Width 100 and Left 50, with the pointer 20 to the right,
                // gives w 80 and Left 70.
                w = objVW.Width - (location.X - m_prevGridPoint.X);
                h = objVW.Height - (location.Y - m_prevGridPoint.Y);

                AdjustOutlineWidthHeight(objVW, ref w, ref h);

                if (w >= 0 && h >= 0)
                {
                    thick.Top += (objVW.Height - h);
                    thick.Left += (objVW.Width - w);
                }
                else
                    if (w < 0 && h < 0)
                    {
                        thick.Top += objVW.Height;
                        thick.Left += objVW.Width;
                    }
                    else
                        if (w > 0 && h < 0)
                        {
                            thick.Top += objVW.Height;
                            thick.Left += (objVW.Width - w);
                        }
                        else
                            if (w < 0 && h > 0)
                            {
                                thick.Top += (objVW.Height - h);
                                thick.Left += objVW.Width;
                            }
            }
            else
            {
                // Top-right corner: width grows to the right and height grows upward. Normally
                // only Top moves; once w goes negative, the preview extends left of the old left
                // edge by |w|.
                if (m_prevVWPoint.X >= this.Width - m_resizeOffset &&
                    m_prevVWPoint.Y <= m_resizeOffset)
                {
                    w = objVW.Width + (location.X - m_prevGridPoint.X);
                    h = objVW.Height - (location.Y - m_prevGridPoint.Y);

                    AdjustOutlineWidthHeight(objVW, ref w, ref h);

                    if (w >= 0 && h >= 0)
                        thick.Top += (objVW.Height - h);
                    else
                        if (w < 0 && h < 0)
                        {
                            thick.Top += objVW.Height;
                            thick.Left -= Math.Abs(w);
                        }
                        else
                            if (w < 0 && h > 0)
                            {
                                thick.Top += (objVW.Height - Math.Abs(h));
                                thick.Left -= Math.Abs(w);
                            }
                            else
                                if (w > 0 && h < 0)
                                {
                                    thick.Top += objVW.Height;
                                }
                }
                else
                {
                    // Bottom-left corner, mirroring the top-right case: height grows downward and
                    // width grows to the left. Left moves with the width change, and Top moves
                    // only when h is negative.
                    if (m_prevVWPoint.Y >= this.Height - m_resizeOffset &&
                        m_prevVWPoint.X <= m_resizeOffset)
                    {
                        w = objVW.Width - (location.X - m_prevGridPoint.X);
                        h = objVW.Height + (location.Y - m_prevGridPoint.Y);

                        AdjustOutlineWidthHeight(objVW, ref w, ref h);

                        if (w >= 0 && h >= 0)
                            thick.Left += (objVW.Width - Math.Abs(w));
                        else
                            if (w < 0 && h < 0)
                            {
                                thick.Top += h;
                                thick.Left += objVW.Width;
                            }
                            else
                                if (w > 0 && h < 0)
                                {
                                    thick.Top += h;
                                    thick.Left += (objVW.Width - Math.Abs(w));
                                }
                                else
                                    if (w < 0 && h > 0)
                                    {
                                        thick.Left += objVW.Width;
                                    }
                    }
                }
            }

            // Only magnitudes are drawn; any flip across the fixed edge has already been folded
            // into thick.
            w = Math.Abs(w);
            h = Math.Abs(h);

            // No rubberband is drawn for this mouse move if the computed margin lies above or left
            // of the grid origin.
            if (thick.Top >= 0 && thick.Left >= 0)
            {
                // Unlike the move preview, the resize preview is drawn in the current view's
                // content grid rather than in objVW.Parent.
                ViewerUIUtilities.DrawRubberband(
                    (Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content, thick, w, h,
                    objVW.VideoWindowId);
                if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                    ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DrawCalloutRubberband(objVW, thick, w,
                        h);
            }
        }

        /// <summary>
        /// It updates the video window in MouseLeftButtonUp. 
        /// </summary>
        /// <param name="layout">LYT_Layout</param>
        /// <param name="objVW">The video window</param>
        /// <param name="isModified">Set to true when the position or size of the video window changed.</param>
        private void UpdateVwMouseLeftButtonUp(LYT.LYT_Layout layout, VideoWindowFrameworkElement objVW, ref bool isModified)
        {
            // The rubberband is looked up in controlGridTabLayout by window id. If none exists,
            // nothing is committed and isModified keeps its incoming value.
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            System.Windows.Shapes.Rectangle rubberband = ViewerUIUtilities.GetRubberband(
                layoutUIMngr.SrcCurView.controlGridTabLayout, objVW.VideoWindowId);
            double ratio = 0;

            if (rubberband != null)
            {
                Thickness newMargin = rubberband.Margin;
                double newWidth, newHeight, actualWidth, actualHeight;

                // The cursor set during the drag tells the gesture: the hand cursor means a move,
                // and SizeNWSE or SizeNESW means a corner resize.
                if (this.Cursor == m_handCursor)
                {
                    // isModified is only ever set to true here, never cleared. A caller passing
                    // true therefore forces the commit path even when the margin is unchanged.
                    if (!objVW.Margin.Equals(newMargin))
                        isModified = true;

                    if (isModified == true)
                    {
                        newWidth = objVW.Width;
                        newHeight = objVW.Height;

                        // Snapping runs only for a grid with a non-zero size. A SQUARE grid keeps
                        // the window's own aspect ratio; any other grid uses the cell's ratio.
                        // Example: a 40x30 cell gives ratio 0.75.
                        if (layout.Grid.Size.Width != 0 && layout.Grid.Size.Height != 0)
                        {
                            if (layout.Grid.Type == CMN.GridType.SQUARE)
                                ratio = newHeight / newWidth;
                            else
                                ratio = layout.Grid.Size.Height / (double)layout.Grid.Size.Width;
                            this.GetCorrectSizeMargin(layout.Grid.Size, ratio, ref newMargin,
                                ref newWidth, ref newHeight);
                        }

                        // The margin is applied before the callout redraw and the bring-to-front,
                        // so both of those see the new position.
                        objVW.Margin = newMargin;
                        if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                        {
                            layoutUIMngr.ReDrawCallout(objVW, false);
                            layoutUIMngr.BringCalloutToFront(objVW, true);
                        }

                        layoutUIMngr.SrcCurView.BringVWToFront(objVW);

                        // A zero size, such as one left by the snapping call, is replaced by one
                        // grid cell, so the window never collapses.
                        if (newWidth == 0)
                            newWidth = layout.Grid.Size.Width;
                        if (newHeight == 0)
                            newHeight = layout.Grid.Size.Height;

                        objVW.Width = newWidth;
                        objVW.Height = newHeight;
                    }

                    // In the move case the rubberband is removed whether or not anything changed.
                    ViewerUIUtilities.DeleteRubberband(
                        (Grid)layoutUIMngr.SrcCurView.Content, objVW.VideoWindowId);
                }
                else if (this.Cursor == Cursors.SizeNWSE || this.Cursor == Cursors.SizeNESW)
                {
                    // A resize is detected by comparing the rendered ActualWidth and ActualHeight
                    // of the rubberband and of the window.
                    if ((rubberband.ActualWidth != objVW.ActualWidth) ||
                        (rubberband.ActualHeight != objVW.ActualHeight))
                        isModified = true;

                    if (isModified == true)
                    {
                        actualWidth = rubberband.ActualWidth;
                        actualHeight = rubberband.ActualHeight;

                        if (layout.Grid.Size.Width != 0 && layout.Grid.Size.Height != 0)
                        {
                            // For a SQUARE grid the ratio comes from the window's size before the
                            // resize, not from the rubberband.
                            if (layout.Grid.Type == CMN.GridType.SQUARE)
                                ratio = objVW.Height / objVW.Width;
                            else
                                ratio = layout.Grid.Size.Height / (double)layout.Grid.Size.Width;
                            // Bottom-right resize: the top-left corner was fixed throughout, so
                            // the rubberband margin can be snapped directly.
                            if (m_prevVWPoint.X >= this.Width - m_resizeOffset &&
                                m_prevVWPoint.Y >= this.Height - m_resizeOffset)
                            {
                                this.GetCorrectSizeMargin(layout.Grid.Size, ratio, ref newMargin,
                                    ref actualWidth, ref actualHeight);
                            }
                            else if (m_prevVWPoint.X <= m_resizeOffset &&
                                m_prevVWPoint.Y <= m_resizeOffset)
                            {
                                // Top-left resize ending smaller than one cell in either
                                // dimension: unless an edge already sits on the old bottom-right
                                // corner, the margin is reset so a one-cell window ends at that
                                // corner. Example: Left 100, Top 50, size 80x60 and a 20x20 cell
                                // give Left 160 and Top 90.
                                if ((actualWidth < layout.Grid.Size.Width) ||
                                    (actualHeight < layout.Grid.Size.Height))
                                {
                                    if (newMargin.Top != (objVW.Margin.Top + objVW.Height))
                                    {
                                        if (newMargin.Left != (objVW.Margin.Left + objVW.Width))
                                        {
                                            newMargin = objVW.Margin;
                                            newMargin.Top += objVW.Height;
                                            newMargin.Top -= layout.Grid.Size.Height;
                                            newMargin.Left += objVW.Width;
                                            newMargin.Left -= layout.Grid.Size.Width;
                                        }
                                    }
                                }

                                this.GetCorrectSizeMargin(layout.Grid.Size, ratio, ref newMargin,
                                    ref actualWidth, ref actualHeight);

                                // If snapping leaves a zero size and the margin sits exactly on
                                // the anchored corner, the gesture is dropped. Both rubberbands
                                // are removed and the method returns early: the window keeps its
                                // old margin and size, AutoAdjustLayoutGridSize is not called, and
                                // isModified is already true.
                                if (actualWidth == 0 || actualHeight == 0)
                                {
                                    if (newMargin.Top == (objVW.Margin.Top + objVW.Height))
                                    {
                                        if (newMargin.Left == (objVW.Margin.Left + objVW.Width))
                                        {
                                            ViewerUIUtilities.DeleteRubberband(
                                              (Grid)layoutUIMngr.SrcCurView.Content, objVW.VideoWindowId);
                                            if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                                                layoutUIMngr.DeleteCalloutRubberband(objVW);
                                            return;
                                        }
                                    }
                                }
                            }
                            else if (m_prevVWPoint.X >= this.Width - m_resizeOffset &&
                                m_prevVWPoint.Y <= m_resizeOffset)
                            {
                                // Top-right resize: the bottom-left corner is the anchor. Top is
                                // moved back to fit one cell above the old bottom edge only when
                                // Left has not moved.
                                if ((actualWidth < layout.Grid.Size.Width) ||
                                    (actualHeight < layout.Grid.Size.Height))
                                {
                                    if (newMargin.Top < (objVW.Margin.Top + objVW.Height))
                                    {
                                        if (newMargin.Left == objVW.Margin.Left)
                                        {
                                            newMargin = objVW.Margin;
                                            newMargin.Top += objVW.Height;
                                            newMargin.Top -= layout.Grid.Size.Height;
                                        }
                                    }
                                }

                                this.GetCorrectSizeMargin(layout.Grid.Size, ratio, ref newMargin,
                                    ref actualWidth, ref actualHeight);

                                // As in the top-left case, a zero-size result that lands on the
                                // anchor abandons the resize and returns early.
                                if (actualWidth == 0 || actualHeight == 0)
                                {
                                    if (newMargin.Top == (objVW.Margin.Top + objVW.Height))
                                    {
                                        if (newMargin.Left == objVW.Margin.Left)
                                        {
                                            ViewerUIUtilities.DeleteRubberband(
                                              (Grid)layoutUIMngr.SrcCurView.Content, objVW.VideoWindowId);
                                            if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                                                layoutUIMngr.DeleteCalloutRubberband(objVW);
                                            return;
                                        }
                                    }
                                }
                            }
                            else if (m_prevVWPoint.Y >= this.Height - m_resizeOffset &&
                                m_prevVWPoint.X <= m_resizeOffset)
                            {
                                // Bottom-left resize: the top-right corner is the anchor. Left is
                                // reset so one cell ends at the old right edge, but only when Top
                                // has not moved.
                                if ((actualWidth < layout.Grid.Size.Width) ||
                                    (actualHeight < layout.Grid.Size.Height))
                                {
                                    if (newMargin.Top == objVW.Margin.Top)
                                    {
                                        if (newMargin.Left < (objVW.Margin.Left + objVW.Width))
                                        {
                                            newMargin = objVW.Margin;
                                            newMargin.Left += objVW.Width;
                                            newMargin.Left -= layout.Grid.Size.Width;
                                        }
                                    }
                                }

                                this.GetCorrectSizeMargin(layout.Grid.Size, ratio, ref newMargin,
                                    ref actualWidth, ref actualHeight);

                                if (actualWidth == 0 || actualHeight == 0)
                                {
                                    if (newMargin.Top == objVW.Margin.Top)
                                    {
                                        if (newMargin.Left == (objVW.Margin.Left + objVW.Width))
                                        {
                                            ViewerUIUtilities.DeleteRubberband(
                                                (Grid)layoutUIMngr.SrcCurView.Content, objVW.VideoWindowId);
                                            if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                                                layoutUIMngr.DeleteCalloutRubberband(objVW);
                                            return;
                                        }
                                    }
                                }
                            }

                            // Any size still zero after snapping falls back to one grid cell.
                            if (actualWidth == 0)
                                actualWidth = layout.Grid.Size.Width;
                            if (actualHeight == 0)
                                actualHeight = layout.Grid.Size.Height;
                        }
                        // The final margin and size are applied through
                        // AdjustVideoWindowHeightWidth, which receives objVW by ref.
                        AdjustVideoWindowHeightWidth(newMargin, actualWidth, actualHeight,
                            ref objVW);
                    }
                    else
                        ViewerUIUtilities.DeleteRubberband(
                            (Grid)layoutUIMngr.SrcCurView.Content, objVW.VideoWindowId);
                }

                // The callout rubberband is removed after either gesture, including one that
                // changed nothing.
                if (objVW.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                    layoutUIMngr.DeleteCalloutRubberband(objVW);

                // Runs whenever a rubberband was found, even when isModified stays false.
                layoutUIMngr.AutoAdjustLayoutGridSize();
            }

        }


        /// <summary>
        /// Ctrl+click toggles selection. Deselecting also stops this window's audio and reorders
        /// the z-order of the video windows. Selecting makes this window join the play mode of the
        /// windows already selected.
        /// </summary>
        private void UpdateVwMouseLeftButtonDownCtrl()
        {
            // invoke event directly, instead of give handling to grid
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            LayoutUIMngr layoutUIMngr = mainWindow.LytUIMngr;

            //- change selection state
            if (IsSelected)//toggle the selection state
            {
                DeselectVideoWindow();
                layoutUIMngr.StopAudioOfVW(this);
				layoutUIMngr.SetVideoWindowsZOrder();
            }
            else
            {
                // Selection happens only when the current view holds video windows. If the
                // grandparent of this element (the parent Grid's parent) is not a
                // LayoutScrollViewer, the click does nothing.
                if (layoutUIMngr.SrcCurView.VideoWindows.Count > 0)
                {
                    LayoutScrollViewer VWTabContainer = ((Grid)(this.Parent)).Parent as LayoutScrollViewer;

                    Boolean isLive = false;
                    DateTime refTime = new DateTime();
                    bool isPlaying = false;
                    VVM.PlaybackRate playRate = VVM.PlaybackRate.Normal;


                    if (VWTabContainer != null)
                    {
                        // check any selected video window
                        // bring detected play mode if there are other selected video windows
                        Collection<VideoWindowFrameworkElement> collVW =
                            new Collection<VideoWindowFrameworkElement>();
                        // If other windows are selected, their live or playback state, reference
                        // time, playing flag and rate are read. Otherwise this window is selected
                        // alone, brought to front and the method returns without changing its
                        // mode.
                        if (VWTabContainer.HasSelectedVW())
                        {
                            VWTabContainer.GetSelectedVWInfo(
                                ref isLive, ref refTime, ref isPlaying, ref playRate);
                        }
                        else
                        {
                            SelectVideoWindow();
                            if (Audio.HasInstance())
                                Audio.GetInstance().UpdateAudioUI();
                            layoutUIMngr.SrcCurView.BringVWToFront(
                                this);
                            layoutUIMngr.InsertSelectedVWInFront(VideoWindowId);
                            return;
                        }

                        // set play mode for the "same" video windows
                        foreach (VideoWindowFrameworkElement vw in VWTabContainer.VideoWindows)
                        {
                            // The loop covers the windows already selected plus this one, which is
                            // not yet flagged as selected. In live mode only windows not yet live
                            // are switched over. In playback mode each window stops live video,
                            // and those accepted by SetToStartPlayback are collected for a joint
                            // start.
                            if (vw.IsSelected || vw == this)
                            {
                                // If the windows already selected are live, this one joins them
                                // in live mode; otherwise it joins their playback.
                                if (isLive)//switch to live mode
                                {
                                    if (!(vw.IsLive))
                                    {
                                        vw.StopPlaybackVideo();
                                        vw.StartLiveVideo();
                                    }
                                }
                                else//playback
                                {
                                    vw.StopLiveVideo();
                                    if (vw.SetToStartPlayback(refTime, playRate))
                                        collVW.Add(vw);
                                }
                            }
                        }

                        // The window is marked selected only after every affected window has been
                        // aligned to the shared mode.
                        SelectVideoWindow();
                        if (Audio.HasInstance())
                            Audio.GetInstance().UpdateAudioUI();
                        layoutUIMngr.SrcCurView.BringVWToFront(
                            this);
                        layoutUIMngr.InsertSelectedVWInFront(VideoWindowId);


                        // if there are multiple video windows in playback mode, issue synchronized playback command.
                        if (collVW.Count > 1)
                        {
                            // The reference time goes to StartPlaybackMultiple as UTC, while the
                            // windows' CurrentDateTime below gets refTime unconverted.
                            layoutUIMngr.StartPlaybackMultiple(collVW, refTime.ToUniversalTime(), playRate, isPlaying);
                            //update states even no video returned due to playback   
                            if (!isPlaying)
                            {
                                foreach (VideoWindowFrameworkElement vw in collVW)
                                {
                                    vw.IsPlaying = false;
                                    vw.CurrentDateTime = refTime;
                                }
                                mainWindow.TimelineUI.GetTimelineUI().ShowPlayButton();
                            }
                        }

                    }
                }
            }
        }


        private void UpdateVwMouseLeftButtonDownDoubleClick()
        {
            // A double-click asks for camera control only when all of these hold: control is not
            // already held, the user has Control permission, the camera server is enabled, the
            // camera is connected, the window is live, exactly one window is selected, and live
            // video has started.
            if (!m_videoMngr.HasCameraControl(m_ssgId, m_camId) &&
                VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) &&
                VCM.VCM_ConfigMngr.GetInstance().IsCamServerEnabled(m_ssgId, m_camId) &&
                m_videoMngr.IsConnected(m_ssgId, m_camId) && m_isLive &&
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 &&
                IsLiveVideoStarted)
            {
                // The menu handler is called directly with null sender and arguments.
                OnGetCamControlClicked(null, null);
            }

        }

        /// <summary>
        /// A click on the icon opens the window's context menu. OnContextMenuOpening is run with
        /// null arguments before IsOpen is set, so the handler runs first for a menu opened this
        /// way.
        /// </summary>
        private void UpdateVwMouseLeftButtonDownIcon()
        {
            OnContextMenuOpening(null, null);
            controlContextMenuVW.IsOpen = true;
        }
        #endregion

        #region Drag to move
        /// <summary>
        /// Get the x value of the intercept from the start drag point and the current point.
        /// The start drag point is the same with the pointer drag to move point.
        /// </summary>
        /// <param name="currentPoint">The current point</param>
        /// <param name="xValue">a given x-value </param>
        /// <returns>The x value of the intercept from the start drag point and the current point</returns>
        private double GetXIntercept(Point currentPoint, double xValue)
        {
            // Returns the Y value at which the line through m_startDragToMovePoint and
            // currentPoint crosses the vertical line x = xValue. Example: start (50,50) and
            // current (150,100) give slope 0.5, so xValue 0 yields 25.
            double deltaY, deltaX;
            double slope;

            deltaY = currentPoint.Y - m_startDragToMovePoint.Y;
            // Deltas smaller than 0.001 in magnitude are replaced by ±0.001, and an exact zero
            // becomes +0.001. This keeps the division finite and the slope non-zero.
            if (Math.Abs(deltaY) < 0.001)
            {
                if (deltaY < 0.0)
                    deltaY = -0.001;
                else
                    deltaY = +0.001;
            }
            deltaX = currentPoint.X - m_startDragToMovePoint.X;
            if (Math.Abs(deltaX) < 0.001)
            {
                if (deltaX < 0.0)
                    deltaX = -0.001;
                else
                    deltaX = +0.001;
            }
            slope = deltaY / deltaX;

            return slope * ((xValue) - m_startDragToMovePoint.X) + m_startDragToMovePoint.Y;
        }

        /// <summary>
        /// Get the y value of the intercept from the start drag point and the current point.
        /// The start drag point is the same with the pointer drag to move point.
        /// </summary>
        /// <param name="currentPoint">The current point</param>
        /// <param name="yValue">a given y-value </param>
        /// <returns>The y value of the intercept from the start drag point and the current point</returns>
        private double GetYIntercept(Point currentPoint, double yValue)
        {
            // Returns the X value at which the same line crosses the horizontal line y = yValue.
            // Example: start (50,50) and current (150,100) give slope 0.5, so yValue 0 yields
            // (0-50)/0.5+50 = -50.
            double deltaY, deltaX;
            double slope;

            deltaY = currentPoint.Y - m_startDragToMovePoint.Y;
            // The slope is a divisor here, so the deltaY clamp keeps it from being zero.
            if (Math.Abs(deltaY) < 0.001)
            {
                if (deltaY < 0.0)
                    deltaY = -0.001;
                else
                    deltaY = +0.001;
            }
            deltaX = currentPoint.X - m_startDragToMovePoint.X;
            if (Math.Abs(deltaX) < 0.001)
            {
                if (deltaX < 0.0)
                    deltaX = -0.001;
                else
                    deltaX = +0.001;
            }
            slope = deltaY / deltaX;

            return ((yValue) - m_startDragToMovePoint.Y) / slope + m_startDragToMovePoint.X;
        }

        /// <summary>
        /// Gets the distance between two points.
        /// </summary>
        /// <param name="updatedCurrentPoint">The updated current point</param>
        /// <param name="previousCurrentPoint">The previous current point</param>
        /// <returns>The distance from current point</returns>
        private double GetDistanceFromCurrentPoint(Point updatedCurrentPoint, Point previousCurrentPoint)
        {
            // Plain Euclidean distance, used to pick the border crossing nearest to the pointer.
            return Math.Sqrt((updatedCurrentPoint.X - previousCurrentPoint.X) * (updatedCurrentPoint.X - previousCurrentPoint.X) +
                (updatedCurrentPoint.Y - previousCurrentPoint.Y) * (updatedCurrentPoint.Y - previousCurrentPoint.Y));
        }

        /// <summary>
        /// Determines whether the point is within the video window.
        /// </summary>
        /// <param name="currentPoint">The point to check the area where it is in.</param>
        /// <returns>boolean</returns>
        private bool IsWithinVideoWindow(Point currentPoint)
        {
            // Bounds are inclusive, so a crossing lying exactly on an edge (X of 0 or Width, Y of
            // 0 or Height) counts as inside.
            return ((currentPoint.X >= 0.0) && (currentPoint.X <= this.Width) &&
                    (currentPoint.Y >= 0) && (currentPoint.Y <= this.Height) );
        }


        /// <summary>
        /// Modified the drag to move mode with considering the Pan-Tilt speed.
        /// </summary>
        private void ProcessDragToMoveMode()
        {
            // Half the window's width and height is the largest travel honored on each axis. Those
            // halves are also passed to GetArrowLengthPercent as the reference lengths.
            double ptzHandledMaxPixelX = this.Width / 2.0;
            double ptzHandledMaxPixelY = this.Height / 2.0;
            
            // The pointer position is taken relative to this element, the same frame as
            // m_startDragToMovePoint.
            Point currentDragToMovePoint =Mouse.GetPosition(this);

            double deltaX, deltaY;


            deltaX = m_startDragToMovePoint.X - currentDragToMovePoint.X;
            deltaY = m_startDragToMovePoint.Y - currentDragToMovePoint.Y;

            // A dead zone of under 5 pixels on both axes stops drag control instead of sending a
            // tiny movement.
            if ((Math.Abs(deltaX) < 5.0) && (Math.Abs(deltaY) < 5.0))
            {
                StopDragToMoveControl();
                return;
            }

            // When the pointer is outside the window, it is replaced by the point where the line
            // from the start point to the pointer crosses the window border. Of up to four edge
            // crossings lying within the window, the one nearest the pointer wins. Example: a
            // 200x100 window, start (100,50) and pointer (300,50) give left (0,~50) at distance
            // 300 and right (200,~50) at distance 100, so the right edge wins.
            if (IsWithinVideoWindow(currentDragToMovePoint) == false)
            {
                //Slope y = mx + b í b = y í mx
                double yIntercept = 0;
                double xIntercept = 0;
                Point xPoint0, xPointLast;
                Point yPoint0, yPointLast;

                // (-1,-1) serves as a marker for "no crossing found yet"; prevPoint is never
                // changed, so comparing with it tests for that marker.
                Point point = new Point(-1, -1);
                Point prevPoint = new Point(-1, -1);

                //From currentDragToMovePoint to m_startDragToMovePoint (cursorpre and start)

                //lineEquation1: x = c;   y = m1 * x  + b
                //intercept of the line1 & the left line, c = 0
                yIntercept = GetXIntercept(currentDragToMovePoint, 0.0);
                xPoint0 = new Point(0.0, yIntercept);
                if (IsWithinVideoWindow(xPoint0))
                    point = xPoint0;

                //intercept of the line 1 & the right line, c = this.Width
                yIntercept = GetXIntercept(currentDragToMovePoint, this.Width);
                xPointLast = new Point(this.Width, yIntercept);
                if (IsWithinVideoWindow(xPointLast))
                {
                    // The first crossing inside the window is taken outright; a later crossing
                    // replaces it only if it is strictly closer to the pointer.
                    if (point != prevPoint && GetDistanceFromCurrentPoint(xPointLast, currentDragToMovePoint) <
                         GetDistanceFromCurrentPoint(point, currentDragToMovePoint))
                    {
                        point = xPointLast;
                    }
                    else if (point == prevPoint)
                    {
                        point = xPointLast;
                    }
                }

                //lineEquation2: y = c;   x = n * y  + b
                //intercept of the line2 & the top line, c = 0
                xIntercept = GetYIntercept(currentDragToMovePoint, 0.0);
                yPoint0 = new Point(xIntercept, 0.0);
                if (IsWithinVideoWindow(yPoint0))
                {
                    if (point != prevPoint && GetDistanceFromCurrentPoint(yPoint0, currentDragToMovePoint) <
                         GetDistanceFromCurrentPoint(point, currentDragToMovePoint))
                    {
                        point = yPoint0;
                    }
                    else if (point == prevPoint)
                    {
                        point = yPoint0;
                    }
                }
                //intercept of the line 2 & the bottom line, c = this.Height
                xIntercept = GetYIntercept(currentDragToMovePoint, this.Height);
                yPointLast = new Point(xIntercept, this.Height);
                if (IsWithinVideoWindow(yPointLast))
                {
                    if (point != prevPoint && GetDistanceFromCurrentPoint(yPointLast, currentDragToMovePoint) <
                         GetDistanceFromCurrentPoint(point, currentDragToMovePoint))
                    {
                        point = yPointLast;
                    }
                    else if (point == prevPoint)
                    {
                        point = yPointLast;
                    }
                }

                // If no crossing lies within the window, the unclipped pointer position is used.
                if (point != prevPoint)
                {
                   currentDragToMovePoint = point;
                }
            }

            // The deltas are recomputed after clipping, and the dead zone is checked again against
            // the clipped point.
            deltaX = m_startDragToMovePoint.X - currentDragToMovePoint.X;
            deltaY = m_startDragToMovePoint.Y - currentDragToMovePoint.Y;

            if ((Math.Abs(deltaX) < 5.0) && (Math.Abs(deltaY) < 5.0))
            {
                StopDragToMoveControl();
                return;
            }

            // A negative delta means the pointer is right of (or below) the start point. Each axis
            // is capped at half the window size from the start, then clamped into the window.
            // Example: Width 200, start X 150 and pointer X 10 give deltaX 140, which is over 100,
            // so X becomes 50.
            if (deltaX < 0.0)
            {
                if (Math.Abs(deltaX) > ptzHandledMaxPixelX) currentDragToMovePoint.X = m_startDragToMovePoint.X + ptzHandledMaxPixelX;
                if (this.Width < currentDragToMovePoint.X) currentDragToMovePoint.X = this.Width;
            }
            else
            {

                if (Math.Abs(deltaX) > ptzHandledMaxPixelX) currentDragToMovePoint.X = m_startDragToMovePoint.X - ptzHandledMaxPixelX;
                if (currentDragToMovePoint.X < 0.0) currentDragToMovePoint.X = 0.0;
            }

            if (deltaY < 0.0)
            {
                if (Math.Abs(deltaY) > ptzHandledMaxPixelY) currentDragToMovePoint.Y = m_startDragToMovePoint.Y + ptzHandledMaxPixelY;
                if (this.Height < currentDragToMovePoint.Y) currentDragToMovePoint.Y = this.Height;
            }
            else
            {
                if (Math.Abs(deltaY) > ptzHandledMaxPixelY) currentDragToMovePoint.Y = m_startDragToMovePoint.Y - ptzHandledMaxPixelY;
                if (currentDragToMovePoint.Y < 0.0) currentDragToMovePoint.Y = 0.0;
            }

            // On the first call of a drag, two visuals are created: the arrow and the start icon.
            // Each is inserted just before m_visBorder, so m_visualList ends up ordered arrow,
            // icons, border. The border's index is read again because the first insert shifted it
            // by one. Setting m_isDragToMove keeps later calls from creating them again.
            if (m_isDragToMove == false)
            {
                int VisualIdxBorder;
                VisualIdxBorder = m_visualList.IndexOf(m_visBorder);

                m_visDragToMoveArrow = new DrawingVisual();
                m_visualList.Insert(VisualIdxBorder, m_visDragToMoveArrow);
                AddVisual(m_visDragToMoveArrow);

                m_isDragToMove = true;

                VisualIdxBorder = m_visualList.IndexOf(m_visBorder);
                m_visIcons = new DrawingVisual();
                m_visualList.Insert(VisualIdxBorder, m_visIcons);
                AddVisual(m_visIcons);
            }


            if (m_visIcons != null)
            {
                // FindResource throws if the resource key is missing, so the icon resource must be
                // defined in the application's resources.
                ImageSource imageSource = ((Image)Application.Current.FindResource("ImageStartPointIconInVideoWindow")).Source;

                // The 16x16 icon is redrawn on every call, centered on the start point by
                // offsetting its origin by 8 pixels on each axis.
                Point origin = new Point(m_startDragToMovePoint.X - 8.0, m_startDragToMovePoint.Y - 8.0);
                DrawingContext dcIcons = m_visIcons.RenderOpen();
                dcIcons.DrawImage(imageSource, new Rect(origin, new Size(16.0, 16.0)));
                dcIcons.Close();
            }


            // The arrow is drawn to the clipped and capped point, so it never extends past the
            // window or beyond half its size.
            DrawDragToMoveArrow(currentDragToMovePoint.X, currentDragToMovePoint.Y);

            // The deltas are taken from the final point so the speed values below match the arrow
            // that was drawn.
            deltaX = m_startDragToMovePoint.X - currentDragToMovePoint.X;
            deltaY = m_startDragToMovePoint.Y - currentDragToMovePoint.Y;

            int dragToMoveLengthX;
            int dragToMoveLengthY;
            int arrowDirectionX;
            int arrowDirectionY;
            bool bSetDirection;

            // Each axis's travel is turned into a length measured against its half-size cap.
            // AdjustPTSpeedDragToMove receives both lengths, and its boolean result is passed to
            // PTZControlDragToMove as bSetDirection together with the raw deltas.
            dragToMoveLengthX = GetArrowLengthPercent(deltaX, ptzHandledMaxPixelX);
            dragToMoveLengthY = GetArrowLengthPercent(deltaY, ptzHandledMaxPixelY);
            bSetDirection = AdjustPTSpeedDragToMove(dragToMoveLengthX, dragToMoveLengthY);
            PTZControlDragToMove(deltaX, deltaY, dragToMoveLengthX, dragToMoveLengthY, bSetDirection);

        }
        #endregion
    }
}
