/*
 * Fills the camera settings tab control's widgets from two XML documents and sends some values
 * back to the camera settings manager. m_initDoc describes what the camera offers, such as its
 * external outputs and the Min of each range, and m_loadDoc holds the saved setting values.
 * LoadAllValuesInControls is the main path: it reads each value with GetValueOfControl, maps the
 * English XML keywords to localized resource strings, and selects the matching combo box item,
 * slider position or radio button. Where a selection does not change, it calls the change handler
 * directly so that dependent controls still update. In advanced recording settings, once
 * m_isLoaded is set, it sends night mode and white balance back through SetCameraSettingsValue or
 * SetManualWB. For some cameras the white balance send waits for m_CamSettingsTabsTimer.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;
using System.Windows.Data;   // for using IValueConverter
using System.Runtime.InteropServices;         			// For allocating unmanaged memory.
using System.Windows.Interop;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Shell;
using System.Linq;

namespace Viewer
{
    /// <summary>
    /// TabControl for CameraSettings.
    /// </summary>
    public sealed partial class CameraSettingsTabs : System.Windows.Controls.TabControl
    {
        #region Function for External Outputs
        /// <summary>
        /// Initializes the External Outputs.
        /// </summary>
        private void InitExternalOutputs()
        {
            // The descendant axis returns every ExternalOutput element at any depth, in document
            // order. Only the first three map to the three fixed rows of a text box and radio
            // button pair.
            XmlNodeList externalOutputList = m_initDoc.SelectNodes("descendant::ExternalOutput");
            if (externalOutputList == null)
                return;

            // With no outputs defined, only the first pair is reset to not specified. The other
            // pairs keep their state, and visibility is settled at the end from the count.
            if(externalOutputList.Count == 0)
            {
                controlRadioButtonNotspecified001.IsChecked = true;
                controlRadioButtonOn002.IsChecked = false;
            }

            // extOutName and extOutValue must start empty because LoadExternalOutputValues fills
            // them only when both are empty on entry.
            if (externalOutputList.Count > 0)
            {
                string extOutName = string.Empty;
                string extOutValue = string.Empty;
                LoadExternalOutputValues(externalOutputList[0], ref extOutName, ref extOutValue);

                // An empty value means ExtOutputValue was missing or blank. In that case the row
                // keeps its previous name and selection.
                if (!string.IsNullOrEmpty(extOutValue))
                {
                    controlTextBoxOutput1.Text = extOutName;
                    // In a WPF FontFamily, a comma-separated name lists fallback fonts, used in
                    // order, for characters the first font lacks.
                    controlTextBoxOutput1.FontFamily = new FontFamily("meiryo, Yu Gothic UI");

                    // string.Compare is case sensitive here, so "off" or "ON" matches neither
                    // branch. Only the name text changes then.
                    if (string.Compare(extOutValue, "Off") == 0)
                    {
                        controlRadioButtonNotspecified001.IsChecked = true;
                        controlRadioButtonOn002.IsChecked = false;
                    }

                    // In advanced recording settings an "On" from the init document is never
                    // shown. The pair is forced to not specified and "Not specified" is sent for
                    // SetExternalOutput1, so the sent value and the displayed selection agree.
                    if (string.Compare(extOutValue, "On") == 0)
                    {
                        // Sent the value to JCUv2 if this is AdvancedRecording Setting
                        if (m_isAdvRecordSettings)
                        {
                            controlRadioButtonNotspecified001.IsChecked = true;
                            controlRadioButtonOn002.IsChecked = false;
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetExternalOutput1", "Not specified", string.Empty);
                        }
                        else
                        {
                            controlRadioButtonNotspecified001.IsChecked = false;
                            controlRadioButtonOn002.IsChecked = true;
                        }
                    }
                }
            }

            // The second output uses controlRadioButtonNotspecified002 with
            // controlRadioButtonOn003, so the On button number is one higher than the row number.
            // The same offset holds for the first and third rows.
            if (externalOutputList.Count > 1)
            {
                string extOutName = string.Empty;
                string extOutValue = string.Empty;
                LoadExternalOutputValues(externalOutputList[1], ref extOutName, ref extOutValue);

                if (!string.IsNullOrEmpty(extOutValue))
                {
                    controlTextBoxOutput2.Text = extOutName;
                    controlTextBoxOutput2.FontFamily = new FontFamily("meiryo, Yu Gothic UI");

                    if (string.Compare(extOutValue, "Off") == 0)
                    {
                        controlRadioButtonNotspecified002.IsChecked = true;
                        controlRadioButtonOn003.IsChecked = false;
                    }
                    if (string.Compare(extOutValue, "On") == 0)
                    {
                        // Sent the value if JCUv2 if this is AdvancedRecording Setting
                        if (m_isAdvRecordSettings)
                        {
                            controlRadioButtonNotspecified002.IsChecked = true;
                            controlRadioButtonOn003.IsChecked = false;
                            // The command name carries the row number (SetExternalOutput2), while
                            // the sent value is the same "Not specified" keyword as for the first
                            // row.
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetExternalOutput2", "Not specified", string.Empty);
                        }
                        else
                        {
                            controlRadioButtonNotspecified002.IsChecked = false;
                            controlRadioButtonOn003.IsChecked = true;
                        }
                    }
                }
            }

            // The third output row repeats the same steps. Any fourth or later ExternalOutput
            // element is read by no code here.
            if (externalOutputList.Count > 2)
            {
                string extOutName = string.Empty;
                string extOutValue = string.Empty;
                LoadExternalOutputValues(externalOutputList[2], ref extOutName, ref extOutValue);

                if (!string.IsNullOrEmpty(extOutValue))
                {
                    controlTextBoxOutput3.Text = extOutName;
                    controlTextBoxOutput3.FontFamily = new FontFamily("meiryo, Yu Gothic UI");

                    if (string.Compare(extOutValue, "Off") == 0)
                    {
                        controlRadioButtonNotspecified003.IsChecked = true;
                        controlRadioButtonOn004.IsChecked = false;
                    }
                    if (string.Compare(extOutValue, "On") == 0)
                    {
                        // Sent the value if JCUv2 if this is AdvancedRecording Setting
                        if (m_isAdvRecordSettings)
                        {
                            controlRadioButtonNotspecified003.IsChecked = true;
                            controlRadioButtonOn004.IsChecked = false;
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetExternalOutput3", "Not specified", string.Empty);
                        }
                        else
                        {
                            controlRadioButtonNotspecified003.IsChecked = false;
                            controlRadioButtonOn004.IsChecked = true;
                        }
                    }
                }
            }

            // Receives the raw element count, which can be zero or greater than three. Rows are
            // not hidden anywhere else in this method.
            SetExternalOutputVisibilty(externalOutputList.Count);

        }
        #endregion External output

        #region Function for LoadAllValuesInControls
        /// <summary>
        /// Loads all controls with the value.
        /// </summary>
        private void LoadAllValuesInControls(bool isIndividualSettingInImgAdjustmentTabClicked)
        {
            // Both documents are required. If either is null, nothing is loaded, including focus,
            // external outputs and the pan, tilt and zoom speeds.
            if (m_loadDoc != null && m_initDoc != null)
            {
                // These values are read once and passed to the loaders that take parameters. The
                // other loaders read their own values from m_loadDoc.
                string exposureValue = GetValueOfControl("Exposure");
                string compensationValue = GetValueOfControl("Compensation");
                string meteringModeValue = GetValueOfControl("MeteringMode");
                string shutter = GetValueOfControl("Shutter");
                string infraredValue = GetValueOfControl("Infrared");
                string infraredManualValue = GetValueOfControl("InfraredParam");
                string aperture = GetValueOfControl("Aperture");

                // IsChecked is a nullable bool, so this branch runs only for an explicit false.
                // With the tab-level not specified option checked, or in the indeterminate state,
                // no image setting is loaded.
                if (RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked == false)
                {
                    // Aperture, shutter and gain each check themselves that the stored exposure is
                    // "Manual" before touching their sliders.
                    LoadApertureValue();
                    LoadShutterValues();
                    LoadGainControl();

                    LoadExposureValue(GetValueOfControl("Exposure"));
                    // The order matters. LoadCompensationValue reads the shade control selection,
                    // which LoadAdjustmentsValues sets later, so compensation sees the shade
                    // selection left from before this load.
                    LoadCompensationValue(compensationValue);
                    LoadMeteringModeValue(meteringModeValue);
                    LoadTVShutterValues(exposureValue, shutter);
                    LoadAVApertureValues(exposureValue, aperture);
                    // R and B gain sliders are set before LoadWhiteBalanceValue, which may then
                    // disable their grids when the white balance is not manual.
                    LoadRGainControl();
                    LoadBGainControl();
                    LoadWhiteBalanceValue();
                    LoadAdjustmentsValues();
                    LoadInfraredValues(infraredValue, infraredManualValue);
                    LoadDefogValues();
                    // Night mode runs after infrared and exposure. When its stored value matches
                    // no item, it calls the exposure handler, which then sees the exposure
                    // selection made above.
                    LoadNightModeValues(GetValueOfControl("NightMode"));
                    LoadClearIrModeValues();

                    // Loaded values are pushed back only in advanced recording settings and only
                    // after the control reports m_isLoaded. Night mode is sent at once. White
                    // balance is sent at once, or later from the timer when IsM40Series is true
                    // for this group and camera.
                    if (m_isAdvRecordSettings && m_isLoaded)
                    {
                        SendNightModeValue();

                        //M40
                        if (m_videoMngr.IsM40Series(m_ssgId, m_camId))
                        {
                            m_CamSettingsTabsTimer.Start();
                        }
                        else
                        {
                            SendWhiteBalanceValue();
                        }
                    }
                }

                // A refresh triggered by the individual setting option of the image adjustment tab
                // updates only image values. Focus and external outputs keep what the user has on
                // screen.
                if (!isIndividualSettingInImgAdjustmentTabClicked)
                {
                    LoadFocusControl();
                    LoadExternalOutputs();
                }

                // Pan, tilt and zoom speeds come from m_configMgr rather than the XML, and they
                // are loaded only outside advanced recording settings.
                if (!m_isAdvRecordSettings)
                {
                    LoadPTSpeedValue();
                    LoadZoomSpeedValue();
                }
            }
        }
        /// <summary>
        /// Parameterless delegate matching SendWhiteBalanceValue, so the method can be queued with
        /// Dispatcher.BeginInvoke.
        /// </summary>
        delegate void SendWhiteBalanceDelegate();

        /// <summary>
        /// While m_isLoaded is false the timer is not stopped and nothing is sent, so a later tick
        /// can still perform the send. Once loaded, the timer is stopped first so the send is
        /// queued only once.
        /// </summary>
        private void OnCamSettingsTabsTimerElapsed(object sender, EventArgs e)
        {
            if (m_isLoaded)
            {
                m_CamSettingsTabsTimer.Stop();
                SendWhiteBalanceDelegate BeginInvoker = new SendWhiteBalanceDelegate(SendWhiteBalanceValue);
                // BeginInvoke queues the send on the control's dispatcher and returns at once. The
                // combo box and sliders read by SendWhiteBalanceValue belong to that dispatcher's
                // thread.
                this.Dispatcher.BeginInvoke(BeginInvoker);
            }
        }
        /// <summary>
        /// Sent night modes value to JCUv2.
        /// </summary>
        private void SendNightModeValue()
        {
            // Without a selected item there is nothing to send. GetNightModeValue maps the
            // displayed text back to the value passed with "SetNightMode".
            if (controlComboBoxNightMode != null && m_isLoaded && controlComboBoxNightMode.SelectedItem != null)
            {
                string nightModeValue = GetNightModeValue(controlComboBoxNightMode.SelectedItem.ToString());
                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetNightMode", nightModeValue, string.Empty);
            }
        }

        /// <summary>
        /// Sents the whitebalance value to JCUv2.
        /// </summary>
        private void SendWhiteBalanceValue()
        {
            string whiteBalanceValue = string.Empty;

            // SelectedIndex -1 means no item is selected, so nothing is sent. An empty result from
            // GetWhiteBalanceValue also sends nothing.
            if (controlComboBoxWhiteBalance != null && controlComboBoxWhiteBalance.SelectedIndex != -1)
            {
                whiteBalanceValue = GetWhiteBalanceValue(controlComboBoxWhiteBalance.SelectedItem.ToString());
                if (!string.IsNullOrEmpty(whiteBalanceValue))
                {
                    try
                    {
                        // A manual white balance is sent as the two slider values through
                        // SetManualWB, and every other choice is sent as a keyword through
                        // SetWhiteBalance. FindResource throws when the key is missing; the catch
                        // below swallows that and any failure of either send, so a failed send is
                        // not reported.
                        if (string.Compare(controlComboBoxWhiteBalance.SelectedItem.ToString(), System.Windows.Application.Current.FindResource("MsgManual").ToString()) == 0)
                        {
                            //ISO2 send RGain BGain value
                            if (controlSliderRGain.Value != Double.NaN && controlSliderBGain.Value != Double.NaN)
                            {
                                m_camSettingsMngr.SetManualWB(m_ssgId, m_camId, m_recMode, m_recModeId,
                                    controlSliderRGain.Value.ToString(), controlSliderBGain.Value.ToString());
                            }
                        }
                        else
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetWhiteBalance", whiteBalanceValue, string.Empty);
                        }
                    }
                    catch
                    {
                        //do nothing
                    }
                }
            }
        }

        #endregion

        #region Function for GetValueOfControl
        /// <summary>
        /// Gets the value of control from the corresponding xml file.
        /// </summary>
        /// <param name="control"> node name </param>
        /// <returns> node value </returns>
        private string GetValueOfControl(string control)
        {
            // Returns the InnerText, meaning all nested text, of the first element with this name
            // at any depth of m_loadDoc. For example, an element Shutter with text "1/30" gives
            // "1/30". An empty name, a null m_loadDoc and a missing element all give an empty
            // string, so callers cannot tell a missing element from an empty one.
            string controlValue = string.Empty;

            if (!string.IsNullOrEmpty(control))
            {
                if (m_loadDoc == null)
                    return controlValue;

                // The name becomes part of an XPath expression, so it must be a plain element
                // name.
                XmlNode node = m_loadDoc.SelectSingleNode("descendant::" + control);
                if (node != null)
                    controlValue = node.InnerText;
            }

            return controlValue;
        }

        /// <summary>
        /// Gets the value of control from the corresponding xml file.
        /// </summary>
        /// <param name="control"> node name </param>
        /// <param name="doc">xml document</param>
        /// <returns> node value </returns>
        private string GetValueOfControl(string control, XmlDocument doc)
        {
            // Same lookup against any document. Here a null document or an XPath error is caught
            // and also yields an empty string.
            string controlValue = string.Empty;
            if (!string.IsNullOrEmpty(control))
            {
                try
                {
                    XmlNode node = doc.SelectSingleNode("descendant::" + control);
                    if (node != null)
                    {
                        controlValue = node.InnerText;
                    }
                }
                catch
                {
                    // Do nothing.
                }
            }
            return controlValue;
        }
        #endregion

        #region Function for LoadPTSpeedValue
        /// <summary>
        /// Loads the Pan-Tilt Speed value.
        /// </summary>
        private void LoadPTSpeedValue()
        {
            // The stored speed is compared with the value of each radio button, as returned by
            // GetPTSpeedValue, and the first match is checked. An empty or unmatched value leaves
            // the current selection unchanged.
            string ptSpeed = m_configMgr.GetPTSpeed(m_ssgId, m_camId, m_isAdvRecordSettings);
            if (!string.IsNullOrEmpty(ptSpeed))
            {
                if (string.Compare(ptSpeed, GetPTSpeedValue(controlRadioButtonSlow001)) == 0)
                {
                    controlRadioButtonSlow001.IsChecked = true;
                }
                else if (string.Compare(ptSpeed, GetPTSpeedValue(controlRadioButtonNormal)) == 0)
                {
                    controlRadioButtonNormal.IsChecked = true;
                }
                else if (string.Compare(ptSpeed, GetPTSpeedValue(controlRadioButtonFast001)) == 0)
                {
                    controlRadioButtonFast001.IsChecked = true;
                }
            }
        }


        /// <summary>
        /// Loads the Zoom Speed value.
        /// </summary>
        private void LoadZoomSpeedValue()
        {
            // Zoom speed has only slow and fast buttons. Any other stored value, including one for
            // a normal speed, selects nothing.
            string zoomSpeed = m_configMgr.GetZoomSpeed(m_ssgId, m_camId,m_isAdvRecordSettings);
            if (!string.IsNullOrEmpty(zoomSpeed))
            {
                if (string.Compare(zoomSpeed, GetZoomSpeedValue(controlRadioButtonSlow002)) == 0)
                {
                    controlRadioButtonSlow002.IsChecked = true;
                }
                else if (string.Compare(zoomSpeed, GetZoomSpeedValue(controlRadioButtonFast002)) == 0)
                {
                    controlRadioButtonFast002.IsChecked = true;
                }
            }
        }
        #endregion

        #region Function for Exposure Values
        /// <summary>
        /// Loads the Exposure value.
        /// </summary>
        /// <param name="value">Exposure Value from xml file.</param>
        private void LoadExposureValue(string value)
        {
            // GetTranslatedExposureValue turns the stored keyword into the displayed item text
            // before the lookup. When no item has that text, the selection stays as it was.
            string exposureValue = GetTranslatedExposureValue(value);
            if (!string.IsNullOrEmpty(value))
            {
                int index = controlComboBoxExposure.Items.IndexOf(exposureValue);
                if (index != -1)
                {
                    controlComboBoxExposure.SelectedIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the Compensation Value.
        /// </summary>
        /// <param name="value">Compensation Value from the xml file.</param>
        private void LoadCompensationValue(string value)
        {
            // An empty value leaves the compensation combo box untouched.
            if (!string.IsNullOrEmpty(value))
            {
                value = GetTranslatedCompensationValues(value);
                int result;
                // Items show positive steps with a sign, so a parsed value above zero gets a plus.
                // For example, "2" becomes "+2", while "0" and "-1" stay as they are. Text that
                // does not parse is looked up unchanged.
                if (Int32.TryParse(value, out result) && result > 0)
                {
                    value = "+" + value;
                }

                int index = controlComboBoxBacklight.Items.IndexOf(value);
                // The previous index is captured before the selection changes, so the no-change
                // case can be detected below.
                int prevSelectedIndex = controlComboBoxBacklight.SelectedIndex;

                string shadeCtrlSccenario = null;
                if (controlComboBoxCameraShadeCtrl.SelectedItem != null)
                {
                    shadeCtrlSccenario = controlComboBoxCameraShadeCtrl.SelectedItem.ToString();
                }

                // When the shade control shows the localized Auto text, or the value is not an
                // item, the compensation falls back to the "0" item, or to item 0 if there is no
                // "0". A null shade selection counts as not Auto.
                if (!string.Equals(shadeCtrlSccenario, System.Windows.Application.Current.FindResource("MsgAuto").ToString()) && index != -1)
                {
                    controlComboBoxBacklight.SelectedIndex = index; ;
                }
                else
                {
                    index = controlComboBoxBacklight.Items.IndexOf("0");
                    if (index == -1)
                    {
                        controlComboBoxBacklight.SelectedIndex = 0;
                    }
                    else
                    {
                        controlComboBoxBacklight.SelectedIndex = index;
                    }
                }


                // Setting SelectedIndex to its current value raises no SelectionChanged, so the
                // handler is called directly with null arguments to apply its dependent updates
                // anyway.
                if (index == prevSelectedIndex)
                {
                    OnCompensationSelectionChanged(controlComboBoxBacklight, null);
                }
            }
        }
        #endregion

        #region Function for Metering Mode Value
        /// <summary>
        /// Loads the Metering Mode Value.
        /// </summary>
        /// <param name="value">Metering Mode value from the xml file.</param>
        private void LoadMeteringModeValue(string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // If the matching button is already checked, setting IsChecked again raises no
                    // Checked event, so the handler is called directly. Otherwise setting
                    // IsChecked raises the event and the handler runs through it.
                    if (string.Equals(value, GetMeteringModeValue(controlRadioButtonAverage)))
                    {
                        if (controlRadioButtonAverage.IsChecked.GetValueOrDefault())
                        {
                            OnMeteringModeChecked(controlRadioButtonAverage, null);
                        }
                        else
                        {
                            controlRadioButtonAverage.IsChecked = true;
                        }
                        return;
                    }

                    if (string.Equals(value, GetMeteringModeValue(controlRadioButtonSpot)))
                    {
                        if (controlRadioButtonSpot.IsChecked.GetValueOrDefault())
                        {
                            OnMeteringModeChecked(controlRadioButtonSpot, null);
                        }
                        else
                        {
                            controlRadioButtonSpot.IsChecked = true;
                        }
                        return;
                    }

                    // Any non-empty value that matches neither Average nor Spot selects center
                    // weighted.
                    if (controlRadioButtonCenterWeighted.IsChecked.GetValueOrDefault())
                    {
                        OnMeteringModeChecked(controlRadioButtonCenterWeighted, null);
                    }
                    else
                    {
                        controlRadioButtonCenterWeighted.IsChecked = true;
                    }
                }
            }
            catch
            {
                // Do nothing.
            }
        }
        #endregion

        #region Function for Aperture Value
        /// <summary>
        /// Loads the Aperture value.
        /// </summary>
        private void LoadApertureValue()
        {
            // Only a "Manual" exposure loads the fixed aperture. Any other exposure leaves the
            // slider and labels as they are.
            string exposureValue = GetValueOfControl("Exposure");
            if (!string.IsNullOrEmpty(exposureValue) && string.Equals(exposureValue, "Manual"))
            {
                string apertureValue = GetValueOfControl("Aperture");
                if (!string.IsNullOrEmpty(apertureValue))
                {
                    double aperture;
                    // double.TryParse uses the current culture, so the stored number must be
                    // written in that culture's format. A parsed value sets both the slider and
                    // its label.
                    if (double.TryParse(apertureValue, out aperture))
                    {
                        controlSliderFixedAperture.Value = aperture;
                        controlLabelFixedApertureZero.Content = apertureValue;
                        return;
                    }

                    // When the value does not parse, for example "Not specified", only the label
                    // changes, to the Min text under Aperture in m_initDoc. The slider keeps its
                    // position.
                    XmlNode aperNode = m_initDoc.SelectSingleNode("descendant::Aperture");
                    if (aperNode != null)
                    {
                        XmlNode minNode = aperNode.SelectSingleNode("descendant::Min");
                        if (minNode != null && double.TryParse(minNode.InnerText, out aperture))
                        {
                            controlLabelFixedApertureZero.Content = minNode.InnerText;
                            return;
                        }
                    }
                }
                else
                {
                    //When aperture value is null, disabling all Aperture control items.
                    controlSliderFixedAperture.IsEnabled = false;
                    // An empty aperture disables the slider and all of its labels and moves the
                    // slider to its Minimum. No code here re-enables them.
                    controlLabelFixedApertureZero.IsEnabled = false;
                    controlLabelFixedApertureSix.IsEnabled = false;
                    controlLabelFixedApertureThreeSix.IsEnabled = false;
                    controlLabelFixedApertureIris.IsEnabled = false;
                    controlSliderFixedAperture.Value = controlSliderFixedAperture.Minimum;
                }
            }
        }

        /// <summary>
        /// Loads the AVAperture value.
        /// </summary>
        /// <param name="exposure"></param>
        /// <param name="aperture"></param>
        private void LoadAVApertureValues(string exposure, string aperture)
        {

            // Mirrors the fixed aperture loader for the "Auto (Aperture Priority)" exposure, using
            // the AVAperture range from m_initDoc.
            if (!string.IsNullOrEmpty(exposure) && string.Equals(exposure, "Auto (Aperture Priority)"))
            {
                if (!string.IsNullOrEmpty(aperture))
                {
                    double apertToSet;
                    if (Double.TryParse(aperture, out apertToSet))
                    {
                        controlSliderAVAperture.Value = apertToSet;
                        controlLabelAVApertureCurrent.Content = aperture;
                        return;
                    }

                    XmlNode aperNode = m_initDoc.SelectSingleNode("descendant::AVAperture");
                    if (aperNode != null)
                    {
                        XmlNode minNode = aperNode.SelectSingleNode("descendant::Min");
                        if (minNode != null && double.TryParse(minNode.InnerText, out apertToSet))
                        {
                            controlLabelAVApertureCurrent.Content = minNode.InnerText;
                            return;
                        }
                    }
                }
                else
                {
                    //When aperture value is null, disabling all Aperture control items.
                    controlSliderAVAperture.IsEnabled = false;
                    controlLabelAVApertureCurrent.IsEnabled = false;
                    controlLabelAVApertureSix.IsEnabled = false;
                    controlLabelAVApertureThreeSix.IsEnabled = false;
                    controlLabelAVAperture.IsEnabled = false;
                    // Unlike the fixed aperture slider, this one is moved to its Maximum when the
                    // value is empty.
                    controlSliderAVAperture.Value = controlSliderAVAperture.Maximum;
                }
            }
        }
        #endregion

        #region Function for WhiteBalance Value
        /// <summary>
        /// Loads the White Balance values.
        /// </summary>
        private void LoadWhiteBalanceValue()
        {
            // The localized Manual text is fetched up front because the check below compares it
            // with the displayed selection, not with the stored keyword.
            string whiteBalValue = GetValueOfControl("WhiteBalance");
            string manualWhiteBalance = System.Windows.Application.Current.FindResource("MsgManual").ToString();
            if (!string.IsNullOrEmpty(whiteBalValue))
            {
                whiteBalValue = GetTranslatedWhiteBalanceValue(whiteBalValue);
                int index = controlComboBoxWhiteBalance.Items.IndexOf(whiteBalValue);
                if (index != -1)
                {
                    // m_whiteBalanceCurrentIndex records the loaded position only when a match is
                    // found. An unmatched value leaves both the index and the selection unchanged.
                    m_whiteBalanceCurrentIndex = index;
                    controlComboBoxWhiteBalance.SelectedIndex = index;
                    controlComboBoxWhiteBalance.IsEnabled = true;
                }

            }

            // A non-manual selection disables the R and B gain grids and the one-shot white
            // balance button. This method only ever disables them, so with a manual or missing
            // selection they keep their previous state.
            if (controlComboBoxWhiteBalance.SelectedItem != null &&
                !string.Equals(controlComboBoxWhiteBalance.SelectedItem.ToString(), manualWhiteBalance))
            {
                controlGridRGain.IsEnabled = false;
                controlGridBGain.IsEnabled = false;
                controlButtonOneShotWB.IsEnabled = false;
            }
        }
        #endregion

        #region Functions for Shutter Values
        /// <summary>
        /// Loads the Shutter values From the Init Xml.
        /// </summary>
        private void LoadShutterValues()
        {
            // Only a "Manual" exposure positions the fixed shutter slider. The slider value is an
            // index into the list of allowed shutter values returned by GetControlValues.
            string exposureValue = GetValueOfControl("Exposure");
            if (!string.IsNullOrEmpty(exposureValue) && string.Equals(exposureValue, "Manual"))
            {
                Collection<string> shutterList = GetControlValues("Shutter");
                if (shutterList.Count > 0)
                {
                    string shutterCurSettings = GetValueOfControl("Shutter");
                    // A stored "1/30" is reduced to "30" before conversion, so the lookup sees the
                    // same form as the list entries.
                    if (shutterCurSettings.StartsWith("1/"))
                    {
                        shutterCurSettings = shutterCurSettings.Substring("1/".Length);
                    }
                    string converted = ConvertShutterValues(shutterCurSettings);

                    controlLabelFixedShutterCurrent.Content = ConvertShutterValuesUI(shutterCurSettings);

                    // The converted form is tried first. If it is missing, the raw text is tried,
                    // and if both are missing IndexOf gives -1, which the slider, as a RangeBase,
                    // coerces into its range.
                    int indexFound = shutterList.IndexOf(converted);

                    if (indexFound >= 0)
                    {
                        controlSliderFixedShutter.Value = indexFound;
                        controlLabelFixedShutterCurrent.Content = ConvertShutterValuesUI(shutterCurSettings);
                    }
                    else
                    {
                        controlSliderFixedShutter.Value = shutterList.IndexOf(shutterCurSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the TV Shutter values from the init xml.
        /// </summary>
        /// <param name="exposure">Exposure</param>
        /// <param name="tvShutter">TV Shutter</param>
        private void LoadTVShutterValues(string exposure, string tvShutter)
        {
            // The list is fetched first because an empty list is one of the conditions that skips
            // the whole load.
            Collection<string> tvShutterList = GetControlValues("TVShutter");

            //If TV-Shutter value is "Auto (Shutter Priority)"
            if (!string.IsNullOrEmpty(exposure) && !string.IsNullOrEmpty(tvShutter) &&
                string.Equals(exposure, "Auto (Shutter Priority)") && tvShutterList.Count > 0)
            {
                if (tvShutter.StartsWith("1/"))
                {
                    tvShutter = tvShutter.Substring("1/".Length);
                }

                string converted = ConvertShutterValues(tvShutter);
                controlLabelTVShutterCurrent.Content = ConvertShutterValuesUI(tvShutter);

                int indexFound = tvShutterList.IndexOf(converted);
                if (indexFound >= 0)
                {
                    // Assigning an unchanged Value raises no ValueChanged, so the handler is
                    // called directly to keep dependent controls in step.
                    if (controlSliderTVShutter.Value == indexFound)
                    {
                        OnTVShutterValueChanged(controlSliderTVShutter, null);
                    }
                    else
                    {
                        controlSliderTVShutter.Value = indexFound;
                    }
                    controlLabelTVShutterCurrent.Content = ConvertShutterValuesUI(tvShutter);
                }
                else
                {
                    // An unknown shutter value falls back to the first list entry, both on the
                    // slider and, as raw list text, on the label.
                    if (controlSliderTVShutter.Value == 0)
                    {
                        OnTVShutterValueChanged(controlSliderTVShutter, null);
                    }
                    else
                    {
                        controlSliderTVShutter.Value = 0;
                    }
                    controlLabelTVShutterCurrent.Content = tvShutterList[0];
                }
            }
        }
        #endregion

        #region Function for Gain control
        /// <summary>
        /// Loads the Gain control.
        /// </summary>
        private void LoadGainControl()
        {
            // Same pattern as the fixed aperture for a "Manual" exposure: a parsed gain sets the
            // slider and label, and otherwise the label shows the Min under Gain in m_initDoc.
            // Here an empty gain changes nothing.
            string exposureValue = GetValueOfControl("Exposure");

            if (!string.IsNullOrEmpty(exposureValue) && string.Equals(exposureValue, "Manual"))
            {
                string gainValue = GetValueOfControl("Gain");
                if (!string.IsNullOrEmpty(gainValue))
                {
                    double gain;
                    if (double.TryParse(gainValue, out gain))
                    {
                        controlSliderFixedGain.Value = gain;
                        controlLabelFixedGainCurrentZero.Content = gainValue;
                        return;
                    }

                    XmlNode gainNode = m_initDoc.SelectSingleNode("descendant::Gain");
                    if (gainNode != null)
                    {
                        XmlNode minNode = gainNode.SelectSingleNode("descendant::Min");
                        if (minNode != null && double.TryParse(minNode.InnerText, out gain))
                        {
                            controlLabelFixedGainCurrentZero.Content = minNode.InnerText;
                            return;
                        }
                    }
                }
            }
        }
        #endregion

        #region Function for Adjustments
        /// <summary>
        /// Loads the Shade Control Value.
        /// </summary>
        private void LoadAdjustmentsValues()
        {
            // The stored keyword is translated to display text before the lookup.
            string value = GetValueOfControl("ShadeControl");
            if (!string.IsNullOrEmpty(value))
            {
                value = GetTranslatedAdjustmentValue(value);
                // The stored previous value is taken from the current selection, even when the
                // stored value matched no item; with no selection it is left unchanged.
                int index = controlComboBoxCameraShadeCtrl.Items.IndexOf(value);
                if (index != -1)
                {
                    controlComboBoxCameraShadeCtrl.SelectedIndex = index;
                }

                if (controlComboBoxCameraShadeCtrl.SelectedItem != null)
                {
                    // m_prevShadeControlValue keeps the keyword form that GetShadeControlValue
                    // maps back from the displayed item, not the displayed text.
                    m_prevShadeControlValue = GetShadeControlValue(controlComboBoxCameraShadeCtrl.SelectedItem.ToString());
                }
            }
        }

        private void LoadDefogValues()
        {
            // Unlike shade control, an unmatched defog value selects item 0, and the previous
            // value is then taken from that selection through GetDefogControlValue.
            string defogValue = GetValueOfControl("DefogControl");
            if (!string.IsNullOrEmpty(defogValue))
            {
                defogValue = GetTranslatedAdjustmentValue(defogValue);
                int index = ComboBoxDefogControlInCameraSettingsTabs.Items.IndexOf(defogValue);
                if (index != -1)
                {
                    this.ComboBoxDefogControlInCameraSettingsTabs.SelectedIndex = index;
                }
                else
                {
                    this.ComboBoxDefogControlInCameraSettingsTabs.SelectedIndex = 0;
                }

                m_prevDefogControlValue = GetDefogControlValue(ComboBoxDefogControlInCameraSettingsTabs.SelectedItem.ToString());
            }
        }


        private void LoadClearIrModeValues()
        {
            // An unmatched clear IR mode selects item 0. An empty value leaves the combo box
            // untouched.
            string clearIRModeValue = GetValueOfControl("ClearIrMode");
            if (!string.IsNullOrEmpty(clearIRModeValue))
            {
                clearIRModeValue = GetTranslatedClearIrModeValue(clearIRModeValue);
                int index = ComboBoxClearIrModeInCameraSettingsTabs.Items.IndexOf(clearIRModeValue);
                if (index != -1)
                {
                    this.ComboBoxClearIrModeInCameraSettingsTabs.SelectedIndex = index;
                }
                else
                {
                    this.ComboBoxClearIrModeInCameraSettingsTabs.SelectedIndex = 0;
                }
            }
        }


        /// <summary>
        /// Maps the three shared keywords "Not specified", "Off" and "Auto" to their localized
        /// resource texts and returns any other value unchanged. FindResource throws when a key is
        /// missing.
        /// </summary>
        private string GetTranslatedAdjustmentValue(string value)
        {
            string adjValue = value;
            if (string.Compare(value, "Not specified") == 0)
            {
                adjValue = System.Windows.Application.Current.FindResource("MsgNotSpecified").ToString();
            }
            else if (string.Compare(value, "Off") == 0)
            {
                adjValue = System.Windows.Application.Current.FindResource("controlComboBoxOff").ToString();
            }
            else if (string.Compare(value, "Auto") == 0)
            {
                adjValue = System.Windows.Application.Current.FindResource("MsgAuto").ToString();
            }
            return adjValue;
        }

        /// <summary>
        /// Same mapping as the adjustment values, but with "On" in place of "Auto".
        /// </summary>
        private string GetTranslatedClearIrModeValue(string value)
        {
            string clearIrValue = value;
            if (string.Compare(value, "Not specified") == 0)
            {
                clearIrValue = System.Windows.Application.Current.FindResource("MsgNotSpecified").ToString();
            }
            else if (string.Compare(value, "Off") == 0)
            {
                clearIrValue = System.Windows.Application.Current.FindResource("controlComboBoxOff").ToString();
            }
            else if (string.Compare(value, "On") == 0)
            {
                clearIrValue = System.Windows.Application.Current.FindResource("controlComboBoxOn").ToString();
            }
            return clearIrValue;
        }


        #endregion

        #region Function for infrared
        /// <summary>
        /// Loads the Infrared values.
        /// </summary>
        /// <param name="value">Infrared value from the Xml file.</param>
        /// <param name="infraredManualValue">Infrared Manual value from the Xml file.</param>
        private void LoadInfraredValues(string value, string infraredManualValue)
        {
            // A manual infrared parameter of "Not specified" is stored as "1".
            if (string.Equals(infraredManualValue, "Not specified"))
            {
                infraredManualValue = "1";
            }

            if (!string.IsNullOrEmpty(value))
            {
                value = GetTranslatedInfraredValue(value);
                int index = ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(value);
                if (index != -1)
                {
                    // m_infraredCurrentIndex changes only on a match, but m_prevInfraredValue
                    // takes the translated text even when no item matched. Both previous values
                    // are set only when the infrared value is non-empty.
                    m_infraredCurrentIndex = index;
                    ComboBoxInfraredInCamSettingsTabs.SelectedIndex = index;
                }

                m_prevInfraredValue = value;
                m_currentInfraredParamValue = infraredManualValue;
            }
        }

        /// <summary>
        /// Translates "Not specified", "Off" and "Day/Night Operation" to display text. Any other
        /// value is returned unchanged.
        /// </summary>
        private string GetTranslatedInfraredValue(string value)
        {
            string infraredValue = value;
            if (string.Compare(value, "Not specified") == 0)
            {
                infraredValue = System.Windows.Application.Current.FindResource("MsgNotSpecified").ToString();
            }
            else if (string.Compare(value, "Off") == 0)
            {
                infraredValue = System.Windows.Application.Current.FindResource("controlComboBoxOff").ToString();
            }
            else if (string.Compare(value, "Day/Night Operation") == 0)
            {
                infraredValue = System.Windows.Application.Current.FindResource("stringInfraredSettingsDayNightOperation").ToString();
            }
            return infraredValue;
        }

        /// <summary>
        /// Loads the Night mode values.
        /// </summary>
        /// <param name="value"></param>
        private void LoadNightModeValues(string value)
        {
            // An empty night mode value changes nothing.
            if (!string.IsNullOrEmpty(value))
            {
                value = GetTranslatedNightModeValue(value);
                int index = controlComboBoxNightMode.Items.IndexOf(value);
                if (index != -1)
                {
                    string clearIrMode = GetValueOfControl("ClearIrMode");
                    bool status = false;
                    // Outside an update from UpdateCameraSettingsTabsUI, the stored night mode is
                    // always applied. During such an update it is applied only when the stored
                    // ClearIrMode is missing or exactly "Off", so a clear IR mode of "On" keeps
                    // the current night mode selection.
                    if (!m_isFromUpdateCameraSettingsTabsUI)
                    {
                        status = true;
                    }
                    else if (string.IsNullOrEmpty(clearIrMode))
                    {
                        status = true;
                    }
                    else if (!string.IsNullOrEmpty(clearIrMode))
                    {
                        if(string.Equals(clearIrMode,"Off"))
                        status = true;
                    }

                    if (status)
                    {
                        m_nightModeCurrentIndex = index;
                        controlComboBoxNightMode.SelectedIndex = index;
                    }
                }
                else
                {
                    // If Night mode value is null, applying the values from exposure
                    OnExposureSelectionChanged(controlComboBoxExposure, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Return if R and B Gsin enabled or not
        /// </summary>
        public bool GetRGainBGainEnabledStatus()
        {
            // Returns true only when the white balance group is enabled and at least one of the R
            // or B gain sliders is enabled.
            if (!controlGroupBoxWhiteBalance.IsEnabled || 
                (!controlSliderBGain.IsEnabled && !controlSliderRGain.IsEnabled))
            {
                return false;
            }
            return true;
        }
        #region Function for RGain Control
        /// <summary>
        /// Loads the RGain Control.
        /// </summary>
        private void LoadRGainControl()
        {
            // "Not specified" and empty values leave the slider and m_rGainValue unchanged.
            string rGainValue = GetValueOfControl("RGain");
            if (!string.IsNullOrEmpty(rGainValue) && !string.Equals(rGainValue, "Not specified"))
            {
                Double WBValue;
                // The parse result is not checked. Text that does not parse leaves WBValue at 0,
                // which is then used like a real value.
                Double.TryParse(rGainValue, out WBValue);

                controlSliderRGain.Value = WBValue;
                // The int cast truncates toward zero, so 12.7 is stored as 12 while the slider
                // keeps 12.7.
                m_rGainValue = (int)WBValue;
            }
        }
        #endregion

        #region Function for BGain Control
        /// <summary>
        /// Loads the BGain Control.
        /// </summary>
        private void LoadBGainControl()
        {
            // Same steps as the R gain, storing the truncated value in m_bGainValue.
            string bGainValue = GetValueOfControl("BGain");
            if (!string.IsNullOrEmpty(bGainValue) && !string.Equals(bGainValue, "Not specified"))
            {
                Double WBValue;
                Double.TryParse(bGainValue, out WBValue);

                controlSliderBGain.Value = WBValue;
                m_bGainValue = (int)WBValue;
            }
        }
        #endregion

        #region Function for Focus Control
        /// <summary>
        /// Loads the Focus Control.
        /// </summary>
        private void LoadFocusControl()
        {
            // Matching is exact and case sensitive against four keywords. Any other non-empty
            // value checks the not specified button.
            string focusValue = GetValueOfControl("Focus");
            if (!string.IsNullOrEmpty(focusValue))
            {
                if (string.Equals(focusValue, "Auto"))
                {
                    controlRadioButtonAuto.IsChecked = true;
                }
                else if (string.Equals(focusValue, "Auto (for domes)"))
                {
                    controlRadioButtonAutoForDomes.IsChecked = true;
                }
                else if (string.Equals(focusValue, "Fixed at infinity"))
                {
                    controlRadioButtonFixedAtInfinity.IsChecked = true;
                }
                else if (string.Equals(focusValue, "Manual"))
                {
                    controlRadioButtonManual.IsChecked = true;
                    // With Manual focus, the one-shot autofocus button is enabled only when
                    // m_camSettingsMngr reports a manual focus value.
                    if (m_camSettingsMngr.HasManualFocusValue())
                    {
                        controlButtonOneShotAF.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonOneShotAF.IsEnabled = false;
                    }
                }
                else
                {
                    controlRadioButtonNotSpecified.IsChecked = true;
                }
            }
            else
            {
                // If Focus value is null, apply given default values.
                if (controlRadioButtonNotSpecified.Visibility == Visibility.Visible)
                {
                    controlRadioButtonNotSpecified.IsChecked = true;
                }
                else
                {
                    controlRadioButtonAuto.IsChecked = true;
                }
            }
        }
        #endregion

        #region Functions for ExternalOutput Control
        /// <summary>
        /// Reads the saved state of the three outputs from m_loadDoc, whose elements are named
        /// ExternalOutput1 to ExternalOutput3. These are not the ExternalOutput definitions of
        /// m_initDoc.
        /// </summary>
        private void LoadExternalOutputs()
        {
            try
            {
                XmlNode node = m_loadDoc.SelectSingleNode("descendant::ExternalOutput1");
                if (node != null && !string.IsNullOrEmpty(node.InnerText))
                {
                    // "Off" and "Not specified" both show as not specified, "On" shows as On, and
                    // any other text leaves the pair unchanged. A null m_loadDoc throws here and
                    // is swallowed by the catch, so no output is set.
                    if (string.Compare(node.InnerText, "Off") == 0 ||
                        string.Compare(node.InnerText, "Not specified") == 0)
                    {
                        controlRadioButtonNotspecified001.IsChecked = true;
                        controlRadioButtonOn002.IsChecked = false;

                    }
                    else if (string.Compare(node.InnerText, "On") == 0)
                    {
                        controlRadioButtonNotspecified001.IsChecked = false;
                        controlRadioButtonOn002.IsChecked = true;
                    }
                }

                // The second and third outputs use the same On button numbering offset as
                // InitExternalOutputs.
                XmlNode node1 = m_loadDoc.SelectSingleNode("descendant::ExternalOutput2");
                if (node1 != null && !string.IsNullOrEmpty(node1.InnerText))
                {
                    if (string.Compare(node1.InnerText, "Off") == 0 ||
                        string.Compare(node1.InnerText, "Not specified") == 0)
                    {
                        controlRadioButtonNotspecified002.IsChecked = true;
                        controlRadioButtonOn003.IsChecked = false;
                    }
                    else if (string.Compare(node1.InnerText, "On") == 0)
                    {
                        controlRadioButtonNotspecified002.IsChecked = false;
                        controlRadioButtonOn003.IsChecked = true;
                    }
                }

                XmlNode node2 = m_loadDoc.SelectSingleNode("descendant::ExternalOutput3");

                if (node2 != null && !string.IsNullOrEmpty(node2.InnerText))
                {
                    if (string.Compare(node2.InnerText, "Off") == 0 ||
                        string.Compare(node2.InnerText, "Not specified") == 0)
                    {
                        controlRadioButtonNotspecified003.IsChecked = true;
                        controlRadioButtonOn004.IsChecked = false;
                    }
                    else if (string.Compare(node2.InnerText, "On") == 0)
                    {
                        controlRadioButtonNotspecified003.IsChecked = false;
                        controlRadioButtonOn004.IsChecked = true;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Loads the External Outputs text
        /// </summary>
        /// <param name="extOutNode">External Outputs node content.</param>
        /// <param name="extName">External Outputs name.</param>
        private void LoadExternalOutputValues(XmlNode extOutNode, ref string extName, ref string extValue)
        {
            // The method fills extName and extValue only when both are empty on entry and the node
            // is not null. Otherwise it leaves both untouched.
            if (extOutNode != null && string.IsNullOrEmpty(extName) && string.IsNullOrEmpty(extValue))
            {
                XmlNode node = null;
                /* make it default English: since in 1.0 all input and output terminal names are in English */
                string extLang = "en";
                System.Globalization.CultureInfo cultureInfoEn = new System.Globalization.CultureInfo("en-US");

                // This compares full culture names, so only an exact en-US UI culture takes the
                // ExtOutputName branch directly. Other English cultures go through the language
                // attribute check.
                if (string.Compare(Thread.CurrentThread.CurrentUICulture.ToString(), cultureInfoEn.ToString()) == 0)
                {
                    node = extOutNode.SelectSingleNode("descendant::ExtOutputName");
                    extName = node.InnerText;
                }
                else
                {
                    // GetLang reads the ExtOutputNameLang value of the node. For example, with a
                    // ja-JP UI culture and no attribute, "ja" matches and ExtOutputNameJap is
                    // used, while with fr-FR the name falls back to ExtOutputName.
                    extLang = GetLang(extOutNode, "ExtOutputNameLang");

                    /* if lang attribute is not defined default is Japanese */
                    if (string.IsNullOrEmpty(extLang))
                        /* since all names are currently in JAPANESE */
                        extLang = "ja";

                    if (string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, extLang) == 0)
                    {
                        node = extOutNode.SelectSingleNode("descendant::ExtOutputNameJap");
                        extName = node.InnerText;
                    }

                    // The fallback also covers an ExtOutputNameJap element that has empty text.
                    if (string.IsNullOrEmpty(extName))
                    {
                        node = extOutNode.SelectSingleNode("descendant::ExtOutputName");
                        extName = node.InnerText;
                    }
                }

                // extValue stays empty when ExtOutputValue is missing, and callers then skip the
                // row.
                XmlNode extOutFlag = extOutNode.SelectSingleNode("descendant::ExtOutputValue");
                if (extOutFlag != null)
                {
                    extValue = extOutFlag.InnerText;
                }
            }
        }
        #endregion

        #region Callbacks for Stop in Focus Control.
        /// <summary>
        /// Performs Focus Stop Action.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event Argument.</param>
        private void OnStopCommand(object sender, RoutedEventArgs e)
        {
            // The stop command is sent only after the control reports m_isLoaded.
            if (m_isLoaded)
            {
                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId,
                    "AdjustFocusManuallyStop", "Stop", string.Empty);
            }
        }

        #region Functions for Manual Focus
        /// <summary>
        /// On Far Click.
        /// </summary>
        /// <param name="sender">Sender Object.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnFarClick(object sender, EventArgs e)
        {
            // Far, near and one-shot autofocus send their command through SetCommandString with
            // true as the final argument, without the m_isLoaded check used by stop.
            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "AdjustFocusManuallyFar", true);
        }

        /// <summary>
        /// On Near Click.
        /// </summary>
        /// <param name="sender">Sender Object.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnNearClick(object sender, EventArgs e)
        {
            // Sends the near focus command through the same SetCommandString call as far.
            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "AdjustFocusManuallyNear", true);
        }

        /// <summary>
        /// On OneShot AF Click.
        /// </summary>
        /// <param name="sender">Sender Object.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnOneShotAFClick(object sender, EventArgs e)
        {
            // Sends the one-shot autofocus command the same way as far and near.
            m_camSettingsMngr.SetCommandString(m_ssgId, m_camId, m_recMode, m_recModeId, "AdjustFocusManuallyOneShotAF", true);
        }
        #endregion
        #endregion
    }
}
