// Stand-in storage server group (see StandInServer.cs): what its cameras recorded, and their names and state, for VVM.
// Data: data/recordings.xml, <Recordings><Group id=><Recording camera= fromMinutesAgo= [toMinutesAgo=] [fps=]/></Group>
// </Recordings>; times count back from when the data is first read, and a recording without toMinutesAgo goes on
// (it reaches the group's present time). Finished manual recordings (VCM) are kept as further spans while the process runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace StandIn
{
    /// <summary>A span of recorded video of a camera (UTC); Open when it is still recording.</summary>
    public class StandInRecording
    {
        public StandInRecording(DateTime startUtc, DateTime? endUtc, double fps) { StartUtc = startUtc; FixedEndUtc = endUtc; Fps = fps; }
        public DateTime StartUtc { get; private set; }
        public DateTime? FixedEndUtc { get; private set; }
        public double Fps { get; private set; }
        public bool Open { get { return FixedEndUtc == null; } }
    }

    public static partial class StandInServer
    {
        private static XmlDocument s_recordingsDoc;
        private static DateTime s_recordingsRead;

        internal static XmlElement RecordingsElement(string groupId, out DateTime readUtc)
        {
            lock (s_lock)
            {
                if (s_recordingsDoc == null)
                {
                    s_recordingsDoc = LoadDataFile("recordings.xml") ?? new XmlDocument();
                    s_recordingsRead = DateTime.UtcNow;
                }
                readUtc = s_recordingsRead;
            }
            return s_recordingsDoc.SelectNodes("/Recordings/Group").Cast<XmlElement>().FirstOrDefault(e => string.Equals(e.GetAttribute("id"), groupId, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class StandInGroup
    {
        private readonly List<KeyValuePair<string, StandInRecording>> m_recorded = new List<KeyValuePair<string, StandInRecording>>();

        /// <summary>Keeps a finished recording of a camera (a manual one; the group's clock), listed by GetRecordings, and
        /// reports it to the event listeners.</summary>
        public void AddRecording(string camId, DateTime startUtc, DateTime endUtc)
        {
            StandInRecording r = new StandInRecording(startUtc, endUtc, 5);
            lock (m_recorded) m_recorded.Add(new KeyValuePair<string, StandInRecording>(camId, r));
            RaiseRecordingEvents(camId, r);
        }

        /// <summary>The camera's recordings (those of the data and those kept since), oldest first.</summary>
        public List<StandInRecording> GetRecordings(string camId)
        {
            DateTime read;
            XmlElement g = StandInServer.RecordingsElement(Id, out read);
            List<StandInRecording> list;
            lock (m_recorded) list = m_recorded.Where(k => string.Equals(k.Key, camId, StringComparison.OrdinalIgnoreCase)).Select(k => k.Value).OrderBy(x => x.StartUtc).ToList();
            if (g == null)
                return list;
            TimeSpan offset = TimeSpan.FromSeconds(Math.Round((UtcNow - DateTime.UtcNow).TotalSeconds, 3));   // the same times at each call
            foreach (XmlElement r in g.SelectNodes("Recording"))
            {
                if (!string.Equals(r.GetAttribute("camera"), camId, StringComparison.OrdinalIgnoreCase))
                    continue;
                double from, to, fps;
                if (!double.TryParse(r.GetAttribute("fromMinutesAgo"), NumberStyles.Float, CultureInfo.InvariantCulture, out from))
                    continue;
                DateTime? end = double.TryParse(r.GetAttribute("toMinutesAgo"), NumberStyles.Float, CultureInfo.InvariantCulture, out to) ? read + offset - TimeSpan.FromMinutes(to) : (DateTime?)null;
                if (!double.TryParse(r.GetAttribute("fps"), NumberStyles.Float, CultureInfo.InvariantCulture, out fps) || fps <= 0)
                    fps = 5;
                list.Add(new StandInRecording(read + offset - TimeSpan.FromMinutes(from), end, fps));
            }
            return list.OrderBy(x => x.StartUtc).ToList();
        }

        /// <summary>The end of a recording now (an open one reaches the group's present).</summary>
        public DateTime EndOf(StandInRecording r) { return r.FixedEndUtc ?? UtcNow; }

        /// <summary>A value of the camera's Ptz element in camerasettings.xml (its own entry, else the default), or NaN.</summary>
        public double PtzLimit(string camId, string name)
        {
            XmlElement ptz = (CameraSettingsEntry(camId)?.SelectSingleNode("Ptz") ?? StandInServer.CameraSettingsDoc.SelectSingleNode("/CameraSettings/Default/Ptz")) as XmlElement;
            double v;
            return ptz != null && double.TryParse(ptz.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : double.NaN;
        }

        /// <summary>The camera's element of the group's configuration (CameraObject), or null.</summary>
        public XmlElement CameraConfig(string camId)
        {
            XmlElement conf = Configuration;
            return conf == null ? null : conf.SelectNodes("CameraServerObject/Cameras/CameraObject").Cast<XmlElement>()
                .FirstOrDefault(e => string.Equals(e.SelectSingleNode("ID")?.InnerText, camId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
