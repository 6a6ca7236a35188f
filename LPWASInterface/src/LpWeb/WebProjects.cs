using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Xml;

using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// One module of a project: its ID, its type ("1".."6") and its description.
	/// </summary>
	public class WebModule
	{
		public string ModuleID = "";
		public string ModuleType = "1";
		public string Description = "";
	}

	/// <summary>
	/// The modules of a project, looked up by module ID.
	/// </summary>
	public class WebModules : ArrayList
	{
		public WebModule this[string moduleID]
		{
			get
			{
				foreach(WebModule m in this)
				{
					if(m.ModuleID == moduleID)
						return m;
				}
				return null;
			}
		}
	}

	/// <summary>
	/// One project of the service configuration (App_Data/LPWASProjects.xml).
	/// </summary>
	public class WebProject
	{
		public string ProjectID = "";
		public string ProjectDescription = "";
		public string Manufacturers = "";
		public string GeneratorPath = "";
		public string GeneratorApp = "";
		public string GeneratorConfig = "";
		public int TicketValidMinutes = 10;
		public bool StoreKey = true;
		public bool AllowReactivation = true;
		public bool IgnoreLocalInstCodes = false;
		public int MinIdenticalInstcodes = 1;
		public int NumberOfKeysToDisplay = 1;
		public int NoOfAllowedKeyOccur = 3;
		public int NoOfAllowedEntryOccur = 3;
		/// <summary>installation-code types (boxed int, 1-based positions in a request's InstCodes)</summary>
		public ArrayList InstCodeTypes = new ArrayList();
		/// <summary>installation-code types that are only checked</summary>
		public ArrayList CheckInstCodeTypes = new ArrayList();
		public WebModules Modules = new WebModules();

		public ArrayList InstCodes
		{
			get{return InstCodeTypes;}
		}
		public ArrayList CheckInstCodes
		{
			get{return CheckInstCodeTypes;}
		}

		/// <summary>
		/// default MaxTries of an activation of the given key type (SWConst.myKeyType)
		/// </summary>
		public int getMaxTries(int keyType)
		{
			return keyType == 1 ? NoOfAllowedKeyOccur : NoOfAllowedEntryOccur;
		}

		public WebProject(XmlElement e)
		{
			ProjectID			= e.GetAttribute("id");
			ProjectDescription	= e.GetAttribute("description");
			Manufacturers		= e.GetAttribute("manufacturers");
			GeneratorPath		= e.GetAttribute("generatorpath");
			if(GeneratorPath != "" && !Path.IsPathRooted(GeneratorPath))
				GeneratorPath = Path.Combine(HttpRuntime.AppDomainAppPath ?? "", GeneratorPath);
			GeneratorApp		= e.GetAttribute("generatorapp");
			GeneratorConfig		= e.GetAttribute("generatorconfig");
			TicketValidMinutes	= toInt(e, "ticketvalidminutes", TicketValidMinutes);
			StoreKey			= !SWUtil.isStrNo(e.GetAttribute("storekey"));
			AllowReactivation	= !SWUtil.isStrNo(e.GetAttribute("allowreactivation"));
			IgnoreLocalInstCodes = SWUtil.isStrYes(e.GetAttribute("ignorelocalinstcodes"));
			MinIdenticalInstcodes = toInt(e, "minidenticalinstcodes", MinIdenticalInstcodes);
			NumberOfKeysToDisplay = toInt(e, "numberofkeystodisplay", NumberOfKeysToDisplay);
			NoOfAllowedKeyOccur	= toInt(e, "noofallowedkeyoccur", NoOfAllowedKeyOccur);
			NoOfAllowedEntryOccur = toInt(e, "noofallowedentryoccur", NoOfAllowedEntryOccur);
			toList(e.GetAttribute("instcodes"), InstCodeTypes);
			toList(e.GetAttribute("checkinstcodes"), CheckInstCodeTypes);
			foreach(XmlElement m in e.GetElementsByTagName("module"))
			{
				WebModule wm	= new WebModule();
				wm.ModuleID		= m.GetAttribute("id");
				wm.ModuleType	= m.GetAttribute("type");
				wm.Description	= m.GetAttribute("description");
				Modules.Add(wm);
			}
		}

		private static int toInt(XmlElement e, string name, int def)
		{
			int i;
			return Int32.TryParse(e.GetAttribute(name), out i) ? i : def;
		}

		private static void toList(string s, ArrayList list)
		{
			foreach(string t in s.Split(';'))
			{
				if(t.Trim() != "")
					list.Add(Convert.ToInt32(t.Trim()));
			}
		}
	}

	/// <summary>
	/// The projects of the service configuration.
	/// </summary>
	public class WebProjects : ArrayList
	{
		public static string ConfigFile
		{
			get{return Path.Combine(HttpRuntime.AppDomainAppPath ?? "", "App_Data/LPWASProjects.xml");}
		}

		public WebProjects()
		{
		}

		/// <summary>
		/// reads the projects from the configuration file
		/// </summary>
		public WebProjects(string configFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(configFile);
			foreach(XmlElement e in doc.GetElementsByTagName("project"))
				Add(new WebProject(e));
		}

		public new WebProject this[int index]
		{
			get{return (WebProject)base[index];}
		}

		/// <summary>
		/// the project with this ID, or null
		/// </summary>
		public WebProject findProject(string projectID)
		{
			foreach(WebProject p in this)
			{
				if(p.ProjectID == projectID)
					return p;
			}
			return null;
		}

		public WebProject getProject(string projectID)
		{
			return findProject(projectID);
		}

		/// <summary>
		/// the project with this ID or description; throws when there is none
		/// </summary>
		public WebProject getProjectByIdOrDesc(string idOrDescription)
		{
			foreach(WebProject p in this)
			{
				if(p.ProjectID == idOrDescription || p.ProjectDescription == idOrDescription)
					return p;
			}
			throw new ArgumentException("unknown project: " + idOrDescription);
		}
	}
}
