using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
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

        /// <summary>GB2312, which StringUtility.GetFirstLetter reads, is built into .NET Framework but not into .NET.</summary>
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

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
