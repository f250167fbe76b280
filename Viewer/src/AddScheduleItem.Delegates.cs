/*
 * Declares the nested types that the schedule-entry dialog shares across its parts: a callback
 * signature for checking overlapping entries, the kinds of recording mode, fixed ids for built-in
 * detection modes, and plugin actions.
 */
namespace Viewer
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using Viewer.Interfaces;
    using System.Xml;
    using System.Windows.Forms;

    /// <summary>
    /// This class determines whether or not data entry is valid for add/edit schedule item.
    /// This class loads the recording modes/plugins for the camera.
    /// </summary>
    public sealed partial class AddScheduleItem : Window, IDisposable, IXmlDataInitializable<XmlNode>, IRecModeDataCollector<VCM.VCM_RecordingModes>, IModalProperty
    {     
        /// <summary>
        /// The overlap check takes the camera node, a tab index, the entry's start and end times, a
        /// day and the schedule id, and returns a bool.
        /// </summary>
        public delegate bool CheckForOverlapHandler(XmlNode camNode, int tab, DateTime startTime, DateTime endTime, int day, string schedId);
        /// <summary>
        /// None is the first member, so a default RecModeType is None.
        /// </summary>
        public enum RecModeType { None, Static, MotionPlugin, AudioDetection, VideoAnalytic, Plugin }
        public delegate void DisableControlsOnNotConnectedCallback();

        /// <summary>
        /// Both id sets give Sensor the value 3, but this set has two motion ids (1 and 2) where
        /// BuiltinUnifiedIds has one MotionDetection of 1.
        /// </summary>
        private enum BuiltInIds
        {
            SSMotionDetection = 1,
            CSMotionDetection = 2,
            CSSensor = 3
        }

        private enum BuiltinUnifiedIds
        {
            MotionDetection = 1,
            Sensor = 3
        }

        private delegate void ProcessSettingsDelegate(int pluginId, string settings, string cmdName);
    }
}
