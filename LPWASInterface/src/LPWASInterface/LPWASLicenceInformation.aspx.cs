/*
 * Serves an administrator page where a key is typed in and looked up in two database tables.
 * Page_Load takes the LPWebFrontend from session, sends the user to the login page when the
 * session user name is empty or the checks throw, and sends non-administrators to the tools page.
 * Otherwise it sets up tabs and sidebar and, on first load only, the localized labels. The analyse
 * button runs AnalyseKey, which queries activations and answers for the trimmed key and renders
 * each matching row as an HTML table through AppendResult into the result label.
 */
namespace LPWASInterface
{
    using System;
using System.Threading;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Text;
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

        /// <summary>
        /// Casts Context.Profile directly, so a profile of another type throws InvalidCastException
        /// on access.
        /// </summary>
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

        /// <summary>
        /// Assigned from session at the start of every Page_Load; FillLabels, AnalyseKey and
        /// AppendResult all read the language or data helpers through it, so they must only run
        /// after that assignment.
        /// </summary>
        private LPWebFrontend lpwebfrontend;

        /// <summary>
        /// Fill multilingual labels
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("Import.FillLabels called");
            this.lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            this.lblReqInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 11);
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 317);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 318);
            // Button captions get one space on each side of the looked-up text.
            this.btnAnalyseKey.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 316) + " ";
            this.btnCancel.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34) + " ";
            this.lblKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39) + ":";
            // The validator message embeds the same text ID as the key label, so both show the
            // same field name.
            this.rfvKey.ErrorMessage = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39));
        }

        /// <summary>
        /// Writes into the result label what the service holds for the key entered: each
        /// activation whose entry key it is, each request whose answer issued it, or that neither
        /// holds it.
        /// </summary>
        private void AnalyseKey()
        {
            LPWebFrontend.LogDebug("LicenceInformation.AnalyseKey called");
            LPWASDataManipulation dm = this.lpwebfrontend.DataManipulation;
            StringBuilder result = new StringBuilder();
            // The connection string comes from the "db" app setting; the finally block closes the
            // connection whether or not the queries succeed.
            SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
            try
            {
                sqlConn.Open();
                // Created is converted to text with style 120 (yyyy-mm-dd hh:mi:ss) so it can be
                // passed through dm.Date.DB2DisplayValue.
                SqlCommand cmd = new SqlCommand("SELECT Projectname, ModuleID, Keytype, IsLocked, Tries, MaxTries, CheckLicenceDays, CONVERT(varchar, Created, 120) FROM tblWASActivation WHERE Entrykey = @Key", sqlConn);
                // The trimmed text is bound as a parameter rather than placed in the SQL, and the
                // same trimmed value is used for both queries.
                cmd.Parameters.AddWithValue("@Key", this.tbKey.Text.Trim());
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // When MaxTries is NULL, the value shown comes from getMaxTries, using the
                    // project name and the key type as an integer.
                    string maxTries = reader.IsDBNull(5) ? this.lpwebfrontend.getMaxTries(reader[0].ToString(), Convert.ToInt32(reader[2])) : reader[5].ToString();
                    // Labels and values are paired by position, eight of each; AppendResult
                    // indexes values by the text IDs' index, so the arrays must stay the same
                    // length and order.
                    AppendResult(result, new int[] { 85, 46, 37, 35, 70, 36, 71, 89 }, new string[] { reader[0].ToString(), reader[1].ToString(),
                        dm.KeyType.DB2DisplayValue(reader[2].ToString(), null), dm.IsLocked.DB2DisplayValue(reader[3].ToString(), null),
                        reader[4].ToString(), maxTries, reader[6].ToString(), dm.Date.DB2DisplayValue(reader[7].ToString(), null) });
                }
                // The first reader has to be closed before the second ExecuteReader on the same
                // connection, which allows only one open reader unless multiple active result sets
                // are enabled.
                reader.Close();

                // Finds requests whose answer sent this exact key, joining each answer to its
                // request.
                cmd = new SqlCommand("SELECT CONVERT(varchar, R.RequestTime, 120), R.Requesttype, R.Customername, R.TheKey FROM tblAnswer ANS INNER JOIN tblWASRequest R ON ANS.idxWASRequest = R.idWASRequest WHERE ANS.SentKey = @Key", sqlConn);
                cmd.Parameters.AddWithValue("@Key", this.tbKey.Text.Trim());
                reader = cmd.ExecuteReader();
                // Each answer row adds its own table after any activation tables.
                while (reader.Read())
                    AppendResult(result, new int[] { 100, 68, 38, 39 }, new string[] { dm.Date.DB2DisplayValue(reader[0].ToString(), null),
                        dm.RequestType.DB2DisplayValue(reader[1].ToString(), null), reader[2].ToString(), reader[3].ToString() });
                reader.Close();
            }
            catch (Exception ex)
            {
                // Whatever was appended before the exception is still shown, because the result
                // label is filled after the try block.
                LPWebFrontend.LogError("LicenceInformation.AnalyseKey: ", ex);
                this.lblError.Text = ex.Message;
                this.lblError.Visible = true;
            }
            finally
            {
                sqlConn.Close();
            }
            // An empty builder (no rows in either query, or a failure before the first row) shows
            // text 319 instead.
            this.lblResult.Text = result.Length > 0 ? result.ToString() : MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 319);
            this.lblResult.Visible = true;
        }

        /// <summary>
        /// Appends one table of labels (text IDs) and their values to the result.
        /// </summary>
        private void AppendResult(StringBuilder result, int[] idTexts, string[] values)
        {
            // Label texts are inserted as looked up, while values are HTML-encoded. For example,
            // IDs {85, 46} with values {"A&B", "7"} give two rows whose first value renders as
            // A&amp;B.
            result.Append("<table cellpadding=\"3\" cellspacing=\"0\" border=\"0\">");
            for (int i = 0; i < idTexts.Length; i++)
                result.Append("<tr><td class=\"LabelBack\">" + MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, idTexts[i]) +
                    ":</td><td>" + HttpUtility.HtmlEncode(values[i]) + "</td></tr>");
            result.Append("</table><br />");
        }

        /// <summary>
        /// This event handler runs whenever the page is loaded.
        /// </summary>
        /// <param name="sender">Sending control</param>
        /// <param name="e">Event arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

            // Labels keep their text in view state, so error and result are cleared on every
            // request to stop an earlier analysis from reappearing.
            this.lblError.Visible = false;
            this.lblError.Text = "";            
            this.lblResult.Text = "";
            this.lblResult.Visible = false;

            bool hasAccess = true;

            // Server.Transfer ends the request by throwing ThreadAbortException, which is rethrown
            // so the general catch does not transfer again. A missing user name or frontend throws
            // instead and also leads to the login page.
            try
            {
                if (Session["Username"].ToString() == "")
                    Server.Transfer("Login.aspx?timeout=true");
                else if (!this.lpwebfrontend.userloggedin.IsAdmininstrator)  // Security
                    hasAccess = false;
            }
            catch (ThreadAbortException) { throw; }
            catch (System.Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }
            
            // Tabs and sidebar are initialized before access is decided, so this runs even for
            // users about to be sent away.
            LPWebFrontend.LogPaging("LPWASLicenceInformation.aspx");
            this.tabs.Initialize(LPWASTabulators.Scope_Tools);
            this.sidebar.Initialize(this.lpwebfrontend.ToolsMenu);

            if (hasAccess)
            {
                // On postbacks the labels keep their texts from view state.
                if (!this.IsPostBack)
                    this.FillLabels();
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                // Non-administrators are sent to the tools page with access=denied.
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
            // Page_Load has already run for this request, so lpwebfrontend is set when this is
            // called.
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
            // Returns to the tools page without analysing anything.
            Server.Transfer("LPWASTools.aspx");
        }    
    }
}
