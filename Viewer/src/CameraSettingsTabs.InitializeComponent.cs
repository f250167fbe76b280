/*
 * Builds the camera settings tab control entirely in code, as four tabs: image adjustment, focus
 * and speed, external outputs, and plugin options. Each tab comes from its own Build method, which
 * creates layout grids with NewGrid, places children in grid cells with Cell, and stores every
 * element it creates in one of the internal fields so other members of the partial class can reach
 * it later. The same methods attach the controls' events to handlers defined on the class; the
 * seven sliders share one set of handlers through HookSlider. The fields stay null until
 * InitializeComponent runs, and the order of the Items.Add calls there fixes the left-to-right
 * order of the tabs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Viewer
{
    public sealed partial class CameraSettingsTabs : TabControl
    {
        /// <summary>
        /// Self-reference to the tab control, assigned `this` at the start of InitializeComponent,
        /// so it is null only before that call.
        /// </summary>
        internal CameraSettingsTabs controlTabControlCameraSettingsTabs;

        /// <summary>
        /// The four tabs, assigned as each Build method returns and in the same order they are
        /// added to Items, so this one is at index 0 and the plugin tab at index 3.
        /// </summary>
        internal TabItem controlTabItemImageAdjustment;
        internal TabItem controlTabItemFocus;
        internal TabItem controlTabItemExternalOutputs;
        internal TabItem controlTabItemPluginOptions;

        /// <summary>
        /// Numbered layout grids. Grids 020 to 023 are the single-column root grids of the four
        /// tabs in tab order; the others are inner grids, mostly nested in pairs inside a named row
        /// grid, such as 003 and 004 inside 002.
        /// </summary>
        internal Grid controlGrid001, controlGrid002, controlGrid003, controlGrid004, controlGrid005, controlGrid006,
                      controlGrid007, controlGrid008, controlGrid009, controlGrid010, controlGrid011, controlGrid012,
                      controlGrid013, controlGrid014, controlGrid015, controlGrid016, controlGrid017, controlGrid018,
                      controlGrid019, controlGrid020, controlGrid021, controlGrid022, controlGrid023, controlGrid024,
                      controlGrid025;
        /// <summary>
        /// Named grids that each hold one row or section of a tab; each is assigned exactly once
        /// during InitializeComponent.
        /// </summary>
        internal Grid GridSettingOptionInCameraSettingsTabs;
        internal Grid controlGridCompensationControls;
        internal Grid controlGridMeteringModeControl;
        internal Grid controlGridManualExposure;
        internal Grid controlGridTVShutter;
        internal Grid controlGridAVAperture;
        internal Grid GridDefogControlInCameraSettingsTabs;
        internal Grid GridClearIrModeControlInCameraSettingsTabs;
        internal Grid GridInfraredInCamSettingsTab;
        internal Grid controlGridWhiteBalance;
        internal Grid controlGridRGain;
        internal Grid controlGridBGain;
        internal Grid controlGridReservedSpace;
        internal Grid controlGridExternalOutput1;
        internal Grid controlGridExternalOutput2;
        internal Grid controlGridExternalOutput3;
        internal Grid controlGridPluginOptions;

        /// <summary>
        /// Every one of these 82 definitions is created and assigned exactly once while the tabs
        /// are built. The numbering does not follow build order: 072 to 075 are the root columns of
        /// the four tabs, and 076 to 082 belong to the AV aperture row, which is built between the
        /// TV shutter row and the camera shade group.
        /// </summary>
        internal ColumnDefinition controlColumnDefinition001, controlColumnDefinition002, controlColumnDefinition003,
                                  controlColumnDefinition004, controlColumnDefinition005, controlColumnDefinition006,
                                  controlColumnDefinition007, controlColumnDefinition008, controlColumnDefinition009,
                                  controlColumnDefinition010, controlColumnDefinition011, controlColumnDefinition012,
                                  controlColumnDefinition013, controlColumnDefinition014, controlColumnDefinition015,
                                  controlColumnDefinition016, controlColumnDefinition017, controlColumnDefinition018,
                                  controlColumnDefinition019, controlColumnDefinition020, controlColumnDefinition021,
                                  controlColumnDefinition022, controlColumnDefinition023, controlColumnDefinition024,
                                  controlColumnDefinition025, controlColumnDefinition026, controlColumnDefinition027,
                                  controlColumnDefinition028, controlColumnDefinition029, controlColumnDefinition030,
                                  controlColumnDefinition031, controlColumnDefinition032, controlColumnDefinition033,
                                  controlColumnDefinition034, controlColumnDefinition035, controlColumnDefinition036,
                                  controlColumnDefinition037, controlColumnDefinition038, controlColumnDefinition039,
                                  controlColumnDefinition040, controlColumnDefinition041, controlColumnDefinition042,
                                  controlColumnDefinition043, controlColumnDefinition044, controlColumnDefinition045,
                                  controlColumnDefinition046, controlColumnDefinition047, controlColumnDefinition048,
                                  controlColumnDefinition049, controlColumnDefinition050, controlColumnDefinition051,
                                  controlColumnDefinition052, controlColumnDefinition053, controlColumnDefinition054,
                                  controlColumnDefinition055, controlColumnDefinition056, controlColumnDefinition057,
                                  controlColumnDefinition058, controlColumnDefinition059, controlColumnDefinition060,
                                  controlColumnDefinition061, controlColumnDefinition062, controlColumnDefinition063,
                                  controlColumnDefinition064, controlColumnDefinition065, controlColumnDefinition066,
                                  controlColumnDefinition067, controlColumnDefinition068, controlColumnDefinition069,
                                  controlColumnDefinition070, controlColumnDefinition071, controlColumnDefinition072,
                                  controlColumnDefinition073, controlColumnDefinition074, controlColumnDefinition075,
                                  controlColumnDefinition076, controlColumnDefinition077, controlColumnDefinition078,
                                  controlColumnDefinition079, controlColumnDefinition080, controlColumnDefinition081,
                                  controlColumnDefinition082;
        /// <summary>
        /// Two columns each for the defog, clear IR mode and infrared rows, holding a label in
        /// column 0 and a combo box in column 1.
        /// </summary>
        internal ColumnDefinition ColumnDefinitionDefogControl001InCameraSettingsTabs;
        internal ColumnDefinition ColumnDefinitionDefogControl002InCameraSettingsTabs;
        internal ColumnDefinition ColumnDefinitionClearIrModeControl001InCameraSettingsTabs;
        internal ColumnDefinition ColumnDefinitionClearIrModeControl002InCameraSettingsTabs;
        internal ColumnDefinition ColDefInfraredInCamSettingsTab01;
        internal ColumnDefinition ColDefInfraredInCamSettingsTab02;

        /// <summary>
        /// The first two rows split the image adjustment root grid: row 0 holds the setting option
        /// radios and row 1 the adjustment groups. The next two rows separate the two option radios
        /// inside their own grid.
        /// </summary>
        internal RowDefinition RowDefinitionSettingOptionInCameraSettingsTabs;
        internal RowDefinition RowDefinitionImageAdjustmentTabInCameraSettingsTabs;
        internal RowDefinition RowDefinitionNotSpeficiedSettingOptionInCameraSettingsTabs;
        internal RowDefinition RowDefinitionIndividualSettingSettingOptionInCameraSettingsTabs;
        /// <summary>
        /// Rows 001 to 003 belong to the metering mode grid, 004 to 009 to the pan, tilt and zoom
        /// speed grid, and 010 and 011 to the plugin options grid.
        /// </summary>
        internal RowDefinition controlRowDefinition001, controlRowDefinition002, controlRowDefinition003,
                               controlRowDefinition004, controlRowDefinition005, controlRowDefinition006,
                               controlRowDefinition007, controlRowDefinition008, controlRowDefinition009,
                               controlRowDefinition010, controlRowDefinition011;

        /// <summary>
        /// Stack panels that lay their children out vertically in the order they are added, so the
        /// order of the Children.Add calls below is the on-screen order.
        /// </summary>
        internal StackPanel StackPanelSettingOptionInCameraSettingsTabs;
        internal StackPanel controlStackPanelImageAdj;
        internal StackPanel controlStackPanel002;
        internal StackPanel controlStackPanel003;
        internal StackPanel controlStackPanel005;
        internal StackPanel controlStackPanelFocusAndSpeed;
        internal StackPanel controlStackPanel007;
        internal StackPanel controlStackPanel008;
        internal StackPanel controlStackPanelExternalOutputs;

        /// <summary>
        /// Group boxes, each taking a single panel or grid as Content. Go by what each one holds:
        /// controlGroupBoxApertureMode carries the night mode label and combo box.
        /// </summary>
        internal GroupBox controlGroupBoxExposure;
        internal GroupBox controlGroupBoxCameraShadeControl;
        internal GroupBox GroupBoxCameraDefogControlInCameraSettingsTabs;
        internal GroupBox GroupBoxCameraClearIrModeControlInCameraSettingsTabs;
        internal GroupBox controlGroupBoxApertureMode;
        internal GroupBox GroupBoxInfraredInCamSettingsTabs;
        internal GroupBox controlGroupBoxWhiteBalance;
        internal GroupBox controlGroupBoxFocus;
        internal GroupBox controlGroupBoxPTZSpeed;
        internal GroupBox controlGroupBoxPlugin;

        /// <summary>
        /// WPF groups radio buttons that have no GroupName by their shared parent, so exclusivity
        /// here follows layout: the two setting option radios share a grid, the three metering
        /// radios share a grid, the five focus radios share a stack panel, and each external
        /// output's Off/On pair sits alone in its own row grid.
        /// </summary>
        internal RadioButton RadioButtonNotSpecifiedOptionInCameraSettingsTabs;
        internal RadioButton RadioOptionIndividualSettingOptionInCameraSettingsTabs;
        internal RadioButton controlRadioButtonCenterWeighted;
        internal RadioButton controlRadioButtonAverage;
        internal RadioButton controlRadioButtonSpot;
        internal RadioButton controlRadioButtonNotSpecified;
        internal RadioButton controlRadioButtonAuto;
        internal RadioButton controlRadioButtonAutoForDomes;
        internal RadioButton controlRadioButtonFixedAtInfinity;
        internal RadioButton controlRadioButtonManual;
        internal RadioButton controlRadioButtonSlow001;
        internal RadioButton controlRadioButtonNormal;
        internal RadioButton controlRadioButtonFast001;
        internal RadioButton controlRadioButtonSlow002;
        internal RadioButton controlRadioButtonFast002;
        internal RadioButton controlRadioButtonNotspecified001;
        internal RadioButton controlRadioButtonOn002;
        internal RadioButton controlRadioButtonNotspecified002;
        internal RadioButton controlRadioButtonOn003;
        internal RadioButton controlRadioButtonNotspecified003;
        internal RadioButton controlRadioButtonOn004;

        /// <summary>
        /// Labels placed next to the controls they describe. The ones named Current or Value sit
        /// beside a slider, in the left-hand inner grid of its row.
        /// </summary>
        internal Label controlLabelExposure;
        internal Label controlLabelCompensation;
        internal Label controlLabelMeteringMode;
        internal Label controlLabelFixedApertureIris;
        internal Label controlLabelFixedApertureZero;
        internal Label controlLabelFixedApertureSix;
        internal Label controlLabelFixedApertureThreeSix;
        internal Label controlLabelShutter001;
        internal Label controlLabelFixedShutterCurrent;
        internal Label controlLabelFixedShutterOne;
        internal Label controlLabelFixedShutterEightThousand;
        internal Label controlLabelGain;
        internal Label controlLabelFixedGainCurrentZero;
        internal Label controlLabelFixedGainZero;
        internal Label controlLabelFixedGainTwoThree;
        internal Label controlLabelShutter002;
        internal Label controlLabelTVShutterCurrent;
        internal Label controlLabelTVShutterOne;
        internal Label controlLabelTVShutterEightThousand;
        internal Label controlLabelAVAperture;
        internal Label controlLabelAVApertureCurrent;
        internal Label controlLabelAVApertureSix;
        internal Label controlLabelAVApertureThreeSix;
        internal Label controlLabelAdjustment;
        internal Label LabelAdjustmentDefogControlInCameraSettingsTabs;
        internal Label LabelAdjustmentClearIrModeControlInCameraSettingsTabs;
        internal Label controlLabelNightMode;
        internal Label LabelInfraredInCamSettingsTab;
        internal Label controlLabelWhiteBalance;
        internal Label controlLabelRGain;
        internal Label controlLabelRGainValue;
        internal Label controlLabelRGainZero;
        internal Label controlLabelRGainMax;
        internal Label controlLabelBGain;
        internal Label controlLabelBGainValue;
        internal Label controlLabelBGainMin;
        internal Label controlLabelBGainMax;
        internal Label controlLabelFar;
        internal Label controlLabelNear;
        internal Label controlLabelPanPerTilt;
        internal Label controlLabelZoom001;
        internal Label controlLabelOutput1;
        internal Label controlLabelOutput2;
        internal Label controlLabelOutput3;

        /// <summary>
        /// Combo boxes, each with its own SelectionChanged handler. WPF raises SelectionChanged for
        /// selections made from code as well as by the user, so filling or preselecting these combo
        /// boxes also runs the handlers.
        /// </summary>
        internal ComboBox controlComboBoxExposure;
        internal ComboBox controlComboBoxBacklight;
        internal ComboBox controlComboBoxCameraShadeCtrl;
        internal ComboBox ComboBoxDefogControlInCameraSettingsTabs;
        internal ComboBox ComboBoxClearIrModeInCameraSettingsTabs;
        internal ComboBox controlComboBoxNightMode;
        internal ComboBox ComboBoxInfraredInCamSettingsTabs;
        internal ComboBox controlComboBoxWhiteBalance;

        /// <summary>
        /// All seven sliders are wired through HookSlider, so each one shares the mouse, key, drag
        /// and wheel handlers and differs only in its ValueChanged handler.
        /// </summary>
        internal Slider controlSliderFixedAperture;
        internal Slider controlSliderFixedShutter;
        internal Slider controlSliderFixedGain;
        internal Slider controlSliderTVShutter;
        internal Slider controlSliderAVAperture;
        internal Slider controlSliderRGain;
        internal Slider controlSliderBGain;

        /// <summary>
        /// The Far and Near buttons use press-and-release handling; the two one-shot buttons use an
        /// ordinary Click.
        /// </summary>
        internal Button controlButtonOneShotWB;
        internal Button controlButtonFar;
        internal Button controlButtonNear;
        internal Button controlButtonOneShotAF;

        /// <summary>
        /// The only content of the Far and Near buttons respectively; these fields give later code
        /// access to the images inside those buttons.
        /// </summary>
        internal Image controlImage001;
        internal Image controlImage002;

        /// <summary>
        /// One text box per external output row, in column 1 of that row; no events are attached to
        /// them while the tabs are built.
        /// </summary>
        internal TextBox controlTextBoxOutput1;
        internal TextBox controlTextBoxOutput2;
        internal TextBox controlTextBoxOutput3;

        /// <summary>
        /// Text blocks on either side of the plugin list box, in columns 0 and 2 of the plugin
        /// grid.
        /// </summary>
        internal TextBlock controlTextBlockPlugin001;
        internal TextBlock controlTextBlockPlugin002;

        /// <summary>
        /// The plugin list, with OnPluginSelected attached to its SelectionChanged.
        /// </summary>
        internal ListBox controlListboxPlugin;

        ///<summary>
        ///Builds the tabs of this control and wires their events.
        ///</summary>
        public void InitializeComponent()
        {
            controlTabControlCameraSettingsTabs = this;
            Loaded += OnCameraSettingsTabsLoaded;

            Items.Add(controlTabItemImageAdjustment = BuildImageAdjustmentTab());
            Items.Add(controlTabItemFocus = BuildFocusTab());
            Items.Add(controlTabItemExternalOutputs = BuildExternalOutputsTab());
            Items.Add(controlTabItemPluginOptions = BuildPluginOptionsTab());
        }

        /// <summary>
        /// Builds the image adjustment tab. Its root grid has one column and two rows: row 0 holds
        /// the setting option radios and row 1 a stack panel with, from top to bottom, the
        /// exposure, camera shade, defog, clear IR mode, night mode, infrared and white balance
        /// groups, then an empty reserved grid. The tab is returned without being added anywhere;
        /// InitializeComponent adds it and stores it in controlTabItemImageAdjustment.
        /// </summary>
        private TabItem BuildImageAdjustmentTab()
        {
            // The tab gets no header here; its only setting is the root grid assigned as Content.
            TabItem tab = new TabItem();

            // Each definition is created inline and stored in its field in the same expression,
            // which is why a field is needed for every column of every grid.
            controlGrid020 = NewGrid(controlColumnDefinition072 = new ColumnDefinition());
            // Rows are indexed in the order they are added, so the setting option row must be
            // added before the adjustment row for the row numbers 0 and 1 used with Cell below to
            // match.
            controlGrid020.RowDefinitions.Add(RowDefinitionSettingOptionInCameraSettingsTabs = new RowDefinition());
            controlGrid020.RowDefinitions.Add(RowDefinitionImageAdjustmentTabInCameraSettingsTabs = new RowDefinition());
            tab.Content = controlGrid020;

            // Setting option
            StackPanelSettingOptionInCameraSettingsTabs = Cell(controlGrid020, new StackPanel(), 0, 0);
            // This grid has two rows and no column definitions, so it behaves as a single column
            // and both radios use column 0.
            GridSettingOptionInCameraSettingsTabs = new Grid();
            GridSettingOptionInCameraSettingsTabs.RowDefinitions.Add(RowDefinitionNotSpeficiedSettingOptionInCameraSettingsTabs = new RowDefinition());
            GridSettingOptionInCameraSettingsTabs.RowDefinitions.Add(RowDefinitionIndividualSettingSettingOptionInCameraSettingsTabs = new RowDefinition());
            StackPanelSettingOptionInCameraSettingsTabs.Children.Add(GridSettingOptionInCameraSettingsTabs);
            // Both radios have the same parent grid and no GroupName, so they form one group:
            // checking one clears the other, and Checked is raised only on the newly checked
            // button.
            RadioButtonNotSpecifiedOptionInCameraSettingsTabs = Cell(GridSettingOptionInCameraSettingsTabs, new RadioButton(), 0, 0);
            RadioButtonNotSpecifiedOptionInCameraSettingsTabs.Checked += OnNotSpecifiedChecked;
            RadioOptionIndividualSettingOptionInCameraSettingsTabs = Cell(GridSettingOptionInCameraSettingsTabs, new RadioButton(), 1, 0);
            RadioOptionIndividualSettingOptionInCameraSettingsTabs.Checked += OnIndividualSettingsChecked;

            // Row 1 of the root grid; every adjustment group below is stacked inside this panel.
            controlStackPanelImageAdj = Cell(controlGrid020, new StackPanel(), 1, 0);

            // Exposure
            controlGroupBoxExposure = new GroupBox();
            // Added first, so the exposure group is the top entry in the adjustment stack.
            controlStackPanelImageAdj.Children.Add(controlGroupBoxExposure);
            controlStackPanel002 = new StackPanel();
            controlGroupBoxExposure.Content = controlStackPanel002;

            // Exposure row: the label in column 0 and the exposure combo box in column 1.
            controlGrid001 = NewGrid(controlColumnDefinition001 = new ColumnDefinition(), controlColumnDefinition002 = new ColumnDefinition());
            controlStackPanel002.Children.Add(controlGrid001);
            controlLabelExposure = Cell(controlGrid001, new Label(), 0, 0);
            controlComboBoxExposure = Cell(controlGrid001, new ComboBox(), 0, 1);
            controlComboBoxExposure.SelectionChanged += OnExposureSelectionChanged;

            // Compensation row built the same way as the exposure row, with the backlight combo
            // box in column 1.
            controlGridCompensationControls = NewGrid(controlColumnDefinition003 = new ColumnDefinition(), controlColumnDefinition004 = new ColumnDefinition());
            controlStackPanel002.Children.Add(controlGridCompensationControls);
            controlLabelCompensation = Cell(controlGridCompensationControls, new Label(), 0, 0);
            controlComboBoxBacklight = Cell(controlGridCompensationControls, new ComboBox(), 0, 1);
            controlComboBoxBacklight.SelectionChanged += OnCompensationSelectionChanged;

            // Two columns and three rows: the label takes row 0 of column 0, and the three
            // metering radios fill rows 0, 1 and 2 of column 1.
            controlGridMeteringModeControl = NewGrid(controlColumnDefinition005 = new ColumnDefinition(), controlColumnDefinition006 = new ColumnDefinition());
            controlGridMeteringModeControl.RowDefinitions.Add(controlRowDefinition001 = new RowDefinition());
            controlGridMeteringModeControl.RowDefinitions.Add(controlRowDefinition002 = new RowDefinition());
            controlGridMeteringModeControl.RowDefinitions.Add(controlRowDefinition003 = new RowDefinition());
            controlStackPanel002.Children.Add(controlGridMeteringModeControl);
            controlLabelMeteringMode = Cell(controlGridMeteringModeControl, new Label(), 0, 0);
            controlRadioButtonCenterWeighted = Cell(controlGridMeteringModeControl, new RadioButton(), 0, 1);
            // All three metering radios share OnMeteringModeChecked, so that handler has only the
            // sender to tell which mode was chosen.
            controlRadioButtonCenterWeighted.Checked += OnMeteringModeChecked;
            controlRadioButtonAverage = Cell(controlGridMeteringModeControl, new RadioButton(), 1, 1);
            controlRadioButtonAverage.Checked += OnMeteringModeChecked;
            controlRadioButtonSpot = Cell(controlGridMeteringModeControl, new RadioButton(), 2, 1);
            controlRadioButtonSpot.Checked += OnMeteringModeChecked;

            // Manual exposure
            controlGridManualExposure = new Grid();
            controlStackPanel002.Children.Add(controlGridManualExposure);
            controlStackPanel003 = Cell(controlGridManualExposure, new StackPanel(), 0, 0);

            // Each slider row follows one pattern: a two-column outer grid whose column 0 holds a
            // two-column inner grid (name label, current-value label) and whose column 1 holds a
            // three-column inner grid (low-end label, slider, high-end label). For this fixed
            // aperture row, grid 003 sits at (0,0) and grid 004 at (0,1) of grid 002, and the
            // slider lands in column 1 of grid 004.
            controlGrid002 = NewGrid(controlColumnDefinition007 = new ColumnDefinition(), controlColumnDefinition008 = new ColumnDefinition());
            controlStackPanel003.Children.Add(controlGrid002);
            controlGrid003 = Cell(controlGrid002, NewGrid(controlColumnDefinition009 = new ColumnDefinition(), controlColumnDefinition010 = new ColumnDefinition()), 0, 0);
            controlLabelFixedApertureIris = Cell(controlGrid003, new Label(), 0, 0);
            controlLabelFixedApertureZero = Cell(controlGrid003, new Label(), 0, 1);
            controlGrid004 = Cell(controlGrid002, NewGrid(controlColumnDefinition011 = new ColumnDefinition(), controlColumnDefinition012 = new ColumnDefinition(), controlColumnDefinition013 = new ColumnDefinition()), 0, 1);
            controlLabelFixedApertureSix = Cell(controlGrid004, new Label(), 0, 0);
            controlSliderFixedAperture = Cell(controlGrid004, new Slider(), 0, 1);
            controlLabelFixedApertureThreeSix = Cell(controlGrid004, new Label(), 0, 2);
            // Wired only after the slider is placed, which keeps the slider's field assigned
            // before any of its handlers is attached.
            HookSlider(controlSliderFixedAperture, OnApertureValueChanged);

            // Fixed shutter row, built the same way with grids 005, 006 and 007.
            controlGrid005 = NewGrid(controlColumnDefinition014 = new ColumnDefinition(), controlColumnDefinition015 = new ColumnDefinition());
            controlStackPanel003.Children.Add(controlGrid005);
            controlGrid006 = Cell(controlGrid005, NewGrid(controlColumnDefinition016 = new ColumnDefinition(), controlColumnDefinition017 = new ColumnDefinition()), 0, 0);
            controlLabelShutter001 = Cell(controlGrid006, new Label(), 0, 0);
            controlLabelFixedShutterCurrent = Cell(controlGrid006, new Label(), 0, 1);
            controlGrid007 = Cell(controlGrid005, NewGrid(controlColumnDefinition018 = new ColumnDefinition(), controlColumnDefinition019 = new ColumnDefinition(), controlColumnDefinition020 = new ColumnDefinition()), 0, 1);
            controlLabelFixedShutterOne = Cell(controlGrid007, new Label(), 0, 0);
            controlSliderFixedShutter = Cell(controlGrid007, new Slider(), 0, 1);
            controlLabelFixedShutterEightThousand = Cell(controlGrid007, new Label(), 0, 2);
            HookSlider(controlSliderFixedShutter, OnShutterValueChanged);

            // Fixed gain row, built the same way with grids 008, 009 and 010.
            controlGrid008 = NewGrid(controlColumnDefinition021 = new ColumnDefinition(), controlColumnDefinition022 = new ColumnDefinition());
            controlStackPanel003.Children.Add(controlGrid008);
            controlGrid009 = Cell(controlGrid008, NewGrid(controlColumnDefinition023 = new ColumnDefinition(), controlColumnDefinition024 = new ColumnDefinition()), 0, 0);
            controlLabelGain = Cell(controlGrid009, new Label(), 0, 0);
            controlLabelFixedGainCurrentZero = Cell(controlGrid009, new Label(), 0, 1);
            controlGrid010 = Cell(controlGrid008, NewGrid(controlColumnDefinition025 = new ColumnDefinition(), controlColumnDefinition026 = new ColumnDefinition(), controlColumnDefinition027 = new ColumnDefinition()), 0, 1);
            controlLabelFixedGainZero = Cell(controlGrid010, new Label(), 0, 0);
            controlSliderFixedGain = Cell(controlGrid010, new Slider(), 0, 1);
            controlLabelFixedGainTwoThree = Cell(controlGrid010, new Label(), 0, 2);
            HookSlider(controlSliderFixedGain, OnGainValueChanged);

            // TV shutter row, built the same way with grids 011 and 012 inside
            // controlGridTVShutter.
            controlGridTVShutter = NewGrid(controlColumnDefinition028 = new ColumnDefinition(), controlColumnDefinition029 = new ColumnDefinition());
            controlStackPanel003.Children.Add(controlGridTVShutter);
            controlGrid011 = Cell(controlGridTVShutter, NewGrid(controlColumnDefinition030 = new ColumnDefinition(), controlColumnDefinition031 = new ColumnDefinition()), 0, 0);
            controlLabelShutter002 = Cell(controlGrid011, new Label(), 0, 0);
            controlLabelTVShutterCurrent = Cell(controlGrid011, new Label(), 0, 1);
            controlGrid012 = Cell(controlGridTVShutter, NewGrid(controlColumnDefinition032 = new ColumnDefinition(), controlColumnDefinition033 = new ColumnDefinition(), controlColumnDefinition034 = new ColumnDefinition()), 0, 1);
            controlLabelTVShutterOne = Cell(controlGrid012, new Label(), 0, 0);
            controlSliderTVShutter = Cell(controlGrid012, new Slider(), 0, 1);
            controlLabelTVShutterEightThousand = Cell(controlGrid012, new Label(), 0, 2);
            HookSlider(controlSliderTVShutter, OnTVShutterValueChanged);

            // AV aperture row, built the same way with grids 024 and 025, using the column
            // definitions numbered 076 to 082.
            controlGridAVAperture = NewGrid(controlColumnDefinition076 = new ColumnDefinition(), controlColumnDefinition077 = new ColumnDefinition());
            controlStackPanel003.Children.Add(controlGridAVAperture);
            controlGrid024 = Cell(controlGridAVAperture, NewGrid(controlColumnDefinition078 = new ColumnDefinition(), controlColumnDefinition079 = new ColumnDefinition()), 0, 0);
            controlLabelAVAperture = Cell(controlGrid024, new Label(), 0, 0);
            controlLabelAVApertureCurrent = Cell(controlGrid024, new Label(), 0, 1);
            controlGrid025 = Cell(controlGridAVAperture, NewGrid(controlColumnDefinition080 = new ColumnDefinition(), controlColumnDefinition081 = new ColumnDefinition(), controlColumnDefinition082 = new ColumnDefinition()), 0, 1);
            controlLabelAVApertureSix = Cell(controlGrid025, new Label(), 0, 0);
            controlSliderAVAperture = Cell(controlGrid025, new Slider(), 0, 1);
            controlLabelAVApertureThreeSix = Cell(controlGrid025, new Label(), 0, 2);
            // The last of the five sliders in the manual exposure stack, so the AV aperture row is
            // the bottom row of the exposure group.
            HookSlider(controlSliderAVAperture, OnAVApertureValueChanged);

            // Camera shade
            controlGroupBoxCameraShadeControl = new GroupBox();
            controlStackPanelImageAdj.Children.Add(controlGroupBoxCameraShadeControl);
            // Camera shade group: one two-column grid with a label and a combo box, used directly
            // as the group's Content.
            controlGrid013 = NewGrid(controlColumnDefinition035 = new ColumnDefinition(), controlColumnDefinition036 = new ColumnDefinition());
            controlGroupBoxCameraShadeControl.Content = controlGrid013;
            controlLabelAdjustment = Cell(controlGrid013, new Label(), 0, 0);
            controlComboBoxCameraShadeCtrl = Cell(controlGrid013, new ComboBox(), 0, 1);
            controlComboBoxCameraShadeCtrl.SelectionChanged += OnCamShadeControlSelectionChanged;

            // Defog
            GroupBoxCameraDefogControlInCameraSettingsTabs = new GroupBox();
            controlStackPanelImageAdj.Children.Add(GroupBoxCameraDefogControlInCameraSettingsTabs);
            // Defog group, with the same label-plus-combo layout as the camera shade group.
            GridDefogControlInCameraSettingsTabs = NewGrid(ColumnDefinitionDefogControl001InCameraSettingsTabs = new ColumnDefinition(), ColumnDefinitionDefogControl002InCameraSettingsTabs = new ColumnDefinition());
            GroupBoxCameraDefogControlInCameraSettingsTabs.Content = GridDefogControlInCameraSettingsTabs;
            LabelAdjustmentDefogControlInCameraSettingsTabs = Cell(GridDefogControlInCameraSettingsTabs, new Label(), 0, 0);
            ComboBoxDefogControlInCameraSettingsTabs = Cell(GridDefogControlInCameraSettingsTabs, new ComboBox(), 0, 1);
            ComboBoxDefogControlInCameraSettingsTabs.SelectionChanged += OnCamDefogControlSelectionChanged;

            // Clear IR mode
            GroupBoxCameraClearIrModeControlInCameraSettingsTabs = new GroupBox();
            controlStackPanelImageAdj.Children.Add(GroupBoxCameraClearIrModeControlInCameraSettingsTabs);
            // Clear IR mode group, with the same layout as the defog group.
            GridClearIrModeControlInCameraSettingsTabs = NewGrid(ColumnDefinitionClearIrModeControl001InCameraSettingsTabs = new ColumnDefinition(), ColumnDefinitionClearIrModeControl002InCameraSettingsTabs = new ColumnDefinition());
            GroupBoxCameraClearIrModeControlInCameraSettingsTabs.Content = GridClearIrModeControlInCameraSettingsTabs;
            LabelAdjustmentClearIrModeControlInCameraSettingsTabs = Cell(GridClearIrModeControlInCameraSettingsTabs, new Label(), 0, 0);
            ComboBoxClearIrModeInCameraSettingsTabs = Cell(GridClearIrModeControlInCameraSettingsTabs, new ComboBox(), 0, 1);
            ComboBoxClearIrModeInCameraSettingsTabs.SelectionChanged += OnCamClearIrModeControlSelectionChanged;

            // Night mode
            controlGroupBoxApertureMode = new GroupBox();
            controlStackPanelImageAdj.Children.Add(controlGroupBoxApertureMode);
            controlGrid014 = NewGrid(controlColumnDefinition037 = new ColumnDefinition(), controlColumnDefinition038 = new ColumnDefinition());
            controlGroupBoxApertureMode.Content = controlGrid014;
            controlLabelNightMode = Cell(controlGrid014, new Label(), 0, 0);
            controlComboBoxNightMode = Cell(controlGrid014, new ComboBox(), 0, 1);
            controlComboBoxNightMode.SelectionChanged += OnNightModeSelectionChanged;

            // Infrared
            GroupBoxInfraredInCamSettingsTabs = new GroupBox();
            controlStackPanelImageAdj.Children.Add(GroupBoxInfraredInCamSettingsTabs);
            // Infrared group, with the same label-plus-combo layout as the groups above it.
            GridInfraredInCamSettingsTab = NewGrid(ColDefInfraredInCamSettingsTab01 = new ColumnDefinition(), ColDefInfraredInCamSettingsTab02 = new ColumnDefinition());
            GroupBoxInfraredInCamSettingsTabs.Content = GridInfraredInCamSettingsTab;
            LabelInfraredInCamSettingsTab = Cell(GridInfraredInCamSettingsTab, new Label(), 0, 0);
            ComboBoxInfraredInCamSettingsTabs = Cell(GridInfraredInCamSettingsTab, new ComboBox(), 0, 1);
            ComboBoxInfraredInCamSettingsTabs.SelectionChanged += OnInfraredSelectionChanged;

            // White balance
            controlGroupBoxWhiteBalance = new GroupBox();
            controlStackPanelImageAdj.Children.Add(controlGroupBoxWhiteBalance);
            // The white balance group holds a stack: the mode row, the R gain slider row, the B
            // gain slider row, then the one-shot button.
            controlStackPanel005 = new StackPanel();
            controlGroupBoxWhiteBalance.Content = controlStackPanel005;

            // White balance mode row: the label in column 0 and the combo box in column 1.
            controlGridWhiteBalance = NewGrid(controlColumnDefinition039 = new ColumnDefinition(), controlColumnDefinition040 = new ColumnDefinition());
            controlStackPanel005.Children.Add(controlGridWhiteBalance);
            controlLabelWhiteBalance = Cell(controlGridWhiteBalance, new Label(), 0, 0);
            controlComboBoxWhiteBalance = Cell(controlGridWhiteBalance, new ComboBox(), 0, 1);
            controlComboBoxWhiteBalance.SelectionChanged += OnWhiteBalanceSelectionChanged;

            // R gain row, built with the same nested-grid slider pattern as the exposure rows
            // (grids 015 and 016).
            controlGridRGain = NewGrid(controlColumnDefinition041 = new ColumnDefinition(), controlColumnDefinition042 = new ColumnDefinition());
            controlStackPanel005.Children.Add(controlGridRGain);
            controlGrid015 = Cell(controlGridRGain, NewGrid(controlColumnDefinition043 = new ColumnDefinition(), controlColumnDefinition044 = new ColumnDefinition()), 0, 0);
            controlLabelRGain = Cell(controlGrid015, new Label(), 0, 0);
            controlLabelRGainValue = Cell(controlGrid015, new Label(), 0, 1);
            controlGrid016 = Cell(controlGridRGain, NewGrid(controlColumnDefinition045 = new ColumnDefinition(), controlColumnDefinition046 = new ColumnDefinition(), controlColumnDefinition047 = new ColumnDefinition()), 0, 1);
            controlLabelRGainZero = Cell(controlGrid016, new Label(), 0, 0);
            controlSliderRGain = Cell(controlGrid016, new Slider(), 0, 1);
            controlLabelRGainMax = Cell(controlGrid016, new Label(), 0, 2);
            HookSlider(controlSliderRGain, OnRGainValueChanged);

            // B gain row, built the same way with grids 017 and 018.
            controlGridBGain = NewGrid(controlColumnDefinition048 = new ColumnDefinition(), controlColumnDefinition049 = new ColumnDefinition());
            controlStackPanel005.Children.Add(controlGridBGain);
            controlGrid017 = Cell(controlGridBGain, NewGrid(controlColumnDefinition050 = new ColumnDefinition(), controlColumnDefinition051 = new ColumnDefinition()), 0, 0);
            controlLabelBGain = Cell(controlGrid017, new Label(), 0, 0);
            controlLabelBGainValue = Cell(controlGrid017, new Label(), 0, 1);
            controlGrid018 = Cell(controlGridBGain, NewGrid(controlColumnDefinition052 = new ColumnDefinition(), controlColumnDefinition053 = new ColumnDefinition(), controlColumnDefinition054 = new ColumnDefinition()), 0, 1);
            controlLabelBGainMin = Cell(controlGrid018, new Label(), 0, 0);
            controlSliderBGain = Cell(controlGrid018, new Slider(), 0, 1);
            controlLabelBGainMax = Cell(controlGrid018, new Label(), 0, 2);
            HookSlider(controlSliderBGain, OnBGainValueChanged);

            // Added last to the white balance stack, so the button appears below both gain
            // sliders.
            controlButtonOneShotWB = new Button();
            controlButtonOneShotWB.Click += OnOneShotWBClick;
            controlStackPanel005.Children.Add(controlButtonOneShotWB);

            // An empty grid added as the final child of the adjustment stack; nothing is placed in
            // it here.
            controlGridReservedSpace = new Grid();
            controlStackPanelImageAdj.Children.Add(controlGridReservedSpace);

            // The caller both adds the returned tab to Items and stores it in its field.
            return tab;
        }

        /// <summary>
        /// Builds the focus tab: a single-column root grid holding a stack with the focus group on
        /// top and the pan, tilt and zoom speed group below it.
        /// </summary>
        private TabItem BuildFocusTab()
        {
            TabItem tab = new TabItem();

            controlGrid021 = NewGrid(controlColumnDefinition073 = new ColumnDefinition());
            tab.Content = controlGrid021;
            controlStackPanelFocusAndSpeed = Cell(controlGrid021, new StackPanel(), 0, 0);

            // Focus
            controlGroupBoxFocus = new GroupBox();
            controlStackPanelFocusAndSpeed.Children.Add(controlGroupBoxFocus);
            controlStackPanel007 = new StackPanel();
            controlGroupBoxFocus.Content = controlStackPanel007;

            // The five focus radios are added directly to the same stack panel with no GroupName,
            // so they form one mutually exclusive group, and all five share OnFocusChecked.
            controlRadioButtonNotSpecified = new RadioButton();
            controlRadioButtonNotSpecified.Checked += OnFocusChecked;
            controlStackPanel007.Children.Add(controlRadioButtonNotSpecified);
            controlRadioButtonAuto = new RadioButton();
            controlRadioButtonAuto.Checked += OnFocusChecked;
            controlStackPanel007.Children.Add(controlRadioButtonAuto);
            controlRadioButtonAutoForDomes = new RadioButton();
            controlRadioButtonAutoForDomes.Checked += OnFocusChecked;
            controlStackPanel007.Children.Add(controlRadioButtonAutoForDomes);
            controlRadioButtonFixedAtInfinity = new RadioButton();
            controlRadioButtonFixedAtInfinity.Checked += OnFocusChecked;
            controlStackPanel007.Children.Add(controlRadioButtonFixedAtInfinity);
            // Manual focus is the only focus radio with an Unchecked handler as well, so
            // OnUncheckedManualFocus runs when Manual loses its check, for example when another
            // focus radio is chosen.
            controlRadioButtonManual = new RadioButton();
            controlRadioButtonManual.Checked += OnFocusChecked;
            controlRadioButtonManual.Unchecked += OnUncheckedManualFocus;
            controlStackPanel007.Children.Add(controlRadioButtonManual);

            // Stack placed just under the Manual radio and above the one-shot AF button, holding
            // the Far label, Far button, Near label and Near button in that order.
            controlStackPanel008 = new StackPanel();
            controlStackPanel007.Children.Add(controlStackPanel008);
            controlLabelFar = new Label();
            controlStackPanel008.Children.Add(controlLabelFar);
            controlButtonFar = new Button();
            // Click fires on press, and LostMouseCapture fires on the release that follows, so
            // both handlers run for a normal click, start first.
            controlButtonFar.ClickMode = ClickMode.Press;
            controlButtonFar.Click += OnFarClick;
            controlButtonFar.LostMouseCapture += OnStopCommand;
            // The image is stored in controlImage001 and used as the button's whole content.
            controlButtonFar.Content = controlImage001 = new Image();
            controlStackPanel008.Children.Add(controlButtonFar);
            controlLabelNear = new Label();
            controlStackPanel008.Children.Add(controlLabelNear);
            controlButtonNear = new Button();
            // Press mode makes Click arrive while the button is being pressed; with the default
            // Release mode it would only arrive when the mouse is released.
            controlButtonNear.ClickMode = ClickMode.Press;
            controlButtonNear.Click += OnNearClick;
            // Same pairing as the Far button: Click starts the movement on press, and losing
            // capture ends it in every case.
            controlButtonNear.LostMouseCapture += OnStopCommand;
            controlButtonNear.Content = controlImage002 = new Image();
            controlStackPanel008.Children.Add(controlButtonNear);

            // Added after the manual focus stack, so it is the last item in the focus group.
            controlButtonOneShotAF = new Button();
            controlButtonOneShotAF.Click += OnOneShotAFClick;
            controlStackPanel007.Children.Add(controlButtonOneShotAF);

            // Pan, tilt and zoom speed
            controlGroupBoxPTZSpeed = new GroupBox();
            controlStackPanelFocusAndSpeed.Children.Add(controlGroupBoxPTZSpeed);
            // Two columns and six rows: the pan/tilt label and its three speed radios use rows 0
            // to 2, and the zoom label and its two radios use rows 3 and 4.
            controlGrid019 = NewGrid(controlColumnDefinition055 = new ColumnDefinition(), controlColumnDefinition056 = new ColumnDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition004 = new RowDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition005 = new RowDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition006 = new RowDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition007 = new RowDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition008 = new RowDefinition());
            controlGrid019.RowDefinitions.Add(controlRowDefinition009 = new RowDefinition());
            controlGroupBoxPTZSpeed.Content = controlGrid019;

            controlLabelPanPerTilt = Cell(controlGrid019, new Label(), 0, 0);
            // The three pan/tilt speed radios have no GroupName, so WPF groups them by their
            // shared parent grid, and they share OnPTSpeedChecked.
            controlRadioButtonSlow001 = Cell(controlGrid019, new RadioButton(), 0, 1);
            controlRadioButtonSlow001.Checked += OnPTSpeedChecked;
            controlRadioButtonNormal = Cell(controlGrid019, new RadioButton(), 1, 1);
            controlRadioButtonNormal.Checked += OnPTSpeedChecked;
            controlRadioButtonFast001 = Cell(controlGrid019, new RadioButton(), 2, 1);
            controlRadioButtonFast001.Checked += OnPTSpeedChecked;

            controlLabelZoom001 = Cell(controlGrid019, new Label(), 3, 0);
            controlRadioButtonSlow002 = Cell(controlGrid019, new RadioButton(), 3, 1);
            // Both zoom radios take this group name, which puts them in a group of their own.
            // Without it, all five speed radios in this grid would form one group, and choosing a
            // zoom speed would clear the pan/tilt choice.
            controlRadioButtonSlow002.GroupName = "CameraSettingsTabsZoomSpeed";
            controlRadioButtonSlow002.Checked += OnZoomSpeedChecked;
            controlRadioButtonFast002 = Cell(controlGrid019, new RadioButton(), 4, 1);
            controlRadioButtonFast002.GroupName = "CameraSettingsTabsZoomSpeed";
            controlRadioButtonFast002.Checked += OnZoomSpeedChecked;

            return tab;
        }

        /// <summary>
        /// Builds the external outputs tab: a single-column root grid holding a stack of three
        /// identical four-column rows, each with a label, a text box, an off radio and an on radio.
        /// </summary>
        private TabItem BuildExternalOutputsTab()
        {
            TabItem tab = new TabItem();

            controlGrid022 = NewGrid(controlColumnDefinition074 = new ColumnDefinition());
            tab.Content = controlGrid022;
            controlStackPanelExternalOutputs = Cell(controlGrid022, new StackPanel(), 0, 0);

            // Output 1 row. Each row has its own grid, so each Off/On pair is a separate radio
            // group and the three outputs are switched independently.
            controlGridExternalOutput1 = NewGrid(controlColumnDefinition057 = new ColumnDefinition(), controlColumnDefinition058 = new ColumnDefinition(), controlColumnDefinition059 = new ColumnDefinition(), controlColumnDefinition060 = new ColumnDefinition());
            controlStackPanelExternalOutputs.Children.Add(controlGridExternalOutput1);
            controlLabelOutput1 = Cell(controlGridExternalOutput1, new Label(), 0, 0);
            controlTextBoxOutput1 = Cell(controlGridExternalOutput1, new TextBox(), 0, 1);
            controlRadioButtonNotspecified001 = Cell(controlGridExternalOutput1, new RadioButton(), 0, 2);
            // Every off radio shares OnExternalOutputOffChecked and every on radio shares
            // OnExternalOutputOnChecked, so those handlers have to tell the three outputs apart by
            // sender.
            controlRadioButtonNotspecified001.Checked += OnExternalOutputOffChecked;
            controlRadioButtonOn002 = Cell(controlGridExternalOutput1, new RadioButton(), 0, 3);
            controlRadioButtonOn002.Checked += OnExternalOutputOnChecked;

            // Output 2 row, built the same way as the output 1 row.
            controlGridExternalOutput2 = NewGrid(controlColumnDefinition061 = new ColumnDefinition(), controlColumnDefinition062 = new ColumnDefinition(), controlColumnDefinition063 = new ColumnDefinition(), controlColumnDefinition064 = new ColumnDefinition());
            controlStackPanelExternalOutputs.Children.Add(controlGridExternalOutput2);
            controlLabelOutput2 = Cell(controlGridExternalOutput2, new Label(), 0, 0);
            controlTextBoxOutput2 = Cell(controlGridExternalOutput2, new TextBox(), 0, 1);
            controlRadioButtonNotspecified002 = Cell(controlGridExternalOutput2, new RadioButton(), 0, 2);
            controlRadioButtonNotspecified002.Checked += OnExternalOutputOffChecked;
            controlRadioButtonOn003 = Cell(controlGridExternalOutput2, new RadioButton(), 0, 3);
            controlRadioButtonOn003.Checked += OnExternalOutputOnChecked;

            // Output 3 row, built the same way as the output 1 row.
            controlGridExternalOutput3 = NewGrid(controlColumnDefinition065 = new ColumnDefinition(), controlColumnDefinition066 = new ColumnDefinition(), controlColumnDefinition067 = new ColumnDefinition(), controlColumnDefinition068 = new ColumnDefinition());
            controlStackPanelExternalOutputs.Children.Add(controlGridExternalOutput3);
            controlLabelOutput3 = Cell(controlGridExternalOutput3, new Label(), 0, 0);
            controlTextBoxOutput3 = Cell(controlGridExternalOutput3, new TextBox(), 0, 1);
            controlRadioButtonNotspecified003 = Cell(controlGridExternalOutput3, new RadioButton(), 0, 2);
            controlRadioButtonNotspecified003.Checked += OnExternalOutputOffChecked;
            controlRadioButtonOn004 = Cell(controlGridExternalOutput3, new RadioButton(), 0, 3);
            controlRadioButtonOn004.Checked += OnExternalOutputOnChecked;

            return tab;
        }

        /// <summary>
        /// Builds the plugin options tab: a group box in the single-column root grid, holding a
        /// three-column, two-row grid with a text block, the plugin list and a second text block
        /// side by side in row 0.
        /// </summary>
        private TabItem BuildPluginOptionsTab()
        {
            TabItem tab = new TabItem();

            controlGrid023 = NewGrid(controlColumnDefinition075 = new ColumnDefinition());
            tab.Content = controlGrid023;

            // Cell accepts any UIElement, so the group box is placed directly in the root grid's
            // only cell.
            controlGroupBoxPlugin = Cell(controlGrid023, new GroupBox(), 0, 0);
            controlGridPluginOptions = NewGrid(controlColumnDefinition069 = new ColumnDefinition(), controlColumnDefinition070 = new ColumnDefinition(), controlColumnDefinition071 = new ColumnDefinition());
            controlGridPluginOptions.RowDefinitions.Add(controlRowDefinition010 = new RowDefinition());
            controlGridPluginOptions.RowDefinitions.Add(controlRowDefinition011 = new RowDefinition());
            controlGroupBoxPlugin.Content = controlGridPluginOptions;

            controlTextBlockPlugin001 = Cell(controlGridPluginOptions, new TextBlock(), 0, 0);
            controlListboxPlugin = Cell(controlGridPluginOptions, new ListBox(), 0, 1);
            // The plugin list is the only control on this tab with an event attached.
            controlListboxPlugin.SelectionChanged += OnPluginSelected;
            controlTextBlockPlugin002 = Cell(controlGridPluginOptions, new TextBlock(), 0, 2);

            return tab;
        }

        ///<summary>
        ///Wires the common slider events and the given value changed handler.
        ///</summary>
        private void HookSlider(Slider slider, RoutedPropertyChangedEventHandler<double> valueChanged)
        {
            // The Preview (tunnelling) event reaches this handler before the slider's inner parts
            // handle the release, so it runs even when they mark MouseLeftButtonUp as handled.
            slider.PreviewMouseLeftButtonUp += OnSliderMouseLeftButton;
            // The only per-slider handler. It runs for every value change, whether from dragging,
            // keys, the wheel or code.
            slider.ValueChanged += valueChanged;
            // Key handler shared by all seven sliders, raised when a key is released while a
            // slider has focus.
            slider.KeyUp += OnImageAdjustmentKeyUp;
            // Thumb drag events are raised by the thumb inside the slider's template and bubble up
            // to it; Slider has no plain CLR event for them, so they are registered as routed
            // events with AddHandler.
            slider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnDragStarted));
            slider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted));
            // Wheel handler shared by all sliders. Each HookSlider call adds handlers, so calling
            // it twice on one slider would run every handler twice.
            slider.MouseWheel += OnSliderMouseWheel;
        }

        /// <summary>
        /// Adds the given columns in argument order, so a column's index is its position in the
        /// argument list; with no arguments the grid has no definitions and WPF lays it out as a
        /// single column. Each call passes newly created definitions, since a definition can belong
        /// to only one grid.
        /// </summary>
        private static Grid NewGrid(params ColumnDefinition[] columns)
        {
            Grid grid = new Grid();
            foreach (ColumnDefinition column in columns)
            {
                grid.ColumnDefinitions.Add(column);
            }
            return grid;
        }

        /// <summary>
        /// Sets the attached Grid.Row and Grid.Column on the child, adds it to the grid, and
        /// returns the same object typed as T, so a caller can create, place and store a control in
        /// one expression. For example, Cell(controlGrid019, new RadioButton(), 3, 1) puts that
        /// radio in the fourth row, second column. A child that already has a parent cannot be
        /// added again.
        /// </summary>
        private static T Cell<T>(Grid grid, T child, int row, int column) where T : UIElement
        {
            Grid.SetRow(child, row);
            Grid.SetColumn(child, column);
            grid.Children.Add(child);
            return child;
        }
    }
}
