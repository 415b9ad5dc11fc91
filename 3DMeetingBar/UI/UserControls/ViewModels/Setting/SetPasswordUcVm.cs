/*
 * Sets a password for a WeChat-login account by SMS code. GetIdCode sends the code through the
 * base class's SendIdCode. SetPassword then calls ResetPassword with the base class's
 * CurrentAreaCode, the Mobile property and the code. Mobile must be set before SetPassword,
 * because the mobile argument of GetIdCode is not stored here.
 */
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 设置密码(微信登录用户)视图模型
    /// </summary>
    internal class SetPasswordUcVm : AreaCodeVmBase
    {
        private string mobile;
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; OnPropertyChanged("Mobile"); }
        }

        /// <summary>
        /// 获取验证码, 成功后开始 60 秒倒计时
        /// </summary>
        public string GetIdCode(string areaCode, string mobile, string type)
        {
            return SendIdCode(areaCode, mobile, type);
        }

        /// <summary>
        /// 用验证码设置密码
        /// </summary>
        public string SetPassword(string code, string password)
        {
            return ReplyError(NornalFunc.Instance.ResetPassword(CurrentAreaCode, Mobile, code, password));
        }
    }
}
