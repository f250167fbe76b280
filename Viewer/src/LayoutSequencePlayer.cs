using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Timers;
using ViewerComm.CMN;

namespace Viewer
{


   /// <summary>
   /// Manage playing a layout sequence
   /// </summary>
   public sealed class LayoutSequencePlayer : IDisposable
   {
      #region Member delegates
      public delegate void StopAllLiveVideoHandler();
      #endregion
      #region Member data
      int m_resumeTimeLeft;
      private LYT.LYT_LayoutSequence m_lytSeq;
      private ViewerComm.CMN.ViewerTimer m_timer;
      private LYT.LYT_LayoutSeqElement m_currElem;
      private bool m_shouldReset;
      private bool m_isPause;
      private LayoutUIMngr m_lytUIMngr;            //layout UI manager
      /// <summary>
      /// Invoked on the layout manager's dispatcher to load the next sequence element.
      /// </summary>
      private RoutedEventHandler OnLoadLayout;
      private StopAllLiveVideoHandler StopAllLiveVideo;
      private bool m_wasPaused;
      #endregion
      #region Properties
      public ViewerComm.CMN.ViewerTimer Timer
      {
         get { return m_timer; }
      }

      public bool IsPause
      {
         get { return m_isPause; }
         set { m_isPause = value; }
      }

      public LYT.LYT_LayoutSeqElement CurrElement
      {
         get { return m_currElem; }
      }

      public LayoutUIMngr LytUIMngr
      {
          get { return m_lytUIMngr; }
          set { m_lytUIMngr = value; }
      }

      private Collection<string> m_IgnoredDisconnectedSsgList;

      /// <summary>
      /// This list contains the hostnames of all the video players in a layout that are associated with a disconnected SSG. The player 
      /// will ALWAYS display "Disconnected" even when the SSG has already reconnected unless the layout sequence is reloaded. Therefore,
      /// everytime there is a "DisconnectedSsg" event we will check if the SSG is part of this layout, if yes then this list will contain
      /// the hostname of the SSG. MainWin.DisconnectedSsg_OnEvent will check this list and ignore the event if the SSG is part of this list.
      /// </summary>
      public Collection<string> IgnoredSsgList
      {
          get { return m_IgnoredDisconnectedSsgList; }
      }

      #endregion

      #region Constructors / Initializer

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="lytSeq"></param>
      public LayoutSequencePlayer(LYT.LYT_LayoutSequence lytSeq)
      {
         m_lytSeq = lytSeq;
         m_IgnoredDisconnectedSsgList = new Collection<string>();
      }
      #endregion

      #region Methods

      public LYT.LYT_LayoutSequence LytSeq
      {
         get { return m_lytSeq; }
      }
      public void RememberState()
      {
          m_wasPaused = m_isPause;
      }

      public bool WasPaused
      {
          get { return m_wasPaused; }
      }

      public void PlayLayoutSeq()
      {
         try
         {
            // Logging is toggled, so each PlayLayoutSeq is expected to pair with one StopPlayer.
            if (VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled())
            {
               VLM.VLM_LogMngr.GetInstance().ToggleLayoutSequenceWriteLog();
            }

            m_isPause = false;

            m_lytUIMngr.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
               OnLoadLayout, this, null);
         }
         catch { }
      }

      /// <summary>
      /// Get the first valid element
      /// </summary>
      public void GoFirst()
      {
         m_currElem = m_lytSeq.GetFirst();
         //find the next valid element
         while (m_currElem == null)
         {
            m_currElem = m_lytSeq.GetNext();
         }

         CreateTimer(m_currElem.Duration);
      }

      public void GoNext()
      {
         do
         {
            m_currElem = m_lytSeq.GetNext();
         } while (m_currElem == null);

         CreateTimer(m_currElem.Duration);
      }

      public LYT.LYT_LayoutSeqElement GetNextElement()
      {
         LYT.LYT_LayoutSeqElement nextElem;

         //if at the last element, get element 0
         if (m_currElem.Order == m_lytSeq.LayoutSeqElemList.Count - 1)
         {
            nextElem = m_lytSeq.GetElement(0);
         }
         else
         {
            nextElem = m_lytSeq.GetElement(m_currElem.Order + 1);
         }

         return nextElem;
      }

      /// <summary>
      /// Reset to the next begining
      /// </summary>
      public void Reset()
      {
         m_shouldReset = true;
         m_resumeTimeLeft = 0;       //next time resume play will load the first layout
      }

      /// <summary>
      /// Event handler for m_timer
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="args"></param>
      private void OnDurationElapsed(Object sender, ElapsedEventArgs args)
      {
         // Null when called directly from ResumePlay, and the timer already stopped.
         if (m_timer != null)
         {
            m_timer.Stop();
            m_timer.RemoveElapsedEventHandler(OnDurationElapsed);
            m_timer.Dispose();
            m_timer = null;
         }

         PlayNextLayout();
      }
     
      private void CreateTimer(int duration)
      {
         // A zero or negative duration makes no timer, so that element stays until paused or
         // stopped.
         if (duration > 0)
         {
            // Duration is in seconds; the timer takes milliseconds, so 10 becomes 10000.
            m_timer = new ViewerComm.CMN.ViewerTimer(duration * 1000);
            m_timer.SetElapsedEventHandler(OnDurationElapsed);
         }
      }

      private void PlayNextLayout()
      {
         if (OnLoadLayout != null && !m_isPause)
         {
            m_lytUIMngr.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                  OnLoadLayout, this, null);
         }
      }

      public void ResumePlay()
      {
         m_isPause = false;

         //loop to the beginning
         if (m_shouldReset)
         {
            m_shouldReset = false;          //needs to reset only once
            // Setting the last element means the following load wraps to the first element.
            m_currElem = m_lytSeq.GetLast();
            OnDurationElapsed(null, null);    //call the timer event

            return;
         }

         //resume has less than 3 secs left, trigger elapsed right away
         if (m_resumeTimeLeft >= 0 && m_resumeTimeLeft < 3)
         {
            OnDurationElapsed(null, null);
         }
         else
         {
            // A negative value means the expiry had already passed when paused, so the element's
            // full duration starts again.
            if (m_resumeTimeLeft < 0)
            {
               CreateTimer(m_currElem.Duration);
            }
            else
            {
               CreateTimer(m_resumeTimeLeft);
            }

            string strColon = (string)Application.Current.FindResource("MsgColon");
            m_lytUIMngr.SetTitleAndTabName(LytSeq.Name + strColon +
                m_currElem.LayoutName);
            // Throws if CreateTimer made no timer because the duration was not positive.
            m_timer.Start();
         }
      }

      public void PauseDisplay()
      {
         // With no running timer, the next resume restarts from the first element.
         if (m_timer == null)
         {
            //no timer, set it be at the beginning for next resume
            m_shouldReset = true;
            GoFirst();
         }

         //if timer exists
         if (m_timer != null)
         {
            DateTime currTime = DateTime.Now;
            TimeSpan diff = m_timer.ExpireTime - currTime;
            // Truncated to whole seconds, so 4.9 seconds remaining resumes with 4.
            m_resumeTimeLeft = (int)diff.TotalSeconds;

            m_timer.Stop();
            m_timer.RemoveElapsedEventHandler(OnDurationElapsed);
            m_timer.Dispose();
            m_timer = null;
         }
         else
         {
            m_resumeTimeLeft = 0;
         }

         string strPausedColon = (string)Application.Current.FindResource("MsgPausedWithColon");
         m_lytUIMngr.SetTitleAndTabName(LytSeq.Name + strPausedColon +
             m_currElem.LayoutName);
         m_isPause = true;
      }

      /// <summary>
      /// Stop the player
      /// </summary>
      public void StopPlayer()
      {
         if (VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled())
         {
            VLM.VLM_LogMngr.GetInstance().ToggleLayoutSequenceWriteLog();
         }

         if (m_timer != null)
         {
            m_timer.Stop();
            m_timer.Close();
            m_timer.RemoveElapsedEventHandler(OnDurationElapsed);
            m_timer.Dispose();
            m_timer = null;
         }
      }

      /// <summary>
      /// Setter
      /// </summary>
      /// <param name="handler"></param>
      public void SetLoadLayoutHandler(RoutedEventHandler handler)
      {
         OnLoadLayout = new RoutedEventHandler(handler.Invoke);
      }

      public void SetStopAllLiveVideoHandler(StopAllLiveVideoHandler handler)
      {
         StopAllLiveVideo += handler;
      }

      public void Dispose()
      {
         GC.SuppressFinalize(this);
         if (m_timer != null)
         {
            m_timer.Dispose();
         }
      }
      #endregion
   }
}
