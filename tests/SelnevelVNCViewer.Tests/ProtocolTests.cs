// Protocol tests: the viewer's VNCClient (and ClientConnector, VitZlib, Utility under it) against the stand-in
// device (stubs/DeviceStandIn), started in-process on a free loopback port.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Selnevel.VNCViewer;
using Xunit;

namespace SelnevelVNCViewer.Tests
{
    public class ProtocolTests : IDisposable
    {
        StandInDevice device;
        readonly List<VNCClient> clients = new List<VNCClient>();

        void StartDevice(DeviceOptions options)
        {
            options.Port = 0;
            device = new StandInDevice(options);
            device.Start();
        }

        VNCClient Connect()
        {
            // ClientConnector's BackgroundWorker reports to the current SynchronizationContext; under xunit's
            // context the test would then wait for the receive worker, which ends only at Close.
            SynchronizationContext.SetSynchronizationContext(null);
            VNCClient c = new VNCClient
            {
                ReceiveBufferSize = Utility.DEFAULT_RECEIVE_BUFFER_SIZE,
                ReceiveWaitTime = Utility.DEFAULT_RECEIVE_WAIT_TIME,
                ReceiveTimeout = 5000
            };
            clients.Add(c);
            Assert.True(c.TryConnect("127.0.0.1", device.Port));
            return c;
        }

        static FramebufferData NextFrame(VNCClient c)
        {
            Task<FramebufferData> t = Task.Run(() => c.DequeueImage());
            Assert.True(t.Wait(5000), "no frame");
            return t.Result;
        }

        static Color PixelAt(VNCClient c, FramebufferData f, int x, int y)
        {
            Bitmap b = new Bitmap(c.ServerInfo.frameBufferWidth, c.ServerInfo.frameBufferHeight, PixelFormat.Format32bppArgb);
            Utility.OverDrawBitmap(ref b, f.ImageBuffer, f.ImageRect, c.ServerInfo.pixelFomat);
            return Color.FromArgb(255, b.GetPixel(x, y));
        }

        public void Dispose()
        {
            foreach (VNCClient c in clients) c.Close();
            device?.Stop();
        }

        [Fact]
        public void HandshakeWithoutPassword()
        {
            StartDevice(new DeviceOptions { Name = "unit device" });
            VNCClient c = Connect();
            Assert.False(c.IsRequiredPassword());
            c.ExchangeInitInfo("off");
            Assert.Equal(VNCClient.ConnectionStatus.AfterHandShake, c.Status);
            Assert.Equal(320, c.ServerInfo.frameBufferWidth);
            Assert.Equal(240, c.ServerInfo.frameBufferHeight);
            Assert.Equal("unit device", c.ServerInfo.name);
            Assert.True(device.WaitForLog("recv version CRO 003.003\\n", 2000));
            Assert.True(device.WaitForLog("recv ClientInit shared=0", 2000));
        }

        [Theory]
        [InlineData("NUM_1,OK", true, true)]
        [InlineData("NUM_0", false, false)]
        public void HardKeyWordSetsKeysSfpAndDrag(string keys, bool sfp, bool drag)
        {
            StartDevice(new DeviceOptions { Keys = DeviceOptions.ParseKeys(keys), Sfp = sfp, Drag = drag });
            VNCClient c = Connect();
            c.IsRequiredPassword();
            Assert.Throws<InvalidOperationException>(() => c.IsSFPDevice);
            c.ExchangeInitInfo("off");
            Assert.Equal(keys != "NUM_0", c.TestButton(HardKeyBit.NUM_1));
            Assert.Equal(keys == "NUM_0", c.TestButton(HardKeyBit.NUM_0));
            Assert.False(c.TestButton(HardKeyBit.NUM_2));
            Assert.Equal(sfp, c.IsSFPDevice);
            Assert.Equal(drag, c.DragEventFlag);
        }

        [Fact]
        public void RawAndZlibFramesShowTheSamePicture()
        {
            StartDevice(new DeviceOptions());
            VNCClient raw = Connect();
            raw.IsRequiredPassword();
            raw.ExchangeInitInfo("off");
            FramebufferData rawFrame = NextFrame(raw);

            VNCClient zlib = Connect();
            zlib.IsRequiredPassword();
            zlib.ExchangeInitInfoWithEncoding(2, 6, 0, "off");
            FramebufferData zlibFrame = NextFrame(zlib);

            Assert.True(device.WaitForLog("recv SetEncodings count=2 [6, 0] -> Zlib", 2000));
            Assert.True(device.WaitForLog("Zlib,", 2000));
            Assert.Equal(new Rectangle(0, 0, 320, 240), zlibFrame.ImageRect);
            Assert.Equal(device.Pixels(rawFrame.ImageRect), rawFrame.ImageBuffer);
            Assert.Equal(rawFrame.ImageBuffer, zlibFrame.ImageBuffer);
            // The red and blue bars along the bottom come out red and blue.
            Assert.Equal(Color.Red.ToArgb(), PixelAt(zlib, zlibFrame, 10, 235).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), PixelAt(zlib, zlibFrame, 200, 235).ToArgb());
        }
    }
}
