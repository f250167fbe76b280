// Protocol tests: the viewer's VNCClient against the stand-in device (stubs/DeviceStandIn), started in-process on a
// free loopback port.
using System;
using System.Threading;
using DeviceStandIn;
using Selnevel.VNCViewer;
using Xunit;

namespace SelnevelVNCViewer.Tests
{
    [Collection("Forms")]   // one at a time with the form tests: Mono's GDI+ aborts when threads draw text at once
    public class ProtocolTests : IDisposable
    {
        StandInDevice device;
        VNCClient client;

        public void Dispose()
        {
            client?.Close();
            device?.Stop();
        }

        void Connect(DeviceOptions options)
        {
            device = new StandInDevice(options);
            device.Start();
            // ClientConnector's BackgroundWorker reports to the current SynchronizationContext; under xunit's
            // context the test would then wait for the receive worker, which ends only at Close.
            SynchronizationContext.SetSynchronizationContext(null);
            client = new VNCClient { ReceiveBufferSize = Utility.DEFAULT_RECEIVE_BUFFER_SIZE, ReceiveWaitTime = Utility.DEFAULT_RECEIVE_WAIT_TIME, ReceiveTimeout = 5000 };
            Assert.True(client.TryConnect("127.0.0.1", device.Port));
            client.IsRequiredPassword();
        }

        [Fact]
        public void HardKeyWordSetsKeysSfpAndDrag()
        {
            Connect(new DeviceOptions { Port = 0, Keys = DeviceOptions.ParseKeys("NUM_1,OK"), Sfp = true, Drag = true });
            Assert.Throws<InvalidOperationException>(() => client.IsSFPDevice);
            client.ExchangeInitInfo("off");
            Assert.True(client.TestButton(HardKeyBit.NUM_1));
            Assert.False(client.TestButton(HardKeyBit.NUM_0));
            Assert.True(client.IsSFPDevice);
            Assert.True(client.DragEventFlag);
        }

        [Fact]
        public void ReceiveEndsWhenTheDeviceCloses()
        {
            Connect(new DeviceOptions { Port = 0 });
            client.ExchangeInitInfo("off");
            Assert.True(device.WaitForLog("sent FramebufferUpdate", 5000));
            device.Stop();
            // The receive worker sets this event as it ends: the end of the stream must end it, not spin.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            object connector = typeof(VNCClient).GetField("connector", flags).GetValue(client);
            Assert.True(((ManualResetEvent)connector.GetType().GetField("threadWaitingEvent", flags).GetValue(connector)).WaitOne(3000));
        }
    }
}
