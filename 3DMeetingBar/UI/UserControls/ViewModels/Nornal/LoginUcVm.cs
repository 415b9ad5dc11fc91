/*
 * Drives the sign-in screen. Password login, automatic login, WeChat login and QR-code login all
 * end in SetLogin, which installs the new LoginInfo and resets per-account state in
 * ServicesManagers. Only password login also writes the JSON cache file. The constructor reads
 * that file to restore the area code and both check boxes, and CachePassword decrypts the stored
 * password for AutoLogin. QR login needs GetLoginQrCode to run first, because it creates the
 * SessionId that IsQrCodeScanned and LoginByQrCode send. Registration, password reset and phone
 * binding pass the current area code to the server and return only its error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.Utilities;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Nornal
{
    /// <summary>
    /// 登录视图模型(登录/自动登录/注册/忘记密码/扫码登录/区号/绑定手机)
    /// </summary>
    public class LoginUcVm : AreaCodeVmBase
    {
        /// <summary>
        /// 登录缓存文件(JSON), 密码加密保存
        /// </summary>
        internal static string CacheFile = AppDomain.CurrentDomain.BaseDirectory + "LoginInfoCache.json";
        /// <summary>
        /// Encrypt and Decrypt both use this key and IV, so changing either makes passwords saved
        /// earlier unreadable.
        /// </summary>
        private const string CacheKey = "3DMeetingBarLoginCache24";
        private const string CacheIv = "MeetBar8";

        public LoginUcVm()
        {
            // A missing or unreadable file gives null, and the properties keep their defaults.
            Cache = ReadLoginCache();
            if (Cache != null)
            {
                if (!string.IsNullOrWhiteSpace(Cache.AreaCode))
                    CurrentAreaCode = Cache.AreaCode;
                IsSavePassword = Cache.IsSavePassword;
                // Order matters here: a cache with IsSavePassword false and IsAutoLogin true ends
                // up with both ticked, because the IsAutoLogin setter turns IsSavePassword back
                // on.
                IsAutoLogin = Cache.IsAutoLogin;
            }
        }

        #region 属性
        /// <summary>
        /// 上次登录保存的信息, 没有为 null
        /// </summary>
        internal LoginInfoCache Cache { get; private set; }

        private bool isSavePassword;
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool IsSavePassword
        {
            get { return isSavePassword; }
            set
            {
                isSavePassword = value;
                OnPropertyChanged("IsSavePassword");
                // 自动登录需要保存的密码
                if (!value && IsAutoLogin)
                    IsAutoLogin = false;
            }
        }

        private bool isAutoLogin;
        /// <summary>
        /// 自动登录
        /// </summary>
        public bool IsAutoLogin
        {
            get { return isAutoLogin; }
            set
            {
                isAutoLogin = value;
                OnPropertyChanged("IsAutoLogin");
                // Neither corrective call triggers the other setter again: setting IsSavePassword
                // to true leaves IsAutoLogin alone, and setting IsAutoLogin to false leaves
                // IsSavePassword alone.
                if (value && !IsSavePassword)
                    IsSavePassword = true;
            }
        }

        /// <summary>
        /// 二维码内容
        /// </summary>
        internal string QrCodeText { get; private set; }

        private byte[] qrCodeImage;
        /// <summary>
        /// 二维码图片(PNG)
        /// </summary>
        public byte[] QrCodeImage
        {
            get { return qrCodeImage; }
            set { qrCodeImage = value; OnPropertyChanged("QrCodeImage"); }
        }

        /// <summary>
        /// 当前二维码的会话
        /// </summary>
        internal string SessionId { get; private set; }
        #endregion

        #region 登录
        /// <summary>
        /// 密码登录, 成功后按选择保存登录缓存
        /// </summary>
        internal string Login(string mobile, string password)
        {
            var res = NornalFunc.Instance.Login(CurrentAreaCode, mobile, password);
            string error = ReplyError(res);
            if (error != null)
                return error;
            // true marks a password login; every other login path passes false.
            SetLogin(res.Body, true);
            // Saved only after a successful login, so a failed attempt leaves the previous cache
            // file and Cache as they were.
            SaveLoginCache(mobile, password);
            return null;
        }

        /// <summary>
        /// 保存的密码, 没有为 null
        /// </summary>
        internal string CachePassword
        {
            get
            {
                // Reads Cache, which SaveLoginCache replaces after each successful write, so this
                // reflects the last saved password login.
                if (Cache == null || !Cache.IsSavePassword || string.IsNullOrEmpty(Cache.Password))
                    return null;
                try
                {
                    // Any decryption failure returns null, which makes AutoLogin ask for the
                    // password instead of throwing.
                    return Cache.Password.Decrypt(CacheKey, CacheIv);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// 用保存的账号和密码自动登录
        /// </summary>
        internal string AutoLogin()
        {
            string password = CachePassword;
            // Every missing piece yields the same prompt text instead of a server call.
            if (Cache == null || !Cache.IsAutoLogin || password == null)
                return "请输入密码";
            // Going through Login means a successful auto-login rewrites the cache with the
            // current check boxes and area code.
            return Login(Cache.PhoneNo, password);
        }

        /// <summary>
        /// 登录成功: 换上新账号, 清掉上一个账号留下的信息
        /// </summary>
        private static void SetLogin(LoginInfo info, bool isPasswordLogin)
        {
            ServicesManagers.loginInfo = info;
            ServicesManagers.IsPasswordLogin = isPasswordLogin;
            ServicesManagers.UserDetail = null;
            ServicesManagers.settingInfo = null;
            // Replaced with a fresh object so the phone book's GetVersion check compares against
            // this account's state, not the friend version recorded for the previous account.
            ServicesManagers.versionInfo = new GlobalVersionInfo();
            ServicesManagers.memberKey = null;
            ServicesManagers.Logo = null;
            ServicesManagers.IsHaveComGroup = false;
            ServicesManagers.ParticipantIds = null;
            ServicesManagers.LstParticipantIds = new List<string>();
        }

        private void SaveLoginCache(string mobile, string password)
        {
            var cache = new LoginInfoCache();
            cache.AreaCode = CurrentAreaCode;
            cache.PhoneNo = mobile;
            cache.IsSavePassword = IsSavePassword;
            cache.IsAutoLogin = IsAutoLogin;
            // When the password is not saved, null is stored, so CachePassword returns null on the
            // next start.
            cache.Password = IsSavePassword ? password.Encrypt(CacheKey, CacheIv) : null;
            cache.SaveTime = DateTime.Now;
            try
            {
                // Cache is replaced only after the write succeeds, so it always matches what is on
                // disk.
                System.IO.File.WriteAllText(CacheFile, JsonConvert.SerializeObject(cache));
                Cache = cache;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static LoginInfoCache ReadLoginCache()
        {
            try
            {
                // No file is the normal first-run case and returns null without an exception.
                if (!System.IO.File.Exists(CacheFile))
                    return null;
                return JsonConvert.DeserializeObject<LoginInfoCache>(System.IO.File.ReadAllText(CacheFile));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion

        #region 微信登录
        /// <summary>
        /// 微信授权后登录; 新的微信用户之后绑定手机
        /// </summary>
        internal string WeChatLogin()
        {
            var user = WeChatAuth.WeChatAuthorizer.Authorize();
            var res = NornalFunc.Instance.WeChatLogin(user.UnionId, user.NickName, user.HeadImgUrl);
            string error = ReplyError(res);
            if (error != null)
                return error;
            SetLogin(res.Body, false);
            return null;
        }
        #endregion

        #region 扫码登录
        /// <summary>
        /// 新的二维码会话
        /// </summary>
        internal string GetLoginQrCode()
        {
            // A new 32-digit GUID for every code, so later state and login calls refer only to the
            // latest code.
            SessionId = Guid.NewGuid().ToString("N");
            var res = NornalFunc.Instance.GetLoginQrCode(SessionId);
            string error = ReplyError(res);
            if (error != null)
                return error;
            QrCodeText = res.Body;
            // The image is encoded from the text the server returned, not from SessionId.
            QrCodeImage = ImageUtility.QrCodePng(QrCodeText);
            return null;
        }

        /// <summary>
        /// 二维码已扫描
        /// </summary>
        internal bool IsQrCodeScanned()
        {
            var res = NornalFunc.Instance.GetLoginQrCodeState(SessionId);
            // Only a body of "true", in any case, counts; an error or any other body reads as not
            // yet scanned, so polling can continue.
            return ReplyError(res) == null && string.Equals(res.Body, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 扫描后登录
        /// </summary>
        internal string LoginByQrCode()
        {
            var res = NornalFunc.Instance.LoginByQrcode(SessionId);
            string error = ReplyError(res);
            if (error != null)
                return error;
            SetLogin(res.Body, false);
            return null;
        }
        #endregion

        #region 注册/忘记密码/绑定手机
        /// <summary>
        /// 获取验证码, 成功后开始60秒倒计时
        /// </summary>
        internal string GetIdCode(string mobile, string type)
        {
            // Passes the current area code on to the base class's SendIdCode.
            return SendIdCode(CurrentAreaCode, mobile, type);
        }

        internal string Register(string mobile, string code, string password)
        {
            // Registration does not sign in; only the error or null comes back.
            return ReplyError(NornalFunc.Instance.Regist(CurrentAreaCode, mobile, code, password));
        }

        internal string ForgetPassword(string mobile, string code, string password)
        {
            return ReplyError(NornalFunc.Instance.ForgetPassword(CurrentAreaCode, mobile, code, password));
        }

        /// <summary>
        /// 微信账号绑定手机
        /// </summary>
        internal string WeChatBindingMobile(string mobile, string code)
        {
            // SetLogin clears UserDetail, so this reads the detail loaded after login; when none
            // is loaded, a null unionId is sent.
            string unionId = ServicesManagers.UserDetail != null ? ServicesManagers.UserDetail.unionId : null;
            return ReplyError(NornalFunc.Instance.WeChatBindingMobile(CurrentAreaCode, mobile, code, unionId));
        }
        #endregion
    }
}
