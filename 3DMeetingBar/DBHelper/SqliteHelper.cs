/*
 * Wraps one SQLite connection to MeetingBarData.s3db in the program's base directory, opened by
 * the static constructor. Callers build parameters with CreateInParameter and pass SQL text to the
 * Execute methods. ExecuteNonQuery, ExecuteScalar and ExecuteDataSet each take Gate, reopen the
 * connection if it is closed and run one command. ExecuteDataTable, ExecuteList and ExecuteItem
 * build on ExecuteDataSet and hand the first table to CollectionHelper, while ExecuteNonQueryBatch
 * runs a statement list inside the transaction held in tran.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace _3DMeetingBar.DBHelper
{
    /// <summary>
    /// All database access shares one static connection and one static transaction field, so each
    /// call takes a lock and calls do not overlap.
    /// </summary>
    public sealed class SqliteHelper
    {
        private static string DbPath;
        public static SQLiteConnection connection;
        /// <summary>
        /// Set only when Open is asked for a transaction, and disposed at the end of
        /// ExecuteNonQueryBatch.
        /// </summary>
        private static SQLiteTransaction tran;
        // The view models' replies come on worker threads: each call holds this lock, so calls
        // on the shared connection and transaction never overlap.
        private static readonly object Gate = new object();
        static SqliteHelper()
        {
            DbPath = AppDomain.CurrentDomain.BaseDirectory;
            // The data file lies in DbPath, beside the program, whatever the working directory
            // (the autostart shortcut starts in Media\).
            connection = CreateDatabaseConnection();
            Open(connection);
        }

        /// <summary>
        /// A null dbName falls back to the default file name, and a missing DbPath directory is
        /// created first; the connection comes back unopened.
        /// </summary>
        private static SQLiteConnection CreateDatabaseConnection(string dbName = "MeetingBarData.s3db")
        {
            if (!String.IsNullOrEmpty(DbPath) && !Directory.Exists(DbPath)) Directory.CreateDirectory(DbPath);
            dbName = dbName == null ? "MeetingBarData.s3db" : dbName;
            string dbFile = Path.Combine(DbPath, dbName);
            string connectionString = "DataSource = " + dbFile;
            return new SQLiteConnection(connectionString);
        }


        /// <summary>
        /// Opens only a connection that is not already open, so every Execute method can call it
        /// freely; with transaction set it begins a new transaction and replaces tran.
        /// </summary>
        private static void Open(SQLiteConnection connection, bool transaction = false)
        {
            if (!(connection.State == ConnectionState.Open))
            {
                connection.Open();
            }
            if (transaction)
            {
                tran = connection.BeginTransaction();
            }
        }


        /// <summary>
        /// A null connection is ignored; a closed shared connection is reopened by the next Execute
        /// call through Open.
        /// </summary>
        public static void Close(SQLiteConnection connection)
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// 输入参数
        /// </summary>
        public static SQLiteParameter CreateInParameter(string name, object value, DbType type = DbType.String, int size = 50)
        {
            SQLiteParameter parameter = new SQLiteParameter(name, type, size);
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = value;

            return parameter;
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        public static SQLiteParameter CreateOutParameter(string name, DbType type = DbType.String, int size = 50)
        {
            SQLiteParameter parameter = new SQLiteParameter(name, type, size);
            parameter.Direction = ParameterDirection.Output;
            return parameter;
        }

        /// <summary>
        /// 创建SQLiteCommand
        /// </summary>
        private static SQLiteCommand CreateCommand(string commandText, CommandType commandType, SQLiteConnection connection, params SQLiteParameter[] paramList)
        {
            SQLiteCommand command = new SQLiteCommand(commandText, connection);
            command.CommandType = commandType;
            // A null paramList adds nothing; otherwise parameters are added in the order given.
            if (paramList != null)
            {
                foreach (var param in paramList)
                {
                    command.Parameters.Add(param);
                }
            }
            return command;
        }

        /// <summary>
        /// 新增、修改、删除
        /// </summary>
        public static int ExecuteNonQuery(string commandText, params SQLiteParameter[] paramList)
        {
            // Returns the affected row count. On an exception it writes the message to the console
            // and returns 0, so callers see a failure the same as a statement that matched
            // nothing.
            lock (Gate)
            {
                Open(connection);
                using (SQLiteCommand command = CreateCommand(commandText, CommandType.Text, connection, paramList))
                {
                    int result = 0;
                    try
                    {
                        result = command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        return result;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// 返回dataset
        /// </summary>
        public static DataSet ExecuteDataSet(string commandText, params SQLiteParameter[] paramList)
        {
            // Nothing is caught here, so a failing query throws to the caller, as do
            // ExecuteDataTable, ExecuteList and ExecuteItem built on it.
            lock (Gate)
            {
                Open(connection);
                using (SQLiteCommand command = CreateCommand(commandText, CommandType.Text, connection, paramList))
                {
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    return ds;

                }
            }
        }
        /// <summary>
        /// 返回datatable
        /// </summary>
        public static DataTable ExecuteDataTable(string commandText, params SQLiteParameter[] paramList)
        {
            // Takes no lock of its own, since ExecuteDataSet holds Gate while the query runs; only
            // the first result table is returned.
            var ds = ExecuteDataSet(commandText, paramList);
            return ds.Tables[0];
        }


        /// <summary>
        /// 返回List集合
        /// </summary>
        public static List<T> ExecuteList<T>(string commandText, params SQLiteParameter[] paramList)
        {

            var dt = ExecuteDataTable(commandText, paramList);
            return Utilities.CollectionHelper.ConvertTo<T>(dt);
        }

        /// <summary>
        /// 返回一个实体类
        /// </summary>
        public static T ExecuteItem<T>(string commandText, params SQLiteParameter[] paraList)
        {

            // An empty result gives default(T), which is null for a class type; with several rows
            // only the first is mapped.
            var dt = ExecuteDataTable(commandText, paraList);
            if (dt.Rows.Count == 0)
                return default(T);
            DataRow dr = dt.Rows[0];
            return Utilities.CollectionHelper.CreateItem<T>(dr);
        }
        /// <summary>
        /// 执行结果集中的第一行第一列的值
        /// </summary>       
        public static object ExecuteScalar(string commandText, params SQLiteParameter[] paramList)
        {
            // Returns the first column of the first row, or null when the query yields no rows;
            // exceptions are not caught.
            lock (Gate)
            {
                Open(connection);
                using (SQLiteCommand command = CreateCommand(commandText, CommandType.Text, connection, paramList))
                {

                    return command.ExecuteScalar();
                }

            }
        }


        /// <summary>
        /// 批量执行增删改操作
        /// </summary>
        public static bool ExecuteNonQueryBatch(List<KeyValuePair<string, List<SQLiteParameter>>> list)
        {
            // Runs the statements in list order inside one transaction and commits only after all
            // have run; an empty list is rolled back and gives false. A null list throws inside
            // the try and also gives false, as does any failing statement, after which the rest of
            // the list is skipped.
            lock (Gate)
            {
                // Because the single-statement methods also take Gate, no other call can use the
                // connection while this transaction is open.
                Open(connection, true);
                // One command object serves the whole list, with its text and parameters swapped
                // for each statement.
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    try
                    {
                        foreach (KeyValuePair<string, List<SQLiteParameter>> kvp in list)
                        {
                            command.CommandText = kvp.Key;
                            // Each statement carries only its own parameters.
                            command.Parameters.Clear();
                            if (kvp.Value != null) { command.Parameters.AddRange(kvp.Value.ToArray()); }
                            command.ExecuteNonQuery();
                        }
                        if (list != null && list.Count > 0)
                        {
                            tran.Commit();
                            return true;
                        }
                        else
                        {
                            tran.Rollback();
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        return false;
                    }
                    finally
                    {
                        // Disposed on every path, so the next batch gets a new transaction from
                        // Open.
                        tran.Dispose();
                    }
                }
            }
        }

    }
}
