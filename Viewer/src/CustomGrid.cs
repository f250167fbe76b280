namespace Viewer
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System;
    using System.Drawing;
    using Viewer.Interfaces;
    using System.Windows.Automation;
    using LYT;
    using CMN = ViewerComm.CMN;

    /// <summary>
    /// Implementation for CustomGrid.xaml
    /// </summary>
    public sealed partial class CustomGrid : Window, IModalProperty
    {
        #region defines

        /// <summary>
        /// The spin handlers treat a scroll bar Value of SPIN_UP as one step up and SPIN_DOWN as
        /// one step down. They then set it back to SPIN_RESET, so the next click changes Value
        /// again.
        /// </summary>
        private const int SPIN_UP = -1;
        private const int SPIN_DOWN = 1;
        private const int SPIN_RESET = 0;
        /// <summary>
        /// The height limits follow from the width limits. 2560 and 160 give 1920 and 120 at 4:3,
        /// and 1440 and 90 at 16:9, so changing one set means changing the matching other.
        /// </summary>
        private const int MAXGRIDHEIGHTFOURBYTHREE = 1920;
        private const int MINGRIDHEIGHTFOURBYTHREE = 120;
        
        private const int MAXGRIDHEIGHTSIXTEENBYNINE = 1440;
        private const int MINGRIDHEIGHTSIXTEENBYNINE = 90;
        
        /// <summary>
        /// Both width limits are multiples of 16 and 4, and each height limit is a multiple of its
        /// ratio's height step. Clamping to a limit therefore keeps the value on the ratio grid,
        /// e.g. 2560 / 16 = 160 and 1440 / 9 = 160.
        /// </summary>
        private const int MAXGRIDWIDTH = 2560;
        private const int MINGRIDWIDTH = 160;

        private const int WIDTH_RATIO_4X3 = 4;
        private const int WIDTH_RATIO_16X9 = 16;

        private const int HEIGHT_RATIO_4X3 = 3;
        private const int HEIGHT_RATIO_16X9 = 9;
        #endregion defines

        #region Private Data

        /// <summary>
        /// Set when a LostFocus handler clamps an out-of-range value. The next spin or arrow step
        /// (isSpinBtnClicked true) is then dropped and the flag cleared; calls passing false ignore
        /// it.
        /// </summary>
        private bool m_isLostFocusCalled;

        /// <summary>
        /// Last width normalized while typing or stepping; 0 means nothing pending.
        /// OnWidthLostFocus writes it back into the box and resets it to 0.
        /// </summary>
        private int m_newWidth;

        /// <summary>
        /// Same as m_newWidth, for the height and OnHeightLostFocus.
        /// </summary>
        private int m_newHeight;

        #endregion

        #region IModalProperty Interface
        
        #region IsModal()
        /// <summary>
        /// Returns whether the window is Modal or not
        /// </summary>
        /// <returns></returns>
        bool IModalProperty.IsModal()
        {
            return true;
        }
        #endregion IsModal()

        #endregion IModalProperty Interface

        #region Constructor

        #region CustomGrid()
        /// <summary>
        /// Constructor for CustomGrid Class
        /// </summary>
        public CustomGrid()
        {
            InitializeComponent();
            
            // tempCustomGrid is shared static state, created only once and kept across openings of
            // this dialog. It supplies the values shown when the current layout is not custom, and
            // it receives the result on OK.
            if (ViewerUIUtilities.tempCustomGrid == null)
            {                
                ViewerUIUtilities.tempCustomGrid = new LYT_Layout();
                ViewerUIUtilities.tempCustomGrid.Grid.SetGridSize(CMN.GridType.SIXTEEN);
                ViewerUIUtilities.tempCustomGrid.Grid.Type = CMN.GridType.Custom;
            }
            
            //Set the initial values for eidt boxes according to the CustomGrid Values from the Layout
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            LYT_Layout layout = layoutUIMngr.GetCurrentLayout();
            // With no current layout the boxes keep whatever EditSpinBox starts with, and no
            // aspect ratio is selected (SelectedIndex stays -1).
            if (layout != null)
            {
                if (layout.Grid.Type == CMN.GridType.Custom)
                {
                    controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = layout.Grid.Size.Height.ToString();
                    controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = layout.Grid.Size.Width.ToString();
                    // Setting SelectedIndex here raises OnAspectRatioChanged. That recomputes the
                    // height text from the width text set above and previews it, so the height
                    // read from the layout is replaced by the ratio-derived one.
                    if (layout.Grid.AspectRatio == CMN.AspectRatioType.FourThree)
                    {
                        controlComboBoxAspectRatio.SelectedIndex = 0;
                    }
                    else
                    {
                        controlComboBoxAspectRatio.SelectedIndex = 1;
                    }
                }
                else
                {
                    controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = ViewerUIUtilities.tempCustomGrid.Grid.Size.Height.ToString();
                    controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = ViewerUIUtilities.tempCustomGrid.Grid.Size.Width.ToString();
                    if (ViewerUIUtilities.tempCustomGrid.Grid.AspectRatio == CMN.AspectRatioType.FourThree)
                    {
                        controlComboBoxAspectRatio.SelectedIndex = 0;
                    }
                    else
                    {
                        controlComboBoxAspectRatio.SelectedIndex = 1;
                    }
                }
            }

            // FIX 192807 : Handle PC-Keyboard up/down arrow.  Preempt the controlViewerEditSpinBox up/down arrow.
            // remove existing handlers
            controlViewerEditSpinBoxHeight.RemoveHandler();
            controlViewerEditSpinBoxHeight.RemoveEditBoxLostFocusHandler();

            //set up new spinbox value changed handler
            controlViewerEditSpinBoxHeight.controlScrollBarSpin.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnHeightSpin);

            // The text handlers are attached only after the boxes were filled above, so that
            // initial text does not run OnHeightTextChanged or OnWidthTextChanged.
            controlViewerEditSpinBoxHeight.controlTextBoxValue.TextChanged += new System.Windows.Controls.TextChangedEventHandler(OnHeightTextChanged);
            controlViewerEditSpinBoxHeight.controlTextBoxValue.LostFocus += new System.Windows.RoutedEventHandler(OnHeightLostFocus);
            //WR64925 - ER 5.5 - Unable to enter 4 digits in H & W textbox
            controlViewerEditSpinBoxHeight.controlTextBoxValue.MaxLength = 4;
            
            // Remove existing handlers
            controlViewerEditSpinBoxWidth.RemoveHandler();
            controlViewerEditSpinBoxWidth.RemoveEditBoxLostFocusHandler();

            //set up new spinbox value changed handler
            controlViewerEditSpinBoxWidth.controlScrollBarSpin.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.OnWidthSpin);
            
            controlViewerEditSpinBoxWidth.controlTextBoxValue.TextChanged += new System.Windows.Controls.TextChangedEventHandler(OnWidthTextChanged);
            controlViewerEditSpinBoxWidth.controlTextBoxValue.LostFocus += new System.Windows.RoutedEventHandler(OnWidthLostFocus);
            //WR64925 - ER 5.5 - Unable to enter 4 digits in H & W textbox
            controlViewerEditSpinBoxWidth.controlTextBoxValue.MaxLength = 4;

            controlViewerEditSpinBoxWidth.MaxValue = MAXGRIDWIDTH;
            controlViewerEditSpinBoxWidth.MinValue = MINGRIDWIDTH;

            controlViewerEditSpinBoxHeight.MaxValue = MAXGRIDHEIGHTFOURBYTHREE;
            controlViewerEditSpinBoxHeight.MinValue = MINGRIDHEIGHTFOURBYTHREE;
        }
        #endregion CustomGrid()

        #endregion Constructor

        #region Events

        #region OnHeightSpin()
        /// <summary>
        /// Handler for Height Spin on the Spin box.
        /// Handles the up/down spin button, by incrementing or decrementing by 3 for aspect ratio 4:3
        /// and by 9 for aspect ratio 16:9
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">Event Arguments associated with this event</param>
        private void OnHeightSpin(Object sender, RoutedEventArgs e)
        {
            // FIX 192807 : Handle PC-Keyboard up/down arrow.  Preempt the controlViewerEditSpinBox up/down arrow.
            controlViewerEditSpinBoxHeight.controlTextBoxValue.Focus();
            controlViewerEditSpinBoxHeight.controlTextBoxValue.SelectAll();

            // Focus() above can raise LostFocus on the width box first; if that clamped a width,
            // the flag it set makes the step below a no-op. Focusing the height box also means
            // OnHeightTextChanged, not OnWidthTextChanged, reacts to the text the step writes.
            // Resetting Value below raises ValueChanged again, and this return keeps that second
            // event from stepping.
            if (controlViewerEditSpinBoxHeight.controlScrollBarSpin.Value == SPIN_RESET)
            {
                return;
            }
            
            if (controlViewerEditSpinBoxHeight.controlScrollBarSpin.Value == SPIN_UP)
            {
                HghtUpClick(true);
            }
            else if (controlViewerEditSpinBoxHeight.controlScrollBarSpin.Value == SPIN_DOWN)
            {
                HghtDownClick(true);
            }

            controlViewerEditSpinBoxHeight.controlScrollBarSpin.Value = SPIN_RESET;
        }
        #endregion OnHeightSpin()

        #region OnWidthSpin()
        /// <summary>
        /// Handler for the Width spin on the spin box.
        /// Handles the up/down spin button by incrementing or decrementing by 4 for aspect ratio 4:3
        /// and by 16 for aspect ratio 16:9
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">Event Arguments associated with this event</param>
        private void OnWidthSpin(Object sender, RoutedEventArgs e)
        {
            // FIX 192807 : Handle PC-Keyboard up/down arrow.  Preempt the controlViewerEditSpinBox up/down arrow.
            controlViewerEditSpinBoxWidth.controlTextBoxValue.Focus();
            controlViewerEditSpinBoxWidth.controlTextBoxValue.SelectAll();

            // Same order as OnHeightSpin: focusing the width box first decides which TextChanged
            // handler reacts, and the reset below re-enters only to return here.
            if (controlViewerEditSpinBoxWidth.controlScrollBarSpin.Value == SPIN_RESET)
            {
                return;
            }
            
            if (controlViewerEditSpinBoxWidth.controlScrollBarSpin.Value == SPIN_UP)
            {                
                WdthUpClick(true);
            }
            else if (controlViewerEditSpinBoxWidth.controlScrollBarSpin.Value == SPIN_DOWN)
            {                
                WdthDownClick(true);
            }
            controlViewerEditSpinBoxWidth.controlScrollBarSpin.Value = SPIN_RESET;
        }
        #endregion OnWidthSpin()
        
        #region OnKeyDownWidth()
        /// <summary>
        /// This method will handle the key down event for width spin
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Event args</param>
        private void OnKeyDownWidth(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                WdthUpClick(true);
                // Marked handled so the text box does not also process the arrow key. Keyboard
                // steps pass true, so they are dropped once after a LostFocus clamp, just like
                // spin clicks.
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                WdthDownClick(true);
                e.Handled = true;
            }
        }
        #endregion OnKeyDownWidth()

        #region OnKeyDownHeight()
        /// <summary>
        /// This method will handle the key down event for height spin box
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Event argument associated with this event</param>
        private void OnKeyDownHeight(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                HghtUpClick(true);
                // Same as OnKeyDownWidth, for the height box.
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                HghtDownClick(true);
                e.Handled = true;
            }
        }
        #endregion OnKeyDownHeight()

        #region OnOkButtonClick()

        /// <summary>
        /// This is the event Handler for the press of the Ok button.
        /// This handler will handle the Ok button click event and will set the customgrid according to user
        /// specified width and height values.
        /// </summary>
        /// <param name="sender">The object that this event handler is attached to</param>
        /// <param name="e">Event arguments associated with this event</param>
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            int cancelParsedValue = 0;
            Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out cancelParsedValue);
            // An empty or non-numeric entry parses as 0 and counts as out of range. Passing false
            // bypasses the LostFocus flag, and for an out-of-range value WdthUpClick only clamps,
            // without a step. E.g. 3000 becomes 2560, with height 1920 at 4:3.
            if ((cancelParsedValue < MINGRIDWIDTH) || (cancelParsedValue > MAXGRIDWIDTH))
            {
                //recalcuate the correct value for the last message prompt
                WdthUpClick(false);
            }

            //do the same for the height
            int cancelParsedHghtValue = 0;
            // The width correction above also rewrote the height text, so this reads the
            // recomputed height.
            Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out cancelParsedHghtValue);
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                //4:3
                if ((cancelParsedHghtValue < MINGRIDHEIGHTFOURBYTHREE) || (cancelParsedHghtValue > MAXGRIDHEIGHTFOURBYTHREE))
                {
                    //recalcuate the correct value for the last message prompt
                    HghtUpClick(false);
                }
            }
            else
            {
                //16:9
                if ((cancelParsedHghtValue < MINGRIDHEIGHTSIXTEENBYNINE) || (cancelParsedHghtValue > MAXGRIDHEIGHTSIXTEENBYNINE))
                {
                    //recalcuate the correct value for the last message prompt
                    HghtUpClick(false);
                }
            }
            
            // Ratio, type and size are written to tempCustomGrid only here. Previews before OK
            // leave it unchanged, and Cancel closes the dialog without touching it.
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                ViewerUIUtilities.tempCustomGrid.Grid.AspectRatio = CMN.AspectRatioType.FourThree;
            }
            else
            {
                ViewerUIUtilities.tempCustomGrid.Grid.AspectRatio = CMN.AspectRatioType.AR16V9;
            }

            ViewerUIUtilities.tempCustomGrid.Grid.Type = CMN.GridType.Custom;

            // Re-read after the corrections above, which may have rewritten both boxes.
            int parsedWidthValue = 0;
            Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out parsedWidthValue);

            int parsedHeightValue = 0;
            Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out parsedHeightValue);

            System.Drawing.Size size = new System.Drawing.Size(parsedWidthValue, parsedHeightValue);
            ViewerUIUtilities.tempCustomGrid.Grid.Size = size;

            // Closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
        #endregion OnOkButtonClick()

        #region OnAspectRatioChanged()

        /// <summary>
        /// This is the event Handler for the AspectRatioChanged event.
        /// This handler will handle the aspect ratio change event and display the grid with the 
        /// values specified in the corresponding edit boxes.
        /// </summary>
        /// <param name="sender">The object that this event handler is attached to</param>
        /// <param name="e">Event arguments associated with this event</param>
        private void OnAspectRatioChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection changes raised before the combo box has finished initializing.
            if (controlComboBoxAspectRatio.IsInitialized)
            {
                int width = 0;
                int height = 0;

                Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out width);

                // The width is kept and the height is derived with integer division. E.g. width
                // 640 gives 480 at 4:3 and 360 at 16:9, and width 650 at 16:9 gives 365 (5850 / 16
                // truncated).
                if (controlComboBoxAspectRatio.SelectedIndex == 0)
                {
                    // AspectRatioType::FOUR_BY_THREE
                    height = (width * HEIGHT_RATIO_4X3) / WIDTH_RATIO_4X3;
                    controlViewerEditSpinBoxHeight.MaxValue = MAXGRIDHEIGHTFOURBYTHREE;
                    controlViewerEditSpinBoxHeight.MinValue = MINGRIDHEIGHTFOURBYTHREE;
                }
                else if (controlComboBoxAspectRatio.SelectedIndex == 1)
                {
                    // AspectRatioType::SIXTEEN_BY_NINE
                    height = (width * HEIGHT_RATIO_16X9) / WIDTH_RATIO_16X9;
                    controlViewerEditSpinBoxHeight.MaxValue = MAXGRIDHEIGHTSIXTEENBYNINE;
                    controlViewerEditSpinBoxHeight.MinValue = MINGRIDHEIGHTSIXTEENBYNINE;
                }
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                PreviewCustomGrid(width, height);
            }

        }
        #endregion OnAspectRatioChanged()

        #region OnWidthTextChanged()
        /// <summary>
        /// This is the event handler for the Width TextChanged Event.
        /// This handler will update the height according to the user specified width value
        /// and will display the grid with the new width and height values.
        /// </summary>
        /// <param name="sender">The object that this event handler is attached to</param>
        /// <param name="e">Event arguments associated with this event</param>
        private void OnWidthTextChanged(object sender, TextChangedEventArgs e)
        {
            int width = 0;
            int height = 0;
            
            // Only numeric text is handled here; anything else, including an emptied box, is
            // replaced at once with 640 and the default height. Writing that text raises
            // TextChanged again, and the new text then parses.
            if (Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out width))
            {
                // Only the box the user is in reacts. Writing the height text below raises
                // OnHeightTextChanged, which returns because that box is not focused, so the two
                // handlers do not keep triggering each other.
                if (controlViewerEditSpinBoxWidth.controlTextBoxValue.IsFocused == true)
                {
                    // The normalized width goes to m_newWidth but is not written back, so the box
                    // keeps the typed text until LostFocus. E.g. 643 typed at 4:3 normalizes to
                    // 644 with height 483, and the box shows 644 once left.
                    NormalizeWidth(ref width);
                    m_newWidth = width;
                    height = this.ComputeForHeightValue(width);
                    controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                    // PreviewCustomGrid ignores values outside the limits, so partial entries such
                    // as 6 or 64 are not displayed.
                    PreviewCustomGrid(width, height);
                }
            }
            else
            {
                //Set the default values of width and height
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = 640.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = GetDefaultHeightValue().ToString();
                e.Handled = true;
            }
        }
        #endregion OnWidthTextChanged()

        #region OnHeightTextChanged()
        /// <summary>
        /// This is the event handler for the Height TextChanged Event.
        /// This handler will update the width according to the user specified height value
        /// and will display the grid with the new width and height values.
        /// </summary>
        /// <param name="sender">The object that this event handler is attached to</param>
        /// <param name="e">Event arguments associated with this event</param>
        private void OnHeightTextChanged(object sender, TextChangedEventArgs e)
        {
            int width = 0;
            int height = 0;
            
            if (Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out height))
            {
                // Same rule as OnWidthTextChanged: only the focused box recomputes the other.
                if (controlViewerEditSpinBoxHeight.controlTextBoxValue.IsFocused == true)
                {
                    // E.g. 485 at 4:3 normalizes to 486 (485 / 3 ≈ 161.67 rounds to 162), and the
                    // width becomes 648.
                    NormalizeHeight(ref height);
                    m_newHeight = height;
                    width = this.ComputeForWidthValue(height);
                    controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = width.ToString();
                    PreviewCustomGrid(width, height);
                }
            }
            else
            {
                //Set the default values of width and height
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = 640.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = GetDefaultHeightValue().ToString();
                e.Handled = true;
            }
        }
        #endregion OnHeightTextChanged()

        #region GetDefaultHeightValue

        /// <summary>
        /// The heights match the default width 640 in each ratio: 640 × 3 / 4 = 480 and 640 × 9 /
        /// 16 = 360. With no ratio selected this returns 0.
        /// </summary>
        private int GetDefaultHeightValue()
        {
            int defaultHeightValue = 0;
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                //4:3
                defaultHeightValue = 480;
            }
            else if (controlComboBoxAspectRatio.SelectedIndex == 1)
            {
                //16:9
                defaultHeightValue = 360;
            }

            return defaultHeightValue;
        }
        #endregion GetDefaultHeightValue

        #region PreviewCustomGrid()
        /// <summary>
        /// This method will set the grid size and will display the custom grid with the specified width and height
        /// </summary>        
        /// <param name="width">Specified Width</param>
        /// <param name="height">Specified Height</param>
        private void PreviewCustomGrid(int width, int height)
        {
            int maxHeight = 0;
            int minHeight = 0;

            // Any index other than 0, including -1, uses the 16:9 height range here.
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                maxHeight = MAXGRIDHEIGHTFOURBYTHREE;
                minHeight = MINGRIDHEIGHTFOURBYTHREE;
            }
            else
            {
                maxHeight = MAXGRIDHEIGHTSIXTEENBYNINE;
                minHeight = MINGRIDHEIGHTSIXTEENBYNINE;
            }

            // Only sizes within the width limits and the current height limits are previewed; all
            // others are ignored without notice.
            if ((width >= MINGRIDWIDTH && width <= MAXGRIDWIDTH) && (height >= minHeight && height <= maxHeight))
            {
                System.Drawing.Size customGridSize = new System.Drawing.Size(width, height);

                LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                if (layoutUIMngr != null)
                {
                    ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DisplayCustomGrid(customGridSize.Width, customGridSize.Height);
                }
            }
        }
        #endregion PreviewCustomGrid()

        #region ComputeForHeightValue

        /// <summary>
        /// Integer division truncates, but a width already normalized to the width step gives an
        /// exact result, e.g. 1280 gives 960 at 4:3 and 720 at 16:9. Returns 0 with no ratio
        /// selected.
        /// </summary>
        private int ComputeForHeightValue(int width)
        {
            int height = 0;
            
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                //4:3
                height = (width * HEIGHT_RATIO_4X3) / WIDTH_RATIO_4X3;
            }
            else if (controlComboBoxAspectRatio.SelectedIndex == 1)
            {                 
                //16:9
                height = (width * HEIGHT_RATIO_16X9) / WIDTH_RATIO_16X9;
            }
               
            return height;
        }
        #endregion

        #region ComputeForWidthValue

        /// <summary>
        /// The inverse of ComputeForHeightValue, with the same truncation. A normalized height
        /// gives an exact width, e.g. 720 at 16:9 gives 1280. Returns 0 with no ratio selected.
        /// </summary>
        private int ComputeForWidthValue(int height)
        {
            int width = 0;
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                //4:3
                width = (height * WIDTH_RATIO_4X3) / HEIGHT_RATIO_4X3;
            }
            else if (controlComboBoxAspectRatio.SelectedIndex == 1)
            {
                //16:9
                width = (height * WIDTH_RATIO_16X9) / HEIGHT_RATIO_16X9;
            }
            return width;
        }
        #endregion ComputeForWidthValue

        #region NormalizeWidth()
        /// <summary>
        /// This method will perform normalize width function.
        /// Searches through the possible width values that can depend on height
        /// and gets the nearest one corresponding to integer number in Error Rate Calculation.
        /// </summary>
        /// <param name="width">Width value that needs to be normalized.</param>
        private void NormalizeWidth(ref int width)
        {            
            int ratio = this.GetWidthRatio();    
            
            // With no ratio selected the step is 0 and the value is left unchanged, which also
            // avoids dividing by 0.
            if (ratio > 0)
            {
                // Snaps to the nearest multiple of the width step. Math.Round rounds halves to
                // even, so at 4:3 650 / 4 = 162.5 becomes 162 and the width 648, while 654 / 4 =
                // 163.5 becomes 164 and 656.
                double errorRate = Convert.ToDouble(width)/Convert.ToDouble(ratio);
                width = (int)(Math.Round(errorRate)*ratio);       
            }
        }
        #endregion NormalizeWidth()

        #region NormalizeHeight()
        /// <summary>
        /// This method will perform normalize height function.
        /// Searches through the possible height values that can depend on width
        /// and gets the nearest one corresponding to integer number in Error Rate Calculation.
        /// </summary>
        /// <param name="height">Height value that needs to be normalized.</param>
        private void NormalizeHeight(ref int height)
        {            
            int ratio = this.GetHeightRatio();

            if (ratio > 0)
            {
                // Snaps to the nearest multiple of the height step with the same
                // round-half-to-even rule, e.g. at 16:9 400 / 9 ≈ 44.4 gives 396.
                double errorRate = Convert.ToDouble(height)/Convert.ToDouble(ratio);
                height = (int)(Math.Round(errorRate)*ratio);
            }
        }
        #endregion NormalizeHeight()

        #region GetWidthRatio()
        /// <summary>
        /// This method will get the ratio of width to be computed in terms of height from the AspectRatio.
        /// </summary>
        /// <returns>The ratio of width to be computed in terms of height</returns>
        private int GetWidthRatio()
        {
            int widthRatio = 0;
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                widthRatio = WIDTH_RATIO_4X3;
            }
            else if (controlComboBoxAspectRatio.SelectedIndex == 1)
            {
                widthRatio = WIDTH_RATIO_16X9;
            }
            return widthRatio;
        }
        #endregion GetWidthRatio()

        #region GetHeightRatio()
        /// <summary>
        /// This method will get the ratio of height to be computed in terms of width from the AspectRatio.
        /// </summary>
        /// <returns>The ratio of height to be computed in terms of width</returns>
        private int GetHeightRatio()
        {
            int heightRatio = 0;
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                heightRatio = HEIGHT_RATIO_4X3;
            }
            else if (controlComboBoxAspectRatio.SelectedIndex == 1)
            {
                heightRatio = HEIGHT_RATIO_16X9;
            }
            return heightRatio;
        }	
        #endregion GetHeightRatio()

        #region WdthUpClick()

        /// <summary>
        /// This method will increment the value in the width textbox, on the Spin UP event for width.
        /// This method will update the height according to AspectRatio = HightRatio * (1/ WidthRatio)
        /// For Aspect Ratio 4:3 the height will change by a value of 3 on the incrementing of width by value of 4.
        /// For Aspect Ratio 16:9 the height will change by a value of 9 on the incrementing of width by value of 16.
        /// </summary>
        private void WdthUpClick(bool isSpinBtnClicked)
        {
            // A spin or arrow step that follows a LostFocus clamp is dropped once and the flag
            // cleared. Calls from OK and LostFocus pass false and always run.
            if (m_isLostFocusCalled)
            {
                if (isSpinBtnClicked)
                {
                    m_isLostFocusCalled = false;
                    return;
                }
            }

            if (controlViewerEditSpinBoxWidth.controlTextBoxValue != null)
            {
                int width = 0;
                int height = 0;
                int ratio = this.GetWidthRatio();
                if (Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out width))
                {
                    NormalizeWidth(ref width);
                    // A step is taken only from inside [min, max); a value at the maximum or
                    // outside the range is only clamped. E.g. at 16:9 2550 normalizes to 2544 and
                    // steps to 2560, while 3000 clamps to 2560 without a step.
                    if (width < MAXGRIDWIDTH && width >= MINGRIDWIDTH)
                    {
                        width += ratio;
                    }

                    if (width > MAXGRIDWIDTH)
                    {
                        width = MAXGRIDWIDTH;
                    }
                    else if (width < MINGRIDWIDTH)
                    {
                        width = MINGRIDWIDTH;
                    }
                }
                // The height always follows the width, so the pair keeps the selected ratio.
                height = ComputeForHeightValue(width);
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = width.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                //Store the new witdh value, to save the possible value when OOB message pops up
                m_newWidth = width;
                PreviewCustomGrid(width, height);
            }
        }
        #endregion WdthUpClick()

        #region WdthDownClick()
        /// <summary>
        /// This method will decrement the value in the width textbox, on the spin Down event for width.
        /// This method will also update the height according to AspectRatio = HightRatio * (1/ WidthRatio)
        /// For Aspect Ratio 4:3 the height will change by a value of 3 on the decrementing of width by value of 4.
        /// For Aspect Ratio 16:9 the height will change by a value of 9 on the decrementing of width by value of 16.
        /// </summary>
        private void WdthDownClick(bool isSpinBtnClicked)
        {
            // Same one-time drop as in WdthUpClick.
            if (m_isLostFocusCalled)
            {
                if (isSpinBtnClicked)
                {
                    m_isLostFocusCalled = false;
                    return;
                }
            }

            if (controlViewerEditSpinBoxWidth.controlTextBoxValue != null)
            {
                int width = 0;
                int height = 0;
                int ratio = this.GetWidthRatio();
                if (Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out width))
                {
                    NormalizeWidth(ref width);
                    // Mirrors WdthUpClick with the range (min, max], so a value at the minimum
                    // stays there and one below it is raised to the minimum.
                    if (width <= MAXGRIDWIDTH && width > MINGRIDWIDTH)
                    {
                        width -= ratio;
                    }
                    
                    if (width > MAXGRIDWIDTH)
                    {
                        width = MAXGRIDWIDTH;
                    }
                    else if (width < MINGRIDWIDTH)
                    {
                        width = MINGRIDWIDTH;
                    }
                }
                height = ComputeForHeightValue(width);
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = width.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                //Store the new witdh value, to save the possible value when OOB message pops up
                m_newWidth = width;
                PreviewCustomGrid(width, height);
            }
        }
        #endregion WdthDownClick()

        #region GetMinMaxHeightValues
        /// <summary>
        /// This method will return theMin and Max Height Values depending the aspect ratio
        /// </summary>
        /// <param Name="aspectRatio">The AspectRatio for which the max and min height value needs to be found</param>
        /// <param Name="minHeight">The minimum allowed height value</param>
        /// <param Name="maxHeight">The maximum allowed height value</param>
        private void GetMinMaxHeightValues(int aspectRatio, ref int minHeight, ref int maxHeight)
        {
            // Any index other than 0, including -1, gets the 16:9 limits.
            if (aspectRatio == 0)
            {
                minHeight = MINGRIDHEIGHTFOURBYTHREE;
                maxHeight = MAXGRIDHEIGHTFOURBYTHREE;
            }
            else
            {
                minHeight = MINGRIDHEIGHTSIXTEENBYNINE;
                maxHeight = MAXGRIDHEIGHTSIXTEENBYNINE;
            }  
        }
        #endregion GetMinMaxHeightValues

        #region HghtUpClick()
        /// <summary>
        /// This method will increment the value in the height textbox, on the Spin UP event for height.
        /// This method will update the width according to AspectRatio = WidthRatio * (1/ HeightRatio)
        /// For Aspect Ratio 4:3 the width will change by a value of 4 on the incrementing of height by value of 3.
        /// For Aspect Ratio 16:9 the width will change by a value of 16 on the incrementing of height by value of 9.
        /// </summary>
        private void HghtUpClick(bool isSpinBtnClicked)
        {
            // Same one-time drop as in WdthUpClick.
            if (m_isLostFocusCalled)
            {
                if (isSpinBtnClicked)
                {
                    m_isLostFocusCalled = false;
                    return;
                }
            }

            if (controlViewerEditSpinBoxHeight.controlTextBoxValue != null)
            {                
                int width = 0;
                int height = 0;

                int maxHeight = 0;
                int minHeight = 0;

                int ratio = this.GetHeightRatio();
                
                GetMinMaxHeightValues(controlComboBoxAspectRatio.SelectedIndex, ref minHeight, ref maxHeight);
                if (Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out height))
                {
                    NormalizeHeight(ref height);                    
                    // A step is taken only inside [min, max) of the selected ratio, and the width
                    // is then derived from the clamped height. E.g. at 4:3 1919 normalizes to 1920
                    // (639.67 rounds to 640) and stays at the maximum.
                    if (height < maxHeight && height >= minHeight)
                    {
                        height += ratio;
                    }

                    if (height > maxHeight)
                    {
                        height = maxHeight;
                    }
                    else if (height < minHeight)
                    {
                        height = minHeight;
                    }
                    width = this.ComputeForWidthValue(height);
                }
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = width.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                //Store the new height value, to save the possible value when OOB message pops up
                m_newHeight = height;
                PreviewCustomGrid(width, height);
            }
        }
        #endregion HghtUpClick()

        #region HghtDownClick()
        /// <summary>
        /// This method will decrement the value in the height textbox.
        /// This method will update the width according to AspectRatio = WidthRatio * (1/ HeightRatio)
        /// For Aspect Ratio 4:3 the width will change by a value of 4 on the decrementing of height by value of 3.
        /// For Aspect Ratio 16:9 the width will change by a value of 16 on the decrementing of height by value of 9.
        /// </summary>
        private void HghtDownClick(bool isSpinBtnClicked)
        {
            // Same one-time drop as in WdthUpClick.
            if (m_isLostFocusCalled)
            {
                if (isSpinBtnClicked)
                {
                    m_isLostFocusCalled = false;
                    return;
                }
            }

            if (controlViewerEditSpinBoxHeight.controlTextBoxValue != null)
            {
                int width = 0;
                int height = 0;
                int minHeight = 0;
                int maxHeight = 0;
                int ratio = this.GetHeightRatio();

                GetMinMaxHeightValues(controlComboBoxAspectRatio.SelectedIndex, ref minHeight, ref maxHeight);
                if (Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out height))
                {
                    NormalizeHeight(ref height);
                    // Mirrors HghtUpClick with (min, max]. E.g. at 16:9 90 stays 90, and 99 steps
                    // down to 90.
                    if (height <= maxHeight && height > minHeight)
                    {
                        height -= ratio;
                    }
                    
                    if (height > maxHeight)
                    {
                        height = maxHeight;
                    }
                    else if (height < minHeight)
                    {
                        height = minHeight;
                    }
                    width = this.ComputeForWidthValue(height);
                }
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = width.ToString();
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = height.ToString();
                //Store the new height value, to save the possible value when OOB message pops up
                m_newHeight = height;
                PreviewCustomGrid(width, height);
            }
        }        
        #endregion HghtDownClick()

        #region OnWidthLostFocus()
        /// <summary>
        /// This method will handle the Lostfocus event of the width textbox
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">Event Args associated with the event</param>
        private void OnWidthLostFocus(object sender, RoutedEventArgs e)
        {
            int parsedWidth = 0;
            Int32.TryParse(controlViewerEditSpinBoxWidth.controlTextBoxValue.Text, out parsedWidth);
            // Out-of-range or non-numeric text is clamped through WdthUpClick. The flag is set so
            // the next spin or arrow step is dropped.
            if ((parsedWidth < MINGRIDWIDTH) || (parsedWidth > MAXGRIDWIDTH))
            {
                m_isLostFocusCalled = true;
                //recalcuate the correct value for the last message prompt
                WdthUpClick(false);
            }

            // parsedWidth holds the text as it was before any clamp above. If it differs from the
            // last normalized width, the box gets that width, e.g. 643 typed at 4:3 becomes 644.
            // The box is no longer focused, so this write does not recompute the height, and
            // resetting m_newWidth keeps a later LostFocus from reapplying it.
            if ((m_newWidth != 0) && parsedWidth != m_newWidth)
            {
                // Changing value to most recent entered if newWidth!=0 and different
                controlViewerEditSpinBoxWidth.controlTextBoxValue.Text = m_newWidth.ToString();
                m_newWidth = 0;
            }

        }
        #endregion OnWidthLostFocus()

        #region OnHeightLostFocus()
        /// <summary>
        /// This method will handle the Lostfocus event of the height textbox
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">Event Args associated with the event</param>
        private void OnHeightLostFocus(object sender, RoutedEventArgs e)
        {
            int parsedHeightValue = 0;
            Int32.TryParse(controlViewerEditSpinBoxHeight.controlTextBoxValue.Text, out parsedHeightValue);
            // The limits depend on the ratio; any index other than 0 uses the 16:9 range.
            if (controlComboBoxAspectRatio.SelectedIndex == 0)
            {
                if ((parsedHeightValue < MINGRIDHEIGHTFOURBYTHREE) || (parsedHeightValue > MAXGRIDHEIGHTFOURBYTHREE))
                {
                    m_isLostFocusCalled = true;
                    //recalcuate the correct value for the last message prompt
                    HghtUpClick(false);
                }
            }
            else
            {
                if ((parsedHeightValue < MINGRIDHEIGHTSIXTEENBYNINE) || (parsedHeightValue > MAXGRIDHEIGHTSIXTEENBYNINE))
                {
                    m_isLostFocusCalled = true;
                    //recalcuate the correct value for the last message prompt
                    HghtUpClick(false);
                }
            }

            // Same write-back as in OnWidthLostFocus, e.g. 485 typed at 4:3 becomes 486.
            if ((m_newHeight != 0) && parsedHeightValue != m_newHeight)
            {
                // Changing value to most recent entered if newHeight!=0 and different
                controlViewerEditSpinBoxHeight.controlTextBoxValue.Text = m_newHeight.ToString();
                m_newHeight = 0;
            }
        }
        #endregion OnHeightLostFocus()

        #endregion Events
    }
}
