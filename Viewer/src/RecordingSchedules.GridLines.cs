/*
 * Draws the time grid behind the camera schedule rows and turns mouse input on those grid lines
 * into hover highlighting, drags and new schedule entries for the camera row underneath.
 * DrawSchedAreaGrid places day and tick lines for the weekly tab (0) or the single-day tab (1).
 * Each line is given handlers that find the row under the mouse with GetCamSchedFromGridLine,
 * which also stores the row index the drag code reads. The row backgrounds move between a plain, a
 * hovered, a selected and a selected-and-hovered brush, kept in step with the matching camera list
 * item. The rest fills the camera-model filter and enables the thumbnail menu item for usable
 * cameras.
 */
using System;

namespace Viewer
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        public void DrawSchedAreaGrid(DateTime start, double pixelPerTick, int minutesPerTick, int zoomLevel, int tab)
        {
            // Time is mapped to x linearly. For example, 30 pixels per 15-minute tick gives 2
            // pixels per minute.
            double pixelPerMin = pixelPerTick / minutesPerTick;
            double position = 0;

            // Rounds up to the next tick boundary, and the result is always strictly later than
            // start. With 15 minutes per tick, 10:07 gives 7/15 = 0, then 1, then 15, so drawing
            // starts at 10:15. A start of exactly 10:15 gives 2 and moves on to 10:30.
            int minutes = start.Minute / minutesPerTick;
            minutes++;			// move to next unit time
            minutes *= minutesPerTick;

            // adjust to nearest minute per tick 
            DateTime start2 = start;
            // The hour is rebuilt with zero minutes before the rounded minutes are added back.
            // Position then holds the pixel gap to the first line, for example 8 minutes times 2
            // pixels = 16 pixels.
            start = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
            start = start.AddMinutes(minutes);

            // calculate the offset i
            position = (start - start2).TotalMinutes * pixelPerMin;

            // The day of the month, less one, becomes the day count. A start on day 1 therefore
            // counts as day 0, and the loop conditions below test that count.
            TimeSpan time = new TimeSpan(start.Day - 1, start.Hour, start.Minute, start.Second);
            int minPerLabel = this.GetMinutePerLabel(zoomLevel);

            // The weekly tab stops at the viewport width or after day 7. The special tab stops at
            // the width or when the time passes its single day (Days becomes 1).
            while ((tab == 0 && position < this.controlScrollViewerSchedAreaNormal.ActualWidth && time.Days <= 7) ||
                   (tab == 1 && position < this.controlScrollViewerSchedAreaSpecial.ActualWidth && time.Days == 0))
            {
                // A midnight tick draws no gray line. On the weekly tab it draws a day separator
                // instead, except at day 0, the left edge of the week.
                if (time.Hours == 0 && time.Minutes == 0)
                {
                    // Start of day line
                    if (tab == 0 && time.Days != 0)
                    {
                        // Positions are measured from the visible left edge, so the scroll offset
                        // is added to place the line in grid content coordinates.
                        this.AddStartDayLine(this.controlScrollViewerSchedAreaNormal.HorizontalOffset + position);
                    }
                }
                else
                {
                    // Stays -1 only for a tab value other than 0 or 1, which draws nothing.
                    double positionAdjusted = -1;

                    if (tab == 0)
                    {
                        positionAdjusted = this.controlScrollViewerSchedAreaNormal.HorizontalOffset + position;
                    }
                    else if (tab == 1)
                    {
                        positionAdjusted = this.controlScrollViewerSchedAreaSpecial.HorizontalOffset + position;
                    }

                    if (positionAdjusted != -1)
                    {
                        // Per Grid line
                        if (time.TotalMinutes % minPerLabel == 0)
                        {							
                            // Lines that fall on a label boundary move one pixel right. With 60
                            // minutes per label, 11:00 (660 minutes) is shifted and 11:15 is not.
                            // MinutePerLabelZoom1 sets the spacing at zoom 1.
                            positionAdjusted++;
                        }

                        this.AddGrayGridLine(positionAdjusted, tab);
                    }
                }

                // Time and position always advance together by one tick, which keeps the
                // time-to-pixel mapping linear.
                time = time.Add(new TimeSpan(0, minutesPerTick, 0));
                position += pixelPerTick;
            }
        }

        /// <summary>
        /// Maps a zoom level to the label spacing in minutes. Levels 2 and 3 share 60 minutes. Any
        /// level outside 1 to 5 returns -1.
        /// </summary>
        private int GetMinutePerLabel(int zoomLevel)
        {
            switch (zoomLevel)
            {
                case 1:
                    return MinutePerLabelZoom1;

                case 2:
                    return 60;

                case 3:
                    return 60;

                case 4:
                    return 30;

                case 5:
                    return 10;

                default:
                    return -1;
            }
        }

        private void AddStartDayLine(double position)
        {
            // A full-height, one-pixel separator at a day boundary. Its top is set to the vertical
            // scroll offset, so it covers only the visible rows.
            System.Windows.Shapes.Rectangle line = new System.Windows.Shapes.Rectangle();
            line.Width = 1;
            line.Fill = (System.Windows.Media.Brush)Application.Current.FindResource("RecSchedTimebandTimeLabel");
            line.StrokeThickness = 0;
            line.HorizontalAlignment = HorizontalAlignment.Left;
            line.VerticalAlignment = VerticalAlignment.Top;
            line.Margin = new Thickness(position, this.controlScrollViewerSchedAreaNormal.VerticalOffset, 0, 0);
			line.SnapsToDevicePixels = true;
            // Sized to the visible viewport height, two pixels short. It has to be redrawn when
            // the viewport or scroll offset changes.
            line.Height = this.controlScrollViewerSchedAreaNormal.ViewportHeight - 2;
            // The line lies on top of the schedule rows, so it gets the same mouse handlers the
            // rows rely on. Clicks that land on a line are still handled.
            this.SetGridLineEventHandlers(ref line);

            this.controlGridSchedAreaNormal.Children.Add(line);
        }

        private void AddGrayGridLine(double position, int tab)
        {
            System.Windows.Shapes.Rectangle line = new System.Windows.Shapes.Rectangle();
            line.Width = 1;
            // Drawn with the grid brush at gridLineOpacityGrey opacity, which sets it apart from
            // the day separators.
            line.Fill = (System.Windows.Media.Brush)Application.Current.FindResource("GridColor");
            line.StrokeThickness = 0;
            line.HorizontalAlignment = HorizontalAlignment.Left;
            line.VerticalAlignment = VerticalAlignment.Top;
            line.SnapsToDevicePixels = true;
            line.Opacity = gridLineOpacityGrey;
            this.SetGridLineEventHandlers(ref line);

            // A viewport height of 0 means the tab has not been laid out yet. In that case the
            // line is built but never added.
            if (tab == 0 && this.controlScrollViewerSchedAreaNormal.ViewportHeight != 0)
            {
                line.Margin = new Thickness(position, this.controlScrollViewerSchedAreaNormal.VerticalOffset, 0, 0);
                line.Height = this.controlScrollViewerSchedAreaNormal.ViewportHeight - 2;

                this.controlGridSchedAreaNormal.Children.Add(line);
            }
            else if (tab == 1 && this.controlScrollViewerSchedAreaSpecial.ViewportHeight != 0)
            {
                line.Margin = new Thickness(position, this.controlScrollViewerSchedAreaSpecial.VerticalOffset, 0, 0);
                line.Height = this.controlScrollViewerSchedAreaSpecial.ViewportHeight - 2;

                this.controlGridSchedAreaSpecial.Children.Add(line);
            }
        }

        private void SetGridLineEventHandlers(ref System.Windows.Shapes.Rectangle line)
        {
            // Each handler looks up the camera row from the current mouse position and not from
            // the line itself, so one set of handlers serves every line.
            line.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseMove);
            line.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnGridLineMouseLeftButtonDown);
            line.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnGridLineMouseLeftButtonUp);
            line.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseLeave);
			line.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnGridLineMouseRightButtonUp);
            line.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseEnter);
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize changes the viewport width and height, so the grid of the visible tab is
            // rebuilt.
            this.UpdateScheduleGrids();
        }

        private void UpdateScheduleGrids()
        {
            // Only the selected tab is refreshed. Any other index does nothing.
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                this.RefreshNormalScheduleUI();
            }
            else if (this.controlTabControlRecordingSchedules.SelectedIndex == 1)
            {
                this.RefreshSpecialScheduleUI();
            }
        }

        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            // 윈도우 크기 변화를 감지하여 스케줄 그리드 갱신 요청.(Grid, OffsetX 등이 변경되기 전에 처리되기 때문에 대기 후 처리)

            ViewerComm.CMN.ViewerTimer timerStateChanged = new ViewerComm.CMN.ViewerTimer(100); // 0.1 sec
            // The timer's elapsed handler runs off the UI thread, so it hands the redraw back to
            // the dispatcher.
            timerStateChanged.SetElapsedEventHandler(new System.Timers.ElapsedEventHandler(this.OnStateChangedTimerElapsedHandler));
            timerStateChanged.Start();
        }

        void OnStateChangedTimerElapsedHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            // BeginInvoke queues the refresh on the UI thread without blocking the timer thread.
            this.Dispatcher.BeginInvoke(new UpdateSchedGridDelegate(this.UpdateScheduleGrids));
        }

        private void OnGridLineMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Also records the row index for the drag code, even when the mouse is outside the
            // list.
            CameraSchedule camSchedMove = this.GetCamSchedFromGridLine();

            if (camSchedMove != null)
            {
                this.SetMouseOverCamSchedBG(camSchedMove, this.controlTabControlRecordingSchedules.SelectedIndex);
                this.UpdateVerticalFeedback(camSchedMove, e);
                this.SetVerticalFeedbackVisibility(Visibility.Visible);

                // A schedule item under the mouse takes priority over the grid line, so its own
                // move handling, such as cursor changes, still happens through the line.
                RecordingScheduleItem schedItem = camSchedMove.controlGridSched.InputHitTest(e.GetPosition(camSchedMove.controlGridSched)) as RecordingScheduleItem;

                // Prioritize rec sched items
                if (schedItem != null)
                {
                    schedItem.RaiseEvent(e);
                }
                else
                {
                    // The override is cleared so that a cursor left by a schedule item does not
                    // stay after the mouse moves onto bare grid.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                }
            }
            else
            {
                // The mouse is not over any row, so the vertical feedback is hidden and every row
                // loses its hover background.
                this.SetVerticalFeedbackVisibility(Visibility.Collapsed);
                this.SetMouseOverCamSchedBG(null, this.controlTabControlRecordingSchedules.SelectedIndex);
            }
        }

        private void SetMouseOverCamSchedBG(CameraSchedule camSchedMouseOver, int tab)
        {
            // Does nothing once the window is marked closed. OnWindowActivated clears that mark.
            if (!m_isRecSchedulesClosed)
            {
                if (tab == 0)
                {
                    for (int i = 0; i < this.controlListBoxSchedNormal.Items.Count; i++)
                    {
                        CameraSchedule camSched = this.controlListBoxSchedNormal.Items[i] as CameraSchedule;
                        // Schedule rows and camera items are paired by position. Row i is drawn
                        // beside camera item i.
                        XmlNode xnCamera = this.controlListBoxCamerasNormal.Items[i] as XmlNode;

                        int camIndex = this.controlListBoxCamerasNormal.Items.IndexOf(xnCamera);
                        // The container can be null when the item is not generated.
                        // UpdateCamSchedBackground then returns without change.
                        ListBoxItem camItem = (ListBoxItem)this.controlListBoxCamerasNormal.ItemContainerGenerator.ContainerFromIndex(camIndex);

                        // Every row is revisited, so hovering one row also clears the hover from
                        // all the others.
                        this.UpdateCamSchedBackground(camItem, camIndex, camSched, camSched == camSchedMouseOver);
                    }
                }
                else
                {
                    for (int i = 0; i < this.controlListBoxSchedSpecial.Items.Count; i++)
                    {
                        CameraSchedule camSched = this.controlListBoxSchedSpecial.Items[i] as CameraSchedule;
                        XmlNode xnCamera = this.controlListBoxCamerasSpecial.Items[i] as XmlNode;

                        int camIndex = this.controlListBoxCamerasSpecial.Items.IndexOf(xnCamera);
                        ListBoxItem camItem = (ListBoxItem)this.controlListBoxCamerasSpecial.ItemContainerGenerator.ContainerFromIndex(camIndex);

                        this.UpdateCamSchedBackground(camItem, camIndex, camSched, camSched == camSchedMouseOver);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a row into its hovered state. A selected row (HighlightBrush) gets IsMouseMoveBG,
        /// and the camera item's highlight key is overridden so the selected camera shows the same
        /// brush. A plain row (null) gets the hover brush on both the row and the camera item. A
        /// row that is already hovered is left as it is.
        /// </summary>
        private void UpdateCamSchedBackgroundOnMouseHover(ListBoxItem camItem, CameraSchedule camSched)
        {
            if (camSched.Background == System.Windows.SystemColors.HighlightBrush)
            {
                camSched.Background = (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG");
                // ResourceDictionary.Add throws on a duplicate key, hence the Contains check.
                if (!camItem.Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                {
                    camItem.Resources.Add(System.Windows.SystemColors.HighlightBrushKey,
                        (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"));
                }
            }
            else if (camSched.Background == null)
            {
                camSched.Background =
                    (System.Windows.Media.Brush)Application.Current.TryFindResource("SchedAreaIsMouseOverBkgd");
                // Drops any leftover highlight override so the plain hover brush is not covered by
                // an earlier selected-hover brush.
                if (camItem.Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                {
                    camItem.Resources.Remove(System.Windows.SystemColors.HighlightBrushKey);
                }

                camItem.Background =
                    (System.Windows.Media.Brush)Application.Current.TryFindResource("SchedAreaIsMouseOverBkgd");
            }
        }

        /// <summary>
        /// Used while a drag that began on the grid is in progress. Only the row at mouseIndex, the
        /// row the pointer is over now, is highlighted, even when the pointer has left the list.
        /// </summary>
        private void UpdateCamSchedBackgroundOnDrag(ListBoxItem camItem, int camIndex, CameraSchedule camSched, 
            bool isMouseOver, int mouseIndex, ListBox targetListBox)
        {
            ListBoxItem camItemFromMouse = (ListBoxItem)targetListBox.ItemContainerGenerator.ContainerFromIndex(mouseIndex);
            // The container is taken from the schedule list, so its content is the CameraSchedule
            // shown at that index.
            CameraSchedule camSchedFromMouse = camItemFromMouse.Content as CameraSchedule;

            if (this.m_isClickedOnGrid && camSched == camSchedFromMouse)
            {
                this.UpdateCamSchedBackgroundOnMouseHover(camItem, camSched);
            }
            else
            {
                // A selected row that loses the hover goes back to the plain selection brush, and
                // the camera item's override is removed.
                if (camSched.Background ==
                    (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"))
                {
                    camSched.Background = (System.Windows.Media.Brush)SystemColors.HighlightBrush;

                    if (camItem.Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                    {
                        camItem.Resources.Remove(System.Windows.SystemColors.HighlightBrushKey);
                    }
                }

                // Any row that is neither selected nor selected-and-hovered goes back to its plain
                // striped background.
                if (camSched.Background != SystemColors.HighlightBrush &&
                    camSched.Background !=
                    (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"))
                {
                    this.RemoveCamSchedBackground(camItem, camIndex, camSched);
                }
            }
        }

        private void RemoveCamSchedBackground(ListBoxItem camItem, int camIndex, CameraSchedule camSched)
        {
            // 그리드 라인에서 마우스를 뗀 다음 마우스 좌표가 스케쥴 영역을 벗어날 경우 하이라이트(파란색) 된 부분 원래 색으로 변경. 
            // 마우스 좌표가 스케쥴 영역 밖에서 그리드 라인을 클릭할 수 있도록 수정해서 생긴 버그.
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 1)
            {
                // Nothing is reset until the mouse has been over a row at least once on this tab.
                // The stored index starts out at -1 or lower.
                if (this.m_mouseIndexSpecial > -1)
                {
                    camSched.Background = null;
                    if (camItem != null)
                    {
                        // Zebra striping by position: index 1 (second row) gets the light brush
                        // and index 0 gets the dark brush.
                        if ((camIndex + 1) % 2 == 0)
                        {
                            camItem.Background =
                                (System.Windows.Media.Brush)Application.Current.FindResource("CameraItemLightBkgd");
                        }
                        else
                        {
                            camItem.Background =
                                (System.Windows.Media.Brush)Application.Current.FindResource("CameraItemDarkBkgd");
                        }
                    }
                }
            }
            else if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                if (this.m_mouseIndexNormal > -1)
                {
                    camSched.Background = null;
                    if (camItem != null)
                    {
                        if ((camIndex + 1) % 2 == 0)
                        {
                            camItem.Background =
                                (System.Windows.Media.Brush)Application.Current.FindResource("CameraItemLightBkgd");
                        }
                        else
                        {
                            camItem.Background =
                                (System.Windows.Media.Brush)Application.Current.FindResource("CameraItemDarkBkgd");
                        }
                    }
                }
            }
        }

        private void UpdateCamSchedBackgroundNoDrag(ListBoxItem camItem, int camIndex, CameraSchedule camSched, 
            bool isMouseOver)
        {
            // Without a drag, the isMouseOver flag computed by the caller alone decides the
            // hovered row.
            if (isMouseOver)
            {
                this.UpdateCamSchedBackgroundOnMouseHover(camItem, camSched);
            }
            else
            {
                if (camSched.Background ==
                    (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"))
                {
                    camSched.Background = (System.Windows.Media.Brush)SystemColors.HighlightBrush;

                    if (camItem.Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                    {
                        camItem.Resources.Remove(System.Windows.SystemColors.HighlightBrushKey);
                    }
                }

                if (camSched.Background != SystemColors.HighlightBrush &&
                    camSched.Background !=
                    (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"))
                {
                    this.RemoveCamSchedBackground(camItem, camIndex, camSched);
                }
            }
        }

        /// <summary>
        /// Picks the background rule: the drag rule when a grid click is active and the stored
        /// mouse index is a valid row on the current tab; the plain hover rule when no click is
        /// active; and otherwise only a reset of rows that are not selected.
        /// </summary>
        private void UpdateCamSchedBackground(ListBoxItem camItem, int camIndex, CameraSchedule camSched, bool isMouseOver)
        {
            // Covers containers that are not generated and list entries that are not
            // CameraSchedule.
            if (camItem == null || camSched == null)
            {
                return;
            }

            // 스케쥴 드래깅이 영역 밖에서도 가능하도록 함.
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 0
                  && this.m_mouseIndexNormal > -1 
                  && this.m_mouseIndexNormal < this.controlListBoxSchedNormal.Items.Count
                  && this.m_isClickedOnGrid)
            {
                UpdateCamSchedBackgroundOnDrag(camItem, camIndex, camSched, isMouseOver, this.m_mouseIndexNormal, 
                                               this.controlListBoxSchedNormal);
            }
            else if (this.controlTabControlRecordingSchedules.SelectedIndex == 1
                  && this.m_mouseIndexSpecial > -1 
                  && this.m_mouseIndexSpecial < this.controlListBoxSchedSpecial.Items.Count
                  && this.m_isClickedOnGrid)
            {
                UpdateCamSchedBackgroundOnDrag(camItem, camIndex, camSched, isMouseOver, this.m_mouseIndexSpecial, 
                                               this.controlListBoxSchedSpecial);
            }
            else
            {
                if (!this.m_isClickedOnGrid)
                {
                    UpdateCamSchedBackgroundNoDrag(camItem, camIndex, camSched, isMouseOver);
                }
                else
                {
                    if (camSched.Background != SystemColors.HighlightBrush &&
                        camSched.Background !=
                        (System.Windows.Media.Brush)Application.Current.FindResource("IsMouseMoveBG"))
                    {
                        this.RemoveCamSchedBackground(camItem, camIndex, camSched);
                    }
                }
            }
        }

        private CameraSchedule GetCamSchedFromGridLine()
        {
            Point mousePos;
            mousePos = new Point();
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                mousePos = System.Windows.Input.Mouse.GetPosition(this.controlListBoxSchedNormal);
            }
            else
            {
                mousePos = System.Windows.Input.Mouse.GetPosition(this.controlListBoxSchedSpecial);
            }

            CameraSchedule camSchedMove = null;
            // A pointer exactly on a row boundary counts as no row. Otherwise the row is the
            // floored quotient: with row height h, y = 2.5h gives row 2.
            if (mousePos.Y % CameraItemSched.CameraItemHeight != 0)
            {
                // 마우스 좌표를 기준으로 실제 마우스 Index를 파악.
                // (스케쥴 영역 밖에서도 스케쥴 타입 드래깅이 가능하도록 하기 위함)
                int mouseIndex = (int)Math.Floor(mousePos.Y / CameraItemSched.CameraItemHeight);
                // The index is stored before the range check, so the drag code still sees where
                // the pointer is after it leaves the list.
                if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    // Dragging(Swaping schedule ui)을 위해 저장하고 있음.
                    this.m_mouseIndexNormal = mouseIndex;    

                    // Indexes outside the list store the position but return null.
                    if (mouseIndex >= 0 && mouseIndex < this.controlListBoxSchedNormal.Items.Count)
                    {
                        camSchedMove = this.controlListBoxSchedNormal.Items[mouseIndex] as CameraSchedule;
                    }
                }
                else
                {
                    // Dragging(Swaping schedule ui)을 위해 저장하고 있음.
                    this.m_mouseIndexSpecial = mouseIndex;      

                    if (mouseIndex >= 0 && mouseIndex < this.controlListBoxSchedSpecial.Items.Count)
                    {
                        camSchedMove = this.controlListBoxSchedSpecial.Items[mouseIndex] as CameraSchedule;
                    }
                }
            }

            return camSchedMove;
        }

        private void OnGridLineMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CameraSchedule camSchedClickOn = this.GetCamSchedFromGridLine();

            // Clicks on a grid line start the row's drag only for a user with the
            // DraggingOnSchedGrid permission on m_ssgId.
            if (camSchedClickOn != null &&
                VCM.VCM_ConfigMngr.GetInstance().HasPermission(this.m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
            {
                this.OnCamSchedLeftButtonDown(camSchedClickOn, e);
            }
        }

        private void OnGridLineMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CameraSchedule camSchedMove = this.GetCamSchedFromGridLine();

            // Release uses the same permission gate as the press, so a drag that could not start
            // is not finished here either.
            if (camSchedMove != null &&
                VCM.VCM_ConfigMngr.GetInstance().HasPermission(this.m_ssgId,
                                             VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
            {
                this.OnCamSchedLeftButtonUp(camSchedMove, e);
            }
        }

        private void OnGridLineMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CameraSchedule camSchedMove = this.GetCamSchedFromGridLine();

            if (camSchedMove != null)
            {
                // A schedule item under the pointer gets the leave event, so its hover state ends
                // too.
                RecordingScheduleItem schedItem = camSchedMove.controlGridSched.InputHitTest(e.GetPosition(camSchedMove.controlGridSched)) as RecordingScheduleItem;

                if (schedItem != null)
                {
                    schedItem.RaiseEvent(e);
                }

                Point mousePos;
                // Leaving a line inside the list keeps the row hover. Leaving above or below the
                // list's scroll viewer ends the hover for the whole row area.
                if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    mousePos = e.GetPosition(this.controlScrollViewerListNormal);
                    if (mousePos.Y < 0 || mousePos.Y > this.controlScrollViewerListNormal.ActualHeight)
                    {
                        // Mouse Leave is occured in mouse down area
                        this.OnCamSchedMouseLeave(null, null);
                    }
                }
                else
                {
                    mousePos = e.GetPosition(this.controlScrollViewerListSpecial);
                    if (mousePos.Y < 0 || mousePos.Y > this.controlScrollViewerListSpecial.ActualHeight)
                    {
                        // Mouse Leave is occured in mouse down area
                        this.OnCamSchedMouseLeave(null, null);
                    }
                }
            }
            else
            {
                // No row is under the pointer, so the hover is always ended.
                this.OnCamSchedMouseLeave(null, null);
            }
        }

        private void OnGridLineMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CameraSchedule camSchedRight = this.GetCamSchedFromGridLine();
            if (camSchedRight != null &&
                VCM.VCM_ConfigMngr.GetInstance().HasPermission(this.m_ssgId,
                                             VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
            {
                // A right-click on an existing schedule item goes to that item. Only a click on
                // empty grid reaches the new-entry path and opens the row's context menu.
                RecordingScheduleItem schedItem = camSchedRight.controlGridSched.InputHitTest(e.GetPosition(camSchedRight.controlGridSched)) as RecordingScheduleItem;

                if (schedItem != null)
                {
                    schedItem.RaiseEvent(e);
                }
                else
                {
                    ListBox schedList = this.controlTabControlRecordingSchedules.SelectedIndex == 0
                        ? this.controlListBoxSchedNormal : this.controlListBoxSchedSpecial;
                    this.OnCamSchedRightButtonUp(schedList.ItemContainerGenerator.ContainerFromItem(camSchedRight), e);
                    camSchedRight.controlContextMenuSched.IsOpen = true;
                }
            }
        }

        private void OnGridLineMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // 마우쓰가 site grid line에서 나갔다가 다시 들어올 경우 MouseLeave(), MouseEnter()가 연이어 불림 -> 레지스터리 ON, OFF
            // Context menu 사라지만, 스케줄 UI 굵기를 조절하는 데 문제 발생(스케쥴 UI 굵기 조절 기능에 접근 할 수 없게 됨)
            // 마우쓰가 Grid Line 안으로 들어올 때만 MouseEnter -> 레지스터리 ON.
            CameraSchedule camSchedRight = this.GetCamSchedFromGridLine();
            // Row enter handling runs only when the pointer lands on a real row, which keeps the
            // leave and enter pair described above from misfiring at the edges.
            if (camSchedRight != null)
            {
                this.OnCamSchedMouseEnter(null, null);
            }
        }

        private void OnSchedAreaMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CameraSchedule camSchedMouseMove = this.GetCamSchedFromGridLine();

            // This only clears hover. Setting hover is left to the row and grid line handlers.
            if (camSchedMouseMove == null)
            {
                this.SetMouseOverCamSchedBG(null, this.controlTabControlRecordingSchedules.SelectedIndex);
            }
        }

        private void ActivateWindows()
        {
            // Activating the owner and then this window raises Activated events. The flag makes
            // OnWindowActivated skip them, so selections are not restored again during the switch.
            this.m_isIgnoreEventHandler = true;
            this.Owner.Activate();
            this.Activate();
            this.m_isIgnoreEventHandler = false;
        }

        private void OnWindowActivated(object sender, EventArgs e)
        {
            if (this.m_isIgnoreEventHandler)
            {
                return;
            }

            // Clearing the closed mark allows hover backgrounds to update again.
            m_isRecSchedulesClosed = false;
            m_self.Focus();

            // Reselects the cameras whose IDs were saved, matching each saved ID against the text
            // of each camera node's ID child. The first match wins, and saved IDs that match
            // nothing are ignored.
            if (this.m_selectedItemsNormalTab != null)
            {
                for (int i = 0; i < this.m_selectedItemsNormalTab.Count; i++)
                {
                    for (int j = 0; j < this.controlListBoxCamerasNormal.Items.Count; ++j)
                    {
                        XmlElement xmlCamNode = this.controlListBoxCamerasNormal.Items[j] as XmlElement;
                        if (this.m_selectedItemsNormalTab[i].Equals(xmlCamNode.SelectSingleNode("ID").InnerText))
                        {
                            this.controlListBoxCamerasNormal.SelectedItems.Add(xmlCamNode);
                            break;
                        }
                    }
                }
            }

            if (this.m_selectedItemsSpecialTab != null)
            {
                for (int i = 0; i < this.m_selectedItemsSpecialTab.Count; i++)
                {
                    for (int j = 0; j < this.controlListBoxCamerasSpecial.Items.Count; ++j)
                    {
                        XmlElement xmlCamNode = this.controlListBoxCamerasSpecial.Items[j] as XmlElement;
                        if (this.m_selectedItemsSpecialTab[i].Equals(xmlCamNode.SelectSingleNode("ID").InnerText))
                        {
                            this.controlListBoxCamerasSpecial.SelectedItems.Add(xmlCamNode);
                            break;
                        }
                    }
                }
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only once the window is loaded, so the native window value
            // is applied here.
            IntPtr mHwnd = new System.Windows.Interop.WindowInteropHelper(m_self).Handle;
            NativeMethods.SetWindowLong(mHwnd, UIConstants.GWL_STYLE, 382533632L);            
        }

        private void OnCamSchedRightButtonUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A right-click while the left button is held is consumed and creates nothing, so it
            // cannot disturb a drag.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }

            CameraSchedule camSchedRight = null;

            if (sender is System.Windows.Controls.ListBoxItem)
            {
                System.Windows.Controls.ListBoxItem listBoxItem = sender as System.Windows.Controls.ListBoxItem;
                if (listBoxItem != null)
                {
                    camSchedRight = listBoxItem.Content as CameraSchedule;

                    // Rows that use the weekly schedule are skipped, so no entry is made for them.
                    if (camSchedRight.IsUseWeeklySchedChecked)
                    {
                        e.Handled = true;
                        return;
                    }

                    Point mousePos = e.GetPosition(camSchedRight);

                    // init
                    this.m_shouldAdjustSchedDay = false;

                    // Set start.
                    string startTime = ConvertPixelsToTime(mousePos.X, this.controlTabControlRecordingSchedules.SelectedIndex);

                    // An empty result means the x position could not be turned into a time, and
                    // the click is dropped.
                    if (string.IsNullOrEmpty(startTime))
                    {
                        return;
                    }

                    // The time string is read as hours, minutes and seconds in that order. The
                    // date part is a placeholder, so only the time of day matters.
                    string[] sts = startTime.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    DateTime startSpan = new DateTime(1, 1, 1, int.Parse(sts[0]), int.Parse(sts[1]), int.Parse(sts[2]));

                    // Set Day of the week
                    int dayOfTheWeek;
                    if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                    {
                        // The day is the whole number of day widths to the pointer: x = 2.5 days'
                        // worth of pixels gives day 2. When the conversion sets the adjust flag,
                        // the day moves forward with wrap-around, so 2 becomes 3 and 6 becomes 0.
                        dayOfTheWeek = (int)(mousePos.X / this.m_NormalPixelsPerDay);
                        if (this.m_shouldAdjustSchedDay)
                        {
                            dayOfTheWeek = (dayOfTheWeek + 1) % 7;
                        }
                    }
                    else
                    {
                        // special sched adjusted both start and end dayofweek to 0
                        dayOfTheWeek = (int)(mousePos.X / this.m_SpecialPixelsPerDay);
                    }

                    // Set end.
                    double limitPixel = this.GetLimitInSingleSchedule(camSchedRight, mousePos.X);

                    string endTime = ConvertPixelsToTime(limitPixel, this.controlTabControlRecordingSchedules.SelectedIndex);

                    string[] ets = endTime.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    DateTime endSpan = new DateTime(1, 1, 1, int.Parse(ets[0]), int.Parse(ets[1]), int.Parse(ets[2]));

                    // An end earlier than the start means the entry crosses midnight. A start of
                    // 22:00 with an end of 02:00 gives -20 hours, so a day is added and the span
                    // becomes 4 hours.
                    if ((endSpan - startSpan).TotalSeconds < 0)
                    {
                        endSpan = endSpan.AddDays(1);
                    }

                    camSchedRight.SetSchedInfo(startSpan, endSpan, dayOfTheWeek);
                }
            }
        }

        private void OnCamItemRightClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListBoxItem camItem = sender as ListBoxItem;
            if (camItem != null)
            {
                // 우측 클릭하고 있던 카메라 아이템의 컨텍스트 메뉴가 다른 곳에서 이용되지 않도록 리스트박스에 포커스 이동
                this.controlListBoxCamerasNormal.Focus();
                this.controlListBoxCamerasSpecial.Focus();

                // add control
                ListBox lb;
                int index;
                ListBoxItem selectedItem;

                if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    // 1, select clicked preset for viewer camera
                    lb = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer
                        (camItem) as ListBox;
                    // A camera that is already selected keeps the whole selection. Clicking an
                    // unselected camera makes it the only selection.
                    index = lb.ItemContainerGenerator.IndexFromContainer(camItem);
                    if (!camItem.IsSelected)
                    {
                        lb.SelectedIndex = index;
                    }

                    // 2, open context menu 
                    this.controlListBoxCamerasNormal.ContextMenu.IsOpen = true;
                    selectedItem = (ListBoxItem)this.controlListBoxCamerasNormal.ItemContainerGenerator.ContainerFromIndex(index);
                    // Removing the key before adding it is required, because Add throws on an
                    // existing key. The item keeps the highlight brush while the open menu takes
                    // focus away from the list.
                    selectedItem.Resources.Remove(System.Windows.SystemColors.ControlBrushKey);
                    selectedItem.Resources.Add(System.Windows.SystemColors.ControlBrushKey,
                            System.Windows.SystemColors.HighlightBrush);

                    // Update thumbnail No1 OnOff
                    XmlElement xmlCamera = this.controlListBoxCamerasNormal.SelectedItem as XmlElement;
                    if (xmlCamera != null)
                    {
                        // The thumbnail item is updated only when exactly one camera with ID and
                        // GroupId nodes is selected. In every other case it keeps whatever enabled
                        // state it already had.
                        if (this.controlListBoxCamerasNormal.SelectedItems.Count == 1)
                        {
                            XmlNode xnItemID = xmlCamera.SelectSingleNode("ID");
                            XmlNode xnSsgId = xmlCamera.SelectSingleNode("GroupId");
                            if (xnItemID != null && xnSsgId != null)
                            {
                                string itemID = xnItemID.InnerText;
                                string ssgID = xnSsgId.InnerText;
                                VCM.VCM_CameraStatusType cameraStatusType = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(ssgID, itemID);

                                bool isGoodToGo = VCM.VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(cameraStatusType);

                                if (!string.IsNullOrEmpty(itemID) && !string.IsNullOrEmpty(ssgID))
                                {
                                    // A disabled camera, or a status that fails the check, turns
                                    // the item off. Otherwise the LiveThmbnailAndConnectCamera
                                    // permission across all connected groups decides.
                                    if (m_configMngr.IsCamStatusDisabled(ssgID, itemID) || !isGoodToGo)
                                    {
                                        this.controlMenuItemUpdateThumbnail001.IsEnabled = false;
                                    }
                                    else
                                    {
                                        this.controlMenuItemUpdateThumbnail001.IsEnabled =
                                             VCM.VCM_ConfigMngr.GetInstance().HasPermission(SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(),
                                             VCM.VCM_PermissionType.LiveViewing);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // 1, select clicked preset for viewer camera
                    lb = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer
                            (camItem) as ListBox;
                    // Same steps as the normal tab, applied to the special camera list and its own
                    // thumbnail menu item.
                    index = lb.ItemContainerGenerator.IndexFromContainer(camItem);
                    if (!camItem.IsSelected)
                    {
                        lb.SelectedIndex = index;
                    }

                    // 2, open context menu 
                    this.controlListBoxCamerasSpecial.ContextMenu.IsOpen = true;
                    // Update camera item to select previous selected item
                    selectedItem = (ListBoxItem)this.controlListBoxCamerasSpecial.ItemContainerGenerator.ContainerFromIndex(index);
                    selectedItem.Resources.Remove(System.Windows.SystemColors.ControlBrushKey);
                    selectedItem.Resources.Add(System.Windows.SystemColors.ControlBrushKey,
                            System.Windows.SystemColors.HighlightBrush);

                    // Update thumbnail No2 OnOff
                    XmlElement xmlCamera = this.controlListBoxCamerasSpecial.SelectedItem as XmlElement;
                    if (xmlCamera != null)
                    {
                        if (this.controlListBoxCamerasSpecial.SelectedItems.Count == 1)
                        {
                            XmlNode xnItemID = xmlCamera.SelectSingleNode("ID");
                            XmlNode xnSsgId = xmlCamera.SelectSingleNode("GroupId");
                            if (xnItemID != null && xnSsgId != null)
                            {
                                string itemID = xnItemID.InnerText;
                                string ssgID = xnSsgId.InnerText;
                                VCM.VCM_CameraStatusType cameraStatusType = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(ssgID, itemID);

                                bool isGoodToGo = VCM.VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(cameraStatusType);

                                if (!string.IsNullOrEmpty(itemID) && !string.IsNullOrEmpty(ssgID))
                                {
                                    // Same rule as the normal tab: the camera must be enabled and
                                    // usable, and the user must hold the live permission across
                                    // the connected groups.
                                    if (m_configMngr.IsCamStatusDisabled(ssgID, itemID) || !isGoodToGo)
                                    {
                                        this.controlMenuItemUpdateThumbnail002.IsEnabled = false;
                                    }
                                    else
                                    {
                                        this.controlMenuItemUpdateThumbnail002.IsEnabled =
                                             VCM.VCM_ConfigMngr.GetInstance().HasPermission(SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(),
                                             VCM.VCM_PermissionType.LiveViewing);
                                    }
                                }
                            }
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Returns the x where a new entry starting at mouseLocX must end. Entries at 50, 180 and
        /// 300 with the pointer at 100 give 180, because the nearest left edge to the right is
        /// chosen. If that gap of 80 is wider than the tab's maximum, or no entry lies to the right
        /// (limit 0), the limit becomes pointer plus maximum.
        /// </summary>
        private double GetLimitInSingleSchedule(CameraSchedule camSched, double mouseLocX)
        {
            double limitPixel = 0;
            foreach (UIElement element in camSched.controlGridSched.Children)
            {
                RecordingScheduleItem recItem = element as RecordingScheduleItem;
                if (recItem != null && mouseLocX < recItem.Margin.Left)
                {
                    // Zero means no candidate has been found yet, so the first edge to the right
                    // is always taken.
                    if (limitPixel == 0 || recItem.Margin.Left < limitPixel)
                    {
                        limitPixel = recItem.Margin.Left;
                    }
                }
            }

            double canMakePixels = limitPixel - mouseLocX;

            double maxSchedItemWidth = 0;
            if (this.controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                maxSchedItemWidth = this.m_NormalMaxSchedItemWidth;
            }
            else
            {
                maxSchedItemWidth = this.m_SpecialMaxSchedItemWidth;
            }

            if (canMakePixels > maxSchedItemWidth || limitPixel <= 0)
            {
                limitPixel = mouseLocX + maxSchedItemWidth;
                // 특수 스케쥴은 1일(24시간)을 넘어가는 스케쥴을 지정할 수 없기 때문에 예외처리.
                if (this.controlTabControlRecordingSchedules.SelectedIndex == 1)
                {
                    // The special tab is also clamped to an absolute position of
                    // maxSchedItemWidth. A pointer at 100 with a maximum of 240 gives 340, which
                    // becomes 240.
                    if (limitPixel > maxSchedItemWidth)
                    {
                        limitPixel = maxSchedItemWidth;
                    }
                }
            }

            return limitPixel;
        }

        private void UpdateCameraModelsNormal()
        {
            // Switches the normal tab's filter to camera-model mode. The name, tag and status
            // filters are reset to their first entry or hidden, and only the model combo stays
            // visible.
            this.controlComboBoxSSGNameNormal.SelectedIndex = 0;
            this.controlComboBoxSSGNameNormal.Visibility = Visibility.Hidden;

            this.controlComboBoxCamTagsNormal.SelectedIndex = 0;
            this.controlComboBoxCamTagsNormal.Visibility = Visibility.Hidden;

            this.controlComboBoxCamStatusNormal.Visibility = Visibility.Hidden;
            this.controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Hidden;
            this.controlComboBoxCamModelNormal.Visibility = Visibility.Visible;
            this.controlButtonCancel001.Visibility = Visibility.Collapsed;

            this.m_categoryNormal = this.controlMenuItemCameraModel001.Header.ToString();

            // The current text is read before the items are cleared, so the user's earlier choice
            // can be restored.
            string currSel = this.controlComboBoxCamModelNormal.Text;

            Collection<string> m_camTypeSelection = new Collection<string>();
            
            // Insert "all" item to list box
            ComboBoxItem cbIem = new ComboBoxItem();
            // The "all models" entry is the default selection. It stays selected unless the
            // earlier choice is found again.
            ComboBoxItem newCBItem = cbIem;
            cbIem.Content = (string)Application.Current.FindResource("MsgAllCameraModels");
            this.controlComboBoxCamModelNormal.Items.Clear();
            this.controlComboBoxCamModelNormal.Items.Add(cbIem);
            this.controlComboBoxCamModelNormal.SelectedIndex = 0;
            
            ArrayList lstModels = this.GetNodesWithPermission("CameraServerType", string.Empty);
            foreach (string model in lstModels)
            {
                cbIem = new ComboBoxItem();
                // Models that NewModel rejects against the list seen so far are skipped, so
                // repeats appear only once.
                if (NewModel(model, m_camTypeSelection))
                {
                    m_camTypeSelection.Add(model);
                    cbIem.Content = model;

                    // Do not add a item whose containing attributes is empty
                    if (string.IsNullOrEmpty(model))
                    {
                        continue;
                    }

                    this.controlComboBoxCamModelNormal.Items.Add(cbIem);

                    // An exact, case-sensitive match with the earlier text selects that model
                    // again.
                    if (string.Compare(model, currSel) == 0)
                    {
                        newCBItem = cbIem;
                        this.controlComboBoxCamModelNormal.SelectedItem = newCBItem;
                    }
                }
            }
        }
    }
}
