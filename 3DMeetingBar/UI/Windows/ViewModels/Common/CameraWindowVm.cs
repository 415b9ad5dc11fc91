/*
 * Fills a bindable camera list for the photo window and carries the path where a taken photo is
 * saved. SetCamera rebuilds the list from the current video input devices on each call and returns
 * whether any device was found.
 */
using System.Collections.ObjectModel;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.Common;
using AForge.Video.DirectShow;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 拍照窗口视图模型
    /// </summary>
    internal class CameraWindowVm : ViewModelBase
    {
        public ObservableCollection<CameraItem> CameraList { get; } = new ObservableCollection<CameraItem>();

        /// <summary>
        /// 照片保存地址
        /// </summary>
        public string PhotoSavePath { get; set; }

        /// <summary>
        /// 列出视频输入设备, 没有设备时返回 false
        /// </summary>
        public bool SetCamera()
        {
            CameraList.Clear();
            foreach (FilterInfo device in new FilterInfoCollection(FilterCategory.VideoInputDevice))
            {
                CameraList.Add(new CameraItem { Name = device.Name, MonikerString = device.MonikerString });
            }
            return CameraList.Count > 0;
        }
    }
}
