/*
 * Holds a login payload keyed by unionId, with device details, platform and version ids, bucket,
 * timestamp and signature, plus a display name and head image; unlike LoginRequest, it holds no
 * password.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class WeChatLoginRequest
    {
        public string unionId { get; set; }
        public string bucket { get; set; }
        public string timestamp { get; set; }
        public string device { get; set; }
        public string deviceId { get; set; }
        public string deviceType { get; set; }
        public string platformCode { get; set; }
        public string versionId { get; set; }
        public string signature { get; set; }
        public string name { get; set; }
        public string headImg { get; set; }
    }
}
