using System;

namespace Viewer
{
    /// <summary>
    /// This class holds the table of zoom levels that translates Time to Pixel values.
    /// </summary>
    public class TimelineCalculator
    {
        #region Constants
        //  Column index of Tick Display Table.
        private const int MajorTickFrequencyIndex = 0;
        private const int TickFrequencyIndex = 1;
        private const int LabelFrequencyIndex = 2;
        private const int PixelsPerUnitIndex = 3;
        private const int UnitTypeIndex = 4;
        private const int LimitIndex = 5;
        /// <summary>
        /// Must equal the row count of TickDisplayTable. The zoom search and the index guard depend
        /// on it.
        /// </summary>
        private const int RowCount = 8;
        private const int HighestPriorityWidthIndex = 6;
        private const int InitialZoomLevel = 0;
        #endregion Constants

        #region Member variables
        private int m_pixelsPerUnit;
        private int m_timePerUnit;
        private int m_majorTickTime;
        private int m_labelTime;
        private int m_unitType;
        private int m_zoomLevelIndex;
        private int m_zoomLevelLimit;
        private int m_highestPriorityWidthValue;
        #endregion Member variables

        #region Properties
        /// <summary>
        /// Accessor for the number of pixels per unit value
        /// </summary>
        public int PixelsPerUnit
        {
            get { return m_pixelsPerUnit; }
        }

        /// <summary>
        /// Accessor for time per unit value.
        /// </summary>
        public int TimePerUnit
        {
            get { return m_timePerUnit; }
        }

        /// <summary>
        /// Accessor for Major Tick value.
        /// </summary>
        public int MajorTickTime
        {
            get { return m_majorTickTime; }
        }


        /// <summary>
        /// Accessor for Label Time value.  
        /// </summary>
        public int LabelTime
        {
            get { return m_labelTime; }
        }

        /// <summary>
        /// Accessor for Unit Type.
        /// </summary>
        public UnitType UnitType
        {
            get { return (UnitType)m_unitType; }
        }

        /// <summary>
        /// Accessor for the zoom level index.
        /// </summary>
        public int ZoomLevelIndex
        {
            get { return m_zoomLevelIndex; }
        }

        /// <summary>
        /// Accessor for the width value of the Highest priority event.
        /// </summary>
        public int HighestPriorityEventWidth
        {
            get { return m_highestPriorityWidthValue; }
            set { m_highestPriorityWidthValue = value; }
        }

        // See function DateTime UtcRangePanel.PixelToTime( Int32 pixel ).
        // Columns per row (zoom level):
        //       * Major tick interval
        //       * Tick interval
        //       * Label interval
        //       * Pixels per time unit
        //       * Tick/Label unit type
        //       * Zoom slider limit of the previous level
        //       * Width of the highest priority event
        private Int32[,] TickDisplayTable = new Int32[ ,]
		{
			{2,  1,  2, 20, 0,   0, 3},
            {1,  1,  1, 40, 0,  40, 3},
            {60, 30, 60, 40, 1,  80, 4},
			{30, 10, 30, 40, 1, 120, 4},
			{10,  5, 10, 80, 1, 160, 5},
			{ 5,  1,  5, 32, 1, 200, 5},
			{ 5,  1,  1, 53, 1, 240, 6},
			{60, 30, 60, 40, 2, 280, 6}
		};
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Default constructor for TimelineCalculator.  
        /// </summary>
        public TimelineCalculator()
        {
            UpdateZoomValues();
        }

        /// <summary>
        /// This method is used to correctly set the zoom level index and units per timeline values.
        /// The zoom level index value will be used to retrieve the zoom attributes from the TickDisplayTable.
        /// </summary>
        /// <param name="zoomSliderValue"> the value of the zoom slider control and can determine which row in the zoom
        /// table we should retrieve the zoom levels from </param>
        public void SetZoomAndUnits( Int32 zoomSliderValue )
        {
            // Get the zoom limit of the row we are currently using before setting the new zoom level index.  We may not need to
            // do this, so set our defualt value to 0.
            Int32 zoomLevelBefore = 0;
            if ( m_zoomLevelIndex > InitialZoomLevel )
            {
                // The lower bound of the current row's slider range is the previous row's limit.
                // Row 0 uses 0.
                zoomLevelBefore = TickDisplayTable[m_zoomLevelIndex - 1, LimitIndex];
            }

            // If before the zoom level is 0, zoom level limit should be 0.
            // We should just use our "zoomLevelBefore" variable.
            // We only need to determine the m_zoomLevelIndex if the slider value is not whithin the current zoom level limits.
            if ( zoomSliderValue <= zoomLevelBefore || zoomSliderValue > m_zoomLevelLimit )
            {
                //  Find a correct zoom level.
                Int32 zoomLevelFound = InitialZoomLevel;
                // This picks the first row whose limit is at least the slider value. For example,
                // a value of 100 skips the limits 0, 40 and 80 and stops at row 3, whose limit is
                // 120. A value above 280 runs to RowCount, and UpdateZoomValues would then index
                // past the table.
                while ( ( zoomLevelFound < RowCount ) && ( zoomSliderValue > TickDisplayTable[zoomLevelFound, LimitIndex] ) )
                {
                    zoomLevelFound++;
                }

                //  zoom level found. Let't set.
                m_zoomLevelIndex = zoomLevelFound;

                UpdateZoomValues();

                zoomLevelBefore = ( m_zoomLevelIndex > InitialZoomLevel ) ? TickDisplayTable[m_zoomLevelIndex - 1, LimitIndex] : 0;
            }

            // We want to prevent the index from going out of range.  This happens whenever our zoom slider is at max value.
            if ( m_zoomLevelIndex < RowCount - 1 )
            {
                // The last row is excluded here, so its pixels-per-unit comes only from
                // UpdateZoomValues.
                m_pixelsPerUnit = TickDisplayTable[m_zoomLevelIndex, PixelsPerUnitIndex];
            }
        }

        /// <summary>
        /// This method simply retrieves all the zoom level associated values given the current zoom level.
        /// </summary>
        private void UpdateZoomValues()
        {
            // Now retrieve the zoom attributes from the table
            m_majorTickTime = TickDisplayTable[m_zoomLevelIndex, MajorTickFrequencyIndex];
            m_timePerUnit = TickDisplayTable[m_zoomLevelIndex, TickFrequencyIndex];
            m_labelTime = TickDisplayTable[m_zoomLevelIndex, LabelFrequencyIndex];
            m_pixelsPerUnit = TickDisplayTable[m_zoomLevelIndex, PixelsPerUnitIndex];
            m_unitType = TickDisplayTable[m_zoomLevelIndex, UnitTypeIndex];
            m_zoomLevelLimit = TickDisplayTable[m_zoomLevelIndex, LimitIndex];
            m_highestPriorityWidthValue = TickDisplayTable[m_zoomLevelIndex, HighestPriorityWidthIndex];
        }

        /// <summary>
        /// This method converts time to corresponding pixel values.
        /// </summary>
        /// <param name="span">TimeSpan object type</param>
        /// <returns></returns>
        public Double TimeToPixel( TimeSpan span )
        {
            Double pixelValue = 0;

            switch ( (UnitType)m_unitType )
            {
                case Viewer.UnitType.Hour:
                    // Pixels equal the span in units times pixels per tick unit, divided by units
                    // per tick. For example, at row 4 (second units, 5 s per tick, 80 px), 10 s
                    // gives 10 × 80 / 5 = 160 px.
                    pixelValue = span.TotalHours * m_pixelsPerUnit / m_timePerUnit;
                    break;
                case Viewer.UnitType.Minute:
                    pixelValue = span.TotalMinutes * m_pixelsPerUnit / m_timePerUnit;
                    break;
                case Viewer.UnitType.Second:
                    pixelValue = span.TotalSeconds * m_pixelsPerUnit / m_timePerUnit;
                    break;
            }
            return pixelValue;
        }

        /// <summary>
        /// This method converts pixel to corresponding time values.
        /// </summary>
        /// <param name="pixels">pixel value</param>
        /// <returns></returns>
        public TimeSpan PixelToTime( Double pixels )
        {
            TimeSpan timeSpanToReturn = new TimeSpan();

            // This is the inverse of TimeToPixel. For example, at row 4, 160 px gives 160 × 5 / 80
            // = 10 seconds.
            Double time = pixels * m_timePerUnit / m_pixelsPerUnit;

            // An unknown unit type returns a zero TimeSpan. TimeToPixel returns 0 in the same
            // case.
            switch ( (UnitType)m_unitType )
            {
                case Viewer.UnitType.Hour:
                    timeSpanToReturn = TimeSpan.FromHours( time );
                    break;
                case Viewer.UnitType.Minute:
                    timeSpanToReturn = TimeSpan.FromMinutes( time );
                    break;
                case Viewer.UnitType.Second:
                    timeSpanToReturn = TimeSpan.FromSeconds( time );
                    break;
            }
            return timeSpanToReturn;
        }

        public Boolean IsMinimumZoomLevel()
        {
            if ( m_zoomLevelIndex == InitialZoomLevel )
                return true;

            return false;
        }
        #endregion Public Methods
    }
}
