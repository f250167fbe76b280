// DeviceStandIn: stand-in for the device the Selnevel VNC viewer connects to (the real device cannot be had here).
// A small server on 127.0.0.1 speaking the device's RFB 3.3 variant exactly as VNCClient expects: it sends
// "RFB 003.003\n", accepts "CRO 003.003\n", offers security None or VNC authentication, reads ClientInit, sends the
// 4-byte hard-key word, then ServerInit, and answers FramebufferUpdateRequests with ONE rectangle per update, Raw or
// Zlib (one complete zlib stream per rectangle) as SetEncodings asked. Its screen shows what it receives (pointer
// presses mark the spot, key events are listed and typed text is shown) and every message is logged to stdout.
// A bare connect-and-close (the discovery probe) is logged and ignored.
//
// Usage: mono DeviceStandIn.exe [--port N] [--password PW] [--keys LIST] [--sfp] [--drag] [--size WxH] [--name TEXT]
//   --port N       TCP port on 127.0.0.1 (default 5900; 0 picks a free one, printed at start)
//   --password PW  require VNC authentication with PW (default: security None)
//   --keys LIST    hard keys in the hard-key word: all (default), none, a hex word (0x...), or names joined by
//                  ',' or '+': NUM_0..NUM_9 SHARP ASTER START STOP GIDE USER RESET COUNTER ECO CLEAR ID PORTAL
//                  MAIN VOLUME SYSTEM OK PREV (bits 0-26, as HardKeyData.cs), CURSOR (bit 27), DRAG (bit 31)
//   --sfp          set bit 27 (cursor keys: the viewer shows the SFP layout)
//   --drag         set bit 31 (the viewer sends pointer press, move and release separately)
//   --size WxH     screen size (default 320x240);  --name TEXT  the name sent in ServerInit
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public class DeviceOptions
    {
        public const uint AllKeys = 0x07FFFFFF, CursorBit = 0x08000000, DragBit = 0x80000000;
        public static readonly string[] KeyNames = { "NUM_0", "NUM_1", "NUM_2", "NUM_3", "NUM_4", "NUM_5", "NUM_6",
            "NUM_7", "NUM_8", "NUM_9", "SHARP", "ASTER", "START", "STOP", "GIDE", "USER", "RESET", "COUNTER", "ECO",
            "CLEAR", "ID", "PORTAL", "MAIN", "VOLUME", "SYSTEM", "OK", "PREV" };

        public int Port = 5900;
        public string Password;
        public uint Keys = AllKeys;
        public bool Sfp, Drag;
        public int Width = 320, Height = 240;
        public string Name = "Stand-in device";

        public uint HardKeyWord { get { return Keys | (Sfp ? CursorBit : 0) | (Drag ? DragBit : 0); } }

        public static DeviceOptions Parse(string[] args)
        {
            DeviceOptions o = new DeviceOptions();
            for (int i = 0; i < args.Length; i++)
            {
                Func<string> next = () => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--port": o.Port = int.Parse(next()); break;
                    case "--password": o.Password = next(); break;
                    case "--keys": o.Keys = ParseKeys(next()); break;
                    case "--sfp": o.Sfp = true; break;
                    case "--drag": o.Drag = true; break;
                    case "--name": o.Name = next(); break;
                    case "--size":
                        string[] wh = next().Split('x');
                        o.Width = int.Parse(wh[0]); o.Height = int.Parse(wh[wh.Length - 1]);
                        break;
                    default: throw new ArgumentException("unknown argument " + args[i]);
                }
            }
            if (o.Port < 0 || o.Port > 65535 || o.Width < 1 || o.Height < 1 || o.Width > 4096 || o.Height > 4096)
                throw new ArgumentException("port or size out of range");
            return o;
        }

        public static uint ParseKeys(string list)
        {
            if (list == "all") return AllKeys;
            if (list == "none") return 0;
            if (list.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return Convert.ToUInt32(list.Substring(2), 16);
            uint word = 0;
            foreach (string n in list.ToUpperInvariant().Split(new[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int bit = Array.IndexOf(KeyNames, n.Trim());
                if (bit >= 0) word |= 1u << bit;
                else if (n.Trim() == "CURSOR") word |= CursorBit;
                else if (n.Trim() == "DRAG") word |= DragBit;
                else throw new ArgumentException("unknown key name " + n);
            }
            return word;
        }
    }

    public sealed class StandInDevice : IDisposable
    {
        const int Raw = 0, Zlib = 6, TitleHeight = 18, PanelHeight = 46, BarHeight = 16;
        static readonly Dictionary<uint, string> SpecialKeys = new Dictionary<uint, string> { { 0xFF08, "BackSpace" },
            { 0xFF0D, "Return" }, { 0xFF1B, "Escape" }, { 0xFF51, "Left" }, { 0xFF52, "Up" }, { 0xFF53, "Right" },
            { 0xFF54, "Down" }, { 0xFFFF, "Delete" } };
        static readonly Color[] ButtonColors = { Color.Yellow, Color.Cyan, Color.Magenta };

        readonly DeviceOptions opt;
        readonly object sync = new object();
        readonly List<string> log = new List<string>();
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly Bitmap canvas, screen;
        readonly Font font = new Font(FontFamily.GenericMonospace, 8.5f);
        TcpListener listener;
        Thread acceptThread;
        int version, connections, keyEvents, lastMask;
        Point lastPoint;
        string lastInput = "none";
        readonly StringBuilder typed = new StringBuilder();

        public event Action<string> Logged;

        public StandInDevice(DeviceOptions options)
        {
            opt = options;
            canvas = new Bitmap(opt.Width, opt.Height, PixelFormat.Format32bppArgb);
            screen = new Bitmap(opt.Width, opt.Height, PixelFormat.Format32bppArgb);
            // A gradient to draw on, and red, green, blue and white bars along the bottom.
            for (int y = 0; y < opt.Height; y++)
                for (int x = 0; x < opt.Width; x++)
                    canvas.SetPixel(x, y, y >= opt.Height - BarHeight
                        ? new[] { Color.Red, Color.Lime, Color.Blue, Color.White }[Math.Min(3, x * 4 / opt.Width)]
                        : Color.FromArgb(x * 255 / opt.Width, y * 255 / opt.Height, 96));
            Render();
        }

        public DeviceOptions Options { get { return opt; } }
        public int Port { get; private set; }
        public string[] Log { get { lock (log) return log.ToArray(); } }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, opt.Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Add(string.Format("listening on 127.0.0.1:{0}, hard-key word 0x{1:X8}, security {2}", Port, opt.HardKeyWord,
                string.IsNullOrEmpty(opt.Password) ? "None" : "VNC authentication"));
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "DeviceStandIn accept" };
            acceptThread.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Stop();
            lock (clients) { foreach (TcpClient c in clients) c.Close(); clients.Clear(); }
            acceptThread.Join(2000);
            listener = null;
        }

        public void Dispose() { Stop(); }

        /// <summary>Waits until a log line contains the text.</summary>
        public bool WaitForLog(string text, int timeoutMs)
        {
            for (int t = Environment.TickCount; Environment.TickCount - t < timeoutMs; Thread.Sleep(20))
                if (Log.Any(l => l.Contains(text))) return true;
            return false;
        }

        /// <summary>The screen area as a Raw rectangle carries it: per pixel the bytes B, G, R, 0, rows top down.</summary>
        public byte[] Pixels(Rectangle r)
        {
            lock (sync)
            {
                byte[] bytes = new byte[r.Width * r.Height * 4];
                BitmapData bd = screen.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < r.Height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(bd.Scan0 + y * bd.Stride, bytes, y * r.Width * 4, r.Width * 4);
                screen.UnlockBits(bd);
                for (int i = 3; i < bytes.Length; i += 4) bytes[i] = 0;
                return bytes;
            }
        }

        void Add(string line)
        {
            lock (log) { log.Add(line); if (log.Count > 10000) log.RemoveAt(0); }
            Logged?.Invoke(line);
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients) clients.Add(c);
                    new Thread(() => Serve(c, Interlocked.Increment(ref connections))) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient c, int id)
        {
            string who = "#" + id + " ";
            NetworkStream s = c.GetStream();
            try
            {
                Add(who + "connected from " + c.Client.RemoteEndPoint);
                Write(s, Encoding.ASCII.GetBytes("RFB 003.003\n"));
                int first = s.ReadByte();
                if (first < 0) { Add(who + "closed before the handshake (a probe)"); return; }
                string ver = (char)first + Encoding.ASCII.GetString(Read(s, 11));
                Add(who + "recv version " + ver.Replace("\n", "\\n"));
                if (ver != "CRO 003.003\n")
                {
                    byte[] reason = Encoding.ASCII.GetBytes("unsupported protocol version");
                    Write(s, Concat(U32(0), U32((uint)reason.Length), reason));
                    return;
                }
                if (string.IsNullOrEmpty(opt.Password))
                {
                    Write(s, U32(1));
                }
                else
                {
                    byte[] challenge = new byte[16];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(challenge);
                    Write(s, Concat(U32(2), challenge));
                    bool ok = Read(s, 16).SequenceEqual(VncAuthResponse(challenge, opt.Password));
                    Write(s, U32(ok ? 0u : 1u));
                    Add(who + "recv VNC authentication response: " + (ok ? "accepted" : "wrong password, closing"));
                    if (!ok) return;
                }
                Add(who + "recv ClientInit shared=" + Read(s, 1)[0]);
                byte[] name = Encoding.ASCII.GetBytes(opt.Name);
                // Pixel format: 32 bpp, depth 24, big-endian flag 1, true colour, max 255, shifts 16/8/0. Pixels go
                // out as B, G, R, 0: VNCClient assembles them least significant byte first and then, for the
                // big-endian flag, swaps red and blue (Utility.OverDrawBitmap), which shows these colours right.
                Write(s, Concat(U32(opt.HardKeyWord), U16(opt.Width), U16(opt.Height),
                    new byte[] { 32, 24, 1, 1, 0, 255, 0, 255, 0, 255, 16, 8, 0, 0, 0, 0 }, U32((uint)name.Length), name));
                Add(string.Format("{0}sent hard-key word 0x{1:X8} and ServerInit {2}x{3}", who, opt.HardKeyWord, opt.Width, opt.Height));
                Session(s, who);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (CryptographicException e) { Add(who + e.Message); }
            finally
            {
                Add(who + "disconnected");
                lock (clients) clients.Remove(c);
                c.Close();
            }
        }

        void Session(NetworkStream s, string who)
        {
            int encoding = Raw, sentVersion = -1;
            Rectangle? pending = null;
            for (int type; (type = s.ReadByte()) >= 0; )
            {
                byte[] m;
                switch (type)
                {
                    case 0:
                        Read(s, 19);
                        // SetPixelFormat is read and dropped, so pixels always keep the ServerInit
                        // format; a server following the RFB standard switches to the format the
                        // client asks for.
                        Add(who + "recv SetPixelFormat (ignored: the device keeps its format)");
                        break;
                    case 2:
                        // This client always sends exactly two encodings (12 bytes), whatever the count says.
                        m = Read(s, 11);
                        int n = Math.Min(2, m[1] << 8 | m[2]);
                        int[] encs = Enumerable.Range(0, n).Select(k => (int)ToU32(m, 3 + 4 * k)).ToArray();
                        encoding = encs.FirstOrDefault(e => e == Raw || e == Zlib);
                        Add(string.Format("{0}recv SetEncodings count={1} [{2}] -> {3}", who, m[1] << 8 | m[2],
                            string.Join(", ", encs), encoding == Zlib ? "Zlib" : "Raw"));
                        break;
                    case 3:
                        m = Read(s, 9);
                        Rectangle r = new Rectangle(m[1] << 8 | m[2], m[3] << 8 | m[4], m[5] << 8 | m[6], m[7] << 8 | m[8]);
                        Add(string.Format("{0}recv FramebufferUpdateRequest incremental={1} x={2} y={3} w={4} h={5}",
                            who, m[0], r.X, r.Y, r.Width, r.Height));
                        r.Intersect(new Rectangle(0, 0, opt.Width, opt.Height));
                        pending = r;
                        if (m[0] == 0) sentVersion = -1;
                        break;
                    case 4:
                        m = Read(s, 7);
                        Key(m[0] != 0, ToU32(m, 3), who);
                        break;
                    case 5:
                        m = Read(s, 5);
                        Pointer(m[0], m[1] << 8 | m[2], m[3] << 8 | m[4], who);
                        break;
                    case 6:
                        m = Read(s, 7);
                        Add(who + "recv ClientCutText " + Encoding.GetEncoding("ISO-8859-1").GetString(Read(s, (int)ToU32(m, 3))));
                        break;
                    default:
                        Add(who + "recv unknown message type " + type + ", closing");
                        return;
                }
                // An update answers the latest request once the screen differs from what this client last got.
                if (pending.HasValue && sentVersion != version)
                {
                    Rectangle r = pending.Value;
                    pending = null;
                    if (r.Width == 0 || r.Height == 0) continue;
                    byte[] pixels;
                    lock (sync) { pixels = Pixels(r); sentVersion = version; }
                    // Each Zlib rectangle is a fresh, self-contained zlib stream, whereas the
                    // standard RFB Zlib encoding keeps one compression stream running across all
                    // rectangles of a connection.
                    byte[] body = encoding == Zlib ? ZlibStream(pixels) : pixels;
                    Write(s, Concat(new byte[] { 0, 0 }, U16(1), U16(r.X), U16(r.Y), U16(r.Width), U16(r.Height),
                        U32((uint)encoding), encoding == Zlib ? U32((uint)body.Length) : new byte[0], body));
                    Add(string.Format("{0}sent FramebufferUpdate {1}x{2} at ({3},{4}) {5}, {6} bytes", who, r.Width, r.Height,
                        r.X, r.Y, encoding == Zlib ? "Zlib" : "Raw", body.Length));
                }
            }
        }

        void Key(bool down, uint key, string who)
        {
            string name = SpecialKeys.ContainsKey(key) ? SpecialKeys[key] : key >= 0x20 && key < 0x7F ? "'" + (char)key + "'" : "";
            Add(string.Format("{0}recv KeyEvent {1} key=0x{2:X4} {3}", who, down ? "down" : "up", key, name));
            lock (sync)
            {
                keyEvents++;
                lastInput = string.Format("key 0x{0:X4} {1} {2}", key, name, down ? "down" : "up");
                if (down && key == 0xFF08 && typed.Length > 0) typed.Length--;
                else if (down && key >= 0x20 && key < 0x7F) typed.Append((char)key);
                if (typed.Length > 36) typed.Remove(0, typed.Length - 36);
                Render();
            }
        }

        void Pointer(int mask, int x, int y, string who)
        {
            Add(string.Format("{0}recv PointerEvent mask={1} x={2} y={3}", who, mask, x, y));
            lock (sync)
            {
                lastInput = string.Format("pointer mask {0} at ({1},{2})", mask, x, y);
                if (mask != 0)
                    using (Graphics g = Graphics.FromImage(canvas))
                    using (Brush b = new SolidBrush(ButtonColors[(mask & 1) != 0 ? 0 : (mask & 2) != 0 ? 1 : 2]))
                    {
                        if (lastMask != 0) g.DrawLine(Pens.Yellow, lastPoint, new Point(x, y));
                        g.FillRectangle(b, x - 3, y - 3, 7, 7);
                    }
                lastMask = mask;
                lastPoint = new Point(x, y);
                Render();
            }
        }

        /// <summary>Draws the screen from the canvas and the input state; each call makes a new screen version.</summary>
        void Render()
        {
            lock (sync)
            {
                using (Graphics g = Graphics.FromImage(screen))
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawImage(canvas, new Rectangle(0, 0, opt.Width, opt.Height));
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    g.FillRectangle(Brushes.Navy, 0, 0, opt.Width, TitleHeight);
                    g.FillRectangle(Brushes.DimGray, 0, TitleHeight, opt.Width, PanelHeight);
                    g.DrawString(opt.Name, font, Brushes.White, 4, 3);
                    uint word = opt.HardKeyWord;
                    g.DrawString(string.Format("hard keys 0x{0:X8}{1}{2}", word, (word & DeviceOptions.CursorBit) != 0 ? " SFP" : "",
                        (word & DeviceOptions.DragBit) != 0 ? " drag" : ""), font, Brushes.White, 4, TitleHeight + 2);
                    g.DrawString("last: " + lastInput, font, Brushes.White, 4, TitleHeight + 16);
                    g.DrawString(string.Format("> {0}_  ({1} key events)", typed, keyEvents), font, Brushes.Yellow, 4, TitleHeight + 30);
                    g.FillRectangle(Brushes.Yellow, 0, TitleHeight + PanelHeight - 2, keyEvents % opt.Width, 2); // key count, shown even when text cannot be drawn
                }
                version++;
            }
        }

        /// <summary>One complete zlib stream: header, deflate data, Adler-32 of the data.</summary>
        static byte[] ZlibStream(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte(0x78); ms.WriteByte(0x9C);
            using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true)) ds.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
            ms.Write(U32(b << 16 | a), 0, 4);
            return ms.ToArray();
        }

        /// <summary>VNC authentication: DES-ECB of the challenge, keyed by the first 8 password characters with each
        /// byte's bits reversed.</summary>
        public static byte[] VncAuthResponse(byte[] challenge, string password)
        {
            byte[] key = new byte[8];
            for (int i = 0; i < 8 && i < password.Length; i++)
            {
                int c = password[i] & 0xFF, r = 0;
                for (int bit = 0; bit < 8; bit++) r |= ((c >> bit) & 1) << (7 - bit);
                key[i] = (byte)r;
            }
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                des.Key = key;
                using (ICryptoTransform t = des.CreateEncryptor()) return t.TransformFinalBlock(challenge, 0, challenge.Length);
            }
        }

        static byte[] Read(Stream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0, k; got < n; got += k)
                if ((k = s.Read(b, got, n - got)) <= 0) throw new EndOfStreamException();
            return b;
        }

        static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }
        static byte[] U16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }
        static byte[] U32(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static uint ToU32(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }
        static byte[] Concat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            DeviceOptions o;
            try { o = DeviceOptions.Parse(args); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message + "\nusage: mono DeviceStandIn.exe [--port N] [--password PW] " +
                    "[--keys all|none|0xHEX|NAME,...] [--sfp] [--drag] [--size WxH] [--name TEXT]");
                return 2;
            }
            StandInDevice device = new StandInDevice(o);
            device.Logged += Console.WriteLine;
            device.Start();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
