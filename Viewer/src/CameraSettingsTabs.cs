/*
 * Drives a WPF TabControl of camera settings for one camera: combo boxes, radio buttons, sliders
 * and plugin tree views are filled from XML settings obtained through the video and camera
 * settings managers, and user choices are sent back. Localized display strings are mapped to and
 * from fixed English values. Two public entry points store the ids, then run a fixed clean, reset,
 * initialize and load sequence, bracketing the load with flags such as m_isLoaded that selection
 * handlers read before sending anything. Changing exposure reshapes sub-grids and dependent
 * options, waits briefly for the camera to report the new mode, then reloads dependent values.
 */
namespace Viewer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using System.Xml;
    using Vcm = VCM.VCM_ConfigMngr;
    using Vvm = VVM.VVM_VideoMngr;

    public sealed partial class CameraSettingsTabs : System.Windows.Controls.TabControl
    {
        #region "Methods"

        #region "Functions"

        /// <summary>
        /// This function removes the 'Not Specified' comboBox item
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void RemoveNotSpecifiedItem()
        {
            // The placeholder text is looked up once. Items.Contains and Items.Remove compare by
            // equality, so each block below only acts when the combo holds an item equal to this
            // resource value.
            object objMsgNotSpecified = Application.Current.FindResource("MsgNotSpecified");
            // Each of the eight blocks follows the same rule: the placeholder is removed only if
            // present, and only then is that combo re-enabled. A combo without the placeholder
            // keeps whatever enabled state it already had.
            if (controlComboBoxExposure.Items.Contains(objMsgNotSpecified))
            {
                controlComboBoxExposure.Items.Remove(objMsgNotSpecified);
                controlComboBoxExposure.IsEnabled = true;
            }

            if (controlComboBoxBacklight.Items.Contains(objMsgNotSpecified))
            {
                controlComboBoxBacklight.Items.Remove(objMsgNotSpecified);
                controlComboBoxBacklight.IsEnabled = true;
            }

            if (controlComboBoxNightMode.Items.Contains(objMsgNotSpecified))
            {
                controlComboBoxNightMode.Items.Remove(objMsgNotSpecified);
                controlComboBoxNightMode.IsEnabled = true;
            }

            if (controlComboBoxWhiteBalance.Items.Contains(objMsgNotSpecified))
            {
                controlComboBoxWhiteBalance.Items.Remove(objMsgNotSpecified);
                controlComboBoxWhiteBalance.IsEnabled = true;
            }

            if (controlComboBoxCameraShadeCtrl.Items.Contains(objMsgNotSpecified))
            {
                controlComboBoxCameraShadeCtrl.Items.Remove(objMsgNotSpecified);
                controlComboBoxCameraShadeCtrl.IsEnabled = true;
            }

            if (ComboBoxInfraredInCamSettingsTabs.Items.Contains(objMsgNotSpecified))
            {
                ComboBoxInfraredInCamSettingsTabs.Items.Remove(objMsgNotSpecified);
                ComboBoxInfraredInCamSettingsTabs.IsEnabled = true;
            }

            if (ComboBoxDefogControlInCameraSettingsTabs.Items.Contains(objMsgNotSpecified))
            {
                ComboBoxDefogControlInCameraSettingsTabs.Items.Remove(objMsgNotSpecified);
                ComboBoxDefogControlInCameraSettingsTabs.IsEnabled = true;
            }

            if (ComboBoxClearIrModeInCameraSettingsTabs.Items.Contains(objMsgNotSpecified))
            {
                ComboBoxClearIrModeInCameraSettingsTabs.Items.Remove(objMsgNotSpecified);
                ComboBoxClearIrModeInCameraSettingsTabs.IsEnabled = true;
            }
        }

        /// <summary>
        /// Displays the TabItem for camera plugins based on user level.
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void ShowViewerPluginTab()
        {
            // The plugin tab is only ever made visible here, never hidden. Nothing changes unless
            // the ViewerPlugin command option is set and at least one connected SSG reports the
            // current user as an administrator.
            bool isViewerPlugin = CMD.CMD_Interpreter.GetInstance().CMDOptions.ViewerPlugin;
            if (isViewerPlugin)
            {
                Collection<string> camConnectedSSg = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                string ssgId;
                bool isAdmin = false;
                // Every connected SSG is checked in turn. For each one, the user name logged into
                // that SSG is looked up in that SSG's own configuration XML.
                for(int index = 0; index < camConnectedSSg.Count; index++)
                {
                    ssgId = camConnectedSSg[index];
                    XmlNode ssgConfigNode = Vcm.GetInstance().GetSsgConfigNode(ssgId);
                    string userName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                    // An XPath string literal cannot contain its own delimiter, so a name with an
                    // apostrophe is wrapped in double quotes and any other name in single quotes.
                    // For example, a'b becomes "a'b" and guest becomes 'guest'. A null name
                    // concatenates as empty, giving ''.
                    string quotedUserName = (userName != null && userName.Contains("'")) ? "\"" + userName + "\"" : "'" + userName + "'";
                    // The first UserObject at any depth whose UserName child equals the name is
                    // taken, then its first GroupName descendant. The group text must equal
                    // Administrator exactly, case included.
                    XmlNode userNode = ssgConfigNode.SelectSingleNode("descendant::UserObject[UserName=" + quotedUserName + "]");
                    XmlNode groupNode = userNode.SelectSingleNode("descendant::GroupName");
                    if (groupNode.InnerText.Equals("Administrator"))
                    {
                        isAdmin = true;
                        // One administrator login on any connected SSG is enough, so the search
                        // stops at the first match.
                        break;
                    }
                }
                if (isAdmin)
                {
                    this.controlTabItemPluginOptions.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Hides specific controls of exposure, white balance
        /// </summary>
        ///
        /// <param name="control"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void ShowHideControl(ComboBox control)
        {
            // Only acts when the selected item's text equals the Not Specified resource string.
            // Any other selection leaves the controls as they are, so this never restores
            // visibility or enabled state.
            if (control.SelectedItem != null)
            {
                string value = control.SelectedItem.ToString();
                if (string.Compare(value, Application.Current.FindResource("MsgNotSpecified").ToString()) == 0)
                {
                    // Only the exposure and white balance combos are handled. Any other combo
                    // passed in changes nothing, even when it shows the placeholder.
                    if (control == controlComboBoxExposure)
                    {
                        // Hidden rather than Collapsed keeps each grid's layout space, and the
                        // reserved-space grid is shown in place of the exposure sub-controls.
                        controlGridCompensationControls.Visibility = Visibility.Hidden;
                        controlGridMeteringModeControl.Visibility = Visibility.Hidden;
                        controlGridTVShutter.Visibility = Visibility.Hidden;
                        controlGridManualExposure.Visibility = Visibility.Hidden;
                        controlGridReservedSpace.Visibility = Visibility.Visible;
                    }
                    else if (control == controlComboBoxWhiteBalance)
                    {
                        // For white balance, the gain sliders and the one-shot button stay visible
                        // but are disabled.
                        controlGridRGain.IsEnabled = false;
                        controlSliderRGain.IsEnabled = false;
                        controlGridBGain.IsEnabled = false;
                        controlSliderBGain.IsEnabled = false;
                        controlButtonOneShotWB.IsEnabled = false;
                    }
                }
            }
        }


        /// <summary>
        /// This function gets the current camera settings values
        /// </summary>
        ///
        /// <param name="loadDoc"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void GetCurrentCameraSettings(ref System.Xml.XmlDocument loadDoc)
        {
            // The current state string for the stored SSG and camera, together with the camera
            // model, is turned into a settings XML document. m_ssgId and m_camId must already be
            // set.
            string tempValue = m_videoMngr.GetCurrentState(m_ssgId, m_camId);
            string camModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);
            // The ref parameter is reassigned to the returned document, so the caller's variable
            // is replaced rather than the document it held before. If the transform returns null,
            // so does the caller's variable.
            loadDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, tempValue, camModel);
        }

        /// <summary>
        /// This function initializes the values in the controls
        /// </summary>
        ///
        /// <param name="ssgId"></param>
        /// <param name="camId"></param>
        /// <param name="isEnabled"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        public void UpdateCameraSettingsTabsUI(string ssgId, string camId, bool isEnabled)
        {
            // Nothing happens unless both ids are non-empty and the video manager reports that
            // camera connected. Otherwise the previously stored ids and documents stay in use.
            if ((!string.IsNullOrEmpty(ssgId)) &&
                (!string.IsNullOrEmpty(camId)) &&
                (m_videoMngr.IsConnected(ssgId, camId)))
            {
                m_ssgId = ssgId;
                m_camId = camId;
                // Both XML documents are refreshed before any control is touched: m_initDoc for
                // initial values and m_loadDoc for the camera's current state.
                m_initDoc = m_camSettingsMngr.GetCameraSettingsForInit(m_ssgId, m_camId);
                GetCurrentCameraSettings(ref m_loadDoc);
                CleanComboBoxItems();
                SetStateOfControls(camId, isEnabled);
                // m_isLoaded stays false through reset, initialization and load. Handlers that
                // check it, such as OnExposureSelectionChanged, therefore do not send values to
                // the camera while controls are filled programmatically.
                m_isLoaded = false;
                ResetSliders();
                InitializeAllValuesInControls();
                // During the load, info messages are suppressed and
                // m_isFromUpdateCameraSettingsTabsUI marks that the load came from this entry
                // point. Both flags are restored straight after, and m_isLoaded is set last.
                m_shouldShowInfoMsg = false;
                m_isFromUpdateCameraSettingsTabsUI = true;
                LoadAllValuesInControls(false);
                m_isFromUpdateCameraSettingsTabsUI = false;
                m_shouldShowInfoMsg = true;
                m_isLoaded = true;
                if (isEnabled)
                {
                    // Permission-based tab enabling is applied only when the tabs are enabled.
                    // When isEnabled is false, the state from SetStateOfControls stands.
                    EnableDisableTabsFromPermission();
                }
            }
        }

        /// <summary>
        /// This function initializes the values in the controls
        /// </summary>
        ///
        /// <param name="ssgId"></param>
        /// <param name="camId"></param>
        /// <param name="isEnabled"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        public void UpdateUIFromAdvRecording(string ssgId, string camId, bool isEnabled)
        {
            // Same guard as UpdateCameraSettingsTabsUI, but m_initDoc and m_loadDoc are not
            // refreshed here.
            if ((!string.IsNullOrEmpty(ssgId)) &&
                (!string.IsNullOrEmpty(camId)) &&
                (m_videoMngr.IsConnected(ssgId, camId)))
            {
                m_ssgId = ssgId;
                m_camId = camId;
                CleanComboBoxItems();
                SetStateOfControls(camId, isEnabled);
                m_isLoaded = false;
                // The Not Specified placeholder is added before ShowHideControl runs. When it is
                // the selection, the exposure sub-grids are hidden and the white balance gain
                // controls disabled.
                AddSelectNotSpecifiedItem();
                ShowHideControl(controlComboBoxExposure);
                ShowHideControl(controlComboBoxWhiteBalance);
                // The plugin tab is always hidden in this mode, regardless of the user level
                // checked by ShowViewerPluginTab.
                controlTabItemPluginOptions.Visibility = Visibility.Hidden;
                UncheckRadioButtons();
                ResetSliders();
                InitializeAllValuesInControls();
                // Unlike UpdateCameraSettingsTabsUI, m_isLoaded is set true before
                // LoadAllValuesInControls here. m_isKeyRelease is true only for the duration of
                // the load, with info messages suppressed over the same span.
                m_isLoaded = true;
                m_isKeyRelease = true;
                m_shouldShowInfoMsg = false;
                LoadAllValuesInControls(false);
                m_shouldShowInfoMsg = true;
                m_isKeyRelease = false;
            }
        }

        /// <summary>
        /// This function Enables/Disables the controls
        /// </summary>
        ///
        /// <param name="isEnable"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void EnableDisableControlsForNotSpecified(bool isEnable)
        {
            // All seven image setting group boxes share one enabled state. The focus group is
            // handled separately by SetCamSettingsForPresetAndPresetTour.
            controlGroupBoxExposure.IsEnabled = isEnable;
            controlGroupBoxCameraShadeControl.IsEnabled = isEnable;
            controlGroupBoxApertureMode.IsEnabled = isEnable;
            controlGroupBoxWhiteBalance.IsEnabled = isEnable;
            GroupBoxInfraredInCamSettingsTabs.IsEnabled = isEnable;
            GroupBoxCameraDefogControlInCameraSettingsTabs.IsEnabled = isEnable;
            GroupBoxCameraClearIrModeControlInCameraSettingsTabs.IsEnabled = isEnable;
        }

        /// <summary>
        /// The setting option panel is toggled together with every group box from
        /// EnableDisableControlsForNotSpecified.
        /// </summary>
        private void EnableDisableControlsForImageAdjustmentTab(bool isEnable)
        {
            StackPanelSettingOptionInCameraSettingsTabs.IsEnabled = isEnable;
            EnableDisableControlsForNotSpecified(isEnable);
        }

        /// <summary>
        /// This function updates the compensation value if compensation
        /// value is changed by another client
        /// </summary>
        ///
        /// <param name="ssgId"></param>
        /// <param name="camId"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        public void UpdateCompensationbyAnotherClient(string ssgId, string camId)
        {
            // The backlight state decides the target compensation below: Medium when backlight is
            // on, Off when it is off.
            bool backlight = Vvm.GetInstance().IsBacklightOn(ssgId, camId);
            string camModel = Vvm.GetInstance().GetCamModel(ssgId, camId);
            // Only four exact camera model strings take part. string.Compare here is
            // case-sensitive, so any other model, or a differently cased one, makes this method do
            // nothing.
            if (string.Compare(camModel, "Selnevel VB-C300NA") == 0 ||
                string.Compare(camModel, "Selnevel VB-C300PA") == 0 ||
                string.Compare(camModel, "Selnevel VB-C50i") == 0 ||
                string.Compare(camModel, "Selnevel VB-C50iR") == 0)
            {
                CSM.ExposureSettings m_exposureSettings;
                m_exposureSettings = new CSM.ExposureSettings();
                string apertureValue = null;
                string modeValue = string.Empty;
                // A fresh exposure settings object and the aperture and mode strings are filled
                // through the ref parameters. apertureValue is then compared against the
                // compensation resource strings below.
                m_camSettingsMngr.GetExposureSetting(
                    ref m_exposureSettings, ref apertureValue, ref modeValue);
                // The display is only corrected when HasCameraControl is false for the camera.
                // With manual exposure or an empty apertureValue, nothing changes.
                if (m_videoMngr.HasCameraControl(ssgId, camId) == false)
                {
                    if ((string.Compare(m_exposureSettings.ExposureValue, Application.Current.FindResource("MsgManual").ToString()) != 0) &&
                        !string.IsNullOrEmpty(apertureValue))
                    {
                        string newValue = string.Empty;
                        // Worked case: with backlight on and the shown value not equal to the
                        // Medium resource text, newValue becomes Medium. With backlight off and
                        // the value not Off, newValue becomes Off. When the value already matches,
                        // newValue stays empty and LoadCompensationValue is skipped.
                        if (backlight)
                        {
                            if (!string.Equals(apertureValue, Application.Current.FindResource("stringConstantCompensationMedium").ToString()))
                            {
                                newValue = "Medium";
                            }
                        }
                        else if (!string.Equals(apertureValue, Application.Current.FindResource("stringConstantCompensationOff").ToString()))
                        {
                            newValue = "Off";
                        }
                        if (!string.IsNullOrEmpty(newValue))
                        {
                            LoadCompensationValue(newValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to set preset or preset tour setting options
        /// </summary>
        ///
        /// <param name="state"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        public void SetCamSettingsForPresetAndPresetTour(bool state)
        {
            // false means a preset or preset tour is selected: both Not Specified radio buttons
            // are checked and m_isPresetOrPresetTourSelected is set. true only clears the flag and
            // leaves the radio selections as they were.
            if (!state)
            {
                controlRadioButtonNotSpecified.IsChecked = true;
                m_isPresetOrPresetTourSelected = true;
                RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked = true;
            }
            else
            {
                m_isPresetOrPresetTourSelected = false;
            }
            // In both cases the setting option panel and the focus group follow the state, so
            // selecting a preset disables them.
            StackPanelSettingOptionInCameraSettingsTabs.IsEnabled = state;
            controlGroupBoxFocus.IsEnabled = state;
        }

        /// <summary>
        /// This function gets the focus value
        /// </summary>
        ///
        /// <param name="rdb"></param>
        ///
        /// <returns>
        /// focus value
        /// </returns>
        private string GetFocusValue(RadioButton rdb)
        {
            // Radio buttons are compared by reference and mapped to fixed English focus values. A
            // button that is none of these five, including null, yields an empty string.
            if (rdb == controlRadioButtonNotSpecified)
            {
                return "Not specified";
            }
            else if (rdb == controlRadioButtonAuto)
            {
                return "Auto";
            }
            else if (rdb == controlRadioButtonAutoForDomes)
            {
                return "Auto (for domes)";
            }
            else if (rdb == controlRadioButtonFixedAtInfinity)
            {
                return "Fixed at infinity";
            }
            else if (rdb == controlRadioButtonManual)
            {
                return "Manual";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This function gets the metering mode value
        /// </summary>
        ///
        /// <param name="rdb"></param>
        ///
        /// <returns>
        /// metering mode value
        /// </returns>
        private string GetMeteringModeValue(RadioButton rdb)
        {
            // Three metering buttons are recognized; any other button yields an empty string.
            if (rdb == controlRadioButtonCenterWeighted)
            {
                return "Center-weighted";
            }
            else if (rdb == controlRadioButtonAverage)
            {
                return "Average";
            }
            else if (rdb == controlRadioButtonSpot)
            {
                return "Spot";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This function gets the PT speed value
        /// </summary>
        ///
        /// <param name="rdb"></param>
        ///
        /// <returns>
        /// PT speed value
        /// </returns>
        private string GetPTSpeedValue(RadioButton rdb)
        {
            // Here the 001 buttons map to pan/tilt speed. The 002 buttons in GetZoomSpeedValue
            // reuse the same Slow and Fast strings.
            if (rdb == controlRadioButtonSlow001)
            {
                return "Slow";
            }
            else if (rdb == controlRadioButtonNormal)
            {
                return "Normal";
            }
            else if (rdb == controlRadioButtonFast001)
            {
                return "Fast";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This function gets the Zoom speed value
        /// </summary>
        ///
        /// <param name="rdb"></param>
        ///
        /// <returns>
        /// zoom speed value
        /// </returns>
        private string GetZoomSpeedValue(RadioButton rdb)
        {
            // Zoom speed has only Slow and Fast. There is no Normal mapping, so any other button
            // yields an empty string.
            if (rdb == controlRadioButtonSlow002)
            {
                return "Slow";
            }
            else if (rdb == controlRadioButtonFast002)
            {
                return "Fast";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates tags for controls based on whether they are static or dynamic.
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private object AddTagToItem(int pluginId)
        {
            // A positive plugin id is returned boxed as an int. Zero or a negative id gets a plain
            // new object instead, so only positive ids produce an int tag that OnPluginSelected
            // and UpdateTreeSelections can match.
            Object returnItem = new object();
            if (pluginId > 0)
            {
                returnItem = pluginId;
            }
            return returnItem;
        }

        /// <summary>
        /// Generates a template for required options based on if the group setting is set to text or
        /// number.
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private string CreatePluginSettingTemplate(XmlDocument xmlDoc)
        {
            string strXmlTemplate = string.Empty;
            string rootText = ViewerUIUtilities.GetRootNodeString(xmlDoc);
            // The template kind depends only on whether any GroupSetting element exists at any
            // depth: present selects MULTIPLE_PLUGIN_SETTING, absent selects
            // SINGLE_PLUGIN_SETTING. The root node string is passed through in both cases.
            XmlNode groupNode = xmlDoc.SelectSingleNode("descendant::GroupSetting");
            if (groupNode != null)
            {
                strXmlTemplate = ViewerUIUtilities.BuildPluginTemplate(rootText, MULTIPLE_PLUGIN_SETTING);
            }
            else
            {
                strXmlTemplate = ViewerUIUtilities.BuildPluginTemplate(rootText, SINGLE_PLUGIN_SETTING);
            }
            return strXmlTemplate;
        }

        /// <summary>
        /// Sets the current plugin tree view visible and all others that are not required as
        /// collapsed.
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void OnPluginSelected(object sender, SelectionChangedEventArgs e)
        {
            // Only a TextBlock selection is handled, and its Tag is unboxed as the plugin id.
            if (controlListboxPlugin.SelectedItem is TextBlock)
            {
                int selectedPluginId = (int)((TextBlock)controlListboxPlugin.SelectedItem).Tag;
                // Each TreeView child of the plugin grid is shown when its Tag equals the selected
                // id and collapsed otherwise; untagged trees are collapsed. Non-TreeView children
                // are not touched. Example: selecting id 3 shows the tree tagged 3 and collapses
                // trees tagged 1 and 2.
                for (int childIndex = 0; childIndex < controlGridPluginOptions.Children.Count; childIndex++)
                {
                    TreeView childTreeView = controlGridPluginOptions.Children[childIndex] as TreeView;
                    if (childTreeView != null)
                    {
                        if (childTreeView.Tag != null)
                        {
                            // int.Equals here resolves to the static object Equals on two boxed
                            // ints, so equal ids match by value.
                            if (int.Equals(selectedPluginId, (int)childTreeView.Tag))
                            {
                                childTreeView.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                childTreeView.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            childTreeView.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates radio button checks as stored values in cameras for all plugin options.
        /// </summary>
        ///
        /// <param name="keyval"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateTreeSelections(KeyValuePair<int, XmlNode> keyval)
        {
            // The pair maps a plugin id to its settings XML. Every TreeView child whose Tag equals
            // that id gets its radio selection updated.
            for (int childIndex = 0; childIndex < controlGridPluginOptions.Children.Count; childIndex++)
            {
                TreeView childTreeView = controlGridPluginOptions.Children[childIndex] as TreeView;
                if ((childTreeView != null) &&
                    (childTreeView.Tag != null) &&
                    int.Equals(keyval.Key, (int)childTreeView.Tag))
                {
                    // The first Setting element at any depth that carries any attribute marks the
                    // stored choice, and its text is used. When none has attributes, the text
                    // stays empty and then matches only a radio button whose content is empty.
                    XmlNodeList settingNodes = keyval.Value.SelectNodes("descendant::Setting");
                    string selectedSetting = string.Empty;
                    for (int settingIndex = 0; settingIndex < settingNodes.Count; settingIndex++)
                    {
                        XmlElement settingElement = settingNodes[settingIndex] as XmlElement;
                        if (settingElement.HasAttributes)
                        {
                            selectedSetting = settingNodes[settingIndex].InnerText;
                            break;
                        }
                    }
                    SetSelectedPluginOption(ref childTreeView, selectedSetting);
                }
            }
        }

        /// <summary>
        /// Sets the radio button of the given setting checked wiithin the tree view.
        /// </summary>
        ///
        /// <param name="tree"></param>
        /// /// <param name="content"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void SetSelectedPluginOption(ref TreeView tree, string content)
        {
            // Only two levels are scanned: top-level TreeViewItems and their direct RadioButton
            // children. Deeper items and non-radio children are ignored.
            for (int topLevelIndex = 0; topLevelIndex < tree.Items.Count; topLevelIndex++)
            {
                TreeViewItem parentItem = tree.Items[topLevelIndex] as TreeViewItem;
                if (parentItem != null)
                {
                    for (int childIndex = 0; childIndex < parentItem.Items.Count; childIndex++)
                    {
                        RadioButton childRadioButton = parentItem.Items[childIndex] as RadioButton;
                        if (childRadioButton != null)
                        {
                            // Each button is unchecked before the comparison, so a previous
                            // selection does not survive when its content no longer matches. The
                            // match is exact and case-sensitive on the content's ToString.
                            childRadioButton.IsChecked = false;
                            if (string.Compare(childRadioButton.Content.ToString(), content) == 0)
                            {
                                childRadioButton.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function initialises camera setting UI for advanced MPEG recordin settings
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void InitAdvancedCameraSettingsUI()
        {
            // Advanced recording shows the PTZ speed group, relabels
            // controlRadioButtonNotspecified001 to 003 with the Off text, and retitles the focus
            // tab.
            controlGroupBoxPTZSpeed.Visibility = Visibility.Visible;
            controlRadioButtonNotspecified001.Content = Application.Current.FindResource("MsgOff").ToString();
            controlRadioButtonNotspecified002.Content = Application.Current.FindResource("MsgOff").ToString();
            controlRadioButtonNotspecified003.Content = Application.Current.FindResource("MsgOff").ToString();
            controlTabItemFocus.Header = Application.Current.FindResource("MsgFocusAndSpeed").ToString();
            // The focus Not Specified option is hidden and Auto checked, so focus starts with a
            // concrete value. The setting option panel is collapsed entirely.
            controlRadioButtonNotSpecified.Visibility = Visibility.Collapsed;
            controlRadioButtonAuto.IsChecked = true;
            controlRadioButtonNotSpecified.IsChecked = false;
            StackPanelSettingOptionInCameraSettingsTabs.Visibility = Visibility.Collapsed;
        }

        #endregion "Functions"

        #region "ComboBox Events"

        /// <summary>
        /// Exposure control selection event
        /// </summary>
        ///
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void OnExposureSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Work happens only for a ComboBox sender with a selection, after initialization, and
            // not while m_isAdjustingControlWidth is set. Selection changes raised during width
            // adjustment therefore do nothing.
            ComboBox selectionBox = sender as ComboBox;
            if ((selectionBox != null) &&
                (selectionBox.SelectedItem != null) &&
                m_isInitialized &&
                !m_isAdjustingControlWidth)
            {
                string value = selectionBox.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    // The display text is mapped to the fixed English value; unrecognized text
                    // falls back to Auto.
                    string exposureValue = GetExposureValue(value);
                    UpdateVisibilityOfExposureGroupBoxControls(exposureValue);
                    if (m_isCamShadeAutoSupported)
                    {
                        UpdateAvailableCamShadeOptions(exposureValue);
                    }

                    // Non-manual modes are sent as one SetExposure value, only once m_isLoaded is
                    // true. Manual is handled only when all three fixed sliders hold numbers, not
                    // NaN. The aperture slider's enabled state is updated even before load.
                    if (!string.Equals(exposureValue, "Manual") && m_isLoaded)
                    {
                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                            "SetExposure", exposureValue, string.Empty);
                    }
                    else if (string.Equals(exposureValue, "Manual") &&
                        !double.IsNaN(controlSliderFixedAperture.Value) &&
                        !double.IsNaN(controlSliderFixedShutter.Value) &&
                        !double.IsNaN(controlSliderFixedGain.Value))
                    {
                        UpdateEnabledStateOfApertureSlider();
                        // The shutter value is taken from the label text: the last n characters
                        // are removed, n being the length of the seconds unit resource, and a
                        // leading 1/ is dropped. Example: 1/250 followed by the unit gives 250,
                        // and 2 followed by the unit gives 2. The label must end with that unit,
                        // as Remove only counts characters.
                        string fixedShutterValue = controlLabelFixedShutterCurrent.Content.ToString();
                        fixedShutterValue = fixedShutterValue.Remove(fixedShutterValue.Length - Application.Current.FindResource("stringConstantSecUnit").ToString().Length);
                        if (fixedShutterValue.StartsWith("1/"))
                        {
                            fixedShutterValue = fixedShutterValue.Substring("1/".Length);
                        }
                        // The aperture is sent only when the slider is enabled, meaning an iris
                        // value is present. Otherwise, once loaded, an empty aperture goes to the
                        // camera with shutter and gain.
                        if (m_isLoaded && controlSliderFixedAperture.IsEnabled)
                        {
                            m_camSettingsMngr.SetManualExposure(
                                m_ssgId, m_camId, m_recMode, m_recModeId,
                                controlSliderFixedAperture.Value.ToString(),
                                fixedShutterValue,
                                controlSliderFixedGain.Value.ToString());
                        }
                        else if (m_isLoaded)
                        {
                            m_camSettingsMngr.SetManualExposure(
                                m_ssgId, m_camId, m_recMode, m_recModeId,
                                string.Empty,
                                fixedShutterValue,
                                controlSliderFixedGain.Value.ToString());
                        }
                    }
                    // Infrared options are rebuilt only when m_isCamInfraredSupported is set.
                    // Dependent values are reloaded for every exposure change that reaches here,
                    // even before m_isLoaded is true.
                    if (m_isCamInfraredSupported)
                    {
                        UpdateInfraredSettings(exposureValue);
                    }

                    UpdateExposureDependentControlValues(exposureValue);
                }
            }
        }

        /// <summary>
        /// This function updates the visibility of compensation, metering mode,
        /// TV shutter and AV aperture control based on exposure selection.
        /// </summary>
        ///
        /// <param name="exposure"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateVisibilityOfExposureGroupBoxControls(string exposure)
        {
            // Acts as a table from exposure to sub-grid visibility; an empty or unlisted value
            // changes nothing. Example: Auto (Shutter Priority) shows compensation, metering and
            // TV shutter, while Manual shows only the manual grid plus reserved space. The Not
            // specified branch leaves the AV aperture grid as it was.
            if (!string.IsNullOrEmpty(exposure))
            {
                if (string.Equals(exposure, "Not specified"))
                {
                    controlGridCompensationControls.Visibility = Visibility.Hidden;
                    controlGridMeteringModeControl.Visibility = Visibility.Hidden;
                    controlGridTVShutter.Visibility = Visibility.Hidden;
                    controlGridManualExposure.Visibility = Visibility.Hidden;
                    controlGridReservedSpace.Visibility = Visibility.Visible;
                }
                else if (string.Equals(exposure, "Auto") ||
                    string.Equals(exposure, "Auto (Flickerless)") ||
                    string.Equals(exposure, "Auto (Flickerless2)"))
                {
                    controlGridCompensationControls.Visibility = Visibility.Visible;
                    controlGridMeteringModeControl.Visibility = Visibility.Visible;
                    controlGridTVShutter.Visibility = Visibility.Hidden;
                    controlGridManualExposure.Visibility = Visibility.Hidden;
                    controlGridReservedSpace.Visibility = Visibility.Hidden;
                    controlGridAVAperture.Visibility = Visibility.Hidden;
                }
                else if (string.Equals(exposure, "Auto (Shutter Priority)"))
                {
                    controlGridCompensationControls.Visibility = Visibility.Visible;
                    controlGridMeteringModeControl.Visibility = Visibility.Visible;
                    controlGridTVShutter.Visibility = Visibility.Visible;
                    controlGridManualExposure.Visibility = Visibility.Hidden;
                    controlGridReservedSpace.Visibility = Visibility.Hidden;
                    controlGridAVAperture.Visibility = Visibility.Hidden;
                }
                else if (string.Equals(exposure, "Manual"))
                {
                    controlGridCompensationControls.Visibility = Visibility.Hidden;
                    controlGridMeteringModeControl.Visibility = Visibility.Hidden;
                    controlGridTVShutter.Visibility = Visibility.Hidden;
                    controlGridManualExposure.Visibility = Visibility.Visible;
                    controlGridReservedSpace.Visibility = Visibility.Visible;
                    controlGridAVAperture.Visibility = Visibility.Hidden;
                }
                else if (string.Equals(exposure, "Auto (Aperture Priority)"))
                {
                    controlGridCompensationControls.Visibility = Visibility.Visible;
                    controlGridMeteringModeControl.Visibility = Visibility.Visible;
                    controlGridTVShutter.Visibility = Visibility.Hidden;
                    controlGridManualExposure.Visibility = Visibility.Hidden;
                    controlGridReservedSpace.Visibility = Visibility.Hidden;
                    controlGridAVAperture.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// This function updates the available options in exposure control
        /// based on camera shade control value (auto camera shade control
        /// does not support manual exposure).
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateAvailableExposureOptions()
        {
            // Nothing happens until a shade control value is selected. InitExposureValues runs
            // first on each call.
            if (controlComboBoxCameraShadeCtrl.SelectedItem != null)
            {
                InitExposureValues();
                // IsChecked is a nullable bool, so the comparison with true treats null as
                // unchecked. The exposure combo is disabled only when the Not Specified option is
                // checked.
                if (RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked == true)
                {
                    controlComboBoxExposure.IsEnabled = false;
                }
                string shadeCtrl = GetShadeControlValue(controlComboBoxCameraShadeCtrl.SelectedItem.ToString());
                string manual = Application.Current.FindResource("MsgManual").ToString();
                // Auto shade control drops the Manual exposure item. If no item is then selected,
                // for example because Manual was the selection, the first item is selected.
                if (string.Equals(shadeCtrl, "Auto") &&
                    controlComboBoxExposure.Items.Contains(manual))
                {
                    controlComboBoxExposure.Items.Remove(manual);
                }
                if (controlComboBoxExposure.SelectedIndex == -1)//if Manual Exposure is Set While Auto is selected
                {
                    controlComboBoxExposure.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// This function updates the available options in cam shade control
        /// based on exposure value (manual exposure does not support auto
        /// cam shade control).
        /// </summary>
        ///
        /// <param name="exposure"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateAvailableCamShadeOptions(string exposure)
        {
            // Mirror of UpdateAvailableExposureOptions: Manual exposure drops the Auto shade item.
            // With no shade selection afterwards, Off is selected; if Off is not in the list,
            // IndexOf gives -1 and the combo stays without a selection.
            if (!string.IsNullOrEmpty(exposure))
            {
                InitAdjustmentsValues();
                string auto = Application.Current.FindResource("MsgAuto").ToString();
                string off = Application.Current.FindResource("controlComboBoxOff").ToString();
                if (string.Equals(exposure, "Manual"))
                {
                    if (!string.IsNullOrEmpty(auto) && controlComboBoxCameraShadeCtrl.Items.Contains(auto))
                    {
                        controlComboBoxCameraShadeCtrl.Items.Remove(auto);
                    }
                    if (controlComboBoxCameraShadeCtrl.SelectedIndex == -1)
                    {
                        controlComboBoxCameraShadeCtrl.SelectedIndex = controlComboBoxCameraShadeCtrl.Items.IndexOf(off);
                    }
                }
                else if (controlComboBoxCameraShadeCtrl.SelectedIndex == -1)
                {
                    controlComboBoxCameraShadeCtrl.SelectedIndex = controlComboBoxCameraShadeCtrl.Items.IndexOf(off);
                }
            }
        }

        /// <summary>
        /// This function updates the infrared settings and state of the combobox
        /// based on exposure value 
        /// </summary>
        ///
        /// <param name="exposure"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateInfraredSettings(string exposure)
        {
            if (!string.IsNullOrEmpty(exposure))
            {
                InitInfraredValues();
                string dayNightOperation = Application.Current.FindResource("stringInfraredSettingsDayNightOperation").ToString();
                string off = Application.Current.FindResource("controlComboBoxOff").ToString();
                // For any non-manual exposure, the list is cleared and refilled as Off then
                // Day/Night Operation. A previous value of Off keeps Off; any other previous value
                // selects Day/Night Operation. A previous value that was neither is kept in
                // m_currentInfraredParamValue for later.
                if (!string.Equals(exposure, "Manual"))
                {
                    ComboBoxInfraredInCamSettingsTabs.Items.Clear();
                    AddInfraredComboBoxItem(off);
                    AddInfraredComboBoxItem(dayNightOperation);
                    if (string.Equals(m_prevInfraredValue, off))
                    {
                        ComboBoxInfraredInCamSettingsTabs.SelectedIndex = ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(off);
                    }
                    else
                    {
                        if (!string.Equals(m_prevInfraredValue, dayNightOperation))
                        {
                            m_currentInfraredParamValue = m_prevInfraredValue;
                        }
                        ComboBoxInfraredInCamSettingsTabs.SelectedIndex = ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(dayNightOperation);
                    }
                }
                else
                {
                    //When Exposure is set to Manual then Infrared Mode of Day/Night Operation
                    //is not supported.
                    if (ComboBoxInfraredInCamSettingsTabs.Items.Contains(dayNightOperation))
                    {
                        ComboBoxInfraredInCamSettingsTabs.Items.Remove(dayNightOperation);
                    }
                    // Example: a previous value X, neither Off nor Day/Night, was stored on a
                    // non-manual change, and switching to Manual then selects X again. If either
                    // stored value is Off, the first item is selected. Finally, the current
                    // parameter is reset to the previous value.
                    if (string.Equals(m_prevInfraredValue, off) || string.Equals(m_currentInfraredParamValue, off))
                    {
                        ComboBoxInfraredInCamSettingsTabs.SelectedIndex = 0;
                    }
                    else
                    {
                        ComboBoxInfraredInCamSettingsTabs.SelectedIndex =
                            ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(m_currentInfraredParamValue);
                    }
                    m_currentInfraredParamValue = m_prevInfraredValue;
                }
            }
        }

        public void AddInfraredComboBoxItem(string infraredValue)
        {
            string dayNightOperation = Application.Current.FindResource("stringInfraredSettingsDayNightOperation").ToString();
            // Duplicates are skipped. Day/Night Operation is inserted directly after Off, or at
            // index 0 when Off is absent since IndexOf returns -1. Any other value is appended.
            if (!ComboBoxInfraredInCamSettingsTabs.Items.Contains(infraredValue))
            {
                if (string.Equals(infraredValue, dayNightOperation))
                {
                    int offIndex = ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(Application.Current.FindResource("controlComboBoxOff").ToString());
                    ComboBoxInfraredInCamSettingsTabs.Items.Insert((offIndex + 1), infraredValue);
                }
                else
                {
                    ComboBoxInfraredInCamSettingsTabs.Items.Add(infraredValue);
                }
            }
        }

        /// <summary>
        /// This function updates the enabled state of aperture slider based on
        /// whether iris is connected or not.
        /// </summary>
        ///
        /// <returns>
        /// none
        /// </returns>
        private void UpdateEnabledStateOfApertureSlider()
        {
            bool shouldEnable = true;
            // The aperture slider and its four labels are enabled only when GetValueOfControl
            // returns a non-empty Aperture value; an empty value is read as no iris present.
            string isIrisConnectedValue = GetValueOfControl("Aperture");
            if (string.IsNullOrEmpty(isIrisConnectedValue))
            {
                shouldEnable = false;
            }
            controlSliderFixedAperture.IsEnabled = shouldEnable;
            controlLabelFixedApertureZero.IsEnabled = shouldEnable;
            controlLabelFixedApertureSix.IsEnabled = shouldEnable;
            controlLabelFixedApertureThreeSix.IsEnabled = shouldEnable;
            controlLabelFixedApertureIris.IsEnabled = shouldEnable;
        }

        /// <summary>
        /// This function updates the dependent control values according to exposure setting
        /// </summary>
        ///
        /// <param name="exposure"></param>
        ///
        /// <returns>
        /// none
        /// </returns>
        public void UpdateExposureDependentControlValues(string exposure)
        {
            // m_isUpdatingExposure is true for the whole body, so code reading it sees the loads
            // below as part of an exposure update.
            m_isUpdatingExposure = true;
            if (!string.IsNullOrEmpty(exposure))
            {
                // The wait comes first, so the settings fetched next already reflect the new
                // exposure, or the latest value if the wait gives up.
                WaitForExposureSettingsToBeReflected(exposure);
                XmlDocument currentValues = null;
                // A fresh document is fetched into a local variable; m_loadDoc is not changed by
                // this step.
                GetCurrentCameraSettings(ref currentValues);
                if (currentValues != null)
                {
                    // Non-manual modes reload compensation and metering, plus TV shutter for
                    // shutter priority or AV aperture for aperture priority. Manual reloads only
                    // infrared, and only outside advanced recording settings.
                    if (!string.Equals(exposure, "Manual"))
                    {
                        LoadCompensationValue(GetValueOfControl("Compensation", currentValues));
                        LoadMeteringModeValue(GetValueOfControl("MeteringMode", currentValues));
                        if (string.Equals(exposure, "Auto (Shutter Priority)"))
                        {
                            LoadTVShutterValues(exposure, GetValueOfControl("Shutter", currentValues));
                        }
                        else if (string.Equals(exposure, "Auto (Aperture Priority)"))
                        {
                            LoadAVApertureValues(exposure, GetValueOfControl("Aperture", currentValues));
                        }
                    }
                    else
                    {
                       //Default values of infrared need to be displayed for advanced recording settings.
                       //Hence display current camera settings only for selected camera.
                        if (!m_isAdvRecordSettings)
                        {
                            LoadInfraredValues(GetValueOfControl("Infrared", currentValues), GetValueOfControl("InfraredParam", currentValues));
                        }
                    }
                }
            }
            m_isUpdatingExposure = false;
        }
        /// <summary>
        /// This function waits till the exposure settings is set through Setting API
        /// and reflected when get the settings.
        /// </summary>
        /// <param name="exposure"></param>
        private void WaitForExposureSettingsToBeReflected(string exposure)
        {
            if (!string.IsNullOrEmpty(exposure))
            {
                CSM.ExposureSettings m_exposureSettings;
                m_exposureSettings = new CSM.ExposureSettings();
                string apertureValue = string.Empty;
                string modeValue = string.Empty;
                // Polls the exposure setting: after the first read, up to five more reads 100 ms
                // apart, so at most about 500 ms of sleeping. It returns silently whether or not
                // the value matched.
                int maxWaitTime = 5, currentTime = 0;
                m_camSettingsMngr.GetExposureSetting(
                    ref m_exposureSettings, ref apertureValue, ref modeValue);
                while (!string.Equals(exposure, m_exposureSettings.ExposureValue))
                {
                    // Thread.Sleep blocks the calling thread; reached from a WPF SelectionChanged
                    // handler, that is the UI thread, so the window does not respond during the
                    // wait.
                    System.Threading.Thread.Sleep(100);
                    m_camSettingsMngr.GetExposureSetting(
                        ref m_exposureSettings, ref apertureValue, ref modeValue);
                    // Example: if the value never matches, currentTime goes from 1 to 5 and the
                    // loop breaks after the fifth sleep and read.
                    if (++currentTime == maxWaitTime)
                    {
                        break;
                    }
                }
            }
        }
        #endregion "ComboBox Events"

        #region "Configure Mngr Interface"

        /// <summary>
        /// This function gets the value to be saved in configuration according to control
        /// </summary>
        ///
        /// <param name="comboBoxExposure"></param>
        ///
        /// <returns>
        /// Auto
        /// </returns>
        private string GetExposureValue(string comboBoxExposure)
        {
            // Maps the localized combo text to the fixed value stored in configuration. Each
            // candidate is compared with culture-sensitive, case-sensitive string.Compare, and
            // unmatched text returns Auto. Example: the MsgManual text gives Manual.
            string autoExposure = "Auto";
            if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgNotSpecified").ToString()) == 0)
            {
                autoExposure = "Not specified";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgAuto").ToString()) == 0)
            {
                autoExposure = "Auto";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgAutoFlickerless").ToString()) == 0)
            {
                autoExposure = "Auto (Flickerless)";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgAutoFlickerless2").ToString()) == 0)
            {
                autoExposure = "Auto (Flickerless2)";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgAutoShutterPriority").ToString()) == 0)
            {
                autoExposure = "Auto (Shutter Priority)";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgManual").ToString()) == 0)
            {
                autoExposure = "Manual";
            }
            else if (string.Compare(comboBoxExposure, Application.Current.FindResource("MsgAutoAperturePriority").ToString()) == 0)
            {
                autoExposure = "Auto (Aperture Priority)";
            }
            return autoExposure;
        }

        private string GetTranslatedExposureValue(string comboBoxExposure)
        {
            // Inverse of GetExposureValue: a fixed value is turned into its localized display
            // text, and an unknown value falls back to the MsgAuto text. A round trip of known
            // values therefore returns the original.
            string autoExposure = Application.Current.FindResource("MsgAuto").ToString();
            if (string.Compare(comboBoxExposure, "Not specified") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgNotSpecified").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Auto") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgAuto").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Auto (Flickerless)") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgAutoFlickerless").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Auto (Flickerless2)") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgAutoFlickerless2").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Auto (Shutter Priority)") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgAutoShutterPriority").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Manual") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgManual").ToString();
            }
            else if (string.Compare(comboBoxExposure, "Auto (Aperture Priority)") == 0)
            {
                autoExposure = Application.Current.FindResource("MsgAutoAperturePriority").ToString();
            }
            return autoExposure;
        }

        /// <summary>
        /// This function gets the display text the night mode
        /// </summary>
        ///
        /// <param name="value"></param>
        ///
        /// <returns>
        /// night mode string
        /// </returns>
        private string GetTranslatedNightModeValue(string value)
        {
            // Fixed night mode values map to their display text; any unknown value shows the
            // MsgAuto text.
            string nightMode = Application.Current.FindResource("MsgAuto").ToString();
            if (string.Compare(value, "Not specified") == 0)
            {
                nightMode = Application.Current.FindResource("MsgNotSpecified").ToString();
            }
            else if (string.Compare(value, "Disabled") == 0)
            {
                nightMode = Application.Current.FindResource("MsgDisabled").ToString();
            }
            else if (string.Compare(value, "Enabled") == 0)
            {
                nightMode = Application.Current.FindResource("MsgEnabled").ToString();
            }
            else if (string.Compare(value, "Auto") == 0)
            {
                nightMode = Application.Current.FindResource("MsgAuto").ToString();
            }
            return nightMode;
        }

        /// <summary>
        /// This function gets the night mode name
        /// </summary>
        ///
        /// <param name="value"></param>
        ///
        /// <returns>
        /// night mode
        /// </returns>
        private string GetNightModeValue(string value)
        {
            // Inverse of GetTranslatedNightModeValue; unmatched display text returns Auto.
            string nightMode = "Auto";
            if (string.Compare(value, Application.Current.FindResource("MsgNotSpecified").ToString()) == 0)
            {
                nightMode = "Not specified";
            }
            else if (string.Compare(value, Application.Current.FindResource("MsgDisabled").ToString()) == 0)
            {
                nightMode = "Disabled";
            }
            else if (string.Compare(value, Application.Current.FindResource("MsgEnabled").ToString()) == 0)
            {
                nightMode = "Enabled";
            }
            else if (string.Compare(value, Application.Current.FindResource("MsgAuto").ToString()) == 0)
            {
                nightMode = "Auto";
            }
            return nightMode;
        }
        #endregion "Configure Mngr Interface"

       #endregion "Methods"
    }

}
