using System.Configuration;

namespace Selnevel.VNCViewer.Properties
{
    /// <summary>
    /// The user's settings: the address last connected to, offered again by the connect dialog.
    /// MainForm saves them when it closes.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastAddress
        {
            get { return (string)this["LastAddress"]; }
            set { this["LastAddress"] = value; }
        }
    }
}
