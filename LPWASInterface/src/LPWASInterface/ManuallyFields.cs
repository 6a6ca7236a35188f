using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Xml;

using LpWeb;
using PelteLin.NET;

namespace LPWASInterface
{
	/// <summary>
	/// One field of a manual form: its name, its caption in the language, its default and whether
	/// it must be filled in.
	/// </summary>
	public class ManuallyField
	{
		public string Name = "";
		public string DisplayValue = "";
		public string DefaultValue = "";
		public bool IsRequired = false;
	}

	/// <summary>
	/// The field definitions of a manual form, read from a file of App_Data:
	/// &lt;fields&gt;&lt;field name="entrykey" required="yes" default=""&gt;&lt;caption language="en"&gt;Entry key&lt;/caption&gt;...&lt;/field&gt;...&lt;/fields&gt;
	/// A field without a caption in the language takes its first caption.
	/// </summary>
	public class ManuallyFields : ArrayList
	{
		/// <summary>
		/// reads the file of xmlPath's name in App_Data (kept out of the served folders), whatever
		/// folder the page names; a file that can't be read gives no fields
		/// </summary>
		public ManuallyFields(string xmlPath, string language)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(Path.Combine(HttpRuntime.AppDomainAppPath ?? "", "App_Data", Path.GetFileName(xmlPath)));
				foreach(XmlElement e in doc.GetElementsByTagName("field"))
				{
					ManuallyField f = new ManuallyField();
					f.Name = e.GetAttribute("name");
					f.DefaultValue = e.GetAttribute("default");
					f.IsRequired = SWUtil.isStrYes(e.GetAttribute("required"));
					XmlNode caption = e.SelectSingleNode("caption[@language='" + language + "']") ?? e.SelectSingleNode("caption");
					f.DisplayValue = caption == null ? f.Name : caption.InnerText;
					Add(f);
				}
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Field definitions '" + xmlPath + "' could not be read: ", ex);
			}
		}

		public ManuallyField Get(int index)
		{
			return (ManuallyField)this[index];
		}

		/// <summary>
		/// the field of the name (any case), or null
		/// </summary>
		public ManuallyField GetByName(string name)
		{
			foreach(ManuallyField f in this)
			{
				if(String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
					return f;
			}
			return null;
		}
	}

	/// <summary>
	/// The fields of the manual activation page (App_Data/ManuallyActivations.xml).
	/// </summary>
	public class ManuallyActivationFields : ManuallyFields
	{
		public ManuallyActivationFields(string xmlPath, string language) : base(xmlPath, language)
		{
		}

		/// <summary>
		/// the field of the name; a field the file does not define is optional
		/// </summary>
		public ManuallyField Get(string name)
		{
			ManuallyField f = GetByName(name);
			if(f == null)
			{
				f = new ManuallyField();
				f.Name = f.DisplayValue = name;
			}
			return f;
		}
	}

	/// <summary>
	/// The fields of the manual request page (App_Data/ManuallyRequests.xml).
	/// </summary>
	public class ManuallyRequestFields : ManuallyFields
	{
		public ManuallyRequestFields(string xmlPath, string language) : base(xmlPath, language)
		{
		}
	}
}
