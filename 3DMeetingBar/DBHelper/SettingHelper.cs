/*
 * Keeps one row of user preferences per account mobile in the [SettingInfo] table and loads it
 * into ServicesManagers.settingInfo. GetSettingInfo checks for the row first. An existing row is
 * read and mapped to SettingInfo; a missing one is built from the defaults of SettingInfo(string)
 * and saved through ModifySettingInfo, which chooses UPDATE or INSERT by the same existence count.
 * SettingInfo is the data object used for both the read and the write.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// Reached through Instance, which creates it on first access; it holds no other state.
    /// </summary>
    class SettingHelper
    {
        private static SettingHelper m_Instance;
        internal static SettingHelper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new SettingHelper();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 更新设置信息
        /// </summary>
        internal bool ModifySettingInfo(SettingInfo settingInfo)
        {
            // Writes every setting in one statement: an UPDATE when a row with this Mobile exists,
            // otherwise an INSERT. The @Mobile parameter bound for the count is reused by the
            // write. Returns true when a row was affected; ExecuteNonQuery's 0 on failure also
            // yields false.
            bool IsExist = false;
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@Mobile", settingInfo.Mobile, DbType.String, 50));
            string sql = "SELECT COUNT(1) FROM [SettingInfo] WHERE [Mobile]=@Mobile";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
            IsExist = count > 0;
            SqlParams.Add(SqliteHelper.CreateInParameter("@SavePath", settingInfo.SavePath, DbType.String, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@Sound", settingInfo.Sound, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@Notice", settingInfo.Notice, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@AutoUpdate", settingInfo.AutoUpdate, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@AutoStart", settingInfo.AutoStart, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@CloseOrHide", settingInfo.CloseOrHide, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@RememberCloseType", settingInfo.RememberCloseType, DbType.Boolean, 50));
            SqlParams.Add(SqliteHelper.CreateInParameter("@LastRoomId", settingInfo.LastRoomId, DbType.String, 50));

            if (IsExist)
            {
                sql = @"UPDATE [SettingInfo] SET [SavePath]=@SavePath,[Sound]=@Sound,[Notice]=@Notice,[AutoUpdate]=@AutoUpdate,[AutoStart]=@AutoStart,[CloseOrHide]=@CloseOrHide,[RememberCloseType]=@RememberCloseType,[LastRoomId]=@LastRoomId WHERE [Mobile]=@Mobile";
            }
            else
            {
                sql = @"INSERT INTO [SettingInfo]([Mobile],[SavePath],[Sound],[Notice],[AutoUpdate],[AutoStart],[CloseOrHide],[RememberCloseType],[LastRoomId])
                        VALUES(@Mobile,@SavePath,@Sound,@Notice,@AutoUpdate,@AutoStart,@CloseOrHide,@RememberCloseType,@LastRoomId)";
            }
            int result = SqliteHelper.ExecuteNonQuery(sql, SqlParams.ToArray());
            return result > 0;
        }
        /// <summary>
        /// 获取账户信息
        /// </summary>
        public SettingInfo GetSettingInfo(string mobile)
        {
            // With a stored row, maps it, assigns it to ServicesManagers.settingInfo and returns
            // it. Without one, saves defaults, assigns them to ServicesManagers.settingInfo and
            // returns null. So on a first run callers must read ServicesManagers.settingInfo, not
            // the return value.
            bool IsExist = false;
            List<SQLiteParameter> SqlParams = new List<SQLiteParameter>();
            SqlParams.Add(SqliteHelper.CreateInParameter("@Mobile", mobile, DbType.String, 50));
            string sql = "SELECT COUNT(1) FROM [SettingInfo] WHERE [Mobile]=@Mobile";
            int count = Convert.ToInt32(SqliteHelper.ExecuteScalar(sql, SqlParams.ToArray()));
            IsExist = count > 0;
            if (IsExist)
            {
                sql = @"SELECT [Mobile],[SavePath],[Sound],[Notice],[AutoUpdate],[AutoStart],[CloseOrHide],[RememberCloseType],[LastRoomId] FROM [SettingInfo] WHERE [Mobile]=@Mobile";

                SQLiteParameter parameter = SqliteHelper.CreateInParameter("@Mobile", mobile, DbType.String, 50);
                ServicesManagers.settingInfo = new SettingInfo();
                // ExecuteItem yields null if no row matches, which would leave
                // ServicesManagers.settingInfo null.
                ServicesManagers.settingInfo = SqliteHelper.ExecuteItem<SettingInfo>(sql, parameter);
                return ServicesManagers.settingInfo;
            }
            else
            {
                // Example: a first login with mobile M stores Mobile M, a DownLoad folder under
                // the program's base directory, true for Sound, Notice, AutoStart, AutoUpdate and
                // CloseOrHide, false for RememberCloseType, and a null LastRoomId.
                SettingInfo defaultSettingInfo = new SettingInfo(mobile);
                ModifySettingInfo(defaultSettingInfo);
                ServicesManagers.settingInfo = new SettingInfo();
                ServicesManagers.settingInfo = defaultSettingInfo;
                return null;
            }
        }

    }

    /// <summary>
    /// 账号信息实体
    /// </summary>
    public class SettingInfo
    {
        /// <summary>
        /// Leaves every member at its type default: null strings and false flags.
        /// </summary>
        public SettingInfo()
        {
        }
        public SettingInfo(string mobile)
        {
            this.Mobile = mobile;
            this.SavePath = System.AppDomain.CurrentDomain.BaseDirectory + @"DownLoad";
            this.Sound = true;
            this.Notice = true;
            this.AutoStart = true;
            this.AutoUpdate = true;
            this.CloseOrHide = true;
            this.RememberCloseType = false;
        }
        /// <summary>
        /// Key of the [SettingInfo] row; both SettingHelper methods match on it.
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 文件保存路径
        /// </summary>	
        public string SavePath { get; set; }

        /// <summary>
        /// 语音提示
        /// </summary>	
        public bool Sound { get; set; }

        /// <summary>
        /// 会议提醒
        /// </summary>	
        public bool Notice { get; set; }
        /// <summary>
        ///自动更新 
        /// </summary>
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// 开机自动启动
        /// </summary>	
        public bool AutoStart { get; set; }

        /// <summary>
        /// 关闭主界面或者隐藏
        /// </summary>	
        public bool CloseOrHide { get; set; }

        /// <summary>
        /// 记住关闭事件类型
        /// </summary>	
        public bool RememberCloseType { get; set; }

        /// <summary>
        /// 最后一次进入的会议ID
        /// </summary>	
        public string LastRoomId { get; set; }

    }

}
