using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Threading;
using Ajax;
using PelteLin.NET;
using LpWeb;

namespace LPWASInterface
{
	/// <summary>
	/// Tool to create a new manual activation
	/// </summary>
	public class LPWASManuallyActivation : System.Web.UI.Page
	{
		protected LPWASHeader header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image imgTool;
		protected System.Web.UI.WebControls.Label lblToolHeader;
		protected System.Web.UI.WebControls.Label lblInformation;

		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.Label lblReqInfo;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Label lblProjectname;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRProjectname;
		protected System.Web.UI.WebControls.DropDownList ddlProjects;
		protected System.Web.UI.WebControls.Label lblActivation;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRActivation;
		protected System.Web.UI.WebControls.DropDownList ddlActivation;
		protected System.Web.UI.WebControls.Label lblModuleID;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRModuleID;
		protected System.Web.UI.WebControls.DropDownList ddlModules;
		protected System.Web.UI.HtmlControls.HtmlTableRow TRMod;
		protected System.Web.UI.WebControls.Label lblEntrykey;
		protected System.Web.UI.HtmlControls.HtmlTableCell TREntryKey;
		protected System.Web.UI.WebControls.TextBox tbEntrykey;
		protected System.Web.UI.WebControls.RequiredFieldValidator rfvEntryKey;
		protected System.Web.UI.WebControls.Label lblIsLocked;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRIsLocked;
		protected System.Web.UI.WebControls.CheckBox chkIsLocked;
		protected System.Web.UI.WebControls.Label lblMaxTries;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRMaxTries;
		protected System.Web.UI.WebControls.TextBox tbMaxTries;
		protected System.Web.UI.WebControls.RegularExpressionValidator revMaxTries;
		protected System.Web.UI.WebControls.Label lblCheckLicenceDays;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRCheckLicenceDays;
		protected System.Web.UI.WebControls.TextBox tbCheckLicenceDays;
		protected System.Web.UI.WebControls.RegularExpressionValidator revCheckLicenceDays;
		protected System.Web.UI.WebControls.Label lblExternalGroup;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRExternalGroup;
		protected System.Web.UI.WebControls.TextBox tbExternalGroup;
		protected System.Web.UI.WebControls.Label lblExternalID;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRExternalID;
		protected System.Web.UI.WebControls.TextBox tbExternalID;
		protected System.Web.UI.WebControls.Label lblNotice;
		protected System.Web.UI.HtmlControls.HtmlTableCell TRNotice;
		protected System.Web.UI.WebControls.TextBox tbNotice;
		protected System.Web.UI.WebControls.LinkButton lbSave;
		protected System.Web.UI.WebControls.LinkButton lbSaveAndShow;
		protected System.Web.UI.WebControls.LinkButton lbCancel;
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;

		private LPWebFrontend lpwebfrontend = null;
		private ManuallyActivationFields maFields = null;

		/// <summary>
		/// get the profile
		/// </summary>
		protected System.Web.Profile.DefaultProfile Profile
		{
			get 		{ return (System.Web.Profile.DefaultProfile) Context.Profile; }
		}

		/// <summary>
		/// get the application
		/// </summary>
		protected GlobalClass ApplicationInstance
		{
			get 		{ return (GlobalClass ) Context.ApplicationInstance; }
		}

		/// <summary>
		/// detects the modules of the combo box
		/// </summary>
		/// <param name="project">the selected project</param>
		/// <returns>the preselected module</returns>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public String DetermineModules(String project, String activationType)
		{
		    try 
			{
				// combobox and session are static...
				lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
				// Works on the list stored by FillCombos and clears it before refilling. Returns
				// the module chosen for preselection, or "" when anything fails, including a
				// missing session entry.
				ddlModules = lpwebfrontend.ddlModules;
				ddlModules.Items.Clear();
				WebProject prod  = lpwebfrontend.projects.getProjectByIdOrDesc(project);
				if(activationType == "MA")
				{
					return (lpwebfrontend.DetermineModules(prod, ddlModules, true));
				}
				else
				{
					return (lpwebfrontend.DetermineModules(prod, ddlModules));
				}
            }
            catch(Exception e)
            {
                LPWebFrontend.LogError("Error in DetermineModules: ", e);
				return ("");
            }
        }
		/// <summary>
		/// Method for user changes in the module combo box
		/// </summary>
		/// <param name="module"></param>
		[AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
		public void ModuleChange(String module)
		{
			// combobox is static...
			lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
			ddlModules = lpwebfrontend.ddlModules;
			// Only the session list is updated. The next postback copies its selected index into
			// the page, so a module chosen in the browser is lost unless this is called.
			ddlModules.SelectedValue = module;
		}
		/// <summary>
		/// fills the captions and labels with the right language texts
		/// </summary>
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("ManActs.FillLabels called");
			lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
			lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.PROJECT) + ":";
			lblEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 173) + ":";
			lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 277);
            lblReqInfo.Text = "=" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
			lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":";
			lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
			lbSaveAndShow.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 83);
			lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
			lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 278);

			// The labels end in ":", which is stripped before the name goes into the message.
			// lblMaxTries and lblCheckLicenceDays are not set here, so their messages use whatever
			// text those labels hold at this point.
			rfvEntryKey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":",""));
			revMaxTries.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblMaxTries.Text.Replace(":",""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
			revCheckLicenceDays.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblCheckLicenceDays.Text.Replace(":",""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
		}
		/// <summary>
		/// designs the form following the xml parameters
		/// </summary>
		private void DesignForm()
		{

			LPWebFrontend.LogDebug("ManActs.DesignForm called");

			for(int j=0; j< maFields.Count; j++)
			{
				// Names are compared in lower case, and any field not listed below is ignored.
				switch(maFields.Get(j).Name.ToLower())
				{
					case "entrykey":
						lblEntrykey.Text = maFields.Get(j).DisplayValue + ":";
						tbEntrykey.Text = maFields.Get(j).DefaultValue;
						if (maFields.Get(j).IsRequired)
						{
							TREntryKey.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TREntryKey.Attributes.Add("class","LabelBack");
						}
						break;
					case "moduleid":
						lblModuleID.Text = maFields.Get(j).DisplayValue + ":";
						for(int i=0; i<ddlModules.Items.Count; i++)
						{
							// Matches by the module ID taken from each item's text, so every item
							// whose ID equals the default is marked selected.
							if (LPWebFrontend.AcquireModuleID(ddlModules.Items[i].Text) == maFields.Get(j).DefaultValue)
							{
								ddlModules.Items[i].Selected = true;
							}
						}
						if (maFields.Get(j).IsRequired)
						{
							TRModuleID.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRModuleID.Attributes.Add("class","LabelBack");
						}
						break;
					case "projectname":
						lblProjectname.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							// Throws when the default names no project or one not in the list. The
							// exception is swallowed and the project selected by FillCombos stays.
							// Only the project box changes; the module list is not refilled for it
							// here.
							ddlProjects.SelectedValue = lpwebfrontend.projects.getProjectByIdOrDesc(maFields.Get(j).DefaultValue).ProjectDescription;
						}
						catch(Exception) { /* You can't have everything */ }

						if (maFields.Get(j).IsRequired)
						{
							TRProjectname.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRProjectname.Attributes.Add("class","LabelBack");
						}
						break;
					case "activation":
						lblActivation.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							// A default other than "AK" or "MA" throws and is ignored. That keeps
							// "AK" from FillCombos, which also left the module row hidden.
							ddlActivation.SelectedValue = maFields.Get(j).DefaultValue;
							if (ddlActivation.SelectedValue == "MA")
							{
								TRMod.Visible = true;
							}
						}
						catch(Exception) { /* You can't have everything */ }

						if (maFields.Get(j).IsRequired)
						{
							TRActivation.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRActivation.Attributes.Add("class","LabelBack");
						}
						break;
					case "islocked":
						lblIsLocked.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							if (SWUtil.isStrYes(maFields.Get(j).DefaultValue))
							{
								chkIsLocked.Checked = true;
							}
							else
							{
								chkIsLocked.Checked = false;
							}
						}
						catch(Exception) { /* You can't have everything */ }
						if (maFields.Get(j).IsRequired)
						{
							TRIsLocked.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRIsLocked.Attributes.Add("class","LabelBack");
						}
						break;
					case "maxtries":
						lblMaxTries.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							tbMaxTries.Text = maFields.Get(j).DefaultValue;
						}
						catch(Exception) { /* You can't have everything */ }
						if (maFields.Get(j).IsRequired)
						{
							TRMaxTries.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRMaxTries.Attributes.Add("class","LabelBack");
						}
						break;
					case "checklicencedays":
						lblCheckLicenceDays.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							tbCheckLicenceDays.Text = maFields.Get(j).DefaultValue;
						}
						catch(Exception) { /* You can't have everything */ }
						if (maFields.Get(j).IsRequired)
						{
							TRCheckLicenceDays.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRCheckLicenceDays.Attributes.Add("class","LabelBack");
						}
						break;
					case "externalgroup":
						lblExternalGroup.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							tbExternalGroup.Text = maFields.Get(j).DefaultValue;
						}
						catch(Exception) { /* You can't have everything */ }

						if (maFields.Get(j).IsRequired)
						{
							TRExternalGroup.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRExternalGroup.Attributes.Add("class","LabelBack");
						}
						break;
					case "externalid":
						lblExternalID.Text = maFields.Get(j).DisplayValue + ":";
						try
						{
							tbExternalID.Text = maFields.Get(j).DefaultValue;
						}
						catch(Exception) { /* You can't have everything */ }

						if (maFields.Get(j).IsRequired)
						{
							TRExternalID.Attributes.Add("class","RequiredLabelBack");
						}
						else
						{
							TRExternalID.Attributes.Add("class","LabelBack");
						}
						break;
					default:
						break;
				}
			}
			// Re-evaluated after the defaults are applied, so the module row is hidden when only
			// one module exists.
			InitForm();
		}
		/// <summary>
		/// fills the comboboxes with the default values
		/// </summary>
		private void FillCombos()
		{
			LPWebFrontend.LogDebug("ManActs.FillCombos called");
			try
			{
				lpwebfrontend.FillProjectCombo(ddlProjects); 
				lpwebfrontend.FillModuleCombo(ddlModules, lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), true);
				// The page's module list is kept in the session so DetermineModules and
				// ModuleChange can refill it and record the selection that the next postback
				// copies back. Those calls run outside the normal page life cycle and do not have
				// this page's controls.
				lpwebfrontend.ddlModules = ddlModules;
				ddlActivation.Items.Clear();
				ListItem li = new ListItem();
				li.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 173);
				li.Value = "AK";
				ddlActivation.Items.Add(li);
				li = new ListItem();
				li.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 174);
				li.Value = "MA";
				ddlActivation.Items.Add(li);
				// AK is the default, and the module row, which is shown only for MA, starts
				// hidden.
				ddlActivation.SelectedIndex = 0;
				TRMod.Visible = false;
				InitForm();
			}
			catch (Exception e)
			{
				// On failure the lists stay as filled so far, and the error is only logged.
				LPWebFrontend.LogError("Error while filling DropDownLists: ", e);
			}
		}
		/// <summary>
		/// initializes the visibility of the module id line (hide if only one entry is available)
		/// </summary>
		private void InitForm()
		{
			// With a single module there is nothing to choose, so the row is hidden by style. It
			// is still rendered, unlike TRMod.Visible = false, which leaves it out of the output.
			if( ddlModules.Items.Count == 1)
			{
				TRMod.Style.Add(HtmlTextWriterStyle.Display,"none");
			}
			else
			{
				TRMod.Style.Add(HtmlTextWriterStyle.Display,"");
			}
		}
		/// <summary>
		/// saves the manual activation and refreshs the data
		/// </summary>
		/// <param name="show">if true, the saved data will be shown</param>
		private void Save(bool show)
		{
			ManualActivation ma;
			int result = -1;
			if (CheckFields() != false)
			{
				ma = new ManualActivation();
				ma.Project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
				ma.ModuleId = LPWebFrontend.AcquireModuleID(ddlModules.SelectedValue);
				switch(ddlActivation.SelectedValue)
				{
					case "AK":
						ma.KeyType = SWConst.myKeyType.AKey;
						break;
					case "MA":
						ma.KeyType = SWConst.myKeyType.MAKey;
						break;
					case "LI":
						ma.KeyType = SWConst.myKeyType.LIKey;
						break;
					default:
						break;
				}
				if (tbCheckLicenceDays.Text != "")
				{
					// Text that passed CheckCheckLicenceDays cannot throw here. An empty box
					// leaves the property unset.
					ma.CheckLicenceDays = Convert.ToInt32(tbCheckLicenceDays.Text, 10);
				}
				ma.ExternalGroup = tbExternalGroup.Text;
				ma.ExternalId = tbExternalID.Text;
				ma.IsLocked = chkIsLocked.Checked;
				ma.Key = tbEntrykey.Text;
				if (tbMaxTries.Text != "")
				{
					// Same rule as above, relying on CheckMaxTries having accepted the text.
					ma.MaxTries = Convert.ToInt32(tbMaxTries.Text, 10);
				}
				ma.Notice = tbNotice.Text;
				result = ma.InsertIntoDB(lpwebfrontend.userloggedin.Alias);
				// A positive result is the new record's id and is used to open it for editing. -1
				// and -2 map to error texts. Every other result, including a positive id when show
				// is false, reports success.
				if (result > 0 && show)
				{
					Response.Redirect("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + result  + "&PI=0");
				}
				else if (result == -1)
				{
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 127);
					lblError.Visible = true;
				}
				else if (result == -2)
				{
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 347);
					lblError.Visible = true;
				}
				else
				{
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 178);
					// Green applies to this response only, because Page_Load resets the label to
					// red on every request.
					lblError.ForeColor = Color.ForestGreen;
					lblError.Visible = true;
				}
			}
		}
		/// <summary>
		/// Checks all fields
		/// </summary>
		/// <returns>weither all fields are filled correctly</returns>
		private Boolean CheckFields()
		{
			LPWebFrontend.LogDebug("ManActs.CheckFields called");
			Boolean retval = true;
			String result = "";
			// Each check runs only while no earlier one failed, so at most one message shows.
			// Every field name reached here must be known to maFields, since Get is called for it.
			if (result == "" && maFields.Get("projectname").IsRequired) 
                result = CheckProjectname();
			if(result == "" && maFields.Get("entrykey").IsRequired) 
                result = CheckEntryKey();
			if(result == "" && maFields.Get("moduleid").IsRequired) 
                result = CheckModuleID();
			if(result == "" && maFields.Get("activation").IsRequired) 
                result = CheckActivation();
			// Max tries and check licence days are always checked, even when optional, because a
			// filled-in value must still convert to an integer before Save converts it.
			if(result == "") 
                result = CheckMaxTries(maFields.Get("maxtries").IsRequired);
			if(result == "") 
                result = CheckCheckLicenceDays(maFields.Get("checklicencedays").IsRequired);
			if(result == "" && maFields.Get("externalgroup").IsRequired) 
                result = CheckExternalGroup();
			if(result == "" && maFields.Get("externalid").IsRequired) 
                result = CheckExternalID();
			if (result != "")
			{
				retval = false;
				lblError.Text = result;
				lblError.Visible = true;
			}
			return retval;
		}
		/// <summary>
		/// checks the content of the maxtries box
		/// </summary>
		/// <param name="required">weither this field is required or not</param>
		/// <returns>the error text or ""</returns>
		private String CheckMaxTries(Boolean required)
		{
			LPWebFrontend.LogDebug("ManActs.CheckMaxTries called");
			if (required && tbMaxTries.Text == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblMaxTries.Text));
			}
			try
			{
				if (tbMaxTries.Text != "")
				{
					// Throws FormatException for non-digits such as "12a", and OverflowException
					// beyond the Int32 range, e.g. "2147483648". Only the exception matters; the
					// value is discarded.
					Convert.ToInt32(tbMaxTries.Text, 10);
					LPWebFrontend.LogDebug("ManActs: MaxTries is correct");
				}
			}
			catch (Exception e)
			{
				LPWebFrontend.LogError("Error converting " + tbMaxTries.Text + " to int32: ", e);
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblMaxTries.Text, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT)));
			}
			return ("");
		}
		/// <summary>
		/// checks the content of the "check licence days" box
		/// </summary>
		/// <param name="required">weither this field is required or not</param>
		/// <returns>the error text or ""</returns>
		private String CheckCheckLicenceDays(Boolean required)
		{
			LPWebFrontend.LogDebug("ManActs.CheckMaxTries called");
			if (required && tbCheckLicenceDays.Text == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCheckLicenceDays.Text));
			}
			try
			{
				if (tbCheckLicenceDays.Text != "")
				{
					Convert.ToInt32(tbCheckLicenceDays.Text, 10);
					LPWebFrontend.LogDebug("ManActs: CheckLicenceDays is correct");
				}
			}
			catch (Exception e)
			{
				LPWebFrontend.LogError("Error converting " + tbCheckLicenceDays.Text + " to int32: ", e);
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblCheckLicenceDays.Text, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT)));
			}
			return ("");
		}
		/// <summary>
		/// checks the content of the external group box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckExternalGroup()
		{
			LPWebFrontend.LogDebug("ManActs.CheckExternalGroup called");
			if (tbExternalGroup.Text == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblExternalGroup.Text));
			}
			return ("");
		}
		/// <summary>
		/// checks the content of the external id box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckExternalID()
		{
			LPWebFrontend.LogDebug("ManActs.CheckExternalID called");
			if (tbExternalID.Text == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblExternalID.Text));
			}
			return ("");
		}
		/// <summary>
		/// checks the content of the entry key box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckEntryKey()
		{
			LPWebFrontend.LogDebug("ManActs.CheckEntryKey called");
			if (tbEntrykey.Text == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text));
			}
			return ("");
		}
		/// <summary>
		/// checks the selection of the Module ID combo box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckModuleID()
		{
			LPWebFrontend.LogDebug("ManActs.CheckModuleID called");
			if (ddlModules.SelectedValue == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblModuleID.Text));
			}
			return ("");
		}
		/// <summary>
		/// checks the selection of the project combo box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckProjectname()
		{
			LPWebFrontend.LogDebug("ManActs.CheckProjectname called");
			if (ddlProjects.SelectedValue == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text));
			}
			return ("");
		}
		/// <summary>
		/// checks the selection of the activation combo box
		/// </summary>
		/// <returns>the error text or ""</returns>
		private String CheckActivation()
		{
			LPWebFrontend.LogDebug("ManActs.CheckActivation called");
			if (ddlActivation.SelectedValue == "")
			{
				return (LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblActivation.Text));
			}
			return ("");
		}

		/// <summary>
		/// Checks for a valid session which is required for the page, other parameters are set
		/// At first call, the comboboxes are filled with values
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Registered on every request, postbacks included, so the client-side proxies for the
			// Ajax methods are rendered each time.
			Utility.RegisterTypeForAjax(typeof(LPWASManuallyActivation));
			Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			bool canCreateKeys = true;

			lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
			lblError.Visible = false;
			lblError.ForeColor = System.Drawing.Color.Red;
			lblError.Text = "";

			try
			{
				// A missing username makes ToString throw. The catch below sends that case, and a
				// missing front-end object, to the login page too.
				if (Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
				else if (!lpwebfrontend.userloggedin.CanCreateKeys)
				{
					canCreateKeys = false;
				}
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception) { Server.Transfer("Login.aspx?timeout=true"); }

			LPWebFrontend.LogPaging("LPWASManuallyActivation.aspx");

			if (canCreateKeys)
			{
				tabs.Initialize(LPWASTabulators.Scope_Tools);
				sidebar.Initialize(lpwebfrontend.ToolsMenu);

				if(!IsPostBack)
				{
					if (!((Session["ManuallyActivationFields"]) is ManuallyActivationFields))
					{
						// Built once per session from the XML file, using the language current at
						// that moment. Later requests reuse it, so a language change in the same
						// session keeps the earlier display names.
						Session.Add("ManuallyActivationFields", new ManuallyActivationFields(Server.MapPath("pagecontent/ManuallyActivations.xml"), lpwebfrontend.Language));
					}
					maFields = Session["ManuallyActivationFields"] as ManuallyActivationFields;
					// Order matters. The lists must be filled before DesignForm selects defaults
					// in them, and FillLabels must run before DesignForm so the display names from
					// the XML replace the language texts.
					FillCombos();
					FillLabels();
					if (maFields != null)
					{
						DesignForm();
					}
				}
				else
				{
					maFields = Session["ManuallyActivationFields"] as ManuallyActivationFields;
					// sets the available modules dependent of the session
					if (lpwebfrontend.ddlModules != null)
					{
						// Items are copied from the list held in the session, because the Ajax
						// calls refill that list and not this page's control. The selected index
						// copied next replaces whatever the browser posted for the module box.
						ddlModules.Items.Clear();
						for (int i=0; i<lpwebfrontend.ddlModules.Items.Count; i++)
						{
							ddlModules.Items.Add(lpwebfrontend.ddlModules.Items[i]);
						}
						ddlModules.SelectedIndex = lpwebfrontend.ddlModules.SelectedIndex;
					}
					InitForm();
				}
			}
			else
			{
				LPWebFrontend.LogDebug("Access Denied!");
				// Users without the create-keys right are sent back to the tools page. No tab,
				// sidebar or form set-up happens for them.
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}
		/// <summary>
		/// sets the visibility of the module id line, if the type is manual activation only
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void ddlActivation_SelectedIndexChanged(object sender, EventArgs e)
		{
			LPWebFrontend.LogAction("ManActs.SelectedIndexChanged called");
			if (ddlActivation.SelectedValue == "MA")
			{
				// Switches the labels to the manual-activation texts, overwriting any display
				// names DesignForm took from the XML. The module list is refilled only when
				// projects exist.
				TRMod.Visible = true;
				lblEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
				lblModuleID.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46);
				if (lpwebfrontend.projects.Count > 0)
				{
					WebProject prod = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
					lpwebfrontend.FillModuleCombo(ddlModules, prod, true);
				}
			}
			else
			{
				// Hidden by Visible here, so the row is not rendered at all, whatever InitForm
				// set.
				TRMod.Visible = false;
				lblEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 173);
			}
		}
		/// <summary>
		/// save and refresh the data
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void lbSave_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("ManActs.Save called");
			Save(false);
		}
		/// <summary>
		/// save and show the data, after successfull saving, the user is forwarded to hte manual activation details
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void lbSaveAndShow_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("ManActs.SaveAndShow called");
			Save(true);
		}
		/// <summary>
		/// cancels the action and forwards the user to the manual activation list
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("ManActs.Cancel called");
			// Server.Transfer keeps the browser's address on this page.
			Server.Transfer("LPWASTools.aspx");
		}
		/// <summary>
		/// logs out the user and forwards him to the login screen
		/// </summary>
		/// <param name="sender">the sender of the event</param>
		/// <param name="e">the parameters given by the event</param>
		protected void lbLogout_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("ManActs.Logout called");
			// The session is abandoned before the transfer, so the login page starts without the
			// stored front end.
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
		}
		#endregion
	}
}
