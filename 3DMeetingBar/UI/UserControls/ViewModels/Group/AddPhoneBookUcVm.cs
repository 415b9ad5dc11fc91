/*
 * Prepares the address-book contacts for a picker. GetListSource loads them from the local store,
 * sets each to enabled and unselected, fills missing nick names from real names and sorts them by
 * nick name. Search builds SearchListSource from new copies filtered by nick name, real name or
 * mobile, so changing a search result does not change the item in AddPhoneBookListSource.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.Group;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 从通讯录选择联系人
    /// </summary>
    internal class AddPhoneBookUcVm : ViewModelBase
    {
        public AddPhoneBookUcVm()
        {
            AddPhoneBookListSource = new ObservableCollection<AddPhoneBookItem>();
            SearchListSource = new ObservableCollection<AddPhoneBookItem>();
        }

        private bool _IsSearch;
        public bool IsSearch
        {
            get { return _IsSearch; }
            set { _IsSearch = value; OnPropertyChanged("IsSearch"); }
        }

        private ObservableCollection<AddPhoneBookItem> _AddPhoneBookListSource;
        public ObservableCollection<AddPhoneBookItem> AddPhoneBookListSource
        {
            get { return _AddPhoneBookListSource; }
            set { _AddPhoneBookListSource = value; OnPropertyChanged("AddPhoneBookListSource"); }
        }

        private ObservableCollection<AddPhoneBookItem> _SearchListSource;
        public ObservableCollection<AddPhoneBookItem> SearchListSource
        {
            get { return _SearchListSource; }
            set { _SearchListSource = value; OnPropertyChanged("SearchListSource"); }
        }

        /// <summary>
        /// 缓存中的通讯录, 全部可选、未选
        /// </summary>
        internal void GetListSource()
        {
            var list = PhoneBookHelper.Instance.GetPhoneBookInfo<AddPhoneBookItem>();
            foreach (var item in list)
            {
                // Falls back to realName so sorting and searching have a name to work with.
                if (string.IsNullOrEmpty(item.nickName))
                    item.nickName = item.realName;
                // Whatever the store held in these two fields is discarded; every contact starts
                // enabled and unselected.
                item.isEnable = true;
                item.IsSelected = false;
            }
            // CurrentCulture ordering follows the user's locale, not ordinal code points.
            AddPhoneBookListSource = new ObservableCollection<AddPhoneBookItem>(list.OrderBy(it => it.nickName, StringComparer.CurrentCulture));
        }

        /// <summary>
        /// 查找结果是列表项的副本, 选中状态由视图按 id 同步
        /// </summary>
        internal void Search(string keyWord)
        {
            // Null becomes empty. An empty key matches every contact with at least one non-empty
            // nick name, real name or mobile, because IndexOf with an empty string returns 0.
            string key = (keyWord ?? "").Trim();
            // Fields not listed in the copy below keep their defaults on the search results.
            SearchListSource = new ObservableCollection<AddPhoneBookItem>(AddPhoneBookListSource
                .Where(it => Contains(it.nickName, key) || Contains(it.realName, key) || Contains(it.mobile, key))
                .Select(it => new AddPhoneBookItem()
                {
                    id = it.id,
                    nickName = it.nickName,
                    realName = it.realName,
                    headImg = it.headImg,
                    mobile = it.mobile,
                    isEnable = it.isEnable,
                    IsSelected = it.IsSelected
                }));
        }

        private static bool Contains(string value, string key)
        {
            // Case-insensitive ordinal match anywhere in the value; a null or empty value never
            // matches, not even an empty key.
            return !string.IsNullOrEmpty(value) && value.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
