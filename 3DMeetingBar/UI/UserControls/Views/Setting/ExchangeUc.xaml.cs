/*
 * Activates a meeting room with a code, and renews an existing room, on two tabs. Init must run
 * first: it clears the text boxes, reloads the user detail into ServicesManagers.UserDetail, and
 * sets Vm.HaveCompany from whether the user has a company group id, loading company info when one
 * exists. HaveCompany then decides whether activation adds a room to the existing company
 * (Vm.AddRoom with Vm.CompanyID) or sends a company name together with the room (Vm.ActivateRoom).
 * The view model calls return null on success and an error text otherwise, and on success the main
 * window switches back to the MeetingBar view. Text and selection events enable each submit button
 * only when its required inputs are present.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using _3DMeetingBar.Services;
    using _3DMeetingBar.Services.Functions;
    using ViewModels.Setting;
    using _3DMeetingBar.Services.Entities.PhoneBook;
    using _3DMeetingBar.Services.Entities.Common;
    using _3DMeetingBar.Utilities;
    using Windows.Models.MeetingBar;
    using Views.Group;
    using MessageBox = Styles.CustomControl.MessageBox.MessageBox;


    /// <summary>
    /// ExchangeUc.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeUc : UserControl
    {
        private static ExchangeUc m_Instance;

        internal ExchangeUcVm Vm { get; set; }

        public static ExchangeUc Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ExchangeUc();
                return m_Instance;
            }
        }

        public ExchangeUc()
        {
            InitializeComponent();
            Vm = new ExchangeUcVm();
            this.DataContext = Vm;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabSelect = sender as TabControl;
            // Selecting the tab at index 1 reloads the meeting rooms every time it is chosen.
            if (tabSelect.SelectedIndex == 1)
            {
                Vm.GetMeetingRoom();
            }
        }
        /// <summary>
        /// 激活
        /// </summary>
        private void ExchangeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
           
            // Enabled only when the room name and the code are non-blank and either the user
            // already has a company or a company name was typed; for example, with HaveCompany
            // false and an empty company name, the button stays disabled.
            if (!string.IsNullOrWhiteSpace(RoomNameTextBox.Text) && !string.IsNullOrWhiteSpace(ExchangeCodeTextBox.Text) &&
                (Vm.HaveCompany||(string.IsNullOrWhiteSpace(CompanyNameTextBox.Text)==false)))
            {
                ExchangeButton.IsEnabled = true;
            }
            else
            {
                ExchangeButton.IsEnabled = false;
            }
           
        }

        private void ExchangeButton_Click(object sender, RoutedEventArgs e)
        {
            string result = string.Empty;
            if (Vm.HaveCompany==true)
            {
                // Checks the raw text length, spaces included, while the value sent to AddRoom is
                // the trimmed text.
                if (ExchangeCodeTextBox.Text.Length != 32)
                {
                    MessageBox.Show("激活码为32个字符组成，请输入正确的激活码。", "提示");
                    return;
                }
                else
                {
                   result= Vm.AddRoom(Vm.CompanyID, RoomNameTextBox.Text.Trim(), ExchangeCodeTextBox.Text.Trim());
                }
            }
            else
            {
                // Without a company, this branch checks only minimum lengths of 2 characters for
                // the company and room names; the code's length is not checked here, and the upper
                // limits named in the messages are not checked either.
                if (CompanyNameTextBox.Text.Length < 2)
                {
                    MessageBox.Show("公司名称为2-25个字符组成，请输入正确的公司名称。", "提示");
                    return;
                }
                else if (RoomNameTextBox.Text.Length < 2)
                {
                    MessageBox.Show("会议室名称为2-16个字符组成，请输入正确的会议室名称。", "提示");
                    return;
                }
                result=Vm.ActivateRoom(CompanyNameTextBox.Text.Trim(), RoomNameTextBox.Text.Trim(), ExchangeCodeTextBox.Text.Trim());

            }
           // A null result means success for both AddRoom and ActivateRoom; any other string is
           // shown as it is.
           if(result==null)
            {
                MessageBox.Show("激活成功", "提示");
                MainWindow.Instance.ContentDockPanel.Children.Clear();
                MainWindow.Instance.MeetingBarRadioButton.IsChecked = true;
                MainWindow.Instance.MainMenuChangedFunc("MeetingBar");
                // After activation, the company view's data is reloaded so that it includes the
                // new room.
                ManagerCompnayMeetingUc.Instance.Vm.GetCompanyInfo();
            }
           else
            {
                MessageBox.Show(result, "提示");
            }
        }
        /// <summary>
        /// 续费
        /// </summary>
        private void ContinuationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ContinuationButtonState();
        }

        private void RoomComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the event handled so it does not bubble up to the TabControl's
            // SelectionChanged handler, where the sender is the TabControl and index 1 would
            // reload the rooms again.
            e.Handled = true;
            ContinuationButtonState();
        }

        private void ContinuationButton_Click(object sender, RoutedEventArgs e)
        {
            string RoomId;
            // With no room selected, the click returns silently; ContinuationButtonState normally
            // keeps the button disabled in that case.
            if (RoomComboBox.SelectedItem != null)
            {
                // Assumes that the combo box items are MeetingRoomItem objects.
                var item = RoomComboBox.SelectedItem as MeetingRoomItem;
                RoomId = item.MeetingRoomId;
                if ( ContinuationCodeTextBox.Text.Length != 32)
                {
                    MessageBox.Show("激活码为32个字符组成，请输入正确的激活码。", "提示");
                    return ;
                }
            }
            else
            {
                return ;
            }

           // RenewRoom follows the same convention of null on success; unlike activation, the
           // company info is not reloaded afterwards.
           string result= Vm.RenewRoom( RoomId, ContinuationCodeTextBox.Text.Trim());
            if (result == null)
            {
                MessageBox.Show("激活成功", "提示");
                MainWindow.Instance.ContentDockPanel.Children.Clear();
                MainWindow.Instance.MeetingBarRadioButton.IsChecked = true;
                MainWindow.Instance.MainMenuChangedFunc("MeetingBar");
            }
            else
            {
                MessageBox.Show(result, "提示");
            }
        }
        internal bool Init()
        {
            RoomNameTextBox.Text = "";
            ExchangeCodeTextBox.Text = "";
            ContinuationCodeTextBox.Text = "";
            // A null response, or any head code other than 200, makes Init return false after the
            // text boxes have already been cleared.
            var restRequest = NornalFunc.Instance.GetUserDetail("");
            if (restRequest == null || restRequest.Head.Code != 200)
            {
                return false;
            }
            // Stored globally, so other code that reads ServicesManagers.UserDetail sees the
            // refreshed data.
            ServicesManagers.UserDetail = restRequest.Body;
            // A blank companyGroupId means the user has no company yet, so a company name must be
            // typed before activation.
            if (string.IsNullOrWhiteSpace(ServicesManagers.UserDetail.companyGroupId))
            {
                Vm.HaveCompany = false;
                CompanyNameTextBox.Text = "";
            }
            else
            {
                Vm.HaveCompany = true;
                string result = Vm.GetCompanyInfo();
                // GetCompanyInfo returns null on success; on failure, its message is shown and
                // Init reports false.
                if (result != null)
                {
                    MessageBox.Show(result, "提示");
                    return false;
                }
            }
            return true;
        }

        private void ContinuationButtonState()
        {
            // SelectedIndex of -1 means no room is chosen; the button needs both a non-blank code
            // and a selection.
            if (string.IsNullOrWhiteSpace(ContinuationCodeTextBox.Text) || RoomComboBox.SelectedIndex == -1)
            {
                ContinuationButton.IsEnabled = false;
            }
            else
            {
                ContinuationButton.IsEnabled = true;
            }
        }
    }
}
