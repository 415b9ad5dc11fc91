/*
 * Describes one meeting document: the meeting and file ids, the name and the size text. It also
 * has three bindable fields: a download flag, a local save path and progress text. Each of these
 * raises a change notification on every assignment, even when the value is unchanged, so the UI
 * can follow a download while it runs.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.Models.MeetingBar
{
    /// <summary>
    /// 会议文件项(MeetingDocument 表的列)
    /// </summary>
    public class MeetingDocumentItem : ViewModelBase
    {
        public string MeetingId { get; set; }
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string FileSize { get; set; }

        private bool isDownLoad;
        public bool IsDownLoad
        {
            get { return isDownLoad; }
            set
            {
                isDownLoad = value;
                OnPropertyChanged("IsDownLoad");
            }
        }

        private string saveWay;
        /// <summary>
        /// 本地保存路径
        /// </summary>
        public string SaveWay
        {
            get { return saveWay; }
            set
            {
                saveWay = value;
                OnPropertyChanged("SaveWay");
            }
        }

        private string progress;
        /// <summary>
        /// 下载进度
        /// </summary>
        public string Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                OnPropertyChanged("Progress");
            }
        }
    }
}
