namespace LPWASInterface
{
    using System;
    using BrimeVik;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.Profile;
    using LpWeb;

    /// <summary>
    /// Administration page on which a licence key can be entered and analysed.
    /// </summary>
    public class LPWASLicenceInformation : Page, IRequiresSessionState
    {
        // Visual element declarations
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected Image imgTool;
        protected Label lblToolHeader;
        protected Label lblError;
        protected Label lblInformation;
        protected Label lblHeader;
        protected Label lblReqInfo;
        protected Label lblKey;
        protected TextBox tbKey;
        protected RequiredFieldValidator rfvKey;
        protected Button btnAnalyseKey;
        protected Button btnCancel;
        protected Label lblResult;
        protected HtmlForm FormTools;

        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }

        protected GlobalClass ApplicationInstance
        {
            get
            {
                return (GlobalClass)Context.ApplicationInstance;
            }
        }

        private LPWebFrontend lpwebfrontend;

        /// <summary>
        /// Fill multilingual labels
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("Import.FillLabels called");
            this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 28);
            this.lblReqInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 11);
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 317);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 318);
            // Spaces pad the button captions so the text does not touch the button edges.
            this.btnAnalyseKey.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 316) + " ";
            this.btnCancel.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34) + " ";
            this.lblKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39) + ":";
            // The error text is built from the same caption as the key label (ID 39), so validator
            // message and field name stay in step.
            this.rfvKey.ErrorMessage = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39));
        }

        private void AnalyseKey()
        {
            // Only reveals the result label; Page_Load has already emptied its text on this
            // request.
            this.lblResult.Visible = true;            
        }

        /// <summary>
        /// This event handler runs whenever the page is loaded.
        /// </summary>
        /// <param name="sender">Sending control</param>
        /// <param name="e">Event arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registration runs on every request, including postbacks, so Ajax calls to
            // LPWASAjaxHandler stay available on the rendered page.
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

            // Error and result labels are reset on every request, so a message shows only for the
            // request that produced it.
            this.lblError.Visible = false;
            this.lblError.Text = "";            
            this.lblResult.Text = "";
            this.lblResult.Visible = false;

            bool hasAccess = true;

            try
            {
                // A missing session value or frontend makes this throw; the catch sends the user
                // to the login page as a timed-out session.
                if (Session["Username"].ToString() == "")
                    Server.Transfer("Login.aspx?timeout=true");
                else if (!this.lpwebfrontend.userloggedin.IsAdmininstrator)  // Security
                    hasAccess = false;
            }
            catch (System.Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }
            
            LPWebFrontend.LogPaging("LPWASLicenceInformation.aspx");
            // Selects tab 2 as the active tab for this page.
            this.tabs.Initialize(2);
            this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);

            // Server.Transfer ends the current request, so a logged-in non-administrator reaches
            // the denial branch below only after the tabs and sidebar are initialised.
            if (hasAccess)
            {
                // Labels are set only on the first request; on postback their text is restored
                // from view state.
                if (!this.IsPostBack)
                    this.FillLabels();
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }

        /// <summary>
        /// This is the event handler for the analyse key button.
        /// </summary>
        /// <param name="sender">Sending control</param>
        /// <param name="e">Event arguments</param>
        protected void btnAnalyseKey_Click(object sender, EventArgs e)
        {
            this.AnalyseKey();
        }
               
        /// <summary>
        /// This is the click handler for the cancel button
        /// </summary>
        /// <param name="sender">Sending control</param>
        /// <param name="e">Event arguments</param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            LPWebFrontend.LogAction("Import.Cancel called");
            // Returns to the tools overview without the access=denied flag used for refused users.
            Server.Transfer("LPWASTools.aspx");
        }    
    }
}
