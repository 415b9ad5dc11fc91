/*
 * Code-behind for a password-reset view: the user picks a dialling area code, requests a
 * verification code for the stored mobile number, then submits that code with a new password
 * through the view model. One lazily created instance is reused, so Init must run before each
 * showing to reload the area code and mobile from the logged-in user, stop any countdown and clear
 * both inputs. After a code is sent, a one-second DispatcherTimer counts Vm.SendIdCodeTime down
 * and sets Vm.IsGetIdCode back to true when it runs out. The area-code picker is shown by hiding
 * every ContentGrid child and closed again by clicking an item.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    
    using _3DMeetingBar.DBHelper;
    using _3DMeetingBar.Services.Entities.Normal;
    using _3DMeetingBar.UI.UserControls.ViewModels.Setting;
    using _3DMeetingBar.Utilities;

    using _3DMeetingBar.Services.Entities.Common;
    using static _3DMeetingBar.Services.ServicesManagers;
    using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

    /// <summary>
    /// SetPasswordUc.xaml 的交互逻辑
    /// </summary>
    public partial class SetPasswordUc : UserControl
    {
        #region 全局变量

        /// <summary>
        /// 实例
        /// </summary>
        private static SetPasswordUc m_Instance;

        /// <summary>
        /// Set as the DataContext; handlers also read and write its properties directly.
        /// </summary>
        internal SetPasswordUcVm Vm { get; set; }

        /// <summary>
        /// 发送验证码计时器
        /// </summary>
        private readonly DispatcherTimer SendIdCodeTimer;

        #endregion
        
        #region 公开方法

        /// <summary>
        /// 实例
        /// </summary>
        public static SetPasswordUc Instance
        {
            get
            {
                // Created on first access; later calls return the same control, so its inputs keep
                // their text until Init clears them.
                if (m_Instance == null)
                    m_Instance = new SetPasswordUc();
                return m_Instance;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetPasswordUc()
        {
            InitializeComponent();
            Vm = new SetPasswordUcVm();
            this.DataContext = Vm;

            // The area code list is loaded once, at construction, not on each Init.
            Vm.GetAreaCodeList();

            //发送验证码计时器
            SendIdCodeTimer = new DispatcherTimer();
            SendIdCodeTimer.Stop();
            SendIdCodeTimer.Interval = TimeSpan.FromSeconds(1);
            SendIdCodeTimer.Tick += SendIdCodeTimer_Tick;
        }

       

        #endregion

        #region 事件方法

        private void SetIdCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            //获取验证码
            var result = Vm.GetIdCode(Vm.CurrentAreaCode, Vm.Mobile, CodeType.UPDATA_PASSWORD_WX);
            // A null result means the request succeeded; any other value is an error text shown as
            // is. The countdown starts only on success.
            if (result == null)
            {
                SendIdCodeTimer.Start();
            }
            else
            {
                MessageBox.Show(result, "提示");
            }
        }

        private void SetPasswordButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks run in order and the first failure returns, so SetPassword is called only
            // when code and password are both present and the password passes CheckPassword.
            if (string.IsNullOrWhiteSpace(IdCodeTextBox.Text))
            {
                MessageBox.Show("请输入验证码", "提示");
                return;
            }

            if (string.IsNullOrWhiteSpace(SetPasswordBox.Password))
            {
                MessageBox.Show("请输入新密码", "提示");
                return;
            }

            // The trimmed password is both validated and sent, so leading or trailing spaces never
            // reach the server.
            if (!StringUtility.CheckPassword((SetPasswordBox.Password.Trim())))
            {
                MessageBox.Show("密码为6-20位数字、字母组合", "提示");
                return;
            }

            var result = Vm.SetPassword(IdCodeTextBox.Text.Trim(), SetPasswordBox.Password.Trim());
            if (result == null)
            {
                MessageBox.Show("密码设置成功!", "提示");
                // On success the main window content is cleared and the menu switches back to
                // MeetingBar.
                MainWindow.Instance.ContentDockPanel.Children.Clear();
                MainWindow.Instance.MeetingBarRadioButton.IsChecked = true;
                MainWindow.Instance.MainMenuChangedFunc("MeetingBar");
            }
            else
            {
                MessageBox.Show(result, "提示");
            }
        }

        #region 绑定号码

        /// <summary>
        /// 打开搜索
        /// </summary>
        private void ToSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Hidden;
            SearchGrid.Visibility = Visibility.Visible;
            SearchTextBox.Focus();
        }
        /// <summary>
        /// 取消搜索
        /// </summary>
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            PhoneBookGrid.Visibility = Visibility.Visible;
            SearchGrid.Visibility = Visibility.Hidden;
            Vm.HaveSearch = false;
        }
        /// <summary>
        /// 搜索文本框文本改变
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing switches to the search grid even if the search button was not pressed.
            PhoneBookGrid.Visibility = Visibility.Hidden;
            SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            var searchKeyWord = SearchTextBox.Text;
            // A blank or whitespace keyword gives an empty result list instead of running a
            // search.
            if (string.IsNullOrWhiteSpace(searchKeyWord))
            {
                Vm.SearchListSource = new ObservableCollection<AreaCode>();
            }
            else
            {
                Vm.SearchPeople(searchKeyWord);
            }
        }
        /// <summary>
        /// 普通列表Item项单击
        /// </summary>
        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Label's Tag must hold an AreaCode; its code becomes the current area code.
            // Marking the event handled stops the mouse-down from routing further.
            var currentItem = ((Label) sender).Tag as AreaCode;
            Vm.CurrentAreaCode = currentItem.code;
            e.Handled = true;
            // Shows every ContentGrid child again, undoing btnAreaCodeShow_OnClick, then hides the
            // picker.
            foreach (UIElement uiElement in ContentGrid.Children)
            {
                uiElement.Visibility = Visibility.Visible;
            }
            AreaCodeDockPanel.Visibility = Visibility.Hidden;
        }
        #endregion

        private void btnAreaCodeShow_OnClick(object sender, RoutedEventArgs e)
        {
            // Every ContentGrid child is hidden so that only the area-code picker is visible;
            // PhoneBookItemBorder_PreviewMouseLeftButtonDown restores them.
            foreach (UIElement uiElement in ContentGrid.Children)
            {
                uiElement.Visibility = Visibility.Hidden;
            }
            AreaCodeDockPanel.Visibility = Visibility.Visible;
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// 窗口初始化
        /// </summary>
        internal bool Init()
        {
            // Always returns true.
            Vm.IsGetIdCode = true;
            Vm.CurrentAreaCode = UserDetail.areaCode;
            Vm.Mobile = loginInfo.mobile;

            // Stops a countdown left running from an earlier visit; SendIdCodeTime itself is not
            // reset here.
            SendIdCodeTimer.Stop();

            IdCodeTextBox.Text = "";
            SetPasswordBox.Password = "";
            return true;
        }

        #endregion

        #region 私有方法

        private void SendIdCodeTimer_Tick(object sender, EventArgs e)
        {
            // The postfix decrement compares the old value. With SendIdCodeTime at 2, ticks see 2,
            // 1 and then 0, so the timer stops on the third tick and leaves the value at -1.
            if (Vm.SendIdCodeTime-- <= 0)
            {
                SendIdCodeTimer.Stop();
                Vm.IsGetIdCode = true;
            }
        }

        private void IsNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any input text containing a character other than a digit, dot or minus: "7"
            // passes, "a" is blocked.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion
    }
}
