/*
 * Holds per-member version numbers for groups, friends and attachments, each kept as a string.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class GlobalVersionInfo
    {
        public string memberId { get; set; }
        public string groupVersionNo { get; set; }
        public string friendVersionNo { get; set; }
        public string attachmentVersionNo { get; set; }
    }
}
