/*
 * Handles a video window's move into and out of recorded playback, its playback-control commands,
 * and its camera pan, tilt and zoom input from keys, joystick buttons, drag-to-move and area zoom.
 * SetToStartPlayback switches the window's state and title bar to playback and reports whether
 * playback is permitted, and StartPlaybackVideo then registers for status updates and starts it.
 * Frame-step requests get a RequestKey that is registered with the layout manager and sent
 * asynchronously; PlaybackRequestCompleted unregisters it on the UI thread and updates playback
 * state. The methods share m_playbackRate, m_curDateTime, m_isPlaying and m_isLive, which are
 * pushed to the parent LayoutScrollViewer after changes. Drag-to-move keeps the previous arrow
 * direction and speed so it sends a command only when the input changes.
 */
namespace Viewer
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    using VLM;
    using VVM;
    using VSM;
    using ViewerComm.CMN;
    using CSM;
    using VCM;    
    using System.Timers;

    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, IAVSynchronizable
    {
        /// <summary>
        /// Builds a request key tied to the main window's current active layout and to this window
        /// alone, and registers it as a pending playback request. Returns null when no main window
        /// matches this window's index; the frame-step callers pass the key on without checking it.
        /// </summary>
        private RequestKey CreateAsyncPlaybackRequestKey(RequestKey.RequestType requesType)
        {
            ActiveLayout activeLayout = null;
            RequestKey requestKey = null;
            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(this.GetMainWindowIdx());
            
            if (mainWindow != null)
            {
                // The request targets only this window, so the collection holds a single element.
                System.Collections.ObjectModel.Collection<VideoWindowFrameworkElement> vwList = new System.Collections.ObjectModel.Collection<VideoWindowFrameworkElement>();
                vwList.Add(this);
                activeLayout = mainWindow.LytUIMngr.ActiveLytList[mainWindow.LytUIMngr.GetCurrentIndex()];
                requestKey = new RequestKey(activeLayout, requesType, vwList);
                // Registering here pairs with RemovePlaybackRequest in PlaybackRequestCompleted,
                // which finds the same key object.
                mainWindow.LytUIMngr.AddPlaybackRequest(requestKey, vwList);
                // The completion callback reads the main window back from the key, so it can
                // unregister without looking the window up again.
                requestKey.MW = mainWindow;
            }
            return requestKey;
        }

        /// <summary>
        /// Completion callback for asynchronous playback requests. Dispatcher.Invoke runs the work
        /// on this element's UI thread and blocks the calling thread until it finishes; the bool
        /// result reaches the lambda through the argument array as resultB.
        /// </summary>
        private void PlaybackRequestCompleted(bool result, object requestKey)
        {
            PlaybackPostProcessDelegate toDoAfterRequest = new PlaybackPostProcessDelegate((resultB) =>            
                {
                    if (requestKey != null)
                    {
                        RequestKey reqKey = requestKey as RequestKey;
                        if (null != reqKey)
                        {
                            MainWindow mainWindow = reqKey.MW as MainWindow;

                            if (mainWindow != null && mainWindow.LytUIMngr != null)
                            {
                                // The key is removed before the disposed check, so the layout
                                // manager drops it even when the window has already been disposed.
                                mainWindow.LytUIMngr.RemovePlaybackRequest(reqKey);
                            }

                            // UI and state updates are skipped for a disposed window.
                            if (!this.Disposed)
                            {
                                // Start requests update playing state and pause requests push the
                                // selection info; any other request type, such as a frame step, is
                                // only unregistered.
                                if (RequestKey.RequestType.StartPlaybackVideo == reqKey.Request)
                                {
                                    this.SetToStartedPlayback(resultB);
                                }
                                else if (reqKey.Request == RequestKey.RequestType.PausePlaybackVideo)
                                {
                                    this.SetSelectedVWInfo();
                                }                                             
                            }
                        }
                    }
                });
            this.Dispatcher.Invoke(toDoAfterRequest, new object[] { result });
        }

        /// <summary>
        /// On success only the playing flag is set. On failure, playback is prepared for recovery
        /// at the current time and rate, then it either resumes at once (if a data connection
        /// recovery was already reported) or shows the connecting message over an opaque blank
        /// image.
        /// </summary>
        public void SetToStartedPlayback(bool playbackStarted)
        {
            if (playbackStarted)
            {
                m_isPlaying = true;
            }
            else
            {
                // if failed to send request, show message and stop status        
                PrepareForPlaybackRecovery(m_curDateTime, m_playbackRate, true);
                
                // When the recovery flag is already set, OnDataConnectionRecovery queues
                // ResumePlaybackStream instead of waiting for another notification.
                if (m_isDataConnectionRecoveryNotified)
                {
                    OnDataConnectionRecovery();
                }
                else
                {
                    SetBlankVideoImageToOpaque(true);
                    DrawMessage(Application.Current.FindResource("stringConstantStatusConnecting").ToString());
                }
            }
        }

        /// <summary>
        /// Returns true only when the gateway is connected, the window has a video window id other
        /// than -1, and the user has playback permission for the camera. Without permission the
        /// window is still switched to playback state (rate, time, title bar, disabled controls)
        /// but false is returned. When disconnected or when the id is -1, only the message is
        /// drawn, or nothing changes at all.
        /// </summary>
        public bool SetToStartPlayback(DateTime dateTime, PlaybackRate playbackRate)
        {
            bool ret = false;

            if (this.IsSsgDisconnected)
            {
                SetBlankVideoImageToOpaque(true);
                DrawMessage((string)Application.Current.FindResource("VWSSGDisconnected"));
            }
            else if (m_videoWndId != -1)
            {
                m_lastFrameIsMpeg4 = false;
                m_lastFrameIsH264 = false;
                // The timer is stopped before the permission check, so it is stopped whether or
                // not permission is granted.
                StopTimer();
                bool permitScreen = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.PlaybackVideo);
                if (permitScreen) 
                {
                    // The client id is fetched only when permission is granted, before the rest of
                    // the playback state is set.
                    m_clientId = GetClientId();
                    ret = true;
                }
                else
                {
                    SetBlankVideoImageToOpaque(true);
                    DrawMessage((string)Application.Current.FindResource("VWCantPlaybackRecordedVideo"));
                    ViewerUIUtilities.GetCurMainWindow().TimelineUI.DisablePlaybackControls(); // Disable all playback controls, even if the VW is set to live, and user sets this VW as selected. Playback controls should be disabled for the whole layout
                }

                // The requested rate is stored before DrawPlaybackIndicator so the indicator
                // reflects it. A rate of PlaybackRate_0 is then replaced with Normal: for example,
                // a call with PlaybackRate_0 draws the indicator for rate 0, leaves m_playbackRate
                // at Normal, and sets m_isPlaying to false.
                m_playbackRate = playbackRate;
                DrawPlaybackIndicator();
                if (m_playbackRate == PlaybackRate.PlaybackRate_0)
                {
                    // end the trick play to normal play
                    if (m_isStartPlaybackSet)
                    {
                        // Only a window that has been set up for playback before has an indicator
                        // to hide here.
                        LayoutUtilities.HidePlaybackIndicator(ref m_visPlaybackIcon, ref m_visPlaybackText);
                    }

                    m_playbackRate = PlaybackRate.Normal;
                }
                m_isLive = false;
                // The parameter, not the normalised field, decides this, so rate 0 gives a stopped
                // window whose stored rate is Normal.
                m_isPlaying = (playbackRate != PlaybackRate.PlaybackRate_0);
                m_curDateTime = dateTime;
                // The pause time starts equal to the playback start time, so a pause before any
                // time update pauses at the start.
                m_pauseTime = dateTime;
                this.SetCameraNameBrush();
       
                // The date is formatted through its ToString text, and the result feeds both the
                // long and short playback title texts before the title bar is redrawn.
                this.m_formattedDateTime = ViewerUIUtilities.GetCurrentDateTimeFormat(dateTime.ToString());
                LayoutUtilities.CreatePlaybackText(m_titlebarTextHeight, m_formattedDateTime, ref m_textPlaybackMode, ref m_textPlaybackModeShort);
                DrawTitlebar();

                // Clears the flag that StopPlaybackVideo sets, marking the window as no longer
                // stopping.
                m_stopping = false;

                this.SetSelectedVWInfo();

                // These buttons belong to the current main window, which is looked up separately
                // from this window's own main window index.
                DisableMenuItems();
                ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecording.IsEnabled = false;
                ViewerUIUtilities.GetCurMainWindow().controlButtonGetCameraControl.IsEnabled = false;
                // Only the selected window changes the shared CameraControl panel: its zoom slider
                // and controls are disabled and get-control is turned off.
                if (CameraControl.HasInstance() && m_isSelected)
                {
                    CameraControl camCtrl = CameraControl.GetInstance();

                    camCtrl.UpdateZoomSlider(false);
                    camCtrl.DisableCameraCtrl();

                    CameraControl.EnableGetControl(false);
                    CameraControl.UpdateCamControlUI(this.m_camId, this.m_ssgId);
                    ShowZoomSlider(false);
                }

                // Marks that playback setup has run; a later call with rate 0 uses it to decide
                // whether the playback indicator must be hidden.
                m_isStartPlaybackSet = true; 
            }

            return ret;
        }

        /// <summary>
        /// Reports live or playback state, time, playing flag and rate to the enclosing
        /// LayoutScrollViewer. The direct cast requires the parent to be a Grid; nothing is
        /// reported when the grid's parent is not a LayoutScrollViewer.
        /// </summary>
        private void SetSelectedVWInfo()
        {
            if (this.Parent != null)
            {
                LayoutScrollViewer scrollViewer = ((Grid)this.Parent).Parent as LayoutScrollViewer;

                if (scrollViewer != null)
                {
                    scrollViewer.SetSelectedVWInfo(m_isLive, m_curDateTime, m_isPlaying, m_playbackRate);
                }
            }
        }

        public void StartPlaybackVideo(DateTime dateTime, PlaybackRate playbackRate) 
        {
            // The flag makes registration for status updates happen once per window, however many
            // times playback is started.
            if (!m_isSsUpdateCbRegistered)
            {
                m_videoMngr.RegisterForSsStatusUpdates();
                m_isSsUpdateCbRegistered = true;
            }

            // The rate is stored in the field before calling the single-argument overload, which
            // takes no rate.
            m_playbackRate = playbackRate;

            this.StartPlaybackVideo(dateTime);			
        }

        /// <summary>
        /// Hides the message and the playback indicator, resets the rate to Normal and sets
        /// m_stopping before sending the stop request.
        /// </summary>
        public void StopPlaybackVideo()
        {
            HideMessage();

            LayoutUtilities.HidePlaybackIndicator(ref m_visPlaybackIcon, ref m_visPlaybackText);
            m_playbackRate = PlaybackRate.Normal;

            m_stopping = true;
            if (m_videoMngr.StopPlaybackVideo(m_ssgId, m_camId, GetClientId(), m_callback))
            {
                m_isPlaying = false;
            }
            else
            {
                // When the stop request returns false, the window is marked as not playing only if
                // it has no playback permission; otherwise m_isPlaying is left unchanged.
                if (!m_hasPlaybackVideoPermission)
                {
                    m_isPlaying = false;
                }
            }           
        }

        /// <summary>
        /// Sets the recovery flag and queues ResumePlaybackStream at Normal priority; BeginInvoke
        /// returns at once, so the resume runs later on the UI thread.
        /// </summary>
        private void OnDataConnectionRecovery()
        {
            m_isDataConnectionRecoveryNotified = true;

            ResumeStreamDelegate resume = new ResumeStreamDelegate(ResumePlaybackStream);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, resume);
        }

        public void SetDataConnectionRecovery(bool value)
        {
            m_isDataConnectionRecoveryNotified = value;
        }

        /// <summary>
        /// Applies a timeline button command to this window. startPlayback controls whether Play,
        /// Rewind and Fast Forward actually restart the stream, whereas the frame steps always send
        /// a request. An unrecognised command changes nothing, but m_lastTimeUpdate is still reset
        /// and the selection info still pushed.
        /// </summary>
        public void OnPlaybackControlClickedCallback(string cmdPlaybackControl, bool startPlayback)
        {
            switch (cmdPlaybackControl)
            {
                // The pause time is taken from the current playback time, and the pause request
                // gets its own new token object.
                case "Pause":
                    m_isPrevFrame = false;
                    m_isNextFrame = false;
                    m_isLive = false;
                    m_pauseTime = m_curDateTime;
                    this.PauseNow = true;
                    ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPlayButton();
                    
                    PausePlaybackVideoAsync(m_pauseTime, new Object(), true);
                    break; 
                // Previous Event and Next Event share the Play path: rate back to Normal and
                // restart from the current time.
                case "Previous Event":
                case "Next Event":
                case "Play":
                    m_isPrevFrame = false;
                    m_isNextFrame = false;
                    PauseNow = false;
                    m_playbackRate = PlaybackRate.Normal;
                    ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineUI().ShowPauseButton();
                    
                    if (startPlayback)
                    {
                        StartPlaybackVideo(m_curDateTime);
                    }

                    if (Audio.HasInstance())
                    {
                        Audio audio = Audio.GetInstance();
                        audio.UpdateAudioUI();
                    }
                    LayoutUtilities.HidePlaybackIndicator(ref m_visPlaybackIcon, ref m_visPlaybackText); 
                    break; 
                // Each click steps the reverse rate through -1, -2, -5, -10 and back to -1. Any
                // forward rate (underlying value zero or more) starts at -1. For example, Neg2
                // becomes Neg5 and the next click gives Neg10.
                case "Rewind":
                    m_isPrevFrame = false; m_isNextFrame = false;
                    PauseNow = false;

                    // The comparison with 0 uses the enum's underlying value.
                    if (m_playbackRate == PlaybackRate.PlaybackRate_Neg10 || m_playbackRate >= 0)
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_Neg1;
                    }
                    else if (m_playbackRate == PlaybackRate.PlaybackRate_Neg5)
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_Neg10;
                    }
                    else if (m_playbackRate == PlaybackRate.PlaybackRate_Neg2)
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_Neg5;
                    }
                    else
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_Neg2;
                    }
                    DrawPlaybackIndicator(); 
                    if (startPlayback)
                    {
                        StartPlaybackVideo(m_curDateTime);
                    }
                    break;
                // Each click steps the forward rate through 2, 5, 10 and back to 2; any rate
                // ordered below PlaybackRate_2, including the reverse rates, restarts at 2. For
                // example, PlaybackRate_5 becomes PlaybackRate_10.
                case "Fast Forward":
                    m_isPrevFrame = false; m_isNextFrame = false;
                    PauseNow = false;

                    if (m_playbackRate == PlaybackRate.PlaybackRate_10 || m_playbackRate < PlaybackRate.PlaybackRate_2)
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_2;
                    }
                    else if (m_playbackRate == PlaybackRate.PlaybackRate_5)
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_10;
                    }
                    else
                    {
                        m_playbackRate = PlaybackRate.PlaybackRate_5;
                    }
                    DrawPlaybackIndicator();
                    if (startPlayback)
                    {
                        StartPlaybackVideo(m_curDateTime);
                    }
                    break;
                // If the window is not at rate 0, a pause is sent first with the same token object
                // as the frame request, so the player pauses after delivering the frame.
                case "Previous Frame":
                    m_isNextFrame = false; m_isPrevFrame = true;
                    PauseNow = false;

                    // The same object is passed to both the pause request and the frame request.
                    Object objPrev = new Object();

                    if (m_playbackRate != PlaybackRate.PlaybackRate_0)
                    {
                        m_pauseTime = m_curDateTime;
                        PauseNow = true;
                        PausePlaybackVideoAsync(m_curDateTime, objPrev, true); // causes player to pause after getting frame
                    }

                    // The key is registered before the request is sent, and
                    // PlaybackRequestCompleted removes it when the request finishes.
                    RequestKey prevFrameReqKey = CreateAsyncPlaybackRequestKey(RequestKey.RequestType.GetPreviousFrame);

                    GetPreviousFrameRequest prevFrame =
                    new GetPreviousFrameRequest(prevFrameReqKey, objPrev, m_ssgId, m_camId,
                        GetClientId(), m_curDateTime.ToUniversalTime(), m_callback, PlaybackRequestCompleted);                
 			
                    VVM_VideoMngr.GetInstance().SendAsyncPlaybackRequest(prevFrame);
                    break;
                case "Next Frame":
                    m_isPrevFrame = false; m_isNextFrame = true;
                    PauseNow = false;

                    // As with Previous Frame, the pause and the next-frame request share this
                    // token object.
                    Object objNext = new Object();

                    if (m_playbackRate != PlaybackRate.PlaybackRate_0)
                    {
                        PauseNow = true;
                        m_pauseTime = m_curDateTime;                        
                        PausePlaybackVideoAsync(m_curDateTime, objNext, true);     // causes player to pause after getting frame                    
                    }

                    RequestKey nextFrameReqKey = CreateAsyncPlaybackRequestKey(RequestKey.RequestType.GetNextFrame);

                    GetNextFrameRequest nextFrame =
                    new GetNextFrameRequest(nextFrameReqKey, objNext, m_ssgId, m_camId,
                        GetClientId(), m_curDateTime.ToUniversalTime(), m_callback, PlaybackRequestCompleted);
                
                    // Sent asynchronously; completion arrives through PlaybackRequestCompleted.
                    VVM_VideoMngr.GetInstance().SendAsyncPlaybackRequest(nextFrame);                  
                    break;
            }
            // Reset after every command, including unrecognised ones.
            m_lastTimeUpdate = 0;
            // The same parent walk as SetSelectedVWInfo, pushing the state set by the command
            // above.
            if (this.Parent != null)
            {
                LayoutScrollViewer scrollViewer = ((Grid)this.Parent).Parent as LayoutScrollViewer;

                if (scrollViewer != null)
                {
                    scrollViewer.SetSelectedVWInfo(m_isLive, m_curDateTime, m_isPlaying, m_playbackRate);
                }
            }
        }
        
        /// <summary>
        /// Fills the three flags from the camera's status, its control permission and whether this
        /// client holds camera control. When either id is empty the ref arguments are left
        /// unchanged, so the callers' false defaults stand.
        /// </summary>
        public void GetCamStatusPermitAndControlInfo(ref bool isCamConnected, ref bool hasControlPermission, ref bool hasCameraControl)
        {
            if (!String.IsNullOrEmpty(m_ssgId) && !String.IsNullOrEmpty(m_camId))
            {
                VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                isCamConnected = m_configMngr.CheckCamBasedOnStatusType(status); 

                hasControlPermission = m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.Control);
                hasCameraControl = m_videoMngr.HasCameraControl(m_ssgId, m_camId);
            }
        }

        /// <summary>
        /// Takes camera control only for a connected camera in a live window, when the user is
        /// permitted and does not already hold control.
        /// </summary>
        public void GetCameraControlViaJoyOrKey()
        {
            bool isCamConnected = false, hasControlPermission = false, hasCameraControl = false;
            GetCamStatusPermitAndControlInfo(ref isCamConnected, ref hasControlPermission, ref hasCameraControl);

            if (isCamConnected)
            {
                if (hasControlPermission && !hasCameraControl && this.IsLive)
                {
                    this.OnGetCamControlClicked(null, null);
                }
            }
        }

        /// <summary>
        /// Releases control only when the camera is connected, the user is permitted, this client
        /// holds control and the window is live.
        /// </summary>
        public void ReleaseCameraViaJoyOrKey()
        {
            bool isCamConnected = false, hasControlPermission = false, hasCameraControl = false;
            GetCamStatusPermitAndControlInfo(ref isCamConnected, ref hasControlPermission, ref hasCameraControl);

            if (isCamConnected)
            {
                if (hasControlPermission)
                {
                    if (hasCameraControl && this.IsLive)
                    {
                        this.OnReleaseCamControlClicked(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Requires control permission, a connected camera, a live window and RecordNow permission.
        /// Control is requested first if not held; that call's result is not checked before
        /// recording starts.
        /// </summary>
        public void StartManualRecordingViaJoyOrKey()
        {
            bool isCamConnected = false, hasControlPermission = false, hasCameraControl = false;
            GetCamStatusPermitAndControlInfo(ref isCamConnected, ref hasControlPermission, ref hasCameraControl);

            if (hasControlPermission)
            {
                if (isCamConnected && this.IsLive && m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.RecordNow))
                {
                    if (!hasCameraControl)
                    {
                        m_videoMngr.GetCameraControl(m_ssgId, m_camId);
                    }

                    this.StartManualRecording();
                }
            }
        }

        /// <summary>
        /// Saves a still frame without showing the dialog, only when the camera status counts as
        /// connected and the window is live; the ids are not checked for emptiness here, unlike
        /// GetCamStatusPermitAndControlInfo.
        /// </summary>
        public void SaveSnapShotViaJoyOrKey()
        {  
            VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);

            if (m_configMngr.CheckCamBasedOnStatusType(status) && this.IsLive)
            {
                MainWindow mainWnd = ViewerUIUtilities.GetCurMainWindow();

                CaptureStillFrame captureStillFrameDlg = new CaptureStillFrame(m_ssgId, m_camId);
                captureStillFrameDlg.Owner = mainWnd;
                captureStillFrameDlg.Icon = mainWnd.Icon;
                captureStillFrameDlg.SaveFileWithoutShowDialog();
            }
        }
        
        /// <summary>
        /// Maps the numeric keypad to pan and tilt directions laid out like the keypad (8 up, 9
        /// up-right, 5 centre) and Add/Subtract to tele/wide zoom. Does nothing unless this client
        /// holds camera control.
        /// </summary>
        public void ProcessPTZOperationViaKey(KeyEventArgs e)
        {
            bool hasCameraControl = m_videoMngr.HasCameraControl(m_ssgId, m_camId);

            if (hasCameraControl)
            {
                string direction = string.Empty;

                switch (e.Key)
                {
                    case Key.NumPad9:
                        direction = "up_right";
                        break;
                    case Key.NumPad8:
                        direction = "up";
                        break;
                    case Key.NumPad7:
                        direction = "up_left";
                        break;
                    case Key.NumPad6:
                        direction = "right";
                        break;
                    case Key.NumPad5:
                        direction = "centre";
                        break;
                    case Key.NumPad4:
                        direction = "left";
                        break;
                    case Key.NumPad3:
                        direction = "down_right";
                        break;
                    case Key.NumPad2:
                        direction = "down";
                        break;
                    case Key.NumPad1:
                        direction = "down_left";
                        break;
                    case Key.Add:
                        direction = "tele";
                        break;
                    case Key.Subtract:
                        direction = "wide";
                        break;
                    // Any other key returns here, so the camera preset is not reset for it.
                    default:
                        return;
                }


                // After the switch, direction is never empty, because unmapped keys have already
                // returned.
                if (!string.IsNullOrEmpty(direction))
                {
                    // Pan and tilt moves always use speed "2"; zoom uses "0" only when the
                    // camera's configured zoom speed is "Slow". Both pan and tilt speed values are
                    // sent as "100".
                    string speed = "2";
                    if (string.Equals(direction, "tele") || string.Equals(direction, "wide"))
                    {
                        string zoomSpeed = m_configMngr.GetZoomSpeed(m_ssgId, m_camId, false);
                        if (string.Equals(zoomSpeed, "Slow"))
                        {
                            speed = "0";
                        }
                    }
                    m_camSettingsMngr.SetDirectionAndSpeed(m_ssgId, m_camId, "100", "100", speed, direction, m_isOldCameraSeries);
                }

                // Any handled key clears the selected camera preset.
                CameraControl.ResetCameraPreset();
            }
        }

        /// <summary>
        /// Runs the centre-on-click action when there is no layout manager, or when the window
        /// shows the cross cursor over video and no drag-to-move or area-zoom operation is active
        /// in the matching control mode.
        /// </summary>
        private void PTZControlCenter(Point ptCurPosition)
        {
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            if (layoutUIMngr == null ||
                (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.DragtoMove &&
                this.m_isDragToMove == false &&
                this.Cursor == Cursors.Cross && m_isVideoWindow == true)
                ||
                (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.AreaZoom &&
                this.m_isAreaZoom == false &&
                this.Cursor == Cursors.Cross && m_isVideoWindow == true))
            {
                ProcessPTZControlCenter(ptCurPosition);
            }
        }

        /// <summary>
        /// Re-centres and zooms the camera on the drawn area-zoom rectangle. The rectangle centre
        /// is converted from pixels to pan and tilt angles through PTOnScreen using the camera's
        /// limits and current position; the new zoom scales the current zoom by the ratio of the
        /// rectangle width to this element's width. Any exception is logged, not rethrown.
        /// </summary>
        private void PTZControlAreaZoom()
        {
            if (m_isAreaZoom)
            {
                try
                {
                    Point ptCenter = new Point();
                    ptCenter.X = this.m_rectAreaZoom.X + this.m_rectAreaZoom.Width / 2;
                    ptCenter.Y = this.m_rectAreaZoom.Y + this.m_rectAreaZoom.Height / 2;

                    int width = (int)m_rect.Width;
                    int x = (int)ptCenter.X;

                    double vtRatio = m_rect.Width / m_rect.Height;
                    double imgRatio = m_imageWidth / m_imageHeight;

                    // When the window is wider than the image, the image is pillarboxed, so x is
                    // shifted by the side bar width and clamped into the image. For example, an
                    // 800x300 area with a 640x480 image gives adjustedWidth 400 and differWidth
                    // 200, so a centre at x=500 becomes 300. Only the horizontal case is handled;
                    // y passes through unchanged.
                    if (vtRatio > imgRatio)
                    {
                        double adjustedWidth = imgRatio * m_rect.Height;
                        double differWidth = (m_rect.Width - adjustedWidth) / 2;
                        width = (int)adjustedWidth;

                        x = x - (int)differWidth;

                        if (x < 0)
                        {
                            x = 0;
                        }

                        if (x >= adjustedWidth)
                        {
                            x = (int)adjustedWidth - 1;
                        }
                    }

                    // The screen size uses the adjusted width, and the pan, tilt and zoom ranges
                    // come from the camera's current settings.
                    PTOnScreen ptOnScreen =
                        new PTOnScreen(new Size(width, m_rect.Height),
                            (int)m_videoMngr.GetMaxPanLeft(m_ssgId, m_camId),
													  (int)m_videoMngr.GetMaxPanRight(m_ssgId, m_camId),		
                            (int)m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId),
                            (int)m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId),
                            Int32.MinValue, Int32.MaxValue,
                            (int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).ZoomLimitMin,
                            (int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).ZoomLimitMax);

                    // The current tilt is clamped into the tilt-down to tilt-up range before it is
                    // given to PTOnScreen.
                    int nTilt = (int)m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                    if (nTilt < m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId))
                    {
                        nTilt = (int)m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId);
                    }
                    else if (nTilt > m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId))
                    {
                        nTilt = (int)m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId);
                    }

                    string isString = VVM_VideoMngr.GetInstance().GetIsString(m_ssgId, m_camId);

                    // A failure in setting the camera parameters or the click point returns
                    // without a log entry; only a failed degree conversion is logged.
                    if (!ptOnScreen.SetCamParam((int)m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId), nTilt,
                                (int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).CurrentZoom, 0, isString))
                    {
                        return;
                    }

                    if (!ptOnScreen.SetClickXY(x, (int)ptCenter.Y))
                    {
                        return;
                    }

                    if (!ptOnScreen.ConvertPixelsToDeg())
                    {
                        VLM.VLM_LogMngr.GetInstance().LogEx(
                            VLM.VLM_LogLevel.Error, __MODULE_NAME__,
                            "ConvertPixelsToDeg failed.");
                        return;
                    }

                    ZoomSettings zoomSettings = m_videoMngr.GetZoomSettings(m_ssgId, m_camId);
                    double newZoomValue = zoomSettings.CurrentZoom;

                    // Zoom in: for example, current zoom 20 with a 200-pixel rectangle in an
                    // 800-pixel window gives 5, raised to ZoomLimitMin if below it. Zoom out uses
                    // the inverse ratio, giving 80 for the same values, capped at ZoomLimitMax.
                    // Either way, no change is made when the current zoom is already at the
                    // relevant limit.
                    if (m_isAreaZoomIn)
                    {
                        if (zoomSettings.CurrentZoom != zoomSettings.ZoomLimitMin)
                        {
                            newZoomValue = zoomSettings.CurrentZoom * m_rectAreaZoom.Width / this.Width;
                            newZoomValue = Math.Round(newZoomValue);
                            if (newZoomValue < zoomSettings.ZoomLimitMin)
                            {
                                newZoomValue = zoomSettings.ZoomLimitMin;
                            }
                        }
                    }
                    else
                    {
                        if (zoomSettings.CurrentZoom != zoomSettings.ZoomLimitMax)
                        {
                            newZoomValue = zoomSettings.CurrentZoom * this.Width / m_rectAreaZoom.Width;
                            newZoomValue = Math.Round(newZoomValue);

                            if (newZoomValue > zoomSettings.ZoomLimitMax)
                            {
                                newZoomValue = zoomSettings.ZoomLimitMax;
                            }
                        }
                    }

                    // Pan, tilt and zoom are sent together in one call.
                    CSM_CameraSettingsMngr.GetInstance().SetPanTiltZoom(m_ssgId, m_camId,
                        ptOnScreen.GetAnglePan(), ptOnScreen.GetAngleTilt(), newZoomValue);

                    CameraControl.ResetCameraPreset();
                }
                catch (Exception ex)
                {
                    VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error,
                        __MODULE_NAME__, "PTZControlAreaZoom Error \n" + ex.ToString());
                }
            }
        }


        /// <summary>
        /// Turns a drag arrow into a pan/tilt direction and speed. With five or more pixels on both
        /// axes the move is diagonal; with five or more on X only it is a pure pan; otherwise it is
        /// a tilt. A positive X gives a leftward direction and a positive Y an upward one: for
        /// example X=-20, Y=3 gives PanRight. A new direction is sent at once; a speed change in
        /// the same direction is deferred to the timer.
        /// </summary>
        private void PTZControlDragToMove(double arrowLengthX, double arrowLengthY,
                            int currXArrowLenPercentage, int currYArrowLenPercentage,
                            bool isChangePTSpeed)
        {
            string direction = string.Empty;
            ArrowDirection arrowDirection = ArrowDirection.None;

            if (System.Math.Abs(arrowLengthX) >= 5) // half displayed triangle length
            {
                if (System.Math.Abs(arrowLengthY) >= 5)
                {
                    if (arrowLengthX > 0)
                    {
                        if (arrowLengthY > 0)
                        {
                            arrowDirection = ArrowDirection.UpLeft;
                        }
                        else
                        {
                            arrowDirection = ArrowDirection.DownLeft;
                        }
                    }
                    else
                    {
                        if (arrowLengthY > 0)
                        {
                            arrowDirection = ArrowDirection.UpRight;
                        }
                        else
                        {
                            arrowDirection = ArrowDirection.DownRight;
                        }
                    }
                }
                else
                {
                    if (arrowLengthX > 0)
                    {
                        arrowDirection = ArrowDirection.PanLeft;
                    }
                    else
                    {
                        arrowDirection = ArrowDirection.PanRight;
                    }
                }
            }
            else
            {
                // Below the X threshold the Y sign alone decides, so Y of zero gives TiltDown.
                if (arrowLengthY > 0)
                {
                    arrowDirection = ArrowDirection.TiltUp;
                }
                else
                {
                    arrowDirection = ArrowDirection.TiltDown;
                }
            }

            if (arrowDirection != ArrowDirection.None)
            {
                // The direction string is built only when the direction changed or a speed change
                // was requested; otherwise it stays empty.
                if (m_prevArrowDirection != arrowDirection || isChangePTSpeed == true)
                {
                    direction = GetConvertedDirection(arrowDirection);
                }
            }

            string currentPTSpeed = m_configMngr.GetPTSpeed(m_ssgId, m_camId, false);
            // On a direction change any pending timed speed command is stopped, the move is sent
            // with the arrow percentages as pan and tilt speeds, and those percentages are kept as
            // the last values sent.
            if (m_prevArrowDirection != arrowDirection)
            {
                StopTimerForPTSpeedDragToMove();
                if (!String.IsNullOrEmpty(direction))
                {
                    m_camSettingsMngr.SetDirectionAndSpeed(m_ssgId, m_camId,
                        currXArrowLenPercentage.ToString(), currYArrowLenPercentage.ToString(), "2",
                        direction, m_isOldCameraSeries);
                    m_oldPanSpeedValue = currXArrowLenPercentage.ToString();
                    m_oldTiltSpeedValue = currYArrowLenPercentage.ToString();
                }
            }
            else
            {
                if (isChangePTSpeed == true)
                {

                    // If the ptspeed (which is set at console) is slow, we need a specific command for that:
                    // "AdjustPTSpeedForJoystickSlow" instead of "AdjustPTSpeedForJoystick"
                    this.m_panTiltSpeedCommand = "AdjustPTSpeedForJoystick" + currentPTSpeed;
                    this.m_panSpeedValue = currXArrowLenPercentage.ToString();
                    this.m_tiltSpeedValue = currYArrowLenPercentage.ToString();
                    this.m_direction = direction;

                    this.m_shouldSendPTSpeedCmdDrag = isChangePTSpeed;
                    StartTimerForPTSpeedDragToMove();                    
                }
            }

            // Stored after both branches so the next call can detect a change of direction.
            this.m_prevArrowDirection = arrowDirection;

            CameraControl.ResetCameraPreset();
        }
       
        /// <summary>
        /// Translates an arrow direction to the camera direction string; None and any unmapped
        /// value give an empty string.
        /// </summary>
        private string GetConvertedDirection(ArrowDirection arrowDirection)
        {
            string direction = string.Empty;
            switch (arrowDirection)
            {
                case ArrowDirection.TiltUp:
                    direction = "up";
                    break;
                case ArrowDirection.UpRight:
                    direction = "up_right";
                    break;
                case ArrowDirection.PanRight:
                    direction = "right";
                    break;
                case ArrowDirection.DownRight:
                    direction = "down_right";
                    break;
                case ArrowDirection.TiltDown:
                    direction = "down";
                    break;
                case ArrowDirection.DownLeft:
                    direction = "down_left";
                    break;
                case ArrowDirection.PanLeft:
                    direction = "left";
                    break;
                case ArrowDirection.UpLeft:
                    direction = "up_left";
                    break;
                default:
                    break;
            }
            return direction;
        }

        /// <summary>
        /// Returns true when the speed type or either arrow percentage differs from the previous
        /// call, and always records the current values. The type is Stop only when both percentages
        /// are negative. A configured speed other than "Slow" or "Normal" counts as Fast. For
        /// example, Normal with 40/10 followed by Normal with 40/12 returns true.
        /// </summary>
        private bool AdjustPTSpeedDragToMove(int currXArrowLenPercentage, int currYArrowLenPercentage)
        {
            PTSpeedType speedType = PTSpeedType.Stop;
            bool sendPTSpeedCmd = false;
            string currentPTSpeed = m_configMngr.GetPTSpeed(m_ssgId, m_camId, false);

            if (currXArrowLenPercentage >= 0 || currYArrowLenPercentage >= 0)
            {


                if (string.Equals(currentPTSpeed, "Slow"))
                {
                    speedType = PTSpeedType.Slow;
                }
                else if (string.Equals(currentPTSpeed, "Normal"))
                {
                    speedType = PTSpeedType.Normal;
                }
                else
                {
                    speedType = PTSpeedType.Fast;
                }

            }

            // A Stop speed type never requests a command, though it is still stored as the
            // previous type.
            if (speedType != PTSpeedType.Stop)
            {
                if ((speedType != m_previousPTSpeedDragToMove)
                    || (currXArrowLenPercentage != m_prevCurrXArrowLenPercentage)
                    || (currYArrowLenPercentage != m_prevCurrYArrowLenPercentage))
                {
                    sendPTSpeedCmd = true;
                }
            }

            m_prevCurrXArrowLenPercentage = currXArrowLenPercentage;
            m_prevCurrYArrowLenPercentage = currYArrowLenPercentage;
            m_previousPTSpeedDragToMove = speedType;

            return sendPTSpeedCmd;
        }

        /// <summary>
        /// Converts an arrow length to a 1-100 percentage of the maximum length, with lengths of 6
        /// or less treated as 0. For lengths above 6 the maximum is reduced by 6 twice: arrowLen 56
        /// with max 112 gives 56 / 100 = 56%. A length of 4 gives 0, which is raised to the minimum
        /// of 1.
        /// </summary>
        private int GetArrowLengthPercent(double arrowLen, double maxArrowLen)
        {
            double arrowLengthPercent;
            double threshold = 6;

            arrowLen = Math.Abs(arrowLen);

            if (arrowLen <= threshold)
            {
                arrowLen = 0;
            }
            else
            {
                maxArrowLen = maxArrowLen - threshold;
            }

            maxArrowLen = maxArrowLen - threshold;

            arrowLengthPercent = (arrowLen / maxArrowLen) * 100;

            if (arrowLengthPercent < 1)
            {
                arrowLengthPercent = 1;
            }


            if (arrowLengthPercent > 100)
            {
                arrowLengthPercent = 100;
            }

            // The cast truncates, so 56.9 gives 56.
            return (int)arrowLengthPercent;
        }

        #region Stop PTZ control
        /// <summary>
        /// Ends an active drag-to-move: cancels any pending speed command, stops the camera only if
        /// this client holds control, and removes the arrow and icon visuals from both the visual
        /// tree and m_visualList.
        /// </summary>
        private void StopDragToMoveControl()
        {
            if (m_isDragToMove)
            {
                this.m_shouldSendPTSpeedCmdDrag = false;
                StopTimerForPTSpeedDragToMove();
                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                {
                    this.m_camSettingsMngr.StopPTZOperation(m_ssgId, m_camId);
                }
                m_isDragToMove = false;

                // Resetting the previous direction and speed makes the next drag treat its first
                // direction as new, so a move command is sent.
                m_prevArrowDirection = ArrowDirection.None;
                m_previousPTSpeedDragToMove = PTSpeedType.Stop;
                if (m_visDragToMoveArrow != null)
                {
                    this.RemoveVisual(m_visDragToMoveArrow);
                    this.m_visualList.Remove(this.m_visDragToMoveArrow);
                    this.m_visDragToMoveArrow = null;
                }

                if (this.m_visIcons != null)
                {
                    this.RemoveVisual(m_visIcons);
                    this.m_visualList.Remove(this.m_visIcons);
                    this.m_visIcons = null;
                }
            }
        }

        /// <summary>
        /// Ends an active area zoom: removes the rectangle, image and icon visuals, then clears the
        /// flag, the rectangle and the zoom-in mode so the next area zoom starts from an empty
        /// rectangle.
        /// </summary>
        private void StopAreaZoomControl()
        {
            if (m_isAreaZoom)
            {
                if (m_visAreaZoomRect != null)
                {
                    RemoveVisual(m_visAreaZoomRect);
                    m_visualList.Remove(m_visAreaZoomRect);
                    m_visAreaZoomRect = null;
                }

                if (m_visAreaZoomImg != null)
                {
                    // The image visual is rendered once more, drawing at the area-zoom rectangle,
                    // before it is removed.
                    using (DrawingContext drawingContext = m_visAreaZoomImg.RenderOpen())
                    {
                        drawingContext.DrawImage(null, this.m_rectAreaZoom);
                    }

                    RemoveVisual(m_visAreaZoomImg);
                    m_visualList.Remove(m_visAreaZoomImg);
                    m_visAreaZoomImg = null;
                }

                if (this.m_visIcons != null)
                {
                    this.RemoveVisual(m_visIcons);
                    this.m_visualList.Remove(this.m_visIcons);
                    this.m_visIcons = null;
                }

                m_isAreaZoom = false;
                this.m_rectAreaZoom.X = 0;
                this.m_rectAreaZoom.Y = 0;
                this.m_rectAreaZoom.Width = 0;
                this.m_rectAreaZoom.Height = 0;
                m_isAreaZoomIn = false;
            }
        }

        /// <summary>
        /// Cancels centre, drag-to-move or area-zoom control according to the current control mode,
        /// then stops any joystick movement in progress. The layout manager is used without a null
        /// check.
        /// </summary>
        public void CancelPTZControl()
        {
            this.m_isPTControlCenter = false;
            // if DragToMove control mode is set
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.DragtoMove)
            {
                this.StopDragToMoveControl();
            }
            else if (layoutUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.AreaZoom)
            {
                this.StopAreaZoomControl();
            }
            // A joystick move in progress has its pending speed command cancelled and its timer
            // stopped before the stop command is sent, and the moving flag is cleared.
            if (m_PTZMovingStateValue)
            {
                // Send Stop command when losing mouse capture
                m_shouldSendPTSpeedCmdJoy = false;
                StopTimerForPTSpeedJoystick();

                m_camSettingsMngr.StopPTZOperation(m_ssgId, m_camId);

                m_PTZMovingStateValue = false;
            }
        }
        #endregion
        /// <summary>
        /// The zoom timer is stopped while a tick is handled and restarted at the end. Ticks count
        /// up to StandbyBeforeFadeCount; the next tick sets the fade flag, and every tick after
        /// that queues FadeZoomSlider on the UI thread. For example, with a limit of 3, ticks 1-3
        /// count, tick 4 sets the flag and tick 5 first fades.
        /// </summary>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            m_zoomTimer.Stop();
            if (!m_fadeFlag)
            {
                if (m_fadeCount < StandbyBeforeFadeCount)
                {
                    m_fadeCount++;
                }
                else
                {
                    m_fadeFlag = true;
                }
            }
            else
            {
                SetZoomSliderDelegate setZoomSlider = new SetZoomSliderDelegate(FadeZoomSlider);
                Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new SetZoomSliderDelegate(setZoomSlider));
            }

            m_zoomTimer.Start();
        }
                
        /// <summary>
        /// One-shot: the timer is stopped on its first tick and the Digital PTZ video format option
        /// is then enabled on the UI thread.
        /// </summary>
        private void OnEnableDigitalPTZTimerElapsed(object sender, EventArgs e)
        {
            m_changeDigitalPTZVideoFormatTimer.Stop();

            Dispatcher.BeginInvoke(m_enableVFSubmenuOption, VVM.VideoFormatType.DigitalPTZ);
        }

        /// <summary>
        /// Creates the drag-to-move speed timer on first use with the handler it shares with the
        /// joystick timer, and starts it only if it is not already running, so repeated calls do
        /// not restart it.
        /// </summary>
        public void StartTimerForPTSpeedDragToMove()
        {
            if (this.m_panTiltSpeedCmdTimerDragToMove == null)
            {
                this.m_panTiltSpeedCmdTimerDragToMove = new ViewerTimer(PanTiltSpeedCommandTimerInterval);
                this.m_panTiltSpeedCmdTimerDragToMove.SetElapsedEventHandler(this.OnPTSpeedJoystickAndDragToMoveTimerElapsed);
            }

            if (this.m_panTiltSpeedCmdTimerDragToMove.Enabled == false)
            {
                this.m_panTiltSpeedCmdTimerDragToMove.Start();
            }
        }

        /// <summary>
        /// Stopping is skipped when the timer was never created or is already stopped.
        /// </summary>
        public void StopTimerForPTSpeedDragToMove()
        {
            if (this.m_panTiltSpeedCmdTimerDragToMove != null)
            {
                if (this.m_panTiltSpeedCmdTimerDragToMove.Enabled == true)
                {
                    this.m_panTiltSpeedCmdTimerDragToMove.Stop();
                }
            }
        }

        /// <summary>
        /// Same lazy create-and-start as the drag-to-move timer, using its own timer instance but
        /// the same elapsed handler and interval.
        /// </summary>
        public void StartTimerForPTSpeedJoystick()
        {
            if (this.m_panTiltSpeedCmdTimerJoystick == null)
            {
                this.m_panTiltSpeedCmdTimerJoystick = new ViewerTimer(PanTiltSpeedCommandTimerInterval);
                this.m_panTiltSpeedCmdTimerJoystick.SetElapsedEventHandler(this.OnPTSpeedJoystickAndDragToMoveTimerElapsed);
            }
            if (this.m_panTiltSpeedCmdTimerJoystick.Enabled == false)           // check if the timer is enabled
            {
                this.m_panTiltSpeedCmdTimerJoystick.Start();
            }
        }
    }
}
