/*
 * Loads one company's details and members from the group service, writes them into the local
 * company cache, and builds the bindable member list. GetGroupMemberList is the central step, and
 * AddCompanyMember calls it again after a successful add. DeleteCompanyMember removes tiles from
 * the current list instead of reloading, and QuitCompany only clears the user's company id. Each
 * action returns the error text from ReplyError, or null on success, so the caller decides how to
 * show a failure.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 公司成员管理: 列表依次为 成员("1" 自己, "11" 管理员, "0" 成员), 添加("2"), 删除("3")
    /// </summary>
    internal class AccessManagementVm : ViewModelBase
    {
        public AccessManagementVm()
        {
            GroupMemberListSource = new ObservableCollection<GroupMemberItem>();
        }

        private GroupItem _CurrentItem;
        /// <summary>
        /// 公司(id, name; IsCreate: 当前用户是管理员)
        /// </summary>
        public GroupItem CurrentItem
        {
            get { return _CurrentItem; }
            set { _CurrentItem = value; OnPropertyChanged("CurrentItem"); }
        }

        private string _GroupId;
        public string GroupId
        {
            get { return _GroupId; }
            set { _GroupId = value; OnPropertyChanged("GroupId"); }
        }

        private ObservableCollection<GroupMemberItem> _GroupMemberListSource;
        public ObservableCollection<GroupMemberItem> GroupMemberListSource
        {
            get { return _GroupMemberListSource; }
            set { _GroupMemberListSource = value; OnPropertyChanged("GroupMemberListSource"); }
        }

        private bool _IsDelete;
        public bool IsDelete
        {
            get { return _IsDelete; }
            set { _IsDelete = value; OnPropertyChanged("IsDelete"); }
        }

        /// <summary>
        /// 取公司详情和成员, 并写入缓存
        /// </summary>
        internal void GetGroupMemberList(string companyId)
        {
            GroupId = companyId;
            IsDelete = false;
            // selfId is null when no user detail is loaded; then only a member whose own id is
            // null would be treated as self.
            string selfId = ServicesManagers.UserDetail == null ? null : ServicesManagers.UserDetail.id;
            var info = GroupFunc.Instance.GetCompanyInfoByCompanyId(companyId);
            var members = GroupFunc.Instance.GetCompanyGroupList(companyId);
            // Members are used only when the reply has no error and a body. Otherwise the list
            // holds just the tool items and IsCreate is false.
            bool haveMembers = ReplyError(members) == null && members.Body != null;
            var item = new GroupItem() { id = companyId };
            // If the info call fails, the item keeps only its id and name stays null, but the
            // member part still runs.
            if (ReplyError(info) == null && info.Body != null)
            {
                item.name = info.Body.name;
                CompanyHelper.Instance.ModifyCompanyList(info.Body);
            }
            // The user counts as administrator only when their own row has isSuper "1". For
            // example, rows {A,"0"},{self,"1"} give true, and {self,"0"} gives false.
            item.IsCreate = haveMembers && members.Body.Any(it => it.memberId == selfId && it.isSuper == "1");
            CurrentItem = item;

            var list = new List<GroupMemberItem>();
            if (haveMembers)
            {
                // The company's cached members are deleted before they are written again from this
                // reply, so the cache follows the reply instead of mixing it with older rows.
                CompanyHelper.Instance.DeleteCompanyMember(companyId);
                CompanyHelper.Instance.ModifyCompanyMemberList(members.Body);
                // Profiles are fetched in one batch for everyone except the current user, whose
                // tile comes from SelfItem.
                Dictionary<string, PhoneBookItem> people = GroupMembersUcVm.GetPeople(members.Body.Where(it => it.memberId != selfId).Select(it => it.memberId));
                foreach (var member in members.Body)
                {
                    if (member.memberId == selfId)
                    {
                        // The current user's tile goes first wherever they appear in the reply.
                        // Power is "11" for an administrator and "1" otherwise.
                        list.Insert(0, GroupMembersUcVm.SelfItem(member.isSuper == "1" ? "11" : "1"));
                        continue;
                    }
                    PhoneBookItem person;
                    // A member missing from the lookup leaves person null, so the tile shows the
                    // member id as its name and has no head image.
                    people.TryGetValue(member.memberId, out person);
                    list.Add(new GroupMemberItem()
                    {
                        MemberId = member.memberId,
                        nickName = person == null ? member.memberId : person.nickName,
                        headImg = person == null ? null : person.headImg,
                        Power = member.isSuper == "1" ? "11" : "0",
                        State = false
                    });
                }
            }
            // The tool tiles come after all members, and they are added even when the member call
            // failed.
            list.AddRange(GroupMembersUcVm.ToolItems());
            GroupMemberListSource = new ObservableCollection<GroupMemberItem>(list);
        }

        /// <summary>
        /// 退出公司
        /// </summary>
        internal string QuitCompany()
        {
            // On success the cached user detail loses its company id; the member list is left as
            // it is.
            string error = ReplyError(GroupFunc.Instance.CompanyQuit());
            if (error != null)
                return error;
            if (ServicesManagers.UserDetail != null)
                ServicesManagers.UserDetail.companyGroupId = "";
            return null;
        }

        /// <summary>
        /// 添加公司成员, 然后重新取成员
        /// </summary>
        internal string AddCompanyMember(string companyId, List<string> ids)
        {
            string error = ReplyError(GroupFunc.Instance.CompanyAddMember(companyId, ids));
            if (error != null)
                return error;
            // A successful add reloads everything, which also turns off delete mode and refreshes
            // the cache.
            GetGroupMemberList(companyId);
            return null;
        }

        /// <summary>
        /// 删除公司成员
        /// </summary>
        internal string DeleteCompanyMember(string companyId, string memberId)
        {
            string error = ReplyError(GroupFunc.Instance.CompanyDeleteMember(companyId, memberId));
            if (error != null)
                return error;
            // Only plain member tiles (Power "0") with this id are removed, so the self and
            // administrator tiles stay. ToList copies the matches first, because the collection
            // cannot be changed while it is being enumerated.
            foreach (var item in GroupMemberListSource.Where(it => it.MemberId == memberId && it.Power == "0").ToList())
                GroupMemberListSource.Remove(item);
            return null;
        }
    }
}
