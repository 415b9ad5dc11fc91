using System.Collections.Generic;
using System.IO;
using System.Threading;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MyFile;
using _3DMeetingBar.Services.Functions;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// BaseFunc's ways of reaching the server, through the *Func calls that use them.
    /// </summary>
    public class TransportTests
    {
        public TransportTests()
        {
            Server.Ensure();
        }

        [Fact]
        public void JsonPostSignsInAndGetWithBodyReadsTheSignedInUser()
        {
            string mobile = Server.SignedIn();

            Assert.False(string.IsNullOrEmpty(ServicesManagers.loginInfo.token));
            var detail = NornalFunc.Instance.GetUserDetail("");
            Assert.Equal(200, detail.Head.Code);
            Assert.Equal(mobile, detail.Body.mobile);
        }

        [Fact]
        public void QueryGetWithoutHeadersAndFailedReplyCodes()
        {
            var areas = NornalFunc.Instance.GetAreaCodeList();
            Assert.Contains(areas.Body, a => a.code == "86");

            string mobile = Server.SignedIn("right123");
            Assert.Equal(200007, NornalFunc.Instance.Login("86", mobile, "wrong123").Head.Code);
            Assert.Equal(210002, NornalFunc.Instance.Login("86", Server.NewMobile(), "right123").Head.Code);
            ServicesManagers.loginInfo.token = "expired";
            Assert.Equal(200004, NornalFunc.Instance.GetGlobalVersion().Head.Code);
        }

        [Fact]
        public void MultipartUploadIsListedThroughTheAsyncGetCallback()
        {
            Server.SignedIn();
            string path = Path.Combine(Path.GetTempPath(), "upload-" + Server.NewMobile() + ".txt");
            File.WriteAllText(path, "minutes");

            var uploaded = MyFileFunc.Instance.UploadFile(path);
            Assert.Equal(200, uploaded.Head.Code);
            Assert.Equal(Path.GetFileName(path), uploaded.Body[0].fileName);

            RestRequest<List<MyFileInfo>> listed = null;
            var done = new ManualResetEventSlim();
            MyFileFunc.Instance.GetMyFileList(ServicesManagers.UserDetail.id, o => { listed = (RestRequest<List<MyFileInfo>>)o; done.Set(); });
            Assert.True(done.Wait(5000));
            Assert.Contains(listed.Body, f => f.fileId == uploaded.Body[0].id);
        }
    }
}
