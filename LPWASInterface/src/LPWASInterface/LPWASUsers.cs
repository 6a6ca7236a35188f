/*
 * Keeps loaded users in memory and provides lookups, removals and a few database writes over them.
 * The DataSet constructor turns each row of the first table into an LPWASUser. AddNew fills a user
 * with defaults, marks it for insert and saves it, and adds it to the list only when saving
 * succeeds. The two Update methods write selected columns straight to tblUser.
 */
using System;
using System.Data;
using System.Configuration ;
using System.Data.SqlClient;
using System.Collections ;

namespace LPWASInterface
{
	public class LPWASUsers : System.Collections.CollectionBase
	{
		public LPWASUsers(DataSet ds)
		{			
			// An empty first table gives an empty collection.
			if (ds.Tables[0].Rows.Count>0)
			{				
				for (int i=0; i<ds.Tables[0].Rows.Count;i++)
				{
					LPWASUser lu=new LPWASUser(ds.Tables[0],i);
					Add(lu);
															
				}				
			}			
		}
		public void Add(LPWASUser obj)
		{
			List.Add(obj);
		}
		public int AddNew(LPWASUser obj, string loggedinuser)
		{
			return New(obj,loggedinuser);
		}
		public LPWASUser Get(int index)
		{
			return List[index] as LPWASUser;
		}
		/// <summary>
		/// Returns the first user whose LoggedIn is set, or null.
		/// </summary>
		public LPWASUser GetLoggedInUser()
		{
			for (int i=0; i<this.Count; i++)
			{
				if ( this.Get(i).LoggedIn)
				{
					return this.Get(i);
				}
			}
			return null;
		}
		public LPWASUser GetByID(int id)
		{
			for (int i=0; i<this.Count; i++)
			{
				if ( this.Get(i).IDUser == id)
				{
					return this.Get(i);
				}
			}
			return null;
		}
		public LPWASUser GetByUsername(string name)
		{
			for (int i=0; i<this.Count; i++)
			{
				// Compares case-insensitively by lowercasing both sides, whereas RemoveByUsername
				// compares exactly.
				if ( this.Get(i).Username.ToLower() == name.ToLower() )
				{
					return this.Get(i);
				}
			}
			return null;
		}
		public LPWASUser GetByAlias(string alias)
		{
			for (int i=0; i<this.Count; i++)
			{
				if ( this.Get(i).Alias.ToLower() == alias.ToLower() )
				{
					return this.Get(i);
				}
			}
			return null;
		}
		public void RemoveByID(int id)
		{
			for (int i=0; i<this.Count; i++)
			{
				if ( this.Get(i).IDUser == id)
				{
					this.RemoveAt(i);
				}
			}
		}
		public void RemoveByUsername(string name)
		{
			for (int i=0; i<this.Count; i++)
			{
				if ( this.Get(i).Username == name)
				{					
					this.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Writes these four columns whether or not the user is marked changed, and leaves its
		/// change tracking untouched. GridRowCount goes through the getter, so 0 is written as 20.
		/// </summary>
		public bool UpdateUserSettings(LPWASUser user)
		{
			string strSQL="";								
			
			strSQL="UPDATE tblUser SET GridRowCount = "+user.GridRowCount+", DateFormat = @DateFormat, DefaultProject = @DefaultProject, Language = @Language WHERE idUser="+user.IDUser;						
			
			string connStr = ConfigurationManager.AppSettings["db"]; 
			SqlConnection conn=new SqlConnection(connStr); 
			
			try{ 
			
				SqlCommand objCommand=new SqlCommand(strSQL,conn); 
				objCommand.Parameters.AddWithValue("@DateFormat", user.DateFormat ?? "");
				objCommand.Parameters.AddWithValue("@DefaultProject", user.DefaultProject ?? "");
				objCommand.Parameters.AddWithValue("@Language", user.Language ?? "");
				conn.Open(); 
				objCommand.ExecuteNonQuery(); 
				conn.Close(); 
			} 
			catch(Exception ex) 
			{ 
				LpWeb.LPWebFrontend.LogError("Error in USer.UpdateUserSettings: ",ex);
				return false;
			} 
			finally
			{
				conn.Close(); 
			}
			return true;
		}
		/// <summary>
		/// Requires a user with the same IDUser in this collection. The cached copy receives the
		/// new values through its tracked setters, so it remains marked changed after this direct
		/// UPDATE.
		/// </summary>
		public bool UpdateUserDisplayFields(string acts, string reqs, LPWASUser user)
		{
			LPWASUser luser=GetByID(user.IDUser);

			luser.DisplayFieldsWASActivation=acts;
			luser.DisplayFieldsWASRequest=reqs;

			string strSQL="";								

			strSQL="UPDATE tblUser set DisplayFieldsWASActivation=@DisplayFieldsWASActivation, ";
			strSQL+="DisplayFieldsWASRequest=@DisplayFieldsWASRequest where idUser="+luser.IDUser;
			
			string connStr = ConfigurationManager.AppSettings["db"]; 
			SqlConnection conn=new SqlConnection(connStr); 
			try{ 
			
				SqlCommand objCommand=new SqlCommand(strSQL,conn); 
				objCommand.Parameters.AddWithValue("@DisplayFieldsWASActivation", luser.DisplayFieldsWASActivation ?? "");
				objCommand.Parameters.AddWithValue("@DisplayFieldsWASRequest", luser.DisplayFieldsWASRequest ?? "");
				conn.Open(); 
				objCommand.ExecuteNonQuery(); 
				conn.Close(); 
			} 
			catch(Exception ) 
			{ 
				return false;
			} 
			finally
			{
				conn.Close(); 
			}
			return true;			
		}
		private int New(LPWASUser user, string loggedinuser)
		{
			// -1 sends Save down the insert path. The assignments below go through tracked
			// setters, which sets the changed flag that Save needs. The MME app setting chooses
			// which display field lists are stored.
			user.IDUser=-1;
			user.ChangePassword=true;			
			user.GridFontSize="10pt";
			user.GridRowCount=50;
			user.DateFormat="DD/MM/YYYY";
			user.ReportGenTimeout=15;
			
			if (PelteLin.NET.SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
				user.DisplayFieldsWASActivation="39;35;37;36;85;70;89";
			else
			user.DisplayFieldsWASActivation="39;35;37;36;46;85;70;89";

			if (PelteLin.NET.SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
				user.DisplayFieldsWASRequest="100;38;45;47;85;68;69;39";
			else
				user.DisplayFieldsWASRequest="100;38;45;47;97;46;85;68;69;39";

			// Returns the id read back after the insert, or -1 if saving failed, in which case the
			// user is not added.
			if (user.Save(loggedinuser))
			{
				this.List.Add(user);
				return user.IDUser;
			}
			return -1;
		}
	}
}
