/*
 * Shows report grids over the activation, request, history and customer tables, with filters for
 * project, entry key, customer name, a request-time range and one chosen column. Page_Load checks
 * the session login and the report permission and builds the base SQL for every report type. On
 * the first load it picks the report from the openreport query parameter and runs a first search.
 * The report type stays on the session's LPWebFrontend object, and the report's data object is
 * found again on postbacks through the ID in a hidden field. Each search, page change or sort
 * calls Search, which turns the filter controls into a condition fragment starting with WHERE or
 * AND, and then FillGrid. FillGrid chooses the column set and base query, merges condition and
 * sort through LPWebFrontend, loads the rows, binds the grid and stores the SQL, columns and
 * filter values for later use.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;
using AjaxControlToolkit;
using PelteLin.NET;
using BrimeVik;
using LpWeb;
using MKLanguageCollection;


namespace LPWASInterface
{
    public partial class LPWASReport : System.Web.UI.Page
    {
        /// <summary>
        /// Report type codes stored in lpwebfrontend.iReport and tested by the switches in
        /// FillGrid, Search and prepareSearchCondition. REPORT_NO marks the state in which no
        /// report is open; the grid header count is then not written.
        /// </summary>
        private const int REPORT_NO = 0;
        private const int REPORT_ACTIVATIONS = 1;
        private const int REPORT_ADRESS_LIST = 2;
        private const int REPORT_ERRONEOUS_ACTIVATIONS = 3;
        private const int REPORT_LOCKED_LICENCES = 4;
        private const int REPORT_LICENCE_VERIFICATION_CHECKS = 5;
        private const int REPORT_MOVED_LICENCES = 6;

        /// <summary>
        /// These codes share the activation or request column templates with the codes above. A new
        /// code has to be added to every switch in FillGrid, Search and prepareSearchCondition, or
        /// it falls into their empty or default branches there.
        /// </summary>
        private const int REPORT_SUCCESSFUL_ACTIVATIONS = 7;
        private const int REPORT_REQUESTS = 8;
        private const int REPORT_ERRONEOUS_REQUESTS = 9;
        private const int REPORT_SUCCESSFUL_REQUESTS = 10;
        private const int REPORT_REACTIVATIONS = 11;
        private const int REPORT_REUSED_ACTIVATIONS = 12;

        protected System.Web.UI.ScriptManager scrptManager;

        /// <summary>
        /// Page frame user controls; Page_Load initialises tabs for the report scope and the
        /// sidebar with the session's reports menu.
        /// </summary>
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;

        protected System.Web.UI.WebControls.Image imgReport;
        protected System.Web.UI.WebControls.Label lblReportHeader;

        protected System.Web.UI.WebControls.Label lblError;

        protected System.Web.UI.WebControls.Label lblSearchCreteriaHead;
        protected System.Web.UI.WebControls.Label lblProjectname;
        protected System.Web.UI.WebControls.Label lblEntrykey;
        protected System.Web.UI.WebControls.Label lblCustomername;

        protected System.Web.UI.WebControls.Label lblStartDate;
        protected System.Web.UI.WebControls.Label lblEndDate;

        /// <summary>
        /// The value '%' in the project list is treated as all projects by both Search and
        /// FillGrid.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlProjects;
        protected System.Web.UI.WebControls.TextBox tbEntrykey;
        protected System.Web.UI.WebControls.TextBox tbCustomername;

        protected System.Web.UI.WebControls.TextBox TextBoxStartDate;
        protected AjaxControlToolkit.CalendarExtender calStartDate;

        protected System.Web.UI.WebControls.TextBox TextBoxEndDate;
        protected AjaxControlToolkit.CalendarExtender calEndDate;

        protected System.Web.UI.WebControls.Label lblSearchField;
        protected System.Web.UI.WebControls.Label lblSearchCreteria;
        protected System.Web.UI.WebControls.Label lblSearchValue;

        /// <summary>
        /// The search-field list carries DataField field names as values; Search maps each to a
        /// table alias and column and picks the comparison rules from the name.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlSearchField;
        protected System.Web.UI.WebControls.DropDownList ddlSearchCondition;
        protected System.Web.UI.WebControls.TextBox TextBoxSearchValue;
       
        protected System.Web.UI.WebControls.LinkButton lbSearch;
        protected System.Web.UI.WebControls.HyperLink hlGenExport;

        protected System.Web.UI.WebControls.Label lblGridHeader;
        protected System.Web.UI.WebControls.GridView GridViewReports;

        /// <summary>
        /// Carries the report ID across postbacks, so Page_Load can find the same LPWASReportData
        /// again in lpwebfrontend.ReportCollection.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfReportId;

        protected System.Web.UI.HtmlControls.HtmlForm FormReports;

        /// <summary>
        /// Built from the 'db' application setting for each page instance. SqlDataAdapter.Fill
        /// opens a closed connection itself and closes it again afterwards, so no explicit Open
        /// appears in this page.
        /// </summary>
        private System.Data.SqlClient.SqlConnection sqlConn = new System.Data.SqlClient.SqlConnection(ConfigurationManager.AppSettings["db"]);
        /// <summary>
        /// Filter fragment built by Search: empty, or starting with ' WHERE ' or ' AND ' as chosen
        /// by prepareSearchCondition, followed by conditions joined with ' AND '. FillGrid hands it
        /// to IntegrateSearchNSortInSQL.
        /// </summary>
        private string sSearchCondition;

        /// <summary>
        /// Rebuilt from sOrgStatus at the start of every Search and extended with the start and end
        /// date texts when both dates pass validation.
        /// </summary>
        private string sStatus;
        private string sOrgStatus;

        /// <summary>
        /// Base queries per report type, rebuilt by InitAttributes on every request. FillGrid picks
        /// one to run, and Search passes one to GetFieldPrefix when a Keytype, Requesttype or
        /// Result value names its own field.
        /// </summary>
        private string sActivationsSQL;
        private string sRequestsSQL;
        private string sErroneousActivationsSQL;
        private string sErroneousRequestsSQL;
        private string sSuccessfulActivationsSQL;
        private string sSuccessfulRequestsSQL;
        private string sMovedLicencesSQL;
        private string sLicenceVerificationChecksSQL;
        private string sAddressListSQL;
        private string sLockedLicencesSQL;
        private string sReusedKeysSQL;
        private string sReactivationsSQL;

        /// <summary>
        /// Session object, read from Session["LPWebFrontend"]; it carries the current report type,
        /// the logged-in user's settings, the report collection and the SQL and columns stored for
        /// export.
        /// </summary>
        private LPWebFrontend lpwebfrontend;
        
        /// <summary>
        /// Adapter for the query chosen in FillGrid; it stays unset when the report type matches no
        /// case there.
        /// </summary>
        private System.Data.SqlClient.SqlDataAdapter sqlData;
        /// <summary>
        /// Wrapper around GridViewReports that holds the column definitions (DataFields) and
        /// generates the grid columns from them.
        /// </summary>
        private GridViewFrame gvReport;
        private DataTable dtReport;
        /// <summary>
        /// Counts grid fills in the current request. FillGrid only works while it is 0, so a second
        /// call in the same request is skipped; Page_Load also only creates new report data while
        /// it is 0.
        /// </summary>
        private int iReqCount;
        /// <summary>
        /// Number of rows of the last fill, shown in brackets after the report name in the grid
        /// header.
        /// </summary>
        private int iRecordCount;

        /// <summary>
        /// Per-report state (ID, name, SQL and filter values). It is created on the first load and
        /// looked up by hfReportId on postbacks, so every method that uses it relies on Page_Load
        /// having set it.
        /// </summary>
        private LPWASReportData reportData = null;


        /// <summary>
        /// Builds a four-letter upper-case ID: each of four draws from Random.Next(25) yields a
        /// position from 0 to 24, which LPWebFrontend.GetLetterByPosition turns into a letter.
        /// </summary>
        private string NewReportID()
        {            
            string sReportID = "";
            int iValue;

            Random rnd = new Random();

            for (int i = 0; i < 4; i++)
            {                
                iValue = rnd.Next(25);
                sReportID = sReportID + LPWebFrontend.GetLetterByPosition(iValue).ToUpper();
            }
            return sReportID;
        }

        /// <summary>
        /// This procedure handles Fill Grid if "Search" Button is clicked
        /// </summary>
        private void DoSearch()
        {
            // Search must run first because it rebuilds sSearchCondition, which FillGrid reads.
            // FillGrid is given page 0 and no sort expression, so every new search starts on the
            // first page unsorted.
            Search();
            FillGrid(0, "");

            // The header count is only written while a report is open; iRecordCount is the row
            // count FillGrid has just loaded.
            if (lpwebfrontend.iReport != REPORT_NO)
            {                
                lblGridHeader.Text = reportData.ReportName + " (" + iRecordCount + ")";                
            }
        }

        /// <summary>
        /// Logging wrapper; merging the condition fragment, the sort expression and the page-change
        /// flag into the base query is done by LPWebFrontend.IntegrateSearchNSortInSQL.
        /// </summary>
        private string IntegrateSearchNSortInSQL(string sql, string search, string expression, bool pageIndexChanged)
        {
            LPWebFrontend.LogDebug("Report.IntegrateSearchNSortInSQL called");

            return lpwebfrontend.IntegrateSearchNSortInSQL(sql, search, expression, pageIndexChanged);
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside an SQL string literal
        /// </summary>
        private static string EscapeSQLValue(string value)
        {
            // Null passes through unchanged, and C# string concatenation then treats it as empty
            // text. Otherwise each single quote is doubled, e.g. it's becomes it''s, so the value
            // stays inside the quotes the caller puts around it.
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Must run after lpwebfrontend is loaded, because the address list query asks it for the
        /// customer columns. The aliases A, R, H and C stand for tblWASActivation, tblWASRequest,
        /// tblHistory and tblCustomerInfo, and Search writes its conditions with the same aliases,
        /// so renaming an alias here breaks the filters.
        /// </summary>
        private void InitAttributes()
        {
            // Activation rows carry the latest request time formatted with CONVERT style 120
            // (yyyy-mm-dd hh:mi:ss) and the history result renamed tblHistory_Result, so it does
            // not clash with R.Result in the same row.
            string fieldsActivation = "A.idWASActivation, A.Projectname, A.ModuleID, A.Keytype, A.Entrykey, A.IsLocked, A.Tries, A.MaxTries, A.CheckLicenceDays, A.ExternalGroup, A.ExternalID, A.Created, R.idWASRequest, CONVERT(varchar, R.RequestTime, 120) AS RequestTime, R.Result, H.idHistory, H.Result AS tblHistory_Result, A.Notice ";
            string fieldsRequest = "R.idWASRequest, R.Projectname, R.LicenceID, R.eMail, R.TheKey, R.FileVersion, R.FileDate, R.LPVersion, R.OEMName, R.RunNo, R.IPAddress, R.Hostname, R.Created, R.Customername, R.ModuleID, R.RequestTime, R.Requesttype, R.Result, H.Result AS tblHistory_Result, A.Notice ";

            // Activations
            sActivationsSQL = "SELECT " + fieldsActivation + " FROM tblWASActivation A LEFT JOIN tblHistory H ON A.idWASActivation = H.idxWASActivation LEFT JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest WHERE (R.RequestTime is null OR R.RequestTime = (SELECT max(R2.RequestTime) FROM tblWASRequest R2 INNER JOIN tblHistory H2 ON R2.idWASRequest = H2.idxWASRequest INNER JOIN tblWASActivation A2 ON H2.idxWASActivation = A2.idWASActivation WHERE A2.idWASActivation=A.idWASActivation)) ORDER BY R.RequestTime DESC";
            // All three activation queries keep one row per activation by accepting only the
            // request whose RequestTime equals the latest one linked to that activation through
            // tblHistory, or no request at all. The erroneous variant then requires a non-zero
            // request result or a history result above 100. The successful variant below requires
            // Keytype other than 3, a request result of 0 and a history result below 100, so a
            // history result of exactly 100 matches neither variant.
            sErroneousActivationsSQL = "SELECT " + fieldsActivation + " FROM tblWASActivation A LEFT JOIN tblHistory H ON A.idWASActivation = H.idxWASActivation LEFT JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest WHERE (R.RequestTime is null OR R.RequestTime = (SELECT max(R2.RequestTime) FROM tblWASRequest R2 INNER JOIN tblHistory H2 ON R2.idWASRequest = H2.idxWASRequest INNER JOIN tblWASActivation A2 ON H2.idxWASActivation = A2.idWASActivation WHERE A2.idWASActivation=A.idWASActivation)) AND ((R.Result<>0 AND R.Result is not null) OR (H.Result>100 AND H.Result is not null)) ORDER BY R.RequestTime DESC";
            sSuccessfulActivationsSQL = "SELECT " + fieldsActivation + " FROM tblWASActivation A LEFT JOIN tblHistory H ON A.idWASActivation = H.idxWASActivation LEFT JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest WHERE (R.RequestTime is null OR R.RequestTime = (SELECT max(R2.RequestTime) FROM tblWASRequest R2 INNER JOIN tblHistory H2 ON R2.idWASRequest = H2.idxWASRequest INNER JOIN tblWASActivation A2 ON H2.idxWASActivation = A2.idWASActivation WHERE A2.idWASActivation=A.idWASActivation)) AND (A.Keytype<>3 AND (R.Result=0 AND R.Result is not null) AND (H.Result<100 AND H.Result is not null)) ORDER BY R.RequestTime DESC";
            
            // Requests
            sRequestsSQL = "SELECT " + fieldsRequest + " FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest LEFT JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation ORDER BY R.RequestTime DESC";
            // The plain request query left-joins the activation, so requests without one still
            // appear; the erroneous and successful variants use an inner join and leave those out.
            // Unlike successful activations, successful requests also count a null request or
            // history result as success.
            sErroneousRequestsSQL = "SELECT " + fieldsRequest + " FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest INNER JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation WHERE ((R.Result<>0 AND R.Result is not null) OR (H.Result>100 AND H.Result is not null)) ORDER BY R.RequestTime DESC";
            sSuccessfulRequestsSQL = "SELECT " + fieldsRequest + " FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest INNER JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation WHERE (A.Keytype<>3 AND (R.Result=0 OR R.Result is null) AND (H.Result<100 OR H.Result is null)) ORDER BY R.RequestTime DESC";

            // special licences
            sMovedLicencesSQL = "SELECT " + fieldsRequest + " FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation=H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest=R.idWASRequest WHERE (A.Keytype=3 AND (R.Requesttype=4 OR R.Requesttype=5)) ORDER BY R.RequestTime DESC";
            // Both special queries select only Keytype 3 activations; moved licences accept
            // Requesttype 4 or 5 and verification checks only Requesttype 4, so every
            // verification-check row also appears among the moved licences.
            sLicenceVerificationChecksSQL = "SELECT " + fieldsRequest + " FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation=H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest=R.idWASRequest WHERE (A.Keytype=3 AND Requesttype=4) ORDER BY R.RequestTime DESC";
            // The customer query has no WHERE clause, which is why prepareSearchCondition starts
            // this report's filter with WHERE instead of AND.
            sAddressListSQL = "SELECT " + lpwebfrontend.GetTblCustomerInfoFields("C", false) + " FROM tblCustomerInfo C ORDER BY C.CompanyName, C.LastName, C.FirstName";
            // DISTINCT drops duplicate joined rows; every request of a locked activation with
            // Keytype other than 3 is listed, not only the latest one.
            sLockedLicencesSQL = "SELECT DISTINCT " + fieldsRequest + " FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation=H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest=R.idWASRequest WHERE A.IsLocked=1 and A.Keytype<>3 ORDER BY R.RequestTime DESC";
            // Reactivations (Keytype 2) and reused keys (Keytype 1, next line) share one shape.
            // tblInstCode rows of successful requests of that key type are grouped by instcode and
            // code; for each group with more than one row, only the highest activation ID is kept,
            // and the successful requests of those activations are listed. A code pair seen once
            // yields nothing; a pair seen three times yields only the activation with the highest
            // ID.
            sReactivationsSQL = "SELECT distinct " + fieldsRequest + " FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation=H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest=R.idWASRequest WHERE (A.Keytype=2 AND (R.Result=0 OR R.Result is null) AND (H.Result<100 OR H.Result is null) AND A.idWASActivation IN (SELECT max(A2.idWASActivation) FROM tblInstCode I2 INNER JOIN tblWASRequest R2 ON R2.idWASRequest=I2.idxWASRequest INNER JOIN tblHistory H2 ON R2.idWASRequest=H2.idxWASRequest INNER JOIN tblWASActivation A2 ON H2.idxWASActivation=A2.idWASActivation WHERE (A2.Keytype=2 AND (R2.Result=0 OR R2.Result is null) AND (H2.Result<100 OR H2.Result is null)) GROUP BY I2.instcode, I2.code HAVING count(*)>1)) ORDER BY R.RequestTime DESC";
            sReusedKeysSQL = "SELECT distinct " + fieldsRequest + " FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation=H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest=R.idWASRequest WHERE (A.Keytype=1 AND (R.Result=0 OR R.Result is null) AND (H.Result<100 OR H.Result is null) AND A.idWASActivation IN (SELECT max(A2.idWASActivation) FROM tblInstCode I2 INNER JOIN tblWASRequest R2 ON R2.idWASRequest=I2.idxWASRequest INNER JOIN tblHistory H2 ON R2.idWASRequest=H2.idxWASRequest INNER JOIN tblWASActivation A2 ON H2.idxWASActivation=A2.idWASActivation WHERE (A2.Keytype=1 AND (R2.Result=0 OR R2.Result is null) AND (H2.Result<100 OR H2.Result is null)) GROUP BY I2.instcode, I2.code HAVING count(*)>1)) ORDER BY R.RequestTime DESC";
        }

        /// <summary>
        /// Procedure initializes controls
        /// </summary>
        private void InitAjaxCalendar()
        {
            // Turns the user's date format into a .NET pattern: D and Y become lower case and m
            // becomes M, so DD.mm.YYYY turns into dd.MM.yyyy. Both extenders get the same pattern,
            // and Search parses the typed text back through GetDateFromFormated.
            calStartDate.Format = lpwebfrontend.userloggedin.DateFormat.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
            calEndDate.Format = lpwebfrontend.userloggedin.DateFormat.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
        }

        /// <summary>
        /// Browser-callable method registered with the Ajax library in Page_Load; it needs
        /// read-write session access because it clears a session value.
        /// </summary>
        [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
        public string GetCalendarDate()
        {
            try
            {
                // The field is loaded from the session here before it is used.
                lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

                // Drops the last 9 characters, e.g. a value ending in ' 00:00:00' loses exactly
                // that suffix. A null value or one shorter than 9 characters throws; the catch
                // logs it and returns an empty string, and sAjaxDate then stays as it was. After a
                // successful call it is empty, so an immediate second call also ends in the catch.
                string sDate = lpwebfrontend.sAjaxDate.Substring(0, lpwebfrontend.sAjaxDate.Length - 9);
                lpwebfrontend.sAjaxDate = "";

                return sDate;
            }
            catch (Exception ex)
            {
                LPWebFrontend.LogError("Error in GetCalendarDate (Ajax): ", ex);
                return "";
            }

        }

        /// <summary>
        /// Procedure handles fill grid control  
        /// </summary>
        /// <param name="pageIndex">Current Page index</param>        
        private void FillGrid(int pageIndex, string expression)
        {
            // Only the first call in a request does anything (see iReqCount). pageIndex is the
            // page to show and expression the sort expression, empty for none. Besides binding the
            // grid, it stores SQL4Export and DataFields4Export on the session object, SQL4Report
            // and the filter values on reportData, and sets iRecordCount.
            string sSQL = "";
            
            if (iReqCount == 0)
            {
                // A new wrapper is made on each fill; the page size comes from the logged-in
                // user's GridRowCount setting.
                gvReport = new GridViewFrame(GridViewReports);
                gvReport.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;

                DataField datafield;

                switch (lpwebfrontend.iReport)
                {
                    // The address list defines its 25 columns here in display order. FillCombos
                    // offers the visible ones as search fields, and because their names carry no
                    // table prefix, Search maps them to the C alias.
                    case REPORT_ADRESS_LIST:
                        LPWebFrontend.LogDebug("Report.FillGrid REPORT_ADRESS_LIST");

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.COMPNAME), "CompanyName", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.FIRSTNAME), "FirstName", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NAME), "LastName", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SALUTATION), "Salutation", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ACADTITLE), "AcademicTitle", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.JOB), "JobTitle", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STREETADDRESS1), "StreetAddress1", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STREETADDRESS2), "StreetAddress2", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        // ZIP is the only address column declared Int32; eMail below is the only
                        // one in the small font.
                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.POSTAL_CODE), "ZIP", DataField.fontsize.Normal, TypeCode.Int32);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CITY), "City", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.STATEPROVINCE), "State", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.COUNTRY), "Country", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PHONE1), "Phone1", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PHONE2), "Phone2", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LANGUAGE), "Language", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WEBSITE), "WebAddress", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER1), "Newsletter1", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                       datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER2), "Newsletter2", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);
                        
                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER3), "Newsletter3", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.NEWSLETTER4), "Newsletter4", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMER1), "Customer1", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMER2), "Customer2", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY), "EntryKey", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        // Every column set needs a Projectname field, because after the switch its
                        // grid visibility is set by looking it up by name.
                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECTNAME), "Projectname", DataField.fontsize.Normal, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EMAIL), "eMail", DataField.fontsize.Small, TypeCode.String);
                        gvReport.DataFields.Add(datafield);

                        // The last argument tells IntegrateSearchNSortInSQL whether the grid is
                        // changing page: it is true only when the requested index differs from the
                        // grid's current one, e.g. paging from 0 to 2, and false for a new search
                        // or a sort while on page 0.
                        sSQL = IntegrateSearchNSortInSQL(sAddressListSQL, sSearchCondition, expression, (pageIndex != GridViewReports.PageIndex));
                        sqlData = new SqlDataAdapter(sSQL, sqlConn);
                        // The query as run, with filter and sort, is also kept on the session
                        // object as SQL4Export.
                        lpwebfrontend.SQL4Export = sSQL;
                        break;
                    // The three activation reports all start from the shared activation column
                    // template.
                    case REPORT_ACTIVATIONS:                    
                    case REPORT_ERRONEOUS_ACTIVATIONS:
                    case REPORT_SUCCESSFUL_ACTIVATIONS:
                        LPWebFrontend.LogDebug("Report.FillGrid REPORT_ACTIVATIONS");

                        gvReport.DataFields = lpwebfrontend.ActivationFields4Report.Clone;

                        if (lpwebfrontend.iReport == REPORT_ACTIVATIONS)
                        {
                            sSQL = sActivationsSQL;
                        }
                        else
                        {
                            // Erroneous and successful activations get an extra Result column
                            // inserted three positions before the end, so the last three template
                            // columns stay after it; with 12 template columns it lands at index 9.
                            // Its values go through the RequestResult manipulation data.
                            datafield = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.RESULT), "Result", DataField.fontsize.Normal, TypeCode.String);
                            datafield.ManipulationData = lpwebfrontend.DataManipulation.RequestResult;
                            gvReport.DataFields.Insert(gvReport.DataFields.Count - 3, datafield);

                            // The history result column reads the tblHistory_Result alias from the
                            // activation field list, is appended at the end with two extra false
                            // arguments, and uses the HistoryResult manipulation data.
                            datafield = new DataField("tblHistory_Result", "tblHistory_Result", DataField.fontsize.Normal, TypeCode.String, false, false);
                            datafield.ManipulationData = lpwebfrontend.DataManipulation.HistoryResult;
                            gvReport.DataFields.Add(datafield);

                            if (lpwebfrontend.iReport == REPORT_ERRONEOUS_ACTIVATIONS)
                            {
                                sSQL = sErroneousActivationsSQL;
                            }
                            else
                            {
                                sSQL = sSuccessfulActivationsSQL;
                            }
                        }
                        // Same merge as for the address list; the statement is both run and stored
                        // for export.
                        sSQL = IntegrateSearchNSortInSQL(sSQL, sSearchCondition, expression, (pageIndex != GridViewReports.PageIndex));
                        sqlData = new SqlDataAdapter(sSQL, sqlConn);
                        lpwebfrontend.SQL4Export = sSQL;
                        break;
                    // All eight request-style reports share the request column template and differ
                    // only in their base query.
                    case REPORT_REQUESTS:
                    case REPORT_LOCKED_LICENCES:
                    case REPORT_LICENCE_VERIFICATION_CHECKS:
                    case REPORT_MOVED_LICENCES:
                    case REPORT_ERRONEOUS_REQUESTS:
                    case REPORT_SUCCESSFUL_REQUESTS:
                    case REPORT_REACTIVATIONS:
                    case REPORT_REUSED_ACTIVATIONS:
                        LPWebFrontend.LogDebug("Report.FillGrid REPORT_REQUESTS");

                        gvReport.DataFields = lpwebfrontend.RequestFields4Report.Clone;

                        if (lpwebfrontend.iReport == REPORT_REQUESTS)
                        {
                            sSQL = sRequestsSQL;
                        }
                        else
                        {
                            // Each code of the outer case list has an inner case here, so sSQL is
                            // always set; a code added outside only would leave it empty.
                            switch (lpwebfrontend.iReport)
                            {
                                case REPORT_ERRONEOUS_REQUESTS:
                                    sSQL = sErroneousRequestsSQL;
                                    break;
                                case REPORT_LOCKED_LICENCES:
                                    sSQL = sLockedLicencesSQL;
                                    break;
                                case REPORT_LICENCE_VERIFICATION_CHECKS:
                                    sSQL = sLicenceVerificationChecksSQL;
                                    break;
                                case REPORT_MOVED_LICENCES:
                                    sSQL = sMovedLicencesSQL;
                                    break;
                                case REPORT_SUCCESSFUL_REQUESTS:
                                    sSQL = sSuccessfulRequestsSQL;
                                    break;
                                case REPORT_REACTIVATIONS:
                                    sSQL = sReactivationsSQL;
                                    break;
                                case REPORT_REUSED_ACTIVATIONS:
                                    sSQL = sReusedKeysSQL;
                                    break;
                            }
                        }
                        sSQL = IntegrateSearchNSortInSQL(sSQL, sSearchCondition, expression, (pageIndex != GridViewReports.PageIndex));
                        sqlData = new SqlDataAdapter(sSQL, sqlConn);
                        lpwebfrontend.SQL4Export = sSQL;
                        break;
                }
                

                // On the first load the search-field list is filled here, after the column set
                // exists, so it offers the current report's visible columns. This runs before
                // Projectname's visibility is adjusted below.
                if (!IsPostBack)
                {
                    FillCombos();
                }

                // When one project is chosen, Search already filters on it and its name column is
                // hidden; for '%' the column is shown.
                if (ddlProjects.SelectedValue != "%")
                {
                    gvReport.DataFields.Get("Projectname").VisibleInGrid = false;
                } 
                else
                {
                    gvReport.DataFields.Get("Projectname").VisibleInGrid = true;
                }

                // Rows are only loaded when more than one column is defined. The column set is
                // stored for export before the query runs.
                if (gvReport.DataFields.Count > 1)
                {
                    lpwebfrontend.DataFields4Export = gvReport.DataFields;

                    dtReport = new DataTable("Report Activation");
                    // The whole result is loaded into the table; the GridView pages over it in
                    // memory, so iRecordCount counts all rows, not just one page.
                    sqlData.Fill(dtReport);

                    // Every report except the address list gets an image column from
                    // AddImageColumn. It receives the grid's page index as it stands before
                    // pageIndex is assigned further down, together with the page size.
                    switch (lpwebfrontend.iReport)
                    {
                        case REPORT_ACTIVATIONS:                        
                        case REPORT_LOCKED_LICENCES:
                        case REPORT_LICENCE_VERIFICATION_CHECKS:
                        case REPORT_MOVED_LICENCES:
                        case REPORT_SUCCESSFUL_ACTIVATIONS:
                        case REPORT_ERRONEOUS_REQUESTS:
                        case REPORT_SUCCESSFUL_REQUESTS:
                        case REPORT_REACTIVATIONS:
                        case REPORT_REUSED_ACTIVATIONS:
                        case REPORT_REQUESTS:
                        case REPORT_ERRONEOUS_ACTIVATIONS:
                            lpwebfrontend.AddImageColumn(dtReport, gvReport.Grid.PageIndex, gvReport.Grid.PageSize);
                            break;
                    }

                    // Total row count, used by DoSearch and FillLabels for the header.
                    iRecordCount = dtReport.Rows.Count;                    

                    gvReport.Grid.DataSource = dtReport;
                    // Columns are generated from the DataFields before binding; PageIndex is set
                    // just before DataBind so the requested page is rendered.
                    gvReport.GenerateColumns();

                    gvReport.Grid.PageIndex = pageIndex;
                    gvReport.Grid.DataBind();
                }

                // Row, header, footer and pager styles use the Report_ CSS classes on each fill.
                gvReport.Grid.EditRowStyle.CssClass = "Report_EditItem";
                gvReport.Grid.RowStyle.CssClass = "Report_Item";
                gvReport.Grid.AlternatingRowStyle.CssClass = "Report_AlternateItem";
                gvReport.Grid.HeaderStyle.CssClass = "Report_Header";
                gvReport.Grid.FooterStyle.CssClass = "Report_Footer";
                gvReport.Grid.PagerStyle.CssClass = "Report_Pager";
                
                // Empty when the report type matched no case above; stored together with the
                // current filter values.
                reportData.SQL4Report = sSQL;
                SetReportFilter();

                // Marks this request as filled, so any further call in the same request returns at
                // once.
                iReqCount += 1;
            }
        }

        /// <summary>
        /// This procedure fill labels with language texts
        /// </summary>
        private void FillLabels()
        {
            // All texts come from LanguageCollection in the session's language; a colon is
            // appended to each filter label.
            LPWebFrontend.LogDebug("Report.FillLabels called");

            
            lblStartDate.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME2) + ":";
            lblEndDate.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME3) + ":";

            lblSearchField.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SEARCHBYFIELD) + ":";
            lblSearchCreteria.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SEARCHCONDITION) + ":";
            lblSearchValue.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.VALUE) + ":";
            lblProjectname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECT) + ":";
            lblCustomername.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMERNAME) + ":";
            lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ENTRYKEY) + ":";
            // reportData must already hold the report name, which is why Page_Load calls this only
            // after its openreport switch.
            lblReportHeader.Text = reportData.ReportName;
            lblSearchCreteriaHead.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SEARCHCRITHEAD);
            lbSearch.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.SEARCH);

            hlGenExport.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.EXPORT);

            // Same header text as DoSearch writes; on the first load both set it.
            if (lpwebfrontend.iReport != REPORT_NO)
            {
                lblGridHeader.Text = reportData.ReportName + " (" + iRecordCount + ")";
            }
        }

        /// <summary>
        /// This procedure fill the combo with values
        /// </summary>
        private void FillCombos()
        {
            // Rebuilds the dropdowns from scratch. The search-field list starts with an empty
            // entry, which Search treats as no column filter, then adds each visible column with
            // its field name as value and caption as text. When gvReport is not built yet, e.g.
            // with no report open, only the empty entry is added.
            LPWebFrontend.LogDebug("Report.FillCombos called");

            ddlSearchField.Items.Clear();
            ListItem listitem = new ListItem();
            listitem.Value = "";
            listitem.Text = "";
            ddlSearchField.Items.Add(listitem);

            for (int i = 0; gvReport != null && i < gvReport.DataFields.Count; i++)
            {

                if (gvReport.DataFields.Get(i) != null && gvReport.DataFields.Get(i).VisibleInGrid)
                {
                    listitem = new ListItem();
                    listitem.Value = gvReport.DataFields.Get(i).Field;
                    listitem.Text = gvReport.DataFields.Get(i).Caption;

                    ddlSearchField.Items.Add(listitem);
                }
            }

            // Search turns these into SQL: for yes/no and integer columns 'like' and 'not like'
            // become = and !=, for text columns they become wildcard matches, and < and > are
            // passed through.
            ddlSearchCondition.Items.Clear();
            ddlSearchCondition.Items.Add("like");
            ddlSearchCondition.Items.Add("not like");
            ddlSearchCondition.Items.Add("=");
            ddlSearchCondition.Items.Add("<>");
            ddlSearchCondition.Items.Add("<");
            ddlSearchCondition.Items.Add(">");

            lpwebfrontend.FillProjectCombo(ddlProjects, false, true, false);

            // If the session's last project is not in the refilled list, setting SelectedValue
            // throws ArgumentOutOfRangeException; it is ignored and the list keeps its default
            // selection.
            try
            {
                ddlProjects.SelectedValue = lpwebfrontend.sProject;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This procedure search and creates a new Sql query
        /// </summary>
        private void Search()
        {
            // Only reads the filter controls and rebuilds sSearchCondition and sStatus; nothing is
            // queried here. A date error at the start leaves text in lblError and skips every
            // condition. Errors in the column filter are reported the same way, but the project,
            // customer and entry key filters are still added after them.
            string sTable;

            string sTextBoxStartDate = TextBoxStartDate.Text.Trim();
            string sTextBoxEndDate = TextBoxEndDate.Text.Trim();

            // Both stay at DateTime's default value when a date box is empty or cannot be parsed.
            DateTime curTime = new DateTime();
            DateTime curTime2 = new DateTime();
            sSearchCondition = "";

            sStatus = sOrgStatus;

            // sTable only serves further down to pick the alias for the project, customer and
            // entry key filters; it is empty when no report is open.
            switch (lpwebfrontend.iReport)
            {
                case REPORT_ADRESS_LIST:
                    sTable = "tblCustomerInfo";
                    break;
                
                case REPORT_ACTIVATIONS:
                case REPORT_ERRONEOUS_ACTIVATIONS:
                case REPORT_LOCKED_LICENCES:
                case REPORT_LICENCE_VERIFICATION_CHECKS:
                case REPORT_MOVED_LICENCES:
                case REPORT_SUCCESSFUL_ACTIVATIONS:
                case REPORT_REQUESTS:
                case REPORT_ERRONEOUS_REQUESTS:
                case REPORT_SUCCESSFUL_REQUESTS:
                case REPORT_REACTIVATIONS:
                case REPORT_REUSED_ACTIVATIONS:
                    sTable = "tblWASActivation, tblWASRequest, tblHistory";                  
                    break;
                
                default:
                    sTable = "";
                    break;
            }

            if (sTextBoxStartDate != "")
            {
                try
                {
                    curTime = lpwebfrontend.GetDateFromFormated(sTextBoxStartDate);
                }
                catch (Exception ex)
                {
                    LPWebFrontend.LogError("Error converting " + sTextBoxStartDate + " to date: ", ex);
               
                    // A failed start date is logged and reported; curTime keeps its default value.
                    lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEDATE) + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME2), LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEDATE));

                    lblError.Visible = true;
                }
            }

            if (sTextBoxEndDate != "")
            {
                try
                {
                    curTime2 = lpwebfrontend.GetDateFromFormated(sTextBoxEndDate);

                    // Only compared when the end date parses; with an empty or unparsable start
                    // date curTime is the default value, so this check cannot fire.
                    if (curTime > curTime2)
                    {                        
                        lblError.Text = "'" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME2) + "' " + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MUSTBEEARLIER) + " '" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME3) + "'";
                        lblError.Visible = true; 
                    }
                }
                catch (Exception ex)
                {
                    LPWebFrontend.LogError("Error converting " + sTextBoxEndDate + " to date: ", ex);

                    lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEDATE) + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME3), LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEDATE)); 
                    lblError.Visible = true;
                }
            }

            // Page_Load clears lblError on every request, so text here can only come from the date
            // checks above.
            if (lblError.Text == "")
            {
                if (sTextBoxStartDate != "")
                {
                    // sStatus is the original status text plus the start and, below, the end date
                    // texts as typed.
                    sStatus = sOrgStatus + " " + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME2) + " " + sTextBoxStartDate;
                }
    
                if (sTextBoxEndDate != "")
                {
                    if (sTextBoxStartDate != "")
                    {
                        sStatus = sStatus + " " + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME3) + " " + sTextBoxEndDate;
                    }
                    else
                    {
                        sStatus = sOrgStatus + " " + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.LOCALTIME3) + " " + sTextBoxEndDate;
                    }
                }

                if (sTextBoxStartDate != "")
                {
                    // Each condition first calls prepareSearchCondition, which adds the WHERE or
                    // AND that has to come before it.
                    prepareSearchCondition();

                    sSearchCondition = sSearchCondition + "R.RequestTime >= " + lpwebfrontend.GetSQLDate(curTime);
                }

                if (sTextBoxEndDate != "")
                {
                    prepareSearchCondition();

                    // The end bound is the typed end date plus one day, so requests during the
                    // whole typed end day are included.
                    sSearchCondition = sSearchCondition + "R.RequestTime <= " + lpwebfrontend.GetSQLDate(curTime2.AddDays(1));
                }


                // The selected value is a DataField field name from FillCombos; an empty value
                // means no column filter.
                string sSearchField = ddlSearchField.SelectedValue.Trim();

                LPWebFrontend.LogDebug("Report.Search for Field " + sSearchField);

                if (sSearchField != "")
                {
                    string sTextBoxSearchValue = TextBoxSearchValue.Text;
                    string ddlSearchValue = ddlSearchCondition.SelectedValue;

                    string sSearch;

                    // Names with a table prefix lose it (17, 14, 11 or 16 characters) and get that
                    // table's alias, e.g. tblHistory_Result becomes Result and then H.Result. If
                    // an underscore remains, only the part after the first one becomes the column,
                    // while the stripped name, not the column, decides the type branch below.
                    if (sSearchField.StartsWith("tblWASActivation_"))
                    {
                        sSearchField = sSearchField.Substring(17);

                        if (sSearchField.IndexOf('_') != -1)
                        {
                            sSearch = "A." + sSearchField.Split('_')[1];
                        }
                        else
                        {
                            sSearch = "A." + sSearchField;
                        }
                    }
                    else if (sSearchField.StartsWith("tblWASRequest_"))
                    {
                        sSearchField = sSearchField.Substring(14);

                        if (sSearchField.IndexOf('_') != -1)
                        {
                            sSearch = "R." + sSearchField.Split('_')[1];
                        }
                        else
                        {
                            sSearch = "R." + sSearchField;
                        }
                    }
                    else if (sSearchField.StartsWith("tblHistory_"))
                    {
                        sSearchField = sSearchField.Substring(11);

                        if (sSearchField.IndexOf('_') != -1)
                        {
                            sSearch = "H." + sSearchField.Split('_')[1];
                        }
                        else
                        {
                            sSearch = "H." + sSearchField;
                        }
                    }
                    else if (sSearchField.StartsWith("tblCustomerInfo_"))
                    {
                        sSearchField = sSearchField.Substring(16);

                        if (sSearchField.IndexOf('_') != -1)
                        {
                            sSearch = "C." + sSearchField.Split('_')[1];
                        }
                        else
                        {
                            sSearch = "C." + sSearchField;
                        }
                    }
                    else if (lpwebfrontend.iReport == REPORT_ADRESS_LIST)
                    {
                        sSearch = "C." + sSearchField;
                    }
                    else if (sSearchField.ToLower() == "keytype" || sSearchField.ToLower() == "islocked" || sSearchField.ToLower() == "tries" || sSearchField.ToLower() == "maxtries" || sSearchField.ToLower() == "checklicencedays" || sSearchField.ToLower() == "externalgroup" || sSearchField.ToLower() == "externalid" || sSearchField.ToLower() == "entrykey")
                    {
                        sSearch = "A." + sSearchField;
                    }
                    else
                    {
                        sSearch = "R." + sSearchField;
                    }

                    // SWITCH WithValue/WithoutValue
                    if ((sSearchField == "IsLocked") || (sSearchField == "Newsletter1") || (sSearchField == "Newsletter2") || (sSearchField == "Newsletter3") || (sSearchField == "Newsletter4"))
                    {
                        // Yes/no columns. An empty value tests for empty or null, or with <> and
                        // not like for a non-empty or non-null value; otherwise the value must be
                        // accepted by SWUtil.isStrYes or SWUtil.isStrNo and becomes 1 or 0.
                        if (sTextBoxSearchValue == "")
                        {
                            if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                            {
                                prepareSearchCondition();
                                
                                sSearchCondition = sSearchCondition + "(" + sSearch + "!='' OR " + sSearch + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition();
                                
                                sSearchCondition = sSearchCondition + "(" + sSearch + " " + ddlSearchValue + " '' OR " + sSearch + " is null)";
                            }
                        }
                        else
                        {
                            if (SWUtil.isStrYes(sTextBoxSearchValue))
                            {
                                sTextBoxSearchValue = "1";
                            }
                            else if (SWUtil.isStrNo(sTextBoxSearchValue))
                            {
                                sTextBoxSearchValue = "0";
                            }
                            else
                            {
                                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ISLOCKED), LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEBOOLED));
                                lblError.Visible = true;
                                // An unrecognised value is reported and replaced by NULL, so the
                                // condition built below still has a right-hand side.
                                sTextBoxSearchValue = "NULL";
                            }

                            // 'like' and 'not like' become = and != for these 0/1 values; < and >
                            // are used as chosen.
                            if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + "=" + sTextBoxSearchValue;
                            }
                            else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + "!=" + sTextBoxSearchValue;
                            }
                            else
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + ddlSearchValue + sTextBoxSearchValue;
                            }
                        }
                    }
                    else if (sSearchField == "Keytype" || sSearchField == "Requesttype" || sSearchField == "Result")
                    {
                        // Keytype, Requesttype and Result accept one integer or a comma-separated
                        // list. The typed value first goes through GetSearchValueForUpdatedField;
                        // any exception in this branch, such as a part that is not an integer or
                        // an unknown field name, is reported as an integer type error.
                        int lngTextBoxSearchValue;
                        try
                        {
                            if (sTextBoxSearchValue == "")
                            {
                                if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + "!='' OR " + sSearch + " is not null)";
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + " " + ddlSearchValue + " '' OR " + sSearch + " is null)";
                                }
                            }
                            else
                            {
                                sTextBoxSearchValue = lpwebfrontend.GetSearchValueForUpdatedField(sSearchField, sTextBoxSearchValue);

                                string sNamedFieldConditions = "";
                                string sSearchFieldConditions = "";

                                // List form: each part is either a plain integer compared with the
                                // chosen column, or name=value compared with that named column.
                                // Both kinds are collected separately; inside each group parts are
                                // joined by AND for <> and not like and by OR otherwise. E.g. with
                                // '=' on R.Result, the list 0,2 gives (R.Result=0 OR R.Result=2).
                                if (sTextBoxSearchValue.IndexOf(',') != -1)
                                {
                                    for (int j = 0; j < sTextBoxSearchValue.Split(',').Length; j++)
                                    {
                                        string sFieldPrefix = "";
                                       
                                        if (sTextBoxSearchValue.Split(',')[j].IndexOf("=") != -1)
                                        {

                                            // The prefix of a named field comes from
                                            // GetFieldPrefix, given the current report's base
                                            // query and the field name, and is put directly in
                                            // front of the name.
                                            switch (lpwebfrontend.iReport)
                                            {
                                                case REPORT_ACTIVATIONS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sActivationsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_ADRESS_LIST:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sAddressListSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_ERRONEOUS_ACTIVATIONS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sErroneousActivationsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_ERRONEOUS_REQUESTS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sErroneousRequestsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_LICENCE_VERIFICATION_CHECKS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sLicenceVerificationChecksSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_LOCKED_LICENCES:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sLockedLicencesSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_MOVED_LICENCES:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sMovedLicencesSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_REACTIVATIONS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sReactivationsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_REQUESTS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sRequestsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_REUSED_ACTIVATIONS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sReusedKeysSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_SUCCESSFUL_ACTIVATIONS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sSuccessfulActivationsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                                case REPORT_SUCCESSFUL_REQUESTS:
                                                    sFieldPrefix = lpwebfrontend.GetFieldPrefix(sSuccessfulRequestsSQL, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                                    break;
                                            }

                                            // only the columns of these fields may stand before the '='
                                            if (Array.IndexOf(new string[] { "keytype", "requesttype", "result" }, sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim().ToLower()) == -1)
                                            {
                                                throw new FormatException("Unknown field " + sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim());
                                            }

                                            // E.g. the part 'Keytype = 2' becomes the prefix
                                            // followed by Keytype, compared with 2; surrounding
                                            // spaces are trimmed on both sides of '='.
                                            sFieldPrefix = sFieldPrefix + sTextBoxSearchValue.Split(',')[j].Split('=')[0].Trim();

                                            // The text after '=' must be an integer; otherwise
                                            // Convert.ToInt32 throws FormatException, which ends
                                            // this whole column condition in the catch below.
                                            lngTextBoxSearchValue = System.Convert.ToInt32(sTextBoxSearchValue.Split(',')[j].Split('=')[1].Trim());

                                            if (sNamedFieldConditions != "")
                                            {
                                                if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                                {
                                                    sNamedFieldConditions += " AND ";
                                                }
                                                else
                                                {
                                                    sNamedFieldConditions += " OR ";
                                                }
                                            }

                                            if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                                            {
                                                // The prepareSearchCondition calls in this loop only
                                                // touch sSearchCondition, which ends in WHERE or AND
                                                // after the first call, so repeating them adds
                                                // nothing.
                                                prepareSearchCondition();
                                                sNamedFieldConditions = sNamedFieldConditions + sFieldPrefix + "=" + lngTextBoxSearchValue;
                                            }
                                            else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                            {
                                                prepareSearchCondition();
                                                sNamedFieldConditions = sNamedFieldConditions + sFieldPrefix + "!=" + lngTextBoxSearchValue;
                                            }
                                            else
                                            {
                                                // < and > are used as chosen; the
                                                // prepareSearchCondition call after the loop
                                                // supplies the connector.
                                                sNamedFieldConditions = sNamedFieldConditions + sFieldPrefix + ddlSearchValue + lngTextBoxSearchValue;
                                            }
                                        }
                                        else
                                        {
                                            sFieldPrefix = sSearch;                                            

                                            // A plain part is compared with the column chosen in
                                            // the field list; an empty part, as in 1,,2, makes
                                            // Convert.ToInt32 throw FormatException.
                                            lngTextBoxSearchValue = System.Convert.ToInt32(sTextBoxSearchValue.Split(',')[j]);

                                            if (sSearchFieldConditions != "")
                                            {
                                                if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                                {
                                                    sSearchFieldConditions += " AND ";
                                                }
                                                else
                                                {
                                                    sSearchFieldConditions += " OR ";
                                                }
                                            }

                                            if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                                            {
                                                prepareSearchCondition();
                                                sSearchFieldConditions = sSearchFieldConditions + sFieldPrefix + "=" + lngTextBoxSearchValue;
                                            }
                                            else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                            {
                                                prepareSearchCondition();
                                                sSearchFieldConditions = sSearchFieldConditions + sFieldPrefix + "!=" + lngTextBoxSearchValue;
                                            }
                                            else
                                            {
                                                sSearchFieldConditions = sSearchFieldConditions + sFieldPrefix + ddlSearchValue + lngTextBoxSearchValue;
                                            }
                                        }

                                    }

                                    // With both groups present they are combined as (plain) OR
                                    // (named), e.g. 1,Keytype=2 with '=' gives (R.Result=1) OR
                                    // (prefixKeytype=2); with only named parts, those stand alone.
                                    if ((sSearchFieldConditions != "") && (sNamedFieldConditions != ""))
                                    {
                                        sSearchFieldConditions = "(" + sSearchFieldConditions + ") OR (" + sNamedFieldConditions + ")";
                                    }
                                    else if (sSearchFieldConditions == "")
                                    {
                                        sSearchFieldConditions = sNamedFieldConditions;
                                    }

                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearchFieldConditions + ")";
                                }
                                else
                                {
                                    // Single value: it must be an integer, and the operators map
                                    // as for yes/no columns.
                                    lngTextBoxSearchValue = System.Convert.ToInt32(sTextBoxSearchValue);

                                    if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                                    {
                                        prepareSearchCondition();
                                        sSearchCondition = sSearchCondition + sSearch + "=" + lngTextBoxSearchValue;
                                    }
                                    else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                    {
                                        prepareSearchCondition();
                                        sSearchCondition = sSearchCondition + sSearch + "!=" + lngTextBoxSearchValue;
                                    }
                                    else
                                    {
                                        prepareSearchCondition();
                                        sSearchCondition = sSearchCondition + sSearch + ddlSearchValue + lngTextBoxSearchValue;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is reported and Search goes on with the project, customer
                            // and entry key filters.
                            LPWebFrontend.LogError("Error while searching for field " + sSearchField + ": ", ex);
                            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.extended", sSearchField, LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEINT));
                            lblError.Visible = true;                            
                        }
                    }
                    else if (sSearchField == "Tries" || sSearchField == "MaxTries" || sSearchField == "Try" || sSearchField == "RunNo" || sSearchField == "FileVersion" || sSearchField == "CheckLicenceDays" || sSearchField == "Active")
                    {
                        // Plain integer columns take a single value only, with no list form and no
                        // named parts.
                        int lngTextBoxSearchValue;
                        try
                        {
                            if (sTextBoxSearchValue == "")
                            {
                                if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + "!='' OR " + sSearch + " is not null)";
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + " " + ddlSearchValue + " '' OR " + sSearch + " is null)";
                                }
                            }
                            else
                            {
                                // A value that is not an integer makes Convert.ToInt32 throw, and
                                // the catch reports a type error for the field.
                                lngTextBoxSearchValue = System.Convert.ToInt32(sTextBoxSearchValue);

                                if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + "=" + lngTextBoxSearchValue;
                                }
                                else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + "!=" + lngTextBoxSearchValue;
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + ddlSearchValue + lngTextBoxSearchValue;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LPWebFrontend.LogError("Error while searching for field " + sSearchField + ": ", ex);
                            if ((sSearchField == "Requesttype") || (sSearchField == "Result"))
                            {
                                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.extended", sSearchField, LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEINT));
                                lblError.Visible = true;
                            }
                            else
                            {
                                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", sSearchField, LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEINT));
                                lblError.Visible = true;                                
                            }                            
                        }
                    }
                    else if ((sSearchField == "ModuleID") || (sSearchField == "eMail") || (sSearchField == "Entrykey") ||
                             (sSearchField == "LicenceID") || (sSearchField == "TheKey") ||
                             (sSearchField == "Customername") || sSearchField == "ExternalGroup" || sSearchField == "ExternalID" ||
                             (sSearchField == "LPVersion") || (sSearchField == "OEMname") ||
                             (sSearchField == "Ticket") || (sSearchField == "Hostname") || (sSearchField == "IPAddress") ||
                             (sSearchField == "CompanyName") || (sSearchField == "FirstName") ||
                             (sSearchField == "LastName") || (sSearchField == "Salutation") ||
                             (sSearchField == "AcademicTitle") || (sSearchField == "JobTitle") ||
                             (sSearchField == "StreetAddress1") || (sSearchField == "StreetAddress2") || (sSearchField == "ZIP") ||
                             (sSearchField == "City") || (sSearchField == "State") || (sSearchField == "Country") ||
                             (sSearchField == "Phone1") || (sSearchField == "Phone2") || (sSearchField == "Language") ||
                             (sSearchField == "WebAddress") || (sSearchField == "Customer1") || (sSearchField == "Customer2") ||
                             (sSearchField == "EntryKey"))
                    {
                        // Text columns. LicenceID is typed in decimal but compared as upper-case
                        // hexadecimal text, e.g. 255 becomes FF; a value that is not a decimal
                        // integer is logged and kept as typed.
                        if (sSearchField == "LicenceID")
                        {
                            int lngTextBoxSearchValue;

                            try
                            {
                                lngTextBoxSearchValue = System.Convert.ToInt32(sTextBoxSearchValue, 10);
                                sTextBoxSearchValue = System.Convert.ToString(lngTextBoxSearchValue, 16).ToUpper();
                            }
                            catch (Exception ex)
                            {
                                LPWebFrontend.LogError("Error converting " + sTextBoxSearchValue + " to int32: ", ex);
                            }
                        }

                        // Empty value: <> and not like require a value that is both non-empty and
                        // non-null, the other operators match empty or null.
                        if (sTextBoxSearchValue == "")
                        {
                            if (((ddlSearchValue == "not like") || (ddlSearchValue == "<>")))
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + "(" + sSearch + "!='' AND " + sSearch + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + "(" + sSearch + " " + ddlSearchValue + " '' OR " + sSearch + " is null)";
                            }
                        }
                        else
                        {
                            // = and <> compare the quoted, escaped value exactly.
                            if (((ddlSearchValue == "=") || (ddlSearchValue == "<>")))
                            {

                                if (ddlSearchValue == "<>")
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + " != '" + EscapeSQLValue(sTextBoxSearchValue) + "'";
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + " = '" + EscapeSQLValue(sTextBoxSearchValue) + "'";
                                }
                            }
                            else if ((ddlSearchValue == "like") || (ddlSearchValue == "not like"))
                            {
                                // For like and not like, * works as a wildcard and the value is
                                // always wrapped in %, so it matches anywhere: AB*12 becomes
                                // %AB%12%, and %AB becomes %AB%.
                                sTextBoxSearchValue = sTextBoxSearchValue.Replace("*", "%");
                                if (!sTextBoxSearchValue.EndsWith("%"))
                                {
                                    sTextBoxSearchValue = sTextBoxSearchValue + "%";
                                }
                                if (!sTextBoxSearchValue.StartsWith("%"))
                                {
                                    sTextBoxSearchValue = "%" + sTextBoxSearchValue;
                                }
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + " " + ddlSearchValue + "('" + EscapeSQLValue(sTextBoxSearchValue) + "')";
                            }
                            else
                            {
                                // < and > are written with the operator as chosen and the value in
                                // quotes.
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + ddlSearchValue + "'" + EscapeSQLValue(sTextBoxSearchValue) + "'";
                            }
                        }
                    }
                    else if (sSearchField == "FileDate" || sSearchField == "RequestTime" || sSearchField == "NextCheckLicence")
                    {
                        // Date columns select whole days: = and like match strictly between the
                        // day's start and the next day's start, <> and not like match strictly
                        // before or after those two points, and < and > compare with the day's
                        // start only. An empty value matches empty or null, or for <> and not like
                        // a non-empty or non-null value; any parse failure is reported as a date
                        // error.
                        try
                        {
                            if (sTextBoxSearchValue == "")
                            {
                                if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + "!='' OR " + sSearch + " is not null)";
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + "='' OR " + sSearch + " is null)";
                                }
                            }
                            else
                            {

                                curTime = lpwebfrontend.GetDateFromFormated(sTextBoxSearchValue);

                                DateTime curTime3 = curTime.AddDays(1);

                                if ((ddlSearchValue == "=") || (ddlSearchValue == "like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + ">" + lpwebfrontend.GetSQLDate(curTime) + " AND " + sSearch + "<" + lpwebfrontend.GetSQLDate(curTime3);
                                }
                                else if ((ddlSearchValue == "<>") || (ddlSearchValue == "not like"))
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + "(" + sSearch + "<" + lpwebfrontend.GetSQLDate(curTime) + " OR " + sSearch + ">" + lpwebfrontend.GetSQLDate(curTime3) + ")";
                                }
                                else
                                {
                                    prepareSearchCondition();
                                    sSearchCondition = sSearchCondition + sSearch + ddlSearchValue + lpwebfrontend.GetSQLDate(curTime);
                                }
                            }
                        }
                        catch
                        {
                            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", sSearchField, LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.WRONGTYPEDATE));
                            lblError.Visible = true;
                        }
                    }
                    else if (sSearchField == "Projectname")
                    {

                        // An empty value is handled as for text columns.
                        if (sTextBoxSearchValue == "")
                        {
                            if (((ddlSearchValue == "not like") || (ddlSearchValue == "<>")))
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + "(" + sSearch + "!='' AND " + sSearch + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + "(" + sSearch + " " + ddlSearchValue + " '' OR " + sSearch + " is null)";
                            }
                        }
                        else
                        {

                            // findProjects receives the typed value and operator; each project it
                            // returns adds an alternative col = 'ProjectID', all joined by OR.
                            // When it returns none or throws, the typed value is compared directly
                            // with the chosen operator.
                            WebProjects arrprojects = null;
                            try
                            {
                                arrprojects = lpwebfrontend.findProjects(sTextBoxSearchValue, ddlSearchValue);
                            }
                            catch (Exception ex)
                            {
                                LPWebFrontend.LogError("Error while searching for field " + sSearchField + ": ", ex);
                            }

                            if (arrprojects != null && arrprojects.Count > 0)
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + "(";
                                for (int i = 0; i < arrprojects.Count; i++)
                                {
                                    if (i > 0)
                                        sSearchCondition = sSearchCondition + " OR ";

                                    sSearchCondition = sSearchCondition + sSearch + " = '" + arrprojects[i].ProjectID + "'";
                                }

                                sSearchCondition = sSearchCondition + ")";
                            }
                            else
                            {
                                prepareSearchCondition();
                                sSearchCondition = sSearchCondition + sSearch + " " + ddlSearchValue + " '" + EscapeSQLValue(sTextBoxSearchValue) + "'";
                            }
                        }
                    }
                }

                // Project dropdown filter, skipped for an empty value and for '%'. The alias comes
                // from sTable: activation and request reports use A, the address list C, anything
                // else R. It compares with like against the stored name, without adding %.
                string sSearchProject = ddlProjects.SelectedValue.Trim();

                if (sSearchProject != "" && sSearchProject != "%")
                {
                    LPWebFrontend.LogDebug("Report.Search for Project");

                    if (sTable.ToLower().IndexOf("tblwasactivation") != -1)
                    {
                        prepareSearchCondition();
                        sSearchCondition = sSearchCondition + "A.Projectname like '" + EscapeSQLValue(sSearchProject) + "'";
                    } else
                        if (sTable.ToLower().IndexOf("tblcustomerinfo") != -1)
                        {
                            prepareSearchCondition();
                            sSearchCondition = sSearchCondition + "C.Projectname like '" + EscapeSQLValue(sSearchProject) + "'";
                        }
                        else
                        {
                            prepareSearchCondition();
                            sSearchCondition = sSearchCondition + "R.Projectname like '" + EscapeSQLValue(sSearchProject) + "'";
                        } 
                }

                // Customer name is matched anywhere inside R.Customername, and only for reports
                // whose table list contains tblWASRequest; the address list ignores it and hides
                // its box.
                string sSearchCustomer = tbCustomername.Text.Trim();

                if (sSearchCustomer != "")
                {
                    LPWebFrontend.LogDebug("Report.Search for Customername");

                    if (sTable.ToLower().IndexOf("tblwasrequest") != -1)
                    {
                        prepareSearchCondition();
                        sSearchCondition = sSearchCondition + "R.Customername like '%" + EscapeSQLValue(sSearchCustomer) + "%'";
                    }                    
                }

                // Entry key is matched anywhere inside the value: activation and request reports
                // search A.Entrykey, the address list C.EntryKey, anything else R.TheKey.
                string sSearchEntrykey = tbEntrykey.Text.Trim();

                if (sSearchEntrykey != "")
                {
                    LPWebFrontend.LogDebug("Report.Search for Entrykey");

                    if (sTable.ToLower().IndexOf("tblwasactivation") != -1)
                    {
                        prepareSearchCondition();
                        sSearchCondition = sSearchCondition + "A.Entrykey like '%" + EscapeSQLValue(sSearchEntrykey) + "%'";
                    } 
                    else 
                        if (sTable.ToLower().IndexOf("tblcustomerinfo") != -1)
                        {
                            prepareSearchCondition();
                            sSearchCondition = sSearchCondition + "C.EntryKey like '%" + EscapeSQLValue(sSearchEntrykey) + "%'";
                        }
                        else
                        {
                            prepareSearchCondition();
                            sSearchCondition = sSearchCondition + "R.TheKey like '%" + EscapeSQLValue(sSearchEntrykey) + "%'";
                        }
                }
            }
        }

        /// <summary>
        /// Appends the connector that must come before the next condition. For the first one it
        /// picks WHERE for the address list and plain requests, whose base queries have no WHERE,
        /// and AND for the other reports, which already filter; REPORT_NO and unknown codes get
        /// WHERE. Then ' AND ' is added unless the text already ends in 'AND ' or 'WHERE ', so
        /// repeated calls add nothing. E.g. ' WHERE R.RequestTime &gt;= x' becomes ' WHERE
        /// R.RequestTime &gt;= x AND '.
        /// </summary>
        private void prepareSearchCondition()
        {
            LPWebFrontend.LogDebug("Report.prepareSearchCondition called");

            switch (sSearchCondition)
            {
                case "":
                    switch (lpwebfrontend.iReport)
                    {
                        case REPORT_ADRESS_LIST:
                        case REPORT_REQUESTS:
                            sSearchCondition = sSearchCondition + " WHERE ";
                            break;
                        
                        case REPORT_ACTIVATIONS:                        
                        case REPORT_ERRONEOUS_ACTIVATIONS:
                        case REPORT_LOCKED_LICENCES:
                        case REPORT_LICENCE_VERIFICATION_CHECKS:
                        case REPORT_MOVED_LICENCES:
                        case REPORT_SUCCESSFUL_ACTIVATIONS:
                        case REPORT_ERRONEOUS_REQUESTS:
                        case REPORT_SUCCESSFUL_REQUESTS:
                        case REPORT_REACTIVATIONS:
                        case REPORT_REUSED_ACTIVATIONS:
                            sSearchCondition = sSearchCondition + " AND ";
                            break;
                        
                        default:
                            sSearchCondition = sSearchCondition + " WHERE ";
                            break;
                    }
                    break;
            }

            // The string is at least five characters long here; for ' AND ' (five characters) the
            // first test is already false, so the six-character test is never evaluated on it.
            if (sSearchCondition.Substring(sSearchCondition.Length - 4, 4) != "AND " && sSearchCondition.Substring(sSearchCondition.Length - 6, 6) != "WHERE ")
            {
                sSearchCondition = sSearchCondition + " AND ";
            } 
        }

        /// <summary>
        /// This procedure handles Page Load event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="e">event careful arguments</param>
        /// <remarks>
        /// Checks if the user timed out and kicks from the server if necessary. 
        /// </remarks>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Registers this page and LPWASAjaxHandler with the Ajax library, so their Ajax
            // methods such as GetCalendarDate can be called from the browser.
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASReport));
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));

            // Everything below reads this object; if it or the Username entry is missing, the
            // login check throws and the user is sent to the login page.
            lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];

            bool bAllowReports = true;            

            // Server.Transfer ends the request by throwing ThreadAbortException, which is rethrown
            // so it is not taken as a login failure; any other exception, such as a missing
            // Username entry, also leads to the login page with the timeout flag.
            try
            {
                if (Session["Username"].ToString() == "")
                {
                    Server.Transfer("Login.aspx?timeout=true");
                } 
                else
                    if (!lpwebfrontend.userloggedin.CanReports)
                    {
                        bAllowReports = false;
                    }
            } catch (ThreadAbortException)
            {
                throw;
            } catch (Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }

            LPWebFrontend.LogPaging("LPWASReport.aspx");

            // Users without the report permission are transferred to the tools page instead.
            if (bAllowReports)
            {
                      
                // Runs on every request, postbacks included, because the SQL strings are page
                // fields that start empty each time; both calls need lpwebfrontend, which is set
                // above.
                InitAttributes();
                InitAjaxCalendar();

                // Clearing the error label here is what lets Search treat any text in it as an
                // error of the current request.
                lblError.Visible = false;
                lblError.Text = "";

                tabs.Initialize(LPWASTabulators.Scope_Report);
                sidebar.Initialize(lpwebfrontend.ReportsMenu);

                if (!IsPostBack)
                {
                    // First view of the page: a report data object with a new ID is created,
                    // written to the hidden field and added to the session's report collection, so
                    // later postbacks of this page can find it again.
                    if (iReqCount == 0) {
                        reportData = new LPWASReportData(NewReportID());
                    }

                    hfReportId.Value = reportData.ID;
                    lpwebfrontend.ReportCollection.add(reportData);

                    lblGridHeader.Text = "";
                    sSearchCondition = "";

                    // The openreport query parameter selects the report; each case sets the
                    // localised name and the report code, then runs the first search. A missing or
                    // unknown value opens no report and only fills the dropdowns.
                    switch (Request.Params["openreport"])
                    {
                        case "activation":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_ACTIVATION);
                            lpwebfrontend.iReport = REPORT_ACTIVATIONS;                            
                            DoSearch();
                            break;
                        case "requests":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_REQUESTS);
                            lpwebfrontend.iReport = REPORT_REQUESTS;                            
                            DoSearch();
                            break;
                        case "addresslist":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ADDRESSLIST);
                            lpwebfrontend.iReport = REPORT_ADRESS_LIST;

                            // The address list has no request time or customer name filter, so
                            // those boxes and labels are hidden.
                            TextBoxStartDate.Visible = false;
                            TextBoxEndDate.Visible = false;
                            lblStartDate.Visible = false;
                            lblEndDate.Visible = false;
                            lblCustomername.Visible = false;
                            tbCustomername.Visible = false;

                            DoSearch();
                            break;
                        case "erractivations":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ERR_ACTIVATIONS);
                            lpwebfrontend.iReport = REPORT_ERRONEOUS_ACTIVATIONS;                            
                            DoSearch();
                            break;
                        case "errrequests":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_ERRONEOUS_REQUESTS);
                            lpwebfrontend.iReport = REPORT_ERRONEOUS_REQUESTS;                            
                            DoSearch();
                            break;
                        case "lockedlicences":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LOCKED_LIC);
                            lpwebfrontend.iReport = REPORT_LOCKED_LICENCES;                            
                            DoSearch();
                            break;
                        case "licverchecks":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_LICENCE_VERIFICATION_CHECKS);
                            lpwebfrontend.iReport = REPORT_LICENCE_VERIFICATION_CHECKS;                            
                            DoSearch();
                            break;
                        case "movedlics":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_MOVED_LIC);
                            lpwebfrontend.iReport = REPORT_MOVED_LICENCES;                            
                            DoSearch();
                            break;                       
                        case "succactivations":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_SUCC_ACTIVATIONS);
                            lpwebfrontend.iReport = REPORT_SUCCESSFUL_ACTIVATIONS;                            
                            DoSearch();
                            break;
                        case "succrequests":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_SUCCESSFUL_REQUESTS);
                            lpwebfrontend.iReport = REPORT_SUCCESSFUL_REQUESTS;                            
                            DoSearch();
                            break;
                        case "reactivations":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_REACTIVATIONS);
                            lpwebfrontend.iReport = REPORT_REACTIVATIONS;                            
                            DoSearch();
                            break;
                        case "reusedactivations":
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.MENU_REUSED_KEYS);
                            lpwebfrontend.iReport = REPORT_REUSED_ACTIVATIONS;
                            DoSearch();
                            break;
                        default:
                            reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.REPORTS);
                            lpwebfrontend.iReport = REPORT_NO;
                            FillCombos();
                            break;
                    }

                    // Runs last so the report name and record count set above are shown.
                    FillLabels();
                } 
                else
                {
                    // On postbacks the report data is looked up by the hidden field's ID; the
                    // report type is still on the session object from the first load.
                    reportData = lpwebfrontend.ReportCollection[hfReportId.Value];
                }
            } 
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }

        /// <summary>
        /// This procedure handles PageIndexChanging event of grid control GridViewReports
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        protected void GridViewReports_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            // The filter is rebuilt from the posted controls before the new page is loaded; the
            // sort expression passed here is empty.
            Search();
            FillGrid(e.NewPageIndex, "");                   
        }
        
        /// <summary>
        /// This procedure handles Search event of button ButtonSearch
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        protected void ButtonSearch_Click(object sender, System.EventArgs e)
        {
            // Both search handlers clean the three free-text boxes through ValidateString and
            // write the result back, so Search and SetReportFilter read the cleaned text.
            LPWebFrontend.LogAction("Report.Search called");

            tbCustomername.Text = LPWebFrontend.ValidateString(tbCustomername.Text);
            tbEntrykey.Text = LPWebFrontend.ValidateString(tbEntrykey.Text);
            TextBoxSearchValue.Text = LPWebFrontend.ValidateString(TextBoxSearchValue.Text);

            DoSearch();
        }

        protected void lbSearch_Click(object sender, System.EventArgs e)
        {
            // Same steps as ButtonSearch_Click.
            LPWebFrontend.LogAction("Report.Search called");

            tbCustomername.Text = LPWebFrontend.ValidateString(tbCustomername.Text);
            tbEntrykey.Text = LPWebFrontend.ValidateString(tbEntrykey.Text);
            TextBoxSearchValue.Text = LPWebFrontend.ValidateString(TextBoxSearchValue.Text);

            DoSearch();
        }

        /// <summary>
        /// This procedure handles Logout event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        protected void lbLogout_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("Report.Logout called");

            // The session is ended before the transfer, so the login page starts without the old
            // login state.
            Session.Abandon();
            Server.Transfer("Login.aspx");
        }

        /// <summary>
        /// This procedure handles event Sorting
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        protected void GridViewReports_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
        {
            // Sorting always returns to the first page with the clicked column's sort expression.
            Search();            
            FillGrid(0, e.SortExpression);
        }

        /// <summary>
        /// This procedure save the report filter
        /// </summary>
        private void SetReportFilter()
        {
            LPWebFrontend.LogDebug("Report.SetReportFilter called");

            // Records the filter as shown on the page: the project's display text rather than its
            // value, and the field, condition and box texts as posted. Called at the end of each
            // grid fill, after Search has used the same controls.
            reportData.RepFilterProject = ddlProjects.SelectedItem.Text;
            reportData.RepFilterEntryKey = tbEntrykey.Text;
            reportData.RepFilterFrom = TextBoxStartDate.Text;
            reportData.RepFilterTo = TextBoxEndDate.Text;
            reportData.RepFilterField = ddlSearchField.SelectedValue;
            reportData.RepFilterCondition = ddlSearchCondition.SelectedValue;
            reportData.RepFilterValue = TextBoxSearchValue.Text;
            reportData.RepFilterCustomername = tbCustomername.Text;
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            // InitializeComponent attaches Page_Load to the Load event before base.OnInit runs.
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

    }
}
