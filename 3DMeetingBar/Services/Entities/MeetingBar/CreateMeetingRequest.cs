/*
 * Collects the fields for a new meeting; the duration is an int, while the open and record flags
 * stay strings.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class CreateMeetingRequest
    {
        /// <summary>
        /// Both lists start empty, so ids can be added at once without a null check; the other
        /// fields stay null or zero.
        /// </summary>
        public CreateMeetingRequest() {
            participantIds = new List<string>();
            documentIds = new List<string>();
        }

        public string name { get; set; }
        public string roomId { get; set; }
        public string startTime { get; set; }
        public int timeLength { get; set; }
        public string isOpen { get; set; }
        public string isRecord { get; set; }
        public List<string> participantIds { get; set; }
        public List<string> documentIds { get; set; }
        public string remarks { get; set; }
        public string sceneId { get; set; }
        public string seats { get; set; }
    }
}
