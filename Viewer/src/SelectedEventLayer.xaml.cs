using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Viewer
{
    /// <summary>
    /// This class is responsible for the drawing the layer on the event row that hilights the selected event.
    /// This is inteded to be used within the event layer drawing on the Timeline panne.
    /// </summary>
    public sealed partial class SelectedEventLayer : FrameworkElement
    {
        private const double SelectedEventBorderThickness = 1.0;

        private VisualCollection m_visList;

        private DrawingVisual m_eventVisual;

        private EventItem m_evtItem;

        private Pen m_eventLine;

        private ConvertTimeToPixelDelegate ConvertTimeToPixelHandler;
        private GetEventWidthDelegate GetEventWidthHandler;

        /// <summary>
        /// Default constructor for the Selected Event Layer
        /// </summary>
        public SelectedEventLayer()
        {
            InitializeComponent();

            m_visList = new VisualCollection( this );
            m_eventVisual = new DrawingVisual();
            // The brush comes from a resource. If the resource is missing, the pen has a null
            // brush and no border is drawn.
            m_eventLine = new Pen( Application.Current.TryFindResource( "SelectedEventBorderBrush" ) as Brush,
                                            SelectedEventBorderThickness );
        }

        /// <summary>
        /// Gets the child visual object specified by an index value.
        /// </summary>
        /// <param name="index">index value which represents the child value to retrieve</param>
        /// <returns>Visual object representing the child at the specified index</returns>
        protected override Visual GetVisualChild( Int32 index )
        {
            return m_visList[ index ];
        }

        /// <summary>
        /// Gets the number of child visual objects associated with this layer.
        /// </summary>
        protected override Int32 VisualChildrenCount
        {
            get { return m_visList.Count; }
        }

        /// <summary>
        /// Sets the ConvertTimeToPixelDelegate and GetEventWidthDelegate handlers.  
        /// This object needs access to these methods in order to layout its child objects properly.
        /// </summary>
        /// <param name="timeToPixHandler">delegate to convert a timestamp to pixel value on the timeline</param>
        /// <param name="getEvtWidth">delegate to return the width associated with a given event priority setting</param>
        public void SetMethodHandlers( ConvertTimeToPixelDelegate timeToPixHandler, GetEventWidthDelegate getEvtWidth )
        {
            ConvertTimeToPixelHandler = timeToPixHandler;
            GetEventWidthHandler = getEvtWidth;
        }

        public void SetEventHeight(double height)
        {
            m_eventHeight = height;
            RedrawSelectedEvent();
        }

        public void RedrawSelectedEvent()
        {
            // This needs SetMethodHandlers to have been called first, or the delegates below are
            // null.
            if (m_evtItem != null)
            {
                // Add a key to be searched based on event's priority
                Brush eventBrush = (Brush)Application.Current.TryFindResource( "Priority" + m_evtItem.Priority.ToString() );
                // Priorities with no "Priority<n>" brush resource are skipped, and the previous
                // drawing stays visible.
                if ( eventBrush != null )
                {
                    Double width = GetEventWidthHandler( m_evtItem.Priority );
                    Double xPos = ConvertTimeToPixelHandler( m_evtItem.UtcTimeStamp );

                    using ( DrawingContext dc = m_eventVisual.RenderOpen() )
                    {
                        // The rectangle starts at the event's pixel position and spans the full
                        // layer height set by SetEventHeight.
                        dc.DrawRectangle( eventBrush, m_eventLine, new System.Windows.Rect( xPos, 0.0, width, m_eventHeight ) );
                    }
                }
            }
        }

        private Double m_eventHeight;

        /// <summary>
        /// Sets the selected event in this layer.  Once the event is set, this function may redraw the entire layer.
        /// </summary>
        /// <param name="evtItem">The event to select</param>
        public void SetSelectedEvent( EventItem evtItem )
        {
            m_evtItem = evtItem;
            
            if (m_evtItem != null)
            {
                // This guard keeps the visual from being added twice, since VisualCollection
                // rejects a visual that already has a parent.
                if (false == m_visList.Contains(m_eventVisual))
                {
                    m_visList.Add(m_eventVisual);
                }

                RedrawSelectedEvent();
            }
            else
            {
                // Clearing the selection removes the visual rather than redrawing it empty.
                m_visList.Remove(m_eventVisual);
            }
        }

    }
}
