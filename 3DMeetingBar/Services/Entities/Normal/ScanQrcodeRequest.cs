/*
 * Holds a session id with device and version details, plus bucket, timestamp and signature
 * strings; it carries no credentials.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class ScanQrcodeRequest
    {
        public string bucket { get; set; }
        public string timestamp { get; set; }
        public string sessionId { get; set; }
        public string device { get; set; }
        public string deviceId { get; set; }
        public string versionId { get; set; }
        public string signature { get; set; }
    }
}
