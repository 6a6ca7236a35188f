using System;

namespace LPWASInterface
{
	/// <summary>
	/// Constants of the licence view (LicenseView).
	/// </summary>
	public class LPConstants
	{
		/// <summary>
		/// Language text ids of the licence view.
		/// </summary>
		public enum LPLanguageTextID
		{
			LP_TEXTID_LICENSEVIEW_TITLE = 390,
			LP_TEXTID_LICENSEVIEW_LICINFO = 391,
			LP_TEXTID_LICENSEVIEW_MODULEINFO = 392,
			LP_TEXTID_LICENSEVIEW_CONFIGINFO = 393,
			LP_TEXTID_LPTOOLS_KEYS_PRODUCTNAME = 394,
			LP_TEXTID_LPTOOLS_KEYS_KEY = 395,
			LP_TEXTID_LICENSEVIEW_LVSNAME = 396,
			LP_TEXTID_LICENSEVIEW_INFORMATION = 397,
			LP_TEXTID_LICENSEVIEW_LICKEYINFO = 398,
			LP_TEXTID_LICENSEVIEW_MODULEKEYINFO = 399,
			LP_TEXTID_LICENSEVIEW_MODULEUSERINFO = 400
		}

		/// <summary>
		/// Part types of a licence value set (tblLicValuePart.Parttype).
		/// </summary>
		public enum LPLVSPart
		{
			LP_LVS_PART_LICENSE = 1,
			LP_LVS_PART_KEYS = 2,
			LP_LVS_PART_LICENSEDATA = 3,
			LP_LVS_PART_USERS = 4
		}

		/// <summary>
		/// Group types of a licence value set (tblLicValueGroup.Grouptype).
		/// </summary>
		public enum LPLVSGroup
		{
			LP_LVS_GROUP_CONFIGURATION = 1,
			LP_LVS_GROUP_LICENSEDATA = 2,
			LP_LVS_GROUP_MODULE = 3
		}
	}
}
