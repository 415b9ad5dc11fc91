/*
 * Drives the files, profile, mobile, password, settings, licence and download-page view models
 * against the test Server and a fresh local database, and checks both what the view model shows
 * and what the server reports afterwards. The constructor makes sure the server is running before
 * each test. SignedInWithDb creates and signs in a new account and loads its settings, and
 * Uploaded sends a temp file and waits on IsUploading, since the upload finishes after UploadFile
 * returns. Most view model calls return null on success and the user-facing text on failure, and
 * these tests compare exactly that; WaitFor polls for results that arrive later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MyFile;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.UserControls.Models.File;
using _3DMeetingBar.UI.UserControls.ViewModels.File;
using _3DMeetingBar.UI.UserControls.ViewModels.Setting;
using _3DMeetingBar.UI.Windows.ViewModels.Mine;
using _3DMeetingBar.Utilities;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// Files, profile and settings jobs through their view models, as FileUc, PersonInfoWindow and the Setting views call them.
    /// ImageWindowVm.CutImage (crop) is not here: System.Drawing.Common throws PlatformNotSupportedException off Windows.
    /// </summary>
    [Collection("local")]
    public class FilesSettingsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Server.Ensure runs before every test.
        /// </summary>
        public FilesSettingsTests()
        {
            Server.Ensure();
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, then asserts once more, so a timeout
        /// fails the test instead of passing.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        /// <summary>A signed-in account with its settings and versions loaded as MainWindow does after sign-in.</summary>
        private static string SignedInWithDb()
        {
            // The local database is opened for a new number before signing in, so cached rows
            // start empty.
            LocalDb.Fresh(Server.NewMobile());
            string mobile = Server.SignedIn();
            // Versions start from an empty record; after this the first GetVersion call in the
            // upload test reports a change.
            ServicesManagers.versionInfo = new GlobalVersionInfo();
            SettingHelper.Instance.GetSettingInfo(mobile);
            return mobile;
        }

        private static FileItem Uploaded(FileUcVm vm, List<string> messages, string name, int size)
        {
            // The new number in the file name keeps temp files of different tests apart.
            string path = Path.Combine(Path.GetTempPath(), Server.NewMobile() + "-" + name);
            // The content is the bytes 0, 1, 2 … wrapping every 256, so the size is exact and the
            // content is not all zero.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            // A null return means the upload was accepted; errors would come back as text.
            Assert.Null(vm.UploadFile(path));
            Assert.True(vm.IsUploading);
            WaitFor(() => !vm.IsUploading);
            Assert.Empty(messages);
            // The uploaded file is found in the list by the name it had on disk.
            return vm.FileListSource.Single(f => f.FileName == Path.GetFileName(path));
        }

        [Fact]
        public void UploadedFileIsListedAndTheServerListSyncsTheLocalOne()
        {
            SignedInWithDb();
            var vm = new FileUcVm();
            var messages = new List<string>();
            vm.MessageEvent += messages.Add;
            // Clearing ServerUrl shows that the upload works out the address without it.
            BaseFunc.ServerUrl = null; // as after a start offline: the upload reads the address itself
            FileItem item = Uploaded(vm, messages, "plan.txt", 10);
            Assert.Equal(1, vm.FileCount);

            // FileUc.Init(true): a changed attachment version reads the server list
            Assert.True(vm.GetVersion());
            Assert.Null(vm.GetFileList());
            // The sync counts as done once GetVersion reports no change, meaning the new version
            // has been stored.
            WaitFor(() => !vm.GetVersion());
            // The list from the server replaces the local one and holds only the uploaded file.
            Assert.Equal(item.FileId, vm.FileListSource.Single().FileId);
            Assert.Empty(messages);
        }

        /// <summary>
        /// Renames and deletes a file, checking the item, the local list and the server, then
        /// repeats each call on the deleted file to check the error text.
        /// </summary>
        [Fact]
        public void RenameAndDeleteReachServerAndLocalListAndAFailedCallGivesItsText()
        {
            SignedInWithDb();
            var vm = new FileUcVm();
            var messages = new List<string>();
            vm.MessageEvent += messages.Add;
            FileItem item = Uploaded(vm, messages, "a.txt", 10);

            // The rename updates the item in place, is stored locally for LoadLocalList, and
            // reaches the server's file detail.
            Assert.Null(vm.RenameFile(item, "minutes.txt"));
            Assert.Equal("minutes.txt", item.FileName);
            vm.LoadLocalList();
            Assert.Equal("minutes.txt", vm.FileListSource.Single().FileName);
            Assert.Equal("minutes.txt", MyFileFunc.Instance.GetFileDetail(item.FileId).Body.fileName);

            item = vm.FileListSource.Single();
            // The delete takes the item out of FileListSource, sets FileCount to 0 and leaves
            // nothing to reload.
            Assert.Null(vm.DeleteFile(item));
            Assert.Empty(vm.FileListSource);
            Assert.Equal(0, vm.FileCount);
            vm.LoadLocalList();
            Assert.Empty(vm.FileListSource);

            // the file is gone on the server: each call gives the server's text to the user
            Assert.Equal("未找到文件!", vm.DeleteFile(item));
            Assert.Equal("未找到文件!", vm.RenameFile(item, "b.txt"));
            Assert.Equal("未找到文件!", vm.DownloadFile(item));
            Assert.False(item.IsDownloading);
        }

        /// <summary>
        /// Downloads a 350000-byte file over an existing longer file and checks the progress
        /// sequence and the stored state.
        /// </summary>
        [Fact]
        public void DownloadReportsRisingProgressThenCompletesOnceAndIsSaved()
        {
            SignedInWithDb();
            var vm = new FileUcVm();
            var messages = new List<string>();
            vm.MessageEvent += messages.Add;
            FileItem item = Uploaded(vm, messages, "big.bin", 350000);
            var progress = new List<double>();
            // PropertyChanged can fire from the download thread while the test reads, so both
            // sides take the lock on progress.
            item.PropertyChanged += (s, e) => { if (e.PropertyName == "Progress") lock (progress) progress.Add(item.Progress); };
            // a longer older file of that name is replaced
            string saved = Path.Combine(ServicesManagers.settingInfo.SavePath, item.FileName);
            Directory.CreateDirectory(ServicesManagers.settingInfo.SavePath);
            // The old 400000-byte file is longer than the download, so a final length of 350000
            // shows it was replaced, not written over in part.
            File.WriteAllBytes(saved, new byte[400000]);

            Assert.Null(vm.DownloadFile(item));
            WaitFor(() => item.IsDownLoad);
            Assert.Equal(saved, item.SaveWay);
            Assert.Equal(350000, new FileInfo(saved).Length);
            Assert.False(item.IsDownloading);
            lock (progress)
            {
                // Progress starts at 0, has at least two steps between 0 and 100, never goes down
                // (the sorted list equals the raw one) and ends at exactly 100.
                Assert.Equal(0, progress.First());
                Assert.True(progress.Count(p => p > 0 && p < 100) >= 2);
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(100, progress.Last());
            }

            // After a reload the downloaded flag and path still come from the local database.
            vm.LoadLocalList();
            var local = vm.FileListSource.Single();
            Assert.True(local.IsDownLoad);
            Assert.Equal(saved, local.SaveWay);
        }

        /// <summary>
        /// Feeds the upload callback a server error and then no reply at all, as if an upload were
        /// in progress.
        /// </summary>
        [Fact]
        public void UploadReplyErrorsReachTheUserAndListNothing()
        {
            SignedInWithDb();
            var vm = new FileUcVm();
            var messages = new List<string>();
            vm.MessageEvent += messages.Add;
            // Set by hand to stand for an upload in progress, so the test can show that the
            // callback clears it.
            vm.IsUploading = true;

            vm.UploadCallBack(new RestRequest<List<UploadInfo>> { Head = new RestRequestHead { Code = 410000, Msg = "x" } });
            vm.UploadCallBack(null);
            // Code 410000 gives the upload error text regardless of Msg, and a null reply gives
            // the lost-connection text.
            Assert.Equal(new[] { "附件上传异常!", "与服务器失去连接。" }, messages);
            Assert.False(vm.IsUploading);
            Assert.Empty(vm.FileListSource);
        }

        /// <summary>
        /// Updates name, position and head image through the profile view model, checks them in a
        /// second instance read from the server, then fetches the member key.
        /// </summary>
        [Fact]
        public void ProfileNamePositionHeadImageAnd3dKey()
        {
            string mobile = SignedInWithDb();
            var vm = new PersonInfoWindowVm();
            vm.GetUserInfoById();
            Assert.Equal(mobile, vm.Mobile);
            Assert.Equal("86", vm.AreaCode);

            // Each update passes null for fields it leaves alone; the name set first survives the
            // position update, as the second instance shows.
            Assert.Null(vm.UpdateUserInfo("张三", null, null));
            Assert.Null(vm.UpdateUserInfo(null, "经理", null));
            Assert.Equal("张三", ServicesManagers.UserDetail.realName);
            string head = Path.Combine(Path.GetTempPath(), mobile + ".png");
            // The eight bytes are the PNG file signature, enough for the file to pass as a PNG.
            File.WriteAllBytes(head, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            string url = BaseFunc.ServerUrl;
            BaseFunc.ServerUrl = "http://127.0.0.1:9"; // no server there
            // An unreachable address makes the upload fail with the lost-connection text; the
            // address is restored before the next call.
            Assert.Equal("与服务器失去连接。", vm.UpdateHeadImg(head));
            BaseFunc.ServerUrl = url;
            Assert.Null(vm.UpdateHeadImg(head));
            Assert.Equal(head, vm.HeadImg);

            var shown = new PersonInfoWindowVm();
            shown.GetUserInfoById();
            Assert.Equal("张三", shown.Name);
            Assert.Equal("经理", shown.Position);
            // A freshly read profile gives the head image as a server download address instead of
            // the local path.
            Assert.StartsWith("http://127.0.0.1:5180/download/", shown.HeadImg);

            Assert.Null(vm.GetMemberKey());
            Assert.False(string.IsNullOrEmpty(ServicesManagers.memberKey));
        }

        /// <summary>
        /// Changes the account's mobile, checking the refusals before the change succeeds.
        /// </summary>
        [Fact]
        public void MobileChangesWithTheCodeSentToTheNewNumberOnly()
        {
            string old = SignedInWithDb();
            var vm = new UpdateMobileUcVm { Mobile = old };
            // The account's own number is refused as already bound, and IsGetIdCode stays true
            // after the refusal.
            Assert.Equal("手机号已被其他账号绑定", vm.GetIdCode(old, CodeType.CHANGE_MOBILE));
            Assert.True(vm.IsGetIdCode);

            string next = Server.NewMobile();
            // A code sent to a new number starts the 60-second countdown, records that number in
            // SendCodeMobile and sets IsGetIdCode to false.
            Assert.Null(vm.GetIdCode(next, CodeType.CHANGE_MOBILE));
            Assert.Equal(next, vm.SendCodeMobile);
            Assert.Equal(60, vm.SendIdCodeTime);
            Assert.False(vm.IsGetIdCode);
            string code = Server.SentCode(next, CodeType.CHANGE_MOBILE);
            // A code for a different number is refused, even though the code itself is valid.
            Assert.Equal("请先获取该手机号的验证码", vm.UpdataMobile(Server.NewMobile(), code));
            // Picks whichever of the two values differs from the sent code, so the code is sure to
            // be wrong.
            Assert.Equal("验证码错误", vm.UpdataMobile(next, code == "000000" ? "111111" : "000000"));
            code = Server.Code(next, CodeType.CHANGE_MOBILE);
            Assert.Null(vm.UpdataMobile(next, code));
            // Both the server's profile and a sign-in now use the new number with the unchanged
            // password abc12345.
            Assert.Equal(next, NornalFunc.Instance.GetUserDetail("").Body.mobile);
            Assert.Equal(200, NornalFunc.Instance.Login("86", next, "abc12345").Head.Code);
        }

        /// <summary>
        /// Changes the password with the old one, then sets it again through a code sent by text
        /// message.
        /// </summary>
        [Fact]
        public void PasswordIsChangedWithTheOldOneAndSetWithACode()
        {
            string mobile = SignedInWithDb();
            var reset = new ResetPasswordUcVm();
            // A wrong old password is refused; abc12345 is the password the account signed in
            // with.
            Assert.Equal("旧密码错误!", reset.UpdatePassword("new12345", "wrong123"));
            Assert.Null(reset.UpdatePassword("new12345", "abc12345"));
            Assert.Equal(200, NornalFunc.Instance.Login("86", mobile, "new12345").Head.Code);

            var set = new SetPasswordUcVm { CurrentAreaCode = "86", Mobile = mobile };
            Assert.Null(set.GetIdCode("86", mobile, CodeType.UPDATA_PASSWORD_WX));
            Assert.Equal(60, set.SendIdCodeTime);
            Assert.False(set.IsGetIdCode);
            // The code sent to this number lets the password be set without the old one.
            Assert.Null(set.SetPassword(Server.SentCode(mobile, CodeType.UPDATA_PASSWORD_WX), "set12345"));
            Assert.Equal(200, NornalFunc.Instance.Login("86", mobile, "set12345").Head.Code);
            // An unregistered number gets no code, only the refusal text.
            Assert.Equal("手机号尚未注册，请重新输入!", set.GetIdCode("86", Server.NewMobile(), CodeType.UPDATA_PASSWORD_WX));
        }

        /// <summary>
        /// Checks the input rules applied by the views, each case one step inside and one step
        /// outside a limit.
        /// </summary>
        [Fact]
        public void PasswordAndMobileChecksTheViewsApply()
        {
            // Passwords pass from 6 to 20 letters and digits; 5 or 21 characters, a space, an
            // underscore or Chinese characters fail.
            Assert.True(StringUtility.CheckPassword("abc123"));
            Assert.True(StringUtility.CheckPassword("Ab345678901234567890"));
            Assert.False(StringUtility.CheckPassword("abc12"));
            Assert.False(StringUtility.CheckPassword("Ab3456789012345678901"));
            Assert.False(StringUtility.CheckPassword("abc 123"));
            Assert.False(StringUtility.CheckPassword("abc_123"));
            Assert.False(StringUtility.CheckPassword("密码abc123"));

            // Mainland numbers pass with 11 digits starting 13; a 12 prefix, 10 digits and 12
            // digits fail.
            Assert.True(StringUtility.CheckMobile("13912345678"));
            Assert.False(StringUtility.CheckMobile("12912345678"));
            Assert.False(StringUtility.CheckMobile("1391234567"));
            Assert.False(StringUtility.CheckMobile("139123456789"));
            // The region checks accept 8 digits starting 5 and 6 respectively, and reject the
            // leading digits shown.
            Assert.True(StringUtility.isHKPhoneLegal("51234567"));
            Assert.False(StringUtility.isHKPhoneLegal("41234567"));
            Assert.True(StringUtility.isAMPhoneLegal("61234567"));
            Assert.False(StringUtility.isAMPhoneLegal("51234567"));
            // The last check accepts 09 with 10 digits or 9 with 9 digits, and rejects a leading
            // 08.
            Assert.True(StringUtility.isTWPhoneLegal("0912345678"));
            Assert.True(StringUtility.isTWPhoneLegal("912345678"));
            Assert.False(StringUtility.isTWPhoneLegal("0812345678"));
        }

        /// <summary>
        /// Saves settings under one account, checks that another account gets the defaults, then
        /// reads the saved settings back under the first.
        /// </summary>
        [Fact]
        public void EachSettingIsSavedAndShownAgainPerAccount()
        {
            string a = Server.NewMobile(), b = Server.NewMobile();
            LocalDb.Fresh(a);
            // A new account has no stored settings, so null is returned and Init shows the
            // defaults, all true.
            Assert.Null(SettingHelper.Instance.GetSettingInfo(a));
            var vm = new SystemSettingUcVm();
            Assert.True(vm.Init());
            Assert.True(vm.Sound && vm.Notice && vm.AutoUpdate && vm.AutoStart && vm.CloseOrHide);

            // as the SystemSettingUc handlers do: change settingInfo, save it whole
            var s = ServicesManagers.settingInfo;
            s.Sound = false; s.Notice = false; s.AutoUpdate = false; s.AutoStart = false; s.CloseOrHide = false;
            s.SavePath = @"D:\Files\";
            // The settings object is changed and saved as a whole, as the view handlers do.
            Assert.True(SettingHelper.Instance.ModifySettingInfo(s));

            LocalDb.Fresh(b);
            SettingHelper.Instance.GetSettingInfo(b);
            vm.Init();
            // The second account still has the defaults; HideToTray is false while CloseOrHide is
            // true.
            Assert.True(vm.Sound && vm.Notice && !vm.HideToTray);

            LocalDb.Fresh(a);
            SettingHelper.Instance.GetSettingInfo(a);
            vm = new SystemSettingUcVm();
            vm.Init();
            Assert.Equal(@"D:\Files\", vm.FileLocation);
            // A new view model for the first account shows the saved path and all the switches
            // off, with HideToTray true, the opposite of CloseOrHide in both accounts here.
            Assert.False(vm.Sound || vm.Notice || vm.AutoUpdate || vm.AutoStart || vm.CloseOrHide);
            Assert.True(vm.HideToTray);
        }

        /// <summary>
        /// Tries a 32-character key for activation, for a new room and for a renewal, and checks
        /// that nothing changes.
        /// </summary>
        [Fact]
        public void EveryLicenceKeyIsRefusedWithTheTextShownToTheUser()
        {
            SignedInWithDb();
            var vm = new ExchangeUcVm();
            vm.GetMeetingRoom();
            Assert.Equal(2, vm.MeetingRoomSource.Count);
            string key = new string('A', 32);
            const string refused = "激活码无效，请使用有效的激活码!";

            // All three calls give the same refusal text.
            Assert.Equal(refused, vm.ActivateRoom("测试公司", "会议室一", key));
            Assert.Equal(refused, vm.AddRoom("any", "会议室二", key));
            Assert.Equal(refused, vm.RenewRoom(vm.MeetingRoomSource[1].MeetingRoomId, key));
            vm.GetMeetingRoom();
            Assert.Equal(2, vm.MeetingRoomSource.Count);
            // The room count is still 2 and no company is set on the profile, so the refused
            // activation left nothing behind.
            Assert.True(string.IsNullOrEmpty(NornalFunc.Instance.GetUserDetail("").Body.companyGroupId));
        }

        [Fact]
        public void DownloadPageShowsTheLinkAndItsQrCode()
        {
            SignedInWithDb();
            var vm = new DownLoadUcVm();
            Assert.Null(vm.GetMeetingLink());
            Assert.Equal("http://127.0.0.1:5180/h5/", vm.MeetingLink);
            // The QR code comes back as image bytes beginning with the first four bytes of the PNG
            // signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, vm.QrCodeImage.Take(4));
        }
    }
}
