/*
 * Meeting-creation view model: it holds the request being filled in together with its chosen scene
 * and seat data, and loads the meeting-room list for binding. It submits the request and returns
 * the new meeting id, and looks up file links through MeetingDetailedWindowVm's static
 * GetFileDetail. Every string result is null on success or ReplyError's error text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 发起会议视图模型
    /// </summary>
    internal class CreateMeetingWindowVm : ViewModelBase
    {
        /// <summary>
        /// This is the request passed through the property setter below; CreateMeeting itself sends
        /// whatever request it is given as an argument.
        /// </summary>
        private CreateMeetingRequest m_Request;
        /// <summary>
        /// 正在填写的会议; 换成新的会议时, 上一次设置的场景和座位一并清除
        /// </summary>
        internal CreateMeetingRequest request
        {
            get { return m_Request; }
            set
            {
                // Because the setter clears the scene and seat data, assign a new request first
                // and set ScenedID, Seats and Seat_Member after it; the reverse order loses them.
                m_Request = value;
                ScenedID = null;
                Seats = null;
                Seat_Member = null;
            }
        }

        private ObservableCollection<MeetingRoomItem> meetingRoomSource;
        public ObservableCollection<MeetingRoomItem> MeetingRoomSource
        {
            get { return meetingRoomSource; }
            set
            {
                meetingRoomSource = value;
                OnPropertyChanged("MeetingRoomSource");
            }
        }

        private ObservableCollection<Models.Common.FileItem> fileListSource;
        public ObservableCollection<Models.Common.FileItem> FileListSource
        {
            get { return fileListSource; }
            set
            {
                fileListSource = value;
                OnPropertyChanged("FileListSource");
            }
        }

        private string meetingTime;
        public string MeetingTime
        {
            get { return meetingTime; }
            set
            {
                meetingTime = value;
                OnPropertyChanged("MeetingTime");
            }
        }

        /// <summary>
        /// 公开会议
        /// </summary>
        internal bool IsOpen { get; set; }

        internal bool IsRecord { get; set; }

        /// <summary>
        /// 选择的场景
        /// </summary>
        internal string ScenedID { get; set; }

        /// <summary>
        /// 场景的座位表
        /// </summary>
        internal List<List<string>> Seats { get; set; }

        /// <summary>
        /// 座位上的人员
        /// </summary>
        internal List<SelectSeatBean> Seat_Member { get; set; }

        /// <summary>
        /// 获取会议室列表
        /// </summary>
        internal string GetMeetingRoom()
        {
            var reply = MeetingBarFunc.Instance.GetMeetingRoomList();
            var error = ReplyError(reply);
            if (error == null)
            {
                // A null body becomes an empty collection. On error MeetingRoomSource keeps its
                // previous collection.
                MeetingRoomSource = new ObservableCollection<MeetingRoomItem>(
                    (reply.Body ?? new List<MeetingRoomInfo>()).Select(it => new MeetingRoomItem(it)));
            }
            return error;
        }

        /// <summary>
        /// 预约会议(带场景和座位)
        /// </summary>
        internal string CreateMeeting(CreateMeetingRequest request, out string meetingId)
        {
            meetingId = null;
            // meetingId stays null unless the call succeeds and returns a body, so a null error
            // alone does not guarantee an id.
            var reply = MeetingBarFunc.Instance.CreateMeeting_V2(request);
            var error = ReplyError(reply);
            if (error == null && reply.Body != null)
            {
                meetingId = reply.Body.id;
            }
            return error;
        }

        /// <summary>
        /// 文件的下载地址和扩展名(不带点)
        /// </summary>
        internal string GetFileDelite(string fileId, out string fileUrl, out string suffix)
        {
            string fileName;
            // The file name is dropped. Whenever an error text is returned, fileUrl is null and
            // suffix is empty.
            return MeetingDetailedWindowVm.GetFileDetail(fileId, out fileUrl, out suffix, out fileName);
        }
    }
}
