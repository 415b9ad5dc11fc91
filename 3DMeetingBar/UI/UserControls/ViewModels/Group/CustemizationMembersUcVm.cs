/*
 * Shows and edits the member list of the user's customized company. GetCompanyInfo reads the
 * company id and logo synchronously, then requests all members asynchronously; the callback builds
 * the rows on its own thread and assigns the collection through the SynchronizationContext
 * captured at the call. BuildList puts the current user first, then the add and delete rows from
 * GroupMembersUcVm, then every other member, with "11" for administrators and "0" for ordinary
 * members. Delete and add go to the server first and change the list only on success; adding
 * reloads everything through GetCompanyInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Group;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 定制公司成员: 列表依次为 自己("1"/"11"), 添加("2"), 删除("3"), 成员("0"/"11")
    /// </summary>
    internal class CustemizationMembersUcVm : ViewModelBase
    {
        public CustemizationMembersUcVm()
        {
            GroupMemberListSource = new ObservableCollection<GroupMemberItem>();
        }

        private ObservableCollection<GroupMemberItem> _GroupMemberListSource;
        public ObservableCollection<GroupMemberItem> GroupMemberListSource
        {
            get { return _GroupMemberListSource; }
            set { _GroupMemberListSource = value; OnPropertyChanged("GroupMemberListSource"); }
        }

        /// <summary>
        /// Set from the company detail by GetCompanyInfo; a failed call leaves the previous value.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 公司成员人数
        /// </summary>
        public int Count { get; set; }

        private bool _IsDelete;
        public bool IsDelete
        {
            get { return _IsDelete; }
            set { _IsDelete = value; OnPropertyChanged("IsDelete"); }
        }

        private bool _IsAdmin;
        public bool IsAdmin
        {
            get { return _IsAdmin; }
            set { _IsAdmin = value; OnPropertyChanged("IsAdmin"); }
        }

        private string _Logo;
        public string Logo
        {
            get { return _Logo; }
            set { _Logo = value; OnPropertyChanged("Logo"); }
        }

        /// <summary>
        /// 公司详情(id, Logo), 然后异步取成员
        /// </summary>
        internal void GetCompanyInfo()
        {
            var company = GroupFunc.Instance.GetCompany();
            if (ReplyError(company) == null && company.Body != null)
            {
                GroupId = company.Body.id;
                // A blank logo leaves the current Logo as it is instead of clearing it.
                if (!string.IsNullOrWhiteSpace(company.Body.logoImg))
                    Logo = company.Body.logoImg;
            }
            // Captured on the caller's thread, because SynchronizationContext.Current read inside
            // the callback would give the callback thread's context.
            SynchronizationContext context = SynchronizationContext.Current;
            GroupFunc.Instance.GetCompanyALLList(obj =>
            {
                var reply = obj as RestRequest<List<CompanyCustomization>>;
                // On error or missing body the callback returns without touching the list, so the
                // previous rows stay.
                if (ReplyError(reply) != null || reply.Body == null)
                    return;
                // BuildList, including any name lookups in GetPeople, runs on the callback's
                // thread; only the assignments below go through the captured context.
                List<GroupMemberItem> list = BuildList(reply.Body);
                RunOnUi(context, () =>
                {
                    // Count is the full server count with the current user included, unlike the
                    // count in GroupMembersUcVm, which leaves the user out.
                    Count = reply.Body.Count;
                    GroupMemberListSource = new ObservableCollection<GroupMemberItem>(list);
                });
            });
        }

        private static List<GroupMemberItem> BuildList(List<CompanyCustomization> members)
        {
            // With no user, selfId is null: no member matches self, the self row gets "1", and
            // members whose memberId is null are left out of others.
            string selfId = ServicesManagers.UserDetail == null ? null : ServicesManagers.UserDetail.id;
            var self = members.FirstOrDefault(it => it.memberId == selfId);
            var list = new List<GroupMemberItem>();
            // Example: if the current user's record has isSuper "1", the self row gets "11",
            // otherwise "1".
            list.Add(GroupMembersUcVm.SelfItem(self != null && self.isSuper == "1" ? "11" : "1"));
            list.AddRange(GroupMembersUcVm.ToolItems());
            var others = members.Where(it => it.memberId != selfId).ToList();
            Dictionary<string, PhoneBookItem> people = GroupMembersUcVm.GetPeople(others.Select(it => it.memberId));
            foreach (var member in others)
            {
                PhoneBookItem person;
                people.TryGetValue(member.memberId, out person);
                // The name falls back from the address-book nick name to the server's realName to
                // the raw member id; the avatar follows the same order.
                list.Add(new GroupMemberItem()
                {
                    MemberId = member.memberId,
                    nickName = person != null ? person.nickName : (member.memberVo != null ? member.memberVo.realName : member.memberId),
                    headImg = person != null ? person.headImg : (member.memberVo != null ? member.memberVo.headImg : null),
                    Power = member.isSuper == "1" ? "11" : "0",
                    State = false
                });
            }
            return list;
        }

        /// <summary>
        /// 删除公司成员
        /// </summary>
        internal string DeleteMember(string groupId, string memberId)
        {
            string error = ReplyError(GroupFunc.Instance.CompanyALLDeleteMember(groupId, memberId));
            if (error != null)
                return error;
            // Only rows with Power "0" or "11" are removed, which leaves the add and delete rows
            // alone; Count drops by one per removed row.
            foreach (var item in GroupMemberListSource.Where(it => it.MemberId == memberId && (it.Power == "0" || it.Power == "11")).ToList())
            {
                GroupMemberListSource.Remove(item);
                Count--;
            }
            return null;
        }

        /// <summary>
        /// 添加公司成员, 然后重新取成员
        /// </summary>
        internal string AddMember(string groupId, List<string> ids)
        {
            string error = ReplyError(GroupFunc.Instance.CompanyALLAddMember(groupId, ids));
            if (error != null)
                return error;
            // Leaves delete mode before the reload, which replaces the list asynchronously.
            IsDelete = false;
            GetCompanyInfo();
            return null;
        }

        /// <summary>
        /// 上传公司 Logo
        /// </summary>
        internal string UpdateHeadImg(string filePath)
        {
            var reply = GroupFunc.Instance.UpdateHeadImg(filePath);
            string error = ReplyError(reply);
            if (error != null)
                return error;
            // Only the first returned file is used; its path becomes both the shared
            // ServicesManagers.Logo and the bound Logo.
            if (reply.Body != null && reply.Body.Count > 0)
            {
                ServicesManagers.Logo = reply.Body[0].filePath;
                Logo = reply.Body[0].filePath;
            }
            return null;
        }
    }
}
