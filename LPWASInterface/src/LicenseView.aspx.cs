/*
 * Shows a read-and-edit view of one activation's license data, picked by the "id" request
 * parameter. Page_Load checks the session login and the view-and-modify right, stores the id in a
 * hidden field, and on the first request fills the labels, styles the grids and binds them.
 * FillGrids reruns one shared SQL template with different part and group parameters to fill the
 * license, key and configuration grids. It also fills the module list, and shows the three
 * module-detail grids only while a module row is in edit mode. Each grid's edit, cancel and update
 * handlers change that grid's EditItemIndex and then rebind every grid through FillGrids; update
 * handlers first write the edited text through UpdateLicValue.
 */
using System;
using System.Threading;
using LPWASInterface;
using LpWeb;

public partial class LicenseView : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Session-held frontend object, set at the start of each Page_Load; FillLabels, FillDBLabels
    /// and FillGrids read its Language and projects, so they must run after that assignment.
    /// </summary>
    private LPWebFrontend lpwebfrontend;

    /// <summary>
    /// Sets every static caption in the frontend's current language from the text-id table, then
    /// fills the data-driven header labels. It only runs on the first request, so later postbacks
    /// keep these texts through view state.
    /// </summary>
    private void FillLabels()
    {
        this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_TITLE);
        this.lblLicHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_LICINFO);
        this.lblModuleHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_MODULEINFO);
        this.lblConfigHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_CONFIGINFO);
        this.lblProductname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LPTOOLS_KEYS_PRODUCTNAME);
        this.lblKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LPTOOLS_KEYS_KEY);
        this.lblLVSName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_LVSNAME);
        this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_INFORMATION);
        this.lblLicKeys.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_LICKEYINFO);
        FillDBLabels();
    }

    /// <summary>
    /// Reads the product, entry key and value-set name for the activation in hfId. It joins the
    /// value set to the activation through tblLVSActivation, so hfId must already hold the id.
    /// </summary>
    private void FillDBLabels()
    {
        string sqlString = "select Act.Projectname, Act.Entrykey, LVS.LVSName " +
                           "from tblLicValueSet LVS " +
                           "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet " +
                           "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation " +
                           "where Act.idWASActivation = @Id";
        System.Data.DataTable dt = new System.Data.DataTable();
        System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sqlString, this.dsLicenseView.ConnectionString);
        // The id is sent as a parameter rather than pasted into the SQL, so the raw request value
        // never becomes part of the statement text.
        da.SelectCommand.Parameters.AddWithValue("Id", this.hfId.Value);
        da.Fill(dt);
        // With no matching row, the three value labels keep their markup text. With several rows,
        // only the first is shown.
        if (dt.Rows.Count > 0)
        {
            // Column order follows the select list: 0 is Projectname, 1 is Entrykey, 2 is LVSName.
            this.lblProductnameTxt.Text = dt.Rows[0][0].ToString();
            this.lblKeyTxt.Text = dt.Rows[0][1].ToString();
            this.lblLVSNameTxt.Text = dt.Rows[0][2].ToString();
            // switch out the projectname with the description
            this.lblProductnameTxt.Text = lpwebfrontend.projects.getProject(lblProductnameTxt.Text).ProjectDescription;
        }
    }

    /// <summary>
    /// Applies the shared CSS classes to all seven grids and hides column 1 of each. That column
    /// holds the row id, which the update handlers read from Cells[1], so the column layout must
    /// keep the id at index 1.
    /// </summary>
    private void FormatGrids()
    {
        this.dgLicenseView.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgLicenseView.ItemStyle.CssClass = "Basic_Item";
        this.dgLicenseView.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgLicenseView.HeaderStyle.CssClass = "Basic_Header";
        this.dgLicenseView.FooterStyle.CssClass = "Basic_Footer";
        this.dgLicenseView.PagerStyle.CssClass = "Basic_Pager";
        this.dgLicenseView.Columns[1].Visible = false;                      // idLicValue

        this.dgLicenseKeys.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgLicenseKeys.ItemStyle.CssClass = "Basic_Item";
        this.dgLicenseKeys.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgLicenseKeys.HeaderStyle.CssClass = "Basic_Header";
        this.dgLicenseKeys.FooterStyle.CssClass = "Basic_Footer";
        this.dgLicenseKeys.PagerStyle.CssClass = "Basic_Pager";
        this.dgLicenseKeys.Columns[1].Visible = false;                      // idLicValue

        this.dgConfiguration.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgConfiguration.ItemStyle.CssClass = "Basic_Item";
        this.dgConfiguration.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgConfiguration.HeaderStyle.CssClass = "Basic_Header";
        this.dgConfiguration.FooterStyle.CssClass = "Basic_Footer";
        this.dgConfiguration.PagerStyle.CssClass = "Basic_Pager";
        this.dgConfiguration.Columns[1].Visible = false;                    // idLicValue

        this.dgModules.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgModules.ItemStyle.CssClass = "Basic_Item";
        this.dgModules.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgModules.HeaderStyle.CssClass = "Basic_Header";
        this.dgModules.FooterStyle.CssClass = "Basic_Footer";
        this.dgModules.PagerStyle.CssClass = "Basic_Pager";
        this.dgModules.Columns[1].Visible = false;                          // idLicValueGroup

        this.dgModuleDetail.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgModuleDetail.ItemStyle.CssClass = "Basic_Item";
        this.dgModuleDetail.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgModuleDetail.HeaderStyle.CssClass = "Basic_Header";
        this.dgModuleDetail.FooterStyle.CssClass = "Basic_Footer";
        this.dgModuleDetail.PagerStyle.CssClass = "Basic_Pager";
        this.dgModuleDetail.Columns[1].Visible = false;                     // idLicValue

        this.dgModuleDetailKeys.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgModuleDetailKeys.ItemStyle.CssClass = "Basic_Item";
        this.dgModuleDetailKeys.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgModuleDetailKeys.HeaderStyle.CssClass = "Basic_Header";
        this.dgModuleDetailKeys.FooterStyle.CssClass = "Basic_Footer";
        this.dgModuleDetailKeys.PagerStyle.CssClass = "Basic_Pager";
        this.dgModuleDetailKeys.Columns[1].Visible = false;                 // idLicValue

        this.dgModuleDetailUsers.EditItemStyle.CssClass = "Basic_EditItem";
        this.dgModuleDetailUsers.ItemStyle.CssClass = "Basic_Item";
        this.dgModuleDetailUsers.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        this.dgModuleDetailUsers.HeaderStyle.CssClass = "Basic_Header";
        this.dgModuleDetailUsers.FooterStyle.CssClass = "Basic_Footer";
        this.dgModuleDetailUsers.PagerStyle.CssClass = "Basic_Pager";
        this.dgModuleDetailUsers.Columns[1].Visible = false;                // idLicValue
    }

    /// <summary>
    /// Rebinds every data source from the current hfId and the grids' EditItemIndex values. Every
    /// handler calls it after changing an edit index, because a DataGrid only renders its edit row
    /// after DataBind.
    /// </summary>
    private void FillGrids()
    {
        // The template picks the visible values of one part type within one group type for the
        // activation. It joins value, part, group, set, activation link and activation, then
        // tblLVSCtrl for captions and order. The IsNull subquery uses the activation's own project
        // name if tblLVSCtrl has any row for it; otherwise it falls back to the '*' rows. For
        // example, a project with no control rows of its own gets the '*' captions and sort order.
        // Only rows with IsVisible = 1 appear, sorted by Sortorder.
        string sqlString;
        // License
        sqlString = "select LV.*, LVSC.Caption " +
        "from tblLicValue LV " +
        "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = @Parttype " +
        "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = @Grouptype " +
        "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet " +
        "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet " +
        "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation " +
        "inner join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')" +
        "and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken and LVSC.IsVisible = 1 " +
        "where Act.idWASActivation = @Id " +
        "order by LVSC.Sortorder";
        this.dsLicenseView.SelectCommand = sqlString;
        // Parameters are cleared before adding so repeated FillGrids calls in one request don't
        // stack duplicate names.
        this.dsLicenseView.SelectParameters.Clear();
        this.dsLicenseView.SelectParameters.Add("Id", this.hfId.Value);
        // Enum values are cast to uint and passed as decimal strings, so the SQL compares Parttype
        // and Grouptype with those numbers.
        this.dsLicenseView.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_LICENSE).ToString());
        this.dsLicenseView.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_CONFIGURATION).ToString());
        this.dgLicenseView.DataBind();
        // A grid with no rows is hidden rather than rendered empty.
        this.dgLicenseView.Visible = (this.dgLicenseView.Items.Count > 0);

        // Keys
        this.dsLicenseKeys.SelectCommand = sqlString;
        this.dsLicenseKeys.SelectParameters.Clear();
        this.dsLicenseKeys.SelectParameters.Add("Id", this.hfId.Value);
        this.dsLicenseKeys.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_KEYS).ToString());
        this.dsLicenseKeys.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_CONFIGURATION).ToString());
        this.dgLicenseKeys.DataBind();
        this.dgLicenseKeys.Visible = (this.dgLicenseKeys.Items.Count > 0);

        // Configuration
        this.dsConfiguration.SelectCommand = sqlString;
        this.dsConfiguration.SelectParameters.Clear();
        this.dsConfiguration.SelectParameters.Add("Id", this.hfId.Value);
        this.dsConfiguration.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_LICENSEDATA).ToString());
        this.dsConfiguration.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_LICENSEDATA).ToString());
        this.dgConfiguration.DataBind();
        this.dgConfiguration.Visible = (this.dgConfiguration.Items.Count > 0);

        // Modules
        string sqlStringModule = "select LVG.* " +
                                 "from tblLicValueGroup LVG " +
                                 "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet " +
                                 "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet " +
                                 "where LVA.idxWASActivation = @Id and LVG.Grouptype = " +
                                 ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_MODULE).ToString() + " ";
        this.dsModules.SelectCommand = sqlStringModule;
        this.dsModules.SelectParameters.Clear();
        this.dsModules.SelectParameters.Add("Id", this.hfId.Value);
        this.dgModules.DataBind();
        this.dgModules.Visible = (this.dgModules.Items.Count > 0);

        // Module details
        if (this.dgModules.EditItemIndex != -1)
        {
            // Same template as above with one extra filter on @LVG, which limits the values to the
            // selected module's group.
            sqlString = "select LV.*, LVSC.Caption " +
            "from tblLicValue LV " +
            "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = @Parttype " +
            "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = @Grouptype " +
            "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet " +
            "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet " +
            "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation " +
            "inner join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')" +
            "and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken and LVSC.IsVisible = 1 " +
            "where Act.idWASActivation = @Id and LVG.idLicValueGroup = @LVG " +
            "order by LVSC.Sortorder";
            // Cell 2 of the selected module row holds the module name; cell 1, hidden by
            // FormatGrids, holds its idLicValueGroup.
            this.lblModuleDetailHeader.Text = this.dgModules.Items[this.dgModules.EditItemIndex].Cells[2].Text;      // Modulename

            // General information                                          
            this.dsModuleDetail.SelectCommand = sqlString;
            this.dsModuleDetail.SelectParameters.Clear();
            this.dsModuleDetail.SelectParameters.Add("Id", this.hfId.Value);
            this.dsModuleDetail.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_LICENSE).ToString());
            this.dsModuleDetail.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_MODULE).ToString());
            // The group id is read from the rendered cell text of the selected module row, not
            // from the database, so it reflects the module list bound just above.
            this.dsModuleDetail.SelectParameters.Add("LVG", this.dgModules.Items[this.dgModules.EditItemIndex].Cells[1].Text);
            this.dgModuleDetail.DataBind();
            this.dgModuleDetail.Visible = (this.dgModuleDetail.Items.Count > 0);

            // Keys
            this.lblModuleDetailKeysHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_MODULEKEYINFO);
            this.dsModuleDetailKeys.SelectCommand = sqlString;
            this.dsModuleDetailKeys.SelectParameters.Clear();
            this.dsModuleDetailKeys.SelectParameters.Add("Id", this.hfId.Value);
            this.dsModuleDetailKeys.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_KEYS).ToString());
            this.dsModuleDetailKeys.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_MODULE).ToString());
            this.dsModuleDetailKeys.SelectParameters.Add("LVG", this.dgModules.Items[this.dgModules.EditItemIndex].Cells[1].Text);
            this.dgModuleDetailKeys.DataBind();
            this.dgModuleDetailKeys.Visible = (this.dgModuleDetailKeys.Items.Count > 0);

            // Users
            this.lblModuleDetailUserssHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPConstants.LPLanguageTextID.LP_TEXTID_LICENSEVIEW_MODULEUSERINFO);
            this.dsModuleDetailUsers.SelectCommand = sqlString;
            this.dsModuleDetailUsers.SelectParameters.Clear();
            this.dsModuleDetailUsers.SelectParameters.Add("Id", this.hfId.Value);
            this.dsModuleDetailUsers.SelectParameters.Add("Parttype", ((uint)LPConstants.LPLVSPart.LP_LVS_PART_USERS).ToString());
            this.dsModuleDetailUsers.SelectParameters.Add("Grouptype", ((uint)LPConstants.LPLVSGroup.LP_LVS_GROUP_MODULE).ToString());
            this.dsModuleDetailUsers.SelectParameters.Add("LVG", this.dgModules.Items[this.dgModules.EditItemIndex].Cells[1].Text);
            this.dgModuleDetailUsers.DataBind();
            this.dgModuleDetailUsers.Visible = (this.dgModuleDetailUsers.Items.Count > 0);
            this.dgModuleDetail.Visible = true;
            this.dgModuleDetailKeys.Visible = true;
            this.dgModuleDetailUsers.Visible = true;
        }
        else
        {
            // With no module selected, all detail headers are blanked and the three detail grids
            // hidden. Their own edit indexes are kept, though, and apply again once a module is
            // chosen.
            this.lblModuleDetailHeader.Text = "";
            this.lblModuleDetailKeysHeader.Text = "";
            this.lblModuleDetailUserssHeader.Text = "";
            this.dgModuleDetail.Visible = false;
            this.dgModuleDetailKeys.Visible = false;
            this.dgModuleDetailUsers.Visible = false;
        }
    }

    /// <summary>
    /// Writes the edited text into LVChangeValue of the value row with the given id, leaving the
    /// row's other columns unchanged. It returns true when Update finishes and false after logging
    /// any exception. Every update handler passes the hidden id cell and the text box value.
    /// </summary>
    private bool UpdateLicValue(string id, string value)
    {
        string sqlString = "update tblLicValue set LVChangeValue = @Value where idLicValue = @Id";

        try
        {
            LPWebFrontend.LogDebug("LicenseView.UpdateLicValue for " + id);
            // The update goes through dsLicenseView whichever grid was edited; only the id picks
            // the row, so the source grid doesn't matter.
            this.dsLicenseView.UpdateCommand = sqlString;
            this.dsLicenseView.UpdateParameters.Add("Value", value);
            this.dsLicenseView.UpdateParameters.Add("Id", id);
            this.dsLicenseView.Update();

            return true;
        }
        catch (Exception ex)
        {
            LPWebFrontend.LogError("LicenseView.UpdateLicValue failed with: ", ex);
            return false;
        }
    }

    /// <summary>
    /// Runs on every request and postback: it checks the login, checks the right, sets hfId, and on
    /// first load builds the page. Event handlers run after this, so hfId is set before any handler
    /// calls FillGrids.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Stays true unless a logged-in user lacks the view-and-modify right; a missing login
        // leaves the request through a transfer instead.
        bool accessOK = true;

        // A missing session entry leaves this null. The later userloggedin access then throws
        // inside the try and ends in the login transfer.
        this.lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

        this.Master.Theme = LPWASTabulators.Scope_ViewAndModify;

        try
        {
            // An empty user name, or a missing one (whose ToString call throws), sends the request
            // to the login page with the timeout flag.
            if (Session["Username"].ToString() == "")
                this.Server.Transfer("Login.aspx?timeout=true");
            else
            {
                if (!this.lpwebfrontend.userloggedin.CanViewAndModify)
                    accessOK = false;
            }
        }
        catch (ThreadAbortException) { throw; }
        catch (Exception)
        {
            this.Server.Transfer("Login.aspx?timeout=true");
        }
        LPWebFrontend.LogPaging("Reports.aspx");

        // Only a user who passed the check reaches the grids; anyone else is logged and moved to
        // the tools page with access denied.
        if (accessOK)
        {
            // The id is copied on every request, postbacks included, so later FillGrids and
            // FillDBLabels calls always query the id in the current URL.
            this.hfId.Value = this.Request.Params["id"];

            // On postbacks, labels, grid styles and bound rows are not rebuilt here. The handlers
            // call FillGrids whenever the view must change.
            if (!IsPostBack)
            {
                FillLabels();
                FormatGrids();
                FillGrids();
            }
        }
        else
        {
            LPWebFrontend.LogDebug("Access Denied!");
            this.Server.Transfer("LPWASTools.aspx?access=denied");
        }
    }
    /// <summary>
    /// Puts the clicked row into edit mode, then rebinds so the row renders with its text box.
    /// </summary>
    protected void dgLicenseView_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgLicenseView.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Leaves edit mode without saving; the rebind restores the read-only row.
    /// </summary>
    protected void dgLicenseView_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgLicenseView.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Cell 1 carries the hidden idLicValue, and cell 4 in edit mode holds the text box whose first
    /// control is the new value. The edit row is closed and all grids are rebound, so the saved
    /// value shows whether or not the write succeeded.
    /// </summary>
    protected void dgLicenseView_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgLicenseView.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Same cancel pattern as the license grid, for the keys grid.
    /// </summary>
    protected void dgLicenseKeys_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgLicenseKeys.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Opens the clicked key row for editing and rebinds.
    /// </summary>
    protected void dgLicenseKeys_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgLicenseKeys.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Saves the key value from cell 4 under the id in cell 1, then closes the edit row.
    /// </summary>
    protected void dgLicenseKeys_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgLicenseKeys.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Cancels editing in the configuration grid.
    /// </summary>
    protected void dgConfiguration_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgConfiguration.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Opens a configuration row for editing.
    /// </summary>
    protected void dgConfiguration_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgConfiguration.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Saves a configuration value with the same cell layout as the other grids: id in 1, text box
    /// in 4.
    /// </summary>
    protected void dgConfiguration_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgConfiguration.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Clearing the module edit index closes the module selection, so FillGrids hides the detail
    /// grids.
    /// </summary>
    protected void dgModules_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModules.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Selecting a module this way sets the index that FillGrids reads to load that module's
    /// details.
    /// </summary>
    protected void dgModules_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModules.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Module rows store no value. Update only closes the selection, the same as Cancel, and writes
    /// nothing.
    /// </summary>
    protected void dgModules_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModules.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Cancels editing in the module detail grid.
    /// </summary>
    protected void dgModuleDetail_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetail.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Opens a module detail row. The module stays selected, so the detail grids are rebuilt with
    /// it.
    /// </summary>
    protected void dgModuleDetail_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetail.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Saves a module detail value through the shared update path.
    /// </summary>
    protected void dgModuleDetail_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgModuleDetail.EditItemIndex = -1;
        FillGrids();
    }

    /// <summary>
    /// Cancels editing in the module keys grid.
    /// </summary>
    protected void dgModuleDetailKeys_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetailKeys.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Opens a module key row for editing.
    /// </summary>
    protected void dgModuleDetailKeys_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetailKeys.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Saves a module key value; cell 1 holds the id and cell 4 the text box.
    /// </summary>
    protected void dgModuleDetailKeys_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgModuleDetailKeys.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Cancels editing in the module users grid.
    /// </summary>
    protected void dgModuleDetailUsers_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetailUsers.EditItemIndex = -1;
        FillGrids();
    }
    /// <summary>
    /// Opens a module user row for editing.
    /// </summary>
    protected void dgModuleDetailUsers_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        this.dgModuleDetailUsers.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }
    /// <summary>
    /// Saves a module user value, then closes the row and rebinds every grid.
    /// </summary>
    protected void dgModuleDetailUsers_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        UpdateLicValue(e.Item.Cells[1].Text, (e.Item.Cells[4].Controls[0] as System.Web.UI.WebControls.TextBox).Text);
        this.dgModuleDetailUsers.EditItemIndex = -1;
        FillGrids();
    }

}
