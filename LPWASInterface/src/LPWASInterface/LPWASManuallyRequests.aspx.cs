/*
 * Serves a page where a user who may create keys enters customer, project, module and
 * installation-code data and sends a manual licence request to a web service, then shows the
 * returned keys or an error. Page_Load checks the session login and the user's rights and loads
 * per-session field settings. On the first visit it fills labels and combos and applies those
 * settings; on each postback it rebuilds the dynamic installation-code rows. Changing the project
 * resets the inputs and refills the dependent combos, and changing the code type rebuilds the
 * extra code rows and the hidden fields that list their types. On save, CheckInput validates,
 * GenerateInstCodeString builds a semicolon-separated code list from the main textbox and the
 * hidden fields, and Send posts the request and acknowledges the answer.
 */
using System;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Configuration;
using System.Collections;
using MKLanguageCollection;
using PelteLin.NET;
using LPWASInterface.LPWASService;
using LpWeb;

namespace LPWASInterface
{
    public class LPWASManuallyRequests : System.Web.UI.Page, IRequiresSessionState
    {
        protected LPWASHeader header;
        protected LPWASTabulators tabs;
        protected LPWASSidebar sidebar;
        protected System.Web.UI.WebControls.Image imgTool;
        protected System.Web.UI.WebControls.Label lblToolHeader;
        protected System.Web.UI.WebControls.Label lblInformation;              
        protected System.Web.UI.WebControls.Label lblHeader;
        protected System.Web.UI.WebControls.Label lblReqInfo;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.WebControls.Label lblInfo;
        protected System.Web.UI.WebControls.Label lblProjectname;
        protected System.Web.UI.HtmlControls.HtmlTableCell TRProjectname;
        protected System.Web.UI.WebControls.DropDownList ddlProjects;
        protected System.Web.UI.WebControls.Label lblModuleID;
        protected System.Web.UI.HtmlControls.HtmlTableCell TDModuleID;
        protected System.Web.UI.WebControls.DropDownList ddlModules;
        protected System.Web.UI.HtmlControls.HtmlTableRow TRModuleID;
        protected System.Web.UI.WebControls.Label lblEntrykey;
        protected System.Web.UI.HtmlControls.HtmlTableCell TREntryKey;
        protected System.Web.UI.WebControls.TextBox tbEntrykey;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvEntrykey;
        protected System.Web.UI.WebControls.Label lblCustomername;
        protected System.Web.UI.HtmlControls.HtmlTableCell TRCustomername;
        protected System.Web.UI.WebControls.TextBox tbCustomername;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustomername;
        protected System.Web.UI.WebControls.Label lblInstCode;
        protected System.Web.UI.HtmlControls.HtmlTableCell TRInstCode;
        protected System.Web.UI.WebControls.DropDownList ddlInstCodeType;
        protected System.Web.UI.WebControls.TextBox tbInstCode;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divCheckInstcodes;
        protected System.Web.UI.HtmlControls.HtmlTableRow trCheckInstCodeTypes;
        protected System.Web.UI.WebControls.Label lblOEMname;
        protected System.Web.UI.HtmlControls.HtmlTableCell TROEMName;
        protected System.Web.UI.WebControls.TextBox tbOEMname;
        protected System.Web.UI.HtmlControls.HtmlTableRow trOEM;
        protected System.Web.UI.WebControls.Label lblEMail;
        protected System.Web.UI.HtmlControls.HtmlTableCell TREmail;
        protected System.Web.UI.WebControls.TextBox tbEmail;
        protected System.Web.UI.WebControls.LinkButton lbSave;
        protected System.Web.UI.WebControls.LinkButton lbCancel;
        protected System.Web.UI.WebControls.Label lblKeys;
        protected System.Web.UI.WebControls.HiddenField hfInstCodeInfo;
        protected System.Web.UI.WebControls.HiddenField hfInstCodeTypeInfo;
        protected System.Web.UI.WebControls.HiddenField hfInstCodes2Check;
        protected System.Web.UI.HtmlControls.HtmlForm FormTools;

        /// <summary>
        /// Per-session frontend object read from Session in Page_Load. It supplies the language,
        /// the project list, the logged-in user and the combo-filling helpers that nearly every
        /// method here relies on, so it must be set before any of them run.
        /// </summary>
        private LPWebFrontend lpwebfrontend;
        /// <summary>
        /// Field settings (display text, default value, required flag) shared through Session under
        /// "ManuallyRequestFields". DesignForm uses them to shape the form and CheckInput uses them
        /// to decide which fields are mandatory.
        /// </summary>
        private ManuallyRequestFields mrFields;
        /// <summary>
        /// lbSave_Click only calls Send while this is 0. As an instance field it starts at 0 for
        /// each page instance.
        /// </summary>
        private int iRequestCount = 0;
        /// <summary>
        /// Proxy for the licence web service. Send creates it anew and sets its URL just before
        /// calling it.
        /// </summary>
        private LicenceProtectorASPNetWebService lpwebservice;
        
        #region Properties
        /// <summary>
        /// Typed accessor that casts Context.Profile to DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
          get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }
        /// <summary>
        /// Typed accessor that casts Context.ApplicationInstance to GlobalClass.
        /// </summary>
        protected GlobalClass ApplicationInstance
        {
          get { return ((GlobalClass)(this.Context.ApplicationInstance)); }
        }
        #endregion

        /// <summary>
        /// Builds mail subject and body text for a generated key. The subject is the selected
        /// project's text plus language text 174. The body is language text 1001 with the
        /// [GeneratedKey] placeholder replaced, then passed through String2EmailBody. Both are
        /// built only when the address passes LPWebFrontend.IsEmail.
        /// </summary>
        private void GenerateEmailLink(string generatedKey)
        {
            string body;
            string cust_email = LPWebFrontend.ValidateString(tbEmail.Text);
            LPWebFrontend.LogAction("GenerateEmailLink after manualley request");

            // An empty address is replaced by a fixed placeholder address before the IsEmail
            // check.
            if (cust_email == "")
            {
                cust_email = "your.customer@company.com";
            }

            if (LPWebFrontend.IsEmail(cust_email))
            {
                string subject = ddlProjects.SelectedItem.Text + ": " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 174);
                body = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1001);
                body = body.Replace("[GeneratedKey]", generatedKey);
                body = LPWebFrontend.String2EmailBody(body);
            }
        }

        /// <summary>
        /// Nothing is sent unless CheckInput passes; on failure CheckInput has already filled
        /// lblError. The request carries the cleaned form values, the code list from
        /// GenerateInstCodeString, a ticket, the version text and the resolved project and module
        /// IDs, with request type LockApplication. The answer's return code drives the error label,
        /// its Keys drive lblKeys or the info label, and its Ack value is acknowledged at the end.
        /// </summary>
        private void Send()
        {
            if (CheckInput())
            {
                LPRequest sendData = new LPRequest();

                sendData.Customername = LPWebFrontend.ValidateString(tbCustomername.Text);
                sendData.EMailAdr = LPWebFrontend.ValidateString(tbEmail.Text);
                sendData.EntryKey = LPWebFrontend.ValidateString(tbEntrykey.Text);
                sendData.InstCodes = GenerateInstCodeString();
                // The ticket comes from SWUtil.getTicket over the three concatenated parts, as
                // shown.
                sendData.Ticket = PelteLin.NET.SWUtil.getTicket(ManualActivation.sKey1 + "TICKET_KEY_PART" + ManualActivation.sKey3);
                sendData.LPVersion = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 257);
                sendData.OEMName = LPWebFrontend.ValidateString(tbOEMname.Text);
                // The dropdown value may be a project ID or a description. getProjectByIdOrDesc
                // resolves either form, and the request stores the project's ProjectID.
                sendData.Projectname = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
                // The module sent is the ID that AcquireModuleID derives from the selected module
                // value.
                sendData.Modulename = LPWebFrontend.AcquireModuleID(ddlModules.SelectedValue);
                sendData.Requesttype = (int)RequestType.LockApplication;
                lpwebservice = new LicenceProtectorASPNetWebService();
                // The endpoint is read from the WebServiceURL app setting on every send.
                lpwebservice.Url = ConfigurationManager.AppSettings.Get("WebServiceURL");

                LPResult receiveData = lpwebservice.ActivateModule(sendData);
                int resultcode = receiveData.Returncode;
                // A nonzero return code is a failure. The message joins language text 262 with
                // GetRequestResultString for that code and this request type.
                if (resultcode != 0)
                {
                    lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 262) + " "
                        + LPWebFrontend.GetRequestResultString(resultcode.ToString(), sendData.Requesttype);
                    lblError.Visible = true;
                    LPWebFrontend.LogDebug("ManReqs: Send failed with: '" + lblError.Text + "'");
                }

                // Keys are tested separately from the result code, so keys that come back with a
                // nonzero code are still shown. The info text appears only for code 0 with an
                // empty key string.
                if (receiveData.Keys != "")
                {
                    // The display limit is the NumberOfKeysToDisplay of the project found by the
                    // ID just placed in sendData.
                    lblKeys.Text = PrepareKeys(receiveData.Keys, lpwebfrontend.projects.getProject(sendData.Projectname).NumberOfKeysToDisplay);
                }
                else if (resultcode == 0)
                {
                    lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 242);
                    lblInfo.Visible = true;
                }

                // Acknowledge runs after every ActivateModule call, success or failure, and passes
                // back the Ack value from the result.
                lpwebservice.Acknowledge("", receiveData.Ack, true);
            }
        }

        /// <summary>
        /// Splits the service's key string on ';' and keeps only the entries at even positions (0,
        /// 2, 4, …), skipping empty ones. It joins them with &lt;br/&gt; and stops once keyCount
        /// keys are taken. Example: "K1;a;;b;K3;c" with keyCount 5 gives "K1&lt;br/&gt;K3". With
        /// keyCount 1 it gives "K1". keyCount 0 breaks at once and returns "", and a negative
        /// keyCount never matches, so every key is kept.
        /// </summary>
        private string PrepareKeys(string keys, int keyCount)
        {
            LPWebFrontend.LogDebug("ManReqs.PrepareKeys called");
            string newKeys = "";
            int count = 0;
            string[] list = keys.Split(';');
            for (int i = 0; i < list.Length; i += 2)
            {
                if (keyCount == count)
                    break;
                if (list.GetValue(i).ToString() != "")
                {
                    if (newKeys != "")
                        newKeys += "<br/>";
                    newKeys += list.GetValue(i).ToString();
                    count++;
                }
                    
            }
            return newKeys;
        }

        /// <summary>
        /// Resets the form for the selected project. It refills the module combo, hides the module
        /// row when that combo holds a single item, clears all text inputs and refills the
        /// installation-code type combo. It then rebuilds the extra code rows for the new
        /// selection.
        /// </summary>
        private void ProjectChanged()
        {
            LpWeb.WebProject project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            lpwebfrontend.FillModuleCombo(ddlModules, project, true);

            if (ddlModules.Items.Count == 1)
            {
                // display:none keeps the row and its dropdown in the rendered page, unlike Visible
                // = false, which would leave them out of the output.
                TRModuleID.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            else
            {
                TRModuleID.Style.Add(HtmlTextWriterStyle.Display, "");
            }

            tbEntrykey.Text = "";
            tbCustomername.Text = "";
            tbEmail.Text = "";
            tbOEMname.Text = "";
            tbInstCode.Text = "";
            // Must run before InstCodeTypeChanged, which reads ddlInstCodeType.SelectedValue to
            // decide which extra rows to build.
            lpwebfrontend.FillInstCodeCombo(ddlInstCodeType, project, false, true, false);
            InstCodeTypeChanged();
        }

        /// <summary>
        /// Rebuilds the extra installation-code rows inside divCheckInstcodes for the selected
        /// project and code type. It writes the number of codes expected to hfInstCodes2Check and
        /// the '#'-joined types of the built rows to hfInstCodeTypeInfo. If the project is not
        /// found, nothing changes. If it does not allow reactivation, the row is hidden and the two
        /// hidden fields stay at "0" and "".
        /// </summary>
        private void InstCodeTypeChanged()
        {
            LpWeb.WebProject project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            string instCodeType = "";
            bool isLocalInstCode = false;
            int actualInstCode = 0;

            if (project != null)
            {
                // Defaults are applied first, so a project without reactivation ends with the row
                // hidden, a count of "0" and an empty type list.
                trCheckInstCodeTypes.Style.Add(HtmlTextWriterStyle.Display, "none");
                hfInstCodes2Check.Value = "0";
                hfInstCodeTypeInfo.Value = "";
                if (project.AllowReactivation == true)
                {
                    trCheckInstCodeTypes.Style.Add(HtmlTextWriterStyle.Display, "");
                    // Page_Load calls this on every postback and the dropdown handlers may call it
                    // again in the same request. Clearing first stops rows, and their control IDs,
                    // from being added twice.
                    divCheckInstcodes.Controls.Clear();
                    HtmlGenericControl table1 = new HtmlGenericControl("table");
                    table1.Attributes.Add("cellpadding", "0");
                    table1.Attributes.Add("cellspacing", "0");
                    table1.Style.Add(HtmlTextWriterStyle.Width, "100%");
                    
                    // With an explicit CheckInstCodeTypes list, one row is built per listed type
                    // except the type chosen in the dropdown, since the main textbox covers that
                    // one. The count written is the full list length, the selected type included.
                    if (project.CheckInstCodeTypes.Count > 0)
                    {
                        hfInstCodes2Check.Value = project.CheckInstCodeTypes.Count.ToString();
                        for (int i = 0; i < project.CheckInstCodeTypes.Count; i++)
                        {
                            // Example: list [1,3,5] with "3" selected gives rows for 1 and 5,
                            // hfInstCodeTypeInfo "1#5" and hfInstCodes2Check "3".
                            if (project.CheckInstCodeTypes[i].ToString() != ddlInstCodeType.SelectedValue)
                            {
                                HtmlGenericControl tr1 = new HtmlGenericControl("tr");
                                HtmlGenericControl td1 = new HtmlGenericControl("td");
                                Label lbl1 = new Label();
                                // IDs use the list position i+1, not the type, so the numbering
                                // skips the position of the selected type (in the example above: 1
                                // and 3).
                                lbl1.ID = "lblCheckInstCodeType" + (i + 1).ToString();
                                lbl1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 366) + " "
                                    + project.CheckInstCodeTypes[i].ToString() + ":";
                                td1.Controls.Add(lbl1);
                                td1.Attributes.Add("class", "RequiredLabelBack");
                                td1.Style.Add(HtmlTextWriterStyle.Width, "50%");
                                tr1.Controls.Add(td1);
                                td1 = new HtmlGenericControl("td");
                                TextBox tb1 = new TextBox();
                                tb1.ID = "tbCheckInstCodeType" + (i + 1).ToString();
                                // MaxLength 8 limits each extra code field, and the onkeyup
                                // handler calls the page's UpperCase script on each keystroke.
                                tb1.MaxLength = 8;
                                tb1.Style.Add(HtmlTextWriterStyle.Width, "90px");
                                tb1.Attributes.Add("onkeyup", "UpperCase(this)");
                                // Every generated textbox shares TabIndex 8.
                                tb1.TabIndex = 8;
                                td1.Controls.Add(tb1);
                                td1.Attributes.Add("class", "FieldBack");
                                td1.Style.Add(HtmlTextWriterStyle.Width, "50%");
                                td1.Style.Add(HtmlTextWriterStyle.VerticalAlign, "top");
                                tr1.Controls.Add(td1);
                                table1.Controls.Add(tr1);
                                //Generate hidden field container
                                if (hfInstCodeTypeInfo.Value != "")
                                {
                                    // '#' is the separator that String2ArrayList splits on in
                                    // GenerateInstCodeString and CheckInstCode. Those methods pair
                                    // each type here with the value at the same position in
                                    // hfInstCodeInfo.
                                    hfInstCodeTypeInfo.Value += "#";
                                }
                                hfInstCodeTypeInfo.Value += project.CheckInstCodeTypes[i].ToString();
                            }
                        }
                        divCheckInstcodes.Controls.Add(table1);
                    }
                    else
                    {
                        // Without an explicit list, rows are built only when MinIdenticalInstcodes
                        // is above 1, and iCnt is the number of extra codes still needed. With
                        // type "0" selected, the main field counts for nothing, so all of them are
                        // needed. Otherwise the main field supplies one, unless
                        // IgnoreLocalInstCodes is set and the selected type is in
                        // ListOfLocalInstCodes. Example: Min 3 with type "2", which is not local,
                        // gives iCnt 2.
                        int iCnt = 0;

                        if (project.MinIdenticalInstcodes > 1)
                        {
                            if (ddlInstCodeType.SelectedValue == "0")
                            {
                                iCnt = project.MinIdenticalInstcodes;
                                hfInstCodes2Check.Value = project.MinIdenticalInstcodes.ToString();
                            }
                            else
                            {
                                isLocalInstCode = false;
                                if (project.IgnoreLocalInstCodes == true)
                                {
                                    // Linear scan of the shared list of local types, comparing
                                    // their string forms with the selected value.
                                    for (int i = 0; i < LPWebFrontend.ListOfLocalInstCodes.Count; i++)
                                    {
                                        if (LPWebFrontend.ListOfLocalInstCodes[i].ToString() == ddlInstCodeType.SelectedValue)
                                        {
                                            isLocalInstCode = true;
                                            break;
                                        }
                                    }
                                }
                                if (isLocalInstCode == false)
                                {
                                    iCnt = project.MinIdenticalInstcodes - 1;
                                    hfInstCodes2Check.Value = (project.MinIdenticalInstcodes - 1).ToString();
                                }
                                else
                                {
                                    iCnt = project.MinIdenticalInstcodes;
                                    hfInstCodes2Check.Value = project.MinIdenticalInstcodes.ToString();
                                }
                            }
                            
                            // Each slot first tries project.InstCodeTypes at the same index,
                            // provided it exists and differs from the selected type. The candidate
                            // is dropped if it is local and local types are ignored. An empty
                            // candidate falls through to the search below.
                            for (int i = 0; i < iCnt; i++)
                            {
                                instCodeType = "";
                                if ((project.InstCodeTypes.Count > i) && (project.InstCodeTypes[i].ToString() != ddlInstCodeType.SelectedValue))
                                {
                                    instCodeType = project.InstCodeTypes[i].ToString();
                                }
                                //Check for local inst code types
                                if(project.IgnoreLocalInstCodes == true)
                                {
                                    for (int k = 0; k < LPWebFrontend.ListOfLocalInstCodes.Count; k++)
                                    {
                                        if (LPWebFrontend.ListOfLocalInstCodes[k].ToString() == instCodeType)
                                        {
                                            instCodeType = "";
                                            break;
                                        }
                                    }
                                }
                                if (instCodeType == "")
                                {
                                    // Searches types 1 to NumberOfInstCodes for the first one that
                                    // is not ignored as local, not already in ddlInstCodeType, and
                                    // above actualInstCode. The last rule keeps successive slots
                                    // on rising, distinct types. A missing app setting converts to
                                    // 0, so no type is searched.
                                    for (int j = 0; j < Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]); j++)
                                    {
                                        isLocalInstCode = false;
                                        if (project.IgnoreLocalInstCodes == true)
                                        {
                                            for (int l = 0; l < LPWebFrontend.ListOfLocalInstCodes.Count; l++)
                                            {
                                                if (LPWebFrontend.ListOfLocalInstCodes[l].ToString() == (j + 1).ToString())
                                                {
                                                    isLocalInstCode = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (isLocalInstCode == false)
                                        {
                                            // Types already offered in the dropdown are marked as
                                            // taken by reusing the isLocalInstCode flag. Example:
                                            // dropdown values "1" and "2", NumberOfInstCodes 5, no
                                            // local types, iCnt 2. Slot 0 picks "3" and slot 1
                                            // picks "4", giving hfInstCodeTypeInfo "3#4".
                                            for (int k = 0; k < ddlInstCodeType.Items.Count; k++ )
                                            {
                                                if (ddlInstCodeType.Items[k].Value == (j + 1).ToString())
                                                {
                                                    isLocalInstCode = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if ((isLocalInstCode == false) && (actualInstCode < (j + 1)))
                                        {
                                            instCodeType = (j+1).ToString();
                                            actualInstCode = j + 1;
                                            break;
                                        }
                                    }
                                }
                                // A row is added only if a type was chosen and the shared
                                // isLocalInstCode flag, as last set above, is false. Otherwise the
                                // slot adds nothing, and fewer rows than iCnt may appear.
                                if ((instCodeType != "") && (isLocalInstCode == false))
                                {
                                    HtmlGenericControl tr1 = new HtmlGenericControl("tr");
                                    HtmlGenericControl td1 = new HtmlGenericControl("td");
                                    Label lbl1 = new Label();
                                    // Row IDs use the slot number i+1, so they run 1..iCnt in slot
                                    // order.
                                    lbl1.ID = "lblCheckInstCodeType" + (i + 1).ToString();
                                    lbl1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 366) + " "
                                        + instCodeType + ":";
                                    td1.Controls.Add(lbl1);
                                    td1.Attributes.Add("class", "RequiredLabelBack");
                                    td1.Style.Add(HtmlTextWriterStyle.Width, "50%");
                                    tr1.Controls.Add(td1);
                                    td1 = new HtmlGenericControl("td");
                                    TextBox tb1 = new TextBox();
                                    tb1.ID = "tbCheckInstCodeType" + (i + 1).ToString();
                                    tb1.MaxLength = 8;
                                    tb1.Style.Add(HtmlTextWriterStyle.Width, "90px");
                                    tb1.TabIndex = 8;
                                    td1.Controls.Add(tb1);
                                    td1.Attributes.Add("class", "FieldBack");
                                    td1.Style.Add(HtmlTextWriterStyle.Width, "50%");
                                    td1.Style.Add(HtmlTextWriterStyle.VerticalAlign, "top");
                                    tr1.Controls.Add(td1);
                                    table1.Controls.Add(tr1);
                                    //Generate hidden field container
                                    if (hfInstCodeTypeInfo.Value != "")
                                    {
                                        hfInstCodeTypeInfo.Value += "#";
                                    }
                                    hfInstCodeTypeInfo.Value += instCodeType;
                                }
                            }
                            divCheckInstcodes.Controls.Add(table1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces one ';'-terminated slot per type 1..NumberOfInstCodes. The slot equal to the
        /// selected type gets tbInstCode's text. Every other slot gets the hfInstCodeInfo value
        /// whose position matches that type in hfInstCodeTypeInfo, or stays empty. Example: 4
        /// types, selected "2", text "AAAA", types "3", values "BBBB" gives ";AAAA;BBBB;;". With
        /// type "0" selected, every slot is empty, as in ";;;;".
        /// </summary>
        private string GenerateInstCodeString()
        {
            string instCodes = "";
            try
            {
                ArrayList values;
                ArrayList types;
                bool found;
                int arrayPos = 0;

                values = LPWebFrontend.String2ArrayList(hfInstCodeInfo.Value, "#");
                types = LPWebFrontend.String2ArrayList(hfInstCodeTypeInfo.Value, "#");


                for (int i = 1; i <= Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]); i++)
                {
                    if (ddlInstCodeType.SelectedValue != "0")
                    {
                        // The selected value is parsed inside the loop, so a non-numeric value
                        // throws on the first slot and lands in the catch.
                        arrayPos = Convert.ToInt32(ddlInstCodeType.SelectedValue);
                        if (i == arrayPos)
                        {
                            instCodes += tbInstCode.Text + ";";
                        }
                        else
                        {
                            found = false;
                            for (int j = 0; j < types.Count; j++)
                            {
                                arrayPos = Convert.ToInt32(types[j]);
                                if (i == arrayPos)
                                {
                                    // Values are paired with types by index. A values list shorter
                                    // than the types list throws here and is caught below.
                                    instCodes += values[j] + ";";
                                    found = true;
                                    break;
                                }
                            }
                            if (found == false)
                            {
                                instCodes += ";";
                            }
                        }
                    }
                    else
                    {
                        instCodes += ";";
                    }
                }
            }
            catch(Exception exc)
            {
                // Any exception is logged, and the string built so far, possibly partial or empty,
                // is returned and sent.
                LPWebFrontend.LogError("InstCodeString failed with: ", exc);
            }
            return instCodes;
        }

        /// <summary>
        /// Fills every static label, the button texts and the two validator messages from the
        /// language collection for the session language. The validator messages reuse the label
        /// text without its colon. Page_Load runs this before DesignForm, which may then replace
        /// some of these texts with configured ones.
        /// </summary>
        private void FillLabels()
        {
            LPWebFrontend.LogDebug("ManReqs.FillLabels called");
            lblToolHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)LPMessages.lp_tool_header);
            lblCustomername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMERNAME) + ":";
            lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECT) + ":";
            lblOEMname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 98) + ":";
            lblEMail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
            lblEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 173) + ":";
            lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 260);
            lblReqInfo.Text = "=" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
            lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 256);
            lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
            lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 259);
            rfvCustomername.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                lblCustomername.Text.Replace(":", ""));
            rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                lblEntrykey.Text.Replace(":", ""));
        }

        /// <summary>
        /// Shapes the form from the session field settings. When the MME app setting counts as yes,
        /// the OEM row is hidden. For each configured field, matched by its lowercased name, it
        /// applies the display text, the default value and either the RequiredLabelBack or the
        /// LabelBack class. Names not listed in the switch are ignored.
        /// </summary>
        private void DesignForm()
        {
            LPWebFrontend.LogDebug("ManReqs.DesignForm called");
            if (SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
            {
                trOEM.Visible = false;
            }
            for (int i = 0; i < mrFields.Count; i++)
            {
                switch (mrFields.Get(i).Name.ToLower())
                {
                    case "customername":
                        lblCustomername.Text = mrFields.Get(i).DisplayValue + ":";
                        tbCustomername.Text = mrFields.Get(i).DefaultValue;
                        if (mrFields.Get(i).IsRequired)
                        {
                            TRCustomername.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TRCustomername.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "email":
                        lblEMail.Text = mrFields.Get(i).DisplayValue + ":";
                        tbEmail.Text = mrFields.Get(i).DefaultValue;
                        if (mrFields.Get(i).IsRequired)
                        {
                            TREmail.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TREmail.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "entrykey":
                        lblEntrykey.Text = mrFields.Get(i).DisplayValue + ":";
                        // The entry-key validator message is rebuilt here because the label text
                        // has just changed; FillLabels built it from the built-in text.
                        rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                            lblEntrykey.Text.Replace(":", ""));
                        tbEntrykey.Text = mrFields.Get(i).DefaultValue;
                        if (mrFields.Get(i).IsRequired)
                        {
                            TREntryKey.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TREntryKey.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "instcode":
                        lblInstCode.Text = mrFields.Get(i).DisplayValue + ":";
                        tbInstCode.Text = mrFields.Get(i).DefaultValue;
                        if (mrFields.Get(i).IsRequired)
                        {
                            TRInstCode.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TRInstCode.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "moduleid":
                        lblModuleID.Text = mrFields.Get(i).DisplayValue + ":";
                        // Selects each module item whose text, run through AcquireModuleID, equals
                        // the configured default module ID.
                        for (int j = 0; j < ddlModules.Items.Count; j++)
                        {
                            if (LPWebFrontend.AcquireModuleID(ddlModules.Items[j].Text) == mrFields.Get(i).DefaultValue)
                            {
                                ddlModules.Items[j].Selected = true;
                            }
                        }
                        if (mrFields.Get(i).IsRequired)
                        {
                            TDModuleID.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TDModuleID.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "oemname":
                        lblOEMname.Text = mrFields.Get(i).DisplayValue + ":";
                        tbOEMname.Text = mrFields.Get(i).DefaultValue;
                        if (mrFields.Get(i).IsRequired)
                        {
                            TROEMName.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TROEMName.Attributes.Add("class", "LabelBack");
                        }
                        break;
                    case "projectname":
                        lblProjectname.Text = mrFields.Get(i).DisplayValue + ":";
                        try
                        {
                            // Selects the project by the description of the project found for the
                            // default value. Any failure, such as an unknown value, is swallowed
                            // and the current selection stays.
                            ddlProjects.SelectedValue = lpwebfrontend.projects.getProjectByIdOrDesc(mrFields.Get(i).DefaultValue).ProjectDescription;
                        }
                        catch (Exception) { }
                        if (mrFields.Get(i).IsRequired)
                        {
                            TRProjectname.Attributes.Add("class", "RequiredLabelBack");
                        }
                        else
                        {
                            TRProjectname.Attributes.Add("class", "LabelBack");
                        }
                        break;
                }
                // Inside the loop, so the installation-code row's class is set from the instcode
                // entry on every pass, whichever field is being handled. It falls back to
                // LabelBack when no instcode entry exists or it is not required. With no
                // configured fields the loop, and this step, does not run.
                if ((mrFields.GetByName("instcode") != null) && mrFields.GetByName("instcode").IsRequired)
                {
                    TRInstCode.Attributes.Add("class", "RequiredLabelBack");
                }
                else
                {
                    TRInstCode.Attributes.Add("class", "LabelBack");
                }
            }
        }

        /// <summary>
        /// Fills the project combo, shows any error text the fill returns, and then runs
        /// ProjectChanged so the module and code-type combos and the extra rows match the first
        /// selected project. Exceptions are only logged.
        /// </summary>
        private void FillCombos()
        {
            LPWebFrontend.LogDebug("ManReqs.FillCombos called");
            try
            {
                string err = lpwebfrontend.FillProjectCombo(ddlProjects);
                if (err != "")
                {
                    lblError.Text = err;
                    lblError.Visible = true;
                }
                ProjectChanged();
            }
            catch (Exception exc)
            {
                LPWebFrontend.LogError("Error while filling DropDownLists: ", exc);
            }
        }

        /// <summary>
        /// Cleans three text inputs in place through ValidateString, then runs the field checks in
        /// a fixed order. Each check runs only while no earlier one has failed, so at most one
        /// message shows. Fields are checked only when the settings contain them as required,
        /// except email, whose format is always checked. The installation code is skipped while the
        /// selected type item's text is "0". On error it fills lblError and returns false.
        /// </summary>
        private bool CheckInput()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckInput called");
            bool ret = true;
            string err = "";

            tbCustomername.Text = LPWebFrontend.ValidateString(tbCustomername.Text);
            tbEntrykey.Text = LPWebFrontend.ValidateString(tbEntrykey.Text);
            tbOEMname.Text = LPWebFrontend.ValidateString(tbOEMname.Text);
            
            if ((err == "") && (mrFields.GetByName("customername") != null) && (mrFields.GetByName("customername").IsRequired))
            {
                err = CheckCustomerName();
            }
            if ((err == "") && (mrFields.GetByName("projectname") != null) && (mrFields.GetByName("projectname").IsRequired))
            {
                err = CheckProjectname();
            }
            if ((err == "") && (mrFields.GetByName("entrykey") != null) && (mrFields.GetByName("entrykey").IsRequired))
            {
                err = CheckEntryKey();
            }
            if ((err == "") && (mrFields.GetByName("moduleid") != null) && (mrFields.GetByName("moduleid").IsRequired))
            {
                err = CheckModuleID();
            }
            if ((err == "") && (mrFields.GetByName("instcode") != null) && (mrFields.GetByName("instcode").IsRequired) 
                && (ddlInstCodeType.SelectedItem.Text != "0"))
            {
                err = CheckInstCode();
            }
            if ((err == "") && (mrFields.GetByName("oemname") != null) && (mrFields.GetByName("oemname").IsRequired))
            {
                err = CheckOEMName();
            }
            if (err == "")
            {
                err = CheckEmail();
            }
            
            if (err != "")
            {
                ret = false;
                lblError.Text = err;
                lblError.Visible = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns the localized "specify.field" message naming the field, or "" when the customer
        /// name is filled in.
        /// </summary>
        private string CheckCustomerName()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckCustomerName called");
            if (tbCustomername.Text == "")
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                    lblCustomername.Text.Replace(":", ""));
            }
            return "";
        }
        /// <summary>
        /// A required but empty address gives "specify.field". A non-empty address only needs to
        /// contain an '@' and a '.' somewhere, so "a@b" fails and "a.b@c" passes. An empty,
        /// optional address passes.
        /// </summary>
        private string CheckEmail()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckEmail called");
            if ((tbEmail.Text == "") && (mrFields.GetByName("email") != null) && (mrFields.GetByName("email").IsRequired))
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", 
                    lblEMail.Text.Replace(":", ""));
            }
            else if (tbEmail.Text != "")
            {
                if ((tbEmail.Text.IndexOf("@") == -1) || (tbEmail.Text.IndexOf(".") == -1))
                {
                    return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "no.valid.email.address");
                }
            }
            return "";
        }
        /// <summary>
        /// Returns "specify.field" for an empty entry key, or "" otherwise.
        /// </summary>
        private string CheckEntryKey()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckEntryKey called");
            if (tbEntrykey.Text == "")
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                    lblEntrykey.Text.Replace(":", ""));
            }
            return "";
        }
        /// <summary>
        /// Checks the main code with IsValidInstCode. For projects that allow reactivation, it also
        /// counts valid codes among the main field and the hidden value/type lists and reports text
        /// 367 when fewer than needed are valid. Any exception, such as a missing project or too
        /// few hidden values, becomes a "wrong.type" message for the code field.
        /// </summary>
        private string CheckInstCode()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckInstCode called");
            string err = "";
            int checkInstCodeCounter = 0;
            try
            {
                LpWeb.WebProject project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

                if(!LPWebFrontend.IsValidInstCode(tbInstCode.Text))
                {
                    err = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                    lblInstCode.Text.Replace(":", "") + " (" + ddlInstCodeType.SelectedValue + ")", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
                }

                if (project.AllowReactivation == true)
                {
                    ArrayList instCodeValues = LPWebFrontend.String2ArrayList(hfInstCodeInfo.Value, "#");
                    ArrayList instCodeTypes = LPWebFrontend.String2ArrayList(hfInstCodeTypeInfo.Value, "#");

                    // Values and types come from separate hidden fields and are paired by
                    // position, so differing lengths are rejected before any pairing.
                    if (instCodeValues.Count != instCodeTypes.Count)
                    {
                        err = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 367);
                    }

                    if (err == "")
                    {
                        if (project.CheckInstCodeTypes.Count > 0)
                        {
                            // Each listed type counts once when it is the selected type and the
                            // main code is valid. Otherwise every valid hidden value of that type
                            // adds one. Example: list [1,3], selected "1" with a valid main code
                            // and a valid hidden value of type 3 gives 2, which passes.
                            for (int i = 0; i < project.CheckInstCodeTypes.Count; i++)
                            {
                                if ((project.CheckInstCodeTypes[i].ToString() == ddlInstCodeType.SelectedValue) &&
                                    (LPWebFrontend.IsValidInstCode(tbInstCode.Text)))
                                {
                                    checkInstCodeCounter++;
                                }
                                else
                                {
                                    for (int j = 0; j < instCodeTypes.Count; j++)
                                    {
                                        if (project.CheckInstCodeTypes[i].ToString() == instCodeTypes[j].ToString())
                                        {
                                            if (LPWebFrontend.IsValidInstCode(instCodeValues[j].ToString()))
                                            {
                                                checkInstCodeCounter++;
                                            }
                                        }
                                    }
                                }
                            }
                            if (project.CheckInstCodeTypes.Count > checkInstCodeCounter)
                            {
                                err = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 367);
                            }
                        }
                        else
                        {
                            // Counts the main code plus the first Min−1 hidden values in order.
                            // Example: Min 3, main code valid, values "X#Y" both valid gives 3 and
                            // passes. With only "X" present, index 1 is out of range and the catch
                            // returns the wrong.type message.
                            for (int i = 0; i < project.MinIdenticalInstcodes; i++)
                            {
                                if (i == 0)
                                {
                                    if (LPWebFrontend.IsValidInstCode(tbInstCode.Text))
                                    {
                                        checkInstCodeCounter++;
                                    }
                                }
                                else
                                {
                                    if (LPWebFrontend.IsValidInstCode(instCodeValues[i - 1].ToString()))
                                    {
                                        checkInstCodeCounter++;
                                    }
                                }
                            }
                            if (project.MinIdenticalInstcodes > checkInstCodeCounter)
                            {
                                err = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 367);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                err = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                lblInstCode.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
            }
            return err;
        }
        /// <summary>
        /// An empty selected module value gives the "specify.field" message naming the module
        /// label.
        /// </summary>
        private string CheckModuleID()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckModuleID called");
            if (ddlModules.SelectedValue == "")
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                    lblModuleID.Text.Replace(":", ""));
            }
            return "";
        }
        private string CheckOEMName()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckOEMName called");
            if (tbOEMname.Text == "")
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                    lblOEMname.Text.Replace(":", ""));
            }
            return "";
        }
        /// <summary>
        /// An empty selected project value gives the "specify.field" message naming the project
        /// label.
        /// </summary>
        private string CheckProjectname()
        {
            LPWebFrontend.LogDebug("ManReqs.CheckProjectname called");
            if (ddlProjects.SelectedValue == "")
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field",
                    lblProjectname.Text.Replace(":", ""));
            }
            return "";
        }
        
        /// <summary>
        /// Runs before any event handler. It reads the frontend from Session, resets the message
        /// labels, and sends users to the login page when the username is empty or the check
        /// throws, for example because the session entries are gone. Users without CanCreateKeys go
        /// to the tools page with access=denied. Allowed users get the tabs, the sidebar and the
        /// field settings, and then either a first-visit fill or a rebuild of the dynamic rows.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
            lblError.Visible = false;
            lblInfo.Visible = false;
            lblError.Text = "";

            bool isAccessed = true;

            try
            {
                if (Session["Username"].ToString() == "")
                {
                    Server.Transfer("Login.aspx?timeout=true");
                }
                else
                {
                    if (lpwebfrontend.userloggedin.CanCreateKeys == false)
                    {
                        isAccessed = false;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Server.Transfer ends the request by raising ThreadAbortException. Rethrowing
                // keeps the general catch below from treating that as a failure and transferring
                // again.
                throw;
            }
            catch (Exception)
            {
                Server.Transfer("Login.aspx?timeout=true");
            }
            LPWebFrontend.LogPaging("LPWASManuallyRequests.aspx");

            if (isAccessed == true)
            {

                tabs.Initialize(LPWASTabulators.Scope_Tools);
                sidebar.Initialize(lpwebfrontend.ToolsMenu);

                // The field settings are loaded once per session from
                // pagecontent/ManuallyRequests.xml in the session language and reused on later
                // requests.
                if (!(Session["ManuallyRequestFields"] is ManuallyRequestFields))
                {
                    Session.Add("ManuallyRequestFields", new ManuallyRequestFields(Server.MapPath("pagecontent/ManuallyRequests.xml"),
                        lpwebfrontend.Language));
                }
                mrFields = Session["ManuallyRequestFields"] as ManuallyRequestFields;

                if (!IsPostBack)
                {
                    FillLabels();
                    FillCombos();
                    if (mrFields != null)
                    {
                        DesignForm();
                    }
                }

                else
                {
                    // Dynamically added rows are not kept by view state, so they are rebuilt on
                    // each postback. This also recomputes hfInstCodeTypeInfo before the click
                    // handlers, which run after Page_Load, read it.
                    InstCodeTypeChanged();
                }
            }
            else
            {
                LPWebFrontend.LogDebug("Access Denied!");
                Server.Transfer("LPWASTools.aspx?access=denied");
            }
        }

		/// <summary>
		/// Rebuilds the form for the newly chosen project through ProjectChanged, which clears the
		/// text inputs.
		/// </summary>
		protected void ddlProjects_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            LPWebFrontend.LogAction("ManReqs.ProjectChanged called");
		    ProjectChanged();
		}

        /// <summary>
        /// Rebuilds the extra installation-code rows and hidden type list for the newly chosen
        /// type.
        /// </summary>
        protected void ddlInstCodeType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LPWebFrontend.LogAction("ManReqs.InstCodeTypeChanged called");
            InstCodeTypeChanged();
        }

		/// <summary>
		/// Validates and sends the request through Send, guarded by iRequestCount, which is
		/// incremented after the call.
		/// </summary>
		protected void lbSave_Click(object sender, System.EventArgs e)
		{
            LPWebFrontend.LogAction("ManReqs.Send called");
			if (iRequestCount == 0)
			{
				Send();
				iRequestCount++;
			}
		}

		/// <summary>
		/// Leaves the page for the tools page without sending anything.
		/// </summary>
		protected void lbCancel_Click(object sender, System.EventArgs e)
		{
            LPWebFrontend.LogAction("ManReqs.Cancel called");
			Server.Transfer("LPWASTools.aspx");
		}
    }
}
