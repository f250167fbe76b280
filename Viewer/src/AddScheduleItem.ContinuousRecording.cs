/*
 * Handles the continuous-recording controls of the schedule dialog, writing each change to video
 * format, frame rate, aspect ratio, resolution, audio or streaming recording into the camera
 * settings manager's cache for the current camera under the Continuous mode. Video format drives
 * the rest: MJPEG enables frame rate, aspect ratio and resolution, while other formats lock them
 * and keep the last MJPEG values in fields. For several cameras, the settings document is pruned
 * in place so only formats, aspect ratios, frame rates and resolutions found in every camera's
 * document remain. Cache writes wait for m_isInitialized, and the closing handler detaches plugin
 * content, unregisters callbacks, disconnects cameras and disposes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml;
using System.Collections.Generic;
using System.Runtime;
using System.Globalization;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// control for editing of the added items.
    /// </summary>
    public sealed partial class AddScheduleItem : IXmlDataInitializable<XmlNode>,
                                                         IRecModeDataCollector<VCM.VCM_RecordingModes>,
                                                         IModalProperty
    {
        #region Event Handlers

        /// <summary>
        /// To enable apply changes button on aspect ratio combobox selection changed.
        /// </summary>
        /// <param name="sender">Object that invokes the event</param>
        /// <param name="e">Event arguments</param>
        private void OnContinuousAspectRatioSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String selectedValue = null;

            // Nothing is written until m_isInitialized is set, so selection changes before that
            // point leave the cache untouched. The stored value is the fixed text GetAspectRatio
            // derives from the selected index, not the displayed item.
            if (null != controlComboBoxAspectRatioContinuous && null != controlComboBoxAspectRatioContinuous.SelectedValue && m_isInitialized)
            {
                selectedValue = GetAspectRatio();
                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "AspectRatio", selectedValue);

                if (null != controlComboBoxResolutionContinuous)
                {
                    EnableDisableResolutionComboBox();
                }
            }
        }

        /// <summary>
        /// Event handler to set the audio checkbox changes to cache
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnContinuousAudioClicked(object sender, RoutedEventArgs e)
        {
            if (null != controlCheckBoxAudioContinuous)
            {
                // The check state is stored as the text of a bool, so the cache holds True or
                // False.
                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "Audio", controlCheckBoxAudioContinuous.IsChecked.Value.ToString());
            }
        }

        /// <summary>
        /// Gets video format depending on the combo box item selected.
        /// </summary>
        /// <param name="comboBoxVideoFormat">The name of the video format selected.</param>
        /// <returns>The actual type of the video format selected.</returns>
        private string GetVideoFormat(string comboBoxVideoFormat)
        {
            // Maps the localized combo text, looked up in application resources, to the format
            // name kept in the cache. Text that matches none of the three resources, including
            // null, falls back to MJPEG. For example, the H.264 resource text maps to "H.264".
            string videoFormat = "MJPEG";
            if (string.Compare(comboBoxVideoFormat, (string)Application.Current.FindResource("controlComboBoxMjpeg")) == 0)
            {
                videoFormat = "MJPEG";
            }
            else if (string.Compare(comboBoxVideoFormat, (string)Application.Current.FindResource("controlComboBoxMpeg4WithDash")) == 0)
            {
                videoFormat = "MPEG-4";
            }
            else if (string.Compare(comboBoxVideoFormat, (string)Application.Current.FindResource("controlComboBoxH264WithPeriod")) == 0)
            {
                videoFormat = "H.264";
            }

            return videoFormat;
        }

        /// <summary>
        /// Event handler to enable disable frame rate combo depending upon the video format.
        /// Event handler implemented with assumption that the combo has 2 permanent items.
        /// If MJPEG is selected then enable frame rate combo and add not specified otherwise
        /// disable frame rate combo and remove not specified.Default values: FR - "Not Specified" and if VF is
        /// MJPEG then prev FR = 5fps.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnContinuousVideoFormatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While m_firstRun is set the whole handler does nothing, including the frame rate
            // bookkeeping below.
            if (!m_firstRun)
            {
                ComboBox videoFormatComboBox = sender as ComboBox;

                if (videoFormatComboBox != null && videoFormatComboBox.SelectedItem != null && m_isInitialized)
                {
                    string selectedValue = videoFormatComboBox.SelectedItem.ToString();
                    string selectedVideoFormat = GetVideoFormat(selectedValue);
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty,
                        "VideoFormat", selectedVideoFormat);
                    // For MJPEG the frame rate is always updated, but aspect ratio and resolution
                    // are reset only when the format differs from m_prevVideoFormatValue.
                    // Reselecting MJPEG therefore keeps the current aspect ratio and resolution.
                    if (selectedValue.Equals((string)Application.Current.FindResource("controlComboBoxMjpeg")))
                    {
                        UpdateFrameRateForMJPEG();
                        if (!selectedVideoFormat.Equals(m_prevVideoFormatValue))
                        {
                            UpdateAspectRatioForMJPEG();
                            UpdateResolutionForMJPEG();
                        }
                        // disable aspect ratio for axis camera in case if MJPEG is selected
                        controlComboBoxAspectRatioContinuous.IsEnabled = !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId);
                    }
                    else
                    {
                        // Before leaving MJPEG, the current frame rate is kept in
                        // m_prevMjpegFrameRate unless it already reads Not Specified; empty text
                        // is recorded as 5. For example, leaving MJPEG at 15 stores "15".
                        if (!(controlComboBoxFrameRateContinuous.Text.Equals((String)Application.Current.FindResource("controlComboBoxNotSpecified"))))
                        {
                            if (String.IsNullOrEmpty(controlComboBoxFrameRateContinuous.Text))
                            {
                                m_prevMjpegFrameRate = "5";
                            }
                            else
                            {
                                m_prevMjpegFrameRate = controlComboBoxFrameRateContinuous.Text;
                            }
                        }
                        // Aspect ratio and resolution are saved as their cache strings before the
                        // combos are reset to index 0 below. For example, aspect ratio index 2 is
                        // saved as "16 : 9".
                        if (String.IsNullOrEmpty(m_prevVideoFormatValue) || "MJPEG".Equals(m_prevVideoFormatValue))
                        {
                            m_prevMjpegAspectRatio = GetAspectRatio();
                            m_prevMjpegResolution = GetResolution();
                        }
                        // While m_isMotionDetectSSOn is set, a non-MJPEG format is refused: a
                        // message is shown and the combo is put back on MJPEG. Setting
                        // SelectedIndex raises this handler again with MJPEG selected. The early
                        // return keeps the refused format out of m_prevVideoFormatValue.
                        if (m_isMotionDetectSSOn && selectedValue != (String)Application.Current.FindResource("controlComboBoxMjpeg"))
                        {
                            MessageBox.Show((String)Application.Current.FindResource("MsgMotionDetectSSOn"), (String)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Information);
                            int mjpeg = videoFormatComboBox.Items.IndexOf((String)Application.Current.FindResource("controlComboBoxMjpeg"));
                            if (-1 != mjpeg)
                            {
                                videoFormatComboBox.SelectedIndex = mjpeg;
                            }
                            return;
                        }
                        // Non-MJPEG formats lock the frame rate to Not Specified and put aspect
                        // ratio and resolution on index 0. GetAspectRatio and GetResolution read
                        // index 0 as "Not specified".
                        controlComboBoxFrameRateContinuous.IsEnabled = false;
                        controlComboBoxFrameRateContinuous.Text = (String)Application.Current.FindResource("controlComboBoxNotSpecified");
                        controlComboBoxAspectRatioContinuous.IsEnabled = false;
                        controlComboBoxAspectRatioContinuous.SelectedIndex = 0;
                        controlComboBoxResolutionContinuous.IsEnabled = false;
                        controlComboBoxResolutionContinuous.SelectedIndex = 0;
                    }
                    // The format is recorded only after the branches, so the next call can tell a
                    // real change from a repeat. Motion detection availability is then rechecked
                    // after every accepted format change.
                    m_prevVideoFormatValue = selectedVideoFormat;
                    EnableDisableMotionDetectionRecording();
                }
            }
        }

        /// <summary>
        /// Enable and disable motion detection.
        /// </summary>
        private void EnableDisableMotionDetectionRecording()
        {
            // The third entry of the recording types list (index 2) is handled as the motion
            // detection item. It is toggled only when the camera's motion sensors node exists and
            // has no children; otherwise its state is left as it is. CheckIfMotionDetectSSAllowed
            // decides whether it is enabled.
            XmlNode motionSensorsNode = m_configMngr.GetMotionSensorsNode(m_ssgId, m_camId);
            // line to check if the motion detection is already confgiured.
            if (null != controlListBoxRecordingTypes && 2 < controlListBoxRecordingTypes.Items.Count)
            {
                ListBoxItem motionDetectionItem = controlListBoxRecordingTypes.Items[2] as ListBoxItem;
                if (null != motionDetectionItem && null != motionSensorsNode && 0 == motionSensorsNode.ChildNodes.Count)
                {
                    if (!this.CheckIfMotionDetectSSAllowed())
                    {
                        motionDetectionItem.IsEnabled = false;
                    }
                    else
                    {
                        motionDetectionItem.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler to set the selected frame rate to cache.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnContinuousFrameRateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double frameRateValue = double.NaN;
            String frameRate = null;

            if (null != controlComboBoxFrameRateContinuous && null != controlComboBoxFrameRateContinuous.SelectedValue && m_isInitialized)
            {
                frameRate = controlComboBoxFrameRateContinuous.SelectedValue.ToString();
                // Parsed with the invariant culture, so "7.5" reads as 7.5 on any locale. Text
                // that does not parse is ignored, leaving the cache and m_selectedFrameRateValue
                // unchanged. The field keeps the value rounded to one decimal (12.34 becomes
                // 12.3), while the cache receives the original text.
                if (double.TryParse(frameRate, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out frameRateValue))
                {
                    frameRateValue = Math.Round(frameRateValue, 1);
                    // Streaming support is queried again only for a single camera; with several
                    // cameras the check box keeps its state.
                    if (1 == m_cameraList.Count)
                    {
                        this.controlCheckBoxStreamingRec.IsEnabled = m_camSettingsMngr.CheckIfStreamingIsSupported(VCM.VCM_RecordingMode.Continuous);
                    }

                    m_selectedFrameRateValue = frameRateValue;
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "FrameRate", frameRate);
                }
            }
        }

        /// <summary>
        /// Event handler to enable apply changes button on image quality combobox selection changed.
        /// </summary>
        /// <param name="sender">Object that invokes the event</param>
        /// <param name="e">Event arguments</param>
        private void OnContinuousResolutionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String resolution = null;
            if (null != this.controlComboBoxResolutionContinuous && null != controlComboBoxResolutionContinuous.SelectedValue && m_isInitialized)
            {
                resolution = GetResolution();
                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "Resolution", resolution);
            }
        }

        /// <summary>
        /// Maps the resolution combo's index, not its text, to the fixed value stored in the cache,
        /// so the item order must match these cases. Index 0, -1 (no selection) or anything above 7
        /// gives "Not specified". For example, index 3 yields "High".
        /// </summary>
        private string GetResolution()
        {
            string resolution = null;
            switch (this.controlComboBoxResolutionContinuous.SelectedIndex)
            {
                case 1:
                    resolution = "Low";
                    break;

                case 2:
                    resolution = "Medium";
                    break;

                case 3:
                    resolution = "High";
                    break;

                case 4:
                    resolution = "VeryHigh";
                    break;

                case 5:
                    resolution = "Res480x270";
                    break;

                case 6:
                    resolution = "Res960x540";
                    break;

                case 7:
                    resolution = "Res1920x1080";
                    break;

                default:
                    resolution = "Not specified";
                    break;
            }
            return resolution;
        }

        /// <summary>
        /// Maps the aspect ratio combo's index to its cache string: 1 gives "4 : 3" and 2 gives "16
        /// : 9". Index 0, no selection or any other index gives "Not specified".
        /// </summary>
        private string GetAspectRatio()
        {
            string aspectRatio = null;
            switch (this.controlComboBoxAspectRatioContinuous.SelectedIndex)
            {
                case 1:
                    aspectRatio = "4 : 3";
                    break;

                case 2:
                    aspectRatio = "16 : 9";
                    break;

                default:
                    aspectRatio = "Not specified";
                    break;
            }
            return aspectRatio;
        }

        /// <summary>
        /// LostFocus event handler for frame rate text box to set
        /// only valid values to cache.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnFrameRateLostFocus(object sender, RoutedEventArgs e)
        {
            double frameRateValue = double.NaN;
            ComboBox objComboFR = sender as ComboBox;
            // Empty text, or text ViewerUIUtilities.ConvertToDouble cannot convert, resets the
            // selection to the "5" item. Clearing the selection to -1 first makes the next
            // assignment raise a selection change even when "5" was already selected. If the list
            // has no "5" item, the selection stays at -1.
            if (String.IsNullOrEmpty(objComboFR.Text) || !ViewerUIUtilities.ConvertToDouble(objComboFR.Text, ref frameRateValue))
            {
                objComboFR.SelectedIndex = -1;
                objComboFR.SelectedIndex = objComboFR.Items.IndexOf("5");
            }
            // keeps the first "Not Specified" selection from toggling on next focus popup.
            else if (-1 != objComboFR.SelectedIndex || !objComboFR.Text.Equals((String)Application.Current.FindResource("controlComboBoxNotSpecified")))
            {
                // The text is parsed again with the invariant culture. When the settings document
                // has a VideoFormat node, InputValidator.SetRecordingFrameRateValue adjusts the
                // value for the streaming state, and with m_hasAxisCameraModel set it is rounded
                // up to a whole number (7.5 becomes 8). Without any VideoFormat node the value is
                // forced to 5.
                if (double.TryParse(objComboFR.Text, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out frameRateValue))
                {
                    if (null != m_camSettDocForInit && null != m_camSettDocForInit.SelectSingleNode("descendant::VideoFormat"))
                    {
                        frameRateValue = InputValidator.SetRecordingFrameRateValue(frameRateValue, this.controlCheckBoxStreamingRec.IsChecked.Value);
                        if (m_hasAxisCameraModel)
                        {
                            frameRateValue = Math.Ceiling(Convert.ToDouble(frameRateValue));
                        }                            
                    }
                    else
                    {
                        frameRateValue = int.Parse("5");
                    }
                    // The item is found by its invariant text, so the value must be formatted as
                    // the items are: 8 gives "8" and 7.5 gives "7.5". When no item matches,
                    // SelectedIndex becomes -1, and the Text assignment still shows the value.
                    objComboFR.SelectedIndex = objComboFR.Items.IndexOf(frameRateValue.ToString("", CultureInfo.InvariantCulture));
                    objComboFR.Text = frameRateValue.ToString("", CultureInfo.InvariantCulture);
                    // PART_EditableTextBox is the editable ComboBox template's text box. Selecting
                    // all of its text lets the next keystroke replace the value.
                    TextBox text = objComboFR.Template.FindName("PART_EditableTextBox", objComboFR) as TextBox;
                    if (null != text)
                    {
                        text.SelectAll();
                    }
                    // The cache receives the normalized text, not the raw input.
                    m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "FrameRate", objComboFR.Text);
                    m_selectedFrameRateValue = frameRateValue;
                    // With more than one camera, a frame rate edit disables streaming recording
                    // whenever streaming is supported.
                    if (m_camSettingsMngr.CheckIfStreamingIsSupported(VCM.VCM_RecordingMode.Continuous))
                    {
                        if (1 < m_cameraList.Count)
                        {
                            this.controlCheckBoxStreamingRec.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets focus in the frame rate text box when the drop 
        /// down is displayed.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnFrameRateDropDownOpened(object sender, EventArgs e)
        {
            // Reuses the lost-focus normalization with null event args, which that method never
            // reads. Typed text is thus validated and stored before the list opens.
            OnFrameRateLostFocus(sender, null);
        }

        /// <summary>
        /// Preview key down event handler to handle space key.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnFrameRatePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key, text input and paste filtering for the frame rate box is handled in
            // InputValidator.
            InputValidator.FrameRateKeyDownHandler(sender, e);
        }

        /// <summary>
        /// Preview text input event handler to handle only valid characters.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnFrameRatePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            InputValidator.FrameRatePreviewTextInputHandler(sender, e);
        }

        /// <summary>
        /// Event handler to handle paste on frame rate text box.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnFrameRatePasting(object sender, DataObjectPastingEventArgs e)
        {
            InputValidator.FrameRatePastingHandler(sender, e);
        }

        /// <summary>
        /// Event handler for image quality selection change.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnResolutionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the sender's selected index into the continuous resolution combo. That
            // combo's own handler then stores the value, so both lists must share item order.
            ComboBox comboBox = sender as ComboBox;

            if (null != comboBox)
            {
                if (m_isInitialized)
                {
                    int index = comboBox.SelectedIndex;
                    controlComboBoxResolutionContinuous.SelectedIndex = index;
                }
            }
        }
 
        /// <summary>
        /// Sets the values for streaming.
        /// If streaming recording is off then enable all video format and add MJPEG.
        /// Streaming recording supports MJPEG , therefore update the frame rate and video format
        /// to support streaming recording.
        /// The default values for frame rate of streaming are used.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnStreamingForRecordingClick(object sender, RoutedEventArgs e)
        {
            // Turning streaming recording on or off rebuilds the video format list and adjusts the
            // frame rate, keeping the previous rate where the new lists allow it.
            Collection<string> VideoFormats = new Collection<string>();

            // The starting value is m_selectedFrameRateValue in invariant form; for example, 15
            // gives "15".
            string previousFrameRate = m_selectedFrameRateValue.ToString(CultureInfo.InvariantCulture);
            bool check = this.controlCheckBoxStreamingRec.IsChecked.Value;
            if (check)
            {
                string message = (string)Application.Current.FindResource("MsgStreamingForRecording");

                MessageBox.Show(this, message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Information);

                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "Streaming", bool.TrueString);

                #region Fix for bug 5833
                // When no list item is selected, the typed text is used instead. If that text
                // reads Not Specified, a positive m_selectedFrameRateValue is used, otherwise 5.
                if (-1 == controlComboBoxFrameRateContinuous.SelectedIndex)
                {
                    previousFrameRate = controlComboBoxFrameRateContinuous.Text;
                    if (previousFrameRate.Equals((String)Application.Current.FindResource("MsgNotSpecified")))
                    {
                        if (0 >= m_selectedFrameRateValue)
                        {
                            previousFrameRate = "5";
                        }
                        else
                        {
                            previousFrameRate = m_selectedFrameRateValue.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                }
                #endregion

                double value = double.NaN;
                if (double.TryParse(previousFrameRate, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out value))
                {
                    // Streaming caps the starting value at 10. Anything above 10 becomes "10" when
                    // IsVideoformatFramerateSupportedForAllCams accepts 10, otherwise "5". For
                    // example, 25 becomes "10", while 7.5 is left as it is.
                    if (10.0 < value)
                    {
                        if (!IsVideoformatFramerateSupportedForAllCams(10))
                        {
                            previousFrameRate = "5";
                        }
                        else
                        {
                            previousFrameRate = "10";
                        }
                    }
                }
                //for bug fix 8959.
                double frameRate;
                double limitValue = double.NaN;
                // CheckIfFramerateLimitedInRecording may lower the rate further to limitValue,
                // whose text is formatted with the invariant culture. If the text does not parse,
                // the limit check is skipped.
                if (double.TryParse(previousFrameRate, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out frameRate) &&
                    m_camSettingsMngr.CheckIfFramerateLimitedInRecording(frameRate, out limitValue))
                {
                    previousFrameRate = limitValue.ToString(CultureInfo.InvariantCulture);
                }
                if (value >= 30)
                {
                    SSSmallPopup ssSmallPopup = SSSmallPopup.GetInstance();
                    ssSmallPopup.ShowStreamingRecordingTooltip(controlComboBoxFrameRateContinuous, PlacementMode.Top,
                        this, check, false);
                }
                // The combo box itself is passed to SetFramerateValuesForStreamingRec. The
                // selection is applied again by text after both lists are rebuilt.
                controlComboBoxFrameRateContinuous.SelectedIndex = controlComboBoxFrameRateContinuous.Items.IndexOf(previousFrameRate);
                m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId, m_camId, controlComboBoxFrameRateContinuous, true);
                m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId, true, ref VideoFormats);

                // With streaming on, the format list is rebuilt with at most one entry, MJPEG, and
                // only when the manager reports it; otherwise the list stays empty.
                this.controlComboBoxVideoFormatContinuous.Items.Clear();
                for (int i = 0; i < VideoFormats.Count; i++)
                {
                    if (VideoFormats[i].Equals("MJPEG"))
                    {
                        this.controlComboBoxVideoFormatContinuous.Items.Add((String)Application.Current.FindResource("controlComboBoxMjpeg"));
                        break;
                    }
                }
            }
            else
            {
                // With streaming off, a typed frame rate is kept. Every MJPEG, MPEG-4 or H.264
                // format the manager reports is listed in the manager's order, and other names are
                // skipped.
                if (-1 == controlComboBoxFrameRateContinuous.SelectedIndex)
                {
                    previousFrameRate = controlComboBoxFrameRateContinuous.Text;
                }
                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous, String.Empty, "Streaming", bool.FalseString);
                m_camSettingsMngr.SetFramerateValuesForStreamingRec(m_ssgId, m_camId, controlComboBoxFrameRateContinuous, false);
                m_camSettingsMngr.GetVideoFormatValuesForStreamingRec(m_ssgId, m_camId, false, ref VideoFormats);
                this.controlComboBoxVideoFormatContinuous.Items.Clear();
                for (int i = 0; i < VideoFormats.Count; i++)
                {
                    if (VideoFormats[i].Equals("MJPEG"))
                    {
                        this.controlComboBoxVideoFormatContinuous.Items.Add((String)Application.Current.FindResource("controlComboBoxMjpeg"));
                    }
                    else if (VideoFormats[i].Equals("MPEG-4"))
                    {
                        this.controlComboBoxVideoFormatContinuous.Items.Add((String)Application.Current.FindResource("controlComboBoxMpeg4WithDash"));
                    }
                    else if (VideoFormats[i].Equals("H.264"))
                    {
                        this.controlComboBoxVideoFormatContinuous.Items.Add((String)Application.Current.FindResource("controlComboBoxH264WithPeriod"));
                    }
                }
            }
            // Selecting index 0 raises the video format handler for the first listed format, which
            // can enable or lock the frame rate combo.
            controlComboBoxVideoFormatContinuous.SelectedIndex = 0;
            controlComboBoxFrameRateContinuous.SelectedIndex = controlComboBoxFrameRateContinuous.Items.IndexOf(previousFrameRate);

            // Parameters are limited when Streaming for Recording is active
            if ((controlComboBoxFrameRateContinuous.SelectedIndex == -1)) //-1 if previous framerate is empty, not have item
            {
                controlComboBoxFrameRateContinuous.Text = previousFrameRate;

                m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM.VCM_RecordingMode.Continuous,
                    String.Empty, "FrameRate", controlComboBoxFrameRateContinuous.Text);
            }

            // Each motion settings tab of type RecordingSettingsTabItem receives the new streaming
            // state; other tab items are skipped.
            if (null != m_motionSSTab)
            {
                for (int i = 0; i < m_motionSSTab.Items.Count; i++)
                {
                    RecordingSettingsTabItem recordItem = m_motionSSTab.Items[i] as RecordingSettingsTabItem;
                    if (null != recordItem)
                    {
                        recordItem.OnStreamingForRecordingClick(check);
                    }
                }
            }

            // Plugins are notified last, after the cache and the lists reflect the new state.
            SendStreamingForRecordingToPlugins(check);
        }

        /// <summary>
        /// Disable video format combo box.
        /// </summary>
        private void DisableContinuousControls(bool isAlive)
        {
            // Format, aspect ratio, resolution and frame rate are always locked here. isAlive
            // affects only the advanced button and the audio box.
            this.controlComboBoxAspectRatioContinuous.IsEnabled = false;
            this.controlComboBoxResolutionContinuous.IsEnabled = false;
            this.controlComboBoxVideoFormatContinuous.IsEnabled = false;

            // The conditional operator binds after the whole && chain. The button follows isAlive
            // only when the status is usable, IsAxisCameraModel is false and
            // m_isControlCamerasPermitted is set; otherwise it is disabled.
            this.controlButtonAdvanced.IsEnabled = m_isCamNotErrorUnlicensedDisabled 
                && !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId)
                && m_isControlCamerasPermitted ? isAlive : false;

            this.controlCheckBoxAudioContinuous.IsEnabled = !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) &&
                m_isAudioSupported && isAlive != false && m_camSettDocForInit != null;
            this.controlComboBoxFrameRateContinuous.IsEnabled = false;

            // Under MJPEG the frame rate shows 5, selected from the list if present and set as
            // text otherwise. Any other format selects item 0.
            if (this.controlComboBoxVideoFormatContinuous.SelectedItem != null && ((string)Application.Current.FindResource("controlComboBoxMjpeg")).
                Equals(this.controlComboBoxVideoFormatContinuous.SelectedItem.ToString()))
            {
                int index = 0;
                index = this.controlComboBoxFrameRateContinuous.Items.IndexOf("5");
                if (-1 != index)
                {
                    this.controlComboBoxFrameRateContinuous.SelectedIndex = index;
                }
                else
                {
                    this.controlComboBoxFrameRateContinuous.Text = "5";
                }
            }
            else
            {
                this.controlComboBoxFrameRateContinuous.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// State of cam to decide control's enable/disable
        /// </summary>
        /// <param name="camStatus">input camera status string</param>
        /// <returns>true if camStatus is not disabled, error or unlicensed</returns>
        private bool IsCamNotErrorUnlicensedDisabled(string camStatus)
        {
            // The status is compared case-sensitively against three exact words. Any other text,
            // including null or empty, counts as usable and returns true.
            if ((string.Compare(camStatus, "Disabled") == 0) ||
                (string.Compare(camStatus, "Error") == 0) ||
                (string.Compare(camStatus, "Unlicensed") == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enable or disable the aspect ratio.
        /// If multiple cameras are selected then disable aspect ratio combo box.
        /// </summary>
        /// <param name="val">flag to enable or disable video format controls accordingly</param>
        private void EnableDisableContinuousControls(bool val)
        {
            // Aspect ratio is editable only when val is set, the format combo has item 0 selected
            // and IsAxisCameraModel is false for the current camera. The index, not the format
            // text, decides this.
            controlComboBoxAspectRatioContinuous.IsEnabled = val &&
                null != controlComboBoxVideoFormatContinuous.SelectedItem &&
                0 == controlComboBoxVideoFormatContinuous.SelectedIndex && !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId);

            // For several cameras, the combo is disabled again when any camera is an
            // IsAxisCameraModel model or the aspect ratio list has exactly one visible item; that
            // case also disables streaming recording. A camera with Disabled, Error or Unlicensed
            // status disables aspect ratio only. The loop stops at the first camera that triggers
            // either case.
            if (controlComboBoxAspectRatioContinuous.IsEnabled && 1 < m_cameraList.Count)
            {
                string ssgId = string.Empty;
                string camId = string.Empty;
                string status = string.Empty;
                int countOfVisibleInitem = 0;

                foreach (ComboBoxItem item in controlComboBoxAspectRatioContinuous.Items)
                {
                    if (System.Windows.Visibility.Visible == item.Visibility)
                    {
                        countOfVisibleInitem++;
                    }
                }

                for (int i = 0; i < m_cameraList.Count; i++)
                {
                    ssgId = GetSSGIdForCam(m_cameraList[i]);
                    camId = GetCamId(m_cameraList[i]);
                    status = GetCamStatus(m_cameraList[i]);
                    if (m_videoMngr.IsAxisCameraModel(ssgId, camId) || 1 == countOfVisibleInitem)
                    {
                        controlComboBoxAspectRatioContinuous.IsEnabled = false;
                        this.controlCheckBoxStreamingRec.IsEnabled = false;
                        break;
                    }

                    if (!IsCamNotErrorUnlicensedDisabled(status))
                    {
                        controlComboBoxAspectRatioContinuous.IsEnabled = false;
                        break;
                    }
                }
            }

            // Resolution follows aspect ratio. Index 0 (Not specified) disables it, and it is
            // enabled only while format item 0 is selected. In every other case its state is left
            // as it was.
            if (0 == controlComboBoxAspectRatioContinuous.SelectedIndex)
            {
                controlComboBoxResolutionContinuous.IsEnabled = false;
            }
            else
            {
                if (controlComboBoxVideoFormatContinuous.SelectedItem != null)
                {
                    if (0 == controlComboBoxVideoFormatContinuous.SelectedIndex)
                    {
                        controlComboBoxResolutionContinuous.IsEnabled = true;
                    }
                }
            }

            // The format combo is locked here whatever val is.
            controlComboBoxVideoFormatContinuous.IsEnabled = false;

            // Advanced settings need exactly one camera, a usable status, IsAxisCameraModel false
            // and m_isControlCamerasPermitted.
            controlButtonAdvanced.IsEnabled = m_isCamNotErrorUnlicensedDisabled && m_cameraList.Count == 1
                && !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) && m_isControlCamerasPermitted;

            // If MJPEG is selected then only enable frame rate combo
            controlComboBoxFrameRateContinuous.IsEnabled = (val && null != this.controlComboBoxVideoFormatContinuous.SelectedItem &&
               GetVideoFormat(controlComboBoxVideoFormatContinuous.SelectedItem.ToString()).Equals("MJPEG"));
            if (val)
            {
                // enable audio only if camera/viewer supports it
                if (1 == m_cameraList.Count)
                {
                    controlCheckBoxAudioContinuous.IsEnabled = m_isAudioSupported && m_camSettDocForInit != null;
                }
                else
                {
                    // For several cameras, m_isAudioSupported is recomputed and kept in the field;
                    // it is true only when every camera reports audio.
                    m_isAudioSupported = IsAudioSupportedForMulti();
                    controlCheckBoxAudioContinuous.IsEnabled = m_isAudioSupported;
                }
                bool isStreaming = false;
                // Streaming recording needs all of the following: the settings document's MJPEG
                // VideoFormat holds a FrameRateStreaming node with children, the camera status is
                // usable, and m_isScheduleForSingleCamera is set.
                if (null != m_camSettDocForInit)
                {
                    XmlNode mjpegFormat = m_camSettDocForInit.SelectSingleNode("descendant::VideoFormat[Value='MJPEG']");
                    if (mjpegFormat != null)
                    {
                        XmlNode mjpegFrameRate = mjpegFormat.SelectSingleNode("descendant::FrameRateStreaming");
                        if (null != mjpegFrameRate && mjpegFrameRate.HasChildNodes)
                        {
                            isStreaming = true;
                        }
                    }
                }
                controlCheckBoxStreamingRec.IsEnabled = isStreaming && m_isCamNotErrorUnlicensedDisabled && m_isScheduleForSingleCamera;
            }
            else
            {
                controlCheckBoxAudioContinuous.IsEnabled = false;
                controlCheckBoxStreamingRec.IsEnabled = false;
            }
        }

        /// <summary>
        /// Checks if audio is supported for multi configuration.
        /// </summary>
        /// <returns>true if audio is supported otherwise false</returns>
        private bool IsAudioSupportedForMulti()
        {
            // Starts true and stops at the first camera without audio, so an empty camera list
            // reports true.
            bool isAudioSupported = true;
            string ssgId = string.Empty;
            string camId = string.Empty;

            for (int i = 0; i < m_cameraList.Count; i++)
            {
                ssgId = GetSSGIdForCam(m_cameraList[i]);
                camId = GetCamId(m_cameraList[i]);

                if (!IsAudioSupported(ssgId, camId))
                {
                    isAudioSupported = false;
                    break;
                }
            }

            return isAudioSupported;
        }

        /// <summary>
        /// Check for the support of audio.
        /// </summary>
        /// <returns>true if supports otherwise false.</returns>
        private bool IsAudioSupported(string ssgId, string camId)
        {
            // Sends an XML query for the camera's AudioInfo feature to the camera settings
            // manager. Audio counts as supported whenever the XPath descendant::AudioInfo finds a
            // node in the returned document, whatever that node holds.
            bool isAudioSupported = false;
            XmlDocument opaqueDataDoc = CSM.CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(ssgId, camId, "<vbc:CameraInfo xmlns:vbc=\"http://www.selnevel.com/ns/networkcamera/VBC\"><vbc:AudioInfo/></vbc:CameraInfo>");
            XmlNode audioNode = opaqueDataDoc.SelectSingleNode("descendant::AudioInfo");
            if (null != audioNode)
            {
                isAudioSupported = true;
            }
            return isAudioSupported;
        }
        #endregion

        #region Methods

        /// <summary>
        /// This function compares the VF, AR and FR of every collection with the first collection.
        /// </summary>
        private void CompareAndRemoveUniqueValues()
        {
            // Prunes m_camSettDocForInit in place against each document in m_multiCamInfo in turn.
            // After the loop it holds only the video formats, with their aspect ratios, frame
            // rates and resolutions, that appear in every camera's document. Here "Unique" means
            // values not shared by all cameras.
            Dictionary<string, XmlDocument>.Enumerator enumerator = m_multiCamInfo.GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlNode baseNode = m_camSettDocForInit.DocumentElement;
                XmlNode inputNode = enumerator.Current.Value;

                //compare and remove unique configurations between start and end server for VF.
                RemoveUniqueVideoFormats(baseNode, inputNode);
            }
        }

        /// <summary>
        /// Compares and removes all the videoformats which are not unique.
        /// </summary>
        /// <param name="refNode">Base node</param>
        /// <param name="inputNode">the video format selection node.</param>
        private void RemoveUniqueVideoFormats(XmlNode refNode, XmlNode inputNode)
        {
            // Each reference VideoFormat is matched with input VideoFormats by equal Value text.
            // On a match, its aspect ratios and both frame rate lists (FrameRate and
            // FrameRateStreamingNode) are pruned against that input format. A reference format
            // with no match is removed. For example, reference MJPEG and H.264 checked against
            // input MJPEG keeps MJPEG and removes H.264.
            string refVideoFormatValue = string.Empty;
            string inputVideoFormatValue = string.Empty;

            //step 1 : select all the VF nodes in the camera collections.
            XmlNodeList refVideoFormats = refNode.SelectNodes("descendant::VideoFormat");
            XmlNodeList inputVideoFormat = inputNode.SelectNodes("descendant::VideoFormat");

            if (null != refVideoFormats && null != inputVideoFormat)
            {
                for (int parentCount = 0; parentCount < refVideoFormats.Count; parentCount++)
                {
                    //select the reference node.
                    XmlNode tmp1 = refVideoFormats[parentCount];

                    //read the innertext of value node from the base node.
                    refVideoFormatValue = tmp1.SelectSingleNode("descendant::Value").InnerText;

                    bool isVFPresentInAllCams = false;

                    for (int childCount = 0; childCount < inputVideoFormat.Count; childCount++)
                    {
                        //select the input node.
                        XmlNode tmp2 = inputVideoFormat[childCount];

                        //read the innertext of value node for the current camera.
                        inputVideoFormatValue = tmp2.SelectSingleNode("descendant::Value").InnerText;

                        // Two empty values never count as a match, so formats without a value are
                        // always removed.
                        if (!(String.IsNullOrEmpty(refVideoFormatValue) && String.IsNullOrEmpty(inputVideoFormatValue))
                        && String.Equals(refVideoFormatValue, inputVideoFormatValue))
                        {
                            RemoveUniqueAspectRatio(tmp1, tmp2);
                            RemoveUniqueFrameRate(tmp1, tmp2, "FrameRate");
                            RemoveUniqueFrameRate(tmp1, tmp2, FrameRateStreamingNode);
                            isVFPresentInAllCams = true;
                        }
                    }

                    if (!isVFPresentInAllCams)
                    {
                        refNode.RemoveChild(tmp1);
                    }
                }
            }
        }

        /// <summary>
        /// Compares and removes all the aspect ratio nodes that are not unique.
        /// </summary>
        /// <param name="refNode">the reference node.</param>
        /// <param name="inputNode">the node of the current camera.</param>
        private void RemoveUniqueAspectRatio(XmlNode refNode, XmlNode inputNode)
        {
            // Works like the format comparison one level down. A reference AspectRatio with an
            // equal Value in the input has its resolutions pruned against that input aspect ratio;
            // one with no equal Value is removed. For example, reference "4 : 3" and "16 : 9"
            // checked against input "4 : 3" keeps only "4 : 3".
            string refAspectRatioValue = string.Empty;
            string inputAspectRatioValue = string.Empty;

            //step 1 : select all the Aspect Ratio Nodes from both the cameras.
            XmlNodeList refAspectRatio = refNode.SelectNodes("descendant::AspectRatio");
            XmlNodeList inputAspectRatio = inputNode.SelectNodes("descendant::AspectRatio");


            if (null != refAspectRatio && null != inputAspectRatio)
            {
                for (int parentCount = 0; parentCount < refAspectRatio.Count; parentCount++)
                {
                    //select the reference node aspectratio node
                    XmlNode tmp1 = refAspectRatio[parentCount];

                    //select the <value> node from the ref node.
                    refAspectRatioValue = tmp1.SelectSingleNode("descendant::Value").InnerText;

                    bool isARValueUnique = false;

                    for (int childCount = 0; childCount < inputAspectRatio.Count; childCount++)
                    {
                        //select the input node.
                        XmlNode tmp2 = inputAspectRatio[childCount];

                        //read the innertext of value node for the current camera.
                        inputAspectRatioValue = tmp2.SelectSingleNode("descendant::Value").InnerText;

                        if (!(String.IsNullOrEmpty(refAspectRatioValue) && String.IsNullOrEmpty(inputAspectRatioValue))
                                       && String.Equals(refAspectRatioValue, inputAspectRatioValue))
                        {
                            RemoveUniqueResolution(tmp1, tmp2);
                            isARValueUnique = true;
                        }
                    }

                    if (!isARValueUnique)
                    {
                        refNode.RemoveChild(tmp1);
                    }
                }
            }
        }

        /// <summary>
        /// Compares and removes the non-unique frame rates.
        /// </summary>
        /// <param name="refNode">the reference node.</param>
        /// <param name="inputNode">the node of the current camera.</param>
        /// <param name="path">name of the frame rate node.</param>
        private void RemoveUniqueFrameRate(XmlNode refNode, XmlNode inputNode, string path)
        {
            // Compares the Option texts under the first node named by path on each side and
            // removes reference options with no equal input option. For example, reference 5, 10
            // and 30 checked against input 5 and 10 leaves 5 and 10. If either side lacks the
            // node, nothing is removed.
            string refFrameRateValue = string.Empty;
            string inputFrameRateValue = string.Empty;

            try
            {
                XmlNode refFRNode = refNode.SelectSingleNode("descendant::" + path);
                XmlNode inputFRNode = inputNode.SelectSingleNode("descendant::" + path);

                if (null != refFRNode && null != inputFRNode)
                {
                    XmlNodeList refFrameRateOptions = refFRNode.SelectNodes("descendant::Option");
                    XmlNodeList inputFrameRateOptions = inputFRNode.SelectNodes("descendant::Option");

                    if (null != refFrameRateOptions && null != inputFrameRateOptions)
                    {
                        for (int parentCount = 0; parentCount < refFrameRateOptions.Count; parentCount++)
                        {
                            //select the first node.
                            XmlNode refOptionNode = refFrameRateOptions[parentCount];

                            //read the innertext of value node from the base node.
                            refFrameRateValue = refOptionNode.InnerText;

                            bool isFRPresentInAllcams = false;

                            for (int childCount = 0; childCount < inputFrameRateOptions.Count; childCount++)
                            {
                                //select the first node.
                                XmlNode inputOptionNode = inputFrameRateOptions[childCount];

                                //read the innertext of value node for the current camera.
                                inputFrameRateValue = inputOptionNode.InnerText;

                                if (!(String.IsNullOrEmpty(refFrameRateValue) && String.IsNullOrEmpty(inputFrameRateValue)) &&
                                    String.Equals(refFrameRateValue, inputFrameRateValue))
                                {
                                    isFRPresentInAllcams = true;
                                }
                            }

                            if (!isFRPresentInAllcams)
                            {
                                refFRNode.RemoveChild(refOptionNode);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares and removes the non-unique resolution.
        /// </summary>
        /// <param name="refNode">the reference node.</param>
        /// <param name="inputNode">the node of the current camera.</param>
        private void RemoveUniqueResolution(XmlNode refNode, XmlNode inputNode)
        {
            string refResolutionValue = string.Empty;
            string inputResolutionValue = string.Empty;

            // Options are taken from every descendant of the aspect ratio nodes. Unmatched ones
            // are removed from the first Resolution node, and nothing is removed when that node is
            // missing.
            XmlNode refResolutionNode = refNode.SelectSingleNode("descendant::Resolution");
            XmlNodeList refResolutions = refNode.SelectNodes("descendant::Option");
            XmlNodeList inputResolutions = inputNode.SelectNodes("descendant::Option");

            if (null != refResolutions && null != inputResolutions)
            {
                for (int parentCount = 0; parentCount < refResolutions.Count; parentCount++)
                {
                    //select the first node.
                    XmlNode refOptionNode = refResolutions[parentCount];

                    //read the innertext of value node from the base node.
                    refResolutionValue = refOptionNode.InnerText;

                    bool isResoultionPresentInAllCams = false;

                    for (int childCount = 0; childCount < inputResolutions.Count; childCount++)
                    {
                        //select the first node.
                        XmlNode inputOptionNode = inputResolutions[childCount];

                        //read the innertext of value node for the current camera.
                        inputResolutionValue = inputOptionNode.InnerText;

                        if (!(String.IsNullOrEmpty(refResolutionValue) && String.IsNullOrEmpty(inputResolutionValue)) &&
                            String.Equals(refResolutionValue, inputResolutionValue))
                        {
                            isResoultionPresentInAllCams = true;
                        }
                    }

                    if (!isResoultionPresentInAllCams && refResolutionNode != null)
                    {
                        refResolutionNode.RemoveChild(refOptionNode);
                    }
                }
            }
        }

        /// <summary>
        /// Gets duration of the scheduled task through time span.
        /// </summary>
        /// <param name="startTime">the date time for the start time.</param>
        /// <param name="endTime">the date time for the end time</param>
        /// <param name="span">the timespan declared in the calling function.</param>
        private void GetDuration(DateTime startTime, DateTime endTime, ref TimeSpan span)
        {
            // Returns the length from start to end through span. Equal times mean a full 24 hours,
            // and an end earlier than the start is taken to fall on the next day. For example,
            // 22:00 to 02:00 gives -20 h, so a day is added to the end and span becomes 4 h.
            span = endTime - startTime;
            if (0 == span.TotalSeconds)
            {
                span = new TimeSpan(24, 0, 0);
            }
            else if (0 > span.TotalSeconds)
            {
                endTime = endTime.AddDays(1);
                span = endTime - startTime;
            }
        }

        #endregion

        #region Window Handlers

        /// <summary>
        /// Handles the closing event of the window.
        /// Clears resource for VPM's plugin and unregisters for
        /// VCM's callback to update UI control's when data is modified.
        /// If not result result stores initial settings as Settings not applied.
        /// </summary>
        /// <param name="sender">Object that invokes this event.</param>
        /// <param name="e">Event arguments</param>
        private void OnClosing(object sender, EventArgs e)
        {
            // Clears the Content of every tab in the plugin tab controls hosted in the placement
            // grid, detaching plugin UI from this window before the plugin handlers are removed
            // below.
            for (int i = 0; i < controlGridPluginTargetPlacement.Children.Count; i++)
            {
                UIElement element = controlGridPluginTargetPlacement.Children[i];
                TabControl tabControl = element as TabControl;

                if (null != tabControl)
                {
                    for (int j = 0; j < tabControl.Items.Count; j++)
                    {
                        TabItem tabItem = tabControl.Items[j] as TabItem;
                        if (null != tabItem)
                        {
                            tabItem.Content = null;
                        }
                    }
                }
            }
            string camState;
            // When m_result is false, m_loadDoc is rebuilt through TransformToCameraSettingsInfo
            // from the camera's current state as reported by the video manager.
            if (!m_result)
            {
                camState = VVM.VVM_VideoMngr.GetInstance().GetCurrentState(m_ssgId, m_camId);
                m_loadDoc = this.m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, camState);
            }

            // Live video started for motion detection is stopped only in single-camera mode.
            if (1 == m_cameraList.Count)
            {
                if (m_isMotionDetectionSSVideoStarted)
                {
                    StopLiveVideo();
                }
            }

            // Remove VPM's handler
            VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
            // Plugin handlers are removed for every unified id cached under m_ssgId.
            Collection<int> unifiedIdsInCache = pluginMngr.GetListOfUnifiedIds(m_ssgId);
            PluginControlHandler(pluginMngr, unifiedIdsInCache, m_ssgId, PluginAction.RemovePluginHandler);

            // Unregister for callbacks.
            ViewerUIUtilities.VcmConfigMngr.UnregisterForCamStatus(CameraStatusUpdate);
            m_configMngr.UnregisterForOpaqueData(RefreshUiBasedOnModifiedOpaqueData);
            m_configMngr.UnregisterForSpecificPermissions(ExecuteOnSettingsConflict);
            m_configMngr.UnregisterClient(OnConfigUpdateCallback);

            // With several cameras, each camera's status callback is removed and its camera object
            // disconnected, and every callback object is detached, disposed and dropped.
            // m_multiCamCallback must hold one entry per camera, in m_cameraList order. With one
            // camera, only the current camera's callback and connection are released.
            if (1 < m_cameraList.Count)
            {
                string ssgId = string.Empty;
                string camId = string.Empty;

                for (int i = 0; i < m_cameraList.Count; i++)
                {
                    ssgId = GetSSGIdForCam(m_cameraList[i]);
                    camId = GetCamId(m_cameraList[i]);
                    m_videoMngr.RemoveStatusCallback(ssgId, camId, m_multiCamCallback[i]);
                    m_videoMngr.DisconnectCameraObject(ssgId, camId);

                    m_multiCamCallback[i].OnStatusCallback = null;
                    m_multiCamCallback[i].Dispose();
                    m_multiCamCallback[i] = null;
                }

                m_multiCamCallback.Clear();
                m_multiCamCallback = null;
            }
            else
            {
                m_videoMngr.RemoveStatusCallback(m_ssgId, m_camId, m_cameraCallback);
                m_videoMngr.DisconnectCameraObject(m_ssgId, m_camId);
            }
            // Dispose runs last, after every callback is unregistered. m_self is then cleared so
            // the instance is no longer referenced through that field.
            Dispose();
            m_self = null;
        }

        #endregion
    }
}
