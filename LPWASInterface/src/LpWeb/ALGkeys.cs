using System;
using System.Collections;
using System.Xml;

namespace LpWeb
{
	/// <summary>
	/// One key of the key generator's algoutput.xml and the module (ProductID) it is for.
	/// </summary>
	public class ALGkey
	{
		public string ProductID = "";
		public string Key = "";
	}

	/// <summary>
	/// The keys of a service run of the key generator (LPWASALGInterface.GenerateKey4Service), read from
	/// its algoutput.xml: &lt;ALGOutput&gt;&lt;Key ProductID="MAIN"&gt;AAAAA-...&lt;/Key&gt;...&lt;/ALGOutput&gt;
	/// </summary>
	public class ALGkeys : ArrayList
	{
		/// <summary>
		/// reads the keys; 0 on success, 1 when the file can't be read or holds no key
		/// </summary>
		public int readFromXML(string path)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(path);
				foreach(XmlElement e in doc.SelectNodes("/ALGOutput/Key"))
				{
					ALGkey k = new ALGkey();
					k.ProductID = e.GetAttribute("ProductID");
					k.Key = e.InnerText.Trim();
					Add(k);
				}
			}
			catch(Exception)
			{
				return 1;
			}
			return Count > 0 ? 0 : 1;
		}

		/// <summary>
		/// the keys as LPResult.Keys gives them: key and module in turn, separated by ';'
		/// ("KEY1;MAIN;KEY2;MAIN"), so the keys stand at the even positions
		/// </summary>
		public override string ToString()
		{
			string s = "";
			foreach(ALGkey k in this)
				s += (s == "" ? "" : ";") + k.Key + ";" + k.ProductID;
			return s;
		}
	}
}
