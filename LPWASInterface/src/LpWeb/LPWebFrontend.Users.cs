using System;
using System.Collections;
using System.Globalization;

namespace LpWeb
{
	/// <summary>
	/// The members the user administration pages use: display fields, dates, lists as text.
	/// </summary>
	public partial class LPWebFrontend
	{
		/// <summary>
		/// to be called when a user's display fields were saved; the View &amp; Modify column lists
		/// are built from them on every use (ActivationFields, RequestFields), so none is kept to drop
		/// </summary>
		public void DisplayFieldsChanged()
		{
			LogDebug("DisplayFieldsChanged called");
		}

		/// <summary>
		/// the date in the logged-in user's date format
		/// </summary>
		public string GetFormatedDateString(DateTime date)
		{
			string dateFormat = luUserLoggedIn == null ? "" : luUserLoggedIn.DateFormat;
			return date.ToString(LPWASDataManipulation.DotNetDateFormat(dateFormat), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// the items as text, joined by the separator: 39, 35 and ";" give "39;35"
		/// </summary>
		public static string ArrayList2String(ArrayList list, string separator)
		{
			string[] items = new string[list.Count];
			for(int i = 0; i < list.Count; i++)
				items[i] = Convert.ToString(list[i]);
			return String.Join(separator, items);
		}

		/// <summary>
		/// the parts of the text between the separators: "a;b;;c" gives a, b, "" and c; an empty
		/// text or null gives an empty list, a trailing separator no empty last item
		/// </summary>
		public static ArrayList String2ArrayList(string text, string separator)
		{
			ArrayList list = new ArrayList();
			if(String.IsNullOrEmpty(text))
				return list;
			list.AddRange(text.Split(new string[] {separator}, StringSplitOptions.None));
			if(text.EndsWith(separator))
				list.RemoveAt(list.Count - 1);
			return list;
		}
	}
}
