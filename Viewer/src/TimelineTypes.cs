// Types shared by the timeline controls (TimelineUI, TimelineCalculator, TimelinePriorityGroup,
// TimelineEventGroup, SelectedEventLayer, AvailableVideoAudio, EventItemInsertPixelComparer).
using System;

namespace Viewer
{
    /// <summary>Pixel position of a point in time on the timeline (TimelineUI.ConvertTimelineTimeToPixel).</summary>
    public delegate double ConvertTimeToPixelDelegate(DateTime time);

    /// <summary>Pixel length of a span at the current zoom (TimelineCalculator.TimeToPixel).</summary>
    public delegate double ConvertSpanToPixelDelegate(TimeSpan span);

    /// <summary>Drawn width of an event of the given priority (TimelineUI.GetEventWidth).</summary>
    public delegate int GetEventWidthDelegate(EVT.EventPriority priority);

    /// <summary>Whether an event is still on (active) or already ended; the timeline keeps one group per state.</summary>
    public enum EventActiveState
    {
        Active,
        Inactive
    }

    /// <summary>Tick unit of a zoom level; the values are the unit column of TimelineCalculator's table.</summary>
    public enum UnitType
    {
        Hour = 0,
        Minute = 1,
        Second = 2
    }
}
