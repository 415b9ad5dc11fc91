/*
 * Represents one selectable file row with an id, a name and a size that is already formatted as
 * text. Setting IsSelected always raises a change notification, so a bound check box follows
 * changes made in code.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.Models.Common
{
    /// <summary>
    /// 可选择的文件项(FileList 表的列)
    /// </summary>
    public class FileItem : ViewModelBase
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string FileSize { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
