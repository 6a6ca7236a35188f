/*
 * Shows one activation record, chosen by the request parameter BrimeVikRF_idWASActivation, in
 * labels and text boxes, and lists its requests and its active check-deactivation requests in two
 * paged, sortable grids. It lets the user change the lock flag, MaxTries, CheckLicenceDays and the
 * notice, and lets the user undo one checked deactivation per click. On first load Page_Load
 * checks session and rights, stores the id and return page index in hidden fields, then runs
 * InitAttributes, FillLabels, FillGrids and FillTextBoxes in that order. Postbacks only rerun
 * InitAttributes, because sCheckDeactSQL is a plain field, and the grid and button handlers call
 * FillGrids, Save or Deaktivate themselves. Save runs CheckEntries, updates the row and transfers
 * back to the activation list.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MKLanguageCollection;
using LpWeb;

namespace LPWASInterface
{
	/// <summary>
	/// this page is the edit activation page 
	/// </summary>
	public partial class LPWASEditActivation : System.Web.UI.Page
	{
		/// <summary>
		/// Shared by both adapters in FillGrids; SqlDataAdapter.Fill opens a closed connection and
		/// closes it again, so it is never opened explicitly here.
		/// </summary>
		private SqlConnection sqlConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
		/// <summary>
		/// Built by InitAttributes and read by FillGrids; it must be rebuilt on every request
		/// because page fields do not survive a postback.
		/// </summary>
		private string sCheckDeactSQL;
		private LPWebFrontend lpwebfrontend;
		/// <summary>
		/// Reused by FillGrids, first for the check-deactivation grid and then for the requests
		/// grid.
		/// </summary>
		private SqlDataAdapter sqlData;

		/// <summary>
		/// Both frames are rebuilt by each FillGrids call and written to session under the grid
		/// control's name.
		/// </summary>
		private BrimeVik.GridViewFrame gvRequests;		/// the gridviewframe for the (de-) activation requests
		private DataTable dtRequests;					/// the datatable for the (de-) activation requests
		private BrimeVik.GridViewFrame gvCheckDeact;		/// the gridviewframe for the checked but not used (de-) activations
		private DataTable dtCheckDeact;					/// the datatable for the checked but not used (de-) activations

		/// <summary>
		/// Deactivates a checked deactivation request
		/// </summary>
		/// <param name="Index">
		/// Integer: the gridviews index to deactivate
		/// </param>
		private void Deaktivate(int Index)
		{
			// Any failure, including an Index beyond the rows returned, is only logged; the user
			// sees no message and the grids are refilled afterwards.
			try
			{
				//connection... commands to execute on save (col Hostname contains CustomerNumbers...)
				SqlConnection SQLConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
				// Same filter and RequestTime ascending order as sCheckDeactSQL, so Index counts
				// rows in this order; the activation id comes from the hidden field as a
				// parameter.
				string sSelect = "SELECT H.idHistory, A.idWASActivation, A.Tries, R.Projectname, R.Customername, R.Hostname, R.LicenceID, R.TheKey, R.Requesttype, R.RequestTime, H.Active " 
					+ "FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest " 
					+ "INNER JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation AND A.Keytype=3 "
					+ "AND H.Active=1 AND (R.Requesttype=4 OR R.Requesttype=5) "
					+ "AND A.idWASActivation=@idWASActivation ORDER BY R.RequestTime ASC";
                
				SqlDataAdapter SQLAdapter = new SqlDataAdapter(sSelect, SQLConn);
				SQLAdapter.SelectCommand.Parameters.AddWithValue("@idWASActivation", hfIdWASActivation.Value);
				DataSet dset = new DataSet();
				// Fill opens and closes SQLConn itself, so the connection is closed again before
				// the transaction below opens it.
				SQLAdapter.Fill(dset);

				// Zero means "not found yet"; the loop stops early only when all three are
				// positive.
				int iIdWASActivation = 0;
				int iIdHistory = 0;
				int iTries = 0;
				// Columns are matched by lowercased caption, so the column order of the select
				// does not matter; only row Index is read.
				for (int i = 0; i < dset.Tables[0].Columns.Count; i++)
				{
					switch (dset.Tables[0].Columns[i].Caption.ToLower())
					{
						case "idwasactivation":
							iIdWASActivation = Convert.ToInt32(dset.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString(), 10);
							break;
						case "idhistory":
							iIdHistory = Convert.ToInt32(dset.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString(), 10);
							break;
						case "tries":
							iTries = Convert.ToInt32(dset.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString(), 10);
							break;
						default:
							break;
					}
					// A Tries value of 0 never meets this test, so the loop then scans every
					// column; values already found stay set either way.
					if (iIdWASActivation > 0 && iIdHistory > 0 && iTries > 0)
					{
						break;
					}
				}

				// Lowers the activation's Tries by one, for example 3 becomes 2; the history row
				// set inactive then no longer matches the H.Active=1 filter and drops out of the
				// grid.
				string sDeaktSQL = "UPDATE tblWASActivation set Tries=" + (iTries-1) + " WHERE idWASActivation=" + iIdWASActivation;
				string sHistoDeaktSQL = "UPDATE tblHistory set Active=0 WHERE idHistory=" + iIdHistory;

				SQLConn.Open();

				// Both updates share one transaction, so the Tries counter and the history flag
				// change together or not at all.
				SqlTransaction t1 = SQLConn.BeginTransaction();
				SqlCommand comm = SQLConn.CreateCommand();
				comm.Transaction = t1;
				try
				{
					comm.CommandText = sDeaktSQL;
					comm.ExecuteNonQuery();

					comm.CommandText = sHistoDeaktSQL;
					comm.ExecuteNonQuery();

					t1.Commit();
					// Closing here returns the connection; the catch below closes it on the
					// failure path.
					SQLConn.Close();
				}
				catch (Exception e1)
				{
					LPWebFrontend.LogError("Error while deactivating: ", e1);
					// Rolls back the Tries update when the history update failed; the error is
					// only logged.
					t1.Rollback();
					SQLConn.Close();
				}
			}
			catch (Exception e2)
			{
				LPWebFrontend.LogError("Error in Deactivate: ", e2);
			}
		}

		/// <summary>
		/// Checks and saves changes in the database
		/// </summary>
		private void Save()
		{
			// The outer catch covers failures outside the inner try, such as an exception thrown
			// by CheckEntries.
			try
			{
				// Check and save changes
				if (CheckEntries())
				{
					//connection... commands to execute on save
					SqlConnection SQLConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);

					try
					{
						LPWebFrontend.LogDebug("save changes to the activation...");

						// Save Changes
						SQLConn.Open();
						// IsLocked is always written; BoolToSQL turns the checkbox state into the
						// SQL literal placed in the statement.
						string sUpdate = "UPDATE tblWASActivation set IsLocked=" + LPWebFrontend.BoolToSQL(chkIsLocked.Checked);
						// MaxTries is written only when the box is neither empty nor equal to the
						// localized text with ID 2042; this is the same test CheckEntries uses, so
						// the conversion below runs on a checked value. Otherwise the column keeps
						// its stored value.
						bool bMaxTries = tbMaxTries.Text != "" && tbMaxTries.Text != LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2042);
						// An empty box leaves CheckLicenceDays unchanged in the database.
						bool bCheckLicenceDays = tbCheckLicenceDays.Text != "";
						if(bMaxTries)
						{
							sUpdate = sUpdate + ", MaxTries=@MaxTries";
						}
						if(bCheckLicenceDays)
						{
							sUpdate = sUpdate + ", CheckLicenceDays=@CheckLicenceDays";
						}
						sUpdate = sUpdate + ", Notice=@Notice";
						// getdate() stamps the modification with the database server's clock, not
						// the web server's.
						sUpdate = sUpdate + ", Modified=getdate()";
						sUpdate = sUpdate + ", ModifiedBy=@ModifiedBy";
						sUpdate = sUpdate + " WHERE idWASActivation=@idWASActivation";
						
						// Each optional clause appended above needs its parameter added below
						// under the same two flags; a clause without its parameter makes
						// ExecuteNonQuery fail.
						SqlCommand cmd = new SqlCommand(sUpdate, SQLConn);
						if(bMaxTries)
						{
							cmd.Parameters.AddWithValue("@MaxTries", Convert.ToInt32(tbMaxTries.Text, 10));
						}
						if(bCheckLicenceDays)
						{
							cmd.Parameters.AddWithValue("@CheckLicenceDays", Convert.ToInt32(tbCheckLicenceDays.Text, 10));
						}
						cmd.Parameters.AddWithValue("@Notice", tbNotice.Text);
						// The alias of the user in the session's frontend object is recorded as
						// the modifier.
						cmd.Parameters.AddWithValue("@ModifiedBy", lpwebfrontend.userloggedin.Alias);
						cmd.Parameters.AddWithValue("@idWASActivation", hfIdWASActivation.Value);
						
						cmd.ExecuteNonQuery();
						
						// Go back to list of activations
						LPWebFrontend.LogDebug("EditActs.Save successful!");
						// Server.Transfer ends the request with a ThreadAbortException, which the
						// catch clauses rethrow so a successful save is not reported as failed; PI
						// returns the list to the page the user came from.
						Server.Transfer("LPWASViewAndModify.aspx?showgrid=activations&PI=" + hfPageCount.Value);
					}
					catch(ThreadAbortException) { throw; }
					catch(Exception ex1)
					{
						// The error text is shown on the page and the user stays on the edit form
						// with the entered values.
						LPWebFrontend.LogError("Error while saving changes: ", ex1);
						lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "save.failed");
						lblError.Visible = true;
					}
					finally
					{
						// Runs on every path, including the transfer abort, so the connection is
						// closed whenever it was opened.
						if(SQLConn!=null && (SQLConn.State != ConnectionState.Closed))
						{
							SQLConn.Close();
						}
					}
				}
			}
			catch(ThreadAbortException) { throw; }
			catch(Exception ex2)
			{
				LPWebFrontend.LogError("Error while saving changes: ", ex2);
				lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "save.failed");
				lblError.Visible = true;
			}
		}
		
		/// <summary>
		/// checks the entries on plausibility
		/// </summary>
		private bool CheckEntries()
		{			
			// All three checks run even after one fails, and each failure overwrites lblError, so
			// only the last failing field's message is shown.
			LPWebFrontend.LogDebug("EditActs.CheckEntries called");
			// Starts true and is only ever set to false, so any failed check makes Save skip the
			// update.
			bool success = true;
			
			try
			{
				// Same skip test as in Save: an empty box or the localized text with ID 2042
				// counts as "not entered" and is not validated.
				if(tbMaxTries.Text != "" && tbMaxTries.Text != LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2042))
				{
					int i = Convert.ToInt32(tbMaxTries.Text, 10);
					// Accepts 0 to 999999999; for example 1000000000 or -1 fails with the range
					// message.
					if (i > 999999999 || i<0)
					{
						lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "invalid.range", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 36), "-1", "999999999");
						lblError.Visible = true;
						success = false;
					}
					LPWebFrontend.LogDebug("EditActs.CheckEntries: correct MaxTries");
				}
			}
			catch(Exception ex)
			{
				// Convert.ToInt32 throws FormatException for text such as "12a" and
				// OverflowException for values outside Int32 such as "3000000000"; both end here
				// as a wrong-type error.
				LPWebFrontend.LogError("Error converting " + tbMaxTries.Text + " to int32: ", ex);
				lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 36), LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.WRONGTYPEINT));
				lblError.Visible = true;
				success = false;
			}
			try
			{
				if(tbCheckLicenceDays.Text != "")
				{
					int i = Convert.ToInt32(tbCheckLicenceDays.Text, 10);
					// Accepts -1 to 999999999; -1 is the stored value that FillTextBoxes shows as
					// a checked cancel-check box.
					if (i > 999999999 || i<-1)
					{
						lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "invalid.range", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 71), "-1", "999999999");
						lblError.Visible = true;
						success = false;
					}
					LPWebFrontend.LogDebug("EditActs.CheckEntries: correct CheckLicenceDays");
				}
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Error converting " + tbCheckLicenceDays.Text + " to int32: ", ex);
				lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 71), LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.WRONGTYPEINT));
				lblError.Visible = true;
				success = false;
			}
			// The length is taken after ValidateString has processed the text, with 8000
			// characters as the limit.
			if(LPWebFrontend.ValidateString(tbNotice.Text).Length > 8000)
			{
				LPWebFrontend.LogError("Notice is too long");
				lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "too.long", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 135), "8000");
				lblError.Visible = true;
				success = false;
			}
			
			// True only when every check passed or was skipped.
			return success;
		}

		/// <summary>
		/// Initializes the associated attributes for the page
		/// </summary>
		private void InitAttributes()
		{			
			// Called on first load and on every postback, before any handler needs sCheckDeactSQL.
			LPWebFrontend.LogDebug("EditActs.InitAttributes called");
			int iIdWASActivation;
			// TryParse leaves 0 when the hidden field is empty or not numeric, and that 0 is then
			// placed in the query.
			int.TryParse(hfIdWASActivation.Value, out iIdWASActivation);
			// Mirrors the columns of the select in Deaktivate plus R.idWASRequest, so the grid and
			// Deaktivate work on the same rows in the same order.
			string sAttR = "R.idWASRequest, R.Projectname, R.Customername, R.Hostname, R.LicenceID, R.TheKey, R.Requesttype, R.RequestTime, H.idHistory, H.Active, A.idWASActivation, A.Tries";
			// The id is an int, so it is concatenated into the text rather than bound as a
			// parameter.
			this.sCheckDeactSQL = "SELECT " + sAttR + " FROM tblWASRequest R "
				+ "INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest INNER JOIN tblWASActivation A "
				+ "ON H.idxWASActivation=A.idWASActivation AND A.Keytype=3"
				+" AND H.Active=1 AND (R.Requesttype=4"
				+" OR R.Requesttype=5) "
				+ "AND A.idWASActivation = " + iIdWASActivation + " ORDER BY R.RequestTime ASC";
		}
		
		/// <summary>
		/// fills the GridViews with values from the database
		/// </summary>
		private void FillGrids(int pageIndexReq, int pageIndexCD, string sortExpressionReq, string sortExpressionCD)
		{
			// Each grid gets its own page index and sort expression, so one grid can change while
			// the other keeps its state.
			LPWebFrontend.LogDebug("EditActs.FillGrids called");

			// checked but not deactivated requests			
			gvCheckDeact = new BrimeVik.GridViewFrame(GridViewCheckDeactivate);
			// Rows per page come from the logged-in user's settings.
			this.gvCheckDeact.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
			gvCheckDeact.Grid.EditRowStyle.CssClass = "View_EditItem";
			gvCheckDeact.Grid.RowStyle.CssClass = "View_Item";
			gvCheckDeact.Grid.AlternatingRowStyle.CssClass = "View_AlternateItem";
			gvCheckDeact.Grid.HeaderStyle.CssClass = "View_Header";
			gvCheckDeact.Grid.FooterStyle.CssClass = "View_Footer";
			gvCheckDeact.Grid.PagerStyle.CssClass = "View_Pager";
			// The first column has a literal header; the other headers are localized texts for the
			// user's language.
			BrimeVik.DataField datafield = new BrimeVik.DataField("idWASRequest", "idWASRequest", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.Int32, false, false);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.PROJECT), "Projectname", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.CUSTOMERNAME), "Customername", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 65), "Hostname", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 44), "LicenceID", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39), "TheKey", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 68), "Requesttype", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 100), "RequestTime", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			datafield = new BrimeVik.DataField(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 105), "Active", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);
			// the last column is the command that deactivates the row (GridViewCheckDeactivate_RowCommand)
			datafield = new BrimeVik.DataField("", "Deaktivate", BrimeVik.eGridFieldType.BOUND_FIELD, TypeCode.String);
			gvCheckDeact.DataFields.Add(datafield);

			// Modify SQL to paging and sorting
			sqlData = new SqlDataAdapter(
				lpwebfrontend.IntegrateSearchNSortInSQL(sCheckDeactSQL, "", sortExpressionCD, (!(pageIndexCD == GridViewCheckDeactivate.PageIndex))), sqlConn);

			dtCheckDeact = new DataTable();
			// Fill opens and closes the shared sqlConn itself.
			sqlData.Fill(dtCheckDeact);
			gvCheckDeact.Grid.DataSource = dtCheckDeact;
			gvCheckDeact.GenerateColumns();
			// Replaces the last generated column with a button whose CommandName "Deaktivate" is
			// matched in GridViewCheckDeactivate_RowCommand; a button already in last place is
			// left as it is.
			if (!(GridViewCheckDeactivate.Columns[GridViewCheckDeactivate.Columns.Count - 1] is ButtonField))
			{
				ButtonField bfDeaktivate = new ButtonField();
				bfDeaktivate.CommandName = "Deaktivate";
				bfDeaktivate.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 471);
				GridViewCheckDeactivate.Columns.RemoveAt(GridViewCheckDeactivate.Columns.Count - 1);
				GridViewCheckDeactivate.Columns.Add(bfDeaktivate);
			}
			// Set before DataBind so the grid shows the requested page of the full result.
			gvCheckDeact.Grid.PageIndex = pageIndexCD;
			
			// The status label counts every row of the result, not just those on the current page;
			// with no rows the grid's row is hidden.
			if (dtCheckDeact.Rows.Count > 0)
			{
				LabelStatusCD.Text = dtCheckDeact.Rows.Count.ToString() + " " + LanguageCollection.getTextForID(this.lpwebfrontend.Language, 186);
				TRCheckDeactGrid.Visible = true;
			}
			else
			{
				TRCheckDeactGrid.Visible = false;
			}
			gvCheckDeact.Grid.DataBind();
			
			// Write viewframe object to session variable
			Session.Add("GridViewCheckDeactivate", gvCheckDeact);		

			// Requests			
			gvRequests = new BrimeVik.GridViewFrame(GridViewRequests);
			// Same styling and per-user page size as the first grid.
			gvRequests.Grid.PageSize = lpwebfrontend.userloggedin.GridRowCount;
			gvRequests.Grid.EditRowStyle.CssClass = "View_EditItem";
			gvRequests.Grid.RowStyle.CssClass = "View_Item";
			gvRequests.Grid.AlternatingRowStyle.CssClass = "View_AlternateItem";
			gvRequests.Grid.HeaderStyle.CssClass = "View_Header";
			gvRequests.Grid.FooterStyle.CssClass = "View_Footer";
			gvRequests.Grid.PagerStyle.CssClass = "View_Pager";
			// Column definitions come from the frontend's shared request field list rather than
			// being built here.
			gvRequests.DataFields = lpwebfrontend.RequestFieldsDetail;
			// RequestsSQL4EditAct builds the requests query for the activation id held in the
			// hidden field.
			string sRequestsSQL = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.RequestsSQL4EditAct(hfIdWASActivation.Value), 
				"", sortExpressionReq, (!(pageIndexReq == GridViewRequests.PageIndex)));
			sqlData = new SqlDataAdapter(sRequestsSQL, sqlConn);

			dtRequests = new DataTable();
			sqlData.Fill(dtRequests);
			// Adds an image column to the table, passing the grid's page index and page size.
			lpwebfrontend.AddImageColumn(dtRequests, gvRequests.Grid.PageIndex, gvRequests.Grid.PageSize);
			gvRequests.Grid.DataSource = dtRequests;
			gvRequests.GenerateColumns();
			// Applied after the columns are generated and before binding.
			gvRequests.Grid.PageIndex = pageIndexReq;
			
			if (dtRequests.Rows.Count > 0)
			{
				// Counts all rows of the requests result, like the label of the first grid.
				LabelStatusRequests.Text = dtRequests.Rows.Count + " " + LanguageCollection.getTextForID(this.lpwebfrontend.Language, 73);
				TRRequestGrid.Visible = true;
			}
			else
			{
				TRRequestGrid.Visible = false;
			}
			gvRequests.Grid.DataBind();
			
			// Write viewframe object to session variable
			Session.Add("GridViewRequests", gvRequests);
		}

		/// <summary>
		/// fill the labels
		/// </summary>
		private void FillLabels()
		{
			LPWebFrontend.LogDebug("EditActs.FillLabels called");
			// Every caption is a localized text looked up by numeric ID in the session user's
			// language.
			LabelViewHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 123);
			lblProjectname.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 40) + ":";
			lblModuleId.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 46) + ":";
			lblKeytype.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 37) + ":";
			lblTheKey.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 39) + ":";
			lblTries.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 70) + ":";
			lblMaxTries.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 36) + ":";
			lblCheckLicenceDays.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 71) + ":";
			lblIsLocked.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.ISLOCKED) + ":";
			lblCancelCheck.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 216) + ":";
			lblModified.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 91) + ":";
			lblCreated.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 89) + ":";
			lblNotice.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 135) + ":";
			lblExternalGroup.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 87) + ":";
			lblExternalId.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 88) + ":";
			// Two label captions are set on this one line: customer name and email.
			lblCustomernameAct.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, textIDs.CUSTOMERNAME) + ":";		lblEmailAct.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 45) + ":";
			lbSave.Text = " " + LanguageCollection.getTextForID(this.lpwebfrontend.Language, 72) + " ";
			lbCancel.Text = " " + LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34) + " ";
			// Both creator links start empty; FillTextBoxes fills them only when the stored alias
			// matches a known user.
			hlCreatedBy.Text = "";
			hlModifiedBy.Text = "";
		}

		/// <summary>
		/// Initialize the textboxes
		/// </summary>
		private void FillTextBoxes()
		{
			LPWebFrontend.LogDebug("EditActs.FillTextBoxes called");

			LPWASUser tempUser;
			// Stays -1 until the keytype column has been read, so getMaxTries below gets the real
			// key type only if that column comes before maxtries in the result.
			int keyType = -1;
			
			try
			{
				// The LEFT JOIN still returns the activation when no customer info exists; the
				// null CompanyName and eMail then become empty strings through ToString.
				string sql = "SELECT A.*, CI.CompanyName, CI.eMail FROM tblWASActivation A LEFT JOIN tblCustomerInfo CI ON A.idWASActivation = CI.idxWASActivation WHERE A.idWASActivation=@idWASActivation";
				SqlConnection SQLConn = new SqlConnection(ConfigurationManager.AppSettings["db"]);
				SqlDataAdapter SQLAdapter = new SqlDataAdapter(sql, SQLConn);
				SQLAdapter.SelectCommand.Parameters.AddWithValue("@idWASActivation", this.hfIdWASActivation.Value);
				DataSet myDataSet = new DataSet();
				SQLAdapter.Fill(myDataSet);
				// With no matching row, every control keeps its current value.
				if(myDataSet.Tables[0].Rows.Count > 0)
				{
					for(int i=0;i<myDataSet.Tables[0].Columns.Count;i++)
					{
						// Lowercased captions are matched, so only the names of the selected
						// columns matter, apart from the keytype and projectname order that the
						// maxtries case depends on.
						switch(myDataSet.Tables[0].Columns[i].Caption.ToLower())
						{
							case "projectname":
								this.lblProjectnameTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "moduleid":
								this.lblModuleIdTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "keytype":
								this.lblKeytypeTxt.Text = this.lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString(), "");
								try
								{
									// A non-numeric key type is ignored and keyType keeps -1.
									keyType = Convert.ToInt32(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString());
								}
								catch(Exception) {}
								break;
							case "entrykey":
								this.lblTheKeyTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "islocked":
								// The checkbox state is derived from the stored text by
								// SWUtil.isStrYes.
								this.chkIsLocked.Checked = PelteLin.NET.SWUtil.isStrYes(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString());
								break;
							case "tries":
								this.lblTriesTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "maxtries":
								tbMaxTries.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								// An empty stored MaxTries is replaced by the option value from
								// getMaxTries, using the project name and key type already read in
								// this loop.
								if(tbMaxTries.Text == "")
								{
									// fill textbox with option's value 
									tbMaxTries.Text = this.lpwebfrontend.getMaxTries(lblProjectnameTxt.Text, keyType);
								}
								break;
							case "modified":
								this.lblModifiedTxt.Text = this.lpwebfrontend.DataManipulation.Date.DB2DisplayValue(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString(), "");
								break;
							case "created":
								this.lblCreatedTxt.Text = this.lpwebfrontend.DataManipulation.Date.DB2DisplayValue(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString(), "");
								break;
							case "modifiedby":
								// The stored alias is looked up among the known users; an unknown
								// alias leaves an empty link.
								tempUser = this.lpwebfrontend.Users.GetByAlias(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString());
								if(tempUser != null)
								{
									hlModifiedBy.Text = tempUser.Alias;
									// Links to the user management page for that user id, on page
									// index 0.
									hlModifiedBy.NavigateUrl = "LPWASManageUser.aspx?BrimeVikRF_idUser=" + tempUser.IDUser + "&PI=0";
								}
								else
								{
									hlModifiedBy.Text = "";
								}
								break;
							case "createdby":
								tempUser = this.lpwebfrontend.Users.GetByAlias(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString());
								if(tempUser != null)
								{
									hlCreatedBy.Text = tempUser.Alias;
									hlCreatedBy.NavigateUrl = "LPWASManageUser.aspx?BrimeVikRF_idUser=" + tempUser.IDUser + "&PI=0";
								}
								else
								{
									hlCreatedBy.Text = "";
								}
								break;
							case "checklicencedays":
								this.tbCheckLicenceDays.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								// -1 is shown by checking the cancel-check box and making the days
								// box read-only; CheckEntries accepts -1 when it is saved back.
								if(this.tbCheckLicenceDays.Text == "-1")
								{
									this.chkCancelCheckLic.Checked = true;
									this.tbCheckLicenceDays.ReadOnly = true;
								}
								break;
							case "notice":
								this.tbNotice.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "externalgroup":
								this.lblExternalGroupTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "externalid":
								this.lblExternalIdTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "companyname":
								this.lblCustomernameActTxt.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								break;
							case "email":
								// An empty address clears both the mailto link and its text.
								if(myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString() != "")
								{
									hlEmailAct.NavigateUrl = "mailto:" + myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
									hlEmailAct.Text = myDataSet.Tables[0].Rows[0].ItemArray.GetValue(i).ToString();
								}
								else
								{
									hlEmailAct.NavigateUrl = "";
									hlEmailAct.Text = "";
								}
								break;
							default:
								break;
						}
					}// for
				}// if
			}
			catch(Exception ex)
			{
				// Errors are only logged; controls filled before the failure keep their new
				// values.
				LPWebFrontend.LogError("Error while filling TextBoxes: ", ex);
			}
		}

		/// <summary>
		/// page-Load creates meßages if needed, and initalizes the used components
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{			
			// Registers the Ajax handler type for this page on every request.
			Ajax.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));
			// The frontend object comes from session; when the session has expired it is null, and
			// the access check below then throws and leads to the login page.
			this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

			this.lblError.Visible = false;
			this.lblError.Text = "";

			bool bAccessAllowed = true;
			#region SessionAbfrage
			//Abfrage ob der User eingelogged ist
			try
			{
			// A missing Username session entry throws here and lands in the general catch, which
			// also transfers to the login page.
			if(Session["Username"].ToString() == "")
				{
					// Server.Transfer throws ThreadAbortException; the catch below rethrows it so
					// it is not turned into a second transfer.
					Server.Transfer("Login.aspx?timeout=true");
				}
				else
				{					
					
					// Users without CanViewAndModify are not sent to login but to the tools page
					// further down.
					if(!this.lpwebfrontend.userloggedin.CanViewAndModify)
						bAccessAllowed = false;
				}
			}
			catch(ThreadAbortException) { throw; }
			catch(Exception)
			{
				Server.Transfer("Login.aspx?timeout=true");
			}
			#endregion
			// Logs the page visit before the access decision is applied.
			LPWebFrontend.LogPaging("LPWASEditActivation.aspx");
			if(bAccessAllowed)
			{
				// Tabs and sidebar are initialized on every request, postbacks included.
				tabs.Initialize(LPWASTabulators.Scope_ViewAndModify);
				sidebar.Initialize(this.lpwebfrontend.ManageMenu);
				
				// Only the first load fills everything; on postbacks the controls keep their
				// values and the event handlers refill what they change.
				if(!Page.IsPostBack) 
				{
					// set the rows which will be shown per page
					this.GridViewRequests.PageSize = lpwebfrontend.userloggedin.GridRowCount;
					// Page sizes are also set on the controls directly, so the paging handlers can
					// read them before FillGrids runs.
					this.GridViewCheckDeactivate.PageSize = lpwebfrontend.userloggedin.GridRowCount;

					// The id is kept in a hidden field so later postbacks, Save and Deaktivate can
					// read it without the query string.
					this.hfIdWASActivation.Value = Request.Params["BrimeVikRF_idWASActivation"].ToString();
					if(Request.Params["PI"]!=null)
					{
						// PI is optional and only used to return the list to the page it was
						// opened from.
						this.hfPageCount.Value = Request.Params["PI"].ToString();
					}

					// init all the attributes for later use
					this.InitAttributes();
					// fill the labels
					this.FillLabels();

					// fill the gird view
					this.FillGrids(0, 0, "", "");
					
					// fill the textboxes					
					this.FillTextBoxes();
				}
				else
				{
					// init all the attributes for later use
					this.InitAttributes();
				}
			}
			else
			{
				LPWebFrontend.LogDebug("Access Denied!");
				// The transfer ends this request, so nothing else on the page is filled.
				Server.Transfer("LPWASTools.aspx?access=denied");
			}
		}
		
		/// <summary>
		/// save request
		/// </summary>
		protected void lbSave_Click(object sender, System.EventArgs e)
		{
			// Validation, saving and the return transfer all happen inside Save.
			LPWebFrontend.LogAction("EditActs.Save called");
			this.Save();
		}

		/// <summary>
		/// cancel and return to view site
		/// </summary>
		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
			LPWebFrontend.LogAction("EditActs.Cancel called");
			// Returns to the activation list on its previous page without saving anything.
			Server.Transfer("LPWASViewAndModify.aspx?showgrid=activations&PI=" + hfPageCount.Value);
		}

		/// <summary>
		/// recalls fillGrids when the site index is changed
		/// </summary>
		protected void GridViewRequests_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
		{
			// Keeps the other grid on its current page; both sort expressions are passed empty.
			this.FillGrids(e.NewPageIndex, this.GridViewCheckDeactivate.PageIndex, "", "");
		}

		/// <summary>
		/// recalls fillGrids when the site index is changed
		/// </summary>
		protected void GridViewCheckDeactivate_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
		{
			// Keeps the requests grid on its current page; both sort expressions are passed empty.
			this.FillGrids(this.GridViewRequests.PageIndex, e.NewPageIndex, "", "");
		}

		/// <summary>
		/// deactivates the checked deactivation of the row whose command was clicked
		/// </summary>
		protected void GridViewCheckDeactivate_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
		{
			// Only the "Deaktivate" command is handled; any other row command is ignored.
			if (e.CommandName == "Deaktivate")
			{
				// For example page index 2, page size 10 and row 3 give index 23.
				LPWebFrontend.LogAction("EditActs.Deaktivate called");
				// the row's index in the whole list: the pages before it and its index on its page
				this.Deaktivate(this.GridViewCheckDeactivate.PageIndex * this.GridViewCheckDeactivate.PageSize + Convert.ToInt32(e.CommandArgument));
				// The check grid goes back to page 0 because a row has gone, and FillTextBoxes
				// refreshes the Tries label after its decrement.
				this.FillGrids(this.GridViewRequests.PageIndex, 0, "", "");
				this.FillTextBoxes();
			}
		}

		/// <summary>
		/// recalls fillGrids when the sorting is changed
		/// </summary>
		protected void GridViewRequests_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
		{
			// A new sort on the requests grid starts it at page 0 and keeps the other grid's page.
			this.FillGrids(0, this.GridViewCheckDeactivate.PageIndex, e.SortExpression, "");
		}
		/// <summary>
		/// recalls fillGrids when the sorting is changed
		/// </summary>
		protected void GridViewCheckDeactivate_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
		{
			// A new sort on the check grid starts it at page 0 and keeps the requests grid's page.
			this.FillGrids(this.GridViewRequests.PageIndex, 0, "", e.SortExpression);
		}

		#region Web Form-Designer generierter Code
		/// <summary>
		/// InitializeComponent is empty, so this only runs the base page initialization.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// 
			// CODEGEN: Dieser Aufruf ist für den ASP.NET Web Form-Designer erforderlich.
			// 
			InitializeComponent();
			// Runs the base initialization after InitializeComponent.
			base.OnInit(e);
		}
		
		///<summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden. 
		///</summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
