/*
 * Loads and shows the meeting list from a local cache that is kept in step with the server.
 * GetMeetingList starts an asynchronous request, and its callback syncs the server list into the
 * cache through SyncMeetingList. ShowMeetingList then reads the cache and, through the context
 * captured in the constructor, replaces MeetingListSource, recomputes statuses and calls the
 * stop-loading and timer-start callbacks. When no request is sent, the cache is shown as it is.
 * Meeting status comes from the local clock, start time and length, and each change is written
 * back to the cache. The remaining methods forward single server operations or update the current
 * user's participant rows across all cached meetings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;
using RestSharp;

namespace _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议列表视图模型
    /// </summary>
    internal class MeetingBarUcVm : ViewModelBase
    {
        private readonly Action m_StartLoading;
        private readonly Action m_StopLoading;
        /// <summary>
        /// The three callbacks come from the owning view; ShowMeetingList calls stop-loading before
        /// timer-start once the list is on screen.
        /// </summary>
        private readonly Action m_TimerStart;
        /// <summary>
        /// 创建时所在线程(界面线程)的同步上下文; 没有时(测试)直接执行
        /// </summary>
        private readonly SynchronizationContext m_Context;

        public MeetingBarUcVm(Action startLoading, Action stopLoading, Action timerStart)
        {
            m_StartLoading = startLoading;
            m_StopLoading = stopLoading;
            m_TimerStart = timerStart;
            m_Context = SynchronizationContext.Current;
        }

        private ObservableCollection<MeetingItem> meetingListSource;
        public ObservableCollection<MeetingItem> MeetingListSource
        {
            get { return meetingListSource; }
            set
            {
                meetingListSource = value;
                OnPropertyChanged("MeetingListSource");
            }
        }

        private bool haveMeeting;
        public bool HaveMeeting
        {
            get { return haveMeeting; }
            set
            {
                haveMeeting = value;
                OnPropertyChanged("HaveMeeting");
            }
        }

        /// <summary>
        /// 列表已加载过一次
        /// </summary>
        internal bool Flag_First { get; set; }

        /// <summary>
        /// Handle of the pending list request; null after GetMeetingList means the request was not
        /// sent.
        /// </summary>
        internal RestRequestAsyncHandle restRequest { get; set; }

        /// <summary>
        /// 获取会议列表: 服务器列表写入本地缓存, 新的或版本变了的会议取详情, 服务器上已没有的会议从缓存删除, 然后显示缓存
        /// </summary>
        internal void GetMeetingList()
        {
            m_StartLoading();
            // The callback runs later and possibly off the UI thread, which is why ShowMeetingList
            // goes through m_Context.
            restRequest = MeetingBarFunc.Instance.GetMeetingList(GetMeetingListCallBack);
            if (restRequest == null)
            {
                // 离线: 只显示缓存; 在调用者(先停计时器)返回后再显示, 计时器才会重新启动
                if (m_Context != null)
                    m_Context.Post(it => ShowMeetingList(), null);
                else
                    ShowMeetingList();
            }
        }

        private void GetMeetingListCallBack(object obj)
        {
            // A reply of any other type becomes null here and fails the check below, but the cache
            // is still shown.
            var reply = obj as RestRequest<List<MeetingListInfo>>;
            // ReplyError also leads an expired session back to sign-in.
            if (ReplyError(reply) == null && reply.Body != null)
            {
                SyncMeetingList(reply.Body);
            }
            // Runs whether or not the sync succeeded, so every response stops the loading
            // indicator and restarts the timer.
            ShowMeetingList();
        }

        /// <summary>
        /// 服务器会议列表写入缓存
        /// </summary>
        internal void SyncMeetingList(List<MeetingListInfo> list)
        {
            // The cache is read before ModifyMeetingList runs, so meetings it adds are counted
            // only through newIds and not twice.
            var local = MeetingHelper.Instance.GetMeetingList<MeetingItem>();
            // 服务器上已没有的会议
            foreach (var item in local.Where(it => list.All(s => s.id != it.MeetingId)))
            {
                MeetingHelper.Instance.DeleteMeetingItemByBatch(item.MeetingId);
            }
            // 版本变了的会议和详情还没取到的会议也要取详情
            var detailIds = list.Where(s => local.Any(it => it.MeetingId == s.id && (it.VersionId != s.versionNo || string.IsNullOrEmpty(it.StartTime)))).Select(s => s.id).ToList();
            var newIds = new List<string>();
            MeetingHelper.Instance.ModifyMeetingList(list, ref newIds);
            // newIds is filled through the ref argument and appended, so new and changed meetings
            // share one detail request.
            detailIds.AddRange(newIds);
            if (detailIds.Count > 0)
            {
                var details = MeetingBarFunc.Instance.GetMeetingDetailList(detailIds);
                // Details are written only for a head code of 200; otherwise a meeting whose
                // StartTime is still empty is picked up again by the check above on the next sync.
                if (details != null && details.Head != null && details.Head.Code == 200 && details.Body != null)
                {
                    MeetingHelper.Instance.ModifyMeetingDetailList(details.Body);
                }
            }
        }

        /// <summary>
        /// 在界面线程上显示缓存的会议
        /// </summary>
        private void ShowMeetingList()
        {
            // The cache is read on the calling thread; only the collection swap and the callbacks
            // run through RunOnUi.
            var list = MeetingHelper.Instance.GetMeetingList<MeetingItem>();
            RunOnUi(m_Context, () =>
            {
                MeetingListSource = new ObservableCollection<MeetingItem>(list);
                HaveMeeting = MeetingListSource.Count > 0;
                // Must follow the assignment above, because CheckMeetingStatus walks
                // MeetingListSource.
                CheckMeetingStatus();
                m_StopLoading();
                m_TimerStart();
            });
        }

        /// <summary>
        /// 按开始时间和时长更新会议状态: "0"未开始 → "1"进行中 → "3"已结束; 已取消("2")和已结束的不再变
        /// </summary>
        internal void CheckMeetingStatus()
        {
            if (MeetingListSource == null) return;
            var now = DateTime.Now;
            foreach (var item in MeetingListSource)
            {
                var status = GetMeetingStatus(item.Status, item.StartTime, item.TimeLength, now);
                // Only a changed status is written, both to the item and to the cache, so an
                // unchanged list causes no cache writes.
                if (status != item.Status)
                {
                    item.Status = status;
                    MeetingHelper.Instance.SetMeetingStatus(item.MeetingId, status);
                }
            }
        }

        /// <summary>
        /// 由开始时间和时长(分钟)得出的状态
        /// </summary>
        internal static string GetMeetingStatus(string status, string startTime, string timeLength, DateTime now)
        {
            // Cancelled ("2") and ended ("3") are final and returned unchanged.
            if (status == "2" || status == "3") return status;
            DateTime start;
            // An empty or unparsable start time leaves the status as it was.
            if (!DateTime.TryParse(startTime, out start)) return status;
            int length;
            // A length that does not parse stays 0, so the meeting jumps from "0" straight to "3"
            // at its start time.
            int.TryParse(timeLength, out length);
            if (now < start) return "0";
            // Example: start 10:00 and length "30" give "1" at 10:15 and "3" at 10:30, because the
            // end bound is exclusive.
            if (now < start.AddMinutes(length)) return "1";
            return "3";
        }

        /// <summary>
        /// 获取进入会议的会议室key, 同时保存成员key
        /// </summary>
        internal string GetMeetingKey(string meetingId, out string roomKey)
        {
            roomKey = null;
            var reply = MeetingBarFunc.Instance.GetMeetingKey(meetingId);
            var error = ReplyError(reply);
            // A successful reply with a null body returns no error but leaves roomKey null, so
            // callers need to check roomKey as well.
            if (error == null && reply.Body != null)
            {
                roomKey = reply.Body.meetingKey;
                // The member key is kept in ServicesManagers rather than returned.
                ServicesManagers.memberKey = reply.Body.memberKey;
            }
            return error;
        }

        /// <summary>
        /// 删除会议(服务器和缓存)
        /// </summary>
        internal string DeleteMeeting(string meetingId)
        {
            var error = ReplyError(MeetingBarFunc.Instance.DeleteMeeting(meetingId));
            if (error == null)
            {
                // The cached rows are removed only after the server accepts the delete; on failure
                // the cache is untouched.
                MeetingHelper.Instance.DeleteMeetingItemByBatch(meetingId);
            }
            return error;
        }

        /// <summary>
        /// 用户头像改变: 所有会议中本人的参会记录
        /// </summary>
        internal void ChangeHeadImg(string memberId, string headImg)
        {
            foreach (var item in MeetingHelper.Instance.GetMeetingList<MeetingItem>())
            {
                // Called once for every cached meeting, whether or not this member appears in it.
                MeetingHelper.Instance.ModifyMeetingParticipantHeadImg(item.MeetingId, memberId, headImg);
            }
        }

        /// <summary>
        /// 用户名字改变: 所有会议中本人的参会记录
        /// </summary>
        internal void ChangeName(string memberId, string name)
        {
            foreach (var item in MeetingHelper.Instance.GetMeetingList<MeetingItem>())
            {
                MeetingHelper.Instance.ModifyMeetingParticipantName(item.MeetingId, memberId, name);
            }
        }
    }
}
