/*
 * Lets the user pick a date and time: a calendar limited to today and the following days up to the
 * blackout, plus a list of times. Whenever either one changes while both have a selection, they
 * are combined into the view model's SeletedTime. Init clears and rebuilds the calendar limits and
 * reselects a given moment. TimePlace disables the times before now when the chosen day is today
 * and moves the selection forward to now. Confirm and Cancel raise MeetingTimeSelectedEvent with
 * true or false, and the owner then reads SeletedTime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar;
using System.Windows.Controls.Primitives;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;

namespace _3DMeetingBar.UI.UserControls.Views.MeetingBar
{
    /// <summary>
    /// MeetingTimeUc.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingTimeUc : UserControl
    {
        internal delegate void MeetingTimeSelectedEventHandler(bool IsSure);
        /// <summary>
        /// Null until an owner assigns a handler, and MeetingTimeSelectedFunc skips the call while
        /// it stays null.
        /// </summary>
        internal MeetingTimeSelectedEventHandler MeetingTimeSelectedEvent = null;
        internal MeetingTimeUcVm Vm { get; set; }
        private static MeetingTimeUc m_Instance;
        internal static MeetingTimeUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MeetingTimeUc();
                }
                return m_Instance;
            }
        }
        public MeetingTimeUc()
        {
            InitializeComponent();
            Vm = new MeetingTimeUcVm();
            DataContext = Vm;
        }
        /// <summary>
        /// 日期选择改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both a date and a time must be selected before SeletedTime can be built, so a change
            // to only one of them leaves it untouched.
            if (!DateCalendar.SelectedDate.HasValue)
                return;
            if (TimeListView.SelectedItem == null)
                return;
            var date = DateCalendar.SelectedDate.Value;
            // TimePlace runs before the selected time is read, because when the new date is today
            // it may move the selection up to the current minute.
            TimePlace(date);
            var timeItem = TimeListView.SelectedItem as TimeItem;
            Vm.SeletedTime = new DateTime(date.Year, date.Month, date.Day, timeItem.Hour, timeItem.Minute, 0);
            TimeListView.Focus();
        }

        private void TimeListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DateCalendar.SelectedDate.HasValue)
                return;
            if (TimeListView.SelectedItem == null)
                return;
            var date = DateCalendar.SelectedDate.Value;
            var timeItem = TimeListView.SelectedItem as TimeItem;
            // Seconds are always zero, so the result is whole minutes only.
            Vm.SeletedTime = new DateTime(date.Year, date.Month, date.Day, timeItem.Hour, timeItem.Minute, 0);
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            MeetingTimeSelectedFunc(true);
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            MeetingTimeSelectedFunc(false);
        }

        internal bool Init(DateTime dt)
        {
            // The blackout ranges cover yesterday and earlier, and the days from thirty days ahead
            // onward. They are made anew each call: a day may have passed since the last one, and a
            // range may not cover the date still selected.
            DateCalendar.SelectedDate = null;
            DateCalendar.BlackoutDates.Clear();
            DateCalendar.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, DateTime.Now.AddDays(-1)));
            DateCalendar.BlackoutDates.Add(new CalendarDateRange(DateTime.Now.AddDays(30), DateTime.MaxValue));
            // The date and time already chosen are selected again.
            // The index is the minute of the day, which assumes one list entry per minute
            // starting at 00:00. For example, 14:30 gives 14*60+30 = 870.
            int idx = dt.Hour * 60 + dt.Minute;
            TimeListView.SelectedIndex = idx;
            TimeListView.ScrollIntoView(Vm.TimeListSource[idx]);
            // A dt in the past is replaced by the current moment, so the calendar is not set to a
            // blacked-out past day. The time list keeps the index taken from dt, and TimePlace
            // then moves it forward if it is earlier than now.
            if (DateTime.Now.CompareTo(dt) > 0)
                dt = DateTime.Now;
            DateCalendar.SelectedDate = dt;
            TimePlace(DateCalendar.SelectedDate.Value);
            return true;
        }

        internal void TimePlace( DateTime dt)
        {
            // Matching both the day of year and the day of week picks out today, since the
            // calendar only allows dates within about a month.
            if (dt.DayOfWeek == DateTime.Now.DayOfWeek && dt.DayOfYear == DateTime.Now.DayOfYear)
            {
                foreach (var timeItem in Vm.TimeListSource)
                {
                    // Example at 09:15: every time from 09:00 to 09:14 and all earlier hours are
                    // disabled, while 09:15 stays selectable because its minute is not less than
                    // 15. The index 9*60+15 = 555 becomes the lowest allowed selection.
                    if (timeItem.Hour < DateTime.Now.Hour)
                    {
                        timeItem.CanSelected = false;
                    }
                    else if (timeItem.Hour == DateTime.Now.Hour && timeItem.Minute < DateTime.Now.Minute)
                    {
                        timeItem.CanSelected = false;
                    }
                    else
                    {
                        timeItem.CanSelected = true;
                    }
                }
                int idx = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                if (TimeListView.SelectedIndex < idx)
                {
                    TimeListView.SelectedIndex = idx;
                    TimeListView.ScrollIntoView(Vm.TimeListSource[idx]);
                }
            }
            else
            {
                // Any day other than today enables every time.
                foreach (var timeItem in Vm.TimeListSource)
                {
                    timeItem.CanSelected = true;
                }
            }
        }

        private void MeetingTimeSelectedFunc(bool IsSure)
        {
            MeetingTimeSelectedEvent?.Invoke(IsSure);
        }
    }
}
