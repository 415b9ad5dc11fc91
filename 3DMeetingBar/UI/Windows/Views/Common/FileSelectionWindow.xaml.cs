/*
 * Hosts a reusable file-picking window whose checkboxes mark entries in the view model's file list
 * and whose confirmation is reported to one caller-supplied callback. A caller fills the list
 * through Init and shows the window. On confirm, SelectedEvent runs before the window closes.
 * Closing is always turned into hiding, so the lazily created Instance and its selection state
 * survive between uses.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.Styles.CustomControl;
using _3DMeetingBar.UI.Windows.Models.Common;
using _3DMeetingBar.UI.Windows.ViewModels.Common;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// FileSelectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileSelectionWindow : WindowBase
    {
        private static FileSelectionWindow m_Instance = null;
        internal static FileSelectionWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FileSelectionWindow();
                }
                return m_Instance;
            }
        }

        internal delegate void SelectedEventHander();

        /// <summary>
        /// A plain delegate field, not an event, so assigning it replaces any earlier handler.
        /// </summary>
        internal SelectedEventHander SelectedEvent = null;

        internal FileSelectionWindowVm Vm { get; set; }

        public FileSelectionWindow()
        {
            InitializeComponent();
            Vm = new FileSelectionWindowVm();
            DataContext = Vm;
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            SelectedFunc();
            Close();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var id = ((CheckBox) sender).Tag.ToString();
            // The checkbox Tag holds a FileId. First throws if no list entry has that id, and only
            // the first match is updated.
            Vm.FileListSource.First(it => { return it.FileId == id; }).IsSelected = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var id = ((CheckBox) sender).Tag.ToString();
            Vm.FileListSource.First(it => { return it.FileId == id; }).IsSelected = false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            foreach (UIElement item in grid.Children)
            {
                if (item is CheckBox)
                {
                    var check = (CheckBox) item;
                    var isChecked = (item as CheckBox).IsChecked;
                    // Flips each child checkbox, which raises Checked or Unchecked and so updates
                    // the model. An indeterminate (null) box stays null.
                    check.IsChecked = (isChecked == null) ? null : !isChecked;
                }
            }
        }

        private void SelectedFunc()
        {
            SelectedEvent?.Invoke();
        }

        internal bool Init()
        {
            Vm.GetFileList();
            return true;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive, so the Close calls above only hide it and
            // Instance can be shown again.
            this.Hide();
            e.Cancel = true;
        }
    }
}
