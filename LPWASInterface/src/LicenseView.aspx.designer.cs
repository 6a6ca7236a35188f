using System.Web.UI.WebControls;

/// <summary>
/// The controls of LicenseView.aspx and its typed master page.
/// </summary>
public partial class LicenseView
{
    protected Label lblHeader;
    protected Label lblInformation;
    protected Label lblProductname;
    protected Label lblProductnameTxt;
    protected Label lblKey;
    protected Label lblKeyTxt;
    protected Label lblLVSName;
    protected Label lblLVSNameTxt;
    protected HiddenField hfId;
    protected Label lblLicHeader;
    protected SqlDataSource dsLicenseView;
    protected DataGrid dgLicenseView;
    protected Label lblLicKeys;
    protected SqlDataSource dsLicenseKeys;
    protected DataGrid dgLicenseKeys;
    protected Label lblConfigHeader;
    protected SqlDataSource dsConfiguration;
    protected DataGrid dgConfiguration;
    protected Label lblModuleHeader;
    protected SqlDataSource dsModules;
    protected DataGrid dgModules;
    protected Label lblModuleDetailHeader;
    protected SqlDataSource dsModuleDetail;
    protected DataGrid dgModuleDetail;
    protected Label lblModuleDetailKeysHeader;
    protected SqlDataSource dsModuleDetailKeys;
    protected DataGrid dgModuleDetailKeys;
    protected Label lblModuleDetailUserssHeader;
    protected SqlDataSource dsModuleDetailUsers;
    protected DataGrid dgModuleDetailUsers;

    public new AS3 Master
    {
        get { return (AS3)base.Master; }
    }
}
