/*
 * Lists user accounts in a paged, sortable grid that only administrators may see. Page_Load takes
 * the LPWebFrontend object from session and sends visitors to the login page when there is no
 * username or the check throws. Non-administrators go to the tools page instead. On the first
 * request it builds the grid from the PI query parameter and fills localized labels, while paging
 * and sorting postbacks rebuild the grid through FillGrid. FillGrid and FillLabels read
 * lpwebfrontend, so Page_Load must set it before either runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.SessionState;
using System.Threading;
using BrimeVik;
using Ajax;
using LpWeb;

namespace LPWASInterface
{
    public class LPWASManageUsers : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image imgTool;
        protected Label lblToolHeader;
        protected Label lblInformation;
        protected Label lblHeader;
        protected Label lblError;
        protected HyperLink hlNewUser;
        protected GridView GridViewManageUsers;
        protected HyperLink hlNewUser2;
        protected HtmlForm FormTools;

        /// <summary>
        /// Taken from session in Page_Load and null before that; supplies the language, the grid
        /// row count and the data-manipulation settings used when building the grid and labels.
        /// </summary>
        private LPWebFrontend lpwebfrontend;

        /// <summary>
        /// Built from the "db" app setting for each page instance; it is never opened here, since
        /// SqlDataAdapter.Fill opens and closes a closed connection on its own.
        /// </summary>
        private SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
        
        private System.Data.DataTable dtManageUsers;
        private GridViewFrame gvManageUsers;

        SqlDataAdapter sqlData;

        protected DefaultProfile Profile
        {
            get { return (DefaultProfile)this.Context.Profile; }
        }

        protected GlobalClass ApplicationInstance
        {
            get { return (GlobalClass)this.Context.ApplicationInstance; }
        }
        
        /// <summary>
        /// Rebuilds the whole grid on every call: column definitions, query, binding and styles.
        /// The last argument to IntegrateSearchNSortInSQL is true only when the requested page
        /// differs from the grid's current one. For example, a first load with PI=2 compares 2 with
        /// 0 and passes true, while a sort call passes 0 against 0 and gets false.
        /// </summary>
        private void FillGrid(int pageIndex, string sortExpression)
        {
            LPWebFrontend.LogDebug("MngUsrs.FillGrid called");
            gvManageUsers = new GridViewFrame(GridViewManageUsers);
            // Page size follows the logged-in user's own row-count setting, not a fixed value.
            gvManageUsers.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
            
	    // Each column's data field name must match a column alias in the SELECT below. Headers
	    // come from the language collection by numeric text id in the session's language.
	    DataField dfield = new DataField("idUser", "idUser", DataControlFieldType.BoundField, TypeCode.Int32, false, true);
            gvManageUsers.DataFields.Add(dfield);
            // Usernames render as links to the single-user page LPWASManageUser.aspx.
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1), "Username", DataControlFieldType.HyperLinkField, TypeCode.String, true, false, "", "LPWASManageUser.aspx", false);
            gvManageUsers.DataFields.Add(dfield); 
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 193), "FirstName", DataControlFieldType.BoundField, TypeCode.String);
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194), "LastName", DataControlFieldType.BoundField, TypeCode.String);
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224), "Alias", DataControlFieldType.BoundField, TypeCode.String);
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45), "eMail", DataControlFieldType.BoundField, TypeCode.String);
            gvManageUsers.DataFields.Add(dfield);
            // Flag columns show images from pagecontent/img/grid_column/ and use the YesNo
            // manipulation data for their values.
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 225), "IsAdministrator", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26), "ViewAndModify", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.YesNo;
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28), "Tools", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.YesNo;
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 336), "CreateKeys", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.YesNo;
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 343), "Reports", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.YesNo;
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 105), "IsActive", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.YesNo;
            gvManageUsers.DataFields.Add(dfield);
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206), "Language", DataControlFieldType.BoundField, TypeCode.String);
            gvManageUsers.DataFields.Add(dfield);
            // LastLogin arrives as text because the query converts it with style 120, giving
            // yyyy-mm-dd hh:mi:ss. It is still given the Date manipulation for display.
            dfield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 226), "LastLogin", DataControlFieldType.BoundField, TypeCode.String);
            dfield.ManipulationData = lpwebfrontend.DataManipulation.Date;
            gvManageUsers.DataFields.Add(dfield);

            // The supervisor account is left out of the list, and rows default to username order
            // before any sort expression is merged in.
            string manageUsersString = "SELECT idUser, Username, FirstName, LastName, Alias, eMail, IsAdministrator, ViewAndModify, Tools, CreateKeys, Reports, IsActive, Language, CONVERT(varchar, LastLogin, 120) as LastLogin FROM tblUser WHERE Username!='supervisor' ORDER BY Username";
            sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(manageUsersString, "", sortExpression, pageIndex != GridViewManageUsers.PageIndex), sqlConn); 

            dtManageUsers = new DataTable("tblWASActivation");
            sqlData.Fill(dtManageUsers);

            // Columns are generated from DataFields after the source is set and before the page
            // index and DataBind, so the bound rows use the new column layout.
            gvManageUsers.Grid.DataSource = dtManageUsers;
            gvManageUsers.GenerateColumns();
            gvManageUsers.Grid.PageIndex = pageIndex;
            gvManageUsers.Grid.DataBind();

            // The current page index goes along as PI so that coming back from the new-user page
            // restores the same grid page, as read in Page_Load.
            hlNewUser.NavigateUrl = "LPWASManageUser.aspx?option=new&PI=" + pageIndex;

            gvManageUsers.Grid.EditRowStyle.CssClass = "Tool_EditItem";
            gvManageUsers.Grid.RowStyle.CssClass = "Tool_Item";
            gvManageUsers.Grid.AlternatingRowStyle.CssClass = "Tool_AlternateItem";
            gvManageUsers.Grid.HeaderStyle.CssClass = "Tool_Header";
            gvManageUsers.Grid.FooterStyle.CssClass = "Tool_Footer";
            gvManageUsers.Grid.PagerStyle.CssClass = "Tool_Pager";        
        }

        /// <summary>
        /// Runs only on the first request; on postbacks the label texts are kept through view
        /// state.
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("MngUsrs.FillLabels called");
            lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 221);
            lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 270);
            hlNewUser.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223);
            hlNewUser2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223);
        }
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Registers the Ajax handler type on every request, postbacks included.
            Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            bool showPage = true;
            
        	// May be null if the session holds no frontend object. The access check below then
        	// throws and is caught, which leads to the login page.
        	lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
  
            lblError.Visible = false;
            lblError.Text = "";

            // Only administrators can access this page
            try
            {
                // A missing Username entry makes ToString throw, and the catch below treats that
                // like an empty one.
                if (Session["Username"].ToString() == "")
                {
                    Server.Transfer("Login.aspx?timeout=true");
                }
                else
                {
                    // Check access rights (if user is allowed to access this page)
                    if (!lpwebfrontend.userloggedin.IsAdmininstrator)
                    {
                        showPage = false;
                    }
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception) 
            {
                Server.Transfer("Login.aspx?timeout=true");
            }

            // Logged for every request that passes the session check, whether or not access is
            // granted.
            LPWebFrontend.LogPaging("LPWASManageUsers.aspx");

            if( showPage )
            {
                tabs.Initialize(LPWASTabulators.Scope_Tools);
                sidebar.Initialize(lpwebfrontend.ToolsMenu);

                // The grid is filled only on the first request; on postbacks the paging and
                // sorting handlers fill it.
                if (!IsPostBack)
                {
                    int pageindex = 0;

                    // PI is parsed as a base-10 integer, and a non-numeric value throws a
                    // FormatException that is not caught here.
                    if (Request.Params["PI"] != null && Request.Params["PI"] != "")
                    {
                        // make sure we keep the paging...
                        pageindex = Convert.ToInt32(Request.Params["PI"], 10);
                    }

                    FillGrid(pageindex, "");
                    FillLabels();
                }  
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                // Non-administrators are sent to the tools page with access=denied, and no grid
                // data is loaded for them.
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }
        /// <summary>
        /// Abandons the session before transferring, so the login page starts without the old
        /// user's state.
        /// </summary>
        protected void lbLogout_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("MngUsrs.Logout called");
            Session.Abandon();
            Server.Transfer("Login.aspx");
        }

        /// <summary>
        /// Rebinds at the requested page with an empty sort expression, so a sort chosen earlier is
        /// not carried into the new page.
        /// </summary>
        protected void GridViewManageUsers_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            FillGrid(e.NewPageIndex, "");
        }

        /// <summary>
        /// Sorting always jumps back to the first page; the sort expression is not stored, so the
        /// next page change drops it.
        /// </summary>
        protected void GridViewManageUsers_Sorting(object sender, GridViewSortEventArgs e)
        {
            FillGrid(0, e.SortExpression);
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so anything added to it is wired up before
        /// the base Init event fires.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
