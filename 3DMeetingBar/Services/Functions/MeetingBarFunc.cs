/*
 * Wraps the meeting room, meeting and terminal endpoints behind one lazily created shared object,
 * MeetingBarFunc.Instance. Writes fill a request object from the arguments and post it as JSON
 * through DoPostJson. Reads pass a name/value dictionary, or nothing, to DoGetJson. The two
 * methods that take a callBack use DoGetJsonAsync and return a RestSharp RestRequestAsyncHandle,
 * with the result delivered to the callback. Several methods differ only in endpoint and share
 * request types such as IdRequest and CreateMeetingRequest.
 */
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using RestSharp;
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Functions
{
    internal class MeetingBarFunc : BaseFunc
    {
        /// <summary>
        /// Null until Instance is first read; that read creates the object, and every later read
        /// returns the same one.
        /// </summary>
        private static MeetingBarFunc m_Instance;
        internal static MeetingBarFunc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MeetingBarFunc();
                }
                return m_Instance;
            }
        }
        #region 会议室

        /// <summary>
        /// 获取会议室列表
        /// </summary>
        internal RestRequest<List<MeetingRoomInfo>> GetMeetingRoomList()
        {
            return DoGetJson<List<MeetingRoomInfo>>(ServicesManagers.MEETINGROOM_LIST_API);
        }

        /// <summary>
        /// 会议室重命名
        /// </summary>
        internal RestRequest<string> ReNameMeetingRoom(string id, string name)
        {
            // The fields are set one by one after construction, which has the same effect as the
            // object-initializer form used elsewhere.
            var req = new MeettingRoomReNameRequest();
            req.id = id;
            req.name = name;
            return DoPostJson<string>(ServicesManagers.MEETINGROOM_RENAME_API, req);
        }

        #endregion

        #region 会议

        /// <summary>
        /// 预约会议
        /// </summary>
        internal RestRequest<MeetingDetailInfo> CreateMeeting(CreateMeetingRequest request)
        {
            // The caller builds the whole CreateMeetingRequest; this method posts it untouched and
            // reads the reply as a MeetingDetailInfo.
            return DoPostJson<MeetingDetailInfo>(ServicesManagers.MEETING_CREATE_API, request);
        }

        /// <summary>
        /// 预约会议新
        /// </summary>
        internal RestRequest<MeetingDetailInfo> CreateMeeting_V2(CreateMeetingRequest request)
        {
            // Uses the same request and reply types as CreateMeeting; only the endpoint differs,
            // so callers choose the server version by choosing the method.
            return DoPostJson<MeetingDetailInfo>(ServicesManagers.MEETING_CREATE_API_V2, request);
        }

        /// <summary>
        /// 会议列表
        /// </summary>
        internal RestRequestAsyncHandle GetMeetingList(RequestEventHandler callBack)
        {

            // The meeting list goes to callBack, and the returned handle stands for the pending
            // request.
            return DoGetJsonAsync<List<MeetingListInfo>>(ServicesManagers.MEETING_LIST_API, callBack);
        }
        /// <summary>
        /// 会议室场景列表
        /// </summary>
        internal RestRequest<List<MeetingRoomSceneModel>> GetMeetingRoomSceneList(string scale)
        {
            // The scale argument is sent as given under the key "scale". DoGetJson also receives
            // an extra true argument, as in GetMeetingDetail.
            var requestParam = new Dictionary<string, string>
            {
                { "scale", scale }
            };
            return DoGetJson<List<MeetingRoomSceneModel>>(ServicesManagers.MEETING_RoomSceneList_API, requestParam, true);
        }

        /// <summary>
        /// 会议室场景列表
        /// </summary>
        internal RestRequest<List<MeetingRoomSceneModel_LS>> GetMeetingRoomSceneListTotal()
        {
            // Takes no filter, unlike GetMeetingRoomSceneList, and reads the reply as a list of
            // MeetingRoomSceneModel_LS.
            return DoGetJson<List<MeetingRoomSceneModel_LS>>(ServicesManagers.MEETING_RoomSceneListTotal_API);
        }

        /// <summary>
        /// 会议室场景修改
        /// </summary>
        internal RestRequest<string> UpdateRoomScene(string meetingId,string sceneId,string seats)
        {
            // seats is sent as a single string, not a list, so its format is whatever the caller
            // builds.
            var req = new MeetingRoomScenceSeatUpdateRequest();
            req.meetingId = meetingId;
            req.sceneId = sceneId;
            req.seats = seats;
            return DoPostJson<string>(ServicesManagers.MEETING_UpdateRoomScene_API, req);
        }

        /// <summary>
        /// 会议详情
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        internal RestRequestAsyncHandle GetMeetingDetail(string meetingId, RequestEventHandler callBack)
        {
            var requestParam = new Dictionary<string, string>
            {
                { "id", meetingId }
            };
            // The meeting id goes under the key "id". The detail reaches callBack, and the extra
            // true flag is passed here too.
            return DoGetJsonAsync<MeetingDetailInfo>(ServicesManagers.MEETING_DETAIL_API, requestParam, callBack, true);
        }

        /// <summary>
        /// 批量获取会议信息
        /// </summary>
        /// <param name="meetingIds">会议ID列表</param>
        internal RestRequest<List<MeetingDetailInfo>> GetMeetingDetailList(List<string> meetingIds)
        {
            // Copies meetingIds, so later changes to the caller's list don't affect the request. A
            // null list makes the List constructor throw ArgumentNullException.
            var req = new MeetingDetailListRequest()
            {
                meetingIds = new List<string>(meetingIds)
            };
            return DoPostJson<List<MeetingDetailInfo>>(ServicesManagers.MEETING_DATAIL_LIST_API, req);
        }

        /// <summary>
        /// 主动结束会议
        /// </summary>
        /// <param name="meetingid">会议ID</param>
        internal RestRequest<string> StopMeeting(string meetingid)
        {
            var req = new IdRequest()
            {
                id = meetingid
            };
            // StopMeeting, DeleteMeeting, CancelMeeting and GetMeetingKey each post an IdRequest
            // that holds only the meeting id. The endpoint and the reply type are the only
            // differences between them.
            return DoPostJson<string>(ServicesManagers.MEETING_STOP_API, req);
        }

        /// <summary>
        /// 删除会议
        /// </summary>
        internal RestRequest<string> DeleteMeeting(string meetingid)
        {
            var req = new IdRequest()
            {
                id = meetingid
            };
            return DoPostJson<string>(ServicesManagers.MEETING_DELETE_API, req);
        }

        /// <summary>
        /// 取消会议
        /// </summary>
        internal RestRequest<string> CancelMeeting(string meetingid)
        {
            var req = new IdRequest()
            {
                id = meetingid
            };
            return DoPostJson<string>(ServicesManagers.MEETING_CANCEL_API, req);
        }

        /// <summary>
        /// 添加会议成员
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="memberIds">成员ID列表</param>
        internal RestRequest<string> AddMeetingMember(string meetingId, List<string> memberIds)
        {
            // The request holds the caller's memberIds list without a copy, unlike
            // GetMeetingDetailList.
            var req = new MeetingMemberAddRequest()
            {
                meetingId = meetingId,
                memberIds = memberIds
            };
            return DoPostJson<string>(ServicesManagers.MEETING_MEMBER_ADD_API, req);
        }

        /// <summary>
        /// 删除会议成员
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="memberId">成员ID</param>
        internal RestRequest<string> DeleteMeetingMember(string meetingId, string memberId)
        {
            // Removes one member per call, identified by both meetingId and memberId.
            var req = new MeetingMemberDeleteRequest()
            {
                meetingId = meetingId,
                memberId = memberId
            };
            return DoPostJson<string>(ServicesManagers.MEETING_MEMBER_DELETE_API, req);
        }

        /// <summary>
        /// 获取参加会议解密字符串
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        internal RestRequest<GetMeetingKeyInfo> GetMeetingKey(string meetingId)
        {
            var req = new IdRequest()
            {
                id = meetingId
            };
            // Unlike the other IdRequest calls, this reply is read as a GetMeetingKeyInfo rather
            // than a string, and it goes to MEETING_ROOM_ENTER_API.
            return DoPostJson<GetMeetingKeyInfo>(ServicesManagers.MEETING_ROOM_ENTER_API, req);
        }

        /// <summary>
        /// 获取H5服务器
        /// </summary>
        internal RestRequest<WebServerInfo> GetH5Server()
        {
            // Takes no parameters; the reply is read as a WebServerInfo.
            return DoGetJson<WebServerInfo>(ServicesManagers.MEETING_H5SERVER_API);
        }

        #endregion

        #region 会议终端

        /// <summary>
        /// 激活终端
        /// </summary>
        internal RestRequest<string> ActivateMeetingRoom(string companyName, string roomName, string licenseKey)
        {
            // This method and ActivateMeetingRoom_V2 build the same ActivateMeetingRoomRequest and
            // post it to the same ROOM_ACTIVATE_API_V2 endpoint. A change to one must be repeated
            // in the other to keep them alike.
            var req = new ActivateMeetingRoomRequest()
            {
                companyName = companyName,
                roomName = roomName,
                licenseKey = licenseKey
            };
            return DoPostJson<string>(ServicesManagers.ROOM_ACTIVATE_API_V2, req);
        }

        /// <summary>
        /// 激活终端new
        /// </summary>
        internal RestRequest<string> ActivateMeetingRoom_V2(string companyName, string roomName, string licenseKey)
        {
            var req = new ActivateMeetingRoomRequest()
            {
                companyName = companyName,
                roomName = roomName,
                licenseKey = licenseKey
            };
            return DoPostJson<string>(ServicesManagers.ROOM_ACTIVATE_API_V2, req);
        }

        /// <summary>
        /// 添加终端
        /// </summary>
        internal RestRequest<string> AddMeetingRoom(string comID, string roomName, string licenseKey)
        {
            // Activation sends a company name, but adding a terminal sends the company id, in the
            // companyId field.
            var req = new AddMeetingRoomRequest()
            {
                companyId = comID,
                roomName = roomName,
                licenseKey = licenseKey
            };
            return DoPostJson<string>(ServicesManagers.ROOM_ADD_API_V2, req);
        }

        /// <summary>
        /// 充值会议终端
        /// </summary>
        internal RestRequest<string> RenewMeetingRoom(string roomId, string licenseKey)
        {
            // Posts the terminal's roomId and the licenseKey to the unversioned ROOM_RENEW_API
            // endpoint.
            var req = new RenewMeetingRoomRequest()
            {
                roomId = roomId,
                licenseKey = licenseKey
            };
            return DoPostJson<string>(ServicesManagers.ROOM_RENEW_API, req);
        }
        #endregion 会议终端
    }
}
