/*
 * Drives selection and button state for a schedule window with two tabs: index 0 is the weekly
 * (normal) tab and any other index is the special-day tab. A click on a schedule item runs through
 * OnSchedItemSelect into the per-tab lists m_selectedItemsNormal and m_selectedItemsSpecial. Every
 * change to those lists is meant to end in SetButtons, so that Edit and Delete follow the camera
 * permissions from m_configMngr. ComputeSchedItemLength and ComputeSchedItemPosition turn
 * durations and start times into pixel offsets using per-tab scale fields. GetColor and
 * GetSchedItemLabel derive an item's fill and text from a recording-modes XML node. On the
 * special-day side, a type change reloads dates and schedules, and a date change restyles entries
 * and reapplies the weekly fallback for cameras that have no special item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using System.Windows.Interop;
using System.Media;
using System.Runtime.InteropServices;
using ViewerHostView;

namespace Viewer
{
	/// <summary>
	/// Interaction logic for RecordingSchedules.xaml
	/// </summary>
    public sealed partial class RecordingSchedules : Window
    {
        #region Private Methods

        // Event handler for schedule items selection event.
        // This will update the value of the currently selected schedule item.
        void OnSchedItemSelect(object sender, RoutedEventArgs e)
        {
            // The sender must be the clicked schedule item itself. For any other sender the cast
            // gives null and the handler does nothing.
            RecordingScheduleItem schedItem = sender as RecordingScheduleItem;
            if (schedItem != null)
            {
                // The current item is recorded even when the parent checks below fail and no
                // selected list is updated.
                m_currentScheduleItem = schedItem;

                // The item is expected to sit in a Grid whose parent is a CameraSchedule. Only
                // that layout lets the code reach the camera schedule that owns the item.
                Grid schedAreaGrid = schedItem.Parent as Grid;
                if (schedAreaGrid != null)
                {
                    // Set focus to 3rd level tab control on right panel
                    // so that ListBoxItem deselection can work.
                    controlTabControlRecordingSchedules.Focus();

                    // Index 0 means the weekly tab, and every other index is treated as the
                    // special-day tab, the same split the list helpers use for their tab argument.
                    if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                    {
                        CameraSchedule camSched = schedAreaGrid.Parent as CameraSchedule;
                        if (camSched != null)
                        {
                            // Deselect items on the camera list.
                            controlListBoxCamerasNormal.SelectedIndex = -1;
                            // The NoSetButton form is used for the clicked item and for each copy,
                            // so SetButtons runs once after the whole group is in the list rather
                            // than once per item.
                            AddToSelectedListNoSetButton(controlTabControlRecordingSchedules.SelectedIndex, schedItem);
                            
                            // Once selected item is added to list, select its copies in other Camera schedules.
                            Collection<RecordingScheduleItem> schedItems = GetScheduleItems(schedItem.SsgId, schedItem.SchedId, camSched, false);
                            // Copies share SsgId and SchedId with the clicked item but sit in
                            // other camera schedules. Each copy not yet selected is marked
                            // selected and added, and copies already selected are left alone.
                            foreach (RecordingScheduleItem schedItemOnCam in schedItems)
                            {
                                if (schedItemOnCam.IsSelected == false)
                                {
                                    // Add copy only if not yet selected.
                                    schedItemOnCam.SelectRepeatedScheduleItem();
                                    AddToSelectedListNoSetButton(controlTabControlRecordingSchedules.SelectedIndex, schedItemOnCam);
                                }
                            }
                            
                            // Set state of buttons after adding selected list.
                            SetButtons(controlTabControlRecordingSchedules.SelectedIndex);
                        }
                    }
                    else
                    {
                        // Deselect items on the camera list.
                        controlListBoxCamerasSpecial.SelectedIndex = -1;
                        // On the special-day tab no copies are looked up. The single item is added
                        // and the buttons are refreshed in one call.
                        AddToSelectedList(controlTabControlRecordingSchedules.SelectedIndex, schedItem);
                    }
                }

                // Also check if right-click is done on schedule item.
                if (((Keyboard.IsKeyDown(Key.LeftCtrl) == false) && (Keyboard.IsKeyDown(Key.RightCtrl) == false)) ||
                    (schedItem.IsRightClicked == true))
                {
                    // Without Ctrl, or on any right-click, the click replaces the selection, while
                    // Ctrl with a left click lets selections build up. The right-click flag is
                    // cleared first, so the next left click is judged on its own.
                    schedItem.IsRightClicked = false;
                    // Deselect all items in list except current.
                    DeselectAllExceptOne(controlTabControlRecordingSchedules.SelectedIndex, schedItem);
                }
            }
        }      

        #region SchedInfo String Functions

        // Add recording schedule item to selected schedule item list.
        void AddToSelectedList(int tab, RecordingScheduleItem schedItem)
        {
            // The add step never refreshes buttons by itself. Callers adding one item use this
            // wrapper, and callers adding a batch use the NoSetButton form and then call
            // SetButtons once.
            AddToSelectedListNoSetButton(tab, schedItem);
            SetButtons(tab);
        }

        // Add recording schedule item to selected schedule item list.
        void AddToSelectedListNoSetButton(int tab, RecordingScheduleItem schedItem)
        {
            // Tab 0 selects the weekly list and any other value selects the special-day list.
            Collection<RecordingScheduleItem> selectedItems = null;
            if (tab == 0) selectedItems = m_selectedItemsNormal;
            else selectedItems = m_selectedItemsSpecial;

            if (selectedItems != null)
            {
                // The empty-list test only skips the scan. The rule kept is that an item already
                // found by IsInSelectedItems is not added again, so the list holds no duplicates.
                if (selectedItems.Count == 0 || (IsInSelectedItems(tab, schedItem) == false))
                {
                    selectedItems.Add(schedItem);
                }
            }
        }

        // Remove recording schedule item from selected schedule item list.
        void RemoveFromSelectedList(int tab, RecordingScheduleItem schedItem)
        {
            // Mirrors AddToSelectedList: the item is removed first, then the buttons are refreshed
            // for the same tab.
            RemoveFromSelectedListNoSetButton(tab, schedItem);
            SetButtons(tab);            
        }

        // Remove recording schedule item from selected schedule item list.
        void RemoveFromSelectedListNoSetButton(int tab, RecordingScheduleItem schedItem)
        {
            // Collection.Remove returns false rather than throwing when the item is absent, so
            // removing an unselected item leaves the list unchanged. The Count guard only skips
            // the search on an empty list.
            if (tab == 0)
            {
                if (m_selectedItemsNormal.Count > 0)
                {
                    m_selectedItemsNormal.Remove(schedItem);
                }
            }
            else
            {
                if (m_selectedItemsSpecial.Count > 0)
                {
                    m_selectedItemsSpecial.Remove(schedItem);
                }
            }
        }

        // Determine the current state of buttons.
        private void SetButtons(int tab)
        {
            // On the weekly tab, Edit needs a single schedule in the selection plus permission on
            // its camera, and Delete needs permission on every selected item's camera. An empty
            // selection disables both.
            if (tab == 0)
            {
                // Set Edit button for normal.
                if (m_selectedItemsNormal.Count > 0)
                {
                    // Determine if all selected items come from same schedule.
                    RecordingScheduleItem singleSelectedSched = null;
                    // Example: three selected items that all have SchedId S return the first of
                    // them through the ref parameter. Only that first item's SsgId and CamId are
                    // checked for permission.
                    if (IsSingleNormalSelected(ref singleSelectedSched) == true && singleSelectedSched != null)
                    {
                        // Check permissions for selected schedule item. Override if has permission.
                        if (m_configMngr.HasPermissionForCamera(singleSelectedSched.SsgId, singleSelectedSched.CamId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                        {
                            controlButtonEdit001.IsEnabled = true;
                        }
                        else
                        {
                            controlButtonEdit001.IsEnabled = false;
                        }
                    }
                    else
                    {
                        controlButtonEdit001.IsEnabled = false;
                    }

                    // Determine if all selected items is able to be deleted.
                    if (CanAllSelectedBeDeleted(tab) == true)
                    {
                        controlButtonDelete001.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonDelete001.IsEnabled = false;
                    }
                }
                else
                {
                    controlButtonEdit001.IsEnabled = false;
                    controlButtonDelete001.IsEnabled = false;
                }
            }
            else
            {
                // Set Edit and Delete buttons for special.
                if (m_selectedItemsSpecial.Count > 0)
                {
                    // Check if only one camera is selected for edit of special day schedule.
                    if ((m_selectedItemsSpecial.Count == 1) &&
                        m_configMngr.HasPermissionForCamera(m_selectedItemsSpecial[0].SsgId, m_selectedItemsSpecial[0].CamId,
                                                        VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                    {
                        // Edit on the special-day tab is enabled only when exactly one item is
                        // selected and its camera is permitted. Two selected items disable Edit
                        // even when both cameras are permitted.
                        controlButtonEdit003.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonEdit003.IsEnabled = false;
                    }
                    
                    // Determine if all selected items is able to be deleted.
                    if (CanAllSelectedBeDeleted(tab) == true)
                    {
                        controlButtonDelete004.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonDelete004.IsEnabled = false;
                    }
                }
                else
                {
                    controlButtonEdit003.IsEnabled = false;
                    controlButtonDelete004.IsEnabled = false;
                }
                
                // The remaining special-day buttons depend on SSG-wide permission for m_ssgId and
                // on the camera list having entries, not on the selected items. Within that, type
                // Edit and Delete also need at least one special type, and date Delete needs at
                // least one date.
                if (m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) &&
                    controlListBoxCamerasSpecial.Items.Count > 0)
                {
                    controlButtonAdd001.IsEnabled = true;

                    if (controlListBoxSpecialTypes.Items.Count > 0)
                    {
                        controlButtonEdit002.IsEnabled = true;
                        controlButtonDelete002.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonEdit002.IsEnabled = false;
                        controlButtonDelete002.IsEnabled = false;
                    }

                    controlButtonAdd002.IsEnabled = true;
                    if (controlListBoxSpecialDates.Items.Count > 0)
                    {
                        controlButtonDelete003.IsEnabled = true;
                    }
                    else
                    {
                        controlButtonDelete003.IsEnabled = false;
                    }
                }
                else
                {
                    // Without SSG permission, or with an empty camera list, every type and date
                    // control is disabled whatever the lists contain.
                    controlButtonAdd001.IsEnabled = false;
                    controlButtonEdit002.IsEnabled = false;
                    controlButtonDelete002.IsEnabled = false;
                    controlButtonAdd002.IsEnabled = false;
                    controlButtonDelete003.IsEnabled = false;
                }
            }
        }

        // Determine if all normal schedule items selected are of the same schedule.
        bool IsSingleNormalSelected(ref RecordingScheduleItem singleSelectedSched)
        {
            // An empty selection returns false and leaves singleSelectedSched as it was passed in.
            if (m_selectedItemsNormal.Count > 0)
            {
                int superCounter;
                // Only SchedId is compared against the first item's value; SsgId and CamId play no
                // part in this test.
                string schedId = m_selectedItemsNormal[0].SchedId;
                superCounter = 0;
#pragma warning disable 168
                foreach (RecordingScheduleItem selectedItem in m_selectedItemsNormal)
                {
                    if (string.Compare(selectedItem.SchedId, schedId) == 0) superCounter++;
                }
#pragma warning restore 168
                // Example: SchedIds A, A, B give superCounter 2 against a count of 3, so the
                // result is false. SchedIds A, A, A give 3 of 3, and the first item is handed back
                // through the ref parameter.
                if (superCounter == m_selectedItemsNormal.Count)
                {
                    singleSelectedSched = m_selectedItemsNormal[0];
                    return true;
                }
            }
            return false;
        }

        // Determine if all selected items is eligible for deletion.
        bool CanAllSelectedBeDeleted(int tab)
        {
            RecordingScheduleItem schedItem;
            // Both branches require permission on every selected item's camera, and the first
            // denial returns false at once. An empty list, or a tab other than 0 or 1, also yields
            // false, which keeps Delete disabled.
            if (tab == 0)
            {
                if (m_selectedItemsNormal.Count > 0)
                {
#pragma warning disable 168
                    foreach (RecordingScheduleItem selectedItem in m_selectedItemsNormal)
                    {
                        schedItem = selectedItem;

                        // Check permissions for selected schedule item. Override if has permission.
                        if (m_configMngr.HasPermissionForCamera(schedItem.SsgId, schedItem.CamId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) == false)
                            return false;
                    }
#pragma warning restore 168
                    // Reached only when the loop found no selected item whose camera lacks
                    // permission.
                    return true;
                }
            }
            else if (tab == 1)
            {
                if (m_selectedItemsSpecial.Count > 0)
                {
#pragma warning disable 168
                    foreach (RecordingScheduleItem selectedItem in m_selectedItemsSpecial)
                    {
                        schedItem = selectedItem;

                        // Check permissions for selected schedule item. Override if has permission.
                        if (m_configMngr.HasPermissionForCamera(schedItem.SsgId, schedItem.CamId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) == false)
                            return false;
                    }
#pragma warning restore 168
                    return true;
                }
            }
            return false;
        }

        // Determine if schedule item is in selected schedule items list.
        bool IsInSelectedItems(int tab, RecordingScheduleItem schedItem)
        {
            RecordingScheduleItem selectedSchedItem;
            if (tab == 0)
            {
#pragma warning disable 168
                // Membership is decided by calling Equals on each entry in a linear scan, and the
                // first match returns true.
                foreach (RecordingScheduleItem existing in m_selectedItemsNormal)
                {
                    selectedSchedItem = existing;
                    if (selectedSchedItem.Equals(schedItem)) return true;
                }
#pragma warning restore 168
            }
            else
            {
#pragma warning disable 168
                foreach (RecordingScheduleItem existing in m_selectedItemsSpecial)
                {
                    selectedSchedItem = existing;
                    if (selectedSchedItem.Equals(schedItem)) return true;
                }
#pragma warning restore 168
            }
            return false;
        }

        // Deselect all RecordingScheduleItem objects except the one passed.
        void DeselectAllExceptOne(int tab, RecordingScheduleItem schedItem)
        {
            RecordingScheduleItem currentSchedItem = null;
            Collection<RecordingScheduleItem> selectedItems = tab == 0 ? m_selectedItemsNormal : m_selectedItemsSpecial;

            // An index loop is used instead of foreach because a deselect can change the
            // collection during the walk. After each deselect, i is stepped back, so that if the
            // entry left the list, the entry that moved into slot i is still visited.
            for (int i = 0; i < selectedItems.Count; i++)
            {
                currentSchedItem = selectedItems[i];
                if (currentSchedItem != null)
                {
                    // Items that share the clicked item's SsgId and SchedId are kept, so the
                    // clicked item and its copies on other cameras stay selected.
                    if (DeselectAllExceptOneInCameraSched(schedItem, currentSchedItem))
                    {
                        i--;
                    }
                }
            }

            // Set state of the buttons after deselecting.
            SetButtons(tab);
        }

        // Deselect all RecordingScheduleItem objects.
        void DeselectAll(int tab)
        {
            RecordingScheduleItem currentSchedItem = null;
            Collection<RecordingScheduleItem> selectedItems = tab == 0 ? m_selectedItemsNormal : m_selectedItemsSpecial;

            // Uses the same stepped-back walk as DeselectAllExceptOne, but deselects every
            // selected entry. Entries whose IsSelected is already false are skipped here and are
            // dropped only by the Clear below.
            for (int i = 0; i < selectedItems.Count; i++)
            {
                currentSchedItem = selectedItems[i];
                if (currentSchedItem != null)
                {
                    if (currentSchedItem.IsSelected)
                    {
                        currentSchedItem.DeselectScheduleItem();
                        i--;
                    }
                }
            }
            // Clearing afterwards leaves the list empty, whatever the per-item deselect did to the
            // collection.
            selectedItems.Clear();

            // Always set state of buttons after deselecting items on both panels.
            SetButtons(0);
            // Because both tabs are refreshed, a call for one tab can also change the other tab's
            // Edit and Delete state.
            SetButtons(1);
        }

        // Deselect specific RecordingScheduleItem in a single camera schedule.
        bool DeselectAllExceptOneInCameraSched(RecordingScheduleItem schedItem, RecordingScheduleItem camSched)
        {
            // Added check because items that are repeated have same schedId but different camId.
            if (((camSched.SsgId.Equals(schedItem.SsgId) == false) || (camSched.SchedId.Equals(schedItem.SchedId) == false)) &&
                (camSched.IsSelected))
            {
                // Call item's deselect method here, it shall trigger seeing if it has copies that need to be deselected too.
                camSched.DeselectScheduleItem();
                // A true result tells the caller that a deselect happened, so it can step its
                // index back. Unselected items, and items with the same SSG and schedule as the
                // clicked one, return false and are left untouched.
                return true;
            }

            return false;
        }

        // Compute length of schedule item from duration XML pattern.
        double ComputeSchedItemLength(string durationPattern, int tab)
        {
            double schedItemLength = 0;
            // XmlConvert.ToTimeSpan parses an xs:duration string such as P1DT2H30M. Only whole
            // days, hours, minutes and seconds are scaled, so any fraction of a second adds
            // nothing to the length.
            TimeSpan schedItemDuration = XmlConvert.ToTimeSpan(durationPattern);
            if (tab == 0)
            {
                // Example: PT2H30M gives 2 times m_NormalPixelsPerHr plus 30 times
                // m_NormalPixelsPerMin, which is 150 pixels if an hour were 60 pixels and a minute
                // 1 pixel. The special-day tab uses its own scale fields, so the same duration can
                // have a different width there.
                schedItemLength = schedItemDuration.Days * m_NormalPixelsPerDay +
                                  schedItemDuration.Hours * m_NormalPixelsPerHr +
                                  schedItemDuration.Minutes * m_NormalPixelsPerMin +
                                  schedItemDuration.Seconds * m_NormalPixelsPerSec;
            }
            else
            {
                schedItemLength = schedItemDuration.Days * m_SpecialPixelsPerDay +
                                  schedItemDuration.Hours * m_SpecialPixelsPerHr +
                                  schedItemDuration.Minutes * m_SpecialPixelsPerMin +
                                  schedItemDuration.Seconds * m_SpecialPixelsPerSec;
            }
            // The length is rounded to four decimal places, the same rounding
            // ComputeSchedItemPosition applies, so lengths and positions share one precision.
            schedItemLength = Math.Round(schedItemLength, 4);
            return schedItemLength;
        }

        // Compute position of schedule item from day offset and time.
        public double ComputeSchedItemPosition(int day, DateTime time, int tab)
        {
            double schedItemPos = 0;
            // Only day offsets 0 through 7 are placed, and any other day returns 0. The date part
            // of time is ignored; only its hour, minute and second count.
            if ((day >= 0) && (day <= 7))
            {
                if (tab == 0)
                {
                    // Example: day 2 at 08:15:00 gives 2 times m_NormalPixelsPerDay plus 8 times
                    // m_NormalPixelsPerHr plus 15 times m_NormalPixelsPerMin. With a day of 240
                    // pixels, an hour of 10 and a minute of 1/6, that is 480 + 80 + 2.5 = 562.5.
                    schedItemPos = day * m_NormalPixelsPerDay +
                                   time.Hour * m_NormalPixelsPerHr +
                                   time.Minute * m_NormalPixelsPerMin +
                                   time.Second * m_NormalPixelsPerSec;
                }
                else
                {
                    schedItemPos = day * m_SpecialPixelsPerDay +
                                   time.Hour * m_SpecialPixelsPerHr +
                                   time.Minute * m_SpecialPixelsPerMin +
                                   time.Second * m_SpecialPixelsPerSec;
                }
            }
            schedItemPos = Math.Round(schedItemPos, 4);
            return schedItemPos;
        }

        // Find schedule corresponding to camera with camId on SSG with ssgId.
        int FindCamInList(string ssgId, string camId, int tab)
        {
            CameraSchedule camSched;
            int counter;
            // A linear search returns the index, in the given tab's list, of the first camera
            // schedule whose ssgId and camId both match, or -1 when none matches.
            if (tab == 0)
            {
                for (counter = 0; counter < m_camSchedListNormal.Count; counter++)
                {
                    camSched = m_camSchedListNormal[counter];
                    if (camSched.ssgId.Equals(ssgId) && camSched.camId.Equals(camId))
                    {
                        return counter;
                    }
                }
                return -1;
            }
            else
            {
                for (counter = 0; counter < m_camSchedListSpecial.Count; counter++)
                {
                    camSched = m_camSchedListSpecial[counter];
                    if (camSched.ssgId.Equals(ssgId) && camSched.camId.Equals(camId))
                    {
                        return counter;
                    }
                }
                return -1;
            }
        }

        // Add schedule item to grid with other items.
        void AddScheduleItem(RecordingScheduleItem item, int tab)
        {
            if (item != null)
            {
                // The lookup uses SsgIdLatest and CamIdLatest, not SsgId and CamId, so the item is
                // placed on the camera schedule that those properties name.
                int counter = FindCamInList(item.SsgIdLatest, item.CamIdLatest, tab);

                // When no camera schedule matches, or the item is null, nothing is added and
                // nothing is logged.
                if (counter != -1)
                {
                    if (tab == 0)
                    {
                        // Adding the item to controlGridSched makes that Grid the item's logical
                        // Parent. OnSchedItemSelect follows that parent to find the owning
                        // CameraSchedule.
                        m_camSchedListNormal[counter].controlGridSched.Children.Add(item);
                        // Only additions to weekly schedules are logged.
                        VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Added normal schedule item to camera: " + item.CamIdLatest);
                    }
                    else
                    {
                        m_camSchedListSpecial[counter].controlGridSched.Children.Add(item);
                    }
                }
            }
        }

        // Get color from recording modes xml.
        Brush GetColor(XmlNode recordingModes)
        {
            // descendant::PluginRef collects every PluginRef element at any depth under the
            // recording-modes node.
            XmlNodeList pluginList = recordingModes.SelectNodes("descendant::PluginRef");
            if (pluginList != null && pluginList.Count > 0)
            {
                // First, check if sensors exist.
                foreach (XmlNode plugin in pluginList)
                {
                    // Sensor has the highest priority: one PluginRef with text 3 anywhere in the
                    // list selects the sensor brush. It is checked in a separate first pass, so
                    // the order of references does not matter.
                    if (plugin.InnerText == "3")
                    {
                        // There is sensor.
                        return Application.Current.TryFindResource("ScheduleItemSensor") as Brush;
                    }
                }
                // Second, check if other plugins exist.
                foreach (XmlNode plugin in pluginList)
                {
                    // In the second pass, any reference other than 1, 2 or 3 selects the plugin
                    // brush. Example: references 1 and 5 give the plugin brush, while 1, 5 and 3
                    // give the sensor brush from the first pass.
                    if (plugin.InnerText != "1" && plugin.InnerText != "2" && plugin.InnerText != "3")
                    {
                        // There is plugin.
                        return Application.Current.TryFindResource("ScheduleItemPlugin") as Brush;
                    }
                }
                // It can only be 1, 2 or both.
                return Application.Current.TryFindResource("ScheduleItemMotion") as Brush;
            }
            else
            {
                // set it to continuous
                if (recordingModes.SelectSingleNode("Continuous") != null)
                {
                    // With no PluginRef at all, a Continuous child gives the continuous brush.
                    return Application.Current.TryFindResource("ScheduleItemContinuous") as Brush;
                }
            }

            // Null comes back when the node has neither plugin references nor a Continuous child.
            // TryFindResource also yields null when a resource key is not found.
            return null;
        }

        // Get schedule item label from recording modes xml.
        string GetSchedItemLabel(XmlNode recordingModes, string ssgId)
        {
            // The label is built in a fixed order: recording, then motion, then sensor, then other
            // plugins. Each later part uses its Plus resource when text is already present, so
            // joining text appears only between parts.
            StringBuilder label = new StringBuilder();
            if (recordingModes.SelectSingleNode("Continuous") != null)
            {
                // Add record to label.
                label.Append((string)Application.Current.FindResource("MsgRecord"));
            }

            XmlNodeList pluginList = recordingModes.SelectNodes("descendant::PluginRef");
            // pluginList is the same descendant::PluginRef set that GetColor uses, while the
            // motion and sensor checks below call ViewerUIUtilities.PluginSchedRefExists on the
            // whole node.
            if (pluginList != null)
            {
                // First, check if Motion A or Motion B is needed.
                if (ViewerUIUtilities.PluginSchedRefExists(recordingModes, "1") ||
                    ViewerUIUtilities.PluginSchedRefExists(recordingModes, "2"))
                {
                    // Example: a node with Continuous and references 1 and 3 yields MsgRecord,
                    // then MsgPlusMotion, then MsgPlusSensor. Without Continuous it yields
                    // MsgMotion followed by MsgPlusSensor. Motion is added once even when both 1
                    // and 2 are present.
                    if (label.Length == 0)
                    {
                        label.Append((string)Application.Current.FindResource("MsgMotion"));
                    }
                    else
                    {
                        label.Append((string)Application.Current.FindResource("MsgPlusMotion"));
                    }
                }

                // Second, check if sensor is needed.
                if (ViewerUIUtilities.PluginSchedRefExists(recordingModes, "3"))
                {
                    if (label.Length == 0)
                    {
                        label.Append((string)Application.Current.FindResource("MsgSensor"));
                    }
                    else
                    {
                        label.Append((string)Application.Current.FindResource("MsgPlusSensor"));
                    }
                }

                // Third, iterate through the rest of the plugins, and check if there are duplicates to remove.
                int pluginId;
                // The plugin manager is fetched once and reused for every reference in the loop.
                VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
#pragma warning disable 168
                foreach (XmlNode pluginToUse in pluginList)
                {
                    int unifiedId = -1;
                    VPM.SupportedUiPluginTypes uiPluginType;
                    AddInHost addInHost;
                    string pluginDispName;

                    // References 1, 2 and 3 are already covered by the motion and sensor parts
                    // above, so the loop skips them.
                    if (pluginToUse.InnerText == "2" ||
                        pluginToUse.InnerText == "1" ||
                        pluginToUse.InnerText == "3")
                    {
                        // Just skip this.
                        continue;
                    }
                    else
                    {
                        // Reference text that is not a number fails TryParse and is skipped
                        // without adding anything.
                        if (int.TryParse(pluginToUse.InnerText, out pluginId) == true)
                        {
                            // The plugin ID is resolved through GetUnifiedId, then
                            // GetSupportedUiPluginTypes, then GetPluginView, each result feeding
                            // the next call. A null view leaves the reference out of the label.
                            unifiedId = pluginMngr.GetUnifiedId(ssgId, pluginId);
                            uiPluginType = pluginMngr.GetSupportedUiPluginTypes(ssgId, unifiedId, pluginId);
                            addInHost = pluginMngr.GetPluginView(ssgId, unifiedId, uiPluginType);
                            if (addInHost != null)
                            {
                                pluginDispName = pluginMngr.GetPluginInfoName(addInHost, uiPluginType);
                                // Contains is a substring test on the label built so far. Example:
                                // two references that resolve to the same display name add that
                                // name only once.
                                if (label.ToString().Contains(pluginDispName))
                                {
                                    // There are duplicates, go next.
                                    continue;
                                }
                                // MsgPlus separates a plugin name from any text before it. When
                                // the label is still empty, the name is added without it.
                                if (label.Length != 0)
                                {
                                    label.Append((string)Application.Current.FindResource("MsgPlus"));
                                }
                                label.Append(pluginDispName);
                            }
                        }
                    }
                }
#pragma warning restore 168
            }

            // An empty string is returned when there is no Continuous child and no reference
            // produces any text.
            return label.ToString();
        }

        // Get plugin name from plugin id.
        string GetPluginName(int pluginId, string ssgId)
        {
            // Starts as an empty string and is replaced only when both lookups succeed, so callers
            // get an empty string rather than null for a plugin that cannot be resolved.
            string pluginDispName = string.Empty;
            VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();

            int unifiedId = pluginMngr.GetUnifiedId(ssgId, pluginId);
            // A unified ID of -1 from GetUnifiedId, or a UI plugin type of zero, ends the lookup
            // early.
            if (unifiedId != -1)
            {
                VPM.SupportedUiPluginTypes uiPluginType = pluginMngr.GetSupportedUiPluginTypes(ssgId, unifiedId, pluginId);
                if (uiPluginType != 0)
                {
                    pluginDispName = pluginMngr.GetPluginName(ssgId, unifiedId, uiPluginType);
                }
            }

            return pluginDispName;
        }

        #endregion

        #region SPECIAL SCHEDULE CONTROLS
        /// <summary>
        /// Returns true only when at least one camera is selected in the special-day camera list
        /// and every selected entry is an XmlNode with a non-empty ID child for which m_configMngr
        /// grants schedule-item permission. Any other kind of entry, a missing ID or a single
        /// denial gives false.
        /// </summary>
        bool AreAllSelectedCamerasPermitted()
        {
            if (controlListBoxCamerasSpecial != null && controlListBoxCamerasSpecial.SelectedItems != null &&
                controlListBoxCamerasSpecial.SelectedItems.Count > 0)
            {
                XmlNode camNode = null;
                for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
                {
                    camNode = controlListBoxCamerasSpecial.SelectedItems[i] as XmlNode;
                    if (camNode != null)
                    {
                        XmlNode camIdNode = camNode.SelectSingleNode("ID");
                        if (camIdNode != null && !string.IsNullOrEmpty(camIdNode.InnerText))
                        {
                            // The SSG passed for the check is always m_ssgId, not a GroupId read
                            // from the camera node.
                            if (m_configMngr.HasPermissionForCamera(m_ssgId, camIdNode.InnerText, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) == false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// check if the selected cameras are using the weekly schedule instead of a special day schedule
        /// </summary>
        /// <param name="isCheckAll">true if check all, false if not (meaning that it just checks for one existing)</param>
        /// <returns>true if all/at least one of the selected cameras are using the weekly schedule, false if otherwise</returns>
        bool AreSelectedCamerasUsingWeekly(bool isCheckAll)
        {
            // result changes only while visiting a selected XmlNode with a non-empty ID. A
            // selection with no such entries therefore returns false in both modes.
            bool result = false;
            if (controlListBoxCamerasSpecial != null && controlListBoxCamerasSpecial.SelectedItems != null &&
                controlListBoxCamerasSpecial.SelectedItems.Count > 0)
            {
                XmlNode camNode = null;
                for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
                {
                    camNode = controlListBoxCamerasSpecial.SelectedItems[i] as XmlNode;
                    if (camNode != null)
                    {
                        XmlNode camIdNode = camNode.SelectSingleNode("ID");
                        if (camIdNode != null && !string.IsNullOrEmpty(camIdNode.InnerText))
                        {
                            string specialId = GetSpecialIdOfSelectedType();
                            // Check-all mode sets true for each valid camera and stops with false
                            // at the first camera that has a special item for the selected type.
                            // Check-one mode stops with true at the first camera that lacks one.
                            // Example: camera A with an item and camera B without give false in
                            // check-all mode and true in check-one mode.
                            if (isCheckAll)
                            {
                                result = true;
                                if (m_configMngr.HasSpecialSchedItem(m_ssgId, camIdNode.InnerText, specialId, true))
                                {
                                    result = false;
                                    break;
                                }
                            }
                            else
                            {
                                if (!m_configMngr.HasSpecialSchedItem(m_ssgId, camIdNode.InnerText, specialId, true))
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The main body runs only after initialization and while a type is selected. The tail of
        /// the method handles the no-selection case by reselecting m_prevSpecialTypeIndex.
        /// </summary>
        void OnSpecialTypesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_isInitialized && controlListBoxSpecialTypes.SelectedIndex != -1)
            {
                // M353 weekly schedule bug: store previous special type selected index in order to display the previous type 
                // when no special type is selected just to avoid deleting of available special types
                // (fixed issues when deleting a special type and having the next type auto selected and when deleting the last type)                
                m_prevSpecialTypeIndex = controlListBoxSpecialTypes.SelectedIndex;

                // M362
                // If the selected SSG does not have the permission or no camera available in the current SSG, 
                // disable add, edit, and delete button
                if (m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) &&
                    controlListBoxCamerasSpecial.Items.Count > 0)
                {
                    controlButtonAdd001.IsEnabled = true;

                    controlButtonEdit002.IsEnabled = true;
                    controlButtonDelete002.IsEnabled = true;

                    controlButtonAdd002.IsEnabled = true;
                }
                else
                {
                    controlButtonAdd001.IsEnabled = false;

                    controlButtonEdit002.IsEnabled = false;
                    controlButtonDelete002.IsEnabled = false;

                    controlButtonAdd002.IsEnabled = false;
                }

                // DeselectAll(1) already clears m_selectedItemsSpecial and refreshes both tabs'
                // buttons. The Clear that follows leaves the list empty either way.
                DeselectAll(1);
                m_selectedItemsSpecial.Clear();

                // The special objects come from the SSG entry found for m_ssgId. The list box's
                // SelectedIndex is used directly as an index into SpecialObjectList, so the box
                // must list the types in that same order.
                int specialSchedIndex = FindSsgSpecialSched(m_ssgId);
                if (specialSchedIndex != -1)
                {
                    SpecialObject specialObj = this.GetSpecialObjectFromSsgList(m_ssgId,
                        ((SpecialObject)((SsgSpecialSched)m_ssgSpecialList[specialSchedIndex]).
                        SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId);

                    if (specialObj != null)
                    {
                        // In WPF label content, a single underscore marks an access key, so each
                        // underscore is doubled to show the name as written.
                        string specialContent = specialObj.SpecialName.Replace("_", "__");
                        if (!String.IsNullOrEmpty(specialContent))
                        {
                            controlLabel3Schedule.Content = (String)Application.Current.FindResource("MsgScheduleFor") + specialContent;
                        }

                        // The date list is rebuilt unless there is exactly one type and dates are
                        // already listed. In that case the existing date selection is kept.
                        if (controlListBoxSpecialTypes.Items.Count != 1 || controlListBoxSpecialDates.Items.Count <= 0)
                        {
                            controlListBoxSpecialDates.Items.Clear();
                            RefreshDateList(specialObj);
                        }

                        // Order matters here. The grids for this SSG are cleared, and
                        // IsUseWeeklySchedChecked reset, before the special schedule is loaded.
                        // The weekly fallback runs last because it may empty a grid that the load
                        // just filled.
                        ClearSpecialScheduleArea(m_ssgId);
                        LoadSpecialSchedule(m_ssgId, specialObj.SpecialId);
                        ReloadUseWeeklyOnSpecialDay();
                    }
                }

                // After the new schedule is in place, the add, import and use-weekly controls are
                // set from the selected cameras.
                EnableDisableSpecialDayScheduleButtons();
            }

            // This check is outside the guard above, so it also runs before initialization
            // whenever no type is selected.
            if (controlListBoxSpecialTypes.SelectedIndex == -1)
            {
                controlButtonEdit002.IsEnabled = false;
                controlButtonDelete002.IsEnabled = false;
                controlButtonUseWeeklySchedule.IsEnabled = false;

                // Here, add and import depend on SSG permission and on at least one camera being
                // selected, not just on the camera list having entries.
                if (m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) &&
                    controlListBoxCamerasSpecial.SelectedItems.Count > 0)
                {
                    controlButtonAdd003.IsEnabled = true;
                    controlButtonImport.IsEnabled = true;
                }
                else
                {
                    controlButtonAdd003.IsEnabled = false;
                    controlButtonImport.IsEnabled = false;
                }
                controlLabel3Schedule.Content = Application.Current.FindResource("controlLabelDefaultScheduleType").ToString();
                // Setting SelectedIndex raises SelectionChanged again, so the handler runs again
                // with the remembered type selected. When no types are left, the date list is
                // emptied instead.
                if (controlListBoxSpecialTypes.Items.Count > 0)
                {
                    // M353: select the previous type index
                    controlListBoxSpecialTypes.SelectedIndex = m_prevSpecialTypeIndex;
                }
                else
                {
                    // M353: when there is no special type selected, 
                    // no need to select any special day (fixed issues when no special type is selected but dates is displaying)
                    controlListBoxSpecialDates.Items.Clear();
                }
            }
        }

        /// <summary>
        /// All five controls start disabled, and only what the current selection allows is enabled,
        /// so each call fully resets their state. Nothing is enabled unless every selected camera
        /// is permitted.
        /// </summary>
        void EnableDisableSpecialDayScheduleButtons()
        {
            controlButtonAdd003.IsEnabled = false;
            controlButtonEdit003.IsEnabled = false;
            controlButtonDelete004.IsEnabled = false;
            controlButtonUseWeeklySchedule.IsEnabled = false;
            controlButtonImport.IsEnabled = false;

            if (AreAllSelectedCamerasPermitted())
            {
                if (controlListBoxSpecialTypes.Items.Count > 0)
                {
                    // check if all selected cameras are using weekly
                    if (AreSelectedCamerasUsingWeekly(true))
                    {
                        // Every selected camera follows the weekly schedule: adding and importing
                        // are blocked, and the toggle is offered checked with the label for
                        // switching back to a custom schedule.
                        controlButtonAdd003.IsEnabled = false; // disallow adding of special day schedule
                        controlButtonImport.IsEnabled = false; // disallow importing of special day schedule
                        controlButtonUseWeeklySchedule.IsEnabled = true;
                        controlButtonUseWeeklySchedule.IsChecked = true;
                        controlButtonUseWeeklySchedule.Content = (String)Application.Current.FindResource("MsgUseCustomSchedule");
                    }
                    else
                    {
                        // Mixed case: some but not all selected cameras use the weekly schedule,
                        // so add, import and the toggle all stay disabled.
                        if (AreSelectedCamerasUsingWeekly(false)) // check for at least one existing
                        {
                            controlButtonAdd003.IsEnabled = false;
                            controlButtonImport.IsEnabled = false;
                            controlButtonUseWeeklySchedule.IsEnabled = false;
                        }
                        else
                        {
                            // No selected camera uses the weekly schedule. Add and import are
                            // enabled, and the toggle is offered unchecked only when the type has
                            // at least one date.
                            controlButtonAdd003.IsEnabled = true;
                            controlButtonImport.IsEnabled = true;
                            if (controlListBoxSpecialDates.Items.Count > 0)
                            {
                                controlButtonUseWeeklySchedule.IsEnabled = true;
                                controlButtonUseWeeklySchedule.IsChecked = false;
                                controlButtonUseWeeklySchedule.Content = (String)Application.Current.FindResource("MsgUseWeeklySchedule");
                            }
                        }
                    }
                }
                else
                {
                    // With no special types defined there is nothing to switch to weekly, so only
                    // adding and importing are enabled.
                    controlButtonAdd003.IsEnabled = true;
                    controlButtonImport.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Needs a selected type, a selected date and a non-empty m_ssgId; otherwise nothing
        /// happens. Only special-day camera schedules belonging to m_ssgId are examined.
        /// </summary>
        private void ReloadUseWeeklyOnSpecialDay()
        {
            if (controlListBoxSpecialTypes.SelectedIndex != -1
                && controlListBoxSpecialDates.SelectedIndex != -1 && !string.IsNullOrEmpty(m_ssgId))
            {
                SpecialObject specialObj = GetSpecialObjectFromSsgList();

                if (specialObj != null)
                {
                    for (int i = 0; i < m_camSchedListSpecial.Count; i++)
                    {
                        // Cameras with no special item for this type go to LoadUseWeeklySchedules.
                        // Cameras whose special item is in the use-weekly off state have their
                        // grid emptied. All other cameras keep their grid contents.
                        if (m_camSchedListSpecial[i].ssgId.Equals(m_ssgId))
                        {
                            // there is no spcial day schedule on the current special selection
                            if (!(m_configMngr.HasSpecialSchedItem(m_ssgId, m_camSchedListSpecial[i].camId, specialObj.SpecialId, true)))
                            {
                                LoadUseWeeklySchedules(m_camSchedListSpecial[i]);

                            }
                                // there is a special schedule, but on the off state (Weekly is selected)
                            else if (m_configMngr.IsCameraUseWeeklyInOffState(m_ssgId,
                                m_camSchedListSpecial[i].camId, specialObj.SpecialId))
                            {
                                // delete all items
                                m_camSchedListSpecial[i].controlGridSched.Children.Clear();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the date entries for one special type and leaves the list untouched when
        /// DateList is null. Each entry is a TextBlock whose Tag holds the DateTime, which the
        /// selection and focus handlers read back.
        /// </summary>
        void RefreshDateList(SpecialObject specialObj)
        {
            if (specialObj.DateList != null)
            {
                controlListBoxSpecialDates.Items.Clear();

                TextBlock textDate;
                TimeSpan timeDiff;
                // Today at midnight is the reference point, so any date before today counts as
                // past and today itself does not. Example: yesterday gives a negative difference
                // and is shown grey and italic, while today gives zero and keeps the default
                // style.
                DateTime currDateTime = new DateTime(
                    DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0); // hr, min, sec are appended with 0's
                foreach (DateTime specialDate in specialObj.DateList)
                {
                    timeDiff = (specialDate - currDateTime);
                    textDate = new TextBlock();
                    textDate.Text = specialDate.ToLongDateString();
                    textDate.Tag = specialDate;
                    // Set the text as grey only if time diff is before current time, 
                    // so that it will be shown as previous schedules.
                    if (timeDiff.CompareTo(TimeSpan.Zero) < 0)
                    {
                        textDate.FontStyle = FontStyles.Italic;
                        textDate.Foreground = Brushes.Gray;
                    }
                    controlListBoxSpecialDates.Items.Add(textDate);
                }

                // The first date is selected whenever one exists. With an empty list, the date
                // Delete button is disabled.
                if (controlListBoxSpecialDates.Items.Count != 0)
                {
                    controlListBoxSpecialDates.SelectedIndex = 0;
                }
                else
                {
                    controlButtonDelete003.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Only camera schedules belonging to ssgId are cleared; grids of other SSGs keep their
        /// items.
        /// </summary>
        void ClearSpecialScheduleArea(string ssgId)
        {
            // Remove all special schedules.
            foreach (CameraSchedule camSched in m_camSchedListSpecial)
            {
                if (camSched.ssgId == ssgId)
                {
                    camSched.controlGridSched.Children.Clear();

                    // Reset check flag so that use weekly checkbox will not refresh again
                    camSched.IsUseWeeklySchedChecked = false;
                }
            }
        }

        // METHODS FOR SPECIAL DATES LIST
        void OnDatesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With a selection, the index is remembered for the empty-selection branch below.
            // Entries are then restyled, the Delete button is refreshed and the weekly fallback is
            // applied.
            if (controlListBoxSpecialDates.SelectedIndex != -1)
            {
                m_prevSpecialDateIndex = controlListBoxSpecialDates.SelectedIndex;
                // The date is read back from the Tag set in RefreshDateList and compared with
                // today at midnight, as there.
                DateTime returnVal = ((DateTime)((TextBlock)controlListBoxSpecialDates.SelectedItem).Tag);
                DateTime currDateTime = new DateTime(
                    DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0); // hr, min, sec are appended with 0's
                TimeSpan diff = (returnVal - currDateTime);
                // oldValue is the offset from today of the entry at
                // m_OldSpecialDateSelectedItemIndex. It stays zero when that slot holds nothing.
                TimeSpan oldValue = TimeSpan.Zero;
                if (controlListBoxSpecialDates.Items.GetItemAt(m_OldSpecialDateSelectedItemIndex) != null)
                {
                    TextBlock textDate = ((TextBlock)controlListBoxSpecialDates.Items.GetItemAt(m_OldSpecialDateSelectedItemIndex));
                    oldValue = ((DateTime)(textDate.Tag) - currDateTime);
                }

                // M485
                // Added set item selected to the current special day schedule because when pressing the 
                // upper arrow or down arrow key, background is set back to black.
                if (diff.CompareTo(TimeSpan.Zero) >= 0 && m_OldSpecialDateSelectedItemIndex != controlListBoxSpecialDates.SelectedIndex
                    && !m_isStringInvertedToWhite && (controlListBoxSpecialDates.Items.Count != 0))
                {
                    ((TextBlock)controlListBoxSpecialDates.SelectedItem).Foreground = new SolidColorBrush(Colors.Black);
                }
                // m_isStringInvertedToWhite affects only one selection change: the black-text
                // check above reads it, and it is cleared here. That check applies only to dates
                // of today or later, and only when the date index changed.
                m_isStringInvertedToWhite = false;

                // A change of special type also turns the current entry black when it is today or
                // later, even if the date index did not change.
                if (diff.CompareTo(TimeSpan.Zero) >= 0 && m_OldSpecialTypeSelectedItemIndex != controlListBoxSpecialTypes.SelectedIndex)
                {
                    ((TextBlock)controlListBoxSpecialDates.SelectedItem).Foreground = new SolidColorBrush(Colors.Black);
                }


                // When the selected date differs from the last one recorded, the previously
                // selected entry is set back to black if it is today or later and its index
                // differs. This handler leaves past entries alone, so they keep their grey style.
                if (m_OldSpecialDatesSelectedItem.CompareTo(returnVal) != 0)
                {
                    if (oldValue.CompareTo(TimeSpan.Zero) >= 0)
                    {
                        // When selecting the last index of special day schedule, the item selection is lost.
                        // The result is the text is not changed to white on the dates listbox, so we need to avoid auto set 
                        // to black since all selected special days (ones with plus and lower) are white.

                        if (m_OldSpecialDateSelectedItemIndex >= 0 && m_OldSpecialDateSelectedItemIndex != controlListBoxSpecialDates.SelectedIndex)
                        {
                            ((TextBlock)controlListBoxSpecialDates.Items.GetItemAt(m_OldSpecialDateSelectedItemIndex)).Foreground = new SolidColorBrush(Colors.Black);
                        }
                    }
                }

                // The date, date index and type index are recorded after restyling, so the next
                // change is compared against this selection.
                m_OldSpecialDatesSelectedItem = ((DateTime)((TextBlock)controlListBoxSpecialDates.SelectedItem).Tag);
                m_OldSpecialDateSelectedItemIndex = controlListBoxSpecialDates.SelectedIndex;
                m_OldSpecialTypeSelectedItemIndex = controlListBoxSpecialTypes.SelectedIndex;

                // M362
                // If the selected SSG does not have the permission or no camera available in the current SSG, 
                // disable delete button
                if (m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) &&
                    controlListBoxCamerasSpecial.Items.Count > 0)
                {
                    controlButtonDelete003.IsEnabled = true;
                }
                else
                {
                    controlButtonDelete003.IsEnabled = false;
                }



                // For each permitted camera in the special-day list, the camera schedule at the
                // same position i is fetched, so the camera list and the special schedule list
                // must share order. Schedules of m_ssgId whose camera has no special item for the
                // selected type go to LoadUseWeeklySchedules.
                if (controlListBoxSpecialTypes.SelectedIndex != -1)
                {
                    for (int i = 0; i < controlListBoxCamerasSpecial.Items.Count; i++)
                    {
                        XmlNode camNode = controlListBoxCamerasSpecial.Items[i] as XmlNode;
                        if (camNode != null)
                        {
                            // GroupId and ID are read from the camera node, and both must be
                            // non-empty before permission is checked.
                            string ssgId = camNode.SelectSingleNode("GroupId").InnerText;
                            string camId = camNode.SelectSingleNode("ID").InnerText;
                            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
                            {
                                if (m_configMngr.HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                                {
                                    // Get special object id of selected type from list box.
                                    string specialId = GetSpecialIdOfSelectedType();

                                    CameraSchedule camSched = this.GetCamSchedInList(1, i);
                                    if (camSched != null)
                                    {
                                        if (camSched.ssgId.Equals(m_ssgId))
                                        {
                                            // there is no spcial day schedule on the current special selection
                                            if (!(m_configMngr.HasSpecialSchedItem(m_ssgId, camSched.camId, specialId, true)))
                                            {
                                                LoadUseWeeklySchedules(camSched);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


            }
            else
            {
                // With no date selected, the date Delete button and the weekly toggle are
                // disabled, and the recorded indexes go back to 0.
                controlButtonDelete003.IsEnabled = false;
                controlButtonUseWeeklySchedule.IsEnabled = false;
                m_OldSpecialDateSelectedItemIndex = 0;
                m_OldSpecialTypeSelectedItemIndex = 0;

                // M353 - issue: when a special day schedule is deleted, 
                // the next item is auto-selected, but the current deleted selected item is not removed from the list
                // which could cause serious bugs in the list, so the previous 
                // selected date index is selected manually.
                if (controlListBoxSpecialDates.Items.Count > 0)
                {
                    // Reselecting raises this handler again, with m_prevSpecialDateIndex as the
                    // selection.
                    controlListBoxSpecialDates.SelectedIndex = m_prevSpecialDateIndex;
                }
            }
        }

        #endregion

        #region methods for day grid lose focus
        /// <summary>
        /// Resets the entry at m_OldSpecialDateSelectedItemIndex to black when the selected date is
        /// today or later, and does nothing without a selection. The got-focus handler below does
        /// the same, so both entering and leaving the list restore black text.
        /// </summary>
        void OnSpecialDatesLostFocus(object sender, EventArgs e)
        {
            if (controlListBoxSpecialDates.SelectedItem == null) return;
            DateTime returnVal = ((DateTime)((TextBlock)controlListBoxSpecialDates.SelectedItem).Tag);
            DateTime currDateTime = new DateTime(
                DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0); // hr, min, sec are appended with 0's
            TimeSpan diff = (returnVal - currDateTime);
            // Only the entry stored as the last selection is restyled. After
            // OnDatesSelectionChanged has run, that is the currently selected entry.
            if (diff.CompareTo(TimeSpan.Zero) >= 0)
            {
                ((TextBlock)controlListBoxSpecialDates.Items.GetItemAt(m_OldSpecialDateSelectedItemIndex)).Foreground = new SolidColorBrush(Colors.Black);
            }
        }


        /// <summary>
        /// Applies the same rule as OnSpecialDatesLostFocus, but when the date list gains focus.
        /// </summary>
        void OnSpecialDatesGotFocus(object sender, EventArgs e)
        {
            if (controlListBoxSpecialDates.SelectedItem == null) return;
            DateTime returnVal = ((DateTime)((TextBlock)controlListBoxSpecialDates.SelectedItem).Tag);
            DateTime currDateTime = new DateTime(
                DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0); // hr, min, sec are appended with 0's
            TimeSpan diff = (returnVal - currDateTime);
            if (diff.CompareTo(TimeSpan.Zero) >= 0)
            {
                ((TextBlock)controlListBoxSpecialDates.Items.GetItemAt(m_OldSpecialDateSelectedItemIndex)).Foreground = new SolidColorBrush(Colors.Black);
            }
        }


        #endregion

        #endregion
    }
}
