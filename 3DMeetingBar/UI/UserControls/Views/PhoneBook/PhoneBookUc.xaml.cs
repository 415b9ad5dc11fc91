/*
 * Shows the contact list with a search mode and a detail pane. One lazily created instance listens
 * to the main window's menu-change event. Choosing "PhoneBook" refreshes through Init and adds the
 * instance to the main content panel; any other menu aborts the view model's pending request and
 * stops the spinner. Init reloads only when the view model reports a version change. The view
 * model's completion callback then stops the spinner and shows the current contact's card through
 * ListView_Loaded. Row clicks and the card's UpdateFriendEvent keep the shared FriendCardsViewUC
 * in gdDeatil, the row highlight and Vm.CurrentItem in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.UserControls.ViewModels.PhoneBook;
using _3DMeetingBar.UI.Windows.Views;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using _3DMeetingBar.Utilities;
using CefSharp;

namespace _3DMeetingBar.UI.UserControls.Views.PhoneBook
{
    /// <summary>
    /// PhoneBookUc.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneBookUc : UserControl
    {
        private static PhoneBookUc m_Instance;
        /// <summary>
        /// Created on first access and reused after that; the menu handler places this same
        /// instance in the main window.
        /// </summary>
        internal static PhoneBookUc Instance {
            get {
                if (m_Instance == null) {
                    m_Instance = new PhoneBookUc();
                }
                return m_Instance;
            }
        }

        internal PhoneBookUcVm Vm { get; set; }
        public PhoneBookUc() {
            InitializeComponent();
            // The view model calls this back when it finishes loading: the spinner is hidden and
            // the card of the current contact is shown.
            this.Vm = new PhoneBookUcVm(() => { this.loadingUc.Stop(); ListView_Loaded(null, null); });
            this.DataContext = this.Vm;
            // Passing true for handledEventsToo means wheel scrolling still reaches both scroll
            // viewers when inner list controls have already marked the event handled.
            this.ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
            this.SearchScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
            MainWindow.Instance.MainMenuChangedEvent -= MainMenuChaned;
            MainWindow.Instance.MainMenuChangedEvent += MainMenuChaned;
        }
        //添加好友
        private void AddFriendsButton_OnClick(object sender, RoutedEventArgs e) {
            if (AddFriendsWindow.Instance.Init()) {
                // Removing before adding keeps the view model's handler attached only once,
                // however often the dialog is opened.
                AddFriendsWindow.Instance.AddFriendEvent -= Vm.GetFriendDetail;
                AddFriendsWindow.Instance.AddFriendEvent += Vm.GetFriendDetail;
                AddFriendsWindow.Instance.ShowDialog();
            }
        }
        #region 搜索相关操作
        //显示搜索栏
        private void ToSearchButton_OnClick(object sender, RoutedEventArgs e) {
            this.PhoneBookGrid.Visibility = Visibility.Collapsed;
            this.SearchGrid.Visibility = Visibility.Visible;
            this.SearchTextBox.Focus();
        }
        //取消搜索
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e) {
            // Clearing a non-empty box raises TextChanged, which shows the search grid and sets
            // HaveSearch to true; the following lines run afterwards and undo that, so they must
            // stay after this one.
            this.SearchTextBox.Text = "";

            this.PhoneBookGrid.Visibility = Visibility.Visible;
            this.SearchGrid.Visibility = Visibility.Collapsed;

            Vm.HaveSearch = false;
        }
        //搜索内容发生改变
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            this.PhoneBookGrid.Visibility = Visibility.Collapsed;
            this.SearchGrid.Visibility = Visibility.Visible;
            Vm.HaveSearch = true;
            string searchContent = this.SearchTextBox.Text;
            // Blank or whitespace text shows an empty result list without querying the view model.
            if (string.IsNullOrWhiteSpace(searchContent)) {
                Vm.SearchListSource = new ObservableCollection<PhoneBookItem>();
            } else {
                Vm.SearchPeople(searchContent);
            }
        }
        #endregion

        private void PhoneBookItemBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Label label = (Label)sender;
            PhoneBookItem item = label.Tag as PhoneBookItem;
            // Clicking the contact that is already selected does nothing, and the event is left
            // unhandled.
            if (item == null || Vm.CurrentItem == item) return;
            // The card is swapped and CurrentItem updated only when the card's Init succeeds; the
            // row highlight below moves either way.
            if (FriendCardsViewUC.Instance.Init(item.id, 0)) {

                this.gdDeatil.Children.Clear();
                FriendCardsViewUC.Instance.UpdateFriendEvent -= UpdateFriendItem;
                FriendCardsViewUC.Instance.UpdateFriendEvent += UpdateFriendItem;
                this.gdDeatil.Children.Add(FriendCardsViewUC.Instance);
                Vm.CurrentItem = item;
            }
            e.Handled = true;
            // Only the label in currentLB is highlighted: the old one goes transparent and the
            // clicked one gets the light colour (242, 243, 248).
            if (currentLB != null) {
                if (!currentLB.Equals(label)) {
                    currentLB.Background = Brushes.Transparent;
                    label.Background = new SolidColorBrush(Color.FromArgb(255, 242, 243, 248));
                    currentLB = label;
                }
            } else {
                label.Background = new SolidColorBrush(Color.FromArgb(255, 242, 243, 248));
                currentLB = label;
            }
        }
        //按钮触发初始化方法
        private void RefurbishButton_OnClick(object sender, RoutedEventArgs e) {
            this.Init(true);
        }
        //对通讯录列进行初始化操作
        internal bool Init(bool IsRefurbish = false) {
            // GetVersion is called on every Init; when IsRefurbish is false its result is ignored
            // and Init returns true without reloading.
            bool versionChanged = Vm.GetVersion();
            if (IsRefurbish)
                if (versionChanged) {
                    this.gdDeatil.Children.Clear();
                    this.loadingUc.Start();
                    // A null result counts as success: search is reset and true is returned, so
                    // the menu handler adds the control. A non-null result returns false and the
                    // control is not added.
                    string res = Vm.GetPhoneBookList();

                    if (res == null) {
                        CancelSearchButton_OnClick(null, null);
                        return true;
                    } else {
                        return false;
                    }
                } else
                    return true;
            return true;
        }
        /// <summary>
        /// 主菜单切换事件
        /// </summary>
        /// <param name="type"></param>
        private void MainMenuChaned(string type) {
            if (type == "PhoneBook") {
                // Whether the control goes into the main content panel depends on Init's result.
                if (this.Init(true)) MainWindow.Instance.ContentDockPanel.Children.Add(Instance);
            }
            else {
                // The null-conditional call covers the case where no request is pending; the field
                // is then cleared.
                Vm.restRequest?.Abort();
                Vm.restRequest = null;
                this.loadingUc.Stop();
            }
        }

        #region 下载到手机

        internal delegate void DownloadEventHandler();
        internal event DownloadEventHandler DownloadEvent;

        private void DownloadFunc() {
            DownloadEvent?.Invoke();
        }

        #endregion

        /// <summary>
        /// Row label that is currently highlighted; null until the first row click.
        /// </summary>
        private Label currentLB;

        #region FriendCardsView交互

        /// <summary>
        /// Code "1" renames contact id: the nickname becomes value and the group is recomputed from
        /// its first character, or "#" if value is blank. Code "0" removes the contact, clears the
        /// detail pane and selects the first remaining contact, or null. First throws if no item
        /// has the id.
        /// </summary>
        private void UpdateFriendItem(string type, string id, string value) {
            switch (type) {
                case "1":
                    PhoneBookItem resultItem = Vm.PhoneBookListSource.First(it => it.id == id);

                    resultItem.nickName = value;
                    string groupName;
                    if (!string.IsNullOrWhiteSpace(value))
                        groupName = value.Substring(0, 1).GetFirstLetter();
                    else {
                        groupName = "#";
                    }

                    resultItem.groupName = groupName;
                    break;
                case "0":
                    Vm.PhoneBookListSource.Remove(Vm.PhoneBookListSource.First(it => it.id == id));
                    // An emptied list switches the view model to its no-friends state.
                    if (Vm.PhoneBookListSource.Count() == 0) Vm.HaveFriends = false;

                    this.gdDeatil.Children.Clear();

                    if (Vm.PhoneBookListSource != null && Vm.PhoneBookListSource.Count > 0) {
                        Vm.CurrentItem = Vm.PhoneBookListSource.First();
                    }
                    else {
                        Vm.CurrentItem = null;
                    }

                    break;
                default:
                    break;
            }
            // Redraws the card for whatever item is current after either change.
            ListView_Loaded(null, null);
        }

        #endregion
        private void List_MouseWheel(object sender, MouseWheelEventArgs e) {
            try {
                (sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Also serves as the view model's load-complete callback and runs after UpdateFriendItem;
        /// it does nothing when no item is current.
        /// </summary>
        public void ListView_Loaded(object sender, RoutedEventArgs e) {
            var item = Vm.CurrentItem;
            if (item == null) return;
            if (FriendCardsViewUC.Instance.Init(item.id, 0)) {
                this.gdDeatil.Children.Clear();
                FriendCardsViewUC.Instance.UpdateFriendEvent -= UpdateFriendItem;
                FriendCardsViewUC.Instance.UpdateFriendEvent += UpdateFriendItem;
                this.gdDeatil.Children.Add(FriendCardsViewUC.Instance);
            }
        }
    }
}
