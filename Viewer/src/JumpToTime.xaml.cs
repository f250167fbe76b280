using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Viewer.Interfaces;

namespace Viewer
{
    public sealed partial class JumpToTime : Window, IModalProperty
    {
        public delegate void MoveTimelineToDateTime(DateTime time);

        private MoveTimelineToDateTime m_mover;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public JumpToTime()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the JumpToTime class.
        /// This class creates a user interface that allows the date and time to be entered.
        /// </summary>
        /// <param name="mover">A MoveTimelineToDateTime delegate. This will become the m_mover member
        /// to which other objects can add their delegates to move to a datetime.</param>
        /// <param name="dateTime">A datetime that initialises the calendar control and time fields.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public JumpToTime(MoveTimelineToDateTime mover, DateTime dateTime)
        {
            InitializeComponent();

            

            controlViewerTimeEditSpinBoxTime.controlStackPanelSeconds.Visibility = Visibility.Visible;
            controlFormsMonthCalendarDate.MaxSelectionCount = 1;
            controlFormsMonthCalendarDate.MinDate = UIConstants.MinimumDateTime;
            controlFormsMonthCalendarDate.MaxDate = DateTime.Now;

            // When the clock is not past the minimum date, the calendar and fields start at the
            // minimum date and midnight.
            if (DateTime.Now > UIConstants.MinimumDateTime)
            {
                // A dateTime later than now is clamped to today, but the time fields still take
                // the time from dateTime.
                if(dateTime > controlFormsMonthCalendarDate.MaxDate)
                {
                    controlFormsMonthCalendarDate.SetDate(controlFormsMonthCalendarDate.MaxDate);
                }
                else
                {
                    controlFormsMonthCalendarDate.SetDate(dateTime);
                }
                controlViewerTimeEditSpinBoxTime.controlTextBoxHour.Text = dateTime.Hour.ToString().PadLeft(2, '0');
                controlViewerTimeEditSpinBoxTime.controlTextBoxMinute.Text = dateTime.Minute.ToString().PadLeft(2, '0');
                controlViewerTimeEditSpinBoxTime.controlTextBoxSeconds.Text = dateTime.Second.ToString().PadLeft(2, '0');
            }
            else
            {
                controlFormsMonthCalendarDate.SetDate(UIConstants.MinimumDateTime);
                controlViewerTimeEditSpinBoxTime.controlTextBoxHour.Text = "00";
                controlViewerTimeEditSpinBoxTime.controlTextBoxMinute.Text = "00";
                controlViewerTimeEditSpinBoxTime.controlTextBoxSeconds.Text = "00";
            }
            m_mover += mover;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // The calendar allows a single date, so SelectionStart alone holds the choice and its
            // time part is discarded.
            DateTime date = controlFormsMonthCalendarDate.SelectionStart.Date;
            // Year 1 is only a carrier for the parsed hour, minute and second, and any text that
            // is not a number throws here.
            DateTime time = new DateTime(1, 1, 1,
                                         int.Parse(controlViewerTimeEditSpinBoxTime.controlTextBoxHour.Text),
                                         int.Parse(controlViewerTimeEditSpinBoxTime.controlTextBoxMinute.Text),
                                         int.Parse(controlViewerTimeEditSpinBoxTime.controlTextBoxSeconds.Text));
            DateTime jump = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
            // The daylight rules are looked up for the year the user picked, not for the current
            // year.
            DateTime time1 = TimeZone.CurrentTimeZone.GetDaylightChanges(jump.Year).Start;
            TimeSpan time2 = TimeZone.CurrentTimeZone.GetDaylightChanges(jump.Year).Delta;

            // If we get a time that is in daylight saving, then we interpret it as clock-time 
            // and additionally compensate only for daylight-savings, not timezone.
            if (jump >= time1 && jump < (time1 + time2))
            {
                jump = jump - time2;
            }
            // This throws if the dialog was built with the parameterless constructor, since no
            // mover was ever added.
            m_mover(jump);
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The hosted MonthCalendar is disposed together with its host.
            controlWindowsFormsHost001.Dispose();
        }

        bool IModalProperty.IsModal()
        {
            return true;
        }
    }
}
