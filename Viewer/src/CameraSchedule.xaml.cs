/*
 * Shows one camera's strip of recording-schedule blocks, hosted in a grid, and works out whether
 * dragging a block by a horizontal change would run it into a neighbouring block. For a non-zero
 * move, GetImmediateScheduleItems pairs every block of the dragged schedule with its nearest
 * neighbour from RecordingSchedules. GetScheduleItemOfNearestOverlap then keeps the pair with the
 * smallest gap, and HasOverlap tests that pair's edges against the change. A zero change instead
 * checks the block's own span against every other block in the strip. The context menu's Add
 * Schedule item forwards to callbacks added through RegisterForAddSched, and it is enabled by
 * permission only on special strips.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using VCM;

namespace Viewer
{
    public sealed partial class CameraSchedule : Border
    {
        /// <summary>
        /// Edges are rounded to this many decimals before Floor or Ceiling, so a value such as
        /// 99.99999999 counts as 100 and not 99.
        /// </summary>
        private const int PixelDecimalPrecision = 4;
        private string m_ssgId;
        private string m_camId;
        private string m_camName;
        /// <summary>
        /// Exposed through IsClicked; nothing in this class reads it.
        /// </summary>
        private bool m_isClicked = false; //Determines if the item is being clicked
        /// <summary>
        /// Set only by SetAsDummy, which also removes the context menu, so a dummy strip never
        /// offers Add Schedule.
        /// </summary>
        private bool m_isDummy = false; //Generic recording schedule
        private bool m_isSpecial = false;
        private bool m_isUseWeeklySchedChecked = false;

        private DateTime m_startTime;
        private DateTime m_endTime;
        private int m_day;

        public string ssgId
        {
            get
            {
                return m_ssgId;
            }
            set
            {
                m_ssgId = value;
            }
        }
        public string camId
        {
            get
            {
                return m_camId;
            }
            set
            {
                m_camId = value;
            }
        }
        public string camName
        {
            get
            {
                return m_camName;
            }
            set
            {
                m_camName = value;
            }
        }
        public bool IsClicked
        {
            get
            {
                return m_isClicked;
            }
            set
            {
                m_isClicked = value;
            }
        }
        public bool IsDummy
        {
            get
            {
                return m_isDummy;
            }
        }

        public bool IsSpecial
        {
            get
            {
                return m_isSpecial;
            }
            set
            {
                m_isSpecial = value;
            }
        }

        public bool IsUseWeeklySchedChecked
        {
            get
            {
                return m_isUseWeeklySchedChecked;
            }
            set
            {
                m_isUseWeeklySchedChecked = value;
            }
        }

        /// <summary>
        /// Multicast delegate: registering the same callback twice makes it run twice per menu
        /// click.
        /// </summary>
        private ViewerUIUtilities.AddScheduleCallback AddScheduleCallback;

        public CameraSchedule()
        {
            InitializeComponent();
            // A transparent brush, unlike no brush, makes the empty grid hit-testable, so
            // right-clicks anywhere on the strip reach the border's context menu.
            controlGridSched.Background = new SolidColorBrush(Colors.Transparent);
            // Uses the row height from CameraItemSched, so this strip lines up with the camera
            // rows.
            customBorderSched.Height = CameraItemSched.CameraItemHeight;
        }

        /// <summary>
        /// overlapItem is written only when an overlap is found, so the caller's value is left
        /// unchanged on false. Moving right: a block at left 100 with width 50, dragged by +12
        /// toward a neighbour at left 160, gives Ceiling(162) &gt; 160, so it overlaps. Moving
        /// left: a block at left 70, dragged by -15 toward a neighbour spanning 20 to 60, gives 55
        /// &lt; 60, so it overlaps. A non-zero move with no neighbour of a different id returns
        /// false.
        /// </summary>
        public bool HasOverlap(string currentSchedId, double currentLeftMargin, double currentWidth, double horizontalChange, ref RecordingScheduleItem overlapItem, ref RecordingScheduleItem nearestSelectedItem)
        {
            bool hasOverlap = false;
            RecordingScheduleItem nearestScheduleItem = null;
            nearestSelectedItem = GetScheduleItemOfNearestOverlap(currentSchedId, horizontalChange, ref nearestScheduleItem);

            if (nearestSelectedItem != null && nearestScheduleItem != null && !(String.Equals(currentSchedId, nearestScheduleItem.SchedId)))
            {
                if (horizontalChange > 0)
                {
                    if ((Math.Ceiling(nearestSelectedItem.Margin.Left + nearestSelectedItem.Width + horizontalChange) > Math.Ceiling(nearestScheduleItem.Margin.Left)))
                    {
                        overlapItem = nearestScheduleItem;
                        hasOverlap = true;
                    }
                }
                else if (horizontalChange < 0)
                {
                    if ((Math.Ceiling(nearestSelectedItem.Margin.Left + horizontalChange) < Math.Ceiling(nearestScheduleItem.Margin.Left + nearestScheduleItem.Width)))
                    {
                        overlapItem = nearestScheduleItem;
                        hasOverlap = true;
                    }
                }
            }
            else if (horizontalChange == 0)
            {
                // Reached only when there is no movement, for example when a block is first placed
                // or resized in place.
                hasOverlap = HasOverlapAboveOrBelow(currentSchedId, currentLeftMargin, currentWidth);
            }

            return hasOverlap;
        }

        /// <summary>
        /// Returns true as soon as another block has neither its left edge at or after this span's
        /// right edge nor its right edge at or before this span's left edge. A left margin of
        /// exactly 0 is tested the same way as any other left margin.
        /// </summary>
        private bool HasOverlapAboveOrBelow(string currentSchedId, double leftMargin, double width)
        {
            bool isAbove = true;
            bool isBelow = true;

            RecordingScheduleItem schedItem;
            for (int i = 0; i < controlGridSched.Children.Count; i++)
            {
                schedItem = controlGridSched.Children[i] as RecordingScheduleItem;
                if (schedItem != null)
                {
                    // Blocks of the current schedule are skipped, so isAbove and isBelow keep the
                    // result of the last different block they were set from.
                    if (!(String.Equals(schedItem.SchedId, currentSchedId)))
                    {
                        isAbove = Math.Floor(Math.Round(leftMargin + width, PixelDecimalPrecision)) <= Math.Floor(Math.Round(schedItem.Margin.Left, PixelDecimalPrecision));
                        isBelow = Math.Ceiling(Math.Round(leftMargin, PixelDecimalPrecision)) >= Math.Ceiling(Math.Round((schedItem.Margin.Left + schedItem.Width), PixelDecimalPrecision));
                    } 
                    if (isAbove == false && isBelow == false)
                    {
                        return true;
                    }
                }
            }

             return false;
        }

        /// <summary>
        /// Does nothing when no callback is registered.
        /// </summary>
        private void OnAddScheduleItemClick(object sender, RoutedEventArgs e)
        {
            if (AddScheduleCallback != null)
            {
                AddScheduleCallback.Invoke();
            }
        }

        public void RegisterForAddSched(ViewerUIUtilities.AddScheduleCallback callback)
        {
            AddScheduleCallback += callback;
        }

        /// <summary>
        /// Removing a callback that was never added leaves the delegate unchanged.
        /// </summary>
        public void UnregisterForAddSched(ViewerUIUtilities.AddScheduleCallback callback)
        {
            if (AddScheduleCallback != null)
            {
                AddScheduleCallback -= callback;
            }
        }

        public void SetAsDummy()
        {
            m_isDummy = true;
            this.ContextMenu = null;
        }

        /// <summary>
        /// Selects this strip's camera before the menu appears, so an Add Schedule action applies
        /// to this camera and group.
        /// </summary>
        private void OnContextMenuLoaded(object sender, EventArgs e)
        {
            RecordingSchedules.GetInstance().ChangeCameraSelection(m_ssgId, m_camId);

            // On strips that are not special, the item keeps whatever enabled state it had.
            if (m_isSpecial) //If CameraSchedule is for Recording Schedule
            {
                if (!VCM.VCM_ConfigMngr.GetInstance().HasPermission(m_ssgId, VCM_PermissionType.VCM_PermissionScheduleItem))
                {
                    controlMenuItemAddScheduleItem.IsEnabled = false;
                }
                else
                {
                    controlMenuItemAddScheduleItem.IsEnabled = true;
                }
            }

        }

        public void SetSchedInfo(DateTime startTime, DateTime endTime, int day)
        {
            m_startTime = startTime;
            m_endTime = endTime;
            m_day = day;
        }

        /// <summary>
        /// Adds to both lists once for every non-dummy block carrying currentSchedId, so the lists
        /// stay index-aligned: entry i of immediateSchedList is the neighbour found for block i of
        /// schedCheckList. The neighbour is searched on the left or right side of the block's left
        /// margin, depending on the direction, and may be null.
        /// </summary>
        private void GetImmediateScheduleItems(string currentSchedId, ref Collection<RecordingScheduleItem> immediateSchedList, ref Collection<RecordingScheduleItem> schedCheckList, bool isMovementLeft)
        {
            RecordingScheduleItem schedItem = null;
            RecordingSchedules recordingSchedules = RecordingSchedules.GetInstance();
            for (int i = 0; i < controlGridSched.Children.Count; i++)
            {
                schedItem = controlGridSched.Children[i] as RecordingScheduleItem;
                if (schedItem != null)
                {
                    if (String.Equals(currentSchedId, schedItem.SchedId) && !schedItem.IsDummy)
                    {
                        if (isMovementLeft)
                        {
                            immediateSchedList.Add(recordingSchedules.GetNearestLeftSchedule(this, schedItem.Margin.Left));
                        }
                        else
                        {
                            immediateSchedList.Add(recordingSchedules.GetNearestRightSchedule(this, schedItem.Margin.Left));
                        }
                        schedCheckList.Add(schedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Moving right, the gap is the neighbour's left edge minus the block's right edge. Gaps of
        /// 30 and 12 pick index 1. The last block's distance to its MaxRightMargin then competes,
        /// so a value of 8 would pick the last index instead. Moving left, the gap is the block's
        /// left edge minus the neighbour's right edge, and the first block's left margin, its
        /// distance to the strip start, competes. The index stays 0 if nothing beats
        /// Double.MaxValue. Both results are null when no block matched.
        /// </summary>
        private RecordingScheduleItem GetScheduleItemOfNearestOverlap(string currentSchedId, double horizontalChange, ref RecordingScheduleItem nearestScheduleItem)
        {
            Collection<RecordingScheduleItem> schedItemList = new Collection<RecordingScheduleItem>();
            Collection<RecordingScheduleItem> schedCheckList = new Collection<RecordingScheduleItem>();
            double lowestDifference = Double.MaxValue;
            int index = 0;
            double difference;

            if (horizontalChange > 0)
            {
                GetImmediateScheduleItems(currentSchedId, ref schedItemList, ref schedCheckList, false);
                for (int i = 0; i < schedItemList.Count; i++)
                {
                    // Pairs with a missing neighbour, or whose neighbour is the block's own
                    // schedule, are left out of the gap search.
                    if (schedItemList[i] != null && schedCheckList[i] != null && (!String.Equals(schedItemList[i].SchedId, schedCheckList[i].SchedId)))
                    {
                        difference = schedItemList[i].Margin.Left - (schedCheckList[i].Margin.Left + schedCheckList[i].Width);
                        if (difference < lowestDifference)
                        {
                            lowestDifference = difference;
                            index = i;
                        }
                    } 
                }

                int lastIndex = schedCheckList.Count - 1;
                if (lastIndex >= 0 && schedCheckList[lastIndex] != null)
                {
                    difference = schedCheckList[lastIndex].MaxRightMargin - schedCheckList[lastIndex].Margin.Left;
                    if (difference < lowestDifference)
                    {
                        lowestDifference = difference;
                        index = lastIndex;
                    }
                }
            }
            else if (horizontalChange < 0)
            {
                GetImmediateScheduleItems(currentSchedId, ref schedItemList, ref schedCheckList, true);
                for (int i = 0; i < schedItemList.Count; i++)
                {
                    if (schedItemList[i] != null && schedCheckList[i] != null && (!String.Equals(schedItemList[i].SchedId, schedCheckList[i].SchedId)))
                    {
                        difference = schedCheckList[i].Margin.Left - (schedItemList[i].Margin.Left + schedItemList[i].Width);
                        if (difference < lowestDifference)
                        {
                            lowestDifference = difference;
                            index = i;
                        }
                    }
                }
                if (schedCheckList.Count > 0 && schedCheckList[0] != null)
                {
                    difference = schedCheckList[0].Margin.Left;
                    if (difference < lowestDifference)
                    {
                        lowestDifference = difference;
                        index = 0;
                    }
                }
            }

            // A zero horizontalChange fills neither list, so it always ends here with both results
            // null.
            if (schedItemList.Count > 0 && schedCheckList.Count > 0)
            {
                nearestScheduleItem = schedItemList[index];
                return schedCheckList[index];
            }
            else
            {
                nearestScheduleItem = null;
                return null;
            }
        }
    }
}
