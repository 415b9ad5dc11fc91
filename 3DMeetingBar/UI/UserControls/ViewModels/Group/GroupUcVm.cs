/*
 * Shows the user's groups from a local cache and keeps that cache in step with the server.
 * GetVersion compares the server's group version with the stored one and falls back to the cache
 * when the server does not answer. When it reports a change, GetGroupList fetches the groups
 * asynchronously and syncs groups and members into the cache on the callback thread. Then, on the
 * captured UI context, it shows the cached list, stores the server version, calls stopLoading and
 * raises BackEvent with the first group. Search filters GroupListSource into SearchListSource;
 * delete and rename update the server, then the cache, then the lists. It also reads and leaves
 * the user's customized company and shares that state through ServicesManagers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Group;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.Group;
using RestSharp;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 群组列表: 本地缓存(GroupList, GroupMemberList), 服务器的群组版本号变化时重新同步; 定制公司
    /// </summary>
    internal class GroupUcVm : ViewModelBase
    {
        /// <summary>
        /// Supplied by the view and called once per GetGroupList, either from the callback or at
        /// once when the request could not start.
        /// </summary>
        private readonly Action stopLoading;
        /// <summary>
        /// GetVersion 读到的服务器版本号, 列表加载完成后才记下
        /// </summary>
        private string serverVersionNo;

        /// <summary>
        /// Null after GetGroupList means the request never started.
        /// </summary>
        internal RestRequestAsyncHandle restRequest;

        internal delegate void BackEventHandler(GroupItem item);
        /// <summary>
        /// Raised after every list load with CurrentItem, which ShowList sets to the first group,
        /// or null when there is none.
        /// </summary>
        internal event BackEventHandler BackEvent;

        public GroupUcVm(Action stopLoading)
        {
            this.stopLoading = stopLoading;
            GroupListSource = new ObservableCollection<GroupItem>();
            SearchListSource = new ObservableCollection<GroupItem>();
        }

        private ObservableCollection<GroupItem> _GroupListSource;
        public ObservableCollection<GroupItem> GroupListSource
        {
            get { return _GroupListSource; }
            set { _GroupListSource = value; OnPropertyChanged("GroupListSource"); }
        }

        private ObservableCollection<GroupItem> _SearchListSource;
        public ObservableCollection<GroupItem> SearchListSource
        {
            get { return _SearchListSource; }
            set { _SearchListSource = value; OnPropertyChanged("SearchListSource"); }
        }

        private GroupItem _CurrentItem;
        public GroupItem CurrentItem
        {
            get { return _CurrentItem; }
            set { _CurrentItem = value; OnPropertyChanged("CurrentItem"); }
        }

        private bool _HaveSearch;
        public bool HaveSearch
        {
            get { return _HaveSearch; }
            set { _HaveSearch = value; OnPropertyChanged("HaveSearch"); }
        }

        private bool _HaveGroup;
        public bool HaveGroup
        {
            get { return _HaveGroup; }
            set { _HaveGroup = value; OnPropertyChanged("HaveGroup"); }
        }

        private bool _HaveCompany;
        /// <summary>
        /// 当前用户属于定制公司
        /// </summary>
        public bool HaveCompany
        {
            get { return _HaveCompany; }
            set { _HaveCompany = value; OnPropertyChanged("HaveCompany"); }
        }

        /// <summary>
        /// 当前用户是定制公司的管理员
        /// </summary>
        public bool IsSuperMem { get; set; }

        /// <summary>
        /// 服务器的群组版本号与已记下的不同时为 true. 无返回时为 false(显示缓存)
        /// </summary>
        internal bool GetVersion()
        {
            var reply = NornalFunc.Instance.GetGlobalVersion();
            if (ReplyError(reply) != null || reply.Body == null)
            {
                // The cache is shown only when nothing is displayed yet, so a list already on
                // screen is not replaced after a failed check.
                if (GroupListSource == null || GroupListSource.Count == 0)
                    ShowList(GroupHelper.Instance.GetGroupList<GroupItem>());
                return false;
            }
            serverVersionNo = reply.Body.groupVersionNo;
            // A null versionInfo counts as changed, which forces a sync.
            return ServicesManagers.versionInfo == null || ServicesManagers.versionInfo.groupVersionNo != serverVersionNo;
        }

        /// <summary>
        /// 同步群组和群成员, 然后显示缓存中的群组
        /// </summary>
        internal void GetGroupList()
        {
            // Captured on the caller's thread so RunOnUi can send the results back to it from the
            // callback.
            SynchronizationContext context = SynchronizationContext.Current;
            restRequest = GroupFunc.Instance.GetGroupList(obj =>
            {
                var reply = obj as RestRequest<List<GroupItemInfo>>;
                // On failure the callback still shows the cache but does not store the version, so
                // the next GetVersion reports a change again.
                bool synced = ReplyError(reply) == null && reply.Body != null;
                if (synced)
                    SyncGroups(reply.Body);
                // The list is read back from the cache rather than from the reply, so the display
                // matches what SyncGroups stored.
                List<GroupItem> list = GroupHelper.Instance.GetGroupList<GroupItem>();
                RunOnUi(context, () =>
                {
                    ShowList(list);
                    if (synced && ServicesManagers.versionInfo != null)
                        ServicesManagers.versionInfo.groupVersionNo = serverVersionNo;
                    stopLoading();
                    BackEvent?.Invoke(CurrentItem);
                });
            });
            // When the request cannot start, the same steps run at once from the cache, so
            // stopLoading and BackEvent fire on every path.
            if (restRequest == null)
            {
                ShowList(GroupHelper.Instance.GetGroupList<GroupItem>());
                stopLoading();
                BackEvent?.Invoke(CurrentItem);
            }
        }

        /// <summary>
        /// 服务器的群组写入缓存; 服务器已删除的群组从缓存删除; 每个群的成员整组重写(人数按群计)
        /// </summary>
        private static void SyncGroups(List<GroupItemInfo> groups)
        {
            var ids = new List<string>();
            // ModifyGroupList fills ids through the ref argument, and the loop below treats any
            // cached group not in ids as deleted on the server, removing it and its members.
            GroupHelper.Instance.ModifyGroupList(groups, ref ids);
            foreach (var cached in GroupHelper.Instance.GetGroupList<GroupItem>())
            {
                if (!ids.Contains(cached.id))
                {
                    GroupHelper.Instance.DeleteGroupItem(cached.id);
                    GroupHelper.Instance.DeleteGroupMember(cached.id);
                }
            }
            // With no groups left, no member request is made.
            if (ids.Count == 0)
                return;
            var members = GroupFunc.Instance.GetGroupMemberList(ids);
            // If members cannot be fetched, the groups stay updated while member lists and counts
            // keep their old cached values.
            if (ReplyError(members) != null || members.Body == null)
                return;
            foreach (string id in ids)
            {
                // Each group's members are deleted and then rewritten; e.g. a reply with 3 rows
                // for group g and none for h stores count "3" for g and "0" for h, and h's member
                // cache ends up empty.
                GroupHelper.Instance.DeleteGroupMember(id);
                GroupHelper.Instance.ModifyGroupMemberList(members.Body.Where(it => it.memberGroupId == id).ToList());
                GroupHelper.Instance.ModifyGroupListCount(id, members.Body.Count(it => it.memberGroupId == id).ToString());
            }
        }

        /// <summary>
        /// Both lists get separate collections holding the same items: a rename on an item shows in
        /// both, but removing from one leaves the other unchanged.
        /// </summary>
        private void ShowList(List<GroupItem> list)
        {
            GroupListSource = new ObservableCollection<GroupItem>(list);
            SearchListSource = new ObservableCollection<GroupItem>(list);
            HaveGroup = GroupListSource.Count > 0;
            CurrentItem = GroupListSource.FirstOrDefault();
        }

        /// <summary>
        /// 定制公司信息: 是否属于定制公司, Logo, 是否管理员
        /// </summary>
        internal void GetCompanyInfo()
        {
            var company = GroupFunc.Instance.GetCompany();
            // Membership needs a successful reply with a non-empty company id.
            HaveCompany = ReplyError(company) == null && company.Body != null && !string.IsNullOrEmpty(company.Body.id);
            ServicesManagers.IsHaveComGroup = HaveCompany;
            if (HaveCompany)
                ServicesManagers.Logo = company.Body.logoImg;
            // Reset first, so a failed or skipped admin check leaves it false.
            IsSuperMem = false;
            if (HaveCompany && ServicesManagers.UserDetail != null)
            {
                var admin = GroupFunc.Instance.CompanyALLIsAdmin(ServicesManagers.UserDetail.id);
                // Only a body of exactly "1" counts as administrator.
                IsSuperMem = ReplyError(admin) == null && admin.Body == "1";
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        internal string CreateGroup(string name, List<string> memberIds)
        {
            // Neither the cache nor the lists change here.
            return ReplyError(GroupFunc.Instance.CreateGroup(name, memberIds));
        }

        /// <summary>
        /// 删除群组
        /// </summary>
        internal string DeleteGroup(string id)
        {
            string error = ReplyError(GroupFunc.Instance.DeleteGroup(id));
            if (error != null)
                return error;
            // Cache first, then each list on its own, since ShowList gave them separate
            // collections; HaveGroup is recomputed from GroupListSource.
            GroupHelper.Instance.DeleteGroupItem(id);
            GroupHelper.Instance.DeleteGroupMember(id);
            var item = GroupListSource.FirstOrDefault(it => it.id == id);
            if (item != null)
                GroupListSource.Remove(item);
            item = SearchListSource == null ? null : SearchListSource.FirstOrDefault(it => it.id == id);
            if (item != null)
                SearchListSource.Remove(item);
            HaveGroup = GroupListSource.Count > 0;
            return null;
        }

        /// <summary>
        /// 群组重命名
        /// </summary>
        internal string RenameGroup(string id, string name)
        {
            string error = ReplyError(GroupFunc.Instance.GroupRename(id, name));
            if (error != null)
                return error;
            GroupHelper.Instance.UpdateGroupName(id, name);
            var item = GroupListSource.FirstOrDefault(it => it.id == id);
            // SearchListSource holds the same item instances, so it shows the new name too.
            if (item != null)
                item.name = name;
            return null;
        }

        /// <summary>
        /// 按群名查找; 空关键字为全部
        /// </summary>
        internal void Search(string keyWord)
        {
            string key = (keyWord ?? "").Trim();
            // An empty key returns every group; otherwise the match is case-insensitive anywhere
            // in the name, and null names never match.
            SearchListSource = new ObservableCollection<GroupItem>(GroupListSource.Where(it =>
                key.Length == 0 || (it.name != null && it.name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        /// <summary>
        /// 退出定制公司
        /// </summary>
        internal string DeleteCompanyCustemization()
        {
            string error = ReplyError(GroupFunc.Instance.CompanyAllQuit());
            if (error != null)
                return error;
            // Cleared only after the server accepts the quit, and in the shared ServicesManagers
            // flag and logo as well as here.
            HaveCompany = false;
            IsSuperMem = false;
            ServicesManagers.IsHaveComGroup = false;
            ServicesManagers.Logo = null;
            return null;
        }
    }
}
