using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace LPWASInterface
{
	/// <summary>
	/// Sidebar: the entries of one menu beside a bar that collapses and expands them.
	/// </summary>
	public class LPWASSidebar : System.Web.UI.UserControl
	{
		protected HtmlGenericControl divSidebar;

		private LPWASMenuItems menu;
		private bool enabled;
		private bool collapsed;

		/// <summary>
		/// Entries are links and the sidebar is expanded unless the user collapsed it.
		/// </summary>
		public void Initialize(LPWASMenuItems menu) { Initialize(menu, true, false); }
		/// <summary>
		/// Only stores the values; they take effect when Generate runs, which Page_Load does on
		/// every load. Disabled entries are plain text; collapsed starts the sidebar collapsed.
		/// </summary>
		public void Initialize(LPWASMenuItems menu, bool enabled, bool collapsed)
		{
			this.menu      = menu;
			this.enabled   = enabled;
			this.collapsed = collapsed;
		}

		public void Generate()
		{
			// Collapsed as asked by the page or as the user left it (LPWASAjaxHandler.ShowSideBar).
			bool hidden = collapsed || (Session["ShowLPWASSidebar"] as string) == "false";
			HtmlTable tbl = new HtmlTable();
			tbl.CellPadding = 0;
			tbl.CellSpacing = 0;
			tbl.Border = 0;
			tbl.Attributes.Add("class", "Sidebar");
			HtmlTableRow tr = new HtmlTableRow();

			HtmlTableCell tc = new HtmlTableCell("td");
			tc.Attributes.Add("class", hidden ? "menuhidden" : "menu");
			for (int i = 0; menu != null && i < menu.Count; i++)
			{
				LPWASMenuItem mi = menu.Get(i);
				HtmlGenericControl entry = new HtmlGenericControl("div");
				if (enabled)
				{
					HyperLink link = new HyperLink();
					link.Text = mi.Text;
					link.NavigateUrl = mi.Url;
					link.Target = mi.Target;
					link.ToolTip = mi.Description;
					entry.Controls.Add(link);
				}
				else
				{
					Label label = new Label();
					label.Text = mi.Text;
					entry.Controls.Add(label);
				}
				tc.Controls.Add(entry);
			}
			tr.Cells.Add(tc);

			// The bar's script (LPWASSidebar.ascx) switches the classes of its row and stores the state.
			tc = new HtmlTableCell("td");
			tc.Attributes.Add("class", hidden ? "ResizeBarImgEnlarge" : "ResizeBarImgReduce");
			tc.Attributes.Add("onclick", "LPWASSidebarShow(this.parentNode, this.className == 'ResizeBarImgEnlarge')");
			tc.InnerHtml = "&nbsp;";
			tr.Cells.Add(tc);
			tbl.Rows.Add(tr);

			divSidebar.Controls.Clear();
			divSidebar.Controls.Add(tbl);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			Generate();
		}
	}
}
