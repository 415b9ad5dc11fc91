/*
 * Keeps a local SQLite copy of meetings, their files and their participants in three tables,
 * MeetingDetailList, MeetingDocument and MeetingParticipant, with each row keyed by the logged-in
 * user's mobile from ServicesManagers.loginInfo. A meeting list is first stored as placeholder
 * rows that carry only an id and version. ModifyMeetingDetailList then fills in each meeting and,
 * for each one, prunes and upserts its participants and files. Most writes first run a COUNT or
 * SELECT to choose between INSERT and UPDATE, and several collect statements into a list that
 * SqliteHelper.ExecuteNonQueryBatch runs at the end. Readers map query rows onto a caller-chosen
 * type T through SqliteHelper.ExecuteList or ExecuteItem.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.UserControls.Models.File;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// 会议数据库操作类
    /// </summary>
    public class MeetingHelper
    {
        #region 业务方法
        #region 实例对象
        /// <summary>
        /// Shared instance, created on the first read of Instance and reused after that; the class
        /// has no fields of its own, so every call works only on the database and the login info.
        /// </summary>
        private static MeetingHelper m_Instance;
        /// <summary>
        /// 实例对象
        /// </summary>
        internal static MeetingHelper Instance
        {
            get
            {
                // Lazy creation: the first caller builds the object and later callers get the same
                // reference back.
                if (m_Instance == null)
                {
                    m_Instance = new MeetingHelper();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 增删改会议集合
        /// </summary>
        /// <param name="ListData">会议集合</param>
        /// <returns>成功失败</returns>
        internal bool ModifyMeetingList(List<MeetingListInfo> ListData,ref List<string> MeetingIds)
        {
            // Holds the existence result for the current item only; it is reassigned on each pass
            // of the loop.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList;
            // Statements are only queued here and run together at the end, so no row is written
            // until the whole list has been walked.
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string SqlStr = "";
            foreach (var item in ListData)
            {
                // A new parameter list is needed for each item, because every queued statement
                // keeps a reference to its own list until the batch runs.
                SqliteParameterList = new List<SQLiteParameter>();
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", item.id, System.Data.DbType.String, 50));
                // Existence is checked per item against the database as it is before the batch
                // runs, so two items with the same id in one call both see "absent" and both queue
                // an INSERT.
                SqlStr = "SELECT COUNT(1) FROM [MeetingDetailList] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
                IsExist = count > 0;
               
                // VersionId is added after the COUNT query has run, so that query only receives
                // ByMobile and MeetingId.
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@VersionId", item.versionNo, System.Data.DbType.String, 50));
                // An existing meeting only has its version refreshed here; its name, times and
                // other detail columns stay as stored until ModifyMeetingDetailList writes them.
                if (IsExist)
                {
                    SqlStr = "UPDATE [MeetingDetailList] SET [VersionId]=@VersionId WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId;";
                    BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                }
                else
                {
                    // Ids that were not yet stored go back to the caller through the ref list. For
                    // example, if ids a, b and c arrive and only b is stored, a and c are appended
                    // to MeetingIds.
                    MeetingIds.Add(item.id);
                    // A new meeting is stored as a placeholder. Every detail column gets an empty
                    // string and only ByMobile, MeetingId and VersionId carry real values.
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingName",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingRoomId",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@StartTime",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@TimeLength",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@IsOpen",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@Status",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@Remarks",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@CreateDate",  "", System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@UpdateDate",  "", System.Data.DbType.String, 50));
                    SqlStr = "INSERT INTO [MeetingDetailList]([ByMobile],[MeetingId],[VersionId],[MeetingName],[MeetingRoomId],[StartTime],[TimeLength],[IsOpen],[Status],[Remarks],[MemberId],[CreateDate],[UpdateDate]) ";
                    SqlStr += " VALUES(@ByMobile,@MeetingId,@VersionId,@MeetingName,@MeetingRoomId,@StartTime,@TimeLength,@IsOpen,@Status,@Remarks,@MemberId,@CreateDate,@UpdateDate);";
                    BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                }
            }
            // The result of the whole batch is returned. An empty ListData gives an empty batch,
            // and the result then depends on how ExecuteNonQueryBatch treats an empty list.
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 增删改会议详情集合
        /// </summary>
        /// <param name="ListData">会议集合</param>
        /// <returns>成功失败</returns>
        internal bool ModifyMeetingDetailList(List<MeetingDetailInfo> ListData)
        {
            // Each meeting is written straight away instead of being batched. A failing write
            // returns false at once, and meetings processed earlier in the list stay written.
            foreach (var item in ListData)
            {
                bool IsExist = false;

                List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", item.id, System.Data.DbType.String, 50));
                string SqlStr = "SELECT VersionId FROM [MeetingDetailList] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
                // Whether a row exists is decided by its stored VersionId, not by a row count. A
                // placeholder row written by ModifyMeetingList has a version set, so it counts as
                // existing and gets updated here instead of inserted again.
                string versionId = SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()).ToString();
                // A stored VersionId that is blank or only whitespace counts as "no row", so the
                // meeting is inserted.
                if (!string.IsNullOrWhiteSpace(versionId)) IsExist = true;

                // All detail parameters are added after the SELECT has run, so that query only
                // binds ByMobile and MeetingId.
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@VersionId", item.versionNo, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingName", item.name, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingRoomId", item.roomId, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@StartTime", item.startTime, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@TimeLength", item.timeLength, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@Status", item.status, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@IsOpen", item.isOpen, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@Remarks", item.remarks, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", item.memberId, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@CreateDate", item.createDate, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@UpdateDate", item.updateDate, System.Data.DbType.String, 50));
                // Both statement branches bind the same thirteen parameters, so one list serves
                // either statement.
                if (IsExist)
                {
                    SqlStr = "UPDATE [MeetingDetailList] SET [VersionId]=@VersionId,[MeetingName]=@MeetingName,[MeetingRoomId]=@MeetingRoomId,[StartTime]=@StartTime,[TimeLength]=@TimeLength,[IsOpen]=@IsOpen,[Status]=@Status,[Remarks]=@Remarks,[MemberId]=@MemberId,[CreateDate]=@CreateDate,[UpdateDate]=@UpdateDate WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId;";
                }
                else
                {
                    SqlStr = "INSERT INTO [MeetingDetailList]([ByMobile],[MeetingId],[VersionId],[MeetingName],[MeetingRoomId],[StartTime],[TimeLength],[IsOpen],[Status],[Remarks],[MemberId],[CreateDate],[UpdateDate]) ";
                    SqlStr += "VALUES(@ByMobile,@MeetingId,@VersionId,@MeetingName,@MeetingRoomId,@StartTime,@TimeLength,@IsOpen,@Status,@Remarks,@MemberId,@CreateDate,@UpdateDate);";
                }

                // SqlStr is always set by one of the two branches above, so this test holds on
                // every pass.
                if (SqlStr != "")
                {
                    int Result = SqliteHelper.ExecuteNonQuery(SqlStr, SqliteParameterList.ToArray());
                    // A result of zero or less, such as an UPDATE that matched no row, stops the
                    // method with false before that meeting's participants and files are touched.
                    if (Result <= 0)
                        return false;

                    //操作参会人员
                    if (item.participants != null && item.participants.Count() > 0)
                    {
                        // Pruning runs before the upsert so that members missing from the new list
                        // are removed first. The prune reads the meeting id from the first
                        // participant, so all participants passed in here are taken to belong to
                        // this meeting.
                        DeleteMeetingParticipantRedundant(item.participants);
                        ModifyMeetingParticipantList(item.participants);
                    }

                    //操作会议文件
                    if (item.documents != null && item.documents.Count() > 0)
                    {
                        // Same order as for participants: stored files missing from the new list
                        // are deleted, then the remaining ones are inserted if new.
                        DeleteMeetingDocumentRedundant(item.documents);
                        ModifyMeetingDocumentList(item.documents);
                    }
                }
            }
            // True here means every meeting's detail write reported at least one affected row. The
            // participant and file helpers' own results are not checked.
            return true;
        }
        /// <summary>
        /// 获取会议集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>会议集合</returns>
        public List<T> GetMeetingList<T>()
        {
            // Returns every stored meeting for the current mobile, placeholders included, sorted
            // by Status and then by StartTime in ascending order.
            string SqlStr = "SELECT [MeetingId],[VersionId],[MeetingName],[MeetingRoomId],[StartTime],[TimeLength],[IsOpen],[Status],[Remarks],[MemberId],[CreateDate],[UpdateDate] FROM [MeetingDetailList] WHERE [ByMobile]=@ByMobile order by Status,StartTime asc";
            SQLiteParameter SqlParam = SqliteHelper.CreateInParameter("@ByMobile",  ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50);
            // Rows are mapped onto T by SqliteHelper.ExecuteList, so T needs members that match
            // the selected column names.
            return SqliteHelper.ExecuteList<T>(SqlStr, new SQLiteParameter[] { SqlParam });
        }
        /// <summary>
        /// 获取会议信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="meetingId">会议Id</param>
        /// <returns>会议信息</returns>
        public T GetMeetingItem<T>(string meetingId)
        {
            // Looks up one meeting by the composite key of ByMobile and MeetingId. What comes back
            // when no row matches is decided by SqliteHelper.ExecuteItem.
            string SqlStr = "SELECT [MeetingId],[VersionId],[MeetingName],[MeetingRoomId],[StartTime],[TimeLength],[IsOpen],[Status],[Remarks],[MemberId],[CreateDate],[UpdateDate] FROM [MeetingDetailList] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            return SqliteHelper.ExecuteItem<T>(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 删除一场会议(会议详细、会议文件、会议参会人员)
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <returns>成功失败</returns>
        public bool DeleteMeetingItem(string meetingId)
        {
            // One parameter list is reused for all three deletes, because each statement filters
            // on the same ByMobile and MeetingId.
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));

            //会议详情
            string SqlStr = "DELETE FROM [MeetingDetailList] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            // The deletes run one by one through ExecuteScalar, and their results are not read.
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());

            //会议文件
            SqlStr = "DELETE FROM [MeetingDocument] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());

            //会议参会人员
            SqlStr = "DELETE FROM [MeetingParticipant] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());

            // Returns true without looking at any of the three results, so a missing meeting also
            // reports success.
            return true;
        }
        /// <summary>
        /// 删除所有会议
        /// </summary>
        /// <returns>成功失败</returns>
        public bool DeleteAllMeetingItemByBatch()
        {
            // Clears all three tables completely. None of these statements filter on ByMobile, so
            // rows stored for every mobile are removed, not just the current user's.
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            //会议详情
            string SqlStr = "DELETE FROM [MeetingDetailList]";
            // A null parameter list is queued because the statements have no placeholders to bind.
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, null));
            //会议文件
            SqlStr = "DELETE FROM [MeetingDocument]";
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, null));
            //会议参会人员
            SqlStr = "DELETE FROM [MeetingParticipant]";
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, null));
            // The success value reported is the batch result from ExecuteNonQueryBatch.
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 批量删除一场会议(会议详细、会议文件、会议参会人员)
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <returns>成功失败</returns>
        public bool DeleteMeetingItemByBatch(string meetingId)
        {
            // Does the same work as DeleteMeetingItem, but the three deletes go through
            // ExecuteNonQueryBatch and the caller receives its result.
            List<SQLiteParameter> SqliteParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
           
            SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));

            //会议详情
            string SqlStr = "DELETE FROM [MeetingDetailList] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            // All three queued statements share the same parameter list object, which is fine
            // because none of them change it.
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));

            //会议文件
            SqlStr = "DELETE FROM [MeetingDocument] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));

            //会议参会人员
            SqlStr = "DELETE FROM [MeetingParticipant] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));

         
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 设置会议状态
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <param name="status">状态</param>
        /// <returns>成功失败</returns>
        public bool SetMeetingStatus(string meetingId,string status)
        {
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@Status", status, System.Data.DbType.String, 50));

            // Changes only the Status column. Other writes that bind @Status, such as
            // ModifyMeetingDetailList, will overwrite it.
            string SqlStr = "UPDATE [MeetingDetailList] SET [Status]=@Status WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
            // Returns true whether or not a row matched, because the result of the update is
            // discarded.
            return true;
        }
        /// <summary>
        /// 增删改会议文件信息集合
        /// </summary>
        /// <param name="ListData">会议文件信息集合</param>
        /// <returns>成功失败</returns>
        internal bool ModifyMeetingDocumentList(List<MeetingDocument> ListData)
        {
            // Loads the local file records once before the loop, so each meeting file can take
            // over the download flag and save location already known for its FileId.
            var fileList = new List<FileItem>(MyFileHelper.Instance.GetFileList<FileItem>());
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string SqlStr = "";
            foreach (var item in ListData)
            {
                SqliteParameterList = new List<SQLiteParameter>();
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", item.meetingId, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", item.fileId, System.Data.DbType.String, 50));
                // A file row is identified by three columns together: ByMobile, MeetingId and
                // FileId.
                SqlStr = "SELECT COUNT(1) FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [FileId]=@FileId";
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
                IsExist = count > 0;

                // FileSize is bound as a string parameter like the other text fields.
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileName", item.fileName, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileSize", item.fileSize, System.Data.DbType.String, 50));
                // Looks for a local record with the same FileId. If there is one, its IsDownLoad
                // and SaveWay are used; if not, the file is stored as not downloaded with an empty
                // SaveWay.
                if (fileList != null && fileList.Where(it => it.FileId == item.fileId).Count() > 0)
                {
                    // First() is safe here because the check just above has already confirmed at
                    // least one match.
                    var file = fileList.Where(it => it.FileId == item.fileId).First();
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@IsDownLoad", file.IsDownLoad, System.Data.DbType.Boolean, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@SaveWay", file.SaveWay, System.Data.DbType.String, 50));
                }
                else
                {
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@IsDownLoad", false, System.Data.DbType.Boolean, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@SaveWay", "", System.Data.DbType.String, 50));
                }
               
                // When the file row already exists, nothing is queued, so its stored name, size,
                // download flag and save path stay unchanged. Only files that are new for this
                // meeting are inserted.
                if (IsExist)
                {
                }
                else
                {
                    SqlStr = "INSERT INTO [MeetingDocument]([ByMobile],[MeetingId],[FileId],[FileName],[FileSize],[IsDownLoad],[SaveWay]) VALUES(@ByMobile,@MeetingId,@FileId,@FileName,@FileSize,@IsDownLoad,@SaveWay)";
                    BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                }
            }
            // If every file already exists, the batch is empty.
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        #endregion

        #region 会议文件
        /// <summary>
        /// 删除会议所有文件
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        internal void DeleteMeetingDocumentList(string meetingId)
        {
            // Removes every file row of one meeting for the current mobile. Rows in the other two
            // tables are left alone.
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            string SqlStr = "DELETE FROM [MeetingDocument] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 删除会议一个文件
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <param name="documentId">会议文件ID</param>
        internal void DeleteMeetingDocumentItem(string meetingId,string documentId)
        {
            // Removes one file row of a meeting, matched on all three key columns.
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", documentId, System.Data.DbType.String, 50));
            string SqlStr = "DELETE FROM [MeetingDocument] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId AND [FileId]=@FileId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 批量删除会议文件
        /// </summary>
        /// <param name="listData">会议文件集合</param>
        internal void DeleteMeetingDocumentItemByBatch(List<MeetingDocument> listData)
        {
            // Builds one DELETE for each listed file and runs them all as one batch. The batch
            // result is dropped because the method returns void.
            List<SQLiteParameter> SqliteParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            foreach (var item in listData)
            {
                // A fresh parameter list per file, because each queued statement keeps its own
                // list until the batch executes.
                SqliteParameterList = new List<SQLiteParameter>();
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", item.meetingId, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", item.fileId, System.Data.DbType.String, 50));
                string SqlStr = "DELETE FROM [MeetingDocument] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId AND [FileId]=@FileId";
                BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
            }
            SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 更改文件的下载信息
        /// </summary>
        internal void DeleteMeetingDocumentItemByFileID(string documentId)
        {
            // Despite deleting nothing, this marks a file as no longer downloaded. It matches on
            // ByMobile and FileId only, so the flag is cleared in every meeting that holds this
            // file for the current mobile.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", documentId, System.Data.DbType.String, 50));
            // The COUNT only decides whether to run the UPDATE. If no row exists, the method does
            // nothing and gives no signal to the caller.
            string SqlStr = "SELECT COUNT(1) FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
            IsExist = count > 0;
            if (IsExist)
            {
                // SaveWay is not changed here; only IsDownLoad is reset to 0.
                SqlStr = "UPDATE [MeetingDocument] SET [IsDownLoad]=0 WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
            }
             
        }
        /// <summary>
        /// 获取文件列表
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <returns></returns>
        public List<T> GetMeetingDocumentList<T>(string meetingId)
        {
            // All stored file rows of one meeting for the current mobile, mapped onto T.
            string SqlStr = "SELECT [ByMobile],[MeetingId],[FileId],[FileName],[FileSize],[IsDownLoad],[SaveWay] FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            return SqliteHelper.ExecuteList<T>(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 获取已经下载的文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetMeetingDocumentDownLoadList<T>()
        {
            // Rows whose IsDownLoad column equals 1, across all meetings for the current mobile.
            // DownLoadFile writes that flag as a Boolean parameter.
            string SqlStr = "SELECT [ByMobile],[MeetingId],[FileId],[FileName],[FileSize],[IsDownLoad],[SaveWay] FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [IsDownLoad]=1";
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            return SqliteHelper.ExecuteList<T>(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 获取文件列表
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="fileId">文件ID</param>
        /// <returns></returns>
        public List<T> GetMeetingDocumentList<T>(string meetingId,string fileId)
        {
            // Lookup by the full file key, returned as a list. A well-formed key matches zero or
            // one row, though duplicates in the table would all be returned.
            string SqlStr = "SELECT [ByMobile],[MeetingId],[FileId],[FileName],[FileSize],[IsDownLoad],[SaveWay] FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [FileId]=@FileId";
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", fileId, System.Data.DbType.String, 50));
            return SqliteHelper.ExecuteList<T>(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 修改文件下载状态
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="fileId">文件ID</param>
        /// <param name="saveWay">文件地址</param>
        /// <returns></returns>
        internal bool DownLoadFile(string meetingId, string fileId, string saveWay)
        {
            // Records that a meeting file has been saved locally: it sets IsDownLoad to true and
            // stores saveWay, for an existing row only.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@FileId", fileId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            // Existence is checked on the full key of mobile, file and meeting, so a file that is
            // not yet stored for this meeting cannot be marked.
            string SqlStr = "SELECT COUNT(1) FROM [MeetingDocument] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId AND [MeetingId]=@MeetingId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
            IsExist = count > 0;
            // These two parameters are added after the COUNT has run and are only needed by the
            // UPDATE.
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@IsDownLoad", true, System.Data.DbType.Boolean, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@SaveWay", saveWay, System.Data.DbType.String, 50));
            if (IsExist)
            {
                SqlStr = "UPDATE [MeetingDocument] SET [IsDownLoad]=@IsDownLoad,[SaveWay]=@SaveWay WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId AND [MeetingId]=@MeetingId";

            }
            else
            {
                // A missing row returns false without inserting anything.
                return false;
            }
            // The return value is true when the update succeeded, as in the other methods here.
            return SqliteHelper.ExecuteNonQuery(SqlStr, SqliteParameterList.ToArray()) > 0 ? true : false;
        }
        /// <summary>
        /// 删除文档多余数据
        /// </summary>
        /// <param name="ListData"></param>
        internal void DeleteMeetingDocumentRedundant(List<MeetingDocument> ListData)
        {
            // Reads the meeting id from the first element, so ListData must not be empty and all
            // of its items should share one meeting. The caller in ModifyMeetingDetailList checks
            // for a non-empty list first.
            List<MeetingDocument> listAll = GetMeetingDocumentList<MeetingDocument>(ListData[0].meetingId);
            List<MeetingDocument> toDelete = new List<MeetingDocument>();
            // Any stored file whose FileId is missing from the incoming list is marked for
            // deletion. For example, stored A, B and C with incoming A and C leaves B in toDelete.
            listAll.ForEach(it =>
            {
                if (ListData.Where(DataItem => DataItem.fileId == it.fileId).Count() < 1)
                    toDelete.Add(it);
            });
            // The deletes go out as one batch. An empty toDelete still calls the batch helper with
            // no statements.
            DeleteMeetingDocumentItemByBatch(toDelete);
        }
        #endregion

        #region 参会人
        /// <summary>
        /// 增删改会议参会人员集合
        /// </summary>
        /// <param name="ListData">会议参会人员集合</param>
        /// <returns>成功失败</returns>
        internal bool ModifyMeetingParticipantList(List<MeetingParticipant> ListData)
        {
            // Upserts participants one by one into a shared batch, working out a display name and
            // a head image for each before queuing.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string SqlStr = "";
            foreach (var item in ListData)
            {
                SqliteParameterList = new List<SQLiteParameter>();
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", item.meetingId, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", item.memberId, System.Data.DbType.String, 50));
                // A participant row is keyed by ByMobile, MeetingId and MemberId. The check sees
                // the database as it is before the batch runs, so repeated members in one call
                // each queue an INSERT.
                SqlStr = "SELECT COUNT(1) FROM [MeetingParticipant] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
                IsExist = count > 0;
                string nickName = string.Empty;
                // Picks the NickName to store: when the member is in the phone book, the book's
                // nickName is used if it is not blank, otherwise the book's realName. When the
                // member is not in the phone book, the memberRealName from the incoming item is
                // used. For example, a book entry with an empty nickName and realName "Li" stores
                // "Li".
                if (PhoneBookHelper.Instance.JudgeExistence(item.memberId))
                {
                    PhoneBookItem phoneBookItem = PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(item.memberId);
                    if (!string.IsNullOrWhiteSpace(phoneBookItem.nickName))
                        nickName = phoneBookItem.nickName;
                    else
                        nickName = phoneBookItem.realName;
                }else
                {
                    nickName = item.memberRealName;
                }
                // RealName always comes from the incoming item, even when NickName was taken from
                // the phone book.
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@RealName", item.memberRealName, System.Data.DbType.String, 50));
                SqliteParameterList.Add(SqliteHelper.CreateInParameter("@NickName", nickName, System.Data.DbType.String, 50));
                // One remote call is made per participant inside the loop. Without a reply or an
                // entry, the head image sent with the participant is kept.
                RestRequest<List<PhoneBookDetailInfo>> res = PhoneBookFunc.Instance.GetPhoneBookDetailList(new List<string> { item.memberId });
                // The first entry of the reply is used because exactly one member id was
                // requested.
                if (res != null && res.Body != null && res.Body.Count > 0)
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberHeadImg", res.Body[0].headImg, System.Data.DbType.String, 50));
                else
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberHeadImg", item.memberHeadImg, System.Data.DbType.String, 50));

                // Either statement reads the same six parameters from this list.
                if (IsExist)
                {
                    // The SET list also rewrites the three key columns with the values they
                    // already match, so in effect only RealName, NickName and MemberHeadImg
                    // change.
                    SqlStr = "UPDATE [MeetingParticipant] SET [ByMobile]=@ByMobile,[MeetingId]=@MeetingId,[MemberId]=@MemberId,[RealName]=@RealName,[NickName]=@NickName,[MemberHeadImg]=@MemberHeadImg WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
                    BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                }
                else
                {
                    SqlStr = "INSERT INTO [MeetingParticipant]([ByMobile],[MeetingId],[MemberId],[NickName],[RealName],[MemberHeadImg]) VALUES(@ByMobile,@MeetingId,@MemberId,@NickName,@RealName,@MemberHeadImg)";
                    BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                }
            }
            // The result of the batch is returned. An empty ListData leaves the batch empty.
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 增删改会议参会人员集合
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <param name="ListData">会议参会人员集合</param>
        /// <returns>成功失败</returns>
        internal bool ModifyMeetingParticipantList(string meetingId,List<string> ListData)
        {
            // Variant that takes bare member ids and builds each participant entirely from the
            // local phone book, with no remote call.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList;
            List<KeyValuePair<string, List<SQLiteParameter>>> BatchList = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            string SqlStr = "";
            foreach (var item in ListData)
            {
                // An id with no phone book entry (null result) is skipped without any error, so it
                // is neither stored nor reported.
                PhoneBookItem phoneBookItem = PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(item);
                if (phoneBookItem != null)
                {
                    SqliteParameterList = new List<SQLiteParameter>();
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
                    // MemberId is taken from the phone book entry's id, not from the id string
                    // that was passed in.
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", phoneBookItem.id, System.Data.DbType.String, 50));
                    SqlStr = "SELECT COUNT(1) FROM [MeetingParticipant] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
                    int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
                    IsExist = count > 0;
                    // NickName, RealName and MemberHeadImg are copied straight from the phone book
                    // entry. Unlike the overload above, there is no fallback from a blank nickName
                    // to realName here.
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@NickName", phoneBookItem.nickName, System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@RealName", phoneBookItem.realName, System.Data.DbType.String, 50));
                    SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberHeadImg", phoneBookItem.headImg, System.Data.DbType.String, 50));

                    if (IsExist)
                    {
                        SqlStr = "UPDATE [MeetingParticipant] SET [ByMobile]=@ByMobile,[MeetingId]=@MeetingId,[MemberId]=@MemberId,[NickName]=@NickName,[RealName]=@RealName,[MemberHeadImg]=@MemberHeadImg WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
                        BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                    }
                    else
                    {
                        SqlStr = "INSERT INTO [MeetingParticipant]([ByMobile],[MeetingId],[MemberId],[NickName],[RealName],[MemberHeadImg]) VALUES(@ByMobile,@MeetingId,@MemberId,@NickName,@RealName,@MemberHeadImg)";
                        BatchList.Add(new KeyValuePair<string, List<SQLiteParameter>>(SqlStr, SqliteParameterList));
                    }
                }
                
            }
            // If every id was skipped or the list was empty, the batch has no statements.
            return SqliteHelper.ExecuteNonQueryBatch(BatchList);
        }
        /// <summary>
        /// 修改会议参会人员名字
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="memberId">参会人ID</param>
        /// <param name="name">参会人名字</param>
        /// <returns></returns>
        internal bool ModifyMeetingParticipantName(string meetingId,string memberId,string name)
        {
            // Renames one stored participant. It returns false without writing anything when the
            // row does not exist, and otherwise returns whether the UPDATE touched a row.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", memberId, System.Data.DbType.String, 50));
            string SqlStr = "SELECT COUNT(1) FROM [MeetingParticipant] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
            IsExist = count > 0;
            // Only NickName is changed; RealName and the head image keep their stored values.
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@NickName", name, System.Data.DbType.String, 50));
            if (IsExist)
            {
                // The key columns are set to the values they already match, so only NickName
                // really changes.
                SqlStr = "UPDATE [MeetingParticipant] SET [ByMobile]=@ByMobile,[MeetingId]=@MeetingId,[MemberId]=@MemberId,[NickName]=@NickName WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
            }
            else
            {
                return false;
            }
            int Result = SqliteHelper.ExecuteNonQuery(SqlStr, SqliteParameterList.ToArray());
            return Result > 0;
        }
        /// <summary>
        /// 修改会议参会人员头像
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="memberId">参会人ID</param>
        /// <param name="HeadImg">参会人头像</param>
        /// <returns></returns>
        internal bool ModifyMeetingParticipantHeadImg(string meetingId, string memberId, string HeadImg)
        {
            // Same pattern as ModifyMeetingParticipantName, applied to the MemberHeadImg column.
            bool IsExist = false;
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", memberId, System.Data.DbType.String, 50));
            string SqlStr = "SELECT COUNT(1) FROM [MeetingParticipant] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray()));
            IsExist = count > 0;
            // The image value is bound as a string parameter declared with size 50.
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberHeadImg", HeadImg, System.Data.DbType.String, 50));
            if (IsExist)
            {
                SqlStr = "UPDATE [MeetingParticipant] SET [ByMobile]=@ByMobile,[MeetingId]=@MeetingId,[MemberId]=@MemberId,[MemberHeadImg]=@MemberHeadImg WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId AND [MemberId]=@MemberId";
            }
            else
            {
                return false;
            }
            int Result = SqliteHelper.ExecuteNonQuery(SqlStr, SqliteParameterList.ToArray());
            return Result > 0;
        }
        /// <summary>
        /// 删除会议参会人员多余数据
        /// </summary>
        /// <param name="ListData"></param>
        internal void DeleteMeetingParticipantRedundant(List<MeetingParticipant> ListData)
        {
            // Uses the meeting id of the first incoming participant, so the list must be non-empty
            // and hold a single meeting's members. ModifyMeetingDetailList only calls it after
            // checking Count() > 0.
            List<MeetingParticipant> listAll = GetMeetingParticipantList<MeetingParticipant>(ListData[0].meetingId);
            listAll.ForEach(it => {
                // Every stored member whose id is missing from the incoming list is deleted, one
                // statement per member rather than in a batch. For example, stored m1, m2 and m3
                // with incoming m1 and m3 deletes m2.
                if (ListData.Where(DataItem => DataItem.memberId == it.memberId).Count() < 1)
                    DeleteMeetingParticipantItem(ListData[0].meetingId, it.memberId);
            });
        }
        /// <summary>
        /// 删除会议所有参会人员
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        internal void DeleteMeetingParticipantList(string meetingId)
        {
            // Removes all participant rows of one meeting for the current mobile.
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            string SqlStr = "DELETE FROM [MeetingParticipant] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 删除会议一个参会人员
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        /// <param name="memberId">参会人员ID</param>
        internal void DeleteMeetingParticipantItem(string meetingId,string memberId)
        {
            // Deletes one participant by the full key. Results are not checked, so a missing row
            // passes without notice.
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MemberId", memberId, System.Data.DbType.String, 50));
            string SqlStr = "DELETE FROM [MeetingParticipant] WHERE [ByMobile] = @ByMobile AND [MeetingId] = @MeetingId AND [MemberId]=@MemberId";
            SqliteHelper.ExecuteScalar(SqlStr, SqliteParameterList.ToArray());
        }
        /// <summary>
        /// 获取参会人员列表
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <returns></returns>
        public List<T> GetMeetingParticipantList<T>(string meetingId)
        {
            // Selects only member columns, not ByMobile or MeetingId, so a T mapped from these
            // rows will have no meeting id filled in.
            string SqlStr = "SELECT [MemberId],[NickName],[RealName],[MemberHeadImg] FROM [MeetingParticipant] WHERE [ByMobile]=@ByMobile AND [MeetingId]=@MeetingId";
            List<SQLiteParameter> SqliteParameterList = new List<SQLiteParameter>();
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, System.Data.DbType.String, 50));
            SqliteParameterList.Add(SqliteHelper.CreateInParameter("@MeetingId", meetingId, System.Data.DbType.String, 50));
            return SqliteHelper.ExecuteList<T>(SqlStr, SqliteParameterList.ToArray());
        }
        #endregion
        #endregion
    }
}
