/*
 * Validates and collects the data for one new schedule entry, keeping the start-time, end-time and
 * duration fields consistent with each other. Editing the duration (spin box, arrow keys or focus
 * loss) recomputes the end time through UpdateEndTime, while setting start or end recomputes the
 * duration through UpdateDuration. PerformCheckOnDialog runs the checks in a fixed order: days or
 * special-day range, recording mode, plugin settings, minimum length, then overlaps. The overlap
 * step fills m_camNodeAddSched with the cameras that can take the entry. CollectData then builds a
 * VCM_RecordingModes from the continuous checkbox, the checked plugin rows,
 * m_advancedRecordingSettingsCache and m_camSettingsMngr.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using Viewer.Interfaces;

namespace Viewer
{
   /// <summary>
   /// Interaction logic for AddScheduleItem.xaml
   /// </summary>
   public sealed partial class AddScheduleItem : Window, IDisposable, IModalProperty, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM.VCM_RecordingModes>
   {
       #region EventHandlers
       //triggered when the duration spinbox value changes
       private void ScrollDurationValueChanged(object sender, RoutedEventArgs e)
       {
           //if there is no change to the spinbox, do nothing.
           if (controlScrollBarDurationTime.Value == 0)
           {
           }
               //if the spinbox up/down arrows are clicked, then is invalid number, set it to '00'
           else if (!ViewerUIUtilities.IsNumber(controlTextBoxDurationHour.Text) || !ViewerUIUtilities.IsNumber(controlTextBoxDurationMinute.Text))
           {
               // Reached when a duration box holds text that is not a number. Only the box that
               // has focus is reset, the minute box if focused and the hour box otherwise, and the
               // end time is not recomputed on this path.
               if (controlTextBoxDurationMinute.IsFocused)
                   controlTextBoxDurationMinute.Text = "00";
               else controlTextBoxDurationHour.Text = "00";

               // Zero is the resting value: a click moves the scroll bar to 1 or -1, the handler
               // acts on that sign, and putting it back to 0 lets the next click register the same
               // way.
               controlScrollBarDurationTime.Value = 0;
           }
               //otherwise, do the time calculation and adjustment
           else
           {
               // Holds the parsed value of whichever duration box is being stepped.
               int temp;

               //if increment by one
               if (controlScrollBarDurationTime.Value == 1)
               {
                   //if it's not in hour text box and it's not (24:00) in duration time and it's already reached 24hr
                   if (controlTextBoxDurationMinute.IsFocused && controlTextBoxDurationHour.Text != "24")
                   {
                       // Minutes wrap without carrying into the hour, for example "59" becomes 60,
                       // which FormatTimeToString turns into "00" while the hour stays the same.
                       // While the hour reads "24", minute steps are ignored so the duration
                       // cannot go past 24:00.
                       temp = Int32.Parse(controlTextBoxDurationMinute.Text);
                       controlTextBoxDurationMinute.Text = FormatTimeToString(++temp, false);
                       controlTextBoxDurationMinute.SelectAll();
                   }
                   else if (!controlTextBoxDurationMinute.IsFocused) //if the minute box is in focus, let the hour increment by one
                   {
                       // Focus moves to the hour box so later clicks keep stepping the hour. From
                       // 23 the duration jumps to exactly 24:00. From 24, 25 is passed to
                       // FormatTimeToString, which gives "00", so the hour cycles 00, 01 … 23, 24,
                       // 00.
                       temp = Int32.Parse(controlTextBoxDurationHour.Text);
                       controlTextBoxDurationHour.Focus();
                       if (temp == 23)
                       {
                           controlTextBoxDurationHour.Text = "24";
                           controlTextBoxDurationMinute.Text = "00";
                       }
                       else controlTextBoxDurationHour.Text = FormatTimeToString(++temp, true);
                       controlTextBoxDurationHour.SelectAll();
                   }
               }
                   //if decrement by one
               else if (controlScrollBarDurationTime.Value == -1)
               {
                   //if it's not in hour text box and it's not (24:00) in duration time and it's already reached 24hr
                   if (controlTextBoxDurationMinute.IsFocused && controlTextBoxDurationHour.Text != "24")
                   {
                       // Minutes wrap downward without borrowing: "00" becomes -1, which
                       // FormatTimeToString turns into "59".
                       temp = Int32.Parse(controlTextBoxDurationMinute.Text);
                       controlTextBoxDurationMinute.Text = FormatTimeToString(--temp, false);
                       controlTextBoxDurationMinute.SelectAll();
                   }
                       //if the minute box is in focus, let the hour decrement by one
                   else if (!controlTextBoxDurationMinute.IsFocused)
                   {
                       // Stepping down from 0 wraps to the 24:00 maximum. From 24 the result is
                       // 23, and from 1 it is "00". The -1 case of FormatTimeToString is never
                       // reached here because 0 is handled first.
                       temp = Int32.Parse(controlTextBoxDurationHour.Text);
                       controlTextBoxDurationHour.Focus();

                       if (temp == 0)
                       {
                           controlTextBoxDurationHour.Text = "24";
                           controlTextBoxDurationMinute.Text = "00";
                       }
                       else controlTextBoxDurationHour.Text = FormatTimeToString(--temp, true);

                       controlTextBoxDurationHour.SelectAll();
                   }
               }

               // The scroll bar is reset, then the end time is recomputed from the start time and
               // the new duration.
               controlScrollBarDurationTime.Value = 0;
               UpdateEndTime();
           }
       }
       
       //triggered when a numeric textbox lost focus
       private void TimeLostFocus(object sender, RoutedEventArgs e)
       {
           // When the hour reads 24 or more, the duration is clamped to 24:00 whichever box lost
           // focus, so "30" in the hour box gives "24" and "00". Otherwise only the box that lost
           // focus is reformatted. Non-numeric text in the box that lost focus becomes "00".
           var textBox = sender as TextBox;
           
           //if not a valid number, set to default '00'
           if (ViewerUIUtilities.IsNumber(textBox.Text))
           {
               //if it exceeds 24, set it to 24 hours 
               if (ViewerUIUtilities.IsNumber(controlTextBoxDurationHour.Text) && Int32.Parse(controlTextBoxDurationHour.Text) >= 24)
               {
                   controlTextBoxDurationHour.Text = "24";
                   controlTextBoxDurationMinute.Text = "00";
               }
                   //otherwise, format the string to the proper format
               else
               {
                   if (textBox.Equals(controlTextBoxDurationHour))
                       controlTextBoxDurationHour.Text = FormatTimeToStringOnLostFocus(Int32.Parse(textBox.Text), true);
                   else if (textBox.Equals(controlTextBoxDurationMinute))
                       controlTextBoxDurationMinute.Text = FormatTimeToStringOnLostFocus(Int32.Parse(textBox.Text), false);
               }
           }
           else
               textBox.Text = "00";

           // Runs on every path, including after a reset to "00", so the end time always reflects
           // the current duration text.
           UpdateEndTime();
       }
       /// <summary>
       /// Selecting the whole text on focus makes the next typed digits replace the value instead
       /// of appending to it.
       /// </summary>
       private void TimeGotFocus(object sender, RoutedEventArgs e)
       {
           var addedItemDuration = sender as TextBox;

           if (addedItemDuration != null) addedItemDuration.SelectAll();
       }
       /// <summary>
       /// Up and Down step the value through OnUpDownKeyPressed, then raise LostFocus on the box so
       /// its normalising and end-time handlers run while keyboard focus stays where it is. All
       /// other keys go to InputValidator.NumericKeyDownHandler.
       /// </summary>
       private void TimePreviewKeyDown(object sender, KeyEventArgs e)
       {
           switch (e.Key)
           {
               case (Key.Up):
               case (Key.Down): //if the key down or up is pressed, treat as if the textbox loses focus
                   OnUpDownKeyPressed(sender, e.Key); //spinbox's behavior is identical to up/down key presses
                   var textBox = sender as TextBox;
                   if (textBox != null)
                   {
                       textBox.RaiseEvent(new RoutedEventArgs(LostFocusEvent));  //cause the updates of the values
                       textBox.SelectAll();                                                        //and highlight the selected textbox value
                       e.Handled = true;                                                           //pressing up/down does not make the textbox lost focus                   
                   }
                   break;
               default:
                   InputValidator.NumericKeyDownHandler(sender, e);
                   break;
           }
       }
       #endregion

       #region public Methods
       //update the text for scheduled duration base on the modifiable start and end time of the schedule item
       public void UpdateDuration(object sender, RoutedEventArgs e)
       {
           //if it is not in the default state
           if (ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text) &&
               ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text) &&
               ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text) &&
               ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text))
           {
               // n and m are the start and end minutes. The hour span is end hour minus start
               // hour, plus 24 when the range crosses midnight. Example: 22:30 to 01:15 gives 24 -
               // 22 + 1 = 3 hours.
               int n = Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text),
                   m = Int32.Parse(controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text),
                    hour, min, spanHour;

               hour = Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text);
               spanHour = Int32.Parse(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text) - hour;

               if (spanHour < 0) spanHour = 24 - hour + Int32.Parse(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text);

               // min is 60 - start minute + end minute, so one hour is borrowed whenever it falls
               // below 60. Example: 08:30 to 10:15 gives min 45 and span 2 - 1 = 1, so 01:45. With
               // 08:15 to 10:30, min is 75, reduced to 15, and the hour stays 2. Exactly 60 keeps
               // the hour and formats the minutes as "00".
               min = 60 - n + m;
               if (min > 60) min = min % 60;
               else if (min < 60) spanHour--;

               // A span of -1, as in 10:30 to 10:15, becomes "23" here, giving 23:45. Equal start
               // and end times give 00:00, which the next test turns into a full 24 hours.
               controlTextBoxDurationHour.Text = FormatTimeToString(spanHour, true);
               controlTextBoxDurationMinute.Text = FormatTimeToString(min, false);

               //if the duration exceeds 24hr after calculation, set it to 24hr exactly
               if (controlTextBoxDurationHour.Text.CompareTo("00") == 0 && controlTextBoxDurationMinute.Text.CompareTo("00") == 0)
                   controlTextBoxDurationHour.Text = "24";

           }
       }

       /// <summary>
       /// Arrow keys are turned into the same direction sign a mouse wheel would give: Up or Left
       /// is +1, meaning the previous item, and Down or Right is -1, meaning the next item. The
       /// value is stored in m_delta, which both combo boxes share. With the drop-down open, the
       /// key is left to the list's own navigation.
       /// </summary>
       private void OnAspectRatioPreviewKeyDown(object sender, KeyEventArgs e)
       {
           ComboBox aspectBox = sender as ComboBox;
           if (aspectBox.IsDropDownOpen) return;

           if (e.Key == Key.Up || e.Key == Key.Left)
           {
               m_delta = 1;
           }
           else if (e.Key == Key.Down || e.Key == Key.Right)
           {
               m_delta = -1;
           }
           else
           {
               m_delta = 0;
           }

           // Every key except Tab is swallowed so the combo box's built-in keyboard selection does
           // not also move, while Tab still moves focus away.
           if (e.Key != Key.Tab)
           {
               e.Handled = true;
           }

           // A null argument tells the wheel handler to use the m_delta just set instead of a
           // wheel delta.
           OnAspectRatioPreviewMouseWheel(sender, null);
       }

       /// <summary>
       /// Moves the selection one visible item at a time. A positive delta (wheel up) searches
       /// backwards and a negative one forwards, skipping items whose Visibility is not Visible.
       /// Nothing changes at either end of the list or when the delta is 0. Example: with index 3
       /// selected, item 2 hidden and item 1 visible, a wheel-up selects index 1.
       /// </summary>
       private void OnAspectRatioPreviewMouseWheel(object sender, MouseWheelEventArgs e)
       {
           ComboBox aspectBox = sender as ComboBox;

           if (aspectBox.IsDropDownOpen || !aspectBox.IsFocused) { return; }

           if (e != null)
           {
               m_delta = e.Delta;
               e.Handled = true;
           }

           if (m_delta > 0)
           {
               for (int i = aspectBox.SelectedIndex - 1; 0 <= i; i--)
               {
                   // Each item is read as a ComboBoxItem so its Visibility can be tested.
                   ComboBoxItem item = aspectBox.Items[i] as ComboBoxItem;
                   if (item.Visibility == Visibility.Visible)
                   {
                       aspectBox.SelectedIndex = i;
                       return;
                   }
               }
           }
           else if (m_delta < 0)
           {
               for (int i = aspectBox.SelectedIndex + 1; i < aspectBox.Items.Count; i++)
               {
                   ComboBoxItem item = aspectBox.Items[i] as ComboBoxItem;
                   if (item.Visibility == Visibility.Visible)
                   {
                       aspectBox.SelectedIndex = i;
                       return;
                   }
               }
           }
       }

       /// <summary>
       /// Same key-to-direction mapping as the aspect-ratio box, sharing m_delta, and handing off
       /// to OnResolutionPreviewMouseWheel with a null argument.
       /// </summary>
       private void OnResolutionPreviewKeyDown(object sender, KeyEventArgs e)
       {
           ComboBox resolutionBox = sender as ComboBox;
           if (resolutionBox.IsDropDownOpen) return;

           if (e.Key == Key.Up || e.Key == Key.Left)
           {
               m_delta = 1;
           }
           else if (e.Key == Key.Down || e.Key == Key.Right)
           {
               m_delta = -1;
           }
           else
           {
               m_delta = 0;
           }

           if (e.Key != Key.Tab)
           {
               e.Handled = true;
           }

           OnResolutionPreviewMouseWheel(sender, null);
       }

       /// <summary>
       /// Same visible-item stepping as the aspect-ratio box: positive delta means the previous
       /// visible item, negative means the next, and the search stops at the list ends.
       /// </summary>
       private void OnResolutionPreviewMouseWheel(object sender, MouseWheelEventArgs e)
       {
           ComboBox resolutionBox = sender as ComboBox;

           if (resolutionBox.IsDropDownOpen || !resolutionBox.IsFocused) { return; }

           if (e != null)
           {
               m_delta = e.Delta;
               e.Handled = true;
           }

           if (m_delta > 0)
           {
               for (int i = resolutionBox.SelectedIndex - 1; 0 <= i; i--)
               {
                   ComboBoxItem item = resolutionBox.Items[i] as ComboBoxItem;
                   if (item.Visibility == Visibility.Visible)
                   {
                       resolutionBox.SelectedIndex = i;
                       return;
                   }
               }
           }
           else if (m_delta < 0)
           {
               for (int i = resolutionBox.SelectedIndex + 1; i < resolutionBox.Items.Count; i++)
               {
                   ComboBoxItem item = resolutionBox.Items[i] as ComboBoxItem;
                   if (item.Visibility == Visibility.Visible)
                   {
                       resolutionBox.SelectedIndex = i;
                       return;
                   }
               }
           }
       }


       #endregion

       #region Helpers

       /// <summary>
       /// return true if days checkBoxes are valid
       /// ensures at least one day is selected
       /// </summary>
       /// <returns></returns>
       private bool CheckDayRepeatingValidity()
       {
           //ensure at least one day is checked
           if (controlCheckBoxMondayShortForm.IsChecked == true ||
               controlCheckBoxTuesdayShortForm.IsChecked == true ||
               controlCheckBoxWednesdayShortForm.IsChecked == true ||
               controlCheckBoxThursdayShortForm.IsChecked == true ||
               controlCheckBoxFridayShortForm.IsChecked == true ||
               controlCheckBoxSaturdayShortForm.IsChecked == true ||
               controlCheckBoxSundayShortForm.IsChecked == true)
           {
               // Comparing IsChecked with true means an indeterminate (null) checkbox counts as
               // unchecked.
               return true;
           }

           return false;
       }


       /// <summary>
       /// return a string of the time value that corressponds to the part in 
       /// the duration and period of the schedule item
       /// convert to string
       /// </summary>
       /// <param name="value"></param>
       /// <param name="isHour"></param>
       /// <returns></returns>
       private string FormatTimeToString(int value, bool isHour)
       {
           // Rules for hours: above 23 or below -1 the value becomes 0, and -1 becomes 23. Rules
           // for minutes: above 59 the value becomes 0, and below 0 it becomes 59. Values under 10
           // get a leading zero. Examples: (24, true) gives "00", (-1, true) gives "23", (60,
           // false) gives "00", (-1, false) gives "59" and (7, false) gives "07". "24" is never
           // produced here, so callers write it directly.
           if ((isHour && value > 23) || (isHour && value < -1)) value = 0;

           if (isHour && value == -1) value = 23; //just for decrement from one to zero
           else
           {
               if (value > 59) value = 0;
               if (value < 0) value = 59;
           }

           if (value < 10) return "0" + value.ToString();
           else return value.ToString();

       }

       /// <summary>
       /// returns false if the new schedule item dialog should not closed since the condition for 
       /// closing is not met. Otherwise, register the new schedule item data to the csm state.
       /// / </summary>
       /// <returns></returns>
       private bool PerformCheckOnDialog()
       {
           // Each failed check shows a message box and returns false so the dialog stays open.
           // Later checks are reached only after the earlier ones pass.
           string caption = (string)Application.Current.FindResource("MsgProductName");
           bool hasPluginChecked = false;

           // In DayMode at least one weekday must be checked. On the other tab the entry must end
           // within the same day instead.
           if (m_tab == (int)SboxState.DayMode)
           {
               if (!CheckDayRepeatingValidity())
               {
                   MessageBox.Show((string)Application.Current.FindResource("MsgNoSelectedScheduleDay"), caption, MessageBoxButton.OK,
                                   MessageBoxImage.Exclamation);
                   return false;
               }
           }
           else //check if any special days contains invalid date
           {
               //if it is not the defeault display, check if it exceeds the max value of each day
               if (ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text))
               {
                   // Start plus duration may total at most 1440 minutes. Example: a 20:00 start
                   // with a 05:00 duration is 1200 + 300 = 1500, which is rejected, while a 00:00
                   // start with 24:00 is exactly 1440 and allowed. A duration box that fails
                   // TryParse counts as 0.
                   int x, y, h, min;
                   Int32.TryParse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text, out x);
                   Int32.TryParse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text, out y);
                   Int32.TryParse(controlTextBoxDurationHour.Text, out h);
                   Int32.TryParse(controlTextBoxDurationMinute.Text, out min);

                   //the special day tab will be invalid if the start time + duration is exceeding the same day
                   if (((x * 60) + y) + ((h * 60) + min) > 1440)
                   {
                       MessageBox.Show((string)Application.Current.FindResource("MsgSpecialDayTimeError"), caption,
                                       MessageBoxButton.OK, MessageBoxImage.Exclamation);
                       return false;
                   }
               }
           }

           //check pluign recording, at least one plugin must be specified if continuous recording is not check
           hasPluginChecked = HasPluginChecked() > 0;

           // Either continuous recording or at least one plugin mode must be selected.
           if (controlCheckBoxContinuous.IsChecked == false && hasPluginChecked == false)
           {
               MessageBox.Show((string)Application.Current.FindResource("MsgNoSelectedRecordingMode"), caption, MessageBoxButton.OK,
                               MessageBoxImage.Exclamation);
               return false;
           }

           //send out the message if the plugin settings are not valid
           if (m_cameraList.Count == 1)
           {
               // Plugin settings are validated only when the entry is for exactly one camera.
               if (!PerformPluginsSettingsCheck())
                   return false;
           }

           //if the duration hour is 0, the duration minute cannot be less than 15 inclusive
           if (string.Compare(controlTextBoxDurationHour.Text, "00") == 0)
           {
               // Applies only when the hour text is exactly "00". 00:10 is rejected, while 00:15
               // and 01:05 pass.
               if (ViewerUIUtilities.IsNumber(controlTextBoxDurationMinute.Text))
               {
                   int tempMin = Int32.Parse(controlTextBoxDurationMinute.Text);
                   if (tempMin < 15)
                   {
                       MessageBox.Show((string)Application.Current.FindResource("MsgInvalidDurationError"), caption,
                                       MessageBoxButton.OK, MessageBoxImage.Exclamation);
                       return false;
                   }
               }
           }

           //check schedule overlap
           if (HasScheduleItemOverlap())
           {
               // HasScheduleItemOverlap has just put every conflict-free camera into
               // m_camNodeAddSched. If that list is empty, no camera can take the entry, and the
               // message differs for a single camera and several.
               if (m_camNodeAddSched.Count == 0)
               {
                   if (m_cameraList.Count == 1)
                       MessageBox.Show((string)Application.Current.FindResource("MsgScheduleOverlap"), caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                   else MessageBox.Show((string)Application.Current.FindResource("MsgMultipleSchedAddAllFail"), caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                   return false;
               }

               //if two or more camera has criteria match, display error messages regarding which cameras
               //have conflicted schedule/time slot
               if (m_camNodeAddSched.Count < m_cameraList.Count)
               {
                   // Some cameras conflict: their non-empty CameraName values are listed one per
                   // line in the prompt. OK goes on with only the conflict-free cameras, and
                   // Cancel keeps the dialog open.
                   string message = String.Empty;

                   for (int j = 0; j < m_cameraList.Count; j++)
                   {
                       if (!m_camNodeAddSched.Contains(m_cameraList[j]))
                       {
                           XmlNode nameNode = m_cameraList[j].SelectSingleNode("CameraName");
                           if (nameNode != null)
                           {
                               String tempStr = nameNode.InnerText;
                               if (!string.IsNullOrEmpty(tempStr))
                               {
                                   message = message + "\n" +
                                             tempStr;
                               }
                           }
                       }
                   }

                   String msg = string.Format((string)Application.Current.FindResource("MsgSchedulingConflictMultipleCamerasError"), message);
                   MessageBoxResult res = MessageBox.Show(msg, caption,
                                                          MessageBoxButton.OKCancel,
                                                          MessageBoxImage.Exclamation);
                   if (res == MessageBoxResult.Cancel) return false;
               }
           }
           // On success, m_camNodeAddSched holds the cameras the entry is for, or is cleared if
           // the start and end fields were not numbers.
           return true;

       }

       /// <summary>
       /// return even if one of the camera has conflict
       /// </summary>
       private bool HasScheduleItemOverlap()
       {
           // Returns true if any camera has a conflict, and rebuilds m_camNodeAddSched with the
           // cameras that have none. If a start or end field is not numeric, it returns false and
           // leaves m_camNodeAddSched unchanged.
           bool flag = false;

           if (ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text) &&
                   ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text))
           {
               #region declaration
               // Both times are placed on the same dummy date so they can be compared. An end at
               // or before the start is moved to the next day, so 22:00 to 02:00 spans four hours
               // and equal times span a full day.
               DateTime sTime = new DateTime(1, 1, 1, Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text),
                       Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text), 0);
               DateTime eTime = new DateTime(1, 1, 1, Int32.Parse(controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text),
                   Int32.Parse(controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text), 0);
               #endregion
               if (eTime <= sTime)
                   eTime = eTime.AddDays(1);

               // Cleared first so the list reflects only this check.
               m_camNodeAddSched.Clear();

               for (int j = 0; j < m_cameraList.Count; j++)
               {
                   // In DayMode every checked weekday is tested. Because && binds tighter than ||,
                   // CheckForOverlap runs only for checked days and stops at the first conflict. A
                   // camera is added only if none of its checked days conflict.
                   if (m_tab == (int)SboxState.DayMode)
                   {
                       if (controlCheckBoxMondayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Monday, m_schedId) ||
                       controlCheckBoxTuesdayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Tuesday, m_schedId) ||

                       controlCheckBoxWednesdayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Wednesday, m_schedId) ||

                       controlCheckBoxThursdayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Thursday, m_schedId) ||

                       controlCheckBoxFridayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Friday, m_schedId) ||

                       controlCheckBoxSaturdayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Saturday, m_schedId) ||

                       controlCheckBoxSundayShortForm.IsChecked == true &&
                           CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.Sunday, m_schedId))
                       {
                           flag = true;
                       }
                       else
                       {
                           m_camNodeAddSched.Add(m_cameraList[j]);
                       }
                   }
                   else
                   {
                       // The special-day tab is tested once with SchedDayMode.None instead of per
                       // weekday.
                       if (CheckForOverlap(m_cameraList[j], m_tab, sTime, eTime, (int)SchedDayMode.None, m_schedId))
                           flag = true;
                       else m_camNodeAddSched.Add(m_cameraList[j]);
                   }
               }
           }

           return flag;
       }

       //update the displayed end time base on the modifiable start time and duration time
       public void UpdateEndTime()
       {
           //if it is not in the default state
           if (ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text) &&
               ViewerUIUtilities.IsNumber(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text) &&
               ViewerUIUtilities.IsNumber(controlTextBoxDurationHour.Text) &&
               ViewerUIUtilities.IsNumber(controlTextBoxDurationMinute.Text))
           {
               // The end time is start plus duration, wrapped at 24 hours. Example: a 22:50 start
               // with a 01:20 duration gives hour 23 and minutes 70 - 60 = 10. The wrapped minutes
               // are smaller than the start minutes, so one hour is carried, giving 24, which
               // formats as "00", so the end is 00:10.
               int hourVar =
                   Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxHour.Text);
               int minVar = Int32.Parse(controlViewerTimeEditSpinBoxStartTime.controlTextBoxMinute.Text);
               int durationHour = Int32.Parse(controlTextBoxDurationHour.Text),
                   durationMinute = Int32.Parse(controlTextBoxDurationMinute.Text),
                                   hour, min;

               hour = hourVar + durationHour;
               // One subtraction is enough because the largest sum is 23 + 24 = 47.
               if (hour >= 24) hour -= 24;

               min = minVar + durationMinute;
               if (min >= 60) min -= 60;

               //increment the hour by one if the start time exceeds the end time after calculation
               if (minVar > min) hour++;

               // A carried hour of 24 is turned into "00" by FormatTimeToString.
               controlViewerTimeEditSpinBoxEndTime.controlTextBoxHour.Text = FormatTimeToString(hour, true);
               controlViewerTimeEditSpinBoxEndTime.controlTextBoxMinute.Text = FormatTimeToString(min, false);
           }
       }


       #endregion

       #region IScheduleItemEdit Methods
       //set the textbox's text of the start and end time to the time stored in SchemaDailyDaily
       public DateTime StartTime
       {
           get { return controlViewerTimeEditSpinBoxStartTime.Time; }
           set 
           { 
               // Setting the start keeps the end as it is and recomputes the duration from the
               // pair. EndTime below does the same.
               controlViewerTimeEditSpinBoxStartTime.Time = value;
               UpdateDuration(null, null);
           }
       }

       public DateTime EndTime
       {
           get { return controlViewerTimeEditSpinBoxEndTime.Time; }
           set
           {
               controlViewerTimeEditSpinBoxEndTime.Time = value;
               UpdateDuration(null, null);
           }
       }

       /// <summary>
       /// Both ends are set before a single duration update, so the duration is never computed from
       /// a half-updated pair.
       /// </summary>
       public void SetScheduleTimeRange(DateTime startTime, DateTime endTime)
       {
           controlViewerTimeEditSpinBoxStartTime.Time = startTime;
           controlViewerTimeEditSpinBoxEndTime.Time = endTime;
           UpdateDuration(null, null);
       }

       /// <summary>
       /// Only ever checks a box and never clears one, so repeated calls accumulate days. A name
       /// matching no case changes nothing.
       /// </summary>
       public void SetScheduleDay(int day)
       {
           switch (ScheduleValueConverters.GetStrDayOfWeek(day))
           {
               case ("Monday"):
                   controlCheckBoxMondayShortForm.IsChecked = true;
                   break;
               case ("Tuesday"):
                   controlCheckBoxTuesdayShortForm.IsChecked = true;
                   break;
               case ("Wednesday"):
                   controlCheckBoxWednesdayShortForm.IsChecked = true;
                   break;
               case ("Thursday"):
                   controlCheckBoxThursdayShortForm.IsChecked = true;
                   break;
               case ("Friday"):
                   controlCheckBoxFridayShortForm.IsChecked = true;
                   break;
               case ("Saturday"):
                   controlCheckBoxSaturdayShortForm.IsChecked = true;
                   break;
               case ("Sunday"):
                   controlCheckBoxSundayShortForm.IsChecked = true;
                   break;
           }
       }

       /// <summary>
       /// Returns checked weekdays as strings in weekday order, Monday "0" through Sunday "6", and
       /// an empty collection when none is checked.
       /// </summary>
       public Collection<string> GetScheduleDays()
       {
           Collection<string> coll = new Collection<string>();
           if (controlCheckBoxMondayShortForm.IsChecked == true) coll.Add("0");
           if (controlCheckBoxTuesdayShortForm.IsChecked == true) coll.Add("1");
           if (controlCheckBoxWednesdayShortForm.IsChecked == true) coll.Add("2");
           if (controlCheckBoxThursdayShortForm.IsChecked == true) coll.Add("3");
           if (controlCheckBoxFridayShortForm.IsChecked == true) coll.Add("4");
           if (controlCheckBoxSaturdayShortForm.IsChecked == true) coll.Add("5");
           if (controlCheckBoxSundayShortForm.IsChecked == true) coll.Add("6");
           return coll;
       }

       /// <summary>
       /// Writes the text as given, without formatting and without recomputing the end time.
       /// </summary>
       public void SetDuration(string hour, string minute)
       {
           controlTextBoxDurationHour.Text = hour;
           controlTextBoxDurationMinute.Text = minute;
       }

       public void ResetUI()
       {
           // The plugin settings tabs live in this grid, and ExtractPluginRecDataTo later looks
           // them up by child index.
           controlGridPluginTargetPlacement.Children.Clear();
       }
       #endregion

       #region IXMLDataInitializable Methods
       void IXmlDataInitializable<XmlNode>.Initialize(XmlNode tData)
       {
           // Continuous settings are initialized before plugin settings from the same node.
           InitializeContinuousRecording(tData);
           InitializePluginRecording(tData);
       }
       #endregion

       #region IRecModeDataCollector Methods
       VCM.VCM_RecordingModes IRecModeDataCollector<VCM.VCM_RecordingModes>.CollectData()
       {
           VCM.VCM_RecordingModes recMode = new VCM.VCM_RecordingModes();
           // Continuous data is always collected. With more than one camera object node, the
           // result carries no plugin data at all.
           ExtractContinuousRecDataTo(ref recMode);
           if (CamObjectNodesList.Count > 1)
           {
               return recMode;
           }

           ExtractPluginRecDataTo(ref recMode);

           // When m_removePreEvent is set, every plugin's PreRecord is forced to "0". Each changed
           // entry is written back by removing and reinserting it at the same index, so the list
           // order is kept.
           if (m_removePreEvent)
           {
               for (int i = 0; i < recMode.Plugin.Count; ++i)
               {
                   VCM.VCM_PluginRecMode plugin = recMode.Plugin[i];
                   if (!string.Equals("0", plugin.PreRecord))
                   {
                       plugin.PreRecord = "0";
                       recMode.Plugin.RemoveAt(i);
                       recMode.Plugin.Insert(i, plugin);
                   }
               }
           }
           return recMode;
       }

       /// <summary>
       /// Adds a continuous entry only when the settings cache exists and the continuous box is
       /// checked. The entry is added even if the cache has no Continuous/CameraSettingsInfo node,
       /// in which case its settings fields are not filled.
       /// </summary>
       public void ExtractContinuousRecDataTo(ref VCM.VCM_RecordingModes recordingData)
       {
           VCM.VCM_ContinuousRecMode continuousSettings = new VCM.VCM_ContinuousRecMode();
           XmlDocument advancedRecSettingsCache = m_advancedRecordingSettingsCache;

           if (advancedRecSettingsCache != null)
           {
               if (controlCheckBoxContinuous.IsChecked == true)
               {
                   XmlNode cameraSettingsNode;
                   if ((cameraSettingsNode = advancedRecSettingsCache.SelectSingleNode("descendant::Continuous/CameraSettingsInfo")) != null)
                   {
                       XmlDocument cameraSettingsDoc;
                       // m_camSettingsMngr.SaveAll turns the cached settings XML for m_ssgId and
                       // m_camId into a document. Its first child is removed so InnerXml holds
                       // only the remaining content.
                       if ((cameraSettingsDoc = m_camSettingsMngr.SaveAll(m_ssgId, m_camId, cameraSettingsNode.InnerXml)) != null)
                       {
                           XmlNode headerNode = cameraSettingsDoc.FirstChild;
                           cameraSettingsDoc.RemoveChild(headerNode);
                           continuousSettings.CameraSettings = cameraSettingsDoc.InnerXml;
                       }

                       XmlNode temp;
                       if ((temp = cameraSettingsNode.SelectSingleNode("descendant::VideoFormat")) != null)
                           continuousSettings.VideoFormat = temp.InnerText;
                   }

                   recordingData.Continuous.Add(continuousSettings);
               }
           }
       }

       public void ExtractPluginRecDataTo(ref VCM.VCM_RecordingModes recordingData)
       {
           // Walks the recording-type list from m_numStaticRecModes, skipping the fixed rows
           // before it and any entry that is not a ListBoxItem. Each checked row with a valid
           // plugin id and type yields plugin entries from one of two sources. If a TabControl
           // sits in the target grid, its first tab supplies one entry. Otherwise, for plugins
           // whose SingularIdx tag is 0, GetPluginSettings supplies one entry per setting.
           int j = m_numStaticRecModes;
           while (j < controlListBoxRecordingTypes.Items.Count)
           {
               ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[j] as ListBoxItem;
               if (listBoxItem == null)
               {
                   j++;
                   continue;
               }

               if (IsListBoxItemChecked(listBoxItem))
               {
                   RecModeType schedType = GetSchedTypeFromListBoxItem(listBoxItem);
                   int pluginId = GetPluginIdOfDisplayedTab(listBoxItem);

                   if (pluginId != -1 && schedType != RecModeType.None)
                   {
                       int childIdx = GetChildIdxFromListBoxItem(listBoxItem);
                       if (childIdx != -1)
                       {
                           TabControl innerTabControl = null;
                           RecordingSettingsTabItem recSettingsTab = null;

                           // A TargetAreaIdx tag of -1 falls back to the row's child index. The
                           // resulting index must be valid for
                           // controlGridPluginTargetPlacement.Children.
                           int pluginTag = GetPluginTag(pluginId, ALCPTagIdx.TargetAreaIdx);

                           if (pluginTag == -1)
                           {
                               pluginTag = childIdx;
                           }

                           innerTabControl = this.controlGridPluginTargetPlacement.Children[pluginTag] as TabControl;

                           VCM.VCM_PluginRecMode pluginData = new VCM.VCM_PluginRecMode();

                           if (innerTabControl != null)
                           {
                               recSettingsTab = innerTabControl.Items[0] as RecordingSettingsTabItem;

                               if (recSettingsTab != null)
                               {
                                   pluginData = CreatePluginRecordingData(pluginId, m_ssgId, m_camId, recSettingsTab, m_advancedRecordingSettingsCache);

                                   // Entries without camera settings are dropped.
                                   if (!string.IsNullOrEmpty(pluginData.CameraSettings))
                                   {
                                       recordingData.Plugin.Add(pluginData);
                                   }
                               }
                           }
                           else
                           {
                               // Without a tab control, only plugins whose SingularIdx tag is 0
                               // are collected. Others move on to the next row.
                               if (GetPluginTag(pluginId, ALCPTagIdx.SingularIdx) != 0)
                               {
                                   j++;
                                   continue;
                               }

                               XmlNodeList recSettings = null;

                               GetPluginSettings(pluginId, ref recSettings);

                               if (recSettings == null)
                               {
                                   j++;
                                   continue;
                               }

                               for (int i = 0; i < recSettings.Count; ++i)
                               {
                                   if (string.IsNullOrEmpty(recSettings[i].InnerXml)) continue;
                                   // Empty settings nodes are skipped. The one-based position i +
                                   // 1 is passed as a string, so the first setting gets "1".
                                   pluginData = CreatePluginRecordingModeData(pluginId, m_ssgId, m_camId, recSettings[i].OuterXml, (i+1).ToString());

                                   XmlNode temp = recSettings[i].SelectSingleNode("descendant::VideoFormat");
                                   if (temp != null)
                                   {
                                       pluginData.VideoFormat = temp.InnerText;
                                   }

                                   // Entries without a priority are dropped.
                                   if (!string.IsNullOrEmpty(pluginData.Priority))
                                   {
                                       recordingData.Plugin.Add(pluginData);
                                   }
                               }

                           }


                       }
                   }
               }

               // The single increment for rows that reach the end of the loop body. Every early
               // continue increments j itself, so each row is visited once.
               j++;
           }

       }

       /// <summary>
       /// Builds one plugin entry from the settings tab and the cached advanced settings for pId.
       /// The plugin-level fields are always set. CameraSettings, VideoFormat, PreRecord and
       /// PostRecord come only from a matching cache entry.
       /// </summary>
       private VCM.VCM_PluginRecMode CreatePluginRecordingData(int pId, string ssgId, string camId, RecordingSettingsTabItem recSettingsTab, XmlNode advancedRecSettingsCache)
       {
           VCM.VCM_PluginRecMode pluginData = new VCM.VCM_PluginRecMode();
           string settingsData = GetPluginSettings(pId);
           double frameRate = 0.0;
           GetPluginSettingsFrameRate(pId, ref frameRate);

           // Priority is the one-based combo index, so the first item gives "1". With no
           // selection, SelectedIndex is -1 and the result is "0".
           pluginData.PluginRef = pId.ToString();
           //if no changes is made to the entire priority combobox, there are two cases:
           // it is already selected the medium value (because it may be bigger than 2 items)
           // it is selected to the last entry, which we don't know how many items we have
           pluginData.Priority = (recSettingsTab.controlComboBoxPriorityMotion.SelectedIndex + 1).ToString();
           pluginData.PluginSettings = settingsData;
           pluginData.AnalysisSettings = GetAnalysisSettings(ssgId, camId, frameRate, recSettingsTab.controlCheckBoxRecordAudio.IsChecked.Value);
           // Invariant culture keeps '.' as the decimal separator whatever the user's locale, so
           // 7.5 is stored as "7.5".
           pluginData.AnalysisFrameRate = frameRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
           pluginData.AreaNumber = "1";
           // Stored as lower-case "true" or "false". An indeterminate checkbox gives an empty
           // string, because a null nullable bool prints as empty.
           pluginData.Invert = recSettingsTab.controlCheckBoxInvertRecording.IsChecked.ToString().ToLower();

           // Finds the cached settings for this plugin by matching a Plugin element's ID child
           // against pId. Without a match, CameraSettings is not assigned here.
           XmlNode settings = advancedRecSettingsCache.SelectSingleNode("descendant::Plugin[ID='" + pId.ToString() + "']");
           if (settings != null)
           {
               XmlNode temp = settings.SelectSingleNode("descendant::CameraSettingsInfo");

               if (temp != null)
               {
                   XmlDocument cameraSettingsDoc;
                   // The first child of the SaveAll result is removed before InnerXml is taken, as
                   // in the continuous case.
                   if ((cameraSettingsDoc = m_camSettingsMngr.SaveAll(ssgId, camId, temp.InnerXml)) != null)
                   {
                       XmlNode headerNode = cameraSettingsDoc.FirstChild;
                       cameraSettingsDoc.RemoveChild(headerNode);
                       pluginData.CameraSettings = cameraSettingsDoc.InnerXml;
                   }

               }

               temp = settings.SelectSingleNode("descendant::VideoFormat");

               if (temp != null)
               {
                   pluginData.VideoFormat = temp.InnerText;
               }

               temp = settings.SelectSingleNode("descendant::PreRecord");
               if (temp != null)
               {
                   pluginData.PreRecord = temp.InnerText;
               }

               // A PostRecord of "0" is stored as "1", and any other value is copied unchanged.
               temp = settings.SelectSingleNode("descendant::PostRecord");
               if (temp != null)
               {
                   // Convert 0 to 1 - we must have a post-event
                   pluginData.PostRecord = temp.InnerText.Equals("0") ? "1" : temp.InnerText;
               }



           }

           return pluginData;
       }
       #endregion
   }
}
