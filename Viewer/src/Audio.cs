/*
 * Runs a single modeless audio panel that lets the user listen to the selected cameras' audio,
 * live or in playback, and send microphone audio to one selected live camera. GetInstance creates
 * the one window and keeps it in a static field, and Dispose clears that field so the next call
 * builds a fresh window. UpdateAudioUI is the hub: the constructors, the checkbox and camera
 * status handlers and both audio status callbacks lead into it, and it works out which toggles are
 * enabled from permissions, camera settings and live or playback state, then starts or stops audio
 * to match. A one-second timer redraws the send and receive level bars on the UI thread. An
 * inactivity timer driven by the AudioTimeout setting stops all audio and unchecks both toggles
 * when it fires. Per-camera listening choices are remembered in the current static layout, keyed
 * by the SSG id joined directly to the camera id.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using System.Xml;
using System.Timers;
using System.ServiceModel;

using VVM;
using VCM;
using CSM;
using ViewerComm.CMN;

using VVMCALLBACK = VVM.VVM_CameraCallback;

namespace Viewer
{
    /// <summary>
    /// An instance of this class is used to represent the "Audio" modeless window.
    /// </summary>
    public sealed partial class Audio : Window, IDisposable
    {
        /// <summary>
        /// Starting scale for both level bars. A peak is only raised, never lowered, so the divisor
        /// used when scaling a bar can never drop below this value or reach zero.
        /// </summary>
        private const double m_initialMaxRate = 32.0;
        /// <summary>
        /// Largest send rate seen so far, after the division by 1000. The mic bar's height is the
        /// current send rate as a fraction of this value.
        /// </summary>
        private double m_peakSendRate = m_initialMaxRate;
        /// <summary>
        /// Largest receive rate seen so far, after the division by 1000. It scales the listen bar
        /// the same way as the send peak scales the mic bar.
        /// </summary>
        private double m_peakReceiveRate = m_initialMaxRate;
        /// <summary>
        /// The one cached window returned by both GetInstance overloads. Dispose(true) sets it back
        /// to null.
        /// </summary>
        private static Audio m_self;
        /// <summary>
        /// Static, so callers can check whether the panel is closed without holding an instance. It
        /// is set to false on construction and on activation, and to true when the dialog closes.
        /// </summary>
        private static bool m_isAudioClosed = true;

        private delegate void StopAudioDelegate();
        private delegate void UncheckButtonsDelegate();
        private delegate void UpdateBarDelegate();

        /// <summary>
        /// Fires after the configured AudioTimeout of inactivity and then stops all audio.
        /// ResetTimer and UpdateTimeout set its interval and start or stop it.
        /// </summary>
        private ViewerTimer m_audioInactivityTimer;
        private ViewerTimer m_audioIndicatorUpdateTimer;

        /// <summary>
        /// Filled in by CloseType through the delegate registered with ViewerUIUtilities, then
        /// passed to UpdateSharedDialogInfo when the window closes.
        /// </summary>
        private bool m_closeType = false;
        private InitSettingsDataProvider m_initSetDataProvider;
        private CMN_ViewerSettingsDataProvider m_viewerSettDataProv;
        private XmlNode m_AudioPanel;
        private CSM_CameraSettingsMngr m_camSettingsMngr;
        private double m_sendRate;
        private double m_receiveRate;
        /// <summary>
        /// The Use Mic state from the user's last toggle. UpdateAudioUI restores it whenever the
        /// selection allows audio reception again.
        /// </summary>
        private bool m_prevUseMicState = false;

        /// <summary>
        /// Reused as scratch space by several methods, each of which reloads it from the layout
        /// manager before use, so it only holds the selection from the most recent call.
        /// </summary>
        private Collection<VideoWindowFrameworkElement> selectedVideoWindow = null;
        /// <summary>
        /// True when the AudioTimeout setting is zero, which means the inactivity timeout is turned
        /// off. UpdateTimeout still applies new values while this flag is set, even though the
        /// timer is stopped.
        /// </summary>
        private bool m_noAudioTimeout = false;

        private DrawingBrush m_sendRectDrawingBrush;
        private DrawingGroup m_sendRectDrawingGroup;
        private GeometryDrawing m_sendRateBar;

        private DrawingBrush m_rcvRectDrawingBrush;
        private DrawingGroup m_rcvRectDrawingGroup;
        private GeometryDrawing m_rcvRateBar;

        private bool m_isDisposed = false;

        #region Public Methods

        /// <summary>
        /// Gets if Audio window closed.
        /// </summary>
        public static bool IsAudioClosed
        { get { return m_isAudioClosed; } }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public Audio()
        {
            // The XAML controls must exist before anything below looks at the toggles, rectangles
            // or checkboxes.
            this.InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.AudioPanel);
            // Runs before UpdateAudioUI so that the settings provider and the audio status
            // callbacks are in place first.
            InitializeFunctionalComponents();
            // Must be set before UpdateAudioUI, which reads camera audio settings through this
            // manager.
            m_camSettingsMngr = CSM_CameraSettingsMngr.GetInstance();
            this.UpdateAudioUI();
            SetAudioPanelOptions();
            // Runs last. It assigns the bar drawings before it starts the indicator timer, so the
            // first tick never finds them unset.
            InitializeAudioIndicatorUpdater();
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="winSize">Window Size.</param>
        /// <param name="iTop">Window Top.</param>
        /// <param name="iLeft">Window Left.</param>
        /// <param name="winState">Window State.</param>
        public Audio(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            // Unlike the default constructor, this one does not call InitializeSharedDialogInfo.
            // It applies the given placement instead.
            this.InitializeComponent();
            this.WindowState = winState;

            //Set the size of the Audio window
            if (winSize.Width >= this.MinWidth)
            {
                this.Width = winSize.Width;
            }
            if (winSize.Height >= this.MinHeight)
            {
                this.Height = winSize.Height;
            }
            this.Top = iTop;
            this.Left = iLeft;

            InitializeFunctionalComponents();
            m_camSettingsMngr = CSM_CameraSettingsMngr.GetInstance();
            this.UpdateAudioUI();
            SetAudioPanelOptions();
            InitializeAudioIndicatorUpdater();
        }

        /// <summary>
        /// Gets Audio instance of this class
        /// </summary>
        /// <returns>Audio instance</returns>
        public static Audio GetInstance()
        {
            // Lazily creates the window on first use. Later calls return the same window until
            // Dispose clears m_self.
            if (m_self == null)
            {
                m_self = new Audio();
            }
            return m_self;
        }

        /// <summary>
        /// Gets Audio instance of this class
        /// </summary>
        /// <param name="winSize">Window Size.</param>
        /// <param name="iTop">Window Top.</param>
        /// <param name="iLeft">Window Left.</param>
        /// <param name="winState">Window State.</param>
        /// <returns>Audio instance</returns>
        public static Audio GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            // When a window already exists, the size, position and state passed in are ignored and
            // the existing window is returned as it is.
            if (m_self == null)
            {
                m_self = new Audio(winSize, iTop, iLeft, winState);
            }
            return m_self;
        }

        /// <summary>
        /// Checks if an instance of Audio exists.
        /// </summary>
        /// <returns>True if instance exists, false otherwise.</returns>
        public static bool HasInstance()
        {
            if (m_self != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Binds the two option checkboxes two-way to nodes in the AudioPanel XML, so clicking them
        /// writes straight into that XML node. Nothing is bound when the panel node or its
        /// AudioPanelOptions child is missing. Each call adds another pair of silence-detection
        /// handlers.
        /// </summary>
        public void SetAudioPanelOptions()
        {
            m_initSetDataProvider = InitSettingsDataProvider.GetInstance();
            // The XPath queries start at descendant::, so each option element is found at any
            // depth below the node passed in.
            m_AudioPanel = this.m_initSetDataProvider.GetFirstWindow(ViewerWindows.AudioPanel);  //May be null
            if (m_AudioPanel != null)
            {
                XmlNode audioPanelOptNode = m_AudioPanel.SelectSingleNode("descendant::AudioPanelOptions");
                if (audioPanelOptNode != null)
                {
                    Binding bindIsChecked = new Binding();
                    bindIsChecked.Source = audioPanelOptNode;
                    bindIsChecked.XPath = "descendant::ListenWhilstUsingMic";
                    bindIsChecked.Mode = BindingMode.TwoWay;
                    controlCheckBoxListenWhilstUsingMic.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bindIsChecked);

                    Binding bindIsChecked2 = new Binding();
                    bindIsChecked2.Source = audioPanelOptNode;
                    bindIsChecked2.XPath = "descendant::UseSilenceDetection";
                    bindIsChecked2.Mode = BindingMode.TwoWay;
                    controlCheckBoxUseSilenceDetection.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bindIsChecked2);
                    // Checking or unchecking silence detection reruns UpdateAudioUI, which enables
                    // the Settings button only while this box is both enabled and checked.
                    controlCheckBoxUseSilenceDetection.Checked += onCheckBoxSilenceChangeCheckedUnchecked;
                    controlCheckBoxUseSilenceDetection.Unchecked += onCheckBoxSilenceChangeCheckedUnchecked;
                }
            }
        }

        private void onCheckBoxSilenceChangeCheckedUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateAudioUI();
        }

        /// <summary>
        /// Adds a filled rectangle to each bar's DrawingBrush and starts the one-second timer that
        /// resizes those rectangles. Each bar starts with zero height at the bottom edge, where y
        /// equals the control's Height.
        /// </summary>
        private void InitializeAudioIndicatorUpdater()
        {
            m_rcvRectDrawingBrush = this.controlRectangleListenBar.Fill as DrawingBrush;
            m_rcvRectDrawingGroup = m_rcvRectDrawingBrush.Drawing as DrawingGroup;
            m_rcvRateBar = new GeometryDrawing();
            m_rcvRateBar.Brush = new SolidColorBrush(Colors.YellowGreen);
            m_rcvRateBar.Pen = new Pen(new SolidColorBrush(Colors.YellowGreen), 1.0);
            m_rcvRateBar.Geometry = new RectangleGeometry(new Rect(0.0, this.controlRectangleListenBar.Height, this.controlRectangleListenBar.Width, 0.0));
            // Inserting at index 1 puts the bar after the group's first child, so it draws on top
            // of that child. The group must already hold at least one child, or Insert throws.
            m_rcvRectDrawingGroup.Children.Insert(1, m_rcvRateBar);

            m_sendRectDrawingBrush = this.controlRectangleMicBar.Fill as DrawingBrush;
            m_sendRectDrawingGroup = m_sendRectDrawingBrush.Drawing as DrawingGroup;
            m_sendRateBar = new GeometryDrawing();
            m_sendRateBar.Brush = new SolidColorBrush(Colors.YellowGreen);
            m_sendRateBar.Pen = new Pen(new SolidColorBrush(Colors.YellowGreen), 1.0);
            m_sendRateBar.Geometry = new RectangleGeometry(new Rect(0.0, this.controlRectangleListenBar.Height, this.controlRectangleListenBar.Width, 0.0));
            m_sendRectDrawingGroup.Children.Insert(1, m_sendRateBar);

            // Auto-reset, so the bars are refreshed once per second until Dispose stops this
            // timer.
            m_audioIndicatorUpdateTimer = new ViewerTimer(1000);
            m_audioIndicatorUpdateTimer.AutoReset = true;
            m_audioIndicatorUpdateTimer.SetElapsedEventHandler(new ElapsedEventHandler(AudioIndicatorTimerElapsedEventHandler));
            m_audioIndicatorUpdateTimer.Start();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes functional components of this window.
        /// </summary>
        public void InitializeFunctionalComponents()
        {
            // Resets the per-instance flags, hooks up closing and timeout handling, and registers
            // for settings and audio status updates. OnAudioClosed and OnDialogClosing undo these
            // registrations.
            m_isAudioClosed = false;
            m_closeType = false;
            m_noAudioTimeout = false;

            // Every window closing goes through the shared main-window child-closing logic.
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindowUtilities.OnChildWindowClosing);
            // Replaces any delegate set earlier with this window's CloseType. OnAudioClosed
            // removes it again.
            ViewerUIUtilities.GetClosingTypeOfMW = new ViewerUIUtilities.GetClosingType(this.CloseType);
            // The 3000 interval is only a placeholder until ResetTimer or UpdateTimeout sets the
            // real timeout. The timer is not started here.
            m_audioInactivityTimer = new ViewerTimer(3000);
            m_audioInactivityTimer.SetElapsedEventHandler(new ElapsedEventHandler(AudioInactivityElapsedEventHandler));
            m_viewerSettDataProv = CMN_ViewerSettingsDataProvider.GetInstance();
            Collection<keyWords> settingKeys = new Collection<keyWords>();
            settingKeys.Add(keyWords.AudioTimeout);
            // Only the AudioTimeout key is subscribed, so UpdateTimeout is called when that
            // setting changes.
            m_viewerSettDataProv.RegisterClient(settingKeys, UpdateTimeout);

            // The receive callback comes first and the send callback second. Each one reports
            // per-camera results that are shown as messages on the matching video windows.
            VVM_VideoMngr.GetInstance().RegisterForAudioSendRecvUpdate(OnAudioRecvStat, OnAudioSendStat);//UseMic updates
        }

        private void CameraStatusUpdate(string ssgID, string camID, VCM_CameraStatusType status)
        {
            // Only these status changes can change what the user is allowed to do with audio, so
            // only they cause a full UI refresh.
            if (status == VCM_CameraStatusType.InControl ||
                status == VCM_CameraStatusType.NoControl ||
                status == VCM_CameraStatusType.Exclusive ||
                status == VCM_CameraStatusType.UnClaim ||
                status == VCM_CameraStatusType.BusyForViewerStart ||
                status == VCM_CameraStatusType.BusyForPriority)
            {
                UpdateAudioUI();
            }
        }

        private void SetTimeOut(double milliSeconds)
        {
            m_audioInactivityTimer.Interval = milliSeconds;
        }

        /// <summary>
        /// Queues the stop before the uncheck at the same Normal priority, so audio is stopped
        /// first on the UI thread. Marshalling through the Dispatcher is needed because WPF
        /// controls may only be touched on their own thread.
        /// </summary>
        private void AudioInactivityElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            StopAudioDelegate del = new StopAudioDelegate(this.StopAllAudio);
            UncheckButtonsDelegate del2 = new UncheckButtonsDelegate(UncheckButtons);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, del);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, del2);
        }

        private void UncheckButtons()
        {
            this.controlToggleButtonListen.IsChecked = false;
            this.controlToggleButtonUseMic.IsChecked = false;
        }

        /// <summary>
        /// Reads AudioTimeout as minutes and restarts the inactivity countdown. For example, "5"
        /// becomes 5 × 1000 × 60 = 300000 ms. A value of 0 leaves the timer stopped and sets
        /// m_noAudioTimeout. A value that does not parse leaves the timer and flag as they were.
        /// </summary>
        private void ResetTimer()
        {
            double audioTimeout;
            string sAudioTimeout = m_viewerSettDataProv.GetIndividualSetting(keyWords.AudioTimeout);
            if (double.TryParse(sAudioTimeout, out audioTimeout))
            {
                m_audioInactivityTimer.Stop();
                if (audioTimeout != 0)
                {
                    SetTimeOut(audioTimeout * 1000 * 60); //Convert to milliseconds
                    m_audioInactivityTimer.Start();
                    m_noAudioTimeout = false;
                }
                else
                {
                    m_noAudioTimeout = true;
                }
            }
        }

        /// <summary>
        /// Runs the close-down in order: hand back the panel XML, stop live and playback audio,
        /// persist the Use Mic state without notifying subscribers, save, and unsubscribe from
        /// AudioTimeout. Dispose comes last and only while the singleton is still set, and it stops
        /// audio once more.
        /// </summary>
        private void OnAudioClosed(object sender, EventArgs e)
        {
            this.m_initSetDataProvider.SetSharedDialog(m_AudioPanel);
            StopAllAudio();
            StopPlaybackAudio();
            // IsChecked.Value is read here, which assumes the toggle holds true or false rather
            // than null.
            m_viewerSettDataProv.SetSettingsWithoutNotifying("UseMicrophoneState", this.controlToggleButtonUseMic.IsChecked.Value.ToString());
            m_viewerSettDataProv.SaveSettings();
            Collection<keyWords> settingKeys = new Collection<keyWords>();
            settingKeys.Add(keyWords.AudioTimeout);
            m_viewerSettDataProv.UnregisterClient(settingKeys, UpdateTimeout);

            if (m_self != null)
            {
                ViewerUIUtilities.UnsetClosingTypeOfMW(new ViewerUIUtilities.GetClosingType(this.CloseType));
                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.AudioPanel, m_closeType);
                Dispose();
            }

        }

        /// <summary>
        /// Hides both audio error messages on every video window and stops the audio status
        /// callbacks before the window goes away, so no late callback updates a closing panel.
        /// </summary>
        private void OnDialogClosing(object sender, EventArgs e)
        {
            HideAudioErrorMessage(true, true);
            VVM_VideoMngr.GetInstance().UnregisterForAudioSendRecvUpdate(OnAudioRecvStat, OnAudioSendStat);
            m_isAudioClosed = true;
        }

        /// <summary>
        /// Walks all video windows, not only the selected ones, and skips any without a message
        /// area.
        /// </summary>
        private void HideAudioErrorMessage(bool hideAudioSend, bool hideAudioRecv)
        {
            var windows = ViewerUIUtilities.GetAllVideoWindows();

            foreach (var window in windows)
            {
                if (window.VideoWindowMessage != null)
                {
                    if(hideAudioSend)
                    {
                        window.HideMessage((String)Application.Current.FindResource("VWCantConnectToSendAudio"));
                    }
                    if(hideAudioRecv)
                    {
                        window.HideMessage((String)Application.Current.FindResource("VWCantConnectToReceiveAudio"));
                    }
                }
            }
        }

        private void OnSilenceDetectionSettingsClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shown modally and owned by this window, so it stays on top and blocks the panel
            // until it closes.
            SilenceDetectionSettings sds = new SilenceDetectionSettings();
            sds.Owner = this;
            sds.Icon = this.Icon;
            sds.ShowDialog();
        }

        private void OnChkSilenceDetection(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Debug.Assert(cb != null, "Error, cb cannot be null");
            // Passes the checkbox state straight to the video manager. IsChecked.Value is read
            // here, so the box is assumed never to be in the indeterminate state.
            VVM_VideoMngr.GetInstance().SetSilenceDetectionState(cb.IsChecked.Value);
        }

        private void OnChkListenWhilstUsingMic(object sender, RoutedEventArgs e)
        {
            UpdatePlayListenAudioWhileUsingMic();
        }

        /// <summary>
        /// Decides whether received audio keeps playing while the mic is in use. Audio is resumed
        /// unless "Listen whilst using mic" is unchecked while the Use Mic toggle is both checked
        /// and enabled, in which case listening is paused. Here isListening reflects the Use Mic
        /// toggle, not the Listen toggle.
        /// </summary>
        private void UpdatePlayListenAudioWhileUsingMic()
        {
            bool play;

            play = controlCheckBoxListenWhilstUsingMic.IsChecked.Value;
            bool isListening = controlToggleButtonUseMic.IsChecked.Value && controlToggleButtonUseMic.IsEnabled;

            play = play || (!play && !isListening);

            if (play)
            {
                VVM_VideoMngr.GetInstance().ResumeListenToAudio();
            }
            else
            {
                VVM_VideoMngr.GetInstance().PauseListenToAudio();
            }
        }

        /// <summary>
        /// Runs on the timer's thread, so the bar update is queued onto the window's Dispatcher.
        /// </summary>
        private void AudioIndicatorTimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            UpdateBarDelegate del = new UpdateBarDelegate(UpdateAudioIndicatorBars);
            Dispatcher.BeginInvoke(del);
        }

        /// <summary>
        /// Reads the current bit rates, divides them by 1000 and scales each bar against the
        /// highest value seen so far. Geometry is only replaced when a rate has changed. Example:
        /// with the peak at 32, a rate of 16000 gives 16, so the bar fills half its height. A later
        /// 64000 raises the peak to 64 and fills the whole bar.
        /// </summary>
        private void UpdateAudioIndicatorBars()
        {
            double currentReceiveRate;
            double rcvRectHeight;
            RectangleGeometry rcvRect;

            double currentSendRate;
            double sendRectHeight;
            RectangleGeometry sendRect;

            VVM_VideoMngr videoManager = VVM_VideoMngr.GetInstance();

            // The receive rate is only sampled while Listen is checked and enabled and a watcher
            // exists. Otherwise it counts as zero and the bar collapses.
            if (this.controlToggleButtonListen.IsChecked == true && this.controlToggleButtonListen.IsEnabled && (videoManager.ListenRateWatcher != null))
            {
                currentReceiveRate = videoManager.ListenRateWatcher.GetBitRate(Environment.TickCount);
            }
            else
            {
                currentReceiveRate = 0.0;
            }

            // Exact comparison: an unchanged rate skips building new geometry.
            if (m_receiveRate != currentReceiveRate/1000.0)
            {
                m_receiveRate = (currentReceiveRate / 1000.0);

                // The peak is raised before scaling, so the height never exceeds the bar and the
                // ratio stays between 0 and 1.
                if (m_receiveRate >= m_peakReceiveRate)
                {
                    m_peakReceiveRate = m_receiveRate;
                }

                rcvRectHeight = (m_receiveRate * this.controlRectangleListenBar.Height) / m_peakReceiveRate;
                // The top of the rectangle is Height minus the fill height, so the bar grows
                // upward from the bottom edge.
                rcvRect = new RectangleGeometry(new Rect(0.0, (this.controlRectangleListenBar.Height - rcvRectHeight), this.controlRectangleListenBar.Width, rcvRectHeight));
                m_rcvRateBar.Geometry = rcvRect;
            }

            // Unlike the receive side, no null check on SendRateWatcher is made before it is read.
            if (this.controlToggleButtonUseMic.IsChecked == true && this.controlToggleButtonUseMic.IsEnabled)
            {
                currentSendRate = VVM_VideoMngr.GetInstance().SendRateWatcher.GetBitRate(Environment.TickCount);
            }
            else
            {
                currentSendRate = 0.0;
            }

            if (m_sendRate != currentSendRate / 1000.0)
            {
                m_sendRate = (currentSendRate / 1000.0);

                if (m_sendRate >= m_peakSendRate)
                {
                    m_peakSendRate = m_sendRate; //Save most peak value obtained so far.
                }


                sendRectHeight = (m_sendRate * this.controlRectangleMicBar.Height) / m_peakSendRate;
                sendRect = new RectangleGeometry(new Rect(0.0, (this.controlRectangleListenBar.Height - sendRectHeight), this.controlRectangleListenBar.Width, sendRectHeight));
                m_sendRateBar.Geometry = sendRect;

            }
        }

        /// <summary>
        /// On checking, it restarts the inactivity timer and starts live or playback listening
        /// depending on where the playhead is. On unchecking, it stops the matching kind. Either
        /// way, the toggle's final state is then recorded for every selected window.
        /// </summary>
        private void OnListenToggled(object sender, RoutedEventArgs e)
        {
            MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                bool isLive = mvm.TimelineUI.IsPlayheadOnLive();

                if ((this.controlToggleButtonListen.IsChecked == true) && (this.controlToggleButtonListen.IsChecked != null))
                {
                    ResetTimer();
                    if (isLive)
                    {
                        // If no selected camera could be started, the toggle is unchecked and
                        // disabled, and that false value is what gets recorded below.
                        if (StartListenToAudio() == false)
                        {
                            this.controlToggleButtonListen.IsChecked = false;
                            this.controlToggleButtonListen.IsEnabled = false;
                        }
                    }
                    else
                    {
                        StartListeningToPlaybackAudio();
                    }
                }
                else
                {
                    if ((bool)isLive)
                    {
                        StopListenToAudio();
                    }
                    else
                    {
                        StopListeningToPlaybackAudio();
                    }
                }

                // Records the state after any failure handling above, so every selected camera is
                // remembered with the toggle's actual final value.
                Collection<VideoWindowFrameworkElement> sVideoWindows = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();
                for (int i = 0; i < sVideoWindows.Count; i++)
                {
                    UpdateListenToAudioList(sVideoWindows[i].SsgId + sVideoWindows[i].CamId, this.controlToggleButtonListen.IsChecked.Value);
                }
            }
        }

        /// <summary>
        /// Applies the silence-detection sensitivity before the mic is started, so sending begins
        /// with the configured threshold.
        /// </summary>
        private void OnUseMicToggled(object sender, RoutedEventArgs e)
        {
            if ((this.controlToggleButtonUseMic.IsChecked == true) && (this.controlToggleButtonUseMic.IsChecked != null))
            {
                ResetTimer();

                int silDetectionSens = GetSilenceDetectionSensitivity();
                VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity(silDetectionSens);
                // A failed start unchecks and disables the toggle, so m_prevUseMicState below
                // stores false and UpdateAudioUI will not restore the mic.
                if (StartUseMic() == false)
                {
                    this.controlToggleButtonUseMic.IsChecked = false;
                    this.controlToggleButtonUseMic.IsEnabled = false;
                }
            }
            else
            {
                StopUseMic();
            }

            // Saved after any failure handling, so this always matches the toggle's final checked
            // state.
            m_prevUseMicState = this.controlToggleButtonUseMic.IsChecked.Value;
        }

        /// <summary>
        /// Expands or collapses the Audio Panel options
        /// </summary>
        /// <param name="sender">Object triggering this method.</param>
        /// <param name="e">RoutedEventsArgs.</param>
        private void OptionsButtonClick(object sender, RoutedEventArgs e)
        {
            // Flips between Visible and Collapsed and swaps the chevron. Any other visibility
            // value changes nothing. A missing resource or failed cast is swallowed before the
            // visibility is changed, so the panel stays as it was.
            try
            {
                if (this.controlGridOptions.Visibility == System.Windows.Visibility.Visible)
                {
                    controlButtonExpander.Content = (Image)this.FindResource("ChevronDown");
                    this.controlGridOptions.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (this.controlGridOptions.Visibility == System.Windows.Visibility.Collapsed)
                {
                    controlButtonExpander.Content = (Image)this.FindResource("ChevronUp");
                    this.controlGridOptions.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch { }
        }

        public void UpdateAudioUI()
        {
            UpdateAudioUI(AudioToUpdate.listenAndSend); //Default
        }

        /// <summary>
        /// Rebuilds the panel from the current selection. Listen availability comes from the
        /// cameras' audio transmission setting (tempAudioTx), and mic availability from their
        /// reception setting (tempAudioRx). The argument lets a callback skip one side:
        /// listenAndReceive leaves the Use Mic toggle alone, and sendAudio leaves the Listen
        /// toggle's enabled state alone. It then starts or stops audio to match.
        /// </summary>
        public void UpdateAudioUI(AudioToUpdate update)
        {
            // Audio status callbacks can still arrive after disposal, and this guard stops them
            // from touching the closed window.
            if (m_isDisposed)
                return;

            var mvm = ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                var vwObjs = mvm.LytUIMngr.GetSelectedVWObjects();
                bool isLive = false;
                bool isVwOn = false;
                bool canUseMicOrIsListening = false;
                bool canListen = false;
                bool tempAudioTx = false;
                bool tempAudioRx = false;
                bool tempAllowPTZ = false;

                var disabledCameras = new Collection<LYT.LYT_VideoWindow>();
                selectedVideoWindow = mvm.LytUIMngr.GetSelectedVideoWindows();

                // With nothing selected, every flag stays false, so both toggles and the options
                // are disabled and the mic is stopped below.
                if (vwObjs.Count > 0)
                {
                    isLive = mvm.TimelineUI.IsPlayheadOnLive();

                    // Restores the Listen toggle from what the layout remembers for the selection,
                    // which may also start live listening.
                    SetListenToAudioButtonsValue(isLive);

                    if (isLive)
                    {
                        // Stop any playback-related audio; this may be retrieved again later in this method.
                        StopListeningToPlaybackAudio();
                        
                        // HasPermission is true if any one selected camera grants Control. Without
                        // it, all flags stay false in live mode.
                        if (HasPermission(vwObjs, VCM_PermissionType.Control))
                        {
                            canListen = true;

                            // For a single window, listening and the mic depend on that camera's
                            // own settings and connection, but only once its live video has
                            // started.
                            if (selectedVideoWindow.Count == 1)
                            {
                                string camId = vwObjs[0].CameraID;
                                string ssgId = vwObjs[0].SsgID;

                                if (selectedVideoWindow[0].IsLiveVideoStarted)
                                {
                                    tempAudioRx = m_camSettingsMngr.IsAudioReceptionEnabled(ssgId, camId);
                                    tempAudioTx = m_camSettingsMngr.IsAudioTransmissionEnabled(ssgId, camId);
                                    canListen = VVM_VideoMngr.GetInstance().IsConnected(ssgId, camId);

                                    isVwOn = true;
                                    // PTZ-while-mic and silence detection both follow the camera's
                                    // reception setting, because both only matter when the mic can
                                    // be used.
                                    tempAllowPTZ = tempAudioRx;
                                    canUseMicOrIsListening = tempAudioRx;
                                }
                                else
                                {
                                    tempAudioRx = false;
                                    tempAudioTx = false;
                                    canListen = false;
                                }
                            }
                            else
                            {
                                // For several windows, Listen is allowed only when every selected
                                // camera is live. For example, 3 selected with 2 live gives
                                // canListen false. The mic stays unavailable, because tempAudioRx
                                // is never set on this path.
                                int numOfLiveCams = 0;


                                foreach (var selVw in selectedVideoWindow)
                                {
                                    if (selVw.IsLiveVideoStarted) // is camera running live?
                                    {
                                        numOfLiveCams++;
                                        isVwOn = true;
                                    }
                                }

                                if (isVwOn)
                                {
                                    // Also fills disabledCameras with the live-mode cameras that
                                    // do not transmit audio, so they are stopped further down.
                                    tempAudioTx = IsAudioTransmissionEnabled(vwObjs, ref disabledCameras);
                                }

                                canListen = ((numOfLiveCams == vwObjs.Count) ? true : false);
                            }

                            // When no selected camera transmits audio, the Listen toggle is
                            // unchecked.
                            if (!tempAudioTx) //No camera allows audio transmission
                            {
                                if (canListen)
                                {
                                    this.controlToggleButtonListen.IsChecked = false;
                                }
                            }
                        }

                    }
                    else //Playback mode.
                    {
                        bool hasPerm = HasPermission(vwObjs, VCM_PermissionType.PlayRecordedAudio);
                        StopListenToAudio();
                        tempAudioTx = hasPerm;
                        tempAllowPTZ = hasPerm;
                        canUseMicOrIsListening = hasPerm;
                    }

                    if (update != AudioToUpdate.listenAndReceive)
                    {
                        // Without reception the mic is forced off. With it, the user's last Use
                        // Mic choice is restored.
                        if (!tempAudioRx)
                        {
                            this.controlToggleButtonUseMic.IsChecked = false;
                        }
                        else
                        {
                            this.controlToggleButtonUseMic.IsChecked = m_prevUseMicState;
                        }
                    }
                }

                #region Audio Error Message

                // Clears any stale error message once the matching capability is available.
                // Messages are only hidden here and never shown.
                foreach (VideoWindowFrameworkElement window in selectedVideoWindow)
                {
                    if (tempAudioTx)
                    {
                        window.HideMessage((String)Application.Current.FindResource("VWCantConnectToReceiveAudio"));
                    }

                    if (tempAudioRx)
                    {
                        window.HideMessage((String)Application.Current.FindResource("VWCantConnectToSendAudio"));
                    }
                }

                #endregion
                
                if (update != AudioToUpdate.listenAndReceive)
                {
                    this.controlToggleButtonUseMic.IsEnabled = tempAudioRx;
                }

                if (update != AudioToUpdate.sendAudio)
                {
                    this.controlToggleButtonListen.IsEnabled = tempAudioTx;
                }

                // The options grid is enabled if any selected camera reports audio-send support.
                if (IsAudioSupported(vwObjs))
                {
                    this.controlGridOptions.IsEnabled = true;
                }
                else
                {
                    this.controlGridOptions.IsEnabled = false;
                }

                // isVwOn is only set for live windows whose video has started. In playback mode
                // and with nothing running, the option checkboxes and Settings are all disabled.
                if (isVwOn)
                {
                    this.controlCheckBoxListenWhilstUsingMic.IsEnabled = tempAllowPTZ;
                    this.controlCheckBoxUseSilenceDetection.IsEnabled = canUseMicOrIsListening;
                    if (this.controlCheckBoxUseSilenceDetection.IsEnabled && (this.controlCheckBoxUseSilenceDetection.IsChecked == true))
                    {
                        this.controlButtonSettings.IsEnabled = true;
                    }
                    else
                    {
                        this.controlButtonSettings.IsEnabled = false;
                    }
                }
                else //For setting or single instruction tab.
                {
                    this.controlCheckBoxListenWhilstUsingMic.IsEnabled = false;
                    this.controlCheckBoxUseSilenceDetection.IsEnabled = false;
                    this.controlButtonSettings.IsEnabled = false;
                }

                if (isLive)
                {
                    if (tempAudioTx == true)
                    {
                        if (this.controlToggleButtonListen.IsChecked == true)
                        {
                            StartListenToAudio();
                        }
                    }

                    // Stops listening only on the cameras found to have transmission disabled,
                    // while the others keep playing.
                    foreach (LYT.LYT_VideoWindow vw in disabledCameras)
                    {
                        StopListenToAudio(vw.SsgID, vw.CameraID);
                    }

                    disabledCameras.Clear();
                }
                else //Playback Mode
                {
                    if (tempAudioTx == true)
                    {
                        if (this.controlToggleButtonListen.IsChecked == true)
                        {
                            StartListeningToPlaybackAudio();
                        }
                    }
                }

                if (tempAudioRx == true)
                {
                    // Sending audio is only started when exactly one camera is selected. Any other
                    // case stops the mic.
                    if ((this.controlToggleButtonUseMic.IsChecked == true) && (vwObjs.Count == 1))
                    {
                        StartUseMic();
                    }
                    else
                    {
                        StopUseMic();
                    }
                }
                else
                {
                    StopUseMic();
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one camera grants the permission. It returns false for an empty
        /// list.
        /// </summary>
        private bool HasPermission(Collection<LYT.LYT_VideoWindow> vwObjs, VCM_PermissionType permission)
        {
            for(int i = 0; i < vwObjs.Count; i++)
            {
                if (VCM_ConfigMngr.GetInstance().HasPermissionForCamera(vwObjs[i].SsgID, vwObjs[i].CameraID, permission))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if any camera has audio transmission enabled. Every other camera is put
        /// into a fresh disabledCameras collection, once each, which replaces the caller's
        /// collection through the ref parameter.
        /// </summary>
        private bool IsAudioTransmissionEnabled(Collection<LYT.LYT_VideoWindow> vwObjs, ref Collection<LYT.LYT_VideoWindow> disabledCameras)
        {
            bool retValue = false;
            disabledCameras = new Collection<LYT.LYT_VideoWindow>();

            for (int i = 0; i < vwObjs.Count; i++)
            {
                if (m_camSettingsMngr.IsAudioTransmissionEnabled(vwObjs[i].SsgID, vwObjs[i].CameraID))
                {
                    retValue = true;
                }
                else if (disabledCameras != null)
                {
                    if (!disabledCameras.Contains(vwObjs[i]))
                    {
                        disabledCameras.Add(vwObjs[i]);
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Sends an XML capability query for each camera and returns true at the first reply that
        /// contains an AudioSend element. It returns false for an empty list.
        /// </summary>
        private bool IsAudioSupported(Collection<LYT.LYT_VideoWindow> vwObjs)
        {
            bool retValue = false;

            for (int i = 0; i < vwObjs.Count; i++)
            {
                XmlDocument cameraInfo = CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(vwObjs[i].SsgID, vwObjs[i].CameraID, "<vbc:CameraInfo xmlns:vbc=\"http://www.vendor.example/ns/networkcamera/VBC\"><vbc:AudioInfo><vbc:AudioSend/></vbc:AudioInfo></vbc:CameraInfo>");
                XmlNode sendNode = cameraInfo.SelectSingleNode("descendant::AudioSend");

                if (sendNode != null)
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns true if any camera's status passes CheckCamBasedOnStatusType. The rest are added
        /// once each to disabledCameras when a collection is supplied.
        /// </summary>
        private bool CheckVWStatus(Collection<LYT.LYT_VideoWindow> vwObjs, ref Collection<LYT.LYT_VideoWindow> disabledCameras)
        {
            bool retValue = false;

            for (int i = 0; i < vwObjs.Count; i++)
            {
                VCM_CameraStatusType camStatus = VCM_ConfigMngr.GetInstance().GetCameraStatus(vwObjs[i].SsgID, vwObjs[i].CameraID);

                if (VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(camStatus))
                {
                    retValue = true;
                }
                else
                {
                    if (disabledCameras != null) //For settings pane
                    {
                        if (!disabledCameras.Contains(vwObjs[i]))
                        {
                            disabledCameras.Add(vwObjs[i]);
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Tries every selected window and returns true if at least one started listening. The
        /// others fail without stopping the loop.
        /// </summary>
        private bool StartListenToAudio()
        {
            bool retValue = false;
            Collection<VideoWindowFrameworkElement> sVideoWindows = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();

            for (int i = 0; i < sVideoWindows.Count; i++)
            {
                if (StartListenToAudio(sVideoWindows[i].SsgId, sVideoWindows[i].CamId))
                {
                    retValue = true;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Handles listen-side results for one camera. When Listen is checked or disabled, a
        /// connect failure or lost connection shows the can't-receive message on matching selected
        /// windows, and EUnknown hides it. The refresh uses listenAndReceive, so the mic toggle is
        /// not changed by listen results.
        /// </summary>
        public void OnAudioSendStat(string ssgId, string camId, VVM.AudioResult err)
        {
            if (m_isDisposed)
                return;
            if(this.controlToggleButtonListen.IsChecked == true || this.controlToggleButtonListen.IsEnabled == false)
            {
                MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

                if (mvm != null)
                {
                    selectedVideoWindow = mvm.LytUIMngr.GetSelectedVideoWindows();

                    foreach (VideoWindowFrameworkElement window in selectedVideoWindow)
                    {
                        // Both the SSG id and the camera id must match the reported camera.
                        if (String.Equals(window.SsgId, ssgId) && String.Equals(window.CamId, camId))
                        {
                            if (err == VVM.AudioResult.EConnect || err == VVM.AudioResult.EConnectLost)
                            {
                                window.DisplayCouldNotConnectToReceiveAudio();
                            }
                            else if (err == VVM.AudioResult.EUnknown)
                            {
                                window.HideMessage((String)Application.Current.FindResource("VWCantConnectToReceiveAudio"));
                            }
                        }
                    }
                }
            }
            UpdateAudioUI(AudioToUpdate.listenAndReceive);
        }

        /// <summary>
        /// Callback called by the VVM when audio error happens.
        /// </summary>
        /// <param name="ssgId">SsgId.</param>
        /// <param name="camId">CamId.</param>
        /// <param name="err">Error message.</param>
        private void OnAudioRecvStat(string ssgId, string camId, VVM.AudioResult err)
        {
            if (m_isDisposed)
                return;
            // Handles send-side results the same way, keyed on the Use Mic toggle: EConnect or
            // EOpus shows the can't-send message, and SendOk hides it. The refresh uses sendAudio,
            // so the Listen toggle's enabled state is not changed.
            if(this.controlToggleButtonUseMic.IsChecked == true || this.controlToggleButtonUseMic.IsEnabled == false)
            {
                MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

                if (mvm != null)
                {
                    selectedVideoWindow = mvm.LytUIMngr.GetSelectedVideoWindows();

                    foreach (VideoWindowFrameworkElement window in selectedVideoWindow)
                    {
                        if (String.Equals(window.SsgId, ssgId) && String.Equals(window.CamId, camId))
                        {
                            if (err == VVM.AudioResult.EConnect || err == VVM.AudioResult.EOpus)
                            {
                                window.DisplayCouldNotConnectToSendAudio();
                            }
                            else if (err == VVM.AudioResult.SendOk)
                            {
                                window.HideMessage((String)Application.Current.FindResource("VWCantConnectToSendAudio"));
                            }
                        }
                    }
                }
            }
            UpdateAudioUI(AudioToUpdate.sendAudio);
        }

        /// <summary>
        /// Starts listening only when the ids are present, the Listen toggle is checked and
        /// enabled, the user has Control permission and the camera is connected. It returns true
        /// only when listening actually started, and in that case it also marks the camera as
        /// listening in the layout.
        /// </summary>
        private bool StartListenToAudio(string ssgId, string camId)
        {
            bool retValue = false;
            VVM_VideoMngr vvm = VVM_VideoMngr.GetInstance();
            
            if ((String.IsNullOrEmpty(ssgId) == false && String.IsNullOrEmpty(camId) == false) && (this.controlToggleButtonListen.IsChecked == true && this.controlToggleButtonListen.IsEnabled == true && VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId, VCM_PermissionType.Control))) //Listenable
            {
                bool isConnected = VVM_VideoMngr.GetInstance().IsConnected(ssgId, camId);

                if(isConnected)
                {
                    // Requests fresh audio info from the camera when the video manager says it
                    // supports the request, before the transmission setting is read below.
                    if(vvm.isGetAudioSendRecvSupported(ssgId, camId)) //v6 and v7 prevent this
                        VVM_VideoMngr.GetInstance().SendCommand(ssgId, camId, "<vbc:GetAudioInfo xmlns:vbc=\"http://www.vendor.example/ns/networkcamera/VBC\"></vbc:GetAudioInfo>", true);

                    bool tempAudioTx = m_camSettingsMngr.IsAudioTransmissionEnabled(ssgId, camId);

                    if (tempAudioTx)
                    {
                        VVM_VideoMngr.GetInstance().StartListenToAudio(ssgId, camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);
                        UpdateListenToAudioList(ssgId + camId, true);
                        retValue = true;
                    }
                    else
                    {
                        // Transmission is off, so the can't-receive message is shown only on
                        // selected windows for this camera that are not disconnected.
                        selectedVideoWindow = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();

                        foreach (VideoWindowFrameworkElement window in selectedVideoWindow)
                        {
                            if (!VVM_VideoMngr.GetInstance().IsCamObjectDisconnected(window.SsgId, window.CamId) && window.SsgId.Equals(ssgId) && window.CamId.Equals(camId))
                            {
                                window.DisplayCouldNotConnectToReceiveAudio();
                            }
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Stops listening to audio for the whole selection of cameras.
        /// </summary>
        public void StopListenToAudio()
        {
            // Works on GetAllSelVWs, which may be a different source than the selection lists used
            // elsewhere in this class.
            Collection<LYT.LYT_VideoWindow> vwObjs = ViewerUIUtilities.GetAllSelVWs();
            for (int i = 0; i < vwObjs.Count; i++)
            {
                StopListenToAudio(vwObjs[i].SsgID, vwObjs[i].CameraID);
            }
        }

        public void StopListenToAudio(string ssgId, string camId)
        {
            VVM_VideoMngr.GetInstance().StopListenToAudio(ssgId, camId);
        }

        /// <summary>
        /// Sending is only attempted when exactly one window is selected. It returns false when
        /// there is no main window or when any other number of windows is selected.
        /// </summary>
        public bool StartUseMic()
        {
            bool retValue = false;
            MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                Collection<LYT.LYT_VideoWindow> vwObjs = mvm.LytUIMngr.GetSelectedVWObjects();

                if (vwObjs.Count == 1)
                {
                    if (StartUseMic(vwObjs[0].SsgID, vwObjs[0].CameraID))
                    {
                        retValue = true;
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns the manual sensitivity, cut down to an int, when DefaultSensitivitySettings
        /// exists and its text is not exactly "True" (case-sensitive). For example, "72.9" gives
        /// 72. A missing node, the text "True" or a value that does not parse falls back to 50.
        /// </summary>
        private int GetSilenceDetectionSensitivity()
        {
            XmlNode globalSettingsNode = m_viewerSettDataProv.GetGroupSetting(keyWords.GlobalSettings);

            if (globalSettingsNode != null)
            {
                bool useGlobalSettings = false;

                XmlNode defSensitivityNode = globalSettingsNode.SelectSingleNode("descendant::DefaultSensitivitySettings");
                if (defSensitivityNode != null)
                {
                    if (string.Equals(defSensitivityNode.InnerText, true.ToString()) == false)
                    {
                        XmlNode manualSilenceDectionSens = globalSettingsNode.SelectSingleNode("descendant::ManualSensitivityValue");
                        if((manualSilenceDectionSens != null) && (useGlobalSettings == false))
                        {
                            double silDetectionSens = double.NaN;
                            if(double.TryParse(manualSilenceDectionSens.InnerText, out silDetectionSens))
                            {
                                return (int)silDetectionSens;
                            }
                        }
                    }
                }
            }

            //If we reach here, we're to use the default value.
            return 50;
        }

        /// <summary>
        /// Starts sending to one camera only when the ids are present, the Use Mic toggle is
        /// enabled and checked, the user has Control permission and the camera's status allows it.
        /// It returns true only after StartSendAudio is called.
        /// </summary>
        public bool StartUseMic(string ssgId, string camId)
        {
            bool retValue = false;
            VVM_VideoMngr vvm = VVM_VideoMngr.GetInstance();

            if (String.IsNullOrEmpty(ssgId) == false && String.IsNullOrEmpty(camId) == false)
            {
                // Runs before any checks, so the pause or resume of listening follows the mic
                // toggle even when sending does not start.
                UpdatePlayListenAudioWhileUsingMic();

                if (this.controlToggleButtonUseMic.IsEnabled)
                {
                    if (this.controlToggleButtonUseMic.IsChecked == true && VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId, VCM_PermissionType.Control))
                    {
                        VCM_CameraStatusType camStatus = VCM_ConfigMngr.GetInstance().GetCameraStatus(ssgId, camId);
                        bool canUseMic = VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(camStatus);

                        if (canUseMic)
                        {
                            if (vvm.isGetAudioSendRecvSupported(ssgId, camId)) //v6 and v7 prevent this
                                VVM_VideoMngr.GetInstance().SendCommand(ssgId, camId, "<vbc:GetAudioInfo xmlns:vbc=\"http://www.vendor.example/ns/networkcamera/VBC\"></vbc:GetAudioInfo>", true);

                            bool tempAudioRx = m_camSettingsMngr.IsAudioReceptionEnabled(ssgId, camId);
                            if (tempAudioRx)
                            {
                                VVM_VideoMngr.GetInstance().StartSendAudio(ssgId, camId);
                                retValue = true;
                            }
                            else
                            {
                                // Reception is off, so the can't-send message is shown on every
                                // selected window, not only the one for this camera.
                                MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

                                if (mvm != null)
                                {
                                    selectedVideoWindow = mvm.LytUIMngr.GetSelectedVideoWindows();
                                    foreach (VideoWindowFrameworkElement window in selectedVideoWindow)
                                    {
                                        window.DisplayCouldNotConnectToSendAudio();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retValue;
        }

        public void StopUseMic()
        {
            MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                Collection<LYT.LYT_VideoWindow> vwObjs = mvm.LytUIMngr.GetSelectedVWObjects();

                if (vwObjs.Count > 0)
                {
                    foreach (LYT.LYT_VideoWindow vw in vwObjs)
                    {
                        StopUseMic(vw.SsgID, vw.CameraID);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the pause or resume of listening before stopping the send. Empty ids do nothing.
        /// </summary>
        public void StopUseMic(string ssgId, string camId)
        {
            if (String.IsNullOrEmpty(ssgId) == false && String.IsNullOrEmpty(camId) == false)
            {
                UpdatePlayListenAudioWhileUsingMic();
                VVM_VideoMngr.GetInstance().StopSendAudio(ssgId, camId);
            }
        }

        /// <summary>
        /// In live mode it stops listening and the mic for every selected camera. In playback, only
        /// playback audio is stopped, since the mic is not used there.
        /// </summary>
        public void StopAllAudio()
        {
            MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                bool isLive = mvm.TimelineUI.IsPlayheadOnLive();

                if (isLive)
                {
                    Collection<LYT.LYT_VideoWindow> vwObjs = ViewerUIUtilities.GetAllSelVWs();
                    for (int i = 0; i < vwObjs.Count; i++)
                    {
                        StopListenToAudio(vwObjs[i].SsgID, vwObjs[i].CameraID);
                        StopUseMic(vwObjs[i].SsgID, vwObjs[i].CameraID);
                    }
                }
                else
                {
                    StopPlaybackAudio();
                }
            }
        }

        /// <summary>
        /// Clears the remembered listening state for every window in the current view, not only the
        /// selected ones, then unchecks both toggles.
        /// </summary>
        public void UntoggleAudioPanelButtons()
        {
            MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();

            if (mvm != null)
            {
                ReadOnlyCollection<VideoWindowFrameworkElement> curView = mvm.LytUIMngr.SrcCurView.VideoWindows;
                foreach (VideoWindowFrameworkElement vwFE in curView)
                {
                    UpdateListenToAudioList(vwFE.SsgId + vwFE.CamId, false);
                }

                this.controlToggleButtonListen.IsChecked = false;
                this.controlToggleButtonUseMic.IsChecked = false;
            }
        }

        /// <summary>
        /// Applies a changed AudioTimeout only while the countdown is running or the timeout is
        /// turned off, and only when this is the sole key in the change set. Minutes are converted
        /// to milliseconds as in ResetTimer, and zero stops the timer.
        /// </summary>
        public void UpdateTimeout(Dictionary<keyWords, string> modifiedValues)
        {
            if ((m_audioInactivityTimer.Enabled == true) || (m_noAudioTimeout == true))
            {
                if ((modifiedValues.Count == 1) && (modifiedValues.ContainsKey(keyWords.AudioTimeout) == true))
                {
                    string value = modifiedValues[keyWords.AudioTimeout];
                    double timeout;

                    if (Double.TryParse(value, out timeout))
                    {
                        m_audioInactivityTimer.Stop();
                        if (timeout != 0)
                        {
                            SetTimeOut(timeout * 1000 * 60); //Convert to milliseconds
                            m_audioInactivityTimer.Start();
                            m_noAudioTimeout = false;
                        }
                        else
                        {
                            m_noAudioTimeout = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases resources used by this component.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed before cleanup. No finalizer is declared in this class.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Releases resources used by this component.
        /// </summary>
        /// <param name="disposing">True if resources must be disposed.</param>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing. Once it is set, UpdateAudioUI and both
            // audio callbacks return at once.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    StopAllAudio();

                    m_audioInactivityTimer.Stop();
                    m_audioInactivityTimer.Close();
                    m_audioInactivityTimer.Dispose();

                    m_audioIndicatorUpdateTimer.Stop();
                    m_audioIndicatorUpdateTimer.Close();
                    m_audioIndicatorUpdateTimer.Dispose();

                    // Clearing the singleton lets the next GetInstance build a new window instead
                    // of returning this disposed one.
                    m_self = null;
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Registered through ViewerUIUtilities in InitializeFunctionalComponents, which lets
        /// outside code report how the window is being closed.
        /// </summary>
        private void CloseType(bool close)
        {
            m_closeType = close;
        }

        /// <summary>
        /// Handles the default Key Down action for Main Window.
        /// </summary>
        /// <param name="sender">Object that calls the method.</param>
        /// <param name="e">KeyEventArgs arguments.</param>
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key repeats are dropped, and only the first press is forwarded to the main window's
            // handler.
            if (!e.IsRepeat)
            {
                MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();
                if (mvm != null)
                    mvm.KeyDownHandler(sender, e);
            }
        }

        /// <summary>
        /// Handles the default Key Up action for Main Window.
        /// </summary>
        /// <param name="sender">Object that calls the method.</param>
        /// <param name="e">KeyEventArgs arguments.</param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // As with key down, only the first key-up of a repeat sequence is passed on.
            if (!e.IsRepeat)
            {
                MainWindow mvm = (MainWindow)ViewerUIUtilities.GetCurMainWindow();
                if (mvm != null)
                    mvm.KeyUpHandler(sender, e);
            }
        }

        /// <summary>
        /// The id is the SSG id joined directly to the camera id, for example "S1" + "C2" gives
        /// "S1C2". Only static layouts keep this list, so other layouts are left unchanged.
        /// </summary>
        private void UpdateListenToAudioList(string id, bool isListening)
        {
            LYT.LYT_StaticLayout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;
            if (layout != null)
            {
                layout.UpdateListeningCamera(id, isListening);
            }
        }

        /// <summary>
        /// Returns whether the id is in the current static layout's listening list. If it is, value
        /// receives the stored state. An empty id or a layout that is not static returns false and
        /// leaves value as passed in.
        /// </summary>
        private bool IsCameraListeningPreviously(string id, ref bool value)
        {
            bool retValue = false;

            if (String.IsNullOrEmpty(id) == false)
            {
                LYT.LYT_StaticLayout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;
                if (layout != null)
                {
                    return layout.IsCameraInListeningList(id, ref value);
                }
            }

            return retValue;
        }

        /// <summary>
        /// In multi-select mode it picks the window with the lowest internal Id. Otherwise it picks
        /// the one matching the main window's selected SSG and camera, and returns -1 if none
        /// matches.
        /// </summary>
        private int GetIndexOfFirstSelectedCamera(Collection<LYT.LYT_VideoWindow> vwObjList)
        {
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsSelectMultipleVW)
            {
                return GetIndexLowestInternalId(vwObjList);
            }
            else
            {
                for (int i = 0; i < vwObjList.Count; i++)
                {
                    if (String.Compare(vwObjList[i].SsgID, ViewerUIUtilities.GetCurMainWindow().SelSsgId) == 0 && String.Compare(vwObjList[i].CameraID, ViewerUIUtilities.GetCurMainWindow().SelId) == 0)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Restores the Listen toggle from the layout's memory for one camera. A remembered true
        /// re-enables and checks it, and starts listening only in live mode. A remembered false, or
        /// no entry at all, unchecks it.
        /// </summary>
        private void ListenToSingleCamera(string ssgId, string camId, bool isLive)
        {
            if (String.IsNullOrEmpty(ssgId) == false && String.IsNullOrEmpty(camId) == false)
            {
                bool value = false;
                LYT.LYT_StaticLayout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;
                if (layout != null)
                {
                    if (IsCameraListeningPreviously(ssgId + camId, ref value))
                    {
                        if (value)
                        {
                            this.controlToggleButtonListen.IsEnabled = true;
                            this.controlToggleButtonListen.IsChecked = true;
                            if (isLive)
                                StartListenToAudio(ssgId, camId);
                        }
                        else
                        {
                            this.controlToggleButtonListen.IsChecked = false;
                        }
                    }
                    else
                    {
                        if (this.controlToggleButtonListen.IsChecked == true)
                        {
                            this.controlToggleButtonListen.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For several cameras, the memory of the first selected camera decides for the whole
        /// selection. True starts every camera when live, while false or no entry unchecks Listen
        /// and marks every selected camera as not listening.
        /// </summary>
        private void SetListenToAudioButtonsValue(bool isLive)
        {
            Collection<LYT.LYT_VideoWindow> vwObjList = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVWObjects();

            if (vwObjList.Count == 1)
            {
                ListenToSingleCamera(vwObjList[0].SsgID, vwObjList[0].CameraID, isLive);
            }
            else if (vwObjList.Count > 1)
            {
                int index = GetIndexOfFirstSelectedCamera(vwObjList);
                if (index != -1)
                {
                    bool value = false;
                    string id = vwObjList[index].SsgID + vwObjList[index].CameraID;
                    LYT.LYT_StaticLayout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;
                    if (layout != null)
                    {
                        if (IsCameraListeningPreviously(id, ref value))
                        {
                            if (value)
                            {
                                this.controlToggleButtonListen.IsChecked = true;
                                if (isLive)
                                    for (int i = 0; i < vwObjList.Count; i++)
                                        StartListenToAudio(vwObjList[i].SsgID, vwObjList[i].CameraID);
                            }
                            else
                            {
                                this.controlToggleButtonListen.IsChecked = false;
                                for (int i = 0; i < vwObjList.Count; i++)
                                    UpdateListenToAudioList(vwObjList[i].SsgID + vwObjList[i].CameraID, false);
                            }
                        }
                        else
                        {
                            this.controlToggleButtonListen.IsChecked = false;
                            for (int i = 0; i < vwObjList.Count; i++)
                                UpdateListenToAudioList(vwObjList[i].SsgID + vwObjList[i].CameraID, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the playhead time and starts playback audio for each selected window that is
        /// playing, at that time in UTC and at the window's own playback rate. It does nothing
        /// unless the Listen toggle is enabled and checked.
        /// </summary>
        public void StartListeningToPlaybackAudio()
        {
            DateTime playbackDateTime = new DateTime();
            bool isMasterTimeline = false;

            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            if (mainWindow != null)
            {
                mainWindow.TimelineUI.GetPlayheadDateTime(ref playbackDateTime, ref isMasterTimeline);

                VVM_VideoMngr vm = VVM_VideoMngr.GetInstance();

                if (this.controlToggleButtonListen.IsEnabled)
                {
                    if ((this.controlToggleButtonListen.IsChecked == true) && (this.controlToggleButtonListen.IsChecked != null))
                    {
                        Collection<VideoWindowFrameworkElement> vwList = mainWindow.LytUIMngr.GetSelectedVideoWindows();

                        if (vwList != null)
                        {
                            for (int i = 0; i < vwList.Count; i++)
                            {
                                if (vwList[i].IsPlaying)
                                {
                                    vm.StartPlaybackAudio(vwList[i].SsgId, vwList[i].CamId, vwList[i].ClientId, playbackDateTime.ToUniversalTime(), (double)vwList[i].PlayBackRate, vwList[i].VWCallback);
                                    UpdateListenToAudioList(vwList[i].SsgId + vwList[i].CamId, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only acts while the Listen toggle is enabled, and stops playback audio for every
        /// selected window whether or not it is playing.
        /// </summary>
        public void StopListeningToPlaybackAudio()
        {
            VVM_VideoMngr vm = VVM_VideoMngr.GetInstance();

            if (this.controlToggleButtonListen.IsEnabled)
            {
                MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow != null)
                {
                    Collection<VideoWindowFrameworkElement> vwList = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();

                    if (vwList != null)
                    {
                        for (int i = 0; i < vwList.Count; i++)
                        {
                            vm.StopPlaybackAudio(vwList[i].SsgId, vwList[i].CamId, vwList[i].ClientId, vwList[i].VWCallback);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike StopListeningToPlaybackAudio, this ignores the toggle state, so it always stops
        /// playback audio on every selected window. OnAudioClosed and StopAllAudio rely on that.
        /// </summary>
        private void StopPlaybackAudio()
        {
            Collection<VideoWindowFrameworkElement> vwList = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();

            if (vwList != null)
            {
                for (int i = 0; i < vwList.Count; i++)
                {
                    StopPlaybackAudio(vwList[i].SsgId, vwList[i].CamId, vwList[i].ClientId, vwList[i].VWCallback);
                }
            }
        }

        public void StopPlaybackAudio(string ssgId, string camId, string clientId, VVMCALLBACK cb)
        {
            VVM_VideoMngr vm = VVM_VideoMngr.GetInstance();
            vm.StopPlaybackAudio(ssgId, camId, clientId, cb);
        }

        /// <summary>
        /// Returns the position of the smallest Id, keeping the first one on ties. For example, Ids
        /// [7, 3, 5] give index 1. An empty list gives -1.
        /// </summary>
        private int GetIndexLowestInternalId(Collection<LYT.LYT_VideoWindow> vwObj)
        {
            if (vwObj.Count > 0)
            {
                int lowestInternalId = vwObj[0].Id;
                int index = 0;
                for (int i = 1; i < vwObj.Count; i++)
                {
                    if (vwObj[i].Id < lowestInternalId)
                    {
                        lowestInternalId = vwObj[i].Id;
                        index = i;
                    }
                }

                return index;
            }

            return -1;
        }

        /// <summary>
        /// Marks the Audio window as open and focuses it when activated.
        /// </summary>
        /// <param name="sender">Object that calls this method.</param>
        /// <param name="e">EventArgs.</param>
        private void OnWindowActivated(object sender, EventArgs e)
        {
            // Activation reopens the panel as far as IsAudioClosed is concerned.
            m_isAudioClosed = false;
            m_self.Focus();
        }

        /// <summary>
        /// Cancels PTZ control of the selected video window when deactivated.
        /// </summary>
        /// <param name="sender">Object that calls this method.</param>
        /// <param name="e">EventArgs.</param>
        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // Leaving this window cancels PTZ control of the main window's selected video window.
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        #endregion

    }//end class
}//end namespace
