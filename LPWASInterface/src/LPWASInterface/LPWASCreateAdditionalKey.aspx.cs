/*
 * Builds the additional-key form, validates it and passes its values to
 * LPWASALGInterface.GenerateAdditionalKey, then shows the returned keys with a mailto link or the
 * error. Page_Load checks the login and the CanCreateKeys right. On the first request it fills
 * labels and lists; on a postback it restores the lists from the CreateAdditionalKeyInfo object in
 * session. The two Ajax methods run on separate page instances and share state only through that
 * session object: DetermineModules refills the lists for a project, and SelectionChange records
 * the browser's choices. Because Page_Load copies those choices before the click handler runs,
 * lbSave_Click sees them.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MKLanguageCollection;
using PelteLin.NET;
using LpWeb;
using Ajax;

namespace LPWASInterface
{
	/// <summary>
	/// Admin page (lpwascreateadditionalkey.aspx) that has the key generator make an additional key
	/// for an existing licence of a project's module and offers it as a mailto link. The project,
	/// module and installation-code-type lists are kept in session (CreateAdditionalKeyInfo) so the
	/// Ajax callbacks can refill them, as on the serial-number page.
	/// </summary>
	public class LPWASCreateAdditionalKey : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected LPWASHeader header;
		/// <summary>
		/// Initialized in Page_Load, with the tools scope and the frontend's tools menu, only when
		/// the user may create keys.
		/// </summary>
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		#region ControlFields
		protected System.Web.UI.WebControls.Image imgTool;
		protected System.Web.UI.WebControls.Label lblToolHeader;
		protected System.Web.UI.WebControls.Label lblInformation;
		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.Label lblReqInfo;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Label lblProjectname;
		protected System.Web.UI.WebControls.DropDownList ddlProjects;
		protected System.Web.UI.WebControls.Label lblModuleID;
		protected System.Web.UI.WebControls.DropDownList ddlModules;
		protected System.Web.UI.HtmlControls.HtmlTableRow trModule;
		protected System.Web.UI.WebControls.Label lblRegistrationName;
		protected System.Web.UI.WebControls.TextBox tbRegistrationName;
		protected System.Web.UI.WebControls.Label lblOrderID;
		protected System.Web.UI.WebControls.TextBox tbOrderID;
		protected System.Web.UI.WebControls.Label lblLicences;
		protected System.Web.UI.WebControls.TextBox tbLicences;
		protected System.Web.UI.WebControls.Label lblAdditionalDays;
		protected System.Web.UI.WebControls.TextBox tbAdditionalDays;
		protected System.Web.UI.WebControls.Label lblValidUntilDay;
		protected System.Web.UI.WebControls.TextBox tbValidUntilDay;
		protected System.Web.UI.WebControls.Label lblForceOnlineCheck;
		protected System.Web.UI.WebControls.CheckBox chkForceOnlineCheck;
		protected System.Web.UI.WebControls.Label lblInstCode;
		protected System.Web.UI.WebControls.DropDownList ddlInstCodeTypes;
		protected System.Web.UI.WebControls.TextBox tbInstCode;
		protected System.Web.UI.WebControls.Label lblDemoversion;
		protected System.Web.UI.WebControls.DropDownList ddlDemoversion;
		protected System.Web.UI.WebControls.LinkButton lbSave;
		protected System.Web.UI.WebControls.LinkButton lbCancel;
		protected System.Web.UI.WebControls.Label lblKeys;
		protected System.Web.UI.WebControls.HyperLink hlEmailLink;
		protected System.Web.UI.HtmlControls.HtmlForm frmCreateAdditionalKey;
		#endregion

		#region Fields
		/// <summary>
		/// The session's frontend, read from Session["LPWebFrontend"] in Page_Load and
		/// DetermineModules. It supplies the language, the projects, the logged-in user and the
		/// list fillers.
		/// </summary>
		private LPWebFrontend lpwebfrontend = null;
		/// <summary>
		/// The session's CreateAdditionalKeyInfo. Its Projects, Modules and InstCodeTypes hold the
		/// DropDownList instances that the Ajax calls change and that postbacks read back.
		/// </summary>
		private CreateAdditionalKeyInfo ckInfo = null;
		#endregion

		#region Methods
		/// <summary>
		/// Needs lpwebfrontend to be set, so it works only after Page_Load or an Ajax method has
		/// taken it from session.
		/// </summary>
		private string GetText(int id)
		{
			return LanguageCollection.getTextForID(this.lpwebfrontend.Language, id);
		}

		private void FillLabels()
		{
			LPWebFrontend.LogDebug("CreaAK: FillLabels");
			this.lblToolHeader.Text = this.GetText((int)LPMessages.lp_tool_header);
			this.lblHeader.Text = this.GetText(500);
			this.lblInformation.Text = this.GetText(501);
			this.lblProjectname.Text = this.GetText(textIDs.PROJECT) + ":";
			this.lblModuleID.Text = this.GetText(46) + ":";
			this.lblRegistrationName.Text = this.GetText(517) + ":";
			this.lblOrderID.Text = this.GetText(518) + ":";
			this.lblLicences.Text = this.GetText(519) + ":";
			this.lblAdditionalDays.Text = this.GetText(377) + ":";
			this.lblValidUntilDay.Text = this.GetText(520) + ":";
			this.lblForceOnlineCheck.Text = this.GetText(521) + ":";
			this.lblInstCode.Text = this.GetText(366) + ":";
			this.lblDemoversion.Text = this.GetText(522) + ":";
			this.lblReqInfo.Text = "=" + this.GetText(11);
			this.lbSave.Text = this.GetText(256);
			this.lbCancel.Text = this.GetText(34);
			this.hlEmailLink.Text = this.GetText(523);
		}

		private void FillCombos()
		{
			LPWebFrontend.LogDebug("CreaAK.FillCombos called");
			try
			{
				// Each list is filled first and then stored in session as the same instance, so
				// later Ajax calls change the very objects the next postback reads.
				this.lpwebfrontend.FillProjectCombo(this.ddlProjects);
				this.ckInfo.Projects = this.ddlProjects;
				// Modules and installation-code types are filled for the project that is selected
				// after the project list is filled, found by id or description.
				WebProject project = this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue);
				this.lpwebfrontend.FillModuleCombo(this.ddlModules, project, true);
				this.ckInfo.Modules = this.ddlModules;
				this.lpwebfrontend.FillInstCodeCombo(this.ddlInstCodeTypes, project, false, false, false);
				this.ckInfo.InstCodeTypes = this.ddlInstCodeTypes;
				// Demo version choices are an empty value for the "not set" text, "yes" and "no".
				// The selected value goes unchanged to the key generator.
				this.ddlDemoversion.Items.Clear();
				this.ddlDemoversion.Items.Add(new ListItem(this.GetText(2042), ""));
				this.ddlDemoversion.Items.Add(new ListItem("yes", "yes"));
				this.ddlDemoversion.Items.Add(new ListItem("no", "no"));
				// InitForm must follow the module fill, because it shows or hides the module row
				// by the item count.
				this.InitForm();
			}
			catch (Exception ex)
			{
				// A failure only logs, leaving the lists possibly partly filled, and the page
				// still renders.
				LPWebFrontend.LogError("Error while filling DropDownLists: ", ex);
			}
		}

		private void InitForm()
		{
			// The module row is hidden when the list has exactly one item; with zero or several
			// items it is shown.
			this.trModule.Style.Add(HtmlTextWriterStyle.Display, this.ddlModules.Items.Count == 1 ? "none" : "");
		}

		/// <summary>
		/// the session list's items and selection into the page's list, which is the one rendered
		/// </summary>
		private void CopyList(DropDownList from, DropDownList to)
		{
			// If FillCombos never stored a list in this session, the page's list is left as it is.
			if (from == null)
				return;
			to.Items.Clear();
			for (int i = 0; i < from.Items.Count; i++)
				to.Items.Add(from.Items[i]);
			// Copying the index keeps the choice SelectionChange stored. For example, index 2 in
			// the session list selects the third copied item here.
			to.SelectedIndex = from.SelectedIndex;
		}

		/// <summary>
		/// Refills the session's module and installation-code-type lists for the project. Runs on a
		/// new page instance without controls, so everything comes from the session.
		/// </summary>
		/// <returns>"&lt;modules&gt;#&lt;types&gt;", each a list as LPWebFrontend.DetermineModules gives
		/// it; "" on error</returns>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public string DetermineModules(string project)
		{
			try
			{
				// The page instance serving an Ajax call has no Page_Load state, so both fields
				// come from session. If CreateAdditionalKeyInfo is missing, the next line throws
				// and the catch returns "".
				this.lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
				this.ckInfo = Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
				// Selecting the project in the session list lets the next postback, which takes
				// over that list instance, keep this project.
				this.ckInfo.Projects.SelectedValue = project;
				WebProject webProject = this.lpwebfrontend.projects.getProjectByIdOrDesc(project);
				// The returned text forms the part of the result before '#'.
				string modules = this.lpwebfrontend.DetermineModules(webProject, this.ckInfo.Modules, true);
				this.lpwebfrontend.FillInstCodeCombo(this.ckInfo.InstCodeTypes, webProject, false, false, false);
				string types = "";
				// Type values are joined by '|'; for example, values 1, 2 and 5 give "1|2|5". An
				// empty type list leaves "", so the result ends in "#".
				foreach (ListItem item in this.ckInfo.InstCodeTypes.Items)
					types += (types == "" ? "" : "|") + item.Value;
				return modules + "#" + types;
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error in LPWASCreateAdditionalKey.DetermineModules (Ajax): ", ex);
				// Errors reach the Ajax caller as "" rather than as an exception.
				return "";
			}
		}

		/// <summary>
		/// Keeps the module and type chosen in the browser in the session lists, from which the next
		/// postback takes them.
		/// </summary>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public void SelectionChange(string module, string instCodeType)
		{
			try
			{
				this.ckInfo = Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
				// A value not in the list makes the setter throw. Then only the log entry is
				// written, and the type after a failed module is not stored.
				this.ckInfo.Modules.SelectedValue = module;
				this.ckInfo.InstCodeTypes.SelectedValue = instCodeType;
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error in LPWASCreateAdditionalKey.SelectionChange: ", ex);
			}
		}

		/// <summary>
		/// Runs the checks in order and stops at the first failure, showing its message in lblError.
		/// On success the text boxes hold cleaned values that GenerateAdditionalKey reads directly.
		/// </summary>
		private bool CheckInput()
		{
			int i;
			string error = "";
			// Each text box is replaced by its ValidateString result before any check, so the
			// checks and GenerateAdditionalKey see the same cleaned text.
			this.tbRegistrationName.Text = LPWebFrontend.ValidateString(this.tbRegistrationName.Text);
			this.tbOrderID.Text = LPWebFrontend.ValidateString(this.tbOrderID.Text);
			this.tbLicences.Text = LPWebFrontend.ValidateString(this.tbLicences.Text);
			this.tbAdditionalDays.Text = LPWebFrontend.ValidateString(this.tbAdditionalDays.Text);
			this.tbValidUntilDay.Text = LPWebFrontend.ValidateString(this.tbValidUntilDay.Text);
			// The installation code is upper-cased before IsValidInstCode checks it and before it
			// is passed to the generator.
			this.tbInstCode.Text = LPWebFrontend.ValidateString(this.tbInstCode.Text).ToUpper();
			// An empty licence count becomes 0, which passes the range check.
			if (this.tbLicences.Text == "")
				this.tbLicences.Text = "0";
			// The checks run in this order: a registration name is required; licences must be an
			// integer from -23328 to 23328 inclusive; additional days, if given, must be an
			// integer of at least 0; valid-until, if given, must be a date SWUtil.parseISO reads,
			// with zero ticks counting as unreadable; the installation code must pass
			// IsValidInstCode. The second additional-days test reuses i from the TryParse just
			// before it.
			if (this.tbRegistrationName.Text == "")
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", this.GetText(517));
			else if (!Int32.TryParse(this.tbLicences.Text, out i))
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.GetText(519), this.GetText(textIDs.WRONGTYPEINT));
			else if (i < -23328 || i > 23328)
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "invalid.range", this.GetText(519), "-23328", "23328");
			else if (this.tbAdditionalDays.Text != "" && !Int32.TryParse(this.tbAdditionalDays.Text, out i))
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.GetText(377), this.GetText(textIDs.WRONGTYPEINT));
			else if (this.tbAdditionalDays.Text != "" && i < 0)
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "must.be.greater.then", this.GetText(377), "-1");
			else if (this.tbValidUntilDay.Text != "" && SWUtil.parseISO(this.tbValidUntilDay.Text).Ticks == 0)
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.GetText(520), this.GetText(textIDs.WRONGTYPEDATE));
			else if (!LPWebFrontend.IsValidInstCode(this.tbInstCode.Text))
				error = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.GetText(366), this.GetText(258));
			// An empty message hides the label, so passing input clears an error shown earlier.
			this.lblError.Text = error;
			this.lblError.Visible = (error != "");
			return error == "";
		}

		/// <summary>
		/// Has the key generator make the key into the user's directory and shows it with its mailto
		/// link, or the generator's error.
		/// </summary>
		private void GenerateAdditionalKey()
		{
			string theKeys = "";
			string theError = "";
			try
			{
				// Invalid input leaves the message CheckInput showed, and no key is made.
				if (this.CheckInput())
				{
					// The generator gets the selected project, the session's user directory and
					// the current language. A session without UserDirectory throws here and is
					// only logged.
					LPWASALGInterface alg = new LPWASALGInterface(this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue), Session["UserDirectory"].ToString(), this.lpwebfrontend.Language);
					// A return of 0 means success, and theKeys and theError are filled through
					// ref. The licence text converts without error because CheckInput parsed it;
					// the type is the list's selected value, and a non-numeric one throws into the
					// catch.
					if (alg.GenerateAdditionalKey(
						this.ddlModules.SelectedValue,
						this.tbRegistrationName.Text,
						this.tbOrderID.Text,
						Convert.ToInt32(this.tbLicences.Text, 10),
						this.tbAdditionalDays.Text,
						this.tbValidUntilDay.Text,
						this.chkForceOnlineCheck.Checked,
						Convert.ToInt32(this.ddlInstCodeTypes.SelectedValue, 10),
						this.tbInstCode.Text,
						this.ddlDemoversion.SelectedValue,
						ref theKeys,
						ref theError) == 0)
					{
						this.lblKeys.Text = theKeys;
						// The mailto link comes from the same generator instance, after the key
						// was made.
						this.hlEmailLink.NavigateUrl = alg.GenerateEmailLink();
						this.hlEmailLink.Visible = true;
					}
					else
					{
						// A missing key file (3012) comes without a message.
						this.lblError.Text = theError != "" ? theError : this.GetText(330);
						this.lblError.Visible = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only logged, and the page renders without keys and without a
				// shown message.
				LPWebFrontend.LogError("Error in LPWASCreateAdditionalKey.GenerateAdditionalKey: ", ex);
			}
		}
		#endregion

		#region EventHandler
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Registration runs on every request, postbacks included, before any access check.
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASCreateAdditionalKey));
			bool hasAccess = true;

			// A missing frontend leaves null here. The access check below then throws and leads to
			// the login page.
			this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
			// Results of an earlier request are cleared first; lbSave_Click, which runs after
			// Page_Load, shows new ones.
			this.lblError.Visible = false;
			this.lblError.Text = "";
			this.lblKeys.Text = "";
			this.hlEmailLink.Visible = false;
			try
			{
				// Server.Transfer aborts the thread, so its ThreadAbortException is rethrown
				// instead of being caught as a failure and transferred again. An empty user name
				// or any session failure goes to the login page with timeout=true. A user without
				// CanCreateKeys is sent away further down.
				if (Session["Username"].ToString() == "")
					Server.Transfer("Login.aspx?timeout=true");
				else if (!this.lpwebfrontend.userloggedin.CanCreateKeys)
					hasAccess = false;
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
			LPWebFrontend.LogPaging("lpwascreateadditionalkey.aspx");
			// The session object is created once per session and reused, so the lists FillCombos
			// stored survive between requests.
			if (!(Session["CreateAdditionalKeyInfo"] is CreateAdditionalKeyInfo))
				Session["CreateAdditionalKeyInfo"] = new CreateAdditionalKeyInfo();
			this.ckInfo = Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
			if (hasAccess)
			{
				this.tabs.Initialize(LPWASTabulators.Scope_Tools);
				this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);
				// Labels and lists are filled only on the first request. On postbacks the labels
				// are not set again.
				if (!this.IsPostBack)
				{
					this.FillLabels();
					this.FillCombos();
				}
				else
				{
					// The project list is the session's instance, so the project the Ajax call
					// chose is kept; modules and types are copied into the rendered lists.
					if (this.ckInfo.Projects != null)
						this.ddlProjects = this.ckInfo.Projects;
					this.CopyList(this.ckInfo.Modules, this.ddlModules);
					this.CopyList(this.ckInfo.InstCodeTypes, this.ddlInstCodeTypes);
					// InitForm follows the copy so the module row matches the refreshed module
					// count.
					this.InitForm();
				}
			}
			else
			{
				LPWebFrontend.LogDebug("Access Denied!");
				// Server.Transfer ends the request here, so nothing after it runs.
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}

		protected void lbSave_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("CreaAK.GenerateAdditionalKey called");
			this.GenerateAdditionalKey();
		}

		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("CreaAK.Cancel called");
			// Leaves without generating a key. The session lists stay for a later visit to the
			// page.
			Server.Transfer("LPWASTools.aspx");
		}
		#endregion
	}
}
