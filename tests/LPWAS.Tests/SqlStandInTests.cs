// The SQL Server stand-in (stubs/SqlServer) and db/schema.sql, through Mono's SqlClient as the
// site uses them; lpwas.sh test starts MariaDB and the stand-in first.
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace LPWAS.Tests
{
    public class SqlStandInTests
    {
        const string Db = "Data Source=127.0.0.1,1433;Initial Catalog=lpwas;User ID=lpwas;Password=lpwas";

        static SqlConnection Open()
        {
            var c = new SqlConnection(Db);
            c.Open();
            return c;
        }

        static SqlCommand Cmd(SqlConnection c, string sql, params object[] nameValue)
        {
            var cmd = new SqlCommand(sql, c);
            for (int i = 0; i < nameValue.Length; i += 2)
                cmd.Parameters.AddWithValue((string)nameValue[i], nameValue[i + 1]);
            return cmd;
        }

        [Fact]
        public void InsertSelectUpdateWithParameters()
        {
            // over 4000 characters, so it travels as nvarchar(max) both ways; T-SQL keeps backslashes
            string notice = new string('n', 5000) + "\\n 'q'";
            var created = new DateTime(2024, 5, 6, 7, 8, 9, 500);
            using (SqlConnection c = Open())
            {
                int id = Convert.ToInt32(Cmd(c, "INSERT INTO tblWASActivation (Projectname, Keytype, IsLocked, Notice, Created) "
                    + "VALUES (@p, 2, 1, @n, @d); SELECT SCOPE_IDENTITY()", "@p", "StandIn", "@n", notice, "@d", created).ExecuteScalar());
                try
                {
                    using (SqlDataReader r = Cmd(c, "SELECT A.idWASActivation, A.PROJECTNAME, A.IsLocked, A.Created, A.Notice, A.MaxTries "
                        + "FROM tblWASActivation A WHERE A.idWASActivation = @id", "@id", id.ToString()).ExecuteReader())
                    {
                        Assert.True(r.Read());
                        Assert.Equal(id, r.GetInt32(0));
                        Assert.Equal("PROJECTNAME", r.GetName(1));
                        Assert.Equal("StandIn", r.GetString(1));
                        Assert.True(r.GetBoolean(2));
                        Assert.Equal(created, r.GetDateTime(3));
                        Assert.Equal(notice, r.GetString(4));
                        Assert.True(r.IsDBNull(5));
                    }
                    Assert.Equal(1, Cmd(c, "UPDATE tblWASActivation set IsLocked=0, MaxTries=@m WHERE idWASActivation=@id",
                        "@m", 3, "@id", id).ExecuteNonQuery());
                    Assert.Equal(3, Cmd(c, "SELECT MaxTries FROM tblWASActivation WHERE IsLocked=0 AND idWASActivation=" + id).ExecuteScalar());
                }
                finally
                {
                    Cmd(c, "DELETE FROM tblWASActivation WHERE idWASActivation=" + id).ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void TransactionRolledBackOrCommitted()
        {
            string key = "tx-" + Guid.NewGuid();
            using (SqlConnection c = Open())
            {
                foreach (bool commit in new[] { false, true })
                {
                    SqlTransaction tx = c.BeginTransaction();
                    SqlCommand ins = Cmd(c, "INSERT INTO tblAnswer (idxWASRequest, SentKey) VALUES (0, @k)", "@k", key);
                    ins.Transaction = tx;
                    Assert.Equal(1, ins.ExecuteNonQuery());
                    if (commit) tx.Commit(); else tx.Rollback();
                    Assert.Equal(commit ? 1 : 0, Cmd(c, "SELECT count(*) FROM tblAnswer WHERE SentKey=@k", "@k", key).ExecuteScalar());
                }
                Assert.Equal(1, Cmd(c, "DELETE FROM tblAnswer WHERE SentKey=@k", "@k", key).ExecuteNonQuery());
            }
        }

        [Fact]
        public void TsqlIdiomsAreTranslated()
        {
            using (SqlConnection c = Open())
            using (SqlDataReader r = Cmd(c, "SELECT CONVERT(varchar, @d, 120) AS Stamp, IsNull(@none, '*'), getdate(), [Username] "
                + "FROM tblUser WHERE Username='supervisor'", "@d", new DateTime(2024, 5, 6, 7, 8, 9), "@none", DBNull.Value).ExecuteReader())
            {
                Assert.True(r.Read());
                Assert.Equal("2024-05-06 07:08:09", r.GetString(0));
                Assert.Equal("*", r.GetString(1));
                Assert.InRange(r.GetDateTime(2), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.Equal("supervisor", r.GetString(3));
            }
        }

        [Fact]
        public void ErrorsArriveAsSqlException()
        {
            using (SqlConnection c = Open())
            {
                SqlException e = Assert.Throws<SqlException>(() => Cmd(c, "SELECT nosuch FROM tblUser WHERE idUser=@id", "@id", 1).ExecuteReader());
                Assert.Contains("nosuch", e.Message);
                Assert.Equal(1, Cmd(c, "SELECT 1").ExecuteScalar());
            }
            Assert.Throws<SqlException>(() => new SqlConnection(Db.Replace("Password=lpwas", "Password=wrong")).Open());
        }

        [Fact]
        public void ActivationColumnsComeInTheOrderTheCodeReads()
        {
            using (SqlConnection c = Open())
            {
                // LPWASEditRequest reads A.* in order and needs Projectname and Keytype before MaxTries
                var act = new DataTable();
                new SqlDataAdapter("SELECT A.* FROM tblWASActivation A WHERE 1=0", c).Fill(act);
                Assert.True(act.Columns["Keytype"].Ordinal < act.Columns["MaxTries"].Ordinal);
                Assert.True(act.Columns["Projectname"].Ordinal < act.Columns["MaxTries"].Ordinal);
            }
        }
    }
}
