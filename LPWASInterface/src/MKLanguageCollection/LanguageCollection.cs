using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;

namespace MKLanguageCollection
{
	/// <summary>
	/// One language of the language file: its tag (the value kept in tblUser.Language), the name
	/// shown in the language lists and its texts, keyed by the id attribute.
	/// </summary>
	public class LanguageItem
	{
		public string TagName = "";
		public string Name = "";
		public Hashtable Texts = new Hashtable();
	}

	/// <summary>
	/// The languages of the language file in the file's order.
	/// </summary>
	public class LanguageItems : CollectionBase
	{
		/// <summary>
		/// The language at an index.
		/// </summary>
		public LanguageItem this[int index]
		{
			get { return (LanguageItem)List[index]; }
		}

		/// <summary>
		/// Adds a language at the end.
		/// </summary>
		public void Add(LanguageItem item)
		{
			List.Add(item);
		}
	}

	/// <summary>
	/// The texts of the site in the languages of the language file (AppSetting "languagefile",
	/// a path relative to the application root). The first language stands in for an unknown
	/// language tag and for a text that a language lacks.
	/// </summary>
	public static class LanguageCollection
	{
		private static LanguageItems languages = new LanguageItems();
		private static bool bRead = false;

		/// <summary>
		/// The languages of the file. The file is read on first use when no page has read it yet.
		/// </summary>
		public static LanguageItems Languages
		{
			get
			{
				if (!bRead)
				{
					try
					{
						ReadLanguageFile(ConfigurationManager.AppSettings["languagefile"]);
					}
					catch (Exception)
					{
						bRead = true;
					}
				}
				return languages;
			}
		}

		/// <summary>
		/// Reads the language file: &lt;languages&gt;&lt;language tag="" name=""&gt;&lt;text id=""&gt;...
		/// Throws when the file can't be read.
		/// </summary>
		public static void ReadLanguageFile(string path)
		{
			if (!Path.IsPathRooted(path))
				path = Path.Combine(HttpRuntime.AppDomainAppPath ?? "", path);
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			LanguageItems list = new LanguageItems();
			foreach (XmlElement eLanguage in doc.DocumentElement.SelectNodes("language"))
			{
				LanguageItem item = new LanguageItem();
				item.TagName = eLanguage.GetAttribute("tag");
				item.Name = eLanguage.GetAttribute("name");
				foreach (XmlElement eText in eLanguage.SelectNodes("text"))
					item.Texts[eText.GetAttribute("id")] = eText.InnerText;
				list.Add(item);
			}
			languages = list;
			bRead = true;
		}

		/// <summary>
		/// The text with the id in the language; "" when no language file is loaded.
		/// </summary>
		public static string getTextForID(string language, int id)
		{
			return getText(language, id.ToString());
		}

		/// <summary>
		/// The text with the key (a text id or an error key) in the language, else in the first
		/// language, else "".
		/// </summary>
		internal static string getText(string language, string key)
		{
			LanguageItems list = Languages;
			foreach (LanguageItem item in list)
			{
				if (String.Equals(item.TagName, language, StringComparison.OrdinalIgnoreCase) && item.Texts.ContainsKey(key))
					return (string)item.Texts[key];
			}
			if (list.Count > 0 && list[0].Texts.ContainsKey(key))
				return (string)list[0].Texts[key];
			return "";
		}

		/// <summary>
		/// The tag of the first browser language (Accept-Language) that the file holds, matched by
		/// the whole tag or its first part ("en-GB" finds "en"); otherwise language.
		/// </summary>
		public static string GetDefaultLanguageFromBrowser(HttpRequest request, string language)
		{
			if (request.UserLanguages == null)
				return language;
			foreach (string entry in request.UserLanguages)
			{
				string tag = entry.Split(';')[0].Trim();
				foreach (LanguageItem item in Languages)
				{
					if (String.Equals(item.TagName, tag, StringComparison.OrdinalIgnoreCase)
						|| String.Equals(item.TagName, tag.Split('-')[0], StringComparison.OrdinalIgnoreCase))
						return item.TagName;
				}
			}
			return language;
		}
	}
}
