/*
 * Adds a contact by area code and mobile number on the server and, on success, writes the new
 * friend into the local phone-book cache.
 */
using System.Collections.Generic;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.PhoneBook
{
    /// <summary>
    /// 按手机号添加好友
    /// </summary>
    internal class AddFriendsWindowVm : AreaCodeVmBase
    {
        /// <summary>
        /// 加入通讯录并写入缓存; userId 为新好友的 id
        /// </summary>
        internal string AddFriend(string mobile, string nickName, out string userId)
        {
            // Set before any early return, so callers see null whenever an error text comes back.
            userId = null;
            var reply = PhoneBookFunc.Instance.AddPhoneBook(CurrentAreaCode, mobile, nickName);
            string error = ReplyError(reply);
            if (error != null)
                return error;
            if (reply.Body == null || reply.Body.Count == 0)
                return "添加失败。";
            // Only the first returned entry supplies the new friend's id and area code.
            userId = reply.Body[0].id;
            // GetPhoneBookInfo lists only rows with [userType], which ModifyPhoneBookList writes and AddPhoneBookDetail does not
            var newIds = new List<string>();
            // newIds is required by the ref parameter; its result is not read here.
            PhoneBookHelper.Instance.ModifyPhoneBookList(new List<PhoneBookItemInfo>() { new PhoneBookItemInfo() { friendId = userId, friendAreaCode = reply.Body[0].areaCode, nickName = nickName, phoneBook = "1" } }, ref newIds);
            PhoneBookHelper.Instance.AddPhoneBookDetail(reply.Body);
            return null;
        }
    }
}
