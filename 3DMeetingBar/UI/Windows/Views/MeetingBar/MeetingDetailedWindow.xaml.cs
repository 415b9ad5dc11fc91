/*
 * Code-behind for a meeting-details window that shows one meeting through a
 * MeetingDetailedWindowVm and sends user actions to it. Each view-model call returns an error
 * string, or null on success; failures are shown in a message box. Successful cancel, stop or
 * delete raise DeleteMeetingEvent with a type code for whoever owns the window. The introduction
 * text arrives from the view model as an HTML fragment, is written to a local file and loaded in
 * an embedded Chromium browser, whose page calls back into jsCallBack so the browser can be
 * resized. The seat dialog reads participant ids that are first placed in static fields on
 * ServicesManagers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.Styles.CustomControl;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.Common;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using _3DMeetingBar.Utilities;
using CefSharp;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    //会议详情界面
    public partial class MeetingDetailedWindow : WindowBase
    {
        /// <summary>
        /// Cached window returned by Instance; it is built on first access with the parameterless
        /// constructor.
        /// </summary>
        private static MeetingDetailedWindow instance;

        internal MeetingDetailedWindowVm Vm { get; set; }

        internal static MeetingDetailedWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MeetingDetailedWindow();
                }
                return instance;
            }
        }

        /// <summary>
        /// This constructor binds a default view model and wheel scrolling only; it registers
        /// neither the introduction handler nor the JavaScript callback object.
        /// </summary>
        public MeetingDetailedWindow()
        {
            InitializeComponent();

            Vm = new MeetingDetailedWindowVm();
            DataContext = Vm;
            // Passing true makes the handler fire even for wheel events that inner controls have
            // already marked handled, so the outer viewer still scrolls over them.
            ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
        }

        public MeetingDetailedWindow(string meetingId)
        {
            InitializeComponent();

            Vm = new MeetingDetailedWindowVm(meetingId);
            // Removing before adding keeps AddIntroduction attached exactly once.
            Vm.LoadIntroductionEvent -= AddIntroduction;
            Vm.LoadIntroductionEvent += AddIntroduction;
            DataContext = Vm;
            ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);

            // Legacy binding must be on before RegisterJsObject so page script can reach the
            // object as a global named jsCallBack, which the script built in AddIntroduction calls
            // on load.
            CefSharp.CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            jsCallBack callbackObj = new jsCallBack();
            callbackObj.SetSizeEvent -= SetSizeFunc;
            callbackObj.SetSizeEvent += SetSizeFunc;
            IntroductionWebBroeser.RegisterJsObject("jsCallBack", callbackObj);


            if (Vm.HaveFile)
            {
            }
        }

        private void EditButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void ShareButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// On confirmation, the button's Tag goes to the view model; on success it raises type "2"
        /// with Vm.MeetingId and closes the window.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("您确定要取消当前会议吗？", "取消会议", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var tag = ((Button)sender).Tag.ToString();
                var errMesg = Vm.CancelMeeting(tag);
                if (errMesg == null)
                {
                    DeleteMeetingFunc("2", Vm.MeetingId);
                    Close();
                }
                else
                {
                    MessageBox.Show(errMesg, "提示");
                }
            }
        }

        /// <summary>
        /// Stopping keeps the window open. Type "3" is raised with the button Tag as the meeting
        /// id, then the trailing delete and add tiles are removed so membership can no longer be
        /// edited.
        /// </summary>
        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("您确定要结束当前会议吗？", "结束会议", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var tag = ((Button)sender).Tag.ToString();
                var errMesg = Vm.StopMeeting(tag);
                if (errMesg == null)
                {
                    DeleteMeetingFunc("3", tag);
                    ParticipantsItem item = null;
                    try
                    {
                        // An empty list makes the index -1 and the indexer throws; the catch
                        // leaves item null so nothing is removed.
                        item = Vm.ParticipantsListSource[Vm.ParticipantsListSource.Count - 1];
                    }
                    catch
                    {

                    }
                    if (item != null && item.NickName == "删除")
                        Vm.ParticipantsListSource.RemoveAt(Vm.ParticipantsListSource.Count - 1);
                    // The delete tile is checked first because it sits last; once it is gone the
                    // add tile becomes last. Example: [A, B, 添加, 删除] becomes [A, B, 添加] and then
                    // [A, B].
                    item = Vm.ParticipantsListSource.LastOrDefault();
                    if (item != null && item.NickName == "添加")
                        Vm.ParticipantsListSource.RemoveAt(Vm.ParticipantsListSource.Count - 1);
                }
                else
                {
                    MessageBox.Show(errMesg, "提示");
                }
            }
        }

        /// <summary>
        /// Same flow as cancel, but with type code "4".
        /// </summary>
        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("确定要删除当前会议吗？", "删除会议", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var tag = ((System.Windows.Controls.Button)sender).Tag.ToString();
                var errMesg = Vm.DeleteMeeting(tag);
                if (errMesg == null)
                {
                    DeleteMeetingFunc("4", Vm.MeetingId);
                    Close();
                }
                else
                {
                    MessageBox.Show(errMesg, "提示");
                }
            }
        }

        private void DeleteItemButton_OnClick(object sender, RoutedEventArgs e)
        {
            {
                // The Tag identifies the member; on success this handler does nothing more, so any
                // list update comes from the view model.
                var tag = ((Button)sender).Tag.ToString();
                var errMesg = Vm.DeleteMeetingMember(tag);
                if (errMesg == null)
                {
                }
                else
                {
                    MessageBox.Show(errMesg, "提示");
                }

            }
        }

        //下载按钮
        private void DownLoadFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var tag = button.Tag.ToString();
            var errMesg = Vm.DownLoad(tag);
            if (errMesg != null)
            {
                MessageBox.Show(errMesg, "提示");
            }
            else
            {
                // Disabling the button after a successful start keeps the same file from being
                // requested again from this button.
                button.IsEnabled = false;
            }
        }

        //打开按钮
        private void OpenFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var tag = button.Tag.ToString();
            // Tag holds a local file path, and Explorer opens at its parent folder, e.g.
            // C:\d\a.pdf opens C:\d.
            DirectoryInfo dirInfo = Directory.GetParent(tag);
            System.Diagnostics.Process.Start("Explorer.exe", dirInfo.ToString());
        }

        //进入会议室
        private void EnterMeetingButton_OnClick(object sender, RoutedEventArgs e)
        {
            string roomId;
            // Both an error and a blank room id stop before the 3D meeting room window is opened.
            var errMesg = Vm.GetMeetingKey(Vm.MeetingId, out roomId);
            if (errMesg == null)
            {
                if (!string.IsNullOrWhiteSpace(roomId))
                {
                    UiManager.Instance.Open3dWindow(TdWindowType.MeetingRoom, roomId);
                }
                else
                    MessageBox.Show("会议室id为空", "提示");
            }
            else
            {
                MessageBox.Show(errMesg, "提示");
            }
        }

        private void ParticipantsItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A participant tile is one of three kinds: the add tile, the delete tile, or a real
            // member.
            var item = (sender as Border).Tag as ParticipantsItem;
            if (item.IsAdd)
            {
                //添加成员
                if (ServicesManagers.loginInfo.bindMobile == "0")
                {
                    if (MessageBox.Show("绑定手机号后可使用通讯录邀请,可创建群组一键发起会议。", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        BindPhoneWindow window = new BindPhoneWindow();
                        window.Owner = this;
                        window.ShowDialog();
                    }
                }
                else
                {
                    // Current member ids, room scale and room type go to Init; the selection
                    // dialog opens only if Init returns true.
                    var participantIds = new List<string>(Vm.ParticipantsListSource.Select(it => it.MemberId));
                    if (PersonnelSelectionWindow.Instance.Init(Vm.roomScale, participantIds, Vm.roomType))
                    {
                        PersonnelSelectionWindow.Instance.SelectedEvent -= PersonSelectedFunc;
                        PersonnelSelectionWindow.Instance.SelectedEvent += PersonSelectedFunc;
                        PersonnelSelectionWindow.Instance.Owner = this;
                        PersonnelSelectionWindow.Instance.ShowDialog();
                    }
                }
            }
            else if (item.IsDelete)
            {
                //删除成员
                if (Vm.ParticipantsListSource.Count() < 4)
                    return;
                else
                    Vm.SetDelete(!Vm.ParticipantsListSource[1].Status);
            }
            else
            {
                // Tapping one's own tile does nothing; other members open a friend card with mode
                // 2.
                if (item.MemberId == ServicesManagers.UserDetail.id)
                    return;

                if (FriendCardsWindow.Instance.Init(item.MemberId, 2))
                {
                    FriendCardsWindow.Instance.ShowDialog();
                }
            }

        }

        //预览附件
        private void PreviewButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fileId = (sender as Button).Tag.ToString();
            string urlPath, suffix;
            var errMesg = Vm.GetFileDelite(fileId, out urlPath, out suffix);
            if (errMesg == null)
            {
                // The suffix is lower-cased before each check, so "PNG" and "png" both use image
                // mode 0; pdf uses mode 1, and mp4, avi and rmvb use mode 2.
                if (suffix.ToLower() == "jpg" || suffix.ToLower() == "png")
                {
                    if (BrowserWindow.Instance.Init(urlPath, 0))
                    {
                        BrowserWindow.Instance.ShowDialog();
                    }
                }
                else if (suffix.ToLower() == "pdf")
                {
                    if (BrowserWindow.Instance.Init(urlPath, 1))
                    {
                        BrowserWindow.Instance.ShowDialog();
                    }
                }
                else if ("mp4;avi;rmvb".Split(';').Contains(suffix.ToLower()))
                {
                    if (BrowserWindow.Instance.Init(urlPath, 2))
                    {
                        BrowserWindow.Instance.ShowDialog();
                        // The browser window is a reused singleton, so the player is stopped after
                        // the dialog closes.
                        BrowserWindow.Instance.MediaPlayer.Stop();
                    }
                }
                else
                {
                    // Any other type opens in a new modeless WPF WebBrowser window owned by this
                    // one.
                    WebBrowser web = new WebBrowser();
                    new Window { Content = web, Owner = this }.Show();
                    web.Navigate(new Uri(urlPath));
                }
            }
            else
            {
                MessageBox.Show(errMesg, "提示");
            }
        }

        private void IntroductionWebBroeser_LoadCompleted(object sender, NavigationEventArgs e)
        {

        }

        //会议通知
        private void NoticeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (MeetingNotificationWindow.Instance.Init(Vm.MeetingId, Vm.MeetingName, Vm.Creator, Vm.MeetingStartTime, false))
            {
                // The owner is the main window, not this details window.
                MeetingNotificationWindow.Instance.Owner = MainWindow.Instance;
                // It may still be open, modeless, from creating the meeting.
                MeetingNotificationWindow.Instance.Hide();
                // In WPF, ShowDialog throws InvalidOperationException on a window that is already
                // visible, so it is hidden first.
                MeetingNotificationWindow.Instance.ShowDialog();
            }
        }

        // 添加会议成员
        private void PersonSelectedFunc()
        {
            // The handler detaches itself, so it runs once per opening of the selection window.
            PersonnelSelectionWindow.Instance.SelectedEvent -= PersonSelectedFunc;
            List<string> selectedIds = new List<string>(PersonnelSelectionWindow.Instance.Vm.SelectedListSource.Select(it => it.id));

            // With an empty selection the user is prompted and no service call is made.
            if (selectedIds == null || selectedIds.Count == 0)
            {
                MessageBox.Show("请选择联系人!", "提示");
                return;
            }
            var errorMessage = Vm.AddMeetingMembers(selectedIds);
            if (errorMessage != null)
            {
                MessageBox.Show(errorMessage, "提示");
            }
        }

        /// <summary>
        /// Wraps the fragment in a page whose onload script reports the body's scroll height and
        /// width through jsCallBack.setSize. It then overwrites EphemeralData/meetingRemark.html
        /// under the current directory in UTF-8 and points the browser at that file.
        /// </summary>
        private void AddIntroduction(string doc)
        {

            string htmlBegin, htmlEnd;
            var script = "<script type=\"text/javascript\">" +
                "window.onload = function callback() { " +
                "var height = document.body.scrollHeight;" +
                "var width = document.body.scrollWidth;" +
                "jsCallBack.setSize(height, width);" +
                "}" +
                "</script>";
            var head = "<head>" +
                "<style>body{overflow: visible;}</style>" +
                "</head>".Trim();
            htmlBegin = "<html>" + head + script + "<body  style=\"width= 100 % \">";
            htmlEnd = "</body></html>";

            var folder = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "EphemeralData" + Path.DirectorySeparatorChar;
            FileUtility.CheckPath(folder);
            var path = folder + "meetingRemark.html";
            using (StreamWriter file = new StreamWriter(path, false, Encoding.UTF8))
            {
                file.Write(htmlBegin + doc + htmlEnd);
            }
            // Dispatcher.Invoke runs the Address assignment on the window's UI thread, whichever
            // thread raised the view-model event.
            Dispatcher.Invoke(new Action(() =>
            {
                IntroductionWebBroeser.Address = "file:///" + path;
            })
            );
        }

        private void SetSizeFunc(double height, double width)
        {
            // Only the height is applied, and the width is ignored. The browser grows to fit its
            // content, so the outer ScrollViewer does the scrolling.
            IntroductionWebBroeser.Height = height;
        }
        private void List_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Offset moves by the raw wheel delta: one notch away from the user (Delta 120)
            // scrolls up 120 units. Any exception, such as a sender that is not a ScrollViewer, is
            // only written to the console.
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
        /// Type codes raised by this window: "2" for cancel, "3" for stop, "4" for delete.
        /// </summary>
        internal delegate void DeleteMeetingEventHandler(string type, string meetingId);

        internal DeleteMeetingEventHandler DeleteMeetingEvent;

        private void DeleteMeetingFunc(string type, string meetingId)
        {
            // The null-conditional call makes raising the event a no-op when nothing has
            // subscribed.
            DeleteMeetingEvent?.Invoke(type, meetingId);
        }
        private void SetSeatButton_Click(object sender, RoutedEventArgs e)
        {
            // Only entries with a non-blank MemberId are collected, which leaves out tiles without
            // a member id.
            List<string> MeetingMembers = new List<string>();
            foreach (var item in Vm.ParticipantsListSource)
            {
                if (!string.IsNullOrWhiteSpace(item.MemberId))
                    MeetingMembers.Add(item.MemberId);
            }
            // These static lists are shared state that is filled before the seat window is created
            // and shown. LstParticipantIds is rebuilt on every click from the existing seat
            // selections.
            ServicesManagers.ParticipantIds = MeetingMembers;

            ServicesManagers.LstParticipantIds = new List<string>();
            if(Vm.seats.selects != null)
            {
                foreach (var select in Vm.seats.selects)
                {
                    ServicesManagers.LstParticipantIds.Add(select.memberId);
                }
                
            }
            // Confirmed seat choices come back through ConfirmFunc; removing before adding avoids
            // a double subscription.
            SetSeatWindow window = new SetSeatWindow(Vm.sceneId, Vm.seats);
            window.ConfirmEvent -= ConfirmFunc;
            window.ConfirmEvent += ConfirmFunc;
            window.Owner = this;
            window.ShowDialog();
        }

        private void ConfirmFunc(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats, string meetingID)
        {
            // The view model takes the new scene and seats before the server call, so it keeps
            // them even when the update returns an error.
            Vm.sceneId = sceneID;
            SetSeatBean seatBean = new SetSeatBean();
            seatBean.seat = seats;
            seatBean.selects = seat_Member;
            Vm.seats = seatBean;
            // The seat layout and member selections are sent as one JSON string serialized from
            // the SetSeatBean.
            var error = Vm.UpdateRoomScene(Vm.MeetingId, Vm.sceneId, SimpleJson.SimpleJson.SerializeObject(seatBean));
            if (error != null)
            {
                MessageBox.Show(error, "提示");

            }
            else
            {
            }
        }
    }


}
