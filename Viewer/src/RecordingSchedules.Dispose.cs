/*
 * Builds the filter lists for the normal and special schedule tabs from the camera and
 * storage-server-group XML, keeping only cameras that pass HasPermission and, when a group id is
 * set, belong to that group. It moves schedule blocks and mirrors them as dummy items across the
 * week boundary, so a block starting on the last column also shows at the start, and one on the
 * first column shows past the end. Removal is done in a fixed order: callbacks are unregistered
 * from every schedule item before the grids and row lists are emptied. Dispose unregisters every
 * config-manager callback, stops both timer pairs, detaches the tick handlers and clears and nulls
 * the shared lists.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using VLM;
using VCM;
using System.Xml;
using System.Windows.Threading;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : System.Windows.Window, System.IDisposable
    {
        /// <summary>
        /// UpdateCameraModels
        /// </summary>
        private void UpdateCameraModelsSpecial()
        {
            // Switching to the model filter hides the tag, status and free-text controls of the
            // special tab, so only the model combo box is shown.
            controlComboBoxCamTagsSpecial.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusSpecial.Visibility = Visibility.Hidden;
            controlTextBoxNameOrTagOrStatus002.Visibility = Visibility.Hidden;
            controlComboBoxCamModelSpecial.Visibility = Visibility.Visible;
            controlButtonCancel002.Visibility = Visibility.Collapsed;
            RefreshFilterBySsg();
            m_categorySpecial = controlMenuItemCameraModel002.Header.ToString();

            // The text is read before Items.Clear so that the user's earlier choice can be
            // selected again once the list is rebuilt.
            string enteredText = controlComboBoxCamModelSpecial.Text;
            Collection<string> modelList = new Collection<string>();
            ComboBoxItem item = new ComboBoxItem();
            ComboBoxItem selectedItem = item;

            item.Content = (string) Application.Current.FindResource("MsgAllCameraModels");
            controlComboBoxCamModelSpecial.Items.Clear();
            controlComboBoxCamModelSpecial.Items.Add(item);
            // Index 0 is the "all camera models" entry, which stays selected unless a rebuilt
            // entry matches enteredText.
            controlComboBoxCamModelSpecial.SelectedIndex = 0;
            // m_ssgId limits the models to cameras of the chosen storage server group; an empty id
            // means all permitted cameras.
            ArrayList modelArray = GetNodesWithPermission("CameraServerType", m_ssgId);

            foreach (string camModel in modelArray)
            {
                item = new ComboBoxItem();
                if (NewModel(camModel, modelList))
                {
                    // The model is added to modelList before the empty check, so an empty model
                    // name is recorded but never shown in the combo box.
                    modelList.Add(camModel);
                    item.Content = camModel;

                    // Prevent addition of empty string contents.
                    if (string.IsNullOrEmpty(camModel)) { continue; }
                    controlComboBoxCamModelSpecial.Items.Add(item);
                    // string.Compare is culture-sensitive and case-sensitive, so "ABC" does not
                    // reselect an entry named "abc".
                    if (string.Compare(camModel, enteredText) == 0)
                    {
                        selectedItem = item;
                        controlComboBoxCamModelSpecial.SelectedItem = selectedItem;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the trimmed text of every tagType element under each permitted Camera element,
        /// in document order and with duplicates kept, so callers must remove repeats themselves.
        /// </summary>
        private ArrayList GetNodesWithPermission(string tagType, string ssgId)
        {
            XmlDocument xmlDoc = ViewerUIUtilities.VcmConfigMngr.XmlCameras;

            XmlNodeList cameraNodeList = xmlDoc.GetElementsByTagName("Camera");
            ArrayList nodeArray = new ArrayList();

            if(cameraNodeList != null)
            {
                foreach (XmlNode cameraNode in cameraNodeList)
                {
                    XmlElement cameraElem = (XmlElement)cameraNode as XmlElement;
                    XmlNode cameraGroup = cameraElem.SelectSingleNode("GroupId");

                    bool addStatus = false;
                    // With a group id, a camera counts only if it passes HasPermission and its
                    // GroupId text, trimmed, equals ssgId exactly; without one, permission alone
                    // decides.
                    if (!string.IsNullOrEmpty(ssgId))
                    {
                        addStatus = HasPermission(cameraElem) && ssgId == cameraGroup.InnerText.Trim();
                    }
                    else
                    {
                        addStatus = HasPermission(cameraElem);
                    }

                    if (addStatus)
                    {
                        // Access all of the camera models that are associated with this device
                        XmlNodeList modelNodes = cameraElem.GetElementsByTagName(tagType);
                        foreach (XmlNode tag in modelNodes)
                        {
                            nodeArray.Add(tag.InnerText.Trim());
                        }
                    }
                }
            }
            return nodeArray;
        }
        /// <summary>
        /// Shows the group combo box, hides the other normal-tab filters and resets the tag and
        /// model filters to their first entry, so only the group filter applies.
        /// </summary>
        private void UpdateStorageServerGroupNameNormal()
        {
            controlComboBoxSSGNameNormal.Visibility = Visibility.Visible;
            controlComboBoxCamTagsNormal.SelectedIndex = 0;
            controlComboBoxCamTagsNormal.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusNormal.Visibility = Visibility.Hidden;
            controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Hidden;
            controlComboBoxCamModelNormal.SelectedIndex = 0;
            controlComboBoxCamModelNormal.Visibility = Visibility.Hidden;
            controlButtonCancel001.Visibility = Visibility.Collapsed;

            XmlDocument configDoc = m_configMngr.XmlConfigDOM;
            XmlNodeList ssgNodeList = configDoc.SelectNodes("descendant::StorageServerGroupObject");

            string enteredText = controlComboBoxSSGNameNormal.Text;
            ComboBoxItem item = new ComboBoxItem();
            ComboBoxItem selectedItem = item;
            controlComboBoxSSGNameNormal.Items.Clear();
            // The "all groups" entry is inserted as a plain string, not a ComboBoxItem, so it has
            // no Tag, while every group item below carries its ID in Tag.
            controlComboBoxSSGNameNormal.Items.Insert(0, Application.Current.FindResource("controlComboBoxAllGroups").ToString());

            foreach (XmlNode ssgNode in ssgNodeList)
            {
                XmlNode ssgIdNode = ssgNode.SelectSingleNode("descendant::ID");
                XmlNode ssgNameNode = ssgNode.SelectSingleNode("descendant::StorageServerGroupName");

                item = new ComboBoxItem();
                item.Tag = ssgIdNode.InnerText;
                item.Content = ssgNameNode.InnerText;

                this.controlComboBoxSSGNameNormal.Items.Add(item);

                // When several groups share the entered name, the last matching one ends up
                // selected.
                if (string.Compare(ssgNameNode.InnerText, enteredText) == 0)
                {
                    selectedItem = item;
                    this.controlComboBoxSSGNameNormal.SelectedItem = selectedItem;
                }
            }
        }

        /// <summary>
        /// Walks owned windows depth first and overwrites topmostWindow at each visit, so it ends
        /// on the last window in pre-order. Example: A owns B and C, C owns D, so the result is D;
        /// if A owns nothing, topmostWindow keeps its incoming value.
        /// </summary>
        private void GetTopMostWindow(Window owner, ref Window topmostWindow)
        {
            WindowCollection ownedWindows = owner.OwnedWindows;
            for (int i = 0; i < ownedWindows.Count; i++)
            {
                topmostWindow = ownedWindows[i];
                GetTopMostWindow(ownedWindows[i], ref topmostWindow);
            }
        }
        /// <summary>
        /// Each child's own children are closed first, so the dialogs close from the bottom of the
        /// ownership tree upward.
        /// </summary>
        private void CloseAllChildDialogs(Window owner)
        {
            WindowCollection ownedWindows = owner.OwnedWindows;
            for (int i = 0; i < ownedWindows.Count; i++)
            {
                CloseAllChildDialogs(ownedWindows[i]);
                ownedWindows[i].Close();
            }
        }

        public void Dispose()
        {
            // The cache and config clone are released before unregistering, since the dialog will
            // no longer be fed updates.
            m_tempCache = null;
            m_configClone = null;

            m_isSearching = false;

            // Unregister the client for Config Update
            m_configMngr.UnregisterForSchedules(this.UpdateSchedules);
            m_configMngr.UnregisterForSchedTypes(this.UpdateSchedTypes);
            m_configMngr.UnregisterClient(this.UpdateForConfig);
            m_configMngr.UnregisterForCamStatusChange(this.CamStatusUpdateCallback);
            m_configMngr.UnregisterForSpecificPermissions(this.UpdateForPermissionChange);
            m_configMngr.UnregisterForNotifyConfigUpdate(this.OnReceivedNotificationCallback);
            m_configMngr.UnregisterForRemoveSchedUpdate(this.RemoveUpdateSchedules);
            m_configMngr.UnregisterClient(this.UpdateRecordingScheduleDialog);

            // These are System.Timers timers, so they are stopped before disposal to keep their
            // Elapsed handlers from firing during teardown.
            m_NormalRefreshTimer.Stop();
            m_NormalRefreshTimer.Close();
            m_NormalRefreshTimer.Dispose();

            m_SpecialRefreshTimer.Stop();
            m_SpecialRefreshTimer.Close();
            m_SpecialRefreshTimer.Dispose();

            // Unregister the client for Normal and Special tab schedule updates
            m_dispatcherTimerNormal.Stop();
            m_dispatcherTimerNormal.Tick -= OnDispatcherTimerTickNormal;
            m_dispatcherTimerSpecial.Stop();
            m_dispatcherTimerSpecial.Tick -= OnDispatcherTimerTickSpecial;

            m_ssgSpecialList.Clear();
            m_ssgSpecialList = null;
            m_schedUpdateList.Clear();
            m_schedUpdateList = null;
            m_schedTypeUpdateList.Clear();
            m_schedTypeUpdateList = null;
            m_selectedItemsNormal.Clear();
            m_selectedItemsNormal = null;
            m_selectedItemsSpecial.Clear();
            m_selectedItemsSpecial = null;
            m_camSchedListNormal.Clear();
            m_camSchedListNormal = null;
            m_camSchedListSpecial.Clear();
            m_camSchedListSpecial = null;

            // This unregistration comes last, after the lists are nulled.
            m_configMngr.UnregisterForContinuousRecordingStatus(this.CheckContinuousRecordingStatus);
        }

        private void UnselectCamListItems()
        {
            // Null checks keep this harmless when a list box has not been created yet.
            if (controlListBoxCamerasNormal != null)
            {
                controlListBoxCamerasNormal.SelectedItems.Clear(); 
            }
 
            if (controlListBoxCamerasSpecial != null)
            {
                controlListBoxCamerasSpecial.SelectedItems.Clear(); 
            }
        }

        private void OnSchedAreaGotFocus(object sender, RoutedEventArgs e)
        {
            // Focus on the schedule area clears the camera selection in both tabs.
            UnselectCamListItems();
        }

        private void OnSliderMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Slider minDurationSlider = sender as Slider;
            // Value is rounded to 4 decimals so that floating-point noise does not stop IndexOf
            // from finding the matching tick. If Value lies on no tick, IndexOf gives -1: wheel up
            // then jumps to Ticks[0] and wheel down does nothing.
            int currLocation = minDurationSlider.Ticks.IndexOf(Math.Round(minDurationSlider.Value, 4));
            // Positive Delta steps to the next tick and negative to the previous one, stopping at
            // either end. Example: ticks {1, 5, 10} at 5 go to 10 on wheel up and 1 on wheel down.
            if (e.Delta > 0)
            {         
                if (currLocation < minDurationSlider.Ticks.Count - 1)
                {
                    minDurationSlider.Value = minDurationSlider.Ticks[++currLocation];
                }
            }
            else
            {
                if (currLocation > 0)
                {
                    minDurationSlider.Value = minDurationSlider.Ticks[--currLocation];
                }
            }
        }

        // Function to retrieve the feedback where the schedule is being drawn.
        private void SetVerticalFeedbackVisibility(Visibility visibility)
        {
            // Tab index 0 is the normal tab; any other index is treated as the special tab.
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                controlRectangleNormal.Visibility = visibility;
            }
            else
            {
                controlRectangleSpecial.Visibility = visibility;
            }
        }

        /// <summary>
        /// Appends one margin per selected item, in the same order as selectedScheduleItems, to
        /// newSchedItemMargin. Days are found by integer division of the left margin by
        /// m_NormalPixelsPerDay on either tab.
        /// </summary>
        private void AdjustMarginsForSelectedSchedules(Collection<RecordingScheduleItem> selectedScheduleItems, RecordingScheduleItem nearestItem, int overlapIndex, double baseSchedItemMargin, ref Collection<double> newSchedItemMargin)
        {
            // calculate #of days
            int overlapDay = (int)(nearestItem.Margin.Left / m_NormalPixelsPerDay);
            int activeDay = 0;
            int daysForChange = 0;

            for (int cnt = 0; cnt < selectedScheduleItems.Count; cnt++)
            {
                activeDay = (int)(selectedScheduleItems[cnt].Margin.Left / m_NormalPixelsPerDay);
                // The day distance is absolute, so whether an item moves left or right depends
                // only on its index relative to overlapIndex, not on its day. Example: 100 pixels
                // per day, nearest item at 250 gives day 2; an item at 50 gives day 0, so the
                // distance is 2; at index 0 with overlapIndex 1, a MaxSchedWidth of 100 and a base
                // of 260, its margin is 260 - 200 = 60.
                daysForChange = Math.Abs(overlapDay - activeDay);

                if (cnt < overlapIndex)
                {
                    // move to left
                    newSchedItemMargin.Add(baseSchedItemMargin - nearestItem.MaxSchedWidth * daysForChange);
                }
                else if (cnt > overlapIndex)
                {
                    // move to right
                    newSchedItemMargin.Add(baseSchedItemMargin + nearestItem.MaxSchedWidth * daysForChange);
                }
                else
                {
                    // The item at overlapIndex keeps the base margin unchanged.
                    newSchedItemMargin.Add(baseSchedItemMargin);
                }
            }
        }

        /// <summary>
        /// With isRemove it deletes the dummy copies of the selected schedule from the row's grid.
        /// Otherwise it adds a dummy copy for each matching item that starts on day 6 or day 0, in
        /// the grid of the current tab.
        /// </summary>
        private void ManageDummyRecordingSchedules(RecordingScheduleItem selectedSchedItem, CameraSchedule camSched, bool isRemove)
        {
            if (isRemove == true)
            {
                // manage dummy schedule deletion
                Collection<RecordingScheduleItem> dummyScheduleItems = GetScheduleItems(selectedSchedItem.SsgId, selectedSchedItem.SchedId, camSched, true);

                // remove dummy sched
                foreach (RecordingScheduleItem dummyItem in dummyScheduleItems)
                {
                    RecordingScheduleItem item = dummyItem as RecordingScheduleItem;
                    // Only items flagged IsDummy are removed, so the real schedule items in the
                    // same collection stay in the grid.
                    if (item.IsDummy == true)
                    {
                        camSched.controlGridSched.Children.Remove(item);
                    }
                }
            }
            else
            {
                // manage dummy schedule addition
                // add new dummy schedules for custom schedule.
                Collection<RecordingScheduleItem> scheduleItems = GetScheduleItems(selectedSchedItem.SsgId, selectedSchedItem.SchedId, camSched, false);
                int day;
                DateTime startTime;
                double width;
                double marginLeft;

                foreach (RecordingScheduleItem scheduleItem in scheduleItems)
                {
                    RecordingScheduleItem item = scheduleItem as RecordingScheduleItem;
                    day = 0;
                    // day and startTime are passed by ref, so both are reset for each item before
                    // ConvertPixelsToTime fills them from the item's left margin.
                    startTime = new DateTime();

                    ConvertPixelsToTime(item.Margin.Left, ref day, ref startTime, 0);

                    // Check if start of schedule item is a sunday, then bring the item to
                    // monday.
                    width = item.Width;
                    marginLeft = 0;

                    if (day == 6)
                    {
                        // create a sched item from sun 00:00 to mon 00:00
                        width = this.ComputeSundayToMondayDummy(startTime, width);

                        // The dummy is added only when ComputeSundayToMondayDummy leaves a
                        // positive width, and it is placed at margin 0, the start of the grid.
                        if (width > 0.0)
                        {
                            RecordingScheduleItem dummySchedItem = this.CreateSchedItem(item.SsgId, item.CamId, item.SchedId, width, 0.0,
                                (Brush)Application.Current.FindResource("ScheduleItemDummy"), item.Label, 0);
                            dummySchedItem.SetAsDummy();
                            // The latest group and camera ids are copied so that the dummy refers
                            // to the same camera as its source item.
                            dummySchedItem.SsgIdLatest = item.SsgIdLatest;
                            dummySchedItem.CamIdLatest = item.CamIdLatest;
                            this.AddScheduleItem(dummySchedItem, controlTabControlRecordingSchedules.SelectedIndex);
                        }
                    }
                    else
                    {
                        if (day == 0)
                        {
                            // An item on day 0 gets a copy of the same width at the position
                            // ComputeSchedItemPosition gives for day 7, one column past the last
                            // day; items on other days get no dummy.
                            marginLeft = ComputeSchedItemPosition(7, startTime, 0);
                            RecordingScheduleItem dummySchedItem = this.CreateSchedItem(item.SsgId, item.CamId, item.SchedId, width, marginLeft,
                                (Brush)Application.Current.FindResource("ScheduleItemDummy"), item.Label, 0);
                            dummySchedItem.SetAsDummy();
                            dummySchedItem.SsgIdLatest = item.SsgIdLatest;
                            dummySchedItem.CamIdLatest = item.CamIdLatest;
                            this.AddScheduleItem(dummySchedItem, controlTabControlRecordingSchedules.SelectedIndex);
                        }
                    }
                }
            }
        }

        //Function to delete all the schedules from Normal and Special tab
        private void RemoveSchedules()
        {
            // Callbacks are unregistered before the grids are cleared because, once the children
            // and row lists are cleared, the items can no longer be reached to detach them.
            UnregisterCallbackForNormalSchedules();
            RemoveNormalSchedules();
            UnregisterCallbackForSpecialSchedules();
            RemoveSpecialSchedules();
        }
        private void UnregisterCallbackForNormalSchedules()
        {
            try
            {
                Grid scheduleItemsGrid;
                foreach (CameraSchedule camSched in m_camSchedListNormal)
                {
                    if (camSched != null)
                    {
                        // unregister the all the schedule Items for edit and delete
                        scheduleItemsGrid = camSched.controlGridSched;

                        // The as cast skips any grid child that is not a RecordingScheduleItem,
                        // such as layout elements.
                        for (int scheduleItemCount = 0; scheduleItemCount < scheduleItemsGrid.Children.Count; scheduleItemCount++)
                        {
                            RecordingScheduleItem SchedItem = scheduleItemsGrid.Children[scheduleItemCount] as RecordingScheduleItem;

                            if (SchedItem != null)
                            {
                                SchedItem.UnregisterForEditSched(this.EditSchedFromContextMenu);
                                SchedItem.UnregisterForDeleteSched(this.DeleteSchedFromContextMenu);
                                SchedItem.DeleteEventHandlers();
                            }
                        }
                        // The row's add-schedule callback is removed after its items are handled.
                        camSched.UnregisterForAddSched(this.AddSchedFromContextMenu);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so RemoveSchedules still goes on to
                // clear the grids; the inner exception is preferred when present.
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, (e.InnerException ?? e).ToString());
            }
        }

        private void UnregisterCallbackForSpecialSchedules()
        {
            try
            {
                Grid scheduleItemsGrid;
                foreach (CameraSchedule camSched in m_camSchedListSpecial)
                {
                    if (camSched != null)
                    {
                        // unregister the all the schedule Items for edit and delete
                        scheduleItemsGrid = camSched.controlGridSched;

                        for (int scheduleItemCount = 0; scheduleItemCount < scheduleItemsGrid.Children.Count; scheduleItemCount++)
                        {
                            RecordingScheduleItem SchedItem = scheduleItemsGrid.Children[scheduleItemCount] as RecordingScheduleItem;

                            if (SchedItem != null)
                            {
                                SchedItem.UnregisterForEditSched(this.EditSchedFromContextMenu);
                                SchedItem.UnregisterForDeleteSched(this.DeleteSchedFromContextMenu);
                                SchedItem.DeleteEventHandlers();
                            }
                        }
                        // Same steps as the normal tab, applied to the special tab's rows.
                        camSched.UnregisterForAddSched(this.AddSchedFromContextMenu);
                    }
                }
            }
            catch (Exception e)
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, (e.InnerException ?? e).ToString());
            }
        }

        private void RemoveNormalSchedules()
        {
            try
            {
                Grid schedGrid;
                foreach (CameraSchedule camSched in m_camSchedListNormal)
                {
                    if (camSched != null)
                    {
                        schedGrid = camSched.controlGridSched;
                        if ((null != schedGrid) && (null != schedGrid.Children))
                        {
                            // Clearing the children removes every item, dummy or real, from the
                            // row's grid.
                            schedGrid.Children.Clear();
                        }
                    }
                }

                // If an exception occurs while clearing a grid, this line is skipped and the row
                // list keeps its entries; the error is only logged.
                m_camSchedListNormal.Clear();
            }
            catch (Exception e)
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, (e.InnerException ?? e).ToString());
            }
        }

        private void RemoveSpecialSchedules()
        {
            try
            {
                Grid schedGrid;
                foreach (CameraSchedule camSched in m_camSchedListSpecial)
                {
                    if (camSched != null)
                    {
                        schedGrid = camSched.controlGridSched;
                        if ((null != schedGrid) && (null != schedGrid.Children))
                        {
                            // Same clearing as the normal tab, applied to the special tab's rows.
                            schedGrid.Children.Clear();
                        }
                    }
                }

                // If clearing a grid throws, this Clear is skipped and the special row list keeps
                // its entries; the error is only logged.
                m_camSchedListSpecial.Clear();
            }
            catch (Exception e)
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, (e.InnerException ?? e).ToString());
            }
        }
    }
}
