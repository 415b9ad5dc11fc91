/*
 * Reads and writes the [PhoneBookDetail] table of the local SQLite store through SqliteHelper, and
 * every statement restricts or stamps rows by the signed-in account's mobile in [ByMobile]. The
 * two list writers first ask, item by item, whether a row with that account and id exists. They
 * then queue an UPDATE or INSERT with its own parameter list and hand the whole queue to
 * SqliteHelper.ExecuteNonQueryBatch, which runs it in one transaction. The other methods each run
 * one parameterized statement: existence counts, reads mapped to a caller-chosen type T, deletes
 * and a nickname update. The account mobile comes from ServicesManagers.loginInfo in some methods
 * and ServicesManagers.UserDetail in others, so both must be set before these calls.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// Reached through Instance; the class keeps no other state, and each method reads the account
    /// mobile at call time.
    /// </summary>
    class PhoneBookHelper
    {
        private static PhoneBookHelper m_Instance;
        /// <summary>
        /// Created on first access and returned on every later access; the getter takes no lock.
        /// </summary>
        internal static PhoneBookHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PhoneBookHelper();
                }
                return m_Instance;
            }
        }


        /// <summary>
        /// 更新通讯录列表
        /// </summary>
        internal bool ModifyPhoneBookList(List<PhoneBookItemInfo> ListData, ref List<string> MemberIds)
        {
            // Upserts the friend list of the account in ServicesManagers.loginInfo and appends to
            // MemberIds the friendId of each item that had no row yet. Example: friends A (already
            // stored) and B (new) queue an UPDATE for A and an INSERT for B, and MemberIds gains
            // "B". If one call holds the same friendId twice, both copies count as new, because
            // every existence check runs before the batch writes anything.
            bool IsExist = false;
            List<SQLiteParameter> SqlParams;
            List<KeyValuePair<string, List<SQLiteParameter>>> list = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string sql = "";
            foreach (PhoneBookItemInfo item in ListData)
            {
                // The count runs now, outside the batch transaction, and its @ByMobile and @id
                // parameters stay in the list for the write statement built below.
                sql = "SELECT COUNT(1) FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [id]=@id";
                SqlParams = new List<SQLiteParameter>();
                SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@id", item.friendId, DbType.String, 50));
                // ExecuteScalar catches nothing, so a failing count throws out of this method
                // before any queued statement is written.
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
                IsExist = count > 0;
                // @realName is added here from nickName; the insert branch sets it to "" instead.
                SqlParams.Add(SqliteHelper.CreateInParameter("@realName", item.nickName, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@userType", item.phoneBook, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@areaCode", item.friendAreaCode, DbType.String, 50));
                // For an existing row only [realName], [areaCode] and [userType] change;
                // [nickName] and the detail columns that AddPhoneBookDetail writes keep their
                // values.
                if (IsExist)
                {
                    sql = @"UPDATE [PhoneBookDetail] SET [realName]=@realName,[areaCode]=@areaCode,[userType]=@userType WHERE [ByMobile]=@ByMobile AND [id]=@id";
                    list.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, SqlParams));
                }
                else
                {
                    // MemberIds is appended to, not cleared, so ids the caller already put in the
                    // list remain.
                    MemberIds.Add(item.friendId);
                    SqlParams.Add(SqliteHelper.CreateInParameter("@nickName", item.nickName, DbType.String, 50));
                    SqlParams.Find(it => it.ParameterName == "@realName").Value = "";
                    // The remaining detail columns start as empty strings on insert.
                    SqlParams.Add(SqliteHelper.CreateInParameter("@mobile", "", DbType.String, 50));
                    SqlParams.Add(SqliteHelper.CreateInParameter("@headImg", "", DbType.String, 50));
                    SqlParams.Add(SqliteHelper.CreateInParameter("@position", "", DbType.String, 50));
                    SqlParams.Add(SqliteHelper.CreateInParameter("@versionNo", "", DbType.String, 50));
                    SqlParams.Add(SqliteHelper.CreateInParameter("@bindWx", "", DbType.String, 50));
                    SqlParams.Add(SqliteHelper.CreateInParameter("@companyGroupId", "", DbType.String, 50));
                    sql = @"INSERT INTO [PhoneBookDetail]([ByMobile],[id],[nickName],[realName],[userType],[mobile],[areaCode],[headImg],[position],[versionNo],[bindWx],[companyGroupId])
                        VALUES(@ByMobile,@id,@nickName,@realName,@userType,@mobile,@areaCode,@headImg,@position,@versionNo,@bindWx,@companyGroupId)";
                    list.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, SqlParams));
                }
            }
            // Nothing is written before this call. An empty ListData or any failing statement
            // gives false, and MemberIds has already been filled by then.
            return SqliteHelper.ExecuteNonQueryBatch(list);
        }
        /// <summary>
        /// 添加通讯录详情列表
        /// </summary>
        public bool AddPhoneBookDetail(List<PhoneBookDetailInfo> ListData)
        {
            // Upserts full contact details for the account in ServicesManagers.UserDetail, one row
            // per item id, with the same check-then-queue pattern as ModifyPhoneBookList but
            // without reporting new ids. It never writes [nickName] or [userType], and
            // GetPhoneBookInfo lists only rows whose [userType] is not null.
            bool IsExist = false;
            List<SQLiteParameter> SqlParams;
            List<KeyValuePair<string, List<SQLiteParameter>>> list = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string sql = "";
            foreach (PhoneBookDetailInfo item in ListData)
            {
                sql = "SELECT COUNT(1) FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [id]=@id";
                SqlParams = new List<SQLiteParameter>();
                SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@id", item.id, DbType.String, 50));
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
                IsExist = count > 0;

                // All ten parameters are bound before the branch, since the INSERT and the UPDATE
                // use the same set.
                SqlParams.Add(SqliteHelper.CreateInParameter("@realName", item.realName, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@mobile", item.mobile, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@areaCode", item.areaCode, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@headImg", item.headImg, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@position", item.position, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@versionNo", item.versionNo, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@bindWx", item.bindWx, DbType.String, 50));
                SqlParams.Add(SqliteHelper.CreateInParameter("@companyGroupId", item.companyGroupId, DbType.String, 50));
                // A non-blank head image that StringUtility.IsUrl accepts goes to
                // ImageUtility.ModifyHeadImg right away, before the batch runs, so this happens
                // even if the batch later fails.
                if (!string.IsNullOrWhiteSpace(item.headImg) && StringUtility.IsUrl(item.headImg))
                    ImageUtility.ModifyHeadImg(item.headImg);
                if (!IsExist)
                {
                    sql = @"INSERT INTO [PhoneBookDetail]([ByMobile],[id],[realName],[mobile],[areaCode],[headImg],[position],[versionNo],[bindWx],[companyGroupId])
                        VALUES(@ByMobile,@id,@realName,@mobile,@areaCode,@headImg,@position,@versionNo,@bindWx,@companyGroupId)";
                    list.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, SqlParams));
                }
                else
                {
                    // [ByMobile] and [id] are set to the same values the WHERE clause matches, so
                    // the row's key does not change.
                    sql = @"UPDATE [PhoneBookDetail] SET [ByMobile]=@ByMobile,[areaCode]=@areaCode,[id]=@id,[realName]=@realName,[mobile]=@mobile,[headImg]=@headImg,[position]=@position,[versionNo]=@versionNo,[bindWx]=@bindWx,[companyGroupId]=@companyGroupId WHERE [ByMobile]=@ByMobile AND [id]=@id";
                    list.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, SqlParams));
                }
            }
            // False for an empty ListData or when any statement fails.
            return SqliteHelper.ExecuteNonQueryBatch(list);
        }
        /// <summary>
        /// 获取通讯录信息
        /// </summary>
        public List<T> GetPhoneBookInfo<T>()
        {
            // Returns the account's contacts whose [userType] is not null, converted to T by
            // CollectionHelper.ConvertTo.
            string sql = @"SELECT [id],[nickName],[realName],[userType],[areaCode],[mobile],[headImg],[position],[versionNo],[bindWx],[companyGroupId] FROM [PhoneBookDetail] WHERE [userType] is not null and  [ByMobile]=@ByMobile";
            SQLiteParameter param = SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50);
            return SqliteHelper.ExecuteList<T>(sql, param);
        }
        /// <summary>
        /// 判断通讯录常用类型人员是否存在
        /// </summary>
        public bool JudgeExistence(string id)
        {
            // True when the account in ServicesManagers.loginInfo has a row with this id;
            // JudgeExistenceByMemberId runs the same query.
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
            string sql = @"SELECT COUNT(1) FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [id]=@id";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
            return count > 0;
        }
        /// <summary>
        /// 判断通讯录常用类型人员是否存在
        /// </summary>
        public bool JudgeExistenceByMobile(string mobile)
        {
            // Matches on the contact's [mobile], not its [id]. A null argument matches no row,
            // since an SQL comparison with NULL is never true.
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@mobile", mobile, DbType.String, 50));
            string sql = @"SELECT COUNT(1) FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [mobile]=@mobile";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
            return count > 0;
        }


        /// <summary>
        /// 判断通讯录常用类型人员是否存在
        /// </summary>
        public bool JudgeExistenceByMemberId(string memberId)
        {
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@id", memberId, DbType.String, 50));
            string sql = @"SELECT COUNT(1) FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [id]=@id";
            // A null scalar counts as absent; otherwise the count is converted to Int16.
            object count = SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray());
            if (count == null)
                return false;
            return Convert.ToInt16(count) > 0;
        }

        /// <summary>
        /// 查询通讯录详情信息
        /// </summary>
        public T GetPhoneBookItemInfo<T>(string id)
        {
            // Gives default(T) when the account in ServicesManagers.UserDetail has no row with
            // this id.
            string sql = @"SELECT [id],[nickName],[realName],[userType],[mobile],[areaCode],[headImg],[position],[versionNo],[bindWx],[companyGroupId] FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [id]=@id";
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
            return SqliteHelper.ExecuteItem<T>(sql, SqlParams.ToArray());
        }
        /// <summary>
        /// 查询通讯录详情信息
        /// </summary>
        public T GetPhoneBookItemInfo<T>(string area, string mobile)
        {
            // The contact of the current account with this area code and mobile; the first match
            // is returned.
            string sql = @"SELECT [id],[nickName],[realName],[userType],[mobile],[areaCode],[headImg],[position],[versionNo],[bindWx],[companyGroupId] FROM [PhoneBookDetail] WHERE [ByMobile]=@ByMobile AND [areaCode]=@areaCode AND [mobile]=@mobile";
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@areaCode", area, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@mobile", mobile, DbType.String, 50));
            return SqliteHelper.ExecuteItem<T>(sql, SqlParams.ToArray());
        }
        /// <summary>
        /// 删除通讯录详情
        /// </summary>
        public bool DeleteALLPhoneBookItem()
        {
            // Removes every contact of the account in ServicesManagers.UserDetail. The DELETE goes
            // through ExecuteScalar and its result is not read, so the method returns true unless
            // an exception escapes.
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
            string sql = @"DELETE FROM [PhoneBookDetail] WHERE [ByMobile] = @ByMobile";
            SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray());
            return true;

        }

        /// <summary>
        /// 删除通讯录详情
        /// </summary>
        public bool DeletePhoneBookItem(string id)
        {
            // Returns true whether or not a row matched; a failure surfaces only as an exception
            // from ExecuteScalar.
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
            string sql = @"DELETE FROM [PhoneBookDetail] WHERE [ByMobile] = @ByMobile AND [id] = @id";
            SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray());
            return true;

        }

        /// <summary>
        /// 更改昵称
        /// </summary>
        public bool UpdateNickName(string id, string nickName)
        {
            string sql = @"UPDATE [PhoneBookDetail] SET [nickName]=@nickName WHERE [ByMobile]=@ByMobile AND [id]=@id";
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.UserDetail.mobile, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@nickName", nickName, DbType.String, 50));
            // ExecuteNonQuery returns 0 both for a failed statement and for no match, so false
            // covers an unknown id as well as an error.
            int count = SqliteHelper.ExecuteNonQuery(sql, SqlParams.ToArray());
            // Returns true when the row was updated.
            return count > 0;
        }


    }

}
