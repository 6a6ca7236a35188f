using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;

using LPWASInterface;
using MKLanguageCollection;

namespace LpWeb
{
	/// <summary>
	/// The session object of the administration site (Session["LPWebFrontend"]), created at login:
	/// the users, the projects, the logged-in user and his menus, and the static helpers of the pages.
	/// </summary>
	public partial class LPWebFrontend
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static int iLogLevel = 0;

		public const string DefaultLanguage = "en";
		/// <summary>help pages; the page passes its topic as the query</summary>
		public static string HelpLink = "pagecontent/help/help.htm";

		private string sApplicationPath = "";
		private bool bIsHosting;
		private bool bIsPasswordRequired;
		private LPWASUser luUserLoggedIn;
		private LPWASUser luUser4Settings;
		private LPWASUsers luUsers;
		private LPWASMenuItems miReportsMenu;
		private LPWASMenuItems miManageMenu;
		private LPWASMenuItems miToolsMenu;
		private LPWASDataManipulation dmDataManipulation;
		/// <summary>the last sort ("expression ASC|DESC") of each grid's SQL</summary>
		private Hashtable htSortState = new Hashtable();
		public WebProjects projects;
		public string sProject = "";

		public LPWebFrontend()
		{
			try
			{
				projects = new WebProjects(WebProjects.ConfigFile);
			}
			catch(Exception ex)
			{
				LogError("projects configuration could not be read: ", ex);
				projects = new WebProjects();
			}
		}

		/// <summary>
		/// reads every user of tblUser
		/// </summary>
		private static LPWASUsers ReadUsers()
		{
			DataSet ds = new DataSet();
			try
			{
				SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM tblUser", ConfigurationManager.AppSettings["db"]);
				da.Fill(ds);
			}
			catch(Exception ex)
			{
				LogError("users could not be read: ", ex);
				ds.Tables.Add(new DataTable());
			}
			return new LPWASUsers(ds);
		}

		/// <summary>
		/// resets the session's state: no user, no project, the default language
		/// </summary>
		public void Clear()
		{
			sProject			= "";
			bIsPasswordRequired	= false;
			luUserLoggedIn		= null;
			luUser4Settings		= null;
			miReportsMenu		= null;
			miManageMenu		= null;
			miToolsMenu			= null;
		}

		#region properties
		/// <summary>
		/// the language of the logged-in user, else the default language
		/// </summary>
		public string Language
		{
			get
			{
				if(luUserLoggedIn != null && luUserLoggedIn.Language != null && luUserLoggedIn.Language != "")
					return luUserLoggedIn.Language;
				return DefaultLanguage;
			}
		}

		public string Version
		{
			get{return typeof(LPWebFrontend).Assembly.GetName().Version.ToString();}
		}

		public bool IsHosting
		{
			get{return bIsHosting;}
			set{bIsHosting = value;}
		}

		public string ApplicationPath
		{
			get{return sApplicationPath;}
			set{sApplicationPath = (value ?? "").TrimEnd('/');}
		}

		public bool IsPasswordRequired
		{
			get{return bIsPasswordRequired;}
			set{bIsPasswordRequired = value;}
		}

		public LPWASUser userloggedin
		{
			get{return luUserLoggedIn;}
			set
			{
				luUserLoggedIn = value;
				if(value != null)
				{
					value.LoggedIn = true;
					if(sProject == "")
						sProject = value.DefaultProject ?? "";
				}
				ReloadMenues();
			}
		}

		public LPWASUser user4settings
		{
			get{return luUser4Settings;}
			set{luUser4Settings = value;}
		}

		/// <summary>
		/// the users of tblUser, read again once per request, so that users other sessions added
		/// or deleted are seen; the logged-in user stays the session's own object, so that his
		/// settings apply at once
		/// </summary>
		public LPWASUsers Users
		{
			get
			{
				if(HttpContext.Current != null && HttpContext.Current.Items["LPWASUsers"] == null)
				{
					luUsers = ReadUsers();
					for(int i = 0; luUserLoggedIn != null && i < luUsers.Count; i++)
						if(luUsers.Get(i).IDUser == luUserLoggedIn.IDUser)
							((IList)luUsers)[i] = luUserLoggedIn;
					HttpContext.Current.Items["LPWASUsers"] = luUsers;
				}
				return luUsers;
			}
		}

		public LPWASMenuItems ReportsMenu
		{
			get{return miReportsMenu;}
		}

		public LPWASMenuItems ManageMenu
		{
			get{return miManageMenu;}
		}

		public LPWASMenuItems ToolsMenu
		{
			get{return miToolsMenu;}
		}
		#endregion

		#region menus
		/// <summary>
		/// builds the three menus from the rights of the logged-in user in his language
		/// </summary>
		public void ReloadMenues()
		{
			miReportsMenu	= new LPWASMenuItems();
			miManageMenu	= new LPWASMenuItems();
			miToolsMenu		= new LPWASMenuItems();
			LPWASUser u = luUserLoggedIn;
			if(u == null)
				return;

			if(u.CanReports)
			{
				AddItem(miReportsMenu, textIDs.MENU_LICENCE_ACTIVATION, -1, "LPWASReport.aspx?openreport=activation");
				AddItem(miReportsMenu, textIDs.MENU_LICENCE_REQUESTS, -1, "LPWASReport.aspx?openreport=requests");
				AddItem(miReportsMenu, textIDs.MENU_ADDRESSLIST, -1, "LPWASReport.aspx?openreport=addresslist");
				AddItem(miReportsMenu, textIDs.MENU_ERR_ACTIVATIONS, -1, "LPWASReport.aspx?openreport=erractivations");
				AddItem(miReportsMenu, textIDs.MENU_ERRONEOUS_REQUESTS, -1, "LPWASReport.aspx?openreport=errrequests");
				AddItem(miReportsMenu, textIDs.MENU_LOCKED_LIC, -1, "LPWASReport.aspx?openreport=lockedlicences");
				AddItem(miReportsMenu, textIDs.MENU_LICENCE_VERIFICATION_CHECKS, -1, "LPWASReport.aspx?openreport=licverchecks");
				AddItem(miReportsMenu, textIDs.MENU_MOVED_LIC, -1, "LPWASReport.aspx?openreport=movedlics");
				AddItem(miReportsMenu, textIDs.MENU_SUCC_ACTIVATIONS, -1, "LPWASReport.aspx?openreport=succactivations");
				AddItem(miReportsMenu, textIDs.MENU_SUCCESSFUL_REQUESTS, -1, "LPWASReport.aspx?openreport=succrequests");
				AddItem(miReportsMenu, textIDs.MENU_REACTIVATIONS, -1, "LPWASReport.aspx?openreport=reactivations");
				AddItem(miReportsMenu, textIDs.MENU_REUSED_KEYS, -1, "LPWASReport.aspx?openreport=reusedactivations");
			}
			if(u.CanViewAndModify)
			{
				AddItem(miManageMenu, textIDs.MENU_LICENCE_ACTIVATION, -1, "LPWASViewAndModify.aspx?showgrid=activations");
				AddItem(miManageMenu, textIDs.MENU_LICENCE_REQUESTS, -1, "LPWASViewAndModify.aspx?showgrid=requests");
			}
			AddItem(miToolsMenu, 82, 151, "LPWASUserSettings.aspx?idUser=" + u.IDUser);
			if(u.CanCreateKeys)
			{
				AddItem(miToolsMenu, 320, -1, "LPWASCreateSerialnumber.aspx");
				AddItem(miToolsMenu, 277, 278, "LPWASManuallyActivation.aspx");
				AddItem(miToolsMenu, 260, 259, "LPWASManuallyRequests.aspx");
				AddItem(miToolsMenu, 500, 501, "lpwascreateadditionalkey.aspx");
			}
			if(u.CanTools)
			{
				AddItem(miToolsMenu, 161, 263, "LPWASImport.aspx");
				AddItem(miToolsMenu, (int)LPMessages.lp_tool_tool_restart_service, (int)LPMessages.lp_tool_text_restart_service_info, "LPWASRestartService.aspx");
				AddItem(miToolsMenu, 302, -1, "LPWASTools.aspx?action=logfile");
			}
			if(u.IsAdmininstrator)
			{
				AddItem(miToolsMenu, 221, 270, "LPWASManageUsers.aspx");
				AddItem(miToolsMenu, 349, -1, "LPWASEmailSettings.aspx");
				AddItem(miToolsMenu, 317, -1, "LPWASLicenceInformation.aspx");
			}
		}

		private void AddItem(LPWASMenuItems menu, int idText, int idDescription, string url)
		{
			menu.Add(new LPWASMenuItem(LanguageCollection.getTextForID(Language, idText), url, "_self",
				idDescription < 0 ? "" : LanguageCollection.getTextForID(Language, idDescription)));
		}
		#endregion

		/// <summary>
		/// the translators of DB values into display values, in the user's language and date format
		/// </summary>
		public LPWASDataManipulation DataManipulation
		{
			get
			{
				string dateFormat = luUserLoggedIn == null ? "" : luUserLoggedIn.DateFormat;
				if(dmDataManipulation == null || dmDataManipulation.Language != Language || dmDataManipulation.UserDateFormat != dateFormat)
					dmDataManipulation = new LPWASDataManipulation(Language, dateFormat);
				return dmDataManipulation;
			}
		}

		/// <summary>
		/// the project's default MaxTries for an activation of the key type; text 2042 for an unknown project
		/// </summary>
		public string getMaxTries(string projectname, int keyType)
		{
			WebProject prj = projects.findProject(projectname);
			if(prj == null)
				return LanguageCollection.getTextForID(Language, 2042);
			return prj.getMaxTries(keyType).ToString();
		}

		/// <summary>
		/// appends the search condition (" WHERE ..." or " AND ...") to the SQL and sets its ORDER BY:
		/// a sort expression sorts by that column, turning the direction when the same column is sorted
		/// again, on any page; without one (paging) the grid's last sort stays, so pageIndexChanged
		/// changes nothing
		/// </summary>
		public string IntegrateSearchNSortInSQL(string sql, string search, string sortExpression, bool pageIndexChanged)
		{
			int iOrder = sql.ToUpper().LastIndexOf(" ORDER BY ");
			string sBase = iOrder >= 0 ? sql.Substring(0, iOrder) : sql;
			string sOrder = iOrder >= 0 ? sql.Substring(iOrder + 10).Trim() : "";
			string sLast = htSortState[sBase] as string;
			if(sortExpression != null && sortExpression != "")
			{
				string sDirection = "ASC";
				if(sLast != null && sLast.StartsWith(sortExpression + " "))
				{
					bool bAscending = sLast.EndsWith(" ASC");
					sDirection = bAscending ? "DESC" : "ASC";
				}
				sLast = sortExpression + " " + sDirection;
				htSortState[sBase] = sLast;
			}
			if(sLast != null)
				sOrder = sLast;
			return sBase + (search ?? "") + (sOrder != "" ? " ORDER BY " + sOrder : "");
		}

		#region combos
		/// <summary>
		/// fills the list with the projects: the description shown, the ID as value
		/// </summary>
		public string FillProjectCombo(DropDownList ddl)
		{
			return FillProjectCombo(ddl, false, false, false);
		}

		/// <summary>
		/// same, with a first empty entry when addEmpty is set
		/// </summary>
		public string FillProjectCombo(DropDownList ddl, bool addEmpty)
		{
			return FillProjectCombo(ddl, addEmpty, false, false);
		}

		/// <summary>
		/// fills the list with the projects; addEmpty puts an empty entry first, addAll an entry "%"
		/// for all projects, selectDefault selects the user's default project. Returns "" or the error.
		/// </summary>
		public string FillProjectCombo(DropDownList ddl, bool addEmpty, bool addAll, bool selectDefault)
		{
			ddl.Items.Clear();
			if(addEmpty)
				ddl.Items.Add(new ListItem("", ""));
			if(addAll)
				ddl.Items.Add(new ListItem(LanguageCollection.getTextForID(Language, 131), "%"));
			if(projects.Count == 0)
				return "no projects configured";
			foreach(WebProject p in projects)
				ddl.Items.Add(new ListItem(p.ProjectDescription, p.ProjectID));
			if(selectDefault && luUserLoggedIn != null && ddl.Items.FindByValue(luUserLoggedIn.DefaultProject ?? "") != null)
				ddl.SelectedValue = luUserLoggedIn.DefaultProject;
			return "";
		}
		#endregion

		#region logging
		/// <summary>
		/// 0 logs actions, warnings and errors; from 1 on debug lines and page visits too
		/// </summary>
		public static int LogLevel
		{
			get{return iLogLevel;}
			set{iLogLevel = value;}
		}

		public static void LogDebug(string msg)
		{
			if(iLogLevel > 0)
				log.Debug(msg);
		}

		public static void LogPaging(string pageName)
		{
			if(iLogLevel > 0)
				log.Info("page " + pageName);
		}

		public static void LogAction(string msg)
		{
			log.Info(msg);
		}

		public static void LogWarn(string msg)
		{
			log.Warn(msg);
		}

		public static void LogError(string msg)
		{
			log.Error(msg);
		}

		public static void LogError(string msg, Exception ex)
		{
			log.Error(msg, ex);
		}
		#endregion

		#region static helpers
		/// <summary>
		/// checks the AppSettings the site needs and logs each one that is wrong
		/// </summary>
		public static bool CheckAppSettings()
		{
			bool ok = true;
			foreach(string key in new string[] {"db", "languagefile", "NumberOfInstCodes", "reportpath", "exportpath"})
			{
				if(String.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
				{
					LogError("AppSetting '" + key + "' is missing");
					ok = false;
				}
			}
			int i;
			if(!Int32.TryParse(ConfigurationManager.AppSettings["NumberOfInstCodes"], out i))
			{
				LogError("AppSetting 'NumberOfInstCodes' is not a number");
				ok = false;
			}
			return ok;
		}

		/// <summary>
		/// removes the characters that input must not hold (' &lt; &gt;) and the outer blanks
		/// </summary>
		public static string ValidateString(string s)
		{
			if(s == null)
				return "";
			return s.Replace("'", "").Replace("<", "").Replace(">", "").Trim();
		}

		/// <summary>
		/// true when the input holds none of the forbidden characters
		/// </summary>
		public static bool IsValidString(string s)
		{
			return s != null && s.IndexOfAny(new char[] {'\'', '<', '>'}) == -1;
		}

		public static bool IsEmail(string s)
		{
			return s != null && System.Text.RegularExpressions.Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		/// <summary>
		/// the letter at the position: 0 is "a", 25 is "z"
		/// </summary>
		public static string GetLetterByPosition(int pos)
		{
			return ((char)('a' + pos)).ToString();
		}

		public static string BoolToSQL(bool b)
		{
			return b ? "1" : "0";
		}
		#endregion
	}
}
