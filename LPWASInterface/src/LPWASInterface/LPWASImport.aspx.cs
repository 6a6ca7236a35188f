/*
 * Imports activation rows from an uploaded semicolon-separated CSV file into tblWASActivation.
 * Page_Load checks the session login and the tools permission, and fills the labels and drop-downs
 * on the first load. The start button calls Import, which saves the upload as import.csv in the
 * configured export folder and turns the header row into a SQL column list. For each data row it
 * builds a parameterized duplicate lookup on EntryKey and an INSERT, and collects the row's
 * validation messages. Rows that pass and are not already stored are inserted one at a time.
 * Rejected rows are written to errors.csv, which the page links to beside a count summary.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using LpWeb;

namespace LPWASInterface {
    
    
    /// <summary>
    /// Implements IRequiresSessionState so that Session is available to the page. The page reads
    /// Username and the LPWebFrontend object from it on every request.
    /// </summary>
    public class LPWASImport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected LPWASHeader header;
        
        protected LPWASTabulators tabs;
        
        protected LPWASSidebar sidebar;
        
        protected System.Web.UI.WebControls.Image imgTool;
        
        protected System.Web.UI.WebControls.Label lblToolHeader;
        
        protected System.Web.UI.WebControls.Label lblError;
        
        protected System.Web.UI.WebControls.Label lblInformation;
        
        protected System.Web.UI.WebControls.Label lblHeader;
        
        protected System.Web.UI.WebControls.Label lblReqInfo;
        
        protected System.Web.UI.WebControls.Label LabelProject;
        
        protected System.Web.UI.WebControls.DropDownList ddlProjects;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorProject;
        
        protected System.Web.UI.WebControls.Label LabelImporttype;
        
        protected System.Web.UI.WebControls.DropDownList ddlImporttype;
        
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorImportType;
        
        protected System.Web.UI.HtmlControls.HtmlInputFile uploadCSV;
        
        protected System.Web.UI.WebControls.Label lblSelect;
        
        protected System.Web.UI.WebControls.Button ButtonStartImport;
        
        protected System.Web.UI.WebControls.Button btnCancel;
        
        protected System.Web.UI.WebControls.Label lblSummaryHead;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow TRSumHead;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow TRSumLine;
        
        protected System.Web.UI.WebControls.Label lblSummary;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow TRSumDetail;
        
        protected System.Web.UI.WebControls.HyperLink hlErrors;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow TRSumErrors;
        
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;
        
        /// <summary>
        /// Set from Session at the start of every Page_Load, before any click handler runs. Import
        /// and the fill methods take the UI language, project data and user rights from it, so they
        /// depend on Page_Load having run first.
        /// </summary>
        private LPWebFrontend lpwebfrontend;

        /// <summary>
        /// Typed view of the request's profile object.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed view of the running application instance.
        /// </summary>
        protected GlobalClass ApplicationInstance {
            get {
                return ((GlobalClass)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Shows or hides the four summary rows together. The getter reports only TRSumHead, which
        /// stays in step with the others while they are changed only through this property.
        /// Page_Load hides the rows on each request and Import shows them after a file has been
        /// processed.
        /// </summary>
        private bool SumVisibility {
            get {
                return TRSumHead.Visible;
            }
            set {
                TRSumHead.Visible = value;
                TRSumLine.Visible = value;
                TRSumDetail.Visible = value;
                TRSumErrors.Visible = value;
            }
        }

        private static string AddParameter(ArrayList values, object value)
        {
            values.Add(value);
            return "@p" + (values.Count - 1);
        }

        private static void AddParameters(SqlCommand command, ArrayList values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
        }

        /// <summary>
        /// Wraps a CSV header name in square brackets for SQL Server and doubles any closing
        /// bracket inside it. For example, a]b becomes [a]]b], so a header cell stays a single
        /// identifier.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
        
        /// <summary>
        /// Import
        /// </summary>
        private void Import()
        {
            // entrycount counts INSERTs that succeeded and errorcount counts the lines written to
            // errors.csv. Both are shown in the summary label at the end.
            int entrycount = 0;
            int errorcount = 0;

            // A missing or empty setting makes the next line throw before the try block below is
            // entered, so the outer catch does not handle that case.
            string exportpath = System.Configuration.ConfigurationManager.AppSettings["exportpath"];
            string lastchar = "" + exportpath[exportpath.Length - 1];
            //check for '\' at the end by substracting last character from exportpath string and comparing it with '\'
            if (lastchar != "\\") exportpath += "\\"; //slashes in .net are '\ or '/'

            string errors = "";

            char[] slashes = {'\\'};
            string[] pathparts = exportpath.Split(slashes);
            // The path now ends in a backslash, so the last split element is empty and the
            // second-to-last is the folder name: C:\web\exports gives "exports", and the link
            // becomes the relative URL exports/errors.csv.
            string baseurl = pathparts.GetValue(pathparts.Length - 2).ToString(); //slashes in .net are '\ or '/'
            // When the configured path already ends in a backslash, the split yields two empty
            // trailing parts, and the folder name is then taken one position further back. For
            // example, C:\web\exports\ splits to C:, web, exports, "", "", and the fallback picks
            // exports.
            if (baseurl == "")
            {
                baseurl = pathparts.GetValue(pathparts.Length - 3).ToString(); //oder das drittletztes :-D
            }
            baseurl += "/errors.csv"; //im html ist das slash immer "/"
            // The uploaded copy (import.csv) and the error report (errors.csv) share exportpath.
            // import.csv is replaced by every import; errors.csv is rewritten only when the
            // current import has rejected rows.

            //check if everything is alright. if not pass back error message

            try
            {
                // errorarray gathers the lines of the error report, each being the raw CSV line
                // plus ';' and the reason. entryarray keeps every raw line read, with the header
                // at index 0, so data row a of the per-row lists is entryarray[a + 1].
                ArrayList errorarray = new ArrayList();
                ArrayList entryarray = new ArrayList();

                // When either drop-down has no selected value, the method returns without setting
                // any message.
                if (ddlProjects.SelectedValue != "" && ddlImporttype.SelectedValue != "")
                {
                    // An empty file input means no file was chosen. In that case the method only
                    // shows lblSelect.
                    if (uploadCSV.Value != "")
                    {

                        // isentry becomes true once any data row has a non-empty EntryKey, and
                        // ismodule once any row has a non-empty ModuleID. They hold across all
                        // rows rather than per row, and together they decide whether the database
                        // step runs at all.
                        bool isentry = false;
                        bool ismodule = false;
                        // fieldnames is built once from the header row. filevalues and whereclause
                        // are rebuilt for each data row and cleared after it.
                        string fieldnames = "";
                        string filevalues = "";
                        string whereclause = "";
                        string projectname = ddlProjects.SelectedValue;
                        int keytype = 0;
                        // A session without a Username throws here, and the outer catch reports it
                        // as an import error.
                        string username = Session["Username"].ToString();

                        // queryarray, checkarray and paramsarray hold one entry per data row at
                        // the same index: the INSERT (or an empty string for a rejected row), the
                        // duplicate SELECT, and the parameter list both of them use. fieldarray
                        // holds one header name per CSV column.
                        ArrayList queryarray = new ArrayList();
                        ArrayList checkarray = new ArrayList();
                        ArrayList fieldarray = new ArrayList();
                        ArrayList paramsarray = new ArrayList();

                        bool headrowscanned = false;

                        lblError.Visible = false;

                        // The key import type maps to AKey and any other selection to MAKey. The
                        // number is later written into the KeyType column as literal SQL text, not
                        // as a parameter.
                        if (ddlImporttype.SelectedValue == "key")
                        {
                            keytype = PelteLin.NET.SWConst.myKeyType.AKey;
                        }
                        else
                        {
                            keytype = PelteLin.NET.SWConst.myKeyType.MAKey;
                        }

                        HttpPostedFile myFile = uploadCSV.PostedFile;

                        //try to read and write file
                        System.IO.File.Delete(exportpath + "import.csv");

                        // If the stream cannot be read, the file is not saved and a message is
                        // shown. The code below still goes on to open import.csv.
                        if (myFile.InputStream.CanRead)
                        {
                            myFile.SaveAs(exportpath + "import.csv");
                        }
                        else
                        {
                            lblError.Text += MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 17);
                            lblError.Visible = true;
                        }

                        // Only the first element of each returned record is used. That text is
                        // split on ';' into cells below, so the columns come from that split.
                        CSVReader reader = new CSVReader(exportpath + "import.csv");
                        string[] record;
                        char[] separator;
                        string[] list;

                        //check all csv-relevant fields
                        while ((record = reader.GetCSVLine()) != null)
                        {
                            // Recorded before any check, so the header and every data row have an
                            // entry and error lines can repeat the original text.
                            entryarray.Add(record.GetValue(0).ToString());
                            separator = new char[1];
                            separator[0] = ';';
                            // A line such as K1;M1;yes splits into three cells that are matched by
                            // position to the header names in fieldarray.
                            list = record.GetValue(0).ToString().Split(separator);

                            //if its not the first line of the csv-file
                            if (headrowscanned)
                            {
                                // myerror collects every message for this row. The row is accepted
                                // only when it is still empty after the cell loop.
                                string myerror = "";
                                // One parameter list per row, shared by the duplicate SELECT and
                                // the INSERT. A placeholder such as @p0 therefore means the same
                                // value in both statements.
                                ArrayList rowparams = new ArrayList();
                                string paramname;

                                //check if there is everything needed
                                for (int a = 0; a < list.GetLength(0); a++)
                                {
                                    if (fieldarray[a] == null) continue; // a dropped ProjectName/KeyType cell
                                    //check if all values are set correctly
                                    if (filevalues != "")filevalues += ", ";
                                    
                                    // A data row with more cells than the header count plus two
                                    // makes the fieldarray lookup above throw. The outer catch
                                    // then ends the whole import with one error message.
                                    string head = fieldarray[a].ToString();

                                    // Header names are compared in lower case, so ENTRYKEY and
                                    // EntryKey take the same branch. Cell values are never
                                    // trimmed.
                                    switch (head.ToLower())
                                    {
                                        // The EntryKey cell is both an inserted value and the
                                        // duplicate-lookup condition, and the same @p name serves
                                        // both. An empty key still builds the condition, but it
                                        // rejects the row.
                                        case "entrykey":
                                            if (list.GetValue(a).ToString() != "")
                                            {
                                                isentry = true;
                                            }
                                            else
                                            {
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"specify.field",head) + " ";
                                            }

                                            // Further EntryKey columns in the same header would be
                                            // joined into the condition with "and".
                                            if (whereclause != "") 
                                                whereclause += " and ";

                                            paramname = AddParameter(rowparams, list.GetValue(a).ToString());
                                            whereclause += "EntryKey = " + paramname;
                                            filevalues += paramname;

                                            // Keys longer than 255 characters are rejected. The
                                            // parameter is still added, but the row's INSERT is
                                            // dropped.
                                            if (list.GetValue(a).ToString().Length > 255) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"255") + " ";

                                            break;

                                        // A non-empty ModuleID marks the file as containing module
                                        // data for the check after the loop. The value is limited
                                        // to 50 characters and is always passed as a parameter.
                                        case "moduleid":
                                            if (head.ToLower() == "moduleid" && list.GetValue(a).ToString() != "") 
                                                ismodule = true;

                                            if (list.GetValue(a).ToString().Length > 50) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"50") + " ";

                                            filevalues += AddParameter(rowparams, list.GetValue(a).ToString());
                                            break;

                                        // ExternalGroup has the same 50-character limit and
                                        // parameter handling as ModuleID.
                                        case "externalgroup":
                                            if (head.ToLower() == "moduleid" && list.GetValue(a).ToString() != "") 
                                                ismodule = true;

                                            if (list.GetValue(a).ToString().Length > 50) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"50") + " ";

                                            filevalues += AddParameter(rowparams, list.GetValue(a).ToString());
                                            break;

                                        // ExternalID has the same 50-character limit and parameter
                                        // handling as ModuleID.
                                        case "externalid":
                                            if (head.ToLower() == "moduleid" && list.GetValue(a).ToString() != "") 
                                                ismodule = true;

                                            if (list.GetValue(a).ToString().Length > 50) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"50") + " ";

                                            filevalues += AddParameter(rowparams, list.GetValue(a).ToString());
                                            break;

                                        // The cell must be a yes or a no value as SWUtil judges
                                        // it, and is written as the literal 1 or 0. Any other text
                                        // records a type error and leaves 0, but the row's INSERT
                                        // is then dropped anyway.
                                        case "islocked":

                                            int islocked = 0;
                                            if (PelteLin.NET.SWUtil.isStrYes(list.GetValue(a).ToString()))
                                            {
                                                islocked = 1;
                                            }
                                            else
                                            {
                                                if (!PelteLin.NET.SWUtil.isStrNo(list.GetValue(a).ToString()))
                                                    myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"wrong.type",head,MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,MKLanguageCollection.textIDs.WRONGTYPEBOOLED))+ " ";
                                            }
                                            filevalues += islocked;
                                            break;

                                        // Values longer than 4 characters are rejected. An empty
                                        // cell takes the project's allowed-occurrence default for
                                        // the chosen import type, written as a literal number,
                                        // while a filled cell is passed as a parameter.
                                        case "maxtries":
                                            if (list.GetValue(a).ToString().Length > 4) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"4") + " ";

                                            if (list.GetValue(a).ToString() == "")
                                            {
                                                if (ddlImporttype.SelectedValue == "key")
                                                    filevalues += lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).NoOfAllowedKeyOccur;
                                                else
                                                    filevalues += lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).NoOfAllowedEntryOccur;
                                            }
                                            else
                                            {
                                                filevalues += AddParameter(rowparams, list.GetValue(a).ToString());
                                            }
                                            break;

                                        // Has the same 4-character limit as MaxTries. An empty
                                        // cell becomes the literal 0 instead of a project default.
                                        case "checklicencedays":
                                            if (list.GetValue(a).ToString().Length > 4) 
                                                myerror += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"too.long",head,"4") + " ";

                                            if (list.GetValue(a).ToString() == "")
                                            {
                                                filevalues += "0";
                                            }
                                            else
                                            {
                                                filevalues += AddParameter(rowparams, list.GetValue(a).ToString());
                                            }
                                            break;

                                        default:
                                            // An unknown header column rejects the row only when
                                            // its cell is filled, and it also sets the page-level
                                            // error text. An empty cell is written as NULL.
                                            if (list.GetValue(a).ToString() != "")
                                            {
                                                myerror += MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,153) + " ";
                                                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,153);
                                                lblError.Visible = true;
                                            }
                                            else filevalues += "NULL";
                                            break;
                                    }
                                }

                                // Appends the project name as a parameter and the key type as a
                                // literal, matching the ", Projectname, KeyType" suffix added to
                                // fieldnames. For example, the header EntryKey;ModuleID gives the
                                // columns [EntryKey], [ModuleID], Projectname, KeyType and the
                                // values @p0, @p1, @p2, followed by the key type number.
                                filevalues += ", " + AddParameter(rowparams, projectname) + ", " + keytype;

                                //begin action
                                checkarray.Add("SELECT * FROM tblWASActivation WHERE " + whereclause);
                                // Stored at the same index as the SELECT and the INSERT, so the
                                // database loop can bind the right values to both.
                                paramsarray.Add(rowparams);
                                // Cleared so that the next row builds its own condition.
                                whereclause = "";

                                if (myerror == "")
                                {
                                    // Username is added last, so its placeholder has the highest
                                    // number in rowparams. Tries starts at 0, and Created comes
                                    // from the server's getdate().
                                    queryarray.Add("INSERT INTO tblWASActivation (" + fieldnames + ", Tries, Created, CreatedBy) VALUES (" + filevalues + ", 0, getdate(), " + AddParameter(rowparams, username) + ")");
                                }
                                else
                                {
                                    // The empty entry keeps queryarray aligned with checkarray and
                                    // paramsarray, and the database loop skips it.
                                    queryarray.Add("");
                                    // The error line keeps the original row text, so the report
                                    // can be corrected and imported again.
                                    errorarray.Add(record.GetValue(0).ToString() + ";" + myerror);
                                }

                                // Cleared so that the next row's values do not run into this
                                // one's.
                                filevalues = "";
                            }
                            else
                            {
                                //look for ';'
                                for(int a=0;a<list.GetLength(0);a++)
                                {
                                    // ProjectName and KeyType header cells are left out of the
                                    // column list, because those columns are filled from the
                                    // project drop-down and the import type instead.
                                    if (list.GetValue(a).ToString().ToLower() != "projectname" && list.GetValue(a).ToString().ToLower() != "keytype")
                                    {
                                        if (fieldnames != "")fieldnames += ", ";
                                        // Each name goes through QuoteName, so a header cell
                                        // becomes exactly one bracketed identifier.
                                        fieldnames += QuoteName(list.GetValue(a).ToString());
                                        fieldarray.Add(list.GetValue(a).ToString());
                                    }
                                    else fieldarray.Add(null); // keeps the following cells on their columns
                                }

                                // Appended once after all header cells. The two extra fieldarray
                                // entries keep the array in step with this suffix.
                                fieldnames += ", Projectname, KeyType";
                                fieldarray.Add("Projectname");
                                fieldarray.Add("KeyType");
                            }

                            // Set after every line, so only the first line read is treated as the
                            // header.
                            headrowscanned = true;
                        }

                        // Called after all rows have been read, so import.csv stays open during
                        // the whole loop.
                        reader.Dispose();

                        // A key import needs no ModuleID, so it passes the module check
                        // automatically. A module import needs at least one row with a ModuleID.
                        if (ddlImporttype.SelectedValue == "key") 
                            ismodule = true;

                        // With no EntryKey in any row, or a module import without any ModuleID,
                        // nothing is written and text 19 is shown. The report of rejected rows
                        // below is still produced.
                        if (isentry && ismodule != false)
                        {
                            //init database stuff
                            if (queryarray.Count > 0)
                            {
                                // The connection string comes from the "db" app setting.
                                string conn = System.Configuration.ConfigurationManager.AppSettings["db"];
                                SqlConnection myConnection = new SqlConnection(conn);
                                // One command is reused for every row. Its parameters are cleared
                                // before each INSERT is bound.
                                SqlCommand myCommand = new SqlCommand();
                                myCommand.Connection = myConnection;

                                // Runs once per data row, using index a into the three aligned
                                // lists.
                                for(int a = 0 ;a < queryarray.Count;a++)
                                {
                                    string mychk = checkarray[a].ToString();
                                    ArrayList rowparams = (ArrayList)paramsarray[a];
                                    // The lookup uses the same rowparams as the INSERT, so the
                                    // EntryKey placeholder finds the same value.
                                    SqlDataAdapter myChecker = new SqlDataAdapter(mychk, myConnection);
                                    AddParameters(myChecker.SelectCommand, rowparams);
                                    DataSet myChkData = new DataSet();
                                    // The adapter opens and closes the connection itself for the
                                    // lookup. Any hit means the key is already stored, and the row
                                    // is reported as a duplicate unless the checks rejected it.
                                    myChecker.Fill(myChkData);

                                    // No match means the key is new. The INSERT then runs unless
                                    // validation left an empty entry for this row.
                                    if (myChkData.Tables[0].Rows.Count == 0)
                                    {
                                        if (queryarray[a].ToString() != "")
                                        {
                                            myCommand.CommandText = queryarray[a].ToString();
                                            myCommand.Parameters.Clear();
                                            AddParameters(myCommand, rowparams);
                                            try
                                            {
                                                // Each INSERT opens and closes the connection by
                                                // itself, so every row is committed on its own. A
                                                // failure affects only that row and is logged
                                                // together with its SQL text.
                                                myConnection.Open();
                                                myCommand.ExecuteNonQuery();
                                                entrycount += 1;
                                            }
                                            catch (Exception ex)
                                            {
                                                LPWebFrontend.LogError("Error while executing '" + queryarray[a].ToString() + "': ", ex);
                                                // entryarray[a + 1] skips the header at index 0 to
                                                // find the raw line of data row a.
                                                errorarray.Add(entryarray[a + 1].ToString() + ";" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,156));
                                                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,156);
                                                lblError.Visible = true;
                                            }
                                            finally
                                            {
                                                myConnection.Close();
                                            }
                                        }
                                    }
                                    else if (queryarray[a].ToString() != "")
                                    {
                                        // A duplicate that validation also rejected is reported
                                        // only once, with its validation messages.
                                        errorarray.Add(entryarray[a + 1].ToString() + ";" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,20));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Text 19 replaces any earlier lblError text, including an
                            // unknown-column message.
                            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,19);
                            lblError.Visible = true;

                        }

                        // errorcount ends up equal to the number of report lines below the header.
                        if (errorarray.Count > 0)
                        {
                            for (int a = 0; a < errorarray.Count; a++)
                            {
                                errorcount += 1;

                                // The input header comes first with an Errors column added, so the
                                // report has the input's columns plus the reasons.
                                if (a == 0) errors += entryarray[0].ToString() + ";Errors\n";
                                errors += errorarray[a].ToString() + "\n";
                            }

                            // File.Create replaces any earlier errors.csv. When this import
                            // rejects nothing, the old file is left in place and the link stays
                            // hidden.
                            using (System.IO.FileStream fs = System.IO.File.Create(exportpath + "errors.csv"))
                            {
                                // GetBytes returns only the encoded text, so no byte-order mark is
                                // written even though this encoder is set to emit one.
                                Byte[] myinfo = new System.Text.UTF8Encoding(true).GetBytes(errors);
                                fs.Write(myinfo, 0, myinfo.Length);
                                fs.Close();
                                hlErrors.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,159);
                                // Relative URL built at the start of Import from the export
                                // folder's name.
                                hlErrors.NavigateUrl = baseurl;
                                hlErrors.Visible = true;
                            }
                        }

                        // The label renders HTML, so &nbsp; keeps the two counts apart.
                        lblSummary.Text = entrycount + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,157) + "&nbsp;&nbsp;";
                        lblSummary.Text = lblSummary.Text + errorcount + " "  + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,158);

                        // Shown after every processed upload, including imports where nothing was
                        // written.
                        SumVisibility = true;
                    }
                    else
                    {
                        // Prompts the user to choose a file.
                        lblSelect.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures anywhere in reading, checking or writing, logs them, and
                // appends the exception message to text 21 on the page.
                LPWebFrontend.LogError("Error during import: ", ex);
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,21) + " " + ex.Message;
                lblError.Visible = true;

            }
        }

        /// <summary>
        /// FillLabels
        /// </summary>
        private void FillLabels()
        {
            // Runs only on the first load. On postbacks the texts set here come back from view
            // state, and all of them are looked up for the session's language.
            LPWebFrontend.LogDebug("Import.FillLabels called");
            lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,(int)LPMessages.lp_tool_header);
            lblReqInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,11);
            lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,161);
            // The spaces add padding around the button captions.
            ButtonStartImport.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,13) + " ";
            btnCancel.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,34) + " ";
            lblSelect.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,14);
            lblSummaryHead.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,162);
            lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,163);

            LabelProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,MKLanguageCollection.textIDs.PROJECT) + ":";
            LabelImporttype.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,243) + ":";
            
            // Both validator messages reuse the "specify.field" error text with the field's own
            // label.
            RequiredFieldValidatorProject.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"specify.field",MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,MKLanguageCollection.textIDs.PROJECT));
            RequiredFieldValidatorImportType.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language,"specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,243));

        }
        /// <summary>
        /// FillCombos
        /// </summary>
        private void FillCombos()
        {
            LPWebFrontend.LogDebug("Import.FillCombos called");

            // Fills the project drop-down whose selected value Import uses as the Projectname.
            lpwebfrontend.FillProjectCombo(ddlProjects, true, false, true);

            // The values "key" and "module" are the strings that Import and
            // ddlImporttype_SelectedIndexChanged compare against.
            ddlImporttype.Items.Clear();
            ListItem litem = new ListItem();
            litem.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,173);
            litem.Value = "key";

            ddlImporttype.Items.Add(litem);

            litem = new ListItem();
            litem.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,174);
            litem.Value = "module";

            ddlImporttype.Items.Add(litem);
        }

        
        /// <summary>
        /// Page_Load
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            
            // Registers the Ajax handler type with the page on every request.
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
            // Can be null when the session has expired. The login check below then throws and is
            // caught, and the request goes to the login page.
            lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

            // Messages and the summary are reset on each request, so only the result of the
            // current click is shown.
            lblError.Visible = false;
            lblError.Text = "";
            bool haspermission = true;
            lblSelect.Visible = false;
            SumVisibility = false;
            

            //Check if user has logged in
            try
            {
                // A missing Username throws and ends up in the general catch, which also goes to
                // the login page. An empty Username transfers directly.
                if(Session["Username"].ToString() == "" )
                {
                    // Server.Transfer ends the request by throwing ThreadAbortException. It is
                    // rethrown so that the general catch does not start a second transfer.
                    Server.Transfer("Login.aspx?timeout=true");
                }else if(!lpwebfrontend.userloggedin.CanTools)
                {
                    // A user without tools rights is sent away later, after the tabs and sidebar
                    // have been set up.
                    haspermission = false;
                }
            }
            catch(ThreadAbortException) { throw; }
            catch(Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }

            // Logging and navigation setup run on every request, including requests that are then
            // denied.
            LPWebFrontend.LogPaging("LPWASImport.aspx");
            tabs.Initialize(LPWASTabulators.Scope_Tools);
            sidebar.Initialize(lpwebfrontend.ToolsMenu);
            
            if (haspermission)
            {
                // Filling only on the first load keeps the user's drop-down choices across
                // postbacks.
                if (!IsPostBack)
                {
                    FillLabels();
                    FillCombos();
                }
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                // Sends users without the tools right back to the tools page with a denial flag.
                Server.Transfer("LPWASTools.aspx?access=denied"); 
            }
        }

        /// <summary>
        /// ddlImporttype_SelectedIndexChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected void ddlImporttype_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("Import.SelectedIndexChanged called");
            // For a module import, a star is added after ModuleID in the information text to mark
            // it as required.
            if (ddlImporttype.SelectedValue == "module")
            {
                lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,163).Replace("ModuleID","ModuleID*");
            }
            else
            {
                lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,163);
            }
        }

        /// <summary>
        /// ButtonStartImport_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected void ButtonStartImport_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("Import.Import called");
            // All import work, including validation and messages, happens inside Import.
            Import();
        }

        /// <summary>
        /// btnCancel_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("Import.Cancel called");
            // Returns to the tools page without importing anything.
            Server.Transfer("LPWASTools.aspx");
        }
        
        /// <summary>
        /// Logout
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected void lbLogout_Click(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("Import.Logout called");
            // The session is ended before the transfer, so the login page starts without the old
            // Username or LPWebFrontend.
            Session.Abandon();
            Server.Transfer("Login.aspx");
        }

        /// <summary>
        /// InitializeComponent is empty, so this override only passes the call on to the base page.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent() {
        }
    }
}
