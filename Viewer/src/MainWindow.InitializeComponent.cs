/*
 * Builds the main viewer window's whole interface in code instead of markup. InitializeComponent
 * creates a six-row root grid holding a menu bar, a toolbar tray, the video layout area, a
 * splitter, a timeline grid and a status bar. It stores each element in an internal field,
 * attaches the window's and controls' handlers, and sets the root grid as the window's Content
 * last. Several commands reach the same handler from both a menu item and a toolbar button.
 * CreateGridMenuItem builds the two matching sets of grid size items. Every element field stays
 * null until InitializeComponent has run.
 */
namespace Viewer
{
    #region Using Directives Section.

    // C# built-in.
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Viewer;

    #endregion Using Directives Section.

    #region Delegates Section.

    public sealed partial class MainWindow : IDisposable
    {
        /// <summary>
        /// Nested in MainWindow, so outside code refers to it as MainWindow.CloseAllWindows.
        /// </summary>
        public delegate void CloseAllWindows();
    }

    #endregion Delegates Section.

    /// <summary>
    /// Main Viewer Application.
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        #region Private Variables Section.

        /// <summary>
        /// Built once, when the type is first initialized, and shared by every MainWindow instance,
        /// so it is ready before any constructor runs. If InitializeMaxLimits throws, the whole
        /// type becomes unusable through a TypeInitializationException, not just one window.
        /// </summary>
        private static UI.MainWindowRestrictionInfo m_restrictionInfos = InitializeMaxLimits();

        /// <summary>
        /// Members take the implicit values 0 to 11 in declaration order. Reordering or inserting
        /// members changes the numeric value of every member after that point.
        /// </summary>
        private enum ButtonNumber
        {
            Btn_TabLeft,
            Btn_TabRight,
            Btn_MainWindow,
            Btn_ReleaseCamControl,
            Btn_StartManualRecord,
            Btn_DisplayLiveEvents,
            Btn_CaptureSingleFrame,
            Btn_ViewLiveView,
            Btn_ReduceVideoDispSize,
            Btn_ExpandVideoDispSize,
            Btn_GetCameraControl,
            Btn_SelectVideoWindow,
            Btn_FullscreenVideoWindow,
        };

        #endregion Private Variables Section.

        #region Layout Elements Section.

        /// <summary>
        /// Holds the window itself. InitializeComponent sets it to this and attaches every
        /// window-level handler through it.
        /// </summary>
        internal MainWindow windowTitleLayoutName;
        /// <summary>
        /// Root grid that InitializeComponent assigns to Content. The tab indicator image is added
        /// to it after the layout grid and shares row 2, so with equal ZIndex it is drawn above the
        /// layout grid.
        /// </summary>
        internal Grid controlGrid001;
        /// <summary>
        /// The grid rows are indexed 0 to 5 in the order they are added: menu, toolbar, video
        /// layout, splitter, timeline, status bar. Every Grid.SetRow call depends on that order, so
        /// inserting a row shifts all later indices.
        /// </summary>
        internal RowDefinition controlRowDefinitionMenu;
        /// <summary>
        /// Auto row at index 1 holding the toolbar tray. An Auto row takes its height from its
        /// content, so a collapsed tray leaves it at zero height.
        /// </summary>
        internal RowDefinition controlRowDefinitionToolbar;
        /// <summary>
        /// This is the only star-sized row, so the video layout area takes all height the Auto rows
        /// leave over. For example, in a 900-pixel-high client area with 150 pixels of auto rows,
        /// it gets 750 pixels.
        /// </summary>
        internal RowDefinition controlRowDefinition001;
        /// <summary>
        /// The splitter sits in its own Auto row between the layout row and the timeline row. Those
        /// two rows are the neighbours it resizes.
        /// </summary>
        internal RowDefinition controlRowDefinitionSplitter;
        /// <summary>
        /// Auto row at index 4 holding the timeline grid.
        /// </summary>
        internal RowDefinition controlRowDefinitionTimeline;
        /// <summary>
        /// Auto row at index 5, the last row, holding the status bar.
        /// </summary>
        internal RowDefinition controlRowDefinitionStatusBarGrid;
        /// <summary>
        /// Placed in row 0. It holds seven top-level menus in this order: File, Edit, View,
        /// Layouts, Settings, Window, Help. Every one except Help attaches a SubmenuOpened handler.
        /// </summary>
        internal Menu controlMenuBar;
        internal MenuItem controlMenuItemFile;
        internal MenuItem controlMenuItemNewTab;
        internal MenuItem controlMenuItemNewWindow;
        internal MenuItem MenuItemCloseTabInViewerMainWindow;
        internal Separator SeparatorInViewerMainWindow001;
        /// <summary>
        /// The connect and disconnect items sit together between two separators in the File menu.
        /// Each has its own Click handler.
        /// </summary>
        internal MenuItem controlMenuItemConnectToStorageServerGroup;
        internal MenuItem controlMenuItemDisconnectFromStorageServerGroup;
        internal Separator SeparatorInViewerMainWindow003;
        internal MenuItem controlMenuItemExit;
        internal MenuItem controlMenuItemEdit;
        internal MenuItem controlMenuItemCut;
        internal MenuItem controlMenuItemCopy;
        internal MenuItem controlMenuItemPaste;
        internal MenuItem controlMenuItemDelete;
        internal Separator SeparatorInViewerMainWindow004;
        internal MenuItem controlMenuItemSelectAll;
        internal Separator SeparatorInViewerMainWindow005;
        internal MenuItem controlMenuItemEventSearch;
        internal MenuItem controlMenuItemAcknowledgeEvent;
        internal MenuItem controlMenuItemView;
        /// <summary>
        /// The View menu zoom items use OnMenuViewZoomInClick and OnMenuViewZoomOutClick. The
        /// toolbar "+" and "-" buttons use the separate OnZoomInClick and OnZoomOutClick handlers.
        /// </summary>
        internal MenuItem controlMenuItemFullScreen;
        internal MenuItem controlMenuItemZoomIn;
        internal MenuItem controlMenuItemZoomOut;
        internal MenuItem controlMenuItemActualSize;
        internal Separator SeparatorInViewerMainWindow008;
        internal MenuItem controlMenuItemVideoWindowTitleBars;
        internal Separator SeparatorInViewerMainWindow009;
        /// <summary>
        /// IsCheckable and IsChecked are set in the object initializer, before the Checked and
        /// Unchecked handlers are attached. The initial checked state therefore raises no handler.
        /// The Timeline and Status Bar items follow the same pattern.
        /// </summary>
        internal MenuItem controlMenuItemToolbar;
        internal MenuItem controlMenuItemTimeline;
        internal MenuItem controlMenuItemStatusBar;
        /// <summary>
        /// Besides SubmenuOpened, this menu also listens for keyboard focus gained, keyboard focus
        /// lost and mouse enter. Its Save, Save As and Properties items are wired to handlers whose
        /// names begin with OnMenuFile and OnMenuEdit.
        /// </summary>
        internal MenuItem controlMenuItemLayouts;
        internal MenuItem controlMenuItemNewLayouts;
        internal MenuItem controlMenuItemNewDynamicLayout;
        internal MenuItem controlMenuItemNewLayoutSequence;
        internal Separator SeparatorInViewerMainWindow002;
        internal MenuItem controlMenuItemSaveLayout;
        internal MenuItem controlMenuItemSaveLayoutAs;
        internal Separator SeparatorInViewerMainWindow007;
        internal MenuItem controlMenuItemProperties;
        internal MenuItem controlMenuItemOrganizeLayouts;
        /// <summary>
        /// Holds the nine menu bar grid items. It also raises OnLayoutGridsLoaded when it is
        /// loaded.
        /// </summary>
        internal MenuItem controlMenuItemLayoutGrids;
        internal MenuItem MenuItemNoneMenubarInViewerMainWindow;
        internal MenuItem MenuItemAlignmentMenubarInViewerMainWindow;
        internal MenuItem MenuItemSmallMenubarInViewerMainWindow;
        internal MenuItem MenuItemMediumMenubarInViewerMainWindow;
        internal MenuItem MenuItemLargeMenubarInViewerMainWindow;
        internal MenuItem MenuItemSmall16x9MenubarInViewerMainWindow;
        internal MenuItem MenuItemMedium16x9MenubarInViewerMainWindow;
        internal MenuItem MenuItemLarge16x9MenubarInViewerMainWindow;
        internal MenuItem MenuItemCustomMenubarInViewerMainWindow;
        internal Separator SeparatorInViewerMainWindow010;
        internal MenuItem controlMenuItemResumeLayoutSequence;
        internal Separator SeparatorNewInViewerMainWindow;
        internal MenuItem controlMenuItemSettings;
        internal MenuItem controlMenuItemViewerSettings;
        internal MenuItem controlMenuItemWindow;
        internal MenuItem controlMenuItemCameraSelector;
        /// <summary>
        /// Shares OnMenuWindowCameraControlClick with the toolbar Control button, so both run the
        /// same code.
        /// </summary>
        internal MenuItem controlMenuItemCameraControl;
        internal MenuItem controlMenuItemViewerPTZ;
        internal MenuItem controlMenuItemPanorama;
        internal MenuItem controlMenuItemAudioPanel;
        internal MenuItem controlMenuItemLiveEventsLog;
        internal MenuItem controlMenuItemHelp;
        internal MenuItem controlMenuItemAbout;
        /// <summary>
        /// Its background is a linear gradient brush with four stops. The stops are created without
        /// setting a color or an offset here.
        /// </summary>
        internal ToolBarTray controlToolBarTrayMainWindow;
        internal LinearGradientBrush controlLinearGradientBrush001;
        internal GradientStop controlGradientStop001;
        internal GradientStop controlGradientStop002;
        internal GradientStop controlGradientStop003;
        internal GradientStop controlGradientStop004;
        /// <summary>
        /// Toolbar items in order: Back, Forward, separator, Layouts drop-down, Grids drop-down,
        /// Zoom label, zoom buttons, separator, Control, Record, Record All, Capture, PTZ,
        /// separator, Search.
        /// </summary>
        internal ToolBar controlToolBar001;
        internal Button controlButtonBackTo;
        internal StackPanel controlStackPanel001;
        internal Image controlImage001;
        internal TextBlock controlTextBlock001;
        internal Run controlRunBack;
        /// <summary>
        /// Unlike Back, this button's content is only an image with no text.
        /// </summary>
        internal Button controlButtonForwardTo;
        internal Image controlImage002;
        internal Separator controlSeparator011;
        /// <summary>
        /// Its content is a Menu with a single item whose header is an image and the text
        /// "Layouts". The item reacts to MouseEnter, through OnLayoutMenuClick, not to a click.
        /// Keyboard access comes from the toggle button's PreviewKeyDown.
        /// </summary>
        internal ToggleButton controlToggleButtonLayouts;
        internal Menu controlMenu001;
        internal MenuItem controlMenuItemLayoutMenu;
        internal StackPanel controlStackPanel002;
        internal StackPanel controlStackPanel010;
        internal Image controlImage003;
        internal TextBlock controlTextBlockLayouts;
        /// <summary>
        /// Follows the Layouts drop-down pattern: MouseEnter on controlGridMenuItem runs
        /// OnGridsClick and PreviewKeyDown runs OnGridToggleButtonKeyDown. Here the menu item also
        /// holds the nine toolbar grid items.
        /// </summary>
        internal ToggleButton controlToggleButtonGrids;
        internal Menu controlMenu;
        /// <summary>
        /// The toolbar grid items and the Layouts menu grid items use identical headers and the
        /// same click handler. Only their Name values tell the two sources apart.
        /// </summary>
        internal MenuItem controlGridMenuItem;
        /// <summary>
        /// This panel holds controlStackPanelTest2, which contains only the image, followed by the
        /// "Grids" text block.
        /// </summary>
        internal StackPanel controlStackPanelTest1;
        internal StackPanel controlStackPanelTest2;
        internal Image controlImageTest1;
        internal TextBlock controlTextBlock;
        internal Run controlRunGridsTest;
        internal MenuItem MenuItemNoneToolbarInViewerMainWindow;
        internal MenuItem MenuItemAlignmentToolbarInViewerMainWindow;
        internal MenuItem MenuItemSmallToolbarInViewerMainWindow;
        internal MenuItem MenuItemMediumToolbarInViewerMainWindow;
        internal MenuItem MenuItemLargeToolbarInViewerMainWindow;
        internal MenuItem MenuItemSmall16x9ToolbarInViewerMainWindow;
        internal MenuItem MenuItemMedium16x9ToolbarInViewerMainWindow;
        internal MenuItem MenuItemLarge16x9ToolbarInViewerMainWindow;
        internal MenuItem MenuItemCustomToolbarInViewerMainWindow;
        /// <summary>
        /// Plain text label added straight to the toolbar, ahead of the zoom button panel.
        /// </summary>
        internal TextBlock controlTextBlock003;
        internal Run controlRunZoom;
        /// <summary>
        /// Holds the "-" button first and then the "+" button, side by side.
        /// </summary>
        internal StackPanel controlStackPanel004;
        internal Button controlButtonZoomOut;
        internal Button controlButtonZoomIn;
        internal Separator controlSeparator012;
        internal Button controlButtonGetCameraControl;
        internal StackPanel controlStackPanel005;
        internal Image controlImage007;
        internal TextBlock controlTextBlock004;
        internal Run controlRunControl;
        internal Button controlButtonStartRecording;
        internal StackPanel controlStackPanel006;
        internal Image controlImage008;
        internal TextBlock controlTextBlock005;
        internal Run controlRunRecord;
        /// <summary>
        /// Uses OnManualRecordingAllClick, kept apart from the single Record button's
        /// OnManualRecordingClick.
        /// </summary>
        internal Button controlButtonStartRecordingAll;
        internal StackPanel controlStackPanelRecordAll;
        internal Image controlImageRecordAll;
        internal TextBlock controlTextBlockRecordAll;
        internal Run controlRunRecordAll;
        internal Button controlButtonCaptureStillFrame;
        internal StackPanel controlStackPanel007;
        internal Image controlImage009;
        internal TextBlock controlTextBlock006;
        internal Run controlRunCapture;
        internal Button controlButtonViewerPTZ;
        internal StackPanel controlStackPanel009;
        internal Image controlImage011;
        internal TextBlock controlTextBlock008;
        internal Run controlRunViewerPTZ;
        internal Separator controlSeparator013;
        /// <summary>
        /// Shares OnMenuEditEventSearchClick with the Edit menu's Event Search item.
        /// </summary>
        internal Button controlButtonEventSearch;
        internal StackPanel controlStackPanel008;
        internal Image controlImage010;
        internal TextBlock controlTextBlock007;
        internal Run controlRunSearch;
        /// <summary>
        /// Lives in row 3. It stretches horizontally and resizes rows, and its alignment makes it
        /// act on the rows above and below it, rows 2 and 4.
        /// </summary>
        internal GridSplitter controlGridSplitterMain;
        /// <summary>
        /// Created empty in row 4, with no children added here.
        /// </summary>
        internal Grid GridTimelineInMainWindow;
        /// <summary>
        /// Sits in row 5. It holds seven items that alternate text and separators: frame rate, CPU,
        /// video window, then display event. The CPU, video window and event runs start with no
        /// text. The frame rate text block has no run. IsVisibleChanged is handled.
        /// </summary>
        internal StatusBar controlStatusBarMain;
        internal StatusBarItem controlStatusBarItem001;
        internal TextBlock controlTextBlockFrameRate;
        internal StatusBarItem controlStatusBarItem002;
        internal Separator controlSeparator014;
        internal StatusBarItem controlStatusBarItem003;
        internal TextBlock controlTextBlockCpuUsage;
        internal Run controlRunCPU;
        internal StatusBarItem controlStatusBarItem004;
        internal Separator controlSeparator015;
        internal StatusBarItem controlStatusBarItem005;
        internal TextBlock controlTextBlockVideoWindow;
        internal Run controlRunVideoWindow;
        internal StatusBarItem controlStatusBarItem006;
        internal Separator controlSeparator016;
        internal StatusBarItem controlStatusBarItem007;
        internal TextBlock controlTextBlockDisplayEvent;
        internal Run controlRunDisplayEvent;
        /// <summary>
        /// Row 2, the star-sized row. AllowDrop must be true for WPF to raise DragEnter, DragOver,
        /// DragLeave and Drop on it. It also handles MouseLeftButtonDown, and no children are added
        /// to it here.
        /// </summary>
        internal Grid controlGridLayout;
        /// <summary>
        /// This is the first child of the layout grid, so any child added later draws over it.
        /// </summary>
        internal Image controlImageTabIndicator;
        /// <summary>
        /// Child transforms are applied in the order added: scale, then skew, then rotate, then
        /// translate. Changing that order changes where the tab indicator ends up for the same
        /// values.
        /// </summary>
        internal TransformGroup controlTransformGroup001;
        /// <summary>
        /// All four transforms are created with default values, which give the identity transform.
        /// The indicator therefore appears unmoved until one of their properties changes.
        /// </summary>
        internal ScaleTransform controlScaleTransform001;
        internal SkewTransform controlSkewTransform001;
        internal RotateTransform controlRotateTransform001;
        internal TranslateTransform controlTranslateTransform001;

        #endregion Layout Elements Section.

        #region Layout Construction Section.

        /// <summary>
        /// Builds the main window layout and wires its event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            // Window.
            windowTitleLayoutName = this;
            windowTitleLayoutName.Closed += OnWindowClosed;
            windowTitleLayoutName.KeyDown += OnMainKeyDown;
            windowTitleLayoutName.KeyUp += OnMainKeyUp;
            windowTitleLayoutName.Activated += OnActivated;
            windowTitleLayoutName.Closing += OnClosing;
            windowTitleLayoutName.SizeChanged += OnMWSizeChanged;
            windowTitleLayoutName.StateChanged += OnMWStateChanged;
            windowTitleLayoutName.Loaded += OnWindowLoaded;
            windowTitleLayoutName.Deactivated += OnMainWindowDeactivated;
            windowTitleLayoutName.PreviewKeyDown += OnPreviewKeyDown;

            // Root grid.
            controlGrid001 = new Grid();
            controlRowDefinitionMenu = new RowDefinition { Height = GridLength.Auto };
            controlRowDefinitionToolbar = new RowDefinition { Height = GridLength.Auto };
            controlRowDefinition001 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            controlRowDefinitionSplitter = new RowDefinition { Height = GridLength.Auto };
            controlRowDefinitionTimeline = new RowDefinition { Height = GridLength.Auto };
            controlRowDefinitionStatusBarGrid = new RowDefinition { Height = GridLength.Auto };
            controlGrid001.RowDefinitions.Add(controlRowDefinitionMenu);
            controlGrid001.RowDefinitions.Add(controlRowDefinitionToolbar);
            controlGrid001.RowDefinitions.Add(controlRowDefinition001);
            controlGrid001.RowDefinitions.Add(controlRowDefinitionSplitter);
            controlGrid001.RowDefinitions.Add(controlRowDefinitionTimeline);
            controlGrid001.RowDefinitions.Add(controlRowDefinitionStatusBarGrid);

            // Menu bar.
            controlMenuBar = new Menu();
            Grid.SetRow(controlMenuBar, 0);

            // File menu.
            controlMenuItemFile = new MenuItem { Header = "_File" };
            controlMenuItemFile.SubmenuOpened += OnFileMenuOpened;
            controlMenuItemNewTab = new MenuItem { Header = "New _Tab" };
            controlMenuItemNewTab.Click += OnMenuFileNewTabClick;
            controlMenuItemNewWindow = new MenuItem { Header = "New _Window" };
            controlMenuItemNewWindow.Click += OnMenuFileNewWindowClick;
            MenuItemCloseTabInViewerMainWindow = new MenuItem { Header = "_Close Tab" };
            MenuItemCloseTabInViewerMainWindow.Click += OnMenuFileCloseTabClick;
            SeparatorInViewerMainWindow001 = new Separator();
            controlMenuItemConnectToStorageServerGroup = new MenuItem { Header = "Connect to Storage Server Group..." };
            controlMenuItemConnectToStorageServerGroup.Click += OnMenuFileConnectToStorageServerGroupClick;
            controlMenuItemDisconnectFromStorageServerGroup = new MenuItem { Header = "Disconnect from Storage Server Group" };
            controlMenuItemDisconnectFromStorageServerGroup.Click += OnMenuFileDisconnectStorageServerGroupClick;
            SeparatorInViewerMainWindow003 = new Separator();
            controlMenuItemExit = new MenuItem { Header = "E_xit" };
            controlMenuItemExit.Click += OnMenuFileExitClick;
            controlMenuItemFile.Items.Add(controlMenuItemNewTab);
            controlMenuItemFile.Items.Add(controlMenuItemNewWindow);
            controlMenuItemFile.Items.Add(MenuItemCloseTabInViewerMainWindow);
            controlMenuItemFile.Items.Add(SeparatorInViewerMainWindow001);
            controlMenuItemFile.Items.Add(controlMenuItemConnectToStorageServerGroup);
            controlMenuItemFile.Items.Add(controlMenuItemDisconnectFromStorageServerGroup);
            controlMenuItemFile.Items.Add(SeparatorInViewerMainWindow003);
            controlMenuItemFile.Items.Add(controlMenuItemExit);
            controlMenuBar.Items.Add(controlMenuItemFile);

            // Edit menu.
            controlMenuItemEdit = new MenuItem { Header = "_Edit" };
            controlMenuItemEdit.SubmenuOpened += OnEditMenuOpened;
            controlMenuItemCut = new MenuItem { Header = "Cu_t" };
            controlMenuItemCut.Click += OnMenuEditCutClick;
            controlMenuItemCopy = new MenuItem { Header = "_Copy" };
            controlMenuItemCopy.Click += OnMenuEditCopyClick;
            controlMenuItemPaste = new MenuItem { Header = "_Paste" };
            controlMenuItemPaste.Click += OnMenuEditPasteClick;
            controlMenuItemDelete = new MenuItem { Header = "_Delete" };
            controlMenuItemDelete.Click += OnMenuEditDeleteClick;
            SeparatorInViewerMainWindow004 = new Separator();
            controlMenuItemSelectAll = new MenuItem { Header = "Select _All" };
            controlMenuItemSelectAll.Click += OnMenuEditSelectAllClick;
            SeparatorInViewerMainWindow005 = new Separator();
            controlMenuItemEventSearch = new MenuItem { Header = "Event _Search..." };
            controlMenuItemEventSearch.Click += OnMenuEditEventSearchClick;
            controlMenuItemAcknowledgeEvent = new MenuItem { Header = "Ac_knowledge Event" };
            controlMenuItemAcknowledgeEvent.Click += OnMenuEditAcknowledgeEventClick;
            controlMenuItemEdit.Items.Add(controlMenuItemCut);
            controlMenuItemEdit.Items.Add(controlMenuItemCopy);
            controlMenuItemEdit.Items.Add(controlMenuItemPaste);
            controlMenuItemEdit.Items.Add(controlMenuItemDelete);
            controlMenuItemEdit.Items.Add(SeparatorInViewerMainWindow004);
            controlMenuItemEdit.Items.Add(controlMenuItemSelectAll);
            controlMenuItemEdit.Items.Add(SeparatorInViewerMainWindow005);
            controlMenuItemEdit.Items.Add(controlMenuItemEventSearch);
            controlMenuItemEdit.Items.Add(controlMenuItemAcknowledgeEvent);
            controlMenuBar.Items.Add(controlMenuItemEdit);

            // View menu.
            controlMenuItemView = new MenuItem { Header = "_View" };
            controlMenuItemView.SubmenuOpened += OnViewMenuOpened;
            controlMenuItemFullScreen = new MenuItem { Header = "_Full Screen" };
            controlMenuItemFullScreen.Click += OnMenuViewFullScreenClick;
            controlMenuItemZoomIn = new MenuItem { Header = "Zoom _In" };
            controlMenuItemZoomIn.Click += OnMenuViewZoomInClick;
            controlMenuItemZoomOut = new MenuItem { Header = "Zoom _Out" };
            controlMenuItemZoomOut.Click += OnMenuViewZoomOutClick;
            controlMenuItemActualSize = new MenuItem { Header = "_Actual Size" };
            controlMenuItemActualSize.Click += OnMenuViewActualSizeClick;
            SeparatorInViewerMainWindow008 = new Separator();
            controlMenuItemVideoWindowTitleBars = new MenuItem { Header = "Video Window _Title Bars" };
            controlMenuItemVideoWindowTitleBars.Click += OnMenuViewVideoWindowTitlebarsClick;
            SeparatorInViewerMainWindow009 = new Separator();
            controlMenuItemToolbar = new MenuItem { Header = "_Toolbar", IsCheckable = true, IsChecked = true };
            controlMenuItemToolbar.Checked += OnMenuViewToolbarChecked;
            controlMenuItemToolbar.Unchecked += OnMenuViewToolbarUnChecked;
            controlMenuItemTimeline = new MenuItem { Header = "Time_line", IsCheckable = true, IsChecked = true };
            controlMenuItemTimeline.Checked += OnMenuViewTimelineChecked;
            controlMenuItemTimeline.Unchecked += OnMenuViewTimelineUnChecked;
            controlMenuItemStatusBar = new MenuItem { Header = "_Status Bar", IsCheckable = true, IsChecked = true };
            controlMenuItemStatusBar.Checked += OnMenuViewStatusBarChecked;
            controlMenuItemStatusBar.Unchecked += OnMenuViewStatusBarUnChecked;
            controlMenuItemView.Items.Add(controlMenuItemFullScreen);
            controlMenuItemView.Items.Add(controlMenuItemZoomIn);
            controlMenuItemView.Items.Add(controlMenuItemZoomOut);
            controlMenuItemView.Items.Add(controlMenuItemActualSize);
            controlMenuItemView.Items.Add(SeparatorInViewerMainWindow008);
            controlMenuItemView.Items.Add(controlMenuItemVideoWindowTitleBars);
            controlMenuItemView.Items.Add(SeparatorInViewerMainWindow009);
            controlMenuItemView.Items.Add(controlMenuItemToolbar);
            controlMenuItemView.Items.Add(controlMenuItemTimeline);
            controlMenuItemView.Items.Add(controlMenuItemStatusBar);
            controlMenuBar.Items.Add(controlMenuItemView);

            // Layouts menu.
            controlMenuItemLayouts = new MenuItem { Header = "_Layouts" };
            controlMenuItemLayouts.LostKeyboardFocus += MenuLytKeyboardFocusLost;
            controlMenuItemLayouts.GotKeyboardFocus += MenuLytKeyboardFocus;
            controlMenuItemLayouts.MouseEnter += MenuLayoutMouseEnter;
            controlMenuItemLayouts.SubmenuOpened += OnMenuFocused;
            controlMenuItemNewLayouts = new MenuItem { Header = "_New Layout..." };
            controlMenuItemNewLayouts.Click += OnMenuLayoutsNewLayoutClick;
            controlMenuItemNewDynamicLayout = new MenuItem { Header = "New _Dynamic Layout..." };
            controlMenuItemNewDynamicLayout.Click += OnMenuLayoutsNewDynamicLayoutClick;
            controlMenuItemNewLayoutSequence = new MenuItem { Header = "New Layout _Sequence..." };
            controlMenuItemNewLayoutSequence.Click += OnMenuLayoutsNewLayoutSequenceClick;
            SeparatorInViewerMainWindow002 = new Separator();
            controlMenuItemSaveLayout = new MenuItem { Header = "_Save Layout" };
            controlMenuItemSaveLayout.Click += OnMenuFileSaveLayoutClick;
            controlMenuItemSaveLayoutAs = new MenuItem { Header = "Save Layout _As..." };
            controlMenuItemSaveLayoutAs.Click += OnMenuFileSaveLayoutAsClick;
            SeparatorInViewerMainWindow007 = new Separator();
            controlMenuItemProperties = new MenuItem { Header = "_Properties..." };
            controlMenuItemProperties.Click += OnMenuEditPropertiesClick;
            controlMenuItemOrganizeLayouts = new MenuItem { Header = "_Organize Layouts..." };
            controlMenuItemOrganizeLayouts.Click += OnMenuLayoutsOrganiseLayoutsClick;
            controlMenuItemLayoutGrids = new MenuItem { Header = "_Grids" };
            controlMenuItemLayoutGrids.Loaded += OnLayoutGridsLoaded;
            MenuItemNoneMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemNoneMenubarInViewerMainWindow", "None");
            MenuItemAlignmentMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemAlignmentMenubarInViewerMainWindow", "Alignment");
            MenuItemSmallMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemSmallMenubarInViewerMainWindow", "Small");
            MenuItemMediumMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemMediumMenubarInViewerMainWindow", "Medium");
            MenuItemLargeMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemLargeMenubarInViewerMainWindow", "Large");
            MenuItemSmall16x9MenubarInViewerMainWindow = CreateGridMenuItem("MenuItemSmall16x9MenubarInViewerMainWindow", "Small 16x9");
            MenuItemMedium16x9MenubarInViewerMainWindow = CreateGridMenuItem("MenuItemMedium16x9MenubarInViewerMainWindow", "Medium 16x9");
            MenuItemLarge16x9MenubarInViewerMainWindow = CreateGridMenuItem("MenuItemLarge16x9MenubarInViewerMainWindow", "Large 16x9");
            MenuItemCustomMenubarInViewerMainWindow = CreateGridMenuItem("MenuItemCustomMenubarInViewerMainWindow", "Custom");
            controlMenuItemLayoutGrids.Items.Add(MenuItemNoneMenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemAlignmentMenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemSmallMenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemMediumMenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemLargeMenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemSmall16x9MenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemMedium16x9MenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemLarge16x9MenubarInViewerMainWindow);
            controlMenuItemLayoutGrids.Items.Add(MenuItemCustomMenubarInViewerMainWindow);
            SeparatorInViewerMainWindow010 = new Separator();
            controlMenuItemResumeLayoutSequence = new MenuItem { Header = "_Resume Layout Sequence" };
            controlMenuItemResumeLayoutSequence.Click += OnResumeLayoutSequenceClick;
            SeparatorNewInViewerMainWindow = new Separator();
            controlMenuItemLayouts.Items.Add(controlMenuItemNewLayouts);
            controlMenuItemLayouts.Items.Add(controlMenuItemNewDynamicLayout);
            controlMenuItemLayouts.Items.Add(controlMenuItemNewLayoutSequence);
            controlMenuItemLayouts.Items.Add(SeparatorInViewerMainWindow002);
            controlMenuItemLayouts.Items.Add(controlMenuItemSaveLayout);
            controlMenuItemLayouts.Items.Add(controlMenuItemSaveLayoutAs);
            controlMenuItemLayouts.Items.Add(SeparatorInViewerMainWindow007);
            controlMenuItemLayouts.Items.Add(controlMenuItemProperties);
            controlMenuItemLayouts.Items.Add(controlMenuItemOrganizeLayouts);
            controlMenuItemLayouts.Items.Add(controlMenuItemLayoutGrids);
            controlMenuItemLayouts.Items.Add(SeparatorInViewerMainWindow010);
            controlMenuItemLayouts.Items.Add(controlMenuItemResumeLayoutSequence);
            controlMenuItemLayouts.Items.Add(SeparatorNewInViewerMainWindow);
            controlMenuBar.Items.Add(controlMenuItemLayouts);

            // Settings menu.
            controlMenuItemSettings = new MenuItem { Header = "_Settings" };
            controlMenuItemSettings.SubmenuOpened += OnSettingsMenuOpened;
            controlMenuItemViewerSettings = new MenuItem { Header = "_Viewer Settings..." };
            controlMenuItemViewerSettings.Click += OnMenuSettingsViewerSettingsClick;
            controlMenuItemSettings.Items.Add(controlMenuItemViewerSettings);
            controlMenuBar.Items.Add(controlMenuItemSettings);

            // Window menu.
            controlMenuItemWindow = new MenuItem { Header = "_Window" };
            controlMenuItemWindow.SubmenuOpened += OnWindowMenuOpened;
            controlMenuItemCameraSelector = new MenuItem { Header = "Camera _Selector" };
            controlMenuItemCameraSelector.Click += OnMenuWindowCameraSelectorClick;
            controlMenuItemCameraControl = new MenuItem { Header = "Camera _Control" };
            controlMenuItemCameraControl.Click += OnMenuWindowCameraControlClick;
            controlMenuItemViewerPTZ = new MenuItem { Header = "Viewer _PTZ" };
            controlMenuItemViewerPTZ.Click += OnMenuWindowViewerPTZClick;
            controlMenuItemPanorama = new MenuItem { Header = "P_anorama" };
            controlMenuItemPanorama.Click += OnMenuWindowPanoramaClick;
            controlMenuItemAudioPanel = new MenuItem { Header = "A_udio Panel" };
            controlMenuItemAudioPanel.Click += OnMenuWindowAudioPanelClick;
            controlMenuItemLiveEventsLog = new MenuItem { Header = "Live _Events Log" };
            controlMenuItemLiveEventsLog.Click += OnMenuWindowLiveEventsLogClick;
            controlMenuItemWindow.Items.Add(controlMenuItemCameraSelector);
            controlMenuItemWindow.Items.Add(controlMenuItemCameraControl);
            controlMenuItemWindow.Items.Add(controlMenuItemViewerPTZ);
            controlMenuItemWindow.Items.Add(controlMenuItemPanorama);
            controlMenuItemWindow.Items.Add(controlMenuItemAudioPanel);
            controlMenuItemWindow.Items.Add(controlMenuItemLiveEventsLog);
            controlMenuBar.Items.Add(controlMenuItemWindow);

            // Help menu.
            controlMenuItemHelp = new MenuItem { Header = "_Help" };
            controlMenuItemAbout = new MenuItem { Header = "_About" };
            controlMenuItemAbout.Click += OnMenuHelpAboutClick;
            controlMenuItemHelp.Items.Add(controlMenuItemAbout);
            controlMenuBar.Items.Add(controlMenuItemHelp);

            controlGrid001.Children.Add(controlMenuBar);

            // Toolbar tray.
            controlToolBarTrayMainWindow = new ToolBarTray();
            Grid.SetRow(controlToolBarTrayMainWindow, 1);
            controlLinearGradientBrush001 = new LinearGradientBrush();
            controlGradientStop001 = new GradientStop();
            controlGradientStop002 = new GradientStop();
            controlGradientStop003 = new GradientStop();
            controlGradientStop004 = new GradientStop();
            controlLinearGradientBrush001.GradientStops.Add(controlGradientStop001);
            controlLinearGradientBrush001.GradientStops.Add(controlGradientStop002);
            controlLinearGradientBrush001.GradientStops.Add(controlGradientStop003);
            controlLinearGradientBrush001.GradientStops.Add(controlGradientStop004);
            controlToolBarTrayMainWindow.Background = controlLinearGradientBrush001;

            controlToolBar001 = new ToolBar();

            // Back button.
            controlButtonBackTo = new Button();
            controlButtonBackTo.Click += OnBtnBackClicked;
            controlStackPanel001 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage001 = new Image();
            controlTextBlock001 = new TextBlock();
            controlRunBack = new Run("Back");
            controlTextBlock001.Inlines.Add(controlRunBack);
            controlStackPanel001.Children.Add(controlImage001);
            controlStackPanel001.Children.Add(controlTextBlock001);
            controlButtonBackTo.Content = controlStackPanel001;
            controlToolBar001.Items.Add(controlButtonBackTo);

            // Forward button.
            controlButtonForwardTo = new Button();
            controlButtonForwardTo.Click += OnBtnForwardClicked;
            controlImage002 = new Image();
            controlButtonForwardTo.Content = controlImage002;
            controlToolBar001.Items.Add(controlButtonForwardTo);

            controlSeparator011 = new Separator();
            controlToolBar001.Items.Add(controlSeparator011);

            // Layouts drop-down.
            controlToggleButtonLayouts = new ToggleButton();
            controlToggleButtonLayouts.PreviewKeyDown += OnLayoutMenuKeyboardAccess;
            controlMenu001 = new Menu();
            controlMenuItemLayoutMenu = new MenuItem();
            controlMenuItemLayoutMenu.MouseEnter += OnLayoutMenuClick;
            controlStackPanel002 = new StackPanel { Orientation = Orientation.Horizontal };
            controlStackPanel010 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage003 = new Image();
            controlTextBlockLayouts = new TextBlock { Text = "Layouts" };
            controlStackPanel010.Children.Add(controlImage003);
            controlStackPanel002.Children.Add(controlStackPanel010);
            controlStackPanel002.Children.Add(controlTextBlockLayouts);
            controlMenuItemLayoutMenu.Header = controlStackPanel002;
            controlMenu001.Items.Add(controlMenuItemLayoutMenu);
            controlToggleButtonLayouts.Content = controlMenu001;
            controlToolBar001.Items.Add(controlToggleButtonLayouts);

            // Grids drop-down.
            controlToggleButtonGrids = new ToggleButton();
            controlToggleButtonGrids.PreviewKeyDown += OnGridToggleButtonKeyDown;
            controlMenu = new Menu();
            controlGridMenuItem = new MenuItem();
            controlGridMenuItem.MouseEnter += OnGridsClick;
            controlStackPanelTest1 = new StackPanel { Orientation = Orientation.Horizontal };
            controlStackPanelTest2 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImageTest1 = new Image();
            controlTextBlock = new TextBlock();
            controlRunGridsTest = new Run("Grids");
            controlTextBlock.Inlines.Add(controlRunGridsTest);
            controlStackPanelTest2.Children.Add(controlImageTest1);
            controlStackPanelTest1.Children.Add(controlStackPanelTest2);
            controlStackPanelTest1.Children.Add(controlTextBlock);
            controlGridMenuItem.Header = controlStackPanelTest1;
            MenuItemNoneToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemNoneToolbarInViewerMainWindow", "None");
            MenuItemAlignmentToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemAlignmentToolbarInViewerMainWindow", "Alignment");
            MenuItemSmallToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemSmallToolbarInViewerMainWindow", "Small");
            MenuItemMediumToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemMediumToolbarInViewerMainWindow", "Medium");
            MenuItemLargeToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemLargeToolbarInViewerMainWindow", "Large");
            MenuItemSmall16x9ToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemSmall16x9ToolbarInViewerMainWindow", "Small 16x9");
            MenuItemMedium16x9ToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemMedium16x9ToolbarInViewerMainWindow", "Medium 16x9");
            MenuItemLarge16x9ToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemLarge16x9ToolbarInViewerMainWindow", "Large 16x9");
            MenuItemCustomToolbarInViewerMainWindow = CreateGridMenuItem("MenuItemCustomToolbarInViewerMainWindow", "Custom");
            controlGridMenuItem.Items.Add(MenuItemNoneToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemAlignmentToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemSmallToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemMediumToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemLargeToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemSmall16x9ToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemMedium16x9ToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemLarge16x9ToolbarInViewerMainWindow);
            controlGridMenuItem.Items.Add(MenuItemCustomToolbarInViewerMainWindow);
            controlMenu.Items.Add(controlGridMenuItem);
            controlToggleButtonGrids.Content = controlMenu;
            controlToolBar001.Items.Add(controlToggleButtonGrids);

            // Zoom.
            controlTextBlock003 = new TextBlock();
            controlRunZoom = new Run("Zoom");
            controlTextBlock003.Inlines.Add(controlRunZoom);
            controlToolBar001.Items.Add(controlTextBlock003);
            controlStackPanel004 = new StackPanel { Orientation = Orientation.Horizontal };
            controlButtonZoomOut = new Button { Content = "-" };
            controlButtonZoomOut.Click += OnZoomOutClick;
            controlButtonZoomIn = new Button { Content = "+" };
            controlButtonZoomIn.Click += OnZoomInClick;
            controlStackPanel004.Children.Add(controlButtonZoomOut);
            controlStackPanel004.Children.Add(controlButtonZoomIn);
            controlToolBar001.Items.Add(controlStackPanel004);

            controlSeparator012 = new Separator();
            controlToolBar001.Items.Add(controlSeparator012);

            // Camera control button.
            controlButtonGetCameraControl = new Button();
            controlButtonGetCameraControl.Click += OnMenuWindowCameraControlClick;
            controlStackPanel005 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage007 = new Image();
            controlTextBlock004 = new TextBlock();
            controlRunControl = new Run("Control");
            controlTextBlock004.Inlines.Add(controlRunControl);
            controlStackPanel005.Children.Add(controlImage007);
            controlStackPanel005.Children.Add(controlTextBlock004);
            controlButtonGetCameraControl.Content = controlStackPanel005;
            controlToolBar001.Items.Add(controlButtonGetCameraControl);

            // Manual recording button.
            controlButtonStartRecording = new Button();
            controlButtonStartRecording.Click += OnManualRecordingClick;
            controlStackPanel006 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage008 = new Image();
            controlTextBlock005 = new TextBlock();
            controlRunRecord = new Run("Record");
            controlTextBlock005.Inlines.Add(controlRunRecord);
            controlStackPanel006.Children.Add(controlImage008);
            controlStackPanel006.Children.Add(controlTextBlock005);
            controlButtonStartRecording.Content = controlStackPanel006;
            controlToolBar001.Items.Add(controlButtonStartRecording);

            // Manual recording of all cameras button.
            controlButtonStartRecordingAll = new Button();
            controlButtonStartRecordingAll.Click += OnManualRecordingAllClick;
            controlStackPanelRecordAll = new StackPanel { Orientation = Orientation.Horizontal };
            controlImageRecordAll = new Image();
            controlTextBlockRecordAll = new TextBlock();
            controlRunRecordAll = new Run("Record All");
            controlTextBlockRecordAll.Inlines.Add(controlRunRecordAll);
            controlStackPanelRecordAll.Children.Add(controlImageRecordAll);
            controlStackPanelRecordAll.Children.Add(controlTextBlockRecordAll);
            controlButtonStartRecordingAll.Content = controlStackPanelRecordAll;
            controlToolBar001.Items.Add(controlButtonStartRecordingAll);

            // Still frame capture button.
            controlButtonCaptureStillFrame = new Button();
            controlButtonCaptureStillFrame.Click += OnCaptureStillFrame;
            controlStackPanel007 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage009 = new Image();
            controlTextBlock006 = new TextBlock();
            controlRunCapture = new Run("Capture");
            controlTextBlock006.Inlines.Add(controlRunCapture);
            controlStackPanel007.Children.Add(controlImage009);
            controlStackPanel007.Children.Add(controlTextBlock006);
            controlButtonCaptureStillFrame.Content = controlStackPanel007;
            controlToolBar001.Items.Add(controlButtonCaptureStillFrame);

            // PTZ button.
            controlButtonViewerPTZ = new Button();
            controlButtonViewerPTZ.Click += OnViewerPTZ;
            controlStackPanel009 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage011 = new Image();
            controlTextBlock008 = new TextBlock();
            controlRunViewerPTZ = new Run("PTZ");
            controlTextBlock008.Inlines.Add(controlRunViewerPTZ);
            controlStackPanel009.Children.Add(controlImage011);
            controlStackPanel009.Children.Add(controlTextBlock008);
            controlButtonViewerPTZ.Content = controlStackPanel009;
            controlToolBar001.Items.Add(controlButtonViewerPTZ);

            controlSeparator013 = new Separator();
            controlToolBar001.Items.Add(controlSeparator013);

            // Event search button.
            controlButtonEventSearch = new Button();
            controlButtonEventSearch.Click += OnMenuEditEventSearchClick;
            controlStackPanel008 = new StackPanel { Orientation = Orientation.Horizontal };
            controlImage010 = new Image();
            controlTextBlock007 = new TextBlock();
            controlRunSearch = new Run("Search");
            controlTextBlock007.Inlines.Add(controlRunSearch);
            controlStackPanel008.Children.Add(controlImage010);
            controlStackPanel008.Children.Add(controlTextBlock007);
            controlButtonEventSearch.Content = controlStackPanel008;
            controlToolBar001.Items.Add(controlButtonEventSearch);

            controlToolBarTrayMainWindow.ToolBars.Add(controlToolBar001);
            controlGrid001.Children.Add(controlToolBarTrayMainWindow);

            // Splitter and timeline.
            controlGridSplitterMain = new GridSplitter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ResizeDirection = GridResizeDirection.Rows
            };
            Grid.SetRow(controlGridSplitterMain, 3);
            controlGrid001.Children.Add(controlGridSplitterMain);

            GridTimelineInMainWindow = new Grid();
            Grid.SetRow(GridTimelineInMainWindow, 4);
            controlGrid001.Children.Add(GridTimelineInMainWindow);

            // Status bar.
            controlStatusBarMain = new StatusBar();
            controlStatusBarMain.IsVisibleChanged += StatusBarIsVisibleChanged;
            Grid.SetRow(controlStatusBarMain, 5);
            controlStatusBarItem001 = new StatusBarItem();
            controlTextBlockFrameRate = new TextBlock();
            controlStatusBarItem001.Content = controlTextBlockFrameRate;
            controlStatusBarItem002 = new StatusBarItem();
            controlSeparator014 = new Separator();
            controlStatusBarItem002.Content = controlSeparator014;
            controlStatusBarItem003 = new StatusBarItem();
            controlTextBlockCpuUsage = new TextBlock();
            controlRunCPU = new Run();
            controlTextBlockCpuUsage.Inlines.Add(controlRunCPU);
            controlStatusBarItem003.Content = controlTextBlockCpuUsage;
            controlStatusBarItem004 = new StatusBarItem();
            controlSeparator015 = new Separator();
            controlStatusBarItem004.Content = controlSeparator015;
            controlStatusBarItem005 = new StatusBarItem();
            controlTextBlockVideoWindow = new TextBlock();
            controlRunVideoWindow = new Run();
            controlTextBlockVideoWindow.Inlines.Add(controlRunVideoWindow);
            controlStatusBarItem005.Content = controlTextBlockVideoWindow;
            controlStatusBarItem006 = new StatusBarItem();
            controlSeparator016 = new Separator();
            controlStatusBarItem006.Content = controlSeparator016;
            controlStatusBarItem007 = new StatusBarItem();
            controlTextBlockDisplayEvent = new TextBlock();
            controlRunDisplayEvent = new Run();
            controlTextBlockDisplayEvent.Inlines.Add(controlRunDisplayEvent);
            controlStatusBarItem007.Content = controlTextBlockDisplayEvent;
            controlStatusBarMain.Items.Add(controlStatusBarItem001);
            controlStatusBarMain.Items.Add(controlStatusBarItem002);
            controlStatusBarMain.Items.Add(controlStatusBarItem003);
            controlStatusBarMain.Items.Add(controlStatusBarItem004);
            controlStatusBarMain.Items.Add(controlStatusBarItem005);
            controlStatusBarMain.Items.Add(controlStatusBarItem006);
            controlStatusBarMain.Items.Add(controlStatusBarItem007);
            controlGrid001.Children.Add(controlStatusBarMain);

            // Video layout area.
            controlGridLayout = new Grid { AllowDrop = true };
            controlGridLayout.DragOver += OnGridDragOver;
            controlGridLayout.DragLeave += OnGridDragLeave;
            controlGridLayout.DragEnter += OnGridDragEnter;
            controlGridLayout.Drop += OnGridDrop;
            controlGridLayout.MouseLeftButtonDown += OnMouseLeftButtonDown;
            Grid.SetRow(controlGridLayout, 2);
            controlImageTabIndicator = new Image();
            controlTransformGroup001 = new TransformGroup();
            controlScaleTransform001 = new ScaleTransform();
            controlSkewTransform001 = new SkewTransform();
            controlRotateTransform001 = new RotateTransform();
            controlTranslateTransform001 = new TranslateTransform();
            controlTransformGroup001.Children.Add(controlScaleTransform001);
            controlTransformGroup001.Children.Add(controlSkewTransform001);
            controlTransformGroup001.Children.Add(controlRotateTransform001);
            controlTransformGroup001.Children.Add(controlTranslateTransform001);
            controlImageTabIndicator.RenderTransform = controlTransformGroup001;
            controlGrid001.Children.Add(controlGridLayout);
            Grid.SetRow(controlImageTabIndicator, 2);
            controlGrid001.Children.Add(controlImageTabIndicator);

            Content = controlGrid001;
        }

        /// <summary>
        /// Creates a grid selection menu item.
        /// </summary>
        private MenuItem CreateGridMenuItem(string name, string header)
        {
            // A Name must be a valid identifier, or WPF throws when it is set. Every name passed
            // here contains either "Menubar" or "Toolbar", so the shared handler can tell which of
            // the two grid menus raised a click.
            MenuItem item = new MenuItem { Name = name, Header = header };
            // All eighteen grid items share this one handler, so any new grid size must also be
            // handled there.
            item.Click += OnGridSelectionClick;
            // The item is not added to any parent here. Each caller stores it in a field and then
            // adds it to one of the two grid menus itself.
            return item;
        }

        #endregion Layout Construction Section.
    }
}
