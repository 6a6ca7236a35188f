/*
 * Lets a user choose which fields appear in two lists, one of activations and one of requests, by
 * ticking checkboxes, and stores the choice on a user record as two ';'-separated lists of numeric
 * text IDs. On the first load the page labels every checkbox with a language text, picks the
 * target user from the query string, fills the user dropdown and then ticks the boxes. It ticks
 * them by turning each stored ID back into its text and matching that against the label texts, so
 * labels must be filled before boxes are ticked. The LPWebFrontend object taken from the session
 * carries the logged-in user, the user being edited and the language across postbacks. When the
 * dropdown is visible ("manage" mode), saving and ticking both work on the selected user;
 * otherwise they work on the logged-in user.
 */
namespace LPWASInterface {
    using Ajax;
    using System;
    using System.Collections;
    using System.Threading;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using LpWeb;

    /// <summary>
    /// Implements IRequiresSessionState so Session is available in Page_Load, where the
    /// LPWebFrontend and Username entries are read.
    /// </summary>
    public class LPWASDisplayFields : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {

        /// <summary>
        /// These controls are created from the page markup and matched to fields by name, so
        /// renaming a field without the markup leaves it null.
        /// </summary>
        protected System.Web.UI.WebControls.Image imgTool;

        protected System.Web.UI.WebControls.Label lblToolHeader;

        protected System.Web.UI.WebControls.Label lblInformation;

        protected System.Web.UI.WebControls.Label lblError;

        protected System.Web.UI.WebControls.Label lblInfo;

        protected System.Web.UI.WebControls.Label lblHeaderAct;

        protected System.Web.UI.WebControls.Label lblUser;

        protected System.Web.UI.WebControls.DropDownList ddlUsers;

        /// <summary>
        /// Each Label/CheckBox pair from here through lblCreated/chkCreated is one activation
        /// field. The label's text (language text plus ':') is what CheckTheBoxesActivation
        /// compares stored IDs against, so each pair must stay in step with FillLabelsActivation
        /// and Save.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblCheckLicenceDays;

        protected System.Web.UI.WebControls.CheckBox chkCheckLicenceDays;

        protected System.Web.UI.WebControls.Label lblExternalGroup;

        protected System.Web.UI.WebControls.CheckBox chkExternalGroup;

        protected System.Web.UI.WebControls.Label lblIsLocked;

        protected System.Web.UI.WebControls.CheckBox chkIsLocked;

        protected System.Web.UI.WebControls.Label lblMaxTries;

        protected System.Web.UI.WebControls.CheckBox chkMaxTries;

        protected System.Web.UI.WebControls.Label lblProjectnameAct;

        protected System.Web.UI.WebControls.CheckBox chkProjectnameAct;

        protected System.Web.UI.WebControls.Label lblEntrykey;

        protected System.Web.UI.WebControls.CheckBox chkEntrykey;

        protected System.Web.UI.WebControls.Label lblExternalID;

        protected System.Web.UI.WebControls.CheckBox chkExternalID;

        protected System.Web.UI.WebControls.Label lblKeytype;

        protected System.Web.UI.WebControls.CheckBox chkKeytype;

        protected System.Web.UI.WebControls.Label lblModuleIDAct;

        protected System.Web.UI.WebControls.CheckBox chkModuleIDAct;

        protected System.Web.UI.WebControls.Label lblTries;

        protected System.Web.UI.WebControls.CheckBox chkTries;

        protected System.Web.UI.WebControls.Label lblCustomerNameAct;

        protected System.Web.UI.WebControls.CheckBox chkCustomerNameAct;

        protected System.Web.UI.WebControls.Label lblEmailAct;

        protected System.Web.UI.WebControls.CheckBox chkEmailAct;

        protected System.Web.UI.WebControls.Label lblCreated;

        protected System.Web.UI.WebControls.CheckBox chkCreated;

        /// <summary>
        /// lblHeader and lblUser2 head the request section. The pairs from chkCustomername to
        /// chkRunNo are request fields: FillLabelsRequest labels them, Save stores them in
        /// faRequests and CheckTheBoxesRequest restores them.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblHeader;

        protected System.Web.UI.WebControls.Label lblUser2;

        protected System.Web.UI.WebControls.Label lblCustomername;

        protected System.Web.UI.WebControls.CheckBox chkCustomername;

        protected System.Web.UI.WebControls.Label lblFileDate;

        protected System.Web.UI.WebControls.CheckBox chkFileDate;

        protected System.Web.UI.WebControls.Label lblLicenceID;

        protected System.Web.UI.WebControls.CheckBox chkLicenceID;

        protected System.Web.UI.WebControls.Label lblOEMname;

        protected System.Web.UI.WebControls.CheckBox chkOEMname;

        protected System.Web.UI.WebControls.Label lblRequesttype;

        protected System.Web.UI.WebControls.CheckBox chkRequesttype;

        protected System.Web.UI.WebControls.Label lblEMail;

        protected System.Web.UI.WebControls.CheckBox chkEMail;

        protected System.Web.UI.WebControls.Label lblFileVersion;

        protected System.Web.UI.WebControls.CheckBox chkFileVersion;

        protected System.Web.UI.WebControls.Label lblLPVersion;

        protected System.Web.UI.WebControls.CheckBox chkLPVersion;

        protected System.Web.UI.WebControls.Label lblProjectname;

        protected System.Web.UI.WebControls.CheckBox chkProjectname;

        protected System.Web.UI.WebControls.Label lblResult;

        protected System.Web.UI.WebControls.CheckBox chkResult;

        protected System.Web.UI.WebControls.Label lblTheKey;

        protected System.Web.UI.WebControls.CheckBox chkTheKey;

        protected System.Web.UI.WebControls.Label lblIPAddress;

        protected System.Web.UI.WebControls.CheckBox chkIPAddress;

        protected System.Web.UI.WebControls.Label lblModuleID;

        protected System.Web.UI.WebControls.CheckBox chkModuleID;

        protected System.Web.UI.WebControls.Label lblRequestTime;

        protected System.Web.UI.WebControls.CheckBox chkRequestTime;

        protected System.Web.UI.WebControls.Label lblRunNo;

        protected System.Web.UI.WebControls.CheckBox chkRunNo;

        protected System.Web.UI.WebControls.LinkButton lbSave;

        protected System.Web.UI.WebControls.LinkButton lbCancel;

        /// <summary>
        /// The UserId setter rewrites the NavigateUrl of both links so they open the password and
        /// settings pages for the same user, adding action=manage in manage mode.
        /// </summary>
        protected System.Web.UI.WebControls.HyperLink hlChangePassword;

        protected System.Web.UI.WebControls.HyperLink hlUserSettings2;

        protected System.Web.UI.HtmlControls.HtmlForm FormTools;

        /// <summary>
        /// tabs and sidebar are initialized in Page_Load on every request, postbacks included.
        /// </summary>
        protected LPWASHeader header;

        protected LPWASTabulators tabs;

        protected LPWASSidebar sidebar;

        /// <summary>
        /// Taken from Session["LPWebFrontend"] at the start of each request. Its user4settings
        /// survives postbacks, which is why Save and the dropdown handler can use it without
        /// reading idUser again.
        /// </summary>
        private LPWebFrontend lpwebfrontend;

        /// <summary>
        /// Raw idUser string as last assigned through UserId; it starts empty and is only changed
        /// by the property setter.
        /// </summary>
        private string sUserID = "";

        /// <summary>
        /// True in manage mode. A new page object is created for each request, so this is false on
        /// postbacks unless a handler sets it again, as ddlUsers_SelectedIndexChanged does.
        /// </summary>
        private bool bManageUser = false;

        /// <summary>
        /// Typed access to the request's profile; the cast throws if the configured profile is not
        /// a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Typed access to the running HttpApplication; the cast throws InvalidCastException if the
        /// application class is not GlobalClass.
        /// </summary>
        protected GlobalClass ApplicationInstance {
            get {
                return ((GlobalClass)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Setting the id resolves the user record into lpwebfrontend.user4settings and rewrites
        /// both links, so bManageUser must already hold its final value. A null id converts to 0,
        /// and a non-numeric one throws FormatException, which is not caught here.
        /// </summary>
        private string UserId {
            get {
                return this.sUserID;
            }
            set {
                this.sUserID = value;
                // Parsed in base 10; for example "42" gives 42, and the user GetByID(42) returns
                // becomes the one whose settings the page edits.
                this.lpwebfrontend.user4settings = this.lpwebfrontend.Users.GetByID(System.Convert.ToInt32(this.sUserID, 10));
                // Manage mode adds action=manage to both links, the same query value Page_Load
                // reads here to show the dropdown.
                if ((this.bManageUser == true)) {
                    this.hlChangePassword.NavigateUrl = ("LPWASChangePassword.aspx?action=manage&idUser=" + this.sUserID);
                    this.hlUserSettings2.NavigateUrl = ("LPWASUserSettings.aspx?action=manage&idUser=" + this.sUserID);
                }
                else {
                    this.hlChangePassword.NavigateUrl = ("LPWASChangePassword.aspx?idUser=" + this.sUserID);
                    this.hlUserSettings2.NavigateUrl = ("LPWASUserSettings.aspx?idUser=" + this.sUserID);
                }
            }
        }

        /// <summary>
        /// Collects the ticked boxes into two lists of numeric IDs, joins each with ';' and writes
        /// both to one user record. Where a label is built from a literal ID, such as 71 for
        /// chkCheckLicenceDays, Save stores that same number, which is what lets the restore
        /// methods map it back. For example, with only the check-licence-days and is-locked boxes
        /// ticked, the activation list is [71, 35]. The order follows the if statements below, not
        /// the layout on screen.
        /// </summary>
        private void Save() {
            System.Collections.ArrayList faActivations = new System.Collections.ArrayList();
            if ((this.chkCheckLicenceDays.Checked == true)) {
                faActivations.Add(71);
            }
            if ((this.chkEntrykey.Checked == true)) {
                faActivations.Add(39);
            }
            if ((this.chkExternalGroup.Checked == true)) {
                faActivations.Add(87);
            }
            if ((this.chkExternalID.Checked == true)) {
                faActivations.Add(88);
            }
            if ((this.chkIsLocked.Checked == true)) {
                faActivations.Add(35);
            }
            if ((this.chkKeytype.Checked == true)) {
                faActivations.Add(37);
            }
            if ((this.chkMaxTries.Checked == true)) {
                faActivations.Add(36);
            }
            if ((this.chkModuleIDAct.Checked == true)) {
                faActivations.Add(46);
            }
            if ((this.chkProjectnameAct.Checked == true)) {
                faActivations.Add(85);
            }
            if ((this.chkTries.Checked == true)) {
                faActivations.Add(70);
            }
            if ((this.chkCustomerNameAct.Checked == true)) {
                faActivations.Add(38);
            }
            if ((this.chkEmailAct.Checked == true)) {
                faActivations.Add(45);
            }
            if ((this.chkCreated.Checked == true)) {
                faActivations.Add(89);
            }

            LPWebFrontend.LogDebug("DispFlds.Save: Activations wrote to List");

            // Request fields go into a separate list. Some IDs, such as 38, 45, 39, 46 and 85,
            // also appear in the activation list; the two lists are stored in separate strings and
            // restored by separate methods, so they do not mix.
            System.Collections.ArrayList faRequests = new System.Collections.ArrayList();
            if ((this.chkRequestTime.Checked == true)) {
                faRequests.Add(100);
            }
            if ((this.chkCustomername.Checked == true)) {
                faRequests.Add(38);
            }
            if ((this.chkEMail.Checked == true)) {
                faRequests.Add(45);
            }
            if ((this.chkFileDate.Checked == true)) {
                faRequests.Add(96);
            }
            if ((this.chkFileVersion.Checked == true)) {
                faRequests.Add(95);
            }
            if ((this.chkIPAddress.Checked == true)) {
                faRequests.Add(47);
            }
            if ((this.chkLicenceID.Checked == true)) {
                faRequests.Add(44);
            }
            if ((this.chkLPVersion.Checked == true)) {
                faRequests.Add(97);
            }
            if ((this.chkModuleID.Checked == true)) {
                faRequests.Add(46);
            }
            if ((this.chkOEMname.Checked == true)) {
                faRequests.Add(98);
            }
            if ((this.chkProjectname.Checked == true)) {
                faRequests.Add(85);
            }
            if ((this.chkRequesttype.Checked == true)) {
                faRequests.Add(68);
            }
            if ((this.chkResult.Checked == true)) {
                faRequests.Add(69);
            }
            if ((this.chkRunNo.Checked == true)) {
                faRequests.Add(99);
            }
            if ((this.chkTheKey.Checked == true)) {
                faRequests.Add(39);
            }

            LPWebFrontend.LogDebug("DispFlds.Save: Requests wrote to List");

            // The target user follows the dropdown's visibility, the same test both restore
            // methods use, so the boxes shown and the record saved belong to the same user.
            bool bSaved;
            if (ddlUsers.Visible == true) {
                // user4settings lives on the session object, so after a dropdown change it holds
                // the user picked there.
                bSaved = this.lpwebfrontend.Users.UpdateUserDisplayFields(LPWebFrontend.ArrayList2String(faActivations, ";"), LPWebFrontend.ArrayList2String(faRequests, ";"), this.lpwebfrontend.user4settings);
            }
            else {
                bSaved = this.lpwebfrontend.Users.UpdateUserDisplayFields(LPWebFrontend.ArrayList2String(faActivations, ";"), LPWebFrontend.ArrayList2String(faRequests, ";"), this.lpwebfrontend.userloggedin);
            }
            // On success the info label shows text 281 and the frontend is notified. On failure
            // only the error label shows text 282.
            if ((bSaved == true)) {
                LPWebFrontend.LogDebug("DispFlds.Save successful!");
                this.lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 281);
                this.lblInfo.Visible = true;

                // Not reached after a failed save, so DisplayFieldsChanged runs only when
                // UpdateUserDisplayFields reported success.
                this.lpwebfrontend.DisplayFieldsChanged();
            }
            else {
                LPWebFrontend.LogDebug("DispFlds.Save failed!");
                this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 282);
                this.lblError.Visible = true;
            }
        }

        /// <summary>
        /// Shows whose fields are being edited, fills the dropdown with every user name, then
        /// selects user4settings. It reads user4settings, so the UserId setter must run first.
        /// </summary>
        private void FillCombos() {
            LPWebFrontend.LogDebug("DispFlds.FillCombos");

            // The name is shown only when the edited user has a name and differs from the
            // logged-in user. For example, editing userB while logged in as userA sets both labels
            // to " " + text 344 + " userB"; editing yourself blanks them.
            if ((((this.lpwebfrontend.user4settings.Username != "") 
                        && (this.lpwebfrontend.user4settings.Username != this.lpwebfrontend.userloggedin.Username)) == true)) {
                this.lblUser.Text = (" " 
                            + (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) 
                            + (" " + this.lpwebfrontend.user4settings.Username)));
                this.lblUser2.Text = (" " 
                            + (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) 
                            + (" " + this.lpwebfrontend.user4settings.Username)));
            }
            else {
                this.lblUser.Text = "";
                this.lblUser2.Text = "";
            }

            // Clearing first makes the list hold exactly one entry per user, whatever items the
            // control already had.
            ddlUsers.Items.Clear();
            for (int i = 0; (i < this.lpwebfrontend.Users.Count); i = (i + 1)) {
                this.ddlUsers.Items.Add(this.lpwebfrontend.Users.Get(i).Username);
            }

            // Setting SelectedValue to a name not among the items throws
            // ArgumentOutOfRangeException, so user4settings must be one of the listed users.
            this.ddlUsers.SelectedValue = this.lpwebfrontend.user4settings.Username;
        }

        /// <summary>
        /// Sets the tool header, link and button captions in the session's language. It runs only
        /// on the first load; the label texts then persist across postbacks through the controls'
        /// view state.
        /// </summary>
        private void FillLabels() {
            LPWebFrontend.LogDebug("DispFlds.FillLabels");
            this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            this.hlChangePassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 10);
            this.hlUserSettings2.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 82);
            this.lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 72);
            this.lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34);
        }

        /// <summary>
        /// Each label is the language text for an ID plus ':'. CheckTheBoxesActivation builds the
        /// same string from the stored IDs, so changing the format or suffix here without changing
        /// it there stops boxes from being restored.
        /// </summary>
        private void FillLabelsActivation() {
            LPWebFrontend.LogDebug("DispFlds.FillLabelsActivation");

            this.lblHeaderAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 149);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 148);

            // Text 71 plus ':' here matches the 71 that Save stores for chkCheckLicenceDays.
            this.lblCheckLicenceDays.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 71) + ":");
            // Labels built from MKLanguageCollection.textIDs constants are restored only if the
            // text for the ID Save stores (85, 35 or 38) equals the text for the named constant.
            this.lblProjectnameAct.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.PROJECT) + ":");
            this.lblExternalGroup.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 87) + ":");
            this.lblModuleIDAct.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 46) + ":");
            this.lblExternalID.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 88) + ":");
            this.lblKeytype.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 37) + ":");
            this.lblEntrykey.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39) + ":");
            this.lblIsLocked.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.ISLOCKED) + ":");
            this.lblTries.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 70) + ":");
            this.lblMaxTries.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 36) + ":");
            this.lblCustomerNameAct.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.CUSTOMERNAME) + ":");
            this.lblEmailAct.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 45) + ":");
            this.lblCreated.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 89) + ":");
        }

        /// <summary>
        /// Uses the same labelling scheme for the request section; CheckTheBoxesRequest matches
        /// stored IDs against these texts.
        /// </summary>
        private void FillLabelsRequest() {
            LPWebFrontend.LogDebug("DispFlds.FillLabelsRequest");

            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 147);

            this.lblModuleID.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 46) + ":");
            this.lblProjectname.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.PROJECT) + ":");
            this.lblIPAddress.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 47) + ":");
            this.lblLicenceID.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 44) + ":");
            this.lblRequestTime.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 100) + ":");
            this.lblEMail.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 45) + ":");
            this.lblTheKey.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39) + ":");
            this.lblRequesttype.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 68) + ":");
            this.lblFileVersion.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 95) + ":");
            this.lblResult.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.RESULT) + ":");
            this.lblFileDate.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 96) + ":");
            this.lblLPVersion.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 97) + ":");
            this.lblCustomername.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.CUSTOMERNAME) + ":");
            this.lblOEMname.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 98) + ":");
            this.lblRunNo.Text = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 99) + ":");
        }

        /// <summary>
        /// Clearing first is required because both restore methods only ever set boxes to true.
        /// Without it, a dropdown change would keep the previous user's ticks next to the new
        /// user's.
        /// </summary>
        private void CheckTheBoxes() {
            LPWebFrontend.LogDebug("DispFlds.CheckTheBoxes");

            UncheckTheBoxes();
            CheckTheBoxesActivation();
            CheckTheBoxesRequest();
        }

        /// <summary>
        /// Resets all 28 checkboxes, the 13 activation boxes and the 15 request boxes alike.
        /// </summary>
        private void UncheckTheBoxes() {
            LPWebFrontend.LogDebug("DispFlds.UncheckTheBoxes");

            this.chkCheckLicenceDays.Checked = false;
            this.chkExternalGroup.Checked = false;
            this.chkExternalID.Checked = false;
            this.chkIsLocked.Checked = false;
            this.chkKeytype.Checked = false;
            this.chkMaxTries.Checked = false;
            this.chkModuleIDAct.Checked = false;
            this.chkProjectnameAct.Checked = false;
            this.chkTries.Checked = false;
            this.chkEntrykey.Checked = false;
            this.chkCustomerNameAct.Checked = false;
            this.chkEmailAct.Checked = false;
            this.chkRequestTime.Checked = false;
            this.chkCustomername.Checked = false;
            this.chkEMail.Checked = false;
            this.chkCreated.Checked = false;
            this.chkFileDate.Checked = false;
            this.chkFileVersion.Checked = false;
            this.chkIPAddress.Checked = false;
            this.chkLicenceID.Checked = false;
            this.chkLPVersion.Checked = false;
            this.chkModuleID.Checked = false;
            this.chkOEMname.Checked = false;
            this.chkProjectname.Checked = false;
            this.chkRequesttype.Checked = false;
            this.chkResult.Checked = false;
            this.chkRunNo.Checked = false;
            this.chkTheKey.Checked = false;
        }

        /// <summary>
        /// Restores the activation ticks. Each stored ID is turned into its language text plus ':'
        /// and compared with each activation label in turn. The first label with equal text gets
        /// its box ticked; an ID whose text matches no label is ignored.
        /// </summary>
        private void CheckTheBoxesActivation() {
            LPWebFrontend.LogDebug("DispFlds.CheckTheBoxesActivation");

            string sActivation = "";
            System.Collections.ArrayList faActivations;

            // Reads the edited user's fields when the dropdown is visible, otherwise the logged-in
            // user's, the same choice Save makes.
            if (ddlUsers.Visible == true) {
                faActivations = LPWebFrontend.String2ArrayList(this.lpwebfrontend.user4settings.DisplayFieldsWASActivation, ";");
            }
            else {
                faActivations = LPWebFrontend.String2ArrayList(this.lpwebfrontend.userloggedin.DisplayFieldsWASActivation, ";");
            }
            // For a stored value split on ';' into 71 and 35, the first pass builds text 71 plus
            // ':', which equals lblCheckLicenceDays.Text, so chkCheckLicenceDays is ticked.
            for (int i = 0; (i < faActivations.Count); i = (i + 1)) {
                // An entry that is not a number, or a lookup that throws, lands in the catch and
                // becomes the empty string. Every label ends with ':', so the empty string matches
                // none and the entry is skipped.
                try {
                    sActivation = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, System.Convert.ToInt32(faActivations[i])) + ":");
                }
                catch (System.Exception ex) {
                    sActivation = "";
                }
                // The chain stops at the first equal label, so if two labels had the same text,
                // only the earlier box in this chain would be ticked.
                if ((sActivation == this.lblCheckLicenceDays.Text)) {
                    this.chkCheckLicenceDays.Checked = true;
                }
                else {
                    if ((sActivation == this.lblExternalGroup.Text)) {
                        this.chkExternalGroup.Checked = true;
                    }
                    else {
                        if ((sActivation == this.lblExternalID.Text)) {
                            this.chkExternalID.Checked = true;
                        }
                        else {
                            if ((sActivation == this.lblIsLocked.Text)) {
                                this.chkIsLocked.Checked = true;
                            }
                            else {
                                if ((sActivation == this.lblKeytype.Text)) {
                                    this.chkKeytype.Checked = true;
                                }
                                else {
                                    if ((sActivation == this.lblMaxTries.Text)) {
                                        this.chkMaxTries.Checked = true;
                                    }
                                    else {
                                        if ((sActivation == this.lblModuleIDAct.Text)) {
                                            this.chkModuleIDAct.Checked = true;
                                        }
                                        else {
                                            if ((sActivation == this.lblProjectnameAct.Text)) {
                                                this.chkProjectnameAct.Checked = true;
                                            }
                                            else {
                                                if ((sActivation == this.lblTries.Text)) {
                                                    this.chkTries.Checked = true;
                                                }
                                                else {
                                                    if ((sActivation == this.lblCustomerNameAct.Text)) {
                                                        this.chkCustomerNameAct.Checked = true;
                                                    }
                                                    else {
                                                        if ((sActivation == this.lblEmailAct.Text)) {
                                                            this.chkEmailAct.Checked = true;
                                                        }
                                                        else {
                                                            if ((sActivation == this.lblCreated.Text)) {
                                                                this.chkCreated.Checked = true;
                                                            }
                                                            else {
                                                                if ((sActivation == this.lblEntrykey.Text)) {
                                                                    this.chkEntrykey.Checked = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the request ticks with the same scheme as CheckTheBoxesActivation, reading
        /// DisplayFieldsWASRequest from the same user that Save would write.
        /// </summary>
        private void CheckTheBoxesRequest() {
            LPWebFrontend.LogDebug("DispFlds.CheckTheBoxesRequest");

            string sRequest = "";
            System.Collections.ArrayList faRequests;

            if (ddlUsers.Visible == true) {
                faRequests = LPWebFrontend.String2ArrayList(this.lpwebfrontend.user4settings.DisplayFieldsWASRequest, ";");
            }
            else {
                faRequests = LPWebFrontend.String2ArrayList(this.lpwebfrontend.userloggedin.DisplayFieldsWASRequest, ";");
            }
            for (int i = 0; (i < faRequests.Count); i = (i + 1)) {
                // A conversion or lookup failure leaves sRequest empty, which matches no label
                // because each request label ends with ':'.
                try {
                    sRequest = (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, System.Convert.ToInt32(faRequests[i])) + ":");
                }
                catch (System.Exception ex) {
                    sRequest = "";
                }
                if ((sRequest == this.lblRequestTime.Text)) {
                    this.chkRequestTime.Checked = true;
                }
                else {
                    if ((sRequest == this.lblCustomername.Text)) {
                        this.chkCustomername.Checked = true;
                    }
                    else {
                        if ((sRequest == this.lblEMail.Text)) {
                            this.chkEMail.Checked = true;
                        }
                        else {
                            if ((sRequest == this.lblFileDate.Text)) {
                                this.chkFileDate.Checked = true;
                            }
                            else {
                                if ((sRequest == this.lblFileVersion.Text)) {
                                    this.chkFileVersion.Checked = true;
                                }
                                else {
                                    if ((sRequest == this.lblIPAddress.Text)) {
                                        this.chkIPAddress.Checked = true;
                                    }
                                    else {
                                        if ((sRequest == this.lblLicenceID.Text)) {
                                            this.chkLicenceID.Checked = true;
                                        }
                                        else {
                                            if ((sRequest == this.lblLPVersion.Text)) {
                                                this.chkLPVersion.Checked = true;
                                            }
                                            else {
                                                if ((sRequest == this.lblModuleID.Text)) {
                                                    this.chkModuleID.Checked = true;
                                                }
                                                else {
                                                    if ((sRequest == this.lblOEMname.Text)) {
                                                        this.chkOEMname.Checked = true;
                                                    }
                                                    else {
                                                        if ((sRequest == this.lblProjectname.Text)) {
                                                            this.chkProjectname.Checked = true;
                                                        }
                                                        else {
                                                            if ((sRequest == this.lblRequesttype.Text)) {
                                                                this.chkRequesttype.Checked = true;
                                                            }
                                                            else {
                                                                if ((sRequest == this.lblResult.Text)) {
                                                                    this.chkResult.Checked = true;
                                                                }
                                                                else {
                                                                    if ((sRequest == this.lblRunNo.Text)) {
                                                                        this.chkRunNo.Checked = true;
                                                                    }
                                                                    else {
                                                                        if ((sRequest == this.lblTheKey.Text)) {
                                                                            this.chkTheKey.Checked = true;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every request. It registers the Ajax handler type, takes the session's frontend
        /// object, hides old messages and sends users without a session name to the login page.
        /// Only on the first load does it fill labels, choose the user, fill the dropdown and tick
        /// boxes, in an order where each step needs the one before.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));

            this.lpwebfrontend = ((LPWebFrontend)(this.Session["LPWebFrontend"]));
            // Messages are cleared at the start of each request, so Save's success or error text
            // shows only on the postback that produced it.
            this.lblError.Visible = false;
            this.lblError.Text = "";
            this.lblInfo.Visible = false;
            this.lblInfo.Text = "";

            // A missing Session["Username"] makes ToString throw, and the general catch turns that
            // into the same transfer to the login page.
            try {
                if ((this.Session["Username"].ToString() == "")) {
                    // Server.Transfer ends the request by throwing ThreadAbortException. The catch
                    // that rethrows it keeps the general catch from treating the transfer as an
                    // error and transferring a second time.
                    Server.Transfer("Login.aspx?timeout=true");
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (System.Exception exc) {
                Server.Transfer("Login.aspx?timeout=true");
            }

            LPWebFrontend.LogPaging("LPWASDisplayFields.aspx");
            this.tabs.Initialize(LPWASTabulators.Scope_Tools);
            this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);

            // On postbacks none of this block runs. Labels, dropdown items, visibility and ticks
            // come back through the posted form and view state, and user4settings through the
            // session object.
            if (!IsPostBack) {
                // Labels come first because CheckTheBoxes matches stored IDs against label text.
                FillLabels();
                FillLabelsActivation();
                FillLabelsRequest();

                // Only action=manage shows the dropdown. Its visibility then decides, for Save and
                // CheckTheBoxes, whether user4settings or the logged-in user is used.
                if ((Request.Params["action"] == "manage")) {
                    this.bManageUser = true;
                    ddlUsers.Visible = true;
                }
                else {
                    this.bManageUser = false;
                    ddlUsers.Visible = false;
                }
                // This must follow the bManageUser assignment, because the setter builds the links
                // from it. It must also come before FillCombos and CheckTheBoxes, which read the
                // user4settings it sets.
                this.UserId = Request.Params["idUser"];
                FillCombos();
                CheckTheBoxes();
            }
        }

        /// <summary>
        /// Save does not transfer away, so the page renders again with the posted ticks and either
        /// the info or the error label.
        /// </summary>
        protected void lbSave_Click(object sender, System.EventArgs e) {
            LPWebFrontend.LogAction("DispFlds.Save called");
            this.Save();
        }

        /// <summary>
        /// Leaves for the tools page without saving, so ticks changed since the last save are
        /// dropped.
        /// </summary>
        protected void lbCancel_Click(object sender, System.EventArgs e) {
            LPWebFrontend.LogAction("DispFlds.Cancel called");
            this.Server.Transfer("LPWASTools.aspx");
        }

        /// <summary>
        /// Abandons the session, including the LPWebFrontend object, before sending the user to the
        /// login page.
        /// </summary>
        protected void lbLogout_Click(object sender, System.EventArgs e) {
            LPWebFrontend.LogAction("DispFlds.Logout called");
            this.Session.Abandon();
            this.Server.Transfer("Login.aspx");
        }

        /// <summary>
        /// Switches the page to the user picked in the dropdown. It looks the user up by name,
        /// reassigns UserId, refreshes the name labels and re-ticks the boxes from that user's
        /// stored fields. The UserId setter resolves user4settings a second time, by the IDUser of
        /// the user found by name.
        /// </summary>
        protected void ddlUsers_SelectedIndexChanged(object sender, System.EventArgs e) {
            LPWebFrontend.LogAction("DispFlds.Userlist changed");
            // bManageUser starts false on each postback, so it is set here before UserId rebuilds
            // the links with action=manage.
            this.bManageUser = true;
            this.lpwebfrontend.user4settings = this.lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
            this.UserId = this.lpwebfrontend.user4settings.IDUser.ToString();
            // Uses the same name rule as FillCombos; the dropdown items themselves are not
            // refilled.
            if ((((this.lpwebfrontend.user4settings.Username != "") 
                        && (this.lpwebfrontend.user4settings.Username != this.lpwebfrontend.userloggedin.Username)) == true)) {
                this.lblUser.Text = (" " 
                            + (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) 
                            + (" " + this.lpwebfrontend.user4settings.Username)));
                this.lblUser2.Text = (" " 
                            + (MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) 
                            + (" " + this.lpwebfrontend.user4settings.Username)));
            }
            else {
                this.lblUser.Text = "";
                this.lblUser2.Text = "";
            }
            // Clears and re-ticks all boxes. Labels are not refilled here and keep the texts set
            // on the first load, which the matching depends on.
            CheckTheBoxes();
        }

        protected override void OnInit(System.EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Base initialization runs after InitializeComponent, which adds nothing here.
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        }
    }
}
