/*
 * Builds the single-choice list of meeting participants used to pick who sits in a seat.
 * GetCompanyMemberList fills CompanyListSource and names each id in turn from the current user,
 * then the local phone-book cache, then one batched server query. Selected keeps at most one item
 * checked, and CompanyTransfer records the picked id in the shared
 * ServicesManagers.LstParticipantIds.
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

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 座位人员选择视图模型(单选)
    /// </summary>
    internal class SelectPersonnel_SeatWindowVm : ViewModelBase
    {
        private ObservableCollection<CompanyItem> companyListSource;
        /// <summary>
        /// 参会人员
        /// </summary>
        public ObservableCollection<CompanyItem> CompanyListSource
        {
            get { return companyListSource; }
            set { companyListSource = value; OnPropertyChanged("CompanyListSource"); }
        }

        /// <summary>
        /// 每个参会人员一项; 名字取通讯录, 没有时取服务器
        /// </summary>
        internal void GetCompanyMemberList(List<string> memberIds, List<string> seatedIds)
        {
            // A null list gives an empty result; blank ids are dropped and duplicates removed with
            // first-seen order kept, e.g. [a, a, " ", b] becomes [a, b].
            var ids = memberIds == null ? new List<string>() : memberIds.Where(it => !string.IsNullOrWhiteSpace(it)).Distinct().ToList();
            var names = new Dictionary<string, string>();
            var unknown = new List<string>();
            foreach (var id in ids)
            {
                // The signed-in user is named from the cached UserDetail, so no lookup is made for
                // them.
                if (ServicesManagers.UserDetail != null && id == ServicesManagers.UserDetail.id)
                {
                    names[id] = ServicesManagers.UserDetail.realName;
                    continue;
                }
                var phoneBookItem = PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(id);
                if (phoneBookItem != null)
                    names[id] = string.IsNullOrWhiteSpace(phoneBookItem.nickName) ? phoneBookItem.realName : phoneBookItem.nickName;
                else
                    unknown.Add(id);
            }
            // Ids missing from the cache go to the server in one call rather than one call each.
            if (unknown.Count > 0)
            {
                var reply = PhoneBookFunc.Instance.GetPhoneBookDetailList(unknown);
                // If that call fails, those ids get no name and the list shows the raw id instead.
                if (ReplyError(reply) == null && reply.Body != null)
                {
                    foreach (var detail in reply.Body)
                        names[detail.id] = detail.realName;
                }
            }
            // The list is replaced as a whole so the setter raises the change notification; every
            // item starts unselected.
            CompanyListSource = new ObservableCollection<CompanyItem>(ids.Select(id => new CompanyItem
            {
                id = id,
                nickName = names.ContainsKey(id) ? names[id] : id,
                IsSelected = false
            }));
        }

        /// <summary>
        /// 单选: 选中一个, 其余取消
        /// </summary>
        internal void Selected(string id, bool selected)
        {
            if (CompanyListSource == null) return;
            foreach (var item in CompanyListSource)
            {
                // Selected("b", true) over a, b, c leaves only b checked; with false every item is
                // cleared, whatever id is passed.
                item.IsSelected = selected && item.id == id;
            }
        }

        /// <summary>
        /// 把人员记为已安排座位; null 表示成功
        /// </summary>
        internal string CompanyTransfer(string id)
        {
            if (ServicesManagers.LstParticipantIds == null)
                ServicesManagers.LstParticipantIds = new List<string>();
            // Adding the same id twice keeps one entry; the method never fails and always returns
            // null.
            if (!ServicesManagers.LstParticipantIds.Contains(id))
                ServicesManagers.LstParticipantIds.Add(id);
            return null;
        }
    }
}
