/*
 * Helper routines for the viewer's settings screens: starting an external program, translating
 * between resolution menu texts and VWResolutionType values, clamping port numbers, and restoring
 * recording combo boxes when MJPEG is picked again. The two resolution lookups share one static
 * dictionary that is filled on first use from application resources, so they need a running WPF
 * Application with those resources loaded. The MJPEG helpers depend on GetResolutionIndex and
 * GetAspectRatioIndex, whose string order must match the item order of the combo boxes they set.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Diagnostics;
using VVM;

namespace Viewer
{
    public static class ConfigUtilities
    {
        public const string DefaultPortNumber = "80";
        private const int MaxPortNumber = 65535;
        private const int MinPortNumber = 1;

        public const int NumberOne = 1;
        /// <summary>
        /// Accepts at most two integer digits and an optional dot with at most one decimal digit:
        /// "12.5" and "7" match, while "123" and "1.25" do not.
        /// </summary>
        public const string FrameRatePattern = @"^(\d{0,2})(\.\d{0,1})?$";

        /// <summary>
        /// Maps localized menu text to resolution values; it is built lazily by
        /// InitializeResolutionStringsMap and read by both lookup directions.
        /// </summary>
        private static Dictionary<string, VWResolutionType> m_resolutionStringsMap;

        public static bool LaunchApplication(string appPath, string appArgs)
        {
            bool result = false;

            // Returns true once the process has been started. A missing file, an empty path or
            // empty arguments give false without launching, so a program that takes no arguments
            // cannot be started here. Errors from Process.Start are not caught and reach the
            // caller.
            if (!string.IsNullOrEmpty(appPath) && !string.IsNullOrEmpty(appArgs) && File.Exists(appPath))
            {
                ProcessStartInfo psInfo = new ProcessStartInfo(appPath, appArgs);

                if (psInfo != null)
                {
                    psInfo.WindowStyle = ProcessWindowStyle.Normal;
                    Process.Start(psInfo);

                    result = true;
                }
            }

            return result;
        }

        public static VWResolutionType GetVWResolutionType(string idStr)
        {
            // The map is rebuilt when it is null or empty, so the first lookup of either kind
            // fills it.
            if (m_resolutionStringsMap == null || m_resolutionStringsMap.Count == 0)
            {
                InitializeResolutionStringsMap();
            }

            VWResolutionType retRes = VWResolutionType.Unknown;

            if (!string.IsNullOrEmpty(idStr))
            {
                // Matching is exact and case-sensitive against the localized text.
                m_resolutionStringsMap.TryGetValue(idStr, out retRes);
            }

            return retRes;
        }

        public static string GetVWResolutionString(VWResolutionType id)
        {
            if (m_resolutionStringsMap == null || m_resolutionStringsMap.Count == 0)
            {
                InitializeResolutionStringsMap();
            }

            // The reverse lookup scans every key and returns the first one whose value equals id;
            // an id with no entry gives string.Empty.
            Dictionary<string, VWResolutionType>.KeyCollection kc = m_resolutionStringsMap.Keys;

            foreach (var iter in kc)
            {
                if (m_resolutionStringsMap[iter] == id)
                {
                    return iter;
                }
            }

            return string.Empty;
        }

        static private void InitializeResolutionStringsMap()
        {
            // Keys come from the current resources, so lookups compare against translated text.
            // FindResource throws if a resource key is missing, and if two texts are identical
            // only the later assignment is kept.
            m_resolutionStringsMap = new Dictionary<string, VWResolutionType>();

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems160x120InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_160x120;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems320x240InVideoWindow").ToString()]
                = VWResolutionType.VR_VWR_320x240;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems640x480InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_640x480;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems1280x960InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_1280x960;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems320x180InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_320x180;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems640x360InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_640x360;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems1280x720InVideoWindow").ToString()]
                = VWResolutionType.VWResolution_1280x720;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems480x270InVideoWindow").ToString()]
                = VWResolutionType.Res480x270;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems960x540InVideoWindow").ToString()]
                = VWResolutionType.Res960x540;

            m_resolutionStringsMap[Application.Current.FindResource("strMenuItems1920x1080InVideoWindow").ToString()]
                = VWResolutionType.Res1920x1080;
        }

        /// <summary>
        /// Clamps into the range 1..65535: 70000 becomes 65535, 0 or -5 becomes 1, and 8080 is
        /// returned unchanged.
        /// </summary>
        public static int GetMinMaxPortNumber(int value)
        {
            if (value > MaxPortNumber)
            {
                value = MaxPortNumber;
            }
            else if (value < MinPortNumber)
            {
                value = MinPortNumber;
            }

            return value;
        }

        /// <summary>
        /// Index in the recording resolution combo boxes of a cached resolution value ("Not specified"
        /// 0, "Low" 1 ... "Res1920x1080" 7, as AddScheduleItem.GetResolution writes them); -1 when unknown.
        /// </summary>
        public static int GetResolutionIndex(string resolution)
        {
            return System.Array.IndexOf(new[] { "Not specified", "Low", "Medium", "High", "VeryHigh", "Res480x270", "Res960x540", "Res1920x1080" }, resolution);
        }

        /// <summary>Index in the aspect ratio combo boxes of "Not specified", "4 : 3" or "16 : 9"; -1 when unknown.</summary>
        public static int GetAspectRatioIndex(string aspectRatio)
        {
            return System.Array.IndexOf(new[] { "Not specified", "4 : 3", "16 : 9" }, aspectRatio);
        }

        /// <summary>
        /// MJPEG chosen again: the frame rate box is enabled and, where it shows no rate ("Not
        /// specified"), gets the rate kept when MJPEG was left, or 5 fps when none was kept.
        /// </summary>
        public static void UpdateFrameRateForMJPEG(System.Windows.Controls.ComboBox frameRate, string prevFrameRate, string schedId)
        {
            frameRate.IsEnabled = true;
            double rate;
            // The text is parsed with the invariant culture, so "7.5" counts as a rate whatever
            // the system locale is; text such as "Not specified" fails to parse and is replaced.
            if (!double.TryParse(frameRate.Text, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out rate))
            {
                frameRate.Text = string.IsNullOrEmpty(prevFrameRate) ? "5" : prevFrameRate;
            }
        }

        /// <summary>MJPEG chosen again: the aspect ratio box is enabled and shows the ratio kept when MJPEG was left.</summary>
        public static void UpdateAspectRatioForMJPEG(System.Windows.Controls.ComboBox aspectRatio, string prevAspectRatio)
        {
            aspectRatio.IsEnabled = true;
            int index = GetAspectRatioIndex(prevAspectRatio);
            // A kept ratio outside the three known strings leaves the current selection as it is,
            // although the box is still enabled.
            if (index != -1)
            {
                aspectRatio.SelectedIndex = index;
            }
        }

        /// <summary>MJPEG chosen again: the resolution box is enabled and shows the resolution kept when MJPEG was left.</summary>
        public static void UpdateResolutionForMJPEG(System.Windows.Controls.ComboBox resolution, string prevResolution)
        {
            resolution.IsEnabled = true;
            int index = GetResolutionIndex(prevResolution);
            // -1 means the kept value is not one of the eight resolution strings, for example an
            // empty string, so the selection is not touched.
            if (index != -1)
            {
                resolution.SelectedIndex = index;
            }
        }


    }
}
