/*
 * Collects a name and a phone number for a new friend, checks them, and asks the view model to add
 * the friend. The content area switches panels by collapsing every child of ContentGrid and then
 * showing one of them: either the add form or the area code picker, which has its own search view.
 * The chosen area code is kept in the view model and decides which phone format check runs. On
 * success the friend's name and id go out through AddFriendEvent and the window closes. Init
 * should run before each showing to set the owner and clear the inputs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;
using _3DMeetingBar.UI.Windows.ViewModels.PhoneBook;
using _3DMeetingBar.Utilities;
using _3DMeetingBar.Services.Entities.Normal;

namespace _3DMeetingBar.UI.Windows.Views.PhoneBook
{
    /// <summary>
    /// AddFriendsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriendsWindow
    {
        private static AddFriendsWindow m_Instance;

        internal static AddFriendsWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new AddFriendsWindow();
                }
                return m_Instance;
            }
        }

        internal AddFriendsWindowVm Vm { get; set; }

        public AddFriendsWindow()
        {
            InitializeComponent();
            Vm = new AddFriendsWindowVm();
            this.DataContext = Vm;
            // Registered with handledEventsToo set to true, so List_MouseWheel still runs when a
            // child control inside the scroll viewer has already marked the wheel event handled.
            ContentScrollViewer.AddHandler(UserControl.MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, showing a message: the name is
        /// present, the trimmed name has at most 8 characters, the phone number is present, and
        /// then the number has the right format for the selected area code.
        /// </summary>
        private void AddFriendButton_OnClick(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(NameTextBox.Text))
            {
                MessageBox.Show("请输入姓名", "提示");
                return;
            }
            else if (NameTextBox.Text.Trim().Length > 8)
            {
                MessageBox.Show("姓名为1-8个字", "提示");
                return;
            }
            else if (string.IsNullOrWhiteSpace(MobileTextBox.Text))
            {
                MessageBox.Show("请输入手机号码", "提示");
                return;
            }
            else
            {
                // Only area codes 86, 852, 853 and 886 get a format check. Any other code goes
                // straight to the add call with the trimmed number unchecked.
                switch (Vm.CurrentAreaCode)
                {
                    case "86":
                        if (!StringUtility.CheckMobile(MobileTextBox.Text.Trim()))
                        {
                            MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "852":
                        if (!StringUtility.isHKPhoneLegal(MobileTextBox.Text.Trim()))
                        {
                            MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "853":
                        if (!StringUtility.isAMPhoneLegal(MobileTextBox.Text.Trim()))
                        {
                            MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    case "886":
                        if (!StringUtility.isTWPhoneLegal(MobileTextBox.Text.Trim()))
                        {
                            MessageBox.Show("请输入正确的手机号", "提示");
                            return;
                        }
                        break;
                    default:
                        break;

                }
                string userId;
                // Commas are stripped from the nickname, the same way the friend card views strip
                // them while a name is being edited.
                var nickName = NameTextBox.Text.Trim().Replace(",", "");
                // AddFriend returns null on success and puts the new friend's id in userId. Any
                // other return value is an error text that is shown to the user, and the window
                // stays open.
                var msg = Vm.AddFriend(MobileTextBox.Text.Trim(), nickName, out userId);
                if (msg == null)
                {
                    AddFriendFunc(nickName, userId);
                    this.Close();
                }
                else
                {
                    MessageBox.Show(msg, "提示");
                }
                
            }
        }
        private void IsNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects a piece of typed text when it holds any character other than digits, '.' or
            // '-'. Typing "5" passes; typing "a" is blocked because the event is marked handled.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        internal bool Init()
        {
            Owner = MainWindow.Instance;
            NameTextBox.Text = "";
            MobileTextBox.Text = "";
            return true;
        }

        internal delegate void AddFriendEventHandler(string nickName, string friendId);
        internal event AddFriendEventHandler AddFriendEvent;
        /// <summary>
        /// Raises AddFriendEvent only when something has subscribed. With no subscriber, the
        /// successful add is not reported anywhere.
        /// </summary>
        private void AddFriendFunc(string nickName, string friendId)
        {
            if (AddFriendEvent != null)
                AddFriendEvent(nickName, friendId);
        }

        /// <summary>
        /// 选择区号
        /// </summary>
        private void btnAreaCodeShow_OnClick(object sender, RoutedEventArgs e)
        {
            // Asks the view model for the area code list every time the picker opens, then shows
            // only the picker panel.
            Vm.GetAreaCodeList();
            foreach (UIElement item in ContentGrid.Children)
            {
                item.Visibility = Visibility.Collapsed;
            }
            AreaCodeDockPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 点击搜索
        /// </summary>
        private void ToSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            SearchTextBox.Focus();
        }
        /// <summary>
        /// 退出搜索
        /// </summary>
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clearing the text fires SearchTextBox_TextChanged right away, which switches to the
            // search view and sets HaveSearch. The lines after it must run last to undo that and
            // return to the full list.
            SearchTextBox.Text = "";
            PhoneBookGrid.Visibility = Visibility.Visible;
            SearchGrid.Visibility = Visibility.Collapsed;
            Vm.HaveSearch = false;
        }
        /// <summary>
        /// 搜索输入框改变 开始搜索
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PhoneBookGrid.Visibility = Visibility.Collapsed;
            SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            var input = SearchTextBox.Text;
            // Blank or whitespace input shows an empty result list instead of running a search.
            if (string.IsNullOrWhiteSpace(input))
            {
                Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<AreaCode>();
                return;
            }
            //搜索
            Vm.SearchPeople(input);
        }
        /// <summary>
        /// 区号列表点击
        /// </summary>
        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each area code entry is a Label whose Tag holds its AreaCode, and the handler relies
            // on that to read the code.
            var acItem = ((Label)sender).Tag as AreaCode;
            Vm.CurrentAreaCode = acItem.code;
            e.Handled = true;
            foreach (UIElement item in ContentGrid.Children)
            {
                item.Visibility = Visibility.Collapsed;
            }
            dpAddF.Visibility = Visibility.Visible;
        }

        private void List_MouseWheel(object sender, MouseWheelEventArgs e)//滚轮滚动时执行
        {
            // Scrolls against the wheel delta: with an offset of 300 and a delta of +120, the new
            // offset is 180.
            try
            {
                (sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
            }
            catch (System.Exception ee)
            {
                System.Console.WriteLine(ee.Message);
            }
        }

        /// <summary>
        /// Every show or hide resets the content area to the add form and closes the picker.
        /// </summary>
        private void WindowBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            dpAddF.Visibility = Visibility.Visible;
            AreaCodeDockPanel.Visibility = Visibility.Collapsed;
        }
    }
}
