/*
 * Checks two ways BaseFunc reaches the server, each through a real call: a synchronous GET that
 * returns the signed-in user's detail, and an asynchronous GET whose reply reaches a callback.
 * Each test registers and signs in its own account, so the two tests share no data.
 */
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
        public void GetWithAnObjectReadsTheSignedInUser()
        {
            string mobile = Server.SignedIn();

            var detail = NornalFunc.Instance.GetUserDetail("");
            Assert.Equal(200, detail.Head.Code);
            Assert.Equal(mobile, detail.Body.mobile);
        }

        [Fact]
        public void AsyncGetHandsTheReplyToItsCallback()
        {
            Server.SignedIn();
            string path = Path.Combine(Path.GetTempPath(), "upload-" + Server.NewMobile() + ".txt");
            File.WriteAllText(path, "minutes");
            var uploaded = MyFileFunc.Instance.UploadFile(path);

            RestRequest<List<MyFileInfo>> listed = null;
            var done = new ManualResetEventSlim();
            // The callback receives the reply as an object, so it is cast back to RestRequest; Set
            // releases the wait below, which gives up after 5 seconds.
            MyFileFunc.Instance.GetMyFileList(ServicesManagers.UserDetail.id, o => { listed = (RestRequest<List<MyFileInfo>>)o; done.Set(); });
            Assert.True(done.Wait(5000));
            Assert.Contains(listed.Body, f => f.fileId == uploaded.Body[0].id);
        }
    }
}
