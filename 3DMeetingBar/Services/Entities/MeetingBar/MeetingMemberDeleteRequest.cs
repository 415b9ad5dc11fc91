/*
 * Pairs one meeting id with a single member id.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingMemberDeleteRequest
    {
        public string meetingId { get; set; }
        public string memberId { get; set; }
    }
}
