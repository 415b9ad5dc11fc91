/*
 * Keeps the user's file list in step between the server and a local store, and runs upload,
 * delete, rename and download for the view. GetVersion stores the server's attachment version in
 * newVersionNo, and GetFileListCallBack copies that value into versionInfo after a successful
 * merge, so GetVersion must run before the list callback for the recorded version to be current.
 * The list callback merges the server list into the store, drops local rows the server no longer
 * has, then reloads FileListSource from the store. Upload and download finish through callbacks
 * that go through RunOnUi with UiContext before touching bound items. Callback failures go out
 * through MessageEvent, while the synchronous methods return an error text, or null on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MyFile;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.File;
using RestSharp;

namespace _3DMeetingBar.UI.UserControls.ViewModels.File
{
    /// <summary>
    /// 文件视图模型
    /// </summary>
    public class FileUcVm : ViewModelBase
    {
        public delegate void DownLoadFinishDelegate(string fileId, string fileName);
        /// <summary>
        /// Shape of SetProgress; totalBytes can be zero, which SetProgress checks before dividing.
        /// </summary>
        public delegate void ProgressBarSetter(string fileId, long downloadBytes, long totalBytes);

        internal delegate void MessageEventHandler(string message);

        /// <summary>
        /// 异步操作结束后要提示用户的文字
        /// </summary>
        internal event MessageEventHandler MessageEvent;

        /// <summary>
        /// 界面线程, 由视图设置; 没有时回调就地执行
        /// </summary>
        internal SynchronizationContext UiContext;

        /// <summary>
        /// 服务器的附件版本号, 列表加载完成后才记下
        /// </summary>
        private string newVersionNo;

        /// <summary>
        /// 正在进行的列表请求
        /// </summary>
        internal RestRequestAsyncHandle restRequest;

        /// <summary>
        /// Mirrors FileListSource.Count; LoadLocalList and DeleteFile reset it each time the list
        /// is replaced or shrinks.
        /// </summary>
        private int fileCount;
        public int FileCount
        {
            get { return fileCount; }
            set { fileCount = value; OnPropertyChanged("FileCount"); }
        }

        private ObservableCollection<FileItem> fileListSource = new ObservableCollection<FileItem>();
        public ObservableCollection<FileItem> FileListSource
        {
            get { return fileListSource; }
            set { fileListSource = value; OnPropertyChanged("FileListSource"); }
        }

        private bool isUploading;
        /// <summary>
        /// 正在上传
        /// </summary>
        public bool IsUploading
        {
            get { return isUploading; }
            set { isUploading = value; OnPropertyChanged("IsUploading"); }
        }

        /// <summary>
        /// 服务器的附件版本号与本地不同时为 true
        /// </summary>
        internal bool GetVersion()
        {
            var reply = NornalFunc.Instance.GetGlobalVersion();
            // Any error or missing body returns false and leaves newVersionNo at its previous
            // value.
            if (ReplyError(reply) != null || reply.Body == null) return false;
            newVersionNo = reply.Body.attachmentVersionNo;
            // newVersionNo is only remembered here. It reaches versionInfo only after a successful
            // sync, so a failed sync keeps the old number and the next check still sees a
            // difference.
            return newVersionNo != ServicesManagers.versionInfo.attachmentVersionNo;
        }

        /// <summary>
        /// 显示本地保存的文件列表
        /// </summary>
        internal void LoadLocalList()
        {
            // A new collection is assigned rather than the old one cleared, so the setter notifies
            // the binding of the new instance.
            FileListSource = new ObservableCollection<FileItem>(MyFileHelper.Instance.GetFileList<FileItem>());
            FileCount = FileListSource.Count;
        }

        /// <summary>
        /// 从服务器读取文件列表(结果在 GetFileListCallBack 中)
        /// </summary>
        internal string GetFileList()
        {
            restRequest = MyFileFunc.Instance.GetMyFileList(ServicesManagers.UserDetail.id, GetFileListCallBack);
            // A null handle means the request never started, and the caller gets the text to show;
            // null means the result arrives later in the callback.
            return restRequest == null ? "与服务器失去连接。" : null;
        }

        internal void GetFileListCallBack(object obj)
        {
            // The cast uses 'as', so a reply of another type becomes null and is passed to
            // ReplyError like any other reply.
            var reply = obj as RestRequest<List<MyFileInfo>>;
            // The store writes and the collection reload both run inside RunOnUi, so the bound
            // list changes through UiContext.
            RunOnUi(UiContext, () =>
            {
                string error = ReplyError(reply);
                if (error != null)
                {
                    ShowMessage(error);
                    return;
                }
                // A null body counts as an empty server list, and the loop below then deletes
                // every local row.
                var files = reply.Body ?? new List<MyFileInfo>();
                MyFileHelper.Instance.ModifyMyFileList(files);
                // 服务器上已没有的文件从本地列表中删除
                foreach (var item in MyFileHelper.Instance.GetFileList<FileItem>())
                {
                    // Example: local rows A and B, server files A and C: B has no matching fileId
                    // and is deleted, and A stays.
                    if (!files.Any(it => it.fileId == item.FileId))
                        MyFileHelper.Instance.DeleteFileItem(item.FileId);
                }
                // Recorded only after a successful merge, so the cached list and the stored
                // version match.
                ServicesManagers.versionInfo.attachmentVersionNo = newVersionNo;
                LoadLocalList();
            });
        }

        /// <summary>
        /// 上传文件(结果在 UploadCallBack 中)
        /// </summary>
        internal string UploadFile(string filePath)
        {
            var handle = MyFileFunc.Instance.UploadAsync(filePath, UploadCallBack);
            // IsUploading is set only once the upload has started, so a failed start never leaves
            // the flag on.
            if (handle == null) return "与服务器失去连接。";
            IsUploading = true;
            return null;
        }

        internal void UploadCallBack(object obj)
        {
            var reply = obj as RestRequest<List<UploadInfo>>;
            RunOnUi(UiContext, () =>
            {
                // Cleared before the error check, so the flag drops on success and on failure.
                IsUploading = false;
                string error = ReplyError(reply);
                if (error != null)
                {
                    ShowMessage(error);
                    return;
                }
                // Uploaded entries are merged into the store, and the whole list is then reloaded
                // from it.
                if (reply.Body != null)
                    MyFileHelper.Instance.ModifyMyFileList(reply.Body);
                LoadLocalList();
            });
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        internal string DeleteFile(FileItem item)
        {
            // The server goes first: if it fails, neither the store nor the list changes.
            string error = ReplyError(MyFileFunc.Instance.DeleteFile(item.FileId));
            if (error != null) return error;
            MyFileHelper.Instance.DeleteFileItem(item.FileId);
            // Removes the same instance the view passed in; FileCount is then taken again from the
            // collection.
            FileListSource.Remove(item);
            FileCount = FileListSource.Count;
            return null;
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        internal string RenameFile(FileItem item, string newName)
        {
            string error = ReplyError(MyFileFunc.Instance.RenameFile(item.FileId, newName));
            if (error != null) return error;
            // Store and bound item change only after the server accepts the name; FileName is set
            // on the item so the row shows it without a reload.
            MyFileHelper.Instance.RenameFile(item.FileId, newName);
            item.FileName = newName;
            return null;
        }

        /// <summary>
        /// 下载文件到设置的保存路径(进度与完成在 SetProgress / DownLoadFinish 中)
        /// </summary>
        internal string DownloadFile(FileItem item)
        {
            // The file detail supplies the remote filePath used as the download source.
            var reply = MyFileFunc.Instance.GetFileDetail(item.FileId);
            string error = ReplyError(reply);
            if (error != null) return error;

            string folder = ServicesManagers.settingInfo.SavePath;
            // CreateDirectory does nothing when the folder exists, so it is safe to call before
            // every download.
            Directory.CreateDirectory(folder);
            // The local file takes the item's current display name, so a renamed file downloads
            // under its new name.
            string path = Path.Combine(folder, item.FileName);
            // Progress and IsDownloading are set before starting so the row shows the bar at once;
            // IsDownloading is reset if StartDownload returns false.
            item.Progress = 0;
            item.IsDownloading = true;
            if (!MyFileFunc.Instance.StartDownload(item.FileId, reply.Body.filePath, path, null, DownLoadFinish, SetProgress))
            {
                item.IsDownloading = false;
                return "文件下载地址为空。";
            }
            return null;
        }

        internal void SetProgress(string fileId, long downloadBytes, long totalBytes)
        {
            RunOnUi(UiContext, () =>
            {
                // Looked up by id because the list may have been replaced since the download
                // began; a missing row is ignored.
                var item = FileListSource.FirstOrDefault(it => it.FileId == fileId);
                if (item != null && totalBytes > 0)
                    item.Progress = downloadBytes * 100.0 / totalBytes;
            });
        }

        internal void DownLoadFinish(string fileId, string fileName)
        {
            RunOnUi(UiContext, () =>
            {
                // The store records the download even when the row is no longer in FileListSource.
                MyFileHelper.Instance.DownLoadFile(fileId, fileName);
                var item = FileListSource.FirstOrDefault(it => it.FileId == fileId);
                if (item == null) return;
                item.Progress = 100;
                item.IsDownloading = false;
                item.IsDownLoad = true;
                // SaveWay takes the fileName the downloader reported.
                item.SaveWay = fileName;
            });
        }

        private void ShowMessage(string message)
        {
            // With no handler attached, the message is dropped.
            MessageEvent?.Invoke(message);
        }
    }
}
