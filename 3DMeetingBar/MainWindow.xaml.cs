/*
 * Runs the application's single main window, which switches between a compact login view and a
 * larger main view whose pages are singleton controls placed in ContentDockPanel. The constructor
 * creates the tray icon and then shows the login view; the login success callback resizes the
 * window, loads user data into the view model and the page singletons, and then selects the
 * meeting page. MenuType holds the key of the page now shown, and it is shared by every menu
 * handler: a handler returns early when its key already matches, and otherwise usually clears the
 * content area and adds its page once that page's Init succeeds. Logout empties the page data,
 * nulls MenuType and ServicesManagers.loginInfo, and shows the login view again. On load the
 * window handle is written to temp_hwnd.txt in the base directory, and the file is deleted when
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.UI;
using _3DMeetingBar.UI.UserControls.Views.File;
using _3DMeetingBar.UI.UserControls.Views.Group;
using _3DMeetingBar.UI.UserControls.Views.MeetingBar;
using _3DMeetingBar.UI.UserControls.Views.Nornal;
using _3DMeetingBar.UI.UserControls.Views.PhoneBook;
using _3DMeetingBar.UI.UserControls.Views.Setting;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.Mine;
using _3DMeetingBar.UI.Windows.Views.Nornal;
using _3DMeetingBar.UI.Windows.ViewModels;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;


namespace _3DMeetingBar
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The three window-level events these delegates type are raised only through
        /// MainMenuChangedFunc, MainSizeChangedFunc and TitleBackFunc.
        /// </summary>
        internal delegate void MainMenuChangedEventHandler(string type);
        internal delegate void MainSizeChangedEventHandler(bool isLarge);
        internal delegate void TitleBackEventHandler();

        /// <summary>
        /// 主菜单按钮改变事件
        /// </summary>
        internal event MainMenuChangedEventHandler MainMenuChangedEvent;
        /// <summary>
        /// MainWindow大小改变事件
        /// </summary>
        internal event MainSizeChangedEventHandler MainSizeChangedEvent;

        /// <summary>
        /// 标题后退按钮点击事件
        /// </summary>
        internal event TitleBackEventHandler TitleBackEvent;

        /// <summary>
        /// Set in the constructor, so Instance points to the most recently constructed MainWindow.
        /// </summary>
        internal static MainWindow Instance;
        internal MainWindowVm Vm { get; set; }
        internal LoginUc LoginUserControl { get; set; }
        /// <summary>
        /// True while MaxButton_OnClick has stretched the window over the work area;
        /// TitleDockPanel_MouseDown recomputes it from the actual width before toggling.
        /// </summary>
        private bool isMax = false;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private DispatcherTimer m_NoticeTimer;
        /// <summary>
        /// Page key compared by plain string equality in every menu handler; it is null at start
        /// and after logout, so the first page choice is never skipped by an early return.
        /// </summary>
        private string menuType;
        public string MenuType
        {
            get { return menuType; }
            set { menuType = value; }
        }
        /// <summary>
        /// Bounds saved just before maximizing and put back on the next toggle; they only hold a
        /// real value after the first maximize.
        /// </summary>
        private Rect rcnormal;
        public MainWindow()
        {
            // Instance is assigned first, so it already points to this window while
            // InitializeComponent and Login run.
            Instance = this;
            InitializeComponent();
            Vm = new MainWindowVm();
            DataContext = Vm;
            // Notify creates notifyIcon, so it has to run before the Click subscription a few
            // lines below.
            Notify();
            Loaded += MainWindow_Loaded;
            Closed += MainWindow_Closed;
            // Removing the handler before adding it leaves exactly one subscription, even if this
            // code runs more than once.
            PreviewMouseLeftButtonUp -= MainWindow_PreviewMouseLeftButtonUp;
            PreviewMouseLeftButtonUp += MainWindow_PreviewMouseLeftButtonUp;
            notifyIcon.Click -= Show;
            notifyIcon.Click += Show;
            m_NoticeTimer = new DispatcherTimer();
            m_NoticeTimer.Interval = TimeSpan.FromSeconds(1);
            m_NoticeTimer.Tick += M_NoticeTimer_Tick;
            // Passing true gives LoginUc its auto-login flag and puts the window in the compact
            // login layout.
            Login(true);
        }
        /// <summary>
        /// Writes the native window handle as a decimal string to temp_hwnd.txt next to the
        /// executable; any exception is swallowed, so a failed write never stops the window from
        /// loading.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                if (System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "temp_hwnd.txt"))
                {
                    System.IO.Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "temp_hwnd.txt");
                }

                // FileMode.Create truncates any existing file, so the file holds only the current
                // handle.
                using (System.IO.FileStream fs = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory + "temp_hwnd.txt", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // Closing the writer flushes the line into fs before the using block disposes
                    // the stream.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                    sw.WriteLine(new WindowInteropHelper(this).Handle.ToString());
                    sw.Close();
                    sw.Dispose();
                }

            }
            catch
            {

            }

        }
        /// <summary>
        /// Handles every main-menu radio button, and the button's Tag names the page. "3DTY" opens
        /// a modal scene window without touching MenuType or the content area. "PhoneBook" and
        /// "Group" need a bound mobile number. Every other tag clears the content area and raises
        /// MainMenuChangedEvent, which leaves placing the page to that event's subscribers.
        /// </summary>
        private void MainMenuRadioButton_Click(object sender, RoutedEventArgs e)
        {

            var menuType = (sender as RadioButton).Tag.ToString();
            // Clicking the page already shown does nothing. Because "3DTY" never sets MenuType,
            // the scene window opens on every click.
            if (MenuType == menuType) return;
            if (menuType == "3DTY")
            {
                MeetingRoomSceneWindow win = new MeetingRoomSceneWindow("");
                win.Owner = this;
                win.ShowDialog();
            }
            else
            {
                if ((menuType == "PhoneBook" || menuType == "Group") && ServicesManagers.loginInfo.bindMobile == "0")
                {
                    if (MessageBox.Show("绑定手机号后可使用通讯录邀请,可创建群组一键发起会议。", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        BindPhoneWindow win = new BindPhoneWindow();
                        win.Owner = this;
                        win.ShowDialog();
                        // bindMobile is checked again after the bind dialog closes, so the page
                        // switches only if binding actually produced "1"; otherwise the current
                        // page stays.
                        if (ServicesManagers.loginInfo.bindMobile == "1")
                        {
                            ContentDockPanel.Children.Clear();
                            MainMenuChangedFunc(menuType);
                        }
                    }
                }
                else
                {
                    ContentDockPanel.Children.Clear();
                    MainMenuChangedFunc(menuType);
                }
            }
        }
        private void Title_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the title area move the window; DragMove needs the left button held, which this
            // MouseLeftButtonDown handler guarantees.
            this.DragMove();
        }
        private void MainWindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Order on close: stop the 3D thread, remove the tray icon, delete temp_hwnd.txt (a
        /// failure is only written to the console), shut the application down, and then, if a user
        /// is still logged in, log out and show any returned message.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            UiManager.Instance.Stop3dThread();
            if (notifyIcon != null)
                notifyIcon.Dispose();

            try
            {
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "temp_hwnd.txt"))
                {
                    System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + "temp_hwnd.txt");
                }
            }
            catch
            {
                System.Console.WriteLine("删除失败：{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "temp_hwnd.txt");
            }
            Application.Current.Shutdown();
            if (ServicesManagers.loginInfo != null)
            {
                string result = Vm.Logout();
                if (result != null)
                {
                    MessageBox.Show(result, "提示");
                }
            }
        }

        /// <summary>
        /// While Vm.IsLogin is true the login view is showing and the button simply closes the
        /// window. In the main view, a remembered choice decides: CloseOrHide true closes the
        /// window and false hides it to the tray. With no remembered choice, the CloseTypeWindow
        /// dialog asks, provided its Init returns true.
        /// </summary>
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Vm.IsLogin)
            {
                Close();
            }
            else
            {
                if (ServicesManagers.settingInfo.RememberCloseType)
                {
                    if (ServicesManagers.settingInfo.CloseOrHide)
                    {
                        Close();
                    }
                    else
                    {
                        // This is the parameterless Window.Hide, not the tray overload below; the
                        // window stays alive and the tray icon's Show brings it back.
                        Hide();
                    }
                }
                else
                {
                    if (CloseTypeWindow.Instance.Init())
                        CloseTypeWindow.Instance.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Logout order: close any open 3D window, tell the server, clear all cached page data and
        /// loginInfo, rebuild the login view with auto-login off, and only then close the SQLite
        /// connection.
        /// </summary>
        public void LogoutButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (UiManager.Instance.Current3dWindow != null)
                UiManager.Instance.CloseTdWindowEvent.Invoke();
            // The server is told while the token is still held; the local logout goes on either way.
            Vm.Logout();
            LoginOutPutALLOver();
            Login(false);
            SqliteHelper.Close(SqliteHelper.connection);
        }
        /// <summary>
        /// Puts every singleton page back to empty collections and cleared flags and detail grids,
        /// so the next account sees nothing from the previous one.
        /// </summary>
        public void LoginOutPutALLOver()
        {
            //主界面
            MeetingBarUc.Instance.Vm.HaveMeeting = false;
            MeetingBarUc.Instance.Vm.Flag_First = false;
            MeetingBarUc.Instance.Vm.MeetingListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.MeetingBar.MeetingItem>();
            //通讯录
            PhoneBookUc.Instance.Vm.HaveFriends = false;
            PhoneBookUc.Instance.gdDeatil.Children.Clear();
            PhoneBookUc.Instance.Vm.PhoneBookListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.PhoneBook.PhoneBookItem>();
            //群组
            GroupUc.Instance.Vm.HaveGroup = false;
            GroupUc.Instance.Vm.GroupListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.Group.GroupItem>();
            GroupUc.Instance.Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.Group.GroupItem>();
            GroupUc.Instance.Vm.CurrentItem = null;
            GroupUc.Instance.gdDeatil.Children.Clear();
            GroupUc.Instance.Vm.GroupListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.Group.GroupItem>();
            GroupUc.Instance.Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.Group.GroupItem>();

            //文件
            FileUc.Instance.Vm.FileCount = 0;
            FileUc.Instance.Vm.FileListSource = new System.Collections.ObjectModel.ObservableCollection<UI.UserControls.Models.File.FileItem>();
            // A null MenuType means the first page chosen after the next login is never skipped as
            // already shown.
            MenuType = null;
            // With loginInfo null, MainWindow_Closed skips the server logout.
            ServicesManagers.loginInfo = null;
        }
        /// <summary>
        /// Maximizes by hand by placing the window over SystemParameters.WorkArea, which leaves out
        /// the taskbar, rather than setting WindowState. For example, on a 1920×1080 screen with a
        /// 40-unit bottom taskbar the window becomes Left 0, Top 0, 1920×1040. ResizeMode is
        /// CanResize only during the change and is set back to CanMinimize at the end.
        /// </summary>
        private void MaxButton_OnClick(object sender, RoutedEventArgs e)
        {
            ResizeMode = ResizeMode.CanResize;

            if (!isMax)
            {
                rcnormal = new Rect(Left, Top, Width, Height);//still normal now, save the location befor normalize
                Rect workArea = SystemParameters.WorkArea; //获取工作区大小

                this.Left = workArea.Left;
                this.Top = workArea.Top;
                this.Width = workArea.Width;
                this.Height = workArea.Height;
                Vm.MaxButtonIcon =
           "pack://application:,,,/3DMeetingBar.Resources;component/Images/Login/ShrinkButton.png";
                isMax = true;
            }
            else
            {
                Left = rcnormal.Left;//user may move the window while it's max, so left and top also has to be located again
                Top = rcnormal.Top;
                Width = rcnormal.Width;
                Height = rcnormal.Height;
                Vm.MaxButtonIcon =
            "pack://application:,,,/3DMeetingBar.Resources;component/Images/Login/Maximization.png";
                isMax = false;
            }
            ResizeMode = ResizeMode.CanMinimize;
        }
        /// <summary>
        /// A window stretched by MaxButton_OnClick stays in the Normal state, so restoring it from
        /// minimized brings back the stretched bounds.
        /// </summary>
        private void MinButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Minimized;
            }
        }

        private void TitleBackButton_OnClick(object sender, RoutedEventArgs e)
        {
            TitleBackFunc();
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Removes the button's own context menu so that right-clicking opens nothing;
        /// SettingButton_OnClick opens the named contextMenu on a left click instead.
        /// </summary>
        private void SettingButton_Initialized(object sender, EventArgs e)
        {
            (sender as Button).ContextMenu = null;
        }

        /// <summary>
        /// Opens the menu under the button, then refreshes the displayed versions. The room version
        /// is fetched for Vm.CompanyId only when ManagerCompnayMeetingUc reports that a company
        /// exists.
        /// </summary>
        private void SettingButton_OnClick(object sender, RoutedEventArgs e)
        {
            contextMenu.PlacementTarget = (Button)sender;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.IsOpen = true;
            Vm.VRIMGVersionUp = Vm.Get3DIMGVersion();
            Vm.IsHaveCom = ManagerCompnayMeetingUc.Instance.Init(true);
            if (Vm.IsHaveCom) Vm.RoomVersionUp = Vm.GetRoomVersion(Vm.CompanyId);
        }

        /// <summary>
        /// The personal info window is a reused singleton, so each handler is removed and then
        /// added, keeping one subscription however often the dialog opens.
        /// </summary>
        private void PersonInfoMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (PersonInfoWindow.Instance.Init())
            {
                PersonInfoWindow.Instance.Owner = this;
                PersonInfoWindow.Instance.UpdateMobileEvent -= UpdataMobile;
                PersonInfoWindow.Instance.UpdateMobileEvent += UpdataMobile;
                PersonInfoWindow.Instance.ChangeInfoEvent -= ChangeInfoFunc;
                PersonInfoWindow.Instance.ChangeInfoEvent += ChangeInfoFunc;
                PersonInfoWindow.Instance.ShowDialog();
            }
        }

        /// <summary>
        /// Uses the same bind-phone gate as PhoneBook and Group. When the number is not bound, the
        /// Exchange page appears only if the bind dialog sets bindMobile to "1".
        /// </summary>
        private void ExchangeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ServicesManagers.loginInfo.bindMobile == "0")
            {
                if (MessageBox.Show("绑定手机号后可使用通讯录邀请,可创建群组一键发起会议。", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    BindPhoneWindow win = new BindPhoneWindow();
                    win.Owner = this;
                    win.ShowDialog();
                    if (ServicesManagers.loginInfo.bindMobile == "1")
                    {
                        if (MenuType == "Exchange") return;
                        if (ExchangeUc.Instance.Init())
                        {
                            ContentDockPanel.Children.Clear();
                            ContentDockPanel.Children.Add(ExchangeUc.Instance);
                            MenuType = "Exchange";
                        }
                    }
                }
            }
            else
            {
                if (MenuType == "Exchange") return;
                if (ExchangeUc.Instance.Init())
                {
                    ContentDockPanel.Children.Clear();
                    ContentDockPanel.Children.Add(ExchangeUc.Instance);
                    MenuType = "Exchange";
                }
            }
        }

        /// <summary>
        /// Shows the password-change page if it is not already showing and its Init succeeds.
        /// </summary>
        private void UpdatePasswordMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuType == "UpdatePassword") return;
            if (ResetPasswordUc.Instance.Init())
            {
                ContentDockPanel.Children.Clear();
                ContentDockPanel.Children.Add(ResetPasswordUc.Instance);
                MenuType = "UpdatePassword";
            }
        }

        /// <summary>
        /// Shows the set-password page under the same already-shown and Init checks.
        /// </summary>
        private void SetPasswordMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuType == "SetPassword") return;
            if (SetPasswordUc.Instance.Init())
            {
                ContentDockPanel.Children.Clear();
                ContentDockPanel.Children.Add(SetPasswordUc.Instance);
                MenuType = "SetPassword";
            }
        }

        /// <summary>
        /// The init check here goes through the control's view model,
        /// SystemSettingUc.Instance.Vm.Init, not the control itself.
        /// </summary>
        private void NornalSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuType == "SystemSetting") return;
            if (SystemSettingUc.Instance.Vm.Init())
            {
                ContentDockPanel.Children.Clear();
                ContentDockPanel.Children.Add(SystemSettingUc.Instance);
                MenuType = "SystemSetting";
            }
        }

        private void DownLoadMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            DownLoad();
        }

        /// <summary>
        /// The about page has no Init step, so it is shown whenever it is not already current.
        /// </summary>
        private void About3DMBMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (MenuType == "AboutMeetingBar") return;
            ContentDockPanel.Children.Clear();
            ContentDockPanel.Children.Add(AboutMeetingBarUc.Instance);
            MenuType = "AboutMeetingBar";
        }
        private void M_NoticeTimer_Tick(object sender, EventArgs e)
        {


        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="IsAutoLogin"></param>
        public void Login(bool IsAutoLogin)
        {
            // A new LoginUc is built on every call. The window becomes 300×440 centred on the
            // primary screen; for example, on 1920×1080, Left is (1920−300)/2 = 810 and Top is
            // (1080−440)/2 = 320. Vm.IsLogin becomes true, which makes the close button exit, and
            // the menu and content panels are collapsed.
            LoginUserControl = new LoginUc(IsAutoLogin);
            LoginUserControl.LoadSuccessEvent -= LoginUc_LoadSuccessEvent;
            LoginUserControl.LoadSuccessEvent += LoginUc_LoadSuccessEvent;
            this.Width = 300;
            this.Height = 440;
            TitleDockPanel.Height = 42;
            Left = (SystemParameters.PrimaryScreenWidth - 300) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - 440) / 2;
            Vm.IsLogin = true;
            WindowState = WindowState.Normal;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Vm.MaxButtonIcon =
           "pack://application:,,,/3DMeetingBar.Resources;component/Images/Login/Maximization.png";
            isMax = false;
            ResizeMode = ResizeMode.CanMinimize;
            MenuDockPanel.Visibility = Visibility.Collapsed;
            ContentDockPanel.Visibility = Visibility.Collapsed;

            // A login screen still shown (an expired session met during logout) is replaced.
            LoginGrid.Children.Clear();
            LoginGrid.Children.Add(LoginUserControl);
        }

        /// <summary>
        /// 登录成功回调事件
        /// </summary>
        private void LoginUc_LoadSuccessEvent()
        {
            //加载主界面相关内容

            this.Visibility = Visibility.Collapsed;
            // The window is collapsed here and the rest runs later through Dispatcher.BeginInvoke,
            // after this event returns; the window is made visible again only once it has been
            // resized and the login control removed.
            MenuDockPanel.Visibility = Visibility.Visible;
            ContentDockPanel.Visibility = Visibility.Visible;
            Dispatcher.BeginInvoke((Action)(() =>
            {
                ServicesManagers.versionInfo = new GlobalVersionInfo();
                // The call is there only to touch DataAccess.Instance and make sure the singleton
                // exists; the returned string is discarded.
                DataAccess.Instance.ToString();
                this.Width = 800;
                this.Height = 520;
                TitleDockPanel.Height = 44;
                Vm.IsLogin = false;
                Vm.IsBakcVisibility = false;
                Left = SystemParameters.PrimaryScreenWidth / 2 - 483;
                Top = SystemParameters.PrimaryScreenHeight / 2 - 382.5;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Screen.WorkingArea is in device pixels, and TransformFromDevice turns it into
                // WPF units. At 150% scaling, a 1920×1040 area becomes 1280×693.3, which gives
                // Left (1280−800)/2 = 240 and Top (693.3−520)/2 ≈ 86.7.
                if (WindowState == WindowState.Normal)//上一次窗口状态为普通状态
                {
                    System.Drawing.Rectangle rectangle = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    Matrix matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                    System.Windows.Point point = matrix.Transform(new System.Windows.Point(rectangle.Right, rectangle.Bottom));
                    Left = (point.X - Width) / 2;
                    Top = (point.Y - Height) / 2;
                }
                LoginGrid.Children.Remove(LoginUserControl);
                ResizeMode = ResizeMode.CanMinimize;

                this.Visibility = Visibility.Visible;

                // BindPhone ends up true only when the mobile is bound and the login was not by
                // password; every other case gives false.
                Vm.IsWeChatLogin = !ServicesManagers.IsPasswordLogin;
                if (ServicesManagers.loginInfo.bindMobile == "0")
                {
                    Vm.BindPhone = false;

                }
                else
                {
                    if (Vm.IsWeChatLogin)
                        Vm.BindPhone = true;
                    else
                        Vm.BindPhone = false;
                }

                // HeadImg is read from ServicesManagers.UserDetail right after GetUserInfoById
                // runs.
                Vm.GetUserInfoById();
                Vm.HeadImg = ServicesManagers.UserDetail.headImg;
                Vm.GetCompany();
                // The pages start with Init(false), whereas the refresh button calls Init(true).
                // Handlers are removed before being added because these singletons outlive each
                // login.
                PhoneBookUc.Instance.Init(false);
                PhoneBookUc.Instance.DownloadEvent -= DownLoad;
                PhoneBookUc.Instance.DownloadEvent += DownLoad;
                UI.UserControls.Views.Helper.Helper.Instance.Init(false);
                SettingHelper.Instance.GetSettingInfo(ServicesManagers.loginInfo.mobile);
                CustemizationMembersUc.Instance.ChangeInfoEvent -= Instance_ChangeInfoEvent;
                CustemizationMembersUc.Instance.ChangeInfoEvent += Instance_ChangeInfoEvent;
                GroupUc.Instance.Init(false);
                FileUc.Instance.Init(false);
                // Setting IsChecked does not raise Click, so the click handler is called directly;
                // MenuType is null at this point, so the switch to the meeting page goes ahead.
                MeetingBarRadioButton.IsChecked = true;
                MeetingBarUc.Instance.Init(false);
                MainMenuRadioButton_Click(MeetingBarRadioButton, null);
                Vm.IsHaveCom = ManagerCompnayMeetingUc.Instance.Init(true);
            }));
        }

        /// <summary>
        /// Only value is used: it becomes the title image, and type is ignored.
        /// </summary>
        private void Instance_ChangeInfoEvent(string type, string value)
        {
            Vm.TitleImg = value;
        }

        /// <summary>
        /// Raised by PersonInfoWindow.UpdateMobileEvent and shows the mobile-update page unless it
        /// is already current.
        /// </summary>
        internal void UpdataMobile()
        {
            if (MenuType == "UpdataMobile") return;
            ContentDockPanel.Children.Clear();
            if (UpdateMobileUc.Instance.Init())
            {
                ContentDockPanel.Children.Add(UpdateMobileUc.Instance);
                MenuType = "UpdataMobile";
            }
        }

        /// <summary>
        /// Reached from the menu item and from PhoneBookUc.DownloadEvent, and shows the download
        /// page unless it is already current.
        /// </summary>
        private void DownLoad()
        {
            if (MenuType == "DownLoad") return;
            ContentDockPanel.Children.Clear();
            if (DownLoadUc.Instance.Init())
            {
                ContentDockPanel.Children.Add(DownLoadUc.Instance);
                MenuType = "DownLoad";
            }
        }
        /// <summary>
        /// Type "1" pushes the new head image to the main view model, the meeting list, the meeting
        /// detail window and the group members, and also stores it in UserDetail.headImg. Type "2"
        /// updates the name in the same views, but UserDetail is left unchanged. Any other type
        /// does nothing.
        /// </summary>
        private void ChangeInfoFunc(string type, string value)
        {
            switch (type)
            {
                case "1"://head
                    Vm.HeadImg = value;
                    MeetingBarUc.Instance.Vm.ChangeHeadImg(ServicesManagers.UserDetail.id, value);
                    MeetingDetailedWindow.Instance.Vm.ChangeHeadImg(ServicesManagers.UserDetail.id, value);
                    GroupMembersUc.Instance.Vm.ChangeHeadImg(ServicesManagers.UserDetail.id, value);
                    ServicesManagers.UserDetail.headImg = value;
                    break;
                case "2"://name
                    Vm.Name = value;
                    MeetingBarUc.Instance.Vm.ChangeName(ServicesManagers.UserDetail.id, value);
                    MeetingDetailedWindow.Instance.Vm.ChangeName(ServicesManagers.UserDetail.id, value);
                    GroupMembersUc.Instance.Vm.ChangeName(ServicesManagers.UserDetail.id, value);
                    break;
                case "3":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 通知区域托盘
        /// </summary>
        private void Notify()
        {

            // Builds the tray icon from the executable's associated icon, with a balloon timeout
            // of 2000 ms and a context menu whose Open item calls Show and whose Exit item calls
            // Close.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = "3D会吧";
            notifyIcon.Text = "3D会吧";
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            notifyIcon.Visible = true;
            // The balloon shows only once the icon is set and visible.
            notifyIcon.ShowBalloonTip(2000);
            // The constructor text is replaced at once by the Text assigned on the next line.
            System.Windows.Forms.MenuItem open = new System.Windows.Forms.MenuItem("Open");
            open.Text = "打开";
            open.Click -= Show;
            open.Click += Show;
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("Exit");
            exit.Text = "退出";
            exit.Click -= Close;
            // Close here binds to the Close(object, EventArgs) overload below, which matches
            // EventHandler, not Window.Close; so Exit disposes the icon and shuts the application
            // down.
            exit.Click += Close;
            System.Windows.Forms.MenuItem[] children = new System.Windows.Forms.MenuItem[] { open, exit };
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(children);
        }

        /// <summary>
        /// 托盘的菜单的显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Show(object sender, EventArgs e)
        {
            // Runs for a tray icon click and for the Open item: makes the window visible, puts it
            // back in the taskbar, activates it and un-minimizes it.
            if (this.Visibility!=Visibility.Visible)
                this.Visibility = Visibility.Visible;
            this.ShowInTaskbar = true;
            this.Activate();
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Hides the window and removes its taskbar button while keeping it alive, so Show can
        /// bring it back.
        /// </summary>
        private void Hide(object sender, EventArgs e)
        {
            this.ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 托盘上的菜单的退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close(object sender, EventArgs e)
        {
            // The icon is disposed before Shutdown so that the tray entry goes away at once.
            notifyIcon.Dispose();
            Application.Current.Shutdown();

        }
        /// <summary>
        /// 标题后退按钮点击事件
        /// </summary>
        private void TitleBackFunc()
        {
            // The null-conditional call makes a click with no subscribers harmless.
            TitleBackEvent?.Invoke();
        }

        /// <summary>
        /// 主菜单更改时事件
        /// </summary>
        /// <param name="type">菜单类型</param>
        internal void MainMenuChangedFunc(string type)
        {
            // MenuType is set before the event is raised, so subscribers already see the new page
            // key.
            MenuType = type;
            MainMenuChangedEvent?.Invoke(type);
        }
        /// <summary>
        /// MainWindow大小改变时事件
        /// </summary>
        /// <param name="isLarge">true 相应大 false 相对小</param>
        internal void MainSizeChangedFunc(bool isLarge)
        {
            // true means the larger layout and false the smaller one; the event is raised only if
            // something has subscribed.
            MainSizeChangedEvent?.Invoke(isLarge);
        }

        /// <summary>
        /// A double-click on the title toggles maximize. isMax is recomputed by comparing
        /// ActualWidth exactly with the work-area width: at 1920 against a 1920 work area it
        /// becomes true and the toggle restores rcnormal; at any other width it becomes false and
        /// the toggle maximizes.
        /// </summary>
        private void TitleDockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (ActualWidth == SystemParameters.WorkArea.Width)
                {
                    isMax = true;
                }
                else
                {
                    isMax = false;
                }
                MaxButton_OnClick(null, null);
            }

        }


        /// <summary>
        /// Sizes the help detail box from the window's Width and Height. Below 900 wide it is fixed
        /// at 510 wide, so the 800×520 main view gives 510×520. From 900 up it matches the window,
        /// and the window border thickness is set to 0.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Width < 900)
            {
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.RenderSize = new System.Windows.Size(510, this.Height);
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.Width = 510;
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.Height = this.Height;
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.UseLayoutRounding = true;
            }
            else
            {
                this.BorderThickness = new Thickness(0);
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.RenderSize = new System.Windows.Size(this.Width, this.Height);
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.Width = this.Width;
                UI.UserControls.Views.Helper.Helper.Instance.rtbDetail.Height = this.Height;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        //刷新按钮
        private void RefurbishButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Runs only while ServicesManagers.IsConnected is true. It reloads the company, then
            // forces Init(true) on the current page if that page is MeetingBar, Group, PhoneBook
            // or File; other pages get only the company reload.
            if (ServicesManagers.IsConnected)
            {
                Vm.GetCompany();
                if (MenuType == "MeetingBar")
                    MeetingBarUc.Instance.Init(true);
                if (MenuType == "Group")
                    GroupUc.Instance.Init(true);
                if (MenuType == "PhoneBook")
                    PhoneBookUc.Instance.Init(true);
                if (MenuType == "File")
                    FileUc.Instance.Init(true);

            }
            else
            {
                MessageBox.Show("当前网络不可用，请检查网络!", "提示");
            }

        }

        /// <summary>
        /// Builds a fresh ManagerCompnayMeetingUc each time, unlike the singleton Instance used by
        /// the settings button; the dialog opens whatever Init returns.
        /// </summary>
        private void ManagerCompnayMeetingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ManagerCompnayMeetingUc win = new ManagerCompnayMeetingUc();
            win.Init(true);
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// GetMemberKey returns null on success and error text otherwise. On success the 3D window
        /// opens in SetTdImage mode using ServicesManagers.memberKey, which is read after that
        /// call.
        /// </summary>
        private void Enter3DButton_OnClick(object sender, RoutedEventArgs e)
        {
            string error = Vm.GetMemberKey();
            if (error == null)
            {
                UiManager.Instance.Open3dWindow(TdWindowType.SetTdImage, ServicesManagers.memberKey, null, null);
            }
            else
            {
                MessageBox.Show(error, "提示");
            }


        }
    }
}
