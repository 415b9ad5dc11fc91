/*
 * Holds an id, a url and a rectangular two-dimensional grid of seat strings.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingRoomSceneListRequest
    {

        public string id { get; set; }
        public string[,] seat { get; set; }

        public string url { get; set; }
    }
}
