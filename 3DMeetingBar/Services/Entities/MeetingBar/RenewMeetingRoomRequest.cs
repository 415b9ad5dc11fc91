/*
 * Pairs a room id with a license key string.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class RenewMeetingRoomRequest
    {
        public string roomId { get; set; }
        public string licenseKey { get; set; }
    }
}
