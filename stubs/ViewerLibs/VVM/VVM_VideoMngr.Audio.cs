// Stand-in for the missing video manager library (VVM), part of VVM_VideoMngr: camera audio. There is no sound device
// or camera audio here: listening (live or recorded) and sending from the microphone are stand-ins that move audio at
// 64 kbit/s, as the rate watchers show, when the camera has that audio (Info/AudioInfo/AudioSend: it sends sound,
// AudioReceive: it plays sound). The stand-in microphone is silent, so with silence detection on nothing is sent.
using System;
using System.Linq;
using System.Threading;
using System.Xml;
using StandIn;

namespace VVM
{
    public partial class VVM_VideoMngr
    {
        private const int AudioBitsPer100Ms = 6400;
        private string m_listenKey, m_sendKey;
        private bool m_listenPaused, m_silenceDetection;
        private int m_silenceSensitivity = 50;
        private Action<string, string, AudioResult> m_recvResult, m_sendResult;
        private Timer m_audioTimer;

        /// <summary>Bits received from the camera being listened to.</summary>
        public RateWatcher ListenRateWatcher { get; } = new RateWatcher();

        /// <summary>Bits sent from the microphone to the camera.</summary>
        public RateWatcher SendRateWatcher { get; } = new RateWatcher();

        /// <summary>Receivers of audio outcomes: recv for sending to the camera (microphone), send for what the camera sends
        /// (listening).</summary>
        public void RegisterForAudioSendRecvUpdate(Action<string, string, AudioResult> recv, Action<string, string, AudioResult> send)
        {
            m_recvResult = recv; m_sendResult = send;
        }

        public void UnregisterForAudioSendRecvUpdate(Action<string, string, AudioResult> recv, Action<string, string, AudioResult> send)
        {
            if (m_recvResult == recv) m_recvResult = null;
            if (m_sendResult == send) m_sendResult = null;
        }

        private void Report(Action<string, string, AudioResult> to, string ssgId, string camId, AudioResult r)
        {
            if (to != null) RunOnDispatcher(() => to(ssgId, camId, r));
        }

        private static bool HasAudio(string ssgId, string camId, string part)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return false;
            lock (c) return c.Info.SelectSingleNode("//AudioInfo/" + part) != null;
        }

        /// <summary>Whether the camera answers the audio information command.</summary>
        public bool isGetAudioSendRecvSupported(string ssgId, string camId)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return false;
            lock (c) return c.Info.SelectSingleNode("//AudioInfo") != null;
        }

        /// <summary>Sends a camera command (an XML document); its answer, when the camera has one, is reported to the
        /// camera's windows as changed paths.</summary>
        public void SendCommand(string ssgId, string camId, string command, bool waitForAnswer)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (!Connected(o)) return;
            XmlDocument cmd = new XmlDocument();
            try { cmd.LoadXml(command); } catch (XmlException) { return; }
            XmlDocument answer = o.Camera.NativeDocument(cmd.DocumentElement.LocalName);
            if (answer == null || !waitForAnswer) return;
            StatusData d = new StatusData(ssgId, camId, StatusType.CAM_CONTROL, o.State);
            foreach (XmlNode n in answer.SelectNodes("//*[not(*)]"))
                d.pathList.Add(new Path("/CCM/" + cmd.DocumentElement.LocalName + "/" + n.LocalName, VWResolutionType.Unknown));
            Notify(o, d);
        }

        private void EnsureAudioTimer()
        {
            lock (s_lock) if (m_audioTimer == null) m_audioTimer = new Timer(_ => AudioTick(), null, 100, 100);
        }

        private void AudioTick()
        {
            int now = Environment.TickCount;
            if (m_listenKey != null && !m_listenPaused) ListenRateWatcher.Add(now, AudioBitsPer100Ms);
            // The silent microphone is sent only without silence detection (with it, silence is cut at any sensitivity).
            if (m_sendKey != null && !m_silenceDetection) SendRateWatcher.Add(now, AudioBitsPer100Ms);
        }

        public void StartListenToAudio(string ssgId, string camId, string mainWindowId)
        {
            if (!IsConnected(ssgId, camId) || !HasAudio(ssgId, camId, "AudioSend")) { Report(m_sendResult, ssgId, camId, AudioResult.EConnect); return; }
            m_listenKey = Key(ssgId, camId);
            m_listenPaused = false;
            EnsureAudioTimer();
        }

        public void StopListenToAudio(string ssgId, string camId) { if (m_listenKey == Key(ssgId, camId)) m_listenKey = null; }

        public void PauseListenToAudio() { m_listenPaused = true; }

        public void ResumeListenToAudio() { m_listenPaused = false; }

        public void StartSendAudio(string ssgId, string camId)
        {
            if (!IsConnected(ssgId, camId) || !HasAudio(ssgId, camId, "AudioReceive")) { Report(m_recvResult, ssgId, camId, AudioResult.EConnect); return; }
            m_sendKey = Key(ssgId, camId);
            EnsureAudioTimer();
            Report(m_recvResult, ssgId, camId, AudioResult.SendOk);
        }

        public void StopSendAudio(string ssgId, string camId) { if (m_sendKey == Key(ssgId, camId)) m_sendKey = null; }

        public void SetSilenceDetectionState(bool enabled) { m_silenceDetection = enabled; }

        /// <summary>0 .. 100: how loud sound must be not to count as silence.</summary>
        public void SetSilenceDetectionSensitivity(int sensitivity) { m_silenceSensitivity = Math.Max(0, Math.Min(100, sensitivity)); }

        /// <summary>Listens to the audio recorded with a playback stream, as live listening does, when the camera has a
        /// recording at that time.</summary>
        public void StartPlaybackAudio(string ssgId, string camId, string clientId, DateTime startUtc, double rate, VVM_CameraCallback callback)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g != null && g.GetRecordings(camId).Any(r => r.StartUtc <= startUtc && startUtc <= g.EndOf(r))) StartListenToAudio(ssgId, camId, null);
            else Report(m_sendResult, ssgId, camId, AudioResult.EUnknown);
        }

        /// <summary>Ends the audio of a playback stream.</summary>
        public void StopPlaybackAudio(string ssgId, string camId, string clientId, VVM_CameraCallback callback) { StopListenToAudio(ssgId, camId); }
    }
}
