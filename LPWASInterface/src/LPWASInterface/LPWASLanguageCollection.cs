using System;
using MKLanguageCollection;

namespace LPWASInterface
{
	/// <summary>
	/// The error messages of the site. A message's template is the text of the language file
	/// whose id is the key (e.g. "specify.field"), with {0}, {1}, ... for the arguments.
	/// </summary>
	public class LPWASLanguageCollection
	{
		/// <summary>
		/// The message for the key in the language with the arguments filled in; the key itself
		/// when the file has no such text.
		/// </summary>
		public static string getErrorText(string language, string key, params string[] args)
		{
			string template = LanguageCollection.getText(language, key);
			if (template == "")
				return key;
			try
			{
				return String.Format(template, args);
			}
			catch (FormatException)
			{
				return template;
			}
		}
	}
}
