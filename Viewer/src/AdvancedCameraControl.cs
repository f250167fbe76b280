using System;
using System.Windows;
using System.Windows.Controls;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for AdvancedCameraControl.xaml
    /// </summary>
    public sealed partial class AdvancedCameraControl : Window
    {
        /// <summary>
        /// Static, so the ids are shared with GetInstance, which can change them without building a
        /// new window.
        /// </summary>
        private static string m_ssgId = null;
        private static string m_camId = null;
        // Instance of this class
        private static AdvancedCameraControl m_self = null;
        // All tabs for camera setting
        private CameraSettingsTabs m_camSettingsTabs = null;

        public static bool IsAdvancedCameraControlClosed
        { 
            get
            {
                return m_isAdvancedCameraControlClosed;
            }
        }
        public string SsgId
        {
            get 
            {
                return m_ssgId;
            }
        }

        public string CamId
        {
            get 
            {
                return m_camId;
            }
        }

        // private variables
        private static bool m_isAdvancedCameraControlClosed = false;

        /// <summary>
        /// Constructor for AsvanceCameraControl class
        /// </summary>
        public AdvancedCameraControl(string ssgId, string camId)
        {
            InitializeComponent();
            m_ssgId = ssgId;
            m_camId = camId;

            // White balance support decides whether the tabs control includes white balance
            // handling.
            bool hasWB = false;

            if (CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.WhiteBalance))
            {
                hasWB = true;
            }

            // Built with no recording mode, an empty string and null arguments, so the tabs start
            // in the live, non-recording configuration.
            m_camSettingsTabs = new CameraSettingsTabs(m_ssgId, m_camId,
                VCM.VCM_RecordingMode.VCMRecordingMode_None, String.Empty, null, null, hasWB, this);
            controlGridCameraSettingsTabs.Children.Add(m_camSettingsTabs);
            m_camSettingsTabs.controlTabItemImageAdjustment.Focus();

            // register for VVM callback
            VVM.VVM_VideoMngr vm = VVM.VVM_VideoMngr.GetInstance();
            vm.RegisterForCameraOperatedByAnotherClient(new VVM.OnCameraOperatedByAnotherClientCallback(OnCameraOperatedByAnotherClient));
        }

        /// <summary>
        /// Get the only instance of AdvanceCameraControl object
        /// </summary>
        /// <param name="ssgId">Id of the camera's server</param>
        /// <param name="camId">Id of the camera</param>
        /// <returns>
        /// The only instance of AdvanceCameraControl object
        /// </returns>
        public static AdvancedCameraControl GetInstance(string ssgId, string camId)
        {
            if (m_self == null)
            {
                m_self = new AdvancedCameraControl(ssgId, camId);
            }

            // Reassigned even when the window already exists, so a second call retargets the open
            // dialog to the new camera. The tabs control keeps the ids it was built with until
            // UpdateCameraSettingsUI passes the new ones.
            m_ssgId = ssgId;
            m_camId = camId;
            return m_self; 
        }

        public static AdvancedCameraControl GetInstance()
        {
            return m_self;
        }

        /// <summary>
        /// Release the singleton instance
        /// </summary>
        public static void ReleaseInstance()
        {
            if (m_self != null)
            {
                m_self = null;
            }
        }

        /// <summary>
        /// Callback when Advanced Camera Control is closed.
        /// </summary>
        /// <param name="sender">
        /// SOURCE: AdvancedCameraControl::Closed
        /// </param>
        /// <param name="e">Closed event</param>
        private void AdvancedCameraControlClosed(object sender, EventArgs e)
        {
            // The reference is dropped before unregistering, so HasInstance returns false from
            // here on and the next GetInstance builds a fresh window.
            ReleaseInstance();

            // unregister VVM callback functions
            VVM.VVM_VideoMngr vm = VVM.VVM_VideoMngr.GetInstance();
            // A new delegate over the same instance method compares equal to the one registered in
            // the constructor, so it can be used to remove it.
            vm.UnRegisterForCameraOperatedByAnotherClient(
                new VVM.OnCameraOperatedByAnotherClientCallback(OnCameraOperatedByAnotherClient));            
        }

        /// <summary>
        /// Callback when Close button is clicked.
        /// </summary>
        /// <param name="sender">
        /// SOURCE: AdvancedCameraControl::ButtonClose
        /// </param>
        /// <param name="e">Click event</param>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Close the Advanced Camera Control
            this.Close();
        }

        /// <summary>
        /// API for updating WB and OSD in Camera Adv. - It will be
        /// called when going from WB to other tabs.
        /// </summary>
        public void UpdateWB()
        {
            m_camSettingsTabs.UpdateWB();
        }
        
        /// <summary>
        /// This function update PluginOptions Selection. - It will be
        /// called when going from One PluginOptions to other tabs.
        /// </summary>
        public void UpdatePluginOptionsSelection()
        {
            m_camSettingsTabs.UpdatePluginOptionSelection();
        }

        /// <summary>
        /// API for updating UI of Camera Adv. Control
        /// </summary>
        /// <param name="isLive">true - update live cam settings
        ///                      false - update recording cam settings</param>
        public void UpdateCameraSettingsUI(bool isLive)
        {
            VVM.VVM_VideoMngr vm = VVM.VVM_VideoMngr.GetInstance();
            VVM.State curCamState = vm.GetCameraState(m_ssgId, m_camId);
            bool hasCameraControl = vm.HasCameraControl(m_ssgId, m_camId);

            // Check for permission
            VCM.VCM_ConfigMngr cm = VCM.VCM_ConfigMngr.GetInstance();
            bool hasControlPermission = cm.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control);

            if (isLive)
            {
                // A live request is downgraded to a non-live update unless this client holds
                // camera control, has Control permission and the camera state is Live. A non-live
                // request is passed through unchanged.
                isLive = (hasCameraControl && hasControlPermission && (curCamState == VVM.State.Live));
            }
            m_camSettingsTabs.UpdateCameraSettingsTabsUI(m_ssgId, m_camId, isLive);
        }

        public void SetPluginController(IPluginController controller)
        {
            // A null controller is ignored, and the tabs keep the controller they already have.
            if (controller != null)
            {
                m_camSettingsTabs.SetPluginControllerAndRefreshUI(controller);
            }
        }

        public static bool HasInstance()
        {
            if (m_self == null)
            {
                return false;
            }
            return true;
        }

        public void DisableCameraSettingsUI()
        {
            m_camSettingsTabs.SetStateOfControls(m_camId, false);
        }

        /// <summary>
        /// Call back when camera is operated by another client.
        /// Update ACC if necessary.
        /// 
        /// Initiator: VVM_VideoMngr
        /// </summary>
        private void OnCameraOperatedByAnotherClient( bool isNightMode)
        {
            // Ids are static and may be empty if no camera was ever set. In that case the callback
            // does nothing.
            if (string.IsNullOrEmpty(m_ssgId) || string.IsNullOrEmpty(m_camId))
            {
                return;
            }            

            if (!VVM.VVM_VideoMngr.GetInstance().IsConnected(m_ssgId, m_camId))
            {
                return;
            }

            // Without control, the tabs are refreshed with their current enabled state and the
            // compensation values set by the other client, then all controls are disabled.
            // Disabling last keeps the refresh from turning them back on.
            if (!VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId))
            {
                m_camSettingsTabs.UpdateCameraSettingsTabsUI(m_ssgId, m_camId, m_camSettingsTabs.IsEnabledState);
                m_camSettingsTabs.UpdateCompensationbyAnotherClient(m_ssgId, m_camId);
                DisableCameraSettingsUI();
            }
            else
            {
                // With control, the UI is refreshed only after a one-shot action or when the
                // callback reports night mode. Any other change from another client leaves the
                // tabs as they are.
                if (m_camSettingsTabs.IsOneShotClicked || isNightMode)
                {
                    // update UI      
                    m_camSettingsTabs.UpdateCameraSettingsTabsUI(m_ssgId, m_camId, m_camSettingsTabs.IsEnabledState);
                }
            }
        }

        private void OnWindowActivated(object sender, EventArgs e)
        {
            m_isAdvancedCameraControlClosed = false;
            // m_self is static and is cleared on Closed. This handler relies on the instance still
            // being set when the window activates.
            m_self.Focus();
        }

        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // Leaving the window stops any pan-tilt-zoom movement in the main window, so a held
            // key cannot keep the camera moving.
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
			// Set on Closing and cleared on Activated, so IsAdvancedCameraControlClosed reads true
			// only between a close request and the next activation.
			m_isAdvancedCameraControlClosed = true;            
        }

		private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Auto-repeat events are dropped, so the main window gets one down and one up per
            // physical key press. That matches start and stop for pan-tilt-zoom.
            if (!e.IsRepeat)
            {
                MainWindow window = ViewerUIUtilities.GetCurMainWindow();
                if (window != null)
                {
                    window.KeyDownHandler(sender, e);
                }
            }
        }

        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!e.IsRepeat)
            {
                MainWindow window = ViewerUIUtilities.GetCurMainWindow();
                if (window != null)
                {
                    window.KeyUpHandler(sender, e);
                }
            }
        }
    }    
}
