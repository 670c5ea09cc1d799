// Stand-in for Microsoft.SqlServer.Management.Common from the package
// Microsoft.SqlServer.SqlManagementObjects, whose Connect cannot work under Mono. It holds only what
// the window uses, and connects through the framework's own System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class SqlConnectionInfo
    {
    }

    public class ServerConnection
    {
        private SqlConnection connection;

        public string ServerInstance { get; set; } = "(local)";
        public bool LoginSecure { get; set; } = true;
        public string Login { get; set; } = "";
        public string Password { get; set; } = "";
        // Seconds.
        public int ConnectTimeout { get; set; } = 15;

        public bool IsOpen
        {
            get { return connection != null && connection.State == ConnectionState.Open; }
        }

        public void Connect()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = ServerInstance;
            builder.IntegratedSecurity = LoginSecure;
            if (!LoginSecure)
            {
                builder.UserID = Login;
                builder.Password = Password;
            }
            builder.ConnectTimeout = ConnectTimeout;
            // Every Connect logs in anew, as the settings may have changed.
            builder.Pooling = false;
            SqlConnection newConnection = new SqlConnection(builder.ConnectionString);
            newConnection.Open();
            connection = newConnection;
        }

        public void Disconnect()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }
    }
}
