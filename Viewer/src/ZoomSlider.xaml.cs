/*
 * Wraps a WPF slider that stands for a camera zoom level, converting between zoom values and
 * slider positions so that the digital-zoom part of the range gets a usable share of the track,
 * and drawing markers at the digital and smart digital zoom boundaries. SetZoomSliderProperties
 * has to run first: it stores the rest and limit ranges and the boundaries, sizes the slider,
 * shows and places the markers, then sets ZoomValue. In smart digital mode the slider runs from 0
 * to 10000, with 0 to 3000 for digital zoom and the rest optical, unless the boundary equals
 * MinRestZoom. Otherwise the slider runs over the rest range, possibly widened below its minimum.
 * User changes reach the owner through delegate properties, with ValueChanged held back while
 * dragging, during a mouse-wheel burst and during programmatic updates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for ZoomSlider.xaml
    /// </summary>
    public sealed partial class ZoomSlider : UserControl
    {
        /// <summary>
        /// Scale shared by marker positions and, in smart mode, the slider Maximum.
        /// </summary>
        const int MaxMarkerPosition = 10000;
        /// <summary>
        /// Smallest number of slider units the digital part gets in plain digital mode; see
        /// AdjustSliderRangeToDigZoom.
        /// </summary>
        const int MinDigitalRange = 1500;
        const int OpticalZoomRatio = 7;
        const int DigitalZoomRatio = 3;

        /// <summary>
        /// Dispatch timer to reduce the frequency of OnValueChanged events in case of Mouse wheel scroll
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_scrollTimer;
        /// <summary>
        /// Indicates if the current scroll is using mouse wheel
        /// </summary>
        private bool m_isMousewheelScrollOngoing = false;

        /// <summary>
        /// Indicates if the camera supports digital zoom.
        /// </summary>
        private bool m_digitalZoom = false;
        /// <summary>
        /// Zoom value where digital zoom begins; zoom values at or below it count as digital.
        /// </summary>
        private double m_digZoomBoundary;
        /// <summary>
        /// Indicates if the camera supports smart digital zoom.
        /// </summary>
        private bool m_smartDigitalZoom = false;
        /// <summary>
        /// Used only to decide whether the smart marker shows and where it sits; the conversions
        /// ignore it.
        /// </summary>
        private double m_smartDigZoomBoundary;
        /// <summary>
        /// The rest range bounds the slider and the conversions, while the limit range only feeds
        /// IsDigitalZoomEnabled and marker visibility.
        /// </summary>
        private double m_maxRestZoom;
        private double m_minRestZoom;
        private double m_maxLimitZoom;
        private double m_minLimitZoom;
        /// <summary>
        /// Last value given to the ZoomValue setter. IsInDigitalZoomRange reads it rather than the
        /// live slider, so user drags do not change it.
        /// </summary>
        private double m_zoomValue;
        

        /// <summary>
        /// Brackets slider changes made by this control so that OnValueChanged does not report them
        /// to the owner.
        /// </summary>
        private bool m_isUpdating = false;
        /// <summary>
        /// True between thumb DragStarted and DragCompleted; ValueChanged is withheld then and
        /// raised once when the drag completes.
        /// </summary>
        private bool m_isDragStarted = false;
        private RoutedEventHandler m_valueChangedEventHandler = null;
        private System.Windows.Input.MouseWheelEventHandler m_mouseWheelEventHandler;

        private RoutedEventHandler m_zoomInPressedEventHandler;
        private RoutedEventHandler m_zoomOutPressedEventHandler;
        private RoutedEventHandler m_zoomStopEventHandler;


        public ZoomSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Indicates wheather the slider is in digital zoom range
        /// </summary>
        /// <returns></returns>
        public bool IsInDigitalZoomRange()
        {
            // Example: with boundary 2000, a zoom of 2000 counts as digital and 2001 does not.
            if(IsDigitalZoomEnabled() == true && this.m_zoomValue <= DigitalZoomBoundary )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set all the required properties to ZoomSlider
        /// </summary>
        /// <param name="minRestZoom">Minimum Rest zoom</param>
        /// <param name="maxRestZoom">Maximum Rest zoom</param>
        /// <param name="minLimitZoom">Minimum Limit zoom</param>
        /// <param name="maxLimitZoom">Maximum Limit zoom</param>
        /// <param name="zoomValue">The current zoom value</param>
        /// <param name="digitalZoomBoundary">The boundary from where the digital zoom happens</param>
        /// <param name="digitalZoom">Indicates if the digital zoom is supported</param>
        /// <param name="smartDigitalZoomBoundary"></param>
        /// <param name="smartDigitalZoom">Indicates if the smart digital zoom is supported</param>
        public void SetZoomSliderProperties(double minRestZoom, double maxRestZoom, double minLimitZoom, double maxLimitZoom, 
            double zoomValue, double digitalZoomBoundary, bool digitalZoom,
            double smartDigitalZoomBoundary, bool smartDigitalZoom)
        {
            this.m_minRestZoom = minRestZoom;
            this.m_maxRestZoom = maxRestZoom;
            this.m_minLimitZoom = minLimitZoom;
            this.m_maxLimitZoom = maxLimitZoom;
            this.m_digZoomBoundary = digitalZoomBoundary;
            this.m_digitalZoom = digitalZoom;
            this.m_smartDigZoomBoundary = smartDigitalZoomBoundary;
            this.m_smartDigitalZoom = smartDigitalZoom;

            // Changing Minimum or Maximum can coerce the slider's Value and raise a value change,
            // which the flag keeps from reaching the owner.
            m_isUpdating = true;
            AdjustSliderRangeToDigZoom(digitalZoom, smartDigitalZoom);
            m_isUpdating = false;

            //Show or hide the digital zoom marker
            ShowDigitalZoomMarker(
                (digitalZoom == true && IsDigitalZoomEnabled() == true && (MinRestZoom < digitalZoomBoundary && digitalZoomBoundary < MaxRestZoom)),
                (smartDigitalZoom == true && IsSmartDigitalZoomEnabled() == true && ( SmartDigitalZoomBoundary < DigitalZoomBoundary)) );

            //Now update the marker position
            UpdateDigitalZoomMarkerPosition();

            //Set the current zoom value
            ZoomValue = zoomValue;
        }

        public void ShowDigitalZoomMarker(bool showDZMarker, bool showSDZMarker)
        {
            RectangleDigitalZoomMarkInZoomSlider.Visibility = (showDZMarker == true) ? Visibility.Visible : Visibility.Hidden;
            // A boundary equal to MaxLimitZoom hides the digital marker whatever showDZMarker
            // says; Hidden keeps the rectangle's layout space.
            if (MaxLimitZoom == DigitalZoomBoundary)
            {
                RectangleDigitalZoomMarkInZoomSlider.Visibility = Visibility.Hidden;

            }
            RectangleSmartDigitalZoomMarkInZoomSlider.Visibility = (showSDZMarker == true) ? Visibility.Visible : Visibility.Hidden;
        }
        public void ShowZoomButtons(bool show, bool isCamControl)
        {
            // Collapsed, unlike Hidden, frees the buttons' space. The height of 42 is set only
            // when isCamControl is true, and a later call with false leaves it at 42.
            Visibility visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
            controlButtonZoomOut.Visibility = visibility;
            controlButtonZoomIn.Visibility = visibility;
            if(isCamControl)
            {
                controlSliderZoom.Height = 42;
            }
        }
        #region Private Api
        private void AdjustSliderRangeToDigZoom(bool digitalZoom, bool smartDigitalZoom)
        {
            // Smart mode uses the fixed 0 to 10000 scale, and the conversion methods map zoom
            // values onto it.
            if (smartDigitalZoom == true)
            {
                controlSliderZoom.Minimum = 0;
                controlSliderZoom.Maximum = MaxMarkerPosition;
            }
            else
            {
                controlSliderZoom.Minimum = MinRestZoom;
                controlSliderZoom.Maximum = MaxRestZoom;
                if (digitalZoom == true && IsDigitalZoomEnabled() == true &&
                    (MinRestZoom < DigitalZoomBoundary && DigitalZoomBoundary < MaxRestZoom))
                {
                    // Example: MinRestZoom 1, boundary 1000, MaxLimitZoom above 1000: the range
                    // 999 is below 1500, so Minimum drops by 501 to -500 and the digital part
                    // spans 1500 slider units instead of 999.
                    double digitalZoomRange = System.Math.Abs(MinRestZoom - DigitalZoomBoundary);

                    if (DigitalZoomBoundary < MaxLimitZoom && digitalZoomRange < MinDigitalRange)
                    {
                        controlSliderZoom.Minimum -= MinDigitalRange - digitalZoomRange;
                    }
                }
            }
        }

        private double ConvertSliderValueToZoom(double value)
        {
            double dValue = 0;

            if (m_smartDigitalZoom == true)
            {
                if (IsOnlyOpticalZoom())
                {
                    dValue = ConvertSliderValueToOpticalZoomValue(value, MaxMarkerPosition);
                }
                else
                {
                    // Digital part: slider 0 to 3000 maps linearly onto MinRestZoom to
                    // DigitalZoomBoundary. Example: MinRestZoom 1, boundary 1001, slider 1500
                    // gives a difference of 1500/3000 = 0.5 and a zoom of 1001 - 1000*0.5 = 501.
                    if (value <= DigitalZoomSliderRange())
                    {
                        double digitalZoomSliderRange = DigitalZoomSliderRange();
                        double digitalZoomSliderValueDifference = DigitalZoomSliderRange() - value;
                        double valueDifference = digitalZoomSliderValueDifference / digitalZoomSliderRange;
                        double valueRange = DigitalZoomBoundary - MinRestZoom;
                        dValue = DigitalZoomBoundary - ((valueRange) * valueDifference);
                    }
                    else
                    {
                        dValue = ConvertSliderValueToOpticalZoomValue(value, OpticalZoomSliderRange());
                    }
                }

                value = dValue;
            }
            else
            {
                // Same conditions as the widening in AdjustSliderRangeToDigZoom; when Minimum was
                // not lowered, the formula below returns the value unchanged.
                if (DigitalZoom == true && IsDigitalZoomEnabled() == true &&
                    (MinRestZoom < DigitalZoomBoundary && DigitalZoomBoundary < MaxRestZoom) &&
                    DigitalZoomBoundary < MaxLimitZoom)
                {
                    // Only positions at or below the boundary are rescaled, from [Minimum,
                    // boundary] back to [MinRestZoom, boundary]; above it the slider value already
                    // equals the zoom. Example with Minimum -500, MinRestZoom 1, boundary 1000:
                    // slider -500 gives 1, and slider 250 gives 1 + 750*(999/1500) = 500.5.
                    if (value <= DigitalZoomBoundary)
                    {
                        value = m_minRestZoom + ((value - controlSliderZoom.Minimum) * ((m_digZoomBoundary - m_minRestZoom) / (m_digZoomBoundary - controlSliderZoom.Minimum)));
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Measures down from position 10000, which gives MaxRestZoom, to 10000 -
        /// opticalSliderRange, which gives DigitalZoomBoundary. Example: range 7000, MaxRestZoom
        /// 9999, boundary 1001, slider 6500: 3500/7000 = 0.5 of 8998 is 4499, so the zoom is 5500.
        /// </summary>
        private double ConvertSliderValueToOpticalZoomValue(double sliderPosition, double opticalSliderRange)
        {
            double sliderDifference = MaxMarkerPosition - sliderPosition;
            double opticalZoomDifference = sliderDifference / opticalSliderRange;
            double dOpticalRange = MaxRestZoom - DigitalZoomBoundary;
            return ((MaxRestZoom) - ((dOpticalRange) * (opticalZoomDifference)));
        }

        private double ConvertZoomToSliderValue(double value)
        {
            double dValue = 0;

            if (m_smartDigitalZoom == true)
            {
                // Inverse of ConvertSliderValueToZoom in smart mode. A zoom exactly at the
                // boundary takes the else branch of the inner test and gives 3000, or 0 when
                // the boundary equals MinRestZoom.
                if (value <= DigitalZoomBoundary)
                {
                    double valueRange = DigitalZoomBoundary - MinRestZoom;
                    double valueDifference = DigitalZoomBoundary - value;

                    if (valueDifference != 0)
                    {
                        // Example: MinRestZoom 1, boundary 1001, zoom 501: 500/1000 = 0.5, so the
                        // slider value is 3000 - 1500 = 1500, matching the forward conversion.
                        double digitalZoomValueDifference = valueDifference / valueRange;
                        dValue = DigitalZoomSliderRange() - (DigitalZoomSliderRange() * digitalZoomValueDifference);
                    }
                    else
                    {
                        dValue = (valueRange != 0) ? DigitalZoomSliderRange() : 0;
                    }
                }
                else
                {
                    double range = 0;
                    if (IsOnlyOpticalZoom())
                    {
                        range = MaxMarkerPosition;
                    }
                    else
                    {
                        range = OpticalZoomSliderRange();
                    }

                    // Inverts ConvertSliderValueToOpticalZoomValue: with the same numbers, zoom
                    // 5500 gives 10000 - 7000*(4499/8998) = 6500.
                    double opticalRangeDifference = MaxRestZoom - DigitalZoomBoundary;
                    double opticalRange = MaxRestZoom - value;
                    double opticalZoomDifference = opticalRange / opticalRangeDifference;
                    dValue = MaxMarkerPosition - (range * opticalZoomDifference);
                }

                value = dValue;
            }
            else
            {
                // IsInDigitalZoomRange reads m_zoomValue, which the ZoomValue setter stores before
                // calling here, so it tests the value being converted. Example inverse: zoom 500.5
                // gives -500 + (499.5*1500)/999 = 250.
                if (DigitalZoom == true && IsDigitalZoomEnabled() == true &&
                    (MinRestZoom < DigitalZoomBoundary && DigitalZoomBoundary < MaxRestZoom) &&
                    DigitalZoomBoundary != MaxLimitZoom && IsInDigitalZoomRange() == true)
                {
                    value = controlSliderZoom.Minimum + ((((value - MinRestZoom) * (m_digZoomBoundary - controlSliderZoom.Minimum)) / (m_digZoomBoundary - MinRestZoom)));
                }
            }
            return value;
        }

        private void SetMarkerPosition(int positionDZ)
        {
            double SDZZone = 0;
            double SDZRange = 0;
            double SDZValueDifference = 0;
            double h = 0;
            double hY = 0;
           
            
            if (m_smartDigitalZoom == true)
            {
                // In smart mode the digital marker sits 3/10 of the slider height below its top,
                // matching the 3000 of 10000 slider units given to digital zoom; positionDZ is not
                // used.
                if (RectangleDigitalZoomMarkInZoomSlider.Visibility == Visibility.Visible)//DigitalZoom Mark
                {
                    Thickness marginTop1;
                    // Margin is a Thickness struct, so it is copied, changed and assigned back;
                    // assigning Margin.Top directly would not compile.
                    marginTop1 = RectangleDigitalZoomMarkInZoomSlider.Margin;
                    marginTop1.Top = controlSliderZoom.Margin.Top + (controlSliderZoom.ActualHeight * 3 / 10);
                    RectangleDigitalZoomMarkInZoomSlider.Margin = marginTop1;
                }

                if (RectangleSmartDigitalZoomMarkInZoomSlider.Visibility == Visibility.Visible)//Smart digital zoom mark
                {
                    Thickness marginTop1;
                    marginTop1 = RectangleSmartDigitalZoomMarkInZoomSlider.Margin;
                    // The smart marker falls inside that 3/10 zone in proportion to its boundary's
                    // place between MinRestZoom and DigitalZoomBoundary. Example: height 200,
                    // MinRestZoom 1, boundary 1001, smart boundary 501: 60/1000*500 puts it 30
                    // below the top. A zero range leaves it unmoved.
                    SDZZone = ((controlSliderZoom.ActualHeight * 3) / 10);
                    SDZRange = m_digZoomBoundary - m_minRestZoom;
                    if (SDZRange != 0)
                    {
                        hY = SDZZone / SDZRange;
                        SDZValueDifference = m_smartDigZoomBoundary - m_minRestZoom;
                        h = (SDZValueDifference * hY);
                        marginTop1.Top = controlSliderZoom.Margin.Top + h;
                        RectangleSmartDigitalZoomMarkInZoomSlider.Margin = marginTop1;
                    }
                }
            }
            else
            {
                // Turns positionDZ back into a distance from the top: height minus
                // (positionDZ/10000)*height. Example: position 8571 on a 200-high slider puts the
                // marker about 28.6 below the slider's top margin. Positions outside 0 to 10000
                // leave it unmoved.
                if (positionDZ >= 0 && positionDZ <= MaxMarkerPosition)
                {
                    if (RectangleDigitalZoomMarkInZoomSlider.Visibility == Visibility.Visible)//DigitalZoom Mark
                    {
                        Thickness marginTop1;
                        marginTop1 = RectangleDigitalZoomMarkInZoomSlider.Margin;

                        double height = controlSliderZoom.ActualHeight;
                        double temph = (double)positionDZ / MaxMarkerPosition;
                        double topBuffer = temph * height;
                        topBuffer = height - topBuffer;
                        marginTop1.Top = topBuffer + controlSliderZoom.Margin.Top;
                        RectangleDigitalZoomMarkInZoomSlider.Margin = marginTop1;
                    }
                }
            }
        }

        /// <summary>
        /// Time tick event implementation.Marks de-facto end of the mouse weel scroll.
        /// </summary>
        /// <param name="sender">originator of the event</param>
        /// <param name="e">event arguments</param>
        void OnMousewheelTimerTick(object sender, EventArgs e)
        {
            //Stop the timer and reset the timer.Timer will be reset again when the mouse wheel scroll is done.
            m_scrollTimer.Stop();
            // Clearing the flag first lets the following OnValueChanged pass its gate, so each
            // wheel burst ends with one ValueChanged carrying null arguments, unless a drag or
            // update is under way.
            m_isMousewheelScrollOngoing = false;
            
            //publish  watch value
            OnValueChanged(null, null);
            //free up the resources
            m_scrollTimer.Tick -= new EventHandler(OnMousewheelTimerTick);
            // With the timer dropped, the next wheel event builds a fresh one.
            m_scrollTimer = null;
        }
        #endregion Private Api
        #region Callback
        /// <summary>
        /// Mouse wheel scroll event handler
        /// </summary>
        /// <param name="sender">originator of the event</param>
        /// <param name="e">Mouse wheel relatd event argument</param>
        public void OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Raise the flag  because the sub equent event is resultant of mouse action
            m_isMousewheelScrollOngoing = true;


            //If previous timer exists and is running , then stop it.Then create a new timer and start the timer.
            if (m_scrollTimer == null)
            {
                // The 400 ms interval means ValueChanged waits until 400 ms pass with no further
                // wheel movement.
                m_scrollTimer = new System.Windows.Threading.DispatcherTimer();
                m_scrollTimer.Tick += new EventHandler(OnMousewheelTimerTick);
                m_scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
            }
            else if (m_scrollTimer.IsEnabled)
            {
                m_scrollTimer.Stop();
            }
            // Stopping and starting again restarts the full interval on every wheel event.
            m_scrollTimer.Start();
            
            //call the mouse wheel handler bound by the owner of this control
            if (MouseWheelScroll != null)
            {
                // Unlike ValueChanged, the owner's wheel handler runs at once for every wheel
                // event.
                MouseWheelScroll(sender, e);
            }

        }

        /// <summary>
        /// The single gate for reporting slider changes: nothing is raised during a drag, an open
        /// wheel burst or an update flagged by m_isUpdating.
        /// </summary>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            if (m_isDragStarted == false && m_isMousewheelScrollOngoing == false && ValueChanged != null)
            {
                if (m_isUpdating == false)
                {
                    ValueChanged(sender, e);
                }
            }
        }

        private void OnZoomInPressed(Object sender, RoutedEventArgs e)
        {
            // Each button handler forwards to the owner's delegate when one is set; with none set,
            // the press is ignored.
            if(ZoomInPressed != null)
            {
                ZoomInPressed(sender, e);
            }
        }

        private void OnZoomOutPressed(object sender, RoutedEventArgs e)
        {
            if (ZoomOutPressed != null)
            {
                ZoomOutPressed(sender, e);
            }
        }

        private void OnStopCommand(object sender, RoutedEventArgs e)
        {
            if (ZoomStop != null)
            {
                ZoomStop(sender, e);
            }
        }

        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            m_isDragStarted = true;
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_isDragStarted = false;
            // Raised once per completed drag with null arguments, regardless of m_isUpdating or a
            // wheel burst.
            if (ValueChanged != null)
            {
                ValueChanged(null, null);
            }
        }

        private void OnZoomSliderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Marker offsets depend on ActualHeight, so they are recomputed whenever the slider
            // resizes.
            UpdateDigitalZoomMarkerPosition();
        }

        #endregion Callback


        #region Private Helper

        private void UpdateDigitalZoomMarkerPosition()
        {
            int positionDZ = GetDigiZoomMarkerPosition();

            //Set Marker position
            SetMarkerPosition(positionDZ);
        }

        private bool IsDigitalZoomEnabled()
        {
            // True when the boundary lies strictly inside the limit range, or sits exactly on
            // MaxLimitZoom of a non-empty range. Example: limits 1 to 10000 with boundary 10000
            // give true; limits 5 to 5 with boundary 5 give false.
            bool isEnabled = (MinLimitZoom < m_digZoomBoundary && m_digZoomBoundary < MaxLimitZoom) ||
                           (MinLimitZoom != MaxLimitZoom && m_digZoomBoundary == MaxLimitZoom);

            return isEnabled;
        }

        private bool IsSmartDigitalZoomEnabled()
        {
            return (SmartDigitalZoomBoundary < DigitalZoomBoundary);
        }

        private int GetDigiZoomMarkerPosition()
        {
            double valueRange;
            int positionDZ = 0;

            valueRange = (controlSliderZoom.Maximum - controlSliderZoom.Minimum);
            if (valueRange != 0)
            {
                // Counts down from 10000: a boundary at Minimum gives 10000 and one at Maximum
                // gives 0. Example: Minimum -500, Maximum 9999, boundary 1000 gives 10000 -
                // (1500/10499)*10000, about 8571.29, truncated to 8571. A zero-width slider
                // returns 0.
                positionDZ = (int)(MaxMarkerPosition - ((DigitalZoomBoundary - controlSliderZoom.Minimum) / valueRange) * MaxMarkerPosition);
            }

            return positionDZ;
        }

        private double OpticalZoomSliderRange()
        {
            return (MaxMarkerPosition - (DigitalZoomSliderRange()));
        }

        private double DigitalZoomSliderRange()
        {
            // Fixed share of the 10000-unit smart slider for digital zoom; OpticalZoomSliderRange
            // gets the remaining 7000.
            return (3000);
        }

        private bool IsOnlyOpticalZoom()
        {
            // A boundary at MinRestZoom leaves no digital span, so the whole smart slider is used
            // for optical zoom.
            return (DigitalZoomBoundary == MinRestZoom);
        }

        #endregion Private Helper

        #region Access

        public bool DigitalZoom
        {
            get
            {
                return m_digitalZoom;
            }
        }

        public double DigitalZoomBoundary
        {
            get
            {
                return m_digZoomBoundary;
            }
        }

        public double SmartDigitalZoomBoundary
        {
            get
            {
                return m_smartDigZoomBoundary;
            }
        }

        public double MaxLimitZoom
        {
            get
            {
                return m_maxLimitZoom;
            }
        }

        public double MinLimitZoom
        {
            get
            {
                return m_minLimitZoom;
            }
        }

        public double MaxRestZoom
        {
            get
            {
                return m_maxRestZoom;
            }
        }

        public double MinRestZoom
        {
            get
            {
                return m_minRestZoom;
            }
        }

        public Slider SliderControl
        {
            get
            {
                return (controlSliderZoom);
            }
        }

        public double ZoomValue
        {
            get
            {
                // Converts the live slider position rather than returning m_zoomValue, so it
                // follows user drags.
                return (ConvertSliderValueToZoom(controlSliderZoom.Value));
            }

            set
            {
                // m_zoomValue is stored before converting because the conversion's
                // IsInDigitalZoomRange check reads it, and m_isUpdating keeps the resulting slider
                // move from raising ValueChanged.
                m_isUpdating = true;
                m_zoomValue = value;
                controlSliderZoom.Value = ConvertZoomToSliderValue(value);
                m_isUpdating = false;
            }
        }

        /// <summary>
        /// Event handler property that will be called when the value of slider has changed due to the drag or shift by clicking above or below tumb or place mouse over and scroll
        /// Viewer can bind the function  to do any operation to be performed when the slider changes its state.
        /// </summary>
        public RoutedEventHandler ValueChanged
        {
            get
            {
                return m_valueChangedEventHandler;
            }

            set
            {
                m_valueChangedEventHandler = value;
            }
        }

        /// <summary>
        /// Like the other handler properties this is a plain delegate, so assigning replaces any
        /// earlier handler instead of adding one.
        /// </summary>
        public System.Windows.Input.MouseWheelEventHandler MouseWheelScroll
        {
            get
            {
                return m_mouseWheelEventHandler;
            }
            set
            {
                m_mouseWheelEventHandler = value;
            }
        }

        public RoutedEventHandler ZoomInPressed
        {
            get
            {
                return m_zoomInPressedEventHandler;
            }

            set
            {
                m_zoomInPressedEventHandler = value;
            }
        }

        public RoutedEventHandler ZoomOutPressed
        {
            get
            {
                return m_zoomOutPressedEventHandler;
            }

            set
            {
                m_zoomOutPressedEventHandler = value;
            }
        }

        /// <summary>
        /// Invoked by OnStopCommand when set.
        /// </summary>
        public RoutedEventHandler ZoomStop
        {
            get
            {
                return m_zoomStopEventHandler;
            }

            set
            {
                m_zoomStopEventHandler = value;
            }
        }
        #endregion Access
    }
}
