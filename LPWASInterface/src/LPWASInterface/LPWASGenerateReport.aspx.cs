/*
 * Builds a PDF report on request from the browser and returns where it was written. Page_Load
 * checks the session login, puts the requested report id into a hidden field and sets the button
 * caption. The report itself is built later, when DoReport is called through the Ajax library with
 * a report id. DoReport looks the id up in the session's report collection and calls Generate.
 * Generate picks a .rep layout file by comparing the report name with localized menu texts, runs
 * the report's SQL, fills the shared header fields and hands the layout and rows to one of five
 * builder methods. Each builder writes localized column captions, maps column captions to indexes
 * and prints detail areas per row in alternating grey shades; Generate then exports the PDF and
 * returns a relative path, or an empty string with an error text in the session object.
 */
namespace LPWASInterface {
    using Ajax;
    using J4L.RReport;
    using LpWeb;
    using MKLanguageCollection;
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Threading;
    using System.Web;
    using System.Web.Mail;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Windows.Forms;
    
    
    /// <summary>
    /// Serves both the normal page request and the DoReport Ajax call. IRequiresSessionState is the
    /// marker interface by which ASP.NET grants read-write session access; both paths read the
    /// LPWebFrontend object and the Username from the session.
    /// </summary>
    public class LPWASGenerateReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// The protected control fields are bound by ASP.NET to the server controls with the same
        /// ID in the page markup; tabs is set to the report scope in Page_Load and BtnDownload gets
        /// its caption in FillLabels.
        /// </summary>
        protected LPWASHeader header;
        
        protected LPWASTabulators tabs;
        
        protected System.Web.UI.WebControls.Label lblError;
        
        protected System.Web.UI.WebControls.Image ImageProgressbar;
        
        protected System.Web.UI.HtmlControls.HtmlInputButton BtnDownload;
        
        protected System.Web.UI.WebControls.HyperLink HyperLinkDown;
        
        protected System.Web.UI.WebControls.Label LabelStatus;
        
        protected System.Web.UI.WebControls.HiddenField TextBoxPath;
        
        protected System.Web.UI.WebControls.HiddenField TextBoxError;
        
        protected System.Web.UI.WebControls.HiddenField hfReportId;
        
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        
        /// <summary>
        /// Per-user state taken from Session["LPWebFrontend"]: language, logged-in user, projects,
        /// report collection, field formatting and the ErrorString through which failures reach the
        /// browser. Page_Load and DoReport each assign it before anything else reads it.
        /// </summary>
        private LPWebFrontend lpwebfrontend;
        
        /// <summary>
        /// The report chosen by DoReport. It is only set there, so Generate and all five builder
        /// methods, which read its ReportName, SQL4Report and SetReportFilter, must run after
        /// DoReport has found a report.
        /// </summary>
        private LPWASReportData reportData;
        
        /// <summary>
        /// Typed access to the profile of the current request; the cast throws InvalidCastException
        /// if the configured profile is not a DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed access to the application object; the cast requires the site's application class
        /// to be GlobalClass, otherwise it throws InvalidCastException.
        /// </summary>
        protected new GlobalClass ApplicationInstance {
            get {
                return ((GlobalClass)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Runs for every request to the page. The login check comes before the tabs and labels are
        /// touched, so a timed-out session is sent to the login page before any localized text is
        /// read from the session object.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            // Registers this page type and LPWASAjaxHandler with the Ajax library, which writes
            // the client script that lets the browser call their [AjaxMethod] members such as
            // DoReport; it is repeated on each load, postbacks included, so every rendered page
            // carries that script.
            Utility.RegisterTypeForAjax(typeof(LPWASGenerateReport));
            Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            // Read before the try block, so a missing session object only yields null here without
            // an exception; the null surfaces when a later member dereferences the field,
            // FillLabels for one.
            this.lpwebfrontend = ((LPWebFrontend)(this.Session["LPWebFrontend"]));
            try {
                // A missing Username makes ToString throw NullReferenceException, which the
                // general catch below turns into the same timeout transfer as an empty name, so
                // both cases end on Login.aspx?timeout=true.
                if ((this.Session["Username"].ToString() == "")) {
                    this.Server.Transfer("Login.aspx?timeout=true");
                }
                // Copies the id parameter into a hidden field so it is rendered into the page.
                // Request.Params searches query string, form, cookies and server variables; a
                // missing id assigns null.
                this.hfReportId.Value = this.Request.Params["id"];
            }
            catch (ThreadAbortException) { throw; }
            catch (System.Exception ) {
                // Server.Transfer ends the request by throwing ThreadAbortException; the catch
                // clause just above rethrows it, so this general catch does not swallow the
                // transfer started at the empty-name check and transfer a second time.
                this.Server.Transfer("Login.aspx?timeout=true");
            }
            // Reached only when the login check passed, because both transfers end the request
            // before this line.
            LPWebFrontend.LogPaging("LPWASGenerateReport.aspx");
            // Sets the tab control to the report scope on every request, postbacks included,
            // unlike the button caption below.
            this.tabs.Initialize(LPWASTabulators.Scope_Report, false);
            // HtmlInputButton keeps its Value in view state, so the caption is only written on the
            // first request and comes back with the page on postbacks.
            if ((this.IsPostBack == false)) {
                this.FillLabels();
            }
        }
        
        /// <summary>
        /// Builds the PDF for reportData and returns its relative path, or an empty string with
        /// lpwebfrontend.ErrorString set. Steps: resolve the report folder, choose a .rep layout
        /// from the localized report name, load it, fill a DataTable with reportData.SQL4Report,
        /// set the shared header items, let a builder print the rows, then export. Exceptions
        /// raised inside the try block are caught here and turned into an error text rather than
        /// passed on to DoReport.
        /// </summary>
        private string Generate() {
            string reportUrl = "";
            // Reads reportData before the try block, so this line relies on DoReport having set
            // it; DoReport only calls Generate for a non-null report.
            LPWebFrontend.LogDebug(("GenReport.Generate called for " + this.reportData.ReportName));
            // Physical folder of the .rep layout files and also the folder the PDF is written to;
            // its last folder name is reused below as the first part of the returned path.
            string reportpath = ConfigurationManager.AppSettings["reportpath"];
            string[] reppath;
            string path;
            string temppdfname;
            // Stays empty when the report name matches none of the localized menu texts;
            // File.Exists on an empty string returns false, so that case ends in error text 240.
            string reportfile = "";
            J4L.RReport.Report rep;
            // The connection is not opened here; SqlDataAdapter.Fill opens a closed connection for
            // the fill and closes it again afterwards, and the finally block closes and disposes
            // it on every path out of the try.
            SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["db"]);
            // Placeholder adapter so the finally block always has an object to dispose; it is
            // replaced by the data query adapter once the layout file has loaded.
            SqlDataAdapter adap = new SqlDataAdapter();
            try {
                // Guarantees a trailing backslash so the file names appended below form valid
                // paths and the split yields an empty last element. An empty reportpath setting
                // makes this index -1 and throws, which the catch reports as text 164 with the
                // exception message.
                if ((reportpath[(reportpath.Length - 1)] != '\\')) {
                    reportpath = (reportpath + "\\");
                }
                // With a trailing backslash the last split element is empty, so Length-2 is the
                // folder's own name. Example: C:\web\reports\ splits into C:, web, reports and an
                // empty string; Length is 4 and index 2 gives reports.
                reppath = reportpath.Split('\\');
                path = reppath.GetValue((reppath.Length - 2)).ToString();
                // An empty element here means the setting ended in two backslashes:
                // C:\web\reports\\ splits into C:, web, reports, empty, empty, and stepping back
                // one more element still finds reports. A setting of a single backslash reaches
                // index -1 and throws into the catch.
                if ((path == "")) {
                    path = reppath.GetValue((reppath.Length - 3)).ToString();
                }
                // The PDF name joins the report name and the logged-in user's alias, e.g. report
                // Moved for alias admin gives Moved_admin.pdf; the same user running the same
                // report again targets the same file name.
                temppdfname = ((reportData.ReportName + "_") 
                            + (lpwebfrontend.userloggedin.Alias + ".pdf"));
                // path becomes the returned value: folder name, a forward slash and the file name,
                // such as reports/Moved_admin.pdf, while the file itself is exported to the full
                // physical reportpath further down.
                path = path + "/" + temppdfname;
                // A fresh report object per call; importReport loads the layout into it and the
                // chosen builder prints rows into it.
                rep = new J4L.RReport.Report();
                new J4L.RReport.RReportWindow(rep);
                // Picks the layout by comparing the lower-cased report name with the lower-cased
                // menu texts in the session's current language, so a report name held in another
                // language matches nothing. These five report kinds share one layout and the
                // ReportSuccErrMoved builder.
                if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ERR_ACTIVATIONS).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_SUCC_ACTIVATIONS).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ERRONEOUS_REQUESTS).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_SUCCESSFUL_REQUESTS).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_MOVED_LIC).ToLower()) {
                    reportfile = (reportpath + "ReportSuccErrMoved.rep");
                }
                else {
                    // Two report kinds share ReportLoLicsLicVerChk.rep; Generate compares the name
                    // a second time further down to tell them apart.
                    if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LOCKED_LIC).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_VERIFICATION_CHECKS).ToLower()) {
                        reportfile = (reportpath + "ReportLoLicsLicVerChk.rep");
                    }
                    else {
                        // Three report kinds share the activation layout and the ReportActivations
                        // builder.
                        if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_ACTIVATION).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_REACTIVATIONS).ToLower() || reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_REUSED_KEYS).ToLower()) {
                            reportfile = (reportpath + "ReportActivations.rep");
                        }
                        else {
                            // Only the MENU_LICENCE_REQUESTS text leads to ReportRequests.rep.
                            if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_REQUESTS).ToLower()) {
                                reportfile = (reportpath + "ReportRequests.rep");
                            }
                            else {
                                // The address list is the last choice; any other report name
                                // leaves reportfile empty.
                                if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ADDRESSLIST).ToLower()) {
                                    reportfile = (reportpath + "ReportAddressList.rep");
                                }
                            }
                        }
                    }
                }
                // Checks for the layout file before anything else, so a missing layout gives error
                // text 240 without touching the database.
                if (File.Exists(reportfile)) {
                    // importReport returns false for a layout it could not load, which leads to
                    // error text 301; only after a successful import is the report's SQL run.
                    if (rep.importReport(reportfile)) {
                        // Runs reportData.SQL4Report as the adapter's select text; the whole
                        // result is loaded into memory before any row is printed.
                        adap = new SqlDataAdapter(this.reportData.SQL4Report, con);
                        DataTable dt;
                        dt = new DataTable();
                        adap.Fill(dt);
                        // Both calls run on the full table before any builder reads it, so any
                        // caption or value they change is what ends up in the PDF.
                        this.lpwebfrontend.DataFields4Report.FormatDataTable(dt, true);
                        this.lpwebfrontend.DataFields4Report.ManipulateDataTable(dt);
                        // Switches off the library's DHTML, HTML page and preview output and its
                        // printing, leaving the PDF export as the only output this method uses.
                        rep.setDHTMLActive(false);
                        rep.setHTMLPages(false);
                        rep.setPreview(false);
                        rep.CausesValidation = false;
                        rep.disablePrinting(true);
                        // The ReportHeader area is shared by all five layouts: its ReportName,
                        // Username and Date items are filled here, and each builder adds the
                        // filter text to the same area through SetReportFilter.
                        rep.getAreaByName("ReportHeader").getItemByName("ReportName").setruntimeValue(this.reportData.ReportName);
                        SqlDataAdapter USadap;
                        // Looks up the session user's first and last name with a parameterized
                        // query on the same connection.
                        USadap = new SqlDataAdapter("SELECT FirstName, LastName FROM tblUser WHERE Username=@Username", con);
                        USadap.SelectCommand.Parameters.AddWithValue("@Username", this.Session["Username"].ToString());
                        DataTable USdt;
                        USdt = new DataTable();
                        USadap.Fill(USdt);
                        string userinfo;
                        // Takes the first row's first two values, so first name A and last name B
                        // give "A B". With no matching user Rows[0] throws, and the whole report
                        // fails through the catch with text 164 and the exception message.
                        userinfo = (USdt.Rows[0].ItemArray.GetValue(0).ToString() 
                                    + (" " + USdt.Rows[0].ItemArray.GetValue(1).ToString()));
                        // When the user has projects, the first entry of the first project's
                        // semicolon-separated manufacturer list is appended, e.g. X;Y gives "A B,
                        // X". Any exception there is ignored and the name stays without the
                        // manufacturer.
                        if ((this.lpwebfrontend.projects.Count > 0)) {
                            try {
                                userinfo = (userinfo + (", " 
                                                + this.lpwebfrontend.projects[0].Manufacturers.Split(';')[0]));
                            }
                            catch (System.Exception ) {
                            }
                        }
                        rep.getAreaByName("ReportHeader").getItemByName("Username").setruntimeValue(userinfo);
                        // The date shown is the server's current time, formatted by the frontend's
                        // own date format.
                        rep.getAreaByName("ReportHeader").getItemByName("Date").setruntimeValue(this.lpwebfrontend.GetFormatedDateString(System.DateTime.Now));
                        // Dispatches to the builder by comparing reportfile with the same
                        // concatenations used for the layout choice; each builder returns the same
                        // report object it was given, now filled with rows.
                        if ((reportfile == (reportpath + "ReportSuccErrMoved.rep"))) {
                            rep = this.ReportSuccErrMoved(rep, dt);
                        }
                        else {
                            if ((reportfile == (reportpath + "ReportLoLicsLicVerChk.rep"))) {
                                // Only here do the two kinds sharing ReportLoLicsLicVerChk.rep
                                // split, by a second comparison with the localized MENU_LOCKED_LIC
                                // text.
                                if (reportData.ReportName.ToLower() == LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LOCKED_LIC).ToLower()) {
                                    rep = this.ReportLoLicsLicVerChk(rep, dt, true);
                                }
                                else {
                                    rep = this.ReportLoLicsLicVerChk(rep, dt, false);
                                }
                            }
                            else {
                                if ((reportfile == (reportpath + "ReportRequests.rep"))) {
                                    rep = this.ReportRequests(rep, dt);
                                }
                                else {
                                    if ((reportfile == (reportpath + "ReportActivations.rep"))) {
                                        rep = this.ReportActivations(rep, dt);
                                    }
                                    else {
                                        if ((reportfile == (reportpath + "ReportAddressList.rep"))) {
                                            rep = this.ReportAddressList(rep, dt);
                                        }
                                    }
                                }
                            }
                        }
                        // Runs after the builder has printed every row and before the export.
                        rep.endReport();
                        System.DateTime prevTime;
                        // Only the PDF export is timed; the query, the formatting and the row
                        // printing above fall outside the measured span.
                        prevTime = System.DateTime.Now;
                        // The PDF goes to the physical folder reportpath under the name built
                        // above; the returned path refers to the same file through the folder's
                        // last name.
                        rep.exportPDF((reportpath + temppdfname));
                        System.DateTime curTime;
                        curTime = System.DateTime.Now;
                        int duration;
                        // Whole seconds, truncated by the cast: 2.7 seconds count as 2.
                        duration = ((int)((curTime - prevTime).TotalSeconds));
                        // Raising zero to one keeps the rows-per-second division below from
                        // dividing by zero; 500 rows exported in 0.4 seconds log 500 rows per
                        // second, and 3000 rows in 2.7 seconds log 1500.
                        if ((duration == 0)) {
                            duration = 1;
                        }
                        // Integer division, so the logged rate is rounded down: 1000 rows in 3
                        // seconds log 333.
                        LPWebFrontend.LogDebug(((("REPORT: generated " + dt.Rows.Count) 
                                        + (" rows in " + (duration + (" seconds, rows per second " + (dt.Rows.Count / duration)))))));
                        // The only place reportUrl is set, so every other path returns "".
                        reportUrl = path;
                    }
                    else {
                        // Set when the layout file exists but could not be imported; reportUrl
                        // stays empty.
                        this.lpwebfrontend.ErrorString = LanguageCollection.getTextForID(lpwebfrontend.Language, 301);
                        LPWebFrontend.LogError(("Error while generating report " + (this.reportData.ReportName + (": " + this.lpwebfrontend.ErrorString))));
                    }
                }
                else {
                    // Set when no layout matched the report name or the .rep file is missing.
                    this.lpwebfrontend.ErrorString = LanguageCollection.getTextForID(lpwebfrontend.Language, 240);
                    LPWebFrontend.LogError(("Error while generating report " + (this.reportData.ReportName + (": " + this.lpwebfrontend.ErrorString))));
                }
            }
            catch (System.Exception ex) {
                // Any exception in the steps above, from a bad reportpath through a failed query
                // to the export, lands here; the error text is 164, a line break and the exception
                // message, and reportUrl is still empty because it is assigned last in the try
                // block.
                LPWebFrontend.LogError(("Error while generating report " + (this.reportData.ReportName + ": ")), ex);
                this.lpwebfrontend.ErrorString = (LanguageCollection.getTextForID(lpwebfrontend.Language, 164) + ("\n" + ex.Message));
            }
            finally {
                // Runs on every path out of the try; it disposes whichever adapter adap refers to
                // at that point. Close on a connection that Fill already closed, or that was never
                // opened, is allowed before Dispose.
                adap.Dispose();
                con.Close();
                con.Dispose();
            }
            // An empty result without an error text of its own gets the generic text 164; the
            // text 240 or 301 set above, or the exception message of the catch block, stays.
            if ((reportUrl == "") && (this.lpwebfrontend.ErrorString == "")) {
                this.lpwebfrontend.ErrorString = LanguageCollection.getTextForID(lpwebfrontend.Language, 164);
            }
            return reportUrl;
        }
        
        /// <summary>
        /// Entry point called from the browser through the Ajax library; ReadWrite gives the call
        /// session access, which it needs to read the frontend object and the report collection.
        /// The answer joins the relative PDF path and the error text with '#':
        /// "reports/X_admin.pdf#" plus any error text on success, and an empty part before '#' on
        /// failure.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string DoReport(string reportId) {
            // Reads the session object itself instead of relying on the field set in Page_Load, so
            // this method does not depend on Page_Load having run for this instance.
            lpwebfrontend = ((LPWebFrontend)(Session["LPWebFrontend"]));
            // The id is used as the caller passed it; it is looked up in the report collection
            // held in the session.
            this.reportData = this.lpwebfrontend.ReportCollection[reportId];
            // When the collection yields no report, no generation is attempted and the answer is
            // '#' plus text 332, with ErrorString left as it was.
            if ((this.reportData == null)) {
                return ("#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 332));
            }
            else {
                // Generate runs before ErrorString is read, so the text after '#' is the value
                // Generate left behind.
                return (this.Generate() + ("#" + this.lpwebfrontend.ErrorString));
            }
        }
        
        /// <summary>
        /// Prints the address list: localized captions go into the Header area, and each data row
        /// is split over the two areas Detail_1 and Detail_2, printed one after the other with the
        /// same background. Column positions are found by caption compared in lower case, so the
        /// casing of the query's column names does not matter.
        /// </summary>
        private J4L.RReport.Report ReportAddressList(J4L.RReport.Report report, DataTable dt) {
            LPWebFrontend.LogDebug("GenReport.ReportAddressList called");
            J4L.RReport.RArea header;
            header = report.getAreaByName("Header");
            J4L.RReport.RArea detail1;
            detail1 = report.getAreaByName("Detail_1");
            J4L.RReport.RArea detail2;
            detail2 = report.getAreaByName("Detail_2");
            // Writes the report's filter description into the shared ReportHeader area; every
            // builder does this first, before setting captions and before prepare.
            this.reportData.SetReportFilter(report.getAreaByName("ReportHeader"));
            // Column captions come from the session user's language and are set before
            // report.prepare below.
            header.getItemByName("FCompanyName").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.COMPNAME));
            header.getItemByName("FFirstName").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.FIRSTNAME));
            header.getItemByName("FLastName").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NAME));
            header.getItemByName("FSalutation").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SALUTATION));
            header.getItemByName("FAcademicTitle").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ACADTITLE));
            header.getItemByName("FJobTitle").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.JOB));
            header.getItemByName("FStreetAddress1").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STREETADDRESS1));
            header.getItemByName("FStreetAddress2").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STREETADDRESS2));
            header.getItemByName("FZIP").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.POSTAL_CODE));
            header.getItemByName("FCity").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CITY));
            header.getItemByName("FState").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STATEPROVINCE));
            header.getItemByName("FCountry").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.COUNTRY));
            header.getItemByName("FPhone1").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PHONE1));
            header.getItemByName("FPhone2").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PHONE2));
            header.getItemByName("FLanguage").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LANGUAGE));
            header.getItemByName("FWebAddress").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WEBSITE));
            header.getItemByName("FNewsletter1").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER1));
            header.getItemByName("FNewsletter2").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER2));
            header.getItemByName("FNewsletter3").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER3));
            header.getItemByName("FNewsletter4").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER4));
            header.getItemByName("FCustomername1").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMER1));
            header.getItemByName("FCustomername2").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMER2));
            header.getItemByName("FEntryKey").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY));
            header.getItemByName("FProjectname").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME));
            header.getItemByName("FEmail").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EMAIL));
            // prepare runs after all caption values are set and before the first printArea; the
            // same order holds in each of the five builders.
            report.prepare();
            int companynameColNr;
            // Every index starts at 0, so a caption missing from the query silently shows the
            // table's first column in that field instead of failing.
            companynameColNr = 0;
            int lastnameColNr;
            lastnameColNr = 0;
            int firstnameColNr;
            firstnameColNr = 0;
            int academictitleColNr;
            academictitleColNr = 0;
            int jobtitleColNr;
            jobtitleColNr = 0;
            int streetaddress1ColNr;
            streetaddress1ColNr = 0;
            int streetaddress2ColNr;
            streetaddress2ColNr = 0;
            int zipColNr;
            zipColNr = 0;
            int cityColNr;
            cityColNr = 0;
            int stateColNr;
            stateColNr = 0;
            int countryColNr;
            countryColNr = 0;
            int phone1ColNr;
            phone1ColNr = 0;
            int phone2ColNr;
            phone2ColNr = 0;
            int languageColNr;
            languageColNr = 0;
            int webaddressColNr;
            webaddressColNr = 0;
            int newsletter1ColNr;
            newsletter1ColNr = 0;
            int newsletter2ColNr;
            newsletter2ColNr = 0;
            int newsletter3ColNr;
            newsletter3ColNr = 0;
            int newsletter4ColNr;
            newsletter4ColNr = 0;
            int customer1ColNr;
            customer1ColNr = 0;
            int customer2ColNr;
            customer2ColNr = 0;
            int entrykeyColNr;
            entrykeyColNr = 0;
            int projectnameColNr;
            projectnameColNr = 0;
            int emailColNr;
            emailColNr = 0;
            int salutationColNr;
            salutationColNr = 0;
            int i;
            // Maps each wanted caption to its column index. When two columns share a caption the
            // later one wins, since the loop keeps overwriting; captions not listed are ignored.
            for (i = 0; (i < dt.Columns.Count); i = (i + 1)) {
                string cname;
                // Caption falls back to ColumnName when none was set, so the query's column names
                // are found unless the formatting step in Generate gave the columns other
                // captions.
                cname = dt.Columns[i].Caption.ToLower();
                if ((cname == "companyname")) {
                    companynameColNr = i;
                }
                else {
                    if ((cname == "lastname")) {
                        lastnameColNr = i;
                    }
                    else {
                        if ((cname == "firstname")) {
                            firstnameColNr = i;
                        }
                        else {
                            if ((cname == "salutation")) {
                                salutationColNr = i;
                            }
                            else {
                                if ((cname == "academictitle")) {
                                    academictitleColNr = i;
                                }
                                else {
                                    if ((cname == "jobtitle")) {
                                        jobtitleColNr = i;
                                    }
                                    else {
                                        if ((cname == "streetaddress1")) {
                                            streetaddress1ColNr = i;
                                        }
                                        else {
                                            if ((cname == "streetaddress2")) {
                                                streetaddress2ColNr = i;
                                            }
                                            else {
                                                if ((cname == "zip")) {
                                                    zipColNr = i;
                                                }
                                                else {
                                                    if ((cname == "city")) {
                                                        cityColNr = i;
                                                    }
                                                    else {
                                                        if ((cname == "state")) {
                                                            stateColNr = i;
                                                        }
                                                        else {
                                                            if ((cname == "country")) {
                                                                countryColNr = i;
                                                            }
                                                            else {
                                                                if ((cname == "phone1")) {
                                                                    phone1ColNr = i;
                                                                }
                                                                else {
                                                                    if ((cname == "phone2")) {
                                                                        phone2ColNr = i;
                                                                    }
                                                                    else {
                                                                        if ((cname == "language")) {
                                                                            languageColNr = i;
                                                                        }
                                                                        else {
                                                                            if ((cname == "webaddress")) {
                                                                                webaddressColNr = i;
                                                                            }
                                                                            else {
                                                                                if ((cname == "newsletter1")) {
                                                                                    newsletter1ColNr = i;
                                                                                }
                                                                                else {
                                                                                    if ((cname == "newsletter2")) {
                                                                                        newsletter2ColNr = i;
                                                                                    }
                                                                                    else {
                                                                                        if ((cname == "newsletter3")) {
                                                                                            newsletter3ColNr = i;
                                                                                        }
                                                                                        else {
                                                                                            if ((cname == "newsletter4")) {
                                                                                                newsletter4ColNr = i;
                                                                                            }
                                                                                            else {
                                                                                                if ((cname == "customer1")) {
                                                                                                    customer1ColNr = i;
                                                                                                }
                                                                                                else {
                                                                                                    if ((cname == "customer2")) {
                                                                                                        customer2ColNr = i;
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((cname == "entrykey")) {
                                                                                                            entrykeyColNr = i;
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((cname == "projectname")) {
                                                                                                                projectnameColNr = i;
                                                                                                            }
                                                                                                            else {
                                                                                                                if ((cname == "email")) {
                                                                                                                    emailColNr = i;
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
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bool darkRow;
            // Row shading alternates starting with the lighter grey: row 0 gets 238,238,238, row 1
            // gets 221,221,221, row 2 the lighter one again.
            darkRow = false;
            int j;
            for (j = 0; (j < dt.Rows.Count); j = (j + 1)) {
                // The background is a setting of the area, so it is set anew before each row is
                // printed; both areas of one row get the same shade.
                if (darkRow) {
                    detail1.setBackground(Color.FromArgb(221, 221, 221));
                    detail2.setBackground(Color.FromArgb(221, 221, 221));
                }
                else {
                    detail1.setBackground(Color.FromArgb(238, 238, 238));
                    detail2.setBackground(Color.FromArgb(238, 238, 238));
                }
                darkRow = !(darkRow);
                // DBNull values become an empty string through ToString, so empty database fields
                // print as blanks.
                detail1.getItemByName("TCompanyName").setruntimeValue(dt.Rows[j].ItemArray.GetValue(companynameColNr).ToString());
                detail2.getItemByName("TLastName").setruntimeValue(dt.Rows[j].ItemArray.GetValue(lastnameColNr).ToString());
                detail1.getItemByName("TFirstName").setruntimeValue(dt.Rows[j].ItemArray.GetValue(firstnameColNr).ToString());
                detail1.getItemByName("TSalutation").setruntimeValue(dt.Rows[j].ItemArray.GetValue(salutationColNr).ToString());
                detail1.getItemByName("TAcademicTitle").setruntimeValue(dt.Rows[j].ItemArray.GetValue(academictitleColNr).ToString());
                detail2.getItemByName("TJobTitle").setruntimeValue(dt.Rows[j].ItemArray.GetValue(jobtitleColNr).ToString());
                detail1.getItemByName("TStreetAddress1").setruntimeValue(dt.Rows[j].ItemArray.GetValue(streetaddress1ColNr).ToString());
                detail2.getItemByName("TStreetAddress2").setruntimeValue(dt.Rows[j].ItemArray.GetValue(streetaddress2ColNr).ToString());
                detail1.getItemByName("TZIP").setruntimeValue(dt.Rows[j].ItemArray.GetValue(zipColNr).ToString());
                detail2.getItemByName("TCity").setruntimeValue(dt.Rows[j].ItemArray.GetValue(cityColNr).ToString());
                detail1.getItemByName("TState").setruntimeValue(dt.Rows[j].ItemArray.GetValue(stateColNr).ToString());
                detail2.getItemByName("TCountry").setruntimeValue(dt.Rows[j].ItemArray.GetValue(countryColNr).ToString());
                detail1.getItemByName("TPhone1").setruntimeValue(dt.Rows[j].ItemArray.GetValue(phone1ColNr).ToString());
                detail2.getItemByName("TPhone2").setruntimeValue(dt.Rows[j].ItemArray.GetValue(phone2ColNr).ToString());
                detail2.getItemByName("TLanguage").setruntimeValue(dt.Rows[j].ItemArray.GetValue(languageColNr).ToString());
                detail2.getItemByName("TWebAddress").setruntimeValue(dt.Rows[j].ItemArray.GetValue(webaddressColNr).ToString());
                detail1.getItemByName("TNewsletter1").setruntimeValue(dt.Rows[j].ItemArray.GetValue(newsletter1ColNr).ToString());
                detail2.getItemByName("TNewsletter2").setruntimeValue(dt.Rows[j].ItemArray.GetValue(newsletter2ColNr).ToString());
                detail1.getItemByName("TNewsletter3").setruntimeValue(dt.Rows[j].ItemArray.GetValue(newsletter3ColNr).ToString());
                detail2.getItemByName("TNewsletter4").setruntimeValue(dt.Rows[j].ItemArray.GetValue(newsletter4ColNr).ToString());
                detail1.getItemByName("TCustomername1").setruntimeValue(dt.Rows[j].ItemArray.GetValue(customer1ColNr).ToString());
                detail2.getItemByName("TCustomername2").setruntimeValue(dt.Rows[j].ItemArray.GetValue(customer2ColNr).ToString());
                detail2.getItemByName("TProjectname").setruntimeValue(dt.Rows[j].ItemArray.GetValue(projectnameColNr).ToString());
                detail1.getItemByName("TEmail").setruntimeValue(dt.Rows[j].ItemArray.GetValue(emailColNr).ToString());
                detail1.getItemByName("TEntryKey").setruntimeValue(dt.Rows[j].ItemArray.GetValue(entrykeyColNr).ToString());
                // Detail_1 is printed before Detail_2 for each row, so each entry occupies two
                // consecutive areas of the layout.
                report.printArea(detail1);
                report.printArea(detail2);
            }
            // Returns the same report object it was passed, now holding all printed rows; Generate
            // then ends and exports it.
            return report;
        }
        
        /// <summary>
        /// Prints the two report kinds that share ReportLoLicsLicVerChk.rep, with one Detail area
        /// per row. Captions are compared with exact casing, unlike ReportAddressList and
        /// ReportActivations, so a column named keytype instead of Keytype is not found and falls
        /// back to column 0.
        /// </summary>
        private J4L.RReport.Report ReportLoLicsLicVerChk(J4L.RReport.Report report, DataTable dt, bool bLockedLicences) {
            LPWebFrontend.LogDebug("GenReport.ReportLoLicsLicVerChk called");
            J4L.RReport.RArea header;
            header = report.getAreaByName("Header");
            J4L.RReport.RArea detail;
            detail = report.getAreaByName("Detail");
            this.reportData.SetReportFilter(report.getAreaByName("ReportHeader"));
            // Header captions come from numeric text ids in the user's language; the same ids
            // label the same columns in ReportRequests and ReportSuccErrMoved.
            header.getItemByName("FCustomername").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2125));
            header.getItemByName("FKeytype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2126));
            header.getItemByName("FModuleID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2127));
            header.getItemByName("FTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2128));
            header.getItemByName("FMaxTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2129));
            header.getItemByName("FLicenceID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2130));
            header.getItemByName("FTheKey").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY));
            header.getItemByName("FEmail").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EMAIL));
            header.getItemByName("FProjectname").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME));
            header.getItemByName("FRequestTime").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2131));
            // The FVar column is captioned with text 2132 and filled from the Requesttype column;
            // the same text id labels FRequesttype in ReportRequests and ReportSuccErrMoved.
            header.getItemByName("FVar").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2132));
            report.prepare();
            int customernameColNr;
            customernameColNr = 0;
            int keytypeColNr;
            keytypeColNr = 0;
            int moduleidColNr;
            moduleidColNr = 0;
            int triesColNr;
            triesColNr = 0;
            int maxtriesColNr;
            maxtriesColNr = 0;
            int licenceidColNr;
            licenceidColNr = 0;
            int thekeyColNr;
            thekeyColNr = 0;
            int emailColNr;
            emailColNr = 0;
            int projectnameColNr;
            projectnameColNr = 0;
            int requesttimeColNr;
            requesttimeColNr = 0;
            int requesttypeColNr;
            requesttypeColNr = 0;
            int i;
            for (i = 0; (i < dt.Columns.Count); i = (i + 1)) {
                // Several expected captions carry a table prefix, such as tblWASRequest_ModuleID,
                // so the query has to return those exact names for module id, eMail and project
                // name or the fields show column 0.
                switch (dt.Columns[i].Caption) {
                    case "Customername":
                        customernameColNr = i;
                        break;
                    case "Keytype":
                        keytypeColNr = i;
                        break;
                    case "tblWASRequest_ModuleID":
                        moduleidColNr = i;
                        break;
                    case "Tries":
                        triesColNr = i;
                        break;
                    case "MaxTries":
                        maxtriesColNr = i;
                        break;
                    case "LicenceID":
                        licenceidColNr = i;
                        break;
                    case "TheKey":
                        thekeyColNr = i;
                        break;
                    case "tblWASRequest_eMail":
                        emailColNr = i;
                        break;
                    case "tblWASRequest_Projectname":
                        projectnameColNr = i;
                        break;
                    case "RequestTime":
                        requesttimeColNr = i;
                        break;
                    case "Requesttype":
                        requesttypeColNr = i;
                        break;
                }
            }
            bool darkRow;
            darkRow = false;
            int j;
            for (j = 0; (j < dt.Rows.Count); j = (j + 1)) {
                if (darkRow) {
                    detail.setBackground(Color.FromArgb(221, 221, 221));
                }
                else {
                    detail.setBackground(Color.FromArgb(238, 238, 238));
                }
                darkRow = !(darkRow);
                detail.getItemByName("TCustomername").setruntimeValue(dt.Rows[j].ItemArray.GetValue(customernameColNr).ToString());
                detail.getItemByName("TKeytype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(keytypeColNr).ToString());
                detail.getItemByName("TModuleID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(moduleidColNr).ToString());
                detail.getItemByName("TTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(triesColNr).ToString());
                detail.getItemByName("TMaxTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(maxtriesColNr).ToString());
                detail.getItemByName("TLicenceID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(licenceidColNr).ToString());
                detail.getItemByName("TTheKey").setruntimeValue(dt.Rows[j].ItemArray.GetValue(thekeyColNr).ToString());
                detail.getItemByName("TEmail").setruntimeValue(dt.Rows[j].ItemArray.GetValue(emailColNr).ToString());
                detail.getItemByName("TProjectname").setruntimeValue(dt.Rows[j].ItemArray.GetValue(projectnameColNr).ToString());
                detail.getItemByName("TRequestTime").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttimeColNr).ToString());
                detail.getItemByName("TVar").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttypeColNr).ToString());
                // One Detail area per data row; an empty table prints no detail area at all, and
                // Generate still exports the PDF.
                report.printArea(detail);
            }
            return report;
        }
        
        /// <summary>
        /// Prints the three activation report kinds with one Detail area per row and ten fields.
        /// Captions are compared in lower case, so column names match regardless of casing.
        /// </summary>
        private J4L.RReport.Report ReportActivations(J4L.RReport.Report report, DataTable dt) {
            LPWebFrontend.LogDebug("GenReport.ReportActivations called");
            J4L.RReport.RArea header;
            header = report.getAreaByName("Header");
            J4L.RReport.RArea detail;
            detail = report.getAreaByName("Detail");
            this.reportData.SetReportFilter(report.getAreaByName("ReportHeader"));
            header.getItemByName("FProjectname").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME));
            header.getItemByName("FModuleID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2127));
            header.getItemByName("FKeytype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2126));
            header.getItemByName("FTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2128));
            header.getItemByName("FMaxTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2129));
            // FCheckLicenceDays uses text 2133 and FCreated text 2135, ids that appear only in
            // this builder.
            header.getItemByName("FCheckLicenceDays").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2133));
            header.getItemByName("FEntrykey").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY));
            header.getItemByName("FIsLocked").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2134));
            header.getItemByName("FRequestTime").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2131));
            header.getItemByName("FCreated").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2135));
            report.prepare();
            int projectColNr;
            projectColNr = 0;
            int moduleColNr;
            moduleColNr = 0;
            int keytypeColNr;
            keytypeColNr = 0;
            int triesColNr;
            triesColNr = 0;
            int maxtriesColNr;
            maxtriesColNr = 0;
            int islockedColNr;
            islockedColNr = 0;
            int entrykeyColNr;
            entrykeyColNr = 0;
            int checklicenceColNr;
            checklicenceColNr = 0;
            int maxrequesttimeColNr;
            maxrequesttimeColNr = 0;
            int createdColNr;
            createdColNr = 0;
            int i;
            for (i = 0; (i < dt.Columns.Count); i = (i + 1)) {
                // ToLower makes this match case-insensitive; no prefixed captions are expected
                // here, unlike the three request-based builders.
                switch (dt.Columns[i].Caption.ToLower()) {
                    case "projectname":
                        projectColNr = i;
                        break;
                    case "moduleid":
                        moduleColNr = i;
                        break;
                    case "keytype":
                        keytypeColNr = i;
                        break;
                    case "tries":
                        triesColNr = i;
                        break;
                    case "maxtries":
                        maxtriesColNr = i;
                        break;
                    case "islocked":
                        islockedColNr = i;
                        break;
                    case "entrykey":
                        entrykeyColNr = i;
                        break;
                    case "checklicencedays":
                        checklicenceColNr = i;
                        break;
                    case "maxrequesttime":
                        maxrequesttimeColNr = i;
                        break;
                    case "created":
                        createdColNr = i;
                        break;
                }
            }
            bool darkRow;
            darkRow = false;
            int j;
            for (j = 0; (j < dt.Rows.Count); j = (j + 1)) {
                if (darkRow) {
                    detail.setBackground(Color.FromArgb(221, 221, 221));
                }
                else {
                    detail.setBackground(Color.FromArgb(238, 238, 238));
                }
                darkRow = !(darkRow);
                detail.getItemByName("TProjectname").setruntimeValue(dt.Rows[j].ItemArray.GetValue(projectColNr).ToString());
                detail.getItemByName("TKeytype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(keytypeColNr).ToString());
                detail.getItemByName("TModuleID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(moduleColNr).ToString());
                detail.getItemByName("TTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(triesColNr).ToString());
                detail.getItemByName("TMaxTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(maxtriesColNr).ToString());
                detail.getItemByName("TIsLocked").setruntimeValue(dt.Rows[j].ItemArray.GetValue(islockedColNr).ToString());
                detail.getItemByName("TEntrykey").setruntimeValue(dt.Rows[j].ItemArray.GetValue(entrykeyColNr).ToString());
                detail.getItemByName("TCheckLicenceDays").setruntimeValue(dt.Rows[j].ItemArray.GetValue(checklicenceColNr).ToString());
                // The TRequestTime field is filled from the column captioned maxrequesttime, while
                // its header caption uses text 2131 like the RequestTime columns of the other
                // builders.
                detail.getItemByName("TRequestTime").setruntimeValue(dt.Rows[j].ItemArray.GetValue(maxrequesttimeColNr).ToString());
                detail.getItemByName("TCreated").setruntimeValue(dt.Rows[j].ItemArray.GetValue(createdColNr).ToString());
                report.printArea(detail);
            }
            return report;
        }
        
        /// <summary>
        /// Prints the licence request list: one Detail area per row with thirteen fields, including
        /// the history result from the column tblHistory_Result. Captions are matched with exact
        /// casing.
        /// </summary>
        private J4L.RReport.Report ReportRequests(J4L.RReport.Report report, DataTable dt) {
            LPWebFrontend.LogDebug("GenReport.ReportRequests called");
            J4L.RReport.RArea header;
            header = report.getAreaByName("Header");
            J4L.RReport.RArea detail;
            detail = report.getAreaByName("Detail");
            this.reportData.SetReportFilter(report.getAreaByName("ReportHeader"));
            header.getItemByName("FCustomername").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2125));
            header.getItemByName("FKeytype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2126));
            header.getItemByName("FModuleID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2127));
            header.getItemByName("FIsLocked").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2134));
            header.getItemByName("FTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2128));
            header.getItemByName("FMaxTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2129));
            header.getItemByName("FLicenceID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2130));
            header.getItemByName("FTheKey").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY));
            header.getItemByName("FEmail").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EMAIL));
            header.getItemByName("FProjectname").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME));
            header.getItemByName("FRequestTime").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2131));
            header.getItemByName("FRequesttype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2132));
            // The result caption joins two texts with a space, 2136 then 2137; ReportSuccErrMoved
            // builds the same FHResult caption and adds FRResult from 2138 and 2137.
            header.getItemByName("FHResult").setruntimeValue((LanguageCollection.getTextForID(lpwebfrontend.Language, 2136) + (" " 
                            + LanguageCollection.getTextForID(lpwebfrontend.Language, 2137))));
            report.prepare();
            int customernameColNr;
            customernameColNr = 0;
            int keytypeColNr;
            keytypeColNr = 0;
            int moduleidColNr;
            moduleidColNr = 0;
            int islockedColNr;
            islockedColNr = 0;
            int triesColNr;
            triesColNr = 0;
            int maxtriesColNr;
            maxtriesColNr = 0;
            int licenceidColNr;
            licenceidColNr = 0;
            int thekeyColNr;
            thekeyColNr = 0;
            int emailColNr;
            emailColNr = 0;
            int projectnameColNr;
            projectnameColNr = 0;
            int requesttimeColNr;
            requesttimeColNr = 0;
            int requesttypeColNr;
            requesttypeColNr = 0;
            int resultColNr;
            resultColNr = 0;
            int i;
            for (i = 0; (i < dt.Columns.Count); i = (i + 1)) {
                // Exact-case switch: IsLocked must be spelled that way, and the prefixed
                // tblWASRequest_ and tblHistory_ captions must match in full.
                switch (dt.Columns[i].Caption) {
                    case "Customername":
                        customernameColNr = i;
                        break;
                    case "Keytype":
                        keytypeColNr = i;
                        break;
                    case "tblWASRequest_ModuleID":
                        moduleidColNr = i;
                        break;
                    case "IsLocked":
                        islockedColNr = i;
                        break;
                    case "Tries":
                        triesColNr = i;
                        break;
                    case "MaxTries":
                        maxtriesColNr = i;
                        break;
                    case "LicenceID":
                        licenceidColNr = i;
                        break;
                    case "TheKey":
                        thekeyColNr = i;
                        break;
                    case "tblWASRequest_eMail":
                        emailColNr = i;
                        break;
                    case "tblWASRequest_Projectname":
                        projectnameColNr = i;
                        break;
                    case "RequestTime":
                        requesttimeColNr = i;
                        break;
                    case "Requesttype":
                        requesttypeColNr = i;
                        break;
                    case "tblHistory_Result":
                        resultColNr = i;
                        break;
                }
            }
            bool darkRow;
            darkRow = false;
            int j;
            for (j = 0; (j < dt.Rows.Count); j = (j + 1)) {
                if (darkRow) {
                    detail.setBackground(Color.FromArgb(221, 221, 221));
                }
                else {
                    detail.setBackground(Color.FromArgb(238, 238, 238));
                }
                darkRow = !(darkRow);
                detail.getItemByName("TCustomername").setruntimeValue(dt.Rows[j].ItemArray.GetValue(customernameColNr).ToString());
                detail.getItemByName("TKeytype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(keytypeColNr).ToString());
                detail.getItemByName("TModuleID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(moduleidColNr).ToString());
                detail.getItemByName("TIsLocked").setruntimeValue(dt.Rows[j].ItemArray.GetValue(islockedColNr).ToString());
                detail.getItemByName("TTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(triesColNr).ToString());
                detail.getItemByName("TMaxTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(maxtriesColNr).ToString());
                detail.getItemByName("TLicenceID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(licenceidColNr).ToString());
                detail.getItemByName("TTheKey").setruntimeValue(dt.Rows[j].ItemArray.GetValue(thekeyColNr).ToString());
                detail.getItemByName("TEmail").setruntimeValue(dt.Rows[j].ItemArray.GetValue(emailColNr).ToString());
                detail.getItemByName("TProjectname").setruntimeValue(dt.Rows[j].ItemArray.GetValue(projectnameColNr).ToString());
                detail.getItemByName("TRequestTime").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttimeColNr).ToString());
                detail.getItemByName("TRequesttype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttypeColNr).ToString());
                detail.getItemByName("THResult").setruntimeValue(dt.Rows[j].ItemArray.GetValue(resultColNr).ToString());
                report.printArea(detail);
            }
            return report;
        }
        
        /// <summary>
        /// Prints the five report kinds Generate maps to ReportSuccErrMoved.rep: one Detail area
        /// per row with thirteen fields, two of them results kept as separate columns,
        /// tblWASRequest_Result for the request and tblHistory_Result for the history entry.
        /// </summary>
        private J4L.RReport.Report ReportSuccErrMoved(J4L.RReport.Report report, DataTable dt) {
            LPWebFrontend.LogDebug("GenReport.ReportSuccErrMoved called");
            J4L.RReport.RArea header;
            header = report.getAreaByName("Header");
            J4L.RReport.RArea detail;
            detail = report.getAreaByName("Detail");
            this.reportData.SetReportFilter(report.getAreaByName("ReportHeader"));
            header.getItemByName("FCustomername").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2125));
            header.getItemByName("FKeytype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2126));
            header.getItemByName("FModuleID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2127));
            header.getItemByName("FTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2128));
            header.getItemByName("FMaxTries").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2129));
            header.getItemByName("FLicenceID").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2130));
            header.getItemByName("FTheKey").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY));
            header.getItemByName("FEmail").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EMAIL));
            header.getItemByName("FProjectname").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME));
            header.getItemByName("FRequestTime").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2131));
            header.getItemByName("FRequesttype").setruntimeValue(LanguageCollection.getTextForID(lpwebfrontend.Language, 2132));
            // The two result captions differ only in their first text, 2138 for FRResult and 2136
            // for FHResult, both followed by a space and text 2137.
            header.getItemByName("FRResult").setruntimeValue((LanguageCollection.getTextForID(lpwebfrontend.Language, 2138) + (" " 
                            + LanguageCollection.getTextForID(lpwebfrontend.Language, 2137))));
            header.getItemByName("FHResult").setruntimeValue((LanguageCollection.getTextForID(lpwebfrontend.Language, 2136) + (" " 
                            + LanguageCollection.getTextForID(lpwebfrontend.Language, 2137))));
            report.prepare();
            int customernameColNr;
            customernameColNr = 0;
            int keytypeColNr;
            keytypeColNr = 0;
            int moduleidColNr;
            moduleidColNr = 0;
            int triesColNr;
            triesColNr = 0;
            int maxtriesColNr;
            maxtriesColNr = 0;
            int licenceidColNr;
            licenceidColNr = 0;
            int thekeyColNr;
            thekeyColNr = 0;
            int emailColNr;
            emailColNr = 0;
            int projectnameColNr;
            projectnameColNr = 0;
            int requesttimeColNr;
            requesttimeColNr = 0;
            int requesttypeColNr;
            requesttypeColNr = 0;
            int requestresultColNr;
            requestresultColNr = 0;
            int historyresultColNr;
            historyresultColNr = 0;
            int i;
            for (i = 0; (i < dt.Columns.Count); i = (i + 1)) {
                // Exact-case matching as in ReportRequests, plus tblWASRequest_Result for the
                // request result; this builder has no IsLocked field.
                switch (dt.Columns[i].Caption) {
                    case "Customername":
                        customernameColNr = i;
                        break;
                    case "Keytype":
                        keytypeColNr = i;
                        break;
                    case "tblWASRequest_ModuleID":
                        moduleidColNr = i;
                        break;
                    case "Tries":
                        triesColNr = i;
                        break;
                    case "MaxTries":
                        maxtriesColNr = i;
                        break;
                    case "LicenceID":
                        licenceidColNr = i;
                        break;
                    case "TheKey":
                        thekeyColNr = i;
                        break;
                    case "tblWASRequest_eMail":
                        emailColNr = i;
                        break;
                    case "tblWASRequest_Projectname":
                        projectnameColNr = i;
                        break;
                    case "RequestTime":
                        requesttimeColNr = i;
                        break;
                    case "Requesttype":
                        requesttypeColNr = i;
                        break;
                    case "tblWASRequest_Result":
                        requestresultColNr = i;
                        break;
                    case "tblHistory_Result":
                        historyresultColNr = i;
                        break;
                }
            }
            bool darkRow;
            darkRow = false;
            int j;
            for (j = 0; (j < dt.Rows.Count); j = (j + 1)) {
                if (darkRow) {
                    detail.setBackground(Color.FromArgb(221, 221, 221));
                }
                else {
                    detail.setBackground(Color.FromArgb(238, 238, 238));
                }
                darkRow = !(darkRow);
                detail.getItemByName("TCustomername").setruntimeValue(dt.Rows[j].ItemArray.GetValue(customernameColNr).ToString());
                detail.getItemByName("TKeytype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(keytypeColNr).ToString());
                detail.getItemByName("TModuleID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(moduleidColNr).ToString());
                detail.getItemByName("TTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(triesColNr).ToString());
                detail.getItemByName("TMaxTries").setruntimeValue(dt.Rows[j].ItemArray.GetValue(maxtriesColNr).ToString());
                detail.getItemByName("TLicenceID").setruntimeValue(dt.Rows[j].ItemArray.GetValue(licenceidColNr).ToString());
                detail.getItemByName("TTheKey").setruntimeValue(dt.Rows[j].ItemArray.GetValue(thekeyColNr).ToString());
                detail.getItemByName("TEmail").setruntimeValue(dt.Rows[j].ItemArray.GetValue(emailColNr).ToString());
                detail.getItemByName("TProjectname").setruntimeValue(dt.Rows[j].ItemArray.GetValue(projectnameColNr).ToString());
                detail.getItemByName("TRequestTime").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttimeColNr).ToString());
                detail.getItemByName("TRequesttype").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requesttypeColNr).ToString());
                // TRResult and THResult are filled from two different columns, so the query has to
                // return both prefixed result captions for the two fields to differ.
                detail.getItemByName("TRResult").setruntimeValue(dt.Rows[j].ItemArray.GetValue(requestresultColNr).ToString());
                detail.getItemByName("THResult").setruntimeValue(dt.Rows[j].ItemArray.GetValue(historyresultColNr).ToString());
                report.printArea(detail);
            }
            return report;
        }
        
        /// <summary>
        /// Sets the download button's caption to text 133 in the session user's language; it reads
        /// lpwebfrontend, so Page_Load assigns that field before calling it.
        /// </summary>
        private void FillLabels() {
            LPWebFrontend.LogDebug("GenReport.FillLabels called");
            this.BtnDownload.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 133);
        }
        
        /// <summary>
        /// Calls InitializeComponent before base.OnInit; InitializeComponent has no statements, so
        /// only the base initialization has an effect.
        /// </summary>
        protected override void OnInit(System.EventArgs e) {
            this.InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent() {
        }
    }
}
