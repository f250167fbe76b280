using System; 
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;
using System.Security.AccessControl;
using Viewer.Interfaces;

using VLM;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public sealed partial class About : Window, IModalProperty
    {
        private const string CopyrightYear = "2017";

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public About()
        {
            // Must run first, because it creates controlListBoxAboutInfo from the XAML used below.
            InitializeComponent();

            string titleWindow = string.Empty;
            titleWindow = (string)Application.Current.FindResource("MsgAboutTitleViewer");
            Title = titleWindow + " ";
            string prodInfo = string.Empty;
            prodInfo = (string)Application.Current.FindResource("MsgAboutProdInfoViewer");
            controlListBoxAboutInfo.Items.Add(prodInfo);
            this.controlListBoxAboutInfo.Items.Add(GetVRLicenseKey());
            controlListBoxAboutInfo.Items.Add(Assembly.GetExecutingAssembly().GetName().Version.ToString());
            string copyRightInfo = string.Format(Application.Current.FindResource("controlListBoxItemCopyright").ToString(), CopyrightYear);
            controlListBoxAboutInfo.Items.Add(copyRightInfo);
        }

        /// <summary>
        /// Explicit interface implementation, callable only through an IModalProperty reference.
        /// </summary>
        bool IModalProperty.IsModal()
        {
            return true;
        }

        private string GetVRLicenseKey()
        {
            try
            {
                // ExecuteKey grants read access; OpenSubKey returns null when the subkey is
                // absent.
                RegistryKey keyValue = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Selnevel\Webview\NVR 3.0", RegistryKeyPermissionCheck.Default,RegistryRights.ExecuteKey);
                if (keyValue != null && keyValue.GetValue("ViewerLicense") == null)
                {
                    string viewerLicense = (Application.Current.FindResource("controlListBoxItemVk64bv").ToString());
                    return viewerLicense;
                }
                // If the subkey was absent, keyValue is null here and the call throws, so the
                // catch below logs and returns an empty string.
                return (keyValue.GetValue("ViewerLicense").ToString());
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its stack trace.
                VLM.VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, ex.Message);
                return string.Empty;
            }

        } 
    }
}
