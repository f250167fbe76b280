/*
 * Handles the current layout tab in the viewer: event alerts on video windows, playback commands,
 * navigation history, the tab list, loading a static layout's video windows, sizing the layout
 * grid and toggling callouts. Event notifications go through ReceiveEventNotification to
 * ShowEventPriority, which marks each window showing the event's camera and may play an alarm.
 * History, tab and timeline changes follow one pattern: read the entry at GetCurrentIndex(),
 * change it, then write it back. Loading a layout goes PrepareNotConnectedSSGInfo, then
 * ConnectToNotConnectedSSG, then either a background connection thread or LoadVideoWindows
 * directly. Resizing a callout or the view ends in AutoAdjustLayoutGridSize, which also redraws
 * all callouts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Threading;
using System.Drawing;

using ViewerComm.CMN;
using SSC;
using VCM;
using LYT;
using VVM;
using UI;
using VLM;
using EVT;


namespace Viewer
{
    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        /// <summary>
        /// Shows the priority indicator on every window showing this camera, but only when the
        /// flash-indicator setting is on and the event is within the operator's priority limit. Any
        /// exception is swallowed, so a bad or missing setting leaves the windows unchanged and
        /// plays no sound.
        /// </summary>
        private void ShowEventPriority(String ssgId, String camId, EventItem eventItem)
        {
            try
            {
                // Only the first character of the max-priority setting is parsed. A setting that
                // begins with 3 allows events of priority 1 to 3 and rejects 4. If that character
                // is not a digit, TryParse leaves priorityNumber at 0, so only priorities whose
                // value is 0 or less pass. bool.Parse throws on anything other than true or false
                // text, and the catch below absorbs that.
                string resultPersistEvents = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.CONFIG_FLASHEVENT_INDICATOR); string resultViewerAlarmLevel = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY); int priorityNumber = 0; int.TryParse(resultViewerAlarmLevel.Substring(0, 1), out priorityNumber);
                // The comparison casts the priority enum to int. A lower number therefore counts
                // as higher importance, up to the configured limit.
                if (bool.Parse(resultPersistEvents) && priorityNumber >= (int)eventItem.Priority)
                {
                    int i = 0;   // Number of controls found by ID;
                    VideoWindowFrameworkElement firstFoundVideoWindow = null;

                    // The loop bound comes from controlGridTabLayout, but the windows are read
                    // from the Grid that is the view's Content.
                    for (int index = 0; index < m_srcCurView.controlGridTabLayout.Children.Count; index++)
                    {
                        Grid vwGridLayout = (Grid)m_srcCurView.Content;
                        VideoWindowFrameworkElement curVideoWindow = vwGridLayout.Children[index] as VideoWindowFrameworkElement;

                        // One camera can appear in several windows; every match gets the
                        // indicator, and the first match is the one kept as firstFoundVideoWindow.
                        if (curVideoWindow != null && curVideoWindow.SsgId == ssgId && curVideoWindow.CamId == camId)
                        {
                            curVideoWindow.ShowEventPriorityIndicator(eventItem.Priority);
                            i++;
                            if (firstFoundVideoWindow == null)
                            {
                                firstFoundVideoWindow = curVideoWindow;
                            }
                        }
                    }

                    // Only the first matching window is scrolled into view, even when several
                    // windows show the same camera.
                    if (firstFoundVideoWindow != null)
                    {
                        firstFoundVideoWindow.BringIntoView();
                    }

                    // The alarm sound is considered only when at least one window on this layout
                    // shows the camera. Events for cameras not on the layout play no sound here.
                    if (i > 0)
                    {
                        string resultAlarmAudio = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.KEYWORD_ALARM_AUDIO);
                        // Two switches must both allow audio: the global alarm-audio setting and
                        // the event's own PlayAudioAlert flag.
                        if (bool.Parse(resultAlarmAudio) && eventItem.PlayAudioAlert == true)
                        {
                            if (eventItem.Type == EventType.Recording)
                            {
                                // Recording events whose description matches the localized "record
                                // on" or "record off" text return early, so they never play audio.
                                // Other recording events still do.
                                if (String.Compare(eventItem.EventDescription, Application.Current.FindResource("EventTypeDescriptionRecordOn").ToString()) == 0 ||
                                    String.Compare(eventItem.EventDescription, Application.Current.FindResource("EventTypeDescriptionRecordOff").ToString()) == 0)
                                    return;
                            }

                            EventsGrid.GetInstance().PlayAudioAlert(eventItem);
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves every selected window to the playhead. With isLive, windows not already live
        /// switch from playback to live. Otherwise each window stops live video and prepares
        /// playback at playheadDt, and only windows that accept the time are collected. Windows
        /// that are not selected are left alone.
        /// </summary>
        public void PlayheadPositionCallback(DateTime playheadDt, bool isLive, bool isVideoSegment)
        {
            Audio audioInfo = null;
            Collection<VideoWindowFrameworkElement> vwList = new Collection<VideoWindowFrameworkElement>();
            PlaybackRate curPlaybackRate;

            // Stays Normal in live mode. In playback mode it takes the rate of the last selected
            // window processed, which is then used for the grouped start below.
            curPlaybackRate = PlaybackRate.Normal;

            if (Audio.HasInstance() == true)
            {
                audioInfo = Audio.GetInstance();
            }

            for (int index = 0; index < m_srcCurView.controlGridTabLayout.Children.Count; index++)
            {
                VideoWindowFrameworkElement curVideoWindow = m_srcCurView.controlGridTabLayout.Children[index] as VideoWindowFrameworkElement;

                if (curVideoWindow != null && curVideoWindow.IsSelected == true)
                {
                    if (isLive)
                    {
                        if (!curVideoWindow.IsLive)
                        {
                            curVideoWindow.StopPlaybackVideo();
                            curVideoWindow.StartLiveVideo();
                            // The selection info is refreshed only when a window actually switches
                            // to live. Windows already live keep their recorded state.
                            m_srcCurView.SetSelectedVWInfo(isLive, playheadDt, curVideoWindow.IsPlaying, curVideoWindow.PlayBackRate);
                        }
                    }
                    else
                    {
                        curVideoWindow.StopLiveVideo();
                        // Only windows that report a successful setup are started below. The
                        // others stay stopped after leaving live mode.
                        if (curVideoWindow.SetToStartPlayback(playheadDt, curVideoWindow.PlayBackRate) == true)
                        {
                            vwList.Add(curVideoWindow);
                        }
                        m_srcCurView.SetSelectedVWInfo(isLive, playheadDt, curVideoWindow.IsPlaying, curVideoWindow.PlayBackRate);
                        curPlaybackRate = curVideoWindow.PlayBackRate;
                    }
                }
            }

            // The audio UI is refreshed after the windows have changed mode, so it reflects the
            // new live or playback state.
            if (audioInfo != null)
            {
                audioInfo.UpdateAudioUI();
            }

            // Several prepared windows are started together with one grouped request in UTC time.
            // A single window starts on its own with local time. When isVideoSegment is true,
            // nothing is started here, even though the windows have already left live mode.
            if (vwList.Count > 1 && isVideoSegment == false)
            {
                StartPlaybackMultiple(vwList, playheadDt.ToUniversalTime(), curPlaybackRate, true);
            }
            else if (vwList.Count == 1 && isVideoSegment == false)
            {
                vwList[0].StartPlaybackVideo(playheadDt);
            }
        }

        /// <summary>
        /// Sends a playback button command to the selected windows. The target rate comes from the
        /// first selected window only. With several windows and a real rate, each window updates
        /// itself without contacting the server, and one grouped request then covers them all at
        /// the first window's current time. For one window, or for Pause and unknown commands, each
        /// window sends the command itself.
        /// </summary>
        public void OnPlaybackControlClick(string cmdPlaybackControl)
        {
            bool sendToSSG = true;
            Collection<VideoWindowFrameworkElement> vwList = GetSelectedVideoWindows();

            if (vwList.Count > 0)
            {
                // Previous Event and Next Event are never forwarded as server requests from here.
                // With several windows they map to Normal but skip the grouped start as well.
                if (cmdPlaybackControl == "Previous Event" || cmdPlaybackControl == "Next Event")
                {
                    sendToSSG = false;
                }

                PlaybackRate newPlaybackRate = ConvertToPlaybackRate(vwList[0], cmdPlaybackControl);

                if (newPlaybackRate != PlaybackRate.None && vwList.Count > 1)
                {
                    foreach (VideoWindowFrameworkElement vw in vwList)
                    {
                        vw.OnPlaybackControlClickedCallback(cmdPlaybackControl, false);
                    }

                    if (sendToSSG == true)
                    {
                        StartPlaybackMultiple(vwList, vwList[0].CurrentDateTime.ToUniversalTime(), newPlaybackRate, true);
                    }
                }
                else
                {
                    foreach (VideoWindowFrameworkElement vw in vwList)
                    {
                        vw.OnPlaybackControlClickedCallback(cmdPlaybackControl, sendToSSG);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a button label into the rate the window should move to next. Pause and any unknown
        /// label give None, which the caller reads as "no grouped restart".
        /// </summary>
        private PlaybackRate ConvertToPlaybackRate(VideoWindowFrameworkElement vw, string cmdPlaybackControl)
        {
            PlaybackRate playbackRate;

            switch (cmdPlaybackControl)
            {
                case "Pause":
                    playbackRate = PlaybackRate.None;
                    break;

                case "Previous Event":
                case "Next Event":
                case "Play":
                    playbackRate = PlaybackRate.Normal;
                    break;

                // Rewind steps through Neg1, Neg2, Neg5, Neg10 and then back to Neg1. Neg10, or
                // any rate whose value is at least zero, starts again at Neg1. Neg5 moves to
                // Neg10, Neg2 to Neg5, and every other rate, including Neg1, to Neg2.
                case "Rewind":
                    {
                        if (vw.PlayBackRate == PlaybackRate.PlaybackRate_Neg10 || vw.PlayBackRate >= 0)
                        {
                            // at normal or forward playback
                            playbackRate = PlaybackRate.PlaybackRate_Neg1;
                        }
                        else if (vw.PlayBackRate == PlaybackRate.PlaybackRate_Neg5)
                        {
                            playbackRate = PlaybackRate.PlaybackRate_Neg10;
                        }

                        else if (vw.PlayBackRate == PlaybackRate.PlaybackRate_Neg2)
                        {
                            playbackRate = PlaybackRate.PlaybackRate_Neg5;
                        }

                        else
                        {
                            playbackRate = PlaybackRate.PlaybackRate_Neg2;
                        }

                        break;
                    }

                // Fast Forward steps through 2, 5, 10 and then back to 2. From 10, or any rate
                // below PlaybackRate_2, it goes to 2. From 5 it goes to 10. Any other rate,
                // including 2, goes to 5.
                case "Fast Forward":
                    {
                        if (vw.PlayBackRate == PlaybackRate.PlaybackRate_10 || vw.PlayBackRate < PlaybackRate.PlaybackRate_2)
                        {
                            // at normal or reverse playback
                            playbackRate = PlaybackRate.PlaybackRate_2;
                        }

                        else if (vw.PlayBackRate == PlaybackRate.PlaybackRate_5)
                        {
                            playbackRate = PlaybackRate.PlaybackRate_10;
                        }

                        else
                        {
                            playbackRate = PlaybackRate.PlaybackRate_5;
                        }

                        break;
                    }

                default:
                    playbackRate = PlaybackRate.None;
                    break;
            }

            return playbackRate;
        }

        #region Layout history related functions
        /// <summary>
        /// Adds a layout to the current tab's back/forward history, the way a browser does. If the
        /// user had gone back, the forward entries after CurIndex are dropped first. For example,
        /// with 5 entries and CurIndex 2, entries 3 and 4 are removed and the new one becomes entry
        /// 3, leaving 4 in total.
        /// </summary>
        public void AddToHistory(String name, int opqId, String ssgId)
        {
            int idx = GetCurrentIndex();
            LytHistory curActiveLayoutInfo = m_lytHistory[idx];
            Collection<UI_LayoutInfo> listHistory = curActiveLayoutInfo.History;
            // The fields are set on default(UI_LayoutInfo), so UI_LayoutInfo is a value type, and
            // each entry added is an independent copy.
            UI_LayoutInfo uiLayoutInfo = default(UI_LayoutInfo);

            uiLayoutInfo.Name = name;
            uiLayoutInfo.OpqId = opqId;
            uiLayoutInfo.SsgId = ssgId;

            if (curActiveLayoutInfo.History.Count != 0 && curActiveLayoutInfo.CurIndex < curActiveLayoutInfo.History.Count - 1)
            {
                while (listHistory.Count != (curActiveLayoutInfo.CurIndex + 1))
                {
                    listHistory.RemoveAt(listHistory.Count - 1);
                }
            }

            listHistory.Add(uiLayoutInfo);
            curActiveLayoutInfo.SetList(listHistory);

            // When the change came from clicking a history entry, CurIndex stays where SetCurIndex
            // put it. Otherwise it moves to the newly added last entry.
            if (!curActiveLayoutInfo.IsHistoryClicked)
            {
                curActiveLayoutInfo.CurIndex = curActiveLayoutInfo.History.Count - 1;
            }

            if (curActiveLayoutInfo.IsNewLayout)
            {
                curActiveLayoutInfo.IsNewLayout = false;
            }

            // The changed local copy is written back. Without this, the flag and index changes
            // would be lost if LytHistory is a value type.
            m_lytHistory[idx] = curActiveLayoutInfo;
        }

        /// <summary>
        /// Records a jump to a history entry. It also sets IsHistoryClicked, so the AddToHistory
        /// call that follows leaves CurIndex alone.
        /// </summary>
        public void SetCurIndex(int index)
        {
            int idx = GetCurrentIndex();
            LytHistory curActiveLayoutInfo = m_lytHistory[idx];

            curActiveLayoutInfo.IsHistoryClicked = true;
            curActiveLayoutInfo.CurIndex = index;
            m_lytHistory[idx] = curActiveLayoutInfo;
        }

        /// <summary>
        /// Remove the layouts that do not have a layout id in the settings from the history.
        /// </summary>
        public void RemoveLayoutsWithoutIds()
        {
            // Removes only entries with no layout id (OpqId -1) and no SSG id. Entries that lack
            // an id but belong to an SSG are kept.
            int idx = GetCurrentIndex();
            LytHistory curActiveLayoutInfo = m_lytHistory[idx];
            Collection<UI_LayoutInfo> listHistory = curActiveLayoutInfo.History;

            for (int i = 0; i < listHistory.Count; ++i)
            {
                UI_LayoutInfo uiLayoutInfo = listHistory[i];

                // If no layout id for an active layout, remove it in history.
                if (uiLayoutInfo.OpqId.Equals(-1))
                {
                    //remove those contain non-shared layouts only 
                    //if this is the case we are going to remove the layout

                    if (string.IsNullOrEmpty(listHistory[i].SsgId))
                    {
                        listHistory.RemoveAt(i);
                        // Decrementing i re-checks the same position, because RemoveAt moves the
                        // next entry into it.
                        --i;
                    }
                }
            }

            m_lytHistory[idx] = curActiveLayoutInfo;
        }


        /// <summary>
        /// Sets the IsNewLayout flag for the current tab. AddToHistory clears it again after the
        /// next entry is added.
        /// </summary>
        public void SetNewEntryForHistoryFlag(bool isNew)
        {
            int idx = GetCurrentIndex();
            LytHistory curActiveLayoutInfo = m_lytHistory[idx];

            curActiveLayoutInfo.IsNewLayout = isNew;
            m_lytHistory[idx] = curActiveLayoutInfo;
        }

        public void SetHistoryClickedFlagForCurIdx(bool isClicked)
        {
            int idx = GetCurrentIndex();
            LytHistory curActiveLayoutInfo = m_lytHistory[idx];

            curActiveLayoutInfo.IsHistoryClicked = isClicked;
            m_lytHistory[idx] = curActiveLayoutInfo;
        }

        /// <summary>
        /// Wraps the given handler in a new delegate instance and stores it as the history-button
        /// update callback.
        /// </summary>
        public void SetUpdateLayoutsHistoryButtons(UpdateLayoutsHistoryButtonsHandler handler)
        {
            UpdateLayoutsHistoryButtons = new UpdateLayoutsHistoryButtonsHandler(handler);
        }
        #endregion
        #region Layout tab related fuctions
        /// <summary>
        /// Builds the current tab's identity from three values: the root name of its logical path
        /// as SsgId, the active layout's OpqDataId, and the current layout name.
        /// </summary>
        public UI_LayoutInfo GetCurLayoutInfo()
        {

            return new UI_LayoutInfo
            {
                SsgId = GetCurLayoutPath().GetRootName(),
                OpqId = m_activeLytList[GetCurrentIndex()].OpqDataId,
                Name = GetCurLayoutName(),
            };
        }

        /// <summary>
        /// If the tab entry at the current index holds a valid layout, the new one is appended. A
        /// list that has reached 5 first loses every entry after the current index; for example,
        /// with 5 entries at index 1, entries 2 to 4 go and the new one becomes entry 2. An invalid
        /// entry is replaced in place. Any exception, such as an index outside the list, is
        /// swallowed.
        /// </summary>
        public void AddTabInfoInList(UI_LayoutInfo lytInfo)
        {
            try
            {
                int idx = GetCurrentIndex();
                UI_LayoutInfo existLayoutInfo = m_listTabs[idx];
                if (ViewerUIUtilities.IsLytInfoValid(existLayoutInfo.Name, m_listTabs[idx].SsgId, m_listTabs[idx].OpqId))
                {
                    if (m_listTabs.Count == 5)
                    {
                        RemoveRangeInList(idx + 1, (m_listTabs.Count - (idx + 1)));
                    }

                    m_listTabs.Add(lytInfo);
                }
                else
                {
                    m_listTabs[idx] = lytInfo;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always removes at position idx, because each removal shifts the later entries down one
        /// place. The loop variable only counts how many to remove.
        /// </summary>
        private void RemoveRangeInList(int idx, int count)
        {
            for (int i = idx; i < idx + count; i++)
            {
                m_listTabs.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Indexes outside the active-layout list are ignored silently.
        /// </summary>
        public void SetActiveLayoutData(int index, ActiveLayout lyt)
        {
            if (index >= 0 && index < m_activeLytList.Count)
            {
                m_activeLytList[index] = lyt;
            }
        }
        #endregion
        #region Event Notification related functions
        /// <summary>
        /// The camera collection is refreshed only for events that carry a camera id. The priority
        /// indicator and alarm check run for every event.
        /// </summary>
        private void ReceiveEventNotification(EventItem eventItem)
        {
            if (!String.IsNullOrEmpty(eventItem.CamId))
            {
                RefreshCamCollection(eventItem);
            }

            ShowEventPriority(eventItem.SsgId, eventItem.CamId, eventItem);
        }
        #endregion
        /// <summary>
        /// Stores the callback used to ask for a camera's events. It replaces any earlier handler
        /// and does not add to it.
        /// </summary>
        public void SetRequestCameraEventsHandler(RequestCameraEventsCB handler)
        {
            RequestCameraEvents = handler;
        }

        public void SetDeleteCameraEventsHandler(DeleteCameraEventsCB handler)
        {
            DeleteCameraEvents = handler;
        }

        public void SetUpdateTimelineDisplayHandler(UpdateTimelineDisplayCB handler)
        {
            UpdateTimelineDisplay = handler;
        }

        /// <summary>
        /// Collects one SSG/camera id pair per video window on the current view. The Contains check
        /// removes duplicates only as far as GroupCameraIds equality allows. Content that is not a
        /// Grid throws on the cast, and null content returns an empty collection.
        /// </summary>
        private Collection<GroupCameraIds> GetAllCurrentVideoWindowIds()
        {
            Collection<GroupCameraIds> videoWindowEventIds = new Collection<GroupCameraIds>();

            Grid vwGridLayout = (Grid)m_srcCurView.Content;

            if (vwGridLayout != null)
            {
                for (int index = 0; index < vwGridLayout.Children.Count; index++)
                {
                    VideoWindowFrameworkElement curVideoWindow = vwGridLayout.Children[index] as VideoWindowFrameworkElement;

                    if (curVideoWindow != null)
                    {
                        GroupCameraIds vidWinEveIds = new GroupCameraIds(curVideoWindow.SsgId, curVideoWindow.CamId);


                        if (!videoWindowEventIds.Contains(vidWinEveIds))
                        {
                            videoWindowEventIds.Add(vidWinEveIds);
                        }
                    }
                }
            }

            return videoWindowEventIds;
        }

        /// <summary>
        /// Returns true as soon as any window on the given layout shows the same SSG and camera id.
        /// A null layout returns false.
        /// </summary>
        public bool IsCameraStillOnLayout(LayoutScrollViewer layout, string ssgID, String camId)
        {
            if (layout != null)
            {
                // cycle through video windows to see if cam still is there
                for (int j = 0; j < layout.VideoWindows.Count; j++)
                {
                    VideoWindowFrameworkElement temp = layout.VideoWindows[j];
                    if (temp != null && ssgID == temp.SsgId && camId == temp.CamId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Timeline changes are ignored while a tab is closing, so a closing tab's data is not
        /// written back through the current-layout accessors.
        /// </summary>
        public void SetLayoutTimelineInfo(LayoutTimelineInfo timelineInfo)
        {
            if (!m_tabClosing)
            {
                ActiveLayout activeLayout = GetCurLayoutData();
                activeLayout.TimelineInfo = timelineInfo;
                SetCurLayoutData(activeLayout);
            }
        }

        /// <summary>
        /// Stops the current sequence, then removes it from the layout manager's list, along with
        /// the dynamic player of each of its elements that has one. If the sequence is not in the
        /// list, only the stop takes effect.
        /// </summary>
        public void RemoveCurrentLytSequenceInList()
        {
            StopCurrentLytSeq();     
            
            LYT_LayoutSequence seq = ((App)Application.Current).LytMngr.GetLayoutSeqInList(GetCurLayoutName(), GetCurLayoutPath());
            if (seq != null)
            {
                ((App)Application.Current).LytMngr.RemoveLayoutSeqInList(seq);
                // remove the layout dynamic players
                for (int j = 0; j < seq.LayoutSeqElemList.Count; j++)
                {
                    DynamicLayoutPlayer player = GetDynamicLayoutPlayer(seq.LayoutSeqElemList[j].LayoutName, seq.LayoutSeqElemList[j].LogicalPath);

                    if (player != null)
                    {
                        RemoveDynamicPlayerInList(player);
                    }
                }
            }

        }

        /// <summary>
        /// A sequence tab is removed through RemoveCurrentLytSequenceInList. Any other tab removes
        /// its layout from the manager's list, plus its dynamic player when the layout is dynamic.
        /// </summary>
        public void RemoveCurrentLayout()
        {
            if (GetCurItemType() == LytHistoryItemType.LAYOUT_SEQUENCE)
            {
                RemoveCurrentLytSequenceInList();
            }
            else
            {
                LYT_Layout layout = ((App)Application.Current).LytMngr.GetLayoutInList(GetCurLayoutName(), GetCurLayoutPath());
                ((App)Application.Current).LytMngr.RemoveLayoutInList(layout);

                // remove the dynamic player
                if (layout is LYT_DynamicLayout)
                {
                    // Dynamic players are looked up by name, path and the active layout's data id.
                    // This differs from the sequence case above, which looks them up by name and
                    // path only.
                    DynamicLayoutPlayer player = GetDynamicLayoutPlayer(GetCurLayoutName(), GetCurLayoutPath(), ActiveLytList[GetCurrentIndex()].OpqDataId);

                    if (player != null)
                    {
                        RemoveDynamicPlayerInList(player);
                    }
                }
            }
        }

        /// <summary>
        /// Thread entry point. It expects the object[] built in LoadVideoWindowsInLayout: the SSG
        /// list first, then the main window. It runs on a worker thread, not the UI thread.
        /// </summary>
        private void ConnectToSSGToGetVWInfo(object objParam)
        {
            object[] paramArray = objParam as object[];
            Collection<SSC_UseGroupHistory> tempSSGList = paramArray[0] as Collection<SSC_UseGroupHistory>;
            MainWindow curMW = paramArray[1] as MainWindow;
            curMW.ConnectToSSGToGetVWInfo(tempSSGList);
        }

        /// <summary>
        /// Adds a window to the current view for every video window in the static layout, then runs
        /// the post-load steps. Windows whose SSG is unknown to the communication manager are still
        /// added. Windows whose camera is no longer in a known SSG are skipped.
        /// </summary>
        public void LoadVideoWindows(LYT_StaticLayout staticLayout, bool isLytSeqElement)
        {
            VCM_ConfigMngr configMngr = VCM_ConfigMngr.GetInstance();
            SSC_SSGCommMngr sscMngr = SSC_SSGCommMngr.GetInstance();

            foreach (LYT_VideoWindow videoWindowInfo in staticLayout.VideoWindowList)
            {
                SSC_SSGObject ssgObject = sscMngr.GetSSGObject(videoWindowInfo.SsgID);

                // Only add cameras that still belong to their SSG
                if (ssgObject == null || configMngr.IsCamInSsg(videoWindowInfo.SsgID, videoWindowInfo.CameraID))
                {
                    // With the Playhead option, live windows open live and the others open at
                    // their saved time code.
                    if (staticLayout.PlaybackOption == PlaybackType.Playhead)
                    {
                        if (videoWindowInfo.Mode == VWMode.Live)
                        {
                            AddVideoWindow(m_srcCurView, videoWindowInfo);
                        }
                        else
                        {
                            AddVideoWindow(m_srcCurView, videoWindowInfo, videoWindowInfo.TimeCode);
                        }
                    }
                    else if (staticLayout.PlaybackOption == PlaybackType.StartAtTime)
                    {
                        // start at the given time of day, yesterday if that time is still to come
                        TimeSpan oneDay = new TimeSpan(24, 0, 0);
                        // Only the time of day from StartTimeForVideoWindows is used, combined
                        // with today's date. For example, a start of 22:00 loaded at 08:00 gives
                        // today 22:00, which lies in the future, so it moves back to 22:00
                        // yesterday.
                        DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                            staticLayout.StartTimeForVideoWindows.Hour, staticLayout.StartTimeForVideoWindows.Minute, staticLayout.StartTimeForVideoWindows.Second);

                        if (startTime > DateTime.Now)
                        {
                            startTime = startTime.Subtract(oneDay);
                        }

                        AddVideoWindow(m_srcCurView, videoWindowInfo, startTime);
                    }
                    else if (staticLayout.PlaybackOption == PlaybackType.StartAtOffset)
                    {
                        // start the given amount of time before now
                        TimeSpan timeAgo = new TimeSpan(staticLayout.StartTimeForVideoWindows.Hour, staticLayout.StartTimeForVideoWindows.Minute, staticLayout.StartTimeForVideoWindows.Second);
                        AddVideoWindow(m_srcCurView, videoWindowInfo, DateTime.Now.Subtract(timeAgo));
                    }
                    else
                    {
                        AddVideoWindow(m_srcCurView, videoWindowInfo);
                    }
                }
            }

            LYT_Layout layout = staticLayout;
            if (layout != null)
            {
                PerformPostLoadLayoutActivities(layout, isLytSeqElement);
            }

            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_DEBUG, "Loaded video window for static layout: " + staticLayout.LogicalPath + staticLayout.Name);
        }

        /// <summary>
        /// Loads a static layout, or one element of a sequence, into the current view. If the user
        /// agrees to connect to missing SSGs, this method sets up the connection state and starts a
        /// worker thread, and does not load windows itself. Otherwise windows load at once, and the
        /// connect dialog opens when no SSG is connected.
        /// </summary>
        private void LoadVideoWindowsInLayout(LYT_StaticLayout staticLayout, bool isLytSeqElement)
        {
            Collection<SSC_UseGroupHistory> tempSSGList = PrepareNotConnectedSSGInfo(staticLayout);

            // To connect to SSGs that are not connected with the viewer.
            if (ConnectToNotConnectedSSG(tempSSGList, isLytSeqElement))
            {
                // Load all of the video windows in the layout, or in the layout sequence element.

                MainWindow curMW = ViewerUIUtilities.GetCurMainWindow();

                object[] paramArray = new object[] { tempSSGList, curMW };

                // These steps run before the worker thread starts: flag the connection as in
                // progress, start the layout loader and record the layout in the connection
                // dictionary.
                SSC_SSGCommMngr.GetInstance().OngoingConnection = true;
                MainWindowMngr mainWindowMngr = MainWindowMngr.GetInstance();

                mainWindowMngr.StartLayoutLoaderThread(true);

                mainWindowMngr.InitializeSsgIdDictionaryForConnection(null, staticLayout, isLytSeqElement);

                Thread connToGetVWInfoThread = new Thread(ConnectToSSGToGetVWInfo);
                connToGetVWInfoThread.Start(paramArray);                
            }
            else
            {
                LoadVideoWindows(staticLayout, isLytSeqElement);

                //If no camera is being shown, show connection dialog
                if (SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() == 0)
                {
                    // The sequence is paused before the modal dialog, so it does not move to the
                    // next element while the user decides.
                    PauseCurrentLytSeq();


                    // No second SSG dialog opens while another one is already shown.
                    if (!ViewerUIUtilities.IsSsgCommRelatedDlgOpen)
                    {
                        ConnectToStorageServerGroup csdDlg = ConnectToStorageServerGroup.GetInstance();
                        csdDlg.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                        csdDlg.Owner = ViewerUIUtilities.GetCurMainWindow();
                        csdDlg.ShowDialog();
                    }
                }
            }

            // Reset in both branches, so no reference window stays selected after a load.
            m_referenceVWSelected = false;
        }

        /// <summary>
        /// Builds one connection entry for each SSG that the layout uses and that is not connected
        /// yet. The host and port are taken from the first window that names that SSG; later
        /// windows on the same SSG are skipped through tempProcessedList.
        /// </summary>
        private Collection<SSC_UseGroupHistory> PrepareNotConnectedSSGInfo(LYT_StaticLayout staticLayout)
        {
            SSC_SSGCommMngr sscMngr = SSC_SSGCommMngr.GetInstance();
            Collection<String> connectedSSGList = sscMngr.GetConnectedSsgIds();
            Collection<String> tempProcessedList = new Collection<string>();

            //check if we need to add more SSGs
            Collection<SSC_UseGroupHistory> tempSSGList = new Collection<SSC_UseGroupHistory>();

            for (int index = 0; index < staticLayout.VideoWindowList.Count; index++)
            {
                LYT_VideoWindow videoWindowInfo = staticLayout.VideoWindowList[index];

                if (!connectedSSGList.Contains(videoWindowInfo.SsgID) && !tempProcessedList.Contains(videoWindowInfo.SsgID))
                {
                    // default() works here because SSC_UseGroupHistory and SSC_SSHistory are value
                    // types. The finished copy is added to the list only after all its fields are
                    // set.
                    SSC_UseGroupHistory curTempSSGList = default(SSC_UseGroupHistory);
                    curTempSSGList.SSGID = videoWindowInfo.SsgID;
                    curTempSSGList.SSGName = videoWindowInfo.SsgName;
                    SSC_SSHistory sshistory = default(SSC_SSHistory);
                    sshistory.Host = videoWindowInfo.HostName;
                    sshistory.Port = videoWindowInfo.Port;
                    curTempSSGList.SSList.Add(sshistory);
                    tempSSGList.Add(curTempSSGList);
                    tempProcessedList.Add(videoWindowInfo.SsgID);
                }
            }

            return tempSSGList;
        }

        private bool DisplayConfirmEditLayoutSeqMessage()
        {
            return MessageDisplayer.ConfirmEditLayoutSequenceMsg(ViewerUIUtilities.GetCurMainWindow(), Application.Current.FindResource("MsgProductName").ToString());
        }

        // To display an appropriate error message for a layout sequence load failure.
        // To remove the currently loaded layout sequence from the layout sequence list.
        // To create a new untitled layout, or edit a new layout sequence using the loaded components from the update layout sequence.
        private void ProcessLayoutSeqErrors(string seqName, LYT_LogicalPath seqPath, string ssgId)
        {
            // Handles a sequence that failed to load. If the sequence no longer exists, the user
            // sees the "history deleted" message. Otherwise elements that are unavailable or are
            // themselves sequences are removed. If every element is gone and the user is allowed
            // and agrees, a new sequence is edited and created. All other paths end in a new
            // untitled layout.
            LYT_LayoutSequence loadedSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(seqName, seqPath);

            if (loadedSeq == null)
            {
                string errorStr = Application.Current.FindResource("MsgHistoryDeleted").ToString();
                string error = string.Format(errorStr, seqName);
                MessageDisplayer.ErrorMessageWithOkButton(m_owner, error);
            }
            else
            {
                bool bResult = false;

                LYT_LayoutSeqElement seqElem = loadedSeq.GetFirst();
                // i moves on only when an element is kept. After a deletion the list is one
                // shorter, so the same i is compared again while GetNext moves to the next
                // element.
                for (int i = 0; i < loadedSeq.LayoutSeqElemList.Count; )
                {
                    //try to get the layout
                    // description: Call IsLayoutAvailable with the seqElem layout name and logical path. 

                    bResult = ((App)Application.Current).LytMngr.IsLayoutAvailable(seqElem.LayoutName, seqElem.LogicalPath);

                    // description: Call GetLayoutSeqInfo with the seqElem layout name and logical path.
                    LYT_LayoutSequence retrievedSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(seqElem.LayoutName, seqElem.LogicalPath);

                    // A layout sequence can't be an element of another sequence, so an element
                    // that resolves to a sequence is removed even when it is available.
                    if (retrievedSeq != null)
                    {
                        bResult = false;
                    }


                    if (!bResult)
                    {
                        //delete this layout from the list
                        loadedSeq.DeleteLayoutFromSeq(seqElem.Order);
                    }
                    else
                    {
                        i++;
                    }

                    seqElem = loadedSeq.GetNext();
                }

                // description: If the layout count is 0:
                if (loadedSeq.LayoutSeqElemList.Count == 0)
                {
                    // everything was removed so just set to new Untitled layout
                    bool bEditLayoutSequence = false;

                    // description: Remove the layout sequence from the layout sequence list.
                    LYT_LayoutSequence tempSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInList(seqName, seqPath);
                    ((App)Application.Current).LytMngr.RemoveLayoutSeqInList(tempSeq);

                    // Editing is offered only for shared sequences, which have an SSG id, and only
                    // to users with edit permission there. Local sequences always fall through to
                    // the untitled layout.
                    if (!string.IsNullOrEmpty(ssgId) && ViewerUIUtilities.HasPermissionToEditSharedLyt(ssgId))
                    {
                        // description: Display a confirmation message for editing a new layout sequence using the loaded layout sequence components.
                        if (DisplayConfirmEditLayoutSeqMessage())
                        {
                            //create new sequence
                            bEditLayoutSequence = new NewLayoutSequence(loadedSeq.Name, loadedSeq.LogicalPath) { Owner = ViewerUIUtilities.GetCurMainWindow(), Icon = ViewerUIUtilities.GetCurMainWindow().Icon }.ShowDialog().Value;

                            // description: If the return flag from showing the dialog "New Layout Sequence" is true:

                            if (bEditLayoutSequence)
                            {
                                RemoveCurrentLytSequenceInList();

                                // To create the layout sequence using tab layout grid, layout sequence name, layout sequence logical path, as the input.
                                CreateLayoutSeq((Grid)m_srcCurView.Parent, seqName, seqPath);

                                LayoutSequencePlayer player = GetLayoutSequencePlayer(seqName, seqPath);


                                // description: If the layout sequence player is not null or empty: description: Call Reset on the LayoutSequencePlayer.

                                if (player != null)
                                {
                                    m_player.Reset();
                                    ResumeCurrentLytSeq();
                                }

                                // A successfully recreated sequence returns early. This skips the
                                // removal and untitled-layout load at the end.
                                return;
                            }
                        }
                    }
                }
            }

            // Also runs when some elements survived, so a partly broken sequence is still replaced
            // by an untitled layout.
            RemoveCurrentLytSequenceInList();
            //loaded with no error message                    
            LoadNewUntitledLayout();
        }

        /// <summary>
        /// Asks the user whether to connect to the given SSGs and returns true only if they accept.
        /// An empty list returns false without a dialog. For a sequence element, SSGs the user
        /// declined before are not asked about again, unless they have been connected since then.
        /// </summary>
        private bool ConnectToNotConnectedSSG(Collection<SSC_UseGroupHistory> tempSSGList, bool isLytSeqElement)
        {
            bool hasUserConnectSSG = false;
            Collection<string> connectableSsgList = new Collection<string>();

            // If this is a layout sequence element, the SSGs that are connected now are no longer ignored
            if (isLytSeqElement)
            {
                Collection<String> connectedSSGList = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();

                foreach (string temp in connectedSSGList)
                {
                    if (m_player.IgnoredSsgList.Contains(temp))
                    {
                        m_player.IgnoredSsgList.Remove(temp);
                    }
                }
            }

            if (tempSSGList.Count > 0)
            {
                // Names are joined with ", " and the last one has no separator, so A, B and C
                // become "A, B, C". Every listed SSG is named, including ones already ignored.
                string ssgNames = String.Empty;

                for (int j = 0; j < tempSSGList.Count; j++)
                {
                    if (j == tempSSGList.Count - 1)
                    {
                        ssgNames += tempSSGList[j].SSGName;
                    }
                    else
                    {
                        ssgNames = ssgNames + tempSSGList[j].SSGName + ", ";
                    }

                    

                    // If isLytSeqElement is true, then 
                    // the dialog should be not shown for layout sequence if the use has already cancelled to connect
                    // but layout sequence is still playing.
                    if (isLytSeqElement)
                    {
                        //If I am playing a layout sequence and user click NoToAll or also refuses by pressing "No" or pressing esc
                        //then I should not ask this SSG anymore


                        if (!m_player.IgnoredSsgList.Contains(tempSSGList[j].SSGID))
                        {
                            connectableSsgList.Add(tempSSGList[j].SSGID);
                        }
                    }
                }


                // A plain layout always asks. A sequence element asks only when at least one SSG
                // has not been declined yet.
                if (connectableSsgList.Count > 0 || isLytSeqElement == false)
                {
                    //We are safe to reset this flag after we own ssgs
                    ViewerUIUtilities.IsSsgCommRelatedDlgOpen = true;

                    PauseCurrentLytSeq();
                    hasUserConnectSSG = MessageDisplayer.ConnectToOtherSSGToViewLiveVideo(ssgNames, ViewerUIUtilities.GetCurMainWindow());

                    if (!hasUserConnectSSG)
                    {
                        ViewerUIUtilities.IsSsgCommRelatedDlgOpen = false;

                        // On refusal during a sequence, every SSG offered is added to the ignore
                        // list, so later elements do not ask about them again.
                        if (isLytSeqElement)
                        {
                            foreach (string ssgID in connectableSsgList)
                            {
                                m_player.IgnoredSsgList.Add(ssgID);
                            }
                        }
                    }
                }
            }

            return hasUserConnectSSG;
        }

        #region Public APIs
        /// <summary>
        /// Records whether the main window is closing, for other members of this class that read
        /// m_isMWClosing.
        /// </summary>
        public void SetIsMainWindowClosing(bool isMWClosing)
        {
            m_isMWClosing = isMWClosing;
        }
        #endregion Public APIs
        #region Window related
        /// <summary>
        /// Sizes the layout grid to its content and chooses which scroll bars to show. It does
        /// nothing until the view has a non-zero size. Content edges are scaled by the current zoom
        /// level, and a right or bottom edge beyond the view turns on scrolling. Callouts are
        /// redrawn at the end so they follow the new size.
        /// </summary>
        public void AutoAdjustLayoutGridSize()
        {
            double extremeXMargin;
            double extremeYMargin;
            double vwMarginLeft = 0;
            double vwMarginTop = 0;

            if (m_srcCurView != null && m_srcCurView.ActualWidth != 0 && m_srcCurView.ActualHeight != 0)
            {
                int screenWidth = (int)m_srcCurView.ActualWidth;
                int screenHeight = (int)m_srcCurView.ActualHeight;

#region NVR maximized and no border adjustment
                // Special Case:    NVR + window maximized + window no border -> if we don't adjust, the video will have border
                //
                // For the height, we need to account for the top border and title bar

                if (ViewerComm.CMN.CMN_NVRInfo.NVRFlag() == ViewerComm.CMN.CMN_NVRInfo.NVRFlagValue.True)
                {

                    // With NVR, a maximized borderless window uses the monitor's full width. Its
                    // height grows by the gap between the monitor height and the viewer height
                    // without border.
                    if (m_owner.WindowState == WindowState.Maximized && m_owner.WindowStyle == WindowStyle.None)
                    {
                        System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(m_owner).Handle);

                        if (currentScreen.Bounds.Width != screenWidth)
                        {
                            screenWidth = currentScreen.Bounds.Width;
                        }

                        int viewerHeight = ViewerUIUtilities.GetCurMainWindow().GetViewerHeightWithoutBorder();

                        if (currentScreen.Bounds.Height != viewerHeight)
                        {
                            screenHeight = (int)m_srcCurView.ActualHeight + (currentScreen.Bounds.Height - viewerHeight);
                        }

                    }
                }
#endregion
                extremeXMargin = 0.0;
                extremeYMargin = 0.0;

                Grid vwGridLayout = m_srcCurView.controlGridTabLayout;

                // If several children are Images, the margin of the last one is used. With no
                // Image child, the margins stay 0.
                for (int index = 0; index < m_srcCurView.controlGridTabLayout.Children.Count; index++)
                {
                    System.Windows.Controls.Image curGridded = m_srcCurView.controlGridTabLayout.Children[index] as System.Windows.Controls.Image;

                    if (curGridded != null)
                    {
                        vwMarginLeft = curGridded.Margin.Left;
                        vwMarginTop = curGridded.Margin.Top;
                    }
                }

                extremeXMargin = LayoutUtilities.GetVWExtremeMargin(
                    vwGridLayout, LayoutUtilities.Side.Right, false);
                extremeXMargin *= m_zoomLevels[m_srcCurView.CurrentIdxZoomLevel];
                vwMarginLeft *= m_zoomLevels[m_srcCurView.CurrentIdxZoomLevel];

                // Worked example at zoom 1: a view 1000 wide, content reaching 1200 and an image
                // left margin of 990. Since 990 > 976 and 1200 > 1014, the grid width becomes 1200
                // and a horizontal scroll bar appears.
                if (extremeXMargin > screenWidth)
                {
                    // screen width is too small
                    if (vwMarginLeft > screenWidth - 24)
                    {
                        if (extremeXMargin > vwMarginLeft + 24)
                        {
                            vwGridLayout.Width = extremeXMargin;
                        }
                        else
                        {
                            vwGridLayout.Width = vwMarginLeft + 24;
                        }
                    }
                    else
                    {
                        vwGridLayout.Width = extremeXMargin;
                    }

                    m_srcCurView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
                else if (vwMarginLeft > screenWidth - 24)
                {
                    m_srcCurView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    vwGridLayout.Width = vwMarginLeft + 24;
                }
                else
                {
                    // Content that fits makes the grid exactly the view's width and turns
                    // horizontal scrolling off.
                    m_srcCurView.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    vwGridLayout.Width = screenWidth;
                }

                extremeYMargin = LayoutUtilities.GetVWExtremeMargin(
                    vwGridLayout, LayoutUtilities.Side.Bottom, false);
                extremeYMargin *= m_zoomLevels[m_srcCurView.CurrentIdxZoomLevel];
                vwMarginTop *= m_zoomLevels[m_srcCurView.CurrentIdxZoomLevel];

                // The vertical pass follows the horizontal one but uses 38 in place of 24.
                if (extremeYMargin > screenHeight)
                {
                    // screen height is too small
                    if (vwMarginTop > screenHeight - 38)
                    {
                        if (extremeYMargin > vwMarginTop + 38)
                        {
                            vwGridLayout.Height = extremeYMargin;
                        }
                        else
                        {
                            vwGridLayout.Height = vwMarginTop + 38;
                        }
                    }
                    else
                    {
                        vwGridLayout.Height = extremeYMargin;
                    }

                    m_srcCurView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
                else if (vwMarginTop > screenHeight - 38)
                {
                    m_srcCurView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    vwGridLayout.Height = vwMarginTop + 38;
                }
                else
                {
                    m_srcCurView.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    vwGridLayout.Height = screenHeight;
                }

                // One scroll bar can push content past the other axis. If the content comes within
                // 14 of the view edge on that axis, the other bar is shown too. Each check runs
                // once, in this order.
                if (m_srcCurView.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
                {
                    if (extremeXMargin >= (screenWidth - 14))
                    {
                        m_srcCurView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    }
                }

                if (m_srcCurView.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible)
                {
                    if (extremeYMargin >= (screenHeight - 14))
                    {
                        m_srcCurView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    }
                }

                ReDrawAllCallout();
            }
        }

        #endregion Window related
        #region Callout related
        /// <summary>
        /// Turns a video window into a callout and puts the layout into callout-creation status.
        /// The large size is never smaller than the window's current size. For example, a 400x300
        /// window in the 4:3 case gets a large size of 400x300 and a small size of 160x120.
        /// </summary>
        public void StartCalloutMode(VideoWindowFrameworkElement videoWindow, double gridFactor)
        {
            Thickness standardMargin = CalcPointerMargin(videoWindow);

            double smallWidthControlSpace = 160.0;
            double smallHeightControlSpace = 120.0;
            double bigWidthControlSpace = 320.0;
            double bigHeightControlSpace = 240.0;

            // A grid factor of 0.5625 (9/16) selects 16:9 sizes in place of the 4:3 defaults. The
            // comparison allows a relative tolerance of 1e-5 for floating-point error.
            if (Math.Abs(0.5625 - gridFactor) <= gridFactor * 1e-5)
            {
                bigWidthControlSpace = 320.0;
                bigHeightControlSpace = 180.0;
                smallWidthControlSpace = 160.0;
                smallHeightControlSpace = 90.0;
            }

            if (videoWindow.ActualWidth > bigWidthControlSpace)
            {
                bigWidthControlSpace = videoWindow.ActualWidth;
            }

            if (videoWindow.ActualHeight > bigHeightControlSpace)
            {
                bigHeightControlSpace = videoWindow.ActualHeight;
            }

            SetCalloutInfo(videoWindow, false,
                    bigWidthControlSpace, bigHeightControlSpace,
                    smallWidthControlSpace, smallHeightControlSpace,
                    standardMargin.Left, standardMargin.Top);

            SetCurrentLytStatus(true, LayoutStatus.CreateCallout);
        }

        /// <summary>
        /// A click on a callout switches its window between the small and large size. Before
        /// switching, the current size is saved as the size to return to, so a manual resize of
        /// either state is kept. Only the first entry matching the callout is handled.
        /// </summary>
        private void OnCalloutMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Callout callout = e.Source as Callout;

            if (callout != null)
            {
                foreach (CalloutInfo calloutInfo in m_calloutInfoList)
                {
                    if (callout == calloutInfo.Callout)
                    {
                        if (!calloutInfo.IsLarge)
                        {
                            calloutInfo.SmallVWWidth = calloutInfo.VW.Width;
                            calloutInfo.SmallVWHeight = calloutInfo.VW.Height;

                            calloutInfo.VW.Width = calloutInfo.LargeVWWidth;
                            calloutInfo.VW.Height = calloutInfo.LargeVWHeight;
                            calloutInfo.IsLarge = true;
                        }
                        else
                        {
                            calloutInfo.LargeVWWidth = calloutInfo.VW.Width;
                            calloutInfo.LargeVWHeight = calloutInfo.VW.Height;

                            calloutInfo.VW.Width = calloutInfo.SmallVWWidth;
                            calloutInfo.VW.Height = calloutInfo.SmallVWHeight;
                            calloutInfo.IsLarge = false;
                        }

                        // After the resize, the window and its callout are brought to the front,
                        // and the grid size is recomputed, because a larger callout can reach past
                        // the current grid edge.
                        BringCalloutToFront(calloutInfo.VW, true);

                        m_srcCurView.BringVWToFront(calloutInfo.VW);

                        AutoAdjustLayoutGridSize();

                        break;
                    }
                }
            }
        }
        #endregion
    }
}
