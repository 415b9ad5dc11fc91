/*
 * Changes the account's phone number in two steps. GetIdCode sends an SMS code using the base
 * class's current area code and, on success, records the number in SendCodeMobile. UpdataMobile
 * then accepts only that same number before asking the server to switch. Both methods return null
 * on success or a message to show.
 */
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 修改手机号视图模型
    /// </summary>
    internal class UpdateMobileUcVm : AreaCodeVmBase
    {
        private string mobile;
        /// <summary>
        /// 当前手机号
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; OnPropertyChanged("Mobile"); }
        }

        /// <summary>
        /// 接收验证码的手机号
        /// </summary>
        public string SendCodeMobile { get; set; }

        /// <summary>
        /// 向新手机号发送验证码, 成功后开始 60 秒倒计时
        /// </summary>
        public string GetIdCode(string mobile, string type)
        {
            string error = SendIdCode(CurrentAreaCode, mobile, type);
            if (error == null)
                SendCodeMobile = mobile;
            return error;
        }

        /// <summary>
        /// 用验证码把手机号改为 mobile(须是接收验证码的手机号)
        /// </summary>
        public string UpdataMobile(string mobile, string code)
        {
            // If the user edits the number after requesting a code, this returns a local message
            // and no server call is made.
            if (mobile != SendCodeMobile)
                return "请先获取该手机号的验证码";
            return ReplyError(NornalFunc.Instance.UpdatePhoneNo(CurrentAreaCode, mobile, code));
        }
    }
}
