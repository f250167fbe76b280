// Nested types the AddScheduleItem parts use and no part declared. The numbers are the slots and
// values of the tags the dialog hangs on its list items (AddListBoxItemTag: [0] list index,
// [1] camera-server plug-in id, [2] storage-server plug-in id, [3] plug-in shown, [4] recording mode)
// and plug-in user controls (AddUserControlTag: [0] server kind, [1] list index, [2] target area,
// [3] plug-in id), the weekday numbers of ScheduleValueConverters and the tabs of RecordingSchedules;
// and the frame-rate check of streaming recording.
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Xml;

namespace Viewer
{
    public sealed partial class AddScheduleItem
    {
        /// <summary>Which server's plug-in view a row shows (tag slot 3) and the slot itself.</summary>
        private enum CtrlTagType
        {
            CameraServerCtrlTagType = 0,
            StorageServerCtrlTagType = 1,
            CtrlTagDisplayedPluginType = 3
        }

        /// <summary>List item tag slots: camera-server (main) id, storage-server (sub) id, shown view.</summary>
        private enum ViewRecType
        {
            ViewRecType_Main = 1,
            ViewRecType_MotionDetectionUsingCameraServer = 1,
            ViewRecType_Sub = 2,
            ViewRecType_MotionDetectionUsingSS = 2,
            ViewRecType_MainSub = 3
        }

        private enum ArrayIndex
        {
            sCameraListZero = 0
        }

        /// <summary>Value of list item tag slot 3: the camera-server UI plug-in or the other (storage-server) one.</summary>
        private enum DisplayedPluginPlacement
        {
            CSUIPlugin = 0,
            OtherPlugin = 1
        }

        /// <summary>Day offsets CheckForOverlap adds (Monday 0); a special day adds none.</summary>
        private enum SchedDayMode
        {
            None = 0,
            Monday = 0,
            Tuesday = 1,
            Wednesday = 2,
            Thursday = 3,
            Friday = 4,
            Saturday = 5,
            Sunday = 6
        }

        /// <summary>The tab the dialog was opened from: the weekly (day mode) tab.</summary>
        private enum SboxState
        {
            DayMode = UIConstants.NormalTab
        }

        /// <summary>The special-day tab, where the weekday boxes do not apply.</summary>
        private enum AddScheduleTab
        {
            ADD_AUTO_SCHEDULE = UIConstants.SpecialTab
        }

        /// <summary>Whether every camera of the schedule offers the frame rate for streaming recording.</summary>
        private bool IsVideoformatFramerateSupportedForAllCams(double frameRate)
        {
            foreach (XmlNode camera in m_cameraList)
            {
                ComboBox rates = new ComboBox();
                m_camSettingsMngr.SetFramerateValuesForStreamingRec(GetSSGIdForCam(camera), GetCamId(camera), rates, true);
                double rate;
                if (!rates.Items.Cast<object>().Any(item => double.TryParse(item.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out rate) && rate == frameRate))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>User control tag slots read by GetPluginTag.</summary>
        private static class ALCPTagIdx
        {
            public const int SingularIdx = 0;
            public const int TargetAreaIdx = 2;
        }
    }
}
