#pragma warning disable 1591

namespace Viewer {
    
    
    /// <summary>
    /// RecordingSchedules
    /// </summary>
    public sealed partial class RecordingSchedules : System.Windows.Window, System.IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line hidden
        /// <summary>
        /// IComponentConnector.Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.windowTitleRecordingSchedules = ((Viewer.RecordingSchedules)(target));
            
            #line 56 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.Loaded += new System.Windows.RoutedEventHandler(this.OnWindowLoaded);
            
            #line default
            #line hidden
            
            #line 58 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.Deactivated += new System.EventHandler(this.OnWindowDeactivated);
            
            #line default
            #line hidden
            
            #line 59 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.Closed += new System.EventHandler(this.OnClosed);
            
            #line default
            #line hidden
            
            #line 60 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnRecordingSchedulesKeyDown);
            
            #line default
            #line hidden
            
            #line 63 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnWindowSizeChanged);
            
            #line default
            #line hidden
            
            #line 65 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.StateChanged += new System.EventHandler(this.OnWindowStateChanged);
            
            #line default
            #line hidden
            
            #line 66 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.Activated += new System.EventHandler(this.OnWindowActivated);
            
            #line default
            #line hidden
            
            #line 67 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.windowTitleRecordingSchedules.Closing += new System.ComponentModel.CancelEventHandler(this.OnDialogClosing);
            
            #line default
            #line hidden
            return;
            case 4:
            this.controlGrid001 = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.controlRowDefinition001 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 6:
            this.controlRowDefinition002 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 7:
            this.controlTabControlRecordingSchedules = ((System.Windows.Controls.TabControl)(target));
            
            #line 87 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTabControlRecordingSchedules.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnTabControlSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 8:
            this.controlTabItemRepeating = ((System.Windows.Controls.TabItem)(target));
            return;
            case 9:
            this.controlGrid002 = ((System.Windows.Controls.Grid)(target));
            return;
            case 10:
            this.controlRowDefinition003 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 11:
            this.controlRowDefinition004 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 12:
            this.controlGrid003 = ((System.Windows.Controls.Grid)(target));
            return;
            case 13:
            this.controlColumnDefinition001 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 14:
            this.controlColumnDefinition002 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 15:
            this.controlColumnDefinition003 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 16:
            this.controlColumnDefinition004 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 17:
            this.controlColumnDefinition005 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 18:
            this.controlLabelZoom001 = ((System.Windows.Controls.Label)(target));
            return;
            case 19:
            this.controlButtonAddScheduleItem = ((System.Windows.Controls.Button)(target));
            
            #line 124 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonAddScheduleItem.Click += new System.Windows.RoutedEventHandler(this.OnAddScheduleItemClick);
            
            #line default
            #line hidden
            return;
            case 20:
            this.controlButtonEdit001 = ((System.Windows.Controls.Button)(target));
            
            #line 127 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonEdit001.Click += new System.Windows.RoutedEventHandler(this.OnEditScheduleItemClick);
            
            #line default
            #line hidden
            return;
            case 21:
            this.controlButtonDelete001 = ((System.Windows.Controls.Button)(target));
            
            #line 130 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonDelete001.Click += new System.Windows.RoutedEventHandler(this.OnDeleteScheduleClick);
            
            #line default
            #line hidden
            return;
            case 22:
            this.controlSliderNormal = ((System.Windows.Controls.Slider)(target));
            
            #line 142 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlSliderNormal.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnSliderMouseWheel);
            
            #line default
            #line hidden
            
            #line 143 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlSliderNormal.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnZoomSliderNormalValueChanged);
            
            #line default
            #line hidden
            return;
            case 23:
            this.controlGrid004 = ((System.Windows.Controls.Grid)(target));
            return;
            case 24:
            this.controlRowDefinition005 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 25:
            this.controlRowDefinition006 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 26:
            this.controlColumnDefinition006 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 27:
            this.controlColumnDefinition007 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 28:
            this.controlGrid005 = ((System.Windows.Controls.Grid)(target));
            return;
            case 29:
            this.controlRowDefinition007 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 30:
            this.controlRowDefinition008 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 31:
            this.controlColumnDefinition008 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 32:
            this.controlColumnDefinition009 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 33:
            this.controlLabelsSearchFor001 = ((System.Windows.Controls.Label)(target));
            return;
            case 34:
            this.controlBorder001 = ((System.Windows.Controls.Border)(target));
            return;
            case 35:
            this.controlDockPanel001 = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 36:
            this.controlButtonCancel001 = ((System.Windows.Controls.Button)(target));
            
            #line 176 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonCancel001.Click += new System.Windows.RoutedEventHandler(this.OnSearchCancelClickNormal);
            
            #line default
            #line hidden
            return;
            case 37:
            this.controlTextBoxNameOrTagOrStatus001 = ((System.Windows.Controls.TextBox)(target));
            
            #line 177 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnTextChangedNormal);
            
            #line default
            #line hidden
            
            #line 178 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnKeyUpNormal);
            
            #line default
            #line hidden
            
            #line 179 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDownNormal);
            
            #line default
            #line hidden
            
            #line 180 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDownNormal);
            
            #line default
            #line hidden
            
            #line 181 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.LostFocus += new System.Windows.RoutedEventHandler(this.OnSearchLostFocusNormal);
            
            #line default
            #line hidden
            
            #line 182 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.GotFocus += new System.Windows.RoutedEventHandler(this.OnSearchGotFocus);
            
            #line default
            #line hidden
            
            #line 183 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus001.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.OnSearchGotKeyboardFocus);
            
            #line default
            #line hidden
            return;
            case 38:
            this.controlTagStatus1ContextMenu = ((EditBoxContextMenu)(target));
            return;
            case 39:
            this.controlBorder002 = ((System.Windows.Controls.Border)(target));
            return;
            case 40:
            this.controlComboBoxCamStatusNormal = ((System.Windows.Controls.ComboBox)(target));
            
            #line 218 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamStatusNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnStatusSelectionChangedNormal);
            
            #line default
            #line hidden
            return;
            case 41:
            this.controlComboBoxItemAllStatus001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 42:
            this.controlComboBoxItemRecording001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 43:
            this.controlComboBoxItemMonitoring001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 44:
            this.controlComboBoxItemConnecting001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 45:
            this.controlComboBoxItemIdle001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 46:
            this.controlComboBoxItemDisabled001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 47:
            this.controlComboBoxItemError001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 48:
            this.controlComboBoxItemUnlicensed001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 49:
            this.controlComboBoxCamModelNormal = ((System.Windows.Controls.ComboBox)(target));
            
            #line 250 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamModelNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnModelSelectionChangedNormal);
            
            #line default
            #line hidden
            return;
            case 50:
            this.controlComboBoxItemAllCameras001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 51:
            this.controlComboBoxCamTagsNormal = ((System.Windows.Controls.ComboBox)(target));
            
            #line 264 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamTagsNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnNormalTagSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 52:
            this.controlComboBoxSSGNameNormal = ((System.Windows.Controls.ComboBox)(target));
            
            #line 282 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxSSGNameNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnSSGNameSelectionChangedNormal);
            
            #line default
            #line hidden
            return;
            case 53:
            this.controlComboBoxItemAllGroups001 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 54:
            this.controlButtonSearchNormal = ((System.Windows.Controls.Button)(target));
            
            #line 300 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonSearchNormal.Click += new System.Windows.RoutedEventHandler(this.OnSearchClickNormal);
            
            #line default
            #line hidden
            return;
            case 55:
            this.controlContextMenu001 = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 56:
            this.controlMenuItemNameOrTagOrStatus001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 307 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemNameOrTagOrStatus001.Click += new System.Windows.RoutedEventHandler(this.OnNameTagStatusClickNormal);
            
            #line default
            #line hidden
            return;
            case 57:
            this.controlMenuItemCameraName001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 308 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraName001.Click += new System.Windows.RoutedEventHandler(this.OnCamNameClickNormal);
            
            #line default
            #line hidden
            return;
            case 58:
            this.controlMenuItemTag001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 309 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemTag001.Click += new System.Windows.RoutedEventHandler(this.OnTagClickNormal);
            
            #line default
            #line hidden
            return;
            case 59:
            this.controlMenuItemCameraStatus001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 310 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraStatus001.Click += new System.Windows.RoutedEventHandler(this.OnCamStatusClickNormal);
            
            #line default
            #line hidden
            return;
            case 60:
            this.controlMenuItemCameraModel001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 311 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraModel001.Click += new System.Windows.RoutedEventHandler(this.OnCamModelClickNormal);
            
            #line default
            #line hidden
            return;
            case 61:
            this.controlMenuItemCameraHostNameOrIP001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 312 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraHostNameOrIP001.Click += new System.Windows.RoutedEventHandler(this.OnCamHostNameOrIPClickNormal);
            
            #line default
            #line hidden
            return;
            case 62:
            this.controlMenuItemStorageServerGroupName001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 313 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemStorageServerGroupName001.Click += new System.Windows.RoutedEventHandler(this.OnStorageServerGroupNameClickNormal);
            
            #line default
            #line hidden
            return;
            case 63:
            this.controlGrid006 = ((System.Windows.Controls.Grid)(target));
            return;
            case 64:
            this.controlColumnDefinition010 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 65:
            this.controlColumnDefinition011 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 66:
            this.controlImage001 = ((System.Windows.Controls.Image)(target));
            return;
            case 67:
            this.controlPath001 = ((System.Windows.Shapes.Path)(target));
            return;
            case 68:
            this.controlScrollViewerHeaderNormal = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 69:
            this.controlGridHeaderNormal = ((System.Windows.Controls.Grid)(target));
            return;
            case 70:
            this.controlScrollViewerListNormal = ((System.Windows.Controls.ScrollViewer)(target));
            
            #line 358 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerListNormal.ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(this.OnNormalCamlistScrollChange);
            
            #line default
            #line hidden
            return;
            case 71:
            this.controlListBoxCamerasNormal = ((System.Windows.Controls.ListBox)(target));
            
            #line 373 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxCamerasNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnCamListSelectionChanged);
            
            #line default
            #line hidden
            
            #line 374 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxCamerasNormal.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCamListAreaMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 72:
            this.controlContextMenu002 = ((System.Windows.Controls.ContextMenu)(target));
            
            #line 377 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlContextMenu002.Loaded += new System.Windows.RoutedEventHandler(this.OnNormalCamItemContextMenuLoaded);
            
            #line default
            #line hidden
            return;
            case 73:
            this.controlMenuItemAddToLayout001 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 74:
            this.controlMenuItemUpdateThumbnail001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 395 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemUpdateThumbnail001.Click += new System.Windows.RoutedEventHandler(this.OnUpdateThumbnailClick);
            
            #line default
            #line hidden
            return;
            case 75:
            this.controlMenuItemProperties001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 404 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemProperties001.Click += new System.Windows.RoutedEventHandler(this.OnPropertiesClickNormal);
            
            #line default
            #line hidden
            return;
            case 76:
            this.controlMenuItemRecordingSchedule001 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 77:
            this.controlMenuItemRecentEvents001 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 410 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemRecentEvents001.Click += new System.Windows.RoutedEventHandler(this.OnRecentEventsClickNormal);
            
            #line default
            #line hidden
            return;
            case 78:
            this.controlScrollViewerSchedAreaNormal = ((System.Windows.Controls.ScrollViewer)(target));
            
            #line 514 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerSchedAreaNormal.ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(this.OnScrollChangedNormal);
            
            #line default
            #line hidden
            
            #line 515 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerSchedAreaNormal.GotFocus += new System.Windows.RoutedEventHandler(this.OnSchedAreaGotFocus);
            
            #line default
            #line hidden
            return;
            case 79:
            this.controlGridSchedAreaNormal = ((System.Windows.Controls.Grid)(target));
            
            #line 519 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlGridSchedAreaNormal.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnSchedAreaMouseMove);
            
            #line default
            #line hidden
            return;
            case 80:
            this.controlListBoxSchedNormal = ((System.Windows.Controls.ListBox)(target));
            
            #line 521 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedNormal.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSchedPreviewMouseRightButtonDown);
            
            #line default
            #line hidden
            
            #line 530 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedNormal.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnCamSchedSelectionChanged);
            
            #line default
            #line hidden
            
            #line 532 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedNormal.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSchedAreaMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 81:
            this.controlRectangleNormal = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 555 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlRectangleNormal.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseMove);
            
            #line default
            #line hidden
            
            #line 556 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlRectangleNormal.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseLeave);
            
            #line default
            #line hidden
            return;
            case 82:
            this.controlTabItemSpecial = ((System.Windows.Controls.TabItem)(target));
            return;
            case 83:
            this.controlGrid007 = ((System.Windows.Controls.Grid)(target));
            return;
            case 84:
            this.controlRowDefinition009 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 85:
            this.controlRowDefinition010 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 86:
            this.controlColumnDefinition012 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 87:
            this.controlColumnDefinition013 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 88:
            this.controlStackPanel001 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 89:
            this.controlLabelStorageServerGroupColon = ((System.Windows.Controls.Label)(target));
            return;
            case 90:
            this.controlComboBoxSsgName = ((System.Windows.Controls.ComboBox)(target));
            
            #line 586 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxSsgName.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnSsgSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 91:
            this.controlGrid008 = ((System.Windows.Controls.Grid)(target));
            return;
            case 92:
            this.controlRowDefinition011 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 93:
            this.controlRowDefinition012 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 94:
            this.controlGrid009 = ((System.Windows.Controls.Grid)(target));
            return;
            case 95:
            this.controlRowDefinition013 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 96:
            this.controlRowDefinition014 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 97:
            this.controlRowDefinition015 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 98:
            this.controlRowDefinition016 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 99:
            this.controlLabel1ScheduleType = ((System.Windows.Controls.Label)(target));
            return;
            case 100:
            this.controlScaleTransform001 = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 101:
            this.controlListBoxSpecialTypes = ((System.Windows.Controls.ListBox)(target));
            
            #line 634 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSpecialTypes.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnSpecialTypesSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 102:
            this.controlGrid010 = ((System.Windows.Controls.Grid)(target));
            return;
            case 103:
            this.controlColumnDefinition014 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 104:
            this.controlColumnDefinition015 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 105:
            this.controlColumnDefinition016 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 106:
            this.controlButtonAdd001 = ((System.Windows.Controls.Button)(target));
            
            #line 648 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonAdd001.Click += new System.Windows.RoutedEventHandler(this.OnAddScheduleTypeClick);
            
            #line default
            #line hidden
            return;
            case 107:
            this.controlButtonEdit002 = ((System.Windows.Controls.Button)(target));
            
            #line 651 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonEdit002.Click += new System.Windows.RoutedEventHandler(this.OnEditScheduleTypeClick);
            
            #line default
            #line hidden
            return;
            case 108:
            this.controlButtonDelete002 = ((System.Windows.Controls.Button)(target));
            
            #line 654 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonDelete002.Click += new System.Windows.RoutedEventHandler(this.OnDeleteScheduleTypeClick);
            
            #line default
            #line hidden
            return;
            case 109:
            this.controlTextBlockSelectSchedule = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 110:
            this.controlGrid011 = ((System.Windows.Controls.Grid)(target));
            return;
            case 111:
            this.controlRowDefinition017 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 112:
            this.controlRowDefinition018 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 113:
            this.controlRowDefinition019 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 114:
            this.controlRowDefinition020 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 115:
            this.controlLabel2Days = ((System.Windows.Controls.Label)(target));
            return;
            case 116:
            this.controlScaleTransform002 = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 117:
            this.controlListBoxSpecialDates = ((System.Windows.Controls.ListBox)(target));
            
            #line 699 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSpecialDates.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnDatesSelectionChanged);
            
            #line default
            #line hidden
            
            #line 700 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSpecialDates.LostFocus += new System.Windows.RoutedEventHandler(this.OnSpecialDatesLostFocus);
            
            #line default
            #line hidden
            
            #line 701 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSpecialDates.GotFocus += new System.Windows.RoutedEventHandler(this.OnSpecialDatesGotFocus);
            
            #line default
            #line hidden
            return;
            case 118:
            this.controlGrid012 = ((System.Windows.Controls.Grid)(target));
            return;
            case 119:
            this.controlColumnDefinition017 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 120:
            this.controlColumnDefinition018 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 121:
            this.controlButtonAdd002 = ((System.Windows.Controls.Button)(target));
            
            #line 713 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonAdd002.Click += new System.Windows.RoutedEventHandler(this.OnAddDateClick);
            
            #line default
            #line hidden
            return;
            case 122:
            this.controlButtonDelete003 = ((System.Windows.Controls.Button)(target));
            
            #line 716 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonDelete003.Click += new System.Windows.RoutedEventHandler(this.OnDeleteDateClick);
            
            #line default
            #line hidden
            return;
            case 123:
            this.controlTextBlockDaysToUse = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 124:
            this.controlGrid013 = ((System.Windows.Controls.Grid)(target));
            return;
            case 125:
            this.controlRowDefinition021 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 126:
            this.controlRowDefinition022 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 127:
            this.controlRowDefinition023 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 128:
            this.controlLabel3Schedule = ((System.Windows.Controls.Label)(target));
            return;
            case 129:
            this.controlScaleTransform003 = ((System.Windows.Media.ScaleTransform)(target));
            return;
            case 130:
            this.controlGrid014 = ((System.Windows.Controls.Grid)(target));
            return;
            case 131:
            this.controlColumnDefinition019 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 132:
            this.controlColumnDefinition020 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 133:
            this.controlColumnDefinition021 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 134:
            this.controlColumnDefinition022 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 135:
            this.controlColumnDefinition023 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 136:
            this.controlColumnDefinition024 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 137:
            this.controlColumnDefinition025 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 138:
            this.controlButtonAdd003 = ((System.Windows.Controls.Button)(target));
            
            #line 757 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonAdd003.Click += new System.Windows.RoutedEventHandler(this.OnAddScheduleItemClick);
            
            #line default
            #line hidden
            return;
            case 139:
            this.controlButtonEdit003 = ((System.Windows.Controls.Button)(target));
            
            #line 760 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonEdit003.Click += new System.Windows.RoutedEventHandler(this.OnEditScheduleItemClick);
            
            #line default
            #line hidden
            return;
            case 140:
            this.controlButtonDelete004 = ((System.Windows.Controls.Button)(target));
            
            #line 763 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonDelete004.Click += new System.Windows.RoutedEventHandler(this.OnDeleteScheduleClick);
            
            #line default
            #line hidden
            return;
            case 141:
            this.controlButtonUseWeeklySchedule = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 766 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonUseWeeklySchedule.Click += new System.Windows.RoutedEventHandler(this.OnUseWeeklyClick);
            
            #line default
            #line hidden
            return;
            case 142:
            this.controlButtonImport = ((System.Windows.Controls.Button)(target));
            
            #line 768 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonImport.Click += new System.Windows.RoutedEventHandler(this.OnImportClick);
            
            #line default
            #line hidden
            return;
            case 143:
            this.controlLabelZoom002 = ((System.Windows.Controls.Label)(target));
            return;
            case 144:
            this.controlSliderSpecial = ((System.Windows.Controls.Slider)(target));
            
            #line 787 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlSliderSpecial.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnZoomSliderSpecialValueChanged);
            
            #line default
            #line hidden
            
            #line 788 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlSliderSpecial.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnSliderMouseWheel);
            
            #line default
            #line hidden
            return;
            case 145:
            this.controlGrid015 = ((System.Windows.Controls.Grid)(target));
            return;
            case 146:
            this.controlRowDefinition024 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 147:
            this.controlRowDefinition025 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 148:
            this.controlColumnDefinition026 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 149:
            this.controlColumnDefinition027 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 150:
            this.controlGrid016 = ((System.Windows.Controls.Grid)(target));
            return;
            case 151:
            this.controlRowDefinition026 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 152:
            this.controlRowDefinition027 = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 153:
            this.controlColumnDefinition028 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 154:
            this.controlColumnDefinition029 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 155:
            this.controlLabelsSearchFor002 = ((System.Windows.Controls.Label)(target));
            return;
            case 156:
            this.controlGridDummy002 = ((System.Windows.Controls.Grid)(target));
            return;
            case 157:
            this.controlBorder003 = ((System.Windows.Controls.Border)(target));
            return;
            case 158:
            this.controlDockPanel002 = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 159:
            this.controlButtonCancel002 = ((System.Windows.Controls.Button)(target));
            
            #line 819 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonCancel002.Click += new System.Windows.RoutedEventHandler(this.OnSearchCancelClickSpecial);
            
            #line default
            #line hidden
            return;
            case 160:
            this.controlTextBoxNameOrTagOrStatus002 = ((System.Windows.Controls.TextBox)(target));
            
            #line 820 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnTextChangedSpecial);
            
            #line default
            #line hidden
            
            #line 821 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnKeyUpSpecial);
            
            #line default
            #line hidden
            
            #line 822 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDownSpecial);
            
            #line default
            #line hidden
            
            #line 823 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDownSpecial);
            
            #line default
            #line hidden
            
            #line 824 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.LostFocus += new System.Windows.RoutedEventHandler(this.OnSearchLostFocusSpecial);
            
            #line default
            #line hidden
            
            #line 825 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.GotFocus += new System.Windows.RoutedEventHandler(this.OnSearchGotFocus);
            
            #line default
            #line hidden
            
            #line 826 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlTextBoxNameOrTagOrStatus002.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.OnSearchGotKeyboardFocus);
            
            #line default
            #line hidden
            return;
            case 161:
            this.controlTagStatus2ContextMenu = ((EditBoxContextMenu)(target));
            return;
            case 162:
            this.controlBorder004 = ((System.Windows.Controls.Border)(target));
            return;
            case 163:
            this.controlComboBoxCamStatusSpecial = ((System.Windows.Controls.ComboBox)(target));
            
            #line 861 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamStatusSpecial.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnStatusSelectionChangedSpecial);
            
            #line default
            #line hidden
            return;
            case 164:
            this.controlComboBoxItemAllStatus002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 165:
            this.controlComboBoxItemRecording002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 166:
            this.controlComboBoxItemMonitoring002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 167:
            this.controlComboBoxItemConnecting002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 168:
            this.controlComboBoxItemIdle002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 169:
            this.controlComboBoxItemDisabled002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 170:
            this.controlComboBoxItemError002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 171:
            this.controlComboBoxItemUnlicensed002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 172:
            this.controlComboBoxCamModelSpecial = ((System.Windows.Controls.ComboBox)(target));
            
            #line 893 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamModelSpecial.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnModelSelectionChangedSpecial);
            
            #line default
            #line hidden
            return;
            case 173:
            this.controlComboBoxItemAllCameras002 = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 174:
            this.controlComboBoxCamTagsSpecial = ((System.Windows.Controls.ComboBox)(target));
            
            #line 907 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlComboBoxCamTagsSpecial.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnSpecialTagSelectionChanged);
            
            #line default
            #line hidden
            return;
            case 175:
            this.controlButtonSearchSpecial = ((System.Windows.Controls.Button)(target));
            
            #line 913 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonSearchSpecial.Click += new System.Windows.RoutedEventHandler(this.OnSearchClickSpecial);
            
            #line default
            #line hidden
            return;
            case 176:
            this.controlContextMenu003 = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 177:
            this.controlMenuItemNameOrTagOrStatus002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 919 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemNameOrTagOrStatus002.Click += new System.Windows.RoutedEventHandler(this.OnNameTagStatusClickSpecial);
            
            #line default
            #line hidden
            return;
            case 178:
            this.controlMenuItemCameraName002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 920 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraName002.Click += new System.Windows.RoutedEventHandler(this.OnCamNameClickSpecial);
            
            #line default
            #line hidden
            return;
            case 179:
            this.controlMenuItemTag002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 921 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemTag002.Click += new System.Windows.RoutedEventHandler(this.OnTagClickSpecial);
            
            #line default
            #line hidden
            return;
            case 180:
            this.controlMenuItemCameraStatus002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 922 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraStatus002.Click += new System.Windows.RoutedEventHandler(this.OnCamStatusClickSpecial);
            
            #line default
            #line hidden
            return;
            case 181:
            this.controlMenuItemCameraModel002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 923 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraModel002.Click += new System.Windows.RoutedEventHandler(this.OnCamModelClickSpecial);
            
            #line default
            #line hidden
            return;
            case 182:
            this.controlMenuItemCameraHostNameOrIP002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 924 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemCameraHostNameOrIP002.Click += new System.Windows.RoutedEventHandler(this.OnCamHostNameOrIPClickSpecial);
            
            #line default
            #line hidden
            return;
            case 183:
            this.controlGrid017 = ((System.Windows.Controls.Grid)(target));
            return;
            case 184:
            this.controlColumnDefinition030 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 185:
            this.controlColumnDefinition031 = ((System.Windows.Controls.ColumnDefinition)(target));
            return;
            case 186:
            this.controlImage002 = ((System.Windows.Controls.Image)(target));
            return;
            case 187:
            this.controlPath002 = ((System.Windows.Shapes.Path)(target));
            return;
            case 188:
            this.controlScrollViewerHeaderSpecial = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 189:
            this.controlGridHeaderSpecial = ((System.Windows.Controls.Grid)(target));
            return;
            case 190:
            this.controlBorder005 = ((System.Windows.Controls.Border)(target));
            return;
            case 191:
            this.controlScrollViewerListSpecial = ((System.Windows.Controls.ScrollViewer)(target));
            
            #line 968 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerListSpecial.ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(this.OnSpecialCamlistScrollChanged);
            
            #line default
            #line hidden
            return;
            case 192:
            this.controlListBoxCamerasSpecial = ((System.Windows.Controls.ListBox)(target));
            
            #line 983 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxCamerasSpecial.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnCamListSelectionChanged);
            
            #line default
            #line hidden
            
            #line 984 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxCamerasSpecial.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnCamListAreaMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 193:
            this.controlContextMenu004 = ((System.Windows.Controls.ContextMenu)(target));
            
            #line 987 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlContextMenu004.Loaded += new System.Windows.RoutedEventHandler(this.OnSpecialCamItemContextMenuLoaded);
            
            #line default
            #line hidden
            return;
            case 194:
            this.controlMenuItemAddToLayout002 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 195:
            this.controlMenuItemUpdateThumbnail002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 1004 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemUpdateThumbnail002.Click += new System.Windows.RoutedEventHandler(this.OnUpdateThumbnailClick);
            
            #line default
            #line hidden
            return;
            case 196:
            this.controlMenuItemProperties002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 1013 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemProperties002.Click += new System.Windows.RoutedEventHandler(this.OnPropertiesClickSpecial);
            
            #line default
            #line hidden
            return;
            case 197:
            this.controlMenuItemRecordingSchedule002 = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 198:
            this.controlMenuItemRecentEvents002 = ((System.Windows.Controls.MenuItem)(target));
            
            #line 1019 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlMenuItemRecentEvents002.Click += new System.Windows.RoutedEventHandler(this.OnRecentEventsClickSpecial);
            
            #line default
            #line hidden
            return;
            case 199:
            this.controlScrollViewerSchedAreaSpecial = ((System.Windows.Controls.ScrollViewer)(target));
            
            #line 1123 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerSchedAreaSpecial.ScrollChanged += new System.Windows.Controls.ScrollChangedEventHandler(this.OnScrollChangedSpecial);
            
            #line default
            #line hidden
            
            #line 1124 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlScrollViewerSchedAreaSpecial.GotFocus += new System.Windows.RoutedEventHandler(this.OnSchedAreaGotFocus);
            
            #line default
            #line hidden
            return;
            case 200:
            this.controlGridSchedAreaSpecial = ((System.Windows.Controls.Grid)(target));
            
            #line 1128 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlGridSchedAreaSpecial.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnSchedAreaMouseMove);
            
            #line default
            #line hidden
            return;
            case 201:
            this.controlListBoxSchedSpecial = ((System.Windows.Controls.ListBox)(target));
            
            #line 1130 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedSpecial.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSchedPreviewMouseRightButtonDown);
            
            #line default
            #line hidden
            
            #line 1139 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedSpecial.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnCamSchedSelectionChanged);
            
            #line default
            #line hidden
            
            #line 1141 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlListBoxSchedSpecial.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnSchedAreaMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 202:
            this.controlRectangleSpecial = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 1164 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlRectangleSpecial.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseMove);
            
            #line default
            #line hidden
            
            #line 1165 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlRectangleSpecial.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnGridLineMouseLeave);
            
            #line default
            #line hidden
            return;
            case 203:
            this.controlButtonClose = ((System.Windows.Controls.Button)(target));
            
            #line 1182 "..\..\ViewerPages\RecordingSchedules.xaml"
            this.controlButtonClose.Click += new System.Windows.RoutedEventHandler(this.OnCloseClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
