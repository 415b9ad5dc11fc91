/*
 * Holds a company id, a room name and a license key, identifying the company by id rather than by
 * name.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class AddMeetingRoomRequest
    {
        public string companyId { get; set; }
        public string roomName { get; set; }
        public string licenseKey { get; set; }
    }
}
