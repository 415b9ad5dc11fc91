/*
 * Holds the scene id and seat table for the seat-setting window; the static SeatIDMemberID is
 * shared by every instance rather than kept per window.
 */
using System.Collections.Generic;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 设置座位视图模型
    /// </summary>
    internal class SetSeatWindowVm : ViewModelBase
    {
        /// <summary>
        /// 最近一次确认的座位和人员
        /// </summary>
        internal static List<SelectSeatBean> SeatIDMemberID;

        public SetSeatWindowVm()
        {
        }

        public SetSeatWindowVm(string sceneId, SetSeatBean setSeatBean)
        {
            Sceneid = sceneId;
            // A null bean leaves Seat null, so readers of Seat must allow for that.
            Seat = setSeatBean == null ? null : setSeatBean.seat;
        }

        public SetSeatWindowVm(string sceneId, List<List<string>> seat)
        {
            Sceneid = sceneId;
            // Keeps the caller's list itself, so later changes to it show here.
            Seat = seat;
        }

        internal string Sceneid { get; set; }

        /// <summary>
        /// 座位表
        /// </summary>
        internal List<List<string>> Seat { get; set; }
    }
}
