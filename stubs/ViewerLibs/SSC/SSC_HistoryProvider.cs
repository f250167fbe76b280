// Stand-in for the Viewer's missing SSC library: the connection history (groups connected to, with their storage
// server addresses, and the last host used), kept in SSGHistory.xml in the user's application-data folder.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SSC
{
    public class SSC_HistoryProvider
    {
        private const int MaxGroups = 32;
        private static SSC_HistoryProvider s_instance;
        private static readonly object s_lock = new object();

        public static SSC_HistoryProvider GetInstance()
        {
            lock (s_lock) { return s_instance ?? (s_instance = new SSC_HistoryProvider()); }
        }

        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        /// <summary>The history file; VIEWER_HISTORY_DIR overrides the folder.</summary>
        public static string HistoryFile
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("VIEWER_HISTORY_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Viewer");
                return Path.Combine(dir, "SSGHistory.xml");
            }
        }

        private SSC_HistoryProvider()
        {
            SSGHistory = new Collection<SSC_UseGroupHistory>();
            HostHistory = new SSC_UseHostHistory();
            RememberUser = bool.TrueString;
            if (!File.Exists(HistoryFile))
                return;
            try
            {
                XElement root = XElement.Load(HistoryFile);
                RememberUser = (string)root.Attribute("rememberUser") ?? bool.TrueString;
                XElement host = root.Element("Host");
                if (host != null)
                {
                    HostHistory.Host = (string)host.Attribute("host") ?? string.Empty;
                    HostHistory.Port = (string)host.Attribute("port") ?? HostHistory.Port;
                    HostHistory.User = (string)host.Attribute("user") ?? string.Empty;
                }
                foreach (XElement g in root.Elements("Group"))
                {
                    SSC_UseGroupHistory h = new SSC_UseGroupHistory
                    {
                        SSGID = (string)g.Attribute("id"), SSGName = (string)g.Attribute("name"),
                        User = (string)g.Attribute("user") ?? string.Empty, RememberUser = (string)g.Attribute("rememberUser") ?? bool.FalseString
                    };
                    foreach (XElement s in g.Elements("SS"))
                        h.SSList.Add(new SSC_SSHistory { Host = (string)s.Attribute("host"), Port = (int?)s.Attribute("port") ?? SSC_Config.DefaultPortNumber });
                    SSGHistory.Add(h);
                }
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is FormatException || e is UnauthorizedAccessException)
            {
                SSGHistory.Clear(); // an unreadable history starts empty
            }
        }

        /// <summary>"True" when user names are to be remembered.</summary>
        public string RememberUser { get; set; }
        /// <summary>The groups connected to, most recent first.</summary>
        public Collection<SSC_UseGroupHistory> SSGHistory { get; private set; }
        public SSC_UseHostHistory HostHistory { get; private set; }

        public string GetSSGNameInHistory(string ssgId)
        {
            lock (s_lock) { return GetGroupHistoryBySSGID(ssgId).SSGName ?? string.Empty; }
        }

        /// <summary>The history of the group, or an empty entry when it has none.</summary>
        public SSC_UseGroupHistory GetGroupHistoryBySSGID(string ssgId)
        {
            lock (s_lock) { int i = IndexOf(ssgId); return i >= 0 ? SSGHistory[i] : default(SSC_UseGroupHistory); }
        }

        private int IndexOf(string ssgId)
        {
            for (int i = 0; i < SSGHistory.Count; i++)
                if (string.Equals(SSGHistory[i].SSGID, ssgId, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>Fills history with the entry of the named group; leaves it unchanged when there is none.</summary>
        public void GetGroupHistoryBySSGName(string ssgName, ref SSC_UseGroupHistory history)
        {
            lock (s_lock)
            {
                foreach (SSC_UseGroupHistory h in SSGHistory)
                    if (string.Equals(h.SSGName, ssgName, StringComparison.OrdinalIgnoreCase)) { history = h; return; }
            }
        }

        /// <summary>Remembers the host last connected to by name or address.</summary>
        public void UpdateSSInHistory(string host, string user, string port, string rememberUser)
        {
            lock (s_lock)
            {
                RememberUser = rememberUser;
                HostHistory.Host = host ?? string.Empty;
                HostHistory.Port = string.IsNullOrEmpty(port) ? SSC_Config.DefaultPortNumber.ToString() : port;
                HostHistory.User = bool.TrueString.Equals(rememberUser, StringComparison.OrdinalIgnoreCase) ? user ?? string.Empty : string.Empty;
            }
        }

        /// <summary>Puts a group just connected to at the head of the history, with the address it answered at.</summary>
        internal void UpdateGroupInHistory(string ssgId, string ssgName, string user, string host, int port)
        {
            lock (s_lock)
            {
                int index = IndexOf(ssgId);
                SSC_UseGroupHistory h = index >= 0 ? SSGHistory[index] : default(SSC_UseGroupHistory);
                if (index >= 0)
                    SSGHistory.RemoveAt(index);
                bool remember = bool.TrueString.Equals(RememberUser, StringComparison.OrdinalIgnoreCase);
                SSC_UseGroupHistory entry = new SSC_UseGroupHistory { SSGID = ssgId, SSGName = ssgName, User = remember ? user : string.Empty, RememberUser = remember.ToString() };
                entry.SSList.Add(new SSC_SSHistory { Host = host, Port = port });
                if (index >= 0)
                    foreach (SSC_SSHistory s in h.SSList)
                        if (!(string.Equals(s.Host, host, StringComparison.OrdinalIgnoreCase) && s.Port == port))
                            entry.SSList.Add(s);
                SSGHistory.Insert(0, entry);
                while (SSGHistory.Count > MaxGroups)
                    SSGHistory.RemoveAt(SSGHistory.Count - 1);
            }
        }

        public void SaveHistory()
        {
            XElement root;
            lock (s_lock)
            {
                root = new XElement("SSGHistory", new XAttribute("rememberUser", RememberUser ?? bool.FalseString),
                    new XElement("Host", new XAttribute("host", HostHistory.Host), new XAttribute("port", HostHistory.Port), new XAttribute("user", HostHistory.User)),
                    SSGHistory.Select(h => new XElement("Group", new XAttribute("id", h.SSGID ?? string.Empty), new XAttribute("name", h.SSGName ?? string.Empty),
                        new XAttribute("user", h.User ?? string.Empty), new XAttribute("rememberUser", h.RememberUser ?? bool.FalseString),
                        h.SSList.Select(s => new XElement("SS", new XAttribute("host", s.Host ?? string.Empty), new XAttribute("port", s.Port))))));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(HistoryFile));
            root.Save(HistoryFile);
        }
    }
}
