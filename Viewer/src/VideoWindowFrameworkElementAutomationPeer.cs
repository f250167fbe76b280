/*
 * Exposes the video window to UI Automation with the Transform pattern, so automation clients can
 * move and resize it but not rotate it. Move writes the left/top margin directly. Resize checks
 * its input and then clamps it to the element's size limits.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Viewer;

    namespace Viewer
    {
        /// <summary>
        /// AutomationPeer for VideoWindowFrameworkElement.
        /// </summary>
        public sealed class VideoWindowFrameworkElementAutomationPeer : FrameworkElementAutomationPeer, ITransformProvider
        {
            public VideoWindowFrameworkElementAutomationPeer(VideoWindowFrameworkElement element)
                : base(element)
            {
            }
            protected override string GetClassNameCore()
            {
                return "VideoWindowFrameworkElement";
            }
            /// <summary>
            /// Returns this peer for Transform so the ITransformProvider members below take those
            /// calls; all other patterns go to the base peer.
            /// </summary>
            public override object GetPattern(PatternInterface patternInterface)
            {
                if (patternInterface == PatternInterface.Transform)
                {
                    return this;
                }
                return base.GetPattern(patternInterface);
            }

            private VideoWindowFrameworkElement MyOwner
            {
                get { return (VideoWindowFrameworkElement)Owner; }
            }
            //ITransformProvider
            bool ITransformProvider.CanMove
            {
                get { return true; }
            }
            bool ITransformProvider.CanResize
            {
                get { return true; }
            }
            bool ITransformProvider.CanRotate
            {
                get { return false; }
            }
            void ITransformProvider.Move(double x, double y)
            {
                // Only Left and Top are used; Right and Bottom are reset to 0.
                MyOwner.Margin = new Thickness(x, y, 0, 0);
            }
            void ITransformProvider.Resize(double width, double height)
            {
                // A disabled window or a non-positive size is rejected with
                // InvalidOperationException.
                if (MyOwner.IsEnabled == false)
                {
                    throw new InvalidOperationException();
                }
                if (width <= 0 || height <= 0)
                {
                    throw new InvalidOperationException();
                }
                Size maxSize = new Size(MyOwner.MaxWidth, MyOwner.MaxHeight);
                Size minSize = new Size(MyOwner.MinWidth, MyOwner.MinHeight);
                if (width > maxSize.Width)
                {
                    width = maxSize.Width;
                }
                if (height > maxSize.Height)
                {
                    height = maxSize.Height;
                }
                // Minimums are applied after maximums, so when MinWidth exceeds MaxWidth the
                // minimum wins; for example max 100 and min 150 turn a request of 200 into 150.
                if (width < minSize.Width)
                {
                    width = minSize.Width;
                }
                if (height < minSize.Height)
                {
                    height = minSize.Height;
                }
                MyOwner.Width = width;
                MyOwner.Height = height;
            }
            void ITransformProvider.Rotate(double degrees)
            {
                // Always throws, in line with CanRotate returning false.
                throw new InvalidOperationException();
            }
        }
    }
