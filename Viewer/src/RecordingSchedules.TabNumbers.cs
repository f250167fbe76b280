// The two tabs of the recording schedules window as the int tab numbers its methods take.
namespace Viewer
{
    public sealed partial class RecordingSchedules
    {
        private static class RecordingScheduleTabEnum
        {
            public const int NORMAL_TAB = UIConstants.NormalTab;
            public const int SPECIAL_TAB = UIConstants.SpecialTab;
        }
    }
}
