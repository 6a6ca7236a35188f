/*
 * Lets an administrator edit one user record, create a new one, delete one or reset its password.
 * Page_Load takes the LPWebFrontend object from session, checks the login and the admin flag, and
 * restores the edited user's id. On the first request that id comes from the query string; on
 * postbacks it comes from the hidden field hfUserId, which FillTextBoxes writes. Setting UserId
 * also loads lpwebfrontend.user4settings, which the save, fill and delete code all read and write.
 * Delete and password reset run from Page_Load when the hidden boxes DoDelete or DoReset post
 * "true"; their click handlers only log.
 */
namespace LPWASInterface {
    using System;
    using System.Configuration;
    using System.Web;
    using System.Data.SqlClient;
    using System.Data;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Drawing;
    using System.Threading;
    using LpWeb;
    
    
    public class LPWASManageUser : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image imgTool;
        protected System.Web.UI.WebControls.Label lblToolHeader;
        protected System.Web.UI.WebControls.Label lblInformation;
        protected System.Web.UI.WebControls.Label lblHeader;
        protected System.Web.UI.WebControls.Label lblReqInfo;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.WebControls.Label lblInfo;
        protected System.Web.UI.WebControls.Label lblLastName;
        protected System.Web.UI.WebControls.TextBox tbLastName;
        protected System.Web.UI.WebControls.Label lblAdminUser;
        protected System.Web.UI.WebControls.CheckBox chkAdminUser;
        protected System.Web.UI.WebControls.Label lblFirstName;
        protected System.Web.UI.WebControls.TextBox tbFirstName;
        protected System.Web.UI.WebControls.Label lblViewAndModify;
        protected System.Web.UI.WebControls.CheckBox chkViewAndModify;
        protected System.Web.UI.WebControls.Label lblAlias;
        protected System.Web.UI.WebControls.TextBox tbAlias;
        protected System.Web.UI.WebControls.Label lblCanTools;
        protected System.Web.UI.WebControls.CheckBox chkCanTools;
        protected System.Web.UI.WebControls.Label lblUsername;
        protected System.Web.UI.WebControls.TextBox tbUsername;
        protected System.Web.UI.WebControls.Label lblCreateKeys;
        protected System.Web.UI.WebControls.CheckBox chkCreateKeys;
        protected System.Web.UI.WebControls.Label lblEMail;
        protected System.Web.UI.WebControls.TextBox tbEmail;
        protected System.Web.UI.WebControls.Label lblReports;
        protected System.Web.UI.WebControls.CheckBox chkReports;
        protected System.Web.UI.WebControls.Label lblLanguage;
        protected System.Web.UI.WebControls.DropDownList ddlLanguages;
        protected System.Web.UI.WebControls.Label lblActive;
        protected System.Web.UI.WebControls.CheckBox chkActive;
        protected System.Web.UI.WebControls.Label lblDefaultProject;
        protected System.Web.UI.WebControls.DropDownList ddlDefaultProject;
        protected System.Web.UI.WebControls.Label lblLastLogin;
        protected System.Web.UI.WebControls.Label lblLastLoginTxt;
        protected System.Web.UI.WebControls.LinkButton lbSave;
        protected System.Web.UI.WebControls.LinkButton lbCancel;
        protected System.Web.UI.WebControls.LinkButton lbDelete;
        protected System.Web.UI.HtmlControls.HtmlImage imgResetPassword;
        protected System.Web.UI.WebControls.LinkButton lbResetPassword;
        protected System.Web.UI.WebControls.HyperLink hlUserSettings2;
        protected System.Web.UI.WebControls.HyperLink hlChangePassword;
        protected System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
        protected System.Web.UI.HtmlControls.HtmlTableRow TableLinks;
        protected System.Web.UI.WebControls.TextBox DeleteQuestion;
        protected System.Web.UI.WebControls.TextBox DoDelete;
        protected System.Web.UI.WebControls.TextBox ResetQuestion;
        protected System.Web.UI.WebControls.TextBox DoReset;
        protected System.Web.UI.WebControls.HiddenField hfPageCount;
        protected System.Web.UI.WebControls.HiddenField hfUserId;
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;
        
        /// <summary>
        /// Reassigned from Session["LPWebFrontend"] at the start of each Page_Load. It carries the
        /// logged-in user, the display language and user4settings, which holds the user being
        /// edited.
        /// </summary>
        private LPWebFrontend lpwebfrontend;
        /// <summary>
        /// Holds the edited user's id as a decimal string. "-1" marks a user not yet stored, and ""
        /// means no id has been set in this request. The private field is written directly only
        /// when a new user is started, so that the lookup in the setter is skipped.
        /// </summary>
        private string sUserID = "";
        
        /// <summary>
        /// Typed view of the request's profile, cast from Context.Profile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed view of the application instance, cast to GlobalClass.
        /// </summary>
        protected new GlobalClass ApplicationInstance {
            get {
                return ((GlobalClass)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The setter does more than store the value, so assigning UserId has side effects that
        /// other methods rely on.
        /// </summary>
        private string UserId {
            get { return sUserID; }
            set {
                sUserID = value;
                // Parses the id in base 10, so a non-numeric value throws a FormatException here.
                // The result replaces user4settings with the collection's entry for that id, which
                // means every assignment reloads the edited user.
                lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(Convert.ToInt32(sUserID, 10));
                // The three settings links all carry the same id in the query string, so they stay
                // in step with whichever user was assigned last.
                hlUserSettings2.NavigateUrl = "LPWASUserSettings.aspx?action=manage&idUser=" + sUserID;
                hlCustomizeViewAndModifyScreen.NavigateUrl = "LPWASDisplayFields.aspx?action=manage&idUser=" + sUserID;
                hlChangePassword.NavigateUrl = "LPWASChangePassword.aspx?action=manage&idUser=" + sUserID;
            }
        }

        /// <summary>
        /// Removes the user both from the in-memory collection and from tblUser, then returns to
        /// the user list. If any exception occurs, it logs the error and shows a message built from
        /// the names still in the form.
        /// </summary>
        private void DeleteUser() {
            SqlConnection dbc = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["db"]);
            try {
                string SQLString = "DELETE FROM tblUser WHERE idUser=@idUser";
                // Runs before the connection is opened, so the collection is changed before the
                // database command executes.
                lpwebfrontend.Users.RemoveByID(Convert.ToInt32(UserId, 10));
                SqlCommand dbcmd = new SqlCommand(SQLString);
                dbcmd.Parameters.AddWithValue("@idUser", Convert.ToInt32(UserId, 10));
                dbcmd.Connection = dbc;
                dbc.Open();
                dbcmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                LPWebFrontend.LogError("Error while deleting user: ", ex);
                // The names come from the form fields, not from user4settings, so the message
                // shows what the page displayed.
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "delete.failed", tbFirstName.Text, tbLastName.Text, tbUsername.Text);
                lblError.Visible = true;
            }
            finally {
                // Runs whether or not the command succeeded. Closing a connection that never
                // opened is permitted by SqlConnection.
                dbc.Close();
            }
            // Page_Load hides lblError at the start of each request, so a visible error here can
            // only come from the catch block above. The transfer sits outside the try, so its
            // ThreadAbortException is not caught by the catch (Exception) block.
            if (!this.lblError.Visible) {
                Server.Transfer("LPWASManageUsers.aspx");
            }
            return;
        }

        private void SaveUser() {
            // The && skips the username query in CheckUsername when a required field is empty, so
            // in that case only the required-field message is shown.
            if (CheckRequired() && CheckUsername()) {
                // "-1" means the form holds a user that has not been stored yet, so a new
                // LPWASUser is built from the inputs. Any other id updates the object already
                // loaded into user4settings.
                if (UserId == "-1") {
                    LPWebFrontend.LogDebug("MngUsr.Save new LPWASUser");
                    LPWASUser newuser = new LPWASUser();
                    newuser.Alias = this.tbAlias.Text;
                    newuser.Email = this.tbEmail.Text;
                    newuser.Firstname = this.tbFirstName.Text;
                    newuser.Lastname = this.tbLastName.Text;
                    newuser.Username = this.tbUsername.Text;
                    newuser.Language = this.ddlLanguages.SelectedValue;
                    newuser.IsActive = this.chkActive.Checked;
                    newuser.IsAdmininstrator = this.chkAdminUser.Checked;
                    newuser.CanViewAndModify = this.chkViewAndModify.Checked;
                    newuser.CanTools = this.chkCanTools.Checked;
                    newuser.CanCreateKeys = this.chkCreateKeys.Checked;
                    newuser.CanReports = this.chkReports.Checked;
                    newuser.DefaultProject = this.ddlDefaultProject.SelectedValue;
                    // AddNew returns the new id, and the code takes -1 as failure. Going through
                    // the property updates the settings links for the new id. If the add fails,
                    // UserId stays "-1", the form keeps what was entered and the next save tries
                    // to add again.
                    UserId = lpwebfrontend.Users.AddNew(newuser, lpwebfrontend.userloggedin.Alias).ToString();
                    if (this.UserId != "-1") {
                        lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 241);
                        lblInfo.Visible = true;
                    }
                    else {
                        lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                        lblError.Visible = true;
                    }
                    // user4settings points at the new object even when the add failed.
                    lpwebfrontend.user4settings = newuser;
                    // After a successful add, FillTextBoxes writes the new id into hfUserId, so
                    // the next postback edits that record instead of adding another. It also
                    // rebuilds the delete and reset questions with the saved names.
                    if (this.UserId != "-1") FillTextBoxes();
                    // Shows the settings links whatever the outcome of the add.
                    TableLinks.Visible = true;
                }
                else {
                    LPWebFrontend.LogDebug("MngUsr.Save existing LPWASUser");
                    // Both flags are set by comparing against the stored values before the inputs
                    // overwrite them. Example: stored language "en" with "de" selected sets
                    // reload_needed, and unticking Reports alone sets refresh_needed.
                    bool reload_needed = false;
                    bool refresh_needed = false;
                    lpwebfrontend.user4settings.Alias = this.tbAlias.Text;
                    lpwebfrontend.user4settings.Email = this.tbEmail.Text;
                    lpwebfrontend.user4settings.Firstname = this.tbFirstName.Text;
                    lpwebfrontend.user4settings.Lastname = this.tbLastName.Text;
                    lpwebfrontend.user4settings.Username = this.tbUsername.Text;
                    if (lpwebfrontend.user4settings.Language != this.ddlLanguages.SelectedValue) {
                        reload_needed = true;
                    }
                    if (lpwebfrontend.user4settings.IsActive != this.chkActive.Checked || lpwebfrontend.user4settings.IsAdmininstrator != this.chkAdminUser.Checked || lpwebfrontend.user4settings.CanViewAndModify != this.chkViewAndModify.Checked || lpwebfrontend.user4settings.CanTools != this.chkCanTools.Checked || lpwebfrontend.user4settings.CanCreateKeys != this.chkCreateKeys.Checked || lpwebfrontend.user4settings.CanReports != this.chkReports.Checked) {
                        refresh_needed = true;
                    }
                    lpwebfrontend.user4settings.Language = this.ddlLanguages.SelectedValue;
                    lpwebfrontend.user4settings.IsActive = this.chkActive.Checked;
                    lpwebfrontend.user4settings.IsAdmininstrator = this.chkAdminUser.Checked;
                    lpwebfrontend.user4settings.CanViewAndModify = this.chkViewAndModify.Checked;
                    lpwebfrontend.user4settings.CanTools = this.chkCanTools.Checked;
                    lpwebfrontend.user4settings.CanCreateKeys = this.chkCreateKeys.Checked;
                    lpwebfrontend.user4settings.CanReports = this.chkReports.Checked;
                    lpwebfrontend.user4settings.DefaultProject = this.ddlDefaultProject.SelectedValue;
                    // Save returns a bool, and its result decides only which message is shown.
                    if (lpwebfrontend.user4settings.Save(lpwebfrontend.userloggedin.Alias)) {
                        lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 241);
                        lblInfo.Visible = true;
                    }
                    else {
                        lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                        lblError.Visible = true;
                    }
                    // Runs even when Save returned false. Menus, labels, fields and sidebar are
                    // rebuilt only when administrators edit their own record, because only then
                    // does the change affect the page they are looking at.
                    if ((reload_needed || true == refresh_needed)) {
                        if (lpwebfrontend.user4settings.IDUser == lpwebfrontend.userloggedin.IDUser) {
                            lpwebfrontend.ReloadMenues();
                            FillLabels();
                            FillTextBoxes();
                            // The sidebar is initialized and generated again from the reloaded
                            // ToolsMenu so that it reflects the new rights or language.
                            sidebar.Initialize(lpwebfrontend.ToolsMenu);
                            this.sidebar.Generate();
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Every field is checked rather than stopping at the first empty one. Only the last failing
        /// field's message stays in lblError, so a missing e-mail hides a missing alias.
        /// </summary>
        private bool CheckRequired() {
            // Each field is trimmed or cleaned by ValidateString before being compared with "".
            // The field names in the messages come from the same text ids that FillLabels uses for
            // the labels.
            LPWebFrontend.LogDebug("MngUsr.CheckRequired called");
            bool result = true;
            if (LPWebFrontend.ValidateString(this.tbAlias.Text) == "") {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224));
                lblError.Visible = true;
                result = false;
            }
            if (LPWebFrontend.ValidateString(this.tbLastName.Text) == "") {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194));
                lblError.Visible = true;
                result = false;
            }
            if (LPWebFrontend.ValidateString(this.tbUsername.Text) == "") {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1));
                lblError.Visible = true;
                result = false;
            }
            if (LPWebFrontend.ValidateString(this.tbEmail.Text) == "") {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45));
                lblError.Visible = true;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Counts other users that already have the entered username. Excluding the current id lets
        /// a user keep an unchanged name. Example: editing user 5 with username "alee" fails only
        /// if some row with an idUser other than 5 has "alee". A new user has id -1, so it is
        /// compared against every row.
        /// </summary>
        private bool CheckUsername() {
            LPWebFrontend.LogDebug("MngUsr.CheckUsername called");
            bool result = true;
            SqlConnection dbc = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["db"]);
            SqlDataAdapter myAdapter = new SqlDataAdapter("SELECT * FROM tblUser WHERE Username=@Username AND idUser!=@idUser", dbc);
            myAdapter.SelectCommand.Parameters.AddWithValue("@Username", LPWebFrontend.ValidateString(this.tbUsername.Text));
            myAdapter.SelectCommand.Parameters.AddWithValue("@idUser", Convert.ToInt32(UserId, 10));
            DataSet myDataSet = new DataSet();
            // Fill opens and closes the connection itself because it is passed closed, so no Close
            // call is needed here.
            myAdapter.Fill(myDataSet);
            // Any matching row rejects the save and replaces whatever message CheckRequired may
            // have set.
            if (myDataSet.Tables[0].Rows.Count > 0) {
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 237);
                lblError.Visible = true;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Clears the stored password and sets ChangePassword to 1 for the edited id. It shows a
        /// success text once the command runs without an exception, without checking how many rows
        /// changed.
        /// </summary>
        private void ResetPassword() {
            LPWebFrontend.LogDebug("MngUsr.ResetPassword called");
            SqlConnection dbc = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["db"]);
            try {
                string SQLString = "UPDATE tblUser set ChangePassword = 1, Password='' WHERE idUser=@idUser";
                SqlCommand dbcmd = new SqlCommand(SQLString, dbc);
                dbcmd.Parameters.AddWithValue("@idUser", Convert.ToInt32(UserId, 10));
                dbc.Open();
                dbcmd.ExecuteNonQuery();
                lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 67);
                lblInfo.Visible = true;
            }
            catch (Exception ex) {
                LPWebFrontend.LogError("Error while reseting password: ", ex);
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 229);
                lblError.Visible = true;
            }
            finally {
                dbc.Close();
            }
            return;
        }

        /// <summary>
        /// Sets every caption and button text from the language collection in
        /// lpwebfrontend.Language. It runs on the first load, and again in SaveUser after
        /// administrators change their own language, so the page switches without another request.
        /// </summary>
        private void FillLabels() {
            LPWebFrontend.LogDebug("MngUsr.FillLabels called");
            this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            this.hlChangePassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 10);
            this.hlCustomizeViewAndModifyScreen.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
            this.hlUserSettings2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
            this.lblActive.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 105) + ":";
            this.lblAdminUser.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 225) + ":";
            this.lblAlias.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224) + ":";
            this.lblCanTools.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28) + ":";
            this.lblEMail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
            this.lblFirstName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 193) + ":";
            this.lblLanguage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206) + ":";
            this.lblLastLogin.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 226) + ":";
            this.lblLastName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194) + ":";
            this.lblUsername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1) + ":";
            this.lblViewAndModify.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26) + ":";
            this.lblCreateKeys.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 336) + ":";
            this.lblReports.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 343) + ":";
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 227) + ":";
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 272);
            this.lblReqInfo.Text = " = " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
            this.lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
            this.lbDelete.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 236);
            this.lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
            this.lbResetPassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 230);
            this.lblDefaultProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 364);
        }

        /// <summary>
        /// Copies the edited user into the inputs and builds the confirmation texts for delete and
        /// reset. It does nothing when UserId is "". Writing hfUserId is what carries the id into
        /// later postbacks.
        /// </summary>
        private void FillTextBoxes() {
            LPWebFrontend.LogDebug("MngUsr.FillTextBoxes called");
            if (UserId != "") {
                hfUserId.Value = UserId;
                string temp;
                // A new user gets empty fields, Active ticked and all rights cleared. Only the
                // delete question is built, since reset is hidden for new users.
                if (UserId == "-1") {
                    tbAlias.Text = "";
                    tbEmail.Text = "";
                    tbFirstName.Text = "";
                    lblLastLoginTxt.Text = "";
                    tbLastName.Text = "";
                    tbUsername.Text = "";
                    ddlLanguages.SelectedIndex = 0;
                    chkActive.Checked = true;
                    chkAdminUser.Checked = false;
                    chkViewAndModify.Checked = false;
                    chkCanTools.Checked = false;
                    chkCreateKeys.Checked = false;
                    chkReports.Checked = false;
                    temp = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234);
                    // Placeholder (1) becomes a space followed by a generic text instead of a
                    // name, and the other placeholders are removed.
                    temp = temp.Replace("(1)", " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223));
                    temp = temp.Replace("(2)", "");
                    temp = temp.Replace("((3))", "");
                    DeleteQuestion.Text = temp;
                }
                else {
                    tbAlias.Text = lpwebfrontend.user4settings.Alias;
                    tbEmail.Text = lpwebfrontend.user4settings.Email;
                    tbFirstName.Text = lpwebfrontend.user4settings.Firstname;
                    lblLastLoginTxt.Text = lpwebfrontend.user4settings.Lastlogin;
                    tbLastName.Text = lpwebfrontend.user4settings.Lastname;
                    tbUsername.Text = lpwebfrontend.user4settings.Username;
                    // Setting SelectedValue to a value missing from the list throws
                    // ArgumentOutOfRangeException. That exception is logged and the selection is
                    // left as it was. On the first load, FillCombos runs after this method and
                    // sets the language again once the list is filled.
                    try {
                        ddlLanguages.SelectedValue = lpwebfrontend.user4settings.Language;
                    }
                    catch (Exception ex) {
                        LPWebFrontend.LogError("error while selecting language: ", ex);
                    }
                    chkActive.Checked = lpwebfrontend.user4settings.IsActive;
                    chkAdminUser.Checked = lpwebfrontend.user4settings.IsAdmininstrator;
                    chkViewAndModify.Checked = lpwebfrontend.user4settings.CanViewAndModify;
                    chkCanTools.Checked = lpwebfrontend.user4settings.CanTools;
                    chkCreateKeys.Checked = lpwebfrontend.user4settings.CanCreateKeys;
                    chkReports.Checked = lpwebfrontend.user4settings.CanReports;
                    // Placeholders (1), (2) and (3) take first name, last name and username. For
                    // example "Ann", "Lee" and "alee" give " Ann", "Lee" and "alee". The leading
                    // space is added only when a first name exists, so an empty first name leaves
                    // no extra space.
                    temp = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234);
                    if (tbFirstName.Text != "") {
                        temp = temp.Replace("(1)", " " + tbFirstName.Text);
                    }
                    else {
                        temp = temp.Replace("(1)", "");
                    }
                    temp = temp.Replace("(2)", tbLastName.Text);
                    temp = temp.Replace("(3)", tbUsername.Text);
                    DeleteQuestion.Text = temp;
                    // The reset question uses the same placeholder rules with a different
                    // template.
                    temp = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 233);
                    if (tbFirstName.Text != "") {
                        temp = temp.Replace("(1)", " " + tbFirstName.Text);
                    }
                    else {
                        temp = temp.Replace("(1)", "");
                    }
                    temp = temp.Replace("(2)", tbLastName.Text);
                    temp = temp.Replace("(3)", tbUsername.Text);
                    ResetQuestion.Text = temp;
                }
            }
            return;
        }

        /// <summary>
        /// Rebuilds the language list, using each language's tag name as the value and its display
        /// name as the text. It also fills the project list, then selects the stored values for an
        /// existing user. It runs only on the first load, so on postbacks the lists come from view
        /// state.
        /// </summary>
        private void FillCombos() {
            this.ddlLanguages.Items.Clear();
            for (int i = 0; (i < MKLanguageCollection.LanguageCollection.Languages.Count); i++) {
                ListItem item = new ListItem();
                item.Value = MKLanguageCollection.LanguageCollection.Languages[i].TagName;
                item.Text = MKLanguageCollection.LanguageCollection.Languages[i].Name;
                this.ddlLanguages.Items.Add(item);
            }
            // A language that is not in the list leaves the selection unchanged; the exception is
            // ignored on purpose. A new user stays on the first entry.
            try {
                if (UserId != "-1") this.ddlLanguages.SelectedValue = lpwebfrontend.user4settings.Language;
            }
            catch (Exception) {
            }
            // Index 0 is selected before the stored project is tried, so an unknown or empty
            // project leaves the first entry selected.
            lpwebfrontend.FillProjectCombo(ddlDefaultProject, true);
            this.ddlDefaultProject.SelectedIndex = 0;
            if (UserId != "-1") {
                try {
                    this.ddlDefaultProject.SelectedValue = lpwebfrontend.user4settings.DefaultProject;
                }
                catch (Exception) {
                }
            }
            return;
        }

        /// <summary>
        /// Runs before the click handlers in the page lifecycle, so every handler sees UserId and
        /// user4settings already restored.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            // Registers LPWASAjaxHandler so that its methods can be called from the page's script.
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            lpwebfrontend = ((LPWebFrontend)(Session["LPWebFrontend"]));
            // Resetting both messages on every request means lblError.Visible reflects only this
            // request, which DeleteUser relies on.
            lblError.Visible = false;
            lblInfo.Visible = false;
            lblError.Text = "";
            bool ok = true;
            try {
                // A missing session value makes ToString throw. That exception lands in the
                // general catch below and also leads to the login page.
                if ((Session["Username"].ToString() == "")) {
                    Server.Transfer("Login.aspx?timeout=true");
                }
                else if (!lpwebfrontend.userloggedin.IsAdmininstrator) {
                    ok = false;
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception) {
                Server.Transfer("Login.aspx?timeout=true");
            }
            LPWebFrontend.LogPaging("LPWASManageUser.aspx");
            if (ok) {
                tabs.Initialize(LPWASTabulators.Scope_Tools);
                sidebar.Initialize(lpwebfrontend.ToolsMenu);
                // On the first request the id comes from the query, either "new" through the
                // option parameter or BrimeVikRF_idUser. Order matters: the id is set first, then
                // FillLabels, then FillTextBoxes writes hfUserId, then FillCombos selects the
                // stored language and project.
                if (!Page.IsPostBack) {
                    if (Request.Params["option"] == "new") {
                        // Writes the field directly, so no lookup runs and the settings links are
                        // not updated.
                        this.sUserID = "-1";
                    }
                    else {
                        // Goes through the setter, so user4settings and the links now refer to
                        // this id.
                        this.UserId = Request.Params["BrimeVikRF_idUser"];
                    }
                    // Keeps the list's page index so that cancel can return to the same page of
                    // the user list.
                    this.hfPageCount.Value = Request.Params["PI"];
                    FillLabels();
                    FillTextBoxes();
                    FillCombos();
                }
                else {
                    // On postback the id is read from the hidden field through the setter.
                    // user4settings is therefore fetched again before SaveUser copies the inputs
                    // into it.
                    UserId = hfUserId.Value;
                }
                // A new user has no stored record yet, so password reset and the settings links
                // are hidden. Active is ticked only by FillTextBoxes on the first load, so a
                // postback keeps the box as posted and a new user can be saved inactive.
                if (UserId == "-1") {
                    this.lbResetPassword.Visible = false;
                    this.imgResetPassword.Visible = false;
                    TableLinks.Visible = false;
                }
                else {
                    TableLinks.Visible = true;
                }
                // Checked on every request once the id is restored, which happens before
                // lbDelete_Click runs. The box is emptied first so the posted "true" is not
                // rendered back and the delete does not repeat on the next postback. A successful
                // delete transfers away, so a reset flagged in the same request is not reached.
                if (DoDelete.Text == "true") {
                    // do the delete
                    DoDelete.Text = "";
                    DeleteUser();
                }
                // Works like the delete trigger: the box is cleared, then the reset runs for the
                // id restored above.
                if (DoReset.Text == "true") {
                    // do the password-reset
                    DoReset.Text = "";
                    ResetPassword();
                }
            }
            else {
                LPWebFrontend.LogDebug("Access Denied!");
                // Reached when the logged-in user is not an administrator.
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Calls the empty InitializeComponent and then lets the base page do its own
        /// initialization.
        /// </summary>
        override protected void OnInit(EventArgs e) {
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
        private void InitializeComponent() {
        }
        #endregion

        /// <summary>
        /// This event handler will take the save button call from LPWASManageUsers.aspx.cs and do a save.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbSave_Click(object sender, EventArgs e) {
            // By the time this runs, Page_Load has restored UserId and reloaded user4settings, and
            // SaveUser depends on both.
            LPWebFrontend.LogAction("MngUsr.Save called");
            SaveUser();
        }

        /// <summary>
        /// This event handler will take the cancel button call from LPWASManageUsers.aspx.cs and go to the previous page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbCancel_Click(object sender, EventArgs e) {
            LPWebFrontend.LogAction("MngUsr.Cancel called");
            // Passes back the page index saved in hfPageCount on the first load. It is empty if
            // the PI parameter was missing then.
            Server.Transfer("LPWASManageUsers.aspx?PI=" + hfPageCount.Value);
        }

        /// <summary>
        /// This event handler will log the delete button call; the user is deleted in Page_Load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbDelete_Click(object sender, EventArgs e) {
            // Only logs. The delete itself depends on DoDelete being "true" when Page_Load runs.
            LPWebFrontend.LogAction("MngUsr.Delete called");
        }

        /// <summary>
        /// This event handler will log the resetpassword button call; the password is reset in Page_Load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbResetPassword_Click(object sender, EventArgs e) {
            // Only logs. The reset itself depends on DoReset being "true" when Page_Load runs.
            LPWebFrontend.LogAction("MngUsr.ResetPassword called");
        }

        /// <summary>
        /// This event handler will take the logout button call from LPWASToolBox.aspx.cs and le the user logout.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbLogout_Click(object sender, EventArgs e) {
            LPWebFrontend.LogAction("MngUsr.Logout called");
            // Abandoning the session drops the stored front-end object and username, so a later
            // request through Page_Load ends up at the login page.
            Session.Abandon();
            Server.Transfer("Login.aspx");
        }
    }
}
