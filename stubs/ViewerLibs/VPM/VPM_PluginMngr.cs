// Replaces the missing plug-in manager library (namespace VPM), group part: the settings-view plug-ins of a storage
// server group. Each group's list (<SsUiPlugins><SsUiPluginInfo><UnifiedId/><Builtin/><Selected/><manifest>...</manifest>)
// is the SsUiPlugins element of the stand-in group; a manifest lists the package's views (<View type= id=/>), found
// in its assembly as ViewerHostView.IAddInView classes marked with VPM_PluginViewAttribute.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using ViewerHostView;

namespace VPM
{
    /// <summary>Marks a plug-in settings view with the place it is shown in and its id within the package.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class VPM_PluginViewAttribute : Attribute
    {
        public VPM_PluginViewAttribute(SupportedUiPluginTypes type, int id) { Type = type; Id = id; }
        public SupportedUiPluginTypes Type { get; private set; }
        public int Id { get; private set; }
    }

    public class VPM_PluginMngr
    {
        private static readonly object s_lock = new object();
        private static VPM_PluginMngr s_instance;
        private readonly Dictionary<string, XmlDocument> m_lists = new Dictionary<string, XmlDocument>();
        private readonly Dictionary<string, AddInHost> m_views = new Dictionary<string, AddInHost>();

        public static VPM_PluginMngr GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new VPM_PluginMngr()); } }

        /// <summary>The group's plug-in list (from the group, at first use).</summary>
        private XmlDocument List(string ssgId)
        {
            lock (m_lists)
            {
                XmlDocument doc;
                if (m_lists.TryGetValue(ssgId ?? string.Empty, out doc)) return doc;
                doc = new XmlDocument();
                StandIn.StandInGroup g = StandIn.StandInServer.FindById(ssgId);
                XmlNode stored = g == null ? null : g.Element.SelectSingleNode("SsUiPlugins");
                doc.LoadXml(stored == null ? "<SsUiPlugins/>" : stored.OuterXml);
                return m_lists[ssgId ?? string.Empty] = doc;
            }
        }

        private static int Int(XmlNode n, string child) { int v; return int.TryParse(VPM_Package.Text(n, child), out v) ? v : -1; }
        private IEnumerable<XmlElement> Infos(string ssgId) { return List(ssgId).DocumentElement.SelectNodes("SsUiPluginInfo").OfType<XmlElement>(); }
        private XmlElement Info(string ssgId, int unifiedId) { return Infos(ssgId).FirstOrDefault(i => Int(i, "UnifiedId") == unifiedId); }
        private static IEnumerable<XmlElement> Views(XmlNode info) { return info == null ? Enumerable.Empty<XmlElement>() : info.SelectNodes("manifest/View").OfType<XmlElement>(); }
        private static SupportedUiPluginTypes? TypeOf(XmlElement view) { SupportedUiPluginTypes t; return Enum.TryParse(view.GetAttribute("type"), out t) ? t : (SupportedUiPluginTypes?)null; }
        private static int IdOf(XmlElement view) { int v; return int.TryParse(view.GetAttribute("id"), out v) ? v : -1; }

        public Collection<int> GetListOfUnifiedIds(string ssgId) { return new Collection<int>(Infos(ssgId).Where(i => VPM_Package.Text(i, "Selected") != "false").Select(i => Int(i, "UnifiedId")).ToList()); }

        /// <summary>The unified id of the package holding a view with this id; -1 when none does.</summary>
        public int GetUnifiedId(string ssgId, int pluginId)
        {
            XmlElement i = Infos(ssgId).FirstOrDefault(x => Views(x).Any(v => IdOf(v) == pluginId));
            return i == null ? -1 : Int(i, "UnifiedId");
        }

        /// <summary>As above, limited to views of the type when byType is set.</summary>
        public int GetUnifiedId(string ssgId, int pluginId, bool byType, SupportedUiPluginTypes type)
        {
            XmlElement i = Infos(ssgId).FirstOrDefault(x => Views(x).Any(v => IdOf(v) == pluginId && (!byType || TypeOf(v) == type)));
            return i == null ? -1 : Int(i, "UnifiedId");
        }

        public SupportedUiPluginTypes GetSupportedUiPluginTypes(string ssgId, int unifiedId, int pluginId)
        {
            XmlElement v = Views(Info(ssgId, unifiedId)).FirstOrDefault(x => IdOf(x) == pluginId && TypeOf(x).HasValue);
            return v == null ? SupportedUiPluginTypes.SmartSearch : TypeOf(v).Value;
        }

        /// <summary>The views of a package: place → view id.</summary>
        public Dictionary<SupportedUiPluginTypes, int> GetPluginViewsSubIds(string ssgId, int unifiedId)
        {
            Dictionary<SupportedUiPluginTypes, int> d = new Dictionary<SupportedUiPluginTypes, int>();
            foreach (XmlElement v in Views(Info(ssgId, unifiedId))) if (TypeOf(v).HasValue) d[TypeOf(v).Value] = IdOf(v);
            return d;
        }

        private static string Key(string ssgId, int unifiedId, SupportedUiPluginTypes type) { return ssgId + "|" + unifiedId + "|" + type; }

        /// <summary>Creates the host of a package's view (on the UI thread); throws when the plug-in's assembly cannot be used.</summary>
        public bool ActivateSsUiAddin(string ssgId, int unifiedId, SupportedUiPluginTypes type)
        {
            XmlElement info = Info(ssgId, unifiedId);
            if (info == null || !GetPluginViewsSubIds(ssgId, unifiedId).ContainsKey(type)) return false;
            VPM_PluginLoadErr err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
            string asm;
            Type[] types = VPM_Package.ReadManifest(VPM_Package.Text(info, "manifest/Path"), out asm, ref err) == null ? null : VPM_Package.Types<IAddInView>(asm, ref err);
            if (err == VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING) throw new VPM_PluginMissingDependenciesException("Plug-in " + GetPluginName(ssgId, unifiedId, type) + ": a dependency is missing", null);
            Type t = types == null ? null : types.FirstOrDefault(x => x.GetCustomAttributes(typeof(VPM_PluginViewAttribute), false).OfType<VPM_PluginViewAttribute>().Any(a => a.Type == type));
            if (t == null) throw new VPM_PluginInternalErrorException("Plug-in " + GetPluginName(ssgId, unifiedId, type) + " has no " + type + " view (" + err + ")", null);
            try
            {
                IAddInView view = (IAddInView)Activator.CreateInstance(t);
                bool storage = type == SupportedUiPluginTypes.StorageServer || type == SupportedUiPluginTypes.MotionDetection ||
                               type == SupportedUiPluginTypes.SmartSearch || type == SupportedUiPluginTypes.SmartSearchUi;
                lock (m_views) m_views[Key(ssgId, unifiedId, type)] = storage ? (AddInHost)new SSUIAddInHost(view) : new CSUIAddInHost(view);
                return true;
            }
            catch (Exception e) when (e is MissingMethodException || e is System.Reflection.TargetInvocationException || e is InvalidOperationException)
            {
                throw new VPM_PluginInternalErrorException("Plug-in view " + t.FullName + " could not be created", e);
            }
        }

        /// <summary>The host of a package's view (created on first use); null when the package has no usable view there.</summary>
        public AddInHost GetPluginView(string ssgId, int unifiedId, SupportedUiPluginTypes type)
        {
            AddInHost host;
            lock (m_views) if (m_views.TryGetValue(Key(ssgId, unifiedId, type), out host)) return host;
            try { if (!ActivateSsUiAddin(ssgId, unifiedId, type)) return null; }
            catch (Exception e) when (e is VPM_PluginInternalErrorException || e is VPM_PluginMissingDependenciesException)
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.WARNING, e.Message);
                return null;
            }
            lock (m_views) return m_views[Key(ssgId, unifiedId, type)];
        }

        public string GetPluginName(string ssgId, int unifiedId, SupportedUiPluginTypes type) { return VPM_Package.Text(Info(ssgId, unifiedId), "manifest/Name"); }
        public string GetPluginInfoName(AddInHost host, SupportedUiPluginTypes type) { return host == null ? string.Empty : host.PluginName; }

        public void GetPluginInfoFromNode(XmlNode ssUiPluginInfo, out XmlNode manifest) { manifest = ssUiPluginInfo == null ? null : ssUiPluginInfo.SelectSingleNode("manifest"); }
        public bool GetSsUiPluginInfoNode(string ssgId, int unifiedId, out XmlNode info) { info = Info(ssgId, unifiedId); return info != null; }
        public bool IsPluginBuiltin(XmlNode info) { return VPM_Package.Text(info, "Builtin") == "true"; }
        public bool IsPluginSelected(string ssgId, int unifiedId, out XmlNode info) { info = Info(ssgId, unifiedId); return info != null && VPM_Package.Text(info, "Selected") != "false"; }

        /// <summary>The manifests of the group's packages under a Root element.</summary>
        public XmlDocument GetAllSSPluginInfos(string ssgId)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Root"));
            foreach (XmlElement i in Infos(ssgId)) { XmlNode m = i.SelectSingleNode("manifest"); if (m != null) doc.DocumentElement.AppendChild(doc.ImportNode(m, true)); }
            return doc;
        }

        /// <summary>Builds the list entry of a package (checked, and copied into the plug-in folder) with the unified id.</summary>
        private XmlElement NewInfo(string manifestPath, string ssgId, int unifiedId, ref VPM_PluginLoadErr err)
        {
            string asm;
            XmlElement m = VPM_Package.ReadManifest(manifestPath, out asm, ref err);
            Type[] types = m == null ? null : VPM_Package.Types<IAddInView>(asm, ref err);
            if (types == null) return null;
            string installed = VPM_Package.Install(manifestPath, asm, Path.Combine("Groups", ssgId, VPM_Package.Text(m, "Name")), ref err);
            if (installed == null) return null;
            XmlDocument doc = List(ssgId);
            XmlElement info = doc.CreateElement("SsUiPluginInfo");
            info.AppendChild(doc.CreateElement("UnifiedId")).InnerText = unifiedId.ToString();
            info.AppendChild(doc.CreateElement("Builtin")).InnerText = "false";
            info.AppendChild(doc.CreateElement("Selected")).InnerText = "true";
            XmlElement manifest = (XmlElement)info.AppendChild(doc.ImportNode(m, true));
            manifest.PrependChild(doc.CreateElement("UnifiedId")).InnerText = unifiedId.ToString();
            manifest.AppendChild(doc.CreateElement("Path")).InnerText = installed;
            foreach (VPM_PluginViewAttribute a in types.SelectMany(t => t.GetCustomAttributes(typeof(VPM_PluginViewAttribute), false).OfType<VPM_PluginViewAttribute>()))
            {
                XmlElement v = doc.CreateElement("View");
                v.SetAttribute("type", a.Type.ToString());
                v.SetAttribute("id", a.Id.ToString());
                manifest.AppendChild(v);
            }
            return info;
        }

        public bool AddPluginToSS(string manifestPath, string ssgId, out int unifiedId, out VPM_PluginLoadErr err)
        {
            err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
            unifiedId = -1;
            lock (m_lists)
            {
                XmlElement info = NewInfo(manifestPath, ssgId, Infos(ssgId).Select(i => Int(i, "UnifiedId")).DefaultIfEmpty(0).Max() + 1, ref err);
                if (info == null) return false;
                string name = VPM_Package.Text(info, "manifest/Name");
                if (Infos(ssgId).Any(i => VPM_Package.Text(i, "manifest/Name") == name)) { err = VPM_PluginLoadErr.ErrPluginAlreadyLoaded; return false; }
                List(ssgId).DocumentElement.AppendChild(info);
                unifiedId = Int(info, "UnifiedId");
                return true;
            }
        }

        /// <summary>Replaces a package by a newer version of it; the previous entry comes back in previous.</summary>
        public bool UpdatePluginInSS(string manifestPath, string ssgId, int unifiedId, ref VPM_PluginLoadErr err, ref bool isAddNew, ref XmlNode previous)
        {
            lock (m_lists)
            {
                XmlElement old = Info(ssgId, unifiedId);
                isAddNew = old == null;
                previous = old == null ? null : old.CloneNode(true);
                string asm;
                XmlElement m = VPM_Package.ReadManifest(manifestPath, out asm, ref err);
                if (m == null) return false;
                if (old != null && VPM_Package.Text(m, "Name") != VPM_Package.Text(old, "manifest/Name")) { err = VPM_PluginLoadErr.ErrPluginManifestDoNotMatch; return false; }
                if (old != null && VPM_Package.Text(m, "Version") == VPM_Package.Text(old, "manifest/Version")) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_SAME_VERSION; return false; }
                XmlElement info = NewInfo(manifestPath, ssgId, unifiedId, ref err);
                if (info == null) return false;
                DropViews(ssgId, unifiedId);
                if (old != null) old.ParentNode.ReplaceChild(info, old); else List(ssgId).DocumentElement.AppendChild(info);
                return true;
            }
        }

        private void DropViews(string ssgId, int unifiedId)
        {
            lock (m_views) foreach (string k in m_views.Keys.Where(k => k.StartsWith(ssgId + "|" + unifiedId + "|", StringComparison.Ordinal)).ToList()) m_views.Remove(k);
        }

        /// <summary>Puts an entry (a previous version) back into the group's list.</summary>
        public void ModifySsUiPluginInfoNodeToDOM(string ssgId, XmlNode info, int unifiedId)
        {
            if (info == null) return;
            lock (m_lists)
            {
                XmlNode node = List(ssgId).ImportNode(info, true);
                XmlElement old = Info(ssgId, unifiedId);
                DropViews(ssgId, unifiedId);
                if (old != null) old.ParentNode.ReplaceChild(node, old); else List(ssgId).DocumentElement.AppendChild(node);
            }
        }

        /// <summary>Removes a package that failed to install or activate.</summary>
        public void PerformRollback(string ssgId, int unifiedId)
        {
            lock (m_lists) { XmlElement i = Info(ssgId, unifiedId); if (i != null) i.ParentNode.RemoveChild(i); }
            DropViews(ssgId, unifiedId);
        }

        public bool RemovePlugin(string ssgId, int unifiedId, out VPM_PluginLoadErr err)
        {
            err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
            XmlElement i = Info(ssgId, unifiedId);
            if (i == null) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN; return false; }
            if (IsPluginBuiltin(i)) { err = VPM_PluginLoadErr.PLUGIN_CONFIG_ERR_NO_REMOVE_PERMISSION; return false; }
            if (!VCM.VCM_ConfigMngr.GetInstance().HasPermission(ssgId, VCM.VCM_PermissionType.AddRemovePlugins)) { err = VPM_PluginLoadErr.PLUGIN_CONFIG_ERR_NO_PERMISSION; return false; }
            PerformRollback(ssgId, unifiedId);
            SaveSsgPluginList(ssgId);
            return true;
        }

        /// <summary>Stores the group's list on the group.</summary>
        public void SaveSsgPluginList(string ssgId)
        {
            StandIn.StandInGroup g = StandIn.StandInServer.FindById(ssgId);
            if (g == null) return;
            lock (StandIn.StandInServer.SyncRoot)
            {
                XmlNode old = g.Element.SelectSingleNode("SsUiPlugins");
                XmlNode node = g.Element.OwnerDocument.ImportNode(List(ssgId).DocumentElement, true);
                if (old != null) g.Element.ReplaceChild(node, old); else g.Element.AppendChild(node);
            }
        }
    }

    /// <summary>Keeps a package's previous entry while it is being updated, to put it back if the update fails.</summary>
    public class VPM_PluginBackupRestore
    {
        private readonly string m_ssgId;
        private readonly int m_unifiedId;
        private XmlNode m_previous;

        public VPM_PluginBackupRestore(string ssgId, int unifiedId, XmlNode previousInfo, Dictionary<SupportedUiPluginTypes, int> viewsSubIds)
        {
            m_ssgId = ssgId;
            m_unifiedId = unifiedId;
            m_previous = previousInfo == null ? null : previousInfo.CloneNode(true);
        }

        public void PluginRestore()
        {
            if (m_previous == null) return;
            VPM_PluginMngr.GetInstance().ModifySsUiPluginInfoNodeToDOM(m_ssgId, m_previous, m_unifiedId);
            VPM_PluginMngr.GetInstance().SaveSsgPluginList(m_ssgId);
        }

        public void PluginBackupCleanup() { m_previous = null; }
    }
}
