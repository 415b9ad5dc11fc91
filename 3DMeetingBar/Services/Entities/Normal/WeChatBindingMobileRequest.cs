/*
 * Holds a unionId with area code, mobile, SMS code, device and platform code, all as strings, for
 * binding a mobile number.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class WeChatBindingMobileRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string unionId { get; set; }
        public string smsCode { get; set; }
        public string device { get; set; }
        public string platformCode { get; set; }
    }
}
