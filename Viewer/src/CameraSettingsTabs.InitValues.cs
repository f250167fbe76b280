/*
 * Fills the camera settings tab's controls from an XML capabilities document held in m_initDoc.
 * Each Init method looks up one element by name, then either reads its Option children through
 * GetControlValues or reads its Min and Max children, and uses them to fill a combo box or to set
 * a slider's range and end labels. Option strings go through translation helpers so the boxes show
 * resource text, and GetCompensationValues maps a displayed compensation string back to its raw
 * value. Most controls are enabled only when their element exists and m_isCSMotionDetectVidAnal is
 * false, while m_isAdvRecordSettings adds extra enabling rules for exposure, gain and focus. Shade
 * and defog read each other's remembered values, so either box can be disabled by the other's
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Collections.ObjectModel;

using System.Windows.Threading;
using VVM;
using CSM;



namespace Viewer
{
    /// <summary>
    /// Logique d'interaction pour cameraSettingsTabs.xaml
    /// </summary>
    public sealed partial class CameraSettingsTabs : TabControl
    {
        /// <summary>
        /// Returns the inner text of every Option element below the first element named control in
        /// m_initDoc, in document order. The result is empty when the document is null, the element
        /// is missing or it has no Options, and callers treat a zero count as not supported. The
        /// name is placed straight into an XPath query, so it must be a plain element name.
        /// </summary>
        private Collection<string> GetControlValues(string control)
        {
            Collection<string> controlValues = new Collection<string>();
            if (m_initDoc != null)
            {
                // "descendant::" from the document node finds the first matching element at any
                // depth; any later element with the same name is ignored.
                XmlNode n = m_initDoc.SelectSingleNode("descendant::" + control);
                if (n != null)
                {
                    // Options nested at any depth below the node are collected, not only its
                    // direct children.
                    XmlNodeList optionValues = n.SelectNodes("descendant::Option");
                    if (optionValues != null)
                    {
                        for (int i = 0; i < optionValues.Count; i++)
                        {
                            XmlNode currentOption = optionValues[i];
                            if (currentOption != null)
                            {
                                controlValues.Add(currentOption.InnerText);
                            }
                        }
                    }
                }
            }
            return controlValues;
        }

        /// <summary>
        /// This method adds item to comboBoxControl applying an inner sort when needed.
        /// </summary>
        private void AddComboBoxItem(ComboBox comboBoxControl, string item, bool applySort)
        {
            // Sorted insertion walks the items in order and inserts before the first item that
            // compares greater, using culture-sensitive string.Compare. On an equal item it
            // returns without adding, so duplicates are dropped only when sorting. Example: with
            // items A and C, adding B inserts at index 1, and adding C returns at once.
            if (applySort)
            {
                string existingItem;
                for (int i = 0; i < comboBoxControl.Items.Count; i++)
                {
                    existingItem = comboBoxControl.Items[i].ToString();
                    if (string.Compare(item, existingItem) <= 0)
                    {
                        if (string.Compare(item, existingItem) < 0)
                        {
                            comboBoxControl.Items.Insert(i, item);
                        }

                        return;
                    }
                }
            }

            // Reached when sorting is off, or when the item is greater than every existing item,
            // so it goes last. Without sorting no duplicate check is made, which is why callers
            // test Contains before calling.
            comboBoxControl.Items.Add(item);
        }

        /// <summary>
        /// Chooses the list source by camera capability: ExposureModeList when the camera object
        /// reports list support, otherwise the Exposure element. Values are then filtered and
        /// ordered by SortExposureValues, translated, and appended in that order after a Contains
        /// check.
        /// </summary>
        private void InitExposureValues()
        {
            Collection<string> exposureValues = new Collection<string>();
            // A null camera object falls back to the Exposure element.
            CMR_CLI.Camera cameraObj = m_videoMngr.GetCameraObject(m_ssgId, m_camId);
            if ((cameraObj != null) && (cameraObj.isGetExposureModeListSupported()))
            {
                exposureValues = GetControlValues("ExposureModeList");
            }
            else
            {
                exposureValues = GetControlValues("Exposure");
            }

            // Options that are not among the known modes are dropped here, so this list can be
            // empty even when the document has options.
            List<string> sortedExposureValues = SortExposureValues(exposureValues);

            string translatedValue = string.Empty;
            if (sortedExposureValues.Count > 0)
            {
                for (int i = 0; i < sortedExposureValues.Count; i++)
                {
                    // The translated text, not the raw mode, is what the box stores and what the
                    // Contains check compares.
                    translatedValue = GetTranslatedExposureValue(sortedExposureValues[i]);
                    if (!controlComboBoxExposure.Items.Contains(translatedValue))
                    {
                        AddComboBoxItem(controlComboBoxExposure, translatedValue, false);
                    }
                }

                // Only the label keeps the state set here; the box's IsEnabled is computed again
                // just below.
                if (m_isAdvRecordSettings)
                {
                    controlLabelExposure.IsEnabled = !m_isCSMotionDetectVidAnal;
                    controlComboBoxExposure.IsEnabled = !m_isCSMotionDetectVidAnal;
                }

                // A single mode leaves nothing to choose, so the box is disabled; two or more
                // enable it unless the analytics lock set just above applies.
                controlComboBoxExposure.IsEnabled = (1 == controlComboBoxExposure.Items.Count) ? false : !(m_isAdvRecordSettings && m_isCSMotionDetectVidAnal);
            }
            else
            {
                // With no known modes the box is disabled; items already in it are not removed.
                controlComboBoxExposure.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the exposure values that match the known exposure modes, in the order of those modes.
        /// </summary>
        private List<string> SortExposureValues(Collection<string> exposureValues)
        {
            // The outer loop runs over the fixed mode list, so the output follows that list's
            // order rather than the document's, and the inner break keeps one copy per mode even
            // when the document repeats it. Matching is exact and case-sensitive. Example: options
            // Manual, Auto and Foo give Auto, Manual.
            List<string> sortedValues = new List<string>();
            List<string> knownModes = new List<string>();
            knownModes.Add("Auto");
            knownModes.Add("Auto (Flickerless)");
            knownModes.Add("Auto (Flickerless2)");
            knownModes.Add("Auto (Shutter Priority)");
            knownModes.Add("Auto (Aperture Priority)");
            knownModes.Add("Manual");

            for (int i = 0; i < knownModes.Count; i++)
            {
                for (int j = 0; j < exposureValues.Count; j++)
                {
                    if (string.Equals(knownModes[i], exposureValues[j]))
                    {
                        sortedValues.Add(exposureValues[j]);
                        break;
                    }
                }
            }

            return sortedValues;
        }

        /// <summary>
        /// Checks whether the Focus node offers the given focus option.
        /// </summary>
        private bool IsFocusFeatureSupported(string focusType)
        {
            // The predicate matches a Focus element that has a direct Option child whose text
            // equals focusType exactly; Options nested deeper are not matched, unlike in
            // GetControlValues.
            bool support = false;
            string xPathQuery = "descendant::Focus[Option='" + focusType + "']";

            // Only whether a node comes back matters; the node itself is not read.
            XmlNode focusFeature = m_initDoc.SelectSingleNode(xPathQuery);
            if (focusFeature != null)
            {
                support = true;
            }

            return support;
        }

        /// <summary>
        /// Each raw option is translated; when the result parses as an integer above zero a plus
        /// sign is prefixed, so 2 shows as +2 while 0 and -1 stay as they are. Named levels such as
        /// Off fail the parse and are shown as translated. Items are added with no duplicate check.
        /// </summary>
        private void InitCompensationValues()
        {
            Collection<string> compensationValues = GetControlValues("Compensation");
            if (compensationValues.Count > 0)
            {
                for (int i = 0; i < compensationValues.Count; i++)
                {
                    string translatedValue = GetTranslatedCompensationValues(compensationValues[i]);
                    int compenValue;
                    if (int.TryParse(translatedValue, out compenValue))
                    {
                        if (compenValue > 0)
                            translatedValue = "+" + translatedValue;
                    }

                    controlComboBoxBacklight.Items.Add(translatedValue);
                }

                controlLabelCompensation.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlComboBoxBacklight.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
            else
            {
                // On the unsupported path the box is emptied and disabled.
                controlComboBoxBacklight.Items.Clear();
                controlComboBoxBacklight.IsEnabled = false;
            }
        }

        /// <summary>
        /// Maps the four named levels to their resource strings with case-sensitive comparisons;
        /// any other value, such as a number, is returned unchanged. FindResource throws when a key
        /// is missing from the application resources.
        /// </summary>
        private string GetTranslatedCompensationValues(string value)
        {
            string ret = value;
            if (string.Compare(value, "Off") == 0)
                ret = Application.Current.FindResource("stringConstantCompensationOff").ToString();
            if (string.Compare(value, "Low") == 0)
                ret = Application.Current.FindResource("stringConstantCompensationLow").ToString();
            if (string.Compare(value, "Medium") == 0)
                ret = Application.Current.FindResource("stringConstantCompensationMedium").ToString();
            if (string.Compare(value, "High") == 0)
                ret = Application.Current.FindResource("stringConstantCompensationHigh").ToString();

            return ret;
        }

        /// <summary>
        /// Reverse of GetTranslatedCompensationValues: compares the displayed text with each
        /// resource string and returns the raw value, and also maps the not-specified message to
        /// "Not specified". Every resource is looked up on each call, even after a match, and if
        /// two resources share the same text the later test wins. Unmatched text, such as "+2",
        /// comes back unchanged.
        /// </summary>
        private string GetCompensationValues(string value)
        {
            string ret = value;
            if (string.Compare(value, Application.Current.FindResource("MsgNotSpecified").ToString()) == 0)
                ret = "Not specified";
            if (string.Compare(value, Application.Current.FindResource("stringConstantCompensationOff").ToString()) == 0)
                ret = "Off";
            if (string.Compare(value, Application.Current.FindResource("stringConstantCompensationLow").ToString()) == 0)
                ret = "Low";
            if (string.Compare(value, Application.Current.FindResource("stringConstantCompensationMedium").ToString()) == 0)
                ret = "Medium";
            if (string.Compare(value, Application.Current.FindResource("stringConstantCompensationHigh").ToString()) == 0)
                ret = "High";

            return ret;
        }

        private void InitMeteringModeControls()
        {
            // Only whether MeteringMode has options matters; the values are not read, and the
            // three radio buttons are fixed.
            Collection<string> meteringModeValues = GetControlValues("MeteringMode");
            bool isMeteringModeSupported = meteringModeValues.Count > 0;

            controlLabelMeteringMode.IsEnabled = isMeteringModeSupported && !m_isCSMotionDetectVidAnal;
            controlRadioButtonCenterWeighted.IsEnabled = isMeteringModeSupported && !m_isCSMotionDetectVidAnal;
            controlRadioButtonAverage.IsEnabled = isMeteringModeSupported && !m_isCSMotionDetectVidAnal;
            controlRadioButtonSpot.IsEnabled = isMeteringModeSupported && !m_isCSMotionDetectVidAnal;
        }

        /// <summary>
        /// Reads Min and Max below the Aperture element into the slider's range and its end labels.
        /// A missing or unparsable bound leaves that slider property as it was. double.TryParse
        /// uses the current culture, so a decimal separator in the document must match it.
        /// </summary>
        private void InitApertureControl()
        {
            XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::Aperture");

            if (focusTypeNode != null)
            {
                XmlNode node = focusTypeNode.SelectSingleNode("descendant::Min");
                double valueMin;
                if (node != null)
                {
                    if (double.TryParse(node.InnerText, out valueMin))
                    {
                        controlSliderFixedAperture.Minimum = valueMin;
                        // The labels get the raw inner text, not the parsed number, so a bound
                        // shows exactly as written in the document.
                        controlLabelFixedApertureSix.Content = node.InnerText;
                        controlLabelFixedApertureZero.Content = node.InnerText;
                    }
                }
                node = focusTypeNode.SelectSingleNode("descendant::Max");
                double valueMax;
                if (node != null)
                {
                    if (double.TryParse(node.InnerText, out valueMax))
                    {
                        controlSliderFixedAperture.Maximum = valueMax;
                        controlLabelFixedApertureThreeSix.Content = node.InnerText;
                    }
                }

                controlSliderFixedAperture.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelFixedApertureSix.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelFixedApertureThreeSix.IsEnabled = !m_isCSMotionDetectVidAnal;
                // The iris and zero labels are enabled whatever the value of
                // m_isCSMotionDetectVidAnal.
                controlLabelFixedApertureIris.IsEnabled = true;
                controlLabelFixedApertureZero.IsEnabled = true;
            }
            else
            {
                // Without the element the labels show 0, but the slider range and enabling are
                // left untouched.
                controlLabelFixedApertureZero.Content = 0;
                controlLabelFixedApertureSix.Content = 0;
                controlLabelFixedApertureThreeSix.Content = 0;
            }

            // Runs in both branches: the large step is a fifth of the current range and ticks use
            // the same spacing, so a range of 1.6 to 16 gives 2.88.
            controlSliderFixedAperture.LargeChange = (controlSliderFixedAperture.Maximum - controlSliderFixedAperture.Minimum) / 5;
            controlSliderFixedAperture.TickFrequency = controlSliderFixedAperture.LargeChange;
        }

        /// <summary>
        /// Same pattern as InitApertureControl for the AVAperture element, except that the label
        /// showing the current value is set from Max, not Min.
        /// </summary>
        private void InitAVApertureControl()
        {
            XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::AVAperture");

            if (focusTypeNode != null)
            {
                XmlNode node = focusTypeNode.SelectSingleNode("descendant::Min");
                double valueMin;
                if (node != null)
                {
                    if (double.TryParse(node.InnerText, out valueMin))
                    {
                        controlSliderAVAperture.Minimum = valueMin;
                        controlLabelAVApertureSix.Content = node.InnerText;
                    }
                }
                node = focusTypeNode.SelectSingleNode("descendant::Max");
                double valueMax;
                if (node != null)
                {
                    if (double.TryParse(node.InnerText, out valueMax))
                    {
                        controlSliderAVAperture.Maximum = valueMax;
                        controlLabelAVApertureThreeSix.Content = node.InnerText;
                        // The current-value label starts at the maximum bound.
                        controlLabelAVApertureCurrent.Content = node.InnerText;
                    }
                }

                controlSliderAVAperture.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelAVApertureSix.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelAVApertureThreeSix.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelAVAperture.IsEnabled = true;
                controlLabelAVApertureCurrent.IsEnabled = true;
            }
            else
            {
                controlLabelAVApertureCurrent.Content = 0;
                controlLabelAVApertureSix.Content = 0;
                controlLabelAVApertureThreeSix.Content = 0;
            }

            // Same rule as for the fixed aperture: large step and tick spacing are a fifth of the
            // range.
            controlSliderAVAperture.LargeChange = (controlSliderAVAperture.Maximum - controlSliderAVAperture.Minimum) / 5;
            controlSliderAVAperture.TickFrequency = controlSliderAVAperture.LargeChange;
        }

        /// <summary>
        /// The slider works on option indexes, not durations: positions run from 0 to Count-1, one
        /// step per option, so the document order defines what each position means. When Shutter
        /// has no options nothing here runs, and the earlier slider state stays.
        /// </summary>
        private void InitShutterControl()
        {
            System.Collections.ObjectModel.Collection<string> controlValuesCol =
                   GetControlValues("Shutter");

            if (controlValuesCol.Count > 0)
            {
                /*
                <Shutter>
                  <Option>1/8000 sec</Option>
                  <Option>1/6000 sec</Option>
                  ...
                  <Option>1/4 sec</Option>
                  <Option>1/2 sec</Option>
                  <Option>1/1 sec</Option>
                ...
                </Shutter>
                */

                controlSliderFixedShutter.TickFrequency = 1;                
                controlSliderFixedShutter.Minimum = 0;
                // For example, 14 options give positions 0 to 13.
                controlSliderFixedShutter.Maximum = controlValuesCol.Count - 1;
                controlSliderFixedShutter.SmallChange = 1;
                controlSliderFixedShutter.LargeChange = 1;

                // The Exposure value read here decides below whether the current-value label is
                // reset.
                string exposure = GetValueOfControl("Exposure");

                // Expects the first option in the form "1/N sec": the two-character prefix and the
                // four-character suffix are removed, so "1/8000 sec" becomes "8000". A shorter
                // string would throw.
                string minValueStr = controlValuesCol[0].Substring("1/".Length);
                minValueStr = minValueStr.Remove(minValueStr.Length - " sec".Length);
                controlLabelFixedShutterOne.Content = minValueStr;
                // only reload if manual exposure
                // or gets defaulted to min
                if ((!string.IsNullOrEmpty(exposure) && string.Equals(exposure, "Manual")) ||
                    controlLabelFixedShutterCurrent.Content == null)
                {
                    // The label is reset only for Manual exposure or when it has no content yet,
                    // so otherwise a value already shown survives a reload.
                    controlLabelFixedShutterCurrent.Content = ConvertShutterValuesUI(minValueStr);
                }


                // Only the " sec" suffix is removed from the last option, so "1/1 sec" shows as
                // "1/1".
                string maxValueStr = controlValuesCol[controlValuesCol.Count - 1];
                maxValueStr = maxValueStr.Remove(maxValueStr.Length - " sec".Length);
                controlLabelFixedShutterEightThousand.Content = maxValueStr;



                // These controls are enabled only on the path where options exist.
                controlLabelFixedShutterCurrent.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlSliderFixedShutter.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelFixedShutterOne.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlLabelFixedShutterEightThousand.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
        }

        /// <summary>
        /// Same index-based slider for TVShutter, with the current-value label reset when exposure
        /// is shutter priority. Unlike the fixed shutter, the first option keeps its prefix, so
        /// "1/8000 sec" becomes "1/8000", and no enabling state is changed here.
        /// </summary>
        private void InitTVShutterControl()
        {
            System.Collections.ObjectModel.Collection<string> controlValuesCol =
                   GetControlValues("TVShutter");

            if (controlValuesCol.Count > 0)
            {
                /*
                <TVShutter>
                  <Option>1/8000 sec</Option>
                  <Option>1/6000 sec</Option>
                  ...
                  <Option>1/4 sec</Option>
                  <Option>1/2 sec</Option>
                  <Option>1/1 sec</Option>
                ...
                </TVShutter>
                */

                controlSliderTVShutter.TickFrequency = 1;
                controlSliderTVShutter.Minimum = 0;
                controlSliderTVShutter.Maximum = controlValuesCol.Count - 1;
                controlSliderTVShutter.SmallChange = 1;
                controlSliderTVShutter.LargeChange = 1;

                string exposure = GetValueOfControl("Exposure");

                // The " sec" suffix is removed, leaving the "1/" prefix in place.
                string minValueStr = controlValuesCol[0];
                minValueStr = minValueStr.Remove(minValueStr.Length - " sec".Length);
                
                controlLabelTVShutterOne.Content = minValueStr;
                // only reload if shutter priority exposure
                // or gets defaulted to min
                if ((!string.IsNullOrEmpty(exposure) && string.Equals(exposure, "Auto (Shutter Priority)")) ||
                    controlLabelTVShutterCurrent.Content == null)
                {
                    // Reset only for shutter-priority exposure or when the label has no content
                    // yet.
                    controlLabelTVShutterCurrent.Content = ConvertShutterValuesUI(minValueStr);
                }

                string maxValueStr = controlValuesCol[controlValuesCol.Count - 1];
                maxValueStr = maxValueStr.Remove(maxValueStr.Length - " sec".Length);
                controlLabelTVShutterEightThousand.Content = maxValueStr;
            }
        }


        /// <summary>
        /// Min and Max of the Gain element set the slider range and its labels, and the raw Min
        /// text also becomes the current-value label. Enabling is changed only when
        /// m_isAdvRecordSettings is true; nothing happens when the element is missing.
        /// </summary>
        private void InitGainControl()
        {
                XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::Gain");
                if (focusTypeNode != null)
                {
                    XmlNode node = focusTypeNode.SelectSingleNode("descendant::Min");
                    double valueMin;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMin))
                        {
                            controlSliderFixedGain.Minimum = valueMin;
                            controlLabelFixedGainZero.Content = node.InnerText;
                            // The current-value label starts at the minimum bound.
                            controlLabelFixedGainCurrentZero.Content = node.InnerText;
                        }
                    }

                    node = focusTypeNode.SelectSingleNode("descendant::Max");
                    double valueMax;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMax))
                        {
                            controlSliderFixedGain.Maximum = valueMax;
                            controlLabelFixedGainTwoThree.Content = node.InnerText;

                            if (controlSliderFixedGain.Maximum == 256)
                            {
                                controlSliderFixedGain.TickFrequency = 30;
                            }
                            else if (controlSliderFixedGain.Maximum == 23)
                            {
                                controlSliderFixedGain.TickFrequency = 3;
                            }
                        }
                    }

                    // Runs whether or not the bounds parsed; the large step and tick spacing
                    // become a fifth of the range, so 0 to 23 gives 4.6.
                    controlSliderFixedGain.LargeChange = (controlSliderFixedGain.Maximum - controlSliderFixedGain.Minimum) / 5;
                    controlSliderFixedGain.TickFrequency = controlSliderFixedGain.LargeChange;

                    if (m_isAdvRecordSettings)
                    {
                        controlSliderFixedGain.IsEnabled = !m_isCSMotionDetectVidAnal;
                        controlLabelFixedGainZero.IsEnabled = !m_isCSMotionDetectVidAnal;
                        controlLabelFixedGainTwoThree.IsEnabled = !m_isCSMotionDetectVidAnal;
                    }
                }
        }

        /* Begin Adjustment: ShadeControl, DefogControl and Infrared values */

        private void InitAdjustmentsValues()
        {
            // ShadeControl supplies two kinds of entries: named Options, translated and added, and
            // a numeric Min to Max range shown as numbers counted from one. Translated values that
            // are empty or already present are skipped, so repeated calls add no duplicates.
            XmlNode n = m_initDoc.SelectSingleNode("descendant::ShadeControl");
            if (n != null)
            {
                Collection<string> controlValues = GetControlValues("ShadeControl");
                if (controlValues.Count > 0)
                {
                    controlGrid013.IsEnabled = true;
                    string translatedValue = string.Empty;
                    for (int i = 0; i < controlValues.Count; i++)
                    {
                        translatedValue = GetTranslatedAdjustmentValue(controlValues[i]);
                        if (!string.IsNullOrEmpty(translatedValue) &&
                            !controlComboBoxCameraShadeCtrl.Items.Contains(translatedValue))
                        {
                            if (string.Equals(controlValues[i], "Auto"))
                            {
                                // Auto is placed right after the Off entry; IndexOf returns -1
                                // when Off is not in the box, so Auto then goes to index 0. The
                                // flag is set only when an Auto option is present.
                                int addIndex = controlComboBoxCameraShadeCtrl.Items.IndexOf(Application.Current.FindResource("controlComboBoxOff").ToString());
                                m_isCamShadeAutoSupported = true;
                                controlComboBoxCameraShadeCtrl.Items.Insert(addIndex + 1, translatedValue);
                            }
                            else
                            {
                                controlComboBoxCameraShadeCtrl.Items.Add(translatedValue);
                            }
                        }
                    }
                }

                // A missing or unparsable Min or Max leaves 0, since TryParse also writes 0 on
                // failure.
                int minValue = 0;
                int maxValue = 0;
                XmlNode min = n.SelectSingleNode("descendant::Min");
                if (min != null)
                {
                    int.TryParse(min.InnerText, out minValue);
                }

                XmlNode max = n.SelectSingleNode("descendant::Max");
                if (max != null)
                {
                    int.TryParse(max.InnerText, out maxValue);
                }

                // The range is shifted up by one for display: Min 0 and Max 3 add "1" to "4", and
                // with both missing only "1" is added.
                minValue += 1;
                maxValue += 1;

                for (int i = minValue; i <= maxValue; i++)
                {
                    // The Contains check keeps the numbers unique when the method runs again.
                    if (!controlComboBoxCameraShadeCtrl.Items.Contains(i.ToString()))
                    {
                        controlComboBoxCameraShadeCtrl.Items.Add(i.ToString());
                    }
                }

                controlLabelAdjustment.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlComboBoxCameraShadeCtrl.IsEnabled = !m_isCSMotionDetectVidAnal;

                // When the remembered defog value is anything other than Off, Not specified or Not
                // supported, the shade box is disabled; a null value leaves the state set just
                // above.
                if (m_prevDefogControlValue != null)
                {
                    if (!string.Equals(m_prevDefogControlValue, "Off") &&
                        !string.Equals(m_prevDefogControlValue, "Not specified") &&
                        !string.Equals(m_prevDefogControlValue, "Not supported"))
                    {
                        controlComboBoxCameraShadeCtrl.IsEnabled = false;
                    }
                }
            }
            else
            {
                // Unsupported: the box is reduced to one selected not-supported message and the
                // grid is disabled.
                m_isCamShadeAutoSupported = false;

                string noauto = Application.Current.FindResource("MsgNotSupported").ToString();
                controlComboBoxCameraShadeCtrl.Items.Clear();
                controlComboBoxCameraShadeCtrl.Items.Add(noauto);
                controlComboBoxCameraShadeCtrl.SelectedIndex = 0;

                controlGrid013.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same pattern as the shade control for the Infrared element; each option goes through
        /// GetTranslatedInfraredValue and AddInfraredComboBoxItem, and m_isCamInfraredSupported is
        /// set only when options exist.
        /// </summary>
        private void InitInfraredValues()
        {
            XmlNode n = m_initDoc.SelectSingleNode("descendant::Infrared");
            if (n != null)
            {
                Collection<string> controlValues = GetControlValues("Infrared");
                if (controlValues.Count > 0)
                {
                    m_isCamInfraredSupported = true;
                    GridInfraredInCamSettingsTab.IsEnabled = true;
                    for (int i = 0; i < controlValues.Count; i++)
                    {
                        AddInfraredComboBoxItem(GetTranslatedInfraredValue(controlValues[i]));
                    }
                }

                // Missing or unparsable bounds stay 0 and the range is shown shifted up by one, as
                // for the shade control.
                int minValue = 0;
                int maxValue = 0;
                XmlNode min = n.SelectSingleNode("descendant::Min");
                if (min != null)
                {
                    int.TryParse(min.InnerText, out minValue);
                }

                XmlNode max = n.SelectSingleNode("descendant::Max");
                if (max != null)
                {
                    int.TryParse(max.InnerText, out maxValue);
                }

                minValue += 1;
                maxValue += 1;

                for (int i = minValue; i <= maxValue; i++)
                {
                    if (!ComboBoxInfraredInCamSettingsTabs.Items.Contains(i.ToString()))
                    {
                        ComboBoxInfraredInCamSettingsTabs.Items.Add(i.ToString());
                    }
                }

                LabelInfraredInCamSettingsTab.IsEnabled = !m_isCSMotionDetectVidAnal;
                ComboBoxInfraredInCamSettingsTabs.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
            else
            {
                // Unsupported: the flag is cleared, the box shows only the not-supported message
                // and the grid is disabled.
                m_isCamInfraredSupported = false;

                string noauto = Application.Current.FindResource("MsgNotSupported").ToString();
                ComboBoxInfraredInCamSettingsTabs.Items.Clear();
                ComboBoxInfraredInCamSettingsTabs.Items.Add(noauto);
                ComboBoxInfraredInCamSettingsTabs.SelectedIndex = 0;
                GridInfraredInCamSettingsTab.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of the shade control for DefogControl: named options are translated and
        /// deduplicated, Auto is moved after Off, and the numeric range is shown shifted up by one.
        /// </summary>
        private void InitDefogValues()
        {
            XmlNode n = m_initDoc.SelectSingleNode("descendant::DefogControl");
            if (n != null)
            {
                Collection<string> controlValues = GetControlValues("DefogControl");
                if (controlValues.Count > 0)
                {
                    GridDefogControlInCameraSettingsTabs.IsEnabled = true;
                    string translatedValue = string.Empty;
                    for (int i = 0; i < controlValues.Count; i++)
                    {
                        translatedValue = GetTranslatedAdjustmentValue(controlValues[i]);
                        if (!string.IsNullOrEmpty(translatedValue) &&
                            !ComboBoxDefogControlInCameraSettingsTabs.Items.Contains(translatedValue))
                        {
                            // The test is made on the raw value, as in the shade control, so Auto
                            // is moved next to Off whatever its translation.
                            if (string.Equals(controlValues[i], "Auto"))
                            {
                                int addIndex = ComboBoxDefogControlInCameraSettingsTabs.Items.IndexOf(Application.Current.FindResource("controlComboBoxOff").ToString());
                                ComboBoxDefogControlInCameraSettingsTabs.Items.Insert(addIndex + 1, translatedValue);
                            }
                            else
                            {
                                ComboBoxDefogControlInCameraSettingsTabs.Items.Add(translatedValue);
                            }
                        }
                    }
                }

                // Missing or unparsable bounds stay 0, so only "1" is added in that case.
                int minValue = 0;
                int maxValue = 0;
                XmlNode min = n.SelectSingleNode("descendant::Min");
                if (min != null)
                {
                    int.TryParse(min.InnerText, out minValue);
                }

                XmlNode max = n.SelectSingleNode("descendant::Max");
                if (max != null)
                {
                    int.TryParse(max.InnerText, out maxValue);
                }

                minValue += 1;
                maxValue += 1;

                for (int i = minValue; i <= maxValue; i++)
                {
                    if (!ComboBoxDefogControlInCameraSettingsTabs.Items.Contains(i.ToString()))
                    {
                        ComboBoxDefogControlInCameraSettingsTabs.Items.Add(i.ToString());
                    }
                }

                LabelAdjustmentDefogControlInCameraSettingsTabs.IsEnabled = !m_isCSMotionDetectVidAnal;
                ComboBoxDefogControlInCameraSettingsTabs.IsEnabled = !m_isCSMotionDetectVidAnal;

                // Disabled unless the remembered shade value is Off or Not specified; a null value
                // also counts as different here and disables the box, unlike the null test in the
                // shade control.
                if (m_prevShadeControlValue != "Off" &&
                    m_prevShadeControlValue != "Not specified")
                {
                    ComboBoxDefogControlInCameraSettingsTabs.IsEnabled = false;
                }
            }
            else
            {
                // Unsupported: the box shows only the not-supported message and the grid is
                // disabled.
                string noauto = Application.Current.FindResource("MsgNotSupported").ToString();
                ComboBoxDefogControlInCameraSettingsTabs.Items.Clear();
                ComboBoxDefogControlInCameraSettingsTabs.Items.Add(noauto);
                ComboBoxDefogControlInCameraSettingsTabs.SelectedIndex = 0;

                GridDefogControlInCameraSettingsTabs.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only named options are read for ClearIrMode; there is no numeric range and no special
        /// placement of Auto, and empty or repeated translations are skipped.
        /// </summary>
        private void InitClearIrModeValues()
        {
            XmlNode n = m_initDoc.SelectSingleNode("descendant::ClearIrMode");
            if (n != null)
            {
                Collection<string> controlValues = GetControlValues("ClearIrMode");
                if (controlValues.Count > 0)
                {
                    GridClearIrModeControlInCameraSettingsTabs.IsEnabled = true;
                    string translatedValue = string.Empty;
                    for (int i = 0; i < controlValues.Count; i++)
                    {
                        translatedValue = GetTranslatedClearIrModeValue(controlValues[i]);
                        if (!string.IsNullOrEmpty(translatedValue) &&
                            !ComboBoxClearIrModeInCameraSettingsTabs.Items.Contains(translatedValue))
                        {
                            ComboBoxClearIrModeInCameraSettingsTabs.Items.Add(translatedValue);
                        }
                    }
                }

                LabelAdjustmentClearIrModeControlInCameraSettingsTabs.IsEnabled = !m_isCSMotionDetectVidAnal;
                ComboBoxClearIrModeInCameraSettingsTabs.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
            else
            {
                // Unsupported: the box shows only the not-supported message and the grid is
                // disabled.
                string noauto = Application.Current.FindResource("MsgNotSupported").ToString();
                ComboBoxClearIrModeInCameraSettingsTabs.Items.Clear();
                ComboBoxClearIrModeInCameraSettingsTabs.Items.Add(noauto);
                ComboBoxClearIrModeInCameraSettingsTabs.SelectedIndex = 0;

                GridClearIrModeControlInCameraSettingsTabs.IsEnabled = false;
            }
        }

        /* End Adjustment: ShadeControl, DefogControl and Infrared values */

        private void InitNightModeValues()
        {
            // Translated night modes are appended in document order, with AddComboBoxItem called
            // unsorted after a Contains check so repeats are skipped.
            Collection<string> controlValues = GetControlValues("NightMode");
            if (controlValues.Count > 0)
            {
                string translatedValue = string.Empty;
                for (int i = 0; i < controlValues.Count; i++)
                {
                    translatedValue = GetTranslatedNightModeValue(controlValues[i]);
                    if (!controlComboBoxNightMode.Items.Contains(translatedValue))
                    {
                        AddComboBoxItem(controlComboBoxNightMode, translatedValue, false);
                    }
                }


                controlLabelNightMode.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlComboBoxNightMode.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
            else
            {
                // With no options the box is disabled but not cleared.
                controlComboBoxNightMode.IsEnabled = false;
            }
        }

        /// <summary>
        /// An option of exactly "0" is shown as the Off resource and the rest are translated, with
        /// no duplicate check. The red and blue gain sliders are set up after both branches from
        /// their own elements, even when WhiteBalance has no options.
        /// </summary>
        private void InitWhiteBalanceValues()
        {
            Collection<string> controlValues = GetControlValues("WhiteBalance");
            if (controlValues.Count > 0)
            {
                string translatedValue = string.Empty;
                controlGridWhiteBalance.IsEnabled = true;

                for (int i = 0; i < controlValues.Count; i++)
                {
                    if (string.Compare(controlValues[i], '0'.ToString()) == 0)
                    {
                        controlComboBoxWhiteBalance.Items.Add(Application.Current.FindResource("controlComboBoxOff").ToString());
                    }
                    else
                    {
                        translatedValue = GetTranslatedWhiteBalanceValue(controlValues[i]);
                        controlComboBoxWhiteBalance.Items.Add(translatedValue);
                    }
                }

                controlGridWhiteBalance.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlGridRGain.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlGridBGain.IsEnabled = !m_isCSMotionDetectVidAnal;
                controlButtonOneShotWB.IsEnabled = !m_isCSMotionDetectVidAnal;
            }
            else
            {
                // Unsupported: the box shows only the not-supported message and the white balance
                // grids and one-shot button are disabled.
                string notSupported = Application.Current.FindResource("MsgNotSupported").ToString();
                controlComboBoxWhiteBalance.Items.Clear();
                controlComboBoxWhiteBalance.Items.Add(notSupported);
                controlComboBoxWhiteBalance.SelectedIndex = 0;

                controlGridWhiteBalance.IsEnabled = false;
                controlGridRGain.IsEnabled = false;
                controlGridBGain.IsEnabled = false;
                controlButtonOneShotWB.IsEnabled = false;
            }

            // Runs in both branches.
            InitRGainControl();
            InitBGainControl();
        }

        /// <summary>
        /// Min and Max of RGain set the slider range; the labels get the parsed double rather than
        /// the raw text, so "1.50" shows as 1.5. Nothing changes when the element is missing.
        /// </summary>
        private void InitRGainControl()
        {
                XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::RGain");
                if (focusTypeNode != null)
                {
                    XmlNode node = focusTypeNode.SelectSingleNode("descendant::Min");
                    double valueMin;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMin))
                        {
                            controlSliderRGain.Minimum = valueMin;
                            controlLabelRGainZero.Content = valueMin;
                        }
                    }

                    node = focusTypeNode.SelectSingleNode("descendant::Max");
                    double valueMax;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMax))
                        {
                            controlSliderRGain.Maximum = valueMax;
                            controlLabelRGainMax.Content = valueMax;
                        }
                    }

                    controlSliderRGain.IsEnabled = !m_isCSMotionDetectVidAnal;
                }
        }

        /// <summary>
        /// Same as InitRGainControl for the BGain element and its slider and labels.
        /// </summary>
        private void InitBGainControl()
        {
                XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::BGain");
                if (focusTypeNode != null)
                {
                    XmlNode node = focusTypeNode.SelectSingleNode("descendant::Min");
                    double valueMin;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMin))
                        {
                            controlSliderBGain.Minimum = valueMin;
                            controlLabelBGainMin.Content = valueMin;
                        }
                    }

                    node = focusTypeNode.SelectSingleNode("descendant::Max");
                    double valueMax;
                    if (node != null)
                    {
                        if (double.TryParse(node.InnerText, out valueMax))
                        {
                            controlSliderBGain.Maximum = valueMax;
                            controlLabelBGainMax.Content = valueMax;
                        }
                    }

                    controlSliderBGain.IsEnabled = !m_isCSMotionDetectVidAnal;
                }
        }

        /// <summary>
        /// The Auto and dome radio buttons each need a matching Focus Option via
        /// IsFocusFeatureSupported, while fixed at infinity needs only the element. With
        /// m_isAdvRecordSettings true, manual also needs a manual focus value from
        /// m_camSettingsMngr and Not specified is enabled; otherwise the Not specified button is
        /// left as it was.
        /// </summary>
        private void InitFocusControl()
        {
                XmlNode focusTypeNode = m_initDoc.SelectSingleNode("descendant::Focus");
                if (focusTypeNode != null)
                {
                    controlRadioButtonAuto.IsEnabled = !m_isCSMotionDetectVidAnal && IsFocusFeatureSupported("Auto");
                    controlRadioButtonAutoForDomes.IsEnabled = !m_isCSMotionDetectVidAnal && IsFocusFeatureSupported("Auto (for domes)");
                    controlRadioButtonFixedAtInfinity.IsEnabled = !m_isCSMotionDetectVidAnal;
                    // Queried in both modes but used only in the advanced branch.
                    bool hasManualFocus = m_camSettingsMngr.HasManualFocusValue();
                    if (m_isAdvRecordSettings)
                    {
                        controlRadioButtonManual.IsEnabled = hasManualFocus && !m_isCSMotionDetectVidAnal;
                        controlRadioButtonNotSpecified.IsEnabled = !m_isCSMotionDetectVidAnal;
                    }
                    else
                    {
                        controlRadioButtonManual.IsEnabled = !m_isCSMotionDetectVidAnal;
                    }
                }
                else
                {
                    // Without a Focus element all five radio buttons and the near and far labels
                    // are disabled.
                    controlRadioButtonNotSpecified.IsEnabled = false;
                    controlRadioButtonAuto.IsEnabled = false;
                    controlRadioButtonAutoForDomes.IsEnabled = false;
                    controlRadioButtonFixedAtInfinity.IsEnabled = false;
                    controlRadioButtonManual.IsEnabled = false; 

                    controlLabelFar.IsEnabled = false;
                    controlLabelNear.IsEnabled = false;                   
                }
        }
    }
}
