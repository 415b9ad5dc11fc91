/*
 * Shows a live camera preview and saves one frame as a JPEG to a path the caller supplies. The
 * path-taking constructor creates the view model and hooks the Loaded and Closed handlers. On
 * load, the view model lists the cameras and a combo box selection picks one. Each selection
 * change stops the player and attaches a new capture device for the chosen camera. The photo
 * button saves the current frame and closes the window with DialogResult true; closing stops the
 * capture.
 */
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.Windows.Models.Common;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using AForge.Video.DirectShow;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AForge.Video;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// CameraWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraWindow : Window
    {
        /// <summary>
        /// Only the path-taking constructor sets this, so it stays null after the parameterless
        /// one.
        /// </summary>
        internal CameraWindowVm Vm { get; set; }

        public CameraWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 根据照片保存地址创建实例
        /// </summary>
        /// <param name="photoSavePath"></param>
        public CameraWindow(string photoSavePath)
        {
            InitializeComponent();
            Vm = new CameraWindowVm();
            this.DataContext = Vm;
            Vm.PhotoSavePath = photoSavePath;

            // Removing each handler before adding it keeps the window subscribed exactly once.
            this.Loaded -= CameraWindow_Loaded;
            this.Closed -= CameraWindow_Closed;
            this.Loaded += CameraWindow_Loaded;
            this.Closed += CameraWindow_Closed;
        }

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CameraWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // When SetCamera reports failure, the window closes without setting DialogResult, so
            // the caller's dialog does not return true.
            if (!Vm.SetCamera())
            {
                MessageBox.Show("没有摄像头，无法拍照。", "提示");
                this.Close();
                return;
            }

            // The camera saved by CameraSelectedWindow is selected, or the first when none was
            // saved or it is gone. Selecting raises SelectionChanged, which starts that camera.
            var saved = Vm.CameraList.FirstOrDefault(c => c.MonikerString == CameraSelectedWindowVm.SavedMonikerString);
            // If the saved camera is missing, FirstOrDefault gives null and IndexOf gives -1,
            // which Math.Max turns into index 0.
            this.CameraCombobox.SelectedIndex = Math.Max(0, Vm.CameraList.IndexOf(saved));
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CameraWindow_Closed(object sender, EventArgs e)
        {
            //停止摄像头
            this.VideoPlayer.SignalToStop();
            // WaitForStop blocks until the capture thread ends, so the device is released before
            // the window is gone.
            this.VideoPlayer.WaitForStop();
        }

        /// <summary>
        /// 拍照按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PhotoButton_OnClick(object sender, RoutedEventArgs e)
        {
            //获取当前桢的快照
            Bitmap currentCameraImg = VideoPlayer.GetCurrentVideoFrame();
            // Any failure here, including a null frame when no frame has arrived yet, ends in the
            // catch block and leaves the window open.
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(Vm.PhotoSavePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Vm.PhotoSavePath));
                }
                //保存到应用
                currentCameraImg.Save(Vm.PhotoSavePath, ImageFormat.Jpeg);
                currentCameraImg.Dispose();
            }
            catch
            {
                // The null-conditional is needed because the snapshot itself may be null.
                currentCameraImg?.Dispose();
                MessageBox.Show("拍照失败。", "异常");
                return;
            }

            // Only reached after a successful save, so a true result means the JPEG exists at
            // PhotoSavePath.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 下拉框选項改變事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection events that only remove an item.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var cameraItem = (CameraItem)e.AddedItems[0];

                //先暫停摄像头
                VideoPlayer.SignalToStop();
                // The old device must stop fully before VideoSource is replaced, so two capture
                // threads never run at once.
                VideoPlayer.WaitForStop();

                //重新创建设备实例
                VideoCaptureDevice device = new VideoCaptureDevice(cameraItem.MonikerString);
                VideoPlayer.VideoSource = device;

                //重新开启设备
                VideoPlayer.Start();
            }
        }

    }
}
