/*
 * Holds a list of meeting ids to fetch details for.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingDetailListRequest
    {
        public List<string> meetingIds { get; set; }
    }
}
