using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using Screen = System.Windows.Forms.Screen;

using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for CustomMsgBox.xaml
    /// The CustomMsgBox class represents a modal dialog box that can have a title,
    /// a message, some buttons and an icon. This class mimics the standard MessageBox
    /// class but with much more flexible UI.
    /// </summary>
    public sealed partial class CustomMsgBox : Window, IModalProperty
    {
        #region Data Members
        //record what button is clicked
        private MessageBoxResult m_result;

        //set the location to show message box
        private static Point m_messageBoxPoint;

        //set the initital location to show message box
        private static Point m_initPoint;

        //show the count of message box
        private static int m_messageBoxCount;

        //show if the message box is cascaded
        private bool m_isCascaded;

        //store the screen that current window is on
        private static Screen m_currentScreen;

        //store next CustomMsbBox to show
        private static CustomMsgBox NextMsgBox = null;

        //show if the customer message box is for closing
        private bool m_isCustomMsgBoxForClosing = false;

        //show if custom message box is shown
        private static bool m_isMessageBoxShown = false;
        #endregion Data Members

        /// <summary>
        /// IModalProperty interface - IsModal method
        /// </summary>
        bool IModalProperty.IsModal()
        {
            // Always true, so anything checking IModalProperty treats every instance of this
            // dialog as modal, whichever constructor built it.
            return true;
        }

        #region CTOR

        /// <summary>
        /// Constructor, no parameters.
        /// </summary>
        public CustomMsgBox()
        {
            // Every other constructor chains here, so the closing flag starts true for every
            // dialog until a caller clears it through IsCustomMsgBoxForClosing.
            this.InitializeComponent();
            m_isCustomMsgBoxForClosing = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">Title of the messagebox</param>
        /// <param name="message">Body of the messagebox</param>
        /// <param name="msgButtons">Buttons on the messagebox</param>
        public CustomMsgBox(string title, string message, MessageBoxButton msgButtons) : this()
        {
            this.Title = title;
            this.controlImage001.Visibility = Visibility.Collapsed;
            this.controlTextBlockCustomMsg.Text = message;
            this.SetButtons(msgButtons);
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="image">The icon image type, displayed on message box</param>
        /// <param name="title">Title of the messagebox</param>
        /// <param name="message">Body of the messagebox</param>
        /// <param name="msgButtons">Buttons on the messagebox</param>
        public CustomMsgBox(MessageBoxImage image, string title, string message, MessageBoxButton msgButtons) : this()
        {
            this.Title = title;
            this.controlImage001.Source = SystemIconConverter.GetIconImage(image);
            this.controlTextBlockCustomMsg.Text = message;
            this.SetButtons(msgButtons);
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="image">The icon image type, displayed on message box</param>
        /// <param name="title">Title of the messagebox</param>
        /// <param name="message">Body of the messagebox</param>
        /// <param name="msgButtons">Buttons on the messagebox</param>
        /// <param name="owner">The owner window</param>
        public CustomMsgBox(MessageBoxImage image, string title, string message, MessageBoxButton msgButtons, Window owner) : this()
        {
            this.Title = title;
            this.controlImage001.Source = SystemIconConverter.GetIconImage(image);
            this.controlTextBlockCustomMsg.Text = message;
            this.SetButtons(msgButtons);

            // Manual placement is needed because OnLoaded sets Left and Top itself for cascaded
            // boxes; with CenterScreen those values would be overridden.
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            // only record the current screen once while m_messageBoxCount is 0
            if (m_messageBoxCount == 0)
            {
                // Only the first box of a stack picks the screen; later boxes reuse it so the
                // whole cascade stays on one monitor even if the owner moves. A null result makes
                // OnLoaded fall back to the primary work area.
                m_currentScreen = FindCurrentScreen(owner);
            }
            
            // Only this constructor opts into cascading, so only boxes built with an owner change
            // or read the shared counter.
            m_isCascaded = true;
        }

        /// <summary>
        /// Constructor with checkbox control
        /// </summary>
        /// <param name="image">The icon image type, displayed on message box</param>
        /// <param name="title">Title of the messagebox</param>
        /// <param name="message">Body of the messagebox</param>
        /// <param name="msgButtons">Buttons on the messagebox</param>
        /// <param name="hasCheckbox">True if the messagebox contains a checkbox</param>
        /// <param name="chkBoxContent">The contents of the checkbox</param>
        public CustomMsgBox(MessageBoxImage image, string title, string message, MessageBoxButton msgButtons, bool hasCheckbox, string chkBoxContent) : this()
        {
            this.Title = title;
            this.controlImage001.Source = SystemIconConverter.GetIconImage(image);
            this.controlTextBlockCustomMsg.Text = message;
            this.SetButtons(msgButtons);
            this.SetCheckBoxVisibility(hasCheckbox);
            // The checkbox row's content is set even when hasCheckbox is false; it is just not
            // shown.
            this.controlCheckBoxOption.Content = chkBoxContent;
        }

        /// <summary>
        /// Constructor for custom messages with html links
        /// </summary>
        /// <param name="image">The icon image type, displayed on message box</param>
        /// <param name="title">Title of the messagebox</param>
        /// <param name="upperMessage">Body of the messagebox before the html link</param>
        /// <param name="lowerMessage">Body of the messagebox after the html link</param>
        /// <param name="msgButtons">Buttons on the messagebox</param>
        /// <param name="installerUrl">Link to be embedded in this message box</param>
        public CustomMsgBox(MessageBoxImage image, string title, string upperMessage, string lowerMessage, 
            MessageBoxButton msgButtons, string installerUrl) : this()
        {
            this.Title = title;
            this.controlImage001.Source = SystemIconConverter.GetIconImage(image);

            // add the beginning part of the message
            Run upperRun = new Run(upperMessage + "\n\n");
            // Two newlines put a blank line between the upper text and the link. The lower part is
            // prefixed the same way.
            this.controlTextBlockCustomMsg.Inlines.Add(upperRun);

            // add Run for the link
            Run linkRun = new Run(installerUrl);

            // create a hyperlink and add the run to it
            Hyperlink hyperlink = new Hyperlink(linkRun);

            // set the destination of the hyperlink
            hyperlink.NavigateUri = new Uri(installerUrl);

            // handle the hyperlink by opening it in a browser
            hyperlink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(RequestNavigate);

            // add the link to the message content
            this.controlTextBlockCustomMsg.Inlines.Add(hyperlink);

            // check if there is text to display after the latter part of message
            if (!string.IsNullOrEmpty(lowerMessage))
            {
                // add Run for the last part of message
                Run lowerRun = new Run("\n\n" + lowerMessage);

                // add the last part of the message
                this.controlTextBlockCustomMsg.Inlines.Add(lowerRun);
            }
            this.SetButtons(msgButtons);
            // If it's yes or no message box. set focus on No as default
            if (msgButtons == MessageBoxButton.YesNo)
            {
                // This runs after SetButtons, so No replaces Yes as the default for Space and Enter.
                this.controlButtonYes.IsDefault = false;
                this.controlButtonNo.IsDefault = true;
                this.controlButtonNo.Focus();
            }          
            // Each message part is added in turn; a null upperMessage still adds the two newlines,
            // and a null or malformed installerUrl throws from the Uri constructor.
        }

        #endregion

        /// <summary>
        /// Event handler for a link in a message
        /// </summary>
        /// <param name="sender">Sender from the event</param>
        /// <param name="e">Request navigate arguments that indicate the page to navigate to</param>
        private void RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Hands the link to the shell so it opens in the system default browser rather than
            // inside this window. Handled stops any other navigation.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
        /// <summary>
        /// This method finds current screen from screens list.
        /// </summary>
        /// <param name="owner">the owner window</param>
        /// <returns>the matched screen</returns>
        private Screen FindCurrentScreen(Window owner)
        {
            // The first screen whose bounds contain the owner's top-left corner wins; if
            // none match, the result is null.
            foreach (Screen item in Screen.AllScreens)
            {
                if (IsWindowInCurrentScreen(owner, item))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// This method checks whether the window is in the current screen
        /// using window left, window top and screen bounds.
        /// </summary>
        /// <param name="owner">the owner window</param>
        /// <param name="screen">screen</param>
        /// <returns>true if the window is in the screen else false</returns>
        private bool IsWindowInCurrentScreen(Window owner, Screen screen)
        {
            // Negative coordinates are kept, so a window on a monitor left of or above the
            // primary is matched against that monitor.
            double localLeft = owner.Left;

            double localTop = owner.Top;
            
            // Edges are inclusive on both sides, so a point on the border shared by two screens
            // matches whichever comes first in AllScreens.
            if (localLeft >= screen.Bounds.X)
            {
                if (localLeft <= (screen.Bounds.X + screen.Bounds.Width))
                {
                    if (localTop >= screen.Bounds.Y)
                    {
                        if (localTop <= (screen.Bounds.Y + screen.Bounds.Height))
                        {
                            return true;
                        }
                    }
                }

            }
            // Only the owner's top-left corner is tested; its size plays no part.
            return false;
        }

        /// <summary>
        /// Event handler for the Loaded event
        /// It adjusts the location of the message box
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the RoutedEventHandler event</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //Adjust the location of the message box
            if (m_isCascaded)
            {
                // ActualWidth and ActualHeight are valid only after layout, which is why placement
                // happens on Loaded and not in the constructor.
                double x, y;

                //Init point at center
                x = (SystemParameters.WorkArea.Width / 2) - (this.ActualWidth / 2);
                y = (SystemParameters.WorkArea.Height / 2) - (this.ActualHeight / 2);

                // The first box in a stack is centred and becomes the reset point. Example: a
                // 1920x1040 working area on a screen at X 1920 with a 400x200 box gives x =
                // 960-200+1920 = 2680 and y = 520-100+0 = 420.
                if (0 == m_messageBoxCount)
                {
                    // screen the window on is not null
                    if (m_currentScreen != null)
                    {
                        //calculate the center with multiple screen
                        x = (m_currentScreen.WorkingArea.Width / 2)
                            - (this.ActualWidth / 2) + m_currentScreen.Bounds.X;
                        // The Bounds offset moves the centre onto a secondary monitor. WorkingArea
                        // size is used together with Bounds origin, so a taskbar at the top or
                        // left is not allowed for.
                        y = (m_currentScreen.WorkingArea.Height / 2)
                            - (this.ActualHeight / 2) + m_currentScreen.Bounds.Y;
                    }

                    // m_initPoint is where a cascade wraps back to once it would run off the
                    // screen.
                    m_messageBoxPoint = new Point(x, y);
                    m_initPoint = new Point(x, y);
                    this.Left = x;
                    this.Top = y;
                }
                else
                {
                    //Check if it's reach the right border or bottom border
                    // screen the window on is not null
                    if (m_currentScreen != null)
                    {
                        //calculate the center with multiple screen
                        if ((m_messageBoxPoint.X + this.ActualWidth > 
                                (m_currentScreen.Bounds.X + m_currentScreen.Bounds.Width - 10))
                            || (m_messageBoxPoint.Y + this.ActualHeight > 
                                (m_currentScreen.Bounds.Y + m_currentScreen.Bounds.Height - 10)))
                        {
                            // If the next box would come within 10 pixels of the screen's right or
                            // bottom edge, it goes back to the first box's position. The check
                            // uses the current point before stepping.
                            m_messageBoxPoint.X = m_initPoint.X;
                            m_messageBoxPoint.Y = m_initPoint.Y;
                        }
                        else
                        {
                            // Each later box is shifted by one caption button size, so the title
                            // bar of the box below stays visible.
                            m_messageBoxPoint.X += SystemParameters.WindowCaptionButtonWidth;
                            m_messageBoxPoint.Y += SystemParameters.WindowCaptionButtonHeight;
                        }
                    }

                    else if ((m_messageBoxPoint.X + this.ActualWidth > SystemParameters.WorkArea.Width - 10)
                        || (m_messageBoxPoint.Y + this.ActualHeight > SystemParameters.WorkArea.Height - 10))
                    {
                        // Without a recorded screen, the primary work area is the limit.
                        m_messageBoxPoint.X = m_initPoint.X;
                        m_messageBoxPoint.Y = m_initPoint.Y;
                    }
                    else
                    {
                        m_messageBoxPoint.X += SystemParameters.WindowCaptionButtonWidth;
                        m_messageBoxPoint.Y += SystemParameters.WindowCaptionButtonHeight;
                    }

                    // The shared point is kept in step with the box just placed, so the next box
                    // offsets from it.
                    this.Left = m_messageBoxPoint.X;
                    this.Top = m_messageBoxPoint.Y;
                }
                // The count is raised only after placement, so the first box sees 0. It goes down
                // again in OnClosed.
                m_messageBoxCount++;
            }
        }

        /// <summary>
        /// Event handler for the Button Click event.
        /// This is the event handler for all the buttons on the message box.
        /// It assigns the appropriate value to the m_result field based on the button clicked
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the RoutedEventHandler event</param>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The sender is null when Space is pressed with no default button. None of the
            // branches then match, and the result stays at its default, None.
            Button button = sender as Button;
             
            if (button == this.controlButtonYes)
            {
                m_result = MessageBoxResult.Yes;
            }
            else if (button == this.controlButtonNo)
            {
                m_result = MessageBoxResult.No;
            }
            else if (button == this.controlButtonOK)
            {
                m_result = MessageBoxResult.OK;
            }
            else if (button == this.controlButtonCancel)
            {
                m_result = MessageBoxResult.Cancel;
            }

            //Include MessageCustomBox which was cascaded
            m_isMessageBoxShown = false;

            // The next box is shown after Close; ShowDialog blocks this handler until that box is
            // dismissed, and only then is the field cleared.
            this.Close();

            // The identity check stops a box from reopening itself if it was queued as its own
            // successor.
            if (NextMsgBox != null && !Object.Equals(this, NextMsgBox))
            {
                //Show next MessageCustomBox which was delayed
                NextMsgBox.ShowDialog();
                NextMsgBox = null;
            }
        }

        /// <summary>
        /// Lowers the shared cascade count however the window is closed.
        /// </summary>
        /// <param name="e">An object that contains the event data</param>
        protected override void OnClosed(EventArgs e)
        {
            //Only need to update m_ messageBoxCount when this message box is cascaded
            if (m_isCascaded)
            {
                m_messageBoxCount--;
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Event handler for the Key Down event.
        /// It invokes the same code of the buttons click event handler
        /// </summary>
        /// <param name="sender">The object that throws the event</param>
        /// <param name="e">An object that contains data for the key event</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // The sender here is the window, not a button, so this starts as null unless a key
            // below picks one.
            Button button = sender as Button;

            //Regard "Space" as default button "click"
            if (e.Key == Key.Space)
            {
                //Click default button
                if (this.controlButtonOK.IsDefault)
                {
                    button = this.controlButtonOK;
                }
                else if (this.controlButtonYes.IsDefault)
                {
                    button = this.controlButtonYes;
                }
                else if (this.controlButtonNo.IsDefault)
                {
                    button = this.controlButtonNo;
                }
                else if (this.controlButtonCancel.IsDefault)
                {
                    button = this.controlButtonCancel;
                }
                // Space always closes the dialog through the same path as a click, using whichever
                // visible button is the default.
                OnButtonClick(button, null);
            }
            else
            {
                //Key event -- shifting default button between "OK" and "cancel"
                //or "Yes" and "No"
                if (((e.Key == Key.Left) ||
                     (e.Key == Key.Right) ||
                     (e.Key == Key.Up) ||
                     (e.Key == Key.Down)))
                {
                    // A lone OK has nothing to switch to.
                    if ((this.controlButtonOK.IsVisible) &&
                        (!this.controlButtonCancel.IsVisible))
                    {
                        return;
                    }

                    // Two-button layouts just swap the default, so every arrow key acts the same
                    // way.
                    if ((this.controlButtonOK.IsVisible) && (this.controlButtonCancel.IsVisible))
                    {
                        this.controlButtonOK.IsDefault = !this.controlButtonOK.IsDefault;
                        this.controlButtonCancel.IsDefault = !this.controlButtonCancel.IsDefault;
                    }
                    else if ((this.controlButtonYes.IsVisible) && (this.controlButtonNo.IsVisible)
                        && (!this.controlButtonCancel.IsVisible))
                    {
                        this.controlButtonYes.IsDefault = !this.controlButtonYes.IsDefault;
                        this.controlButtonNo.IsDefault = !this.controlButtonNo.IsDefault;
                    }
                    else if ((this.controlButtonYes.IsVisible) && (this.controlButtonNo.IsVisible)
                        && (this.controlButtonCancel.IsVisible))
                    {
                        // With three buttons, Right and Down move Yes to No to Cancel and back to
                        // Yes; Left and Up go the other way.
                        if ((e.Key == Key.Right) || (e.Key == Key.Down))
                        {
                            if (this.controlButtonYes.IsDefault)
                            {
                                this.controlButtonYes.IsDefault = false;
                                this.controlButtonNo.IsDefault = true;
                            }
                            else if (this.controlButtonNo.IsDefault)
                            {
                                this.controlButtonNo.IsDefault = false;
                                this.controlButtonCancel.IsDefault = true;
                            }
                            else
                            {
                                this.controlButtonCancel.IsDefault = false;
                                this.controlButtonYes.IsDefault = true;
                            }
                        }
                        else 
                        {
                            if (this.controlButtonYes.IsDefault)
                            {
                                this.controlButtonYes.IsDefault = false;
                                this.controlButtonCancel.IsDefault = true;
                            }
                            else if (this.controlButtonNo.IsDefault)
                            {
                                this.controlButtonNo.IsDefault = false;
                                this.controlButtonYes.IsDefault = true;
                            }
                            else
                            {
                                this.controlButtonCancel.IsDefault = false;
                                this.controlButtonNo.IsDefault = true;
                            }
                        }
                    }
                }
            }
        }

        private void SetCheckBoxVisibility(bool isVisible)
        {
            if (isVisible)
            {
                this.controlCheckBoxOption.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden still takes up layout space, unlike the Collapsed set in the markup, so
                // hiding the checkbox keeps the button row the same height.
                this.controlCheckBoxOption.Visibility = Visibility.Hidden;
            }
        }
                
        /// <summary>
        /// Helper function to set the visibility of the buttons 
        /// based on MessageBoxButton value.
        /// </summary>
        /// <param name="msgButtons">MessageBoxButtons mask</param>
        private void SetButtons(MessageBoxButton msgButtons)
        {
            // Exactly one visible button is made the default. OK and YesNo both start on the
            // affirmative, and the arrow keys in OnKeyDown rely on that.
            if (msgButtons == MessageBoxButton.OK)
            {
                this.controlButtonOK.Visibility = Visibility.Visible;
                this.controlButtonOK.IsDefault = true;
            }
            else if (msgButtons == MessageBoxButton.YesNo)
            {
                this.controlButtonYes.Visibility = Visibility.Visible;
                this.controlButtonNo.Visibility = Visibility.Visible;
                this.controlButtonYes.IsDefault = true;
            }
            else if (msgButtons == MessageBoxButton.OKCancel)
            {
                this.controlButtonOK.Visibility = Visibility.Visible;
                this.controlButtonCancel.Visibility = Visibility.Visible;
                this.controlButtonOK.IsDefault = true;
            }
            else if (msgButtons == MessageBoxButton.YesNoCancel)
            {
                this.controlButtonYes.Visibility = Visibility.Visible;
                this.controlButtonNo.Visibility = Visibility.Visible;
                this.controlButtonCancel.Visibility = Visibility.Visible;
                this.controlButtonYes.IsDefault = true;
            }
        }

        /// <summary>
        /// Only one box can wait at a time; a second call replaces the first. The waiting box is
        /// shown when any dialog's button is clicked.
        /// </summary>
        public void DelayShowWindow(CustomMsgBox DelayedMsgBox)
        {
            NextMsgBox = DelayedMsgBox;
        }

        #region properties

        /// <summary>
        /// The result stays None if the window is closed without a button.
        /// </summary>
        public MessageBoxResult Result
        {
            get
            {
                return m_result;
            }
        }

        public bool IsCustomMsgBoxForClosing
        {
            get 
            {
                return m_isCustomMsgBoxForClosing;
            }
            set
            {
                m_isCustomMsgBoxForClosing = value;
            }
        }

        /// <summary>
        /// This is a static flag behind an instance property, so it is shared by every dialog, and
        /// any button click clears it.
        /// </summary>
        public bool IsMessageBoxShown
        {
            get
            {
                return m_isMessageBoxShown;
            }
            set
            {
                m_isMessageBoxShown = value;
            }
        }
        #endregion
    }
}
