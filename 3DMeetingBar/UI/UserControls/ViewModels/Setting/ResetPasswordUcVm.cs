/*
 * Holds the state of the agreement checkbox and forwards a password change to NornalFunc. It
 * returns ReplyError's result: null on success, otherwise an error message.
 */
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 修改密码视图模型
    /// </summary>
    internal class ResetPasswordUcVm : ViewModelBase
    {
        private bool isAgree;
        /// <summary>
        /// 同意用户服务协议
        /// </summary>
        public bool IsAgree
        {
            get { return isAgree; }
            set { isAgree = value; OnPropertyChanged("IsAgree"); }
        }

        /// <summary>
        /// 修改密码(新密码在前)
        /// </summary>
        public string UpdatePassword(string newPwd, string oldPwd)
        {
            // NornalFunc.UpdatePassword takes the new password first; swapping the arguments would
            // send the old password as the new one.
            return ReplyError(NornalFunc.Instance.UpdatePassword(newPwd, oldPwd));
        }
    }
}
