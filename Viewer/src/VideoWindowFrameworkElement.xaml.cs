/*
 * Implements mouse handling, resize redrawing, load and unload, audio/video sync, plugin settings
 * and construction for a single video window tile. A left-button press followed by moves either
 * drags or resizes every selected tile in the parent Grid, or starts a pan/tilt gesture
 * (drag-to-move or area zoom). The button-up handler then writes the new positions back to the
 * current layout and ends the gesture. The handlers share flags such as m_isMouseDown, m_isKeyUp,
 * m_isSelected and m_rect. Resizing redraws every visual layer against m_rect, and the load and
 * unload events start and stop live video. Playback sync works through a one-shot timer that
 * changes the playback rate and later hands control to OnAvSyncDurationElapsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Timers;
using System.Xml;

using CMN = ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : System.Windows.FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        /// <summary>
        /// Ends a press. It sets m_isKeyUp so OnMouseMove stops treating motion as a drag, may run
        /// PTZ centering, and releases the capture taken during the drag. For a tile inside a
        /// layout, it then commits the move or resize of each selected tile and finishes any
        /// drag-to-move or area-zoom gesture.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            Point pt = e.GetPosition(this);
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, pt);
            m_isKeyUp = true;

            // && binds tighter than ||, so this reads (hit && isVideoWindow && isSelected) ||
            // !isVideoWindow. A non-video-window element therefore always reaches
            // CheckVideoWindowSettings, even when hitResult is null.
            if (hitResult != null && m_isVideoWindow && m_isSelected || !m_isVideoWindow)
            {
                // Process the video window now that there is no mouse input.
                if (CheckVideoWindowSettings(hitResult))
                {
                    // Display +/- control, region outlining for PTZ/Area Zoom.
                    if (m_isPTControlCenter)
                    {
                        PTZControlCenter(pt);
                        // The flag is cleared so centering runs once for the press that set it.
                        m_isPTControlCenter = false;
                    }
                }
            }

            // Releases the capture that OnMouseMove takes with Mouse.Capture(this), so other
            // elements receive mouse input again. Clearing m_isMouseDown means later moves no
            // longer count as a drag.
            Mouse.Capture(null);
            m_isMouseDown = false;

            if (m_isVideoWindow)
            {
                // Update layout.
                bool bSaveLayout = false;

                LYT.LYT_Layout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout();
                if (layout != null && Parent != null)
                {
                    var layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                    var scrollViewer = layoutUIMngr.SrcCurView;

                    // Walks the selected ids from last to first. For each id, the inner loop finds
                    // the matching tile and breaks at the first match, so each selected id updates
                    // at most one tile. bSaveLayout is passed by ref, so any single update can
                    // flag the layout as changed.
                    for (int k = scrollViewer.SelVwIDs.Count - 1; k >= 0; --k)
                    {
                        foreach (VideoWindowFrameworkElement vw in scrollViewer.VideoWindows)
                        {
                            if (vw.VideoWindowId == scrollViewer.SelVwIDs[k])
                            {
                                UpdateVwMouseLeftButtonUp(layout, vw, ref bSaveLayout);
                                break;
                            }
                        }
                    }

                    // The layout is marked MODIFIED once, after all selected tiles are processed,
                    // not once per tile.
                    if (bSaveLayout)
                        layoutUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);

                    // With more than one tile selected, the camera control overlay is hidden from
                    // the parent Grid. With a single selection, it is shown or hidden only for
                    // live video, and the cursor is refreshed.
                    if (layoutUIMngr.GetSelVWCount() > 1)
                    {
                        Grid parentGrid = Parent as Grid;
                        LayoutUtilities.HideCameraControl(parentGrid);
                    }
                    else
                    {
                        if (m_isLive)
                        {
                            ShowHideCameraControl();
                        }
                        UpdateCursorIcon();
                    }

                    if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                    {
                        VVM.VideoFormatType formatType =
                            m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);

                        // Drag-to-move is only stopped for formats other than VF_H264_2, the same
                        // condition OnMouseMove uses before it starts the gesture. Area zoom first
                        // sends the zoom through PTZControlAreaZoom and only then stops the
                        // gesture.
                        if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.DragtoMove
                            && formatType != VVM.VideoFormatType.VF_H264_2)
                        {
                            StopDragToMoveControl();
                        }
                        else if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.AreaZoom)
                        {
                            PTZControlAreaZoom(); // Call PanTilt of VVM.
                            StopAreaZoomControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has three paths. A tile inside a Grid either drags, resizes or performs a PTZ gesture,
        /// or else refreshes its cursor. A PTZ viewer always shows the arrow. Any other element
        /// picks its cursor from whether the camera can be controlled.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_isVideoWindow && Parent != null)
            {
                Point pointSrc = e.GetPosition(Parent as Grid);
                // A drag step runs only while the left button is still down after this element's
                // own press, no context menu is open, the tile is selected, and no button-up has
                // arrived since.
                if (m_isMouseDown && e.LeftButton == MouseButtonState.Pressed && !m_isContextMenuOpened &&
                    m_isSelected && !m_isKeyUp)
                {
                    // The hit test uses m_prevVWPoint, not the current pointer position. If that
                    // point lands on the menu icon, or on the video with camera control held, and
                    // the cursor is not the hand, the event is consumed without capturing or
                    // moving anything.
                    var videoWindowElement = VisualTreeHelper.HitTest(this, m_prevVWPoint);
                    if (videoWindowElement != null)
                    {
                        if (((videoWindowElement.VisualHit == m_visVideo) && m_videoMngr.HasCameraControl(m_ssgId, m_camId)) ||
                            videoWindowElement.VisualHit == m_visMenuIcon)
                        {
                            if (Cursor != m_handCursor)
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }

                    // Capturing keeps move events coming even when the pointer leaves the tile,
                    // until OnMouseLeftButtonUp releases it.
                    Mouse.Capture(this);

                    LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

                    // A PTZ gesture needs all of these: no right button, camera control held, the
                    // Cross cursor, and Control permission for this camera. If any of them fails,
                    // the code falls through to the move/resize loop.
                    if (e.RightButton != MouseButtonState.Pressed && m_videoMngr.HasCameraControl(m_ssgId, m_camId) &&
                        Cursor == System.Windows.Input.Cursors.Cross && m_configMngr.HasPermissionForCamera
                        (m_ssgId, m_camId, VCM.VCM_PermissionType.Control))
                    {
                        VVM.VideoFormatType formatType =
                            m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);

                        if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.DragtoMove && formatType != VVM.VideoFormatType.VF_H264_2)
                        {
                            ProcessDragToMoveMode();
                            return;
                        }
                        else if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.AreaZoom)
                        {
                            ProcessAreaZoomMode();
                            return;
                        }
                    }

                    // Every selected VideoWindowFrameworkElement in the parent Grid is moved or
                    // resized, not only this one, so a multi-selection moves as a group. This
                    // tile's cursor decides the mode: hand means move, any other cursor means
                    // resize. Each tile's Margin is copied into a local and passed by ref to the
                    // update helper.
                    for (int i = 0; i < (Parent as Grid).Children.Count; i++)
                    {
                        VideoWindowFrameworkElement videoWindow = (Parent as Grid).Children[i] as VideoWindowFrameworkElement;
                        if (videoWindow != null)
                        {
                            if (videoWindow.IsSelected)
                            {
                                Thickness videoWindowMarginCurrentPos = new Thickness();
                                videoWindowMarginCurrentPos = videoWindow.Margin;

                                if (Cursor == m_handCursor)
                                {
                                    UpdateMovedVideoWindow(videoWindow, pointSrc, ref videoWindowMarginCurrentPos);
                                }
                                else
                                {
                                    UpdateResizedVideoWindow
                                        (videoWindow, pointSrc, ref videoWindowMarginCurrentPos);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When not dragging, the cursor is refreshed to match whatever part of the
                    // tile the pointer is over.
                    UpdateCursorIcon();
                }
            }
            else if (m_isViewerPTZ)
            {
                // PTZ View cannot pan tilt.
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
            {
                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                {
                    VVM.VideoFormatType formatType =
                        m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);

                    // The arrow is shown when the camera supports VF_H264_2 but is currently in
                    // another format. Otherwise the pan/tilt cursor comes from
                    // m_cameraSettingsNode.
                    if (formatType != VVM.VideoFormatType.VF_H264_2 &&
                        CSM.CSM_CameraSettingsMngr.GetInstance().
                                HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.VF_H264_2))
                    {
                        Cursor = System.Windows.Input.Cursors.Arrow; // Should not pan/tilt H.264 2.
                    }
                    else
                    {
                        Cursor = LayoutUtilities.UpdateCursorOnPanTilt(m_cameraSettingsNode);
                    }
                }
                else
                {
                    Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Record width and height, then check if aspect ratio is the same.
            double width = e.NewSize.Width;
            // Each layer is rebuilt against the new size only when it differs from m_rect. The
            // callout is redrawn on every call, before that comparison.
            double height = e.NewSize.Height;

            if (MenuItemCalloutModeInVideoWindow.IsChecked)
            {
                LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                layoutUIMngr.ReDrawCallout(this, true);
            }

            if (m_rect.Height != height || m_rect.Width != width)
            {
                if (m_isVideoWindow)
                {
                    // The inverse aspect ratio is height/width rounded to 5 decimals. For example,
                    // 640x480 gives 0.75 and 640x360 gives 0.5625. The rounding means tiny
                    // floating-point differences do not count as a shape change.
                    double newInvAspectRatio = Math.Round(height / width, 5);
                    if (newInvAspectRatio != m_vwInvAspectRatio)
                    {
                        var ptz = ViewerPTZ.GetInstance();

                        // When the image is cropped, a change of shape resets the zoom box, clears
                        // m_viewerPTZId to -1 and lowers the count of scaled windows, which ends
                        // the crop for this tile.
                        if (m_shouldCropImage)
                        {
                            SetZoomBoxPropertiesToDefault(false);

                            m_viewerPTZId = -1;

                            ViewerPTZ.DecrementScaledVWCount();
                        }

                        // Update the viewer PTZ control bar if the frame size changed.
                        if (m_isSelected && !String.IsNullOrEmpty(ptz.SsgID) && !String.IsNullOrEmpty(ptz.CamID) &&
                            String.Equals(ptz.SsgID, this.m_ssgId) && String.Equals(ptz.CamID, this.m_camId))
                        {
                            // The PTZ control bar is refreshed only when this tile is selected and
                            // shows the same ssg and camera ids the PTZ viewer holds.
                            ptz.UpdateViewerPTZUI(m_ssgId, m_camId);
                        }
                    }
                    // Stored even when unchanged, so the threshold below always uses the current
                    // ratio.
                    m_vwInvAspectRatio = newInvAspectRatio;
                    var vzBitmap = ((Image)Application.Current.FindResource("ImageZoomInIconInAreaZoom"))
                        .Source;
                    // The threshold is (6 + icon width) × (rounded icon height / rounded icon
                    // width) / inverse aspect ratio. With a 20x20 icon in a 640x480 tile: (6 + 20)
                    // × 1 / 0.75 ≈ 34.67.
                    m_areaZoomThreshold = 6 + vzBitmap.Width;
                    m_areaZoomThreshold *= (Math.Round(vzBitmap.Height) / Math.Round(vzBitmap.Width))
                        / m_vwInvAspectRatio;
                }
                // m_rect is updated only after the comparisons above, so the next SizeChanged
                // compares against this size.
                m_rect.Height = height;
                m_rect.Width = width;

                if (m_visVideo != null)
                {
                    // RenderOpen replaces the visual's previous drawing. The frame is fitted into
                    // m_rect by AdjustRectToMaintainAspectRatio, using m_writeBmp in cropped mode
                    // and m_imgSource otherwise. If the chosen bitmap is null, the video visual is
                    // left empty until the next frame.
                    using (DrawingContext dc = m_visVideo.RenderOpen())
                    {
                        // Redraw the new video image to fill m_rect.
                        if (m_shouldCropImage)
                        {
                            if (m_writeBmp != null)
                            {
                                var srcRect = new System.Windows.Rect(0, 0,
                                    (double)m_writeBmp.PixelWidth, (double)m_writeBmp.PixelHeight);
                                var vwRect = AdjustRectToMaintainAspectRatio(m_rect, srcRect);
                                dc.DrawImage(m_writeBmp, vwRect);
                            }
                        }
                        else
                        {
                            if (m_imgSource != null)
                            {
                                var srcRect = new System.Windows.Rect(0, 0,
                                    (double)m_imgSource.PixelWidth, (double)m_imgSource.PixelHeight);
                                var vwRect = AdjustRectToMaintainAspectRatio(m_rect, srcRect);
                                dc.DrawImage(m_imgSource, vwRect);
                            }
                        }
                    }
                }

                // The remaining layers are redrawn at the new size: blank image, background,
                // border, title bar, event indicator, then the live or playback overlay.
                DrawBlankVideoImage();

                if (m_visBackground != null)
                {
                    DrawBackground();
                }

                // The border will change its width according to the size of the videowindow.
                if (m_visBorder != null)
                {
                    var layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

                    //check if selected before re-drawing highlighted border
                    if (m_isSelected)
                    {
                        if (!MenuItemCalloutModeInVideoWindow.IsChecked)
                        {
                            DrawBorderSelected();
                        }
                        else
                        {
                            // In callout mode, a selected tile is brought to the front together
                            // with its callout and drawn with the plain border. m_isSelected is
                            // then set to true again, so the tile keeps its selection while
                            // showing the unselected border.
                            layoutUIMngr.BringCalloutToFront(this, true);
                            layoutUIMngr.SrcCurView.BringVWToFront(this);
                            DrawBorderUnselected();
                            m_isSelected = true;
                        }
                    }
                    else
                    {
                        // An unselected tile in callout mode also has its callout unfocused and is
                        // brought to the front.
                        DrawBorderUnselected();
                        if (MenuItemCalloutModeInVideoWindow.IsChecked)
                        {
                            layoutUIMngr.UnfocusCallout(this);
                            layoutUIMngr.SrcCurView.BringVWToFront(this);
                        }
                    }
                }

                if (m_visTitlebar != null)
                {
                    DrawTitlebar();
                }

                if (m_visEventIndicator != null)
                {
                    DrawEventPriorityIndicator(m_curFlashEventPriority);
                }

                // The time in the back of this playback mode indicator is adjusted
                // according to the vw width.
                if (m_isLive)
                {
                    ShowHideCameraControl();
                }
                else
                {
                    DrawPlaybackIndicator();
                }

                // The message and manual-recording overlays are redrawn only for non-PTZ tiles,
                // and only when their visual exists, their visibility flag is set and their text
                // object is present.
                if (!m_isViewerPTZ)
                {
                    // Draw the message of the video window.
                    // It was drawn at the OnVideoWindowLoaded() before, but sometimes it was overwritten.
                    if (m_visMessage != null && m_isMessageVisible && m_textVideoDisplayMessage != null)
                    {
                        DrawMessage(m_textVideoDisplayMessage.Text);
                    }

                    if (m_visManualRecordingMessage != null && m_isManualRecordingMsgVisible && m_textManualRecording != null)
                    {
                        DrawManualRecordingMessage(m_textManualRecording.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a PTZ viewer, and skips stream start-up when m_shouldLoadVW is false. A
        /// live tile starts its stream only if its ssg is in the connected list; otherwise it shows
        /// the disconnected message and disables menu items. The deferred message and the audio
        /// panel refresh run in every non-PTZ case.
        /// </summary>
        private void OnVideoWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (m_isViewerPTZ)
            {
                return;
            }
            else if (m_shouldLoadVW)
            {
                if (m_isLive)
                {
                    Collection<string> connectedSsgIds = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                    if (connectedSsgIds.Contains(m_ssgId))
                    {
                        if (m_textManualRecording != null)
                        {
                            DrawManualRecordingMessage(m_textManualRecording.Text);
                        }
                        StartLiveVideo();
                    }
                    else
                    {
                        DrawMessage((string)Application.Current.FindResource("VWSSGDisconnected"));
                        DisableMenuItems();
                    }

                    bool isCameraControlVisible = false;

                    // For the selected tile, the camera control panel is pointed at this camera.
                    // The panorama dialog is refreshed only when the camera is CONNECTED, the
                    // dialog is visible and the camera control panel is not.
                    // isCameraControlVisible stays false when no camera control instance exists.
                    if (m_isSelected)
                    {
                        if (CameraControl.HasInstance())
                        {
                            CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                            isCameraControlVisible = CameraControl.GetInstance().IsVisible;
                        }

                        if (m_videoMngr.GetCameraState(m_ssgId, m_camId) == VVM.State.CONNECTED && Panorama.IsDialogVisible()
                            && !isCameraControlVisible)
                        {
                            Panorama pano = Panorama.GetInstance(m_ssgId, m_camId);
                            pano.UpdatePanoramaUI(m_ssgId, m_camId);
                        }
                    }
                }

                if (m_isSelected)
                {
                    ViewerUIUtilities.UpdateMainWindowToolbarButtons();
                }
            }

            // Fix bug 58573
            // If DrawMessage is called before the video window is initialized,
            // it raises a null reference in OnLayoutupdated.
            // So call DrawMessage here when it's been initialized..
            if (!string.IsNullOrEmpty(m_message))
            {
                DrawMessage(m_message);
                // Cleared after drawing so the stored message is shown once and not redrawn on a
                // later Loaded.
                m_message = null;
            }

            // Fix bug 37505
            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
        }

        /// <summary>
        /// The counterpart to OnVideoWindowLoaded. A live, non-PTZ tile stops its stream when it
        /// leaves the tree, but only if the video manager still reports it connected.
        /// </summary>
        private void OnVideoWindowUnloaded(object sender, RoutedEventArgs e)
        {
            if (!m_isViewerPTZ && m_isLive)
            {
                bool isConnected = m_videoMngr.IsConnected(m_ssgId, m_camId);
                if (isConnected)
                {
                    StopLiveVideo();
                }
            }
        }

        /// <summary>
        /// Current sync playback rate: 1.0 at construction, and 0.5 or 2.0 while SyncAVPlayback is
        /// correcting.
        /// </summary>
        public double GetAVSyncSpeed()
        {
            return m_syncSpeed;
        }

        /// <summary>
        /// Difference in milliseconds that SyncAVPlayback tolerates before changing the rate; set
        /// from viewer settings in InitializeVideoForVR.
        /// </summary>
        public int GetAVSyncGap()
        {
            return m_avSyncGap;
        }

        public int GetAVSyncInterval()
        {
            return m_avSyncInterval;
        }

        /// <summary>
        /// Queued on this element's Dispatcher at Send priority, so the adjustment runs on the UI
        /// thread and the caller does not wait for it. Any sync time difference larger than
        /// m_avSyncGap gets a temporary rate; a smaller one restores the normal rate if a different
        /// rate is set.
        /// </summary>
        public void SyncAVPlayback(int avTimeDiff)
        {
            SyncStartDelegate syncAVStart = delegate(int timeDiff)
                                    {
                                        // only adjust playback rate if there is difference and no resize/zoom happening
                                        if (!IsLive && m_playbackRate == VVM.PlaybackRate.Normal && !m_stopping)
                                        {
                                            double temprate = 0.0;
                                            int absDiff = Math.Abs(timeDiff);

                                            // catch up to be max speed of 2. Will not slow down
                                            if (absDiff > m_avSyncGap)
                                            {
                                                // A positive difference plays at 0.5x, a negative
                                                // one at 2.0x, for absDiff milliseconds. With a gap
                                                // of 200, +350 gives 0.5x for 350 ms, while -150 is
                                                // within the gap and takes the else branch.
                                                if (timeDiff > 0)
                                                    temprate = 0.5;
                                                else if (timeDiff < 0)
                                                    temprate = 2.0;

                                                // set playback rate smoothly
                                                if (temprate != 0.0)
                                                {
                                                    // The timer is created on first use and set not to
                                                    // repeat, so each adjustment ends with one Elapsed
                                                    // call. A System.Timers.Timer without a
                                                    // SynchronizingObject raises Elapsed on a
                                                    // thread-pool thread.
                                                    if (m_syncAVTimer == null)
                                                    {
                                                        m_syncAVTimer = new System.Timers.Timer();
                                                        m_syncAVTimer.AutoReset = false;
                                                        m_syncAVTimer.Elapsed += OnAvSyncDurationElapsed;
                                                    }

                                                    // reset timer if it is going
                                                    if (m_syncAVTimer.Enabled)
                                                    {
                                                        // If an earlier adjustment is still running, its
                                                        // timer is stopped and its completion handler runs
                                                        // at once before the new rate is applied.
                                                        m_syncAVTimer.Stop();
                                                        OnAvSyncDurationElapsed(null, null);
                                                    }

                                                    string logMsg = String.Format("[Log_AVSync] Playing video at " +
                                                        " {0}x speed for " + absDiff + " milliseconds", temprate);
                                                    VLM.VLM_LogMngr.GetInstance().DebugWriteLine
                                                        (logMsg, VLM.VLM_LogMngr.GetInstance().AVSyncLoggingIsEnabled());

                                                    // m_syncSpeed and the timer are only set when the
                                                    // video manager accepts the rate. On failure, the
                                                    // previous speed stays recorded and no timer starts.
                                                    if (m_videoMngr.SetPlaybackRate(SsgId, CamId, m_clientId, temprate))
                                                    {
                                                        m_syncSpeed = temprate;
                                                        m_syncAVTimer.Interval = absDiff;
                                                        m_syncAVTimer.Start();
                                                    }
                                                }
                                            }
                                            // have to set playback back to 1x (or set play rate to 0.0)
                                            else if (m_syncSpeed != 1.0)
                                            {
                                                OnAvSyncDurationElapsed(null, null);
                                            }
                                        }
                                    };

            this.Dispatcher.BeginInvoke(syncAVStart, DispatcherPriority.Send, avTimeDiff);
        }

        /// <summary>
        /// Sends the rate only when it differs from m_syncSpeed, and records it only if
        /// SetPlaybackRate succeeds, so a failed call is retried on the next request.
        /// </summary>
        public void AdjustPlaybackRate(double playRate)
        {
            if (m_syncSpeed != playRate)
            {
                if (m_videoMngr.SetPlaybackRate(SsgId, CamId, m_clientId, playRate))
                {
                    m_syncSpeed = playRate;
                }
            }
        }

        /// <summary>
        ///  IPluginController interface implementation.
        /// </summary>
        public bool ChangeSettings(string pluginIdentifier, string settings)
        {
            // The identifier must parse as an int. RenewToken runs for any parsed id, even one
            // with no entry in m_PluginSettings.
            int id = -1;

            if (ViewerUIUtilities.ConvertToInt(pluginIdentifier, ref id))
            {
                RenewToken(id);

                if (m_PluginSettings.ContainsKey(id))
                {
                    XmlDocument pluginSettings = new XmlDocument();
                    // With a null XmlResolver, external resources referenced by the settings are
                    // not resolved. LoadXml throws XmlException on malformed text, and that
                    // exception is not caught here.
                    pluginSettings.XmlResolver = null;
                    pluginSettings.LoadXml(settings);
                    if (pluginSettings.DocumentElement != null)
                        UpdatePluginSettings(id, pluginSettings.DocumentElement);
                }
            }

            // Returns true for any positive parsed id, whether or not stored settings existed for
            // it.
            return (id > 0);
        }

        /// <summary>
        ///  IPluginController interface implementation.
        /// </summary>
        public void GetSettings(string pluginIdentifier, ref string settings)
        {
            // settings is left unchanged when the identifier does not parse or has no stored node;
            // otherwise it receives the node's OuterXml.
            int id = -1;
            if (ViewerUIUtilities.ConvertToInt(pluginIdentifier, ref id))
            {
                if (m_PluginSettings.ContainsKey(id))
                    settings = m_PluginSettings[id].OuterXml;
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new VideoWindowFrameworkElementAutomationPeer(this);
        }

        #region Constructor/Initialization/Destructor

        /// <summary>
        /// Order matters. The video manager and playback permission are set before
        /// InitializeVideoWindow. The inverse aspect ratio uses the same rounded height/width
        /// formula as OnSizeChanged, so a first resize of the same shape does not count as a
        /// change. The layers are drawn before the event handlers are attached last.
        /// </summary>
        public VideoWindowFrameworkElement(string ssgId, string camId, double width, double height, DateTime dateTime)
        {
            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            m_receiveFrames = true;
            m_hasPlaybackVideoPermission = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera
                (ssgId, camId, VCM.VCM_PermissionType.PlaybackVideo);

            InitializeVideoWindow(ssgId, camId, width, height);

            m_formattedDateTime = ViewerUIUtilities.GetCurrentDateTimeFormat(dateTime.ToString());
            LayoutUtilities.CreatePlaybackText
                (m_titlebarTextHeight, m_formattedDateTime, ref m_textPlaybackMode, ref m_textPlaybackModeShort);
            m_isVideoWindow = true;
            m_syncSpeed = 1.0;
            m_textCamName.SetForegroundBrush((System.Windows.Media.Brush)Application.Current.FindResource
                ("VideoWindowTitleBarLiveVideo"));
            m_relativeBBDimension = new UI.RelativeBlackBarDimension();
            m_vwInvAspectRatio = Math.Round((height / width), 5);

            SetZoomBoxPropertiesToDefault(false);
            m_needUpdateZoomMarker = false;

            InitializeManualRecordingMode();
            DrawBackground();
            DrawTitlebar();
            DrawBorderUnselected();
            DrawBlankVideoImage();
            // The title bar is hidden at creation when the main window's title-bar menu item is
            // unchecked.
            if (!ViewerUIUtilities.GetCurMainWindow().controlMenuItemVideoWindowTitleBars.IsChecked) HideTitlebar();

            InitializeVideoWindowEventHandlers();
        }

        /// <summary>
        /// Each handler is attached with a new delegate. RemoveVideoWindowEventHandlers can still
        /// detach them because delegate equality compares target and method. The four receive-size
        /// items share OnVideoReceiveSizeClicked.
        /// </summary>
        private void InitializeVideoWindowEventHandlers()
        {
            controlFrameworkElementVideoWindow.MouseEnter += new MouseEventHandler(OnMouseEnter);
            controlFrameworkElementVideoWindow.MouseLeave += new MouseEventHandler(OnMouseLeave);
            controlFrameworkElementVideoWindow.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            controlFrameworkElementVideoWindow.MouseRightButtonDown += new MouseButtonEventHandler(OnMouseRightButtonDown);
            controlFrameworkElementVideoWindow.MouseWheel += new MouseWheelEventHandler(OnMouseWheelScroll);
            controlFrameworkElementVideoWindow.ContextMenuClosing += new ContextMenuEventHandler(OnContextMenuClosing);

            controlContextMenuVW.Loaded += new RoutedEventHandler(OnVideoWindowContextMenuLoaded);
            controlMenuItemReleaseCameraControl.Click += new RoutedEventHandler(OnReleaseCamControlClicked);
            controlMenuItemGetCameraControl.Click += new RoutedEventHandler(OnGetCamControlClicked);
            controlMenuItemAudioPanel.Click += new RoutedEventHandler(OnAudioPanelClicked);

            controlMenuItemVideoDisplaySize.SubmenuOpened += new RoutedEventHandler(OnVideoDisplaySizeSubMenuOpened);
            controlMenuItemSmall001.Click += new RoutedEventHandler(OnVideoDisplaySizeSmallClicked);
            controlMenuItemMedium001.Click += new RoutedEventHandler(OnVideoDisplaySizeMediumClicked);
            controlMenuItemLarge001.Click += new RoutedEventHandler(OnVideoDisplaySizeLargeClicked);
            MenuItemSmall16x9InVideoWindow.Click += new RoutedEventHandler(OnVideoDisplaySizeSmall16x9Clicked);
            MenuItemMedium16x9InVideoWindow.Click += new RoutedEventHandler(OnVideoDisplaySizeMedium16x9Clicked);
            MenuItemLarge16x9InVideoWindow.Click += new RoutedEventHandler(OnVideoDisplaySizeLarge16x9Clicked);
            controlMenuItemRawNative.Click += new RoutedEventHandler(OnVideoDisplaySizeRawClicked);
            controlMenuItemFullScreen.Click += new RoutedEventHandler(OnVideoDisplaySizeFullScreenClicked);

            controlMenuItemVideoFormat.SubmenuOpened += new RoutedEventHandler(OnVideoFormatSubMenuOpened);
            controlMenuItemMJPEG.Click += new RoutedEventHandler(OnVideoFormatMjpegClicked);
            controlMenuItemMPEG4.Click += new RoutedEventHandler(OnVideoFormatMpeg4Clicked);
            controlMenuItemH264.Click += new RoutedEventHandler(OnVideoFormatH264Clicked);
            MenuItemH264TwoInVideoWindow.Click += new RoutedEventHandler(OnVideoFormatH264TwoClicked);
            MenuItemDigitalPTZInVideoWindow.Click += new RoutedEventHandler(OnVideoFormatDigitalPTZClicked);

            controlMenuItemVideoReceiveSize.SubmenuOpened += new RoutedEventHandler(OnVideoReceiveSizeSubMenuOpened);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001.Click += new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002.Click += new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003.Click += new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004.Click += new RoutedEventHandler(OnVideoReceiveSizeClicked);
            controlMenuItemDefault.Click += new RoutedEventHandler(OnVideoReceiveSizeDefaultClicked);

            controlMenuItemProperties.Click += new RoutedEventHandler(OnPropertiesClicked);

            MenuItemCalloutModeInVideoWindow.Click += new RoutedEventHandler(OnCalloutModeClicked);

            controlMenuItemCloseWindow.Click += new RoutedEventHandler(OnCloseVideoWindowClicked);
        }

        private void InitializeVideoWindowPlugins()
        {
            // Plugin settings and execute tokens are keyed by the int plugin id that
            // ChangeSettings and GetSettings parse from the identifier string.
            m_PluginSettings = new Dictionary<int, System.Xml.XmlNode>();
            m_pluginTokens = new Dictionary<int, VPM.VPM_PluginExecuteToken>();
            // Both indices start at 6, and the two delegates are created once and stored before
            // AddPluginsToContextMenu runs.
            m_lastPluginIndex = 6;
            m_lastBuiltInPluginIndex = 6;
            m_applyPluginsCaller = new ApplyPluginsDelegate(ApplyPlugins);

            m_pluginEventHandler = new RoutedEventHandler(OnPluginMenuItemSelected);
            m_pluginParentEventHandler = new RoutedEventHandler(OnPluginSubMenuItemOpened);

            AddPluginsToContextMenu();
        }

        private void InitializeVideoForVR()
        {
            int initiaAVSyncInterval = 10;
            int initialAVSyncGap = 200;

            // Int32.TryParse sets its out value to 0 when parsing fails, which overwrites the 10
            // and 200 defaults. The > 0 checks below then leave m_avSyncInterval and m_avSyncGap
            // unchanged for missing, unparsable or non-positive settings. For example, "abc"
            // becomes 0 and is not applied.
            Int32.TryParse(m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.VIEWERSETTINGS_AVSYNCINTERVAL), out initiaAVSyncInterval);
            Int32.TryParse(m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.VIEWERSETTINGS_AVSYNCGAP), out initialAVSyncGap);

            if(initiaAVSyncInterval > 0)
                m_avSyncInterval = initiaAVSyncInterval;

            if (initialAVSyncGap > 0)
                m_avSyncGap = initialAVSyncGap;

            // The camera callback is bound to this element's Dispatcher and routes image, status,
            // stream, AV-sync, blank-image and server-busy notifications into this tile.
            m_callback = new VVM.VVM_CameraCallback(this.Dispatcher);
            m_callback.OnImageUpdate = new VVM.ImageUpdateDelegate(UpdateVisual);
            m_callback.OnStatusCallback = new VVM.OnStatusCallback(OnStatus);
            m_callback.OnStreamCallback = new VVM.OnStreamStatusCallback(Stream);
            m_callback.OnNotifyVideoWindowCallback = new VVM.OnNotifyVideoWindowCallback(OnDisplayTimerActivityElapsed); // for AV sync
            m_callback.RegisterForAVSync(this); // for AV sync

            m_callback.RegisterForVideoStatus(new VVM.OnStatusCallback(OnStatus));
            m_callback.OnBlankVideoImageCallback = new VVM.OnBlankVideoImageCallback(SetBlankVideoImageToOpaque);
            m_callback.OnServerIsBusyCallback = new VVM.OnServerIsBusyCallback(ServerIsBusySetting);
            m_videoMngr.RegisterForResumeStreamCallback(new VVM.ResumeStreamDelegate(ResumePlaybackStream));

            SSC.SSC_SSGObject ssgObj = SSC.SSC_SSGCommMngr.GetInstance().GetSSGObject(m_ssgId);
            if (ssgObj != null)
                ssgObj.RegisterForDataConnectionRecovery(new SSC.OnDataConnectionRecoveryDelegate(OnDataConnectionRecovery));

            // Permission and configuration callbacks are registered only by a video window for
            // which GetAllVideoWindows finds no tile with this ssg and camera. Camera status and
            // H.264 2 state callbacks are registered by every call.
            if (m_isVideoWindow && ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId).Count == 0)
            {
                VCM.VCM_ConfigMngr.GetInstance().RegisterForPermissions
                    (new VCM.PermissionUpdateCallback(UpdateForPermissionChange));
                VCM.VCM_ConfigMngr.GetInstance().RegisterClient(new VCM.ConfigUpdateCallback(OnConfigUpdateCb));
            }
            VCM.VCM_ConfigMngr.GetInstance().RegisterForCamStatus(new VCM.CameraStatusUpdateCallback(UpdateCameraStatus));
            m_videoMngr.RegisterForH264TwoStateChanged(new VVM.H264TwoStateChangedDelegate(EnableDisableH264TwoOption));

            // A 5000 ms timer with its handler attached; it is not started here.
            m_checkVideoDecodedTimer = new CMN.ViewerTimer(5000);
            m_checkVideoDecodedTimer.SetElapsedEventHandler(OnCheckVideoDecodedTimerElapsed);
        }

        /// <summary>
        /// Mirrors InitializeVideoWindowEventHandlers item for item, so every handler attached
        /// there is detached here.
        /// </summary>
        private void RemoveVideoWindowEventHandlers()
        {
            controlFrameworkElementVideoWindow.MouseEnter -= new MouseEventHandler(OnMouseEnter);
            controlFrameworkElementVideoWindow.MouseLeave -= new MouseEventHandler(OnMouseLeave);
            controlFrameworkElementVideoWindow.MouseLeftButtonDown -= new MouseButtonEventHandler(OnMouseLeftButtonDown);
            controlFrameworkElementVideoWindow.MouseRightButtonDown -= new MouseButtonEventHandler(OnMouseRightButtonDown);
            controlFrameworkElementVideoWindow.MouseWheel -= new MouseWheelEventHandler(OnMouseWheelScroll);
            controlFrameworkElementVideoWindow.ContextMenuClosing -= new ContextMenuEventHandler(OnContextMenuClosing);

            controlContextMenuVW.Loaded -= new RoutedEventHandler(OnVideoWindowContextMenuLoaded);
            controlMenuItemReleaseCameraControl.Click -= new RoutedEventHandler(OnReleaseCamControlClicked);
            controlMenuItemGetCameraControl.Click -= new RoutedEventHandler(OnGetCamControlClicked);
            controlMenuItemAudioPanel.Click -= new RoutedEventHandler(OnAudioPanelClicked);

            controlMenuItemVideoDisplaySize.SubmenuOpened -= new RoutedEventHandler(OnVideoDisplaySizeSubMenuOpened);
            controlMenuItemSmall001.Click -= new RoutedEventHandler(OnVideoDisplaySizeSmallClicked);
            controlMenuItemMedium001.Click -= new RoutedEventHandler(OnVideoDisplaySizeMediumClicked);
            controlMenuItemLarge001.Click -= new RoutedEventHandler(OnVideoDisplaySizeLargeClicked);
            MenuItemSmall16x9InVideoWindow.Click -= new RoutedEventHandler(OnVideoDisplaySizeSmall16x9Clicked);
            MenuItemMedium16x9InVideoWindow.Click -= new RoutedEventHandler(OnVideoDisplaySizeMedium16x9Clicked);
            MenuItemLarge16x9InVideoWindow.Click -= new RoutedEventHandler(OnVideoDisplaySizeLarge16x9Clicked);
            controlMenuItemRawNative.Click -= new RoutedEventHandler(OnVideoDisplaySizeRawClicked);
            controlMenuItemFullScreen.Click -= new RoutedEventHandler(OnVideoDisplaySizeFullScreenClicked);

            controlMenuItemVideoFormat.SubmenuOpened -= new RoutedEventHandler(OnVideoFormatSubMenuOpened);
            controlMenuItemMJPEG.Click -= new RoutedEventHandler(OnVideoFormatMjpegClicked);
            controlMenuItemMPEG4.Click -= new RoutedEventHandler(OnVideoFormatMpeg4Clicked);
            controlMenuItemH264.Click -= new RoutedEventHandler(OnVideoFormatH264Clicked);
            MenuItemH264TwoInVideoWindow.Click -= new RoutedEventHandler(OnVideoFormatH264TwoClicked);
            MenuItemDigitalPTZInVideoWindow.Click -= new RoutedEventHandler(OnVideoFormatDigitalPTZClicked);

            controlMenuItemVideoReceiveSize.SubmenuOpened -= new RoutedEventHandler(OnVideoReceiveSizeSubMenuOpened);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001.Click -= new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002.Click -= new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003.Click -= new RoutedEventHandler(OnVideoReceiveSizeClicked);
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004.Click -= new RoutedEventHandler(OnVideoReceiveSizeClicked);
            controlMenuItemDefault.Click -= new RoutedEventHandler(OnVideoReceiveSizeDefaultClicked);

            controlMenuItemProperties.Click -= new RoutedEventHandler(OnPropertiesClicked);

            MenuItemCalloutModeInVideoWindow.Click -= new RoutedEventHandler(OnCalloutModeClicked);

            controlMenuItemCloseWindow.Click -= new RoutedEventHandler(OnCloseVideoWindowClicked);
        }
        #endregion

        #region Event Handlers

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            SetupZoomSliderToOpaque();
        }

        /// <summary>
        /// For a selected tile with camera control, any running zoom timer is detached and disposed
        /// before a fresh one starts at FadeDecrementInterval. This way only one timer drives
        /// OnTimerElapsed after each mouse leave.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (m_isSelected && m_videoMngr.HasCameraControl(m_ssgId, m_camId))
            {
                // Restart timer.
                if (m_zoomTimer != null)
                {
                    m_zoomTimer.RemoveElapsedEventHandler(OnTimerElapsed);
                    m_zoomTimer.Dispose();
                    m_zoomTimer = null;
                }
                m_zoomTimer = new ViewerComm.CMN.ViewerTimer(FadeDecrementInterval);
                m_zoomTimer.SetElapsedEventHandler(OnTimerElapsed);
                m_zoomTimer.Start();
            }
        }
        #endregion
    }
}
