using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

using VLM;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// class that performs the logic for the CaptureStillFrame window.
    /// </summary>
    public sealed partial class CaptureStillFrame : Window, IModalProperty
    {
        private const string __MODULE_NAME__ = "VR Main";

        // image that will be saved to file.  Cannot be modified.
        private BitmapSource m_captureBmpSource;
        // checkbox label display at the bottom of the image
        private string m_curFrameLabel;
        // camera name.  Cannot be modified.
        private string m_cameraName;
        // date/time of the image.  Cannot be modified.
        private DateTime m_dateTimeTaken;

        private bool m_isRestrictedPath;

        // for singleton
        private static CaptureStillFrame m_self;

        #region IModalProperty Members
        bool IModalProperty.IsModal() { return true; }
        #endregion

        #region Constructor
        /// <summary>
        /// constructer that gets called by ViewerUI.
        /// </summary>
        public CaptureStillFrame(string ssgId, string camId)
        {
            InitializeComponent();

            // get the camera name
            m_cameraName = string.Empty;
            try
            {
                // A failed lookup is swallowed and leaves the name empty, so the dialog still
                // opens and the label falls back to the time alone.
                m_cameraName = VCM.VCM_ConfigMngr.GetInstance().GetCameraName(ssgId, camId);
            }
            catch
            {
            }

            m_curFrameLabel = string.Empty;

            // get the curent bitmap source
            Collection<VideoWindowFrameworkElement> videoWindows;
            videoWindows = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();

            BitmapSource bmpSource = null;
            DateTime dtTaken = DateTime.MinValue;
            // Only the first selected window is read; an empty selection would throw here before
            // the window is shown.
            videoWindows[0].GetDisplayedImage(ref bmpSource, ref dtTaken);

            // if the bitmap source was not null set the member variables
            if (bmpSource != null)
            {
                // Use local time when open CaptureStillFrame.
                m_dateTimeTaken = dtTaken.ToLocalTime();

                // enable buttons
                controlButtonSaveAs.IsEnabled = true;
                controlCheckBoxCameraName.IsEnabled = true;
                controlCheckBoxTimestamp.IsEnabled = true;

                // set the local control
                controlImageBitmapView.Source = bmpSource;

                // capture the bitmap source for file writting
                m_captureBmpSource = bmpSource;

                // The IsChecked value needs to be set AFTER the bitmap source gets set.
                // The event handler should not trigger the text display unless the bitmap is in view.
                controlCheckBoxCameraName.IsChecked = true;
                // Setting IsChecked raises OnCheckUncheckNameTime, which builds the label only
                // when the image Source is set, so this must come after the Source assignment.
                controlCheckBoxTimestamp.IsChecked = true;
            }
            else
            {
                // With no frame, the buttons and checkboxes stay disabled and m_captureBmpSource
                // stays null, so SaveImage returns without writing anything.
                DrawBlankImage();
            }

            // singleton
            m_self = this;
        }
        #endregion

        public static CaptureStillFrame GetInstance() { return m_self; }

        /// <summary>
        /// static helper method.
        /// </summary>
        public static bool HasInstance()
        {
            if (m_self != null)
            {
                return true;
            }
            return false;
        }

        #region local event handlers
        /// <summary>
        /// The event handler that gets called when the "Name" and "Date/Time" checkboxes has been clicked
        /// </summary>
        private void OnCheckUncheckNameTime(object sender, RoutedEventArgs e)
        {
            // reset
            m_curFrameLabel = string.Empty;

            // do something only when the bitmap was succefully translated to BitmapImage
            if (controlImageBitmapView.Source != null)
            {
                // add camera name to the frame label
                if (controlCheckBoxCameraName != null &&
                    controlCheckBoxCameraName.IsChecked == true)
                {
                    // The label is rebuilt from scratch on every toggle, camera name first, then
                    // the time appended after it.
                    m_curFrameLabel = m_cameraName;
                }
                // add the snap time to the frame label
                if (controlCheckBoxTimestamp != null &&
                    controlCheckBoxTimestamp.IsChecked == true)
                {
                    DateTime currentDt = ViewerUIUtilities.GetCurrentDateTimeFormat(m_dateTimeTaken.ToString());
                    if (string.IsNullOrEmpty(m_curFrameLabel))
                    {
                        // With no name, the time gets a leading space; with a name, they are
                        // joined by " - ", for example "Cam1 - 1/2/2020 3:04:05 PM".
                        m_curFrameLabel = " " + currentDt.ToString();
                    }
                    else
                    {
                        m_curFrameLabel = m_curFrameLabel + " - " + currentDt.ToString();
                    }
                }

                // set the frame label
                controlTextBlockFrame.Text = m_curFrameLabel;
            }
        }

        /// <summary>
        /// method for drawing a black image
        /// </summary>
        private void DrawBlankImage()
        {
            controlImageBitmapView.Width = 320;
            controlImageBitmapView.Height = 236;
        
            // create a black image and set it to the source
            RectangleGeometry rectGeometry = new RectangleGeometry(new Rect(0, 0, controlImageBitmapView.Width, controlImageBitmapView.Height));
            GeometryDrawing geoDrawing = new GeometryDrawing();
            geoDrawing.Geometry = rectGeometry;
            geoDrawing.Brush = Brushes.Black;
            DrawingImage drawingImage = new DrawingImage(geoDrawing);
            controlImageBitmapView.Source = drawingImage;
        }

        /// <summary>
        /// FileOk handler: setting e.Cancel keeps the dialog open on a restricted path, and the
        /// flag lets OnSaveAsClick skip saving if the dialog still reports success.
        /// </summary>
        private void OnSaveFile(object sender, CancelEventArgs e)
        {
            SaveFileDialog fileDlg = sender as SaveFileDialog;

            if (!ViewerUIUtilities.IsRestrictedPath(fileDlg.FileName))
            {
                m_isRestrictedPath = false;
                return;
            }

            string msg = string.Format((string)Application.Current.FindResource("MsgSaveRestrictedPath"));
            MessageBox.Show(msg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            m_isRestrictedPath = true;
            e.Cancel = true;
        }

        /// <summary>
        /// even handler for the "Save As" button
        /// </summary>
        private void OnSaveAsClick(object sender, RoutedEventArgs e)
        {
            //
            // before calling the SaveFileDialog. please memorize the current directory first.
            // Because the SaveFileDialog will change it
            //
            string currentDir = Environment.CurrentDirectory;

            // open the file dialog box
            SaveFileDialog fileDlg = new SaveFileDialog();
            fileDlg.Filter = "BMP (*.bmp, *.rle, *.dib)|*.bmp; *.rle; *.dib";
            // The handler sets m_isRestrictedPath, which is checked after ShowDialog returns.
            fileDlg.FileOk += OnSaveFile;

            // call the dialog
            if (fileDlg.ShowDialog() == true &&
                !string.IsNullOrEmpty(fileDlg.FileName) && 
                m_isRestrictedPath == false)
            {
                SaveImage(currentDir, fileDlg.FileName, false);
            }
        
            // change back to original directory since the FileDlg changes the current work dir
            Environment.CurrentDirectory = currentDir;
        }
        #endregion

        #region local methods
        /// <summary>
        /// local save method.
        /// </summary>
        private void SaveImage(string currentDir, string saveTo, bool isJoyOrKeyOperated)
        {
            //
            // for the label shadow
            //
            FormattedText shadow = new FormattedText(m_curFrameLabel,
                                                    Thread.CurrentThread.CurrentUICulture,
                                                    FlowDirection.LeftToRight,
                                                    new Typeface(this.FontFamily,
                                                                FontStyles.Normal,
                                                                FontWeights.Normal,
                                                                FontStretches.Normal),
                                                    this.FontSize,
                                                    Brushes.Black);

            //
            // for the label
            //
            FormattedText label = new FormattedText(m_curFrameLabel,
                                                    Thread.CurrentThread.CurrentUICulture,
                                                    FlowDirection.LeftToRight,
                                                    new Typeface(this.FontFamily,
                                                                FontStyles.Normal,
                                                                FontWeights.Normal,
                                                                FontStretches.Normal),
                                                    this.FontSize,
                                                    Brushes.Yellow);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingCxt = drawingVisual.RenderOpen();
            // The drawing context opened above is closed before this early return.
            if (m_captureBmpSource == null)
            {
                drawingCxt.Close();
                return;
            }

            drawingCxt.DrawImage(m_captureBmpSource, new Rect(0, 0, m_captureBmpSource.Width, m_captureBmpSource.Height));

            // Use the short enough one for checking, to make sure both of the two lines can be shown as fully as possbile.
            double x = m_captureBmpSource.Width - (label.Width + 5);
            double y = m_captureBmpSource.Height - (label.Height + 5);
            // When both name and time are shown and the full one-line label is wider than the image,
            // it is split into two lines: "name -" above and the time below, both right-aligned.
            if (x < 0 &&
                controlCheckBoxCameraName.IsChecked == true &&
                controlCheckBoxTimestamp.IsChecked == true)
            {
                FormattedText label2 = new FormattedText(m_cameraName + " -",
                                                            Thread.CurrentThread.CurrentUICulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface(this.FontFamily,
                                                                        FontStyles.Normal,
                                                                        FontWeights.Normal,
                                                                        FontStretches.Normal),
                                                            this.FontSize,
                                                            Brushes.Yellow);
                FormattedText shadow2 = new FormattedText(m_cameraName + " -",
                                                            Thread.CurrentThread.CurrentUICulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface(this.FontFamily,
                                                                        FontStyles.Normal,
                                                                        FontWeights.Normal,
                                                                        FontStretches.Normal),
                                                            this.FontSize,
                                                            Brushes.Black);

                // This line uses the raw DateTime string, while the on-screen label passes it
                // through GetCurrentDateTimeFormat first, so the two can differ.
                FormattedText label3 = new FormattedText(m_dateTimeTaken.ToString(),
                                                            Thread.CurrentThread.CurrentUICulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface(this.FontFamily,
                                                                        FontStyles.Normal,
                                                                        FontWeights.Normal,
                                                                        FontStretches.Normal),
                                                            this.FontSize,
                                                            Brushes.Yellow);
                FormattedText shadow3 = new FormattedText(m_dateTimeTaken.ToString(),
                                                            Thread.CurrentThread.CurrentUICulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface(this.FontFamily,
                                                                        FontStyles.Normal,
                                                                        FontWeights.Normal,
                                                                        FontStretches.Normal),
                                                            this.FontSize,
                                                            Brushes.Black);
                x = m_captureBmpSource.Width - (label2.Width + 5);
                // The first line sits one text height above the second line; both use the same
                // font, so their heights match.
                y = m_captureBmpSource.Height - ((label2.Height * 2) + 5);

                drawingCxt.DrawText(shadow2, new Point(x + 1, y + 1));// draws the shadow text
                drawingCxt.DrawText(label2, new Point(x, y));         // draws the label text

                x = m_captureBmpSource.Width - (label3.Width + 5);
                y = m_captureBmpSource.Height - (label3.Height + 5);

                drawingCxt.DrawText(shadow3, new Point(x + 1, y + 1));// draws the shadow text
                drawingCxt.DrawText(label3, new Point(x, y));         // draws the label text
            }
            else
            {
                drawingCxt.DrawText(shadow, new Point(x + 1, y + 1));// draws the shadow text
                drawingCxt.DrawText(label, new Point(x, y));         // draws the label text
            }

            // Close the DrawingContext to persist changes to the DrawingVisual.
            // This closes the tip of the pen, else the bitmap will be written out with the DrawingContext open.
            // ALWAYS close the DrawingContext.
            drawingCxt.Close();

            
            Stream stream = null;

            // Render of the DrawingVisual and save to file
            try
            {
                //
                // the render transform and encoder
                //
                RenderTargetBitmap rndrBmp = new RenderTargetBitmap(m_captureBmpSource.PixelWidth,
                                                                    m_captureBmpSource.PixelHeight,
                                                                    m_captureBmpSource.DpiX,
                                                                    m_captureBmpSource.DpiY,
                                                                    PixelFormats.Pbgra32);  // PixelFormats::Pbgra32
                // The render target uses the source's pixel size and DPI, so the saved file keeps
                // the frame's dimensions rather than the on-screen size.
                rndrBmp.Render(drawingVisual);
                BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
                bmpEncoder.Frames.Add(BitmapFrame.Create(rndrBmp));

                //
                // the file saver
                //
                stream = File.Create(saveTo);
                if (stream != null)
                {
                    bmpEncoder.Save(stream);
                }

                // since the SaveFileDialog will change the cur work
                // directory, this operation is necessary
                if (!isJoyOrKeyOperated && !string.IsNullOrEmpty(currentDir))
                {
                    // The joystick or keyboard path passes an empty directory and no dialog runs,
                    // so there is nothing to restore.
                    Environment.CurrentDirectory = currentDir;
                }
            }
            catch (Exception ex)
            {
                // Only an exact UnauthorizedAccessException is reported to the user; every other
                // failure is only logged.
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    MessageDisplayer.CannotSaveFileToDirectory(Application.Current.MainWindow, saveTo);
                }
                else
                {
                    VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, ex.Message);
                }
            }
            finally
            {
                // The stream is flushed and closed even when encoding fails, so the file handle is
                // released; a failed save can leave a partial file behind.
                if (stream != null)
                {
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        void OnClosed(object sender, EventArgs e)
        { 
            // singleton
            m_self = null; 
        }
        #endregion

        #region public method
        /// <summary>
        /// method for saving file
        /// </summary>
        public void SaveFileWithoutShowDialog()
        {
            //
            // generate filename
            //
            string dirPath = UIConstants.CurrentUserAppDirPath + "\\CapturedImages";
            // A restricted target makes the shortcut save return silently, with no message shown,
            // unlike the dialog path.
            if (ViewerUIUtilities.IsRestrictedPath(dirPath))
            {
                return;
            }
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            string filepath = dirPath + "\\";
            filepath += ViewerUIUtilities.GenerateValidFilename(m_cameraName, string.Empty);
            filepath += "_";
            // The name and second-resolution time form the file name, e.g.
            // "Cam1_20200102_150405.bmp"; two saves of the same frame overwrite each other through
            // File.Create.
            filepath += (m_dateTimeTaken.ToString("yyyyMMdd_HHmmss"));
            filepath += ".bmp";

            SaveImage(string.Empty, filepath, true);
        }
        #endregion
    }
}
