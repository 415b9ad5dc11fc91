/*
 * Stores company and group-member rows for the logged-in account in a local SQLite database
 * through SqliteHelper. Every row is tagged with ServicesManagers.loginInfo.mobile, so each method
 * needs that value set and sees only the current account's rows. ModifyCompanyList creates or
 * overwrites the single company row of the account. ModifyCompanyMemberList inserts member rows
 * and then calls ModifyCompanyListCount to store the member count on the company row. That count
 * update changes nothing unless a row with the matching CompanyId already exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.Group;

namespace _3DMeetingBar.DBHelper
{
    internal class CompanyHelper
    {

        /// <summary>
        /// Created on first read of Instance. The class has no other fields, so every instance
        /// behaves the same.
        /// </summary>
        static CompanyHelper m_Instance;
        internal static CompanyHelper Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    m_Instance = new CompanyHelper();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 修改公司
        /// </summary>
        /// <param name="companyData"></param>
        /// <returns></returns>
        internal bool ModifyCompanyList(CompanyInfo companyData)
        {
            //插入公司信息
            bool exists = false;
            List<SQLiteParameter> listparams = new List<SQLiteParameter>();
            listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            //判断表里是否已经存在当前账号的公司记录
            string strsql = "SELECT COUNT(1) FROM [CompanyInfo] WHERE [ByMobile]=@ByMobile";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strsql, listparams.ToArray()));
            exists = count > 0;
            // These parameters are added after the COUNT query, which uses only @ByMobile, and the
            // same list is then reused for the write.
            listparams.Add(SqliteHelper.CreateInParameter("@CompanyId", companyData.id, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@CompanyName", companyData.name, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@VersionNo", companyData.versionNo, DbType.String, 50));
            
            if (exists)
            {
                strsql = @"UPDATE [CompanyInfo] SET [CompanyId]=@CompanyId,[CompanyName]=@CompanyName,[VersionNo]=@VersionNo WHERE [ByMobile]=@ByMobile";
            }
            else
            {
                // A new row starts with count "0", stored as a string, until
                // ModifyCompanyListCount sets it.
                listparams.Add(SqliteHelper.CreateInParameter("@count", "0", DbType.String, 50));
                strsql = @"INSERT INTO [CompanyInfo]([ByMobile],[CompanyId],[CompanyName],[VersionNo],[count])
                        VALUES(@ByMobile,@CompanyId,@CompanyName,@VersionNo,@count)";
            }
            int rows = SqliteHelper.ExecuteNonQuery(strsql, listparams.ToArray());
            // True when at least one row changed; the UPDATE rewrites every row of this mobile if
            // there are several.
            if (rows > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 修改公司人数
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        internal bool ModifyCompanyListCount(string CompanyId, string count)
        {
            bool exists = false;
            List<SQLiteParameter> listparams = new List<SQLiteParameter>();
            listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@CompanyId", CompanyId, DbType.String, 50));
            //判断表里是否已经存在相应的公司记录
            string strsql = "SELECT COUNT(1) FROM [CompanyInfo] WHERE [ByMobile]=@ByMobile AND [CompanyId]=@CompanyId";
            int countHaving = Convert.ToInt32(SqliteHelper.ExecuteScalar(strsql, listparams.ToArray()));
            exists = countHaving > 0;
            listparams.Add(SqliteHelper.CreateInParameter("@count", count, DbType.String, 50));
            if (exists)
            {
                strsql = @"UPDATE [CompanyInfo] SET [count]=@count WHERE [ByMobile]=@ByMobile AND [CompanyId]=@CompanyId";
            }
            else
            {
                // Without a row for this mobile and CompanyId nothing is written and false is
                // returned, so ModifyCompanyList must have stored that company first.
                return false;
            }
            int rows = SqliteHelper.ExecuteNonQuery(strsql, listparams.ToArray());
            if (rows > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 获取公司数据
        /// </summary>
        /// <returns></returns>
        public T GetCompanyInfo<T>(string CompanyId)
        {
            string strSql = "SELECT [CompanyId],[CompanyName],[count],[VersionNo] FROM [CompanyInfo] WHERE [ByMobile]=@ByMobile AND [CompanyId]=@CompanyId";
            List<SQLiteParameter> listparams = new List<SQLiteParameter>();
            listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@CompanyId", CompanyId, DbType.String, 50));
            // How the four selected columns fill T is left to SqliteHelper.ExecuteItem.
            return SqliteHelper.ExecuteItem<T>(strSql, listparams.ToArray());
        }
        /// <summary>
        /// 修改公司成员列表
        /// </summary>
        /// <param name="ListData"></param>
        /// <returns></returns>
        internal bool ModifyCompanyMemberList(List<CompanyGroupItemInfo> ListData)
        {
            //插入公司成员信息
            foreach (var companyGroupIteminfo in ListData)
            {
                List<SQLiteParameter> listparams = new List<SQLiteParameter>();
                listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                listparams.Add(SqliteHelper.CreateInParameter("@GroupId", companyGroupIteminfo.companyGroupId, DbType.String, 50));
                listparams.Add(SqliteHelper.CreateInParameter("@MemberId", companyGroupIteminfo.memberId, DbType.String, 50));
                string strsql = @"INSERT INTO [GroupMemberList]([ByMobile],[GroupId],[MemberId])
                        VALUES(@ByMobile,@GroupId,@MemberId)";
                int rows = SqliteHelper.ExecuteNonQuery(strsql, listparams.ToArray());
                // The loop stops at the first insert that changes no row and returns false without
                // inserting the remaining items. Nothing is checked before inserting, so passing
                // the same members twice inserts them again.
                if (!(rows > 0))
                    return false;
            }

            //更新本公司群成员的数量
            if (ListData.Count > 0)
                ModifyCompanyListCount(ListData[0].companyGroupId, ListData.Count().ToString());

            // The count update uses the first item's companyGroupId as [CompanyId], so all items
            // are taken to belong to one group; an empty list has no group to count. The count
            // written is this list's size, for example 12 items gives "12". Whether that update
            // succeeds is not checked.
            return true;
        }
        /// <summary>
        /// 删除公司成员
        /// </summary>
        /// <param name="GroupId"></param>
        /// <returns></returns>
        public bool DeleteCompanyMember(string GroupId)
        {
            List<SQLiteParameter> listparams = new List<SQLiteParameter>();
            listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@GroupId", GroupId, DbType.String, 50));
            string strsql = "SELECT COUNT(1) FROM [GroupMemberList] WHERE [ByMobile]=@ByMobile AND [GroupId]=@GroupId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strsql, listparams.ToArray()));
            // The DELETE runs only when matching rows exist, and the method returns true in both
            // cases. For example, a group with no stored members gives true with no write.
            if (count > 0)
            {
                strsql = "DELETE FROM[GroupMemberList] WHERE[ByMobile] = @ByMobile AND[GroupId] = @GroupId";
                SqliteHelper.ExecuteScalar(strsql, listparams.ToArray());
            }
            return true;
        }
        /// <summary>
        /// 获取成员列表
        /// </summary>
        /// <returns></returns>
        public List<T> GetCompanyMemberList<T>(string groupId)
        {
            // Only [MemberId] is selected, so T is filled from that one column.
            string strSql = "SELECT [MemberId] FROM [GroupMemberList] WHERE [ByMobile]=@ByMobile AND [GroupId]=@GroupId";
            List<SQLiteParameter> listparams = new List<SQLiteParameter>();
            listparams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            listparams.Add(SqliteHelper.CreateInParameter("@GroupId", groupId, DbType.String, 50));
            return SqliteHelper.ExecuteList<T>(strSql, listparams.ToArray());
        }
    }
}
