/*
 * List row for one file, backed by the FileList table's columns plus download progress. Only
 * FileName, IsDownLoad, SaveWay, IsDownloading and Progress raise PropertyChanged, so only changes
 * to these refresh bound UI.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.Models.File
{
    /// <summary>
    /// 文件列表项(FileList 表的列)
    /// </summary>
    public class FileItem : ViewModelBase
    {
        /// <summary>
        /// Plain auto-properties: values assigned after binding do not show until the row is
        /// rebound or replaced.
        /// </summary>
        public string FileId { get; set; }
        public string Status { get; set; }
        public string IsConverted { get; set; }
        public string FileSize { get; set; }
        public string Time { get; set; }
        public string FileType { get; set; }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; OnPropertyChanged("FileName"); }
        }

        /// <summary>
        /// IsDownLoad mirrors the table's BOOLEAN column. IsDownloading below marks a transfer in
        /// progress and has no column.
        /// </summary>
        private bool isDownLoad;
        public bool IsDownLoad
        {
            get { return isDownLoad; }
            set { isDownLoad = value; OnPropertyChanged("IsDownLoad"); }
        }

        private string saveWay;
        public string SaveWay
        {
            get { return saveWay; }
            set { saveWay = value; OnPropertyChanged("SaveWay"); }
        }

        private bool isDownloading;
        /// <summary>
        /// 正在下载
        /// </summary>
        public bool IsDownloading
        {
            get { return isDownloading; }
            set { isDownloading = value; OnPropertyChanged("IsDownloading"); }
        }

        /// <summary>
        /// Stored as given, with no clamping to the documented 0-100 range.
        /// </summary>
        private double progress;
        /// <summary>
        /// 下载进度(0-100)
        /// </summary>
        public double Progress
        {
            get { return progress; }
            set { progress = value; OnPropertyChanged("Progress"); }
        }
    }
}
