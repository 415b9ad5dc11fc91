using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.File
{
    /// <summary>
    /// 文件视图模型
    /// </summary>
    public class FileUcVm : ViewModelBase
    {
        public delegate void DownLoadFinishDelegate(string fileId, string fileName);
        public delegate void ProgressBarSetter(string fileId, long downloadBytes, long totalBytes);
    }
}
