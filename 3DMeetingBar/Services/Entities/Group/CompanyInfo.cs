/*
 * Holds a company's id, name, logo image and version number, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string logoImg { get; set; }
        public string versionNo { get; set; }
    }
}
