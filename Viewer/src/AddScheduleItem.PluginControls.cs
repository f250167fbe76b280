/*
 * Handles the recording-mode plugins of the schedule dialog: it asks the plugin manager for every
 * unified id of the current ssg, fetches each id's storage-server and camera-server views, and
 * turns them into list box entries and tab controls. Each list box item carries an object array
 * tag whose slot 1 holds the storage-server plugin id and slot 2 the camera-server plugin id, and
 * most later lookups go through those slots. The entries and plugin tabs built by AddUiPlugins
 * must exist before the load, set and lookup methods run, since they index into the same list box
 * and grid. Saved values come from m_advancedRecordingSettingsCache and the first camera's
 * settings. Changes reach plugins as small XML command strings sent through their add-in hosts.
 */
using CSM;
using System;
using VCM;
using Viewer.Interfaces;

using System.Runtime.InteropServices;
using VVM;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.Generic;
using System.Xml; 
using System.Windows.Forms.Integration;
using ViewerHostView;
using VPM;

namespace Viewer
{
    /// <summary> 
    /// Add/Edit a program for scheduled recording. Views / Modifies schedule.
    /// Scheduled recording - 
    /// 1 - is tied to a particular camera and ssg depending on the camera selection.
    /// 2 - Recording type dictates several properties for the selected camera/ssg like; backlight, fps, resolution, etc.
    /// 3 - one camera can have only one schedule at any one time, so you cannot create another schedule
    /// 4 - one or more recording types can be done by single camera.
    /// </summary> 
    public sealed partial class AddScheduleItem : System.Windows.Window, IDisposable, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM_RecordingModes>, IModalProperty
    {
        /// <summary>
        /// Wraps the value in a MotionPriorityValue element and sends it to every view,
        /// storage-server and camera-server alike, of every plugin registered for m_ssgId. For
        /// value 2 each view receives "&lt;MotionPriorityValue&gt;2&lt;/MotionPriorityValue&gt;".
        /// </summary>
        private void SendMotionDetectSSPriorityToPlugins(int value)
        {
            string setCmdMsg = string.Empty;
            VPM_PluginMngr pluginMngr = VPM_PluginMngr.GetInstance();
            Collection<int> unifiedIds = pluginMngr.GetListOfUnifiedIds(m_ssgId);

            string setCmd = string.Empty;
            setCmd = string.Format("<MotionPriorityValue>{0}</MotionPriorityValue>", value.ToString());

            // Parsing the string and sending OuterXml means only well-formed XML is sent; since
            // the value is an int the parse cannot fail on its content.
            XmlDocument setCmdXml = new XmlDocument();
            setCmdXml.LoadXml(setCmd);
            setCmdMsg = setCmdXml.OuterXml.ToString();
            // With no unified ids, or none with views, no command is sent and nothing reports it.
            for (int i = 0; i < unifiedIds.Count; i++)
            {
                Dictionary<VPM.SupportedUiPluginTypes, int> pluginIdsSubIds = pluginMngr.GetPluginViewsSubIds(m_ssgId, unifiedIds[i]);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> kvpair in pluginIdsSubIds)
                {
                    SendCommand(kvpair.Value, setCmdMsg, kvpair.Key);
                }
            }
        }
       
        /// <summary>
        /// Copies one saved control value from a CameraSettingsInfo node into the matching combo
        /// box of a plugin tab. Null arguments, an empty control name or an unknown control name
        /// leave the tab unchanged.
        /// </summary>
        private void LoadValuesInPluginComboBox(RecordingSettingsTabItem tabItem, XmlNode camSettInfo, string control)
        {
            if (tabItem == null || camSettInfo == null || string.IsNullOrEmpty(control))
                return;

            string value = m_camSettingsMngr.GetValueOfControl(camSettInfo, control);
            // A control missing from the saved settings keeps whatever the combo box already shows
            // rather than being reset.
            if (string.IsNullOrEmpty(value)) 
                return;

            switch (control)
            {
                // if aspect ratio is supported resolution is also supported
                case "AspectRatio":
                    SetAspectRatioComboBox(value, tabItem.controlComboBoxAspectRatioMotion);
                    break;
                case "Resolution":
                    // GetResolutionIndex returns -1 for a value it does not know, and the current
                    // selection is then kept rather than cleared.
                    int idx = ConfigUtilities.GetResolutionIndex(value.ToString());
                    if (idx != -1)
                        tabItem.controlComboBoxResolutionMotion.SelectedIndex = idx;
                    break;
                case "VideoFormat":
                    SetSelectedVideoFormat(value, tabItem.controlComboBoxVideoFormat);
                    break;
                case "FrameRate":
                    // The frame rate is loaded against the video format combo box, so it depends
                    // on the format chosen by the earlier VideoFormat call.
                    LoadValuesforFrameRate(tabItem.controlComboBoxVideoFormat, tabItem.controlComboBoxFrameRateMotion, value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills every plugin tab from the saved advanced settings: the audio check box, the four
        /// video combo boxes and the priority. Tabs without a saved plugin entry or without a
        /// CameraSettingsInfo node are left with their defaults.
        /// </summary>
        private void LoadValuesInPluginControls()
        {
            // Grid children below m_numStaticRecModes belong to the fixed recording modes; only
            // the later children are plugin tab controls, and only their first tab item is filled.
            for (int index = m_numStaticRecModes; index < controlGridPluginTargetPlacement.Children.Count; index++)
            {
                TabControl tabControl = controlGridPluginTargetPlacement.Children[index] as TabControl;

                if (tabControl == null)
                    continue;

                RecordingSettingsTabItem tabItem = tabControl.Items[0] as RecordingSettingsTabItem;
                if (tabItem == null)
                    continue;

                // The grid child index is used as the list box index, so the plugin grid children
                // and the recording-type list items must stay in the same order. Tag slot 2 is the
                // camera-server plugin id.
                int pluginId = GetTagOfListBox(index, 2);
                if (pluginId == -1) //no Cs/Ss is saved skip
                    continue;

                XmlNode selectedPluginNode = null;

                // The plugin id is placed in an XPath predicate, so the first Plugin element
                // anywhere in the cache whose ID child equals that id is used.
                selectedPluginNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Plugin[ID='" + pluginId + "']");
                if (selectedPluginNode == null)
                    continue;

                XmlNode camSettInfo = selectedPluginNode.SelectSingleNode("descendant::CameraSettingsInfo");
                if (camSettInfo == null)
                    continue;

                // Audio can only be edited when the camera supports audio and camera settings were
                // loaded for initialization; otherwise the box is disabled but its saved state is
                // still shown.
                tabItem.controlCheckBoxRecordAudio.IsEnabled = m_isAudioSupported && m_camSettDocForInit != null ? true : false;
                string RecordAudioValueMotion = m_camSettingsMngr.GetValueOfControl(camSettInfo, "Audio");
                if (!string.IsNullOrEmpty(RecordAudioValueMotion))
                {
                    // The comparison is ordinal and case-sensitive against "True", so a saved
                    // "true" or any other text leaves the box unchecked.
                    if (string.Compare(RecordAudioValueMotion, true.ToString()) == 0)
                        tabItem.controlCheckBoxRecordAudio.IsChecked = true;
                    else
                        tabItem.controlCheckBoxRecordAudio.IsChecked = false;
                }

                LoadValuesInPluginComboBox(tabItem, camSettInfo, "AspectRatio");
                LoadValuesInPluginComboBox(tabItem, camSettInfo, "Resolution");
                // VideoFormat is loaded before FrameRate on purpose, because the frame rate fill
                // reads the video format combo box.
                LoadValuesInPluginComboBox(tabItem, camSettInfo, "VideoFormat");
                LoadValuesInPluginComboBox(tabItem, camSettInfo, "FrameRate");
                
                // The streaming check box is reset before each plugin tab is handed to
                // CheckIfEditScheduleItem, so each tab starts that check from the same cleared
                // state.
                controlCheckBoxStreamingRec.IsEnabled = false;
                controlCheckBoxStreamingRec.IsChecked = false;
                double selectedFPS = tabItem.SelectedFrameRateValue;
                CheckIfEditScheduleItem(tabItem.controlComboBoxFrameRateMotion, tabItem.controlComboBoxVideoFormat, controlCheckBoxStreamingRec, selectedFPS, RecModeType.MotionPlugin);                

                // Priority is read from the Plugin node itself, not from its CameraSettingsInfo
                // child.
                string priority = m_camSettingsMngr.GetValueOfControl(selectedPluginNode, "Priority");
                if (!string.IsNullOrEmpty(priority))
                {
                    int priorityVal = -1;
                    if (int.TryParse(priority, out priorityVal))                    
                    {
                        // Saved priorities count from 1 while the combo box counts from 0: a saved
                        // "3" selects index 2. Zero, negative or non-numeric values keep the
                        // current selection.
                        if (priorityVal > 0)
                            tabItem.controlComboBoxPriorityMotion.SelectedIndex = priorityVal - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the plugin list and create checkbox and tab items.
        /// </summary>
        private void AddUiPlugins(string ssgId, XmlNode cameraNode)
        {
            // For each unified id, one list box item is created by whichever view is handled
            // first, and both views add their own UI and control tags against that item's index.
            // The tab control is created for every id, but only the unified id 1 storage-server
            // branch uses it, as the item's content.
            VPM_PluginMngr vpmInstance = VPM_PluginMngr.GetInstance();
            Collection<int> unifiedIds = vpmInstance.GetListOfUnifiedIds(ssgId);

            //rearrange checkbox/tabs so that motion sensor plugin is listed first
            RearrangeUI(ref unifiedIds);

            // RearrangeUI has already moved id 3 to the front, so its entry gets list index 0 when
            // present.
            for (int i = 0; i < unifiedIds.Count; i++)
            {
                int unifiedId = unifiedIds[i];
                ListBoxItem listBoxItem = null;
                UserControl userCtrl = null;
            
                //set default value to normal recording type
                RecModeType listBoxItemRecModeType = RecModeType.Plugin;
                
                //at this point we don't know which listBoxItem goes first, so we create the tab and set its visibility manually
                TabControl tabCtrl = new TabControl();
                // These start at -1 and stay -1 when a view type is absent, so a plugin with only
                // a camera-server view ends up tagged with a storage-server id of -1.
                int motionTabItemTag = -1;
                int listBoxTag = -1;
                int sspPluginType = -1;
                int cspPluginType = -1;

                Dictionary<VPM.SupportedUiPluginTypes, int> pluginIdsSubIds = vpmInstance.GetPluginViewsSubIds(m_ssgId, unifiedId);
                string displayName = String.Empty;
                
                foreach (KeyValuePair<SupportedUiPluginTypes, int> kvpair in pluginIdsSubIds)
                {
                    AddInHost pluginView = vpmInstance.GetPluginView(ssgId, unifiedId, kvpair.Key);
                    if (pluginView == null)
                        continue;

                    displayName = vpmInstance.GetPluginInfoName(pluginView, kvpair.Key);
                    // The plugin id of the storage-server view is recorded before the view is
                    // cast, so it is kept in the tags even when the cast fails.
                    if (kvpair.Key == SupportedUiPluginTypes.StorageServer)
                    {
                        sspPluginType = kvpair.Value;
                        SSUIAddInHost ssAddInHost = pluginView as SSUIAddInHost;
                        if (ssAddInHost != null)
                        {
                            userCtrl = ssAddInHost as UserControl;
                            if (userCtrl != null)
                            {
                                // Every unified id except 1 shares a list item with its
                                // camera-server view: the item is created here only if the
                                // camera-server branch has not made it yet.
                                if (unifiedId != 1)
                                {
                                    if (listBoxItem == null)
                                    {
                                        listBoxItem = CreateListBoxItem(displayName, userCtrl);
                                        listBoxTag = controlListBoxRecordingTypes.Items.Add(listBoxItem);
                                    }

                                    // motionTabItemTag and userCtrl are passed by reference, so
                                    // the values handed to AddUserControlTag just below are the
                                    // ones AddStorageServerPluginUI leaves behind.
                                    AddStorageServerPluginUI(ssAddInHost, cameraNode, ref motionTabItemTag, ref userCtrl);
                                }
                                else
                                {
                                    // For unified id 1 the list item always wraps the new tab
                                    // control and its recording mode becomes MotionPlugin instead
                                    // of the default Plugin.
                                    listBoxItem = CreateListBoxItem(displayName, tabCtrl);
                                    listBoxTag = controlListBoxRecordingTypes.Items.Add(listBoxItem);
                                    listBoxItemRecModeType = RecModeType.MotionPlugin;
                                    AddStorageServerPluginUI(ssAddInHost, cameraNode, ref motionTabItemTag, ref userCtrl, sspPluginType, tabCtrl);                                
                                }
                            
                                // Each user control is tagged with its server kind, its list
                                // index, the tab tag and its plugin id, so events from the control
                                // can be traced back to the list entry.
                                AddUserControlTag(userCtrl, (int)CtrlTagType.StorageServerCtrlTagType, listBoxTag, motionTabItemTag, sspPluginType);
                            }
                        }
                    }

                    // This is a separate if rather than else-if, so when both views exist the
                    // camera-server view is handled after the storage-server view for the same
                    // unified id.
                    if (kvpair.Key == SupportedUiPluginTypes.CameraServer)
                    {
                        cspPluginType = kvpair.Value;
                        CSUIAddInHost csAddInHost = pluginView as CSUIAddInHost;
                        if (csAddInHost != null)
                        {
                            userCtrl = csAddInHost as UserControl;
                            if (listBoxItem == null)
                            {
                                listBoxItem = CreateListBoxItem(displayName, userCtrl);
                                listBoxTag = controlListBoxRecordingTypes.Items.Add(listBoxItem);
                                string pluginName = ViewerUIUtilities.GetCheckboxPluginName(displayName);
                                // The name is stored only when this branch creates the list item,
                                // keyed by its list index; a list item already made by the
                                // storage-server branch gets no entry here.
                                m_recModeIdx.Add(listBoxTag, pluginName);
                            }
                            AddCameraServerPluginUI(csAddInHost, cameraNode, ref motionTabItemTag, ref userCtrl);

                            AddUserControlTag(userCtrl, (int)CtrlTagType.CameraServerCtrlTagType, listBoxTag, motionTabItemTag, cspPluginType);
                        }
                    }

                    //since the motion sensor plugin loads two tabs and checkboxes, we initially disable these tabs until the plugin is checked                        
                    ShowHideListBoxItem(ref listBoxItem);
                }

                // The list item tag is written once per unified id, after both views are
                // processed, so it holds whichever plugin ids were found (or -1) together with the
                // recording mode type.
                AddListBoxItemTag(listBoxItem, listBoxTag, cspPluginType, sspPluginType, listBoxItemRecModeType);               
            }
        }
       
        /// <summary>
        /// Collapses every grid child except indexToShow but never makes that one visible, so the
        /// caller must show it. An index outside the range, such as -1, collapses all of them.
        /// </summary>
        private void CollapseOtherPluginControls(int indexToShow)
        {
            for (int index = 0; index < controlGridPluginTargetPlacement.Children.Count; index++)
            {
                if (index != indexToShow)
                   controlGridPluginTargetPlacement.Children[index].Visibility = Visibility.Collapsed;
            }
        }
       
        /// <summary>
        /// Puts every plugin tab in its read-only state: the aspect ratio, resolution, video format
        /// and frame rate combo boxes are disabled and the frame rate is reset according to the
        /// chosen video format. Controls are found by name, so a tab lacking one of them skips that
        /// step.
        /// </summary>
        private void DisablePluginControls()
        {
            for (int index = m_numStaticRecModes; index < controlGridPluginTargetPlacement.Children.Count; index++)
            {
                TabControl tabControl = controlGridPluginTargetPlacement.Children[index] as TabControl;
               if (tabControl != null)
                {
                    TabItem tabItem = tabControl.Items[0] as TabItem;
                    if (tabItem != null)
                    {

                        ComboBox comboBoxMotionAspectRatio = tabItem.FindName("controlComboBoxAspectRatioMotion") as ComboBox;
                        if (comboBoxMotionAspectRatio != null)
                            comboBoxMotionAspectRatio.IsEnabled = false;

                        ComboBox comboBoxMotionResolution = tabItem.FindName("controlComboBoxResolutionMotion") as ComboBox;
                        if (comboBoxMotionResolution != null)
                            comboBoxMotionResolution.IsEnabled = false;

                        ComboBox comboBoxVideoFormat = tabItem.FindName("controlComboBoxVideoFormat") as ComboBox;                        
                        if (comboBoxVideoFormat != null)
                        {
                            comboBoxVideoFormat.IsEnabled = false;

                            ComboBox comboBoxMotionFPS = tabItem.FindName("controlComboBoxFrameRateMotion") as ComboBox;
                            if (comboBoxMotionFPS != null)
                            {
                                comboBoxMotionFPS.IsEnabled = false;

                                // The selected format is compared by its string form with the
                                // controlComboBoxMjpeg resource, so only an exact text match takes
                                // this branch.
                                if (comboBoxVideoFormat.SelectedItem != null && comboBoxVideoFormat.SelectedItem.ToString().Equals(Application.Current.FindResource("controlComboBoxMjpeg").ToString()))
                                {   //In case of yes., clears the motion sensor fps combo box and adds "5 fps" when MJPEG is selected.
                                    int frameRateIndex = comboBoxMotionFPS.Items.IndexOf("5");

                                    if (frameRateIndex != -1)
                                    {
                                        comboBoxMotionFPS.SelectedIndex = frameRateIndex;
                                    }
                                    else
                                    {
                                        // When no "5" item exists, the text is set directly
                                        // instead, which shows "5" only in an editable combo box.
                                        comboBoxMotionFPS.Text = "5";
                                    }
                                }
                                else
                                {   //In case of no, shows the "not specified" item, which is the first item in motion sensor fps combo box.              
                                    ComboBoxItem comboBoxItemNotSpecified = tabItem.FindName("controlComboBoxItemNotSpecified004") as ComboBoxItem;
                                    if(comboBoxItemNotSpecified != null)
                                        comboBoxItemNotSpecified.Visibility = Visibility.Visible;

                                    // Index 0 is the first frame rate entry, selected whenever the
                                    // video format does not match that resource or nothing is
                                    // selected.
                                    comboBoxMotionFPS.SelectedIndex = 0;
                                }
                            }
                        }

                        Button advMotionSettBtn = tabItem.FindName("btnAdvancedMotion") as Button;
                        // The advanced motion button follows m_isCamNotErrorUnlicensedDisabled
                        // even though the other controls on the tab are disabled.
                        if (advMotionSettBtn != null)
                            advMotionSettBtn.IsEnabled = m_isCamNotErrorUnlicensedDisabled;
                    }
                }
            }
        }

        /// <summary>
        /// Passes cmd unchanged to every storage-server and camera-server view of the current ssg
        /// through PluginControlHandler.
        /// </summary>
        private void EnableDisablePluginControls(String cmd)
        {
            VPM_PluginMngr vpmInstance = VPM_PluginMngr.GetInstance();
            Collection<int> unifiedIds = vpmInstance.GetListOfUnifiedIds(m_ssgId);
            PluginControlHandler(vpmInstance, unifiedIds, cmd, PluginAction.DisableEnablePluginControl);
        }

        /// <summary>
        /// Prepares the advanced recording settings dialog: it gives the dialog this window's icon
        /// and makes this window its owner, then sets which camera position options may be chosen.
        /// When Continuous is checked every option is locked to Not Specified.
        /// </summary>
        private void EnableDisablePluginRecordingControls(AdvancedRecordingSettings dlg)
        {
           dlg.Icon = this.Icon;
           dlg.Owner = this;
           dlg.controlRadioButtonPresetTour.IsEnabled = false; //on/off depending on the camera resp.
           dlg.controlButtonSettings.IsEnabled = false;        //on/off depending on the camera resp.

            // IsChecked.Value throws if the check box is ever in its indeterminate (null) state.
            if (controlCheckBoxContinuous.IsChecked.Value)
            {
                XmlNode continuousCamSettingsNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Continuous/CameraSettingsInfo");                
                if(continuousCamSettingsNode != null)
                {
                    XmlDocument continuousCamSettingsDoc = new XmlDocument();
                    continuousCamSettingsDoc.LoadXml(continuousCamSettingsNode.OuterXml);
                }
                    
                dlg.controlRadioButtonNotSpecified.IsEnabled = false;
                dlg.controlRadioButtonNotSpecified.IsChecked = true;
                dlg.controlRadioButtonCustom.IsEnabled = false;
                dlg.controlRadioButtonPreset.IsEnabled = false;
                dlg.CamSettingsTabs.controlComboBoxBacklight.IsEnabled = false;
                dlg.controlComboBoxPresets.IsEnabled = false;               
            }
            else
            {
                dlg.controlRadioButtonNotSpecified.Focus();
                bool hideControlRadioMotion = true;
                
                // Custom positioning needs at least one of pan, tilt or zoom; a camera with none
                // of the three cannot use it.
                if (!m_videoMngr.IsPanSupported(m_ssgId, m_camId) &&
                    !m_videoMngr.IsTiltSupported(m_ssgId, m_camId) && !m_videoMngr.IsZoomSupported(m_ssgId, m_camId))
                {
                    dlg.controlRadioButtonCustom.IsEnabled = false;
                }

                if (dlg.controlComboBoxPresets.Items.Count > 0)
                {
                    dlg.controlRadioButtonPreset.IsEnabled = true;
                }
                else
                {
                    dlg.controlRadioButtonPreset.IsEnabled = false;
                }

                // Not Specified stays enabled only while some other option is available. With no
                // pan, tilt or zoom and no presets all three options are disabled, so Not
                // Specified is disabled too. Preset tour is always disabled above, so it never
                // keeps this true on its own.
                if (!dlg.controlRadioButtonCustom.IsEnabled && !dlg.controlRadioButtonPreset.IsEnabled
                    && !dlg.controlRadioButtonPresetTour.IsEnabled)
                {
                   hideControlRadioMotion = false;
                }
                dlg.controlRadioButtonNotSpecified.IsEnabled = hideControlRadioMotion;
                               
                dlg.CamSettingsTabs.controlComboBoxBacklight.IsEnabled = true;
            }
        }

        /// <summary>
        /// Return the current plugin that is displayed.
        /// </summary>
        private int GetDisplayedPluginType(int selectedListBoxIndex, int ssId, int csId)
        {
            // Reads which server view the list item currently shows and switches it to the other
            // one when the stored choice has no plugin behind it, saving the change back into the
            // tag.
            int pluginType = GetTagOfListBox(selectedListBoxIndex, (int)CtrlTagType.CtrlTagDisplayedPluginType);

            //set the cs as the default plugin if ss doesnt exist
            if (pluginType == (int)CtrlTagType.StorageServerCtrlTagType)
            {
                // For example, a stored storage-server choice with ssId -1 becomes camera-server
                // and the tag is updated.
                if (ssId == -1)
                {
                    pluginType = (int)CtrlTagType.CameraServerCtrlTagType;
                    SetListBoxItemTag(selectedListBoxIndex, (int)CtrlTagType.CtrlTagDisplayedPluginType, pluginType);
                }
            }

            //set the ss as the default plugin if cs doesnt exist
            else
            {
                // Any stored value other than storage-server, including camera-server, falls here;
                // with csId -1 it becomes storage-server.
                if (csId == -1)
                {
                    pluginType = (int)CtrlTagType.StorageServerCtrlTagType;
                    SetListBoxItemTag(selectedListBoxIndex, (int)CtrlTagType.CtrlTagDisplayedPluginType, pluginType);
                }
            }
            return pluginType;


        }

        /// <summary>
        /// Linear search over the recording-type list. Each item's storage-server id is checked
        /// before its camera-server id, the first item that matches wins, and -1 is returned when
        /// none matches or the tags are not object arrays.
        /// </summary>
        private int GetListboxIdxFromPluginID(int pluginId)
        {
            int listBoxIdx = -1;           
            for (int idx = 0; idx < controlListBoxRecordingTypes.Items.Count; idx++)
            {
                ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[idx] as ListBoxItem;
                object [] tag = listBoxItem.Tag as object[];

                if (tag != null)
                {
                    // Tag slot 1 holds the storage-server plugin id and slot 2 the camera-server
                    // id, matching the layout used elsewhere in this class.
                    int storageServerPluginId = (int)tag[1];
                    if (storageServerPluginId == pluginId)
                    {
                        listBoxIdx = idx;
                        break;
                    }
                    int cameraServerPluginId = (int)tag[2];
                    if (cameraServerPluginId == pluginId)
                    {
                        listBoxIdx = idx;
                        break;
                    }
                }
            }

            return listBoxIdx;
        }

        /// <summary>
        /// Returns the largest Priority number found in the settings of the plugin view currently
        /// shown for the item, which this method treats as the lowest priority. An unchecked item,
        /// or a plugin with empty settings, gives -1.
        /// </summary>
        private int GetLowestPriorityByPluginName(int listBoxIdx)
        {
            int lowestPriority = -1;

            // listBoxIdx is used as given, so an index outside the list throws.
            ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[listBoxIdx] as ListBoxItem;

            if(IsListBoxItemChecked(listBoxItem))
            {
                VPM_PluginMngr vpmInstance = VPM_PluginMngr.GetInstance();
                int pluginTypePluginId = GetPluginIdOfDisplayedTab(listBoxItem);
                int unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginTypePluginId);
                SupportedUiPluginTypes pluginType = vpmInstance.GetSupportedUiPluginTypes(m_ssgId, unifiedId, pluginTypePluginId);
                string pluginSettings = GetPluginSettingsFromAddInHost(unifiedId, pluginType);
                if (!string.IsNullOrEmpty(pluginSettings))
                {
                    XmlDocument pluginSettingsCacheXml = new XmlDocument();
                    pluginSettingsCacheXml.LoadXml(pluginSettings);

                    XmlNodeList savedPriorityList = pluginSettingsCacheXml.SelectNodes("descendant::Priority");
                    if (savedPriorityList != null)
                    {
                        int incomingPriority;
                        foreach (XmlNode pluginNode in savedPriorityList)
                        {
                            incomingPriority = -1;
                            // int.TryParse writes 0 on failure, so unreadable text counts as
                            // priority 0 rather than being skipped. For Priority values "2", "5"
                            // and "x" the result is 5; for only "x" it is 0.
                            int.TryParse(pluginNode.InnerText, out incomingPriority);
                            if (incomingPriority > lowestPriority)
                                lowestPriority = incomingPriority;
                        }
                    }
                }
            }
            return lowestPriority;
        }
                       
        /// <summary>
        /// Reveals the 4:3 and 16:9 entries for each aspect ratio Value the camera reports. The
        /// named combo box is only checked for presence; if it is missing nothing changes.
        /// </summary>
        private void InitValuesInAspectRatioMotionComboBox(ComboBox comboBox, XmlNodeList aspectNodeList, RecordingSettingsTabItem recSettingsTabItem)
        {
            ComboBox comboBoxMotionAspectRatio = recSettingsTabItem.FindName("controlComboBoxAspectRatioMotion") as ComboBox;

            if (comboBoxMotionAspectRatio != null)
            {
                // Items are only ever made visible here, so entries for ratios the camera does not
                // report must already be hidden.
                if (aspectNodeList != null && aspectNodeList.Count > 0)
                {
                    XmlNode nodeVal = null;
                    foreach (XmlNode aspectNode in aspectNodeList)
                    {
                        nodeVal = aspectNode.SelectSingleNode("Value");
                        if (nodeVal != null  && !string.IsNullOrEmpty(nodeVal.InnerText))
                        {
                            string aspectRatio = nodeVal.InnerText;

                            // Matching is exact, including the spaces, so "4 : 3" reveals an entry
                            // but "4:3" is ignored.
                            switch (aspectRatio)
                            {
                                case "4 : 3":
                                    recSettingsTabItem.controlComboBoxItemAspect4_3.Visibility = Visibility.Visible;
                                    break;

                                case "16 : 9":
                                    recSettingsTabItem.controlComboBoxItemAspect16_9.Visibility = Visibility.Visible;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Init cmbs for motion sensor supported ratio, resolution and fps.
        /// </summary>
        private void InitValuesInMotionComboBox(ComboBox comboBox, XmlNode node, string nodeToSearch, RecordingSettingsTabItem recSettingsTabItem)
        {
            // Scans every descendant element named nodeToSearch under node. Known quality and
            // resolution names reveal predefined combo box items; any other text is appended as a
            // new item.
            if (comboBox != null && node != null)
            {             
                // The name is joined into an XPath expression, so nodeToSearch must be a plain
                // element name.
                XmlNodeList cameraFpsNodeList = node.SelectNodes("descendant::" + nodeToSearch);//camsettingsInfo node
                if (cameraFpsNodeList.Count > 0)
                {
                        for (int index = 0; index < cameraFpsNodeList.Count; index++)
                        {
                            XmlNode xnList = cameraFpsNodeList[index];
                            if (xnList != null && !string.IsNullOrEmpty(xnList.InnerText))
                            {
                                switch (xnList.InnerText)
                                    {
                                        case "Low":
                                            recSettingsTabItem.controlComboBoxItemLow001.Visibility = Visibility.Visible;
                                            break;

                                        case "Medium":
                                            recSettingsTabItem.controlComboBoxItemMedium001.Visibility = Visibility.Visible;
                                            break;

                                        case "High":
                                            recSettingsTabItem.controlComboBoxItemHigh001.Visibility = Visibility.Visible;
                                            break;

                                        case "VeryHigh":
                                            recSettingsTabItem.controlComboBoxItemVeryHigh001.Visibility = Visibility.Visible;
                                            break;

                                        case "Res480x270":
                                            recSettingsTabItem.controlComboBoxItem480x270Res001.Visibility = Visibility.Visible;
                                            break;

                                        case "Res960x540":
                                            recSettingsTabItem.controlComboBoxItem960x540Res001.Visibility = Visibility.Visible;
                                            break;

                                        case "Res1920x1080":
                                            recSettingsTabItem.controlComboBoxItem1920x1080Res001.Visibility = Visibility.Visible;
                                            break;

                                        default:
                                            // Values not in the known list become new items, so a
                                            // frame rate of "15" is added as the text "15".
                                            // Repeated values are added again, once per
                                            // occurrence.
                                            comboBox.Items.Add(xnList.InnerText);
                                            break;

                                    }
                                }                        
                            }
                        }

            }
        }

        /// <summary>
        /// Sends cmd with the given action to each existing view of every listed unified id,
        /// routing by view type. Views of any other type, and unified ids without views, are
        /// skipped.
        /// </summary>
        private void PluginControlHandler(VPM_PluginMngr pluginMngr, Collection<int> unifiedIds, string cmd, PluginAction flag)
        {
            //loop thru the list of unified ids
            for (int j = 0; j < unifiedIds.Count; j++)
            {
                int unifiedId = unifiedIds[j];
                AddInHost pluginView = null;

                //loop thru the list of ids for csp and sps and send commands per plugin
                Dictionary<VPM.SupportedUiPluginTypes, int> pluginIdsSubIds = pluginMngr.GetPluginViewsSubIds(m_ssgId, unifiedId);
                foreach (KeyValuePair<SupportedUiPluginTypes, int> kvpair in pluginIdsSubIds)
                {
                    pluginView = pluginMngr.GetPluginView(m_ssgId, unifiedId, kvpair.Key);
                    if (pluginView == null)
                        continue;

                    if (kvpair.Key == SupportedUiPluginTypes.StorageServer)
                        StorageServerPlugin(pluginView, cmd, flag);
                    else if (kvpair.Key == SupportedUiPluginTypes.CameraServer)
                        CameraServerPlugin(pluginView, cmd, flag);
                }
            }
        }

        /// <summary>
        /// Moves the id equal to 3 to the front while keeping the others in order: [1, 3, 5]
        /// becomes [1, 3, 5] reordered to [3, 1, 5]. Without that id the collection is left
        /// unchanged.
        /// </summary>
        private void RearrangeUI(ref Collection<int> idCollection)
        {
            int motionSensorId = -1;

            //get the motion sensor plugin
            for (int i = 0; i < idCollection.Count; i++)
            {
                // The loop does not stop at the first match; since every match has the same value,
                // one Remove and one Insert are enough.
                if (idCollection[i] == 3)
                    motionSensorId = idCollection[i];
            }

            if (motionSensorId != -1)
            {
                //move the motion sensor to the first item in the collection
                idCollection.Remove(motionSensorId);
                idCollection.Insert(0,motionSensorId);
            }
           
        }

        /// <summary>
        /// Resolves the unified id from the plugin id for the requested view type, then sends cmd
        /// through that view's add-in host. A missing view means nothing is sent.
        /// </summary>
        private void SendCommand(int pluginId, string cmd, SupportedUiPluginTypes pluginType)
        {
            VPM_PluginMngr vpmInstance = VPM_PluginMngr.GetInstance();
            AddInHost pluginView = null;

            int unifiedId = -1;

            // Only camera-server and storage-server types are handled; any other type leaves the
            // command unsent without an error.
            switch (pluginType)
            {
                case SupportedUiPluginTypes.CameraServer:
                    unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId, true, SupportedUiPluginTypes.CameraServer);
                    pluginView = vpmInstance.GetPluginView(m_ssgId, unifiedId, SupportedUiPluginTypes.CameraServer);
                    if (pluginView != null)
                    {
                        CSUIAddInHost csAddInHost = pluginView as CSUIAddInHost;
                        csAddInHost.SendCommand(cmd);
                    }
                    break;
                case SupportedUiPluginTypes.StorageServer:
                    unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId, true, SupportedUiPluginTypes.StorageServer);
                    pluginView = vpmInstance.GetPluginView(m_ssgId, unifiedId, SupportedUiPluginTypes.StorageServer);
                    if (pluginView != null)
                    {
                        SSUIAddInHost ssAddInHost = pluginView as SSUIAddInHost;
                        ssAddInHost.SendCommand(cmd);
                    }
                    break;
            }
        }

        /// <summary>
        /// Tells the camera-server and storage-server plugins of one recording type to enable or
        /// disable their tab controls. An id of -1 means that server has no plugin and is skipped.
        /// </summary>
        private void SendCommandForPluginTabControl(bool isEnabled, int csId, int ssId)
        {
            string cmd = null;
            if (isEnabled)
                cmd = "<EnablePluginTabControl/>";
            else
                cmd = "<DisablePluginTabControl/>";

            if (csId != -1) //enable sending commands to csplugin
            {
                SendCommand(csId, cmd, SupportedUiPluginTypes.CameraServer);
            }

            // The storage-server plugin is only told when camera settings were loaded for
            // initialization; the camera-server plugin has no such condition.
            if (ssId != -1 && m_camSettDocForInit != null) //enable sending commands to ssplugin
            {
                SendCommand(ssId, cmd, SupportedUiPluginTypes.StorageServer);
            }
        }

        /// <summary>
        /// Copies the display name of the chosen list entry into the continuous recording label. If
        /// the item's content is not a StackPanel the label is set to null, which clears it.
        /// </summary>
        private void SetPluginLabel(int listBoxIdx)
        {
            string pluginName = null;
            ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[listBoxIdx] as ListBoxItem;
            StackPanel sp = listBoxItem.Content as StackPanel;
            if (sp != null)
            {
                // The name is read from the panel's second child, so it relies on the list item
                // layout of an element followed by the name TextBlock.
                TextBlock textBlock = sp.Children[1] as TextBlock;
                if (textBlock != null)
                    pluginName = textBlock.Text;
            }
            controlTextBlockContinuousRecording002.Text = pluginName;
        }

        /// <summary>
        /// Pushes saved settings into each plugin view and records, in the list item tags, which
        /// server view each scheduled plugin shows. It also sends a visibility command for
        /// camera-server sub id 3.
        /// </summary>
        private void SetValuesInPluginControls()
        {
            VPM_PluginMngr pluginMngr = VPM_PluginMngr.GetInstance();
            Collection<int> unifiedIds = pluginMngr.GetListOfUnifiedIds(m_ssgId);

            int sspPluginId = 0;
            int listBoxIndex = 0;
            int cspPluginId = 0;
            for (int i = 0; i < unifiedIds.Count; i++)
            {                
                int unifiedId = unifiedIds[i];
                AddInHost pluginView = null;
                Dictionary<VPM.SupportedUiPluginTypes, int> pluginIdsSubIds = pluginMngr.GetPluginViewsSubIds(m_ssgId, unifiedId);

                foreach (KeyValuePair<SupportedUiPluginTypes, int> kvpair in pluginIdsSubIds)
                {
                    pluginView = pluginMngr.GetPluginView(m_ssgId, unifiedId, kvpair.Key);
                    // The sub id of every view lands in sspPluginId, whatever its type; only the
                    // storage-server branch uses it from there.
                    sspPluginId = kvpair.Value;

                    if (kvpair.Key == SupportedUiPluginTypes.StorageServer)
                    {
                        // Settings are cached for the storage-server view of every plugin,
                        // scheduled or not, using the first camera in m_cameraList.
                        CacheSetPluginSettings(sspPluginId, pluginView, m_cameraList[(int)ArrayIndex.sCameraListZero]);
                        //set tag for storageserver if enabled
                        if (PluginHasSchedule(sspPluginId))
                        {
                            // When both views of a plugin have a schedule, they share one list
                            // item and the view handled last sets the displayed type.
                            listBoxIndex = GetListboxIdxFromPluginID(sspPluginId);
                            SetListBoxItemTag(listBoxIndex, (int)CtrlTagType.CtrlTagDisplayedPluginType, (int)CtrlTagType.StorageServerCtrlTagType);
                        }
                    }
                    else if (kvpair.Key == SupportedUiPluginTypes.CameraServer)
                    {
                        CSUIAddInHost userControl = pluginView as CSUIAddInHost;
                        
                        cspPluginId = kvpair.Value;
                        // Unlike the storage-server branch, a camera-server view receives its
                        // settings only when its plugin has a schedule.
                        if (PluginHasSchedule(cspPluginId))
                        {
                            CSUIAddInHost item = userControl;  
                            listBoxIndex = GetListboxIdxFromPluginID(cspPluginId);
                            //bind the listbox item from interactive to csplugin
                            SetListBoxItemTag(listBoxIndex, (int)CtrlTagType.CtrlTagDisplayedPluginType, (int)CtrlTagType.CameraServerCtrlTagType);
                            SetPluginSettings(item, m_cameraList[(int)ArrayIndex.sCameraListZero], cspPluginId, unifiedId);
                        }

                        // For Selnevel cameras, the audio settings UI must be hidden.
                        if (kvpair.Value == 3)
                        {
                            // The visibility command is sent only while
                            // m_isCamNotErrorUnlicensedDisabled is false.
                            if (!m_isCamNotErrorUnlicensedDisabled)
                            {
                                int visibility = -1;
                                string camModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);

                                switch (camModel)
                                {
                                    case "Selnevel VB-S30D":
                                    case "Selnevel VB-S31D":
                                    case "Selnevel VB-S800D":
                                    case "Selnevel VB-S900F":
                                    case "Selnevel VB-S300D":
                                    case "Selnevel VB-S310D":
                                    case "Selnevel VB-S8000D":
                                    case "Selnevel VB-S9000F":
                                        // Listed models send 0 and every other model sends -1;
                                        // both values go to the same plugin command.
                                        visibility = 0;
                                        break;
                                }

                                SendVisibilityCommandToPlugin(cspPluginId, kvpair.Key, visibility);
                            }
                        }
                    }
                }

            }
        }
                
        /// <summary>
        /// Returns true as soon as any scheduled plugin view, of either server type, reports value
        /// streaming for recording; both loops stop there. With no scheduled views it returns
        /// false.
        /// </summary>
        private bool CheckValueStreamingForRecording()
        {
            bool valueStreaming = false;
            int unifiedId = 0;
            int cspPluginId = 0;
            VPM_PluginMngr pluginMngr = VPM_PluginMngr.GetInstance();
            Collection<int> unifiedIds = pluginMngr.GetListOfUnifiedIds(m_ssgId);

            for (int i = 0; i < unifiedIds.Count; i++)
            {
                unifiedId = unifiedIds[i];
                Dictionary<VPM.SupportedUiPluginTypes, int> pluginIdsSubIds = pluginMngr.GetPluginViewsSubIds(m_ssgId, unifiedId);
                
                foreach (KeyValuePair<SupportedUiPluginTypes, int> kvpair in pluginIdsSubIds)
                {
                    cspPluginId = kvpair.Value;                   
                    // Every sub id is tested, so storage-server ids go through the same check
                    // despite the variable's name.
                    if (PluginHasSchedule(cspPluginId))
                    {
                        valueStreaming = GetValueStreamingForRecording(cspPluginId);
                        if (valueStreaming)
                        {
                            break;
                        }
                    }
                }
                if (valueStreaming)
                {
                    break;
                }
            }
            return valueStreaming;
        }

        /// <summary>
        /// Shows the missing recording mode warning for volume detection, intelligent function or
        /// any other plugin, each at most once while its flag stays set. canContinue is set to
        /// false only when a message is shown, so a repeat call leaves it unchanged, normally true.
        /// </summary>
        private void ShowPluginErrorMessage(string pluginName, string productName, ref bool canContinue)
        {
            if (string.Equals(pluginName, "Volume Detection Plugin"))
            {
                // Names are matched exactly and case-sensitively; any other name, including a
                // slightly different spelling, falls to the general motion sensor message.
                if (!m_isVolumeDetectionMsgBoxShown)
                {
                    MessageBox.Show((String)Application.Current.FindResource("MsgNoSelectedVolumeDetectionRecordingMode"), productName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    canContinue = false;
                    m_isVolumeDetectionMsgBoxShown = true;
                }
            }
            else if (string.Equals(pluginName, "Intelligent Function Plugin"))
            {
                if (!m_isIntelligentFucntionMsgBoxShown)
                {
                    MessageBox.Show((String)Application.Current.FindResource("MsgNoSelectedIntelligentFunctionRecordingMode"), productName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    canContinue = false;
                    m_isIntelligentFucntionMsgBoxShown = true;
                }
            }
            else
            {
                if (!m_isMsgBoxShown)
                {
                    MessageBox.Show((String)Application.Current.FindResource("MsgNoSelectedMotionSensorRecordingMode"), productName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    canContinue = false;
                    m_isMsgBoxShown = true;
                }
            }
        }

        /// <summary>
        /// Shows the warning that fits a plugin and returns whether saving may go on. Only plugin
        /// id 3 and camera-server plugins with a name produce a message; storage-server plugins
        /// with other ids return true silently.
        /// </summary>
        private bool DisplayPluginErrorMessage(int pluginId, SupportedUiPluginTypes pluginType, string pluginName)
        {
            bool canContinue = true;
            string productName = (String)Application.Current.FindResource("MsgProductName");
            switch (pluginId)
            {

                // For id 3, when Continuous is unchecked and HasPluginChecked returns 1, saving is
                // refused. In every other case the user gets an OK/Cancel warning.
                case 3:
                    {
                        if ((controlCheckBoxContinuous.IsChecked==false) && (HasPluginChecked() == 1))
                        {
                            MessageBox.Show((String)Application.Current.FindResource("MsgNoSelectedSensorRecordingMode"), productName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            canContinue = false;
                        }
                        else
                        {
                            // Pressing Cancel or closing the box with its close button returns
                            // false; only OK allows saving to continue.
                            MessageBoxResult messageBoxResult = MessageBox.Show((String)Application.Current.FindResource("MsgSensorRecordingWarning"), productName, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                            canContinue = true;
                            if (messageBoxResult == MessageBoxResult.Cancel)
                            {
                                canContinue = false;
                            }
                        }
                        break;
                    }
                default:
                    {                       
                        // An empty or null name skips the message, so the call returns true.
                        if(pluginType == SupportedUiPluginTypes.CameraServer)
                        {
                            if (!String.IsNullOrEmpty(pluginName))
                            {
                                ShowPluginErrorMessage(pluginName, productName, ref canContinue);
                            }
                        }                        
                        break;
                    }
            }
            return canContinue;
        }

    }
}
