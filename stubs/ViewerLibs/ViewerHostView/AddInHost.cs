// Replaces the missing add-in host library (namespace ViewerHostView): the controls that place a plug-in's settings
// view in the Viewer's windows. A plug-in view is a WPF element of a plug-in assembly implementing IAddInView; the host
// shows it and passes the Viewer's calls on to it (see VPM_PluginMngr, which finds and creates the views).
using System;
using System.Windows;
using System.Windows.Controls;

namespace ViewerHostView
{
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(string settings) { Settings = settings; }
        /// <summary>The view's settings (XML) after the change.</summary>
        public string Settings { get; private set; }
    }

    /// <summary>What a plug-in's settings view offers the Viewer (its class is marked with VPM.VPM_PluginViewAttribute).</summary>
    public interface IAddInView
    {
        string PluginName { get; }
        void Initialise(string settings, string defaultSettings);
        void GetSettings(ref string settings);
        void SetSettings(string settings);
        void GetSettingsForAdvancedRecording(ref string settings);
        void SendCommand(string command);
        void GetInfo(ref IViewerInterface.PluginInfo info);
        void VideoStreamInput(byte[] frame);
        void Destroy();
        event EventHandler<DataChangedEventArgs> SettingsChanged;
    }

    /// <summary>Hosts a plug-in view: shows it as its content and forwards calls and setting changes.</summary>
    public class AddInHost : UserControl
    {
        public AddInHost(IAddInView view)
        {
            View = view;
            Content = view as UIElement;
            view.SettingsChanged += (s, e) => settingsHandler?.Invoke(this, e);
        }

        internal IAddInView View { get; private set; }
        /// <summary>Raised when the user changes the view's settings.</summary>
        public event EventHandler<DataChangedEventArgs> settingsHandler;

        public string PluginName { get { return View.PluginName; } }
        public void Initialise(string settings, string defaultSettings) { View.Initialise(settings, defaultSettings); }
        public void GetSettings(ref string settings) { View.GetSettings(ref settings); }
        public void SetSettings(string settings) { View.SetSettings(settings); }
        public void SendCommand(string command) { View.SendCommand(command); }
    }

    /// <summary>Host of a camera-server side view (camera settings, camera based settings).</summary>
    public class CSUIAddInHost : AddInHost
    {
        public CSUIAddInHost(IAddInView view) : base(view) { }
        public void GetSettingsForAdvancedRecording(ref string settings) { View.GetSettingsForAdvancedRecording(ref settings); }
        public void GetInfo(ref IViewerInterface.PluginInfo info) { View.GetInfo(ref info); }
        public void Destroy() { View.Destroy(); Content = null; }
    }

    /// <summary>Host of a storage-server side view (storage server, motion detection, smart search); it receives video.</summary>
    public class SSUIAddInHost : AddInHost
    {
        public SSUIAddInHost(IAddInView view) : base(view) { }
        public void VideoStreamInput(byte[] frame) { View.VideoStreamInput(frame); }
    }
}
