// Stand-in for the missing video manager library (VVM): its enums, delegates and data records, as the Viewer uses them.
// The streams themselves come from the in-process stand-in storage server group (StandIn/), see VVM_VideoMngr.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IViewerInterface;

namespace VVM
{
    /// <summary>Playback speed; the value is the signed rate (0 = paused). None and STOP mean "not playing".</summary>
    public enum PlaybackRate
    {
        PlaybackRate_Neg10 = -10, PlaybackRate_Neg5 = -5, PlaybackRate_Neg2 = -2, PlaybackRate_Neg1 = -1, PlaybackRate_0 = 0,
        Normal = 1, PlaybackRate_2 = 2, PlaybackRate_5 = 5, PlaybackRate_10 = 10, None = -100, STOP = -101
    }

    /// <summary>The first five in the order of the video window's Video Format submenu (the Viewer reads item i for value i).</summary>
    public enum VideoFormatType { MJPEG, MPEG4, H264, VF_H264_2, DigitalPTZ, None, JPEG, Panoramic, MainStream, USE_DEFAULT, WhiteBalance }

    public enum VWResolutionType
    {
        Unknown, USE_DEFAULT, VWResolution_160x120, VR_VWR_320x240, VWResolution_640x480, VWResolution_1280x960, VWResolution_320x180,
        VWResolution_640x360, VWResolution_1280x720, Res480x270, Res960x540, Res1920x1080, SQCIF, RESOLUTION_CIF, VGA, VWResolution320,
        Low, Medium, HIGH, VeryHigh, Top, VW_MAX, VWA_NORMAL, StretchToFill, CustomResolution
    }

    public enum State { Disconnected, Connecting, CONNECTED, CONTROL, Live, Started, FAILED_TO_CONNECT_TO_CAMERA, DataConnectionError, Disabled, CAMERA_SERVER_DISABLED, UNLICENSED }

    public enum StatusType { Connection, CAM_STATE, CAM_CONTROL, CAM_CONTROL_AUTHORITY, CameraTypeStatus, VideoStarted, Resolution, LostConnection, MODEL_MISMATCH, SearchResponse, DATABASE }

    public enum ExtraInfoType { CAM_CONTROL, CAM_CONTROL_FAILED, ModelKnown, Permission, WaitingCameraControl }

    public enum ErrorType { NONE, ERROR_TYPE_OTHER }

    public enum StreamMessageType { Connected, NewProgram, Transitional, TimestampOnly, NoSearchResults, Disconnected }

    /// <summary>What a playback stream carries: recorded video, or (VideoMode) the camera's present video.</summary>
    public enum StreamMode { PlaybackMode, VideoMode }

    public delegate void OnStatusCallback(StatusData data);
    public delegate void OnStreamStatusCallback(StreamData data);
    public delegate void ImageUpdateDelegate(BitmapSource image, VideoFrame original, VideoFrame decoded, DateTime timestamp);
    public delegate void OnSingleJPEGCallback(string ssgId, string camId, ImageSource image, DateTime captureTime);
    public delegate void OnNotifyVideoWindowCallback(int count);
    public delegate void OnBlankVideoImageCallback(bool isOpaque);
    public delegate void OnServerIsBusyCallback();
    public delegate void OnDisplayMessageToVWCallback(string message);
    public delegate void OnCameraOperatedByAnotherClientCallback(bool isNightMode);
    public delegate void OnPresetTourCommandCallback(bool isCommandEnd);
    public delegate void ResumeStreamDelegate();
    public delegate void H264TwoStateChangedDelegate(bool state);
    public delegate void PlaybackResultMultiDelegate(Collection<PlayStreamResult> failed, object requestKey);
    public delegate void TimeSpanDelegate(TimeSpan extracted);
    public delegate void ShowProgressDelegate();
    public delegate void ShowErrorMessageDelegate();

    /// <summary>Implemented by a video window that plays audio with video (its A/V sync parameters).</summary>
    public interface IAVSynchronizable
    {
        double GetAVSyncSpeed();
        int GetAVSyncGap();
        int GetAVSyncInterval();
        void SyncAVPlayback(int avTimeDiff);
        void AdjustPlaybackRate(double playRate);
    }

    /// <summary>A changed value of a camera (its path, e.g. /CCM/Control/Pan) or a resolution.</summary>
    public class Path
    {
        public Path(string name, VWResolutionType value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public VWResolutionType Value { get; private set; }
    }

    public class ExtraInfo
    {
        public ExtraInfo(ExtraInfoType type, bool state) { Type = type; State = state; }
        public ExtraInfoType Type { get; private set; }
        public bool State { get; private set; }
    }

    /// <summary>What a camera status callback reports.</summary>
    public class StatusData
    {
        public StatusData(string ssgId, string camId, StatusType type, State state)
        {
            SsgId = ssgId; CamId = camId; Type = type; State = state;
            Extra = new Collection<ExtraInfo>(); pathList = new Collection<Path>();
        }
        public string SsgId { get; private set; }
        public string CamId { get; private set; }
        public StatusType Type { get; private set; }
        public State State { get; private set; }
        public Collection<ExtraInfo> Extra { get; private set; }
        public Collection<Path> pathList { get; private set; }
        public string mainWindowID { get; set; }
    }

    /// <summary>What a playback stream reports besides its frames. TimeStamp is local time.</summary>
    public class StreamData
    {
        public StreamData(StreamMessageType type, DateTime timeStamp, int streamId)
        {
            MessageType = type; TimeStamp = timeStamp; InternalStreamId = streamId;
        }
        public StreamMessageType MessageType { get; private set; }
        public DateTime TimeStamp { get; set; }
        public VideoFormatType VideoFormat { get; set; }
        public SSC.SSC_ConnectionErrorType Error { get; set; }
        public bool ApplyTimeUpdate { get; set; }
        public int InternalStreamId { get; private set; }
        public StreamMode StreamMode { get; set; }
    }

    public class ZoomSettings
    {
        public double CurrentZoom { get; internal set; }
        public double ZoomLimitMin { get; internal set; }
        public double ZoomLimitMax { get; internal set; }
        public double ZoomRestMin { get; internal set; }
        public double ZoomRestMax { get; internal set; }
        public bool DigitalZoom { get; internal set; }
        public double DigitalZoomBoundary { get; internal set; }
        public bool SmartDigitalZoom { get; internal set; }
        public double SmartDigitalZoomBoundary { get; internal set; }
    }

    public class PresetInfo
    {
        public string PresetID { get; internal set; }
        public string EngName { get; internal set; }
        public string JapName { get; internal set; }
        public double Pan { get; internal set; }
        public double Tilt { get; internal set; }
        public double Zoom { get; internal set; }
    }

    /// <summary>One stop of a preset tour.</summary>
    public class PresetData
    {
        public string PresetId { get; set; }
        public string PresetName { get; set; }
        public int PresetIndex { get; set; }
        public int PanTiltSpeed { get; set; }
        public int ZoomSpeed { get; set; }
        public int PauseDuration { get; set; }
    }

    public class VideoSize
    {
        public VideoSize(VWResolutionType id) { VideoSizeID = id; }
        public VWResolutionType VideoSizeID { get; private set; }
    }

    /// <summary>The outcome of an audio connection.</summary>
    public class AudioResult
    {
        private readonly string m_name;
        private AudioResult(string name) { m_name = name; }
        public static readonly AudioResult SendOk = new AudioResult("SendOk"), EConnect = new AudioResult("EConnect"),
            EConnectLost = new AudioResult("EConnectLost"), EOpus = new AudioResult("EOpus"), EUnknown = new AudioResult("EUnknown");
        public override string ToString() { return m_name; }
    }

    /// <summary>Bits moved by an audio stream, as a rate over the last second.</summary>
    public class RateWatcher
    {
        private readonly Queue<KeyValuePair<int, int>> m_samples = new Queue<KeyValuePair<int, int>>();

        public void Add(int tickCount, int bits) { lock (m_samples) m_samples.Enqueue(new KeyValuePair<int, int>(tickCount, bits)); }

        /// <summary>Bits per second over the second before tickCount.</summary>
        public double GetBitRate(int tickCount)
        {
            lock (m_samples)
            {
                while (m_samples.Count > 0 && tickCount - m_samples.Peek().Key > 1000)
                    m_samples.Dequeue();
                double bits = 0;
                foreach (KeyValuePair<int, int> s in m_samples) bits += s.Value;
                return bits;
            }
        }
    }

    public class PlayStreamResult
    {
        public PlayStreamResult(string clientId) { ClientId = clientId; }
        public string ClientId { get; private set; }
    }

    /// <summary>One stream of a multi-window playback request.</summary>
    public class PlaybackParam
    {
        public PlaybackParam(string ssgId, string camId, string clientId, VVM_CameraCallback callback)
        {
            SsgId = ssgId; CamId = camId; ClientId = clientId; Callback = callback;
        }
        public string SsgId { get; private set; }
        public string CamId { get; private set; }
        public string ClientId { get; private set; }
        public VVM_CameraCallback Callback { get; private set; }
    }

    /// <summary>Where a playback stream stood when its data connection failed (kept by the window to resume it).</summary>
    public struct ResumeStreamInfo
    {
        public string SsgId { get; set; }
        public DateTime StartDate { get; set; }
        public PlaybackRate PlaybackRate { get; set; }
        public bool isDataConErrorReceived { get; set; }
    }

    /// <summary>A playback request sent with SendAsyncPlaybackRequest; Completed gets (result, RequestKey).</summary>
    public abstract class PlaybackRequest
    {
        protected PlaybackRequest(object requestKey, object syncObject, string ssgId, string camId, string clientId, DateTime timeUtc, VVM_CameraCallback callback, Action<bool, object> completed)
        {
            RequestKey = requestKey; SyncObject = syncObject; SsgId = ssgId; CamId = camId; ClientId = clientId;
            TimeUtc = timeUtc; Callback = callback; Completed = completed;
        }
        public object RequestKey { get; private set; }
        public object SyncObject { get; private set; }
        public string SsgId { get; private set; }
        public string CamId { get; private set; }
        public string ClientId { get; private set; }
        public DateTime TimeUtc { get; private set; }
        public VVM_CameraCallback Callback { get; private set; }
        public Action<bool, object> Completed { get; private set; }
    }

    public class StartPlaybackRequest : PlaybackRequest
    {
        public StartPlaybackRequest(object requestKey, object syncObject, string ssgId, string camId, string clientId, DateTime startUtc, int rate, VVM_CameraCallback callback, Action<bool, object> completed)
            : base(requestKey, syncObject, ssgId, camId, clientId, startUtc, callback, completed) { Rate = rate; }
        public int Rate { get; private set; }
    }

    public class PausePlaybackRequest : PlaybackRequest
    {
        public PausePlaybackRequest(object requestKey, object syncObject, string ssgId, string camId, string clientId, DateTime pauseUtc, Action<bool, object> completed)
            : base(requestKey, syncObject, ssgId, camId, clientId, pauseUtc, null, completed) { }
    }

    public class GetNextFrameRequest : PlaybackRequest
    {
        public GetNextFrameRequest(object requestKey, object syncObject, string ssgId, string camId, string clientId, DateTime fromUtc, VVM_CameraCallback callback, Action<bool, object> completed)
            : base(requestKey, syncObject, ssgId, camId, clientId, fromUtc, callback, completed) { }
    }

    public class GetPreviousFrameRequest : PlaybackRequest
    {
        public GetPreviousFrameRequest(object requestKey, object syncObject, string ssgId, string camId, string clientId, DateTime fromUtc, VVM_CameraCallback callback, Action<bool, object> completed)
            : base(requestKey, syncObject, ssgId, camId, clientId, fromUtc, callback, completed) { }
    }

    /// <summary>Synchronised playback of several windows; the failed streams are reported in Results.</summary>
    public class StartPlaybackRequestMultiple
    {
        public StartPlaybackRequestMultiple(object requestKey, object layout, Collection<PlaybackParam> streams, DateTime startUtc, double rate,
            PlaybackResultMultiDelegate completed, ref Collection<PlayStreamResult> results)
        {
            RequestKey = requestKey; Streams = streams; StartUtc = startUtc; Rate = rate; Completed = completed;
            Results = results ?? (results = new Collection<PlayStreamResult>());
        }
        public object RequestKey { get; private set; }
        public Collection<PlaybackParam> Streams { get; private set; }
        public DateTime StartUtc { get; private set; }
        public double Rate { get; private set; }
        public PlaybackResultMultiDelegate Completed { get; private set; }
        public Collection<PlayStreamResult> Results { get; private set; }
    }

    /// <summary>The original and decoded frame last kept for a plug-in.</summary>
    public class VVM_ImageBufferElement
    {
        public VideoFrame OriginalImage { get; set; }
        public VideoFrame DecodedImage { get; set; }
    }

    /// <summary>An exported file's entry: its id and status (a ViewerAPI.MovFileStatus of the Viewer).</summary>
    public class MovFileInfo
    {
        public MovFileInfo(int movId, Enum status) { MovId = movId; Status = status; }
        public int MovId { get; private set; }
        public Enum Status { get; private set; }
    }

    /// <summary>The list of recent video exports (shared by the export windows and the remote API).</summary>
    public static class ExtractVideoManager
    {
        public static readonly int MaxMovList = 10;
        public static LinkedList<MovFileInfo> MovFileList { get; } = new LinkedList<MovFileInfo>();
        public static LinkedListNode<MovFileInfo> MovFileListNode { get; set; }
        public static MovFileInfo MovFileInvo { get; set; }
        public static int LastMovId { get; set; }
        public static bool DisplayMessage { get; set; }
    }
}
