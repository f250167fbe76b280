/*
 * Polls a joystick through the shared CMN_Joystick object on two one-shot System.Threading timers
 * and passes axis and button state to a registered callback. An initialize timer fires 5000 ms
 * after construction. It tries to open the device and match its product name against a list in an
 * XML settings file, and rearms itself after each failure. On success it starts a poll timer,
 * which rearms itself every 33 ms while reads succeed. A failed read calls the error callback and
 * hands control back to the initialize timer. Both timer callbacks run under m_timerLock, and the
 * button list has its own lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using ViewerComm.CMN;

namespace Viewer
{
    public class JoystickManager : IDisposable
    {
        //-------------------------------------------------------------
        #region [ Operation ]
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="isDisposing">Delete flag</param>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                m_windowHandle = IntPtr.Zero;

                if (m_joystickErrorStatusCallback != null)
                {
                    m_joystickErrorStatusCallback = null;
                }

                if (m_joystickStatusCallback != null)
                {
                    m_joystickStatusCallback = null;
                }

                // The timers are released under the timer lock, so a callback that runs later
                // finds them null and exits.
                lock (m_timerLock)
                {
                    m_isTimerStopped = true;

                    if (m_initializeJoystickTimer != null)
                    {
                        m_initializeJoystickTimer.Dispose();
                        m_initializeJoystickTimer = null;
                    }

                    if (m_updateJoystickInputStateTimer != null)
                    {
                        m_updateJoystickInputStateTimer.Dispose();
                        m_updateJoystickInputStateTimer = null;
                    }
                }
            }
        }

        public void StopTimers()
        {
            lock (m_timerLock)
            {
                m_isJoystickEnabled = false;
                m_isTimerStopped = true;
                m_updateJoystickInputStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                m_initializeJoystickTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Code that reads ButtonCollection outside the status callback should lock on this,
        /// because the poll thread clears and refills the collection under it.
        /// </summary>
        public object ButtonCollectionLock { get { return m_buttonCollectionLock; } }

        #endregion


        //-------------------------------------------------------------
        #region [ Properties ]

        public JoystickStatusCallback JoystickCallback
        {
            get { return m_joystickStatusCallback; }
            set { m_joystickStatusCallback = value; }
        }

        public JoystickErrorStatusCallback JoystickErrorCallback
        {
            get { return m_joystickErrorStatusCallback; }
            set { m_joystickErrorStatusCallback = value; }
        }

        public int XAxis
        {
            get { return m_xAxisValue; }
            set { m_xAxisValue = value; }
        }

        public int YAxis
        {
            get { return m_yAxisValue; }
            set { m_yAxisValue = value; }
        }

        public int ZAxis
        {
            get { return m_zAxisValue; }
            set { m_zAxisValue = value; }
        }

        public Collection<int> ButtonCollection
        {
            // Returns the live collection, not a snapshot; its contents are replaced on every
            // successful poll.
            get { return m_buttonCollection; }
        }

        #endregion
        //-------------------------------------------------------------
        #region [ Constructor & Destructor ]

        private IntPtr m_windowHandle = IntPtr.Zero;
        /// <summary>
        /// Constructor
        /// </summary>
        public JoystickManager(IntPtr win)
        {
            m_buttonCollectionLock  = new object();
            m_buttonCollection = new Collection<int>();
            m_windowHandle = win;
            m_timerLock = new object();
            // A Timer built from only a callback never fires on its own, so polling stays idle
            // until SetJoystickStatus(true) starts it.
            m_updateJoystickInputStateTimer = new Timer(UpdateJoystickInputStateTimerCallback);
            m_initializeJoystickTimer = new Timer(InitializeJoystickTimerCallback);
            // Schedules one initialize attempt; the callback itself decides whether to rearm.
            m_initializeJoystickTimer.Change(InitializeJoystickTimerInterval, Timeout.Infinite);
        }

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns>JoystickManager Instance</returns>
        public static JoystickManager GetInstance(IntPtr windowHandle)
        {
            // The first call creates the instance, and later calls return it; a new handle is
            // ignored unless the stored one is zero.
            if (null == m_self)
            {
                m_self = new JoystickManager(windowHandle);
            }
            else if (m_self.m_windowHandle == IntPtr.Zero)
            {
                // Made in a window's constructor, before it had a handle: take the handle of the
                // window now activated, for the next initialize attempt.
                m_self.m_windowHandle = windowHandle;
            }

            return m_self;
        }

        /// <summary>
        /// ReleaseInstance
        /// </summary>
        public static void ReleaseInstance()
        {
            // After this, the next GetInstance builds a fresh instance with new timers and a new
            // 5000 ms initialize delay.
            if (m_self != null)
            {
                m_self.Dispose();
                m_self = null;
            }
        }

        private void InitializeJoystickTimerCallback(object o)
        {
            // Runs on a thread-pool thread; the lock keeps it from overlapping the poll callback,
            // StopTimers and Dispose.
            lock (m_timerLock)
            {
                if (m_initializeJoystickTimer == null || m_isTimerStopped)
                {
                    return;
                }

                // Stopped first so a slow device open cannot be overlapped by another firing of
                // this timer.
                m_initializeJoystickTimer.Change(Timeout.Infinite, Timeout.Infinite);

                if (!InitializeJoystickDevice(m_windowHandle))
                {
                    m_initializeJoystickTimer.Change(InitializeJoystickTimerInterval, Timeout.Infinite);
                }
                else
                {
                    // SetJoystickStatus takes m_timerLock again; Monitor allows this because the
                    // same thread already holds it.
                    SetJoystickStatus(true);
                }
            }
        }

        private void UpdateJoystickInputStateTimerCallback(object o)
        {
            lock (m_timerLock)
            {
                if (m_updateJoystickInputStateTimer == null)
                {
                    return;
                }

                // Stopped here and rearmed only after a successful read, so reads never overlap
                // and the 33 ms gap counts from the end of each read.
                m_updateJoystickInputStateTimer.Change(Timeout.Infinite, Timeout.Infinite);

                if (!m_isJoystickEnabled)
                {
                    // Returning here leaves the poll timer stopped; only SetJoystickStatus(true)
                    // starts it again.
                    return;
                }

                if (UpdateJoystickInputState())
                {
                    if (m_joystickStatusCallback != null)
                    {
                        // The callback runs on the timer thread while both locks are held, so it
                        // sees a complete button list. Any wait inside it on a thread that needs
                        // either lock would deadlock.
                        lock (m_buttonCollectionLock)
                        {
                            m_joystickStatusCallback(XAxis, YAxis, ZAxis, ButtonCollection);
                        }
                    }

                    m_updateJoystickInputStateTimer.Change(UpdateJoystickInputStateTimerInterval, Timeout.Infinite);
                }
                else
                {
                    if (m_joystickErrorStatusCallback != null)
                    {
                        m_joystickErrorStatusCallback();
                    }

                    // The poll timer stays stopped, and the device is reopened and rechecked in
                    // 5000 ms before polling resumes through SetJoystickStatus(true).
                    m_initializeJoystickTimer.Change(InitializeJoystickTimerInterval, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// SetJoystickStatus
        /// </summary>
        /// <param name="status">status</param>
        public void SetJoystickStatus(bool status)
        {
            m_isJoystickEnabled = status;

            lock (m_timerLock)
            {
                // The timer is null after Dispose; in that case only the flag changes.
                if (m_updateJoystickInputStateTimer != null)
                {
                    if (m_isJoystickEnabled)
                    {
                        // Clearing the stop flag lets the initialize callback run again after
                        // StopTimers.
                        m_isTimerStopped = false;
                        m_updateJoystickInputStateTimer.Change(UpdateJoystickInputStateTimerInterval, Timeout.Infinite);
                    }
                    else
                    {
                        m_updateJoystickInputStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if DirectInput setup returns 0, the device reports a non-empty product
        /// name and that name is listed in the settings file. Any exception counts as failure.
        /// </summary>
        public bool InitializeJoystickDevice(IntPtr windowHandle)
        {
            try
            {
                // Initialize input devices
                if (CMN_Joystick.GetInstance().InitializeDirectInput(windowHandle) != 0)
                {
                    // Failed to initialize input devices(@IG0025:The joystick is disconnected.)

                    return false;
                }

                string productName = CMN_Joystick.GetInstance().GetProductName();

                if (string.IsNullOrEmpty(productName))
                {
                    // Failed to initialize input devices(@IG0025:The joystick is disconnected.)

                    return false;
                }

                if (!IsSupportedProductName(productName))
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool IsSupportedProductName(string productName)
        {
            string path = Path.Combine(UIConstants.AllUserAppDirPath, JoystickSettingsXml);

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, DTDs and external entities named in the file are not fetched
            // during Load.
            xmlDoc.XmlResolver = null;

            try
            {
                if (xmlDoc == null)
                {
                    return false;
                }

                // If the file is missing, nothing is loaded, so DocumentElement is null and the
                // method returns false; then no joystick is accepted.
                if (File.Exists(path))
                {
                    xmlDoc.Load(path);
                }

                XmlElement rootNode = xmlDoc.DocumentElement;

                if (rootNode == null)
                {
                    return false;
                }

                // The file is expected to hold a SupportedProductInfo child under its root,
                // containing ProductName elements whose content is compared.
                XmlNode supportProductInfoNode = rootNode.SelectSingleNode(SupportProductInfoNode);

                if (supportProductInfoNode == null)
                {
                    return false;
                }

                XmlNodeList productNode = supportProductInfoNode.SelectNodes(ProductNameNode);

                if (productNode == null)
                {
                    return false;
                }

                foreach (XmlNode node in productNode)
                {
                    // The comparison ignores case but not whitespace around the element's content,
                    // since InnerXml is used as it stands.
                    if (productName.Equals(node.InnerXml, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool UpdateJoystickInputState()
        {
            try
            {
                // A nonzero return from the device layer means the read failed, and the caller
                // then starts reinitializing.
                if (CMN_Joystick.GetInstance().UpdateInputState() != 0)
                {
                    return false;
                }

                // Axis values are written without a lock, unlike the button list.
                this.XAxis = CMN_Joystick.GetInstance().JoystickState.getXCoor();
                this.YAxis = CMN_Joystick.GetInstance().JoystickState.getYCoor();
                this.ZAxis = CMN_Joystick.GetInstance().JoystickState.getZCoor();

                lock (m_buttonCollectionLock)
                {
                    // Clearing and refilling under the lock means readers holding it never see a
                    // half-built list.
                    this.m_buttonCollection.Clear();

                    foreach (int button in CMN_Joystick.GetInstance().JoystickState.getButton())
                    {
                        this.m_buttonCollection.Add(button);

                        // The list is capped at MaxJoystickButton entries. For example, if the
                        // device reports 20 values, only the first 14 are kept.
                        if (ButtonCollection.Count == MaxJoystickButton)
                        {
                            break;
                        }
                    }
                }
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region [ Member Variable ]

        public delegate void JoystickErrorStatusCallback();

        public delegate void JoystickStatusCallback(int xAxis, int yAxis, int zAxis, Collection<int> buttonCollection);

        /// <summary>
        /// This is the delay before the first initialize attempt and between later attempts, in
        /// milliseconds.
        /// </summary>
        private const int InitializeJoystickTimerInterval = 5000;

        /// <summary>
        /// This is the pause between the end of one poll and the start of the next, in milliseconds
        /// (about 30 polls per second at most).
        /// </summary>
        private const int UpdateJoystickInputStateTimerInterval = 33;

        private const int MaxJoystickButton = 14;

        private const string JoystickSettingsXml = "JoystickSettings.xml";
        private const string SupportProductInfoNode = "SupportedProductInfo";
        private const string ProductNameNode = "ProductName";
                    
        private static JoystickManager m_self = null;

        // Flag
        private bool m_isJoystickEnabled;              // isEnabled
        /// <summary>
        /// Set by Dispose and StopTimers and cleared only by SetJoystickStatus(true); while set,
        /// the initialize callback does nothing.
        /// </summary>
        private bool m_isTimerStopped;
        private Timer m_initializeJoystickTimer;
        private Timer m_updateJoystickInputStateTimer;

        private JoystickStatusCallback m_joystickStatusCallback;
        private JoystickErrorStatusCallback m_joystickErrorStatusCallback;
        
        private int m_xAxisValue;
        private int m_yAxisValue;
        private int m_zAxisValue;
        private Collection<int> m_buttonCollection;
        private object m_buttonCollectionLock;

        /// <summary>
        /// Serializes both timer callbacks, SetJoystickStatus, StopTimers and the release of the
        /// timers in Dispose.
        /// </summary>
        private object m_timerLock;
        #endregion
    }
}
