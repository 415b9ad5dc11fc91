/*
 * Carries the 3D window's kind and the key it is opened for, as plain properties with no change
 * notification.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 3D窗口视图模型
    /// </summary>
    internal class MeetingRoomWindowVm : ViewModelBase
    {
        internal TdWindowType Type { get; set; }

        /// <summary>
        /// 会议室key(或场景ID、成员key)
        /// </summary>
        internal string MeetingId { get; set; }
    }
}
