/*
 * Holds a scene id, a meeting id and seats text; the empty constructor leaves all three null.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingRoomScenceSeatUpdateRequest
    {
        public MeetingRoomScenceSeatUpdateRequest() { }
        public string sceneId { get; set; }
        public string meetingId { get; set; }
        public string seats { get; set; }
    }
}
