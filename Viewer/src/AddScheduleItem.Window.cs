/*
 * Builds the schedule item dialog in code over the named fields declared in AddScheduleItem.xaml.cs
 * (as MainWindow.InitializeComponent.cs and CameraSettingsTabs.InitializeComponent.cs do for their windows) and wires the
 * dialog's handlers: start, end and duration times with the week days, the recording types list
 * (continuous first, plug-in modes are added later), and the continuous recording settings tab,
 * which is child 0 of the plug-in placement grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Viewer
{
    public sealed partial class AddScheduleItem
    {
        /// <summary>
        /// Builds the dialog layout and wires its event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            // Window.
            windowTitleEditScheduleItem = this;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            Loaded += OnLoaded;
            Closing += OnClosing;

            // Root grid: times, duration, week days, recording types with their settings, buttons.
            controlGrid001 = new Grid { Margin = new Thickness(10) };
            AddColumns(controlGrid001, controlColumnDefinition001 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition002 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition003 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition004 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            AddRows(controlGrid001, controlRowDefinition001 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition002 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition003 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition014 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                controlRowDefinition004 = new RowDefinition { Height = GridLength.Auto });
            Content = controlGrid001;

            controlLabelStartTime = PlaceInGrid(controlGrid001, new Label { Content = "Start time:" }, 0, 0, 1);
            controlViewerTimeEditSpinBoxStartTime = PlaceInGrid(controlGrid001, new TimeEditSpinBox { Margin = new Thickness(0, 3, 10, 3) }, 0, 1, 1);
            controlLabelEndTime = PlaceInGrid(controlGrid001, new Label { Content = "End time:" }, 0, 2, 1);
            controlViewerTimeEditSpinBoxEndTime = PlaceInGrid(controlGrid001, new TimeEditSpinBox { Margin = new Thickness(0, 3, 0, 3), HorizontalAlignment = HorizontalAlignment.Left }, 0, 3, 1);

            // Duration: hour and minute boxes over a read-only frame, with a spin scroll bar.
            controlLabelDuration = PlaceInGrid(controlGrid001, new Label(), 1, 0, 1);
            controlLabelDuration.SetResourceReference(ContentControl.ContentProperty, "controlLabelDuration");
            controlStackPanel001 = PlaceInGrid(controlGrid001, new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) }, 1, 1, 3);
            controlGrid002 = new Grid();
            AddColumns(controlGrid002, controlColumnDefinition005 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition006 = new ColumnDefinition { Width = GridLength.Auto });
            controlStackPanel001.Children.Add(controlGrid002);
            controlTextBoxDuration = PlaceInGrid(controlGrid002, new TextBox { IsReadOnly = true, IsTabStop = false, Focusable = false }, 0, 0, 1);
            controlDockPanel004 = PlaceInGrid(controlGrid002, new DockPanel { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center }, 0, 0, 1);
            controlTextBoxDurationHour = NewDurationBox(controlDurationHourContextMenu = new EditBoxContextMenu());
            controlTextBlock001 = new TextBlock { Text = ":", VerticalAlignment = VerticalAlignment.Center };
            controlTextBoxDurationMinute = NewDurationBox(controlDurationMinuteContextMenu = new EditBoxContextMenu());
            controlDockPanel004.Children.Add(controlTextBoxDurationHour);
            controlDockPanel004.Children.Add(controlTextBlock001);
            controlDockPanel004.Children.Add(controlTextBoxDurationMinute);
            controlViewBox001 = PlaceInGrid(controlGrid002, new Viewbox { Stretch = Stretch.Fill, Height = 22 }, 0, 1, 1);
            // Flipped so that the upper arrow gives +1 (one step up) and the lower one -1.
            controlScrollBarDurationTime = new ScrollBar { Orientation = Orientation.Vertical, Minimum = -1, Maximum = 1, Value = 0, SmallChange = 1, RenderTransformOrigin = new Point(0.5, 0.5) };
            controlTransformGroup001 = new TransformGroup();
            controlTransformGroup001.Children.Add(controlScaleTransform001 = new ScaleTransform(1, -1));
            controlTransformGroup001.Children.Add(controlSkewTransform001 = new SkewTransform());
            controlTransformGroup001.Children.Add(controlRotateTransform001 = new RotateTransform());
            controlTransformGroup001.Children.Add(controlTranslateTransform001 = new TranslateTransform());
            controlScrollBarDurationTime.RenderTransform = controlTransformGroup001;
            controlScrollBarDurationTime.ValueChanged += ScrollDurationValueChanged;
            controlViewBox001.Child = controlScrollBarDurationTime;
            controlButtonAllDay = new Button { Content = "All day", MinWidth = 75, Margin = new Thickness(10, 0, 0, 0) };
            controlButtonAllDay.Click += OnAllDayClick;
            controlStackPanel001.Children.Add(controlButtonAllDay);

            // Week days.
            controlLabelRepeatOn = PlaceInGrid(controlGrid001, new Label { Content = "Repeat on:" }, 2, 0, 1);
            controlDockPanel005 = PlaceInGrid(controlGrid001, new DockPanel { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center }, 2, 1, 3);
            controlDockPanel005.Children.Add(controlCheckBoxMondayShortForm = NewDayBox("Mon"));
            controlDockPanel005.Children.Add(controlCheckBoxTuesdayShortForm = NewDayBox("Tue"));
            controlDockPanel005.Children.Add(controlCheckBoxWednesdayShortForm = NewDayBox("Wed"));
            controlDockPanel005.Children.Add(controlCheckBoxThursdayShortForm = NewDayBox("Thu"));
            controlDockPanel005.Children.Add(controlCheckBoxFridayShortForm = NewDayBox("Fri"));
            controlDockPanel005.Children.Add(controlCheckBoxSaturdayShortForm = NewDayBox("Sat"));
            controlDockPanel005.Children.Add(controlCheckBoxSundayShortForm = NewDayBox("Sun"));

            // Recording types: the continuous item (check box at child 0, text at child 1) is the
            // only one built here; plug-in modes follow it.
            controlListBoxRecordingTypes = PlaceInGrid(controlGrid001, new ListBox { MinWidth = 180, Margin = new Thickness(0, 5, 10, 5) }, 3, 0, 2);
            controlListBoxRecordingTypes.SelectionChanged += RecTypeSelectionChanged;
            controlListBoxItem001 = new ListBoxItem();
            controlStackPanel002 = new StackPanel { Orientation = Orientation.Horizontal };
            controlCheckBoxContinuous = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
            controlCheckBoxContinuous.Checked += OnContinuousCheckBoxChanged;
            controlCheckBoxContinuous.Unchecked += OnContinuousCheckBoxChanged;
            controlTextBlockContinuousRecording001 = new TextBlock { Margin = new Thickness(4, 0, 0, 0) };
            controlTextBlockContinuousRecording001.SetResourceReference(TextBlock.TextProperty, "MsgContinuousRecording");
            controlStackPanel002.Children.Add(controlCheckBoxContinuous);
            controlStackPanel002.Children.Add(controlTextBlockContinuousRecording001);
            controlListBoxItem001.Content = controlStackPanel002;
            controlListBoxRecordingTypes.Items.Add(controlListBoxItem001);

            // Settings of the selected recording type.
            controlGrid003 = PlaceInGrid(controlGrid001, new Grid { Margin = new Thickness(0, 5, 0, 5) }, 3, 2, 2);
            controlGrid004 = new Grid();
            AddRows(controlGrid004, controlRowDefinition005 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition006 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition007 = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            controlGrid003.Children.Add(controlGrid004);
            controlTextBlockContinuousRecording002 = PlaceInGrid(controlGrid004, new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 5) }, 0, 0, 1);
            controlTextBlockContinuousRecording002.SetResourceReference(TextBlock.TextProperty, "MsgContinuousRecording");
            controlTextBlockContinuousRecording002.LayoutTransform = controlScaleTransform002 = new ScaleTransform(1, 1);

            // Motion detection: camera server or storage server.
            controlGridMotionRecMode = PlaceInGrid(controlGrid004, new Grid(), 1, 0, 1);
            AddColumns(controlGridMotionRecMode, controlColumnDefinition007 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition008 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            controlLabelDetectMotionUsing = PlaceInGrid(controlGridMotionRecMode, new Label { Content = "Detect motion using:" }, 0, 0, 1);
            controlComboBoxDetectUsing = PlaceInGrid(controlGridMotionRecMode, new ComboBox { VerticalAlignment = VerticalAlignment.Center }, 0, 1, 1);
            controlComboBoxDetectUsing.Items.Add(controlComboBoxItemCameraServer = new ComboBoxItem { Content = "Camera server" });
            controlComboBoxDetectUsing.Items.Add(controlComboBoxItemStorageServer = new ComboBoxItem { Content = "Storage server" });
            controlComboBoxDetectUsing.SelectionChanged += OnDetectUsingSelectionChanged;

            // Plug-in placement; its child 0 is the continuous recording settings tab.
            controlGridPluginTargetPlacement = PlaceInGrid(controlGrid004, new Grid(), 2, 0, 1);
            controlTabControlContinuous = new TabControl();
            controlGridPluginTargetPlacement.Children.Add(controlTabControlContinuous);
            controlTabItemRecordingSettings = new TabItem();
            controlTabItemRecordingSettings.SetResourceReference(HeaderedContentControl.HeaderProperty, "controlTabItemRecordingSettings");
            controlTabControlContinuous.Items.Add(controlTabItemRecordingSettings);
            controlGrid005 = new Grid { Margin = new Thickness(5) };
            AddRows(controlGrid005, controlRowDefinition008 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition009 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition010 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition011 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition012 = new RowDefinition { Height = GridLength.Auto },
                controlRowDefinition013 = new RowDefinition { Height = GridLength.Auto });
            AddColumns(controlGrid005, controlColumnDefinition009 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition010 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            controlTabItemRecordingSettings.Content = controlGrid005;

            controlLabelAspectRatio = NewLabel(controlGrid005, "controlLabelAspectRatio", 0);
            controlComboBoxAspectRatioContinuous = PlaceInGrid(controlGrid005, new ComboBox { Margin = new Thickness(0, 2, 0, 2) }, 0, 1, 1);
            controlComboBoxAspectRatioContinuous.Items.Add(controlComboBoxItemNotSpecified003 = NewItem(null, "controlComboBoxNotSpecified"));
            controlComboBoxAspectRatioContinuous.Items.Add(controlComboBoxItemAspect4_3 = NewItem("4 : 3", null));
            controlComboBoxAspectRatioContinuous.Items.Add(controlComboBoxItemAspect16_9 = NewItem("16 : 9", null));
            controlComboBoxAspectRatioContinuous.SelectionChanged += OnContinuousAspectRatioSelectionChanged;
            controlComboBoxAspectRatioContinuous.PreviewKeyDown += OnAspectRatioPreviewKeyDown;
            controlComboBoxAspectRatioContinuous.PreviewMouseWheel += OnAspectRatioPreviewMouseWheel;

            // Item order is the order GetResolution maps to the cache values.
            controlLabelResolution = NewLabel(controlGrid005, "controlLabelResolution", 1);
            controlComboBoxResolutionContinuous = PlaceInGrid(controlGrid005, new ComboBox { Margin = new Thickness(0, 2, 0, 2) }, 1, 1, 1);
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItemNotSpecified002 = NewItem(null, "controlComboBoxNotSpecified"));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItemLow001 = NewItem(null, "controlComboBoxItemLow001"));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItemMedium001 = NewItem(null, "controlComboBoxItemMedium001"));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItemHigh001 = NewItem(null, "controlComboBoxItemHigh001"));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItemVeryHigh001 = NewItem(null, "controlComboBoxItemVeryHigh001"));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItem480x270Res001 = NewItem("480x270", null));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItem960x540Res001 = NewItem("960x540", null));
            controlComboBoxResolutionContinuous.Items.Add(controlComboBoxItem1920x1080Res001 = NewItem("1920x1080", null));
            controlComboBoxResolutionContinuous.SelectionChanged += OnContinuousResolutionSelectionChanged;
            controlComboBoxResolutionContinuous.PreviewKeyDown += OnResolutionPreviewKeyDown;
            controlComboBoxResolutionContinuous.PreviewMouseWheel += OnResolutionPreviewMouseWheel;

            // Video formats and frame rates are filled at run time.
            controlLabelVideoFormat = NewLabel(controlGrid005, "controlLabelVideoFormat", 2);
            controlComboBoxVideoFormatContinuous = PlaceInGrid(controlGrid005, new ComboBox { Margin = new Thickness(0, 2, 0, 2) }, 2, 1, 1);
            controlComboBoxVideoFormatContinuous.SelectionChanged += OnContinuousVideoFormatSelectionChanged;

            controlLabelMaximumFrameRate = NewLabel(controlGrid005, "controlLabelMaximumFrameRate", 3);
            controlGrid006 = PlaceInGrid(controlGrid005, new Grid(), 3, 1, 1);
            AddColumns(controlGrid006, controlColumnDefinition011 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                controlColumnDefinition012 = new ColumnDefinition { Width = GridLength.Auto });
            controlComboBoxFrameRateContinuous = PlaceInGrid(controlGrid006, new EditableComboBox { IsEditable = true, Margin = new Thickness(0, 2, 0, 2) }, 0, 0, 1);
            controlComboBoxFrameRateContinuous.SelectionChanged += OnContinuousFrameRateSelectionChanged;
            controlComboBoxFrameRateContinuous.DropDownOpened += OnFrameRateDropDownOpened;
            controlComboBoxFrameRateContinuous.PreviewKeyDown += OnFrameRatePreviewKeyDown;
            controlComboBoxFrameRateContinuous.PreviewTextInput += OnFrameRatePreviewTextInput;
            DataObject.AddPastingHandler(controlComboBoxFrameRateContinuous, OnFrameRatePasting);
            controlLabelFramesPerSec = PlaceInGrid(controlGrid006, new Label(), 0, 1, 1);
            controlLabelFramesPerSec.SetResourceReference(ContentControl.ContentProperty, "controlLabelFramesPerSec");

            controlCheckBoxAudioContinuous = PlaceInGrid(controlGrid005, new CheckBox { Margin = new Thickness(0, 5, 0, 0) }, 4, 0, 2);
            controlCheckBoxAudioContinuous.SetResourceReference(ContentControl.ContentProperty, "controlCheckBoxRecordAudio");
            controlCheckBoxAudioContinuous.Click += OnContinuousAudioClicked;
            controlButtonAdvanced = PlaceInGrid(controlGrid005, new Button { MinWidth = 75, Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Right }, 5, 1, 1);
            controlButtonAdvanced.SetResourceReference(ContentControl.ContentProperty, "controlButtonAdvanced");
            controlButtonAdvanced.Click += OnAdvancedContinuousRecordingSettingsClick;
            controlCheckBoxStreamingRec = PlaceInGrid(controlGrid005, new CheckBox { Content = "Streaming for recording", Margin = new Thickness(0, 5, 10, 0), VerticalAlignment = VerticalAlignment.Center }, 5, 0, 1);
            controlCheckBoxStreamingRec.Click += OnStreamingForRecordingClick;

            // OK and Cancel.
            controlGrid007 = PlaceInGrid(controlGrid001, new Grid { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) }, 4, 0, 4);
            AddColumns(controlGrid007, controlColumnDefinition013 = new ColumnDefinition { Width = GridLength.Auto },
                controlColumnDefinition014 = new ColumnDefinition { Width = GridLength.Auto });
            controlButtonOk = PlaceInGrid(controlGrid007, new Button { MinWidth = 75, Margin = new Thickness(0, 0, 5, 0), IsDefault = true }, 0, 0, 1);
            controlButtonOk.SetResourceReference(ContentControl.ContentProperty, "controlButtonOk");
            controlButtonOk.Click += OnOkClick;
            controlButtonCancel = PlaceInGrid(controlGrid007, new Button { MinWidth = 75, IsCancel = true }, 0, 1, 1);
            controlButtonCancel.SetResourceReference(ContentControl.ContentProperty, "controlButtonCancel");
        }

        /// <summary>
        /// Sets the row, column and span, then adds the element last to the grid's children, so
        /// later elements draw over earlier ones in the same cell; the read-only duration TextBox
        /// sits under the hour and minute panel this way. The element is returned so callers can
        /// assign the field in the same expression.
        /// </summary>
        private static T PlaceInGrid<T>(Grid grid, T element, int row, int column, int columnSpan) where T : UIElement
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, columnSpan);
            grid.Children.Add(element);
            return element;
        }

        /// <summary>
        /// Rows are appended in argument order, so argument position sets the index: in the root
        /// grid controlRowDefinition014 is passed fourth and becomes row 3.
        /// </summary>
        private static void AddRows(Grid grid, params RowDefinition[] rows)
        {
            foreach (RowDefinition row in rows)
            {
                grid.RowDefinitions.Add(row);
            }
        }

        /// <summary>
        /// As with AddRows, argument order gives the column index.
        /// </summary>
        private static void AddColumns(Grid grid, params ColumnDefinition[] columns)
        {
            foreach (ColumnDefinition column in columns)
            {
                grid.ColumnDefinitions.Add(column);
            }
        }

        private static Label NewLabel(Grid grid, string textKey, int row)
        {
            // Labels made here always sit in column 0 with span 1, beside the value in column 1 of
            // the same row.
            Label label = PlaceInGrid(grid, new Label(), row, 0, 1);
            label.SetResourceReference(ContentControl.ContentProperty, textKey);
            return label;
        }

        /// <summary>A combo box item showing the text, or the application text of textKey.</summary>
        private static ComboBoxItem NewItem(string text, string textKey)
        {
            // The literal text is set first, and a non-null textKey replaces it with a resource
            // reference: NewItem("4 : 3", null) shows the literal, while NewItem(null,
            // "controlComboBoxNotSpecified") shows the resource text.
            ComboBoxItem item = new ComboBoxItem { Content = text };
            if (textKey != null)
            {
                item.SetResourceReference(ContentControl.ContentProperty, textKey);
            }
            return item;
        }

        private static CheckBox NewDayBox(string text)
        {
            // The right margin of 8 spaces the seven day boxes apart in their dock panel.
            return new CheckBox { Content = text, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
        }

        /// <summary>An hour or minute box of the duration: two digits, checked as typed or pasted.</summary>
        private TextBox NewDurationBox(EditBoxContextMenu contextMenu)
        {
            // Borderless and transparent so the box blends into the read-only frame beneath it.
            // MaxLength caps input at two characters, and the pasting handler covers pasted text.
            TextBox box = new TextBox { Text = "00", MaxLength = 2, BorderThickness = new Thickness(0), Background = Brushes.Transparent, ContextMenu = contextMenu };
            box.PreviewTextInput += OnDurationPreviewTextInput;
            DataObject.AddPastingHandler(box, OnDurationPastingHandler);
            box.LostFocus += TimeLostFocus;
            box.GotFocus += TimeGotFocus;
            box.PreviewKeyDown += TimePreviewKeyDown;
            return box;
        }
    }
}
