using System;

using System.Xml;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Viewer
{
    public sealed partial class CameraSettingsTabs : TabControl
    {
        //Constants
        private const string SINGLE_PLUGIN_SETTING = @"<Setting selected=""true"">{0}</Setting>";
        private const string MULTIPLE_PLUGIN_SETTING = @"<GroupSetting name=""{0}""><Setting selected=""true"">{1}</Setting></GroupSetting>";

        private const string GroupSetting = "GroupSetting";
        private const string Setting = "Setting";
        private const int m_CamSettingsTabsTimerInterval = 2; // in seconds
        // xml document to be used for camera settings initialization. 
        private XmlDocument m_initDoc;
        // xml document to be used for loading camera settings.
        private XmlDocument m_loadDoc;

        // ssg id and camera id for which this camera settings being created and used. 
        private string m_ssgId;
        private string m_camId;

        private bool m_oneShotClicked;

        // recording mode (single or motion) and recording mode id (single "1",continuous "3",
        // prealarm "16", etc)
        private VCM.VCM_RecordingMode m_recMode;
        private string m_recModeId;

        private bool m_isEnabled;
        private bool m_isPresetOrPresetTourSelected;
        private bool m_isDigitalPTZ;
        private bool m_isAdvRecordSettings;
        // camera settings manager 
        private static CSM.CSM_CameraSettingsMngr m_camSettingsMngr;

        //Config manager
        private VCM.VCM_ConfigMngr m_configMgr;

        // check if camera settings tabs are initialized
        private bool m_isInitialized;

        // For checking whether drag is started in manual exposure controls
        private bool m_isDragStarted;
        private bool m_isKeyRelease;

        // check if camera settings tabs are loaded
        private bool m_isLoaded;

        // IsCamShadeCtrlSet is set true when initializing and loading camera shade ctrl  setting. If camera shade ctrl selected in combo box is the same as current value,
        // CamShadeCtrlComboBoxSelChanged event is not triggered, so the original value is not sent to controller. 
        // IsCamShadeCtrlSet is set to false after trigger so that CamShadeCtrlComboBoxSelChanged event is triggered
        // when the value is updated.
        private bool m_isCamShadeCtrlSet;

        // IsCamInfraredCtrlSet & IsCamDefogCtrlSet is set true when initializing and loading camera infrared control setting.If camera infrared control selected in combo box is the same as current value,
        // CamInfraredCtrlComboBoxSelChanged event is not triggered, so the original value is not sent to controller. 
        // IsCamInfraredCtrlSet & IsCamDefogCtrlSet is set to false after trigger so that CamInfraredCtrlComboBoxSelChanged event is triggered
        // when the value is updated.
        private bool m_isCamInfraredCtrlSet = false;
        private bool m_isCamDefogCtrlSet = false;

        // IsUpdatingExposure is set true when current or limit setting in individual exposure controls is updated.
        // It is used to check whether exposure setting is selected or changed. When Auto Continuous is not
        // selected, the selection changes the mode to manual and increases shutter speed to 1, causing previous limit
        // parameter of zero setting to change.
        private bool m_isUpdatingExposure;

        private bool m_isCamShadeAutoSupported;
        private bool m_isCamInfraredSupported;

        private VVM.VVM_VideoMngr m_videoMngr;
        private bool m_isCSMotionDetectVidAnal;

        // for white balance current index
        private int m_whiteBalanceCurrentIndex;

        // for compensation current index
        private int m_compensationCurrentIndex;

        // for nightmode current index
        private int m_nightModeCurrentIndex;

        // for infrared control current index
        private int m_infraredCurrentIndex;

        // for rgain current value
        private int m_rGainValue;

        // for bgain current value
        private int m_bGainValue;

        // prevents varying initial grid column widths
        private bool m_isAdjustingControlWidth = false;

        // to save the previous shade control value to undo when the infrared setting is disabled and enabled
        private string m_prevShadeControlValue;
        // to save the previous infrared value to undo when the shade control setting is disabled and enabled
        private string m_prevInfraredValue;
        // to save the current value of camera.ircontrol
        private string m_currentInfraredParamValue;
        // to save the previous defog control value
        private string m_prevDefogControlValue;
        private DispatcherTimer m_CamSettingsTabsTimer = null;
        
        // Window used to own current window. This is required, so that modal window of camera settings wizard
        // automatically gets hidden when message boxes are shown with ShowMsg function in this class.
        private static Window m_owner;

        // variables used for info dialog, which is shown when current exposure mode is not valid one which camera or server
        // supports or info level variables in ServerModel, FailOver Manager, Security Manager, etc are satisfied.
        private bool m_shouldShowInfoMsg;

        //Control update originated from UpdateCameraSettingsTabsUI
        private bool m_isFromUpdateCameraSettingsTabsUI;

        private int m_shadeControlPluginId;

        private System.Collections.ObjectModel.Collection<int> m_viewerPluginIDs = null;
        // viewer plugin manager
        private VPM.VPM_ViewerPluginMngr m_vPluginMngr;
        // variables to initialize plugin info
        private bool m_isPluginInfoInitialized;
        private IPluginController m_pController;
        private System.Collections.Generic.Dictionary<int, string> m_plugins = null;
        private System.Collections.Generic.Dictionary<int, string> m_pluginSettingTemplate = null;
        public bool IsEnabledState
        {
            get
            {
                return m_isEnabled;
            }
        }
        public bool IsOneShotClicked
        {
            get
            {
                return m_oneShotClicked;
            }
        }
        public CameraSettingsTabs(
            string ssgId,
            string camId,
            VCM.VCM_RecordingMode recMode,
            string recModeId,
            XmlDocument camSettForInit,//null for camera settings dialog and overview camera
            XmlDocument camSettForLoad,//null for camera settings dialog and overview camera
            bool isDigitalPTZ,
            Window owner)
        {
            m_owner = owner;

            m_ssgId = ssgId;
            m_camId = camId;
            m_recMode = recMode;
            m_recModeId = recModeId;
            // The settings manager and owner are held in static fields, so the last constructed
            // instance replaces them for every instance of this class.
            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            m_configMgr = VCM.VCM_ConfigMngr.GetInstance();
            m_isDigitalPTZ = isDigitalPTZ;
            // The shade correction plugin id is looked up before InitializeComponent and before
            // the plugin tab is built from m_viewerPluginIDs.
            m_shadeControlPluginId = VPM.VPM_ViewerPluginMngr.GetInstance().GetViewerPluginId("ShadeCorrectionPlugin");
            m_vPluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
            m_viewerPluginIDs = m_vPluginMngr.GetListOfViewerPluginIds();

            InitializeComponent();

            // camera settings tabs being created in camera overview (or single camera)
            if (camSettForInit == null && camSettForLoad == null)
            {
                string state = m_videoMngr.GetCurrentState(m_ssgId, m_camId);
                InitAdvancedCameraSettingsUI();

                m_initDoc = m_camSettingsMngr.GetCameraSettingsForInit(m_ssgId, m_camId);
                string camModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);
                // The load document depends on the current camera state and model fetched just
                // above, so those lookups must stay before this call.
                m_loadDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, state, camModel);
            }
            else // Camera settings tabs being created from advanced recording settings
            {
                m_initDoc = camSettForInit;
                m_loadDoc = camSettForLoad;

                // This flag selects the stored-settings path for the rest of the constructor and
                // disables the live-camera load below.
                m_isAdvRecordSettings = true;

                if (recMode == VCM.VCM_RecordingMode.MotionDetection || recMode == VCM.VCM_RecordingMode.Motion)
                { 
                    // Only recording-mode ids "2" and "257" count as motion-detect video
                    // analytics; any other id under a motion mode leaves the flag false.
                    m_isCSMotionDetectVidAnal = string.Compare(recModeId, "2") == 0 || string.Compare(recModeId, "257") == 0;
                }

                ShowHideControl(controlComboBoxExposure);
                ShowHideControl(controlComboBoxWhiteBalance);

                // Hide plugin options for advanced settings
                controlTabItemPluginOptions.Visibility = Visibility.Collapsed;

                // The timer is only created here, so it stays null on the live-camera path; any
                // use of it must check for null.
                m_CamSettingsTabsTimer = new DispatcherTimer();
                m_CamSettingsTabsTimer.Tick += new EventHandler(OnCamSettingsTabsTimerElapsed);
                // The interval is built from whole seconds, so the constant must be an integer
                // count of seconds.
                m_CamSettingsTabsTimer.Interval = new TimeSpan(0, 0, m_CamSettingsTabsTimerInterval);
            }

            // initialize all controls that keeps values for camera settings
            InitializeAllValuesInControls();

            //Show the tab for viewer plugin icon and details
            ShowViewerPluginTab();

            // load camera settings to UI
            if (m_isAdvRecordSettings)
            {
                // Assumes the load document always carries a SettingOption node; a missing node
                // throws here, before any control is loaded.
                XmlNode mode = m_loadDoc.SelectSingleNode("descendant::SettingOption");
                string modeName = mode.InnerText;
                // Individual Setting is chosen only when the stored option is not "Not specified"
                // and every required field is filled; a partially filled document falls back to
                // Not specified, so incomplete stored settings are never shown as individual ones.
                if (string.Compare(modeName, "Not specified") != 0 && IsCamSettingsComplete(m_loadDoc))
                {
                    // Individual Setting is selected
                    RadioOptionIndividualSettingOptionInCameraSettingsTabs.IsChecked = true;
                }
                else
                {
                    // Not specified is selected. Initialize the controls.
                    RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked = true;
                }
            }
            else
            {
                // m_isInitialized is set before the load, so handlers raised while controls are
                // being filled see the tabs as ready.
                m_isInitialized = true;
                LoadAllValuesInControls(false);
                // Info messages are enabled only after the first load, so the load itself never
                // shows the info dialog.
                m_shouldShowInfoMsg = true;
            }
            // m_isLoaded and m_isEnabled become true only after all controls have been filled, on
            // both paths.
            m_isLoaded = true;
            m_isEnabled = true;

            //Enable the tabs based on the user permission
            EnableDisableTabsFromPermission();

        }

        /// <summary>
        /// Checks if the cam settings has a valid setting based on the various flags like
        /// exposure mode and camera model
        /// </summary>
        /// <param name="camSettings">XmlNode</param>
        /// <returns>True if the camera settings parameters are Complete and valid else false</returns>
        private bool IsCamSettingsComplete(XmlNode camSettings)
        {
            // A null document counts as incomplete, which makes the caller choose Not specified.
            if (camSettings == null)
            {
                return false;
            }

            //exposure data exists?
            string exposureMode = camSettings.SelectSingleNode("descendant::Exposure").InnerText;

            //NightMode。Night Mode must be specified if Exposure is not manual.
            string nightMode = camSettings.SelectSingleNode("descendant::NightMode").InnerText;

            string clearIrMode = string.Empty;
            // clearIrMode might be null
            XmlNode clearIrNode = camSettings.SelectSingleNode("descendant::ClearIrMode");
            // ClearIrMode stays an empty string when its node is absent, so the checks below treat
            // absent and empty the same way.
            if( clearIrNode != null){
                clearIrMode = clearIrNode.InnerText;
            }

            // check if Exposure、NightMode、Clear IR Mode are specified.
            if (string.IsNullOrEmpty(clearIrMode))
            {
                // Without a Clear IR mode, both Exposure and Night Mode must be specified; with
                // one, only Exposure is required, since Night Mode is not checked in that branch.
                if (string.Equals(exposureMode, "Not specified") ||
                    string.Equals(nightMode, "Not specified"))
                {
                    return false;
                }
            }
            else
            {
                if (string.Equals(exposureMode, "Not specified"))
                {
                    return false;
                }
            }

            // 1)C300A/C/G/H/I/J:<ShadeControl>/<Compensation>(or Exposure mode = Manual)
            // 2)C300E/F/K/L:<ShadeControl>
            // 3)C310/C220/N100/C230/C210/C100A/C210A/C110A: <ShadeControl>/<Compensation>(or Exposure mode = Manual)/<MeteringMode>
            string shadeCtrl = camSettings.SelectSingleNode("descendant::ShadeControl").InnerText;
            string compensation = camSettings.SelectSingleNode("descendant::Compensation").InnerText;
            bool isManualExposure = string.Equals(exposureMode, "Manual");
            // Compensation may stay "Not specified" only when exposure is Manual or shade control
            // is Auto. For example, Exposure "Auto" with ShadeControl "Not specified" and
            // Compensation "Not specified" fails here.
            if (!isManualExposure && !string.Equals(shadeCtrl, "Auto") && string.Equals(compensation, "Not specified"))
            {
                return false;
            }
            // The camera series is looked up through the video manager rather than read from the
            // document, so the same document can pass for one camera and fail for another.
            bool isC300Series = m_videoMngr.IsC300Series(m_ssgId, m_camId);
            bool is50iSeries = m_videoMngr.Is50iSeries(m_ssgId, m_camId);
            // Shade control and metering mode are required only for cameras that are neither C300
            // series nor 50i series; metering mode is still optional under Manual exposure.
            if (!isC300Series && !is50iSeries)
            {
                if (string.Equals(shadeCtrl, "Not specified"))
                {
                    return false;
                }
                string meteringMode = camSettings.SelectSingleNode("descendant::MeteringMode").InnerText;
                if (!isManualExposure && string.Equals(meteringMode, "Not specified"))
                {
                    return false;
                }
            }

            // C50i has not WhiteBalance
            if (!is50iSeries)
            {
                // 1)<WhiteBalance> and nightmode is False or Off(or Not supported)
                string whiteBalance = camSettings.SelectSingleNode("descendant::WhiteBalance").InnerText;
                // A missing or empty Clear IR mode is handled as night mode off, so White Balance
                // is required unless Night Mode is "Enabled".
                if (string.IsNullOrEmpty(clearIrMode)) // nightmode is Off
                {
                    if (string.Equals(whiteBalance, "Not specified") && !string.Equals(nightMode, "Enabled"))
                    {
                        return false;
                    }
                }
                else if (string.Equals(clearIrMode, "Off") && string.Equals(whiteBalance, "Not specified") && !string.Equals(nightMode, "Enabled"))
                {
                    return false;
                }
            }
            return true;
        }
        private void AddSelectNotSpecifiedItem()
        {   
            object notSpecified = Application.Current.FindResource("MsgNotSpecified");
            // Does nothing unless the Not specified radio button is checked, so the extra item is
            // never offered while Individual Setting is selected.
            if (RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked == true)
            {
                // The Contains check keeps the item from being inserted twice when this runs more
                // than once, so index 0 always stays the "Not specified" entry.
                if (!controlComboBoxExposure.Items.Contains(notSpecified))
                {
                    controlComboBoxExposure.Items.Insert(0, notSpecified);
                }
                if (!controlComboBoxBacklight.Items.Contains(notSpecified))
                {
                    controlComboBoxBacklight.Items.Insert(0, notSpecified);
                }
                if (!controlComboBoxNightMode.Items.Contains(notSpecified))
                {
                    controlComboBoxNightMode.Items.Insert(0, notSpecified);
                }
                if (!controlComboBoxWhiteBalance.Items.Contains(notSpecified))
                {
                    controlComboBoxWhiteBalance.Items.Insert(0, notSpecified);
                }
                if (!controlComboBoxCameraShadeCtrl.Items.Contains(notSpecified))
                {
                    controlComboBoxCameraShadeCtrl.Items.Insert(0, notSpecified);
                }
                if (!ComboBoxInfraredInCamSettingsTabs.Items.Contains(notSpecified))
                {
                    ComboBoxInfraredInCamSettingsTabs.Items.Insert(0, notSpecified);
                }
                if (!ComboBoxDefogControlInCameraSettingsTabs.Items.Contains(notSpecified))
                {
                    ComboBoxDefogControlInCameraSettingsTabs.Items.Insert(0, notSpecified);
                }
                if (!ComboBoxClearIrModeInCameraSettingsTabs.Items.Contains(notSpecified))
                {
                    ComboBoxClearIrModeInCameraSettingsTabs.Items.Insert(0, notSpecified);
                }
                // initialize all Unknown setting to "Not specified"
                controlComboBoxBacklight.SelectedIndex = 0;
                controlComboBoxNightMode.SelectedIndex = 0;
                controlComboBoxWhiteBalance.SelectedIndex = 0;
                controlComboBoxCameraShadeCtrl.SelectedIndex = 0;
                controlComboBoxExposure.SelectedIndex = 0;
                // Initialize ircontrol setting to Not specified.
                ComboBoxInfraredInCamSettingsTabs.SelectedIndex = 0;
                ComboBoxDefogControlInCameraSettingsTabs.SelectedIndex = 0;
                ComboBoxClearIrModeInCameraSettingsTabs.SelectedIndex = 0;
            }
        }
    }
}
