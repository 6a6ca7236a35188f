/*
 * Serves the tools page: it lists the session's tools menu, runs a download or backup action
 * picked by the query string, and lets Ajax calls build per-user info-box XML files. Every method
 * reads the LPWebFrontend object kept in Session["LPWebFrontend"], so lpwebfrontend must be loaded
 * before FillTable, FillLabels or CreateXML run. A postback whose TextBoxAction holds "cleanup"
 * deletes the log copy that the download made.
 */
using System;
using System.IO;
using System.Threading;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelteLin.NET;
using LPWASInterface;
using Ajax;
using LpWeb;

namespace LPWASInterface
{
	public class LPWASTools : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected LPWASHeader  header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		protected System.Web.UI.WebControls.Image imgTool;
		protected System.Web.UI.WebControls.Label lblToolHeader;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.HtmlControls.HtmlTable tblTools;
		protected System.Web.UI.WebControls.TextBox TextBoxAction;
		protected System.Web.UI.HtmlControls.HtmlForm FormTools;
		/// <summary>
		/// The per-session frontend taken from Session["LPWebFrontend"]; it supplies the language,
		/// the logged-in user and the tools menu.
		/// </summary>
		private LPWebFrontend lpwebfrontend;
		/// <summary>
		/// Starts at 0 for each page instance; FillTable builds rows only while it is 0, so a
		/// second call on the same instance adds no duplicate rows.
		/// </summary>
		private int iReqCount;

		protected DefaultProfile Profile
		{
			get
			{
				return (DefaultProfile)this.Context.Profile;
			}
		}

		// Produce typecast for ApplicationInstance (Global
		protected GlobalClass ApplicationInstance
		{
			get
			{
				return (GlobalClass)this.Context.ApplicationInstance;
			}
		}

		/// <summary>
		/// Maps link to a pair of language text IDs, writes an info-box XML file named
		/// Username_link.xml, and returns its path relative to the application. For example,
		/// "Logfile" for user u1 gives "pagecontent/InfoBox/u1_Logfile.xml". An unknown link
		/// returns "" and writes nothing.
		/// </summary>
		private string CreateXML(string link)
		{
			LPWebFrontend.LogDebug("Tools.CreateXML called");
				
			int idText,idTitle;
			string infoboxpath;
			string realfilepath;
			System.IO.StreamWriter myFile; 

			switch(link)
			{
				case "UserSettings":
					idText = 82;
					idTitle = 151;
					break;
				case "ManuallyRequests":
					idText = 257;
					idTitle = 259;
					break;
				case "ManuallyActivation":
					idText= 276;
					idTitle = 278;
					break;
				case "Import":
					idText = 9;
					idTitle = 263;
					break;
				case "ManageUsers":
					idText = 221;
					idTitle = 270;
					break;
				case "RestartService":					
					idText = 298;
					idTitle = 299;						
					break;
				case "Logfile":
					idText = 302;
					idTitle = 303;
					break;
				default: 
					return "";
			}

			//Defining the filePathes
			infoboxpath = lpwebfrontend.ApplicationPath+"/pagecontent/InfoBox/";
			realfilepath = "pagecontent/InfoBox/";
			// The physical path from MapPath is used for writing, while the relative path built
			// alongside it is what the caller gets back.
			infoboxpath = Server.MapPath(infoboxpath)+lpwebfrontend.userloggedin.Username+"_"+link+".xml";
			realfilepath = realfilepath+lpwebfrontend.userloggedin.Username+"_"+link+".xml";
			//File erzeugen
			myFile = new System.IO.StreamWriter(infoboxpath,false);
			myFile.Write("<?xml version='1.0' encoding='utf-8' ?>");
			myFile.WriteLine("<InfoBoxes>");
			myFile.WriteLine("<InfoBox>");
			myFile.WriteLine("<table id='InfoBoxTable'>");
			myFile.WriteLine("<tbody>");
			myFile.WriteLine("<tr><td id='InfoBoxHeader'>"+MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,idText)+"</td><td><img id='closex' src='pagecontent/InfoBox/InfoBoxClose.gif'/></td></tr>");
			myFile.WriteLine("<tr><td colspan='2' id='InfoBoxDetail'>"+MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,idTitle)+"</td></tr>");
			myFile.WriteLine("<tr><td> </td></tr>");
			myFile.WriteLine("</tbody>");
			myFile.WriteLine("</table>");
			myFile.WriteLine("</InfoBox>");	
			myFile.WriteLine("</InfoBoxes>");
			myFile.Close();

			return realfilepath;
		}


		/// <summary>
		/// Copies lpws.log over lpwslfdwn.txt and sends the copy as an attachment. If the log is
		/// missing, or the copy fails (which is logged), nothing is sent and the page renders as
		/// usual.
		/// </summary>
		private void LogFile()
		{
			string strFileToDownload = Server.MapPath("logs")+"\\lpws.log";
			string strFileToDownloadDWN = Server.MapPath("logs")+"\\lpwslfdwn.txt";
			if (File.Exists(strFileToDownload))
			{
				try
				{
					System.IO.File.Copy(strFileToDownload, strFileToDownloadDWN,true);			
				}
				catch(Exception exp)
				{
					LPWebFrontend.LogError("Tools: ",exp);
					return;
				}
				// the copy lies beside the log in logs, which web.config keeps from being served, and is sent from here
				Response.ContentType = "download";
				Response.AddHeader("Content-Disposition", "attachment; filename=lpwslfdwn.txt");
				Response.WriteFile(strFileToDownloadDWN);
				// Ends the request here so the page's own markup is not appended to the downloaded
				// file.
				Response.End();
			}
		}

		/// <summary>
		/// Redirects to BackupURL plus the name of the newest *.bak file in BackupPath. If there is
		/// none, no redirect happens and the page renders.
		/// </summary>
		private void Backup()
		{
			string backuppath = SWUtil.fitPath(System.Configuration.ConfigurationManager.AppSettings["BackupPath"]);
			string backupurl = SWUtil.fitPath(System.Configuration.ConfigurationManager.AppSettings["BackupURL"]);
			DirectoryInfo di = new DirectoryInfo(backuppath);

			FileInfo[] dfi = di.GetFiles("*.bak");
			FileInfo nfi = null;
			foreach (FileInfo fi in dfi)
			{
				// The first file seeds the search; because the comparison is a strict >, the
				// earliest-listed file wins a tie.
				if (nfi == null)
				{
					nfi = fi;
				}
				if (fi.LastWriteTime > nfi.LastWriteTime)
				{
					nfi = fi;
				}
			}
			if (nfi != null)
			{
				Response.Redirect(backupurl+nfi.Name);			
			}
		}

		/// <summary>
		/// Ajax entry point; it reads session state, so lpwebfrontend is set here before CreateXML
		/// uses it. Any exception, such as a missing session object or a write failure, is logged
		/// and "" is returned, the same as for an unknown link.
		/// </summary>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
			public string XML4Link(string link)
		{
			try
			{       
				lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
				return CreateXML(link);
			}
			catch(Exception exp)
			{
				LPWebFrontend.LogError("Error while creating the xml file: ",exp);
				return "";
			}
		}

		private void FillLabels()
		{
			LPWebFrontend.LogDebug("Tools.FillLabels called");
			lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,(int)LPMessages.lp_tool_header);
		}

		/// <summary>
		/// Adds one row per tools-menu item: a spacer cell, a cell with a link built from the
		/// item's Text, Url and Target, and a cell with its description.
		/// </summary>
		private void FillTable()
		{
			if(iReqCount==0)
			{
				LPWASMenuItems toolsMenu = lpwebfrontend.ToolsMenu;				

				for(int i=0 ; i<toolsMenu.Count ; i++)
				{
					LPWASMenuItem tmpMenuItem = toolsMenu.Get(i);
					HtmlTableRow toolTableRow = new HtmlTableRow();
					HtmlTableCell toolTableCell = new HtmlTableCell("td");				
					toolTableCell.InnerHtml="&nbsp;";
					toolTableRow.Cells.Add(toolTableCell);

					HtmlTableCell toolTableCell2 = new HtmlTableCell("td");
					HyperLink link = new HyperLink();
					link.Text = tmpMenuItem.Text;
					link.NavigateUrl = tmpMenuItem.Url;
					link.Target = tmpMenuItem.Target;
					toolTableCell2.Controls.Add(link);
					toolTableRow.Cells.Add(toolTableCell2);

					HtmlTableCell toolTableCell3 = new HtmlTableCell("td");
					Label descriptionLabel = new Label();
					descriptionLabel.Text = tmpMenuItem.Description;
					toolTableCell3.Controls.Add(descriptionLabel);
					toolTableRow.Cells.Add(toolTableCell3);

					tblTools.Rows.Add(toolTableRow);
				}
			}
			iReqCount++;
		}		

		protected void Page_Load(object sender, System.EventArgs e)
		{
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASTools));
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
			lblError.Visible = false;
			lblError.Text = "";

			// TO prevent users from accessing the site without login in
			try
			{
				// A missing Username makes ToString throw, and the general catch below then
				// transfers to login as well.
				if(Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
			}
			catch(ThreadAbortException)
			{
				// Server.Transfer ends the request with a ThreadAbortException; rethrowing it
				// keeps the general catch from transferring a second time.
				throw;
			}
			catch(Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
			LPWebFrontend.LogPaging("LPWASTools.aspx");
			// A redirect carrying access=denied shows text 228 in the error label.
			if(Request.Params["access"] == "denied")
			{
				lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,228);
				lblError.Visible = true;
			}

			tabs.Initialize(LPWASTabulators.Scope_Tools);
			sidebar.Initialize(lpwebfrontend.ToolsMenu, true, true);

			// Actions run only on the first request. A user without CanTools gets the same message
			// as access=denied, and an unrecognised action is ignored. A successful LogFile or
			// Backup ends or redirects the response.
			if(!IsPostBack)
			{
				if(Request.Params["action"] != null)
				{
					if(!lpwebfrontend.userloggedin.CanTools)
					{
						lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,228);
						lblError.Visible = true;
					}
					else if(Request.Params["action"]=="logfile")
					{
						LogFile();
					}
					else if(Request.Params["action"]=="backup")
					{
						Backup();
					}
				}
				FillTable();
				FillLabels();
			}
			else
			{
				// Clears the marker so it is not acted on again, then removes the copy LogFile
				// left in logs; a delete error is only logged.
				if(this.TextBoxAction.Text == "cleanup")
				{
					this.TextBoxAction.Text = "";
					try
					{
						if(File.Exists(Server.MapPath("logs")+"\\lpwslfdwn.txt"))
						{
							File.Delete(Server.MapPath("logs")+"\\lpwslfdwn.txt");											
						}
					}
					catch(Exception exp)
					{
						LPWebFrontend.LogError("Tools: ",exp);
					}
				}
			}	
		}

		/// <summary>
		/// Abandons the session before redirecting, so the login check on the next page fails and
		/// sends the user back to login.
		/// </summary>
		protected void lbLogout_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("Tools.Logout called");
			Session.Abandon();
			Response.Redirect("Login.aspx");
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Page_Load handler is attached before the base
			// class raises its events.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{	
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
