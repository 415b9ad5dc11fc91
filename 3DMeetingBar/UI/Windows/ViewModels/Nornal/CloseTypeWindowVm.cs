/*
 * Stores the user's choice of what closing the main window does, updating the shared settings
 * object and then persisting it.
 */
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Nornal
{
    /// <summary>
    /// 关闭方式视图模型
    /// </summary>
    public class CloseTypeWindowVm : ViewModelBase
    {
        private bool rememberType;
        /// <summary>
        /// 记住选择
        /// </summary>
        public bool RememberType
        {
            get { return rememberType; }
            set { rememberType = value; OnPropertyChanged("RememberType"); }
        }

        /// <summary>
        /// 保存关闭方式
        /// </summary>
        /// <param name="remember">记住选择</param>
        /// <param name="closeOrHide">true 退出程序, false 最小化到托盘</param>
        internal void SetCloseType(bool remember, bool closeOrHide)
        {
            // The shared settings are changed first, so the object that is saved is the same one
            // the rest of the program reads; RememberType is not read here.
            ServicesManagers.settingInfo.RememberCloseType = remember;
            ServicesManagers.settingInfo.CloseOrHide = closeOrHide;
            SettingHelper.Instance.ModifySettingInfo(ServicesManagers.settingInfo);
        }
    }
}
