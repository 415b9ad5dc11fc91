/*
 * Shows one friend's details in a window of its own that the user can drag, with the same rename
 * and delete steps as FriendCardsViewUC. Closing never destroys the window: OnClosing hides it and
 * cancels the close, so the shared instance can be shown again after Init loads another friend. A
 * successful delete closes, and so hides, the window. A rename commits when the mouse is released
 * or the name box loses focus, whichever comes first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.UI.Windows.ViewModels.PhoneBook;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.Windows.Views.Nornal;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;

namespace _3DMeetingBar.UI.Windows.Views.PhoneBook
{
    /// <summary>
    /// FriendCardsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FriendCardsWindow
    {
        private static FriendCardsWindow m_Instance;

        internal static FriendCardsWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FriendCardsWindow();
                }
                return m_Instance;
            }
        }

        internal FriendCardsWindowVm Vm { get; set; }

        public FriendCardsWindow()
        {
            InitializeComponent();

            Vm = new FriendCardsWindowVm();
            this.DataContext = Vm;
        }

        internal delegate void UpdateFriendEventHander(string type, string id, string value);

        private void DeleteFriendButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Here the confirm dialog is owned by this window, so it stays above this window while
            // it is open as a modal dialog.
            MessageHowWindow.Instance.Owner = this;
            MessageHowWindow.Instance.ShowDialog();
            var result = MessageHowWindow.Instance.Mbr;
            if (result == MessageBoxResult.Yes)
            {
                var errMessage = Vm.DeleteFriend();
                if (errMessage == null)
                {
                    UpdateFriendFunc("0",Vm.Id, null);
                    // Goes through OnClosing, so the window is only hidden.
                    this.Close();
                }
                else
                {
                    MessageBox.MessageBox.Show(errMessage, "提示");
                }
            }
            
        }

        private void AddFriendButton_OnClick(object sender, RoutedEventArgs e)
        {
            Vm.AddFriend();
        }

        private void ChangeNicknameButton_OnClick(object sender, RoutedEventArgs e)
        {
            Vm.IsEdit = true;
            NameTextBox.Text = Vm.Name;
        }

        private void WindowBase_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // IsEdit is cleared first, so the rename commits once even when this handler and
            // NameTextBox_LostKeyboardFocus both fire.
            if (Vm.IsEdit)
            {
                Vm.IsEdit = false;
                // Unchanged or blank text just leaves edit mode. Otherwise the trimmed name goes
                // to the view model, which returns null on success or an error text to show.
                if (NameTextBox.Text == Vm.Name)
                    return;
                if (string.IsNullOrWhiteSpace(NameTextBox.Text))
                    return;
                var msg = Vm.UpdateFriendName(NameTextBox.Text.Trim());
                if (msg == null)
                    UpdateFriendFunc("1",Vm.Id, NameTextBox.Text.Trim());
                else
                    MessageBox.MessageBox.Show(msg,"提示");
            }
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Strips commas from every edit of the name box, so no name sent by a rename contains
            // one.
            NameTextBox.Text = NameTextBox.Text.Replace(",", "");
        }
        private void NameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same commit steps as WindowBase_MouseLeftButtonUp, run when focus leaves the name
            // box.
            if (Vm.IsEdit)
            {
                Vm.IsEdit = false;
                if (NameTextBox.Text == Vm.Name)
                    return;
                if (string.IsNullOrWhiteSpace(NameTextBox.Text))
                    return;
                var msg = Vm.UpdateFriendName(NameTextBox.Text.Trim());
                if (msg == null)
                    UpdateFriendFunc("1", Vm.Id, NameTextBox.Text.Trim());
                else
                    MessageBox.MessageBox.Show(msg, "提示");
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this event guarantees, so pressing
            // on the grid lets the user move the window.
            this.DragMove();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Hiding and cancelling keeps the single instance alive, so every Close() in this
            // window, from the close button or a delete, only hides it.
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 从递归列表进入详情
        /// </summary>
        internal bool Init(string id, int type = 0)
        {
            // Loads the friend for one id, with type defaulting to 0, then resets edit mode and
            // makes the main window the owner before the window is shown.
            Vm.GetFriendDetail(new List<string>(){id},type);
            Vm.IsEdit = false;
            Owner = MainWindow.Instance;
            return true;
        }
        /// <summary>
        /// 手机书详情初始化
        /// </summary>
        internal bool Init(PhoneBookItem ItemData)
        {
            // Only resets edit mode and reports success.
            Vm.IsEdit = false;

            return true;
        }

        #region 更新好友名称、删除刷新联系人列表


        private void UpdateFriendFunc(string type, string id, string value)
        {
        }

        #endregion
    }
}
