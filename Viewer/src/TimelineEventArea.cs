/*
 * Builds one WPF DrawingGroup that holds the timeline header: a top border line, vertical dividers
 * at local midnights, day-name and date labels beside each divider, and a filled live box with its
 * caption. Width and height are fixed at construction and bound every shape: labels are clipped so
 * they never extend past the right edge, and a label with no room at all is not created. Callers
 * build the instance, call DrawLineDayDate and DrawLiveBox, then render EventAreaDrawing. Each
 * drawing call only appends children, and the class has no method that removes them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace Viewer
{
    /// <summary>
    /// This class draws the days and date labels in live view, based on the size of the days divisions.
    /// Day and date label will move with timeline, independent from TimelineEventArea.
    /// </summary>
    public sealed class TimelineEventArea
    {
        #region Constants

        private const double DayTopMargin = 6;
        private const double DateTopMargin = 18;
        /// <summary>
        /// Used three ways for the live caption: its vertical offset, its horizontal inset from the
        /// box edge, and the amount taken off the box width for the clip.
        /// </summary>
        private const double LiveLabelOffset = 8;
        /// <summary>
        /// Pixel threshold used in DrawLineDayDate: a drawn midnight divider whose left margin is
        /// below this value suppresses the start-time labels at x = 0.
        /// </summary>
        private const double DateDisplayLeftLimit = 140;
        private const string DateDisplayFont = "MS Shell Dialog";

        #endregion

        #region Member Variables

        /// <summary>
        /// Children render in insertion order, so anything added later paints over what was added
        /// earlier.
        /// </summary>
        private DrawingGroup m_eventAreaDrawing;
        private GeometryDrawing m_widthMarkerDrawing;

        /// <summary>
        /// Width sets the length of the top line and the clip width of labels; height sets the
        /// length of the dividers and the live box height.
        /// </summary>
        private double m_width;
        private double m_height;

        #endregion

        #region Member Methods

        /// <summary>
        /// Provides access to the Drawing group
        /// </summary>
        public DrawingGroup EventAreaDrawing
        {
            get
            {
                return m_eventAreaDrawing;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TimelineEventArea(double width, double height)
        {
            m_width = width;
            m_height = height;

            InitializeDrawing();
        }

        /// <summary>
        /// Initialize the drawing context
        /// </summary>
        private void InitializeDrawing()
        {
            m_eventAreaDrawing = new DrawingGroup();
            // Added as the first child, so the top border lies beneath every divider, label and
            // box added later.
            m_widthMarkerDrawing = new GeometryDrawing(null, new Pen(new SolidColorBrush(Colors.Black), 1), new LineGeometry(new System.Windows.Point(0, 0), new System.Windows.Point(this.m_width, 0)));
            m_eventAreaDrawing.Children.Add(m_widthMarkerDrawing);
        }

        /// <summary>
        /// Method to create a vertical day divider line
        /// </summary>
        private DrawingGroup CreateVerticalLine(double leftMargin)
        {
            // The line is built at x = 0 and moved by the TranslateTransform, so each divider is
            // the same geometry placed at a different offset.
            GeometryDrawing lineDrawing = new GeometryDrawing(null, new Pen(new SolidColorBrush(Colors.Black), 1), new LineGeometry(new System.Windows.Point(0, 0), new System.Windows.Point(0, this.m_height)));
            return new DrawingGroup
            {
                Children = { lineDrawing },
                Transform = new TranslateTransform(leftMargin, 0)
            };
        }

        /// <summary>
        /// Method to create a day or date label
        /// </summary>
        private DrawingGroup CreateDayDateLabel(double topMargin, double leftMargin, string labelContent)
        {
            // The CultureInfo resource must hold a culture name string; FindResource throws when
            // the key is missing, and GetCultureInfo throws for an unknown name.
            String cultureInfoCode = (String)Application.Current.FindResource("CultureInfo");
            CultureInfo info = CultureInfo.GetCultureInfo(cultureInfoCode);
            FontFamily fontFamily = new FontFamily(DateDisplayFont);
            Typeface trpFace = new Typeface(fontFamily, System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Expanded);
            FormattedText formattedLabel = new FormattedText(labelContent, info, FlowDirection.LeftToRight, trpFace, 11, (System.Windows.Media.Brush)Application.Current.FindResource("GridColor"));

            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext context = drawingVisual.RenderOpen())
			{                
                // Text is drawn at x = 0 in local space; its horizontal position comes only from
                // the transform applied at the end.
                context.DrawText(formattedLabel, new System.Windows.Point(0, topMargin));
			}

            DrawingGroup day = new DrawingGroup();
            // Clip width is the room from the label's left edge to the right end of the area.
            // Example: m_width 800 and leftMargin 785 leave 15 px of visible text; leftMargin 800
            // or more leaves none.
            double dateWidth = m_width - leftMargin;
            if (dateWidth > 0)
            {
                RectangleGeometry day_rect = new RectangleGeometry();
                day_rect.Rect = new Rect(0, topMargin, dateWidth, formattedLabel.Height);
                day.ClipGeometry = day_rect;
            }
            else
            {
                // Null means there is nothing to add; AddLineDayDate checks for it before adding.
                return null;
            }

            day.Children.Add(drawingVisual.Drawing);
            day.Transform = new TranslateTransform(leftMargin, 0);

            return day;
        }

        /// <summary>
        /// Creates DrawingGroup containing live box
        /// </summary>
        private DrawingGroup CreateLiveBox(double leftMargin, double width)
        {
            RectangleGeometry topRect = new RectangleGeometry();
            topRect.Rect = new System.Windows.Rect(0, 0, width, m_height + 1);
            // Filled with the TimelineLiveBoxColor resource and outlined with a 1 px black pen;
            // the rectangle is one pixel taller than m_height.
            GeometryDrawing boxDrawing = new GeometryDrawing((Brush)Application.Current.FindResource("TimelineLiveBoxColor"), new Pen(new SolidColorBrush(Colors.Black), 1), topRect);
            return new DrawingGroup
            {
                Children = { boxDrawing },
                Transform = new TranslateTransform(leftMargin, 0)
            };
        }

        /// <summary>
        /// Creates DrawingGroup containing live label
        /// </summary>
        private DrawingGroup CreateLiveLabel(double leftMargin, double liveBoxWidth)
        {
            String cultureInfoCode = (String)Application.Current.FindResource("CultureInfo");
            CultureInfo info = CultureInfo.GetCultureInfo(cultureInfoCode);
            FontFamily fontFamily = new FontFamily(DateDisplayFont);
            Typeface trpFace = new Typeface(fontFamily, System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Expanded);
            // The caption comes from the VWLiveViewMode resource and is drawn in black, unlike the
            // day and date labels, which use the GridColor resource.
            FormattedText formattedLabel = new FormattedText(Application.Current.FindResource("VWLiveViewMode").ToString(), info, FlowDirection.LeftToRight, trpFace, 11, new SolidColorBrush(Colors.Black));
            
            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext context = drawingVisual.RenderOpen())
            {
                context.DrawText(formattedLabel, new System.Windows.Point(0, LiveLabelOffset));
            }

            DrawingGroup day = new DrawingGroup();
            // Example: a 60 px box clips the caption to 52 px; a box 8 px wide or narrower
            // produces no caption.
            double labelWidth = liveBoxWidth - LiveLabelOffset;
            if (labelWidth > 0)
            {
                RectangleGeometry day_rect = new RectangleGeometry();
                day_rect.Rect = new Rect(0, LiveLabelOffset, labelWidth, formattedLabel.Height);
                day.ClipGeometry = day_rect;
            }
            else
            {
                return null;
            }

            day.Children.Add(drawingVisual.Drawing);
            // Shifted right by the offset so the caption starts inside the box rather than on its
            // left edge.
            day.Transform = new TranslateTransform(leftMargin + LiveLabelOffset, 0);

            return day;
        }

        /// <summary>
        /// Method to add DayDate labels
        /// </summary>
        private void AddLineDayDate(double position, string day, string date)
        {
            // Add the day divider line
            m_eventAreaDrawing.Children.Add(CreateVerticalLine(position));

            // Add days
            position += 5;
            // Both labels start 5 px right of the divider; the day name sits at y 9 and the date
            // at y 24, and each is clipped independently against the area width.
            DrawingGroup dlbl = CreateDayDateLabel(9, position, day);
            if (dlbl != null)
            {
                m_eventAreaDrawing.Children.Add(dlbl);
            }

            // Add dates
            DrawingGroup xlbl = CreateDayDateLabel(24, position, ViewerUIUtilities.GetCurrentDateTimeFormat(date).ToShortDateString());
            if (xlbl != null)
            {
                m_eventAreaDrawing.Children.Add(xlbl);
            }
        }

        /// <summary>
        /// Method to draw the Line DayDates
        /// This setup is to keep the day date label always visible at the left side of screen
        /// </summary>
        public void DrawLineDayDate(TimelineTimeband objTimeband, DateTime startTime)
        {
            string strTempDay;
            bool canDrawStartTimeDayDate = true;

            foreach (System.Windows.UIElement child in objTimeband.Children)
            {
                // Only Path children with a Tag count; the Tag is cast to DateTime, so any other
                // Tag type throws InvalidCastException.
                System.Windows.Shapes.Path objLine = child as System.Windows.Shapes.Path;
                if (objLine != null && objLine.Tag != null)
                {
                    DateTime dtTemp = (DateTime)objLine.Tag;
                    // Converted to local time so the midnight test below checks local day
                    // boundaries rather than UTC ones.
                    dtTemp = dtTemp.ToLocalTime();
                    // Boundaries later than the current time are skipped.
                    if(dtTemp < DateTime.Now)
                    {
                        // Verify if it is a new day event
                        if (dtTemp.Hour == 0 && dtTemp.Minute == 0 && dtTemp.Second == 0 )
                        {                            
                            // DayOfWeek.ToString yields the English enum name, which is the form
                            // GetTranslatedDayOfTheWeek expects.
                            strTempDay = GetTranslatedDayOfTheWeek( dtTemp.DayOfWeek.ToString() );

                            // There are more day limits to draw. Don't draw the date for Start Time
                            AddLineDayDate(objLine.Margin.Left + 1, strTempDay, dtTemp.ToShortDateString());
                            if (canDrawStartTimeDayDate)
                            {                                
                                // Example: a divider at left margin 100 clears the flag and no
                                // start-time labels are drawn; at 300 the flag stays set and
                                // labels for the start day are also drawn at x = 0.
                                if (objLine.Margin.Left < DateDisplayLeftLimit)
                                {
                                    canDrawStartTimeDayDate = false;
                                }
                            }                            
                        }
                    }                    
                }
            }

            // Draw day date for start time
            if (canDrawStartTimeDayDate)
            {                
                // The start time is converted to local time, as the divider tags are, so the day
                // name and date agree with the midnight dividers.
                strTempDay = GetTranslatedDayOfTheWeek( startTime.ToLocalTime().DayOfWeek.ToString() );

                // No other day limit found to draw day date, draw for Start Time
                AddLineDayDate(0, strTempDay, startTime.ToLocalTime().ToShortDateString());
            }
        }

        /// <summary>
        /// Translates day of the week based on the locale
        /// </summary>
        private string GetTranslatedDayOfTheWeek(String day)
        {
            // When no English name matches, the input comes back unchanged.
            string strTempDay = day;       
            // Each check is independent; because the names differ, at most one assignment happens.
            // String.Compare here is culture-sensitive and case-sensitive.
            if (String.Compare( day, "Monday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantMonday").ToString();
            }
            if (String.Compare( day, "Tuesday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantTuesday").ToString();
            }
            if (String.Compare( day, "Wednesday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantWednesday").ToString();
            }
            if (String.Compare( day, "Thursday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantThursday").ToString();
            }
            if (String.Compare( day, "Friday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantFriday").ToString();
            }
            if (String.Compare( day, "Saturday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantSaturday").ToString();
            }
            if (String.Compare( day, "Sunday") == 0)
            {
                strTempDay = Application.Current.FindResource("stringConstantSunday").ToString();
            }
            return strTempDay;
        }
        
        /// <summary>
        /// Draw live box and live label
        /// </summary>
        public void DrawLiveBox(double position, double width)
        {
            // The box is added before its caption so the caption paints over the fill.
            m_eventAreaDrawing.Children.Add(CreateLiveBox(position, width));

            DrawingGroup lbl = CreateLiveLabel(position, width);
            if (lbl != null)
            {
                m_eventAreaDrawing.Children.Add(lbl);
            }
        }

        #endregion
    }
}
