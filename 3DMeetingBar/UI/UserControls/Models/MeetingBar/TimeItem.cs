/*
 * Holds one minute of the day as Hour and Minute. Only CanSelected raises a change notification,
 * and it starts true, so a new item is selectable until something clears it.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.MeetingBar
{
    /// <summary>
    /// 时间选择项(一天中的一分钟)
    /// </summary>
    public class TimeItem : ViewModelBase
    {
        public int Hour { get; set; }
        public int Minute { get; set; }

        private bool canSelected = true;
        public bool CanSelected
        {
            get { return canSelected; }
            set
            {
                canSelected = value;
                OnPropertyChanged("CanSelected");
            }
        }
    }
}
