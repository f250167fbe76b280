// Stand-in storage server group (see StandInServer.cs), opaque-data part (used by OPQ): the opaque data items a
// group keeps for its clients (camera thumbnails, shared layouts and the shared layout-folder tree). Each group's
// items are kept in <store>/<group id>.opaque.xml (store: setting VIEWER_STANDIN_STORE, else
// <LocalApplicationData>/Selnevel/WebView/NVR30/StandIn), so they outlive the Viewer like a server's data would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace StandIn
{
    public class StandInOpaqueItem
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public List<KeyValuePair<string, byte[]>> Attachments { get; set; } = new List<KeyValuePair<string, byte[]>>();

        /// <summary>The item as the group announces it: &lt;OpaqueData&gt;&lt;ID/&gt;&lt;Name/&gt;&lt;OpaqueDataType/&gt;&lt;Version/&gt;.</summary>
        public XmlElement ToNode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(new XElement("OpaqueData", new XElement("ID", Id), new XElement("Name", Name), new XElement("OpaqueDataType", Type),
                new XElement("Version", Version)).ToString());
            return doc.DocumentElement;
        }
    }

    public static partial class StandInServer
    {
        /// <summary>The folder of the groups' stored data.</summary>
        public static string StoreFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("VIEWER_STANDIN_STORE");
                return !string.IsNullOrEmpty(folder) ? folder
                    : Path.Combine(VLM.VLM_Constants.CurrentUserAppDirPath, "StandIn");
            }
        }

        /// <summary>Raised after a group's opaque data changed: group id, the item's node, and "Added", "Modified" or "Removed".</summary>
        public static event Action<string, XmlElement, string> OpaqueDataChanged;

        internal static void RaiseOpaqueDataChanged(StandInGroup g, StandInOpaqueItem item, string change)
        {
            OpaqueDataChanged?.Invoke(g.Id, item.ToNode(), change);
        }
    }

    public partial class StandInGroup
    {
        private List<StandInOpaqueItem> m_opaque;

        private string OpaqueFile { get { return Path.Combine(StandInServer.StoreFolder, Id + ".opaque.xml"); } }

        /// <summary>The group's opaque data items (lock StandInServer.SyncRoot while using them).</summary>
        public List<StandInOpaqueItem> OpaqueData
        {
            get
            {
                if (m_opaque == null)
                {
                    m_opaque = new List<StandInOpaqueItem>();
                    if (File.Exists(OpaqueFile))
                        foreach (XElement e in XElement.Load(OpaqueFile).Elements("Item"))
                            m_opaque.Add(new StandInOpaqueItem
                            {
                                Id = (int)e.Attribute("id"), Type = (string)e.Attribute("type"), Name = (string)e.Attribute("name"), Version = (int)e.Attribute("version"),
                                Attachments = e.Elements("Attachment").Select(a => new KeyValuePair<string, byte[]>((string)a.Attribute("name"), Convert.FromBase64String(a.Value))).ToList()
                            });
                }
                return m_opaque;
            }
        }

        public int NextOpaqueId() { return OpaqueData.Count == 0 ? 1 : OpaqueData.Max(i => i.Id) + 1; }

        /// <summary>Writes the items to the store and announces the change of one of them.</summary>
        public void CommitOpaqueData(StandInOpaqueItem changed, string change)
        {
            Directory.CreateDirectory(StandInServer.StoreFolder);
            new XElement("OpaqueData", OpaqueData.Select(i => new XElement("Item", new XAttribute("id", i.Id), new XAttribute("type", i.Type ?? ""),
                new XAttribute("name", i.Name ?? ""), new XAttribute("version", i.Version),
                i.Attachments.Select(a => new XElement("Attachment", new XAttribute("name", a.Key ?? ""), Convert.ToBase64String(a.Value ?? new byte[0]))))))
                .Save(OpaqueFile);
            StandInServer.RaiseOpaqueDataChanged(this, changed, change);
        }
    }
}
