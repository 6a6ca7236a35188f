/*
 * Shows the reports menu as a table of links with descriptions, next to a project dropdown.
 * Page_Load takes the per-session LPWebFrontend object from Session and checks it before anything
 * else. An empty or unreadable username sends the user to the login page, and a user without
 * report rights goes to the tools page. Otherwise, on first load, it builds the table, the
 * localized labels and the project combo. SetProjectName lets client script change the session's
 * current project on the same session object.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MKLanguageCollection;

using Ajax;
using LpWeb;


namespace LPWASInterface 
{
	public class LPWASReports : System.Web.UI.Page
	{
		protected LPWASHeader header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;

		protected new DefaultProfile Profile
		{
			get { return (DefaultProfile)Context.Profile; }
		}
		
		protected new GlobalClass ApplicationInstance
		{
			get { return (GlobalClass)Context.ApplicationInstance; }
		}
		
		protected System.Web.UI.WebControls.Image imgReport;
		protected System.Web.UI.WebControls.Label lblReportHeader;
		protected System.Web.UI.WebControls.DropDownList ddlProjects;
		protected System.Web.UI.WebControls.Label lblError;
		
		protected System.Web.UI.HtmlControls.HtmlTable tblReports;
		
		protected System.Web.UI.WebControls.Label Label2Help;
		protected System.Web.UI.WebControls.HyperLink HyperLink2Help;

		protected System.Web.UI.HtmlControls.HtmlForm FormReports;	
		
		LPWebFrontend lpwebfrontend;
		/// <summary>
		/// Counts FillTable calls on this page instance, so that the rows are added only on the
		/// first call.
		/// </summary>
		int iReqCount;
		
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public void SetProjectName(string project)
		{
			// Reads the session object itself rather than relying on the field that Page_Load
			// sets.
			lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
			lpwebfrontend.sProject = project;
		}

		private void FillTable()
		{
			// Later calls on the same instance add nothing and only increase the counter.
			if (iReqCount == 0) 
			{
				LPWASMenuItems ReportsMenu = lpwebfrontend.ReportsMenu;

				for (int i = 0; i < ReportsMenu.Count; i++)
				{
					LPWASMenuItem mi = ReportsMenu.Get(i);
					
					HtmlTableRow tr = new HtmlTableRow();
					HtmlTableCell tc1 = new HtmlTableCell("td");
					tc1.InnerHtml = "&nbsp;";
					tr.Cells.Add(tc1);
					
					HtmlTableCell tc2 = new HtmlTableCell("td");
					HyperLink hl2 = new HyperLink();
					hl2.Text = mi.Text;
					hl2.NavigateUrl = mi.Url;
					hl2.Target = mi.Target;
					tc2.Controls.Add(hl2);
					tr.Cells.Add(tc2);
					
					HtmlTableCell tc3 = new HtmlTableCell("td");
					Label l1 = new Label();
					l1.Text = mi.Description;
					tc3.Controls.Add(l1);
					tr.Cells.Add(tc3);

					tblReports.Rows.Add(tr);
				}
			}
			iReqCount++;
		}

		
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("Reports.FillLabels called");

			lblReportHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.REPORTS);
			
			Label2Help.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 296);
			HyperLink2Help.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 297);
			
			HyperLink2Help.NavigateUrl = LPWebFrontend.HelpLink + "?reports.htm"; 
		}

		
		private void FillCombo()
		{
			LPWebFrontend.LogDebug("Reports.FillCombo called");
			lpwebfrontend.FillProjectCombo(ddlProjects);
			// The value "%" marks the entry that stands for no single project. The check below
			// relies on it.
			ddlProjects.Items.Insert(0, new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 131), "%"));
		
			// Only when an actual project is selected is that entry resolved by id or description
			// and its ProjectID stored as the session's project.
			if (ddlProjects.SelectedValue != "%")
			{
				lpwebfrontend.sProject = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASReports));
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
	
			lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
			lblError.Visible = false;
			lblError.Text = "";

			bool bAccessGranted = true;
			// Server.Transfer ends the request with a ThreadAbortException. It is rethrown so that
			// the general catch does not swallow the transfer.
			try 
			{
				// A missing Username entry makes ToString throw, which the general catch also
				// turns into the timeout login.
				if(Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
				else 
				{
					if (!lpwebfrontend.userloggedin.CanReports)
					{
						bAccessGranted = false;
					}
				}				
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}

			LPWebFrontend.LogPaging("LPWASReports.aspx");

			if (bAccessGranted)
			{
				tabs.Initialize(LPWASTabulators.Scope_Report);
				// The header tabs and sidebar are set up on every request, postbacks included.
				sidebar.Initialize(lpwebfrontend.ReportsMenu, true, true);

				if (!this.IsPostBack)
				{
					FillTable();
					
					FillLabels();
					FillCombo();

					// An empty sProject means no project is stored. Otherwise the dropdown shows
					// the stored project after FillCombo has filled it.
					if (lpwebfrontend.sProject != "")
					{
						ddlProjects.SelectedValue = lpwebfrontend.sProject;
					}
					
				}
			}
			else
			{
				LPWebFrontend.LogDebug("Access Denied!");
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}



		protected void lbLogout_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("Reports.Logout called");
			// Drops all session state, including LPWebFrontend and Username.
			Session.Abandon();
			Server.Transfer("Login.aspx");
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
