// Stand-in for the missing video manager library (VVM), part of VVM_VideoMngr: playback of recorded video and its
// export. What a camera recorded comes from the stand-in group (StandIn/VvmPart.cs). A playback stream reports
// Connected, NewProgram, then a frame and a Transitional message per frame of its time, which moves at its rate; pause,
// rate, frame steps and a new start change that. A gap is skipped; at the end of the recordings the stream reports
// that there is no more video (TimestampOnly with ApplyTimeUpdate) and stops delivering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using StandIn;

namespace VVM
{
    public partial class VVM_VideoMngr
    {
        private readonly List<ResumeStreamDelegate> m_resumeCallbacks = new List<ResumeStreamDelegate>();
        private int m_ssStatusClients;
        private Dispatcher m_progressDispatcher;
        private TimeSpanDelegate m_progress;
        private RoutedEventHandler m_extractFinished;
        private ShowProgressDelegate m_showProgress;
        private volatile bool m_abortExtract, m_cancelExtract;
        private int m_extracting;

        #region Requests

        public void SendAsyncPlaybackRequest(StartPlaybackRequest r)
        {
            ThreadPool.QueueUserWorkItem(_ => r.Completed?.Invoke(StartPlayback(r.SsgId, r.CamId, r.ClientId, r.Callback, r.TimeUtc, r.Rate), r.RequestKey));
        }

        public void SendAsyncPlaybackRequest(StartPlaybackRequestMultiple r)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (PlaybackParam p in r.Streams)
                    if (!StartPlayback(p.SsgId, p.CamId, p.ClientId, p.Callback, r.StartUtc, r.Rate))
                        r.Results.Add(new PlayStreamResult(p.ClientId));
                r.Completed?.Invoke(r.Results, r.RequestKey);
            });
        }

        public void SendAsyncPlaybackRequest(PausePlaybackRequest r)
        {
            ThreadPool.QueueUserWorkItem(_ => r.Completed?.Invoke(PausePlayback(r.SsgId, r.CamId, r.ClientId, r.TimeUtc), r.RequestKey));
        }

        public void SendAsyncPlaybackRequest(GetNextFrameRequest r)
        {
            ThreadPool.QueueUserWorkItem(_ => r.Completed?.Invoke(StepFrame(r.SsgId, r.CamId, r.ClientId, r.Callback, r.TimeUtc, 1), r.RequestKey));
        }

        public void SendAsyncPlaybackRequest(GetPreviousFrameRequest r)
        {
            ThreadPool.QueueUserWorkItem(_ => r.Completed?.Invoke(StepFrame(r.SsgId, r.CamId, r.ClientId, r.Callback, r.TimeUtc, -1), r.RequestKey));
        }

        #endregion

        private StreamInfo PlaybackStream(string ssgId, string camId, string clientId)
        {
            return Streams(s => !s.IsLive && s.SsgId == ssgId && s.CamId == camId && s.Key == clientId).FirstOrDefault();
        }

        private static StreamData Message(StreamInfo s, StreamMessageType type, DateTime utc)
        {
            return new StreamData(type, utc.ToLocalTime(), s.StreamId) { VideoFormat = VideoFormatType.MJPEG, StreamMode = StreamMode.PlaybackMode, Error = SSC.SSC_ConnectionErrorType.SSC_ERROR_NONE };
        }

        /// <summary>The recording at a time, or the one playback at the rate's direction reaches next (null: none).</summary>
        private static StandInRecording RecordingFor(StandInGroup g, string camId, ref DateTime utc, double rate)
        {
            List<StandInRecording> recs = g.GetRecordings(camId);
            DateTime t = utc;
            StandInRecording at = recs.FirstOrDefault(r => r.StartUtc <= t && t <= g.EndOf(r));
            if (at != null) return at;
            StandInRecording next = rate >= 0 ? recs.FirstOrDefault(r => r.StartUtc > t) : recs.LastOrDefault(r => g.EndOf(r) < t);
            if (next != null) utc = rate >= 0 ? next.StartUtc : g.EndOf(next);
            return next;
        }

        /// <summary>Opens a playback stream of the camera at a time and rate (0: paused on that frame).</summary>
        private bool StartPlayback(string ssgId, string camId, string clientId, VVM_CameraCallback cb, DateTime startUtc, double rate)
        {
            if (cb == null) return false;
            if (Math.Abs(rate) > 10) rate = 0;   // None, STOP: not playing
            StandInGroup g = StandInServer.FindById(ssgId);
            StreamInfo old = PlaybackStream(ssgId, camId, clientId);
            if (old != null) StopStream(old);
            StreamInfo s = new StreamInfo { SsgId = ssgId, CamId = camId, Key = clientId, Callback = cb, PositionUtc = startUtc.ToUniversalTime(), Rate = rate, StreamId = cb.InternalStreamId };
            if (g == null || !g.IsOnline || !g.IsConnected || g.CameraConfig(camId) == null)
            {
                StreamData err = Message(s, StreamMessageType.Disconnected, s.PositionUtc);
                err.Error = SSC.SSC_ConnectionErrorType.SSC_UNABLE_TO_OPEN_CONNECTION;
                cb.PostStream(err);
                return false;
            }
            if (m_ssStatusClients > 0 && ServerBusy(g))
            {
                cb.Post(() => cb.OnServerIsBusyCallback?.Invoke());
                return false;
            }
            lock (m_streams) m_streams.Add(s);
            cb.ExpectingPlayStart = false;
            cb.PostStream(Message(s, StreamMessageType.Connected, s.PositionUtc));
            DateTime pos = s.PositionUtc;
            StandInRecording rec = RecordingFor(g, camId, ref pos, rate);
            if (rec == null)
            {
                // Nothing recorded from that time on: the window is sent on to the present (live).
                cb.IsRedirectReceived = rate >= 0;
                cb.RedirectTime = DateTime.Now;
                cb.PostStream(Message(s, StreamMessageType.NoSearchResults, s.PositionUtc));
                return true;
            }
            if (pos != s.PositionUtc) { cb.IsRedirectReceived = true; cb.RedirectTime = pos.ToLocalTime(); }
            s.PositionUtc = pos;
            cb.PostStream(Message(s, StreamMessageType.NewProgram, pos));
            s.Fps = Math.Min(rec.Fps * Math.Max(1, Math.Abs(rate)), m_liveFrameRateLimit);
            s.LastTickUtc = DateTime.UtcNow;
            s.Delivering = rate != 0;
            if (s.Delivering) StartTimer(s); else DeliverPlaybackFrame(s, g);
            return true;
        }

        /// <summary>A storage server of the group reports a CPU load of 90 % or more.</summary>
        private static bool ServerBusy(StandInGroup g)
        {
            foreach (System.Xml.XmlNode n in g.Configuration?.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject/StorageServerStatusObject/CPUUsage") ?? (System.Xml.XmlNodeList)new System.Xml.XmlDocument().ChildNodes)
            {
                int cpu;
                if (int.TryParse(n.InnerText, out cpu) && cpu >= 90) return true;
            }
            return false;
        }

        private void PlaybackTick(StreamInfo s)
        {
            StandInGroup g = StandInServer.FindById(s.SsgId);
            DateTime now = DateTime.UtcNow, pos;
            lock (s)
            {
                if (!s.Delivering || g == null) return;
                s.PositionUtc = s.PositionUtc.AddTicks((long)((now - s.LastTickUtc).Ticks * s.Rate));
                s.LastTickUtc = now;
                pos = s.PositionUtc;
            }
            if (pos > g.UtcNow) pos = g.UtcNow;
            StandInRecording rec = RecordingFor(g, s.CamId, ref pos, s.Rate);
            lock (s)
            {
                if (rec != null && rec.Open && s.Rate > 0 && pos >= g.UtcNow.AddSeconds(-1))
                {
                    // Played up to the present: the stream turns into the camera's live video.
                    s.Delivering = false;
                    StreamData live = Message(s, StreamMessageType.NewProgram, g.UtcNow);
                    live.StreamMode = StreamMode.VideoMode;
                    s.Callback.PostStream(live);
                    return;
                }
                if (rec == null)
                {
                    // The end (or, backwards, the start) of the recordings: no more video.
                    s.Delivering = false;
                    StreamData end = Message(s, StreamMessageType.TimestampOnly, s.PositionUtc);
                    end.ApplyTimeUpdate = true;
                    s.Callback.PostStream(end);
                    return;
                }
                s.PositionUtc = pos;
            }
            DeliverPlaybackFrame(s, g);
        }

        private void DeliverPlaybackFrame(StreamInfo s, StandInGroup g)
        {
            DateTime pos = s.PositionUtc;
            string caption = "PLAYBACK " + (s.Rate == 0 ? "paused" : "x" + s.Rate);
            RenderedFrame f = FrameRenderer.Render(CameraName(g, s.CamId), pos, caption, new System.Drawing.Size(640, 480), true);
            Deliver(s, f);
            s.Callback.PostStream(Message(s, StreamMessageType.Transitional, pos));
        }

        /// <summary>Pauses a playback stream at a time (its frame of that time is shown).</summary>
        public void PausePlaybackVideo(string ssgId, string camId, string clientId, DateTime pauseUtc) { PausePlayback(ssgId, camId, clientId, pauseUtc); }

        private bool PausePlayback(string ssgId, string camId, string clientId, DateTime pauseUtc)
        {
            StreamInfo s = PlaybackStream(ssgId, camId, clientId);
            StandInGroup g = StandInServer.FindById(ssgId);
            if (s == null || g == null) return false;
            lock (s) { s.Delivering = false; s.Rate = 0; s.PositionUtc = pauseUtc.ToUniversalTime(); s.StreamId = s.Callback.InternalStreamId; }
            DateTime pos = s.PositionUtc;
            if (RecordingFor(g, camId, ref pos, 1) != null && pos == s.PositionUtc)
            {
                RenderedFrame f = FrameRenderer.Render(CameraName(g, camId), pos, "PLAYBACK paused", new System.Drawing.Size(640, 480), true);
                Deliver(s, f);
            }
            return true;
        }

        /// <summary>Shows the next (1) or previous (-1) recorded frame after a time; the stream stays paused.</summary>
        private bool StepFrame(string ssgId, string camId, string clientId, VVM_CameraCallback cb, DateTime fromUtc, int direction)
        {
            StreamInfo s = PlaybackStream(ssgId, camId, clientId);
            StandInGroup g = StandInServer.FindById(ssgId);
            if (s == null && !StartPlayback(ssgId, camId, clientId, cb, fromUtc, 0)) return false;
            s = s ?? PlaybackStream(ssgId, camId, clientId);
            if (s == null || g == null) return false;
            DateTime pos = fromUtc.ToUniversalTime();
            StandInRecording rec = RecordingFor(g, camId, ref pos, direction);
            if (rec == null) return false;
            DateTime stepped = pos.AddSeconds(direction / rec.Fps);
            DateTime check = stepped;
            if (RecordingFor(g, camId, ref check, direction) == null) return false;
            lock (s) { s.Delivering = false; s.Rate = 0; s.PositionUtc = check; s.StreamId = s.Callback.InternalStreamId; }
            DeliverPlaybackFrame(s, g);
            return true;
        }

        /// <summary>Stops delivering the callback's playback frames (the stream stays, paused where it is).</summary>
        internal static void StopPlaybackDelivery(VVM_CameraCallback cb)
        {
            VVM_VideoMngr m;
            lock (s_lock) m = s_instance;
            if (m == null) return;
            foreach (StreamInfo s in m.Streams(x => !x.IsLive && x.Callback == cb)) lock (s) s.Delivering = false;
        }

        /// <summary>Closes the window's playback stream; true when there was one.</summary>
        public bool StopPlaybackVideo(string ssgId, string camId, string clientId, VVM_CameraCallback callback)
        {
            StreamInfo[] found = Streams(s => !s.IsLive && s.SsgId == ssgId && s.CamId == camId && s.Key == clientId && (callback == null || s.Callback == callback));
            foreach (StreamInfo s in found) StopStream(s);
            StopPlaybackAudio(ssgId, camId, clientId, callback);
            return found.Length > 0;
        }

        public void RemoveStream(string ssgId, string camId, string clientId) { StopPlaybackVideo(ssgId, camId, clientId, null); }

        /// <summary>Changes the rate of a running playback stream (e.g. 0.5 or 2 for A/V sync, 1 to end it).</summary>
        public bool SetPlaybackRate(string ssgId, string camId, string clientId, double rate)
        {
            StreamInfo s = PlaybackStream(ssgId, camId, clientId);
            if (s == null) return false;
            lock (s)
            {
                s.PositionUtc = s.PositionUtc.AddTicks((long)((DateTime.UtcNow - s.LastTickUtc).Ticks * (s.Delivering ? s.Rate : 0)));
                s.LastTickUtc = DateTime.UtcNow;
                s.Rate = rate;
            }
            return true;
        }

        /// <summary>While registered, a playback start first checks the storage servers' load (a busy group refuses it).</summary>
        public void RegisterForSsStatusUpdates() { Interlocked.Increment(ref m_ssStatusClients); }

        public void UnregisterForSsStatusUpdates() { if (Interlocked.Decrement(ref m_ssStatusClients) < 0) m_ssStatusClients = 0; }

        public void RegisterForResumeStreamCallback(ResumeStreamDelegate callback) { lock (m_resumeCallbacks) if (callback != null) m_resumeCallbacks.Add(callback); }

        public void UnregisterForResumeStreamCallback(ResumeStreamDelegate callback) { lock (m_resumeCallbacks) m_resumeCallbacks.Remove(callback); }

        /// <summary>The data connection of a group is lost: its playback streams report the error, its live streams end.</summary>
        private void FailStreamsOf(string ssgId, string camId)
        {
            foreach (StreamInfo s in Streams(x => x.SsgId == ssgId && x.CamId == camId))
            {
                StopStream(s);
                if (s.IsLive) { s.Callback.Post(() => s.Callback.OnBlankVideoImageCallback?.Invoke(true)); continue; }
                StreamData err = Message(s, StreamMessageType.Disconnected, s.PositionUtc);
                err.Error = SSC.SSC_ConnectionErrorType.SSC_UNABLE_TO_OPEN_CONNECTION;
                s.Callback.PostStream(err);
            }
        }

        /// <summary>The data connection is back: the windows resume their playback.</summary>
        private void OnGroupConnected(StandInGroup g)
        {
            ResumeStreamDelegate[] list;
            lock (m_resumeCallbacks) list = m_resumeCallbacks.ToArray();
            foreach (ResumeStreamDelegate r in list) RunOnDispatcher(() => r());
        }

        #region Export

        /// <summary>The receivers of the next export's progress (on their dispatcher): the extracted span, the end (sender
        /// not a Button: success) and the start of the progress display; all null to detach. Errors are reported through
        /// the export's result, which the callers turn into their error display themselves.</summary>
        public void SetProgressCallbackData(Dispatcher dispatcher, TimeSpanDelegate progress, RoutedEventHandler finished, ShowProgressDelegate showProgress, ShowErrorMessageDelegate error)
        {
            m_progressDispatcher = dispatcher; m_progress = progress; m_extractFinished = finished; m_showProgress = showProgress;
        }

        private void OnProgressDispatcher(Action a)
        {
            Dispatcher d = m_progressDispatcher ?? Dispatcher;
            if (d == null) a(); else d.BeginInvoke(DispatcherPriority.Normal, a);
        }

        /// <summary>Writes the recorded video of a camera between two times to a QuickTime movie (Motion JPEG), reporting
        /// progress. Null when nothing was recorded in the range; an error when the group cannot be reached, another export
        /// runs (Error_BusyServer) or the export is aborted (not when cancelled). The movie has no audio.</summary>
        public VCM.VCM_ProtocolError? PlaybackExtractRecordedVideo(string ssgId, string camId, DateTime start, DateTime end, string fileFullPath, bool willGetAudio)
        {
            // The progress display (modal) goes up without the export waiting for it to close; its entry in the export
            // list is made (the empty call queued behind it has run) before any outcome is reported.
            ShowProgressDelegate show = m_showProgress;
            if (show != null)
            {
                Dispatcher pd = m_progressDispatcher ?? Dispatcher;
                if (pd == null || pd.CheckAccess()) show(); else { pd.BeginInvoke(show); pd.Invoke(() => { }, DispatcherPriority.Normal); }
            }
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null || !g.IsOnline || !g.IsConnected) return VCM.VCM_ProtocolError.PROTOCOL_COULD_NOT_CONNECT;
            if (Interlocked.Exchange(ref m_extracting, 1) == 1) return VCM.VCM_ProtocolError.Error_BusyServer;
            try
            {
                m_abortExtract = m_cancelExtract = false;
                DateTime startUtc = start.ToUniversalTime(), endUtc = end.ToUniversalTime();
                List<StandInRecording> recs = g.GetRecordings(camId).Where(r => r.StartUtc < endUtc && g.EndOf(r) > startUtc).ToList();
                if (recs.Count == 0 || endUtc <= startUtc) return null;
                List<DateTime> times = new List<DateTime>();
                foreach (StandInRecording r in recs)
                    for (DateTime t = r.StartUtc < startUtc ? startUtc : r.StartUtc, e = g.EndOf(r) < endUtc ? g.EndOf(r) : endUtc; t <= e; t = t.AddSeconds(1 / r.Fps))
                        times.Add(t);
                string name = CameraName(g, camId);
                double fps = Math.Max(1, recs.Max(r => r.Fps));
                bool done = MovWriter.Write(fileFullPath, times.Count, fps, 640, 480, i =>
                {
                    if (m_abortExtract) return null;
                    if (i % 10 == 0)
                    {
                        TimeSpanDelegate p = m_progress;
                        TimeSpan span = times[i] - startUtc;
                        if (p != null) OnProgressDispatcher(() => p(span));
                    }
                    return FrameRenderer.Render(name, times[i], "RECORDED", new System.Drawing.Size(640, 480), true).Original.Data;
                });
                if (!done || m_cancelExtract)
                {
                    try { File.Delete(fileFullPath); } catch (IOException) { }
                    // Cancelled by closing its window (ExtractVideoClose): the window is gone, so nothing more is reported.
                    return m_cancelExtract ? VCM.VCM_ProtocolError.VCM_NO_ERROR : VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_OPERATION_CANCELLED;
                }
                TimeSpanDelegate last = m_progress;
                RoutedEventHandler finished = m_extractFinished;
                OnProgressDispatcher(() => { last?.Invoke(endUtc - startUtc); finished?.Invoke(this, new RoutedEventArgs()); });
                return VCM.VCM_ProtocolError.VCM_NO_ERROR;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Video export to " + fileFullPath + " failed: " + e.Message);
                return VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_OPERATION_CANCELLED;
            }
            finally { Interlocked.Exchange(ref m_extracting, 0); }
        }

        /// <summary>The export window closed; when it closed before the end (cancel), the export stops and its file goes.</summary>
        public void ExtractVideoClose(string fileFullPath, bool cancelled)
        {
            if (cancelled && m_extracting == 1) m_abortExtract = m_cancelExtract = true;
        }

        public void AbortOngoingExtractOperation() { if (m_extracting == 1) m_abortExtract = true; }

        /// <summary>A QuickTime movie of JPEG frames at a constant rate: ftyp, mdat (the frames), moov (one video track).</summary>
        private static class MovWriter
        {
            /// <summary>False when frame() returned null (aborted).</summary>
            public static bool Write(string path, int count, double fps, int width, int height, Func<int, byte[]> frame)
            {
                const int timescale = 1000;
                int delta = (int)Math.Round(timescale / fps);
                List<int> sizes = new List<int>(), offsets = new List<int>();
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    Box(w, "ftyp", b => { b.Write(Encoding.ASCII.GetBytes("qt  ")); Be(b, 0); b.Write(Encoding.ASCII.GetBytes("qt  ")); });
                    long mdat = fs.Position;
                    Be(w, 0); w.Write(Encoding.ASCII.GetBytes("mdat"));
                    for (int i = 0; i < count; i++)
                    {
                        byte[] jpeg = frame(i);
                        if (jpeg == null) return false;
                        offsets.Add((int)fs.Position);
                        sizes.Add(jpeg.Length);
                        w.Write(jpeg);
                    }
                    long endOfMdat = fs.Position;
                    fs.Position = mdat; Be(w, (int)(endOfMdat - mdat)); fs.Position = endOfMdat;
                    int duration = delta * count;
                    Box(w, "moov", moov =>
                    {
                        Box(moov, "mvhd", b => { Be(b, 0); Be(b, 0); Be(b, 0); Be(b, timescale); Be(b, duration); Be(b, 0x10000); Be16(b, 0x100); b.Write(new byte[10]); Matrix(b); b.Write(new byte[24]); Be(b, 2); });
                        Box(moov, "trak", trak =>
                        {
                            Box(trak, "tkhd", b => { Be(b, 0xF); Be(b, 0); Be(b, 0); Be(b, 1); Be(b, 0); Be(b, duration); b.Write(new byte[8]); Be16(b, 0); Be16(b, 0); Be16(b, 0); Be16(b, 0); Matrix(b); Be(b, width << 16); Be(b, height << 16); });
                            Box(trak, "mdia", mdia =>
                            {
                                Box(mdia, "mdhd", b => { Be(b, 0); Be(b, 0); Be(b, 0); Be(b, timescale); Be(b, duration); Be16(b, 0); Be16(b, 0); });
                                Box(mdia, "hdlr", b => { Be(b, 0); b.Write(Encoding.ASCII.GetBytes("mhlrvide")); b.Write(new byte[12]); b.Write((byte)0); });
                                Box(mdia, "minf", minf =>
                                {
                                    Box(minf, "vmhd", b => { Be(b, 1); Be16(b, 0x40); b.Write(new byte[6]); });
                                    Box(minf, "hdlr", b => { Be(b, 0); b.Write(Encoding.ASCII.GetBytes("dhlralis")); b.Write(new byte[12]); b.Write((byte)0); });
                                    Box(minf, "dinf", dinf => Box(dinf, "dref", b => { Be(b, 0); Be(b, 1); Box(b, "alis", a => Be(a, 1)); }));
                                    Box(minf, "stbl", stbl =>
                                    {
                                        Box(stbl, "stsd", b =>
                                        {
                                            Be(b, 0); Be(b, 1);
                                            Box(b, "jpeg", e =>
                                            {
                                                e.Write(new byte[6]); Be16(e, 1); Be16(e, 0); Be16(e, 0); e.Write(Encoding.ASCII.GetBytes("appl"));
                                                Be(e, 0); Be(e, 512); Be16(e, width); Be16(e, height); Be(e, 72 << 16); Be(e, 72 << 16); Be(e, 0); Be16(e, 1);
                                                byte[] compressor = new byte[32]; byte[] cname = Encoding.ASCII.GetBytes("Photo - JPEG"); compressor[0] = (byte)cname.Length; Array.Copy(cname, 0, compressor, 1, cname.Length); e.Write(compressor);
                                                Be16(e, 24); Be16(e, 0xFFFF);
                                            });
                                        });
                                        Box(stbl, "stts", b => { Be(b, 0); Be(b, 1); Be(b, count); Be(b, delta); });
                                        Box(stbl, "stsc", b => { Be(b, 0); Be(b, 1); Be(b, 1); Be(b, 1); Be(b, 1); });
                                        Box(stbl, "stsz", b => { Be(b, 0); Be(b, 0); Be(b, count); foreach (int s in sizes) Be(b, s); });
                                        Box(stbl, "stco", b => { Be(b, 0); Be(b, count); foreach (int o in offsets) Be(b, o); });
                                    });
                                });
                            });
                        });
                    });
                }
                return true;
            }

            private static void Box(BinaryWriter w, string type, Action<BinaryWriter> body)
            {
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter b = new BinaryWriter(ms))
                {
                    body(b);
                    b.Flush();
                    w.Flush();
                    Be(w, (int)ms.Length + 8);
                    w.Write(Encoding.ASCII.GetBytes(type));
                    w.Flush();
                    ms.WriteTo(w.BaseStream);
                }
            }

            private static void Matrix(BinaryWriter b) { foreach (int v in new[] { 0x10000, 0, 0, 0, 0x10000, 0, 0, 0, 0x40000000 }) Be(b, v); }

            private static void Be(BinaryWriter w, int v) { w.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }

            private static void Be16(BinaryWriter w, int v) { w.Write(new[] { (byte)(v >> 8), (byte)v }); }
        }

        #endregion
    }
}
