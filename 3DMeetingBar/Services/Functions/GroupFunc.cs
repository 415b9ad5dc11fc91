/*
 * Wraps the server's group, company and avatar endpoints behind one lazily created shared object,
 * GroupFunc.Instance. Each write packs its arguments into a request object and posts it as JSON
 * through DoPostJson. Each read puts its ids into a name/value dictionary, or passes nothing, and
 * calls DoGetJson. Methods that take a callBack use DoGetJsonAsync instead and return a RestSharp
 * RestRequestAsyncHandle, with the result handed to the callback rather than returned. The methods
 * here keep no state of their own, so they can be called in any order.
 */
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Group;
using RestSharp;
using System;
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Functions
{
    internal class GroupFunc : BaseFunc
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static GroupFunc m_Instance;

        internal static GroupFunc Instance
        {
            get
            {
                // The first read of Instance creates the object, and every later read returns that
                // same object.
                if (m_Instance == null)
                {
                    m_Instance = new GroupFunc();
                }
                return m_Instance;
            }
        }
        #region 分组相关

        /// <summary>
        /// 获取分组数据列表
        /// </summary>
        internal RestRequestAsyncHandle GetGroupList(RequestEventHandler callBack)
        {
            // The type argument List<GroupItemInfo> sets the shape the reply is read as. The data
            // reaches callBack, not the return value; the returned handle stands for the pending
            // request.
            return DoGetJsonAsync<List<GroupItemInfo>>(ServicesManagers.GROUP_LIST_API, callBack);
        }

        /// <summary>
        /// 创建好友组
        /// </summary>
        internal RestRequest<GroupItemInfo> CreateGroup(string name, List<string> memberIdList)
        {
            // Copies memberIdList into a new list, so later changes to the caller's list don't
            // alter this request. A null memberIdList makes the List constructor throw
            // ArgumentNullException before DoPostJson is reached.
            var req = new CreateGroupRequest()
            {
                name = name,
                memberIds = new List<string>(memberIdList)
            };
            return DoPostJson<GroupItemInfo>(ServicesManagers.GROUP_ADD_API, req);
        }

        /// <summary>
        /// 删除好友组
        /// </summary>
        internal RestRequest<string> DeleteGroup(string id)
        {
            var req = new IdRequest()
            {
                id = id
            };
            // The reply is read as a plain string, so callers get no group object back, unlike
            // CreateGroup.
            return DoPostJson<string>(ServicesManagers.GROUP_DELETE_API, req);
        }

        /// <summary>
        /// 好友组重命名
        /// </summary>
        internal RestRequest<string> GroupRename(string id, string name)
        {
            var req = new GroupRenameRequest()
            {
                id = id,
                name = name
            };
            return DoPostJson<string>(ServicesManagers.GROUP_RENAME_API, req);
        }

        /// <summary>
        /// 添加好友组成员
        /// </summary>
        internal RestRequest<string> GroupMemberAdd(string memberGroupId, List<string> memberIds)
        {
            // Unlike CreateGroup, the request holds the caller's own memberIds list, not a copy.
            var req = new GroupMemberRequest()
            {
                memberGroupId = memberGroupId,
                memberIds = memberIds
            };
            return DoPostJson<string>(ServicesManagers.GROUP_MEMBER_ADD_API, req);
        }

        /// <summary>
        /// 删除组成员
        /// </summary>
        internal RestRequest<string> GroupMemberDelete(string memberGroupId, List<string> memberIds)
        {
            // Same body shape as GroupMemberAdd; only the endpoint decides whether the ids are
            // added or removed.
            var req = new GroupMemberRequest()
            {
                memberGroupId = memberGroupId,
                memberIds = memberIds
            };
            return DoPostJson<string>(ServicesManagers.GROUP_MEMBER_DELETE_API, req);
        }

        /// <summary>
        /// Callers pass group ids and get back the members of each group.
        /// </summary>
        internal RestRequest<List<GroupMemberListInfo>> GetGroupMemberList(List<string> memberGroupIds)
        {
            // Copies the id list, as CreateGroup does, and sends it in a POST body rather than as
            // GET parameters.
            var req = new GroupMemberListRequest()
            {
                memberGroupIds = new List<string>(memberGroupIds)
            };
            return DoPostJson<List<GroupMemberListInfo>>(ServicesManagers.GROUP_MEMBER_LIST_API, req);
        }

        #endregion

        #region 同公司组相关

        /// <summary>
        /// 创建公司
        /// </summary>
        /// <param name="companyName">公司名</param>
        internal RestRequest<String> CreateCompany(string companyName)
        {
            var req = new CreateCompanyRequest()
            {
                name = companyName
            };

            // Only the name is sent, and the reply is read as a string, not as a CompanyInfo.
            return DoPostJson<String>(ServicesManagers.COMPANY_CREATE_API, req);
        }

        /// <summary>
        /// 添加公司成员
        /// </summary>
        /// <param name="memberIds">公司同事人员ID列表</param>
        internal RestRequest<List<CompanyGroupItemInfo>> CompanyAddMember(string companyId, List<string> memberIds)
        {
            // The companyId argument fills the request's companyGroupId field. The member list is
            // passed through without a copy.
            var req = new CompanyMemberRequest()
            {
                companyGroupId = companyId,
                memberIds = memberIds
            };

            return DoPostJson<List<CompanyGroupItemInfo>>(ServicesManagers.COMPANY_ADD_API, req);
        }

        /// <summary>
        /// 踢出公司
        /// </summary>
        /// <param name="memberId">公司同事人员ID</param>
        internal RestRequest<String> CompanyDeleteMember(string companyId, string memberId)
        {
            // Removes one member per call; companyId again goes into companyGroupId.
            var req = new CompanyMemberDeleteRequest()
            {
                companyGroupId = companyId,
                memberId = memberId
            };

            return DoPostJson<String>(ServicesManagers.COMPANY_DELETE_API, req);
        }

        /// <summary>
        /// 获取公司分组和分组下成员列表
        /// </summary>
        /// <param name="companyId">公司ID</param>
        internal RestRequest<List<CompanyGroupItemInfo>> GetCompanyGroupList(string companyId)
        {
            // Unlike the POST methods, this read passes its id in a dictionary to DoGetJson. The
            // key "companyGroupId" must match the name the endpoint reads.
            var requestParam = new Dictionary<string, string>
            {
                { "companyGroupId", companyId }
            };
            return DoGetJson<List<CompanyGroupItemInfo>>(ServicesManagers.COMPANY_MEMBER_LIST_API, requestParam);
        }

        /// <summary>
        /// 获取公司详情
        /// </summary>
        internal RestRequest<CompanyInfo> GetCompanyInfoByCompanyId(string companyId)
        {
            var requestParam = new Dictionary<string, string>
            {
                {"companyId",companyId }
            };
            return DoGetJson<CompanyInfo>(ServicesManagers.COMPANY_DETAIL_API, requestParam);
        }

        /// <summary>
        /// Uses the same endpoint and key as GetCompanyByMemberId, but goes through DoGetJsonAsync,
        /// so the company list reaches callBack. It also passes an extra true argument that the
        /// synchronous form does not.
        /// </summary>
        internal RestRequestAsyncHandle GetCompanyListByMemberId(string memberId, RequestEventHandler callBack)
        {
            var requestParam = new Dictionary<string, string>
            {
                {"memberId",memberId }
            };
            return DoGetJsonAsync<List<CompanyInfo>>(ServicesManagers.COMPANY_BYID_API, requestParam, callBack, true);
        }

        internal RestRequest<List<CompanyInfo>> GetCompanyByMemberId(string memberId)
        {
            var requestParam = new Dictionary<string, string>
            {
                {"memberId",memberId }
            };
            return DoGetJson<List<CompanyInfo>>(ServicesManagers.COMPANY_BYID_API, requestParam);
        }

        /// <summary>
        /// 转让公司
        /// </summary>
        internal RestRequest<string> CompanyTransfer(string memberid, string companyId)
        {
            // The member id comes first and the company id second. The company id goes into the
            // request's id field and the member id into memberId, so swapping the arguments puts
            // each id in the wrong field.
            var req = new CompanyTransferRequest()
            {
                id = companyId,
                memberId = memberid
            };

            return DoPostJson<string>(ServicesManagers.COMPANY_TRANSFER_API_V2, req);
        }

        /// <summary>
        /// 退出公司
        /// </summary>
        internal RestRequest<string> CompanyQuit()
        {
            // Sends no company or member id; DoGetJson gets the endpoint alone.
            return DoGetJson<string>(ServicesManagers.COMPNAY_QUIT_API);
        }

        /// <summary>
        /// 获取公司列表
        /// </summary>
        internal RestRequestAsyncHandle GetCompanyALLList(RequestEventHandler callBack)
        {
            // The reply is read as List<CompanyCustomization>, not CompanyInfo, and it reaches
            // callBack rather than the return value.
            return DoGetJsonAsync<List<CompanyCustomization>>(ServicesManagers.COMPANY_All_API, callBack);
        }

        /// <summary>
        /// 获取公司详情
        /// </summary>
        internal RestRequest<CompanyInfo> GetCompany()
        {
            // Parameterless counterpart of GetCompanyInfoByCompanyId, on a separate endpoint.
            return DoGetJson<CompanyInfo>(ServicesManagers.COMPANY_AllDetail_API);
        }

        /// <summary>
        /// 是否为管理员
        /// </summary>
        internal RestRequest<string> CompanyALLIsAdmin(string memberId)
        {
            var requestParam = new Dictionary<string, string>
            {
                {"memberId",memberId }
            };
            // The answer is read as a string, so callers must interpret that text themselves to
            // get a yes or no.
            return DoGetJson<string>(ServicesManagers.COMPANY_AllISAdmin_API, requestParam);
        }


        /// <summary>
        /// 添加公司成员
        /// </summary>
        /// <param name="memberIds">公司同事人员ID列表</param>
        internal RestRequest<List<CompanyGroupItemInfo>> CompanyALLAddMember(string companyId, List<string> memberIds)
        {
            // Builds the same CompanyMemberRequest as CompanyAddMember and likewise does not copy
            // the list; only the endpoint differs.
            var req = new CompanyMemberRequest()
            {
                companyGroupId = companyId,
                memberIds = memberIds
            };

            return DoPostJson<List<CompanyGroupItemInfo>>(ServicesManagers.COMPANY_AddMember_API, req);
        }

        /// <summary>
        /// 踢出公司
        /// </summary>
        /// <param name="memberId">公司同事人员ID</param>
        internal RestRequest<string> CompanyALLDeleteMember(string companyId, string memberId)
        {
            var req = new CompanyMemberDeleteRequest()
            {
                companyGroupId = companyId,
                memberId = memberId
            };

            // Same body as CompanyDeleteMember, posted to COMPANY_DelMember_API instead.
            return DoPostJson<String>(ServicesManagers.COMPANY_DelMember_API, req);
        }

        /// <summary>
        /// 退出公司
        /// </summary>
        internal RestRequest<string> CompanyAllQuit()
        {
            // Like CompanyQuit it sends no id, but it calls the COMPANY_AllQuit_API endpoint.
            return DoGetJson<string>(ServicesManagers.COMPANY_AllQuit_API);
        }
        #endregion

        #region 修改头像

        /// <summary>
        /// 更新用户头像
        /// </summary>
        /// <param name="filePath">文件路径</param>
        internal RestRequest<List<Entities.MyFile.FileDetailInfo>> UpdateHeadImg(string filePath)
        {
            // string.Format builds the query string, so the URL becomes the UPDATE_HEADIMG_API
            // value followed by "?modelType=logo". UpdateFile receives that URL with filePath, and
            // the reply is read as a list of FileDetailInfo.
            return UpdateFile<List<Entities.MyFile.FileDetailInfo>>(ServicesManagers.UPDATE_HEADIMG_API + string.Format("?modelType={0}", "logo"), filePath);
        }

        #endregion
    }
}
