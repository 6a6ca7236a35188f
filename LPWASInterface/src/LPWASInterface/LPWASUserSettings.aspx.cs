/*
 * Lets a user view and change their personal settings: grid row count, date format, language and
 * default project. In manage mode, an administrator can pick any user from a list and edit that
 * user's settings instead. Each request takes the shared LPWebFrontend object from session and
 * sends anyone without a session user name to the login page. On the first load, the user being
 * edited is loaded into user4settings, and then the lists and text box are filled from it. Save
 * writes the form values back into that same user4settings object, which lives in session between
 * postbacks.
 */
using System;

using System.Drawing;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using LpWeb;
namespace LPWASInterface
{
	public class LPWASUserSettings : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected LPWASHeader header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		protected System.Web.UI.WebControls.Image imgTool;
		protected System.Web.UI.WebControls.Label lblToolHeader;
		protected System.Web.UI.WebControls.Label lblInformation;
		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.Label lblUser;
		protected System.Web.UI.WebControls.Label lblReqInfo;
		protected System.Web.UI.WebControls.DropDownList ddlUsers;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Label lblInfo;
		protected System.Web.UI.WebControls.Label lblDateFormat;
		protected System.Web.UI.WebControls.DropDownList DropDownListDateFormat;
		protected System.Web.UI.WebControls.Label lblGridItemsCount;
		protected System.Web.UI.WebControls.TextBox TextBoxGridItemsCount;
		protected System.Web.UI.WebControls.RequiredFieldValidator rfvGridItemsCount;
		protected System.Web.UI.WebControls.Label lblLanguage;
		protected System.Web.UI.WebControls.DropDownList ddlLanguages;
		protected System.Web.UI.WebControls.Label lblDefaultProject;
		protected System.Web.UI.WebControls.DropDownList ddlDefaultProject;
		protected System.Web.UI.WebControls.LinkButton lbSave;
		protected System.Web.UI.WebControls.LinkButton lbCancel;
		protected System.Web.UI.WebControls.HyperLink hlChangePassword;
		protected System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
		protected System.Web.UI.WebControls.Label LabelHelpFontSize;
		protected System.Web.UI.WebControls.Label LabelHelpDateFormat;
		protected System.Web.UI.WebControls.Label LabelHelpGridItemsCount;
		protected System.Web.UI.WebControls.Label LabelHelpDataAmount;
		protected System.Web.UI.HtmlControls.HtmlForm FormTools;

		/// <summary>
		/// Taken from session at the start of every request, so it must be set in Page_Load before
		/// any other method runs.
		/// </summary>
		private LPWebFrontend lpwebfrontend;
		/// <summary>
		/// Page instance field that is not kept across postbacks. It must be set before UserId is
		/// assigned, because the UserId setter reads it to build the link URLs.
		/// </summary>
		private bool bManageUser;
		private string sUserID = "";
		/// <summary>
		/// Casts the request context's profile and application objects to their concrete types.
		/// </summary>
		protected System.Web.Profile.DefaultProfile Profile
        {
          get
          {
            return (System.Web.Profile.DefaultProfile)(this.Context.Profile);
          }
        }
        protected GlobalClass ApplicationInstance
        {
          get
          {
            return (GlobalClass)(this.Context.ApplicationInstance);
          }
        }
   	
		/// <summary>
		/// Setting this reloads user4settings by numeric ID and points both links at that user. For
		/// example, "42" gives "LPWASChangePassword.aspx?idUser=42", or, in manage mode,
		/// "?action=manage&amp;idUser=42". A value that is not a base-10 integer makes
		/// Convert.ToInt32 throw.
		/// </summary>
		private string UserId
		{
			get
			{
				return sUserID;
			}
			set
			{
				sUserID = value;
				lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(Convert.ToInt32(sUserID, 10));
				if(bManageUser)
				{
					hlChangePassword.NavigateUrl = "LPWASChangePassword.aspx?action=manage&idUser=" + sUserID;
					hlCustomizeViewAndModifyScreen.NavigateUrl = "LPWASDisplayFields.aspx?action=manage&idUser=" + sUserID;
				}
				else
				{ 
					hlChangePassword.NavigateUrl = "LPWASChangePassword.aspx?idUser=" + sUserID;
					hlCustomizeViewAndModifyScreen.NavigateUrl = "LPWASDisplayFields.aspx?idUser=" + sUserID;
				}
			}
		}

		/// <summary>
		/// Validates the grid row count, copies the form values into user4settings and stores them
		/// through UpdateUserSettings, which reports success as a bool.
		/// </summary>
		private void Save()
		{
			int iNumber = 0;
			try
			{
				iNumber = Convert.ToInt32(TextBoxGridItemsCount.Text, 10);
			}
			catch (Exception e)
			{
				LPWebFrontend.LogError("Error converting " + TextBoxGridItemsCount.Text + " to int32: ", e);
				lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 79), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
				lblError.Visible = true;
			}

			// Page_Load hides lblError on every request, so at this point it is visible only if
			// the conversion above failed.
			if(!lblError.Visible)
			{
				// user4settings is the object loaded on the first request and kept in the session
				// frontend, so a postback edits the same user.
				lpwebfrontend.user4settings.GridRowCount = iNumber;
				lpwebfrontend.user4settings.DateFormat = DropDownListDateFormat.SelectedValue;
				lpwebfrontend.user4settings.Language = ddlLanguages.SelectedValue;
				lpwebfrontend.user4settings.DefaultProject = ddlDefaultProject.SelectedValue;

				if(lpwebfrontend.Users.UpdateUserSettings(lpwebfrontend.user4settings))
				{
					lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 281);
					lblInfo.Visible = true;
				}
				else
				{
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 282);
					lblError.Visible = true;
				}
			}
		}

		/// <summary>
		/// Fills every caption with text looked up by numeric ID in the frontend's current
		/// language.
		/// </summary>
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("UsrSets.FillLabels called");
			lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
			hlChangePassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 10);
			hlCustomizeViewAndModifyScreen.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
			lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
			lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 151);
			lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
			lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

			lblGridItemsCount.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 79) + ":";
			lblDateFormat.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 81) + ":";

			lblReqInfo.Text = " = " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);

			lblLanguage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206) + ":";
			lblDefaultProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 364);
			// The validator message reuses the grid label's caption with its trailing colon
			// removed.
			rfvGridItemsCount.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGridItemsCount.Text.Replace(":", ""));
		}

		/// <summary>
		/// Rebuilds the language and default-project lists, then selects the values stored in
		/// user4settings.
		/// </summary>
		private void FillCombos()
		{
			//Languages
			{
				ddlLanguages.Items.Clear();
				ListItem li;
				for(int x = 0; x < MKLanguageCollection.LanguageCollection.Languages.Count; x++)
				{
					li = new ListItem();
					// The language tag is the item value, and it is what Save stores as the user's
					// language.
					li.Value = MKLanguageCollection.LanguageCollection.Languages[x].TagName;
					li.Text = MKLanguageCollection.LanguageCollection.Languages[x].Name;
					ddlLanguages.Items.Add(li);
				}
			}

			// Setting SelectedValue to a value that is not in the list throws, so an unknown
			// stored language is ignored and the first entry stays selected.
			try
			{
				ddlLanguages.SelectedValue = lpwebfrontend.user4settings.Language;
			}
			catch (Exception)
			{
			}

			// default projects
			lpwebfrontend.FillProjectCombo(ddlDefaultProject, true);
			// Selects the first project as the default in case the stored project is not in the
			// list and the assignment below throws.
			ddlDefaultProject.SelectedIndex = 0;

			try
			{
				ddlDefaultProject.SelectedValue = lpwebfrontend.user4settings.DefaultProject;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the date-format choices, shows the stored grid count, labels whose settings are
		/// shown, and fills the user picker.
		/// </summary>
		private void FillControls()
		{
			LPWebFrontend.LogDebug("UsrSets.FillControls called");

			//Aktuellen Datumstyp ermitteln
			string sDD, sMM, sYYYY;
			ListItem li;
			
			// Day and month are not zero-padded. With day 7 and month 4, the three entries show
			// "4/7/", "7/4/" and "7.4." followed by the year.
			sDD = DateTime.Now.Day.ToString() ;
			sMM = DateTime.Now.Month.ToString();
			sYYYY = DateTime.Now.Year.ToString();

			DropDownListDateFormat.Items.Clear();
			li = new ListItem();
			li.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 183) + ": " + sMM + "/" + sDD + "/" + sYYYY;
			// The value, not the displayed date, is what Save stores as DateFormat.
			li.Value = "MM/DD/YYYY";
			DropDownListDateFormat.Items.Add(li);
			li = new ListItem();
			li.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 184) + ": " + sDD + "/" + sMM + "/" + sYYYY;
			li.Value = "DD/MM/YYYY";
			DropDownListDateFormat.Items.Add(li);
			li = new ListItem();
			li.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 185) + ": " + sDD + "." + sMM + "." + sYYYY;
			li.Value = "DD.MM.YYYY";
			DropDownListDateFormat.Items.Add(li);

			// A stored format outside the three values throws, and the catch keeps the first entry
			// selected.
			try
			{
				DropDownListDateFormat.SelectedValue = lpwebfrontend.user4settings.DateFormat;
			}
			catch (Exception)
			{
			}
			TextBoxGridItemsCount.Text = lpwebfrontend.user4settings.GridRowCount.ToString();

			//angezeitetes USER-Label je nachdem einblenden
			if(lpwebfrontend.user4settings.Username != "" && lpwebfrontend.user4settings.Username != lpwebfrontend.userloggedin.Username)
			{
				lblUser.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.Username;
			}
			else
			{
				lblUser.Text = "";
			}
			//Benutzer einlesen
			ddlUsers.Items.Clear();
			// Username is used as both the text and the value of each item, so the selection below
			// matches by username.
			for(int i = 0; i < lpwebfrontend.Users.Count; i++)
			{
				ddlUsers.Items.Add(lpwebfrontend.Users.Get(i).Username);
			}
			ddlUsers.SelectedValue = lpwebfrontend.user4settings.Username;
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

		/// <summary>
		/// Resets the messages, enforces login and access rules, and fills the form only on the
		/// first load; postbacks rely on view state.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
			
			// Clears the previous request's messages so that only this request's outcome is
			// displayed.
			lblError.Visible = false;
			lblError.Text = "";
			lblInfo.Visible = false;
			lblInfo.Text = "";
			try
			{
				// A missing Username entry throws here, and the general catch sends that case to
				// login as well.
				if(Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}

			LPWebFrontend.LogPaging("LPWASUserSettings.aspx");

			tabs.Initialize(LPWASTabulators.Scope_Tools);
			sidebar.Initialize(lpwebfrontend.ToolsMenu);
			
			if(!IsPostBack)
			{
				FillLabels();
				// managing and other users' settings are for administrators, as on the manage-users pages
				if(!lpwebfrontend.userloggedin.IsAdmininstrator && (Request.Params["action"] == "manage" || Request.Params["idUser"] != lpwebfrontend.userloggedin.IDUser.ToString()))
				{
					LPWebFrontend.LogDebug("Access Denied!");
					// The transfer ends the request, so a denied user never reaches the code that
					// loads settings.
					Server.Transfer("LPWASTools.aspx?access=denied");
				}
				if(Request.Params["action"] == "manage")
				{
					bManageUser = true;
					ddlUsers.Visible = true;
				}
				else
				{
					bManageUser = false;
					ddlUsers.Visible = false;
				}

				// A missing idUser makes the UserId setter throw during conversion.
				UserId = Request.Params["idUser"];
				// the lists select the values of user4settings, so they are filled after UserId loaded him
				FillCombos();
				FillControls();
			}
		}

		/// <summary>
		/// The grid count's required-field validator is on this form, and Save then checks that the
		/// value is numeric.
		/// </summary>
		protected void lbSave_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("UsrSets.Save called");
			Save();
		}

		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("UsrSets.Cancel called");
			Server.Transfer("LPWASTools.aspx");
		}

		/// <summary>
		/// Loads the user chosen by username and then sets UserId from that user's ID, which
		/// fetches the user again by ID and rewrites the links.
		/// </summary>
		protected void ddlUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("UsrSets.SelectedIndexChanged called");
			//neuen ausgewählten Benutzer holen
			bManageUser = true;
			lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
			UserId = lpwebfrontend.user4settings.IDUser.ToString();

			//angezeitetes USER-Label je nachdem einblenden
			if(lpwebfrontend.user4settings.Username != "" && lpwebfrontend.user4settings.Username != lpwebfrontend.userloggedin.Username)
			{
				lblUser.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.Username;
			}
			else
			{
				lblUser.Text = "";
			}

			// The lists and the text box are refilled so they show the newly selected user's
			// stored settings.
			FillCombos();
			FillControls();
		}
	}
}
