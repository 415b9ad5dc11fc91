/*
 * Keeps the contacts list in step with the server through a local cache. GetVersion compares the
 * server's friend version with the one recorded in ServicesManagers.versionInfo. When they differ,
 * the caller runs GetPhoneBookList, whose callback syncs the server list into the cache, reloads
 * and sorts it, and then shows it on the UI thread and records the new version. serverVersionNo
 * carries the version from GetVersion to that callback, so GetVersion has to run first. Search and
 * add-friend work on the in-memory list, and add-friend also writes the cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.Utilities;
using RestSharp;

namespace _3DMeetingBar.UI.UserControls.ViewModels.PhoneBook
{
    /// <summary>
    /// 通讯录: 本地缓存(PhoneBookDetail), 服务器的好友版本号变化时重新同步
    /// </summary>
    internal class PhoneBookUcVm : ViewModelBase
    {
        private readonly Action stopLoading;
        /// <summary>
        /// GetVersion 读到的服务器版本号, 列表加载完成后才记下
        /// </summary>
        private string serverVersionNo;

        internal RestRequestAsyncHandle restRequest;

        public PhoneBookUcVm(Action stopLoading)
        {
            this.stopLoading = stopLoading;
            PhoneBookListSource = new ObservableCollection<PhoneBookItem>();
            SearchListSource = new ObservableCollection<PhoneBookItem>();
        }

        private ObservableCollection<PhoneBookItem> _PhoneBookListSource;
        public ObservableCollection<PhoneBookItem> PhoneBookListSource
        {
            get { return _PhoneBookListSource; }
            set { _PhoneBookListSource = value; OnPropertyChanged("PhoneBookListSource"); }
        }

        private ObservableCollection<PhoneBookItem> _SearchListSource;
        public ObservableCollection<PhoneBookItem> SearchListSource
        {
            get { return _SearchListSource; }
            set { _SearchListSource = value; OnPropertyChanged("SearchListSource"); }
        }

        private PhoneBookItem _CurrentItem;
        public PhoneBookItem CurrentItem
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

        private bool _HaveFriends;
        public bool HaveFriends
        {
            get { return _HaveFriends; }
            set { _HaveFriends = value; OnPropertyChanged("HaveFriends"); }
        }

        /// <summary>
        /// 服务器的好友版本号与已记下的不同时为 true. 无返回时为 false(显示缓存)
        /// </summary>
        internal bool GetVersion()
        {
            var reply = NornalFunc.Instance.GetGlobalVersion();
            if (ReplyError(reply) != null || reply.Body == null)
            {
                // On failure the cache is shown only if nothing is displayed yet, so a list
                // already on screen is not rebuilt.
                if (PhoneBookListSource == null || PhoneBookListSource.Count == 0)
                    ShowList(LoadList());
                return false;
            }
            serverVersionNo = reply.Body.friendVersionNo;
            // A null versionInfo counts as changed and forces a sync.
            return ServicesManagers.versionInfo == null || ServicesManagers.versionInfo.friendVersionNo != serverVersionNo;
        }

        /// <summary>
        /// 开始同步通讯录; 请求已发出时返回 null
        /// </summary>
        internal string GetPhoneBookList()
        {
            // Captured before the request because the callback may run on another thread; this
            // method therefore needs to be called on the UI thread.
            SynchronizationContext context = SynchronizationContext.Current;
            restRequest = PhoneBookFunc.Instance.GetPhoneBookListAsync(obj =>
            {
                var reply = obj as RestRequest<List<PhoneBookItemInfo>>;
                bool synced = ReplyError(reply) == null && reply.Body != null;
                if (synced)
                    SyncPhoneBook(reply.Body);
                // The cache is reloaded even when the sync failed, so the user still sees the
                // cached contacts.
                List<PhoneBookItem> list = LoadList();
                RunOnUi(context, () =>
                {
                    ShowList(list);
                    // The version is written to whichever versionInfo is current when the callback
                    // runs.
                    if (synced && ServicesManagers.versionInfo != null)
                        ServicesManagers.versionInfo.friendVersionNo = serverVersionNo;
                    stopLoading();
                });
            });
            // A null handle means nothing was sent: loading stops at once and the caller gets the
            // message. Otherwise results arrive only through the callback.
            if (restRequest == null)
            {
                stopLoading();
                return "与服务器失去连接。";
            }
            return null;
        }

        /// <summary>
        /// 服务器列表写入缓存(备注名), 新联系人取详情, 服务器已删除的联系人从缓存删除
        /// </summary>
        private static void SyncPhoneBook(List<PhoneBookItemInfo> items)
        {
            var ids = new List<string>();
            // ids is filled through the ref argument and then drives the detail request below.
            PhoneBookHelper.Instance.ModifyPhoneBookList(items, ref ids);
            // ModifyPhoneBookList leaves [nickName] of known contacts as it was: the server's name is written here
            foreach (var item in items)
                PhoneBookHelper.Instance.UpdateNickName(item.friendId, item.nickName);
            if (ids.Count > 0)
            {
                var detail = PhoneBookFunc.Instance.GetPhoneBookDetailList(ids);
                // A failed detail request is ignored and the deletion pass still runs.
                if (ReplyError(detail) == null && detail.Body != null)
                    PhoneBookHelper.Instance.AddPhoneBookDetail(detail.Body);
            }
            // A HashSet keeps the deletion pass to one lookup per cached contact.
            var serverIds = new HashSet<string>(items.Select(it => it.friendId));
            foreach (var cached in PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>())
            {
                // Example: a cache holding A, B and C and a server list of A and C deletes B; an
                // empty server list deletes every cached contact.
                if (!serverIds.Contains(cached.id))
                    PhoneBookHelper.Instance.DeletePhoneBookItem(cached.id);
            }
        }

        /// <summary>
        /// 缓存中的通讯录, 按首字母分组排序("#" 在最后)
        /// </summary>
        private static List<PhoneBookItem> LoadList()
        {
            List<PhoneBookItem> list = PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>();
            foreach (var item in list)
            {
                // A contact without a nickname shows, sorts and searches under its real name.
                if (string.IsNullOrEmpty(item.nickName))
                    item.nickName = item.realName;
                item.groupName = item.nickName.GetFirstLetter();
            }
            return Sort(list);
        }

        private static List<PhoneBookItem> Sort(IEnumerable<PhoneBookItem> list)
        {
            // Example: groups "B", "#" and "A" come out as A, B, #; within a group, nicknames
            // follow the current culture's order.
            return list.OrderBy(it => it.groupName == "#" ? 1 : 0)
                .ThenBy(it => it.groupName, StringComparer.Ordinal)
                .ThenBy(it => it.nickName, StringComparer.CurrentCulture)
                .ToList();
        }

        private void ShowList(List<PhoneBookItem> list)
        {
            PhoneBookListSource = new ObservableCollection<PhoneBookItem>(list);
            HaveFriends = PhoneBookListSource.Count > 0;
            // Selects the first contact, or null when the list is empty.
            CurrentItem = PhoneBookListSource.FirstOrDefault();
        }

        /// <summary>
        /// 按备注名、姓名、手机号在本地查找
        /// </summary>
        internal void SearchPeople(string keyWord)
        {
            // A null keyword is treated as empty; an empty key matches every contact with at least
            // one non-empty field, since IndexOf with an empty string returns 0.
            string key = (keyWord ?? "").Trim();
            // Searches the displayed list, not the cache.
            SearchListSource = new ObservableCollection<PhoneBookItem>(PhoneBookListSource.Where(it =>
                Contains(it.nickName, key) || Contains(it.realName, key) || Contains(it.mobile, key)));
        }

        private static bool Contains(string value, string key)
        {
            // Case-insensitive, and a null or empty field never matches.
            return !string.IsNullOrEmpty(value) && value.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// 添加好友成功后: 取详情写入缓存并加入列表
        /// </summary>
        internal void GetFriendDetail(string nickName, string friendId)
        {
            var detail = PhoneBookFunc.Instance.GetPhoneBookDetailList(new List<string>() { friendId });
            if (ReplyError(detail) == null && detail.Body != null)
                PhoneBookHelper.Instance.AddPhoneBookDetail(detail.Body);
            // The nickname given by the caller is written even when the detail request failed.
            PhoneBookHelper.Instance.UpdateNickName(friendId, nickName);
            PhoneBookDetailInfo info = detail != null && detail.Body != null ? detail.Body.FirstOrDefault(it => it.id == friendId) : null;

            // Any entry with the same id is removed first, so adding the same friend twice does
            // not duplicate it.
            var list = PhoneBookListSource.Where(it => it.id != friendId).ToList();
            var item = new PhoneBookItem() { id = friendId, nickName = nickName, groupName = nickName.GetFirstLetter() };
            // Without details the new item carries only id, nickname and group.
            if (info != null)
            {
                item.realName = info.realName;
                item.userType = info.userType;
                item.mobile = info.mobile;
                item.areaCode = info.areaCode;
                item.headImg = info.headImg;
                item.position = info.position;
                item.versionNo = info.versionNo;
                item.bindWx = info.bindWx;
                item.companyGroupId = info.companyGroupId;
            }
            list.Add(item);
            // Sorted again so the new contact lands in its letter group; CurrentItem is left
            // unchanged.
            PhoneBookListSource = new ObservableCollection<PhoneBookItem>(Sort(list));
            // Always true here, because the list now holds at least the added contact.
            HaveFriends = true;
        }
    }
}
