// Stand-in for the Viewer's missing configuration manager (VCM_ConfigMngr, see VcmConfigMngr.cs), recording schedules:
// CameraObject/Schedules/ScheduleObject{ID, Normal/WeeklyTimeRange* |
// Special{SpecialDayRef, SpecialTimeRange}, RecordingModes{Continuous, Plugin*}} and the special days
// (Configuration/SpecialDayObject{ID, SpecialDayName, Date*}). A "do not record" item is a special item of zero length
// with no recording mode: on that special day the camera does not fall back to its weekly schedule.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace VCM
{
    public partial class VCM_ConfigMngr
    {
        private const string NoLength = "PT0S";

        public XmlNode GetScheduleObjectNode(string ssgId, string schedId)
        {
            return ConfigOf(ssgId)?.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
        }

        public XmlNode GetSpecialDayObject(string ssgId, string specialId)
        {
            return ConfigOf(ssgId)?.SelectSingleNode("SpecialDayObject[ID='" + specialId + "']");
        }

        public bool IsSchedTypeUnique(string ssgId, string name)
        {
            XmlElement cfg = ConfigOf(ssgId);
            return cfg != null && !cfg.SelectNodes("SpecialDayObject/SpecialDayName").Cast<XmlNode>().Any(n => string.Equals(n.InnerText.Trim(), (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsDoNotRecord(XmlNode sched, string specialId)
        {
            return Text(sched, "Special/SpecialDayRef") == specialId && Text(sched, "Special/SpecialTimeRange/Duration") == NoLength
                && sched.SelectSingleNode("RecordingModes/*") == null;
        }

        private XmlNodeList SpecialItems(string ssgId, string camId, string specialId)
        {
            XmlNode cam = CameraNode(ssgId, camId);
            return cam?.SelectNodes("Schedules/ScheduleObject[Special/SpecialDayRef='" + specialId + "']");
        }

        /// <summary>Whether the camera has schedule items for the special day (do-not-record items counted when asked).</summary>
        public bool HasSpecialSchedItem(string ssgId, string camId, string specialId, bool countDoNotRecord)
        {
            XmlNodeList items = SpecialItems(ssgId, camId, specialId);
            return items != null && items.Cast<XmlNode>().Any(s => countDoNotRecord || !IsDoNotRecord(s, specialId));
        }

        /// <summary>True when the camera's only items on the special day are do-not-record items (weekly schedule off).</summary>
        public bool IsCameraUseWeeklyInOffState(string ssgId, string camId, string specialId)
        {
            XmlNodeList items = SpecialItems(ssgId, camId, specialId);
            return items != null && items.Count > 0 && items.Cast<XmlNode>().All(s => IsDoNotRecord(s, specialId));
        }

        public string GetDoNotRecordSchedItemId(XmlNode sched, string specialId)
        {
            return sched != null && IsDoNotRecord(sched, specialId) ? Text(sched, "ID") : string.Empty;
        }

        public string GetDoNotRecordSchedItemId(string ssgId, string camId, string specialId)
        {
            XmlNodeList items = SpecialItems(ssgId, camId, specialId);
            XmlNode item = items?.Cast<XmlNode>().FirstOrDefault(s => IsDoNotRecord(s, specialId));
            return item == null ? string.Empty : Text(item, "ID");
        }

        public XmlNode CreateDoNotRecordSchedItem(string specialId)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement s = doc.CreateElement("ScheduleObject");
            doc.AppendChild(s);
            Add(s, "ID", string.Empty);
            s.AppendChild(SpecialPart(doc, specialId, new VCM_SpecialTimeRange { StartTime = "00:00:00", Duration = NoLength }));
            s.AppendChild(doc.CreateElement("RecordingModes"));
            return s;
        }

        /// <summary>The RecordingModes element for the given modes (Continuous and Plugin entries).</summary>
        public XmlNode CreateRecordingModes(VCM_RecordingModes modes)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("RecordingModes");
            doc.AppendChild(root);
            if (modes == null) return root;
            foreach (VCM_ContinuousRecMode c in modes.Continuous)
            {
                XmlNode n = root.AppendChild(doc.CreateElement("Continuous"));
                Add(n, "VideoFormat", c.VideoFormat);
                SetXml(Add(n, "CameraSettingsInfo", null), c.CameraSettings);
            }
            foreach (VCM_PluginRecMode p in modes.Plugin)
            {
                XmlNode n = root.AppendChild(doc.CreateElement("Plugin"));
                Add(n, "PluginRef", p.PluginRef); SetXml(Add(n, "PluginSettings", null), p.PluginSettings);
                Add(n, "Priority", p.Priority); Add(n, "PreRecord", p.PreRecord); Add(n, "PostRecord", p.PostRecord);
                Add(n, "VideoFormat", p.VideoFormat); SetXml(Add(n, "CameraSettingsInfo", null), p.CameraSettings);
                Add(n, "AnalysisFrameRate", p.AnalysisFrameRate); SetXml(Add(n, "AnalysisSettings", null), p.AnalysisSettings);
                Add(n, "AreaNumber", p.AreaNumber); Add(n, "Invert", p.Invert);
            }
            return root;
        }

        private static void SetXml(XmlNode node, string content)
        {
            try { node.InnerXml = content ?? string.Empty; }
            catch (XmlException) { node.InnerText = content; }
        }

        /// <summary>A copy of the node with every namespace dropped (requests built in the group's namespace).</summary>
        private static XmlElement Plain(XmlDocument doc, XmlNode node)
        {
            XmlElement e = doc.CreateElement(node.LocalName);
            foreach (XmlNode child in node.ChildNodes)
                if (child is XmlElement) e.AppendChild(Plain(doc, child));
                else if (child is XmlText || child is XmlCDataSection) e.AppendChild(doc.CreateTextNode(child.Value));
            return e;
        }

        /// <summary>Adds a schedule item (ScheduleObject or an AddSchedule request's ScheduleTemplate) to a camera and gives back
        /// its new ID.</summary>
        public bool AddSchedule(string ssgId, string camId, XmlNode schedule, ref string schedId)
        {
            XmlNode cam = CameraNode(ssgId, camId);
            if (cam == null || schedule == null || !HasPermissionForCamera(ssgId, camId, VCM_PermissionType.VCM_PermissionScheduleItem)) return false;
            XmlNode source = (schedule as XmlDocument)?.DocumentElement ?? schedule;
            XmlNode template = source.SelectSingleNode("descendant-or-self::*[local-name()='ScheduleTemplate']") ?? source;
            string id = camId + "." + NextId(cam, "Schedules/ScheduleObject");
            bool special = template.SelectSingleNode("*[local-name()='Special']") != null;
            if (!Change(ssgId, c =>
            {
                XmlNode camera = c.SelectSingleNode("CameraServerObject/Cameras/CameraObject[ID='" + camId + "']");
                XmlNode list = camera.SelectSingleNode("Schedules") ?? camera.AppendChild(c.OwnerDocument.CreateElement("Schedules"));
                XmlElement s = c.OwnerDocument.CreateElement("ScheduleObject");
                Add(s, "ID", id);
                foreach (XmlNode child in template.ChildNodes)
                    if (child is XmlElement && child.LocalName != "ID") s.AppendChild(Plain(c.OwnerDocument, child));
                list.AppendChild(s);
                return true;
            })) return false;
            schedId = id;
            NotifySchedule(ssgId, id, VCM_UpdateType.ScheduleAdded);
            if (template.SelectSingleNode("descendant::*[local-name()='Continuous']") != null) Fire("ContRec", true, VCM_ProtocolError.VCM_NO_ERROR);
            return true;
        }

        public bool AddTempScheduleToSpecialType(XmlDocument request, string ssgId, string camId, string specialId, ref string schedId)
        {
            return GetSpecialDayObject(ssgId, specialId) != null && AddSchedule(ssgId, camId, request, ref schedId);
        }

        public bool AddNormalSchedule(string ssgId, string camId, VCM_NormalSchedule schedule, ref string schedId)
        {
            if (schedule == null) return false;
            XmlDocument doc = new XmlDocument();
            XmlElement s = doc.CreateElement("ScheduleObject");
            doc.AppendChild(s);
            XmlNode normal = s.AppendChild(doc.CreateElement("Normal"));
            foreach (VCM_WeeklyTimeRange w in schedule.WeeklyTimeRangeList) normal.AppendChild(WeeklyRange(doc, w));
            s.AppendChild(doc.ImportNode(CreateRecordingModes(schedule.RecMode), true));
            return AddSchedule(ssgId, camId, s, ref schedId);
        }

        public bool AddSpecialSchedule(string ssgId, string camId, string specialId, VCM_SpecialDaySchedule schedule, ref string schedId)
        {
            if (schedule == null) return false;
            XmlDocument doc = new XmlDocument();
            XmlElement s = doc.CreateElement("ScheduleObject");
            doc.AppendChild(s);
            s.AppendChild(SpecialPart(doc, specialId, schedule.SpecialTimeRange));
            s.AppendChild(doc.ImportNode(CreateRecordingModes(schedule.RecMode), true));
            return AddSchedule(ssgId, camId, s, ref schedId);
        }

        private static XmlNode WeeklyRange(XmlDocument doc, VCM_WeeklyTimeRange w)
        {
            XmlNode r = doc.CreateElement("WeeklyTimeRange");
            XmlNode start = r.AppendChild(doc.CreateElement("StartDayOfWeekTime"));
            Add(start, "DayOfWeek", w.StartDayOfWeekTime?.DayOfWeek); Add(start, "StartTime", w.StartDayOfWeekTime?.StartTime);
            Add(r, "Duration", w.Duration);
            return r;
        }

        private static XmlNode SpecialPart(XmlDocument doc, string specialId, VCM_SpecialTimeRange range)
        {
            XmlNode special = doc.CreateElement("Special");
            Add(special, "SpecialDayRef", specialId);
            XmlNode r = special.AppendChild(doc.CreateElement("SpecialTimeRange"));
            Add(r, "StartTime", range?.StartTime); Add(r, "Duration", range?.Duration);
            return special;
        }

        /// <summary>Replaces parts of a schedule item (on both copies) and tells the clients.</summary>
        private bool ChangeSchedule(string ssgId, string schedId, Func<XmlNode, bool> change)
        {
            XmlNode sched = GetScheduleObjectNode(ssgId, schedId);
            string camId = Text(sched?.ParentNode?.ParentNode, "ID");
            if (sched == null || !HasPermissionForCamera(ssgId, camId, VCM_PermissionType.VCM_PermissionScheduleItem)) return false;
            if (!Change(ssgId, c => change(c.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']")))) return false;
            NotifySchedule(ssgId, schedId, VCM_UpdateType.ScheduleModified);
            return true;
        }

        private static void Replace(XmlNode sched, XmlNode part)
        {
            XmlNode copy = sched.OwnerDocument.ImportNode(part, true), old = sched.SelectSingleNode(part.LocalName);
            if (old != null) sched.ReplaceChild(copy, old); else sched.AppendChild(copy);
        }

        /// <summary>Sets the weekly ranges of a schedule item.</summary>
        public bool ModifyNormalSchedule(string ssgId, string schedId, Collection<XmlNode> weeklyRanges)
        {
            return ChangeSchedule(ssgId, schedId, s =>
            {
                XmlNode normal = s.OwnerDocument.CreateElement("Normal");
                foreach (XmlNode r in weeklyRanges) normal.AppendChild(Plain(s.OwnerDocument, r));
                Replace(s, normal);
                return true;
            });
        }

        public bool ModifyNormalSchedule(string ssgId, string schedId, VCM_NormalSchedule schedule)
        {
            return ChangeSchedule(ssgId, schedId, s =>
            {
                XmlNode normal = s.OwnerDocument.CreateElement("Normal");
                foreach (VCM_WeeklyTimeRange w in schedule.WeeklyTimeRangeList) normal.AppendChild(WeeklyRange(s.OwnerDocument, w));
                Replace(s, normal);
                Replace(s, CreateRecordingModes(schedule.RecMode));
                return true;
            });
        }

        public bool ModifySpecialSchedule(string ssgId, string schedId, string specialId, VCM_SpecialTimeRange range)
        {
            return ChangeSchedule(ssgId, schedId, s => { Replace(s, SpecialPart(s.OwnerDocument, specialId, range)); return true; });
        }

        public bool ModifySpecialDaySchedule(string ssgId, string schedId, string specialId, VCM_SpecialDaySchedule schedule)
        {
            return ChangeSchedule(ssgId, schedId, s =>
            {
                Replace(s, SpecialPart(s.OwnerDocument, specialId ?? schedule.SpecialDayRef, schedule.SpecialTimeRange));
                Replace(s, CreateRecordingModes(schedule.RecMode));
                return true;
            });
        }

        public bool DeleteSchedule(string ssgId, string schedId)
        {
            XmlNode sched = GetScheduleObjectNode(ssgId, schedId);
            string camId = Text(sched?.ParentNode?.ParentNode, "ID");
            if (sched == null || !HasPermissionForCamera(ssgId, camId, VCM_PermissionType.VCM_PermissionScheduleItem)) return false;
            int tab = sched.SelectSingleNode("Special") != null ? 1 : 0;
            if (!Change(ssgId, c =>
            {
                XmlNode s = c.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                s?.ParentNode.RemoveChild(s);
                return s != null;
            })) return false;
            Fire("Schedules", ssgId, camId, schedId, tab, VCM_UpdateType.ScheduleDeleted);
            Fire("RemoveSched", ssgId, camId, schedId, tab);
            Fire("Config", ssgId, camId, VCM_UpdateType.UPDATE_CONFIG_SAVED);
            return true;
        }

        private void NotifySchedule(string ssgId, string schedId, VCM_UpdateType type)
        {
            XmlNode sched = GetScheduleObjectNode(ssgId, schedId);
            string camId = Text(sched?.ParentNode?.ParentNode, "ID");
            Fire("Schedules", ssgId, camId, schedId, sched?.SelectSingleNode("Special") != null ? 1 : 0, type);
            Fire("Config", ssgId, camId, VCM_UpdateType.UPDATE_CONFIG_SAVED);
        }

        // ---- special days ----

        public bool AddSpecialDay(string ssgId, string name, Collection<string> dates, ref string specialId)
        {
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null || string.IsNullOrWhiteSpace(name) || !IsSchedTypeUnique(ssgId, name) || !HasPermission(ssgId, VCM_PermissionType.VCM_PermissionScheduleItem)) return false;
            string id = "SD" + NextId(cfg, "SpecialDayObject");
            if (!Change(ssgId, c =>
            {
                XmlNode d = c.AppendChild(c.OwnerDocument.CreateElement("SpecialDayObject"));
                Add(d, "ID", id); Add(d, "SpecialDayName", name);
                foreach (string date in dates ?? new Collection<string>()) Add(d, "Date", date);
                return true;
            })) return false;
            specialId = id;
            Fire("SchedTypes", ssgId, id, VCM_UpdateType.SpecialDayAdded);
            return true;
        }

        /// <summary>Removes a special day and every schedule item made for it.</summary>
        public bool DeleteSpecialDay(string ssgId, string specialId)
        {
            if (GetSpecialDayObject(ssgId, specialId) == null || !HasPermission(ssgId, VCM_PermissionType.VCM_PermissionScheduleItem)) return false;
            XmlNodeList items = ConfigOf(ssgId).SelectNodes("descendant::ScheduleObject[Special/SpecialDayRef='" + specialId + "']");
            var removed = items.Cast<XmlNode>().Select(s => new { Id = Text(s, "ID"), Cam = Text(s.ParentNode.ParentNode, "ID") }).ToList();
            if (!Change(ssgId, c =>
            {
                foreach (XmlNode n in c.SelectNodes("SpecialDayObject[ID='" + specialId + "']|descendant::ScheduleObject[Special/SpecialDayRef='" + specialId + "']"))
                    n.ParentNode.RemoveChild(n);
                return true;
            })) return false;
            foreach (var r in removed) Fire("RemoveSched", ssgId, r.Cam, r.Id, 1);
            Fire("SchedTypes", ssgId, specialId, VCM_UpdateType.SpecialDayDeleted);
            return true;
        }
    }
}
