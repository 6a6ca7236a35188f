using System;

using MKLanguageCollection;
using ZaldeTro;

namespace LpWeb
{
	/// <summary>
	/// The translators of DB values into display values that the grids and detail pages use.
	/// </summary>
	public class LPWASDataManipulation
	{
		public string Language;
		public string UserDateFormat;
		/// <summary>a date in the user's date format</summary>
		public ManipulationField Date;
		/// <summary>a bit as the image yes.gif or no.gif</summary>
		public ManipulationField YesNo;
		public ManipulationField IsLocked;
		public ManipulationField KeyType;
		public ManipulationField RequestType;
		/// <summary>a request's result, with the history's result when that differs</summary>
		public ManipulationField RequestResult;
		public ManipulationField HistoryResult;

		public LPWASDataManipulation(string language, string userDateFormat)
		{
			Language		= language;
			UserDateFormat	= userDateFormat;

			Date = new ManipulationField("Date", "Date");
			Date.DateFormat = DotNetDateFormat(userDateFormat) + " HH:mm:ss";

			YesNo = new ManipulationField("YesNo", "YesNo");
			IsLocked = new ManipulationField("IsLocked", "IsLocked");
			foreach(string t in new string[] {"True", "1"})
			{
				YesNo.Add(t, "yes.gif", Text(401));
				IsLocked.Add(t, Text(401));
			}
			foreach(string f in new string[] {"False", "0"})
			{
				YesNo.Add(f, "no.gif", Text(402));
				IsLocked.Add(f, Text(402));
			}

			KeyType = new ManipulationField("Keytype", "Keytype");
			KeyType.Add("1", Text(173));
			KeyType.Add("2", Text(174));
			KeyType.Add("3", Text(410));

			RequestType = new ManipulationField("Requesttype", "Requesttype");
			for(int i = 1; i <= 7; i++)
				RequestType.Add(i.ToString(), Text(402 + i));

			RequestResult = new ManipulationField("Result", "Result", "tblHistory_Result");
			RequestResult.Add("0", Text(411));
			RequestResult.Add("3009", Text(412));
			HistoryResult = new ManipulationField("tblHistory_Result", "tblHistory_Result");
			HistoryResult.Add("0", Text(411));
			HistoryResult.Add("101", Text(413));
			HistoryResult.Add("102", Text(414));
			HistoryResult.Add("103", Text(415));
			RequestResult.Add("101", Text(413));
			RequestResult.Add("102", Text(414));
			RequestResult.Add("103", Text(415));
		}

		private string Text(int id)
		{
			return LanguageCollection.getTextForID(Language, id);
		}

		/// <summary>
		/// the user's date format (DD/MM/YYYY, MM/DD/YYYY, DD.MM.YYYY) as a .NET format
		/// </summary>
		public static string DotNetDateFormat(string userDateFormat)
		{
			if(String.IsNullOrEmpty(userDateFormat))
				userDateFormat = "DD/MM/YYYY";
			return userDateFormat.Replace("DD", "dd").Replace("YYYY", "yyyy");
		}
	}
}
