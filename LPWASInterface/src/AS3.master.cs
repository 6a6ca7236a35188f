/*
 * Builds the shared frame around each page. On every load it registers the Ajax handler type,
 * takes the front-end object stored in session and initializes the tab strip from Theme. It then
 * loads the sidebar with the menu that matches that Theme. In the view-and-modify scope it also
 * sizes the sidebar and main panel from a session flag, so the collapsed or expanded state carries
 * over between requests.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI.WebControls;
using LPWASInterface;
using LpWeb;

public class AS3 : System.Web.UI.MasterPage
{
    protected global::LPWASInterface.GlobalClass ApplicationInstance { get { return (global::LPWASInterface.GlobalClass)this.Context.ApplicationInstance; } }
    protected DefaultProfile Profile { get { return (global::System.Web.Profile.DefaultProfile)this.Context.Profile; } }

    LPWebFrontend lpwebfrontend;

    /// <summary>
    /// Page_Load reads this value, so it must be assigned before that event runs; if nothing
    /// assigns it, it stays 0.
    /// </summary>
    private int iTheme;

    public int Theme
    {
        get { return iTheme; }
        set { iTheme = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //register the ajax type
        Ajax.Utility.RegisterTypeForAjax(typeof(LPWASInterface.LPWASAjaxHandler));

        lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
        // The sidebar defaults to shown; the Scope_ViewAndModify case reads this entry with ToString(), so it must be
        // set before that point.
        if (Session["ShowLPWASSidebar"] == null)
            Session.Add("ShowLPWASSidebar", "true");
        tabs.Initialize(Theme);
        // A Theme that matches none of the three cases leaves the sidebar uninitialized.
        switch (Theme)
        {
            case LPWASTabulators.Scope_Report:
                sidebar.Initialize(lpwebfrontend.ReportsMenu, true, true);
                break;

            case LPWASTabulators.Scope_ViewAndModify:
                // Only the exact string "false" collapses the sidebar; any other value, including
                // the "true" default, takes the expanded branch.
                if (Session["ShowLPWASSidebar"].ToString() == "false")
                {
                    sidebar.Initialize(lpwebfrontend.ManageMenu, true, true);
                    // In the collapsed layout the sidebar is 0px wide and the main panel is 98%.
                    // The expanded branch uses 174px and 84%, and the resize bar's class switches
                    // between enlarge and reduce to match.
                    sb.Style.Add(HtmlTextWriterStyle.Width, "0px");
                    mp.Style.Add(HtmlTextWriterStyle.Width, "98%");
                    sb.Attributes.Add("class", "menuhidden");
                    ResizeBarImgCell.Attributes.Add("class", "ResizeBarImgEnlarge");
                }
                else
                {
                    sidebar.Initialize(lpwebfrontend.ManageMenu, true, false);
                    sb.Style.Add(HtmlTextWriterStyle.Width, "174px");
                    mp.Style.Add(HtmlTextWriterStyle.Width, "84%");
                    sb.Attributes.Add("class", "menu");
                    ResizeBarImgCell.Attributes.Add("class", "ResizeBarImgReduce");
                }
                break;

            case LPWASTabulators.Scope_Tools:
                sidebar.Initialize(lpwebfrontend.ToolsMenu, true, true);
                break;
        }
    }

    protected System.Web.UI.WebControls.ContentPlaceHolder head;

    protected LPWASInterface.LPWASHeader header;

    protected LPWASInterface.LPWASTabulators tabs;

    protected LPWASInterface.LPWASSidebar sidebar;

    protected System.Web.UI.HtmlControls.HtmlGenericControl sb;

    protected System.Web.UI.HtmlControls.HtmlGenericControl ResizeBarImgCell;

    protected System.Web.UI.WebControls.ContentPlaceHolder cphMainPage;

    protected System.Web.UI.HtmlControls.HtmlGenericControl mp;

    protected System.Web.UI.HtmlControls.HtmlForm frmAS3;
}
