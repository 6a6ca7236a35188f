/*
 * Lets a user change their own password, or another user's in manage mode. On every request
 * Page_Load takes the shared LPWebFrontend from the session and enables or disables navigation
 * according to IsPasswordRequired. On the first load it reads the action and idUser parameters,
 * which pick the target user through the UserId setter. Save checks the old password by counting
 * rows that match the target's username and SHA1 hash, then compares the repetition, writes the
 * new hash and clears ChangePassword. The target user sits in lpwebfrontend.user4settings, which
 * the UserId setter and the dropdown handler assign.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Security;
using MKLanguageCollection;
using System.Configuration;
using System.Threading;
using LpWeb;

namespace LPWASInterface
{
	public partial class LPWASChangePassword : System.Web.UI.Page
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
		protected System.Web.UI.WebControls.Label lblUsername;
		protected System.Web.UI.WebControls.Label lblUsernameTxt;
		protected System.Web.UI.WebControls.Label LabelOldPwd;
		protected System.Web.UI.WebControls.TextBox TextBoxOldPassword;
		protected System.Web.UI.WebControls.Label LabelNewPwd;
		protected System.Web.UI.WebControls.TextBox TextBoxNewPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorNewPassword;
		protected System.Web.UI.WebControls.Label LabelRep;
		protected System.Web.UI.WebControls.TextBox TextBoxRepetition;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorRepetition;
		protected System.Web.UI.WebControls.LinkButton lbSave;
		protected System.Web.UI.WebControls.LinkButton lbCancel;
		protected System.Web.UI.WebControls.HyperLink hlUserSettings2;
		protected System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
		protected System.Web.UI.HtmlControls.HtmlForm FormTools;

		/// <summary>
		/// Assigned from the session at the start of Page_Load; every other method reads it, so
		/// none of them can run before Page_Load.
		/// </summary>
		private LPWebFrontend lpwebfrontend;

		/// <summary>
		/// A plain page field that is not kept across postbacks: it is false at the start of each
		/// request unless the first load or the dropdown handler sets it. It must be set before
		/// UserId is assigned, because the setter reads it.
		/// </summary>
		private bool bManageUser = false;

		//variable und property für user, des geändert werden soll
		private string sUserID = "";
		/// <summary>
		/// The setter parses the value in base 10 and loads that user into user4settings; a
		/// non-numeric idUser throws FormatException. In manage mode, idUser=17 gives the link
		/// "LPWASUserSettings.aspx?action=manage&amp;idUser=17"; otherwise the action part is left
		/// out.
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
				if (bManageUser)
				{
					hlUserSettings2.NavigateUrl = "LPWASUserSettings.aspx?action=manage&idUser=" + sUserID;
					hlCustomizeViewAndModifyScreen.NavigateUrl = "LPWASDisplayFields.aspx?action=manage&idUser=" + sUserID;
				}
				else
				{
					hlUserSettings2.NavigateUrl = "LPWASUserSettings.aspx?idUser=" + sUserID;
					hlCustomizeViewAndModifyScreen.NavigateUrl = "LPWASDisplayFields.aspx?idUser=" + sUserID;
				}
			}
		}



		private void Save()
		{
			// The && chain stops at the first failure, so ValidatePassword runs only when all
			// three texts pass IsValidString. It writes its own message to lblError, which the
			// else branch checks before writing a general one.
			if (LPWebFrontend.IsValidString(TextBoxOldPassword.Text) && LPWebFrontend.IsValidString(TextBoxNewPassword.Text) && LPWebFrontend.IsValidString(TextBoxRepetition.Text) && ValidatePassword(TextBoxNewPassword.Text))
			{
				String strPassword = "";
				String strPasswordEncrypted;
				String connect = ConfigurationManager.AppSettings["db"];
				// Hash password
				if(TextBoxOldPassword.Text != "")
					strPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(TextBoxOldPassword.Text, "sha1");

				// The user is matched by Username, not by ID. IsNull turns a NULL stored password
				// into "", so an empty old-password text, which leaves strPassword as "", matches
				// it.
				String strQuery = "SELECT count(*) FROM tblUser WHERE Username=@Username AND IsNull(Password, '')=@Password";
				SqlConnection cnUsers = new SqlConnection(connect);
				SqlDataAdapter daUsers = new SqlDataAdapter(strQuery, cnUsers);
				daUsers.SelectCommand.Parameters.AddWithValue("@Username", lpwebfrontend.user4settings.Username ?? "");
				daUsers.SelectCommand.Parameters.AddWithValue("@Password", strPassword ?? "");
				DataSet dsUsers = new DataSet();

				try
				{
					// The connection is closed again straight after Fill so the UPDATE below can
					// open it once more.
					cnUsers.Open();
					daUsers.Fill(dsUsers);
					cnUsers.Close();

					// A count above zero means the hash of the old password matches the stored
					// one.
					if(dsUsers.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsUsers.Tables[0].Rows[0][0]) > 0)
					{
						// The repetition is compared only after the old password is confirmed, so
						// a wrong old password is reported first.
						if (TextBoxNewPassword.Text == TextBoxRepetition.Text)
						{
							//altes Passwort ist richtig und neues stimmt ueberein
							//Passwort in neues aendern
							SqlCommand sqlcmd = new SqlCommand();
							sqlcmd.Connection = cnUsers;
							// Hash Password
							strPasswordEncrypted = FormsAuthentication.HashPasswordForStoringInConfigFile(TextBoxNewPassword.Text, "sha1");
							// This in-memory flag is cleared before the UPDATE runs, so it stays
							// false in the session even when the UPDATE throws.
							lpwebfrontend.user4settings.ChangePassword = false;
							// Stores the new SHA1 hash and resets the ChangePassword column for
							// the same username used in the check.
							sqlcmd.CommandText = "UPDATE tblUser set ChangePassword = 0, Password = @Password WHERE Username = @Username";
							sqlcmd.Parameters.AddWithValue("@Password", strPasswordEncrypted ?? "");
							sqlcmd.Parameters.AddWithValue("@Username", lpwebfrontend.user4settings.Username ?? "");

							bool blSave = true;
							try
							{
								
								cnUsers.Open();
								sqlcmd.ExecuteNonQuery();
								// Cleared only after ExecuteNonQuery returns, so a failed UPDATE
								// leaves the page locked.
								lpwebfrontend.IsPasswordRequired = false;
								
							}
							catch (Exception ex)
							{
								LPWebFrontend.LogError("Error while changing password: ", ex);
								// Appends to the existing text, keeping any earlier message.
								lblError.Text += "\r\n\r\n" + ex.Message;
								lblError.Visible = true;

								blSave = false;
							}
							finally
							{
								cnUsers.Close();
							}

							if (blSave)
							{
								lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 280);
								lblInfo.Visible = true;

								if (!lpwebfrontend.IsPasswordRequired)
								{
									hlUserSettings2.Enabled = true;
									hlCustomizeViewAndModifyScreen.Enabled = true;
									// Page_Load initialized tabs and sidebar with navigation
									// disabled; they are initialized again here with the new state
									// and generated so the unlocked menus show in this response.
									tabs.Initialize(LPWASTabulators.Scope_Tools, !lpwebfrontend.IsPasswordRequired);

									// Passes true when the lowercased browser name contains "ie".
									tabs.Generate(Request.Browser.Browser.ToLower().IndexOf("ie") != -1);
									sidebar.Initialize(lpwebfrontend.ToolsMenu, !lpwebfrontend.IsPasswordRequired,false);
									sidebar.Generate();

								}
							}

							LPWebFrontend.LogDebug("ChngPwd: Password Changed");
						}
						else
						{
							LPWebFrontend.LogDebug("ChngPwd: new password != repetition");
							lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 29);
							lblError.Visible = true;
						}
					}
					else
					{
						LPWebFrontend.LogDebug("ChngPwd: old password not correct");
						lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 30);
						lblError.Visible = true;
					}
				}
				catch (Exception ex)
				{
					// Catches failures of the SELECT and anything outside the inner try, and
					// replaces the whole error text with the exception message.
					LPWebFrontend.LogError("Error in Save: ", ex);
					lblError.Text = ex.Message;
					lblError.Visible = true;
				}
				finally
				{
					cnUsers.Close();
				}
			}
			else
			{
				// Writes the general message only when no message is set yet, such as one from
				// ValidatePassword.
				if (lblError.Text == "")
				{
					LPWebFrontend.LogDebug("ChngPwd: entries not valid");
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 31);
					lblError.Visible = true;
				}
			}
		}

		private void FillControls()
		{
			LPWebFrontend.LogDebug("ChngPwd: FillControls");
			// ValidatePassword compares new passwords with this label on later postbacks, so it
			// has to be filled here.
			lblUsernameTxt.Text = lpwebfrontend.user4settings.Username;

			// The "for user" suffix is shown only when the target differs from the logged-in user.
			if (lpwebfrontend.user4settings.Username != ""
				&& lpwebfrontend.user4settings.Username != lpwebfrontend.userloggedin.Username)
			{
				lblUser.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.Username;
			}
			else
			{
				lblUser.Text = "";
			}

			//Befuellung der Comboboxen mit entsprechenden Werten
			ddlUsers.Items.Clear();
			// The list holds every username in lpwebfrontend.Users; the selection is then set to
			// the target, which must be one of these entries.
			for (int i = 0; i < lpwebfrontend.Users.Count; i++)
			{
				ddlUsers.Items.Add(lpwebfrontend.Users.Get(i).Username);
			}

			ddlUsers.SelectedValue = lpwebfrontend.user4settings.Username;
		}

		private void FillLabels()
		{
			LPWebFrontend.LogDebug("ChngPwd: FillLabels");
			// Each text is looked up by its numeric ID in the current language of lpwebfrontend.
			lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
			hlUserSettings2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
			hlCustomizeViewAndModifyScreen.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
			LabelOldPwd.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 23) + ":";
			LabelNewPwd.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 24) + ":";
			LabelRep.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 25) + ":";
			lblUsername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1) + ":";
			lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 22);
			lblReqInfo.Text = "=" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
			lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
			lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
			RequiredFieldValidatorNewPassword.ErrorMessage = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 27);
			RequiredFieldValidatorRepetition.ErrorMessage = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 27);

			//Infotext, der das Passwort aendern anspricht, da der aktuelle Benutzer gesperrt ist
			lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 144);
		}

		# region Ereignis Handling
		protected void Page_Load(object sender, EventArgs e)
		{
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			// Read before the session check below, so a missing session object only fails at the
			// first member access.
			lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

			lblError.Visible = false;
			lblError.Text = "";
			lblInfo.Visible = false;
			lblInfo.Text = "";

			try
			{
				// A missing Username entry makes ToString throw, which the general catch turns
				// into the same redirect to the login page.
				if (Session["Username"].ToString() == "")
				{
					Server.Transfer("Login.aspx?timeout=true");
				}
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}

			LPWebFrontend.LogPaging("LPWASChangePassword.aspx");

			// Runs on every request, so while a password change is required the user cannot leave
			// through these links, tabs or sidebar.
			hlUserSettings2.Enabled = !(lpwebfrontend.IsPasswordRequired);
			hlCustomizeViewAndModifyScreen.Enabled = !(lpwebfrontend.IsPasswordRequired);
			tabs.Initialize(LPWASTabulators.Scope_Tools, !lpwebfrontend.IsPasswordRequired);
			sidebar.Initialize(lpwebfrontend.ToolsMenu, !lpwebfrontend.IsPasswordRequired, false);

			if (!IsPostBack)
			{
				// Request.Params also searches form fields, cookies and server variables, not only
				// the query string.
				if (Request.Params["action"] == "manage")
				{
					bManageUser = true;
					ddlUsers.Visible = true;
				}
				else
				{
					bManageUser = false;
					ddlUsers.Visible = false;
				}

				// Must come after bManageUser is set, since the setter builds the links from it.
				UserId = Request.Params["idUser"];

				FillLabels();
				FillControls();
			}
		}

		protected void lbSave_Click(object sender, EventArgs e)
		{
			LPWebFrontend.LogAction("ChngPwd.Save called");
			Save();
		}

		protected void lbCancel_Click(object sender, EventArgs e)
		{
			//wenn password ein gueltiges passwort ist, wird der user zurueck
			//geschickt auf die seite wo er herkam
			LPWebFrontend.LogAction("ChngPwd.Cancel called");
			// The user can leave only when no password change is pending; otherwise the page stays
			// open and shows an error.
			if (!lpwebfrontend.IsPasswordRequired)
			{
				Server.Transfer("LPWASTools.aspx");
                return;
			}
			lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2));
			lblError.Visible = true;
		}

		protected void lbLogout_Click(object sender, EventArgs e)
		{
			//User abmelden, zurueck zur Startseite und Cache bereinigen
			LPWebFrontend.LogAction("Logout");
			// The session is dropped before the transfer, so Login.aspx starts with a new session.
			Session.Abandon();
			Server.Transfer("Login.aspx");
		}

		protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			//User aus Combobox auswaehlen und anzeigen
			LPWebFrontend.LogAction("ChngPwd.Userlist changed");
			// Set before UserId is assigned so the setter builds manage-mode links.
			bManageUser = true;
			// The user is looked up by name here and then loaded again by ID through the UserId
			// setter.
			lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
			UserId = lpwebfrontend.user4settings.IDUser.ToString() ;


			if (lpwebfrontend.user4settings.Username != ""
				&& lpwebfrontend.user4settings.Username != lpwebfrontend.userloggedin.Username)
			{
				lblUser.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.Username;
			}
			else
			{
				lblUser.Text = "";
			}
			// Rebuilds the dropdown and the labels for the newly chosen user.
			FillControls();
		}

		# endregion Ereignis Handling

		# region Sonstige Methoden
		private bool ValidatePassword(string Value)
		{
			LPWebFrontend.LogDebug("ChngPwd: ValidatePassword");
			bool result = true;
			// Passwords shorter than five characters are rejected, and the message goes straight
			// to lblError.
			if (Value.Length < 5)
			{
				lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 145);
				lblError.Visible = true;
				result = false;
			}
			else
			{
				// A password is rejected if it contains the username, ignoring case: for username
				// "anna", "Xanna1" lowercases to "xanna1", which contains "anna", so the result is
				// false. With an empty username label this check is skipped.
				if (lblUsernameTxt.Text != "" && Value.ToLower().LastIndexOf(lblUsernameTxt.Text.ToLower()) != -1)
				{//Passwort enthaelt nicht den Username
					lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 146);
					lblError.Visible = true;
					result = false;
				}
			}
			return result;
		}

		# endregion Sonstige Methoden

		#region Vom Web Form-Designer generierter Code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: Dieser Aufruf ist für den ASP.NET-Web Form-Designer erforderlich.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so any handlers it wires are in place
			// before the Init event fires.
			base.OnInit(e);
		}

		/// <summary>
		///		Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf
		///		nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
