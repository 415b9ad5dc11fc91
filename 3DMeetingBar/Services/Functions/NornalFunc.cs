/*
 * Wraps the account and profile endpoints: password, WeChat and QR-code login, area codes, SMS
 * codes, registration, password changes, user details, image upload, 3D version and key lookups,
 * logout and version checks. Each method fills a request class or string dictionary. It hands
 * that, with an endpoint constant from ServicesManagers, to the inherited DoPostJson, DoGetJson or
 * UpdateFile helpers and returns the typed RestRequest they give back. Every password passes
 * through GetMd5HashStr before it is placed in a request. The two signed login calls also attach
 * an MD5 signature over a fixed sequence of fields.
 */
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MyFile;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Utilities;
using System;
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Functions
{
    /// <summary>
    /// 常规接口调用类(包括登录/服务端时间/强制更新/3D形象相关）
    /// </summary>
    class NornalFunc:BaseFunc
    {
        /// <summary>
        /// Backing field for the shared instance; it stays null until Instance is first read.
        /// </summary>
        private static NornalFunc m_Instance = null;
        internal static NornalFunc Instance
        {
            get
            {
                // The first read builds the instance, and every later read returns that same
                // object.
                if (m_Instance == null)
                {
                    m_Instance = new NornalFunc();
                }
                return m_Instance;
            }
        }

        #region 密码登录
        /// <summary>
        /// Password login builds the request field by field, signs it, then posts it with false as
        /// the helper's last argument. The same false is passed by the area code, registration,
        /// forgotten-password, QR and version-number calls.
        /// </summary>
        internal RestRequest<LoginInfo> Login(string areacode, string mobile, string password)
        {
            var loginRequest = new LoginRequest();
            loginRequest.bucket = "meetingbar";
            // The timestamp is set before signing and is part of the signed text, so calls made at
            // different ticks carry different signatures.
            loginRequest.timestamp = TimeUtility.ToAllTicks(DateTime.Now).ToString();    //时间戳
            loginRequest.areaCode = areacode;          //地区码
            loginRequest.mobile = mobile;              //账户/手机
            // The password is hashed here, and the signature below reads this hashed value, so the
            // typed password appears in neither the password field nor the signed text.
            loginRequest.password = password.GetMd5HashStr();          //密码MD5加密
            loginRequest.device = "windows";            //机型
            loginRequest.deviceId = "123456";  //设备型号
            loginRequest.deviceType = "pc";
            loginRequest.versionId = "2.0";             //API 接口版本控制

            // The signed text is bucket, timestamp, mobile, hashed password, device, deviceId and
            // versionId, joined with no separators in exactly this order, then a fixed string.
            // areaCode and deviceType are sent but not signed. Changing a signed field after this
            // line, or reordering the concatenation, leaves a signature that no longer matches the
            // values sent.
            string signText = (loginRequest.bucket + loginRequest.timestamp + loginRequest.mobile + loginRequest.password + loginRequest.device + loginRequest.deviceId + loginRequest.versionId + "SIGN_SALT_PLACEHOLDER");
            // The concatenated text becomes 32 lowercase hex characters through GetMd5HashStr; if
            // hashing fails there, signature is an empty string.
            loginRequest.signature = signText.GetMd5HashStr();

            return DoPostJson<LoginInfo>(ServicesManagers.LOGIN_API_V2, loginRequest, false);
        }
        #endregion

        #region 获取区域码列表
        /// <summary>
        /// 获取手机/账户前的地区码列表
        /// </summary>
        internal RestRequest<List<AreaCode>> GetAreaCodeList()
        {
            // The timestamp is sent as a query value alongside an empty token and API version
            // "1.0".
            var timestamp = TimeUtility.ToAllTicks(DateTime.Now).ToString();
            var postData = new Dictionary<string, string>();
            postData.Add("timestamp", timestamp);
            postData.Add("token", "");
            postData.Add("versionId", "1.0");
            return DoGetJson<List<AreaCode>>(ServicesManagers.LOGIN_AreaCodeList, postData, false);
        }
        #endregion

        #region 获取验证码
        /// <summary>
        /// Requests an SMS verification code. type is forwarded unchanged, and hasLogin goes into
        /// the helper's last argument, so one method serves callers needing either setting.
        /// </summary>
        internal RestRequest<Dictionary<string, string>> GetIdCode(string areaCode, string mobile, string type, bool hasLogin)
        {
            var getCodeRequest = new Dictionary<string, string>();
            // Indexer assignment rather than Add, so a key set twice would overwrite instead of
            // throwing; here each key is set once.
            getCodeRequest["areaCode"] = areaCode;
            getCodeRequest["mobile"] = mobile;
            getCodeRequest["type"] = type;
            return DoGetJson<Dictionary<string, string>>(ServicesManagers.SENDMES_API_V2, getCodeRequest, hasLogin);
        }
        
        #endregion
        
        #region 注册/忘记密码
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="currentAreaCode">地区码</param>
        /// <param name="mobile">手机号</param>
        /// <param name="code">验证码</param>
        /// <param name="pwd">密码</param>
        internal RestRequest<string> Regist(string currentAreaCode, string mobile, string code, string pwd)
        {
            // Registration sends the hashed password but the verification code as typed, with
            // platformCode fixed to "pc".
            var postData = new RegisterRequest();
            postData.areaCode = currentAreaCode;
            postData.mobile = mobile;
            postData.password = pwd.GetMd5HashStr();
            postData.code = code;
            postData.platformCode = "pc";
            return DoPostJson<string>(ServicesManagers.REGISTER_API_V2, postData, false);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="areaCode">地区码</param>
        /// <param name="mobile">手机号</param>
        /// <param name="code">验证码</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
        internal RestRequest<string> ForgetPassword(string areaCode, string mobile, string code,string password)
        {
            var postData = new ForgetPasswordRequest();
            postData.areaCode = areaCode;
            postData.mobile = mobile;
            // The verification code goes in smsCode here, unlike Regist, which uses code.
            postData.smsCode = code;
            postData.password = password.GetMd5HashStr();
            return DoPostJson<string>(ServicesManagers.FORGET_PASSWORD_API_V2, postData,false);
        }
        #endregion

        #region 重置密码
        /// <summary>
        /// Takes the same inputs as ForgetPassword. The hashed password goes into newPassword, and
        /// the post uses the helper's default last argument rather than false.
        /// </summary>
        internal RestRequest<string> ResetPassword(string areaCode, string mobile,string code, string password)
        {
            var postData = new ResetPasswordRequest();
            postData.areaCode = areaCode;
            postData.mobile = mobile;
            postData.smsCode = code;
            postData.newPassword = password.GetMd5HashStr();
            return DoPostJson<string>(ServicesManagers.RESET_PASSWORD_API_V2, postData);
        }
        #endregion

        #region 修改密码
        /// <summary>
        /// 修改密码 member/updatePassword
        /// </summary>
        internal RestRequest<Dictionary<string, object>> UpdatePassword(string pwd, string oldPwd)
        {
            // Argument order matters: the first parameter, pwd, fills newPassword, while oldPwd
            // fills password. Both are hashed, so swapping them at a call site would send the new
            // password as the old one.
            var postData = new UpdatePasswordRequest();
            postData.password = oldPwd.GetMd5HashStr();
            postData.newPassword = pwd.GetMd5HashStr();
            return DoPostJson<Dictionary<string, object>>(ServicesManagers.UPDATE_PASSWORD_API, postData);
        }

        #endregion

        #region 微信登陆
        /// <summary>
        /// WeChat login signs like Login but puts unionId in place of mobile and password, and uses
        /// API version "1.0" instead of "2.0".
        /// </summary>
        internal RestRequest<LoginInfo> WeChatLogin(string unionId, string nickname, string headimgurl)
        {
            var wxLoginRequest = new WeChatLoginRequest();
            wxLoginRequest.unionId = unionId;
            wxLoginRequest.bucket = "meetingbar";
            wxLoginRequest.timestamp = TimeUtility.ToAllTicks(DateTime.Now).ToString();    //时间戳
            wxLoginRequest.device = "windows";            //机型
            wxLoginRequest.deviceId = "123456";
            wxLoginRequest.deviceType = "pc";
            wxLoginRequest.versionId = "1.0";             //API 接口版本控制

            wxLoginRequest.name = nickname;
            wxLoginRequest.headImg = headimgurl;
            // The signed order is bucket, timestamp, unionId, device, deviceId, versionId and the
            // fixed string. name and headImg are sent but not signed, so they can change without
            // affecting the signature.
            string signText = (wxLoginRequest.bucket + wxLoginRequest.timestamp + wxLoginRequest.unionId + wxLoginRequest.device + wxLoginRequest.deviceId + wxLoginRequest.versionId + "SIGN_SALT_PLACEHOLDER");
            wxLoginRequest.signature = signText.GetMd5HashStr();

            return DoPostJson<LoginInfo>(ServicesManagers.WX_LOGIN_API, wxLoginRequest, false);
        }

        /// <summary>
        /// 微信登录绑定手机
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="mobile"></param>
        /// <param name="code"></param>
        /// <param name="unionId"></param>
        internal RestRequest<LoginInfo> WeChatBindingMobile(string areaCode, string mobile,string code, string unionId)
        {
            // Binds a mobile number to a WeChat account by SMS code and unionId. The reply is read
            // as LoginInfo, but the post uses the default last argument rather than false.
            var postData = new WeChatBindingMobileRequest();
            postData.areaCode = areaCode;
            postData.mobile = mobile;
            postData.smsCode = code;
            postData.unionId = unionId;
            postData.platformCode = "pc";
            postData.device = "windows";
            return DoPostJson<LoginInfo>(ServicesManagers.WX_MOBOLE_BINDING_V2, postData);
        }

        #endregion

        #region (根据该用户ID，得到对应的用户信息)
        /// <summary>
        /// 根据该用户ID，得到对应的用户信息
        /// </summary>
        internal RestRequest<PersonDetail> GetUserDetail(string UserId)
        {
            // The id is wrapped in IdRequest and handed to the GET helper as an object rather than
            // a dictionary.
            var postData = new IdRequest();
            postData.id = UserId;
            return DoGetJson<PersonDetail>(ServicesManagers.USER_DETAIL_BYID_API, postData);
        }
        #endregion

        #region UpdateUserInfo  修改昵称及登录账号
        /// <summary>
        /// UpdateUserInfo  修改昵称
        /// </summary>
        internal RestRequest<string> UpdateUserInfo(string newName,string position,string headImg)
        {
            // Name, position and avatar are sent together in one request; none is checked here, so
            // nulls are forwarded as they are.
            var postData = new UpdataUserInfo();
            postData.realName = newName;
            postData.position = position;
            postData.headImg = headImg;
            return DoPostJson<string>(ServicesManagers.UPDATE_USERINFO, postData);
        }
        #endregion

        #region file/headImage   修改头像
        internal RestRequest<List<FileDetailInfo>> UpdateHeadImg(string filePath)
        {
            // Uploads the file at filePath, with modelType=headImg appended as a query string.
            return UpdateFile<List<FileDetailInfo>>(ServicesManagers.UPDATE_HEADIMG_API + string.Format("?modelType={0}", FileSourceType.headImg.ToString()), filePath);
        }

        internal RestRequest<List<FileDetailInfo>> UpdateMeetingImg(string filePath)
        {
            // Uses the same endpoint and upload helper as UpdateHeadImg; only the modelType query
            // value differs, normal instead of headImg.
            return UpdateFile<List<FileDetailInfo>>(ServicesManagers.UPDATE_HEADIMG_API + string.Format("?modelType={0}", FileSourceType.normal.ToString()), filePath);
        }
        #endregion

        #region 修改手机号码
        /// <summary>
        /// 修改手机号：/member/updateMobile
        /// </summary>
        internal RestRequest<string> UpdatePhoneNo(string areaCode, string mobile, string code)
        {
            // The new number goes in newMobile and is confirmed by smsCode; the current number is
            // not sent.
            var request = new UpdataMobileRequest();
            request.areaCode = areaCode;
            request.smsCode = code;
            request.newMobile = mobile;
            return DoPostJson<string>(ServicesManagers.UPDATE_PHONE_API_V2, request);
        }
        #endregion
        
        #region 获取解锁信息
        /// <summary>
        /// 获取解锁信息：File/Get3dKey
        /// </summary>
        internal RestRequest<GetMemberKeyInfo> GetMemberKey(string id)
        {
            // The id is sent as a GET query value, and the reply is read as GetMemberKeyInfo.
            var request = new Dictionary<string, string>();
            request.Add("id", id);
            return DoGetJson<GetMemberKeyInfo>(ServicesManagers.GET_3DIMG_API, request);
        }
        #endregion

        #region 获取三维版本号及形象
        /// <summary>
        /// 获取三维版本号
        /// </summary>
        internal RestRequest<string> Get3DIMGVersion()
        {
            // No query data is sent; the reply is read as a plain string.
            return DoGetJson<string>(ServicesManagers.GET_3DIMGVersion_API);
        }
        #endregion

        #region 获取专属三维房间资料
        /// <summary>
        /// 获取专属三维房间资料
        /// </summary>
        internal RestRequest<string> GetRoomVersion(string id)
        {
            // The id parameter is sent as companyGroupId, not as id.
            var request = new RoomVersionRequest();
            request.companyGroupId = id;
            return DoPostJson<string>(ServicesManagers.MEETING_RoomVerSion_API, request);
        }
        #endregion

        #region  二维码登陆
        /// <summary>
        /// 获取二维码数据(sessionId).SessionGet:
        /// </summary>
        internal RestRequest<string> GetLoginQrCode(string sessionId)
        {
            // Each of the three QR-code calls sends only the sessionId and passes false to the
            // helper. They differ in endpoint and result type, and only LoginByQrcode reads
            // LoginInfo like the other login calls.
            var postData = new Dictionary<string, string>();
            postData.Add("sessionId", sessionId);
            return DoGetJson<string>(ServicesManagers.QRCODE_GET_API, postData, false);
        }

        /// <summary>
        /// 查询二维码状态(true:已扫描 false：未扫描..)/SessionCheck:
        /// </summary>
        internal RestRequest<string> GetLoginQrCodeState(string sessionId)
        {
            var postData = new Dictionary<string, string>();
            postData.Add("sessionId", sessionId);
            return DoGetJson<string>(ServicesManagers.QRCODE_CHECK_API, postData, false);
        }

        /// <summary>
        /// 通过二维码登录/SessionLogin
        /// </summary>
        internal RestRequest<LoginInfo> LoginByQrcode(string sessionId)
        {
            var postData = new Dictionary<string, string>();
            postData.Add("sessionId", sessionId);
            return DoGetJson<LoginInfo>(ServicesManagers.QRCODE_LOGIN_API, postData,false);
        }
        #endregion

        #region 退出登录
        /// <summary>
        /// 退出登录
        /// </summary>
        internal RestRequest<string> LogOut()
        {
            // Logout sends no data and uses the helper's default last argument.
            return DoGetJson<string>(ServicesManagers.LOGINOUT_API);
        }
        #endregion

        #region 强制更新--版本信息
        /// <summary>
        /// 获取版本号
        /// </summary>
        internal RestRequest<VersionInfo> GetVersion()
        {
            var postData = new Dictionary<string, string>();
            // The platform value is always "windows".
            postData.Add("platform", "windows");
            return DoGetJson<VersionInfo>(ServicesManagers.VERSION_NEW_API, postData, false);
        }

        /// <summary>
        /// 获取全局版本信息
        /// </summary>
        internal RestRequest<GlobalVersionInfo> GetGlobalVersion()
        {
            // Global version data is fetched with no parameters and the default last argument.
            return DoGetJson<GlobalVersionInfo>(ServicesManagers.VERSION_API);
        }
        #endregion
    }
}
