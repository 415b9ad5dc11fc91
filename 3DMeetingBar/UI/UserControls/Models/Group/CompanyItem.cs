/*
 * Company member row for single selection. Only IsSelected raises PropertyChanged; id and nickName
 * are fixed once bound.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.Group
{
    /// <summary>
    /// 公司成员(转让管理权限时单选)
    /// </summary>
    public class CompanyItem : ViewModelBase
    {
        public string id { get; set; }
        public string nickName { get; set; }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged("IsSelected"); }
        }
    }
}
