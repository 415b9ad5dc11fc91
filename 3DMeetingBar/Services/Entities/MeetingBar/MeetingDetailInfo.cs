/*
 * Holds a full meeting record: room details, schedule, status, participant and document lists,
 * scene and seats, the owning member id, and the version and timestamps, with nearly every value
 * stored as a string.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingDetailInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string roomId { get; set; }
        public string roomScale { get; set; }
        public string roomName { get; set; }
        public string roomType { get; set; }
        public string startTime { get; set; }
        /// <summary>
        /// The duration is text here, although CreateMeetingRequest holds it as an int, so parse it
        /// before doing arithmetic.
        /// </summary>
        public string timeLength { get; set; }
        public string isOpen { get; set; }
        public string status { get; set; }
        public string remarks { get; set; }
        public List<MeetingParticipant> participants { get; set; }
        public List<MeetingDocument> documents { get; set; }
        public string sceneId { get; set; }
        public string seats { get; set; }
        public string memberId { get; set; }
        public string versionNo { get; set; }
        public string createDate { get; set; }
        public string updateDate { get; set; }

    }
}
