/*
 * Carries one address-book contact's columns as plain strings for binding. Only nickName and
 * groupName raise change notifications, so those two can change after binding and the view
 * follows; changes to the other fields after binding are not pushed to the view.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.PhoneBook
{
    /// <summary>
    /// 通讯录联系人(PhoneBookDetail 表的列)
    /// </summary>
    public class PhoneBookItem : ViewModelBase
    {
        public string id { get; set; }
        public string realName { get; set; }
        public string userType { get; set; }
        public string mobile { get; set; }
        public string areaCode { get; set; }
        public string headImg { get; set; }
        public string position { get; set; }
        public string versionNo { get; set; }
        public string bindWx { get; set; }
        public string companyGroupId { get; set; }

        private string _nickName;
        /// <summary>
        /// GetPeople in GroupMembersUcVm copies realName here when this is empty, so it serves as
        /// the display name.
        /// </summary>
        public string nickName
        {
            get { return _nickName; }
            set { _nickName = value; OnPropertyChanged("nickName"); }
        }

        private string _groupName;
        public string groupName
        {
            get { return _groupName; }
            set { _groupName = value; OnPropertyChanged("groupName"); }
        }
    }
}
