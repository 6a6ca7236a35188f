using System;
using System.Collections;
using System.Reflection;

using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// One tblWASRequest row, with the installation codes that storeAllData writes to tblInstCode.
	/// </summary>
	public class WASRequest : PelteLinObject
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>the codes still to store: type (1-based position) and code</summary>
		private ArrayList alInstcodes = new ArrayList();

		/// <summary>
		/// takes the non-blank codes of a ';'-separated list, e.g. "A;;C" gives type 1 "A" and type 3 "C"
		/// </summary>
		public void insertInstcodes(string instCodes)
		{
			string[] codes = (instCodes ?? "").Split(';');
			for(int i = 0; i < codes.Length; i++)
			{
				if(codes[i].Trim() != "")
					alInstcodes.Add(new object[] {i + 1, codes[i].Trim()});
			}
		}

		/// <summary>
		/// stores the row, then its installation codes with the row's idWASRequest
		/// </summary>
		public override bool storeAllData(SJDBProperty dbp)
		{
			if(!base.storeAllData(dbp))
				return false;
			try
			{
				foreach(object[] code in alInstcodes)
					WSWorker.execSQL(dbp, false, "INSERT INTO tblInstCode (idxWASRequest, Code, InstCode) VALUES (@r, @c, @i)",
						"@r", getFieldByName("idWASRequest").AsInteger, "@c", code[0], "@i", code[1]);
				alInstcodes.Clear();
			}
			catch(Exception e)
			{
				log.Error("storing the installation codes failed", e);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// The requests of tblWASRequest.
	/// </summary>
	public class WASRequests : PelteLinCollection
	{
		public WASRequests() : base("tblWASRequest", "idWASRequest", new ArrayList {
			new SWDataFieldDef("idWASRequest", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("Projectname", SWDataFieldDef.VARCHAR, 50),
			new SWDataFieldDef("LicenceID", SWDataFieldDef.VARCHAR, 50),
			new SWDataFieldDef("eMail", SWDataFieldDef.VARCHAR, 255),
			new SWDataFieldDef("TheKey", SWDataFieldDef.VARCHAR, 255),
			new SWDataFieldDef("FileVersion", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("FileDate", SWDataFieldDef.DATETIME),
			new SWDataFieldDef("LPVersion", SWDataFieldDef.VARCHAR, 50),
			new SWDataFieldDef("Customername", SWDataFieldDef.VARCHAR, 255),
			new SWDataFieldDef("OEMname", SWDataFieldDef.VARCHAR, 100),
			new SWDataFieldDef("Hostname", SWDataFieldDef.VARCHAR, 100),
			new SWDataFieldDef("RunNo", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("ModuleID", SWDataFieldDef.VARCHAR, 50),
			new SWDataFieldDef("IPAddress", SWDataFieldDef.VARCHAR, 50),
			new SWDataFieldDef("RequestTime", SWDataFieldDef.DATETIME),
			new SWDataFieldDef("Requesttype", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("Result", SWDataFieldDef.INTEGER) })
		{
		}
	}
}
