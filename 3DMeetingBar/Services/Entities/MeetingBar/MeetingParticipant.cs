/*
 * Describes one meeting participant by meeting id, member id, real name and head image text.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingParticipant
    {
        public string meetingId { get; set; }
        public string memberId { get; set; }
        public string memberRealName { get; set; }
        public string memberHeadImg { get; set; }
    }
}
