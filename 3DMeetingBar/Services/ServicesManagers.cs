/*
 * Holds process-wide mutable state and the relative paths of the server endpoints. None of the
 * fields is readonly or constant, so any code in the assembly can reassign either a state field or
 * a path.
 */
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Entities.PhoneBook;
using System.Collections.Generic;

namespace _3DMeetingBar.Services
{
    /// <summary>
    /// 全局状态与服务接口地址(相对 BaseFunc.ServerUrl, 不以 / 开头)
    /// </summary>
    internal static class ServicesManagers
    {
        #region 全局状态
        /// <summary>
        /// The state fields below start at their defaults (false, or null for references) until
        /// other code assigns them.
        /// </summary>
        internal static bool IsConnected;
        internal static LoginInfo loginInfo;
        internal static PersonDetail UserDetail;
        internal static SettingInfo settingInfo;
        internal static GlobalVersionInfo versionInfo;
        internal static bool IsPasswordLogin;
        /// <summary>
        /// UiManager.Open3dWindow reads this as the member key for every 3D window type except
        /// SetTdImage.
        /// </summary>
        internal static string memberKey;
        internal static string Logo;
        internal static bool IsHaveComGroup;
        /// <summary>
        /// ParticipantIds has no initializer and is null until assigned. LstParticipantIds starts
        /// as an empty list.
        /// </summary>
        internal static List<string> ParticipantIds;
        internal static List<string> LstParticipantIds = new List<string>();
        #endregion

        #region 登录与用户
        /// <summary>
        /// Paths are relative and do not start with "/". Keep each one exactly as written,
        /// including case; names ending in _V2 mostly point at a "v2" path segment.
        /// </summary>
        internal static string LOGIN_API_V2 = "member/v2/login";
        internal static string LOGIN_AreaCodeList = "member/areaCodeList";
        internal static string SENDMES_API_V2 = "member/v2/sendMessage";
        internal static string REGISTER_API_V2 = "member/v2/register";
        internal static string FORGET_PASSWORD_API_V2 = "member/v2/forgetPassword";
        internal static string RESET_PASSWORD_API_V2 = "member/v2/resetPassword";
        internal static string UPDATE_PASSWORD_API = "member/updatePassword";
        internal static string WX_LOGIN_API = "member/wxLogin";
        internal static string WX_MOBOLE_BINDING_V2 = "member/v2/wxBindingMobile";
        internal static string USER_DETAIL_BYID_API = "member/detail";
        internal static string UPDATE_USERINFO = "member/updateInfo";
        /// <summary>
        /// The head image update goes through the file/ family, not member/.
        /// </summary>
        internal static string UPDATE_HEADIMG_API = "file/headImage";
        internal static string UPDATE_PHONE_API_V2 = "member/updateMobile";
        /// <summary>
        /// These two paths use a capital "File", as the file region below does, unlike
        /// "file/headImage" above.
        /// </summary>
        internal static string GET_3DIMG_API = "File/Get3dKey";
        internal static string GET_3DIMGVersion_API = "File/Get3dVersion";
        internal static string MEETING_RoomVerSion_API = "meetingRoom/version";
        /// <summary>
        /// The three QR-code session paths have no resource prefix at all.
        /// </summary>
        internal static string QRCODE_GET_API = "SessionGet";
        internal static string QRCODE_CHECK_API = "SessionCheck";
        internal static string QRCODE_LOGIN_API = "SessionLogin";
        internal static string LOGINOUT_API = "member/logout";
        internal static string VERSION_NEW_API = "version/newest";
        internal static string VERSION_API = "version/global";
        #endregion

        #region 群组与公司
        internal static string GROUP_LIST_API = "group/list";
        internal static string GROUP_ADD_API = "group/add";
        internal static string GROUP_DELETE_API = "group/delete";
        internal static string GROUP_RENAME_API = "group/rename";
        internal static string GROUP_MEMBER_ADD_API = "group/member/add";
        internal static string GROUP_MEMBER_DELETE_API = "group/member/delete";
        internal static string GROUP_MEMBER_LIST_API = "group/member/list";
        internal static string COMPANY_CREATE_API = "company/create";
        internal static string COMPANY_ADD_API = "company/member/add";
        internal static string COMPANY_DELETE_API = "company/member/delete";
        internal static string COMPANY_MEMBER_LIST_API = "company/member/list";
        internal static string COMPANY_DETAIL_API = "company/detail";
        internal static string COMPANY_BYID_API = "company/byMember";
        internal static string COMPANY_TRANSFER_API_V2 = "company/v2/transfer";
        /// <summary>
        /// The constant's name is spelled as it stands; its path is "company/quit".
        /// </summary>
        internal static string COMPNAY_QUIT_API = "company/quit";
        internal static string COMPANY_All_API = "companyAll/list";
        internal static string COMPANY_AllDetail_API = "companyAll/detail";
        internal static string COMPANY_AllISAdmin_API = "companyAll/isAdmin";
        internal static string COMPANY_AddMember_API = "companyAll/member/add";
        internal static string COMPANY_DelMember_API = "companyAll/member/delete";
        internal static string COMPANY_AllQuit_API = "companyAll/quit";
        #endregion

        #region 会议
        internal static string MEETINGROOM_LIST_API = "meetingRoom/list";
        internal static string MEETINGROOM_RENAME_API = "meetingRoom/rename";
        /// <summary>
        /// Both an unversioned and a v2 meeting-create path are defined.
        /// </summary>
        internal static string MEETING_CREATE_API = "meeting/create";
        internal static string MEETING_CREATE_API_V2 = "meeting/v2/create";
        internal static string MEETING_LIST_API = "meeting/list";
        internal static string MEETING_RoomSceneList_API = "meetingRoom/sceneList";
        internal static string MEETING_RoomSceneListTotal_API = "meetingRoom/sceneListTotal";
        internal static string MEETING_UpdateRoomScene_API = "meetingRoom/updateScene";
        internal static string MEETING_DETAIL_API = "meeting/detail";
        /// <summary>
        /// Points to "meeting/detailList", separate from "meeting/detail" above.
        /// </summary>
        internal static string MEETING_DATAIL_LIST_API = "meeting/detailList";
        internal static string MEETING_STOP_API = "meeting/stop";
        internal static string MEETING_DELETE_API = "meeting/delete";
        internal static string MEETING_CANCEL_API = "meeting/cancel";
        internal static string MEETING_MEMBER_ADD_API = "meeting/member/add";
        internal static string MEETING_MEMBER_DELETE_API = "meeting/member/delete";
        internal static string MEETING_ROOM_ENTER_API = "meeting/enter";
        internal static string MEETING_H5SERVER_API = "meeting/h5Server";
        /// <summary>
        /// Room activation and adding use v2 paths; renewal does not.
        /// </summary>
        internal static string ROOM_ACTIVATE_API_V2 = "meetingRoom/v2/activate";
        internal static string ROOM_ADD_API_V2 = "meetingRoom/v2/add";
        internal static string ROOM_RENEW_API = "meetingRoom/renew";
        #endregion

        #region 文件
        /// <summary>
        /// Every file path in this region uses a capital "File" plus a capitalised action.
        /// </summary>
        internal static string FILE_LIST_API = "File/List";
        internal static string FILE_UPLOAD_API = "File/Upload";
        internal static string FILE_DELETE_API = "File/Delete";
        internal static string FILE_RENAME_API = "File/Rename";
        internal static string FILE_DETAIL_API = "File/Detail";
        #endregion

        #region 通讯录
        /// <summary>
        /// Case differs within this region ("PhoneBook" versus "phoneBook"), and the remark update
        /// goes through member/ rather than PhoneBook/.
        /// </summary>
        internal static string PHONEBOOK_LIST_API = "PhoneBook/List";
        internal static string PHONEBOOK_DETAIL_LIST_API = "PhoneBook/DetailList";
        internal static string PHONEBOOK_ADD_API_V2 = "phoneBook/addPhoneBook";
        internal static string PHONEBOOK_DELETE_API_V2 = "PhoneBook/MobileDel";
        internal static string PHONEBOOK_UPDATE_REMARK_V2 = "member/updateRemark";
        #endregion
    }
}
