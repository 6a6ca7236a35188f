/*
 * Shows and saves email server settings (server, port, account, password, sender) for a logged-in
 * user. Every request first checks the session login, sets up tabs and sidebar, and takes the
 * EmailSettings object from session or creates and stores one, so all postbacks work on the same
 * instance. The first request fills localized labels and, if reading the configuration succeeds,
 * the text boxes. Save copies the inputs into that object, checks the port and the password pair,
 * and writes only when every check passed, reporting the result in lblError.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;


using Ajax;
using LpWeb;


namespace LPWASInterface
{
    public class LPWASEmailSettings : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Controls

        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image imgTool;
        protected System.Web.UI.WebControls.Label lblToolHeader;
        protected System.Web.UI.WebControls.Label lblInformation;
        protected System.Web.UI.WebControls.Label lblHeader;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.WebControls.Label lblServer;
        protected System.Web.UI.WebControls.TextBox tbServer;
        protected System.Web.UI.WebControls.Label lblPort;
        protected System.Web.UI.WebControls.TextBox tbPort;
        protected System.Web.UI.WebControls.Label lblAccount;
        protected System.Web.UI.WebControls.TextBox tbAccount;
        protected System.Web.UI.WebControls.Label lblPassword;
        protected System.Web.UI.WebControls.TextBox tbPassword;
        protected System.Web.UI.WebControls.Label lblRepetition;
        protected System.Web.UI.WebControls.TextBox tbRepetition;
        protected System.Web.UI.WebControls.Label lblSender;
        protected System.Web.UI.WebControls.TextBox tbSender;
        protected System.Web.UI.WebControls.LinkButton lbSave;
        protected System.Web.UI.WebControls.LinkButton lbCancel;
        protected System.Web.UI.WebControls.HiddenField hfTmp;
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;

        #endregion

        #region Member Variables

        /// <summary>
        /// Taken from session on each load; supplies the language for every text lookup and the
        /// tools menu for the sidebar.
        /// </summary>
        private LPWebFrontend lpwebfrontend;
        
        /// <summary>
        /// Kept in session under "EmailSettings", so the instance read on the first request is the
        /// one Save changes on later postbacks.
        /// </summary>
        private EmailSettings esObj;
        #endregion

        #region Page Loader
		protected void Page_Load(object sender, EventArgs e)
		{
            // Initialize Ajax capability
            Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));

            // Read before the login check; later lines rely on it for the language and the menu.
            this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
            
            // Reset on every request, so a message shows only for the request that set it; red is
            // the default, switched to green only after a successful save.
            this.lblError.Visible = false;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Text = "";

            // A missing Username entry makes ToString throw, which the generic catch handles like
            // an empty name; ThreadAbortException, raised by Server.Transfer, is rethrown first so
            // the transfer is not caught again.
            try
            {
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
            LPWebFrontend.LogPaging("LPWASEmailSettings.aspx");

            // Initialize Tabulators
            this.tabs.Initialize(LPWASTabulators.Scope_Tools);
            this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);
            // The type test also covers a missing or differently typed entry, in which case a
            // fresh object is created and stored.
            if (Session["EmailSettings"] is EmailSettings)
            {
                this.esObj = Session["EmailSettings"] as EmailSettings;
            }
            else
            {
                this.esObj = new EmailSettings();
                Session.Add("EmailSettings", this.esObj);
            }
            // Controls are filled only on the first request, so on postbacks the boxes keep the
            // values the user posted.
            if (!this.IsPostBack)
            {
                this.FillLabels();
                // If reading fails, the boxes stay empty and an error text looked up by ID is
                // shown instead.
                if (this.esObj.ReadConfiguration())
                {
                    this.FillTextboxes();
                }
                else
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 361);
                    this.lblError.Visible = true;
                }
            } 
		}
        #endregion

        #region Fill labels and Textboxes

        /// <summary>
        /// Each text is looked up by numeric ID in the session language; field captions get a
        /// trailing colon, which Save strips again when naming the port field in an error.
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("UsrSets.FillLabels called");
            this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 349);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 350);
            this.lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 72);
            this.lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34);
            this.lblServer.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 357) + ":";
            this.lblPort.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 358) + ":";
            this.lblAccount.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 359) + ":";
            this.lblPassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2) + ":";
            this.lblRepetition.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 25) + ":";
            this.lblSender.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 360) + ":";
        }

        private void FillTextboxes()
        {
            this.tbServer.Text = this.esObj.Server;

            // Zero or a negative port, such as the -1 Save stores for an empty box, is shown as an
            // empty box.
            if (this.esObj.Port > 0)
            {
                this.tbPort.Text = this.esObj.Port.ToString();
            }
            else
            {
                this.tbPort.Text = "";
            }
            this.tbAccount.Text = this.esObj.Account;
            this.tbPassword.Text = "";

            // Passwortfelder bleiben leer; werden sie leer gelassen, bleibt das gespeicherte Passwort erhalten
            this.hfTmp.Value = "";
            this.tbSender.Text = this.esObj.Sender;
        }

        #endregion
        #region Save, Cancel

        protected void lbSave_Click(object sender, EventArgs e)
        {
            LPWebFrontend.LogAction("EmailSets.Cancel called");
            // Any input error sets inputValid to false and stops the write below.
            bool inputValid = true;

            // Values are copied into the session object before any check, so they stay there even
            // when the write is skipped.
            this.esObj.Server = this.tbServer.Text;

            // Example: "8080" gives 8080; "abc" throws FormatException and "99999999999"
            // OverflowException, both caught, giving a wrong-type message for the port field and
            // Port set to -1.
            if (this.tbPort.Text != "")
            {
                try
                {
                    this.esObj.Port = Convert.ToInt32(this.tbPort.Text);
                }
                catch (Exception)
                {
                    this.lblError.Text =
                        LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,
                        "wrong.type", this.lblPort.Text.Replace(":", ""),
                        MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
                    this.lblError.Visible = true;
                    this.esObj.Port = -1;
                    inputValid = false;
                }

            }
            else
            {
                this.esObj.Port = -1;
            }
            this.esObj.Account = this.tbAccount.Text;

            // The password changes only when at least one box has text and the first differs from
            // the stored one; two empty boxes keep the stored password. Example: "x" and "y"
            // differ, so the mismatch text is shown and nothing is written.
            if ((this.tbPassword.Text != "" || this.tbRepetition.Text != "") && this.esObj.Password != tbPassword.Text)
            {
                if (this.tbPassword.Text == this.tbRepetition.Text)
                {
                    this.esObj.Password = this.tbPassword.Text;
                }
                else
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 29);
                    this.lblError.Visible = true;
                    inputValid = false;
                }

            }
            this.esObj.Sender = this.tbSender.Text;

            // The write runs only when no check failed; its boolean result picks a success text in
            // green or a failure text in red.
            if (inputValid)
            {
                if (this.esObj.WriteConfiguration())
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 363);
                    this.lblError.ForeColor = System.Drawing.Color.ForestGreen;
                    this.lblError.Visible = true;
                }
                else
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 362);
                    this.lblError.Visible = true;
                }
            }
        }

        protected void lbCancel_Click(object sender, EventArgs e)
        {
            LPWebFrontend.LogAction("EmailSets.Cancel called");
            // Leaves without writing; values copied into the session object by an earlier unsaved
            // attempt remain there.
            Server.Transfer("LPWASTools.aspx");
        }
        #endregion
    }
}
