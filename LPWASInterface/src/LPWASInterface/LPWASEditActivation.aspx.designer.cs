using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LPWASInterface
{
	/// <summary>
	/// The controls of LPWASEditActivation.aspx.
	/// </summary>
	public partial class LPWASEditActivation
	{
		protected LPWASHeader header;
		protected LPWASTabulators tabs;
		protected LPWASSidebar sidebar;
		protected Image ImageView;
		protected Label LabelViewHeader;
		protected Label lblError;
		protected Label lblProjectname;
		protected Label lblProjectnameTxt;
		protected Label lblModuleId;
		protected Label lblModuleIdTxt;
		protected Label lblKeytype;
		protected Label lblKeytypeTxt;
		protected Label lblTheKey;
		protected Label lblTheKeyTxt;
		protected Label lblTries;
		protected Label lblTriesTxt;
		protected Label lblMaxTries;
		protected TextBox tbMaxTries;
		protected Label lblIsLocked;
		protected CheckBox chkIsLocked;
		protected Label lblCheckLicenceDays;
		protected TextBox tbCheckLicenceDays;
		protected Label lblCancelCheck;
		protected CheckBox chkCancelCheckLic;
		protected Label lblNotice;
		protected TextBox tbNotice;
		protected Label lblExternalGroup;
		protected Label lblExternalGroupTxt;
		protected Label lblExternalId;
		protected Label lblExternalIdTxt;
		protected Label lblCustomernameAct;
		protected Label lblCustomernameActTxt;
		protected Label lblEmailAct;
		protected HyperLink hlEmailAct;
		protected Label lblModified;
		protected HyperLink hlModifiedBy;
		protected Label lblModifiedTxt;
		protected Label lblCreated;
		protected HyperLink hlCreatedBy;
		protected Label lblCreatedTxt;
		protected LinkButton lbSave;
		protected LinkButton lbCancel;
		protected HtmlTableRow TRCheckDeactGrid;
		protected Label LabelStatusCD;
		protected GridView GridViewCheckDeactivate;
		protected HtmlTableRow TRRequestGrid;
		protected Label LabelStatusRequests;
		protected GridView GridViewRequests;
		protected HiddenField hfIdWASActivation;
		protected HiddenField hfPageCount;
		protected HtmlForm FormEditActivation;
	}
}
