/*
 * Runs the login page: it signs users in against tblUser and can mail a new random password to a
 * user found by e-mail address. Page_Load runs on every request and prepares the shared state the
 * click handlers rely on: a fresh LPWebFrontend, the session-cached mail settings and a new,
 * unopened SQL connection. Login_Click compares a SHA1 hash of the typed password with the stored
 * one, fills the session and redirects. lbRequestPassword_Click goes through GeneratePasswordMail,
 * which sends the mail and only then stores the new hash.
 */
namespace LPWASInterface
{
    using MKLanguageCollection;
    using PelteLin.NET;
    using System;
    using System.Configuration;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using LpWeb;

    /// <summary>
    /// Code-behind for the login form; it implements IRequiresSessionState so that handlers can
    /// read and write Session.
    /// </summary>
    public class WebFormLogin : Page, IRequiresSessionState
    {
        protected Label lblHeader;
        protected HtmlTableCell TRHeader;
        protected Label lblVersion;
        protected Label lblError;
        protected Label lblUsername;
        protected TextBox tbUsername;
        protected RequiredFieldValidator rfvUsername;
        protected HtmlTableRow trUsername;
        protected Label lblPassword;
        protected TextBox tbPassword;
        protected HtmlTableRow trPass;
        protected Label lblEmail;
        protected TextBox tbEmail;
        protected RegularExpressionValidator revEmail;
        protected HtmlTableRow trEmail;
        protected Button Login;
        protected LinkButton lbRequestPassword;
        protected HtmlTableRow trButtons;
        protected HtmlImage imgForgetPassword;
        protected Label lblForgetPassword;
        protected HtmlImage imgCancel;
        protected Label lblCancel;
        protected HtmlTableRow trButtons2;
        protected Label lblInformation;
        protected HtmlTableRow trInfo;
        protected TextBox tbInfo;
        protected HtmlForm Form1;
        // Fields
        private LPWebFrontend lpwebfrontend;
        /// <summary>
        /// Created at the end of every Page_Load and opened only by the handler that needs it, so
        /// each request gets its own connection.
        /// </summary>
        private System.Data.SqlClient.SqlConnection sqlConn;
        /// <summary>
        /// Mail settings cached per session: read from configuration on the session's first request
        /// and reused afterwards.
        /// </summary>
        private EmailSettings esObj;

        // Methods
        protected DefaultProfile Profile
        {
            // Casts the request's profile to the site-specific profile type; the cast throws if
            // another profile type is configured.
            get
            {
                return ((DefaultProfile)this.Context.Profile);
            }
        }
        protected GlobalClass ApplicationInstance
        {
            // Casts the running HttpApplication to GlobalClass, which works only when the global
            // application class is that type.
            get
            {
                return ((GlobalClass)this.Context.ApplicationInstance);
            }
        }

        /// <summary>
        /// Sets every caption and validator message from the language table for the given language
        /// code. The numbers are entry IDs in that table.
        /// </summary>
        private void FillLabels(string defLanguage)
        {
            this.lblUsername.Text = LanguageCollection.getTextForID(defLanguage, 1);
            this.lblPassword.Text = LanguageCollection.getTextForID(defLanguage, 2);
            this.Login.Text = LanguageCollection.getTextForID(defLanguage, 3);
            // The message text comes from defLanguage, while the field name inserted into it is
            // looked up in the frontend's own language.
            this.rfvUsername.ErrorMessage = LPWASLanguageCollection.getErrorText(defLanguage, "specify.field", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 1));
            this.lblVersion.Text = "Version " + this.lpwebfrontend.Version;
            this.lblForgetPassword.Text = LanguageCollection.getTextForID(defLanguage, 305);
            this.lblEmail.Text = LanguageCollection.getTextForID(defLanguage, 45);
            this.lbRequestPassword.Text = LanguageCollection.getTextForID(defLanguage, 307);
            this.revEmail.ErrorMessage = LanguageCollection.getTextForID(defLanguage, 261);
            this.lblCancel.Text = LanguageCollection.getTextForID(defLanguage, 34);
            this.lblInformation.Text = LanguageCollection.getTextForID(defLanguage, 341);
            // The MME app setting picks one of two header titles; Page_Load checks the same
            // setting to choose the header CSS class.
            if (SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
            {
                this.lblHeader.Text = "Multimedia Protector";
            }
            else
            {
                this.lblHeader.Text = "Licence Protector";
            }
        }

        /// <summary>
        /// Looks up tblUser by the e-mail typed in tbEmail and acts only when exactly one row
        /// matches. If no user or several users match, it shows a message and changes nothing.
        /// Every outcome, including an exception, leaves a message in lblError and makes it
        /// visible.
        /// </summary>
        private void GeneratePasswordMail()
        {
            string mailText;
            string newPassword;
            string idUser;
            string sql = "SELECT idUser, Lastname FROM tblUser WHERE eMail = @eMail";
            try
            {
                // The connection opened here stays open while ResetPassword runs further down, and
                // ResetPassword needs it open. The outer finally closes and disposes it.
                this.sqlConn.Open();
                System.Data.SqlClient.SqlDataAdapter dataAdapter = new System.Data.SqlClient.SqlDataAdapter(sql, this.sqlConn);
                dataAdapter.SelectCommand.Parameters.AddWithValue("@eMail", this.tbEmail.Text);
                System.Data.DataSet ds = new System.Data.DataSet();
                dataAdapter.Fill(ds);
                try
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Two or more accounts sharing one address are refused so that a single
                        // mail cannot reset an ambiguous account.
                        if (ds.Tables[0].Rows.Count == 1)
                        {
                            newPassword = this.GetNewPassword();
                            mailText = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 1000);
                            // Column 1 is Lastname and column 0 is idUser, in the order of the
                            // SELECT above. The localized template for ID 1000 must contain the
                            // [Lastname] and [Password] placeholders.
                            mailText = mailText.Replace("[Lastname]", ds.Tables[0].Rows[0].ItemArray.GetValue(1).ToString());
                            mailText = mailText.Replace("[Password]", newPassword);
                            idUser = ds.Tables[0].Rows[0].ItemArray.GetValue(0).ToString();
                            // The mail is sent before the database is updated. If sending fails,
                            // the stored password stays unchanged and the user can still log in
                            // with the old one.
                            if (this.SendMail(mailText))
                            {
                                if (this.ResetPassword(idUser, newPassword))
                                {
                                    this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 311);
                                    // Success is shown in green; Page_Load resets the label to red
                                    // on every request.
                                    this.lblError.ForeColor = Color.Green;
                                    this.lblError.Visible = true;
                                }
                                else
                                {
                                    this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 229);
                                    this.lblError.Visible = true;
                                }
                            }
                            else
                            {
                                this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 310);
                                this.lblError.Visible = true;
                            }
                        }
                        else
                        {
                            LPWebFrontend.LogDebug("more than one user found for email: " + this.tbEmail.Text);
                            this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 342);
                            this.lblError.Visible = true;
                        }
                    }
                    else
                    {
                        LPWebFrontend.LogDebug("no user found for email: " + this.tbEmail.Text);
                        this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 308);
                        this.lblError.Visible = true;
                    }
                }
                finally
                {
                    // Releases the data set and adapter whatever the lookup found; any exception
                    // still reaches the outer catch.
                    ds.Clear();
                    ds.Dispose();
                    dataAdapter.Dispose();
                }
            }
            catch (Exception exception)
            {
                LPWebFrontend.LogError("error while reading user data: ", exception);
                this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 229);
                this.lblError.Visible = true;
            }
            finally
            {
                this.sqlConn.Close();
                // The connection is disposed here as well as closed. This is safe because
                // Page_Load builds a new one on every request.
                this.sqlConn.Dispose();
            }
        }

        /// <summary>
        /// Builds a 10-letter password. For each letter it takes a cryptographically random 32-bit
        /// value modulo 52. Results 0 to 25 are passed directly to
        /// LPWebFrontend.GetLetterByPosition, and results 26 to 51 are shifted down by 26 and
        /// upper-cased. For example, a random value of 100 gives 100 % 52 = 48, so the letter is
        /// GetLetterByPosition(22).ToUpper().
        /// </summary>
        private string GetNewPassword()
        {
            string password = "";
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < 10; i++)
                {
                    random.GetBytes(buffer);
                    int pos = (int)(BitConverter.ToUInt32(buffer, 0) % 52);
                    if (pos > 25)
                    {
                        password = password + LPWebFrontend.GetLetterByPosition(pos - 26).ToUpper();
                    }
                    else
                    {
                        password = password + LPWebFrontend.GetLetterByPosition(pos);
                    }
                }
            }
            return password;
        }

        /// <summary>
        /// Mails the given body text to the address in tbEmail using the session's EmailSettings,
        /// with the subject taken from language entry 309. Any exception, such as a malformed
        /// address or an SMTP failure, is logged and turned into false; true means Send returned
        /// without throwing.
        /// </summary>
        private bool SendMail(string message)
        {
            int port = -1;
            string sender = this.esObj.Sender;
            string server = this.esObj.Server;
            // The port is turned into a string and parsed back, so a value that cannot be parsed
            // is logged and ends up as -1.
            string strPort = this.esObj.Port.ToString();
            string account = this.esObj.Account;
            string password = this.esObj.Password;
            LPWebFrontend.LogAction("try to send email with new password");
            LPWebFrontend.LogDebug("from " + sender);
            LPWebFrontend.LogDebug("server " + server);
            LPWebFrontend.LogDebug("to " + this.tbEmail.Text);
            try
            {
                MailMessage mail = new MailMessage(new MailAddress(sender), new MailAddress(this.tbEmail.Text)) {
                    Subject = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 309),
                    SubjectEncoding = Encoding.UTF8,
                    Body = message,
                    BodyEncoding = Encoding.UTF8,
                    Priority = MailPriority.Normal
                };
                try
                {
                    port = Convert.ToInt32(strPort);
                }
                catch (Exception exception)
                {
                    port = -1;
                    LPWebFrontend.LogError("error converting SMTPPort into int: ", exception);
                    LPWebFrontend.LogError("The specified SMTPPort is not an integer value!");
                }
                // A port of zero or less falls back to the SmtpClient constructor without a port,
                // which uses the client's default port.
                SmtpClient client = (port <= 0) ? new SmtpClient(server) : new SmtpClient(server, port);
                client.Credentials = new NetworkCredential(account, password);
                client.Send(mail);
            }
            catch (Exception ex)
            {
                LPWebFrontend.LogError("error sending email: ", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the SHA1 hash of newPassword for the given user ID, using the same hash
        /// Login_Click compares against. It returns false only when the update throws. It expects
        /// this.sqlConn to be open already, as it is when GeneratePasswordMail calls it.
        /// </summary>
        private bool ResetPassword(string id, string newPassword)
        {
            bool ok = true;
            string cmdText = "UPDATE tblUser set Password = @Password WHERE idUSer = @idUser";
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(cmdText, this.sqlConn);
            command.Parameters.AddWithValue("@Password", FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword, "sha1"));
            command.Parameters.AddWithValue("@idUser", id);
            try
            {
                command.ExecuteNonQuery();
                // Returns true once the statement has run, even if no row matched the ID.
                return ok;
            }
            catch (Exception exception)
            {
                LPWebFrontend.LogError("error while reading user data: ", exception);
                ok = false;
            }
            finally
            {
                command.Cancel();
                command.Dispose();
            }
            return ok;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each request starts with an empty red error message. Later code only sets
            // lblError.Visible and the text.
            this.lblError.Text = "";
            this.lblError.ForeColor = Color.Red;
            this.lpwebfrontend = new LPWebFrontend();
            this.lpwebfrontend.Clear();
            this.tbInfo.Text = "";
            string language = this.lpwebfrontend.Language;
            // A "timeout=true" query or form value shows the timeout text (entry 255) above the
            // form.
            if (Request.Params["timeout"] == "true")
            {
                this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 255);
                this.lblError.Visible = true;
            }
            // When arriving from logout, the inputs become read-only and the Login button is
            // disabled, so no login can be posted from this view.
            if (Request.Params["fromLogout"] == "true")
            {
                this.tbInfo.Text = "logged out";
                this.tbUsername.ReadOnly = true;
                this.tbPassword.ReadOnly = true;
                this.Login.Enabled = false;
            }
            // Mail settings are read once per session. They are cached even when ReadConfiguration
            // fails, so a failed read is not retried until a new session starts.
            if (!(Session["EmailSettings"] is EmailSettings))
            {
                this.esObj = new EmailSettings();
                if (!this.esObj.ReadConfiguration())
                {
                    LPWebFrontend.LogWarn("couldn't read email settings!");
                }
                Session.Add("EmailSettings", this.esObj);
            }
            else
            {
                this.esObj = Session["EmailSettings"] as EmailSettings;
            }
            // Logging setup, the configuration check, the header style and the captions are done
            // only on the first GET. On postbacks the labels are not refilled here.
            if (!this.IsPostBack)
            {
                try
                {
                    LPWebFrontend.LogPaging("Login.aspx");
                    try
                    {
                        // The loglevel setting is parsed as a base-10 integer; any parse exception
                        // sets the level to 0.
                        LPWebFrontend.LogLevel = Convert.ToInt32(ConfigurationManager.AppSettings["loglevel"], 10);
                    }
                    catch (Exception)
                    {
                        LPWebFrontend.LogLevel = 0;
                    }
                    if (!LPWebFrontend.CheckAppSettings())
                    {
                        // When CheckAppSettings fails, all input and button rows are hidden, so
                        // only this message remains on the page.
                        this.lblError.Text = "There are some invalid AppSettings in the web.config file!\r\nTake a look at the logfile for more details!";
                        this.lblError.Visible = true;
                        this.trUsername.Attributes.Add("style", "display: none;");
                        this.trPass.Attributes.Add("style", "display: none;");
                        this.trEmail.Attributes.Add("style", "display: none;");
                        this.trButtons.Attributes.Add("style", "display: none;");
                        this.trButtons2.Attributes.Add("style", "display: none;");
                    }
                    if (SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
                    {
                        this.TRHeader.Attributes.Add("class", "MMELogin");
                    }
                    else
                    {
                        this.TRHeader.Attributes.Add("class", "LPLogin");
                    }
                    LanguageCollection.ReadLanguageFile(ConfigurationManager.AppSettings["languagefile"]);
                    // Starts from the frontend's default language and lets
                    // GetDefaultLanguageFromBrowser pick one based on the request, before the
                    // captions are filled.
                    language = LanguageCollection.GetDefaultLanguageFromBrowser(base.Request, language);
                    this.FillLabels(language);
                }
                catch (Exception exception)
                {
                    LPWebFrontend.LogError("Error while loading login page: ", exception);
                    this.lblError.Text = exception.Message;
                    this.lblError.Visible = true;
                }
            }
            // Built on every request, including postbacks, because both click handlers run after
            // Page_Load and use this connection.
            this.sqlConn = new System.Data.SqlClient.SqlConnection(ConfigurationManager.AppSettings["db"]);
        }

        /// <summary>
        /// Handles the "request password" link. A non-empty address is passed through
        /// LPWebFrontend.ValidateString and then used by GeneratePasswordMail; an empty address
        /// gets a "specify field" message for the e-mail caption (ID 45).
        /// </summary>
        protected void lbRequestPassword_Click(object sender, EventArgs e)
        {
            if (this.tbEmail.Text != "")
            {
                this.tbEmail.Text = LPWebFrontend.ValidateString(this.tbEmail.Text);
                this.GeneratePasswordMail();
            }
            else
            {
                this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 45));
                this.lblError.Visible = true;
            }
            // Every branch above makes lblError visible, so this block always runs. It switches
            // the page to the forgotten-password layout: the username, password and login controls
            // are hidden, and the e-mail row, request link, cancel controls and info row are
            // shown.
            if (this.lblError.Visible)
            {
                this.trUsername.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                this.trPass.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                this.trEmail.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "");
                this.lbRequestPassword.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "");
                this.Login.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                this.imgCancel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "");
                this.lblCancel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "");
                this.imgForgetPassword.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                this.lblForgetPassword.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                this.trInfo.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "");
            }
        }

        /// <summary>
        /// Checks the username and password against tblUser. On success it fills the session,
        /// updates LastLogin and redirects: to the change-password page when the password was empty
        /// or the account is flagged ChangePassword, and to the reports page otherwise. Failures
        /// show a localized message: 16 for invalid input, 15 for no match, 228 for an inactive
        /// user.
        /// </summary>
        protected void Login_Click(object sender, EventArgs e)
        {
            LPWebFrontend.LogAction("Login called for User: " + this.tbUsername.Text);
            bool showError = true;
            // The frontend is stored in the session before any check, so the redirect targets find
            // it there.
            Session.Add("LPWebFrontend", this.lpwebfrontend);
            if ((base.Request.Url.AbsoluteUri.Replace(base.Request.Url.AbsolutePath, "").IndexOf("://licencehost.example") != -1) || (base.Request.Url.AbsoluteUri.Replace(base.Request.Url.AbsolutePath, "").IndexOf("://www.licencehost.example") != -1))
            {
                this.lpwebfrontend.IsHosting = true;
                LPWebFrontend.LogDebug("application is a hosting!");
            }

            if (LPWebFrontend.IsValidString(this.tbUsername.Text) && LPWebFrontend.IsValidString(this.tbPassword.Text))
            {
                string strPasswordHash = "";
                // An empty password keeps the hash as an empty string. Because of IsNull(Password,
                // '') in the query, that matches accounts whose stored password is NULL or empty.
                if (this.tbPassword.Text != "")
                {
                    strPasswordHash = FormsAuthentication.HashPasswordForStoringInConfigFile(this.tbPassword.Text, "sha1");
                }
                string selectCommand = "SELECT IsActive, Alias FROM tblUser" +
                    " WHERE Username=@Username AND IsNull(Password, '')=@Password";
                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(selectCommand, this.sqlConn);
                adapter.SelectCommand.Parameters.AddWithValue("@Username", this.tbUsername.Text);
                adapter.SelectCommand.Parameters.AddWithValue("@Password", strPasswordHash);
                System.Data.DataSet dataSet = new System.Data.DataSet();

                try
                {
                    this.sqlConn.Open();
                    adapter.Fill(dataSet);
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // Only the first matching row decides whether the account is active and
                        // which Alias is stored in the session.
                        if (this.CanLogin(dataSet))
                        {
                            this.lpwebfrontend.ApplicationPath = base.Request.ApplicationPath;
                            this.lpwebfrontend.userloggedin = this.lpwebfrontend.Users.GetByUsername(this.tbUsername.Text);
                            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand
                            {
                                Connection = this.sqlConn
                            };
                            // A failed LastLogin update is logged and the login still goes ahead.
                            try
                            {
                                command.CommandText = "UPDATE tblUser set LastLogin=getdate() WHERE Username=@Username AND IsNull(Password, '')=@Password";
                                command.Parameters.AddWithValue("@Username", this.tbUsername.Text);
                                command.Parameters.AddWithValue("@Password", strPasswordHash);
                                command.ExecuteNonQuery();
                            }
                            catch (System.Data.SqlClient.SqlException exception)
                            {
                                LPWebFrontend.LogError("Error while updating tblUser: ", exception);
                            }
                            // Each session gets its own working directory under
                            // pagecontent/UserDirectories, named after the session ID. Its path is
                            // kept in Session["UserDirectory"].
                            string strSourceDir = Server.MapPath("pagecontent/UserDirectories/") + base.Session.SessionID + "/";
                            Session.Add("UserDirectory", strSourceDir);
                            if (!Directory.Exists(strSourceDir))
                            {
                                Directory.CreateDirectory(strSourceDir);
                            }
                            // If entry 1 comes back empty, the language table is treated as not
                            // loaded and the file is read again before the pages that follow need
                            // it.
                            if (LanguageCollection.getTextForID(this.lpwebfrontend.Language, 1) == "")
                            {
                                LanguageCollection.ReadLanguageFile(ConfigurationManager.AppSettings["languagefile"]);
                            }
                            Session.Add("Username", this.tbUsername.Text);
                            Session.Add("Alias", dataSet.Tables[0].Rows[0].ItemArray.GetValue(1).ToString());
                            LPWebFrontend.LogDebug("Login successful");
                            if ((this.tbPassword.Text == "") || this.lpwebfrontend.userloggedin.ChangePassword)
                            {
                                this.lpwebfrontend.IsPasswordRequired = true;
                                this.lpwebfrontend.user4settings = this.lpwebfrontend.userloggedin;
                                base.Response.Redirect("LPWASChangePassword.aspx?idUser=" + this.lpwebfrontend.userloggedin.IDUser.ToString());
                            }
                            else
                            {
                                this.lpwebfrontend.IsPasswordRequired = false;
                                // Set before the redirect because Response.Redirect ends the
                                // request by throwing; with showError false, the catch below
                                // neither logs that exception nor shows it on the page.
                                showError = false;
                                base.Response.Redirect("LPWASReports.aspx");
                            }
                        }
                        else
                        {
                            LPWebFrontend.LogDebug("User not active!");
                            this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 228);
                            this.lblError.Visible = true;
                        }
                    }
                    else
                    {
                        LPWebFrontend.LogDebug("Login failed!");
                        this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 15);
                        this.lblError.Visible = true;
                    }
                    this.sqlConn.Close();
                }
                catch (Exception ex)
                {
                    if (showError)
                    {
                        LPWebFrontend.LogError("Error during Login: ", ex);
                        this.lblError.Text = ex.Message;
                        this.lblError.Visible = true;
                    }
                }
                finally
                {
                    this.sqlConn.Close();
                }
            }
            else
            {
                LPWebFrontend.LogDebug("Entries not valid!");
                this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 16);
                this.lblError.Visible = true;
            }
        }

        /// <summary>
        /// Returns true when column 0 (IsActive) of the first result row counts as "yes" for
        /// SWUtil.isStrYes; the caller has already made sure at least one row exists.
        /// </summary>
        private bool CanLogin(System.Data.DataSet ds)
        {
            if (SWUtil.isStrYes(ds.Tables[0].Rows[0].ItemArray.GetValue(0).ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs InitializeComponent before the base Init so that any wiring it adds is in place
        /// before the Init event handlers run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

    }
}
