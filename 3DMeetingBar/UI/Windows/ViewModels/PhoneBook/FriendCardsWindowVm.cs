/*
 * Backs a contact card: GetFriendDetail loads one person's id, area code, mobile and display name,
 * and the other methods act on that person. The server identifies the person by area code and
 * mobile, so GetFriendDetail must run before DeleteFriend, AddFriend or UpdateFriendName. Each
 * change goes to the server first and reaches the local phone-book cache only when the server
 * reports no error.
 */
using System.Collections.Generic;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;

namespace _3DMeetingBar.UI.Windows.ViewModels.PhoneBook
{
    /// <summary>
    /// 名片: 显示名为通讯录备注名(不在通讯录时为姓名); 删除、添加好友, 修改备注
    /// </summary>
    internal class FriendCardsWindowVm : ViewModelBase
    {
        /// <summary>
        /// Filled by GetFriendDetail and sent with every server request about this person.
        /// </summary>
        private string areaCode;
        private string mobile;

        public string Id { get; set; }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        private bool _IsEdit;
        public bool IsEdit
        {
            get { return _IsEdit; }
            set { _IsEdit = value; OnPropertyChanged("IsEdit"); }
        }

        /// <summary>
        /// 取名片; type: 0 通讯录, 1 群组/公司成员, 2 会议参与人. 无返回时用通讯录缓存
        /// </summary>
        internal void GetFriendDetail(List<string> ids, int type)
        {
            // ids must not be null; only its first id is looked up in the cache, and that id is
            // used when the server returns nothing.
            string id = ids.FirstOrDefault();
            PhoneBookItem cached = id == null ? null : PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(id);
            var reply = PhoneBookFunc.Instance.GetPhoneBookDetailList(ids);
            // Only the first entry of the server reply is used.
            PhoneBookDetailInfo info = ReplyError(reply) == null && reply.Body != null ? reply.Body.FirstOrDefault() : null;
            Id = info != null ? info.id : id;
            // Each field prefers the server value and falls back to the cached one, or to null
            // when neither exists.
            areaCode = info != null ? info.areaCode : (cached == null ? null : cached.areaCode);
            mobile = info != null ? info.mobile : (cached == null ? null : cached.mobile);
            string realName = info != null ? info.realName : (cached == null ? null : cached.realName);
            // The nickName is shown only when the person is in the phone book and has a non-empty
            // cached nickName; otherwise the real name is shown.
            Name = PhoneBookHelper.Instance.JudgeExistence(Id) && cached != null && !string.IsNullOrEmpty(cached.nickName) ? cached.nickName : realName;
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        internal string DeleteFriend()
        {
            string error = ReplyError(PhoneBookFunc.Instance.DeleteFriend(areaCode, mobile));
            if (error != null)
                return error;
            PhoneBookHelper.Instance.DeletePhoneBookItem(Id);
            return null;
        }

        /// <summary>
        /// 把名片上的人加为好友, 并显示结果
        /// </summary>
        internal void AddFriend()
        {
            string error = AddToPhoneBook();
            Styles.CustomControl.MessageBox.MessageBox.Show(error ?? "添加成功。", "提示");
        }

        private string AddToPhoneBook()
        {
            var reply = PhoneBookFunc.Instance.AddPhoneBook(areaCode, mobile, Name);
            string error = ReplyError(reply);
            if (error != null)
                return error;
            // With no reply body, the cache list and detail are not written, but the nickname is
            // still stored below.
            if (reply.Body != null)
            {
                // GetPhoneBookInfo lists only rows with [userType], which ModifyPhoneBookList writes and AddPhoneBookDetail does not
                var newIds = new List<string>();
                PhoneBookHelper.Instance.ModifyPhoneBookList(new List<PhoneBookItemInfo>() { new PhoneBookItemInfo() { friendId = Id, friendAreaCode = areaCode, nickName = Name, phoneBook = "1" } }, ref newIds);
                PhoneBookHelper.Instance.AddPhoneBookDetail(reply.Body);
            }
            PhoneBookHelper.Instance.UpdateNickName(Id, Name);
            return null;
        }

        /// <summary>
        /// 修改好友备注
        /// </summary>
        internal string UpdateFriendName(string name)
        {
            string error = ReplyError(PhoneBookFunc.Instance.UpdataFriend(areaCode, mobile, name));
            if (error != null)
                return error;
            // The cache and the displayed name change only after the server accepts the new
            // nickname.
            PhoneBookHelper.Instance.UpdateNickName(Id, name);
            Name = name;
            return null;
        }
    }
}
