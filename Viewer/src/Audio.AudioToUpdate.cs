// Which audio button a status update of the audio panel may rewrite (UpdateAudioUI).
namespace Viewer
{
    public sealed partial class Audio
    {
        /// <summary>listenAndSend: both buttons; listenAndReceive: the listen button only; sendAudio: the microphone button only.</summary>
        public enum AudioToUpdate
        {
            listenAndSend,
            listenAndReceive,
            sendAudio
        }
    }
}
