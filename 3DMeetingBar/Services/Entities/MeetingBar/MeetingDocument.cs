/*
 * Describes one meeting document by meeting id, file id, file name and size, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.MeetingBar
{
    public class MeetingDocument
    {
        public string meetingId { get; set; }
        public string fileId { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
    }
}
