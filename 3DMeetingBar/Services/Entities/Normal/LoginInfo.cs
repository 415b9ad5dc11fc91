/*
 * Holds login result data: token, name, head image, mobile with area code, and the bindWx and
 * bindMobile flags, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class LoginInfo
    {
        public string token { get; set; }
        public string name { get; set; }
        public string bindWx { get; set; }
        public string headImg { get; set; }
        public string mobile { get; set; }
        public string areaCode { get; set; }
        public string bindMobile { get; set; }
    }
}
