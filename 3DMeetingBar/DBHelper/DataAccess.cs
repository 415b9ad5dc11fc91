/*
 * Creates the local SQLite schema that DBHelper reads and writes. Instance is a lazily built
 * singleton. Its private constructor runs every CREATE TABLE IF NOT EXISTS statement in Tables on
 * the shared SqliteHelper.connection, so the schema exists once Instance is first read. Running
 * the statements against a database that already has these tables changes nothing.
 */
using System.Data.SQLite;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// 本地数据库: 首次使用时建好 DBHelper 各类读写的表
    /// </summary>
    public sealed class DataAccess
    {
        private static DataAccess m_Instance;
        /// <summary>
        /// 实例对象
        /// </summary>
        public static DataAccess Instance
        {
            get
            {
                // The first read constructs the instance and creates the tables; later reads
                // return the same object. If a statement throws, the exception leaves the
                // constructor, m_Instance stays null, and the next read tries all statements
                // again.
                if (m_Instance == null)
                {
                    m_Instance = new DataAccess();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Every table except SettingInfo and PersonInfo has a ByMobile column. Nearly all columns
        /// are TEXT, with a few BOOLEAN flags. Because of IF NOT EXISTS, adding a column to one of
        /// these statements does not alter a table that already exists in a user's database.
        /// </summary>
        private static readonly string[] Tables =
        {
            "CREATE TABLE IF NOT EXISTS [SettingInfo]([Mobile] TEXT,[SavePath] TEXT,[Sound] BOOLEAN,[Notice] BOOLEAN,[AutoUpdate] BOOLEAN,[AutoStart] BOOLEAN,[CloseOrHide] BOOLEAN,[RememberCloseType] BOOLEAN,[LastRoomId] TEXT);",
            "CREATE TABLE IF NOT EXISTS [PersonInfo]([mobile] TEXT,[areaCode] TEXT,[id] TEXT,[versionNo] TEXT,[result] TEXT,[remarks] TEXT,[createDate] TEXT,[updateDate] TEXT,[version] TEXT,[delFlag] TEXT,[password] TEXT,[unionId] TEXT,[device] TEXT,[newMobile] TEXT,[realName] TEXT,[position] TEXT,[headImg] TEXT,[userType] TEXT,[platformCode] TEXT,[bindWx] TEXT,[companyGroupId] TEXT);",
            "CREATE TABLE IF NOT EXISTS [PhoneBookDetail]([ByMobile] TEXT,[id] TEXT,[nickName] TEXT,[realName] TEXT,[userType] TEXT,[mobile] TEXT,[areaCode] TEXT,[headImg] TEXT,[position] TEXT,[versionNo] TEXT,[bindWx] TEXT,[companyGroupId] TEXT);",
            "CREATE TABLE IF NOT EXISTS [GroupList]([ByMobile] TEXT,[id] TEXT,[name] TEXT,[createDate] TEXT,[memberList] TEXT,[count] TEXT);",
            "CREATE TABLE IF NOT EXISTS [GroupMemberList]([ByMobile] TEXT,[GroupId] TEXT,[MemberId] TEXT);",
            "CREATE TABLE IF NOT EXISTS [CompanyInfo]([ByMobile] TEXT,[CompanyId] TEXT,[CompanyName] TEXT,[VersionNo] TEXT,[count] TEXT);",
            "CREATE TABLE IF NOT EXISTS [FileList]([ByMobile] TEXT,[FileId] TEXT,[FileName] TEXT,[Status] TEXT,[IsConverted] TEXT,[FileSize] TEXT,[Time] TEXT,[IsDownLoad] BOOLEAN,[FileType] TEXT,[SaveWay] TEXT);",
            "CREATE TABLE IF NOT EXISTS [MeetingDetailList]([ByMobile] TEXT,[MeetingId] TEXT,[VersionId] TEXT,[MeetingName] TEXT,[MeetingRoomId] TEXT,[StartTime] TEXT,[TimeLength] TEXT,[IsOpen] TEXT,[Status] TEXT,[Remarks] TEXT,[MemberId] TEXT,[CreateDate] TEXT,[UpdateDate] TEXT);",
            "CREATE TABLE IF NOT EXISTS [MeetingDocument]([ByMobile] TEXT,[MeetingId] TEXT,[FileId] TEXT,[FileName] TEXT,[FileSize] TEXT,[IsDownLoad] BOOLEAN,[SaveWay] TEXT);",
            "CREATE TABLE IF NOT EXISTS [MeetingParticipant]([ByMobile] TEXT,[MeetingId] TEXT,[MemberId] TEXT,[NickName] TEXT,[RealName] TEXT,[MemberHeadImg] TEXT);",
        };

        private DataAccess()
        {
            foreach (string sql in Tables)
            {
                // Each statement gets its own command, which is disposed afterwards. The shared
                // connection is neither opened nor disposed here.
                using (var command = new SQLiteCommand(sql, SqliteHelper.connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
