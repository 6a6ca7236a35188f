/*
 * Shows one licence request with its answers and installation codes, and edits the activation that
 * the request is linked to through the history table. On first load, Page_Load reads the request
 * id and list page index from the query string, then builds the SQL (InitAttributes), sets the
 * captions (FillLabels), fills both grids (FillGrids) and fills the detail fields (FillTextBoxes),
 * in that order. On postback only the SQL strings are rebuilt, so the edited field values come
 * from posted control state. Save validates with CheckEntries, writes one UPDATE to
 * tblWASActivation keyed by the hidden activation id, and returns to the request list page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Threading;
using BrimeVik;
using LpWeb;

namespace LPWASInterface
{
	/// <summary>
	/// Every page method reads its per-user settings from the LPWebFrontend object that Page_Load
	/// takes from session state, so no method may run before Page_Load sets it.
	/// </summary>
	public class LPWASEditRequest : System.Web.UI.Page
	{
		protected LPWASHeader header;
		/// <summary>
		/// Set up in Page_Load for the view-and-modify scope on every request that passes the
		/// access check.
		/// </summary>
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		protected System.Web.UI.WebControls.Image ImageView;
		protected Label LabelViewHeader;
		protected Label lblError;
		protected Label lblProjectname;
		protected Label lblProjectnameTxt;
		protected Label lblLicenceId;
		protected Label lblLicenceIdTxt;
		protected Label lblEmail;
		protected HyperLink hlEmail;
		protected Label lblTheKey;
		protected HyperLink hlTheKey;
		protected Label lblCustomername;
		protected Label lblCustomernameTxt;
		protected Label lblModuleId;
		protected Label lblModuleIdTxt;
		protected Label lblIPAddresse;
		protected Label lblIPAddresseTxt;
		protected Label lblRequesttype;
		protected Label lblRequesttypeTxt;
		protected Label lblResult;
		protected Label lblResultTxt;
		protected Label lblRequestTime;
		protected Label lblRequestTimeTxt;
		protected Label lblActivationHeader;
		/// <summary>
		/// These server-side rows make up the activation part of the page and are switched together
		/// by ShowActivationDetail.
		/// </summary>
		protected HtmlTableRow TRActivation1;
		protected HtmlTableRow TRActivation2;
		protected Label lblTries;
		protected Label lblTriesTxt;
		protected Label lblKeytype;
		protected Label lblKeytypeTxt;
		protected HtmlTableRow TRActivation5;
		protected Label lblMaxTries;
		/// <summary>
		/// Shows the stored MaxTries, or a computed default when the column is empty; Save writes
		/// it back only when it holds a real value.
		/// </summary>
		protected TextBox tbMaxTries;
		protected Label lblIsLocked;
		protected CheckBox chkIsLocked;
		protected HtmlTableRow TRActivation6;
		protected Label lblCheckLicenceDays;
		/// <summary>
		/// A value of -1 is shown with chkCancelCheckLic ticked and the box read-only; CheckEntries
		/// accepts -1 through 999999999.
		/// </summary>
		protected TextBox tbCheckLicenceDays;
		protected Label lblCancelCheck;
		protected CheckBox chkCancelCheckLic;
		protected HtmlTableRow TRActivation7;
		protected Label lblNotice;
		protected TextBox tbNotice;
		protected HtmlTableRow TRActivation8;
		protected Label lblExternalGroup;
		protected Label lblExternalGroupTxt;
		protected Label lblExternalId;
		protected Label lblExternalIdTxt;
		protected HtmlTableRow TRActivation9;
		protected Label lblCustomernameAct;
		protected Label lblCustomernameActTxt;
		protected Label lblEmailAct;
		protected HyperLink hlEmailAct;
		protected HtmlTableRow TRActivation10;
		protected Label lblModified;
		protected HyperLink hlModifiedBy;
		protected Label lblModifiedTxt;
		protected Label lblCreated;
		protected HyperLink hlCreatedBy;
		protected Label lblCreatedTxt;
		protected HtmlTableRow TRActivation11;
		protected HtmlTableRow TRActivation12;
		protected LinkButton lbSave;
		protected LinkButton lbCancel;
		protected Label LabelStatusInstCodes;
		protected GridView GridViewInstCodes;
		protected HtmlTable tblInstCodes;
		protected Label LabelStatusAnswers;
		protected GridView GridViewAnswers;
		protected HtmlTable tblAnswers;
		/// <summary>
		/// Holds the list page index (PI) across postbacks, so Save and Cancel return to the same
		/// page of the request list.
		/// </summary>
		protected HiddenField hfPageCount;
		/// <summary>
		/// Holds the linked activation's id, set by FillTextBoxes and posted back with the form;
		/// Save uses it in its WHERE clause.
		/// </summary>
		protected TextBox tbIDWASActivation;
		protected HtmlForm FormEditActivation;

		/// <summary>
		/// Taken from session state in Page_Load; it supplies the language, the logged-in user,
		/// column lists and value formatting.
		/// </summary>
		private LPWebFrontend lpwebfrontend;
		/// <summary>
		/// Shared by both grid adapters in FillGrids. SqlDataAdapter.Fill opens and closes a closed
		/// connection itself, so it is never opened here. Save uses its own local connection.
		/// </summary>
		private SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
		private SqlDataAdapter sqlData;
		private string idWASRequest="";
		/// <summary>
		/// Built by InitAttributes and later wrapped by IntegrateSearchNSortInSQL in FillGrids, so
		/// InitAttributes must run first on each request.
		/// </summary>
		private string sAnswersSQL;
		private string sInstCodesSQL;
		/// <summary>
		/// Both grid wrappers are rebuilt on every FillGrids call and stored in session under
		/// DataGridAnswers and DataGridInstCodes.
		/// </summary>
		private GridViewFrame gvAnswers;
		private DataTable dtAnswers;
		private GridViewFrame gvInstCodes;
		private DataTable dtInstCodes;

        /// <summary>
        /// Gives typed access to the profile and the application instance of the current HTTP
        /// context by casting; the cast fails if the context holds another type.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        protected new GlobalClass ApplicationInstance
        {
            get { return (GlobalClass)Context.ApplicationInstance; }
        }


		/// <summary>
		/// Runs only when CheckEntries passes. The UPDATE always sets IsLocked, Notice, Modified
		/// and ModifiedBy, and adds MaxTries and CheckLicenceDays only when their boxes hold a
		/// value. On success it transfers to the list page. On any error it logs, shows the
		/// localized save.failed text and keeps the user on the page.
		/// </summary>
		private void Save()
		{
			try 
			{
				if (CheckEntries())
				{
					// This local connection hides the sqlConn field and is closed in the finally
					// block whether the update succeeds or fails.
					SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
					try
					{
						LPWebFrontend.LogDebug("save changes to the request...");
						string query;
						SqlCommand command = new SqlCommand();

						sqlConn.Open();
						// The column list grows as conditions pass, and each added column gets a
						// matching parameter on the same command, so the SQL text and its
						// parameters stay in step.
						query = "UPDATE tblWASActivation set " 
									+ "IsLocked=" + LPWebFrontend.BoolToSQL(this.chkIsLocked.Checked);
						// Same test as in CheckEntries: an empty box or one still showing the
						// localized text with ID 2042 leaves MaxTries out of the UPDATE, so the
						// stored value is kept.
						if (this.tbMaxTries.Text != "" && this.tbMaxTries.Text != MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2042)) 
						{
							query += ", MaxTries=@MaxTries";
							command.Parameters.AddWithValue("@MaxTries", this.tbMaxTries.Text);
						}
						// An empty box leaves CheckLicenceDays as it is in the database; -1 is
						// written like any other value.
						if (this.tbCheckLicenceDays.Text != "") 
						{
							query += ", CheckLicenceDays=@CheckLicenceDays";
							command.Parameters.AddWithValue("@CheckLicenceDays", this.tbCheckLicenceDays.Text);
						}
						query += ", Notice=@Notice";
						command.Parameters.AddWithValue("@Notice", this.tbNotice.Text);
						// The modification time is taken from the database server clock, not from
						// the web server.
						query += ", Modified=getdate()";
						query += ", ModifiedBy=@ModifiedBy";
						// With no alias on the logged-in user, ModifiedBy is written as an empty
						// string rather than NULL.
						command.Parameters.AddWithValue("@ModifiedBy", lpwebfrontend.userloggedin.Alias ?? "");
						query = query + " WHERE idWASActivation=@idWASActivation";
						// The activation id is passed as the text from the hidden box. The UPDATE
						// touches only rows whose idWASActivation equals it.
						command.Parameters.AddWithValue("@idWASActivation", this.tbIDWASActivation.Text);

						command.CommandText = query;
						command.Connection = sqlConn;
						command.ExecuteNonQuery();
						// Server.Transfer ends the request by throwing ThreadAbortException. That
						// is why both catch blocks rethrow it instead of reporting a failed save.
						Server.Transfer("LPWASViewAndModify.aspx?showgrid=requests&PI=" + this.hfPageCount.Value);
					}
					catch (ThreadAbortException) { throw; }
					catch (Exception ex)
					{
						LPWebFrontend.LogError("Error while saving changes: ", ex);
						lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
						lblError.Visible = true;
					}
					finally
					{
						if (sqlConn.State != ConnectionState.Closed) sqlConn.Close();
					}
				}
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error while saving changes: ", ex);
				lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
				lblError.Visible = true;
			}
		}

		/// <summary>
		/// Runs all three checks even after one fails, and returns false if any failed. Each
		/// failure overwrites lblError.Text, so only the last failing check's message is shown. For
		/// example, MaxTries "-5" and a 9000-character notice show only the too.long message.
		/// </summary>
		private bool CheckEntries()
		{
			LPWebFrontend.LogDebug("EditRqsts.CheckEntries called");
			
			bool entrieschecked = true;
			try
			{
				// Convert.ToInt32 with base 10 throws FormatException for "abc" and
				// OverflowException for "5000000000". The catch turns both into the wrong.type
				// message, and a parsed value outside 0 to 999999999 gives invalid.range.
				if (this.tbMaxTries.Text != "" && this.tbMaxTries.Text != MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2042)) 
				{
					int i = System.Convert.ToInt32(this.tbMaxTries.Text, 10);
					if (i > 999999999 || i < 0) 
					{
						lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36), "0", "999999999");
						lblError.Visible = true;
						entrieschecked = false;
					}
					LPWebFrontend.LogDebug("EditRqsts: MaxTries is correct");
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error converting " + this.tbMaxTries.Text + " to int32: ", ex);
				lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
				lblError.Visible = true;
				entrieschecked = false;
			}

			try 
			{ 
				// The lower bound here is -1, not 0, so the -1 value that FillTextBoxes shows as
				// cancelled licence checking passes validation.
				if (this.tbCheckLicenceDays.Text != "") 
				{
					int i = System.Convert.ToInt32(this.tbCheckLicenceDays.Text, 10);
					if (i > 999999999 || i < -1) 
					{
						lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71), "-1", "999999999");
						lblError.Visible = true;
						entrieschecked = false;
					}
					LPWebFrontend.LogDebug("EditRqsts: CheckLicenceDays is correct");
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error converting " + this.tbCheckLicenceDays.Text + " to int32: ", ex);
				lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.WRONGTYPEINT));
				lblError.Visible = true;
				entrieschecked = false;
			} 

			// The length is measured after ValidateString has processed the text, so the 8000
			// limit applies to that result and not to the raw input.
			if (LPWebFrontend.ValidateString(this.tbNotice.Text).Length > 8000)
			{
				LPWebFrontend.LogError("Notice is too long");
				lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135), "8000");
				lblError.Visible = true;
				entrieschecked = false;
			}
			return entrieschecked;
		}

		/// <summary>
		/// Write-only; setting it shows or hides all activation rows together. FillTextBoxes sets
		/// it from whether a linked activation was found.
		/// </summary>
		private bool ShowActivationDetail
		{
			set
			{
				LPWebFrontend.LogDebug("EditRqsts.ShowActivationDetail called with " + value);
				this.TRActivation1.Visible = value;
				this.TRActivation2.Visible = value;
				this.TRActivation5.Visible = value;
				this.TRActivation6.Visible = value;
				this.TRActivation7.Visible = value;
				this.TRActivation8.Visible = value;
				this.TRActivation9.Visible = value;
				this.TRActivation10.Visible = value;
				this.TRActivation11.Visible = value;
				this.TRActivation12.Visible = value;  
			}
		}

		private void InitAttributes()
		{
			LPWebFrontend.LogDebug("EditRqsts.InitAttributes called");
			sAnswersSQL = "SELECT R.idWASRequest, " + lpwebfrontend.GetTblAnswerFields("ANS") + " FROM tblAnswer ANS INNER JOIN tblWASRequest R ON ANS.idxWASRequest=R.idWASRequest AND R.idWASRequest=@idWASRequest";
			sInstCodesSQL = "SELECT R.idWASRequest, " + lpwebfrontend.GetTblInstCodeFields("IC", false) + " FROM tblInstCode IC INNER JOIN tblWASRequest R ON IC.idxWASRequest=R.idWASRequest AND R.idWASRequest=@idWASRequest";
		}

		/// <summary>
		/// Fills the answers grid, then the install-codes grid, in the same steps. For each: create
		/// a GridViewFrame, use the user's row count as page size, declare the columns, load a
		/// DataTable through the SQL rewritten for the sort expression, generate columns, restore
		/// the page index, store the wrapper in session and bind.
		/// </summary>
		private void FillGrids(int pageIndexAnswers, int pageIndexInstCodes, string sortExpressionAnswers, string sortExpressionInstCodes)
		{
			LPWebFrontend.LogDebug("EditRqsts.FillGrids called");
			gvAnswers = new GridViewFrame(this.GridViewAnswers);
			gvAnswers.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
			gvAnswers.Grid.EditRowStyle.CssClass = "View_EditItem";
			gvAnswers.Grid.RowStyle.CssClass = "View_Item";
			gvAnswers.Grid.AlternatingRowStyle.CssClass = "View_AlternateItem";
			gvAnswers.Grid.HeaderStyle.CssClass = "View_Header";
			gvAnswers.Grid.FooterStyle.CssClass = "View_Footer";
			gvAnswers.Grid.PagerStyle.CssClass = "View_Pager";

			// The two id columns declared first are built with different constructor flags from
			// the visible columns; the captions of the visible columns are localized texts.
			DataField datafield = new DataField("idWASRequest", "idWASRequest", DataField.ControlType_Label, TypeCode.Int32, false, false);
			gvAnswers.DataFields.Add(datafield);
			datafield = new DataField("idAnswer", "idAnswer", DataField.ControlType_Label, TypeCode.Int32, false, false);
			gvAnswers.DataFields.Add(datafield);
			datafield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 110), "SentKey", DataField.ControlType_Label, TypeCode.String);
			gvAnswers.DataFields.Add(datafield);
			// The last argument is true only when the requested page index differs from the grid's
			// current one. On first load (0 against a new grid at 0) it is false.
			this.sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(this.sAnswersSQL, "", sortExpressionAnswers, !(pageIndexAnswers == this.GridViewAnswers.PageIndex)) , this.sqlConn);
			this.sqlData.SelectCommand.Parameters.AddWithValue("@idWASRequest", this.idWASRequest);
			this.dtAnswers = new DataTable("tblAnswer");
			this.sqlData.Fill(this.dtAnswers);
			gvAnswers.Grid.DataSource = this.dtAnswers;
			gvAnswers.GenerateColumns();

			//reactivate old pageindex after regenerating columns
			gvAnswers.Grid.PageIndex = pageIndexAnswers;
			Session.Add("DataGridAnswers", gvAnswers);
			// An empty result hides the whole answers table instead of showing an empty grid. The
			// status label is set only when rows exist.
			if (dtAnswers.Rows.Count > 0) 
			{
				this.LabelStatusAnswers.Text = System.Convert.ToString(this.dtAnswers.Rows.Count) + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 75);
				this.tblAnswers.Visible = true;
			} 
			else this.tblAnswers.Visible = false;
			// The page index set above takes effect at this bind, after the data source and
			// columns have been replaced.
			gvAnswers.Grid.DataBind();

			gvInstCodes = new GridViewFrame(this.GridViewInstCodes);
			gvInstCodes.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
			gvInstCodes.Grid.EditRowStyle.CssClass = "View_EditItem";
			gvInstCodes.Grid.RowStyle.CssClass = "View_Item";
			gvInstCodes.Grid.AlternatingRowStyle.CssClass = "View_AlternateItem";
			gvInstCodes.Grid.HeaderStyle.CssClass = "View_Header";
			gvInstCodes.Grid.FooterStyle.CssClass = "View_Footer";
			gvInstCodes.Grid.PagerStyle.CssClass = "View_Pager";

			datafield = new DataField("idWASRequest", "idWASRequest", DataField.ControlType_Label, TypeCode.Int32, false, false);
			gvInstCodes.DataFields.Add(datafield);
			datafield = new DataField("idInstCode", "idInstCode", DataField.ControlType_Label, TypeCode.Int32, false, false);
			gvInstCodes.DataFields.Add(datafield);
			// The Code column is declared as Int32 and InstCode as String, so the two are
			// formatted and sorted differently by the wrapper.
			datafield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 166), "Code", DataField.ControlType_Label, TypeCode.Int32);
			gvInstCodes.DataFields.Add(datafield);
			datafield = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 139), "InstCode", DataField.ControlType_Label, TypeCode.String);
			gvInstCodes.DataFields.Add(datafield);
			this.sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(this.sInstCodesSQL, "", sortExpressionInstCodes, !(pageIndexInstCodes == this.GridViewInstCodes.PageIndex)) , this.sqlConn);
			this.sqlData.SelectCommand.Parameters.AddWithValue("@idWASRequest", this.idWASRequest);
			this.dtInstCodes = new DataTable("tblInstcode");
			this.sqlData.Fill(this.dtInstCodes);
			gvInstCodes.Grid.DataSource = this.dtInstCodes;
			gvInstCodes.GenerateColumns();

			//reactivate old pageindex after regenerating columns
			gvInstCodes.Grid.PageIndex = pageIndexInstCodes;
			Session.Add("DataGridInstCodes", gvInstCodes);
			if (dtInstCodes.Rows.Count> 0) 
			{
				this.LabelStatusInstCodes.Text = System.Convert.ToString(this.dtInstCodes.Rows.Count) + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 138);
				this.tblInstCodes.Visible = true;
			} else this.tblInstCodes.Visible = false;
			gvInstCodes.Grid.DataBind();
		}

		/// <summary>
		/// Sets every static caption from the user's language. It clears the creator and modifier
		/// links so they stay empty when FillTextBoxes finds no activation or no matching user.
		/// </summary>
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("EditRqsts.FillLabels called");
			this.LabelViewHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 122);
			this.lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 40) + ":";
			this.lblLicenceId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 44) + ":";
			this.lblEmail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
			this.lblTheKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":";
			this.lblCustomername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.CUSTOMERNAME) + ":";
			this.lblModuleId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":";
			this.lblIPAddresse.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 47) + ":";
			this.lblRequesttype.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 68) + ":";
			this.lblResult.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.RESULT) + ":";
			this.lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 136) + ":";
			this.lblKeytype.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 37) + ":";
			this.lblTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 70) + ":";
			this.lblMaxTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36) + ":";
			this.lblCheckLicenceDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71) + ":";
			this.lblIsLocked.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.ISLOCKED) + ":";
			this.lblCancelCheck.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 216) + ":";
			this.lblRequestTime.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 100) + ":";
			this.lblModified.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 91) + ":";
			this.lblCreated.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 89) + ":";
			this.lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":";
			this.lblExternalGroup.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 87) + ":";
			this.lblExternalId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 88) + ":";
			this.lblCustomernameAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, MKLanguageCollection.textIDs.CUSTOMERNAME) + ":";
			this.lblEmailAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
			// The save and cancel link texts are padded with a space on each side.
			this.lbSave.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72) + " ";
			this.lbCancel.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34) + " ";
			this.hlCreatedBy.Text = "";
			this.hlModifiedBy.Text = "";
		}

		/// <summary>
		/// Runs two queries and reads only the first row of each. Columns are matched by lowercased
		/// caption, so their order in the result does not matter except for keyType below. Any
		/// exception is only logged: labels filled before the failure keep their values and the
		/// rest stay as FillLabels left them.
		/// </summary>
		private void FillTextBoxes()
		{
			LPWebFrontend.LogDebug("EditRqsts.FillTextBoxes called");

			try
			{	
				//Rqsts view headers
				string myConnectString = ConfigurationManager.AppSettings["db"];
				string query = "SELECT " + lpwebfrontend.GetTblWASRequestFields("R", false) + " FROM tblWASRequest R WHERE R.idWASRequest=@idWASRequest";
				SqlConnection DBConnection = new SqlConnection(myConnectString);
				SqlDataAdapter dbAdapter = new SqlDataAdapter(query, DBConnection);
				dbAdapter.SelectCommand.Parameters.AddWithValue("@idWASRequest", this.idWASRequest);
				DataSet DBDataSet = new DataSet();
				// Fill opens and closes DBConnection itself. Database NULLs come back as DBNull,
				// whose ToString() is an empty string, so the empty checks below also cover NULL
				// columns.
				dbAdapter.Fill(DBDataSet);
			
				if (DBDataSet.Tables[0].Rows.Count > 0) 
				{
					int cntr;
					for (cntr = 0; cntr <= DBDataSet.Tables[0].Columns.Count - 1; cntr++) 
					{
						switch (DBDataSet.Tables[0].Columns[cntr].Caption.ToLower()) 
						{
							// Each field is matched under its plain caption and, for some fields,
							// under a tblwasrequest_ prefixed caption, so either form of the
							// generated column list fills the same label.
							case "projectname":
							case "tblwasrequest_projectname":
								this.lblProjectnameTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								break;
							case "thekey":
								this.hlTheKey.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								break;
							case "ipaddress":
								this.lblIPAddresseTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								break;
							// The licence id is stored as a hexadecimal string and shown in
							// decimal: "1A" becomes 26. A non-hex value throws, and the catch at
							// the end abandons the rest of the filling.
							case "licenceid":
								string s = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								if (s == "")
									this.lblLicenceIdTxt.Text = "";
								else this.lblLicenceIdTxt.Text = System.Convert.ToInt32(s, 16).ToString();
								break;
							case "customername":
								this.lblCustomernameTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								break;
							case "requesttype":
								this.lblRequesttypeTxt.Text = lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
								break;
							case "requesttime":
								this.lblRequestTimeTxt.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
								break;
							case "result":
							case "tblwasrequest_result":
								this.lblResultTxt.Text = lpwebfrontend.DataManipulation.RequestResult.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
								break;
							case "moduleid":
							case "tblwasrequest_moduleid":
								this.lblModuleIdTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								break;
							// A non-empty address becomes a mailto link; an empty one clears both
							// link text and target, so no stale link remains.
							case "email":
								if (DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString() != "")
								{
									this.hlEmail.NavigateUrl = "mailto:" + DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									this.hlEmail.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
								}
								else
								{
									this.hlEmail.NavigateUrl = "";
									this.hlEmail.Text = "";
								}
								break;
						}
					}
				
					//ActivationHeader (we need some attributes from it)
					query = "SELECT A.*, CI.CompanyName, CI.eMail FROM tblWASActivation A INNER JOIN tblHistory H ON A.idWASActivation = H.idxWASActivation INNER JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest LEFT JOIN tblCustomerInfo CI ON A.idWASActivation = CI.idxWASActivation WHERE R.idWASRequest=@idWASRequest";
					DBConnection = new SqlConnection(myConnectString);
					dbAdapter = new SqlDataAdapter(query, DBConnection);
					dbAdapter.SelectCommand.Parameters.AddWithValue("@idWASRequest", this.idWASRequest);
					DBDataSet = new DataSet();
					dbAdapter.Fill(DBDataSet);

					if (DBDataSet.Tables[0].Rows.Count > 0) 
					{
						this.lblActivationHeader.Visible = true;
						ShowActivationDetail = true;

						// Stays -1 unless the keytype column comes before maxtries in A.*, because
						// the maxtries case passes keyType to getMaxTries at the moment it is
						// reached.
						int keyType = -1;
						for (cntr = 0; cntr <= DBDataSet.Tables[0].Columns.Count - 1; cntr++) 
						{
							switch (DBDataSet.Tables[0].Columns[cntr].Caption.ToLower()) 
							{
								case "idwasactivation":
									// Stores the activation id for Save and makes the request key
									// link open that activation's edit page.
									tbIDWASActivation.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									hlTheKey.NavigateUrl = "LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + tbIDWASActivation.Text;
									break;
								case "keytype":
									lblKeytypeTxt.Text = lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
									// A key type that is not numeric leaves keyType at -1.
									try
									{
										keyType = System.Convert.ToInt32(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString());
									}
									catch (Exception)
									{}
									break;
								case "islocked":
									// The stored value is mapped to the check box with
									// SWUtil.isStrYes.
									chkIsLocked.Checked = PelteLin.NET.SWUtil.isStrYes(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString());
									break;
								case "tries":
									lblTriesTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;	
								case "maxtries":
									tbMaxTries.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									// An empty MaxTries column is shown as the default that
									// getMaxTries returns for the project and key type. Save later
									// writes that shown value back unless it matches the text
									// CheckEntries skips.
									if (tbMaxTries.Text == "")
										tbMaxTries.Text = lpwebfrontend.getMaxTries(this.lblProjectnameTxt.Text, keyType);

									break;													
								case "moduleid":
									// Overwrites the module id already taken from the request with
									// the activation's value when that column is present.
									this.lblModuleIdTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;	
								case "modified":
									this.lblModifiedTxt.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
									break;
								case "created":
									this.lblCreatedTxt.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString(), "");
									break;
								case "modifiedby":
									// Creator and modifier are stored as user aliases. Only
									// aliases that resolve to a known user become links to that
									// user's management page; others leave the link text empty.
									LPWASUser user1 = lpwebfrontend.Users.GetByAlias(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString());
									if (user1 != null) 
									{
										this.hlModifiedBy.Text = user1.Alias;
										this.hlModifiedBy.NavigateUrl = "LPWASManageUser.aspx?BrimeVikRF_idUser=" + user1.IDUser + "&PI=0";
									}
									else this.hlModifiedBy.Text = "";
									break;
								case "createdby":
									LPWASUser user2 = lpwebfrontend.Users.GetByAlias(DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString());
									if (user2 != null)
									{
										this.hlCreatedBy.Text = user2.Alias;
										this.hlCreatedBy.NavigateUrl = "LPWASManageUser.aspx?BrimeVikRF_idUser=" + user2.IDUser + "&PI=0";
									}
									else this.hlCreatedBy.Text = "";
									break;
								case "checklicencedays":
									this.tbCheckLicenceDays.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();	
									// -1 marks cancelled licence checking: the cancel box is
									// ticked and the days box is made read-only. Other values
									// leave both as they were.
									if (tbCheckLicenceDays.Text == "-1")
									{
										chkCancelCheckLic.Checked = true;
										tbCheckLicenceDays.ReadOnly = true;
									}
									break;
								case "notice":
									this.tbNotice.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;
								case "externalgroup":
									this.lblExternalGroupTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;
								case "externalid":
									this.lblExternalIdTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;
								case "companyname":
									this.lblCustomernameActTxt.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									break;
								case "email":
									if (DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString() != "")
									{
										this.hlEmailAct.NavigateUrl = "mailto:" + DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
										this.hlEmailAct.Text = DBDataSet.Tables[0].Rows[0].ItemArray.GetValue(cntr).ToString();
									}
									else
									{
										this.hlEmailAct.NavigateUrl = "";
										this.hlEmailAct.Text = "";
									}
									break;
							}
						}
					}
					else
					{
						// A request with no linked activation hides the whole activation part, and
						// no activation id is set for Save.
						this.lblActivationHeader.Visible = false;
						ShowActivationDetail = false;						
					}
				}
			}
			catch (Exception ex)
			{
				LPWebFrontend.LogError("Error while filling TextBoxes: ", ex);
			}
		}	

		/// <summary>
		/// Checks the session login and the view-and-modify right before anything else. A missing
		/// Username or LPWebFrontend session entry throws, and the catch sends the user to the
		/// login page. Without the right it transfers to LPWASTools.aspx with access=denied.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            // Registers LPWASAjaxHandler with the Ajax library on every request, before any access
            // check.
            Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			lpwebfrontend = (LPWebFrontend) Session["LPWebFrontend"];
			// The error label is reset on each request, so a message appears only when this
			// request's Save or CheckEntries sets it again.
			lblError.Visible = false;
			lblError.Text = "";

			bool hasAccess = true;
			try
			{
				string username = Session["Username"].ToString();
				// An empty user name transfers to the login page; Server.Transfer throws
				// ThreadAbortException, which the first catch lets through.
				if (username == "")
					Server.Transfer("Login.aspx?timeout=true");
				if (!lpwebfrontend.userloggedin.CanViewAndModify)
					hasAccess = false;
			}
			catch (ThreadAbortException) { throw; }
			catch (Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
			LPWebFrontend.LogPaging("LPWASEditRequest.aspx");
			if (hasAccess) 
			{
				//init tabs
				this.tabs.Initialize(LPWASTabulators.Scope_ViewAndModify);

				//Initiate Sidebar
				this.sidebar.Initialize(lpwebfrontend.ManageMenu);

				if (!IsPostBack) 
				{
					// The page size is set on first load too, and FillGrids sets it again on the
					// wrappers it creates.
					this.GridViewAnswers.PageSize = lpwebfrontend.userloggedin.GridRowCount;
					this.GridViewInstCodes.PageSize = lpwebfrontend.userloggedin.GridRowCount;
					// The first load needs both BrimeVikRF_idWASRequest and PI in the request. PI is
					// kept in the hidden field so Save and Cancel can return to the same list
					// page.
					this.idWASRequest = Request.Params["BrimeVikRF_idWASRequest"].ToString();
					this.hfPageCount.Value = Request.Params["PI"].ToString();
					InitAttributes();
					FillLabels();
					// Both grids start at page 0 with no sort. FillTextBoxes runs after the grids
					// and sets the activation fields and hidden id that Save needs.
					FillGrids(0, 0, "", "");	
					FillTextBoxes();
				} 
				else 
				{
					// On postback the request id is taken again from the URL the form posts back to,
					// for the grids' paging and sorting, and the SQL strings are rebuilt. Field
					// values come from the controls' posted state.
					this.idWASRequest = Request.Params["BrimeVikRF_idWASRequest"];
					InitAttributes();
					// Mono writes an indenting tab after the notice box's leading newline inside the
					// server-side row TRActivation7; the browser posts it back with the notice
					if (this.tbNotice.Text.StartsWith("\t"))
						this.tbNotice.Text = this.tbNotice.Text.Substring(1);
				}
			}
			else //access denied
			{
				LPWebFrontend.LogDebug("Access Denied!");
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}
	
		#region Web Form Designer generated code
		/// <summary>
		/// Runs InitializeComponent, which is empty, before the base initialisation.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		/// <summary>
		/// Paging one grid calls FillGrids for both, so the answers grid goes back to page 0 and
		/// both grids lose any sort expression.
		/// </summary>
		protected void GridViewInstCodes_PageIndexChanging(object sender, GridViewPageEventArgs e)
		{
			FillGrids(0, e.NewPageIndex, "", "");
		}

		protected void GridViewAnswers_PageIndexChanging(object sender, GridViewPageEventArgs e)
		{
			FillGrids(e.NewPageIndex, 0, "", "");
		}

		/// <summary>
		/// A sort goes back to page 0 on both grids and clears the other grid's sort, because
		/// FillGrids always reloads both.
		/// </summary>
		protected void GridViewInstCodes_Sorting(object sender, GridViewSortEventArgs e)
		{
			FillGrids(0, 0, "", e.SortExpression);
		}

		protected void GridViewAnswers_Sorting(object sender, GridViewSortEventArgs e)
		{
			FillGrids(0, 0, e.SortExpression, "");
		}

		/// <summary>
		/// Save transfers away only on success; on a validation or database error the page renders
		/// again with lblError shown and the edited values kept.
		/// </summary>
		protected void lbSave_Click(object sender, EventArgs e)
		{
			LPWebFrontend.LogAction("EditRqsts.Save called");
			Save();
		}

		/// <summary>
		/// Leaves without saving and returns to the request list page whose index was stored in
		/// hfPageCount on first load.
		/// </summary>
		protected void lbCancel_Click(object sender, EventArgs e)
		{
			LPWebFrontend.LogAction("EditRqsts.Cancel called");
			Server.Transfer("LPWASViewAndModify.aspx?showgrid=requests&PI=" + this.hfPageCount.Value);
		}

	}
}
