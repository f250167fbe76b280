/*
 * Runs one video window's live and playback video and the overlays drawn on it. StartLiveVideo
 * first stops any playback or earlier live stream. It then checks permission and camera status in
 * the SSG, connects through the video manager, picks resolution and format from the current
 * layout, and starts a timer that later checks whether video was decoded. StopLiveVideo and
 * SetLiveVideoToStop undo this, and both act only while m_isLive is set; m_startLiveVideo records
 * whether the next start must stop playback or stop live video. Manual-recording callbacks and
 * timer handlers post their UI changes through the element's Dispatcher. Zoom-box and PTZ click
 * handling turn screen positions and zoom state into camera or rendering settings.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;


namespace Viewer
{
    ///////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Handler class for the video window F0xFF framework element
    /// </summary>
    ///////////////////////////////////////////////////////////////////////////
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        #region Private Methods

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// update UI zoom slider status base on the selected video window is the same VW or not.
        /// $CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar 
        /// </summary>
        /// <param name="selVwCount"> the number of selected video window.</param>
        /// <param name="selCamId"> the camera ID of the selected video window.</param>
        /// <param name="selSsgId"> the SSG ID of the selected video window.</param>
        ///////////////////////////////////////////////////////////////////////////
        private void UpdateCamControlZoomSlider(int selVwCount, string selCamId, string selSsgId)
        {
            // The camera control toolbar is refreshed only when this window is attached to a
            // parent, is itself selected, and is the single selected window (selVwCount == 1)
            // whose SSG and camera IDs both match.
            if (this.Parent != null && m_isSelected && selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
            {
                CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
            }
        }
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Updates the settings for plugins, including submenu
        /// </summary>
        /// <param name="pluginId">plugin id of the plugin to be updated</param>
        /// <param name="currSettings"> the new settings</param>
        ///////////////////////////////////////////////////////////////////////////
        private void UpdatePluginSettings(int pluginId, XmlNode currSettings)
        {
            // The menu item lookup may return null; UpdatePluginSubMenu checks for that, so the
            // settings and counter below are still updated without a menu item.
            MenuItem mnuItem = GetPluginMenuItem(pluginId);
            UpdatePluginSubMenu(mnuItem, pluginId, currSettings);
            //Update the n umber of plugins enabled, needed to perform proper checks, like zooom control
            bool prevState = IsPluginInOffMode(m_PluginSettings[pluginId] as XmlNode);
            bool currState = IsPluginInOffMode(currSettings);
            if (prevState == true && currState == false)
            {
                m_numOfPluginsEnabled ++;
            }
            else if (prevState == false && currState == true)
            { 
                m_numOfPluginsEnabled --;   
            }
            // Stored last, because the old value must still be read above to find the previous on
            // or off state.
            m_PluginSettings[pluginId] = currSettings;
        }
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Update the submenu for a plugin, if applies, with the current settings
        /// On entry, mnuItem should be valid
        /// </summary>
        /// <param name="mnuItem"> the menu item, in Video Window frameworkelement, to be updated</param>
        /// <param name="pluginId">plugin id of the plugin to be updated</param>
        /// <param name="currSettings"> the current settings</param>
        ///////////////////////////////////////////////////////////////////////////
        private void UpdatePluginSubMenu(MenuItem mnuItem, int pluginId, XmlNode currSettings)
        {
            if (mnuItem != null)
            {
                string enabledSetting = string.Empty;
                // SelectSingleNode returns only the first descendant Setting in document order, so
                // only that one entry can mark the selected submenu mode.
                XmlNode node = currSettings.SelectSingleNode("descendant::Setting");
                //Search for Selected flag, to find the active menu item.
                if (node != null)
                {
                    XmlAttribute attribute = node.Attributes[Selected];
                    // The attribute text is lowercased first, so "True" or "TRUE" also count as
                    // selected.
                    if (attribute != null && attribute.InnerText.ToLower().CompareTo("true") == 0)
                    {
                        enabledSetting = node.InnerText.Trim();
                    }
                }
                //if a "Selected" flag was found, we need to adjust the current mode
                if (!string.IsNullOrEmpty(enabledSetting) && mnuItem.Items.Count > 0)
                {
                    for (int i = 0; i < mnuItem.Items.Count; i++)
                    {
                        //if the submenu item is equal to the one with the selected flag, highlight it
                        //otherwise, make sure it's not highlighted.
                        MenuItem mnuSubMenuItem = mnuItem.Items[i] as MenuItem;
                        // Header text must match the setting text exactly, case included; Tag
                        // "true" marks the highlighted item and every other item gets a null Tag,
                        // so at most the matching headers stay marked.
                        if (mnuSubMenuItem.Header.ToString().CompareTo(enabledSetting) == 0)
                        {
                            mnuSubMenuItem.Tag = "true";
                        }
                        else
                        {
                            mnuSubMenuItem.Tag = null;
                        }
                    }
                }
            }
        }
        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Updates the zoom slider and pan/tilt in panoramic image based on new path
        /// </summary>
        /// <param name="pathList"> the paths to be updated</param>
        /// <param name="selVwCount"> the number of selected video window.</param>
        /// <param name="selCamId"> the camera ID of the selected video window.</param>
        /// <param name="selSsgId"> the SSG ID of the selected video window.</param>
        /// $CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar
        ///////////////////////////////////////////////////////////////////////////
        private void UpdateUiForPtzwb(System.Collections.ObjectModel.Collection<VVM.Path> pathList, int selVwCount, string selCamId, string selSsgId)
        {
            // Set by zoom, pan or tilt paths for the selected camera, so the panorama is redrawn
            // once after the loop instead of once per path.
            Boolean bUpdatePanorama = false;            
            foreach (VVM.Path path in pathList)
            {
                // Lowercased once so every path comparison below is case-insensitive; the literal
                // paths are lowercased to match.
                string strPath = path.Name.ToLower();

                CameraControl cameraControl = null;
                if (CameraControl.HasInstance())
                {
                    cameraControl = (CameraControl)CameraControl.GetInstance();
                }

                // Parent is cast to Grid directly, so this needs the window to sit inside a Grid;
                // the grid's own parent is optional and null is handled below.
                LayoutScrollViewer layoutScrollViewer = ((System.Windows.Controls.Grid)this.Parent).Parent as LayoutScrollViewer;

                // The zoom paths are tested before the pan and tilt substring checks, so a zoom
                // path is never handled as pan or tilt.
                if ((string.Compare(strPath, "/CCM/CamInfo/ZoomTele".ToLower()) == 0) ||
                    (string.Compare(strPath, "/CCM/CamInfo/ZoomMin".ToLower()) == 0) ||
                    (string.Compare(strPath, "/CCM/CamInfo/ZoomMax".ToLower()) == 0) ||
                    (string.Compare(strPath, "/CCM/Control/Zoom".ToLower()) == 0) ||
                    IsSmartDigitalZoomEventPath(strPath))
                {
                    // Zoom sliders follow only the one selected window showing this camera; for
                    // other windows the path is ignored.
                    if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
                    {
                        // $CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar
                        if (cameraControl != null)
                        {
                            cameraControl.UpdateZoomSlider(true);
                        }
                        if (layoutScrollViewer != null)
                        {
                            layoutScrollViewer.UpdateZoomSlider(selSsgId, selCamId);
                        }
                        bUpdatePanorama = true;
                    }
                }
                // $CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar   
                else if (strPath.Contains("pan"))
                {
                    // When the panorama dialog has focus and this update carries only this one
                    // path, the whole method returns, which also skips the panorama redraw after
                    // the loop.
                    if (Panorama.IsDialogFocused() && (pathList.Count == 1) && m_videoMngr.HasCameraControl(selSsgId, selCamId))
                    {
                        // disable updating pan value when panorama dialog has focus.   
                        return;
                    }

                    if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
                    {
                        bUpdatePanorama = true;
                    }

                    // Pan and tilt paths skip the remaining branches and go to the next path; only
                    // the panorama flag records them.
                    continue;
                }
                // $CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar
                else if (strPath.Contains("tilt"))
                {
                    // Same early return as for pan: a lone tilt update while the panorama dialog
                    // has focus changes nothing here.
                    if (Panorama.IsDialogFocused() && (pathList.Count == 1) && m_videoMngr.HasCameraControl(selSsgId, selCamId))
                    {
                        // disable updating tilt value when panorama dialog has focus.
                        return;
                    }
                    if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
                    {
                        bUpdatePanorama = true;
                    }

                    continue;
                }
                else if ((strPath.Contains("/wb/bgain")) ||
                    (strPath.Contains("/wb/rgain")))
                {
                    if (Viewer.AdvancedCameraControl.HasInstance())
                    {
                        Viewer.AdvancedCameraControl.GetInstance(m_ssgId, m_camId).UpdateWB();
                    }
                }
            }

            // Checked again because bUpdatePanorama is set only under the same condition; the
            // redraw runs at most once per call.
            if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
            {
                if (bUpdatePanorama)
                {
                    Viewer.Panorama.UpdatePanoramaUI();
                }
            }
    }

        /// <summary>
        /// Returns true only when the user may view this camera live, its SSG is found in the
        /// configuration, the camera server is enabled and the camera is licensed; every other
        /// outcome draws a message and returns false.
        /// </summary>
        private bool CheckCameraStatusInSsg()
        {            
            // Without live-viewing permission nothing else is checked, and only the no-permission
            // message is shown.
            if (m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.LiveViewing))
            {
                XmlNode ssgNode = null;
                int i = 0;
                bool bFound = false;
                // The SSG node lookup is tried up to FadeDecrementInterval times with no pause in
                // between; a NullReferenceException on one attempt is logged and the next attempt
                // follows.
                do
                {
                    try
                    {
                        ++i;
                        if (m_configMngr.XmlConfigDOM != null)
                        {
                            // The XPath selects the StorageServerGroupObject whose ID child equals
                            // this window's SSG ID; a match ends the retries at once.
                            ssgNode = m_configMngr.XmlConfigDOM.SelectSingleNode("/ConfigManager/Configuration/StorageServerGroupObject[ID=\"" + m_ssgId + "\"]");
                            if (ssgNode != null)
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    catch (System.NullReferenceException ex)
                    {
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, ex.Message);
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, ex.StackTrace);
                    }
                }
                while (i < FadeDecrementInterval);

                if (bFound == true)
                {
                    // The disabled-server check comes before the license check, so a camera that
                    // is both disabled and unlicensed shows only the disabled message.
                    if (!m_configMngr.IsCamServerEnabled(m_ssgId, m_camId))
                    {
                        DrawMessage((string)Application.Current.FindResource("VWDisabledCamera"));
                        m_cameraState = VVM.State.CAMERA_SERVER_DISABLED;
                        return false;
                    }
                    else if (m_configMngr.IsCamStatusUnlicensed(m_ssgId, m_camId))
                    {
                        // An unlicensed camera registers for camera status updates so
                        // UpdateCameraStatus can react if the status changes later.
                        ViewerUIUtilities.VcmConfigMngr.RegisterForCamStatus(new VCM.CameraStatusUpdateCallback(UpdateCameraStatus));
                        m_cameraState = VVM.State.UNLICENSED;
                        DrawMessage((string)Application.Current.FindResource("VWUnlicensedCamera"));
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // The SSG was never found after all retries, so it is treated as disconnected
                    // and the menu items are disabled.
                    DrawMessage((string)Application.Current.FindResource("VWSSGDisconnected"));
                    DisableMenuItems();
                }
            }
            else
            {
                DrawMessage((string)Application.Current.FindResource("VWViewLiveVideoNoPermission"));
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the video manager reports the camera as CONNECTED and the connect
        /// call itself succeeded with no error type; otherwise the blank image stays opaque over a
        /// message.
        /// </summary>
        private bool ConnectToCamera()
        {
            bool connectedToCamera = false;
            // The opaque blank image hides stale video until a connection is confirmed; it is
            // cleared only in the success branch below.
            SetBlankVideoImageToOpaque(true);

            if (this.IsSsgDisconnected == true)
            {
                DrawMessage((string)Application.Current.FindResource("VWSSGDisconnected"));
                return false;
            }

            // CheckCameraStatusInSsg has already drawn its own message on failure, so this simply
            // returns.
            if (!CheckCameraStatusInSsg())
            { 
                return false;
            }
                        
                // The state from before this attempt is kept for the earlier-failure message and
                // for the failure log at the end.
                VVM.State oldState = m_videoMngr.GetCameraState(m_ssgId, m_camId);
                if (oldState == VVM.State.FAILED_TO_CONNECT_TO_CAMERA)
                {
                    DrawMessage((string)Application.Current.FindResource("VWCouldNotConnectToCamera"));

                    if(VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled()&&
                       VLM.VLM_LogMngr.GetInstance().LayoutSequenceWriteLogIsEnabled())
                    {
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "(lytseqlog) Could not connect to camera");
                    }

                    // For SSL camera servers an extra warning is logged so an encryption-related
                    // connect failure can be told apart.
                    if (m_configMngr.CheckCameraServerSSL(m_ssgId, m_camId))
                    {
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.WARNING, string.Format("(SSL Encryption) Could not connect to camera {0}.", m_camId));
                    }
                }

                // The "connecting" text is drawn only for real video windows; later messages
                // overwrite it.
                if (m_isVideoWindow == true)
                {
                    DrawMessage((string)System.Windows.Application.Current.FindResource("VWConnectingToCamera"));
                }
                // A connect counts as good only when the call succeeds and the reported error type
                // is NONE.
                bool connectResult = (m_videoMngr.ConnectToCamera(m_ssgId, m_camId, m_callback) && 
                    m_videoMngr.GetErrorType(m_ssgId, m_camId) == VVM.ErrorType.NONE);

                // Drawn at once on failure; if the state is still CONNECTED but the call failed,
                // the message stays and no success steps run.
                if (connectResult == false)
                {
                    DrawMessage((string)System.Windows.Application.Current.FindResource("VWCouldNotConnectToCamera"));
                }

                if (m_videoMngr.GetCameraState(m_ssgId, m_camId) == VVM.State.CONNECTED)
                {
                    if (connectResult == true)
                    {
                        this.SetBlankVideoImageToOpaque(false);
                        HideMessage();
                        EnableMenuItems();
                        
                        // The camera's current state and model name are turned into a camera
                        // settings node, which is kept for later use by this window.
                        string currentState = VVM.VVM_VideoMngr.GetInstance().GetCurrentState(m_ssgId, m_camId);
                        string modelName = VVM.VVM_VideoMngr.GetInstance().GetCamModel(m_ssgId, m_camId);
                        m_cameraSettingsNode = CSM.CSM_CameraSettingsMngr.GetInstance().TransformToCameraSettingsInfo(m_ssgId, m_camId, currentState, modelName);

                        m_cameraState = VVM.State.CONNECTED;

                        connectedToCamera = true;
                    }
                }
                
                // Logged only when the connect failed, and it records the state seen before the
                // attempt, not the state after it.
                VLM.VLM_LogMngr.GetInstance().LogIf(connectResult == false, VLM.VLM_LogLevel.WARNING, "Failed to connect to camera: (" + m_ssgId + ", " + m_camId + ") status: " + oldState);
            return connectedToCamera;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stops the stream without leaving live mode: m_isLive stays true, and clearing
        /// m_startLiveVideo makes the next StartLiveVideo stop playback instead of live video.
        /// </summary>
        public void SetLiveVideoToStop()
        {
            if (m_isLive == true)
            {
                //$CArryOver_NoBlackOutDuringZooming
                m_startLiveVideo = false;
                this.m_checkVideoDecodedTimer.Stop();
                HideMessage();
                m_videoMngr.SetLiveVideoToStop(m_ssgId, m_camId, m_mainWindowId);
            }
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///  Method for setting and then starting live video.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        public void StartLiveVideo()
        {
            // m_startLiveVideo tells which stream is running: false means playback may be active
            // and is stopped, true means a live stream is running and is stopped before
            // restarting.
            if( m_startLiveVideo == false)
            {
                StopPlaybackVideo();
            }
            else
            {
                StopLiveVideo();
            }
            // These flags and the title bar are set before connecting, so a failed connect still
            // leaves the window in live mode showing the failure message.
            m_isLive = true;
            PauseNow = false;
            SetCameraNameBrush();
            DrawTitlebar();

            // The window ID is read before ConnectToCamera; the branch below turns an empty ID
            // into "-1".
            m_mainWindowId = GetMainWindowId();

            if (ConnectToCamera() == false)
            {
                return;
            }
            
            if (VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled()&&
                VLM.VLM_LogMngr.GetInstance().LayoutSequenceWriteLogIsEnabled()
                )
            {
                // The first-image flag is raised only when layout sequence logging and its write
                // log are both on.
                m_isFirstImage = true;
            }

            VVM.VWResolutionType resolution = m_resolution;
            // With no main window ID the camera info is registered under "-1"; StopLiveVideo
            // removes that "-1" entry again.
            if (string.IsNullOrEmpty(m_mainWindowId))
            {
                m_videoMngr.AddVideoInfoInCamInfo(m_ssgId, m_camId, "-1");
                m_mainWindowId = "-1";
            }
            else
            {
                resolution = m_videoMngr.GetResolution(m_ssgId, m_camId, m_mainWindowId);
            }

            // An index of -1 means no main window, and then there is no layout to take settings
            // from.
            int index = GetMainWindowIdx();
            LYT.LYT_Layout lyt = null;

            if (index != -1)
            {
                MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(index);
                lyt = mainWindow.LytUIMngr.GetCurrentLayout();
            }

            // Resolution priority: a C300-series camera always gets VGA; with no main window the
            // field m_resolution is used; otherwise the layout's entry for the key m_ssgId +
            // m_camId wins over the value read above.
            if ( m_videoMngr.IsC300Series(m_ssgId, m_camId))
            {
                resolution = VVM.VWResolutionType.VGA;
            }
            else if( index == -1)
            {
                resolution = m_resolution;
            }
            else if( lyt != null)
            {
                resolution = lyt.GetResolution(m_ssgId + m_camId);
            }

            VVM.VideoFormatType videoFormat;

            // Only a video window with a layout takes its format from the layout, and the chosen
            // format is written back to the layout's format list.
            if (m_isVideoWindow && lyt != null)
            {
                videoFormat = lyt.GetVideoFormat(m_ssgId + m_camId);
                bool isVideoFormatSupported = CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(this.m_ssgId, this.m_camId,
                                                                                                    videoFormat);
                MainWindow currentMainWindow = ViewerUIUtilities.GetCurMainWindow();
                Collection<VideoWindowFrameworkElement> videoWindowFrameworkElements = currentMainWindow.LytUIMngr.GetAllVideoWindowsInMainWindow(this.m_ssgId,
                                                                                                    this.m_camId, currentMainWindow);
                // A fallback is needed when the camera lacks the layout format, or when this is
                // the only window for the camera in the current main window, it should still load,
                // and layout camera settings are not in use.
                if (!isVideoFormatSupported ||
                    (videoWindowFrameworkElements.Count == 1 &&
                     m_shouldLoadVW &&
                     !m_shouldUseLayoutCamSettings))
                {
                    // The fallback chain keeps MPEG4, DigitalPTZ, VF_H264_2 and H264 as they are
                    // and turns any other format into MJPEG.
                    if (videoFormat.Equals(VVM.VideoFormatType.MPEG4))
                    {
                        videoFormat = VVM.VideoFormatType.MPEG4;
                    }
                    else if (videoFormat.Equals(VVM.VideoFormatType.DigitalPTZ))
                    {
                        videoFormat = VVM.VideoFormatType.DigitalPTZ;
                    }
                    else if (videoFormat.Equals(VVM.VideoFormatType.VF_H264_2))
                    {
                        videoFormat = VVM.VideoFormatType.VF_H264_2;
                    }
                    else if (videoFormat.Equals(VVM.VideoFormatType.H264))
                    {
                        videoFormat = VVM.VideoFormatType.H264;
                    }
                    else
                    {
                        videoFormat = VVM.VideoFormatType.MJPEG;
                    }
                }

                lyt.AddToFormatList(m_ssgId + m_camId, videoFormat);
            }
            else if (m_isDigitalPTZ && CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(this.m_ssgId, this.m_camId, VVM.VideoFormatType.DigitalPTZ))
            {
                videoFormat = VVM.VideoFormatType.DigitalPTZ;
            }
            else
            {
                videoFormat = VVM.VideoFormatType.MJPEG;
            }
               
            // Cleared once a format is chosen, so a later start no longer meets the one-window
            // fallback condition above.
            m_shouldLoadVW = false;

            bool result = true;
            // The message callback is set here and cleared in StopLiveVideo;
            // OnDisplayMessageToVWDispatched shows decode-check messages only while it is set.
            m_displayMessageToVWCallback = new VVM.OnDisplayMessageToVWCallback(DrawMessage);
            // The decode-check timer starts before the stream request, so its check covers this
            // start attempt.
            StartVideoDecodedTimer();
            result = m_videoMngr.StartLiveVideo(m_ssgId,
                        m_camId,
                        m_mainWindowId,
                        videoFormat,
                        (int)(m_framerate * 1000),    // per 1000 Frames Per Sec
                        (int)resolution,
                        m_callback);

            if (m_configMngr.GetIsEndingManual(m_ssgId, m_camId))
            {
                DisplayEndingManual();
            }
            // These flags are set even when the video manager reports failure, so the next start
            // still stops live video first.
            m_shouldUseLayoutCamSettings = false;
            m_startLiveVideo = true;
            if(m_isSelected){
                VCM.VCM_CameraStatusType status = m_configMngr.GetCameraStatus(this.m_ssgId, this.m_camId);
                bool cameraStatus = m_configMngr.CheckCamBasedOnStatusType(status);
                // An unlicensed camera forces cameraStatus to false, which per the comment below
                // keeps the record button enabled.
                if(status == VCM.VCM_CameraStatusType.ERR_UNLICENSED){
                    //for unlicensed cameras, they will always be connected without motion and hardware events configured
                    //so we should always show the record button as enabled
                    cameraStatus = false;
                }
                ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), cameraStatus, m_ssgId, m_camId);
            }
            VLM.VLM_LogMngr.GetInstance().LogIf(result == false, VLM.VLM_LogLevel.Error, "Failed to start live video for camera: " + m_camId);           
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Switch off the Message (such as Connecting to Camera, Camera Name etc.,)
        /// displayed on the image.
        ///  <param name="duration">length of duration</param>    
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        public void StartTimer(int duration)
        {
            // Only a positive duration creates and starts a timer, but m_duration is stored in
            // every case, zero and negative values included.
            if (duration > 0)
            {
                CreateTimer(duration);
                m_timer.Start();
            }
            m_duration = duration;
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///    Method for stopping viewer's live video.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        public void StopLiveVideo()
        {
            if (m_isLive == true)
            {
                //$CArryOver_NoBlackOutDuringZooming
                m_startLiveVideo = false;

                HideMessage();

                // Defaults to "-1" so the stop call and the cleanup below use the same ID
                // StartLiveVideo registered when it had no main window.
                if (string.IsNullOrEmpty(m_mainWindowId))
                {
                    m_mainWindowId = "-1";
                }

                m_videoMngr.StopLiveVideo(m_ssgId, m_camId, m_mainWindowId, m_callback);
                // Cleared right after the stop request, so a decode-check message that arrives
                // late is dropped instead of drawn.
                m_displayMessageToVWCallback = null;
                // Only the "-1" entry, added by StartLiveVideo for windows without a main window,
                // is removed from the camera info.
                if (m_mainWindowId == "-1")
                {
                    m_videoMngr.RemoveVideoInfoInCamInfo(m_mainWindowId);
                }
                // Resets the started flag so the next decode check for this window begins from a
                // fresh state.
                m_videoMngr.ResetVideoStartedFlag(m_ssgId, m_camId, m_mainWindowId);

                if(this.m_checkVideoDecodedTimer != null)
                {
                     this.m_checkVideoDecodedTimer.Stop();
                }
            }
        }
        #endregion

        #region Manual Recording Methods

        /////////////////////////////////////////////////////////////////////////
        /// <summary>   
        /// Method for registering for Manual Recording change notifications.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private void InitializeManualRecordingMode()
        {
            // Both manual-recording notifications come from the config manager; the two delegates
            // below let those callbacks push UI work onto the Dispatcher.
            m_configMngr.RegisterForManualRecordingStarted(new VCM.ManualRecordingStartedCallback(OnManualRecordingStartedCallback));
            m_configMngr.RegisterForManualRecordingStarting(new VCM.ManualRecordingStartingCallback(OnManualRecordingStartingCallback));
            m_showMessageDelegate = new ShowManualRecordingMessageDelegate(DrawManualRecordingMessage);
            m_enableVFSubmenuOption = new EnableVFSubmenuOption(EnableVideoFormatOption);

            // The ending-manual callback is registered for this window's SSG and camera only.
            m_configMngr.RegisterEndingManualNotifyCallback(m_ssgId, m_camId, new VCM.EndingManualNotifyCallback(DisplayEndingManual));
            // Starts as empty text in the application's main window font at the message text
            // height.
            m_textManualRecording = new FormattedText(System.String.Empty,
                Thread.CurrentThread.CurrentUICulture,
                System.Windows.FlowDirection.LeftToRight,
                new Typeface(Application.Current.MainWindow.FontFamily.Source),
                m_messageTextHeight,
                Brushes.Black);

            // The duration is read once here and replaced by UpdateManualRecordingDuration
            // whenever the setting changes; StartManualRecording sends this string.
            m_manualRecordingDurationString = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().
                GetIndividualSetting(ViewerComm.CMN.keyWords.CONFIG_DURATION);

            //$CArryOver_UpdateDurationOnIncrDecr
            ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().RegisterClient(
                new Collection<ViewerComm.CMN.keyWords>() { ViewerComm.CMN.keyWords.CONFIG_DURATION },
                new ViewerComm.CMN.CMN_ViewerSettingsDataProvider.NotifCallBack(UpdateManualRecordingDuration));

        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Callback invoked when Manual Recording of Viewer camera succeeds.
        /// </summary>
        /// <param name="ssgId">SSG id</param>
        /// <param name="camId">Camera id</param>
        /// <param name="hasAudio">if camera has audio or not</param>
        /// <param name="hasEnded">whether manual recording has ended or not</param>
        /////////////////////////////////////////////////////////////////////////

        private void OnManualRecordingStartedCallback(string ssgId, string camId, bool hasAudio, bool hasEnded)
        {
            // Ignore the notification if invalid.
            if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId) && ssgId.Equals(m_ssgId) && camId.Equals(m_camId))
            {
                // Stays empty when recording has ended, so the draw queued in that branch clears
                // the message.
                string msgToDisplay = String.Empty;

                if (!hasEnded)
                {
                    m_isManualRecording = true;
                    if (!hasAudio)
                    {
                        msgToDisplay = (string)Application.Current.FindResource("VWManualRec");
                    }
                    else
                    {
                        msgToDisplay = (string)Application.Current.FindResource("VWManualRecWithAudio");
                    }
                    // The record button is disabled when the config manager reports manual
                    // recording in progress while HasStartedManualRecording is false for this
                    // camera.
                    bool isRecButtonDisabledForManualRecording = (!m_configMngr.HasStartedManualRecording(m_ssgId, m_camId) && 
                                                                  m_configMngr.IsManuallyRecording(m_ssgId, m_camId));
                    if (isRecButtonDisabledForManualRecording)
                    {
                        ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, m_ssgId, m_camId);
                    }
                }
                else
                {
                    // Queued on the element's Dispatcher so the clear runs on the UI thread.
                    this.Dispatcher.BeginInvoke(
                       DispatcherPriority.Normal,
                       m_showMessageDelegate, msgToDisplay);
                    //To handle the case when we are in the middle of manual recording message and we get the 
                    //NotifyClientCameraStatus message saying that we don't have permission to start a manual recording
                    m_isManualRecording = false;
                    // Recreated empty so the old manual-recording text is not drawn again.
                    m_textManualRecording = new FormattedText(System.String.Empty,
                                                               Thread.CurrentThread.CurrentUICulture,
                                                               System.Windows.FlowDirection.LeftToRight,
                                                               new Typeface(Application.Current.MainWindow.FontFamily.Source),
                                                               m_messageTextHeight,
                                                               Brushes.Black);

                    if (m_isSelected)
                    {
                        ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), true, m_ssgId, m_camId);
                    }
                    // Returns so the ended path never reaches the message draw below.
                    return;
                }
                
                // While the manual recording is ending, the new recording message is not drawn.
                if(!m_configMngr.GetIsEndingManual(ssgId, camId))
                {
                    this.Dispatcher.BeginInvoke(
                                DispatcherPriority.Normal,
                                m_showMessageDelegate, msgToDisplay);
                }
            }
        }


        /// <summary>
        /// Unlike the started callback, this draws directly without the Dispatcher; an error passes
        /// an empty string, which clears the message.
        /// </summary>
        private void OnManualRecordingStartingCallback(string ssgId, string camId, bool hasError)
        {
            // Ignore the notification if invalid.
            if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId) && ssgId.Equals(m_ssgId) && camId.Equals(m_camId))
            {
                if (!hasError)
                {
                    DrawManualRecordingMessage((string)Application.Current.FindResource("VWStartManualRec"));
                }
                else
                {
                    DrawManualRecordingMessage(String.Empty);
                }
            }

        }
        #endregion

        #region Zoom box feature

        //$CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar
        private void ProcessPTZControlCenter(Point ptCurPosition)
        {
            // Any exception while converting the click is logged and the camera is not moved.
            try
            {
                int width = (int)m_rect.Width;
                int x = (int)ptCurPosition.X;

                // Both aspect ratios are compared to find side bands; only the case where the
                // window is wider than the image is adjusted, and in any other case the full width
                // and the raw x are used.
                double imgAspectRatio = m_rect.Width / m_rect.Height;
                double panImgAspectRatio = m_imageWidth / m_imageHeight;

                if (imgAspectRatio > panImgAspectRatio) //left-right black band
                {
                    // Example: a 1500x500 window (ratio 3) and a 1280x640 image (ratio 2) give
                    // imgWidth 1000 and padding 250, so a click at x=300 becomes 50.
                    double imgWidth = panImgAspectRatio * m_rect.Height;
                    double padding = (m_rect.Width - imgWidth) / 2;
                    width = (int)imgWidth;
                    x -= (int)padding; //remove padding offset. Valid range is [0, imgWidth]
                    // Clicks on a side band are clamped into the image: in that example x=100
                    // gives -150 and becomes 0, and x=1300 gives 1050 and becomes 999.
                    if (x < 0)
                    {
                        x = 0;
                    }
                    if (x >= imgWidth)
                    {
                        x = (int)imgWidth - 1;
                    }
                }

                // The on-screen converter gets the image size and the camera's pan, tilt and zoom
                // limits; zoom values are read from a fresh GetZoomSettings call each time.
                PTOnScreen ptm = new PTOnScreen(new Size(width, m_rect.Height),
                                                (int)m_videoMngr.GetMaxPanLeft(m_ssgId, m_camId),                                                
                                                (int)m_videoMngr.GetMaxPanRight(m_ssgId, m_camId),
                                                (int)m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId),
                                                (int)m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId),
                                                (int)int.MinValue,
                                                (int)int.MaxValue,
                                                (int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).ZoomLimitMin,
                                                (int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).ZoomLimitMax);
                int pan = (int)m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                int tilt = (int)m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);

                // Avoid forcing the CGI to go over the max tilt range
                if (tilt < (int)m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId))
                {
                    tilt = (int)m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId);
                }
                else if (tilt > (int)m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId))
                {
                    tilt = (int)m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId);
                }
                int zoom =(int)m_videoMngr.GetZoomSettings(m_ssgId, m_camId).CurrentZoom;;
                

                string isxxx = VVM.VVM_VideoMngr.GetInstance().GetIsString(m_ssgId, m_camId);
                // Each converter step returns early on failure; only a failed pixel-to-degree
                // conversion is logged.
                if (!ptm.SetCamParam(pan, tilt, zoom, 0, isxxx))
                {
                    return;
                }

                if (!ptm.SetClickXY(x, (int)ptCurPosition.Y))
                {
                    return;
                }

                if (!ptm.ConvertPixelsToDeg())
                {
                    VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__,
                        "ConvertPixelsToDeg failed.");
                    return;
                }


                // The computed angles go to the camera settings manager, and the active preset is
                // then reset because the camera has moved away from it.
                CSM.CSM_CameraSettingsMngr.GetInstance().SetPanTilt(this.m_ssgId, this.m_camId, ptm.GetAnglePan(), ptm.GetAngleTilt());

                //$CARRYOVER_ON_SCREEN_CONTROL_DESIGN 1.27 On Screen Key - Camera control tool bar
                CameraControl.ResetCameraPreset();
            }
            catch (Exception exc)
            {
                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__,
                    "ProcessPTZControlCenter Error \n"+exc.ToString());
            }
        }

        #endregion

        #region Timer methods
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Method to stop timer
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        public void StopTimer()
        {
            // The timer is stopped and disposed but the field still refers to it; CreateTimer
            // later replaces it.
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Dispose();
            }
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Method to update the timer.
        /// </summary>
        ///  <param name="duration">length of duration</param>    
        /////////////////////////////////////////////////////////////////////////
        public void UpdateTimer(int duration)
        {
            // The whole time left until expiry is used, counted in seconds.
            DateTime now = System.DateTime.Now;
            // ExpireTime minus now is the time still left on the timer, truncated to whole seconds
            // by the cast below.
            System.TimeSpan span = m_timer.ExpireTime - now;
            int secsRunning = (int)span.TotalSeconds;

            // secsLeft equals duration minus the remaining time, so the new timer below runs for
            // exactly the remaining seconds. Example: duration 30 with 10 s left gives secsLeft 20
            // and a new 10 s timer.
            int secsLeft = duration - secsRunning;

            m_timer.Stop();
            m_timer.Dispose();

            // This holds only when no whole second is left, meaning the timer has expired, and
            // then the window asks to be removed.
            if (secsLeft >= duration)
            {
                m_removeselfCallback(this);
            }
            else
            {
                CreateTimer(duration - secsLeft);
                m_timer.Start();
            }
            m_duration = duration;
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Method to create a timer.
        /// </summary>
        ///  <param name="duration">length of duration</param>    
        /////////////////////////////////////////////////////////////////////////
        private void CreateTimer(int duration)
        {
            // A zero or negative duration leaves any existing timer untouched.
            if (duration > 0)
            {
                if (m_timer != null)
                {
                    // The old timer's elapsed handler is detached before it is disposed, so it
                    // cannot fire OnDurationElapsed after being replaced.
                    m_timer.RemoveElapsedEventHandler( new System.Timers.ElapsedEventHandler(OnDurationElapsed));
                    m_timer.Dispose();
                    m_timer = null;
                }

                // The duration is in seconds and the timer takes milliseconds, so 5 becomes 5000.
                m_timer = new ViewerComm.CMN.ViewerTimer(duration * 1000);

                m_timer.SetElapsedEventHandler(new System.Timers.ElapsedEventHandler(OnDurationElapsed));
            }
        }

        #endregion

        #region Private back end methods

        //$CArryOver_HandleVFSubmenu
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Invoked when the enabling interval of MJPEG video format option expires.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private void OnEnableMJPEGTimerElapsed(object sender, EventArgs e)
        {
            //Stop the timer until next time it is necessary. 
            m_changeVideoFormatTimer.Stop();
            // The MJPEG and MPEG4 handlers share m_changeVideoFormatTimer; the matching menu item
            // is enabled on the UI thread through the Dispatcher.
            this.Dispatcher.BeginInvoke(m_enableVFSubmenuOption, new object[] { VVM.VideoFormatType.MJPEG });
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Invoked when the enabling interval of MPEG4 video format option expires.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private void OnEnableMPEG4TimerElapsed(object sender, EventArgs e)
        {
            //Stop the timer until next time it is necessary. 
            m_changeVideoFormatTimer.Stop();
            this.Dispatcher.BeginInvoke(m_enableVFSubmenuOption, new object[] { VVM.VideoFormatType.MPEG4 });
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Invoked when the enabling interval of H264 video format option expires.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private void OnEnableH264TimerElapsed(object sender, EventArgs e)
        {
            //Stop the timer until next time it is necessary. 
            m_changeH264FormatTimer.Stop();
            // H264 has its own timer, so its menu option is re-enabled independently of the MJPEG
            // and MPEG4 options.
            this.Dispatcher.BeginInvoke(m_enableVFSubmenuOption, new object[] { VVM.VideoFormatType.H264 });
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Invoked when the enabling interval of the second H264 video format option expires.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private void OnEnableH264TwoTimerElapsed(object sender, EventArgs e)
        {
            //Stop the timer until next time it is necessary. 
            m_changeH264_2FormatTimer.Stop();
            // The second H264 format uses a third timer, m_changeH264_2FormatTimer.
            this.Dispatcher.BeginInvoke(m_enableVFSubmenuOption, new object[] { VVM.VideoFormatType.VF_H264_2 });
        }
        /// <summary>
        /// Invoked when m_checkVideoDecodedTimer elapses.
        /// </summary>
        private void OnCheckVideoDecodedTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped first so the check runs once per start; it is restarted below only when the
            // answer is not yet known.
            this.m_checkVideoDecodedTimer.Stop();
            VideoWindowFrameworkElement.OnDisplayMessageToVWDelegate messageToVideoWindow =
                new VideoWindowFrameworkElement.OnDisplayMessageToVWDelegate(this.OnDisplayMessageToVWDispatched);
            // Three outcomes: null means not decided yet and the timer is started again to poll
            // later, false means video did not start, and true ends the check with no change.
            bool? videoStarted = this.m_videoMngr.CheckLiveVideoStarted(m_ssgId, m_camId, m_mainWindowId);
            if(!videoStarted.HasValue)
            {
                this.StartVideoDecodedTimer();
                return;
            }
            else if(!videoStarted.Value)
            {
                // The not-enough-memory message is skipped when the SSG is disconnected; the blank
                // display flag is set and the message is queued on the UI thread.
                if(!IsSsgDisconnected)
                {
                    this.m_isBlankVideoDisplay = true;
                    this.Dispatcher.BeginInvoke(messageToVideoWindow, new object[] { (string)Application.Current.FindResource("VWNotEnoughMemory") });
                }
            }
        }


        /// <summary>
        /// Invoked when OnDisplayMessageToVWDelegate.
        /// </summary>
        public void OnDisplayMessageToVWDispatched(string message)
        {
            // Forwards only while live video is running, because StopLiveVideo clears the
            // callback.
            if( this.m_displayMessageToVWCallback != null )
            {
                this.m_displayMessageToVWCallback(message);
            }
        }
        private void StartVideoDecodedTimer()
        {
            // Null-guarded so starting live video works even when no decode-check timer was
            // created.
            if(this.m_checkVideoDecodedTimer != null)
            {
                this.m_checkVideoDecodedTimer.Start();
            }
        }
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Enables the video format option.
        /// </summary>
        /// <param name="videoFormat">The video format to enable.</param>
        /////////////////////////////////////////////////////////////////////////
        private void EnableVideoFormatOption(VVM.VideoFormatType videoFormat)
        {
            // Only the named formats enable a menu item; any other value does nothing, and no item
            // is disabled here.
            switch (videoFormat)
            {
                case VVM.VideoFormatType.MJPEG:
                    this.controlMenuItemMJPEG.IsEnabled = true;
                    break;
                case VVM.VideoFormatType.MPEG4:
                    this.controlMenuItemMPEG4.IsEnabled = true;
                    break;
                case VVM.VideoFormatType.H264:
                    this.controlMenuItemH264.IsEnabled = true;
                    break;
                case VVM.VideoFormatType.VF_H264_2:
                    MenuItemH264TwoInVideoWindow.IsEnabled = true;
                    break;
                case VVM.VideoFormatType.DigitalPTZ:
                    MenuItemDigitalPTZInVideoWindow.IsEnabled = true;
                    break;
                default:
                    break;
            }
        }
        private void EnableDisableH264TwoOption(bool state)
        {
            // Unlike EnableVideoFormatOption, this sets the second H264 item either way.
            MenuItemH264TwoInVideoWindow.IsEnabled = state;
        }
        
        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        ///  Converts an integer of seconds to a string representation with minutes and seconds
        /// </summary>
        /// <param name="seconds"> integer representation of the number of seconds </param>
        /// <returns> string in form ?minutes? ?seconds? </returns>
        /////////////////////////////////////////////////////////////////////////
        private string ConvertSecondsToString(int seconds)
        {
            string result = System.String.Empty;
            // Zero or negative input returns an empty string.
            if (seconds > 0)
            {
                // Strictly greater, so exactly FlashStaticDuration seconds is shown as plain
                // seconds; above it the quotient by FlashStaticDuration is shown as minutes and
                // the remainder as seconds.
                if (seconds > FlashStaticDuration)
                {
                    int minutes = seconds / FlashStaticDuration;
                    int remainingSeconds = seconds % FlashStaticDuration;
                    result = minutes.ToString() + (string)Application.Current.FindResource("MsgMinutesAnd") + remainingSeconds.ToString() + (string)Application.Current.FindResource("MsgSeconds");
                }
                else
                {
                    result = seconds.ToString() + (string)Application.Current.FindResource("MsgSeconds");
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Pauses the playback video.
        /// </summary>
        /// <param name="dateTime">The time to pause at. (TimeZone: Local)</param>
        public void PausePlaybackVideo(DateTime dateTime)
        {
            m_isPlaying = false;
            // Rate 0 marks paused, and the playback indicator is redrawn with that rate.
            m_playbackRate = VVM.PlaybackRate.PlaybackRate_0;
            DrawPlaybackIndicator();

            //$BugFix_15363
            CameraCallback.StopPlaybackThread();
            // The playback thread is stopped before the pause request, and the local pause time is
            // converted to UTC for the video manager.
            m_videoMngr.PausePlaybackVideo(m_ssgId, m_camId, GetClientId(), dateTime.ToUniversalTime());
            SetSelectedVWInfo();
        }

        /// <summary>
        /// Pauses the playback video.
        /// </summary>
        /// <param name="dateTime">The time to pause at. (TimeZone: Local)</param>
        private void PausePlaybackVideoAsync(DateTime dateTime, object syncObject, bool shouldPauseVideo)
        {
            m_isPlaying = false;

            m_playbackRate = VVM.PlaybackRate.PlaybackRate_0;
            DrawPlaybackIndicator();

            //$BugFix_15363
            //only send pause request to ES if we are in proper state (video is playing), 
            //as the event log playback view's state will always be "Connected"
            VVM.PausePlaybackRequest pausePlaybackRequest = null;
            // The request is built only when the caller says video is really playing; either way
            // the playback thread is stopped.
            if (shouldPauseVideo)
            {
                RequestKey reqKey = CreateAsyncPlaybackRequestKey(RequestKey.RequestType.PausePlaybackVideo);
                pausePlaybackRequest = new VVM.PausePlaybackRequest(reqKey, syncObject, m_ssgId, m_camId, m_clientId, dateTime.ToUniversalTime(), PlaybackRequestCompleted);
            }
            CameraCallback.StopPlaybackThread();

            if (pausePlaybackRequest != null)
            {
                // Sent after the playback thread is stopped; completion is reported through
                // PlaybackRequestCompleted with the caller's sync object.
                m_videoMngr.SendAsyncPlaybackRequest(pausePlaybackRequest);
            }
        }

        #region Public Methods
        /// <summary>
        /// Set zoom box properties.
        /// </summary>
        /// <param name="zoomboxLeft">The left position of zoom box.</param>
        /// <param name="zoomboxTop">The top position of zoom box.</param>
        /// <param name="dimension">The dimension of zoom box.</param>
        public void SetZoomBoxProperties(double zoomboxLeft, double zoomboxTop, double dimension)
        {
            // The case of no zoom box.
            if (dimension == NumericConstants.ONE)
            {
                // A dimension equal to NumericConstants.ONE means the whole image, that is no zoom
                // box.
                this.SetZoomBoxPropertiesToDefault(true);
            }
            // The case to show zoom box.
            else
            {
                this.m_zoomboxProperties.Left = zoomboxLeft;
                this.m_zoomboxProperties.Top = zoomboxTop;
                this.m_zoomboxProperties.Width = dimension;
                // The zoom box is always square, with dimension used for both width and height.
                this.m_zoomboxProperties.Height = dimension;
                // Resetting the aspect ratio and setting the reinstantiate flag make the next
                // render rebuild the bitmap and crop it to the new box.
                this.m_lastImageInvAspectRatio = NumericConstants.ZERO;
                this.m_shouldReinstantiateBitmap = true;
                this.m_shouldCropImage = true;

                this.RenderImageSource();
                // The zoom slider is turned off while a zoom box is shown; the default path turns
                // it back on.
                this.SetZoomSliderStateAndVisibility(false, false);
                this.DrawTitlebar();
            }
        }

        /// <summary>
        /// Set zoom box properties to default values.
        /// </summary>
        public void SetZoomBoxPropertiesToDefault(bool shouldDraw)
        {
            this.m_zoomboxProperties = new UI.UiControlSizePosition();
            // Width and height of NumericConstants.ONE are the same no-zoom marker
            // SetZoomBoxProperties tests for.
            this.m_zoomboxProperties.Width = NumericConstants.ONE;
            this.m_zoomboxProperties.Height = NumericConstants.ONE;
            this.m_lastImageInvAspectRatio = NumericConstants.ZERO;
            // The bitmap is dropped and cropping is turned off, so the next render draws the full
            // image.
            this.m_writeBmp = null;
            this.m_shouldCropImage = false;
            //$CArryOver_ScaleImagesCompletelyInFullViewer ++
            if (shouldDraw == true)
            {
                // m_viewerPTZId is reset to -1 before the decrement, so repeated calls lower the
                // scaled-window count only once.
                if (this.m_viewerPTZId != -1)
                {
                    this.m_viewerPTZId = -1;
                    ViewerPTZ.DecrementScaledVWCount();
                }
                // Rendering happens only when shouldDraw is true; the slider and title bar below
                // are updated either way.
                this.RenderImageSource();
            }
            //$CArryOver_ScaleImagesCompletelyInFullViewer --

            this.SetZoomSliderStateAndVisibility(true, false);
            this.DrawTitlebar();
        }

        /// <summary>
        /// Start the manual recording of viewer camera.
        /// </summary>
        public void StartManualRecording()
        {
            // The starting flag is cleared before the request and set again only if the request
            // fails.
            m_configMngr.StartingManualRecording(m_ssgId, m_camId, false);
            if (!m_configMngr.StartOperatorTriggeredRecording(m_ssgId, m_camId, m_manualRecordingDurationString))
            {
                //Manual recording could not be started successfully.Set the flag this need to be tried again.
                m_configMngr.StartingManualRecording(m_ssgId, m_camId, true); 
            }

        }

        /// <summary>
        /// Starts the playback video.
        /// </summary>
        /// <param name="dateTime">The time to start at. (TimeZone: Local)</param>
        public void StartPlaybackVideo(System.DateTime dateTime)
        {
            //$BugFix_15375
            //if live video's state already failed because of SSG disconnection, so don't start playback
            if (m_videoWndId == -1)
            {
                //if unable to start liveob, it likely because of ssg disconnection
                return;
            }

            //$BugFix_15363
            //Playback Timer is not updated correctly based on what applications uses the camera server resource through SSG
            if (!m_isSsUpdateCbRegistered)
            {
                // Registration happens once per window; the flag prevents registering a second
                // time on later playback starts.
                m_videoMngr.RegisterForSsStatusUpdates();
                m_isSsUpdateCbRegistered = true;
            }

            // The requested local time is converted to UTC for the video manager, while
            // SetToStartPlayback below still gets the local time.
            DateTime playbackTime = dateTime.ToUniversalTime();

            // A running live stream is stopped first, which also clears m_startLiveVideo.
            if (m_startLiveVideo)
            {
                StopLiveVideo();
            }

            this.SetToStartPlayback(dateTime, m_playbackRate);
            // Playback counts as playing unless the current rate is 0, in which case it starts
            // paused.
            m_isPlaying = (m_playbackRate != VVM.PlaybackRate.PlaybackRate_0);
            m_isDataConnectionRecoveryNotified = false;

            //$CARRYOVER_TO35_ASYNC_OPERATIONS
            RequestKey reqKey = CreateAsyncPlaybackRequestKey(RequestKey.RequestType.StartPlaybackVideo);
            // A fresh sync object is made for each start request, and completion comes back
            // through PlaybackRequestCompleted.
            VVM.StartPlaybackRequest startRequest = new VVM.StartPlaybackRequest(reqKey, new object(), m_ssgId, m_camId, m_clientId, playbackTime, (int)m_playbackRate, m_callback, PlaybackRequestCompleted);
            VVM.VVM_VideoMngr.GetInstance().SendAsyncPlaybackRequest(startRequest);

            //$BugFix_15363
            m_lastTimeUpdate = 0;
        }
        #endregion
    }
}
