/*
 * Scene-picker view model: it holds two bindable scene lists, one for the given room scale and one
 * for 3D experience scenes, along with the scene the user picks. Both lists start empty and are
 * replaced together by GetMeetingRoomSceneList.
 */
using System.Collections.ObjectModel;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议室场景视图模型
    /// </summary>
    internal class MeetingRoomSceneWindowVm : ViewModelBase
    {
        public MeetingRoomSceneWindowVm()
        {
            ListRoomSceneSource = new ObservableCollection<MeetingRoomSceneModel>();
            ListRoomSceneSource_LS = new ObservableCollection<MeetingRoomSceneModel_LS>();
        }

        /// <summary>
        /// 立即加载(窗口随后就读列表)
        /// </summary>
        public MeetingRoomSceneWindowVm(string scale) : this()
        {
            // Loading is synchronous, so both lists are filled by the time the constructor
            // returns.
            GetMeetingRoomSceneList(scale);
        }

        private ObservableCollection<MeetingRoomSceneModel> listRoomSceneSource;
        /// <summary>
        /// 会议室规模对应的场景
        /// </summary>
        public ObservableCollection<MeetingRoomSceneModel> ListRoomSceneSource
        {
            get { return listRoomSceneSource; }
            set { listRoomSceneSource = value; OnPropertyChanged("ListRoomSceneSource"); }
        }

        private ObservableCollection<MeetingRoomSceneModel_LS> listRoomSceneSource_LS;
        /// <summary>
        /// 3D体验场景
        /// </summary>
        public ObservableCollection<MeetingRoomSceneModel_LS> ListRoomSceneSource_LS
        {
            get { return listRoomSceneSource_LS; }
            set { listRoomSceneSource_LS = value; OnPropertyChanged("ListRoomSceneSource_LS"); }
        }

        /// <summary>
        /// 选中的场景
        /// </summary>
        internal MeetingRoomSceneModel CurrentScene { get; set; }

        /// <summary>
        /// 获取场景列表和3D体验场景列表
        /// </summary>
        internal void GetMeetingRoomSceneList(string scale)
        {
            // The previous selection is cleared first, because it may not exist in the new list.
            CurrentScene = null;
            var reply = MeetingBarFunc.Instance.GetMeetingRoomSceneList(scale);
            // Each request fails independently: an error or null body yields an empty list for
            // that source only. The second request does not depend on scale.
            ListRoomSceneSource = ReplyError(reply) == null && reply.Body != null
                ? new ObservableCollection<MeetingRoomSceneModel>(reply.Body)
                : new ObservableCollection<MeetingRoomSceneModel>();
            var total = MeetingBarFunc.Instance.GetMeetingRoomSceneListTotal();
            ListRoomSceneSource_LS = ReplyError(total) == null && total.Body != null
                ? new ObservableCollection<MeetingRoomSceneModel_LS>(total.Body)
                : new ObservableCollection<MeetingRoomSceneModel_LS>();
        }
    }
}
