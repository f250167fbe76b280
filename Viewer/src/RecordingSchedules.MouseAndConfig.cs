/*
 * Drives the dialog's schedule grid. It handles resizing of the special-schedule timeline,
 * drag-to-create across camera rows, hover highlighting, reading and rewriting schedule XML, and
 * refreshing after configuration or camera-status changes. A drag starts in
 * OnCamSchedLeftButtonDown, which records the start row, the start point and whether the click
 * landed on empty grid. OnCamSchedMouseMove then reads those fields, grows or shrinks the span of
 * rows carrying the provisional bar, and resizes that bar. Tab index 0 always means the normal
 * schedules and 1 the special ones, and most helpers branch on it. Camera-status updates restart a
 * timer per tab, and the timer callbacks marshal the view refresh back onto the dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;


namespace Viewer
{
    public sealed partial class RecordingSchedules : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        //=============================[ Events ]===========================//
        private void OnScrHeaderSpecialSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any failure while recomputing the slider range is caught here, so a resize never
            // escapes this handler.
            try
            {
                // The width test below skips the recalculation until the header has been given a
                // positive width.
                if (controlGridHeaderSpecial != null)
                {
                    if (controlGridHeaderSpecial.Width > 0)
                    {
                        // The tick index is saved before the ticks are rebuilt, so the slider can
                        // be put back on the same tick position once Minimum and Maximum change.
                        // The value is rounded to 4 decimals so that it can match a stored tick.
                        int currentTickIndex = controlSliderSpecial.Ticks.IndexOf(Math.Round(controlSliderSpecial.Value, 4));

                        // The header takes the new viewport width, and every value below is
                        // derived from that width.
                        controlGridHeaderSpecial.Width = e.NewSize.Width;

                        // The zoom level comes from the width alone, by comparing it with
                        // ascending pixel-per-day limits.
                        int zoomLevel = GetSpecialZoomLevel(controlGridHeaderSpecial.Width);

                        // Retrieve the minutes tick corresponding to the zoom level
                        int minutesInTick = GetMinutesPerTick(zoomLevel);
                        // Retrieve the number of pixel per minutes
                        var pixelsPerMinute = controlGridHeaderSpecial.Width / 24 / 60;
                        // Compute the number of pixels per tick to obtain a
                        // fixed amount of minute per tick based on the zoom
                        // level.
                        var curPixelsPerTick = pixelsPerMinute * minutesInTick;
                        // Each zoom level bases Minimum on the marker of the level below and adds
                        // how far the current pixels-per-tick sits from a fixed base. For example,
                        // a width of 1440 gives 1440/24/60 = 1 pixel per minute, so 30 minutes per
                        // tick would give 30 pixels per tick.
                        switch (zoomLevel)
                        {
                            // Level 1 has no lower marker, so Minimum is the absolute distance
                            // from the level-1 base.
                            case 1:                                
                                controlSliderSpecial.Minimum = Math.Abs(curPixelsPerTick - Zoom1MinimumPixelPerTick);
                                break;
                            case 2:
                                controlSliderSpecial.Minimum = ZoomLevel1Marker + (curPixelsPerTick - 19.975);
                                break;
                            case 3:
                                controlSliderSpecial.Minimum = ZoomLevel2Marker + (curPixelsPerTick - 19.975);
                                break;
                            case 4:
                                controlSliderSpecial.Minimum = ZoomLevel3Marker + (curPixelsPerTick - Zoom4MinimumPixelPerTick);
                                break;
                            default:
                                controlSliderSpecial.Minimum = ZoomLevel4Marker + (curPixelsPerTick - 19.975);
                                break;
                        }

                        // WPF coerces Value down when Maximum drops below it. Maximum is therefore
                        // only reset to the cap while the current value already fits under it.
                        if (controlSliderSpecial.Value <= RecordingSchedules.MaxPixelPerTick)
                        {
                            controlSliderSpecial.Maximum = RecordingSchedules.MaxPixelPerTick;
                        }
                        // The ticks are rebuilt for the new range, and the slider returns to the
                        // saved index. The grid is redrawn at the new scale afterwards.
                        ViewerUIUtilities.InitializeSliderTicks(controlSliderSpecial, 8);
                        controlSliderSpecial.Value = controlSliderSpecial.Ticks[currentTickIndex];
                        RefreshSpecialScheduleUI();
                    }
                }                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the first level whose limit the width does not exceed. The limits are inclusive,
        /// so a width exactly equal to SpecialZoom1MaxPixelPerDay gives 1, and anything above the
        /// fourth limit gives 5.
        /// </summary>
        private int GetSpecialZoomLevel(double width)
        {
            if (width <= SpecialZoom1MaxPixelPerDay)
            {        
                return 1;
            }
            else if (width <= SpecialZoom2MaxPixelPerDay)
            {
                return 2;
            }
            else if (width <= SpecialZoom3MaxPixelPerDay)
            {
                return 3;
            }
            else if (width <= SpecialZoom4MaxPixelPerDay)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }
        /// <summary>
        /// Only stores the flag in m_closeType.
        /// </summary>
        private void CloseType(bool close)
        {
            m_closeType = close;
        }
        /// <summary>
        /// The sender is either a ListBoxItem wrapping a CameraSchedule or the CameraSchedule
        /// itself. While m_isSearching is set, the click is ignored entirely.
        /// </summary>
        private void OnCamSchedLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_isSearching)
            {
            }
            else
            {
                CameraSchedule camSchedNormal = null;
                if (sender is System.Windows.Controls.ListBoxItem)
                {
                    ListBoxItem item = sender as ListBoxItem;
                    if (item != null)
                    {
                        camSchedNormal = item.Content as CameraSchedule;
                    }
                }
                else
                {
                    camSchedNormal = sender as CameraSchedule;
                }

                if (camSchedNormal != null)
                {
                    // Hit-tests the row's schedule grid at the pointer to see whether an existing
                    // schedule item lies under the click.
                    RecordingScheduleItem itemClicked = camSchedNormal.controlGridSched.InputHitTest(e.GetPosition(camSchedNormal.controlGridSched)) as RecordingScheduleItem;
                    if (itemClicked != null)
                    {
                        // A dummy item cancels any drag. Setting m_dragStartCamIndex to -1 makes
                        // OnCamSchedMouseMove do nothing until the next press.
                        if (itemClicked.IsDummy)
                        {
                            m_dragStartCamIndex = -1;
                            m_isClickedOnGrid = false;                            
                            return;
                        }
                        
                        Point pos = e.GetPosition(itemClicked);                                                
                        // Only clicks more than one pixel inside both edges prepare a move. A
                        // click on the outer pixel skips the snapshot but still counts as a click
                        // on an item.
                        if (pos.X > 1 && pos.X < (itemClicked.Width-1))
                        {
                            m_schedItemForDragging = itemClicked;
                            // Every item of the same SSG and schedule ID on this row (for example
                            // one per weekday) stores its current left position and width, so a
                            // later drag can be measured against them.
                            Collection<RecordingScheduleItem> schedItems = GetScheduleItems(m_schedItemForDragging.SsgId, 
                                                                                            m_schedItemForDragging.SchedId, 
                                                                                            camSchedNormal, true);
                            for (int j = 0; j < schedItems.Count; j++)
                            {
                                if (!schedItems[j].IsDummy)
                                {
                                    schedItems[j].PosBeforeVerticalDrag = schedItems[j].Margin.Left;
                                    schedItems[j].WidthBeforeHorizontalDrag = schedItems[j].Width;                                    
                                }
                            }
                        }                        
                        // Clicking an existing item never starts a new drag-created schedule.
                        m_isClickedOnGrid = false;
                    }
                    else
                    {
                        // A click on empty grid starts a new schedule. Selection is cleared,
                        // overlap tracking is reset, and the span becomes this single row. A
                        // zero-width provisional bar is placed at the click X, clamped to 0.
                        DeselectAll(controlTabControlRecordingSchedules.SelectedIndex);
                        m_isClickedOnGrid = true;
                        m_hasMultipleSchedOverlap = false;
                        m_cameraIdx = 0;
                        m_validCamList = new Collection<int>();
                        m_dragCurStartCamIndex = GetCameraIndex(camSchedNormal);
                        m_dragCurEndCamIndex = m_dragCurStartCamIndex;
                        m_dragStartPoint = e.GetPosition(camSchedNormal);
                        if (m_dragStartPoint.X < 0)
                        {
                            m_dragStartPoint.X = 0;
                        }
                        AddDragSchedule(camSchedNormal, 0, m_dragStartPoint.X);
                    }
                    // Both paths record the start row and the row object. The move handler
                    // measures positions against this row.
                    m_dragStartCamIndex = GetCameraIndex(camSchedNormal);
                    m_dragCurCamIndex = m_dragStartCamIndex;
                    m_dragStartCamSched = camSchedNormal;
                }
            }
        }
        /// <summary>
        /// Only ListBoxItem senders are handled. The vertical cursor line and hover background
        /// update on every move, whether or not a button is pressed.
        /// </summary>
        private void OnCamSchedMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                CameraSchedule camSchedNormal = item.Content as CameraSchedule;
                UpdateVerticalFeedback(camSchedNormal, e);
                SetMouseOverCamSchedBG(camSchedNormal, controlTabControlRecordingSchedules.SelectedIndex);
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    try
                    {
                        // A start index of -1 means no valid press started this drag.
                        if (camSchedNormal != null && m_dragStartCamIndex != -1)
                        {
                            // Positions are taken relative to the starting row, so a negative Y is
                            // above it and a Y beyond its height is below it.
                            Point dragCurPos = e.GetPosition(m_dragStartCamSched);                            
                            if (m_isClickedOnGrid)
                            {
                                // Capturing the mouse on the starting row keeps move events
                                // arriving while the pointer crosses other rows or leaves the
                                // list.
                                e.MouseDevice.Capture(m_dragStartCamSched);
                                int dragCurStartCamIndex = m_dragStartCamIndex;
                                int dragCurEndCamIndex = m_dragStartCamIndex;
                                // Both ref values start at the start row, and the helper widens
                                // one of them from the vertical offset.
                                GetDragStartEndCamIndex(dragCurPos, camSchedNormal.customBorderSched.Height, ref dragCurStartCamIndex, ref dragCurEndCamIndex);
                                // Only rows that newly enter or leave the span are touched. For
                                // example, moving the top from row 5 to row 3 adds bars to rows 4
                                // and 3.
                                if (dragCurStartCamIndex < m_dragCurStartCamIndex)
                                {
                                    // When an overlap has been flagged and no row is recorded yet
                                    // (0), the row just inside the new top is recorded.
                                    if (m_hasMultipleSchedOverlap && m_cameraIdx == 0)
                                    {
                                        m_cameraIdx = dragCurStartCamIndex + 1;
                                    }

                                    for (int i = m_dragCurStartCamIndex - 1; i >= dragCurStartCamIndex; i--)
                                    {
                                        CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, i);
                                        if (camSched != null)
                                        {
                                            AddDragScheduleToCamSched(camSched);
                                        }
                                    }
                                }
                                else if (dragCurStartCamIndex > m_dragCurStartCamIndex)
                                {
                                    // Once the top moves past the recorded row, the overlap flag
                                    // is cleared.
                                    if (dragCurStartCamIndex > m_cameraIdx)
                                    {
                                        m_hasMultipleSchedOverlap = false;
                                    }
                                                                        
                                    // The top moved down, so the rows between the old and new top
                                    // lose their bars. For example, going from 4 to 6 removes rows
                                    // 5 and 4.
                                    for (int i = dragCurStartCamIndex - 1; i >= m_dragCurStartCamIndex; i--)
                                    {
                                        CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, i);
                                        if (camSched != null)
                                        {
                                            RemoveDragSchedule(camSched);
                                        }
                                    }
                                }
                                // The same bookkeeping applies to the bottom edge. Shrinking from
                                // 8 to 6 removes the bars on rows 7 and 8.
                                if (dragCurEndCamIndex < m_dragCurEndCamIndex)
                                {
                                    if (dragCurEndCamIndex < m_cameraIdx)
                                    {
                                        m_hasMultipleSchedOverlap = false;
                                    }
                                    
                                    for (int i = dragCurEndCamIndex + 1; i <= m_dragCurEndCamIndex; i++)
                                    {
                                        CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, i);
                                        if (camSched != null)
                                        {
                                            RemoveDragSchedule(camSched);
                                        }
                                    }
                                }
                                else if (dragCurEndCamIndex > m_dragCurEndCamIndex)
                                {
                                    // While the flag is set and no row is recorded, the row just
                                    // inside the new bottom is recorded.
                                    if (m_hasMultipleSchedOverlap && m_cameraIdx == 0)
                                    {
                                        m_cameraIdx = dragCurEndCamIndex - 1;
                                    }
                                    
                                    // Growing the bottom from 6 to 8 adds the bar to rows 7 and 8.
                                    for (int i = m_dragCurEndCamIndex + 1; i <= dragCurEndCamIndex; i++)
                                    {
                                        CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, i);
                                        if (camSched != null)
                                        {
                                            AddDragScheduleToCamSched(camSched);
                                        }
                                    }                                                                   
                                }
                                
                                // Width and start are in pixels. If the pointer X equals the start
                                // X, the width stays 0 and the start is unchanged.
                                double width = 0;
                                double startTime = m_dragStartPoint.X;
                                if (dragCurPos.X > m_dragStartPoint.X)
                                {                                    
                                    // Dragging right clamps the end to the row width, then caps
                                    // the width at the tab's maximum item width.
                                    if (dragCurPos.X > m_dragStartCamSched.ActualWidth)
                                    {
                                        dragCurPos.X = m_dragStartCamSched.ActualWidth;
                                    }
                                    width = dragCurPos.X - m_dragStartPoint.X;
                                    width = CheckMaxSchedItemWidthForDrag(width);
                                }
                                else if (dragCurPos.X < m_dragStartPoint.X)
                                {                                    
                                    // Dragging left clamps at 0 and caps the width, then moves the
                                    // start so the right edge stays at the press point. For
                                    // example, a start of 200, a pointer at 50 and a max of 100
                                    // give a width of 150, capped to 100, and a start of 100.
                                    if (dragCurPos.X < 0)
                                    {
                                        dragCurPos.X = 0;
                                    }

                                    width = m_dragStartPoint.X - dragCurPos.X;
                                    width = CheckMaxSchedItemWidthForDrag(width);
                                    startTime = m_dragStartPoint.X - width;                                    
                                }
                                // Every row in the new span gets the same width and start. The
                                // span is then stored as the baseline for the next move.
                                ResizeDragSchedule(dragCurStartCamIndex, dragCurEndCamIndex, width, startTime);
                                m_dragCurStartCamIndex = dragCurStartCamIndex;
                                m_dragCurEndCamIndex = dragCurEndCamIndex;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // With no button pressed, only the hover highlight is maintained.
                    SetMouseOverCamSchedBG(camSchedNormal, controlTabControlRecordingSchedules.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Shows the vertical time line. An overridden cursor is reset to the arrow unless the
        /// pointer is directly over a Rectangle or a RecordingScheduleItem, which keep their own
        /// cursor.
        /// </summary>
        private void OnCamSchedMouseEnter(object sender, MouseEventArgs e)
        {
            SetVerticalFeedbackVisibility(Visibility.Visible);
            if (Mouse.DirectlyOver != null && Mouse.OverrideCursor != null)
            {
                if (Mouse.DirectlyOver.GetType() != typeof(Rectangle) && Mouse.DirectlyOver.GetType() != typeof(RecordingScheduleItem))
                {
                    Mouse.OverrideCursor = null;
                    Mouse.SetCursor(Cursors.Arrow);
                }
            }
        }

        private void OnCamItemMouseEnter(object sender, MouseEventArgs e)
        {
            UpdateCamItemBG(sender, true);
        }

        private void OnCamItemMouseLeave(object sender, MouseEventArgs e)
        {
            UpdateCamItemBG(sender, false);
        }

        /// <summary>
        /// The camera name list and the schedule list are parallel. The camera item's index in the
        /// camera list selects the schedule row at the same index in the tab's schedule list. Tabs
        /// other than 0 and 1 leave camNormal null, so nothing changes.
        /// </summary>
        private void UpdateCamItemBG(object sender, bool isSetBackground)
        {
            ListBoxItem camNormalItem = sender as ListBoxItem;
            if (camNormalItem != null)
            {
                CameraSchedule camNormal = null;
                int camIndex = 0;
                int tabIndex = controlTabControlRecordingSchedules.SelectedIndex;
                if (tabIndex == 0)
                {
                    camIndex = controlListBoxCamerasNormal.Items.IndexOf(camNormalItem.Content);
                    if (camIndex != -1 && controlListBoxSchedNormal.Items.Count > camIndex)
                    {
                        camNormal = controlListBoxSchedNormal.Items[camIndex] as CameraSchedule;
                    }                    
                }
                else if (tabIndex == 1)
                {
                    camIndex = controlListBoxCamerasSpecial.Items.IndexOf(camNormalItem.Content);
                    if (camIndex != -1 && controlListBoxSchedSpecial.Items.Count > camIndex)
                    {
                        camNormal = controlListBoxSchedSpecial.Items[camIndex] as CameraSchedule;
                    }
                }

                if (camNormal != null)
                {
                    // A selected item always shows the system highlight brush on both lists,
                    // whether the pointer entered or left.
                    if (!camNormalItem.IsSelected)
                    {
                        if (isSetBackground)
                        {
                            camNormalItem.Background = (Brush)(Application.Current.FindResource("SchedAreaIsMouseOverBkgd"));                            
                            camNormal.Background = (Brush)(Application.Current.FindResource("SchedAreaIsMouseOverBkgd"));
                        }
                        else
                        {
                            // On leave, restoring an unselected row's background is left to
                            // RemoveCamSchedBackground, which gets the row index.
                            RemoveCamSchedBackground(camNormalItem, camIndex, camNormal);
                        }
                    }
                    else
                    {
                        camNormalItem.Background = SystemColors.HighlightBrush;
                        camNormal.Background = SystemColors.HighlightBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the time line, and passing null clears the hover background of whichever row had
        /// it.
        /// </summary>
        private void OnCamSchedMouseLeave(object sender, MouseEventArgs e)
        {
            SetVerticalFeedbackVisibility(Visibility.Collapsed);
            SetMouseOverCamSchedBG(null, controlTabControlRecordingSchedules.SelectedIndex);
        }

        /// <summary>
        /// When this callback is fired, we will need to give user the
        /// chance to save their changes.
        /// </summary>
        private void UpdateRecordingScheduleDialog(string ssgId, string camId, VCM.VCM_UpdateType type)
        {
            // Only a saved configuration resets the group combo box to its first entry, and only
            // when it has entries.
            if (type.Equals(VCM.VCM_UpdateType.UPDATE_CONFIG_SAVED))
            {
                if (controlComboBoxSsgName.Items.Count > 0)
                {
                    controlComboBoxSsgName.SelectedIndex = 0;                    
                }
            }

            // Button states are refreshed for the current tab on every update type.
            SetButtons(controlTabControlRecordingSchedules.SelectedIndex);            
        }

        /// <summary>
        /// Moves the tab's vertical line to the pointer X within the row, keeping Y at 0. The
        /// line's height is stretched to the whole schedule area so it spans every camera row.
        /// </summary>
        private void UpdateVerticalFeedback(CameraSchedule camSched, MouseEventArgs e)
        {
            Point curPos = new Point();
            curPos = e.GetPosition(camSched);
            double curPosY = 0;            
            double curPosX = curPos.X;            
            if (controlTabControlRecordingSchedules.SelectedIndex == 0) //normal
            {
                controlRectangleNormal.RenderTransform = new TranslateTransform(curPosX, curPosY);
                controlRectangleNormal.Height = controlGridSchedAreaNormal.ActualHeight;                
            }
            else
            {
                controlRectangleSpecial.RenderTransform = new TranslateTransform(curPosX, curPosY);
                controlRectangleSpecial.Height = controlGridSchedAreaSpecial.ActualHeight;
            }           
        }

        /// <summary>
        /// Copies the provisional bar from the starting row, found by CustomScheduleId, onto
        /// another row with the same width and left margin. Only the first match is used, and
        /// nothing is added if the starting row has no such bar.
        /// </summary>
        private void AddDragScheduleToCamSched(CameraSchedule camSchedDrag)
        {
            if (m_dragStartCamSched != null)
            {
                try
                {
                    for (int i = 0; i < m_dragStartCamSched.controlGridSched.Children.Count; i++)
                    {
                        RecordingScheduleItem item = m_dragStartCamSched.controlGridSched.Children[i] as RecordingScheduleItem;
                        if (item != null)
                        {
                            if (item.SchedId == CustomScheduleId)
                            {
                                AddDragSchedule(camSchedDrag, item.Width, item.Margin.Left);                                
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Caps a dragged width at the current tab's maximum. For example, 500 with a maximum of
        /// 480 returns 480, and anything at or below the maximum is returned unchanged.
        /// </summary>
        private double CheckMaxSchedItemWidthForDrag(double curWidth)
        {
            double width = curWidth;            
            double maxWidth = 0;
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                maxWidth = m_NormalMaxSchedItemWidth;
            }
            else
            {
                maxWidth = m_SpecialMaxSchedItemWidth;
            }

            if (curWidth > maxWidth)
            {
                width = maxWidth;
            }

            return width;
        }

        /// <summary>
        /// Reports the special area's horizontal scroll offset and viewport width through the ref
        /// parameters.
        /// </summary>
        public void GetSchedAreaSpecialOffsetAndWidth(ref Double offset, ref Double width)
        {
            offset = controlScrollViewerSchedAreaSpecial.HorizontalOffset;
            width = controlScrollViewerSchedAreaSpecial.ActualWidth;
        }
        /// <summary>
        /// Looks only in the temporary cache. The result is null when there is no cache, the cache
        /// has no root element, or no schedule with these IDs exists.
        /// </summary>
        public XmlNode GetTemporarySchedule(string ssgId, string schedId)
        {
            XmlNode scheduleObj = null;
            if (m_tempCache != null)
            {
                XmlElement root = m_tempCache.DocumentElement;
                if (root != null)
                {
                    scheduleObj = GetScheduleObjectFromRoot(root, ssgId, schedId, false);
                }
            }

            return scheduleObj;
        }

        /// <summary>
        /// Always searches the saved configuration root (m_root), whatever the temporary-schedule
        /// state. The camera is searched only beneath the parent of the matching storage server
        /// group object, so a camera ID from another group is not found. The result is null when
        /// either lookup fails or anything throws.
        /// </summary>
        private XmlNode GetCameraObjectNodeFromConfigDOM(string ssgId, string camId)
        {
            XmlNode camNode = null;
            XmlElement root = null;
            try
            {
                root = m_root;

                //Get SSG object
                string ssgObjQuery = "descendant::StorageServerGroupObject[ID='" + ssgId + "']";
                XmlNode ssgNode = root.SelectSingleNode(ssgObjQuery);

                if (ssgNode != null)
                {
                    XmlNode ssgConfigNode = ssgNode.ParentNode;
                    if (ssgConfigNode != null)
                    {
                        string camNodeQuery = "descendant::CameraObject[ID='" + camId + "']";
                        camNode = ssgConfigNode.SelectSingleNode(camNodeQuery);
                    }
                }
            }
            catch
            {
            }
            return camNode;
        }

        /// <summary>
        /// Same lookup as GetCameraObjectNodeFromConfigDOM, except the root is the temporary
        /// cache's document element when IsTempSchedules() is true.
        /// </summary>
        private XmlNode GetCameraObjectNode(string ssgId, string camId)
        {
            XmlNode camNode = null;
            XmlElement root = null;
            try
            {
                if (IsTempSchedules())
                {
                    root = m_tempCache.DocumentElement;
                }
                else
                {
                    root = m_root;
                }
                //Get SSG object
                string ssgObjQuery = "descendant::StorageServerGroupObject[ID='" + ssgId + "']";
                XmlNode ssgNode = root.SelectSingleNode(ssgObjQuery);

                if (ssgNode != null)
                {
                    XmlNode ssgConfigNode = ssgNode.ParentNode;
                    if (ssgConfigNode != null)
                    {
                        string camNodeQuery = "descendant::CameraObject[ID='" + camId + "']";
                        camNode = ssgConfigNode.SelectSingleNode(camNodeQuery);
                    }
                }
            }
            catch
            {
            }
            return camNode;
        }

        //This method is used to determine overlap of the
        //schedule in a selective manner. That means, it will
        //only check for overlap of schedules of the same type (normal or special)
        //and bail out if it doesn't find a valid node to examine
        //
        //nodeSched: the schedule to check for overlap
        private bool CheckForScheduleNodeOverlap(XmlNode camNode, XmlNode nodeSched, bool isIgnoreSelf)
        {
            // Returns true when no overlap is found and false after showing the overlap message.
            // It also returns false for a null node or any exception. With isIgnoreSelf, the
            // node's own ID is passed on so it is not compared against itself; otherwise an empty
            // ID is passed.
            if (nodeSched != null)
            {
                DateTime schedStartTime = new DateTime();
                DateTime schedEndTime = new DateTime();
                try
                {
                    string schedIdTemp = String.Empty;
                    if (isIgnoreSelf)
                    {
                        schedIdTemp = nodeSched.SelectSingleNode("ID").InnerText;
                    }
                    // A node without a Normal child on the normal tab falls through to the final
                    // return true, so schedules of the other type pass unchecked.
                    if (controlTabControlRecordingSchedules.SelectedIndex == 0 && nodeSched.SelectSingleNode("Normal") != null)
                    {
                        XmlNodeList normalInfoList = nodeSched.SelectNodes("Normal/WeeklyTimeRange");
                        // Start time and duration come from the first WeeklyTimeRange only. The
                        // date is reset to 0001-01-01 so that only the time of day is compared.
                        // For example, 22:00 with PT4H ends at 02:00 on 0001-01-02.
                        string startTime = normalInfoList[0].SelectSingleNode("StartDayOfWeekTime/StartTime").InnerXml;
                        schedStartTime = XmlConvert.ToDateTime(startTime, XmlDateTimeSerializationMode.Unspecified);
                        schedStartTime = new DateTime(1, 1, 1, schedStartTime.Hour, schedStartTime.Minute, schedStartTime.Second);
                        XmlNode durationNode = normalInfoList[0].SelectSingleNode("Duration");
                        // Without a Duration node, the end time keeps DateTime's default value.
                        if (durationNode != null)
                        {
                            TimeSpan schedLength = XmlConvert.ToTimeSpan(durationNode.InnerXml);
                            schedEndTime = schedStartTime.Add(schedLength);
                        }

                        // now need to get day of week. we will check overlap for each day of week
                        foreach (XmlNode nodeSchedInfo in normalInfoList)
                        {
                            // Each weekly range is checked against its own day of the week using
                            // the shared start and end. The first overlap stops the loop.
                            string dayOfWeekString = nodeSchedInfo.SelectSingleNode("StartDayOfWeekTime/DayOfWeek").InnerXml;
                            if (CheckForOverlap(camNode, 0, schedStartTime, schedEndTime, ScheduleValueConverters.GetDayOfWeek(dayOfWeekString), schedIdTemp))
                            {
                                MessageBox.Show((string)Application.Current.FindResource("MsgScheduleOverlap"),
                                        (string)Application.Current.FindResource("MsgProductName"),
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                        return true;
                    }
                    else if (controlTabControlRecordingSchedules.SelectedIndex == 1) //Special
                    {
                        XmlNode specialDurationNode = nodeSched.SelectSingleNode("descendant::Duration");
                        if (specialDurationNode != null)
                        {
                            // A computed length of -1 skips the special overlap check, and the
                            // method returns true.
                            double schedLength = ComputeSchedItemLength(specialDurationNode.InnerText, 1);
                            if (schedLength != -1)
                            {
                                XmlNode startTimeNode = nodeSched.SelectSingleNode("descendant::StartTime");
                                string startTime = startTimeNode.InnerXml;
                                schedStartTime = XmlConvert.ToDateTime(startTime, XmlDateTimeSerializationMode.Unspecified);
                                schedStartTime = new DateTime(1, 1, 1, schedStartTime.Hour, schedStartTime.Minute, schedStartTime.Second);
                                TimeSpan schedLen = XmlConvert.ToTimeSpan(specialDurationNode.InnerXml);
                                schedEndTime = schedStartTime.Add(schedLen);
                                // Special schedules are compared with type 1 and day 0, so the day
                                // of the week plays no part.
                                if (CheckForOverlap(camNode, 1, schedStartTime, schedEndTime, 0, schedIdTemp))
                                {
                                    MessageBox.Show((string)Application.Current.FindResource("MsgScheduleOverlap"),
                                                (string)Application.Current.FindResource("MsgProductName"),
                                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                }
                catch
                {
                }
            }
            return false;
        }

       
        /// <summary>
        /// Rewrites the node's time data in place from the pixel geometry of the items and returns
        /// the same node. It returns null for null input, for a node with neither Normal nor
        /// Special, or on an exception.
        /// </summary>
        private XmlNode GetUpdatedSheduleNodeTimeInfo(XmlNode scheduleObject, RecordingScheduleItem item, CameraSchedule camSched)
        {
            if (scheduleObject != null && item != null)
            {
                try
                {
                    XmlNode normalNode = scheduleObject.SelectSingleNode("Normal");
                    if (normalNode != null)
                    {
                        // One duration, taken from the given item's width, is shared by every
                        // weekly range written below.
                        string duration = ConvertDuration(item.Width, 0);
                        string startTimeString = String.Empty;
                        string endTimeString = String.Empty;

                        if (camSched != null)
                        {
                            // Each item of this schedule on the row becomes one WeeklyTimeRange
                            // built from its left margin. Items whose start or end string comes
                            // back empty are skipped.
                            Collection<RecordingScheduleItem> schedItems = GetScheduleItems(item.SsgId, item.SchedId, camSched, false);
                            Collection<XmlNode> weeklyTimeRangeNodeCollection = new Collection<XmlNode>();
                            foreach (RecordingScheduleItem schedItem in schedItems)
                            {
                                ConvertPixelsToTime(schedItem.Margin.Left, ref startTimeString, ref endTimeString, 0);
                                if ((!String.IsNullOrEmpty(startTimeString)) && (!String.IsNullOrEmpty(endTimeString)))
                                {
                                    //Create WeeklyTimeRange node
                                    XmlNode weeklyTimeRangeNode = CreateWeeklyTimeRangeNode(startTimeString, endTimeString, duration);
                                    if (weeklyTimeRangeNode != null)
                                    {
                                        weeklyTimeRangeNodeCollection.Add(weeklyTimeRangeNode);
                                    }
                                }
                            }

                            XmlNode scheduleObjNormal = scheduleObject.SelectSingleNode("Normal");
                            if (scheduleObjNormal != null)
                            {
                                string addXML = string.Empty;
                                for (int i = 0; i < weeklyTimeRangeNodeCollection.Count; ++i)
                                {
                                    // Only the inner XML of each built node is copied into a fresh
                                    // WeeklyTimeRange element.
                                    addXML += "<WeeklyTimeRange>" + weeklyTimeRangeNodeCollection[i].InnerXml + "</WeeklyTimeRange>";
                                }

                                // Replacing InnerXml drops every previous weekly range, so the
                                // Normal node then holds exactly the items collected above. If
                                // camSched is null, this step never runs and the node comes back
                                // unchanged.
                                scheduleObjNormal.InnerXml = addXML;
                            }
                        }

                        return scheduleObject;
                    }
                    else
                    {
                        XmlNode specialNode = scheduleObject.SelectSingleNode("Special");
                        if (specialNode != null)
                        {
                            // Special schedules keep their single SpecialTimeRange. Only StartTime
                            // and Duration are overwritten, and each only if it is present.
                            XmlNode timeRangeNode = specialNode.SelectSingleNode("SpecialTimeRange");
                            if (timeRangeNode != null)
                            {
                                XmlNode startTimeNode = timeRangeNode.SelectSingleNode("StartTime");
                                if (startTimeNode != null)
                                {
                                    startTimeNode.InnerText = ConvertPixelsToTime(item.Margin.Left, 1);
                                }
                                XmlNode timeDurationNode = timeRangeNode.SelectSingleNode("Duration");
                                if (timeDurationNode != null)
                                {
                                    timeDurationNode.InnerText = ConvertDuration(item.Width, 1);
                                }
                            }
                            return scheduleObject;
                        }
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the pointer's vertical offset from the start row into a row span, rounding any
        /// partial row up to a whole row. Within 0..height both refs keep their incoming values.
        /// </summary>
        private void GetDragStartEndCamIndex(Point dragCurPos, double camSchedHeight, ref int dragCurStartCamIndex, ref int dragCurEndCamIndex)
        {
            if (dragCurPos.Y < 0)
            {

                // Above the row: with a row height of 30 and Y = -45, 45/30 truncates to 1 and the
                // remainder adds 1, so the top moves two rows up, clamped at index 0.
                int camCount = (int)(-dragCurPos.Y / camSchedHeight);
                if ((-dragCurPos.Y % camSchedHeight) != 0)
                {
                    camCount++;
                }
                dragCurStartCamIndex = m_dragStartCamIndex - camCount;
                if (dragCurStartCamIndex < 0)
                {
                    dragCurStartCamIndex = 0;
                }
                dragCurEndCamIndex = m_dragStartCamIndex;
            }
            else if (dragCurPos.Y > camSchedHeight)
            {
                // Below the row, the distance past the row's own bottom is counted. With Y = 75
                // and a height of 30, 45 gives 1 plus the remainder, so two rows down.
                double camHeight = dragCurPos.Y - camSchedHeight;
                int camCount = (int)(camHeight / camSchedHeight);
                if ((camHeight % camSchedHeight) != 0)
                {
                    camCount++;
                }
                dragCurEndCamIndex = m_dragStartCamIndex + camCount;

                int maxCameraIndex = 0;
                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    maxCameraIndex = controlListBoxSchedNormal.Items.Count - 1;
                }
                else
                {
                    maxCameraIndex = controlListBoxSchedSpecial.Items.Count - 1;
                }
                // The bottom is clamped to the last index of the current tab's schedule list.
                if (dragCurEndCamIndex > maxCameraIndex)
                {
                    dragCurEndCamIndex = maxCameraIndex;
                }
                dragCurStartCamIndex = m_dragStartCamIndex;
            }
        }

        private void UpdateForConfig(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            // Only configuration save, reset, new, delete and options-changed updates trigger the
            // rebuild. Other update types are ignored.
            if (type == VCM.VCM_UpdateType.UPDATE_CONFIG_SAVED ||
                type == VCM.VCM_UpdateType.UPDATE_CONFIG_RESET ||
                type == VCM.VCM_UpdateType.UPDATE_CONFIG_NEW ||
                type == VCM.VCM_UpdateType.UPDATE_CONFIG_DELETED ||
                type == VCM.VCM_UpdateType.UPDATE_OPTIONS_CHANGED)
            {
                // Reruns the dialog's content-rendered handler with null arguments to rebuild its
                // contents.
                OnRecordingSchedulesContentRendered(null, null);

                //Update camera filter list if necessary
                if (String.Compare(m_categoryNormal, controlMenuItemCameraModel001.Header.ToString()) == 0 &&
                    type != VCM.VCM_UpdateType.UPDATE_OPTIONS_CHANGED)
                {
                    UpdateCameraModelsNormal();
                }

                //Update camera filter list if necessary   
                if (String.Compare(m_categorySpecial, controlMenuItemCameraModel002.Header.ToString()) == 0)
                {
                    if (type != VCM.VCM_UpdateType.UPDATE_OPTIONS_CHANGED)
                    {
                        UpdateCameraModelsSpecial();
                    }

                    // On the special tab, a non-"all" selection adds its filter handler back to
                    // the special camera collection after the rebuild.
                    string itemContent = (string)((ComboBoxItem)controlComboBoxCamModelSpecial.SelectedItem).Content;
                    if (!itemContent.Equals((string)(Application.Current.FindResource("MsgAllCameraModels"))))
                    {
                        m_filterHandlerSpecial = new FilterEventHandler(FilterListByModelSpecial);
                        m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    }
                }

                //Update camera filter list if necessary
                if (String.Compare(m_categoryNormal, controlMenuItemTag001.Header.ToString()) == 0)
                {
                    CreateTagItemsInNormal();
                }

                if (String.Compare(m_categorySpecial, controlMenuItemTag002.Header.ToString()) == 0)
                {
                    CreateTagItemsInSpecial();

                    string itemContent = (string)((ComboBoxItem)controlComboBoxCamTagsSpecial.SelectedItem).Content;
                    if (!itemContent.Equals(Application.Current.FindResource("stringConstantAllTags")))
                    {
                        m_filterHandlerSpecial = new FilterEventHandler(FilterListByTagSpecial);
                        m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    }
                }

                if (String.Compare(m_categorySpecial, controlMenuItemCameraStatus002.Header.ToString()) == 0)
                {
                    string itemContent = (string)((ComboBoxItem)controlComboBoxCamStatusSpecial.SelectedItem).Content;
                    if (!itemContent.Equals(Application.Current.FindResource("stringConstantAllStatus")))
                    {
                        m_filterHandlerSpecial = new FilterEventHandler(FilterListByStatusSpecial);
                        m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    }
                }

                //Update storage server group name if necessary
                if (String.Compare(m_categoryNormal, controlMenuItemStorageServerGroupName001.Header.ToString()) == 0)
                {
                    UpdateStorageServerGroupNameNormal();
                }

                // For each tab, ManageScheduleAreaFilter runs between the camera view refresh and
                // the schedule view refresh, and only when both collections and views exist.
                if (m_camCollectionNormal != null && m_camCollectionNormal.View != null &&
                    m_camSchedCollectionNormal != null && m_camSchedCollectionNormal.View != null)
                {
                    m_camCollectionNormal.View.Refresh();
                    ManageScheduleAreaFilter(0);
                    m_camSchedCollectionNormal.View.Refresh();
                }

                if (m_camCollectionSpecial != null && m_camCollectionSpecial.View != null &&
                    m_camSchedCollectionSpecial != null && m_camSchedCollectionSpecial.View != null)
                {
                    m_camCollectionSpecial.View.Refresh();
                    ManageScheduleAreaFilter(1);
                    m_camSchedCollectionSpecial.View.Refresh();
                }

                // The configuration document and its clone are taken before the temporary manager
                // below uses m_configClone.
                UpdateConfigDoc();

                // With no special schedule types listed, the temporary cache is modified from the
                // clone and its special schedules are re-added to the grid. Otherwise, the group's
                // configuration is cloned and the cache updated from it.
                if (controlListBoxSpecialTypes.Items.Count == 0) //No schedules
                {
                    m_tempMngr.ModifyConfig(ssgId, id, m_tempCache, m_configClone, type, m_ssgId);
                    ReloadTempSchedules();
                }
                else
                {
                    CreateSsgConfigClone(ssgId);
                    m_tempMngr.UpdateTempCache(m_tempCache, ssgId);
                }

                // A reset also closes every child dialog of this window.
                if (type == VCM.VCM_UpdateType.UPDATE_CONFIG_RESET)
                {
                    CloseAllChildDialogs(this);
                }
            }
        }
        private void UpdateConfigDoc()
        {
            // Takes the manager's current DOM and a deep copy of it. The copy is what the
            // temporary manager compares and modifies against.
            m_doc = m_configMngr.XmlConfigDOM;
            m_configClone = (XmlDocument)(m_doc.Clone());
        }

        private void ReloadTempSchedules()
        {
            // Walks every camera under the parent of the selected group's configuration node in
            // the temporary cache.
            XmlNode ssgNode = m_tempMngr.GetSsgConfigNode(m_tempCache, m_ssgId);
            if (ssgNode != null)
            {
                XmlNodeList camNodes = ssgNode.ParentNode.SelectNodes("descendant::CameraObject");
                if (camNodes != null && camNodes.Count > 0)
                {                    
                    foreach (XmlNode camNode in camNodes)
                    {
                        // The first ID descendant in document order is taken as the camera's ID.
                        string camId = camNode.SelectSingleNode("descendant::ID").InnerText;
                        XmlNodeList schedNodes = camNode.SelectNodes("descendant::ScheduleObject");
                        if (schedNodes != null && schedNodes.Count > 0)
                        {
                            foreach (XmlNode node in schedNodes)
                            {
                                XmlNode specialNode = node.SelectSingleNode("descendant::Special");
                                string typeStr = node.SelectSingleNode("descendant::RecordingModes").InnerText;
                                // Only schedules that have a Special node and a non-empty
                                // RecordingModes are re-added. Normal schedules are skipped.
                                if (specialNode == null || String.IsNullOrEmpty(typeStr))
                                {
                                    continue;
                                }
                                
                                string schedId = node.SelectSingleNode("descendant::ID").InnerText;
                                AddSchedItemFromSchedObjNodeTempCache(m_ssgId, camId, schedId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Status changes matter only while a camera-status filter is active on either tab, and
        /// only for the connection, pause, disable, start, run, stop and stopping states. Each
        /// tab's refresh is throttled through its timer.
        /// </summary>
        public void CamStatusUpdateCallback(string ssgId, string camId, VCM.VCM_CameraStatusType camStatus) 
        {
            if (m_camStatusFilterNormal || m_camStatusFilterSpecial)
            {
                if (camStatus == VCM.VCM_CameraStatusType.CAMERA_CONNECTION_DONE ||
                    camStatus == VCM.VCM_CameraStatusType.CAMERA_PAUSED ||
                    camStatus == VCM.VCM_CameraStatusType.Disabled ||
                    camStatus == VCM.VCM_CameraStatusType.CAMERA_RUNNING ||
                    camStatus == VCM.VCM_CameraStatusType.CAMERA_STARTING ||
                    camStatus == VCM.VCM_CameraStatusType.CAMERA_STOPPED ||
                    camStatus == VCM.VCM_CameraStatusType.CAMERA_STOPPING)
                {
                    if (m_camCollectionNormal != null && m_camCollectionNormal.View != null)
                    {
                        CameraCollectionNormalRefresh();
                    }

                    if (m_camCollectionSpecial != null && m_camCollectionSpecial.View != null)
                    {
                        CameraCollectionSpecialRefresh();
                    }
                }                
            }
        }

        /// <summary>
        /// Elapsed handler of the normal refresh timer. BeginInvoke queues the view refreshes on
        /// the window's dispatcher thread, which owns the views, and returns without waiting.
        /// </summary>
        private void CameraCollectionNormalRefreshCallback(object sender, ElapsedEventArgs e)
        {
            RefreshDelegate refDelegate = new RefreshDelegate(delegate
            {
                if (m_camCollectionNormal != null && m_camCollectionNormal.View != null &&
                    m_camSchedCollectionNormal != null && m_camSchedCollectionNormal.View != null)
                {
                    m_camCollectionNormal.View.Refresh();
                    m_camSchedCollectionNormal.View.Refresh();
                }                
            });                    
            Dispatcher.BeginInvoke(refDelegate);
        }

        /// <summary>
        /// Same as the normal callback, for the special tab's camera and schedule views.
        /// </summary>
        private void CameraCollectionSpecialRefreshCallback(object sender, ElapsedEventArgs e)
        {            
            RefreshDelegate refDelegate = new RefreshDelegate(delegate
            {
                if (m_camCollectionSpecial != null && m_camCollectionSpecial.View != null &&
                    m_camSchedCollectionSpecial != null && m_camSchedCollectionSpecial.View != null)
                {
                    m_camCollectionSpecial.View.Refresh();
                    m_camSchedCollectionSpecial.View.Refresh();
                }
            });            
            Dispatcher.BeginInvoke(refDelegate);
        }

        /// <summary>
        /// Stopping and restarting the timer resets its countdown, so a burst of status changes
        /// yields one refresh after the last one. The lock keeps concurrent callers from
        /// interleaving Stop and Start.
        /// </summary>
        private void CameraCollectionNormalRefresh()
        {
            //Throttling the refresh
            lock (m_NormalRefreshTimer)
            {
                ((System.Timers.Timer)m_NormalRefreshTimer).Stop();
                m_NormalRefreshTimer.Start();
            }
        }

        /// <summary>
        /// Same restart-based throttle as the normal tab, applied to the special refresh timer.
        /// </summary>
        private void CameraCollectionSpecialRefresh()
        {
            //Throttling the refresh
            lock (m_SpecialRefreshTimer)
            {
                ((System.Timers.Timer)m_SpecialRefreshTimer).Stop();
                m_SpecialRefreshTimer.Start();
            }
        }
    }
}
