/*
 * Drives the modal viewer settings dialog: the constructor pulls several XML setting groups from
 * the shared settings provider and binds dialog controls to them, mostly two-way, so edits land
 * directly in those nodes. Plugin edits work on a cloned plugin document shown through a static
 * XmlDataProvider, and pending changes are tracked as id lists instead of being applied at once.
 * When OK is clicked, the combo's frame-rate text is normalised, every group is handed back to the
 * provider and saved, and one worker thread per pending plugin change applies it through the
 * plugin manager under a lock. Closing the window detaches the plugin list binding from the shared
 * provider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Schema;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

using Viewer.Interfaces;
using VCM;
using SSC;
using VLM;
using ViewerComm.CMN;
using VPM;
using CMD;
using ConnectedSsgIds = System.Collections.ObjectModel.Collection<string>;
namespace Viewer
{
    public sealed partial class ViewerSettings : Window, IModalProperty
    {
        #region Static and Const Data

        /// <summary>
        /// Pixels subtracted from the tab container width in OnSourceInitialized before the
        /// leftover space is split among the visible tabs.
        /// </summary>
        private const double TabAutoLayoutThreshold = 4.0; // threshold to perform tab control auto layout
        /// <summary>
        /// Maximum text length for spin boxes whose upper bound fits in two digits, such as the
        /// audio timer (0 to 60) and the flash indicator (1 to 99).
        /// </summary>
        private const int TwoDigitLength = 2;
        /// <summary>
        /// Maximum text length for the manual recording duration spin box, whose range of 30 to 300
        /// needs three digits.
        /// </summary>
        private const int ThreeDigitLength = 3;

        #endregion Static and Const Data

        #region MemberVariables

        /// <summary>
        /// Setting group nodes taken from the provider in the constructor; bindings edit them in
        /// place, and OnOkClick passes each one back to the provider by the same key it was read
        /// with.
        /// </summary>
        private XmlNode m_RecordingOptions = null;
        /// <summary>
        /// Holds the full screen mode flag bound on the General tab.
        /// </summary>
        private XmlNode m_MainWindowOptions = null;
        /// <summary>
        /// Read and written back on OK, but no control in this dialog binds to it.
        /// </summary>
        private XmlNode m_ScheduleItemOptions = null;
        /// <summary>
        /// Source for the max live frame rate, adaptive frame rate, large fonts, audio timer and
        /// operator notification bindings.
        /// </summary>
        private XmlNode m_VideoWindowsOptions = null;
        /// <summary>
        /// Holds the live events log, timeline and acknowledgement subnodes bound on the Event
        /// Notification tab.
        /// </summary>
        private XmlNode m_EventNotificationOptions = null;
        /// <summary>
        /// Used on both the General tab (layout save prompt) and the Event Notification tab (show
        /// video window).
        /// </summary>
        private XmlNode m_LayoutUIOptions = null;
        /// <summary>
        /// Holds one flag per event type, each bound to a checkbox on the Event Display tab.
        /// </summary>
        private XmlNode m_EventDisplayOptions = null;
        /// <summary>
        /// Private clone of the plugin manager's document; the list box and the add/remove calls
        /// edit only this copy until the worker threads run after OK.
        /// </summary>
        private XmlDocument m_ViewerPluginXmlDom = null;

        /// <summary> To manage Synchronization in Viewer Settings</summary>
        private XmlNode m_SynchronizationOptions = null;

        /// <summary> Viewer Global Setting</summary>
        private CMN_ViewerSettingsDataProvider m_viewSetDataProvider = null;

        /// <summary>
        /// Singleton plugin manager; also the object the worker threads lock on so their
        /// add/remove/save sequences do not interleave.
        /// </summary>
        private VPM_ViewerPluginMngr m_ViewerPluginMngr = null;

        /// <summary>XmlDataProvider for PluginsInfo</summary>
        private static XmlDataProvider m_xmldp;

        /// <summary>Thread to Add and Remove Plugins</summary>
        private Thread m_PluginThread;

        /// <summary>Plugins to be added</summary>
        private Dictionary<int, string> m_ViewerPluginsToBeAdded;

        /// <summary>Plugins to be remove</summary>
        private Collection<int> m_ViewerPluginsToBeRemoved;

        /// <summary>
        /// Last temporary id handed out; starts at the value GetPluginId returns for the cloned
        /// document and is pre-incremented for each added plugin.
        /// </summary>
        private int m_TempPluginId;

        private RoutedEventHandler m_maxLiveFrLostFocusHandler;

        #endregion MemberVariables

        #region Public Methods

        /// <summary>
        /// Function to get modality info
        /// </summary>
        /// <returns>Modality info of this dialog</returns>
        /// <seealso cref="Viewer.Interfaces.IModalProperty"/>
        bool IModalProperty.IsModal() // from IModalProperty
        {
            // Always modal, so callers querying IModalProperty treat this dialog as blocking.
            return true;
        }
        #endregion Public Methods
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewerSettings()
        {
            // Must run first, because every later step touches named controls created by the XAML.
            InitializeComponent();

            // get a reference (not a clone!) to the actual object's settings
            m_viewSetDataProvider = CMN_ViewerSettingsDataProvider.GetInstance();

            // get settings
            m_RecordingOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.RecordingOption);
            // Each lookup may return null; the Initialize methods test each node for null before
            // binding to it.
            m_MainWindowOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.UserInterface);
            m_ScheduleItemOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.ScheduleItem);
            m_VideoWindowsOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.VideoWindows);
            m_EventNotificationOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.EventNotification);
            m_LayoutUIOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.LayoutWindow);
            m_EventDisplayOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.EventDisplay);

           // To Initialize Storage Synch Node
            m_SynchronizationOptions = m_viewSetDataProvider.GetGroupSetting(keyWords.Synchronization);

            // These run after all group nodes are fetched, since each binds controls to those
            // fields.
            InitializeGeneral();
            InitializeEventNotification();
            InitializeEventDisplay();
            // Decides Plugins tab visibility from the command line switch and the user's group on
            // connected storage servers.
            ShowVPlugin();

            // Plugins Tab
            m_ViewerPluginMngr = VPM_ViewerPluginMngr.GetInstance();
            
            // Create XmlDataProvider clone for plugins only.
            m_ViewerPluginXmlDom = m_ViewerPluginMngr.PluginDom.Clone() as XmlDocument;
            // The provider is static, so it is created only for the first dialog instance and then
            // reused; its Document is swapped to this instance's clone below.
            if (m_xmldp == null)
            {
                m_xmldp = new XmlDataProvider();
            }
            // Binding to the clone means list box changes reflect Add/Remove edits immediately
            // without touching the manager's live document.
            m_xmldp.Document = m_ViewerPluginXmlDom;
            // Each ViewerPluginInfo element becomes one list item, so SelectedItem in the handlers
            // below is an XmlNode.
            m_xmldp.XPath = "/Plugins/ViewerPlugins/ViewerPluginInfo";
            Binding binding = new Binding();
            binding.Source = m_xmldp;
            this.controlListBoxBoxPlugin.SetBinding(ListBox.ItemsSourceProperty, binding);

            // Unhooks the shared provider when the window closes so it does not keep this
            // instance's document bound.
            this.Closed += OnClosed;

            // Seeds the temporary id counter from the clone; OnAddPluginClick increments it before
            // use, so the first added plugin gets this value plus one.
            m_TempPluginId = m_ViewerPluginMngr.GetPluginId(this.m_ViewerPluginXmlDom);
            m_ViewerPluginsToBeAdded = new Dictionary<int, string>();
            m_ViewerPluginsToBeRemoved = new Collection<int>();

            // Remove and settings stay disabled until OnSelected sees a suitable plugin item.
            this.controlButtonRemove001.IsEnabled = false;
            this.controlButtonPluginSettings.IsEnabled = false;

            // Add and Remove are disabled when the user lacks EditViewerSettings on the connected
            // servers; OnSelected repeats this check before enabling Remove.
            VCM_ConfigMngr vcm_ConfigManager = VCM_ConfigMngr.GetInstance();
            ConnectedSsgIds connectedSsg = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            if (!vcm_ConfigManager.HasPermissions(connectedSsg, VCM_PermissionType.EditViewerSettings))
            {
                this.controlButtonAdd.IsEnabled = false;
                this.controlButtonRemove001.IsEnabled = false;
            }

            // Applies the same permission to the settings panels; uses the list that excludes
            // servers being disconnected.
            EnableDisableTabs();
            m_maxLiveFrLostFocusHandler = OnCmbMaxLiveFrameRateLostFocus;

            // Disables the input method on the numeric spin boxes so only direct key input reaches
            // them.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlViewerEditSpinBoxManualRecordingDuration, false);
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlViewerEditSpinBoxAudioTimer, false);
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this.controlViewerEditSpinFlashEventIndicator, false);
            //Disable IME for MaxLiveFrameRate
            InputValidator.SetIsInputMethodEnabled(this.controlComboBoxMaxLiveFrameRate);
        }

        /// <summary>
        /// Public so the panels can be re-evaluated after construction, for example when server
        /// connections change.
        /// </summary>
        public void EnableDisableTabs()
        {
            // Takes the config manager through ViewerUIUtilities, while the constructor and other
            // handlers call VCM_ConfigMngr.GetInstance().
            VCM_ConfigMngr vcm_ConfigManager = ViewerUIUtilities.VcmConfigMngr;
            // Servers that are currently being disconnected are left out of the permission check.
            ConnectedSsgIds connectedSsg = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIdsWithoutOngoingDisconnection();
            bool bHasPermissionToChangeSettings = vcm_ConfigManager.HasPermissions(connectedSsg, VCM_PermissionType.EditViewerSettings);
            // Disabling the stack panels also disables every control inside them; the true or
            // false result is applied to all three panels alike.
            this.controlStackPanel001.IsEnabled = bHasPermissionToChangeSettings;
            this.controlStackPanel003.IsEnabled = bHasPermissionToChangeSettings;
            this.controlStackPanel004.IsEnabled = bHasPermissionToChangeSettings;
        }

        /// <summary>
        /// OnClosed event of the ViewerSettings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosed(object sender, EventArgs e)
        {
            // Runs on every close path, OK or otherwise, because it is attached to Closed rather
            // than to a button.
            ClearBinding();
        }

        /// <summary>
        /// Leaves the static provider empty so the next dialog instance starts from its own cloned
        /// document.
        /// </summary>
        private void ClearBinding()
        {
             // Removes the ItemsSource binding first so the list box does not react to the
             // provider being cleared.
             BindingOperations.ClearAllBindings(this.controlListBoxBoxPlugin);
             if (m_xmldp != null)
             {
                 m_xmldp.Document = null;
                 m_xmldp.XPath = null;
             }
        }

        #endregion Constructors
        #region Private Methods

        /// <summary>
        /// Initializes General Tab
        /// </summary>
        private void InitializeGeneral()
        {
            // Any exception ends the method silently, so bindings after the failing step are left
            // unset while earlier ones remain.
            try
            {
                // Video window bindings are made only when that group exists; the other groups are
                // checked separately below.
                if (m_VideoWindowsOptions != null)
                {
                    // Items are localised first so their text uses the same decimal separator as
                    // the node value set on the next lines.
                    LocalizeMaxLiveFrameRateComboBoxItems();
                    XmlNode maxLiveFrameRateNode = m_VideoWindowsOptions.SelectSingleNode("MaxLiveFrameRate");
                    // Rewrites the stored value with the local decimal separator, e.g. "12.5"
                    // shown as "12,5" in a comma-decimal culture; OnOkClick converts it back to
                    // invariant form.
                    maxLiveFrameRateNode.InnerText = ViewerUIUtilities.LocalizeDecimalSeparator(maxLiveFrameRateNode.InnerText);

                    // One binding object drives both SelectedValue and Text so a value not among
                    // the items still shows as typed text.
                    Binding bindingMaxLiveFrameRate = new Binding();
                    bindingMaxLiveFrameRate.Source = m_VideoWindowsOptions;
                    bindingMaxLiveFrameRate.XPath = "MaxLiveFrameRate";
                    // OneWay because the edited text is written to the node by OnOkClick after
                    // reparsing, not by the binding.
                    bindingMaxLiveFrameRate.Mode = BindingMode.OneWay;
                    // SelectedValue picks the matching item when the stored text equals one of the
                    // localised items.
                    this.controlComboBoxMaxLiveFrameRate.SetBinding(Selector.SelectedValueProperty, bindingMaxLiveFrameRate);
                    // Text covers custom rates that match no item.
                    this.controlComboBoxMaxLiveFrameRate.SetBinding(ComboBox.TextProperty, bindingMaxLiveFrameRate);
                    // Lost focus hands validation to InputValidator; the drop-down handler keeps
                    // typed values from being lost.
                    this.controlComboBoxMaxLiveFrameRate.LostFocus += OnCmbMaxLiveFrameRateLostFocus;
                    // Keeps the typed text visible and matched to an item when the list opens.
                    this.controlComboBoxMaxLiveFrameRate.DropDownOpened += OnCmbMaxLiveFrameRateDropDownOpened;
                    
                    //AdaptiveFrameRate
                    Binding binding_AdaptiveFrameRate = new Binding();
                    binding_AdaptiveFrameRate.Source = m_VideoWindowsOptions;
                    binding_AdaptiveFrameRate.XPath = "AutoAdjustFrameRate";
                    // TwoWay, so toggling the checkbox writes "True"/"False" text back into
                    // AutoAdjustFrameRate on the node.
                    binding_AdaptiveFrameRate.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxAutoAdjustFrameRate.SetBinding(CheckBox.IsCheckedProperty, binding_AdaptiveFrameRate);

                    // Large Font support
                    Binding binding_LargeFonts = new Binding();
                    binding_LargeFonts.Source = m_VideoWindowsOptions;
                    binding_LargeFonts.XPath = "UseLargeFonts";
                    binding_LargeFonts.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxUseLargeFonts.SetBinding(CheckBox.IsCheckedProperty, binding_LargeFonts);

                    //AudioTimer
                    Binding binding_AudioTimer = new Binding();
                    binding_AudioTimer.Source = m_VideoWindowsOptions;
                    binding_AudioTimer.XPath = "AudioTimer";
                    binding_AudioTimer.Mode = BindingMode.TwoWay;
                    // Audio timer is limited to 0 to 60 in steps of 1; the two-digit MaxLength
                    // matches the upper bound.
                    this.controlViewerEditSpinBoxAudioTimer.SetMinMaxValues(0, 60, 1);
                    // Binds the spin box's inner text box, so the node receives whatever text
                    // passes that control.
                    this.controlViewerEditSpinBoxAudioTimer.controlTextBoxValue.SetBinding(TextBox.TextProperty, binding_AudioTimer);
                    // Limits typing to two characters, e.g. "60" but not "600".
                    this.controlViewerEditSpinBoxAudioTimer.controlTextBoxValue.MaxLength = TwoDigitLength;
                }

                // Recording options are bound independently; a missing group leaves only the
                // duration spin box unbound.
                if (m_RecordingOptions != null)
                {
                    //ManualRecordingDuration

                    Binding binding_ManualRecordingDuration = new Binding();
                    binding_ManualRecordingDuration.Source = m_RecordingOptions;
                    binding_ManualRecordingDuration.XPath = "ManualRecordingDuration";
                    binding_ManualRecordingDuration.Mode = BindingMode.TwoWay;
                    
                    // Manual recording duration range is 30 to 300; no step argument is passed
                    // here, unlike the audio timer.
                    this.controlViewerEditSpinBoxManualRecordingDuration.SetMinMaxValues(30, 300);
                    this.controlViewerEditSpinBoxManualRecordingDuration.controlTextBoxValue.SetBinding(TextBox.TextProperty, binding_ManualRecordingDuration);
                    this.controlViewerEditSpinBoxManualRecordingDuration.controlTextBoxValue.MaxLength = ThreeDigitLength;
                }

                // Full screen mode is the only setting taken from the user interface group.
                if (m_MainWindowOptions != null)
                {
                    Binding binding_FullScreenMode = new Binding();
                    binding_FullScreenMode.Source = m_MainWindowOptions;
                    binding_FullScreenMode.XPath = "FullScreenMode";
                    binding_FullScreenMode.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxFullScreenMode.SetBinding(CheckBox.IsCheckedProperty, binding_FullScreenMode);
                }

                // Only the save prompt flag is bound here; the show video window settings of this
                // group are bound in InitializeEventNotification.
                if (m_LayoutUIOptions != null)
                {
                    Binding binding_PromptLayoutSaveChanges = new Binding();
                    binding_PromptLayoutSaveChanges.Source = m_LayoutUIOptions;
                    binding_PromptLayoutSaveChanges.XPath = "PromptLayoutSaveChanges";
                    binding_PromptLayoutSaveChanges.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxPromptLayoutSaveChanges.SetBinding(CheckBox.IsCheckedProperty, binding_PromptLayoutSaveChanges);
                }

                // Binds the flag for displaying time out of sync; ToggleButton.IsCheckedProperty
                // is the same property CheckBox exposes.
                if(m_SynchronizationOptions != null)
                {
                    Binding binding_TimeOutOfSynchDisplay = new Binding();
                    binding_TimeOutOfSynchDisplay.Source = m_SynchronizationOptions;
                    binding_TimeOutOfSynchDisplay.XPath = "TimeOutOfSynchDisplay";
                    binding_TimeOutOfSynchDisplay.Mode = BindingMode.TwoWay;
					this.controlCheckBoxDisplayTimeOutOfSynch.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding_TimeOutOfSynchDisplay);
                }
                
            }
            catch
            {

            }

        }

        /// <summary>
        /// Rewrites every drop-down item with the local decimal separator so items compare equal to
        /// the localised stored value.
        /// </summary>
        private void LocalizeMaxLiveFrameRateComboBoxItems()
        {
            // Items are replaced in place by index, which keeps their order and count unchanged.
            for (int i = 0; i < this.controlComboBoxMaxLiveFrameRate.Items.Count; i++)
            {
                string item = this.controlComboBoxMaxLiveFrameRate.Items[i].ToString();
                // Each item is turned into its string form before conversion, so the stored items
                // become strings.
                this.controlComboBoxMaxLiveFrameRate.Items[i] = ViewerUIUtilities.LocalizeDecimalSeparator(item);
            }
        }

        /// <summary>
        /// Runs when the list opens and reconciles the typed text with the item list.
        /// </summary>
        private void OnCmbMaxLiveFrameRateDropDownOpened(object sender, EventArgs e)
        {
            //set actual value to selected value
            string actualText = this.controlComboBoxMaxLiveFrameRate.Text;
            // IndexOf finds an exact string match among the localised items, e.g. "15" selects
            // that item and "17" gives -1.
            this.controlComboBoxMaxLiveFrameRate.SelectedIndex = this.controlComboBoxMaxLiveFrameRate.Items.IndexOf(actualText);
            // No matching item means the user typed a custom rate.
            if (this.controlComboBoxMaxLiveFrameRate.SelectedIndex == -1)
            {
                // PART_EditableTextBox is the standard template part of an editable ComboBox that
                // holds the typed text.
                TextBox txtBoxMaxFR = this.controlComboBoxMaxLiveFrameRate.Template.FindName("PART_EditableTextBox", this.controlComboBoxMaxLiveFrameRate) as TextBox;
                // Puts the typed value back into the edit box after the selection change so the
                // custom rate stays visible.
                txtBoxMaxFR.Text = actualText;
                // Selecting all lets the user replace the custom value with the next keystroke.
                txtBoxMaxFR.SelectAll();
                //that's ok, user set a new value
            }
        }

        /// <summary>
        /// Thin wrapper: validation and correction of the frame rate on focus loss live in
        /// InputValidator.
        /// </summary>
        private void OnCmbMaxLiveFrameRateLostFocus(object sender, RoutedEventArgs e)
        {
            InputValidator.FrameRateLostFocusHandlerViewerSettings(sender, e);
        }
        
        /// <summary>
        /// Key filtering for the frame rate combo is delegated to InputValidator.
        /// </summary>
        private void OnCmbMaxLiveFrameRateKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.FrameRateKeyDownHandler(sender, e);
        }

        /// <summary>
        /// Pasted text into the frame rate combo is checked by InputValidator.
        /// </summary>
        private void FrameRatePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            InputValidator.FrameRatePastingHandler(sender, e);
        }

        /// <summary>
        /// Each typed character is screened by InputValidator before it reaches the combo text.
        /// </summary>
        private void OnFrameRatePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            InputValidator.FrameRatePreviewTextInputHandler(sender, e);
        }

        /// <summary>
        /// Initializes Event Notification Tab
        /// </summary>
        private void InitializeEventNotification()
        {
            // As in InitializeGeneral, an exception silently stops further bindings in this
            // method.
            try
            {
                if (m_EventNotificationOptions != null)
                {
                    // The descendant axis finds the subnode at any depth under the group, not only
                    // as a direct child.
                    XmlNode show_events_in_livelogs_node = m_EventNotificationOptions.SelectSingleNode("descendant::ShowEventsInLiveEventsLog");
                    if (show_events_in_livelogs_node != null)
                    {
                        // Each subnode carries a Value flag bound to a checkbox and a priority
                        // bound to a combo.
                        Binding binding_ShowEventsInLiveEventsLogValue = new Binding();
                        binding_ShowEventsInLiveEventsLogValue.Source = show_events_in_livelogs_node;
                        // The binding XPath is relative to the subnode, so it reads that subnode's
                        // own value element.
                        binding_ShowEventsInLiveEventsLogValue.XPath = "descendant::ShowEventsInLiveEventsLogValue";
                        binding_ShowEventsInLiveEventsLogValue.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxShowLiveEvents.SetBinding(CheckBox.IsCheckedProperty, binding_ShowEventsInLiveEventsLogValue);

                        Binding binding_ShowEventsInLiveEventsLogEventPriority = new Binding();
                        binding_ShowEventsInLiveEventsLogEventPriority.Source = show_events_in_livelogs_node;
                        binding_ShowEventsInLiveEventsLogEventPriority.XPath = "descendant::ShowEventsInLiveEventsLogEventPriority";
                        binding_ShowEventsInLiveEventsLogEventPriority.Mode = BindingMode.TwoWay;
                        // Priority is bound to SelectedIndex, so the stored text is the item
                        // position, e.g. "2" selects the third entry.
                        this.controlComboBoxLiveEventsEqualOrHigher.SetBinding(Selector.SelectedIndexProperty, binding_ShowEventsInLiveEventsLogEventPriority);

                    }

                    // Same value/priority pair for the timeline; skipped if the subnode is absent.
                    XmlNode show_events_in_timeline_node = m_EventNotificationOptions.SelectSingleNode("descendant::ShowEventsInTimeline");
                    if (show_events_in_timeline_node != null)
                    {
                        Binding binding_ShowEventsInTimelineValue = new Binding();
                        binding_ShowEventsInTimelineValue.Source = show_events_in_timeline_node;
                        binding_ShowEventsInTimelineValue.XPath = "descendant::ShowEventsInTimelineValue";
                        binding_ShowEventsInTimelineValue.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxShowTimeLine.SetBinding(CheckBox.IsCheckedProperty, binding_ShowEventsInTimelineValue);

                        Binding binding_ShowEventsInTimelineEventPriority = new Binding();
                        binding_ShowEventsInTimelineEventPriority.Source = show_events_in_timeline_node;
                        binding_ShowEventsInTimelineEventPriority.XPath = "descendant::ShowEventsInTimelineEventPriority";
                        binding_ShowEventsInTimelineEventPriority.Mode = BindingMode.TwoWay;
                        this.controlComboBoxTimelineEqualOrHigher.SetBinding(Selector.SelectedIndexProperty, binding_ShowEventsInTimelineEventPriority);

                    }
                }

                // Show video window lives under the layout group rather than the event
                // notification group.
                if (m_LayoutUIOptions != null)
                {
                    XmlNode show_video_window_node = m_LayoutUIOptions.SelectSingleNode("descendant::ShowVideoWindow");
                    if (show_video_window_node != null)
                    {
                        Binding binding_ShowVideoWindowValue = new Binding();
                        binding_ShowVideoWindowValue.Source = show_video_window_node;
                        binding_ShowVideoWindowValue.XPath = "descendant::ShowVideoWindowValue";
                        binding_ShowVideoWindowValue.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxShowVideoWindow.SetBinding(CheckBox.IsCheckedProperty, binding_ShowVideoWindowValue);

                        Binding binding_ShowVideoWindowEventPriority = new Binding();
                        binding_ShowVideoWindowEventPriority.Source = show_video_window_node;
                        binding_ShowVideoWindowEventPriority.XPath = "descendant::ShowVideoWindowEventPriority";
                        binding_ShowVideoWindowEventPriority.Mode = BindingMode.TwoWay;
                        this.controlComboBoxVideoWindowEqualOrHigher.SetBinding(Selector.SelectedIndexProperty, binding_ShowVideoWindowEventPriority);

                    }
                }

                // Operator notification is taken from the video windows group and also carries the
                // flash, audio and indicator settings.
                if (m_VideoWindowsOptions != null)
                {
                    // All five bindings below share this subnode as their source.
                    XmlNode operator_notification_node = m_VideoWindowsOptions.SelectSingleNode("descendant::OperatorNotification");

                    if (operator_notification_node != null)
                    {
                        Binding binding_OperatorNotificationValue = new Binding();
                        binding_OperatorNotificationValue.Source = operator_notification_node;
                        binding_OperatorNotificationValue.XPath = "descendant::OperatorNotificationValue";
                        binding_OperatorNotificationValue.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxOperatorNotification.SetBinding(CheckBox.IsCheckedProperty, binding_OperatorNotificationValue);

                        Binding binding_OperatorNotificationEventPriority = new Binding();
                        binding_OperatorNotificationEventPriority.Source = operator_notification_node;
                        binding_OperatorNotificationEventPriority.XPath = "descendant::OperatorNotificationEventPriority";
                        binding_OperatorNotificationEventPriority.Mode = BindingMode.TwoWay;
                        this.controlComboBoxNotificationEqualOrHigher.SetBinding(Selector.SelectedIndexProperty, binding_OperatorNotificationEventPriority);

                        #region FlashEventIndicator
                        // Flash event indicator is a spin box value, unlike the other notification
                        // settings which are flags or indexes.
                        Binding binding_FlashEventIndicator = new Binding();
                        binding_FlashEventIndicator.Source = operator_notification_node;
                        binding_FlashEventIndicator.XPath = "descendant::FlashEventIndicator";
                        binding_FlashEventIndicator.Mode = BindingMode.TwoWay;
                        // Range 1 to 99 with a two-character limit set a few lines below.
                        this.controlViewerEditSpinFlashEventIndicator.SetMinMaxValues(1, 99);
                        this.controlViewerEditSpinFlashEventIndicator.controlTextBoxValue.SetBinding(TextBox.TextProperty, binding_FlashEventIndicator);
                        this.controlViewerEditSpinFlashEventIndicator.controlTextBoxValue.MaxLength = TwoDigitLength;
                        #endregion //FlashEventIndicator

                        Binding binding_PlayAudioAlert = new Binding();
                        binding_PlayAudioAlert.Source = operator_notification_node;
                        binding_PlayAudioAlert.XPath = "descendant::PlayAudioAlert";
                        binding_PlayAudioAlert.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxPlayAudioAlert.SetBinding(CheckBox.IsCheckedProperty, binding_PlayAudioAlert);

                        Binding binding_DisplayEventIndicator = new Binding();
                        binding_DisplayEventIndicator.Source = operator_notification_node;
                        binding_DisplayEventIndicator.XPath = "descendant::DisplayEventIndicator";
                        binding_DisplayEventIndicator.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxDisplayEventIndicator.SetBinding(CheckBox.IsCheckedProperty, binding_DisplayEventIndicator);
                    }
                }

                // Event acknowledgement is read from the event notification group, in a second
                // block after the video window settings.
                if (m_EventNotificationOptions != null)
                {
                    XmlNode event_acknowledgement_node = m_EventNotificationOptions.SelectSingleNode("descendant::EventAcknowledgement");

                    if (event_acknowledgement_node != null)
                    {
                        //EventAcknowledgement
                        Binding binding_EventAcknowledgementValue = new Binding();
                        binding_EventAcknowledgementValue.Source = event_acknowledgement_node;
                        binding_EventAcknowledgementValue.XPath = "descendant::EventAcknowledgementValue";
                        binding_EventAcknowledgementValue.Mode = BindingMode.TwoWay;
                        this.controlCheckBoxEventAcknowledgement.SetBinding(CheckBox.IsCheckedProperty, binding_EventAcknowledgementValue);

                        Binding binding_AcknowledgementEventPriority = new Binding();
                        binding_AcknowledgementEventPriority.Source = event_acknowledgement_node;
                        binding_AcknowledgementEventPriority.XPath = "descendant::AcknowledgementEventPriority";
                        binding_AcknowledgementEventPriority.Mode = BindingMode.TwoWay;
                        this.controlComboBoxAcknowledgementEqualOrHigher.SetBinding(Selector.SelectedIndexProperty, binding_AcknowledgementEventPriority);
                    }
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Initializes Event Display Tab
        /// </summary>
        private void InitializeEventDisplay()
        {
            // Exceptions are swallowed here too, leaving later event type checkboxes unbound.
            try
            {
                // Every binding below uses the whole event display group as source and finds its
                // flag with a descendant XPath.
                if (m_EventDisplayOptions != null)
                {
                    // Each event type maps one flag element to one checkbox, all TwoWay, so
                    // toggling writes straight into the group node.
                    Binding binding_MotionDetection = new Binding();
                    binding_MotionDetection.Source = m_EventDisplayOptions;
                    binding_MotionDetection.XPath = "descendant::MotionDetection";
                    binding_MotionDetection.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxMotionDetection.SetBinding(CheckBox.IsCheckedProperty, binding_MotionDetection);

                    Binding binding_Sensor = new Binding();
                    binding_Sensor.Source = m_EventDisplayOptions;
                    binding_Sensor.XPath = "descendant::SensorEvent";
                    binding_Sensor.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxSensor.SetBinding(CheckBox.IsCheckedProperty, binding_Sensor);

                    Binding binding_Trigger = new Binding();
                    binding_Trigger.Source = m_EventDisplayOptions;
                    binding_Trigger.XPath = "descendant::ExternallyTriggeredEvent";
                    binding_Trigger.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxTriggeredEvent.SetBinding(CheckBox.IsCheckedProperty, binding_Trigger);

                    Binding binding_VideoAnalytic = new Binding();
                    binding_VideoAnalytic.Source = m_EventDisplayOptions;
                    binding_VideoAnalytic.XPath = "descendant::VideoAnalytic";
                    binding_VideoAnalytic.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxVideoAnalytic.SetBinding(CheckBox.IsCheckedProperty, binding_VideoAnalytic);

                    Binding binding_AudioDetection = new Binding();
                    binding_AudioDetection.Source = m_EventDisplayOptions;
                    binding_AudioDetection.XPath = "descendant::AudioDetection";
                    binding_AudioDetection.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxAudioDetection.SetBinding(CheckBox.IsCheckedProperty, binding_AudioDetection);

                    // The scream and linked event checkboxes use control names without the usual
                    // control prefix but bind the same way.
                    Binding binding_ScreamDetection = new Binding();
                    binding_ScreamDetection.Source = m_EventDisplayOptions;
                    binding_ScreamDetection.XPath = "descendant::ScreamDetection";
                    binding_ScreamDetection.Mode = BindingMode.TwoWay;
                    this.CheckBoxScreamDetectionInViewerSettings.SetBinding(CheckBox.IsCheckedProperty, binding_ScreamDetection);

                    // Linked event flag bound like the others.
                    Binding binding_Link = new Binding();
                    binding_Link.Source = m_EventDisplayOptions;
                    binding_Link.XPath = "descendant::LinkedEvent";
                    binding_Link.Mode = BindingMode.TwoWay;
                    this.CheckBoxLinkedEventInViewerSettings.SetBinding(CheckBox.IsCheckedProperty, binding_Link);

                    Binding binding_ShowOff = new Binding();
                    binding_ShowOff.Source = m_EventDisplayOptions;
                    binding_ShowOff.XPath = "descendant::ShowOffEvents";
                    binding_ShowOff.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxShowOffEvents.SetBinding(CheckBox.IsCheckedProperty, binding_ShowOff);

                    Binding binding_Recording = new Binding();
                    binding_Recording.Source = m_EventDisplayOptions;
                    binding_Recording.XPath = "descendant::VideoRecording";
                    binding_Recording.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxVideoRecording.SetBinding(CheckBox.IsCheckedProperty, binding_Recording);

                    // RecordingFrameRateReduced is the element behind the high load checkbox.
                    Binding binding_Highload = new Binding();
                    binding_Highload.Source = m_EventDisplayOptions;
                    binding_Highload.XPath = "descendant::RecordingFrameRateReduced";
                    binding_Highload.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxHighLoad.SetBinding(CheckBox.IsCheckedProperty, binding_Highload);

                    Binding binding_LowDiskSpaceWarning = new Binding();
                    binding_LowDiskSpaceWarning.Source = m_EventDisplayOptions;
                    binding_LowDiskSpaceWarning.XPath = "descendant::LowDiskSpaceWarning";
                    binding_LowDiskSpaceWarning.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxLowDiskSpaceWarning.SetBinding(CheckBox.IsCheckedProperty, binding_LowDiskSpaceWarning);

                    // Two file deletion flags: one for camera files deleted, one for files deleted
                    // due to low disk space.
                    Binding binding_CameraFilesDeleted = new Binding();
                    binding_CameraFilesDeleted.Source = m_EventDisplayOptions;
                    binding_CameraFilesDeleted.XPath = "descendant::CameraFilesDeleted";
                    binding_CameraFilesDeleted.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxCameraFilesDeleted.SetBinding(CheckBox.IsCheckedProperty, binding_CameraFilesDeleted);

                    // FilesDeletedLowDiskSpace drives the checkbox named for low disk space,
                    // separate from the LowDiskSpaceWarning flag above.
                    Binding binding_FilesDeleted = new Binding();
                    binding_FilesDeleted.Source = m_EventDisplayOptions;
                    binding_FilesDeleted.XPath = "descendant::FilesDeletedLowDiskSpace";
                    binding_FilesDeleted.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxLowDiskSpace.SetBinding(CheckBox.IsCheckedProperty, binding_FilesDeleted);

                    Binding binding_RecordingSuspended = new Binding();
                    binding_RecordingSuspended.Source = m_EventDisplayOptions;
                    binding_RecordingSuspended.XPath = "descendant::RecordingSuspended";
                    binding_RecordingSuspended.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxRecordingSuspended.SetBinding(CheckBox.IsCheckedProperty, binding_RecordingSuspended);

                    Binding binding_CameraCommunicationError = new Binding();
                    binding_CameraCommunicationError.Source = m_EventDisplayOptions;
                    binding_CameraCommunicationError.XPath = "descendant::CameraCommunicationError";
                    binding_CameraCommunicationError.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxCamCommunicationError.SetBinding(CheckBox.IsCheckedProperty, binding_CameraCommunicationError);


                    // Storage server start/stop and communication error flags close the list.
                    Binding binding_StorageServerStartStop = new Binding();
                    binding_StorageServerStartStop.Source = m_EventDisplayOptions;
                    binding_StorageServerStartStop.XPath = "descendant::StorageServerStartStop";
                    binding_StorageServerStartStop.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxServerStartOrStop.SetBinding(CheckBox.IsCheckedProperty, binding_StorageServerStartStop);

                    Binding binding_StorageServerCommunicationError = new Binding();
                    binding_StorageServerCommunicationError.Source = m_EventDisplayOptions;
                    binding_StorageServerCommunicationError.XPath = "descendant::StorageServerCommunicationError";
                    binding_StorageServerCommunicationError.Mode = BindingMode.TwoWay;
                    this.controlCheckBoxServerCommunicationError.SetBinding(CheckBox.IsCheckedProperty, binding_StorageServerCommunicationError);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hide or show plugin tab based on:
        /// 1.Plugin command line switch
        /// 2.User belongs to the Administrator group on a connected SSG
        /// </summary>
        private void ShowVPlugin()
        {
            // The Plugins tab is considered only when the viewer plugin command line option is
            // set.
            bool pluginCL = CMD_Interpreter.GetInstance().CMDOptions.ViewerPlugin;

            // Without the switch the tab's visibility is left as declared in XAML.
            if (pluginCL)
            {
                // Checks every connected server until one reports the current user in the
                // Administrator group.
                ConnectedSsgIds connectedSsgIDs = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();

                string ssgId;
                XmlNode SSGNode;
                string user;
                XmlNode matchingUserNode;
                XmlNode userGroup;
                bool bIsAdmin = false;

                // Stops at the first server where the user is an administrator; later servers are
                // not checked.
                for (int i = 0; i < connectedSsgIDs.Count; i++)
                {
                    ssgId = connectedSsgIDs[i];

                    // Server configuration node whose UserObject entries list user names and their
                    // groups.
                    SSGNode = VCM_ConfigMngr.GetInstance().GetSsgConfigNode(ssgId);
                    // Login user name for this server, compared exactly against each UserName
                    // below.
                    user = SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                    matchingUserNode = null;
                    // Takes the first UserObject whose UserName text equals the login name.
                    foreach (XmlNode userObjectNode in SSGNode.SelectNodes("descendant::UserObject"))
                    {
                        XmlNode userNameNode = userObjectNode.SelectSingleNode("UserName");
                        // Entries without a UserName child are skipped.
                        if (userNameNode != null && userNameNode.InnerText == user)
                        {
                            matchingUserNode = userObjectNode;
                            break;
                        }
                    }
                    // No matching user leaves the group null, so this server does not count as
                    // administrator.
                    userGroup = (matchingUserNode != null) ? matchingUserNode.SelectSingleNode("descendant::GroupName") : null;

                    // Case-sensitive exact match on the group name text.
                    if (userGroup != null && userGroup.InnerText.Equals("Administrator"))
                    {
                        bIsAdmin = true;
                        break;
                    }
                }

                // Only makes the tab visible; it is never hidden here.
                if (bIsAdmin)
                    this.controlTabItemPlugins.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Add Plugin clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddPluginClick(object sender, RoutedEventArgs e)
        {
            // The chosen file is recorded only in the cloned document and pending list; nothing is
            // installed until OK.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.InitialDirectory = "c:\\";
            dialog.Filter = "dll files (*.dll)|*.dll";
            // The filter string has a single entry, so the DLL filter is the only one offered.
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;

            // ShowDialog returns a nullable bool; cancel or close gives false or null and does
            // nothing.
            if (dialog.ShowDialog() == true)
            {
                VPM_PluginLoadErr err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                // Requires both Windows administrator rights and EditViewerSettings; see
                // HasPermissionToAddRemovePlugin.
                if (!HasPermissionToAddRemovePlugin())
                {
                    string stringErrorMsgPluginNoPermissionToAddPlugin = (string)Application.Current.FindResource("stringErrorMsgPluginNoPermissionToAddPlugin");
                    MessageBox.Show(stringErrorMsgPluginNoPermissionToAddPlugin, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Pre-increment gives each added file a fresh temporary id, e.g. a seed of 5
                // yields 6, then 7 for the next add.
                int tempPluginId = ++m_TempPluginId;
                // Writes the plugin's manifest entry into the clone under the temporary id; err
                // reports why it failed.
                bool bRetVal = m_ViewerPluginMngr.AddPluginManifestInCloneDom(dialog.FileName, m_ViewerPluginXmlDom, tempPluginId, ref err);
                // On success the id and file path are queued for CreateThreadToAddRemovePlugins;
                // the key check guards against a repeated id.
                if (bRetVal && !m_ViewerPluginsToBeAdded.ContainsKey(tempPluginId))
                {
                    m_ViewerPluginsToBeAdded.Add(tempPluginId, dialog.FileName);
                }
                // On failure nothing is queued and the error code is turned into a localised
                // message.
                if (!bRetVal)
                {
                    string strErrorMsg = string.Empty;
                    // Each known load error maps to its own string resource; any other code uses
                    // the unknown error message.
                    switch (err)
                    {
                        case VPM_PluginLoadErr.PLUGIN_LOAD_ERR_MANIFEST_NOTFOUND:
                            strErrorMsg = Application.Current.FindResource("MsgPluginManifestNotFound").ToString();
                            break;
                        case VPM_PluginLoadErr.ErrPluginAlreadyLoaded:
                            strErrorMsg = Application.Current.FindResource("MsgPluginAlreadyloaded").ToString();
                            break;
                        case VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN:
                            strErrorMsg = Application.Current.FindResource("MsgPluginInvalidPlugin").ToString();
                            break;
                        case VPM_PluginLoadErr.ErrPluginCopyFailed:
                            strErrorMsg = Application.Current.FindResource("MsgPluginCopyFailed").ToString();
                            break;
                        case VPM_PluginLoadErr.ErrPluginInstallationFailed:
                            strErrorMsg = Application.Current.FindResource("MsgPluginInstallationFailed").ToString();
                            break;
                        case VPM_PluginLoadErr.ErrPluginNotSupported:
                            strErrorMsg = Application.Current.FindResource("MsgPluginNotSupported").ToString();
                            break;
                        case VPM_PluginLoadErr.ErrPluginManifestDoNotMatch:
                            strErrorMsg = Application.Current.FindResource("MsgPluginManifestDoNotMatch").ToString();
                            break;
                        default:
                            strErrorMsg = Application.Current.FindResource("MsgPluginUnknownError").ToString();
                            break;
                    }

                    // All dialogs in this window use the product name resource as title.
                    string strTitle = Application.Current.FindResource("MsgProductName").ToString();
                    MessageBox.Show(strErrorMsg, strTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Remove Plugin clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemovePluginClick(object sender, RoutedEventArgs e)
        {
            // The item is an XmlNode because the list is bound to ViewerPluginInfo elements of the
            // clone.
            if (this.controlListBoxBoxPlugin.SelectedItem != null && this.controlListBoxBoxPlugin.SelectedItem is XmlNode)
            {
                // Same combined Windows administrator and EditViewerSettings check as for adding.
                if (!HasPermissionToAddRemovePlugin())
                {
                    string stringErrorMsgPluginNoPermissionToRemovePlugin = (string)Application.Current.FindResource("stringErrorMsgPluginNoPermissionToRemovePlugin");
                    MessageBox.Show(stringErrorMsgPluginNoPermissionToRemovePlugin, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                XmlNode selectdNode = this.controlListBoxBoxPlugin.SelectedItem as XmlNode;
                // The id element may be nested, hence the descendant axis.
                XmlNode pluginIdNode = selectdNode.SelectSingleNode("descendant::PluginId");
                if (pluginIdNode != null)
                {
                    int pluginId = -1;
                    // Negative or non-numeric ids are ignored.
                    if (int.TryParse(pluginIdNode.InnerText, out pluginId) && pluginId > -1)
                    {
                        // Removes the entry from the clone only; the installed plugin is removed
                        // after OK.
                        if (m_ViewerPluginMngr.RemoveViewerPluginInfoInDOM(pluginId, this.m_ViewerPluginXmlDom))
                        {
                            // An id added and removed in the same session is dropped from the
                            // pending adds and also queued for removal; at OK removal runs only if
                            // it is loaded.
                            m_ViewerPluginsToBeAdded.Remove(pluginId);
                            m_ViewerPluginsToBeRemoved.Add(pluginId);
                        }
                        // After the node leaves the bound document the list usually has no
                        // selection, so Remove is disabled until OnSelected runs again.
                        if (this.controlListBoxBoxPlugin.SelectedIndex == -1)
                        {
                            this.controlButtonRemove001.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To check if the user has permission on this machine or to this SSG
        /// to add or remove plugins
        /// </summary>
        private bool HasPermissionToAddRemovePlugin()
        {
            // Both conditions must hold: the viewer permission on connected servers and membership
            // in the local Windows Administrators role.
            VCM_ConfigMngr vcm_ConfigManager = VCM_ConfigMngr.GetInstance();
            ConnectedSsgIds connectedSsg = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            bool bUserRight = vcm_ConfigManager.HasPermissions(connectedSsg, VCM_PermissionType.EditViewerSettings);

            // Checks the Windows account running the process, not the server user.
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            // A non-administrator gets false regardless of the viewer permission.
            if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                return bUserRight;
            else
                return false;
        }

        /// <summary>
        /// Plugin Settings clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPluginSettingsClick(object sender, RoutedEventArgs e)
        {
            // Opens the selected plugin's own settings UI; the button is enabled only by
            // OnSelected when the plugin is loaded and has UI.
            if (this.controlListBoxBoxPlugin.SelectedItem != null && this.controlListBoxBoxPlugin.SelectedItem is XmlNode)
            {
                XmlNode selectdNode = this.controlListBoxBoxPlugin.SelectedItem as XmlNode;
                XmlNode pluginIdNode = selectdNode.SelectSingleNode("descendant::PluginId");
                if (pluginIdNode != null)
                {
                    int pluginId = -1;
                    if (int.TryParse(pluginIdNode.InnerText, out pluginId) && pluginId > -1)
                    {
                        // Returns a loader only for plugins known to the manager; a just-added
                        // plugin not yet installed has none.
                        VPM.VPM_FilterPluginLoader loader = m_ViewerPluginMngr.GetViewerPluginLoader(pluginId);

                        // Without a loader the click does nothing.
                        if (loader != null)
                        {
                            // The Win32 handle of this window is passed so the plugin dialog can
                            // use it as its parent.
                            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
                            loader.ShowDialog(helper.Handle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selected event for a plugin item, attached through the ListBoxItem style.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelected(object sender, RoutedEventArgs e)
        {
            // Reset first so the settings button is enabled only when the checks below succeed.
            this.controlButtonPluginSettings.IsEnabled = false;

            // Raised by the ListBoxItem, so sender is the item and its Content is the bound
            // XmlNode.
            ListBoxItem item = sender as ListBoxItem;
            XmlNode selectdNode = item.Content as XmlNode;
            if (selectdNode != null)
            {
                XmlNode pluginIdNode = selectdNode.SelectSingleNode("descendant::PluginId");
                if (pluginIdNode != null)
                {
                    int pluginId = -1;
                    // Unlike the click handlers, a negative id is not rejected here; it simply
                    // fails the manager queries.
                    if (int.TryParse(pluginIdNode.InnerText, out pluginId))
                    {
                        // Settings need a loaded plugin whose loader exposes UI.
                        if (m_ViewerPluginMngr.IsPluginLoadedInViewer(pluginId))
                        {
                            VPM.VPM_FilterPluginLoader loader = m_ViewerPluginMngr.GetViewerPluginLoader(pluginId);
                            // HasUI decides whether the plugin offers a settings dialog.
                            if (loader.HasUI)
                            {
                                this.controlButtonPluginSettings.IsEnabled = true;
                            }
                        }

                        // The manager can mark a plugin as non-removable, which disables Remove
                        // outright.
                        if (!m_ViewerPluginMngr.CanBeRemoved(pluginId))
                        {
                            this.controlButtonRemove001.IsEnabled = false;
                        }
                        else
                        {
                            // A removable plugin still needs EditViewerSettings; without it the
                            // button state is left as it was.
                            VCM_ConfigMngr vcm_ConfigManager = VCM_ConfigMngr.GetInstance();
                            ConnectedSsgIds connectedSsg = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                            if (vcm_ConfigManager.HasPermissions(connectedSsg, VCM_PermissionType.EditViewerSettings))
                            {
                                this.controlButtonRemove001.IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ok clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Converts the localised combo text back to a number before saving, since the binding
            // for this value is OneWay.
            double maxLiveFrameRate;
            //We localize value inside maximumLiveFrameRateCombo. Because of this we need this logic.
            double.TryParse(this.controlComboBoxMaxLiveFrameRate.Text, NumberStyles.Number, 
                    NumberFormatInfo.CurrentInfo, out maxLiveFrameRate);
            // Parsed with the current culture, e.g. "12,5" in a comma-decimal culture gives 12.5;
            // if parsing fails the value stays 0.
            XmlNode maxLiveFrameRateNode = m_VideoWindowsOptions.SelectSingleNode("MaxLiveFrameRate");
            // Stored in invariant form, so "12.5" is written regardless of the user's culture.
            maxLiveFrameRateNode.InnerText = maxLiveFrameRate.ToString(NumberFormatInfo.InvariantInfo);
            // Hands every group back to the provider, including groups no control edits, then
            // saves once.
            m_viewSetDataProvider.SetGroupSetting(keyWords.RecordingOption, m_RecordingOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.UserInterface, m_MainWindowOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.ScheduleItem, m_ScheduleItemOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.VideoWindows, m_VideoWindowsOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.EventNotification, m_EventNotificationOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.LayoutWindow, m_LayoutUIOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.EventDisplay, m_EventDisplayOptions);
            m_viewSetDataProvider.SetGroupSetting(keyWords.Synchronization, m_SynchronizationOptions);
            // A single save after all groups are set, so the settings file gets every change
            // together.
            m_viewSetDataProvider.SaveSettings();
            
            // Plugin changes run after settings are saved, on background threads, so the dialog
            // closes without waiting for them.
            CreateThreadToAddRemovePlugins();
            
            // Closing fires OnClosed, which clears the plugin list binding.
            this.Close();
        }

        /// <summary>
        /// Xml Validation EventHandler
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="args">Event arguments</param>
        private void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            // Prefixes the log line with the severity; other severities get no prefix.
            if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning)
            {
                VLM_LogMngr.GetInstance().ConsoleWrite("\nWARNING: ");

            }
            else if (args.Severity == System.Xml.Schema.XmlSeverityType.Error)
            {
                VLM_LogMngr.GetInstance().ConsoleWrite("\nERROR: ");
            }
            // The message follows on the same console line as the prefix.
            VLM_LogMngr.GetInstance().ConsoleWriteLine(args.Message);
        }

        /// <summary>
        /// Aligns tab controls horizontally
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // auto layout tabs
            double dExtraGi = 0.0;
            // Counts visible tabs so the spare width can be divided evenly among them.
            int numTabsToAlign = 0;
            // calculate the sum of tab widths
            for (int i = this.controlTabControlItemsContainer.Items.Count - 1; i >= 0; i--)
            {
                // Items are assumed to be TabItem instances.
                TabItem tabItem = this.controlTabControlItemsContainer.Items[i] as TabItem;
                // Hidden tabs, such as Plugins when ShowVPlugin leaves it collapsed, are neither
                // measured nor widened by this count.
                if (tabItem.Visibility == Visibility.Visible)
                {
                    // Selecting each visible tab and forcing a layout pass gives it a measured
                    // ActualWidth.
                    tabItem.IsSelected = true;
                    // UpdateLayout forces measurement at once so ActualWidth is current on the
                    // next line.
                    this.UpdateLayout();
                    // The loop runs backwards, so the last tab selected, and left selected, is the
                    // lowest-indexed visible one.
                    dExtraGi += tabItem.ActualWidth;
                    numTabsToAlign++;
                }
            }

            // size them evenly to the width of the control panel
            double windowHeight = this.ActualWidth;
            // Current actual size is captured and then set as explicit Width and Height, fixing
            // the window at its content-sized dimensions.
            double windowWidth = this.ActualHeight;
            // SizeToContent must be Manual, otherwise the explicit sizes below would be overridden
            // by content sizing.
            this.windowTitleViewerSettings.SizeToContent = SizeToContent.Manual;
            this.Width = windowHeight;
            this.Height = windowWidth;

            // Spare width: container width minus the 4 pixel threshold minus the tab sum, e.g. 500
            // - 4 - 350 = 146.
            double extraSpace = this.controlTabControlItemsContainer.ActualWidth - TabAutoLayoutThreshold - dExtraGi;
            // No widening when tabs already fill or exceed the container.
            if (extraSpace > 0)
            {
                // Shared evenly, e.g. 146 over three visible tabs adds about 48.67 to each.
                double dExtraG = extraSpace / numTabsToAlign;
                // The four named tabs get the share, each measured from its current ActualWidth.
                this.controlTabItemGeneral.Width = this.controlTabItemGeneral.ActualWidth + dExtraG;
                this.controlTabItemEventDisplay.Width = this.controlTabItemEventDisplay.ActualWidth + dExtraG;
                this.controlTabItemEventNotification.Width = this.controlTabItemEventNotification.ActualWidth + dExtraG;
                this.controlTabItemPlugins.Width = this.controlTabItemPlugins.ActualWidth + dExtraG;
            }
        }

        /// <summary>
        /// Create a Thread to Call AddviewerPlugin and RemovePluginEvents
        /// to avoid blocking UI
        /// </summary>
        private void CreateThreadToAddRemovePlugins()
        {
            // Removals start first, each on its own thread, and only for plugins currently loaded
            // in the viewer.
            for (int i = 0; i < m_ViewerPluginsToBeRemoved.Count; i++)
            {
                // An id queued for removal that was never installed needs no removal call.
                if (m_ViewerPluginMngr.IsPluginLoadedInViewer(m_ViewerPluginsToBeRemoved[i]))
                {
                    object[] psobject = new object[1];
                    psobject[0] = m_ViewerPluginsToBeRemoved[i];
                    // The field holds only the most recently started thread; earlier ones keep
                    // running unreferenced.
                    this.m_PluginThread = new Thread(new ParameterizedThreadStart(RemovePlugin));
                    this.m_PluginThread.Start(psobject);
                }
            }

            // Each pending add also gets its own thread; the lock in AddPlugin serialises them
            // with the removals.
            if (m_ViewerPluginsToBeAdded.Count > 0)
            {
                // Enumerates id/path pairs in the dictionary's order.
                Dictionary<int, string>.Enumerator xmlEnum = m_ViewerPluginsToBeAdded.GetEnumerator();
                while (xmlEnum.MoveNext())
                {
                    KeyValuePair<int, string> keyValuePair = xmlEnum.Current;
                    object[] psobject = new object[2];
                    // Skips ids already loaded in the viewer; the array is allocated even when
                    // skipped.
                    if (m_ViewerPluginMngr.IsPluginLoadedInViewer(keyValuePair.Key) == false)
                    {
                        psobject[0] = keyValuePair.Key;
                        psobject[1] = keyValuePair.Value;
                        this.m_PluginThread = new Thread(new ParameterizedThreadStart(AddPlugin));
                        this.m_PluginThread.Start(psobject);
                    }
                }
            }
        }

        /// <summary>
        /// AddPlugin Thread
        /// Calls VPM_PluginMngr.AddPluginToViewer
        /// </summary>
        /// <param name="obj">
        /// contains PluginID and FileName
        /// </param>
        private void AddPlugin(Object obj)
        {
            // The argument is an object array of [temporary id, file path] built in
            // CreateThreadToAddRemovePlugins.
            if (obj != null)
            {
                // The id stays boxed as int in slot 0 and is unboxed with a direct cast below.
                object[] psobject = obj as object[];
                string sPluginFileName = psobject[1] as string;
                int interfaceType = -1;
                VPM_PluginLoadErr err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                // Locking the shared manager keeps one thread's add, id update and save from
                // interleaving with another's.
                lock (m_ViewerPluginMngr)
                {
                    // interfaceType is filled in by the manager and used to update the clone's
                    // entry.
                    m_ViewerPluginMngr.AddPluginToViewer(sPluginFileName, ref interfaceType, ref err);
                    // Rewrites the temporary id in the clone with the result of the real
                    // installation.
                    m_ViewerPluginMngr.UpdatePluginIdInCloneDom((int)psobject[0], interfaceType, m_ViewerPluginXmlDom);
                    // Persisting inside the lock makes each saved configuration include the
                    // completed add.
                    m_ViewerPluginMngr.SavePluginConfiguration();
                }
            }
        }

        /// <summary>
        /// RemovePlugin Thread
        /// Calls VPM_PluginMngr.RemoveViewerPlugin
        /// </summary>
        /// <param name="obj">
        /// contains PluginID
        /// </param>
        private void RemovePlugin(Object obj)
        {
            // The argument is a one-element object array holding the plugin id.
            if (obj != null)
            {
                int pluginId;
                object[] psobject = obj as object[];
                // Same lock as AddPlugin, so removals and adds run one at a time.
                lock (m_ViewerPluginMngr)
                {
                    // The id is recovered by formatting and reparsing, so any value whose text is
                    // an integer is accepted.
                    if (int.TryParse(psobject[0].ToString(), out pluginId))
                    {
                        // Removal and save happen together inside the lock so the saved
                        // configuration reflects it.
                        m_ViewerPluginMngr.RemoveViewerPlugin(pluginId);
                        m_ViewerPluginMngr.SavePluginConfiguration();
                    }
                }
            }
        }

        #endregion Private Methods
    } // end class ViewerSettings

} // end namespace
