// Replaces the missing plug-in manager library (namespace VPM), common part: plug-in packages, load errors and types.
// A package is a manifest file (<manifest><Name/><Version/><Assembly>file.dll</Assembly></manifest>) beside a .NET
// assembly holding the plug-in classes: video filters (IVPM_FilterPlugin) for the Viewer, settings views
// (ViewerHostView.IAddInView) for a storage server group. Installed packages are kept in the plug-in folder, "Plugins"
// beside this library (setting VIEWER_PLUGIN_FOLDER overrides it); an empty or missing folder means no plug-ins.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace VPM
{
    public enum VPM_PluginLoadErr
    {
        PLUGIN_LOAD_ERR_NONE, PLUGIN_LOAD_ERR_MANIFEST_NOTFOUND, PLUGIN_LOAD_ERR_PLUGIN_PATH, PLUGIN_LOAD_ERR_INVALID_PLUGIN,
        PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING, PLUGIN_LOAD_ERR_INTERNAL_ERROR, PLUGIN_LOAD_ERR_INUSE, PLUGIN_LOAD_ERR_SAME_VERSION,
        ErrPluginAlreadyLoaded, ErrPluginManifestDoNotMatch, ErrPluginCopyFailed, ErrPluginInstallationFailed, ErrPluginNotSupported,
        PLUGIN_CONFIG_ERR_NO_PERMISSION, PLUGIN_CONFIG_ERR_NO_REMOVE_PERMISSION
    }

    /// <summary>The places a group plug-in shows a settings view in. SmartSearch is 2, the motion row of Add Schedule Item's
    /// recording types, which the Viewer compares with (int)SmartSearch.</summary>
    public enum SupportedUiPluginTypes { CameraServer, CameraBasedSettings, SmartSearch, StorageServer, MotionDetection, CameraSettingsUi, Controls, SmartSearchUi }

    public class VPM_PluginInternalErrorException : Exception { public VPM_PluginInternalErrorException(string message, Exception inner) : base(message, inner) { } }
    public class VPM_PluginMissingDependenciesException : Exception { public VPM_PluginMissingDependenciesException(string message, Exception inner) : base(message, inner) { } }

    /// <summary>Held by a video window while one of its frames runs through a filter plug-in.</summary>
    public class VPM_PluginExecuteToken { }

    /// <summary>A video filter the Viewer runs over decoded frames.</summary>
    public interface IVPM_FilterPlugin
    {
        string Name { get; }
        bool HasUI { get; }
        /// <summary>Which frames the filter wants (the Viewer prepares them): a bit mask of its own.</summary>
        int DataRequirements { get; }
        string GetSettings();
        void ApplySettings(string settings);
        void ShowDialog(IntPtr owner);
        bool RunFilter(IViewerInterface.VideoFrame[] frames, int filterType, ref byte[] output);
    }

    internal static class VPM_Package
    {
        internal static string PluginFolder
        {
            get
            {
                string f = Environment.GetEnvironmentVariable("VIEWER_PLUGIN_FOLDER");
                return !string.IsNullOrEmpty(f) ? f : Path.Combine(Path.GetDirectoryName(typeof(VPM_Package).Assembly.Location), "Plugins");
            }
        }

        internal static string Text(XmlNode n, string child) { XmlNode c = n == null ? null : n.SelectSingleNode(child); return c == null ? string.Empty : c.InnerText; }

        /// <summary>Reads a manifest and finds its assembly; the error says what is wrong when it gives null.</summary>
        internal static XmlElement ReadManifest(string path, out string assemblyPath, ref VPM_PluginLoadErr err)
        {
            assemblyPath = null;
            XmlDocument doc = new XmlDocument();
            try { doc.Load(path); }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException || e is ArgumentException)
            { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_MANIFEST_NOTFOUND; return null; }
            XmlElement m = doc.DocumentElement;
            if (m == null || m.Name != "manifest" || Text(m, "Name").Length == 0) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN; return null; }
            assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Text(m, "Assembly"));
            if (Text(m, "Assembly").Length == 0 || !File.Exists(assemblyPath)) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_PATH; return null; }
            return m;
        }

        /// <summary>The public classes of the assembly that implement T; null (with the error) when it cannot be loaded.</summary>
        internal static Type[] Types<T>(string assemblyPath, ref VPM_PluginLoadErr err)
        {
            try
            {
                Type[] types = Assembly.LoadFrom(assemblyPath).GetExportedTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
                if (types.Length == 0) err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INVALID_PLUGIN;
                return types.Length == 0 ? null : types;
            }
            catch (BadImageFormatException) { err = VPM_PluginLoadErr.ErrPluginNotSupported; }
            catch (FileNotFoundException) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING; }
            catch (ReflectionTypeLoadException) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_PLUGIN_DEPENDENCIES_MISSING; }
            catch (Exception e) when (e is IOException || e is TypeLoadException) { err = VPM_PluginLoadErr.PLUGIN_LOAD_ERR_INTERNAL_ERROR; }
            return null;
        }

        /// <summary>Copies a package (manifest and assembly) into the plug-in folder under dir; the copied manifest's path, or null.</summary>
        internal static string Install(string manifestPath, string assemblyPath, string dir, ref VPM_PluginLoadErr err)
        {
            try
            {
                string target = Directory.CreateDirectory(Path.Combine(PluginFolder, dir)).FullName;
                File.Copy(assemblyPath, Path.Combine(target, Path.GetFileName(assemblyPath)), true);
                string m = Path.Combine(target, Path.GetFileName(manifestPath));
                File.Copy(manifestPath, m, true);
                return m;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { err = VPM_PluginLoadErr.ErrPluginCopyFailed; return null; }
        }
    }
}
