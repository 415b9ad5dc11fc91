/*
 * Password change panel: the click handler checks the old password, the new password and the
 * agreement flag in order and shows the first failing message, then calls Vm.UpdatePassword, which
 * returns null on success or an error text. On success, the main window is closed so the user has
 * to log in again. Init sets the agreement flag and clears both password boxes.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using _3DMeetingBar.Services;
    using _3DMeetingBar.Services.Functions;
    using ViewModels.Setting;
    using _3DMeetingBar.Services.Entities.PhoneBook;
    using _3DMeetingBar.Services.Entities.Common;
    using _3DMeetingBar.Utilities;
    using MessageBox = Styles.CustomControl.MessageBox.MessageBox;

    /// <summary>
    /// ResetPasswordUc.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordUc : UserControl
    {
        private static ResetPasswordUc m_Instance;

        internal ResetPasswordUcVm Vm { get; set; }
        public static ResetPasswordUc Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ResetPasswordUc();
                return m_Instance;
            }
        }


        public ResetPasswordUc()
        {
            InitializeComponent();
            Vm = new ResetPasswordUcVm();
            this.DataContext = Vm;
        }



        private void ResetPasswordButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The checks stop at the first failure, so each click shows at most one message.
            if (string.IsNullOrWhiteSpace(OldPasswordBox.Password))
            {
                MessageBox.Show("请输入旧密码", "提示");
            }
            else if (string.IsNullOrWhiteSpace(NewPasswordBox.Password))
            {
                MessageBox.Show("请输入新密码", "提示");
            }
            else if (StringUtility.CheckPassword(NewPasswordBox.Password.Trim()) == false)
            {
                MessageBox.Show("密码为6-20位数字、字母组合", "提示");
            }
            else if (Vm.IsAgree == false)
            {
              
                MessageBox.Show("请阅读《用户服务协议》后勾选同意", "提示");
            }
            else
            {
               // The arguments are passed as new password then old password, both trimmed, so
               // leading or trailing spaces are not sent.
               string result= Vm.UpdatePassword(NewPasswordBox.Password.Trim(), OldPasswordBox.Password.Trim());
               if(result == null)
                {
                    MessageBox.Show("密码修改成功，请重新登录", "提示");
                    MainWindow.Instance.Close();
                }
               else
                {
                    MessageBox.Show(result, "提示");
                }
            }
        }
        internal bool Init()
        {
            // The agreement flag is set to true every time the panel is initialised.
            Vm.IsAgree = true;
            OldPasswordBox.Password = "";
            NewPasswordBox.Password = "";
            return true;
        }
    }
}
