/*
 * Holds a meeting room's id, name, scale, type and LossDate, all as strings. They are either set
 * one at a time or copied from a service MeetingRoomInfo by the second constructor. ToString
 * returns the name, so a list shows the room by name.
 */
using _3DMeetingBar.Services.Entities.MeetingBar;

namespace _3DMeetingBar.UI.Windows.Models.MeetingBar
{
    /// <summary>
    /// 会议室项
    /// </summary>
    public class MeetingRoomItem
    {
        public MeetingRoomItem()
        {
        }

        /// <summary>
        /// info must not be null. Its id, name, scale, type and lossDate are copied as they are,
        /// with no parsing or conversion.
        /// </summary>
        public MeetingRoomItem(MeetingRoomInfo info)
        {
            MeetingRoomId = info.id;
            Name = info.name;
            Scale = info.scale;
            Type = info.type;
            LossDate = info.lossDate;
        }

        public string MeetingRoomId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 会议室规模(人数)
        /// </summary>
        public string Scale { get; set; }
        /// <summary>
        /// "0"试用 "1"已购买
        /// </summary>
        public string Type { get; set; }
        public string LossDate { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
