using System.IO;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Entities.PhoneBook;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// A fresh MeetingBarData.s3db for the test run, with its tables made as the program makes them,
    /// and a signed-in owner for the rows.
    /// </summary>
    internal static class LocalDb
    {
        private static readonly object Gate = new object();
        private static bool ready;

        internal static void Fresh(string mobile)
        {
            lock (Gate)
            {
                if (!ready)
                {
                    File.Delete("MeetingBarData.s3db");
                    DataAccess.Instance.ToString();
                    ready = true;
                }
            }
            ServicesManagers.loginInfo = new LoginInfo { mobile = mobile, areaCode = "86", token = "" };
            ServicesManagers.UserDetail = new PersonDetail { id = "u-" + mobile, mobile = mobile, areaCode = "86" };
        }
    }
}
