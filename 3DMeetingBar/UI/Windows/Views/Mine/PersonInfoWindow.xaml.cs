/*
 * Shows and edits the logged-in user's profile through PersonInfoWindowVm: inline name and
 * position editing, an avatar from a file or a camera photo, phone binding, and a 3D image entry.
 * One lazily created instance is shared through Instance, and Init is expected before showing it,
 * to set the owner, clear edit modes and load user info. Successful avatar and name changes are
 * reported through ChangeInfoEvent with type "1" or "2"; the change-mobile button raises
 * UpdateMobileEvent and then closes. The bound-phone state comes from ServicesManagers.loginInfo,
 * both at construction and after BindPhoneWindow returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.Windows.ViewModels.Mine;
using _3DMeetingBar.UI.Windows.Views.Common;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using _3DMeetingBar.Utilities;
using Microsoft.Win32;
using Image = System.Drawing.Image;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Mine
{
    /// <summary>
    /// PersonInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PersonInfoWindow
    {
        /// <summary>
        /// Backing field for Instance; set on first access and never cleared here.
        /// </summary>
        private static PersonInfoWindow m_Instance;

        public PersonInfoWindow()
        {
            InitializeComponent();
            Vm = new PersonInfoWindowVm();
            DataContext = Vm;
            // Only the exact string "0" counts as unbound; any other value, null included, shows
            // the phone as bound.
            if (ServicesManagers.loginInfo.bindMobile == "0")
            {
                Vm.BindPhone = false;
            }
            else
            {
                Vm.BindPhone = true;
            }
        }

        #region 属性
        internal PersonInfoWindowVm Vm { get; set; }

        /// <summary>
        /// Builds the window on first access and returns the same object on every later access.
        /// </summary>
        internal static PersonInfoWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PersonInfoWindow();
                }
                return m_Instance;
            }
        }

        #endregion

        #region 点击事件

        /// <summary>
        /// 修改手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpDateMobileButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Subscribers are notified before this window closes.
            UpdateMobileFunc();
            Close();
        }

        /// <summary>
        /// 绑定手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BindPhoneMobileButton_OnClick(object sender, RoutedEventArgs e)
        {
            BindPhoneWindow bindPhoneWindow = new BindPhoneWindow();
            bindPhoneWindow.Owner = this;
            // ShowDialog blocks until the bind dialog closes. The loginInfo written by
            // BindPhoneWindow on success then decides the state; on cancel, bindMobile keeps its
            // earlier value.
            bindPhoneWindow.ShowDialog();
            if (ServicesManagers.loginInfo.bindMobile == "1")
            {
                Vm.AreaCode = ServicesManagers.loginInfo.areaCode;
                Vm.Mobile = ServicesManagers.loginInfo.mobile;
                Vm.BindPhone = true;
            }
            else
            {
                Vm.BindPhone = false;
            }
        }

        /// <summary>
        /// 修改头像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            // Limits the dialog to JPEG and PNG files; the cropped copy keeps the source
            // extension.
            fileDialog.Filter = "图片|*.jpg;*.jpeg;*.png";
            fileDialog.Multiselect = false;
            if (fileDialog.ShowDialog() == true)
            {
                CutAndUpdateHeadImg(fileDialog.FileName);
            }
        }

        /// <summary>
        /// 拍照更换头像: 选择摄像头, 拍照, 照片同选取的文件一样裁剪、检查并上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoButton_OnClick(object sender, RoutedEventArgs e)
        {
            CameraSelectedWindow cameraSelectedWindow = new CameraSelectedWindow();
            // Init returning false is treated as no camera being present.
            if (!cameraSelectedWindow.Init())
            {
                MessageBox.MessageBox.Show("没有摄像头，无法拍照。", "提示");
                return;
            }
            cameraSelectedWindow.Owner = this;
            if (cameraSelectedWindow.ShowDialog() != true) return;

            // The photo goes to a new file in the temp folder. CameraWindow starts the camera
            // saved above.
            string photoPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            CameraWindow cameraWindow = new CameraWindow(photoPath);
            cameraWindow.Owner = this;
            if (cameraWindow.ShowDialog() == true)
            {
                CutAndUpdateHeadImg(photoPath);
            }
        }

        /// <summary>
        /// 按 1:1 裁剪图片, 检查大小与宽高比后上传为头像
        /// </summary>
        /// <param name="imgPath">选取的文件或拍的照片</param>
        private void CutAndUpdateHeadImg(string imgPath)
        {
            try
            {
                // Crops are written to an img_temp folder under the application base directory,
                // which is created on first use.
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "img_temp"))
                {
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "img_temp");
                }
                // The name is built from the current time to the second plus the source extension.
                // Two crops of the same type within one second get the same path.
                string cutImgPath = AppDomain.CurrentDomain.BaseDirectory + "img_temp" + Path.DirectorySeparatorChar +
                            DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(imgPath);
                // The ImageWindow arguments 1, 1 and cutImgPath request the 1:1 crop and the output
                // path. The file at cutImgPath is only read after the crop window returns true.
                ImageWindow imageWindow = new ImageWindow(imgPath, 1, 1, cutImgPath);
                if (imageWindow.ShowDialog() == true)
                {
                    FileInfo cutFile = new FileInfo(cutImgPath);
                    // The limit is 10 × 1024 × 1024 = 10,485,760 bytes.
                    if (cutFile.Length > 1024 * 1024 * 10)
                    {
                        MessageBox.MessageBox.Show("图片不能大于10MB。", "提示");
                        return;
                    }

                    Image image = Image.FromFile(cutImgPath);
                    // This is integer division. For example, 200×199 gives 1 and passes, and
                    // 399×200 also gives 1, while 199×200 gives 0 and is rejected.
                    if (image.Size.Width / image.Size.Height != 1)
                    {
                        MessageBox.MessageBox.Show("图片的宽高比应为1:1", "提示");
                        // Image.FromFile keeps the file locked until disposal, so the image is
                        // released on both paths before the file is reused.
                        image.Dispose();
                        return;
                    }

                    image.Dispose();
                    // Returns null on success; only then are subscribers told the new avatar path,
                    // with type "1".
                    string error = Vm.UpdateHeadImg(cutImgPath);
                    if (error != null)
                    {
                        MessageBox.MessageBox.Show(error, "提示");
                    }
                    else
                    {
                        ChangeInfoFunc("1", cutImgPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the file, image or upload steps ends here. The full
                // exception text is shown to the user.
                MessageBox.MessageBox.Show(ex.ToString(), "提示");
            }

        }

        /// <summary>
        /// 编辑职位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PositionButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Enters edit mode with the text box seeded from the current value; the edit is
            // committed when focus leaves or the mouse is released on the window.
            Vm.IsEditPosition = true;
            PositionTextBox.Text = Vm.Position;
            PositionTextBox.Focus();
        }

        /// <summary>
        /// 编辑修改职位焦点离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PositionTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Vm.IsEditPosition = false;
            // Unchanged or blank text is dropped without a request. A successful position change
            // raises no ChangeInfoEvent, unlike a name change.
            if (PositionTextBox.Text == Vm.Position || string.IsNullOrWhiteSpace(PositionTextBox.Text)) return;

            // Null arguments leave those fields untouched; only the position is sent.
            string error = Vm.UpdateUserInfo(null, PositionTextBox.Text.Trim(), null);
            if (error != null)
            {
                MessageBox.MessageBox.Show(error, "提示");
            }
        }

        /// <summary>
        /// 编辑姓名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditNameButton_OnClick(object sender, RoutedEventArgs e)
        {
            NameTextBox.Text = Vm.Name;
            Vm.IsEditName = true;
            NameTextBox.Focus();
        }

        /// <summary>
        /// 编辑姓名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Vm.IsEditName = false;
            // Same rule as for position: unchanged or blank input sends nothing.
            if (NameTextBox.Text == Vm.Name || string.IsNullOrWhiteSpace(NameTextBox.Text)) return;

            string error = Vm.UpdateUserInfo(NameTextBox.Text.Trim(), null, null);
            if (error != null)
            {
                MessageBox.MessageBox.Show(error, "提示");
            }
            else
            {
                ChangeInfoFunc("2", NameTextBox.Text.Trim());
            }
        }

        /// <summary>
        /// 鼠标左键抬起-用于文本框失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowBase_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Commits any open edit when the mouse is released on the window. An early return in
            // the name branch, on unchanged, blank or failed input, also skips the position
            // branch.
            if (Vm.IsEditName)
            {
                Vm.IsEditName = false;
                if (NameTextBox.Text == Vm.Name || string.IsNullOrWhiteSpace(NameTextBox.Text)) return;

                string error = Vm.UpdateUserInfo(NameTextBox.Text.Trim(), null, null);
                if (error != null)
                {
                    MessageBox.MessageBox.Show(error, "提示");
                    return;
                }
                else
                {
                    ChangeInfoFunc("2", NameTextBox.Text.Trim());
                }
            }

            if (Vm.IsEditPosition)
            {
                Vm.IsEditPosition = false;

                if (PositionTextBox.Text == Vm.Position || string.IsNullOrWhiteSpace(PositionTextBox.Text)) return;

                string error = Vm.UpdateUserInfo(null, PositionTextBox.Text.Trim(), null);
                if (error != null)
                {
                    MessageBox.MessageBox.Show(error, "提示");
                }
            }

        }

        /// <summary>
        /// 3D形象
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Enter3DButton_OnClick(object sender, RoutedEventArgs e)
        {
            // GetMemberKey returns null on success; the 3D window is then opened with
            // ServicesManagers.memberKey.
            string error = Vm.GetMemberKey();

            if (error == null)
            {
                UiManager.Instance.Open3dWindow(TdWindowType.SetTdImage, ServicesManagers.memberKey, null, null);
            }
            else
            {
                MessageBox.MessageBox.Show(error, "提示");
            }
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Commas are stripped as they are typed. Setting Text raises TextChanged again, and
            // that second pass finds no comma, so it ends there.
            if (NameTextBox.Text.Contains(","))
            {
                NameTextBox.Text = NameTextBox.Text.Replace(",", "");
            }
        }
        #endregion

        internal bool Init()
        {
            // Attaches the window to the main window before it is shown.
            Owner = MainWindow.Instance;
            Vm.IsEditName = false;
            Vm.IsEditPosition = false;
            // Reloads the profile on each Init, because the shared instance may be reused.
            Vm.GetUserInfoById();
            return true;
        }


        #region 自定义事件
        /// <summary>
        /// type is "1" for a new avatar (value is the cropped file path) or "2" for a new name
        /// (value is the trimmed name).
        /// </summary>
        internal delegate void ChangeInfoEventHandler(string type, string value);

        /// <summary>
        /// 信息修改事件
        /// </summary>
        internal event ChangeInfoEventHandler ChangeInfoEvent;

        private void ChangeInfoFunc(string type, string value)
        {
            ChangeInfoEvent?.Invoke(type, value);
        }
        internal delegate void UpdateMobileEventHandler();

        /// <summary>
        /// A plain delegate field rather than an event, so outside code can assign it as well as
        /// add handlers to it.
        /// </summary>
        internal UpdateMobileEventHandler UpdateMobileEvent;

        private void UpdateMobileFunc()
        {
            UpdateMobileEvent?.Invoke();
        }
        #endregion

    }
}
