/*
 * Main-window view model: bindable header and account properties, plus calls that fetch account,
 * company, version and key data from the services and write them into the static ServicesManagers
 * state. GetUserInfoById must run before GetCompany and GetMemberKey, because both read
 * ServicesManagers.UserDetail, which it sets. The two version checks keep the last value seen in
 * private fields, so each reports a change since its previous call. Methods returning a string
 * give null on success and ReplyError's error text otherwise.
 */
using System;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels
{
    /// <summary>
    /// 主窗口视图模型
    /// </summary>
    public class MainWindowVm : ViewModelBase
    {
        /// <summary>
        /// 上次看到的三维形象版本
        /// </summary>
        private string last3DIMGVersion;
        /// <summary>
        /// 上次看到的专属房间版本
        /// </summary>
        private string lastRoomVersion;

        public MainWindowVm()
        {
            // 本地数据库的表在第一次查询前建好
            DataAccess.Instance.ToString();
        }

        #region 属性
        private bool isLogin;
        /// <summary>
        /// 正在显示登录界面
        /// </summary>
        public bool IsLogin
        {
            get { return isLogin; }
            set { isLogin = value; OnPropertyChanged("IsLogin"); }
        }

        private bool isBackVisibility;
        /// <summary>
        /// 标题后退按钮
        /// </summary>
        public bool IsBakcVisibility
        {
            get { return isBackVisibility; }
            set { isBackVisibility = value; OnPropertyChanged("IsBakcVisibility"); }
        }

        private string maxButtonIcon;
        public string MaxButtonIcon
        {
            get { return maxButtonIcon; }
            set { maxButtonIcon = value; OnPropertyChanged("MaxButtonIcon"); }
        }

        private string headImg;
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImg
        {
            get { return headImg; }
            set { headImg = value; OnPropertyChanged("HeadImg"); }
        }

        private bool isHaveCom;
        /// <summary>
        /// 有公司(显示"管理公司会议室")
        /// </summary>
        public bool IsHaveCom
        {
            get { return isHaveCom; }
            set { isHaveCom = value; OnPropertyChanged("IsHaveCom"); }
        }

        /// <summary>
        /// 微信登录(非密码登录)
        /// </summary>
        public bool IsWeChatLogin { get; set; }

        /// <summary>
        /// 微信登录且已绑定手机
        /// </summary>
        public bool BindPhone { get; set; }

        private string name;
        /// <summary>
        /// 显示名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        private string titleImg;
        /// <summary>
        /// 定制公司标志
        /// </summary>
        public string TitleImg
        {
            get { return titleImg; }
            set { titleImg = value; OnPropertyChanged("TitleImg"); }
        }

        /// <summary>
        /// 所在公司
        /// </summary>
        public string CompanyId { get; set; }

        /// <summary>
        /// 三维形象有新版本
        /// </summary>
        public bool VRIMGVersionUp { get; set; }

        /// <summary>
        /// 专属房间有新版本
        /// </summary>
        public bool RoomVersionUp { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 退出登录
        /// </summary>
        internal string Logout()
        {
            return ReplyError(NornalFunc.Instance.LogOut());
        }

        /// <summary>
        /// 当前账号的个人信息(空 id 为登录账号), 取不到时用本地缓存
        /// </summary>
        internal void GetUserInfoById()
        {
            // On an error or a null body the code falls back, first to the cached person keyed by
            // loginInfo's area code and mobile, then to a PersonDetail built from the login
            // fields. Either way UserDetail is non-null afterwards and Name is set.
            var res = NornalFunc.Instance.GetUserDetail("");
            if (ReplyError(res) == null && res.Body != null)
            {
                ServicesManagers.UserDetail = res.Body;
                // A fresh server copy also refreshes the local cache that the fallback branch
                // reads.
                PersonInfoHelper.Instance.ModifyPersonInfo(res.Body);
            }
            else
            {
                var login = ServicesManagers.loginInfo;
                ServicesManagers.UserDetail = PersonInfoHelper.Instance.GetPersonInfo(login.areaCode, login.mobile)
                    ?? new PersonDetail { areaCode = login.areaCode, mobile = login.mobile, realName = login.name, headImg = login.headImg };
            }
            Name = ServicesManagers.UserDetail.realName;
        }

        /// <summary>
        /// 所在公司及定制公司(标志)
        /// </summary>
        internal void GetCompany()
        {
            // UserDetail is read without a null check, so GetUserInfoById must have run first.
            CompanyId = ServicesManagers.UserDetail.companyGroupId;
            var res = GroupFunc.Instance.GetCompany();
            // A reply with an empty company id counts as no company, the same as an error.
            // TitleImg, ServicesManagers.Logo and IsHaveComGroup are always set together by one of
            // the two branches.
            if (ReplyError(res) == null && res.Body != null && !string.IsNullOrEmpty(res.Body.id))
            {
                TitleImg = res.Body.logoImg;
                ServicesManagers.Logo = res.Body.logoImg;
                ServicesManagers.IsHaveComGroup = true;
            }
            else
            {
                TitleImg = null;
                ServicesManagers.Logo = null;
                ServicesManagers.IsHaveComGroup = false;
            }
        }

        /// <summary>
        /// 三维形象版本与上次看到的不同
        /// </summary>
        internal bool Get3DIMGVersion()
        {
            var res = NornalFunc.Instance.Get3DIMGVersion();
            // On error the stored version is kept and no change is reported, so a failed check
            // does not hide a later real change.
            if (ReplyError(res) != null)
                return false;
            // The stored value starts as null, so the first successful call reports a change.
            // Example: stored "3" and server "4" gives true and stores "4"; a next call returning
            // "4" gives false.
            bool isNew = res.Body != last3DIMGVersion;
            last3DIMGVersion = res.Body;
            return isNew;
        }

        /// <summary>
        /// 公司专属房间版本与上次看到的不同
        /// </summary>
        internal bool GetRoomVersion(string companyId)
        {
            var res = NornalFunc.Instance.GetRoomVersion(companyId);
            if (ReplyError(res) != null)
                return false;
            // This follows the same rule as Get3DIMGVersion, but one stored value serves every
            // companyId, so a call for a different company compares against the last company's
            // version.
            bool isNew = res.Body != lastRoomVersion;
            lastRoomVersion = res.Body;
            return isNew;
        }

        /// <summary>
        /// 三维形象的解锁信息
        /// </summary>
        internal string GetMemberKey()
        {
            // This needs UserDetail.id, so call it after GetUserInfoById. The key goes to
            // ServicesManagers.memberKey, the same field MeetingDetailedWindowVm.GetMeetingKey
            // writes.
            var res = NornalFunc.Instance.GetMemberKey(ServicesManagers.UserDetail.id);
            string error = ReplyError(res);
            if (error != null)
                return error;
            ServicesManagers.memberKey = res.Body.memberKey;
            return null;
        }
        #endregion
    }
}
