/*
 * Holds the area code, new mobile number and SMS code as strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class UpdataMobileRequest
    {
        public string areaCode { get; set; }
        public string newMobile { get; set; }
        public string smsCode { get; set; }

    }
}
