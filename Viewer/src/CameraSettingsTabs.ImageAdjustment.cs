/*
 * Converts between the localized text shown in the image-adjustment combo boxes and the fixed
 * English setting names sent to the camera, and reacts to user changes on those combo boxes, radio
 * buttons and sliders. Most handlers turn the selected text into a canonical value through a
 * Get*Value helper and pass it to SetCameraSettingsValue or m_camSettingsMngr together with
 * m_ssgId, m_camId, m_recMode and m_recModeId, but only once m_isLoaded is set. Shared fields hold
 * each control's previous value, which decides between a full set command and a "Param" command,
 * plus saved indices and gain values that let a locked combo box or slider be restored later.
 * Several controls lock each other: shading and defog enable one another, clear IR mode locks
 * white balance, night mode and infrared, night mode locks white balance, and shading Auto locks
 * backlight compensation. Slider handlers update their labels on every move but send to the camera
 * only when OnDragCompleted replays them with the final value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for CameraSettingsTabs.xaml
    /// </summary>
    public sealed partial class CameraSettingsTabs : TabControl
    {
        /// <summary>
        /// This method will get the Translated WhiteBalance Value
        /// </summary>
        private string GetTranslatedWhiteBalanceValue(string value)
        {
            // The result starts as the localized Auto text, so a value that matches none of the
            // checks below, including null, is shown as Auto. For example "Sodium Lamp" returns
            // the stringConstantSodiumLamp resource text, while an unlisted value such as
            // "Tungsten" returns the MsgAuto text.
            string controlComboBoxAuto = Application.Current.FindResource("MsgAuto").ToString();

            // string.Compare with two arguments is case-sensitive, so "auto" does not match "Auto"
            // and falls through to the default. Each check is a separate if rather than else-if,
            // and because the literals all differ, at most one of them can match.
            if (string.Compare(value, "Not specified") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("MsgNotSpecified").ToString();
            }

            if (string.Compare(value, "Auto") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("MsgAuto").ToString();
            }

            if (string.Compare(value, "Daylight Fluorescent") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantDaylightFluorescent").ToString();
            }

            if (string.Compare(value, "White Fluorescent") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantWhiteFluorescent").ToString();
            }

            if (string.Compare(value, "Warm Fluorescent") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantWarmFluorescent").ToString();
            }

            if (string.Compare(value, "Mercury Lamp") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantMercuryLamp").ToString();
            }

            if (string.Compare(value, "Sodium Lamp") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantSodiumLamp").ToString();
            }

            if (string.Compare(value, "Halogen Lamp") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantHalogenLamp").ToString();
            }

            if (string.Compare(value, "Manual") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("MsgManual").ToString();
            }

            if (string.Compare(value, "Fluorescent") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantFluorescent").ToString();
            }

            // The comparison is on the whole string, so "Fluorescent H" and "Fluorescent" above
            // never both match the same input.
            if (string.Compare(value, "Fluorescent H") == 0)
            {
                controlComboBoxAuto = Application.Current.FindResource("stringConstantFluorescentH").ToString();
            }

            return controlComboBoxAuto;
        }
        /// <summary>
        /// this method will get whitebalancevalue
        /// </summary>
        private string GetWhiteBalanceValue(string value)
        {
            // Reverse of GetTranslatedWhiteBalanceValue: localized text in, canonical camera name
            // out, with "Auto" returned for any text that matches no resource.
            string whiteBalanceValue = "Auto";

            // Only these first three checks form an else-if chain; the checks after it are
            // independent ifs, so if a later resource happens to hold the same text as an earlier
            // one, the later assignment decides the result.
            if (string.Compare(value, Application.Current.FindResource("MsgNotSpecified").ToString()) == 0)
            {
                whiteBalanceValue = "Not specified";
            }
            else if (string.Compare(value, Application.Current.FindResource("MsgManual").ToString()) == 0)
            {
                whiteBalanceValue = "Manual";
            }
            else if (string.Compare(value, Application.Current.FindResource("MsgAuto").ToString()) == 0)
            {
                whiteBalanceValue = "Auto";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantDaylightFluorescent").ToString()) == 0)
            {
                whiteBalanceValue = "Daylight Fluorescent";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantWhiteFluorescent").ToString()) == 0)
            {
                whiteBalanceValue = "White Fluorescent";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantWarmFluorescent").ToString()) == 0)
            {
                whiteBalanceValue = "Warm Fluorescent";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantMercuryLamp").ToString()) == 0)
            {
                whiteBalanceValue = "Mercury Lamp";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantSodiumLamp").ToString()) == 0)
            {
                whiteBalanceValue = "Sodium Lamp";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantHalogenLamp").ToString()) == 0)
            {
                whiteBalanceValue = "Halogen Lamp";
            }

            // Text matching either MsgManual or stringConstantManual maps to the same "Manual"
            // name, so both localized labels send the same value to the camera.
            if (string.Compare(value, Application.Current.FindResource("stringConstantManual").ToString()) == 0)
            {
                whiteBalanceValue = "Manual";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantFluorescent").ToString()) == 0)
            {
                whiteBalanceValue = "Fluorescent";
            }

            if (string.Compare(value, Application.Current.FindResource("stringConstantFluorescentH").ToString()) == 0)
            {
                whiteBalanceValue = "Fluorescent H";
            }

            return whiteBalanceValue;
        }

        /// <summary>
        /// this methos will get the MaskControlValue 
        /// </summary>
        private string GetShadeControlValue(string value)
        {
            // Text that matches none of the three resources is returned unchanged. The localized
            // MsgNotSupported text is not translated here, which is why
            // OnCamShadeControlSelectionChanged compares the result against that resource rather
            // than against a literal.
            string translatedValue = value;
            if (string.Equals(value, Application.Current.FindResource("MsgNotSpecified").ToString()))
            {
                translatedValue = "Not specified";
            }
            else if (string.Equals(value, Application.Current.FindResource("MsgAuto").ToString()))
            {
                translatedValue = "Auto";
            }
            else if (string.Equals(value, Application.Current.FindResource("controlComboBoxOff").ToString()))
            {
                translatedValue = "Off";
            }
            return translatedValue;
        }

        /// <summary>
        /// this methos will get Infrared Value
        /// </summary>
        private string GetInfraredValue(string value)
        {
            // As with shading, unmatched text, including the localized MsgNotSupported text,
            // passes through unchanged; OnInfraredSelectionChanged relies on this when it compares
            // the result to the resource.
            string translatedValue = value;
            if (string.Equals(value, Application.Current.FindResource("MsgNotSpecified").ToString()))
            {
                translatedValue = "Not specified";
            }
            else if (string.Equals(value, Application.Current.FindResource("controlComboBoxOff").ToString()))
            {
                translatedValue = "Off";
            }
            else if (string.Equals(value, Application.Current.FindResource("stringInfraredSettingsDayNightOperation").ToString()))
            {
                translatedValue = "Day/Night Operation";
            }
            return translatedValue;
        }

        /// <summary>
        /// this methos will get the DefogControl Value
        /// </summary>
        private string GetDefogControlValue(string value)
        {
            // Unlike the shading and infrared helpers, this one also maps MsgNotSupported to the
            // literal "Not supported", so OnCamDefogControlSelectionChanged can compare against
            // that literal.
            string translatedValue = value;
            if (string.Equals(value, Application.Current.FindResource("MsgNotSpecified").ToString()))
            {
                translatedValue = "Not specified";
            }
            else if (string.Equals(value, Application.Current.FindResource("MsgAuto").ToString()))
            {
                translatedValue = "Auto";
            }
            else if (string.Equals(value, Application.Current.FindResource("controlComboBoxOff").ToString()))
            {
                translatedValue = "Off";
            }
            else if (string.Equals(value, Application.Current.FindResource("MsgNotSupported").ToString()))
            {
                translatedValue = "Not supported";
            }
            return translatedValue;
        }

        /// <summary>
        /// This method will GetClearMode Value
        /// </summary>
        private string GetClearIrModeValue(string value)
        {
            // Maps Not specified, Off, On and Not supported to their canonical names; any other
            // text is returned unchanged.
            string translatedValue = value;
            if (string.Equals(value, Application.Current.FindResource("MsgNotSpecified").ToString()))
            {
                translatedValue = "Not specified";
            }
            else if (string.Equals(value, Application.Current.FindResource("controlComboBoxOff").ToString()))
            {
                translatedValue = "Off";
            }
            else if (string.Equals(value, Application.Current.FindResource("controlComboBoxOn").ToString()))
            {
                translatedValue = "On";
            }
            else if (string.Equals(value, Application.Current.FindResource("MsgNotSupported").ToString()))
            {
                translatedValue = "Not supported";
            }
            return translatedValue;
        }
        /// <summary>
        /// This mwtjod will handle events when Camera Compensation Slection Is Changed
        /// </summary>
        private void OnCompensationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;

            if (cbo != null)
            {
                // Selections made before the tab finishes loading are ignored entirely: nothing is
                // sent and the shading options are not recomputed.
                if (m_isLoaded)
                {
                    if (cbo.SelectedItem != null)
                    {
                        // The leading plus sign is stripped before sending, so if
                        // GetCompensationValues returns "+1" the camera receives "1"; a minus sign
                        // is left in place.
                        string compenstation = GetCompensationValues(cbo.SelectedItem.ToString());
                        compenstation = compenstation.Replace("+", string.Empty);
                        // This call passes m_isUpdatingExposure as an extra argument, as do the
                        // metering mode and AV/TV exposure calls, unlike most other settings in
                        // this file.
                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetCompensation", compenstation, string.Empty, m_isUpdatingExposure);

                        // When shading Auto is supported, the available shading options are
                        // recomputed from the current exposure selection after every compensation
                        // change.
                        if (m_isCamShadeAutoSupported && (controlComboBoxExposure.SelectedItem != null))
                        {
                            string exposureValue = controlComboBoxExposure.SelectedItem.ToString();
                            string translatedExposureValue = GetExposureValue(exposureValue);
                            UpdateAvailableCamShadeOptions(translatedExposureValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This method will handle Events When Camera Shading Control Is Selected
        /// </summary>
        private void OnCamShadeControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections raised while m_isAdjustingControlWidth is set, or before initialization,
            // are ignored entirely, including the defog enable state below.
            if (m_isInitialized && !m_isAdjustingControlWidth)
            {
                if (controlComboBoxCameraShadeCtrl.SelectedItem != null)
                {
                    string value = GetShadeControlValue(controlComboBoxCameraShadeCtrl.SelectedItem.ToString());
                    // The localized not-supported text is compared here because
                    // GetShadeControlValue passes it through untranslated.
                    if (!string.Equals(value, Application.Current.FindResource("MsgNotSupported").ToString()))
                    {
                        if (m_isLoaded)
                        {
                            // A full "SetShadeControl" is sent when the new or the previous value
                            // is Off or Auto, or when no full set has been sent yet; moving
                            // between two other values sends only "SetShadeControlParam". For
                            // example Auto to a level sends a full set, but one level to another
                            // sends the Param command.
                            if (string.Equals(value, "Off") || string.Equals(value, "Auto") || string.Equals(m_prevShadeControlValue, "Off") || string.Equals(m_prevShadeControlValue, "Auto") || !m_isCamShadeCtrlSet)
                            {
                                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetShadeControl", value, string.Empty);
                                // After the first full set, this flag lets later changes between
                                // two non-Off, non-Auto values use the lighter Param command.
                                m_isCamShadeCtrlSet = true;
                            }
                            else
                            {
                                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetShadeControlParam", value, string.Empty);
                            }
                        }

                        // This runs before m_prevShadeControlValue is updated below, because
                        // SetCompensationForShadeControl needs the previous value to detect
                        // leaving Auto.
                        if (m_isCamShadeAutoSupported)
                        {
                            SetCompensationForShadeControl(value);
                        }

                        // Exposure options are refreshed even when the tab is not yet loaded, so
                        // they stay in step with shading during initialization.
                        UpdateAvailableExposureOptions();
                    }

                    // The previous value is stored even when the selection is not supported or
                    // nothing was sent; the localized not-supported text then counts as neither
                    // Off nor Not specified and disables defog.
                    m_prevShadeControlValue = value;

                    // Defog is only available while shading control is off or not specified
                    if (m_prevShadeControlValue == "Off" || m_prevShadeControlValue == "Not specified")
                    {
                        ComboBoxDefogControlInCameraSettingsTabs.IsEnabled = true;
                    }
                    else
                    {
                        ComboBoxDefogControlInCameraSettingsTabs.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// This method will handle Events When Camera Defog Control Is Selected
        /// </summary>
        private void OnCamDefogControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard as the shading handler: nothing happens before initialization or while
            // control widths are being adjusted.
            if (m_isInitialized && !m_isAdjustingControlWidth)
            {
                if (ComboBoxDefogControlInCameraSettingsTabs.SelectedItem != null)
                {
                    string value = GetDefogControlValue(ComboBoxDefogControlInCameraSettingsTabs.SelectedItem.ToString());

                    // The literal "Not supported" works here because GetDefogControlValue
                    // translates the resource text to it.
                    if (!string.Equals(value, "Not supported") && m_isLoaded)
                    {

                        // The same rule as for shading applies: a full "SetDefogControl" when
                        // entering or leaving Off or Auto, or on the first send, otherwise
                        // "SetDefogControlParam".
                        if (string.Equals(value, "Off") || string.Equals(value, "Auto") || string.Equals(m_prevDefogControlValue, "Off") || string.Equals(m_prevDefogControlValue, "Auto") || !m_isCamDefogCtrlSet)
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetDefogControl", value, string.Empty);
                            m_isCamDefogCtrlSet = true;
                        }
                        else
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetDefogControlParam", value, string.Empty);
                        }

                    }

                    // Recorded even when nothing was sent, so the next comparison and the shading
                    // enable state reflect what the user sees.
                    m_prevDefogControlValue = value;

                    // Shading control is only available while defog is off, not specified or not supported
                    if (m_prevDefogControlValue != null)
                    {
                        // Shading stays usable only while defog is Off, Not specified or Not
                        // supported; Auto or any defog level disables it.
                        if (string.Equals(m_prevDefogControlValue, "Off") || string.Equals(m_prevDefogControlValue, "Not specified") || string.Equals(m_prevDefogControlValue, "Not supported"))
                        {
                            controlComboBoxCameraShadeCtrl.IsEnabled = true;
                        }
                        else
                        {
                            controlComboBoxCameraShadeCtrl.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera Clear Ir Mode Control Is Selected
        /// </summary>
        private void OnCamClearIrModeControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the shading and defog handlers, this one has no m_isInitialized guard, only
            // the width-adjustment guard.
            ComboBox cbo = sender as ComboBox;
            if (cbo != null)
            {
                if (!m_isAdjustingControlWidth)
                {
                    if (m_isLoaded && cbo.SelectedItem != null)
                    {
                        string value = GetClearIrModeValue(cbo.SelectedItem.ToString());
                        // The clear IR mode value is sent before the dependent controls are locked
                        // or restored below.
                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetClearIrMode", value, string.Empty);
                    }
                    // The lock logic compares the raw displayed text with the localized On and Off
                    // resources, so Not specified or Not supported leave white balance, night mode
                    // and infrared untouched.
                    if (cbo.SelectedIndex != -1)
                    {
                        string selectedItem = cbo.Items[cbo.SelectedIndex].ToString();
                        if (!string.IsNullOrEmpty(selectedItem))
                        {
                            string enabledValue = Application.Current.FindResource("controlComboBoxOn").ToString();
                            string disabledValue = Application.Current.FindResource("controlComboBoxOff").ToString();
                            if (string.Equals(selectedItem, enabledValue))
                            {
                                // Each helper sets SelectedIndex on its combo box, which raises
                                // that combo box's own SelectionChanged handler, so the
                                // placeholder selections can also be sent to the camera when
                                // loaded.
                                SetWBForClearIrMode(true);
                                SetNightModeForClearIrMode(true);
                                SetInfraredForClearIrMode(true);
                            }
                            else if (string.Equals(selectedItem, disabledValue))
                            {
                                // White balance is restored first, while night mode still shows
                                // its placeholder, so it unlocks; restoring night mode afterwards
                                // raises OnNightModeSelectionChanged, which can lock white balance
                                // again if the restored night mode item is Enabled.
                                SetWBForClearIrMode(false);
                                SetNightModeForClearIrMode(false);
                                SetInfraredForClearIrMode(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera NightMdoe Is Selected
        /// </summary>
        private void OnNightModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            if (cbo != null)
            {
                if (!m_isAdjustingControlWidth)
                {
                    if (m_isLoaded)
                    {
                        if (cbo.SelectedItem != null)
                        {
                            // The translated night mode value is sent only after loading; the
                            // white balance coupling below runs regardless.
                            string value = GetNightModeValue(cbo.SelectedItem.ToString());
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetNightMode", value, string.Empty);
                        }
                    }

                    if (cbo.SelectedIndex != -1)
                    {
                        string selectedItem = cbo.Items[cbo.SelectedIndex].ToString();
                        // While a preset or preset tour is selected, the white balance coupling
                        // and the information message are skipped.
                        if (!string.IsNullOrEmpty(selectedItem) && !m_isPresetOrPresetTourSelected)
                        {
                            string enabledValue = Application.Current.FindResource("MsgEnabled").ToString();
                            string notSpecifiedValue = Application.Current.FindResource("MsgNotSpecified").ToString();
                            // Enabled locks white balance, Not specified leaves it as it is, and
                            // any other value unlocks it.
                            if (string.Equals(selectedItem, enabledValue))
                            {
                                SetWBSettingsForNightMode(true);
                            }
                            else if (!string.Equals(selectedItem, notSpecifiedValue))
                            {
                                SetWBSettingsForNightMode(false);
                            }

                            // The message is shown after every non-empty selection outside preset
                            // mode, whichever branch above ran.
                            ShowAutoNightModeInformationMsg();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera Infrared Control Is Selected
        /// </summary>
        private void OnInfraredSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_isInitialized && !m_isAdjustingControlWidth)
            {
                if (ComboBoxInfraredInCamSettingsTabs.SelectedItem != null)
                {
                    string value = GetInfraredValue(ComboBoxInfraredInCamSettingsTabs.SelectedItem.ToString());

                    // As with shading, the localized not-supported text is compared because
                    // GetInfraredValue passes it through.
                    if (!string.Equals(value, Application.Current.FindResource("MsgNotSupported").ToString()) && m_isLoaded)
                    {
                        string dayNightOperation = Application.Current.FindResource("stringInfraredSettingsDayNightOperation").ToString();
                        string off = Application.Current.FindResource("controlComboBoxOff").ToString();
                        // value holds a canonical name while m_prevInfraredValue holds localized
                        // text (set below), so the new value is compared with literals and the
                        // previous value with resources. For example, leaving Off sends a full
                        // "SetInfrared", while changing between two other values after the first
                        // set sends "SetInfraredParam".
                        if (string.Equals(value, "Off") || string.Equals(m_prevInfraredValue, off) || string.Equals(value, "Day/Night Operation") || string.Equals(m_prevInfraredValue, dayNightOperation) || !m_isCamInfraredCtrlSet)
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetInfrared", value, string.Empty);
                            m_isCamInfraredCtrlSet = true;
                        }
                        else
                        {
                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetInfraredParam", value, string.Empty);
                        }
                    }

                    // The previous value is stored in localized form through
                    // GetTranslatedInfraredValue, even when nothing was sent.
                    m_prevInfraredValue = GetTranslatedInfraredValue(value);
                }
            }
        }
        /// <summary>
        /// This method will Set Compensation For ShadeControl
        /// </summary>
        private void SetCompensationForShadeControl(string value)
        {
            string notSpecified = Application.Current.FindResource("MsgNotSpecified").ToString();

            // Entering Auto locks the backlight compensation combo box on a Not specified
            // placeholder.
            if (string.Equals(value, "Auto"))
            {
                // The index is saved before the placeholder is inserted at position 0; for example
                // index 2 becomes item 3 after insertion and is index 2 again once the placeholder
                // is removed, so the saved value still points to the same item.
                m_compensationCurrentIndex = controlComboBoxBacklight.SelectedIndex;
                controlComboBoxBacklight.Items.Insert(0, notSpecified);
                controlComboBoxBacklight.SelectedIndex = 0;
                controlComboBoxBacklight.IsEnabled = false;
            }
            else
            {
                // Restoring happens only when leaving Auto, which relies on the caller not having
                // updated m_prevShadeControlValue yet.
                if (string.Equals(m_prevShadeControlValue, "Auto"))
                {
                    controlComboBoxBacklight.IsEnabled = true;
                    if (controlComboBoxBacklight.SelectedItem != null)
                    {
                        // Remove takes out the first item equal to the placeholder text before the
                        // saved index is reapplied.
                        controlComboBoxBacklight.Items.Remove(notSpecified);
                        controlComboBoxBacklight.SelectedIndex = m_compensationCurrentIndex;
                    }
                }
            }
        }

        /// <summary>
        /// This method will Enable/Disable the WBsettings for NightMode
        /// </summary>
        private void SetWBSettingsForNightMode(bool isNightModeEnabled)
        {
            string controlComboBoxNotSpecified = Application.Current.FindResource("MsgNotSpecified").ToString();
            string notSupported = Application.Current.FindResource("MsgNotSupported").ToString();

            if (isNightModeEnabled)
            {
                // The index is saved before any insertion. If the list already contains the
                // not-supported entry, no placeholder is added and whatever item is at index 0 is
                // selected instead.
                m_whiteBalanceCurrentIndex = controlComboBoxWhiteBalance.SelectedIndex;
                if (!controlComboBoxWhiteBalance.Items.Contains(notSupported))
                {
                    controlComboBoxWhiteBalance.Items.Insert(0, controlComboBoxNotSpecified);
                }

                controlComboBoxWhiteBalance.SelectedIndex = 0;
                controlComboBoxWhiteBalance.IsEnabled = false;
                // The gains are zeroed while locked; the values restored later come from
                // m_rGainValue and m_bGainValue, which OnWhiteBalanceSelectionChanged stores
                // before zeroing the sliders.
                controlSliderRGain.Value = 0;
                controlSliderBGain.Value = 0;
            }
            else
            {
                controlComboBoxWhiteBalance.IsEnabled = true;
                if (controlComboBoxWhiteBalance.SelectedItem != null)
                {
                    // Restoring happens only while the Not specified placeholder is selected, so a
                    // combo box holding a real selection is left as it is.
                    if (controlComboBoxWhiteBalance.SelectedItem.ToString() == controlComboBoxNotSpecified)
                    {
                        if (!controlComboBoxWhiteBalance.Items.Contains(notSupported))
                        {
                            controlComboBoxWhiteBalance.Items.Remove(controlComboBoxNotSpecified);
                        }

                        if (controlComboBoxWhiteBalance.Items.Count > 0)
                        {
                            controlSliderRGain.Value = m_rGainValue;
                            controlSliderBGain.Value = m_bGainValue;

                            // With no saved index, the selection falls back to the Auto item;
                            // IndexOf returns -1 if that item is missing, which leaves no item
                            // selected.
                            if (m_whiteBalanceCurrentIndex != -1)
                            {
                                controlComboBoxWhiteBalance.SelectedIndex = m_whiteBalanceCurrentIndex;
                            }
                            else
                            {
                                controlComboBoxWhiteBalance.SelectedIndex = controlComboBoxWhiteBalance.Items.IndexOf(Application.Current.FindResource("MsgAuto").ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will Enable/Disable the NightMode for ClearIrMode
        /// </summary>
        private void SetNightModeForClearIrMode(bool isClearIrModeEnabled)
        {
            string notSpecified = Application.Current.FindResource("MsgNotSpecified").ToString();

            if (isClearIrModeEnabled)
            {
                // While m_isFromUpdateCameraSettingsTabsUI is set, the saved index is kept rather
                // than overwritten with the current selection.
                if (!m_isFromUpdateCameraSettingsTabsUI)
                {
                    m_nightModeCurrentIndex = controlComboBoxNightMode.SelectedIndex;
                }
                // The placeholder is inserted without checking whether one is already present,
                // unlike the white balance and infrared helpers.
                controlComboBoxNightMode.Items.Insert(0, notSpecified);
                controlComboBoxNightMode.SelectedIndex = 0;
                controlComboBoxNightMode.IsEnabled = false;
            }
            else
            {
                controlComboBoxNightMode.IsEnabled = true;
                if (controlComboBoxNightMode.SelectedItem != null)
                {
                    if (controlComboBoxNightMode.SelectedItem.ToString() == notSpecified)
                    {
                        controlComboBoxNightMode.Items.Remove(notSpecified);
                        if (controlComboBoxNightMode.Items.Count > 0)
                        {
                            if (m_nightModeCurrentIndex != -1)
                            {
                                controlComboBoxNightMode.SelectedIndex = m_nightModeCurrentIndex;
                            }
                            else
                            {
                                // With no saved index, the fallback is the localized MsgDisabled
                                // item, or no selection if that item is absent.
                                controlComboBoxNightMode.SelectedIndex = controlComboBoxNightMode.Items.IndexOf(Application.Current.FindResource("MsgDisabled").ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will Enable/Disable the Infrared for ClearIrMode
        /// </summary>
        private void SetInfraredForClearIrMode(bool isClearIrModeEnabled)
        {
            string controlComboBoxNotSpecified = Application.Current.FindResource("MsgNotSpecified").ToString();
            string notSupported = Application.Current.FindResource("MsgNotSupported").ToString();

            if (isClearIrModeEnabled)
            {
                // Same save, insert and lock pattern as white balance, skipping the placeholder
                // when a not-supported entry already exists.
                m_infraredCurrentIndex = ComboBoxInfraredInCamSettingsTabs.SelectedIndex;
                if (!ComboBoxInfraredInCamSettingsTabs.Items.Contains(notSupported))
                {
                    ComboBoxInfraredInCamSettingsTabs.Items.Insert(0, controlComboBoxNotSpecified);
                }

                ComboBoxInfraredInCamSettingsTabs.SelectedIndex = 0;
                ComboBoxInfraredInCamSettingsTabs.IsEnabled = false;
            }
            else
            {
                ComboBoxInfraredInCamSettingsTabs.IsEnabled = true;
                if (ComboBoxInfraredInCamSettingsTabs.SelectedItem != null)
                {
                    if (ComboBoxInfraredInCamSettingsTabs.SelectedItem.ToString() == controlComboBoxNotSpecified)
                    {
                        ComboBoxInfraredInCamSettingsTabs.Items.Remove(controlComboBoxNotSpecified);
                        if (ComboBoxInfraredInCamSettingsTabs.Items.Count > 0)
                        {
                            if (m_infraredCurrentIndex != -1)
                            {
                                ComboBoxInfraredInCamSettingsTabs.SelectedIndex = m_infraredCurrentIndex;
                            }
                            else
                            {
                                // The fallback uses the MsgOff resource, a different key from the
                                // controlComboBoxOff text used by the infrared handlers.
                                ComboBoxInfraredInCamSettingsTabs.SelectedIndex = ComboBoxInfraredInCamSettingsTabs.Items.IndexOf(Application.Current.FindResource("MsgOff").ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will Enable/Disable the WB for ClearIrMode
        /// </summary>
        private void SetWBForClearIrMode(bool isClearIrModeEnabled)
        {
            string controlComboBoxNotSpecified = Application.Current.FindResource("MsgNotSpecified").ToString();
            string notSupported = Application.Current.FindResource("MsgNotSupported").ToString();
            // gainUp holds the localized Enabled text that night mode shows when it is on.
            string gainUp = Application.Current.FindResource("MsgEnabled").ToString();
                        
            // White balance stays locked if clear IR mode is being enabled, or if it is being
            // disabled while night mode still shows Enabled; it is unlocked only when both are
            // off.
            if (isClearIrModeEnabled || (!isClearIrModeEnabled && (controlComboBoxNightMode.SelectedItem != null) && (controlComboBoxNightMode.SelectedItem.ToString() == gainUp)))
            {
                m_whiteBalanceCurrentIndex = controlComboBoxWhiteBalance.SelectedIndex;
                // Both entries are checked so that a placeholder already inserted by
                // SetWBSettingsForNightMode is not added a second time.
                if (!controlComboBoxWhiteBalance.Items.Contains(notSupported) && !controlComboBoxWhiteBalance.Items.Contains(controlComboBoxNotSpecified))
                {
                    controlComboBoxWhiteBalance.Items.Insert(0, controlComboBoxNotSpecified);
                }

                controlComboBoxWhiteBalance.SelectedIndex = 0;
                controlComboBoxWhiteBalance.IsEnabled = false;
                controlSliderRGain.Value = 0;
                controlSliderBGain.Value = 0;
            }
            else
            {
                controlComboBoxWhiteBalance.IsEnabled = true;
                if (controlComboBoxWhiteBalance.SelectedItem != null)
                {
                    if (controlComboBoxWhiteBalance.SelectedItem.ToString() == controlComboBoxNotSpecified)
                    {
                        if (!controlComboBoxWhiteBalance.Items.Contains(notSupported))
                        {
                            controlComboBoxWhiteBalance.Items.Remove(controlComboBoxNotSpecified);
                        }

                        if (controlComboBoxWhiteBalance.Items.Count > 0)
                        {
                            controlSliderRGain.Value = m_rGainValue;
                            controlSliderBGain.Value = m_bGainValue;

                            if (m_whiteBalanceCurrentIndex != -1)
                            {
                                controlComboBoxWhiteBalance.SelectedIndex = m_whiteBalanceCurrentIndex;
                            }
                            else
                            {
                                controlComboBoxWhiteBalance.SelectedIndex = controlComboBoxWhiteBalance.Items.IndexOf(Application.Current.FindResource("MsgAuto").ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera WhiteBalance Selection Is Changed
        /// </summary>
        private void OnWhiteBalanceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            string whiteBalanceValue = null;

            if (cbo != null)
            {
                if (m_isInitialized && !m_isAdjustingControlWidth)
                {
                    // A selected index other than -1 guarantees SelectedItem is not null for the
                    // ToString calls below.
                    if (cbo.SelectedIndex != -1)
                    {
                        whiteBalanceValue = GetWhiteBalanceValue(cbo.SelectedItem.ToString());
                        if (!string.IsNullOrEmpty(whiteBalanceValue))
                        {
                            try
                            {
                                // The manual branch is chosen by comparing the displayed text with
                                // MsgManual; other items go through "SetWhiteBalance" with the
                                // canonical name.
                                if (string.Compare(cbo.SelectedItem.ToString(), Application.Current.FindResource("MsgManual").ToString()) == 0)
                                {
                                    EnableDisableManualWBdependentControls(true);
                                    if (controlSliderRGain.Value != Double.NaN && controlSliderBGain.Value != Double.NaN)
                                    {
                                        if (m_isLoaded)
                                        {
                                            // Manual white balance is sent through the manager
                                            // with both slider values as strings instead of
                                            // through SetCameraSettingsValue.
                                            m_camSettingsMngr.SetManualWB(m_ssgId, m_camId, m_recMode, m_recModeId, controlSliderRGain.Value.ToString(), controlSliderBGain.Value.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    EnableDisableManualWBdependentControls(false);
                                    if (m_isLoaded)
                                    {
                                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetWhiteBalance", whiteBalanceValue, string.Empty);
                                    }

                                    // The current gains are saved as whole numbers before the
                                    // sliders are zeroed, so SetWBSettingsForNightMode and
                                    // SetWBForClearIrMode can restore them later. Zeroing raises
                                    // the gain slider handlers, but they send only while
                                    // m_isKeyRelease is set, so only the labels change.
                                    m_rGainValue = (int)controlSliderRGain.Value;
                                    m_bGainValue = (int)controlSliderBGain.Value;
                                    controlSliderRGain.Value = 0;
                                    controlSliderBGain.Value = 0;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception is logged and not rethrown; steps before the
                                // failing one, such as enabling the manual controls, stay in
                                // effect.
                                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Failed to set white balance: " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will Enable/Disable the Manual White Balance dependent Control In effect of WhiteBalance
        /// </summary>
        private void EnableDisableManualWBdependentControls(bool isEnabled)
        {
            // The R and B gain grids, their sliders and the one-shot white balance button are
            // always enabled or disabled together.
            if (isEnabled)
            {
                controlGridRGain.IsEnabled = true;
                controlSliderRGain.IsEnabled = true;
                controlGridBGain.IsEnabled = true;
                controlSliderBGain.IsEnabled = true;
                controlButtonOneShotWB.IsEnabled = true;
            }
            else
            {
                controlGridRGain.IsEnabled = false;
                controlSliderRGain.IsEnabled = false;
                controlGridBGain.IsEnabled = false;
                controlSliderBGain.IsEnabled = false;
                controlButtonOneShotWB.IsEnabled = false;
            }
        }

        /// <summary>
        /// This method will handle Events When Camera  MeteringMode Control Is Checked
        /// </summary>
        private void OnMeteringModeChecked(object sender, EventArgs e)
        {
            RadioButton rdo = sender as RadioButton;
            if (rdo != null)
            {
                // A radio button without content is ignored, since GetMeteringModeValue receives
                // the button itself.
                if (rdo.HasContent)
                {
                    if (m_isLoaded)
                    {
                        string meteringModeValue = GetMeteringModeValue(rdo);
                        SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetMeteringMode", meteringModeValue, string.Empty, m_isUpdatingExposure);
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera ApertureValue Is Changed
        /// </summary>
        private void OnApertureValueChanged(object sender, RoutedEventArgs e)
        {
            if (sender as Slider != null)
            {
                if (m_isInitialized)
                {
                    // The slider value is truncated toward zero, so 5.7 is shown and sent as "5".
                    string aperture = ((int)(sender as Slider).Value).ToString();
                    controlLabelFixedApertureZero.Content = aperture;
                    if (m_isLoaded)
                    {
                        // The label follows every move, but the camera receives the value only
                        // when no drag is running and m_isKeyRelease is set, which OnDragCompleted
                        // arranges for one replayed call.
                        if (!m_isDragStarted)
                        {
                            if (m_isKeyRelease)
                            {
                                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetAperture", aperture, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera ApertureValue Is Dragged For AV Exposure
        /// </summary>
        private void OnAVApertureValueChanged(object sender, RoutedEventArgs e)
        {
            if (sender as Slider != null)
            {
                if (m_isInitialized)
                {
                    string aperture = ((int)(sender as Slider).Value).ToString();
                    controlLabelAVApertureCurrent.Content = aperture;
                    if (m_isLoaded)
                    {
                        if (!m_isDragStarted)
                        {
                            if (m_isKeyRelease)
                            {
                                // AV exposure is sent through the manager with the aperture and
                                // the m_isUpdatingExposure flag.
                                m_camSettingsMngr.SetAVExposure(m_ssgId, m_camId, m_recMode, m_recModeId, aperture, m_isUpdatingExposure);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera Gain Control Is Checked
        /// </summary>
        private void OnGainValueChanged(object sender, RoutedEventArgs e)
        {
            Slider gainSlider = sender as Slider;
            if (gainSlider != null)
            {
                if (m_isInitialized)
                {
                    // Truncated like the aperture value; the label always updates, the send is
                    // gated as for the aperture.
                    string gain = ((int)gainSlider.Value).ToString();
                    controlLabelFixedGainCurrentZero.Content = gain;
                    if (m_isLoaded)
                    {
                        if (!m_isDragStarted)
                        {
                            if (m_isKeyRelease)
                            {
                                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetGain", gain, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera Shutter Control Is Checked
        /// </summary>
        private void OnShutterValueChanged(object sender, RoutedEventArgs e)
        {
            Slider shutterSlider = sender as Slider;
            if (shutterSlider != null)
            {
                if (m_isInitialized)
                {
                    // The slider position is an index into the list of shutter strings rather than
                    // a shutter value itself.
                    Collection<string> allShutterValues = GetControlValues("Shutter");

                    if (allShutterValues.Count > 0)
                    {
                        // With 10 entries, positions from 0 up to but not including 10 are
                        // accepted, and the cast truncates 2.6 to index 2.
                        if (shutterSlider.Value >= 0 && shutterSlider.Value < allShutterValues.Count)
                        {
                            // The "1/" prefix and " sec" suffix are cut off, so an entry "1/30
                            // sec" becomes "30".
                            string shutter = allShutterValues[(int)shutterSlider.Value].Substring("1/".Length);
                            shutter = shutter.Remove(shutter.Length - " sec".Length);

                            if (!string.IsNullOrEmpty(shutter))
                            {
                                // The label shows the text from ConvertShutterValuesUI, while the
                                // camera receives the stripped value unchanged.
                                string shutterValue = ConvertShutterValuesUI(shutter);
                                controlLabelFixedShutterCurrent.Content = shutterValue;

                                if (m_isLoaded)
                                {
                                    if (!m_isDragStarted)
                                    {
                                        if (m_isKeyRelease)
                                        {
                                            SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "SetShutter", shutter, string.Empty);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This method will handle Events When Camera Shutter Control Is Dragged For TV Exposure
        /// </summary>
        private void OnTVShutterValueChanged(object sender, RoutedEventArgs e)
        {
            Slider shutterSlider = sender as Slider;
            if (shutterSlider != null)
            {
                if (m_isInitialized)
                {
                    Collection<string> allShutterValues = GetControlValues("TVShutter");

                    if (allShutterValues.Count > 0)
                    {
                        if (shutterSlider.Value >= 0 && shutterSlider.Value < allShutterValues.Count)
                        {
                            string shutter = allShutterValues[(int)shutterSlider.Value].Substring("1/".Length);
                            shutter = shutter.Remove(shutter.Length - " sec".Length);

                            if (!string.IsNullOrEmpty(shutter))
                            {
                                // The label is rebuilt as "1/" plus the value plus the localized
                                // seconds unit.
                                controlLabelTVShutterCurrent.Content = ("1/" + shutter + Application.Current.FindResource("stringConstantSecUnit").ToString());
                                if (m_isLoaded && !m_isDragStarted)
                                {
                                    // Unlike the other sliders, the TV shutter also sends while
                                    // m_isUpdatingExposure is set, even without a key release.
                                    if (m_isKeyRelease || m_isUpdatingExposure)
                                    {
                                        m_camSettingsMngr.SetTVExposure(m_ssgId, m_camId, m_recMode, m_recModeId, shutter, m_isUpdatingExposure);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle Events When Camera RGain Control Is Checked
        /// </summary>
        private void OnRGainValueChanged(object sender, RoutedEventArgs e)
        {
            Slider rGainSlider = sender as Slider;
            if (rGainSlider != null)
            {
                if (m_isInitialized)
                {
                    int rGainValue = (int)rGainSlider.Value;
                    controlLabelRGainValue.Content = rGainValue.ToString();

                    // There is no m_isLoaded check here; SetCameraSettingsValueDelegate performs
                    // it.
                    if (!m_isDragStarted)
                    {
                        if (m_isKeyRelease)
                        {
                            // The setting name and the truncated value are packed as a pair for
                            // SetCameraSettingsValueDelegate.
                            object[] parameter = new object[] { "RGain", (int)rGainSlider.Value };
                            SetCameraSettingsValueDelegate(parameter);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This method will handle events when dragging of control started 
        /// </summary>
        private void OnDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // While this is set, slider handlers only update their labels and send nothing.
            m_isDragStarted = true;
        }
        /// <summary>
        /// This method will handle events when dragging of control completed 
        /// </summary>
        private void OnDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The drag flag is cleared and the release flag raised before the replay, so the
            // single handler call below sends the final value.
            m_isDragStarted = false;
            m_isKeyRelease = true;
            Slider cameraSlider = sender as Slider;
            if (cameraSlider != null)
            {
                // Sliders are matched by reference; a slider not listed here gets no replay.
                // Passing null event arguments is harmless because the handlers do not read them.
                if (cameraSlider == controlSliderFixedShutter)
                {
                    OnShutterValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderFixedGain)
                {
                    OnGainValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderFixedAperture)
                {
                    OnApertureValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderTVShutter)
                {
                    OnTVShutterValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderRGain)
                {
                    OnRGainValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderBGain)
                {
                    OnBGainValueChanged(cameraSlider, null);
                }
                else if (cameraSlider == controlSliderAVAperture)
                {
                    OnAVApertureValueChanged(cameraSlider, null);
                }
            }
            // Resetting the flag keeps later programmatic value changes, such as zeroing the
            // gains, from sending anything.
            m_isKeyRelease = false;
        }
        /// <summary>
        /// This method will handle Events When Camera BGain Control Is Checked
        /// </summary>
        private void OnBGainValueChanged(object sender, RoutedEventArgs e)
        {
            Slider bGainSlider = sender as Slider;
            if (bGainSlider != null)
            {
                if (m_isInitialized)
                {
                    int bGainValue = (int)bGainSlider.Value;
                    controlLabelBGainValue.Content = bGainValue.ToString();

                    if (!m_isDragStarted)
                    {
                        if (m_isKeyRelease)
                        {
                            object[] parameter = new object[] { "BGain", (int)bGainSlider.Value };
                            SetCameraSettingsValueDelegate(parameter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle cameraSetting for given parameter from slider
        /// </summary>
        private void SetCameraSettingsValueDelegate(object obj)
        {
            // Expects an object array holding a setting name and a boxed int; for { "BGain", 12 }
            // it sends "SetBGain" with "12". Any other shape throws on the casts.
            object[] objArray = (object[])obj;
            string value = objArray[0].ToString();
            int sliderValue = (int)objArray[1];

            if (m_isLoaded)
            {
                SetCameraSettingsValue(m_ssgId, m_camId, m_recMode, m_recModeId, "Set" + value, sliderValue.ToString(), string.Empty);
            }
        }
        /// <summary>
        /// This method will initialize all values in UI Controls
        /// </summary>
        private void InitializeAllValuesInControls()
        {
            // Nothing is initialized until m_initDoc is available.
            if (m_initDoc != null)
            {
                InitExposureValues();
                InitCompensationValues();
                InitMeteringModeControls();
                InitApertureControl();
                InitWhiteBalanceValues();
                InitShutterControl();
                InitTVShutterControl();
                InitGainControl();
                InitAdjustmentsValues();
                InitInfraredValues();
                InitDefogValues();
                InitNightModeValues();
                InitAVApertureControl();
                InitClearIrModeValues();
                // IsChecked is nullable, so comparing with true skips the call when it is
                // unchecked or null.
                if (RadioButtonNotSpecifiedOptionInCameraSettingsTabs.IsChecked == true)
                {
                    // This runs after the image-adjustment initializers above and before focus,
                    // speed and output initialization.
                    EnableDisableControlsForNotSpecified(false);
                }

                InitFocusControl();
                InitPTSpeedControls();
                InitZoomSpeedControls();
                // This follows InitPTSpeedControls, so it acts on the speed controls after they
                // have been initialized.
                DisablePTSpeedControlsFromDigitalPTZ();

                InitExternalOutputs();
            }
        }
    }
}
