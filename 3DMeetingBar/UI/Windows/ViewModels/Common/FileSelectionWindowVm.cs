/*
 * Reads the user's files from the local file cache into a bindable list and clears every
 * IsSelected flag, so each load starts with nothing chosen.
 */
using System.Collections.ObjectModel;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.Windows.Models.Common;

namespace _3DMeetingBar.UI.Windows.ViewModels.Common
{
    /// <summary>
    /// 会议文件选择视图模型
    /// </summary>
    internal class FileSelectionWindowVm : ViewModelBase
    {
        private ObservableCollection<FileItem> fileListSource;
        /// <summary>
        /// 我的文件
        /// </summary>
        public ObservableCollection<FileItem> FileListSource
        {
            get { return fileListSource; }
            set { fileListSource = value; OnPropertyChanged("FileListSource"); }
        }

        /// <summary>
        /// 从本地缓存读我的文件, 都未选中
        /// </summary>
        internal void GetFileList()
        {
            var list = MyFileHelper.Instance.GetFileList<FileItem>();
            list.ForEach(it => it.IsSelected = false);
            // A new collection is assigned, so bindings get a single notification for the whole
            // list.
            FileListSource = new ObservableCollection<FileItem>(list);
        }
    }
}
