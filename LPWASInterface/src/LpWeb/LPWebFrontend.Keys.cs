using System;
using System.Collections;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

using LPWASInterface;
using MKLanguageCollection;

namespace LpWeb
{
	/// <summary>
	/// The helpers of the key generation (LPWASALGInterface) and the key pages.
	/// </summary>
	public partial class LPWebFrontend
	{
		/// <summary>
		/// the module list of the manual activation page, which its Ajax calls refill and select in
		/// </summary>
		public DropDownList ddlModules;

		/// <summary>
		/// fills the list with the project's modules, the module ID as value; the text is
		/// "ID - Description" with withDescription, else the ID
		/// </summary>
		public void FillModuleCombo(DropDownList ddl, WebProject project, bool withDescription)
		{
			ddl.Items.Clear();
			foreach(WebModule m in project.Modules)
				ddl.Items.Add(new ListItem(withDescription && m.Description != "" ? m.ModuleID + " - " + m.Description : m.ModuleID, m.ModuleID));
		}

		/// <summary>
		/// refills the list with the project's modules (FillModuleCombo) for the page's script
		/// </summary>
		/// <returns>the items' texts, each escaped as a URI component and separated by '|', the
		/// preselected one first; the value of an item is its text up to " - "</returns>
		public string DetermineModules(WebProject project, DropDownList ddl, bool withDescription)
		{
			FillModuleCombo(ddl, project, withDescription);
			string[] texts = new string[ddl.Items.Count];
			for(int i = 0; i < texts.Length; i++)
				texts[i] = Uri.EscapeDataString(ddl.Items[i].Text);
			return String.Join("|", texts);
		}

		public string DetermineModules(WebProject project, DropDownList ddl)
		{
			return DetermineModules(project, ddl, false);
		}

		/// <summary>
		/// fills the list with the project's installation-code types (text and value the type
		/// number); addNone puts a type "0" (no specific type) first, showCheckInstCodes adds the
		/// types that are only checked, withoutValue leaves the values empty
		/// </summary>
		public void FillInstCodeCombo(DropDownList ddl, WebProject project, bool addNone, bool showCheckInstCodes, bool withoutValue)
		{
			LPWASInstCodeTypes types = new LPWASInstCodeTypes();
			types.ReadInstCodeTypes(project, showCheckInstCodes);
			ddl.Items.Clear();
			if(addNone)
				ddl.Items.Add(new ListItem("0", withoutValue ? "" : "0"));
			for(int i = 0; i < types.Count; i++)
				ddl.Items.Add(withoutValue ? types[i].AsListItemWithoutValue : types[i].AsListItem);
		}

		/// <summary>
		/// the installation-code types that are bound to the local machine, skipped for projects
		/// with IgnoreLocalInstCodes: the ';'-list of the AppSetting LocalInstCodes (none if unset)
		/// </summary>
		public static ArrayList ListOfLocalInstCodes
		{
			get{return String2ArrayList(ConfigurationManager.AppSettings["LocalInstCodes"], ";");}
		}

		/// <summary>
		/// an installation code is 8 upper-case letters or digits
		/// </summary>
		public static bool IsValidInstCode(string instCode)
		{
			return instCode != null && Regex.IsMatch(instCode, "^[A-Z0-9]{8}$");
		}

		/// <summary>
		/// the key to store from the key generator's output ("KEY&lt;br/&gt;..."): its first line
		/// </summary>
		public static string AcquireKey(string keys)
		{
			foreach(string line in (keys ?? "").Split(new string[] {"<br/>"}, StringSplitOptions.RemoveEmptyEntries))
			{
				if(line.Trim() != "")
					return line.Trim();
			}
			return "";
		}

		/// <summary>
		/// the text of a return code of the service (LpWebErrorCodes); the texts are the same for
		/// every request type
		/// </summary>
		public static string GetRequestResultString(string returnCode, int requestType)
		{
			int id;
			switch(returnCode)
			{
				case "3001": id = 502; break;
				case "3002": id = 503; break;
				case "3003": id = 504; break;
				case "3004": id = 505; break;
				case "3005": id = 506; break;
				case "3006": id = 507; break;
				case "3007": id = 508; break;
				case "3008": id = 509; break;
				case "3009": id = 510; break;
				case "3011": id = 511; break;
				case "3012": id = 512; break;
				case "3013": id = 513; break;
				case "3014": id = 514; break;
				default: id = 515; break;
			}
			return LanguageCollection.getTextForID(DefaultLanguage, id) + " (" + returnCode + ")";
		}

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
