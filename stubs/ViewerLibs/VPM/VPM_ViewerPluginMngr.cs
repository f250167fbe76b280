// Replaces the missing plug-in manager library (namespace VPM), Viewer part: the video filter plug-ins of this
// computer. Their list (PluginDom: /Plugins/ViewerPlugins/ViewerPluginInfo with PluginId, Name, Version, Manifest,
// Removable) is kept in <plug-in folder>/ViewerPlugins.xml; packages found in <plug-in folder>/Viewer/* are added to
// it. Each listed package whose filter loads gets a VPM_FilterPluginLoader.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace VPM
{
    /// <summary>A loaded filter plug-in.</summary>
    public class VPM_FilterPluginLoader
    {
        private readonly IVPM_FilterPlugin m_plugin;
        internal VPM_FilterPluginLoader(IVPM_FilterPlugin plugin) { m_plugin = plugin; }

        public string PluginName { get { return m_plugin.Name; } }
        public bool HasUI { get { return m_plugin.HasUI; } }
        public int GetDataRequirements() { return m_plugin.DataRequirements; }
        public void GetSettings(ref string settings) { settings = m_plugin.GetSettings(); }
        public void ApplySettings(string settings) { m_plugin.ApplySettings(settings); }
        public void ShowDialog(IntPtr owner) { m_plugin.ShowDialog(owner); }

        /// <summary>Runs the filter over the frames while the caller holds the token; the filtered image comes back in output.</summary>
        public bool RunFilter(IViewerInterface.VideoFrame[] frames, int filterType, VPM_PluginExecuteToken token, ref byte[] output)
        {
            if (token == null || frames == null) return false;
            try { return m_plugin.RunFilter(frames, filterType, ref output); }
            catch (Exception e) when (!(e is OutOfMemoryException)) { VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Filter plug-in " + PluginName + " failed: " + e.Message); return false; }
        }
    }

    public class VPM_ViewerPluginMngr
    {
        private static readonly object s_lock = new object();
        private static VPM_ViewerPluginMngr s_instance;
        private readonly Dictionary<int, VPM_FilterPluginLoader> m_loaders = new Dictionary<int, VPM_FilterPluginLoader>();

        private static string ConfigFile { get { return Path.Combine(VPM_Package.PluginFolder, "ViewerPlugins.xml"); } }

        private VPM_ViewerPluginMngr()
        {
            PluginDom = new XmlDocument();
            try { if (File.Exists(ConfigFile)) PluginDom.Load(ConfigFile); } catch (XmlException) { PluginDom = new XmlDocument(); }
            if (PluginDom.SelectSingleNode("/Plugins/ViewerPlugins") == null) PluginDom.LoadXml("<Plugins><ViewerPlugins/></Plugins>");
            string dir = Path.Combine(VPM_Package.PluginFolder, "Viewer");
            if (Directory.Exists(dir))
                foreach (string m in Directory.GetFiles(dir, "*.manifest", SearchOption.AllDirectories))
                    if (!Entries(PluginDom).Any(e => string.Equals(Path.GetFullPath(Manifest(e)), Path.GetFullPath(m), StringComparison.OrdinalIgnoreCase)))
                    {
                        VPM_PluginLoadErr err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
                        AddEntry(PluginDom, m, GetPluginId(PluginDom) + 1, ref err);
                    }
            foreach (XmlElement e in Entries(PluginDom)) Load(e);
        }

        public static VPM_ViewerPluginMngr GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new VPM_ViewerPluginMngr()); } }
        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        /// <summary>The plug-in list: /Plugins/ViewerPlugins/ViewerPluginInfo.</summary>
        public XmlDocument PluginDom { get; private set; }

        private static IEnumerable<XmlElement> Entries(XmlDocument dom) { return dom.SelectNodes("/Plugins/ViewerPlugins/ViewerPluginInfo").OfType<XmlElement>(); }
        private static int IdOf(XmlNode e) { int id; return int.TryParse(VPM_Package.Text(e, "PluginId"), out id) ? id : -1; }
        private static XmlElement Entry(XmlDocument dom, int id) { return Entries(dom).FirstOrDefault(e => IdOf(e) == id); }
        private static string Manifest(XmlNode e) { string m = VPM_Package.Text(e, "Manifest"); return Path.IsPathRooted(m) ? m : Path.Combine(VPM_Package.PluginFolder, m); }

        private bool Load(XmlElement entry)
        {
            VPM_PluginLoadErr err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
            string asm;
            Type[] types = VPM_Package.ReadManifest(Manifest(entry), out asm, ref err) == null ? null : VPM_Package.Types<IVPM_FilterPlugin>(asm, ref err);
            try
            {
                if (types != null) lock (m_loaders) m_loaders[IdOf(entry)] = new VPM_FilterPluginLoader((IVPM_FilterPlugin)Activator.CreateInstance(types[0]));
            }
            catch (Exception e) when (e is MissingMethodException || e is System.Reflection.TargetInvocationException) { err = VPM_PluginLoadErr.ErrPluginInstallationFailed; }
            if (err != VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE)
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.WARNING, "Viewer plug-in " + VPM_Package.Text(entry, "Name") + " not loaded: " + err);
            return err == VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE;
        }

        /// <summary>Checks a package and lists it in the document with the id; false (with the error) when it is no usable filter or is listed already.</summary>
        private static bool AddEntry(XmlDocument dom, string manifestPath, int id, ref VPM_PluginLoadErr err)
        {
            string asm;
            XmlElement m = VPM_Package.ReadManifest(manifestPath, out asm, ref err);
            if (m == null || VPM_Package.Types<IVPM_FilterPlugin>(asm, ref err) == null) return false;
            string name = VPM_Package.Text(m, "Name");
            if (Entries(dom).Any(e => VPM_Package.Text(e, "Name") == name)) { err = VPM_PluginLoadErr.ErrPluginAlreadyLoaded; return false; }
            XmlElement entry = dom.CreateElement("ViewerPluginInfo");
            foreach (var kv in new[] { new[] { "PluginId", id.ToString() }, new[] { "Name", name }, new[] { "Version", VPM_Package.Text(m, "Version") },
                                       new[] { "Manifest", Path.GetFullPath(manifestPath) }, new[] { "Removable", "true" } })
                entry.AppendChild(dom.CreateElement(kv[0])).InnerText = kv[1];
            dom.SelectSingleNode("/Plugins/ViewerPlugins").AppendChild(entry);
            return true;
        }

        /// <summary>The highest plug-in id listed in the document (0 when none).</summary>
        public int GetPluginId(XmlDocument dom) { return dom == null ? 0 : Entries(dom).Select(IdOf).DefaultIfEmpty(0).Max(); }

        /// <summary>Lists the package of a chosen plug-in assembly (X.dll: its manifest is X.manifest beside it) in the document with the id.</summary>
        public bool AddPluginManifestInCloneDom(string pluginPath, XmlDocument cloneDom, int tempId, ref VPM_PluginLoadErr err)
        {
            return cloneDom != null && AddEntry(cloneDom, Path.ChangeExtension(pluginPath, ".manifest"), tempId, ref err);
        }

        /// <summary>Installs the package of a chosen plug-in assembly (X.dll: its manifest is X.manifest beside it) into the plug-in
        /// folder and loads it; its new id comes back in pluginId (-1 on failure).</summary>
        public void AddPluginToViewer(string pluginPath, ref int pluginId, ref VPM_PluginLoadErr err)
        {
            pluginId = -1;
            string manifestPath = Path.ChangeExtension(pluginPath, ".manifest");
            string asm;
            XmlElement m = VPM_Package.ReadManifest(manifestPath, out asm, ref err);
            if (m == null) return;
            string installed = VPM_Package.Install(manifestPath, asm, Path.Combine("Viewer", VPM_Package.Text(m, "Name")), ref err);
            if (installed == null) return;
            lock (PluginDom)
            {
                int id = GetPluginId(PluginDom) + 1;
                if (!AddEntry(PluginDom, installed, id, ref err)) return;
                XmlElement entry = Entry(PluginDom, id);
                if (!Load(entry)) { entry.ParentNode.RemoveChild(entry); if (err == VPM_PluginLoadErr.PLUGIN_LOAD_ERR_NONE) err = VPM_PluginLoadErr.ErrPluginInstallationFailed; return; }
                pluginId = id;
            }
        }

        public void UpdatePluginIdInCloneDom(int tempId, int pluginId, XmlDocument cloneDom)
        {
            XmlElement e = cloneDom == null ? null : Entry(cloneDom, tempId);
            if (e == null) return;
            if (pluginId < 0) e.ParentNode.RemoveChild(e); else e["PluginId"].InnerText = pluginId.ToString();
        }

        public bool RemoveViewerPluginInfoInDOM(int pluginId, XmlDocument dom)
        {
            XmlElement e = dom == null ? null : Entry(dom, pluginId);
            if (e == null) return false;
            e.ParentNode.RemoveChild(e);
            return true;
        }

        /// <summary>Unloads a plug-in, drops it from the list and deletes its installed package.</summary>
        public void RemoveViewerPlugin(int pluginId)
        {
            lock (m_loaders) m_loaders.Remove(pluginId);
            XmlElement e;
            lock (PluginDom) { e = Entry(PluginDom, pluginId); if (e != null) e.ParentNode.RemoveChild(e); }
            string dir = e == null ? null : Path.GetDirectoryName(Manifest(e));
            if (dir != null && Path.GetFullPath(dir).StartsWith(Path.GetFullPath(Path.Combine(VPM_Package.PluginFolder, "Viewer")), StringComparison.OrdinalIgnoreCase))
                try { Directory.Delete(dir, true); } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
        }

        public void SavePluginConfiguration()
        {
            Directory.CreateDirectory(VPM_Package.PluginFolder);
            lock (PluginDom) PluginDom.Save(ConfigFile);
        }

        public bool IsPluginLoadedInViewer(int pluginId) { lock (m_loaders) return m_loaders.ContainsKey(pluginId); }
        public VPM_FilterPluginLoader GetViewerPluginLoader(int pluginId) { VPM_FilterPluginLoader l; lock (m_loaders) return m_loaders.TryGetValue(pluginId, out l) ? l : null; }
        public Collection<int> GetListOfViewerPluginIds() { lock (m_loaders) return new Collection<int>(m_loaders.Keys.OrderBy(k => k).ToList()); }
        public bool CanBeRemoved(int pluginId) { XmlElement e = Entry(PluginDom, pluginId); return e != null && VPM_Package.Text(e, "Removable") != "false"; }
        public int GetViewerPluginId(string name) { XmlElement e = Entries(PluginDom).FirstOrDefault(x => VPM_Package.Text(x, "Name") == name); return e == null ? -1 : IdOf(e); }
    }
}
