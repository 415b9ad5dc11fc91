/*
 * Carries the area code, mobile number, SMS code and the password to set, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class ForgetPasswordRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string smsCode { get; set; }

        public string password { get; set; }
    }
}
