/*
 * Holds an internal registration payload of area code, mobile, code, password and platform code
 * strings.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    class RegisterRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string code { get; set; }
        public string password { get; set; }
        public string platformCode { get; set; }
    }
}
