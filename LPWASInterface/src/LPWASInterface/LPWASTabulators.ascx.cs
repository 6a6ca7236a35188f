/*
 * Builds a page's tab strip of three tabs (reports, view and modify, tools) that link to sibling
 * pages, with the tab for the current scope given its own CSS classes and an underline bar styled
 * to match. Page_Load reads the frontend object from the session, calls Generate to refill divTabs
 * and divTabBottom, then sets the help link and logout texts. Initialize must run before
 * Page_Load; otherwise the fields keep their defaults, scope 0 (report) and enabled false, and the
 * links render disabled.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MKLanguageCollection;
using LpWeb;

namespace LPWASInterface
{
    /// <summary>
    /// Tabulatoren
    /// </summary>
    public class LPWASTabulators : System.Web.UI.UserControl
    {
		/// <summary>
		/// Generate compares against these values; any other scope highlights no tab and leaves the
		/// underline cell without a class.
		/// </summary>
		public const int Scope_Report = 0;
		public const int Scope_ViewAndModify = 1;
        public const int Scope_Tools = 2;

        protected HtmlGenericControl divTabs;
        protected HyperLink hlHelp;
        protected LinkButton lbLogout;
        protected HtmlTable tblTabs;
        protected HtmlGenericControl divTabBottom;

		private int scope;
        private bool enabled;
        private LPWebFrontend lpwebfrontend;

		/// <summary>
		/// With only a scope given, the links stay enabled; passing false renders all three links
		/// disabled.
		/// </summary>
		public void Initialize(int scope) { Initialize(scope, true); }
        public void Initialize(int scope, bool enabled)
        {
			this.scope       = scope;
            this.enabled     = enabled;
		}

        /// <summary>
        /// Each tab is two cells: a 10px left cell, and a right cell holding the link plus three
        /// spacers. Only the active tab gets scope-specific classes, and an inactive tools tab uses
        /// TabLast instead of TabRight. For example, scope 1 gives TabLeft/TabRight,
        /// TabLeftView/TabRightView, TabLeft/TabLast and TabBottomView.
        /// </summary>
        public void Generate(bool isIE)
        {
			HtmlGenericControl container=new HtmlGenericControl("div");
			container.ID="container";
			container.Attributes.Add("name",this.ID+"_container");
			HtmlTable tbl=new HtmlTable();
            tbl.Height = "3%";
			tbl.CellPadding=0;
			tbl.CellSpacing=0;
            tbl.BgColor = "#ffffff";
			tbl.Attributes.Add("style","margin:0px;");
			tbl.Border=0;
			HtmlTableRow tr;
			HtmlTableCell tc;

			tr=new HtmlTableRow();
			// The second assignment replaces the first, so the row height ends as 3%.
			tr.Height="25px"; tr.Height="3%";

			// alles links bis "Berichte"
			tc=new HtmlTableCell("td");
			tc.Height = "3%";
			tc.InnerHtml="&nbsp;";
			tr.Controls.Add(tc);
			// Berichte
			tc=new HtmlTableCell("td");
			tc.Width="10px";
			if(scope==Scope_Report) tc.Attributes.Add("class","TabLeftReport");
			else tc.Attributes.Add("class","TabLeft");
			tc.InnerHtml="&nbsp;";
			tr.Controls.Add(tc);
			tc=new HtmlTableCell("td");
			if(scope==Scope_Report) tc.Attributes.Add("class","TabRightReport");
			else tc.Attributes.Add("class","TabRight");
			tc.InnerHtml="&nbsp;";
			HyperLink link=new HyperLink();
			link.ID="HyperLinkReports";
			link.CssClass="TabLink";
			link.NavigateUrl="../LPWASReports.aspx";
			// The label comes from the language collection for the frontend's language, so
			// lpwebfrontend must already be loaded from the session, as Page_Load does before
			// calling Generate.
			link.Text=LanguageCollection.getTextForID(lpwebfrontend.Language,textIDs.REPORTS); // Berichte
			link.Enabled=enabled;
			tc.Controls.Add(link);
			// Each read of Blank creates a new element, so these three calls add three separate
			// spacers.
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tr.Controls.Add(tc);
			// Sicht & Manipulation
			tc=new HtmlTableCell("td");
			tc.Width="10px";
			if(scope==Scope_ViewAndModify) tc.Attributes.Add("class","TabLeftView");
			else tc.Attributes.Add("class","TabLeft");
			tc.InnerHtml="&nbsp;";
			tr.Controls.Add(tc);
			tc=new HtmlTableCell("td");
			if(scope==Scope_ViewAndModify) tc.Attributes.Add("class","TabRightView");
			else tc.Attributes.Add("class","TabRight");
			tc.InnerHtml="&nbsp;";
			link=new HyperLink();
			link.ID="HyperLinkViewAndModify";
			link.CssClass="TabLink";
			link.NavigateUrl="../LPWASViewAndModify.aspx";
			link.Text=LanguageCollection.getTextForID(lpwebfrontend.Language,26); // Sicht&Manipulation
			link.Enabled=enabled;
			tc.Controls.Add(link);
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tr.Controls.Add(tc);
			// Tools
			tc=new HtmlTableCell("td");
			tc.Width="10px";
			if(scope==Scope_Tools) tc.Attributes.Add("class","TabLeftTools");
			else tc.Attributes.Add("class","TabLeft");
			tc.InnerHtml="&nbsp;";
			tr.Controls.Add(tc);
			tc=new HtmlTableCell("td");
			if(scope==Scope_Tools) tc.Attributes.Add("class","TabRightTools");
			else tc.Attributes.Add("class","TabLast");
			tc.InnerHtml="&nbsp;";
			link=new HyperLink();
			link.ID="HyperLinkTools";
			link.CssClass="TabLink";
			link.NavigateUrl="../LPWASTools.aspx";
			link.Text=LanguageCollection.getTextForID(lpwebfrontend.Language,28); // Tools
			link.Enabled=enabled;
			tc.Controls.Add(link);
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tc.Controls.Add(Blank);
			tr.Controls.Add(tc);

			// bis rechts
			tc=new HtmlTableCell("td");
			// This filler cell takes the remaining width to the right of the tabs.
			tc.Width="*%";
			tc.InnerHtml="&nbsp;";
			tr.Controls.Add(tc);
			tbl.Controls.Add(tr);

			// Unterlinie
			HtmlTable tbl1=new HtmlTable();
			tbl1.Width="100%";
			tbl1.CellPadding=0;
			tbl1.CellSpacing=0;
            tbl1.BgColor = "#ffffff";
			tbl1.Attributes.Add("style","margin:0px;");
			tbl1.Border=0;
			tr=new HtmlTableRow();
			tc=new HtmlTableCell("td");
			tc.Width="100%";
			tc.Height="2%";
			tc.InnerHtml="&nbsp;";
			// This sets the underline's class from the same scope, so the bar matches the
			// highlighted tab's colours.
			switch(scope)
			{
				case Scope_Report:
					tc.Attributes.Add("class","TabBottomReport");
					break;
				case Scope_ViewAndModify:
					tc.Attributes.Add("class","TabBottomView");
					break;
				case Scope_Tools:
					tc.Attributes.Add("class","TabBottomTools");
					break;
			}

			// calc tab background color IE bug solution
			if(isIE)
			{
				switch(scope)
				{
					case Scope_Report:
						tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage,"url(pagecontent/img/tabs/tabs_report_back.jpg)");
						break;

					case Scope_ViewAndModify:
						tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage,"url(pagecontent/img/tabs/tabs_view_back.jpg)");
						break;

					case Scope_Tools:
						tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage,"url(pagecontent/img/tabs/tabs_tools_back.jpg)");
						break;
				}
			}

			tr.Controls.Add(tc);
			tbl1.Controls.Add(tr);

			container.Controls.Add(tbl);
			// Clearing first keeps a second call to Generate from adding a duplicate tab strip.
			divTabs.Controls.Clear();
			divTabs.Controls.Add(container);
			divTabBottom.Controls.Clear();
			divTabBottom.Controls.Add(tbl1);
		}

		private HtmlGenericControl Blank
		{
			get
			{
				HtmlGenericControl g=new HtmlGenericControl("b");
				g.InnerHtml="&nbsp;";
				return g;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			lpwebfrontend=(LPWebFrontend)Session["LPWebFrontend"];

			// The browser name is lowercased and searched for "ie"; any name containing those
			// letters counts as IE, e.g. "IE" becomes "ie" and yields true.
			Generate(Request.Browser.Browser.ToLower().IndexOf("ie")==-1?false:true);
			hlHelp.Target="_blank";
			hlHelp.CssClass="HeaderLink";
			hlHelp.NavigateUrl=LPWebFrontend.HelpLink;
			hlHelp.Text=LanguageCollection.getTextForID(lpwebfrontend.Language,285);
			lbLogout.Text=LanguageCollection.getTextForID(lpwebfrontend.Language,152);
		}

		protected void Logout_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("Logout");
			// Abandon ends the session after the request; Session_End then deletes the session's
			// UserDirectory, so the values are not cleared before.
			Session.Abandon();
			// Server.Transfer renders Login.aspx within the same request, without a client
			// redirect.
			Server.Transfer("Login.aspx");
		}
	}
}
