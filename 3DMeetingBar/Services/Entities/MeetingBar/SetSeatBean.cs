using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    /// <summary>
    /// 下发座位 第一个list：编号 第二个list 阵列
    /// </summary>
    public class SetSeatBean
    {
        /// <summary>
        /// Both lists have no initializer and stay null until assigned.
        /// </summary>
        public List<List<string>> seat { get; set; }
        public List<SelectSeatBean> selects { get; set; }

    }
}
