/*
 * Lets the user edit camera recording schedules on a zoomable timeline, with one tab for weekly
 * schedules and one for special days. Dragging a selected block moves it, together with the other
 * blocks of the same schedule, snapping to a neighbour when they would overlap. SaveChanges then
 * turns the block positions back into start times and durations, and writes them to the site
 * configuration or the temporary cache. The overlap, day and time helpers read schedule XML and
 * place every time on the first week of year 1, which begins on a Monday. The zoom handlers set
 * the shared pixels-per-minute fields, which every later pixel-to-time conversion depends on.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for the recording schedules window
    /// </summary>
    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        #region Events

        /// <summary>
        /// Handles a drag step on a schedule block and moves it only when it is selected and sits
        /// in a Grid whose parent is a CameraSchedule. The weekly tab moves every non-dummy block
        /// of the same schedule by the same delta, and the special tab moves just this block. The
        /// moved flag is set before any check, so SaveChanges treats the block as moved even if
        /// this step is dropped by a guard below.
        /// </summary>
        void OnSchedItemMoveDragDelta(object sender, RoutedEventArgs e)
        {
            m_isSchedItemMoved = true;
            RecordingScheduleItem item = sender as RecordingScheduleItem;
            DragDeltaEventArgs args = e as DragDeltaEventArgs;
            if (item != null)
            {
                if (item.IsSelected)
                {
                    if (args != null)
                    {
                        Grid parent = item.Parent as Grid;
                        if (parent != null)
                        {
                            CameraSchedule camSched = parent.Parent as CameraSchedule;
                            if (camSched != null)
                            {
                                double delta = args.HorizontalChange;
                                double destMargin = 0.0;
                                Collection<double> destMargins = new Collection<double>();
                                Collection<RecordingScheduleItem> schedList = new Collection<RecordingScheduleItem>();
                                int i = 0;
                                int index = 0;
                                // Tab 0 is the weekly view and any other index is treated as the
                                // special-day view. The same test on SelectedIndex runs through
                                // the rest of the window.
                                int tab = this.controlTabControlRecordingSchedules.SelectedIndex;
                                bool isOverlap = false;
                                RecordingScheduleItem leftSched = null;
                                RecordingScheduleItem rightSched = null;
                                if (tab == 0)
                                {
                                    // Collects every block of this schedule in grid child order.
                                    // destMargins must later hold exactly one entry per block in
                                    // that same order, because the loop below indexes the two in
                                    // step.
                                    schedList = GetScheduleItems(item.SsgId, item.SchedId, camSched, false);
                                    // HasOverlap fills leftSched and rightSched only as out
                                    // values. The day guard below runs only when rightSched was
                                    // set, so a move with no overlap skips that guard.
                                    isOverlap = camSched.HasOverlap(item.SchedId, item.Margin.Left, item.Width, delta, ref leftSched, ref rightSched);
                                    if (isOverlap)
                                    {
                                        // On overlap the block is snapped next to leftSched
                                        // instead of moving by the full delta. Moving right puts
                                        // its right edge on leftSched's left edge, so with
                                        // leftSched at 300 px and a width of 50 the margin becomes
                                        // 250. Moving left puts it on leftSched's right edge.
                                        if (delta > 0)
                                        {
                                            destMargin = leftSched.Margin.Left - rightSched.Width;
                                        }
                                        else if (delta < 0)
                                        {
                                            destMargin = leftSched.Margin.Left + leftSched.Width;
                                        }

                                        if (schedList != null)
                                        {
                                            index = schedList.IndexOf(rightSched);
                                            // Works out one margin for every block in the group,
                                            // anchored at rightSched's position in the list. The
                                            // loop below can then keep the blocks' spacing while
                                            // snapping.
                                            AdjustMarginsForSelectedSchedules(schedList, rightSched, index, destMargin, ref destMargins);
                                        }
                                    }

                                    if (rightSched != null)
                                    {
                                        // Works out the day column of the block from its margin,
                                        // where column 0 is Monday and column 6 is Sunday. With
                                        // 958.752 px per day, a margin of 6000 gives column 6.
                                        // Adding a delta of 800 gives 6800, which truncates to
                                        // column 7, so the step is dropped rather than letting the
                                        // block leave the week.
                                        int xStart = (int)(rightSched.Margin.Left / m_NormalPixelsPerDay);
                                        if (xStart == 6) //Return if target day is sun then sun
                                        {
                                            int xEnd = (int)((rightSched.Margin.Left + delta) / m_NormalPixelsPerDay);
                                            if (xEnd == 7)
                                            {
                                                return;
                                            }
                                        }
                                        else if (xStart == 0) //Return if target day is mon then mon
                                        {
                                            // A Monday block may not move left of the timeline
                                            // origin. The step is dropped before any block has
                                            // been resized.
                                            if (rightSched.Margin.Left + delta < 0)
                                            {
                                                return;
                                            }
                                        }
                                    }

                                    // The resize loop is bracketed by
                                    // ManageDummyRecordingSchedules calls with true and then
                                    // false, so the dummy blocks are handled before and after the
                                    // real blocks move.
                                    ManageDummyRecordingSchedules(item, camSched, true);
                                    foreach (RecordingScheduleItem ritem in schedList)
                                    {
                                        if (!isOverlap)
                                        {
                                            // When there is no overlap, each block gets its own
                                            // margin plus the same delta. This keeps the gaps
                                            // between the days of the schedule unchanged.
                                            destMargins.Add(ritem.Margin.Left + delta);
                                        }

                                        ritem.ResizeSchedItem(destMargins[i], -1);
                                        i++;
                                    }
                                    ManageDummyRecordingSchedules(item, camSched, false);
                                }
                                else
                                {
                                    // On the special tab the timeline is one day long. A step that
                                    // would push the block's right edge past 24 hours of pixels is
                                    // ignored. With 39.948 px per hour the limit is 958.752, so a
                                    // block at 900 with width 50 cannot take a delta of 20. No
                                    // matching check is made on the left edge here.
                                    double maxRightMargin = m_SpecialPixelsPerHr * 24;

                                    if ((item.Margin.Left + item.Width + delta) <= maxRightMargin)
                                    {
                                        isOverlap = camSched.HasOverlap(item.SchedId, item.Margin.Left, item.Width, delta, ref leftSched, ref rightSched);
                                        if (isOverlap)
                                        {
                                            if (delta > 0)
                                            {
                                                destMargin = leftSched.Margin.Left - rightSched.Width;
                                            }
                                            else if (delta < 0)
                                            {
                                                destMargin = leftSched.Margin.Left + leftSched.Width;
                                            }
                                        }
                                        else
                                        {
                                            // With no overlap the single special block simply
                                            // shifts by the drag delta.
                                            destMargin = item.Margin.Left + delta;
                                        }

                                        item.ResizeSchedItem(destMargin, -1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the changes to the recording schedule
        /// </summary>
        /// <param name="item">item to be saved</param>
        private void SaveChanges(RecordingScheduleItem item)
        {
            // The site configuration node is used by default. When the special tab is active and
            // no special types are listed, the node comes from the temporary cache instead, and
            // isTempCache sends the special save to the temp manager.
            bool isTempCache = false;
            XmlNode ssgNode = m_configMngr.GetSsgConfigNode(item.SsgId);
            if ((this.controlListBoxSpecialTypes.Items.Count == 0) && (this.controlTabControlRecordingSchedules.SelectedIndex == 1))
            {
                ssgNode = m_tempMngr.GetSsgConfigNode(m_tempCache, m_ssgId);
                isTempCache = true;
            }

            Grid grid = item.Parent as Grid;
            if (ssgNode != null && grid != null)
            {
                // Finds the schedule object by exact ID anywhere under the group node. The ID is
                // placed inside a quoted XPath literal.
                XmlNode schedObj = ssgNode.SelectSingleNode("descendant::ScheduleObject[ID='" + item.SchedId + "']");
                CameraSchedule camSched = grid.Parent as CameraSchedule;
                bool reselectSchedItem = false;
                if (schedObj != null && camSched != null)
                {
                    try
                    {
                        // The schedule's ID text is the key passed to the modify calls and to
                        // AddSchedItemFromSchedObjNode when the block is rebuilt.
                        string tabnode = schedObj.SelectSingleNode("ID").InnerText;
                        // A schedule with a Normal child is saved as weekly, rebuilt at once if the
                        // save fails, and returns early, so the Special branch and the rebuild step
                        // below never run for it.
                        XmlNode normalsched = schedObj.SelectSingleNode("Normal");
                        if (normalsched != null)
                        {
                            string day = string.Empty;
                            string time = string.Empty;
                            string startTime = string.Empty;
                            // Every non-dummy block of the schedule becomes one WeeklyTimeRange.
                            // This is because ModifyNormalSchedule gets the whole list of ranges
                            // for the schedule, not just the dragged block.
                            Collection<RecordingScheduleItem> items = GetScheduleItems(item.SsgId, item.SchedId, camSched, false);

                            Collection<XmlNode> timerange = new Collection<XmlNode>();
                            foreach (RecordingScheduleItem it in items)
                            {
                                // Converts the block's left margin to a start time and day on the
                                // weekly scale (mode 0). The width is converted to a duration on
                                // the same scale.
                                ConvertPixelsToTime(it.Margin.Left, ref day, ref time, 0);
                                string itemDuration = ConvertDuration(it.Width, 0);

                                // After a drag, the stored Duration from the configuration
                                // replaces the one converted from pixels, so a plain move does not
                                // change the length through pixel rounding. The flag is cleared on
                                // the first block, so only that block takes the stored value.
                                if (m_isSchedItemMoved)
                                {
                                    m_isSchedItemMoved = false;
                                    XmlNode sched = GetScheduleObject(it.SsgId, it.SchedId, true);
                                    if (sched != null)
                                    {
                                        XmlNode durationNode = sched.SelectSingleNode("descendant::Duration");
                                        if (durationNode != null)
                                        {
                                            itemDuration = durationNode.InnerText;
                                        }
                                    }
                                }
                                // Blocks whose margin gives no time or day are left out of the
                                // saved list.
                                if (!String.IsNullOrEmpty(day) && !String.IsNullOrEmpty(time))
                                {
                                    if (String.IsNullOrEmpty(startTime))
                                    {
                                        startTime = time;
                                    }
                                    XmlNode normalnode = CreateWeeklyTimeRangeNode(day, startTime, itemDuration);
                                    if (normalnode != null)
                                    {
                                        timerange.Add(normalnode);
                                    }
                                }
                            }

                            if (!m_configMngr.ModifyNormalSchedule(item.SsgId, tabnode, timerange))
                            {
                                reselectSchedItem = true;
                                RemoveExistingSchedItem(this.controlTabControlRecordingSchedules.SelectedIndex, camSched.ssgId, camSched.camId, item.SchedId, item.SsgId);
                                AddSchedItemFromSchedObjNode(camSched.ssgId, camSched.camId, tabnode);
                            }

                            // The dragged-block reference is cleared before returning, the same as
                            // on the special path.
                            m_hDraggedSchedItem = null;

                            return;
                        }

                        XmlNode specialsched = schedObj.SelectSingleNode("Special");
                        if (specialsched != null)
                        {
                            // A special schedule is saved only when it refers to a special day
                            // through SpecialDayRef. The reference is passed along so the right
                            // day entry is changed.
                            XmlNode splspchedref = specialsched.SelectSingleNode("SpecialDayRef");
                            if (splspchedref != null)
                            {
                                VCM.VCM_SpecialTimeRange timerange = new VCM.VCM_SpecialTimeRange();
                                // Unlike the weekly path, only the dragged block is converted, on
                                // the one-day special scale (mode 1).
                                timerange.StartTime = ConvertPixelsToTime(item.Margin.Left, 1);
                                timerange.Duration = ConvertDuration(item.Width, 1);

                                if (!isTempCache)
                                {
                                    // After a successful change, the group's configuration clone
                                    // is made again from the updated configuration. If the change
                                    // fails, the block is marked for rebuild.
                                    if (!m_configMngr.ModifySpecialSchedule(m_ssgId, tabnode, splspchedref.InnerText, timerange))
                                    {
                                        reselectSchedItem = true;
                                    }
                                    else
                                    {
                                        //VC Tree is changed! Hence recreate XMLClone 
                                        CreateSsgConfigClone(m_ssgId);
                                    }
                                }
                                else
                                {
                                    // file OS Tree is Changed! Hence recreate XMLClone 
                                    m_tempMngr.ModifyScheduleStartAndDuration(m_ssgId, tabnode, timerange, m_tempCache);
                                }
                            }
                        }

                        // Rebuilding removes the block from the current tab and adds it again from
                        // its schedule object node. This puts the block back where the stored
                        // configuration says it is.
                        if (reselectSchedItem)
                        {
                            RemoveExistingSchedItem(this.controlTabControlRecordingSchedules.SelectedIndex, camSched.ssgId, camSched.camId, item.SchedId, item.SsgId);
                            AddSchedItemFromSchedObjNode(camSched.ssgId, camSched.camId, tabnode);
                        }

                        m_hDraggedSchedItem = null;
                    }
                    catch { /*Do Nothing */ }
                }
            }
        }

        /// <summary>
        /// Create a Weekly Timerange node
        /// </summary>
        /// <param name="day">Start Day of Week</param>
        /// <param name="time">Start Time</param>
        /// <param name="duration">Duration</param>
        /// <returns>WeeklyTimeRange</returns>
        private XmlNode CreateWeeklyTimeRangeNode(string day, string time, string duration)
        {
            // Returns null unless all three strings are non-empty. The node comes from a fresh
            // XmlDocument each call, so a caller must import it before adding it to another
            // document.
            if (!String.IsNullOrEmpty(day) && !String.IsNullOrEmpty(time) && !String.IsNullOrEmpty(duration))
            {
                XmlDocument doc = new XmlDocument();
                // The fixed template gives the element layout that the day, time and duration
                // readers below expect: WeeklyTimeRange/StartDayOfWeekTime/DayOfWeek, StartTime,
                // and Duration.
                doc.LoadXml("<WeeklyTimeRange><StartDayOfWeekTime><DayOfWeek></DayOfWeek><StartTime></StartTime></StartDayOfWeekTime><Duration></Duration></WeeklyTimeRange>");
                doc.SelectSingleNode("descendant::DayOfWeek").InnerText = day;
                doc.SelectSingleNode("descendant::StartTime").InnerText = time;
                doc.SelectSingleNode("descendant::Duration").InnerText = duration;

                return doc.DocumentElement;
            }
            return null;
        }

        /// <summary>
        /// Get list of Recording schedule items for a particular schedid
        /// </summary>
        /// <param name="ssgId">ssgId</param>
        /// <param name="schedId">schedid</param>
        /// <param name="camSched">Camera Schedule</param>
        /// <param name="includeDummy">to include dummy schedules or not</param>
        /// <returns>List of RecordingScheduleItems</returns>
        private Collection<RecordingScheduleItem> GetScheduleItems(string ssgId, string schedId, CameraSchedule camSched, bool includeDummy)
        {
            // Scans the CameraSchedule grid's children in order and keeps those whose group and
            // schedule IDs match. An empty collection comes back when nothing matches.
            Collection<RecordingScheduleItem> items = new Collection<RecordingScheduleItem>();
            int i;
            // Without includeDummy, dummy blocks are left out so that moves and saves touch only
            // real schedule blocks. The else branch returns them as well.
            if (!includeDummy)
            {
                for (i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem item = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (item != null)
                    {
                        if (item.SsgId.Equals(ssgId) && item.SchedId.Equals(schedId) && !item.IsDummy)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem item = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (item != null)
                    {
                        if (item.SsgId.Equals(ssgId) && item.SchedId.Equals(schedId))
                        {
                            items.Add(item);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Check that all selected schedules belong to a single camera
        /// </summary>
        /// <returns>true or false</returns>
        private bool IsSelectedSchedsFromSingleCamera()
        {
            string ssgid = string.Empty;
            string camid = string.Empty;

            // Zero or one selected block always passes. Otherwise every block is compared with the
            // first one, and the first block on a different group or camera shows the copy/cut
            // warning and returns false.
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                if (m_selectedItemsNormal.Count > 1)
                {
                    ssgid = m_selectedItemsNormal[0].SsgId;
                    camid = m_selectedItemsNormal[0].CamId;
                    for (int i = 1; i < m_selectedItemsNormal.Count; i++)
                    {
                        if ((m_selectedItemsNormal[i].SsgId != ssgid) || (m_selectedItemsNormal[i].CamId != camid))
                        {
                            MessageBox.Show((string)Application.Current.FindResource("MsgInvalidCopyCutOnMultipleCam"), (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }
                }
            }
            else
            {
                if (m_selectedItemsSpecial.Count > 1)
                {
                    ssgid = m_selectedItemsSpecial[0].SsgId;
                    camid = m_selectedItemsSpecial[0].CamId;
                    for (int i = 1; i < m_selectedItemsSpecial.Count; i++)
                    {
                        if ((m_selectedItemsSpecial[i].SsgId != ssgid) || (m_selectedItemsSpecial[i].CamId != camid))
                        {
                            MessageBox.Show((string)Application.Current.FindResource("MsgInvalidCopyCutOnMultipleCam"), (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check if more than 1 unique day is used in scheduling
        /// </summary>
        /// <param name="nodeSchedList">list of schedule nodes</param>
        /// <returns>true or false</returns>
        private bool HasMultiDaySched(Collection<XmlNode> nodeSchedList)
        {
            // Returns true as soon as one Normal schedule spans more than one day. That happens
            // when its first range crosses midnight without ending exactly at 00:00, or when any
            // two time ranges, across all schedules in the list, name different days.
            string olddaystr = string.Empty;
            string daystr = string.Empty;
            DateTime start = new DateTime();
            DateTime end = new DateTime();

            XmlNode sched;
            XmlNode timerange;
            XmlNode node;

            foreach (XmlNode schedNode in nodeSchedList)
            {
                sched = schedNode;
                if (sched != null)
                {
                    XmlNode normalsched = sched.SelectSingleNode("Normal");
                    if (normalsched != null)
                    {
                        // The times land on 0001-01-01, a Monday. A start of 22:00 with PT4H ends
                        // Tuesday 02:00, which counts as multi-day. A start of 20:00 with PT4H
                        // ends Tuesday 00:00:00, which does not.
                        GetNormalSchedStartEndTime(sched, ref start, ref end);
                        if (start.DayOfWeek != end.DayOfWeek)
                        {
                            if (!end.TimeOfDay.ToString().Equals("00:00:00"))
                            {
                                return true;
                            }
                        }

                        XmlNodeList timerangeList = schedNode.SelectNodes("Normal/WeeklyTimeRange");
                        if (timerangeList != null)
                        {
                            foreach (XmlNode schedTiming in timerangeList)
                            {
                                timerange = schedTiming;
                                if (timerange != null)
                                {
                                    node = timerange.SelectSingleNode("StartDayOfWeekTime/DayOfWeek");
                                    daystr = node.InnerXml;
                                    if (!String.IsNullOrEmpty(daystr) && !String.IsNullOrEmpty(olddaystr))
                                    {
                                        if (String.Compare(daystr, olddaystr) != 0)
                                        {
                                            return true;
                                        }
                                    }
                                    // olddaystr is never reset between schedules. So a Monday
                                    // range in one schedule and a Tuesday range in the next also
                                    // give true.
                                    olddaystr = daystr;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get the ssgids and schedids from the selected schedule items
        /// </summary>
        /// <param name="tab">tab index</param>
        /// <returns>list of ssgids and schedids</returns>
        private Collection<SsgSchedId> GetSelectedSchedIds(int tab)
        {
            // Builds the list of group and schedule ID pairs from the current tab's selection,
            // adding a pair only when Contains finds no equal entry already in the list.
            Collection<SsgSchedId> schedIdlist = new Collection<SsgSchedId>();
            SsgSchedId selSchedId = new SsgSchedId();

            RecordingScheduleItem item;

            if (tab == 0)
            {
                foreach (RecordingScheduleItem schedItem in m_selectedItemsNormal)
                {
                    item = schedItem;
                    selSchedId.SsgId = item.SsgId;
                    selSchedId.SchedId = item.SchedId;
                    if (!schedIdlist.Contains(selSchedId))
                    {
                        schedIdlist.Add(selSchedId);
                    }
                }
            }
            else
            {
                foreach (RecordingScheduleItem schedItem in m_selectedItemsSpecial)
                {
                    item = schedItem;
                    selSchedId.SsgId = item.SsgId;
                    selSchedId.SchedId = item.SchedId;
                    if (!schedIdlist.Contains(selSchedId))
                    {
                        schedIdlist.Add(selSchedId);
                    }
                }
            }

            return schedIdlist;
        }

        /// <summary>
        /// Get the camera id from the selected schedule item
        /// </summary>
        /// <param name="tab">tab index</param>
        /// <param name="schedId">schedule id</param>
        /// <returns>selected camera id</returns>
        private string GetSelectedSchedCamId(int tab, string schedId)
        {
            // Returns the camera of the first selected block on the given tab whose schedule ID
            // equals schedId. If none does, it returns an empty string.
            RecordingScheduleItem item;
            if (tab == 0)
            {
                foreach (RecordingScheduleItem schedItem in m_selectedItemsNormal)
                {
                    item = schedItem;
                    if (item.SchedId.CompareTo(schedId) == 0)
                    {
                        return item.CamId;
                    }
                }
            }
            else
            {
                foreach (RecordingScheduleItem schedItem in m_selectedItemsSpecial)
                {
                    item = schedItem;
                    if (item.SchedId.CompareTo(schedId) == 0)
                    {
                        return item.CamId;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Check the source and destination camera types for compatibility
        /// </summary>
        /// <param name="sourceCamType">source camera type</param>
        /// <param name="destCamNode">destination camera node</param>
        /// <returns>true or false</returns>
        private bool IsDestinationCamTypeValid(string sourceCamType, XmlNode destCamNode)
        {
            // Accepts the destination only when the type read from its ancestor
            // CameraServerObject's CameraServerType equals the source type and both are non-empty.
            // A missing node, an empty type, a mismatch or any exception all fall through to the
            // incompatible-camera message and false.
            try
            {
                string destCamType = string.Empty;
                if (destCamNode != null)
                {
                    XmlNode cameraServerNode = destCamNode.SelectSingleNode("ancestor::CameraServerObject");
                    if (cameraServerNode != null)
                    {
                        destCamType = cameraServerNode.SelectSingleNode("CameraServerType").InnerXml;
                    }
                }

                if ((!String.IsNullOrEmpty(sourceCamType)) && (!String.IsNullOrEmpty(destCamType)))
                {
                    if(sourceCamType.Equals(destCamType))
                    {
                        return true;
                    }
                }
            }
            catch { /* Do Nothing */ }

            MessageBox.Show((string)Application.Current.FindResource("MsgIncompatibleCameraTypeError"), (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }

        /// <summary>
        /// Change the camera
        /// </summary>
        /// <param name="camSchedSsgID">ssg id of the camera to select</param>
        /// <param name="camSchedCamID">id of the camera to select</param>
        internal void ChangeCameraSelection(string camSchedSsgID, string camSchedCamID)
        {
            // Picks the camera list of the active tab: index 1 is special, and any other index
            // uses the weekly list.
            int tabIndex = this.controlTabControlRecordingSchedules.SelectedIndex;
            ItemCollection camItems;
            if (tabIndex == 1)
            {
                camItems = RecordingSchedules.GetInstance().controlListBoxCamerasSpecial.Items;
            }
            else
            {
                camItems = RecordingSchedules.GetInstance().controlListBoxCamerasNormal.Items;
            }

            Collection<int> selIndex = GetSelectedCameraIndices(tabIndex);
            int foundIndex = -1;
            bool isSelectCamera = false;
            if (camItems != null)
            {
                // Matches a list entry by its GroupId and ID children and stops at the first
                // match. If that camera is already selected, nothing changes.
                for (int ii = 0; ii < camItems.Count; ii++)
                {
                    string camSsgID = ((XmlNode)camItems[ii]).SelectSingleNode("GroupId").InnerText;
                    string camID = ((XmlNode)camItems[ii]).SelectSingleNode("ID").InnerText;
                    if (camSsgID.Equals(camSchedSsgID) &&
                        camID.Equals(camSchedCamID))
                    {
                        if (!selIndex.Contains(ii))
                        {
                            isSelectCamera = true;
                            foundIndex = ii;
                        }
                        break;
                    }
                }
            }
            // Selecting moves the list box to a single selection. Any other selected cameras are
            // cleared before the found index is set.
            if (isSelectCamera && foundIndex != -1)
            {
                if (tabIndex == 0)
                {
                    this.controlListBoxCamerasNormal.SelectedItems.Clear();
                    this.controlListBoxCamerasNormal.SelectedIndex = foundIndex;
                }
                else
                {
                    this.controlListBoxCamerasSpecial.SelectedItems.Clear();
                    this.controlListBoxCamerasSpecial.SelectedIndex = foundIndex;
                }
            }
        }

        /// <summary>
        /// Check for overlapping schedule
        /// </summary>
        /// <param name="camNode">camera node</param>
        /// <param name="tab">tab index</param>
        /// <param name="startTime">start time</param>
        /// <param name="endTime">end time</param>
        /// <param name="day">day</param>
        /// <param name="schedId">schedule id</param>
        /// <returns>true or false</returns>
        bool CheckForOverlap(XmlNode camNode, int tab, DateTime startTime, DateTime endTime, int day, string schedId)
        {
            // Both candidate times are shifted by day first, so day 0 keeps them on Monday
            // 0001-01-01 and day 3 moves them to Thursday. The existing schedules are placed on
            // the same week by IsOverlap.
            int overlap = 0;
            DateTime start = new DateTime();
            DateTime end = new DateTime();
            string id = string.Empty;
            string specialId = string.Empty;

            startTime = startTime.AddDays(day);
            endTime = endTime.AddDays(day);

            XmlNode node;
            XmlNode specialSched;

            try
            {
                // Every ScheduleObject under the camera node is tested. The schedule being edited
                // is skipped by ID, so a block never clashes with itself.
                XmlNodeList xnl = camNode.SelectNodes("descendant::ScheduleObject");
                if (xnl != null)
                {
                    if (tab == 1)
                    {
                        // The special day to compare against comes from the selected special
                        // object. When none exists, the special ID held in the temporary cache is
                        // used.
                        SpecialObject sp = GetSpecialObjectFromSsgList();
                        if (sp != null)
                        {
                            specialId = sp.SpecialId;
                        }
                        else
                        {
                            specialId = m_tempMngr.GetSpecialIdForTempSchedules(m_tempCache, m_ssgId);
                        }
                    }

                    foreach (XmlNode xn in xnl)
                    {
                        node = xn.SelectSingleNode("ID");
                        if (node != null)
                        {
                            id = node.InnerXml;
                            if (!String.IsNullOrEmpty(id) && String.Compare(id, schedId) == 0)
                            {
                                continue;
                            }
                        }

                        if (tab == 0)
                        {
                            node = xn.SelectSingleNode("Normal");
                            if (node != null)
                            {
                                // The start and end come from the schedule's first
                                // WeeklyTimeRange. They are then tested on the day of each of its
                                // ranges, since every range of a weekly schedule shares one time.
                                GetNormalSchedStartEndTime(xn, ref start, ref end);

                                XmlNodeList timeRangeNodes = xn.SelectNodes("Normal/WeeklyTimeRange");
                                if (timeRangeNodes != null)
                                {
                                    foreach (XmlNode timerange in timeRangeNodes)
                                    {
                                        node = timerange.SelectSingleNode("StartDayOfWeekTime/DayOfWeek");
                                        if (node != null)
                                        {
                                            id = node.InnerXml;
                                            if (!String.IsNullOrEmpty(id))
                                            {
                                                if (IsOverlap(start, end, startTime, endTime, ScheduleValueConverters.GetDayOfWeek(id)))
                                                {
                                                    ++overlap;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (tab == 1)
                        {
                            node = xn.SelectSingleNode("Special");
                            if (node != null)
                            {
                                specialSched = xn.SelectSingleNode("Special/SpecialDayRef");
                                if (specialSched != null)
                                {
                                    id = specialSched.InnerText;
                                    if (!String.IsNullOrEmpty(id))
                                    {
                                        if (String.Compare(id, specialId) == 0)
                                        {
                                            // A special schedule that has a do-not-record item for
                                            // this special day is skipped, so it never blocks the
                                            // new time.
                                            if (!String.IsNullOrEmpty(m_configMngr.GetDoNotRecordSchedItemId(xn, specialId)))
                                            {
                                                continue;
                                            }

                                            GetSpecialSchedStartEndTime(xn, ref start, ref end);
                                            // Special times all lie on a single day, so they are
                                            // compared with a day offset of 0.
                                            if (IsOverlap(start, end, startTime, endTime, 0))
                                            {
                                                ++overlap;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Returns at the first clash. Any exception while reading the XML also
                        // reports an overlap, so a failed check blocks the change instead of
                        // allowing it.
                        if (overlap != 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch { /* Do Nothing */ }
            
            return true;
        }

        /// <summary>
        /// Get the start and end time from Weekly schedule object
        /// </summary>
        /// <param name="sched">Schedule XmlNode</param>
        /// <param name="start">start time</param>
        /// <param name="end">end time</param>
        private void GetNormalSchedStartEndTime(XmlNode sched, ref DateTime start, ref DateTime end)
        {
            // Reads only the first WeeklyTimeRange. When a node is missing or empty, the ref value
            // is left as it was, so a caller reusing start and end in a loop keeps the previous
            // schedule's values.
            XmlNode node;
            string time = string.Empty;

            node = sched.SelectSingleNode("Normal/WeeklyTimeRange/StartDayOfWeekTime/StartTime");
            if (node != null)
            {
                time = node.InnerXml;
                if (!String.IsNullOrEmpty(time))
                {
                    // XmlConvert reads the XML date-time text. Only the hour, minute and second
                    // are kept, on 0001-01-01, a Monday, so all weekly times share one reference
                    // day.
                    start = XmlConvert.ToDateTime(time, XmlDateTimeSerializationMode.Unspecified);
                    start = new DateTime(1, 1, 1, start.Hour, start.Minute, start.Second);
                }
            }
            node = sched.SelectSingleNode("Normal/WeeklyTimeRange/Duration");
            if (node != null)
            {
                time = node.InnerXml;
                if (!String.IsNullOrEmpty(time))
                {
                    // The duration uses the XML duration format, so PT2H30M added to a 09:00 start
                    // gives an end of 11:30. A duration past midnight moves the end onto the next
                    // day.
                    TimeSpan ts = XmlConvert.ToTimeSpan(time);
                    end = start.Add(ts);
                }
            }
        }

        /// <summary>
        /// Get the start and end times from Special schedule object
        /// </summary>
        /// <param name="sched">Schedule XmlNode</param>
        /// <param name="start">start time</param>
        /// <param name="end">end time</param>
        private void GetSpecialSchedStartEndTime(XmlNode sched, ref DateTime start, ref DateTime end)
        {
            // Works like the weekly reader but takes the Special/SpecialTimeRange path. Missing
            // nodes again leave the ref values unchanged.
            XmlNode node;
            string time = string.Empty;

            node = sched.SelectSingleNode("Special/SpecialTimeRange/StartTime");
            if (node != null)
            {
                time = node.InnerXml;
                if (!String.IsNullOrEmpty(time))
                {
                    start = XmlConvert.ToDateTime(time, XmlDateTimeSerializationMode.Unspecified);
                    start = new DateTime(1, 1, 1, start.Hour, start.Minute, start.Second);
                }
            }
            node = sched.SelectSingleNode("Special/SpecialTimeRange/Duration");
            if (node != null)
            {
                time = node.InnerXml;
                if (!String.IsNullOrEmpty(time))
                {
                    TimeSpan ts = XmlConvert.ToTimeSpan(time);
                    end = start.Add(ts);
                }
            }
        }

        /// <summary>
        /// Check for overlapping
        /// </summary>
        /// <param name="start">Schedule start time in the list</param>
        /// <param name="end">Schedule end time in te list</param>
        /// <param name="newStart">New Schedule start time</param>
        /// <param name="newEnd">New Schedule end time</param>
        /// <param name="day">day</param>
        /// <returns>Overlap or Not</returns>
        private bool IsOverlap(DateTime start, DateTime end, DateTime newStart, DateTime newEnd, int day)
        {
            // A day of -1 skips every comparison and reports an overlap. Any other value shifts
            // the existing schedule onto that weekday, where 0 is Monday and 6 is Sunday.
            if (day != -1)
            {
                start = start.AddDays(day);
                end = end.AddDays(day);
                bool isMidnightOverlap = false;
                if (day == 6)
                {
                    if (end.DayOfWeek == DayOfWeek.Monday)
                        isMidnightOverlap = true;
                }

                bool isOverlap = true;
                // Ranges that only touch do not overlap. An existing block from 10:00 to 12:00 and
                // a new one from 12:00 to 13:00 make isFront true, so there is no clash.
                bool isBehind = (newStart <= start) && (newEnd <= start);
                bool isFront = (newStart >= end) && (newEnd >= end);

                if (isBehind || isFront)
                {
                    isOverlap = false;
                }

                bool isMidnightOverlapCheck = false;
                // A Sunday schedule that runs past midnight ends on the following Monday, outside
                // the first week. So its spill-over is tested again as Monday 00:00 up to the end
                // time. Sunday 22:00 plus 4 hours against a new Monday 01:00 to 03:00 misses the
                // first test but clashes here.
                if (isMidnightOverlap)
                {
                    DateTime midnightStart = new DateTime(1, 1, 1, 00, 00, 00);
                    DateTime midnightEnd = new DateTime(1, 1, 1, end.Hour, end.Minute, end.Second);

                    bool isLeft = (newStart <= midnightStart) && (newEnd <= midnightStart);
                    bool isRight = (newStart >= midnightEnd) && (newEnd >= midnightEnd);

                    if (!isLeft && !isRight)
                    {
                        isMidnightOverlapCheck = true;
                    }
                }

                if ((!isOverlap) && (!isMidnightOverlapCheck))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A left click on an empty part of the schedule area clears the selection on the active
        /// tab.
        /// </summary>
        private void OnSchedAreaMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DeselectAll(this.controlTabControlRecordingSchedules.SelectedIndex);
        }

        /// <summary>
        /// Set the static variable to true that it is closed
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event args</param>
        private void OnClosed(object sender, EventArgs e)
        {
            // Marks the window as closed, then drops the bindings before disposing. This keeps the
            // list boxes from holding the XML providers and collections after the window is gone.
            m_isRecSchedulesClosed = true;
            ClearBinding();
            this.Dispose();
        }

        /// <summary>
        /// Clear Bindings
        /// </summary>
        private void ClearBinding()
        {
            BindingOperations.ClearAllBindings(this.controlListBoxCamerasNormal);
            BindingOperations.ClearAllBindings(this.controlListBoxCamerasSpecial);
            BindingOperations.ClearAllBindings(this.controlComboBoxSsgName);
            // m_CamXmlDp and m_SsgXmlDp are static, so clearing their Document and XPath detaches
            // the configuration XML from them.
            RecordingSchedules.m_CamXmlDp.Document = null;
            RecordingSchedules.m_CamXmlDp.XPath = null;
            RecordingSchedules.m_SsgXmlDp.Document = null;
            RecordingSchedules.m_SsgXmlDp.XPath = null;

            m_camCollectionNormal.Source = null; //IMPORTANT to disconnect
            m_camCollectionNormal = null;
            m_camCollectionSpecial.Source = null; //IMPORTANT to disconnect
            m_camCollectionSpecial = null;
            m_ssgCollection.Source = null; //IMPORTANT
            m_ssgCollection = null;
        }

        /// <summary>
        /// Each change of the weekly zoom slider redraws the weekly timeline at the new scale.
        /// </summary>
        private void OnZoomSliderNormalValueChanged(object sender, RoutedEventArgs e)
        {
            RefreshNormalScheduleUI();
        }

        /// <summary>
        /// Redraws the weekly timeline and works out all the weekly pixel scales from the slider.
        /// It does nothing until the header has a nonzero ActualWidth, and any exception is
        /// swallowed. At 19.975 px per tick and 30 minutes per tick, the pixels per minute round to
        /// 0.6658. That gives 39.948 per hour, 958.752 per day, a minimum block of 9.987, a maximum
        /// block of 958.752, and a right limit of 6711.264 for seven days.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void RefreshNormalScheduleUI()
        {
            try
            {
                // Retrieves the slider value
                if (this.controlGridHeaderNormal != null)
                {
                    if (this.controlGridHeaderNormal.ActualWidth != 0)
                    {
                        int zoomLevel = GetZoomLevel(this.controlSliderNormal.Value);
                        double pixelsPerTick = GetPixelPerTick(this.controlSliderNormal.Value, zoomLevel);
                        int minutesPerTick = GetMinutesPerTick(zoomLevel);

                        double pixPerMin = pixelsPerTick / (double)minutesPerTick;
                        pixPerMin = Math.Round(pixPerMin, 4);

                        // The schedule area is sized for eight days of minutes, less the list
                        // box's left padding. With 0.6658 px per minute that is 7670.016 minus the
                        // padding.
                        double right = (pixPerMin * 60 * 24 * 8) - this.controlListBoxSchedNormal.Padding.Left;

                        // Draw the time band with the new scale
                        RecordingSchedTimeband timeband = new RecordingSchedTimeband(this.controlGridHeaderNormal.ActualWidth, this.controlGridHeaderNormal.Height);
                        timeband.DrawTimeband(m_TimebandNormalStart, pixelsPerTick, minutesPerTick, zoomLevel, 0);
                        DrawingBrush myBrush = new DrawingBrush();
                        myBrush.Drawing = timeband.TimebandDrawing;
                        myBrush.Viewport = new Rect(0, 0, this.controlGridHeaderNormal.ActualWidth, this.controlGridHeaderNormal.Height);
                        myBrush.ViewportUnits = BrushMappingMode.Absolute;
                        // The brush is frozen once built, because it is only ever replaced as a
                        // whole on the next refresh.
                        myBrush.Freeze();

                        this.controlGridHeaderNormal.Background = myBrush;

                        /*Move Rectangle object*/
                        this.controlGridSchedAreaNormal.Children.Clear();
                        // Clearing the area and re-adding only the list box and the highlight
                        // rectangle removes anything else placed there before the grid is drawn
                        // again.
                        this.controlGridSchedAreaNormal.Children.Add(this.controlListBoxSchedNormal);
                        this.controlGridSchedAreaNormal.Children.Add(this.controlRectangleNormal);

                        // Draw the background schedule area too
                        DrawSchedAreaGrid(m_TimebandNormalStart, pixelsPerTick, minutesPerTick, zoomLevel, 0);

                        // The old scale is kept so SetCameraSchedulesWidth gets the ratio of new
                        // to old pixels per minute along with the new width.
                        double oldPixPerMin = this.m_NormalPixelsPerMin;
                        this.m_NormalPixelsPerMin = pixPerMin;
                        this.m_NormalPixelsPerHr = Math.Round((this.m_NormalPixelsPerMin * 60), 4);
                        this.m_NormalPixelsPerSec = Math.Round((this.m_NormalPixelsPerMin / 60), 4);
                        this.m_NormalPixelsPerDay = Math.Round((this.m_NormalPixelsPerMin * 60 * 24), 4);
                        this.m_NormalMinSchedItemWidth = Math.Round((this.m_NormalPixelsPerHr / 4), 4);
                        this.m_NormalMaxSchedItemWidth = Math.Round((this.m_NormalPixelsPerHr * 24), 4);
                        this.m_NormalMaxRightMargin = Math.Round((this.m_NormalPixelsPerHr * 24 * 7), 4);


                        SetCameraSchedulesWidth(0, right, pixPerMin / oldPixPerMin);
                    }
                }
            }
            catch
            {
                //If anything goes wrong
            }
        }

        /// <summary>
        /// Each change of the special zoom slider redraws the one-day special timeline.
        /// </summary>
        private void OnZoomSliderSpecialValueChanged(object sender, RoutedEventArgs e)
        {
            RefreshSpecialScheduleUI();
        }

        /// <summary>
        /// Works like the weekly refresh, but the area spans 24 hours, there is no seven-day right
        /// limit, and the time band uses the header's Width rather than ActualWidth. Only the
        /// zero-ActualWidth check stops an early draw.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void RefreshSpecialScheduleUI()
        {
            try
            {
                // Retrieves the slider value
                if (this.controlGridHeaderSpecial != null)
                {
                    if (this.controlGridHeaderSpecial.ActualWidth != 0)
                    {
                        int zoomLevel = GetZoomLevel(this.controlSliderSpecial.Value);
                        double pixelsPerTick = GetPixelPerTick(this.controlSliderSpecial.Value, zoomLevel);
                        int minutesPerTick = GetMinutesPerTick(zoomLevel);
                        double pixPerMin = pixelsPerTick / (double)minutesPerTick;
                        pixPerMin = Math.Round(pixPerMin, 4);

                        double right = (pixPerMin * 60 * 24) - this.controlListBoxSchedSpecial.Padding.Left;

                        // Draw the time band with the new scale
                        RecordingSchedTimeband timeband = new RecordingSchedTimeband(this.controlGridHeaderSpecial.Width, this.controlGridHeaderSpecial.Height);
                        timeband.DrawTimeband(m_TimebandSpecialStart, pixelsPerTick, minutesPerTick, zoomLevel, 1);
                        DrawingBrush myBrush = new DrawingBrush();
                        myBrush.Drawing = timeband.TimebandDrawing;
                        myBrush.Viewport = new Rect(0, 0, this.controlGridHeaderSpecial.Width, this.controlGridHeaderSpecial.Height);
                        myBrush.ViewportUnits = BrushMappingMode.Absolute;
                        myBrush.Freeze();

                        this.controlGridHeaderSpecial.Background = myBrush;

                        this.controlGridSchedAreaSpecial.Children.Clear();
                        this.controlGridSchedAreaSpecial.Children.Add(this.controlListBoxSchedSpecial);
                        this.controlGridSchedAreaSpecial.Children.Add(this.controlRectangleSpecial);

                        // Draw the background schedule area too
                        DrawSchedAreaGrid(m_TimebandSpecialStart, pixelsPerTick, minutesPerTick, zoomLevel, 1);

                        double oldPixPerMin = this.m_SpecialPixelsPerMin;
                        this.m_SpecialPixelsPerMin = pixPerMin;
                        this.m_SpecialPixelsPerHr = Math.Round((this.m_SpecialPixelsPerMin * 60), 4);
                        this.m_SpecialPixelsPerSec = Math.Round((this.m_SpecialPixelsPerMin / 60), 4);
                        this.m_SpecialPixelsPerDay = Math.Round((this.m_SpecialPixelsPerMin * 60 * 24), 4);
                        this.m_SpecialMinSchedItemWidth = Math.Round((this.m_SpecialPixelsPerHr / 4), 4);
                        this.m_SpecialMaxSchedItemWidth = Math.Round((this.m_SpecialPixelsPerHr * 24), 4);
                        SetCameraSchedulesWidth(1, right, pixPerMin / oldPixPerMin);
                    }
                }
            }
            catch
            {
                //If anything goes wrong
            }
        }

        /// <summary>
        /// Maps the slider value to zoom levels 1 to 5 by its markers. A value exactly on a marker
        /// matches the earlier branch first, so it takes the lower level.
        /// </summary>
        private int GetZoomLevel(double sliderValue)
        {
            if (sliderValue <= RecordingSchedules.ZoomLevel1Marker)
            {
                return 1;
            }
            else if ((sliderValue >= RecordingSchedules.ZoomLevel1Marker) && (sliderValue <= RecordingSchedules.ZoomLevel2Marker))
            {
                return 2;
            }
            else if ((sliderValue >= RecordingSchedules.ZoomLevel2Marker) && (sliderValue <= RecordingSchedules.ZoomLevel3Marker))
            {
                return 3;
            }
            else if ((sliderValue >= RecordingSchedules.ZoomLevel3Marker) && (sliderValue <= RecordingSchedules.ZoomLevel4Marker))
            {
                return 4;
            }
            else
                return 5;
        }

        /// <summary>
        /// The pixels per tick restart at each level's marker, so the ticks stay readable as the
        /// minutes per tick shrink. At level 3, a slider value 5 past ZoomLevel2Marker gives 24.975
        /// px per tick.
        /// </summary>
        private double GetPixelPerTick(double sliderValue, int zoomLevel)
        {
            switch (zoomLevel)
            {
                case 1:
                    {
                        return ((RecordingSchedules.Zoom1MinimumPixelPerTick) + sliderValue);
                    }

                case 2:
                    {
                        // This is to make sure that each tick is at least 19.975 pixels
                        return (19.975 + (sliderValue - RecordingSchedules.ZoomLevel1Marker));
                    }

                case 3:
                    {
                        // This is to make sure that each tick is at least 19.975 pixels
                        return (19.975 + (sliderValue - RecordingSchedules.ZoomLevel2Marker));
                    }

                case 4:
                    {
                        // This is to make sure that each tick is at least 13.35 pixels
                        return ((RecordingSchedules.Zoom4MinimumPixelPerTick) + (sliderValue - RecordingSchedules.ZoomLevel3Marker));
                    }

                default: // Level 5
                    {
                        // This is to make sure that each tick is at least 19.975 pixels
                        return (19.975 + (sliderValue - RecordingSchedules.ZoomLevel4Marker));
                    }
            }
        }

        /// <summary>
        /// Zoom levels 1 and 2 use 60-minute ticks, level 3 uses 30, level 4 uses 10, and every
        /// other level uses 5. Together with GetPixelPerTick this gives the pixels per minute of
        /// each zoom.
        /// </summary>
        private int GetMinutesPerTick(int zoomLevel)
        {
            switch (zoomLevel)
            {
                case 1:
                    {
                        return 60;
                    }

                case 2:
                    {
                        return 60;
                    }

                case 3:
                    {
                        return 30;
                    }

                case 4:
                    {
                        return 10;
                    }

                default:
                    {
                        return 5;
                    }
            }
        }

        /// <summary>
        /// The first draw waits for the header to load, because the refresh skips a header with
        /// zero ActualWidth.
        /// </summary>
        private void OnGridHeaderNormalLoaded(object sender, RoutedEventArgs e)
        {
            RefreshNormalScheduleUI();
        }

        private void OnGridHeaderSpecialLoaded(object sender, RoutedEventArgs e)
        {
            RefreshSpecialScheduleUI();
        }
        /// <summary>
        /// Only the weekly view redraws when its header scroller changes size, so the band and grid
        /// match the new width.
        /// </summary>
        private void OnScrHeaderNormalSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshNormalScheduleUI();
        }
        #endregion
    }
}
