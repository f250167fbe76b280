/*
 * Converts mouse positions on the schedule timelines into days, times and durations, builds weekly
 * and special-day schedule records from the add-schedule dialog, and adds, resizes and deletes
 * those schedules for the window. A tab index is passed or read throughout, and it picks both the
 * pixel scale and the store. Tab 0 is the weekly timeline with the normal pixel rates. Tab 1 is
 * the special-day timeline with the special rates. A left-button release after a grid drag fills
 * the dialog from the dragged span, and AddSchedItemFromDlg then sends each camera's record to the
 * configuration manager, or to the temporary cache when the special-types list is empty on tab 1,
 * before redrawing and selecting the new items. Deletion uses the same split, and drag-delta
 * events reshape items live before the resize handler saves them.
 */
using System;
using System.Security.Cryptography;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Input;
using System.Xml;

namespace Viewer
{
    /// <summary>
    /// RecordingSchedules.xaml 的互動邏輯
    /// </summary>
    public sealed partial class RecordingSchedules
    {
        #region Pixel and Time

        /// <summary>
        /// Convert the clicked point to day of week and time.
        /// </summary>
        /// <param name="pixels"></param>
        /// <param name="day"></param>
        /// <param name="time"></param>
        /// <param name="tab"></param>
        private void ConvertPixelsToTime(double pixels, ref int day, ref DateTime time, int tab)
        {
            // Picks the scale for the tab. Tab 0 uses the weekly timeline rates, and any other
            // value uses the special-day rates.
            double pixelsPerDay = 0, pixelsPerHr = 0;
            if (tab == 0)
            {
                pixelsPerDay = this.m_NormalPixelsPerDay;
                pixelsPerHr = this.m_NormalPixelsPerHr;
            }
            else
            {
                pixelsPerDay = this.m_SpecialPixelsPerDay;
                pixelsPerHr = this.m_SpecialPixelsPerHr;
            }
            // Rounding to four decimals stops tiny floating-point errors from leaving a point just
            // below a day or hour boundary, where truncation would drop it into the previous unit.
            pixels = Math.Round(pixels, 4);
            // Truncation gives the whole days to the left of the point. For example, with 240
            // pixels per day and 10 per hour, 250.5 pixels gives day 1 and leaves 10.5 pixels.
            day = (int)(pixels / pixelsPerDay);// capture day 
            double pixelsRestInDay = pixels - day * pixelsPerDay;// capture pixels rest in day
            // Continuing the example, 10.5 pixels gives hour 1 and leaves 0.5 pixels, which
            // becomes 3 minutes below.
            int hour = (int)(pixelsRestInDay / pixelsPerHr);// capture hour
            double pixelsRestInHr = pixelsRestInDay - hour * pixelsPerHr;// capture pixels rest in hour
            // Minutes are rounded to the nearest value, not truncated. A remainder close to a full
            // hour can therefore give 60, which the next step handles.
            int minute = (int)Math.Round(pixelsRestInHr * 60 / pixelsPerHr);// capture minute
            // Carries a minute of 60 into the hour, so the DateTime constructor never receives
            // minute 60.
            if (minute == 60)
            {
                minute = 0;
                hour++;
            }
            // Carries hour 24 into the next day. The modulo then wraps a point at the very end of
            // the week back to day 0, so day always ends in the range 0 to 6.
            if (hour == 24)
            {
                hour = 0;
                day+=1;
            }
            day = day % 7;
            // Only the hour and minute are meaningful. The year-1 date just carries them, and
            // seconds are always zero.
            time = new DateTime(1, 1, 1, hour, minute, 0);
        }

        /// <summary>
        /// Converts a pixel width on the given tab's timeline into whole minutes and formats it
        /// with the shared time-span pattern. For example, 45 pixels at 1.5 pixels per minute gives
        /// 30 minutes.
        /// </summary>
        private string ConvertDuration(double length, int tab)
        {
            double pixelsPerMin = 0;
            if (tab == 0)
            {
                pixelsPerMin = this.m_NormalPixelsPerMin;
            }
            else
            {
                pixelsPerMin = this.m_SpecialPixelsPerMin;
            }
            // Uses the same four-decimal rounding as the time conversion, so widths and positions
            // agree at boundaries.
            length = Math.Round(length, 4);
            // Rounds to the nearest minute, so fractions of a minute are never stored in the
            // duration.
            int min = (int)Math.Round(length / pixelsPerMin);
            TimeSpan span = TimeSpan.FromMinutes(min);
            return ViewerUIUtilities.ConvertTimeSpanToStringPattern(span);
        }

        #endregion Pixel and Time

        #region Create Schedules from Add Schedule Dialog
        /// <summary>
        /// Builds one weekly schedule record from the dialog. It holds one time range for every day
        /// ticked in the dialog, all with the same start and duration, plus the recording modes
        /// gathered for this camera.
        /// </summary>
        private VCM.VCM_NormalSchedule CreateNormalConfigDataFromDlg(
            AddScheduleItem dlg, 
            TimeSpan duration, 
            System.DateTime startTime,
            XmlNode camNode)
        {
            VCM.VCM_NormalSchedule data = new VCM.VCM_NormalSchedule();
            // The start is written as zero-padded hours and minutes with seconds fixed at zero.
            // For example, 9:05 becomes 09:05:00, and any seconds on the dialog time are dropped.
            string hour = startTime.Hour.ToString().PadLeft(2, '0');
            string min = startTime.Minute.ToString().PadLeft(2, '0');
            string start = hour + ":" + min + ":00";

            // Each entry is a day number as text, which CreateWeeklyTimeRangeData parses. If no
            // days are ticked, the record has no time ranges.
            Collection<string> days = dlg.GetScheduleDays();
            for (int i = 0; i < days.Count; i++)
            {
                data.WeeklyTimeRangeList.Add(CreateWeeklyTimeRangeData(days[i], duration, start));
            }
            // The recording modes are built per camera because the continuous-mode settings are
            // saved against this camera's ID.
            data.RecMode = CreateRecordingModeDataFromDlg(dlg, camNode);
            return data;
        }

        /// <summary>
        /// Collects the dialog's recording modes and, when continuous recording is chosen, saves
        /// the camera settings through the settings manager. The camera ID and storage server group
        /// ID are read from the camera's XML node so that the settings reach the right camera.
        /// </summary>
        private VCM.VCM_RecordingModes CreateRecordingModeDataFromDlg(
            AddScheduleItem dlg, 
            XmlNode camNode)
        {
            VCM.VCM_RecordingModes data = new VCM.VCM_RecordingModes();
            // Both IDs default to empty when the camera node has no ID descendant or is not inside
            // a Configuration with a group object. Empty IDs are still passed on to the settings
            // save.
            string ssgId = string.Empty, camId = string.Empty;
            var idNode = camNode.SelectSingleNode("descendant::ID");
            if (idNode != null)
            {
                camId = idNode.InnerText;
            }

            // The group ID sits under the enclosing Configuration element, not under the camera
            // node, so the search climbs to that ancestor first.
            XmlNode configNode = camNode.SelectSingleNode("ancestor::Configuration");
            if (configNode != null)
            {
                XmlNode ssgNode = configNode.SelectSingleNode("descendant::StorageServerGroupObject/ID");
                if (ssgNode != null)
                {
                    ssgId = ssgNode.InnerText;
                }
            }

            // The object created above is replaced by the dialog's collected data. The dialog must
            // implement the collector interface, or this cast throws InvalidCastException.
            data = ((Viewer.Interfaces.IRecModeDataCollector<VCM.VCM_RecordingModes>)dlg).CollectData();
            // Data is passed by ref so the saved settings text can be written back into the record
            // that this method returns.
            AddCameraSettingsForContinuous(ssgId,
                                           camId,
                                           dlg.AdvancedRecordingSettingsCache,
                                           ref data);
            return data;
        }

        /// <summary>
        /// Saves the continuous-mode camera settings taken from the dialog's advanced-settings
        /// cache and stores the saved XML on the first continuous mode entry. It does nothing when
        /// no continuous mode was chosen.
        /// </summary>
        private void AddCameraSettingsForContinuous(string ssgId, 
                                                    string camId, 
                                                    XmlNode cache, 
                                                    ref VCM.VCM_RecordingModes recordingData)
        {
            // With an empty Continuous list there is no entry to receive settings, so the settings
            // manager is not called.
            if (recordingData.Continuous.Count < 1)
            {
                return;
            }
            // <Continuous><CameraSettingsInfo>
            XmlNode cameraSettings = cache.SelectSingleNode("descendant::Continuous/CameraSettingsInfo");

            // Sends the inner XML of the cached CameraSettingsInfo element for this group and
            // camera. A null result leaves the continuous mode unchanged.
            XmlDocument settingsResult = m_camSettingsMngr.SaveAll(ssgId,
                                                                   camId,
                                                                   cameraSettings.InnerXml);
            if (settingsResult != null)
            {      
                // Removes the result document's first child before taking the inner XML, so only
                // the nodes after it are stored in the mode.
                XmlNode firstChild = settingsResult.FirstChild;
                settingsResult.RemoveChild(firstChild);
                
                // Reads, edits and writes back the first entry, so the change reaches the list
                // whether the entry type is a value type or a reference type.
                VCM.VCM_ContinuousRecMode mode = recordingData.Continuous[0];
                mode.CameraSettings = settingsResult.InnerXml;
                recordingData.Continuous[0] = mode;
            }
        }

        /// <summary>
        /// Builds one weekly range. The day text is parsed as an integer and turned into the
        /// configuration's day-of-week text, so non-numeric day text makes int.Parse throw
        /// FormatException.
        /// </summary>
        private VCM.VCM_WeeklyTimeRange CreateWeeklyTimeRangeData(string day, TimeSpan duration, string startTime)
        {
            VCM.VCM_WeeklyTimeRange data = new VCM.VCM_WeeklyTimeRange();
            // Duration and start are stored as text in the configuration formats, not as time
            // values.
            data.Duration = ViewerUIUtilities.ConvertTimeSpanToStringPattern(duration);
            data.StartDayOfWeekTime = new VCM.VCM_StartDayOfWeekTime();
            data.StartDayOfWeekTime.StartTime = startTime;
            data.StartDayOfWeekTime.DayOfWeek = ScheduleValueConverters.GetStrDayOfWeek(int.Parse(day));
            return data;
        }

        /// <summary>
        /// Builds one special-day record with a single start time and duration, tied to the
        /// special-day type currently selected, plus the camera's recording modes.
        /// </summary>
        private VCM.VCM_SpecialDaySchedule CreateSpecialConfigDataFromDlg(
            AddScheduleItem dlg,
            TimeSpan duration,
            DateTime startTime,
            XmlNode camNode)
        {
            VCM.VCM_SpecialDaySchedule data = new VCM.VCM_SpecialDaySchedule();
            // SpecialDayRef stays unset when the window's group has no special entry or no type is
            // selected, which is the case on the temporary-cache path.
            SpecialObject so = GetSpecialObjectFromSsgList();
            if (so != null)
            {
                data.SpecialDayRef = so.SpecialId;
            }
            // Uses the same zero-padded start format as the weekly record, for example 21:30:00.
            string hour = startTime.Hour.ToString().PadLeft(2, '0');
            string min = startTime.Minute.ToString().PadLeft(2, '0');
            string start = hour + ":" + min + ":00";
            data.SpecialTimeRange = new VCM.VCM_SpecialTimeRange();
            data.SpecialTimeRange.StartTime = start;
            data.SpecialTimeRange.Duration = ViewerUIUtilities.ConvertTimeSpanToStringPattern(duration);
            data.RecMode = CreateRecordingModeDataFromDlg(dlg, camNode);
            return data;
        }

        #endregion Add Schedules from Add Schedule Dialog

        #region Delete Schedules
        /// <summary>
        /// Deletes every selected schedule on the given tab and removes its drawn item. Any
        /// exception stops the loop and is shown to the user, so schedules deleted before it stay deleted
        /// and later ones stay in place. The wait cursor is always cleared and the window
        /// reactivated afterwards.
        /// </summary>
        private void DeleteSchedules(int tab)
        {
            // The selected IDs are gathered before anything is deleted, so removing drawn items
            // during the loop does not change the list being walked.
            Collection<SsgSchedId> selectedSchedIds = GetSelectedSchedIds(tab);

            try
            {
                // With nothing selected, the cursor is not changed and the buttons are not
                // refreshed.
                if (selectedSchedIds.Count > 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (tab == 0)
                    {
                        // Weekly schedules always go through the configuration manager and need
                        // both IDs. Entries missing either ID are skipped.
                        string schedId = string.Empty, ssgId = string.Empty;
                        for (int i = 0; i < selectedSchedIds.Count; i++)
                        {
                            ssgId = selectedSchedIds[i].SsgId;
                            schedId = selectedSchedIds[i].SchedId;
                            if (!string.IsNullOrEmpty(schedId) &&
                                !string.IsNullOrEmpty(ssgId))
                            {
                                // The drawn item is removed only after the configuration manager
                                // reports a successful delete, so a failed delete leaves the item
                                // on screen.
                                if (m_configMngr.DeleteSchedule(ssgId, schedId))
                                {
                                    // The camera is found from the selected item by schedule ID.
                                    // An empty result leaves the drawing unchanged even though the
                                    // schedule was deleted.
                                    string camId = GetSelectedSchedCamId(tab, schedId);
                                    if (!string.IsNullOrEmpty(camId))
                                    {
                                        RemoveExistingSchedItem(tab, ssgId, camId, schedId, ssgId);
                                    }
                                }
                            }
                        }

                    }
                    else if(tab == 1)
                    {
                        string schedId = string.Empty, ssgId = string.Empty;
                        for (int i = 0; i < selectedSchedIds.Count; i++)
                        {
                            ssgId = selectedSchedIds[i].SsgId;
                            schedId = selectedSchedIds[i].SchedId;
                            // Only the schedule ID is required on this tab, and the group ID may
                            // be empty.
                            if (!string.IsNullOrEmpty(schedId))
                            {
                                bool isDeleted = false;
                                // The camera ID is looked up before deleting because the
                                // temporary-cache delete needs it.
                                string camId = GetSelectedSchedCamId(tab, schedId);
                                // This is the same test as IsTempSchedules: no special-day types
                                // exist and tab 1 is shown. In that case schedules live only in
                                // the temporary cache, and removing them there always counts as
                                // success.
                                if (this.controlListBoxSpecialTypes.Items.Count == 0 &&
                                    this.controlTabControlRecordingSchedules.SelectedIndex == 1)
                                {
                                    this.m_tempMngr.DeleteScheduleInTempCache(this.m_tempCache, ssgId, camId, schedId);
                                    isDeleted = true;
                                }
                                else
                                {
                                    if (this.m_configMngr.DeleteSchedule(ssgId, schedId))
                                    {
                                        isDeleted = true;
                                    }
                                }
                                if (isDeleted)
                                {
                                    if (!string.IsNullOrEmpty(camId))
                                    {
                                        // The drawing is removed using the window's own group ID
                                        // m_ssgId, with the schedule's group ID passed as the last
                                        // argument.
                                        RemoveExistingSchedItem(tab, this.m_ssgId, camId, schedId, ssgId);
                                    }
                                }
                            }
                        }
                        // After special-day deletions, the group configuration clone for m_ssgId
                        // is rebuilt once per call rather than once per schedule.
                        CreateSsgConfigClone(this.m_ssgId);
                    }
                    
                    // Button states depend on what is still selected, so they are refreshed only
                    // after all deletions.
                    SetButtons(tab);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(ex.Message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs even after a reported exception, so the wait cursor never stays on screen.
                Mouse.OverrideCursor = null;
                ActivateWindows();
            }
        }

        /// <summary>
        /// Finds a schedule's XML node in the store the current view uses. That is the temporary
        /// cache document on tab 1 when no special types exist, and the main configuration root
        /// m_root otherwise.
        /// </summary>
        private XmlNode GetScheduleObject(string ssgId, string schedId, bool isClone)
        {
            XmlElement root = null;
            if (this.controlListBoxSpecialTypes.Items.Count == 0 && 
                this.controlTabControlRecordingSchedules.SelectedIndex == 1)
            {
                root = this.m_tempCache.DocumentElement;
            }
            else
            {
                root = this.m_root;
            }
            // Returns null when the schedule is not found in the chosen store.
            return GetScheduleObjectFromRoot(root, ssgId, schedId, isClone);
        }

        /// <summary>
        /// Searches the root for the group object with the given ID, then searches that group's
        /// parent Configuration for the schedule object. It returns null when either is missing.
        /// With isClone set, the result is a deep, detached copy that can be edited without
        /// changing the store; otherwise it is the live node.
        /// </summary>
        private XmlNode GetScheduleObjectFromRoot(XmlElement rootNode, string ssgId, string schedId, bool isClone)
        {
            XmlNode schedObj = null;
            XmlNode configObj = rootNode.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + ssgId + "']");
            if (configObj != null)
            {
                XmlNode configNode = configObj.ParentNode;
                if (configNode != null)
                {
                    // Searching only inside the group's own Configuration stops a schedule ID that
                    // also appears under another group from matching here.
                    XmlNode currSchedObj = configNode.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                    if (currSchedObj != null)
                    {
                        if (isClone)
                        {
                            schedObj = currSchedObj.Clone();
                        }
                        else
                        {
                            schedObj = currSchedObj;
                        }
                    }
                }
            }
            return schedObj;
        }

        private void DeleteSchedFromContextMenu()
        {
            // The delete runs on whichever tab is currently shown, using the same path as the
            // button and the Delete key.
            DeleteSchedules(this.controlTabControlRecordingSchedules.SelectedIndex);
        }

        /// <summary>
        /// Handler for the Delete button under context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteScheduleClick(object sender, RoutedEventArgs e)
        {
            // An index of -1 means no tab is selected, and nothing is deleted.
            if (this.controlTabControlRecordingSchedules.SelectedIndex != -1)
            {
                DeleteSchedules(this.controlTabControlRecordingSchedules.SelectedIndex);
            }
        }

        /// <summary>
        /// All keyboard processing of recording schedules, currently only delete of schedules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecordingSchedulesKeyDown(object sender, KeyEventArgs e)
        {
            // ignore any mouse buttons pressed
            if (Mouse.LeftButton != MouseButtonState.Pressed &&
                Mouse.MiddleButton != MouseButtonState.Pressed &&
                Mouse.RightButton != MouseButtonState.Pressed &&
                Mouse.XButton1 != MouseButtonState.Pressed &&
                Mouse.XButton2 != MouseButtonState.Pressed)
            {
                int tab;
                // Only the Delete key has an effect, and other keys are ignored. Because of the
                // mouse check above, pressing Delete during a drag or resize cannot remove items
                // in the middle of the gesture.
                switch (e.Key)
                {
                    case Key.Delete:
                        tab = this.controlTabControlRecordingSchedules.SelectedIndex;
                        if (tab != -1)
                        {
                            DeleteSchedules(tab);
                        }
                        break;
                }
            }
        }

        #endregion Delete Schedules

        #region Drag Recording Schedules

        /// <summary>
        /// Remove the selected item on camera listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamSchedSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection raises this event again, but on that second call the count is
            // zero, so the handler stops without looping.
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                if (listBox.SelectedItems.Count > 0)
                {
                    listBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Ends a grid drag. It gathers the cameras under the dragged rows, opens the add-schedule
        /// dialog filled with the dragged start, end and day, saves the result if it is accepted,
        /// and clears the drag highlights. After a normal finish or a reported exception, the grid
        /// flag, mouse capture and dragged item are reset at the end. The two early returns clear
        /// only m_isPerformingLeftButtonUp.
        /// </summary>
        private void OnCamSchedLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddScheduleItem dlg = null;
            try
            {
                // Marks the handler as running. Every exit path below clears it again.
                m_isPerformingLeftButtonUp = true;
                CameraSchedule schedItem = null;
                // dealing with ListBoxItem, for adding continuous schedule function
                if (sender is ListBoxItem)
                {
                    ListBoxItem listItem = sender as ListBoxItem;
                    if (listItem != null)
                    {
                        // If the row's content is not a camera schedule, schedItem stays null and
                        // only the resets at the end run.
                        schedItem = listItem.Content as CameraSchedule;
                    }
                }
                // Dealing woth CameraSchedule - batch add continuous schedules
                else
                {
                    schedItem = sender as CameraSchedule;
                }

                if (schedItem != null)
                {
                    // Only a press that started on the grid leads to the dialog. Otherwise the
                    // handler just resets the drag state.
                    if (this.m_isClickedOnGrid)
                    {
                        Collection<XmlNode> camElems = new Collection<XmlNode>();
                        XmlNode camSchedElem = null;
                        // When ContainsValidSchedForDrag accepts the drag-start camera, every
                        // valid camera in the dragged range is collected and the start camera's
                        // schedule is used as a template. Otherwise only the start camera is used,
                        // with the dragged pixels.
                        bool isDragStartCameraSupportContinuous = ContainsValidSchedForDrag(m_dragStartCamSched);
                        CameraSchedule camSched = null;
                        if (isDragStartCameraSupportContinuous)
                        {
                            // The range includes both end rows, and rows not listed in
                            // m_validCamList are skipped.
                            for (int i = m_dragCurStartCamIndex; i <= m_dragCurEndCamIndex; i++)
                            {
                                if (m_validCamList.Contains(i))
                                {
                                    // get one camera(ListBoxItem)
                                    camSched = GetCamSchedInList(this.controlTabControlRecordingSchedules.SelectedIndex, i);
                                    if (camSched != null)
                                    {
                                        camSchedElem = GetCameraObjectNode(camSched.ssgId, camSched.camId);
                                        if (camSchedElem != null)
                                        {
                                            // Both branches add the camera to the list. The check
                                            // only decides where a camera goes when the drag ended
                                            // on its start row.
                                            if (VVM.VVM_VideoMngr.GetInstance().IsAxisCameraModel(camSched.ssgId, camSched.camId))
                                            {
                                                camElems.Add(camSchedElem);
                                            }
                                            else
                                            {
                                                // if all of the cameras don't support continuous
                                                // in order to show warning message, dialog must have at least one node
                                                if (m_dragStartCamIndex == m_dragCurEndCamIndex)
                                                {
                                                    // Inserting at index 0 puts this camera ahead of any
                                                    // cameras already collected.
                                                    camElems.Insert(0, camSchedElem);
                                                }
                                                else
                                                {
                                                    camElems.Add(camSchedElem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a template, only the camera where the drag began gets the
                            // new schedule.
                            camSched = GetCamSchedInList(this.controlTabControlRecordingSchedules.SelectedIndex, m_dragStartCamIndex);
                            if (camSched != null)
                            {
                                camSchedElem = GetCameraObjectNode(camSched.ssgId, camSched.camId);
                                if (camSchedElem != null)
                                {
                                    camElems.Add(camSchedElem);
                                }
                            }
                        }
                        // If no camera node was found, no dialog is shown.
                        if (camElems.Count != 0)
                        {
                            // While m_isSearching is set, the dialog is not opened and the drag
                            // highlights are left as they are.
                            if (!m_isSearching)
                            {
                                dlg = new AddScheduleItem(camElems, this.controlTabControlRecordingSchedules.SelectedIndex,
                                                          string.Empty, Icon, null);
                                // Overlap checks in the dialog run through this window's
                                // CheckForOverlap, and the finally block detaches the handler
                                // again.
                                dlg.SetCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                                dlg.Owner = this;
                                double currLeftMargin = 0;

                                RecordingScheduleItem schedCopyFromItem = null;
                                // Without a template, the dialog starts at the pixel where the
                                // drag began. With one, it copies the left edge of the first item
                                // of the custom schedule on the drag-start camera.
                                if (!isDragStartCameraSupportContinuous)
                                {
                                    currLeftMargin = m_dragStartPoint.X;
                                }
                                else
                                {
                                    Collection<RecordingScheduleItem> items = new Collection<RecordingScheduleItem>();
                                    items = GetScheduleItems(m_dragStartCamSched.ssgId, CustomScheduleId, m_dragStartCamSched, false);
                                    // Only the first returned item is used as the template for
                                    // both start and end.
                                    schedCopyFromItem = items[0] as RecordingScheduleItem;
                                    currLeftMargin = schedCopyFromItem.Margin.Left;
                                }
                                // Cleared just before the two-argument conversion, which is the
                                // only call before the day is read that can set it again. When it
                                // is set, the weekly day moves forward by one below.
                                m_shouldAdjustSchedDay = false;
                                string hrMin = ConvertPixelsToTime(
                                    currLeftMargin,
                                    this.controlTabControlRecordingSchedules.SelectedIndex);
                                DateTime startTime = new DateTime();
                                if (!string.IsNullOrEmpty(hrMin))
                                {
                                    // The returned text is split on colons and read as hours,
                                    // minutes and seconds. Empty text ends the handler without
                                    // showing the dialog.
                                    string[] strarr = hrMin.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    startTime = new DateTime(1, 1, 1,
                                                             int.Parse(strarr[0]),
                                                             int.Parse(strarr[1]),
                                                             int.Parse(strarr[2]));
                                    dlg.StartTime = startTime;
                                }
                                else
                                {
                                    this.m_isPerformingLeftButtonUp = false;
                                    return;
                                }
                                int day = 0;
                                if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                                {
                                    // The day is the number of whole day widths to the left of the
                                    // start.
                                    day = (int)(currLeftMargin / this.m_NormalPixelsPerDay);
                                }
                                else
                                {
                                    day = (int)(currLeftMargin / this.m_SpecialPixelsPerDay);
                                }
                                // Days 0 to 7 pass this check, and any other value ends the
                                // handler without showing the dialog.
                                if (day < 0 || day > 7)
                                {
                                    this.m_isPerformingLeftButtonUp = false;
                                    return;
                                }
                                // Only weekly schedules carry a day. The special tab uses times
                                // alone.
                                if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                                {
                                    if (this.m_shouldAdjustSchedDay)
                                    {
                                        // Wraps within the week, so day 6 moves to day 0 instead
                                        // of 7.
                                        day = (day + 1) % 7;
                                    }
                                    dlg.SetScheduleDay(day);
                                }
                                double endMargin = 0d;
                                if (!isDragStartCameraSupportContinuous)
                                {
                                    // For a new drag, the end is the limit that
                                    // GetLimitInSingleSchedule returns for this row and start
                                    // position.
                                    endMargin = GetLimitInSingleSchedule(schedItem, currLeftMargin);
                                }
                                else
                                {
                                    // When copying, the end is the template item's right edge,
                                    // clamped to the widest edge the tab allows.
                                    endMargin = schedCopyFromItem.Margin.Left + schedCopyFromItem.Width;
                                    if (this.controlTabControlRecordingSchedules.SelectedIndex == 0 &&
                                        endMargin > m_NormalMaxRightMargin + m_NormalMaxSchedItemWidth)
                                    {
                                        endMargin = m_NormalMaxRightMargin + m_NormalMaxSchedItemWidth;
                                    }
                                    else if (this.controlTabControlRecordingSchedules.SelectedIndex == 1 &&
                                        endMargin > m_SpecialMaxSchedItemWidth)
                                    {
                                        endMargin = m_SpecialMaxSchedItemWidth;
                                    }
                                }

                                string endHrMin = ConvertPixelsToTime(
                                    endMargin,
                                    this.controlTabControlRecordingSchedules.SelectedIndex);
                                DateTime endTime = new DateTime();
                                if (!string.IsNullOrEmpty(endHrMin))
                                {
                                    string[] strarr = endHrMin.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    endTime = new DateTime(1, 1, 1,
                                                             int.Parse(strarr[0]),
                                                             int.Parse(strarr[1]),
                                                             int.Parse(strarr[2]));
                                    // An end earlier than the start means the range crosses
                                    // midnight, so the end moves to the next day. For example,
                                    // 22:00 to 02:00 becomes a four-hour range.
                                    TimeSpan timeSpan = endTime - startTime;
                                    if (timeSpan.TotalSeconds < 0)
                                    {
                                        endTime = endTime.AddDays(1);
                                    }
                                    dlg.EndTime = endTime;
                                }
                                // Recomputes the dialog's duration from the start and end just
                                // set.
                                dlg.UpdateDuration(null, null);
                                // With one camera the title names it. With several, a shared
                                // multiple-cameras text from the application resources is used
                                // instead.
                                if (camElems.Count == 1)
                                {
                                    XmlNode camNameNode = camElems[0].SelectSingleNode("descendant::CameraName");
                                    if (camNameNode != null)
                                    {
                                        string camName = camNameNode.InnerText;
                                        if (!string.IsNullOrEmpty(camName))
                                        {
                                            dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") + camName;
                                        }
                                    }
                                }
                                else
                                {
                                    dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") + (string)Application.Current.FindResource("MsgMultipleCameras");
                                }
                                // m_validCamList is emptied and set to null before the modal
                                // dialog opens, so it must be created again before the next drag
                                // reads it.
                                m_validCamList.Clear();
                                m_validCamList = null;
                                // ShowDialog blocks until the dialog closes, and only an accepted
                                // result saves anything.
                                dlg.ShowDialog();
                                if (dlg.Result)
                                {
                                    AddSchedItemFromDlg(dlg);
                                }
                                // set original states
                                for (int i = m_dragCurStartCamIndex; i <= m_dragCurEndCamIndex; i++)
                                {
                                    // Clears the drag highlight on every row in the dragged range,
                                    // whether the dialog was accepted or cancelled.
                                    camSched = GetCamSchedInList(
                                        this.controlTabControlRecordingSchedules.SelectedIndex, i);
                                    if (camSched != null)
                                    {
                                        RemoveDragSchedule(camSched);
                                    }
                                }
                                SetButtons(this.controlTabControlRecordingSchedules.SelectedIndex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs only if the dialog was created. It resets the dialog, detaches the overlap
                // handler, and reactivates the window even after an error.
                if (dlg != null)
                {
                    dlg.ResetUI();
                    dlg.DeleteCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                    dlg = null;
                    ActivateWindows();
                }
            }
            m_isClickedOnGrid = false;
            // Releases the mouse capture taken for the drag, so later mouse events reach other
            // controls again.
            e.MouseDevice.Capture(null);
            m_isPerformingLeftButtonUp = false;
            this.m_schedItemForDragging = null;// reset recoring shedule being dragging
        }

        /// <summary>
        /// True when tab 1 is shown and no special-day types exist, which is the case where special
        /// schedules live only in the temporary cache. Other methods repeat the same test inline.
        /// </summary>
        private bool IsTempSchedules()
        {
            return (this.controlListBoxSpecialTypes.Items.Count == 0 &&
                this.controlTabControlRecordingSchedules.SelectedIndex == 1);
        }

        /// <summary>
        /// Saves one schedule for each camera chosen in the dialog, draws the new items, and
        /// selects them along with their repeats. Weekly schedules are saved only when the camera's
        /// group is connected. Special-day schedules go to the temporary cache when no types exist,
        /// and otherwise to the configuration manager under the selected type.
        /// </summary>
        private void AddSchedItemFromDlg(AddScheduleItem dlg)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Collection<RecordingScheduleItem> normalItems = new Collection<RecordingScheduleItem>();
                Collection<RecordingScheduleItem> specialItems = new Collection<RecordingScheduleItem>();
                string ssgId = string.Empty, camId = string.Empty;
                TimeSpan span = new TimeSpan();
                DateTime start = dlg.StartTime;
                // Follows GetDuration's rules: equal start and end mean a full 24 hours, and an
                // earlier end wraps past midnight.
                GetDuration(start, dlg.EndTime, ref span);
                // Clearing the selection first means only the newly added items end up selected.
                DeselectAll(this.controlTabControlRecordingSchedules.SelectedIndex);
                for (int i = 0; i < dlg.CamObjectNodesForAdd.Count; i++)
                {
                    // Both IDs are read from each camera node, and cameras where either ID is
                    // empty are skipped.
                    GetSsgIdAndCamId(dlg.CamObjectNodesForAdd[i], ref ssgId, ref camId);
                    if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
                    {
                        if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                        {
                            VCM.VCM_NormalSchedule newSchedule = CreateNormalConfigDataFromDlg(
                                dlg,
                                span,
                                start,
                                dlg.CamObjectNodesForAdd[i]);
                            // if the client fails to retrieve SchedId from the server and call create SchedItemFromScheObjNode, it will cause 
                            // the invoke of retrive data from server agagin and again
                            SSC.SSC_SSGCommMngr ssgMng = SSC.SSC_SSGCommMngr.GetInstance();
                            // Weekly schedules for a group that is unknown or disconnected are
                            // skipped without any message.
                            SSC.SSC_SSGObject ssgObj = ssgMng.GetSSGObject(ssgId);
                            string schedId = string.Empty;
                            if (ssgObj != null && !ssgObj.IsSSGDisconnected())
                            {
                                // Items are drawn from the stored node only when the add succeeds
                                // and returns a schedule ID.
                                if (m_configMngr.AddNormalSchedule(ssgId, camId, newSchedule, ref schedId) &&
                                       !string.IsNullOrEmpty(schedId))
                                {
                                    // Every item drawn for the new schedule is kept so that all of
                                    // them are selected afterwards.
                                    Collection<RecordingScheduleItem> items = AddSchedItemFromSchedObjNode(ssgId, camId, schedId);
                                    foreach (RecordingScheduleItem item in items)
                                    {
                                        RecordingScheduleItem recItem = item as RecordingScheduleItem;
                                        normalItems.Add(recItem); 
                                    }
                                }
                            }
                        }
                        else
                        {
                            SpecialObject specialObj = GetSpecialObjectFromSsgList();
                            VCM.VCM_SpecialDaySchedule newSchedule = CreateSpecialConfigDataFromDlg(
                                dlg,
                                span,
                                start,
                                dlg.CamObjectNodesForAdd[i]);
                            string schedId = string.Empty;
                            if (this.controlListBoxSpecialTypes.Items.Count == 0)
                            {
                                // Temporary IDs come from the temp manager for this camera. The
                                // schedule is stored under the window's group m_ssgId, not the
                                // camera's group.
                                schedId = this.m_tempMngr.CreateTempSchedId(camId);
                                XmlNode schedItem = this.m_tempMngr.CreateTempSchedItem(
                                    newSchedule,
                                    this.m_ssgId,
                                    schedId,
                                    this.m_tempCache);
                                this.m_tempMngr.AddScheduleToTempCache(schedItem, this.m_ssgId, camId, this.m_tempCache);
                            }
                            else if (specialObj != null && !string.IsNullOrEmpty(specialObj.SpecialId))
                            {
                                // A failed add ends the whole method at once, so later cameras are
                                // not added and no new item is selected. The finally block still
                                // restores the cursor.
                                if (!m_configMngr.AddSpecialSchedule(
                                        ssgId,
                                        camId,
                                        specialObj.SpecialId,
                                        newSchedule,
                                        ref schedId))
                                {
                                    return;
                                }
                            }
                            // Only the first drawn item is kept, because a special-day record
                            // holds a single time range.
                            Collection<RecordingScheduleItem> items = AddSchedItemFromSchedObjNode(ssgId, camId, schedId);
                            if (items.Count > 0)
                            {
                                specialItems.Add(items[0]); 
                            }
                            // The group's configuration clone is rebuilt after each special-day
                            // add.
                            CreateSsgConfigClone(ssgId);
                        }
                    }
                }
                // Items that are already selected are skipped. The others are selected with their
                // repeated copies highlighted, and the buttons are refreshed once per tab.
                if (normalItems.Count > 0)
                {
                    foreach (RecordingScheduleItem recItem in normalItems)
                    {
                        if (!recItem.IsSelected)
                        {
                            // add repeate effect
                            recItem.SelectRepeatedScheduleItem();
                            AddToSelectedListNoSetButton(0, recItem);
                        }
                    }
                    SetButtons(0);
                }
                if (specialItems.Count > 0)
                {
                    foreach (RecordingScheduleItem recItem in specialItems)
                    {
                        if (!recItem.IsSelected)
                        {
                            // add repeate effect
                            recItem.SelectRepeatedScheduleItem();
                            AddToSelectedListNoSetButton(1, recItem);
                        }
                    }
                    SetButtons(1);
                }
            }
            catch
            {
                // The exception is passed to the caller unchanged, and the finally block still
                // restores the cursor.
                throw;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Reads the camera ID from the node's ID child and the group ID from the enclosing
        /// Configuration. Any exception is swallowed, which leaves the ref values as they were
        /// before the call.
        /// </summary>
        private void GetSsgIdAndCamId(XmlNode camElem, ref string ssgId, ref string camId)
        {
            try
            {
                camId = camElem.SelectSingleNode("ID").InnerXml;
                XmlNode configElem = camElem.SelectSingleNode("ancestor::Configuration");
                if (configElem != null)
                {
                    // Unlike the descendant search used elsewhere, this accepts only a group
                    // object that is a direct child of Configuration.
                    XmlNode ssgIdNode = configElem.SelectSingleNode("StorageServerGroupObject/ID");
                    if (ssgIdNode != null)
                    {
                        ssgId = ssgIdNode.InnerText;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Computes the span between two values that carry only a time of day. Equal times mean a
        /// full day, and an earlier end counts as the next day. For example, 22:30 to 01:00 gives 2
        /// hours 30 minutes.
        /// </summary>
        private void GetDuration(DateTime startTime, DateTime endTime, ref TimeSpan span)
        {
            span = endTime - startTime;
            if (span.TotalSeconds == 0)
            {
                // if they are the same, that means if start time is 20:00, end time is also 20:00
                span = new TimeSpan(24, 0, 0);
            }
            // if the span is negative, add 1 day to the end time
            else if (span.TotalSeconds < 0)
            {
                // The shifted end is local, and only the span reaches the caller.
                endTime = endTime.AddDays(1);
                span = endTime - startTime;
            }
        }

        #endregion Drag Recording Schedules

        /// <summary>
        /// Returns the group ID of the camera selected in the tab's camera list. It returns an
        /// empty string when nothing is selected, the tab is neither 0 nor 1, or any node along the
        /// way is missing or empty.
        /// </summary>
        private string GetSsgIdSelectedCam(int tab)
        {
            XmlNode camElem = null;
            if (tab == 0)
            {
                if(this.controlListBoxCamerasNormal.SelectedIndex != -1)
                    camElem = this.controlListBoxCamerasNormal.SelectedItem as XmlNode;
            }
            else if (tab == 1)
            {
                if (this.controlListBoxCamerasSpecial.SelectedIndex != -1)
                    camElem = this.controlListBoxCamerasSpecial.SelectedItem as XmlNode;
            }
            if (camElem != null)
            {
                XmlNode configElem = camElem.SelectSingleNode("ancestor::Configuration");
                if (configElem != null)
                {
                    XmlNode ssgElem = configElem.SelectSingleNode("StorageServerGroupObject");
                    if (ssgElem != null)
                    {
                        XmlNode ssgIdElem = ssgElem.SelectSingleNode("ID");
                        if (ssgIdElem != null && !string.IsNullOrEmpty(ssgIdElem.InnerText))
                        {
                            return ssgIdElem.InnerText;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the first selected weekly item, finds its schedule node in m_root, and climbs to
        /// the Configuration to read the group ID. It returns an empty string when nothing is
        /// selected or the group ID is not found.
        /// </summary>
        private string GetSsgIdSelectedSched()
        {
            if (m_selectedItemsNormal.Count > 0)
            {
                RecordingScheduleItem schedItem = m_selectedItemsNormal[0];
                if (schedItem != null)
                {
                    string schedId = schedItem.SchedId;
                    XmlNode schedNode = m_root.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                    XmlNode configNode = schedNode.SelectSingleNode("ancestor::Configuration");
                    if (configNode != null)
                    {
                        XmlNode ssgObject = configNode.SelectSingleNode("StorageServerGroupObject");
                        if (ssgObject != null)
                        {
                            XmlNode ssgIdNode = ssgObject.SelectSingleNode("ID");
                            if (ssgIdNode != null)
                            {
                                return ssgIdNode.InnerText;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the group ID that owns the given schedule by climbing from its node in m_root to
        /// the enclosing Configuration. It returns an empty string when the group object or its ID
        /// is missing.
        /// </summary>
        private string GetSsgIdOfSched(string schedId)
        {
            XmlNode schedNode = m_root.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
            XmlNode configNode = schedNode.SelectSingleNode("ancestor::Configuration");
            if (configNode != null)
            {
                XmlNode ssgObject = configNode.SelectSingleNode("StorageServerGroupObject");
                if (ssgObject != null)
                {
                    XmlNode ssgIdNode = ssgObject.SelectSingleNode("ID");
                    if (ssgIdNode != null)
                    {
                        return ssgIdNode.InnerText;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up the special-day type chosen in the list. It takes the window's group entry in
        /// m_ssgSpecialList and indexes it by the list's selected position, so the list must show
        /// types in the same order as that group's SpecialObjectList. It returns null when either
        /// index is -1.
        /// </summary>
        private SpecialObject GetSpecialObjectFromSsgList()
        {
            int indexOfSsg = FindSsgSpecialSched(m_ssgId);
            int indexOfSpec = this.controlListBoxSpecialTypes.SelectedIndex;
            if (indexOfSsg != -1 && indexOfSpec != -1)
            {
                return ((SsgSpecialSched)m_ssgSpecialList[indexOfSsg]).SpecialObjectList[indexOfSpec] as SpecialObject;
            }
            return null;
        }

        /// <summary>
        /// Resizes a schedule item live while one of its edges is dragged. On the weekly tab, every
        /// item of the dragged schedule changes together and the move is limited by neighbouring
        /// schedules. On the special tab, only the dragged item changes and it cannot pass the
        /// 24-hour edge. SideMoved 'l' moves the left edge and keeps the right edge fixed, and any
        /// other value moves the right edge.
        /// </summary>
        private void OnSchedItemDragDelta(object sender, RoutedEventArgs e)
        {
            // Cleared on every delta event. Nothing in this handler sets it again.
            this.m_isSchedItemMoved = false;
            RecordingScheduleItem dragSchedItem = sender as RecordingScheduleItem;

            System.Windows.Controls.Primitives.DragDeltaEventArgs dragArgs = e as System.Windows.Controls.Primitives.DragDeltaEventArgs;
            if (dragSchedItem != null 
                && dragArgs != null)
            {
                Grid selectedParent = dragSchedItem.Parent as Grid;

                if (selectedParent != null)
                {
                    CameraSchedule camSched = selectedParent.Parent as CameraSchedule;
                    if (camSched != null)
                    {
                        double dmargin = dragArgs.HorizontalChange;
                        double lmargin = 0;
                        double wmargin = 0;
                        Collection<double> collection = new Collection<double>();
                        Collection<RecordingScheduleItem> schedItems = new Collection<RecordingScheduleItem>();
                        int index = 0;
                        int indexOfLeftItem = 0;
                        int tab = this.controlTabControlRecordingSchedules.SelectedIndex;
                        bool hasOverlap = false;
                        RecordingScheduleItem leftItem = null;
                        RecordingScheduleItem rightItem = null;
                        if (tab == 0)
                        {
                            // Collects all items that make up the dragged schedule on this row, so
                            // they can be resized together.
                            schedItems = GetScheduleItems(dragSchedItem.SsgId, dragSchedItem.SchedId, camSched, false);
                            // HasOverlap fills leftItem and rightItem, which are then used as the
                            // limits for the new edges.
                            hasOverlap = camSched.HasOverlap(dragSchedItem.SchedId, dragSchedItem.Margin.Left, dragSchedItem.Width, dmargin, ref leftItem, ref rightItem);
                            if (hasOverlap)
                            {
                                if (dragSchedItem.SideMoved == 'l')
                                {
                                    // Left move success, margin update
                                    if (dmargin > 0)
                                    {
                                        // Moving right makes the new left edge follow rightItem by
                                        // the change. Moving left stops the edge at leftItem's
                                        // right edge.
                                        lmargin = rightItem.Margin.Left + dmargin;
                                    }
                                    // Right move success, margin update for left items
                                    else if (dmargin < 0)
                                    {
                                        lmargin = leftItem.Margin.Left + leftItem.Width;
                                    }
                                    if (schedItems != null)
                                    {
                                        // AdjustMarginsForSelectedSchedules fills collection with
                                        // the left edge that the loop below uses for each item.
                                        indexOfLeftItem = schedItems.IndexOf(rightItem);
                                        AdjustMarginsForSelectedSchedules(schedItems, rightItem, indexOfLeftItem, lmargin, ref collection);
                                    }
                                }
                                else
                                {
                                    // Left move success, margin update
                                    if (dmargin > 0)
                                    {
                                        // With an overlap, the width is set so the right edge
                                        // reaches leftItem's left edge, or shrinks by the change
                                        // when moving left.
                                        wmargin = leftItem.Margin.Left - rightItem.Margin.Left;
                                    }
                                    // Right move success, margin update for left items
                                    else if (dmargin < 0)
                                    {
                                        wmargin = rightItem.Width + dmargin;
                                    }
                                }
                            }

                            // Left-edge moves are blocked when they would push day 6 past the end
                            // of the week or pull day 0 below zero, so the weekly row never wraps.
                            if (dragSchedItem.SideMoved == 'l')
                            {
                                int day = (int)(rightItem.Margin.Left / m_NormalPixelsPerDay);
                                if (day == 6)
                                {
                                    int nextDay = (int)((rightItem.Margin.Left + dmargin) / m_NormalPixelsPerDay);
                                    if (nextDay == 7)
                                    {
                                        return;
                                    }
                                }
                                else if (day == 0)
                                {
                                    if (rightItem.Margin.Left + dmargin < 0)
                                    {
                                        return;
                                    }
                                }
                            }

                            // Called with true before the resize loop and with false after it,
                            // which brackets every change to the items.
                            ManageDummyRecordingSchedules(dragSchedItem, camSched, true);
                            foreach (RecordingScheduleItem schedItem in schedItems)
                            {
                                if (dragSchedItem.SideMoved == 'l')
                                {
                                    if (!hasOverlap)
                                    {
                                        // Stores all units' margin[for every move event, the dummy item's size must adjust(+/-)
                                        collection.Add(schedItem.Margin.Left);
                                        // Without an overlap, each item's left edge moves by the
                                        // change and its width shrinks by the same amount, so its
                                        // right edge stays put.
                                        schedItem.ResizeSchedItem(collection[index] + dmargin, schedItem.Width - dmargin);
                                    }
                                    else
                                    {
                                        // With an overlap, the left edge is taken from collection
                                        // and the width is recomputed so the right edge stays
                                        // where it was.
                                        schedItem.ResizeSchedItem(collection[index], schedItem.Margin.Left + schedItem.Width - collection[index]);
                                    }
                                    // The index advances only on left-edge moves, because only
                                    // that branch reads collection.
                                    index++;
                                }
                                else
                                {
                                    if (!hasOverlap)
                                    {
                                        // Right-edge moves change only the width. Passing -1 as
                                        // the margin to ResizeSchedItem appears to leave the left
                                        // edge alone.
                                        wmargin = schedItem.Width + dmargin;
                                        schedItem.ResizeSchedItem(-1, wmargin);
                                    }
                                    else
                                    {
                                        schedItem.ResizeSchedItem(-1, wmargin);
                                    }
                                }
                            }
                            ManageDummyRecordingSchedules(dragSchedItem, camSched, false);
                        }
                        else
                        {
                            // The right-edge limit is 24 hours of pixels. For example, 10 pixels
                            // per hour gives a limit of 240.
                            double maxSchedWidthInSpecialTab = 24 * this.m_SpecialPixelsPerHr;

                            hasOverlap = camSched.HasOverlap(dragSchedItem.SchedId, dragSchedItem.Margin.Left, dragSchedItem.Width, dmargin, ref leftItem, ref rightItem);

                            // left move
                            if (dragSchedItem.SideMoved == 'l')
                            {
                                if (hasOverlap)
                                {
                                    if (dmargin > 0)
                                    {
                                        // With an overlap, moving right shifts the edge by the
                                        // change, while moving left stops at the right edge of the
                                        // neighbouring item.
                                        lmargin = dragSchedItem.Margin.Left + dmargin;
                                    }
                                    else if (dmargin < 0)
                                    {
                                        lmargin = leftItem.Margin.Left + leftItem.Width;
                                    }
                                    // The width is recomputed from the old right edge, so only the
                                    // left edge moves.
                                    dragSchedItem.ResizeSchedItem(lmargin, dragSchedItem.Margin.Left + dragSchedItem.Width - lmargin);
                                }
                                else
                                {
                                    lmargin = dragSchedItem.Margin.Left;
                                    // With no overlap, the left edge moves freely by the change
                                    // and the right edge stays fixed.
                                    dragSchedItem.ResizeSchedItem(lmargin + dmargin, dragSchedItem.Width - dmargin);
                                }
                            }
                            // right move
                            else
                            {
                                // Do not exceed 24:00
                                if (dragSchedItem.Margin.Left + dragSchedItem.Width + dmargin <= maxSchedWidthInSpecialTab)
                                {
                                    // A move that would pass the 24-hour limit is ignored for this
                                    // event rather than clamped.
                                    if (hasOverlap)
                                    {
                                        if (dmargin > 0)
                                        {
                                            // With an overlap, a move to the right stops where the
                                            // neighbouring item begins.
                                            wmargin = leftItem.Margin.Left - dragSchedItem.Margin.Left;
                                        }
                                        else if (dmargin < 0)
                                        {
                                            wmargin = dragSchedItem.Width + dmargin;
                                        }
                                        dragSchedItem.ResizeSchedItem(-1, wmargin);
                                    }
                                    else
                                    {
                                        wmargin = dragSchedItem.Width + dmargin;
                                        dragSchedItem.ResizeSchedItem(-1, wmargin);
                                    }
                                }
                            }
                        }
                    } //end if camSched != null
                }
            }
        }

        /// <summary>
        /// Saves the item's current position and width through SaveChanges. Senders that are not
        /// schedule items are ignored.
        /// </summary>
        private void OnSchedItemResize(object sender, RoutedEventArgs e)
        {
            RecordingScheduleItem selectedItem = sender as RecordingScheduleItem;
            if (selectedItem != null)
            {
                SaveChanges(selectedItem);
            }
        }
    }
}
