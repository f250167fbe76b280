/*
 * Builds and swaps the layout content shown in a viewer main window. It can create an untitled or
 * dynamic single layout inside a grid, load a stored static or dynamic layout into the current
 * view, and step a layout sequence player through its elements. A layout opened on its own is
 * recorded with InsertActiveLayout at the current tab index. A layout sequence element is instead
 * cloned into the current active layout's data, so the sequence stays the active entry. The fields
 * m_srcCurView, m_tabCurTabItem and m_player are shared state set here and read by later calls.
 * LoadLayoutUI clears m_errLoadingLayout, calls LoadLayout, which may set it, and then reads it
 * back. The constructor registers callbacks with the VCM configuration manager and the events
 * grid, and Dispose releases the drag event and the dynamic layout refresh timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO.Packaging;
using System.Windows.Resources;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Automation;
using LYT;
using SSC;
using VCM;
using ViewerComm.CMN;
using VVM;
using VLM;
using UI;
using IViewerInterface;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using CMN = ViewerComm.CMN;

namespace Viewer
{
	public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
	{
		#region Constants

		private const string __MODULE_NAME__ = "VR Main";

		private const int FILE_LYT = 0;
		private const int FILE_DYNLYT = 1;
		private const int FILE_LYTSEQ = 2;

		private const int DefaultXCoordinateForVW = 0;
		private const int DefaultYCoordinateForVW = 0;

		/// <summary>
		/// Passed as the fifth InsertActiveLayout argument for a new untitled static layout;
		/// LoadLayout passes 0 in that position for static layouts and 1 for dynamic ones.
		/// </summary>
		private const int ActualSizeIndex = 0;
		/// <summary>
		/// Given to the ViewerTimer in the constructor; that timer's elapsed handler is
		/// OnDynLytRefreshTimerElapsed.
		/// </summary>
		const int DynLytRefreshWait = 250;
		const int MaxRetry = 100;
		#endregion

		#region Private Class Members

		/// <summary>
		/// Numbers untitled layouts created in an existing tab: the resource text plus this value,
		/// post-incremented, so the first such tab gets suffix 1 and the next gets suffix 2.
		/// </summary>
		private int m_numUntitled = 1;
		private bool m_isResumeLytSeqValid;
		private bool m_isSelectMultipleVW = false;
		private bool m_isMWClosing = false;
		/// <summary>
		/// Set by LoadLayout when a layout sequence element cannot be found; LoadLayoutUI clears it
		/// before each load and checks it afterwards.
		/// </summary>
		private bool m_errLoadingLayout = false;
		private bool m_dragging = false;
		/// <summary>
		/// Created unsignaled in the constructor and closed in Dispose.
		/// </summary>
		private AutoResetEvent m_dragevent;
		/// <summary>
		/// Scale factors indexed by a view's CurrentIdxZoomLevel, valid indices 0 to 4; for
		/// example, index 2 applies a 1.5 scale on both axes.
		/// </summary>
		double[] m_zoomLevels = new double[] { 1.0, 1.25, 1.5, 2.0, 3.0 };
		List<CalloutInfo> m_calloutInfoList = new List<CalloutInfo>();
		/// <summary>
		/// Set only in LoadLayout for sequence elements: 0 when the element is a static layout, 1
		/// when it is a dynamic one.
		/// </summary>
		int m_currentLayoutOfLayoutSeq;
		MainWindow m_mainWindow;
		LayoutTabControl m_tabLytCntrl;
		System.Windows.Controls.TabControl m_tabControl;
		LayoutTabItem m_tabCurTabItem;
		LayoutScrollViewer m_srcCurView;
		LayoutSequencePlayer m_player;
		LYT_Layout m_lytBeforeSeq;
		Window m_owner;
		Dictionary<string, VideoFormatType> m_prevFormatList;
		PTZControlMode m_ptzControlMode;
		int m_tabControlIndex;
		int m_tabControlIndexOfMin;
		#endregion

		#region Events

		private event RoutedEventHandler OnCloseButtonClick;
		private event RoutedEventHandler CloseTabHandler = null;
		private event RoutedEventHandler TabSelChangeHandler = null;
		public event RoutedEventHandler SaveLayoutHandler;

		#endregion Events

		#region Callbacks (from LayoutUIMngr to MainWindow)

		/// <summary>
		/// True from the constructor; DisableLoadTabVideoWindow clears it.
		/// </summary>
		bool m_shouldLoadTabVW;
		bool m_isLoadedInNewTab;
		bool m_tabClosing;
		bool m_fromCreateTab;
		ViewerComm.CMN.ViewerTimer m_dynLytRefreshTimer;
		int m_refreshTimerStarted;
		bool m_referenceVWSelected;
		public bool IsLoadedInNewTab { get { return m_isLoadedInNewTab; } set { this.m_isLoadedInNewTab = value; } }
		/// <summary>
		/// Each read returns a new delegate bound to GetAllCurrentVideoWindowIds.
		/// </summary>
		public GetAllCurrentVideoWindowIdsDelegate GetAllCurrentVideoWindowIdsHandler { get { return new GetAllCurrentVideoWindowIdsDelegate(GetAllCurrentVideoWindowIds); } }



		Collection<LytHistory> m_lytHistory;
		public Collection<LytHistory> LayoutHistory { get { return m_lytHistory; } }

		Collection<UI_LayoutInfo> m_listTabs;
		/// <summary>
		/// Creates the collection on first read, so callers never receive null.
		/// </summary>
		public Collection<UI_LayoutInfo> ListTabs
		{
			get
			{
				if (m_listTabs == null)
					m_listTabs = new Collection<UI_LayoutInfo>();
				return m_listTabs;
			}
		}

		Collection<string> m_camOnLayoutList;
		public Collection<string> CamOnLayoutList { get { return m_camOnLayoutList; } }

		List<VideoWindowFrameworkElement> m_videoWindowList;
		CollectionViewSource m_camCollection;
		public CollectionViewSource CamCollection { get { return m_camCollection; } }
		public GetMainWindowWidthHandler GetMainWindowWidthCallback { get { return GetMainWindowWidth; } }
		public RefreshStatusBarHandler RefreshStatusBarCallback { get { return RefreshStatusBar; } }
		Collection<ActiveLayout> m_activeLytList;
		public Collection<ActiveLayout> ActiveLytList { get { return m_activeLytList; } }

		Collection<DynamicLayoutPlayer> m_DynamicLayoutPlayerList;
		public Collection<DynamicLayoutPlayer> DynamicLayoutPlayerList { get { return m_DynamicLayoutPlayerList; } }

		Collection<LayoutSequencePlayer> m_lytSeqPlayerList;
		public Collection<LayoutSequencePlayer> LytSeqPlayerList { get { return m_lytSeqPlayerList; } }

		RequestCameraEventsCB RequestCameraEvents;
		DeleteCameraEventsCB DeleteCameraEvents;
		UpdateTimelineDisplayCB UpdateTimelineDisplay;
		VWSelectedStateCallback VWSelectedState;
		VWDateTimeCallback VWDateTime;
		VWSelectedCountCallback VWSelectedCount;
		SetMainTitleDelegate SetMainTitle;
		SetZoomBtnEnableStateDelegate SetZoomBtnState;
		UpdateLayoutsHistoryButtonsHandler UpdateLayoutsHistoryButtons;
		GetMainWindowWidthHandler GetMainWindowWidth;
		RefreshStatusBarHandler RefreshStatusBar;

		Dictionary<RequestKey, Collection<VideoWindowFrameworkElement>> m_pendingPlaybackRequests;

		#endregion

		#region Public Class Members

		public System.Windows.Controls.TabControl TabLytCntrl { get { return m_tabLytCntrl; } }
		public System.Windows.Controls.TabControl TabControl { get { return m_tabControl; } }
		public LayoutTabItem CurrentTabItem { get { return m_tabCurTabItem; } }
		public LayoutScrollViewer SrcCurView { get { return m_srcCurView; } set { this.m_srcCurView = value; } }
		public bool IsResumeLytSeqValid { get { return m_isResumeLytSeqValid; } set { this.m_isResumeLytSeqValid = value; } }
		public bool IsSelectMultipleVW { get { return m_isSelectMultipleVW; } }
		public bool IsMWClosing { get { return m_isMWClosing; } }
		public int CurrentLayoutOfLayoutSeq { get { return m_currentLayoutOfLayoutSeq; } }
		public PTZControlMode ControlMode { get { return m_ptzControlMode; } set { this.m_ptzControlMode = value; } }
		#endregion

		#region Constructor
		/// <summary>
		/// Create object and initialize its properties.
		/// </summary>
		public LayoutUIMngr() : base()
		{
			// Hook up TabControl SelectionChanged event
			CloseTabHandler += new RoutedEventHandler(CloseTab);
			TabSelChangeHandler += new RoutedEventHandler(TabSelectionChange);

			// The player, active layout and history collections are created before any layout is
			// loaded, and their public getters return these instances.
			m_lytSeqPlayerList = new Collection<LayoutSequencePlayer>();
			m_DynamicLayoutPlayerList = new Collection<DynamicLayoutPlayer>();
			m_activeLytList = new Collection<ActiveLayout>();
			m_lytHistory = new Collection<LytHistory>();
			// History starts with one default entry rather than empty.
			m_lytHistory.Add(new LytHistory());
			m_isResumeLytSeqValid = true;
			m_camOnLayoutList = new Collection<string>();

			m_prevFormatList = new Dictionary<string, VideoFormatType>();

			// The camera list is exposed through an ObjectDataProvider over the shared observable
			// camera collection, sorted by CameraName in ascending order.
			m_camCollection = new CollectionViewSource();
			ObjectDataProvider o = new ObjectDataProvider();
			o.ObjectInstance = ViewerUIUtilities.VcmConfigMngr.ObservableCameraCollection;
			m_camCollection.Source = o;
			m_camCollection.SortDescriptions.Add(new SortDescription("CameraName", ListSortDirection.Ascending));

			// The four VCM registrations here are mirrored by UnregisterAllCallbacks, which
			// callers use to detach this instance from the configuration manager.
			VCM_ConfigMngr mngr = VCM.VCM_ConfigMngr.GetInstance();
			mngr.RegisterForConfigUpdateWithNotify(new ConfigUpdateWithNotifyCallback(this.ConfigUpdateCallback));
			mngr.RegisterForCamServer(new CamServerUpdateCallback(this.CameraServerUpdateCallback));
			mngr.RegisterForCamStatus(new CameraStatusUpdateCallback(this.CameraStatusUpdateCallback));
			mngr.RegisterForUpdateTagName(new UpdateTagNameCallback(this.UpdateActiveTagBasedDynamicLayouts));
			EventsGrid.AddNotifyOperatorDelegate(new EventsGrid.NotifyOperatorDelegate(ReceiveEventNotification));
			m_dragevent = new AutoResetEvent(false);
			m_shouldLoadTabVW = true;
			m_dynLytRefreshTimer = new ViewerComm.CMN.ViewerTimer(DynLytRefreshWait);
			m_dynLytRefreshTimer.SetElapsedEventHandler(OnDynLytRefreshTimerElapsed);

			// Owner window for the message boxes this class shows.
			m_owner = ViewerUIUtilities.GetCurMainWindow();
			m_tabControlIndex = -1;
			m_tabControlIndexOfMin = -1;

		}


		/// <summary>
		/// Finalize object.
		/// </summary>
		~LayoutUIMngr()
		{
			// The finalizer does not run on the UI thread, so clearing the camera view source is
			// queued to this object's dispatcher with BeginInvoke; it runs asynchronously and may
			// run after Dispose below has returned.
			LayoutUIMngr.ClearCollectionViewSourceDelegate del = delegate()
			{
				this.m_camCollection.Source = null;
				this.m_camCollection = null;
			};
			this.Dispatcher.BeginInvoke(del, null);
			Dispose();
		}

		/// <summary>
		/// The dispose method that implements IDisposable.
		/// </summary>
		/// <remarks>This method does not throw any exceptions in accordance with the .NET guidelines.</remarks>
		public void Dispose()
		{
			// The timer is stopped before it is closed and disposed, and SuppressFinalize keeps
			// the finalizer from running after an explicit Dispose.
			m_dragevent.Close();
			m_dynLytRefreshTimer.Stop();
			m_dynLytRefreshTimer.Close();
			m_dynLytRefreshTimer.Dispose();
			GC.SuppressFinalize(this);
		}

		public void UnregisterAllCallbacks()
		{
			// Builds new delegates over the same methods that the constructor registered, so that
			// each of those four registrations can be removed.
			VCM_ConfigMngr mngr = VCM.VCM_ConfigMngr.GetInstance();
			mngr.UnregisterForConfigUpdateWithNotify(new ConfigUpdateWithNotifyCallback(this.ConfigUpdateCallback));
			mngr.UnregisterForCamServer(new CamServerUpdateCallback(this.CameraServerUpdateCallback));
			mngr.UnregisterForCamStatus(new CameraStatusUpdateCallback(this.CameraStatusUpdateCallback));
			mngr.UnregisterForUpdateTagName(new UpdateTagNameCallback(this.UpdateActiveTagBasedDynamicLayouts));
		}
		#endregion

		#region Private Class Methods
		/// <summary>
		/// Create a new layout.  This function clears all the old layout elements from the window.
		/// </summary>
		public void CreateSingleLayout(System.Windows.Controls.Grid layoutGrid, bool isDynamic, string dynamicName)
		{
			// Any exception raised while building the layout is caught and ignored, so a failure
			// leaves whatever view state was reached.
			try
			{
				string strName = string.Empty;

				// A dynamic layout keeps its given name; a static one gets the untitled resource
				// text.
				if (isDynamic == true)
				{
					strName = dynamicName;
				}
				else
				{
					strName = System.Windows.Application.Current.FindResource("stringConstantUntitled").ToString();
				}

				LayoutScrollViewer newLayout = new LayoutScrollViewer();
				// Empty grid: the new view becomes its only child.
				if (layoutGrid.Children.Count == 0)
				{
					layoutGrid.Children.Add(newLayout);
					m_srcCurView = newLayout;
				}
				else if (layoutGrid.Children[0] is ScrollViewer)
				{
					layoutGrid.Children.Clear();
					layoutGrid.Children.Add(newLayout);
					m_srcCurView = newLayout;
				}
				else
				{
					// Otherwise the grid hosts tabs, so the selected tab's content grid is
					// replaced, and the tab is renamed.
					m_tabCurTabItem = (LayoutTabItem)m_tabControl.SelectedItem;
					Grid tc = GetGridContent(m_tabCurTabItem);
					tc.Children.Clear();
					tc.Children.Add(newLayout);
					m_srcCurView = newLayout;

					if (isDynamic == true)
					{
						SetLayoutTabName(m_tabCurTabItem, strName);
					}
					else
					{
						// The title and the tab both get the same number, for example untitled
						// text plus 3; the increment happens afterwards, so the next tab gets 4.
						strName = System.Windows.Application.Current.FindResource("stringConstantUntitled").ToString() + m_numUntitled;
						SetLayoutTabName(m_tabCurTabItem, System.Windows.Application.Current.FindResource("stringConstantUntitled").ToString() + m_numUntitled++);
					}
				}

				// The window title and tab name are updated only when not connected with SSLite.
				if (false == SSC_Utilities.IsConnectedWithSSLite())
					SetTitleAndTabName(strName);
				if (m_tabCurTabItem != null)
					CreateToolTipForTabItem(m_tabCurTabItem, m_tabCurTabItem.controlTextBlockTabName.Text);

				// Only a static layout is registered here, as an empty static layout with a blank
				// logical path shown in a 1x1 grid; a dynamic layout is not inserted as an active
				// layout in this method.
				if (false == isDynamic)
				{
					LYT_StaticLayout staticLayout = new LYT_StaticLayout();
					staticLayout.Name = strName;
					staticLayout.LogicalPath = new LYT_LogicalPath();
					InsertActiveLayout(GetCurrentIndex(), strName, new LYT_LogicalPath(), string.Empty, ActualSizeIndex, staticLayout);
					DisplayGrid(GridType.GRID_1x1);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// This callback function loads the layout after NewLayout has finished creating the layout
		/// or loads the layout sequence
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void LoadLayoutUI(object sender, RoutedEventArgs e)
		{
			// Dispatches on the runtime type name of the sender, so only a NewLayout or a
			// LayoutSequencePlayer sender has an effect.
			if (null != sender)
			{
				switch (sender.GetType().Name)
				{
					case "NewLayout":
						NewLayout theNewLayout = sender as NewLayout;
						if (null != theNewLayout)
						{
							//get background and draw image
							AddBackground(m_srcCurView, theNewLayout.Layout.Background, theNewLayout.LytLogicalPath, theNewLayout.IsImageSupported);
							// The previous background name is cleared once the background has been
							// applied to the current view.
							theNewLayout.PrevBkgdName = string.Empty;
						}
						VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded UI of new layout in: " + theNewLayout.LytLogicalPath);
						break;
					case "LayoutSequencePlayer":
						SSC_SSGCommMngr sscComMngr = SSC_SSGCommMngr.GetInstance();
						// The sequence step is skipped entirely when the SSG of the current layout
						// is not connected.
						if (false == sscComMngr.GetConnectedSsgIds().Contains(GetCurLayoutSSGid()))
							break;
						CMN.ActiveLayout activeLayout = GetCurLayoutData();
						// If the sequence was deleted by another user, the sequence editor is
						// offered; declining removes the sequence and puts an untitled layout in
						// the current view's parent grid.
						if (activeLayout.IsDeleted)
						{
							string message;
							message = System.Windows.Application.Current.FindResource("MsgLayoutSequenceDeletedByAnotherUser").ToString();
							bool recreate = false;
							MessageDisplayer.WarningMessage(m_owner, message);
							NewLayoutSequence newLayoutSeq = new NewLayoutSequence(activeLayout.Name, activeLayout.LogicalPath);
							newLayoutSeq.IsLytSeqDeletedMsgDisplayed = true;
							newLayoutSeq.Owner = ViewerUIUtilities.GetCurMainWindow();
							newLayoutSeq.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
							recreate = newLayoutSeq.ShowDialog().Value;
							if (!recreate)
							{
								RemoveCurrentLytSequenceInList();
								CreateSingleLayout((Grid)m_srcCurView.Parent, false, string.Empty);
								break;
							}
						}

						int layoutZoomLevel;

						m_player = sender as LayoutSequencePlayer;
						// A paused player is not advanced; a running player moves to its first
						// element if none is current, or otherwise to the next one.
						if (!m_player.IsPause)
						{
							string settingValue;
							bool revertLytSeq = true;
							settingValue = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.SET_SAVE_LAYOUT_NOTIFICATION);
							// The save-notification setting is parsed with bool.Parse, which
							// throws a FormatException for text other than true or false.
							revertLytSeq = bool.Parse(settingValue);
							if (IsCurrentLytModified() == true)
							{
								if (revertLytSeq == true)
								{
									// Stop player before showing the message box.
									// In the next run, if player is still running, log error "_playerTimer_Elapsed: count associated was wrong"
									m_player.StopPlayer();

									string message;
									message = System.Windows.Application.Current.FindResource("MsgSaveChangesToLayout").ToString();

									// Yes saves through SaveLayoutHandler before moving on; No
									// moves on without saving; Cancel or a closed box returns with
									// the player already stopped.
									MessageBoxResult result = MessageDisplayer.WarningMessageWithYesNoCancel(m_owner, message);
									if (result == MessageBoxResult.Yes)
									{
										SaveLayoutHandler(null, null);
									}
									else if (result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
									{
										return;
									}
								}
							}

							if (m_player.CurrElement == null)
								m_player.GoFirst();
							else
							{
								// The dynamic layout player of the element being left is removed
								// before GoNext changes the current element.
								UnloadCurrentDynamicLayout();
								m_player.GoNext();
							}

							// The zoom index is read before LoadLayout and reapplied after it; for
							// example, index 3 gives a ScaleTransform of 2.0, 2.0 on the tab
							// layout grid.
							layoutZoomLevel = (int)m_srcCurView.CurrentIdxZoomLevel;
							// Cleared so that only a failure of this particular load is detected
							// below.
							m_errLoadingLayout = false;
							LoadLayout((Grid)m_srcCurView.Parent, m_player.CurrElement.LayoutName, m_player.CurrElement.LogicalPath, true);
							m_srcCurView.controlGridTabLayout.LayoutTransform = new ScaleTransform(m_zoomLevels[layoutZoomLevel], m_zoomLevels[layoutZoomLevel]);
							m_srcCurView.CurrentIdxZoomLevel = layoutZoomLevel;
							SetZoomBtnEnableState(layoutZoomLevel);

							// A failed element offers the sequence editor, but only to a user
							// allowed to edit shared layouts on the layout's SSG; accepting resets
							// and resumes the player, and any other outcome hands the sequence to
							// ProcessLayoutSeqErrors.
							if (m_errLoadingLayout)
							{
								MainWindow mw = ViewerUIUtilities.GetCurMainWindow();
								LayoutUIMngr LytUIMngr = mw.LytUIMngr;
								NewLayoutSequence newLayoutSeq = new NewLayoutSequence(LytUIMngr.GetCurLayoutName(),
									LytUIMngr.GetCurLayoutPath());
								bool isProcessLytSeqErrors = true;
								string ssgId = GetCurLayoutSSGid();
								if (!string.IsNullOrEmpty(ssgId) && ViewerUIUtilities.HasPermissionToEditSharedLyt(ssgId))
								{
									newLayoutSeq.Owner = mw;
									newLayoutSeq.Icon = mw.Icon;
									if (newLayoutSeq.ShowDialog() == true)
									{
										m_player.Reset();
											ResumeCurrentLytSeq();

											isProcessLytSeqErrors = false;
									}
								}

								if (isProcessLytSeqErrors)
								{
									string lytName = m_player.LytSeq.Name;
									LYT_LogicalPath lytSeqPath = m_player.LytSeq.LogicalPath;
									ProcessLayoutSeqErrors(lytName, lytSeqPath, ssgId);
								}
							}
							VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded UI of LayoutSequencePlayer: " + m_player.CurrElement.LogicalPath + m_player.CurrElement.LayoutName);
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// call this when the current Dynamic Layout is changed to a different layout or Layout Sequence
		/// items to unload:
		///  -Timer
		///  -DynamicLayoutPlayer
		///  -Filter Camera Collection
		/// </summary>
		private void UnloadCurrentDynamicLayout()
		{
			// Only a dynamic layout has a player to remove; it is looked up by name, logical path
			// and the OpqDataId of the active layout at the current index.
			if (m_player == null || m_player.CurrElement == null)
				return;
			LYT_Layout layout = ((App)App.Current).LytMngr.GetLayoutInfo(m_player.CurrElement.LayoutName, m_player.CurrElement.LogicalPath);
			if (layout != null)
			{
				LYT_DynamicLayout dynamic_layout = layout as LYT_DynamicLayout;
				if (dynamic_layout != null)
				{
					DynamicLayoutPlayer dynamicLayoutPlayer = GetDynamicLayoutPlayer(dynamic_layout.Name, dynamic_layout.LogicalPath, m_activeLytList[GetCurrentIndex()].OpqDataId);
					if (dynamicLayoutPlayer != null)
						RemoveDynamicPlayerInList(dynamicLayoutPlayer);
				}
			}
		}

		/// <summary>
		/// Load a layout from XML file.
		/// </summary>
		/// <param name="strName">Name of the layout.</param>
		public void LoadLayout(System.Windows.Controls.Grid layoutGrid, string strName, LYT_LogicalPath strPath, bool isLytSeqElement)
		{
			VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_DEBUG, "Encoded Layout name: " + strName);
			// The cached layout list is checked first; otherwise the layout is built by
			// GetLayoutInfo and cached, except for sequence elements, which are not added to the
			// list.
			LYT_Layout layout = ((App)App.Current).LytMngr.GetLayoutInList(strName, strPath);
			if (layout == null)
			{
				//get obj layout already built
				layout = ((App)App.Current).LytMngr.GetLayoutInfo(strName, strPath);
				if (false == isLytSeqElement)
				{
					((App)App.Current).LytMngr.AddLayoutToList(layout);
				}
			}
			// The layout is not available

			if (layout == null)
			{
				// For a missing layout inside a sequence, the sequence is paused and the error
				// flag is set without a message; outside a sequence, the history-deleted message
				// is shown with the layout name.
				if (GetCurItemType() == (int)LYT_Layout.LayoutType.LYT_LAYOUTSEQ)
				{
					// If this is a layout sequence, set flag to indicate error was encountered
					// then continue to allow entire sequence to be deleted by caller.
					// Do not display error.
					PauseCurrentLytSeq();
					m_errLoadingLayout = true;
				}
				else
				{
					string msgFormat = System.Windows.Application.Current.FindResource("MsgHistoryDeleted").ToString();
					string msg = String.Format(msgFormat, strName);
					MessageDisplayer.ErrorMessageWithOkButton(m_owner, msg);
				}


				return;
			}


			// At most one of these two casts is non-null; a layout of another type gets a
			// background but no video windows.
			LYT_StaticLayout staticLayout = layout as LYT_StaticLayout;
			LYT_DynamicLayout dynamicLayout = layout as LYT_DynamicLayout;

			//** first, add a new empty screen
			LoadEmptyScrollVwr(layoutGrid);

			//** Second, add VideoWindows
			if (false == isLytSeqElement)
			{
				// A layout opened on its own becomes a new active layout at the current index,
				// with 0 passed for static and 1 for dynamic.
				SetTitleAndTabName(layout.Name);

				//Insert active layout (since it was already validated in LytMngr.GetLayoutInfo() at the begining)			
				InsertActiveLayout(GetCurrentIndex(), layout.Name, layout.LogicalPath, layout.Name, (staticLayout != null) ? 0 : 1, layout);

				VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded empty screen for layout: " + layout.LogicalPath + layout.Name);
			}
			else
			{
				// A sequence element shows as the sequence name, a colon, then the element name,
				// and a clone of the element replaces the Layout of the current active layout.
				SetTitleAndTabName(GetCurLayoutName() + " : " + layout.Name);

				SetCurrentLytStatus(false, LayoutStatus.NormalLayout);

				ActiveLayout activeLayout = GetCurLayoutData();
				activeLayout.SavedName = layout.Name;

				if (null != dynamicLayout)
				{
					activeLayout.Layout = (LYT_Layout)dynamicLayout.Clone();
					m_currentLayoutOfLayoutSeq = 1;
				}
				if (null != staticLayout)
				{
					activeLayout.Layout = (LYT_Layout)staticLayout.Clone();
					m_currentLayoutOfLayoutSeq = 0;
				}

				SetCurLayoutData(activeLayout);

				VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded empty screen for sequence layout: " + layout.LogicalPath + layout.Name);
			}

			// A background is added only when the layout's background has a non-empty name.
			if (!string.IsNullOrEmpty(layout.Background.Name))
			{
				AddBackground(m_srcCurView, layout.Background, layout.LogicalPath);
			}

			if (null != staticLayout)
			{
				LoadVideoWindowsInLayout(staticLayout, isLytSeqElement);
			}
			else if (null != dynamicLayout)
			{
				// An existing dynamic player for this layout is discarded, but its DynamicId is
				// carried over to the new display; with no existing player the id is 0.
				DynamicLayoutPlayer layoutPlayer = GetDynamicLayoutPlayer(dynamicLayout.Name, dynamicLayout.LogicalPath, m_activeLytList[GetCurrentIndex()].OpqDataId);

				int id = 0;
				if (null != layoutPlayer)
				{
					id = layoutPlayer.DynamicId;
					layoutPlayer.DynVWList.Clear();
					layoutPlayer.RemoveFilterCameraCollection();
					m_DynamicLayoutPlayerList.Remove(layoutPlayer);
				}

				ShowDynamicLayout(dynamicLayout, m_srcCurView, id, true);
				VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Loaded video window for dynamic layout: " + layout.LogicalPath + layout.Name);
				// For dynamic layouts the post-load steps run here, right after ShowDynamicLayout.
				PerformPostLoadLayoutActivities(layout, isLytSeqElement);
			}

			
			int mwIdx=-1, tabIdx=-1;	
			// The main window owning this view is found from the view's grid; the audio panel is
			// refreshed only when that window is the current main window and the layout was not
			// loaded in a new tab.
			ViewerUIUtilities.GetGridMWIdxTabIdx((Grid)m_srcCurView.Content, ref mwIdx, ref tabIdx);
			MainWindow mw = ViewerUIUtilities.GetMainWindow(mwIdx);
			if (Audio.HasInstance() && !m_isLoadedInNewTab && mw == ViewerUIUtilities.GetCurMainWindow())
			{
				Audio audio = Audio.GetInstance();
				audio.UntoggleAudioPanelButtons();
				audio.UpdateAudioUI();
			}

			if (VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled())
			{
				// Logs the comma-separated video window IDs of a static sequence element; for
				// example, windows 3, 7 and 9 give 3,7,9 once the trailing comma is removed.
				if (isLytSeqElement && staticLayout != null)
				{
					string loggedVideoWindowIDs = "";
					foreach (LYT_VideoWindow videoWindow in staticLayout.VideoWindowList)
					{
						loggedVideoWindowIDs += videoWindow.Id.ToString() + ",";
					}
					if (loggedVideoWindowIDs.Length > 0)
						loggedVideoWindowIDs = loggedVideoWindowIDs.Remove(loggedVideoWindowIDs.Length - 1);
					VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_DEBUG, "(lytseqlog) Layout is changed. {Layout Name: " + strName + "<>Video Window IDs: " + loggedVideoWindowIDs + "}");
				}
			}


		}

		/// <summary>
		/// Disables loading of video windows and leaves an empty tab for playback
		/// </summary>
		public void DisableLoadTabVideoWindow()
		{
			m_shouldLoadTabVW = false;
		}

		/// <summary>
		/// Refreshes video information, grid, zoom buttons, tab icon and timeline for the layout
		/// just loaded, then, for sequence elements, restarts or resumes sequence playback.
		/// </summary>
		private void PerformPostLoadLayoutActivities(LYT_Layout objLayout, bool isLytSeqElement)
		{
			UpdateVideoInfoRelated();

			if (objLayout != null)
			{
				// A custom grid is shown with the grid size stored in the layout; any other grid
				// type is shown by its type.
				if (objLayout.Grid.Type == GridType.Custom)
				{
					DisplayCustomGrid(objLayout.Grid.Size.Width, objLayout.Grid.Size.Height);
				}
				else
				{
					DisplayGrid(objLayout.Grid.Type);
				}
			}
			SetZoomBtnEnableState(m_srcCurView.CurrentIdxZoomLevel);
			SetLayoutTabIcon();

			UpdateTimelineUI(false);

			// only allow the playback for layout sequence items to start
			if (isLytSeqElement)
			{				
				// A running player with a timer just has that timer started if it is stopped.
				if (false == m_player.IsPause && null != m_player.Timer)
				{
					if (m_player.Timer.Enabled == false)
						m_player.Timer.Start();
				}
				else
				{
					// A paused player, or one with no timer, resumes only if the SSG of every
					// video window in the current layout is connected or appears in the player's
					// ignored list.
					bool hasMissingSSG = false;
					Collection<LYT_VideoWindow> videoWindowList = GetCurrentLayout().VideoWindowList;
					foreach (LYT_VideoWindow videoWindow in videoWindowList)
					{
						if (false == SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds().Contains(videoWindow.SsgID)
							&& false == m_player.IgnoredSsgList.Contains(videoWindow.SsgID))
						{
							hasMissingSSG = true;
							break;
						}
					}
					if (false == hasMissingSSG)
						ResumeCurrentLytSeq();
				}
			}
		}


		#endregion



	}
}
