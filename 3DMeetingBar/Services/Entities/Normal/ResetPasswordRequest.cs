/*
 * Holds the area code, mobile, SMS code and new password, all as strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class ResetPasswordRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string smsCode { get; set; }
        public string newPassword { get; set; }
    }
}
