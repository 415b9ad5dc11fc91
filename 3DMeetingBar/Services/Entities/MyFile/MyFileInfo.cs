/*
 * Describes one file entry by owner member id, file id, name, size, status, conversion flag and
 * creation date, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.MyFile
{
    public class MyFileInfo
    {
        public string memberId { get; set; }
        public string fileId { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string status { get; set; }
        public string isConverted { get; set; }
        public string createDate { get; set; }
    }
}
