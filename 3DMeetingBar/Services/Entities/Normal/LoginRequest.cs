/*
 * Holds a login payload: credentials, device details, version, and a signature alongside bucket
 * and timestamp, all as strings; the class has no access modifier, so it is internal to its
 * assembly.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    class LoginRequest
    {
        public string bucket { get; set; }
        public string timestamp { get; set; }
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string password { get; set; }
        public string device { get; set; }
        public string deviceId { get; set; }
        public string deviceType { get; set; }
        public string versionId { get; set; }
        public string signature { get; set; }
    }
}
