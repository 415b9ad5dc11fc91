/*
 * Selectable contact row for picking from the phone book. Only isEnable and IsSelected notify
 * bindings; the identity and display fields are plain auto-properties.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.Group
{
    /// <summary>
    /// 选择联系人列表项(PhoneBookDetail 表的列)
    /// </summary>
    public class AddPhoneBookItem : ViewModelBase
    {
        public string id { get; set; }
        public string nickName { get; set; }
        public string realName { get; set; }
        public string headImg { get; set; }
        public string mobile { get; set; }

        /// <summary>
        /// The lower-case name is also the property-change name, so bindings must use "isEnable"
        /// exactly.
        /// </summary>
        private bool _isEnable;
        public bool isEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; OnPropertyChanged("isEnable"); }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }
    }
}
