/*
 * Handles tab switching on the main window's layout tab control and keeps per-tab state in
 * m_activeLytList, which GetCurrentIndex indexes in step with the tab items. On a tab change,
 * TabSelectionChange saves the outgoing tab's video formats, event flag and sequence-player state,
 * and pauses that player. It then loads the incoming tab's scroll viewer, title, PTZ, timeline,
 * video formats and camera panels. Other members add or paste video windows into the current
 * LayoutScrollViewer and record them in its LYT_Layout, copy grid state back into a static
 * layout's window list, and pause, resume or stop the current tab's LayoutSequencePlayer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EVT;
using LYT;
using SSC;
using VVM;
using System.Windows.Interop;
using ViewerComm.CMN;
using CMN = ViewerComm.CMN;

namespace Viewer
{
	/// <summary>
	/// LayoutUIMngr manages the tab control on the MainWindow.  It handles changes to the additional tabs,
	/// and determines what happens when the currently selected tab changes.
	/// </summary>
	public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
	{
		#region Event Handlers
		/// <summary>
		/// When the window is not minimized and m_tabControlIndex is not -1, the change is not
		/// processed. SetTabControlIndex is queued on the dispatcher to reselect tab
		/// m_tabControlIndex, and the method returns. Otherwise the outgoing tab (m_tabCurTabItem,
		/// still the old one) is saved first, and only then is m_tabCurTabItem switched to the new
		/// selection and the UI refreshed for it.
		/// </summary>
		private void TabSelectionChange(object sender, System.Windows.RoutedEventArgs e)
		{
			MainWindow hostWindow = ViewerUIUtilities.GetCurMainWindow();
			if (hostWindow.WindowState != WindowState.Minimized && m_tabControlIndex != -1)
			{
				SetTabControlIndexDelegate dele = new SetTabControlIndexDelegate(SetTabControlIndex);
				this.Dispatcher.BeginInvoke(dele);
				return;
			}
			ViewerPTZ ptz = null;
			if (ViewerPTZ.HasInstance())
			{
				ptz = ViewerPTZ.GetInstance();
			}
			VideoWindowFrameworkElement selVwObj = null;
			int oldIndex = -1;
			// Stays a default ActiveLayout with oldIndex -1 when there is no previous tab, or when
			// the previous tab is no longer in the tab control. SetActiveLayoutData later receives
			// both values.
			ActiveLayout oldTabItem = new ActiveLayout();
			if (m_tabCurTabItem != null)
			{
				// The Tag of the header's close button and name text block holds the tab's
				// IsSelected state as a string. It is written here for the tab being left and
				// again below for the newly selected tab.
				m_tabCurTabItem.controlButtonCloseTab.Tag = m_tabCurTabItem.IsSelected.ToString();
				m_tabCurTabItem.controlTextBlockTabName.Tag = m_tabCurTabItem.IsSelected.ToString();
				oldIndex = m_tabControl.Items.IndexOf(m_tabCurTabItem);
                if (oldIndex != -1)
                {
					oldTabItem = m_activeLytList[oldIndex];
					// Runs while m_srcCurView still refers to the outgoing tab's view, so the
					// formats stored are that tab's.
					StoreCurrentVideoWindowFormat();
					if (ptz != null)
					{
					    selVwObj = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
					    if (selVwObj != null)
					    {
							// With PTZ present, the old layout's selected window stops forwarding
							// images before the tab changes.
							selVwObj.SetForwardImageDelegate(null);
					    }
					}

                    // Returns null when the outgoing tab is not a layout sequence, in which case
                    // no player is touched.
                    LYT_LayoutSequence lytSeq = ((App)System.Windows.Application.Current).LytMngr.GetLayoutSeqInList(oldTabItem.Name, oldTabItem.LogicalPath);

                    if (lytSeq != null)
                    {
                        foreach (LayoutSequencePlayer player in m_lytSeqPlayerList)
                        {
                            if (player.LytSeq == lytSeq)
                            {
                                // m_fromCreateTab is a one-shot flag. When it is set, the player's
                                // state is not remembered and the flag is cleared. Otherwise
                                // RememberState runs, and the player is then paused in both cases.
                                if (!m_fromCreateTab)
                                {
                                    player.RememberState();
                                }
                                else
                                {
                                    m_fromCreateTab = false;
                                }
                                if (!player.IsPause)
                                {
                                    // Pause player
                                    player.PauseDisplay();
                                }
                                break;
                            }
                        }
                    }
                }
			}
			// Audio is stopped and its panel buttons reset on every tab change, before the new tab
			// is loaded.
			if (Audio.HasInstance())
            {
				Audio audio = Audio.GetInstance();
				// Clear audio
				audio.StopAllAudio();
				audio.UntoggleAudioPanelButtons();
				audio.UpdateAudioUI();
			}

			TabControl tabControl = (TabControl)sender;
			m_tabCurTabItem = (LayoutTabItem)tabControl.SelectedItem;
			if (m_tabCurTabItem != null)
			{
				m_tabCurTabItem.controlButtonCloseTab.Tag = m_tabCurTabItem.IsSelected.ToString();
				m_tabCurTabItem.controlTextBlockTabName.Tag = m_tabCurTabItem.IsSelected.ToString();
			}
			if (m_tabCurTabItem != null)
			{
				// Takes the first ScrollViewer child of the tab's Grid as the current view. That
				// child must be a LayoutScrollViewer, or the cast throws. If none is found,
				// m_srcCurView keeps the previous tab's view.
				foreach (UIElement el in ((Grid)m_tabCurTabItem.Content).Children)
				{
				    if (el is ScrollViewer)
				    {
						m_srcCurView = (LayoutScrollViewer)el;
						SetZoomBtnEnableState(m_srcCurView.CurrentIdxZoomLevel);
                        break;
				    }
				}
			}
			// Static and dynamic layouts only set the title. For other types, when
			// m_isResumeLytSeqValid is set, the player resumes unless WasPaused is true. If no
			// player is found, the title is left unchanged.
			if (GetCurItemType() == (int)LayoutType.StaticLayout ||
				GetCurItemType() == (int)LayoutType.DynamicLayout)
			{
				SetMainTitle(GetActiveTabCtrlText());
			}
			else
			{
				if (m_isResumeLytSeqValid)
				{
					LayoutSequencePlayer player = GetCurrentLytSeqPlayer();
					if (player != null)
					{
						if (!player.WasPaused)
						{
							ResumeCurrentLytSeq();
						}
						else
						{
							SetMainTitle(GetActiveTabCtrlText());
						}
					}
				}
				else
				{
					SetMainTitle(GetActiveTabCtrlText());
				}
			}

			// PTZ and properties are filled only when exactly one window is selected. With zero or
			// several selected, the PTZ UI is cleared.
			Collection<LYT_VideoWindow> videoWindows = GetSelectedVWObjects();
			if (videoWindows.Count == 1)
			{
				LYT_VideoWindow objVw = videoWindows[0];
				SetPropertiesInfo(objVw.CameraID, objVw.SsgID, objVw.Position);
				if (ptz != null) ptz.UpdateViewerPTZUI(objVw.SsgID, objVw.CameraID);
			}
			else
			{
				if (ptz != null) ptz.UpdateViewerPTZUI(null, null);
			}

			GetCamerasInLayout();
			RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
		    // Order matters: the outgoing tab's LastSelectedIsEvent is stored and written back at
		    // oldIndex first. Only after that is the incoming tab's flag read from
		    // GetCurLayoutData and put back into ViewerUIUtilities.
		    oldTabItem.IsEventLastSelected = ViewerUIUtilities.LastSelectedIsEvent;
		    SetActiveLayoutData(oldIndex, oldTabItem);
		    UpdateTimelineUI(true);
		    ActiveLayout newTabItem = GetCurLayoutData();
            ViewerUIUtilities.LastSelectedIsEvent = newTabItem.IsEventLastSelected;
		    UpdateLayoutsHistoryButtons();
			UpdateVideoInfoRelated();
			// A tab that was flashing stops once it becomes the selected one.
			if (m_tabControl != null && m_tabCurTabItem != null && m_tabCurTabItem.IsFlashing)
			{
				m_tabCurTabItem.StopFlashing();
			}
			if (Audio.HasInstance())
			{
				Audio.GetInstance().UpdateAudioUI();
			}

			// Queried again for the new layout. ssgId and camId stay empty strings when no window
			// is selected, and those empty ids are what the advanced and panorama panels receive.
			selVwObj = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
			string ssgId = string.Empty;
			string camId = string.Empty;
			if(selVwObj != null)
			{
				ssgId = selVwObj.SsgId;
				camId = selVwObj.CamId;
			}
			bool isVisible = false;
			if (CameraControl.HasInstance())
			{
				CameraControl camControl = CameraControl.GetInstance();
				if(selVwObj != null)
				{
					CameraControl.UpdateCamControlUI(camId, ssgId);
					camControl.UpdateZoomSlider(true);
					isVisible = camControl.IsVisible;
				}
				else
				{
					camControl.DisableCameraCtrl();
					camControl.UpdateZoomSlider(false);
				}
			}
			// The advanced camera settings and panorama panels are updated only when the camera
			// control panel is not visible. That covers no instance, no selected window, or a
			// hidden panel.
			if (!isVisible)
			{
				if (AdvancedCameraControl.HasInstance())
				{
					AdvancedCameraControl advCamCtrl = AdvancedCameraControl.GetInstance(ssgId, camId);
					if(selVwObj != null)
					{
						advCamCtrl.UpdateCameraSettingsUI(selVwObj.IsLive);
					}
					else
					{
						advCamCtrl.DisableCameraSettingsUI();
					}
				}
				if (Panorama.HasInstance())
				{
					Panorama panoramaCtrl = Panorama.GetInstance(ssgId, camId);
					panoramaCtrl.UpdatePanoramaUI(ssgId, camId);
				}
			}
			NotifyVWSelectedState(string.Empty, string.Empty, false);
		}

		/// <summary>
		/// Dispatcher target queued by TabSelectionChange to force the selection back to
		/// m_tabControlIndex.
		/// </summary>
		private void SetTabControlIndex()
		{
			this.SetSelectedTab(m_tabControlIndex);
		}

		/// <summary>
		/// Pushes each camera's format in the current view to VVM_VideoMngr. The key is SsgId and
		/// CamId concatenated, so SsgId "A" with CamId "7" gives "A7". Returns early, leaving
		/// m_shouldLoadTabVW unchanged, as soon as a window has no main window id yet. Formats
		/// already sent for earlier windows stay in place.
		/// </summary>
		private void UpdateVideoInfoRelated()
		{
			VVM_VideoMngr mngr = VVM_VideoMngr.GetInstance();
			VideoFormatType format = default(VideoFormatType);
			Collection<string> lytCamList = new Collection<string>();
			string mwId = ViewerUIUtilities.GetCurMainWindow().MainWindowId;
			LYT_Layout lytRec = GetCurrentLayout();
			foreach (UIElement elem in ((Grid)m_srcCurView.Content).Children)
			{
				if (elem is VideoWindowFrameworkElement)
				{
					VideoWindowFrameworkElement videoWin = elem as VideoWindowFrameworkElement;
				    mwId = videoWin.GetMainWindowId();
					if (string.IsNullOrEmpty(mwId))
					{
						// Not ready yet
						return;
					}
					// With no current layout record, the default VideoFormatType is sent.
					format = lytRec != null ? lytRec.GetVideoFormat(videoWin.SsgId + videoWin.CamId) : default(VideoFormatType);
					// m_shouldLoadTabVW is applied to every window here and reset to true at the
					// end, so a false value suppresses loading for one completed pass only.
					videoWin.SetShouldLoadVideoWindow(m_shouldLoadTabVW);
					videoWin.EnableUseLayoutCamSettings();
					mngr.UpdateVideoFormat(videoWin.SsgId + videoWin.CamId,
										   mwId,
										   format);	
					lytCamList.Add(videoWin.SsgId + videoWin.CamId);	
				}
			}
			m_shouldLoadTabVW = true;
			if (lytRec != null)
			{
				Dictionary<string, VideoFormatType> lytCamFormatList = lytRec.VideoFormatList;
				Dictionary<string, VideoFormatType>.KeyCollection keys = lytCamFormatList.Keys;
				// Layout cameras with no window in the view also get their stored format. They are
				// registered under the last window's main window id, or the current main window's
				// id if the view has no windows.
				foreach (string ssgCamId in keys)
				{
					if (lytCamList.Contains(ssgCamId)==false)
					{
						mngr.UpdateVideoFormat(ssgCamId,						
											   mwId,
											   lytCamFormatList[ssgCamId]);
					}
				}
			}
		}

		/// <summary>
		/// TabInfo goes through a local because a property cannot be passed by ref. The result is
		/// assigned back to curLayout.TimelineInfo. VWSelectedState is raised only when it has
		/// subscribers.
		/// </summary>
		private void UpdateTimelineUI(bool shouldUpdateTimelineZoom)
		{
			ActiveLayout curLayout = GetCurLayoutData();
			LayoutTimelineInfo info = curLayout.TimelineInfo;
			UpdateTimelineDisplay(ref info, shouldUpdateTimelineZoom);
			curLayout.TimelineInfo = info;
			RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);
			if (VWSelectedState != null)
			{
				VWSelectedState();
			}
		}

		/// <summary>
		/// Puts the current scroll viewer directly into the given grid. A null grid does nothing.
		/// </summary>
		public void SetSingleLayoutView(Grid layoutGrid)
		{
			if (layoutGrid != null)
			{
				layoutGrid.Children.Add(m_srcCurView);
			}
		}

		/// <summary>
		/// Detaches the tab control from the grid and clears the tab references. m_tabCurTabItem
		/// then being null sends the members that check it down their no-tab paths, and
		/// IsMaxNumTabs returns false.
		/// </summary>
		public void RemoveTabControl(Grid layoutGrid)
		{
			if (layoutGrid != null)
			{
				layoutGrid.Children.Remove(m_tabLytCntrl);
				m_tabLytCntrl = null;
				m_tabControl  = null;
				m_tabCurTabItem = null;
			}
		}

		public void SetChangeZoomBtnHandler(SetZoomBtnEnableStateDelegate setState)
		{
			// Uses +=, so each call adds another subscriber, and a handler registered twice runs
			// twice.
			SetZoomBtnState += new SetZoomBtnEnableStateDelegate(setState);
		}

		private void SetCloseButtonHandler(Button btnClose)
		{
			btnClose.AddHandler(Button.ClickEvent, CloseTabHandler); 
		}

		public void SetCloseTabHandler(RoutedEventHandler e)
		{
			// Assignment replaces any previously set close handler rather than adding to it.
			// SetMainTitleHandler and SetSaveLayoutHandler below also replace.
			OnCloseButtonClick = new RoutedEventHandler(e);
		}

		public void SetMainTitleHandler(SetMainTitleDelegate target)
		{
			SetMainTitle = new SetMainTitleDelegate(target);
		}

		public void SetSaveLayoutHandler(RoutedEventHandler e)
		{
			SaveLayoutHandler = e;
		}
		#endregion // Event Handlers
		
		#region Public Functions

		private Grid GetGridContent(TabItem tabItem)
		{
			return (Grid)tabItem.Content;
		}

		/// <summary>
		/// Five tabs is the limit. Without a tab control this always reports false.
		/// </summary>
		public bool IsMaxNumTabs()
		{
			if (m_tabControl != null)
			{
				if (m_tabControl.Items.Count == 5)
				{
					return true;
				}
			}

			return false;
		}

		public void SetLayoutTabName(LayoutTabItem tabLayoutItem, string strLayoutName)
		{
			tabLayoutItem.controlTextBlockTabName.Text = strLayoutName;
		}

		public void SetCurrLytName(string strLayoutName)
		{
			int nIndex = 0;
			if (m_tabCurTabItem != null)
			{
				m_tabCurTabItem.controlTextBlockTabName.Text = strLayoutName;
				nIndex = m_tabControl.SelectedIndex;
			}
			SetMainTitle(strLayoutName);

			// When no tab is current, nIndex stays 0, so the first entry is renamed. The existing
			// entry is renamed in place, so its other fields are kept.
			if (nIndex >= 0)
			{
				ActiveLayout tempItem = m_activeLytList[nIndex];
				tempItem.Name = strLayoutName;
				tempItem.LogicalPath = m_activeLytList[nIndex].LogicalPath;
				tempItem.Type = m_activeLytList[nIndex].Type;
				tempItem.SavedName = m_activeLytList[nIndex].SavedName;
				m_activeLytList.RemoveAt(nIndex);
				m_activeLytList.Insert(nIndex, tempItem);
			}
		}

		/// <summary>
		/// With no current tab item, the title is read from the first tab's header. That header
		/// must be a DockPanel whose second child is the title TextBlock, or the casts throw.
		/// </summary>
		public string GetActiveTabCtrlText()
        {
			if(m_tabCurTabItem != null)
            {
				return m_tabCurTabItem.controlTextBlockTabName.Text;
            }
            else
            {
				TabItem tabItem = (TabItem)m_tabControl.Items[0];
				DockPanel headerPanel = (DockPanel)tabItem.Header;
				TextBlock lblTitle = (TextBlock)headerPanel.Children[1];
				return lblTitle.Text;
            }
        }

		/// <summary>
		/// These three accessors return null, null or -1 on an empty list; otherwise they index by
		/// GetCurrentIndex.
		/// </summary>
		public string GetCurLayoutName()
		{
			if (m_activeLytList.Count > 0)
			{
				return m_activeLytList[GetCurrentIndex()].Name;
			}
			return null;
		}

		public LYT_LogicalPath GetCurLayoutPath()
		{
			if (m_activeLytList.Count > 0)
			{
				return m_activeLytList[GetCurrentIndex()].LogicalPath;
			}
			return null;
		}

		public int GetCurItemType()
		{
			if (m_activeLytList.Count > 0)
			{
				return m_activeLytList[GetCurrentIndex()].Type;
			}
			return -1;
		}

		/// <summary>
		/// Only the current tab's sequence is resolved. Any entry whose name equals that sequence's
		/// name is compared using the sequence's current element's layout name and path, so a
		/// sequence tab matches the layout it is currently showing. Returns the first matching
		/// entry's Layout, or null.
		/// </summary>
		public LYT_Layout GetLayoutData(string name, LYT_LogicalPath logicalPath)
		{
			LYT_LayoutSequence seq = ((App)System.Windows.Application.Current).LytMngr.GetLayoutSeqInList(GetCurLayoutName(), GetCurLayoutPath());
			for(int i = 0; i < m_activeLytList.Count; i++)
			{
				string tempName = m_activeLytList[i].Name;
				LYT_LogicalPath tempPath = m_activeLytList[i].LogicalPath;
				if(seq != null && string.Compare(seq.Name, m_activeLytList[i].Name) == 0)
				{
					LYT_LayoutSeqElement element = seq.GetElement(seq.CurrentElement);
					tempName = element.LayoutName;
					tempPath = element.LogicalPath;
				}
				if (string.Compare(name, tempName) == 0 && logicalPath == tempPath)
				{
					return m_activeLytList[i].Layout;
				}
			}
			return null;
		}

		/// <summary>
		/// Does no bounds check, so the list must hold an entry at GetCurrentIndex.
		/// </summary>
		public ActiveLayout GetCurLayoutData()
		{
			return m_activeLytList[GetCurrentIndex()];
		}

		/// <summary>
		/// Replaces the current entry with a remove and insert at the same index, so the other
		/// entries keep their positions.
		/// </summary>
		public void SetCurLayoutData(ActiveLayout lyt)
		{
			int curIndex = GetCurrentIndex();
			m_activeLytList.RemoveAt(curIndex);
			m_activeLytList.Insert(curIndex, lyt);
		}

		/// <summary>
		/// Builds a window from the record with Margin Left and Top taken from Position X and Y,
		/// then adds it to the given view. UpdateCurLayoutInfo records the camera in
		/// GetCurrentLayout, not in the view passed in, so the view is expected to belong to the
		/// current tab. Callout settings are applied after the window is added, and the grid size
		/// is adjusted last.
		/// </summary>
		public void AddVideoWindow(LayoutScrollViewer layout, LYT_VideoWindow objVWparam)
		{
			if (layout != null && objVWparam != null)
			{
				VideoWindowFrameworkElement newVideoWindow =
					new VideoWindowFrameworkElement(objVWparam.SsgID, objVWparam.CameraID, objVWparam.VideoSize.Width, objVWparam.VideoSize.Height, true,false, false);
				Thickness thickness = new Thickness();
				thickness.Top  = objVWparam.Position.Y;
				thickness.Left = objVWparam.Position.X;
				newVideoWindow.Margin = thickness;
				newVideoWindow.VideoWindowId = objVWparam.Id;
				newVideoWindow.Resolution = objVWparam.Resolution;
				newVideoWindow.CurrentDateTime = objVWparam.TimeCode;
				newVideoWindow.EnableUseLayoutCamSettings();

				layout.AddVideoWindow(newVideoWindow, true);

				UpdateCurLayoutInfo(objVWparam);
				RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
				RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);	

				if (objVWparam.IsCalloutMode)
				{
					SetCalloutInfo(newVideoWindow, objVWparam.IsLarge,
						objVWparam.LargeVWWidth, objVWparam.LargeVWHeight, 
						objVWparam.SmallVWWidth, objVWparam.SmallVWHeight, 
						objVWparam.PointerPosX, objVWparam.PointerPosY);

					newVideoWindow.MenuItemCalloutModeInVideoWindow.IsChecked = true;
				}
				AutoAdjustLayoutGridSize();
			}
		}

		/// <summary>
		/// Same as the overload above, but the window opens in playback at dateTime and is paused
		/// at that time once it is in the view.
		/// </summary>
		public void AddVideoWindow(LayoutScrollViewer layout, LYT_VideoWindow objVWparam, DateTime dateTime)
		{
			if (layout != null && objVWparam != null)
			{
				VideoWindowFrameworkElement newVideoWindow = new VideoWindowFrameworkElement(objVWparam.SsgID,
					objVWparam.CameraID, objVWparam.VideoSize.Width, objVWparam.VideoSize.Height, dateTime);
				Thickness thickness = new Thickness();
				thickness.Top = objVWparam.Position.Y;
				thickness.Left = objVWparam.Position.X;
				newVideoWindow.Margin = thickness;
				newVideoWindow.VideoWindowId = objVWparam.Id;
				newVideoWindow.Resolution = objVWparam.Resolution;
				newVideoWindow.CurrentDateTime = dateTime;
				newVideoWindow.EnableUseLayoutCamSettings();

				layout.AddVideoWindow(newVideoWindow, true);
				newVideoWindow.PausePlaybackVideo(newVideoWindow.CurrentDateTime);
				
				UpdateCurLayoutInfo(objVWparam);
				RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
				RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);

				if (objVWparam.IsCalloutMode)
				{
					SetCalloutInfo(newVideoWindow, objVWparam.IsLarge,
						objVWparam.LargeVWWidth, objVWparam.LargeVWHeight, 
						objVWparam.SmallVWWidth, objVWparam.SmallVWHeight, 
						objVWparam.PointerPosX, objVWparam.PointerPosY);

					newVideoWindow.MenuItemCalloutModeInVideoWindow.IsChecked = true;
				}
				AutoAdjustLayoutGridSize();
			}
		}

		public Collection<GroupCameraIds> GetIdPairs()
		{
			return m_srcCurView.GetIdPairs();
		}

		/// <summary>
		/// Records the camera under the SsgID+CameraID key, with its format converted to the VVM
		/// form and its resolution. It requires a current layout, since lyt is not null-checked.
		/// </summary>
		private void UpdateCurLayoutInfo(LYT_VideoWindow vw)
		{
			AddToLayoutCamList(vw.SsgID + vw.CameraID);
			LYT_Layout lyt = GetCurrentLayout();
			lyt.AddToFormatList(vw.SsgID + vw.CameraID, lyt.ConvertToVVMFormat(vw.VideoFormat));
			lyt.AddToResolutionList(vw.SsgID + vw.CameraID, vw.Resolution);
		}

		/// <summary>
		/// Works only on a static layout and returns null when vw is null or the current layout is
		/// not static. The pasted record gets a fresh Id from GetUniqueId, so pasting the same
		/// record twice gives two distinct windows. The layout is marked modified before the window
		/// is shown.
		/// </summary>
		public VideoWindowFrameworkElement PasteVideoWindow(LYT_VideoWindow vw)
		{
			VideoWindowFrameworkElement videoWin = null;
            if (vw != null)
            {
                var layout = GetCurrentLayout() as LYT_StaticLayout;
                if (layout != null)
                {
                    vw.Id = layout.GetUniqueId();
                    layout.AddVW(vw);
                    SetCurrentLytStatus(true, LayoutStatus.MODIFIED);
                    
                    videoWin = new VideoWindowFrameworkElement(vw.SsgID,
                        vw.CameraID, vw.VideoSize.Width, vw.VideoSize.Height, true, false, false);
                    videoWin.VideoWindowId = vw.Id;
                    videoWin.Resolution = vw.Resolution;
					videoWin.MainWindowId = vw.MainWindowId;

                    Thickness thickness = new Thickness();
                    thickness.Top = vw.Position.Y;
                    thickness.Left = vw.Position.X;
                    videoWin.Margin = thickness;

                    m_srcCurView.AddVideoWindow(videoWin, false);
                    
                    AddToLayoutCamList(vw.SsgID + vw.CameraID);

                    RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
                    RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);
                    AutoAdjustLayoutGridSize();
                }
            }
			return videoWin;
		}

		/// <summary>
		/// Copies grid state into a static layout's window list. Matching records are moved to the
		/// end in grid-child order and refreshed; windows without a record get a new one appended;
		/// records with no window are removed. Example: records 1,2,3 with grid windows 3 and 1
		/// become 2,3,1 after the first pass and 3,1 after the second. The layout must be an
		/// LYT_StaticLayout, since layoutRec is used without a null check.
		/// </summary>
		public void UpdateVideoWindowInfo(ref LYT_Layout layout)
		{
			LYT_StaticLayout layoutRec = layout as LYT_StaticLayout;
			Grid lytGrid = (Grid)m_srcCurView.Content;
			for (int i = 0; i < lytGrid.Children.Count; i++)
			{
				VideoWindowFrameworkElement tempVW = lytGrid.Children[i] as VideoWindowFrameworkElement;
				if (tempVW != null)
				{
					int vwRecIndex = layoutRec.FindVW(tempVW.VideoWindowId);
					if (vwRecIndex != -1)
					{
						LYT_VideoWindow objVW = layoutRec.VideoWindowList[vwRecIndex];
						layoutRec.VideoWindowList.Remove(objVW);
						layoutRec.VideoWindowList.Add(objVW);
						vwRecIndex = layoutRec.VideoWindowList.Count - 1;

						CMN.Position pos = new CMN.Position();
						pos.X = tempVW.Margin.Left;
						pos.Y = tempVW.Margin.Top;
                        layoutRec.VideoWindowList[vwRecIndex].Position = pos;

						VwrSize size = new VwrSize();
						size.Width = tempVW.Width;
						size.Height = tempVW.Height;
                        layoutRec.VideoWindowList[vwRecIndex].VideoSize = size;

                        layoutRec.VideoWindowList[vwRecIndex].Resolution = tempVW.Resolution;
						layoutRec.VideoWindowList[vwRecIndex].TimeCode = tempVW.CurrentDateTime;
						if(tempVW.IsLive)
						{
							layoutRec.VideoWindowList[vwRecIndex].Mode = VWMode.Live;
						}
						else
						{
							layoutRec.VideoWindowList[vwRecIndex].Mode = VWMode.Playback;
						}
						// If the callout item is checked but no CalloutInfo refers to this window,
						// the record's callout fields are left as they were.
						if (tempVW.MenuItemCalloutModeInVideoWindow.IsChecked)
						{
							foreach (CalloutInfo calloutInfo in m_calloutInfoList)
							{
								if (calloutInfo.VW == tempVW)
								{
									layoutRec.VideoWindowList[vwRecIndex].IsCalloutMode = true;
									layoutRec.VideoWindowList[vwRecIndex].IsLarge = calloutInfo.IsLarge;
									layoutRec.VideoWindowList[vwRecIndex].PointerPosX = calloutInfo.Pointer.Margin.Left;
									layoutRec.VideoWindowList[vwRecIndex].PointerPosY = calloutInfo.Pointer.Margin.Top;
									layoutRec.VideoWindowList[vwRecIndex].LargeVWWidth = calloutInfo.LargeVWWidth;
									layoutRec.VideoWindowList[vwRecIndex].LargeVWHeight = calloutInfo.LargeVWHeight;
									layoutRec.VideoWindowList[vwRecIndex].SmallVWWidth = calloutInfo.SmallVWWidth;
									layoutRec.VideoWindowList[vwRecIndex].SmallVWHeight = calloutInfo.SmallVWHeight;
									break;
								}
							}
						}
						else
						{
							layoutRec.VideoWindowList[vwRecIndex].IsCalloutMode = false;
							layoutRec.VideoWindowList[vwRecIndex].IsLarge = false;
							layoutRec.VideoWindowList[vwRecIndex].PointerPosX = 0;
							layoutRec.VideoWindowList[vwRecIndex].PointerPosY = 0;
							layoutRec.VideoWindowList[vwRecIndex].LargeVWWidth = 0;
							layoutRec.VideoWindowList[vwRecIndex].LargeVWHeight = 0;
							layoutRec.VideoWindowList[vwRecIndex].SmallVWWidth = 0;
							layoutRec.VideoWindowList[vwRecIndex].SmallVWHeight = 0;
						}
					}
					else
					{
						CMN.Position position = new CMN.Position();
                            position.X = tempVW.Margin.Left;
                            position.Y = tempVW.Margin.Top;
                        VwrSize size = new VwrSize();
                            size.Width = tempVW.Width;
                            size.Height = tempVW.Height;
                        // The new record is built from the window's Id, CamId and margin position.
                        // Callout fields are not set on it.
                        LYT_VideoWindow v = new LYT_VideoWindow(tempVW.VideoWindowId, tempVW.CamId, position);
                            v.VideoSize = size;
                            v.Resolution = tempVW.Resolution;
						if(tempVW.IsLive)
						{
							v.Mode = VWMode.Live;
						}
						else
						{
							v.Mode = VWMode.Playback;
						}
                            v.TimeCode = tempVW.CurrentDateTime;
						layoutRec.VideoWindowList.Add(v);
					}
				}
			}
			for (int i = 0; i < layoutRec.VideoWindowList.Count; i++)
			{
				// existsInLayout stays true only when no grid window has this record's Id. Such
				// records are removed, and i is stepped back so the next record is not skipped.
				bool existsInLayout = true;
				foreach (UIElement uiElement in lytGrid.Children)
				{
					if(uiElement is VideoWindowFrameworkElement && 
						layoutRec.VideoWindowList[i].Id == ((VideoWindowFrameworkElement)uiElement).VideoWindowId)
					{
						existsInLayout = false;
						break;	
					}
				}
				if (existsInLayout)
				{
					layoutRec.VideoWindowList.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// The tooltip opens at the mouse pointer over the tab.
		/// </summary>
		private void CreateToolTipForTabItem(LayoutTabItem tabItem, string strTooltipText)
		{
			ToolTip tooltip = new ToolTip();
			tooltip.PlacementTarget = tabItem;
			tooltip.Placement = PlacementMode.MousePoint;
			tooltip.Content = strTooltipText;
			tabItem.ToolTip = tooltip;
		}

		/// <summary>
		/// Returns null when the list is null or empty, or when the current index is past its end.
		/// </summary>
		public LYT_Layout GetCurrentLayout()
		{
            if (m_activeLytList != null)
            {
                int curIndex = GetCurrentIndex();
                if (m_activeLytList.Count > 0 && curIndex < m_activeLytList.Count)
                {
                    return m_activeLytList[curIndex].Layout;
                }
            }
			return null;
		}

		public void ResetAllLayoutSequence()
		{
			foreach (LayoutSequencePlayer player in m_lytSeqPlayerList)
			{
				player.Reset();
			}
		}

		/// <summary>
		/// A playing sequence is paused, and its current element's layout becomes the current
		/// layout. That layout is taken from the layout manager's list, or loaded through
		/// GetLayoutInfo when it is not there. An already paused sequence only gets its title and
		/// tab name set to the sequence name, the paused text and the element's layout name.
		/// </summary>
		public void PauseCurrentLytSeq()
		{
			LayoutSequencePlayer player = GetCurrentLytSeqPlayer();
			if (player != null)
			{
				if (!player.IsPause)
				{
					player.PauseDisplay();
					LYT_Layout layout = ((App)System.Windows.Application.Current).LytMngr.GetLayoutInList(player.CurrElement.LayoutName, player.CurrElement.LogicalPath);
					if (layout == null)
					{
						layout = ((App)System.Windows.Application.Current).LytMngr.GetLayoutInfo(player.CurrElement.LayoutName, player.CurrElement.LogicalPath);
					}
					SetCurrentLayout(layout);
				}
				else
				{
					string txtPause = (string)System.Windows.Application.Current.FindResource("MsgPausedWithColon");
					SetTitleAndTabName(player.LytSeq.Name + txtPause + player.CurrElement.LayoutName);
				}
			}
		}

		/// <summary>
		/// For a layout whose SsgId is "Personal", the id is the second '/'-separated segment of
		/// SubLogicalPath(1), so "a/b/c" yields "b". Otherwise it is the path's root name.
		/// </summary>
		public string GetCurLayoutSSGid()
        {
			if(GetCurLayoutInfo().SsgId == "Personal")
            {
				string[] tempNames = GetCurLayoutPath().SubLogicalPath(1).ToString().Split('/');
				return tempNames[1];
            }
            else
            {
				return GetCurLayoutPath().GetRootName();
			}
		}

		/// <summary>
		/// Returns without resuming when the main window is closing, the layout's SSG is not
		/// connected, there is no paused player, or any window in the view is selected. If the
		/// layout is modified and the save notification setting is on, the user is asked first. Yes
		/// saves through SaveLayoutHandler when there are at most 32 windows, and stops with an
		/// error otherwise. Cancel or None stops. No clones the layout, and for a dynamic layout
		/// saves the clone under its SavedName.
		/// </summary>
		public void ResumeCurrentLytSeq()
		{
			if (m_isMWClosing)
			{
				return;
			}
			Collection<string> mwConnectedSsgIDs = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            if (mwConnectedSsgIDs.Contains(this.GetCurLayoutSSGid()) == false)
            {                    
                return;
            }

			LayoutSequencePlayer player = GetCurrentLytSeqPlayer();
			if (player != null && player.IsPause)
			{
				if (SrcCurView != null)
				{
					foreach (VideoWindowFrameworkElement vw in SrcCurView.VideoWindows)
					{
						if(true == vw.IsSelected)
						{
							return;
						}
					}
				}

                string settingStr = CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(keyWords.SET_SAVE_LAYOUT_NOTIFICATION);
                // Boolean.Parse accepts only "True" or "False" in any letter case, and throws
                // FormatException for anything else.
                bool bRet = Boolean.Parse(settingStr);

				if (IsCurrentLytModified() && bRet == true)
				{
					string strWarning = System.Windows.Application.Current.FindResource("MsgSaveChangesToLayout").ToString();
					MessageBoxResult result = MessageDisplayer.WarningMessageWithYesNoCancel(m_owner, strWarning);
					if (result == MessageBoxResult.Yes)
                    {
						if (this.SrcCurView.VideoWindows.Count <= 32)
						{
							// SaveLayoutHandler is the save handler set by SetSaveLayoutHandler, and it is called
							// with a null sender and args.
							SaveLayoutHandler(null, null);
						}
						else 
						{
							string strErrorMsg = System.Windows.Application.Current.FindResource("MsgErrExceededMaxVidWindowsInLyt").ToString();
							MessageDisplayer.ErrorMessageWithOkButton(m_owner, strErrorMsg);
							return;
						}
                    }
                    else if (result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
                    {
                        return;
                    }
					else
					{
						ActiveLayout lyt = GetCurLayoutData();
						LYT_Layout managedLyt = null;
						MainWindowUtilities.CloneLayout(lyt, ref managedLyt);

						if (managedLyt is LYT_DynamicLayout)
                        {
							LYT_ViewerLayoutMngr lytMngr = ((App)System.Windows.Application.Current).LytMngr;
							lytMngr.SaveLayout(lyt.SavedName, managedLyt.LogicalPath, managedLyt);
                        }
					}
					// The modified flag is cleared and the current layout reset to null before the
					// player resumes, so the sequence takes over the display.
					this.SetCurrentLytStatus(false, LayoutStatus.MODIFIED);
				}
				this.SetCurrentLayout(null);
				player.ResumePlay();
			}
		}

		/// <summary>
		/// The stopped player is removed from the list, so GetCurrentLytSeqPlayer returns null for
		/// that sequence afterwards.
		/// </summary>
		public void StopCurrentLytSeq()
		{
			LayoutSequencePlayer player = GetCurrentLytSeqPlayer();
			if (player != null)
			{
				player.StopPlayer();
				m_lytSeqPlayerList.Remove(player);
			}
		}

		/// <summary>
		/// Resolves the current tab's sequence through the layout manager and returns the player
		/// whose LytSeq equals it under ==. Returns null when the tab is not a sequence or no
		/// player holds it.
		/// </summary>
		public LayoutSequencePlayer GetCurrentLytSeqPlayer()
		{
			LYT_LayoutSequence lytSeq = ((App)System.Windows.Application.Current).LytMngr.GetLayoutSeqInList(GetCurLayoutName(), GetCurLayoutPath());
			if (lytSeq != null)
			{
				foreach (LayoutSequencePlayer player in m_lytSeqPlayerList)
				{
					if (player.LytSeq == lytSeq)
					{
						return player;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Matches on the name with string.Compare, which is case-sensitive here, and on the
		/// logical path with ==.
		/// </summary>
		public LayoutSequencePlayer GetLayoutSequencePlayer(string name, LYT_LogicalPath logicalPath)
		{
			foreach (LayoutSequencePlayer player in m_lytSeqPlayerList)
			{
				if (string.Compare(name, player.LytSeq.Name) == 0 && logicalPath == player.LytSeq.LogicalPath)
				{
					return player;
				}
			}
			return null;
		}
		/// <summary>
		/// Updates the main title whether or not a tab exists. With a current tab, its header text
		/// is also set, and its ToolTip becomes the plain name string, replacing any ToolTip object
		/// set earlier.
		/// </summary>
		public void SetTitleAndTabName(string name)
		{
			SetMainTitle(name);

            if (m_tabCurTabItem != null)
            {
				SetLayoutTabName(m_tabCurTabItem, name);
				m_tabCurTabItem.ToolTip = name;
            }
		}

		#endregion
	}
}
