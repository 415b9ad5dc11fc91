/*
 * A user control that shows a list of groups beside a detail pane, gdDeatil, which holds either
 * the shared group-members view for the selected group or a customization view. One lazily created
 * instance is subscribed to the main window's menu-change and mouse-down events. Choosing the
 * "Group" menu calls Init(true) and docks the instance; any other menu aborts the view model's
 * pending restRequest and stops the spinner. Init reloads the list through GroupUcVm only when
 * GetVersion returns true, and it wires the view model's BackEvent to GoBackFunc, which rebuilds
 * the detail pane. The create, delete and rename handlers call the view model, refresh with
 * Init(true), and then reselect the first search result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.Utilities;
using AForge.Controls;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.Windows.Views.Common;
using _3DMeetingBar.UI.Windows.Models.Common;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Data;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using _3DMeetingBar.UI.UserControls.Views.Nornal;
using System.Windows.Threading;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;
using GroupItem = _3DMeetingBar.UI.UserControls.Models.Group.GroupItem;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    /// GroupUc.xaml 的交互逻辑
    /// </summary>
    public partial class GroupUc : UserControl
    {
        /// <summary>
        /// Backing field of Instance. It is created on first access and reused afterwards, so every
        /// caller shares one control and its event subscriptions.
        /// </summary>
        private static GroupUc m_Instance;
        internal static GroupUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GroupUc();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// The view model is also set as DataContext in the constructor, so XAML bindings such as
        /// SearchListSource read from it. Assigning a new one through the setter does not update
        /// DataContext.
        /// </summary>
        private GroupUcVm _Vm;
        internal GroupUcVm Vm
        {
            get { return _Vm; }
            set { _Vm = value; }
        }

        /// <summary>
        /// IsEdit is true while a rename TextBox is open, and MainMouseDownFunc reads it to move
        /// focus away. oldborder remembers the last highlighted row so its background can be
        /// cleared on the next click.
        /// </summary>
        private bool IsEdit = false;
        GroupItem oldCurrentItem = null;
        Border oldborder = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public GroupUc()
        {
            InitializeComponent();
            // The view model receives loadingUc.Stop as a callback, so it can stop the spinner
            // that Init starts before calling GetGroupList.
            Vm = new GroupUcVm(loadingUc.Stop);
            this.DataContext = Vm;
            // The handler is registered with handledEventsToo set to true, so wheel events already
            // handled by inner list elements still scroll the outer ScrollViewer.
            ListScrollViewer.AddHandler(ScrollViewer.MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
            // The -= before += pattern, used throughout this control, keeps this instance's
            // handler from being attached twice.
            MainWindow.Instance.MainMenuChangedEvent -= MainMenuChaned;
            MainWindow.Instance.MainMenuChangedEvent += MainMenuChaned;
            MainWindow.Instance.MouseDown -= MainMouseDownFunc;
            MainWindow.Instance.MouseDown += MainMouseDownFunc;
        }

        /// <summary>
        /// 转化为可搜索对象
        /// </summary>
        private void ToSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A new empty collection drops earlier results before the search pane is shown.
            Vm.SearchListSource = new ObservableCollection<GroupItem>();
            SearchTextBox.Text = "";//搜索框清空
            Vm.HaveSearch = true;//进入搜索界面前需要将搜索框置空、搜索结果清空、设置grid显示模式
            SearchTextBox.Focus();
        }

        /// <summary>
        /// 创建
        /// </summary>
        private void AddGroupButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The limit of 50 is passed to CreateGroupWindow.Init, and the dialog opens only when
            // Init returns true.
            int PerMaxNumber = 50;
            if (CreateGroupWindow.Instance.Init(PerMaxNumber))
            {
                CreateGroupWindow.Instance.SelectedEvent -= PersonSelectedFunc;
                CreateGroupWindow.Instance.SelectedEvent += PersonSelectedFunc;// 调用子窗口的方法
                CreateGroupWindow.Instance.Owner = MainWindow.Instance;
                // ShowDialog blocks until the dialog closes. On success, PersonSelectedFunc sets
                // DialogResult, which closes it; after that the list is refreshed and the first
                // search result is selected.
                CreateGroupWindow.Instance.ShowDialog();//开启子窗口
                Init(true);
                if (Vm.SearchListSource != null && Vm.SearchListSource.Count > 0) Vm.CurrentItem = Vm.SearchListSource.First();
            }
        }

        /// <summary>
        /// 创建
        /// </summary>
        private void PersonSelectedFunc()
        {
            // Validates the dialog's selection and creates the group from it. For example, three
            // people with nicknames A, B and C give the name "A、B、C", and a name longer than 8
            // characters is cut to its first 8.
            int PerMaxNumber = 50;

            //创建群组成员数为2-50(当前人加群组成员不能小于2人，不能超过50人)
            List<string> ids = new List<string>(CreateGroupWindow.Instance.Vm.SelectedListSource.Select(it => it.id));
            if (ids == null) return;
            // ids and personItem come from the same SelectedListSource, so this check repeats the
            // upper bound. A selection of 0 or 1 people reaches the inner else branch.
            if (ids.Count() <= PerMaxNumber)
            {
                List<PersonSelectedItem> personItem = new List<PersonSelectedItem>(CreateGroupWindow.Instance.Vm.SelectedListSource);
                if (personItem.Count() >= 2 && personItem.Count() <= PerMaxNumber)
                {
                    List<string> pParticipantIds = new List<string>(personItem.Select(it => it.id));
                    string groupName = string.Empty;
                    personItem.ForEach(it =>
                    {
                        groupName += it.nickName + "、";
                    });
                    // Drops the trailing 、 separator. The count check above guarantees that at
                    // least one separator was appended, so the Substring length is never negative.
                    groupName = groupName.Substring(0, groupName.Length - 1);
                    if (groupName.Length > 8) groupName = groupName.Substring(0, 8);
                    // An empty or null result means success; any other string is an error text
                    // shown to the user.
                    string result = Vm.CreateGroup(groupName, pParticipantIds);
                    if (string.IsNullOrEmpty(result))
                    {
                        CreateGroupWindow.Instance.DialogResult = true;
                        CreateGroupWindow.Instance.SelectedEvent -= PersonSelectedFunc;
                    }
                    else
                    {
                        MessageBox.Show(result, "提示");
                    }
                }
                else
                {
                    MessageBox.Show("个人群组成员数量限定为2-" + PerMaxNumber + "人。", "提示");
                }
            }
            else
            {
                MessageBox.Show("个人群组成员数量限定为2-" + PerMaxNumber + "人。", "提示");
            }
        }

        /// <summary>
        /// 搜索框改变事件
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change reruns the search on the trimmed text and binds the list's
            // ItemsSource by path to SearchListSource on the current DataContext.
            Vm.HaveSearch = true;
            string keyWord = SearchTextBox.Text.Trim();
            Vm.Search(keyWord);
            GroupListView.SetBinding(ItemsControl.ItemsSourceProperty, "SearchListSource");
        }
        /// <summary>
        /// 取消搜索
        /// </summary>
        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clearing the text fires SearchTextBox_TextChanged, which sets HaveSearch to true and
            // searches on an empty string. HaveSearch is set to false afterwards so the search
            // view closes.
            SearchTextBox.Text = "";
            Vm.HaveSearch = false;
        }
        /// <summary>
        /// item单击事件
        /// </summary>
        private void GroupItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the previous row's highlight before highlighting the clicked Border. The
            // row's GroupItem is carried in Border.Tag.
            if (oldborder != null)
            {
                oldborder.Background = new SolidColorBrush(Colors.Transparent);
            }
            var border = sender as Border;
            border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f0f3f8"));
            var groupItem = border.Tag as GroupItem;
            if (oldCurrentItem != groupItem) Vm.CurrentItem = groupItem;
            // GoBackFunc runs even when the same item is clicked again, so the member pane is
            // rebuilt on every click.
            GoBackFunc(Vm.CurrentItem);
            oldborder = border;
        }

        /// <summary>
        /// 选项按钮点击事件
        /// </summary>
        private void OptionButton_Click(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Controls.Label)sender).ContextMenu.PlacementTarget = (System.Windows.Controls.Label)sender;
            ((System.Windows.Controls.Label)sender).ContextMenu.Placement = PlacementMode.Left;
            ((System.Windows.Controls.Label)sender).ContextMenu.IsOpen = true;
        }

        //屏蔽元素本身的右键事件
        private void OptionButton_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button press as handled keeps the label's ContextMenu from opening
            // on a right click. It opens only through OptionButton_Click, placed to the left.
            e.Handled = true;
        }

        //恢复元素右键事件
        private void OptionButton_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// 删除群组
        /// </summary>
        private void DeleteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The MenuItem's Tag holds the group id. A null result from DeleteGroup means success;
            // otherwise the result is an error text.
            var mItem = sender as System.Windows.Controls.MenuItem;
            string groupId = mItem.Tag.ToString();
            string result = Vm.DeleteGroup(groupId);
            if (result == null)
            {
                // CurrentItem is cleared before the refresh when there are no search results.
                // Afterwards it is set to the first search result if any remain.
                if (Vm.SearchListSource == null || Vm.SearchListSource.Count == 0) Vm.CurrentItem = null;
                Init(true);
                if (Vm.SearchListSource != null && Vm.SearchListSource.Count > 0) Vm.CurrentItem = Vm.SearchListSource.First();
            }
            else
            {
                MessageBox.Show(result, "提示");
            }
        }

        /// <summary>
        /// 群组重命名
        /// </summary>
        private void RenameMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var mItem = sender as System.Windows.Controls.MenuItem;
            string groupId = mItem.Tag.ToString();
            // First throws if no group in GroupListSource has this id.
            Vm.GroupListSource.First(it => it.id == groupId).IsEdit = true;
            // Walks from the menu back to the Label it was placed on, then focuses the TextBox in
            // that Label's parent Grid so the new name can be typed.
            var contextMenu = mItem.Parent as System.Windows.Controls.ContextMenu;
            var label = contextMenu.PlacementTarget as System.Windows.Controls.Label;
            var grid = label.Parent as System.Windows.Controls.Grid;
            foreach (var it in grid.Children)
            {
                if (it is TextBox) ((System.Windows.Controls.TextBox)it).Focus();
            }
            // Lets MainMouseDownFunc end the edit on any click in the main window.
            IsEdit = true;
        }
        /// <summary>
        /// 群组重命名框失去焦点
        /// </summary>
        private void GroupRenameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string groupid = ((System.Windows.Controls.TextBox)sender).Tag.ToString();
            string groupname = ((System.Windows.Controls.TextBox)sender).Text;
            // Ending an edit clears IsEdit on the GroupListSource entry, and also on the
            // SearchListSource entry when one with the same id exists.
            Vm.GroupListSource.First(it => it.id == groupid).IsEdit = false;
            if (Vm.SearchListSource != null && Vm.SearchListSource.Where(it => it.id == groupid).Count() > 0) Vm.SearchListSource.First(it => it.id == groupid).IsEdit = false;
            IsEdit = false;
            var groupModel = Vm.GroupListSource.First(it => it.id == groupid);
            // The rename is sent only for a non-blank name that differs from the current one. The
            // list is refreshed with Init(true) in every case.
            if (!string.IsNullOrWhiteSpace(groupname) && groupname != groupModel.name)
            {
                Vm.RenameGroup(groupid, groupname);
            }
            Init(true);
        }
        /// <summary>
        /// 按下回车消除焦点（触发失去焦点事件）
        /// </summary>
        private void EditGroupNameTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Moving focus to FocusTextBox makes the rename TextBox lose keyboard focus. That
                // runs GroupRenameTextBox_LostKeyboardFocus, which saves the name.
                FocusTextBox.Focus();
            }
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefurbishButton_OnClick(object sender, RoutedEventArgs e)
        {
            Init(true);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="IsRefurbish"></param>
        internal void Init(bool IsRefurbish = false)
        {
            // GetVersion runs on every call. With IsRefurbish false, the only other effect is
            // wiring BackEvent to GoBackFunc.
            bool versionChanged = Vm.GetVersion();
            Vm.BackEvent -= GoBackFunc;
            Vm.BackEvent += GoBackFunc;
            if (IsRefurbish)
            {
                if (versionChanged)
                {
                    // When the version changed, the detail pane is emptied and the spinner started
                    // before GetGroupList. Company info is fetched on every refresh either way.
                    gdDeatil.Children.Clear();//清空当前群包含的内容
                    loadingUc.Start();
                    Vm.GetGroupList();

                }
                Vm.GetCompanyInfo();
            }
        }

        /// <summary>
        /// MainWindow菜单页更改的时候调用此方法
        /// </summary>
        /// <param name="type"></param>
        private void MainMenuChaned(string type)
        {
            // The "Group" menu refreshes the list and adds the singleton to the main window's dock
            // panel. Any other menu aborts and clears the view model's request and stops the
            // spinner.
            if (type == "Group")
            {
                Init(true);
                MainWindow.Instance.ContentDockPanel.Children.Add(Instance);
            }
            else
            {
                Vm.restRequest?.Abort(); Vm.restRequest = null;
                loadingUc.Stop();
            }
        }
        /// <summary>
        /// 返回上一个方法
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="IsCompany"></param>
        private void BackFunc(string groupId, string count, bool IsCompany = false)
        {
            // Callback from the members and customization views. It writes the returned count onto
            // the matching group in GroupListSource, then removes the members view from the detail
            // pane; First throws if the id is absent.
            Vm.GroupListSource.First(it => it.id == groupId).count = count;
            gdDeatil.Children.Remove(GroupMembersUc.Instance);
        }

        /// <summary>
        /// 根据父控件获取指定类型的子控件并返回第一个
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            // Depth-first search of the visual tree. Each child is tested, then its subtree, and
            // the first match at any depth is returned; null comes back when there is no match.
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }


        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        private void List_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Subtracting Delta scrolls down on a downward wheel movement, which has a
                // negative Delta. One standard notch of 120 moves the offset by 120 units.
                ListScrollViewer.ScrollToVerticalOffset(ListScrollViewer.VerticalOffset - e.Delta);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void MainMouseDownFunc(object sender, MouseButtonEventArgs e)
        {
            if (IsEdit)
            {
                // Focusing GroupListView takes focus from an open rename TextBox, which commits
                // the edit through its lost-focus handler.
                GroupListView.Focus();
            }
        }

        private void GetCurrentItem()
        {
            GroupItem item = Vm.CurrentItem;
            // The pane is cleared and the shared members view added only when the members view's
            // Init returns true.
            if (item != null && GroupMembersUc.Instance.Init(item.id, item.name, false))
            {
                gdDeatil.Children.Clear();
                GroupMembersUc.Instance.BackEvent -= BackFunc;
                GroupMembersUc.Instance.BackEvent += BackFunc;
                gdDeatil.Children.Add(GroupMembersUc.Instance);
            }
        }

        /// <summary>
        /// 显示选中群组的成员
        /// </summary>
        private void GoBackFunc(GroupItem CurrentItem)
        {
            GroupItem gitem = null;
            // A member view is shown only while SearchListSource has entries. Otherwise gitem
            // stays null and the pane is only cleared.
            if (Vm.SearchListSource != null&&Vm.SearchListSource.Count>0) gitem = CurrentItem;
            // Invoke runs the pane update on the UI thread, since this method also handles the
            // view model's BackEvent.
            Application.Current.Dispatcher.Invoke(() =>
            {
                gdDeatil.Children.Clear();
                if (gitem != null && GroupMembersUc.Instance.Init(gitem.id, gitem.name, false))
                {
                    GroupMembersUc.Instance.BackEvent -= BackFunc;
                    GroupMembersUc.Instance.BackEvent += BackFunc;
                    gdDeatil.Children.Add(GroupMembersUc.Instance);
                }
            });
        }

        /// <summary>
        /// item单击事件
        /// </summary>
        private void CompanyItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Highlights a company row the same way as GroupItem_MouseLeftButtonDown, but changes
            // neither CurrentItem nor the detail pane.
            if (oldborder != null)
            {
                oldborder.Background = new SolidColorBrush(Colors.Transparent);
            }
            var border = sender as Border;
            border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f0f3f8"));
            var groupItem = border.Tag as GroupItem;
            oldborder = border;
        }

        /// <summary>
        /// item单击事件
        /// </summary>
        private void btnCustomization_Click(object sender, MouseButtonEventArgs e)
        {
            // Clears the detail pane, then shows the shared customization view if its Init returns
            // true. That view's BackEvent also routes to BackFunc.
            Application.Current.Dispatcher.Invoke(() =>
            {
                gdDeatil.Children.Clear();
                if (CustemizationMembersUc.Instance.Init())
                {
                    CustemizationMembersUc.Instance.BackEvent -= BackFunc;
                    CustemizationMembersUc.Instance.BackEvent += BackFunc;
                    gdDeatil.Children.Add(CustemizationMembersUc.Instance);
                }
            });
        }
        /// <summary>
        /// 删除客户
        /// </summary>
        private void DeleteComMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Uses the same convention as DeleteMenuItem_OnClick: null means the customization was
            // deleted, followed by the same refresh and reselection.
            string result = Vm.DeleteCompanyCustemization();
            if (result == null)
            {
                if (Vm.SearchListSource == null || Vm.SearchListSource.Count == 0) Vm.CurrentItem = null;
                Init(true);
                if (Vm.SearchListSource != null && Vm.SearchListSource.Count > 0) Vm.CurrentItem = Vm.SearchListSource.First();
                
            }
            else
            {
                MessageBox.Show(result, "提示");
            }
        }

    }
}
