using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for VideoSegment.xaml
    /// </summary>
    public sealed partial class VideoSegment : FrameworkElement
    {
        #region Data Members
        //Draw video segment
        private Collection<Visual> m_visualList;
        /// <summary>
        /// Draw order follows m_visualList: the segment fill first, then the edges on top.
        /// </summary>
        private DrawingVisual m_visSegment;

        //Draw left and right edge
        private DrawingVisual m_visLeftEdge;
        private DrawingVisual m_visRightEdge;

        //Segment start and end
        private DateTime m_startDateTime;
        private DateTime m_endDateTime;

        //Rect to define the property of SolidColorBrush
        private Rect m_rect;

        //The status of left edge and right edge
        private bool m_isLeftEdgeSelected;
        private bool m_isRightEdgeSelected;
        private bool m_isMoveCreateSegment;

        //Used for mouse moving speed
        private bool m_isMouseCursorBusy;
        #endregion

        #region CTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public VideoSegment()
        {
            InitializeComponent();
            m_visualList = new Collection<Visual>();

            m_visSegment = new DrawingVisual();
            m_visLeftEdge = new DrawingVisual();
            m_visRightEdge = new DrawingVisual();

            // FindResource throws if these keys are not found in the element's resource scope at
            // construction time. The casts require double values.
            m_visSegment.Opacity = (double)(this.FindResource("SegmentOpacity"));
            m_visLeftEdge.Opacity = (double)(this.FindResource("EdgeOpacity"));
            m_visRightEdge.Opacity = m_visLeftEdge.Opacity;

            //Add visualchild
            this.AddVisualChild(m_visSegment);
            // Each visual is also added as a logical child, so resource lookup and inheritance
            // reach it.
            this.AddLogicalChild(m_visSegment);

            this.AddVisualChild(m_visLeftEdge);
            this.AddLogicalChild(m_visLeftEdge);

            this.AddVisualChild(m_visRightEdge);
            this.AddLogicalChild(m_visRightEdge);

            // GetVisualChild indexes this list, so its order and length have to match
            // VisualChildrenCount.
            m_visualList.Add(m_visSegment);
            m_visualList.Add(m_visLeftEdge);
            m_visualList.Add(m_visRightEdge);
        }


        public System.DateTime StartTime
        {
            get
            {
                return m_startDateTime;
            }
            set
            {
                m_startDateTime = value;
            }
        }

        public System.DateTime EndTime
        {
            get
            {
                return m_endDateTime;
            }
            set
            {
                m_endDateTime = value;
            }
        }
        #endregion

        #region Event Func
        /// <summary>
        /// Event handler for the Loaded event.
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the RoutedEventHandler event</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Uses Width and Height, not ActualWidth, so the size must be set explicitly. An unset
            // Width is NaN, and a NaN rect draws nothing.
            m_rect = new System.Windows.Rect(0, 0, this.Width, this.Height);
            this.DrawVisualSegment();
            this.DrawEdges();
        }

        #region GetVisual
        /// <summary>
        /// Get video segment and left and right edge
        /// </summary>
        /// <param name="index">visual index</param>
        protected override Visual GetVisualChild(int index)
        {
            // WPF only asks for indexes below VisualChildrenCount, which is always 3 once the
            // constructor has run.
            return m_visualList[index];
        }

        /// <summary>
        /// Get Visualchild count
        /// </summary>
        protected override int VisualChildrenCount
        {
            get 
            {
                int count = 0;
                if (m_visLeftEdge != null)
                {
                    count++;
                }
                if (m_visRightEdge != null)
                {
                    count++;
                }
                if (m_visSegment != null)
                {
                    count++;
                }
                return count;
            }
        }
        #endregion

        /// <summary>
        /// Draw visual segment
        /// </summary>
        private void DrawVisualSegment()
        {
            //Draw segment bar
            using (DrawingContext dc = m_visSegment.RenderOpen())
            {
                // A zero or unset width still opens and closes the context, which clears whatever
                // was drawn before.
                if (this.Width > 0)
                {
                    dc.DrawRectangle(System.Windows.Media.Brushes.Red, null, m_rect);
                }
                else
                {
                    dc.DrawRectangle(null, null, m_rect);
                }
            }
        }
        
        /// <summary>
        /// Draw left and right edge of the segment
        /// </summary>
        private void DrawEdges()
        {
            //Draw left segment edge
            using (DrawingContext dc = this.m_visLeftEdge.RenderOpen())
            {
                if (this.Width > 0)
                {
                    dc.DrawLine((Pen)(this.FindResource("VideoSegmentPen")), m_rect.TopLeft, m_rect.BottomLeft);
                }
                else
                {
                    // A null pen draws nothing, so the old edge lines are cleared when the width
                    // is not positive.
                    dc.DrawLine(null, m_rect.TopLeft, m_rect.BottomLeft);
                }
            }

            //Draw right segment edge
            using (DrawingContext dc = this.m_visRightEdge.RenderOpen())
            {
                if (this.Width > 0)
                {
                    dc.DrawLine((Pen)(this.FindResource("VideoSegmentPen")), m_rect.TopRight, m_rect.BottomRight);
                }
                else
                {
                    dc.DrawLine(null, m_rect.TopRight, m_rect.BottomRight);
                }
            }
        }

        /// <summary>
        /// Switch wait cursor only once when moving mouse cursor fast
        /// </summary>
        public void SetMouseCursorBusy(bool isBusy)
        {
            m_isMouseCursorBusy = isBusy;
        }

        /// <summary>
        /// Event handler for the segment size changed event.
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the size changed event</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width and Height are reread here, so the rect stays anchored at 0,0. Example: Width
            // 120 puts the right edge line at X 120.
            m_rect.Width = this.Width;
            m_rect.Height = this.Height;

            this.DrawVisualSegment();
            this.DrawEdges();
        }

        /// <summary>
        /// Event handler for the MouseMove event
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the mouse event</param>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(this);

            // While busy, only the wait cursor is shown. Edge selection and capture are skipped
            // until the caller clears the flag.
            if (m_isMouseCursorBusy)
            {
                //Moving mouse cursor so fast, need to twinkle cursor somehow
                this.Cursor = System.Windows.Input.Cursors.Wait;
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //Mouse Pressed
                Mouse.Capture(this);

                if (m_isMoveCreateSegment)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }

                //Resize video segmnet edge
                if (m_isLeftEdgeSelected)
                {
                    //Change to left size cursor
                    this.Cursor = (Cursor)(this.FindResource("LeftResize"));
                    return;
                }
                else if (m_isRightEdgeSelected)
                {
                    //Change to right side cursor
                    this.Cursor = (Cursor)(this.FindResource("RightResize"));
                    return;
                }
            }
            else
            {
                //Mouse up or left
                //Trigger the right cursor type chanage
                if ((mousePoint.X >= m_rect.X) && (mousePoint.X < (m_rect.X + 1)))
                {
                    this.Cursor = (Cursor)(this.FindResource("LeftResize"));
                    return;
                }
                else if ((mousePoint.X > (m_rect.X + m_rect.Width - 1)) && (mousePoint.X <= (m_rect.X + m_rect.Width)))
                {
                    this.Cursor = (Cursor)(this.FindResource("RightResize"));
                    return;
                }
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Event handler for the MouseLeftButton down event
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains the state of the mouse button</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Which edge is selected depends on the cursor set by the last unpressed MouseMove.
            // The comparison relies on FindResource returning the same shared cursor instance.
            if (this.Cursor == (Cursor)(this.FindResource("LeftResize")))
            {
                m_isLeftEdgeSelected = true;
                m_isRightEdgeSelected = false;
            }
            else if (this.Cursor == (Cursor)(this.FindResource("RightResize")))
            {
                m_isRightEdgeSelected = true;
                m_isLeftEdgeSelected = false;
            }
            else
            {
                m_isLeftEdgeSelected = false;
                m_isRightEdgeSelected = false;
            }
        }

        /// <summary>
        /// Event handler for the MouseLeftButton up event
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains the state of the mouse button</param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // All drag states are reset on release, including a move-create drag set from outside.
            Mouse.Capture(null);
            m_isLeftEdgeSelected = false;
            m_isRightEdgeSelected = false;
            m_isMoveCreateSegment = false;
        }
        # endregion
        
        #region properties

        public bool IsMoveCreateSegment
        {
            get
            {
                return m_isMoveCreateSegment;
            }
            set
            {
                m_isMoveCreateSegment = value;
            }
        }

        public bool IsLeftEdgeSelected
        {
            get
            {
                return m_isLeftEdgeSelected;
            }
            set
            {
                m_isLeftEdgeSelected = value;
            }
        }

        public bool IsRightEdgeSelected
        {
            get
            {
                return m_isRightEdgeSelected;
            }
            set
            {
                m_isRightEdgeSelected = value;
            }
        }
        #endregion
    }
}
