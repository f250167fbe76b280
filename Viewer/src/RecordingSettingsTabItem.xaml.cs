/*
 * Stores a user's scheduled-recording choices for one camera in a shared per-camera settings cache
 * by turning combo-box and check-box state into fixed strings such as "Res960x540", "16 : 9" or
 * "True". Each selection handler picks its cache key the same way: if IsOneMotionSensor is set and
 * MotionId is non-empty, the value goes under the motion-independent mode keyed by the motion id;
 * otherwise it goes under the continuous/all-events mode keyed by the plugin id. Changing the
 * aspect ratio hides every resolution and then shows only those the camera's settings document
 * lists for that ratio, and the arrow-key and mouse-wheel handlers step only across visible items.
 * Choosing a non-MJPEG format saves, blanks and disables frame rate, aspect ratio and resolution,
 * and choosing MJPEG again restores them. OnStreamingForRecordingClick stores the streaming flag,
 * caps the frame rate and rebuilds the video-format list.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Xml;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSettingsTabItem.xaml
    /// </summary>
    public sealed partial class RecordingSettingsTabItem : TabItem
    {
        #region Private Fields

        /// <summary>
        /// Step size for keyboard stepping: up and left set m_delta to +1, and down and right set
        /// it to -1, matching the sign of a mouse-wheel delta.
        /// </summary>
        private const int NumberOne = 1;
        /// <summary>
        /// Accepts at most two integer digits, optionally followed by a point and at most one
        /// digit. For example, "12.5" and "7." match, but "123" and "1.25" do not. Empty text also
        /// matches because every part is optional.
        /// </summary>
        private const string FrameRatePattern = "^(\\d{0,2})(\\.\\d{0,1})?$";
        /// <summary>
        /// These four ids are set once in the constructor. The ssg and camera ids are passed to
        /// every settings-manager call, the schedule id is passed only to the MJPEG frame-rate
        /// restore, and a null plugin id makes the selection handlers write nothing.
        /// </summary>
        private string m_ssgId;
        private string m_camId;
        private string m_schedId;
        private string m_pluginId;
        /// <summary>
        /// Owning dialog; InitAdvancedControls reads its icon and its continuous-recording check
        /// box.
        /// </summary>
        private AddScheduleItem m_owner;
        /// <summary>
        /// When true and MotionId is non-empty, handlers write under the motion-independent mode.
        /// When true, OnStreamingForRecordingClick only records the streaming flag and changes
        /// nothing else.
        /// </summary>
        private bool m_isOneMotionSensor;
        private string m_motionId;
        /// <summary>
        /// Set only by OnStreamingForRecordingClick, and passed to the frame-rate validator when
        /// focus leaves the frame-rate box.
        /// </summary>
        private bool m_isStreamingEnabled;
        /// <summary>
        /// Step direction shared between each combo box's key handler and its wheel handler. The
        /// key handler sets it and then calls the wheel handler with null event args, and a
        /// positive value moves toward lower indexes.
        /// </summary>
        private int m_delta;
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;
        /// <summary>
        /// Values saved when the format switches away from MJPEG and handed back to the
        /// ConfigUtilities restore helpers when MJPEG is chosen again. They stay null until the
        /// first switch away.
        /// </summary>
        private string m_prevMjpegFrameRate;
        private string m_prevMjpegAspectRatio;
        private string m_prevMjpegResolution;
        /// <summary>
        /// Last accepted frame rate. It stays 0 until a selection or a lost-focus pass sets it, and
        /// OnStreamingForRecordingClick treats 0 or less as having no value.
        /// </summary>
        private double m_selectedFrameRateValue;
        /// <summary>
        /// If this is null or has no VideoFormat descendant, the lost-focus pass forces the frame
        /// rate to 5 instead of validating the typed value.
        /// </summary>
        private XmlDocument m_camSettDocForInit;
        /// <summary>
        /// Built once in the constructor around OnFrameRateLostFocus, so the same delegate instance
        /// is held for the life of the tab.
        /// </summary>
        private RoutedEventHandler m_frLostFocusHandler;
         #endregion

        #region Public Methods

        /// <summary>
        /// Gets or sets a value indicating whether this instance is one motion sensor.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is one motion sensor; otherwise, <c>false</c>.
        /// </value>
        public bool IsOneMotionSensor
        {
            get { return m_isOneMotionSensor; }
            set { m_isOneMotionSensor = value; }
        }

        /// <summary>
        /// Gets or sets the motion id.
        /// </summary>
        /// <value>The motion id.</value>
        public string MotionId
        {
            get { return m_motionId; }
            set { m_motionId = value; }
        }

        /// <summary>
        /// Gets the selected frame rate value.
        /// </summary>
        public double SelectedFrameRateValue
        {
            get
            {
                // Returns the rounded value when it was set by a selection change, and the
                // validator's unrounded result when it was set by a lost-focus pass.
                return m_selectedFrameRateValue;
            }
        }

        /// <summary>
        /// Gets or sets the cam sett doc for init.
        /// </summary>
        /// <value>The cam sett doc for init.</value>
        public XmlDocument CamSettDocForInit
        {
            // Must be assigned before the frame-rate box loses focus, or every typed rate is
            // replaced by 5.
            get { return m_camSettDocForInit; }
            set { m_camSettDocForInit = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingSettingsTabItem"/>
        /// class.
        /// </summary>
        /// <param name="ssgId">The SSG id.</param>
        /// <param name="camId">The cam id.</param>
        /// <param name="schedId"> </param>
        /// <param name="pluginId"> </param>
        /// <param name="owner">The owner.</param>
        public RecordingSettingsTabItem(string ssgId, string camId, string schedId, string pluginId,
            AddScheduleItem owner)
        {
            // Runs first so the named controls exist. The handlers check for null controls and a
            // null plugin id, which covers selection events raised before the fields below are
            // assigned.
            InitializeComponent();
            
           
            m_ssgId = ssgId;
            m_camId = camId;
            m_schedId = schedId;
            m_pluginId = pluginId;
          
            m_owner = owner;

            // Every cache read and write in this class goes through this instance from
            // GetInstance.
            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
            m_frLostFocusHandler = new RoutedEventHandler(OnFrameRateLostFocus);
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when [frame rate focus lost].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance
        /// containing the event data.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void OnFrameRateLostFocus(object sender, RoutedEventArgs e)
       {
            // Normalizes whatever the user typed or picked in the editable frame-rate box, then
            // stores it in the cache and in m_selectedFrameRateValue.
            double dTemp = Double.NaN;

            //check if content is null or not a valid double value
            //set "5" as default value and return
            if (string.IsNullOrEmpty(controlComboBoxFrameRateMotion.Text) || !(ViewerUIUtilities.ConvertToDouble(controlComboBoxFrameRateMotion.Text, ref dTemp)))
            {
                // Clearing to -1 first means selecting the "5" item always counts as a change,
                // even if "5" was already selected. IndexOf returns -1 when no item equals the
                // string "5", and the box is then left empty.
                controlComboBoxFrameRateMotion.SelectedIndex = -1;
                controlComboBoxFrameRateMotion.SelectedIndex = controlComboBoxFrameRateMotion.Items.IndexOf("5");
              
                return;
            }

              // Continues when an item is selected or the text differs from the localized "Not
              // specified" label. Typed "Not specified" with nothing selected is left as it is.
              if (controlComboBoxFrameRateMotion.SelectedIndex != -1 || !controlComboBoxFrameRateMotion.Text.Equals(Application.Current.FindResource("controlComboBoxNotSpecified").ToString()))
            {
           
            // The sender is the frame-rate combo box both when focus is lost and when the
            // drop-down opens. The event args are never read, so a null argument is accepted.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {

                double value = 0;

                // Parses with invariant rules, so a point is the decimal separator whatever the
                // user's culture.
                if (double.TryParse(comboBox.Text, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out value))
                {
                    // With a VideoFormat node present, the validator adjusts the value using the
                    // streaming flag; without one, the rate becomes 5 whatever was typed.
                    if ((m_camSettDocForInit != null) &&
                        (m_camSettDocForInit.SelectSingleNode("descendant::VideoFormat") != null))
                    {
                        value = InputValidator.SetRecordingFrameRateValue(value, m_isStreamingEnabled);
                    }
                    else
                    {
                        value = int.Parse("5");
                    }

                    // Selects the item whose text equals the invariant form, for example 7.5
                    // becomes "7.5". If no item matches, SelectedIndex becomes -1, and the next
                    // line still shows the value as text.
                    comboBox.SelectedIndex =
                        comboBox.Items.IndexOf(value.ToString(CultureInfo.InvariantCulture));
                    comboBox.Text = value.ToString(CultureInfo.InvariantCulture);
                    // The editable part of a WPF ComboBox is the template's PART_EditableTextBox.
                    // Selecting its text lets the next keystroke replace the whole value.
                    TextBox textBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as
                                      TextBox;
                    if (textBox != null)
                    {
                        textBox.SelectAll();
                    }
                    // This path always writes under the continuous/all-events mode keyed by the
                    // plugin id, whatever the motion-sensor setting.
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                      VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId, "FrameRate", comboBox.Text);
                    m_selectedFrameRateValue = value;
              
                }
            }
        }
            }

        /// <summary>
        /// Called when [frame rate drop down opened].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the
        /// event data.</param>
        private void OnFrameRateDropDownOpened(object sender, EventArgs e)
        {
            // Opening the list runs the same normalization, so the typed value is clamped before
            // the user picks from the list.
            OnFrameRateLostFocus(sender, null);
        }

        /// <summary>
        /// Called when [frame rate preview key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance
        /// containing the event data.</param>
        private void OnFrameRatePreviewKeyDown(object sender, KeyEventArgs e)
        {
           // Key filtering is done entirely by InputValidator; this handler adds nothing.
           InputValidator.FrameRateKeyDownHandler(sender, e);
        }

        /// <summary>
        /// Called when [frame rate preview text input].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs"/>
        /// instance containing the event data.</param>
        private void OnFrameRatePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
          InputValidator.FrameRatePreviewTextInputHandler(sender, e);
        }

        /// <summary>
        /// Called when [frame rate pasting].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DataObjectPastingEventArgs"/>
        /// instance containing the event data.</param>
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]
        private void OnFrameRatePasting(object sender, DataObjectPastingEventArgs e)
        {
            // Attached through DataObject.Pasting in the XAML, so pasted text is checked by
            // InputValidator as typed text is.
            InputValidator.FrameRatePastingHandler(sender, e);
        }

        /// <summary>
        /// Inits the advanced controls.
        /// </summary>
        /// <param name="dlg">The DLG.</param>
        private void InitAdvancedControls(AdvancedRecordingSettings dlg)
        {
            // Setting Owner ties the advanced dialog's window to the schedule dialog, and the icon
            // is copied from it.
            dlg.Owner = m_owner;
            dlg.Icon = m_owner.Icon;

            //disabling preset tour
            dlg.controlRadioButtonPresetTour.IsEnabled = false;
            // IsChecked is a bool?, so only an explicit true disables the not-specified and preset
            // options; false and null leave them as they are.
            if (m_owner.controlCheckBoxContinuous.IsChecked == true)
            {
                dlg.controlRadioButtonNotSpecified.IsEnabled = false;
                dlg.controlRadioButtonPreset.IsEnabled = false;
                dlg.controlTextBoxPostEvent.IsEnabled = true;
            }
        }

      
        /// <summary>
        /// Called when [aspect ratio selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/>
        /// instance containing the event data.</param>
        private void OnAspectRatioSelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // SelectedValue is null while nothing is selected, and m_pluginId is null before the
            // constructor assigns it, so both cases write nothing.
            if ((controlComboBoxAspectRatioMotion != null) &&
                (controlComboBoxAspectRatioMotion.SelectedValue != null) &&
                (m_pluginId != null))
            {
                string aspectRatio = null;

                // The index is mapped to a fixed string such as "4 : 3", not to the item's
                // displayed content.
                aspectRatio = GetAspectRatio();
                if (m_isOneMotionSensor && !string.IsNullOrEmpty(m_motionId))
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_MOTIONINDEPENDENT, m_motionId, "AspectRatio",
                        aspectRatio);
                }
                else
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId, "AspectRatio",
                        aspectRatio);
                }

                // Every aspect-ratio change rebuilds the visible resolution items and resets the
                // resolution to index 0. That reset fires OnResolutionSelectionChanged, which
                // writes "Not specified" to the cache.
                if (controlComboBoxResolutionMotion != null)
                {
                    EnableDisableResolutionComboBox();
                }
            }
        }

        /// <summary>
        /// Enable / Disable resolution combo box based on AspectRayio
        /// </summary>
        private void EnableDisableResolutionComboBox()
        {
            // Hides every option first, so options shown for the previous ratio do not stay
            // visible.
            HideResolutionControlValues();
            // Index 0 is "Not specified", so there is no ratio to filter resolutions by and the
            // box is disabled.
            if (controlComboBoxAspectRatioMotion.SelectedIndex == 0)
            {
                controlComboBoxResolutionMotion.IsEnabled = false;
            }
            else
            {
                // Makes visible only the resolutions the camera settings list for the chosen
                // ratio. If none are listed, only "Not specified" remains.
                FilterSupportedResolutionOfAspectRatio(controlComboBoxAspectRatioMotion);
                controlComboBoxResolutionMotion.IsEnabled = true;
            }
            // Resets the selection because the old one may now be hidden. For example, 1920x1080
            // may be unavailable for 4 : 3.
            controlComboBoxResolutionMotion.SelectedIndex = 0;
        }

        /// <summary>
        /// Hides the resolution control values.
        /// </summary>
        private void HideResolutionControlValues()
        {
            // Items are matched by their displayed text against the localized "Not specified"
            // label, so that one item is never hidden. The step handlers skip any item that is not
            // Visible.
            foreach (ComboBoxItem item in controlComboBoxResolutionMotion.Items)
            {
                if (!item.Content.ToString().Equals(
                    Application.Current.FindResource("controlComboBoxNotSpecified").ToString()))
                {
                    item.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Filters the supported resolution of ratio.
        /// </summary>
        /// <param name="aspectRatioComboBox">The aspect ratio combo box.</param>
        private void FilterSupportedResolutionOfAspectRatio(ComboBox aspectRatioComboBox)
        {
            // Reads the camera settings through the manager, not from CamSettDocForInit, and does
            // nothing if they are null.
            XmlDocument _camSetting = m_camSettingsMngr.GetCameraSettingsForInit(m_ssgId,
                m_camId);
            if (_camSetting != null)
            {
                XmlNodeList _aspectRatioNodeList =
                    _camSetting.SelectNodes("descendant::VideoFormat/AspectRatio");

                // Each AspectRatio node is expected to have a Value child, such as "16 : 9", and a
                // Resolution child that lists the allowed options.
                if ((_aspectRatioNodeList != null) && (_aspectRatioNodeList.Count > 0))
                {
                    XmlNode _aspectRatioNode = null;
                    
                    
                    XmlNode _resolutionNode = null;
                    string _formatStr = null;
                    foreach (XmlNode _aspNode in _aspectRatioNodeList)
                    {
                        _aspectRatioNode = _aspNode.SelectSingleNode("Value");
                        
                        if (_aspectRatioNode != null)
                        {
                            // Compared by exact string, spaces included, so the strings returned
                            // by GetAspectRatio must match the XML Value text, for example "16 :
                            // 9".
                            _formatStr = GetAspectRatio();
                            if (_formatStr.Equals(_aspectRatioNode.InnerText))
                            {
                                 _resolutionNode = _aspNode.SelectSingleNode("Resolution");
                                 if (_resolutionNode != null)
                                 {
                                     DisplayResolutionControlValues(_resolutionNode);
                                 }
                                 // Stops at the first matching ratio node; later nodes with the
                                 // same Value are ignored.
                                 break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Displays the resolution control values.
        /// </summary>
        /// <param name="resolutionNode">The resolution node.</param>
        private void DisplayResolutionControlValues(XmlNode resolutionNode)
        {
            // Each Option text that names a known resolution makes its item visible. Unknown or
            // empty texts are skipped, and nothing here hides any item.
            XmlNodeList optionsList = resolutionNode.SelectNodes("descendant::Option");
            if((optionsList!=null) && (optionsList.Count>0))
            {
                foreach(XmlNode option in optionsList)
                {
                    if (!(string.IsNullOrEmpty(option.InnerText)))
                    {
                    switch (option.InnerText)
                    {
                        // These case strings are the same ones GetResolution returns, so a value
                        // read from the settings maps back to the item that stores it.
                        case "Low":
                            controlComboBoxItemLow001.Visibility = Visibility.Visible;
                             break;
                        
                        case "Medium":
                            controlComboBoxItemMedium001.Visibility = Visibility.Visible;
                             break;
                        
                        case "High":
                           controlComboBoxItemHigh001.Visibility = Visibility.Visible;
                            break;
                        case "VeryHigh":
                           controlComboBoxItemVeryHigh001.Visibility = Visibility.Visible;
                            break;

                        case "Res480x270":
                           controlComboBoxItem480x270Res001.Visibility = Visibility.Visible;
                            break;
                        case "Res960x540":
                            controlComboBoxItem960x540Res001.Visibility = Visibility.Visible;
                            break;
                        
                        case "Res1920x1080":
                            controlComboBoxItem1920x1080Res001.Visibility = Visibility.Visible;
                             break;
                        default:
                        break;
                    }
                 }
                }
            }
        }

        /// <summary>
        /// Called when [resolution selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/>
        /// instance containing the event data.</param>
        private void OnResolutionSelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // Stores the selected resolution string under the motion-independent or the continuous
            // key.
            string resolution = null;

            if ((controlComboBoxResolutionMotion != null) &&
                (controlComboBoxResolutionMotion.SelectedValue != null) &&
                (m_pluginId != null))
            {
                if (m_isOneMotionSensor && !string.IsNullOrEmpty(m_motionId))
                {
                    resolution = GetResolution();

                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_MOTIONINDEPENDENT, m_motionId,
                        "Resolution", resolution);
                }
                else
                {
                    resolution = GetResolution();

                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId, "Resolution", resolution);
                }
            }

        }

        /// <summary>
        /// Gets the resolution.
        /// </summary>
        /// <returns></returns>
        private string GetResolution()
        {
            string resolution = null;
            // Indexes follow the item order in the XAML; reordering items there changes what is
            // stored. For example, index 6 gives "Res960x540", and index 0 or -1 gives "Not
            // specified".
            switch (controlComboBoxResolutionMotion.SelectedIndex)
            {
                case 1:
                    resolution = "Low";
                    break;

                case 2:
                    resolution = "Medium";
                    break;

                case 3:
                    resolution = "High";
                    break;

                case 4:
                    resolution = "VeryHigh";
                    break;

                case 5:
                    resolution = "Res480x270";
                    break;

                case 6:
                    resolution = "Res960x540";
                    break;

                case 7:
                    resolution = "Res1920x1080";
                    break;

                default:
                    resolution = "Not specified";
                    break;
            }

            return resolution;
        }

        /// <summary>
        /// Gets the aspect ratio.
        /// </summary>
        /// <returns></returns>
        private string GetAspectRatio()
        {
            string aspectRatio = null;
            // Index 1 gives "4 : 3" and index 2 gives "16 : 9". Index 0 and -1 (no selection) both
            // give "Not specified".
            switch (controlComboBoxAspectRatioMotion.SelectedIndex)
            {
                case 1:
                    aspectRatio = "4 : 3";
                    break;
                case 2:
                    aspectRatio = "16 : 9";
                    break;
                default:
                    aspectRatio = "Not specified";
                    break;
            }

            return aspectRatio;
        }

        /// <summary>
        /// Called when [frame rate selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/>
        /// instance containing the event data.</param>
        private void OnFrameRateSelectionChanged(object sender, SelectionChangedEventArgs e)
       
        {
            // Fires only when a list item is selected; typed text that matches no item is handled
            // by the lost-focus pass.
            if ((controlComboBoxFrameRateMotion != null) &&
                (controlComboBoxFrameRateMotion.SelectedValue != null) &&
                (m_pluginId != null))
            {
                // The item text is stored exactly as listed, before any rounding.
                string frameRate = controlComboBoxFrameRateMotion.SelectedValue.ToString();

                if (m_isOneMotionSensor && !string.IsNullOrEmpty(m_motionId))
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_MOTIONINDEPENDENT, m_motionId, "FrameRate",
                        frameRate);
                }
                else
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId, "FrameRate",
                        frameRate);
                }

                double result = double.NaN;
                if (double.TryParse(frameRate, NumberStyles.Number,
                                    NumberFormatInfo.InvariantInfo,
                                    out result))
                {
                    // Rounds to one decimal for the public property only, for example "7.46"
                    // becomes 7.5, while the cache keeps "7.46".
                    result = Math.Round(result, 1);
                    m_selectedFrameRateValue  = result;
                } 
            }
        }

        /// <summary>
        /// Called when [audio clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance
        /// containing the event data.</param>
        private void OnAudioClicked(object sender, RoutedEventArgs e)
        {
            // The XAML check box is two-state, so IsChecked.Value is true or false, and the cache
            // receives "True" or "False".
            if ((controlCheckBoxRecordAudio != null) && (m_pluginId != null))
            {
                if (m_isOneMotionSensor && !string.IsNullOrEmpty(m_motionId))
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                        VCM.VCM_RecordingMode.VCM_MOTIONINDEPENDENT, m_motionId,
                        "Audio", (controlCheckBoxRecordAudio.IsChecked.Value.ToString()));
                }
                else
                {
                    m_camSettingsMngr.SetRecordingModeValueInCache(
                        m_ssgId, m_camId, VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId,
                        "Audio", (controlCheckBoxRecordAudio.IsChecked.Value.ToString()));
                }
            }
        }

        /// <summary>
        /// Called when [streaming for recording click].
        /// </summary>
        /// <param name="isChecked">Whether streaming is used for recording.</param>
        public void OnStreamingForRecordingClick(bool isChecked)
        {
            // The flag is stored before anything else, so the frame-rate validator sees it even
            // when the rest of this method is skipped.
            m_isStreamingEnabled = isChecked;
              // Starts from the last accepted rate, for example 12.5 becomes "12.5". This is used
              // when an item is selected in the box.
              string frameRateText = m_selectedFrameRateValue.ToString(CultureInfo.InvariantCulture);

            double doubleValue = 0;


            // For a single motion sensor or a missing plugin id, only the flag above changes.
            if (!m_isOneMotionSensor && !string.IsNullOrEmpty(m_pluginId))
            {
                Collection<string> videoFormatCollection = new Collection<string>();
                if (m_isStreamingEnabled)
                {

                    // The streaming choice is cached as the string "True" under the continuous
                    // key.
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                       VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId,
                       "Streaming", true.ToString());
                    // With no item selected, the typed text is used instead. If it reads as the
                    // MsgNotSpecified resource, the last accepted rate is used, or "5" when that
                    // rate is 0 or less.
                    if (controlComboBoxFrameRateMotion.SelectedIndex == -1)
                    {
                        frameRateText = controlComboBoxFrameRateMotion.Text;
                        if (frameRateText.Equals(Application.Current.FindResource("MsgNotSpecified") as string))
                        {
                            if (m_selectedFrameRateValue <= 0)
                            {
                                frameRateText = "5";
                            }
                            else
                            {
                                frameRateText =
                                    m_selectedFrameRateValue.ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    // TryParse overwrites this starting value. Only a parsed value above 10 is
                    // changed, for example "15" becomes "10", and text that does not parse is
                    // kept.
                    doubleValue = 10;
                    if (double.TryParse(frameRateText, NumberStyles.Number,
                                        NumberFormatInfo.InvariantInfo,out doubleValue))
                    {
                        if( doubleValue > 10)
                        {
                        frameRateText = 10.ToString();
                    }
                    }

                    // Selects the matching list item, or none if the capped text is not listed.
                    controlComboBoxFrameRateMotion.SelectedIndex =
                        controlComboBoxFrameRateMotion.Items.IndexOf(frameRateText.ToString());
                 
                    // Passes the combo box itself to the manager together with the streaming flag.
                    m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId,
                        m_camId, controlComboBoxFrameRateMotion, isChecked);

                    // Fetches the formats allowed for streaming recording.
                    m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId,
                        true, ref videoFormatCollection);

                    // Only the localized MJPEG entry is ever added, and only if the manager listed
                    // "MJPEG". If it did not, the list stays empty.
                    controlComboBoxVideoFormat.Items.Clear();
                    for (int frate = 0; frate < videoFormatCollection.Count; frate++)
                    {
                        if (videoFormatCollection[frate].Equals("MJPEG"))
                        {
                            controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
                            break;
                        }
                    }
                }
                else
                {
                   
                      // Same steps without streaming: typed text replaces the stored rate only
                      // when nothing is selected, and there is no "Not specified" fallback.
                      if (controlComboBoxFrameRateMotion.SelectedIndex == -1)
                    {
                        frameRateText = controlComboBoxFrameRateMotion.Text;
                    
                    }

                    doubleValue = 10;
                    if (double.TryParse(frameRateText, NumberStyles.Number,
                                        NumberFormatInfo.InvariantInfo, out doubleValue))
                    {
                        if (doubleValue > 10)
                        {
                            frameRateText = 10.ToString();
                        }
                    }
                    controlComboBoxFrameRateMotion.SelectedIndex =
                        controlComboBoxFrameRateMotion.Items.IndexOf(frameRateText.ToString());

               // The cache receives the string "False" for streaming.
               m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                   VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId,
                   "Streaming", false.ToString());
                    m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId, m_camId,
                         controlComboBoxFrameRateMotion, isChecked);
                    

                    m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId,
                        false, ref videoFormatCollection);
                    controlComboBoxVideoFormat.Items.Clear();
                    for (int frate = 0; frate < videoFormatCollection.Count; frate++)
                    {
                        if (videoFormatCollection[frate].Equals("MJPEG"))
                        {
                            controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
                            break;
                        }
                    } 
                }

                  // Selecting the first format fires OnVideoFormatSelectionChanged. With MJPEG,
                  // that restores the frame rate, aspect ratio and resolution saved earlier.
                  controlComboBoxVideoFormat.SelectedIndex = 0;
                  // Selects again after the manager has changed the frame-rate box. If no item
                  // matches, the text is shown as typed and cached directly, because no selection
                  // event will store it.
                  controlComboBoxFrameRateMotion.SelectedIndex =
                      controlComboBoxFrameRateMotion.Items.IndexOf(frameRateText.ToString());
                  if (controlComboBoxFrameRateMotion.SelectedIndex == -1)
                  {
                      controlComboBoxFrameRateMotion.Text = frameRateText.ToString(CultureInfo.InvariantCulture);
                      m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId,
                                            VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS, m_pluginId,
                                            "FrameRate", controlComboBoxFrameRateMotion.Text); 
                  }
            }
        }

        /// <summary>
        /// Gets the video format.
        /// </summary>
        /// <param name="comboBoxVideoFormat">The selected video format combo given by localization.</param>
        /// <returns></returns>
        private string GetVideoFormat(string comboBoxVideoFormat)
        {
            // Maps a localized format label back to the fixed format name. A label that matches
            // none of the three resources gives "MJPEG". FindResource here searches this element
            // and then the application resources.
            string videoFormat = "MJPEG";

            if (0 == string.Compare(comboBoxVideoFormat, this.FindResource("controlComboBoxMjpeg").ToString()))
            {
                videoFormat = "MJPEG";
            }
            else if (0 == string.Compare(comboBoxVideoFormat, this.FindResource("controlComboBoxMpeg4WithDash").ToString()))
            {
                videoFormat = "MPEG-4";
            }
            else if (0 == string.Compare(comboBoxVideoFormat, this.FindResource("controlComboBoxH264WithPeriod").ToString()))
            {
                videoFormat = "H.264";
            }
            return videoFormat;
        }


        /// <summary>
        /// Called when [video format selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/>
        /// instance containing the event data.</param>
        private void OnVideoFormatSelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            // Does nothing while no format is selected, for example right after the format list is
            // cleared.
            if ((controlComboBoxVideoFormat != null) &&
                (controlComboBoxVideoFormat.SelectedItem != null) &&
                !string.IsNullOrEmpty(m_pluginId))
            {
                string videoFormat = controlComboBoxVideoFormat.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(videoFormat))
                {
                    string videoType = GetVideoFormat(videoFormat);

                    if (m_isOneMotionSensor && !string.IsNullOrEmpty(m_motionId))
                    {
                        m_camSettingsMngr.SetRecordingModeValueInCache(
                            m_ssgId, m_camId, VCM.VCM_RecordingMode.VCM_MOTIONINDEPENDENT, m_motionId,
                            "VideoFormat", videoType);
                    }
                    else
                    {
                        m_camSettingsMngr.SetRecordingModeValueInCache(
                            m_ssgId, m_camId, VCM.VCM_RecordingMode.VCM_CONT_ALL_EVENTS,
                            m_pluginId, "VideoFormat", videoType);
                    }

                    
                    // Restores frame rate, then aspect ratio, then resolution. Resolution comes
                    // last because its restore reads whether the aspect-ratio box is enabled and
                    // what text it shows.
                    if (videoFormat.Equals(Application.Current.FindResource("controlComboBoxMjpeg").ToString()))
                    {
                        UpdateFrameRateForMJPEG();
                        UpdateAspectRatioForMJPEG();
                        UpdateResolutionForMJPEG();
                    }
                    else
                    {
                        //Save the previous settings to temp
                       
                        if (!(controlComboBoxFrameRateMotion.Text.Equals(
                                Application.Current.FindResource("controlComboBoxNotSpecified")
                                    .ToString())))
                        {
                            // Saving is skipped while the box reads "Not specified", the value set
                            // below. A second switch between non-MJPEG formats, such as MPEG-4 to
                            // H.264, therefore keeps the saved MJPEG values. An empty box is saved
                            // as "5".
                            if(string.IsNullOrEmpty(controlComboBoxFrameRateMotion.Text))
                        {
                            m_prevMjpegFrameRate="5";
                        }
                        else
                        {
                            m_prevMjpegFrameRate = controlComboBoxFrameRateMotion.Text;
                        }
                            
                        }
                        if (!(controlComboBoxAspectRatioMotion.Text.Equals(
                            Application.Current.FindResource("controlComboBoxNotSpecified").
                                ToString())))
                        {
                            // Saved as the fixed string from GetAspectRatio, not the displayed
                            // text.
                            m_prevMjpegAspectRatio = GetAspectRatio();
                        }
                        if (!(controlComboBoxResolutionMotion.Text.Equals(
                            Application.Current.FindResource("controlComboBoxNotSpecified").
                                ToString())))
                        {
                            m_prevMjpegResolution = GetResolution();
                        }

                        //Disable frame rate, aspect ratio, resolution controls

                        controlComboBoxFrameRateMotion.IsEnabled = false;
                        // Sets the text to "Not specified", which the saving step above treats as
                        // having no value to keep.
                        controlComboBoxFrameRateMotion.Text =
                            Application.Current.FindResource("controlComboBoxNotSpecified").ToString();
                        controlComboBoxAspectRatioMotion.IsEnabled = false;
                        // Selecting index 0 fires OnAspectRatioSelectionChanged. That handler
                        // caches "Not specified", hides the resolution options and resets the
                        // resolution.
                        controlComboBoxAspectRatioMotion.SelectedIndex = 0;

                        controlComboBoxResolutionMotion.IsEnabled = false;
                        // Resolution is reset as well, so "Not specified" is cached for it.
                        controlComboBoxResolutionMotion.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the frame rate for MJPEG.
        /// </summary>
        private void UpdateFrameRateForMJPEG()
        {
            // Restore rules for the frame rate are kept in ConfigUtilities, which also receives
            // the schedule id.
            ConfigUtilities.UpdateFrameRateForMJPEG(controlComboBoxFrameRateMotion,
                m_prevMjpegFrameRate, m_schedId);
        }

        /// <summary>
        /// Updates the aspect ratio for MJPEG.
        /// </summary>
        private void UpdateAspectRatioForMJPEG()
        {
            ConfigUtilities.UpdateAspectRatioForMJPEG(controlComboBoxAspectRatioMotion,
                m_prevMjpegAspectRatio);
        }

        /// <summary>
        /// Updates the resolution for MJPEG.
        /// </summary>
        private void UpdateResolutionForMJPEG()
        {
            // With the aspect-ratio box disabled or reading "Not specified", there is no ratio to
            // filter by, so resolution stays disabled and the saved value is not applied.
            if (!(controlComboBoxAspectRatioMotion.IsEnabled) ||
                (0 == string.Compare(controlComboBoxAspectRatioMotion.Text, (Application.Current.FindResource("controlComboBoxNotSpecified").ToString()))))
            {
                
                controlComboBoxResolutionMotion.IsEnabled = false;
            }
            else
            ConfigUtilities.UpdateResolutionForMJPEG(controlComboBoxResolutionMotion,
                m_prevMjpegResolution);
        }

        /// <summary>
        /// Called when [resolution preview key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the
        /// event data.</param>
        private void OnResolutionPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the drop-down is open, the ComboBox's own keyboard navigation runs.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.IsDropDownOpen)
            {
                return;
            }

            // Up and Left give a positive delta, like scrolling the wheel up, which moves toward
            // index 0.
            if ((e.Key == Key.Up) || (e.Key == Key.Left))
            {
                m_delta = NumberOne;
            }
            else if ((e.Key == Key.Down) || (e.Key == Key.Right))
            {
                m_delta = -NumberOne;
            }
            else
            {
                m_delta = 0;
            }
            // Every key except Tab is marked handled, so typing does not change the selection and
            // Tab still moves focus.
            if (e.Key != Key.Tab)
            {
                e.Handled = true;
            }

            // now forward to mouse wheel method
            OnResolutionPreviewMouseWheel(sender, null);
        }

        /// <summary>
        /// Called when [resolution preview mouse wheel].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/>
        /// instance containing the event data.</param>
        private void OnResolutionPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Acts only when the box itself has focus and its list is closed.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.IsDropDownOpen || !comboBox.IsFocused)
            {
                return;
            }

            // Null event args mean the call came from the key handler, which has already set
            // m_delta.
            if (e != null)
            {
                m_delta = e.Delta;
                e.Handled = true;
            }

            // Searches backward for the nearest visible item and skips hidden ones. For example,
            // with index 6 selected and index 5 hidden, index 4 is chosen. If no visible item
            // exists, or the delta is 0, the selection stays as it is.
            if (m_delta > 0)
            {
                for (int i = (comboBox.SelectedIndex - 1); i >= 0; --i)
                {
                    ComboBoxItem item = comboBox.Items[i] as ComboBoxItem;
                    if (item.Visibility == Visibility.Visible)
                    {
                        comboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            else if (m_delta < 0)
            {
                // Searches forward the same way. From index 0 with indexes 1 to 4 hidden, index 5
                // (480x270) is chosen if it is visible.
                for (int i = (comboBox.SelectedIndex + 1); i < comboBox.Items.Count; ++i)
                {

                    ComboBoxItem item = comboBox.Items[i] as ComboBoxItem;
                    if (item.Visibility == Visibility.Visible)
                    {
                        comboBox.SelectedIndex = i;
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Called when [aspect ratio preview key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the
        /// event data.</param>
        private void OnAspectRatioPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Same rules as the resolution key handler: an open list is left alone, arrow keys set
            // the step, and every key except Tab is handled.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.IsDropDownOpen)
            {
                return;
            }

            if ((e.Key == Key.Up) || (e.Key == Key.Left))
            {
                m_delta = NumberOne;
            }
            else if ((e.Key == Key.Down) || (e.Key == Key.Right))
            {
                m_delta = -NumberOne;
            }
            else
            {
                m_delta = 0;
            }
            if (e.Key != Key.Tab)
            {
                e.Handled = true;
            }

            // now forward to mouse wheel method
            OnAspectRatioPreviewMouseWheel(sender, null);
        }

        /// <summary>
        /// Called when [aspect ratio preview mouse wheel].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/>
        /// instance containing the event data.</param>
          private void OnAspectRatioPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Nothing in this class hides aspect-ratio items, so the visibility checks below make
            // each step move exactly one index, stopping at index 0 and at the last item.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.IsDropDownOpen || !comboBox.IsFocused)
            {
                return;
            }

            if (e != null)
            {
                m_delta = e.Delta;
                e.Handled = true;
            }

            if (m_delta > 0)
            {
                // A positive delta selects the previous item, for example from "16 : 9" to "4 :
                // 3".
                for (int i = (comboBox.SelectedIndex - 1); i >= 0; --i)
                {
                    ComboBoxItem item = comboBox.Items[i] as ComboBoxItem;
                    if (item.Visibility == Visibility.Visible)
                    {
                        comboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            else if (m_delta < 0)
            {
                // A negative delta selects the next item. At the last item the loop finds nothing
                // and the selection stays as it is.
                for (int i = (comboBox.SelectedIndex + 1); i < comboBox.Items.Count; ++i)
                {

                    ComboBoxItem item = comboBox.Items[i] as ComboBoxItem;
                    if (item.Visibility == Visibility.Visible)
                    {
                        comboBox.SelectedIndex = i;
                        break;
                    }

                }
            }
        }


        #endregion
    }
}
