/*
 * Hosts a modal dialog, at most one at a time, that plays one camera's live video. An operator
 * with control can zoom and choose a preset, and on Update the thumbnail manager is asked to
 * refresh that camera's thumbnail. GetInstance builds the window and keeps it in a static field,
 * which the static helpers RefreshUpdateThumbnailUI, GetCamControl and ReleaseCamControl use; the
 * Closed handler clears it. The constructor takes camera control when the camera server is
 * enabled, connected and permitted, and registers permission and config callbacks that the Closed
 * handler unregisters. The Update button goes through the IConfigUpdateController kept in a field,
 * which defaults to the window itself. A second window class only loads its markup for choosing a
 * camera to copy a schedule item to.
 */
namespace Viewer
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Xml;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Viewer.Interfaces;

    /// <summary>
    /// Update thumbnail dialog.
    /// </summary>
    public sealed partial class UpdateThumbnail : Window, IDisposable, IConfigRootParentWindow,
        IConfigUpdateController, IConfigChildWindow, IConfigUpdatingClient, IModalProperty
    {
        #region private fields

        /// <summary>
        /// Set by GetInstance and cleared in the Closed handler; every static method below acts on
        /// it, so GetInstance never yields more than one dialog at a time.
        /// </summary>
        private static UpdateThumbnail m_self;
        private string m_ssgId;
        private string m_camId;
        /// <summary>
        /// Combo box index captured before each repopulation; OnCmbPresetSelectionChange ignores a
        /// selection equal to it, so restoring the old selection does not resend SetPreset.
        /// </summary>
        private int m_prevSelectedIdx;
        /// <summary>
        /// Presets from the video manager at the last repopulation; also used to look up default
        /// preset names on non-English cultures.
        /// </summary>
        private Collection<VVM.PresetInfo> m_presetList;
        /// <summary>
        /// Ends the can't-get-control message; null until DisplayCantGetCameraControlMsg first
        /// runs.
        /// </summary>
        private ViewerComm.CMN.ViewerTimer m_timerMsgDisplay;
        /// <summary>
        /// Handed to ThumbnailMngr in Update just before the thumbnail request.
        /// </summary>
        private ThumbnailMngr.UpdateReceived m_updateReceived; //for Update button
        /// <summary>
        /// Created in the constructor before any other member uses it, and disposed in Dispose.
        /// </summary>
        private VideoWindowFrameworkElement m_vw;
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;
        /// <summary>
        /// Only stored and returned by TopMost; nothing in this class reads it.
        /// </summary>
        private IConfigChildWindow m_topMost;
        /// <summary>
        /// Defaults to this window in the constructor; SetRootParentWindow may replace it.
        /// </summary>
        private IConfigRootParentWindow m_rootParentWindow;
        /// <summary>
        /// OnUpdateClick calls through this; it defaults to this window unless
        /// SetConfigUpdatingClientController replaces it.
        /// </summary>
        private IConfigUpdateController m_configUpdateController;

        #endregion

        #region public properties

        /// <summary>
        /// Property to retrieve ssgID
        /// </summary>
        public string SsgId
        {
            get { return m_ssgId; }
        }

        /// <summary>
        /// Property to retrieve camID
        /// </summary>
        public string CamId
        {
            get { return m_camId; }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Implements IModalProperty.IsModal
        /// </summary>
        /// <returns>True if window should be modal</returns>
        bool IModalProperty.IsModal()
        {
            // Always true, so callers treat this dialog as modal.
            return true;
        }

        /// <summary>
        /// Initializes a new instance of the UpdateThumbnail class.  
        /// </summary>

        public UpdateThumbnail(string ssgId, string camId)
        {
            // The markup must load first because ShowVideoWindow reads controlGridVideo's size and
            // adds the video element to it.
            this.InitializeComponent();
            // Closed follows OnClosing, so clearing m_self, releasing control and unregistering
            // callbacks happen after the video has stopped.
            this.Closed += new EventHandler(UpdateThumbnailClosed);
            //assign the input Ssg and Camera ID to member variables
            m_ssgId = ssgId;
            m_camId = camId;
            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
            //show camera video
            this.ShowVideoWindow();

            // The slider callbacks are hooked before UpdateZoomSlider can make the slider visible.
            this.InitializeZoomSliderEventHandlers();

            // Control is only requested for a camera whose server is enabled and connected, and
            // the slider is set up only if HasCameraControl then shows control was actually
            // obtained.
            if (VCM.VCM_ConfigMngr.GetInstance().IsCamServerEnabled(m_ssgId, m_camId) &&
                VVM.VVM_VideoMngr.GetInstance().IsConnected(m_ssgId, m_camId))
            {
                if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId,
                    VCM.VCM_PermissionType.Control))
                {
                    VVM.VVM_VideoMngr.GetInstance().GetCameraControl25(this.m_ssgId, this.m_camId);
                }
                if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(this.m_ssgId, this.m_camId))
                {
                    this.UpdateZoomSlider();
                }
            }
            // Both fields are still null here, so the window always starts as its own root parent
            // and update controller.
            if (this.m_rootParentWindow == null || this.m_configUpdateController == null)
            {
                this.m_rootParentWindow = this;
                this.m_configUpdateController = this;
            }
            // Paired with the unregistrations in UpdateThumbnailClosed; both callbacks use m_vw,
            // which already exists at this point.
            VCM.VCM_ConfigMngr.GetInstance().RegisterForPermissions(ExecuteOnSettingsConflict);
            VCM.VCM_ConfigMngr.GetInstance().RegisterClient(OnConfigUpdateCb);
        }

        /// <summary>
        /// Initializes the events for ZoomSlider Events. 
        /// </summary>
        private void InitializeZoomSliderEventHandlers()
        {
            // Plain assignment replaces any earlier handler, so each slider callback reaches
            // exactly this window's method.
            this.controlZoomSlider.ValueChanged           = this.OnValueChanged;
            this.controlZoomSlider.ZoomInPressed          = this.OnZoomInPressed;
            this.controlZoomSlider.ZoomOutPressed         = this.OnZoomOutPressed;
            this.controlZoomSlider.ZoomStop               = this.OnStopCommand;
        }
        
        /// <summary>
        /// UpdateThumbnail's "Closed" event handler.  
        /// </summary>

        private void UpdateThumbnailClosed(object sender, EventArgs e)
        {
            // Clearing the singleton lets the next GetInstance build a fresh dialog and makes
            // HasInstance return false.
            if(m_self != null)
            {
                m_self = null;
            }

            // Control is released only while the server is enabled, the camera is connected and
            // this client still holds control; otherwise there is nothing to release.
            if (VCM.VCM_ConfigMngr.GetInstance().IsCamServerEnabled(m_ssgId, m_camId) &&
                VVM.VVM_VideoMngr.GetInstance().IsConnected(m_ssgId, m_camId))
            {
                if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId))
                {
                    VVM.VVM_VideoMngr.GetInstance().ReleaseCameraControl(m_ssgId, m_camId);
                }
            }

            VCM.VCM_ConfigMngr.GetInstance().UnregisterForPermissions(ExecuteOnSettingsConflict);
            VCM.VCM_ConfigMngr.GetInstance().UnregisterClient(OnConfigUpdateCb);
        }

        /// <summary>
        /// OnLostCameraControlElapsed.
        /// </summary> 
        private void OnLostCameraControlElapsed(Object sender, ElapsedEventArgs e)
        {
            // Queued on the video window's dispatcher in order because this is a timer callback:
            // the can't-control message is always hidden, and the no-permission message replaces
            // it only if live view permission is also gone.
            string strMessage = (string)Application.Current.FindResource("VWViewLiveVideoNoPermission");
            HideMessageDelegate hMsg  = new HideMessageDelegate(m_vw.HideMessage);
            ShowMessageDelegate sMsg = new ShowMessageDelegate(m_vw.DrawMessage);
            m_vw.Dispatcher.BeginInvoke(DispatcherPriority.Normal, hMsg);

            if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId,
                VCM.VCM_PermissionType.LiveViewing))
            {
                m_vw.Dispatcher.BeginInvoke(DispatcherPriority.Normal, sMsg, strMessage);
            }
        }
        
        /// <summary>
        /// Callback function registered with config manager for SSG query updates
        /// Unused parameters in the function are retained as part of the callback function signature
        /// registered with VCM.
        /// </summary>
        /// <param name="ssgId">ssg id</param>
        /// <param name="type">configmgr update type</param>
        private void OnConfigUpdateCb(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            // Every config update reaches the video window first; an ACTIVELIST update also closes
            // the dialog when the ViewerUIUtilities flag reports it was not opened from camera
            // properties.
            m_vw.VWConfigUpdate(ssgId, id, type);
            if (ViewerUIUtilities.IsUpdateDialogNotFromCamProperties && type == VCM.VCM_UpdateType.ACTIVELIST)
            {
                this.Close();
            }
        }
        
        /// <summary>
        /// called when camera object successfully created
        /// update PTZ control with proper info. 
        /// </summary>
        public static void RefreshUpdateThumbnailUI()
        {
            // Does nothing when no dialog is open. It runs from GetInstance only after m_self is
            // set, since inside the constructor m_self is still null, and again on permission
            // changes.
            if (m_self != null)
            {
                // With control and CONTROL_CAMERAS permission, Update is enabled, and presets are
                // offered only if the camera's current state, turned into settings XML, holds a
                // Preset element at any depth.
                if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_self.m_ssgId, m_self.m_camId) &&
                    VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_self.m_ssgId, m_self.m_camId,
                    VCM.VCM_PermissionType.Control))
                {
                    string strxml  = VVM.VVM_VideoMngr.GetInstance().GetCurrentState(m_self.m_ssgId, m_self.m_camId);
                    XmlDocument xml = CSM.CSM_CameraSettingsMngr.GetInstance().TransformToCameraSettingsInfo(m_self.m_ssgId, m_self.m_camId, strxml);
                    XmlNode xy      = xml.SelectSingleNode("descendant::Preset");
                    if (xy == null)
                    {
                        m_self.controlComboBoxPresetInfo.IsEnabled = false;
                    }
                    else
                    {
                        m_self.controlComboBoxPresetInfo.IsEnabled = true;
                    }
                    m_self.controlButtonUpdate.IsEnabled = true;
                }
                else
                {
                    // Without control, Update still works when live video started and the camera
                    // status passes CheckCamBasedOnStatusType, but presets stay disabled because
                    // SetPresetValue needs control.
                    VCM.VCM_CameraStatusType camStatusType = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(m_self.m_ssgId, m_self.m_camId);
                    if (m_self.m_vw.IsStartLiveVideoSuccessful &&
                        VCM.VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(camStatusType))
                    {
                        m_self.controlButtonUpdate.IsEnabled = true;
                    }
                    else
                    {
                        m_self.controlButtonUpdate.IsEnabled = false;
                    }
                    m_self.controlComboBoxPresetInfo.IsEnabled = false;
                }
                // m_self is already set here, so GetInstance returns it and builds no new window.
                GetInstance(m_self.m_ssgId, m_self.m_camId).UpdateZoomSlider();
            }
        }

        /// <summary>
        /// All boards either have permissions set or cleared, use this
        /// to generically handle permission changes.
        /// </summary>
        /// <param name="ssgId">ssg id</param>
        /// <param name="groupId">group id</param>
        /// <param name="keywords">keyword string</param>
        /// <param name="permissionType">permission keyword</param>
        /// <param name="updateType">update type</param>
        private void ExecuteOnSettingsConflict(string ssgId, string groupId, 
            Collection<string> keywords, string permissionType, 
            VCM.VCM_UpdateType updateType)
        {
            // Empty ids are ignored, as are events for another SSG or for a group other than the
            // one this client is connected to on this SSG.
            string pGrpId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(m_ssgId);

            // validate input with connected ssg/group id
            if (!String.IsNullOrEmpty(ssgId) && String.Equals(ssgId, m_ssgId) &&
                !String.IsNullOrEmpty(groupId) && String.Equals(groupId, pGrpId))
            {
                // Only live-view and camera-control changes matter: the video window adapts,
                // buttons and slider are re-evaluated, and then the operator is told. Other
                // permission types fall through unhandled.
                switch (permissionType)
                {
                    case "ViewLiveVideo":
                    case "ControlCameras":
                        m_vw.UpdateVideoWindowForPermissionChange(ssgId, permissionType, updateType);
                        UpdateThumbnail.RefreshUpdateThumbnailUI();
                        ViewerUIUtilities.DisplayPermissionChangedMessage(this);
                        break;
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets is the singleton instance of this UpdateThumbnail class.  
        /// </summary>
        public static UpdateThumbnail GetInstance(string ssgId, string camId)
        {
            // The first call builds the dialog for the given ids. Later calls return the open one
            // and ignore their arguments, even for another camera, until Closed clears m_self.
            if (m_self == null)
            {
                m_self = new UpdateThumbnail(ssgId, camId);
                // Runs after the assignment so the refresh finds m_self set.
                RefreshUpdateThumbnailUI();
            }
            return m_self;
        }
        
        /// <summary>
        /// If the Update dialog box is still open then this function will return true else
        /// it returns false.
        /// </summary>        
        public static bool HasInstance()
        {
            // True from GetInstance until the Closed handler clears m_self.
            if (m_self != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function gets a new instance of the Video window and adds it to the grid
        /// </summary>
        private void ShowVideoWindow()
        {
            // Sized from the 320 by 240 grid declared in the markup, then stretched to fill it.
            m_vw = new VideoWindowFrameworkElement(m_ssgId, m_camId,
                controlGridVideo.Width, controlGridVideo.Height, false, false, false);
            m_vw.VerticalAlignment   = VerticalAlignment.Stretch;
            m_vw.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_vw.Resolution          = VVM.VWResolutionType.VWA_NORMAL;

            controlGridVideo.Children.Add(m_vw);
        }

        /// <summary>
        /// Set callback function for Ok button usage.  
        /// </summary>
        public void SetUpdateReceivedCallBack(ThumbnailMngr.UpdateReceived updateReceive)
        {
            m_updateReceived = updateReceive;
        }

        /// <summary>
        /// Update button click event handler
        /// </summary>
        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            // The click is routed through the controller so a replaced controller decides how
            // Update runs; the default controller, this window, calls Update directly.
            if (this.m_configUpdateController != null)
			{
				this.m_configUpdateController.UpdateEventCallback(this, null);
			}
        }

        /// <summary>
        /// Dispose camera capture thread and timer resource.  
        /// </summary>
        public void Dispose()
        {
            // The timer exists only after a can't-control message was shown.
            if(m_timerMsgDisplay != null)
            {
                m_timerMsgDisplay.Dispose();
            }

            // m_vw is created in the constructor, so it is never null here.
            m_vw.Dispose();
        }
        
        /// <summary>
        /// OnCmbPresetSelectionChange - call sequence for set preset.
        /// </summary>
        private void OnCmbPresetSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the placeholder item and is never sent. An index equal to
            // m_prevSelectedIdx is the selection restored by InitializePresetsComboBox, not a new
            // choice.
            if((controlComboBoxPresetInfo.SelectedIndex != m_prevSelectedIdx) && (controlComboBoxPresetInfo.SelectedIndex > 0))
            {
                ComboBoxItem selItem = controlComboBoxPresetInfo.SelectedItem as ComboBoxItem;
                if (selItem != null && selItem.Tag != null && selItem.HasContent == true)
                {
                    // preset id value
                    string value = selItem.Tag.ToString();
                    // preset name
                    string name = selItem.Content.ToString();
                    // On English cultures the shown name is sent. Otherwise the shown name may be
                    // a JapName, so the default name for this value is looked up in m_presetList.
                    if (m_camSettingsMngr.IsEnglishCultureInfo())
                    {
                        this.SetPresetValue(value, name);
                    }
                    else
                    {
                        name = m_camSettingsMngr.GetDefaultPresetName(m_presetList, value);
                        this.SetPresetValue(value, name);
                    }
                }
            }
        }

        /// <summary>
        /// Set command line for set PTZ speed.
        /// </summary>
        private void SendPTZSpeedValue(string panTiltSpeed, string zoomSpeed)
        {
            // Both speeds are required. Each becomes a STANDBY command string with the speed
            // appended to its keyword, e.g. a panTiltSpeed of "5" gives "AdjustPTSpeed5".
            if (!string.IsNullOrEmpty(panTiltSpeed) && !string.IsNullOrEmpty(zoomSpeed))
            {
                CSM.CSM_CameraSettingsMngr settingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
                settingsMngr.SetCommandString(m_ssgId, m_camId, VCM.VCM_RecordingMode.STANDBY, string.Empty, "AdjustPTSpeed" + panTiltSpeed);
                settingsMngr.SetCommandString(m_ssgId, m_camId, VCM.VCM_RecordingMode.STANDBY, string.Empty, "AdjustZoomSpeed" + zoomSpeed);
            }
        }

        /// <summary>
        /// Set command line for set preset.
        /// </summary>
        private void SetPresetValue(string presetIndex, string presetName)
        {
            // Presets are applied only while this client holds camera control; otherwise the
            // selection sends nothing.
            if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId))
            {
                m_camSettingsMngr.SetValue(m_ssgId, m_camId, VCM.VCM_RecordingMode.STANDBY,
                        string.Empty, "SetPreset", presetIndex, presetName);
            }
        }

        /// <summary>
        /// Handle the zoom control value changed event.
        /// </summary>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // A slider value equal to the camera's current zoom, such as one copied in by
            // UpdateZoomValue, issues no command. A zoom that is sent also resets the camera
            // preset through CameraControl.
            double settingZoom = this.controlZoomSlider.ZoomValue;
            VVM.ZoomSettings zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);

            if (settingZoom != zoomSettings.CurrentZoom)
            {
                CSM.CSM_CameraSettingsMngr.GetInstance().SetZoom(m_ssgId, m_camId, settingZoom);
                CameraControl.ResetCameraPreset();
            }
        }

        /// <summary>
        /// Update the Zoom control with current value.
        /// </summary> 
        public void UpdateZoomValue()
        {
            // Moves only the slider's value; its bounds come from UpdateZoomSlider.
            VVM.ZoomSettings zoomSetting = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);
            this.controlZoomSlider.ZoomValue = zoomSetting.CurrentZoom;
        }

        /// <summary>
        /// Set the ZoomSlider's bound parameters.  
        /// </summary> 
        public void UpdateZoomSlider()
        {
            VVM.ZoomSettings zoomSetting = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);

            // The bounds are applied before visibility is chosen, so they are set even when the
            // slider stays hidden.
            this.controlZoomSlider.SetZoomSliderProperties(zoomSetting.ZoomRestMin, zoomSetting.ZoomRestMax, zoomSetting.ZoomLimitMin,
                 zoomSetting.ZoomLimitMax, zoomSetting.CurrentZoom,
                 zoomSetting.DigitalZoomBoundary, zoomSetting.DigitalZoom, zoomSetting.SmartDigitalZoomBoundary, zoomSetting.SmartDigitalZoom);

            //Update the visibility of zoom slider based on zoom support
            if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId))
            {
                // Equal rest limits mean the camera has no zoom range, e.g. min 0 and max 0, so
                // the slider is hidden; it is also hidden whenever this client lacks control.
                if (zoomSetting.ZoomRestMin == zoomSetting.ZoomRestMax)
                {
                    controlZoomSlider.Visibility = Visibility.Collapsed;
                }
                else
                {
                    controlZoomSlider.Visibility = Visibility.Visible;
                }
            }
            else
            {
                controlZoomSlider.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// public - Get the camera control if window is open and the user has permissions
        /// </summary>
        public static void GetCamControl()
        {
            // m_self is used here without a null check, so callers must only call this while a
            // dialog exists.
            if (m_self.IsVisible)
            {
                if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_self.m_ssgId, m_self.m_camId,
                    VCM.VCM_PermissionType.Control))
                {
                    VVM.VVM_VideoMngr.GetInstance().GetCameraControl25(m_self.m_ssgId, m_self.m_camId);
                }
            }
        }

        /// <summary>
        /// public - Release the camera control if window is open and the user can't get camera control
        /// </summary>
        public static void ReleaseCamControl()
        {
            // Control is released only when the dialog is open and visible and its operator has
            // lost CONTROL_CAMERAS permission; while permission remains, control is kept.
            if (m_self != null)
            {
                if (m_self.IsVisible)
                {
                    // release the camera control from this window
                    if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_self.m_ssgId, m_self.m_camId, 
                        VCM.VCM_PermissionType.Control))
                    {
                        VVM.VVM_VideoMngr.GetInstance().ReleaseCameraControl(m_self.m_ssgId, m_self.m_camId);
                    }
                }
            }
        }

        /// <summary>
        /// OnCmbPresetDropDownOpenedClosed
        /// populate preset combo box
        /// </summary>
        private void OnCmbPresetDropDownOpenedClosed(object sender, EventArgs e)
        {
            // Repopulating on both open and close picks up preset changes, and the selection is
            // kept when it still matches.
            InitializePresetsComboBox();
        }

        /// <summary>
        /// Handle the Zoom In Click event.
        /// </summary>
        private void OnZoomInPressed(object sender, RoutedEventArgs e)
        {
            // Zoom in and zoom out are paired with the Stop that OnStopCommand sends, and both
            // reset the camera preset.
            VVM.VVM_VideoMngr.GetInstance().Tele(this.m_ssgId, this.m_camId);
            CameraControl.ResetCameraPreset();
        }

        /// <summary>
        /// Handle the Zoom Out Click event.
        /// </summary>
        private void OnZoomOutPressed(object sender, RoutedEventArgs e)
        {
            VVM.VVM_VideoMngr.GetInstance().Wide(this.m_ssgId, this.m_camId);
            CameraControl.ResetCameraPreset();
        }

        /// <summary>
        /// Handle the Zoom Stop Click event.
        /// </summary>
        private void OnStopCommand(object sender, RoutedEventArgs e)
        {
            VVM.VVM_VideoMngr.GetInstance().Stop(this.m_ssgId, this.m_camId);
        }

        /// <summary>
        /// OnClosing.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Video stops and callbacks are unregistered before the camera object is dropped.
            // Cancel leaves DialogResult false and other closes leave it null, so the object is
            // disconnected. After Update, DialogResult is true and only Update's own disconnect
            // applies, which happens only when the request succeeded.
            m_vw.StopLiveVideo();
            m_vw.UnregisterCallbacks();
            if (!this.DialogResult.HasValue || this.DialogResult.Value == false)
            {
                VVM.VVM_VideoMngr.GetInstance().DisconnectCameraObject(m_ssgId, m_camId);
            }
            Dispose();
        }

        /// <summary>
        /// The OnMouseWheel function adjusts the zoom slider control. This is to simulate
        /// scrolling with the mouse wheel , even when the zoom slider control does not have focus
        /// </summary>
        /// <param name="sender">ViewerApp</param>
        /// <param name="e">MouseWheelEventArgs</param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The slider handles the wheel first, then its value is replaced by AdjustZoomLevel's
            // result. Handled stops the event from reaching other elements.
            this.controlZoomSlider.OnMouseWheel(this.controlZoomSlider, e);
            this.controlZoomSlider.SliderControl.Value = ViewerUIUtilities.AdjustZoomLevel(
                this.controlZoomSlider.SliderControl, e);
            e.Handled = true;
        }

        /// <summary>
        /// Constructs and initializes the contents of the ComboBox 
        /// </summary>
        private void InitializePresetsComboBox()
        {
            // Index and text are saved before clearing so the old choice can be restored if it is
            // still present.
            m_prevSelectedIdx = controlComboBoxPresetInfo.SelectedIndex;
            string prevSelText = controlComboBoxPresetInfo.Text;
            // Query manager for content
            m_presetList = VVM.VVM_VideoMngr.GetInstance().GetPresetInfo(m_ssgId, m_camId);

            // The SelectionChanged raised here carries index -1, which OnCmbPresetSelectionChange
            // ignores.
            controlComboBoxPresetInfo.SelectedIndex = -1;
            
            // Clear items except the first item which is "Select an item" 
            while (!(m_self.controlComboBoxPresetInfo.Items.Count == 1))
            {
                // Items are removed from the end until only the placeholder remains, and
                // exceptions from a removal are ignored.
                try
                {
                    m_self.controlComboBoxPresetInfo.Items.RemoveAt(m_self.controlComboBoxPresetInfo.Items.Count - 1);
                }
                catch
                {                    
                }
            }

            bool isEnglish = CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo();
            ComboBoxItem item;
            string nameValue;
            bool selectionFound = false;

            //create combobox contents
            if (m_presetList != null && m_presetList.Count > 0)
            {
                // Each item shows EngName on English cultures. On other cultures it shows JapName,
                // falling back to EngName when JapName is empty. The tag holds PresetID.
                foreach (VVM.PresetInfo prst in m_presetList)
                {
                    item = new ComboBoxItem();
                    nameValue = String.Empty;

                    if (isEnglish)
                    {
                        nameValue = prst.EngName;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(prst.JapName))
                        {
                            nameValue = prst.EngName;
                        }
                        else
                        {
                            nameValue = prst.JapName;
                        }
                    }
                    item.Content = nameValue;
                    item.Tag = prst.PresetID;

                    m_self.controlComboBoxPresetInfo.Items.Add(item);
                }

                // The old index is restored only if it still exists with unchanged text. E.g. with
                // old index 2 showing "Gate" and a new item 2 also showing "Gate", it is kept; if
                // only one preset remains, the last index is 1, so the placeholder is selected.
                if (!((controlComboBoxPresetInfo.Items.Count - 1) < m_prevSelectedIdx) &&
                    controlComboBoxPresetInfo.Items.GetItemAt(m_prevSelectedIdx) != null)
                {
                    item = controlComboBoxPresetInfo.Items.GetItemAt(m_prevSelectedIdx) as ComboBoxItem;
                    if (object.Equals(item.Content, prevSelText))
                    {
                        selectionFound = true;
                    }
                }
            }
            if (!selectionFound)
            {
                controlComboBoxPresetInfo.SelectedIndex = 0;
            }
            else
            {
                // This index equals m_prevSelectedIdx, so the SelectionChanged it raises does not
                // resend the preset.
                controlComboBoxPresetInfo.SelectedIndex = m_prevSelectedIdx;
            }
        }

        /// <summary>
        /// Implements the IConfigUpdateController method from the IConfigUpdateController Interface
        /// </summary>
        /// <param name="sender">Object initiating call</param>
        /// <param name="e">EventArgs, null</param>
        /// <returns></returns>
        bool IConfigUpdateController.UpdateEventCallback(object sender, EventArgs e)
        {
            // The default controller treats the sender as an IConfigUpdatingClient, here this
            // window, and returns its Update result.
            IConfigUpdatingClient source = sender as IConfigUpdatingClient;
            return source.Update();
        }

        #region IConfigChildWindow Members

        /// <summary>
        /// Gets and sets the reference to the top most child window
        /// </summary>
        public IConfigChildWindow TopMost
        {
            get
            {
                return this.m_topMost;
            }
            set
            {
                this.m_topMost = value;
            }
        }
        #endregion IConfigChildWindow

        #region IConfigUpdatingClient Members
        /// <summary>
        /// Implements IConfigUpdatingClient.Update base on Ok button
        /// </summary>
        public bool Update()
        {
            // The callback is handed over before the request. The camera object is disconnected
            // only if the request succeeds, and setting DialogResult closes the modal window in
            // either case.
            ThumbnailMngr.GetInstance().SetUpdateDialogCallBack(m_updateReceived);
            if (ThumbnailMngr.GetInstance().UpdateThumbnail(m_ssgId, m_camId))
            {
                VVM.VVM_VideoMngr.GetInstance().DisconnectCameraObject(m_ssgId, m_camId);
            }
            this.DialogResult = true;
            return true;
        }

        /// <summary>
        /// Implements IConfigUpdatingClient.SetConfigUpdatingClientController
        /// </summary>
        /// <param name="value">IConfigUpdateController</param>
        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            // Replaces the default set in the constructor; OnUpdateClick then goes through the new
            // controller.
            this.m_configUpdateController = value;
        }
        #endregion IConfigUpdatingClient

        #region IConfigRootParentWindow Members
        /// <summary>
        /// Implements IConfigRootParentWindow.SetRootParentWindow
        /// </summary>
        /// <param name="value">IConfigRootParentWindow</param>
        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            // Only stored; the constructor's default is this window.
            this.m_rootParentWindow = value;
        }
        #endregion IConfigRootParentWindow

        /// <summary>
        /// Draw Can't Get Control message
        /// </summary>
        public void DisplayCantGetCameraControlMsg()
        {
            m_vw.DrawMessage((string)Application.Current.FindResource("VWCantGetCameraControl"));
            // display message only for 3 seconds
            if (m_timerMsgDisplay != null)
            {
                // Any earlier timer is stopped and replaced, so only the latest message's timer
                // runs OnLostCameraControlElapsed.
                m_timerMsgDisplay.Stop();
            }
            m_timerMsgDisplay = new ViewerComm.CMN.ViewerTimer(3000);
            m_timerMsgDisplay.SetElapsedEventHandler(OnLostCameraControlElapsed);
            m_timerMsgDisplay.Start();
        }

        /// <summary>
        /// Invoked when an unhandled System.Windows.ContentRendered attached event reaches an element in its route that is derived from this class
        /// </summary>
        /// <param name="sender">Object initiating call</param>
        /// <param name="e">EventArgs</param>
        private void OnContentRendered(object sender, EventArgs e)
        {
           // Once content is first shown, an operator without CONTROL_CAMERAS permission on a
           // connected camera sees the can't-get-control message.
           if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control)
                && VVM.VVM_VideoMngr.GetInstance().IsConnected(m_ssgId, m_camId))
            {
                DisplayCantGetCameraControlMsg();
            }
        }
        #endregion

        #region DelegateMethods     
        //delegate for HideMessage and ShowMessage methods.
        private delegate void HideMessageDelegate();
        /// <summary>
        /// Typed delegates let the video window's message methods be queued with
        /// Dispatcher.BeginInvoke, which takes a Delegate.
        /// </summary>
        private delegate void ShowMessageDelegate(string message);
        #endregion
    }

    /// <summary>
    /// A modal popup to select the camera a schedule item is duplicated to
    /// </summary>
    public sealed partial class DuplicateScheduleItem : Window
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the DuplicateScheduleItem class.  
        /// </summary>
        public DuplicateScheduleItem()
        {
            // Loads the markup: a prompt, a camera combo box with one item preselected, and OK and
            // Cancel buttons whose default and cancel roles come from IsDefault and IsCancel.
            this.InitializeComponent();
        }
        #endregion
    }
}
