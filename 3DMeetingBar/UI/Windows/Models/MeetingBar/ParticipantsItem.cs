/*
 * Describes one participant tile. MemberId, RealName, IsAdd and IsDelete are plain properties.
 * NickName, MemberHeadImg and Status raise a change notification on every set, so the tile redraws
 * in place when they are changed in code.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.Models.MeetingBar
{
    /// <summary>
    /// 参会人员项(MeetingParticipant 表的列; "添加"/"删除" 为功能项)
    /// </summary>
    public class ParticipantsItem : ViewModelBase
    {
        public string MemberId { get; set; }
        public string RealName { get; set; }
        public bool IsAdd { get; set; }
        public bool IsDelete { get; set; }

        private string nickName;
        public string NickName
        {
            get { return nickName; }
            set
            {
                nickName = value;
                OnPropertyChanged("NickName");
            }
        }

        private string memberHeadImg;
        public string MemberHeadImg
        {
            get { return memberHeadImg; }
            set
            {
                memberHeadImg = value;
                OnPropertyChanged("MemberHeadImg");
            }
        }

        private bool status;
        /// <summary>
        /// 删除模式(显示删除按钮)
        /// </summary>
        public bool Status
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
