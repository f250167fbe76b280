// The tab a timeband is drawn for: the weekly timeline (0) or a special day's hours (1).
namespace Viewer
{
    public sealed partial class RecordingSchedTimeband
    {
        private enum CalendarTimeRangeReportTab
        {
            TimelineTab = 0,
            HourlyTab = 1
        }
    }
}
