/*
 * Makes the main window create another window on the WPF application's dispatcher thread.
 * CreateWindow stores the callback and main window 0, then starts an STA thread whose only job is
 * to queue NewWindow through BeginInvoke. As a MarshalByRefObject it can be called through a proxy
 * from outside its application domain.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Viewer
{
    internal class NewWindowMessage : MarshalByRefObject
    {
        private CreateWindowDelegate m_createWindowCallback;
        private MainWindow m_mainWindow;

        private delegate void CreateWindowDelegate();

        public void CreateWindow()
        {
            Thread createThread = new Thread(new ThreadStart(CreateWindowThreadProc));
            m_createWindowCallback = new CreateWindowDelegate(NewWindow);
            // Captured on the calling thread before Start, so the worker and the dispatcher
            // callback both see it.
            m_mainWindow = ViewerUIUtilities.GetMainWindow(0);
            createThread.TrySetApartmentState(ApartmentState.STA);
            createThread.Start();
        }

        private void CreateWindowThreadProc()
        {
            StartPoint.Application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, m_createWindowCallback);
        }

        /// <summary>
        /// Runs on the dispatcher thread. It does nothing when the app is already closing.
        /// </summary>
        private void NewWindow()
        {
            if (!((App)System.Windows.Application.Current).IsClosing)
            {
                m_mainWindow.CreateWindowSI();
            }
        }
    }
}
