// Job tests: the viewer's forms (ConnectForm, MainForm and its menus, the hard-key panel, DiscoveryForm, AboutForm)
// driven through their own code against the stand-in device, in-process on a free loopback port. Needs a display
// (Xvfb). Private handlers are reached by reflection, the way a click would reach them; the lost-connection test runs
// Program itself in a child process (ProgramHost).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using Selnevel.VNCViewer;
using Selnevel.VNCViewer.HardKey;
using Selnevel.VNCViewer.HardKey.KeyBase;
using Selnevel.VNCViewer.Properties;
using Xunit;

namespace SelnevelVNCViewer.Tests
{
    /// <summary>Helpers of the form tests: stand-in devices, a message pump, reflection.</summary>
    public abstract class FormsTests : IDisposable
    {
        /// <summary>
        /// Covers public and non-public instance members, so Call, the buttonCatalog lookup and
        /// ProgramHost's message-box field read can reach private handlers and fields.
        /// </summary>
        protected internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Every device started by Start is kept here so Dispose stops all of them; device holds
        /// only the latest one, which Seen and Connect use.
        /// </summary>
        protected readonly List<StandInDevice> devices = new List<StandInDevice>();
        protected StandInDevice device;
        protected MainForm main;

        /// <summary>
        /// The caller's options object is changed in place. Connect reads the port back from
        /// device.Port, not from the options.
        /// </summary>
        protected StandInDevice Start(DeviceOptions options, int port = 0)
        {
            options.Port = port;
            device = new StandInDevice(options);
            device.Start();
            devices.Add(device);
            return device;
        }

        /// <summary>
        /// Polls done every 10 ms and runs Application.DoEvents in between, so the forms' queued
        /// messages are handled on the test thread while it waits. It stops at the first true or
        /// after ms milliseconds (5000 by default), then returns done() once more, so a condition
        /// that turns true at the deadline still counts.
        /// </summary>
        internal static bool Pump(Func<bool> done, int ms = 5000)
        {
            for (int t = Environment.TickCount; !done() && Environment.TickCount - t < ms; Thread.Sleep(10))
                Application.DoEvents();
            return done();
        }

        /// <summary>
        /// Matches substrings of any device log line, so "mask=0 x=40 y=50" also matches a longer
        /// PointerEvent line.
        /// </summary>
        protected bool Seen(string text) { return Pump(() => device.Log.Any(l => l.Contains(text))); }

        /// <summary>
        /// Looks the method up by name only. An overloaded name throws AmbiguousMatchException, and
        /// an unknown name leaves a null method, so the Invoke call throws. Exceptions from the
        /// handler arrive wrapped in TargetInvocationException.
        /// </summary>
        protected static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        /// <summary>
        /// Searches all descendants and takes the first match. No match gives
        /// IndexOutOfRangeException.
        /// </summary>
        protected internal static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

        /// <summary>
        /// Looks only one level below the top-level menus, not in deeper submenus; First throws if
        /// no item has the name.
        /// </summary>
        protected ToolStripItem Menu(string name)
        {
            return main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Name == name);
        }

        protected VNCClient Connect(ConnectForm form, out int code)
        {
            return form.Connect("127.0.0.1", device.Port, out code);
        }

        protected MainForm OpenMain(DeviceOptions options = null)
        {
            Start(options ?? new DeviceOptions());
            int code;
            VNCClient client = Connect(new ConnectForm(), out code);
            // The flag is static, so without this reset a value left by an earlier test in the
            // same process would carry into this window.
            MainForm.IsCompletedShowImageWorker = false;
            main = new MainForm(ref client, "127.0.0.1");
            main.Show();
            // Each test that opens the window therefore starts only after the device has sent its
            // first frame.
            Assert.True(Seen("sent FramebufferUpdate"));
            return main;
        }

        /// <summary>
        /// The window is closed and pumped until disposed before the devices stop, so its closing
        /// code still runs against a live connection.
        /// </summary>
        public void Dispose()
        {
            if (main != null && !main.IsDisposed)
            {
                main.Close();
                Pump(() => main.IsDisposed);
            }
            foreach (StandInDevice d in devices) d.Stop();
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another. These tests share
    /// Application.OpenForms, static MainForm state and Logging.
    /// </summary>
    [Collection("Forms")]
    public class FormsJobTests : FormsTests
    {

        [Fact]
        public void ConnectRunsTheHandshake()
        {
            Start(new DeviceOptions());
            int code;
            VNCClient client = Connect(new ConnectForm(), out code);
            // A code of 0 is read as success; after the handshake the client asks for an
            // incremental update.
            Assert.Equal(0, code);
            Assert.Equal(VNCClient.ConnectionStatus.AfterHandShake, client.Status);
            Assert.True(Seen("recv FramebufferUpdateRequest incremental=1"));
            client.Close();
        }

        [Fact]
        public void ViewShowsTheDeviceScreen()
        {
            // Pump waits for the first frame to be painted; the later pixel check and the size
            // check need no wait. Without the SFP option, the box is exactly 320x240.
            PictureBox box = Find<PictureBox>(OpenMain(), "pictureBoxImage");
            // The stand-in's bottom bars are red, green, blue, white.
            Assert.True(Pump(() => ((Bitmap)box.Image).GetPixel(10, 235).ToArgb() == Color.Red.ToArgb()));
            Assert.Equal(((Bitmap)box.Image).GetPixel(200, 235).ToArgb(), Color.Blue.ToArgb());
            Assert.Equal(new Size(320, 240), box.Size);
        }

        [Fact]
        public void MouseClickSendsPressAndRelease()
        {
            // The handler is called with a null sender; one click gives a press (mask=1) and then
            // a release (mask=0) at the same point.
            Call(OpenMain(), "PictureBoxImage_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 40, 50, 0));
            Assert.True(Seen("PointerEvent mask=1 x=40 y=50"));
            Assert.True(Seen("PointerEvent mask=0 x=40 y=50"));
        }

        [Fact]
        public void KeysAreSent()
        {
            // Up goes through the hard-key dispatcher, and the letter goes through KeyPress and
            // then KeyUp; the expected codes are those the device logs for Up and 'a'.
            OpenMain().HardKeyOperationDispatcher(new PreviewKeyDownEventArgs(Keys.Up));
            Call(main, "MainForm_KeyPress", null, new KeyPressEventArgs('a'));
            Call(main, "MainForm_KeyUp", null, new KeyEventArgs(Keys.A));
            Assert.True(Seen("down key=0xFF52"));
            Assert.True(Seen("down key=0x0061"));
            Assert.True(Seen("up key=0x0061"));
        }

        [Fact]
        public void HardKeySendsItsCode()
        {
            HardKeyForm panel = OpenMain().OwnedForms.OfType<HardKeyForm>().Single();
            // The panel keeps its buttons in a private dictionary keyed by HardKeyID, read here by
            // reflection.
            var catalog = (Dictionary<HardKeyID, HardKeyButtonDesc>)typeof(HardKeyForm).GetField("buttonCatalog", Any).GetValue(panel);
            HardKeyButtonDesc one = catalog[HardKeyID.KEYID_HK_1];
            Assert.True(one.Box.Visible);
            // OnMouseDown and OnMouseUp are called on the button's picture box directly; the image
            // flips to PressedImage and back to NormalImage.
            Call(one.Box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Same(one.PressedImage, one.Box.Image);
            Call(one.Box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Same(one.NormalImage, one.Box.Image);
            Assert.True(Seen("down key=0x0031"));
            Assert.True(Seen("up key=0x0031"));
        }

        [Fact]
        public void InterlaceShowsTheScreenLineByLine()
        {
            // Logging is sent to a temporary file at DEBUG level, so the "(interlace)" line can be
            // checked afterwards.
            string log = System.IO.Path.GetTempFileName();
            Logging.Init(log);
            Logging.Level = Logging.LogLevel.DEBUG;
            try
            {
                PictureBox box = Find<PictureBox>(OpenMain(), "pictureBoxImage");
                // Interlace is turned on through its menu item, and then a click at (40,120) makes
                // the device draw there.
                Menu("interlaceToolStripMenuItem").PerformClick();
                Call(main, "PictureBoxImage_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 40, 120, 0));
                // The device marks the click in yellow; the update arrives in lines and reaches the picture.
                Assert.True(Pump(() => ((Bitmap)box.Image).GetPixel(40, 120).ToArgb() == Color.Yellow.ToArgb()));
                // The bottom bar is still red, so the rest of the frame survives the line-by-line
                // update.
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)box.Image).GetPixel(10, 235).ToArgb());
            }
            finally { Logging.Dispose(); }
            // Logging has been disposed in the finally block before the file is read, even when an
            // assertion above failed.
            string text = System.IO.File.ReadAllText(log);
            System.IO.File.Delete(log);
            Assert.Contains("(interlace)", text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]   // SFP: the picture box is twice the frame size, the request is not
        public void RefreshAsksForTheWholeScreen(bool sfp)
        {
            OpenMain(new DeviceOptions { Sfp = sfp });
            Menu("refreshToolStripMenuItem").PerformClick();
            // The request covers the full 320x240 frame in both cases, even when the picture box
            // is larger.
            Assert.True(Seen("incremental=0 x=0 y=0 w=320 h=240"));
        }

        [Fact]
        public void AboutShowsVersionAndCopyright()
        {
            OpenMain();
            string texts = null;
            // The timer ticks on the UI thread every 100 ms. It finds the AboutForm, joins the
            // Text of its top-level controls with "|" and closes it. If no AboutForm shows up,
            // texts stays null and the assertions fail.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                AboutForm about = Application.OpenForms.OfType<AboutForm>().FirstOrDefault();
                if (about == null) return;
                timer.Stop();
                texts = string.Join("|", about.Controls.Cast<Control>().Select(c => c.Text));
                about.Close();
            };
            timer.Start();
            Menu("aboutToolStripMenuItem").PerformClick();
            Assert.Contains(Resources.PRODUCT_VERSION, texts);
            Assert.Contains(Resources.PRODUCT_COPYRIGHT, texts);
        }

        [Fact]
        public void ExitClosesWindowAndConnection()
        {
            HardKeyForm panel = OpenMain().OwnedForms.OfType<HardKeyForm>().Single();
            Menu("exitToolStripMenuItem").PerformClick();
            Assert.True(Pump(() => main.IsDisposed));
            // The panel is owned by the main window and is disposed with it.
            Assert.True(panel.IsDisposed);
            Assert.True(Seen("disconnected"));
        }

        [Fact]
        public void ControlPanelHidesAndShowsTheHardKeyPanel()
        {
            HardKeyForm panel = OpenMain().OwnedForms.OfType<HardKeyForm>().Single();
            // Each click toggles the panel, so two clicks return it to visible.
            Menu("controlPanelToolStripMenuItem").PerformClick();
            Assert.False(panel.Visible);
            Menu("controlPanelToolStripMenuItem").PerformClick();
            Assert.True(panel.Visible);
        }

        [Fact]
        public void DragSendsPressMoveAndRelease()
        {
            PictureBox box = Find<PictureBox>(OpenMain(new DeviceOptions { Drag = true }), "pictureBoxImage");
            Call(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 40, 50, 0));
            // The move carries the left button, so it is sent as a drag with mask=1.
            Call(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, 70, 0));
            Call(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 60, 70, 0));
            Call(box, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 60, 70, 0));
            Assert.True(Seen("PointerEvent mask=0 x=60 y=70"));
            // This waits 300 ms to be sure no fourth PointerEvent arrives: the trailing
            // OnMouseClick must add nothing after a drag.
            Assert.False(Pump(() => device.Log.Count(l => l.Contains("PointerEvent")) > 3, 300));
            // The text before "mask=" is cut off, so only button state and position are compared,
            // in log order.
            Assert.Equal(new[] { "mask=1 x=40 y=50", "mask=1 x=60 y=70", "mask=0 x=60 y=70" },
                device.Log.Where(l => l.Contains("PointerEvent")).Select(l => l.Substring(l.IndexOf("mask="))));
        }

        [Fact]
        public void DiscoveryListsTheDeviceAndReturnsIt()
        {
            // The variable is set before DiscoveryForm is built; the device listens on the port
            // read from the "port" config value (5900 when unset).
            Environment.SetEnvironmentVariable("DEVCONFIG_DEVICES", "127.0.0.1=Stand-in device");
            Start(new DeviceOptions(), ConnectForm.GetConfigValue("port", 5900));
            using (var form = new DiscoveryForm())
            {
                form.Show();
                ListView list = Find<ListView>(form, "listViewInfo");
                Assert.Equal(new[] { "127.0.0.1" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // The count label shows the number of listed devices as text.
                Assert.Equal("1", Find<Label>(form, "labelDeviceCount").Text);
                list.Items[0].Selected = true;
                Find<Button>(form, "buttonOK").PerformClick();
                Assert.Equal("127.0.0.1", form.SelectedDeviceIP);
            }
            // Discovery connected to the device and closed before the handshake, which the device
            // logs as a probe.
            Assert.True(Seen("closed before the handshake (a probe)"));
        }

        [Fact]
        public void LostConnectionGivesTheLostMessage()
        {
            // The test host turns the runtime's unhandled-exception handling off (legacyUnhandledExceptionPolicy),
            // so Program runs in a child process, ProgramHost.Main below, against the device here.
            Start(new DeviceOptions(), ConnectForm.GetConfigValue("port", 5900));
            // The child gets its own fresh working directory, which is deleted at the end.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var info = new ProcessStartInfo("mono", '"' + typeof(ProgramHost).Assembly.Location + '"')
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Output and error lines arrive on other threads, hence the concurrent queue.
            var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
            using (Process child = Process.Start(info))
            {
                child.OutputDataReceived += (s, e) => lines.Enqueue(e.Data);
                child.ErrorDataReceived += (s, e) => lines.Enqueue(e.Data);
                child.BeginOutputReadLine();
                child.BeginErrorReadLine();
                // The test waits up to 20 s for the child to report its main window and for a
                // frame to be sent. Stopping the device then drops the connection, and the child
                // must exit within another 20 s or it is killed. Failure prints all the child's
                // output.
                bool ended = Pump(() => lines.Contains("MainForm"), 20000) && Seen("sent FramebufferUpdate");
                device.Stop();
                ended = ended && child.WaitForExit(20000);
                if (!ended) child.Kill();
                child.WaitForExit();
                Assert.True(ended, string.Join("\n", lines));
            }
            // Whole-line equality: the message box text must be exactly the resource string.
            Assert.Contains(Resources.MESSAGE_ERROR_CONNECT_LOST, lines);
            Directory.Delete(dir, true);
        }
    }

    /// <summary>Runs Program.Main (mono SelnevelVNCViewer.Tests.exe): connects, reports the main window and the message shown.</summary>
    public static class ProgramHost
    {
        /// <summary>
        /// Program.Main runs on this thread and starts the message loop; the timer created first
        /// only ticks once that loop runs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The flags make the connect click and the "MainForm" line happen once, although the
            // forms stay visible across ticks.
            bool connecting = false, main = false;
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, since forms open and close while the loop runs.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    if (form is ConnectForm && !connecting)
                    {
                        connecting = true;
                        FormsTests.Find<TextBox>(form, "textBoxAddress").Text = "127.0.0.1";
                        FormsTests.Find<Button>(form, "buttonConnect").PerformClick();
                    }
                    else if (form is MainForm && !main)
                    {
                        main = true;
                        Console.WriteLine("MainForm");
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // Mono's message box is a form that keeps its text in this field.
                        timer.Stop();
                        Console.WriteLine(form.GetType().GetField("msgbox_text", FormsTests.Any).GetValue(form));
                        // BeginInvoke defers the close until after this tick handler returns.
                        form.BeginInvoke((Action)form.Close);
                    }
                }
            };
            timer.Start();
            // Program.Main must be static, non-public and take no parameters, since it is invoked
            // with a null argument list.
            typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }
    }
}
