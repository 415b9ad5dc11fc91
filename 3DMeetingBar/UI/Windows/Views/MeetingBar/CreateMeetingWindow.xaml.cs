/*
 * A WPF dialog that collects a meeting's name, room, start time, length, participants, files,
 * seating and remarks into Vm.request and submits it through the view model. One of the two Init
 * overloads resets the request and loads the room list before the window is shown. The picker
 * handlers for participants, files, start time and seats write their results back into Vm.request
 * or the Vm seat fields through event callbacks. ConfirmButton_OnClick validates the request,
 * fills in a default scene, serializes the seats, creates the meeting, shows a notification and
 * raises CreateSuccessEvent. Closing only hides the window, so the same instance and view model
 * are reused and each Init must reset them.
 */
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.Services;
using MessageBoxCustom = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;
using _3DMeetingBar.UI.UserControls.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.Common;
using _3DMeetingBar.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// CreateMeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateMeetingWindow
    {
        /// <summary>
        /// Backing field for Instance. It is created on first access and then reused, because
        /// OnClosing turns every close into a hide.
        /// </summary>
        private static CreateMeetingWindow m_Instance;

        /// <summary>
        /// Set to true by the Init overload that takes name and id lists, and to false by the other
        /// overload.
        /// </summary>
        private bool FormGroup { get; set; }

        
        /// <summary>
        /// The room most recently picked in MeetingRoomComboBox. SetSeatButton_Click requires it to
        /// be non-null and passes its Scale to the scene window.
        /// </summary>
        private MeetingRoomItem Item { get; set; }

        internal CreateMeetingWindowVm Vm { get; set; }

        internal static CreateMeetingWindow Instance
        {
            get
            {
                if (m_Instance == null) {
                    m_Instance = new CreateMeetingWindow();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Only the single-argument Init sets this, so the group overload leaves the value from the
        /// previous use.
        /// </summary>
        internal bool? MeetingType;

        public CreateMeetingWindow()
        {
            InitializeComponent();
            
            Vm = new CreateMeetingWindowVm();

            DataContext = Vm;

            // Passing true for handledEventsToo lets List_MouseWheel receive wheel events that
            // inner controls have already marked handled, so the outer viewer still scrolls.
            this.ContentScrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(List_MouseWheel), true);
        }

        /// <summary>
        ///     添加参会人员
        /// </summary>
        private void AddPeopleButton_Click(object sender, RoutedEventArgs e)
        {
            // A bindMobile of "0" offers the phone-binding dialog instead of the participant
            // picker; nothing more happens if the user cancels.
            if(ServicesManagers.loginInfo.bindMobile=="0")
            {
                if (MessageBoxCustom.Show("绑定手机号后可使用通讯录邀请,可创建群组一键发起会议。", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    BindPhoneWindow bindPhoneWindow = new BindPhoneWindow();
                    bindPhoneWindow.Owner = this;
                    bindPhoneWindow.ShowDialog();
                }
            }
            else {
                // Finds the largest Scale among all rooms and whether any room has Type "0". For
                // example, rooms with Scale "5" and "20" give MaxSacle 20. Convert.ToInt16 throws
                // on a non-numeric Scale or one above 32767.
                int MaxSacle = 0;
                bool IsFree = false;
                foreach (var it in Vm.MeetingRoomSource)
                {
                    if (it.Type == "0") IsFree = true;
                    int scale = Convert.ToInt16(it.Scale);
                    if (scale > MaxSacle) MaxSacle = scale;
                }
                bool isShow = false;
                // With no participants yet the picker starts empty; otherwise InitFormCreate
                // preselects the current ids.
                if (Vm.request.participantIds == null || Vm.request.participantIds.Count() == 0)
                {
                    isShow = PersonnelSelectionWindow.Instance.Init(MaxSacle, IsFree);
                }
                else {
                    isShow = PersonnelSelectionWindow.Instance.InitFormCreate(MaxSacle, Vm.request.participantIds, IsFree);
                }
                if (isShow)
                {
                    // Removing and then adding keeps exactly one subscription on the shared picker
                    // instance, however many times it is opened.
                    PersonnelSelectionWindow.Instance.SelectedEvent -= PersonSelectedFunc;
                    PersonnelSelectionWindow.Instance.SelectedEvent += PersonSelectedFunc;
                    PersonnelSelectionWindow.Instance.Owner = this;
                    PersonnelSelectionWindow.Instance.ShowDialog();
                }
            }
        }

        private void AddFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (FileSelectionWindow.Instance.Init())
            {
                // Same remove-then-add pattern as the participant picker, so FileSelectedFunc runs
                // once per selection.
                FileSelectionWindow.Instance.SelectedEvent -= FileSelectedFunc;
                FileSelectionWindow.Instance.SelectedEvent += FileSelectedFunc;
                FileSelectionWindow.Instance.Owner = this;
                FileSelectionWindow.Instance.ShowDialog();
            }
        }
        
        private void PersonelSelectionTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void MeetingRoomComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below raises this handler again, and this guard ends
            // that second call.
            if (MeetingRoomComboBox.SelectedItem == null) return;
            // Item is assigned before the date checks, so it keeps a room even when that room is
            // rejected below.
            Item = MeetingRoomComboBox.SelectedItem as MeetingRoomItem;
            DateTime lossTime;
            // Type "1" rooms are accepted whatever their LossDate. Other rooms are accepted only
            // while LossDate is in the future; an expired trial clears the selection. An
            // unparsable date shows an error and leaves roomId unchanged.
            if (DateTime.TryParse(Item.LossDate, out lossTime))
            {
                if (Item.Type == "1")
                {
                    Vm.request.roomId = Item.MeetingRoomId;
                }
                else
                {
                    if (lossTime.CompareTo(DateTime.Now) > 0)
                    {
                        Vm.request.roomId = Item.MeetingRoomId;
                    }
                    else
                    {
                        MessageBoxCustom.Show("试用已到期，请联系销售人员购买会议室。销售热线：400-000-0000");
                        MeetingRoomComboBox.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                MessageBoxCustom.Show("会议室过期时间有误！");
            }
        }

        private void TimeLengthComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A length of 0 hours and 0 minutes is refused by moving the minute box to index 1,
            // and timeLength is not written in that pass.
            if (HourComboBox.SelectedIndex == 0 && MinuteComboBox.SelectedIndex == 0)
            {
                MinuteComboBox.SelectedIndex = 1;
            }
            else
            {
                // Minute indexes are treated as 10-minute steps. For example, hour index 1 and
                // minute index 3 give 1*60 + 3*10 = 90 minutes.
                Vm.request.timeLength = HourComboBox.SelectedIndex*60 + MinuteComboBox.SelectedIndex*10;
            }
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DateTime selectedTime;
            // The time picker opens only if startTime parses. It is added as an overlay on
            // ContentGrid and removed in MeetingTimeSelectedFunc.
            if (DateTime.TryParse(Vm.request.startTime, out selectedTime))
            {
                if (MeetingTimeUc.Instance.Init(selectedTime))
                {
                    MeetingTimeUc.Instance.MeetingTimeSelectedEvent -= MeetingTimeSelectedFunc;
                    MeetingTimeUc.Instance.MeetingTimeSelectedEvent += MeetingTimeSelectedFunc;
                    ContentGrid.Children.Add(MeetingTimeUc.Instance);
                }
            }
        }

        /// <summary>
        ///     确定
        /// </summary>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks run in this order: the name, then at least two participants for a non-open
            // meeting, then the room, its trial date and its capacity. The first failing check
            // shows a message and stops.
            if (string.IsNullOrWhiteSpace(MeetingNameTextBox.Text))
            {
                MessageBoxCustom.Show("会议名称不可为空", "提示");
            }
            else if (!Vm.IsOpen && Vm.request.participantIds.Count() < 2)
            {
                MessageBoxCustom.Show("会议不公开时，参会人至少为2人，请选择参会人", "提示");
            }
            else
            {
                MeetingRoomItem roomitem;
                // Vm.request.roomId must match a room in the loaded list; an unset or unknown id
                // is reported as a wrong room choice.
                if (Vm.MeetingRoomSource != null && Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == Vm.request.roomId).Count()>0)
                {
                    roomitem = Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == Vm.request.roomId).First();
                    string Scale;
                    // Trial rooms are checked again here because their LossDate may have passed
                    // since the room was selected.
                    if (roomitem.Type == "0")
                    {
                        DateTime lossTime;
                        if (DateTime.TryParse(roomitem.LossDate, out lossTime))
                        {
                            if (!(lossTime.CompareTo(DateTime.Now) > 0))
                            {
                                MessageBoxCustom.Show("会议室试用已到期，请联系销售人员购买会议室。销售热线：400-000-0000");
                                return;
                            }
                        }
                        else
                        {
                            MessageBoxCustom.Show("会议室过期时间有误！");
                            return;
                        }
                    }
                    // Type "0" rooms use their own Scale as the capacity, and every other type is
                    // limited to 5. For example, a Type "1" room with 6 participants is refused
                    // and the message names 5.
                    Scale = roomitem.Type == "0" ? roomitem.Scale : "5";
                    if ( Convert.ToInt16(Scale) < Vm.request.participantIds.Count())
                    {
                        MessageBoxCustom.Show(string.Format("添加人数超过当前{0}人会议室规模，请重新选择", roomitem.Type == "0" ? roomitem.Scale : "5"), "提示");
                        return;
                    }
                }
                else
                {
                    MessageBoxCustom.Show("会议室选择有误", "提示");
                    return;
                }

                Vm.request.name = MeetingNameTextBox.Text.Trim();
                // isOpen is sent as the string "1" or "0", and isRecord is always sent as "0".
                Vm.request.isOpen = Vm.IsOpen ? "1" : "0";
                Vm.request.isRecord = "0";
                Vm.request.remarks = richTextBoxUc.GetDocument();

                // The current user's id is removed just before sending, after the count and
                // capacity checks have already run. Because PersonSelectedFunc can make
                // ServicesManagers.ParticipantIds the same list object, that list loses the id
                // too.
                if (Vm.request.participantIds != null && Vm.request.participantIds.Count > 0)
                    Vm.request.participantIds.Remove(ServicesManagers.UserDetail.id); //移除

				// When no seating was set, the first scene the server returns for the room's Scale
				// is used. If the call fails or returns no scene, sceneId and seats stay null.
				if (Vm.ScenedID == null) {
					RestRequest<List<MeetingRoomSceneModel>> reqMeetingRoomScene = MeetingBarFunc.Instance.GetMeetingRoomSceneList(roomitem.Scale);
					if (reqMeetingRoomScene == null) {
						//网络异常，请检查网络配置
					} else {
						if (reqMeetingRoomScene.Head.Code == 200) {
							if (reqMeetingRoomScene.Body != null && reqMeetingRoomScene.Body.Count > 0) {
								MeetingRoomSceneModel scene = reqMeetingRoomScene.Body.First();
								Vm.ScenedID = scene.Id;
								Vm.Seats = scene.Seat;
							}
						} else {
							//Fail
						}
					}

				}
				// sceneId may still be null here if no seating was chosen and the scene lookup
				// failed or returned nothing.
				Vm.request.sceneId = Vm.ScenedID;
				SetSeatBean SetSeatItem = new SetSeatBean();
				SetSeatItem.seat = Vm.Seats;
				// Replacing a null Seat_Member with an empty list makes "selects" serialize as an
				// empty array.
				if (Vm.Seat_Member == null) {
					Vm.Seat_Member = new List<SelectSeatBean>();
				}
				SetSeatItem.selects = Vm.Seat_Member;
				Vm.request.seats = SimpleJson.SimpleJson.SerializeObject(SetSeatItem);
				string meetingId;
                // CreateMeeting returns null on success, with meetingId set. Any other string is
                // shown, and the window stays open with the request unchanged.
                string checkResult = Vm.CreateMeeting(Vm.request, out meetingId);
                if (checkResult != null)
                {
                    //发起会议异常
                    MessageBoxCustom.Show(checkResult, "提示");
                    return;
                }

                // The notification is owned by MainWindow and shown modelessly, because this
                // window hides right afterwards.
                if (MeetingNotificationWindow.Instance.Init(meetingId, Vm.request.name, ServicesManagers.UserDetail.realName,
                            Vm.request.startTime, true))
                {
                    MeetingNotificationWindow.Instance.Owner = MainWindow.Instance;
                    MeetingNotificationWindow.Instance.Show();
                }

                // Saving the room id lets the next Init preselect the same room if it is still in
                // the list.
                ServicesManagers.settingInfo.LastRoomId = Vm.request.roomId;
                SettingHelper.Instance.ModifySettingInfo(ServicesManagers.settingInfo);

                CreateSuccessFunc(); //刷新会议列表

                Close();
            }
        }

        /// <summary>
        ///     取消
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps the singleton and its view model alive for
        /// the next Init.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 窗口初始化
        /// </summary>
        /// <returns></returns>
        internal bool Init(bool meetingType)
        {
            // Resets the form state for a new meeting. The Vm scene and seat fields are not reset,
            // so a seating chosen earlier carries over.
            MeetingType = meetingType;
            Vm.FileListSource = null;
            Owner = MainWindow.Instance;
            FormGroup = false;
            Vm.request = new CreateMeetingRequest();
            Vm.request.participantIds = new List<string>();
            Vm.request.documentIds = new List<string>();
            ParticipantsWrapPanel.Children.Clear();
            // The creator's name is shown as the first chip, but the creator's id is not added to
            // participantIds.
            AddPerson(ServicesManagers.UserDetail.realName);
            MeetingNameTextBox.Text = ServicesManagers.loginInfo.name + "的会议";
            Vm.request.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Vm.IsOpen = meetingType;
            OpenCheckBox.IsChecked = !meetingType;
            Vm.IsRecord = true;
            // Only this exact authorisation-failure message aborts; any other error continues with
            // whatever room list was loaded.
            string error = Vm.GetMeetingRoom();
            if (error == "授权信息验证失败,请重新登录!")
            {
                return false;
            }
            else
            {
                if (Vm.MeetingRoomSource != null && Vm.MeetingRoomSource.Count() > 0)
                {
                    // Reselects the last used room if it is still offered, otherwise the first
                    // room; an empty list leaves nothing selected.
                    if (!string.IsNullOrWhiteSpace(ServicesManagers.settingInfo.LastRoomId) && Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == ServicesManagers.settingInfo.LastRoomId).Count() > 0)
                    {
                        MeetingRoomComboBox.SelectedItem = Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == ServicesManagers.settingInfo.LastRoomId).First();
                    }
                    else
                    {
                        MeetingRoomComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    MeetingRoomComboBox.SelectedIndex = -1;
                }

                // Setting index 0 before 1 makes the hour selection actually change even if it was
                // already 1. The boxes end at 1 hour and 0 minutes.
                HourComboBox.SelectedIndex = 0;
                HourComboBox.SelectedIndex = 1;
                MinuteComboBox.SelectedIndex = 0;
                Vm.MeetingTime = "";
                richTextBoxUc.Clear();
                Vm.MeetingTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return true;
            }
        }

        /// <summary>
        /// 窗口初始化
        /// </summary>
        /// <returns></returns>
        internal bool Init(List<string> nameList, List<string> idList, bool meetingType)
        {
            // The group variant copies idList into participantIds and adds a chip for each name
            // after the creator. It ignores the GetMeetingRoom result and always returns true.
            Vm.FileListSource = null;
            Owner = MainWindow.Instance;
            FormGroup = true;
            Vm.request = new CreateMeetingRequest();
            Vm.request.participantIds = new List<string>(idList);
            Vm.request.documentIds = new List<string>();
            ParticipantsWrapPanel.Children.Clear();
            AddPerson(ServicesManagers.UserDetail.realName);
            nameList.ForEach(it => { AddPerson(it); });
            MeetingNameTextBox.Text = ServicesManagers.loginInfo.name + "的会议";
            Vm.request.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Vm.IsOpen = meetingType;
            OpenCheckBox.IsChecked = !meetingType;
            Vm.IsRecord = true;
            Vm.GetMeetingRoom();

            if (Vm.MeetingRoomSource != null && Vm.MeetingRoomSource.Count() > 0)
            {
                if (!string.IsNullOrWhiteSpace(ServicesManagers.settingInfo.LastRoomId) && Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == ServicesManagers.settingInfo.LastRoomId).Count() > 0)
                {
                    MeetingRoomComboBox.SelectedItem = Vm.MeetingRoomSource.Where(n => n.MeetingRoomId == ServicesManagers.settingInfo.LastRoomId).First();
                }
                else
                {
                    MeetingRoomComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                MeetingRoomComboBox.SelectedIndex = -1;
            }

            HourComboBox.SelectedIndex = 0;
            HourComboBox.SelectedIndex = 1;
            MinuteComboBox.SelectedIndex = 0;
            Vm.MeetingTime = "";
            richTextBoxUc.Clear();
            Vm.MeetingTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return true;
        }
        
        private void PersonSelectedFunc()
        {
            // The handler unsubscribes itself, so each opening of the picker delivers at most one
            // selection here.
            PersonnelSelectionWindow.Instance.SelectedEvent -= PersonSelectedFunc;
            // The limit is the largest Scale among all rooms, not the selected room's; the
            // per-room check happens in ConfirmButton_OnClick.
            int MaxSacle = 0;
            foreach (var it in Vm.MeetingRoomSource)
            {
                int scale = Convert.ToInt16(it.Scale);
                if (scale > MaxSacle) MaxSacle = scale;
            }
            List<string> newSelectedItems = new List<string>(PersonnelSelectionWindow.Instance.Vm.SelectedListSource.Select(it => it.id).ToList());
            if (newSelectedItems == null) return;
            // Within the limit, the chips and participantIds are replaced by the new selection.
            // The creator chip added by Init is not re-added.
            if (newSelectedItems.Count() <= MaxSacle)
            {
                ParticipantsWrapPanel.Children.Clear();
                foreach (var it in PersonnelSelectionWindow.Instance.Vm.SelectedListSource)
                {
                    AddPerson(it.nickName);
                }
                Vm.request.participantIds = new List<string>(newSelectedItems);
                List<string> IdList = new List<string>();
                // An empty selection publishes just the current user's id. Otherwise
                // ServicesManagers.ParticipantIds becomes the same list object as
                // Vm.request.participantIds.
                if (Vm.request.participantIds == null || Vm.request.participantIds.Count == 0)
                {
                    IdList.Insert(0, ServicesManagers.UserDetail.id); ;
                }
                else
                {
                    IdList = Vm.request.participantIds;
                }
                ServicesManagers.ParticipantIds = IdList;
            }
            else
            {
                // Over the limit, a message is shown and the previous participants stay as they
                // were.
                MessageBoxCustom.Show(string.Format("您好，当前会议室仅支持{0}人免费使用，如需更多人使用，请联系销售人员。销售热线：400-000-0000l", MaxSacle), "提示");
            }
        }

        
        private void AddPerson(string name)
        {
            Label label = new Label();
            label.Content = name;
            // FindResource throws if PersonnelLabelStyle is not found in the resource lookup.
            label.Style = FindResource("PersonnelLabelStyle") as Style;
            ParticipantsWrapPanel.Children.Add(label);
        }

        private void FileSelectedFunc()
        {
            // Both the document ids and the displayed file list are rebuilt from the picker's
            // IsSelected items, replacing the earlier choice.
            Vm.request.documentIds = new List<string>(FileSelectionWindow.Instance.Vm.FileListSource.Where(it => it.IsSelected).Select(it => it.FileId));
            Vm.FileListSource = new System.Collections.ObjectModel.ObservableCollection<Models.Common.FileItem>(FileSelectionWindow.Instance.Vm.FileListSource.Where(it => it.IsSelected));
        }

        private void MeetingTimeSelectedFunc(bool IsSure)
        {
            ContentGrid.Children.Remove(MeetingTimeUc.Instance);
            // The picked time is applied when the user confirms, or when it is not later than now.
            // If the picker was cancelled with a future time, a start time that is still in the
            // future is reset to now. For example, cancelling at 9:00 with 10:00 picked and a
            // start of 9:30 resets the start to 9:00.
            if (IsSure || !(DateTime.Now.CompareTo(MeetingTimeUc.Instance.Vm.SeletedTime) < 0))
            {
                Vm.request.startTime = MeetingTimeUc.Instance.Vm.SeletedTime.ToString("yyyy-MM-dd HH:mm:ss");
                Vm.MeetingTime = Vm.request.startTime;
            }
            else
            {
                DateTime time;
                if (DateTime.TryParse(Vm.MeetingTime, out time))
                {
                    if (DateTime.Now.CompareTo(time) < 0)
                    {
                        Vm.request.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        Vm.MeetingTime = Vm.request.startTime;
                    }
                }
            }
        }

        private void List_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The offset moves by the raw wheel Delta, so one notch of 120 scrolls 120 units. Any
            // exception, such as a sender that is not a ScrollViewer, is only written to the
            // console.
            try
            {
                (sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        internal delegate void CreateSuccessEventHandler();

        /// <summary>
        /// Raised with no arguments after a meeting has been created, just before the window hides.
        /// </summary>
        internal event CreateSuccessEventHandler CreateSuccessEvent;
        private void CreateSuccessFunc()
        {
            if (CreateSuccessEvent != null) CreateSuccessEvent();
        }
        private void PreviewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The document id comes from the button's Tag. GetFileDelite returns null on success
            // and supplies the URL and suffix.
            string documentId = (sender as Button).Tag.ToString();
            string fileUrl, suffix;
            string Message = Vm.GetFileDelite(documentId, out fileUrl, out suffix);
            if (Message == null)
            {
                // Comparisons use the lower-cased suffix. jpg and png open BrowserWindow in mode 0
                // and pdf opens it in mode 1; any other type opens a new modeless window that
                // hosts a WebBrowser pointed at the URL.
                if (suffix.ToLower() == "jpg" || suffix.ToLower() == "png")
                {
                    if (BrowserWindow.Instance.Init(fileUrl, 0))
                    {
                        BrowserWindow.Instance.ShowDialog();
                    }
                }
                else if (suffix.ToLower() == "pdf")
                {
                    if (BrowserWindow.Instance.Init(fileUrl, 1))
                    {
                        BrowserWindow.Instance.ShowDialog();
                    }
                }
                else
                {
                    WebBrowser webBrowser = new WebBrowser();
                    new Window { Content = webBrowser, Owner = this }.Show();
                    webBrowser.Navigate(new Uri(fileUrl));
                }
            }
            else
            {
                MessageBoxCustom.Show(Message, "提示");
            }
        }

        private void SetSeatButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the standard WPF MessageBox rather than the custom one.
            if (Item == null)
            {
                MessageBox.Show("请选择会议室！");
                return;
            }

            // Before the scene window opens, LstParticipantIds is cleared and ParticipantIds is
            // set to a copy of the participants, or to just the current user when there are none.
            ServicesManagers.LstParticipantIds = new List<string>();
            ServicesManagers.ParticipantIds = Vm.request.participantIds.Count > 0 ? new List<string>(Vm.request.participantIds) : new List<string> { ServicesManagers.UserDetail.id };
            MeetingRoomSceneWindow setSeatPage = new MeetingRoomSceneWindow(Item.Scale);
            setSeatPage.ConfirmOverEvent -= ConfirmOverFunc;
            setSeatPage.ConfirmOverEvent += ConfirmOverFunc;
            setSeatPage.Owner = this;
            setSeatPage.ShowDialog();
        }

        /// <summary>
        /// Stores the chosen scene, seat assignments and seat grid for ConfirmButton_OnClick, which
        /// serializes them into the request.
        /// </summary>
        private void ConfirmOverFunc(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats)
        {
            Vm.ScenedID = sceneID;
            Vm.Seat_Member = seat_Member;
            Vm.Seats = seats;
        }

        /// <summary>
        /// A checked box means a non-open meeting; Init sets IsChecked to the opposite of
        /// meetingType so the box and Vm.IsOpen agree.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Vm.IsOpen = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            Vm.IsOpen = true;

        }
    }
}
