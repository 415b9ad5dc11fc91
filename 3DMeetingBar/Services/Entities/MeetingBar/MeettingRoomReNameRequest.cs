/*
 * Holds an id and a name, both as strings, for renaming.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeettingRoomReNameRequest
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
