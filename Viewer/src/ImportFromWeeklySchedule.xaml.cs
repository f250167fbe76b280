/*
 * A modal dialog that asks which weekday's schedule to import. When OK is clicked it scans the
 * grid's children for the checked radio button, keeps that button's text as Day and sets
 * DialogResult to true. Cancel leaves Day null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for ImportFromWeeklySchedule.xaml
    /// </summary>
    public sealed partial class ImportFromWeeklySchedule : Window, IModalProperty
    {
        #region Member Variables
        /// <summary>
        /// Stays null until OK finds a checked button.
        /// </summary>
        private String m_day;
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the day that the user selected to import from
        /// </summary>
        public String Day
        {
            get { return m_day; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Explicit interface implementation that always reports this dialog as modal.
        /// </summary>
        bool IModalProperty.IsModal()
        {
            return true;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of ImportFromWeeklySchedule.
        /// </summary>
        public ImportFromWeeklySchedule()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Call back for when the Ok button is clicked.  Saves the
        /// day selected and sets the dialog box result to true
        /// </summary>
        /// <param name="sender">Object that sent this event</param>
        /// <param name="e">Route event args</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The grid also holds TextBlocks, and the as-cast turns those into null so they are
            // skipped.
            RadioButton radioButtonSelectedDay = null;
            // Determine which day was selected
            for (int i = 0; i < controlGridImportSchedule.Children.Count; i++)
            {
                radioButtonSelectedDay = controlGridImportSchedule.Children[i] as RadioButton;
                if (radioButtonSelectedDay != null)
                {
                    // Radio buttons in one panel form a single group, so at most one is checked.
                    // Monday starts checked, which means a match is normally found; if none were
                    // checked, DialogResult would stay unset and the dialog would remain open.
                    if (radioButtonSelectedDay.IsChecked == true)
                    {
                        // The label text is returned as it is, for example "Tuesday", so callers
                        // must match on these English strings.
                        m_day = radioButtonSelectedDay.Content.ToString();
                        DialogResult = true;                       
                        break;
                    }                   
                }
            }
        }
        #endregion
    }
}
