/*
 * Drives the client's sign-in and account view models against the server reached through Server,
 * checking what each call returns and what it leaves in the ServicesManagers globals. The
 * constructor gives every test a fresh local database and no saved login cache, and each test
 * makes its own accounts through Server. AfterSignIn replays the steps the main window runs after
 * a sign-in. Reload waits for the file list that loads in the background. Order matters
 * throughout: a login comes before AfterSignIn, and each Server.SentCode follows the GetIdCode
 * that asked for that code.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.UserControls.ViewModels.File;
using _3DMeetingBar.UI.UserControls.ViewModels.Nornal;
using _3DMeetingBar.UI.Windows.ViewModels;
using _3DMeetingBar.UI.Windows.ViewModels.Nornal;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// Sign-in and the account, through LoginUcVm, MainWindowVm and CloseTypeWindowVm as LoginUc, BindPhoneWindow,
    /// MainWindow and CloseTypeWindow call them.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The shared password; the logins that follow show that Server.SignedIn(Pwd) yields an
        /// account accepting it.
        /// </summary>
        private const string Pwd = "abc12345";

        /// <summary>
        /// Runs before each test: deleting LoginUcVm.CacheFile removes any saved login, so a new
        /// LoginUcVm starts from defaults and not from an earlier test's cache.
        /// </summary>
        public AccountTests()
        {
            Server.Ensure();
            LocalDb.Fresh("13800000000");
            File.Delete(LoginUcVm.CacheFile);
        }

        /// <summary>What LoginUc_LoadSuccessEvent does with the main window's VM after a sign-in.</summary>
        private static void AfterSignIn(MainWindowVm main)
        {
            main.GetUserInfoById();
            main.GetCompany();
            // Reads the settings under ServicesManagers.loginInfo.mobile, so a sign-in must have
            // happened first or the dereference throws.
            SettingHelper.Instance.GetSettingInfo(ServicesManagers.loginInfo.mobile);
        }

        /// <summary>FileUc.Init(true): the list is read again when the server's version differs; waits for the reply.</summary>
        private static void Reload(FileUcVm files)
        {
            // The old list is held by reference, so the wait below ends only when a new list
            // object is installed; refilling the same list in place would not count.
            var before = files.FileListSource;
            // GetVersion must report that the server's file version differs, or there is nothing
            // to reload and the test fails here.
            Assert.True(files.GetVersion());
            // Null means no error text; the new list arrives later, which is why the loop polls.
            Assert.Null(files.GetFileList());
            // At most 100 polls with 50 ms sleeps, about 5 s, after which NotSame fails if the
            // list was never replaced.
            for (int i = 0; i < 100 && files.FileListSource == before; i++)
                Thread.Sleep(50);
            Assert.NotSame(before, files.FileListSource);
        }

        [Fact]
        public void SignsInAndAutomaticallyAtTheNextStart()
        {
            string mobile = Server.SignedIn(Pwd);
            // Cleared so that the next assertions prove this Login sets loginInfo.
            ServicesManagers.loginInfo = null;
            // Asking for auto sign-in here is what makes the LoginUcVm built later start with
            // IsAutoLogin true.
            var login = new LoginUcVm { IsAutoLogin = true };
            Assert.Null(login.Login(mobile, Pwd));
            Assert.Equal(mobile, ServicesManagers.loginInfo.mobile);
            Assert.True(ServicesManagers.IsPasswordLogin);

            var main = new MainWindowVm();
            AfterSignIn(main);
            Assert.Equal(mobile, ServicesManagers.UserDetail.mobile);
            Assert.Equal(ServicesManagers.UserDetail.realName, main.Name);
            Assert.Equal(mobile, ServicesManagers.settingInfo.Mobile);
            Assert.False(ServicesManagers.IsHaveComGroup);
            // Null means GetMemberKey succeeded; the key is then found in
            // ServicesManagers.memberKey.
            Assert.Null(main.GetMemberKey());
            Assert.False(string.IsNullOrEmpty(ServicesManagers.memberKey));
            // Two calls with nothing changed between them: the first reports a new image version,
            // the second reports none.
            Assert.True(main.Get3DIMGVersion());
            Assert.False(main.Get3DIMGVersion());

            // the next start: LoginUc(true) on Loaded
            ServicesManagers.loginInfo = null;
            var next = new LoginUcVm();
            Assert.True(next.IsAutoLogin);
            // Signs in from the cached mobile and password; null is success.
            Assert.Null(next.AutoLogin());
            Assert.Equal(mobile, ServicesManagers.loginInfo.mobile);
        }

        [Fact]
        public void RegistersWithAVerificationCodeAndSignsIn()
        {
            string mobile = Server.NewMobile();
            var login = new LoginUcVm();
            Assert.Null(login.GetIdCode(mobile, CodeType.REGISTER));
            string code = Server.SentCode(mobile, CodeType.REGISTER);
            // The wrong code only has to differ from the sent one: if the server sent 000000 the
            // test tries 111111, otherwise 000000. The correct code still works on the next line.
            Assert.Equal("验证码错误", login.Register(mobile, code == "000000" ? "111111" : "000000", Pwd));
            Assert.Null(login.Register(mobile, code, Pwd));
            Assert.Null(login.Login(mobile, Pwd));
            Assert.Equal(mobile, ServicesManagers.loginInfo.mobile);
        }

        [Fact]
        public void ResetsAForgottenPasswordWithAVerificationCode()
        {
            string mobile = Server.SignedIn("old12345");
            var login = new LoginUcVm();
            Assert.Null(login.GetIdCode(mobile, CodeType.FORGET_PASSWORD_API));
            Assert.Null(login.ForgetPassword(mobile, Server.SentCode(mobile, CodeType.FORGET_PASSWORD_API), "new12345"));
            // After the reset, the old password is refused with the wrong-password text.
            Assert.Equal("密码错误!", login.Login(mobile, "old12345"));
            Assert.Null(login.Login(mobile, "new12345"));
        }

        [Fact]
        public void BindsAMobileToAWeChatAccountWithTheAreaCodePicked()
        {
            string mobile = Server.SignedIn(Pwd);
            string unionId = "wx-" + mobile;
            // The signed-in state after a WeChat sign-in, reduced to the profile's unionId that
            // the bind uses.
            ServicesManagers.UserDetail = new PersonDetail { unionId = unionId }; // signed in with WeChat

            var bind = new LoginUcVm(); // BindPhoneWindow's constructor
            bind.GetAreaCodeList();
            // Searching by region name narrows the area-code list to a single entry, code 852.
            bind.SearchPeople("香港");
            Assert.Equal("852", Assert.Single(bind.SearchListSource).code);
            // Set back to 86 before asking for the code: Store keys codes by area and mobile, so
            // the request and the bind must use the same area.
            bind.CurrentAreaCode = "86";
            Assert.Null(bind.GetIdCode(mobile, CodeType.BINDING_MOBILE));
            Assert.Null(bind.WeChatBindingMobile(mobile, Server.SentCode(mobile, CodeType.BINDING_MOBILE)));

            // Signing in with the same unionId now returns the bound mobile, which shows the
            // binding took hold on the server.
            var wx = NornalFunc.Instance.WeChatLogin(unionId, "wx", "");
            Assert.Equal(200, wx.Head.Code);
            Assert.Equal(mobile, wx.Body.mobile);
        }

        [Fact]
        public void NewWeChatUserSignsInWithoutAMobileAndBindsOne()
        {
            Server.Ensure();
            // Null is success; bindMobile "0" and IsPasswordLogin false then show a WeChat sign-in
            // that has no mobile yet.
            Assert.Null(new LoginUcVm().WeChatLogin());
            Assert.False(ServicesManagers.IsPasswordLogin);
            Assert.Equal("0", ServicesManagers.loginInfo.bindMobile);
            new MainWindowVm().GetUserInfoById(); // after sign-in: the profile carries the unionId

            string mobile = Server.NewMobile();
            var bind = new LoginUcVm();
            Assert.Null(bind.GetIdCode(mobile, CodeType.BINDING_MOBILE));
            Assert.Null(bind.WeChatBindingMobile(mobile, Server.SentCode(mobile, CodeType.BINDING_MOBILE)));

            // BindPhoneWindow keeps the token it holds: the next call is made with it
            var me = NornalFunc.Instance.GetUserDetail("");
            Assert.Equal(200, me.Head.Code);
            Assert.Equal(mobile, me.Body.mobile);
        }

        [Fact]
        public void SignsInByAQrCodeThatTheAccountConfirms()
        {
            string mobile = Server.SignedIn(Pwd);
            // Cleared so that only LoginByQrCode can set it; it must stay null while the code is
            // unconfirmed.
            ServicesManagers.loginInfo = null;
            var login = new LoginUcVm(); // QrCodeButton_OnClick, then QrCodeTimer_Tick
            Assert.Null(login.GetLoginQrCode());
            Assert.NotNull(login.QrCodeImage);
            Assert.False(login.IsQrCodeScanned());
            Assert.Null(ServicesManagers.loginInfo);

            // the phone app, signed in as that account, confirms at the address the QR code shows
            using (var http = new HttpClient())
                http.PostAsync(login.QrCodeText + "?mobile=" + mobile + "&password=" + Pwd, null).Wait();
            // The POST to QrCodeText with the account's mobile and password confirmed the session,
            // so this poll sees it.
            Assert.True(login.IsQrCodeScanned());
            // LoginByQrCode signs in as the confirming account, and IsPasswordLogin stays false on
            // this route.
            Assert.Null(login.LoginByQrCode());
            Assert.Equal(mobile, ServicesManagers.loginInfo.mobile);
            Assert.False(ServicesManagers.IsPasswordLogin);
        }

        [Fact]
        public void SignInOfASecondAccountAfterLogOutLeavesNothingOfTheFirst()
        {
            string first = Server.SignedIn(Pwd), second = Server.SignedIn(Pwd);
            // One MainWindowVm serves both accounts, like the main window, so any field kept from
            // the first account would show up later.
            var main = new MainWindowVm();
            Assert.Null(new LoginUcVm().Login(first, Pwd));
            Assert.Equal(200, GroupFunc.Instance.CreateCompany("first").Head.Code);
            // The file name carries the first account's mobile, so the second account's list can
            // be searched for it.
            string path = Path.Combine(Path.GetTempPath(), "first-" + first + ".txt");
            File.WriteAllText(path, "first");
            Assert.Equal(200, MyFileFunc.Instance.UploadFile(path).Head.Code);
            AfterSignIn(main);
            Assert.True(ServicesManagers.IsHaveComGroup);
            Assert.False(string.IsNullOrEmpty(main.CompanyId));
            Assert.Null(main.GetMemberKey());
            var files = new FileUcVm(); // FileUc.Instance keeps one for the program's life
            Reload(files);
            Assert.Contains(files.FileListSource, f => f.FileName == Path.GetFileName(path));

            // LogoutButton_OnClick: the server forgets the token
            Assert.Null(main.Logout());
            // After logout the old token is refused: this call returns 200004 instead of 200.
            Assert.Equal(200004, NornalFunc.Instance.GetGlobalVersion().Head.Code);

            Assert.Null(new LoginUcVm().Login(second, Pwd));
            Assert.Equal(second, ServicesManagers.loginInfo.mobile);
            // The first account's profile, member key and settings are already gone after the
            // second Login, before AfterSignIn fills them again.
            Assert.Null(ServicesManagers.UserDetail);
            Assert.Null(ServicesManagers.memberKey);
            Assert.Null(ServicesManagers.settingInfo);
            AfterSignIn(main);
            Assert.Equal(second, ServicesManagers.UserDetail.mobile);
            Assert.Equal(second, ServicesManagers.settingInfo.Mobile);
            Assert.False(ServicesManagers.IsHaveComGroup);
            Assert.True(string.IsNullOrEmpty(main.CompanyId));
            Reload(files);
            // The reused FileUcVm no longer lists the first account's upload.
            Assert.DoesNotContain(files.FileListSource, f => f.FileName == Path.GetFileName(path));
        }

        [Fact]
        public void CloseChoiceIsSavedForTheAccountAndAskedAgainWhenNotRemembered()
        {
            string mobile = Server.NewMobile();
            LocalDb.Fresh(mobile);
            SettingHelper.Instance.GetSettingInfo(mobile);
            Assert.False(ServicesManagers.settingInfo.RememberCloseType);

            var close = new CloseTypeWindowVm { RememberType = true };
            close.SetCloseType(close.RememberType, false); // 最小化到托盘, remembered
            // Reading back shows the choice was stored: remembered, with CloseOrHide false.
            var read = SettingHelper.Instance.GetSettingInfo(mobile);
            Assert.True(read.RememberCloseType);
            Assert.False(read.CloseOrHide);

            // False for remember clears the stored choice, so the question is asked again.
            close.SetCloseType(false, true);
            Assert.False(SettingHelper.Instance.GetSettingInfo(mobile).RememberCloseType);
        }

        [Fact]
        public void LoginCacheKeepsThePasswordOnlyWhenRememberedAndSignsInAutomaticallyOnlyWhenAsked()
        {
            string mobile = Server.SignedIn(Pwd);
            // Asking for auto sign-in turns password saving on as well.
            var login = new LoginUcVm { IsAutoLogin = true };
            Assert.True(login.IsSavePassword);
            // Turning password saving off turns auto sign-in off with it.
            login.IsSavePassword = false;
            Assert.False(login.IsAutoLogin);
            Assert.Null(login.Login(mobile, Pwd));
            var next = new LoginUcVm();
            Assert.Equal(mobile, next.Cache.PhoneNo);
            Assert.Null(next.CachePassword);
            // The cache holds the mobile without a password, so AutoLogin returns the
            // enter-password prompt instead of signing in.
            Assert.Equal("请输入密码", next.AutoLogin());

            next.IsSavePassword = true;
            Assert.Null(next.Login(mobile, Pwd));
            // The password is not in the cache file as plain text, yet CachePassword gives it back
            // below.
            Assert.DoesNotContain(Pwd, File.ReadAllText(LoginUcVm.CacheFile));
            var third = new LoginUcVm();
            Assert.True(third.IsSavePassword);
            Assert.False(third.IsAutoLogin);
            Assert.Equal(Pwd, third.CachePassword);
            ServicesManagers.loginInfo = null;
            // With auto sign-in off, AutoLogin returns a text and loginInfo stays null.
            Assert.NotNull(third.AutoLogin());
            Assert.Null(ServicesManagers.loginInfo);
        }

        [Fact]
        public void VerificationCodeCountsDownOnlyAfterACodeIsSent()
        {
            string known = Server.SignedIn(Pwd);
            var login = new LoginUcVm();
            // A registered mobile is refused for registration, and IsGetIdCode stays true, so a
            // code can be asked for again.
            Assert.Equal("手机号已注册，请重新输入!", login.GetIdCode(known, CodeType.REGISTER));
            Assert.True(login.IsGetIdCode);

            Assert.Null(login.GetIdCode(Server.NewMobile(), CodeType.REGISTER));
            Assert.False(login.IsGetIdCode);
            Assert.Equal(60, login.SendIdCodeTime);
            int ticks = 0;
            // Each CountDown is one tick; 100 bounds the loop in case it never returns false. It
            // returns true 60 times, matching SendIdCodeTime, and then IsGetIdCode is true again.
            while (login.CountDown() && ticks < 100)
            {
                ticks++;
                Assert.False(login.IsGetIdCode);
            }
            Assert.Equal(60, ticks);
            Assert.True(login.IsGetIdCode);
        }

        [Fact]
        public void WrongPasswordAndUnknownAccountShowTheirTextAndKeepTheSavedSignIn()
        {
            string mobile = Server.SignedIn(Pwd);
            var login = new LoginUcVm { IsAutoLogin = true };
            Assert.Null(login.Login(mobile, Pwd));
            // Kept by reference to show that the failed logins below leave the signed-in state
            // untouched.
            var signedIn = ServicesManagers.loginInfo;

            Assert.Equal("密码错误!", login.Login(mobile, "wrong123"));
            Assert.Equal("账号不存在!", login.Login(Server.NewMobile(), Pwd));
            Assert.Same(signedIn, ServicesManagers.loginInfo);
            // The cache still holds the mobile and password of the last successful login.
            var next = new LoginUcVm();
            Assert.Equal(mobile, next.Cache.PhoneNo);
            Assert.Equal(Pwd, next.CachePassword);
        }
    }
}
