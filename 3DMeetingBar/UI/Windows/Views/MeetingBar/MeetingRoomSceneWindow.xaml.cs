/*
 * Lets the user pick a meeting-room scene from two bound lists, preview its image, enter a room,
 * and then assign seats for the chosen scene. The view model supplies the list sources and holds
 * the selected scene. Each scene button either opens a room through UiManager or marks its scene
 * as selected; the window remembers the previous button so only one shows as selected. Finishing
 * opens a seat dialog owned by this window, and its confirmation is passed on through
 * ConfirmOverEvent without the meeting id.
 */
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// MeetingRoomSceneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingRoomSceneWindow
    {
        internal MeetingRoomSceneWindowVm Vm { get; set; }

        public MeetingRoomSceneWindow()
        {
            InitializeComponent();
            Vm = new MeetingRoomSceneWindowVm();
            this.DataContext = Vm;
            // Registering with handledEventsToo set to true lets the outer ScrollViewer scroll
            // even when an inner list has already marked the wheel event handled.
            this.ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(this.List_MouseWheel), true);
        }

        public MeetingRoomSceneWindow(string scale)
        {
            InitializeComponent();
            Vm = new MeetingRoomSceneWindowVm(scale);
            // An empty scale hides the End button, so no seat assignment can be started from this
            // instance.
            if (scale == "")
            {
                this.btnEnd.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btnEnd.Visibility = Visibility.Visible;
            }
            this.DataContext = Vm;
            // Unlike the parameterless constructor, this one binds both lists immediately; the
            // other leaves that to Init.
            this.lstMeetingRoomSceneItemListView.ItemsSource = Vm.ListRoomSceneSource;
            this.lstMeetingRoomSceneItemListView2.ItemsSource = Vm.ListRoomSceneSource_LS;
            this.ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(this.List_MouseWheel), true);
        }

        /// <summary>
        /// Reloads the scene lists for the given scale and rebinds both lists, so they show
        /// whatever collections the view model holds after the reload.
        /// </summary>
        internal void Init(string scale)
        {
            Vm.GetMeetingRoomSceneList(scale);
            this.lstMeetingRoomSceneItemListView.ItemsSource = Vm.ListRoomSceneSource;
            this.lstMeetingRoomSceneItemListView2.ItemsSource = Vm.ListRoomSceneSource_LS;
        }

        private void ListView_ItemClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void ViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // 查看场景图片
            var scene = Vm.ListRoomSceneSource.FirstOrDefault(it => it.Id == (sender as Button).Tag?.ToString());
            // The clicked button's Tag carries the scene Id. The browser dialog opens only when a
            // scene matches, has a non-blank Url, and BrowserWindow.Init reports success.
            if (scene != null && !string.IsNullOrWhiteSpace(scene.Url) && BrowserWindow.Instance.Init(scene.Url, 0))
            {
                BrowserWindow.Instance.ShowDialog();
            }
        }

        /// <summary>
        /// The button currently showing the selected state, reset when a different scene is chosen.
        /// </summary>
        private Button oldbtn;

        private void TackButton_OnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // A repeat click on the button already recorded as selected does nothing.
            if (oldbtn == btn)
            {
                //而过
            }
            else
            {
                // The button caption decides the action: "进入" opens the room whose id is in Tag,
                // and any other caption selects the scene.
                if (btn.Content.ToString() == "进入")
                {
                    var roomId = btn.Tag.ToString();
                    //控制器进入会议室
                    if (!string.IsNullOrWhiteSpace(roomId))
                    {
                        UiManager.Instance.Open3dWindow(TdWindowType.LSRoom, roomId, null, null);
                    }
                    else
                    {
                        _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox.Show("会议室id为空", "提示");
                    }
                }
                else
                {
                    // Restores the previously selected button before marking the new one, so at
                    // most one button is disabled as selected.
                    if (oldbtn != null)
                    {
                        oldbtn.Content = "使用";
                        oldbtn.IsEnabled = true;
                    }
                    // First throws if no scene in the list has this Id.
                    Vm.CurrentScene = Vm.ListRoomSceneSource.First(it => it.Id == btn.Tag.ToString());
                    btn.Content = "已选";
                    btn.IsEnabled = false;
                    oldbtn = btn;
                }

            }
        }

        private void EndButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Close() only hides this window (WindowBase), so it can still own the seat dialog.
            Close();
            // Without a selected scene the window is closed and no seat dialog appears.
            if (Vm.CurrentScene != null)
            {
                SetSeatWindow setSeatWindow = new SetSeatWindow(Vm.CurrentScene.Id, Vm.CurrentScene.Seat);
                // Removing before adding keeps exactly one ConfirmFunc subscription on the dialog.
                setSeatWindow.ConfirmEvent -= ConfirmFunc;
                setSeatWindow.ConfirmEvent += ConfirmFunc;
                setSeatWindow.Owner = this;
                setSeatWindow.ShowDialog();
            }
        }


        /// <summary>
        /// Forwards the seat dialog's result to ConfirmOverEvent, dropping the meeting id.
        /// </summary>
        private void ConfirmFunc(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats, string meetingID)
        {
            ConfirmOverEvent(sceneID, seat_Member, seats);
        }

        /// <summary>
        /// 点击下一步时触发。
        /// </summary>
        internal delegate void ConfirmOverEventHandler(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats);

        /// <summary>
        /// Receives the chosen scene id, the seat-to-member selections and the nested seat lists
        /// once seating is confirmed.
        /// </summary>
        internal ConfirmOverEventHandler ConfirmOverEvent;

        private void ConfirmOverFunc(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats)
        {
            //触发
            ConfirmOverEvent?.Invoke(sceneID, seat_Member, seats);
        }

        private void List_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Subtracting Delta scrolls toward the top for a positive delta; one notch of +120
            // lowers VerticalOffset by 120.
            try
            {
                (sender as System.Windows.Controls.ScrollViewer).ScrollToVerticalOffset((sender as System.Windows.Controls.ScrollViewer).VerticalOffset - e.Delta);
            }
            catch (System.Exception exc)
            {
                // A sender that is not a ScrollViewer throws a NullReferenceException, which is
                // caught and its message printed to the console.
                System.Console.WriteLine(exc.Message);
            }
        }
    }
}
