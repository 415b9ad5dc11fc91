/*
 * Keeps a local SQLite table, FileList, of cloud-drive file records. Each record is keyed by the
 * logged-in user's mobile value (column ByMobile) together with FileId, so every query and write
 * here is scoped to ServicesManagers.loginInfo.mobile as read at call time. The two
 * ModifyMyFileList overloads upsert rows from file lists or upload results. DownLoadFile,
 * RenameFile and DeleteFileItemBYID then change IsDownLoad, SaveWay or FileName on rows that
 * already exist, and the Get methods read rows back newest first. Each write method first runs a
 * COUNT query to choose between update and insert or to return early, and none of them opens a
 * transaction.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.MyFile;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// 云盘文件操作
    /// </summary>
    internal class MyFileHelper
    {
        /// <summary>
        /// Shared instance, created on first read of Instance and reused afterwards; the class
        /// holds no other state, so every method works only from its arguments and the login info.
        /// </summary>
        private static MyFileHelper m_Instance;
        internal static MyFileHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MyFileHelper();
                }
                return m_Instance;
            }           
        }

        /// <summary>
        /// 更新我的文件列表状态
        /// </summary>
        /// <param name="ListData"></param>
        /// <returns></returns>
        internal bool ModifyMyFileList(List<MyFileInfo> ListData)
        {
            // An empty list writes nothing and returns true. Rows are written one at a time, so if
            // a later item fails, earlier items stay saved.
            foreach (var item in ListData)
            {
                bool isNeedUpdate = false;//标记是否更新或添加
                // One parameter list serves both statements: the COUNT query uses only @ByMobile
                // and @FileId, and the remaining parameters are appended after it has run.
                List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
                parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@FileId", item.fileId, DbType.String, 50));
                string strSql = "SELECT COUNT(1) FROM [FileList] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                // A count above zero means this user already has the record, so it is updated
                // rather than inserted.
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
                isNeedUpdate = count > 0;

                parms.Add(SqliteHelper.CreateInParameter("@FileName", item.fileName, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@Status", item.status, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@IsConverted", item.isConverted, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@FileSize", item.fileSize, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@Time", item.createDate, DbType.String, 50));
                // FileType is derived from the name: Path.GetExtension keeps the dot, so
                // "plan.pdf" gives ".pdf" and a name with no dot gives an empty string.
                parms.Add(SqliteHelper.CreateInParameter("@FileType", System.IO.Path.GetExtension(item.fileName), DbType.String, 50));
                if (isNeedUpdate)
                {
                    // The update leaves IsDownLoad and SaveWay alone, so refreshing the list keeps
                    // the local download state of files already known.
                    strSql = "UPDATE [FileList] SET [FileName]=@FileName,[Status]=@Status,[IsConverted]=@IsConverted ,[FileSize]=@FileSize ,[FileType]=@FileType,[Time]=@Time WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                }
                else
                {
                    // New rows start as not downloaded with an empty save path; only DownLoadFile
                    // and RenameFile set IsDownLoad to true later.
                    parms.Add(SqliteHelper.CreateInParameter("@IsDownLoad", false, DbType.Boolean, 50));
                    parms.Add(SqliteHelper.CreateInParameter("@SaveWay", "", DbType.String, 50));
                    strSql = @"INSERT INTO [FileList]([ByMobile],[FileId],[FileName],[Status],[IsConverted],[FileSize],[Time],[IsDownLoad],[FileType],[SaveWay])
                        VALUES(@ByMobile,@FileId,@FileName,@Status,@IsConverted,@FileSize,@Time,@IsDownLoad,@FileType,@SaveWay)";
                }
                int rows = SqliteHelper.ExecuteNonQuery(strSql, parms.ToArray());
                // A statement that touches no row stops the loop and returns false; the remaining
                // items are not processed.
                if (rows <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 更新文件转换状态
        /// </summary>
        /// <param name="ListData"></param>
        /// <returns></returns>
        internal bool ModifyMyFileList(List<UploadInfo> ListData)
        {
            // Same upsert as the overload above, fed from upload results: the key comes from
            // item.id and FileType from item.fileType instead of from the file name.
            foreach (var item in ListData)
            {
                bool isNeedUpdate = false;//标记是否更新或添加
                List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
                parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@FileId", item.id, DbType.String, 50));
                string strSql = "SELECT COUNT(1) FROM [FileList] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
                isNeedUpdate = count > 0;

                parms.Add(SqliteHelper.CreateInParameter("@FileName", item.fileName, DbType.String, 50));
                // Status and IsConverted are written as empty strings, so an update blanks any
                // values the other overload stored for the same file.
                parms.Add(SqliteHelper.CreateInParameter("@Status", "", DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@IsConverted", "", DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@FileSize", item.fileSize, DbType.String, 50));
                // The time is the local clock at the moment of writing, in fixed-width 24-hour
                // form, so such values compare in time order as text for the order by [Time] desc
                // queries.
                parms.Add(SqliteHelper.CreateInParameter("@Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), DbType.String, 50));
                parms.Add(SqliteHelper.CreateInParameter("@FileType", item.fileType, DbType.String, 50));
                if (isNeedUpdate)
                {
                    strSql = "UPDATE [FileList] SET [FileName]=@FileName,[Status]=@Status,[IsConverted]=@IsConverted ,[FileSize]=@FileSize ,[FileType]=@FileType,[Time]=@Time WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                }
                else
                {
                    // As above, new rows start as not downloaded with an empty save path.
                    parms.Add(SqliteHelper.CreateInParameter("@IsDownLoad", false, DbType.Boolean, 50));
                    parms.Add(SqliteHelper.CreateInParameter("@SaveWay", "", DbType.String, 50));
                    strSql = @"INSERT INTO [FileList]([ByMobile],[FileId],[FileName],[Status],[IsConverted],[FileSize],[Time],[IsDownLoad],[FileType],[SaveWay])
                        VALUES(@ByMobile,@FileId,@FileName,@Status,@IsConverted,@FileSize,@Time,@IsDownLoad,@FileType,@SaveWay)";
                }
                int rows = SqliteHelper.ExecuteNonQuery(strSql, parms.ToArray());
                if (rows <= 0)
                    return false;
            }
            return true;
        }


        /// <summary>
        /// 获取当前用户文件列表
        /// </summary>
        /// <returns></returns>
        public List<T> GetFileList<T>()
        {
            // Returns every row of the current user, newest Time first; T is whatever type the
            // caller asks SqliteHelper.ExecuteList to build from these columns.
            string strSql = "SELECT [FileId],[FileName],[Status],[IsConverted],[FileSize],[Time],[IsDownLoad],[FileType],[SaveWay] FROM [FileList] WHERE [ByMobile]=@ByMobile order by [Time] desc";
            System.Data.SQLite.SQLiteParameter parm = SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50);
            return SqliteHelper.ExecuteList<T>(strSql, parm);
        }

        /// <summary>
        /// 获取已经下载的文件列表
        /// </summary>
        /// <returns></returns>
        public List<T> GetDownLoadFileList<T>()
        {
            // IsDownLoad=1 keeps rows that DownLoadFile or RenameFile set to true and drops those
            // inserted with false or reset to 0 by DeleteFileItemBYID.
            string strSql = "SELECT [FileId],[FileName],[Status],[IsConverted],[FileSize],[Time],[IsDownLoad],[FileType],[SaveWay] FROM [FileList] WHERE [ByMobile]=@ByMobile and [IsDownLoad]=1 " +
                " order by [Time] desc";
            System.Data.SQLite.SQLiteParameter parm = SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50);
            return SqliteHelper.ExecuteList<T>(strSql, parm);
        }

        /// <summary>
        /// 获取文件内容详情
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public T GetFileItem<T>(string fileId)
        {
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            string strSql = "SELECT [FileId],[FileName],[Status],[IsConverted],[FileSize],[Time],[IsDownLoad],[FileType],[SaveWay] FROM [FileList] WHERE [ByMobile]=@ByMobile";
            parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));

            parms.Add(SqliteHelper.CreateInParameter("@FileId", fileId, DbType.String, 50));
            // The FileId filter is appended to the shared column list, so the query targets the
            // row matching both the user and the id.
            string strWhere = strSql + " AND [FileId]=@FileId ";
            return SqliteHelper.ExecuteItem<T>(strWhere, parms.ToArray());
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool DeleteFileItem(string fileId)
        {
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@FileId", fileId, DbType.String, 50));
            // Removes the row itself, unlike DeleteFileItemBYID, which only clears the download
            // flag.
            string strSql = "DELETE FROM [FileList] WHERE[ByMobile] = @ByMobile AND[FileId] = @FileId";
            SqliteHelper.ExecuteScalar(strSql, parms.ToArray());
            // The result is true whatever the delete matched, including an unknown fileId.
            return true;
        }

        /// <summary>
        /// 删除文件记录（标记为未下载）
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool DeleteFileItemBYID(string fileId)
        {
            // Keeps the row but resets IsDownLoad to 0, so the file leaves GetDownLoadFileList and
            // stays in GetFileList; SaveWay is left unchanged.
            bool isNeedUpdate = false;//标记是否更新或添加
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@FileId", fileId, DbType.String, 50));
            string strSql = "SELECT COUNT(1) FROM [FileList] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
            isNeedUpdate = count > 0;
            // Returns false when the user has no such row; otherwise it runs the update and
            // returns true.
            if (isNeedUpdate)
            {
                strSql = @"UPDATE [FileList] SET [IsDownLoad]=0 WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
                SqliteHelper.ExecuteScalar(strSql, parms.ToArray());
                return true;
            }
            else
            {
                return false;
            }
           
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        internal bool RenameFile(string fileId, string newName)
        {
            // Only an existing row is renamed; a missing row returns false without writing. The
            // update also sets IsDownLoad to true, so a renamed file appears in
            // GetDownLoadFileList.
            bool isNeedUpdate = false;//标记是否更新或添加
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@FileId", fileId, DbType.String, 50));
            string strSql = "SELECT COUNT(1) FROM [FileList] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
            isNeedUpdate = count > 0;

            parms.Add(SqliteHelper.CreateInParameter("@IsDownLoad",true, DbType.Boolean, 50));
            parms.Add(SqliteHelper.CreateInParameter("@FileName", newName, DbType.String, 50));
            if (isNeedUpdate)
            {
                strSql = @"UPDATE [FileList] SET [IsDownLoad]=@IsDownLoad,[FileName]=@FileName WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            }
            else
            {
                return false;
            }
            int rows = SqliteHelper.ExecuteNonQuery(strSql, parms.ToArray());
            // True when the update matched at least one row.
            return (rows > 0);
        }

        /// <summary>
        ///  文件下载操作
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="saveWay"></param>
        /// <returns></returns>
        internal bool DownLoadFile(string fileId, string saveWay)
        {
            // Marks the row as downloaded and stores saveWay. Like RenameFile, it never inserts,
            // so the row must already exist from ModifyMyFileList or the method returns false.
            bool isNeedUpdate = false;//标记是否更新或添加
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            parms.Add(SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@FileId", fileId, DbType.String, 50));
            string strSql = "SELECT COUNT(1) FROM [FileList] WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
            isNeedUpdate = count > 0;

            parms.Add(SqliteHelper.CreateInParameter("@IsDownLoad", true, DbType.Boolean, 50));
            parms.Add(SqliteHelper.CreateInParameter("@SaveWay", saveWay, DbType.String, 50));
            if (isNeedUpdate)
            {
                strSql = @"UPDATE [FileList] SET [IsDownLoad]=@IsDownLoad,[SaveWay]=@SaveWay WHERE [ByMobile]=@ByMobile AND [FileId]=@FileId";
            }
            else
            {
                return false;
            }
            int rows = SqliteHelper.ExecuteNonQuery(strSql, parms.ToArray());
            return (rows > 0);
        }
    }
}
