/*
 * Builds and edits per-camera recording schedule rows in a window with a weekly tab (index 0) and
 * a special-day tab (index 1), where schedule items are child controls in each row's grid, placed
 * by left margin and sized by width in pixels. A mouse drag across rows adds a temporary custom
 * item to each row, then keeps resizing it while pulling its edges back so it stays clear of the
 * fixed items nearest the drag start. On the special-day tab, a toggle either copies the camera's
 * weekly items for the chosen date's weekday, rescaled and covered by a translucent mask, or
 * stores a do-not-record schedule. Each change is saved through m_configMngr and then cloned into
 * the temporary cache through m_tempMngr. Tag combo boxes attach filter handlers to the camera and
 * schedule collection views of each tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VLM;
using IViewerInterface;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        #region Recursive Schedules
        /// <summary>
        /// Maps a tab and a row index to that row's CameraSchedule, returning null when either
        /// index is -1 or the index is not below the count of that tab's camera list; tab 0 reads
        /// the weekly list and any other tab reads the special-day list.
        /// </summary>
        private CameraSchedule GetCamSchedInList(int tab, int index)
        {
            CameraSchedule camSched = null;
            if (tab != -1 && index != -1)
            {
                if (tab == 0)
                {
                    if (controlListBoxCamerasNormal.Items.Count > index)
                    {
                        camSched = controlListBoxSchedNormal.Items[index] as CameraSchedule;
                    }
                }
                else
                {
                    if (controlListBoxCamerasSpecial.Items.Count > index)
                    {
                        camSched = controlListBoxSchedSpecial.Items[index] as CameraSchedule;
                    }
                }
            }
            return camSched;
        }
        /// <summary>
        /// Adds a drag item to one camera row, using the current tab's maximum item width as the
        /// upper bound on its width.
        /// </summary>
        private void AddDragSchedule(CameraSchedule camSched, double width, double leftMargin)
        {
            try
            {
                RecordingScheduleItem overlapSchedToBeResized = null;
                RecordingScheduleItem dragSchedBoundsSched = null;
                double maxWidth = 0;

                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    maxWidth = m_NormalMaxSchedItemWidth;
                }
                else
                {
                    maxWidth = m_SpecialMaxSchedItemWidth;
                }
                if (width > maxWidth)
                {
                    width = maxWidth;
                }
                // An overlap with an existing item sets the flag and forces the width to zero;
                // this method only ever sets m_hasMultipleSchedOverlap and never clears it, so
                // while it stays true this method adds nothing.
                if (camSched.HasOverlap(CustomScheduleId, leftMargin, width, 0, ref overlapSchedToBeResized, ref dragSchedBoundsSched))
                {
                    m_hasMultipleSchedOverlap = true;
                    width = 0;
                }
                if (!m_hasMultipleSchedOverlap)
                {
                    // The new item uses the continuous-recording brush and the "record" label, and
                    // its row index is recorded in m_validCamList before the item goes into the
                    // grid.
                    RecordingScheduleItem schedItem = CreateSchedItem(camSched.ssgId, camSched.camId, CustomScheduleId, width, leftMargin, (System.Windows.Media.Brush)Application.Current.FindResource("ScheduleItemContinuous"), (string)Application.Current.FindResource("MsgRecord"), controlTabControlRecordingSchedules.SelectedIndex);
                    if (schedItem != null)
                    {
                        schedItem.Width = width;
                        m_validCamList.Add(GetCameraIndex(camSched));
                        AddScheduleItem(schedItem, controlTabControlRecordingSchedules.SelectedIndex);
                        VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Added dragged schedule for: " + camSched.camId);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Gives the position of the row in the schedule list of the selected tab, or -1 when that
        /// list does not hold it.
        /// </summary>
        private int GetCameraIndex(CameraSchedule camSched)
        {
            int index;
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                index = controlListBoxSchedNormal.Items.IndexOf(camSched);
            }
            else
            {
                index = controlListBoxSchedSpecial.Items.IndexOf(camSched);
            }
            return index;
        }
        /// <summary>
        /// Takes the drag item out of the row on the current tab; the row's entry leaves
        /// m_validCamList only when removal succeeded and the list holds more than one entry, so
        /// its last entry is always kept.
        /// </summary>
        private void RemoveDragSchedule(CameraSchedule camSched)
        {
            bool isDeleted = RemoveExistingSchedItem(controlTabControlRecordingSchedules.SelectedIndex, camSched.ssgId, camSched.camId, CustomScheduleId, camSched.ssgId);
            if (m_validCamList != null && m_validCamList.Count > 1 && isDeleted)
            {
                m_validCamList.Remove(GetCameraIndex(camSched));
            }
        }
        /// <summary>
        /// Applies one drag extent to every row from startCamIndex to endCamIndex, after first
        /// narrowing width and left margin against neighbouring items in all of those rows.
        /// </summary>
        private void ResizeDragSchedule(int startCamIndex, int endCamIndex, double width, double leftMargin)
        {
            try
            {
                RecordingScheduleItem overlapSchedToBeResized = null;
                RecordingScheduleItem dragSchedBoundsSched = null;
                // Runs before the loop so that every row gets the same extent, already trimmed for
                // the tightest neighbour found across the whole range.
                AdjustWidthLeftMarginForOverlap(startCamIndex, endCamIndex, ref width, ref leftMargin, m_dragStartPoint.X);

                for (int index = startCamIndex; index <= endCamIndex; index++)
                {
                    CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, index);
                    if (camSched != null)
                    {
                        for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                        {
                            RecordingScheduleItem schedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                            if (schedItem != null)
                            {
                                if (schedItem.SchedId == CustomScheduleId)
                                {
                                    // A zero-width item, the kind AddDragSchedule creates on
                                    // overlap, stays at zero while the new extent still overlaps
                                    // that row; otherwise it grows to the new width and position.
                                    if (schedItem.Width == 0
                                        && camSched.HasOverlap(CustomScheduleId, leftMargin, width, 0, ref overlapSchedToBeResized, ref dragSchedBoundsSched))
                                    {
                                        continue;
                                    }
                                    schedItem.Width = width;
                                    Thickness thickness = schedItem.Margin;
                                    thickness.Left = leftMargin;
                                    schedItem.Margin = thickness;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Shrinks the drag extent in place for each row in the range that already has a non-zero
        /// drag item, checking the nearest fixed item on each side of the drag start point. Because
        /// width and leftMargin are passed by ref, each row's limit carries on to the next, so the
        /// end result fits all rows.
        /// </summary>
        private void AdjustWidthLeftMarginForOverlap(int startCamIndex, int endCamIndex, ref double width, ref double leftMargin, double startPointX)
        {

            try
            {
                for (int index = startCamIndex; index <= endCamIndex; index++)
                {
                    CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, index);
                    if (camSched != null)
                    {
                        if (ContainsValidSchedForDrag(camSched))
                        {
                            RecordingScheduleItem nearestLeftSchedule = GetNearestLeftSchedule(camSched, startPointX);
                            RecordingScheduleItem nearestRightSchedule = GetNearestRightSchedule(camSched, startPointX);

                            if (nearestRightSchedule != null)
                            {
                                // Right side example: leftMargin 100 and width 80 reach 180; a
                                // neighbour starting at 150 cuts the width to 50, so the item ends
                                // where the neighbour begins.
                                if ((leftMargin + width) > nearestRightSchedule.Margin.Left)
                                {//enough space on right side (if the dragged sched is resized)
                                    double rightSideSpace = nearestRightSchedule.Margin.Left - leftMargin;
                                    if (rightSideSpace < width)
                                    {
                                        width = rightSideSpace;
                                    }
                                }
                            }
                            if (nearestLeftSchedule != null)
                            {
                                double nearestLeftSchedRightEnd = nearestLeftSchedule.Margin.Left + nearestLeftSchedule.Width;
                                // Left side example: a neighbour at 40 with width 30 ends at 70;
                                // leftMargin 50 and width 60 give a space of 50 + 60 - 70 = 40, so
                                // the item becomes 70 to 110, keeping its right edge and starting
                                // where the neighbour ends.
                                if (leftMargin < nearestLeftSchedRightEnd)
                                {//enough space on left side (if the dragged sched is resized)
                                    double leftSideSpace = leftMargin + width - nearestLeftSchedRightEnd;
                                    if (leftSideSpace < width)
                                    {
                                        width = leftSideSpace;
                                        leftMargin = nearestLeftSchedRightEnd;
                                    }
                                    leftMargin = nearestLeftSchedRightEnd;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// True when the row already holds a drag item of non-zero width; rows whose drag item was
        /// zeroed on overlap are skipped by the trimming above.
        /// </summary>
        private bool ContainsValidSchedForDrag(CameraSchedule camSched)
        {
            if (camSched != null)
            {
                for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem schedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (schedItem != null)
                    {
                        if (schedItem.SchedId == CustomScheduleId && schedItem.Width != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Among non-drag items whose left margin is below startPoint, returns the one with the
        /// largest left margin, or null; only left margins are compared, so widths do not affect
        /// the choice.
        /// </summary>
        public RecordingScheduleItem GetNearestLeftSchedule(CameraSchedule camSched, double startPoint)
        {
            RecordingScheduleItem nearestSchedItem = null;
            if (camSched != null)
            {
                for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem schedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (schedItem != null)
                    {
                        if (!schedItem.SchedId.Equals(CustomScheduleId)
                            && schedItem.Margin.Left < startPoint)
                        {
                            if (nearestSchedItem == null)
                            {
                                nearestSchedItem = schedItem;
                            }
                            else
                            {
                                if (schedItem.Margin.Left > nearestSchedItem.Margin.Left)
                                {
                                    nearestSchedItem = schedItem;
                                }
                            }
                        }
                    }
                }
            }
            return nearestSchedItem;
        }

        /// <summary>
        /// Mirror of the left search: among non-drag items whose left margin is above startPoint,
        /// returns the one with the smallest left margin; an item starting exactly at startPoint
        /// counts on neither side.
        /// </summary>
        public RecordingScheduleItem GetNearestRightSchedule(CameraSchedule camSched, double startPoint)
        {
            RecordingScheduleItem nearestSchedItem = null;
            if (camSched != null)
            {
                for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem schedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (schedItem != null)
                    {
                        if (!schedItem.SchedId.Equals(CustomScheduleId)
                            && schedItem.Margin.Left > startPoint)
                        {
                            if (nearestSchedItem == null)
                            {
                                nearestSchedItem = schedItem;
                            }
                            else
                            {
                                if (schedItem.Margin.Left < nearestSchedItem.Margin.Left)
                                {
                                    nearestSchedItem = schedItem;
                                }
                            }
                        }
                    }
                }
            }
            return nearestSchedItem;
        }
        #endregion

        #region Special day schedules
        /// <summary>
        /// Reads a four-digit year at offset 0, a two-digit month at offset 5 and a two-digit day
        /// at offset 8, as in a yyyy-MM-dd form; when the input is empty or the parts do not make a
        /// valid date, it returns default(DateTime).
        /// </summary>
        private DateTime ConvertStringDateToDateTime(string shortDate)
        {
            DateTime date = new DateTime();

            if (!string.IsNullOrEmpty(shortDate))
            {
                string year, month, day;
                year = shortDate.Substring(0, 4);
                month = shortDate.Substring(5, 2);
                day = shortDate.Substring(8, 2);
                try
                {
                    date = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                }
                catch { }
            }
            return date;
        }
        /// <summary>
        /// Removes the first Date child whose inner text equals dateStr exactly and returns true;
        /// it stops at the first match, so duplicate dates beyond it remain, and any XML error
        /// yields false.
        /// </summary>
        private bool DeleteDateNode(XmlNode specialDayNode, string dateStr)
        {
            bool deleted = false;

            if (specialDayNode != null && !string.IsNullOrEmpty(dateStr))
            {
                try
                {
                    XmlNodeList dateList = specialDayNode.SelectNodes("Date");
                    if (dateList != null && dateList.Count > 0)
                    {
                        XmlNode dateNode = null;
                        for (int i = 0; i < dateList.Count; i++)
                        {
                            dateNode = dateList[i];
                            if (dateNode != null && !string.IsNullOrEmpty(dateNode.InnerText))
                            {
                                if (dateStr.Equals(dateNode.InnerText))
                                {
                                    specialDayNode.RemoveChild(dateNode);
                                    deleted = true;
                                    return deleted;
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            return deleted;
        }
        /// <summary>
        /// Uses the selected index of the special-type list as an index into SpecialObjectList of
        /// the current SSG entry, so both must keep the same order; returns an empty string when
        /// nothing is selected or the SSG has no special entry.
        /// </summary>
        private string GetSpecialIdOfSelectedType()
        {
            string specialId = string.Empty;
            int ssgIndex = FindSsgSpecialSched(m_ssgId);
            int selectedIndex = controlListBoxSpecialTypes.SelectedIndex;
            if (ssgIndex != -1 && selectedIndex >= 0)
            {
                SsgSpecialSched ssgSpecSched = (SsgSpecialSched)m_ssgSpecialList[ssgIndex];
                SpecialObject spec = ssgSpecSched.SpecialObjectList[selectedIndex] as SpecialObject;
                if (spec != null)
                {
                    specialId = spec.SpecialId;
                }
            }
            return specialId;
        }
        /// <summary>
        /// Handles the special-day toggle for all selected cameras: checked replaces their
        /// special-day items with a masked view of the weekly plan, unchecked stores a
        /// do-not-record schedule. The wait cursor is reset on every exit path, including the early
        /// returns.
        /// </summary>
        private void OnUseWeeklyClick(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            string specialId = GetSpecialIdOfSelectedType();
            if (controlButtonUseWeeklySchedule.IsChecked == true)
            {
                // A camera, a special type and a date must all be selected and the type must
                // resolve to an id; if not, the toggle is unchecked again and nothing changes.
                if (controlListBoxCamerasSpecial.SelectedIndex != -1
                    && controlListBoxSpecialTypes.SelectedIndex != -1
                    && controlListBoxSpecialDates.SelectedIndex != -1
                    && !string.IsNullOrEmpty(specialId))
                {
                    controlButtonAdd003.IsEnabled = false;
                    controlButtonImport.IsEnabled = false;
                    bool hasExistingSchedItem = false;
                    // Marks cameras as using the weekly plan while it looks for any camera that
                    // already has special-day items, stopping at the first one found.
                    for (int w = 0; w < controlListBoxCamerasSpecial.SelectedItems.Count; w++)
                    {
                        int checkIndex = controlListBoxCamerasSpecial.Items.IndexOf(controlListBoxCamerasSpecial.SelectedItems[w]);
                        if (checkIndex == -1)
                        {
                            continue;
                        }
                        CameraSchedule checkCamSched = GetCamSchedInList(1, checkIndex);
                        if (checkCamSched != null && !string.IsNullOrEmpty(specialId))
                        {
                            checkCamSched.IsUseWeeklySchedChecked = true;
                            if (m_configMngr.HasSpecialSchedItem(checkCamSched.ssgId, checkCamSched.camId, specialId, false))
                            {
                                hasExistingSchedItem = true;
                                break;
                            }
                        }
                    }
                    // Copies the selection so the later loops work on the cameras selected at this
                    // point, even if the selection changes while rows are rebuilt.
                    object[] selectedCameras = new object[controlListBoxCamerasSpecial.SelectedItems.Count];
                    int selectedCount = controlListBoxCamerasSpecial.SelectedItems.Count;
                    controlListBoxCamerasSpecial.SelectedItems.CopyTo(selectedCameras, 0);
                    if (hasExistingSchedItem)
                    {

                        MessageBoxResult result = MessageBox.Show((string)Application.Current.FindResource("MsgExistingSpecialDaySchedulesWarning"), (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.Yes)
                        {
                            controlButtonAdd003.IsEnabled = false;
                            controlButtonImport.IsEnabled = false;
                            controlButtonUseWeeklySchedule.IsChecked = true;
                            for (int x = 0; x < selectedCount; x++)
                            {
                                int index = controlListBoxCamerasSpecial.Items.IndexOf(selectedCameras[x]);
                                if (index == -1)
                                {
                                    continue;
                                }
                                CameraSchedule camSched = GetCamSchedInList(1, index);
                                if (camSched != null && !string.IsNullOrEmpty(specialId))
                                {
                                    // Runs backward because RemoveExistingSchedItem takes children
                                    // out of the same grid, and a forward index would skip the
                                    // item after each removal.
                                    for (int j = camSched.controlGridSched.Children.Count - 1; j >= 0; j--)
                                    {
                                        RecordingScheduleItem specSched = camSched.controlGridSched.Children[j] as RecordingScheduleItem;
                                        if (specSched != null)
                                        {
                                            // An item is removed from the row only after the
                                            // configuration has deleted its schedule.
                                            if (m_configMngr.DeleteSchedule(specSched.SsgId, specSched.SchedId))
                                            {
                                                RemoveExistingSchedItem(controlTabControlRecordingSchedules.SelectedIndex, specSched.SsgId, specSched.CamId, specSched.SchedId, specSched.SsgId);
                                            }
                                        }
                                    }
                                }
                            }
                            SetButtons(controlTabControlRecordingSchedules.SelectedIndex);
                        }
                        else
                        {
                            // Answering No undoes the weekly flags, re-enables the buttons,
                            // unchecks the toggle and leaves the stored special-day schedules
                            // untouched.
                            for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
                            {
                                int index1 = controlListBoxCamerasSpecial.Items.IndexOf(controlListBoxCamerasSpecial.SelectedItems[i]);
                                if (index1 == -1)
                                {
                                    continue;
                                }
                                CameraSchedule camSched1 = GetCamSchedInList(1, index1);
                                if (camSched1 != null)
                                {
                                    camSched1.IsUseWeeklySchedChecked = false;
                                }
                            }
                            controlButtonAdd003.IsEnabled = true;
                            controlButtonUseWeeklySchedule.IsChecked = false;
                            controlButtonImport.IsEnabled = true;
                            Mouse.OverrideCursor = null;
                            return;
                        }
                    }
                    controlButtonUseWeeklySchedule.Content = (string)Application.Current.FindResource("MsgUseCustomSchedule");
                    // Deletes any do-not-record schedule first so it cannot stay beside the weekly
                    // view; a camera without one returns an empty id and is skipped.
                    for (int y = 0; y < selectedCount; y++)
                    {
                        int index2 = controlListBoxCamerasSpecial.Items.IndexOf(selectedCameras[y]);
                        if (index2 == -1)
                        {
                            continue;
                        }
                        CameraSchedule camSched2 = GetCamSchedInList(1, index2);
                        if (camSched2 != null)
                        {
                            string schedId = m_configMngr.GetDoNotRecordSchedItemId(camSched2.ssgId, camSched2.camId, specialId);
                            if (!string.IsNullOrEmpty(schedId))
                            {
                                m_configMngr.DeleteSchedule(camSched2.ssgId, schedId);
                            }
                        }
                    }
                    for (int z = 0; z < selectedCount; z++)
                    {
                        int index3 = controlListBoxCamerasSpecial.Items.IndexOf(selectedCameras[z]);
                        if (index3 == -1)
                        {
                            continue;
                        }
                        CameraSchedule camSched3 = GetCamSchedInList(1, index3);
                        if (camSched3 != null)
                        {
                            LoadUseWeeklySchedules(camSched3);
                        }
                    }
                    // The configuration is cloned and pushed into the temporary cache only after
                    // all selected rows have been handled.
                    CreateSsgConfigClone(m_ssgId);
                    m_tempMngr.UpdateTempCache(m_configClone, m_ssgId);
                }
                else
                {
                    controlButtonUseWeeklySchedule.IsChecked = false;
                    Mouse.OverrideCursor = null;
                    return;
                }
            }
            else
            {
                // Unchecked path: one do-not-record node is built for the selected special type
                // and added to each selected camera, whose row is cleared first.
                XmlNode doNotRecordNode = m_configMngr.CreateDoNotRecordSchedItem(GetSpecialIdOfSelectedType());
                if (doNotRecordNode != null)
                {
                    string schedId = string.Empty;
                    for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
                    {
                        int index = controlListBoxCamerasSpecial.Items.IndexOf(controlListBoxCamerasSpecial.SelectedItems[i]);
                        if (index == -1)
                        {
                            continue;
                        }
                        CameraSchedule camSched = GetCamSchedInList(1, index);
                        if (camSched != null)
                        {
                            camSched.IsUseWeeklySchedChecked = false;
                            camSched.controlGridSched.Children.Clear();
                            // schedId is passed by ref and shared across the loop, so the empty
                            // check reads what the last AddSchedule call left in it.
                            if (m_configMngr.AddSchedule(camSched.ssgId, camSched.camId, doNotRecordNode, ref schedId))
                            {
                                if (!string.IsNullOrEmpty(schedId))
                                {
                                    controlButtonAdd003.IsEnabled = true;
                                    controlButtonImport.IsEnabled = true;
                                    controlButtonUseWeeklySchedule.Content = (string)Application.Current.FindResource("MsgUseWeeklySchedule");
                                    CreateSsgConfigClone(m_ssgId);
                                    m_tempMngr.UpdateTempCache(m_configClone, m_ssgId);
                                }
                            }
                            else
                            {
                                // When adding fails, the toggle and the row flag return to the
                                // weekly state.
                                controlButtonUseWeeklySchedule.Content = (string)Application.Current.FindResource("MsgUseCustomSchedule");
                                controlButtonUseWeeklySchedule.IsChecked = true;
                                camSched.IsUseWeeklySchedChecked = true;
                            }
                        }
                    }
                }
            }
            Mouse.OverrideCursor = null;
            ActivateWindows();
        }

        /// <summary>
        /// Rebuilds a special-day row from the weekly plan for the weekday of the selected date.
        /// The English weekday name is used to find the day's span, and the localized name goes
        /// into the mask label.
        /// </summary>
        private void LoadUseWeeklySchedules(CameraSchedule camSched)
        {
            if (camSched != null)
            {
                string dayStr = string.Empty;
                string selectedday = string.Empty;
                SpecialObject specObj = GetSpecialObjectFromSsgList();
                if (specObj != null)
                {
                    DateTime date = (DateTime)specObj.DateList[controlListBoxSpecialDates.SelectedIndex];
                    selectedday = GetDayOfTheWeek(date.DayOfWeek.ToString());
                    dayStr = date.DayOfWeek.ToString();
                }
                // If no special object is found, dayStr stays empty, GetSchedsForUseWeekly returns
                // nothing, and only the mask is added.
                camSched.controlGridSched.Children.Clear();
                Collection<RecordingScheduleItem> schedItemList = GetSchedsForUseWeekly(camSched.ssgId, camSched.camId, dayStr);
                for (int i = 0; i < schedItemList.Count; i++)
                {
                    AddScheduleItem(schedItemList[i], 1);
                }
                SolidColorBrush whiteBrush = new SolidColorBrush(Colors.White);
                // The mask spans the full special-day width at position 0 with Z index 1, so the
                // copied weekly items are drawn beneath its translucent white layer.
                RecordingScheduleItem maskSchedItem = CreateSchedItem(camSched.ssgId, camSched.camId, WhiteMaskScheduleId, m_SpecialMaxSchedItemWidth, 0, whiteBrush, Application.Current.FindResource("MsgWeeklySchedule") + " (" + selectedday + ")", 1);
                maskSchedItem.Opacity = WhiteMaskOpacity;
                maskSchedItem.SetAsDummy();
                Panel.SetZIndex(maskSchedItem, 1);
                AddScheduleItem(maskSchedItem, 1);
                camSched.IsUseWeeklySchedChecked = true;
            }
        }
        /// <summary>
        /// Maps an English DayOfWeek name to its localized resource string; any other input gives
        /// an empty string.
        /// </summary>
        private string GetDayOfTheWeek(string dayOfWeek)
        {
            string day = string.Empty;
            switch (dayOfWeek)
            {
                case "Monday":
                    day = Application.Current.FindResource("stringConstantMonday").ToString();
                    break;
                case "Tuesday":
                    day = Application.Current.FindResource("stringConstantTuesday").ToString();
                    break;
                case "Wednesday":
                    day = Application.Current.FindResource("stringConstantWednesday").ToString();
                    break;
                case "Thursday":
                    day = Application.Current.FindResource("stringConstantThursday").ToString();
                    break;
                case "Friday":
                    day = Application.Current.FindResource("stringConstantFriday").ToString();
                    break;
                case "Saturday":
                    day = Application.Current.FindResource("stringConstantSaturday").ToString();
                    break;
                case "Sunday":
                    day = Application.Current.FindResource("stringConstantSunday").ToString();
                    break;
            }
            return day;
        }
        /// <summary>
        /// Looks up the same camera on the weekly tab and cuts each of its items to the span of
        /// selectedDay, converting them to special-day scale; it returns an empty collection when a
        /// selection or argument is missing or the camera is not found.
        /// </summary>
        private Collection<RecordingScheduleItem> GetSchedsForUseWeekly(string ssgId, string camId, string selectedDay)
        {
            Collection<RecordingScheduleItem> schedItemList = new Collection<RecordingScheduleItem>();
            if (controlListBoxSpecialTypes.SelectedIndex != -1
                && controlListBoxSpecialDates.SelectedIndex != -1
                && !string.IsNullOrEmpty(ssgId)
                && !string.IsNullOrEmpty(camId)
                && !string.IsNullOrEmpty(selectedDay))
            {
                try
                {
                    int camIndex = FindCamInList(ssgId, camId, 0);
                    CameraSchedule camSched = null;
                    if (camIndex != -1)
                    {
                        camSched = m_camSchedListNormal[camIndex];
                    }
                    if (camSched != null)
                    {
                        double leftLimit = 0;
                        double rightLimit = 0;
                        GetLeftRightLimitOfDay(selectedDay, ref leftLimit, ref rightLimit);
                        for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                        {
                            RecordingScheduleItem weeklySchedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                            if (weeklySchedItem != null)
                            {
                                RecordingScheduleItem specialSchedItem = ExtractScheduleFromWeeklySched(weeklySchedItem, leftLimit, rightLimit, true);
                                if (specialSchedItem != null)
                                {
                                    schedItemList.Add(specialSchedItem);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            return schedItemList;
        }
        /// <summary>
        /// A day's span is its index times the weekly day width, rounded to four decimals; with
        /// index 2 and a day width of 100, the limits are 200 and 300. An empty day leaves both
        /// limits unchanged.
        /// </summary>
        private void GetLeftRightLimitOfDay(string day, ref double leftLimit, ref double rightLimit)
        {
            if (!string.IsNullOrEmpty(day))
            {
                int dayOfTheWeek = ScheduleValueConverters.GetDayOfWeek(day);
                leftLimit = dayOfTheWeek * m_NormalMaxSchedItemWidth;
                leftLimit = Math.Round(leftLimit, 4);
                rightLimit = leftLimit + m_NormalMaxSchedItemWidth;
                rightLimit = Math.Round(rightLimit, 4);
            }
        }
        /// <summary>
        /// Cuts a weekly item to one day's span and converts it to special-day scale.
        /// m_isAdjustWidth is reset here and set when the item was clipped at either edge. With
        /// isForUseWeekly, results under the minimum width return null and the rest are marked as
        /// dummy.
        /// </summary>
        private RecordingScheduleItem ExtractScheduleFromWeeklySched(RecordingScheduleItem item, double leftLimit, double rightLimit, bool isForUseWeekly)
        {
            RecordingScheduleItem schedItem = null;
            double leftMargin = 0;
            double width = 0;
            m_isAdjustWidth = false;
            try
            {
                // Item starts inside the span: with limits 200 and 300, an item at 250 with width
                // 80 gets left margin 50 and is clipped to width 50.
                if (item.Margin.Left >= leftLimit && item.Margin.Left <= rightLimit)
                {
                    leftMargin = item.Margin.Left - leftLimit;
                    if (item.Margin.Left + item.Width > rightLimit)
                    {
                        m_isAdjustWidth = true;
                        width = rightLimit - item.Margin.Left;
                    }
                    else
                    {
                        if (item.Margin.Left <= 0)
                        {
                            m_isAdjustWidth = true;
                        }
                        width = item.Width;
                    }
                }
                else if (item.Margin.Left < leftLimit && (item.Margin.Left + item.Width) >= leftLimit)
                {
                    m_isAdjustWidth = true;
                    leftMargin = 0;
                    width = item.Margin.Left + item.Width - leftLimit;
                }

                // An item that misses the span keeps width 0, which fails the minimum-width test
                // only in the use-weekly case; otherwise an item of width 0 is still created.
                if (!isForUseWeekly || (Math.Round(width, 4) >= m_NormalMinSchedItemWidth && width <= m_NormalMaxSchedItemWidth))
                {
                    Brush color = item.Color;
                    // Dummy items take their color again from the RecordingModes node of their
                    // schedule object instead of keeping the item's own brush.
                    if (item.IsDummy)
                    {
                        XmlNode schedObjNode = GetScheduleObject(item.SsgId, item.SchedId, false);
                        if (schedObjNode != null)
                        {
                            schedObjNode = schedObjNode.SelectSingleNode("RecordingModes");
                            if (schedObjNode != null)
                            {
                                color = GetColor(schedObjNode);
                            }
                        }
                    }
                    // Margin scales by the ratio of pixels per minute and width by the ratio of
                    // day widths; with a weekly day of 100 and a special day of 600, a width of 50
                    // becomes 300.
                    leftMargin = m_SpecialPixelsPerMin * leftMargin / m_NormalPixelsPerMin;
                    leftMargin = Math.Round(leftMargin, 4);
                    width = m_SpecialMaxSchedItemWidth * width / m_NormalMaxSchedItemWidth;

                    schedItem = CreateSchedItem(item.SsgId, item.CamId, item.SchedId, width, leftMargin, color, item.Label, 1);

                    if (isForUseWeekly)
                    {
                        schedItem.SetAsDummy();
                    }
                }
            }
            catch { }
            return schedItem;
        }
        /// <summary>
        /// True when the row holds any schedule item other than the white mask, meaning at least
        /// one weekly item was copied in.
        /// </summary>
        private bool HasUseWeeklySchedForSave(CameraSchedule camSched)
        {
            if (camSched != null)
            {
                for (int i = 0; i < camSched.controlGridSched.Children.Count; i++)
                {
                    RecordingScheduleItem schedItem = camSched.controlGridSched.Children[i] as RecordingScheduleItem;
                    if (schedItem != null)
                    {
                        if (!schedItem.SchedId.Equals(WhiteMaskScheduleId))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Rebuilds one special-day item from the schedule object in the temporary cache and adds
        /// it to the special tab only; unlike AddSchedItemFromSchedObjNode it neither registers the
        /// item with a special object nor returns it.
        /// </summary>
        private void AddSchedItemFromSchedObjNodeTempCache(string ssgId, string camId, string schedId)
        {
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(schedId))
            {
                XmlNode ssgNode = null;
                ssgNode = m_tempMngr.GetSsgConfigNode(m_tempCache, ssgId);
                if (ssgNode != null)
                {
                    XmlNode schedObjNode = ssgNode.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                    if (schedObjNode != null)
                    {
                        schedId = schedObjNode.SelectSingleNode("ID").InnerText;
                        XmlNode recModeNode = schedObjNode.SelectSingleNode("RecordingModes");
                        Brush brushColor = GetColor(recModeNode);
                        string label = GetSchedItemLabel(recModeNode, ssgId);
                        if (brushColor != null && !string.IsNullOrEmpty(label))
                        {
                            XmlNode specialNode = schedObjNode.SelectSingleNode("Special");
                            if (specialNode != null)
                            {
                                int ssgIndex = FindSsgSpecialSched(ssgId);
                                if (ssgIndex != -1)
                                {
                                    XmlNode durationNode = specialNode.SelectSingleNode("descendant::Duration");
                                    if (durationNode != null)
                                    {
                                        // A length of -1 means the duration gave no usable width,
                                        // and the item is skipped.
                                        double width = ComputeSchedItemLength(durationNode.InnerText, 1);
                                        if (width != -1)
                                        {
                                            XmlNode startTimeNode = specialNode.SelectSingleNode("descendant::StartTime");
                                            double x = ComputeSchedItemPosition(0, XmlConvert.ToDateTime(startTimeNode.InnerText, XmlDateTimeSerializationMode.Unspecified), 1);
                                            RecordingScheduleItem recordItem = CreateSchedItem(ssgId, camId, schedId, width, x, brushColor, label, 1);
                                            AddScheduleItem(recordItem, 1);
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
        /// Builds the items for one schedule object, read from the temporary cache when
        /// IsTempSchedules is true and from the live configuration otherwise. A Normal node yields
        /// weekly items through LoadNormalSchedule; a Special node yields one special-day item.
        /// </summary>
        private Collection<RecordingScheduleItem> AddSchedItemFromSchedObjNode(string ssgId, string camId, string schedId)
        {
            Collection<RecordingScheduleItem> schedItemList = new Collection<RecordingScheduleItem>();
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(schedId))
            {
                XmlNode ssgNode = null;
                bool isTempSchedule = IsTempSchedules();
                if (isTempSchedule)
                {
                    ssgNode = m_tempMngr.GetSsgConfigNode(m_tempCache, ssgId);
                }
                else
                {
                    ssgNode = m_configMngr.GetSsgConfigNode(ssgId);
                }
                if (ssgNode != null)
                {
                    XmlNode schedObjNode = ssgNode.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                    if (schedObjNode != null)
                    {
                        schedId = schedObjNode.SelectSingleNode("ID").InnerText;
                        XmlNode recModeNode = schedObjNode.SelectSingleNode("RecordingModes");
                        Brush brushColor = GetColor(recModeNode);
                        string label = GetSchedItemLabel(recModeNode, ssgId);
                        if (brushColor != null && !string.IsNullOrEmpty(label))
                        {
                            XmlNode normalNode = schedObjNode.SelectSingleNode("Normal");
                            if (normalNode != null)
                            {
                                XmlNodeList normalSchedList = schedObjNode.SelectNodes("descendant::WeeklyTimeRange");
                                Collection<RecordingScheduleItem> normalSchedItemList = LoadNormalSchedule(normalSchedList, ssgId, camId, schedId, brushColor, label);
                                foreach (RecordingScheduleItem item in normalSchedItemList)
                                {
                                    schedItemList.Add(item);
                                }
                            }
                            else
                            {
                                XmlNode specialNode = schedObjNode.SelectSingleNode("Special");
                                if (specialNode != null)
                                {
                                    string specialId = specialNode.SelectSingleNode("SpecialDayRef").InnerText;
                                    int ssgIndex = FindSsgSpecialSched(ssgId);
                                    if (ssgIndex != -1)
                                    {
                                        SsgSpecialSched ssgSpecSched = (SsgSpecialSched)m_ssgSpecialList[ssgIndex];
                                        SpecialObject specObj = GetSpecialObject(specialId, ssgSpecSched.SpecialObjectList);
                                        // Outside temp mode, the special day the object refers to
                                        // must exist in this SSG's special list; in temp mode that
                                        // lookup is not required.
                                        if (specObj != null || isTempSchedule)
                                        {
                                            XmlNode durationNode = specialNode.SelectSingleNode("descendant::Duration");
                                            if (durationNode != null)
                                            {
                                                double width = ComputeSchedItemLength(durationNode.InnerText, 1);
                                                if (width != -1)
                                                {
                                                    XmlNode startTimeNode = specialNode.SelectSingleNode("descendant::StartTime");
                                                    double x = ComputeSchedItemPosition(0, XmlConvert.ToDateTime(startTimeNode.InnerText, XmlDateTimeSerializationMode.Unspecified), 1);
                                                    RecordingScheduleItem recordItem = CreateSchedItem(ssgId, camId, schedId, width, x, brushColor, label, 1);
                                                    // The item is registered with its special object
                                                    // only when loaded from the live configuration,
                                                    // since specObj may be null in temp mode.
                                                    if (!isTempSchedule)
                                                    {
                                                        specObj.AddScheduleItemToList(recordItem);
                                                    }
                                                    AddScheduleItem(recordItem, 1);
                                                    schedItemList.Add(recordItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return schedItemList;
        }
        #endregion

        /// <summary>
        /// SelectionChanged also bubbles up from list boxes inside the tabs, so comparing against
        /// the stored tab index lets only real tab switches through.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (controlTabControlRecordingSchedules.SelectedIndex != m_prevTabSelectedIndex)
            {
                // The null checks cover calls that arrive before the special-day list boxes are
                // assigned; entering the special tab reloads any weekly views so they reflect
                // edits made on the weekly tab.
                if (controlListBoxSpecialTypes != null && controlListBoxSpecialDates != null
                    && controlTabControlRecordingSchedules.SelectedIndex == 1)
                {
                    ReloadUseWeeklyOnSpecialDay();
                }
                m_prevTabSelectedIndex = controlTabControlRecordingSchedules.SelectedIndex;
            }
        }

        #region Filter
        /// <summary>
        /// Reapplies permission filtering, and for any tag other than "all tags" stores the key and
        /// attaches tag filters to the weekly camera list and schedule area views.
        /// </summary>
        private void OnNormalTagSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item is later cast to ComboBoxItem, so the combo box is expected to
            // hold ComboBoxItem entries with string content.
            if (m_camCollectionNormal != null && !controlComboBoxCamTagsNormal.Items.IsEmpty && !string.IsNullOrEmpty(controlComboBoxCamTagsNormal.SelectedItem.ToString()))
            {
                string categoryKey = (string)((ComboBoxItem)controlComboBoxCamTagsNormal.SelectedItem).Content;
                FilterListByPermissionNormal();

                if (!categoryKey.Equals(Application.Current.FindResource("stringConstantAllTags").ToString()))
                {
                    m_keyNormal = categoryKey;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByTag);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;

                    m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
                    m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                    m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
                }
            }
        }
        /// <summary>
        /// Detaches the previous special-tab filters before attaching new ones, so only one pair is
        /// active; choosing "all tags" leaves them detached and refilters by SSG instead.
        /// </summary>
        private void OnSpecialTagSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_camCollectionSpecial != null && !controlComboBoxCamTagsSpecial.Items.IsEmpty && !string.IsNullOrEmpty(controlComboBoxCamTagsSpecial.SelectedItem.ToString()))
            {
                string categoryKey = (string)((ComboBoxItem)controlComboBoxCamTagsSpecial.SelectedItem).Content;
                m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;
                if (!categoryKey.Equals(Application.Current.FindResource("stringConstantAllTags").ToString()))
                {
                    m_keySpecial = categoryKey;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByTagSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;

                    m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
                    m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
                }
                else
                {
                    RefreshFilterBySsg();
                }
            }
        }
        #endregion
    }
}
