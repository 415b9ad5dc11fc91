/*
 * Keeps the logged-in user's groups and group memberships in two local SQLite tables, GroupList
 * and GroupMemberList. Every statement is filtered by ServicesManagers.loginInfo.mobile in the
 * ByMobile column, so one account's calls never read or change another account's rows. Callers
 * reach the methods through one lazily created shared instance. The save methods first run a COUNT
 * query for each item to choose between INSERT and UPDATE. They then queue the chosen statements
 * and run them together through SqliteHelper.ExecuteNonQueryBatch. Saving members also rewrites
 * the group's count column through ModifyGroupListCount, which changes nothing unless the
 * GroupList row already exists.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities;
using _3DMeetingBar.Services.Entities.Group;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace _3DMeetingBar.DBHelper
{
    class GroupHelper
    {
        #region 单例
        static GroupHelper m_Instance = null;
        /// <summary>
        /// The instance is built on the first read of this property, and later reads return that
        /// same object.
        /// </summary>
        internal static GroupHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GroupHelper();
                }
                return m_Instance;
            }
        }
        #endregion

        #region "Group"

        /// <summary>
        /// Upserts each group for the current mobile. A lookup picks UPDATE for a stored id or
        /// INSERT for a new one, and nothing is written until all items are queued. The whole queue
        /// then runs as one batch, and its result is returned.
        /// </summary>
        internal bool ModifyGroupList(List<GroupItemInfo> ListData, ref List<string> GroupIds)
        {
            bool Exist = false;
            List<SQLiteParameter> dbParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> SqlParameterKeyValues = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string sql = "";
           
            foreach (GroupItemInfo mod in ListData)
            {
                dbParameterList = new List<SQLiteParameter>();
                dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                dbParameterList.Add(SqliteHelper.CreateInParameter("@id", mod.id, DbType.String, 50));

                //新增或修改
                sql = "SELECT COUNT(1) FROM [GroupList] WHERE [ByMobile]=@ByMobile AND [id]=@id";
                // The COUNT query gets only the two key parameters, because ToArray copies the
                // list as it stands now; name and createDate are added afterwards for the queued
                // write.
                Exist = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray())) > 0;

                dbParameterList.Add(SqliteHelper.CreateInParameter("@name", mod.name, DbType.String, 50));
                dbParameterList.Add(SqliteHelper.CreateInParameter("@createDate", mod.createDate, DbType.String, 50));

                // Every incoming id is appended to the caller's list on both paths, so after the
                // call it holds all ids in ListData order.
                GroupIds.Add(mod.id);

                // The lookup only sees rows already stored, so an id that appears twice in
                // ListData and is not yet stored gets two INSERTs queued.
                if (Exist == true)
                {
                    sql = "UPDATE [GroupList] SET [name]=@name,[createDate]=@createDate WHERE [ByMobile]=@ByMobile AND [id]=@id";

                    SqlParameterKeyValues.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, dbParameterList));
                }
                else
                {
                    // Only new rows get an empty memberList and a count of "0"; the UPDATE path
                    // leaves these two columns as they are.
                    dbParameterList.Add(SqliteHelper.CreateInParameter("@memberList", "", DbType.String, 50));
                    dbParameterList.Add(SqliteHelper.CreateInParameter("@count", "0", DbType.String, 50));
                    sql = "INSERT INTO [GroupList]([ByMobile],[id],[name],[createDate],[memberList],[count])\r\n                        VALUES(@ByMobile,@id,@name,@createDate,@memberList,@count)";
                    SqlParameterKeyValues.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, dbParameterList));
                }

                
            }
              return SqliteHelper.ExecuteNonQueryBatch(SqlParameterKeyValues);
        }

        /// <summary>
        /// Stores count as text on an existing group row. When no GroupList row matches this mobile
        /// and GroupId, it returns false without running any write.
        /// </summary>
        internal bool ModifyGroupListCount(string GroupId,string count)
        {
            bool Exist = false;
            List<SQLiteParameter> dbParameterList;
            string sql = "";
           
            dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@id", GroupId, DbType.String, 50));

            //新增或修改
            sql = "SELECT COUNT(1) FROM [GroupList] WHERE [ByMobile]=@ByMobile AND [id]=@id";
            Exist = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray())) > 0;

            dbParameterList.Add(SqliteHelper.CreateInParameter("@count", count, DbType.String, 50));

            if (Exist == true)
            {
                sql = "UPDATE [GroupList] SET [count]=@count WHERE [ByMobile]=@ByMobile AND [id]=@id";
            }
            else
            {
                return false;
            }
           
            // The result is true when the count row was updated.
            return SqliteHelper.ExecuteNonQuery(sql, dbParameterList.ToArray())>0;
        }

        /// <summary>
        /// Reads one group row for the current mobile by id. SqliteHelper.ExecuteItem maps the five
        /// selected columns into T.
        /// </summary>
        public T GetGroupItem<T>(string id)
        {
            string sql = "SELECT [id],[name],[count],[createDate],[memberList] FROM [GroupList] WHERE [ByMobile]=@ByMobile AND [id]=@id";
            List<SQLiteParameter> dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
           return SqliteHelper.ExecuteItem<T>(sql,dbParameterList.ToArray());
        }

        /// <summary>
        /// Reads every group row of the current mobile with the same five columns, and
        /// SqliteHelper.ExecuteList maps each row into T.
        /// </summary>
        public List<T> GetGroupList<T>()
        {
            string sql = "SELECT [id],[name],[count],[createDate],[memberList] FROM [GroupList] WHERE [ByMobile]=@ByMobile";
            SQLiteParameter mobile = SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50);
            return SqliteHelper.ExecuteList<T>(sql, mobile);
        }


        /// <summary>
        /// Removes only the GroupList row and leaves that group's GroupMemberList rows in place. It
        /// returns true whether or not a row matched.
        /// </summary>
        public bool DeleteGroupItem(string id)
        {
            
            List<SQLiteParameter> dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));

            string sql = @"DELETE FROM [GroupList] WHERE [ByMobile] = @ByMobile AND [id] = @id";

            SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray());

            return true;
        }

        /// <summary>
        /// There is no existence check, so an unknown id updates zero rows and the method returns
        /// false.
        /// </summary>
        public bool UpdateGroupName(string id,string name)
        {
            string sql = "UPDATE [GroupList] SET [name]=@name WHERE [ByMobile]=@ByMobile AND [id]=@id";
            List<SQLiteParameter> dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@id", id, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@name", name, DbType.String, 50));
            // As in ModifyGroupListCount, the result is true when the row was updated.
            return SqliteHelper.ExecuteNonQuery(sql, dbParameterList.ToArray())>0;
        }
        #endregion

        #region "GroupMemberList"

        /// <summary>
        /// Adds membership rows that are not stored yet, and never updates or removes stored ones.
        /// It returns false when ListData is null, and otherwise returns the batch result.
        /// </summary>
        internal bool ModifyGroupMemberList(List<GroupMemberListInfo> ListData)
        {
            bool saved = false;
            bool Exist = false;

            if(ListData!=null)
            { 
                List<SQLiteParameter> dbParameterList;
                List<KeyValuePair<string, List<SQLiteParameter>>> SqlParameterKeyValues = new List<KeyValuePair<string, List<SQLiteParameter>>>();
                string sql = "";
                foreach (GroupMemberListInfo mod in ListData)
                {
                    dbParameterList = new List<SQLiteParameter>();
                    dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                    dbParameterList.Add(SqliteHelper.CreateInParameter("@GroupId", mod.memberGroupId, DbType.String, 50));
                    dbParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", mod.memberId, DbType.String, 50));

                    //新增或修改
                    sql = "SELECT COUNT(1) FROM [GroupMemberList]  where [GroupId]=@GroupId and [ByMobile]=@ByMobile and [MemberId]=@MemberId";
                    // As in ModifyGroupList, the check sees only stored rows, so a member listed
                    // twice and not yet stored is queued twice.
                    Exist = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray())) > 0;


                    if (Exist == false)
                    {
                        sql = "INSERT INTO [GroupMemberList]([ByMobile],[GroupId],[MemberId])\r\n                        VALUES(@ByMobile,@GroupId,@MemberId)";

                        SqlParameterKeyValues.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, dbParameterList));
                    }
                }
                
                // The group id comes from the first item, and the count is the size of the
                // incoming list, not the stored total. For example, three members for group "g1"
                // set its count to "3", even if some of them were already stored. This runs before
                // the batch inserts.
                if (ListData.Count > 0)
                    ModifyGroupListCount(ListData[0].memberGroupId, ListData.Count().ToString());
                saved = SqliteHelper.ExecuteNonQueryBatch(SqlParameterKeyValues);
            }
            return saved;
        }

        /// <summary>
        /// Removes every membership row of GroupId for the current mobile. The DELETE runs only
        /// when the COUNT query finds at least one row, and the method returns true in every case.
        /// </summary>
        public bool DeleteGroupMember(string GroupId)
        {

            

            List<SQLiteParameter> dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@GroupId", GroupId, DbType.String, 50));

            bool Exist = false;
            string sql = "SELECT COUNT(1) FROM [GroupMemberList] WHERE [ByMobile]=@ByMobile AND [GroupId]=@GroupId";
            Exist = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray())) > 0;
            if (Exist==true)
            { 
                sql = @"DELETE FROM[GroupMemberList] WHERE[ByMobile] = @ByMobile AND[GroupId] = @GroupId";

                SqliteHelper.ExecuteScalar(sql, dbParameterList.ToArray());
            }

            return true;
        }

        /// <summary>
        /// Returns only the MemberId column for each membership row of the group, so T must be
        /// something SqliteHelper.ExecuteList can fill from that single column.
        /// </summary>
        public List<T> GetGroupMemberList<T>(string groupId)
        {
            string Sql = "SELECT [MemberId] FROM [GroupMemberList] WHERE [ByMobile]=@ByMobile AND [GroupId]=@GroupId";
            List<SQLiteParameter> dbParameterList = new List<SQLiteParameter>();
            dbParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            dbParameterList.Add(SqliteHelper.CreateInParameter("@GroupId", groupId, DbType.String, 50));

            return SqliteHelper.ExecuteList<T>(Sql, dbParameterList.ToArray());
        }
        #endregion
    }
}
