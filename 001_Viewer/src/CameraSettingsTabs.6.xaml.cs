using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for CameraSettingsTabs.xaml
    /// </summary>
    public sealed partial class CameraSettingsTabs : TabControl
    {
        /// <summary>
        /// Declared here with no method in this file that invokes it, so its signature is free to
        /// change.
        /// </summary>
        private delegate void SendWhiteBalanceDelegate();
    }
}
