/*
 * Header user control that, on each load, takes the frontend object from the session and sets the
 * heading texts and which of two logos shows, based on the MME app setting. Its logout handler
 * logs the action, ends the session and sends the user to the login page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using LpWeb;

namespace LPWASInterface
{
    public partial class LPWASHeader : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label lblMainHead;
        protected System.Web.UI.WebControls.Label lblSubHead;
        protected System.Web.UI.WebControls.Image imgMMELogo;
        protected System.Web.UI.WebControls.Image imgLPLogo;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The cast throws if the context profile is not a DefaultProfile.
                return (System.Web.Profile.DefaultProfile)Context.Profile;
            }
        }

        protected GlobalClass ApplicationInstance
        {
            get
            {
                return (GlobalClass)this.Context.ApplicationInstance;
            }
        }   

        private void Generate()
        {
            // Both branches set the same four controls, so exactly one logo is visible.
            if (PelteLin.NET.SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
            {
                lblMainHead.Text = "Multimedia Protector";
                lblSubHead.Text = "Activation Server";
                imgMMELogo.Visible = true;
                imgLPLogo.Visible = false;
            }
            else
            {
                lblMainHead.Text = "Licence Protector";
                lblSubHead.Text = "Web Activation Service - Administration Interface";
                imgMMELogo.Visible = false;
                imgLPLogo.Visible = true;

            }
        }

        protected void Logout_Click(object sender, EventArgs e)
        {
            // Logging happens first, while the session still exists.
            LPWebFrontend.LogAction("Logout called");
            Session.Abandon();
            // The query flag lets the login page tell a logout apart from a first visit.
            Response.Redirect("Login.aspx?fromLogout=true");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing session entry leaves the field null, and an entry of another type makes
            // the cast throw.
            lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
            Generate();
        }
    }
}
