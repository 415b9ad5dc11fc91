using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议详情视图模型
    /// </summary>
    public class MeetingDetailedWindowVm : ViewModelBase
    {
        public delegate void DownLoadFinishDelegate(string meetingId, string fileId, string fileName);
    }
}
