using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MyFile;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using _3DMeetingBar.UI.UserControls.ViewModels.File;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;

namespace _3DMeetingBar.Services.Functions
{
    /// <summary>
    /// 我的文件相关接口调用
    /// </summary>
    class MyFileFunc : BaseFunc
    {
        /// <summary>
        /// Created on first use of Instance and then shared by all callers.
        /// </summary>
        private static MyFileFunc m_Instance = null;
        internal static MyFileFunc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MyFileFunc();
                }
                return m_Instance;
            }
        }

        #region File/List  查询用户的文件列表
        /// <summary>
        /// 查询用户的文件列表
        /// </summary>
        /// <param name="memberId">用户ID</param>
        internal RestRequestAsyncHandle GetMyFileList(string memberId, RequestEventHandler callBack)
        {
            var postData = new Dictionary<string, string>();
            postData.Add("memberId", memberId);
            return DoGetJsonAsync<List<MyFileInfo>>(ServicesManagers.FILE_LIST_API, postData, callBack, true);
        }
        #endregion

        #region 上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filePath">文件名（绝对地址）</param>
        /// <returns></returns>
        internal RestRequest<List<UploadInfo>> UploadFile(string filePath)
        {
            // Every upload is tagged with the member source. The enum name is sent as is, giving
            // FILE_UPLOAD_API + "?modelType=member".
            return UpdateFile<List<UploadInfo>>(ServicesManagers.FILE_UPLOAD_API + string.Format("?modelType={0}", FileSourceType.member.ToString()), filePath);
        }

        /// <summary>
        /// Uses the same endpoint and query as UploadFile; these two differ only in the base helper
        /// they go through.
        /// </summary>
        internal bool UploadFileAsync(string filePath, RequestEventHandler callBack)
        {
            return UpdateFileAsync<List<UploadInfo>>(ServicesManagers.FILE_UPLOAD_API + string.Format("?modelType={0}", FileSourceType.member.ToString()), filePath, callBack);
        }

        internal RestRequestAsyncHandle UploadAsync(string filePath, RequestEventHandler callBack)
        {
            return UpdateAsync<List<UploadInfo>>(ServicesManagers.FILE_UPLOAD_API + string.Format("?modelType={0}", FileSourceType.member.ToString()), filePath, callBack,true);
        }
        #endregion

        #region 删除文件
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileId">文件ID</param>
        internal RestRequest<string> DeleteFile(string fileId)
        {
            var idRequest = new IdRequest();
            idRequest.id = fileId;
            return DoPostJson<string>(ServicesManagers.FILE_DELETE_API, idRequest);
        }
        #endregion

        #region File/Rename  重命名文件
        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="newName">文件新名称</param>
        internal RestRequest<string> RenameFile(string fileId, string newName)
        {
            var request = new RenameFileRequest();
            request.id = fileId;
            request.newFileName = newName;
            return DoPostJson<string>(ServicesManagers.FILE_RENAME_API, request);
        }
        #endregion

        #region File/Detail  查询文件详情
        /// <summary>
        /// 查询文件详情
        /// </summary>
        /// <param name="fileId">文件ID</param>
        internal RestRequest<FileDetailInfo> GetFileDetail(string fileId)
        {
            var postData = new Dictionary<string, string>();
            postData.Add("id", fileId);
            return DoGetJson<FileDetailInfo>(ServicesManagers.FILE_DETAIL_API, postData);
        }
        #endregion

        #region 文件下载
        /// <summary>
        /// Chunk size per read is 102400 bytes, i.e. 100 KiB. A new buffer of this size is
        /// allocated on every loop pass.
        /// </summary>
        private int readBytes = 102400;
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="DownloadUrl">下载的文件URL地址</param>
        /// <param name="FileName">存储的位置</param> 
        /// <param name="crc32"></param>
        /// <param name="DownLoadFinish">下载结束委托事件</param>
        /// <param name="SetProgressBar">进度条委托事件</param>
        /// <returns></returns>
        public Boolean StartDownload(string fileId, string DownloadUrl, string FileName, string crc32, FileUcVm.DownLoadFinishDelegate DownLoadFinish, FileUcVm.ProgressBarSetter SetProgressBar)
        {
            // This state is captured by the response callback below. Each call has its own copies,
            // so parallel downloads keep separate counters.
            Boolean IsDownloading = true;
            Int64 DownloadBytes = 0;
            Int64 TotalBytes = 0;
            if (string.IsNullOrWhiteSpace(DownloadUrl)) return false;
            // create the request to get the file
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(DownloadUrl);
            if (DownloadBytes > 0)
            {
                request.AddRange(DownloadBytes);   // tell the server whre to start
            }            
            // fire off asynchronous call to start downloading the file
            request.BeginGetResponse(ar =>
            {   //once connected to the server, this method is called
                // An error status or a failed connection throws here, on a pool thread: the
                // download then ends without finishing.
                try
                {
                    var response = request.EndGetResponse(ar);  // fetch the response
                    // ContentLength is -1 when the server sends no length. The byte count then
                    // never equals TotalBytes, and the loop ends only when Read returns 0.
                    if (TotalBytes == 0) TotalBytes = response.ContentLength;
                    // FileMode.Create truncates an existing file, so every download rewrites
                    // FileName from the start.
                    using (FileStream fs = new FileStream(FileName, FileMode.Create))
                    {
                        // open the response stream and start reading
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            while (IsDownloading)
                            {
                                Byte[] buffer = new Byte[readBytes];
                                // Read may return fewer than readBytes; only the first read bytes
                                // of the buffer are written and counted.
                                int read = responseStream.Read(buffer, 0, buffer.Length); // read up to readBytes
                                if (read > 0)
                                {
                                    fs.Write(buffer, 0, read);   // write the bytes to the file
                                    DownloadBytes += read;       // and update our counters
                                    // This runs on the thread that completed the response, not the
                                    // caller's thread, so handlers that touch the UI must marshal
                                    // the call themselves.
                                    SetProgressBar(fileId, DownloadBytes, TotalBytes);      // update our progressbar
                                }
                                // Either end condition stops the loop, so DownLoadFinish fires at
                                // most once per call. It runs while fs is still open, before the
                                // using blocks close the file.
                                if (DownloadBytes == TotalBytes || read <= 0)       // check for download end
                                {
                                    IsDownloading = false;
                                    DownLoadFinish(fileId, FileName);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }, null);
            // True only means the request was sent. The outcome is reported through the callbacks,
            // and a failure ends with no DownLoadFinish call.
            return true;
        }

        /// <summary>
        /// Same flow as the overload above; meetingID is only passed through to the finish
        /// callback.
        /// </summary>
        public Boolean StartDownload(string meetingID, string fileId, string DownloadUrl, string FileName, string crc32, MeetingDetailedWindowVm.DownLoadFinishDelegate DownLoadFinish, FileUcVm.ProgressBarSetter SetProgressBar)
        {
            Boolean IsDownloading = true;
            Int64 DownloadBytes = 0;
            Int64 TotalBytes = 0;
            if (string.IsNullOrWhiteSpace(DownloadUrl)) return false;
            // create the request to get the file
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(DownloadUrl);
            if (DownloadBytes > 0)
            {
                request.AddRange(DownloadBytes);   // tell the server whre to start
            }
            // fire off asynchronous call to start downloading the file
            request.BeginGetResponse(ar =>
            {   //once connected to the server, this method is called
                // An error status or a failed connection throws here, on a pool thread: the
                // download then ends without finishing.
                try
                {
                    var response = request.EndGetResponse(ar);  // fetch the response
                    if (TotalBytes == 0) TotalBytes = response.ContentLength;
                    using (FileStream fs = new FileStream(FileName, FileMode.Create))
                    {
                        // open the response stream and start reading
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            while (IsDownloading)
                            {
                                Byte[] buffer = new Byte[readBytes];
                                int read = responseStream.Read(buffer, 0, buffer.Length); // read up to readBytes
                                if (read > 0)
                                {
                                    fs.Write(buffer, 0, read);   // write the bytes to the file
                                    DownloadBytes += read;       // and update our counters
                                    SetProgressBar(fileId, DownloadBytes, TotalBytes);      // update our progressbar
                                }
                                if (DownloadBytes == TotalBytes || read <= 0)       // check for download end
                                {
                                    IsDownloading = false;
                                    DownLoadFinish(meetingID,fileId, FileName);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }, null);
            return true;
        }
        #endregion

    }
}
