/*
 * Attaches callouts to video windows in a layout grid and also handles directional selection,
 * z-order and background layout loading. Each CalloutInfo in m_calloutInfoList links a video
 * window to a draggable pointer image, a Callout shape drawn between them, a blinking opacity
 * storyboard and the window's remembered large and small sizes. The pointer mouse handlers work as
 * a set: press records the grab point, move draws a rubberband and a dotted preview callout, and
 * release commits the new pointer position or toggles the window's size. DisplayCallout and
 * ReDrawCallout keep each callout's geometry and large/small state in step with the window.
 * Joystick or key selection sorts a snapshot in m_videoWindowList and then steps through it, while
 * a worker thread loads layout folders and signals a wait event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net.Sockets;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Threading;
using System.Reflection;
using System.Collections.ObjectModel;

using ViewerComm.CMN;
using EVT;
using LYT;
using VIO;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using System.IO.IsolatedStorage;

using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Automation;


namespace Viewer
{
    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        public delegate double GetMainWindowWidthHandler();
        /// <summary>
        /// Returns camera ids grouped per video window; the matching callback below receives such a
        /// collection to delete camera events for.
        /// </summary>
        public delegate System.Collections.ObjectModel.Collection<EVT.GroupCameraIds> GetAllCurrentVideoWindowIdsDelegate();
        public delegate void DeleteCameraEventsCB(System.Collections.ObjectModel.Collection<EVT.GroupCameraIds> ssCamList);

        private delegate void AlertToEventDelegate();
        private delegate void ClearCollectionViewSourceDelegate();

        /// <summary>
        /// Finds the CalloutInfo whose Pointer was pressed and stores the press position relative
        /// to the pointer and to its parent Grid. It then sets IsMouseDown, which
        /// OnPointerMouseMove requires before it will drag that pointer.
        /// </summary>
        private void OnPointerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeselectAllVW(m_srcCurView);
            Image pointer = e.Source as Image;

            if (pointer != null)
            {
                foreach (CalloutInfo info in m_calloutInfoList)
                {
                    if (pointer == info.Pointer)
                    {
                        info.PrevPointerPoint = e.GetPosition(info.Pointer);
                        Point p = e.GetPosition((Grid)info.Pointer.Parent);
                        info.PrevGridPoint = p;
                        info.IsMouseDown = true;
                        break;
                    }
                }
                // Marked handled only when the source is an Image, so a press on a pointer does
                // not also reach handlers further up the element tree.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Drags a pointer while the left button is held after a press on it. The new top-left is
        /// the cursor's grid position minus the grab offset (PrevGridPoint minus the pointer's
        /// margin), clamped at 0 on each axis. For example, with margin (100,200) and a press at
        /// (110,215), the offset is (10,15); a cursor at (150,240) gives (140,225), and a cursor at
        /// (5,5) gives (-5,-10), which clamps to (0,0). The pointer's own margin is not changed
        /// until button release, so the offset stays fixed for the whole drag.
        /// </summary>
        private void OnPointerMouseMove(object sender, MouseEventArgs e)
        {
            Image pointer = e.Source as Image;
            if (pointer != null && e.LeftButton == MouseButtonState.Pressed)
            {
                Point p = e.GetPosition((Grid)pointer.Parent);
                foreach (CalloutInfo info in m_calloutInfoList)
                {
                    if (pointer == info.Pointer && info.IsMouseDown == true)
                    {
                        // Capture keeps move and button-up events going to this pointer even when
                        // the cursor leaves it; OnPointerMouseLeftButtonUp releases the capture.
                        Mouse.Capture(info.Pointer);
                        Thickness thick = new Thickness();
                        // Starting from the pointer's current margin carries its Right and Bottom
                        // values into the candidate position.
                        thick = pointer.Margin;
                        thick.Top = p.Y;
                        thick.Left = p.X;
                        if (thick.Top - (info.PrevGridPoint.Y - info.Pointer.Margin.Top) >= 0)
                        {
                            thick.Top = thick.Top - (info.PrevGridPoint.Y - info.Pointer.Margin.Top);
                        }
                        else
                        {
                            thick.Top = 0;
                        }

                        if (thick.Left - (info.PrevGridPoint.X - info.Pointer.Margin.Left) >= 0)
                        {
                            thick.Left = thick.Left - (info.PrevGridPoint.X - info.Pointer.Margin.Left);
                        }
                        else
                        {
                            thick.Left = 0;
                        }
                        
                        // The rubberband is keyed by the window id, which lets the button-up
                        // handler find it with GetPointerRubberband and use its margin as the
                        // committed position.
                        ViewerUIUtilities.DrawPointerRubberband((Grid)info.Pointer.Parent, 
                            thick, info.Pointer.Width, info.Pointer.Height, info.VW.VideoWindowId);

                        // The first move of a drag creates a transparent dotted preview callout
                        // and an outline of the video window; later moves only reposition the
                        // preview. The callout's anchor is the pointer's horizontal centre and a
                        // quarter of its height; for a 24x38 pointer that is margin plus (12,
                        // 9.5).
                        if (info.CalloutForDot == null)
                        {
                            Callout callout = new Callout();
                            callout.Background = Brushes.Transparent;
                            callout.SetPenStyleForDot();
                            callout.SetPosition(info.VW.Margin.Left, info.VW.Margin.Top, 
                                info.VW.Width, info.VW.Height, thick.Left + info.Pointer.Width / 2,
                                thick.Top + info.Pointer.Height / 4);
                            callout.HorizontalAlignment = HorizontalAlignment.Left;
                            callout.VerticalAlignment = VerticalAlignment.Top;
                            this.m_srcCurView.controlGridTabLayout.Children.Add(callout);
                            info.CalloutForDot = callout;

                            // The outline is a window-sized RectangleGeometry stroked with the
                            // RubberbandPen resource and has no fill. It is painted through a
                            // DrawingBrush onto a Rectangle placed at the window's margin and is
                            // stored in VWRubberband so button-up can remove it.
                            GeometryDrawing groupline = new GeometryDrawing(
                                null,
                                (Pen)Application.Current.FindResource("RubberbandPen"),  // Pen
                                new RectangleGeometry(new Rect(0, 0, info.VW.Width, info.VW.Height), 0, 0));
                            DrawingGroup group = new DrawingGroup();
                            group.Children.Add(groupline);

                            DrawingBrush brush = new DrawingBrush();
                            brush.Drawing = group;

                            Rectangle rec = new Rectangle();
                            rec.HorizontalAlignment = HorizontalAlignment.Left;
                            rec.VerticalAlignment = VerticalAlignment.Top;
                            rec.SnapsToDevicePixels = true;
                            rec.Fill = brush;
                            rec.Width = info.VW.Width;
                            rec.Height = info.VW.Height;
                            rec.Margin = info.VW.Margin;
                            this.m_srcCurView.controlGridTabLayout.Children.Add(rec);
                            info.VWRubberband = rec;
                        }
                        else
                        {
                            info.CalloutForDot.SetPosition(info.VW.Margin.Left, info.VW.Margin.Top,
                                info.VW.Width, info.VW.Height, thick.Left + info.Pointer.Width / 2,
                                thick.Top + info.Pointer.Height / 4);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a press on a pointer. If a pointer rubberband exists for the window, the pointer
        /// was dragged: its margin is committed, the callout is redrawn and the temporary preview
        /// elements are removed. With no rubberband, the press counts as a click and toggles the
        /// window between its stored small and large sizes. In both cases the callout is restyled
        /// as unfocused, the window is brought forward and the grid size is readjusted.
        /// </summary>
        private void OnPointerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image pointer = e.Source as Image;

            if (pointer != null)
            {
                foreach (CalloutInfo info in m_calloutInfoList)
                {
                    if (pointer == info.Pointer)
                    {
                        info.IsMouseDown = false;
                        Mouse.Capture(null);

                        Rectangle rect = ViewerUIUtilities.GetPointerRubberband(this.m_srcCurView.controlGridTabLayout,
                            info.VW.VideoWindowId);
                        
                        if (rect != null)
                        {
                            Thickness thick = rect.Margin;
                            Thickness p = pointer.Margin;
                            // Only a real change of position marks the layout as modified; a drag
                            // that ends on the starting margin leaves the status alone.
                            if (!p.Equals(thick))
                            {
                                info.Pointer.Margin = thick;
                                info.Callout.SetPosition(info.VW.Margin.Left, info.VW.Margin.Top, 
                                    info.VW.Width, info.VW.Height, 
                                    info.Pointer.Margin.Left + info.Pointer.Width / 2,
                                    info.Pointer.Margin.Top + info.Pointer.Height / 4);
                                this.SetCurrentLytStatus(true, LayoutStatus.MODIFIED);
                            }

                            ViewerUIUtilities.DeletePointerRubberband(this.m_srcCurView.controlGridTabLayout, 
                                info.VW.VideoWindowId);
                            if (info.CalloutForDot != null)
                            {
                                this.m_srcCurView.controlGridTabLayout.Children.Remove(info.CalloutForDot);
                                info.CalloutForDot = null;
                            }
                            if (info.VWRubberband != null)
                            {
                                this.m_srcCurView.controlGridTabLayout.Children.Remove(info.VWRubberband);
                                info.VWRubberband = null;
                            }
                        }
                        else if (info.IsLarge == false)
                        {
                            // Click while small: the current size is saved as the small size and
                            // the stored large size is applied. Clearing IsLargeByEvent marks this
                            // enlargement as user-made, so DisplayCallout(false) will not shrink
                            // it back.
                            info.SmallVWWidth = info.VW.Width;
                            info.SmallVWHeight = info.VW.Height;
                            info.VW.Width = info.LargeVWWidth;
                            info.VW.Height = info.LargeVWHeight;
                            info.IsLarge = true;
                            info.IsLargeByEvent = false;
                        }
                        else
                        {
                            // Click while large: the current size is saved as the large size
                            // before the small size is restored, so any resize made while the
                            // window was large is kept for the next toggle.
                            info.LargeVWWidth = info.VW.Width;
                            info.LargeVWHeight = info.VW.Height;
                            info.VW.Width = info.SmallVWWidth;
                            info.VW.Height = info.SmallVWHeight;
                            info.IsLarge = false;
                        }

                        BringCalloutToFront(info.VW, false);
                        this.m_srcCurView.BringVWToFront(info.VW);
                        this.AutoAdjustLayoutGridSize();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks right-button events on pointers and callouts handled so they do not reach handlers
        /// further up the element tree.
        /// </summary>
        private void OnPointerMouseRightButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Drives a callout from events for one window; it does nothing if the window has no
        /// CalloutInfo. Passing true enlarges a small window, flags the enlargement as event-made,
        /// brings the callout forward in focused style and starts the pointer blinking. Passing
        /// false shrinks the window only if the event made it large, then clears the flag and stops
        /// the blinking. A user-enlarged window therefore stays large.
        /// </summary>
        public void DisplayCallout(VideoWindowFrameworkElement videoWindow, bool isLarge)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (videoWindow == info.VW)
                {
                    if (isLarge == true)
                    {
                        if (info.IsLarge == false)
                        {
                            info.SmallVWWidth = info.VW.Width;
                            info.SmallVWHeight = info.VW.Height;
                            info.VW.Width = info.LargeVWWidth;
                            info.VW.Height = info.LargeVWHeight;
                            info.IsLarge = true;
                            info.IsLargeByEvent = true;
                        }

                        BringCalloutToFront(info.VW, true);
                        this.m_srcCurView.BringVWToFront(info.VW);
                        info.Storyboard.Begin();
                    }
                    else
                    {
                        if (info.IsLarge == true && info.IsLargeByEvent == true)
                        {
                            info.LargeVWWidth = info.VW.Width;
                            info.LargeVWHeight = info.VW.Height;
                            info.VW.Width = info.SmallVWWidth;
                            info.VW.Height = info.SmallVWHeight;
                            info.IsLarge = false;
                        }
                        info.IsLargeByEvent = false;
                        info.Storyboard.Stop();
                    }
                    // Redraws the callout with the size-change check so the large/small
                    // bookkeeping reflects the window's new size.
                    ReDrawCallout(info.VW, true);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the callout to the window's current bounds and the pointer's anchor. When
        /// isVWSizeChange is true, it also reclassifies the window if it now lies past the other
        /// stored size in both width and height. For example, with small 200x150, large 400x300 and
        /// IsLarge true, a resize to 180x120 makes IsLarge false, large 200x150 and small 180x120.
        /// Crossing the threshold in only one dimension leaves the state unchanged.
        /// </summary>
        public void ReDrawCallout(VideoWindowFrameworkElement videoWindow, bool isVWSizeChange)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (videoWindow == info.VW)
                {
                    info.Callout.SetPosition(videoWindow.Margin.Left, videoWindow.Margin.Top,
                        videoWindow.Width, videoWindow.Height,
                        info.Pointer.Margin.Left + info.Pointer.Width / 2,
                        info.Pointer.Margin.Top + info.Pointer.Height / 4);
                    if (isVWSizeChange == false)
                    {
                        break;
                    }

                    if (info.IsLarge == true)
                    {
                        if (videoWindow.Width < info.SmallVWWidth && videoWindow.Height < info.SmallVWHeight)
                        {
                            info.IsLarge = false;
                            info.LargeVWWidth = info.SmallVWWidth;
                            info.LargeVWHeight = info.SmallVWHeight;
                            info.SmallVWWidth = videoWindow.Width;
                            info.SmallVWHeight = videoWindow.Height;
                        }
                    }
                    else
                    {
                        if (videoWindow.Width > info.LargeVWWidth && videoWindow.Height > info.LargeVWHeight)
                        {
                            info.IsLarge = true;
                            info.SmallVWWidth = info.LargeVWWidth;
                            info.SmallVWHeight = info.LargeVWHeight;
                            info.LargeVWWidth = videoWindow.Width;
                            info.LargeVWHeight = videoWindow.Height;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Removes a window's callout. The window is first set to its stored large size whatever
        /// IsLarge says. The pointer and callout are removed through the given layout, the entry is
        /// dropped from the list and the window's callout menu item is unchecked. If the window has
        /// no entry, nothing happens.
        /// </summary>
        public void DeleteCalloutInfo(VideoWindowFrameworkElement videoWindow, LayoutScrollViewer layout, bool shouldUpdateLayoutStatus)
        {
            CalloutInfo matchedVW = null;
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (videoWindow == info.VW)
                {
                    matchedVW = info;
                    break;
                }
            }

            if (matchedVW != null)
            {
                matchedVW.VW.Width = matchedVW.LargeVWWidth;
                matchedVW.VW.Height = matchedVW.LargeVWHeight;

                layout.RemoveCallout(matchedVW.Pointer, matchedVW.Callout);
                m_calloutInfoList.Remove(matchedVW);
                matchedVW.VW.MenuItemCalloutModeInVideoWindow.IsChecked = false;

                // Removals made while the tab is closing never mark the layout as modified, even
                // when shouldUpdateLayoutStatus is true.
                if (this.m_tabClosing == false)
                {
                    if (shouldUpdateLayoutStatus == true)
                    {
                        this.SetCurrentLytStatus(true, LayoutStatus.MODIFIED);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a window's pointer and callout to the end of the grid's Children, where they draw
        /// above children added earlier that have the same ZIndex. Focus selects the pointer image
        /// resource and the callout's fill and pen style. Each element is removed before it is
        /// re-added, because adding an element that is already a child throws. Whichever element is
        /// re-added second ends up on top.
        /// </summary>
        public void BringCalloutToFront(VideoWindowFrameworkElement videoWindow, bool isFocused)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (videoWindow == info.VW)
                {
                    // If the callout pin is inside the callout,
                    // we should move callout pointet first
                    // because the events would be captured by pointer
                    if (info.Callout.IsPinInsideCallout() == true)
                    {
                        this.m_srcCurView.controlGridTabLayout.Children.Remove(info.Pointer);
                        if (isFocused == true)
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageSelectedCalloutPointerInBrushes")).Source;
                        }
                        else
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageNotSelectedCalloutPointerInBrushes")).Source;
                        }
                        this.m_srcCurView.controlGridTabLayout.Children.Add(info.Pointer);
                        
                        this.m_srcCurView.controlGridTabLayout.Children.Remove(info.Callout);
                        info.Callout.Background = GetCalloutColor(isFocused);
                        info.Callout.SetPenStyleForFocus(isFocused);
                        this.m_srcCurView.controlGridTabLayout.Children.Add(info.Callout);
                    }
                    else
                    {
                        this.m_srcCurView.controlGridTabLayout.Children.Remove(info.Callout);
                        info.Callout.Background = GetCalloutColor(isFocused);
                        info.Callout.SetPenStyleForFocus(isFocused);
                        this.m_srcCurView.controlGridTabLayout.Children.Add(info.Callout);

                        this.m_srcCurView.controlGridTabLayout.Children.Remove(info.Pointer);
                        if (isFocused == true)
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageSelectedCalloutPointerInBrushes")).Source;
                        }
                        else
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageNotSelectedCalloutPointerInBrushes")).Source;
                        }
                        this.m_srcCurView.controlGridTabLayout.Children.Add(info.Pointer);
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Restyles a window's pointer and callout as unfocused without changing their order in the
        /// grid. Each change is made only if the element is currently a child of the grid.
        /// </summary>
        public void UnfocusCallout(VideoWindowFrameworkElement videoWindow)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (videoWindow == info.VW)
                {
                    if (info.Callout.IsPinInsideCallout() == true)
                    {
                        if (this.m_srcCurView.controlGridTabLayout.Children.Contains(info.Pointer) == true)
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageNotSelectedCalloutPointerInBrushes")).Source;
                        }

                        if (this.m_srcCurView.controlGridTabLayout.Children.Contains(info.Callout) == true)
                        {
                            info.Callout.Background = GetCalloutColor(false);
                            info.Callout.SetPenStyleForFocus(false);
                        }
                    }
                    else
                    {
                        if (this.m_srcCurView.controlGridTabLayout.Children.Contains(info.Callout) == true)
                        {
                            info.Callout.Background = GetCalloutColor(false);
                            info.Callout.SetPenStyleForFocus(false);
                        }

                        if (this.m_srcCurView.controlGridTabLayout.Children.Contains(info.Pointer) == true)
                        {
                            info.Pointer.Source = ((Image)Application.Current.FindResource(
                                "ImageNotSelectedCalloutPointerInBrushes")).Source;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Places a pointer 50 units below the window's bottom edge, or 50 units above its top edge
        /// when the gap below to the grid bottom is 50 or less. Left, Right and Bottom are copied
        /// from the window's margin. For example, with grid height 600, a window at top 400 and
        /// height 180 has its bottom at 580, leaving 20 below, so Top becomes 350. A window at top
        /// 100 and height 200 gets Top 350 from its bottom at 300.
        /// </summary>
        private Thickness CalcPointerMargin(VideoWindowFrameworkElement videoWindow)
        {
            Thickness p = videoWindow.Margin;
            double bottom = videoWindow.Margin.Top + videoWindow.Height;

            if (this.m_srcCurView.controlGridTabLayout.Height - bottom <= 50)
            {
                p.Top = videoWindow.Margin.Top - 50;
            }
            else
            {
                p.Top = bottom + 50;
            }
            return p;
        }

        /// <summary>
        /// Recomputes every callout from its window's current bounds and pointer anchor, without
        /// the large/small reclassification that ReDrawCallout performs.
        /// </summary>
        private void ReDrawAllCallout()
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                info.Callout.SetPosition(info.VW.Margin.Left, info.VW.Margin.Top, 
                    info.VW.Width, info.VW.Height, info.Pointer.Margin.Left + info.Pointer.Width / 2,
                    info.Pointer.Margin.Top + info.Pointer.Height / 4);
            }
        }

        /// <summary>
        /// Returns a new brush on each call: RGB(75,190,200) when focused, black otherwise.
        /// </summary>
        private SolidColorBrush GetCalloutColor(bool isFocused)
        {
            SolidColorBrush brush = new SolidColorBrush();
            if (isFocused == true)
            {
                brush.Color = Color.FromRgb(75, 190, 200);
            }
            else
            {
                brush.Color = Colors.Black;
            }
            return brush;
        }

        /// <summary>
        /// Creates and registers the callout for a window: a 24x38 pointer image at the given
        /// position with its mouse handlers wired up, and an unfocused Callout linking it to the
        /// window. The callout is added to the grid before the pointer, so the pointer draws above
        /// it. The given sizes and isLarge are stored as they are; IsLargeByEvent starts false.
        /// </summary>
        private void SetCalloutInfo(VideoWindowFrameworkElement videoWindow, bool isLarge, double largeVWWidth, double largeVWHeight,
            double smallVWWidth, double smallVWHeight, double pointerPosX, double pointerPosY)
        {
            CalloutInfo info = new CalloutInfo();
            Image pointer = new Image();
            pointer.Height = 38;
            pointer.Width = 24;
            pointer.Source = ((Image)Application.Current.FindResource(
                "ImageNotSelectedCalloutPointerInBrushes")).Source;
            // Top and Left are overwritten below, so only the window margin's Right and Bottom
            // carry over to the pointer.
            Thickness thick = videoWindow.Margin;
            thick.Top = pointerPosY;
            thick.Left = pointerPosX;
            pointer.Margin = thick;
            pointer.HorizontalAlignment = HorizontalAlignment.Left;
            pointer.VerticalAlignment = VerticalAlignment.Top;
            pointer.MouseMove += new MouseEventHandler(OnPointerMouseMove);
            pointer.MouseLeftButtonDown += new MouseButtonEventHandler(OnPointerMouseLeftButtonDown);
            pointer.MouseLeftButtonUp += new MouseButtonEventHandler(OnPointerMouseLeftButtonUp);
            pointer.MouseRightButtonUp += new MouseButtonEventHandler(OnPointerMouseRightButton);
            pointer.MouseRightButtonDown += new MouseButtonEventHandler(OnPointerMouseRightButton);

            Callout callout = new Callout();
            callout.Background = GetCalloutColor(false);
            callout.SetPosition(videoWindow.Margin.Left, videoWindow.Margin.Top,
                videoWindow.Width, videoWindow.Height,
                pointer.Margin.Left + pointer.Width / 2, pointer.Margin.Top + pointer.Height/4);
            callout.HorizontalAlignment = HorizontalAlignment.Left;
            callout.VerticalAlignment = VerticalAlignment.Top;
            callout.MouseLeftButtonUp += new MouseButtonEventHandler(OnCalloutMouseLeftButtonUp);
            callout.MouseRightButtonUp += new MouseButtonEventHandler(OnPointerMouseRightButton);
            this.m_srcCurView.controlGridTabLayout.Children.Add(callout);
            this.m_srcCurView.controlGridTabLayout.Children.Add(pointer);

            this.m_srcCurView.BringVWToFront(videoWindow);

            // The pointer fades from 0 to 1 opacity over 0.75 s, reverses and repeats forever. The
            // storyboard is only stored here; DisplayCallout starts and stops it.
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            Storyboard.SetTarget(doubleAnimation, pointer);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(UIElement.OpacityProperty));
            doubleAnimation.From = 0.0;
            doubleAnimation.To = 1.0;
            doubleAnimation.Duration = TimeSpan.FromSeconds(0.75);
            doubleAnimation.AutoReverse = true;
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(doubleAnimation);

            info.Callout = callout;
            info.Pointer = pointer;
            info.VW = videoWindow;
            info.IsLarge = isLarge;
            info.IsLargeByEvent = false;
            info.LargeVWWidth = largeVWWidth;
            info.LargeVWHeight = largeVWHeight;
            info.SmallVWWidth = smallVWWidth;
            info.SmallVWHeight = smallVWHeight;
            info.Storyboard = storyboard;

            m_calloutInfoList.Add(info);
        }

        /// <summary>
        /// Shows a dotted, transparent preview callout from a candidate window rectangle, given by
        /// the Left and Top of thick and by vwWidth and vwHeight, to the window's current pointer.
        /// It is created on the first call and only repositioned after that. Calls with a
        /// non-positive width or height change nothing. DeleteCalloutRubberband removes the
        /// preview.
        /// </summary>
        public void DrawCalloutRubberband(VideoWindowFrameworkElement videoWindow, Thickness thick, double vwWidth, double vwHeight)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (info.VW == videoWindow && vwWidth > 0 && vwHeight > 0)
                {
                    if (info.CalloutForDot == null)
                    {
                        Callout callout = new Callout();
                        callout.Background = Brushes.Transparent;
                        callout.SetPenStyleForDot();
                        callout.SetPosition(thick.Left, thick.Top,
                            vwWidth, vwHeight, info.Pointer.Margin.Left + info.Pointer.Width / 2,
                            info.Pointer.Margin.Top + info.Pointer.Height / 4);
                        callout.HorizontalAlignment = HorizontalAlignment.Left;
                        callout.VerticalAlignment = VerticalAlignment.Top;
                        this.m_srcCurView.controlGridTabLayout.Children.Add(callout);
                        info.CalloutForDot = callout;
                    }
                    else
                    {
                        info.CalloutForDot.SetPosition(thick.Left, thick.Top,
                            vwWidth, vwHeight, info.Pointer.Margin.Left + info.Pointer.Width / 2,
                            info.Pointer.Margin.Top + info.Pointer.Height / 4);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Clears dotted previews only for windows that are currently selected.
        /// </summary>
        public void DeleteCalloutRubberbandForAllVWs()
        {
            Collection<VideoWindowFrameworkElement> selectedVWList = GetSelectedVideoWindows();
            foreach (var vw in selectedVWList)
            {
                DeleteCalloutRubberband(vw);
            }
        }

        /// <summary>
        /// Removes only the dotted preview callout; the window outline kept in VWRubberband is not
        /// touched here.
        /// </summary>
        public void DeleteCalloutRubberband(VideoWindowFrameworkElement videoWindow)
        {
            foreach (CalloutInfo info in m_calloutInfoList)
            {
                if (info.VW == videoWindow)
                {
                    if (info.CalloutForDot != null)
                    {
                        this.m_srcCurView.controlGridTabLayout.Children.Remove(info.CalloutForDot);
                        info.CalloutForDot = null;
                    }
                    break;
                }
            }
        }

        #region Order Setting and Selecting
        
        /// <summary>
        /// Holds a point and its order index. Because this is a struct, a change made through a
        /// copy, such as one read out of a list, does not alter the stored element.
        /// </summary>
        private struct ArrangeVWPoint
        {
            Point m_p;
            public Point VWPoint
            {
                get
                {
                    return m_p;
                }
                set
                {
                    m_p = value;
                }
            }

            int m_index;
            /// <summary>
            /// Index means location order between VideoWindows 
            /// on certain direction plane.
            /// </summary>
            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }
        }

        /// <summary>
        /// Initialize order criterion by arrange VideoWindow positions with direction.
        /// </summary>
        /// <param name="selectionDirection">Direction for arrange VideoWindow position</param>
        private void SetOrder(string selectionDirection)
        {
            // Sorts m_videoWindowList in place with the VideoWindowPositionSort comparer matching
            // the direction. With exactly one window selected, each of the four directions has its
            // own comparer. Otherwise Upward and Left share one comparer, as do Downward and
            // Right. An unrecognised direction leaves the list order unchanged.
            if (string.IsNullOrEmpty(selectionDirection))
            {
                return;
            }

            if (m_videoWindowList == null)
            {
                return; // transition escape
            }

            if (IsOnlyOneVWSelected())      // the entire arrange is possible
            {
                // point arrange in entire VideoWindows
                switch (selectionDirection)
                {
                    case "Upward":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.DescendingOrderByMarginLeft());
                        break;
                    case "Downward":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.AscendingOrderByMarginLeft());
                        break;
                    case "Left":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.DescendingOrderByMarginTop());
                        break;
                    case "Right":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.AscendingOrderByMarginTop());
                        break;
                    default:
                        break;
                }
            }
            else   // it's limited VideoWindows which the direction center is selected VideoWindow
            {
                // Point arrange in selection base
                switch (selectionDirection)
                {
                    case "Upward":
                    case "Left":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.DescendingOrderByMarginLeft());
                        break;
                    case "Downward":
                    case "Right":
                        m_videoWindowList.Sort(new VideoWindowPositionSort.AscendingOrderByMarginLeft());
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Select VideoWindow using joystick or short key
        /// </summary>
        /// <param name="selectionDirection">Select direction messy</param>
        public void SelectVideoWindowViaJoyOrKey(string selectionDirection)
        {
            // Counts tabs up to the selected one to find the active layout index. If no tab is
            // selected, the count equals the number of tabs; if there is no tab control, it stays
            // 0. The index is used directly on ActiveLytList, so the tabs must be in the same
            // order as that list.
            TabControl tabctrl = this.TabControl;
            int curActLytIdx = 0;
            if (tabctrl != null)
            {
                foreach (TabItem tabitem in tabctrl.Items)
                {
                    if (tabitem.IsSelected)
                    {
                        break;
                    }
                    ++curActLytIdx;
                }
            }

            // Keyboard or joystick navigation pauses a running dynamic layout sequence.
            if (this.ActiveLytList[curActLytIdx].Type == LayoutType.Dynamic && !ViewerUIUtilities.IsLayoutSequencePaused(this))
            {
                this.PauseCurrentLytSeq();
            }

            // With no video windows there is nothing to select, and the rest is skipped.
            if (m_srcCurView.VideoWindows.Count != 0)
            {
                int index = 0;
                // Any exception in this block is swallowed, so the selection stays as far as the
                // steps got before the failure.
                try
                {
                    // A copy is sorted so that ordering for navigation does not reorder the view's
                    // own VideoWindows collection.
                    m_videoWindowList =
                        new List<VideoWindowFrameworkElement>(m_srcCurView.VideoWindows);

                    // Order VideoWindows organize to arrange
                    this.SetOrder(selectionDirection);

                    // When zero or several windows are selected, one end of the sorted list is
                    // selected. When exactly one is selected, the next window in sorted order is
                    // chosen, wrapping around. For example, in sorted [A,B,C], B moves to C and C
                    // moves to A. The direction only affects the sort, which decides what "next"
                    // means.
                    if (this.IsOnlyOneVWSelected() == false)   // It can't move selected VideoWindow by limitation
                    {
                        // Select and show VideoWindow directionally
                        this.SelectAndBringFrontVW(selectionDirection);
                    }
                    else    // Re-select VideoWindow
                    {
                        foreach (VideoWindowFrameworkElement videoWindow in m_videoWindowList)
                        {
                            if (videoWindow.IsSelected)
                            {
                                DeselectAllVW(m_srcCurView);
                                if (index == m_videoWindowList.Count - 1)   // index that reached out of range
                                {
                                    m_videoWindowList[0].SelectVideoWindow();
                                }
                                else
                                {
                                    m_videoWindowList[index + 1].SelectVideoWindow();
                                }

                                // Show selected VideoWindow in front of all VideoWindows
                                Collection<VideoWindowFrameworkElement> selectedVW = GetSelectedVideoWindows();
                                m_srcCurView.BringVWToFront(selectedVW.First());

                                selectedVW.First().BringIntoView();
                                break;
                            }
                            index++;
                        }
                    }
                }
                catch
                {
                    // Nothing to do.
                }
            }
        }

        /// <summary>
        /// Determine if last selected VideoWindow is alone or not
        /// </summary>
        /// <returns>
        /// if it's true, the selected VideoWindow is alone
        /// </returns>
        private bool IsOnlyOneVWSelected()
        {
            // Returns true only when exactly one window in the snapshot is selected. It returns
            // false as soon as a second selected window is counted, and also when none is selected
            // or no snapshot exists.
            if (m_videoWindowList == null)
            {
                return false;   // transition escape
            }

            int numberOfSelected = 0;   // Following number of selected VideoWindows
            bool hasSelectedVideoWindow = false;    // Determine selected VideoWindow or not

            // Calculate number of selected VideoWindow
            foreach (VideoWindowFrameworkElement videoWindow in m_videoWindowList)
            {
                if (videoWindow.IsSelected)
                {
                    hasSelectedVideoWindow = true;
                    ++numberOfSelected;
                }
                if (numberOfSelected > 1)
                {
                    return false;
                }
            }

            // Have to re-select VideoWindow in VideoWindow Unselected
            if (!hasSelectedVideoWindow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Select and Show VideoWindow in front directionally.
        /// </summary>
        /// <param name="selectionDirection">Select direction</param>
        private void SelectAndBringFrontVW(string selectionDirection)
        {
            // Clears the selection and selects the last window of the sorted snapshot for Upward
            // or Left, and the first for Downward, Right or an unrecognised direction.
            // m_videoWindowList must be non-empty, because First and Last throw on an empty list;
            // the caller checks the view's window count first.
            if (string.IsNullOrEmpty(selectionDirection))
            {
                return;
            }
            
            // DeselectAll VideoWindows
            DeselectAllVW(m_srcCurView);

            // Default selection direction is right
            VideoWindowFrameworkElement VideoWindowToBeSelected = m_videoWindowList.First();
            switch (selectionDirection)
            {
                case "Upward":
                case "Left":
                    VideoWindowToBeSelected = m_videoWindowList.Last();
                    break;
                case "Downward":
                case "Right":
                    VideoWindowToBeSelected = m_videoWindowList.First();
                    break;
                default:
                    break;
            }
            VideoWindowToBeSelected.SelectVideoWindow();
            m_srcCurView.BringVWToFront(VideoWindowToBeSelected);
            VideoWindowToBeSelected.BringIntoView();
        }
        #endregion

        #region Z-Order
        /// <summary>
        /// Set all the VWs from Z-Order
        /// </summary>
        public void SetVideoWindowsZOrder()
        {
            // Walks SelVwIDs from last to first. The id at index 0, the most recently inserted by
            // InsertSelectedVWInFront, is brought forward last and so ends on top. Ids with no
            // matching window are skipped, and every matched callout is styled as focused.
            for (int i = m_srcCurView.SelVwIDs.Count - 1; i >= 0; i--)
            {
                foreach (VideoWindowFrameworkElement videoWindow in m_srcCurView.VideoWindows)
                {
                    if (videoWindow.VideoWindowId == m_srcCurView.SelVwIDs[i])
                    {
                        this.BringCalloutToFront(videoWindow, true);
                        m_srcCurView.BringVWToFront(videoWindow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Insert VWID to the SelectionChangedVWIDs
        /// </summary>
        /// <param name="vwID">The VW that needs to be inserted</param>
        public void InsertSelectedVWInFront(int vwID)
        {
            // Moves the id to the front without creating a duplicate; for example, inserting 7
            // into [5,3,7] gives [7,5,3].
            if (m_srcCurView.SelVwIDs.Contains(vwID))
            {
                m_srcCurView.SelVwIDs.Remove(vwID);
            }
            
            m_srcCurView.SelVwIDs.Insert(0, vwID);
        }
        #endregion

        /// <summary>
        /// Worker body for loading layouts. objParam must be an object array with the source folder
        /// path at index 0 and the argument for CreatePredefinedDynamicLayouts at index 1; any
        /// other argument does nothing and leaves the wait event unset. The managers are read from
        /// Application.Current before any sleep, so they stay reachable after Application.Current
        /// becomes null. The wait event is set on the early return, and after loading unless
        /// ShouldNVRInitialize is false and the flag is NonNVRLocalMode, in which case this method
        /// does not set it.
        /// </summary>
        private void LayoutsHandlerThread(Object objParam)
        {
            Object[] param = objParam as Object[];
            if (param != null)
            {
                var dirMngr = ((App)Application.Current).DirMngr;
                var lytMngr = ((App)Application.Current).LytMngr;
                string layoutsFolderPath_Src = param[0] as String;

                if (ViewerUIUtilities.ShouldNVRInitialize() == false)
                {
                    int guidHashCode = Guid.NewGuid().GetHashCode();
                    Random random = new Random(guidHashCode);  // Randomizer random seed is alter by time duration of 1 milli-seconds,
                    int sleepTime = random.Next(0, 10000); // so I used GUID for random seed changing over 1 micro-seconds.
                    // Random.Next's upper bound is exclusive, so the delay falls between 0 and
                    // 9999 ms.
                    Thread.Sleep(sleepTime);

                    if (ViewerComm.CMN.CMN_NVRInfo.NVRFlag() != ViewerComm.CMN.CMN_NVRInfo.NVRFlagValue.NonNVRLocalMode && Application.Current == null)
                    {
                        lytMngr.InitLayoutFolderWaitEvent.Set();
                        return; //Application is closed
                    }
                }
                dirMngr.AddLayoutFolders(layoutsFolderPath_Src, String.Empty, VCM.VCM_UpdateType.LYT_Update);

                this.CreatePredefinedDynamicLayouts(param[1]);

                if (ViewerUIUtilities.ShouldNVRInitialize() == true ||
                    ViewerComm.CMN.CMN_NVRInfo.NVRFlag() != ViewerComm.CMN.CMN_NVRInfo.NVRFlagValue.NonNVRLocalMode)
                {
                    lytMngr.InitLayoutFolderWaitEvent.Set();
                }
            }
        }

        /// <summary>
        /// Per-callout state, one entry per window in m_calloutInfoList; the handlers look entries
        /// up by Pointer or VW and stop at the first match.
        /// </summary>
        private class CalloutInfo
        {
            public bool IsLarge { get; set; }
            /// <summary>
            /// True only while an enlargement made by DisplayCallout(true) is in effect; only such
            /// an enlargement is undone by DisplayCallout(false).
            /// </summary>
            public bool IsLargeByEvent { get; set; }
            public Callout Callout { get; set; }
            public Image Pointer { get; set; }
            public VideoWindowFrameworkElement VW { get; set; }
            /// <summary>
            /// Press position in the pointer's parent grid; minus the pointer's margin, it gives
            /// the grab offset used during a drag.
            /// </summary>
            public Point PrevGridPoint { get; set; }
            public Point PrevPointerPoint { get; set; }
            public bool IsMouseDown { get; set; }
            /// <summary>
            /// The large and small sizes are swapped into the window by clicks, by DisplayCallout
            /// and by ReDrawCallout's reclassification.
            /// </summary>
            public double LargeVWWidth { get; set; }
            public double LargeVWHeight { get; set; }
            public double SmallVWWidth { get; set; }
            public double SmallVWHeight { get; set; }
            /// <summary>
            /// CalloutForDot and VWRubberband are temporary drag previews and are null whenever no
            /// preview is shown.
            /// </summary>
            public Callout CalloutForDot { get; set; }
            public Rectangle VWRubberband { get; set; }
            public Storyboard Storyboard { get; set; }
        }
    }
}
