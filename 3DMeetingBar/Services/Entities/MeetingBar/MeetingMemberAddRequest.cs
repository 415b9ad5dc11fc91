/*
 * Pairs one meeting id with a list of member ids.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingMemberAddRequest
    {
        public string meetingId { get; set; }
        public List<string> memberIds { get; set; }
    }
}
