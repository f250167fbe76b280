/*
 * Lets the user set how one camera is positioned and configured for a recording schedule, driving
 * the live camera so changes can be previewed. It returns the edited settings XML and the
 * pre-event and post-event seconds. The constructor first snapshots the camera's current settings,
 * then connects to the camera, builds the preview window and a CameraSettingsTabs child, fills the
 * preset list, and loads the saved angle and event values. Status callbacks from the video manager
 * then request camera control, apply the saved angle once control is granted, and keep the zoom
 * slider in step. OK writes the chosen position through the camera settings manager. Closing
 * restores the snapshot, releases control and unregisters every callback, and Dispose tears down
 * the video window and callback afterwards.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Xml;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Automation.Peers;

namespace Viewer
{
    /// <summary>
    ///     Represents the Advanced Recording Settings 
    /// </summary>
    public sealed partial class AdvancedRecordingSettings : System.Windows.Window, IDisposable
    {
        #region Private Members

        //Constants
        private const int DefaultPrePostEventRecValue = 0;
        /// <summary>
        /// Upper limit for the seconds recorded before an event. The pre-event box is clamped to it
        /// when it loses focus, and OK refuses a value above it. The box itself takes at most two
        /// digits, so the clamp only affects 31 to 99.
        /// </summary>
        private const int DefaultPreEventMaximumValue = 30;
        private const int DefaultPostEventMaximumValue = 999;

        /// <summary>
        /// Camera models for which a preset tour is never offered. For these models the Preset Tour
        /// radio button and its Settings button are disabled, and saved tour stops are not loaded.
        /// The list is static and shared by every dialog.
        /// </summary>
        private static readonly List<string> m_unusablePresetTourCamModel = new List<string>() { "Selnevel VB-S30D", "Selnevel VB-S300D", "Selnevel VB-S31D", "Selnevel VB-S310D" };
        /// <summary>
        /// Static, so the value survives from one dialog to the next. UpdateZoomSlider sets it to
        /// whether the camera reports a zoom range, and GotCameraControl reads it before refreshing
        /// the slider. On a dialog's first grant of control it may therefore still hold the
        /// previous dialog's result.
        /// </summary>
        private static bool m_isZoomSliderDisplayable = false;

        //Strings
        private string m_ssgId;                    //ServerSiteGroup Id
        private string m_camId;                   //camera id
        /// <summary>
        /// Index and text of the preset combo selection that was last acted on.
        /// OnPresetSelectionChanged ignores a selection equal to this index.
        /// InitializeCameraPresets uses the index and text together to restore the selection after
        /// it rebuilds the list.
        /// </summary>
        private int m_prevSelIndex;
        private string m_prevSelValue;

        //Collections
        private Collection<VVM.PresetInfo> m_presetList = null;

        //Variables
        private static AdvancedRecordingSettings m_self = null;
        /// <summary>
        /// Passed, together with m_recModeId, to the camera settings manager calls that read or
        /// write this schedule's settings.
        /// </summary>
        private VCM.VCM_RecordingMode m_recMode;
        /// <summary>
        /// Static, so the static EnableDisablePluginCameraAngleControls can read it without an
        /// instance. Every constructor call overwrites it, and the ids "2" and "257" are the ones
        /// that method treats as a single schedule.
        /// </summary>
        private static string m_recModeId = string.Empty;

        //Video window
        private VideoWindowFrameworkElement m_vw = null;
        private VVM.VVM_VideoMngr m_videoMngr;      //Video Mngr fowards command to Video SDK
        /// <summary>
        /// Becomes true only after the camera connection, preview window, slider handlers and angle
        /// controls are set up. Until then OnCameraPositionChecked, the zoom send in OnValueChanged
        /// and SendSelectedPreset do nothing. It is set before the preset list and saved values are
        /// loaded, so radio checks made during loading do move the camera.
        /// </summary>
        private bool m_isInitialized = false;

        //Camera Settings Document
        private XmlDocument m_camSettDoc = null;

        /// <summary>
        /// Carries the video manager's status reports to OnStatus. The handler is attached in the
        /// constructor and detached in both OnClosing and Dispose.
        /// </summary>
        private VVM.VVM_CameraCallback m_cameraCallback;

        //Xml Doc from which the settings have to be initialized
        private XmlDocument m_camSettForInit = null;

        //Xml Doc from which the settings have to be loaded
        private XmlDocument m_camSettForLoad = null;

        /// <summary>
        /// Ordered tour stops. LoadTourSchedules fills it from the saved XML, it is replaced by the
        /// tour dialog's list each time that dialog closes, and OK sends it. OK refuses an empty
        /// list while Preset Tour is chosen.
        /// </summary>
        private Collection<VVM.PresetData> m_presetTour = null;
        /// <summary>
        /// Read from the saved PresetTourWithFocus element, replaced by the tour dialog's check box
        /// only when that dialog is accepted, and passed to SetPresetTour on OK.
        /// </summary>
        private bool m_presetWithFocus = false;

        /// <summary>The camera settings node which contains the recordingsettings node with camerasettings node in recordingsettingsforedit param</summary>
        private XmlNode m_camSettingsNode = null;

        /// <summary>The recording node.</summary>
        /// variable to store only the recording node part of xml doc because we need Pre Event Recording
        /// and Post event recording values loaded for now if more values needed to be stored this variable
        /// will be deprecated.
        private XmlNode m_recordingNode = null;

        //Camera Custom Preset values
        private CSM.CSM_PTZ m_customPreset = null;

        private CameraSettingsTabs m_camSettingsTabs; //camera settings tabcontrol
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr = null; //camera settings mngr
        /// <summary>
        /// The settings XML handed back to the caller. It stays null unless OK completes.
        /// </summary>
        private string m_camSettingsString = null;
        /// <summary>
        /// Raw text of the pre-event box, and of the post-event box in the next field, copied on a
        /// completed OK. Both stay null otherwise.
        /// </summary>
        private string m_preEvent = null;
        private string m_postEvent = null;

        /// <summary>
        /// Non-null only while the tour dialog is open, so that LostCameraControl can stop a tour
        /// test running in it.
        /// </summary>
        private PresetTourSettings m_presetTourDlg = null;
        /// <summary>
        /// Passed to the tour dialog when Settings is clicked, so it must be set before that
        /// happens.
        /// </summary>
        private int m_schedDuration = 0;

        /// <summary>
        /// Exposure value to be considered in the event of PluginCamera
        /// </summary>
        private string m_exposureValue;

        /// <summary>
        /// Compensation value to be considered in the event of PluginCamera
        /// </summary>
        private string m_compensation;

        /// <summary>
        /// To keep track of camera state while updating Event recording preview window.
        /// </summary>
        private bool m_updateForCamControl = false;
        /// <summary>
        /// Set once LoadSelectedCameraAngle finishes without an exception. It keeps later grants of
        /// camera control from reapplying the saved angle over the user's changes.
        /// </summary>
        private bool m_isPresetLoaded;

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="ssgId">ServerSiteGroup Id</param>
        /// <param name="camId">Camera Id</param>
        public AdvancedRecordingSettings(string ssgId, string camId, VCM.VCM_RecordingMode mode, string recModeId,
            XmlDocument camSettingsInit, XmlNode recordingNode, VVM.VWResolutionType resolution, double frameRate, AddScheduleItem owner)
        {
            // With an empty id the constructor returns before InitializeComponent, leaving the
            // window without its controls.
            if (string.IsNullOrEmpty(ssgId) || string.IsNullOrEmpty(camId))
            {
                return;
            }

            this.InitializeComponent();

            m_ssgId = ssgId;
            m_camId = camId;
            m_recMode = mode;
            m_recModeId = recModeId;
            m_recordingNode = recordingNode;

            m_camSettDoc = camSettingsInit;
            // Published so that GetInstance returns this dialog; OnClosing clears it again.
            m_self = this;

            m_presetTour = new Collection<VVM.PresetData>();

            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

            // NaN marks a pan, tilt or zoom that has no value yet. LoadCustomPreset sends a full
            // pan, tilt and zoom only when none is NaN. For example, saved XML holding only a zoom
            // of 2.0 leaves Pan as NaN, so only SetZoom(2.0) is sent.
            m_customPreset = new CSM.CSM_PTZ();
            m_customPreset.Pan = double.NaN;
            m_customPreset.Tilt = double.NaN;
            m_customPreset.Zoom = double.NaN;

            m_camSettForInit = camSettingsInit;

            // The owner gives the CenterOwner start position. Registering with it lets the owner
            // call DisableControlSettings when the camera disconnects; OnClosing undoes the
            // registration.
            Owner = owner;
            if (null != owner)
            {
                owner.RegisterForDisableControlsOnNotConnected(new AddScheduleItem.DisableControlsOnNotConnectedCallback(DisableControlSettings));
            }

            // The saved camera settings sit inside a CameraSettingsInfo element of the recording
            // node. That element is loaded into its own document so that later descendant
            // queries search only those settings, however many children it holds.
            XmlNode camSettingsNode = recordingNode.SelectSingleNode("descendant::CameraSettingsInfo");
            if (camSettingsNode != null)
            {
                m_camSettForLoad = new XmlDocument();
                m_camSettForLoad.LoadXml(camSettingsNode.OuterXml);
            }
            else
            {
                m_camSettForLoad = new XmlDocument();
            }

            // Read compensation value for PluginCamera
            XmlNode compensationNode = m_camSettForLoad.SelectSingleNode("descendant::Compensation");
            // Compensation and exposure are kept as raw text and only when non-empty; otherwise
            // their fields stay null.
            if (null != compensationNode && !string.IsNullOrEmpty(compensationNode.InnerText))
            {
                m_compensation = compensationNode.InnerText;
            }

            XmlNode presetWithFocusNode = m_camSettForLoad.SelectSingleNode("descendant::PresetTourWithFocus");
            if (null != presetWithFocusNode && !string.IsNullOrEmpty(presetWithFocusNode.InnerText))
            {
                // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws on any
                // other text.
                m_presetWithFocus = XmlConvert.ToBoolean(presetWithFocusNode.InnerText);
            }

            // Read exposure value for PluginCamera
            XmlNode exposureNode = m_camSettForLoad.SelectSingleNode("descendant::Exposure");
            if (exposureNode != null && !string.IsNullOrEmpty(exposureNode.InnerText))
            {
                m_exposureValue = exposureNode.InnerText;
            }

            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            // Snapshots the camera's current settings before anything here changes them. OnClosing
            // restores this snapshot when the dialog still holds control, so it must run before
            // InitVideo takes control and before the saved angle is sent.
            m_camSettingsMngr.StoreCurrentCameraSettingsAdvanced(ssgId, camId);
            m_cameraCallback = new VVM.VVM_CameraCallback(this.Dispatcher);
            m_cameraCallback.OnStatusCallback = new VVM.OnStatusCallback(this.OnStatus);

            // InitVideo may take control, or call LostCameraControl, before the settings tabs
            // exist. That is why LostCameraControl checks m_camSettingsTabs for null.
            InitVideo(resolution, frameRate);
            InitializeZoomSliderEventHandlers();
            EnableDisableCameraAngleControls();
            m_isInitialized = true;

            // Creating a camera settings control and adding it to controlGridCamSettings
            m_camSettingsTabs = new CameraSettingsTabs(m_ssgId, m_camId, m_recMode, m_recModeId, camSettingsInit, m_camSettForLoad, false, this);
            controlGridCamSettings.Children.Add(m_camSettingsTabs);

            // The preset combo must be filled before LoadValuesInControls, because matching the
            // saved preset walks the combo items and resolving names reads m_presetList.
            InitializeControls();
            LoadValuesInControls();
            // These registrations are made only after the saved values are loaded. OnClosing
            // removes each one.
            m_videoMngr.RegisterForCameraOperatedByAnotherClient(new VVM.OnCameraOperatedByAnotherClientCallback(this.OnCameraSettingsUpdate));
            VCM.VCM_ConfigMngr.GetInstance().RegisterForPermissions(new VCM.PermissionUpdateCallback(OnPermissionsChanged));
            VCM.VCM_ConfigMngr.GetInstance().RegisterClient(new VCM.ConfigUpdateCallback(OnConfigUpdateCb));
            // Input method editors are turned off for both event boxes, which accept digits only.
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxPostEvent, false);
            InputMethod.SetIsInputMethodEnabled(this.controlTextBoxPreEvent, false);
        }

        /// <summary>
        /// To enable or disable camera angle controls
        /// </summary>
        /// <param name="supportedControls">List of supported properties from the plugin.</param>
        /// <param name="dlg">Instance of AdvancedRecordingSettings class</param>
        /// <param name="ssgId">ServerSiteGroup id</param>
        /// <param name="camId">Camera id</param>
        public static void EnableDisablePluginCameraAngleControls(Dictionary<string, string> supportedControls,
            AdvancedRecordingSettings dlg, string ssgId, string camId)
        {
            // This reads the static m_recModeId, which holds the id given to the most recent
            // constructor. With "2" or "257", the Not specified, Custom, Preset and Preset Tour
            // choices are all disabled.
            bool isOneSchedule = string.Compare(m_recModeId, "2") == 0 ||
                string.Compare(m_recModeId, "257") == 0;
            // Focus moves to Not specified before it may be disabled on the next line.
            dlg.controlRadioButtonNotSpecified.Focus();
            dlg.controlRadioButtonNotSpecified.IsEnabled = !isOneSchedule;

            // Custom needs at least one of pan, tilt or zoom. A fixed camera that supports only
            // zoom still gets Custom enabled.
            bool anyMotion = true;
            VVM.VVM_VideoMngr videoMgr = VVM.VVM_VideoMngr.GetInstance();
            if (!videoMgr.IsPanSupported(ssgId, camId) && !videoMgr.IsTiltSupported(ssgId, camId) &&
                !videoMgr.IsZoomSupported(ssgId, camId))
            {
                anyMotion = false;
            }

            // Do not allow custom preset for one schedule mode as personal user is not able to set preset position for pan tilt.
            dlg.controlRadioButtonCustom.IsEnabled = isOneSchedule ? false : anyMotion;

            // The preset choices depend on the combo already holding items, so
            // InitializeCameraPresets must have run before this method is called.
            if (dlg.controlComboBoxPresets.Items.Count > 0)
            {
                // Allow selection of preset except for one schedule mode
                dlg.controlRadioButtonPreset.IsEnabled = !isOneSchedule;

                bool presetTourSupport = false;
                XmlNode presetTourNode = null;
                // Find out possibility for preset tour.
                if (!m_unusablePresetTourCamModel.Contains(videoMgr.GetCamModel(ssgId, camId)))
                {
                    string presetTour = string.Empty;
                    supportedControls.TryGetValue("PresetTourSupport", out presetTour);
                    bool.TryParse(presetTour, out presetTourSupport);

                    // Check whether pan and tilt supported or not 
                    if (videoMgr.IsPanSupported(ssgId, camId) || videoMgr.IsTiltSupported(ssgId, camId))
                    {
                        // dlg's private field is reachable here because this static method belongs
                        // to the same class.
                        presetTourNode = dlg.m_camSettForLoad.SelectSingleNode("descendant::PresetTour");
                    }
                    else
                    {
                        presetTourNode = dlg.m_camSettForLoad.SelectSingleNode("descendant::FixedModelPresetTour");
                    }
                }
                dlg.controlRadioButtonPresetTour.IsEnabled = presetTourSupport && !isOneSchedule && null != presetTourNode;
            }
            else
            {
                dlg.controlRadioButtonPreset.IsEnabled = false;
                dlg.controlRadioButtonPresetTour.IsEnabled = false;
            }
        }

        /// <summary>
        /// To disable camera settings controls
        /// </summary>
        /// <param name="dlg">Instance of AdvancedRecordingSettings class</param>
        public static void DisablePluginCameraSettingsControls(AdvancedRecordingSettings dlg)
        {
            // Disables only the image adjustment and focus/speed panels of the tabs; the other tab
            // controls keep their state.
            dlg.CamSettingsTabs.controlStackPanelImageAdj.IsEnabled = false;
            dlg.CamSettingsTabs.controlStackPanelFocusAndSpeed.IsEnabled = false;
        }

        /// <summary>
        /// Initializes zoom slider control's event handler
        /// </summary>
        private void InitializeZoomSliderEventHandlers()
        {
            // Wires slider input to camera commands. A value change sends an absolute zoom, the
            // zoom in and zoom out buttons send Tele and Wide, and the stop event sends Stop. Each
            // handler is assigned rather than added.
            controlZoomSlider001.ValueChanged = new RoutedEventHandler(OnValueChanged);
            controlZoomSlider001.ZoomInPressed = new RoutedEventHandler(OnZoomInPressed);
            controlZoomSlider001.ZoomOutPressed = new RoutedEventHandler(OnZoomOutPressed);
            controlZoomSlider001.ZoomStop = new RoutedEventHandler(OnStopCommand);
        }

        /// <summary>This method enables or disables camera angle controls.</summary>
        private void EnableDisableCameraAngleControls()
        {
            // If the camera reports an error, the Camera Angle group keeps its current state.
            // Otherwise it is enabled only when the user has both the ViewLiveVideo and
            // ControlCameras permissions for this camera.
            VVM.ErrorType camError = m_videoMngr.GetErrorType(m_ssgId, m_camId);
            if (camError == VVM.ErrorType.NONE) // Disable camera angle controls in case of any camera error.
            {
                VCM.VCM_ConfigMngr cfgMngr = VCM.VCM_ConfigMngr.GetInstance();

                bool isCameraControlAuthorized = cfgMngr.HasPermissionForCamera(m_ssgId, m_camId,
                    VCM.VCM_PermissionType.Control);
                bool canViewLiveVideo = cfgMngr.HasPermissionForCamera(m_ssgId, m_camId,
                    VCM.VCM_PermissionType.LiveViewing);
                controlGroupBoxCameraAngle.IsEnabled = canViewLiveVideo && isCameraControlAuthorized;
            }
        }

        /// <summary>This method inits a video window</summary>
        /// <param name="resolution">Resolution beign viewed</param>
        /// <param name="frameRate">frameRate is of type double.</param>
        private void InitVideo(VVM.VWResolutionType resolution, double frameRate)
        {
            // A failed connection is only logged. The preview window is still built, so the layout
            // and later code that uses m_vw keep working.
            if (!m_videoMngr.ConnectToCamera(m_ssgId, m_camId, m_cameraCallback))
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error,
                        "Failed to connect to camera (" + m_ssgId + ", " + m_camId + ")");
            }

            // Control is requested here only when the camera is already in the CONTROL state,
            // reports no error, and the user may control cameras. In every other case the position
            // choices are disabled until OnStatus reports a grant.
            if ((m_videoMngr.GetCameraState(m_ssgId, m_camId) == VVM.State.CONTROL)
                && (VVM.VVM_VideoMngr.GetInstance().GetErrorType(m_ssgId, m_camId) == VVM.ErrorType.NONE))
            {
                // Check if camera is authorized; if so then take control immediately
                if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId,
                        VCM.VCM_PermissionType.Control))
                {
                    m_videoMngr.GetCameraControl25(m_ssgId, m_camId);
                    // No position radio button is checked yet at this point, so the slider is not
                    // shown. UpdateZoomSlider still loads the camera's zoom range into it.
                    GotCameraControl();
                }
            }
            else
            {
                LostCameraControl();

                // Disable GroupRecordingOptions and GroupRecSchedule if camera gets disconnected from camera.
                if (VVM.VVM_VideoMngr.GetInstance().GetErrorType(m_ssgId, m_camId) != VVM.ErrorType.NONE)
                {
                    // On a camera error, both the settings tabs and the Camera Angle group are
                    // disabled, on top of what LostCameraControl did.
                    DisableControlSettings();
                }
            }

            // The preview is sized to the fixed 320 by 240 grid defined in the window markup.
            m_vw = new VideoWindowFrameworkElement(m_ssgId, m_camId, controlGridVideo.Width, controlGridVideo.Height, false, false, false);
            m_vw.Width = controlGridVideo.Width;
            m_vw.Height = controlGridVideo.Height;
            m_vw.IsSetMessageTimer = false;

            //Set recording resolution
            m_vw.Resolution = resolution;

            // A frame rate of zero or below leaves the window's own rate unchanged.
            if (frameRate > 0)
            {
                m_vw.SetFrameRate(frameRate);
            }

            controlGridVideo.Children.Add(m_vw);

            //View source video for default 'Custom' option
            if (controlRadioButtonCustom.IsChecked.GetValueOrDefault())
            {
                controlGridVideo.IsEnabled = true;
            }
            else
            {
                controlGridVideo.IsEnabled = false;
            }
        }

        /// <summary>
        /// To disable GroupRecordingOptions(Event Recording) and GroupRecSchedule(Camera Settings tabs controls)
        /// </summary>
        private void DisableControlSettings()
        {
            // Called by the owner when the camera is not connected, and by InitVideo on a camera
            // error. The Event Recording group is left enabled.
            controlGridCamSettings.IsEnabled = false;
            controlGroupBoxCameraAngle.IsEnabled = false;
        }

        private void OnPresetTourSettingsClick(object sender, RoutedEventArgs e)
        {
            // Remembers the selection so that, if the tour dialog is cancelled, rebuilding the
            // combo can restore it by index and text.
            m_prevSelIndex = controlComboBoxPresets.SelectedIndex;
            m_prevSelValue = controlComboBoxPresets.Text;

            // The tour dialog receives the names as they are displayed in the combo, which are the
            // Japanese names where the culture is not English and a Japanese name exists.
            Collection<string> presetNameCollection = new Collection<string>();

            for (int i = 0; i < controlComboBoxPresets.Items.Count; i++)
            {
                ComboBoxItem cmbItem = controlComboBoxPresets.Items[i] as ComboBoxItem;
                if (cmbItem != null && cmbItem.HasContent)
                {
                    presetNameCollection.Add(cmbItem.Content.ToString());
                }
            }

            // Launches preset tour dialog
            m_presetTourDlg = new PresetTourSettings(m_ssgId, m_camId, presetNameCollection, m_recMode,
                m_recModeId, m_presetTour, m_presetWithFocus, m_recordingNode);
            m_presetTourDlg.Owner = this;
            m_presetTourDlg.Icon = Icon;
            m_presetTourDlg.SchedDuration = SchedDuration;
            AddScheduleItem.GetInstance().RegisterForDisableControlsOnNotConnected(new AddScheduleItem.DisableControlsOnNotConnectedCallback(m_presetTourDlg.DisableUIControls));

            // User clicks on cancel
            if (m_presetTourDlg.ShowDialog() != true)
            {
                InitializeCameraPresets();
            }
            else
            {
                m_presetWithFocus = m_presetTourDlg.controlCheckBoxFocusReturned.IsChecked ?? false;
            }

            // Update m_presetTour
            m_presetTour = m_presetTourDlg.PresetTour;
            AddScheduleItem.GetInstance().UnregisterForDisableControlsOnNotConnected(new AddScheduleItem.DisableControlsOnNotConnectedCallback(m_presetTourDlg.DisableUIControls));
            m_presetTourDlg = null; // GC will take care
        }

        private void OnEventRecordingTextChange(object sender, RoutedEventArgs e)
        {
            // Text property can never be null, so IsNullOrEmpty check is used.
            if (controlTextBoxPreEvent != null && controlTextBoxPostEvent != null)
            {
                // TextChanged can fire while the window markup is still loading, before the other
                // box or the OK button exists, hence the null checks. OK is disabled while either
                // box is empty, so it never reads an empty value.
                if (string.IsNullOrEmpty(controlTextBoxPreEvent.Text) || string.IsNullOrEmpty(controlTextBoxPostEvent.Text))
                {
                    if (controlButtonOk != null)
                    {
                        controlButtonOk.IsEnabled = false;
                    }
                }
                else
                {
                    if (controlButtonOk != null)
                    {
                        controlButtonOk.IsEnabled = true;
                    }
                }
            }
        }

        private void OnPreEventRecordingLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox preEventTextBox = sender as TextBox;
            int preEventValue;
            // TryParse leaves 0 on failure, so empty or unparsable text becomes "0". Text is then
            // normalized and capped at 30. Examples: "07" becomes "7", "45" becomes "30", and ""
            // becomes "0".
            int.TryParse(preEventTextBox.Text, out preEventValue);

            preEventTextBox.Text = preEventValue.ToString(CultureInfo.InvariantCulture);

            if (preEventValue > DefaultPreEventMaximumValue)
            {
                preEventTextBox.Text = DefaultPreEventMaximumValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void OnPostEventRecordingLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox postEventTextBox = sender as TextBox;
            // Empty text becomes "1", and parsed values below 1 are raised to 1. For example, "0"
            // becomes "1" and "005" becomes "5". The box allows three digits, so the largest value
            // is 999.
            if (string.IsNullOrEmpty(postEventTextBox.Text))
            {
                postEventTextBox.Text = "1"; // default post event value
            }
            else
            {
                int postEventValue;
                if (int.TryParse(postEventTextBox.Text, out postEventValue))
                {
                    postEventTextBox.Text = postEventValue.ToString(CultureInfo.InvariantCulture);

                    if (postEventValue < 1)
                    {
                        postEventTextBox.Text = "1";
                    }
                }
            }
        }

        /// <summary>
        /// This function gets called when the zoom slider value is changed.
        /// </summary>
        /// <param name="sender">Who activates this event.</param>
        /// <param name="e">Event's arguments.</param>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // Only a slider value that differs from the camera's current zoom is sent, and only
            // after initialization. A slider set to exactly the camera's zoom sends nothing.
            double sliderVal = controlZoomSlider001.ZoomValue;
            VVM.ZoomSettings zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);
            {
                if (sliderVal != zoomSettings.CurrentZoom && m_isInitialized)
                {
                    m_customPreset.Zoom = sliderVal;
                    m_camSettingsMngr.SetZoom(m_ssgId, m_camId, m_customPreset.Zoom);
                }
            }

            // In Custom mode the remembered position is refreshed from the camera. The zoom stored
            // here comes from the settings read before SetZoom was sent.
            if (controlRadioButtonCustom.IsChecked != null && controlRadioButtonCustom.IsChecked.Value)
            {
                m_customPreset.Pan = m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                m_customPreset.Tilt = m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                m_customPreset.Zoom = zoomSettings.CurrentZoom;
                CameraControl.ResetCameraPreset();
            }
        }

        /// <summary>
        ///     This function gets called when Zoom Wide Control button is pressed.
        /// </summary>
        /// <param name="sender">Who activates this event.</param>
        /// <param name="e">Event's arguments.</param>
        private void OnZoomOutPressed(object sender, RoutedEventArgs e)
        {
            // Sends Wide to the camera. In Custom mode it then records the camera's current pan,
            // tilt and zoom as the custom position.
            VVM.VVM_VideoMngr.GetInstance().Wide(m_ssgId, m_camId);

            VVM.ZoomSettings settings;
            if (controlRadioButtonCustom.IsChecked.Value)
            {
                settings = m_videoMngr.GetZoomSettings(m_ssgId, m_camId);
                m_customPreset.Pan = m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                m_customPreset.Tilt = m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                m_customPreset.Zoom = settings.CurrentZoom;
                CameraControl.ResetCameraPreset();
            }
        }

        /// <summary>
        ///     This function gets called when Zoom Tele Control button is pressed.
        /// </summary>
        /// <param name="sender">Who activates this event.</param>
        /// <param name="e">Event's arguments.</param>
        private void OnZoomInPressed(object sender, RoutedEventArgs e)
        {
            // Sends Tele to the camera. In Custom mode it then records the camera's current pan,
            // tilt and zoom, as the zoom out handler does.
            VVM.VVM_VideoMngr.GetInstance().Tele(m_ssgId, m_camId);
            VVM.ZoomSettings settings;
            if (controlRadioButtonCustom.IsChecked.Value)
            {
                settings = m_videoMngr.GetZoomSettings(m_ssgId, m_camId);
                m_customPreset.Pan = m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                m_customPreset.Tilt = m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                m_customPreset.Zoom = settings.CurrentZoom;
                CameraControl.ResetCameraPreset();
            }
        }
        /// <summary>
        ///     This function gets called when zooming has to be stopped.
        /// </summary>
        /// <param name="sender">Who activates this event.</param>
        /// <param name="e">Event's arguments.</param>
        private void OnStopCommand(object sender, RoutedEventArgs e)
        {
            // Sent when the slider reports its zoom stop event, ending zoom movement started by
            // Tele or Wide.
            VVM.VVM_VideoMngr.GetInstance().Stop(m_ssgId, m_camId);
        }

        /// <summary>
        /// This method will get called when a camera position radio button is checked.
        /// </summary>
        private void OnCameraPositionChecked(object sender, EventArgs e)
        {
            // Stays true for Custom and Not specified and becomes false for Preset and Preset
            // Tour. The tabs use it through SetCamSettingsForPresetAndPresetTour to choose which
            // PTZ-related settings to show.
            bool hidePTZControls = true;
            // Checks made before video setup finishes are ignored. Checks made while the saved
            // values load, after setup, do act and may move the camera.
            if (m_isInitialized)
            {
                // The preview is disabled first so that only the Custom branch re-enables it.
                controlGridVideo.IsEnabled = false;
                if (controlRadioButtonPresetTour.IsChecked != null && controlRadioButtonPresetTour.IsChecked.Value)
                {
                    controlButtonSettings.IsEnabled = true;
                    controlComboBoxPresets.IsEnabled = false;
                    hidePTZControls = false;
                    HidePTZControls();
                }
                else if (controlRadioButtonCustom.IsChecked != null && controlRadioButtonCustom.IsChecked.Value)
                {
                    controlGridVideo.IsEnabled = true;
                    controlComboBoxPresets.IsEnabled = false;
                    controlButtonSettings.IsEnabled = false;
                    // Custom starts from wherever the camera points now. GotCameraControl then
                    // shows the slider if a zoom range was found.
                    VVM.ZoomSettings settings = m_videoMngr.GetZoomSettings(m_ssgId, m_camId);
                    m_customPreset.Pan = m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                    m_customPreset.Tilt = m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                    m_customPreset.Zoom = settings.CurrentZoom;
                    GotCameraControl();
                }
                else if (controlRadioButtonPreset.IsChecked != null && controlRadioButtonPreset.IsChecked.Value)
                {
                    controlComboBoxPresets.IsEnabled = true;
                    controlButtonSettings.IsEnabled = false;
                    hidePTZControls = false;
                    HidePTZControls();
                    // Preset sends the selected preset to the camera immediately, so the preview
                    // shows it.
                    SendSelectedPreset();
                }
                else
                {
                    // Not specified leaves the camera where it is and only disables the preset
                    // list and tour button.
                    controlButtonSettings.IsEnabled = false;
                    controlComboBoxPresets.IsEnabled = false;
                    HidePTZControls();
                }
                m_camSettingsTabs.SetCamSettingsForPresetAndPresetTour(hidePTZControls);
            }
        }

        /// <summary>
        /// This method will get called if non numeric value gets inserted in PreEvent/PostEvent text box.
        /// </summary>
        void OnPrePostEventPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that InputValidator judges non-numeric is swallowed before it reaches
            // either event box.
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// This method will get called if backspace,delete or shift + insert is pressed, if invalid data exists 
        /// then it's removed.
        /// </summary>
        void OnPrePostEventPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.NumericKeyDownHandler(sender, e);       
        }

        /// <summary>
        /// This method will get called if non numeric data gets pasted in the Pre Event and Post Event text box.
        /// </summary>
        void OnPrePostEventPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            //Check if the text is valid
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string pastedText = (string)e.DataObject.GetData(DataFormats.UnicodeText);

                // Checks for non numeric values and terminates pasting text in case of invalid text.
                if (!InputValidator.IsNumeric(pastedText))
                {
                    e.CancelCommand();
                }   
            }
        }

        void OnPrePostEventGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox prepostEventTextBox = sender as TextBox;
            if (prepostEventTextBox != null)
            {
                // Selecting everything on focus means the first digit typed replaces the old value
                // rather than being appended, which matters under the two- and three-digit length
                // limits.
                prepostEventTextBox.SelectAll();
            }
        }

        /// <summary>
        /// This method will get called when preset drop down list value is changed.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnPresetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a real selection that differs from m_prevSelIndex is acted on, and only in
            // Preset mode. When the list is cleared (index -1) or rebuilt at the same index,
            // nothing is resent to the camera.
            if (controlComboBoxPresets.Items.Count > 0 && controlComboBoxPresets.SelectedIndex > -1 &&
                controlComboBoxPresets.SelectedIndex != m_prevSelIndex)
            {
                if (controlRadioButtonPreset.IsChecked != null && controlRadioButtonPreset.IsChecked.Value)
                {
                    ComboBoxItem cmbBox = controlComboBoxPresets.SelectedItem as ComboBoxItem;
                    if (cmbBox != null && cmbBox.Tag != null && cmbBox.HasContent)
                    {
                        // Set camera settings
                        if (m_camSettingsMngr.IsEnglishCultureInfo())
                        {
                            // In an English culture the displayed name is sent. Otherwise the
                            // manager's default name for the preset id is sent, using the
                            // SCHEDULE_EVENT mode and an empty id rather than this dialog's mode;
                            // an empty default name sends nothing.
                            CameraSettingsTabs.SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                                "SetPreset", cmbBox.Tag.ToString(), cmbBox.Content.ToString());
                        }
                        else
                        {
                            string presetName = CSM.CSM_CameraSettingsMngr.GetInstance().GetDefaultPresetName(
                                m_presetList, cmbBox.Tag.ToString());
                            if (!string.IsNullOrEmpty(presetName))
                            {
                                CameraSettingsTabs.SetCameraSettingsValue(m_ssgId, m_camId, VCM.VCM_RecordingMode.SCHEDULE_EVENT, string.Empty,
                                    "SetPreset", cmbBox.Tag.ToString(), presetName);
                            }
                        }

                        // Recorded only after a preset was applied, so choosing the same entry
                        // again is ignored.
                        m_prevSelIndex = controlComboBoxPresets.SelectedIndex;
                        m_prevSelValue = controlComboBoxPresets.Text;
                    }
                }
            }
        }

        /// <summary>
        /// This method will get called when a combobox in the dialog or preset tour window is opened.
        /// </summary>
        /// <param name="sender">Control which has invoked this function.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void OnPresetDropDownOpened(object sender, EventArgs e)
        {
            // The list is rebuilt when it opens and again when it closes. Each rebuild restores
            // the remembered selection if the same name still sits at the same index, and
            // otherwise falls back to the first entry.
            m_prevSelIndex = controlComboBoxPresets.SelectedIndex;
            m_prevSelValue = controlComboBoxPresets.Text;
            InitializeCameraPresets();
        }

        /// <summary>
        /// This method will get called when a combobox is closed.
        /// Preset names may get changed when the user opens the combobox.
        /// Therefore, when it gets closed, initialize the list again.
        /// </summary>
        /// <param name="sender">Control which has invoked this function.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void OnPresetDropDownClosed(object sender, EventArgs e)
        {
            m_prevSelIndex = controlComboBoxPresets.SelectedIndex;
            m_prevSelValue = controlComboBoxPresets.Text;

            InitializeCameraPresets();
        }

        /// <summary>
        /// This method will get called when ok button gets clicked.
        /// </summary>
        /// <param name="sender">Control which has invoked this function.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The manager's settings node for this schedule is fetched first. Its inner XML is
            // read as the result only at the end, after the settings calls below.
            XmlNode xmlNode = m_camSettingsMngr.GetCameraSettingsNode(m_ssgId, m_camId, m_recMode, m_recModeId);

            // Manual focus settings - We need to check if manual focus is checked and we need to call 
            // OperationGetCurrentFocusSetting so that focus will be in sync with bar position.
            if (m_camSettingsTabs.IsManualFocusSelected())
            {
                // Polls the camera for its focus value and saves it, blocking this thread for up
                // to about a second.
                SetManualFocusSettings();
            }

            //PreEvent and PostEvent data validation
            bool isPreEventOk = false;

            // A disabled pre-event box passes without checks. An enabled box must parse and be 30
            // or less; for example, "31" typed and confirmed with Enter before the box loses focus
            // fails, and the dialog stays open with nothing saved. The post-event text is not
            // checked here.
            if (controlTextBoxPreEvent.IsEnabled == true)
            {
                int preEventValue;
                if (int.TryParse(controlTextBoxPreEvent.Text, out preEventValue))
                {
                    if (preEventValue <= DefaultPreEventMaximumValue)
                    {
                        isPreEventOk = true;
                    }
                }
             }
            // Pre Event is disabled, so setting flag to true.
            else
            {
                // Disabled prevent event is for plugin cameras only.
                isPreEventOk = true;
            }

            if (isPreEventOk)
            {
                m_preEvent = controlTextBoxPreEvent.Text;
                m_postEvent = controlTextBoxPostEvent.Text;

                // EXPOSURE
                // AE mode - Metering Setting is not applicable and no need to display options by GUI, UnitViewer must send "Not Specified".
                if (m_camSettingsTabs.controlComboBoxExposure.SelectedIndex != -1 &&
                    m_camSettingsTabs.controlComboBoxExposure.SelectedItem.ToString().Equals(Application.Current.FindResource("MsgManual").ToString()))
                {
                    XmlNode meteringModeNode = xmlNode.SelectSingleNode("descendant::MeteringMode");
                    XmlNode recordingNode = m_recordingNode.SelectSingleNode("descendant::MeteringMode");

                    if (recordingNode != null)
                    {
                        meteringModeNode.InnerText = "Not specified";
                        recordingNode.InnerText = "Not specified";
                    }
                }
         
                // Camera Preset tour and custom settings
                if (controlRadioButtonNotSpecified.IsChecked.Value)
                {
                    CameraSettingsTabs.SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                        "SetNotSpecified", "Not specified", string.Empty);
                }
                else if (controlRadioButtonCustom.IsChecked.Value)
                {
                    // Custom saves where the camera points at the moment OK is pressed, not the
                    // last value seen from the slider.
                    VVM.ZoomSettings zoomSettings = m_videoMngr.GetZoomSettings(m_ssgId, m_camId);
                    m_customPreset.Pan = m_videoMngr.GetCurrentPanValue(m_ssgId, m_camId);
                    m_customPreset.Tilt = m_videoMngr.GetCurrentTiltValue(m_ssgId, m_camId);
                    m_customPreset.Zoom = zoomSettings.CurrentZoom;

                    // A full custom preset needs both pan and tilt. For example, a camera with pan
                    // but no tilt saves only its zoom through SetCustomZoom.
                    if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) && m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                    {
                        m_camSettingsMngr.SetCustomPreset(m_ssgId, m_camId, m_recMode, m_recModeId, m_customPreset);
                    }
                    else
                    {
                        m_camSettingsMngr.SetCustomZoom(m_ssgId, m_camId, m_recMode, m_recModeId, m_customPreset.Zoom);
                    }

                    // With digital zoom, the camera's current state is transformed to settings
                    // XML. If that XML contains a Pan element and the current zoom is below the
                    // digital zoom boundary, a warning is shown and the dialog stays open; the
                    // custom setting already written above remains with the manager.
                    if (zoomSettings.DigitalZoom)
                    {
                        string cameraState = m_videoMngr.GetCurrentState(m_ssgId, m_camId);
                        XmlDocument cameraSettings = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId,
                            cameraState);
                        if (cameraSettings != null)
                        {
                            XmlNode pan = cameraSettings.SelectSingleNode("descendant::Pan");
                            if (pan != null && zoomSettings.CurrentZoom < zoomSettings.DigitalZoomBoundary)
                            {
                                string caption = Application.Current.FindResource("MsgProductName").ToString();
                                string cannotUseDigitalZoom = string.Format((string)Application.Current.FindResource("MsgCannotUseDigitalZoom"));
                                MessageBox.Show(cannotUseDigitalZoom, caption, MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                                return;
                            }
                        }
                    }
                }
                else if (controlRadioButtonPreset.IsChecked.Value)
                {
                    // Without a selected item nothing is written. In an English culture the
                    // displayed name is used; otherwise the manager's default name for the id held
                    // in Tag is used.
                    ComboBoxItem cmbBox = controlComboBoxPresets.SelectedItem as ComboBoxItem;
                    string presetName = string.Empty;
                    if (cmbBox != null)
                    {
                        if (m_camSettingsMngr.IsEnglishCultureInfo())
                        {
                            presetName = cmbBox.Content.ToString();
                        }
                        else
                        {
                            presetName = m_camSettingsMngr.GetDefaultPresetName(m_presetList, cmbBox.Tag.ToString());
                        }

                        m_camSettingsMngr.SetPreset(m_ssgId, m_camId, m_recMode, m_recModeId, (string)cmbBox.Tag, presetName);
                    }
                }
                else if (controlRadioButtonPresetTour.IsChecked.Value)
                {
                    // An empty stop list shows an error and keeps the dialog open.
                    if (m_presetTour.Count < 1)
                    {
                        string caption = Application.Current.FindResource("MsgProductName").ToString();
                        string noPresetsAdded = string.Format((string)Application.Current.FindResource("MsgNoPresetsAddedError"));
                        MessageBox.Show(noPresetsAdded, caption, MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        // The language(Eng/Jap) can not be set while voice recording, so need to display preset name in English.
                        XmlDocument camSettingsXmlDoc = m_camSettingsMngr.GetCameraSettingsForInit(m_ssgId, m_camId);
                        XmlNodeList presetlist = null;
                        if (camSettingsXmlDoc != null)
                        {
                            presetlist = camSettingsXmlDoc.SelectNodes("descendant::Preset");
                        }

                        if (presetlist != null && !m_camSettingsMngr.IsEnglishCultureInfo())
                        {
                            for (int index = 0; index < m_presetTour.Count; index++)
                            {
                                string presetName = string.Empty;
                                for (int presetNameIndex = 0; presetNameIndex < presetlist.Count; presetNameIndex++)
                                {
                                    XmlNode presetNode = presetlist[presetNameIndex];
                                    if (presetNode != null)
                                    {
                                        XmlNode presetNameJpnNode = presetNode.SelectSingleNode("descendant::PresetNameJpn");
                                        XmlNode presetNameNode = presetNode.SelectSingleNode("descendant::PresetName");
                                        if (presetNameJpnNode.InnerText.Equals(m_presetTour[index].PresetName) &&
                                            presetNameNode != null && !string.IsNullOrEmpty(presetNameNode.InnerText))
                                        {
                                            m_presetTour[index].PresetName = presetNameNode.InnerText;
                                            break;
                                        }
                                    } // if (presetNode != null)
                                }
                            }
                        }
                        m_camSettingsMngr.SetPresetTour(m_ssgId, m_camId, m_recMode, m_recModeId, m_presetTour, m_presetWithFocus);
                    }
                } // else if (controlRadioButtonPresetTour.IsChecked.Value)    
                // The result is captured only on this completed path. Setting DialogResult on a
                // modal window closes it, so OnClosing still runs afterwards and restores the
                // camera's earlier settings; the choices made here survive only in the saved XML.
                m_camSettingsString = xmlNode.InnerXml;
                this.DialogResult = true;

                this.Close();
            }
        }

        /// <summary>Function to set camera settings related to manual focus</summary>
        /// <remarks>This method is a sleep on main thread, it is better to find alternative solution</remarks>
        public void SetManualFocusSettings()
        {
            // Manual focus settings - We need to check if manual focus is checked and we need to call
            //  OperationGetCurrentFocusSetting so that focus will be in sync with bar position.
            string focusType = string.Empty;
            string manualFocus = string.Empty;

            // Manual focus settings may get changed as the OperationGetCurrentCameraSetting is asynchronous 
            // function, so need to be patient and wait till we receive the event.
            int sleepCount = 100;
            int maxCount = 10;
            int count = 0;
            do
            {
                System.Threading.Thread.Sleep(sleepCount);
                m_camSettingsMngr.GetFocusSetting(ref focusType, ref manualFocus);
                if (!string.IsNullOrEmpty(manualFocus))
                {
                    m_camSettingsMngr.SetManualFocus(m_ssgId, m_camId, m_recMode, m_recModeId, manualFocus);
                }

                count = count + 1;
                if (count == maxCount)
                {
                    break;
                }
            } while (string.Compare(focusType, "Manual") != 0);
        }

        public void Dispose()
        {
            //Destroy video window
            m_vw.Dispose();
            m_vw = null;

            //Remove call back
            m_videoMngr.RemoveStatusCallback(m_ssgId, m_camId, m_cameraCallback);
            m_cameraCallback.OnStatusCallback = null;
            m_cameraCallback.Dispose();
            m_cameraCallback = null;
        }

        private void OnVideoMouseWheelScroll(object sender, MouseWheelEventArgs e)
        {
            // The mouse wheel zooms only while the slider is visible, which means Custom mode on a
            // camera with a zoom range. Marking the event handled keeps it from bubbling further.
            if (controlZoomSlider001.Visibility == Visibility.Visible)
            {
                controlZoomSlider001.OnMouseWheel(controlZoomSlider001, e);
                controlZoomSlider001.SliderControl.Value = ViewerUIUtilities.AdjustZoomLevel(controlZoomSlider001.SliderControl, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets called when camera states gets changed.
        /// </summary>
        /// <param name="data">Status information</param>
        private void OnStatus(VVM.StatusData data)
        {
            // There are three kinds of status. A camera state of CONTROL, with permission,
            // requests control; the grant itself arrives later as a CAM_CONTROL report. Any other
            // camera state counts as losing control.
            if (data.Type == VVM.StatusType.CAM_STATE)
            {
                // Check if video connection established; if so, take control
                if (data.State == VVM.State.CONTROL)
                {
                    if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control))
                    {
                        m_videoMngr.GetCameraControl25(m_ssgId, m_camId);
                    }
                } // if () CONTROL command
                else
                {
                    // Lost camera control
                    LostCameraControl();
                }
            }
            else if (data.Type == VVM.StatusType.CAM_CONTROL)
            {
                // Each control entry is handled in order. A grant loads the saved angle once,
                // sends it and the tab values once, then shows the controls. A denial or failure
                // disables them.
                for (int i = 0; i < data.Extra.Count; i++)
                {
                    VVM.ExtraInfo ei = data.Extra[i];
                    if (ei.Type == VVM.ExtraInfoType.CAM_CONTROL)
                    {
                        if (ei.State)
                        {
                            // Guarded by m_isPresetLoaded and m_updateForCamControl, so repeated
                            // grants do not reload the saved angle or resend it over the user's
                            // edits.
                            if (!m_isPresetLoaded)
                            {
                                LoadSelectedCameraAngle();
                            }

                            if (!m_updateForCamControl)
                            {
                                SendSelectedCameraAngle();
                                //Sending values for DayNight Mode and Autogain
                                m_camSettingsTabs.UpdateUIFromAdvRecording(m_ssgId, m_camId, true);
                                m_updateForCamControl = true;
                            }
                            GotCameraControl();
                        }
                        else
                        {
                            // Lost camera control
                            LostCameraControl();
                        }
                    }
                    else if (ei.Type == VVM.ExtraInfoType.CAM_CONTROL_FAILED)
                    {
                        LostCameraControl();
                        // Lost camera control
                    }
                } // for

                // Update Zoom slider
                foreach (VVM.Path path in data.pathList)
                {
                    // Any zoom-related path refreshes the slider. The comparison is
                    // case-sensitive, with ZoomMin and ZoomMax matched against their lower-case
                    // forms and the other two against the exact text.
                    if (string.Compare(path.Name, "/CCM/CamInfo/ZoomTele") == 0 ||
                        string.Compare(path.Name, "/CCM/CamInfo/ZoomMin".ToLower()) == 0 ||
                        string.Compare(path.Name, "/CCM/CamInfo/ZoomMax".ToLower()) == 0 ||
                        string.Compare(path.Name, "/CCM/Control/Zoom") == 0)
                    {
                        UpdateZoomSlider();
                    }
                }
            } // else if (data.Type == VVM.StatusType.CAM_CONTROL)
            else if (data.Type == VVM.StatusType.CAM_CONTROL_AUTHORITY)
            {
                // Lost Camera Control;
                LostCameraControl();
            }
        }

        private void HidePTZControls()
        {
            // Only the zoom slider is hidden; the preview grid's enabled state is set by the
            // callers.
            controlZoomSlider001.Visibility = Visibility.Collapsed;
        }

        private void GotCameraControl()
        {
            // The slider is shown up front only if the last UpdateZoomSlider found a zoom range.
            // UpdateZoomSlider then reloads the range and may show or hide it again.
            if (controlRadioButtonCustom.IsChecked.Value && m_isZoomSliderDisplayable)
            {
                controlZoomSlider001.Visibility = Visibility.Visible;
            }

            UpdateZoomSlider();
        }

        private void UpdateZoomSlider()
        {
            VVM.ZoomSettings settings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);

            controlZoomSlider001.SetZoomSliderProperties(settings.ZoomRestMin, settings.ZoomRestMax, settings.ZoomLimitMin,
                settings.ZoomLimitMax, settings.CurrentZoom, settings.DigitalZoomBoundary, settings.DigitalZoom, settings.SmartDigitalZoomBoundary, settings.SmartDigitalZoom);

            // Equal rest minimum and maximum mean the camera has no zoom range. The slider is then
            // Hidden, keeping its layout space unlike the Collapsed state used elsewhere, and the
            // flag is cleared. Otherwise the slider is shown, and the flag set, only in Custom
            // mode; in other modes both are left unchanged.
            if (settings.ZoomRestMin == settings.ZoomRestMax)
            {
                controlZoomSlider001.Visibility = Visibility.Hidden;
                m_isZoomSliderDisplayable = false;
            }
            else
            {
                if (controlRadioButtonCustom.IsChecked != null && controlRadioButtonCustom.IsChecked.Value)
                {
                    controlZoomSlider001.Visibility = Visibility.Visible;
                    m_isZoomSliderDisplayable = true;
                }
            }
        }

        private void LostCameraControl()
        {
            // Disables every position choice and the tabs' controls, and stops any tour test
            // running in an open tour dialog.
            controlZoomSlider001.Visibility = Visibility.Collapsed;
            controlRadioButtonPreset.IsEnabled = false;
            controlComboBoxPresets.IsEnabled = false;

            if (m_camSettingsTabs != null)
            {
                m_camSettingsTabs.SetStateOfControls(m_camId, false);
            }
            controlRadioButtonNotSpecified.IsEnabled = false;
            controlRadioButtonCustom.IsEnabled = false;
            controlRadioButtonPresetTour.IsEnabled = false;
            controlButtonSettings.IsEnabled = false;

            if (null != m_presetTourDlg)
            {
                m_presetTourDlg.StopPresetTourTest(m_ssgId, m_camId);
            }
        }

        public static AdvancedRecordingSettings GetInstance()
        {
            // Returns the open dialog, or null before the first construction and after OnClosing.
            return m_self;
        }

        /// <summary>
        /// Function to handle window closing even. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Need to check if OnOkClick is called before calling OnClosing</remarks>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Check if Camera Operation Take control is set

            if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
            {
                // Revert Camera Settings back to original and release camera control
                m_camSettingsMngr.RestorePreviousCameraSettingsAdvanced(m_recMode, m_recModeId, m_ssgId, m_camId);
                m_videoMngr.ReleaseCameraControl(m_ssgId, m_camId);
            }

            m_self = null;

            // Status reports are detached before the video stops, so OnStatus no longer touches a
            // closing window.
            m_cameraCallback.OnStatusCallback = null;

            m_vw.StopLiveVideo();
            m_vw.UnregisterCallbacks();

            m_camSettingsTabs.UnregisterCamSettingsTabsTimerCallback();

            // Each unregistration builds a new delegate from the same method and instance used in
            // the constructor.
            m_videoMngr.UnRegisterForCameraOperatedByAnotherClient(new VVM.OnCameraOperatedByAnotherClientCallback(this.OnCameraSettingsUpdate));
            VCM.VCM_ConfigMngr cfgMngr = VCM.VCM_ConfigMngr.GetInstance();
            cfgMngr.UnregisterForPermissions(new VCM.PermissionUpdateCallback(OnPermissionsChanged));
            cfgMngr.UnregisterClient(new VCM.ConfigUpdateCallback(OnConfigUpdateCb));

            // Only an AddScheduleItem owner was registered in the constructor, so only such an
            // owner is unregistered here.
            AddScheduleItem item = Owner as AddScheduleItem;
            if (null != item)
            {
                item.UnregisterForDisableControlsOnNotConnected(new AddScheduleItem.DisableControlsOnNotConnectedCallback(DisableControlSettings));
            }
        }

        /// <summary>
        /// Function to handle initialization of controls.
        /// </summary>
        private void InitializeControls()
        {
            // Fills the preset combo, then disables the tour controls for excluded camera models.
            InitializeCameraPresets();
            InitializePresetTourControls();

        }

        /// <summary>
        /// To initialize camera presets comboBox control.
        /// </summary>
        private void InitializeCameraPresets()
        {
            // Rebuilds the combo from the camera's current preset list on every call. Each item's
            // Tag holds the preset id and its Content holds the name for the current culture: the
            // Japanese name when the culture is not English and that name is non-empty, otherwise
            // the English one. Clearing the items fires SelectionChanged with index -1, which
            // OnPresetSelectionChanged ignores.
            m_presetList = VVM.VVM_VideoMngr.GetInstance().GetPresetInfo(m_ssgId, m_camId);
            bool isEnglishCultureInfo = CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo();
            ComboBoxItem cmbBox;
            string presetName;
            bool prevSelMatch = false;

            controlComboBoxPresets.Items.Clear();
            if (m_presetList != null && m_presetList.Count > 0)
            {
                foreach (VVM.PresetInfo presetInfo in m_presetList)
                {
                    cmbBox = new ComboBoxItem();
                    presetName = string.Empty;
                    if (isEnglishCultureInfo)
                    {
                        presetName = presetInfo.EngName;
                    }
                    else
                    {
                        if (string.Compare(presetInfo.JapName, string.Empty) == default(int))
                        {
                            presetName = presetInfo.EngName;
                        }
                        else
                        {
                            presetName = presetInfo.JapName;
                        }
                    }
                    cmbBox.Content = presetName;
                    cmbBox.Tag = presetInfo.PresetID;
                    controlComboBoxPresets.Items.Add(cmbBox);
                }

                // The remembered index is used only while it is within the new list; -1 is turned
                // into 0, and the field keeps that change. For example, if index 2 previously
                // showed "Gate" and the new list still has "Gate" at index 2, index 2 is
                // reselected. If the name changed, index 0 is selected, which resends a preset
                // when Preset mode is active.
                if (!(controlComboBoxPresets.Items.Count - 1 < m_prevSelIndex))
                {
                    if (object.Equals(m_prevSelIndex, -1))
                    {
                        m_prevSelIndex = 0;
                    }

                    if (controlComboBoxPresets.Items.GetItemAt(m_prevSelIndex) != null)
                    {
                        cmbBox = controlComboBoxPresets.Items.GetItemAt(m_prevSelIndex) as ComboBoxItem;
                        if (Equals(cmbBox.Content, m_prevSelValue))
                        {
                            prevSelMatch = true;
                        } 
                    }
                }

                // With no remembered text, for instance before any selection, nothing is selected.
                if (!string.IsNullOrEmpty(m_prevSelValue))
                {
                    if (!prevSelMatch)
                    {
                        controlComboBoxPresets.SelectedIndex = 0;
                    }
                    else
                    {
                        controlComboBoxPresets.SelectedIndex = m_prevSelIndex;
                    }
                }
            }
            else
            {
                // With no presets the dialog falls back to Not specified and both preset-based
                // choices are disabled.
                controlRadioButtonNotSpecified.IsChecked = true;
                controlRadioButtonPreset.IsEnabled = false;
                controlRadioButtonPresetTour.IsEnabled = false;
            }
        }

        /// <summary>
        /// To initialize the Preset tour controls
        /// </summary>
        private void InitializePresetTourControls()
        {
            // Excluded camera models never get the tour radio button or its Settings button.
            if (m_unusablePresetTourCamModel.Contains(m_videoMngr.GetCamModel(m_ssgId, m_camId)))
            {
                controlRadioButtonPresetTour.IsEnabled = false;
                controlButtonSettings.IsEnabled = false;
            }
        }

        private void OnPermissionsChanged(string ssgId, string groupId, Collection<string> keywords,
            string permissionType, VCM.VCM_UpdateType updateType)
        {
            // Reacts only to changes for this server site group and for the group this client is
            // connected to. Only the ViewLiveVideo and ControlCameras permissions are forwarded to
            // the preview window; other types are ignored.
            string groupid = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(m_ssgId);

            if (!string.IsNullOrEmpty(ssgId) && string.Equals(ssgId, m_ssgId) && !string.IsNullOrEmpty(groupId) &&
                string.Equals(groupId, groupid))
            {
                switch (permissionType)
                {
                    case "ViewLiveVideo":
                    case "ControlCameras":
                        m_vw.UpdateVideoWindowForPermissionChange(ssgId, permissionType, updateType);
                        break;
                }
            }
        }

        private void OnConfigUpdateCb(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            // Every configuration update is forwarded to the preview window unfiltered.
            m_vw.VWConfigUpdate(ssgId, id, type);
        }

        /// <summary>
        /// This method is called when camera setting is loaded from xml obtained from
        /// in camera operation mode ie. m_camSettForLoad
        /// </summary>
        private void LoadValuesInControls()
        {
            // The saved angle is applied once. If control is already held, the angle and the tab
            // values are sent now; otherwise OnStatus sends them when control is granted.
            // m_updateForCamControl keeps the two paths from sending twice. The event values are
            // always loaded.
            if (!m_isPresetLoaded)
            {
                LoadSelectedCameraAngle();

                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                {
                    if (!m_updateForCamControl)
                    {
                        SendSelectedCameraAngle();
                        //Sending values for DayNight Mode and Autogain
                        m_camSettingsTabs.UpdateUIFromAdvRecording(m_ssgId, m_camId, true);
                        m_updateForCamControl = true;
                    }
                }
            }

            LoadPrePostEventValue();
            
        }

        /// <summary>
        /// This function loads preeventvalue and posteventvalue
        /// </summary>
        private void LoadPrePostEventValue()
        {
            // Gated on the saved settings document, although both values come from the recording
            // node. Any exception is swallowed and leaves the box defaults of "0" and "1".
            if (m_camSettForLoad != null)
            {
                try
                {
                    XmlNode preEventValue = m_recordingNode.SelectSingleNode("descendant::PreRecord");

                    if (preEventValue != null)
                    {
                        if (!string.IsNullOrEmpty(preEventValue.InnerText))
                        {
                            controlTextBoxPreEvent.Text = preEventValue.InnerText;
                        }
                    }

                    XmlNode postEventValue = m_recordingNode.SelectSingleNode("descendant::PostRecord");

                    if (postEventValue != null)
                    {
                        if (!string.IsNullOrEmpty(postEventValue.InnerText))
                        {
                            // postevent Value should always be greater than 0
                            if (postEventValue.InnerText.Equals("0"))
                            {
                                controlTextBoxPostEvent.Text = "1";
                            }
                            else
                            {
                                controlTextBoxPostEvent.Text = postEventValue.InnerText;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// This method is called when camera setting is loaded from xml obtained from
        /// in camera operation mode ie. m_camSettForLoad
        /// </summary>
        private void LoadSelectedCameraAngle()
        {
            // Checking a radio button here fires OnCameraPositionChecked, which can already move
            // the camera. For example, a saved value of "Preset" sends whichever preset is
            // selected at that moment, before the saved preset is matched below.
            if (m_camSettForLoad != null)
            {
                try
                {
                    XmlNode camPosition = m_camSettForLoad.SelectSingleNode("descendant::CameraPosition");

                    if (camPosition != null)
                    {
                        XmlNode value = camPosition.SelectSingleNode("descendant::Value");
                        if (value != null && !string.IsNullOrEmpty(value.InnerText))
                        {
                            LoadCameraPositionValue(value.InnerText);
                        }

                        // Preset and PresetName are read as direct children of CameraPosition.
                        // When a name is present, the id is replaced, inside m_camSettForLoad,
                        // with the id of the preset whose English name matches, or with an empty
                        // string if none does.
                        XmlNode preset = camPosition.SelectSingleNode("Preset");
                        XmlNode presetName = camPosition.SelectSingleNode("PresetName");
                        bool presetMatch = false;
                        // Matching runs only when the combo was enabled, as
                        // LoadCameraPositionValue does for Preset and Preset Tour. For example, a
                        // Preset id of "3" selects the item tagged "3" and records its index and
                        // text; with no match the first item is chosen.
                        if (preset != null && controlComboBoxPresets.IsEnabled && controlComboBoxPresets.Items.Count > 0)
                        {
                            if (presetName != null)
                            {
                                preset.InnerText = GetPresetId(presetName.InnerText);
                            }
                            foreach (ComboBoxItem comboBoxItem in controlComboBoxPresets.Items)
                            {
                                if (comboBoxItem != null)
                                {
                                    if (string.Equals(preset.InnerText, comboBoxItem.Tag.ToString()))
                                    {
                                        m_prevSelIndex = controlComboBoxPresets.Items.IndexOf(comboBoxItem);
                                        controlComboBoxPresets.SelectedItem = comboBoxItem;
                                        m_prevSelValue = controlComboBoxPresets.Text;
                                        presetMatch = true;
                                        break;
                                    }
                                }
                            }
                            if (!presetMatch)
                            {
                                m_prevSelIndex = 0;
                                controlComboBoxPresets.SelectedIndex = 0;
                                m_prevSelValue = controlComboBoxPresets.Text;
                            }
                        }
                        else
                        {
                            // For any other position the combo is disabled, and a Preset or Preset
                            // Tour choice that cannot be honoured falls back to Not specified.
                            controlComboBoxPresets.IsEnabled = false;

                            // In case when custom is selected controlComboBoxPreset does not get enable so, 
                            // to handle this case & to prevent usercontrols from getting disable if,
                            // plannedrecording data is edited twice.
                            if (controlRadioButtonPreset.IsChecked == true || controlRadioButtonPresetTour.IsChecked == true)
                            {
                                controlRadioButtonNotSpecified.IsChecked = true;
                            }
                        }

                        // Tour stops are read from PresetTour on pan or tilt cameras and from
                        // FixedModelPresetTour otherwise, except on excluded models.
                        if (!m_unusablePresetTourCamModel.Contains(m_videoMngr.GetCamModel(m_ssgId, m_camId)))
                        {
                            XmlNode presetTourNode;
                            // Horizontal vertical camera is default
                            if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) ||
                                    m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                            {
                                presetTourNode = m_camSettForLoad.SelectSingleNode("descendant::PresetTour");
                            }
                            else
                            {
                                presetTourNode = m_camSettForLoad.SelectSingleNode("descendant::FixedModelPresetTour");
                            }

                            if (presetTourNode != null)
                            {
                                LoadTourSchedules(presetTourNode);
                            }
                        }
                    }
                    // Also set when there is no CameraPosition element. It is not set if an
                    // exception occurred or no saved document exists, so a later grant of control
                    // tries again.
                    m_isPresetLoaded = true;
                }
                catch
                {
                    //nothing to do here and to enter into catch also UnitViewer does not have an logger    
                }
            }
        }

        /// <summary>
        /// This function transfers the selected camera angle to the camera if the camera operation take is 
        /// enabled.
        /// </summary>
        private void SendSelectedCameraAngle()
        {
            // Only Custom and Preset move the camera. Preset Tour and Not specified send nothing
            // here.
            if (controlRadioButtonCustom.IsChecked.GetValueOrDefault())
            {
                LoadCustomPreset();
            }
            else if (controlRadioButtonPreset.IsChecked.GetValueOrDefault())
            {
                SendSelectedPreset();
            }
        }

        /// <summary>
        /// To load custom preset angle from the camera settings document.
        /// It initializes the values in the custom preset. This function only
        /// updates the camera angle if the camera operation take is 
        /// enabled.
        /// </summary>
        private void LoadCustomPreset()
        {
            // Pan or tilt cameras read a CustomPreset element; zoom-only cameras read a MoveZoom
            // element. Each number is parsed in the current culture, and text that does not parse
            // leaves the earlier value, which may be NaN.
            if (m_camSettForLoad != null)
            {
                try
                {
                    XmlNode camPosition = m_camSettForLoad.SelectSingleNode("descendant::CameraPosition");

                    if (camPosition != null)
                    {
                        XmlNode camCustomPreset = null;

                        // Check whether pan and tilt supported or not
                        if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) || m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                        {
                            camCustomPreset = camPosition.SelectSingleNode("descendant::CustomPreset");
                        }
                        else
                        {
                            camCustomPreset = camPosition.SelectSingleNode("descendant::MoveZoom");
                        }

                        if (camCustomPreset != null)
                        {
                            XmlNode pan = camCustomPreset.SelectSingleNode("descendant::Pan");
                            if (pan != null && !string.IsNullOrEmpty(pan.InnerText))
                            {
                                //Extract pan value
                                double panValue;
                                if (double.TryParse(pan.InnerText, out panValue))
                                {
                                    m_customPreset.Pan = panValue;
                                }
                            }

                            XmlNode tilt = camCustomPreset.SelectSingleNode("descendant::Tilt");
                            if (tilt != null && !string.IsNullOrEmpty(tilt.InnerText))
                            {
                                //Extract tilt value
                                double tiltValue;
                                if (double.TryParse(tilt.InnerText, out tiltValue))
                                {
                                    m_customPreset.Tilt = tiltValue;
                                }
                            }

                            XmlNode zoom = camCustomPreset.SelectSingleNode("descendant::Zoom");
                            if (zoom != null && !string.IsNullOrEmpty(zoom.InnerText))
                            {
                                //Extract zoom value
                                double zoomValue;
                                if (double.TryParse(zoom.InnerText, out zoomValue))
                                {
                                    m_customPreset.Zoom = zoomValue;
                                }
                            }

                            // Set camera 
                            if (!double.IsNaN(m_customPreset.Pan) && !double.IsNaN(m_customPreset.Tilt) &&
                                 !double.IsNaN(m_customPreset.Zoom) && null != pan && null != tilt)
                            {
                                m_camSettingsMngr.SetPanTiltZoom(m_ssgId, m_camId, m_customPreset.Pan, m_customPreset.Tilt,
                                    m_customPreset.Zoom);
                            }
                            else if (!double.IsNaN(m_customPreset.Zoom))
                            {
                                m_camSettingsMngr.SetZoom(m_ssgId, m_camId, m_customPreset.Zoom);
                            }
                        }
                    }
                }
                catch
                {
                    //nothing to do here and to enter into catch also UnitViewer does not have an logger    
                }
            }
        }

        /// <summary>
        /// Loads tour schedules.
        /// </summary>
        /// <param name="presetTourNode">presettour node</param>
        private void LoadTourSchedules(XmlNode presetTourNode)
        {
            if (presetTourNode != null)
            {
                // Builds one tour stop for each TourSchedule element, in document order, and
                // appends it to m_presetTour.
                XmlNodeList presetTourList = presetTourNode.SelectNodes("descendant::TourSchedule");
                if (presetTourList.Count > 0)
                {
                    XmlNode presetTour = null;
                    XmlNode preset = null;
                    XmlNode presetName = null;
                    XmlNode panTiltSpeed = null;
                    XmlNode zoomSpeed = null;
                    XmlNode duration = null;
                    string presetId = string.Empty;

                    for (int index = 0; index < presetTourList.Count; index++)
                    {
                        presetTour = presetTourList[index];
                        if (presetTour != null)
                        {
                            VVM.PresetData presetData = new VVM.PresetData();
                            if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) || m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                            {
                                preset = presetTour.SelectSingleNode("descendant::Preset");
                            }
                            else
                            {
                                preset = presetTour.SelectSingleNode("descendant::FixedModelPreset");
                            }

                            // The name comes from PresetName: as stored in an English culture,
                            // otherwise through GetPresetName, which returns empty text if the
                            // English name is not in the camera's list. Without a name, it is
                            // looked up by the preset id.
                            presetName = presetTour.SelectSingleNode("descendant::PresetName");
                            if (presetName != null && !string.IsNullOrEmpty(presetName.InnerText))
                            {
                                if (CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo())
                                {
                                    presetData.PresetName = presetName.InnerText;
                                }
                                else
                                {
                                    // If culture is japanese then get Japanese name from available preset list
                                    presetData.PresetName = GetPresetName(presetName.InnerText);
                                }
                            }
                            else if (preset != null) // When preset name is not available
                            {
                                presetData.PresetName = GetPresetNameById(preset.InnerText);
                            }

                            // Check for Preset Id
                            if (preset != null && !string.IsNullOrEmpty(preset.InnerText))
                            {
                                presetId = preset.InnerText;
                            }
                            else if (presetName != null)
                            {
                                presetId = GetPresetId(presetName.InnerText);
                            }

                            if (!string.IsNullOrEmpty(presetId))
                            {
                                presetData.PresetId = presetId;
                            }

                            string camModel = VVM.VVM_VideoMngr.GetInstance().GetCamModel(m_ssgId, m_camId);
                            panTiltSpeed = presetTour.SelectSingleNode("descendant::PTSpeed");
                            // Speeds and pause duration are parsed as integers, and text that does
                            // not parse leaves the stop's value as it was. A missing pan/tilt
                            // speed is set to 0 for the two models named in the check.
                            if (panTiltSpeed != null && !string.IsNullOrEmpty(panTiltSpeed.InnerText))
                            {
                                int panTiltSpeedvalue;
                                //Extract panTiltSpeedvalue value
                                if (Int32.TryParse(panTiltSpeed.InnerText, out panTiltSpeedvalue))
                                {
                                    presetData.PanTiltSpeed = panTiltSpeedvalue;
                                }
                            }
                            else if (string.Compare(camModel, "Selnevel VB-C50Fi") == 0 || string.Compare(camModel, "Selnevel VB-C50FSi") == 0)
                            {
                                presetData.PanTiltSpeed = 0;
                            }

                            zoomSpeed = presetTour.SelectSingleNode("descendant::ZoomSpeed");
                            if (zoomSpeed != null && !string.IsNullOrEmpty(zoomSpeed.InnerText))
                            {
                                int zoomSpeedValue;
                                //Extract zoomSpeedValue
                                if (Int32.TryParse(zoomSpeed.InnerText, out zoomSpeedValue))
                                {
                                    presetData.ZoomSpeed = zoomSpeedValue;
                                }
                            }


                            duration = presetTour.SelectSingleNode("descendant::PauseDuration");
                            if (duration != null && !string.IsNullOrEmpty(duration.InnerText))
                            {

                                int durationValue;
                                if (Int32.TryParse(duration.InnerText, out durationValue))
                                {
                                    presetData.PauseDuration = durationValue;
                                }
                            }

                            // No need to check pantiltspeed, zoomspeed as they are not there in all camera models
                            if (!string.IsNullOrEmpty(presetData.PresetId) && !string.IsNullOrEmpty(presetData.PresetName) &&
                                presetData.PanTiltSpeed != -1 && presetData.ZoomSpeed != -1 && presetData.PauseDuration != -1)
                            {
                                m_presetTour.Add(presetData);
                            }
                        }
                    }
                }
            }
        }

        private void LoadCameraPositionValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Maps the saved position value to a radio button, which fires
                // OnCameraPositionChecked. Any unknown value leaves the radio buttons unchanged.
                // The Preset case keeps the current combo selection so LoadSelectedCameraAngle can
                // match the saved id against it.
                switch (value)
                {
                    // In case of privacy and Home positions.
                    case "CustomPreset":
                    case "MoveZoom":
                        controlRadioButtonCustom.IsChecked = true;
                        // In case when preset id is not available it may happen that null is shown in combo box
                        // So setting the combo box's selected index to default
                        controlComboBoxPresets.SelectedIndex = 0;
                        break;
                    case "Preset":
                        controlRadioButtonPreset.IsChecked = true;
                        controlComboBoxPresets.IsEnabled = true;
                        break;
                    case "PresetTour":
                        controlRadioButtonPresetTour.IsChecked = true;
                        controlComboBoxPresets.IsEnabled = true;
                        // In case when preset id is not available it may happen that null is shown in combo box
                        // So setting the combo box's selected index to default
                        controlComboBoxPresets.SelectedIndex = 0;
                        controlButtonSettings.IsEnabled = true;
                        break;
                    default:
                        if (string.Compare(value, "Not specified") == 0)
                        {
                            controlRadioButtonNotSpecified.IsChecked = true;
                            controlComboBoxPresets.SelectedIndex = 0;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// To get the localized preset name from the English preset name.
        /// </summary>
        /// <param name="presetName">English preset name</param>
        /// <returns>Preset name</returns>
        private string GetPresetName(string presetName)
        {
            // Looks up the English name in the camera's list and returns the Japanese name if
            // non-empty, otherwise the English one. With no match it returns an empty string.
            string presetNameValue = string.Empty;

            if (!string.IsNullOrEmpty(presetName) && m_presetList != null)
            {
                foreach (VVM.PresetInfo presetInfo in m_presetList)
                {
                    if (string.Equals(presetName, presetInfo.EngName))
                    {
                        if (!string.IsNullOrEmpty(presetInfo.JapName))
                        {
                            presetNameValue = presetInfo.JapName;
                            break;
                        }

                        presetNameValue = presetInfo.EngName;
                        break;
                    }
                }
            }
            return presetNameValue;
        }
        /// <summary>
        /// To get the preset name from preset id.
        /// </summary>
        /// <param name="presetId">preset id</param>
        /// <returns>Preset name</returns>
        private string GetPresetNameById(string presetId)
        {
            // Returns the name for the first preset with this id, choosing the Japanese name
            // outside an English culture when one exists. It returns empty text for an unknown id;
            // m_presetList must already be filled.
            if (!string.IsNullOrEmpty(presetId))
            {
                foreach (VVM.PresetInfo presetInfo in m_presetList)
                {
                    if (string.Equals(presetId, presetInfo.PresetID))
                    {
                        if (!CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo())
                        {
                            if (!string.IsNullOrEmpty(presetInfo.JapName))
                            {
                                return presetInfo.JapName;
                            }
                            return presetInfo.EngName;
                        }
                        else
                        {
                            return presetInfo.EngName;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// To get the preset id from preset name.
        /// </summary>
        /// <param name="presetName">preset name</param>
        /// <returns>Preset id</returns>
        private string GetPresetId(string presetName)
        {
            // Returns the id of the first preset whose English name matches exactly, or empty
            // text. m_presetList must already be filled by InitializeCameraPresets.
            if (!string.IsNullOrEmpty(presetName))
            {
                foreach (VVM.PresetInfo presetInfo in m_presetList)
                {
                    if (string.Equals(presetName, presetInfo.EngName))
                    {
                        return presetInfo.PresetID;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends selected camera preset value.
        /// </summary>
        private void SendSelectedPreset()
        {
            // Unlike OnPresetSelectionChanged, this always sends the manager's default name with
            // this dialog's own mode and id. It does nothing before initialization or without a
            // selection.
            if (controlComboBoxPresets.Items.Count > 0 && controlComboBoxPresets.SelectedIndex != -1 && m_isInitialized)
            {
                ComboBoxItem cmbBox = controlComboBoxPresets.SelectedItem as ComboBoxItem;
                if (cmbBox != null && cmbBox.Tag != null && cmbBox.HasContent)
                {
                    string presetName = CSM.CSM_CameraSettingsMngr.GetInstance().GetDefaultPresetName(m_presetList,
                        cmbBox.Tag.ToString());
                    
                    // Set camera settings
                    CameraSettingsTabs.SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                        "SetPreset", cmbBox.Tag.ToString(), presetName);
                }
            }
        }

        private void OnCameraSettingsUpdate(bool isNightMode)
        {
            // Called when the camera is operated by another client. The tabs refresh from the
            // camera, and the R and B gains are reloaded when their controls are not enabled or
            // one-shot was clicked.
            m_camSettingsTabs.UpdateCameraSettings(m_ssgId, m_camId);

            if (!m_camSettingsTabs.GetRGainBGainEnabledStatus() || m_camSettingsTabs.IsOneShotClicked)
            {
                m_camSettingsTabs.LoadRGainBGain();
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Camera settings node
        /// </summary>
        public System.Xml.XmlNode CamSettingsNode
        {
            get
            {
                return m_camSettingsNode;
            }
            set
            {
                m_camSettingsNode = value;
            }
        }

        /// <summary>Returns the camera settings tabs control</summary>
        public CameraSettingsTabs CamSettingsTabs
        {
            get
            {
                return m_camSettingsTabs;
            }
        }

        /// <summary>
        /// Returns the camera settings string
        /// </summary>
        public string CamSettingsString
        {
            // Null until OK completes; afterwards it holds the inner XML of the manager's settings
            // node.
            get
            {
                return m_camSettingsString;
            }
        }

        /// <summary>
        /// Returns pre-event value
        /// </summary>
        public string PreEvent
        {
            // The pre-event box text as it was at the moment OK completed.
            get
            {
                return m_preEvent;
            }
        }

        /// <summary>
        /// Returns post-event value
        /// </summary>
        public string PostEvent
        {
            // The post-event box text as it was at the moment OK completed.
            get
            {
                return m_postEvent;
            }
        }

        /// <summary>
        /// Reads or Sets schedule duration value.
        /// </summary>
        public int SchedDuration
        {
            get
            {
                return m_schedDuration;
            }
            // Passed to the tour dialog each time Settings is clicked, so a new value takes effect
            // from the next opening.
            set
            {
                m_schedDuration = value;
            }
        }
        #endregion
    }//End of class
}
