// The camera control window (Window > Camera Control, Ctrl+O, the toolbar button and the video window's
// "Get control"): a single shared dialog that drives the camera of the one selected video window. It
// asks for camera control (VVM), pans/tilts/zooms through the camera settings manager (CSM), moves to a
// preset (CameraSettingsTabs.SetCameraSettingsValue "SetPreset") and sets the PTZ mode the video windows
// use for mouse control (LayoutUIMngr.ControlMode, kept in the init settings under CameraControl).
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace Viewer
{
    public sealed partial class CameraControl : Window
    {
        /// <summary>
        /// The one shared window handed out by GetInstance; OnClosed clears it, so the next
        /// GetInstance call builds a new window.
        /// </summary>
        private static CameraControl m_self;
        /// <summary>
        /// Static so it can be queried after the window is gone; OnClosing sets it and it is
        /// cleared only once the window becomes visible again.
        /// </summary>
        private static bool m_isCamControlClosed;

        /// <summary>
        /// Together with m_camId this names the controlled camera; an empty value means none, and
        /// each command checks it first, directly or through CanOperate.
        /// </summary>
        private string m_ssgId = string.Empty;
        private string m_camId = string.Empty;
        /// <summary>
        /// Set while code itself changes the preset list or the mode buttons, so their handlers
        /// ignore those changes and send no command and save no setting.
        /// </summary>
        private bool m_isUpdating;
        /// <summary>
        /// Last value the shared closing-type callback passed to CloseType; OnClosed hands it to
        /// UpdateSharedDialogInfo.
        /// </summary>
        private bool m_closeType;
        /// <summary>
        /// True while a held direction or zoom button is moving the camera, so StopMove sends a
        /// stop only after a move started, and only once.
        /// </summary>
        private bool m_isMoving;
        private LayoutUIMngr.PTZControlMode m_ptzControlMode = LayoutUIMngr.PTZControlMode.DragtoMove;

        private CameraControl()
        {
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.CameraControl);
            // Lets the main window report how it is closing; OnClosed unregisters this callback.
            ViewerUIUtilities.GetClosingTypeOfMW = new ViewerUIUtilities.GetClosingType(CloseType);

            controlZoomSlider.ShowZoomButtons(true, true);
            // Zoom runs while a zoom button is held: it starts on press and stops when the button
            // loses the mouse on release (ZoomStop).
            controlZoomSlider.controlButtonZoomIn.ClickMode = ClickMode.Press;
            controlZoomSlider.controlButtonZoomOut.ClickMode = ClickMode.Press;
            controlZoomSlider.ValueChanged = OnZoomValueChanged;
            controlZoomSlider.ZoomInPressed = (s, e) => StartMove("tele");
            controlZoomSlider.ZoomOutPressed = (s, e) => StartMove("wide");
            controlZoomSlider.ZoomStop = (s, e) => StopMove();
            // A direction button starts a move on press and stops on release or when the mouse
            // leaves it, so dragging off a held button also stops the camera.
            foreach (UIElement child in controlUniformGridDirections.Children)
            {
                child.PreviewMouseLeftButtonDown += OnDirectionPressed;
                child.PreviewMouseLeftButtonUp += OnDirectionReleased;
                child.MouseLeave += OnDirectionReleased;
            }

            string mode = string.Empty;
            InitSettingsDataProvider.GetElementValue(GetSettingsNode(), UIConstants.PTZControlMode, ref mode);
            m_isUpdating = true;
            (mode == UIConstants.AreaZoomString ? controlRadioButtonAreaZoom : controlRadioButtonDragToMove).IsChecked = true;
            m_isUpdating = false;
            ApplyPTZControlMode();
            DisableCameraCtrl();
        }

        /// <summary>
        /// Restores saved placement: a zero or negative size keeps the XAML size, and a minimized
        /// state reopens as Normal.
        /// </summary>
        private CameraControl(Size size, double top, double left, WindowState state) : this()
        {
            if (size.Width > 0 && size.Height > 0)
            {
                Width = size.Width;
                Height = size.Height;
            }
            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = top;
            Left = left;
            WindowState = state == WindowState.Minimized ? WindowState.Normal : state;
        }

        #region Shared access

        public static CameraControl GetInstance()
        {
            return m_self ?? (m_self = new CameraControl());
        }

        /// <summary>
        /// When the window already exists this overload ignores its size and position arguments.
        /// </summary>
        public static CameraControl GetInstance(Size size, double top, double left, WindowState state)
        {
            return m_self ?? (m_self = new CameraControl(size, top, left, state));
        }

        public static bool HasInstance()
        {
            return m_self != null;
        }

        /// <summary>True once the window was closed or is closing, until it is shown again.</summary>
        public static bool IsCamControlClosed
        {
            get { return m_isCamControlClosed; }
        }

        /// <summary>The mode the video windows use for mouse PTZ.</summary>
        public LayoutUIMngr.PTZControlMode PTZControlMode
        {
            get { return m_ptzControlMode; }
        }

        /// <summary>Shows the state of the camera in the video window selected alone.</summary>
        public static void UpdateCamControlUI(string camId, string ssgId)
        {
            // Does nothing before the window exists; a null id becomes empty, which UpdateUI
            // treats as no camera.
            if (m_self != null)
            {
                m_self.UpdateUI(camId ?? string.Empty, ssgId ?? string.Empty);
            }
        }

        /// <summary>The camera was moved by other means, so no preset is shown as current.</summary>
        public static void ResetCameraPreset()
        {
            // Selects the "no preset" item with m_isUpdating set, so OnPresetSelectionChanged does
            // not send a preset command.
            if (m_self != null && m_self.controlComboBoxPreset.Items.Count > 0)
            {
                m_self.m_isUpdating = true;
                m_self.controlComboBoxPreset.SelectedIndex = 0;
                m_self.m_isUpdating = false;
            }
        }

        public static void EnableGetControl(bool enable)
        {
            if (m_self != null)
            {
                m_self.controlButtonGetControl.IsEnabled = enable;
            }
        }

        /// <summary>No single camera to control: every control is disabled.</summary>
        public void DisableCameraCtrl()
        {
            // Clearing the ids makes CanOperate false, so any command that arrives later is
            // ignored as well.
            m_ssgId = string.Empty;
            m_camId = string.Empty;
            controlButtonGetControl.IsEnabled = false;
            controlUniformGridDirections.IsEnabled = false;
            FillPresets(null);
            controlComboBoxPreset.IsEnabled = false;
            controlZoomSlider.Visibility = Visibility.Collapsed;
        }

        /// <summary>Shows the zoom slider of the current camera when it zooms and is under this client's control.</summary>
        public void UpdateZoomSlider(bool show)
        {
            VVM.VVM_VideoMngr videoMngr = VVM.VVM_VideoMngr.GetInstance();
            if (!show || !CanOperate() || !videoMngr.IsZoomSupported(m_ssgId, m_camId))
            {
                controlZoomSlider.Visibility = Visibility.Collapsed;
                return;
            }

            VVM.ZoomSettings zoom = videoMngr.GetZoomSettings(m_ssgId, m_camId);
            controlZoomSlider.SetZoomSliderProperties(zoom.ZoomRestMin, zoom.ZoomRestMax, zoom.ZoomLimitMin, zoom.ZoomLimitMax,
                zoom.CurrentZoom, zoom.DigitalZoomBoundary, zoom.DigitalZoom, zoom.SmartDigitalZoomBoundary, zoom.SmartDigitalZoom);
            // Also hidden when the rest range is empty (ZoomRestMin equal to ZoomRestMax), since
            // there is no range to slide through.
            controlZoomSlider.Visibility = zoom.ZoomRestMin == zoom.ZoomRestMax ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion

        private void UpdateUI(string camId, string ssgId)
        {
            // Compared before the ids are overwritten; a change of camera forces the preset list
            // to be rebuilt.
            bool cameraChanged = camId != m_camId || ssgId != m_ssgId;
            m_camId = camId;
            m_ssgId = ssgId;
            if (camId.Length == 0 || ssgId.Length == 0)
            {
                DisableCameraCtrl();
                return;
            }

            VVM.VVM_VideoMngr videoMngr = VVM.VVM_VideoMngr.GetInstance();
            bool hasPermission = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.Control);
            bool hasControl = videoMngr.HasCameraControl(ssgId, camId);
            // Get Control is offered only with Control permission while control is not yet held,
            // and never for a camera that IsAxisCameraModel reports.
            controlButtonGetControl.IsEnabled = hasPermission && !hasControl && !videoMngr.IsAxisCameraModel(ssgId, camId);
            controlUniformGridDirections.IsEnabled = CanOperate() &&
                (videoMngr.IsPanSupported(ssgId, camId) || videoMngr.IsTiltSupported(ssgId, camId));
            // Presets are fetched again on a camera change or while only the placeholder is listed
            // (for example, right after control is gained); other updates keep the current
            // selection.
            if (cameraChanged || controlComboBoxPreset.Items.Count <= 1)
            {
                FillPresets(CanOperate() ? videoMngr.GetPresetInfo(ssgId, camId) : null);
            }
            // More than one item, because item 0 is always the placeholder.
            controlComboBoxPreset.IsEnabled = CanOperate() && controlComboBoxPreset.Items.Count > 1;
        }

        /// <summary>Commands need Control permission and camera control held by this client.</summary>
        private bool CanOperate()
        {
            // Checked afresh on each call, so a loss of permission or control takes effect on the
            // next command.
            return m_ssgId.Length > 0 && m_camId.Length > 0 &&
                   VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) &&
                   VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId);
        }

        /// <summary>Item 0 is the "no preset" entry; each preset item holds its PresetInfo.</summary>
        private void FillPresets(Collection<VVM.PresetInfo> presets)
        {
            m_isUpdating = true;
            controlComboBoxPreset.Items.Clear();
            controlComboBoxPreset.Items.Add(new ComboBoxItem { Content = Application.Current.FindResource("controlComboBoxItemSelectPreset") });
            bool isEnglish = CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo();
            if (presets != null)
            {
                foreach (VVM.PresetInfo preset in presets)
                {
                    // An English culture, or a preset without a Japanese name, shows the English
                    // name.
                    string name = isEnglish || string.IsNullOrEmpty(preset.JapName) ? preset.EngName : preset.JapName;
                    controlComboBoxPreset.Items.Add(new ComboBoxItem { Content = name, Tag = preset });
                }
            }
            controlComboBoxPreset.SelectedIndex = 0;
            m_isUpdating = false;
        }

        #region Handlers

        private void OnGetControlClick(object sender, RoutedEventArgs e)
        {
            if (m_ssgId.Length == 0 || VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_ssgId, m_camId))
            {
                return;
            }

            // The video window shows "getting control" until the first frame under control arrives;
            // its status handler then calls UpdateCamControlUI.
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            if (mainWindow != null)
            {
                mainWindow.LytUIMngr.NotifyVWDisplayMessage(m_ssgId, m_camId);
            }
            VVM.VVM_VideoMngr.GetInstance().GetCameraControl(m_ssgId, m_camId);
            // Disabled at once so repeated clicks send no second request; a later UpdateUI sets it
            // again from the camera state.
            controlButtonGetControl.IsEnabled = false;
        }

        private void OnDirectionPressed(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if (button != null && button.IsEnabled)
            {
                // The button's Tag holds the direction string passed on to the settings manager.
                StartMove((string)button.Tag);
            }
        }

        private void OnDirectionReleased(object sender, MouseEventArgs e)
        {
            StopMove();
        }

        /// <summary>Starts a continuous move; pan/tilt at speed 2, zoom at 0 when the camera's zoom speed is Slow.</summary>
        private void StartMove(string direction)
        {
            if (!CanOperate())
            {
                return;
            }

            // For example, zoom in on a camera whose zoom speed is "Slow" sends "tele" at speed
            // "0"; pan and tilt always use "2".
            string speed = "2";
            if ((direction == "tele" || direction == "wide") &&
                string.Equals(VCM.VCM_ConfigMngr.GetInstance().GetZoomSpeed(m_ssgId, m_camId, false), "Slow"))
            {
                speed = "0";
            }
            CSM.CSM_CameraSettingsMngr.GetInstance().SetDirectionAndSpeed(m_ssgId, m_camId, "100", "100", speed, direction, false);
            // The centre button gets no stop, so m_isMoving stays false; any move makes the shown
            // preset no longer current.
            m_isMoving = direction != "centre";
            ResetCameraPreset();
        }

        /// <summary>Ends the move started by a held button (the centre button moves once and needs no stop).</summary>
        private void StopMove()
        {
            if (m_isMoving && m_ssgId.Length > 0)
            {
                m_isMoving = false;
                CSM.CSM_CameraSettingsMngr.GetInstance().StopPTZOperation(m_ssgId, m_camId);
            }
        }

        private void OnZoomValueChanged(object sender, RoutedEventArgs e)
        {
            if (!CanOperate())
            {
                return;
            }

            double zoom = controlZoomSlider.ZoomValue;
            // Only a value different from the camera's current zoom is sent, so setting the slider
            // to the current zoom sends nothing; the preset is reset either way.
            if (zoom != VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId).CurrentZoom)
            {
                CSM.CSM_CameraSettingsMngr.GetInstance().SetZoom(m_ssgId, m_camId, zoom);
            }
            ResetCameraPreset();
        }

        /// <summary>Moves the camera to the chosen preset, as the video window's preset menu does.</summary>
        private void OnPresetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = controlComboBoxPreset.SelectedItem as ComboBoxItem;
            VVM.PresetInfo preset = item == null ? null : item.Tag as VVM.PresetInfo;
            // Skips the placeholder item (it has no Tag) and selections made while m_isUpdating is
            // set by FillPresets or ResetCameraPreset.
            if (m_isUpdating || preset == null || !CanOperate())
            {
                return;
            }

            CSM.CSM_CameraSettingsMngr camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
            // When this check is false, fast pan/tilt and zoom speeds are sent before the preset
            // command.
            if (!camSettingsMngr.HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.None))
            {
                camSettingsMngr.SetCommandString(m_ssgId, m_camId, VCM.VCM_RecordingMode.Live, string.Empty, "AdjustPTSpeedFast", true);
                camSettingsMngr.SetCommandString(m_ssgId, m_camId, VCM.VCM_RecordingMode.Live, string.Empty, "AdjustZoomSpeedFast", true);
            }
            CameraSettingsTabs.SetCameraSettingsValue(m_ssgId, m_camId, VCM.VCM_RecordingMode.Live, string.Empty,
                "SetPreset", preset.PresetID, preset.EngName);
        }

        private void OnPTZControlModeChecked(object sender, RoutedEventArgs e)
        {
            if (m_isUpdating)
            {
                return;
            }

            ApplyPTZControlMode();
            // Saved under the shared dialog's settings node, which the constructor reads the next
            // time the window opens.
            XmlNode node = GetSettingsNode();
            if (node != null)
            {
                InitSettingsDataProvider.SetElementValue(ref node, UIConstants.PTZControlMode,
                    m_ptzControlMode == LayoutUIMngr.PTZControlMode.AreaZoom ? UIConstants.AreaZoomString : UIConstants.DragToMoveString);
            }
        }

        /// <summary>Every main window's layout manager takes the chosen mode.</summary>
        private void ApplyPTZControlMode()
        {
            // An unchecked or null area zoom button means drag to move.
            m_ptzControlMode = controlRadioButtonAreaZoom.IsChecked == true
                ? LayoutUIMngr.PTZControlMode.AreaZoom : LayoutUIMngr.PTZControlMode.DragtoMove;
            // If the delegate is unset, no main window is updated.
            ReadOnlyCollection<MainWindow> mainWindows = ViewerUIUtilities.GetAllMainWindows?.Invoke();
            if (mainWindows != null)
            {
                foreach (MainWindow mainWindow in mainWindows)
                {
                    mainWindow.LytUIMngr.ControlMode = m_ptzControlMode;
                }
            }
        }

        private static XmlNode GetSettingsNode()
        {
            XmlNode node = null;
            InitSettingsDataProvider.GetInstance().GetSharedDialog(ViewerWindows.CameraControl, ref node);
            return node;
        }

        private void CloseType(bool close)
        {
            m_closeType = close;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                m_isCamControlClosed = false;
            }
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_isCamControlClosed = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            ViewerUIUtilities.UnsetClosingTypeOfMW(CloseType);
            // Records the window's placement together with the closing type that CloseType
            // received.
            ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.CameraControl, m_closeType);
            // Clearing the instance lets GetInstance create a fresh window, because a closed WPF
            // window cannot be shown again.
            m_self = null;
        }

        #endregion
    }
}
