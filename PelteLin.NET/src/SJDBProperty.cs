using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;

namespace PelteLin.NET
{
    /// <summary>
    /// The access to the SQL Server database: its connection string, the execution of
    /// statements and the SQL Server literals of booleans, doubles and timestamps that
    /// <code>SWDataField.getQueryString</code> writes.
    /// </summary>
    public class SJDBProperty
    {
        ///<summary>The connection string of System.Data.SqlClient</summary>
        private string connectionString;

        /// <summary>
        /// Constructor with the connection string of the AppSetting "db".
        /// </summary>
        public SJDBProperty() : this(ConfigurationManager.AppSettings["db"])
        {
        }

        /// <summary>
        /// Constructor with a connection string.
        /// </summary>
        /// <param name="theConnectionString">The connection string of System.Data.SqlClient.</param>
        public SJDBProperty(string theConnectionString)
        {
            connectionString = theConnectionString;
        }

        /// <summary>
        /// Opens a new connection to the database; the caller closes it.
        /// </summary>
        /// <returns>The open connection.</returns>
        public SqlConnection openConnection()
        {
            SqlConnection con = new SqlConnection(connectionString);
            con.Open();
            return con;
        }

        /// <summary>
        /// Executes a statement that gives no rows (INSERT, UPDATE, DELETE).
        /// </summary>
        /// <param name="sql">The statement.</param>
        /// <returns>The number of rows affected. A failure throws (<code>SqlException</code>).</returns>
        public int execQuery(string sql)
        {
            using (SqlConnection con = openConnection())
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The SQL Server literal of a boolean (bit): 1 or 0.
        /// </summary>
        public string getSQLBoolean(bool b)
        {
            return b ? "1" : "0";
        }

        /// <summary>
        /// The SQL Server literal of a double, with a decimal point whatever the culture.
        /// </summary>
        public string getSQLDouble(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The SQL Server literal of a timestamp in ISO 8601, which SQL Server reads the same
        /// under every language setting, i.e. '2026-12-13T15:00:00'.
        /// </summary>
        public string getSQLTimestamp(DateTime dt)
        {
            return "'" + dt.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }
    }
}
