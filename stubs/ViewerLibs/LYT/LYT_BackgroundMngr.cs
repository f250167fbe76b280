// Replaces the missing layout library (namespace LYT), background part: the list of background image files last
// used for layouts (most recent first), kept in <user app data>/Layouts/Backgrounds.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LYT
{
    /// <summary>A background image file: its display name and where it is.</summary>
    public class LYT_BackgroundItem
    {
        public string LogicalName { get; set; }
        public string PhysicalPath { get; set; }
    }

    public class LYT_BackgroundMngr
    {
        private const int MaxItems = 5;

        public LYT_BackgroundMngr()
        {
            if (File.Exists(ListFile))
            {
                try
                {
                    foreach (XElement e in XElement.Load(ListFile).Elements("Background"))
                        if (File.Exists((string)e.Attribute("path")))
                            ActiveBkgdList.Add(new LYT_BackgroundItem { LogicalName = (string)e.Attribute("name"), PhysicalPath = (string)e.Attribute("path") });
                }
                catch (System.Xml.XmlException) { }
            }
        }

        private static string ListFile { get { return Path.Combine(VLM.VLM_Constants.CurrentUserAppDirPath, "Layouts", "Backgrounds.xml"); } }

        /// <summary>The backgrounds last used, most recent first.</summary>
        public List<LYT_BackgroundItem> ActiveBkgdList { get; } = new List<LYT_BackgroundItem>();

        public int FindBackgroundInList(string name, string physicalPath)
        {
            return ActiveBkgdList.FindIndex(b => string.Equals(b.LogicalName, name, StringComparison.OrdinalIgnoreCase) &&
                                                 string.Equals(b.PhysicalPath, physicalPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Puts an image file at the top of the list (once), keeping the last five.</summary>
        public void AddBkgdToList(string physicalPath)
        {
            if (string.IsNullOrEmpty(physicalPath)) return;
            ActiveBkgdList.RemoveAll(b => string.Equals(b.PhysicalPath, physicalPath, StringComparison.OrdinalIgnoreCase));
            ActiveBkgdList.Insert(0, new LYT_BackgroundItem { LogicalName = Path.GetFileName(physicalPath), PhysicalPath = physicalPath });
            if (ActiveBkgdList.Count > MaxItems) ActiveBkgdList.RemoveRange(MaxItems, ActiveBkgdList.Count - MaxItems);
        }

        public void PutToTopOfActiveList(int index)
        {
            if (index <= 0 || index >= ActiveBkgdList.Count) return;
            LYT_BackgroundItem b = ActiveBkgdList[index];
            ActiveBkgdList.RemoveAt(index);
            ActiveBkgdList.Insert(0, b);
        }

        public void SaveBkgdListXml()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ListFile));
            new XElement("Backgrounds", ActiveBkgdList.Select(b => new XElement("Background", new XAttribute("name", b.LogicalName ?? ""), new XAttribute("path", b.PhysicalPath ?? ""))))
                .Save(ListFile);
        }
    }
}
