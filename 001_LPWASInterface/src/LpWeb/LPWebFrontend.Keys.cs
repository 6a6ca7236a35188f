using System;
using System.Configuration;

namespace LpWeb
{
	/// <summary>
	/// The helpers of the key generation (LPWASALGInterface) and the key pages.
	/// </summary>
	public partial class LPWebFrontend
	{
		/// <summary>
		/// the module ID of a module list item, written "ID" or "ID - Description"
		/// </summary>
		public static string AcquireModuleID(string module)
		{
			int i = (module ?? "").IndexOf(" - ");
			return (i < 0 ? module ?? "" : module.Substring(0, i)).Trim();
		}

		/// <summary>
		/// the ';'-terminated installation codes, one per AppSetting NumberOfInstCodes, with instCode in
		/// the slot of its type: ("AB", "2") with 3 gives ";AB;;", type "0" gives empty slots only
		/// </summary>
		public static string InstCodeString(string instCode, string instCodeType)
		{
			string s = "";
			int type = Convert.ToInt32(instCodeType);
			for(int i = 1; i <= Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]); i++)
				s += (i == type ? instCode : "") + ";";
			return s;
		}

		/// <summary>
		/// the text as the body of a mailto link
		/// </summary>
		public static string String2EmailBody(string text)
		{
			return DraveMex.clValidate.ValidateEmailBody(text);
		}
	}
}
