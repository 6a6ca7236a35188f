using System;
using System.Data.SqlClient;

using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// A manual activation. sKey1 and sKey3 are the missing parts of the ticket key
	/// sKey1 + "TICKET_KEY_PART" + sKey3 that the service and its clients share.
	/// </summary>
	public class ManualActivation
	{
		public static string sKey1 = "", sKey3 = "";

		/// <summary>the project's ID</summary>
		public string Project = "";
		public string ModuleId = "";
		/// <summary>the entry key</summary>
		public string Key = "";
		/// <summary>SWConst.myKeyType</summary>
		public int KeyType = SWConst.myKeyType.AKey;
		public int CheckLicenceDays = 0;
		public string ExternalGroup = "";
		public string ExternalId = "";
		public bool IsLocked = false;
		public string Notice = "";
		private int iMaxTries = 0;
		private bool bMaxTries = false;

		/// <summary>
		/// unset, the activation takes the project's default (tblWASActivation.MaxTries NULL)
		/// </summary>
		public int MaxTries
		{
			get{return iMaxTries;}
			set{iMaxTries = value; bMaxTries = true;}
		}

		/// <summary>
		/// stores the activation with Tries 0, created now by the user
		/// </summary>
		/// <returns>the new idWASActivation; -2 when the project's module has this entry key already, -1 on error</returns>
		public int InsertIntoDB(string createdByAlias)
		{
			try
			{
				using(SqlConnection con = new SJDBProperty().openConnection())
				using(SqlCommand cmd = new SqlCommand("SELECT count(*) FROM tblWASActivation WHERE Projectname = @p AND ModuleID = @m AND Entrykey = @k", con))
				{
					cmd.Parameters.AddWithValue("@p", Project ?? "");
					cmd.Parameters.AddWithValue("@m", ModuleId ?? "");
					cmd.Parameters.AddWithValue("@k", Key ?? "");
					if(Convert.ToInt32(cmd.ExecuteScalar()) > 0)
						return -2;
					cmd.CommandText = "INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, MaxTries, CheckLicenceDays, ExternalGroup, ExternalID, Notice, Tries, Created, CreatedBy) " +
						"VALUES (@p, @m, @t, @k, @l, @max, @c, @g, @e, @n, 0, getdate(), @by); SELECT SCOPE_IDENTITY()";
					cmd.Parameters.AddWithValue("@t", KeyType);
					cmd.Parameters.AddWithValue("@l", IsLocked);
					cmd.Parameters.AddWithValue("@max", bMaxTries ? (object)iMaxTries : DBNull.Value);
					cmd.Parameters.AddWithValue("@c", CheckLicenceDays);
					cmd.Parameters.AddWithValue("@g", ExternalGroup ?? "");
					cmd.Parameters.AddWithValue("@e", ExternalId ?? "");
					cmd.Parameters.AddWithValue("@n", Notice ?? "");
					cmd.Parameters.AddWithValue("@by", createdByAlias ?? "");
					return Convert.ToInt32(cmd.ExecuteScalar());
				}
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("ManualActivation.InsertIntoDB failed: ", ex);
				return -1;
			}
		}
	}
}
