using System;
using System.Data;

using BrimeVik;
using MKLanguageCollection;
using PelteLin.NET;
using ZaldeTro;

namespace LpWeb
{
	/// <summary>
	/// The members the View &amp; Modify pages use: the column lists of the activation and request
	/// grids, built from the user's display fields, and the select lists of the request tables.
	/// </summary>
	public partial class LPWebFrontend
	{
		/// <summary>iViewAndModify: the activation grid (the number of the activation report)</summary>
		public const int VIEW_ACTIVATIONS = 1;
		/// <summary>iViewAndModify: the request grid (the number of the request report)</summary>
		public const int VIEW_REQUESTS = 8;

		/// <summary>
		/// the grid LPWASViewAndModify.aspx shows last: VIEW_ACTIVATIONS or VIEW_REQUESTS
		/// </summary>
		public int iViewAndModify = VIEW_ACTIVATIONS;

		/// <summary>
		/// the columns a user may choose for the activation grid (LPWASDisplayFields):
		/// "text ID:field" in the order of that page
		/// </summary>
		private static readonly string[] ActivationColumns = {"71:CheckLicenceDays", "39:Entrykey", "87:ExternalGroup",
			"88:ExternalID", "35:IsLocked", "37:Keytype", "36:MaxTries", "46:ModuleID", "85:Projectname", "70:Tries",
			"38:CompanyName", "45:eMail", "89:Created"};
		/// <summary>the columns a user may choose for the request grid, as above</summary>
		private static readonly string[] RequestColumns = {"100:RequestTime", "38:Customername", "45:eMail", "96:FileDate",
			"95:FileVersion", "47:IPAddress", "44:LicenceID", "97:LPVersion", "46:ModuleID", "98:OEMname", "85:Projectname",
			"68:Requesttype", "69:Result", "99:RunNo", "39:TheKey"};

		/// <summary>
		/// the columns of the activation grid: the logged-in user's DisplayFieldsWASActivation, each
		/// row linked to LPWASEditActivation.aspx with its info box. The lists are built anew on
		/// every call, so changed display fields and language show at once and nothing is cached.
		/// </summary>
		public DataFields ActivationFields
		{
			get{return BuildFields(luUserLoggedIn.DisplayFieldsWASActivation, ActivationColumns, "idWASActivation", "Entrykey", "LPWASEditActivation.aspx", true);}
		}

		/// <summary>
		/// the columns of the request grid: the user's DisplayFieldsWASRequest, each row linked to
		/// LPWASEditRequest.aspx with its info box
		/// </summary>
		public DataFields RequestFields
		{
			get{return BuildFields(luUserLoggedIn.DisplayFieldsWASRequest, RequestColumns, "idWASRequest", "TheKey", "LPWASEditRequest.aspx", true);}
		}

		/// <summary>
		/// the columns of the request grid on the activation's page (RequestsSQL4EditAct): as
		/// RequestFields, the links without info box
		/// </summary>
		public DataFields RequestFieldsDetail
		{
			get{return BuildFields(luUserLoggedIn.DisplayFieldsWASRequest, RequestColumns, "idWASRequest", "TheKey", "LPWASEditRequest.aspx", false);}
		}

		/// <summary>
		/// the hidden id (requested, so it is the links' {0}), the status images, then the chosen
		/// columns in the list's order. The first chosen column shown as it is in the DB carries the
		/// link to the row's page; without one the key column is added for it.
		/// </summary>
		private DataFields BuildFields(string displayFields, string[] columns, string idField, string keyField, string url, bool infoBox)
		{
			DataFields fields = new DataFields();
			fields.Add(new DataField(idField, idField, DataField.ControlType_Textfield, TypeCode.Int32, false, true));
			fields.Add(new DataField("", "Status", "pagecontent/img/grid_column/", StatusImages()));
			DataField link = null;
			foreach(string id in (displayFields ?? "").Split(';'))
			{
				foreach(string column in columns)
				{
					if(!column.StartsWith(id + ":"))
						continue;
					DataField field = NewField(Convert.ToInt32(id), column.Substring(id.Length + 1));
					if(link == null && field.ControlType == DataField.ControlType_Textfield && !field.Manipulate)
						link = field;
					fields.Add(field);
				}
			}
			if(link == null)
			{
				link = NewField(39, keyField);
				fields.Add(link);
			}
			link.ControlType	= DataField.ControlType_Link;
			link.NavigationURL	= url;
			link.IsInfoBox		= infoBox;
			return fields;
		}

		/// <summary>
		/// a column with the text as caption; e-mails as mailto links, codes and dates translated
		/// </summary>
		private DataField NewField(int idText, string field)
		{
			DataField df = new DataField(LanguageCollection.getTextForID(Language, idText), field,
				field == "eMail" ? DataField.ControlType_Email : DataField.ControlType_Textfield, TypeCode.String);
			switch(field)
			{
				case "RequestTime":
				case "FileDate":
				case "Created":		df.ManipulationData = DataManipulation.Date; break;
				case "IsLocked":	df.ManipulationData = DataManipulation.IsLocked; break;
				case "Keytype":		df.ManipulationData = DataManipulation.KeyType; break;
				case "Requesttype":	df.ManipulationData = DataManipulation.RequestType; break;
				case "Result":		df.ManipulationData = DataManipulation.RequestResult; break;
			}
			return df;
		}

		/// <summary>
		/// the images of the column Status (AddImageColumn) with their texts
		/// </summary>
		private ManipulationField StatusImages()
		{
			ManipulationField mf = new ManipulationField("Status", "Status");
			mf.Add("error", "error.gif", LanguageCollection.getTextForID(Language, 472));
			mf.Add("locked", "locked.gif", LanguageCollection.getTextForID(Language, textIDs.ISLOCKED));
			return mf;
		}

		/// <summary>
		/// adds the column Status that the column lists' image field shows: per row "error" when the
		/// request or its history failed (Result not 0, tblHistory_Result over 100, as the erroneous
		/// requests report counts them) and "locked" for a locked activation, joined by ';'. Every
		/// row is filled: the callers pass the grid's page before it changes, so pageIndex and
		/// pageSize do not limit it.
		/// </summary>
		public void AddImageColumn(DataTable dt, int pageIndex, int pageSize)
		{
			if(!dt.Columns.Contains("Status"))
				dt.Columns.Add("Status", typeof(string));
			foreach(DataRow row in dt.Rows)
			{
				string status = "";
				if((dt.Columns.Contains("Result") && row["Result"].ToString() != "" && row["Result"].ToString() != "0")
					|| (dt.Columns.Contains("tblHistory_Result") && row["tblHistory_Result"] != DBNull.Value && Convert.ToInt32(row["tblHistory_Result"]) > 100))
					status = "error";
				if(dt.Columns.Contains("IsLocked") && SWUtil.isStrYes(row["IsLocked"].ToString()))
					status += (status == "" ? "" : ";") + "locked";
				row["Status"] = status;
			}
		}

		/// <summary>
		/// the requests of the activation with their history's result, newest first, in the
		/// columns of RequestFieldsDetail
		/// </summary>
		public string RequestsSQL4EditAct(string idWASActivation)
		{
			// the caller runs the SQL as it is: the id goes in as a number
			int id;
			Int32.TryParse(idWASActivation, out id);
			return "SELECT " + GetTblWASRequestFields("R", false) + ", H.Result AS tblHistory_Result FROM tblWASRequest R "
				+ "INNER JOIN tblHistory H ON R.idWASRequest = H.idxWASRequest WHERE H.idxWASActivation = " + id
				+ " ORDER BY R.RequestTime DESC";
		}

		#region select lists
		/// <summary>
		/// the columns of tblWASRequest for a SELECT with the table's alias, e.g. "R.Projectname";
		/// with prefixed each named after the table, e.g. "R.Projectname AS tblWASRequest_Projectname"
		/// </summary>
		public string GetTblWASRequestFields(string alias, bool prefixed)
		{
			return SelectList(alias, "tblWASRequest", prefixed, "idWASRequest", "Projectname", "LicenceID", "eMail", "TheKey",
				"FileVersion", "FileDate", "LPVersion", "Customername", "OEMname", "Hostname", "RunNo", "ModuleID", "IPAddress",
				"RequestTime", "Requesttype", "Result", "Created");
		}

		/// <summary>
		/// the columns of tblInstCode for a SELECT, as GetTblWASRequestFields
		/// </summary>
		public string GetTblInstCodeFields(string alias, bool prefixed)
		{
			return SelectList(alias, "tblInstCode", prefixed, "idInstCode", "Code", "InstCode");
		}

		/// <summary>
		/// the columns of tblAnswer for a SELECT with the table's alias
		/// </summary>
		public string GetTblAnswerFields(string alias)
		{
			return SelectList(alias, "tblAnswer", false, "idAnswer", "SentKey");
		}

		private static string SelectList(string alias, string table, bool prefixed, params string[] columns)
		{
			string[] items = new string[columns.Length];
			for(int i = 0; i < columns.Length; i++)
				items[i] = alias + "." + columns[i] + (prefixed ? " AS " + table + "_" + columns[i] : "");
			return String.Join(", ", items);
		}
		#endregion
	}
}
