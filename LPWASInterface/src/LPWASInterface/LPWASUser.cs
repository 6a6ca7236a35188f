/*
 * Holds one user and writes it back to tblUser. The DataTable constructor fills the fields by
 * matching lowercased column captions, and the user starts unchanged. Each tracked setter that
 * receives a different value sets the changed flag and records a key in alChangedFields. Save
 * reads that state: with IDUser -1 it inserts every column and then reads the new id back by
 * username. Otherwise it builds an UPDATE covering only the recorded keys. Some getters replace
 * empty values with defaults and store them without marking a change.
 */
using LpWeb;
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections;


namespace LPWASInterface
{
	public class LPWASUser
	{
		#region privateFields
		private string username;
		private string lastname;
		private string firstname;
		private string alias;
		private string email;
		private string language;
		private string lastlogin;
		private string dateformat;
		private string displayfieldswasrequest;
		private string displayfieldswasactivation;
		private string gridfontsize;
		private string defaultproject;
		private int gridrowcount;
		private int reportgentimeout;
		private int iduser;

		private bool loggedin;
		private bool isadmininstrator;
		private bool changepassword;
		private bool tools;
		private bool viewandmodify;
		private bool active;
		private bool createKeys;
		private bool reports;
		
		/// <summary>
		/// changed gates Save. alChangedFields holds the lowercase keys that Save's switch maps to
		/// columns, each key at most once.
		/// </summary>
		private bool changed;
		private ArrayList alChangedFields;		

		#endregion 
		#region constructors
		public LPWASUser()
		{
			username="";
			lastname="";
			firstname="";
			alias="";
			email="";
			language="";
			dateformat="";
			displayfieldswasrequest="";
			displayfieldswasactivation="";
			gridfontsize="";
			defaultproject="";
			gridrowcount=0;
			iduser=0;
			reportgentimeout=0;
			loggedin=false;
			isadmininstrator=false;
			tools=false;
			viewandmodify=false;
			active=false;
			changepassword=false;
			createKeys = false;
			changed=false;
			alChangedFields = new ArrayList();
		}
		/// <summary>
		/// Reads one row. Columns whose caption matches no case are ignored. Fields without a
		/// matching column keep their type default, which is null for strings, so the defaulting
		/// getters and SqlParam's null handling matter here.
		/// </summary>
		public LPWASUser(DataTable dt, int row)
		{
			LoggedIn=false;
			alChangedFields = new ArrayList();
			for (int i=0; i<dt.Columns.Count; i++)
			{				                                            
				switch(dt.Columns[i].Caption.ToLower())
				{
					case "username":this.username=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "lastname":this.lastname=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "firstname":this.firstname=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "alias":this.alias=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "email":this.email=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "language":this.language=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "lastlogin":this.lastlogin=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "dateformat":this.dateformat=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "displayfieldswasrequest":this.displayfieldswasrequest=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "displayfieldswasactivation":this.displayfieldswasactivation=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					case "gridfontsize":this.gridfontsize=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
					// Number columns are parsed in base 10. An empty or non-numeric value, such as
					// a DBNull read as "", throws and falls back to 0. The GridRowCount and
					// ReportGenTimeout getters later turn that 0 into 20 and 2.
					case "iduser":
						try{
							this.IDUser=Convert.ToInt32(dt.Rows[row].ItemArray.GetValue(i).ToString(),10);
						}
						catch(Exception){this.IDUser=0;}											
						break;
					case "gridrowcount":
						try{
							this.gridrowcount=Convert.ToInt32(dt.Rows[row].ItemArray.GetValue(i).ToString(),10);
						}
						catch(Exception){this.gridrowcount=0;}											
						break;
					case "reportgentimeout":
						try{
							this.reportgentimeout=Convert.ToInt32(dt.Rows[row].ItemArray.GetValue(i).ToString(),10);
						}
						catch(Exception){this.reportgentimeout=0;}											
						break;
					// Flags are the SWUtil.isStrYes result for the cell text.
					case "isadministrator":	this.isadmininstrator=PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;	
					case "tools":	this.tools=PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;
					case "createkeys": createKeys = PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString() ); break; 
					case "reports": reports =	PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;
					case "viewandmodify":	this.viewandmodify=PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;
					case "isactive":	this.active=PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;
					case "changepassword":	this.changepassword=PelteLin.NET.SWUtil.isStrYes(dt.Rows[row].ItemArray.GetValue(i).ToString());break;
					case "defaultproject":	this.defaultproject=dt.Rows[row].ItemArray.GetValue(i).ToString();break;
						
				}
			}				
			// The fields above are assigned directly, bypassing the tracked setters, so a freshly
			// loaded user has nothing for Save to write.
			changed=false;
		}		
		#endregion
		#region properties
		public string Username
		{
			get{return username;} 
			set
			{
				// The comparison and the stored value both use the ValidateString form of the
				// input. Assigning a value that validates to the current one therefore records no
				// change.
				if (username!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("username"); 
				}
				username= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Lastname
		{
			get{return lastname;} 
			set
			{
				if (lastname!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("lastname"); 
				}
				lastname= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Firstname
		{
			get{return firstname;} 
			set
			{
				if (firstname!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("firstname"); 
				}
				firstname= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Alias
		{
			get{return alias;} 
			set
			{
				if (alias!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("alias"); 
				}
				alias= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Email
		{
			get{return email;} 
			set
			{
				if (email!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("email"); 
				}
				email= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Language
		{
			get{return language;} 
			set
			{
				if (language!= LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("language"); 
				}
				language= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string Lastlogin
		{
			get{return lastlogin;} 
			set
			{
				if (lastlogin!=LpWeb.LPWebFrontend.ValidateString(value))
				{
					changed=true;
					AddToChangedFields("lastlogin"); 
				}
				lastlogin= LpWeb.LPWebFrontend.ValidateString(value);
			}
		}
		public string DateFormat
		{
			get
			{
				// A null or empty format is replaced with DD/MM/YYYY and stored without marking a
				// change, so Save writes this default.
				if (dateformat==null || dateformat == "")
					dateformat="DD/MM/YYYY";
				return dateformat;
			} 
			set
			{
				// Unlike the name setters, this setter and the following string setters compare
				// and store the raw value.
				if (dateformat!=value)
				{
					changed=true;
					AddToChangedFields("dateformat"); 
				}
				dateformat = value;
			}
		}
		public string DisplayFieldsWASRequest
		{
			get{return displayfieldswasrequest;} 
			set
			{
				if (displayfieldswasrequest!=value)
				{
					changed=true;
					AddToChangedFields("displayfieldswasrequest"); 
				}
				displayfieldswasrequest= value;
			}
		}
		public string DisplayFieldsWASActivation
		{
			get{return displayfieldswasactivation;} 
			set
			{
				if (displayfieldswasactivation!=value)
				{
					changed=true;
					AddToChangedFields("displayfieldswasactivation"); 
				}
				displayfieldswasactivation= value;
			}
		}
		public string GridFontSize
		{
			get
			{
				if (gridfontsize==null || gridfontsize=="")
				{
					gridfontsize="8pt";
				}
				return gridfontsize;
			} 
			set
			{
				if (gridfontsize!=value)
				{
					changed=true;
					AddToChangedFields("gridfontsize"); 
				}
				gridfontsize= value;
			}
		}
		public string DefaultProject
		{
			get{return defaultproject;} 
			set
			{
				if (defaultproject!=value)
				{
					changed=true;
					AddToChangedFields("defaultproject"); 
				}
				defaultproject = value;
			}
		}
		/// <summary>
		/// This setter is not tracked, so assigning IDUser never marks a change. Save reads -1 as
		/// insert.
		/// </summary>
		public int IDUser
		{
			get{return iduser;} 
			set
			{
				iduser = value;
			}
		}
		public int GridRowCount
		{
			get
			{
				// A count of 0 or less reads as 20 and is stored back. For example, setting
				// GridRowCount to 0 marks a change, and Save then writes 20.
				if (gridrowcount<=0)
				{
					gridrowcount=20;
				}
				return gridrowcount;
			} 
			set
			{
				if (gridrowcount!=value)
				{
					changed=true;
					AddToChangedFields("gridrowcount"); 
				}
				gridrowcount = value;
			}
		}
		public int ReportGenTimeout
		{
			get
			{
				// Likewise, a timeout of 0 or less reads as 2 and is stored back.
				if (reportgentimeout<=0)
				{
					reportgentimeout=2;
				}
				return reportgentimeout;
			} 
			set
			{
				if (reportgentimeout!=value)
				{
					changed=true;
					AddToChangedFields("reportgentimeout"); 
				}
				reportgentimeout = value;
			}
		}
		/// <summary>
		/// Session state only; it is neither tracked nor saved.
		/// </summary>
		public bool LoggedIn
		{
			get{return loggedin;} 
			set{loggedin=value;}
		}
		public bool IsAdmininstrator
		{
			get{return isadmininstrator;} 
			set
			{
				if (isadmininstrator!=value)
				{
					changed=true;
					// The key is spelled differently from the field and must match Save's case
					// label exactly.
					AddToChangedFields("isadministrator"); 
				}
				isadmininstrator = value;
			}
		}
		public bool CanTools
		{
			get{return tools;} 
			set
			{
				if (tools!=value)
				{
					changed=true;
					// The key cantools maps to the Tools column in Save.
					AddToChangedFields("cantools"); 
				}
				tools = value;
			}
		}
		public bool CanViewAndModify
		{
			get{return viewandmodify;} 
			set
			{
				if (viewandmodify!=value)
				{
					changed=true;
					AddToChangedFields("canviewandmodify"); 
				}
				viewandmodify = value;
			}
		}
		public bool IsActive
		{
			get{return active;} 
			set
			{
				if (active!=value)
				{
					changed=true;
					AddToChangedFields("isactive"); 
				}
				active = value;
			}
		}
		public bool ChangePassword
		{
			get{return changepassword;} 
			set
			{
				if (changepassword!=value)
				{
					changed=true;
					AddToChangedFields("changepassword"); 
				}
				changepassword = value;
			}
		}
		public bool CanCreateKeys
		{
			get{return createKeys;} 
			set
			{
				if (createKeys!=value)
				{
					changed=true;
					AddToChangedFields("createkeys"); 
				}
				createKeys = value;
			}
		}
		public bool CanReports
		{
			get{return reports;} 
			set
			{
				if (reports!=value)
				{
					changed=true;
					AddToChangedFields("reports"); 
				}
				reports= value;
			}
		}
		#endregion
		#region PublicMethods
		/// <summary>
		/// Returns true when there is nothing to write or the statement succeeds. It returns false
		/// only when the database work throws. loggedinuser is written to ModifiedBy or CreatedBy.
		/// </summary>
		public bool Save(string loggedinuser)
		{

			if (changed)
			{
				string sqlStr = "";
				ArrayList sqlParams = new ArrayList();
				// -1 selects the insert path. Any other value, including the 0 left by the default
				// constructor, updates the row with that id.
				if (this.IDUser!=-1)
				{
					//update user
					sqlStr="";
					
					// changed is only set together with AddToChangedFields, so this count is
					// normally above zero. The else branch just logs and leaves sqlStr empty, so
					// nothing runs.
					if (alChangedFields.Count>0)
					{
						for (int i=0; i<alChangedFields.Count; i++)
						{
							// The separator is added before each clause. The default case removes
							// it again for a key without a case, so that key is skipped.
							if (sqlStr!="")
								sqlStr+=", ";

							switch(alChangedFields[i].ToString())
							{
								case "username":sqlStr+="Username = @Username";sqlParams.Add(SqlParam("@Username",this.Username));break;
								case "lastname":sqlStr+="Lastname = @Lastname";sqlParams.Add(SqlParam("@Lastname",this.Lastname));break;
								case "firstname":sqlStr+="Firstname = @Firstname";sqlParams.Add(SqlParam("@Firstname",this.Firstname));break;
								case "alias":sqlStr+="Alias = @Alias";sqlParams.Add(SqlParam("@Alias",this.Alias));break;
								case "email":sqlStr+="email = @Email";sqlParams.Add(SqlParam("@Email",this.Email));break;						
								case "language":sqlStr+="Language = @Language";sqlParams.Add(SqlParam("@Language",this.Language));break;
								case "lastlogin":sqlStr+="LastLogin = @LastLogin";sqlParams.Add(SqlParam("@LastLogin",this.Lastlogin));break;
								case "dateformat":sqlStr+="DateFormat = @DateFormat";sqlParams.Add(SqlParam("@DateFormat",this.DateFormat));break;
								case "displayfieldswasrequest":sqlStr+="DisplayFieldsWASRequest = @DisplayFieldsWASRequest";sqlParams.Add(SqlParam("@DisplayFieldsWASRequest",this.DisplayFieldsWASRequest));break;
								case "displayfieldswasactivation":sqlStr+="DisplayFieldsWASActivation = @DisplayFieldsWASActivation";sqlParams.Add(SqlParam("@DisplayFieldsWASActivation",this.DisplayFieldsWASActivation));break;
								case "gridfontsize":sqlStr+="GridFontSize = @GridFontSize";sqlParams.Add(SqlParam("@GridFontSize",this.GridFontSize));break;
								// Integers and the BoolToSQL text are concatenated into the SQL,
								// while string fields go in as parameters.
								case "gridrowcount":sqlStr+="GridRowCount = "+this.GridRowCount;break;
								case "reportgentimeout":sqlStr+="ReportGenTimeout = "+this.ReportGenTimeout;break;
								case "isadministrator":sqlStr+="IsAdministrator = "+LpWeb.LPWebFrontend.BoolToSQL(this.IsAdmininstrator);break;
								case "cantools":sqlStr+="Tools = "+LpWeb.LPWebFrontend.BoolToSQL(this.CanTools);break;
								case "canviewandmodify":sqlStr+="ViewAndModify = "+LpWeb.LPWebFrontend.BoolToSQL(this.CanViewAndModify);break;
								case "isactive":sqlStr+="IsActive = "+LpWeb.LPWebFrontend.BoolToSQL(this.IsActive);break;
								case "changepassword":sqlStr+="ChangePassword = "+LpWeb.LPWebFrontend.BoolToSQL(this.ChangePassword);break;
								case "createkeys":sqlStr+="CreateKeys = "+LpWeb.LPWebFrontend.BoolToSQL(this.CanCreateKeys );break;
								case "reports":sqlStr+="Reports = "+LpWeb.LPWebFrontend.BoolToSQL(this.CanReports);break;	
								case "defaultproject":sqlStr+="DefaultProject = @DefaultProject";sqlParams.Add(SqlParam("@DefaultProject",this.DefaultProject));break;						
								default:
									if (sqlStr.EndsWith(", "))
										sqlStr=sqlStr.Remove(sqlStr.Length-2);
									break;
							}
						}

						// Example: recorded keys email and isactive give "Update tblUser set email
						// = @Email, IsActive = ..., Modified = getdate(), ModifiedBy = @ModifiedBy
						// Where idUser = 42".
						sqlStr="Update tblUser set "+sqlStr+", Modified = getdate(), ModifiedBy = @ModifiedBy Where idUser = "+this.IDUser;
						sqlParams.Add(SqlParam("@ModifiedBy",loggedinuser));
					}
					else
					{
						LpWeb.LPWebFrontend.LogDebug("no changings was made to the user!");
					}
				}
				else
				{
					// The insert writes every column regardless of which keys were recorded, with
					// Password set to an empty string. LastLogin is not included.
					sqlStr="Insert into tblUser (Username, Password, Firstname, Lastname, Alias, email, IsAdministrator, ";
					sqlStr+="ViewAndModify, Tools, IsActive, ChangePassword, CreateKeys, Reports, Language, DateFormat, GridFontSize, GridRowCount, ";
					sqlStr+="DisplayFieldsWASActivation, DisplayFieldsWASRequest, ReportGenTimeout, DefaultProject, Created, CreatedBy) Values(";
					
					sqlStr+="@Username, '', @Firstname, @Lastname, @Alias, @Email";
					sqlStr+=", "+LpWeb.LPWebFrontend.BoolToSQL(this.IsAdmininstrator)+", ";
					sqlStr+=LpWeb.LPWebFrontend.BoolToSQL(this.CanViewAndModify)+", "+LpWeb.LPWebFrontend.BoolToSQL(this.CanTools)+", "+LpWeb.LPWebFrontend.BoolToSQL(this.IsActive)+", ";
					sqlStr+=LpWeb.LPWebFrontend.BoolToSQL(this.ChangePassword)+", "+LpWeb.LPWebFrontend.BoolToSQL(this.CanCreateKeys)+", "+LpWeb.LPWebFrontend.BoolToSQL(this.CanReports)+", ";
					sqlStr+="@Language, @DateFormat, @GridFontSize, "+this.GridRowCount +", @DisplayFieldsWASActivation, @DisplayFieldsWASRequest";
					sqlStr+=", "+this.ReportGenTimeout+", @DefaultProject, getdate(), @CreatedBy)";

					sqlParams.Add(SqlParam("@Username",this.Username));
					sqlParams.Add(SqlParam("@Firstname",this.Firstname));
					sqlParams.Add(SqlParam("@Lastname",this.Lastname));
					sqlParams.Add(SqlParam("@Alias",this.Alias));
					sqlParams.Add(SqlParam("@Email",this.Email));
					sqlParams.Add(SqlParam("@Language",this.Language));
					sqlParams.Add(SqlParam("@DateFormat",this.DateFormat));
					sqlParams.Add(SqlParam("@GridFontSize",this.GridFontSize));
					sqlParams.Add(SqlParam("@DisplayFieldsWASActivation",this.DisplayFieldsWASActivation));
					sqlParams.Add(SqlParam("@DisplayFieldsWASRequest",this.DisplayFieldsWASRequest));
					sqlParams.Add(SqlParam("@DefaultProject",this.DefaultProject));
					sqlParams.Add(SqlParam("@CreatedBy",loggedinuser));
				}

				// Skipped when an update had no recorded fields.
				if (sqlStr!="")
				{
					string connStr = ConfigurationManager.AppSettings["db"]; 
					SqlConnection  conn=new SqlConnection(connStr); 
					try
					{ 
												
						conn.Open(); 					
						SqlCommand objCommand=new SqlCommand (sqlStr ,conn); 									
						// SqlParam turns null strings into empty ones, so every parameter carries
						// a value.
						objCommand.Parameters.AddRange((SqlParameter[])sqlParams.ToArray(typeof(SqlParameter)));
						objCommand.ExecuteNonQuery(); 
						//in case of new user we can obtain the next id :
						if (this.IDUser==-1)
						{
							// The new id is found by Username and taken from the first returned
							// row.
							sqlStr="Select idUser from tblUser where Username=@Username";
							SqlDataAdapter da=new SqlDataAdapter(sqlStr,conn);
							da.SelectCommand.Parameters.Add(SqlParam("@Username",this.Username));
							DataSet ds=new DataSet();
							da.Fill(ds);
							this.IDUser=Convert.ToInt32(ds.Tables[0].Rows[0].ItemArray.GetValue(0).ToString(),10);
						}			
					} 
					catch(System.Exception ex)
					{ 
						// On failure the finally block still closes the connection and changed
						// stays true, so a later Save sends the same fields again.
						LpWeb.LPWebFrontend.LogError("failed to save user: ",ex);
						return false;
					} 
					finally
					{
						conn.Close(); 
					}
					// Only the flag is reset. alChangedFields keeps its keys, so the next Save
					// after any further change also rewrites the earlier columns.
					changed=false;
				}
			}
			return true;
		}
		#endregion
		#region PrivateMethods
		/// <summary>
		/// Skips duplicate keys so each column appears once per UPDATE.
		/// </summary>
		private void AddToChangedFields(string field)
		{
			if (!alChangedFields.Contains(field))
			{
				alChangedFields.Add(field);
			}
		}
		/// <summary>
		/// A null value becomes an empty string.
		/// </summary>
		private static SqlParameter SqlParam(string name, string value)
		{
			return new SqlParameter(name, value ?? "");
		}
		#endregion
	}
}
