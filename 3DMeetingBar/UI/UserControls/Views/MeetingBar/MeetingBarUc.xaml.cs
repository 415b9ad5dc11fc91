/*
 * Shows the list of meetings as one shared control, which is added to the main window's content
 * panel whenever the main menu switches to "MeetingBar". On any other menu choice it aborts the
 * pending request, stops the status timer and stops the loading indicator. The view model gets the
 * loading indicator's Start and Stop and TimerStart as callbacks, and TimerStart restarts the
 * one-second status poll that Init stops. The create, detail and delete actions either call
 * Init(true) or edit the view model's list directly, then recompute HaveMeeting from what is left.
 * Entering a meeting asks the view model for a room id and opens the 3D meeting-room window with
 * it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;
using _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.MeetingBar
{
    /// <summary>
    /// MeetingBarUc.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingBarUc : UserControl
    {
        internal MeetingBarUcVm Vm { get; set; }
        private static MeetingBarUc m_Instance;
        /// <summary>
        /// Created on first access, and MainMenuChaned adds this shared instance to the content
        /// panel.
        /// </summary>
        internal static MeetingBarUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MeetingBarUc();
                }
                return m_Instance;
            }
        }
        /// <summary>
        /// Static, so each constructor call replaces it with a new timer, and the most recently
        /// built control owns it.
        /// </summary>
        internal static DispatcherTimer MeetingStatusTimer;

        public MeetingBarUc()
        {
            InitializeComponent();
            Vm = new MeetingBarUcVm(loadingUc.Start, loadingUc.Stop, TimerStart);
            DataContext = Vm;
            MainWindow.Instance.MainMenuChangedEvent -= MainMenuChaned;
            MainWindow.Instance.MainMenuChangedEvent += MainMenuChaned;
            // Passing true for handledEventsToo makes the handler also run when a child element
            // has already marked the wheel event handled.
            ListScrollViewer.AddHandler(ScrollViewer.MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);

            // The timer is created stopped. Each tick, once a second, calls CheckMeetingStatus,
            // and only TimerStart, MainMenuChaned and DeleteMeetingFunc start it.
            MeetingStatusTimer = new DispatcherTimer();
            MeetingStatusTimer.Stop();
            MeetingStatusTimer.Interval = TimeSpan.FromSeconds(1);
            MeetingStatusTimer.Tick += MeetingStatusTimer_Tick;
        }
        /// <summary>
        /// 创建会议按钮
        /// </summary>
        private void CreateMeetingButton_OnClick(object sender, RoutedEventArgs e)
        {
            var typeWindow = new MeetingTypeWindow { Owner = MainWindow.Instance };
            // Any dialog result other than true, including closing the window, ends here without
            // opening the creation window.
            if (typeWindow.ShowDialog() != true)
                return;
            // A null MeetingType counts as false, and the creation window opens only when its Init
            // returns true.
            if (CreateMeetingWindow.Instance.Init(typeWindow.MeetingType == true))
            {
                // The creation window is a shared instance, so removing the handler first keeps
                // repeated openings from calling CreateSuccessFunc more than once per success.
                CreateMeetingWindow.Instance.CreateSuccessEvent -= CreateSuccessFunc;
                CreateMeetingWindow.Instance.CreateSuccessEvent += CreateSuccessFunc;
                CreateMeetingWindow.Instance.ShowDialog();
                CreateMeetingWindow.Instance.Activate();
            }
        }
        /// <summary>
        /// 创建会议成功后的回调函数
        /// </summary>
        public void CreateSuccessFunc()
        {
            Init(true);
        }
        /// <summary>
        /// 刷新按钮
        /// </summary>
        private void RefurbishButton_OnClick(object sender, RoutedEventArgs e)
        {
            Init(true);
        }

        private void MeetingItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// 会议项点击事件
        /// </summary>
        private void ListView_ItemClick(object sender, MouseButtonEventArgs e)
        {
            // Each list row's DataContext is the MeetingItem it shows, and its MeetingId selects
            // which meeting the detail window loads.
            var item = ((ListViewItem)sender).DataContext as MeetingItem;
            var window = new MeetingDetailedWindow(item.MeetingId)
            {
                Owner = MainWindow.Instance
            };
            window.DeleteMeetingEvent -= DeleteMeetingFunc;
            window.DeleteMeetingEvent += DeleteMeetingFunc;
            window.ShowDialog();
        }
        /// <summary>
        /// 进入会议按钮点击事件
        /// </summary>
        private void EnterButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the meeting id.
            var meetingId = ((Button)sender).Tag.ToString();
            string RoomId;
            // A null error means the lookup succeeded, but RoomId can still come back blank, and
            // that case gets its own message.
            var error = Vm.GetMeetingKey(meetingId,out RoomId);
            if (error == null)
            {
                if (!string.IsNullOrWhiteSpace(RoomId))
                {
                    UiManager.Instance.Open3dWindow(TdWindowType.MeetingRoom, RoomId);
                }
                else
                {
                    MessageBox.Show("会议室id为空","提示");
                }
            }
            else
            {
                MessageBox.Show(error,"提示");
            }
        }
        /// <summary>
        /// 主菜单栏发生改变
        /// </summary>
        private void MainMenuChaned(string type)
        {
            if (type == "MeetingBar") //类型是会议
            {
                // The list is loaded only on the first switch to this menu; later switches reuse
                // the loaded data and restart the status polling stopped on leaving.
                if (!Vm.Flag_First)
                {
                    Init(true);
                    Vm.Flag_First = true;
                }
                else
                    MeetingStatusTimer.Start();
                MainWindow.Instance.ContentDockPanel.Children.Add(Instance);
            }
            else //其他
            {
                // Aborting the pending list request keeps a late response from being applied while
                // another menu is showing.
                Vm.restRequest?.Abort();
                Vm.restRequest = null;
                MeetingStatusTimer.Stop();
                loadingUc.Stop();
            }
        }

        /// <summary>
        /// Only a true isRefurbish reloads. The timer is stopped here and restarted through the TimerStart
        /// callback handed to the view model.
        /// </summary>
        internal void Init(bool isRefurbish = false)
        {
            if (isRefurbish)
            {
                Vm.GetMeetingList();
                MeetingStatusTimer.Stop();
            }
        }

        /// <summary>
        /// 删除会议的回调函数
        /// </summary>
        private void DeleteMeetingFunc(string type,string meetingId)
        {
            // "3" and "2" set that status on the matching item and "4" removes it, while "11"
            // changes nothing. Every type then recomputes HaveMeeting and reloads through
            // Init(true), which stops the timer again until the view model calls TimerStart. First
            // throws InvalidOperationException if no item has the id.
            switch (type)
            {
                case "3":
                    MeetingStatusTimer.Stop();
                    Vm.MeetingListSource.First(it => it.MeetingId == meetingId).Status = "3";
                    MeetingStatusTimer.Start();
                    break;
                case "2":
                    MeetingStatusTimer.Stop();
                    Vm.MeetingListSource.First(it => it.MeetingId == meetingId).Status = "2";
                    MeetingStatusTimer.Start();
                    break;
                case "4":
                    MeetingStatusTimer.Stop();
                    if (Vm.MeetingListSource != null && Vm.MeetingListSource.Count>0 )
                            Vm.MeetingListSource.Remove(Vm.MeetingListSource.First(it => it.MeetingId == meetingId));
                    MeetingStatusTimer.Start();
                    break;
                case "11":
                    break;
            }
            if (Vm.MeetingListSource != null && Vm.MeetingListSource.Count() > 0)
            {
                Vm.HaveMeeting = true;
            }
            else
            {
                Vm.HaveMeeting = false;
            }
            Init(true);
        }

        private void MeetingStatusTimer_Tick(object sender, EventArgs e)
        {
            Vm.CheckMeetingStatus();
        }

        internal void TimerStart()
        {
            // Dispatcher.Invoke runs the start on the control's UI thread, so the view model can
            // call this callback from any thread.
            Dispatcher.Invoke(()=> 
            {
                MeetingStatusTimer.Start();
            });
        }

        private void List_MouseWheel(object sender,MouseWheelEventArgs e)
        {
            // A positive Delta means the wheel turned up, so subtracting it scrolls up. For
            // example, a Delta of 120 moves the offset 120 units toward the top. Any exception,
            // such as a sender that is not a ScrollViewer, is only written to the console.
            try
            {
                (sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The sender is a DockPanel that owns the context menu, so a left click opens that menu to
        /// the panel's left.
        /// </summary>
        private void OptionButton_Click(object sender, RoutedEventArgs e)
        {
            (sender as DockPanel).ContextMenu.PlacementTarget = sender as DockPanel;
            (sender as DockPanel).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            (sender as DockPanel).ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// 取消右键会带起父容器的右键响应事件 右键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionButton_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void OptionButton_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
        }
        /// <summary>
        /// 右键菜单删除事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the MeetingItem to delete.
            var meetingItem = (MeetingItem)(sender as MenuItem)?.Tag;

            // Meetings with status "0" or "1" need confirmation first, and any other status is
            // deleted without asking.
            if (meetingItem.Status=="0" || meetingItem.Status == "1")
            {
                var result = MessageBox.Show("您确定要结束删除当前会议吗？", "提示",MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            
            var error = Vm.DeleteMeeting(meetingItem.MeetingId);
            // A null return means the delete succeeded. The item is removed locally without
            // reloading the list, and the empty-state panel follows the list.
            if (error == null)
            {
                if (Vm.MeetingListSource != null && Vm.MeetingListSource.Count > 0)
                    Vm.MeetingListSource.Remove(meetingItem);
                Vm.HaveMeeting = Vm.MeetingListSource != null && Vm.MeetingListSource.Count > 0;
            }
            else
            {
                MessageBox.Show(error,"提示");
            }
        }
    }
}
