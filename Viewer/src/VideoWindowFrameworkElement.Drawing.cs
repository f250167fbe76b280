/*
 * Draws the video window's layers, each kept in a separate visual: the cropped video frame, the
 * black background and blank-frame overlay, the selection border, the bottom titlebar with its
 * menu icon, camera name and view-mode text and icon, a centred recording message, a status
 * message with a black shadow copy, an event-priority strip and the playback speed indicator. Each
 * drawing method reopens its visual with RenderOpen, so a call replaces that layer's earlier
 * content instead of adding to it. Several layers are shown and hidden through Opacity together
 * with matching m_is... flags. The message methods only store the text in m_message while
 * ActualWidth is still 0. The titlebar helpers position everything against
 * m_visTitlebar.ContentBounds, so DrawTitlebar fills the bar first.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {

            #region Methods
            /// <summary>
            /// Returns the part of m_imgSource chosen by m_imageToScale, written into m_writeBmp by
            /// WriteImageToBitmap, or null when there is no source image or the region fails the
            /// checks. m_imageToScale is treated as fractions of the image: Left and Top must be at
            /// least 0, Width and Height above 0, and Left+Width and Top+Height at most 1.
            /// </summary>
            private BitmapSource CropImage()
            {
                // Stays null for every rejected case, so callers must handle a null result.
                BitmapSource bms = null;
                if (m_imgSource != null)
                {
                    // Runs before the bounds check because the checked region is read only after
                    // this call with the current pixel size.
                    SetRelativeProperties(m_imgSource.PixelHeight, m_imgSource.PixelWidth);
                    double d1 = m_imageToScale.Left + m_imageToScale.Width;
                    double d2 = m_imageToScale.Top + m_imageToScale.Height;
                    // Rounding to five decimals lets sums such as 0.3 + 0.7000000001 pass the "at
                    // most 1" check instead of dropping a valid full-width crop.
                    double roundedLeftPlusWidth = Math.Round(d1, 5);
                    double roundedTopPlusHeight = Math.Round(d2, 5);
                    if (m_imageToScale.Left >= 0 && m_imageToScale.Top >= 0 && m_imageToScale.Width > 0 && m_imageToScale.Height > 0 && roundedLeftPlusWidth <= 1 && roundedTopPlusHeight <= 1)
                    {
                        // Source: http://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapsource.cropsource.aspx
                        int cropLeftX = (int)Math.Round(m_imageToScale.Left * m_imgSource.PixelWidth);
                        // Each fraction is scaled to pixels and rounded separately, so the rounded
                        // edges can end up one pixel past the image.
                        int cropTopY = (int)Math.Round(m_imageToScale.Top * m_imgSource.PixelHeight);
                        int cropWidth = (int)Math.Round(m_imageToScale.Width * m_imgSource.PixelWidth);
                        int cropHeight = (int)Math.Round(m_imageToScale.Height * m_imgSource.PixelHeight);

                        // trimming width, if it goes beyonds image width
                        if (cropLeftX + cropWidth > m_imgSource.PixelWidth)
                        {
                            // Example: a 3-pixel-wide image with Left 0.5 and Width 0.5 gives 1.5
                            // for both, which Math.Round takes to the even value 2, so 2 + 2 = 4 >
                            // 3 and the width is cut back to 1.
                            cropWidth = m_imgSource.PixelWidth - cropLeftX;
                        }
                        // trimming height, if it goes beyonds image height
                        if (cropTopY + cropHeight > m_imgSource.PixelHeight)
                        {
                            cropHeight = m_imgSource.PixelHeight - cropTopY;
                        }

                        // Pixel rectangle passed to WriteImageToBitmap, which fills m_writeBmp
                        // from the source.
                        Int32Rect sourceCrop = new Int32Rect(cropLeftX, cropTopY, cropWidth, cropHeight);

                        WriteImageToBitmap(sourceCrop);
                        // Returns the shared field, so the same bitmap object is handed out again
                        // on later calls.
                        bms = m_writeBmp;
                    }
                }
                return bms;
            }

            /// <summary>
            /// Redraws the border with the selected pen. The stroke is centred on the rectangle
            /// outline, so the rectangle is moved in by half the pen thickness and shrunk by a full
            /// thickness to keep the whole stroke inside the element. Unlike DrawBorderUnselected,
            /// this method does not change m_isSelected.
            /// </summary>
            public void DrawBorderSelected()
            {
                using (DrawingContext drawingContext = m_visBorder.RenderOpen())
                {
                    Pen pen = (Pen)FindResource("SelVWBorderPen");
                    Rect drawRectangle = m_rect;
                    // Example: pen thickness 4 and Width 200 give X = 2 and width 196, so the
                    // stroke spans 0 to 200.
                    drawRectangle.X = pen.Thickness / 2;
                    drawRectangle.Y = pen.Thickness / 2;

                    // If either dimension is below its minimum, both are reset to the minimums,
                    // which also changes the element's own size before the border is measured from
                    // it.
                    if (Width < MinWidth || Height < MinHeight)
                    {
                        Width = MinWidth;
                        Height = MinHeight;
                    }

                    drawRectangle.Width = Width - pen.Thickness;
                    drawRectangle.Height = Height - pen.Thickness;

                    drawingContext.DrawRectangle(null, pen, drawRectangle);
                }
            }

            /// <summary>
            /// Same border geometry as DrawBorderSelected but with the unselected pen, and it also
            /// clears m_isSelected.
            /// </summary>
            public void DrawBorderUnselected()
            {
                m_isSelected = false;
                using (DrawingContext drawingContext = m_visBorder.RenderOpen())
                {
                    Pen pen = (Pen)FindResource("UnselVWBorderPen");
                    Rect drawRectangle = m_rect;
                    drawRectangle.X = pen.Thickness / 2;
                    drawRectangle.Y = pen.Thickness / 2;
                    // that means only one vw is present
                    if (Width < MinWidth || Height < MinHeight)
                    {
                        Width = MinWidth;
                        Height = MinHeight;
                    }

                    drawRectangle.Width = Width - pen.Thickness;
                    drawRectangle.Height = Height - pen.Thickness;

                    drawingContext.DrawRectangle(null, pen, drawRectangle);
                }
            }

            /// <summary>
            /// A child must be registered in both the visual and the logical tree so it renders and
            /// can resolve resources through this element.
            /// </summary>
            private void AddVisual(Visual visual)
            {
                AddVisualChild(visual);
                AddLogicalChild(visual);
            }

            /// <summary>
            /// Reopening m_visVideo replaces the previous frame, and clearing both m_writeBmp and
            /// m_imgSource makes CropImage return null until a new source is set.
            /// </summary>
            private void ClearVideoImage()
            {
                using (DrawingContext drawingContext = m_visVideo.RenderOpen())
                {
                    drawingContext.DrawImage(null, m_rect);
                    m_writeBmp = null;
                    m_imgSource = null;
                }
            }

            /// <summary>
            /// Unlike ClearVideoImage, this keeps m_imgSource and shows the black blank-frame
            /// overlay, recording that state in m_isBlankVideoDisplay.
            /// </summary>
            private void RemoveVideoImage()
            {
                // show blank video image
                m_visBlankVideoImage.Opacity = 1.0;
                m_isBlankVideoDisplay = true;
                
                using (DrawingContext drawingContext = m_visVideo.RenderOpen())
                {
                    drawingContext.DrawImage(null, m_rect);
                    m_writeBmp = null;
                }
            }

            /// <summary>
            /// Fills m_rect with black so areas without video stay black.
            /// </summary>
            private void DrawBackground()
            {
                using (DrawingContext drawingContext = m_visBackground.RenderOpen())
                {
                    drawingContext.DrawRectangle(Brushes.Black, null, m_rect);
                }
            }

            /// <summary>
            /// Builds a black rectangle the size of m_rect at the origin, wraps it as a
            /// DrawingImage and draws that into m_rect. Nothing happens while the overlay visual
            /// has not been created.
            /// </summary>
            private void DrawBlankVideoImage()
            {
                if (m_visBlankVideoImage != null)
                {
                    using (DrawingContext dc = m_visBlankVideoImage.RenderOpen())
                    {
                        RectangleGeometry rg = new RectangleGeometry(new Rect(0, 0, m_rect.Width, m_rect.Height));

                        GeometryDrawing geometryDrawing = new GeometryDrawing();
                        geometryDrawing.Geometry = rg;
                        geometryDrawing.Brush = Brushes.Black;

                        DrawingImage di = new DrawingImage(geometryDrawing);
                        dc.DrawImage(di, m_rect);
                    }
                }
            }

            /// <summary>
            /// Shows or hides the centred recording message together with its black shadow. PTZ
            /// viewers never show it. Before layout, when ActualWidth is 0, the text is only stored
            /// in m_message.
            /// </summary>
            private void DrawManualRecordingMessage(string message)
            {
                // for PTZ no message will be shown
                if (m_isViewerPTZ == false)
                {
                    if (ActualWidth > 0)
                    {
                        // For this camera model, any other message is hidden while manual
                        // recording is on, so the two texts do not overlap.
                        if (m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) && m_isManualRecording == true)
                        {
                            HideMessage();
                        }

                        // The message is drawn only when it is non-empty, the camera is connected
                        // and the view is live. In every other case the message and its shadow are
                        // hidden.
                        if (!string.IsNullOrEmpty(message) && m_videoMngr.IsConnected(m_ssgId, m_camId) && m_isLive == true)
                        {
                            m_textManualRecording = new FormattedText(message, Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Application.Current.MainWindow.FontFamily.Source), m_messageTextHeight, (Brush)Application.Current.FindResource("VWMessageBrush"));
                            // this case can happen when LoadWindows has not created a videowindows. User changes a resolution align all videowindows to center
                            if (this.IsLoaded)
                            {
                                // center vertically
                                double xPos = ActualHeight / 2;
                                // center horizontally
                                double finalWidth = m_textManualRecording.Width;
                                // The text's top edge sits at half the ActualHeight, and xPos
                                // holds this vertical value despite its name. Example: ActualWidth
                                // 400 and text width 120 give leftPos 140 and MaxTextWidth 260.
                                double leftPos = 0.0;

                                if (this.ActualWidth >= finalWidth)
                                {
                                    leftPos = this.ActualWidth / 2 - finalWidth / 2;
                                }
                                else
                                {
                                    // Text wider than the window starts at the left edge.
                                    // MaxTextWidth then equals ActualWidth and, with one line
                                    // allowed, the rest is trimmed.
                                    leftPos = 0.0;
                                }

                                m_textManualRecording.MaxTextWidth = ActualWidth - leftPos;
                                this.m_textManualRecording.MaxLineCount = 1;

                                using (DrawingContext drawingContext = m_visManualRecordingMessage.RenderOpen())
                                {
                                    drawingContext.DrawText(m_textManualRecording, new Point(leftPos, xPos));
                                }

                                // The shadow is a second FormattedText in black with the same
                                // limits. It goes into its own visual one pixel right and down.
                                m_textManualRecording = new FormattedText(message, Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Application.Current.MainWindow.FontFamily.Source), m_messageTextHeight, Brushes.Black);
                                m_textManualRecording.MaxTextWidth = ActualWidth - leftPos;
                                this.m_textManualRecording.MaxLineCount = 1;

                                using (DrawingContext drawingContextShadow = m_visManualRecordingMessageShadow.RenderOpen())
                                {
                                    drawingContextShadow.DrawText(m_textManualRecording, new Point(leftPos + 1, xPos + 1));
                                }

                                m_visManualRecordingMessage.Opacity = 1.0;
                                m_visManualRecordingMessageShadow.Opacity = 1.0;
                                m_isManualRecordingMsgVisible = true;
                            }
                        }
                        else
                        {
                            m_visManualRecordingMessage.Opacity = 0.0;
                            m_visManualRecordingMessageShadow.Opacity = 0.0;
                            m_isManualRecordingMsgVisible = false;
                        }
                    }
                    else
                    {
                        m_message = message;
                    }
                }
            }

            /// <summary>
            /// Draws a one-line status message with a black shadow at the fixed m_messagePoint and
            /// m_messageShadowPoint positions. PTZ viewers never show it, and before layout it is
            /// only stored in m_message.
            /// </summary>
            public void DrawMessage(string message)
            {
                // bug 6607: display message cannot be overridden by other system message
                if (string.Compare(message, (string)Application.Current.FindResource("VWNotEnoughMemory")) == 0 && m_isLive)
                {
                    // When the live-start state is unknown (null) or true, the not-enough-memory
                    // message is dropped. It is drawn only when the manager reports false, so it
                    // does not replace other messages on a running stream.
                    if (m_videoMngr.CheckLiveVideoStarted(m_ssgId, m_camId, m_mainWindowId).HasValue)
                    {
                        // The state is queried a second time, so this value can differ from the
                        // one tested above.
                        bool? start = m_videoMngr.CheckLiveVideoStarted(m_ssgId, m_camId, m_mainWindowId);

                        if (start.GetValueOrDefault() == true && start.HasValue)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // for PTZ no message will be shown
                if (m_isViewerPTZ == false)
                {
                    if (ActualWidth > 0)
                    {
                        // VWCONN-320
                        if (m_shouldNotBeDrawn)
                        {
                            // While m_shouldNotBeDrawn is set, each call uses up one count of
                            // m_drawInvoked and draws nothing. The flag clears when the count
                            // reaches 0.
                            --m_drawInvoked;
                            if (m_drawInvoked == 0)
                            {
                                m_shouldNotBeDrawn = false;
                            }
                        }
                        else
                        {
                            m_textVideoDisplayMessage = new FormattedText(message, Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Application.Current.MainWindow.FontFamily.Source), m_messageTextHeight, (Brush)Application.Current.FindResource("VWMessageBrush"));
                            // Width is limited to the space right of the message origin, and with
                            // one line allowed, longer text is trimmed.
                            m_textVideoDisplayMessage.MaxTextWidth = ActualWidth - m_messagePointX;
                            this.m_textVideoDisplayMessage.MaxLineCount = 1;
                            using (DrawingContext drawingContext = m_visMessage.RenderOpen())
                            {
                                drawingContext.DrawText(m_textVideoDisplayMessage, new Point(m_messagePointX, m_messagePointY));
                            }

                            m_textVideoDisplayMessage = new FormattedText(message, Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Application.Current.MainWindow.FontFamily.Source), m_messageTextHeight, Brushes.Black);
                            m_textVideoDisplayMessage.MaxTextWidth = ActualWidth - m_messagePointX;
                            this.m_textVideoDisplayMessage.MaxLineCount = 1;
                            using (DrawingContext drawingContextShadow = m_visMessageShadow.RenderOpen())
                            {
                                drawingContextShadow.DrawText(m_textVideoDisplayMessage, new Point(m_messageShadowPointX, m_messageShadowPointY));
                            }

                            m_visMessage.Opacity = 1.0;
                            m_isMessageVisible = true;
                            m_visMessageShadow.Opacity = 1.0;

                            string msg = (string)Application.Current.FindResource("VWCameraControlWillBeLostIn");
                            // Compares only the resource text before its first '{', so messages
                            // from that template match whatever follows. Each match takes one
                            // count off m_drawInvoked.
                            if (message.Contains(msg.Remove(msg.IndexOf('{'))))
                            {
                                --m_drawInvoked;
                            }
                        }
                    }
                    else
                    {
                        m_message = message;
                    }
                }
            }

            // Draws the titlebar.
            public void DrawTitlebar()
            {
                #region Get ContentBounds

                // Lays out the titlebar as a strip m_titlebarHeight tall along the bottom of the
                // element. The menu icon goes on the left, the camera name after
                // m_cameraNameOffset, and the view-mode text and icon on the right.
                try
                {
                    // Before anything has been drawn, ContentBounds is empty, so the strip is
                    // built from Width and Height. Later calls keep the existing X and reset Y,
                    // width and height.
                    Rect boundsOfTitleBar;
                    using (DrawingContext titlebarBackground = m_visTitlebar.RenderOpen())
                    {
                        Rect contentBounds = m_visTitlebar.ContentBounds;
                        if (contentBounds.IsEmpty)
                        {
                            boundsOfTitleBar = new Rect(0.0, this.Height - m_titlebarHeight, this.Width, m_titlebarHeight);
                        }
                        else
                        {
                            boundsOfTitleBar = m_visTitlebar.ContentBounds;
                            boundsOfTitleBar.Y = this.Height - m_titlebarHeight;
                            boundsOfTitleBar.Width = this.Width;
                            boundsOfTitleBar.Height = m_titlebarHeight;
                        }

                        // Live view gets a black bar and recorded video gets the resource brush,
                        // so the two modes look different.
                        if (m_isLive == true)
                        {
                            titlebarBackground.DrawRectangle(Brushes.Black, null, boundsOfTitleBar);
                        }
                        else
                        {
                            titlebarBackground.DrawRectangle((Brush)Application.Current.FindResource("VideoWindowTitleBarRecordedVideo"), null, boundsOfTitleBar);
                        }
                    }

                    // The icon and text placement below reads m_visTitlebar.ContentBounds, so the
                    // bar background must be drawn and its context closed first.
                    DrawIcon(m_visMenuIcon, 5, 4, m_menuIconWidth, m_menuIconHeight, IconType.Menu);

                    // Room left for the camera name after its offset, the mode icon area and 5
                    // units of padding. In a very narrow bar this is negative, and setting a
                    // negative MaxTextWidth throws the ArgumentOutOfRangeException caught below.
                    m_textCamName.MaxTextWidth = m_visTitlebar.ContentBounds.Width - (m_cameraNameOffset + m_viewModeIconOffset + 5);
                    using (DrawingContext dc = m_visCameraName.RenderOpen())
                    {
                        Point cameraNamePosition = m_visTitlebar.ContentBounds.Location;
                        cameraNamePosition.X = m_visTitlebar.ContentBounds.X + m_cameraNameOffset;
                        cameraNamePosition.Y = m_visTitlebar.ContentBounds.Y + 2.5;
                        dc.DrawText(m_textCamName, cameraNamePosition);
                    }

                    FormattedText viewModeText = m_isLive ? m_textLiveMode : m_textPlaybackMode;
                    DrawTitleBarModeText(m_isLive, viewModeText);
                    DrawIcon(m_visViewModeIcon, m_visTitlebar.ContentBounds.Width - m_viewModeIconOffset, 3, m_viewModeIconWidth, m_viewModeIconHeight, IconType.ViewMode);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // The titlebar is left as far as it was drawn before the exception.
                    return;
                }

                #endregion
            }

            // Way to make view mode visible, even if camera name is long. 
            // Cases when we need to draw playback and live mode on titlebar.
            // 1) live video, playback mode. Camera name is longer.
            // 2) Recorded video, live mode, camera name is longer.
            // 3) Live video, playback mode, camera name is shorter.
            // 4) Live video, playback mode, camera name is longer.
            private void DrawTitleBarModeText(bool isLive, FormattedText viewModeText)
            {
                // Puts the view-mode text beside the camera name only if it fits in the name's
                // MaxTextWidth. Otherwise live view shows no mode text, and playback falls back to
                // m_textPlaybackModeShort when that fits.
                double viewModeWidth;
                bool shouldDrawNothing = false;

                viewModeWidth = viewModeText.Width;

                // Way to make view mode visible, even if camera name is long.
                if (m_textCamName.Width > m_textCamName.MaxTextWidth - viewModeWidth)
                {
                    // 1) live video, playback mode. Camera name is longer.
                    if (isLive)
                    {
                        shouldDrawNothing = true;
                    }
                    // 2) Recorded video, live mode, camera name is longer.
                    // Use short version. Nothing else will fit.
                    else if (m_textCamName.Width <= m_textCamName.MaxTextWidth - m_textPlaybackModeShort.Width)
                    {
                        viewModeText = m_textPlaybackModeShort;
                        shouldDrawNothing = false;
                    }
                    else
                    {
                        shouldDrawNothing = true;
                    }
                }
                // 3) Live video, playback mode, camera name is shorter and there should be another VW persistent, so we should draw nothing
                if (shouldDrawNothing == true)
                {
                    // Reopening the visual replaces its earlier content, so any mode text left
                    // from a previous call is removed.
                    using (DrawingContext dcd = m_visViewMode.RenderOpen())
                    {
                        Point viewModeTextPosition = m_visTitlebar.ContentBounds.Location;
                        viewModeTextPosition.X = m_visTitlebar.ContentBounds.Width - (m_viewModeIconOffset + 5);
                        viewModeTextPosition.Y = m_visTitlebar.ContentBounds.Y + 2.5;
                        dcd.DrawText(null, viewModeTextPosition);
                    }
                }
                // 4) Otherwise, we should draw view mode
                else
                {
                    using (DrawingContext dcv = m_visViewMode.RenderOpen())
                    {
                        Point viewModeTextPosition = m_visTitlebar.ContentBounds.Location;
                        viewModeTextPosition.Y = m_visTitlebar.ContentBounds.Y + 2.5;
                        // 4.1) live mode, playback on the titlebar
                        if (isLive)
                        {
                            // When live, the text starts at the fixed point left of the mode icon.
                            viewModeTextPosition.X = m_visTitlebar.ContentBounds.Width - (m_viewModeIconOffset + 5);
                            dcv.DrawText(viewModeText, viewModeTextPosition);
                        }
                        // 4.2) playback mode, live on the titlebar
                        else
                        {
                            // When not live, the text's width is subtracted, so its right edge
                            // ends at that same point whichever version was chosen.
                            viewModeTextPosition.X = m_visTitlebar.ContentBounds.Width - (m_viewModeIconOffset + 5 + viewModeText.Width);
                            dcv.DrawText(viewModeText, viewModeTextPosition);
                        }
                    }
                }
            }

            /// <summary>
            /// Prepares a strip across the top of m_rect, EventIndicatorHeight tall, filled with
            /// the converter's brush for the priority. The strip is left hidden; if the converter's
            /// result is not a Brush, the rectangle is drawn with no fill.
            /// </summary>
            private void DrawEventPriorityIndicator(EVT.EventPriority priority)
            {
                EventPriorityBrushConverter priorityConverter = new EventPriorityBrushConverter();
                Brush brush = priorityConverter.ConvertFrom(priority) as Brush;

                Rect indicatorBounds = m_rect;
                indicatorBounds.Height = (double)FindResource("EventIndicatorHeight");

                using (DrawingContext indicatorContext = m_visEventIndicator.RenderOpen())
                {
                    indicatorContext.DrawRectangle(brush, null, indicatorBounds);

                    // Drawing and hiding happen together, so a priority change alone never shows
                    // the strip.
                    m_visEventIndicator.Opacity = 0.0;
                    m_isEventIndicatorVisible = false;
                }
            }

            /// <summary>
            /// Adds two right-pointing triangles to geometry. Each tip is at a figure's start
            /// point, with the base 15 units to the left and 15 units above and below. Start points
            /// are set only when withSpeed is true, so with false the marker stays at (0,0), fails
            /// the check and nothing is added.
            /// </summary>
            private void DrawFastForward(bool withSpeed, bool isOneDigitSpeed, PathGeometry geometry)
            {
                PathFigure pathFigure = new PathFigure();
                PathFigure pathFigureMarker = new PathFigure();

                if (withSpeed)
                {
                    SetStartPointWithSpeed(isOneDigitSpeed, Playback.FastForward, ref pathFigure, ref pathFigureMarker);
                }

                // Requiring the marker tip at X >= 15 keeps its base, at X-15, from going left of
                // the element. Example: Width 200 with a one-digit speed puts the tips at 130 and
                // 113, so the triangles span 115–130 and 98–113.
                if (pathFigureMarker.StartPoint.X >= 15)
                {
                    LineSegment line1 = new LineSegment(new Point(pathFigure.StartPoint.X - 15, pathFigure.StartPoint.Y - 15), true);
                    LineSegment line2 = new LineSegment(new Point(pathFigure.StartPoint.X - 15, pathFigure.StartPoint.Y + 15), true);
                    LineSegment line3 = new LineSegment(new Point(pathFigure.StartPoint.X, pathFigure.StartPoint.Y), true);
                    pathFigure.Segments.Add(line1);
                    pathFigure.Segments.Add(line2);
                    pathFigure.Segments.Add(line3);

                    LineSegment line4 = new LineSegment(new Point(pathFigureMarker.StartPoint.X - 15, pathFigureMarker.StartPoint.Y - 15), true);
                    LineSegment line5 = new LineSegment(new Point(pathFigureMarker.StartPoint.X - 15, pathFigureMarker.StartPoint.Y + 15), true);
                    LineSegment line6 = new LineSegment(new Point(pathFigureMarker.StartPoint.X, pathFigureMarker.StartPoint.Y), true);
                    pathFigureMarker.Segments.Add(line4);
                    pathFigureMarker.Segments.Add(line5);
                    pathFigureMarker.Segments.Add(line6);

                    geometry.Figures.Add(pathFigure);
                    geometry.Figures.Add(pathFigureMarker);

                }
            }

            /// <summary>
            /// Draws the resource image for iconType into the titlebar. X is absolute, Y is an
            /// offset from the bar's top, and the size is fixed by the arguments. The resource key
            /// comes from SetStringResource.
            /// </summary>
            private void DrawIcon(DrawingVisual drawingVisual, double xAxis, double yAxis, double iconWidth, double iconHeight, IconType iconType)
            {
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    Rect iconBounds = m_visTitlebar.ContentBounds;
                    iconBounds.X = xAxis;
                    iconBounds.Y += yAxis;
                    iconBounds.Width = iconWidth;
                    iconBounds.Height = iconHeight;

                    string sr = string.Empty;
                    SetStringResource(iconType, ref sr);
                    dc.DrawImage(((Image)FindResource(sr)).Source, iconBounds);
                }
            }

            /// <summary>
            /// Adds two closed bars, each 10 wide and 30 tall, from y 12.5 to 42.5. They span
            /// Width-50 to Width-40 and Width-35 to Width-25, and each figure returns to its start
            /// point to close the outline.
            /// </summary>
            private void DrawPause(PathGeometry geometry)
            {
                PathFigure pathFigure = new PathFigure();
                PathFigure pathFigure2 = new PathFigure();

                pathFigure.StartPoint = new Point((Width - 50), 12.5);
                LineSegment line1 = new LineSegment(new Point(pathFigure.StartPoint.X, pathFigure.StartPoint.Y + 30), true);
                LineSegment line2 = new LineSegment(new Point(pathFigure.StartPoint.X + 10, pathFigure.StartPoint.Y + 30), true);
                LineSegment line3 = new LineSegment(new Point(pathFigure.StartPoint.X + 10, pathFigure.StartPoint.Y), true);
                LineSegment line4 = new LineSegment(new Point(pathFigure.StartPoint.X, pathFigure.StartPoint.Y), true);

                pathFigure.Segments.Add(line1);
                pathFigure.Segments.Add(line2);
                pathFigure.Segments.Add(line3);
                pathFigure.Segments.Add(line4);

                pathFigure2.StartPoint = new Point(Width - 35, 12.5);
                LineSegment line5 = new LineSegment(new Point(pathFigure2.StartPoint.X, pathFigure2.StartPoint.Y + 30), true);
                LineSegment line6 = new LineSegment(new Point(pathFigure2.StartPoint.X + 10, pathFigure2.StartPoint.Y + 30), true);
                LineSegment line7 = new LineSegment(new Point(pathFigure2.StartPoint.X + 10, pathFigure2.StartPoint.Y), true);
                LineSegment line8 = new LineSegment(new Point(pathFigure2.StartPoint.X, pathFigure2.StartPoint.Y), true);

                pathFigure2.Segments.Add(line5);
                pathFigure2.Segments.Add(line6);
                pathFigure2.Segments.Add(line7);
                pathFigure2.Segments.Add(line8);

                geometry.Figures.Add(pathFigure);
                geometry.Figures.Add(pathFigure2);
            }

            /// <summary>
            /// Shows the playback speed as text and an icon, or hides both at normal rate. If the
            /// camera's ssg is not among the connected ids, nothing changes. The signed integer
            /// value of m_playbackRate serves as the speed: positive means forward, negative means
            /// rewind, and PlaybackRate_0 means pause.
            /// </summary>
            private void DrawPlaybackIndicator()
            {
                Collection<string> currentSSG = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                if (currentSSG.Contains(m_ssgId) == false)
                {
                    return;
                }

                if (m_playbackRate != VVM.PlaybackRate.Normal)
                {
                    if ((m_playbackRate != VVM.PlaybackRate.None) && (m_playbackRate != VVM.PlaybackRate.PlaybackRate_0))
                    {
                        #region Show speed, if speed is not play/pause/none

                        // The label is "x" plus the absolute rate, so rate -16 gives "x16". It is
                        // turned into geometry so it can have an outline from the PlaybackBorder
                        // pen.
                        FormattedText ftextDisplayMessage = new FormattedText(
                           "x" + Math.Abs((int)m_playbackRate),
                           CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")),
                           System.Windows.FlowDirection.RightToLeft,
                           new Typeface(Application.Current.MainWindow.FontFamily, FontStyles.Normal, FontWeights.ExtraBlack, FontStretches.Normal),
                           35,
                           (Brush)Application.Current.FindResource("VideoWindowPlaybackIndicatorFill"));

                        using (DrawingContext drawingContext = m_visPlaybackText.RenderOpen())
                        {
                            // The text origin is 20 units in from the right edge and 5 units from
                            // the top.
                            Geometry textGeometry = ftextDisplayMessage.BuildGeometry(new Point(Width - 20, 5));
                            drawingContext.DrawGeometry((Brush)Application.Current.FindResource("VideoWindowPlaybackIndicatorFill"), (Pen)FindResource("PlaybackBorder"), textGeometry);
                        }

                        m_visPlaybackText.Opacity = 1;
                        #endregion
                    }
                    else
                    {
                        // Fix VWCONN-2097. Do not display playback text, if playback is paused 
                        m_visPlaybackText.Opacity = 0;
                    }

                    using (DrawingContext dc = m_visPlaybackIcon.RenderOpen())
                    {
                        PathGeometry geometry = new PathGeometry();

                        // The icon is chosen by rate: 0 draws pause, positive draws fast forward
                        // with one- or two-digit spacing at the 9 boundary, -1 draws rewind in its
                        // no-speed position, and other negatives draw rewind with spacing for one
                        // or two digits.
                        if (m_playbackRate == VVM.PlaybackRate.PlaybackRate_0)
                        {
                            DrawPause(geometry);
                        }
                        else if ((int)m_playbackRate > 0)
                        {
                            if ((int)m_playbackRate > 9)
                            {
                                DrawFastForward(true, false, geometry);
                            }
                            else
                            {
                                DrawFastForward(true, true, geometry);
                            }
                        }
                        else if ((int)m_playbackRate == -1)
                        {
                            DrawRewind(false, false, geometry);
                        }
                        else if ((int)m_playbackRate < -9)
                        {
                            DrawRewind(true, false, geometry);
                        }
                        else
                        {
                            DrawRewind(true, true, geometry);
                        }

                        dc.DrawGeometry((Brush)Application.Current.FindResource("VideoWindowPlaybackIndicatorFill"), (Pen)FindResource("PlaybackBorder"), geometry);

                        m_visPlaybackIcon.Opacity = 1;
                    }
                }
                else
                {
                    // Normal rate hides both the icon and the speed text.
                    LayoutUtilities.HidePlaybackIndicator(ref m_visPlaybackIcon, ref m_visPlaybackText);
                }
            }

            /// <summary>
            /// Adds two left-pointing triangles. Each tip is at a start point, with the base 15
            /// units to the right and 15 units above and below. Without speed, the tips sit at
            /// Width-50 and Width-33 at y 25.
            /// </summary>
            private void DrawRewind(bool withSpeed, bool isOneDigitSpeed, PathGeometry geometry)
            {
                PathFigure pathFigure = new PathFigure();
                PathFigure pathFigureMarker = new PathFigure();

                if (withSpeed)
                {
                    SetStartPointWithSpeed(isOneDigitSpeed, Playback.Rewind, ref pathFigure, ref pathFigureMarker);
                }
                else
                {
                    pathFigure.StartPoint = new Point(Width - 50, 25);
                    pathFigureMarker.StartPoint = new Point(Width - 33, 25);
                }

                // Only the first figure is checked. It is the leftmost triangle, so X > 0 keeps it
                // inside the element. Example: Width 200 with a one-digit speed gives triangles
                // spanning 100–115 and 117–132.
                if (pathFigure.StartPoint.X > 0)
                {
                    LineSegment line1 = new LineSegment(new Point(pathFigure.StartPoint.X + 15, pathFigure.StartPoint.Y + 15), true);
                    LineSegment line2 = new LineSegment(new Point(pathFigure.StartPoint.X + 15, pathFigure.StartPoint.Y - 15), true);
                    LineSegment line3 = new LineSegment(new Point(pathFigure.StartPoint.X, pathFigure.StartPoint.Y), true);
                    pathFigure.Segments.Add(line1);
                    pathFigure.Segments.Add(line2);
                    pathFigure.Segments.Add(line3);

                    LineSegment line4 = new LineSegment(new Point(pathFigureMarker.StartPoint.X + 15, pathFigureMarker.StartPoint.Y + 15), true);
                    LineSegment line5 = new LineSegment(new Point(pathFigureMarker.StartPoint.X + 15, pathFigureMarker.StartPoint.Y - 15), true);
                    LineSegment line6 = new LineSegment(new Point(pathFigureMarker.StartPoint.X, pathFigureMarker.StartPoint.Y), true);
                    pathFigureMarker.Segments.Add(line4);
                    pathFigureMarker.Segments.Add(line5);
                    pathFigureMarker.Segments.Add(line6);

                    geometry.Figures.Add(pathFigure);
                    geometry.Figures.Add(pathFigureMarker);
                }
            }

            /// <summary>
            /// Both figures get the same y, so the pair of triangles lines up horizontally.
            /// </summary>
            private void SetStartPoint(double x1, double x2, double y, ref PathFigure f1, ref PathFigure f2)
            {
                f1.StartPoint = new Point(x1, y);
                f2.StartPoint = new Point(x2, y);
            }

            /// <summary>
            /// The offsets leave room on the right for the speed text, and two-digit speeds move
            /// both figures 20 units further left. Any other playback value leaves the start points
            /// unchanged.
            /// </summary>
            private void SetStartPointWithSpeed(bool isOneDigitSpeed, Playback playback, ref PathFigure f1, ref PathFigure f2)
            {
                if (isOneDigitSpeed)
                {
                    if (playback == Playback.FastForward)
                    {
                        // For fast forward, f1 is the right triangle and f2 is the left one.
                        SetStartPoint(Width - 70, Width - 87, 25, ref f1, ref f2);
                    }
                    else if (playback == Playback.Rewind)
                    {
                        // For rewind, f1 is the left triangle and f2 the right one, so the pair
                        // covers about Width-100 to Width-68.
                        SetStartPoint(Width - 100, Width - 83, 25, ref f1, ref f2);
                    }
                }
                else
                {
                    if (playback == Playback.FastForward)
                    {
                        SetStartPoint(Width - 90, Width - 107, 25, ref f1, ref f2);
                    }
                    else if (playback == Playback.Rewind)
                    {
                        SetStartPoint(Width - 120, Width - 103, 25, ref f1, ref f2);
                    }
                }
            }

            /// <summary>
            /// Picks the image resource key from the font size, live or playback mode, icon type
            /// and whether m_viewerPTZId is set (not -1). Example: large fonts, not live, Menu
            /// gives "VWIconButtonPlaybackLarge".
            /// </summary>
            private void SetStringResource(IconType iconType, ref string stringResource)
            {
                if (m_isUseLargeFonts == true)
                {
                    // The scaled keys apply only to the view-mode icon, so with a PTZ id a Menu
                    // icon still falls through to the menu keys.
                    if (m_isLive && m_viewerPTZId != -1 && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWScaledLiveLarge";
                    }
                    else if (!m_isLive && m_viewerPTZId != -1 && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWScaledPlaybackLarge";
                    }
                    else if (m_isLive && iconType == IconType.Menu)
                    {
                        stringResource = "VWIconButtonLiveLarge";
                    }
                    else if (!m_isLive && iconType == IconType.Menu)
                    {
                        stringResource = "VWIconButtonPlaybackLarge";
                    }
                    else if (m_isLive && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWLiveLarge";
                    }
                    else
                    {
                        stringResource = "VWPlaybackLarge";
                    }
                }
                else
                {
                    if (m_isLive && m_viewerPTZId != -1 && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWScaledLive";
                    }
                    else if (!m_isLive && m_viewerPTZId != -1 && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWScaledPlayback";
                    }
                    else if (m_isLive && iconType == IconType.Menu)
                    {
                        stringResource = "VWIconButtonLive";
                    }
                    else if (!m_isLive && iconType == IconType.Menu)
                    {
                        stringResource = "VWIconButtonPlayback";
                    }
                    else if (m_isLive && iconType == IconType.ViewMode)
                    {
                        stringResource = "VWLive";
                    }
                    else
                    {
                        stringResource = "VWPlayback";
                    }
                }
            }

            /// <summary>
            /// Overwrites the points of the first seven segments with fixed values. The figure must
            /// have at least seven segments and each must be a LineSegment, or the index or the
            /// cast throws. The points mirror about y = 0 and are furthest right at (14, 0),
            /// between (0, -7) and (0, 7).
            /// </summary>
            private void ResetArrowValues(PathFigure pathFigure)
            {
                LineSegment line1 = (LineSegment)pathFigure.Segments[0];
                line1.Point = new Point(0, -1);

                LineSegment line2 = (LineSegment)pathFigure.Segments[1];
                line2.Point = new Point(0, -1);

                LineSegment line3 = (LineSegment)pathFigure.Segments[2];
                line3.Point = new Point(0, -7);

                LineSegment line4 = (LineSegment)pathFigure.Segments[3];
                line4.Point = new Point(14, 0);

                LineSegment line5 = (LineSegment)pathFigure.Segments[4];
                line5.Point = new Point(0, 7);

                LineSegment line6 = (LineSegment)pathFigure.Segments[5];
                line6.Point = new Point(0, 1);

                LineSegment line7 = (LineSegment)pathFigure.Segments[6];
                line7.Point = new Point(0, 1);
            }

            #endregion
    }
}
