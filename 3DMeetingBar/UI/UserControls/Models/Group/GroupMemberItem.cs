/*
 * Member row in a group or company list, where Power tells ordinary members, self, admin and the
 * add/delete tiles apart. nickName, headImg and State notify bindings; MemberId and Power do not.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.Group
{
    /// <summary>
    /// 成员列表项. Power: "0" 成员, "1" 自己, "11" 管理员, "2" 添加, "3" 删除
    /// </summary>
    public class GroupMemberItem : ViewModelBase
    {
        public string MemberId { get; set; }
        /// <summary>
        /// A string code compared as text, so "1" and "11" are separate values. A change made after
        /// binding is not announced.
        /// </summary>
        public string Power { get; set; }

        private string _nickName;
        public string nickName
        {
            get { return _nickName; }
            set { _nickName = value; OnPropertyChanged("nickName"); }
        }

        private string _headImg;
        public string headImg
        {
            get { return _headImg; }
            set { _headImg = value; OnPropertyChanged("headImg"); }
        }

        private bool _State;
        /// <summary>
        /// 删除模式下显示删除按钮
        /// </summary>
        public bool State
        {
            get { return _State; }
            set { _State = value; OnPropertyChanged("State"); }
        }
    }
}
