/*
 * Defines two plain data shapes for rooms. The first has an id, a URL and a seat grid made of rows
 * of seat-number strings. The second has only an id and a name.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.UI.Windows.Models.MeetingBar
{
    /// <summary>
    /// 会议室场景(Seat 的每格为座位号, "k"/"K"/null 为无座)
    /// </summary>
    public class MeetingRoomSceneModel
    {
        public string Id { get; set; }
        public List<List<string>> Seat { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// 3D体验场景
    /// </summary>
    public class MeetingRoomSceneModel_LS
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
