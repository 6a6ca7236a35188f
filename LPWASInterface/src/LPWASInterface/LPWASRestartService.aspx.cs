/*
 * Shows a localized tool page whose button asks the web application to restart by toggling a
 * marker file in its bin folder. Page_Load runs on every request: it takes the frontend object
 * from the session, sends users without a session login back to the login page, and sends users
 * without tool rights back to the tools page. Only then are the tabs and sidebar set up and, on
 * first load, the texts filled in. The click handler depends on lpwebfrontend and the controls
 * having been prepared by Page_Load.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using MKLanguageCollection;
using System.IO;
using LpWeb;

namespace LPWASInterface
{
	/// <summary>
	/// Zusammenfassung für RestartService.
	/// </summary>
	public partial class LPWASRestartService : System.Web.UI.Page
	{
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;

        protected System.Web.UI.WebControls.Image imgTool;
        protected System.Web.UI.WebControls.Label lblToolHeader;
        protected System.Web.UI.WebControls.Label lblInformation;
        protected System.Web.UI.WebControls.Button ButtonRestart;
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;
        /// <summary>
        /// holds the LPWebFrontend object => will be fetched via Session
        /// </summary>
        private LPWebFrontend lpwebfrontend;

       
        protected DefaultProfile Profile {
            get {return (DefaultProfile)this.Context.Profile;}
        }
        protected GlobalClass ApplicationInstance
        {
            get { return (GlobalClass)this.Context.ApplicationInstance; }
        }

        /// <summary>
        /// Takes the texts from the language collection in the session user's language, so
        /// lpwebfrontend must already be set.
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("RestartService.FillLabels called");
            lblToolHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_text_restart_service_info);
            ButtonRestart.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_tool_restart_service);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {



            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));

            lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
            bool AccessGranted = true;
            try
            {
                // If the Username session entry or lpwebfrontend is missing, the resulting
                // exception lands in the general catch below and also leads to the login page.
                if (Session["Username"].ToString() == "")
                {
                    Server.Transfer("Login.aspx?timeout=true");
                }
                else if (!lpwebfrontend.userloggedin.CanTools)
                {
                    AccessGranted = false;
                }
            }
            catch (ThreadAbortException)
            {
                // Server.Transfer ends the request by throwing ThreadAbortException, so this
                // rethrow keeps the general catch below from catching the transfer and
                // transferring a second time.
                throw;
            }
            catch (Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }
            LPWebFrontend.LogPaging("LPWASRestartService.aspx");

            if (AccessGranted)
            {
                //default settings                     
                tabs.Initialize(LPWASTabulators.Scope_Tools);
                sidebar.Initialize(lpwebfrontend.ToolsMenu);

                // Labels are filled only on the first request, and postbacks keep that text
                // through view state.
                if (IsPostBack == false)
                {
                    //---BEGIN---LANGUAGE
                    FillLabels();
                }

            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
       
        }
		#region Web Form Designer generated code
        /// <summary>
        /// The handlers are attached before base.OnInit, so Page_Load is already subscribed when
        /// the Load event fires.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf
		/// nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{    
            this.ButtonRestart.Click += new System.EventHandler(this.ButtonRestart_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        protected void ButtonRestart_Click(object sender, EventArgs e)
        {
            LPWebFrontend.LogAction("RestartService.Restart called");
            // MapPath of the application path gives the site's physical root, so for a root of
            // C:\site the marker is C:\site\bin\lpwas.rs.
            string restartfile = this.Server.MapPath(Request.ApplicationPath) + "\\bin\\lpwas.rs";
            // Deleting an existing marker or creating a missing one changes the bin folder either
            // way, which ASP.NET watches and answers by restarting the application.
            if (File.Exists(restartfile))
            {
                File.Delete(restartfile);
            }
            else
            {
                // File.Create returns an open stream that is closed at once so no handle stays on
                // the file.
                File.Create(restartfile).Close();
            }
        }

        protected void lbLogout_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("RestartService.Logout called");
            // Abandon takes effect when the request ends, and the transfer then shows the login
            // page.
            Session.Abandon();
            Server.Transfer("Login.aspx");
        }
	}
}
