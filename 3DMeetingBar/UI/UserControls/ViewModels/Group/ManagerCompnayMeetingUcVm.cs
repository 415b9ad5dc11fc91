/*
 * Holds the current user's company and meeting-room list for the management view. GetCompanyInfo
 * asks the server for the company by the user's id and fills HaveCompany, CompanyId and
 * CompanyName. It also writes the id back onto the cached user and the company list, then reloads
 * the room list. RenameRoom renames a room on the server first and then patches the matching item
 * in RoomListSource. CanManage reads both HaveCompany and RoomListSource, so it reflects whatever
 * the last GetCompanyInfo call left there.
 */
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Group
{
    /// <summary>
    /// 管理公司会议室: 当前用户的公司和会议室
    /// </summary>
    internal class ManagerCompnayMeetingUcVm : ViewModelBase
    {
        public ManagerCompnayMeetingUcVm()
        {
            // Starting with an empty collection keeps the Any call in CanManage from running on
            // null before GetCompanyInfo has filled the list.
            RoomListSource = new ObservableCollection<MeetingRoomInfo>();
        }

        public string CompanyId { get; set; }

        private string _CompanyName;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; OnPropertyChanged("CompanyName"); }
        }

        private bool _HaveCompany;
        public bool HaveCompany
        {
            get { return _HaveCompany; }
            set { _HaveCompany = value; OnPropertyChanged("HaveCompany"); }
        }

        private ObservableCollection<MeetingRoomInfo> _RoomListSource;
        public ObservableCollection<MeetingRoomInfo> RoomListSource
        {
            get { return _RoomListSource; }
            set { _RoomListSource = value; OnPropertyChanged("RoomListSource"); }
        }

        /// <summary>
        /// 有公司或有体验室以外的会议室时可管理
        /// </summary>
        internal bool CanManage
        {
            // Any room whose type is not "1" is enough; a list holding only type "1" rooms allows
            // management only when HaveCompany is true.
            get { return HaveCompany || RoomListSource.Any(it => it.type != "1"); }
        }

        /// <summary>
        /// 重新取当前用户的公司(写入缓存)和会议室
        /// </summary>
        internal string GetCompanyInfo()
        {
            var user = ServicesManagers.UserDetail;
            var reply = GroupFunc.Instance.GetCompanyByMemberId(user == null ? null : user.id);
            string error = ReplyError(reply);
            if (error == null)
            {
                // Only the first company in the reply is used; a null or empty body clears
                // HaveCompany, CompanyId and CompanyName together.
                var company = reply.Body == null ? null : reply.Body.FirstOrDefault();
                HaveCompany = company != null;
                CompanyId = company == null ? null : company.id;
                CompanyName = company == null ? null : company.name;
                if (user != null)
                    user.companyGroupId = CompanyId ?? "";
                if (company != null)
                    CompanyHelper.Instance.ModifyCompanyList(company);
            }
            // The room list is fetched even when the company request failed, and a failed or
            // bodiless room reply leaves the previous RoomListSource in place.
            var rooms = MeetingBarFunc.Instance.GetMeetingRoomList();
            if (ReplyError(rooms) == null && rooms.Body != null)
                RoomListSource = new ObservableCollection<MeetingRoomInfo>(rooms.Body);
            // The company error takes precedence; the room error is returned only when the company
            // request succeeded.
            return error ?? ReplyError(rooms);
        }

        /// <summary>
        /// 会议室重命名
        /// </summary>
        internal string RenameRoom(string id, string name)
        {
            string error = ReplyError(MeetingBarFunc.Instance.ReNameMeetingRoom(id, name));
            if (error != null)
                return error;
            // Only the in-memory item is renamed; if the id is not in the list, the server rename
            // is still reported as success.
            var room = RoomListSource.FirstOrDefault(it => it.id == id);
            if (room != null)
                room.name = name;
            return null;
        }
    }
}
