// Stand-in for the missing video manager library (VVM), part of VVM_VideoMngr: the stream engine and live video.
// Every stream has a frame timer; on each tick the renderer (FrameRenderer) draws the camera's frame for the stream's
// time and the frame goes to the window's callback. Live streams take the group's present time; the video settings of
// a camera in a main window (format, resolution, frame rate) are kept per window id and shared by its streams.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using StandIn;

namespace VVM
{
    public partial class VVM_VideoMngr
    {
        /// <summary>A camera's video settings in one main window (key: ssgId + camId, window id).</summary>
        private sealed class VideoInfo
        {
            public VideoFormatType Format = VideoFormatType.MJPEG, PrevFormat = VideoFormatType.None;
            public VWResolutionType Resolution = VWResolutionType.USE_DEFAULT;
            public int FrameRate1000;
            public bool? AutoAdjust, Started;
        }

        private sealed class StreamInfo
        {
            public string SsgId, CamId, Key;          // Key: main window id (live) or client id (playback)
            public bool IsLive;
            public VVM_CameraCallback Callback;
            public VideoInfo Info;
            public double Fps;
            public Timer Timer;
            public bool Stopped;
            public int Busy;                          // 1 while a tick runs (a slow tick makes the next one skip)
            public readonly Queue<int> Delivered = new Queue<int>();   // tick counts of delivered frames (last second)
            public BitmapSource LastImage;
            // playback
            public DateTime PositionUtc, LastTickUtc;
            public double Rate;
            public bool Delivering;
            public int StreamId;
        }

        private readonly List<StreamInfo> m_streams = new List<StreamInfo>();
        private readonly Dictionary<string, VideoInfo> m_videoInfo = new Dictionary<string, VideoInfo>();
        private readonly List<H264TwoStateChangedDelegate> m_h264TwoListeners = new List<H264TwoStateChangedDelegate>();
        private readonly HashSet<string> m_pendingSingle = new HashSet<string>();

        private static string InfoKey(string ssgCamId, string mwId) { return ssgCamId + "\n" + (mwId ?? "-1"); }

        private VideoInfo Info(string ssgCamId, string mwId, bool create)
        {
            lock (m_videoInfo)
            {
                VideoInfo i;
                if (!m_videoInfo.TryGetValue(InfoKey(ssgCamId, mwId), out i) && create)
                    m_videoInfo[InfoKey(ssgCamId, mwId)] = i = new VideoInfo();
                return i;
            }
        }

        private StreamInfo[] Streams(Func<StreamInfo, bool> which) { lock (m_streams) return m_streams.Where(which).ToArray(); }

        private StreamInfo[] LiveStreams(string ssgId, string camId) { return Streams(s => s.IsLive && s.SsgId == ssgId && s.CamId == camId); }

        private bool HasLiveStream(string ssgId, string camId) { return LiveStreams(ssgId, camId).Length > 0; }

        private static string CameraName(StandInGroup g, string camId)
        {
            string name = g?.CameraConfig(camId)?.SelectSingleNode("CameraName")?.InnerText;
            return string.IsNullOrEmpty(name) ? camId : name;
        }

        /// <summary>Frames per second of a live stream: as asked (per 1000), within the camera's and the application's limits.</summary>
        private double LiveFps(StreamInfo s)
        {
            double fps = s.Info.FrameRate1000 > 0 ? s.Info.FrameRate1000 / 1000.0 : 10;
            double camMax;
            StandInCamera c = Cam(s.SsgId, s.CamId);
            string max = c == null ? null : c.Capabilities.DocumentElement?.SelectSingleNode("StreamingMaxFrameRate")?.InnerText;
            if (double.TryParse(max, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out camMax) && camMax > 0)
                fps = Math.Min(fps, camMax);
            return Math.Max(0.1, Math.Min(fps, m_liveFrameRateLimit));
        }

        private void StartTimer(StreamInfo s)
        {
            int period = (int)Math.Max(20, 1000 / Math.Max(0.1, s.Fps));
            lock (s)
            {
                if (s.Stopped) return;
                if (s.Timer == null) s.Timer = new Timer(_ => Tick(s), null, 0, period);
                else s.Timer.Change(0, period);
            }
        }

        private void StopStream(StreamInfo s)
        {
            lock (s) { s.Stopped = true; s.Timer?.Dispose(); s.Timer = null; }
            lock (m_streams) m_streams.Remove(s);
            if (s.IsLive && s.Info.Format == VideoFormatType.VF_H264_2) NotifyH264Two();
        }

        private void ApplyLimitsToStreams()
        {
            foreach (StreamInfo s in Streams(x => x.IsLive)) { s.Fps = LiveFps(s); StartTimer(s); }
        }

        /// <summary>Stops every stream of the camera (its object is disconnected).</summary>
        private void StopStreamsOf(string ssgId, string camId)
        {
            foreach (StreamInfo s in Streams(x => x.SsgId == ssgId && x.CamId == camId)) StopStream(s);
        }

        /// <summary>Stops every stream of a callback and drops it from the cameras' clients (the window is gone).</summary>
        internal static void StopAllFor(VVM_CameraCallback cb)
        {
            VVM_VideoMngr m;
            lock (s_lock) m = s_instance;
            if (m == null) return;
            foreach (StreamInfo s in m.Streams(x => x.Callback == cb)) m.StopStream(s);
            foreach (CamObj o in m.AllObjs()) lock (o) o.Callbacks.Remove(cb);
        }

        /// <summary>One frame tick of a stream.</summary>
        private void Tick(StreamInfo s)
        {
            if (Interlocked.Exchange(ref s.Busy, 1) == 1) return;
            try
            {
                lock (s) { if (s.Stopped) return; }
                if (s.IsLive) LiveTick(s); else PlaybackTick(s);
            }
            catch (Exception e)
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Video stream of camera (" + s.SsgId + ", " + s.CamId + ") failed: " + e.Message);
            }
            finally { Interlocked.Exchange(ref s.Busy, 0); }
        }

        private void LiveTick(StreamInfo s)
        {
            CamObj o = Obj(s.SsgId, s.CamId, false);
            if (!Connected(o)) return;
            VideoFormatType format = s.Info.Format;
            if (!HasMemoryFor(format))
            {
                bool jpeg = format == VideoFormatType.MJPEG || format == VideoFormatType.JPEG;
                if (jpeg) s.Callback.JPEGDecoded = false; else s.Callback.HasEnoughMemory = false;
                s.Info.Started = false;
                return;
            }
            s.Callback.JPEGDecoded = true;
            s.Callback.HasEnoughMemory = true;
            if ((s.Info.AutoAdjust ?? m_autoAdjust) && s.Callback.PendingFrames > 0) return;   // the window is behind: skip
            StandInCamera c = o.Camera;
            string caption = "LIVE  " + format + "  " + Math.Round(s.Fps, 1) + " fps" + (c.CanPanTilt || c.CanZoom ? "  P " + Num(c.Pan) + " T " + Num(c.Tilt) + " Z " + Num(c.Zoom) : string.Empty);
            RenderedFrame f = FrameRenderer.Render(CameraName(o.Group, s.CamId), o.Group.UtcNow, caption, FrameRenderer.SizeOf(s.Info.Resolution), true);
            Deliver(s, f);
        }

        private void Deliver(StreamInfo s, RenderedFrame f)
        {
            s.LastImage = f.Image;
            s.Callback.PostFrame(f.Image, f.Original, f.Decoded, f.TimestampUtc, m_bufferThreshold, shown =>
            {
                lock (s.Delivered) s.Delivered.Enqueue(Environment.TickCount);
                if (s.IsLive && shown && s.Info.Started != true)
                {
                    s.Info.Started = true;
                    s.Callback.PostStatus(new StatusData(s.SsgId, s.CamId, StatusType.VideoStarted, State.Started));
                }
            });
        }

        /// <summary>Frames delivered in the last second.</summary>
        private static double MeasuredFps(StreamInfo s)
        {
            lock (s.Delivered)
            {
                while (s.Delivered.Count > 0 && Environment.TickCount - s.Delivered.Peek() > 1000) s.Delivered.Dequeue();
                return s.Delivered.Count;
            }
        }

        private void LogFrameRates()
        {
            foreach (StreamInfo s in Streams(x => true))
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, string.Format("Frame rate of camera ({0}, {1}) [{2}]: {3} fps", s.SsgId, s.CamId, s.IsLive ? "live" : "playback", MeasuredFps(s)));
        }

        #region Live video

        /// <summary>Adds a main window's video settings for every connected camera.</summary>
        public void AddVideoInfoInCamInfo(string mainWindowId)
        {
            foreach (CamObj o in AllObjs().Where(Connected)) Info(o.SsgId + o.CamId, mainWindowId, true);
        }

        public void AddVideoInfoInCamInfo(string ssgId, string camId, string mainWindowId) { Info(ssgId + camId, mainWindowId, true); }

        public void AddVideoInfoInCamInfo(string ssgId, string camId, Collection<string> mainWindowIds)
        {
            foreach (string mw in mainWindowIds ?? new Collection<string>()) Info(ssgId + camId, mw, true);
        }

        /// <summary>Drops a main window's video settings of all cameras.</summary>
        public void RemoveVideoInfoInCamInfo(string mainWindowId)
        {
            string suffix = "\n" + mainWindowId;
            lock (m_videoInfo)
                foreach (string k in m_videoInfo.Keys.Where(k => k.EndsWith(suffix, StringComparison.Ordinal)).ToList()) m_videoInfo.Remove(k);
        }

        /// <summary>Starts live video of a connected camera for a window: frames at fps/1000 per second at the resolution
        /// (a VWResolutionType) go to the callback. False when the camera is not connected.</summary>
        public bool StartLiveVideo(string ssgId, string camId, string mainWindowId, VideoFormatType format, int frameRate1000, int resolution, VVM_CameraCallback callback)
        {
            if (callback == null || !IsConnected(ssgId, camId)) return false;
            VideoInfo info = Info(ssgId + camId, mainWindowId, true);
            if (format != VideoFormatType.None && format != VideoFormatType.USE_DEFAULT) info.Format = format;
            VWResolutionType res = (VWResolutionType)resolution;
            if (Enum.IsDefined(typeof(VWResolutionType), res) && res != VWResolutionType.Unknown) info.Resolution = res;
            info.FrameRate1000 = frameRate1000;
            info.Started = null;
            foreach (StreamInfo old in Streams(x => x.IsLive && x.Callback == callback)) StopStream(old);
            StreamInfo s = new StreamInfo { SsgId = ssgId, CamId = camId, Key = mainWindowId, IsLive = true, Callback = callback, Info = info };
            s.Fps = LiveFps(s);
            lock (m_streams) m_streams.Add(s);
            CamObj o = Obj(ssgId, camId, true);
            lock (o) if (!o.Callbacks.Contains(callback)) o.Callbacks.Add(callback);
            callback.PostStatus(new StatusData(ssgId, camId, StatusType.VideoStarted, State.Connecting));
            PostResolution(ssgId, camId, mainWindowId, info.Resolution, callback);
            StartTimer(s);
            return true;
        }

        private void PostResolution(string ssgId, string camId, string mainWindowId, VWResolutionType res, VVM_CameraCallback only)
        {
            StatusData d = new StatusData(ssgId, camId, StatusType.Resolution, State.CONNECTED) { mainWindowID = mainWindowId };
            d.pathList.Add(new Path("/CCM/Video/Resolution", res));
            foreach (StreamInfo s in Streams(x => x.IsLive && x.SsgId == ssgId && x.CamId == camId && x.Key == mainWindowId && (only == null || x.Callback == only)))
                s.Callback.PostStatus(d);
        }

        public void StopLiveVideo(string ssgId, string camId, string mainWindowId, VVM_CameraCallback callback)
        {
            foreach (StreamInfo s in Streams(x => x.IsLive && x.SsgId == ssgId && x.CamId == camId && x.Key == mainWindowId && x.Callback == callback)) StopStream(s);
        }

        /// <summary>Stops the camera's live video in a main window (all its windows).</summary>
        public void SetLiveVideoToStop(string ssgId, string camId, string mainWindowId)
        {
            foreach (StreamInfo s in Streams(x => x.IsLive && x.SsgId == ssgId && x.CamId == camId && x.Key == mainWindowId)) StopStream(s);
        }

        public void ResetVideoStartedFlag(string ssgId, string camId, string mainWindowId)
        {
            VideoInfo i = Info(ssgId + camId, mainWindowId, false);
            if (i != null) i.Started = null;
        }

        /// <summary>True once frames are shown, false when they cannot be decoded, null while not known yet.</summary>
        public bool? CheckLiveVideoStarted(string ssgId, string camId, string mainWindowId)
        {
            return Info(ssgId + camId, mainWindowId, false)?.Started;
        }

        public VWResolutionType GetResolution(string ssgId, string camId, string mainWindowId)
        {
            return Info(ssgId + camId, mainWindowId, false)?.Resolution ?? VWResolutionType.USE_DEFAULT;
        }

        /// <summary>The camera's resolution in every main window goes back to its default.</summary>
        public void SetCamDefaultResolution(string ssgId, string camId)
        {
            string prefix = ssgId + camId + "\n";
            lock (m_videoInfo)
                foreach (KeyValuePair<string, VideoInfo> p in m_videoInfo.Where(p => p.Key.StartsWith(prefix, StringComparison.Ordinal))) p.Value.Resolution = VWResolutionType.USE_DEFAULT;
        }

        /// <summary>Changes the frame rate (per 1000) and resolution of the camera's live video in a main window.</summary>
        public bool ChangeLiveVideoFrameRateOrResolution(string ssgId, string camId, string mainWindowId, int frameRate1000, int resolution)
        {
            VideoInfo info = Info(ssgId + camId, mainWindowId, false);
            if (info == null || !IsConnected(ssgId, camId)) return false;
            info.FrameRate1000 = frameRate1000;
            VWResolutionType res = (VWResolutionType)resolution;
            if (Enum.IsDefined(typeof(VWResolutionType), res) && res != VWResolutionType.Unknown && res != info.Resolution)
            {
                info.Resolution = res;
                PostResolution(ssgId, camId, mainWindowId, res, null);
            }
            foreach (StreamInfo s in Streams(x => x.Info == info)) { s.Fps = LiveFps(s); StartTimer(s); }
            return true;
        }

        public void SetAutoAdjust(string ssgId, string camId, string mainWindowId, int frameRate1000, int resolution, bool autoAdjust)
        {
            VideoInfo info = Info(ssgId + camId, mainWindowId, true);
            info.AutoAdjust = autoAdjust;
            ChangeLiveVideoFrameRateOrResolution(ssgId, camId, mainWindowId, frameRate1000, resolution);
        }

        /// <summary>Switches the camera's live video in a main window to another format (its streams restart in it).</summary>
        public void SwitchVideoFormat(string ssgId, string camId, string mainWindowId, VideoFormatType format, int frameRate1000, int resolution, VVM_CameraCallback callback)
        {
            VideoInfo info = Info(ssgId + camId, mainWindowId, true);
            info.PrevFormat = info.Format;
            info.Format = format;
            info.Started = null;
            ChangeLiveVideoFrameRateOrResolution(ssgId, camId, mainWindowId, frameRate1000, resolution);
            NotifyH264Two();
        }

        /// <summary>The second H.264 stream of a camera can be used by one window at a time.</summary>
        private void NotifyH264Two()
        {
            bool free = Streams(s => s.IsLive && s.Info.Format == VideoFormatType.VF_H264_2).Length == 0;
            H264TwoStateChangedDelegate[] ls;
            lock (m_h264TwoListeners) ls = m_h264TwoListeners.ToArray();
            foreach (H264TwoStateChangedDelegate l in ls) RunOnDispatcher(() => l(free));
        }

        public void RegisterForH264TwoStateChanged(H264TwoStateChangedDelegate callback) { lock (m_h264TwoListeners) if (callback != null) m_h264TwoListeners.Add(callback); }

        public void UnregisterForH264TwoStateChanged(H264TwoStateChangedDelegate callback) { lock (m_h264TwoListeners) m_h264TwoListeners.Remove(callback); }

        public VideoFormatType GetCameraVideoFormatType(string ssgId, string camId, string mainWindowId)
        {
            return Info(ssgId + camId, mainWindowId, false)?.Format ?? VideoFormatType.MJPEG;
        }

        /// <summary>Sets the format a camera's live video in a main window uses (key: ssgId + camId).</summary>
        public void UpdateVideoFormat(string ssgCamId, string mainWindowId, VideoFormatType format)
        {
            VideoInfo info = Info(ssgCamId, mainWindowId, true);
            if (format == VideoFormatType.None || format == VideoFormatType.USE_DEFAULT || info.Format == format) return;
            info.PrevFormat = info.Format;
            info.Format = format;
            info.Started = null;
        }

        public void StorePrevVideoFormat(string ssgCamId, string mainWindowId)
        {
            VideoInfo info = Info(ssgCamId, mainWindowId, false);
            if (info != null) info.PrevFormat = info.Format;
        }

        /// <summary>The frame sizes the camera offers for MJPEG (from the aspect ratios it lists); null when not connected.</summary>
        public Collection<VideoSize> GetVideoSizeList(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (!Connected(o)) return null;
            Collection<VideoSize> list = new Collection<VideoSize>();
            System.Xml.XmlNodeList ratios;
            lock (o.Camera) ratios = o.Camera.Capabilities.SelectNodes("//VideoFormat[Value='MJPEG']/AspectRatio/Value");
            foreach (System.Xml.XmlNode r in ratios)
            {
                VWResolutionType[] sizes = r.InnerText == "16:9"
                    ? new[] { VWResolutionType.VWResolution_320x180, VWResolutionType.VWResolution_640x360, VWResolutionType.VWResolution_1280x720 }
                    : new[] { VWResolutionType.VWResolution_160x120, VWResolutionType.VR_VWR_320x240, VWResolutionType.VWResolution_640x480, VWResolutionType.VWResolution_1280x960 };
                foreach (VWResolutionType s in sizes) list.Add(new VideoSize(s));
            }
            return list;
        }

        /// <summary>Streams here are held per window callback, not per layout tab, so moving or closing a tab needs no
        /// re-keying; the windows of a closed tab stop their own streams.</summary>
        public void UpdateKeysOfStreams(int tabIndex) { }

        public void UpdateKeysOfStreams(int newTabIndex, int oldTabIndex) { }

        /// <summary>Frames per second now received by the live streams of the cameras (ssgId + camId) in a main window.</summary>
        public double GetTotalFrameRate(Collection<string> ssgCamIds, string mainWindowId)
        {
            if (ssgCamIds == null) return 0;
            return Streams(s => s.IsLive && s.Key == mainWindowId && ssgCamIds.Contains(s.SsgId + s.CamId)).Sum(s => MeasuredFps(s));
        }

        #endregion

        #region Single images

        /// <summary>Sends one current frame of the camera (a thumbnail) to the callback's OnSingleJPEGCallback.</summary>
        public bool GetSingleImage(string ssgId, string camId, VVM_CameraCallback callback)
        {
            if (callback == null || (!IsConnected(ssgId, camId) && !ConnectToCamera(ssgId, camId, null))) return false;
            CamObj o = Obj(ssgId, camId, false);
            lock (m_pendingSingle) m_pendingSingle.Add(Key(ssgId, camId));
            ThreadPool.QueueUserWorkItem(_ =>
            {
                RenderedFrame f = FrameRenderer.Render(CameraName(o.Group, camId), o.Group.UtcNow, "SNAPSHOT", new System.Drawing.Size(320, 240), false);
                lock (m_pendingSingle) if (!m_pendingSingle.Remove(Key(ssgId, camId))) return;
                callback.PostSingleImage(ssgId, camId, f.Image, f.TimestampUtc.ToLocalTime());
            });
            return true;
        }

        /// <summary>The last frame of the camera's live video in a main window ("-1": any window).</summary>
        public bool GetSingleImageFromStream(string ssgId, string camId, string mainWindowId, ref BitmapSource image)
        {
            StreamInfo s = LiveStreams(ssgId, camId).FirstOrDefault(x => x.LastImage != null && (mainWindowId == "-1" || x.Key == mainWindowId));
            if (s == null) return false;
            image = s.LastImage;
            return true;
        }

        /// <summary>Sends the camera's panorama (the whole pan and tilt range in one wide image) to OnSingleJPEGCallback.</summary>
        public void GetPanoramaImage(string ssgId, string camId, VVM_CameraCallback callback)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (callback == null || !Connected(o)) return;
            lock (m_pendingSingle) m_pendingSingle.Add(Key(ssgId, camId));
            ThreadPool.QueueUserWorkItem(_ =>
            {
                RenderedFrame f = FrameRenderer.Render(CameraName(o.Group, camId), o.Group.UtcNow, "PANORAMA", new System.Drawing.Size(1280, 320), false);
                lock (m_pendingSingle) if (!m_pendingSingle.Remove(Key(ssgId, camId))) return;
                callback.PostSingleImage(ssgId, camId, f.Image, f.TimestampUtc.ToLocalTime());
            });
        }

        /// <summary>Drops a single image or panorama of the camera not sent yet.</summary>
        public void RemoveSingleJpegCallback(string ssgId, string camId) { lock (m_pendingSingle) m_pendingSingle.Remove(Key(ssgId, camId)); }

        #endregion
    }
}
