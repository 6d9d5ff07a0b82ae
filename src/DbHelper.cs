/*
 * Wraps SQL Server access: connection testing, full-database backup, reading parts of a connection
 * string, one-shot command execution, and running script files split into batches. The template
 * methods all go through BuildCommand, which creates an unopened connection and command from the
 * given factory; each caller then opens the connection and disposes it, except ExecuteReader,
 * which hands closing to the returned reader. Script files run in a transaction the method owns,
 * in one supplied by BeginTransaction, or through the SQLDMO COM component as a single text.
 * Several methods rethrow failures as a new Exception carrying only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;

namespace EVMETOR.UpgradeTool
{
    public class DbHelper
    {

        #region 基本

        /// <summary>
        /// Format for the backup statement: {0} is the database name inside brackets and {1} the
        /// target file inside a quoted literal, which is why BackupDatabase escapes ] and ' before
        /// filling them in.
        /// </summary>
        private const string Backup_DDL = "BACKUP DATABASE [{0}] TO DISK ='{1}'";

        /// <summary>
        /// Appends the .bak extension to the name that BackupDatabase composes from the database
        /// name and the current time.
        /// </summary>
        private const string BackupFile = "{0}.bak";

        /// <summary>
        /// Always the SQL Server provider; callers pass it to the template methods below so that
        /// they create SqlConnection and SqlCommand objects.
        /// </summary>
        public static DbProviderFactory DbFactory
        {
            get { return SqlClientFactory.Instance; }
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        /// <param name="connectString"></param>
        /// <returns></returns>
        public static bool TestConnect(string connectString)
        {
            // Returns true only when Open leaves the connection in the Open state; a failure to
            // connect is rethrown to the caller instead of being reported as false.
            bool success;
            try
            {
                SqlConnection conn = new SqlConnection(connectString);
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    // The probe connection is closed at once and is not kept for later use.
                    conn.Close();
                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// 数据库备份
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string BackupDatabase(string connectionString)
        {
            // Returns the file name that was passed to BACKUP; that file is written by the SQL
            // Server service on its own machine, not by this process.
            string fileName;
            try
            {
                string databaseName = GetDatabaseName(connectionString);
                // The name is the database name, an underscore, then year, month, day, hour,
                // minute and second run together with no separators or zero padding, before .bak
                // is added.
                fileName = string.Format(BackupFile, string.Format("{0}_{1}{2}{3}{4}{5}{6}", databaseName, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second));
                // Doubling ] keeps the name inside its brackets and doubling ' keeps the file name
                // inside its string literal, so neither can end the identifier or the literal
                // early.
                string sql = string.Format(Backup_DDL, databaseName.Replace("]", "]]"), fileName.Replace("'", "''"));

                // The statement runs synchronously on a new connection opened from the same
                // connection string.
                DbHelper.ExecuteNoQuery(DbHelper.DbFactory, connectionString, sql);
            }
            catch (System.Exception ex)
            {
                // Only the message survives; the original exception type and stack trace are not
                // kept.
                throw new System.Exception(ex.Message);
            }
            return fileName;
        }

        /// <summary>
        /// 从链接字符串获取数据库名
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetDatabaseName(string connectionString)
        {
            // SqlConnectionStringBuilder parses the whole string, so a malformed connection string
            // throws here; a string without an Initial Catalog or Database key gives an empty
            // name.
            SqlConnectionStringBuilder strBuilder = new SqlConnectionStringBuilder(connectionString);
            string databaseName = strBuilder.InitialCatalog;
            return databaseName;
        }

        /// <summary>
        /// 从链接字符串获取服务器名
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetServerName(string connectionString)
        {
            // Same parsing as GetDatabaseName, returning the Data Source or Server value.
            SqlConnectionStringBuilder strBuilder = new SqlConnectionStringBuilder(connectionString);
            string serverName = strBuilder.DataSource;
            return serverName;
        }

        /// <summary>
        /// 从链接字符串获帐户
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetUserID(string connectionString)
        {
            // Returns the User ID value; a string that names no user gives an empty result.
            SqlConnectionStringBuilder strBuilder = new SqlConnectionStringBuilder(connectionString);
            string userID = strBuilder.UserID;
            return userID;
        }

        /// <summary>
        /// 从链接字符串获密码
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetPwd(string connectionString)
        {
            // Returns the Password value as it appears in the connection string passed in.
            SqlConnectionStringBuilder strBuilder = new SqlConnectionStringBuilder(connectionString);
            string pwd = strBuilder.Password;
            return pwd;
        }

        #endregion

        #region 模板方式执行sql

        /// <summary>
        /// 直接执行DML语句。无返回。
        /// </summary>
        /// <param name="dbProviderFactory">DbProviderFactory实例</param>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="sql">待执行的sql语句</param>
        public static void ExecuteNoQuery(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            // Runs sql once and discards the affected-row count; the using block disposes the
            // connection whether execution succeeds or throws.
            DbConnection connection;
            DbCommand cmd;
            BuildCommand(dbProviderFactory, connectionString, sql, out connection, out cmd);
            using (connection)
            {
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 构建command对象
        /// </summary>
        /// <param name="dbProviderFactory">DbProviderFactory实例</param>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="sql">待执行的sql语句</param>
        /// <param name="connection">输出：Connection</param>
        /// <param name="command">输出：command对象</param>
        public static void BuildCommand(DbProviderFactory dbProviderFactory, string connectionString, string sql, out DbConnection connection, out DbCommand command)
        {
            // Only creates and wires the objects; the connection is left closed, and the caller
            // must open it and dispose of it.
            connection = dbProviderFactory.CreateConnection();
            connection.ConnectionString = connectionString;

            command = dbProviderFactory.CreateCommand();
            command.Connection = connection;
            command.CommandText = sql;
        }

        /// <summary>
        /// 执行Scalar。运行结果返回object
        /// </summary>
        /// <param name="dbProviderFactory">DbProviderFactory实例</param>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="sql">待执行的sql语句</param>
        /// <returns></returns>
        public static object ExecuteScalar(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            // Returns the first column of the first row, or null when the query yields no rows;
            // the connection is disposed before the value is returned.
            DbConnection connection;
            DbCommand cmd;
            BuildCommand(dbProviderFactory, connectionString, sql, out connection, out cmd);
            object result;
            using (connection)
            {
                connection.Open();
                result = cmd.ExecuteScalar();
            }
            return result;
        }

        public static DbDataReader ExecuteReader(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            // The reader is opened with CloseConnection, so the caller must close or dispose the
            // returned reader to release the connection; this method keeps no other reference to
            // it.
            DbDataReader reader;
            DbConnection conn = null;
            try
            {
                DbCommand cmd;
                BuildCommand(dbProviderFactory, connectionString, sql, out conn, out cmd);
                conn.Open();
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught here; the connection is closed before the message is
                // rethrown in a plain Exception.
                if (conn != null) conn.Close();
                throw new Exception(ex.Message);
            }
            return reader;
        }

        public static int ExecuteScalarInt(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            object objectValue = ExecuteScalar(dbProviderFactory, connectionString, sql);
            // Falls back to 0 when the query yields no row, yields DBNull (whose text is empty),
            // or yields text that is not an integer; for example, a scalar of 12.5 gives 0, not
            // 12.
            int result = 0;
            if (objectValue != null)
            {
                int.TryParse(objectValue.ToString(), out result);
            }
            return result;
        }

        public static decimal ExecuteScalarDecimal(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            object objectValue = ExecuteScalar(dbProviderFactory, connectionString, sql);
            // Same fallback to 0 as ExecuteScalarInt, but fractional values survive: a scalar of
            // 12.5 gives 12.5m, because both ToString and TryParse use the current culture.
            decimal result = new decimal(0);
            if (objectValue != null)
            {
                decimal.TryParse(objectValue.ToString(), out result);
            }
            return result;
        }

        public static string ExecuteScalarString(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            object objectValue = ExecuteScalar(dbProviderFactory, connectionString, sql);
            // No row gives null, while a DBNull value gives an empty string from its ToString, so
            // the two cases stay distinguishable.
            if (objectValue == null)
                return null;
            return objectValue.ToString();
        }

        public static bool Exists(DbProviderFactory dbProviderFactory, string connectionString, string sql)
        {
            object obj = ExecuteScalar(dbProviderFactory, connectionString, sql);
            int cmdresult;
            // Null and DBNull both count as 0, so no row and a NULL result both mean false.
            if ((object.Equals(obj, null)) || (object.Equals(obj, DBNull.Value)))
            {
                cmdresult = 0;
            }
            else
            {
                // Any other value must parse as an int or int.Parse throws; any nonzero result,
                // such as a COUNT of 3, means true.
                cmdresult = int.Parse(obj.ToString());
            }
            if (cmdresult == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region 自定义的数据库操作方法
        /// <summary>
        /// 在指定数据库中执行sql
        /// </summary>
        /// <param name="connStr">服务器连接串</param>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="Sql">sql语句</param>
        /// <returns></returns>
        public static int ExecuteSql(string connStr, string DatabaseName, string Sql)
        {
            SqlConnection connection = new SqlConnection(connStr);
            SqlCommand cmd = new SqlCommand(Sql, connection);
            try
            {
                connection.Open();
                // Switching after Open means connStr need not name the target database; the
                // statement then runs in DatabaseName.
                connection.ChangeDatabase(DatabaseName);
                // The result is the affected-row count from ExecuteNonQuery, which is -1 for
                // statements other than INSERT, UPDATE and DELETE.
                int res = cmd.ExecuteNonQuery();
                return res;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                // The connection is closed on both success and failure.
                connection.Close();
            }
        }


        public static void ExecuteSqlFile(string connStr, string sqlFilePath)
        {
            // The whole file runs in one transaction owned by this method: all batches commit
            // together, or on a failure everything already run is rolled back.
            SqlConnection connection = null;
            SqlTransaction tran = null;
            StreamReader f = null;

            try
            {
                connection = new SqlConnection(connStr);
                connection.Open();
                tran = connection.BeginTransaction();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                cmd.CommandType = CommandType.Text;
                cmd.Transaction = tran;

                f = new StreamReader(sqlFilePath, System.Text.Encoding.Default);
                StringBuilder sb = new StringBuilder();
                string str;
                while ((str = f.ReadLine()) != null)
                {
                    // Only a line that is exactly "go" in any case, with surrounding spaces ignored,
                    // ends the batch once text has accumulated; that separator line itself is
                    // never sent.
                    if (str.Trim().ToLower().Equals("go"))
                    {
                        // A buffer holding only blank lines is discarded rather than sent, for
                        // example when two GO lines are separated by an empty line.
                        if (!string.IsNullOrEmpty(sb.ToString().Trim()))
                        {
                            cmd.CommandText = sb.ToString();
                            cmd.ExecuteNonQuery();
                        }

                        // The buffer is cleared at every separator, whether it was sent or not, so
                        // text never carries over into the next batch.
                        sb.Remove(0, sb.Length);
                    }
                    else
                    {
                        // Every non-separator line is kept, blank ones included, and ended with
                        // \n, so a batch reaches the server with its line breaks normalized.
                        sb.Append(str + "\n");
                    }
                }
                // Text after the last separator, or a whole file with no separator, is sent here
                // as one final batch.
                if (sb.Length > 0)
                {
                    cmd.CommandText = sb.ToString();
                    cmd.ExecuteNonQuery();
                }

                // Commit happens only after every batch has executed; the reader is closed first
                // and is closed again in finally.
                f.Close();
                tran.Commit();
            }
            catch (Exception ex)
            {
                // tran is still null when opening the connection or starting the transaction
                // failed, so there is nothing to roll back.
                if (tran != null)
                {
                    tran.Rollback();
                }
                throw new Exception(ex.Message);
            }
            finally
            {
                if (f != null)
                {
                    f.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// 文件执行 【使用指定连接,必须是SqlTransaction事务连接】
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="sqlFilePath"></param>
        /// <param name="cmdTimeOut"></param>
        public static void ExecuteSqlFile(System.Data.SqlClient.SqlTransaction trans, string sqlFilePath, int cmdTimeOut = 180)
        {
            // Declared outside the try so that the error message can show the batch being
            // executed; it stays empty if the failure happens before the first batch.
            string curSql = "";
            try
            {
                // Runs every batch on the caller's transaction and never commits or rolls back, so
                // the caller decides the outcome and several files can share one transaction.
                SqlConnection connection = trans.Connection;
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                cmd.CommandType = CommandType.Text;
                cmd.Transaction = trans;
                // The timeout is in seconds and applies to each batch separately, 180 unless the
                // caller passes another value.
                cmd.CommandTimeout = cmdTimeOut;
                using (StreamReader f = new StreamReader(sqlFilePath, System.Text.Encoding.Default))
                {
                    List<string> ls = new List<string>();
                    string str;
                    while ((str = f.ReadLine()) != null)
                    {
                        // Same case-insensitive GO separator as the other overload, but the batch
                        // is collected as a list of lines.
                        if (str.Trim().ToLower().Equals("go"))
                        {
                            if (ls.Count > 0)
                            {
                                // Lines are joined with \n, so line breaks are normalized and
                                // blank lines have already been left out.
                                curSql = string.Join("\n", ls.ToArray());

                                cmd.CommandText = curSql;
                                cmd.ExecuteNonQuery();

                                ls.Clear();
                            }
                        }
                        else
                        {
                            // Unlike the other overload, blank and whitespace-only lines are
                            // dropped, so a batch is sent only when it holds at least one
                            // non-blank line.
                            if (string.IsNullOrEmpty(str.Trim()))
                            {
                                continue;
                            }
                            ls.Add(str);
                        }
                    }
                    if (ls.Count > 0)
                    {
                        curSql = string.Join("\n", ls.ToArray());

                        cmd.CommandText = curSql;
                        cmd.ExecuteNonQuery();

                        ls.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // Long batches are cut for the message: a 350-character batch shows its first 200
                // characters followed by " ...", while one of 200 or fewer characters appears
                // whole.
                string realCurSql = curSql.Length > 200 ? curSql.Substring(0, 200) + " ..." : curSql;
                // The message names the script file and the batch text; the original exception is
                // not attached as an inner exception.
                throw new Exception(string.Format("数据库升级异常！\n脚本文件:{0} \nSQL语句:{1} \n错误信息:{2}", sqlFilePath, realCurSql, ex.Message));
            }
        }
        /// <summary>
        /// 创建事务连接
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static System.Data.SqlClient.SqlTransaction BeginTransaction(string connStr)
        {
            // The connection stays open for the life of the transaction; the caller must commit or
            // roll back and then close the connection itself.
            SqlConnection sc = new SqlConnection(connStr);
            sc.Open();

            return sc.BeginTransaction();
        }
        #endregion

        #region  SQLDMO组件实现方法（可指定sa验证）由调用程序提前安装sqldmo组件

        /// <summary>
        /// 直接执行脚本文件
        /// </summary>
        /// <param name="servername">服务器名</param>
        /// <param name="dbname">数据库名</param>
        /// <param name="uid">帐户</param>
        /// <param name="pwd">密码</param>
        /// <param name="sqlFilePath">脚本文件</param>
        public static void ExecuteSqlFile(string servername, string dbname, string uid, string pwd, string sqlFilePath)
        {
            // Unlike the other overloads, the file is not split on GO; its whole text goes to
            // ExecuteImmediate in one call, with its length passed alongside, and no transaction
            // is managed here.
            SQLDMO.SQLServer2 sqlserver = null;
            StreamReader reader = null;
            try
            {
                sqlserver = new SQLDMO.SQLServer2Class();
                // Signs in with the given account and password instead of a connection string, so
                // this path uses SQL Server authentication.
                sqlserver.Connect(servername, uid, pwd);

                SQLDMO.Databases allDatabases = sqlserver.Databases;
                SQLDMO.Database database = allDatabases.Item(dbname, uid);

                reader = new StreamReader(sqlFilePath, System.Text.Encoding.Default);
                string strSql = reader.ReadToEnd();

                database.ExecuteImmediate(strSql, SQLDMO.SQLDMO_EXEC_TYPE.SQLDMOExec_Default, strSql.Length);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // The reader and the server connection are closed whether execution succeeded or
                // failed.
                if (reader != null)
                {
                    reader.Close();
                }
                if (sqlserver != null)
                {
                    sqlserver.Close();
                }
            }
        }

        #endregion
    }
}
