/*
 * Wraps the contact-list endpoints: list, member details, add, delete and remark update. Each
 * method builds a request object and passes it, with a ServicesManagers endpoint, to the inherited
 * GET or POST helpers. It returns the RestRequest or async handle they produce, and one shared
 * instance is reached through Instance.
 */
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.PhoneBook;
using RestSharp;
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Functions
{
    /// <summary>
    /// 通讯录相关接口
    /// </summary>
    class PhoneBookFunc : BaseFunc
    {
        private static PhoneBookFunc m_Instance = null;
        /// <summary>
        /// The first read creates the instance, and every later read returns that same one.
        /// </summary>
        internal static PhoneBookFunc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PhoneBookFunc();
                }
                return m_Instance;
            }
        }

        #region 查询用户信息  PhoneBook/List
        /// <summary>
        /// 查询用户信息  PhoneBook/List
        /// </summary>
        internal RestRequest<List<PhoneBookItemInfo>> GetPhoneBookList()
        {
            return DoGetJson<List<PhoneBookItemInfo>>(ServicesManagers.PHONEBOOK_LIST_API);
        }
        /// <summary>
        /// Async form of GetPhoneBookList: it returns a RestRequestAsyncHandle at once, and the
        /// list is delivered through callback.
        /// </summary>
        internal RestRequestAsyncHandle GetPhoneBookListAsync(RequestEventHandler callback)
        {
            return DoGetJsonAsync<List<PhoneBookItemInfo>>(ServicesManagers.PHONEBOOK_LIST_API, callback);
        }
        #endregion

        #region 查询成员详情
        internal RestRequest<List<PhoneBookDetailInfo>> GetPhoneBookDetailList(List<string> MemberIds)
        {
            // All ids go in one request body; the list is passed as given, so an empty or null
            // list is forwarded unchanged.
            var postData = new MemberIdsRequest();
            postData.memberIds = MemberIds;
            return DoPostJson<List<PhoneBookDetailInfo>>(ServicesManagers.PHONEBOOK_DETAIL_LIST_API, postData);
        }
        #endregion 
        
        #region 添加联系人
        /// <summary>
        /// 按手机号添加联系人：phoneBook/addPhoneBook
        /// 单个手机号加入通讯录，非批量。
        /// </summary>
        internal RestRequest<List<PhoneBookDetailInfo>> AddPhoneBook(string areaCode, string mobile, string name)
        {
            // Adds a single number, yet the reply is still read as a list of PhoneBookDetailInfo.
            var request = new AddPhoneBookRequest();
            request.areaCode = areaCode;
            request.mobile = mobile;
            request.name = name;
            return DoPostJson<List<PhoneBookDetailInfo>>(ServicesManagers.PHONEBOOK_ADD_API_V2, request);
        }
        #endregion

        #region 单个删除联系人
        /// <summary>
        /// 单个删除联系人/PhoneBook/MobileDel
        /// </summary>
        internal RestRequest<string> DeleteFriend(string areaCode, string mobile)
        {
            // The contact is identified by area code plus mobile, not by friendId.
            var request = new MobileRequest();
            request.areaCode = areaCode;
            request.mobile = mobile;
            return DoPostJson<string>(ServicesManagers.PHONEBOOK_DELETE_API_V2, request);
        }
        #endregion

        #region 修改好友昵称 
        /// <summary>
        /// 修改好友备注： member/updateRemark
        /// </summary>
        internal RestRequest<string> UpdataFriend(string areaCode,string mobile, string remark)
        {
            // The new remark is keyed by area code and mobile, the same pair DeleteFriend uses.
            var postData = new UpdateFriendNameRequest();
            postData.areaCode = areaCode;
            postData.mobile = mobile;
            postData.remark = remark;
            return DoPostJson<string>(ServicesManagers.PHONEBOOK_UPDATE_REMARK_V2, postData);
        }
        #endregion
    }
}
