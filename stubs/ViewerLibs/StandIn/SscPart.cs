// Stand-in storage server group (see StandInServer.cs): the connection state that SSC keeps per group, readable by
// the other libraries (VCM, VVM, EVT, CSM): whether this client is connected, as which user, and whether the stand-in
// group answers at all (IsOnline; a group listed with online="false" does not answer; SSC's connection watch reads
// standin.xml again each time it looks, so editing online= there takes a group off line and back).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace StandIn
{
    public static partial class StandInServer
    {
        /// <summary>Raised (on the connecting thread) after SSC connected a group, and after it disconnected one.</summary>
        public static event Action<StandInGroup> GroupConnected, GroupDisconnected;

        internal static void RaiseConnected(StandInGroup g) { GroupConnected?.Invoke(g); }
        internal static void RaiseDisconnected(StandInGroup g) { GroupDisconnected?.Invoke(g); }

        /// <summary>Reads each group's online= from standin.xml again (a group no longer listed does not answer); a missing
        /// or unreadable file, such as one being saved, leaves the states as they are.</summary>
        internal static void ReadOnlineStates()
        {
            XmlDocument doc;
            try { doc = LoadDataFile("standin.xml"); }
            catch (Exception ex) when (ex is System.IO.IOException || ex is XmlException || ex is UnauthorizedAccessException) { return; }
            if (doc == null)
                return;
            foreach (StandInGroup g in Groups)
            {
                XmlElement e = doc.SelectNodes("/StandIn/Group").Cast<XmlElement>().FirstOrDefault(x => string.Equals(x.GetAttribute("id"), g.Id, StringComparison.OrdinalIgnoreCase));
                g.IsOnline = e != null && e.GetAttribute("online") != "false";
            }
        }
    }

    public partial class StandInGroup
    {
        private bool? m_online;

        /// <summary>True while this client holds a session with the group.</summary>
        public bool IsConnected { get; internal set; }
        /// <summary>The user of the session (null when not connected).</summary>
        public string UserName { get; internal set; }
        internal string Password { get; set; }
        /// <summary>Whether the group answers; a lost group makes SSC report an unexpected disconnection.</summary>
        public bool IsOnline
        {
            get { return m_online ?? (m_online = Element.GetAttribute("online") != "false").Value; }
            internal set { m_online = value; }
        }
        /// <summary>The server software version the group reports to a ping.</summary>
        public string Version { get { string v = Element.GetAttribute("version"); return v.Length > 0 ? v : "3.0.0"; } }
        /// <summary>The group's clock, which may be set off from this computer's by clockOffsetSeconds.</summary>
        public DateTime UtcNow
        {
            get { double s; return DateTime.UtcNow.AddSeconds(double.TryParse(Element.GetAttribute("clockOffsetSeconds"), out s) ? s : 0); }
        }
        /// <summary>Viewer clients of other computers the group reports as connected (otherClients=).</summary>
        public int OtherClients { get { int n; return int.TryParse(Element.GetAttribute("otherClients"), out n) ? n : 0; } }
    }
}
