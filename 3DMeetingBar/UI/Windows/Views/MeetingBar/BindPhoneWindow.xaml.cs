/*
 * Lets the user bind a mobile number by picking an area code (with search), requesting a
 * verification code, and submitting the number with that code. All state is shared through Vm,
 * which is the DataContext, so the handlers only swap panels and call into it. After a code
 * request succeeds, a one-second timer counts down Vm.SendIdCodeTime and turns code requests back
 * on when it runs out. On a successful bind, the area code, number and a bind flag of "1" are
 * written into ServicesManagers.loginInfo, and DialogResult is set, which closes the dialog for
 * whoever opened it.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Styles.CustomControl;
using _3DMeetingBar.UI.UserControls.ViewModels.Nornal;
using _3DMeetingBar.Utilities;
using _3DMeetingBar.Services;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// BindPhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BindPhoneWindow : WindowBase
    {

        #region 属性
        /// <summary>
        /// View model bound as DataContext; it holds the selected area code, the area-code and
        /// search lists, the code-request flag and the countdown used below.
        /// </summary>
        internal LoginUcVm Vm { get; set; }
        #endregion

        #region 变量
        /// <summary>
        /// Created in the constructor and started only after Vm.GetIdCode succeeds. It stops itself
        /// in SendIdCodeTimer_Tick once the countdown runs out.
        /// </summary>
        private DispatcherTimer SendIdCodeTimer = null;
        /// <summary>
        /// Decides which panel PhoneBookItemBorder_PreviewMouseLeftButtonDown shows again after an
        /// area code is picked; "BindingMobile" restores the binding form.
        /// </summary>
        private string CurrentPage = "BindingMobile";

        #endregion

        public BindPhoneWindow()
        {
            InitializeComponent();
            Vm = new LoginUcVm();
            DataContext = Vm;
            // Code requests start enabled; the tick handler sets this back to true when the
            // countdown ends.
            Vm.IsGetIdCode = true;
            SendIdCodeTimer = new DispatcherTimer();
            SendIdCodeTimer.Stop();
            SendIdCodeTimer.Interval = TimeSpan.FromSeconds(1);
            SendIdCodeTimer.Tick += SendIdCodeTimer_Tick;
            // Fills the area-code list the picker panel shows; the search below filters that data
            // through Vm.SearchPeople.
            Vm.GetAreaCodeList();
        }
        #region 区号
        /// <summary>
        /// 点击区号更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAreaCodeShow_OnClick(object sender, RoutedEventArgs e)
        {
            // The picker replaces the binding form; choosing an entry swaps them back.
            BindingMobileDockPanel.Visibility = Visibility.Collapsed;
            AreaCodeDockPanel.Visibility = Visibility.Visible;
        }
        #endregion

        #region 搜素
        /// <summary>
        /// 检索入口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToSearchButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            SearchTextBox.Focus();
        }

        /// <summary>
        /// 取消搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            PhoneBookGrid.Visibility = Visibility.Visible;
            SearchGrid.Visibility = Visibility.Collapsed;
            Vm.HaveSearch = false;
        }

        /// <summary>
        /// 搜索文本改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing switches to the results grid even if the search button was not used first.
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            string keywords = SearchTextBox.Text;
            // Blank or whitespace-only text gives an empty result list instead of a search, so
            // clearing the box empties the results.
            if (string.IsNullOrWhiteSpace(keywords))
            {
                Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<AreaCode>();
            }
            else
            {
                Vm.SearchPeople(keywords);
            }
        }
        #endregion


        #region 绑定手机号
        /// <summary>
        /// 验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetBindingCodeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The same checks run again in BindingMobileButton_OnClick, so both the code request
            // and the bind use a number that passed validation.
            if (string.IsNullOrWhiteSpace(BindingMobileTextBox.Text))
            {
                MessageBox.MessageBox.Show("请输入手机号码", "提示");
            }
            else
            {
                // Only "86", "852", "853" and "886" get a format check; any other area code
                // accepts any non-blank number.
                switch (Vm.CurrentAreaCode)
                {
                    case "86":
                        //中国大陆
                        if (!StringUtility.CheckMobile(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "852":
                        //港澳台
                        if (!StringUtility.isHKPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "853":
                        //港澳台
                        if (!StringUtility.isAMPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "886":
                        //港澳台
                        if (!StringUtility.isTWPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    default:
                        break;
                }
                // GetIdCode returns null on success and an error message otherwise. The countdown
                // timer starts only on success.
                string error = Vm.GetIdCode(BindingMobileTextBox.Text.Trim(), CodeType.BINDING_MOBILE);
                if (error == null)
                {
                    SendIdCodeTimer.Start();
                }
                else
                {
                    MessageBox.MessageBox.Show(error, "提示");
                }
            }

        }

        /// <summary>
        /// 设置只能输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matches any character other than digits, '.' and '-'. For example, typing "a"
            // matches, so Handled is true and the character is dropped, while "5" or "-" gets
            // through.
            Regex re = new Regex("[^0-9.-]+");

            e.Handled = re.IsMatch(e.Text);
        }
        /// <summary>
        /// 绑定手机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BindingMobileButton_OnClick(object sender, RoutedEventArgs e)
        {

            // Repeats the number checks from the code request, because the text box may have
            // changed after the code was sent.
            if (string.IsNullOrWhiteSpace(BindingMobileTextBox.Text))
            {
                MessageBox.MessageBox.Show("请输入手机号码", "提示");
            }
            else
            {
                switch (Vm.CurrentAreaCode)
                {
                    case "86":
                        //中国大陆
                        if (!StringUtility.CheckMobile(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "852":
                        //港澳台
                        if (!StringUtility.isHKPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "853":
                        //港澳台
                        if (!StringUtility.isAMPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "886":
                        //港澳台
                        if (!StringUtility.isTWPhoneLegal(BindingMobileTextBox.Text.Trim()))
                        {
                            MessageBox.MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    default:
                        break;
                }
                if (string.IsNullOrWhiteSpace(BindingCodeTextBox.Text))
                {
                    MessageBox.MessageBox.Show("请输入验证码", "提示");
                }
                else
                {
                    // The trimmed number is sent, as for the code request and as stored in the login
                    // info below.
                    string error = Vm.WeChatBindingMobile(BindingMobileTextBox.Text.Trim(), BindingCodeTextBox.Text.Trim());

                    // WeChatBindingMobile follows the same convention: null means the bind
                    // succeeded.
                    if (error == null)
                    {
                        // These writes are what PersonInfoWindow reads after ShowDialog returns,
                        // to show the new number and the bound state.
                        ServicesManagers.IsPasswordLogin = false;

                        ServicesManagers.loginInfo.areaCode = Vm.CurrentAreaCode;
                        ServicesManagers.loginInfo.mobile = BindingMobileTextBox.Text.Trim();
                        ServicesManagers.loginInfo.bindMobile = "1";
                        // Setting DialogResult closes this window and makes ShowDialog return true
                        // to the caller.
                        DialogResult = true;
                    }
                    else
                    {
                        MessageBox.MessageBox.Show(error, "提示");
                    }
                }
            }


        }
        /// <summary>
        /// 绑定手机计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendIdCodeTimer_Tick(object sender, EventArgs e)
        {
            // Uses a postfix decrement, so the old value is compared. Starting from 1, the first
            // tick sees 1 and leaves 0; the next tick sees 0, stops the timer and leaves -1.
            if (Vm.SendIdCodeTime-- <= 0)
            {
                SendIdCodeTimer.Stop();
                Vm.IsGetIdCode = true;
            }
        }
        #endregion

        /// <summary>
        /// 区号选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each list item is expected to be a Label whose Tag carries its AreaCode.
            Label label = sender as Label;
            AreaCode item = label.Tag as AreaCode;
            // The chosen code selects which validation branch the two button handlers use.
            Vm.CurrentAreaCode = item.code;
            // Marks the click handled so the mouse event goes no further along the route.
            e.Handled = true;
            Console.WriteLine("选择了" + Vm.CurrentAreaCode);
            //回到绑定手机号的界面
            AreaCodeDockPanel.Visibility = Visibility.Collapsed;

            // Only "BindingMobile" restores a panel; any other value leaves both the picker and
            // the form collapsed.
            switch (CurrentPage)
            {
                case "BindingMobile":
                    BindingMobileDockPanel.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }


        }
    }
}
