/*
 * Renders one schedule entry as a filled rectangle inside a single owned DrawingVisual, which the
 * element exposes as its only visual child. Every redraw goes through DrawRect, which replaces the
 * visual's whole content, so the stored brush and rectangle decide what appears. Only SelectVisual
 * passes the border pen; resizing and recolouring redraw without it.
 */
using System.Windows;
using System.Windows.Media;

namespace Viewer
{
    /// <summary>
    /// Schedule Item framework class
    /// </summary>
    public sealed partial class SchedItemFrameworkElt : FrameworkElement
    {
        private DrawingVisual m_visual;
        private Rect m_rectangle;
        private Pen m_pen;
        private Brush m_color;

        public SchedItemFrameworkElt(double length, double height, Brush color)
        {
            InitializeComponent();

            Width = length;
            Height = height;
            m_color = color;
            m_rectangle = new Rect(0, 0, length, height);
            m_visual = new DrawingVisual();
            // If the resource is missing or is not a Brush, the pen gets a null brush.
            m_pen = new Pen(Application.Current.TryFindResource("SelectedSchedItemBorderBrush") as Brush, 1);
            DrawRect(m_color, null, m_rectangle);
            // you have to add the logical tree as well, or binding doesn't work
            this.AddLogicalChild(m_visual);
            this.AddVisualChild(m_visual);
        }

        // DrawingVisual classes don't automatically expose their content, so we need to manually override those properties:
        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because VisualChildrenCount is always 1, so only index 0 is
            // ever requested.
            return m_visual;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        private void DrawRect(Brush color, Pen pen, Rect rect)
        {
            using (DrawingContext dc = m_visual.RenderOpen())
                dc.DrawRectangle(color, pen, rect);
        }

        /// <summary>
        /// Called when the frameworkelt size is changed.
        /// Updates the m_rectangle field to be the same size as the frameworkelt.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event args.</param>
        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first size change goes from zero to the constructor's size, which is already
            // drawn, so it is skipped.
            if ((e.PreviousSize.Width != 0) && (e.PreviousSize.Height != 0))
            {
                m_rectangle = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
                DrawRect(m_color, null, m_rectangle);
            }
        }

        /// <summary>
        /// Selects the visual.
        /// </summary>
        public void SelectVisual()
        {
            // Selection is not stored, so a later resize or SetColor redraws without the border.
            DrawRect(m_color, m_pen, m_rectangle);
        }

        /// <summary>
        /// Deselects the visual.
        /// </summary>
        public void DeselectVisual()
        {
            DrawRect(m_color, null, m_rectangle);
        }

        /// <summary>
        /// Sets the color of the color brush used to draw this framework element.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetColor(Brush color)
        {
            m_color = color;
            DrawRect(m_color, null, m_rectangle);
        }
    }
}
