/*
 * Shows one friend's details and lets the user rename or delete that friend. Each change is
 * reported through UpdateFriendEvent with a type code: "0" for a delete with a null value, and "1"
 * for a rename with the new trimmed name. The view model loads the details and carries out the
 * delete and the rename, returning null on success or an error text to show. Renaming is a
 * two-step edit mode: ChangeNicknameButton_OnClick enters it, and a mouse release or the name box
 * losing focus commits it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.UI.Windows.ViewModels.PhoneBook;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using System.Collections.Generic;
using _3DMeetingBar.UI.Windows.Views.Nornal;

namespace _3DMeetingBar.UI.Windows.Views.PhoneBook
{
    /// <summary>
    /// FriendCardsViewUC.xaml 的交互逻辑
    /// </summary>
    public partial class FriendCardsViewUC
    {
        private static FriendCardsViewUC m_Instance;

        internal static FriendCardsViewUC Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FriendCardsViewUC();
                }
                return m_Instance;
            }
        }

        internal FriendCardsWindowVm Vm { get; set; }

        public FriendCardsViewUC()
        {
            InitializeComponent();

            Vm = new FriendCardsWindowVm();
            this.DataContext = Vm;
        }

        internal delegate void UpdateFriendEventHander(string type, string id, string value);
        /// <summary>
        /// Declared as a delegate field rather than an event, so assigning to it with = replaces
        /// any earlier handler.
        /// </summary>
        internal UpdateFriendEventHander UpdateFriendEvent;

        private void DeleteFriendButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The confirmation dialog is shared and modal, and its Mbr result is read only after
            // ShowDialog returns.
            MessageHowWindow.Instance.Owner = MainWindow.Instance;
            MessageHowWindow.Instance.ShowDialog();
            var result = MessageHowWindow.Instance.Mbr;
            if (result == MessageBoxResult.Yes)
            {
                var errMessage = Vm.DeleteFriend();
                if (errMessage == null)
                {
                    UpdateFriendFunc("0",Vm.Id, null);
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
            // IsEdit is cleared before anything else. Whichever of this handler and
            // NameTextBox_LostKeyboardFocus runs first commits the rename, and the other finds
            // nothing to do.
            if (Vm.IsEdit)
            {
                Vm.IsEdit = false;
                // Unchanged or blank text ends edit mode without an update. The comparison is
                // untrimmed, so " Bob" against "Bob" counts as a change and is sent as "Bob".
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
            // Removes every comma as the user types, keeping names comma-free like the ones
            // created in AddFriendsWindow.
            NameTextBox.Text = NameTextBox.Text.Replace(",", "");
        }
        private void NameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same commit steps as WindowBase_MouseLeftButtonUp, so a rename also ends when the
            // focus leaves the name box.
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


        /// <summary>
        /// 从递归列表进入详情
        /// </summary>
        internal bool Init(string id, int type = 0)
        {
            // Wraps the single id in a list and passes type through unchanged, with 0 as the
            // default. Leaving edit mode keeps an unfinished rename from carrying over to the next
            // friend.
            Vm.GetFriendDetail(new List<string>() { id }, type);
            Vm.IsEdit = false;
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
            if (UpdateFriendEvent != null)
                UpdateFriendEvent(type, id, value);
        }

        #endregion
    }
}
