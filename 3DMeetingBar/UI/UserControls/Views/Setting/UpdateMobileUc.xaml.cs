/*
 * Lets the user change the account's mobile number: pick an area code from a searchable list,
 * request a verification code, then submit the number and code. Requesting and submitting repeat
 * the same checks: the number must not be blank, and for area codes 86, 852, 853 and 886 its
 * format is checked by StringUtility. Other codes accept any non-blank text. A successful request
 * starts a one-second timer that counts the view model's SendIdCodeTime down and then re-enables
 * the code button through IsGetIdCode. Init clears the inputs, and a successful change closes the
 * main window.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.ViewModels.Setting;
using _3DMeetingBar.Utilities;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    /// <summary>
    /// UpdateMobileUc.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateMobileUc : UserControl
    {
        private static UpdateMobileUc m_Instance;
        public static UpdateMobileUc Instance
        {
            get
            {
                if (m_Instance == null) m_Instance = new UpdateMobileUc();

                return m_Instance;
            }
        }

        internal UpdateMobileUcVm Vm { get; set; }

        public UpdateMobileUc()
        {
            InitializeComponent();
            this.Vm = new UpdateMobileUcVm();
            this.DataContext = this.Vm;

            // Loaded once per instance; the shared Instance keeps the list for later showings.
            Vm.GetAreaCodeList();//获取区号列表

            SendIdCodeTimer = new DispatcherTimer();//发送验证码定时器
            SendIdCodeTimer.Stop();
            // The timer ticks every second but runs only after a successful code request starts
            // it.
            SendIdCodeTimer.Interval = TimeSpan.FromSeconds(1);
            SendIdCodeTimer.Tick += SendIdCodeTimer_Tick;
        }

        //验证码定时器
        DispatcherTimer SendIdCodeTimer;

        //获取验证码
        private void SetIdCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(MobileTextBox.Text))
            {
                MessageBox.Show("请输入手机号码", "提示");
                return;
            }

            // The area code chosen in the list selects the validator; for example, "852" uses
            // isHKPhoneLegal.
            switch (Vm.CurrentAreaCode) {
                case "86":
                    if (!StringUtility.CheckMobile(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "852":
                    if (!StringUtility.isHKPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "853":
                    if (!StringUtility.isAMPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "886":
                    if (!StringUtility.isTWPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                default:
                    break;
            }

            // The trimmed input is compared with the account's current mobile so that no code is
            // requested for the same number.
            if (MobileTextBox.Text.Trim() == ServicesManagers.UserDetail.mobile)
            {
                MessageBox.Show("请输入新的手机号", "提示");
                return;
            }

            // A null return means the code was sent; any other string is an error message shown to
            // the user, and the countdown is not started.
            var res = Vm.GetIdCode(MobileTextBox.Text.Trim(), CodeType.CHANGE_MOBILE);
            if (res == null)
            {
                SendIdCodeTimer.Start();
            }
            else
            {
                MessageBox.Show(res, "提示");
            }
        }
        //提交更改手机号
        private void UpdateMobileButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(MobileTextBox.Text))
            {
                MessageBox.Show("请输入新手机号", "提示");
                return;
            }

            switch (Vm.CurrentAreaCode) {
                case "86":
                    if (!StringUtility.CheckMobile(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "852":
                    if (!StringUtility.isHKPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "853":
                    if (!StringUtility.isAMPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                case "886":
                    if (!StringUtility.isTWPhoneLegal(MobileTextBox.Text.Trim())) {
                        MessageBox.Show("请输入正确的手机号", "提示");
                        return;
                    }
                    break;
                default:
                    break;
            }


            // Only checks that the code is not blank; whether it is correct is decided inside
            // UpdataMobile.
            if (string.IsNullOrWhiteSpace(IdCodeTextBox.Text))
            {
                MessageBox.Show("请输入手机验证码", "提示");
                return;
            }

            var res = Vm.UpdataMobile(MobileTextBox.Text.Trim(), IdCodeTextBox.Text.Trim());

            if (res == null)
            {
                MessageBox.Show("修改手机号成功，请重新登录","提示");
                
                // After a successful change the main window closes so the user signs in again with
                // the new number.
                MainWindow.Instance.Close();
            }
            else
            {
                MessageBox.Show(res, "提示");
            }
        }
        private void IsNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text containing any character other than digits, '.' and '-'; for
            // example, "7" passes and "a" is rejected.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        #region 手机号与验证码初始化

        internal bool Init()
        {
            // Shows the current number, clears the entered and last-sent numbers and enables the
            // code button; it always returns true.
            Vm.Mobile = ServicesManagers.UserDetail.mobile;
            Vm.SendCodeMobile = "";
            MobileTextBox.Text = "";
            IdCodeTextBox.Text = "";
            Vm.IsGetIdCode = true;

            return true;
        }

        //验证码倒计时效果
        private void SendIdCodeTimer_Tick(object sender, EventArgs e)
        {
            // The postfix decrement compares the old value. With SendIdCodeTime at 1, one tick
            // leaves 0 and the timer keeps running; the next tick sees 0, stops the timer,
            // re-enables the button and leaves -1.
            if (Vm.SendIdCodeTime-- <= 0)
            {
                SendIdCodeTimer.Stop();
                Vm.IsGetIdCode = true;
            }
        }

        #endregion

        #region 区号相关

        //跳转至搜索
        private void ToSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            SearchTextBox.Focus();
        }
        //取消搜索
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            // As in the other views, clearing the text raises TextChanged, which shows the search
            // grid; the lines below then restore the list view.
            SearchTextBox.Text = "";

            PhoneBookGrid.Visibility = Visibility.Visible;
            SearchGrid.Visibility = Visibility.Collapsed;

            Vm.HaveSearch = false;
        }
        //搜索内容发生改变
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            string searchContent = SearchTextBox.Text;
            if (string.IsNullOrWhiteSpace(searchContent))
            {
                // Blank text gives an empty result list without searching.
                Vm.SearchListSource = new ObservableCollection<AreaCode>();
            }
            else
            {
                Vm.SearchPeople(searchContent);
            }
        }
        //区号单项点击        
        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var label = (Label)sender;
            var item = label.Tag as AreaCode;

            // The chosen code drives the format checks in both button handlers; the lines below
            // then undo btnAreaCodeShow by showing every child of ContentGrid and hiding the area
            // code panel.
            Vm.CurrentAreaCode = item.code;
            e.Handled = true;

            foreach (UIElement child in ContentGrid.Children)
            {
                child.Visibility = Visibility.Visible;
            }

            AreaCodeDockPanel.Visibility = Visibility.Collapsed;




        }
        #endregion

        private void btnAreaCodeShow_OnClick(object sender, RoutedEventArgs e)
        {
            // Hides every child of ContentGrid so that only the area code panel is visible until a
            // code is picked.
            foreach (UIElement child in ContentGrid.Children)
            {
                child.Visibility = Visibility.Collapsed;
            }

            AreaCodeDockPanel.Visibility = Visibility.Visible;
        }
    }
}
