/*
 * Shows the report links and a project picker for the logged-in user. Page_Load takes the shared
 * LPWebFrontend from session and sends visitors back to the login page if they are not logged in.
 * Users without report rights go to the tools page; for the rest it builds the table and, on the
 * first request only, the labels and picker. SetProjectName is an Ajax callback that writes the
 * chosen project into that same session object, and Page_Load later reads it back to preselect the
 * picker.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LPWASInterface;
using Ajax;
using LpWeb;

public class Reports : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
	protected System.Web.UI.WebControls.Image imgHeader;
	protected System.Web.UI.WebControls.Label lblHeader;
	protected System.Web.UI.WebControls.DropDownList ddlProjects;
	protected System.Web.UI.WebControls.Label lblError;
	protected System.Web.UI.HtmlControls.HtmlTable tblReports;
	protected System.Web.UI.WebControls.Label Label2Help;
	protected System.Web.UI.WebControls.HyperLink HyperLink2Help;



    /// <summary>
    /// Set from session at the start of Page_Load and SetProjectName; FillTable, FillLabels and
    /// FillCombo read it, so it must be assigned before any of them runs.
    /// </summary>
    private LPWebFrontend lpwebfrontend;

    #region Title/Master Properties
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected GlobalClass ApplicationInstance
    {
        get { return (GlobalClass)this.Context.ApplicationInstance; }
    }

    public AS3 Master
    {
      get { return (AS3)base.Master; }
    }
    #endregion

    #region AJAX methods
    /// <summary>
    /// Runs as its own Ajax request without Page_Load, so it reads the session object itself;
    /// ReadWrite session access is needed because it changes sProject.
    /// </summary>
    [Ajax.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void SetProjectName(string project)
    {
        lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];                    // take LPWebFrontend
        lpwebfrontend.sProject = project;
    }
    #endregion

    #region private void FillTable()
    /// <summary>
    /// Adds one row per menu item with two cells, the link (text, URL and target from the item) and
    /// its description; an empty menu leaves the table with no added rows.
    /// </summary>
    private void FillTable()
    {
        LPWASMenuItems menuitems = lpwebfrontend.ReportsMenu;
        for (int i = 0; i < menuitems.Count; i++)
        {
            LPWASMenuItem menuitem = menuitems.Get(i);
            HtmlTableRow rowReport = new HtmlTableRow();
            HtmlTableCell cellReport = new HtmlTableCell("td");
            HyperLink linkReport = new HyperLink();
            linkReport.Text = menuitem.Text;
			linkReport.NavigateUrl = menuitem.Url;
			linkReport.Target = menuitem.Target;
            cellReport.Controls.Add(linkReport);
            rowReport.Cells.Add(cellReport);

            HtmlTableCell cellDescr = new HtmlTableCell("td");
            Label lblDescr = new Label();
            lblDescr.Text = menuitem.Description;
            cellDescr.Controls.Add(lblDescr);
            rowReport.Cells.Add(cellDescr);

            tblReports.Rows.Add(rowReport);
        }
    }
    #endregion
    #region private void FillLabels()
    private void FillLabels()
    {
        LPWebFrontend.LogDebug("Reports.FillLabels called");

        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.REPORTS);

        Label2Help.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 296);
        HyperLink2Help.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 297);
        // The help page name is passed as the query string of the help link.
        HyperLink2Help.NavigateUrl = LPWebFrontend.HelpLink + "?reports.htm";
    }
    #endregion
    #region private void FillCombo()
    private void FillCombo()
    {
        LPWebFrontend.LogDebug("Reports.FillCombo called");

        lpwebfrontend.FillProjectCombo(ddlProjects);
        // Puts an entry with value "%" at the top, which the check below treats as no particular
        // project.
        ddlProjects.Items.Insert(0, new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 131), "%"));

        // Only a real project selection is resolved through getProjectByIdOrDesc and stored as the
        // session's current project ID.
        if (ddlProjects.SelectedValue != "%")
        {
            lpwebfrontend.sProject = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
        }
    }
    #endregion

    #region protected void Page_Load(object sender, EventArgs e)
    protected void Page_Load(object sender, EventArgs e)
    {
        Ajax.Utility.RegisterTypeForAjax(typeof(Reports));
        lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];                    // take LPWebFrontend

        lblError.Visible = false;
        lblError.Text = "";
        Master.Theme = LPWASInterface.LPWASTabulators.Scope_Report;

        // Check if submenu should be displayed by checking if user is allowed to access this menu
        bool b_menuallowed = true;

        try
        {
            // A missing Username makes ToString throw, which the general catch turns into the same
            // timeout redirect.
            if (Session["Username"].ToString() == "")                           // if not logged in yet
            {
                // Server.Transfer ends the request by throwing ThreadAbortException, which the
                // first catch below passes on.
                Server.Transfer("Login.aspx?timeout=true");
            }
            else if (!lpwebfrontend.userloggedin.CanReports)
            {
                b_menuallowed = false;
            }
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception)
        {
            // Any other failure while checking login or rights, such as a missing session object,
            // is treated as a timed-out session.
            Server.Transfer("Login.aspx?timeout=true");
        }

        LPWebFrontend.LogPaging("Reports.aspx");
        if (b_menuallowed)
        {
	
		    // The table rows are added dynamically and kept in no view state, so they are built on
		    // every request; labels and the picker only on the first, later postbacks keep them.
		    FillTable();
		    if (!IsPostBack)
		    {
			    FillLabels();
			    FillCombo();
			    // Restores the project chosen earlier in this session, including one set through
			    // SetProjectName, so the picker shows it again.
			    if (lpwebfrontend.sProject != "")
			    {
				    ddlProjects.SelectedValue = lpwebfrontend.sProject;
			    }
		    }
        }
		else
		{
			LPWebFrontend.LogDebug("Access Denied!");
			// Users whose account lacks CanReports are sent to the tools page with an
			// access-denied flag instead of seeing the reports.
			Server.Transfer("LPWASTools.aspx?access=denied");
		}
		
    }
    #endregion
    #region protected void lbLogout_Click(object sender, EventArgs e)
    /// <summary>
    /// Abandons the session, which discards the stored LPWebFrontend and user name, before moving
    /// to the login page.
    /// </summary>
    protected void lbLogout_Click(object sender, EventArgs e)
    {
        LPWebFrontend.LogAction("Reports.Logout called");
        Session.Abandon();
        Server.Transfer("Login.aspx");
    }
    #endregion
}
