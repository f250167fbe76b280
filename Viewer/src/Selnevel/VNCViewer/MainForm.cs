/*
 * Shows a VNC server's framebuffer in a picture box and forwards mouse and keyboard input to the
 * server through VNCClient. On load the form logs the server pixel format and sizes the picture
 * box. SFP devices get a fixed window with the image doubled and framed; other devices get a
 * window that fits the framebuffer exactly. It then starts a background worker that takes
 * framebuffer updates from the client, draws each onto a copy of the shown bitmap and swaps it in
 * on the UI thread, and opens the hard key form beside the window. Closing takes two passes:
 * FormClosing cancels until the worker's loop has ended and CloseForm has set the static
 * completion flag and posted Close again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Selnevel.VNCViewer.Controls;
using Selnevel.VNCViewer.HardKey;
using Selnevel.VNCViewer.Properties;
using Application = System.Windows.Forms.Application;

namespace Selnevel.VNCViewer
{
    public partial class MainForm : Form
    {
        #region Constants

        /// <summary>
        /// Display scale for SFP devices. The picture box is this many times the framebuffer size,
        /// and GetServerXY divides client coordinates by it to get server coordinates.
        /// </summary>
        private const int SFP_IMAGE_SCALE = 2;

        #endregion

        #region Member variables

        /// <summary>
        /// Kept from the constructor and used for all pointer, key, refresh and interlace requests
        /// and for dequeuing framebuffer updates.
        /// </summary>
        private VNCClient vncClient;
        private BackgroundWorker showImageWorker;
        private HardKeyForm hardKeyForm;

        /// <summary>
        /// Characters collected by KeyPress, each held once. KeyUp sends them as press/release
        /// pairs; activation and deactivation clear them.
        /// </summary>
        private List<char> pressedKeyList;
        /// <summary>
        /// Static flag set only by CloseForm once the paint loop ends without an exception.
        /// FormClosing cancels every close while it is false.
        /// </summary>
        private static bool isCompletedShowImageWorker = false;
        /// <summary>
        /// Static flag for a left-button drag that has left the picture box. It stays true after
        /// the one release has been sent, so further outside moves send nothing.
        /// </summary>
        private static bool isDisplayAreaOutside = false;

        #endregion

        #region Public properties

        public static bool IsCompletedShowImageWorker
        {
            get { return MainForm.isCompletedShowImageWorker; }
            set { MainForm.isCompletedShowImageWorker = value; }
        }

        public static bool IsDisplayAreaOutside
        {
            get { return MainForm.isDisplayAreaOutside; }
            set { MainForm.isDisplayAreaOutside = value; }
        }

        /// <summary>
        /// Last x coordinate of a mouse pointer
        /// </summary>
        public int MouseX { get; private set; }

        /// <summary>
        /// Last y coordinate of a mouse pointer
        /// </summary>
        public int MouseY { get; private set; }

        #endregion

        #region Private properties

        /// <summary>
        /// Built fresh on every read from the server's framebuffer width and height. Sizing, the
        /// initial bitmaps and the full refresh request all use it.
        /// </summary>
        private Size FrameSize
        {
            get
            {
                return new Size(this.vncClient.ServerInfo.frameBufferWidth, this.vncClient.ServerInfo.frameBufferHeight);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the reference passed at construction is stored. Later assignments to the caller's
        /// variable are not seen by this form.
        /// </summary>
        public MainForm(ref VNCClient vncClient, string ipAddress)
        {
            this.InitializeComponent();

            this.vncClient = vncClient;
            Text = String.Format("{0} - {1}", Application.ProductName, ipAddress);

            this.pressedKeyList = new List<char>();
            this.previewKeyList = new List<Keys>();

            // In drag mode the down/move/up handlers report presses, so the click handler is
            // detached. With both attached, one click would send its press and release twice.
            if (this.vncClient.DragEventFlag)
            {
                this.pictureBoxImage.MouseDown += this.pictureBoxImage_MouseDown;
                this.pictureBoxImage.MouseMove += this.pictureBoxImage_MouseMove;
                this.pictureBoxImage.MouseUp += this.pictureBoxImage_MouseUp;

                this.pictureBoxImage.MouseClick -= this.PictureBoxImage_MouseClick;
            }
        }

        #endregion

        /// <summary>
        /// Keys whose PreviewKeyDown was dispatched and not yet released. On SFP devices
        /// IsEnablePreviewKeyEvent uses it to skip repeated key-downs.
        /// </summary>
        private List<Keys> previewKeyList;

        #region Override from base class

        /// <summary>
        /// Order matters here. A picture box initializer must set an image before StartImagePaint,
        /// because the worker's GetImage clones pictureBoxImage.Image.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            var serverInfo = vncClient.ServerInfo;

            // Placeholders {0} to {11} match the order of the values array below.
            const string message = "Framebuffer Size:{0} * {1}" + "\r\n" +
                                   "Bits/Pixel:{2}" + "\r\n" +
                                   "Depth:{3}" + "\r\n" +
                                   "True color-flag:{4}" + "\r\n" +
                                   "Big Endian:{5}" + "\r\n" +
                                   "Max RGB:{6},{7},{8}" + "\r\n" +
                                   "Shift RGB:{9},{10},{11}";

            object[] values =
            {
                serverInfo.frameBufferWidth, serverInfo.frameBufferHeight,
                serverInfo.pixelFomat.bitsPerPixel,
                serverInfo.pixelFomat.depth,
                Convert.ToBoolean(serverInfo.pixelFomat.trueColorFrag),
                Convert.ToBoolean(serverInfo.pixelFomat.bigEndianFlag),
                serverInfo.pixelFomat.redMax, serverInfo.pixelFomat.greenMax, serverInfo.pixelFomat.blueMax,
                serverInfo.pixelFomat.redShift, serverInfo.pixelFomat.greenShift, serverInfo.pixelFomat.blueShift
            };

            Logging.DebugFormat(message, MethodBase.GetCurrentMethod().Name, values);


            if (this.vncClient.IsSFPDevice)
            {
                this.InitializePictureBoxSFP();
            }
            else
            {
                this.InitializePictureBoxMFP();
            }

            this.StartImagePaint();

            var form = HardKeyFormFactory.CreateInstance(this.vncClient);
            form.Initialize();
            form.Show(this);
            this.hardKeyForm = form;

            // Position the forms
            StartPosition = FormStartPosition.Manual;
            var workingArea = Screen.PrimaryScreen.Bounds;
            // Centers main form and hard key form side by side on the full screen bounds. For
            // example, a 1920-wide screen with forms 800 and 300 wide gives a left edge of (1920 -
            // 1100) / 2 = 410.
            DesktopLocation = new Point(workingArea.Left + (workingArea.Width - (Width + this.hardKeyForm.Width)) / 2,
                                        workingArea.Top + (workingArea.Height - Height) / 2);

            // The hard key form sits right against the main form's right edge, its top level with
            // the picture box on screen.
            this.hardKeyForm.Location = new Point(Location.X + Width, this.PointToScreen(this.pictureBoxImage.Bounds.Location).Y);

            // Shows the hard key form and ticks the matching menu item.
            this.ChangeVisibleHardKeyPanel(true);
        }

        // This function only handles single button left/right/middle mouse click event.
        private void PictureBoxImage_MouseClick(object sender, MouseEventArgs e)
        {
            // Left maps to 1, Right to 2 and Middle to 4. Any other button leaves the mask at 0,
            // so both events below only move the pointer.
            int buttonMask = 0;
            switch (e.Button)
            {
                case MouseButtons.Left:
                    buttonMask = 1;
                    break;
                case MouseButtons.Right:
                    buttonMask = 2;
                    break;
                case MouseButtons.Middle:
                    buttonMask = 4;
                    break;
            }

            // A press followed at once by a release at the same server point makes a full click.
            var points = this.GetServerXY(e.X, e.Y);
            this.vncClient.SendPointerEvent(buttonMask, points.X, points.Y);
            this.vncClient.SendPointerEvent(0, points.X, points.Y);
        }

        /// <summary>
        /// Drag mode only. A left press is sent at the mapped point; other buttons are ignored.
        /// </summary>
        private void pictureBoxImage_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                var buttonMask = 1;
                var points = this.GetServerXY(e.X, e.Y);
                this.vncClient.SendPointerEvent(buttonMask, points.X, points.Y);
            }

            return;
        }

        /// <summary>
        /// Drag mode only, and only while left is held. Inside the box each move sends a mask-1
        /// drag event and records the server point. The first move outside sends one release at the
        /// last recorded point, or at (0, 0) if none was recorded.
        /// </summary>
        private void pictureBoxImage_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                var buttonMask = 0;

                // Valid client coordinates run from 0 to size - 1. A 400-wide box accepts x from 0
                // to 399.
                if (e.X < 0 || (this.pictureBoxImage.Size.Width - 1) < e.X || e.Y < 0 ||
                    (this.pictureBoxImage.Size.Height - 1) < e.Y)
                {
                    if (false == MainForm.IsDisplayAreaOutside)
                    {
                        this.vncClient.SendPointerEvent(buttonMask, this.MouseX, this.MouseY);

                        MainForm.IsDisplayAreaOutside = true;
                    }
                }
                else
                {
                    buttonMask = 1;
                    var points = this.GetServerXY(e.X, e.Y);
                    this.vncClient.SendPointerEvent(buttonMask, points.X, points.Y);

                    this.MouseX = points.X;
                    this.MouseY = points.Y;

                    // Re-entering the box clears the flag, so the next outside move sends another
                    // release.
                    MainForm.IsDisplayAreaOutside = false;
                }
            }

            return;
        }

        /// <summary>
        /// GetServerXY does not clamp, so a release made outside the box carries the outside
        /// position.
        /// </summary>
        private void pictureBoxImage_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                var buttonMask = 0;
                var points = this.GetServerXY(e.X, e.Y);
                this.vncClient.SendPointerEvent(buttonMask, points.X, points.Y);
            }

            return;
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This item has no CheckOnClick, so Checked still holds the old state here. Negating it
        /// toggles the panel, and ChangeVisibleHardKeyPanel writes the new state back to the menu.
        /// </summary>
        private void ControlPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ChangeVisibleHardKeyPanel(!this.controlPanelToolStripMenuItem.Checked);
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before Click runs, so the new state is what
        /// gets passed.
        /// </summary>
        private void InterlaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.vncClient.ChangeInterlace(this.interlaceToolStripMenuItem.Checked);
        }

        private void RefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks for the whole framebuffer rectangle, from the origin at the server's full width
            // and height.
            this.vncClient.FramebufferUpdateRequest(0, 0, this.FrameSize.Width, this.FrameSize.Height, false);
        }

        private void HelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Builds BaseDirectory\<culture name>\index.html, for example "ja-JP\index.html".
            // Nothing happens if that file does not exist.
            var path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Thread.CurrentThread.CurrentCulture.Name), "index.html");
            if (File.Exists(path))
            {
                Process.Start(path);
            }
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new AboutForm())
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowDialog(this);
            }
        }

        private void MainForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // On SFP devices a held key's repeated key-downs are dropped until KeyUp or focus loss
            // releases it. Other devices dispatch every key-down.
            if (false == this.IsEnablePreviewKeyEvent(e.KeyCode))
            {
                return;
            }

            this.BeginPreviewKeyEvent(e.KeyCode);

            this.HardKeyOperationDispatcher(e);
        }

        private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace is sent at once as keysym 0xFF08 and is never queued for KeyUp.
            if (e.KeyChar == (char)Keys.Back)
            {
                this.NotifyHardKeyOperation(true, 0xFF08);
                this.NotifyHardKeyOperation(false, 0xFF08);
                return;
            }

            if (false == this.pressedKeyList.Contains(e.KeyChar))
            {
                this.pressedKeyList.Add(e.KeyChar);
            }
        }

        /// <summary>
        /// Each collected character goes out as a press/release pair with its char code as the key
        /// value; 'a' sends 97. The released key is then freed for SFP dispatch again.
        /// </summary>
        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            for (var index = 0; index < this.pressedKeyList.Count; index++)
            {
                this.NotifyHardKeyOperation(true, this.pressedKeyList[index]);
                this.NotifyHardKeyOperation(false, this.pressedKeyList[index]);
            }

            this.pressedKeyList.Clear();
            this.EndPreviewKeyEvent(e.KeyCode);
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            // Drops characters whose KeyUp never reached this form.
            this.pressedKeyList.Clear();
        }

        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            this.pressedKeyList.Clear();
        }

        /// <summary>
        /// First pass: the flag is false, so the close is cancelled, the worker is told to stop,
        /// and the hard key form and client are closed. The worker's loop then ends and CloseForm
        /// posts Close again. On that second pass the flag is true and the close goes ahead,
        /// repeating the same steps.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Logging.Debug("Application close.", MethodBase.GetCurrentMethod().Name);

            if (MainForm.IsCompletedShowImageWorker)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }

            Settings.Default.Save();

            if (this.showImageWorker != null)
            {
                this.showImageWorker.CancelAsync();
            }
            if (this.hardKeyForm != null)
            {
                this.hardKeyForm.Close();
            }
            if (this.vncClient != null)
            {
                this.vncClient.Close();
            }
        }

        #endregion

        #region Override from base class

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Repaints right after every layout pass.
            this.Refresh();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // KeyUp may land elsewhere once focus leaves. Clearing every preview key keeps held
            // keys from staying blocked on SFP devices.
            this.EndPreviewKeyEvent();
            base.OnLostFocus(e);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Turns special keys into press/release keysym pairs. Keys not listed are ignored here;
        /// printable characters arrive through KeyPress and KeyUp instead.
        /// </summary>
        internal void HardKeyOperationDispatcher(PreviewKeyDownEventArgs keyEvent)
        {
            // Delete is sent as 0xFFFF.
            if (keyEvent.KeyCode == Keys.Delete)
            {
                this.NotifyHardKeyOperation(true, 0xFFFF);
                this.NotifyHardKeyOperation(false, 0xFFFF);
                return;
            }

            if (keyEvent.KeyCode == Keys.Return)
            {
                // 0xFF0D ASCII 13 RET 
                this.NotifyHardKeyOperation(true, 0xFF0D);
                this.NotifyHardKeyOperation(false, 0xFF0D);
                return;
            }

            if (keyEvent.KeyCode == Keys.Up)
            {
                // 0xFF52 Up-arrow 
                this.NotifyHardKeyOperation(true, 0xFF52);
                this.NotifyHardKeyOperation(false, 0xFF52);
                return;
            }

            if (keyEvent.KeyCode == Keys.Down)
            {
                // 0xFF54 Down-arrow 
                this.NotifyHardKeyOperation(true, 0xFF54);
                this.NotifyHardKeyOperation(false, 0xFF54);
                return;
            }

            if (keyEvent.KeyCode == Keys.Left)
            {
                // 0xFF51 Left-arrow 
                this.NotifyHardKeyOperation(true, 0xFF51);
                this.NotifyHardKeyOperation(false, 0xFF51);
                return;
            }

            if (keyEvent.KeyCode == Keys.Right)
            {
                // 0xFF53 Right-arrow 
                this.NotifyHardKeyOperation(true, 0xFF53);
                this.NotifyHardKeyOperation(false, 0xFF53);
                return;
            }

            if (keyEvent.KeyCode == Keys.Escape)
            {
                // 0xFF1B ASCII 27 ESC 
                this.NotifyHardKeyOperation(true, 0xFF1B);
                this.NotifyHardKeyOperation(false, 0xFF1B);
                return;
            }
        }

        internal void NotifyHardKeyOperation(bool isDown, long key)
        {
            // Every key event from this form, the dispatcher and KeyUp passes through here to the
            // client.
            this.vncClient.SendKeyEvent(isDown, key);
        }

        internal void ChangeVisibleHardKeyPanel(bool visible)
        {
            // Change visible
            this.hardKeyForm.Visible = visible;
            // Change menu status
            this.controlPanelToolStripMenuItem.Checked = visible;
        }

        internal void BeginPreviewKeyEvent(Keys key)
        {
            // A key goes in only once, so the key repeat of a held key adds nothing.
            if (false == this.previewKeyList.Contains(key))
            {
                this.previewKeyList.Add(key);
            }
        }

        /// <summary>
        /// Determine whether or not can handle the KeyDown event. 
        /// </summary>
        /// <param name="key"></param>
        /// <returns>true:enable, false:disable</returns>
        internal bool IsEnablePreviewKeyEvent(Keys key)
        {
            // Non-SFP devices never filter key-downs.
            var result = true;

            if (this.vncClient.IsSFPDevice)
            {
                result = !this.previewKeyList.Contains(key);
            }

            return result;
        }

        internal void EndPreviewKeyEvent(Keys key)
        {
            // Removing a key that is not in the list changes nothing.
            this.previewKeyList.Remove(key);
        }

        internal void EndPreviewKeyEvent()
        {
            this.previewKeyList.Clear();
        }

        #endregion

        #region Private methods

        private delegate void SetPictureboxImage(Bitmap bmp);

        /// <summary>
        /// Runs on the UI thread, using a synchronous Invoke when called from the worker. The
        /// picture box then owns bmp, and its previous bitmap is disposed unless it is the same
        /// instance.
        /// </summary>
        private void SetImage(Bitmap bmp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetPictureboxImage(this.SetImage), new object[] { bmp });
            }
            else
            {
                var oldImage = this.pictureBoxImage.Image;
                this.pictureBoxImage.Image = bmp;
                if (oldImage != null && oldImage != bmp)
                {
                    oldImage.Dispose();
                }
            }
        }

        private delegate void GetPictureboxImage(out Bitmap bmp);

        /// <summary>
        /// Off the UI thread, the out value written during Invoke is read back from args[0]. On the
        /// UI thread, the shown image is cloned so the worker draws on a private copy, not the
        /// bitmap being painted.
        /// </summary>
        private void GetImage(out Bitmap bmp)
        {
            bmp = null;
            if (this.InvokeRequired)
            {
                object[] args = { bmp };
                this.Invoke(new GetPictureboxImage(this.GetImage), args);
                bmp = args[0] as Bitmap;
            }
            else
            {
                bmp = this.pictureBoxImage.Image.Clone() as Bitmap;
            }
        }

        private void StartImagePaint()
        {
            // Cancellation support is required for FormClosing's CancelAsync to end the paint
            // loop.
            this.showImageWorker = new BackgroundWorker
            {
                // Allow Cancel
                WorkerSupportsCancellation = true,
            };

            this.showImageWorker.DoWork += this.PaintServerImage;
            this.showImageWorker.RunWorkerCompleted += this.PaintServerImageCompleted;
            this.showImageWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the thread that started the worker. The worker's error is rethrown once for the
        /// whole application, guarded by the shared flag under its lock; later errors are dropped.
        /// </summary>
        private void PaintServerImageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                lock (Utility.LockObject)
                {
                    if (false == Utility.IsExceptoinRaised)
                    {
                        Utility.IsExceptoinRaised = true;
                        throw e.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Loops until cancellation. A null from DequeueImage means nothing is queued, and the loop
        /// polls again at once. Each update is cloned, drawn over its rectangle in server pixel
        /// format, and swapped in.
        /// </summary>
        private void PaintServerImage(object sender, DoWorkEventArgs e)
        {
            var throwFromException = false;
            try
            {
                FramebufferData imageBuffer;
                while (false == this.showImageWorker.CancellationPending)
                {
                    imageBuffer = this.vncClient.DequeueImage();

                    if (null != imageBuffer)
                    {
                        Bitmap bmp;
                        this.GetImage(out bmp);

                        Utility.OverDrawBitmap(ref bmp, imageBuffer.ImageBuffer, imageBuffer.ImageRect,
                                               this.vncClient.ServerInfo.pixelFomat);

                        this.SetImage(bmp);
                    }
                }
            }
            catch (Exception exception)
            {
                // Marks the exception path so finally skips CloseForm. The rethrow then reaches
                // PaintServerImageCompleted as e.Error.
                throwFromException = true;
                this.showImageWorker.CancelAsync();
                Logging.Exception(exception, MethodBase.GetCurrentMethod().Name);
                throw;
            }
            finally
            {
                if (false == throwFromException)
                {
                    // Application normal ending.
                    // Invoke method: this.Close();
                    this.CloseForm();
                }
            }

            return;
        }

        private delegate void CloseMethodDelegate();
        /// <summary>
        /// Called from the worker thread. The flag is set before Close is posted, so that Close
        /// passes FormClosing. BeginInvoke does not wait for the UI thread, and its failure is only
        /// logged.
        /// </summary>
        private void CloseForm()
        {
            try
            {
                Logging.Debug("Close MainForm.", MethodBase.GetCurrentMethod().Name);

                MainForm.IsCompletedShowImageWorker = true;

                // Close MainForm
                this.BeginInvoke(new CloseMethodDelegate(Close));
            }
            catch (Exception)
            {
                Logging.Error("BeginInvoke Failed.", MethodBase.GetCurrentMethod().Name);
            }
        }

        private void InitializePictureBoxMFP()
        {
            // Client area is the framebuffer plus the menu strip, and every row and column
            // auto-sizes around the picture box in the middle cell.
            this.ClientSize = new Size(this.FrameSize.Width, this.FrameSize.Height + this.menuStripMain.Height);

            this.pictureBoxImage.Size = this.FrameSize;

            this.tableLayoutPanel1.RowStyles[0] = new RowStyle(SizeType.AutoSize);
            this.tableLayoutPanel1.RowStyles[1] = new RowStyle(SizeType.AutoSize);
            this.tableLayoutPanel1.RowStyles[2] = new RowStyle(SizeType.AutoSize);
            this.tableLayoutPanel1.ColumnStyles[0] = new ColumnStyle(SizeType.AutoSize);
            this.tableLayoutPanel1.ColumnStyles[1] = new ColumnStyle(SizeType.AutoSize);
            this.tableLayoutPanel1.ColumnStyles[2] = new ColumnStyle(SizeType.AutoSize);

            // Starts black at framebuffer size. It must exist before the worker clones it.
            var bmp = new Bitmap(this.FrameSize.Width, this.FrameSize.Height,
                                          PixelFormat.Format32bppArgb);

            using (var g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.Black, new Rectangle(Point.Empty, bmp.Size));
                this.pictureBoxImage.Image = bmp;
            }
        }

        private void InitializePictureBoxSFP()
        {
            var sfpBackgroundColor = Color.White;

            // Fixed client area of 460 by 194 plus the menu strip, whatever the framebuffer size.
            this.ClientSize = new Size(460, 194 + this.menuStripMain.Height);
            this.BackColor = Color.FromArgb(88, 88, 88);

            // Doubles the framebuffer size: 200 by 80 becomes 400 by 160. Equal minimum and
            // maximum sizes pin the box at that size.
            var imageSize = new Size(this.FrameSize.Width * SFP_IMAGE_SCALE, this.FrameSize.Height * SFP_IMAGE_SCALE);
            this.pictureBoxImage.Size = imageSize;
            this.pictureBoxImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBoxImage.MaximumSize = imageSize;
            this.pictureBoxImage.MinimumSize = imageSize;
            this.pictureBoxImage.BackColor = sfpBackgroundColor;
            this.pictureBoxImage.BorderColor = sfpBackgroundColor;
            this.pictureBoxImage.BorderWidth = 8;
            this.pictureBoxImage.IsAntiAiliasDisabled = true;

            // The middle row and column are exactly the image size, and the outer ones share the
            // remaining space equally, which centers the image.
            this.tableLayoutPanel1.RowStyles[0] = new RowStyle(SizeType.Percent, 0.5f);
            this.tableLayoutPanel1.RowStyles[1] = new RowStyle(SizeType.Absolute, imageSize.Height);
            this.tableLayoutPanel1.RowStyles[2] = new RowStyle(SizeType.Percent, 0.5f);
            this.tableLayoutPanel1.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 0.5f);
            this.tableLayoutPanel1.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, imageSize.Width);
            this.tableLayoutPanel1.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 0.5f);

            // The bitmap stays at framebuffer size, so update rectangles stay in server
            // coordinates and StretchImage does the doubling.
            var bmp = new Bitmap(this.FrameSize.Width, this.FrameSize.Height,
                                          PixelFormat.Format32bppArgb);

            using (var g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, new Rectangle(Point.Empty, bmp.Size));
                this.pictureBoxImage.Image = bmp;
            }
        }

        /// <summary>
        /// Integer division truncates: a client point (101, 57) maps to server point (50, 28) on
        /// SFP devices. Other devices use the point unchanged.
        /// </summary>
        private Point GetServerXY(int x, int y)
        {
            if (false == this.vncClient.IsSFPDevice)
            {
                return new Point(x, y);
            }

            return new Point(x / SFP_IMAGE_SCALE, y / SFP_IMAGE_SCALE);
        }

        #endregion
    }
}
