/*
 * Stores a user's profile in the local SQLite table PersonInfo and reads it back. ModifyPersonInfo
 * upserts every field of a PersonDetail and, on success, also makes it the in-memory
 * ServicesManagers.UserDetail. GetPersonInfo returns a row matched on both mobile and area code.
 * The upsert chooses between update and insert by mobile alone, so two records with the same
 * mobile and different area codes share one row.
 */
using _3DMeetingBar.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// 个人信息操作
    /// </summary>
    internal class PersonInfoHelper
    {
        /// <summary>
        /// Created on first read of Instance and reused afterwards.
        /// </summary>
        private static PersonInfoHelper m_Instance;
        internal static PersonInfoHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PersonInfoHelper();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 更新或添加个人信息
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        internal bool ModifyPersonInfo(Services.Entities.PhoneBook.PersonDetail Data)
        {
            bool isNeedUpdate = false;//标记是否更新或添加
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            // @areaCode is added before the COUNT query, but that query filters on mobile only;
            // the later UPDATE or INSERT is what uses it.
            parms.Add(SqliteHelper.CreateInParameter("@areaCode", Data.areaCode, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@mobile", Data.mobile, DbType.String, 50));
            string strSql = "SELECT COUNT(1) FROM [PersonInfo] WHERE [mobile]=@mobile";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(strSql, parms.ToArray()));
            // An existing row with this mobile is overwritten in place; otherwise a new row is
            // inserted.
            isNeedUpdate = count > 0;

            parms.Add(SqliteHelper.CreateInParameter("@id", Data.id, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@versionNo", Data.versionNo, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@result", Data.result, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@remarks", Data.remarks, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@createDate", Data.createDate, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@updateDate", Data.updateDate,DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@version", Data.version,DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@delFlag", Data.delFlag,DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@password", Data.password, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@unionId", Data.unionId, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@device", Data.device, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@newMobile", Data.newMobile, DbType.String, 50)); 
            parms.Add(SqliteHelper.CreateInParameter("@realName", Data.realName, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@position", Data.position, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@headImg", Data.headImg, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@userType", Data.userType, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@platformCode", Data.platformCode, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@bindWx", Data.bindWx, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@companyGroupId", Data.companyGroupId, DbType.String, 50));
            if (isNeedUpdate)
            {
                // The update rewrites every column, including mobile, which is set to the same
                // value it was matched on.
                strSql = @"UPDATE [PersonInfo] SET [id]=@id,[versionNo]=@versionNo,[result]=@result,[remarks]=@remarks,[createDate]=@createDate,[updateDate]=@updateDate,[version]=@version,[delFlag]=@delFlag,[password]=@password,[unionId]=@unionId,[device]=@device,[newMobile]=@newMobile,[mobile]=@mobile,[areaCode]=@areaCode,[realName]=@realName,[position]=@position,[headImg]=@headImg,[userType]=@userType,[platformCode]=@platformCode,[bindWx]=@bindWx,[companyGroupId]=@companyGroupId WHERE [mobile]=@mobile";
            }
            else
            {
                strSql = @"INSERT INTO [PersonInfo]([mobile],[areaCode],[id],[versionNo],[result],[remarks],[createDate],[updateDate],[version],[delFlag],[password],[unionId],[device],[newMobile],[realName],[position],[headImg],[userType],[platformCode],[bindWx],[companyGroupId])
                        VALUES(@mobile,@areaCode,@id,@versionNo,@result,@remarks,@createDate,@updateDate,@version,@delFlag,@password,@unionId,@device,@newMobile,@realName,@position,@headImg,@userType,@platformCode,@bindWx,@companyGroupId)";
            }

            int rows = SqliteHelper.ExecuteNonQuery(strSql, parms.ToArray());
            // The cached user detail is replaced only when the write touched a row, so a write
            // that affects nothing leaves the previous in-memory copy in place.
            if (rows > 0)
                ServicesManagers.UserDetail = Data;
            return rows > 0;
        }

        /// <summary>
        /// Both mobile and areaCode must match, so a row saved under the same mobile with another
        /// area code is not returned.
        /// </summary>
        public  Services.Entities.PhoneBook.PersonDetail GetPersonInfo(string areaCode, string mobile)
        {
            string strSql = "SELECT [mobile],[areaCode],[id],[versionNo],[result],[remarks],[createDate],[updateDate],[version],[delFlag],[password],[unionId],[device],[newMobile],[realName],[position],[headImg],[userType],[platformCode],[bindWx],[companyGroupId] FROM [PersonInfo] WHERE [mobile]=@mobile" +
                "  and [areaCode]=@areaCode";
            List<System.Data.SQLite.SQLiteParameter> parms = new List<System.Data.SQLite.SQLiteParameter>();
            parms.Add(SqliteHelper.CreateInParameter("@areaCode", areaCode, DbType.String, 50));
            parms.Add(SqliteHelper.CreateInParameter("@mobile", mobile, DbType.String, 50));
            
            return SqliteHelper.ExecuteItem<Services.Entities.PhoneBook.PersonDetail>(strSql, parms.ToArray());
        }
    }
}
