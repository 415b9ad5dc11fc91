/*
 * Holds a meeting key and a member key as a pair of strings.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class GetMeetingKeyInfo
    {
        public string meetingKey { get; set; }
        public string memberKey { get; set; }
    }
}
