// 替身：代替 SQL Server DMO 的 COM 互操作程序集 SQLDMO（此类机器上没有 COM）。
// 只含 DbHelper.ExecuteSqlFile 调用的成员；脚本经 System.Data.SqlClient 在所连服务器的指定数据库上执行。
using System.Data.SqlClient;

namespace SQLDMO
{
    public enum SQLDMO_EXEC_TYPE { SQLDMOExec_Default = 0 }

    public interface SQLServer2
    {
        Databases Databases { get; }
        void Connect(string serverName, string login, string password);
        void Close();
    }

    public interface Database
    {
        void ExecuteImmediate(string command, SQLDMO_EXEC_TYPE execType, int length);
    }

    public class SQLServer2Class : SQLServer2
    {
        private SqlConnectionStringBuilder _builder;

        public Databases Databases { get { return new Databases(_builder); } }

        /// <summary>
        /// The real DMO Connect opens a connection and fails at once on a bad server or login. This
        /// one only stores the settings, so such errors appear first in ExecuteImmediate.
        /// </summary>
        public void Connect(string serverName, string login, string password)
        {
            _builder = new SqlConnectionStringBuilder { DataSource = serverName, UserID = login, Password = password };
        }

        public void Close() { _builder = null; }
    }

    public class Databases
    {
        private readonly SqlConnectionStringBuilder _builder;

        public Databases(SqlConnectionStringBuilder builder) { _builder = builder; }

        public Database Item(string name, string owner)
        {
            return new DatabaseClass { ConnectionString = new SqlConnectionStringBuilder(_builder.ConnectionString) { InitialCatalog = name }.ConnectionString };
        }
    }

    public class DatabaseClass : Database
    {
        internal string ConnectionString { get; set; }

        public void ExecuteImmediate(string command, SQLDMO_EXEC_TYPE execType, int length)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(command.Substring(0, length), connection))
            {
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
