using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

using BrimeVik;
using LPWASInterface;
using ZaldeTro;

namespace LpWeb
{
	/// <summary>
	/// The members the report pages use: the report grids' columns, their search helpers and what
	/// LPWASReport hands over to LPWASGenerateReport.
	/// </summary>
	public partial class LPWebFrontend
	{
		/// <summary>iReport: the reports LPWASGenerateReport prints with ReportActivations.rep</summary>
		public const int REPORT_ACTIVATIONS = 1, REPORT_REACTIVATIONS = 11, REPORT_REUSED_ACTIVATIONS = 12;
		/// <summary>iReport: the address list</summary>
		public const int REPORT_ADRESS_LIST = 2;

		/// <summary>
		/// the report LPWASReport.aspx shows last (its REPORT_* numbers, 0 none)
		/// </summary>
		public int iReport;
		/// <summary>the SQL of the report grid last filled</summary>
		public string SQL4Export = "";
		/// <summary>the last error of the PDF export (LPWASGenerateReport)</summary>
		public string ErrorString = "";
		/// <summary>the date of the calendar that LPWASReport.GetCalendarDate hands out once</summary>
		public string sAjaxDate = "";

		private LPWASReportDataCollection rdcReportCollection = new LPWASReportDataCollection();
		private DataFields dfDataFields4Report;

		/// <summary>
		/// the reports opened in this session, by the ID LPWASGenerateReport.aspx?id= names
		/// </summary>
		public LPWASReportDataCollection ReportCollection
		{
			get{return rdcReportCollection;}
		}

		/// <summary>
		/// the columns of the report grid last filled; LPWASGenerateReport reads them as DataFields4Report
		/// </summary>
		public DataFields DataFields4Export
		{
			set{dfDataFields4Report = value;}
		}

		/// <summary>
		/// the columns of DataFields4Export, every one kept, captioned with the names the report
		/// templates' fill methods look up: the column's name, but "MaxRequestTime" for the request
		/// time and "Entrykey" for a request's key of ReportActivations.rep, and in the request templates "tblWASRequest_" before module,
		/// e-mail, project and result and an activation's entry key as TheKey
		/// </summary>
		public DataFields DataFields4Report
		{
			get
			{
				DataFields fields = new DataFields();
				for(int i = 0; dfDataFields4Report != null && i < dfDataFields4Report.Count; i++)
				{
					DataField df = dfDataFields4Report.Get(i);
					string caption = df.Field;
					if(iReport == REPORT_ACTIVATIONS || iReport == REPORT_REACTIVATIONS || iReport == REPORT_REUSED_ACTIVATIONS)
						caption = caption == "RequestTime" ? "MaxRequestTime" : caption == "TheKey" ? "Entrykey" : caption;
					else if(iReport != REPORT_ADRESS_LIST && Array.IndexOf(new string[] {"ModuleID", "eMail", "Projectname", "Result"}, caption) >= 0)
						caption = "tblWASRequest_" + caption;
					else if(iReport != REPORT_ADRESS_LIST && caption == "Entrykey")
						caption = "TheKey";
					DataField copy = new DataField(caption, df.Field, df.ControlType, df.DataType);
					if(df.Manipulate)
						copy.ManipulationData = df.ManipulationData;
					fields.Add(copy);
				}
				return fields;
			}
		}

		/// <summary>
		/// the columns of the activation reports (the fields of LPWASReport's activation SQL), each
		/// row linked to LPWASEditActivation.aspx with its info box
		/// </summary>
		public DataFields ActivationFields4Report
		{
			get{return ReportFields("idWASActivation", "LPWASEditActivation.aspx", "39:Entrykey", "85:Projectname", "46:ModuleID",
				"37:Keytype", "35:IsLocked", "70:Tries", "36:MaxTries", "71:CheckLicenceDays", "100:RequestTime", "87:ExternalGroup",
				"88:ExternalID", "89:Created");}
		}

		/// <summary>
		/// the columns of the request reports, each row linked to LPWASEditRequest.aspx with its info
		/// box; the history's result hidden (the result column shows it)
		/// </summary>
		public DataFields RequestFields4Report
		{
			get
			{
				DataFields fields = ReportFields("idWASRequest", "LPWASEditRequest.aspx", "39:TheKey", "85:Projectname", "46:ModuleID",
					"38:Customername", "45:eMail", "44:LicenceID", "68:Requesttype", "69:Result", "100:RequestTime", "47:IPAddress");
				DataField history = new DataField("tblHistory_Result", "tblHistory_Result", DataField.ControlType_Textfield, TypeCode.String, false, false);
				history.ManipulationData = DataManipulation.HistoryResult;
				fields.Add(history);
				return fields;
			}
		}

		/// <summary>
		/// the hidden id (requested, so it is the links' {0}) and the "text ID:field" columns, the
		/// first of them linked to the row's page
		/// </summary>
		private DataFields ReportFields(string idField, string url, params string[] columns)
		{
			DataFields fields = new DataFields();
			fields.Add(new DataField(idField, idField, DataField.ControlType_Textfield, TypeCode.Int32, false, true));
			foreach(string column in columns)
			{
				int i = column.IndexOf(':');
				fields.Add(NewField(Convert.ToInt32(column.Substring(0, i)), column.Substring(i + 1)));
			}
			DataField link = fields.Get(1);
			link.ControlType	= DataField.ControlType_Link;
			link.NavigationURL	= url;
			link.IsInfoBox		= true;
			return fields;
		}

		/// <summary>
		/// the columns of tblCustomerInfo for a SELECT, as GetTblWASRequestFields
		/// </summary>
		public string GetTblCustomerInfoFields(string alias, bool prefixed)
		{
			return SelectList(alias, "tblCustomerInfo", prefixed, "CompanyName", "FirstName", "LastName", "Salutation", "AcademicTitle",
				"JobTitle", "StreetAddress1", "StreetAddress2", "ZIP", "City", "State", "Country", "Phone1", "Phone2", "Language",
				"WebAddress", "Newsletter1", "Newsletter2", "Newsletter3", "Newsletter4", "Customer1", "Customer2", "EntryKey",
				"Projectname", "eMail");
		}

		/// <summary>
		/// the date written in the logged-in user's date format (days and months also with one
		/// digit); throws a FormatException on anything else
		/// </summary>
		public DateTime GetDateFromFormated(string text)
		{
			string format = LPWASDataManipulation.DotNetDateFormat(luUserLoggedIn == null ? "" : luUserLoggedIn.DateFormat);
			return DateTime.ParseExact(text.Trim(), new string[] {format, format.Replace("dd", "d").Replace("MM", "M")},
				CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		/// <summary>
		/// the date as a T-SQL datetime expression, e.g. CONVERT(datetime, '2024-01-31 00:00:00', 120)
		/// </summary>
		public string GetSQLDate(DateTime date)
		{
			return "CONVERT(datetime, '" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "', 120)";
		}

		/// <summary>
		/// the codes of Keytype, Requesttype or Result whose text contains the value shown, joined by
		/// ','; a number stays as it is, and so does a text no code has (the caller refuses it)
		/// </summary>
		public string GetSearchValueForUpdatedField(string field, string shownValue)
		{
			int code;
			if(Int32.TryParse(shownValue.Trim(), out code))
				return shownValue.Trim();
			ManipulationField mf = field == "Keytype" ? DataManipulation.KeyType : field == "Requesttype" ? DataManipulation.RequestType : DataManipulation.RequestResult;
			int[] codes = field == "Keytype" ? new int[] {1, 2, 3} : field == "Requesttype" ? new int[] {1, 2, 3, 4, 5, 6, 7} : new int[] {0, 3009};
			ArrayList found = new ArrayList();
			foreach(int c in codes)
			{
				if(mf.DB2DisplayValue(c.ToString(), "").ToLower().Contains(shownValue.Trim().ToLower()))
					found.Add(c);
			}
			return found.Count == 0 ? shownValue : ArrayList2String(found, ",");
		}

		/// <summary>
		/// the alias with its dot ("R.") under which the column stands in the SQL's select list, or ""
		/// </summary>
		public string GetFieldPrefix(string sql, string column)
		{
			int from = sql.ToUpper().IndexOf(" FROM ");
			Match m = Regex.Match(from < 0 ? sql : sql.Substring(0, from), @"(\w+)\." + Regex.Escape(column) + @"\b", RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value + "." : "";
		}

		/// <summary>
		/// the projects whose ID or description meets the condition (like, not like, =, &lt;&gt;,
		/// &lt;, &gt;) with the value; like looks for the value inside, * standing for any text
		/// </summary>
		public WebProjects findProjects(string value, string condition)
		{
			WebProjects found = new WebProjects();
			string pattern = Regex.Escape(value).Replace(@"\*", ".*").Replace("%", ".*");
			foreach(WebProject p in projects)
			{
				bool match = false;
				foreach(string s in new string[] {p.ProjectID, p.ProjectDescription})
				{
					int c = String.Compare(s, value, StringComparison.OrdinalIgnoreCase);
					match |= condition.EndsWith("like") ? Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase)
						: condition == "<" ? c < 0 : condition == ">" ? c > 0 : c == 0;
				}
				if(match != (condition == "not like" || condition == "<>"))
					found.Add(p);
			}
			return found;
		}
	}
}
