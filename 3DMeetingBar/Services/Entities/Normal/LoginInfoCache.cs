/*
 * A serializable snapshot of the login phone number, password, save and auto-login choices, and
 * the time it was saved, stored as public fields.
 */
using System;

namespace _3DMeetingBar.Services.Entities.Normal
{
    [Serializable()]
    public class LoginInfoCache
    {

        public string AreaCode;
        public string PhoneNo;
        public string Password;
        public Boolean IsSavePassword;
        public Boolean IsAutoLogin;

        public DateTime SaveTime;
    }
}
