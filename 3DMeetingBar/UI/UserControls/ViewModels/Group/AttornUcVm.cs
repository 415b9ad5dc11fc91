/*
 * Prepares the member list for handing company management to one other member.
 * GetCompanyListSource asks the server for the company group's members, drops the current user and
 * duplicates, and names each one through GroupMembersUcVm.GetPeople. Selected keeps at most one
 * item selected, and CompanyTransfer sends the chosen memberId with the current user's company
 * group id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 转让公司管理权限: 从公司其他成员中单选一人
    /// </summary>
    internal class AttornUcVm : ViewModelBase
    {
        public AttornUcVm()
        {
            CompanyListSource = new ObservableCollection<CompanyItem>();
        }

        private ObservableCollection<CompanyItem> _CompanyListSource;
        public ObservableCollection<CompanyItem> CompanyListSource
        {
            get { return _CompanyListSource; }
            set { _CompanyListSource = value; OnPropertyChanged("CompanyListSource"); }
        }

        /// <summary>
        /// 转让后退出公司
        /// </summary>
        public bool IsExits { get; set; }

        /// <summary>
        /// 单选: 只有 id 这一项被选中
        /// </summary>
        internal void Selected(string id, bool isSelected)
        {
            // Selecting one item clears all others, while deselecting touches only that item.
            // Example: with A selected, Selected(B, true) leaves only B, and Selected(B, false)
            // then leaves none.
            foreach (var item in CompanyListSource)
            {
                if (item.id == id)
                    item.IsSelected = isSelected;
                else if (isSelected)
                    item.IsSelected = false;
            }
        }

        /// <summary>
        /// 公司中除自己以外的成员
        /// </summary>
        internal void GetCompanyListSource()
        {
            var list = new List<CompanyItem>();
            var user = ServicesManagers.UserDetail;
            // UserDetail can be null; then a null company id is sent and no member is excluded
            // below.
            var reply = GroupFunc.Instance.GetCompanyGroupList(user == null ? null : user.companyGroupId);
            if (ReplyError(reply) == null && reply.Body != null)
            {
                // Distinct keeps the first occurrence, so rows follow the server's order.
                var ids = reply.Body.Select(it => it.memberId).Where(it => user == null || it != user.id).Distinct().ToList();
                Dictionary<string, PhoneBookItem> people = GroupMembersUcVm.GetPeople(ids);
                foreach (string id in ids)
                {
                    PhoneBookItem person;
                    // TryGetValue leaves person null for ids GetPeople could not resolve, and
                    // those rows show the raw id as the name.
                    people.TryGetValue(id, out person);
                    list.Add(new CompanyItem() { id = id, nickName = person == null ? id : person.nickName, IsSelected = false });
                }
            }
            // On an error or missing body the collection is replaced with an empty one rather than
            // kept.
            CompanyListSource = new ObservableCollection<CompanyItem>(list);
        }

        /// <summary>
        /// 把公司管理权限转让给 memberId
        /// </summary>
        internal string CompanyTransfer(string memberId)
        {
            var user = ServicesManagers.UserDetail;
            return ReplyError(GroupFunc.Instance.CompanyTransfer(memberId, user == null ? null : user.companyGroupId));
        }
    }
}
