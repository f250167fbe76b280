/*
 * Builds, reads and checks plugin-based recording settings for the schedule dialog, linking the
 * recording-mode list box to plugin add-in hosts that come from the plugin manager singleton. Each
 * plugin list box item carries an object array Tag. Indexes 1 and 2 hold two plugin ids, index 3
 * is a flag choosing which one is displayed, and index 4 holds the recording mode type. Stored
 * schedule XML for the camera is either reshaped per detection area or wrapped into the plugin's
 * own format before it is passed through CSUIAddInHost or SSUIAddInHost views. Frame rates
 * reported by plugins are kept in a per-plugin dictionary, and changes to it drive
 * ChangeFrameRate. Validation walks the checked plugin items to confirm that settings exist, to
 * find non-MJPEG formats and to compare priorities against server-side motion detection. An XML
 * cache of advanced recording settings is first built with one Plugin element per placement child,
 * then updated in place by plugin id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Xml;

using IViewerInterface;
using ViewerHostView;
using PluginTypes = VPM.SupportedUiPluginTypes;

namespace Viewer
{
    using Viewer.Interfaces;

    using VLL = VLM.VLM_LogLevel;

    public sealed partial class AddScheduleItem
        : Window, IDisposable, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM.VCM_RecordingModes>, IModalProperty
    {
        /// <summary>
        /// Gets the plugin id of currently displayed tabitem from a given listboxitem.
        /// -1 if the listboxitem is not a plugin listboxitem
        /// </summary>
        /// <param name="lstBoxItem"> The listbox item object</param>
        /// <returns>The plugin ID of displayed tab item on right window</returns>
        static public int GetPluginIdOfDisplayedTab(ListBoxItem lstBoxItem)
        {
            // -1 is returned when no item is given; callers such as CheckPluginsVideoFormat and
            // CheckIfMotionDetectSSOn skip items whose id is -1.
            int pluginId = -1;

            if (lstBoxItem != null)
            {
                // The Tag is an object array whose index 3 is an int flag choosing between the
                // plugin ids stored at indexes 1 and 2.
                object[] objs = lstBoxItem.Tag as object[];
                int isMasterTabDisplayed = (int)objs[3];

                // Flag value 1 selects the id at index 2, and any other value selects index 1;
                // e.g. Tag slots 1..3 holding 7, 9, 1 yield 9, while 7, 9, 0 yield 7.
                if (isMasterTabDisplayed == 1)
                    pluginId = (int)objs[2];
                else
                    pluginId = (int)objs[1];
            }

            return pluginId;
        }

        /// <summary>
        /// Gets list of plugin ids referenced by a list box item
        /// </summary>
        /// <param name="lstBoxItem">The list box item</param>
        /// <returns>List of plugin ids referenced by list box item</returns>
        static public Collection<int> GetPluginIdsFromListBoxItem(ListBoxItem lstBoxItem)
        {
            // An empty collection comes back when the item or its Tag array is missing, so callers
            // can iterate over the result without a null check.
            Collection<int> pluginIds = new Collection<int>();

            if (lstBoxItem != null)
            {
                object[] objs = lstBoxItem.Tag as object[];
                int slavePluginId = -1, masterPluginId = -1;
                if (objs != null)
                {
                    slavePluginId = (int)objs[2];
                    masterPluginId = (int)objs[1];

                    // The order is fixed: Tag index 2's id is placed first and index 1's id
                    // second, so positions 0 and 1 of the result map to those slots.
                    pluginIds.Add(slavePluginId);
                    pluginIds.Add(masterPluginId);
                }
            }

            return pluginIds;
        }

        /// <summary>
        /// Gets a setting info of a given plugin based on its id
        /// </summary>
        /// <param name="cameraNode">The xml node of the camera</param>
        /// <param name="pluginId">The plugin id we want the settings</param>
        /// <param name="unifiedId">The Unified Id</param>
        /// <returns>The setting in xml format, or string empty if the plugin doesn't exist or there is no settings for this plugin in the configuration</returns>
        private string GetSettingForPluginFromConfig(XmlNode cameraNode, int pluginId, int unifiedId)
        {
            // Every early exit returns this empty string, which SetPluginSettings treats as
            // nothing to apply.
            string resultSettingXml = string.Empty;

            // The schedule is matched by the m_schedId field, not by a parameter, so that field
            // must be set before the call.
            XmlNode scheduleObjNode = cameraNode.SelectSingleNode("descendant::ScheduleObject[ID='" + m_schedId + "']");
            if (scheduleObjNode == null)
                return resultSettingXml;

            // Collects every Plugin element in the schedule with this PluginRef, since there can
            // be one per detection area.
            XmlNodeList wantedSettingList =
                scheduleObjNode.SelectNodes("descendant::Plugin[PluginRef='" + pluginId.ToString() + "']");
            if (wantedSettingList == null)
                return resultSettingXml;

            // A bare Plugin root; one PluginSettings child per area is appended to it, in area
            // order.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Plugin></Plugin>");

            VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
            PluginInfo pluginInfo = new PluginInfo();

            // The view is looked up by unified id, and only a camera-based settings host produces
            // output; any other view returns the empty string.
            AddInHost view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.CameraBasedSettings);
            CSUIAddInHost settingsView = view as CSUIAddInHost;
            if (settingsView != null)
            {
                // GetInfo fills pluginInfo, whose AreaCount sizes the per-area slot array and
                // bounds the output loop.
                settingsView.GetInfo(ref pluginInfo);
                XmlNode[] settingBaseOnArea = new XmlNode[pluginInfo.AreaCount];
                for (int i = 0; i < wantedSettingList.Count; i++)
                {
                    XmlNode setting = wantedSettingList[i];
                    XmlNode areaNumberNode = setting.SelectSingleNode("descendant::AreaNumber");
                    int areaNumber = 0;
                    int.TryParse(areaNumberNode.InnerXml, out areaNumber);

                    // AreaNumber is 1-based, so a setting with AreaNumber 2 lands in slot 1; a
                    // later entry for the same area overwrites an earlier one.
                    settingBaseOnArea[areaNumber - 1] = setting;
                }

                // Runs over every area the plugin reports, not only over those found in the
                // config. Areas without stored settings still get an empty PluginSettings element,
                // so positions stay aligned with area numbers.
                for (int i = 0; i < pluginInfo.AreaCount; i++)
                {
                    // Created on doc so that it can be appended to doc's root; only its inner XML
                    // is filled from the scratch document.
                    XmlNode niceSetting = doc.CreateElement("PluginSettings");
                    XmlNode setting = settingBaseOnArea[i];

                    if (setting != null)
                    {

                        // A scratch document builds the children in a fixed order:
                        // CameraSettingsInfo, Priority, PreRecord, PostRecord, Invert. Each child
                        // stays empty when the stored setting lacks it.
                        XmlDocument tmpDoc = new XmlDocument();
                        tmpDoc.LoadXml("<PluginSettings></PluginSettings>");

                        XmlNode camSetInfo = tmpDoc.CreateElement("CameraSettingsInfo");
                        XmlNode priority = tmpDoc.CreateElement("Priority");
                        XmlNode preRecord = tmpDoc.CreateElement("PreRecord");
                        XmlNode postRecord = tmpDoc.CreateElement("PostRecord");
                        XmlNode invert = tmpDoc.CreateElement("Invert");

                        //CameraSettingsInfo
                        XmlNode plgCamSetInfoNode = setting.SelectSingleNode("descendant::CameraSettings");
                        if (plgCamSetInfoNode != null)
                        {
                            // Camera settings are stored in the schedule's CameraSettings form,
                            // and the camera settings manager converts them into the info form the
                            // plugin reads.
                            string unmodifiedCamSettingsInfo = plgCamSetInfoNode.InnerXml;
                            //transform <CameraSettings> to <CameraSettingsInfo>
                            XmlDocument tmpCamInfoDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, unmodifiedCamSettingsInfo);
                            // When the transform returns null, the CameraSettingsInfo element is
                            // left empty but is still appended.
                            if (tmpCamInfoDoc != null)
                                camSetInfo.InnerXml = string.Format("<CameraSettings>{0}</CameraSettings>", tmpCamInfoDoc.DocumentElement.InnerXml);
                        }

                        //Priority
                        XmlNode plgPriNode = setting.SelectSingleNode("descendant::Priority");
                        if (plgPriNode != null)
                            priority.InnerText = plgPriNode.InnerText;

                        //PreRecord
                        XmlNode plgPreRecNode = setting.SelectSingleNode("descendant::PreRecord");
                        if (plgPreRecNode != null)
                            preRecord.InnerText = plgPreRecNode.InnerText;

                        //PostRecord
                        XmlNode plgPostRecNode = setting.SelectSingleNode("descendant::PostRecord");
                        if (plgPostRecNode != null)
                            postRecord.InnerText = plgPostRecNode.InnerText;

                        //Invert
                        XmlNode plgInvertNode = setting.SelectSingleNode("descendant::Invert");
                        if (plgInvertNode != null)
                            invert.InnerText = plgInvertNode.InnerText;

                        tmpDoc.DocumentElement.AppendChild(camSetInfo);
                        tmpDoc.DocumentElement.AppendChild(priority);
                        tmpDoc.DocumentElement.AppendChild(preRecord);
                        tmpDoc.DocumentElement.AppendChild(postRecord);
                        tmpDoc.DocumentElement.AppendChild(invert);

                        // Only the inner XML is copied across, which avoids moving nodes owned by
                        // tmpDoc into doc.
                        niceSetting.InnerXml = tmpDoc.SelectSingleNode("descendant::PluginSettings").InnerXml;
                    }
                    doc.DocumentElement.AppendChild(niceSetting);

                }

                // The result is a Plugin root with AreaCount PluginSettings children; e.g.
                // AreaCount 3 with only area 2 stored gives empty, filled, empty.
                resultSettingXml = doc.InnerXml;  
            }
            return resultSettingXml;
        }

        /// <summary>
        /// Processes the frame rate setting in the plugin.
        /// </summary>
        /// <param name="pluginId">The plugin Id.</param>
        /// <param name="frameRate">The frame rate in string.</param>
        private void ProcessFpsSetting(int pluginId, string frameRate)
        {
            double rate;
            // The invariant culture makes "12.5" parse the same whatever the UI locale. Unparsable
            // text leaves both the dictionary and the frame rate unchanged.
            if (double.TryParse(frameRate, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out rate))
            {
                // save to dictionary
                if (m_pluginSettingsAnalysisFramerates.ContainsKey(pluginId))
                {
                    // An unchanged rate returns early, so ChangeFrameRate runs only on a real
                    // change; e.g. reports of 10, 10, 15 call it twice.
                    if (m_pluginSettingsAnalysisFramerates[pluginId] == rate)
                        return;
                    // otherwise, update
                    m_pluginSettingsAnalysisFramerates[pluginId] = rate;
                }
                else
                {
                    m_pluginSettingsAnalysisFramerates.Add(pluginId, rate);
                }

                // Reached both for a newly added plugin entry and for an updated rate.
                ChangeFrameRate(rate);
            }
        }

        /// <summary>
        /// Processes the plugin settings such as FPS, advanced recording settings and motion detection.
        /// </summary>
        /// <param name="pluginId">The plugin Id.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="cmdName">The Appliction pane command name.</param>
        private void ProcessSettings(int pluginId, string settings, string cmdName)
        {
            // parse settings and see if the settings has FrameRate tag and value, if so save to settings collection
            Dictionary<string, string> parsedSettings = ParseSettings(settings);
            // The branches are exclusive. Settings that carry a frame rate are handled as an FPS
            // change and the command name is ignored, even when it is AdvancedClick.
            if (parsedSettings.ContainsKey(FrameRateNodeName))
            {
                ProcessFpsSetting(pluginId, parsedSettings[FrameRateNodeName]);
            }
            else if (string.Compare(cmdName, "AdvancedClick") == 0)
            {
                // FrameRate can be adjusted via advanced recording settings dialog
                PluginAdvancedButtonEventHandler(parsedSettings);
            }
            else if (string.Compare(cmdName, "EnableDisableMotionDetectSS") == 0)   // expecting server side motion detection to be enabled/disabled
            {
                // Runs only when the command name matches exactly, case included, and the settings
                // carry no frame rate.
                EnableDisableMotionDetectionRecording();
            }
        }

        /// <summary>
        /// Saves to frame rate list.
        /// </summary>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="settings">The settings.</param>
        private void SaveToFrameRateList(int pluginId, string settings)
        {
            // Unlike ProcessFpsSetting, this only seeds the dictionary: an existing entry is never
            // overwritten and ChangeFrameRate is not called.
            System.Xml.XmlDocument settingsXmlDoc = new XmlDocument();
            try
            {
                settingsXmlDoc.LoadXml(settings);
            }
            catch (XmlException)
            {
                // Settings that are not well-formed XML are ignored, and the dictionary is left
                // untouched.
                return;
            }
            System.Xml.XmlNode settingsRootNode = settingsXmlDoc.DocumentElement;

            // Only the first FrameRate element found anywhere under the root is used.
            System.Xml.XmlNode frameRateNode = settingsRootNode.SelectSingleNode("descendant::" + FrameRateNodeName);
            if (frameRateNode == null)
                return;
            double rate;
            if (double.TryParse(frameRateNode.InnerText, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out rate))
            {
                if (!m_pluginSettingsAnalysisFramerates.ContainsKey(pluginId))
                    m_pluginSettingsAnalysisFramerates.Add(pluginId, rate); 
            }
        }

        /// <summary>
        /// Send frame to plugin.
        /// </summary>
        private void SendFrameToPlugin()
        {
            // Nothing is sent to the plugin while m_isSendStream is false.
            if (!m_isSendStream)
                return;

            // A frame is sent only when the buffered original image has data and a non-empty
            // format; after SetupVideoForPlugins it has neither.
            if ((m_oldestFrame.OriginalImage != null) && (m_oldestFrame.OriginalImage.Data != null) && 
                (!string.IsNullOrEmpty(m_oldestFrame.OriginalImage.Format)))
            {
                VideoFrame videoFrame = m_oldestFrame.OriginalImage.Clone();
                VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
                int unifiedId = vpmInstance.GetUnifiedId(m_ssgId, m_currentPluginId, true, PluginTypes.MotionDetection);
                // The view is looked up through the unified id of m_currentPluginId as a motion
                // detection view, so that field must identify the plugin being streamed to.
                ViewerHostView.AddInHost view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.MotionDetection);
                if (view == null)
                    return;

                // Only a server-side motion detection host accepts stream input; any other view
                // type ends the call without sending.
                SSUIAddInHost ssView = view as SSUIAddInHost;
                if (ssView == null)
                    return;

                try
                {
                    ssView.VideoStreamInput(videoFrame.Data);
                }
                catch (Exception e)
                {
                    // Exceptions thrown by the plugin are logged with message and stack trace and
                    // are not rethrown, so a failure on one frame does not escape to the caller.
                    VLM.VLM_LogMngr.GetInstance().Log(VLL.Exception, e.Message);
                    VLM.VLM_LogMngr.GetInstance().Log(VLL.Exception, e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Sets the plugin settings.
        /// </summary>
        /// <param name="addInHost">The settings add-in host.</param>
        /// <param name="cameraNode">The camera node.</param>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="unifiedId">The Unified Id.</param>
        private void SetPluginSettings(CSUIAddInHost addInHost, XmlNode cameraNode, int pluginId, int unifiedId)
        {
            if (addInHost == null)
                return;

            string settings = string.Empty;
            // Stored settings are pushed only when editing an existing schedule; for a new
            // schedule the plugin keeps its current settings.
            if (!string.IsNullOrEmpty(m_schedId))
            {
                settings = GetSettingForPluginFromConfig(cameraNode, pluginId, unifiedId);
                // An empty result, such as no matching schedule or a view that is not
                // camera-based, leaves the plugin untouched.
                if (!string.IsNullOrEmpty(settings))
                    addInHost.SetSettings(settings);
            }
        }

        /// <summary>
        /// Sets the settings in plugin.
        /// </summary>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="pluginSettings">The plugin settings.</param>
        private void SetSettingsInPlugin(int pluginId, string pluginSettings)
        {
            VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
            // The plugin id is mapped to a unified id first, because views are keyed by unified
            // id; views that are not camera-based are ignored.
            int unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId, true, PluginTypes.CameraBasedSettings);
            ViewerHostView.AddInHost view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.CameraBasedSettings);
            CSUIAddInHost addInHost = view as CSUIAddInHost;
            if (addInHost != null)
                addInHost.SetSettings(pluginSettings);
        }

        /// <summary>
        /// Wraps the analysis setting and customized settings into a readable plugin format.
        /// </summary>
        /// <param name="analysisSettings">The analysis settings node.</param>
        /// <param name="specificSettings">The plugin-specific setting node.</param>
        /// <returns>A wrapped xml string which plugin can read.</returns>
        private string WrapToPluginReadableFormat(XmlNode analysisSettings, XmlNode specificSettings)
        {
            // In the template, {0} takes the frame rate and {1} the plugin-specific settings text.
            const string PluginSettings = "<pluginsettings><analysisoptions><framerate>{0}</framerate></analysisoptions>{1}</pluginsettings>";
            string pluginSettings = string.Empty;
            // Both nodes are required. If either is null the result is empty, and
            // CacheSetPluginSettings then reads the plugin's own settings instead.
            if (analysisSettings != null && specificSettings != null)
            {
                string frameRate = string.Empty;
                // The vbc prefix is resolved through m_nsMngr, so that namespace manager must be
                // prepared first; a missing node gives an empty framerate element.
                XmlNode frameRateNode = analysisSettings.SelectSingleNode("descendant::vbc:FrameRate", m_nsMngr);
                if (frameRateNode != null)
                    frameRate = frameRateNode.InnerText;

                // The specific node's InnerText, not its InnerXml, is spliced in, so text stored
                // escaped becomes markup; e.g. frame rate 5 and text <x/> give
                // <pluginsettings><analysisoptions><framerate>5</framerate></analysisoptions><x/></pluginsettings>.
                pluginSettings = string.Format(PluginSettings, frameRate, specificSettings.InnerText);
            }
            return pluginSettings;
        }

        /// <summary>
        /// Refreshes the UI based on modified opaque data.
        /// </summary>
        /// <param name="ssgId">The SSG id.</param>
        /// <param name="opqNode">The oqp node.</param>
        /// <param name="type">The modify type</param>
        private void RefreshUiBasedOnModifiedOpaqueData(string ssgId, XmlNode opqNode, VCM.VCM_UpdateType type)
        {
            // when add a node, the opqNode is null
            // when delete a node, the opqNode is null
            // when modify a node, the opqNode is not null
            if (opqNode != null)
            {
                // Only a change to the plugin list file triggers a reaction; changes to any other
                // opaque data name are ignored.
                string opaqueDataName = opqNode.SelectSingleNode("OpaqueDataName").InnerText;
                if (opaqueDataName == "PluginsList.xml")
                {
                    // the plugin list of SSG become different
                    if (m_hasMessageBox)
                        return;

                    m_hasMessageBox = true;
                    // popup a message box about the change
                    string ssgName = m_configMngr.GetSsgName(ssgId);
                    string recSchedUpd = (string)Application.Current.FindResource("MsgRecordingSchedulesUpdate");
                    recSchedUpd = string.Format(recSchedUpd, ssgName);
                    // The box is modal to this window, so the flag is cleared only after the user
                    // dismisses it; the owned windows and the dialog itself are then closed.
                    MessageBox.Show(this, recSchedUpd, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    m_hasMessageBox = false;
                    // close all the child dialogs/message boxes
                    CloseAllChildDialogs();
                    // close this dialog too
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Closes all the child dialogs.
        /// </summary>
        private void CloseAllChildDialogs()
        {
            // Every window owned by this dialog is closed, so no child dialog outlives it.
            WindowCollection windows = this.OwnedWindows;
            for (int i = 0; i < windows.Count; i++)
                windows[i].Close();

        }

        /// <summary>
        /// Gets the placement index of a specific plugin display data/information.
        /// The placement index decides which control (in controlGridPluginTargetPlacement) is the control we want.
        /// </summary>
        /// <param name="lbIndex">Index of the list box. It is the TabIndex.</param>
        /// <param name="ucId">The user control (i.e. plugin) id.</param>
        /// <returns>The placement index corresponding to the given plugin id on the given list box index.</returns>
        public int GetPlacementIdx(int lbIndex, int ucId)
        {
            int idx = -1;
            
            if (lbIndex == -1)  // -1 means a "PluginGroup" is selected on the left side list box
                return idx;

            // Each placement child is a UserControl whose Tag array holds the plugin id at index
            // 0, the list box index at 1 and the placement index at 2. Children of other types, or
            // without a Tag, are skipped.
            for (int i = 0; i < this.controlGridPluginTargetPlacement.Children.Count; i++)
            {
                UserControl childControl = this.controlGridPluginTargetPlacement.Children[i] as UserControl;
                if (childControl == null)
                    continue;

                object[] ids = childControl.Tag as object[];
                if (ids == null)
                    continue;
                
                if (ids.Length > 0)
                {
                    int ctrlLbIndex = (int)ids[1];
                    int ctrlUcId = (int)ids[0];

                    // The first child matching both ids wins; e.g. lbIndex 2 and ucId 5 find a
                    // child tagged 5, 2, 4 and return 4. When nothing matches, -1 is returned.
                    if (ctrlLbIndex == lbIndex && ctrlUcId == ucId)
                    {
                        idx = (int)ids[2];
                        break;
                    }
                }
            }
            

            return idx;
        }

        /// <summary>
        /// Gets the settings of a camera based settings plugin for the advanced recording settings.
        /// </summary>
        /// <param name="pluginId">The plugin id.</param>
        /// <returns>The settings, or string empty if the plugin has no view.</returns>
        public string GetPluginSettingsForAdvancedRecording(int pluginId)
        {
            string settings = string.Empty;
            VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
            // Uses the same id-to-unified-id lookup as SetSettingsInPlugin; the settings stay
            // empty if the view is missing or is not camera-based.
            int unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId, true, PluginTypes.CameraBasedSettings);
            ViewerHostView.AddInHost view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.CameraBasedSettings);
            if (view != null)
            {
                CSUIAddInHost addInHost = view as CSUIAddInHost;
                if (addInHost != null)
                    addInHost.GetSettingsForAdvancedRecording(ref settings);
            }

            return settings;
        }

        /// <summary>
        /// Gets the settings of a plugin from its add-in host.
        /// </summary>
        /// <param name="unifiedId">The Unified Id.</param>
        /// <param name="pluginType">The plugin type.</param>
        /// <returns>The settings of the plugin</returns>
        public string GetPluginSettingsFromAddInHost(int unifiedId, PluginTypes pluginType)
        {
            string settings = string.Empty;
            VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
            ViewerHostView.AddInHost view = null;

            // Only two plugin types are handled; any other type returns the empty string without
            // fetching a view.
            switch (pluginType)
            {
                case PluginTypes.CameraBasedSettings:
                    // The view for the chosen type is cast to the matching host kind and asked for
                    // its current settings.
                    view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.CameraBasedSettings);
                    CSUIAddInHost csView = view as CSUIAddInHost;
                    csView.GetSettings(ref settings);
                    break;
                case PluginTypes.MotionDetection:
                    view = vpmInstance.GetPluginView(m_ssgId, unifiedId, PluginTypes.MotionDetection);
                    SSUIAddInHost ssView = view as SSUIAddInHost;
                    ssView.GetSettings(ref settings);
                    break;
            }

            return settings;
        }

        /// <summary>
        /// Gets the selected plugin ID, which depends on if the master tab isn't displayed.
        /// </summary>
        /// <param name="selectedLstBoxIdx">Index of the currently selected item in the left hand listbox</param>
        /// <returns>The currently displayed plugin ID</returns>
        public int GetSelectedPluginIdFromListBox(int selectedLstBoxIdx)
        {
            // Applies the same rule as GetPluginIdOfDisplayedTab but reads by list box index
            // through GetTagOfListBox: a flag of 1 in slot 3 picks slot 2, otherwise slot 1.
            int isMasterTabDisplayed = GetTagOfListBox(selectedLstBoxIdx, 3);
            int selectedPluginId = -1;

            // Retrive the settings of the currently displayed plugin
            if (isMasterTabDisplayed == 1)
            {
                selectedPluginId = GetTagOfListBox(selectedLstBoxIdx, 2);
            }
            else
            {
                selectedPluginId = GetTagOfListBox(selectedLstBoxIdx, 1);
            }

            return selectedPluginId;
        }

        /// <summary>
        /// Wires the tab item's Advanced button to OnAdvancedPluginRecordingSettingsClick and
        /// ignores a null tab item. Each call adds another handler, so calling it twice for one tab
        /// makes a single click run the handler twice.
        /// </summary>
        public void SetClickHandlerRecordingSettingsAdvancedButton(RecordingSettingsTabItem recSettingsTabItem, RecModeType recModeType)
        {
            if (recSettingsTabItem != null)
            {
                recSettingsTabItem.controlButtonAdvanced.Click += new RoutedEventHandler(OnAdvancedPluginRecordingSettingsClick);
            }
        }

        /// <summary>
        /// Setups video for plugins.
        /// </summary>
        private void SetupVideoForPlugins()
        {
            // Resets the frame buffer with no images, so SendFrameToPlugin sends nothing until a
            // frame is stored.
            m_oldestFrame = new VVM.VVM_ImageBufferElement();
            m_oldestFrame.OriginalImage = null;
            m_oldestFrame.DecodedImage = null;
        }

        /// <summary>
        /// Gets the value of Streaming configuration from the plugin settings
        /// </summary>
        /// <param name="pluginId">The ID of the plugin on which the settings will be retrieved.</param>
        /// <returns>The value of the Streaming configuration versus the plugin</returns>
        private bool GetValueStreamingForRecording(int pluginId)
        {
            bool wantStreaming = false;

            // Returns false unless the cache and the settings manager both exist and the cached
            // Plugin for this id has a CameraSettingsInfo with a Streaming value.
            if ((m_advancedRecordingSettingsCache != null) && (m_camSettingsMngr != null))
            {
                XmlNode pluginNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Plugin[ID='" + pluginId + "']");
                if (pluginNode != null)
                {
                    XmlNode camSetInfoNode = pluginNode.SelectSingleNode("descendant::CameraSettingsInfo");
                    if (camSetInfoNode != null)
                    {
                        string streamingValue = m_camSettingsMngr.GetValueOfControl(camSetInfoNode, "Streaming");
                        if (!string.IsNullOrEmpty(streamingValue))
                            wantStreaming = (string.Compare(streamingValue, true.ToString()) == 0);
                    }
                }
            }

            return wantStreaming;
        }

        /// <summary>
        /// Checks the Motion Recording checkbox in the Recording Mode listbox if Motion Detection info is found in SCHEDULE_OBJECT section
        /// </summary>
        private void CheckMotionRecordingListBoxItem()
        {
            // Unlike CheckPluginListBoxItems, no temporary schedule is tried when the saved one is
            // missing.
            XmlNode scheduleObjNode = m_configMngr.GetScheduleObjectNode(m_ssgId, m_schedId);
            if (scheduleObjNode == null)
                return;

            // Any MotionSensor element anywhere in the schedule counts as motion detection being
            // enabled.
            XmlNodeList motionSettings = scheduleObjNode.SelectNodes("descendant::MotionSensor");

            // Motion Detection in this schedule is enabled, therefore the Motion Recording checkbox in Recording Mode listbox will be checked
            if (motionSettings.Count > 0)
            {
                // Search the Motion Recording item and check it
                for (int i = m_numStaticRecModes; i < controlListBoxRecordingTypes.Items.Count; i++)
                {
                    ListBoxItem item = controlListBoxRecordingTypes.Items[i] as ListBoxItem;
                    // A non-ListBoxItem or an item without a Tag array ends the whole search, not
                    // just that item.
                    if (item == null)
                        return;

                    object[] objTag = item.Tag as object[];
                    if (objTag == null)
                        return;

                    // Tag index 4 holds the recording mode type of the item.
                    RecModeType recType = (RecModeType)objTag[4];
                    if (recType == RecModeType.MotionPlugin)
                    {
                        // Every motion plugin item found is checked, and the detect-using combo
                        // box is set to its first entry.
                        CheckUncheckListBoxItem(item, true);
                        controlComboBoxDetectUsing.SelectedIndex = 0;
                    }
                }

            }
        }

        /// <summary>
        /// Checks corresponding Recording Mode listbox items in Configuration (SCHEDULE_OBJECT or temporary schedule)
        /// </summary>
        private void CheckPluginListBoxItems()
        {
            // The saved schedule is tried first, then a temporary schedule held by
            // RecordingSchedules, so schedules not yet saved are reflected too.
            XmlNode scheduleObjNode = m_configMngr.GetScheduleObjectNode(m_ssgId, m_schedId);
            if (scheduleObjNode == null)
                scheduleObjNode = RecordingSchedules.GetInstance().GetTemporarySchedule(m_ssgId, m_schedId);
            if (scheduleObjNode == null)
                return;

            XmlNodeList pluginRecordingModes = scheduleObjNode.SelectNodes("descendant::Plugin");

            // Check the 1 or more plugged-in RecModes that correspond to Plugin(s) in Config
            if (pluginRecordingModes.Count > 0)
            {
                for (int i = 0; i < pluginRecordingModes.Count; i++)
                {
                    // Plugin entries without a PluginRef, or with a non-numeric one, are skipped.
                    XmlNode pluginId = pluginRecordingModes[i].SelectSingleNode("descendant::PluginRef");
                    if (pluginId == null)
                        continue;

                    string id = pluginId.InnerText;
                    int pId;
                    if (int.TryParse(id, out pId))
                    {
                        // The plugin id is mapped to its list box index and that item is checked;
                        // e.g. PluginRef 12 checks whichever item GetListboxIdxFromPluginID
                        // returns for 12.
                        int lbIdx = GetListboxIdxFromPluginID(pId);
                        ListBoxItem item = controlListBoxRecordingTypes.Items[lbIdx] as ListBoxItem;
                        CheckUncheckListBoxItem(item, true);
                    }
                }

            }

        }

        /// <summary>
        /// Determines whether the plugin with given infoCommand is supported by the camera or not. If it is supported, the return will be true
        /// </summary>
        /// <param name="pluginInfoCommand">infoCommand string</param>
        /// <param name="nodeName">any node inside message returned from called function</param>
        /// <returns>True of False depends on whether the plugin is supported or not</returns>
        private bool IsPluginSupported(string pluginInfoCommand, string nodeName)
        {
            bool motionDetectionEnabled = false;

            // Analyze the camera based on public vendor extension XML and the motion detection required for this camera
            XmlDocument doc = CSM.CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(m_ssgId, m_camId, pluginInfoCommand);
            // Support depends only on whether the named node appears anywhere in the camera's
            // reply, not on its value.
            XmlNode videoAnalyticNode = doc.SelectSingleNode("descendant::" + nodeName);
            if (videoAnalyticNode != null)
                motionDetectionEnabled = true;

            return motionDetectionEnabled;
        }

        /// <summary>
        /// Counts how many of the plugins' check boxes are checked.
        /// </summary>
        /// <returns>
        /// 	The number of checked plugins.
        /// </returns>
        private int HasPluginChecked()
        {
            int pluginsChecked = 0;

            // Static recording modes are excluded. Each plugin item is expected to hold a
            // StackPanel whose first child is its check box.
            for (int i = m_numStaticRecModes; i < controlListBoxRecordingTypes.Items.Count; i++)
            {
                ListBoxItem lstBoxItem = controlListBoxRecordingTypes.Items[i] as ListBoxItem;
                StackPanel sp = lstBoxItem.Content as StackPanel;

                CheckBox cb = sp.Children[0] as CheckBox;
                bool? isChecked = cb.IsChecked;
                // Only an explicit true is counted; an indeterminate null state is not.
                if (isChecked == true)
                    pluginsChecked++;
            }

            return pluginsChecked;

        }

        /// <summary>
        /// Perform a check for a plugin to see if the plugin has necessary recording setting info
        /// </summary>
        /// <param name="pluginId">Plugin ID</param>
        /// <param name="unifiedId">The Unified Id</param>
        /// <param name="pluginType">The plugin type</param>
        /// <param name="pluginName">name of the plugin in error message</param>
        /// <returns>true of false depends on whether the plugin has settings or not</returns>
        private bool PerformPerPluginCheck(int pluginId, int unifiedId, PluginTypes pluginType, string pluginName)
        {
            bool res = true;

            // Empty settings route to DisplayPluginErrorMessage, whose return value becomes the
            // result. Non-empty settings are stored in m_pluginSettings, replacing any earlier
            // value for the same id.
            string settings = GetPluginSettingsFromAddInHost(unifiedId, pluginType);
            if (string.IsNullOrEmpty(settings))
                res = DisplayPluginErrorMessage(pluginId, pluginType, pluginName);
            else
                m_pluginSettings[pluginId] = settings;

            return res;
        }

        /// <summary>
        /// Checks whether plugins have necessary recording setting settings
        /// </summary>
        /// <returns>true or false depends on whether the plugins have settings or not</returns>
        private bool PerformPluginsSettingsCheck()
        {
            bool res = true;
            int pluginId = -1;
            int unifiedId = -1;
            PluginTypes pluginType = default(PluginTypes);
            string pluginName = null;

            // Only checked plugin items are validated, each one through the plugin of its
            // currently displayed tab.
            for (int i = m_numStaticRecModes; i < controlListBoxRecordingTypes.Items.Count; i++)
            {
                ListBoxItem lstBoxItem = controlListBoxRecordingTypes.Items[i] as ListBoxItem;
                if (IsListBoxItemChecked(lstBoxItem))
                {
                    VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
                    pluginId = GetPluginIdOfDisplayedTab(lstBoxItem);
                    unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId);
                    pluginType = vpmInstance.GetSupportedUiPluginTypes(m_ssgId, unifiedId, pluginId);
                    pluginName = vpmInstance.GetPluginName(m_ssgId, unifiedId, pluginType);

                    // check if the plugin has settings info defined, return false if not.
                    res &= PerformPerPluginCheck(pluginId, unifiedId, pluginType, pluginName);
                }
            }

            // The three message flags are cleared after the pass, so the next validation starts
            // with all of them reset.
            m_isMsgBoxShown = false;
            m_isVolumeDetectionMsgBoxShown = false;
            m_isIntelligentFucntionMsgBoxShown = false;

            return res;
        }

        /// <summary>
        /// Check to see if the selected plugins is using a non MJPEG codec
        /// </summary>
        /// <returns>True if one of the plugins uses a non MJPEG codec</returns>
        private bool CheckPluginsVideoFormat()
        {
            ListBoxItem item = null;
            VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
            int pluginId = -1;
            int unifiedId = -1;
            string settings = string.Empty;
            bool hasNonMJPEGCodec = false;

            // Scans the plugin items and stops at the first item reporting a non-MJPEG
            // VideoFormat.
            for (int i = m_numStaticRecModes; i < controlListBoxRecordingTypes.Items.Count; i++)
            {
                //skip the items which are not included
                item = controlListBoxRecordingTypes.Items[i] as ListBoxItem;
                pluginId = GetPluginIdOfDisplayedTab(item);
                unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId);
                // Items without a plugin id or without a unified id are skipped.
                if ((pluginId == -1) ||
                    (unifiedId == -1))
                    continue;
                
                // Server-side motion detection plugins are never considered in this check.
                PluginTypes pluginType = vpmInstance.GetSupportedUiPluginTypes(m_ssgId, unifiedId, pluginId);
                //not DM
                if (pluginType == PluginTypes.MotionDetection)
                    continue;
                //not motion, video analytics, sensors, and volume detection
                if ((i == 2) && (m_motionRecordingChecked == true))
                    continue;
                // Positions 1 to 4 are gated by the recording-mode flags; e.g. index 3 is
                // considered only when m_videoAnalyticRecordingChecked is true, and index 2 is
                // skipped when m_motionRecordingChecked is true.
                if ((i == 1) && (m_sensorRecordingChecked == false))
                    continue;
                if ((i == 3) && (m_videoAnalyticRecordingChecked == false))
                    continue;
                if ((i == 4) && (m_audioDetectionRecordingChecked == false))
                    continue;
                settings = GetPluginSettingsFromAddInHost(unifiedId, pluginType);

                // the 'VideoFormat' is done.
                if (!String.IsNullOrEmpty(settings))
                {
                    System.Xml.XmlDocument configDoc = new XmlDocument();
                    // LoadXml is not guarded here, so settings that are not well-formed XML throw
                    // out of this method.
                    configDoc.LoadXml(settings);
                    System.Xml.XmlNodeList slaveToMasters = configDoc.SelectNodes("descendant::VideoFormat");
                    if (slaveToMasters != null)
                    {
                        for (int j = 0; j < slaveToMasters.Count; j++)
                        {
                            // The comparison is exact and case-sensitive, so "mjpeg" in lowercase
                            // counts as a non-MJPEG format.
                            if (slaveToMasters[j].InnerText != "MJPEG")
                            {
                                hasNonMJPEGCodec = true;
                                break;
                            }
                        }
                    }
                }
                // Ends the outer scan once any item has reported a non-MJPEG format.
                if (hasNonMJPEGCodec == true)
                    break;
            }

            return hasNonMJPEGCodec;
        }

        /// <summary>
        /// Check to see if the settings selected is supported by motion detect server side
        /// </summary>
        /// <returns>True if the settings are not appropriate</returns>
        private bool CheckIfMotionDetectSSOn(int lstBoxIdx)
        {
            // When server-side motion detection is off, nothing is checked and no message is
            // shown.
            if (m_isMotionDetectSSOn == false)
                return false;

            bool notSameVideoFormat = false;
            bool samePriority = false;

            // Index 0 is the continuous tab, which is read from its combo box; any other index is
            // treated as a plugin item.
            if (lstBoxIdx == 0)     // continuous tab
            {
                // The selected item's string form is compared with the MJPEG resource string;
                // having no selection counts as matching.
                if ((controlComboBoxVideoFormatContinuous.SelectedItem != null) &&
                    (controlComboBoxVideoFormatContinuous.SelectedItem.ToString() !=
                        (Application.Current.FindResource("controlComboBoxMjpeg").ToString())))
                {
                    notSameVideoFormat = true;
                }
            }
            else    // plugin tab
            {
                VPM.VPM_PluginMngr vpmInstance = VPM.VPM_PluginMngr.GetInstance();
                ListBoxItem item = controlListBoxRecordingTypes.Items[lstBoxIdx] as ListBoxItem;
                int pluginId = GetPluginIdOfDisplayedTab(item);
                int unifiedId = vpmInstance.GetUnifiedId(m_ssgId, pluginId);
                if ((pluginId != -1) &&
                    (unifiedId != -1))
                {
                    PluginTypes pluginType = vpmInstance.GetSupportedUiPluginTypes(m_ssgId, unifiedId, pluginId);
                    string settings = GetPluginSettingsFromAddInHost(unifiedId, pluginType);

                    if (!String.IsNullOrEmpty(settings))
                    {
                        System.Xml.XmlDocument configDoc = new XmlDocument();
                        configDoc.LoadXml(settings);
                        System.Xml.XmlNodeList videoFormats = configDoc.SelectNodes("descendant::VideoFormat");
                        if (videoFormats != null)
                        {
                            foreach (XmlNode vf in videoFormats)
                            {
                                if (vf.InnerText != "MJPEG")
                                {
                                    notSameVideoFormat = true;
                                    break;
                                }
                            }
                        }

                        // Priorities are examined only when every VideoFormat is MJPEG, so a
                        // format mismatch takes precedence.
                        if (notSameVideoFormat == false)
                        {
                            XmlNodeList priorities = configDoc.SelectNodes("descendant::Priority");
                            if (priorities != null)
                            {
                                foreach (XmlNode priority in priorities)
                                {
                                    int val = -1;
                                    if (int.TryParse(priority.InnerText, out val))
                                    {
                                        // A conflict exists when the server-side motion priority
                                        // is known (not -1) and is at most the plugin's; e.g.
                                        // motion priority 3 conflicts with plugin priority 3 or 5
                                        // but not with 2.
                                        int ssMotionPriority = GetSSMotionPriorityValue();
                                        if (ssMotionPriority != -1 && ssMotionPriority <= val)
                                        {
                                            samePriority = true;
                                            break;
                                        }
								    }
                                }
                            }
                        }
                    }
                }
            }


            // At most one message is shown, and the format message wins over the priority message.
            if (notSameVideoFormat == true)
                MessageBox.Show(Application.Current.FindResource("MsgMotionDetectSSOn").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            else if (samePriority == true)
                MessageBox.Show(Application.Current.FindResource("MsgMotionPriorityIsHigherOrEqual").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);

            // True means the settings conflict with server-side motion detection.
            return ((notSameVideoFormat == true) || (samePriority == true));
        }

        /// <summary>
        /// Checks if the currently selected plugin has a schedule
        /// </summary>
        /// <param name="pluginId">plugin id</param>
        /// <returns>True if the plugin has a schedule</returns>
        private bool PluginHasSchedule(int pluginId)
        {
            bool hasSchedule = false;

            // Without a schedule id the result is always false.
            if (string.IsNullOrEmpty(m_schedId) == false)
            {
                // Only the first entry of m_cameraList is searched.
                XmlNode scheduleObjectNode = m_cameraList[0].SelectSingleNode("descendant::ScheduleObject[ID='" + m_schedId + "']");
                if (scheduleObjectNode != null)
                {
                    XmlNode wantedSettingList = scheduleObjectNode.SelectSingleNode("descendant::Plugin[PluginRef='" + pluginId.ToString() + "']");
                    if (wantedSettingList != null)
                        hasSchedule = true;
                }
            }

            return hasSchedule;
        }

        /// <summary>
        /// Appends the plugin recording mode data to cache.
        /// </summary>
        /// <param name="camServerNode">The camera server node.</param>
        /// <param name="schedNode">The schedule node.</param>
        /// <param name="defaultCamSettingsInfoString">The default settings info string.</param>
        private void AppendPluginRecModeDataToCache(XmlNode camServerNode, XmlNode schedNode, string defaultCamSettingsInfoString)
        {
            if (camServerNode == null)
                return;

            // Starts at m_numStaticRecModes, skipping the leading placement children. Each
            // remaining child appends one Plugin element to the cache.
            for (int i = m_numStaticRecModes; i < controlGridPluginTargetPlacement.Children.Count; i++)
            {
                // create slave to master plugin xml node
                var plgNode = m_advancedRecordingSettingsCache.CreateElement("Plugin");
                TabControl tabControl = this.controlGridPluginTargetPlacement.Children[i] as TabControl;
                UserControl control = this.controlGridPluginTargetPlacement.Children[i] as UserControl;

                int pluginId = -1;
                // A child that is neither a TabControl nor a UserControl ends the whole loop, and
                // later children are then not cached.
                if (tabControl == null && control == null)
                    return;

                if (tabControl != null)
                {
                    var tabItem = tabControl.Items[0] as TabItem;
                    if (tabItem == null)
                        return;
                    // For a tab control whose first item is a TabItem, the id is set to 1 whatever
                    // the tab holds.
                    pluginId = 1;
                }
                else if (control != null)
                {
                    // A user control's id comes from slot 3 of its Tag, read through
                    // GetTagOfUserControl.
                    pluginId = GetTagOfUserControl(i, 3);
                }

                // ID is omitted when the id is -1, and such an entry cannot later be found by
                // GetValueStreamingForRecording or UpdatePluginAdvancedRecordingSettingsCache.
                if (pluginId != -1)
                {
                    var idNode = m_advancedRecordingSettingsCache.CreateElement("ID");
                    idNode.InnerText = pluginId.ToString();
                    plgNode.AppendChild(idNode);
                }

                XmlNode pluginCamSettingsInfoNode = null;
                XmlNode camSettingsInfoNode = m_advancedRecordingSettingsCache.CreateElement("CameraSettingsInfo");
                XmlNode priorityNode = m_advancedRecordingSettingsCache.CreateElement("Priority");
                XmlNode preRecordNode = m_advancedRecordingSettingsCache.CreateElement("PreRecord");
                XmlNode postRecordNode = m_advancedRecordingSettingsCache.CreateElement("PostRecord");

                //grab the setting in then configuration (or the temporary config)
                if (schedNode != null)
                {
                    // Stored values are taken from the schedule's Plugin entry with a matching
                    // PluginRef; when there is none, the defaults below apply.
                    pluginCamSettingsInfoNode = schedNode.SelectSingleNode("descendant::Plugin[PluginRef='" + pluginId.ToString() + "']");

                    if (pluginCamSettingsInfoNode != null)
                    {
                        XmlNode camSettingsNode = pluginCamSettingsInfoNode.SelectSingleNode("descendant::CameraSettings");
                        if (camSettingsNode != null)
                        {
                            string unmodifiedCamSettingsInfo = camSettingsNode.InnerXml;
                            //transform <CameraSettings> to <CameraSettingsInfo>
                            XmlDocument tmpCamInfoDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(
                                m_ssgId, m_camId, unmodifiedCamSettingsInfo);
                            if (tmpCamInfoDoc != null)
                                camSettingsInfoNode.InnerXml = string.Format("<CameraSettings>{0}</CameraSettings>", tmpCamInfoDoc.DocumentElement.InnerXml);
                        }

                        XmlNode priorityValueNode = pluginCamSettingsInfoNode.SelectSingleNode("descendant::Priority");
                        if (priorityValueNode != null)
                            priorityNode.InnerText = priorityValueNode.InnerText;
                        XmlNode preRecordValueNode = pluginCamSettingsInfoNode.SelectSingleNode("descendant::PreRecord");
                        if (preRecordValueNode != null)
                            preRecordNode.InnerText = preRecordValueNode.InnerText;
                        XmlNode postRecordValueNode = pluginCamSettingsInfoNode.SelectSingleNode("descendant::PostRecord");
                        if (postRecordValueNode != null)
                            postRecordNode.InnerText = postRecordValueNode.InnerText;
                    }
                }

                // The default camera settings info fills in only when nothing came from the
                // schedule or when the transform returned null.
                if (string.IsNullOrEmpty(camSettingsInfoNode.InnerXml) && !string.IsNullOrEmpty(defaultCamSettingsInfoString))
                {
                    camSettingsInfoNode.InnerXml = defaultCamSettingsInfoString;
                }
                plgNode.AppendChild(camSettingsInfoNode);

                // Missing values get defaults of priority 4 and pre- and post-record 0; e.g. a
                // stored Priority of 2 with no PreRecord or PostRecord yields 2, 0, 0.
                if (string.IsNullOrEmpty(priorityNode.InnerText))
                    priorityNode.InnerText = "4";
                plgNode.AppendChild(priorityNode);
                if (string.IsNullOrEmpty(preRecordNode.InnerText))
                    preRecordNode.InnerText = "0";
                plgNode.AppendChild(preRecordNode);
                if (string.IsNullOrEmpty(postRecordNode.InnerText))
                    postRecordNode.InnerText = "0";
                plgNode.AppendChild(postRecordNode);

                // appended back to the cached plugin rec mode data
                m_advancedRecordingSettingsCache.DocumentElement.AppendChild(plgNode);
            }
        }

        /// <summary>
        /// Caches the set plugin settings.
        /// </summary>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="addInHost">The property plugin add in host.</param>
        /// <param name="cameraNode">The camera node.</param>
        private void CacheSetPluginSettings(int pluginId, AddInHost addInHost, XmlNode cameraNode)
        {
            // A null host means nothing is set, read back or seeded.
            if (addInHost == null)
                return;

            string settings = string.Empty;
            // Stored settings are looked up only for an existing schedule, under
            // RecordingModes/Plugin with a matching PluginRef, and both PluginSettings and
            // AnalysisSettings must be present.
            if (!string.IsNullOrEmpty(m_schedId))
            {
                XmlNode scheduleObjNode = cameraNode.SelectSingleNode("descendant::ScheduleObject[ID='" + m_schedId + "']");
                if (scheduleObjNode != null)
                {
                    string xPathSettings = "RecordingModes/Plugin" + "[PluginRef='" +
                        pluginId.ToString() + "']";

                    XmlNode recModesNode = scheduleObjNode.SelectSingleNode(xPathSettings);
                    if (recModesNode != null)
                    {
                        XmlNode pluginSettingsNode = recModesNode.SelectSingleNode("PluginSettings");
                        XmlNode pluginAnalysisNode = recModesNode.SelectSingleNode("AnalysisSettings");
                        if (pluginSettingsNode != null && pluginAnalysisNode != null)
                        {
                            settings = WrapToPluginReadableFormat(pluginAnalysisNode, pluginSettingsNode);
                        }
                    }
                }
            }

            // Stored settings are pushed to the plugin; otherwise the plugin's own settings are
            // read back so that its frame rate can still be seeded.
            if (!string.IsNullOrEmpty(settings))
                addInHost.SetSettings(settings);
            else
                addInHost.GetSettings(ref settings);

            // In either case the string seeds the frame-rate dictionary, which never overwrites an
            // existing entry.
            SaveToFrameRateList(pluginId, settings);
        }

        /// <summary>
        /// Updates the plugin advanced recording settings cache.
        /// </summary>
        /// <param name="pluginId">The plugin id.</param>
        /// <param name="pluginCamSettingsInfoNode">The plugin cam settings info node.</param>
        private void UpdatePluginAdvancedRecordingSettingsCache(int pluginId, XmlNode pluginCamSettingsInfoNode)
        {
            // The cache must already hold a Plugin with this ID and a CameraSettingsInfo child, as
            // AppendPluginRecModeDataToCache builds it.
            XmlNode plgCachedNode = m_advancedRecordingSettingsCache.SelectSingleNode
                ("descendant::Plugin[ID='" + pluginId.ToString() + "']");
            XmlNode camSetInfoNode = plgCachedNode.SelectSingleNode("descendant::CameraSettingsInfo");
            // The new node is deep-imported because a node from another document cannot be
            // inserted directly; it then replaces the old CameraSettingsInfo in the same position.
            XmlNode newCamSetInfoNode = plgCachedNode.OwnerDocument.ImportNode(pluginCamSettingsInfoNode, true);
            plgCachedNode.ReplaceChild(newCamSetInfoNode, camSetInfoNode);
        }
    }
}
