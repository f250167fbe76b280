// Stand-in for the decoder/renderer behind the missing video manager library (VVM): no camera stream can be decoded
// here, so each frame is drawn: the camera's name, the frame's time, the mode and a marker that moves with time.
// It yields the WPF image the callbacks carry (a frozen Bgr24 BitmapSource) and the frame bytes for plug-ins.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using IViewerInterface;

namespace VVM
{
    internal sealed class RenderedFrame
    {
        public BitmapSource Image;
        public VideoFrame Original;   // the "encoded" frame: JPEG bytes
        public VideoFrame Decoded;    // the decoded frame: BGR24 rows, Format "BGR24;width;height"
        public DateTime TimestampUtc;
    }

    internal static class FrameRenderer
    {
        /// <summary>The frame size of a resolution (the default, 640x480, for the values that name no size).</summary>
        public static System.Drawing.Size SizeOf(VWResolutionType res)
        {
            switch (res)
            {
                case VWResolutionType.VWResolution_160x120: return new System.Drawing.Size(160, 120);
                case VWResolutionType.SQCIF: return new System.Drawing.Size(128, 96);
                case VWResolutionType.RESOLUTION_CIF: return new System.Drawing.Size(352, 288);
                case VWResolutionType.VR_VWR_320x240: case VWResolutionType.VWResolution320: case VWResolutionType.Low: return new System.Drawing.Size(320, 240);
                case VWResolutionType.VWResolution_320x180: return new System.Drawing.Size(320, 180);
                case VWResolutionType.Res480x270: return new System.Drawing.Size(480, 270);
                case VWResolutionType.VWResolution_640x360: return new System.Drawing.Size(640, 360);
                case VWResolutionType.Res960x540: return new System.Drawing.Size(960, 540);
                case VWResolutionType.VWResolution_1280x720: return new System.Drawing.Size(1280, 720);
                case VWResolutionType.VWResolution_1280x960: case VWResolutionType.HIGH: return new System.Drawing.Size(1280, 960);
                case VWResolutionType.Res1920x1080: case VWResolutionType.VeryHigh: case VWResolutionType.Top: case VWResolutionType.VW_MAX: return new System.Drawing.Size(1920, 1080);
                default: return new System.Drawing.Size(640, 480);
            }
        }

        /// <summary>Draws one frame of a camera at a time (UTC); caption is the mode line (e.g. "LIVE", "PLAYBACK x2").</summary>
        public static RenderedFrame Render(string cameraName, DateTime timeUtc, string caption, System.Drawing.Size size, bool withJpeg)
        {
            int w = Math.Max(16, size.Width), h = Math.Max(16, size.Height);
            using (Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    int hue = (cameraName ?? string.Empty).GetHashCode() & 0x3F;
                    g.Clear(Color.FromArgb(20 + hue, 30, 60 + hue));
                    DateTime local = timeUtc.ToLocalTime();
                    // A marker crossing the frame once a minute shows that time moves (and which way).
                    float x = (float)((local.Second * 1000 + local.Millisecond) / 60000.0 * (w - h / 8));
                    g.FillRectangle(Brushes.DarkOrange, x, h * 0.8f, h / 8f, h / 8f);
                    using (Font big = new Font(FontFamily.GenericSansSerif, Math.Max(6f, h / 14f), System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel))
                    using (Font small = new Font(FontFamily.GenericSansSerif, Math.Max(5f, h / 22f), GraphicsUnit.Pixel))
                    {
                        g.DrawString(cameraName ?? string.Empty, big, Brushes.White, h / 20f, h / 20f);
                        g.DrawString(local.ToString("yyyy-MM-dd HH:mm:ss.fff"), big, Brushes.Yellow, h / 20f, h / 20f + big.Height * 1.3f);
                        g.DrawString(caption ?? string.Empty, small, Brushes.LightGray, h / 20f, h / 20f + big.Height * 2.6f);
                    }
                }
                BitmapData bits = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                int stride = bits.Stride;
                byte[] raw = new byte[stride * h];
                System.Runtime.InteropServices.Marshal.Copy(bits.Scan0, raw, 0, raw.Length);
                bmp.UnlockBits(bits);
                BitmapSource image = BitmapSource.Create(w, h, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null, raw, stride);
                image.Freeze();
                RenderedFrame f = new RenderedFrame { Image = image, TimestampUtc = timeUtc, Decoded = new VideoFrame(raw, "BGR24;" + w + ";" + h) };
                f.Original = withJpeg ? new VideoFrame(ToJpeg(bmp), "JPEG") : f.Decoded;
                return f;
            }
        }

        public static byte[] ToJpeg(Bitmap bmp)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }
}
