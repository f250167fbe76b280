/*
 * Handles the plugin-driven recording modes of the schedule dialog. The advanced-settings handlers
 * open an AdvancedRecordingSettings dialog over a plugin XML node and write the accepted camera
 * settings, pre-record and post-record values back into it. One handler edits
 * m_advancedRecordingSettingsCache and the other edits settings fetched from the plugin. Check
 * boxes and the detect-using combo box update shared flags such as m_motionRecordingChecked,
 * m_isMotionDetectSSOn and the sensor, video analytics and audio flags. Later checks read these
 * flags to refuse SS motion detection when a non-MJPEG format is in use, or when its priority
 * would clash with another checked mode. Plugin commands are small XML strings sent through
 * SendCommand to every sub view that VPM_PluginMngr lists for m_ssgId, and
 * m_isMotionDetectionSSVideoStarted records whether a preview stop is still owed.
 */
using System;
using System.Xml;
using System.Windows;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ViewerComm.CMN;
using VCM;
using VVM;
using VPM;
using VLM;
using CSM;
using ViewerHostView;
using IViewerInterface;

namespace Viewer
{
	/// <summary>
    /// ScheduleItem is the dialog that is displayed when "Add" button is clicked
	/// on the Schedule tab of the Admin Panel.
	/// </summary>
	public sealed partial class AddScheduleItem : Window, IDisposable, Interfaces.IXmlDataInitializable<System.Xml.XmlNode>, Interfaces.IRecModeDataCollector<VCM.VCM_RecordingModes>, Interfaces.IModalProperty
	{
        #region Helper Methods for Advanced Recording Settings and other events.

        #region Advanced Recording Settings Methods.

        /// <summary>
        /// OnAdvancedPluginRecordingSettingsClick -Event Handler for Advanced tack in Plugin Recording Tabs.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The arguements for this event</param>
        private void OnAdvancedPluginRecordingSettingsClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while this flag is false. This handler clears it and starts
            // m_advancedDlgTimer only after a dialog has actually been shown. Every early return
            // below leaves the flag untouched, so a click that finds no plugin never blocks the
            // next one.
            if (false == m_advancedDlgEnable)
            {
                return;
            }

            int currentPluginId = -1;
            // Both ids are passed into the dialog constructor, so if either is null or empty the
            // click does nothing and no message is shown.
            if (String.IsNullOrEmpty(m_ssgId) || String.IsNullOrEmpty(m_camId))
            {
                return;
            }

            // Maps the selected list box row to a plugin id. A result of -1 means the row has no
            // plugin, and the handler then ends silently without opening anything.
            currentPluginId = GetSelectedPluginIdFromListBox(controlListBoxRecordingTypes.SelectedIndex);
            if (currentPluginId != -1)
            {
                // The cache holds Plugin elements that are matched by the text of their ID child.
                // For example, id 3 builds descendant::Plugin[ID='3'], and the first match
                // anywhere in the cache is used. A plugin with no cached entry, or with no
                // CameraSettingsInfo below it, leaves the dialog closed.
                XmlNode returnedPluginNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Plugin[ID='" + currentPluginId.ToString() + "']");
                if (returnedPluginNode == null)
                {
                    return;
                }
                XmlNode settingsNode = returnedPluginNode.SelectSingleNode("descendant::CameraSettingsInfo");
                if (settingsNode == null)
                {
                    return;
                }

                // Get Video settings from plugin to update Advanced Recording Settings Timing Tab
                VVM.VWResolutionType videoResolution;
                double videoFPS;
                // Resolution and frame rate come from the same CameraSettingsInfo node that the
                // dialog will edit, so the timing tab opens with the plugin's current video
                // values.
                GetVideoSettingsForAdvanceRecordingSettings(settingsNode, out videoResolution, out videoFPS);
                
                // Create a copy of the node, so that the current values are preserved if canceled selected.
                XmlNode clonedPluginNode = returnedPluginNode.Clone();

                // Create Advanced Recording Settings Dialog
                AdvancedRecordingSettings objAdvancedSettings = new AdvancedRecordingSettings(
                    m_ssgId,
                    m_camId,
                    VCM_RecordingMode.RecMode_Plugin1,
                    currentPluginId.ToString(),
                    m_camSettDocForInit,
                    returnedPluginNode,
                    videoResolution,
                    videoFPS,
                    this
                    );
                
                // Disable CameraSettings for Continuous Recording Plugin Based
                if (this.controlCheckBoxContinuous.IsChecked.Value && currentPluginId == 1)
                {
                    // This test uses the fixed plugin id 1, the same entry that
                    // CheckIfContinuousAndSSMotionDetectionChecked resets to Not specified. Other
                    // plugin ids keep their camera-settings controls even when continuous
                    // recording is ticked.
                    AdvancedRecordingSettings.DisablePluginCameraSettingsControls(objAdvancedSettings);
                }

                // Disable Preset Tour radio button for Motion Recording and Video Analytics Recording
                if (m_motionRecordingChecked || m_videoAnalyticRecordingChecked)
                {
                    // A preset tour that is already selected is moved to Not specified before the
                    // button is disabled. As a result, the dialog can never return a tour while
                    // motion or video analytics recording is ticked.
                    if (objAdvancedSettings.controlRadioButtonPresetTour.IsChecked == true)
                        objAdvancedSettings.controlRadioButtonNotSpecified.IsChecked = true;
                    objAdvancedSettings.controlRadioButtonPresetTour.IsEnabled = false;
                }

                // The remaining per-mode enabling is delegated to
                // EnableDisablePluginRecordingControls. The schedule's duration is then handed to
                // the dialog before it is shown modally.
                EnableDisablePluginRecordingControls(objAdvancedSettings);
                objAdvancedSettings.SchedDuration = GetScheduleDuration();
                // ShowDialog blocks until the dialog closes. Only an explicit true writes values
                // back; false or null takes the revert branch, which restores the node from the
                // clone made before the dialog opened.
                if (objAdvancedSettings.ShowDialog() == true)
                {
                    // The dialog's camera settings replace the children of CameraSettingsInfo
                    // inside the node held by m_advancedRecordingSettingsCache. Because of this,
                    // the change persists in the cache and not only in the dialog.
                    settingsNode.InnerXml = objAdvancedSettings.CamSettingsString;

                    // Update the Pre/Post Record Durations.
                    XmlNode preRecord = returnedPluginNode.SelectSingleNode("descendant::PreRecord");
                    // PreRecord and PostRecord are written only if they already exist below the
                    // plugin node. Missing elements are not created, so those values are silently
                    // dropped for such plugins.
                    if (preRecord != null)
                    {
                        preRecord.InnerText = objAdvancedSettings.PreEvent;
                    }
                    XmlNode postRecord = returnedPluginNode.SelectSingleNode("descendant::PostRecord");
                    if (postRecord != null)
                    {
                        postRecord.InnerText = objAdvancedSettings.PostEvent;
                    }
                }
                else
                {
                    // Revert to the values prior to dialog being opened.
                    returnedPluginNode.InnerXml = clonedPluginNode.InnerXml;
                }                

                // The dialog is disposed on both the accept and cancel paths before the click lock
                // is armed.
                objAdvancedSettings.Dispose();
                objAdvancedSettings = null;

                // The lock is cleared and the timer started only on this full path. This stops a
                // second dialog opening from a quick repeat click.
                m_advancedDlgEnable = false;
                m_advancedDlgTimer.Start();
            }
        }

        /// <summary>
        /// Checks if both continuous recording and motion detection server side video format is on and sets the
        /// corresponding SS tab control, to the enabled state.
        /// </summary>
        private void CheckIfContinuousAndSSMotionDetectionChecked()
        {
            // Acts only when continuous recording and motion recording are both ticked. The cache
            // entry for plugin id 1 is looked up by its ID text and, if found, all of its camera
            // settings become Not specified. A missing entry is skipped without error.
            if (controlCheckBoxContinuous.IsChecked.Value && m_motionRecordingChecked)
            {
                int pluginId = 1;
                XmlNode returnedPluginNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Plugin[ID='" + pluginId.ToString() + "']");
                if (returnedPluginNode != null)
                {
                    SetCameraSettingsToNotSpecified(returnedPluginNode);
                }
            }
        }

        /// <summary>
        /// Gets the Motion Tab Item control.
        /// </summary>
        /// <returns>The motion tab item control</returns>
        private RecordingSettingsTabItem GetMotionTabControl()
        {
            // Children below m_numStaticRecModes belong to the static recording modes, so the
            // search starts after them. It takes the first child that is a TabControl and returns
            // that control's first item as a RecordingSettingsTabItem. Null comes back if no
            // TabControl follows or if its first item is some other type.
            RecordingSettingsTabItem rsti = null;
            for (int i = m_numStaticRecModes; i < this.controlGridPluginTargetPlacement.Children.Count; i++)
            {
                System.Windows.Controls.TabControl motionTabControl = this.controlGridPluginTargetPlacement.Children[i] as System.Windows.Controls.TabControl;
                if (motionTabControl != null)
                {
                    rsti = motionTabControl.Items[0] as RecordingSettingsTabItem;
                    break;
                }
            }

            return rsti;
        }

        /// <summary>
        /// Gets the value of the motion detect priority tab control.
        /// </summary>
        /// <returns>Selected priority value, if -1 is returned value not obtainable</returns>
        private int GetSSMotionPriorityValue()
        {
            int priorityValue = -1;
            RecordingSettingsTabItem rsti = GetMotionTabControl();
            if (rsti != null)
            {
                // The combo index is zero based while the priority is one based, so index 0 gives
                // priority 1 and index 2 gives priority 3. An unselected combo (-1) yields 0, not
                // the -1 that signals a missing motion tab.
                priorityValue = rsti.controlComboBoxPriorityMotion.SelectedIndex + 1;
            }
            
            return priorityValue;
        }

        /// <summary>
        /// Compare the plugin with lowest priority to the SmartSearch, convert to integer and return this to the calling method.
        /// </summary>
        /// <param name="checkedRecMode">The checked rec mode that is to be checked for priority</param>
        /// <returns>If priority is higher, disallow check/uncheck else allow normal operation</returns>
        private bool IsPriorityConflict(int checkedRecMode)
        {
            // Only a SmartSearch check is tested. Any other mode, or a missing motion tab (-1),
            // reports no conflict.
            bool hasConflict = false;

            int priorityValue = GetSSMotionPriorityValue();
            if (priorityValue != -1 && checkedRecMode == (int)SupportedUiPluginTypes.SmartSearch)
            {
                // A conflict exists when the motion priority is less than or equal to the lowest
                // priority of a checked competing mode. For example, motion 2 against a sensor
                // lowest of 3 gives 2 <= 3, so the check is refused, while motion 4 against 3
                // passes. Modes are tested in the order sensor, video analytics, audio detection,
                // and the first match ends the chain. The arguments 1, 3 and 4 are the same list
                // box indexes that OnPluginChecked uses for these modes.
                if (m_sensorRecordingChecked && priorityValue <= GetLowestPriorityByPluginName(1 /*Sensor Input*/))
                {
                    hasConflict = true;
                }
                else if (m_videoAnalyticRecordingChecked && priorityValue <= GetLowestPriorityByPluginName(3 /*Video Analytics*/))
                {
                    hasConflict = true;
                }
                else if (m_audioDetectionRecordingChecked && priorityValue <= GetLowestPriorityByPluginName(4 /*Audio Detection*/))
                {
                    hasConflict = true;
                }
            }

            return hasConflict;
        }
        
        /// <summary>
        /// Sets the camera settings control buttons to the Not Specified state (denotes that plugin can use any camera settings).
        /// </summary>
        /// <param name="pluginNode">The plugin node that contains camera settings info to be updated</param>
        private void SetCameraSettingsToNotSpecified(XmlNode pluginNode)
        {
            // A null plugin node is ignored. Each setting is searched for anywhere beneath the
            // node, and when found its text becomes Not specified. Settings that are not present
            // are skipped, so plugins with fewer settings are handled the same way.
            if (pluginNode != null)
            {
                // CameraPosition keeps its text in a nested Value element. The other settings have
                // their own text replaced directly.
                XmlNode camPosNode = pluginNode.SelectSingleNode("descendant::CameraPosition");
                if (camPosNode != null)
                {
                    XmlNode camPosValue = camPosNode.SelectSingleNode("descendant::Value");
                    camPosValue.InnerText = "Not specified";
                }

                XmlNode exposureNode = pluginNode.SelectSingleNode("descendant::Exposure");
                if (exposureNode != null)
                {
                    exposureNode.InnerText = "Not specified";
                }
                XmlNode shadeCtrlNode = pluginNode.SelectSingleNode("descendant::ShadeControl");
                if (shadeCtrlNode != null)
                {
                    shadeCtrlNode.InnerText = "Not specified";
                }
                XmlNode apertureNode = pluginNode.SelectSingleNode("descendant::Aperture");
                if (apertureNode != null)
                {
                    apertureNode.InnerText = "Not specified";
                }
                XmlNode nightModeNode = pluginNode.SelectSingleNode("descendant::NightMode");
                if (nightModeNode != null)
                {
                    nightModeNode.InnerText = "Not specified";
                }
                XmlNode wbNode = pluginNode.SelectSingleNode("descendant::WhiteBalance");
                if (wbNode != null)
                {
                    wbNode.InnerText = "Not specified";
                }
                XmlNode focusNode = pluginNode.SelectSingleNode("descendant::Focus");
                if (focusNode != null)
                {
                    focusNode.InnerText = "Not specified";
                }
                XmlNode shutterNode = pluginNode.SelectSingleNode("descendant::Shutter");
                if (shutterNode != null)
                {
                    shutterNode.InnerText = "Not specified";
                }
                XmlNode gainNode = pluginNode.SelectSingleNode("descendant::Gain");
                if (gainNode != null)
                {
                    gainNode.InnerText = "Not specified";
                }
                XmlNode compensationNode = pluginNode.SelectSingleNode("descendant::Compensation");
                if (compensationNode != null)
                {
                    compensationNode.InnerText = "Not specified";
                }
                XmlNode RGainNode = pluginNode.SelectSingleNode("descendant::RGain");
                if (RGainNode != null)
                {
                    RGainNode.InnerText = "Not specified";
                }
                XmlNode BGainNode = pluginNode.SelectSingleNode("descendant::BGain");
                if (BGainNode != null)
                {
                    BGainNode.InnerText = "Not specified";
                }

            }
        }
        
        /// <summary>
        /// OnAdvancedPluginUISettingsClick - Event Handler for Admin dialog ("Configure" button on Schedule dialog) 
        /// subscribed to SSUIAddInHost delegate dlgHandler during construction.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="args">The arguements for this event</param>
        private void OnAdvancedPluginUISettingsClick(object sender, ViewerHostView.DataChangedEventArgs args)
        {
            // The plugin host delivers settings as XML text. Text that fails to parse is dropped
            // with no message and no further action.
            XmlDocument settingsXmlDoc = new XmlDocument();
            try
            {
                settingsXmlDoc.LoadXml(args.Settings);
            }
            catch
            {
                return;
            }

            // The root name is compared case-sensitively. Only an AdvancedClick root is handled,
            // and any other root is ignored here.
            if (String.Compare(settingsXmlDoc.DocumentElement.Name, "AdvancedClick") == 0)
            {
                // The array supplies ProcessSettings's three arguments in order: id, settings text
                // and root name. The id slot holds -1.
                object[] processedOutputValue = new object[]{ -1 /*unneeded parameter*/, 
                                                              args.Settings ,settingsXmlDoc.DocumentElement.Name};

                ProcessSettingsDelegate progressSettingsDelegateObject = new ProcessSettingsDelegate(this.ProcessSettings);
                // BeginInvoke queues ProcessSettings on this window's dispatcher and returns at
                // once. The work therefore runs on the UI thread after the plugin's callback has
                // finished.
                this.Dispatcher.BeginInvoke(progressSettingsDelegateObject, processedOutputValue);
            }
        }

        /// <summary>
        /// OnEnableDisableMotionDetectSS - Event Handler for motion detection SS.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="args">The arguements for this event</param>
        private void OnEnableDisableMotionDetectSS(object sender, ViewerHostView.DataChangedEventArgs args)
        {
            // Parses the same way as OnAdvancedPluginUISettingsClick and silently ignores text
            // that cannot be parsed.
            XmlDocument settingsXmlDoc = new XmlDocument();
            try
            {
                settingsXmlDoc.LoadXml(args.Settings);
            }
            catch
            {
                return;
            }

            if (String.Compare(settingsXmlDoc.DocumentElement.Name, "EnableDisableMotionDetectSS") == 0)
            {
                // Unlike the AdvancedClick path, ProcessSettings is called directly on the calling
                // thread instead of being queued to the dispatcher.
                ProcessSettings(-1, args.Settings, settingsXmlDoc.DocumentElement.Name);
            }
        }
        #endregion

        #region Event Handlers.

        /// <summary>
        /// OnDetectUsingSelectionChanged - Event Handler for Detection Type ComboBox in the Motion Recording State. 
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The arguements for this event</param>
        private void OnDetectUsingSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cbDetectUsing = sender as System.Windows.Controls.ComboBox;
            // Acts only with a combo box sender, a selected detection type and a selected
            // recording row. Any missing piece ends the handler with no change.
            if (cbDetectUsing != null &&
                cbDetectUsing.SelectedIndex != -1 &&
                this.controlListBoxRecordingTypes != null &&
                this.controlListBoxRecordingTypes.SelectedIndex != -1)
            {
                int currentListboxIndex = this.controlListBoxRecordingTypes.SelectedIndex;

                // The list box index is compared directly with the SupportedUiPluginTypes value,
                // so only the SmartSearch row reacts to this combo.
                if (currentListboxIndex == (int)SupportedUiPluginTypes.SmartSearch)
                    {
                        // Index 1 selects SS detection and index 0 selects camera-server
                        // detection, as the ViewRecType values chosen further down show.
                        int selectedDetectionTypeIndex = cbDetectUsing.SelectedIndex;
                        int viewRecTypeValue = -1;
                        System.Xml.XmlNode motionSensorNode = m_configMngr.GetMotionSensorsNode(m_ssgId, m_camId);

                        if (selectedDetectionTypeIndex == 1)
                        {
                            // SS detection is refused when a non-MJPEG format is in use, as
                            // decided by CheckIfMotionDetectSSAllowed. Resetting SelectedIndex to
                            // 0 raises SelectionChanged again, which then takes the camera-server
                            // path.
                            if (!CheckIfMotionDetectSSAllowed())
                            {
                                MessageBox.Show(Application.Current.FindResource("MsgMotionDetectSSOn").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                m_isMotionDetectSSOn = false;
                                cbDetectUsing.SelectedIndex = 0;
                                return;
                            }

                            // Check for priority issues !m_isRecTypeSelectionChanged seems to get around the issue when
                            // the recording mode is first selected, odd since most of the time m_isRecTypeSelectionChanged = false.
                            // So IsPriorityConflict is not checked.
                            if (!m_isRecTypeSelectionChanged && IsPriorityConflict(currentListboxIndex))
                            {
                                MessageBox.Show(Application.Current.FindResource("MsgMotionPriorityIsHigherOrEqual").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                m_isMotionDetectSSOn = false;
                                this.controlComboBoxDetectUsing.SelectedIndex = 0;
                                return;

                            }
                        }
                        else
                        {
                            // Can select Camera Server only if the camera supports motion detection.
                            if (controlComboBoxItemCameraServer.Visibility == Visibility.Collapsed)
                            {
                                // With the Camera Server item collapsed, a choice of index 0 is
                                // pushed back to 1. The resulting SelectionChanged re-enters this
                                // handler on the SS path, and this pass returns at once.
                                this.controlComboBoxDetectUsing.SelectedIndex = 1;
                                return;
                            }
                        }

                        // m_isDetectUsingChanged is set only after initialisation, when
                        // camera-server detection is chosen and the motion sensors node has
                        // exactly one child. That flag drives the warning shown once further down.
                        if (motionSensorNode != null && motionSensorNode.ChildNodes.Count == 1 && cbDetectUsing.SelectedIndex == 0 && m_isInitialized)
                        {
                            m_isDetectUsingChanged = true;
                        }

                        // viewRecTypeValue selects which list box tag identifies the plugin, and
                        // it is used later to set m_currentPluginId.
                        if (selectedDetectionTypeIndex == 1)
                        {
                            viewRecTypeValue = (int)ViewRecType.ViewRecType_MotionDetectionUsingSS;
                        }
                        else
                        {
                            viewRecTypeValue = (int)ViewRecType.ViewRecType_MotionDetectionUsingCameraServer;
                        }

                        // All plugin controls are hidden first, and then only the one for the
                        // chosen detection type is shown again.
                        CollapseOtherPluginControls(-1);
                        if (selectedDetectionTypeIndex == 1)
                        {
                            int currentTabSelectedIndex = this.controlListBoxRecordingTypes.SelectedIndex;
                            ListBoxItem lbiSelectedRecType = this.controlListBoxRecordingTypes.Items[currentTabSelectedIndex] as ListBoxItem;

                            // The SS tab must be visible before
                            // StartStopVideoForMotionDetectionUsingSS runs, because that method
                            // does nothing while the tab is hidden.
                            m_motionSSTab.Visibility = Visibility.Visible;
                            controlGridPluginTargetPlacement.Visibility = Visibility.Visible;

                            // m_isMotionDetectSSOn is set to true only when the row's check box is
                            // ticked. Otherwise it keeps whatever value it had before.
                            if (IsListBoxItemChecked(lbiSelectedRecType))
                            {
                                m_isMotionDetectSSOn = true;                                
                            }
                            
                            StartStopVideoForMotionDetectionUsingSS();

                            TabItem motionSSTabItem = m_motionSSTab.Items[1] as TabItem;
                            
                            // When there is no camera settings document for initialisation, the SS
                            // control's second tab item is disabled.
                            if (motionSSTabItem != null &&
                                (m_camSettDocForInit == null))
                            {
                                motionSSTabItem.IsEnabled = false;
                            }
                        }
                        else
                        {
                            // Display the UserControl corresponding to the selected detection type.
                            int controlIndex = GetPlacementIdx(currentListboxIndex, selectedDetectionTypeIndex);

                            m_motionSSTab.Visibility = Visibility.Collapsed;
                            // A preview that was started for SS detection is stopped through
                            // StopLiveVideo when switching away from it.
                            if (m_isMotionDetectionSSVideoStarted)
                            {
                                StopLiveVideo();

                            }

                            controlGridPluginTargetPlacement.Children[controlIndex].Visibility = Visibility.Visible;
                            // NOTE: Added to fix issue when Motion Recording's Server Side is turned off and preset video is still displaying.
                            controlGridPluginTargetPlacement.Children[controlIndex].InvalidateArrange();

                            // The warning is shown once per change, because m_isDetectUsingChanged
                            // is cleared immediately afterwards.
                            if (m_isInitialized && currentListboxIndex == (int)SupportedUiPluginTypes.SmartSearch && m_isDetectUsingChanged == true)
                            {
                                MessageBox.Show(Application.Current.FindResource("MsgCameraServerMotionDetectionWarning").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                m_isDetectUsingChanged = false;
                            }

                            // Camera-server detection always turns the SS flag off, and that state
                            // is broadcast to the plugins below.
                            m_isMotionDetectSSOn = false;
                        }

                        // Set the listbox item tag to be used in adding the plugin.
                        SetListBoxItemTag(currentListboxIndex, (int)ViewRecType.ViewRecType_MainSub, selectedDetectionTypeIndex);

                        // OnPluginChecked later uses m_currentPluginId to push a held frame to the
                        // SS plugin view.
                        m_currentPluginId = GetTagOfListBox(currentListboxIndex /* Index of listbox*/, viewRecTypeValue);

                        // Every plugin view receives the new on or off state, and then the row's
                        // label is refreshed.
                        SendMotionDetectSSToPlugins(m_isMotionDetectSSOn);

                        SetPluginLabel(currentListboxIndex);
                    }
                }
            }
        
        /// <summary>
        /// OnMotionDetectionSSTabSelectionChange - Event Handler for TabSelectionChanged event of the Motion Detection Server Side.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The arguements for this event</param>
        private void OnMotionDetectionSSTabSelectionChange(object sender, RoutedEventArgs e)
        {
            // Passing true means that a stop caused by a tab change goes through StopLiveVideo,
            // not through the recording-side stop.
            StartStopVideoForMotionDetectionUsingSS(true);
        }

        /// <summary>
        /// Checks the state of motion detection server side tab and if it is visible, checks if the tab is selected, if so
        /// checks camera server state and then sends a command to the corresponding plugin to play back the video.
        /// </summary>
        private void StartStopVideoForMotionDetectionUsingSS()
        {
            // This overload passes false, so a stop uses SetLiveVideoToStop and then blanks every
            // plugin view.
            StartStopVideoForMotionDetectionUsingSS(false);
        }

        /// <summary>
        /// Checks the state of motion detection server side tab and if it is visible, checks if the tab is selected, if so
        /// checks camera server state and then sends a command to the corresponding plugin to play back the video.
        /// If stopLiveVideoCompletely is true, LIVE_STOP command is sent to stop the live video on the plugin
        /// else REC_STOP is sent to stop video for SS motion detection.
        /// stopLiveVideoCompletely is false, when user is changing detection type (Smart Search to Camera Server)
        /// for motion detection recording type.
        /// </summary>
        /// <param name="stopLiveVideoCompletely">true to stop video using LIVE_STOP, else stop
        /// video using REC_STOP for motion detection.</param>
        private void StartStopVideoForMotionDetectionUsingSS(bool stopLiveVideoCompletely)
        {
            // Nothing happens unless the SS tab exists, has a selected item and is visible.
            if (m_motionSSTab != null &&
                m_motionSSTab.SelectedItem != null &&
                m_motionSSTab.Visibility == Visibility.Visible)
            {
                TabItem motionTabItem = m_motionSSTab.SelectedItem as TabItem;
                if (motionTabItem != null)
                {
                    // Video starts only when the camera status passes CheckCamBasedOnStatusType,
                    // the selected tab hosts a UserControl and m_state is not Disabled. If any of
                    // these is missing, a running preview is stopped instead.
                    VCM_CameraStatusType cameraStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                    bool checkForState = m_configMngr.CheckCamBasedOnStatusType(cameraStatus);

                    UserControl controlToCheckState = motionTabItem.Content as UserControl;
                    
                    if (controlToCheckState != null &&
                        checkForState &&
                        m_state != VVM.State.Disabled)
                    {
                        StartLiveVideo();
                    }
                    else if (m_isMotionDetectionSSVideoStarted)
                    {
                        // The flag is cleared before stopping, so a repeated call finds nothing to
                        // stop and does nothing.
                        m_isMotionDetectionSSVideoStarted = false;
                        if (stopLiveVideoCompletely)
                        {
                            StopLiveVideo();
                        }
                        else
                        {
                            // The recording-side stop calls SetLiveVideoToStop with "-1" as its
                            // third argument. It then sends a blank image to all plugin views,
                            // because no new frames will follow.
                            m_videoMngr.SetLiveVideoToStop(m_ssgId, m_camId, "-1");
                            DisplayBlankImageInPluginVideo();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DisplayBlankImageInPluginVideo - Displays a blank image in all the plugins.
        /// </summary>
        private void DisplayBlankImageInPluginVideo()
        {
            // Each unified plugin id of the server group is expanded into its sub views. Every sub
            // view gets a DisplayBlankImage command addressed by its own sub id and type, the same
            // broadcast pattern used by the other Send methods below.
            VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();
            Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
            string displayBlankImageCmd = "<DisplayBlankImage/>";
            for (int index = 0; index < listOfPluginIds.Count; index++)
            {
                Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, listOfPluginIds[index]);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                {
                    SendCommand(pluginTypePluginSubId.Value, displayBlankImageCmd, pluginTypePluginSubId.Key);
                }
            }
        }

        /// <summary>
        /// OnPluginChecked - Event Handler for the Plugin Recording Tabs' Mode CheckBoxes. 
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The arguements for this event</param>
        private void OnPluginChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The event source is the check box inside a list box row. The row index, together
            // with its Main and Sub tags, gives the plugin type and view rec type used later for
            // the tab command.
            CheckBox senderCheckBox = e.Source as CheckBox;
            int listBoxIndex = GetListBoxIdxFromChkBox(senderCheckBox);
            int pluginTypeIndex =  GetTagOfListBox(listBoxIndex, (int)ViewRecType.ViewRecType_Main);
            int viewRecTypeIndex = GetTagOfListBox(listBoxIndex /* Index of listbox*/, (int)ViewRecType.ViewRecType_Sub);
            
            #region Check if Motion Detect SS is allowed for current camera.

            if (listBoxIndex == (int)SupportedUiPluginTypes.SmartSearch)
            {
                System.Xml.XmlNode motionSensorNode = m_configMngr.GetMotionSensorsNode(m_ssgId, m_camId);
               
                m_motionRecordingChecked = senderCheckBox.IsChecked.Value;
                // Check for un-initialized, null nodes as well and set m_isMotionDetectSSOn to true.
                if ((motionSensorNode != null && motionSensorNode.ChildNodes.Count == 0) ||
                    GetDisplayedPluginType(listBoxIndex, viewRecTypeIndex /* 1 -> server side*/, pluginTypeIndex)
                    == 1 /* 1 -> Smart Search*/)
                {
                    m_isMotionDetectSSOn = senderCheckBox.IsChecked.Value;
                }
                else
                {
                    m_isMotionDetectSSOn = false;
                }

                if (m_isMotionDetectSSOn)
                {
                    // The continuous-recording reset runs before the allowed check. The cached
                    // entry for plugin id 1 can therefore already hold Not specified when the
                    // check is then refused.
                    CheckIfContinuousAndSSMotionDetectionChecked();
                    if (!CheckIfMotionDetectSSAllowed())
                    {
                        // A refusal unticks the box and returns before any plugin command or
                        // preview change is sent.
                        MessageBox.Show(Application.Current.FindResource("MsgMotionDetectSSOn").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        //Set Motion Recording to false.
                        senderCheckBox.IsChecked = false;
                        return;
                    }

                    // Priority is compared against the checked sensor, video analytics and audio
                    // modes. A conflict unticks the box and returns.
                    if (IsPriorityConflict(listBoxIndex))
                    {
                        MessageBox.Show(Application.Current.FindResource("MsgMotionPriorityIsHigherOrEqual").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        senderCheckBox.IsChecked = false;
                        return;
                    }
                }
            }
            #endregion

            #region Check if sensor input recording state is on and if SS is also on
            // Sensor Input, Video Analytics and Audio Detection won't allow motion detectionss or show message only if 
            // their states have been changed to on.
            else if (listBoxIndex == 1 /*Sensor Input*/)
            {
                // Each flag stores the new state before the check. Turning a mode on while SS
                // motion detection is on unticks it and returns, but turning a mode off is never
                // blocked.
                m_sensorRecordingChecked = senderCheckBox.IsChecked.Value;
                if (m_sensorRecordingChecked && CheckIfMotionDetectSSOn(listBoxIndex))
                {
                    senderCheckBox.IsChecked = false;
                    return;
                }
            }
            else if (listBoxIndex == 3 /*Video Analytics*/)
            {
                m_videoAnalyticRecordingChecked = senderCheckBox.IsChecked.Value;
                if (m_videoAnalyticRecordingChecked && CheckIfMotionDetectSSOn(listBoxIndex))
                {
                    senderCheckBox.IsChecked = false;
                    return;
                }
            }
            else if (listBoxIndex == 4 /*Audio Detection*/)
            {
                m_audioDetectionRecordingChecked = senderCheckBox.IsChecked.Value;
                if (m_audioDetectionRecordingChecked && CheckIfMotionDetectSSOn(listBoxIndex))
                {
                    senderCheckBox.IsChecked = false;
                    return;
                }
            }
            #endregion

            //If Motion Detection using Smart Search was checked from another one of the states, like when the
            //recording type was changed by the user selecting a different recording type from the ListBox, then
            //we need to show the motion detect SS video after it has been checked back on. So we call the
            //StartStopVideoForMotionDetectionUsingSS again (since it has already been partially setup).
            if (controlListBoxRecordingTypes.SelectedIndex == (int)SupportedUiPluginTypes.SmartSearch)
            {
                if (senderCheckBox.IsDescendantOf(controlListBoxRecordingTypes.SelectedItem as ListBoxItem))
                {
                    if (senderCheckBox.IsChecked.Value)
                    {
                        StartStopVideoForMotionDetectionUsingSS();
                        // m_isSendStream follows the tick state, not whether video actually
                        // started.
                        m_isSendStream = true;
                    }
                    else
                    {
                        m_isSendStream = false;

                        if (m_isMotionDetectionSSVideoStarted)
                        {
                            StopLiveVideo();
                        }
                        // Need to reset plugin to initial state after all of the state checks above.
                        // to show blank screen and removed image.

                        if (m_oldestFrame.OriginalImage != null)
                        {
                            if (m_currentPluginId != -1)
                            {
                                IViewerInterface.VideoFrame vTemp = m_oldestFrame.OriginalImage.Clone();

                                VPM_PluginMngr pluginMngr = VPM_PluginMngr.GetInstance();
                                // Get Unified ID for the plugin
                                int unifiedId = pluginMngr.GetUnifiedId(m_ssgId, m_currentPluginId, true, SupportedUiPluginTypes.SmartSearch);

                                //Get the plugin View
                                AddInHost pluginHost = pluginMngr.GetPluginView(m_ssgId, unifiedId, SupportedUiPluginTypes.SmartSearch);
                                if (pluginHost != null)
                                {
                                    SSUIAddInHost pluginInstance = (SSUIAddInHost)(pluginHost);
                                    pluginInstance.VideoStreamInput(vTemp.Data);
                                    pluginInstance.VideoStreamInput(vTemp.Data);        //Added to force video frame to show.
                                }
                            }
                        }
                    }
                }
            }

            // Runs for every mode once the checks above have passed. The tab control receives the
            // tick state, plugin type and view rec type.
            SendCommandForPluginTabControl(senderCheckBox.IsChecked.Value, pluginTypeIndex, viewRecTypeIndex);
            if (listBoxIndex == (int)SupportedUiPluginTypes.SmartSearch)
            {
                // For the SmartSearch row, the SS tab and the detect-using controls follow the
                // tick state, and all plugin views receive the current SS flag.
                bool activateSubControls = senderCheckBox.IsChecked.Value;
                m_motionSSTab.IsEnabled = activateSubControls;
                this.controlComboBoxDetectUsing.IsEnabled = activateSubControls;
                this.controlLabelDetectMotionUsing.IsEnabled = activateSubControls;

                SendMotionDetectSSToPlugins(m_isMotionDetectSSOn);
            }
            
            if (senderCheckBox.IsChecked.Value)
            {
                // Controls are re-enabled only when a box is ticked, using the stored camera
                // status flag. Motion detection recording controls are updated in both cases.
                EnableDisableControls(m_isCamNotErrorUnlicensedDisabled);
            }

            EnableDisableMotionDetectionRecording();
        }

        /// <summary>
        /// Checks if motion detecation server side is allowed.
        /// </summary>
        /// <returns>True if motion detection ss is allowed</returns>
        private bool CheckIfMotionDetectSSAllowed()
        {
            bool bAllow = true;
            bool bIsConditionsSatisfied = false;

            // Continuous recording blocks SS detection only when it is ticked and a selected
            // format's text differs from the MJPEG resource. An unselected format never blocks.
            if (controlCheckBoxContinuous.IsChecked.Value &&
                controlComboBoxVideoFormatContinuous.SelectedItem != null &&
                controlComboBoxVideoFormatContinuous.SelectedItem.ToString() !=
                    Application.Current.FindResource("controlComboBoxMjpeg").ToString())
            {
                bIsConditionsSatisfied = true;
            }

            // For example, a ticked continuous mode with a non-MJPEG format returns false. An
            // unticked continuous mode returns true, unless CheckPluginsVideoFormat returns true.
            if (bIsConditionsSatisfied ||
                CheckPluginsVideoFormat())
            {
                bAllow = false;
            }

            return bAllow;
        }

        /// <summary>
        /// OnSettingsChanged - Delegate for SettingsChanged event
        /// associated with plugin delegate function for asynchronous callbacks.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="args">The arguements for this event</param>
        private void OnSettingsChanged(object sender, ViewerHostView.DataChangedEventArgs args)
        {
            // Each plugin id of the selected row receives the settings text through
            // ProcessSettings, with an empty root name. Entries of -1 are skipped, and the raw
            // text is logged to the console before each call.
            ListBoxItem lbiSelectedRecType = controlListBoxRecordingTypes.SelectedItem as ListBoxItem;
            if (lbiSelectedRecType != null)
            {
                Collection<int> listOfPluginIds = GetPluginIdsFromListBoxItem(lbiSelectedRecType);
                for (int index = 0; index < listOfPluginIds.Count; index++)
                {
                    int pluginId = listOfPluginIds[index];
                    if(pluginId == -1)
                    {
                        continue;
                    }

                    VLM_LogMngr.GetInstance().ConsoleWriteLine(args.Settings);
                    ProcessSettings(pluginId, args.Settings, string.Empty);
                }
            }
        }
        #endregion

        #region Helper Methods for Plugins.

        /// <summary>
        /// PluginAdvancedButtonEventHandler - Event Handler that is called when manage button is clicked on the plugin tabs.
        /// Checks for Support of Pan/Tilt, Zoom and Focus controls. Loads the existing or new data
        ///  depending upon cache availability and shows the Advanced Recording Settings dialog.
        /// </summary>
        /// <param name="supportedControls">Dictionary list of supported controls for a camera server</param>
        private void PluginAdvancedButtonEventHandler(Dictionary<string, string> supportedControls)
        {
            // Unlike OnAdvancedPluginRecordingSettingsClick, which edits the cache, this path asks
            // the plugin for its current settings and sends the accepted result back to the
            // plugin.
            string currentPluginSettings = string.Empty;
            int currentPluginId = -1;
            if (!String.IsNullOrEmpty(m_ssgId) && !String.IsNullOrEmpty(m_camId))
            {
                currentPluginId = GetSelectedPluginIdFromListBox(controlListBoxRecordingTypes.SelectedIndex);
                if (currentPluginId != -1)
                {
                    currentPluginSettings = GetPluginSettingsForAdvancedRecording(currentPluginId);
                    
                    XmlDocument pluginSettingsXmldoc = new System.Xml.XmlDocument();
                    
                    XmlNode pluginSettingsNode = null;
                    if (!String.IsNullOrEmpty(currentPluginSettings))
                    {
                        // The plugin's text is parsed into a new document. The dialog opens only
                        // if a PluginSettings element and a CameraSettingsInfo element below it
                        // are found.
                        pluginSettingsXmldoc.LoadXml(currentPluginSettings);

                        pluginSettingsNode = pluginSettingsXmldoc.SelectSingleNode("descendant::PluginSettings");
                    }
                    
                    if (pluginSettingsNode != null)
                    {
                        System.Xml.XmlNode settingsNode = pluginSettingsNode.SelectSingleNode("descendant::CameraSettingsInfo");

                        //Update Advanced Dialog cache with plugin's cached values.
                        UpdatePluginAdvancedRecordingSettingsCache(currentPluginId, settingsNode);

                        if (settingsNode != null)
                        {
                            // Get Video settings from plugin to update Advanced Recording Settings Timing Tab
                            VVM.VWResolutionType videoResolution;
                            double videoFPS;
                            GetVideoSettingsForAdvanceRecordingSettings(settingsNode, out videoResolution, out videoFPS);

                            // Create Advanced Recording Settings Dialog
                            AdvancedRecordingSettings advancedSettings = new AdvancedRecordingSettings(
                                m_ssgId,
                                m_camId,
                                VCM_RecordingMode.RecMode_Plugin1,
                                currentPluginId.ToString(),
                                m_camSettDocForInit,
                                pluginSettingsNode,
                                videoResolution,
                                videoFPS,
                                this
                                );
                            // The dialog shares this window's icon and the schedule's duration.
                            advancedSettings.Icon = base.Icon;
                            advancedSettings.SchedDuration = GetScheduleDuration();

                            // Now handle Plugin Based Settings
                            if (!this.controlCheckBoxContinuous.IsChecked.Value)
                            {
                                advancedSettings.CamSettingsTabs.controlComboBoxBacklight.IsEnabled = true;
                            }

                            // The camera server's dictionary of supported pan, tilt, zoom and
                            // focus controls decides which angle controls stay enabled.
                            AdvancedRecordingSettings.EnableDisablePluginCameraAngleControls(supportedControls,
                                                                                              advancedSettings,
                                                                                              m_ssgId,
                                                                                              m_camId);

                            // Based on plugin and camera server selections, disable Preset Tour radio button if motion detection recording is on.
                            if (m_motionRecordingChecked || m_videoAnalyticRecordingChecked)
                            {
                                if (advancedSettings.controlRadioButtonPresetTour.IsChecked == true)
                                    advancedSettings.controlRadioButtonNotSpecified.IsChecked = true;
                                advancedSettings.controlRadioButtonPresetTour.IsEnabled = false;
                            }

                            bool showDialog = true;
                            // When Custom, Preset and Preset Tour are all disabled, Not specified
                            // is disabled as well, leaving no camera-angle choice enabled.
                            // Otherwise Not specified is enabled.
                            if (!advancedSettings.controlRadioButtonCustom.IsEnabled &&
                                !advancedSettings.controlRadioButtonPreset.IsEnabled &&
                                !advancedSettings.controlRadioButtonPresetTour.IsEnabled)
                            {
                                showDialog = false;
                            }
                            advancedSettings.controlRadioButtonNotSpecified.IsEnabled = showDialog;

                            // Open this advanced recording settings dialog
                            if (advancedSettings.ShowDialog() == true)
                            {
                                // On OK the camera settings, pre-record and post-record values are
                                // written into the parsed document. Its PluginSettings element is
                                // then sent back to the plugin as XML text, while cancelling sends
                                // nothing.
                                settingsNode.InnerXml = advancedSettings.CamSettingsString;

                                // Update the Pre/Post Record Durations.
                                XmlNode preRecord = pluginSettingsNode.SelectSingleNode("descendant::PreRecord");
                                if (preRecord != null)
                                {
                                    preRecord.InnerText = advancedSettings.PreEvent;
                                }
                                XmlNode postRecord = pluginSettingsNode.SelectSingleNode("descendant::PostRecord");
                                if (postRecord != null)
                                {
                                    postRecord.InnerText = advancedSettings.PostEvent;
                                }

                                SetSettingsInPlugin(currentPluginId, pluginSettingsNode.OuterXml);
                            }

                            // The dialog is disposed on both the accept and cancel paths.
                            advancedSettings.Dispose();
                            advancedSettings = null;
                        }
                    }
                }
            }
        }

        #region Plugin Messaging
        
        /// <summary>
        /// Initializes the plugin based on the list of plugins currently loaded.
        /// </summary>
        private void InitializePluginValues()
        {
            // Each plugin view is initialised according to its type. SmartSearch views get the
            // camera settings document and a ViewLiveVideo permission. Controls views get the
            // document or a capability reply, audio state and a ControlCamera permission, and
            // other view types are skipped.
            VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();

            Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
            // The default camera settings are fetched once and shared by every view.
            string pluginDefaultCamSettings = GetDefaultCamSettings();
            for (int index = 0; index < listOfPluginIds.Count; index++)
            {
                int pluginId = listOfPluginIds[index];

                AddInHost pluginHost = null;
                //Get the Plugin View for each Plugin.
                Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, pluginId);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                {
                    pluginHost = pluginManager.GetPluginView(m_ssgId, pluginId, pluginTypePluginSubId.Key);
                    if (pluginHost != null)
                    {
                        if (pluginTypePluginSubId.Key == SupportedUiPluginTypes.SmartSearch)
                        {
                            SSUIAddInHost SSPluginInstance = (SSUIAddInHost)pluginHost;
                            if (m_camSettDocForInit != null)
                            {
                                SSPluginInstance.Initialise(m_camSettDocForInit.InnerXml, pluginDefaultCamSettings);
                            }
                            SendPermissionCommandToPlugin(pluginTypePluginSubId.Value, pluginTypePluginSubId.Key, VCM_PermissionType.LiveViewing);
                        }
                        else if (pluginTypePluginSubId.Key == SupportedUiPluginTypes.Controls)
                        {
                            CSUIAddInHost CSPluginInstance = (CSUIAddInHost)pluginHost;
                            if (m_camSettDocForInit != null)
                            {
                                CSPluginInstance.Initialise(m_camSettDocForInit.InnerXml, pluginDefaultCamSettings);

                                // Audio state is sent only when m_camSettDocForInit exists.
                                SendCommandForPluginAudio(pluginTypePluginSubId.Value, pluginTypePluginSubId.Key);
                            }
                            else
                            {
                                // Without a camera settings document, the camera's support for the
                                // motion elements listed in the query is requested from
                                // CSM_CameraSettingsMngr, and that reply initialises the view
                                // instead.
                                System.Xml.XmlDocument cameraCapabilitiesDoc = CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(m_ssgId, m_camId, "<vbc:CameraInfo xmlns:vbc=\"http://www.selnevel.com/ns/networkcamera/VBC\"><vbc:MotionInfo><vbc:Motion1/><vbc:Motion2/><vbc:Motion3/><vbc:Motion4/></vbc:MotionInfo></vbc:CameraInfo>");
                                CSPluginInstance.Initialise(cameraCapabilitiesDoc.InnerXml, pluginDefaultCamSettings);
                            }
                            SendPermissionCommandToPlugin(pluginTypePluginSubId.Value, pluginTypePluginSubId.Key, VCM_PermissionType.Control);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a command to all the plugin recording modes, with permission set based on an argument.
        /// </summary>
        /// <param name="permissionType">The permission type to send to all the plugins</param>
        private void SendPermissionCommandToAllPluginRecModes(VCM_PermissionType permissionType)
        {
            // Uses the same broadcast as DisplayBlankImageInPluginVideo. Each sub view's
            // permission is checked and sent individually through SendPermissionCommandToPlugin.
            VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();

            Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
            for (int index = 0; index < listOfPluginIds.Count; index++)
            {
                int pluginId = listOfPluginIds[index];

                Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, pluginId);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                {
                    SendPermissionCommandToPlugin(pluginTypePluginSubId.Value, pluginTypePluginSubId.Key, permissionType);
                }
            }
        }

        /// <summary>
        /// Sends commamd to the control (audio plugin) if audio is supported for the selected camera.
        /// </summary>
        /// <param name="pId">The sub id of the plugin</param>
        /// <param name="pType">The type of the plugin</param>
        private void SendCommandForPluginAudio(int pId, SupportedUiPluginTypes pType)
        {
            string audioCommand = string.Empty;

            // m_isAudioSupported chooses between EnableAudio and DisableAudio. The command goes
            // only to the given sub view.
            if (m_isAudioSupported)
            {
                audioCommand = "<EnableAudio/>";
            }
            else
            {
                audioCommand = "<DisableAudio/>";
            }

            SendCommand(pId, audioCommand, pType);
        }

        /// <summary>
        /// Sends the permission command to the plugin.
        /// </summary>
        /// <param name="pId">The sub id of the plugin</param>
        /// <param name="pType">The type of the plugin</param>
        /// <param name="permissionType">The permission type to send to the plugin</param>
        private void SendPermissionCommandToPlugin(int pId, SupportedUiPluginTypes pType, VCM_PermissionType permissionType)
        {
            string permissionString = string.Empty;

            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // Builds a SetPermissions element with one child, either ViewLiveVideo or
            // ControlCameras. For example, ControlCamera without permission sends
            // <SetPermissions><ControlCameras>false</ControlCameras></SetPermissions>.
            document.LoadXml("<SetPermissions></SetPermissions>");
            System.Xml.XmlElement root = document.DocumentElement;

            System.Xml.XmlElement viewLiveVideoElement = null;
            switch (permissionType)
            {
                case VCM_PermissionType.LiveViewing:
                    {
                        viewLiveVideoElement = document.CreateElement("ViewLiveVideo");
                        break;
                    }
                case VCM_PermissionType.Control:
                    {
                        viewLiveVideoElement = document.CreateElement("ControlCameras");
                        break;
                    }
            }

            // The permission is read from m_configMngr for this server group and camera on every
            // call and is not cached.
            bool hasPermission = m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, permissionType);

            viewLiveVideoElement.InnerText = "true";
            if (!hasPermission)
            {
                viewLiveVideoElement.InnerText = "false";
            }

            root.AppendChild(viewLiveVideoElement);

            permissionString = document.OuterXml.ToString();

            SendCommand(pId, permissionString, pType);
        }

        /// <summary>
        /// Sends visibility command to the plugin based on index.
        /// </summary>
        /// <param name="pId">The sub id of the plugin</param>
        /// <param name="pType">The type of the plugin</param>
        /// <param name="index">The index of the plugin</param>
        private void SendVisibilityCommandToPlugin(int pId, SupportedUiPluginTypes pType, int index)
        {
            string visibilityCommand = string.Empty;

            // The index becomes the element text, so index 2 gives
            // <SetVisibility>2</SetVisibility>. Loading that markup and reading OuterXml returns
            // the same command once the parser has accepted it.
            string visibilityXml = string.Format("<SetVisibility>{0}</SetVisibility>", index);
                
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();

            document.LoadXml(visibilityXml);

            visibilityCommand = document.OuterXml.ToString();

            SendCommand(pId, visibilityCommand, pType);
        }

        /// <summary>
        /// Sends streaming for recording command to all the plugins based on isChecked argument.
        /// </summary>
        /// <param name="isChecked">Determines if the command should be sent dependent on whether the
        /// checkbox is checked or not.</param>
        private void SendStreamingForRecordingToPlugins(bool isChecked)
        {
            string streamForRecordingCommand = string.Empty;

            VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();

            Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
            for (int index = 0; index < listOfPluginIds.Count; index++)
            {
                Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, listOfPluginIds[index]);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                {
                    // Every sub view receives StreamingForRecordingOn when isChecked is true, and
                    // StreamingForRecordingOff otherwise.
                    if (isChecked)
                    {
                        streamForRecordingCommand = "<StreamingForRecordingOn/>";
                    }
                    else
                    {
                        streamForRecordingCommand = "<StreamingForRecordingOff/>";
                    }

                    SendCommand(pluginTypePluginSubId.Value, streamForRecordingCommand, pluginTypePluginSubId.Key);
                }
            }
        }

        /// <summary>
        /// Sends the close dialog command to all the plugins.
        /// </summary>
        public void ClosePluginDialogs()
        {
            // Nothing is sent when no server group id is set. Otherwise every sub view of every
            // unified plugin id receives CloseDialog.
            if (!String.IsNullOrEmpty(m_ssgId))
            {
                VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();

                Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
                for (int index = 0; index < listOfPluginIds.Count; index++)
                {
                    Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, listOfPluginIds[index]);
                    foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                    {
                        SendCommand(pluginTypePluginSubId.Value, "<CloseDialog/>", pluginTypePluginSubId.Key);
                    }
                }
            }
        }
        #endregion
        #endregion
        #region Helper Methods

        #region Local Event Handlers

        /// <summary>
        /// OnMotionDetectionSSPriorityTabSelectionChanged - Event Handler for the priority combo box attached to motion detection ss.
        /// </summary>
        /// <param name="sender">The object that sent this event</param>
        /// <param name="e">The arguements for this event</param>
        private void OnMotionDetectionSSPrioritySelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // priorityValue is read before the conflict test, and m_motionSsPriorityValue holds
            // the last accepted value.
            int priorityValue = GetSSMotionPriorityValue();
            int checkedIndex  = this.controlListBoxRecordingTypes.SelectedIndex;

            // The selected list box index is passed in, so a conflict can be found only while the
            // SmartSearch row is selected.
            if (IsPriorityConflict(checkedIndex))
            {
                MessageBox.Show(Application.Current.FindResource("MsgMotionPriorityIsHigherOrEqual").ToString(), Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);

                RecordingSettingsTabItem rsti = GetMotionTabControl();

                if (rsti != null)
                {
                    // On a conflict the combo returns to the stored value. For example, with a
                    // stored value of 2, picking 1 while the sensor's lowest priority is 3 is
                    // refused, and the combo goes back to index 1.
                    rsti.controlComboBoxPriorityMotion.SelectedIndex = m_motionSsPriorityValue - 1; // Need to set this since it's being changed.
                }
                return;
            }

            // An accepted value is remembered and broadcast to all plugin views.
            m_motionSsPriorityValue = priorityValue;
            SendMotionDetectSSPriorityToPlugins(m_motionSsPriorityValue);
        }

        /// <summary>
        /// SendMotionDetectSSToPlugins - Method used to send the MotionDetectSSOn or MotionDetectSSOff command.
        /// </summary>
        /// <param name="isOn">Determines if the command send should be On or Off, based on this parameter</param>
        private void SendMotionDetectSSToPlugins(bool isOn)
        {
            string motionDetectSSCommand = string.Empty;

            VPM_PluginMngr pluginManager = VPM_PluginMngr.GetInstance();

            Collection<int> listOfPluginIds = pluginManager.GetListOfUnifiedIds(m_ssgId);
            for (int index = 0; index < listOfPluginIds.Count; index++)
            {
                Dictionary<SupportedUiPluginTypes, int> listOfPluginSubIDs = pluginManager.GetPluginViewsSubIds(m_ssgId, listOfPluginIds[index]);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> pluginTypePluginSubId in listOfPluginSubIDs)
                {
                    // Each sub view of each unified plugin id receives MotionDetectSSOn when isOn
                    // is true, and MotionDetectSSOff otherwise.
                    if (isOn)
                    {
                        motionDetectSSCommand = "<MotionDetectSSOn/>";
                    }
                    else
                    {
                        motionDetectSSCommand = "<MotionDetectSSOff/>";
                    }

                    SendCommand(pluginTypePluginSubId.Value, motionDetectSSCommand, pluginTypePluginSubId.Key);
                }
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
