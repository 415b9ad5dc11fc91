using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.PhoneBook
{
    /// <summary>
    /// 按手机号添加好友
    /// </summary>
    internal class AddFriendsWindowVm : ViewModelBase
    {
        public AddFriendsWindowVm()
        {
            CurrentAreaCode = "86";
            AreaCodeList = new ObservableCollection<AreaCode>();
            SearchListSource = new ObservableCollection<AreaCode>();
        }

        private string _CurrentAreaCode;
        public string CurrentAreaCode
        {
            get { return _CurrentAreaCode; }
            set { _CurrentAreaCode = value; OnPropertyChanged("CurrentAreaCode"); }
        }

        private bool _HaveSearch;
        public bool HaveSearch
        {
            get { return _HaveSearch; }
            set { _HaveSearch = value; OnPropertyChanged("HaveSearch"); }
        }

        private ObservableCollection<AreaCode> _AreaCodeList;
        public ObservableCollection<AreaCode> AreaCodeList
        {
            get { return _AreaCodeList; }
            set { _AreaCodeList = value; OnPropertyChanged("AreaCodeList"); }
        }

        private ObservableCollection<AreaCode> _SearchListSource;
        public ObservableCollection<AreaCode> SearchListSource
        {
            get { return _SearchListSource; }
            set { _SearchListSource = value; OnPropertyChanged("SearchListSource"); }
        }

        /// <summary>
        /// 取区号列表
        /// </summary>
        internal void GetAreaCodeList()
        {
            var reply = NornalFunc.Instance.GetAreaCodeList();
            if (ReplyError(reply) == null && reply.Body != null)
                AreaCodeList = new ObservableCollection<AreaCode>(reply.Body);
        }

        /// <summary>
        /// 按区号或地区名查找
        /// </summary>
        internal void SearchPeople(string keyWord)
        {
            string key = (keyWord ?? "").Trim();
            SearchListSource = new ObservableCollection<AreaCode>(AreaCodeList.Where(it =>
                (it.code != null && it.code.Contains(key)) ||
                (it.name != null && it.name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        /// <summary>
        /// 加入通讯录并写入缓存; userId 为新好友的 id
        /// </summary>
        internal string AddFriend(string mobile, string nickName, out string userId)
        {
            userId = null;
            var reply = PhoneBookFunc.Instance.AddPhoneBook(CurrentAreaCode, mobile, nickName);
            string error = ReplyError(reply);
            if (error != null)
                return error;
            if (reply.Body == null || reply.Body.Count == 0)
                return "添加失败。";
            userId = reply.Body[0].id;
            // GetPhoneBookInfo lists only rows with [userType], which ModifyPhoneBookList writes and AddPhoneBookDetail does not
            var newIds = new List<string>();
            PhoneBookHelper.Instance.ModifyPhoneBookList(new List<PhoneBookItemInfo>() { new PhoneBookItemInfo() { friendId = userId, friendAreaCode = reply.Body[0].areaCode, nickName = nickName, phoneBook = "1" } }, ref newIds);
            PhoneBookHelper.Instance.AddPhoneBookDetail(reply.Body);
            return null;
        }
    }
}
