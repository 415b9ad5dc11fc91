/*
 * Pairs an area code with a mobile number, both kept as strings.
 */
namespace _3DMeetingBar.Services.Entities.Common
{
    public class MobileRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
    }
}
