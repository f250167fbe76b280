// Stand-in for the missing plug-in interface library (IViewerInterface): the frame handed to video plug-ins and the
// information a settings plug-in reports.
using System;

namespace IViewerInterface
{
    /// <summary>One video frame: its bytes and a descriptor of their format (e.g. "BGR24;640;480" or "JPEG").</summary>
    public class VideoFrame
    {
        public VideoFrame(byte[] data, string format) { Data = data; Format = format; }
        public byte[] Data { get; set; }
        public string Format { get; set; }
        public VideoFrame Clone() { return new VideoFrame(Data == null ? null : (byte[])Data.Clone(), Format); }
    }

    /// <summary>What a plug-in reports about itself (GetInfo): the number of areas it works on.</summary>
    public class PluginInfo
    {
        public int AreaCount { get; set; }
    }
}
