/*
 * Pairs one member id with one seat number, with the seat number kept as a string.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    /// <summary>
    /// 下发座位的 人和座呢
    /// </summary>
    public class SelectSeatBean
    {


        public string memberId { get; set; }
        public string seatNum { get; set; }

    }
}
