/*
 * Holds one meeting id with its version number, both as strings.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingListInfo
    {
        public string id  { get; set; }
        public string versionNo { get; set; }
    }
}
