/*
 * Draws one schedule block as two DrawingVisual children: a filled rectangle with an optional
 * selection border, and a single-line label clipped to fit. It also turns mouse input on the block
 * into selection, drag and resize requests. A press records reference points and counts clicks
 * against a fixed timer. A move with the button down snaps the pointer's horizontal travel to a
 * step, clamps it by mode and raises a delta handler without moving the block itself. A release
 * ends the gesture, opens the edit dialog on a second click and raises the drag-and-resize handler
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Timers;
using System.Globalization;

using ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class RecordingScheduleItem : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Milliseconds given to m_clickTimer; a second press counts toward a double click only
        /// while this timer has not yet elapsed.
        /// </summary>
        private const int DoubleClickSpeed = 500;

        /// <summary>
        /// The three identifiers are stored only when all three constructor arguments are
        /// non-empty; otherwise they stay null until set through the properties.
        /// </summary>
        private string m_schedId;

        private string m_camId;

        private string m_ssgId;     // NETWORKPHASETWO-VIEWER-4665 

        /// <summary>
        /// Width limits used to clamp resizing in OnMouseMove; m_minWidth also sets the drag
        /// snapping step, which is m_minWidth / 15.
        /// </summary>
        private double m_minWidth;
        private double m_maxWidth;

        /// <summary>
        /// Largest left margin a drag on tab index 0 or a left resize may reach; a right resize or
        /// drag on tab index 1 instead keeps margin plus width within it.
        /// </summary>
        private double m_maxRightMargin;

        private bool m_isSelected;

        /// <summary>
        /// Set by SetAsDummy, which detaches the mouse handlers and context menu so the block only
        /// displays.
        /// </summary>
        private bool m_isDummy;

        /// <summary>
        /// Reset to zero on every press and release, so it holds only the distance sent to the
        /// handlers during the current gesture.
        /// </summary>
        private double m_offset; // keep track of offset in drag and resize, used to reposition schedule upon AdjustDragEvent

        /// <summary>
        /// 'l' after an accepted or attempted left-resize step, 'r' after a right-resize step;
        /// moves leave it unchanged and nothing here resets it.
        /// </summary>
        private char m_sideMoved; // keep track of the mouse position in relation to item

        /// <summary>
        /// Set by a right-button release; nothing in this class clears it, so readers reset it
        /// through the property.
        /// </summary>
        private bool m_isRightClicked;

        /// <summary>
        /// Each handler is a single delegate replaced by its Set method and cleared by
        /// DeleteEventHandlers; each is checked for null before it is raised.
        /// </summary>
        private event RoutedEventHandler SchedItemSelectHandler;

        private event RoutedEventHandler SchedItemDeselectHandler;

        private event RoutedEventHandler SchedItemDeselectMouseUpHandler;

        private event RoutedEventHandler SchedItemDragDeltaHandler;

        private event RoutedEventHandler SchedItemDragAndResizeHandler;

        private event RoutedEventHandler EditSchedDialogHandler;

        private event RoutedEventHandler SchedItemMoveDragDeltaHandler;

        /// <summary>
        /// Multicast callbacks built up by the Register methods and shrunk by the Unregister
        /// methods; the context menu items invoke them.
        /// </summary>
        private ViewerUIUtilities.EditScheduleCallback EditScheduleCallback;

        private ViewerUIUtilities.DeleteScheduleCallback DeleteScheduleCallback;

        /// <summary>
        /// These start equal to m_camId and m_ssgId; OnMouseLeftButtonUp raises the drag-and-resize
        /// handler only while both pairs still match, so changing a Latest value through its
        /// property suppresses that event.
        /// </summary>
        private string m_camIdLatest;
        private string m_ssgIdLatest;   // NETWORKPHASETWO-VIEWER-4665 

        /// <summary>
        /// Set from the timer's Elapsed event; true means the previous click is too old to pair, so
        /// the next press or release restarts the count.
        /// </summary>
        private bool m_isClickTimerElapsed;

        /// <summary>
        /// Stays null if the constructor got no brush, in which case the rectangle is drawn with no
        /// fill.
        /// </summary>
        private Brush m_color; // color gotten from CameraCustomColors

        /// <summary>
        /// Index 0 is the rectangle and index 1 the label, so GetVisualChild renders the label on
        /// top of the fill.
        /// </summary>
        private Collection<Visual> m_visualList; // List of visuals to be drawn

        private DrawingVisual m_visualRectangle; // Visual representing rectangle

        private DrawingVisual m_visualLabel; // Visual representing rectangle's label

        /// <summary>
        /// Local bounds starting at 0,0; OnSizeChanged rebuilds it from the new size, and the draw
        /// methods reuse the last one.
        /// </summary>
        private Rect m_rectangle; // Rectangle of visual

        private Pen m_pen; // Pen specifying outline of rectangle

        private FormattedText m_textLabel; // text of label 

        private string m_label;

        /// <summary>
        /// Pointer positions taken at the press; an X of -1 in m_prevGridPoint marks that no
        /// pressed move has happened since the last hover move.
        /// </summary>
        private Point m_prevGridPoint; // previous point of gridmousegetpos of item

        private Point m_prevItemPoint;

        /// <summary>
        /// Width recorded just before a right-resize delta is raised; if Width is still the same
        /// afterwards, the step's offset is taken back.
        /// </summary>
        private double m_prevWidth;

        private const string SchedLabelFont = "MS Shell Dialog"; //NETWORK-PHASETWO-VIEWER-4875
        private const int SchedLabelSize = 10;
        private const int WhiteMaskLabelSize = 12;

        /// <summary>
        /// Blocks this wide or narrower show no label, and wider blocks clip their label to their
        /// width minus this amount.
        /// </summary>
        private const double MinEllipseWidth = 12;

        // Sched Label Placement Relative to Top Left of Visual Box
        private const double LabelTopLeftMargin = 2.5;
        /// <summary>
        /// Presses within the current timer window; a count of 2 at release opens the edit dialog.
        /// </summary>
        private int m_clickCount;
        private ViewerTimer m_clickTimer; // Used to handle double click

        // Resize and Drag
        private double m_posBeforeVerticalDrag; // Keeps track of position before resize or drag
        /// <summary>
        /// Stored only through the properties; this class never reads either value itself.
        /// </summary>
        private double m_widthBeforeHorizontalDrag;

        /// <summary>
        /// Set in the constructor when the brush prints the same as solid white; such a block takes
        /// the full row height, ignores left and right clicks and centres a larger label.
        /// </summary>
        private bool m_isWhiteMask;

        // Restrict label to a single line
        private const int MaxLabelLineCount = 1;

        /// <summary>
        /// Chosen by hover position while the button is up and kept while it is pressed, so the
        /// mode of a gesture is fixed by the last hover before the press.
        /// </summary>
        private Cursor m_currentCursor;

        // Height of item
        private const double DefaultHeight = 42;

        // To get height, subtract cameraitemheight with offset
        private const int HeightOffset = 4;
        /// <summary>
        /// Number of decimal digits applied when rounding pixel changes, widths and margins before
        /// they are compared or sent.
        /// </summary>
        private const int PixelDecimalPrecision = 4;

        /// <summary>
        /// Set by any move with the left button down, even one with zero change, and cleared at
        /// release after the drag-and-resize handler runs.
        /// </summary>
        private bool m_isDragOrResize;

        #region -- Selected Item Properties --
        public int ClickCount
        {
            get { return m_clickCount; }
        }

        public string Label
        {
            set { m_label = value; }
            get { return m_label; }
        }

        // NETWORKPHASETWO-VIEWER-4665 
        public string SchedId
        {
            get { return m_schedId; }
            set { m_schedId = value; }
        }

        // NETWORKPHASETWO-VIEWER-4665 
        public string CamId
        {
            get { return m_camId; }
            set { m_camId = value; }
        }

        // NETWORKPHASETWO-VIEWER-4665 
        public string SsgId
        {
            get { return m_ssgId; }
            set { m_ssgId = value; }
        }

        public bool IsWhiteMask
        {
            get { return m_isWhiteMask; }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
        }

        public bool IsDummy
        {
            get { return m_isDummy; }
        }

        /// <summary>
        /// Setting these properties does not redraw; SetMaxMinSchedWidth sets both and redraws.
        /// </summary>
        public double MinSchedWidth
        {
            get { return m_minWidth; }
            set { m_minWidth = value; }
        }
        
        public double MaxSchedWidth
        {
            get { return m_maxWidth; }
            set { m_maxWidth = value; }
        }

        public double MaxRightMargin
        {
            get { return m_maxRightMargin; }
            set { m_maxRightMargin = value; }
        }

        public char SideMoved
        {
            get { return m_sideMoved; }
        }

        public double Offset
        {
            get { return m_offset; }
        }
       
        public Brush Color
        {
            get { return m_color; }
        }

        public double PosBeforeVerticalDrag
        {
            get{return m_posBeforeVerticalDrag;}
            set{m_posBeforeVerticalDrag = value;}
        }
        
        public double WidthBeforeHorizontalDrag
        {
            get{return m_widthBeforeHorizontalDrag;}
            set{m_widthBeforeHorizontalDrag = value;}
        }

        public bool IsRightClicked
        {
            get { return m_isRightClicked; }
            set { m_isRightClicked = value; }
        }

        // NETWORKPHASETWO-VIEWER-5174
        public string SsgIdLatest
        {
            get { return m_ssgIdLatest; }
            set { m_ssgIdLatest = value; }
        }

        // NETWORKPHASETWO-VIEWER-5174
        public string CamIdLatest
        {
            get { return m_camIdLatest; }
            set { m_camIdLatest = value; }
        }

        #endregion

        // NETWORKPHASETWO-VIEWER-4665 
        public RecordingScheduleItem(string ssgId, string camId, 
            string schedId, double length, double position, Brush color, string label)
        {
            // Sizes and colours the block, stores the ids and builds the two visuals; the click
            // timer is created here but only started by the first press.
            this.InitializeComponent();

            // Normal blocks are 4 pixels shorter than the row; a row height of 2 would give -2 and
            // fall back to DefaultHeight of 42.
            double h = CameraItemSched.CameraItemHeight - HeightOffset;
            if (h < 0)
            {
                h = DefaultHeight;
            }

            // White is detected by comparing the brush's string form with that of a new white
            // SolidColorBrush, so any brush that prints as white becomes a mask, not just one
            // particular instance.
            SolidColorBrush whiteMask = new SolidColorBrush(Colors.White);
            if (null != color && color.ToString() == whiteMask.ToString())
            {
                this.Height = CameraItemSched.CameraItemHeight;
                m_isWhiteMask = true;
            }
            else
            {
                this.Height = h;
            }

            m_label = label;

            // Width and margin are applied only for a positive length and a non-negative position;
            // otherwise the element keeps its defaults, while m_rectangle below still uses the
            // given length until the first SizeChanged.
            if (length > 0 && position >= 0)
            {
                this.Width = length;
                this.Margin = new Thickness(position, 0, 0, 0);
            }

            if (null != color)
            {
                m_color = color;
            }

            if (false == string.IsNullOrEmpty(ssgId) && false == string.IsNullOrEmpty(camId)
                && false == string.IsNullOrEmpty(schedId))
            {
                this.m_ssgId = ssgId;
                this.m_schedId = schedId;
                this.m_camId = camId;
                this.m_ssgIdLatest = ssgId;
                this.m_camIdLatest = camId;
            }

            m_visualList = new Collection<Visual>();

            m_visualRectangle = new DrawingVisual();
            m_visualLabel = new DrawingVisual();

            m_rectangle = new Rect(0,0,length,Height);

            // Thin Border Pen for the selected state
            m_pen = new Pen(Application.Current.TryFindResource("SelectedSchedItemBorderBrush") as Brush, 1);

            // Register the drawingvisual as a logical child.
            this.AddLogicalChild(m_visualRectangle);
            this.AddLogicalChild(m_visualLabel);
            // Registering both visuals as logical and visual children, together with the two
            // overrides below, lets WPF render and hit-test them.
            this.AddVisualChild(m_visualRectangle);
            this.AddVisualChild(m_visualLabel);
            m_visualList.Add(m_visualRectangle);
            m_visualList.Add(m_visualLabel);

            // The timer is released in Dispose.
            m_clickTimer = new ViewerTimer(DoubleClickSpeed);
            m_clickTimer.SetElapsedEventHandler(this.OnClickTimerElapsed);
        }

        /// <summary>
        /// Returns the rectangle for index 0 and the label for index 1; WPF asks only for indexes
        /// below VisualChildrenCount.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (null == m_visualList)
            {
                return null;
            }
            return m_visualList[index];
        }
        
        protected override int VisualChildrenCount
        {
            get
            {
                // Reports zero while m_visualList is still null, as it is during
                // InitializeComponent at the start of the constructor.
                if (null == m_visualList)
                {
                    return 0;
                }

                return m_visualList.Count;
            }
        }
        
 
        /// <summary>
        /// Redraws both visuals, building the label text afresh each time. For widths of 12 or less
        /// the label is empty; otherwise it is clipped with an ellipsis to one line of width minus
        /// 12, so a 60-pixel block allows 48 pixels of text. The culture comes from the application
        /// resource named CultureInfo.
        /// </summary>
        private void DrawSchedItem(Brush color, Pen pen, Rect rect)
        {
            using (DrawingContext dc = m_visualRectangle.RenderOpen())
            {
                dc.DrawRectangle(color, pen, rect);
            }

            // Hide label when it is smaller than 12 pixels
            if (Math.Round(rect.Width, PixelDecimalPrecision) <= MinEllipseWidth)
            {
                m_textLabel = new FormattedText(string.Empty, 
                   CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")), 
                    FlowDirection.LeftToRight, 
                    new Typeface(SchedLabelFont), SchedLabelSize, 
                    new SolidColorBrush(Colors.Black));
            }
            else
            {
                m_textLabel = new FormattedText(m_label, 
                    CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")), 
                    FlowDirection.LeftToRight, 
                    new Typeface(SchedLabelFont), SchedLabelSize, 
                    new SolidColorBrush(Colors.Black));
                m_textLabel.MaxTextWidth = rect.Width - MinEllipseWidth;

                m_textLabel.Trimming = TextTrimming.CharacterEllipsis;
                m_textLabel.MaxLineCount = MaxLabelLineCount;
            }

            using (DrawingContext dc = m_visualLabel.RenderOpen())
            {
                // A white mask centres its label horizontally within the span from
                // GetSchedAreaSpecialOffsetAndWidth and vertically within the block; offset 100,
                // width 300 and text 80 wide give x = 100 + (300 - 80) / 2 = 210. topMargin holds
                // that x and leftTopMargin the y.
                if (m_isWhiteMask)
                {
                    m_textLabel.SetFontSize(WhiteMaskLabelSize);

                    double leftMargin = 0.0;
                    double width = 0.0;
                    RecordingSchedules recSched = RecordingSchedules.GetInstance();
                    recSched.GetSchedAreaSpecialOffsetAndWidth(ref leftMargin, ref width);

                    double topMargin = leftMargin + (width - m_textLabel.Width)/2.0;
                    double leftTopMargin = (rect.Height - m_textLabel.Height) / 2.0;
                    dc.DrawText(m_textLabel, 
                        new Point(topMargin,leftTopMargin));
                }
                else
                {
                    // Ordinary blocks draw the label 2.5 pixels in from the top-left corner.
                    dc.DrawText(m_textLabel, 
                        new Point(LabelTopLeftMargin, LabelTopLeftMargin));
                }
            }
        }
 #region -- Recording Schedule Item Event --
        /// <summary>
        /// Rebuilds the bounds from the new size and redraws, with the border only while selected;
        /// width changes from the constructor and ResizeSchedItem reach the drawing through here.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {         
            m_rectangle = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
            
            if(!m_isSelected)
            {
                DrawSchedItem(m_color, null, m_rectangle);
            }
            else
            {
                DrawSchedItem(m_color, m_pen, m_rectangle);
            }
        }

        /// <summary>
        /// These only redraw; m_isSelected is left unchanged, unlike in SelectScheduleItem and
        /// DeselectScheduleItem.
        /// </summary>
        public void SelectVisual()
        {
            DrawSchedItem(m_color,m_pen,m_rectangle);
        }

        public void DeselectVisual()
        {
            DrawSchedItem(m_color, null, m_rectangle);
        }

        /// <summary>
        /// Snaps a change away from zero to a whole multiple of pixelsPerMin, with any non-zero
        /// change becoming at least one step. With a step of 4: -2.5 becomes -4, -9 becomes
        /// floor(-2.25) * 4 = -12, 5 becomes ceil(1.25) * 4 = 8, 3 becomes 4, and zero stays zero.
        /// </summary>
        private void AdjustDragEvent(ref double change, double pixelsPerMin)
        {
            if (change < 0)
            {
                if (Math.Abs(change) > pixelsPerMin)
                {
                    change = Math.Floor(change / pixelsPerMin) * pixelsPerMin;
                }
                else
                {
                    change = -pixelsPerMin;
                }
            }
            else if (change > 0)
            {
                if (change > pixelsPerMin)
                {
                    change = Math.Ceiling(change / pixelsPerMin) * pixelsPerMin;
                }
                else
                {
                    change = pixelsPerMin;
                }
            }
        }
        

        /// <summary>
        /// Handles both hover and drag. With the button up it picks the cursor mode from where the
        /// pointer sits. With the button down it captures the mouse, publishes this item as
        /// DraggedSchedItem, turns the pointer's grid travel since the last event into a snapped
        /// step, clamps it by mode and raises a delta handler. The item's own margin and width are
        /// never changed here.
        /// </summary>
        private void OnMouseMove(object sender,
          MouseEventArgs e)
        {
           
            //calculate changes in grid, will be used to calculate new width or position and
            //determine drag left/right or resize left/right
            Point gridPoint = Mouse.GetPosition((Grid)this.Parent);
            // The parent is cast to Grid, so the item must sit directly in a Grid.
            Point itemPoint = Mouse.GetPosition(this);

            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Mouse.Capture(this);
                    Mouse.SetCursor(m_currentCursor);
                    m_isDragOrResize = true;

                    RecordingScheduleItem draggedItem =  sender as RecordingScheduleItem;
                    RecordingSchedules.GetInstance().DraggedSchedItem = draggedItem;

                    double width = 0.0;
                    double pos = 0.0;

                    // The snap step is one fifteenth of the minimum width; a minimum of 30 pixels
                    // gives 2-pixel steps.
                    double adjustValue = m_minWidth / 15;

                    // Hover moves set this to -1; seeding it here makes the first pressed step
                    // zero, and AdjustDragEvent leaves zero as it is.
                    if (m_prevGridPoint.X == -1)
                    {
                        // Set Initial Point to avoid first time drag or resize jumps
                        m_prevGridPoint.X = gridPoint.X;
                    }

                    DragDeltaEventArgs args;
                    double horizontalDiff = gridPoint.X - m_prevGridPoint.X;

                    AdjustDragEvent(ref horizontalDiff, adjustValue);
                    args = new DragDeltaEventArgs(Math.Round(horizontalDiff, PixelDecimalPrecision), 0);
           
                    // The stored point is the real pointer position, not the snapped one, so the
                    // next step is measured from where the pointer actually is even though the
                    // sent change was rounded out to a step.
                    m_prevGridPoint.X = gridPoint.X;
                
                    bool notMoveOnMaxWidth = false; //do not move if maximum width but shrink
                    bool isSelected = false; // determines if item is selected already. if selected, we should be able to drag item
                    // resize left
                    if (m_currentCursor == (Cursor)FindResource("LeftResize"))
                    {                
                        // A left-resize step counts only when the pointer inside the item has
                        // moved the step's way from the press point; unlike the right-resize test,
                        // this point is not shifted by m_offset.
                        if ((itemPoint.X <= m_prevItemPoint.X && args.HorizontalChange < 0) || 
                            (itemPoint.X >= m_prevItemPoint.X && args.HorizontalChange > 0))
                        {
                                m_sideMoved = 'l';
                                // Moving the left edge shifts the margin by the change and the
                                // width by its opposite; a change of -8 on margin 100 and width 50
                                // gives margin 92 and width 58.
                                pos = this.Margin.Left + args.HorizontalChange;
                                width = this.Width - args.HorizontalChange;
                                // Each clamp replaces the change so the edge stops exactly at a
                                // limit: width at most m_maxWidth and at least m_minWidth, margin
                                // not below zero, and margin not past m_maxRightMargin minus one
                                // step. Each clamp applies only when the block is still inside
                                // that limit, and a later clamp overrides an earlier one.
                                if (width > m_maxWidth && this.Width < m_maxWidth)
                                {
                                    args = new DragDeltaEventArgs(Math.Round((Width - m_maxWidth), PixelDecimalPrecision), 0);
                                }
                                if (width < m_minWidth && this.Width > m_minWidth)
                                {
                                    args = new DragDeltaEventArgs(Math.Round((Width - m_minWidth), PixelDecimalPrecision), 0);
                                }
                                if (this.Margin.Left > 0 && pos < 0)
                                {
                                    args = new DragDeltaEventArgs(-this.Margin.Left, 0);
                                }
                                if (this.Margin.Left < this.m_maxRightMargin && pos > this.m_maxRightMargin)
                                {
                                    pos = m_maxRightMargin - adjustValue;
                                    double left = pos - this.Margin.Left;
                                    args = new DragDeltaEventArgs(left, 0);
                                }

                                // These are recomputed from the final change. A growing step,
                                // which has a negative change, needs only a non-negative margin
                                // and a width within the maximum. A shrinking step also needs the
                                // minimum width and a margin before m_maxRightMargin.
                                width = Math.Round(Width - (args.HorizontalChange), PixelDecimalPrecision);
                                pos = Math.Round(this.Margin.Left + (args.HorizontalChange), PixelDecimalPrecision);
                                 
                                notMoveOnMaxWidth = args.HorizontalChange < 0;
                                if (notMoveOnMaxWidth)
                                {
                                    if (pos >= 0 && width <= m_maxWidth)
                                    {
                                        isSelected = true;
                                    }
                                }
                                else
                                {
                                    if (pos >= 0 && width > 0 && width >= m_minWidth && width <= m_maxWidth
                                        && pos < this.m_maxRightMargin)
                                    {
                                        isSelected = true;
                                    }
                                }

                                if (isSelected) // do processing only when seleceted and left is between row
                                {
                                    // Only accepted steps add to m_offset, so Offset totals what
                                    // the handler was sent during this gesture.
                                    m_offset += (args.HorizontalChange);
                                    if (null != this.SchedItemDragDeltaHandler)
                                    {                                    
                                        this.SchedItemDragDeltaHandler(this, args);
                                    }
                                }     
                                
                        }
                    }

                    // resize right
                    else if (m_currentCursor == (Cursor)FindResource("RightResize"))
                    {
                        // The right edge has moved by m_offset since the press, so the press point
                        // is shifted by it. Pressed at 58 after +8 of resizing, the edge sits at
                        // 66, and a pointer at 70 with a positive step passes.
                        if ((itemPoint.X < m_prevItemPoint.X + m_offset && args.HorizontalChange < 0) || 
                            (itemPoint.X > m_prevItemPoint.X + m_offset && args.HorizontalChange > 0))
                        {
                            m_sideMoved = 'r';
                            width = this.Width + args.HorizontalChange;
                            if (width > m_maxWidth && this.Width < m_maxWidth)
                            {
                                args = new DragDeltaEventArgs(Math.Round(m_maxWidth - Width, PixelDecimalPrecision), 0);
                            }
                            if (width < m_minWidth && this.Width > m_minWidth)
                            {
                                args = new DragDeltaEventArgs(Math.Round(m_minWidth - Width, PixelDecimalPrecision), 0);
                            }
                            // Tab index 1 adds a limit on the right edge: margin plus width may
                            // not pass m_maxRightMargin. On other tabs only the width limits
                            // apply.
                            if (RecordingSchedules.GetInstance().controlTabControlRecordingSchedules.SelectedIndex == 1)
                            {
                                if (width + Margin.Left > m_maxRightMargin)
                                {
                                    double right = Math.Round(this.m_maxRightMargin - this.Margin.Left - this.Width, PixelDecimalPrecision);
                                    args = new DragDeltaEventArgs(right, 0);
                                }
                            }
                            width = Math.Round(Width + args.HorizontalChange, PixelDecimalPrecision);
                                 
                            notMoveOnMaxWidth = args.HorizontalChange > 0;
                            if (notMoveOnMaxWidth)
                            {
                                if (width > 0 && width <= m_maxWidth)
                                {
                                    isSelected = true;
                                }    
                            }
                            else
                            {
                                if (width > 0 && width >= m_minWidth && width <= m_maxWidth)
                                {
                                    isSelected = true;
                                }
                            }

                            if (isSelected) // do processing only when seleceted and left is between row
                            {
                                m_offset += args.HorizontalChange;
                                // Width is recorded before the handler runs so the check below can
                                // see whether the handler changed it.
                                m_prevWidth = Width;
                                if (null != this.SchedItemDragDeltaHandler)
                                {
                                    this.SchedItemDragDeltaHandler(this, args);
                                }
                            }

                            // NETWORK-PHASETWO-VIEWER-4582   The 5-min recording schedule is drawn wrong
                            //
                            // If the width did not change (e.g. it is already the minimum width)
                            // then the offset added for this move is taken back
                            if ((itemPoint.X >= m_minWidth) 
                                && (m_prevWidth == this.Width))
                            {
                                this.m_offset -= args.HorizontalChange;
                            }
                        }
                    }

                    // drag left/right
                    else if (m_currentCursor == (Cursor)FindResource("HandCursor"))
                    {
                        // A move step counts only when the pointer has moved the step's way from
                        // the press point inside the item.
                        if ((itemPoint.X < m_prevItemPoint.X && args.HorizontalChange < 0) || 
                            (itemPoint.X > m_prevItemPoint.X && args.HorizontalChange > 0))
                        {
                            pos = this.Margin.Left + args.HorizontalChange;

                            if (this.Margin.Left > 0 && pos < 0)
                            {
                                args = new DragDeltaEventArgs(-this.Margin.Left, 0);
                            }

                            // Tab index 0 limits the left margin to m_maxRightMargin minus one
                            // step. Any other tab keeps the whole block within m_maxRightMargin;
                            // margin 400, width 60 and a limit of 480 cap the step at 20.
                            if (RecordingSchedules.GetInstance().controlTabControlRecordingSchedules.SelectedIndex == 0)
                            {
                                if (this.Margin.Left < this.m_maxRightMargin && pos > this.m_maxRightMargin)
                                {
                                    pos = m_maxRightMargin - adjustValue;
                                    // below is to prevent pos being negative
                                    // sometimes the "adjustValue" is bigger
                                    // the code has to correct it
                                    double left = Math.Round(pos - this.Margin.Left, PixelDecimalPrecision);
                                    args = new DragDeltaEventArgs(left, 0);
                                }
                            }
                            else
                            {
                                if (pos + Width > m_maxRightMargin)
                                {
                                    double right = Math.Round(this.m_maxRightMargin - this.Margin.Left - this.Width, PixelDecimalPrecision);
                                    args = new DragDeltaEventArgs(right, 0);
                                }
                            }

                            pos = Math.Round(this.Margin.Left + (args.HorizontalChange), PixelDecimalPrecision);                  
                            // Moves are reported through SchedItemMoveDragDeltaHandler, kept
                            // separate from the resize delta handler.
                            if (pos >= 0 && pos < this.m_maxRightMargin) // do processing only when seleceted and left is between row
                            {
                                m_offset += args.HorizontalChange;
                                if (null != this.SchedItemMoveDragDeltaHandler)
                                {
                                    this.SchedItemMoveDragDeltaHandler(this, args);
                                }
                            }
                        }
                    }     
                }
                else
                {
                    // Determine whether it is a left resize or right resize or drag or resize
                    if (itemPoint.X >= 0 && itemPoint.X <= 1)
                    {
                        // Within 1 pixel of an edge resizes that edge, and anywhere else moves the
                        // block; in a 50-wide block, x of 0.5 resizes left, 49.5 resizes right and
                        // 20 moves.
                        m_currentCursor =(Cursor)FindResource("LeftResize");                       
                    }
                    else if (itemPoint.X >= Width - 1 && itemPoint.X <= Width)
                    {
                        m_currentCursor = (Cursor)FindResource("RightResize");
                    }
                    else
                    {
                        m_currentCursor = (Cursor)FindResource("HandCursor");
                    }

                    // OverrideCursor applies to the whole application, so this cursor stays until
                    // OnMouseLeave or a release clears it.
                    Mouse.OverrideCursor = m_currentCursor;

                    // reset m_prevGridpoint if mouse down is not pressed
                    // to not disrupt pixel calculation for dragging or resize
                    m_prevGridPoint.X = -1;
                }
            }
            catch
            {
                //To prevent exception when mouse pointer goes out of bounds 
            }
        }

        /// <summary>
        /// A selected block pressed in any mode recaptures the mouse while the pointer is over some
        /// element, so the gesture continues outside the block. Otherwise the application-wide
        /// cursor is cleared, unless the pointer is over a Rectangle or a schedule item; this is an
        /// exact type match, so subclasses of either still clear it.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Capturing even outside bounds when item is in selected state and mouse is down
            if (e.LeftButton == MouseButtonState.Pressed
                && this.m_isSelected && Mouse.DirectlyOver != null
                && ((m_currentCursor == (Cursor)FindResource("LeftResize")) || (m_currentCursor == (Cursor)FindResource("RightResize"))
                    || (m_currentCursor == (Cursor)FindResource("HandCursor"))))
            {
                e.MouseDevice.Capture(this);
            }
            else if (Mouse.DirectlyOver != null)
            {
                if ((Mouse.DirectlyOver.GetType() != typeof(Rectangle))
                    && (Mouse.DirectlyOver.GetType() != typeof(RecordingScheduleItem)))
                {
                    Mouse.OverrideCursor = null;
                    Mouse.SetCursor(Cursors.Arrow);
                }

            }
            else 
            {
                Mouse.OverrideCursor = null;
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        // selects item in normal selection
        // when Left Ctrl key is down, selects non-successive items
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // White masks ignore left presses, so they never select, count clicks or start a
            // gesture.
            if (!m_isWhiteMask)
            {
                // Double click timer implentation
                // We used the timer because double click utilizes windows speed, 
                // which is a varying time, and we just need a fixed number for this specification
                if (m_isClickTimerElapsed)
                {
                    // A stale window resets the count, and the first click of a new window starts
                    // the timer; presses 300 ms apart reach a count of 2, while presses 700 ms
                    // apart count 1 each.
                    m_clickCount = 0;
                }

                if (m_clickCount == 0)
                {
                    m_clickTimer.Start();
                    m_isClickTimerElapsed = false;                   
                }
                m_clickCount++;

                // Each press starts a new gesture, with the offset at zero and both reference
                // points taken from this press.
                m_offset = 0;

                m_prevGridPoint = Mouse.GetPosition((Grid)this.Parent);
                m_prevItemPoint = Mouse.GetPosition(this);

                // With Ctrl the press toggles this item, raising the deselect and
                // deselect-on-mouse-up handlers on removal; without Ctrl it always selects and
                // raises the select handler.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) // Append to previous selection if it exists
                {
                    // Toggle selection
                    if (!m_isSelected)
                    {
                        this.SelectScheduleItem();
                    }
                    else
                    {
                        this.DeselectScheduleItem();
                        if (null != this.SchedItemDeselectMouseUpHandler)
                        {
                            this.SchedItemDeselectMouseUpHandler(this, null);
                        }
                    }
                }
                else
                {
                    SelectScheduleItem();
                }

            }
        }

        // Double Click Opens EditSchedDialog
        // Performs Action from DragDelta
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_isClickTimerElapsed)
            {
                m_clickCount = 0;
            }

            // A second click in the window opens the edit dialog through EditSchedDialogHandler
            // with null arguments.
            if (m_clickCount == 2)
            {
                m_clickCount = 0;
                if (null != this.EditSchedDialogHandler)
                {
                    this.EditSchedDialogHandler(null, null);
                }
            }

            m_offset = 0;
          
            Mouse.Capture(null);
            if (Mouse.DirectlyOver != null)
            {
                if (!(Mouse.DirectlyOver.GetType() == typeof(RecordingScheduleItem)))
                {
                    Mouse.OverrideCursor = null;
                    Mouse.SetCursor(Cursors.Arrow);
                }
            }


            // After a drag or resize the item is reselected, and the drag-and-resize handler gets
            // this item and the mouse arguments, but only while both Latest ids still equal the
            // current ones.
            if (m_isDragOrResize)
            {
                SelectScheduleItem(); // Ensure selection after drag
                if (CamId == CamIdLatest && SsgId == SsgIdLatest) //NETWORKPHASETWO-VIEWER-5174
                {
                    if (null != this.SchedItemDragAndResizeHandler)
                    {
                        this.SchedItemDragAndResizeHandler(this, e);
                    }
                }

                m_isDragOrResize = false;
            }
        }
		
        /// <summary>
        /// Each Set method replaces the single delegate, so only the last handler set is called,
        /// and passing null turns that notification off.
        /// </summary>
        public void SetEditSchedDialogHandler(RoutedEventHandler e)
        {
            this.EditSchedDialogHandler = e;
        }
        
        public void SetSchedItemSelectHandler(RoutedEventHandler e)
        {
            this.SchedItemSelectHandler = e;
        }
        public void SetSchedItemDeselectHandler(RoutedEventHandler e)
        {
            this.SchedItemDeselectHandler = e;
        }

        public void SetSchedItemDeselectOnMouseUpHandler(RoutedEventHandler e)
        {
            this.SchedItemDeselectMouseUpHandler = e;
        }

        // used on moving items repositions after drag or resize
        public void SetSchedItemDragDeltaHandler(RoutedEventHandler e)
        {
            this.SchedItemDragDeltaHandler = e;
        }

        // used on moving items repositions after drag or resize
        public void SetSchedItemDragAndResizeHandler(RoutedEventHandler e)
        {
            this.SchedItemDragAndResizeHandler = e;
        }

        // used on moving items repositions after drag or resize
        public void SetSchedItemMoveDragDeltaHandler(RoutedEventHandler e)
        {
            this.SchedItemMoveDragDeltaHandler = e;
        }
        #endregion


        #region -- Handlers --
        /// <summary>
        /// Selection with notification; the Repeated variants below change state and border without
        /// raising any handler.
        /// </summary>
        public void SelectScheduleItem()
        {           
            SelectVisual();
            m_isSelected = true;
            if (null != this.SchedItemSelectHandler)
            {
                this.SchedItemSelectHandler(this, null);
            }
        }

        public void SelectRepeatedScheduleItem()
        {
            SelectVisual();
            m_isSelected = true;
        }

        public void DeselectScheduleItem()
        {
            DeselectVisual();
            m_isSelected = false;
            if (null != this.SchedItemDeselectHandler)
            {
                this.SchedItemDeselectHandler(this, null);
            }
        }

        public void DeselectRepeatedScheduleItem()
        {
            DeselectVisual();
            m_isSelected = false;
        }

        /// <summary>
        /// Negative margins and non-positive widths are ignored, so either part can be left as it
        /// is by passing -1 or 0; a changed width redraws through OnSizeChanged.
        /// </summary>
        public void ResizeSchedItem(double leftMargin, double width)
        {
            if (leftMargin >= 0)
            {
                this.Margin = new Thickness(leftMargin, 0, 0, 0);
            }

            if (width > 0)
            {
                this.Width = width;
            }
        }

        /// <summary>
        /// Makes the block display-only by removing the move, release and leave handlers and the
        /// context menu. For non-mask blocks the press and right-click handlers go too; a white
        /// mask keeps them, but they already ignore it.
        /// </summary>
        public void SetAsDummy()
        {
            m_isDummy = true;
            this.MouseMove -= this.OnMouseMove;
            this.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            this.MouseMove -= this.OnMouseMove;
            this.MouseLeave -= this.OnMouseLeave;
            this.ContextMenu = null;
            if (!m_isWhiteMask)
            {
                this.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
                this.MouseRightButtonUp -= this.OnMouseRightButtonUp;
            }
        }

        /// <summary>
        /// Redraws at once, with the border kept only while selected.
        /// </summary>
        public void SetColor(Brush color)
        {
            m_color = color;
            if (m_isSelected)
            {
                DrawSchedItem(m_color, m_pen, m_rectangle);
            }
            else
            {
                DrawSchedItem(m_color, null, m_rectangle);
            }
        }
        #endregion

        /// <summary>
        /// Only flags expiry; the count itself is reset by the next press or release.
        /// </summary>
        private void OnClickTimerElapsed(object sender, ElapsedEventArgs e)
        {          
            m_isClickTimerElapsed = true;
        }

        /// <summary>
        /// Stores both limits and redraws without the border, even when the item is selected.
        /// </summary>
        public void SetMaxMinSchedWidth(double maxWidth, double minWidth)
        {
           m_maxWidth = maxWidth;
           m_minWidth = minWidth; 
           DrawSchedItem(m_color, null, m_rectangle);
        }

        /// <summary>
        /// Releases only the click timer; handlers and callbacks are cleared separately by
        /// DeleteEventHandlers and the Unregister methods.
        /// </summary>
        public void Dispose()
        {
            m_clickTimer.Dispose();
        }

        #region ContextMenu Handlers
        /// <summary>
        /// A right-button release on a non-mask block marks it right-clicked and selects it,
        /// through the handler that notifies the owner.
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!m_isWhiteMask)
            {
                m_isRightClicked = true;
                this.SelectScheduleItem();
            }
        }

        private void OnEditScheduleItemClick(object sender, RoutedEventArgs e)
        {
            // Passes this block's ids, which are null if the constructor got an empty id and no
            // property set them since.
            EditScheduleCallback(m_ssgId, m_camId, m_schedId);
        }

        public void RegisterForEditSched(ViewerUIUtilities.EditScheduleCallback callback)
        {
            // Callbacks add to a multicast delegate, so registering the same callback twice calls
            // it twice.
            this.EditScheduleCallback += callback;
        }

        public void UnregisterForEditSched(ViewerUIUtilities.EditScheduleCallback callback)
        {
            if (null != this.EditScheduleCallback)
            {
                this.EditScheduleCallback -= callback;
            }
        }

        private void OnDeleteScheduleItemClick(object sender, RoutedEventArgs e)
        {
            // Invokes every registered delete callback with no arguments.
            DeleteScheduleCallback();
        }

        public void RegisterForDeleteSched(ViewerUIUtilities.DeleteScheduleCallback callback)
        {
            this.DeleteScheduleCallback += callback;
        }

        public void UnregisterForDeleteSched(ViewerUIUtilities.DeleteScheduleCallback callback)
        {
            if (null != this.DeleteScheduleCallback)
            {
                this.DeleteScheduleCallback -= callback;
            }
        }
        #endregion

        public void DeleteEventHandlers()
        {
            // Clears all seven single handlers; the edit and delete callbacks stay registered
            // until their Unregister methods are called.
            this.SetSchedItemSelectHandler(null);
            this.SetSchedItemDeselectHandler(null);
            this.SetSchedItemDeselectOnMouseUpHandler(null);
            this.SetSchedItemDragDeltaHandler(null);
            this.SetSchedItemDragAndResizeHandler(null);
            this.SetEditSchedDialogHandler(null);
            this.SetSchedItemMoveDragDeltaHandler(null);
        }
          
    }
}
