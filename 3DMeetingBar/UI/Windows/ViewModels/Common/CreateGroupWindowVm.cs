/*
 * Builds the pick list for a new group from the locally cached phone book and tracks who is
 * chosen, up to MaxNumber people. GetListSource must run first: it sets the cap, rebuilds the list
 * sorted by display name and empties the chosen list. Select then keeps each item's Selected flag
 * and SelectedListSource in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.Windows.Models.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 创建群组时从通讯录选人, 最多选 MaxNumber 人
    /// </summary>
    internal class CreateGroupWindowVm : ViewModelBase
    {
        public CreateGroupWindowVm()
        {
            ListSource = new ObservableCollection<PersonSelectedItem>();
            SelectedListSource = new ObservableCollection<PersonSelectedItem>();
        }

        public int MaxNumber { get; set; }

        private ObservableCollection<PersonSelectedItem> _ListSource;
        public ObservableCollection<PersonSelectedItem> ListSource
        {
            get { return _ListSource; }
            set { _ListSource = value; OnPropertyChanged("ListSource"); }
        }

        private ObservableCollection<PersonSelectedItem> _SelectedListSource;
        public ObservableCollection<PersonSelectedItem> SelectedListSource
        {
            get { return _SelectedListSource; }
            set { _SelectedListSource = value; OnPropertyChanged("SelectedListSource"); }
        }

        /// <summary>
        /// 缓存中的通讯录, 全部未选
        /// </summary>
        internal void GetListSource(int max)
        {
            MaxNumber = max;
            // The nick name falls back to the real name when it is empty, so sorting uses the same
            // text the list shows.
            ListSource = new ObservableCollection<PersonSelectedItem>(PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>()
                .Select(it => new PersonSelectedItem()
                {
                    id = it.id,
                    nickName = string.IsNullOrEmpty(it.nickName) ? it.realName : it.nickName,
                    mobile = it.mobile,
                    headImg = it.headImg
                })
                .OrderBy(it => it.nickName, StringComparer.CurrentCulture));
            SelectedListSource = new ObservableCollection<PersonSelectedItem>();
        }

        /// <summary>
        /// 选中或取消; 已选满 MaxNumber 人时不能再选, 返回 false
        /// </summary>
        internal bool Select(PersonSelectedItem item, bool selected)
        {
            if (selected)
            {
                // Selecting someone who is already chosen changes nothing and reports success, so
                // the chosen list never holds duplicates.
                if (SelectedListSource.Contains(item))
                    return true;
                // With MaxNumber 3 and three people chosen, a fourth check is undone by clearing
                // its flag, and false lets the window warn. A cap of 0 rejects every pick.
                if (SelectedListSource.Count >= MaxNumber)
                {
                    item.Selected = false;
                    return false;
                }
                item.Selected = true;
                SelectedListSource.Add(item);
            }
            else
            {
                // Removing someone who is not in the chosen list does nothing, so unchecking is
                // always accepted.
                item.Selected = false;
                SelectedListSource.Remove(item);
            }
            return true;
        }
    }
}
