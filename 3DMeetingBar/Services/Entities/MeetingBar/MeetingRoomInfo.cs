/*
 * Plain data holder for a meeting room with five string properties. lossDate is kept as a string
 * and is not parsed here.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    /// <summary>
    /// 会议室(type "0"/"1", lossDate 为到期时间)
    /// </summary>
    public class MeetingRoomInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string scale { get; set; }
        public string type { get; set; }
        public string lossDate { get; set; }
    }
}
