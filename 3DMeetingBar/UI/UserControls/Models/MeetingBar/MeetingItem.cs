/*
 * Meeting row backed by the MeetingDetailList table. Status is the only property that raises
 * PropertyChanged, so only a status change updates bound UI without replacing the item.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.MeetingBar
{
    /// <summary>
    /// 会议列表项(MeetingDetailList 表的列)
    /// </summary>
    public class MeetingItem : ViewModelBase
    {
        public string MeetingId { get; set; }
        public string VersionId { get; set; }
        public string MeetingName { get; set; }
        public string MeetingRoomId { get; set; }
        public string StartTime { get; set; }
        public string TimeLength { get; set; }
        public string IsOpen { get; set; }
        public string Remarks { get; set; }
        public string MemberId { get; set; }
        public string CreateDate { get; set; }
        public string UpdateDate { get; set; }

        /// <summary>
        /// Kept as the table's TEXT value and compared as a string code, not parsed to a number.
        /// </summary>
        private string status;
        /// <summary>
        /// 会议状态: "0"未开始 "1"进行中 "2"已取消 "3"已结束
        /// </summary>
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }
    }
}
