using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Collections.ObjectModel;

using System.ServiceModel.Security;
using System.ServiceModel;

namespace Viewer
{
    /// <summary>
    /// Provides functionality for the <b>CameraSettingsTabs</b> control, which allows a user
    /// to adjust a camera's image adjustment and focus and PTZ speed parameters.<br></br>
    /// This control inherits from <b>TabControl</b>.<br></br>
    /// <br></br>
    /// This control adds a number of tabs.<br></br>
    /// Each tab corresponds to a feature of a camera such as &quot;Image Adjustment&quot; and the 
    /// &quot;Focus&quot; tabs.<br></br>
    /// The Image Adjustment tab lets users set the method of shutter control, exposure 
    /// mode, fixed shutter speed, digital shutter &quot;sensitivity level,&quot; 
    /// color correction, and other parameters related to the operation of the camera. 
    /// For a complete list of the parameters that you can set in the Image Adjustment 
    /// tab, see <b><see cref="UpdateCameraSettings"/></b>.<br></br>
    /// The Focus tab lets users set a camera&apos;s focusing method.<br></br>
    /// This control is used to set the values of the above parameters from the context menu 
    /// that appears when you right-click on the canvas in which a camera view is 
    /// displayed.<br></br>
    /// This control can be embedded into a window. 
    /// </summary>
    /// <remarks>
    /// To declare a <b>CameraSettingsTabs</b> object in XAML, use the following syntax:
    /// <para>
    /// &lt;cameraSettingsTabs <br></br>
    ///     ... <br></br>
    ///   cameraSettingsTabs /&gt;
    /// </para>
    /// </remarks>
    /// <seealso cref="UpdateCameraSettings">UpdateCameraSettings method</seealso>
    public sealed partial class CameraSettingsTabs : TabControl
    {   
        /// <summary>
        /// Invoked when one of the radio buttons in the &quot;Focus&quot; group is checked
        /// so that a camera&apos;s focus can be controlled.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// This is typically a <b>RadioButton</b> object for &quot;Fixed at Far,&quot; 
        /// &quot;Auto,&quot; &quot;Auto for Domes,&quot; or &quot;Manual.&quot;<br></br>
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnFocusChecked(object sender, EventArgs e)
        {
            // Handles every focus radio button. Only Manual enables the Far, Near and one-shot AF
            // controls; OnUncheckedManualFocus disables them again.
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                if (rbtn.HasContent)
                {
                    string strFocus = GetFocusValue(rbtn);
                    string strInfo = (string)rbtn.Content.ToString();
                    if (string.IsNullOrEmpty(strInfo) == false)
                    {
                        // The manual mode is recognised by comparing the button's displayed text
                        // with the localized "MsgManual" resource. If the resource text changes,
                        // this handler falls into the non-manual branch.
                        if(strInfo.Equals(Application.Current.FindResource("MsgManual").ToString()))
                        {
                            this.controlLabelFar.IsEnabled = true;
                            this.controlButtonFar.IsEnabled = true;
                            this.controlLabelNear.IsEnabled = true;
                            this.controlButtonNear.IsEnabled = true;

                            bool supported = m_camSettingsMngr.HasManualFocusValue();
                            if (supported)
                            {
                                this.controlButtonOneShotAF.IsEnabled = true;
                            }
                            else
                            {
                                this.controlButtonOneShotAF.IsEnabled = false;
                            }

                            XmlDocument doc = m_camSettingsMngr.GetCurrentCamSettingsDoc();
                            // In advanced recording settings the focus value comes from the loaded
                            // document (m_loadDoc) rather than the camera's current settings,
                            // whenever m_loadDoc exists.
                            if (m_isAdvRecordSettings)
                            {
                                if (m_loadDoc != null)
                                {
                                    doc = m_loadDoc;
                                }
                            }
                            
                            string lensMode = m_camSettingsMngr.GetValueOfControl(doc, "ManualFocus");
                            // Before the control has loaded, only the UI state changes and nothing
                            // is sent to the camera. This keeps initial radio-button setup from
                            // issuing camera commands.
                            if (m_isLoaded)
                            {
                                // A manual focus value is sent only when the document holds one.
                                // When the camera has no manual focus value, the call is made
                                // anyway, even with an empty lensMode.
                                if (!string.IsNullOrEmpty(lensMode) || !supported)
                                {
                                    m_camSettingsMngr.SetManualFocus(m_ssgId, m_camId, m_recMode, m_recModeId, lensMode);
                                }
                            }
                        }
                        else
                        {
                            if (m_isLoaded)
                            {
                                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetFocus", strFocus, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when the &quot;Manual&quot; radio button is unchecked.
        /// This event procedure disables the &quot;Far&quot; and &quot;Near&quot; buttons.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// This is typically a <b>RadioButton</b> object for &quot;Manual&quot; focus control.<br></br>
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnUncheckedManualFocus(object sender, EventArgs e)
        {
            this.controlButtonFar.IsEnabled = false;
            this.controlButtonNear.IsEnabled = false;
            this.controlButtonOneShotAF.IsEnabled = false;
            this.controlLabelFar.IsEnabled = false;
            this.controlLabelNear.IsEnabled = false;
        }

        /// <summary>
        /// Invoked when one of the radio buttons in the &quot;Pan/Tilt (PT) Speed&quot; group is 
        /// clicked so that a camera&apos;s pan/tilt (PT) speed control can be used.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// This is typically a <b>RadioButton</b> object for &quot;Slow,&quot; 
        /// &quot;Normal,&quot; or &quot;Fast.&quot;<br></br>
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnPTSpeedChecked(object sender, EventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                if (rbtn.HasContent)
                {
                    string strSpeed = GetPTSpeedValue(rbtn);
                    if (string.IsNullOrEmpty(strSpeed) == false)
                    {
                        // The PT speed command is sent only after initialization and loading, and
                        // only when the camera reports a non-zero pan or tilt range. The value is
                        // also stored in the configuration so it persists.
                        if (m_isInitialized && m_isLoaded && IsCameraSupportsPTSpeed())
                        {
                            // The command name is built by appending the speed, e.g.
                            // "AdjustPTSpeed" + "Fast" gives "AdjustPTSpeedFast".
                            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "AdjustPTSpeed" + strSpeed, true);
                            m_configMgr.SetPTSpeed(m_ssgId, m_camId, strSpeed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when one of the radio buttons in the &quot;Zoom Speed&quot; group is 
        /// clicked so that a camera&apos;s zoom speed control can be used.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// This is typically a <b>RadioButton</b> object for &quot;Slow&quot; 
        /// and &quot;Fast.&quot;<br></br>
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnZoomSpeedChecked(object sender, EventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                if (rbtn.HasContent)
                {
                    string strSpeed = GetZoomSpeedValue(rbtn);
                    if (string.IsNullOrEmpty(strSpeed) == false)
                    {
                        if (m_isInitialized && m_isLoaded)
                        {
                            // Same naming rule as PT speed, e.g. "AdjustZoomSpeedSlow". Unlike PT
                            // speed, there is no check here that the camera supports zoom speed.
                            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "AdjustZoomSpeed" + strSpeed, true);
                            m_configMgr.SetZoomSpeed(m_ssgId, m_camId, strSpeed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when the &quot;One-shot&quot; button in the &quot;White Balance&quot; 
        /// group is clicked so that camera white balance control can be performed.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// This is typically a <b>Button</b> object for &quot;One-Shot.&quot;<br></br>
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void OnOneShotWBClick(object sender, RoutedEventArgs e)
        {
            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "SetOneShotImageProcessWB", true);
            // Records that a one-shot white balance was requested. LoadRGainBGain clears this
            // flag.
            m_oneShotClicked = true;
        }

        /// <summary>
        /// Maps each Off/Not-specified radio button to its output id. For any other sender the id
        /// stays empty, and the command becomes just "Set".
        /// </summary>
        private void OnExternalOutputOffChecked(object sender, EventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                string externalOutputId = string.Empty;
                if (rbtn == this.controlRadioButtonNotspecified001)
                {
                    externalOutputId = "ExternalOutput1";
                }
                else if (rbtn == this.controlRadioButtonNotspecified002)
                {
                    externalOutputId = "ExternalOutput2";
                }
                else if (rbtn == this.controlRadioButtonNotspecified003)
                {
                    externalOutputId = "ExternalOutput3";
                }  

                try
                {
                    if (m_isLoaded)
                    {
                        // The normal camera settings send "Off". The advanced recording settings
                        // store "Not specified" instead, so the output is left as it is for that
                        // recording mode.
                        if (m_isAdvRecordSettings == false)
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "Set" + externalOutputId, "Off", string.Empty);
                        }
                        else
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "Set" + externalOutputId, "Not specified", string.Empty);
                        }
                    }
                }
                catch { }
                
            }
        }

        private void OnExternalOutputOnChecked(object sender, EventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
            {
                string externalOutputId = string.Empty;
                // The "On" buttons are numbered 002 to 004 but map to outputs 1 to 3.
                if (rbtn == this.controlRadioButtonOn002)
                {
                    externalOutputId = "ExternalOutput1";
                }
                else if (rbtn == this.controlRadioButtonOn003)
                {
                    externalOutputId = "ExternalOutput2";
                }
                else if (rbtn == this.controlRadioButtonOn004)
                {
                    externalOutputId = "ExternalOutput3";
                }

                try
                {
                    if (m_isLoaded)
                    {
                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "Set" + externalOutputId, "On", string.Empty);
                    }
                }
                catch { }
            }
        }

        public void UpdateWB()
        {
            try
            {
                string strNight = null;
                // White balance controls are enabled only when night mode is "Disabled" or "Auto".
                // In any other mode they keep their previous state.
                bool ret = m_camSettingsMngr.GetNightMode(ref strNight);

                if (!String.IsNullOrEmpty(strNight))
                {
                    if (String.Compare(strNight, "Disabled") == 0 || String.Compare(strNight, "Auto") == 0)
                    {
                        controlComboBoxWhiteBalance.IsEnabled = true;
                        controlButtonOneShotWB.IsEnabled = true;
                        controlSliderRGain.IsEnabled = true;
                        controlSliderBGain.IsEnabled = true;

                        int wbmode = -1;
                        int ng = -1;
                        int r_val = -1;
                        int g_val = -1;

                        // The fourth output of GetWB fills the B gain slider, even though it is
                        // held in g_val.
                        VVM.VVM_VideoMngr.GetInstance().GetWB(m_ssgId, m_camId, ref wbmode, ref ng, ref r_val, ref g_val);

                        // if R and B is -1, it isn't support
                        if (r_val != -1)
                            this.controlSliderRGain.Value = r_val;

                        if (g_val != -1)
                            this.controlSliderBGain.Value = g_val;
                    }
                }
            }
            catch
            {

            }
        }

        private void CleanComboBoxItems()
        {
            // Clears items only after an init document exists. Otherwise the combo boxes keep
            // their XAML content.
            if (m_initDoc != null)
            {
                this.controlComboBoxExposure.Items.Clear();
                this.controlComboBoxBacklight.Items.Clear();
                this.controlComboBoxWhiteBalance.Items.Clear();
                this.controlComboBoxCameraShadeCtrl.Items.Clear();
                this.controlComboBoxNightMode.Items.Clear();
                this.ComboBoxInfraredInCamSettingsTabs.Items.Clear();
                this.ComboBoxDefogControlInCameraSettingsTabs.Items.Clear();
                this.ComboBoxClearIrModeInCameraSettingsTabs.Items.Clear();
            }
        }
        private void UncheckRadioButtons()
        {
            controlRadioButtonCenterWeighted.IsChecked = false;
            controlRadioButtonAverage.IsChecked = false;
            controlRadioButtonSpot.IsChecked = false;
            controlRadioButtonNotSpecified.IsChecked = false;
            controlRadioButtonAuto.IsChecked = false;
            controlRadioButtonAutoForDomes.IsChecked = false;
            controlRadioButtonFixedAtInfinity.IsChecked = false;
            controlRadioButtonManual.IsChecked = false;

        }
        /// <summary>
        /// Resets the value of the slider controls.
        /// </summary>
        private void ResetSliders()
        {
            if (m_initDoc != null)
            {
                controlSliderFixedAperture.Value = 0;
                controlSliderFixedGain.Value = 0;
                controlSliderFixedShutter.Value = 0;
                controlSliderTVShutter.Value = 0;
                controlSliderRGain.Value = 0;
                controlSliderBGain.Value = 0;
                controlSliderAVAperture.Value = 0;
            }

        }

        /// <summary>
        /// Enables or disables the controls of the tabs for the given camera.
        /// </summary>
        public void SetStateOfControls(string camId, bool state)
        {
            m_isEnabled = state;
            m_camId = camId;
            // While a preset or preset tour is selected, or in motion-detect video analytics, the
            // image, focus and PTZ groups stay disabled whatever the state is.
            if (m_isPresetOrPresetTourSelected || m_isCSMotionDetectVidAnal)
            {
                EnableDisableControlsForImageAdjustmentTab(false);
                controlGroupBoxFocus.IsEnabled = false;
                controlGroupBoxPTZSpeed.IsEnabled = false;

            }
            else
            {
                EnableDisableControlsForImageAdjustmentTab(state);
                controlGroupBoxFocus.IsEnabled = state;
                controlGroupBoxPTZSpeed.IsEnabled = state;
            }
            // m_initDoc must be non-null here. With no ExternalOutput nodes, the outputs panel
            // stays disabled even when state is true.
            XmlNodeList outputList = m_initDoc.SelectNodes("descendant::ExternalOutput");
            if (outputList != null)
            {
                if (outputList.Count == 0)
                {
                    controlStackPanelExternalOutputs.IsEnabled = false;
                }
                else
                {
                    controlStackPanelExternalOutputs.IsEnabled = state;
                }
            }
            if (controlTabItemPluginOptions.Visibility == Visibility.Visible)
            {
                // Plugin options apply only when exactly one video window is selected and its
                // camera is connected.
                if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows().Count != 1)
                {
                    controlGridPluginOptions.IsEnabled = false;
                 }
                else
                {
                    controlGridPluginOptions.IsEnabled = m_videoMngr.IsConnected(m_ssgId, m_camId);
                    if (controlGridPluginOptions.IsEnabled)
                    {
                        UpdatePluginOptionSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value of the pan/tilt (PT) speed.
        /// </summary>
        /// <returns>
        /// A <b>String</b> that indicates the pan/tilt speed to be set.<br></br>
        /// &quot;Slow&quot;, &quot;Normal&quot;, or &quot;Fast&quot; can be returned.
        /// </returns>
        public string GetValueOfPTSpeed()
        {
            string strSpeed = string.Empty;
            // Falls back to "Fast" when neither Slow nor Normal is checked, including when no
            // button is checked at all.
            if (this.controlRadioButtonSlow001.IsChecked == true)
            {
                strSpeed = "Slow";
            }
            else if (this.controlRadioButtonNormal.IsChecked == true)
            {
                strSpeed = "Normal";
            }
            else
            {
                strSpeed = "Fast";
            }            

            return strSpeed;
        }

        /// <summary>
        /// Gets the value of the zoom speed.
        /// </summary>
        /// <returns>
        /// A <b>String</b> that indicates the zoom speed to be set.<br></br>
        /// &quot;Slow&quot; or &quot;Fast&quot; can be returned.
        /// </returns>
        public string GetValueOfZoomSpeed()
        {
            string strSpeed = string.Empty;
            // Any state other than Slow checked, including none checked, returns "Fast".
            if (this.controlRadioButtonSlow002.IsChecked == true)
            {
                strSpeed = "Slow";
            }
            else
            {
                strSpeed = "Fast";
            }
            return strSpeed;
        }

        private void SetExternalOutputVisibilty(int maxCount)
        {
            controlGridExternalOutput1.Visibility = Visibility.Hidden;
            controlGridExternalOutput2.Visibility = Visibility.Hidden;
            controlGridExternalOutput3.Visibility = Visibility.Hidden;

            // A count of 0 still shows one output row. Counts above 3 show none, because all three
            // rows were hidden first.
            if (maxCount == 0 || maxCount == 1)
            {
                controlGridExternalOutput1.Visibility = Visibility.Visible;
            }
            else if (maxCount == 2)
            {
                controlGridExternalOutput1.Visibility = Visibility.Visible;
                controlGridExternalOutput2.Visibility = Visibility.Visible;
            }
            else if (maxCount == 3)
            {
                controlGridExternalOutput1.Visibility = Visibility.Visible;
                controlGridExternalOutput2.Visibility = Visibility.Visible;
                controlGridExternalOutput3.Visibility = Visibility.Visible;
            }
        }

        private void EnableDisableTabsFromPermission()
        {
            // One PTZ permission gates the image, focus/speed, output and plugin panels together.
            bool bHasPermission = this.m_configMgr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control);

            controlStackPanelImageAdj.IsEnabled = bHasPermission;
            controlStackPanelFocusAndSpeed.IsEnabled = bHasPermission;
            XmlNodeList outputList = m_initDoc.SelectNodes("descendant::ExternalOutput");
            if (outputList != null)
            {
                if (outputList.Count == 0)
                {
                    controlStackPanelExternalOutputs.IsEnabled = false;
                }
                else
                {
                    controlStackPanelExternalOutputs.IsEnabled = bHasPermission;
                }
            }
            controlGridPluginOptions.IsEnabled = bHasPermission;
        }

        private void DisablePTSpeedControlsFromDigitalPTZ()
        {
            // With digital PTZ, PT and zoom speed do not apply, so these controls are only ever
            // disabled here, never re-enabled.
            if (m_isDigitalPTZ)
            {
                this.controlLabelPanPerTilt.IsEnabled = false;
                this.controlRadioButtonFast001.IsEnabled = false;
                this.controlRadioButtonNormal.IsEnabled = false;
                this.controlRadioButtonSlow001.IsEnabled = false;
                this.controlLabelZoom001.IsEnabled = false;
                this.controlRadioButtonSlow002.IsEnabled = false;
                this.controlRadioButtonFast002.IsEnabled = false;
            }
        }

        /// <summary>
        /// Invokes the camera and message manager modules to set up a camera value.
        /// </summary>
        /// <param name="ssgId">
        /// A <b>String</b> that indicates the ID of a SSG that is connected to a
        /// camera to be operated.
        /// </param>
        /// <param name="camId">
        /// A <b>String</b> that indicates the ID of a connected camera to be operated.
        /// </param>
        /// <param name="recMode">
        /// A <see cref="VCM.VCM_RecordingMode">rec mode</see> that describes the recording
        /// mode. This parameter typically has the <b>VCM_RecodingMode</b> object that
        /// uses the Continuous event to record camera images.
        /// </param>
        /// <param name="recModeId">
        /// A <b>String</b> that describes the ID of the recording mode.
        /// </param>
        /// <param name="command">
        /// A <b>String</b> that describes the command specified in an extended XML file.
        /// This XML file actually defines the characteristic elements of video stream
        /// controls for individual cameras. Take the following example as a reference:
        /// <code>
        /// command="SetShutterControl"
        /// </code>
        /// </param>
        /// <param name="value">
        /// A <b>String</b> that describes the value of each option for the command
        /// specified by the other input parameter.<br></br>
        /// Take the following example as a reference:
        /// <code>
        /// value="Fixed"
        /// </code>
        /// </param>
        public static void SetCameraSettingsValue(string ssgId, string camId, 
                                                  VCM.VCM_RecordingMode recMode, 
                                                  string recModeId, 
                                                  string command, 
                                                  string value, string name)
        {
            // Sends the command to the camera as well; isSkipCameraCommand is false.
            SetCameraSettingsValue(ssgId, camId, recMode, recModeId, command, value,  name, false);
        }

        public static void SetCameraSettingsValue(string ssgId, string camId, 
                                                  VCM.VCM_RecordingMode recMode, 
                                                  string recModeId, 
                                                  string command, 
                                                  string value, string name,
                                                  bool isSkipCameraCommand)
        {
            VVM.VVM_VideoMngr videoMngr = VVM.VVM_VideoMngr.GetInstance();
            CSM.CSM_CameraSettingsMngr camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

            // Cameras without camera control are skipped silently, and no cache write or error is
            // shown. An error box appears only when SetValue reports failure.
            if (videoMngr.HasCameraControl(ssgId, camId) == true)
            {
                if (camSettingsMngr.SetValue(
                        ssgId, camId, recMode, recModeId, command, value, name, isSkipCameraCommand) == false)
                {
                    string strCannotConnectCamera = Application.Current.FindResource("MsgCannotConnectToCamera").ToString();
                    MessageDisplayer.ErrorMessageWithOkButton(
                        m_owner, strCannotConnectCamera);
                    return;
                }
            }
        }

        public static void SetManualWBValue(string ssgId, string camId, 
                                                  VCM.VCM_RecordingMode recMode, 
                                                  string recModeId, 
                                                  string rgain, String bgain)
        {
            CSM.CSM_CameraSettingsMngr camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

            VVM.VVM_VideoMngr videoMngr = VVM.VVM_VideoMngr.GetInstance();

            // Same rule as SetCameraSettingsValue: manual white balance gains go out only when the
            // camera has camera control.
            if (videoMngr.HasCameraControl(ssgId, camId) == true)
            {
                if (camSettingsMngr.SetValueManualWB(
                        ssgId, camId, recMode, recModeId, rgain, bgain) == false)
                {
                    string strCannotConnectCamera = Application.Current.FindResource("MsgCannotConnectToCamera").ToString();
                    MessageDisplayer.ErrorMessageWithOkButton(
                        m_owner, strCannotConnectCamera);
                    return;
                }
            }
        }

        private void InitPTSpeedControls()
        {
            // PT speed is also unavailable in motion-detect video analytics mode, even on a camera
            // that can pan and tilt.
            bool supportPTSpeed = IsCameraSupportsPTSpeed() && (m_isCSMotionDetectVidAnal == false);
            this.controlLabelPanPerTilt.IsEnabled = supportPTSpeed;
            this.controlRadioButtonFast001.IsEnabled = supportPTSpeed;
            this.controlRadioButtonNormal.IsEnabled = supportPTSpeed;
            this.controlRadioButtonSlow001.IsEnabled = supportPTSpeed;
        }

        private void InitZoomSpeedControls()
        {
            bool supportZoomSpeed = IsCameraSupportsZoomSpeed();
            this.controlLabelZoom001.IsEnabled = supportZoomSpeed;
            this.controlRadioButtonSlow002.IsEnabled = supportZoomSpeed;
            this.controlRadioButtonFast002.IsEnabled = supportZoomSpeed;
        }

        private bool IsCameraSupportsZoomSpeed()
        {
            bool bSupportZoomSpeed = false;
            string cameraXPath = "descendant::MoveZoom";
            // m_loadDoc must be loaded first. Zoom speed is supported exactly when a MoveZoom
            // element exists anywhere in it.
            XmlNode movezoomNode = m_loadDoc.SelectSingleNode(cameraXPath);
            if (movezoomNode != null)
            {
                bSupportZoomSpeed = true;
            }
            return bSupportZoomSpeed;
        }

        private bool IsCameraSupportsPTSpeed()
        {
             double left = m_videoMngr.GetMaxPanLeft(m_ssgId, m_camId);
            double right = m_videoMngr.GetMaxPanRight(m_ssgId, m_camId);
            double up = m_videoMngr.GetMaxTiltUp(m_ssgId, m_camId);
            double down = m_videoMngr.GetMaxTiltDown(m_ssgId, m_camId);
            // A camera with all four pan/tilt limits at 0 is treated as fixed. Any single non-zero
            // limit counts as PT support.
            if (left == 0 && right == 0 && up == 0 && down == 0)
            {
                return false;
            }
            return true;
        }

        // convert from db value to UI showned value with unit
        private string ConvertShutterValuesUI(string strValue)
        {
            // A value other than "1" is shown as a fraction, e.g. "250" becomes "1/250" plus the
            // localized seconds unit, while "1" stays "1" plus the unit. The value must not be
            // null.
            if (!string.Equals(strValue.Trim(), "1"))
            {
                return "1/" + strValue + Application.Current.FindResource("stringConstantSecUnit").ToString(); ;
            }
            else
            {
                return strValue + Application.Current.FindResource("stringConstantSecUnit").ToString();
            }
        }

        /// <summary>
        /// Converts from string value obtained from camera to UI displayed value
        /// </summary>
        private string ConvertShutterValues(string strValue)
        {
            if (!string.Equals(strValue.Trim(), "1"))
            {
                // Same rule with a fixed " sec" suffix, e.g. "60" gives "1/60 sec".
                return "1/" + strValue + " sec";
            }
            else
            {
                return strValue + " sec";
            }
        }

        /// <summary>
        /// Returns the value of the node from the settings node.
        /// </summary>
        private string GetLang(XmlNode SettingsNode, string strValue)
        {
            XmlNode chkNode = null;
            chkNode = SettingsNode.SelectSingleNode("descendant::" + strValue);
            // Throws when strValue names no descendant of SettingsNode, because chkNode is then
            // null.
            return chkNode.InnerText;
        }

        private void OnSliderMouseLeftButton(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            // m_isKeyRelease is true only while the matching value-changed handler runs on mouse
            // release. Those handlers can tell a final value from intermediate drag updates.
            m_isKeyRelease = true;

            if (slider != null)
            {
                if (slider == this.controlSliderFixedShutter)
                {
                    OnShutterValueChanged(slider, null);
                }
                else if (slider == this.controlSliderFixedGain)
                {
                    OnGainValueChanged(slider, null);
                }
                else if (slider == this.controlSliderFixedAperture)
                {
                    OnApertureValueChanged(slider, null);
                }
                else if (slider == this.controlSliderTVShutter)
                {
                    OnTVShutterValueChanged(slider, null);
                }
                else if (slider == this.controlSliderRGain)
                {
                    OnRGainValueChanged(slider, null);
                }
                else if (slider == this.controlSliderBGain)
                {
                    OnBGainValueChanged(slider, null);
                }
                else if (slider == this.controlSliderAVAperture)
                {
                    OnAVApertureValueChanged(slider, null);
                }
            }

            m_isKeyRelease = false;
        }

        private void OnSliderMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Slider slider = sender as Slider;
            m_isKeyRelease = true;

            if (e.Delta > 0)
            {
                // A wheel step moves by SmallChange in either direction. The value-changed handler
                // sees m_isKeyRelease as true during that step.
                slider.Value += slider.SmallChange;
            }
            else
            {
                slider.Value -= slider.SmallChange;
            }

            m_isKeyRelease = false;
        }

        /// <summary>
        /// Sets up the control based on the value specified with the input parameters,
        /// such as &quot;ManualFocus,&quot; &quot;SpotWB,&quot; and &quot;Gamma,&quot; displaying 
        /// the values specified with <b>SettingsNode</b>.
        /// </summary>
        /// <param name="ssgId">
        /// A <b>String</b> that indicates the ID of the SSG to which this camera is connected to.
        /// </param>
        /// <param name="camId">
        /// A <b>String</b> that indicates the ID of the camera such as &quot;C210.&quot;
        /// </param>        
        public void UpdateCameraSettings(string ssgId, string camId)
        {
            // The fields and documents change only for a connected camera with both IDs present.
            // Otherwise the previous camera's state stays.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId) && m_videoMngr.IsConnected(ssgId,camId))
            {
                m_ssgId = ssgId;
                m_camId = camId;
                // The init document must be fetched before the current settings are read into
                // m_loadDoc.
                m_initDoc = m_camSettingsMngr.GetCameraSettingsForInit(m_ssgId, m_camId);
                GetCurrentCameraSettings(ref m_loadDoc);
            }
        }

        /// <summary>
        /// Indicates whether the &quot;Manual&quot; radio button in the &quot;Focus&quot; group is 
        /// selected.
        /// </summary>
        /// <returns>
        /// <b>True</b> if the Manual focus control mode has been selected.<br></br>
        /// <b>False</b> otherwise.
        /// </returns>
        public bool IsManualFocusSelected()
        {
            if (this.controlRadioButtonManual.IsChecked == true)
            {
                return true;
            }
            return false;
        }

        public void LoadRGainBGain()
        {
            m_oneShotClicked = false;
            // The manual gains are applied only when white balance shows the localized "Manual"
            // text. The gain controls are initialized before loading, and both are loaded before
            // the values are sent to the camera.
            if (m_initDoc != null && controlComboBoxWhiteBalance.SelectedItem != null &&
                string.Equals(controlComboBoxWhiteBalance.SelectedItem.ToString(), Application.Current.FindResource("MsgManual").ToString()))
            {
                InitRGainControl();
                InitBGainControl();

                LoadRGainControl();
                LoadBGainControl();

                //Call set value manual_WB, this is only happend when initial camera settings dialog
                SetManualWBValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                     GetValueOfControl("RGain"), GetValueOfControl("BGain"));
            }
        }

        private void OnCameraSettingsTabsLoaded(object sender, RoutedEventArgs e)
        {
            double width = 0.0;
            // The flag stays set while the widths change, so handlers can ignore the resize. The
            // tab is selected first so its combo boxes get measured.
            m_isAdjustingControlWidth = true;
            controlTabItemImageAdjustment.IsSelected = true;
            //Adjust the width of the combo box so that the whole content is displayed,
            //no truncation.
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBoxExposure);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBoxCameraShadeCtrl);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBoxNightMode);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBoxWhiteBalance);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(this.ComboBoxInfraredInCamSettingsTabs);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(this.ComboBoxDefogControlInCameraSettingsTabs);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(this.ComboBoxClearIrModeInCameraSettingsTabs);

            //get the largest size of combo box controls and then set all the combo box controls' width to that size.
            if (this.controlComboBoxExposure.Width > controlComboBoxCameraShadeCtrl.Width)
            {
                width = this.controlComboBoxExposure.Width;
            }
            else
            {
                width = controlComboBoxCameraShadeCtrl.Width;
            }
            if (width < controlComboBoxNightMode.Width)
            {
                width = controlComboBoxNightMode.Width;                
            }
            if (width < controlComboBoxWhiteBalance.Width)
            {
                width = controlComboBoxWhiteBalance.Width;
            }
            if (width < this.ComboBoxInfraredInCamSettingsTabs.Width)
            {
                width = this.ComboBoxInfraredInCamSettingsTabs.Width;
            }
            if (width < this.ComboBoxDefogControlInCameraSettingsTabs.Width)
            {
                width = this.ComboBoxDefogControlInCameraSettingsTabs.Width;
            }
            if (width < this.ComboBoxClearIrModeInCameraSettingsTabs.Width)
            {
                width = this.ComboBoxClearIrModeInCameraSettingsTabs.Width;
            }

            this.controlComboBoxExposure.Width = width;
            this.controlComboBoxCameraShadeCtrl.Width = width;
            this.controlComboBoxNightMode.Width = width;
            this.controlComboBoxWhiteBalance.Width = width;
            this.ComboBoxInfraredInCamSettingsTabs.Width = width;
            this.ComboBoxDefogControlInCameraSettingsTabs.Width = width;
            this.ComboBoxClearIrModeInCameraSettingsTabs.Width = width;

            // Fixes the height at the current rendered height so later changes in content do not
            // resize the control.
            this.Height = this.ActualHeight;
            m_isAdjustingControlWidth = false;
        }

        private void OnImageAdjustmentKeyUp(object sender, KeyEventArgs e)
        {
            m_isKeyRelease = true;
            Slider slider = sender as Slider;
            if (slider != null)
            {
                // Only navigation keys commit a slider value. Other key releases send nothing.
                if (e.Key == Key.Home || e.Key == Key.End ||
                    e.Key == Key.PageUp || e.Key == Key.PageDown ||
                    e.Key == Key.Left || e.Key == Key.Right ||
                    e.Key == Key.Up || e.Key == Key.Down)
                {
                    if (slider == this.controlSliderFixedShutter)
                    {
                        OnShutterValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderFixedGain)
                    {
                        OnGainValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderFixedAperture)
                    {
                        OnApertureValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderTVShutter)
                    {
                        OnTVShutterValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderRGain)
                    {
                        OnRGainValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderBGain)
                    {
                        OnBGainValueChanged(slider, null);
                    }
                    else if (slider == this.controlSliderAVAperture)
                    {
                        OnAVApertureValueChanged(slider, null);
                    }
                }
            }
            m_isKeyRelease = false;
        }

        public void UnregisterCamSettingsTabsTimerCallback()
        {
            this.m_CamSettingsTabsTimer.Tick -= OnCamSettingsTabsTimerElapsed;             
        }

        private void OnIndividualSettingsChecked(object sender, EventArgs e)
        {
            // The control is marked initialized before anything loads, so the speed handlers and
            // the plugin setup can act.
            m_isInitialized = true;
            EnableDisableControlsForNotSpecified(true);
            GetValuesForImageAdjustmentTab();
            RemoveNotSpecifiedItem();
            //show info msg if white balance set to auto always. 
            m_shouldShowInfoMsg = false;
            LoadAllValuesInControls(true);
            m_shouldShowInfoMsg = true;
            // The cache is marked "Individual setting" after the values load.
            // GetValuesForImageAdjustmentTab read it before this line, while it may still say "Not
            // specified".
            SetSettingOptionInCache("Individual setting");
        }

        private void SetSettingOptionInCache(string optionSelected)
        {
            XmlNode recModes = null;
            XmlNode CamSettingsInfoNode = null;

            if (m_recMode == VCM.VCM_RecordingMode.Continuous)
            {
                // The Continuous branch checks RecordingModesCache for null, but the other branch
                // uses the cache without that check.
                recModes = m_camSettingsMngr.RecordingModesCache;
                if (recModes != null)
                {
                    CamSettingsInfoNode = recModes.SelectSingleNode("descendant::Continuous/CameraSettingsInfo");
                }
            }
            else
            {
                // For modes other than Continuous, the mode node is found by its element name and
                // an ID child equal to m_recModeId. An ID that contains a single quote breaks the
                // XPath expression.
                recModes = m_camSettingsMngr.RecordingModesCache.SelectSingleNode("descendant::" + m_recMode.ToString() + "[ID='" + m_recModeId + "']");
                if (recModes != null)
                {
                    CamSettingsInfoNode = recModes.SelectSingleNode("descendant::CameraSettingsInfo");
                }
            }

            if (CamSettingsInfoNode != null)
            {
                XmlNode ndSettingOption = CamSettingsInfoNode.SelectSingleNode("descendant::SettingOption");
                if (ndSettingOption != null)
                {
                    ndSettingOption.InnerText = optionSelected;
                }                
            }
            
        }

        private void GetValuesForImageAdjustmentTab()
        {
            XmlNode recModes = null;
            XmlNode CamSettingsInfoNode = null;

            if (m_recMode == VCM.VCM_RecordingMode.Continuous)
            {
                recModes = m_camSettingsMngr.RecordingModesCache;
                if (recModes != null)
                {
                    CamSettingsInfoNode = recModes.SelectSingleNode("descendant::Continuous/CameraSettingsInfo");
                }
            }
            else
            {
                recModes = m_camSettingsMngr.RecordingModesCache.SelectSingleNode("descendant::" + m_recMode.ToString() + "[ID='" + m_recModeId + "']");
                if (recModes != null)
                {
                    CamSettingsInfoNode = recModes.SelectSingleNode("descendant::CameraSettingsInfo");
                }
            }

            // If the cached SettingOption is "Not specified", the cache holds no per-camera
            // values, so the settings are rebuilt from the camera's live state and model instead.
            // This line needs CamSettingsInfoNode and its SettingOption child to exist; a missing
            // node throws here.
            if (CamSettingsInfoNode.SelectSingleNode("descendant::SettingOption").InnerText == "Not specified")
            {
                string CamSettings = m_videoMngr.GetCurrentState(m_ssgId, m_camId);
                string CamModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);
                CamSettingsInfoNode = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, CamSettings, CamModel);
            }
            // m_loadDoc receives the whole settings node, however many children it holds.
            m_loadDoc.LoadXml(CamSettingsInfoNode.OuterXml);
        }

        
        private void OnNotSpecifiedChecked(object sender, EventArgs e)
        {
            // Clearing m_isInitialized blocks PT and zoom speed commands while "Not specified" is
            // chosen.
            m_isInitialized = false;
            AddSelectNotSpecifiedItem();
            // Each combo box that has the localized "not supported" item is switched to it. Boxes
            // without that item keep their selection.
            string itemSelected = Application.Current.FindResource("MsgNotSupported").ToString();
            if (this.controlComboBoxWhiteBalance.Items.Contains(itemSelected))
            {
                this.controlComboBoxWhiteBalance.SelectedItem = itemSelected;
            }
            if (this.controlComboBoxCameraShadeCtrl.Items.Contains(itemSelected))
            {
                this.controlComboBoxCameraShadeCtrl.SelectedItem = itemSelected;
            }
            
            if (this.ComboBoxInfraredInCamSettingsTabs.Items.Contains(itemSelected))
            {
                this.ComboBoxInfraredInCamSettingsTabs.SelectedItem = itemSelected;
            }

            if (this.ComboBoxDefogControlInCameraSettingsTabs.Items.Contains(itemSelected))
            {
                this.ComboBoxDefogControlInCameraSettingsTabs.SelectedItem = itemSelected;
            }

            if (this.ComboBoxClearIrModeInCameraSettingsTabs.Items.Contains(itemSelected))
            {
                this.ComboBoxClearIrModeInCameraSettingsTabs.SelectedItem = itemSelected;
            }
            ShowHideControl(controlComboBoxExposure);
            ShowHideControl(controlComboBoxWhiteBalance);            
            EnableDisableControlsForNotSpecified(false);
            SetSettingOptionInCache("Not specified");
        }

        private bool IsPluginSupported(string pluginInfoCommand, string nodeName)
        {
            bool retVal = false;
            System.Xml.XmlDocument doc = CSM.CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(m_ssgId, m_camId, pluginInfoCommand);
            // True when the feature reply contains nodeName anywhere. doc must not be null.
            XmlNode node = doc.SelectSingleNode("descendant::" + nodeName);
            if (node != null)
            { 
                retVal = true;
            }
            return retVal;
        }

        private void ShowAutoNightModeInformationMsg()
        {
            if (controlComboBoxNightMode.SelectedItem != null)
            {
                string value = GetNightModeValue(controlComboBoxNightMode.SelectedItem.ToString());
                // The dialog appears only for "Auto", and only when messages are allowed and the
                // combo box is enabled, so programmatic loads and a disabled control stay silent.
                if (string.Equals(value, "Auto") && m_shouldShowInfoMsg && controlComboBoxNightMode.IsEnabled)
                {
                    string strProductName = Application.Current.FindResource("MsgProductName").ToString();
                    string strMsg = string.Format(Application.Current.FindResource("MsgNightModeAutoInfoMsg").ToString());
                  
                    
                    MessageDisplayer.InformationMessage(m_owner, strProductName, strMsg);
                }
            }
        }

        private void OnPluginOptionClicked(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            // Expects the radio button to sit in a TreeViewItem inside a TreeView whose Tag holds
            // the plugin id as an int; any other layout throws.
            int pluginId = (int)(((rbtn.Parent as TreeViewItem).Parent as TreeView).Tag);
            Collection<int> viewerPluginIds = m_vPluginMngr.GetListOfViewerPluginIds();
            if (!viewerPluginIds.Contains(pluginId))
            {
                return;
            }

            string template = string.Empty;
            if (m_pluginSettingTemplate.TryGetValue(pluginId, out template))
            {
                // The template has a {0} slot that receives the option's displayed text. Braces in
                // that text or in the template would break the format.
                string sTemplate = string.Format(template, rbtn.Content.ToString());
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(sTemplate);
                XmlNode settingNode = doc.SelectSingleNode("descendant::Setting");
                if (m_pController != null && settingNode != null)
                {
                    // A Tag equal to 0 marks the "off" option, so off="true" is added to the
                    // Setting. The whole parent element is sent to the plugin.
                    if (rbtn.Tag.Equals(0))
                    {
                        XmlAttribute attr = doc.CreateAttribute("off");
                        attr.InnerText = "true";
                        settingNode.Attributes.Append(attr);
                    }
                    m_pController.ChangeSettings(pluginId.ToString(), settingNode.ParentNode.OuterXml.ToString());
                }
            }
        }

        public void SetPluginControllerAndRefreshUI(IPluginController controller)
        {
            m_pController = controller;
            //plugin controller is registered after view is initialzied.
            if (m_isInitialized && !m_isPluginInfoInitialized)
            {
                InitPluginInfoUI();
                m_isPluginInfoInitialized = true;
            }
        }

        private void InitPluginInfoUI()
        {
            m_plugins = new Dictionary<int, string>();
            Collection<TreeView> tmpPluginList = new Collection<TreeView>();
            m_pluginSettingTemplate = new Dictionary<int, string>();

            Dictionary<int, XmlNode> settings = GetPluginSettings();

            for (int i = 0; i < m_viewerPluginIDs.Count; i++)
            {
                TreeView tree = new TreeView();
                tree.BorderThickness = new System.Windows.Thickness(1.0);
                // Negative plugin ids are skipped. The TreeView made for them is discarded.
                if (m_viewerPluginIDs[i] <= -1)
                {
                    continue;
                }

                AddListBoxItem(m_viewerPluginIDs[i]);

                string viewerPlugInInfo = string.Empty;
                m_vPluginMngr.GetViewerPluginLoader(m_viewerPluginIDs[i]).GetSettings(ref viewerPlugInInfo);
                tree.Tag = AddTagToItem(m_viewerPluginIDs[i]);
                CreatePluginOptions(viewerPlugInInfo, settings, m_viewerPluginIDs[i], ref tree);
                tmpPluginList.Add(tree);
            }

            // A hidden empty tree goes first in row 1, column 3. Each plugin tree shares that cell
            // and starts collapsed, and only the selected one is shown.
            TreeView tmpGridPluginOption = new TreeView();
            tmpGridPluginOption.BorderThickness = new System.Windows.Thickness(1.0);
            tmpGridPluginOption.Visibility = Visibility.Hidden;

            Grid.SetRow(tmpGridPluginOption, 1);
            Grid.SetColumn(tmpGridPluginOption, 3);
            controlGridPluginOptions.Children.Add(tmpGridPluginOption);

            for (int i = 0; i < tmpPluginList.Count; i++)
            {
                tmpPluginList[i].Visibility = Visibility.Collapsed;
                Grid.SetRow(tmpPluginList[i], 1);
                Grid.SetColumn(tmpPluginList[i], 3);
                controlGridPluginOptions.Children.Add(tmpPluginList[i]);
            }
        }
    }
}
