/*
 * Shows a native Win32 splash window outside WPF. Open loads bitmap resource 101 from this module
 * and uses it as the pattern-brush background of a newly registered window class. It then creates
 * a popup tool window at the bitmap's size, centered on the primary screen. Close destroys that
 * window. If class registration fails, the brush is deleted and no window appears.
 */
using System;
using System.Runtime.InteropServices;

namespace Viewer
{
    public class SplashScreen : IDisposable
    {
        private const int SplashBitmapResourceId = 101;
        private const int SystemMetricsScreenWidth = 0;
        private const int SystemMetricsScreenHeight = 1;
        private const uint WindowStyleExToolWindow = 0x00000080u;
        private const uint WindowStylePopupVisible = 0x90000000u;
        private const string SplashClassName = "SplashScreen";

        private static readonly IntPtr m_cursor = new IntPtr(32512);
        /// <summary>
        /// Held in a static field so the delegate passed to native code stays reachable and is not
        /// collected while the window class uses it. DefWindowProc gives default handling, so the
        /// window just paints its class background.
        /// </summary>
        private static readonly WindowProc m_splashWndProc = new WindowProc(NativeMethods.DefWindowProc);

        private bool m_disposed;
        private IntPtr m_splashScreenHandleWnd;

        ~SplashScreen()
        {
            Dispose(false);
        }

        /// <summary>
        /// Call this only after Open has shown the window; the handle is zeroed so the object no
        /// longer points at a destroyed window.
        /// </summary>
        public void Close()
        {
            NativeMethods.DestroyWindow(m_splashScreenHandleWnd);
            m_splashScreenHandleWnd = IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Open()
        {
            m_disposed = false;
            IntPtr handleInstance = Marshal.GetHINSTANCE(typeof(SplashScreen).Module);
            BITMAP bitmapInfo = default(BITMAP);
            IntPtr handleBitmap = NativeMethods.LoadBitmap(handleInstance, new IntPtr(SplashBitmapResourceId));
            IntPtr handleBackground = NativeMethods.CreatePatternBrush(handleBitmap);
            // Width and height are read before the bitmap is deleted; the pattern brush has its
            // own copy, so the delete does not clear the background.
            NativeMethods.GetBitmapInformation(handleBitmap, Marshal.SizeOf(typeof(BITMAP)), ref bitmapInfo);
            NativeMethods.DeleteObject(handleBitmap);
            int imgWidth = bitmapInfo.Width;
            int imgHeight = bitmapInfo.Height;
            WindowClassEx windowClass = SetValuesForWindowClass(handleInstance, handleBackground);
            if (NativeMethods.RegisterClassEx(windowClass) != 0)
            {
                DisplaySplashScreen(handleInstance, imgWidth, imgHeight);
            }
            else
            {
                NativeMethods.DeleteObject(handleBackground);
            }
        }

        protected virtual void Dispose(bool bDisposing)
        {
            if (!m_disposed)
            {
            }
        }

        private void DisplaySplashScreen(IntPtr handleInstance, int imgWidth, int imgHeight)
        {
            int screenWidth = NativeMethods.GetSystemMetrics(SystemMetricsScreenWidth);
            int screenHeight = NativeMethods.GetSystemMetrics(SystemMetricsScreenHeight);
            // Centered by integer division. For example, a 1920x1080 screen and a 600x400 image
            // give left 660 and top 340. An image larger than the screen gives negative offsets.
            int left = (screenWidth - imgWidth) / 2;
            int top = (screenHeight - imgHeight) / 2;
            m_splashScreenHandleWnd = NativeMethods.CreateWindowEx(WindowStyleExToolWindow, SplashClassName, string.Empty, WindowStylePopupVisible, left, top, imgWidth, imgHeight, IntPtr.Zero, IntPtr.Zero, handleInstance, IntPtr.Zero);
        }

        private WindowClassEx SetValuesForWindowClass(IntPtr handleInstance, IntPtr handleBackground)
        {
            return new WindowClassEx
            {
                Style = 0,
                WindProc = m_splashWndProc,
                ClsExtra = 0,
                WndExtra = 0,
                Instance = handleInstance,
                Cursor = NativeMethods.LoadCursor(IntPtr.Zero, m_cursor),
                Background = handleBackground,
                ClassName = SplashClassName,
                MenuName = string.Empty
            };
        }
    }
}
