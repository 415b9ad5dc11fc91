/*
 * Copies the current account's saved settings into bindable properties for the settings page. Init
 * assigns each field from ServicesManagers.settingInfo through the property setters, so every copy
 * raises a change notification, and it always returns true. This class never writes changed values
 * back to settingInfo. HideToTray has no field of its own and is computed as the negation of
 * CloseOrHide.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 系统设置视图模型: 显示当前账号保存的设置
    /// </summary>
    internal class SystemSettingUcVm : ViewModelBase
    {
        private string fileLocation;
        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string FileLocation
        {
            get { return fileLocation; }
            set { fileLocation = value; OnPropertyChanged("FileLocation"); }
        }

        private bool sound;
        public bool Sound
        {
            get { return sound; }
            set { sound = value; OnPropertyChanged("Sound"); }
        }

        private bool notice;
        public bool Notice
        {
            get { return notice; }
            set { notice = value; OnPropertyChanged("Notice"); }
        }

        private bool autoUpdate;
        public bool AutoUpdate
        {
            get { return autoUpdate; }
            set { autoUpdate = value; OnPropertyChanged("AutoUpdate"); }
        }

        private bool autoStart;
        public bool AutoStart
        {
            get { return autoStart; }
            set { autoStart = value; OnPropertyChanged("AutoStart"); }
        }

        private bool closeOrHide;
        /// <summary>
        /// 关闭主界面时退出程序(false 为最小化到托盘)
        /// </summary>
        public bool CloseOrHide
        {
            get { return closeOrHide; }
            // Because HideToTray has no backing field, CloseOrHide's setter must also raise
            // HideToTray's notification; without it a binding to HideToTray would show a stale
            // value.
            set { closeOrHide = value; OnPropertyChanged("CloseOrHide"); OnPropertyChanged("HideToTray"); }
        }

        /// <summary>
        /// 关闭主界面时最小化到托盘
        /// </summary>
        public bool HideToTray
        {
            // Example: when CloseOrHide is false (minimise on close), HideToTray reads true.
            get { return !closeOrHide; }
        }

        /// <summary>
        /// 读取当前账号的设置
        /// </summary>
        public bool Init()
        {
            // Settings are read again on every Init call, so calling it again replaces any values
            // edited on the page with the stored ones.
            var settingInfo = ServicesManagers.settingInfo;
            FileLocation = settingInfo.SavePath;
            Sound = settingInfo.Sound;
            Notice = settingInfo.Notice;
            AutoUpdate = settingInfo.AutoUpdate;
            AutoStart = settingInfo.AutoStart;
            CloseOrHide = settingInfo.CloseOrHide;
            return true;
        }
    }
}
