/*
 * Lets the operator pick one of a camera's presets and set pan/tilt speed, zoom speed and pause on
 * sliders, then exposes the choices as read-only properties. Both constructors fill the preset
 * combo box from the video manager and disable the pan/tilt slider when the camera lacks either
 * pan or tilt. The combo box is rebuilt whenever its drop-down opens or closes, and the earlier
 * selection is restored when it still fits. The output properties are set only in OnOkClick, just
 * before DialogResult becomes true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Viewer
{
    using System;
    using Viewer.Interfaces;

    ///
    /// Represents the "Add Custom Preset Tour" dialog used to specify the camera preset
    /// string and timing of a preset tour.
    ///	
    public sealed partial class AddPresetTour : Window
    {
        #region Declarations

        private string m_ssgId;
        private string m_camId;
        private string m_presetId;
        private string m_presetName;
        private int m_presetIndex;
        private int m_panTiltSpeed;
        private int m_zoomSpeed;
        private int m_pauseDuration;
        /// <summary>
        /// Parallel to the combo box items: item i is built from element i, which OnOkClick relies
        /// on to map the selected index back to a PresetID.
        /// </summary>
        private Collection<VVM.PresetInfo> m_presetInfoList;
        /// <summary>
        /// Index and text of the selection, saved before each rebuild; they start as 0 and null.
        /// </summary>
        private int m_PrevSelectedIdx;
        private string m_PrevSelectedValue;
        private VVM.VVM_VideoMngr m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
        #endregion


        #region Public Accessors

        public string PresetId { get { return m_presetId; } }
        public string PresetName { get { return m_presetName; } }
        public int PresetIndex { get { return m_presetIndex; } }
        public int PanTiltSpeed { get { return m_panTiltSpeed; } }
        public int ZoomSpeed { get { return m_zoomSpeed; } }
        public int PauseDuration { get { return m_pauseDuration; } }

        #endregion

        #region Constructors

        ///
        /// Constructor specifying the SSG Id and Camera Id
        /// used for initializing the UI Controls
        ///
        /// SSG ID of the selected camera
        /// Camera ID of the selected camera
        public AddPresetTour(string ssgId, string camId)
        {
            InitializeComponent();
            m_ssgId = ssgId;
            m_camId = camId;
            // An empty name means no preset is requested, so the remembered entry or the first
            // entry is selected.
            InitializePresetComboBox(string.Empty);

            bool bHasPan  = m_videoMngr.IsPanSupported(ssgId, camId);
            bool bHasTilt = m_videoMngr.IsTiltSupported(ssgId, camId);

            if ( !bHasPan || !bHasTilt )
            {
                controlSliderSpeedPT.IsEnabled = false;
                // Assigning Content directly replaces the label's binding to the slider value, so
                // it keeps showing 0 instead of following the slider; the lower range label also
                // changes from 1 to 0.
                controlLabel001.Content = '0';
                controlLabel002.Content = '0';
            }
        }

        ///
        /// Constructor specifying the Preset Name, Pan Tilt Speed,
        /// Zoom Speed, and Pause duration used for initializing
        /// the UI Controls
        ///
        /// Preset Name
        /// Pan Tilt Speed
        /// Zoom Speed
        /// Pause Duration
        public AddPresetTour(string ssgId, string camId, string presetName, int panTiltSpeed, int zoomSpeed, int pauseDuration)
        {
            InitializeComponent();
            m_ssgId = ssgId;
            m_camId = camId;
            InitializePresetComboBox(presetName);
            bool bHasPan  = m_videoMngr.IsPanSupported(ssgId, camId);
            bool bHasTilt = m_videoMngr.IsTiltSupported(ssgId, camId);

            // Set before the capability check so that the check below can override it. The slider
            // coerces values into its range, so a stored speed of 15 would show as 10.
            controlSliderSpeedPT.Value = panTiltSpeed;

            if ( !bHasPan || !bHasTilt )
            {
                controlSliderSpeedPT.IsEnabled = false;
                controlSliderSpeedPT.Value = 0;
                controlLabel001.Content = '0';
                controlLabel002.Content = '0';
            }
            // Zoom values outside 1 to 10 and pause values outside 0 to 60 are likewise coerced to
            // the nearest bound.
            controlSliderSpeedZ.Value = zoomSpeed;
            controlSliderPauseSec.Value = pauseDuration;
        }
        #endregion


        #region Responder Methods

        ///
        /// Callback to handle the OK button click
        ///
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Check if user selected an item in the combobox
            if (controlComboBoxPresets.SelectedIndex != -1)
            {
                // Set the Config values
                m_presetId = m_presetInfoList[controlComboBoxPresets.SelectedIndex].PresetID;
                // The name is the displayed text, so it is the Japanese name whenever that was
                // shown; the id comes from m_presetInfoList at the same index.
                m_presetName = controlComboBoxPresets.Items[controlComboBoxPresets.SelectedIndex].ToString();

                try
                {
                    // PresetIndex is 1-based: the third entry (index 2) gives 3. The slider values
                    // are doubles cast to int, which truncates, so 4.0 gives 4.
                    m_presetIndex = controlComboBoxPresets.SelectedIndex + 1;
                    m_panTiltSpeed = (int)controlSliderSpeedPT.Value;
                    m_zoomSpeed = (int)controlSliderSpeedZ.Value;
                    m_pauseDuration = (int)controlSliderPauseSec.Value;
                }
                catch
                {
                }

                // Returning true from ShowDialog tells the caller that the properties now hold the
                // chosen values.
                this.DialogResult = true;
            }
        }

        ///
        /// Callback to handle mouse wheel scrolling
        ///
        private void OnSliderMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                // Any forward notch, whatever the size of Delta, moves the slider by one
                // SmallChange, which the markup sets to 1; at the Maximum nothing changes, so 10
                // stays 10.
                if (e.Delta > 0)
                {
                    // User scrolled the wheel forward
                    if (slider.Value < slider.Maximum)
                    {
                        slider.Value += slider.SmallChange;
                    }
                }
                else
                {
                    // User scrolled the wheel backwards
                    if (slider.Value > slider.Minimum)
                    {
                        slider.Value -= slider.SmallChange;
                    }
                }
            }
        }
        #endregion

        #region UI Methods
        ///
        /// Method used to initialize the content and selected
        /// item to be display in the Presets combo box
        ///
        /// selected Preset
        private void InitializePresetComboBox(string selectedPreset)
        {
            // Fetched again on every rebuild, so the list follows the camera's current presets.
            m_presetInfoList = m_videoMngr.GetPresetInfo(m_ssgId, m_camId);

            // Retrieve the Culture used by UI
            bool bSetEnglish = CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo();
            bool selectedItemFlag = false;

            // Clear the existing list
            controlComboBoxPresets.Items.Clear();

            // When the camera is not alive or has no presets, the list stays empty and both OK and
            // the combo box are disabled.
            if(VCM.VCM_ConfigMngr.GetInstance().IsCameraAlive(m_ssgId, m_camId) && m_presetInfoList != null && m_presetInfoList.Count > 0)
            {
                controlButtonOk.IsEnabled = true;
                controlComboBoxPresets.IsEnabled = true;

	            for (int i = 0; i < m_presetInfoList.Count; i++)
	            {
	                // English culture always shows EngName; otherwise JapName is shown, falling
	                // back to EngName when JapName is empty.
	                if (bSetEnglish)
	                {
	                    controlComboBoxPresets.Items.Add(m_presetInfoList[i].EngName);
	                }
	                else
	                {
	                    if (string.IsNullOrEmpty(m_presetInfoList[i].JapName))
	                    {
	                        controlComboBoxPresets.Items.Add(m_presetInfoList[i].EngName);
	                    }
	                    else
	                    {
	                        controlComboBoxPresets.Items.Add(m_presetInfoList[i].JapName);
	                    }
	                }
	            }
	
	            // With no requested name, the saved index is kept only if it is still in range and
	            // the item there shows the same text as before; a saved index of 3 with only 2
	            // items, or a renamed item, falls back to index 0.
	            if (string.IsNullOrEmpty(selectedPreset))
	            {
	                if (m_PrevSelectedIdx >= 0 && controlComboBoxPresets.Items.Count - 1 >= m_PrevSelectedIdx)
	                {
	                    if (controlComboBoxPresets.Items.GetItemAt(m_PrevSelectedIdx) != null)
	                    {
	                        // Update Previously Selected Item in ComboBox.
	                        controlComboBoxPresets.SelectedIndex = m_PrevSelectedIdx;
	
	                        if (string.Equals(controlComboBoxPresets.Text, m_PrevSelectedValue))
	                        {
	                            selectedItemFlag = true;
	                        }
	                    }
	                }
	
	                if (!selectedItemFlag)
	                {
	                    controlComboBoxPresets.SelectedIndex = 0;
	                }
	            }
	            else
	            {
	                // A requested name must match a displayed item exactly, including case;
	                // otherwise the first entry is selected.
	                if (controlComboBoxPresets.Items.IndexOf(selectedPreset) != -1)
	                {
	                    controlComboBoxPresets.SelectedItem = selectedPreset;
	                }
	                else
	                {
	                    controlComboBoxPresets.SelectedIndex = 0;
	                }
	            }
            }
            else
            {
                controlButtonOk.IsEnabled = false;             
                controlComboBoxPresets.IsEnabled = false;
            }
                
        }
        #endregion
        
        private void OnDropDownOpenedClosed(object sender, EventArgs e)
        {
            // Saves the selection before the rebuild, since Items.Clear wipes it. Because this
            // runs on both opening and closing, the list is refreshed each time the drop-down is
            // used.
            m_PrevSelectedIdx = controlComboBoxPresets.SelectedIndex;
            m_PrevSelectedValue = controlComboBoxPresets.Text;
            InitializePresetComboBox(string.Empty);
        }

        public void DisableUIControls()
        {
            // Cancel is left enabled, so the dialog can still be dismissed.
            this.controlButtonOk.IsEnabled = false;
            this.controlSliderPauseSec.IsEnabled = false;
            this.controlSliderSpeedPT.IsEnabled = false;
            this.controlSliderSpeedZ.IsEnabled = false;
            this.controlComboBoxPresets.IsEnabled = false;
        }
    }
}
