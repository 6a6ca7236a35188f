/*
 * Serves a page where a user with key-creation rights generates one to ten serial numbers for a
 * chosen project and module, optionally storing each one in the database as a manual activation.
 * Page_Load checks the session login and rights. On first load it fills labels and combos; on
 * postback it restores the module list from the CreateSerialnumberInfo held in session. The two
 * Ajax methods read that same session object, so they depend on Page_Load having stored it and on
 * FillCombos having filled it. Saving runs CheckInput, which normalises the text boxes and rejects
 * bad numbers, and then calls the generator once per requested serial.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using MKLanguageCollection;
using System.Drawing;
using System.Web.UI.HtmlControls;
using LpWeb;
using Ajax;

namespace LPWASInterface
{
	public class LPWASCreateSerialnumber : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected LPWASHeader header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		#region ControlFields
		protected System.Web.UI.WebControls.Image imgTool;
		protected System.Web.UI.WebControls.Label lblToolHeader;
		protected System.Web.UI.WebControls.Label lblInformation;
		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.Label lblReqInfo;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.Label lblProjectname;
		protected System.Web.UI.WebControls.DropDownList ddlProjects;
		protected System.Web.UI.WebControls.Label lblModuleID;
		protected System.Web.UI.WebControls.DropDownList ddlModules;
		protected System.Web.UI.HtmlControls.HtmlTableRow trModule;
		protected System.Web.UI.WebControls.Label lblAdditionalDays;
		protected System.Web.UI.WebControls.TextBox tbAdditionalDays;
		protected System.Web.UI.WebControls.Label lblAmount;
		protected System.Web.UI.WebControls.TextBox tbAmount;
		protected System.Web.UI.HtmlControls.HtmlTableRow trAmount;
		protected System.Web.UI.WebControls.Label lblStoreInDB;
		protected System.Web.UI.WebControls.CheckBox chkStoreInDB;
		protected System.Web.UI.WebControls.Label lblNumberOfSNs;
		protected System.Web.UI.WebControls.DropDownList ddlNumberOfSNs;
		protected System.Web.UI.WebControls.Label lblActivationHeader;
		protected System.Web.UI.WebControls.Label lblIsLocked;
		protected System.Web.UI.WebControls.CheckBox chkIsLocked;
		protected System.Web.UI.WebControls.Label lblMaxTries;
		protected System.Web.UI.WebControls.TextBox tbMaxTries;
		protected System.Web.UI.WebControls.RegularExpressionValidator revMaxTries;
		protected System.Web.UI.WebControls.Label lblExternalGroup;
		protected System.Web.UI.WebControls.TextBox tbExternalGroup;
		protected System.Web.UI.WebControls.Label lblExternalID;
		protected System.Web.UI.WebControls.TextBox tbExternalID;
		protected System.Web.UI.WebControls.Label lblNotice;
		protected System.Web.UI.WebControls.TextBox tbNotice;
		protected System.Web.UI.WebControls.LinkButton lbSave;
		protected System.Web.UI.WebControls.LinkButton lbCancel;
		protected System.Web.UI.WebControls.Label lblKeys;
		protected System.Web.UI.HtmlControls.HtmlForm frmCreateSerialnumber;
		#endregion

		#region Fields
		/// <summary>
		/// Session-held frontend object that supplies the language, projects, logged-in user and
		/// combo filling; Page_Load sets it, and each Ajax method reloads it from session itself.
		/// </summary>
		private LPWebFrontend lpwebfrontend = null;
		/// <summary>
		/// Points at the object stored under the session key CreateSerialnumberInfo; FillCombos
		/// puts the page's two drop-down lists into it, and postbacks and Ajax calls read them back
		/// from there.
		/// </summary>
		private CreateSerialnumberInfo csInfo = null;
		#endregion

		#region Properties
		protected System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return (System.Web.Profile.DefaultProfile)this.Context.Profile;
			}
		}

		protected GlobalClass ApplicationInstance
		{
			get
			{
				return (GlobalClass)this.Context.ApplicationInstance;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets every caption, link text and validator message from the language collection in the
		/// frontend's language; Page_Load calls it only on the first, non-postback load.
		/// </summary>
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("CreaSN: FillLabels");
			this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,(int)LPMessages.lp_tool_header);
			this.lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.PROJECT) + ":";
			this.lblModuleID.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,46) + ":";
			this.lblAdditionalDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,377) + ":";
			this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,320);
			this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,321);
			this.lblStoreInDB.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,334);
			this.lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,256);
			this.lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,34);
			this.lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,345) + ":";
			this.lblIsLocked.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.ISLOCKED) + ":";
			this.lblMaxTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,36) + ":";
			this.lblExternalGroup.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,87) + ":";
			this.lblExternalID.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,88) + ":";
			this.lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,135) + ":";
			// The validator message is built by passing the max-tries caption and the
			// wrong-integer text to the wrong.type error template.
			this.revMaxTries.ErrorMessage = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,36), MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.WRONGTYPEINT));
			this.lblNumberOfSNs.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,346) + ":";
		}

		/// <summary>
		/// Fills projects first, then modules for the selected project, then lets InitForm set row
		/// visibility, and finally the count list; any exception is logged and leaves the remaining
		/// steps undone.
		/// </summary>
		private void FillCombos()
		{
			LPWebFrontend.LogDebug("ManReqs.FillCombos called");
			try 
			{
				this.lpwebfrontend.FillProjectCombo(this.ddlProjects);
				// Stores the filled controls in the session holder so postbacks and the Ajax
				// methods can rebuild or change the lists later.
				this.csInfo.Projects = this.ddlProjects;
				// The module list depends on the project selection that FillProjectCombo leaves,
				// so these two fills must stay in this order.
				this.lpwebfrontend.FillModuleCombo(this.ddlModules, this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue), true);
				this.csInfo.Modules = this.ddlModules;
				// InitForm reads both selections, so it has to run after both combos are filled.
				this.InitForm();
				this.ddlNumberOfSNs.Items.Clear();
				// Offers 1 to 10 serials per save; GenerateSerialnumber loops that many times.
				for (int i = 1; i <= 10; i++)
				{
					this.ddlNumberOfSNs.Items.Add(new ListItem(i.ToString(), i.ToString()));
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error while filling DropDownLists: ", ex);
			}
		}

		/// <summary>
		/// Shows or hides the module row and the amount row and sets the store checkbox, all from
		/// the current project and module selections.
		/// </summary>
		private void InitForm()
		{
			// A single module entry leaves nothing to choose, so the module row is hidden.
			if (this.ddlModules.Items.Count == 1)
				this.trModule.Style.Add(HtmlTextWriterStyle.Display, "none");
			else
				this.trModule.Style.Add(HtmlTextWriterStyle.Display,"");
			// DisplayAmount returns "#caption:" for module types that need an amount, "none#" for
			// the others and "" on error.
			string displayed = this.DisplayAmount(this.ddlProjects.SelectedValue, LPWebFrontend.AcquireModuleID(this.ddlModules.SelectedValue));
			if (displayed == "" || displayed.StartsWith("none"))
			{
				this.trAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
				this.lblAmount.Text = "";
			}
			else
			{
				this.trAmount.Style.Add(HtmlTextWriterStyle.Display, "");
				// For "#Count:", Split('#') yields "" and "Count:", so index 1 is the caption
				// shown next to the amount box.
				this.lblAmount.Text = displayed.Split('#')[1];
			}
			// If the project requires stored keys, the store option is forced on and cannot be
			// unchecked; otherwise the user may change it.
			if (this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue).StoreKey == true)
			{
				this.chkStoreInDB.Checked = true;
				this.chkStoreInDB.Enabled = false;
			}
			else
				this.chkStoreInDB.Enabled = true;
		}

		/// <summary>
		/// Encodes the amount caption as text. For module types 1, 2, 3, 5 and 6 it looks up text
		/// ID "35" plus the type, e.g. type 1 gives 351, and returns "#" + text + ":". Any other
		/// type returns "none#". Callers tell the cases apart by the leading "none" or by the part
		/// after '#'.
		/// </summary>
		private string DisplayAmount(string project, string moduleid)
		{
			string description, moduletype, displayAmount;
			try
			{
				LPWebFrontend.LogDebug("LPWASCreateSerialnumber.NeedAmount called for " + project + " / " + moduleid);
				// Any exception here, such as an unknown project or module, ends in the catch
				// below.
				moduletype = this.lpwebfrontend.projects.getProjectByIdOrDesc(project).Modules[moduleid].ModuleType;
				description = "35" + moduletype;		// 353, 355 and 356 are description for limited licences
				switch (moduletype)
				{
					case "1":
					case "2":
					case "3":
					case "5":
					case "6":
						displayAmount = "#" + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,Convert.ToInt32(description, 10)) + ":";
						break;
					default:
						displayAmount = "none#";
						break;
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error in LPWASCreateSerialnumber.NeedAmount: ", ex);
				// An empty result has no '#'. InitForm hides the amount row for it; a caller doing
				// Split('#')[1] on it throws.
				displayAmount = "";
			}
			return displayAmount;
		}

		/// <summary>
		/// Ajax entry point for a project change. It rebuilds the session-held module list for the
		/// new project and returns the frontend's module data, a '#', and the DisplayAmount string
		/// for the first module. For a first module of type 1 the result is the module data
		/// followed by "##" and the text for 351 with a colon.
		/// </summary>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public string DetermineModules(string project)
		{
			string theRet = "";
			#region messy, but works
			try
			{
				// Loads state from session instead of using the page's fields; if the session
				// entry is missing, csInfo is null, the next line throws and the result is "".
				this.lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
				this.csInfo = Session["CreateSerialnumberInfo"] as CreateSerialnumberInfo;
				this.ddlModules = this.csInfo.Modules;
				// Empties the stored module list so the frontend refills it for the new project.
				this.ddlModules.Items.Clear();
				this.ddlProjects = this.csInfo.Projects;
				// Records the new project on the stored project list, so a later postback sees it
				// through csInfo.Projects.
				this.ddlProjects.SelectedValue = project;
				WebProject webProject = this.lpwebfrontend.projects.getProjectByIdOrDesc(project);
				theRet = this.lpwebfrontend.DetermineModules(webProject, this.ddlModules, true);
				// Items[0] throws when the project has no modules, and the catch turns that into
				// "".
				theRet = theRet + "#" + this.DisplayAmount(project, LPWebFrontend.AcquireModuleID(this.ddlModules.Items[0].Value));
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Error in DetermineModules (Ajax): ", ex);
				theRet = "";
			}
			#endregion
			return theRet;
		}

		/// <summary>
		/// Ajax entry point for a module change. It records the selection on the session-held
		/// module list, so Page_Load restores it on the next postback, and returns the
		/// DisplayAmount string for that module, or "" on any exception.
		/// </summary>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public string ModuleChange(string project, string module)
		{
			try
			{
				this.lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
				this.csInfo = Session["CreateSerialnumberInfo"] as CreateSerialnumberInfo;
				this.ddlModules = this.csInfo.Modules;
				this.ddlModules.SelectedValue = module;
				return this.DisplayAmount(project, LPWebFrontend.AcquireModuleID(module));
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Error in LPWASCreateSerialnumber.ModuleChange: ", ex);
				return "";
			}
		}

		/// <summary>
		/// Checks fields in a fixed order: additional days, amount, then max tries. Each text box
		/// is first passed through ValidateString and written back. The first failing check fills
		/// lblError and returns false, so later fields are left unprocessed.
		/// </summary>
		private bool CheckInput()
		{
			string theAmount = "";
			int check;
			// validate
			this.tbAdditionalDays.Text = LPWebFrontend.ValidateString(this.tbAdditionalDays.Text);
			// check Additional Days
			check = this.CheckAdditionalDays();
			// Codes from CheckAdditionalDays: -1 means the text is not an integer, -2 means it is
			// negative.
			if (check == -1)
			{
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.lblAdditionalDays.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.WRONGTYPEINT));
				this.lblError.Visible = true;
				return false;
			}
			else if (check == -2)
			{
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "must.be.greater.then", this.lblAdditionalDays.Text.Replace(":", ""), "-1");
				this.lblError.Visible = true;
				return false;
			}
			this.tbAmount.Text = LPWebFrontend.ValidateString(this.tbAmount.Text);
			// check Amount
			theAmount = this.DisplayAmount(this.ddlProjects.SelectedValue, LPWebFrontend.AcquireModuleID(this.ddlModules.SelectedValue));
			// CheckAmount may rewrite tbAmount: to "1" when no amount applies, or to "0" when the
			// box is empty.
			check = this.CheckAmount(theAmount);
			if (check == -1)
			{
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", theAmount.Split('#')[1].Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.WRONGTYPEINT));
				this.lblError.Visible = true;
				return false;
			}
			else if (check == -2)
			{
				// The bounds in this message are given as text and match the limits tested in
				// CheckAmount.
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "invalid.range", theAmount.Split('#')[1].Replace(":", ""), "-23328", "23328");
				this.lblError.Visible = true;
				return false;
			}
			// check ExternalGroup, ExternalID, MaxTries, Notice
			this.tbExternalGroup.Text = LPWebFrontend.ValidateString(this.tbExternalGroup.Text);
			this.tbExternalID.Text = LPWebFrontend.ValidateString(this.tbExternalID.Text);
			this.tbMaxTries.Text = LPWebFrontend.ValidateString(this.tbMaxTries.Text);
			check = this.CheckMaxTries();
			if (check == -1)
			{
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.lblMaxTries.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,textIDs.WRONGTYPEINT));
				this.lblError.Visible = true;
				return false;
			}
			else if (check == -2)
			{
				// Max tries has to be at least 1, because CheckMaxTries rejects 0 and below.
				this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "must.be.greater.then", this.lblMaxTries.Text.Replace(":", ""), "0");
				this.lblError.Visible = true;
				return false;
			}
			// Notice is only passed through ValidateString; no other rule applies to it.
			this.tbNotice.Text = LPWebFrontend.ValidateString(this.tbNotice.Text);
			return true;
		}

		/// <summary>
		/// Returns 0 for an empty box or a value of 0 or more, and -2 for a negative integer, e.g.
		/// "-3". Returns -1 when Convert.ToInt32 throws, e.g. for "abc" or a value beyond the int
		/// range.
		/// </summary>
		private int CheckAdditionalDays()
		{
			try
			{
				if (this.tbAdditionalDays.Text != "" && Convert.ToInt32(this.tbAdditionalDays.Text) < 0)
				{
					return -2;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception)
			{
				LPWebFrontend.LogDebug("CreaAK.CheckAdditionalLicences: tbAdditionalDays.Text is no valid integer");
				return -1;
			}
		}

		/// <summary>
		/// Returns 0 when the amount is valid, -1 for non-integer text and -2 outside
		/// -23328..23328. An empty box becomes "0" and passes. When the module type needs no
		/// amount, the box is set to "1" without any check. Example: "30000" gives -2 and "12x"
		/// gives -1.
		/// </summary>
		private int CheckAmount(string displayAmount)
		{
			try
			{
				if (displayAmount.StartsWith("none")) // no amount field is displayed => set it to 1 because old f$ will handle it...
				{
					this.tbAmount.Text = "1";
					return 0;
				}
				if (this.tbAmount.Text == "")
					this.tbAmount.Text = "0";
				if (System.Convert.ToInt32(this.tbAmount.Text) < -23328 || System.Convert.ToInt32(this.tbAmount.Text) > 23328)
				{
					return -2;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception)
			{
				LPWebFrontend.LogDebug("CreaAK.CheckAmount: tbAmount.Text is no valid integer");
				return -1;
			}
		}

		/// <summary>
		/// Returns 0 for an empty box or a positive integer, -2 for 0 or a negative value, and -1
		/// when the text is not an integer. An empty box leaves MaxTries unset in
		/// GenerateSerialnumber.
		/// </summary>
		private int CheckMaxTries()
		{
			try
			{
				if (this.tbMaxTries.Text != "" && Convert.ToInt32(this.tbMaxTries.Text) <= 0)
				{
					return -2;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception)
			{
				LPWebFrontend.LogDebug("CreaAK.CheckLicenceDays: tbCheckLicenceDays.Text is no valid integer");
				return -1;
			}
		}
		#endregion

		#region EventHandler
		/// <summary>
		/// Registers the Ajax types, then checks the session. A username that is empty or cannot be
		/// read sends the user to the login page, and a user without CanCreateKeys is sent to the
		/// tools page. A CreateSerialnumberInfo is put in session before any branch uses csInfo.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASCreateSerialnumber));
			bool hasAccess = true;

			// A null session entry passes this cast; the rights check below then throws, and the
			// catch sends the user to the login page.
			this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
			this.lblError.Visible = false;
			this.lblInfo.Visible = false;
			this.lblError.Text = "";
			try
			{
				// Server.Transfer ends the request with ThreadAbortException; the catch below
				// rethrows it so the general catch does not transfer a second time.
				if (Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
				else
				{
					if (!this.lpwebfrontend.userloggedin.CanCreateKeys)
						hasAccess = false;
				}
			}
			catch(ThreadAbortException) { throw; }
			catch(Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
			LPWebFrontend.LogPaging("LPWASCreateSerialnumber.aspx");
			// Creates the session holder on the first request and reuses it afterwards, so
			// postbacks and Ajax calls share one object.
			if (!(Session["CreateSerialnumberInfo"] is CreateSerialnumberInfo))
			{
				this.csInfo = new CreateSerialnumberInfo();
				Session.Add("CreateSerialnumberInfo", this.csInfo);
			}
			else
			{
				this.csInfo = Session["CreateSerialnumberInfo"] as CreateSerialnumberInfo;
			}
			if (hasAccess)
			{
				this.tabs.Initialize(LPWASTabulators.Scope_Tools);
				this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);
				if (!this.IsPostBack)
				{
					this.FillLabels();
					this.FillCombos();
					// The amount box starts at 1 on first display.
					this.tbAmount.Text = "1";
				}
				else
				{
					// On postback the stored project control replaces the page's own control. The
					// module items are then copied from the stored list, so lists rebuilt by
					// DetermineModules and selections made by ModuleChange carry into this
					// request.
					if (this.csInfo.Projects != null)
						this.ddlProjects = this.csInfo.Projects;
					if (this.csInfo.Modules != null)
					{
						this.ddlModules.Items.Clear();
						for (int i = 0; i < this.csInfo.Modules.Items.Count; i++)
						{
							this.ddlModules.Items.Add(this.csInfo.Modules.Items[i]);
						}
						// The selection index is restored only after the items are copied, since
						// it refers to their positions.
						this.ddlModules.SelectedIndex = this.csInfo.Modules.SelectedIndex;
					}
					// Recomputes row visibility and the store checkbox for the restored
					// selections.
					this.InitForm();
				}
			}
			else
			{
				LPWebFrontend.LogDebug("Access Denied!");
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}

		protected void lbSave_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("CreaSN.GenerateSerialnumber called");
			this.GenerateSerialnumber();
		}

		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("CreaSN.Cancel called");
			Server.Transfer("LPWASTools.aspx");
		}

		#endregion

		#region Key Generation

		/// <summary>
		/// Runs CheckInput, then asks the generator for as many serials as ddlNumberOfSNs names,
		/// appending each to lblKeys with &lt;br/&gt; between them. When the store box is checked,
		/// each serial is also inserted as a manual activation. A generator failure stops the loop,
		/// shows the text returned in theKey as the error and clears the list. Any exception inside
		/// the try is only logged.
		/// </summary>
		private void GenerateSerialnumber()
		{
			// The generator object is built before the try, so an exception here, e.g. from a
			// missing UserDirectory session entry, is not handled by this method.
			LPWASALGInterface alg = new LPWASALGInterface(this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue), Session["UserDirectory"].ToString(), this.lpwebfrontend.Language);
			string theSerial = "";
			string theKey = "";
			ManualActivation activation;
			int result = 0;
			int amount = 0;

			try
			{
				if (this.CheckInput())
				{
					this.lblKeys.Text = "";
					// The count comes from ddlNumberOfSNs, 1 to 10.
					amount = Convert.ToInt32(this.ddlNumberOfSNs.SelectedValue, 10);
					for (int i = 0; i < amount; i++)
					{
						// A return of 0 means success; on any other value the text in theKey is
						// shown in lblError below.
						if (alg.GenerateSerialNumber(
							this.ddlModules.SelectedValue,
							Request.UserHostName,
							Request.UserHostName,
							Convert.ToInt32(this.tbAmount.Text, 10),
							this.tbAdditionalDays.Text,
							ref theSerial,
							ref theKey) == 0)
						{
							if (this.chkStoreInDB.Checked)
							{
								activation = new ManualActivation();
								activation.Project = this.lpwebfrontend.projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue).ProjectID;
								activation.ModuleId = LPWebFrontend.AcquireModuleID(this.ddlModules.SelectedValue);
								// The stored key is derived from the serial through AcquireKey.
								activation.Key = LPWebFrontend.AcquireKey(theSerial);
								activation.KeyType = PelteLin.NET.SWConst.myKeyType.MAKey;
								activation.ExternalGroup = this.tbExternalGroup.Text;
								activation.ExternalId = this.tbExternalID.Text;
								activation.IsLocked = this.chkIsLocked.Checked;
								if (this.tbMaxTries.Text != "")
									activation.MaxTries = Convert.ToInt32(this.tbMaxTries.Text, 10);
								activation.Notice = this.tbNotice.Text;
								result = activation.InsertIntoDB(this.lpwebfrontend.userloggedin.Alias);
								// Codes -1 and -2 show their own texts, and other negative codes
								// show none. In every case lblKeys is cleared, the serial of this
								// pass is still appended below, and the loop goes on.
								if (result < 0)
								{
									if (result == -1)
									{
										this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,127);
										this.lblError.Visible = true;
									}
									else if (result == -2)
									{
										this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language,347);
										this.lblError.Visible = true;
									}
									this.lblKeys.Text = "";
								}
							}
							// add newly generated key to list (severak keys possibly)
							if (this.lblKeys.Text != "")
								this.lblKeys.Text = this.lblKeys.Text + "<br/>";
							this.lblKeys.Text = this.lblKeys.Text + theSerial;
							if (amount == 1)
								break;		// no further loop necessary
						}
						else
						{
							this.lblError.Text = theKey;
							this.lblError.Visible = true;
							this.lblKeys.Text = "";
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error in LPWASCreateSerialnumber.GenerateSerialnumber: ", ex);
			}
		}
		#endregion Key Generation
	}
}
