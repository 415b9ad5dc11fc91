/*
 * Backs the exchange page, where an activation code adds, activates or renews a meeting room. Each
 * action method passes its arguments to one MeetingBarFunc call and returns ReplyError's result:
 * null means success, and anything else is a message for the caller to show. GetMeetingRoom fills
 * MeetingRoomSource with the rooms that can be renewed. GetCompanyInfo stores the user's company
 * id in CompanyID. HaveCompany and CompanyID are plain auto-properties without change
 * notification, so setting them does not refresh any binding.
 */
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 兑换(激活/续费会议室)视图模型. 激活码由服务器校验
    /// </summary>
    internal class ExchangeUcVm : ViewModelBase
    {
        /// <summary>
        /// 用户已有公司
        /// </summary>
        public bool HaveCompany { get; set; }

        /// <summary>
        /// 用户所在公司的ID
        /// </summary>
        public string CompanyID { get; set; }

        /// <summary>
        /// Starts as an empty collection so bindings have a non-null list before GetMeetingRoom
        /// first runs.
        /// </summary>
        private ObservableCollection<MeetingRoomItem> meetingRoomSource = new ObservableCollection<MeetingRoomItem>();
        /// <summary>
        /// 可续费的会议室
        /// </summary>
        public ObservableCollection<MeetingRoomItem> MeetingRoomSource
        {
            get { return meetingRoomSource; }
            set { meetingRoomSource = value; OnPropertyChanged("MeetingRoomSource"); }
        }

        /// <summary>
        /// 读取会议室列表; 取不到时列表为空
        /// </summary>
        public void GetMeetingRoom()
        {
            var reply = MeetingBarFunc.Instance.GetMeetingRoomList();
            // An error reply and a null body are handled the same way: the list becomes empty
            // rather than keeping earlier rooms, so stale rooms are not offered for renewal.
            if (ReplyError(reply) != null || reply.Body == null)
            {
                MeetingRoomSource = new ObservableCollection<MeetingRoomItem>();
                return;
            }
            // A new collection replaces the old one through the setter, which raises the change
            // notification. Each server entry is wrapped in a MeetingRoomItem.
            MeetingRoomSource = new ObservableCollection<MeetingRoomItem>(reply.Body.Select(it => new MeetingRoomItem(it)));
        }

        /// <summary>
        /// 为已有公司添加会议室
        /// </summary>
        public string AddRoom(string companyId, string roomName, string code)
        {
            return ReplyError(MeetingBarFunc.Instance.AddMeetingRoom(companyId, roomName, code));
        }

        /// <summary>
        /// 激活会议室(同时创建公司)
        /// </summary>
        public string ActivateRoom(string companyName, string roomName, string code)
        {
            return ReplyError(MeetingBarFunc.Instance.ActivateMeetingRoom_V2(companyName, roomName, code));
        }

        /// <summary>
        /// 会议室续费
        /// </summary>
        public string RenewRoom(string roomId, string code)
        {
            return ReplyError(MeetingBarFunc.Instance.RenewMeetingRoom(roomId, code));
        }

        /// <summary>
        /// 读取用户所在公司
        /// </summary>
        public string GetCompanyInfo()
        {
            // The company is looked up by the logged-in user's companyGroupId. On an error
            // CompanyID keeps its previous value.
            var reply = GroupFunc.Instance.GetCompanyInfoByCompanyId(ServicesManagers.UserDetail.companyGroupId);
            string error = ReplyError(reply);
            if (error != null) return error;
            CompanyID = reply.Body.id;
            return null;
        }
    }
}
