/*
 * Backs a time picker: a fixed list with one entry for every minute of the day (1440 items) and a
 * selected time that starts at the moment of construction.
 */
using System;
using System.Collections.ObjectModel;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;

namespace _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议时间选择视图模型
    /// </summary>
    internal class MeetingTimeUcVm : ViewModelBase
    {
        public MeetingTimeUcVm()
        {
            // 一天的每一分钟一项(00:00…23:59), 下标即 Hour*60+Minute
            TimeListSource = new ObservableCollection<TimeItem>();
            for (int hour = 0; hour < 24; hour++)
            {
                for (int minute = 0; minute < 60; minute++)
                {
                    TimeListSource.Add(new TimeItem { Hour = hour, Minute = minute });
                }
            }
            // This is the full DateTime.Now, including date and seconds; only its hour and minute
            // correspond to an entry in TimeListSource.
            SeletedTime = DateTime.Now;
        }

        /// <summary>
        /// The list is built once in the constructor and never replaced, so it raises no change
        /// notification.
        /// </summary>
        public ObservableCollection<TimeItem> TimeListSource { get; private set; }

        private DateTime seletedTime;
        /// <summary>
        /// 选中的时间
        /// </summary>
        public DateTime SeletedTime
        {
            get { return seletedTime; }
            set
            {
                seletedTime = value;
                OnPropertyChanged("SeletedTime");
            }
        }
    }
}
