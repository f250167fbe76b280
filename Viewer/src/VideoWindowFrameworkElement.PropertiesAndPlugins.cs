// Members of the video window that other classes and the other parts call but no part declared:
// properties over the fields the class holds, and the viewer plug-in entries of the context menu.
// A plug-in entry (Tag = plug-in id) has one sub item per option its loader describes (Setting nodes);
// the chosen option goes to ChangeSettings as <Root><Setting selected="true">option</Setting></Root>,
// option 0 marked off="true" as CameraSettingsTabs does. An execute token is held per loaded plug-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement
    {
        private const string SinglePluginSetting = @"<Setting selected=""true"">{0}</Setting>";
        private const string MultiplePluginSetting = @"<GroupSetting name=""{0}""><Setting selected=""true"">{1}</Setting></GroupSetting>";

        /// <summary>Bits of a filter plug-in's data requirements: the frame as received, the decoded BGR24 frame.</summary>
        private const int PluginNeedsOriginalFrame = 1;
        private const int PluginNeedsDecodedFrame = 2;

        private RoutedEventHandler m_pluginEventHandler;
        private RoutedEventHandler m_pluginParentEventHandler;

        /// <summary>Sizes of a zoom box relative to the image: one whole image, none.</summary>
        private static class NumericConstants
        {
            public const double ONE = 1.0;
            public const double ZERO = 0.0;
        }

        #region Properties

        public int VideoWindowId { get { return m_videoWndId; } set { m_videoWndId = value; } }

        public string MainWindowId { get { return m_mainWindowId; } set { m_mainWindowId = value; } }

        public string ClientId { get { return m_clientId; } }

        public bool IsPlaying { get { return m_isPlaying; } set { m_isPlaying = value; } }

        /// <summary>Playback position shown by this window (local time).</summary>
        public DateTime CurrentDateTime { get { return m_curDateTime; } set { m_curDateTime = value; } }

        public VVM.PlaybackRate PlayBackRate { get { return m_playbackRate; } set { m_playbackRate = value; } }

        public bool IsStartPlaybackSet { get { return m_isStartPlaybackSet; } }

        public bool HasPlaybackPermission { get { return m_hasPlaybackVideoPermission; } }

        /// <summary>Whether live video was started for this window (set when the first live frame arrives).</summary>
        public bool IsStartLiveVideoSuccessful { get { return m_startLiveVideo; } }

        /// <summary>While false, incoming frames are not drawn (the timeline stops them during a jump).</summary>
        public bool ReceiveFrames { get { return m_receiveFrames; } set { m_receiveFrames = value; } }

        /// <summary>Id of the Viewer PTZ preview that uses this window, -1 when none.</summary>
        public int ViewerPTZId { get { return m_viewerPTZId; } set { m_viewerPTZId = value; } }

        public VVM.VWResolutionType Resolution { get { return m_resolution; } set { m_resolution = value; } }

        /// <summary>The zoom box (relative position and size) of the digital zoom.</summary>
        public UI.UiControlSizePosition Zoombox { get { return m_zoomboxProperties; } }

        public VVM.VVM_CameraCallback VWCallback { get { return m_callback; } }

        public bool Disposed { get { return m_isDisposed; } }

        /// <summary>Whether a shown message is hidden again by the message timer.</summary>
        public bool IsSetMessageTimer { get { return m_isSetMessageTimer; } set { m_isSetMessageTimer = value; } }

        /// <summary>The message waiting to be drawn, or null.</summary>
        public string VideoWindowMessage { get { return m_message; } }

        /// <summary>Video area of the window.</summary>
        public Rect Rectangle { get { return m_rect; } }

        #endregion

        public void EnableUseLayoutCamSettings()
        {
            m_shouldUseLayoutCamSettings = true;
        }

        public void SetShouldLoadVideoWindow(bool shouldLoad)
        {
            m_shouldLoadVW = shouldLoad;
        }

        /// <summary>Frame rate (frames per second) asked of the camera when the stream starts.</summary>
        public void SetFrameRate(double frameRate)
        {
            m_framerate = frameRate;
        }

        #region Viewer plug-ins

        /// <summary>
        /// Brings the plug-in entries of the context menu in line with the plug-ins loaded in the
        /// Viewer: entries of removed plug-ins go, new plug-ins get an entry, default settings and a token.
        /// They sit after controlSeparator003, from m_lastBuiltInPluginIndex + 5 to m_lastPluginIndex.
        /// </summary>
        private void AddPluginsToContextMenu()
        {
            if (m_PluginSettings == null || controlContextMenuVW == null)
            {
                return;
            }

            VPM.VPM_ViewerPluginMngr pluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
            Collection<int> pluginIds = pluginMngr.GetListOfViewerPluginIds();
            int first = m_lastBuiltInPluginIndex + 5;
            m_lastPluginIndex = Math.Max(m_lastPluginIndex, first - 1);

            for (int index = m_lastPluginIndex; index >= first; index--)
            {
                int id;
                MenuItem item = controlContextMenuVW.Items[index] as MenuItem;
                if (item != null && int.TryParse(item.Tag as string, out id) && !pluginIds.Contains(id))
                {
                    controlContextMenuVW.Items.RemoveAt(index);
                    m_lastPluginIndex--;
                }
            }

            foreach (int id in pluginIds)
            {
                XmlDocument description = GetPluginDescription(id);
                if (GetPluginMenuItem(id) != null || description == null)
                {
                    continue;
                }

                MenuItem pluginItem = new MenuItem();
                pluginItem.Header = pluginMngr.GetViewerPluginLoader(id).PluginName;
                pluginItem.Tag = id.ToString();
                foreach (XmlNode option in description.SelectNodes("descendant::Setting"))
                {
                    MenuItem optionItem = new MenuItem();
                    optionItem.Header = option.InnerText.Trim();
                    optionItem.Click += m_pluginEventHandler;
                    pluginItem.Items.Add(optionItem);
                }
                pluginItem.SubmenuOpened += m_pluginParentEventHandler;
                controlContextMenuVW.Items.Insert(++m_lastPluginIndex, pluginItem);

                if (!m_PluginSettings.ContainsKey(id))
                {
                    XmlNode settings = CreateDefaultPluginSettings(description);
                    m_PluginSettings[id] = settings;
                    if (!IsPluginInOffMode(settings))
                    {
                        m_numOfPluginsEnabled++;
                    }
                    RenewToken(id);
                }
                UpdatePluginSubMenu(pluginItem, id, m_PluginSettings[id]);
            }
        }

        /// <summary>A plug-in option was chosen: the plug-in gets the matching settings for this window.</summary>
        private void OnPluginMenuItemSelected(object sender, RoutedEventArgs e)
        {
            MenuItem optionItem = sender as MenuItem;
            MenuItem pluginItem = optionItem == null ? null : optionItem.Parent as MenuItem;
            int id;
            if (pluginItem == null || !int.TryParse(pluginItem.Tag as string, out id))
            {
                return;
            }

            XmlDocument description = GetPluginDescription(id);
            if (description != null)
            {
                int index = pluginItem.Items.IndexOf(optionItem);
                ChangeSettings(id.ToString(), BuildPluginSettings(description, optionItem.Header.ToString(), index == 0).OuterXml);
            }
            e.Handled = true;
        }

        /// <summary>Checks the option of the plug-in that is in force (marked by UpdatePluginSubMenu).</summary>
        private void OnPluginSubMenuItemOpened(object sender, RoutedEventArgs e)
        {
            MenuItem pluginItem = sender as MenuItem;
            if (pluginItem == null)
            {
                return;
            }

            foreach (object obj in pluginItem.Items)
            {
                MenuItem optionItem = obj as MenuItem;
                if (optionItem != null)
                {
                    optionItem.IsChecked = string.Equals(optionItem.Tag as string, "true");
                }
            }
        }

        private MenuItem GetPluginMenuItem(int pluginId)
        {
            string tag = pluginId.ToString();
            for (int index = m_lastBuiltInPluginIndex + 5; index <= m_lastPluginIndex && index < controlContextMenuVW.Items.Count; index++)
            {
                MenuItem item = controlContextMenuVW.Items[index] as MenuItem;
                if (item != null && string.Equals(item.Tag as string, tag))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>A plug-in is off when no option is in force or the option in force is marked off.</summary>
        private bool IsPluginInOffMode(XmlNode settings)
        {
            XmlNode setting = settings == null ? null : settings.SelectSingleNode("descendant-or-self::Setting");
            if (setting == null)
            {
                return true;
            }

            XmlAttribute off = setting.Attributes["off"];
            return off != null && string.Equals(off.Value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Gives the window a fresh execute token for the plug-in while it is loaded.</summary>
        private void RenewToken(int pluginId)
        {
            if (m_pluginTokens == null)
            {
                return;
            }

            if (VPM.VPM_ViewerPluginMngr.GetInstance().IsPluginLoadedInViewer(pluginId))
            {
                m_pluginTokens[pluginId] = new VPM.VPM_PluginExecuteToken();
            }
            else
            {
                m_pluginTokens.Remove(pluginId);
            }
        }

        /// <summary>Ids whose token has expired: the plug-in was unloaded from the Viewer.</summary>
        private Collection<int> GetExpiredTokens()
        {
            Collection<int> expired = new Collection<int>();
            if (m_pluginTokens != null)
            {
                VPM.VPM_ViewerPluginMngr pluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
                foreach (int id in m_pluginTokens.Keys)
                {
                    if (!pluginMngr.IsPluginLoadedInViewer(id))
                    {
                        expired.Add(id);
                    }
                }
            }

            return expired;
        }

        private Collection<VPM.VPM_PluginExecuteToken> GetNotExpiredTokens()
        {
            Collection<VPM.VPM_PluginExecuteToken> tokens = new Collection<VPM.VPM_PluginExecuteToken>();
            if (m_pluginTokens != null)
            {
                VPM.VPM_ViewerPluginMngr pluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
                foreach (var pair in m_pluginTokens)
                {
                    if (pluginMngr.IsPluginLoadedInViewer(pair.Key))
                    {
                        tokens.Add(pair.Value);
                    }
                }
            }

            return tokens;
        }

        /// <summary>
        /// Puts the plug-ins back on their default settings; a plug-in that is no longer loaded loses
        /// its settings and token.
        /// </summary>
        private void ResetPluginSettingsToDefault(Collection<int> pluginIds)
        {
            foreach (int id in pluginIds)
            {
                XmlDocument description = GetPluginDescription(id);
                if (description != null)
                {
                    XmlNode settings = CreateDefaultPluginSettings(description);
                    if (m_PluginSettings.ContainsKey(id))
                    {
                        UpdatePluginSettings(id, settings);
                    }
                    else
                    {
                        m_PluginSettings[id] = settings;
                        m_numOfPluginsEnabled += IsPluginInOffMode(settings) ? 0 : 1;
                    }
                }
                else if (m_PluginSettings.ContainsKey(id))
                {
                    m_numOfPluginsEnabled -= IsPluginInOffMode(m_PluginSettings[id]) ? 0 : 1;
                    m_PluginSettings.Remove(id);
                }
                RenewToken(id);
            }
        }

        /// <summary>The options the plug-in's loader describes, or null when the plug-in has none.</summary>
        private static XmlDocument GetPluginDescription(int pluginId)
        {
            VPM.VPM_FilterPluginLoader loader = VPM.VPM_ViewerPluginMngr.GetInstance().GetViewerPluginLoader(pluginId);
            string text = string.Empty;
            if (loader != null)
            {
                loader.GetSettings(ref text);
            }
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(text);
            return doc.DocumentElement != null && doc.SelectSingleNode("descendant::Setting") != null ? doc : null;
        }

        /// <summary>Settings of the option the plug-in marks (an attribute on its Setting), else the first.</summary>
        private static XmlNode CreateDefaultPluginSettings(XmlDocument description)
        {
            XmlNodeList options = description.SelectNodes("descendant::Setting");
            int chosen = 0;
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].Attributes.Count > 0)
                {
                    chosen = i;
                    break;
                }
            }

            return BuildPluginSettings(description, options[chosen].InnerText.Trim(), chosen == 0);
        }

        private static XmlNode BuildPluginSettings(XmlDocument description, string option, bool isOff)
        {
            bool isGroup = description.SelectSingleNode("descendant::GroupSetting") != null;
            string template = ViewerUIUtilities.BuildPluginTemplate(ViewerUIUtilities.GetRootNodeString(description),
                isGroup ? MultiplePluginSetting : SinglePluginSetting);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(string.Format(template, SecurityElement.Escape(option)));
            if (isOff)
            {
                XmlAttribute off = doc.CreateAttribute("off");
                off.Value = "true";
                doc.SelectSingleNode("descendant::Setting").Attributes.Append(off);
            }

            return doc.DocumentElement;
        }

        #endregion

        #region Playback and PTZ drawing

        /// <summary>
        /// On a redraw of the playback time, the main window's timeline playhead follows this window
        /// when it is the first selected one.
        /// </summary>
        private void NotifyTimeline(bool drawReferenceImage)
        {
            if (!drawReferenceImage || !m_isSelected)
            {
                return;
            }

            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            Collection<VideoWindowFrameworkElement> selected = mainWindow == null || mainWindow.LytUIMngr == null
                ? null : mainWindow.LytUIMngr.GetSelectedVideoWindows();
            if (selected != null && selected.Count > 0 && selected[0] == this)
            {
                mainWindow.LytUIMngr.NotifyVWDataTime(m_curDateTime);
            }
        }

        private static Pen CreatePTZControlPen(double thickness)
        {
            Pen pen = new Pen(new SolidColorBrush(Color.FromRgb(UIConstants.PTZControlModeBrushRed,
                UIConstants.PTZControlModeBrushGreen, UIConstants.PTZControlModeBrushBlue)), thickness);
            pen.Freeze();
            return pen;
        }

        /// <summary>Outlines the area zoom box being dragged.</summary>
        private void DrawAreaZoomRect(double x, double y, double width, double height)
        {
            if (m_visAreaZoomRect != null)
            {
                using (DrawingContext dc = m_visAreaZoomRect.RenderOpen())
                {
                    dc.DrawRectangle(null, CreatePTZControlPen(UIConstants.AreaZoomRectBorderThickness), new Rect(x, y, width, height));
                }
            }
        }

        /// <summary>Draws the drag-to-move arrow from the start point to (x, y).</summary>
        private void DrawDragToMoveArrow(double x, double y)
        {
            if (m_visDragToMoveArrow == null)
            {
                return;
            }

            Point end = new Point(x, y);
            Vector direction = end - m_startDragToMovePoint;
            using (DrawingContext dc = m_visDragToMoveArrow.RenderOpen())
            {
                if (direction.Length >= 1.0)
                {
                    Pen pen = CreatePTZControlPen(2.0);
                    direction.Normalize();
                    Vector back = direction * -10.0;
                    Vector side = new Vector(-direction.Y, direction.X) * 5.0;
                    dc.DrawLine(pen, m_startDragToMovePoint, end);
                    dc.DrawLine(pen, end, end + back + side);
                    dc.DrawLine(pen, end, end + back - side);
                }
            }
        }

        #endregion

        #region Viewer plug-in frames

        /// <summary>Copies of the frames the filter asks for (both when it asks for none in particular) and the mask of them.</summary>
        private static int PrepareDataForPlugin(int dataRequirements, IViewerInterface.VideoFrame originalVideoFrame,
            IViewerInterface.VideoFrame decodedVideoFrame, ref IViewerInterface.VideoFrame[] clonedFrames)
        {
            int filterType = dataRequirements & (PluginNeedsOriginalFrame | PluginNeedsDecodedFrame);
            if (filterType == 0)
            {
                filterType = PluginNeedsDecodedFrame;
            }

            List<IViewerInterface.VideoFrame> frames = new List<IViewerInterface.VideoFrame>();
            if ((filterType & PluginNeedsOriginalFrame) != 0 && originalVideoFrame != null)
            {
                frames.Add(originalVideoFrame.Clone());
            }
            if ((filterType & PluginNeedsDecodedFrame) != 0)
            {
                frames.Add(decodedVideoFrame.Clone());
            }
            clonedFrames = frames.ToArray();
            return filterType;
        }

        /// <summary>
        /// End of ApplyPlugins (on a worker thread): the filtered frame is shown on the UI thread; when
        /// filtering failed the window just takes the next frame.
        /// </summary>
        private void ApplyingPluginsCompleted(IAsyncResult result)
        {
            byte[] data = new byte[0];
            string descriptor = string.Empty;
            BitmapSource image = null;
            try
            {
                if (((ApplyPluginsDelegate)result.AsyncState).EndInvoke(ref data, ref descriptor, result))
                {
                    image = CreateBitmap(data, descriptor);
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Viewer plug-in frame of camera " + m_camId + ": " + e.Message);
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (image != null && !m_isDisposed)
                {
                    m_imgSource = image;
                    RenderImageSource();
                }
                else
                {
                    m_isReadyToProcess = true;
                }
            }));
        }

        /// <summary>A frozen bitmap of frame bytes described as "BGR24;width;height", or of an encoded image.</summary>
        private static BitmapSource CreateBitmap(byte[] data, string descriptor)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            string[] parts = (descriptor ?? string.Empty).Split(';');
            BitmapSource image;
            int width, height;
            if (parts.Length == 3 && parts[0] == "BGR24" && int.TryParse(parts[1], out width) && int.TryParse(parts[2], out height))
            {
                image = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr24, null, data, (width * 24 + 7) / 8);
            }
            else
            {
                image = BitmapDecoder.Create(new MemoryStream(data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
            }
            image.Freeze();
            return image;
        }

        #endregion
    }
}
