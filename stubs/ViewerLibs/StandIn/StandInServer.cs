// Stand-in for the storage server groups the Viewer's client libraries talk to (no such server can be had here).
// It runs in-process: each group of the data files (folder: setting VIEWER_STANDIN_DATA, else data/ beside this
// assembly) is reachable by the host name and port listed there. The libraries (VCM, SSC, EVT, VVM, CSM, OPQ) keep
// their per-group state on StandInGroup; each adds its own partial file here for what it needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace StandIn
{
    public static partial class StandInServer
    {
        private static readonly object s_lock = new object();
        private static List<StandInGroup> s_groups;

        public static object SyncRoot { get { return s_lock; } }

        /// <summary>The folder holding the stand-in's data files.</summary>
        public static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("VIEWER_STANDIN_DATA");
                if (!string.IsNullOrEmpty(folder))
                    return folder;
                return Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "data");
            }
        }

        /// <summary>Loads a data file of the data folder; null when it is absent.</summary>
        public static XmlDocument LoadDataFile(string fileName)
        {
            string path = Path.Combine(DataFolder, fileName);
            if (!File.Exists(path))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>The groups of standin.xml (&lt;StandIn&gt;&lt;Group id= name= host= port=&gt;...).</summary>
        public static IList<StandInGroup> Groups
        {
            get
            {
                lock (s_lock)
                {
                    if (s_groups == null)
                    {
                        s_groups = new List<StandInGroup>();
                        XmlDocument doc = LoadDataFile("standin.xml");
                        if (doc != null)
                            foreach (XmlElement e in doc.SelectNodes("/StandIn/Group"))
                                s_groups.Add(new StandInGroup(e));
                    }
                    return s_groups;
                }
            }
        }

        /// <summary>Drops the loaded state so the data files are read again (tests, a changed setting).</summary>
        public static void Reset()
        {
            lock (s_lock) { s_groups = null; }
        }

        public static StandInGroup FindById(string ssgId)
        {
            return Groups.FirstOrDefault(g => string.Equals(g.Id, ssgId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The group answering at host:port, or null (only loopback names are listed in the data).</summary>
        public static StandInGroup FindByAddress(string host, int port)
        {
            return Groups.FirstOrDefault(g => string.Equals(g.Host, host, StringComparison.OrdinalIgnoreCase) && g.Port == port);
        }
    }

    public partial class StandInGroup
    {
        public StandInGroup(XmlElement element)
        {
            Element = element;
            Id = element.GetAttribute("id");
            Name = element.GetAttribute("name");
            Host = element.GetAttribute("host");
            int port;
            Port = int.TryParse(element.GetAttribute("port"), out port) ? port : 0;
            foreach (XmlElement u in element.SelectNodes("User"))
                Users[u.GetAttribute("name")] = u.GetAttribute("password");
        }

        /// <summary>The group's element in standin.xml; each library reads its own children.</summary>
        public XmlElement Element { get; private set; }
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool CheckCredentials(string user, string password)
        {
            string expected;
            return user != null && Users.TryGetValue(user, out expected) && expected == (password ?? string.Empty);
        }
    }
}
