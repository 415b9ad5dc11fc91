/*
 * Loads and edits one group's member list and provides helpers that the other group view models
 * share. GetGroupMemberList tries the server first: on success it rewrites the group's cached
 * members and member count, otherwise it uses the cached member ids. Either way the current user
 * and duplicate ids are removed, names are resolved through GetPeople, and the list is rebuilt as
 * the self row, the add and delete rows, then the members. SelfItem, ToolItems and GetPeople are
 * static and are also called by CustemizationMembersUcVm and AttornUcVm, so changing their row
 * shape or name rules changes those lists too.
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

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 群成员: 列表依次为 自己("1"), 添加("2"), 删除("3"), 成员("0")
    /// </summary>
    internal class GroupMembersUcVm : ViewModelBase
    {
        public GroupMembersUcVm()
        {
            GroupMemberListSource = new ObservableCollection<GroupMemberItem>();
        }

        private ObservableCollection<GroupMemberItem> _GroupMemberListSource;
        public ObservableCollection<GroupMemberItem> GroupMemberListSource
        {
            get { return _GroupMemberListSource; }
            set { _GroupMemberListSource = value; OnPropertyChanged("GroupMemberListSource"); }
        }

        public string GroupId { get; set; }

        private string _GroupName;
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; OnPropertyChanged("GroupName"); }
        }

        /// <summary>
        /// 群成员人数(不含自己和添加、删除两项)
        /// </summary>
        public int Count { get; set; }

        private bool _IsDelete;
        public bool IsDelete
        {
            get { return _IsDelete; }
            set { _IsDelete = value; OnPropertyChanged("IsDelete"); }
        }

        /// <summary>
        /// 取群成员: 服务器优先(并重写缓存), 无返回时用缓存
        /// </summary>
        internal void GetGroupMemberList(string groupId)
        {
            List<string> ids;
            var reply = GroupFunc.Instance.GetGroupMemberList(new List<string>() { groupId });
            if (ReplyError(reply) == null && reply.Body != null)
            {
                // The memberGroupId filter keeps only this group's rows from the reply.
                var members = reply.Body.Where(it => it.memberGroupId == groupId).ToList();
                // Cached members are deleted before the server rows are written, so members
                // removed on the server leave the cache; the stored count is taken before the
                // current user is filtered out.
                GroupHelper.Instance.DeleteGroupMember(groupId);
                GroupHelper.Instance.ModifyGroupMemberList(members);
                GroupHelper.Instance.ModifyGroupListCount(groupId, members.Count.ToString());
                ids = members.Select(it => it.memberId).ToList();
            }
            else
            {
                // Cache fallback when the server call fails or returns no body.
                ids = GroupHelper.Instance.GetGroupMemberList<string>(groupId);
            }
            string selfId = ServicesManagers.UserDetail == null ? null : ServicesManagers.UserDetail.id;
            // Example: ids [me, a, a, b] become [a, b], so Count is 2 and the list has five rows:
            // self, add, delete, a, b.
            ids = ids.Where(it => it != selfId).Distinct().ToList();
            Dictionary<string, PhoneBookItem> people = GetPeople(ids);

            var list = new List<GroupMemberItem>();
            list.Add(SelfItem("1"));
            list.AddRange(ToolItems());
            foreach (string id in ids)
            {
                PhoneBookItem person;
                people.TryGetValue(id, out person);
                // Ids with no resolved person show the id as the name and have no avatar.
                list.Add(new GroupMemberItem()
                {
                    MemberId = id,
                    nickName = person == null ? id : person.nickName,
                    headImg = person == null ? null : person.headImg,
                    Power = "0",
                    State = false
                });
            }
            Count = ids.Count;
            GroupMemberListSource = new ObservableCollection<GroupMemberItem>(list);
        }

        /// <summary>
        /// 当前用户那一项
        /// </summary>
        internal static GroupMemberItem SelfItem(string power)
        {
            // With no logged-in user, every field except Power is null.
            var user = ServicesManagers.UserDetail;
            return new GroupMemberItem()
            {
                MemberId = user == null ? null : user.id,
                nickName = user == null ? null : user.realName,
                headImg = user == null ? null : user.headImg,
                Power = power
            };
        }

        /// <summary>
        /// 添加("2")和删除("3")两项
        /// </summary>
        internal static List<GroupMemberItem> ToolItems()
        {
            // Tool rows have an empty MemberId, so lookups by a real member id never match them; a
            // new list is built on each call, so callers never share these instances.
            return new List<GroupMemberItem>()
            {
                new GroupMemberItem() { MemberId = "", nickName = "添加", Power = "2" },
                new GroupMemberItem() { MemberId = "", nickName = "删除", Power = "3" }
            };
        }

        /// <summary>
        /// 成员的显示名和头像: 通讯录里的用备注名(否则姓名), 不在通讯录的向服务器取姓名
        /// </summary>
        internal static Dictionary<string, PhoneBookItem> GetPeople(IEnumerable<string> ids)
        {
            var people = new Dictionary<string, PhoneBookItem>();
            var unknown = new List<string>();
            // Distinct makes each id get looked up once even if it was passed twice.
            foreach (string id in ids.Distinct())
            {
                PhoneBookItem item = PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(id);
                // A contact with no nick name takes its real name; a contact with neither is sent
                // to the server lookup like an id not in the address book.
                if (item != null && string.IsNullOrEmpty(item.nickName))
                    item.nickName = item.realName;
                if (item != null && !string.IsNullOrEmpty(item.nickName))
                    people[id] = item;
                else
                    unknown.Add(id);
            }
            if (unknown.Count == 0)
                return people;
            // One batched request covers all unresolved ids; if it fails they are missing from the
            // result, and callers fall back to the raw id.
            var detail = PhoneBookFunc.Instance.GetPhoneBookDetailList(unknown);
            if (ReplyError(detail) != null || detail.Body == null)
                return people;
            foreach (var info in detail.Body)
            {
                // Entries without an id are skipped.
                if (info.id == null)
                    continue;
                // These people have no address-book nick name, so nickName is set to realName.
                people[info.id] = new PhoneBookItem() { id = info.id, nickName = info.realName, realName = info.realName, headImg = info.headImg, mobile = info.mobile, areaCode = info.areaCode };
            }
            return people;
        }

        /// <summary>
        /// 删除群成员
        /// </summary>
        internal string DeleteMember(string groupId, List<string> ids)
        {
            string error = ReplyError(GroupFunc.Instance.GroupMemberDelete(groupId, ids));
            if (error != null)
                return error;
            // Only ordinary member rows ("0") are removed, so the self row and the add and delete
            // rows stay; Count drops by one per removed row.
            foreach (var item in GroupMemberListSource.Where(it => it.Power == "0" && ids.Contains(it.MemberId)).ToList())
            {
                GroupMemberListSource.Remove(item);
                Count--;
            }
            return null;
        }

        /// <summary>
        /// 添加群成员, 然后重新取成员
        /// </summary>
        internal string AddMember(string groupId, List<string> ids)
        {
            string error = ReplyError(GroupFunc.Instance.GroupMemberAdd(groupId, ids));
            if (error != null)
                return error;
            // Full reload from the server, which also rewrites this group's cache and recomputes
            // Count.
            GetGroupMemberList(groupId);
            IsDelete = false;
            return null;
        }

        /// <summary>
        /// Updates every row with that member id, including the self row when it is the current
        /// user; a null list is ignored.
        /// </summary>
        internal void ChangeHeadImg(string memberId, string headImg)
        {
            if (GroupMemberListSource == null)
                return;
            foreach (var item in GroupMemberListSource.Where(it => it.MemberId == memberId))
                item.headImg = headImg;
        }

        /// <summary>
        /// Same matching as ChangeHeadImg; only the rows' nickName changes, not the address-book
        /// entry.
        /// </summary>
        internal void ChangeName(string memberId, string name)
        {
            if (GroupMemberListSource == null)
                return;
            foreach (var item in GroupMemberListSource.Where(it => it.MemberId == memberId))
                item.nickName = name;
        }
    }
}
