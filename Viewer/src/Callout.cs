/*
 * Draws a speech-bubble callout: a box padded around a view rectangle, plus a straight arrow line
 * from the box edge to a pointer position, with a translucent shadow copy 3 units lower
 * underneath. Callers pass the rectangle and the pointer to SetPosition, which stores them and
 * sets Margin to the padded rectangle's corner. It then has SetCalloutType pick one of eight arrow
 * directions, compute the arrow length, resize the control and move its Margin so the arrow tip
 * lands on the pointer. OnRender dispatches on the chosen direction to a Draw method, which builds
 * a rectangle and a line segment for both the shadow and the callout and hands each pair to
 * DrawCalloutGeometry, while ArrangeOverride places the content over the view rectangle. The pens
 * and shadow brush are built once in the constructor and are swapped by SetPenStyleForDot and
 * SetPenStyleForFocus.
 */
namespace Viewer
{   
    using System;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    /// <summary>
    /// Size and Margin are recomputed on every SetPosition call, and OnRender draws only from the
    /// fields below. Before the first call the type is BottomRight (the enum's first value), the
    /// arrow length is 30 and the rectangle fields are zero.
    /// </summary>
    public sealed class Callout : ContentControl
    {
        #region Private Members

        /// <summary>
        /// Size in effect until SetCalloutType replaces Width and Height on the first SetPosition
        /// call.
        /// </summary>
        private const double InitCalloutWidth = 100;
        private const double InitCalloutHeight = 100;
        /// <summary>
        /// Arrow length used before the first SetPosition call; after that, SetCalloutType
        /// overwrites m_arrowLength with a value derived from the pointer gap.
        /// </summary>
        private const double ARROWLENGTH = 30;
        
        //The following members are the features stroke, fill colors, width and height thickness used for drawing the callout.
        private CalloutType m_callType;
        /// <summary>
        /// View rectangle the callout is wrapped around, in the same coordinate space as Margin and
        /// the pointer position.
        /// </summary>
        private double m_vwPosX;
        private double m_vwPosY;
        private double m_vwWidth;
        private double m_vwHeight;
        /// <summary>
        /// Point the arrow tip must reach; the Draw methods subtract m_vwPosX or m_vwPosY to turn
        /// it into control-local coordinates.
        /// </summary>
        private double m_pointerPosX;
        private double m_pointerPosY;
        /// <summary>
        /// When positive, this is twice the gap from the padded box edge to the pointer: the
        /// control grows by the full value while the tip sits at half of it beyond the edge. Zero
        /// or negative means the pointer is on or inside the padded box, and no arrow is stroked.
        /// </summary>
        private double m_arrowLength;
        /// <summary>
        /// Outline pen for the box and the arrow; replaced by SetPenStyleForDot and
        /// SetPenStyleForFocus.
        /// </summary>
        private System.Windows.Media.Pen m_pen;
        /// <summary>
        /// Wide light pen drawn under the arrow line before the outline pen, so it shows around the
        /// thinner outline; set to null by SetPenStyleForDot.
        /// </summary>
        private System.Windows.Media.Pen m_borderPen;
        /// <summary>
        /// Both shadow pens use m_shadowBrush, so changing that brush's opacity changes the shadow
        /// fill and both shadow strokes at once.
        /// </summary>
        private System.Windows.Media.Pen m_shadowPen;
        private System.Windows.Media.Pen m_shadowBorderPen;
        private System.Windows.Media.SolidColorBrush m_shadowBrush;
        /// <summary>
        /// Horizontal padding on each side of the view rectangle, so the box is m_vwWidth + 10
        /// wide; the literal 5 and 10 in ArrangeOverride, ComputeStartPosX and SetCalloutType match
        /// this value.
        /// </summary>
        private const double WidthThickness = 5.0;
        /// <summary>
        /// Vertical padding on each side, so the box is m_vwHeight + 4 tall; the constructor also
        /// uses it as the initial border thickness.
        /// </summary>
        private const double HeightThickness = 2.0;
        /// <summary>
        /// Downward shift of the shadow copy; WidthThickness (5) equals HeightThickness plus this
        /// value, which is why some shadow start points use WidthThickness for a y coordinate.
        /// </summary>
        private const int ShadowOffset = 3;
        private const int ShadowThickness = 1;
        /// <summary>
        /// Stroke width of the border pen and shadow border pen, which are applied to the arrow
        /// line alone.
        /// </summary>
        private const int LineBorderThickness = 4;
        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructs an instance of the callout class.
        /// </summary>
        public Callout()
        {
            //Initiale the width and height with 100 value.
            this.Width = InitCalloutWidth;
            this.Height = InitCalloutHeight;

            //Initialize the feature style used for drawing the Callout
            this.Background = Brushes.GhostWhite;
            this.BorderBrush = Brushes.Black;
            // This assignment already runs OnPropertyChanged, which keeps the thickness uniform;
            // m_pen below takes its width from the resulting Left value.
            this.BorderThickness = new Thickness(HeightThickness);
            m_arrowLength = ARROWLENGTH;
            //Lean/Remove redundency of calculating the pen and brush at each time of rendering the callout.
            m_pen = new System.Windows.Media.Pen(this.BorderBrush, this.BorderThickness.Left);
            m_borderPen = new System.Windows.Media.Pen(Brushes.GhostWhite, LineBorderThickness);
            //Initializes Shadow brush
            m_shadowBrush = new System.Windows.Media.SolidColorBrush();
            // Quarter-opacity black fills the shadow rectangle and strokes the shadow arrow.
            m_shadowBrush.Opacity = 0.25;
            m_shadowBrush.Color = System.Windows.Media.Color.FromRgb((byte)0, (byte)0, (byte)0);
            //Initializes shadow pen and border pen
            m_shadowPen = new System.Windows.Media.Pen(m_shadowBrush, ShadowThickness);
            m_shadowBorderPen = new System.Windows.Media.Pen(m_shadowBrush, LineBorderThickness);
            
        }
        #endregion

        #region Methods

        /// <summary>
        /// Switches m_pen to the application resource RubberbandPen; FindResource throws if that
        /// key is missing. It hides the shadow by making its brush fully transparent and drops the
        /// shadow and border pens, and DrawGeometry then draws no stroke for a null pen. No member
        /// here restores those pens, though SetPenStyleForFocus later replaces m_pen. The visual is
        /// not invalidated, so the change shows on the next render.
        /// </summary>
        public void SetPenStyleForDot()
        {
            m_pen = (System.Windows.Media.Pen)Application.Current.FindResource("RubberbandPen");
            m_shadowBrush.Opacity = 0;
            m_shadowPen = null;
            m_shadowBorderPen = null;
            m_borderPen = null;
        }

        /// <summary>
        /// Rebuilds m_pen from a fixed RGB brush when focused, or from BorderBrush otherwise, as
        /// wide as the current BorderThickness.Left. A new pen is created on every call, and the
        /// visual is not invalidated here, so the new outline appears on the next render.
        /// </summary>
        public void SetPenStyleForFocus(bool isFocused)
        {
            if(true == isFocused)
            {
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
                brush.Color = System.Windows.Media.Color.FromRgb((byte)75, (byte)190, (byte)200);
                m_pen = new System.Windows.Media.Pen(brush, this.BorderThickness.Left);
            }
            else
            {
                m_pen = new System.Windows.Media.Pen(this.BorderBrush, this.BorderThickness.Left);
            }
        }

        /// <summary>
        /// (vwPosX, vwPosY, vwWidth, vwHeight) is the view rectangle and (pointerPosX, pointerPosY)
        /// the spot the arrow must reach. Margin must be set to the padded corner first, because
        /// SetCalloutType reads Margin.Left and Margin.Top for its region test and as the base when
        /// it shifts the control left or up.
        /// </summary>
        public void SetPosition(double vwPosX, double vwPosY, double vwWidth, double vwHeight, double pointerPosX, double pointerPosY)
        {
            m_vwPosX = vwPosX;
            m_vwPosY = vwPosY;
            m_vwWidth = vwWidth;
            m_vwHeight = vwHeight;
            m_pointerPosX = pointerPosX;
            m_pointerPosY = pointerPosY;
            Thickness margin = this.Margin;
            margin.Left = m_vwPosX - WidthThickness;
            margin.Top = m_vwPosY - HeightThickness;
            this.Margin = margin;

            // Picks direction, length, size and final Margin, then requests a redraw so OnRender
            // uses them.
            SetCalloutType();
            this.InvalidateVisual();
        }
        #endregion //Methods
     
        #region Framework Overrides
        /// <summary>
        ///  Show the content within the callout
        /// </summary>
        /// <param name="arrangeBounds"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The box occupies the control minus the arrow band, which lies before the box for
            // left and upper arrows.
            double arrow = m_arrowLength > 0 ? m_arrowLength : 0;
            // The offsets match where the Draw methods put the box. BottomLeft, LeftBottom,
            // LeftUpper and UpperLeft place it at x = m_arrowLength, and UpperRight, RightUpper,
            // LeftUpper and UpperLeft at y = m_arrowLength. A negative arrow length counts as zero
            // here.
            double offsetX = 0;
            double offsetY = 0;
            if (m_callType == CalloutType.BottomLeft || m_callType == CalloutType.LeftBottom || m_callType == CalloutType.LeftUpper || m_callType == CalloutType.UpperLeft)
            {
                offsetX = arrow;
            }
            if (m_callType == CalloutType.UpperRight || m_callType == CalloutType.RightUpper || m_callType == CalloutType.LeftUpper || m_callType == CalloutType.UpperLeft)
            {
                offsetY = arrow;
            }
            // Content gets the control size minus the padding on both sides (10 across, 4 down)
            // and minus the arrow band, which is the view rectangle's size. Example: m_vwWidth 200
            // with arrow 76 gives Width 286 and a content width of 286 - 10 - 76 = 200.
            Size slideSize = new Size(this.Width - 10 - arrow, this.Height - 4 - arrow);
            UIElement child = null;
            if (this.VisualChildrenCount > 0)
            {
                child = this.GetVisualChild(0) as UIElement;
            }
            if (child != null)
            {
                // The +5 and +2 skip the padding so the content sits exactly over the view
                // rectangle.
                child.Arrange(new Rect(offsetX + 5, offsetY + 2, slideSize.Width, slideSize.Height));
            }
            // Returns the offered size unchanged; the control's own size comes from the Width and
            // Height that SetCalloutType sets.
            return arrangeBounds;
        }
        /// <summary>
        /// This method is overriden to notify the change in the properties
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Forces a uniform border taken from the Left side, or 1 when Left is zero. The
            // reassignment re-enters this override with a uniform value, and assigning an equal
            // value raises no further change. m_pen keeps its old width until SetPenStyleForFocus
            // rebuilds it.
            if (e.Property == Control.BorderThicknessProperty)
            {
                Thickness oldThickness = (Thickness)e.OldValue;
                Thickness newThickness = (Thickness) e.NewValue;
                if (newThickness.Left != 0)
                    this.BorderThickness = new Thickness(((Thickness)e.NewValue).Left);
                else
                    this.BorderThickness = new Thickness(1);
            }
            // Every property change, not only BorderThickness, triggers a redraw.
            this.InvalidateVisual();
            base.OnPropertyChanged(e);
        }
        /// <summary>
        /// This method is overriden to perform drawing callout with callout content
        /// </summary>
        /// <param name="context"></param>
        protected override void OnRender(DrawingContext context)
        {
            // Each type has its own Draw method because the box sits at a different offset in the
            // control and the arrow leaves a different edge.
            switch (m_callType)
            {
                case CalloutType.BottomRight:
                    {
                        DrawBottomRight(context);
                        break;
                    }
                case CalloutType.BottomLeft:
                    {
                        DrawBottomLeft(context);
                        break;
                    }
                case CalloutType.LeftBottom:
                    {
                        DrawLeftBottom(context);
                        break;
                    }
                case CalloutType.LeftUpper:
                    {
                        DrawLeftUpper(context);
                        break;
                    }
                case CalloutType.UpperLeft:
                    {
                        DrawUpperLeft(context);
                        break;
                    }
                case CalloutType.UpperRight:
                    {
                        DrawUpperRight(context);
                        break;
                    }
                case CalloutType.RightUpper:
                    {
                        DrawRightUpper(context);
                        break;
                    }
                case CalloutType.RightBottom:
                    {
                        DrawRightBottom(context);
                        break;
                    }
                // SetCalloutType only assigns the eight values above, so it never leads here.
                default:
                    {
                        break;
                    }
            }
        }

        #endregion //Framework Overrides

        #region Private Methods

        /// <summary>
        /// Draws the callout with its pointer leaving the bottom edge on the right half
        /// </summary>
        private void DrawBottomRight(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            // Zero or negative length means the pointer is on or inside the padded box. The box
            // then sits at the control origin and the line segment is created unstroked, so only
            // the two rectangles show.
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness );
                line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_arrowLength + m_vwHeight + 2*HeightThickness)), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, (HeightThickness + m_vwHeight / 2));
                line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_arrowLength + m_vwHeight + 2*HeightThickness + ShadowOffset)), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, (WidthThickness + m_vwHeight / 2));
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint , true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            // Box at the control origin, with the arrow extending into the extra height
            // SetCalloutType added below it.
            rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(0, ShadowOffset, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            // The tip lies m_arrowLength / 2 below the box bottom, at the pointer's control-local
            // x. Example: rectangle (100,100,200,100) and pointer (250,300) give length 196 and
            // tip (155, 202); with Margin (95, 98), that is absolutely (250, 300).
            line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_vwHeight + 2 * HeightThickness + m_arrowLength / 2)), true);
            // Slope of the line from the box centre to the tip; the arrow starts where this line
            // crosses the bottom edge, so it points straight out from the centre.
            double slope = ComputeSlope(m_vwHeight + 2 * HeightThickness + m_arrowLength / 2, HeightThickness + m_vwHeight / 2, m_pointerPosX - m_vwPosX + WidthThickness, 5 + m_vwWidth / 2);
            double startPointX = ComputeStartPosX(slope);
            // 4 + m_vwHeight is the box bottom, since the box is m_vwHeight + 2 * HeightThickness
            // tall.
            Point startPoint1 = new Point(startPointX, 4 + m_vwHeight);
            line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_vwHeight + 2 * HeightThickness + m_arrowLength / 2 + ShadowOffset)), true);
            // The shadow arrow starts at the shadow box centre, ShadowOffset below the callout
            // centre, so its inner end lies within the filled shadow rectangle.
            Point shadowStartPoint1 = new Point(WidthThickness + m_vwWidth / 2, (WidthThickness + m_vwHeight / 2));
            // The shadow is drawn first so the callout paints over it.
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// Same as DrawBottomRight except that box, tip and shadow shift right by m_arrowLength,
        /// matching the Margin that SetCalloutType moved left by that amount. Example: rectangle
        /// (100,100,200,100) and pointer (150,300) give length 196, Margin (-101, 98), box x 196
        /// and tip (251, 202), which is absolutely (150, 300). The slope is computed without the
        /// shift, which is added to the start x afterwards.
        /// </summary>
        private void DrawBottomLeft(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_arrowLength + m_vwHeight + 2 * HeightThickness)), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, (m_arrowLength + m_vwHeight + 2 * HeightThickness + HeightThickness + 1)), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, WidthThickness + m_vwHeight / 2);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(m_arrowLength, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(m_arrowLength, ShadowOffset, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + m_arrowLength + WidthThickness, (m_vwHeight + 2 * HeightThickness + m_arrowLength / 2)), true);
            double slope = ComputeSlope(m_vwHeight + 2 * HeightThickness + m_arrowLength / 2, HeightThickness + m_vwHeight / 2, m_pointerPosX - m_vwPosX + WidthThickness, WidthThickness + m_vwWidth / 2);
            double startPointX = ComputeStartPosX(slope) + m_arrowLength;
            Point startPoint1 = new Point(startPointX, 4 + m_vwHeight);
            line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + m_arrowLength + WidthThickness, (m_vwHeight + 2 * HeightThickness + m_arrowLength / 2 + ShadowOffset)), true);
            Point shadowStartPoint1 = new Point(m_arrowLength + WidthThickness + m_vwWidth / 2, WidthThickness + m_vwHeight / 2);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// The arrow leaves the left edge. The box shifts right by m_arrowLength and the tip sits
        /// at x = m_arrowLength / 2, at the pointer's y below the padded top. The arrow starts
        /// where the centre-to-tip line meets the left edge at x = m_arrowLength, as computed by
        /// ComputeStartPosY.
        /// </summary>
        private void DrawLeftBottom(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                line = new LineSegment(new Point(-m_arrowLength, m_pointerPosY - m_vwPosY + HeightThickness), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point(-m_arrowLength, m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, WidthThickness + m_vwHeight / 2);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(m_arrowLength, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(m_arrowLength, ShadowOffset, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point(m_arrowLength / 2, m_pointerPosY - m_vwPosY + HeightThickness), true);
            double slope = ComputeSlope(m_pointerPosY - m_vwPosY + HeightThickness, HeightThickness + m_vwHeight / 2, m_arrowLength / 2, m_arrowLength + WidthThickness + m_vwWidth / 2);
            double startPointY = ComputeStartPosY(slope);
            Point startPoint1 = new Point(m_arrowLength, startPointY);
            line1 = new LineSegment(new Point(m_arrowLength / 2, m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(m_arrowLength + WidthThickness + m_vwWidth / 2, WidthThickness + m_vwHeight / 2);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// Like DrawLeftBottom, but the box also shifts down by m_arrowLength to match the Margin
        /// moved up by that amount, so every y, including the ComputeStartPosY result, has
        /// m_arrowLength added.
        /// </summary>
        private void DrawLeftUpper(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                line = new LineSegment(new Point(-m_arrowLength, m_pointerPosY - m_vwPosY + HeightThickness), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point(-m_arrowLength, m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, WidthThickness + m_vwHeight / 2);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(m_arrowLength, m_arrowLength, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(m_arrowLength, m_arrowLength + ShadowOffset, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point(m_arrowLength / 2, m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength), true);
            double slope = ComputeSlope(m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength, m_arrowLength + HeightThickness + m_vwHeight / 2, m_arrowLength / 2, m_arrowLength + WidthThickness + m_vwWidth / 2);
            double startPointY = ComputeStartPosY(slope);
            Point startPoint1 = new Point(m_arrowLength, startPointY + m_arrowLength);
            line1 = new LineSegment(new Point(m_arrowLength / 2, m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(m_arrowLength + WidthThickness + m_vwWidth / 2, m_arrowLength + ShadowOffset + HeightThickness + m_vwHeight / 2);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// The arrow leaves the top edge, with the box at (m_arrowLength, m_arrowLength) and the
        /// tip at y = m_arrowLength / 2. The slope is negated because ComputeStartPosX measures
        /// half the box height downward from the centre, while this crossing is on the top edge;
        /// m_arrowLength is then added for the horizontal shift.
        /// </summary>
        private void DrawUpperLeft(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2 * WidthThickness), m_vwHeight +  2*HeightThickness);
                line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness , -m_arrowLength), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, -m_arrowLength + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2 + ShadowOffset);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(m_arrowLength, m_arrowLength, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(m_arrowLength, m_arrowLength + ShadowOffset, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + m_arrowLength + WidthThickness, m_arrowLength / 2), true);
            double slope = ComputeSlope(m_arrowLength / 2, m_arrowLength + HeightThickness + m_vwHeight / 2, m_pointerPosX - m_vwPosX + m_arrowLength + WidthThickness, m_arrowLength + WidthThickness + m_vwWidth / 2);
            double startPointX = ComputeStartPosX(-slope) + m_arrowLength;
            Point startPoint1 = new Point(startPointX, m_arrowLength);
            line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + m_arrowLength + WidthThickness, m_arrowLength / 2 + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(m_arrowLength + WidthThickness + m_vwWidth / 2, m_arrowLength + HeightThickness + m_vwHeight / 2 + ShadowOffset);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// Like DrawUpperLeft without the horizontal shift: the box starts at (0, m_arrowLength),
        /// matching a Margin moved only upward.
        /// </summary>
        private void DrawUpperRight(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, -m_arrowLength), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, -m_arrowLength + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2 + ShadowOffset);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(0, m_arrowLength, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
            rectGeometry1.Rect = new Rect(0, m_arrowLength + ShadowOffset, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
            line = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, m_arrowLength / 2), true);
            double slope = ComputeSlope(m_arrowLength / 2, m_arrowLength + HeightThickness + m_vwHeight / 2, m_pointerPosX - m_vwPosX + WidthThickness, WidthThickness + m_vwWidth / 2);
            double startPointX = ComputeStartPosX(-slope);
            Point startPoint1 = new Point(startPointX, m_arrowLength);
            line1 = new LineSegment(new Point(m_pointerPosX - m_vwPosX + WidthThickness, m_arrowLength / 2 + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(WidthThickness + m_vwWidth / 2, m_arrowLength + HeightThickness + m_vwHeight / 2 + ShadowOffset);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// The arrow leaves the right edge. The box starts at (0, m_arrowLength) and the tip sits
        /// m_arrowLength / 2 beyond the right edge. The slope is negated because ComputeStartPosY
        /// measures half the box width leftward from the centre, and m_arrowLength is added to its
        /// y for the vertical shift.
        /// </summary>
        private void DrawRightUpper(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
                line = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength), m_pointerPosY - m_vwPosY + HeightThickness), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, (HeightThickness + m_vwHeight / 2));
                line1 = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength), m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2 + ShadowOffset);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(0, m_arrowLength, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
            rectGeometry1.Rect = new Rect(0, m_arrowLength + ShadowOffset, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength / 2), m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength), true);
            double slope = ComputeSlope(m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength, m_arrowLength + HeightThickness + m_vwHeight / 2, m_vwWidth + 2 * WidthThickness + m_arrowLength / 2, WidthThickness + m_vwWidth / 2);
            double startPointY = ComputeStartPosY(-slope);
            Point startPoint1 = new Point(m_vwWidth + 2*WidthThickness, startPointY + m_arrowLength);
            line1 = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength / 2), m_pointerPosY - m_vwPosY + HeightThickness + m_arrowLength + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(WidthThickness + m_vwWidth / 2, m_arrowLength + HeightThickness + m_vwHeight / 2 + ShadowOffset);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// Like DrawRightUpper but with the box at the control origin, matching a Margin left at
        /// the padded corner; the literal 3 equals ShadowOffset.
        /// </summary>
        private void DrawRightBottom(DrawingContext context)
        {
            LineSegment line = null;
            LineSegment line1 = null;
            RectangleGeometry rectGeometry = new RectangleGeometry();
            RectangleGeometry rectGeometry1 = new RectangleGeometry();
            if (m_arrowLength <= 0)
            {
                rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2*HeightThickness);
                rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2*WidthThickness), m_vwHeight + 2 *HeightThickness);
                line = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength), m_pointerPosY - m_vwPosY + HeightThickness), false);
                Point startPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2);
                line1 = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength), m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), false);
                Point shadowStartPoint = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2 + ShadowOffset);
                DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint, true);
                DrawCalloutGeometry(context, rectGeometry, line, startPoint, false);
                return;
            }
            rectGeometry.Rect = new Rect(0, 0, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            rectGeometry1.Rect = new Rect(0, 3, (m_vwWidth + 2 * WidthThickness), m_vwHeight + 2 * HeightThickness);
            line = new LineSegment(new Point((m_vwWidth + 2*WidthThickness + m_arrowLength / 2), m_pointerPosY - m_vwPosY + HeightThickness), true);
            double slope = ComputeSlope(m_pointerPosY - m_vwPosY + HeightThickness, HeightThickness + m_vwHeight / 2, m_vwWidth + 2 * WidthThickness + m_arrowLength / 2, WidthThickness + m_vwWidth / 2);
            double startPointY = ComputeStartPosY(-slope);
            Point startPoint1 = new Point(m_vwWidth + 2*WidthThickness, startPointY);
            line1 = new LineSegment(new Point((m_vwWidth + 2 * WidthThickness + m_arrowLength / 2), m_pointerPosY - m_vwPosY + HeightThickness + ShadowOffset), true);
            Point shadowStartPoint1 = new Point(WidthThickness + m_vwWidth / 2, HeightThickness + m_vwHeight / 2 + ShadowOffset);
            DrawCalloutGeometry(context, rectGeometry1, line1, shadowStartPoint1, true);
            DrawCalloutGeometry(context, rectGeometry, line, startPoint1, false);
        }

        /// <summary>
        /// Chooses the edge the arrow leaves by testing the pointer against the two diagonals of
        /// the padded box, then derives arrow length, control size and Margin. It must run after
        /// SetPosition has set Margin to the padded corner.
        /// </summary>
        private void SetCalloutType()
        {
            double height = m_vwHeight + 2 * HeightThickness;
            double width = m_vwWidth + 2 * WidthThickness;
            // Y values are negated so that larger means higher; top is the padded box top in that
            // space.
            double top = -1*this.Margin.Top;
            double pointerPosY = (-1 * m_pointerPosY);

            // y2 is the diagonal from the top-left corner (it equals top at x = Margin.Left) to
            // the bottom-right corner, and y4 the diagonal from bottom-left to top-right. The four
            // regions they cut out give the upper, right, bottom and left cases.
            double slope = height/width;
            double y1 = top - this.Margin.Left*slope*-1;
            double y2 = -1*slope*m_pointerPosX + y1;
            double y3 = (top - height) - this.Margin.Left*slope;
            double y4 = slope*m_pointerPosX + y3;

            // At or above the top-left to bottom-right diagonal: the upper case when the pointer
            // is also at or above the other diagonal, the right case otherwise.
            if (pointerPosY >= y2)
            {
                if (pointerPosY >= y4)
                {
                    // Twice the gap between the pointer and the padded top at m_vwPosY - 2, so the
                    // tip can sit halfway across the band added above the box.
                    m_arrowLength = (m_vwPosY - m_pointerPosY - 2) * 2;
                    // Margin.Left + width / 2 is the padded box's centre x; a pointer at or left
                    // of it picks the left variant.
                    if (m_pointerPosX <= (this.Margin.Left + width / 2))
                    {
                        m_callType = CalloutType.UpperLeft;
                    }
                    else
                    {
                        m_callType = CalloutType.UpperRight;
                    }
                }
                else
                {
                    // Twice the gap beyond the padded right edge at m_vwPosX + m_vwWidth + 5.
                    m_arrowLength = (m_pointerPosX - m_vwPosX - m_vwWidth - 5) * 2;
                    // top - height / 2 is the box centre in the negated space; a pointer at or
                    // above it picks the upper variant.
                    if (pointerPosY >= top - height / 2)
                    {
                        m_callType = CalloutType.RightUpper;
                    }
                    else
                    {
                        m_callType = CalloutType.RightBottom;
                    }
                }
            }
            else
            {
                // Example: rectangle (100,100,200,100) and pointer (150,300) give top -98, slope
                // 104/210, y2 about -125.2 and y4 about -174.8; -300 is below both, so the bottom
                // case applies.
                if (pointerPosY < y4)
                {
                    // Twice the gap below the padded bottom at m_vwPosY + m_vwHeight + 2; the
                    // example gives (300 - 100 - 100 - 2) * 2 = 196 and BottomLeft, since 150 is
                    // left of the centre x 200.
                    m_arrowLength = (m_pointerPosY - m_vwPosY - m_vwHeight - 2) * 2;
                    if (m_pointerPosX <= (this.Margin.Left + width / 2))
                    {
                        m_callType = CalloutType.BottomLeft;
                    }
                    else
                    {
                        m_callType = CalloutType.BottomRight;
                    }
                }
                else
                {
                    // Twice the gap beyond the padded left edge at m_vwPosX - 5.
                    m_arrowLength = (m_vwPosX - m_pointerPosX - 5) * 2;
                    if (pointerPosY >= top - height / 2)
                    {
                        m_callType = CalloutType.LeftUpper;
                    }
                    else
                    {
                        m_callType = CalloutType.LeftBottom;
                    }
                }
            }

            Thickness margin = this.Margin;
            // The pointer is on or inside the padded box, so the control shrinks to the box,
            // Margin returns to its corner and the Draw methods take their unstroked branch.
            // Halving keeps the value at or below zero, which IsPinInsideCallout still counts as
            // inside.
            if(m_arrowLength <= 0)
            {
                m_arrowLength = m_arrowLength/2;
                this.Height = m_vwHeight + 2 * HeightThickness;
                this.Width = m_vwWidth + 2 * WidthThickness;
                margin.Left = m_vwPosX - WidthThickness;
                margin.Top = m_vwPosY - HeightThickness;
            }
            else
            {
                // The control grows by the full length in both directions, whichever side the
                // arrow uses. Continuing the example, that is 406 by 300 with Margin (95 - 196,
                // 98) = (-101, 98).
                this.Height = m_vwHeight + 2 * HeightThickness + m_arrowLength;
                this.Width = m_vwWidth + 2 * WidthThickness + m_arrowLength; 
                // The arrow points right or down, so the box stays at the control origin and
                // Margin stays at the padded corner.
                if ((CalloutType.BottomRight == m_callType) || (CalloutType.RightBottom == m_callType))
                {
                    margin.Left = m_vwPosX - WidthThickness;
                    margin.Top = m_vwPosY - HeightThickness;
                }
                else if ((CalloutType.RightUpper == m_callType) || (CalloutType.UpperRight == m_callType))
                {
                    // Moved up from the Margin that SetPosition has just set, by the band height.
                    margin.Left = m_vwPosX - WidthThickness;
                    margin.Top = margin.Top - m_arrowLength;
                }
                else if ((CalloutType.LeftBottom == m_callType) || (CalloutType.BottomLeft == m_callType))
                {
                    // Moved left by the band width.
                    margin.Left = margin.Left - m_arrowLength;
                    margin.Top = m_vwPosY - HeightThickness;
                }
                else
                {
                    // The remaining types, LeftUpper and UpperLeft, move both left and up.
                    margin.Left = margin.Left - m_arrowLength;
                    margin.Top = margin.Top - m_arrowLength;
                }
            }
            this.Margin = margin;
        }

        /// <summary>
        /// Draws one layer, either shadow or callout: a one-segment path from startPoint to the
        /// line's end, plus the box. The arrow path alone is drawn first with the wide border pen,
        /// then box and arrow together with the outline pen, so the outline lands on top of the
        /// wider stroke.
        /// </summary>
        private void DrawCalloutGeometry(DrawingContext context, RectangleGeometry rectGeometry, LineSegment line, Point startPoint, bool isShadow)
        {
            PathSegmentCollection col = new PathSegmentCollection();
            col.Add(line);
            PathFigure fig = new PathFigure();
            fig.StartPoint = startPoint;
            fig.Segments = col;
            PathGeometry lineGeo = new PathGeometry(new PathFigureCollection(){fig});

            GeometryGroup shapeGeometry = new GeometryGroup();
            shapeGeometry.Children.Add(rectGeometry);
            shapeGeometry.Children.Add(lineGeo);
            // Nonzero fills the union of the rectangle and the path; the two-point path encloses
            // no area, so only the rectangle is filled.
            shapeGeometry.FillRule = FillRule.Nonzero;
            if (!isShadow)
            {
                context.DrawGeometry(Background, m_borderPen, lineGeo);
                context.DrawGeometry(Background, m_pen, shapeGeometry);
            }
            else
            {
                // The shadow layer uses the shadow brush and pens in place of Background and the
                // callout pens.
                context.DrawGeometry(m_shadowBrush, m_shadowBorderPen, lineGeo);
                context.DrawGeometry(m_shadowBrush, m_shadowPen, shapeGeometry);
            }
        }

        /// <summary>
        /// This method checks if pointer inside the callout.If it is then return true. 
        /// </summary>
        /// <returns></returns>
        public bool IsPinInsideCallout()
        {
            // Compares the arrow length, which is twice the pointer gap, with a per-side
            // threshold, using the values from the last SetPosition call. For a bottom arrow,
            // (pointerY - vwPosY - vwHeight - 2) * 2 <= 19 holds while the pointer is at most 11.5
            // below the view rectangle. A zero or negative length always gives true.
            if (m_callType == CalloutType.BottomLeft || m_callType == CalloutType.BottomRight)
            {
                if ((m_arrowLength - 19) <= 0)
                {
                    return true;
                }
            }

            else if (m_callType == CalloutType.LeftBottom || m_callType == CalloutType.LeftUpper )
            {
                // (m_vwPosX - pointerX - 5) * 2 <= 24 holds while the pointer is at most 17 left
                // of the view rectangle; the right side uses the same bound.
                if ( (m_arrowLength - 24) <= 0)
                {
                    return true;
                }
            }
            else if (m_callType == CalloutType.RightBottom || m_callType == CalloutType.RightUpper)
            {
                if ((m_arrowLength - 24) <= 0)
                {
                    return true;
                }
            }
            else
            {
                // Covers UpperLeft and UpperRight; (m_vwPosY - pointerY - 2) * 2 <= 38 holds while
                // the pointer is at most 21 above the view rectangle.
                if ((m_arrowLength - 38) <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// compute the slope
        /// </summary>
        private double ComputeSlope(double pointerPosY, double startPosY, double pointerPosX, double startPosX)
        {
            double slope = 0;
            // Equal x values mean a vertical line, so NaN is returned instead of dividing by zero.
            if (pointerPosX != startPosX)
            {
                slope = (pointerPosY - startPosY) / (pointerPosX - startPosX);
            }
            else
            {
                slope = double.NaN;
            }
            return slope;
        }
        
        /// <summary>
        /// compute the start pointer position 
        /// </summary>
        /// <param name="slope"></param>
        private double ComputeStartPosX(double slope)
        {
            double startPosX = 0;
            // Double.Equals treats NaN as equal to NaN, unlike ==, so this test does catch the NaN
            // from ComputeSlope.
            if (!slope.Equals(Double.NaN))
            {
                // Moves down from the box centre (5 + m_vwWidth / 2, 2 + m_vwHeight / 2) by half
                // the box height along the slope, giving the x where the centre-to-tip line meets
                // the bottom edge. Example: width 200, height 100 and slope 2 give 52 / 2 + 105 =
                // 131.
                startPosX = ((m_vwHeight + 2 * HeightThickness - (HeightThickness + m_vwHeight / 2)) / slope + (5 + m_vwWidth / 2));
            }
            else
            {
                // For a vertical line the arrow starts at the centre x, (10 + m_vwWidth) / 2.
                startPosX = (10 + m_vwWidth) / 2;
            }
            return startPosX;
        }

        /// <summary>
        /// compute the start pointer position
        /// </summary>
        /// <param name="slope"></param>
        private double ComputeStartPosY(double slope)
        {
            double startPosY = 0;
            if (slope != 0)
            {
                // The m_arrowLength terms cancel, leaving -slope * (5 + m_vwWidth / 2) + 2 +
                // m_vwHeight / 2: the y where the centre-to-tip line meets the edge half a box
                // width left of the centre. Right-edge callers pass the negated slope to get the
                // right-edge crossing.
                startPosY = ((slope) * (m_arrowLength - (m_arrowLength + 5 + m_vwWidth / 2)) + (HeightThickness  + m_vwHeight / 2));
            }
            else
            {
                // A horizontal line meets the edge at the box centre y.
                startPosY = (m_vwHeight + 2 * HeightThickness) / 2;
            }
            return startPosY;
        }
        #endregion

        #region private enums
        /// <summary>
        /// Names the side the arrow leaves, then the half of that side the pointer is on; the
        /// Bottom and Upper types split at the centre x, the Left and Right types at the centre y.
        /// </summary>
        private enum CalloutType
        {
            BottomRight,
            BottomLeft,
            LeftBottom,
            LeftUpper,
            UpperLeft,
            UpperRight,
            RightUpper,
            RightBottom
        }
        #endregion
    }
}
