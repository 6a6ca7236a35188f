/*
 * Shows either the activations or the requests in one GridView, loading the rows into a DataTable
 * and binding the page asked for. Page_Load checks the session's login and the user's right, sets
 * up the tabs, the sidebar and both SQL texts, then takes the grid from showgrid. The first load
 * fills the grid, and later the paging and sorting events refill it through FillGrid. The
 * session's LPWebFrontend holds the user, the language and the grid shown last.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using BrimeVik;
using Ajax;
using LpWeb;

namespace LPWASInterface
{
    /// <summary>
    /// The View &amp; Modify tab: the activations (showgrid=activations) or the requests
    /// (showgrid=requests) in the columns the user chose, paged (PI) and sorted, each row linked to
    /// its edit page with an info box of the other fields.
    /// </summary>
    public class LPWASViewAndModify : System.Web.UI.Page, IRequiresSessionState
    {
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image ImageView;
        protected Label LabelViewHeader;
        protected Label lblError;
        protected Label LabelStatus;
        protected GridView GridViewViewAndModify;
        protected HtmlForm FormViewAndModify;

        /// <summary>
        /// The session's front end, read again by each Page_Load; the paging and sorting events
        /// fire after Page_Load, so FillGrid always finds it set.
        /// </summary>
        private LPWebFrontend lpwebfrontend;

        private SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);

        private string sActivationsSQL;
        private string sRequestsSQL;
        private DataTable dtViewAndModify;
        private GridViewFrame gvViewAndModify;

        /// <summary>
        /// Needs lpwebfrontend, as the request SQL takes its column list from it, so it runs only
        /// after Page_Load has read the session.
        /// </summary>
        private void InitAttributes()
        {
            // The LEFT JOIN keeps activations without customer info, whose CompanyName and eMail
            // then come back as DBNull.
            sActivationsSQL = "SELECT A.idWASActivation, A.Projectname, A.ModuleID, A.Keytype, A.Entrykey, A.IsLocked, A.Tries, A.MaxTries, A.CheckLicenceDays, A.ExternalGroup, A.ExternalID, A.Created, CI.CompanyName, CI.eMail FROM tblWASActivation A LEFT JOIN tblCustomerInfo CI ON A.idWASActivation = CI.idxWASActivation ORDER BY A.idWASActivation DESC";
            // A request with several history rows appears once per history row; the alias
            // tblHistory_Result is the column name that LPWASDataManipulation's RequestResult and
            // HistoryResult read.
            sRequestsSQL = "SELECT " + lpwebfrontend.GetTblWASRequestFields("R", false) + ", H.Result AS tblHistory_Result FROM tblWASRequest R LEFT JOIN tblHistory H ON R.idWASRequest = H.idxWASRequest ORDER BY R.RequestTime DESC";
        }

        /// <summary>
        /// Rebuilds the columns of the shown grid, reloads its rows and binds the requested page.
        /// It runs again on each page change and each sort.
        /// </summary>
        private void FillGrid(int pageIndex, string sortExpression)
        {
            LPWebFrontend.LogDebug("ViewAndModify.FillGrid called");
            // The grid follows the session's choice, so a postback or a link without showgrid
            // shows the grid chosen last.
            bool bActivations = lpwebfrontend.iViewAndModify == LPWebFrontend.VIEW_ACTIVATIONS;
            gvViewAndModify = new GridViewFrame(GridViewViewAndModify);
            gvViewAndModify.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
            gvViewAndModify.DataFields = bActivations ? lpwebfrontend.ActivationFields : lpwebfrontend.RequestFields;

            // The last argument is true only when the page asked for differs from the one the grid
            // still shows: a first load with PI=3 gives 3 != 0, true; a sort on page 0 gives 0 !=
            // 0, false.
            SqlDataAdapter sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(bActivations ? sActivationsSQL : sRequestsSQL, "", sortExpression, pageIndex != GridViewViewAndModify.PageIndex), sqlConn);
            dtViewAndModify = new DataTable();
            sqlData.Fill(dtViewAndModify);
            // The grid's PageIndex here is still the page shown before this call, because the new
            // one is set only below.
            lpwebfrontend.AddImageColumn(dtViewAndModify, GridViewViewAndModify.PageIndex, GridViewViewAndModify.PageSize);

            gvViewAndModify.Grid.DataSource = dtViewAndModify;
            gvViewAndModify.GenerateColumns();
            gvViewAndModify.Grid.PageIndex = pageIndex;
            gvViewAndModify.Grid.DataBind();

            LabelViewHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, bActivations ? MKLanguageCollection.textIDs.MENU_LICENCE_ACTIVATION : MKLanguageCollection.textIDs.MENU_LICENCE_REQUESTS);
            // The count covers every row loaded, not just the page shown, so 120 rows with a page
            // size of 20 still say 120.
            LabelStatus.Text = dtViewAndModify.Rows.Count + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, bActivations ? 470 : 73);

            gvViewAndModify.Grid.EditRowStyle.CssClass = "View_EditItem";
            gvViewAndModify.Grid.RowStyle.CssClass = "View_Item";
            gvViewAndModify.Grid.AlternatingRowStyle.CssClass = "View_AlternateItem";
            gvViewAndModify.Grid.HeaderStyle.CssClass = "View_Header";
            gvViewAndModify.Grid.FooterStyle.CssClass = "View_Footer";
            gvViewAndModify.Grid.PagerStyle.CssClass = "View_Pager";
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            bool showPage = true;

            lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

            lblError.Visible = false;
            lblError.Text = "";

            try
            {
                // A missing user name throws and lands in the general catch, which transfers to
                // the login just as an empty one does.
                if (Session["Username"].ToString() == "")
                {
                    // Server.Transfer ends the request with a ThreadAbortException, which the
                    // first catch rethrows so the second one does not transfer again.
                    Server.Transfer("Login.aspx?timeout=true");
                }
                else
                {
                    if (!lpwebfrontend.userloggedin.CanViewAndModify)
                    {
                        showPage = false;
                    }
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception)
            {
                // Also reached when the session holds no LPWebFrontend, since reading userloggedin
                // then throws.
                Server.Transfer("Login.aspx?timeout=true");
            }

            LPWebFrontend.LogPaging("LPWASViewAndModify.aspx");

            if (showPage)
            {
                tabs.Initialize(LPWASTabulators.Scope_ViewAndModify);
                sidebar.Initialize(lpwebfrontend.ManageMenu);
                InitAttributes();
                // without showgrid the grid shown last; a postback keeps the URL's showgrid. The
                // query string, as Params keeps the old address's after a Server.Transfer
                if (Request.QueryString["showgrid"] == "activations")
                    lpwebfrontend.iViewAndModify = LPWebFrontend.VIEW_ACTIVATIONS;
                else if (Request.QueryString["showgrid"] == "requests")
                    lpwebfrontend.iViewAndModify = LPWebFrontend.VIEW_REQUESTS;

                // Only the first request fills the grid here; on a postback the paging and sorting
                // handlers call FillGrid.
                if (!IsPostBack)
                {
                    int pageindex = 0;
                    // An unparseable PI such as abc leaves pageindex at 0, since TryParse sets it
                    // to 0 on failure.
                    if (Request.QueryString["PI"] != null && Request.QueryString["PI"] != "")
                    {
                        // the page the edit pages came from
                        Int32.TryParse(Request.QueryString["PI"], out pageindex);
                    }
                    FillGrid(pageindex, "");
                }
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }

        protected void GridViewViewAndModify_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            FillGrid(e.NewPageIndex, "");
        }

        protected void GridViewViewAndModify_Sorting(object sender, GridViewSortEventArgs e)
        {
            // A new sort starts again at the first page.
            FillGrid(0, e.SortExpression);
        }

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
