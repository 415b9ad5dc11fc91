/*
 * Backs a two-level participant picker: one phone book node and one node per cached group, each
 * holding person rows. Load must run first. It fills the name map from the cached phone book, asks
 * the phone book service for names of unknown ids, and marks the preselected ids. m_SelectedIds
 * holds the selection state: Select edits it for one person or a whole group, then resets every
 * row flag and group flag from it. Confirm turns it into SelectedListSource in selection order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.Group;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.Windows.Models.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 参会人员选择视图模型: 通讯录和群组两级列表, 最多选 max 人
    /// </summary>
    internal class PersonnelSelectionWindowVm : ViewModelBase
    {
        /// <summary>
        /// 选中的人员ID(按选中先后)
        /// </summary>
        private readonly List<string> m_SelectedIds = new List<string>();
        /// <summary>
        /// 人员ID → 名字
        /// </summary>
        private readonly Dictionary<string, string> m_Names = new Dictionary<string, string>();
        /// <summary>
        /// Upper bound on the size of m_SelectedIds, checked only when adding.
        /// </summary>
        private int m_Max;
        /// <summary>
        /// Only decides which over-limit message Select returns.
        /// </summary>
        private bool m_IsFree;

        private ObservableCollection<PersonSelectedItem> personListSource;
        /// <summary>
        /// 第一级: "通讯录"和各群组; 第二级: 人员
        /// </summary>
        public ObservableCollection<PersonSelectedItem> PersonListSource
        {
            get { return personListSource; }
            set { personListSource = value; OnPropertyChanged("PersonListSource"); }
        }

        private ObservableCollection<PersonSelectedItem> selectedListSource;
        /// <summary>
        /// 确认后的选择结果
        /// </summary>
        public ObservableCollection<PersonSelectedItem> SelectedListSource
        {
            get { return selectedListSource; }
            set { selectedListSource = value; OnPropertyChanged("SelectedListSource"); }
        }

        /// <summary>
        /// 加载列表; ids 为已选人员, locked 时这些人员不可取消
        /// </summary>
        internal void Load(int max, List<string> ids, bool locked, bool isFree)
        {
            m_Max = max;
            m_IsFree = isFree;
            m_SelectedIds.Clear();
            m_Names.Clear();
            if (ids != null)
                m_SelectedIds.AddRange(ids.Where(it => !string.IsNullOrWhiteSpace(it)).Distinct());
            // Snapshot of the preselected ids. When locked, their rows get Enabled false and group
            // selection skips them.
            var lockedIds = locked ? new List<string>(m_SelectedIds) : new List<string>();

            var list = new ObservableCollection<PersonSelectedItem>();
            var contacts = PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>();
            foreach (var contact in contacts)
                m_Names[contact.id] = string.IsNullOrWhiteSpace(contact.nickName) ? contact.realName : contact.nickName;

            // Type true marks a group node rather than a person. The phone book node has an empty
            // id and starts expanded.
            var contactNode = new PersonSelectedItem { id = "", nickName = "通讯录", Type = true, isExpanded = true };
            contactNode.ChildList = contacts.Select(it => NewPerson(it.id, it.mobile, it.headImg, lockedIds)).ToList();
            list.Add(contactNode);

            var groups = GroupHelper.Instance.GetGroupList<GroupItemInfo>();
            // Each group's member ids are read once and reused below. Group ids must be distinct,
            // because ToDictionary throws on a repeated key.
            var groupMembers = groups.ToDictionary(it => it.id, it => GroupHelper.Instance.GetGroupMemberList<string>(it.id));
            // 通讯录以外的人员(群组成员、已选人员)的名字从服务器取
            var unknown = groupMembers.Values.SelectMany(it => it).Concat(m_SelectedIds)
                .Where(it => !string.IsNullOrWhiteSpace(it) && !m_Names.ContainsKey(it)).Distinct().ToList();
            // One service call covers all unknown ids. If it fails, those rows show the raw id as
            // their name.
            if (unknown.Count > 0)
            {
                var reply = PhoneBookFunc.Instance.GetPhoneBookDetailList(unknown);
                if (ReplyError(reply) == null && reply.Body != null)
                {
                    foreach (var detail in reply.Body)
                        m_Names[detail.id] = detail.realName;
                }
            }
            foreach (var group in groups)
            {
                var groupNode = new PersonSelectedItem { id = group.id, nickName = group.name, Type = true };
                // Group rows carry no mobile number or head image, only an id and a name.
                groupNode.ChildList = groupMembers[group.id].Where(it => !string.IsNullOrWhiteSpace(it))
                    .Select(it => NewPerson(it, null, null, lockedIds)).ToList();
                list.Add(groupNode);
            }
            PersonListSource = list;
            // Group flags are computed after all rows exist, so a group whose members are all
            // preselected starts checked.
            UpdateGroups();
        }

        private PersonSelectedItem NewPerson(string id, string mobile, string headImg, List<string> lockedIds)
        {
            return new PersonSelectedItem
            {
                id = id,
                nickName = m_Names.ContainsKey(id) ? m_Names[id] : id,
                mobile = mobile,
                headImg = headImg,
                Selected = m_SelectedIds.Contains(id),
                Enabled = !lockedIds.Contains(id)
            };
        }

        /// <summary>
        /// 选中或取消一个人员或一个群组(群组为其全部人员); 超过上限时返回提示
        /// </summary>
        internal string Select(PersonSelectedItem item, bool selected)
        {
            // For a group, only enabled rows count, so unchecking a group never removes locked
            // people.
            var ids = item.Type
                ? item.ChildList.Where(it => it.Enabled).Select(it => it.id).ToList()
                : new List<string> { item.id };
            string message = null;
            if (selected)
            {
                foreach (var id in ids)
                {
                    if (m_SelectedIds.Contains(id)) continue;
                    // Ids are added in row order until the cap is reached. For example, with max
                    // 5, three people chosen and a four-person group, the first two new ids are
                    // added, then the message is returned and the partial add is kept.
                    if (m_SelectedIds.Count >= m_Max)
                    {
                        message = m_IsFree
                            ? string.Format("您好，当前会议室仅支持{0}人免费使用，如需更多人使用，请联系销售人员。", m_Max)
                            : string.Format("参会人数不能超过{0}人", m_Max);
                        break;
                    }
                    m_SelectedIds.Add(id);
                }
            }
            else
            {
                // Removing an id takes it out of the selection, so the person is unchecked in
                // every group at once.
                ids.ForEach(id => m_SelectedIds.Remove(id));
            }
            // 同一人员可能在多个群组中
            foreach (var person in PersonListSource.SelectMany(it => it.ChildList))
                person.Selected = m_SelectedIds.Contains(person.id);
            // Group flags are recomputed last because they depend on the row flags set just above.
            UpdateGroups();
            return message;
        }

        /// <summary>
        /// 群组的全部人员都选中时群组也选中
        /// </summary>
        private void UpdateGroups()
        {
            foreach (var group in PersonListSource)
                group.Selected = group.ChildList.Count > 0 && group.ChildList.All(it => it.Selected);
        }

        /// <summary>
        /// 确认: 生成选择结果
        /// </summary>
        internal void Confirm()
        {
            // The result keeps selection order, and names fall back to the id in the same way as
            // the rows.
            SelectedListSource = new ObservableCollection<PersonSelectedItem>(m_SelectedIds.Select(id => new PersonSelectedItem
            {
                id = id,
                nickName = m_Names.ContainsKey(id) ? m_Names[id] : id
            }));
        }
    }
}
