/*
 * Draws the tick-and-label band of a timeline as a WPF Grid. The constructor stores the width,
 * builds the shared tick drawings and copies the unit settings from the main window's timeline
 * calculator through SetUnits. DrawTicksAndLabels aligns the first tick to a unit boundary after
 * the given start and steps across the width one unit at a time. At each step it picks a major or
 * minor tick and decides on a label from the local clock time, with special handling on
 * daylight-saving change days, then records StartTime and EndTime for the shown window. Ticks and
 * labels go into the TimebandDrawing group, and each tick is also added as a Path child of the
 * grid, tagged with its UTC time.
 */
namespace Viewer
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// An ancillary tickband for the timeline.
    /// </summary>
    public sealed class TimelineTimeband : System.Windows.Controls.Grid
    {
        #region Private/Internal Fields
        /// <summary>
        /// Indicates the major or the minor ticks.
        /// </summary>
        private enum TickType
        {
            Minor = 0,
            Major = 1
        }

        /// <summary>
        /// The timeline object.
        /// </summary>
        private TimelineCalculator m_timelineCalc = null;

        /// <summary>
        /// Pixel distance between adjacent ticks, copied by SetUnits and added to the running
        /// offset once per step; it must be positive for the drawing loop to end.
        /// </summary>
        private int m_pixelPerUnit;

        /// <summary>
        /// Number of hours, minutes or seconds (per m_unitType) between adjacent ticks; it is also
        /// a divisor in CheckForDisplay, so zero would throw.
        /// </summary>
        private int m_timePerUnit;

        /// <summary>
        /// Interval in the unit's field that makes a tick major, e.g. 15 with minutes marks :00,
        /// :15, :30 and :45.
        /// </summary>
        private int m_majorTickTime;

        /// <summary>
        /// A tick time must be a multiple of both this interval and m_timePerUnit to get a label.
        /// </summary>
        private int m_labelTime;

        /// <summary>
        /// Selects which DateTime field (hour, minute or second) is used for alignment, stepping
        /// and the multiple checks.
        /// </summary>
        private UnitType m_unitType;

        /// <summary>
        /// The display start time.
        /// </summary>
        private DateTime m_startTime;

        /// <summary>
        /// The display end time.
        /// </summary>
        private DateTime m_endTime;

        /// <summary>
        /// Vertical offset of tick position from baseline.
        /// </summary>
        private const double TickToLabelOffset = 13;

        /// <summary>
        /// Pen width of major ticks in pixels; AddTick shifts major ticks left by 1 so the 3-pixel
        /// line centres on the tick position.
        /// </summary>
        private const int MajorTickWidth = 3;

        private const int MinorTickWidth = 1;

        /// <summary>
        /// Height in pixels of every tick, both as a Path and as the line geometry in the drawings.
        /// </summary>
        private const int TickHeight = 5;

        /// <summary>
        /// Ticks and labels whose left position is within this many pixels of either edge are left
        /// out of TimebandDrawing; for Width 600 only positions strictly between 83 and 517 are
        /// drawn.
        /// </summary>
        private const int TimebandEdgeMarginWidth = 83;

        /// <summary>
        /// Font family name used for labels in AddLabel.
        /// </summary>
        private const string TimeLabelFont = "MS Shell Dialog";

        /// <summary>
        /// The main window, used to get timeline data.
        /// </summary>
        private MainWindow m_mainWindow;

        /// <summary>
        /// Root drawing returned by TimebandDrawing; it starts with the width marker, then gains
        /// one translated group per accepted tick and label. This class never clears it, so
        /// repeated DrawTicksAndLabels calls add to what earlier calls drew.
        /// </summary>
        private DrawingGroup m_timebandDrawing;

        /// <summary>
        /// Shared vertical line drawing reused by every minor tick group; each group sets its own
        /// position with a TranslateTransform.
        /// </summary>
        private GeometryDrawing m_minorTickDrawing;

        /// <summary>
        /// Like the minor drawing, but drawn with a 3-pixel pen.
        /// </summary>
        private GeometryDrawing m_majorTickDrawing;

        /// <summary>
        /// Horizontal line across the full Width at y 0, added first so it lies beneath all ticks
        /// and labels.
        /// </summary>
        private GeometryDrawing m_widthMarkerDrawing;

        #endregion

        #region Public Events, Properties, Delegates, and Enums

        /// <summary>
        /// The drawing holding the ticks and labels of the timeband.
        /// </summary>
        public DrawingGroup TimebandDrawing
        {
            get 
            {
                return m_timebandDrawing; 
            }
        }

        /// <summary>
        /// The display start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
        }

        /// <summary>
        /// The display end time.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_endTime; }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Width is assigned before InitializeDrawingTicks because the width marker's length reads
        /// it, and the main window is stored before SetUnits because SetUnits reads through it. The
        /// passed calculator is used only for the PixelToTime calls that compute EndTime; unit
        /// values come from the main window's calculator.
        /// </summary>
        public TimelineTimeband(double width, TimelineCalculator timelineCalculator, MainWindow mainWindow)
        {
            Width = width;

            m_timelineCalc = timelineCalculator;

            m_mainWindow = mainWindow;

            InitializeDrawingTicks();

            SetUnits();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the current unit settings into fields; later changes on the calculator take
        /// effect only when this is called again before the next DrawTicksAndLabels.
        /// </summary>
        public void SetUnits()
        {
            m_pixelPerUnit = m_mainWindow.TimelineUI.TimelineCalc.PixelsPerUnit;

            m_timePerUnit = m_mainWindow.TimelineUI.TimelineCalc.TimePerUnit;

            m_majorTickTime = m_mainWindow.TimelineUI.TimelineCalc.MajorTickTime;

            m_labelTime = m_mainWindow.TimelineUI.TimelineCalc.LabelTime;

            m_unitType = m_mainWindow.TimelineUI.TimelineCalc.UnitType;
        }

        /// <summary>
        /// Create a minor tick at an offset from the left side.
        /// </summary>
        /// <returns></returns>
        private Path CreateTimebandMinorTick()
        {
            // Stretch.Fill scales the parsed line into the Width by Height box, so the geometry's
            // coordinates don't set where the tick appears; the Margin set in AddTick does, with
            // left and top alignment.
            return new Path()
            {
                Data = Geometry.Parse("M68,12 L68,20"),
                Height = TickHeight,
                Width = MinorTickWidth,
                Stroke = (Brush)Application.Current.FindResource("GridColor"),
                StrokeThickness = MinorTickWidth,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                Stretch = Stretch.Fill,
                ClipToBounds = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                SnapsToDevicePixels = true
            };
        }

        /// <summary>
        /// Create a major tick at an offset from the left side.
        /// </summary>
        /// <returns></returns>
        private Path CreateTimebandMajorTick()
        {
            // Identical to the minor tick Path except that width and stroke thickness use
            // MajorTickWidth.
            return new Path()
            {
                Data = Geometry.Parse("M68,12 L68,20"),
                Height = TickHeight,
                Width = MajorTickWidth,
                Stroke = (Brush)Application.Current.FindResource("GridColor"),
                StrokeThickness = MajorTickWidth,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                Stretch = Stretch.Fill,
                ClipToBounds = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                SnapsToDevicePixels = true
            };
        }

        /// <summary>
        /// This will add a tick with the appropriate offset.
        /// </summary>
        /// <param name="leftMargin">Left margin offset.</param>
        /// <param name="type">Tick type, major of minor.</param>
        private void AddTick(double leftMargin, TickType type, DateTime time)
        {
            Path tick;

            // Each tick gets its own group, so the shared tick drawing can be positioned by that
            // group's transform.
            DrawingGroup group = new DrawingGroup();
            
            if (type == TickType.Major)
            {
                tick = CreateTimebandMajorTick();

                // Adjust for major tick width to center.
                leftMargin -= 1;
                group.Children.Add(m_majorTickDrawing);
            }
            else
            {
                tick = CreateTimebandMinorTick();
                group.Children.Add(m_minorTickDrawing);
            }

            // The group is added only when the tick sits more than TimebandEdgeMarginWidth pixels
            // from both edges; otherwise it is dropped, while the Path below is still added.
            if (leftMargin > TimebandEdgeMarginWidth)
            {
                double widthLeft = Width - leftMargin;
                if (widthLeft > TimebandEdgeMarginWidth)
                {
                    group.Transform = new TranslateTransform(leftMargin, 0);
                    m_timebandDrawing.Children.Add(group);
                }
            }

            #region Add measurement tick as a shape

            // Position the tick so the left margin is the middle of the tick.
            Thickness margin = tick.Margin;
            // Unlike the drawing group, the Path is added to the grid for every tick with no edge
            // check, and its Tag holds the tick's UTC time.
            margin.Left = leftMargin;
            tick.Margin = margin;
            tick.Tag = time;

            // Add the line to the grid.
            Children.Add(tick);

            #endregion
        }

        /// <summary>
        /// This will add a time label to the canvas
        /// </summary>
        /// <param name="leftMargin"></param>
        /// <param name="label"></param>
        private void AddLabel(double leftMargin, string label)
        {
            // The culture comes from an application resource that must be a culture name string;
            // FindResource throws if the key is missing, and GetCultureInfo throws for an unknown
            // name.
            string currentCulture = (string)Application.Current.FindResource("CultureInfo");

            CultureInfo culture = CultureInfo.GetCultureInfo(currentCulture);
            FontFamily family = new FontFamily(TimeLabelFont);
            Typeface typeface = new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.ExtraExpanded);
            FormattedText formattedText = new FormattedText(
                label,
                culture,
                FlowDirection.LeftToRight,
                typeface,
                11.0,
                (Brush)Application.Current.FindResource("GridColor"));

            DrawingVisual textVisual = new DrawingVisual();
            using (DrawingContext dc = textVisual.RenderOpen())
            {
                // Text starts 8 pixels down, below the ticks, which run from y 0 to 5 in the
                // drawing.
                dc.DrawText(formattedText, new Point(0, 8));
            }

            // Don't display the label if it will be cut off on the edge.
            DrawingGroup group = new DrawingGroup();
            group.Children.Add(textVisual.Drawing);

            // Same edge rule as AddTick; labels have no grid child, so a rejected label does not
            // appear anywhere.
            if (leftMargin > TimebandEdgeMarginWidth)
            {
                double widthLeft = Width - leftMargin;
                if (widthLeft > TimebandEdgeMarginWidth)
                {
                    group.Transform = new TranslateTransform(leftMargin, 0);
                    m_timebandDrawing.Children.Add(group);
                }
            }
        }

        /// <summary>
        /// Check whether the given time is a multiple of the given time.
        /// </summary>
        /// <param name="dt">DateTime to check.</param>
        /// <param name="checkTime">Time that dt should be a multiple of.</param>
        /// <returns></returns>
        private bool CheckForDisplay(DateTime dt, int checkTime)
        {
            // Tests only the field matching m_unitType: with minutes and checkTime 15, 12:45
            // passes (45 % 15 == 0) and 12:50 fails. Any other unit type returns false, and a
            // checkTime of 0 throws DivideByZeroException.
            switch (m_unitType)
            {
                case UnitType.Hour:
                    if ((dt.Hour % checkTime) == 0)
                    {
                        return true;
                    }
                    break;
                case UnitType.Minute:
                    if ((dt.Minute % checkTime) == 0 || (checkTime == 60 && dt.Minute == 0))
                    {
                        return true;
                    }
                    break;
                case UnitType.Second:
                    if ((dt.Second % checkTime) == 0 || (checkTime == 60 && dt.Second == 0))
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Adds to the UTC value the offset the current time zone reports at the end of daylight
        /// saving in the current calendar year, whatever year the given time is in. Adding a
        /// TimeSpan keeps the input's Kind, so the result is only read by its clock fields.
        /// </summary>
        private DateTime ConvertToLocalStandardTime(DateTime utcTime)
        {
            TimeSpan deltaDaylightSaving = TimeZone.CurrentTimeZone.GetUtcOffset(TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year).End);
            return utcTime + deltaDaylightSaving;
        }
        #endregion

        #region Drawing Ticks and Labels for Timeline

        /// <summary>
        /// Run the logic to draw ticks and labels between the given startTime and Timeline endTime.
        /// </summary>
        /// <param name="startTime">The start of the time window to find ticks for.</param>
        /// <param name="isMinimumZoomLevel">Whether the timeline is at its minimum zoom level.</param>
        /// <param name="currentTime">The current time, used to limit the end time.</param>
        public void DrawTicksAndLabels(DateTime startTime, bool isMinimumZoomLevel, DateTime currentTime)
        {
#region Align startTime with major tick

            // Holds the first tick's time; each unit branch below replaces it, and any other unit
            // type leaves it equal to startTime.
            DateTime midnightTime = startTime;

            switch (m_unitType)
            {
                case UnitType.Hour:
                    // Moves ahead one step and truncates to the hour, e.g. 10:20 with a step of 1
                    // gives 11:00; the result is not snapped to a multiple of the step.
                    midnightTime = startTime.AddHours(m_timePerUnit);
                    midnightTime = new DateTime(
                        midnightTime.Year, 
                        midnightTime.Month, 
                        midnightTime.Day, 
                        midnightTime.Hour, 
                        0, 0, DateTimeKind.Utc);
                    break;

                case UnitType.Minute:
                    if (startTime.Minute == m_timePerUnit || ((m_timePerUnit == 60) && (startTime.Minute == 0)))
                    {
                        midnightTime = new DateTime(
                            midnightTime.Year,
                            midnightTime.Month,
                            midnightTime.Day,
                            midnightTime.Hour,
                            midnightTime.Minute,
                            0, DateTimeKind.Utc);
                    }

                    // cnt1 becomes the smallest multiple of the step that is at least the start
                    // minute, starting from one step, so a start at minute 0 moves a full step.
                    // With step 15, minute 20 gives 30 (delta 10), minute 30 gives 30 (delta 0)
                    // and minute 0 gives 15.
                    int cnt1 = m_timePerUnit;
                    while (cnt1 < startTime.Minute)
                    {
                        cnt1 += m_timePerUnit;
                    }
                    int deltaMinute = cnt1 - startTime.Minute;
                    midnightTime = startTime.AddMinutes(deltaMinute);
                    // Seconds are zeroed after the move, so 12:20:45 with delta 10 becomes
                    // 12:30:00.
                    midnightTime = new DateTime(
                        midnightTime.Year,
                        midnightTime.Month,
                        midnightTime.Day,
                        midnightTime.Hour,
                        midnightTime.Minute,
                        0, DateTimeKind.Utc);
                    break;

                case UnitType.Second:
                    // Same search as for minutes but on seconds; milliseconds are zeroed
                    // afterwards.
                    int cnt2 = m_timePerUnit;
                    while (cnt2 < startTime.Second)
                    {
                        cnt2 += m_timePerUnit;
                    }
                    int deltaSecond = cnt2 - startTime.Second;
                    midnightTime = midnightTime.AddSeconds(deltaSecond);
                    midnightTime = new DateTime(
                        midnightTime.Year,
                        midnightTime.Month,
                        midnightTime.Day,
                        midnightTime.Hour,
                        midnightTime.Minute,
                        midnightTime.Second,
                        0, DateTimeKind.Utc);
                    break;
            }

            // Move the first tick to the correct position.
            TimeSpan deltaStartTime = midnightTime.Subtract(startTime);
            // Pixel position of the first tick, from TimeToPixel on the gap between startTime and
            // the aligned time.
            double offset = m_mainWindow.TimelineUI.TimelineCalc.TimeToPixel(deltaStartTime);
            double currentOffset = offset;

            #endregion Align startTime with major tick

            // Daylight-saving start and end for startTime's year; only their day of year is used
            // below, to spot ticks whose local date is a change day.
            DaylightTime daylightChanges = TimeZone.CurrentTimeZone.GetDaylightChanges(startTime.Year);
            DateTime currentTimeUtc = midnightTime;
            DateTime DSTStartTime = daylightChanges.Start;
            DateTime DSTEndTime = daylightChanges.End;
            TimeSpan deltaTime = daylightChanges.Delta;

            bool flagTickToDraw;
            TickType tickType;

            do
            {               
                #region Draw ticks

                // On change days the local time comes from the fixed end-of-DST offset (plus Delta
                // on the end day) instead of ToLocalTime; on other days ToLocalTime alone decides
                // major ticks.
                DateTime localStandardTime = ConvertToLocalStandardTime(currentTimeUtc);
                DateTime currentTimeLocal = currentTimeUtc.ToLocalTime();
                if (currentTimeLocal.DayOfYear == DSTStartTime.DayOfYear)
                {
                    flagTickToDraw = CheckForDisplay(localStandardTime, m_majorTickTime);
                }
                else if (currentTimeLocal.DayOfYear == DSTEndTime.DayOfYear)
                {
                    flagTickToDraw = CheckForDisplay(localStandardTime.Add(deltaTime), m_majorTickTime);
                }
                else
                {
                    flagTickToDraw = CheckForDisplay(currentTimeLocal, m_majorTickTime);
                }

                if (flagTickToDraw)
                {
                    tickType = TickType.Major;
                }
                else
                {
                    tickType = TickType.Minor;
                }
                AddTick(currentOffset, tickType, currentTimeUtc);

                #endregion Draw Ticks

                #region Draw Labels

                // Using the same per-day choice of local time, a label requires the unit field to
                // be a multiple of both the step and the label interval; minutes with step 5 and
                // label interval 30 label only :00 and :30.
                if (currentTimeUtc.ToLocalTime().DayOfYear == DSTStartTime.DayOfYear)
                {
                    // At minimum zoom, no label is drawn at local hour 23 on change days.
                    if ((currentTimeLocal.Hour == 23) && (isMinimumZoomLevel == true))
                    {
                        flagTickToDraw = false;
                    }
                    else
                    {
                        flagTickToDraw = CheckForDisplay(localStandardTime, m_timePerUnit)
                            && CheckForDisplay(localStandardTime, m_labelTime);
                    }
                }
                else if (currentTimeLocal.DayOfYear == DSTEndTime.DayOfYear)
                {
                    if ((currentTimeLocal.Hour == 23) && (isMinimumZoomLevel == true))
                    {
                        flagTickToDraw = false;
                    }
                    else
                    {
                        flagTickToDraw = CheckForDisplay(localStandardTime.Add(deltaTime), m_timePerUnit)
                            && CheckForDisplay(localStandardTime.Add(deltaTime), m_labelTime);
                    }
                }
                else 
                {
                    flagTickToDraw = CheckForDisplay(currentTimeLocal, m_timePerUnit)
                        && CheckForDisplay(currentTimeLocal, m_labelTime);
                }

                if (flagTickToDraw)
                {
                    // HH and mm are joined without a separator, so 14:30 local gives "1430".
                    string timestamp = string.Format("{0:HH}{0:mm}", currentTimeLocal);
                    // The label's left edge starts TickToLabelOffset pixels before the tick
                    // position.
                    AddLabel(currentOffset - TickToLabelOffset, timestamp);
                }

                #endregion Draw Labels

                // Advances the UTC time by one step while the offset grows by m_pixelPerUnit; an
                // unknown unit type leaves the time unchanged.
                switch (m_unitType)
                {
                    case UnitType.Hour:
                        currentTimeUtc = currentTimeUtc.AddHours(m_timePerUnit);
                        break;
                    case UnitType.Minute:
                        currentTimeUtc = currentTimeUtc.AddMinutes(m_timePerUnit);
                        break;
                    case UnitType.Second:
                        currentTimeUtc = currentTimeUtc.AddSeconds(m_timePerUnit);
                        break;
                }
                
                // The do-while draws at least one tick even if the first offset is past Width, and
                // it exits after the first offset beyond Width. With Width 500, spacing 60 and
                // first offset 20, ticks fall at 20, 80, … 500, and the loop exits at 560.
                currentOffset += m_pixelPerUnit;
            }
            while (currentOffset <= Width);

            // Step back to the last tick drawn.
            m_startTime = startTime;
            // Undoes the last advance, so currentOffset and currentTimeUtc describe the last tick
            // drawn (560 back to 500 in the example).
            currentOffset -= m_pixelPerUnit;
            switch (m_unitType)
            {
                case UnitType.Hour:
                    currentTimeUtc = currentTimeUtc.AddHours(-m_timePerUnit);
                    break;
                case UnitType.Minute:
                    currentTimeUtc = currentTimeUtc.AddMinutes(-m_timePerUnit);
                    break;
                case UnitType.Second:
                    currentTimeUtc = currentTimeUtc.AddSeconds(-m_timePerUnit);
                    break;
            }

            #region Set EndTime
            // If the whole width spans more time than lies between startTime and currentTime, the
            // end is clamped to currentTime. Otherwise it is the last tick's time plus the time
            // for the pixels left after that tick, which is 0 pixels in the example above.
            TimeSpan width = m_timelineCalc.PixelToTime(Width);
            TimeSpan timeFromStart = currentTime - startTime;
            if (width > timeFromStart)
            {
                m_endTime = currentTime;
            }
            else
            {
                TimeSpan currentToWidth = m_timelineCalc.PixelToTime(Width - currentOffset);
                m_endTime = currentTimeUtc.Add(currentToWidth);
            }
            #endregion Set EndTime
        }

#endregion Drawing Ticks and Labels for Timeline

        #region Private Methods

        /// <summary>
        /// Called from the constructor after Width is set. All pens use the GridColor resource, and
        /// ticks are 5-pixel vertical lines starting at y 0, so AddTick needs only a horizontal
        /// translation.
        /// </summary>
        private void InitializeDrawingTicks()
        {
            m_timebandDrawing = new DrawingGroup();

            m_minorTickDrawing = new GeometryDrawing(
                (Brush)null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), MinorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(0, TickHeight)));

            m_majorTickDrawing = new GeometryDrawing(
                (Brush)null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), MajorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(0, TickHeight)));

            m_widthMarkerDrawing = new GeometryDrawing(
                (Brush)null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), MinorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(Width, 0)));

            m_timebandDrawing.Children.Add(m_widthMarkerDrawing);
        }

#endregion
    }
}
