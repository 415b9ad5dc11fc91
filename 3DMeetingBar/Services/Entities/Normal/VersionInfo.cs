/*
 * Holds a version record for one platform: version text and code, download path, file name and
 * path, label, remarks, creation date, deletion flag, creator and updater names, and a token, all
 * as strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class VersionInfo
    {
        public string id { get; set; }
        public string platform { get; set; }
        public string version { get; set; }
        public string downloadPath { get; set; }
        public string label { get; set; }
        public string fdFileName { get; set; }
        public string fdFilePath { get; set; }
        public string versionCode { get; set; }
        public string createDate { get; set; }
        public string remarks { get; set; }
        public string delFlag { get; set; }
        public string createByName { get; set; }
        public string updateByName { get; set; }
        public string token { get; set; }
    }
}
