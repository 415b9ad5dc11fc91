/*
 * Code-behind for the system settings view: nearly every handler sets one field of the shared
 * settingInfo object and at once saves the whole object with
 * SettingHelper.Instance.ModifySettingInfo. The save folder is picked in a folder dialog and
 * opened in Explorer. Start with Windows is done by creating a .lnk shortcut in the Media folder
 * through Windows Script Host and storing its path in the HKLM Run key, or by deleting that Run
 * value. The close behaviour is chosen from the text of the checked radio button. One lazily
 * created instance is reused.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using Microsoft.Win32;
    using IWshRuntimeLibrary;

    using _3DMeetingBar.DBHelper;
    using _3DMeetingBar.UI.UserControls.ViewModels.Setting;
    using static _3DMeetingBar.Services.ServicesManagers;

    /// <summary>
    /// SystemSettingUc.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingUc : UserControl
    {
        #region 全局变量

        /// <summary>
        /// 实例
        /// </summary>
        private static SystemSettingUc m_Instance;

        /// <summary>
        /// Set as the DataContext; FileLocation here mirrors settingInfo.SavePath after a change.
        /// </summary>
        internal SystemSettingUcVm Vm { get; set; }

        #endregion
        
        #region 公开方法

        /// <summary>
        /// 实例
        /// </summary>
        public static SystemSettingUc Instance
        {
            get
            {
                // Created on first access; later calls return the same control.
                if (m_Instance == null)
                    m_Instance = new SystemSettingUc();
                return m_Instance;
            }
        }
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public SystemSettingUc()
        {
            InitializeComponent();
            Vm = new SystemSettingUcVm();
            this.DataContext = Vm;
        }

        #endregion

        #region 事件方法

        /// <summary>
        /// 改变路径按钮单击
        /// </summary>
        private void ChangePathButton_OnClick(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            // Whether to save is decided by SelectedPath being non-blank, not by the dialog
            // result.
            if (!string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
            {
                // A trailing backslash is appended: choosing C:\Files stores C:\Files\.
                settingInfo.SavePath = folderDialog.SelectedPath + "\\";
                SettingHelper.Instance.ModifySettingInfo(settingInfo);

                Vm.FileLocation = settingInfo.SavePath;
            }
        }
        /// <summary>
        /// 打开路径按钮单击
        /// </summary>
        private void OpenPathButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The folder is created first so that Process.Start has an existing folder to open.
            if (!Directory.Exists(Vm.FileLocation))
            {
                Directory.CreateDirectory(Vm.FileLocation);
            }
            Process.Start(Vm.FileLocation + "\\");
        }

        #region 消息推送

        /// <summary>
        /// 声音选项中指定事件
        /// </summary>
        private void SoundCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Each Checked/Unchecked pair writes opposite values of one flag and saves straight
            // away, with no separate apply step.
            settingInfo.Sound = true;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }
        /// <summary>
        /// 声音选项中未指定事件
        /// </summary>
        private void SoundCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            settingInfo.Sound = false;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }
        
        /// <summary>
        /// 显示消息通知选项中指定事件
        /// </summary>
        private void NoticeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            settingInfo.Notice = true;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }
        /// <summary>
        /// 显示消息通知选项中未指定事件
        /// </summary>
        private void NoticeCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            settingInfo.Notice = false;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }

        #endregion

        #region 升级选项

        /// <summary>
        /// 自动升级选项中指定事件
        /// </summary>
        private void AutoUpdateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            settingInfo.AutoUpdate = true;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }
        /// <summary>
        /// 自动升级选项中未指定事件
        /// </summary>
        private void AutoUpdateCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            settingInfo.AutoUpdate = false;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }

        #endregion
        
        #region 启动选项

        /// <summary>
        /// 开机启动选项中未指定事件
        /// </summary>
        private void AutoStartCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // The HKLM Run key usually needs administrator rights; any failure is shown in a
            // message box.
            var registryKey = Registry.LocalMachine;
            try
            {
                // A missing key or a missing value makes this throw, and that lands in the catch
                // below.
                using (var key = registryKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    key.DeleteValue("3D会吧");
                registryKey.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "温馨提示");
            }
            
            // AutoStart is saved as false even when removing the registry value failed.
            settingInfo.AutoStart = false;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }

        /// <summary>
        /// 在指定目录创建快捷方式
        /// </summary>
        /// <param name="directory">目录路径</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">目标路径</param>
        /// <param name="description">描述</param>
        /// <param name="iconLocation">图标路径</param>
        /// <returns></returns>
        public static bool Create(string directory, string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            // Any exception is swallowed and reported only as a false return.
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // For the Media folder and the name 3D会吧 this gives Media\3D会吧.lnk.
                var shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));//快捷方式的路径
                // CreateShortcut opens or creates the shortcut object in memory; nothing is
                // written to disk until Save.
                var shell = new WshShellClass();
                var shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;                                   //目标路径
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);      //工作目录
                shortcut.WindowStyle = 1;                                           //目标应用程序窗口状态.普通化程序的窗口
                shortcut.Description = description;                 //描述
                // With no icon path given, the icon is taken from the target executable.
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//图标路径
                shortcut.Save();                                                   //保存快捷方式

                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// 开机启动选项中指定事件
        /// </summary>
        private void AutoStartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            #region 快捷方式和注册表方式自动启动

            // The shortcut targets Media\AutoUpdater.exe under the startup folder; if that file is
            // missing, the handler returns before anything is registered or saved.
            var strPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Media\\AutoUpdater.exe");
            if (!System.IO.File.Exists(strPath)) return;
            var registryKey = Registry.LocalMachine;
            RegistryKey run;
            // CreateSubKey opens the key for writing, creating it if absent; on failure run stays
            // null and the registry step is skipped, but AutoStart is still saved as true.
            try { run = registryKey.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"); }
            catch (System.Exception ex) { MessageBox.Show(ex.Message.ToString(), "温馨提示"); run = null; }
            //注册表中不存在对应启动项时 创建快捷方式并写入注册表
            if (run != null && run.GetValue("3D会吧") == null)
            {
                // Without the shortcut nothing is registered and AutoStart is not saved. The Run
                // value written next points at the shortcut, not directly at the executable.
                if (!Create(Path.Combine(System.Windows.Forms.Application.StartupPath, "Media"), "3D会吧", strPath))
                {
                    // Closed here because the early return skips the close further down.
                    run.Close();
                    MessageBox.Show("创建开机启动快捷方式失败。", "温馨提示");
                    return;
                }
                try
                {
                    //快捷方式的路径
                    strPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Media\\3D会吧.lnk");
                    // The Run value holds the .lnk path. An existing value is left as it is,
                    // whatever it points to.
                    run.SetValue("3D会吧", strPath);
                    registryKey.Close();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message.ToString(), "温馨提示");
                }
            }

            // Closes the key on every path that gets this far.
            if (run != null) run.Close();

            #endregion

            // Saved as true even when the Run value already existed or writing it failed.
            settingInfo.AutoStart = true;
            SettingHelper.Instance.ModifySettingInfo(settingInfo);
        }

        #endregion

        #region 退出选项

        private void CloseTypeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The button's Content text is matched exactly, so these strings must equal the XAML
            // labels; any other text changes nothing.
            var value = (sender as RadioButton).Content.ToString();
            switch (value)
            {
                case "最小化到托盘，不退出程序":
                    // CloseOrHide false means minimise to the tray, true means exit.
                    settingInfo.CloseOrHide = false;
                    SettingHelper.Instance.ModifySettingInfo(settingInfo);
                    break;
                case "退出程序":
                    settingInfo.CloseOrHide = true;
                    SettingHelper.Instance.ModifySettingInfo(settingInfo);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #endregion
    }
}
