/*
 * Draws a horizontal time band into one DrawingGroup that callers read through TimebandDrawing.
 * The constructor sizes the grid, then builds the clipped group with its bottom border and the
 * shared tick and day-line geometries, which all read Width and Height. DrawTimeband walks forward
 * one tick at a time from midnight of the start day. At each step it adds a day label and start
 * line at midnight, a major tick with an HHMM label where the minute count is a multiple of the
 * zoom level's label spacing, or a minor tick otherwise. Each Add method wraps a shared drawing in
 * its own DrawingGroup with a TranslateTransform and appends it, so marks build up across calls;
 * exceptions in both entry points are caught and dropped.
 */
using System;
using System.Globalization;

#region WPF/WinForms namespaces.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
#endregion

namespace Viewer
{
    public sealed partial class RecordingSchedTimeband : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Font and size are shared by tick and day labels; the bottom margin is the gap in pixels
        /// between a tick label's bottom edge and the band's bottom edge.
        /// </summary>
        const string TickLabelFont = "MS Shell Dialog";
        const double TickLabelBottomMargin = 5.3;
        const double TickLabelFontSize = 9;

        /// <summary>
        /// Ticks are 5 px tall and the widths are pen thicknesses; half of each width is added to a
        /// tick's x so the centred stroke begins exactly at the given position.
        /// </summary>
        const double TickHeight = 5;
        const double MinorTickWidth = 1;
        const double MajorTickWidth = 3;

        const double DayLabelOffset = 5;
        const double DayLabelFontSize = 14.0;

        /// <summary>
        /// A tick label starts 9 px left of its tick's position.
        /// </summary>
        const double TickToLabelOffset = 9;

        /// <summary>
        /// Minutes between labelled major ticks for zoom levels 1 to 5, read by GetMinutePerLabel;
        /// the modulo test uses TotalMinutes, which counts whole days too, and each value divides
        /// 1440, so the label pattern repeats identically every day.
        /// </summary>
        const int MinutePerLabelZoom5 = 10;//ten minutes
        const int MinutePerLabelZoom4 = 30;//half hour
        const int MinutePerLabelZoom3 = 60;//one hour
        const int MinutePerLabelZoom2 = 60;//one hour
        const int MinutePerLabelZoom1 = 120;//two hours
        /// <summary>
        /// Their difference, 7, is the day index DrawTimeband treats as the dummy day, whose labels
        /// are drawn in GridColor; GetMaxTimebandDay returns one or the other by tab.
        /// </summary>
        const int MaxTimebandDayNormal = 8; //the maximum day for timeband display. include day 0 which is empty
        const int MaxTimebandDaySpecial = 1; //the maximum day for timeband display. in specific day, only display timeband of specific day
        const int MinZoomLevel = 1;
        const int MaxZoomLevel = 5;
        
        /// <summary>
        /// The three GeometryDrawings are built once and shared by every tick or day line; each
        /// placement gets its own wrapping group and transform inside m_timebandDrawing.
        /// </summary>
        DrawingGroup m_timebandDrawing;
        GeometryDrawing m_minorTickDrawing;
        GeometryDrawing m_majorTickDrawing;
        GeometryDrawing m_startDayLineDrawing;

        /// <summary>
        /// Nothing in this class attaches the group to the grid's visuals, so the caller renders it
        /// from here; it stays null if initialization failed before InitializeBasicComponents
        /// created it.
        /// </summary>
        public DrawingGroup TimebandDrawing
        {
            get
            {
                return m_timebandDrawing;               
            }
        }

        /// <summary>
        /// Width and Height must be set before the two Initialize calls, since the clip rectangle,
        /// border line and start-day line take their lengths from them. Any exception, such as
        /// FindResource not finding a key, is swallowed and can leave m_timebandDrawing or the tick
        /// drawings null; DrawTimeband's own catch then absorbs the resulting failures.
        /// </summary>
        public RecordingSchedTimeband(double width, double height)
        {
            try
            {
                this.Background = (Brush)Application.Current.FindResource("CameraSelectorSearchBackground");
                this.Width = width;
                this.Height = height;
                InitializeBasicComponents();
                InitializeDrawingTicks();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The start-day line spans Height as read now, so a later change to Height does not
        /// lengthen it.
        /// </summary>
        private void InitializeDrawingTicks()
        {
            m_minorTickDrawing = new GeometryDrawing(null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), MinorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(0, TickHeight)));
            m_majorTickDrawing = new GeometryDrawing(null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), MajorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(0, TickHeight)));
            m_startDayLineDrawing = new GeometryDrawing(null,
                new Pen((Brush)Application.Current.FindResource("RecSchedTimebandTimeLabel"), MinorTickWidth),
                new LineGeometry(new Point(0, 0), new Point(0, this.Height)));
        }

        private void InitializeBasicComponents()
        {
            m_timebandDrawing = new DrawingGroup();

            // The bottom border runs along y = Height across the full width; ticks are placed to
            // end one pixel above it.
            GeometryDrawing borderLine = new GeometryDrawing(null,
                new Pen((Brush)Application.Current.FindResource("GridColor"), 1),
                new LineGeometry(new Point(0, this.Height), new Point(this.Width, this.Height)));

            // A corner-to-corner line stroked with the background brush; its bounds span the whole
            // band, so the group's extent starts at (0, 0) and reaches (Width, Height).
            GeometryDrawing background = new GeometryDrawing(null,
                new Pen(this.Background, 1),
                new LineGeometry(new Point(0, 0), new Point(this.Width, this.Height)));

            // The clip hides marks placed at negative offsets, such as the start day's midnight
            // label, or beyond Width.
            RectangleGeometry clipRect = new RectangleGeometry();
            clipRect.Rect = new Rect(0, 0, this.Width, this.Height);
            m_timebandDrawing.ClipGeometry = clipRect;

            m_timebandDrawing.Children.Add(background);
            m_timebandDrawing.Children.Add(borderLine);
         
        }

        private void AddMinorTick(double position)
        {
            DrawingGroup minorTick = new DrawingGroup();
            minorTick.Children.Add(m_minorTickDrawing);
            // Puts the shared minor tick at x = position + 0.5 and y = Height − 6, so its 5 px
            // stroke ends one pixel above the bottom border.
            minorTick.Transform = new TranslateTransform((position + (MinorTickWidth / 2.0)), this.Height - TickHeight - MinorTickWidth);
            m_timebandDrawing.Children.Add(minorTick);
        }

        private void AddMajorTick(double position)
        {
            DrawingGroup majorTick = new DrawingGroup();
            majorTick.Children.Add(m_majorTickDrawing);
            // Same placement as a minor tick but with the 3 px pen, shifted by 1.5 so the thicker
            // stroke still starts at position; the vertical offset also uses MinorTickWidth,
            // keeping both kinds on one baseline.
            majorTick.Transform = new TranslateTransform(position + (MajorTickWidth / 2.0), this.Height - TickHeight - MinorTickWidth);
            m_timebandDrawing.Children.Add(majorTick);
        }

        private void AddTickLabel(double position, string strLabel, bool isDummy)
        {
            // The culture name comes from the CultureInfo resource; an unknown name makes
            // GetCultureInfo throw, which DrawTimeband's catch absorbs, ending drawing at that
            // tick.
            string strCultureInfo = (string)Application.Current.FindResource("CultureInfo");
            CultureInfo culture = CultureInfo.GetCultureInfo(strCultureInfo);
            FontFamily family = new FontFamily(TickLabelFont);
            Typeface typeface = new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.ExtraExpanded);

            FormattedText formatted;
            // isDummy swaps the normal label brush for GridColor.
            if (!isDummy)
            {
                formatted = new FormattedText(
                    strLabel,
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    TickLabelFontSize,
                    (Brush)Application.Current.FindResource("RecSchedTimebandTimeLabel"));
            }
            else
            {
                formatted = new FormattedText(
                    strLabel,
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    TickLabelFontSize,
                    (Brush)Application.Current.FindResource("GridColor"));
            }

            // Rendering into a DrawingVisual and taking its Drawing turns the text into a Drawing
            // that can join the group.
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                dc.DrawText(formatted, new Point(0, 0));
            }

            DrawingGroup textGroup = new DrawingGroup();
            textGroup.Children.Add(drawingVisual.Drawing);
            // Example: with Height 40 and text 12 px tall, the label's top is at 40 − 12 − 5.3 =
            // 22.7 and its left edge at position − 9.
            textGroup.Transform = new TranslateTransform(position - TickToLabelOffset, this.Height - formatted.Height - TickLabelBottomMargin);
            m_timebandDrawing.Children.Add(textGroup);
        }

        /// <summary>
        /// Same rendering as AddTickLabel but at size 14 in LightGreyText (GridColor on the dummy
        /// day), anchored near the top of the band, 5 px right of and below the day's start.
        /// </summary>
        private void AddDayLabel(double position, string strLabel, bool isDummy)
        {
            string strCultureInfo = (string)Application.Current.FindResource("CultureInfo");
            CultureInfo culture = CultureInfo.GetCultureInfo(strCultureInfo);
            FontFamily family = new FontFamily(TickLabelFont);
            Typeface typeface = new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.ExtraExpanded);

            FormattedText formatted;
            if (!isDummy)
            {
                formatted = new FormattedText(
                    strLabel,
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    DayLabelFontSize,
                    (Brush)Application.Current.FindResource("LightGreyText"));
            }
            else
            {
                formatted = new FormattedText(
                    strLabel,
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    DayLabelFontSize,
                    (Brush)Application.Current.FindResource("GridColor"));
            }

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                dc.DrawText(formatted, new Point(0, 0));
            }

            DrawingGroup textGroup = new DrawingGroup();
            textGroup.Children.Add(drawingVisual.Drawing);
            textGroup.Transform = new TranslateTransform(position + DayLabelOffset, DayLabelOffset);
            m_timebandDrawing.Children.Add(textGroup);
        }

        private void AddStartDayLine(double position)
        {
            DrawingGroup startDayLine = new DrawingGroup();
            startDayLine.Children.Add(m_startDayLineDrawing);
            // Places the full-height line so it begins at position, marking where a day after day
            // 0 begins.
            startDayLine.Transform = new TranslateTransform(position + (MinorTickWidth / 2.0), 0);
            m_timebandDrawing.Children.Add(startDayLine);
        }

        /// <summary>
        /// start's day of month selects the day index (1 gives day 0, Monday), its time of day sets
        /// which moment lands at x = 0, and pixelPerTick with minutesPerTick set the scale. The
        /// Timeline tab draws until Width is filled; the Hourly tab draws only while the tick time
        /// is in day 0, so it draws nothing unless start.Day is 1, and any other tab draws nothing.
        /// </summary>
        public void DrawTimeband(DateTime start, double pixelPerTick, int minutesPerTick, int zoomLevel, int tab)
        {
            try
            {
                double pixelPerMinute = pixelPerTick / (double)minutesPerTick;
                // Time since midnight of the same day of month in January of year 1; for a start
                // in that month this is its time of day.
                TimeSpan startTime = start.Subtract(new DateTime(1, 1, start.Day, 0, 0, 0));
                double firstTick = startTime.TotalMinutes * pixelPerMinute;
                // Do not start at the middle.
                double thisTickOffset = 0;
                // Example: start 3 Jan 06:00 with 10 px per 30-minute tick gives pixelPerMinute =
                // 1/3 and firstTick = 360 / 3 = 120, so drawing begins at midnight at x = −120 and
                // reaches 06:00 at x = 0 after twelve ticks.
                if (firstTick > 0)
                {
                    thisTickOffset = -firstTick;
                }


                //set start day
                TimeSpan ts = new TimeSpan(start.Day - 1, 0, 0, 0);
                // An unknown zoom level yields −1, and every whole-minute count is a multiple of
                // −1, so every non-midnight tick then becomes a labelled major tick.
                int minutePerLabel = GetMinutePerLabel(zoomLevel);
                bool isDummy = false;

                // ts is the tick's time measured from day 0's midnight, so ts.Days is the day
                // index and ts.Hours and ts.Minutes the time of day.
                while (((tab == (int)CalendarTimeRangeReportTab.TimelineTab) && (thisTickOffset < Width))
                    || ((tab == (int)CalendarTimeRangeReportTab.HourlyTab)
                        && (ts.Days == 0)))
                {
                    //check is dummy
                    if (ts.Days == (MaxTimebandDayNormal - MaxTimebandDaySpecial))
                    {
                        // Day index 7, the eighth day, is dimmed.
                        isDummy = true;
                    }
                    else
                    {
                        isDummy = false;
                    }

                    // The midnight test runs first, so a day boundary gets a day label instead of
                    // a tick, and on the Hourly tab it gets no mark at all.
                    if ((ts.Hours == 0) && (ts.Minutes == 0))
                    {
                        if (tab == (int)CalendarTimeRangeReportTab.TimelineTab)
                        {
                            AddDayLabel(thisTickOffset, GetDayString(ts.Days), isDummy);
                            if (ts.Days != 0)
                            {
                                AddStartDayLine(thisTickOffset);
                            }
                        }
                    }
                    else if (ts.TotalMinutes % minutePerLabel == 0)
                    {

                        AddMajorTick(thisTickOffset);
                        // Hours and minutes are each padded to two digits with no separator: a ts
                        // of 1 day 09:30 gives "0930".
                        string strTickLabel = ts.Hours.ToString().PadLeft(2, '0') + ts.Minutes.ToString().PadLeft(2, '0');
                        AddTickLabel(thisTickOffset, strTickLabel, isDummy);
                    }
                    else
                    {
                        AddMinorTick(thisTickOffset);
                    }

                    // ts and the offset advance together to keep tick time and x in step;
                    // minutesPerTick must be positive, because at zero ts never advances and, on
                    // the Hourly tab, the loop never ends.
                    ts = ts.Add(new TimeSpan(0, minutesPerTick, 0));
                    thisTickOffset += pixelPerTick;
                }

            }
            catch
            {
            }
        }

        //Get minutes per label
        private int GetMinutePerLabel(int zoomLevel)
        {

            int minutePerLabel;

            // Zoom 1 labels every 120 minutes, 2 and 3 every 60, 4 every 30 and 5 every 10; any
            // other level returns −1.
            switch (zoomLevel)
            {
                case MinZoomLevel:
                    minutePerLabel = MinutePerLabelZoom1;
                    break;

                case 2:
                    minutePerLabel = MinutePerLabelZoom2; 
                    break;

                case 3:
                    minutePerLabel = MinutePerLabelZoom3;
                    break;

                case 4:
                    minutePerLabel = MinutePerLabelZoom4;
                    break;

                case MaxZoomLevel:
                    minutePerLabel = MinutePerLabelZoom5;
                    break;

                default:
                    minutePerLabel = -1;
                    break;
            }

            return minutePerLabel;
        }

        //Get day string from index
        private string GetDayString(int day)
        {
            // Indexes 0–6 map to the Monday–Sunday resource strings, 7 (the dummy day) repeats
            // Monday, and anything else gives an empty label.
            switch (day)
            {
                case 0:
                    return (Application.Current.FindResource("stringConstantMonday")).ToString();
                case 1:
                    return (Application.Current.FindResource("stringConstantTuesday")).ToString();
                case 2:
                    return (Application.Current.FindResource("stringConstantWednesday")).ToString();
                case 3:
                    return (Application.Current.FindResource("stringConstantThursday")).ToString();
                case 4:
                    return (Application.Current.FindResource("stringConstantFriday")).ToString();
                case 5:
                    return (Application.Current.FindResource("stringConstantSaturday")).ToString();
                case 6:
                    return (Application.Current.FindResource("stringConstantSunday")).ToString();
                case 7:
                    return (Application.Current.FindResource("stringConstantMonday")).ToString();
                default:
                    return string.Empty;
            }
        }

        //get maximum day for timeband display.
        private int GetMaxTimebandDay(int tab)
        {
            // The Timeline tab spans 8 days; every other tab value gets 1.
            if (tab == (int)CalendarTimeRangeReportTab.TimelineTab)
            {
                return MaxTimebandDayNormal;
            }
            else
            {
                return MaxTimebandDaySpecial;
            }
        }
                
    }
}
