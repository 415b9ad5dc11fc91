/*
 * Holds the company name, room name and license key strings for activating a room.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class ActivateMeetingRoomRequest
    {
        public string companyName { get; set; }
        public string roomName { get; set; }
        public string licenseKey { get; set; }
    }
}
