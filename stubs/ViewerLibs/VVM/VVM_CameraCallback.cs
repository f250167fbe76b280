// Stand-in for the missing video manager library (VVM): the callback object a window hands to the video manager.
// Everything the manager reports for the window (status, stream messages, frames) is posted to the window's Dispatcher.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IViewerInterface;

namespace VVM
{
    public class VVM_CameraCallback : IDisposable
    {
        private readonly List<OnStatusCallback> m_videoStatus = new List<OnStatusCallback>();
        private int m_pendingFrames;

        public VVM_CameraCallback(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
            JPEGDecoded = true;
            HasEnoughMemory = true;
        }

        public Dispatcher Dispatcher { get; private set; }
        public ImageUpdateDelegate OnImageUpdate { get; set; }
        public OnStatusCallback OnStatusCallback { get; set; }
        public OnStreamStatusCallback OnStreamCallback { get; set; }
        public OnSingleJPEGCallback OnSingleJPEGCallback { get; set; }
        public OnNotifyVideoWindowCallback OnNotifyVideoWindowCallback { get; set; }
        public OnBlankVideoImageCallback OnBlankVideoImageCallback { get; set; }
        public OnServerIsBusyCallback OnServerIsBusyCallback { get; set; }
        /// <summary>Id of the window's current playback stream; messages of other ids are stale.</summary>
        public int InternalStreamId { get; set; }
        /// <summary>Set by the window when it waits for a new playback stream to start.</summary>
        public bool ExpectingPlayStart { get; set; }
        /// <summary>Set when a playback request found nothing recorded and was sent on to another time (RedirectTime, local).</summary>
        public bool IsRedirectReceived { get; set; }
        public DateTime RedirectTime { get; set; }
        /// <summary>False when a JPEG frame could not be decoded (the memory limits were exceeded).</summary>
        public bool JPEGDecoded { get; internal set; }
        /// <summary>False when a decoder could not be started for lack of memory.</summary>
        public bool HasEnoughMemory { get; internal set; }
        internal IAVSynchronizable AVSyncTarget { get; private set; }
        public bool IsDisposed { get; private set; }

        public void RegisterForAVSync(IAVSynchronizable target) { AVSyncTarget = target; }
        public void UnRegisterForAVSync() { AVSyncTarget = null; }

        /// <summary>Adds a receiver of the video status (VideoStarted) reports.</summary>
        public void RegisterForVideoStatus(OnStatusCallback callback)
        {
            lock (m_videoStatus) if (callback != null && !m_videoStatus.Contains(callback)) m_videoStatus.Add(callback);
        }

        /// <summary>Stops the delivery of this window's playback frames (the stream stays open, paused).</summary>
        public void StopPlaybackThread() { VVM_VideoMngr.StopPlaybackDelivery(this); }

        public void Dispose()
        {
            IsDisposed = true;
            VVM_VideoMngr.StopAllFor(this);
            lock (m_videoStatus) m_videoStatus.Clear();
            OnImageUpdate = null; OnStatusCallback = null; OnStreamCallback = null; OnSingleJPEGCallback = null;
            OnNotifyVideoWindowCallback = null; OnBlankVideoImageCallback = null; OnServerIsBusyCallback = null;
            AVSyncTarget = null;
        }

        internal int PendingFrames { get { return m_pendingFrames; } }

        internal void Post(Action action)
        {
            if (IsDisposed) return;
            Dispatcher d = Dispatcher;
            if (d == null || d.CheckAccess()) action();
            else d.BeginInvoke(DispatcherPriority.Normal, action);
        }

        internal void PostStatus(StatusData data)
        {
            Post(() =>
            {
                if (data.Type == StatusType.VideoStarted)
                {
                    OnStatusCallback[] list;
                    lock (m_videoStatus) list = m_videoStatus.ToArray();
                    foreach (OnStatusCallback cb in list) cb(data);
                    if (Array.IndexOf(list, OnStatusCallback) < 0) OnStatusCallback?.Invoke(data);
                }
                else
                    OnStatusCallback?.Invoke(data);
            });
        }

        internal void PostStream(StreamData data) { Post(() => OnStreamCallback?.Invoke(data)); }

        /// <summary>Hands a frame to the window; frames beyond the buffer limit that the window has not taken yet are dropped.</summary>
        internal bool PostFrame(BitmapSource image, VideoFrame original, VideoFrame decoded, DateTime timestampUtc, int bufferLimit, Action<bool> delivered)
        {
            if (System.Threading.Interlocked.Increment(ref m_pendingFrames) > Math.Max(1, bufferLimit))
            {
                System.Threading.Interlocked.Decrement(ref m_pendingFrames);
                return false;
            }
            Post(() =>
            {
                System.Threading.Interlocked.Decrement(ref m_pendingFrames);
                ImageUpdateDelegate cb = OnImageUpdate;
                cb?.Invoke(image, original, decoded, timestampUtc);
                delivered?.Invoke(cb != null);
            });
            return true;
        }

        internal void PostSingleImage(string ssgId, string camId, ImageSource image, DateTime time)
        {
            Post(() => OnSingleJPEGCallback?.Invoke(ssgId, camId, image, time));
        }
    }
}
