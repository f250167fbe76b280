/*
 * Turns a camera's saved schedule XML back into dialog controls and turns plugin settings into
 * VCM_PluginRecMode data for the camera. It reshapes plugin settings XML, runs camera settings
 * through m_camSettingsMngr, and writes an analysis frame rate into a namespaced camera settings
 * document. Plugin tabs and list entries are linked through object[] tags. On list box items,
 * index 0 holds the index of a child in controlGridPluginTargetPlacement and index 4 holds the
 * RecModeType. On the grid's UserControl children, index 3 holds the plugin id. Which controls are
 * enabled depends on shared flags (m_isCamNotErrorUnlicensedDisabled,
 * m_isControlCamerasPermitted), on camera status and on how many cameras are in m_cameraList, and
 * the server's permission and config callbacks run these updates again. Dispose runs its teardown
 * only once and detaches the camera callback before it disposes the advanced-dialog timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml;
using Viewer.Interfaces;
using MessageBox = System.Windows.MessageBox;

namespace Viewer
{
    public sealed partial class AddScheduleItem : Window, IDisposable, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM.VCM_RecordingModes>, IModalProperty
    {
        /// <summary>
        /// This method will retrieve the plugin setttringsNodeList of the plugins  
        /// </summary>
        /// <param name="pId">
        /// Plugin Id
        /// </param>
        /// <param name="pluginSettingsNodeList">
        /// Return value holds the plugin settingsNodeList
        /// </param>
        private void GetPluginSettings(int pId, ref XmlNodeList pluginSettingsNodeList)
        {
            // On a cache miss TryGetValue sets pluginSettings to null, and IsNullOrEmpty treats
            // that the same as empty text, so pluginSettingsNodeList keeps whatever value the
            // caller passed in.
            string pluginSettings;
            XmlDocument pluginSettingDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // cached settings text.
            pluginSettingDoc.XmlResolver = null;
            m_pluginSettings.TryGetValue(pId, out pluginSettings);
            if (!string.IsNullOrEmpty(pluginSettings))
            {
                pluginSettingDoc.LoadXml(pluginSettings);
                // The descendant axis from the document node also reaches the root element, so a
                // root named PluginSettings is included in the result.
                pluginSettingsNodeList = pluginSettingDoc.SelectNodes("descendant::PluginSettings");
            }
        }

        /// <summary>
        /// Creates data node for plugin recording mode
        /// </summary>
        /// <param name="pId">Plugin ID</param>
        /// <param name="ssgId">SSG ID</param>
        /// <param name="camId">Camera ID</param>
        /// <param name="pluginSettings">Plugin Settings</param>
        /// <param name="areaNumber">
        /// Refrence to Grid
        /// </param>
        /// <returns></returns>
        public VCM.VCM_PluginRecMode CreatePluginRecordingModeData(int pId, string ssgId, string camId, string pluginSettings, string areaNumber)
        {
            VCM.VCM_PluginRecMode pluginRecModeData = new VCM.VCM_PluginRecMode();
            // This fixed rate of 0.1 frames per second feeds both the analysis settings XML and
            // the AnalysisFrameRate text on the result.
            double analysisFrameRate = 0.1;

            pluginRecModeData.PluginRef = pId.ToString();

            XmlDocument tempDoc = new XmlDocument();
            tempDoc.XmlResolver = null;
            // Malformed pluginSettings makes LoadXml throw XmlException, and nothing in this
            // method catches it.
            tempDoc.LoadXml(pluginSettings);
            XmlNode pluginSettingsNode = tempDoc.DocumentElement;

            // Add node "CameraSettingsInfo" to XML document and then move the camera settings node to the new node
            // This is done to make it compatible with the SetCameraSettingsCommand XML style
            XmlElement camSettingsInfoNode = tempDoc.CreateElement("CameraSettingsInfo");
            // The root's first child is wrapped in a new element. Its markup is copied into
            // CameraSettingsInfo, the wrapper is inserted right after it, and then the original is
            // removed, so the wrapper takes the first slot. Example:
            // <R><Cam/><Priority>2</Priority></R> becomes
            // <R><CameraSettingsInfo><Cam/></CameraSettingsInfo><Priority>2</Priority></R>. A root
            // with no children makes FirstChild null, and reading its OuterXml throws.
            camSettingsInfoNode.InnerXml = pluginSettingsNode.FirstChild.OuterXml;
            pluginSettingsNode.InsertAfter(camSettingsInfoNode, pluginSettingsNode.FirstChild);
            pluginSettingsNode.RemoveChild(pluginSettingsNode.FirstChild);

            // The raw settings text is not passed on. It is split into Priority, CameraSettings,
            // PreRecord, PostRecord and Invert below.
            pluginRecModeData.PluginSettings = string.Empty;

            // The analysis settings are built from the given ssgId and camId.
            // They come back as an empty string whenever GetAnalysisSettings cannot build them.
            pluginRecModeData.AnalysisSettings = GetAnalysisSettings(ssgId, camId, analysisFrameRate, false);
            pluginRecModeData.AnalysisFrameRate = analysisFrameRate.ToString(CultureInfo.InvariantCulture);

            pluginRecModeData.AreaNumber = areaNumber;


            if (tempDoc != null)
            {
                // Priority is required. If the element is missing, SelectSingleNode returns null
                // and reading InnerText throws NullReferenceException.
                pluginRecModeData.Priority = tempDoc.SelectSingleNode("descendant::Priority").InnerText;
                
                XmlNode camSettingsInfo = tempDoc.SelectSingleNode("descendant::CameraSettingsInfo");
                if (camSettingsInfo != null)
                {
                    // SaveAll receives the wrapper's inner markup, which is the original first
                    // child of the plugin settings. The first child of the returned document is
                    // removed before InnerXml is taken, so CameraSettings holds only the nodes
                    // that remain.
                    XmlDocument camSetDoc = m_camSettingsMngr.SaveAll(ssgId, camId, camSettingsInfo.InnerXml);
                    if (camSetDoc != null)
                    {
                        XmlNode firstChild = camSetDoc.FirstChild;
                        camSetDoc.RemoveChild(firstChild);
                        pluginRecModeData.CameraSettings = camSetDoc.InnerXml;
                    }
                }

                // PreRecord and Invert are copied as text when present. When absent, the matching
                // fields keep whatever value VCM_PluginRecMode starts with.
                XmlNode preRecNode = tempDoc.SelectSingleNode("descendant::PreRecord");
                if (preRecNode != null)
                {
                    pluginRecModeData.PreRecord = preRecNode.InnerText;
                }

                XmlNode postRecNode = tempDoc.SelectSingleNode("descendant::PostRecord");
                if (postRecNode != null)
                {
                    // Only the exact text "0" is replaced, so a post-record of zero is stored as
                    // "1". Example: "0" becomes "1", while "5" and "00" pass through unchanged.
                    if (postRecNode.InnerText.Equals("0"))
                    {
                        pluginRecModeData.PostRecord = "1";
                    }
                    else
                    {
                        pluginRecModeData.PostRecord = postRecNode.InnerText;
                    }
                }

                XmlNode invertNode = tempDoc.SelectSingleNode("descendant::Invert");
                if (invertNode != null)
                {
                    pluginRecModeData.Invert = invertNode.InnerText;
                }
            }
            return pluginRecModeData;
        }

        /// <summary>
        /// Gets the analysis settings to send to camera
        /// </summary>
        /// <param name="ssgId">
        /// SSg id of the object
        /// </param>
        /// <param name="camId">
        /// Camera id of the camera object
        /// </param>
        /// <param name="frameRate">
        /// Framerate to update
        /// </param>
        /// <param name="isAudioAvailable">
        /// Is audio
        /// </param>
        /// <returns>
        /// Analysis settings
        /// </returns>
        private string GetAnalysisSettings(string ssgId, string camId, double frameRate, bool isAudioAvailable)
        {
            // Every failed step below falls through to the empty-string return: an empty id, a
            // null transformed document, or a root element without both a namespace URI and a
            // prefix.
            if(!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId) && frameRate!=double.NaN)
            {
                // This fixed command document is what the singleton CSM_CameraSettingsMngr turns
                // into a camera settings document for the given ids.
                string command = "<CameraSettings><Command>SetAnalysisSettings</Command></CameraSettings>";
                XmlDocument camSettingsDoc = CSM.CSM_CameraSettingsMngr.GetInstance().TransformToCameraSettingsDoc(ssgId, camId, command);
                if (camSettingsDoc != null)
                {
                    // Removing the first node leaves the root element as FirstChild, and its
                    // namespace and prefix are read next.
                    XmlNode firstChild = camSettingsDoc.FirstChild;
                    camSettingsDoc.RemoveChild(firstChild);

                    // A root in an unprefixed default namespace gives an empty prefix, and the
                    // method then returns an empty string.
                    string namespaceURI1 = camSettingsDoc.FirstChild.NamespaceURI;
                    string prefix1 = camSettingsDoc.FirstChild.GetPrefixOfNamespace(namespaceURI1);
                    if (!string.IsNullOrEmpty(namespaceURI1) && !string.IsNullOrEmpty(prefix1))
                    {
                        string prefix2 = string.Empty;
                        // prefix2 comes back holding the prefix of the first child of the Video
                        // element. That prefix is needed to address FrameRate, which sits in that
                        // second namespace.
                        XmlNamespaceManager nsMgr = GetNSMngrForAnalysisSettings(camSettingsDoc, namespaceURI1, prefix1,ref prefix2);
                        if (nsMgr != null)
                        {
                            //Replace frame rate value.
                            XmlNode fpsNode = camSettingsDoc.SelectSingleNode("descendant::" + prefix2 + ":FrameRate", nsMgr);
                            // The invariant culture always writes a period as the decimal
                            // separator. Example: 0.1 is written as "0.1" even under a culture
                            // whose decimal separator is a comma.
                            fpsNode.InnerText = frameRate.ToString(CultureInfo.InvariantCulture);
                            // The whole patched document is returned, not just the FrameRate node.
                            return camSettingsDoc.OuterXml;
                        }
                    }
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Get TabControl based on plugin Id
        /// </summary>
        /// <param name="pluginId">
        /// Plugin Id
        /// </param>
        /// <param name="lstCorBoxItem">
        /// Retruns corresponding List Item
        /// </param>
        /// <returns>
        /// TabControl
        /// </returns>
        private TabControl GetTabControl(int pluginId, ref ListBoxItem lstCorBoxItem)
        {
            // Returns null, leaving lstCorBoxItem unchanged, when pluginId is -1 or no plugin list
            // item carries that id.
            TabControl tabControl = null;

            // Items before m_numStaticRecModes are fixed recording types, so the search starts
            // after them.
            if (pluginId != -1)
            {
                // Get TabControl
                for (int i = m_numStaticRecModes; i < controlListBoxRecordingTypes.Items.Count; i++)
                {
                    ListBoxItem item = controlListBoxRecordingTypes.Items[i] as ListBoxItem;
                    Collection<int> pluginIdCollection = GetPluginIdsFromListBoxItem(item);

                    // Need to have this for loop since it is possible that
                    // there are multiple Ids in the Object Group
                    for (int j = 0; j < pluginIdCollection.Count; j++)
                    {
                        int id = pluginIdCollection[j];
                        if (id != pluginId)
                        {
                            continue;
                        }
                        if (item != null)
                        {
                            object[] tags = item.Tag as object[];
                            // tags[0] must be an int index into
                            // controlGridPluginTargetPlacement.Children. That child must be a
                            // TabControl, or the as-cast yields null.
                            int tagsIdx = (int)tags[0];
                            tabControl = controlGridPluginTargetPlacement.Children[tagsIdx] as TabControl;
                            lstCorBoxItem = item;
                            // This break leaves only the inner loop. The outer loop keeps
                            // scanning, so a later item with the same plugin id overwrites both
                            // results and the last match wins.
                            break;
                        }
                    }
                }
            }
            return tabControl;          
        }

        /// <summary>
        /// Initializes the plugin recording.
        /// </summary>
        /// <param name="schedXmlData">The sched XML data.</param>
        private void InitializePluginRecording(XmlNode schedXmlData)
        {
            // Both paths are relative to schedXmlData, so only direct RecordingModes/Plugin
            // children are visited. A Plugin entry without PluginRef makes pluginInfoNode null,
            // and the next read of InnerXml throws.
            XmlNode pluginInfoNode = null;
            XmlNodeList recModeNodeList = schedXmlData.SelectNodes("RecordingModes/Plugin");
            
            for (int i = 0; i < recModeNodeList.Count; i++)
            {
                XmlNode pluginRecNode = recModeNodeList[i];

                pluginInfoNode = pluginRecNode.SelectSingleNode("PluginRef");

                int pluginId;
                bool isPluginIdValid = int.TryParse(pluginInfoNode.InnerXml, out pluginId);
                // A PluginRef that is not an integer is skipped silently, so that plugin stays
                // unchecked.
                if (isPluginIdValid)
                {
                    ListBoxItem corListItem = null;
                    
                    // Get TabControl and ListBoxItem
                    TabControl tabControl = GetTabControl(pluginId, ref corListItem);
                    if (tabControl != null && corListItem != null)
                    {
                        // The plugin's list item is checked and its tab enabled only when the
                        // tab's first page is a RecordingSettingsTabItem.
                        RecordingSettingsTabItem tabItem = tabControl.Items[0] as RecordingSettingsTabItem;
                        if (tabItem != null)
                        {
                            CheckUncheckListBoxItem(corListItem, true);
                            tabControl.IsEnabled = true;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Initializes the continuous recording whenever the user is trying to edit the schedule item. 
        /// </summary>
        /// <param name="schedXmlData">contains the recording message</param>
        private void InitializeContinuousRecording(XmlNode schedXmlData)
        {
            // Both controls are reset first, so a schedule with no Continuous element leaves
            // continuous recording off even if an earlier load turned it on.
            controlCheckBoxContinuous.IsChecked = false;
            controlTabControlContinuous.IsEnabled = false;

            XmlNode recModeInfoNode = schedXmlData.SelectSingleNode("RecordingModes/Continuous");
            if (recModeInfoNode != null)
            {
                //Initialize the framerate and resolution for continuous Recording Tab
                controlCheckBoxContinuous.IsChecked = true;
                controlTabControlContinuous.IsEnabled = true;

                recModeInfoNode = schedXmlData.SelectSingleNode("RecordingModes/Continuous/FrameRate");
                if (recModeInfoNode != null)
                {
                    // double.Parse uses the invariant culture and throws on text it cannot parse.
                    // The parsed value is turned back into text for the match, so "5.0" matches an
                    // item "5" and "7.50" matches "7.5". If no item matches, the selection stays
                    // as it was.
                    double frameRateValue = double.Parse(recModeInfoNode.InnerXml, CultureInfo.InvariantCulture);

                    foreach (ComboBoxItem item in controlComboBoxFrameRateContinuous.Items)
                    {
                        if (item.Content.Equals(frameRateValue.ToString(CultureInfo.InvariantCulture)))
                        {
                            controlComboBoxFrameRateContinuous.SelectedValue = item;
                            break;
                        }
                    }
                }
                
                recModeInfoNode = schedXmlData.SelectSingleNode("RecordingModes/Continuous/Size");
                if (recModeInfoNode != null)
                {
                    // An index of -1 leaves the current resolution selection in place.
                    int resIdx = ConfigUtilities.GetResolutionIndex(recModeInfoNode.InnerXml);
                    if (resIdx != -1)
                    {
                        controlComboBoxResolutionContinuous.SelectedIndex = resIdx;
                    }
                }

                recModeInfoNode = schedXmlData.SelectSingleNode("RecordingModes/Continuous/Audio");
                if (recModeInfoNode != null)
                {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", with surrounding
                    // whitespace trimmed, and throws FormatException for any other text.
                    controlCheckBoxAudioContinuous.IsChecked = XmlConvert.ToBoolean(recModeInfoNode.InnerXml);
                }

                recModeInfoNode = schedXmlData.SelectSingleNode("RecordingModes/Continuous/Streaming");
                if (recModeInfoNode != null)
                {
                    controlCheckBoxStreamingRec.IsChecked = XmlConvert.ToBoolean(recModeInfoNode.InnerXml);
                }               
            }
        }
        /// <summary>
        /// Get the Namespace Manager for Analysis Settings.
        /// </summary>
        /// <param name="xmlDoc">xml Document</param>
        /// <param name="namespaceURI1">namespaceURI1</param>
        /// <param name="prefix1">prefix1</param>
        /// <param name="prefix2">prefix2</param>
        /// <returns>XmlNamespaceManager</returns>
        private XmlNamespaceManager GetNSMngrForAnalysisSettings(XmlDocument xmlDoc, string namespaceURI1, string prefix1,ref string prefix2)
        {
            // Returns null when there is no document or when prefix1 or namespaceURI1 is empty.
            // Otherwise the manager always holds prefix1, and it also holds the second namespace
            // when a Video element is found.
            XmlNamespaceManager nsMgr = null;
            if (xmlDoc != null && !string.IsNullOrEmpty(prefix1) && !string.IsNullOrEmpty(namespaceURI1))
            {
                nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);                
                nsMgr.AddNamespace(prefix1, namespaceURI1);
                // Only the first Video element under prefix1, in document order, is used.
                XmlNode videoNameSpace = xmlDoc.DocumentElement.SelectSingleNode("descendant::" + prefix1 + ":Video", nsMgr);
                if (videoNameSpace != null)
                {
                    // The second namespace is taken from Video's first child, so Video must have
                    // at least one child node.
                    string namespaceURI2 = videoNameSpace.FirstChild.NamespaceURI;
                    prefix2 = videoNameSpace.FirstChild.GetPrefixOfNamespace(namespaceURI2);
                    nsMgr.AddNamespace(prefix2, namespaceURI2);
                }
            }
            return nsMgr;
        }

        /// <summary>
        /// This method called by advanced dialog timer
        /// when user modify the 'Recording type' or 'Frame Rate' or 'Vido Format'
        /// </summary>
        /// <param name="sender">elapsed event</param>
        /// <param name="e">event murgs</param>
        private void EnableAdvancedButton(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This handler only sets m_advancedDlgEnable to true and touches no control.
            m_advancedDlgEnable = true;
        }

        /// <summary>
        /// Registers for disable controls on not connected.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void RegisterForDisableControlsOnNotConnected(
                AddScheduleItem.DisableControlsOnNotConnectedCallback callback)
        {
            // Delegates are combined, so registering the same callback twice makes it run twice
            // per invocation.
            m_disableControlsNotConnectedCallback += callback;
        }

        /// <summary>
        /// Unregisters for disable controls on not connected.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void UnregisterForDisableControlsOnNotConnected(
                AddScheduleItem.DisableControlsOnNotConnectedCallback callback)
        {
            // Removing a callback drops one registration of it. A callback that was never
            // registered leaves the delegate unchanged.
            m_disableControlsNotConnectedCallback -= callback;
        }

        /// <summary>
        /// Checks the streaming rec value, and if true, loads the frame rate values
        /// </summary>
        /// <param name="controlComboBoxVideoFormat">VideoFormat tab (combo box)</param>
        /// <param name="controlComboBoxFrameRate">frame rate type (combo box)</param>
        /// <param name="selectedFrameRateValue">selected frame rate</param>
        private void CheckIfEditScheduleItem(ComboBox controlComboBoxFrameRate, ComboBox controlComboBoxVideoFormat, CheckBox controlCheckboxStreamRec, double selectedFrameRateValue, RecModeType recMode)
        {
            // This runs only when initial camera settings exist, a schedule id is set and MJPEG is
            // the selected format. With streaming checked, the frame rates come from the camera
            // settings and the format list is cut down to MJPEG. Otherwise the frame rates follow
            // the resolution and every supported format is listed, with MPEG-4 and H.264 kept out
            // of motion-plugin mode.
            if (m_camSettDocForInit != null)
            {
                if (!string.IsNullOrEmpty(m_schedId) && controlComboBoxVideoFormat.SelectedItem.ToString().Equals(Application.Current.FindResource("controlComboBoxMjpeg").ToString()))
                {
                    // GetVideoFormatValuesForStreamingRec fills this collection with raw format
                    // names such as "MJPEG", which are then mapped to resource display strings.
                    Collection<string> videoFormatValue = new Collection<string>();
                    
                    if (controlCheckboxStreamRec.IsChecked.Value)
                    {
                        // Populate the framerate combobox using the camera settings BKF
                        m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId, m_camId, controlComboBoxFrameRate, true);

                        // Populate the VideoFormat CBOX with MJPEG
                        // Should not contain any other VideoFormat
                        m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId, true, ref videoFormatValue); 
                        // The list is cleared after the values are fetched, so at most one MJPEG
                        // entry is left in streaming mode.
                        controlComboBoxVideoFormat.Items.Clear();

                        for (int i = 0; i < videoFormatValue.Count; i++)
                        {
                            if (videoFormatValue[i].Equals("MJPEG"))
                            {
                                controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Populate the framerate combobox using the resolution info
                        m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId, m_camId, controlComboBoxFrameRate, false);

                        // Populate the VideoFormat CBOX with all the VideoFormats
                        controlComboBoxVideoFormat.Items.Clear();

                        m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId, false, ref videoFormatValue);                        
                        for (int i = 0; i < videoFormatValue.Count; i++)
                        {                            
                            if (videoFormatValue[i].Equals("MJPEG"))
                            {
                                controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
                            }

                            // MPEG-4 and H264 is only applicable for continuous recording mode
                            if (recMode != RecModeType.MotionPlugin)
                            {
                                if (videoFormatValue[i].Equals("MPEG-4"))
                                {
                                    controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxMpeg4WithDash").ToString());
                                }
                                else if (videoFormatValue[i].Equals("H.264"))
                                {
                                    controlComboBoxVideoFormat.Items.Add(Application.Current.FindResource("controlComboBoxH264WithPeriod").ToString());
                                }
                            }
                        }                     
                    }

                    // Cos streaming recording supports only 'MJPEG'
                    // And if not checked, 'MJPEG' should be selected in video format
                    controlComboBoxVideoFormat.SelectedIndex = controlComboBoxVideoFormat.Items.IndexOf(Application.Current.FindResource("controlComboBoxMjpeg").ToString());

                    // Select the framerate according to the resolution                   
                    controlComboBoxFrameRate.SelectedIndex = controlComboBoxFrameRate.Items.IndexOf(selectedFrameRateValue.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Enables / Disables Plugin and Continuous controls
        /// </summary>
        /// <param name="val">True to enable controls.</param>
        private void EnableDisableControls(bool val)
        {
            // Continuous and plugin controls both follow val, and the plugin choice is passed
            // as an XML command string.
            EnableDisableContinuousControls(val);

            if (val)
            {
                EnableDisablePluginControls("<EnablePluginControls/>");
            }
            else
            {
                EnableDisablePluginControls("<DisablePluginControls/>");
            }
        }

        /// <summary>
        /// Enables / Disables Plugin and Continuous recording mode controls.
        /// </summary>
        private void EnableDisableModeControls()
        {            
            // The grid and the continuous controls are enabled only when
            // m_isCamNotErrorUnlicensedDisabled is true and the camera status is not Discovered.
            controlGrid005.IsEnabled = m_isCamNotErrorUnlicensedDisabled && m_configMngr.GetCameraStatus(m_ssgId, m_camId) != VCM.VCM_CameraStatusType.Discovered;

            EnableDisableContinuousControls(m_isCamNotErrorUnlicensedDisabled && m_configMngr.GetCameraStatus(m_ssgId, m_camId) != VCM.VCM_CameraStatusType.Discovered);

            if (m_isCamNotErrorUnlicensedDisabled)
            {
                // On a miss TryGetValue overwrites the -1 with 0, so SetFrameRate receives 0 when
                // no analysis frame rate is cached for m_currentPluginId.
                double framerate = -1d;
                EnableDisablePluginControls("<EnablePluginControls/>");
                // Check if any plugin recording setting, recording setting from config and
                // recording setting form GUI is available for the plugin 
                m_pluginSettingsAnalysisFramerates.TryGetValue(m_currentPluginId, out framerate);
                // m_isSendStream is set to true right before SetFrameRate, on every enable pass.
                m_isSendStream = true;
                SetFrameRate(framerate);                
            }
            else
            {
                EnableDisablePluginControls("<DisablePluginControls/>");
            }

            // Show the 'Advanced Setting' button only if the ACS has a single SSG
            if (m_cameraList.Count > 1)
            {
                controlButtonAdvanced.IsEnabled = false;
            }
            else
            {
                controlButtonAdvanced.IsEnabled = m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) == false && m_isControlCamerasPermitted;
            }

            // The motion tab's first page is expected to be a RecordingSettingsTabItem and its
            // second a TabItem that hosts a UserControl. Each cast is checked, so a different
            // layout skips that part.
            if (m_motionSSTab != null)
            {
                RecordingSettingsTabItem recSetTabItem = m_motionSSTab.Items[0] as RecordingSettingsTabItem;
                if (recSetTabItem != null)
                {
                    recSetTabItem.controlButtonAdvanced.IsEnabled = m_isControlCamerasPermitted && m_isCamNotErrorUnlicensedDisabled;
                    recSetTabItem.controlGrid001.IsEnabled = m_isCamNotErrorUnlicensedDisabled;
                    // The resolution combo box is only ever enabled here, never disabled. It is
                    // enabled when the aspect ratio index is not 0.
                    if (m_isCamNotErrorUnlicensedDisabled && recSetTabItem.controlComboBoxAspectRatioMotion.SelectedIndex != 0)
                    {
                        recSetTabItem.controlComboBoxResolutionMotion.IsEnabled = true;
                    }                  
                }

                TabItem motTab = m_motionSSTab.Items[1] as TabItem;
                if (motTab != null)
                {
                    System.Windows.Controls.UserControl motUser = motTab.Content as System.Windows.Controls.UserControl;
                    if (motUser != null)
                    {
                        motUser.IsEnabled = m_isCamNotErrorUnlicensedDisabled;
                    }
                }
            }
        }

        /// <summary>
        /// Enables / Disables Resolution according to the aspect ratio.
        /// </summary>
        private void EnableDisableResolutionComboBox()
        {
            // If Aspect Ratio is "Not specified", disable the Resolution CBOX
            if (controlComboBoxAspectRatioContinuous.SelectedIndex == 0)
            {
                controlComboBoxResolutionContinuous.IsEnabled = false;
            }
            else
            {
                FilterSupportedResolutionOfAspectRatio(controlComboBoxAspectRatioContinuous);
                controlComboBoxResolutionContinuous.IsEnabled = true;                
            }
            controlComboBoxResolutionContinuous.SelectedIndex = 0;
        }

        /// <summary>
        /// This function will be executed when server send a message about camera is in use by 
        /// other client right after client A just updates his VWSetting
        /// </summary>
        /// <param name="ssgId">The Ssg id.</param>
        /// <param name="groupId">group of the update ID</param>
        /// <param name="permissionRefNodes">string of the updated VWSetting</param>
        /// <param name="updateType">Update Viewer settings due to:
        /// ViewerLogin, LicenseError, LicenseOK, ConnectionLost, ConnectionON, ConnectionEstablished, ConectionRetrieved, NetwotkLost, NetworkOn
        /// Reconfigure, PermissionChanged, BucketBackup, SSGScripts
        /// </param>
       private void ExecuteOnSettingsConflict(string ssgId, string groupId, XmlNodeList permissionRefNodes, VCM.VCM_UpdateType updateType)
        {
            // The update is acted on only when it concerns this dialog's ssgId. Within one call
            // the permission-changed message is shown at most once, but child dialogs are closed
            // for every matching ref.
            if (!string.IsNullOrEmpty(ssgId) && ssgId.Equals(m_ssgId))
            {
                bool messageFlag = true;
                foreach (XmlNode permissionRefNode in permissionRefNodes)
                {
                    // Refs other than ControlCameras and ViewLiveVideo fall out of the switch and
                    // are ignored.
                    string refString = permissionRefNode.InnerText;
                    if (refString != null)
                    {
                        switch (refString)
                        {
                            case "ControlCameras":
                            case "ViewLiveVideo":
                                // The raw ref text is passed on. UpdateBasedOnPermission compares
                                // it with the names of VCM_PermissionType.Control and
                                // VCM_PermissionType.LiveViewing.
                                this.UpdateBasedOnPermission(permissionRefNode.InnerText);
                                ViewerUIUtilities.CloseAllChildDialogs(this);
                                if (messageFlag)
                                {
                                    ViewerUIUtilities.DisplayPermissionChangedMessage(this);
                                    messageFlag = false;
                                }
                                break;
                        }
                    }
                }
            }       
        }

        /// <summary>
        /// Executes when a config update is received
        /// </summary>
        /// <param name="ssgId">
        /// SSG id of the object
        /// </param>
        /// <param name="camId">
        /// Camera id of the camera object
        /// </param>
        /// <param name="type">
        /// VCM update type
        /// </param>
       private void OnConfigUpdateCallback(string ssgId, string camId, VCM.VCM_UpdateType type)
        {
            // The string == operator compares values, so ids from different string instances still
            // match.
            if (ssgId == m_ssgId && camId == m_camId)
            {
                // Only PermissionChanged updates are handled, and all other update types are
                // ignored.
                if (type == VCM.VCM_UpdateType.PermissionChanged)
                {
                    EnableDisableAdvancedButtonBasedonPermission();
                    // The View permission command is sent to every plugin recording mode, whatever
                    // the new permission is.
                    SendPermissionCommandToAllPluginRecModes(VCM.VCM_PermissionType.LiveViewing);
                }
            }
        }

        /// <summary>
        /// Executes on permission change
        /// </summary>
        /// <param name="permission">
        /// New permission
        /// </param>
        private void UpdateBasedOnPermission(string permission)
        {
            // Any permission text other than the Control or View enum names leaves the dialog
            // unchanged.
            if (string.Equals(permission, VCM.VCM_PermissionType.Control.ToString()))
            {
                EnableDisableAdvancedButtonBasedonPermission();
            }
            else if (string.Equals(permission, VCM.VCM_PermissionType.LiveViewing.ToString()))
            {
                SendPermissionCommandToAllPluginRecModes(VCM.VCM_PermissionType.LiveViewing);
            }
        }

        /// <summary>
        /// The get plugin tag.
        /// </summary>
        /// <param name="pluginId">
        /// The plugin id.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <returns>
        /// The get plugin tag.
        /// </returns>
        public int GetPluginTag(int pluginId, int tag)
        {
            // Returns -1 when no UserControl child of the grid carries pluginId at tag index 3.
            // Otherwise it returns the int at the requested tag index of the first match. Example:
            // GetPluginTag(7, 0) returns tag[0] of the first child whose tag[3] is 7. Grid
            // children that are not UserControls, such as TabControls, are skipped.
            int retValue = -1;
            for (int i = 0; i < this.controlGridPluginTargetPlacement.Children.Count; i++)
            {
                System.Windows.Controls.UserControl childControl = this.controlGridPluginTargetPlacement.Children[i] as System.Windows.Controls.UserControl;
                if (childControl != null)
                {
                    object[] tagObject = childControl.Tag as object[];
                    int pId = (int)tagObject[3];
                    if (pId == pluginId)
                    {
                        retValue = (int)tagObject[tag];
                        break;
                    }
                }
            }

            return retValue;
        }       

        /// <summary>
        /// Hides collapse recording controls.
        /// </summary>
        private void HideCollapseRecordingControls()
        {
            // Collapsed removes the continuous tab from the layout. Hidden keeps the motion grid's
            // space but hides it, and disabling the grid also blocks keyboard input.
            this.controlTabControlContinuous.Visibility = Visibility.Collapsed;
            this.controlGridMotionRecMode.Visibility = Visibility.Hidden;
            this.controlGridMotionRecMode.IsEnabled = false;
        }

        /// <summary>
        /// Loads the plugin recording controls. (Motion)
        /// </summary>
        /// <param name="tabItem">
        /// The tab item.
        /// </param>
        private void InitVideoFormatInMotionComboBox(RecordingSettingsTabItem tabItem)
        {
            // MotionPlugin mode restricts the list to MJPEG, because MPEG-4 and H.264 are added
            // only for other modes.
            SetVideoFormatInMotionComboBox(tabItem.controlComboBoxVideoFormat, RecModeType.MotionPlugin);
        }

        /// <summary>
        /// Loads the values for frame rate.
        /// </summary>
        /// <param name="comboBoxVideoFormat">
        /// The combo box video format.
        /// </param>
        /// <param name="comboBoxFrameRate">
        /// The combo box frame rate.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void LoadValuesforFrameRate(ComboBox comboBoxVideoFormat, ComboBox comboBoxFrameRate, string value)
        {
            // If the video format is 'MJPEG', it should include the desired frame rate for sure.
            if (comboBoxVideoFormat.SelectedItem != null && comboBoxVideoFormat.SelectedItem.ToString().Equals(Application.Current.FindResource("controlComboBoxMjpeg").ToString()))
            {
                // Calling ToString on a string returns the same text. If the value is in the list
                // it is selected; otherwise it is written into Text. Example: "5" selects the
                // existing item, while "12" with no such item becomes the displayed text.
                int index = comboBoxFrameRate.Items.IndexOf(value.ToString());
                if (index != -1)
                {
                    comboBoxFrameRate.SelectedIndex = index;
                }
                else
                {
                    comboBoxFrameRate.Text = value.ToString();
                }
            }
            else
            {
                // With a non-MJPEG or missing format, the frame rate combo is disabled and shows
                // the Not specified text instead of a rate.
                comboBoxFrameRate.IsEnabled = false;
                comboBoxFrameRate.Text = Application.Current.FindResource("controlComboBoxNotSpecified").ToString();
            }
        }

        /// <summary>
        /// Loads values in controls.
        /// </summary>
        private void LoadValuesInControls()
        {
            // Values from camera settings are loaded only for a single camera. Plugin controls are
            // skipped when m_hasAxisCameraModel is set, and groups of cameras get fixed defaults
            // instead.
            if (m_cameraList.Count == 1)
            {
                LoadValuesInContinuousControls();
                if (!m_hasAxisCameraModel)
                {
                    LoadValuesInPluginControls();
                }
            }
            else
            {
                LoadValuesForMultiple();
            }           
            
            // m_isLoaded is supposed to be true only when m_isCamNotErrorUnlicensedDisabled is 
            // true. This is to avoid screwing up the 'Advanced' button, etc. 
            m_isLoaded = m_isCamNotErrorUnlicensedDisabled;
        }

        /// <summary>
        /// Loads default values of the controls for multiple object grouping
        /// </summary>
        private void LoadValuesForMultiple()
        {
            // Groups of cameras start with Not specified aspect ratio, the first resolution, MJPEG
            // and 5 frames per second.
            SetAspectRatioComboBox("Not specified", this.controlComboBoxAspectRatioContinuous);
            this.controlComboBoxResolutionContinuous.SelectedIndex = 0;

            // Video Format
            SetSelectedVideoFormat("MJPEG", this.controlComboBoxVideoFormatContinuous);

            // Frame Rate
            LoadValuesforFrameRate(this.controlComboBoxVideoFormatContinuous, this.controlComboBoxFrameRateContinuous, "5");
            
            // The result is kept in m_isAudioSupported as well as being applied to the audio
            // checkbox.
            m_isAudioSupported = IsAudioSupportedForMulti();
            this.controlCheckBoxAudioContinuous.IsEnabled = m_isAudioSupported;

            // Streaming
            this.controlCheckBoxStreamingRec.IsEnabled = false;	
        }

        /// <summary>
        /// Loads the value of the control of streaming recording
        /// </summary>        
        private void LoadValueForStreamingRecording()
        {
            #region Compatibility issue with PleoraCameras and MxAcs
            // In order to support the compatibility issue with the PleoraCameras and With MxAcs
            // We need to load the streaming value and frame rate value so that we can set the ReceiveStream to true
            bool isStreamingRecord = false;
            
            // m_advancedRecordingSettingsCache must be non-null here. When it has no Continuous or
            // CameraSettingsInfo node, the streaming value starts as false and only
            // CheckValueStreamingForRecording can turn it on.
            XmlNode contNode = m_advancedRecordingSettingsCache.SelectSingleNode("descendant::Continuous");
            if (contNode != null)
            {
                // Note that, the streaming settings are not visible to the user but it does add it in the debug file
                // If the camera does not support streaming, do not allow the user to change the value, just add it to 
                // the debug output
                // The value only has to be get when its a add recording schedule event.
                // For an edit recording schedule event, the value is already in the XML received.                
                XmlNode camSetNode = contNode.SelectSingleNode("descendant::CameraSettingsInfo");
                if (camSetNode != null)
                {
                    string value = m_camSettingsMngr.GetValueOfControl(camSetNode, "Streaming");
                    if (!string.IsNullOrEmpty(value))
                    {
                        // true.ToString() is "True", and string.Compare is case-sensitive, so only
                        // "True" counts. Example: "True" gives streaming on, while "true" gives
                        // off.
                        isStreamingRecord = string.Compare(value, true.ToString()) == 0;
                    }
                    else
                    {
                        // If no Streaming value is found, initialize on 'false'                        
                        this.controlCheckBoxStreamingRec.IsEnabled = false;
                        // This early return disables the checkbox and skips the plugin update and
                        // checkbox assignment below.
                        return;
                    }
                }
            }

            #endregion

            // _Check the following conditions:
            // (a) if there is at least one recording types selected is my motion recording type, 
            // (b) there is at least one motion plug-ins associate with the specified recording types is defined for 'Motion' type,
            // (c) and reception is not requested in the 'Motion Detection > Settings' (i.e. 'Request Reception' )

            isStreamingRecord = isStreamingRecord || CheckValueStreamingForRecording();
            // The combined value is sent to the plugins before it is shown in the checkbox, so the
            // plugins and the UI end up with the same flag.
            SendStreamingForRecordingToPlugins(isStreamingRecord);
            this.controlCheckBoxStreamingRec.IsChecked = isStreamingRecord;
        }

        /// <summary>
        /// Selects the aspect ratio of its combobox given aspect ratio value.
        /// </summary>
        /// <param name="value">
        /// aspect ratio value
        /// </param>
        /// <param name="aspectRatioCbox">
        /// aspect ratio ComboBox.
        /// </param>
        private void SetAspectRatioComboBox(string value, ComboBox aspectRatioCbox)
        {
            // An unknown aspect ratio gives -1, and the combo box's current selection is kept.
            int aspectRatioIndex = ConfigUtilities.GetAspectRatioIndex(value);
            if (aspectRatioIndex != -1)
            {
                aspectRatioCbox.SelectedIndex = aspectRatioIndex;
            }
        }

		 /// <summary>
        /// Sets the video format in motion combo box.
        /// </summary>
        /// <param name="videoFormatCbox">
        /// Video format Combo box.
        /// </param>
        /// <param name="recMode">
        /// Rec mode.
        /// </param>
private void SetVideoFormatInMotionComboBox(ComboBox videoFormatCbox, RecModeType recMode)
        {
            // Every VideoFormat element in m_camSettDocForInit is read, using its first Value
            // descendant. Entries are appended to the combo box without clearing it first.
            XmlNodeList nodelist = m_camSettDocForInit.SelectNodes("descendant::VideoFormat");

            if (nodelist.Count > 0)
            {
                for (int i = 0; i < nodelist.Count; i++)
                {
                    XmlNode camSettNode = nodelist[i];
                    if (camSettNode != null)
                    {
                        XmlNode valNode = camSettNode.SelectSingleNode("descendant::Value");
                        if (valNode != null && !string.IsNullOrEmpty(valNode.InnerText))
                        {
                            if (string.Compare(valNode.InnerText.ToString(), "MJPEG") == 0)
                            {
                                videoFormatCbox.Items.Add(Application.Current.FindResource("controlComboBoxMjpeg").ToString());
                            }

                            // MPEG-4 and H264 is only applicable for continuous recording mode
                            if (recMode != RecModeType.MotionPlugin && controlCheckBoxStreamingRec.IsChecked.Value == false)
                            {
                                if (string.Compare(valNode.InnerText.ToString(), "MPEG-4") == 0)
                                {
                                    videoFormatCbox.Items.Add(Application.Current.FindResource("controlComboBoxMpeg4WithDash").ToString());
                                }
                                else if (string.Compare(valNode.InnerText.ToString(), "H.264") == 0)
                                {
                                    videoFormatCbox.Items.Add(Application.Current.FindResource("controlComboBoxH264WithPeriod").ToString());
                                }
                            }
                        }
					}

                }
            }

            // If streaming recording, only 'MJPEG' is supported
            // Else, select the default for MxACS (MJPEG)
            // Else, select the 1st item
            if (videoFormatCbox.Items.Contains("MJPEG"))
            {
                videoFormatCbox.SelectedIndex = videoFormatCbox.Items.IndexOf("MJPEG");
            }
            else
            {
                videoFormatCbox.SelectedIndex = 0;
            }

            // The combo box is always left disabled, so the user cannot change the format chosen
            // here.
            videoFormatCbox.IsEnabled = false;
        }

        /// <summary>
        /// Gets the video settings for advance recording settings.
        /// </summary>
        /// <param name="recordingModeInfoNode">
        /// Recording mode info node.
        /// </param>
        /// <param name="resolution">
        /// Returns the resolution.
        /// </param>
        /// <param name="frameRate">
        /// Returns the frame rate
        /// </param>
        private void GetVideoSettingsForAdvanceRecordingSettings(XmlNode recordingModeInfoNode, out VVM.VWResolutionType resolution, out double frameRate)
        {
            // The defaults, Unknown and 0, are returned whenever VideoFormat is missing or is
            // anything other than MJPEG, because only MJPEG formats are read further.
            resolution = VVM.VWResolutionType.Unknown;
            frameRate = 0;

            // Get the "VideoFormat"
            XmlNode videoFormatNode = recordingModeInfoNode.SelectSingleNode("descendant::VideoFormat");

            if (videoFormatNode != null)
            {
                string videoFormatValue = videoFormatNode.InnerText;
                if (!string.IsNullOrEmpty(videoFormatValue) && videoFormatValue == "MJPEG")
                {
                    // Get the "Resolution"
                    XmlNode resolutionNode = recordingModeInfoNode.SelectSingleNode("descendant::Resolution");
                    if (resolutionNode != null)
                    {
                        string resVal = resolutionNode.InnerText;
                        if (!string.IsNullOrEmpty(resVal))
                        {
                            // Resolution names must match exactly and are case-sensitive. Any
                            // other text, such as "low", maps to Unknown.
                            switch (resVal)
                            {
                                case "Low":
                                    resolution = VVM.VWResolutionType.Low;
                                    break;
                                case "Medium":
                                    resolution = VVM.VWResolutionType.Medium;
                                    break;
                                case "High":
                                    resolution = VVM.VWResolutionType.HIGH;
                                    break;
                                case "VeryHigh":
                                    resolution = VVM.VWResolutionType.VeryHigh;
                                    break;
                                case "Res480x270":
                                    resolution = VVM.VWResolutionType.Res480x270;
                                    break;
                                case "Res960x540":
                                    resolution = VVM.VWResolutionType.Res960x540;
                                    break;
                                case "Res1920x1080":
                                    resolution = VVM.VWResolutionType.Res1920x1080;
                                    break;
                                default:
                                    resolution = VVM.VWResolutionType.Unknown;
                                    break;
                            }
                        }
                    }

                    // Get the "FrameRate"
                    XmlNode frameRateNode = recordingModeInfoNode.SelectSingleNode("descendant::FrameRate");
                    if (frameRateNode != null)
                    {
                        string frateVal = frameRateNode.InnerText;
                        if (!string.IsNullOrEmpty(frateVal))
                        {
                            double frameRateResult;
                            // TryParse uses the invariant culture, and a failed parse keeps the
                            // frame rate at 0. Example: "7.5" gives 7.5.
                            bool gotFrameRate = double.TryParse(frateVal, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out frameRateResult);
                            if (gotFrameRate)
                            {
                                frameRate = (double)frameRateResult;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check or uncheck the ListBox item.
        /// </summary>
        /// <param name="lstBoxItem">
        /// List box item.
        /// </param>
        /// <param name="isCheck">
        /// Specify true to check the item, false to uncheck.
        /// </param>
        public static void CheckUncheckListBoxItem(ListBoxItem lstBoxItem, bool isCheck)
        {
            // The item's content must be a StackPanel. A null panel makes the Children access
            // throw, and only the checkbox cast is guarded.
            StackPanel sp = lstBoxItem.Content as StackPanel;
            CheckBox subChkBox = sp.Children[0] as CheckBox;
            if (subChkBox != null)
            {
                subChkBox.IsChecked = isCheck;
            }
        }

        /// <summary>
        /// The close all child dialogs.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        private void CloseAllChildDialogs(Window owner)
        {
            // The recursion closes an owned window's own children before that window itself, so
            // dialogs are closed from the deepest level upward.
            WindowCollection ownedWindows = owner.OwnedWindows;
            for (int i = 0; i < ownedWindows.Count; i++)
            {
                this.CloseAllChildDialogs(ownedWindows[i]);
                ownedWindows[i].Close();
            }
        }
        
        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="T:AddScheduleItem"/>.
        /// </summary>
        public void Dispose()
        {
            // m_isDisposed makes repeated calls do nothing after the first one.
            if (!m_isDisposed)
            {
                m_isDisposed = true;

                #region Remove Callback

                if (m_cameraCallback != null)
                {
                    // The status callback is cleared before the object is disposed, so no status
                    // notification reaches this dialog during or after teardown.
                    m_cameraCallback.OnStatusCallback = null;
                    m_cameraCallback.Dispose();
                    m_cameraCallback = null;
                }

                #endregion

                #region Dispose Timer

                if (m_advancedDlgTimer != null)
                {
                    // The timer is stopped so Elapsed stops firing, then released, and the field
                    // is set to null so the check above skips it next time.
                    m_advancedDlgTimer.Stop();
                    m_advancedDlgTimer.Close();
                    m_advancedDlgTimer.Dispose();
                    m_advancedDlgTimer = null;
                }

                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Format to string in HH or MM.
        /// </summary>
        /// <param name="value">value to format.</param>
        /// <param name="isHour">value is Hour or Minute?</param>
        /// <returns>Formatted string.</returns>
        private string FormatTimeToStringOnLostFocus(int value, bool isHour)
        {
            // Minutes are capped at 59 but hours are not capped. Values below 10 get a leading
            // zero. Example: 7 gives "07", 75 minutes gives "59", and 30 hours gives "30".
            if (!isHour)
            {
                if (value > 59)
                {
                    value = 59;
                }
            }

            if (value < 10)
            {
                return "0" + value.ToString();
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Gets the list box item from checkbox located in a subcontrol which is in the list box.
        /// </summary>
        /// <param name="chkBox">Checkbox.</param>
        /// <returns>List box index otherwise -1 if not found</returns>
        private int GetListBoxIdxFromChkBox(CheckBox chkBox)
        {
            // Returns -1 unless the checkbox sits in a StackPanel whose parent is a ListBoxItem.
            // In that case it returns the item's tag index 0.
            int tagVal = -1;

            //This is to support checkboxes in the main Recording Area Settings under the listbox item
            if (chkBox.Parent is StackPanel)
            {
                StackPanel subListBoxItem = chkBox.Parent as StackPanel;
                if (subListBoxItem != null)
                {
                    ListBoxItem parentListBoxItem = subListBoxItem.Parent as ListBoxItem;
                    if (parentListBoxItem != null)
                    {
                        tagVal = AddScheduleItem.GetChildIdxFromListBoxItem(parentListBoxItem);
                    }
                }
            }

            return tagVal;
        }

        /// <summary>
        /// Gets the index of the child from list box item.
        /// </summary>
        /// <param name="lstBoxItem">
        /// List box item.
        /// </param>
        /// <returns>
        /// The get child idx from list box item.
        /// </returns>
        public static int GetChildIdxFromListBoxItem(ListBoxItem lstBoxItem)
        {
            // Returns tags[0], the grid child index that GetTabControl also uses, or -1 for a null
            // item or an empty tag array.
            int idx = -1;
            if (lstBoxItem != null)
            {
                object[] tags = lstBoxItem.Tag as object[];
                if (tags.Length > 0)
                {
                    idx = (int)tags[0];
                }
            }

            return idx;
        }

        /// <summary>
        /// Gets the sched type from list box item.
        /// </summary>
        /// <param name="lstBoxItem">
        /// List box item.
        /// </param>
        /// <returns>
        /// Sched rec type.
        /// </returns>
        public static RecModeType GetSchedTypeFromListBoxItem(ListBoxItem lstBoxItem)
        {
            // Returns the RecModeType stored at tag index 4, or None when the item is null.
            RecModeType type = RecModeType.None;
            if (lstBoxItem != null)
            {
                object[] tags = lstBoxItem.Tag as object[];
                if (tags.Length > 0)
                {
                    type = (RecModeType)tags[4];
                }
            }

            return type;
        }

        /// <summary>
        /// Handles the child window issue. Helper method to 
        /// determine which to parent to be registered.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        /// <param name="topmostWindow">
        /// The topmost window.
        /// </param>
        private void GetTopMostWindow(Window owner, ref Window topmostWindow)
        {
            // topmostWindow ends as the last window visited in a depth-first walk. Example: owner
            // A owns B and D, and B owns C, so the visits are B, C, D and the result is D. An
            // owner with no owned windows leaves the reference unchanged.
            WindowCollection ownedWindows = owner.OwnedWindows;
            for (int i = 0; i < ownedWindows.Count; i++)
            {
                topmostWindow = ownedWindows[i];

                // For example, the parameter (or call param) is the controlConfigWindow now,
                // So, the first thing to do is find its child window : i.e. AddScheduleItem window
                // And to find the child window of that child window.. like the CameraSetting 
                // And so on..
                this.GetTopMostWindow(ownedWindows[i], ref topmostWindow);
            }
        }

        /// <summary>
        /// Determines whether the list box item is checked or not.
        /// </summary>
        /// <param name="lstBoxItem">
        /// List box item.
        /// </param>
        /// <returns>
        /// True if item is checked, otherwise false.
        /// </returns>
        public static bool IsListBoxItemChecked(ListBoxItem lstBoxItem)
        {
            // Returns false when the item is null, its content is not a StackPanel, or the panel's
            // first child is not a CheckBox.
            bool isChecked = false;

            if (lstBoxItem != null)
            {
                StackPanel sp = lstBoxItem.Content as StackPanel;
                if (sp != null)
                {
                    CheckBox chkBox = sp.Children [0] as CheckBox;
                    if (chkBox != null)
                    {
                        isChecked = (bool)chkBox.IsChecked;
                    }
                }
            }

            return isChecked;
        }

        /// <summary>
        /// The get schedule duration.
        /// </summary>
        /// <returns>
        /// The get schedule duration.
        /// </returns>
        private int GetScheduleDuration()
        {
            // The duration is given in seconds. Example: 1 hour and 30 minutes gives 3600 + 1800 =
            // 5400. If either box fails to parse, the result is 0.
            int hourValue = -1;
            int minValue = -1;
            int secValue = 0;

                if (int.TryParse(controlTextBoxDurationHour.Text, out hourValue)
                    && int.TryParse(controlTextBoxDurationMinute.Text, out minValue))
                {
                    secValue = hourValue * 3600 + minValue * 60;
                }

            return secValue;
        }

        /// <summary>
        /// Gets an instance.
        /// </summary>
        /// <returns>AddScheduleItem instance.</returns>
        public static AddScheduleItem GetInstance()
        {
            // Returns whatever instance the static m_self currently holds.
            return m_self;
        }

        /// <summary>
        /// Parses the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>generic dictionary</returns>
        private Dictionary<string, string> ParseSettings(string settings)
        {
            // Malformed settings text gives an empty dictionary instead of an exception.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.LoadXml(settings);
            }
            catch (XmlException)
            {
                return new Dictionary<string, string>();
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();

            // Only the root's direct children that hold exactly one text node are kept, and for
            // repeated names the last one wins. Example: <S><A>1</A><B><C/></B><A>2</A></S> gives
            // {A: "2"}. InnerXml keeps entity escaping, so a&amp;b stays escaped.
            XmlNodeList settingsChildNodes = doc.DocumentElement.ChildNodes;

            for (int i = 0; i < settingsChildNodes.Count; i++)
            {
                XmlNode node = settingsChildNodes[i];
                if (node.ChildNodes.Count == 1 && node.FirstChild.NodeType == XmlNodeType.Text)
                {
                    if (!dict.ContainsKey(settingsChildNodes[i].Name))
                    {
                        dict.Add(settingsChildNodes[i].Name, settingsChildNodes[i].InnerXml);
                    }
                    else
                    {
                        dict[settingsChildNodes[i].Name] = settingsChildNodes[i].InnerXml;
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Gets the cached advanced recording settings.
        /// </summary>
        public XmlDocument AdvancedRecordingSettingsCache
        {
            get
            {
                // Returns the cached document itself, so callers that change it change the
                // dialog's cache.
                return m_advancedRecordingSettingsCache;
            }
        }

        /// <summary>
        /// Gets the camera object nodes for adding a schedule.
        /// </summary>
        public Collection<XmlNode> CamObjectNodesForAdd
        {
            get
            {
                // Returns the dialog's own collection, so callers that add or remove nodes change
                // what the dialog holds.
                return m_camNodeAddSched;
            }
        }

        /// <summary>
        /// Gets the list of camera object nodes.
        /// </summary>
        public Collection<XmlNode> CamObjectNodesList
        {
            get
            {
                // This is the same collection whose Count decides single-camera versus group
                // behaviour for loading values and for the Advanced button.
                return m_cameraList;
            }
        }

        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        public bool Result
        {
            get
            {
                // Returns the stored m_result flag as it currently stands.
                return m_result;
            }
        }
    }
}
