/*
 * Group row backed by the GroupList table. name, count and IsEdit notify bindings, so renames,
 * member counts and edit mode show at once. id, createDate, memberList and IsCreate are plain
 * auto-properties.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.Group
{
    /// <summary>
    /// 群组(GroupList 表的列); 公司管理中 IsCreate 表示当前用户是公司管理员
    /// </summary>
    public class GroupItem : ViewModelBase
    {
        public string id { get; set; }
        public string createDate { get; set; }
        public string memberList { get; set; }
        /// <summary>
        /// Does not raise PropertyChanged; set it before the item is bound.
        /// </summary>
        public bool IsCreate { get; set; }

        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("name"); }
        }

        /// <summary>
        /// Kept as a string, matching the TEXT column, and not parsed here.
        /// </summary>
        private string _count;
        public string count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged("count"); }
        }

        private bool _IsEdit;
        public bool IsEdit
        {
            get { return _IsEdit; }
            set { _IsEdit = value; OnPropertyChanged("IsEdit"); }
        }
    }
}
