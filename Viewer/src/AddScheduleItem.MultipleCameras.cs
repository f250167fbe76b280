/*
 * Collects one recording schedule entry for one or several cameras and keeps the controls in step
 * with each camera's status. With one camera, the constructor loads the camera's settings and
 * builds an XML cache of advanced recording settings: a Continuous entry, then one entry per
 * motion sensor object, then plugin entries. It hands that cache to the camera settings manager.
 * With several cameras, each camera gets its own status callback, and the continuous controls are
 * enabled only once every camera's init settings are stored in m_multiCamInfo. The duration boxes
 * are filtered on typing, pasting and arrow keys so the duration never exceeds 24:00. OK pushes
 * plugin settings, runs the dialog check, may warn about pre-event recording, then closes with
 * m_result set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.ComponentModel;
using Viewer.Interfaces;
using ViewerComm.CMN;


namespace Viewer
{
    /// <summary>
    /// This is the AddScheduleItem class which houses the xaml for the
    /// Add Schedule Item Dialog.
    /// This dialog window is invoked from the Schedule
    /// Settings page.
    /// </summary>
    public sealed partial class AddScheduleItem : Window, IDisposable, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM.VCM_RecordingModes>, IModalProperty
    {
        // Whether the dialog is first run or not.
        private bool m_firstRun = true;

        #region Multiple camera functions

        /// <summary>
        /// Callback to get the status change.
        /// </summary>
        /// <param name="data">The status of the camera.</param>
        private void OnMultipleStatus(VVM.StatusData data)
        {
            // Status is ignored once the dialog is disposed, so a late status callback touches
            // neither the managers nor the controls.
            if (m_isDisposed)
            {
                return;
            }

            string sszId = data.SsgId;
            string camId = data.CamId;

            // Both ids are required because their concatenation is the key into m_multiCamInfo.
            if (string.IsNullOrEmpty(sszId) || string.IsNullOrEmpty(camId))
            {
                return;
            }

            // The reported state and the status held by the config manager are checked together,
            // so a camera reported UP with an error, authentication or licence status takes the
            // clearing branch below.
            VCM.VCM_CameraStatusType status = m_configMngr.GetCameraStatus(sszId, camId);

            if (data.State == VVM.State.CONNECTED
                && status != VCM.VCM_CameraStatusType.ERR_CAMERA_STATUS
                && status != VCM.VCM_CameraStatusType.ErrorUnauthorized
                && status != VCM.VCM_CameraStatusType.ERR_UNLICENSED)
            {
                // Set m_isCamNotErrorUnlicensedDisabled to true when all the
                // cam is either UP or MODEL_MISMATCH or behind a down CS
                GetMultiCamSettings(sszId, camId);
                // Controls are enabled only when every camera in the list has stored settings. For
                // example, with three cameras of which two have reported UP, the count is 2
                // against 3 and the controls stay disabled. Each UP report after the count is
                // complete reloads the data and the control values.
                if (m_multiCamInfo.Count.Equals(m_cameraList.Count))
                {
                    InitializeDataForInit();
                    LoadValuesInControls();

                    m_isCamNotErrorUnlicensedDisabled = true;
                    EnableDisableContinuousControls(true);
                }
                else
                {
                    EnableDisableContinuousControls(false);
                }
            }
            else if (status == VCM.VCM_CameraStatusType.ERR_CAMERA_STATUS
                    || status == VCM.VCM_CameraStatusType.ErrorUnauthorized
                    || status == VCM.VCM_CameraStatusType.ERR_UNLICENSED)
            {
                // Clear the dictionary values 
                string sszCam = sszId + camId;
                // Removing the camera's entry drops the count below the list size. Controls then
                // stay disabled until that camera reports UP again and its settings are stored
                // anew.
                if (m_multiCamInfo != null && m_multiCamInfo.Count != 0)
                {
                    if (m_multiCamInfo.ContainsKey(sszCam))
                    {
                        m_multiCamInfo.Remove(sszCam);
                    }
                }

                m_isCamNotErrorUnlicensedDisabled = false;
                // Control values are cleared before SetTempValue runs, and both run before the
                // controls are disabled.
                ClearControlValues();
                SetTempValue();

                // Disable controls when any one of the camera is not UP or MODEL_MISMATCH
                EnableDisableContinuousControls(false);
            }
            else if (data.Type == VVM.StatusType.MODEL_MISMATCH)
            {
                // A model mismatch only disables the controls; any settings already stored for
                // that camera stay in m_multiCamInfo.
                EnableDisableContinuousControls(false);
            }
        }

        /// <summary>
        /// Gets the multi cam settings.
        /// </summary>
        /// <param name="ssgId">The selected Server Gateway Id.</param>
        /// <param name="camId">The selected Camera Id.</param>
        private void GetMultiCamSettings(string ssgId, string camId)
        {
            // The key is the server gateway id followed by the camera id. The first document
            // stored for a key is kept and later ones are dropped. A null result is never stored,
            // so that camera does not count toward the completeness check in OnMultipleStatus.
            XmlDocument camSettingsForInit = m_camSettingsMngr.GetCameraSettingsForInit(ssgId, camId);
            if (!m_multiCamInfo.ContainsKey((ssgId + camId)) && camSettingsForInit != null)
            {
                m_multiCamInfo.Add(ssgId + camId, camSettingsForInit);
            }
        }

        /// <summary>
        /// Starts the live video.
        /// </summary>
        private void StartLiveVideo()
        {
            // The video id "-1" must match the one used in StopLiveVideo, which starts and removes
            // the same entry with the same callback.
            m_isMotionDetectionSSVideoStarted = true;
            m_videoMngr.AddVideoInfoInCamInfo(m_ssgId, m_camId, "-1");
            int resolution = -1;
            string camModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);
            // For the two model names compared here, the resolution passed stays -1; every other
            // model gets 0.
            if (string.Compare(camModel, "Selnevel VB-C300NA") != 0 && string.Compare(camModel, "Selnevel VB-C300PA") != 0)
                resolution = 0;
            // A frame rate of zero is replaced by 5 and kept in the field. The value is then
            // scaled by 1000 and truncated, so 5 becomes 5000 and 0.5 becomes 500.
            if (m_frameRate == 0)
            {
                m_frameRate = 5;
            }
            m_videoMngr.StartLiveVideo(m_ssgId, m_camId, "-1", VVM.VideoFormatType.JPEG, (int)(1000 * m_frameRate), resolution, m_cameraCallback);  
        }

        /// <summary>
        /// Sets the framerate 
        /// </summary> 
        private void SetFrameRate(double frameRate)
        {
            // Only stores the value; it takes effect at the next StartLiveVideo call.
            m_frameRate = frameRate;
        }

        /// <summary>
        /// Stops the live video.
        /// </summary>
        private void StopLiveVideo()
        {
            // Undoes StartLiveVideo in reverse order: the flag is cleared, the stream is stopped
            // with the same id and callback, the "-1" entry is removed, and the preview is
            // blanked.
            m_isMotionDetectionSSVideoStarted = false;
            m_videoMngr.StopLiveVideo(m_ssgId, m_camId, "-1", m_cameraCallback);
            m_videoMngr.RemoveVideoInfoInCamInfo("-1");  
            DisplayBlankImageInPluginVideo();
        }

        /// <summary> 
        /// Update the Aspect Ratio for MJPEG 
        /// </summary> 
        private void UpdateAspectRatioForMJPEG()
        {
            ConfigUtilities.UpdateAspectRatioForMJPEG(controlComboBoxAspectRatioContinuous, m_prevMjpegAspectRatio);
        }

        /// <summary> 
        /// Update the frame rate for MJPEG 
        /// </summary> 
        private void UpdateFrameRateForMJPEG()
        {
            ConfigUtilities.UpdateFrameRateForMJPEG(controlComboBoxFrameRateContinuous, m_prevMjpegFrameRate, m_schedId);
        }

        /// <summary> 
        /// Updates the resolution for MJPEG. 
        /// </summary> 
        private void UpdateResolutionForMJPEG()
        {
            // The resolution box is disabled when the aspect ratio box is disabled or shows the
            // "Not specified" resource text. Because the comparison uses the displayed text, it
            // follows the loaded resource string.
            if (!controlComboBoxAspectRatioContinuous.IsEnabled ||
                controlComboBoxAspectRatioContinuous.Text == Application.Current.FindResource("controlComboBoxNotSpecified").ToString())
            {
                controlComboBoxResolutionContinuous.IsEnabled = false;
            }
            else
            {
                ConfigUtilities.UpdateResolutionForMJPEG(controlComboBoxResolutionContinuous, m_prevMjpegResolution);
            }
        }

        /// <summary>
        /// Append Recording Mode Data To Cache.
        /// </summary>
        /// <param name="recModeInput">recModeInput value.</param>
        /// <param name="camServerNode">camServerNode value.</param>
        /// <param name="schedNode">schedNode value.</param>
        /// <param name="defaultCamSettingsInfoString">defaultCamSettingsInfoString value.</param>
        private void AppendRecModeDataToCache(
                                                VCM.VCM_RecordingMode recModeInput,
                                                XmlNode camServerNode,
                                                XmlNode schedNode,
                                                string defaultCamSettingsInfoString
                                              )
        {
            // Appends one MotionSensor element to the cache for each MotionSensorObject under the
            // camera server node. Each element carries ID, CameraSettingsInfo, Priority, PreRecord
            // and PostRecord, taken from the matching entry of the schedule when one exists and
            // filled with defaults otherwise.
            string strRecModeNode = string.Empty;
            string strRecModeTag = string.Empty;
            string strRecModeCollationKey = string.Empty;

            strRecModeNode = "MotionSensorObject";
            strRecModeTag = "MotionSensor";

            // Builds the predicate used below. For ID 7 the full query becomes
            // descendant::MotionSensor[MotionSensorRef='7'].
            strRecModeCollationKey = string.Format("[{0}Ref='", strRecModeTag);

            XmlNodeList recModeNodeList = camServerNode.SelectNodes("descendant::" + strRecModeNode);

            for (int i = 0; i < recModeNodeList.Count; i++)
            {
                // Elements are created by the cache document itself, because an XmlDocument only
                // accepts child nodes it owns.
                var dupRecMode = m_advancedRecordingSettingsCache.CreateElement(strRecModeTag);

                var dupRecModeID = recModeNodeList[i].SelectSingleNode("ID");
                if (dupRecModeID != null)
                {
                    var dupRecModeIDNode = m_advancedRecordingSettingsCache.CreateElement("ID");

                    dupRecModeIDNode.InnerText = dupRecModeID.InnerText;
                    dupRecMode.AppendChild(dupRecModeIDNode);
                }

                XmlNode recordingModeNode = null;

                // All four children start empty and are filled or defaulted below, so every
                // appended entry has the same shape even when there is no schedule node.
                var dupCamSettingsInfoNode = m_advancedRecordingSettingsCache.CreateElement("CameraSettingsInfo");
                var dupPriorityNode = m_advancedRecordingSettingsCache.CreateElement("Priority");
                var dupPreRecordNode = m_advancedRecordingSettingsCache.CreateElement("PreRecord");
                var dupPostRecordNode = m_advancedRecordingSettingsCache.CreateElement("PostRecord");

                if (schedNode != null)
                {
                    recordingModeNode = schedNode.SelectSingleNode("descendant::" + strRecModeTag + strRecModeCollationKey + dupRecModeID.InnerText + "']");
                    if (recordingModeNode != null)
                    {
                        var camSettingsNode = recordingModeNode.SelectSingleNode("descendant::CameraSettings");
                        if (camSettingsNode != null)
                        {
                            // Stored camera settings are converted for this dialog's camera. The
                            // converted document's inner content is wrapped in a CameraSettings
                            // element so it matches the default settings string.
                            XmlDocument camSettingsInfo = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, camSettingsNode.InnerXml);
                            if (camSettingsInfo != null)
                            {
                                dupCamSettingsInfoNode.InnerXml = string.Format("<CameraSettings>{0}</CameraSettings>", camSettingsInfo.DocumentElement.InnerXml);
                            }
                        }

                        var priorityNode = recordingModeNode.SelectSingleNode("descendant::Priority");
                        if (priorityNode != null)
                        {
                            dupPriorityNode.InnerText = priorityNode.InnerText;
                        }

                        var preRecordNode = recordingModeNode.SelectSingleNode("descendant::PreRecord");
                        if (preRecordNode != null)
                        {
                            dupPreRecordNode.InnerText = preRecordNode.InnerText;
                        }

                        var postRecordNode = recordingModeNode.SelectSingleNode("descendant::PostRecord");
                        if (postRecordNode != null)
                        {
                            dupPostRecordNode.InnerText = postRecordNode.InnerText;
                        }
                    }
                }
                
                // The default camera settings are used only when the schedule supplied none or the
                // conversion returned null.
                if (string.IsNullOrEmpty(dupCamSettingsInfoNode.InnerXml) && !string.IsNullOrEmpty(defaultCamSettingsInfoString))
                {
                    dupCamSettingsInfoNode.InnerXml = defaultCamSettingsInfoString;
                }
                dupRecMode.AppendChild(dupCamSettingsInfoNode);

                // A missing Priority is written as 4, and missing PreRecord and PostRecord values
                // as 0, so later readers always find a value.
                if (string.IsNullOrEmpty(dupPriorityNode.InnerText))
                {
                    dupPriorityNode.InnerText = "4";
                }
                dupRecMode.AppendChild(dupPriorityNode);

                if (string.IsNullOrEmpty(dupPreRecordNode.InnerText))
                {
                    dupPreRecordNode.InnerText = 0.ToString();
                }
                dupRecMode.AppendChild(dupPreRecordNode);

                if (string.IsNullOrEmpty(dupPostRecordNode.InnerText))
                {
                    dupPostRecordNode.InnerText = 0.ToString();
                }
                dupRecMode.AppendChild(dupPostRecordNode);

                // Sensor entries become siblings of Continuous under the AdvancedRecordingSettings
                // root.
                m_advancedRecordingSettingsCache.DocumentElement.AppendChild(dupRecMode);
            }
        }

        /// <summary>
        /// Create Advanced Recording Settings Cache.
        /// </summary>
        private void CreateAdvancedRecordingSettingsCache()
        {
            // The configuration node given to the constructor takes precedence over the server
            // gateway node held by the config manager. Without either, the cache keeps only its
            // empty Continuous entry.
            XmlNode ssgConfigNode = null;
            if (m_tempConfigNode != null)
            {
                ssgConfigNode = m_tempConfigNode;
            }
            else
            {
                ssgConfigNode = m_configMngr.GetSsgConfigNode(m_ssgId);
            }

            if (ssgConfigNode == null)
                return;

            string strDefaultCamSettings = string.Empty;
            XmlNode schedNode = null;

            strDefaultCamSettings = GetDefaultCamSettings();

            // A new schedule has an empty id, so schedNode stays null and every entry receives
            // default values.
            if (!string.IsNullOrEmpty(m_schedId))
            {
                schedNode = ssgConfigNode.SelectSingleNode("descendant::ScheduleObject[ID='" + m_schedId + "']");
            }

            // This expects the Continuous/CameraSettingsInfo skeleton that
            // InitializeAdvancedRecordingSettings loads before calling here.
            XmlNode recModeContinuousCamSettingsNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Continuous/CameraSettingsInfo");
            if (recModeContinuousCamSettingsNode != null)
            {
                if (schedNode != null)
                {
                    XmlNode camSettingsNode = schedNode.SelectSingleNode("descendant::Continuous/CameraSettings");
                    if (camSettingsNode != null)
                    {
                        XmlDocument camSettingsInfo = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, camSettingsNode.InnerXml);
                        if (camSettingsInfo != null)
                        {
                            recModeContinuousCamSettingsNode.InnerXml = string.Format("<CameraSettings>{0}</CameraSettings>", camSettingsInfo.DocumentElement.InnerXml);
                        }
                    }
                }

                if (string.IsNullOrEmpty(recModeContinuousCamSettingsNode.InnerXml) && !string.IsNullOrEmpty(strDefaultCamSettings))
                {
                    recModeContinuousCamSettingsNode.InnerXml = strDefaultCamSettings;
                }
            }

            XmlNode camServerNode = null;

            // If the camera is missing or not under a CameraServerObject, the method returns after
            // filling Continuous, and no sensor or plugin entries are added.
            XmlNode camObjectContinuousNode = ssgConfigNode.SelectSingleNode("descendant::CameraObject[ID='" + m_camId + "']");
            if (camObjectContinuousNode == null)
            {
                return;
            }

            camServerNode = camObjectContinuousNode.SelectSingleNode("ancestor::CameraServerObject");
            if (camServerNode == null)
            {
                return;
            }

            // Sensor entries are appended before plugin entries, which fixes their order in the
            // cache.
            AppendRecModeDataToCache(VCM.VCM_RecordingMode.VCM_SENSOR_RECORDING_MODE, camServerNode, schedNode, strDefaultCamSettings);
            AppendPluginRecModeDataToCache(camServerNode, schedNode, strDefaultCamSettings);   
        }

        /// <summary>
        /// Initialize Advanced Recording Settings.
        /// </summary>
        private void InitializeAdvancedRecordingSettings()
        {
            // Every call replaces the cache with a fresh document. The document is built fully
            // before it is given to the camera settings manager, and m_isInitialized is set last.
            string strDefaultContent = "<AdvancedRecordingSettings><Continuous><CameraSettingsInfo/></Continuous></AdvancedRecordingSettings>";

            m_advancedRecordingSettingsCache = new XmlDocument();
            m_advancedRecordingSettingsCache.LoadXml(strDefaultContent);

            CreateAdvancedRecordingSettingsCache();

            m_camSettingsMngr.RecordingModesCache = m_advancedRecordingSettingsCache;

            m_isInitialized = true;
        }
        
        /// <summary>
        /// Handles advanced Click events on Add Schedule Items.
        /// </summary>
        /// <param name="sender">The sender object that triggers the event.</param>
        /// <param name="e">Event Arguments</param>
        private void OnAdvancedContinuousRecordingSettingsClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while the flag is false. This handler clears the flag after the
            // dialog closes and starts m_advancedDlgTimer, whose elapsed handler is
            // EnableAdvancedButton.
            if (!m_advancedDlgEnable)
            {
                return;
            }

            if (!string.IsNullOrEmpty(m_ssgId) && !string.IsNullOrEmpty(m_camId))
            {
                XmlNode contCamSettingsInfoNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Continuous");
                if (contCamSettingsInfoNode != null)
                {
                    VVM.VWResolutionType resolution;
                    double framerate;
                    GetVideoSettingsForAdvanceRecordingSettings(contCamSettingsInfoNode, out resolution, out framerate);

                    // The sub-dialog receives the live Continuous node and may change it. The
                    // clone is kept so that a cancel can restore the node's original inner XML.
                    XmlNode tempContCamSettingsInfoNode = contCamSettingsInfoNode.Clone();

                    AdvancedRecordingSettings advRecSettings = new AdvancedRecordingSettings(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, string.Empty,
                                                                              m_camSettDocForInit, contCamSettingsInfoNode, resolution, framerate, this);
                    advRecSettings.Icon = this.Icon;
                    advRecSettings.controlRadioButtonNotSpecified.Focus();

                    SetRadioButtonPresetState(advRecSettings);

                    // The Custom choice is disabled only when the camera supports none of pan,
                    // tilt and zoom.
                    if (!m_videoMngr.IsPanSupported(m_ssgId, m_camId) && !m_videoMngr.IsTiltSupported(m_ssgId, m_camId)
                        && !m_videoMngr.IsZoomSupported(m_ssgId, m_camId))
                    {
                        //Disable custom radiobutton for the cameras with no Pan/Tilt/Zoom support
                        advRecSettings.controlRadioButtonCustom.IsEnabled = false;
                    }

                    XmlNode presetTourNode=null;
                    // Cameras with pan or tilt read the PresetTour node; all others, including
                    // zoom-only cameras, read FixedModelPresetTour.
                    if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) ||
                        m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                    {
                        presetTourNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::PresetTour");
                    }
                    else
                    {
                        presetTourNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::FixedModelPresetTour");
                    }

                    // Preset tour and its configure button are disabled when the cache has no tour
                    // node or the presets list of the sub-dialog is empty.
                    if (presetTourNode == null || (advRecSettings.controlComboBoxPresets.Items.Count == 0))
                    {
                        //Disable presettour radiobutton & configure button for the cameras with no, no recording presets                        
                        advRecSettings.controlRadioButtonPresetTour.IsEnabled = false;
                        advRecSettings.controlButtonSettings.IsEnabled = false;
                    }

                    // While motion or video analytic recording is checked, preset tour is
                    // unavailable. A selected preset tour is moved to Not specified first so that
                    // no disabled choice stays checked.
                    if (m_motionRecordingChecked || m_videoAnalyticRecordingChecked)
                    {
                        if (advRecSettings.controlRadioButtonPresetTour.IsChecked == true)
                        {
                            advRecSettings.controlRadioButtonNotSpecified.IsChecked = true;
                        }

                        advRecSettings.controlRadioButtonPresetTour.IsEnabled = false;
                    }

                    // Not specified stays enabled only if Custom, Preset or Preset tour is
                    // enabled. For example, a camera without pan, tilt or zoom and with no presets
                    // leaves all four disabled.
                    bool isAnyOneEnabled = true;
                    if (!advRecSettings.controlRadioButtonCustom.IsEnabled && !advRecSettings.controlRadioButtonPreset.IsEnabled
                        && !advRecSettings.controlRadioButtonPresetTour.IsEnabled)
                    {
                        isAnyOneEnabled = false;
                    }

                    advRecSettings.controlRadioButtonNotSpecified.IsEnabled = isAnyOneEnabled;

                    // When continuous recording is checked, the pre-event and post-event boxes are
                    // disabled in the sub-dialog.
                    if (controlCheckBoxContinuous.IsChecked == true)
                    {
                        advRecSettings.controlTextBoxPreEvent.IsEnabled = false;
                        advRecSettings.controlTextBoxPostEvent.IsEnabled = false;
                    }

                    advRecSettings.SchedDuration = GetScheduleDuration();

                    // On OK, only the CameraSettingsInfo child is replaced with the string
                    // returned by the sub-dialog. Any other result restores the whole Continuous
                    // node from the clone.
                    bool? dialogResult = advRecSettings.ShowDialog();
                    if (dialogResult == true)
                    {
                        //store the settings to local advanced recording cache
                        XmlNode camSettingsInfoNode = contCamSettingsInfoNode.SelectSingleNode("descendant::CameraSettingsInfo");
                        if (camSettingsInfoNode != null)
                        {
                            camSettingsInfoNode.InnerXml = advRecSettings.CamSettingsString;
                        }
                    }
                    else
                    {
                        contCamSettingsInfoNode.InnerXml = tempContCamSettingsInfoNode.InnerXml;
                    }
                    advRecSettings.Dispose();
                    advRecSettings = null;

                    m_advancedDlgEnable = false;
                    if (null != m_advancedDlgTimer)
                    {
                        m_advancedDlgTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Sets radio button preset state.
        /// </summary>
        /// <param name="dlg">The AdvancedRecordingSettings dialog.</param>
        private void SetRadioButtonPresetState(AdvancedRecordingSettings dlg)
        {
            // Preset is offered only when the cache holds a Preset node and the presets list of
            // the sub-dialog has at least one item.
            XmlNode presetNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Preset");
            if (presetNode != null && dlg.controlComboBoxPresets.Items.Count > 0)
            {
                dlg.controlRadioButtonPreset.IsEnabled = true;                
            }
            else
            {
                dlg.controlRadioButtonPreset.IsEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// More than one camera selects the multi-camera path, with one status callback per camera
        /// and no image callback. Exactly one camera gets status and frame callbacks and loads
        /// everything at once. The wait cursor set here is reset at the end of the constructor.
        /// </summary>
        public AddScheduleItem(Collection<XmlNode> cameraList, //CameraList for Multpile camera function
                               int tab, //Tab writer for the dialog
                               string schedId, //The ID of schedule object
                               ImageSource icon, //dialog icon
                               XmlNode configNode) //The configuration node for the cam 
        {
            InitializeComponent();

            // Set the cursor as waiting cursor.
            Mouse.OverrideCursor = Cursors.Wait;

            Icon = icon;

            // Get the VVM instance.
            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();

            // Get the config mngr
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();

            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

            m_tempConfigNode = configNode;

            m_advancedDlgEnable = true;
            // Creates the timer that re-enables the advanced settings button after a click, using
            // AdvancedRcdSettingsDelay.
            m_advancedDlgTimer = new ViewerTimer(AdvancedRcdSettingsDelay);
            m_advancedDlgTimer.SetElapsedEventHandler(EnableAdvancedButton);

            // Initialize the members.
            m_isScheduleForSingleCamera = true;
            m_cameraList = cameraList;

            if (m_cameraList.Count > 1)
            {
                m_multiCamCallback = new Collection<VVM.VVM_CameraCallback>();
                m_multiCamInfo = new Dictionary<string, XmlDocument>();
                m_isScheduleForSingleCamera = false;
                for (int iterator = 0; iterator < m_cameraList.Count; iterator++)
                {
                    // Assign the callback
                    VVM.VVM_CameraCallback cameraCallback = new VVM.VVM_CameraCallback(this.Dispatcher);
                    // Every camera's callback reports to the same handler, which tells cameras
                    // apart by the ids in the status data.
                    cameraCallback.OnStatusCallback = OnMultipleStatus;
                    m_multiCamCallback.Add(cameraCallback);
                }
            }
            else
            {
                m_cameraCallback = new VVM.VVM_CameraCallback(this.Dispatcher);
                m_cameraCallback.OnStatusCallback = OnStatus;
                m_cameraCallback.OnImageUpdate = OnReceivedFrame;

                // Needs registration because the status has to be displayed
                // even if the view is not UI.
                m_cameraCallback.RegisterForVideoStatus(OnStatus);
            }

            // The handler is kept in a field so that the same delegate instance can be used
            // wherever it is attached or detached.
            m_frLostFocusHandler = OnFrameRateLostFocus;

            m_configMngr.RegisterForOpaqueData(RefreshUiBasedOnModifiedOpaqueData);

            controlTabControlContinuous.Visibility = Visibility.Visible;
            controlGridMotionRecMode.Visibility = Visibility.Collapsed;
            controlGridMotionRecMode.IsEnabled = false;

            controlListBoxRecordingTypes.SelectedIndex = 0;

            m_tab = tab;
            m_schedId = schedId;

            m_camNodeAddSched = new Collection<XmlNode>();
            m_pluginSettings = new Dictionary<int, string>();
            m_pluginSettingsAnalysisFramerates = new Dictionary<int, double>();

            // Counted before any plugin modes are added to the list, so it holds only the number
            // of items defined in XAML.
            m_numStaticRecModes = controlListBoxRecordingTypes.Items.Count;

            m_recModeIdx = new Dictionary<int, string>();

            // The namespace manager shares the name table of the config DOM so that queries using
            // the vbc prefix can run against that DOM.
            m_nsMngr = new XmlNamespaceManager(VCM.VCM_ConfigMngr.GetInstance().XmlConfigDOM.NameTable);
            m_nsMngr.AddNamespace("vbc", "http://www.selnevel.com/ns/networkcamera/VBC");

            // Automatic recording :setting monday short form control to not enable
            if (tab == (int)AddScheduleTab.ADD_AUTO_SCHEDULE)
            {
                controlCheckBoxMondayShortForm.IsChecked = false;
                controlCheckBoxMondayShortForm.IsEnabled = false;
                controlCheckBoxTuesdayShortForm.IsEnabled = false;
                controlCheckBoxWednesdayShortForm.IsEnabled = false;
                controlCheckBoxThursdayShortForm.IsEnabled = false;
                controlCheckBoxFridayShortForm.IsEnabled = false;
                controlCheckBoxSaturdayShortForm.IsEnabled = false;
                controlCheckBoxSundayShortForm.IsEnabled = false;
            }
              
            //Add the SSG CAM names to the drop down list.
            AddScheduleItemToListOfCameras();
            
            // Single schedule
            if (m_cameraList.Count == 1)
            {
                // The status is read once here; later changes arrive through CameraStatusUpdate.
                VCM.VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                m_isCamNotErrorUnlicensedDisabled = m_configMngr.CheckCamBasedOnStatusType(status);
                //Callback for cameras local status changes.
                ViewerUIUtilities.VcmConfigMngr.RegisterForCamStatus(CameraStatusUpdate);

                // Enables and disables the recording modes according to the data available.
                EnableDisableModeControls();

                m_firstRun = false;
                
                // The order matters: init data and plugin values come first, then the advanced
                // settings cache, streaming values, and finally the control values.
                if (!m_isLoaded)
                {
                    InitializeDataForInit();
                    InitializePluginValues();
                    InitializeAdvancedRecordingSettings();
                    LoadValueForStreamingRecording();
                    LoadValuesInControls();
                }

                // Set enable/disable property for advanced recording settings button
                EnableDisableControls(m_isCamNotErrorUnlicensedDisabled);
                SetValuesInPluginControls();
                SetupVideoForPlugins();
                if (m_cameraList.Count == 1)
                {
                    ShowHidePluginRecordingListModes();
                }
            }
            else   // For multiple schedule
            {
                m_firstRun = false;
                // Multiple cameras use the first camera's ids for the init data and the advanced
                // settings cache.
                m_ssgId = GetSSGIdForCam(m_cameraList[0]);
                m_camId = GetCamId(m_cameraList[0]);
                InitializeDataForInit();
                InitializeAdvancedRecordingSettings();
                LoadValuesForMultiple();

                // Controls start enabled only if m_multiCamInfo already holds one entry per
                // camera. Otherwise OnMultipleStatus enables them when the last camera reports UP.
                if (m_multiCamInfo.Count.Equals(m_cameraList.Count))
                {
                    EnableDisableContinuousControls(true);
                }
                else
                {
                    EnableDisableContinuousControls(false);
                }
            }

            m_configMngr.RegisterForSpecificPermissions(ExecuteOnSettingsConflict);

            // Input method composition is turned off on the duration boxes, so typed characters
            // reach the numeric filter in OnDurationPreviewTextInput directly.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxDurationHour, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxDurationMinute, false);

            m_self = this;
            // Restores the default cursor now that construction has finished.
            Mouse.OverrideCursor = null;
            
        }
        /// <summary>
        /// subscribe to event of method checkforoverlap in caller.
        /// </summary>
        /// <param name="handler"></param>
        public void SetCheckForOverlapHandler(CheckForOverlapHandler handler)
        {
            this.CheckForOverlap += handler;
        }

        /// <summary>
        /// unsubscribe to event of method checkforoverlap in caller.
        /// </summary>
        /// <param name="handler"></param>
        public void DeleteCheckForOverlapHandler(CheckForOverlapHandler handler)
        {
            this.CheckForOverlap -= handler;
        }

        #region IModalProperty Members

        bool IModalProperty.IsModal()
        {
            // The dialog always reports itself as modal to callers that check IModalProperty.
            return true;
        }

        #endregion

        #region event handler
        /************************************************************************
         * Handles the continuous mode All Day click event.
         * 
         * Parameters:
         * sender - Object raising the event
         * e - RoutedEventArgs Args
         * 
         * Returns: void
         * 
         * Exceptions: no exception guarantee
         * 
**************************************************************************/
        private void OnAllDayClick(object sender, RoutedEventArgs e)
        {
            // All day sets start and end to 00:00 and writes the duration 24:00 directly, without
            // waiting for UpdateDuration.
            controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text = "00";
            controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text = "00";
            controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text = "00";
            controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text = "00";
            controlTextBoxDurationHour.Text = "24";
            controlTextBoxDurationMinute.Text = "00";
        }


        /// <summary>
        /// Handles the window initialization.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">The event argument.</param>
        private void OnLoaded(object sender, EventArgs e)
        {
            // These handlers are attached once the window has loaded, so initial values set in the
            // constructor do not trigger them.
            controlComboBoxResolutionContinuous.SelectionChanged += new SelectionChangedEventHandler(OnResolutionSelectionChanged);

            controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Focus();

            //Register for the SpinBox ,TextBox Changed event.
            controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.LostFocus += new RoutedEventHandler(UpdateDuration);
            controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.LostFocus += new RoutedEventHandler(UpdateDuration);
            controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.LostFocus += new RoutedEventHandler(UpdateDuration);
            controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.LostFocus += new RoutedEventHandler(UpdateDuration);

            controlViewerTimeEditSpinBoxStartTime.controlScrollBarTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(UpdateDuration);
            controlViewerTimeEditSpinBoxEndTime.controlScrollBarTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(UpdateDuration);


            CheckMotionRecordingListBoxItem();
            CheckPluginListBoxItems();
            // Setting an explicit height equal to the current rendered height stops the grid from
            // resizing when its content changes later.
            controlGrid004.Height = controlGrid004.ActualHeight;
        }

        /// <summary>
        /// Handles the okay button click event.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">The event argument.</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // With motion or video analytic recording checked together with continuous, preset
            // tour is not allowed. A cached camera position value of PresetTour is therefore reset
            // to Not specified in the continuous mode before saving.
            if ((m_motionRecordingChecked || m_videoAnalyticRecordingChecked) && (controlCheckBoxContinuous.IsChecked == true))
            {
                XmlNode camPosCScustomNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::CameraPosition");

                if (camPosCScustomNode != null)
                {
                    XmlNode camValueNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Value");

                    if (camValueNode != null && camValueNode.InnerText.Equals("PresetTour"))
                    {
                        m_camSettingsMngr.SetValue(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous,
                                                   string.Empty, "SetNotSpecified", "Not specified", string.Empty);
                    }
                }

                if (m_sensorRecordingChecked)
                {
                    // The sensor and audio detection branches each pass their plugin id to
                    // ModifyRecordingSchedule, which rewrites that plugin's camera settings.
                    ModifyRecordingSchedule(3);
                }

                // Save the audio detection settings in selected recording schedule.
                if (m_audioDetectionRecordingChecked)
                {
                    ModifyRecordingSchedule(258);
                }
            }

            // The streaming flag goes both to the plugins and to every RecordingSettingsTabItem in
            // m_motionSSTab; other tab item types are skipped.
            if (controlCheckBoxStreamingRec.IsChecked == true)
            {
                SendStreamingForRecordingToPlugins(controlCheckBoxStreamingRec.IsChecked.Value);                
                if (m_motionSSTab != null)
                {
                    for (int iterator = 0; iterator < m_motionSSTab.Items.Count; iterator++)
                    {
                        RecordingSettingsTabItem recordingTab = m_motionSSTab.Items[iterator] as RecordingSettingsTabItem;
                        if (recordingTab != null)
                        {
                            recordingTab.OnStreamingForRecordingClick(controlCheckBoxStreamingRec.IsChecked.Value);
                        }
                    }
                }
            }

            // The dialog closes only when the check passes. The pre-event warning is
            // informational, so the dialog still closes after it is shown.
            if (PerformCheckOnDialog())
            {
                if (NeedToRemovePreEvent())
                {
                    string message = Application.Current.FindResource(
                        "stringErrorMsgPreEventWarning") as string;
                    string caption = Application.Current.FindResource("MsgProductName") as string;
                    MessageBox.Show(this, message, caption,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                m_result = true;
                this.Close();
            }
        }

        private bool NeedToRemovePreEvent()
        {
            // Multiple cameras always return false. One camera collects the continuous and plugin
            // data and flags a conflict when some plugin pre-records while the video formats
            // differ; the flag is stored in m_removePreEvent.
            if (CamObjectNodesList.Count > 1)
            {
                return false;
            }

            VCM.VCM_RecordingModes recModes = new VCM.VCM_RecordingModes();
            ExtractContinuousRecDataTo(ref recModes);
            ExtractPluginRecDataTo(ref recModes);
            if (IsPreEventRecordingSet(recModes) && IsDifferentVideoFormats(recModes))
            {
                m_removePreEvent = true;
            }

            return m_removePreEvent;
        }

        private bool IsPreEventRecordingSet(VCM.VCM_RecordingModes recordingModes)
        {
            // TryParse leaves 0 for an empty or non-numeric PreRecord, so such a plugin counts as
            // having no pre-event recording. For example, "5" returns true, while "" and "x" are
            // skipped.
            int value;
            foreach (VCM.VCM_PluginRecMode plugin in recordingModes.Plugin)
            {
                int.TryParse(plugin.PreRecord, out value);

                if (value > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsDifferentVideoFormats(VCM.VCM_RecordingModes recordingModes)
        {
            // The first continuous entry's format is the baseline; without one, the first plugin's
            // format becomes the baseline. For example, continuous "JPEG" with plugins "JPEG" and
            // "X" returns true at "X", and no continuous entry with plugins "X" and "X" returns
            // false.
            string continuousVideoFormat = string.Empty;
            if (recordingModes.Continuous.Count > 0)
            {
                continuousVideoFormat = recordingModes.Continuous[0].VideoFormat;
            }

            foreach (VCM.VCM_PluginRecMode plugin in recordingModes.Plugin)
            {
                if (continuousVideoFormat.Length == 0)
                {
                    continuousVideoFormat = plugin.VideoFormat;
                }
                else if (!string.Equals(continuousVideoFormat, plugin.VideoFormat))
                {
                    return true;
                }
            }

            return false;
        }

        // Save the sensor/audio detection settings in selected recording schedule.
        private void ModifyRecordingSchedule(int pluginId)
        {
            // modify for plugin plugins settings
            XmlDocument doc = new XmlDocument();
            XmlNode node = null;
            // The plugin's stored settings string must contain a PluginSettings node with a
            // CameraSettingsInfo child; otherwise nothing is changed.
            string tempSettings = GetPluginSettingsForAdvancedRecording(pluginId);
            if (!string.IsNullOrEmpty(tempSettings))
            {
                doc.LoadXml(tempSettings);
                node = doc.SelectSingleNode("descendant::PluginSettings");
            }
            if (node != null)
            {
                XmlNode camSettInfoNode = node.SelectSingleNode("descendant::CameraSettingsInfo");
                if (camSettInfoNode != null)
                {
                    // The cache is updated from the current info before the mode is reset to Not
                    // specified. The info is then overwritten with the manager's resulting
                    // CameraSettings node and sent back to the plugin.
                    UpdatePluginAdvancedRecordingSettingsCache(pluginId, camSettInfoNode);
                    m_camSettingsMngr.SetValue(m_ssgId, m_camId, VCM.VCM_RecordingMode.RecMode_Plugin1,
                                               pluginId.ToString(), "SetNotSpecified", "Not specified",
                                               string.Empty);
                    XmlNode camSettingsNode = m_camSettingsMngr.GetCameraSettingsNode(m_ssgId, m_camId, VCM.VCM_RecordingMode.RecMode_Plugin1, pluginId.ToString());
                    camSettInfoNode.InnerXml = camSettingsNode.OuterXml;
                    SetSettingsInPlugin(pluginId, node.OuterXml);
                }
            }
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Handles duration time preview input.
        /// </summary>
        /// <param name="sender">The duration text box.</param>
        /// <param name="e">The input data.</param>
        private void OnDurationPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Non-digits are rejected. For digits, the text the box would hold after the keystroke
            // is built first: with Insert toggled and no selection, one character is overwritten.
            // For example, hour "12" with the caret at 0 and "3" typed in overwrite mode gives
            // "32", which exceeds 24 and is rejected.
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                TextBox textBox = sender as TextBox;
                string text = textBox.Text;
                string insertedString = e.Text;
                bool replaceMode = Keyboard.IsKeyToggled(Key.Insert);
                int selectedCount = textBox.SelectionLength;

                if (replaceMode && selectedCount == 0)
                {
                    selectedCount = 1;
                }

                int caretIndex = textBox.CaretIndex;
                // At the end of the text, an overwrite has nothing to remove, so the character is
                // only appended.
                if (caretIndex + selectedCount <= text.Length)
                {
                    text = text.Remove(caretIndex, selectedCount);
                }

                text = text.Insert(caretIndex, insertedString);

                // Hours may reach 24 only while the minutes are zero. For example, typing to make
                // "24" while the minutes read "15" is rejected.
                if (textBox.Equals(this.controlTextBoxDurationHour))
                {
                    if (int.Parse(text) > 24)
                    {
                        e.Handled = true;
                    }
                    else if (int.Parse(text) == 24
                             && !string.IsNullOrEmpty(this.controlTextBoxDurationMinute.Text)
                             && int.Parse(this.controlTextBoxDurationMinute.Text) > 0)
                    {
                        e.Handled = true;
                    }
                }
                else if (textBox.Equals(this.controlTextBoxDurationMinute))
                {
                    // Minutes must stay below 60. While the hour is 24, only the digit 0 may be
                    // typed.
                    if (!(int.Parse(text) < 60))
                    {
                        e.Handled = true;
                    }
                    else if (!string.IsNullOrEmpty(this.controlTextBoxDurationHour.Text)
                             && int.Parse(this.controlTextBoxDurationHour.Text) == 24)
                    {
                        if (int.Parse(e.Text) == 0)
                        {
                            e.Handled = false;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles duration time pasting.
        /// </summary>
        /// <param name="sender">The duration text box.</param>
        /// <param name="e">The pasting data.</param>
        private void OnDurationPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting applies the same range rules as typing on the resulting text, ignores
            // overwrite mode, and also rejects results longer than two characters. For example,
            // "30" pasted into an empty hour box is cancelled for exceeding 24, and "007" pasted
            // into an empty minute box is cancelled for length.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                TextBox textBox = sender as TextBox;
                string text = textBox.Text;
                var copyString = (string)e.DataObject.GetData(DataFormats.UnicodeText);

                if (!InputValidator.IsNumeric(copyString))
                {
                    e.CancelCommand();
                }
                else
                {
                    text = text.Remove(textBox.CaretIndex, textBox.SelectionLength);
                    text = text.Insert(textBox.CaretIndex, copyString);

                    if (textBox.Equals(this.controlTextBoxDurationHour))
                    {                        
                        if (int.Parse(text) > 24)
                        {
                            e.CancelCommand();
                        }
                        else if (int.Parse(text) == 24
                                 && !string.IsNullOrEmpty(this.controlTextBoxDurationMinute.Text)
                                 && int.Parse(this.controlTextBoxDurationMinute.Text) > 0)
                        {
                            e.CancelCommand();
                        }
                        else if (text.Length > 2)
                        {
                            e.CancelCommand();
                        }
                    }
                    else if (textBox.Equals(this.controlTextBoxDurationMinute))
                    {
                        if (!(int.Parse(text) < 60))
                        {
                            e.CancelCommand();
                        }
                        else if (text.Length > 2)
                        {
                            e.CancelCommand();
                        }                        
                        else if (!string.IsNullOrEmpty(this.controlTextBoxDurationHour.Text)
                                 && int.Parse(this.controlTextBoxDurationHour.Text) == 24)
                        {
                            if (int.Parse(copyString) == 0)
                            {
                                e.Handled = false;
                            }
                            else
                            {
                                e.CancelCommand();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Changes the selected duration by using the up and down keys.
        /// </summary>
        /// <param name="sender">The textBox object sender.</param>
        /// <param name="key">The pressed key.</param>
        private void OnUpDownKeyPressed(object sender, Key key)
        {
            // Up and Down step the focused duration box. The hour goes from 23 up to 24, and from
            // 0 down to 24, and either move forces the minutes to 00. The minute box does not move
            // while the hour reads "24". A non-numeric box is reset to "00".
            TextBox dragTextBlock = sender as TextBox;

            if (ViewerUIUtilities.IsNumber(dragTextBlock.Text))
            {
                int currentValue = int.Parse(dragTextBlock.Text);

                if (key == Key.Up)
                {
                    if (dragTextBlock.Equals(controlTextBoxDurationHour))
                    {
                        if (currentValue == 23)
                        {
                            controlTextBoxDurationHour.Text = "24";
                            controlTextBoxDurationMinute.Text = "00";
                        }
                        else
                        {
                            controlTextBoxDurationHour.Text = FormatTimeToString(++currentValue, true);
                        }
                    }
                    else if (dragTextBlock.Equals(controlTextBoxDurationMinute) && controlTextBoxDurationHour.Text != "24")
                    {
                        controlTextBoxDurationMinute.Text = FormatTimeToString(++currentValue, false);
                    }
                }
                else if (key == Key.Down)
                {
                    if (dragTextBlock.Equals(controlTextBoxDurationHour))
                    {
                        if (currentValue == 0)
                        {
                            controlTextBoxDurationHour.Text = "24";
                            controlTextBoxDurationMinute.Text = "00";
                        }
                        else
                        {
                            controlTextBoxDurationHour.Text = FormatTimeToString(--currentValue, true);
                        }
                    }
                    else if (dragTextBlock.Equals(controlTextBoxDurationMinute) && controlTextBoxDurationHour.Text != "24")
                    {
                        controlTextBoxDurationMinute.Text = FormatTimeToString(--currentValue, false);
                    }
                }
            }
            else
            {
                //if the control content is not an integer, then set the text to 0.
                dragTextBlock.Text = "00";
            }
        }
        #endregion
    }
}
