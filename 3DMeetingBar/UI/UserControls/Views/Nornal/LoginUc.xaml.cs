/*
 * Login control with four pages: password login, register and forgot-password (which share one
 * code panel), and QR login, plus an area-code overlay. ShowPage switches panels, stops QR polling
 * outside the QR page and shows MainWindow's back button everywhere except password login. Each
 * login path calls a LoginUcVm method that returns null or error text. On null, LoginSuccess stops
 * both timers, drops the back-button subscription and raises LoadSuccessEvent. Two
 * DispatcherTimers run on the UI thread: a 1-second countdown after an SMS code is sent, and a
 * 2-second poll for a QR scan.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.UI.UserControls.ViewModels.Nornal;
using _3DMeetingBar.Utilities;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Nornal
{
    /// <summary>
    /// LoginUc.xaml 的交互逻辑
    /// </summary>
    public partial class LoginUc : UserControl
    {
        internal delegate void LoadSuccessEventHandler();
        /// <summary>
        /// 登录成功事件
        /// </summary>
        internal event LoadSuccessEventHandler LoadSuccessEvent;

        internal LoginUcVm Vm { get; set; }

        private bool isAutoLogin;
        /// <summary>
        /// Ticks every second after a code is sent and calls Vm.CountDown until it returns false.
        /// </summary>
        private DispatcherTimer SendIdCodeTimer;
        /// <summary>
        /// Polls every 2 seconds, only while the QR page is shown.
        /// </summary>
        private DispatcherTimer QrCodeTimer;
        /// <summary>
        /// 当前页: Login / Register / Forget / QrCode
        /// </summary>
        private string CurrentPage = "Login";

        public LoginUc(bool isAutoLogin)
        {
            InitializeComponent();
            this.isAutoLogin = isAutoLogin;
            Vm = new LoginUcVm();
            DataContext = Vm;
            SendIdCodeTimer = new DispatcherTimer();
            SendIdCodeTimer.Interval = TimeSpan.FromSeconds(1);
            SendIdCodeTimer.Tick += SendIdCodeTimer_Tick;
            QrCodeTimer = new DispatcherTimer();
            QrCodeTimer.Interval = TimeSpan.FromSeconds(2);
            QrCodeTimer.Tick += QrCodeTimer_Tick;
            // Fields are pre-filled only when a cache exists; a missing cached password leaves the
            // box empty.
            if (Vm.Cache != null)
            {
                MobileTextBox.Text = Vm.Cache.PhoneNo;
                LoginPasswordBox.Password = Vm.CachePassword ?? "";
            }
            Loaded += LoginUc_Loaded;
            Unloaded += LoginUc_Unloaded;
        }

        private void LoginUc_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so the handler is
            // removed before it is added to avoid a double subscription.
            MainWindow.Instance.TitleBackEvent -= TitleBack;
            MainWindow.Instance.TitleBackEvent += TitleBack;
            // 自动登录在显示之后进行, 此时 MainWindow 已订阅 LoadSuccessEvent
            if (isAutoLogin)
            {
                // The flag is cleared at once, so a later Loaded never auto-logs in again. Auto
                // login also needs Vm.IsAutoLogin to be true.
                isAutoLogin = false;
                if (Vm.IsAutoLogin)
                {
                    // Background priority runs the login after pending layout and rendering, so
                    // the control is painted first.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        string re = Vm.AutoLogin();
                        if (re == null)
                            LoginSuccess();
                        else
                            MessageBox.Show(re, "提示");
                    }), DispatcherPriority.Background);
                }
            }
        }

        private void LoginUc_Unloaded(object sender, RoutedEventArgs e)
        {
            // A control that is no longer shown stops handling the back button and stops both
            // timers.
            MainWindow.Instance.TitleBackEvent -= TitleBack;
            SendIdCodeTimer.Stop();
            QrCodeTimer.Stop();
        }

        private void LoginSuccess()
        {
            QrCodeTimer.Stop();
            SendIdCodeTimer.Stop();
            MainWindow.Instance.TitleBackEvent -= TitleBack;
            LoadSuccessEvent?.Invoke();
        }

        #region 页面
        private void ShowPage(string page)
        {
            CurrentPage = page;
            // Exactly one page panel is visible at a time; Register and Forget share CodeDockPanel
            // and differ only in the titles set by their buttons.
            LoginDockPanel.Visibility = page == "Login" ? Visibility.Visible : Visibility.Collapsed;
            CodeDockPanel.Visibility = page == "Register" || page == "Forget" ? Visibility.Visible : Visibility.Collapsed;
            QrCodeDockPanel.Visibility = page == "QrCode" ? Visibility.Visible : Visibility.Collapsed;
            // The area-code overlay is always hidden here, which is how choosing a code or
            // pressing back closes it.
            AreaCodeDockPanel.Visibility = Visibility.Collapsed;
            if (page != "QrCode")
                QrCodeTimer.Stop();
            MainWindow.Instance.Vm.IsBakcVisibility = page != "Login";
        }

        /// <summary>
        /// 标题后退: 区号页回到原页, 其他页回到密码登录
        /// </summary>
        private void TitleBack()
        {
            // Example: open the overlay from Register, press back and Register returns; press back
            // again and Login is shown.
            if (AreaCodeDockPanel.Visibility == Visibility.Visible)
                ShowPage(CurrentPage);
            else
                ShowPage("Login");
        }

        private void PasswordLoginButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowPage("Login");
        }

        private void RegisterButton_OnClick(object sender, RoutedEventArgs e)
        {
            CodeTitleTextBlock.Text = "注册";
            ConfirmCodeButton.Content = "注册";
            ShowPage("Register");
        }

        private void ForgetPasswordButton_OnClick(object sender, RoutedEventArgs e)
        {
            CodeTitleTextBlock.Text = "忘记密码";
            ConfirmCodeButton.Content = "重置密码";
            // The number typed on the login page is carried over to save retyping.
            CodeMobileTextBox.Text = MobileTextBox.Text;
            ShowPage("Forget");
        }
        #endregion

        #region 密码登录
        private void LoginButton_OnClick(object sender, RoutedEventArgs e)
        {
            string mobile = MobileTextBox.Text.Trim();
            if (!CheckMobile(mobile))
                return;
            if (string.IsNullOrWhiteSpace(LoginPasswordBox.Password))
            {
                MessageBox.Show("请输入密码", "提示");
                return;
            }
            // The password is trimmed before it is sent; a password made only of spaces was
            // already rejected above.
            string re = Vm.Login(mobile, LoginPasswordBox.Password.Trim());
            if (re == null)
                LoginSuccess();
            else
                MessageBox.Show(re, "提示");
        }

        private void LoginPasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                LoginButton_OnClick(sender, null);
        }

        /// <summary>
        /// 按区号检查手机号格式, 不对时提示
        /// </summary>
        private bool CheckMobile(string mobile)
        {
            if (string.IsNullOrWhiteSpace(mobile))
            {
                MessageBox.Show("请输入手机号码", "提示");
                return false;
            }
            bool isLegal = true;
            // The format check depends on the current area code; for example "852" uses the Hong
            // Kong check. Any code not listed skips the format check and counts as legal.
            switch (Vm.CurrentAreaCode)
            {
                case "86":
                    isLegal = StringUtility.CheckMobile(mobile);
                    break;
                case "852":
                    isLegal = StringUtility.isHKPhoneLegal(mobile);
                    break;
                case "853":
                    isLegal = StringUtility.isAMPhoneLegal(mobile);
                    break;
                case "886":
                    isLegal = StringUtility.isTWPhoneLegal(mobile);
                    break;
                default:
                    break;
            }
            if (!isLegal)
                MessageBox.Show("请输入正确的手机号", "提示");
            return isLegal;
        }

        private void IsNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed input that contains a non-digit is rejected in full, so "12a" is blocked
            // while "12" is accepted.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        #endregion

        #region 注册/忘记密码
        private void SetIdCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            string mobile = CodeMobileTextBox.Text.Trim();
            if (!CheckMobile(mobile))
                return;
            // The current page decides the code type, so the same button serves both register and
            // password reset.
            string type = CurrentPage == "Register" ? CodeType.REGISTER : CodeType.FORGET_PASSWORD_API;
            string re = Vm.GetIdCode(mobile, type);
            // The countdown starts only after a successful send.
            if (re == null)
                SendIdCodeTimer.Start();
            else
                MessageBox.Show(re, "提示");
        }

        private void SendIdCodeTimer_Tick(object sender, EventArgs e)
        {
            if (!Vm.CountDown())
                SendIdCodeTimer.Stop();
        }

        private void ConfirmCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            string mobile = CodeMobileTextBox.Text.Trim();
            if (!CheckMobile(mobile))
                return;
            if (string.IsNullOrWhiteSpace(IdCodeTextBox.Text))
            {
                MessageBox.Show("请输入验证码", "提示");
                return;
            }
            // Both entries are trimmed before they are compared, so trailing spaces alone cause no
            // mismatch.
            string password = NewPasswordBox.Password.Trim();
            if (!StringUtility.CheckPassword(password))
            {
                MessageBox.Show("密码为6-20位数字、字母组合", "提示");
                return;
            }
            if (password != ConfirmPasswordBox.Password.Trim())
            {
                MessageBox.Show("两次输入的密码不一致", "提示");
                return;
            }
            bool isRegister = CurrentPage == "Register";
            string re = isRegister
                ? Vm.Register(mobile, IdCodeTextBox.Text.Trim(), password)
                : Vm.ForgetPassword(mobile, IdCodeTextBox.Text.Trim(), password);
            if (re != null)
            {
                MessageBox.Show(re, "提示");
                return;
            }
            MessageBox.Show(isRegister ? "注册成功，请登录" : "密码已重置，请登录", "提示");
            // On success the number moves to the login box and every code-panel field is cleared
            // before returning to password login.
            MobileTextBox.Text = mobile;
            LoginPasswordBox.Password = "";
            IdCodeTextBox.Text = "";
            NewPasswordBox.Password = "";
            ConfirmPasswordBox.Password = "";
            ShowPage("Login");
        }
        #endregion

        #region 微信登录
        private void WeChatButton_OnClick(object sender, RoutedEventArgs e)
        {
            string re = Vm.WeChatLogin();
            if (re == null)
                LoginSuccess();
            else
                MessageBox.Show(re, "提示");
        }
        #endregion

        #region 扫码登录
        private void QrCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            string re = Vm.GetLoginQrCode();
            if (re != null)
            {
                MessageBox.Show(re, "提示");
                return;
            }
            // The QR page is shown and polling starts only after a code was fetched.
            ShowPage("QrCode");
            QrCodeTimer.Start();
        }

        private void QrCodeTimer_Tick(object sender, EventArgs e)
        {
            if (!Vm.IsQrCodeScanned())
                return;
            // Polling stops before the login call, so a slow call or an open message box cannot
            // start overlapping attempts. After a failure polling stays off until the QR button is
            // clicked again.
            QrCodeTimer.Stop();
            string re = Vm.LoginByQrCode();
            if (re == null)
                LoginSuccess();
            else
                MessageBox.Show(re, "提示");
        }
        #endregion

        #region 区号
        private void btnAreaCodeShow_OnClick(object sender, RoutedEventArgs e)
        {
            // The area-code list is fetched once, on first open.
            if (Vm.AreaCodeListSource.Count == 0)
                Vm.GetAreaCodeList();
            // The overlay hides the page panels without changing CurrentPage, so back or a
            // selection can return to that page.
            LoginDockPanel.Visibility = Visibility.Collapsed;
            CodeDockPanel.Visibility = Visibility.Collapsed;
            AreaCodeDockPanel.Visibility = Visibility.Visible;
            MainWindow.Instance.Vm.IsBakcVisibility = true;
        }

        private void ToSearchButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
        }

        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            PhoneBookGrid.Visibility = Visibility.Visible;
            SearchGrid.Visibility = Visibility.Collapsed;
            Vm.HaveSearch = false;
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            // An empty search box clears the results instead of searching.
            if (string.IsNullOrWhiteSpace(SearchTextBox.Text))
                Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<AreaCode>();
            else
                Vm.SearchPeople(SearchTextBox.Text);
        }

        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AreaCode item = (sender as Label).Tag as AreaCode;
            // The chosen code becomes CurrentAreaCode, which CheckMobile and later requests use.
            // Marking the event handled stops further handling of the click, and ShowPage closes
            // the overlay.
            Vm.CurrentAreaCode = item.code;
            e.Handled = true;
            ShowPage(CurrentPage);
        }
        #endregion
    }
}
