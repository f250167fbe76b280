/*
 * Finds where an external tool for a camera model is installed. ToolSettings.xml maps the model to
 * a product GUID and registry value names. The folder is read from that product's Uninstall
 * registry key, then extended by an optional subfolder and a numeric version folder. The
 * constructor does the whole lookup, a missing settings file leaves ToolPath empty, and
 * IsInstalled checks the result on disk.
 */
using System.IO;
using Microsoft.Win32;
using System.Security;
using System.Globalization;

namespace Viewer
{
	public class ViewerToolHelper
	{
		private const string UninstallRegKeyLookUp = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

		private string m_toolPath;
		private XmlSettingsReaderWriter m_toolSettings;

		public string ToolPath
		{
			get { return m_toolPath; }
			set { m_toolPath = value; }
		}

		public XmlSettingsReaderWriter ToolSettings
		{
			get { return m_toolSettings; }
		}

		public ViewerToolHelper(string cameraModel)
		{
			// Only SettingsNotFoundException is caught here; other load errors leave the
			// constructor.
			m_toolSettings = new XmlSettingsReaderWriter();

			try
			{
				m_toolSettings.Load(Path.Combine(UIConstants.AllUserAppDirPath, @"ToolSettings.xml"));
			}
			catch (SettingsNotFoundException)
			{
				m_toolPath = string.Empty;
				return;
			}

			m_toolPath = GetToolPath(cameraModel);
		}

		public bool IsInstalled()
		{
			// True only for a non-empty path that names an existing file or directory.
			return !(string.IsNullOrEmpty(m_toolPath) || !(File.Exists(m_toolPath) || Directory.Exists(m_toolPath)));
		}

		private string GetRegSubKeyValue(string regKeyPath, string subKeyName)
		{
			if (!string.IsNullOrEmpty(regKeyPath) && !string.IsNullOrEmpty(subKeyName))
			{
				object output = null;
				try
				{
					// The default is an empty string, so a missing value yields "". A null result
					// means the key itself is missing. A value that is not a string also yields
					// "".
					output = Registry.GetValue(regKeyPath, subKeyName, string.Empty);
				}
				catch (SecurityException)
				{
					return string.Empty;
				}

				if (output != null)
				{
					return output as string ?? string.Empty;
				}
			}

			return string.Empty;
		}

		private string GetToolPath(string cameraModel)
		{
			// Selects the first Camera element anywhere below the root whose CameraModel child
			// equals the given model.
			string cameraNode = "descendant::Camera[CameraModel=\"" + cameraModel + "\"]";

			string productGuid = string.Empty;
			m_toolSettings.GetSingleNodeValue(cameraNode + "/ToolGuid", ref productGuid);

			string toolLocationRegKeyName = string.Empty;
			m_toolSettings.GetSingleNodeValue(cameraNode + "/ToolLocationRegKeyName", ref toolLocationRegKeyName);

			// An empty value name, a missing key or value, or a denied read gives an empty path.
			// No subfolder or version is then added.
			string toolPath = GetRegSubKeyValue(UninstallRegKeyLookUp + @"\" + productGuid, toolLocationRegKeyName);
			if (!string.IsNullOrEmpty(toolPath))
			{
				string toolSubFolderPath = string.Empty;
				m_toolSettings.GetSingleNodeValue(cameraNode + "/ToolSubFolderPath", ref toolSubFolderPath);
				if (!string.IsNullOrEmpty(toolSubFolderPath))
				{
					// For example, a path ending in Tools plus the subfolder bin gives Tools\bin.
					toolPath = Path.Combine(toolPath, toolSubFolderPath);
				}

				string toolVersionRegKeyName = string.Empty;
				m_toolSettings.GetSingleNodeValue(cameraNode + "/ToolVersionRegKeyName", ref toolVersionRegKeyName);
				AppendVersion(UninstallRegKeyLookUp + @"\" + productGuid, toolVersionRegKeyName, ref toolPath);
			}

			return toolPath;
		}

		private void AppendVersion(string regKeyPath, string versionRegKeyName, ref string toolPath)
		{
			if (!string.IsNullOrEmpty(regKeyPath))
			{
				string versionInfo = GetRegSubKeyValue(regKeyPath, versionRegKeyName);
				// Dots are removed before parsing with NumberStyles.None, so "2.1.3" passes as
				// 213, while "v2" or "2.1 beta" add nothing.
				double result;
				// A version made of digits and dots becomes the last folder, as written. For
				// example, "2.1" gives ...\2.1.
				if (!string.IsNullOrEmpty(versionInfo) && double.TryParse(versionInfo.Replace(".", string.Empty), NumberStyles.None, CultureInfo.InvariantCulture, out result))
				{
					toolPath = Path.Combine(toolPath, versionInfo);
				}
			}
		}

	}
}
