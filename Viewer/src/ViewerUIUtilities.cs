// ViewerUIUtilities: the Viewer's shared UI helper class, written from its callers (the original
// file is not in the repository). Main-window lookups go to the delegates MainWindowMngr hands
// over; the configuration manager is the one App sets; texts come from the application resources.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using CMN = ViewerComm.CMN;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Viewer
{
    public static partial class ViewerUIUtilities
    {
        #region Delegates handed over by MainWindowMngr and the dialogs

        public delegate bool GetDisplayIndex(string name, LYT.LYT_LogicalPath logicalPath, ref int mainWndIdx, ref int tabIdx);
        public delegate bool SetDisplayWndTab(int mainWndIdx, int tabIdx);
        public delegate bool GetLytOpenEdit(string name, LYT.LYT_LogicalPath logicalPath);
        public delegate void SetLayoutName(int mwIdx, int tabIdx, string newName);
        public delegate void SetLayoutSeqName(int mwIdx, int tabIdx, string newName);
        public delegate void SetLogicalPath(int mwIdx, int tabIdx, LYT.LYT_LogicalPath newPath);
        public delegate LayoutScrollViewer GetMWTabLayoutGrid(int mwIdx, int tabIdx);
        public delegate MainWindow GetMainWindowCallBack(int mwIdx);
        public delegate int GetMainWindowIndexDelegate(MainWindow mainWindow);
        public delegate void GetGridMWIdxTabIdxDelegate(Grid grid, ref int mainWndIdx, ref int tabIdx);
        public delegate void UpdateExtractVideoButtonState();
        public delegate void UpdatePlaybackControlsButtonState();
        public delegate void UpdateRecordButtonState(int mwIdx, bool state, string ssgId, string camId);
        public delegate void UpdateCaptureButtonState(int mwIdx, bool state, string ssgId, string camId);
        public delegate void UpdateControlButtonState(int mwIdx, bool state, string ssgId, string camId);
        public delegate Collection<LYT.LYT_VideoWindow> GetAllSelectedVideoWindowsDelegate();
        public delegate ReadOnlyCollection<MainWindow> GetAllMainWindowsDelegate();
        public delegate void ChangeMainWindowDelegate();
        public delegate void SetSelectedTabForJoyOrKeyDelegate(string selectionDirection);
        public delegate bool IsLayoutSequencePausedDelegate(LayoutUIMngr layoutMngr);
        public delegate void SaveJoystickButtonDelegate(Collection<int> joystickButtons);
        public delegate Collection<int> RetrieveJoystickButtonDelegate();
        public delegate void SaveStickValueDelegate(int stickValue);
        public delegate int RetrieveStickValueDelegate();
        public delegate void SavePanTiltDirectionDelegate(int direction);
        public delegate int RetrievePanTiltDirectionDelegate();
        public delegate void SaveXAxisValueDelegate(int xAxis);
        public delegate int RetrieveXAxisValueDelegate();
        public delegate void SaveYAxisValueDelegate(int yAxis);
        public delegate int RetrieveYAxisValueDelegate();
        public delegate void GetClosingType(bool close);
        public delegate void AddScheduleCallback();
        public delegate void EditScheduleCallback(string ssgId, string camId, string schedId);
        public delegate void DeleteScheduleCallback();

        /// <summary>
        /// These delegate fields stay null until assigned. Each call site in this class guards them
        /// with ?. or a null check, so an unassigned delegate gives null, -1, an empty result or no
        /// action.
        /// </summary>
        public static GetDisplayIndex GetDisplayWindowIndex;
        public static GetDisplayIndex GetPausedIndex;
        public static SetDisplayWndTab SetActivatedWindowTab;
        public static GetLytOpenEdit IsLytOpenForEditing;
        public static SetLayoutName RenameLayout;
        public static SetLayoutSeqName RenameLayoutSeq;
        public static SetLogicalPath UpdateLogicalPath;
        public static GetMWTabLayoutGrid GetLayoutScrollViewer;
        public static GetMainWindowCallBack GetMainWindow;
        public static GetMainWindowIndexDelegate GetMWIndex;
        public static GetGridMWIdxTabIdxDelegate GetGridMWIdxTabIdx;
        public static UpdateExtractVideoButtonState UpdateExtractButtonState;
        public static UpdatePlaybackControlsButtonState UpdatePlaybackControls;
        public static UpdateRecordButtonState UpdateRecordButton;
        public static UpdateCaptureButtonState UpdateCaptureButton;
        public static UpdateControlButtonState UpdateControlButton;
        public static GetAllSelectedVideoWindowsDelegate GetAllSelVWs;
        public static GetAllMainWindowsDelegate GetAllMainWindows;
        public static ChangeMainWindowDelegate ChangeMainWindow;
        public static SetSelectedTabForJoyOrKeyDelegate SetSelectedTabForJoyOrKey;
        public static IsLayoutSequencePausedDelegate IsLayoutSequencePaused;
        public static SaveJoystickButtonDelegate SaveJoysButton;
        public static RetrieveJoystickButtonDelegate RetrieveJoysButton;
        public static SaveStickValueDelegate SaveStickValue;
        public static RetrieveStickValueDelegate RetrieveStickVal;
        public static SavePanTiltDirectionDelegate SavePanTiltDirection;
        public static RetrievePanTiltDirectionDelegate RetrievePanTiltDirection;
        public static SaveXAxisValueDelegate SaveXAxisVal;
        public static RetrieveXAxisValueDelegate RetrieveXAxisVal;
        public static SaveYAxisValueDelegate SaveYAxisVal;
        public static RetrieveYAxisValueDelegate RetrieveYAxisVal;

        private static GetClosingType s_closingType;

        /// <summary>
        /// Shared dialogs register here to learn whether they close because the last main window
        /// closes; every registered dialog is told, so assigning adds a listener.
        /// </summary>
        public static GetClosingType GetClosingTypeOfMW
        {
            get { return s_closingType; }
            // Registering the same handler twice leaves one entry, because it is removed before
            // being added again. Assigning null leaves the listeners as they are, so listeners can
            // only be removed through UnsetClosingTypeOfMW.
            set { s_closingType = (GetClosingType)Delegate.Combine(Delegate.Remove(s_closingType, value), value); }
        }

        public static void UnsetClosingTypeOfMW(GetClosingType closingType)
        {
            // Removing a handler that was never registered changes nothing. Removing the last one
            // sets the field to null, so IsClosingTypeRegistered then returns false.
            s_closingType = (GetClosingType)Delegate.Remove(s_closingType, closingType);
        }

        public static bool IsClosingTypeRegistered()
        {
            return s_closingType != null;
        }

        #endregion

        #region Shared state

        /// <summary>
        /// May stay null; ConfigMngr below then falls back to the VCM_ConfigMngr singleton.
        /// </summary>
        public static VCM.VCM_ConfigMngr VcmConfigMngr { get; set; }
        public static LYT.LYT_Layout tempCustomGrid { get; set; }
        public static bool CanExtractVideo { get; set; }
        public static bool IsSsgCommRelatedDlgOpen { get; set; }
        public static bool IsNotFromConnectToSsg { get; set; }
        public static bool IsUpdateDialogNotFromCamProperties { get; set; }
        public static bool LastSelectedIsEvent { get; set; }

        /// <summary>
        /// Both permission checks in this class read through this property, so a manager set on
        /// VcmConfigMngr is used instead of GetInstance().
        /// </summary>
        private static VCM.VCM_ConfigMngr ConfigMngr
        {
            get { return VcmConfigMngr ?? VCM.VCM_ConfigMngr.GetInstance(); }
        }

        private static string Res(string key)
        {
            // FindResource throws when the key is missing, unlike the TryFindResource used for the
            // rubber band pen. Every key passed here must therefore exist in the application
            // resources.
            return Application.Current.FindResource(key).ToString();
        }

        #endregion

        #region Main windows and video windows

        /// <summary>
        /// The current main window is the one the application shows as its main window (the last
        /// activated); before that is set, the head of MainWindowMngr's list.
        /// </summary>
        public static MainWindow GetCurMainWindow()
        {
            Application app = Application.Current;
            // Application.MainWindow may only be read on the UI thread. CheckAccess keeps other
            // threads, and a main window that is not a MainWindow, on the fallback below.
            MainWindow mainWindow = (app != null && app.CheckAccess()) ? app.MainWindow as MainWindow : null;
            return mainWindow ?? GetMainWindow?.Invoke(0);
        }

        public static Window GetActiveWindow()
        {
            // Null when no window of the application is active, for example while another
            // application has the focus.
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
        }

        public static MainWindow GetTimelineMainWindow(TimelineUI timeline)
        {
            ReadOnlyCollection<MainWindow> windows = GetAllMainWindows?.Invoke();
            // Prefers the main window whose TimelineUI is this timeline. When none matches or the
            // list delegate is unassigned, it walks up from the timeline itself, which gives null
            // if the timeline is not hosted in a MainWindow.
            return windows?.FirstOrDefault(mw => mw.TimelineUI == timeline) ?? Window.GetWindow(timeline) as MainWindow;
        }

        public static Collection<VideoWindowFrameworkElement> GetSelectedVideoWindowInCurrLyt(TimelineUI timeline)
        {
            MainWindow mainWindow = GetTimelineMainWindow(timeline);
            // Returns an empty collection rather than null, so callers can iterate without a
            // check.
            return mainWindow != null ? mainWindow.LytUIMngr.GetSelectedVideoWindows() : new Collection<VideoWindowFrameworkElement>();
        }

        public static VideoWindowFrameworkElement GetOneSelectedVideoWindowInCurrLyt()
        {
            MainWindow mainWindow = GetCurMainWindow();
            // Null when there is no current window, no layout manager or no selection. With
            // several video windows selected, only the first in the manager's order is returned.
            return mainWindow?.LytUIMngr?.GetSelectedVideoWindows().FirstOrDefault();
        }

        /// <summary>Every video window in every tab of every main window.</summary>
        public static Collection<VideoWindowFrameworkElement> GetAllVideoWindows()
        {
            Collection<VideoWindowFrameworkElement> all = new Collection<VideoWindowFrameworkElement>();
            ReadOnlyCollection<MainWindow> windows = GetAllMainWindows?.Invoke();
            if (windows != null)
            {
                foreach (MainWindow mw in windows)
                {
                    // The per-window collector needs non-null ids but returns all of the window's video windows.
                    foreach (VideoWindowFrameworkElement vw in mw.LytUIMngr.GetAllVideoWindowsInMainWindow(string.Empty, string.Empty, mw))
                    {
                        all.Add(vw);
                    }
                }
            }

            // Empty, not null, when GetAllMainWindows is unassigned.
            return all;
        }

        /// <summary>The video windows showing the given camera.</summary>
        public static Collection<VideoWindowFrameworkElement> GetAllVideoWindows(string ssgId, string camId)
        {
            // Both ids must match exactly under ordinal string equality. The full list across all
            // main windows is rebuilt on each call.
            return new Collection<VideoWindowFrameworkElement>(
                GetAllVideoWindows().Where(vw => vw.SsgId == ssgId && vw.CamId == camId).ToList());
        }

        public static void CancelPTZControlOfSelectedVW(MainWindow mainWindow)
        {
            // A null window or one without a layout manager is left alone. Only the selected video
            // windows lose PTZ control.
            if (mainWindow != null && mainWindow.LytUIMngr != null)
            {
                foreach (VideoWindowFrameworkElement vw in mainWindow.LytUIMngr.GetSelectedVideoWindows())
                {
                    vw.CancelPTZControl();
                }
            }
        }

        /// <summary>
        /// Sets the camera control, record and capture buttons of the current main window from
        /// its selection: with one video window selected they follow that window, otherwise they
        /// are off.
        /// </summary>
        public static void UpdateMainWindowToolbarButtons()
        {
            MainWindow mainWindow = GetCurMainWindow();
            // Without a main window the buttons keep their current state.
            if (mainWindow == null)
            {
                return;
            }

            Collection<VideoWindowFrameworkElement> selected = mainWindow.LytUIMngr.GetSelectedVideoWindows();
            // No selection and multi-selection are handled alike: the three buttons are disabled
            // directly on the window, and the update delegates are not called.
            if (selected.Count != 1)
            {
                mainWindow.controlButtonGetCameraControl.IsEnabled = false;
                mainWindow.controlButtonStartRecording.IsEnabled = false;
                mainWindow.controlButtonCaptureStillFrame.IsEnabled = false;
                return;
            }

            VideoWindowFrameworkElement vw = selected[0];
            // -1 when GetMWIndex is unassigned; it is passed on unchanged to the update delegates.
            int mwIdx = GetMWIndex != null ? GetMWIndex(mainWindow) : -1;
            bool live = vw.IsLiveVideoStarted;
            // Record and control follow whether live video runs, while capture is always offered
            // for a single selection. Control also needs the Control permission on the camera.
            // Example: live video stopped gives record off, capture on, control off.
            UpdateRecordButton?.Invoke(mwIdx, live, vw.SsgId, vw.CamId);
            UpdateCaptureButton?.Invoke(mwIdx, true, vw.SsgId, vw.CamId);
            UpdateControlButton?.Invoke(mwIdx, live && ConfigMngr.HasPermissionForCamera(vw.SsgId, vw.CamId, VCM.VCM_PermissionType.Control), vw.SsgId, vw.CamId);
        }

        /// <summary>Checks the grid menu item of the current layout's grid type.</summary>
        public static void LayoutGridsMenuLoaded(ItemCollection items)
        {
            MainWindow mainWindow = GetCurMainWindow();
            LYT.LYT_Layout layout = mainWindow?.LytUIMngr?.GetCurrentLayout();
            // Only menu items whose Tag is a CMN.GridType are touched. Equals compares the boxed
            // values, and with no current layout every such item is unchecked.
            foreach (MenuItem item in items.OfType<MenuItem>().Where(i => i.Tag is CMN.GridType))
            {
                item.IsChecked = layout != null && Equals(item.Tag, layout.Grid.Type);
            }
        }

        #endregion

        #region Shared dialogs

        /// <summary>Places a shared dialog where it was when it last closed.</summary>
        public static void InitializeSharedDialogInfo(Window dialog, ViewerWindows windowType)
        {
            InitSettingsDataProvider settings = InitSettingsDataProvider.GetInstance();
            // Without a stored session the dialog keeps its XAML size and startup location.
            if (!settings.HasPreviousSession(windowType))
            {
                return;
            }

            ViewerWindowProperties properties = settings.GetWindowProperties(windowType);
            // A stored size is applied only when positive and not below the dialog's minimum.
            // Example: a stored width of 300 with MinWidth 400 keeps the default width. Height is
            // checked the same way.
            if (properties.WindSize.Width > 0 && properties.WindSize.Width >= dialog.MinWidth)
            {
                dialog.Width = properties.WindSize.Width;
            }

            if (properties.WindSize.Height > 0 && properties.WindSize.Height >= dialog.MinHeight)
            {
                dialog.Height = properties.WindSize.Height;
            }

            // Manual placement is set so that a startup location from XAML does not override the
            // stored Top and Left.
            dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            dialog.Top = properties.WindTopPos;
            dialog.Left = properties.WindLeftPos;
            // A dialog stored minimized reopens in the normal state; maximized is kept.
            dialog.WindowState = properties.WindState == WindowState.Minimized ? WindowState.Normal : properties.WindState;
        }

        /// <summary>
        /// Stores a closing shared dialog's normal bounds and state; isVisible says whether it
        /// opens again with the next session.
        /// </summary>
        public static void UpdateSharedDialogInfo(Window dialog, ViewerWindows windowType, bool isVisible)
        {
            InitSettingsDataProvider settings = InitSettingsDataProvider.GetInstance();
            XmlNode node = null;
            // When the dialog's settings node cannot be found, nothing is stored.
            if (!settings.GetSharedDialog(windowType, ref node) || node == null)
            {
                return;
            }

            // RestoreBounds holds the normal-state rectangle even while maximized or minimized, so
            // a maximized dialog stores its un-maximized size. When RestoreBounds is empty, the
            // current position and actual size are used instead.
            Rect bounds = dialog.RestoreBounds.IsEmpty ? new Rect(dialog.Left, dialog.Top, dialog.ActualWidth, dialog.ActualHeight) : dialog.RestoreBounds;
            InitSettingsDataProvider.SetElementValue(ref node, "Width", bounds.Width.ToString());
            InitSettingsDataProvider.SetElementValue(ref node, "Height", bounds.Height.ToString());
            InitSettingsDataProvider.SetElementValue(ref node, "Top", bounds.Top.ToString());
            InitSettingsDataProvider.SetElementValue(ref node, "Left", bounds.Left.ToString());
            InitSettingsDataProvider.SetElementValue(ref node, "State", dialog.WindowState.ToString());
            InitSettingsDataProvider.SetElementValue(ref node, "Visibility", isVisible.ToString());
            // The node is written back only after all six elements are set.
            settings.SetSharedDialog(node);
        }

        /// <summary>Applies a column width stored in the window's settings nodes.</summary>
        public static void SetColumnWidth(GridViewColumn column, XmlNodeList windowNodes, string settingName)
        {
            // Any missing input leaves the column's width unchanged.
            if (column == null || windowNodes == null || windowNodes.Count == 0)
            {
                return;
            }

            string value = string.Empty;
            double width = 0;
            // Only the first settings node is read. The width is kept when the setting is absent,
            // is not a number, or is zero or negative.
            if (InitSettingsDataProvider.GetElementValue(windowNodes[0], settingName, ref value) && ConvertToDouble(value, ref width) && width > 0)
            {
                column.Width = width;
            }
        }

        /// <summary>Closes the dialogs owned by the window, theirs first.</summary>
        public static void CloseAllChildDialogs(Window parent)
        {
            if (parent == null)
            {
                return;
            }

            foreach (Window child in parent.OwnedWindows)
            {
                // Depth first: a child's own owned dialogs close before the child itself.
                CloseAllChildDialogs(child);
                child.Close();
            }
        }

        public static bool IsModal(Window window)
        {
            Interfaces.IModalProperty modal = window as Interfaces.IModalProperty;
            // Windows that do not implement IModalProperty count as modeless.
            return modal != null && modal.IsModal();
        }

        public static void SetDialogMinWidth(Window dialog)
        {
            // Before the dialog has been laid out, ActualWidth is 0, so this must run after layout
            // to set a real minimum.
            dialog.MinWidth = dialog.ActualWidth;
        }

        public static void SetRenderMode(Window window, RenderMode renderMode)
        {
            // The HwndSource exists only once the window's handle is created. Until then the call
            // is repeated from SourceInitialized.
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            if (source != null)
            {
                source.CompositionTarget.RenderMode = renderMode;
            }
            else
            {
                window.SourceInitialized += (s, e) => SetRenderMode(window, renderMode);
            }
        }

        public static void DisplayPermissionChangedMessage(Window owner)
        {
            // With no owner given, the message is shown over the current main window.
            MessageDisplayer.WarningMessage(owner ?? GetCurMainWindow(), Res("MsgPermissionsChanged"));
        }

        /// <summary>Shows the message for a failed configuration request.</summary>
        public static void DisplayError(VCM.VCM_ProtocolError error, Window owner = null)
        {
            // The owner is chosen in this order: the given owner, then the active window, then the
            // current main window.
            Window window = owner ?? GetActiveWindow() ?? GetCurMainWindow();
            string host = Res("stringErrorMsgHostNameAndIp");
            string message;
            switch (error)
            {
                // A cancelled operation shows no message at all.
                case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_OPERATION_CANCELLED:
                    return;
                case VCM.VCM_ProtocolError.PROTOCOL_DEVICE_COUNT_EXCEEDED:
                    MessageDisplayer.MaxCamerasReachedDuringAddMsg(window);
                    return;
                case VCM.VCM_ProtocolError.HttpAuthenticationFailure:
                    MessageDisplayer.IncorrectUserOrPasswordMsg(host, window);
                    return;
                // These three connection errors share one message, formatted with the host text as
                // its argument.
                case VCM.VCM_ProtocolError.PROTOCOL_CONNECTION_REFUSED:
                case VCM.VCM_ProtocolError.PROTOCOL_COULD_NOT_CONNECT:
                case VCM.VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER:
                    message = string.Format(Res("MsgCameraConnectionFailureError"), host);
                    break;
                default:
                    // Any other error code gets the generic unexpected-error text.
                    message = Res("MsgUnexpectedError");
                    break;
            }

            MessageDisplayer.ErrorMessageWithOkButton(window, message);
        }

        #endregion

        #region Rubber bands

        /// <summary>
        /// The tag text is combined with the video window id, so each grid holds at most one band
        /// per kind and id, for example "Rubberband:3". Pointer tags do not start with this prefix.
        /// </summary>
        private const string RubberbandTag = "Rubberband:";
        private const string PointerRubberbandTag = "PointerRubberband:";

        private static Rectangle FindBand(Grid grid, string tag)
        {
            // Tags are compared by string value. A null grid gives null.
            return grid?.Children.OfType<Rectangle>().FirstOrDefault(r => Equals(r.Tag, tag));
        }

        private static void DrawBand(Grid grid, string tag, Thickness margin, double width, double height)
        {
            if (grid == null)
            {
                return;
            }

            // A band is created only on the first call for a tag; later calls only move and resize
            // it.
            Rectangle band = FindBand(grid, tag);
            if (band == null)
            {
                // The pen resource is optional. Without it the band uses the highlight brush,
                // thickness 1 and no dashes.
                Pen pen = Application.Current.TryFindResource("RubberbandPen") as Pen;
                band = new Rectangle
                {
                    Tag = tag,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    IsHitTestVisible = false,
                    Stroke = pen != null ? pen.Brush : SystemColors.HighlightBrush,
                    StrokeThickness = pen != null ? pen.Thickness : 1,
                    StrokeDashArray = pen?.DashStyle?.Dashes
                };
                // The band spans every row and column, so its margin is measured from the grid's
                // top-left corner. Math.Max covers a grid without definitions, which has one
                // implicit row and column.
                Grid.SetRowSpan(band, Math.Max(1, grid.RowDefinitions.Count));
                Grid.SetColumnSpan(band, Math.Max(1, grid.ColumnDefinitions.Count));
                // The top z-index keeps the band above the video windows, and IsHitTestVisible
                // false lets mouse input pass through it.
                Panel.SetZIndex(band, int.MaxValue);
                grid.Children.Add(band);
            }

            // With left and top alignment, the margin's Left and Top place the band, and Width and
            // Height size it.
            band.Margin = margin;
            band.Width = width;
            band.Height = height;
        }

        private static void DeleteBand(Grid grid, string tag)
        {
            Rectangle band = FindBand(grid, tag);
            // A missing band, and also a null grid, end here with no change.
            if (band != null)
            {
                grid.Children.Remove(band);
            }
        }

        /// <summary>Draws (or moves) the outline of video window vwId; -1 is the selection box.</summary>
        public static void DrawRubberband(Grid grid, Thickness margin, double width, double height, int vwId)
        {
            DrawBand(grid, RubberbandTag + vwId, margin, width, height);
        }

        public static Rectangle GetRubberband(Grid grid, int vwId)
        {
            return FindBand(grid, RubberbandTag + vwId);
        }

        public static void DeleteRubberband(Grid grid, int vwId)
        {
            DeleteBand(grid, RubberbandTag + vwId);
        }

        /// <summary>Removes the outlines of all video windows in every main window's view.</summary>
        public static void DeleteRubberbandForAllVWs()
        {
            ReadOnlyCollection<MainWindow> windows = GetAllMainWindows?.Invoke();
            if (windows == null)
            {
                return;
            }

            foreach (MainWindow mw in windows)
            {
                // Only the grid that is the content of each window's current view is searched.
                Grid grid = mw.LytUIMngr?.SrcCurView?.Content as Grid;
                // The matching bands are copied to a list first, because removing from Children
                // while enumerating it would fail. The prefix match leaves pointer rubber bands in
                // place.
                List<Rectangle> bands = grid == null ? new List<Rectangle>() :
                    grid.Children.OfType<Rectangle>().Where(r => (r.Tag as string)?.StartsWith(RubberbandTag) == true).ToList();
                foreach (Rectangle band in bands)
                {
                    grid.Children.Remove(band);
                }
            }
        }

        public static void DrawPointerRubberband(Grid grid, Thickness margin, double width, double height, int vwId)
        {
            DrawBand(grid, PointerRubberbandTag + vwId, margin, width, height);
        }

        public static Rectangle GetPointerRubberband(Grid grid, int vwId)
        {
            return FindBand(grid, PointerRubberbandTag + vwId);
        }

        public static void DeletePointerRubberband(Grid grid, int vwId)
        {
            DeleteBand(grid, PointerRubberbandTag + vwId);
        }

        #endregion

        #region Layout tree

        /// <summary>
        /// Items with this tag are skipped when logical paths are built.
        /// </summary>
        private const string RootItemTag = UIConstants.RootTreeItemTag;

        /// <summary>The shown name of a tree item.</summary>
        public static string GetItemName(TreeViewItem item)
        {
            // Layout folder items report the text of their edit box block. Other items use a
            // string Header, then their Tag text, then an empty string.
            LayoutFolderTreeViewItem layoutItem = item as LayoutFolderTreeViewItem;
            if (layoutItem != null)
            {
                return layoutItem.controlViewerEditBoxItemBlock.Text;
            }

            return item?.Header as string ?? item?.Tag?.ToString() ?? string.Empty;
        }

        public static string GetItemTag(TreeViewItem item)
        {
            // Empty string instead of null, so callers can compare and check Length directly.
            return item?.Tag?.ToString() ?? string.Empty;
        }

        /// <summary>Number of tree levels from the top down to the item (a top item is 1).</summary>
        public static int CountDepth(TreeViewItem item)
        {
            // Counts the item and each TreeViewItem above it. Example: an item directly in the
            // TreeView gives 1, its child gives 2, and null gives 0.
            int depth = 0;
            for (TreeViewItem current = item; current != null; current = current.Parent as TreeViewItem)
            {
                depth++;
            }

            return depth;
        }

        /// <summary>Levels of the folder's subtree of folders, the folder itself being at level.</summary>
        public static int CountItemLevels(TreeViewItem folder, int level)
        {
            // Only children with the folder's own LayoutType are followed. An item that is not a
            // layout folder uses -1. Example: level 1 with a child that has its own child gives 3.
            int folderType = (folder as LayoutFolderTreeViewItem)?.LayoutType ?? -1;
            int deepest = level;
            foreach (LayoutFolderTreeViewItem child in folder.Items.OfType<LayoutFolderTreeViewItem>().Where(c => c.LayoutType == folderType))
            {
                deepest = Math.Max(deepest, CountItemLevels(child, level + 1));
            }

            return deepest;
        }

        /// <summary>
        /// The path part an item adds: the group and personal-user folders of the two top levels
        /// by the id their Tag holds (as the layout menus do), deeper folders by their shown name,
        /// which follows renames.
        /// </summary>
        private static string GetPathPartName(TreeViewItem item)
        {
            string tag = GetItemTag(item);
            // Example: an item at depth 2 with a non-empty Tag contributes the tag, while an item
            // at depth 3 contributes its shown name.
            return CountDepth(item) <= 2 && tag.Length > 0 ? tag : GetItemName(item);
        }

        /// <summary>The logical path of the folder holding the item.</summary>
        public static void DeriveLogicalPath(TreeViewItem item, ref LYT.LYT_LogicalPath logicalPath)
        {
            if (item != null)
            {
                // The item's own name is left out of the path; an item without a TreeViewItem
                // parent leaves the path unchanged.
                DeriveLogicalPathOfSelectedFolderItem(item.Parent as TreeViewItem, ref logicalPath);
            }
        }

        /// <summary>The logical path of the folder item itself.</summary>
        public static void DeriveLogicalPathOfSelectedFolderItem(TreeViewItem folder, ref LYT.LYT_LogicalPath logicalPath)
        {
            // The walk goes upward, so each ancestor is inserted before the parts found so far.
            // Example: root, A, B with folder B gives [B], then [A, B], and the root is skipped. A
            // path that is already non-empty on entry keeps its parts after the new ones.
            for (TreeViewItem current = folder; current != null; current = current.Parent as TreeViewItem)
            {
                if (string.Equals(GetItemTag(current), RootItemTag))
                {
                    continue;
                }

                LYT.LYT_InvariantLogicalPathPart part = new LYT.LYT_InvariantLogicalPathPart(GetPathPartName(current));
                if (LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath))
                {
                    logicalPath.AppendPathPart(part);
                }
                else
                {
                    logicalPath.InsertPathPartAt(0, part);
                }
            }
        }

        /// <summary>Whether another child of the parent with the given type has the name.</summary>
        public static bool IsDuplicate(TreeViewItem parent, string name, int type, int excludedIndex)
        {
            // A null parent or name gives false.
            if (parent == null || name == null)
            {
                return false;
            }

            for (int i = 0; i < parent.Items.Count; i++)
            {
                LayoutFolderTreeViewItem child = parent.Items[i] as LayoutFolderTreeViewItem;
                // Names are compared trimmed and without regard to case, so " Lobby" and "lobby "
                // collide. excludedIndex lets an item being renamed skip itself; an out-of-range
                // value checks every child.
                if (i != excludedIndex && child != null && child.LayoutType == type &&
                    string.Equals(GetItemName(child).Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Whether a personal folder "user/ssgId" belongs to the user connected to that group.</summary>
        public static bool IsFolderUserSSGIdConnected(string folderName)
        {
            // Exactly one '/' is required. "a/b/c" or a name without a slash gives false.
            string[] parts = (folderName ?? string.Empty).Split('/');
            if (parts.Length != 2)
            {
                return false;
            }

            SSC.SSC_SSGCommMngr commMngr = SSC.SSC_SSGCommMngr.GetInstance();
            // The group must be connected, and its user must equal the first part, ignoring case.
            return commMngr.GetConnectedSsgIds().Contains(parts[1]) &&
                   string.Equals(commMngr.GetSSGUser(parts[1]), parts[0], StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasPermissionToEditSharedLyt(string ssgId)
        {
            return ConfigMngr.HasPermission(ssgId, VCM.VCM_PermissionType.AddEditSharedLayouts);
        }

        /// <summary>A stored layout reference is usable when it names a layout of a group with an opaque id.</summary>
        public static bool IsLytInfoValid(string name, string ssgId, int opqId)
        {
            // An opaque id of 0 is accepted; only negative ids are rejected.
            return !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(ssgId) && opqId >= 0;
        }

        public static void SortSSGCollection(ref Collection<string> ssgIds)
        {
            SSC.SSC_SSGCommMngr commMngr = SSC.SSC_SSGCommMngr.GetInstance();
            // Sorts by the group's display name in the current culture, using the id itself when
            // no name is returned. Equal names keep their order. The caller's variable receives a
            // new collection, and the old collection is left as it was.
            ssgIds = new Collection<string>(ssgIds.OrderBy(id => commMngr.GetSSGName(id) ?? id, StringComparer.CurrentCulture).ToList());
        }

        #endregion
    }
}
