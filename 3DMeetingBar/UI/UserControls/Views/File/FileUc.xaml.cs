/*
 * Code-behind for the "my files" page, used as one lazily created instance that is added to
 * MainWindow's ContentDockPanel when the main menu switches to "File". Listing, upload, download,
 * rename and delete go to FileUcVm, and any error text returned is shown in a message box, which
 * also receives the view model's MessageEvent. Renaming uses an inline panel: renameItem holds the
 * file being edited from the rename click until confirm or cancel. Leaving the page aborts the
 * view model's in-flight request.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using _3DMeetingBar.UI.UserControls.Models.File;
using _3DMeetingBar.UI.UserControls.ViewModels.File;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.File
{
    /// <summary>
    /// FileUc.xaml 的交互逻辑: 我的文件
    /// </summary>
    public partial class FileUc : UserControl
    {
        private static FileUc m_Instance;
        /// <summary>
        /// Created on first access. The constructor subscribes to MainWindow.Instance, so
        /// MainWindow must exist before this is touched.
        /// </summary>
        internal static FileUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new FileUc();
                }
                return m_Instance;
            }
        }

        internal FileUcVm Vm { get; set; }

        /// <summary>
        /// 正在重命名的文件
        /// </summary>
        private FileItem renameItem;

        public FileUc()
        {
            InitializeComponent();
            Vm = new FileUcVm();
            // Captures the SynchronizationContext of the constructing thread so the view model can
            // post updates back to the UI, which requires the constructor to run on the UI thread.
            Vm.UiContext = SynchronizationContext.Current;
            DataContext = Vm;
            // Each handler is removed before it is added, so it stays attached at most once.
            Vm.MessageEvent -= ShowMessage;
            Vm.MessageEvent += ShowMessage;
            MainWindow.Instance.MainMenuChangedEvent -= MainMenuChaned;
            MainWindow.Instance.MainMenuChangedEvent += MainMenuChaned;
        }

        /// <summary>
        /// 加载文件列表: 刷新且服务器版本有变化时从服务器读取, 否则显示本地列表
        /// </summary>
        internal bool Init(bool isRefurbish = false)
        {
            // Closes any pending rename, so a half-edited name does not carry over to the next
            // visit.
            RenameCancelButton_OnClick(null, null);
            // The server list is read only when refreshing and GetVersion returns true; a null
            // from GetFileList means the list loaded, which ends the method here. Every other
            // outcome (no refresh, GetVersion false, or error text from GetFileList) falls through
            // to the local list. Either way the method returns true.
            if (isRefurbish && Vm.GetVersion() && Vm.GetFileList() == null)
                return true;
            Vm.LoadLocalList();
            return true;
        }

        /// <summary>
        /// 主菜单切换事件
        /// </summary>
        private void MainMenuChaned(string type)
        {
            if (type == "File")
            {
                // Init always returns true here, so the page is added to the content panel on
                // every switch to "File".
                if (Init(true)) MainWindow.Instance.ContentDockPanel.Children.Add(Instance);
            }
            else
            {
                // Leaving the page aborts any running request and forgets it; the null-conditional
                // call covers the case where no request is running.
                Vm.restRequest?.Abort();
                Vm.restRequest = null;
            }
        }

        private void ShowMessage(string message)
        {
            MessageBox.Show(message, "提示");
        }

        private void UploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            // ShowDialog returns a nullable bool, so comparing with true treats cancel and null
            // alike.
            if (fileDialog.ShowDialog() != true) return;
            string result = Vm.UploadFile(fileDialog.FileName);
            if (result != null) ShowMessage(result);
        }

        private void DownloadButton_OnClick(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as FileItem;
            // Clicks on an item that is already downloading are ignored, which keeps a second
            // download of the same file from starting.
            if (item == null || item.IsDownloading) return;
            string result = Vm.DownloadFile(item);
            if (result != null) ShowMessage(result);
        }

        private void OpenButton_OnClick(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as FileItem;
            if (item == null) return;
            // The file is opened only if SaveWay names a file that exists on disk; Process.Start
            // then opens it with the program associated with its type.
            if (string.IsNullOrWhiteSpace(item.SaveWay) || !System.IO.File.Exists(item.SaveWay))
            {
                ShowMessage("请先下载文件");
                return;
            }
            Process.Start(item.SaveWay);
        }

        private void RenameButton_OnClick(object sender, RoutedEventArgs e)
        {
            renameItem = (sender as Button).Tag as FileItem;
            if (renameItem == null) return;
            RenameTextBox.Text = renameItem.FileName;
            RenameDockPanel.Visibility = Visibility.Visible;
            RenameTextBox.Focus();
        }

        private void RenameConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The name is trimmed, so a name made only of spaces is rejected.
            string newName = RenameTextBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(newName))
            {
                ShowMessage("请输入文件名");
                return;
            }
            // With no item, or an unchanged name, no server call is made and the panel just
            // closes. On a server error the panel stays open so the user can correct the name.
            if (renameItem != null && newName != renameItem.FileName)
            {
                string result = Vm.RenameFile(renameItem, newName);
                if (result != null)
                {
                    ShowMessage(result);
                    return;
                }
            }
            RenameCancelButton_OnClick(null, null);
        }

        private void RenameCancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            renameItem = null;
            RenameTextBox.Text = "";
            RenameDockPanel.Visibility = Visibility.Collapsed;
        }

        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as FileItem;
            if (item == null) return;
            // The file is deleted only after OK is chosen in the confirmation box.
            if (MessageBox.Show("确定要删除该文件吗？", "提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK) return;
            string result = Vm.DeleteFile(item);
            if (result != null) ShowMessage(result);
        }
    }
}
