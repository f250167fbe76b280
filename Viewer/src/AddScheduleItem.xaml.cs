/*
 * Fills the continuous-recording controls of the schedule dialog and attaches recorder-side plugin
 * panels to it. Camera capability XML in m_camSettDocForInit decides which aspect ratio,
 * resolution, video format and frame rate choices appear. ClearControlValues and SetTempValue
 * first reset the controls to placeholder values. InitContinuousControls then shows only what the
 * capabilities list, and FilterSupportedResolutionOfAspectRatio narrows resolutions to the chosen
 * aspect ratio. LoadValuesInContinuousControls afterwards selects the values saved in
 * m_advancedRecordingSettingsCache, so it needs those choices to exist already. Plugin settings
 * are kept as XML strings per plugin id in m_pluginSettings and are read back through
 * GetPluginSettings and GetPluginSettingsFrameRate.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Windows.Media;
using ViewerComm.CMN;
using ViewerHostView;

namespace Viewer
{
    /// <summary>
    /// Dialog for adding or editing a schedule item.
    /// </summary>
    public sealed partial class AddScheduleItem : Window, IDisposable, Interfaces.IXmlDataInitializable<XmlNode>,
        Interfaces.IRecModeDataCollector<VCM.VCM_RecordingModes>, Interfaces.IModalProperty
    {
        private const string FrameRateStreamingNode = "FrameRateStreaming";
        /// <summary>
        /// Opening of an XPath predicate that matches an element by its Value child; callers append
        /// the value and the closing quote and bracket.
        /// </summary>
        public const string ValueQuery = "[Value='";

        private bool m_hasMessageBox;
        private AddScheduleItem.DisableControlsOnNotConnectedCallback m_disableControlsNotConnectedCallback;
        private AddScheduleItem.CheckForOverlapHandler CheckForOverlap;
        private RoutedEventHandler m_frLostFocusHandler;
        private int m_delta;

        /// <summary>
        /// Camera state callback method.
        /// </summary>
        private VVM.VVM_CameraCallback m_cameraCallback;

        /// <summary>
        /// MultiCameraState callback methods collection.
        /// </summary>
        private Collection<VVM.VVM_CameraCallback> m_multiCamCallback;

        /// <summary>
        /// Configuration manager.
        /// </summary>
        private VCM.VCM_ConfigMngr m_configMngr;

        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;
        private VVM.VVM_VideoMngr m_videoMngr;
        private ViewerTimer m_advancedDlgTimer;
        private bool m_advancedDlgEnable = false;

        /// <summary>
        /// Cameras the schedule covers. InitContinuousControls checks audio support for the single
        /// camera when the count is 1, and uses the multi-camera check for any other count, so this
        /// list must be set before the controls are initialized.
        /// </summary>
        private Collection<XmlNode> m_cameraList = null;
        private Collection<XmlNode> m_camNodeAddSched = null;
        /// <summary>
        /// Plugin id mapped to that plugin's settings as an XML string; GetPluginSettings and
        /// GetPluginSettingsFrameRate parse the string again on every call, and both read it
        /// without a null check, so it must be created first.
        /// </summary>
        private Dictionary<int, string> m_pluginSettings = null;
        private Dictionary<int, double> m_pluginSettingsAnalysisFramerates = null;
        private XmlNamespaceManager m_nsMngr;
        /// <summary>
        /// Saved recording settings; LoadValuesInContinuousControls reads the Continuous element
        /// and its CameraSettingsInfo from here, and dereferences it without a null check.
        /// </summary>
        private XmlDocument m_advancedRecordingSettingsCache = null;

        /// <summary>
        /// Capability document for the camera; while it is null, InitContinuousControls leaves the
        /// placeholder values from SetTempValue in place and FilterSupportedResolutionOfAspectRatio
        /// does nothing.
        /// </summary>
        private XmlDocument m_camSettDocForInit = null;
        private XmlDocument m_loadDoc = null;
        /// <summary>
        /// Frame rate handed to CheckIfEditScheduleItem after the saved continuous settings have
        /// been loaded.
        /// </summary>
        private double m_selectedFrameRateValue;
        private string m_camId = null;
        private static AddScheduleItem m_self = null;
        private int m_currentPluginId = -1;
        private int m_currentPluginShown = -1;
        /// <summary>
        /// Starting frame rate of 5, the same value SetTempValue puts in the frame rate list by
        /// default.
        /// </summary>
        private double m_frameRate = 5.0f;
        private bool m_isCamNotErrorUnlicensedDisabled = true;
        private bool m_isControlCamerasPermitted;
        private bool m_isDetectUsingChanged;
        private bool m_isAudioSupported = false;
        private bool m_isInitialized = false;
        private bool m_isLoaded = false;
        /// <summary>
        /// Set elsewhere; a true value lets InitContinuousAspectRatioControl go ahead even when no
        /// aspect ratio node list was found.
        /// </summary>
        private bool m_hasAxisCameraModel = false;
        private bool m_isVolumeDetectionMsgBoxShown = false;
        private bool m_isIntelligentFucntionMsgBoxShown = false;
        private bool m_isMsgBoxShown = false;
        private bool m_isSendStream;
        private bool m_isDisposed = false;

        /// <summary>
        /// Tab control that holds a plugin's recording settings tab and its settings tab; it is
        /// kept so that later tab selection changes can change the motion recording mode.
        /// </summary>
        private TabControl m_motionSSTab;
        private bool m_isMotionDetectionSSVideoStarted = false;

        private int m_numStaticRecModes;

        private VVM.VVM_ImageBufferElement m_oldestFrame;

        private string m_prevMjpegAspectRatio;
        private string m_prevMjpegFrameRate;
        private string m_prevMjpegResolution;
        private string m_prevVideoFormatValue;
        private string m_schedId;
        private string m_ssgId;

        private bool m_isScheduleForSingleCamera;

        /// <summary>
        /// Element name searched at any depth in a plugin's settings XML to find its analysis frame
        /// rate.
        /// </summary>
        private const string FrameRateNodeName = "framerate";
        private const int AdvancedRcdSettingsDelay = 500; //milliseconds
        private int m_tab;

        private Dictionary<int, string> m_recModeIdx = null;
        private Dictionary<string, XmlDocument> m_multiCamInfo;
        private bool m_motionRecordingChecked;
        private bool m_sensorRecordingChecked;
        private bool m_videoAnalyticRecordingChecked;
        private bool m_audioDetectionRecordingChecked;
        private VVM.State m_state;
        private bool m_result;
        private bool m_removePreEvent = false;
        private bool m_isMotionDetectSSOn = false;
        private int m_motionSsPriorityValue;

        private bool m_isRecTypeSelectionChanged;

        private XmlNode m_tempConfigNode;
        private bool m_DisabledBasedOnCameraStatus;

        #region Named layout elements

        internal AddScheduleItem windowTitleEditScheduleItem;
        internal Grid controlGrid001;
        internal ColumnDefinition controlColumnDefinition001;
        internal ColumnDefinition controlColumnDefinition002;
        internal ColumnDefinition controlColumnDefinition003;
        internal ColumnDefinition controlColumnDefinition004;
        internal RowDefinition controlRowDefinition001;
        internal RowDefinition controlRowDefinition002;
        internal RowDefinition controlRowDefinition003;
        internal RowDefinition controlRowDefinition014;
        internal RowDefinition controlRowDefinition004;
        internal Label controlLabelStartTime;
        internal TimeEditSpinBox controlViewerTimeEditSpinBoxStartTime;
        internal Label controlLabelEndTime;
        internal TimeEditSpinBox controlViewerTimeEditSpinBoxEndTime;
        internal Label controlLabelDuration;
        internal StackPanel controlStackPanel001;
        internal Grid controlGrid002;
        internal ColumnDefinition controlColumnDefinition005;
        internal ColumnDefinition controlColumnDefinition006;
        internal TextBox controlTextBoxDuration;
        internal DockPanel controlDockPanel004;
        internal TextBox controlTextBoxDurationHour;
        internal EditBoxContextMenu controlDurationHourContextMenu;
        internal TextBlock controlTextBlock001;
        internal TextBox controlTextBoxDurationMinute;
        internal EditBoxContextMenu controlDurationMinuteContextMenu;
        internal Viewbox controlViewBox001;
        internal ScrollBar controlScrollBarDurationTime;
        internal TransformGroup controlTransformGroup001;
        internal ScaleTransform controlScaleTransform001;
        internal SkewTransform controlSkewTransform001;
        internal RotateTransform controlRotateTransform001;
        internal TranslateTransform controlTranslateTransform001;
        internal Button controlButtonAllDay;
        internal Label controlLabelRepeatOn;
        internal DockPanel controlDockPanel005;
        internal CheckBox controlCheckBoxMondayShortForm;
        internal CheckBox controlCheckBoxTuesdayShortForm;
        internal CheckBox controlCheckBoxWednesdayShortForm;
        internal CheckBox controlCheckBoxThursdayShortForm;
        internal CheckBox controlCheckBoxFridayShortForm;
        internal CheckBox controlCheckBoxSaturdayShortForm;
        internal CheckBox controlCheckBoxSundayShortForm;
        internal ListBox controlListBoxRecordingTypes;
        internal ListBoxItem controlListBoxItem001;
        internal StackPanel controlStackPanel002;
        internal CheckBox controlCheckBoxContinuous;
        internal TextBlock controlTextBlockContinuousRecording001;
        internal Grid controlGrid003;
        internal Grid controlGrid004;
        internal RowDefinition controlRowDefinition005;
        internal RowDefinition controlRowDefinition006;
        internal RowDefinition controlRowDefinition007;
        internal TextBlock controlTextBlockContinuousRecording002;
        internal ScaleTransform controlScaleTransform002;
        internal Grid controlGridMotionRecMode;
        internal ColumnDefinition controlColumnDefinition007;
        internal ColumnDefinition controlColumnDefinition008;
        internal Label controlLabelDetectMotionUsing;
        internal ComboBox controlComboBoxDetectUsing;
        internal ComboBoxItem controlComboBoxItemCameraServer;
        internal ComboBoxItem controlComboBoxItemStorageServer;
        internal Grid controlGridPluginTargetPlacement;
        internal TabControl controlTabControlContinuous;
        internal TabItem controlTabItemRecordingSettings;
        internal Grid controlGrid005;
        internal RowDefinition controlRowDefinition008;
        internal RowDefinition controlRowDefinition009;
        internal RowDefinition controlRowDefinition010;
        internal RowDefinition controlRowDefinition011;
        internal RowDefinition controlRowDefinition012;
        internal RowDefinition controlRowDefinition013;
        internal ColumnDefinition controlColumnDefinition009;
        internal ColumnDefinition controlColumnDefinition010;
        internal Label controlLabelAspectRatio;
        /// <summary>
        /// Every item in this list except the one showing the "not specified" resource text is
        /// collapsed by ClearControlValues and HideAspectRatioControlValues, and then shown again
        /// only when the camera reports that aspect ratio.
        /// </summary>
        internal ComboBox controlComboBoxAspectRatioContinuous;
        internal ComboBoxItem controlComboBoxItemNotSpecified003;
        internal ComboBoxItem controlComboBoxItemAspect4_3;
        internal ComboBoxItem controlComboBoxItemAspect16_9;
        internal Label controlLabelResolution;
        /// <summary>
        /// Unlike the aspect ratio list, ClearControlValues collapses every item here, including
        /// the not-specified one; InitContinuousFrameRateResolutionValues shows that item again
        /// when a Resolution element exists.
        /// </summary>
        internal ComboBox controlComboBoxResolutionContinuous;
        internal ComboBoxItem controlComboBoxItemNotSpecified002;
        internal ComboBoxItem controlComboBoxItemLow001;
        internal ComboBoxItem controlComboBoxItemMedium001;
        internal ComboBoxItem controlComboBoxItemHigh001;
        internal ComboBoxItem controlComboBoxItemVeryHigh001;
        internal ComboBoxItem controlComboBoxItem480x270Res001;
        internal ComboBoxItem controlComboBoxItem960x540Res001;
        internal ComboBoxItem controlComboBoxItem1920x1080Res001;
        internal Label controlLabelVideoFormat;
        internal ComboBox controlComboBoxVideoFormatContinuous;
        internal Label controlLabelMaximumFrameRate;
        internal Grid controlGrid006;
        internal ColumnDefinition controlColumnDefinition011;
        internal ColumnDefinition controlColumnDefinition012;
        internal EditableComboBox controlComboBoxFrameRateContinuous;
        internal Label controlLabelFramesPerSec;
        internal CheckBox controlCheckBoxAudioContinuous;
        internal Button controlButtonAdvanced;
        internal CheckBox controlCheckBoxStreamingRec;
        internal Grid controlGrid007;
        internal ColumnDefinition controlColumnDefinition013;
        internal ColumnDefinition controlColumnDefinition014;
        internal Button controlButtonOk;
        internal Button controlButtonCancel;

        #endregion

        /// <summary>
        /// Builds a recording settings tab for one plugin from the current server, camera and
        /// schedule ids, so m_ssgId, m_camId and m_schedId must be set first. The tab's motion
        /// priority combo box sends its selection changes to
        /// OnMotionDetectionSSPrioritySelectionChanged, and the tab is appended to the end of the
        /// parent's tabs.
        /// </summary>
        private RecordingSettingsTabItem AddRecordingSettingsTabItemToParent(TabControl parent, int pluginId)
        {
            RecordingSettingsTabItem tabItem = new RecordingSettingsTabItem(m_ssgId, m_camId, m_schedId, pluginId.ToString(), this);

            tabItem.controlComboBoxPriorityMotion.AddHandler(Selector.SelectionChangedEvent,
                                                             new SelectionChangedEventHandler(
                                                                 OnMotionDetectionSSPrioritySelectionChanged));
            parent.Items.Add(tabItem);
            return tabItem;
        }

        /// <summary>
        /// Wraps a plugin's control in a new tab headed by the plugin name followed by the
        /// localized "settings" resource text. The tab takes the tab's background so the control
        /// blends in. A null parent adds nothing and returns null.
        /// </summary>
        private TabItem AddSsUiPluginToParent(TabControl parent, UserControl pluginControl, string pluginName)
        {
            TabItem tabItemUi = null;

            if (parent != null)
            {
                tabItemUi = new TabItem();
                tabItemUi.Header = pluginName + Application.Current.FindResource("controlTabItemSettings");
                pluginControl.Background = tabItemUi.Background;
                tabItemUi.Content = pluginControl;
                parent.Items.Add(tabItemUi);
            }

            return tabItemUi;
        }

        /// <summary>
        /// For each unified plugin id of the server, asks for the view of each supported UI type
        /// and builds a list item named after that plugin. The item built last for each plugin,
        /// if any, is added to the recording type list. Nothing happens for a null or empty id.
        /// </summary>
        private void AddSsUiPluginsToRecTypeListBox(string ssgId)
        {
            if (!String.IsNullOrEmpty(ssgId))
            {
                VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
                Collection<int> listOfUnifiedPluginIds = pluginMngr.GetListOfUnifiedIds(ssgId);

                for (int i = 0; i < listOfUnifiedPluginIds.Count; ++i)
                {
                    int pluginId = listOfUnifiedPluginIds[i];
                    ListBoxItem lbItem = null;
                    AddInHost _foundView = null;
                    Dictionary<VPM.SupportedUiPluginTypes, int> __subPIdDic = pluginMngr.GetPluginViewsSubIds(m_ssgId, pluginId);

                    foreach (KeyValuePair<VPM.SupportedUiPluginTypes, int> kv in __subPIdDic)
                    {
                        // A view is either smart search or camera settings UI; other types leave
                        // the tab name empty but still produce a list item.
                        _foundView = (AddInHost)pluginMngr.GetPluginView(ssgId, pluginId, kv.Key);

                        if (_foundView == null)
                            continue;

                        string tabName = string.Empty;

                        switch (kv.Key)
                        {
                            case VPM.SupportedUiPluginTypes.SmartSearchUi:
                                SSUIAddInHost sshost = (SSUIAddInHost)_foundView;
                                tabName = sshost.PluginName;
                                break;

                            case VPM.SupportedUiPluginTypes.CameraSettingsUi:
                                CSUIAddInHost cshost = (CSUIAddInHost)_foundView;
                                tabName = cshost.PluginName;
                                break;

                            default:
                                break;
                        }

                        lbItem = CreateListBoxItem(tabName);
                    }

                    if (lbItem != null)
                    {
                        controlListBoxRecordingTypes.Items.Add(lbItem);
                    }
                }
            }
        }

        /// <summary>
        /// Overload that shows the plugin's own control directly: the plugin's settings events go
        /// to OnAdvancedPluginUISettingsClick. The control is added to the placement grid and its
        /// index is returned through targetPlacementIdx, which callers use to show it later.
        /// </summary>
        private void AddStorageServerPluginUI(SSUIAddInHost addInToAdd, XmlNode cameraNode, ref int targetPlacementIdx,
            ref UserControl pUserControl)
        {
            // Add SS UI plugin callback
            addInToAdd.settingsHandler += OnAdvancedPluginUISettingsClick;

            if (pUserControl != null)
            {
                targetPlacementIdx = controlGridPluginTargetPlacement.Children.Add(pUserControl);
                // Hidden rather than Collapsed, so the control keeps its layout space while it
                // waits to be shown.
                pUserControl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Overload that puts the plugin inside a tab control. The recording settings tab is added
        /// before the plugin's settings tab, so it becomes the first tab. The tab control then
        /// becomes m_motionSSTab, and the whole control is placed hidden in the placement grid with
        /// its index returned through targetPlacementIdx.
        /// </summary>
        private void AddStorageServerPluginUI(SSUIAddInHost addInToAdd, XmlNode cameraNode, ref int targetPlacementIdx,
                                              ref UserControl pUserControl, int pluginIdx, TabControl pTabControl)
        {
            //Add Rec Setting Tab
            RecordingSettingsTabItem tabitemrecset = AddRecordingSettingsTabItemToParent(pTabControl, pluginIdx);
            AddSsUiPluginToParent(pTabControl, pUserControl, addInToAdd.PluginName);

            Binding binding = new Binding("IsEnabled");
            binding.Source = pTabControl;

            m_motionSSTab = pTabControl; //for changing motion rec mode during event raise as selection changes

            // SelectionChanged is a bubbling routed event, so this handler also receives selection
            // changes from selectors inside the tabs, such as the priority combo box, and not only
            // from tab switches.
            m_motionSSTab.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(OnMotionDetectionSSTabSelectionChange));
            // Reset so that the next tab selection starts from a state where the motion detection
            // video has not started.
            m_isMotionDetectionSSVideoStarted = false;
            SetClickHandlerRecordingSettingsAdvancedButton(tabitemrecset,
                                                           AddScheduleItem.RecModeType.Plugin);
            // Add SS UI plugin callback
            addInToAdd.settingsHandler += OnSettingsChanged;

            if (pTabControl != null)
            {
                targetPlacementIdx = controlGridPluginTargetPlacement.Children.Add(pTabControl);
                pTabControl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the outer XML of the first settings element found at any depth in the plugin's
        /// stored XML. It returns an empty string when the plugin id has no entry or the element is
        /// absent. Stored XML that is not well formed makes LoadXml throw.
        /// </summary>
        public string GetPluginSettings(int pluginId)
        {
            string pluginSettingsNode;
            string settingsStr = string.Empty;
            if (m_pluginSettings.TryGetValue(pluginId, out pluginSettingsNode))
            {
                XmlDocument pluginSettingsXml = new XmlDocument();
                pluginSettingsXml.LoadXml(pluginSettingsNode);

                XmlNode node = pluginSettingsXml.SelectSingleNode("descendant::settings");
                if (node != null)
                    settingsStr = node.OuterXml;
            }

            return settingsStr;
        }

        /// <summary>
        /// Reads the first framerate element at any depth in the plugin's stored XML into
        /// analysisFrameRate. With no entry or no such element, the caller's value is left
        /// unchanged. Invariant culture means "7.5" parses as 7.5 whatever the system locale is.
        /// </summary>
        public void GetPluginSettingsFrameRate(int pluginId,
                                               ref double analysisFrameRate)
        {
            string pluginSettingsNode;
            if (m_pluginSettings.TryGetValue(pluginId, out pluginSettingsNode))
            {
                XmlDocument pluginSettingsXml = new XmlDocument();
                pluginSettingsXml.LoadXml(pluginSettingsNode);

                XmlNode node = pluginSettingsXml.SelectSingleNode("descendant::" + FrameRateNodeName);
                if (node != null)
                {
                    // When the text cannot be parsed, TryParse still writes 0 into
                    // analysisFrameRate, which replaces the caller's value.
                    Double.TryParse(node.InnerText, NumberStyles.Number,
                                    NumberFormatInfo.InvariantInfo,
                                    out analysisFrameRate);
                }
            }
        }

        /// <summary>
        /// Chooses what StorageServerPlugin does with a plugin host: forward a command to it, or
        /// detach the OnSettingsChanged handler.
        /// </summary>
        private enum PluginAction
        {
            DisableEnablePluginControl,
            RemovePluginHandler
        }

        /// <summary>
        /// Forwards cmd to the host when asked to enable or disable the plugin's control, and
        /// ignores cmd when removing the handler.
        /// </summary>
        private void StorageServerPlugin(AddInHost addInHost, string cmd, PluginAction flag)
        {
            SSUIAddInHost ssUIAddInHost = (SSUIAddInHost)addInHost;

            if (ssUIAddInHost != null)
            {
                if (flag == PluginAction.DisableEnablePluginControl)
                {
                    addInHost.SendCommand(cmd);
                }
                else if (flag == PluginAction.RemovePluginHandler)
                {
                    ssUIAddInHost.settingsHandler -= OnSettingsChanged;
                }
            }
        }

        /// <summary>
        /// Collapses every aspect ratio item except not-specified. It then shows the 4 : 3 or 16 :
        /// 9 item for each AspectRatio node whose Value text matches one of them exactly, spaces
        /// included. Other values are ignored.
        /// </summary>
        private void InitContinuousAspectRatioControl(XmlNodeList aspectNodeList)
        {
            HideAspectRatioControlValues();

            if (aspectNodeList != null || m_hasAxisCameraModel)
            {
                XmlNode tempNode = null;

                foreach (XmlNode aspect in aspectNodeList)
                {
                    tempNode = aspect.SelectSingleNode("Value");
                    if (tempNode != null && !String.IsNullOrEmpty(tempNode.InnerText))
                    {
                        string aspectRatio = tempNode.InnerText;
                        switch (aspectRatio)
                        {
                            case "4 : 3":
                                controlComboBoxItemAspect4_3.Visibility = Visibility.Visible;
                                break;
                            case "16 : 9":
                                controlComboBoxItemAspect16_9.Visibility = Visibility.Visible;
                                break;
                        }
                    }
                }
            }
            else
            {
                // The dialog cannot offer a valid choice without this data, so the failure is
                // logged with the server and camera ids and the window is closed.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error,
                    "The Edit Schedule dialog was closed while populating the aspect ratio or resolution controls. " +
                    "Ssg ID: " + m_ssgId + " Camera ID: " + m_camId);
                Close();
            }
        }

        /// <summary>
        /// Searches the given aspect ratio node for its Resolution options and shows the matching
        /// resolution items.
        /// </summary>
        private void InitContinuousResolutionControl(XmlNode aspectNode)
        {
            InitContinuousFrameRateResolutionValues(aspectNode, "Resolution", controlComboBoxResolutionContinuous);
        }

        /// <summary>
        /// Fills the video format list through the shared helper, in the static recording mode.
        /// </summary>
        private void InitContinuousVideoFormatControl()
        {
            SetVideoFormatInMotionComboBox(controlComboBoxVideoFormatContinuous,
                                           RecModeType.Static);
        }

        /// <summary>
        /// Adds the frame rate options found under the video format node to the frame rate list.
        /// </summary>
        private void InitContinuousFrameRateControl(XmlNode videoFormatNode)
        {
            InitContinuousFrameRateResolutionValues(videoFormatNode, "FrameRate", controlComboBoxFrameRateContinuous);
        }

        /// <summary>
        /// Order matters: the controls are reset and given placeholder values first. When
        /// capabilities exist, they are cleared again so that the placeholder video format and
        /// frame rate items are dropped. The lists are then refilled from the VideoFormat element,
        /// in the order video format, aspect ratio, frame rate, audio. A missing VideoFormat
        /// element leaves the cleared controls as they are.
        /// </summary>
        private void InitContinuousControls()
        {
            ClearControlValues();
            SetTempValue();
            if (m_camSettDocForInit != null)
            {
                ClearControlValues();
                XmlNode videoFormat = m_camSettDocForInit.SelectSingleNode("descendant::VideoFormat");
                if (videoFormat != null)
                {
                    InitContinuousVideoFormatControl();
                    XmlNodeList aspectNodeList = videoFormat.SelectNodes("descendant::AspectRatio");
                    // The check matches the one inside InitContinuousAspectRatioControl; on
                    // failure the dialog is logged and closed, and the return stops the remaining
                    // controls from being filled on a closing window.
                    if (aspectNodeList != null || m_hasAxisCameraModel)
                    {
                        InitContinuousAspectRatioControl(aspectNodeList);
                    }
                    else
                    {
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error,
                    "The Edit Schedule dialog was closed while populating the aspect ratio or resolution controls. " +
                    "Ssg ID: " + m_ssgId + " Camera ID: " + m_camId);
                        Close();
                        return;
                    }
                    InitContinuousFrameRateControl(videoFormat);

                    if (m_cameraList.Count == 1)
                    {
                        m_isAudioSupported = IsAudioSupported(m_ssgId, m_camId);
                        // Audio can only be turned on when the single camera supports it and
                        // capability data is present.
                        controlCheckBoxAudioContinuous.IsEnabled = (m_isAudioSupported && m_camSettDocForInit != null);
                    }
                    else
                    {
                        controlCheckBoxAudioContinuous.IsEnabled = IsAudioSupportedForMulti();
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether one camera in a group has an Axis model
        /// </summary>
        /// <returns>true - a camera has Axis model, false - otherwise</returns>
        private bool HasAxisCameraModel()
        {
            // Stops at the first camera whose server and camera id the video manager reports as an
            // Axis model. An empty camera list gives false.
            string ssgId;
            string camId;
            for (int index = 0; index < m_cameraList.Count; index++)
            {
                ssgId = GetSSGIdForCam(m_cameraList[index]);
                camId = GetCamId(m_cameraList[index]);
                if (m_videoMngr.IsAxisCameraModel(ssgId, camId))
                {
                    return true;
                }
            }

            return false;
        }

            /// <summary>
		/// Filter supported resolution values of the selected aspect ratio and show these in the combo box
		/// </summary>
		/// <param name="aspectRatioComboBox">Combo Box containing aspect ratios</param>
		
        private void FilterSupportedResolutionOfAspectRatio(ComboBox aspectRatioComboBox)
        {
            // Collapses all resolution items except not-specified, then finds the first
            // AspectRatio node whose Value text equals the current aspect ratio selection from
            // GetAspectRatio and shows only that node's resolutions. When no node matches, the
            // resolutions stay hidden. When there are no AspectRatio nodes at all, the dialog logs
            // the error and closes.
            if (m_camSettDocForInit != null)
            {
                HideResolutionControlValues();
                XmlNodeList aspectNodeList = m_camSettDocForInit.SelectNodes("descendant::VideoFormat/AspectRatio");

                if (aspectNodeList != null && aspectNodeList.Count > 0)
                {
                    
                    XmlNode aspectRatio = null;
                    string aspectRatioValue = null;

                        foreach (XmlNode node in aspectNodeList)
                        {
                            aspectRatio = node.SelectSingleNode("Value");

                            if (aspectRatio != null)
                            {
                                aspectRatioValue = GetAspectRatio();

                                if (aspectRatioValue.Equals(aspectRatio.InnerText))
                                {
                                    InitContinuousResolutionControl(node);
                                    break;
                                }
                            }
                        }
                }
                else
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error,
                    "The Edit Schedule dialog was closed while populating the aspect ratio or resolution controls. " +
                    "Ssg ID: " + m_ssgId + " Camera ID: " + m_camId);
                    Close();
                }
            }
        }

        /// <summary>
        /// The aspect ratio and resolution lists have fixed items, so they are collapsed rather
        /// than removed. The aspect ratio list keeps its not-specified item visible, while the
        /// resolution list collapses all of its items. The video format and frame rate lists are
        /// filled at run time, so they are emptied.
        /// </summary>
        private void ClearControlValues()
        {

            ComboBoxItem item;
            foreach (object obj in (IEnumerable)this.controlComboBoxAspectRatioContinuous.Items)
            {
                item = (ComboBoxItem)obj;
                if (!item.Content.ToString().Equals(Application.Current.FindResource("controlComboBoxNotSpecified")))
                    item.Visibility = Visibility.Collapsed;
            }
            controlComboBoxFrameRateContinuous.Items.Clear();
            controlComboBoxVideoFormatContinuous.Items.Clear();
            foreach (object obj in (IEnumerable)this.controlComboBoxResolutionContinuous.Items)
            {
                item = (ComboBoxItem)obj;
                item.Visibility = Visibility.Collapsed;
            }
        }

        private void HideResolutionControlValues()
        {
            foreach (object obj in (IEnumerable)this.controlComboBoxResolutionContinuous.Items)
            {
                ComboBoxItem item = (ComboBoxItem)obj;
                if (!item.Content.ToString().Equals(Application.Current.FindResource("controlComboBoxNotSpecified")))
                    item.Visibility = Visibility.Collapsed;
            }
        }

        private void HideAspectRatioControlValues()
        {
            foreach (object obj in (IEnumerable)this.controlComboBoxAspectRatioContinuous.Items)
            {
                ComboBoxItem item = (ComboBoxItem)obj;
                if (!item.Content.ToString().Equals(Application.Current.FindResource("controlComboBoxNotSpecified")))
                    item.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Placeholder values shown before capabilities are applied: not-specified aspect ratio and
        /// resolution, and MJPEG as the only video format. For an Axis model, the frame rate list
        /// holds every FrameRateValue from the default camera settings and selects "5". If "5" is
        /// not among them, IndexOf gives -1 and nothing is selected. Any other model gets a single
        /// "5".
        /// </summary>
        private void SetTempValue()
        {

            string mjpeg = Application.Current.FindResource("controlComboBoxMjpeg").ToString();
            controlComboBoxAspectRatioContinuous.SelectedIndex = 0;
            controlComboBoxResolutionContinuous.SelectedIndex = 0;
            controlComboBoxVideoFormatContinuous.Items.Add(mjpeg);
            controlComboBoxVideoFormatContinuous.SelectedIndex = 0;
            // The model check is a case-sensitive substring test on the model name.
            if (m_videoMngr.GetCamModel(m_ssgId, m_camId).Contains("Axis"))
            {
                XmlDocument tempDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, @"<DefaultCameraSettings/>");
                XmlNodeList tempList = tempDoc.SelectNodes("descendant::FrameRateValue");
                for (int i = 0; i < tempList.Count; i++)
                    controlComboBoxFrameRateContinuous.Items.Add(tempList.Item(i).InnerText);

                controlComboBoxFrameRateContinuous.SelectedIndex = controlComboBoxFrameRateContinuous.Items.IndexOf("5");
            }

            else
            {
                controlComboBoxFrameRateContinuous.Items.Add("5");
                controlComboBoxFrameRateContinuous.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Finds the first element of the given type at any depth under xmlNode and walks its
        /// Option children. Known resolution names show the matching fixed item. Any other text,
        /// which includes every frame rate, is appended to comboBox as a string. A missing element
        /// or an empty option list leaves the controls unchanged.
        /// </summary>
        private void InitContinuousFrameRateResolutionValues(XmlNode xmlNode, string type, ComboBox comboBox)
        {
            XmlNode node = xmlNode.SelectSingleNode("descendant::" + type);

            if (node != null)
            {
                if (string.Equals(type, "Resolution"))
                {
                    controlComboBoxItemNotSpecified002.Visibility = Visibility.Visible;
                }

                XmlNodeList optionList = node.SelectNodes("Option");

                if (optionList.Count > 0)
                {
                    for (int i = 0; i < optionList.Count; i++)
                    {
                        XmlNode option = optionList[i];
                        if (option != null)
                        {

                            // Frame rate options are taken in document order and the loop ends at
                            // the first one whose converted value is above 5. For example, options
                            // 1, 2, 5, 10, 15 add 1, 2 and 5, and the loop stops at 10.
                            if (string.Equals(type, "FrameRate"))
                            {
                                string optionValue = option.InnerText;
                                if (Convert.ToSingle(optionValue, CultureInfo.InvariantCulture) > 5)
                                {
                                    break;
                                }
                            }

                            switch (option.InnerText)
                            {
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
                                    comboBox.Items.Add(option.InnerText);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one saved value from the continuous camera settings and selects it in the matching
        /// control. An empty or missing value leaves the control as it is. An unknown control name
        /// is ignored.
        /// </summary>
        private void LoadValuesInContinuousComboBox(XmlNode continuousCamSett, string control)
        {
            string value = m_camSettingsMngr.GetValueOfControl(continuousCamSett, control);

            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            switch (control)
            {
                case "AspectRatio":
                    SetAspectRatioComboBox(value, controlComboBoxAspectRatioContinuous);
                    break;

                case "Resolution":
                    // A resolution name with no index gives -1, and the current selection is kept.
                    int index = ConfigUtilities.GetResolutionIndex(value.ToString());
                    if (index != -1)
                    {
                        controlComboBoxResolutionContinuous.SelectedIndex = index;
                    }
                    break;

                case "VideoFormat":
                    SetSelectedVideoFormat(value, controlComboBoxVideoFormatContinuous);
                    break;

                case "FrameRate":
                    // Frame rate is resolved with the video format list, so the video format must
                    // already be selected.
                    LoadValuesforFrameRate(controlComboBoxVideoFormatContinuous, controlComboBoxFrameRateContinuous, value);
                    break;
            }
        }

        //Shows video formats in the Edit schedule dialog even when they were not retrieved from the camera
        private void SetSelectedVideoFormat(string value, ComboBox cmbVideoFormat)
        {
            int videoFormatIndex = -1;
            if (value.ToString() == "MJPEG")
            {
                videoFormatIndex = cmbVideoFormat.Items.IndexOf(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
            }
            else if (value.ToString() == "MPEG-4")
            {
                videoFormatIndex = cmbVideoFormat.Items.IndexOf(FindResource("controlComboBoxMpeg4WithDash").ToString());
                if (videoFormatIndex == -1)
                {
                    cmbVideoFormat.Items.Add(FindResource("controlComboBoxMpeg4WithDash"));
                    videoFormatIndex = cmbVideoFormat.Items.IndexOf(FindResource("controlComboBoxMpeg4WithDash").ToString());
                }
            }
            else if (value.ToString() == "H.264")
            {
                videoFormatIndex = cmbVideoFormat.Items.IndexOf(FindResource("controlComboBoxH264WithPeriod").ToString());
                if (videoFormatIndex == -1)
                {
                    cmbVideoFormat.Items.Add(FindResource("controlComboBoxH264WithPeriod"));
                    videoFormatIndex = cmbVideoFormat.Items.IndexOf(FindResource("controlComboBoxH264WithPeriod").ToString());
                }
            }
            if (videoFormatIndex != -1)
            {
                cmbVideoFormat.SelectedIndex = videoFormatIndex;
            }
        }
    
    /// <summary>
    /// Applies the saved continuous settings on top of the choices built from camera capabilities.
    /// If the cache has no Continuous element, nothing is loaded and the capability defaults stay.
    /// Aspect ratio, resolution and video format are set before frame rate because frame rate
    /// loading depends on the video format.
    /// </summary>
    private void LoadValuesInContinuousControls()
    {
        XmlNode advRecSettControl = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Continuous");

        if (advRecSettControl == null)
        {
            //Advanced recording settings are not received from the Recorder
            return;
        }

        XmlNode continuousCamSett = advRecSettControl.SelectSingleNode("descendant::CameraSettingsInfo");

        if (continuousCamSett != null)
        {
            string audio = m_camSettingsMngr.GetValueOfControl(continuousCamSett, "Audio");

            // The comparison is case-sensitive against "True" and "False"; any other text leaves
            // the audio check box as it was.
            if (!string.IsNullOrEmpty(audio))
            {
                if (string.Compare(audio, Boolean.TrueString) == 0)
                {
                    controlCheckBoxAudioContinuous.IsChecked = true;
                }
                else if (string.Compare(audio, Boolean.FalseString) == 0)
                {
                    controlCheckBoxAudioContinuous.IsChecked = false;
                }
            }
            LoadValuesInContinuousComboBox(continuousCamSett, "AspectRatio");
            LoadValuesInContinuousComboBox(continuousCamSett, "Resolution");
            LoadValuesInContinuousComboBox(continuousCamSett, "VideoFormat");
            LoadValuesInContinuousComboBox(continuousCamSett, "FrameRate");
            // Called last, once every control holds its saved value, with the stored frame rate
            // and the streaming check box in static recording mode.
            CheckIfEditScheduleItem(controlComboBoxFrameRateContinuous, controlComboBoxVideoFormatContinuous,
                                               controlCheckBoxStreamingRec, m_selectedFrameRateValue,
                                               RecModeType.Static);
        }
    }
}
}
