/*
 * Enumerates video input devices through AForge's DirectShow filter list and keeps the moniker of
 * the chosen one in a static field. That field outlives this view model for the rest of the
 * process.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.Common;
using AForge.Video.DirectShow;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 选择摄像头窗口视图模型
    /// </summary>
    internal class CameraSelectedWindowVm : ViewModelBase
    {
        /// <summary>
        /// 选定的摄像头标识(本次运行内有效)
        /// </summary>
        internal static string SavedMonikerString;

        public IList<CameraItem> CameraSource { get; } = new ObservableCollection<CameraItem>();

        public CameraItem SelectedCamera { get; set; }

        /// <summary>
        /// 列出视频输入设备, 没有设备时返回 false
        /// </summary>
        public bool SetCamera()
        {
            // Clearing first lets SetCamera run again without duplicating devices.
            CameraSource.Clear();
            foreach (FilterInfo device in new FilterInfoCollection(FilterCategory.VideoInputDevice))
            {
                CameraSource.Add(new CameraItem { Name = device.Name, MonikerString = device.MonikerString });
            }
            return CameraSource.Count > 0;
        }

        /// <summary>
        /// 保存选定的摄像头
        /// </summary>
        public void SaveCamera()
        {
            // SelectedCamera must be set before this call; its moniker is read without a null
            // check.
            SavedMonikerString = SelectedCamera.MonikerString;
        }
    }
}
