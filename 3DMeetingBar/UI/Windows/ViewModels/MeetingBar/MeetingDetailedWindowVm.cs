/*
 * Meeting-details view model: it shows a meeting from the local MeetingHelper cache first, then
 * replaces the data with the server's detail when GetMeetingDetailCallBack runs. LoadParticipants
 * and LoadDocuments rebuild the bound lists, preferring cached rows and using server data only
 * when the cache has none. Meeting actions (cancel, stop, delete, add or remove members, scene
 * update, keys) call MeetingBarFunc and, on success, mirror the change into the cache and the
 * bound lists. Work that can finish on another thread, such as the detail callback and download
 * progress, goes through RunOnUi with the SynchronizationContext captured at construction.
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
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using _3DMeetingBar.Utilities;
using Newtonsoft.Json;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议详情视图模型
    /// </summary>
    public class MeetingDetailedWindowVm : ViewModelBase
    {
        public delegate void DownLoadFinishDelegate(string meetingId, string fileId, string fileName);

        internal delegate void LoadIntroductionEventHandler(string doc);
        /// <summary>
        /// 会议备注(HTML)取到后触发, 可能不在界面线程上
        /// </summary>
        internal event LoadIntroductionEventHandler LoadIntroductionEvent;

        /// <summary>
        /// This is captured from the constructing thread and is null where no context is set; in
        /// that case the offline remarks post in the constructor is skipped.
        /// </summary>
        private readonly SynchronizationContext m_Context;
        /// <summary>
        /// 会议发起人ID
        /// </summary>
        private string m_CreatorId;
        /// <summary>
        /// 会议状态
        /// </summary>
        private string m_Status;

        public MeetingDetailedWindowVm()
        {
            m_Context = SynchronizationContext.Current;
            seats = new SetSeatBean();
        }

        public MeetingDetailedWindowVm(string meetingId) : this()
        {
            MeetingId = meetingId;
            // 先显示缓存, 再向服务器取详情
            var item = MeetingHelper.Instance.GetMeetingItem<MeetingItem>(meetingId);
            string remarks = null;
            if (item != null)
            {
                MeetingName = item.MeetingName;
                MeetingStartTime = item.StartTime;
                m_CreatorId = item.MemberId;
                m_Status = item.Status;
                remarks = item.Remarks;
            }
            // With no argument, both loaders use only cached rows here. A meeting that is not
            // cached shows empty lists until the callback supplies server data.
            LoadParticipants();
            LoadDocuments();
            var handle = MeetingBarFunc.Instance.GetMeetingDetail(meetingId, GetMeetingDetailCallBack);
            // Remarks are raised only when a cached value exists and there is a captured context
            // to post through.
            if (handle == null && remarks != null && m_Context != null)
            {
                // 离线: 窗口订阅事件后再给出缓存的备注
                m_Context.Post(it => LoadIntroductionEvent?.Invoke(remarks), null);
            }
        }

        #region 属性

        private string meetingId;
        public string MeetingId
        {
            get { return meetingId; }
            set { meetingId = value; OnPropertyChanged("MeetingId"); }
        }

        private string meetingName;
        public string MeetingName
        {
            get { return meetingName; }
            set { meetingName = value; OnPropertyChanged("MeetingName"); }
        }

        private string creator;
        public string Creator
        {
            get { return creator; }
            set { creator = value; OnPropertyChanged("Creator"); }
        }

        private string meetingStartTime;
        public string MeetingStartTime
        {
            get { return meetingStartTime; }
            set { meetingStartTime = value; OnPropertyChanged("MeetingStartTime"); }
        }

        private bool haveFile;
        public bool HaveFile
        {
            get { return haveFile; }
            set { haveFile = value; OnPropertyChanged("HaveFile"); }
        }

        /// <summary>
        /// 会议室规模
        /// </summary>
        internal int roomScale { get; set; }

        /// <summary>
        /// 试用(免费)会议室
        /// </summary>
        internal bool roomType { get; set; }

        internal string sceneId { get; set; }

        internal SetSeatBean seats { get; set; }

        private ObservableCollection<ParticipantsItem> participantsListSource;
        public ObservableCollection<ParticipantsItem> ParticipantsListSource
        {
            get { return participantsListSource; }
            set { participantsListSource = value; OnPropertyChanged("ParticipantsListSource"); }
        }

        private ObservableCollection<MeetingDocumentItem> fileListSource;
        public ObservableCollection<MeetingDocumentItem> FileListSource
        {
            get { return fileListSource; }
            set { fileListSource = value; OnPropertyChanged("FileListSource"); }
        }

        #endregion

        #region 详情

        private void GetMeetingDetailCallBack(object obj)
        {
            // Any reply other than code 200 with a body is dropped without notice, and the cached
            // view stays as it was.
            var reply = obj as RestRequest<MeetingDetailInfo>;
            if (reply == null || reply.Head == null || reply.Head.Code != 200 || reply.Body == null)
                return;
            var info = reply.Body;
            // 只更新列表里已缓存的会议
            if (MeetingHelper.Instance.GetMeetingItem<MeetingItem>(info.id) != null)
            {
                MeetingHelper.Instance.ModifyMeetingDetailList(new List<MeetingDetailInfo> { info });
            }
            // The creator id and status are set before LoadParticipants runs in the same block,
            // because both decide the first row and the trailing Add and Delete items.
            RunOnUi(m_Context, () =>
            {
                MeetingName = info.name;
                MeetingStartTime = info.startTime;
                m_CreatorId = info.memberId;
                m_Status = info.status;
                int scale;
                // A missing or non-numeric scale leaves scale, and so roomScale, at 0.
                int.TryParse(info.roomScale, out scale);
                roomScale = scale;
                // roomType is true only for the exact string "0".
                roomType = info.roomType == "0";
                sceneId = info.sceneId;
                // Blank seats give an empty SetSeatBean instead of being passed to the JSON
                // parser.
                seats = string.IsNullOrWhiteSpace(info.seats) ? new SetSeatBean() : JsonConvert.DeserializeObject<SetSeatBean>(info.seats);
                LoadParticipants(info.participants);
                LoadDocuments(info.documents);
            });
            LoadIntroductionEvent?.Invoke(info.remarks);
        }

        /// <summary>
        /// 参会人员: 第一项为发起人, 然后是其他人员; 发起人在会议未取消、未结束时还有"添加"、"删除"两项
        /// </summary>
        private void LoadParticipants(List<MeetingParticipant> participants = null)
        {
            // Cached rows win whenever there is at least one; server participants are used only
            // for meetings with no cached rows.
            var rows = MeetingHelper.Instance.GetMeetingParticipantList<ParticipantsItem>(MeetingId);
            if (rows.Count == 0 && participants != null)
            {
                // 未缓存的会议: 用服务器的人员
                rows = participants.Select(it => new ParticipantsItem { MemberId = it.memberId, NickName = it.memberRealName, RealName = it.memberRealName, MemberHeadImg = it.memberHeadImg }).ToList();
            }
            var list = new ObservableCollection<ParticipantsItem>();
            // Example: for an open meeting whose creator A is the current user, rows [A, B, C]
            // give [A, B, C, 添加, 删除]. If no row matches the creator, an item is built from
            // UserDetail when the creator is the current user, otherwise from the phone book,
            // preferring nickName over realName.
            var creatorItem = rows.FirstOrDefault(it => it.MemberId == m_CreatorId);
            if (creatorItem == null && !string.IsNullOrWhiteSpace(m_CreatorId))
            {
                creatorItem = new ParticipantsItem { MemberId = m_CreatorId };
                if (ServicesManagers.UserDetail != null && m_CreatorId == ServicesManagers.UserDetail.id)
                {
                    creatorItem.NickName = ServicesManagers.UserDetail.realName;
                    creatorItem.MemberHeadImg = ServicesManagers.UserDetail.headImg;
                }
                else
                {
                    var phoneBookItem = PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(m_CreatorId);
                    if (phoneBookItem != null)
                    {
                        creatorItem.NickName = string.IsNullOrWhiteSpace(phoneBookItem.nickName) ? phoneBookItem.realName : phoneBookItem.nickName;
                        creatorItem.MemberHeadImg = phoneBookItem.headImg;
                    }
                }
            }
            if (creatorItem != null)
            {
                list.Add(creatorItem);
                // Creator keeps its previous value when no creator row can be made, as with a
                // blank m_CreatorId.
                Creator = creatorItem.NickName;
            }
            // The comparison is by reference, so a newly built creator item excludes nothing and
            // every row is listed.
            foreach (var row in rows.Where(it => it != creatorItem))
            {
                // A blank nickname falls back to RealName so each row shows a name.
                if (string.IsNullOrWhiteSpace(row.NickName)) row.NickName = row.RealName;
                list.Add(row);
            }
            // "2" and "3" are the statuses CancelMeeting and StopMeeting write. The two function
            // items carry no MemberId and are marked by IsAdd and IsDelete, which SetDelete
            // checks.
            if (IsCreator && m_Status != "2" && m_Status != "3")
            {
                list.Add(new ParticipantsItem { NickName = "添加", IsAdd = true });
                list.Add(new ParticipantsItem { NickName = "删除", IsDelete = true });
            }
            ParticipantsListSource = list;
        }

        /// <summary>
        /// 当前用户是会议发起人
        /// </summary>
        private bool IsCreator
        {
            // This is false when UserDetail is missing or no creator id is known.
            get { return ServicesManagers.UserDetail != null && !string.IsNullOrWhiteSpace(m_CreatorId) && m_CreatorId == ServicesManagers.UserDetail.id; }
        }

        /// <summary>
        /// 会议文件(带本地下载状态)
        /// </summary>
        private void LoadDocuments(List<MeetingDocument> documents = null)
        {
            var rows = MeetingHelper.Instance.GetMeetingDocumentList<MeetingDocumentItem>(MeetingId);
            // The same cache-first rule as LoadParticipants applies: server documents are used
            // only when the cache has no rows for this meeting.
            if (rows.Count == 0 && documents != null)
            {
                rows = documents.Select(it => new MeetingDocumentItem { MeetingId = it.meetingId, FileId = it.fileId, FileName = it.fileName, FileSize = it.fileSize }).ToList();
            }
            FileListSource = new ObservableCollection<MeetingDocumentItem>(rows);
            HaveFile = FileListSource.Count > 0;
        }

        #endregion

        #region 会议操作

        /// <summary>
        /// 取消会议
        /// </summary>
        internal string CancelMeeting(string id)
        {
            var error = ReplyError(MeetingBarFunc.Instance.CancelMeeting(id));
            if (error == null)
            {
                // Only the cache and m_Status change. The participant list keeps its Add and
                // Delete items until LoadParticipants runs again.
                MeetingHelper.Instance.SetMeetingStatus(id, "2");
                m_Status = "2";
            }
            return error;
        }

        /// <summary>
        /// 结束会议
        /// </summary>
        internal string StopMeeting(string id)
        {
            var error = ReplyError(MeetingBarFunc.Instance.StopMeeting(id));
            if (error == null)
            {
                MeetingHelper.Instance.SetMeetingStatus(id, "3");
                m_Status = "3";
            }
            return error;
        }

        /// <summary>
        /// 删除会议
        /// </summary>
        internal string DeleteMeeting(string id)
        {
            var error = ReplyError(MeetingBarFunc.Instance.DeleteMeeting(id));
            if (error == null)
            {
                // Only the cached meeting is removed; this view model's lists are left as they
                // are.
                MeetingHelper.Instance.DeleteMeetingItem(id);
            }
            return error;
        }

        /// <summary>
        /// 删除一个参会人员
        /// </summary>
        internal string DeleteMeetingMember(string memberId)
        {
            var error = ReplyError(MeetingBarFunc.Instance.DeleteMeetingMember(MeetingId, memberId));
            if (error == null)
            {
                // The row is looked up on the calling thread; only the removal from the bound list
                // is handed to RunOnUi.
                MeetingHelper.Instance.DeleteMeetingParticipantItem(MeetingId, memberId);
                var row = ParticipantsListSource?.FirstOrDefault(it => it.MemberId == memberId);
                if (row != null)
                {
                    RunOnUi(m_Context, () => ParticipantsListSource.Remove(row));
                }
            }
            return error;
        }

        /// <summary>
        /// 添加参会人员(选择窗口带着现有人员, 只添加新的)
        /// </summary>
        internal string AddMeetingMembers(List<string> ids)
        {
            var current = ParticipantsListSource == null ? new List<string>() : ParticipantsListSource.Select(it => it.MemberId).ToList();
            // Example: ids [a, b, b, ""] with a already listed sends only [b]. With nothing new,
            // no request is made and null is returned as success.
            var newIds = ids.Where(it => !string.IsNullOrWhiteSpace(it) && !current.Contains(it)).Distinct().ToList();
            if (newIds.Count == 0) return null;
            var error = ReplyError(MeetingBarFunc.Instance.AddMeetingMember(MeetingId, newIds));
            if (error == null)
            {
                MeetingHelper.Instance.ModifyMeetingParticipantList(MeetingId, newIds);
                // The list is rebuilt from the cache right away. When the detail callback arrives,
                // LoadParticipants runs again.
                RunOnUi(m_Context, () => LoadParticipants());
                // 服务器的人员(含通讯录以外的人)
                MeetingBarFunc.Instance.GetMeetingDetail(MeetingId, GetMeetingDetailCallBack);
            }
            return error;
        }

        /// <summary>
        /// 删除模式: 除发起人和功能项外的人员显示删除按钮
        /// </summary>
        internal void SetDelete(bool on)
        {
            if (ParticipantsListSource == null) return;
            // The loop starts at 1 to skip index 0, where LoadParticipants places the creator when
            // one is known. Status is the per-row flag for the delete button.
            for (int i = 1; i < ParticipantsListSource.Count; i++)
            {
                var item = ParticipantsListSource[i];
                if (!item.IsAdd && !item.IsDelete)
                    item.Status = on;
            }
        }

        /// <summary>
        /// 获取进入会议的会议室key, 同时保存成员key
        /// </summary>
        internal string GetMeetingKey(string id, out string roomKey)
        {
            roomKey = null;
            var reply = MeetingBarFunc.Instance.GetMeetingKey(id);
            var error = ReplyError(reply);
            if (error == null && reply.Body != null)
            {
                // memberKey overwrites ServicesManagers.memberKey, which MainWindowVm.GetMemberKey
                // also writes.
                roomKey = reply.Body.meetingKey;
                ServicesManagers.memberKey = reply.Body.memberKey;
            }
            return error;
        }

        /// <summary>
        /// 修改会议场景和座位
        /// </summary>
        internal string UpdateRoomScene(string meetingId, string sceneId, string seatsJson)
        {
            // Only the server is updated; sceneId and seats on this view model keep their old
            // values.
            return ReplyError(MeetingBarFunc.Instance.UpdateRoomScene(meetingId, sceneId, seatsJson));
        }

        /// <summary>
        /// 用户头像改变
        /// </summary>
        internal void ChangeHeadImg(string memberId, string headImg)
        {
            // The cache is updated even when the member has no row in the list, as long as a
            // meeting id is set.
            var row = ParticipantsListSource?.FirstOrDefault(it => it.MemberId == memberId);
            if (row != null) row.MemberHeadImg = headImg;
            if (!string.IsNullOrWhiteSpace(MeetingId))
                MeetingHelper.Instance.ModifyMeetingParticipantHeadImg(MeetingId, memberId, headImg);
        }

        /// <summary>
        /// 用户名字改变
        /// </summary>
        internal void ChangeName(string memberId, string name)
        {
            var row = ParticipantsListSource?.FirstOrDefault(it => it.MemberId == memberId);
            if (row != null) row.NickName = name;
            // Creator follows the new name only when the creator's row is in the list.
            if (memberId == m_CreatorId && row != null) Creator = name;
            if (!string.IsNullOrWhiteSpace(MeetingId))
                MeetingHelper.Instance.ModifyMeetingParticipantName(MeetingId, memberId, name);
        }

        #endregion

        #region 会议文件

        /// <summary>
        /// 下载会议文件到设置的下载目录; null 表示已开始下载
        /// </summary>
        internal string DownLoad(string fileId)
        {
            string fileUrl, suffix, fileName;
            var error = GetFileDetail(fileId, out fileUrl, out suffix, out fileName);
            if (error != null) return error;
            // The target is settingInfo.SavePath plus the server's file name, or the file id when
            // that name is blank.
            var path = Path.Combine(ServicesManagers.settingInfo.SavePath, fileName);
            FileUtility.CheckPath(path);
            // A false start is reported with the empty-address message. Progress and completion
            // arrive later through DownLoadProgress and DownLoadFinish.
            if (!MyFileFunc.Instance.StartDownload(MeetingId, fileId, fileUrl, path, null, DownLoadFinish, DownLoadProgress))
                return "文件地址为空，无法下载。";
            return null;
        }

        private void DownLoadFinish(string meetingId, string fileId, string fileName)
        {
            // The cache records the download even if the row is no longer in FileListSource. The
            // row stores fileName as SaveWay and clears Progress.
            MeetingHelper.Instance.DownLoadFile(meetingId, fileId, fileName);
            var row = FileListSource?.FirstOrDefault(it => it.FileId == fileId);
            if (row != null)
            {
                RunOnUi(m_Context, () =>
                {
                    row.IsDownLoad = true;
                    row.SaveWay = fileName;
                    row.Progress = null;
                });
            }
        }

        private void DownLoadProgress(string fileId, long downloadBytes, long totalBytes)
        {
            var row = FileListSource?.FirstOrDefault(it => it.FileId == fileId);
            if (row != null && totalBytes > 0)
            {
                // Integer math truncates: 1023 of 2048 bytes gives 102300 / 2048 = 49, shown as
                // "49%". A total of zero or less is skipped, so there is never a division by zero.
                var text = (downloadBytes * 100 / totalBytes) + "%";
                RunOnUi(m_Context, () => row.Progress = text);
            }
        }

        /// <summary>
        /// 预览: 文件的下载地址和扩展名(不带点)
        /// </summary>
        internal string GetFileDelite(string fileId, out string fileUrl, out string suffix)
        {
            string fileName;
            return GetFileDetail(fileId, out fileUrl, out suffix, out fileName);
        }

        /// <summary>
        /// 文件详情: 下载地址、扩展名(不带点)和文件名
        /// </summary>
        internal static string GetFileDetail(string fileId, out string fileUrl, out string suffix, out string fileName)
        {
            // These defaults are what callers get with any error: a null URL and name and an empty
            // suffix.
            fileUrl = null;
            suffix = "";
            fileName = null;
            var reply = MyFileFunc.Instance.GetFileDetail(fileId);
            var error = ReplyError(reply);
            if (error != null) return error;
            // A relative path such as "files/a.pdf" or "/files/a.pdf" becomes ServerUrl +
            // "/files/a.pdf"; an absolute URL passes through unchanged.
            if (reply.Body == null || string.IsNullOrWhiteSpace(reply.Body.filePath)) return "文件不存在。";
            // 相对地址以服务器地址为准
            fileUrl = Uri.IsWellFormedUriString(reply.Body.filePath, UriKind.Absolute)
                ? reply.Body.filePath
                : BaseFunc.ServerUrl + "/" + reply.Body.filePath.TrimStart('/');
            fileName = string.IsNullOrWhiteSpace(reply.Body.fileName) ? fileId : reply.Body.fileName;
            // Example: "Report.PDF" gives "PDF" with its case kept. A name with no extension falls
            // back to fileType, which also has any leading dot stripped.
            suffix = Path.GetExtension(fileName).TrimStart('.');
            if (string.IsNullOrEmpty(suffix) && reply.Body.fileType != null)
                suffix = reply.Body.fileType.TrimStart('.');
            return null;
        }

        #endregion
    }
}
