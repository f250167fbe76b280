using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using IViewerInterface;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// <para>
    /// A FrameworkElement that implements various behaviours such
    /// as displaying text, status updates, stream updates, receive
    /// mouseclicks, rendering, etc.
    /// </para>
    /// </summary>
#pragma warning disable 0067
#pragma warning disable 0649
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement,
                                    IDisposable,
                                    IPluginController, VVM.IAVSynchronizable
#pragma warning restore
    {
        #region properties

        /// <summary>
        /// Gets the camera id of this video renderwindow
        /// </summary>
        public string CamId
        {
            get { return m_camId; }
        }

        /// <summary>
        /// Gets the SSG id
        /// </summary>
        public string SsgId
        {
            get { return m_ssgId; }
        }

        /// <summary>
        /// Gets the camera callback object for this video window
        /// </summary>
        public VVM.VVM_CameraCallback CameraCallback
        {
            get { return m_callback; }
        }

        /// <summary>
        /// Gets whether or not this VW is live
        /// </summary>
        public bool IsLive
        {
            get { return m_isLive; }
        }

        /// <summary>
        /// Gets whether or not this VW is selected
        /// </summary>
        public bool IsSelected
        {
            get { return m_isSelected; }
        }

        /// <summary>
        /// Set/Gets whether or not the SSG is disconnected
        /// </summary>
        public bool IsSsgDisconnected { get; set; }

        /// <summary>
        /// Set/Get whether or not this video window is the first selected one
        /// </summary>
        public bool IsFirstSelected { get; set; }

        /// <summary>
        /// Get the timer which is used to draw playback modetext
        /// </summary>
        public ViewerComm.CMN.ViewerTimer Timer
        {
            get { return m_timer; }
        }

        /// <summary>
        /// Sets whether or not to pause the video playback.
        /// </summary>
        public Boolean PauseNow { set; get; }

        /// <summary>
        /// Gets whether we have started live video (as opposed to about to start live video)
        /// </summary>
        public bool IsLiveVideoStarted
        {
            get
            {
                if (m_isLive)
                {
                    return m_startLiveVideo;
                }
                return m_isLive;
            }
        }


        #endregion

        #region IStatusSubscriber, IStreamSubscriber Members

        /// <summary>
        /// Indicates a status change, invoked by video manager
        /// </summary>
        /// <param name="data">
        /// A struct containing data about the status change
        /// <list type="bullet">
        /// <item>Get the camera's properties. This parameter is returned from all get camera 
        /// configurations calls, datetime get calls, all get calls (ie get all video properties, image
        /// parameters, pan tilt zoom, etc.</item>
        /// <item>Get the main window's properties (eg datetime). This is also returned for datetime
        /// get calls to the main window.</item>
        /// <item>Get the status of the stream connection. This status indicates if the PTU stream is connected or not. 
        /// Do NOT depend on status updates from this parameter.  Instead use the camera state object.</item>
        /// </list>
        /// </param>
        public void OnStatus(VVM.StatusData data)
        {
            int mwCnt = 0;
            string selId = string.Empty;
            string selSsgId = string.Empty;


            if (m_isDisposed == true)
            {
                return;
            }
            //#51672: For performance improvement, wake up only if this is a live video window
            if (!m_isLive)
            {
                // Status updates are ignored for playback windows. Those are driven by the stream
                // callback instead.
                return;
            }

            // -1 means this window's main window was not found, so the currently active main
            // window supplies the selection data instead.
            int mainWindowIdx = GetMainWindowIdx();
            if (mainWindowIdx == -1)
            {
                mwCnt = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount();
                selId = ViewerUIUtilities.GetCurMainWindow().SelId;
                selSsgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
            }
            else
            {
                mwCnt = ViewerUIUtilities.GetMainWindow(mainWindowIdx).LytUIMngr.GetSelVWCount();
                selId = ViewerUIUtilities.GetMainWindow(mainWindowIdx).SelId;
                selSsgId = ViewerUIUtilities.GetMainWindow(mainWindowIdx).SelSsgId;
            }

            if (data.Type == VVM.StatusType.Connection)
            {
                // The camera state is stored before the UI is arranged, so that the handlers and
                // IsLiveVideoStarted checks all see the new state.
                m_cameraState = data.State;

                if (data.State == VVM.State.CONNECTED)
                {
                    SetBlankVideoImageToOpaque(false);
                    ArrangeUiOnConnectedCameraState(data);

                }
                else if (data.State == VVM.State.Disconnected)
                {
                    // if there was an ptz or wb control before we need to stop it
                    CancelPTZControl();
                    SetBlankVideoImageToOpaque(true);
                    ArrangeUiOnDisconnectedCameraState(data);
                }
                else
                {
                    CancelPTZControl();
                    ArrangeUiOnCouldNotConnectCameraState(data);

                }

                // Only enable the camera control if it is connected, otherwise it is disabled

                bool isConnected = data.State == VVM.State.CONNECTED;
                if (CameraControl.HasInstance())
                {
                    // Camera control UI follows this window only when it is the single selected
                    // window, matched on both camera id and SSG id.
                    if ((mwCnt == 1) && (selId == m_camId) && (selSsgId == m_ssgId))
                    {
                        //DE6829 - If a camera gets disconnected while webcontrol/AdvCamControl is still being active
                        //then those shall be disabled/Enabled based on connected/disconnected state of the camera..
                        CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                        CameraControl.GetInstance().UpdateZoomSlider(isConnected);
                    }
                }

                if (Audio.HasInstance())
                {
                    Audio.GetInstance().UpdateAudioUI();
                }
            }
            else if (data.Type == VVM.StatusType.CAM_CONTROL)
            {
                if (ViewerUIUtilities.GetCurMainWindow() != null)
                {
                    ArrangeUiOnGetCameraControl(data, mwCnt, selId, selSsgId);
                    string eventPath;
                    foreach (VVM.Path path in data.pathList)
                    {
                        // Paths are lower-cased and compared against lower-cased constants, making
                        // the match case-insensitive. A single match is enough to refresh the PTZ
                        // and white-balance UI once for the whole path list, so the loop breaks on
                        // it.
                        eventPath = path.Name.ToLower();
                        if ((string.Compare(eventPath, ("/CCM/CamInfo/ZoomTele").ToLower()) == 0) ||
                        (string.Compare(eventPath, ("/CCM/CamInfo/ZoomMin").ToLower()) == 0) ||
                        (string.Compare(eventPath, ("/CCM/CamInfo/ZoomMax").ToLower()) == 0) ||
                        (string.Compare(eventPath, ("/CCM/Control/Zoom").ToLower()) == 0) ||
                            IsSmartDigitalZoomEventPath(eventPath) ||
                        (eventPath.Contains("pan") == true) || (eventPath.Contains("tilt") == true) ||
                        (eventPath.Contains("/wb/bgain") == true) || (eventPath.Contains("/wb/rgain") == true))
                        {
                            UpdateUiForPtzwb(data.pathList, mwCnt, selId, selSsgId);
                            break;
                        }
                    }
                }
            }
            else if (data.Type == VVM.StatusType.Resolution)
            {
                if (data.pathList != null)
                {
                    if (string.Equals(data.mainWindowID, GetMainWindowId()))
                    {
                        for (int i = 0; i < data.pathList.Count; i++)
                        {
                            VVM.VWResolutionType resolution = (VVM.VWResolutionType)data.pathList[i].Value;
                            m_resolution = resolution;
                            // For StretchToFill, the zoom marker update is deferred through
                            // m_needUpdateZoomMarker. Every other resolution updates it
                            // immediately. When several paths arrive, the last one decides the
                            // final resolution.
                            if (m_resolution == VVM.VWResolutionType.StretchToFill)
                            {
                                m_needUpdateZoomMarker = true;
                            }
                            else
                            {
                                UpdateZoomMarker(m_resolution);
                            }
                        }
                    }
                }
            }
            else if (data.Type == VVM.StatusType.SearchResponse)
            {
                // A search response is treated as an SSG disconnection: the video is blanked, the
                // menus are disabled, the zoom slider is hidden and the camera name is cleared.
                SetBlankVideoImageToOpaque(true);
                DrawManualRecordingMessage(string.Empty);
                DrawMessage(System.Windows.Application.Current.FindResource("VWSSGDisconnected") as string);

                DisableMenuItems();
                ZoomSlider zoomSlider = null;

                GetVideoWindowZoomSlider(ref zoomSlider);

                if (zoomSlider != null)
                {
                    zoomSlider.Visibility = System.Windows.Visibility.Collapsed;
                }

                CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                // Clear name in title bar
                UpdateCameraName(string.Empty);
            }
        }
        /// <summary>
        /// Returns true only for the five exact smart digital zoom paths. The caller has already
        /// lower-cased eventPath.
        /// </summary>
        private Boolean IsSmartDigitalZoomEventPath(string eventPath)
        {
            if (
            string.Compare(eventPath, ("/CCM/CamInfo/ZoomSmartDigi/JPEG1").ToLower()) == 0 ||
            string.Compare(eventPath, ("/CCM/CamInfo/ZoomSmartDigi/JPEG2").ToLower()) == 0 ||
            string.Compare(eventPath, ("/CCM/CamInfo/ZoomSmartDigi/JPEG3").ToLower()) == 0 ||
            string.Compare(eventPath, ("/CCM/CamInfo/ZoomSmartDigi/H264_1").ToLower()) == 0 ||
            string.Compare(eventPath, ("/CCM/CamInfo/ZoomSmartDigi/H264_2").ToLower()) == 0
              )
            {
                return true;
            }
            return false;

        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Unregister client callbacks
        /// </summary>
        public void UnregisterCallbacks()
        {
            Collection<CMN.keyWords> viewerSettingClient = new Collection<CMN.keyWords>();
            viewerSettingClient.Add(CMN.keyWords.CONFIG_DURATION);
            viewerSettingClient.Add(CMN.keyWords.CONFIG_DURATION);
            // Each registration is undone with a new delegate built over the same method. Delegate
            // equality compares target and method, so the matching registration is removed.
            m_viewerSettingsDP.UnregisterClient(viewerSettingClient, new CMN.CMN_ViewerSettingsDataProvider.NotifCallBack(ViewerSettingsNotifCallback));
            viewerSettingClient.Clear();
            viewerSettingClient.Add(CMN.keyWords.CONFIG_DURATION);
            m_viewerSettingsDP.UnregisterClient(viewerSettingClient, new CMN.CMN_ViewerSettingsDataProvider.NotifCallBack(UpdateManualRecordingDuration));
            // Unregister camera callback for camera status update (Added for Disable/Enable cameras)
            m_configMngr.UnregisterForCamStatus(new VCM.CameraStatusUpdateCallback(UpdateCameraStatus));

            VCM.VCM_ConfigMngr.GetInstance().UnregisterForCamStatus(new VCM.CameraStatusUpdateCallback(UpdateCameraStatus));

            // Unregister callbacks for camera update for (add/remove/rename cameras)
            if (m_isVideoWindow && ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId).Count == 1)
            {
                m_configMngr.UnregisterForPermissions(new VCM.PermissionUpdateCallback(UpdateForPermissionChange));

                m_configMngr.UnregisterClient(new VCM.ConfigUpdateCallback(OnConfigUpdateCb));
            }

            if (m_configMngr != null)
            {
                // Unregister for Manual Recording Starting, Start, Ending events
                m_configMngr.UnregisterForManualRecordingStarted(new VCM.ManualRecordingStartedCallback(OnManualRecordingStartedCallback));
                m_configMngr.UnregisterForManualRecordingStarting(new VCM.ManualRecordingStartingCallback(OnManualRecordingStartingCallback));
                m_configMngr.UnregisterEndingManualNotifyCallback(m_ssgId, m_camId, new VCM.EndingManualNotifyCallback(DisplayEndingManual));
            }

            if (m_callback != null)
            {
                // The callback hooks are cleared so that the video manager can no longer call back
                // into this window after unregistering.
                m_callback.OnImageUpdate = null;
                m_callback.OnStatusCallback = null;
                m_callback.OnStreamCallback = null;
                m_callback.OnNotifyVideoWindowCallback = null;
                m_callback.UnRegisterForAVSync();
                m_callback.OnBlankVideoImageCallback = null;
            }
            if (m_videoMngr != null)
            {
                // The flag prevents unregistering screen status updates twice.
                if (m_isSsUpdateCbRegistered)
                {
                    m_videoMngr.UnregisterForSsStatusUpdates();
                    m_isSsUpdateCbRegistered = false;
                }

                m_videoMngr.UnregisterForResumeStreamCallback(new VVM.ResumeStreamDelegate(ResumePlaybackStream));

                SSC.SSC_SSGObject ssgObject = SSC.SSC_SSGCommMngr.GetInstance().GetSSGObject(m_ssgId);

                if (ssgObject != null)
                {
                    ssgObject.UnregisterForDataConnectionRecovery(new SSC.OnDataConnectionRecoveryDelegate(OnDataConnectionRecovery));
                }

                m_videoMngr.UnregisterForH264TwoStateChanged(new VVM.H264TwoStateChangedDelegate(EnableDisableH264TwoOption));
            }

            // Function pointers
            m_applyPluginsCaller = null;
            m_showMessageDelegate = null;
            m_enableVFSubmenuOption = null;
        }

        /// <summary>
        /// Arranges ui on connected camera state status.
        /// </summary>
        /// <param name="data">StatusData</param>
        private void ArrangeUiOnConnectedCameraState(VVM.StatusData data)
        {
            HideMessage();
            // The default resolution is set before live video starts, so the stream opens at that
            // resolution.
            VVM.VVM_VideoMngr.GetInstance().SetCamDefaultResolution(m_ssgId, m_camId);
            StartLiveVideo();

            int mainWindowIdx = GetMainWindowIdx();
            LYT.LYT_Layout lytMgr = null;
            if (mainWindowIdx != -1)
            {
                MainWindow mainWindowPtr = ViewerUIUtilities.GetMainWindow(mainWindowIdx);
                lytMgr = mainWindowPtr.LytUIMngr.GetCurrentLayout();

                // The taken resolution is saved to the layout, keyed by the SSG id concatenated
                // with the camera id, so it can be reused when the layout is reopened. C300 series
                // cameras are skipped.
                if ((lytMgr != null) && (!m_videoMngr.IsC300Series(m_ssgId, m_camId)))
                {
                    //Save the resolutionlist to be used when re-opening
                    VVM.VWResolutionType takenRes = m_videoMngr.GetResolution(m_ssgId, m_camId, m_mainWindowId);
                    lytMgr.AddToResolutionList(m_ssgId + m_camId, takenRes);
                }
            }
            // Get the updated currentState of a camera object and pass it to CSM
            String curInterface = VVM.VVM_VideoMngr.GetInstance().GetCurrentState(m_ssgId, m_camId);
            String camModel = VVM.VVM_VideoMngr.GetInstance().GetCamModel(m_ssgId, m_camId);

            m_cameraSettingsNode = CSM.CSM_CameraSettingsMngr.GetInstance().TransformToCameraSettingsInfo(m_ssgId, m_camId, curInterface, camModel);

            VCM.VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
            bool hasCamStatus = m_configMngr.CheckCamBasedOnStatusType(status);

            //Check to see if the visual window instance is not null and starts liveVideo(for assigning panorama support)
            if (Panorama.HasInstance() && IsLiveVideoStarted)
            {
                VideoWindowFrameworkElement visWindow = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();

                if (visWindow != null && String.Equals(m_camId, visWindow.m_camId) &&
                    String.Equals(m_ssgId, visWindow.SsgId))
                {
                    Panorama panoramaIns = Panorama.GetInstance(m_ssgId, m_camId);
                    panoramaIns.UpdatePanoramaUI(m_ssgId, m_camId);
                }
            }

            EnableMenuItems();
            m_isReadyToProcess = true;

            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            if (mainWindow != null)
            {
                bool isSingleCamSelected = (mainWindow.LytUIMngr.GetSelVWCount() == 1);
                // Recording counts as blocking when manual recording is active but was not started
                // from here. In that case, or when the window is neither the single selection nor
                // selected, the record button is disabled.
                bool isManualRecording = !(m_configMngr.HasStartedManualRecording(m_ssgId, m_camId)) && m_configMngr.IsManuallyRecording(m_ssgId, m_camId);

                if (isManualRecording || (!(isSingleCamSelected) && !(this.IsSelected)))
                {
                    ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, m_ssgId, m_camId);
                }
                else
                {
                    ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), hasCamStatus, m_ssgId, m_camId);
                }

                mainWindow.controlButtonCaptureStillFrame.IsEnabled = isSingleCamSelected;

                if (!(isSingleCamSelected) && !(this.IsSelected))
                {
                    mainWindow.controlButtonGetCameraControl.IsEnabled = false;
                }
                else
                {
                    // Camera control needs an enabled camera status, a model other than Axis, and
                    // the Control permission.
                    mainWindow.controlButtonGetCameraControl.IsEnabled = (hasCamStatus == true)
                                                                     && (m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) == false)
                                                                     && m_configMngr.HasPermissionForCamera(m_ssgId, m_camId,
                                                                     VCM.VCM_PermissionType.Control);

                }
            }
        }

        /// <summary>
        /// Arranges ui on 'Could not connect' camera state.
        /// </summary>
        /// <param name="data">StatusData</param>
        private void ArrangeUiOnCouldNotConnectCameraState(VVM.StatusData data)
        {
            // If there is an error connecting to the camera, then the 
            // window should be disabled and a message should display
            SetLiveVideoToStop();
            SetBlankVideoImageToOpaque(true);
            Audio audioRef = Audio.HasInstance() ? Audio.GetInstance() : null;
            if (audioRef != null)
            {
                if (audioRef.IsVisible)
                {
                    audioRef.StopListenToAudio();
                }
            }
            DrawMessage(System.Windows.Application.Current.FindResource("VWCouldNotConnectToCamera") as string);

            // Draw once when the camera control calls the message.
            // It gets updated by the stream callback, so set shouldNotBeDrawn to true
            if (m_drawInvoked > 0)
            {
                m_shouldNotBeDrawn = true;
            }

            // log (encryption) indicating that camera server encryption was not setup properly, which is causing
            // a camera connection failure
            if (m_configMngr.CheckCameraServerSSL(m_ssgId, m_camId))
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.WARNING, String.Format("(SSL Encryption) Could not connect to camera {0}.", m_camId));
            }

            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            if (mainWindow != null)
            {
                bool isSingleCamSelected = (mainWindow.LytUIMngr.GetSelVWCount() == 1) && (this.IsSelected == true);

                // Check if single camera is selected and belongs to the current video window
                if (isSingleCamSelected)
                {
                    // Controls are disabled only while live video has not started. This avoids
                    // tearing down the UI of a stream that is already running.
                    if (!(IsLiveVideoStarted))
                    {
                        DisableMenuItems();
                        ShowHideCameraControl();
                        ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, m_ssgId, m_camId);
                        mainWindow.controlButtonGetCameraControl.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a configuration update to the video windows of the SSG
        /// </summary>
        /// <param name="ssgId">SSG Id</param>
        /// <param name="id">camera/group Id</param>
        /// <param name="type">update type</param>
        private static void OnConfigUpdateCb(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            if (!string.IsNullOrEmpty(ssgId))
            {
                bool hasTagsPermissionStateChanged = false;
                // A tags permission change is detected only for cameras with a previously recorded
                // state. It compares the current HasPermittedTags result against
                // PrevCamHasTagsPermission.
                if (!string.IsNullOrEmpty(id) && VCM.VCM_ConfigMngr.GetInstance().PrevCamHasTagsPermission.ContainsKey(id))
                {
                    Collection<String> permittedTags = new Collection<String>();
                    permittedTags = VCM.VCM_ConfigMngr.GetInstance().GetPermittedTags(ssgId);
                    hasTagsPermissionStateChanged = (VCM.VCM_ConfigMngr.GetInstance().HasPermittedTags(permittedTags, ssgId, id) !=
                                  VCM.VCM_ConfigMngr.GetInstance().PrevCamHasTagsPermission[id]);
                }
                // If state changed for tags based permission, if is viewer - display message to user
                Collection<VideoWindowFrameworkElement> videoWindows = ViewerUIUtilities.GetAllVideoWindows();
                foreach (VideoWindowFrameworkElement videoWindow in videoWindows)
                {
                    // Each window matching the SSG gets the update and decides for itself, using
                    // its own camera id, whether the update applies.
                    if (String.Equals(ssgId, videoWindow.m_ssgId))
                    {
                        videoWindow.VWConfigUpdate(ssgId, id, type);
                    }
                }
                if (hasTagsPermissionStateChanged)
                {
                    //#14219 fix: scenario: pop-up showing while adding camera to empty group
                    MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
                    ViewerUIUtilities.DisplayPermissionChangedMessage(curMainWindow);
                }
            }
        }

        /// <summary>
        /// When there is config update, Viewer changes needed for it will be done
        /// </summary>
        /// <param name="ssgId">SSG Id</param>
        /// <param name="id">camera/group Id</param>
        /// <param name="type">update type</param>
        public void VWConfigUpdate(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            if (type == VCM.VCM_UpdateType.DISCONNECT)
            {
                this.m_isDisconnectedFromSsg = true;
                if (!this.IsLive)
                {
                    // A playback stream is stopped and removed on SSG disconnect. Live streams are
                    // left to the video manager.
                    VVM.VVM_VideoMngr.GetInstance().StopPlaybackVideo(m_ssgId, m_camId, m_clientId, m_callback);
                    VVM.VVM_VideoMngr.GetInstance().RemoveStream(m_ssgId, m_camId, m_clientId);
                }
                SetBlankVideoImageToOpaque(true);
                DrawMessage(System.Windows.Application.Current.FindResource("VWSSGDisconnected") as string);
            }
            else if (type == VCM.VCM_UpdateType.ADD_SSG)
            {
                m_isDisconnectedFromSsg = false;
                SSC.SSC_SSGObject ssgObject = SSC.SSC_SSGCommMngr.GetInstance().GetSSGObject(ssgId);
                if (ssgObject != null)
                {
                    // Unregistering before registering keeps a repeated CONNECT from adding the
                    // recovery callback twice.
                    ssgObject.UnregisterForDataConnectionRecovery(new SSC.OnDataConnectionRecoveryDelegate(OnDataConnectionRecovery));
                    ssgObject.RegisterForDataConnectionRecovery(new SSC.OnDataConnectionRecoveryDelegate(OnDataConnectionRecovery));
                }
            }
            else if (!string.IsNullOrEmpty(id) && string.Equals(id, m_camId) && type == VCM.VCM_UpdateType.CameraKeywords)
            {
                Collection<String> permittedTags = new Collection<String>();
                permittedTags = m_configMngr.GetPermittedTags(ssgId);
                // The previous tags permission is recorded only when the SSG has permitted tags.
                // An empty tag list leaves the stored value unchanged.
                if (permittedTags.Count != 0)
                {
                    m_configMngr.PrevCamHasTagsPermission[id] = m_configMngr.HasPermittedTags(permittedTags, ssgId, id);
                }

                if (this.IsLive)
                {
                    if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, this.CamId, VCM.VCM_PermissionType.LiveViewing))
                    {
                        // Live video is torn down only if it had actually started. Camera control
                        // is released, and its windows are closed, before the stream stops.
                        if (m_startLiveVideo)
                        {
                            VVM.VVM_VideoMngr.GetInstance().ReleaseCameraControl(m_ssgId, m_camId);

                            ShowZoomSlider(false);

                            // Close the advanced camera control
                            if (AdvancedCameraControl.HasInstance())
                            {
                                AdvancedCameraControl.GetInstance().Close();
                            }

                            // Destroy the Camera Control, if it is open for video window camera
                            if (CameraControl.HasInstance())
                            {
                                CameraControl.GetInstance().Close();
                            }

                            StopLiveVideo();
                            SetBlankVideoImageToOpaque(true);
                            DrawMessage(System.Windows.Application.Current.FindResource("VWViewLiveVideoNoPermission") as string);
                        }
                    }
                    else
                    {
                        if (!m_startLiveVideo)
                        {
                            StartLiveVideo();
                        }
                    }

                    if (!m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) &&
                        m_videoMngr.IsConnected(m_ssgId, m_camId))
                    {
                        // The evaluation order matters. Release is attempted only when control is
                        // held and the Control permission is missing, and the UI is updated only
                        // if the release succeeds.
                        if ((m_videoMngr.HasCameraControl(m_ssgId, m_camId) == true)
                        && (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, this.CamId, VCM.VCM_PermissionType.Control) == false)
                        && ((m_videoMngr.ReleaseCameraControl(m_ssgId, m_camId)) == true))
                        {
                            ShowHideCameraControl();
                            ResetFadeFlags();
                            CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                        }
                    }
                }
                else
                {
                    bool previousPermissionState = m_hasPlaybackVideoPermission;
                    m_hasPlaybackVideoPermission = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, this.CamId, VCM.VCM_PermissionType.PlaybackVideo);

                    if (!m_hasPlaybackVideoPermission)
                    {
                        StopPlaybackVideo();
                        SetBlankVideoImageToOpaque(true);
                        DrawMessage(System.Windows.Application.Current.FindResource("VWCantPlaybackRecordedVideo") as string);
                    }
                    else
                    {
                        // Playback resumes at the last timestamp, at normal rate, only on a
                        // transition from no permission to permission.
                        if (!previousPermissionState && m_hasPlaybackVideoPermission)
                        {
                            DateTime tempCurDateTime = new DateTime();
                            tempCurDateTime = m_curDateTime;

                            StartPlaybackVideo(tempCurDateTime, VVM.PlaybackRate.Normal);
                        }
                    }
                }
            }
            else if (type == VCM.VCM_UpdateType.SENDPTZSTATUS)
            {
                if (id == m_camId)
                    if (CameraControl.HasInstance())
                    {
                        CameraControl.UpdateCamControlUI(id, ssgId);
                    }
            }
        }

        /// <summary>
        /// OnDisplayTimerActivityElapsed: Callback method assigned in DisplayLostCameraControlMessage and WaitingForCameraControlMessage
        /// functions. Displays "Camera control available in <X> seconds" ,"Camera control will be lost in <x> seconds",
        /// "Unavailable <ptz/wb>" messages or "The Disconnected Camera Control" and removes messages when count = 0.
        /// </summary>
        /// <param name="count">
        /// <list type="bullet">
        /// <item>In case of DisplayLostCameraControlMessage -
        /// (-1) : Show <"TheDisconnectedCameraControlMessage"> and Buttons Panel alone on the RenderWindow
        /// (count &gt; 0) :  Show <"CameraControlWillBeLostMessage"> Alone on the RenderWindow
        /// (0) : Clears Pan/Tilt/WB message and Hides Buttons Panel
        /// (-2) : Clears "The Disconnected Camera Control" and Hides Buttons Panel</item>
        /// <item>In case of WaitingForCameraControlMessage - 
        /// (count &gt; 0) : Show <"Camera Control Available in "+count+"Seconds"> on RenderWindow
        /// (0) : Display <"Controllable Pan/Tilt/WB message for IPCamera(s)"> on RenderWindow
        /// (-1) : Clears "Camera Control Available in <X> Seconds" Message on RenderWindow</item>
        /// </list>
        /// </param>
        private void OnDisplayTimerActivityElapsed(int count)
        {
            // Timer ticks for SSGs that are not connected are ignored. The work is marshalled to
            // the dispatcher because the timer callback runs off the UI thread.
            if (SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds().Contains(m_ssgId))
            {
                // Positive counts show the countdown. -2 and 0 are handled elsewhere, and any
                // other value, such as -1, hides the message.
                if (count > 0)
                {
                    string message = string.Format((string)System.Windows.Application.Current.FindResource("VWCameraControlWillBeLostIn"), count);
                    ShowMessageDelegate delDrawMessage = new ShowMessageDelegate(DrawMessage);
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delDrawMessage, message);
                    m_drawInvoked++;
                }
                else if (count != -2 && count != 0) //count = -2 implies that its DisplayLostCameraControl fragement which was
                {                                   //done in the WindowThreadPool Thread
                    HideMessageDelegate delHideMessage = new HideMessageDelegate(HideMessage);
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delHideMessage);
                }
            }
        }

        /// <summary>
        /// Hides the current message
        /// </summary>
        public void HideMessage()
        {
            // Messages are not hidden while this window is in viewer PTZ mode.
            if (false == m_isViewerPTZ)
            {
                m_visMessage.Opacity = 0.0f; // Hide the message
                m_isMessageVisible = false;
                // Hide the shadow
                m_visMessageShadow.Opacity = 0.0f;

                m_message = null;
            }
        }

        /// <summary>
        /// Hides the current message
        /// </summary>
        /// <param name="message">player controls config update message</param>
        public void HideMessage(string message)
        {
            // Hides the message only if it is the one currently shown. This way a stale request
            // cannot hide a newer message.
            if (m_textVideoDisplayMessage != null
                && string.Equals(message, m_textVideoDisplayMessage.Text))
            {
                HideMessage();
            }
        }

        /// <summary>
        /// OnDurationElapsed callback
        /// if there was an error, this video window will remove itself
        /// </summary>
        /// <param name="sender">
        /// #Unused
        /// </param>
        /// <param name="args">
        /// #Unused
        /// </param>
        private void OnDurationElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            // Removal is queued on the UI thread. The timer is then disposed and cleared, so this
            // elapsed handler fires once.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, m_removeselfCallback, this);
            m_timer.Stop();
            m_timer.Dispose();
            m_timer = null;
        }

        /// <summary>
        /// Called when the camera control has lost its duration.  
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        private void OnLostCameraControlElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // By this time if camera is disconnected then draw proper message reflecting above
            // means video wiil not be available.
            HideMessageDelegate delHideMessage = new HideMessageDelegate(HideMessage);
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delHideMessage);

            // Once control is lost, a live window explains why video is unavailable. A disabled
            // camera takes precedence over a missing view permission.
            if (IsLive)
            {
                ShowMessageDelegate delDrawMessage = new ShowMessageDelegate(DrawMessage);

                VCM.VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                if (((Enum)status).Equals(VCM.VCM_CameraStatusType.Disabled))
                {
                    string message = System.Windows.Application.Current.FindResource("VWDisabledCamera") as string;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delDrawMessage, message);

                }

                else if (!(VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.LiveViewing)))
                {
                    string permissionError = System.Windows.Application.Current.FindResource("VWViewLiveVideoNoPermission") as string;
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delDrawMessage, permissionError);
                }
            }
        }

        /// <summary>
        /// Called when the WaitingrForCameraControl has done its job.  
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        private void OnWaitingForCameraControlElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            HideMessageDelegate delHideMessage = new HideMessageDelegate(HideMessage);
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, delHideMessage);

            VVM.VVM_VideoMngr vMngr = VVM.VVM_VideoMngr.GetInstance();
            // The wait time is reset to zero before control is requested again, so the request
            // does not wait once more.
            vMngr.CameraControlWaitTime = 0;
            vMngr.GetCameraControl(SsgId, CamId);
        }

        /// <summary>
        /// Callback function for getting the stream.
        /// </summary>
        /// <param name="streamData">
        /// Represents the data returned by the stream. The following describes the members available. Please note that
        /// this payload can be updated and more parameters can be added upon request.
        /// <list type="table">
        /// <item><term>MessageType</term>
        /// <description>Indicates if we are about to receive a stream, currently receiving a stream, or stopped receiving a stream</description>
        /// </item>
        /// <item><term>Error</term>
        /// <description>Contains the error (such as name resolution failed, connection failed) if there is one, null otherwise.</description>
        /// </item>
        /// <item><term>IsPlayback</term>
        /// <description>Indicates if the stream is live or playback</description>
        /// </item>
        /// <item><term>StreamMode</term>
        /// <description>Indicates if the stream is a frame from video, MD metadata, thumbnail response, etc.</description>
        /// </item>
        /// <item><term>VideoFormat</term>
        /// <description>The video format (JPEG, JPEG2000, MPEG4, MPEG2) of the stream</description>
        /// </item>
        /// <item><term>VsInfo</term>
        /// <description>Holds information about the VSAP stream such as the width, height, etc.</description>
        /// </item>
        /// <item><term>Image</term>
        /// <description>A byte array of the image</description>
        /// </item>
        /// </list>
        /// </param> 
        private void Stream(VVM.StreamData streamData)
        {
            bool isCurrVW = false;  // OSD update

            bool timestampRetrieved = false;
            if (m_isDisposed == true)
            {
                return;
            }

            // When first requested to connect, update or clear the UI.
            // After this, we do NOT want to update or clear the UI because we
            // cannot clear the UI if a VSAP update has come in after this. Also,
            // set the state accordingly so that we can keep track of this without
            // relying on the StreamMessageType.
            if (streamData.Error == SSC.SSC_ConnectionErrorType.SSC_ERROR_NONE
            && streamData.MessageType != VVM.StreamMessageType.Disconnected
            && CameraCallback.InternalStreamId != streamData.InternalStreamId)
            {
                // A stream with no error that is not a disconnect, and whose InternalStreamId
                // differs from this window's callback, belongs to an older or different stream and
                // is dropped. Errors and disconnects still pass through, whatever their stream id,
                // so failures are always reported.
                return;
            }

            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());

            // We now assume that we will recieve the stop command from the VideoMngr.
            // In this way, we dont have to tell the VideoMngr
            // we stop anything.
            if (m_isLive == false)
            {
                // The reference image, meaning the title bar time and the timeline, is redrawn for
                // every TimestampOnly message, but only for throttled Transitional ones.
                bool drawReferenceImage = false;

                if (streamData.MessageType == VVM.StreamMessageType.TimestampOnly)
                {
                    drawReferenceImage = true;
                }
                else if (streamData.MessageType == VVM.StreamMessageType.Transitional)
                {
                    // Environment.TickCount wraps around after about 24.9 days, and Math.Abs keeps
                    // the difference positive across that wrap. For example, a last update at 1000
                    // and a current count of 1400 give 400, which is below FlashDuration (500), so
                    // nothing is redrawn yet.
                    int timeDiff = System.Math.Abs(Environment.TickCount - m_lastTimeUpdate);

                    // Flash after a certain amount of time (used when resizing 
                    // window, where expected to get many refresh requests too
                    // quickly)
                    if (timeDiff >= FlashDuration)
                    {
                        // Transitional frames redraw the title bar and timeline at most once every
                        // 500 ms. This throttles the flood of refresh requests that arrive while
                        // the window is being resized.
                        drawReferenceImage = true;

                        // Save time
                        m_lastTimeUpdate = Environment.TickCount;
                    }
                }

                if (m_isSelected && IsFirstSelected)
                {
                    Grid grid = this.Parent as Grid;
                    LayoutUtilities.HideCameraControl(grid);
                }

                // streamData.Error is expected to be returned with LIVE streaming at some point every time ReleaseStream() is called.
                // However streamData.MessageType, as returned by VVM callback, is expected to report StreamMessageType.Connected even in Error case.
                // So StreamMessageType.Connected is not the right condition for LIVE streaming termination handling.
                // The below condition based on StreamMessageType.Disconnected is better than StreamMessageType.Connected for playback streaming termination
                if (streamData.MessageType == VVM.StreamMessageType.Disconnected)
                {
                    VVM.VVM_VideoMngr.GetInstance().StopPlaybackVideo(m_ssgId, m_camId, m_clientId, m_callback);
                    VVM.VVM_VideoMngr.GetInstance().RemoveStream(m_ssgId, m_camId, m_clientId);
                    if (IsSsgDisconnected == true)
                    {
                        SetBlankVideoImageToOpaque(true);
                        DrawMessage(System.Windows.Application.Current.FindResource("VWSSGDisconnected") as string);
                    }
                }

                if (streamData.Error != SSC.SSC_ConnectionErrorType.SSC_ERROR_NONE)
                {
                    SetBlankVideoImageToOpaque(true);
                    DrawMessage(System.Windows.Application.Current.FindResource("VWCantConnectToSSG") as string);
                    if (streamData.Error == SSC.SSC_ConnectionErrorType.SSC_UNABLE_TO_OPEN_CONNECTION)
                    {
                        m_isPlaying = false;
                        // Only a failure to open the connection triggers recovery. m_isPlaying is
                        // cleared first, so that the recovery starts from the last known playback
                        // time and rate.
                        PrepareForPlaybackRecovery(m_curDateTime, m_playbackRate, true);
                    }
                    // After a stream error, nothing below runs for this message, including the
                    // manual recording message reset.
                    return;
                }


                DateTime earliestDate;
                if (streamData.MessageType == VVM.StreamMessageType.NoSearchResults)
                {

                    earliestDate = streamData.TimeStamp;
                    // If child window closes, it redirects to the earliest date and time
                    // Set earliestDate value to redirectTime value
                    if (m_callback.IsRedirectReceived == true)
                    {
                        earliestDate = m_callback.RedirectTime;
                        m_callback.IsRedirectReceived = false;
                    }
                    // test the timestamp
                    if (NeedsToReturnToLive(earliestDate, System.DateTime.Now))
                    {
                        SetVideoWindowToLiveMode();
                    }
                }

                // First payload: 
                if (streamData.MessageType == VVM.StreamMessageType.Connected)
                {
                    DrawTitlebar();
                }

                bool hasReceivedFrames = false;


                if (streamData.MessageType == VVM.StreamMessageType.NewProgram)
                {
                    m_receiveFrames = true;
                    if (streamData.StreamMode == VVM.StreamMode.VideoMode)
                    {
                        hasReceivedFrames = true;
                    }
                }

                if ((streamData.MessageType != VVM.StreamMessageType.Connected) &&
                    (streamData.MessageType != VVM.StreamMessageType.NoSearchResults) &&
                    (streamData.MessageType != VVM.StreamMessageType.Disconnected))
                {
                    if (m_isPlaying || m_isNextFrame || m_isPrevFrame)
                    {
                        m_curDateTime = streamData.TimeStamp;
                    }

                    // Is this video window currently selected
                    if (drawReferenceImage && (mainWindow != null)
                        && (mainWindow.LytUIMngr != null))
                    {
                        Collection<VideoWindowFrameworkElement> vwCol = mainWindow.LytUIMngr.GetSelectedVideoWindows();
                        if (vwCol != null && vwCol.Contains(this))
                        {
                            isCurrVW = true;
                        }
                    }

                    if (streamData.MessageType == VVM.StreamMessageType.TimestampOnly)//PTU Return
                    {
                        if (!m_isPlaying)//audio
                        {
                            if (!m_isPrevFrame && !m_isNextFrame)//PTU TimestampOnly
                            {
                                // When paused and not frame-stepping, the timestamp is pinned back
                                // to the paused time. This keeps a returning TimestampOnly message
                                // from moving the displayed position.
                                m_curDateTime = m_pauseTime;
                            }
                            PausePlaybackVideo(m_curDateTime);
                        }

                        if (streamData.ApplyTimeUpdate)
                        {
                            SetBlankVideoImageToOpaque(true);
                            DrawMessage(System.Windows.Application.Current.FindResource("VWNoRecordedVideo") as string);
                            if (isCurrVW)
                            {
                                UpdatePlaybackControls(streamData);
                            }
                        }
                    }

                    if (streamData.MessageType == VVM.StreamMessageType.Transitional)
                    {
                        if (m_hasPlaybackVideoPermission && m_receiveFrames)
                        {
                            SetBlankVideoImageToOpaque(false);
                            HideMessage();
                        }

                        if ((streamData.VideoFormat == VVM.VideoFormatType.JPEG) || (streamData.VideoFormat == VVM.VideoFormatType.MJPEG))
                        {
                            if (!m_callback.JPEGDecoded)
                            {
                                SetBlankVideoImageToOpaque(true);
                                DrawMessage(System.Windows.Application.Current.FindResource("VWNotEnoughMemory") as string);
                            }
                        }
                        else
                        {
                            if (!m_callback.HasEnoughMemory)
                            {
                                SetBlankVideoImageToOpaque(true);
                                DrawMessage(System.Windows.Application.Current.FindResource("VWNotEnoughMemory") as string);
                            }
                        }

                        if (!m_isPlaying)//PTU Transitional
                        {
                            if (!m_isPrevFrame && !m_isNextFrame)
                            {
                                m_curDateTime = m_pauseTime;
                            }
                            // Comparing the ToString forms treats timestamps that differ only
                            // below the resolution of the string format as equal. A real
                            // difference while not pausing overwrites the frame time with the
                            // paused time. Otherwise the window latches PauseNow and pauses
                            // asynchronously at the current time.
                            if (!(string.Equals(streamData.TimeStamp.ToString(), m_curDateTime.ToString())) && !PauseNow)
                            {
                                streamData.TimeStamp = m_curDateTime;
                            }
                            else
                            {
                                PauseNow = true;
                                // Pause PTU while pausing
                                PausePlaybackVideoAsync(m_curDateTime, new Object(), false);
                            }
                        }
                    }

                    if (drawReferenceImage && (streamData.MessageType == VVM.StreamMessageType.Transitional))
                    {
                        if (isCurrVW)
                        {
                            UpdatePlaybackControls(streamData);
                        }
                    }

                    // A timestamp earlier than UIConstants.MinimumDateTime is clamped to that
                    // minimum, and playback is restarted with "Play".
                    if (m_curDateTime.CompareTo(UIConstants.MinimumDateTime) < 0)
                    {
                        m_curDateTime = UIConstants.MinimumDateTime;
                        OnPlaybackControlClickedCallback("Play", true);
                    }

                    if (drawReferenceImage)
                    {
                        m_formattedDateTime = ViewerUIUtilities.GetCurrentDateTimeFormat(m_curDateTime.ToString());
                        LayoutUtilities.CreatePlaybackText(m_titlebarTextHeight, m_formattedDateTime, ref m_textPlaybackMode, ref m_textPlaybackModeShort);
                        DrawTitleBarModeText(false, m_textPlaybackMode);
                    }
                    // if time stamp is close to present or if window is in search mode and streaming for the first time then return back to live mode
                    if (NeedsToReturnToLive(streamData.TimeStamp, System.DateTime.Now) || (hasReceivedFrames
                    && !m_isNextFrame && !m_isPrevFrame && !PauseNow))
                    {
                        SetVideoWindowToLiveMode();
                    }
                    else
                    {
                        NotifyTimeline(drawReferenceImage);
                    }
                    // The step and pause flags are cleared only once playback is running again.
                    // While paused, they must survive so that later Transitional and TimestampOnly
                    // messages keep the stepped time.
                    if (m_isPlaying)
                    {
                        m_isNextFrame = false; m_isPrevFrame = false; PauseNow = false;
                    }
                }
                DrawManualRecordingMessage(string.Empty);
            }
            else
            {
                // In live mode, only the manual recording overlay is refreshed for each stream
                // message. Frames themselves are rendered elsewhere.
                if (m_isManualRecording)
                {
                    DrawManualRecordingMessage(m_textManualRecording.Text);
                }
            }
        }
        #endregion

        /// <summary>
        /// Registers the callback called in hiding the video window
        /// </summary>
        /// <param name="cb">The Delegate function that does disposal of video window.</param>
        public void RegisterRemoveSelf(RemoveSelfDelegate cb)
        {
            m_removeselfCallback = cb;
        }

        /// <summary>
        /// Sets the delegate that gets invoked whenever the image changes
        /// </summary>
        /// <param name="cb">Forwards the image to the Image ViewWindow, if it is open.</param>
        public void SetForwardImageDelegate(ForwardImageDelegate cb)
        {
            m_forwardImageDelegate = cb;

            // A newly set delegate immediately receives the current image, which may be a blank
            // frame.
            if (cb != null)
            {
                m_forwardImageDelegate(m_imgSource);
            }
        }

        private void ReleaseCameraControlDispatched()
        {
            m_videoMngr.ReleaseCameraControl(m_ssgId, m_camId);
        }

        /// <summary>
        /// Updates all video windows after a permission change of the connected group
        /// </summary>
        /// <param name="ssgId">SSG Id</param>
        /// <param name="groupId">Group Id</param> 
        /// <param name="keywords">Keywords</param>
        /// <param name="permissionType">Permission Type</param>
        /// <param name="updateType">Update Type</param>
        public static void UpdateForPermissionChange(string ssgId, string groupId, Collection<string> keywords, string permissionType, VCM.VCM_UpdateType updateType)
        {
            string connectedGroupId = string.Empty;
            connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            // Windows are updated only when the change concerns the group this SSG is logged in
            // with. connectedGroupId must not be null here, because Equals is called on it.
            if ((!string.IsNullOrEmpty(ssgId)) && (!string.IsNullOrEmpty(groupId)))
            {
                // If updated group id is equal to current logged group id then only we need to update
                // the video window else return. Just to minimize looping
                if (connectedGroupId.Equals(groupId))
                {
                    Collection<VideoWindowFrameworkElement> videoWindows = ViewerUIUtilities.GetAllVideoWindows();
                    foreach (VideoWindowFrameworkElement videoWindow in videoWindows)
                    {
                        videoWindow.UpdateVideoWindowForPermissionChange(ssgId, permissionType, updateType);
                    }
                }
            }
        }
    }
}
