/*
 * Loads and saves the SMTP server, port, account, password and sender as attributes of one root
 * element in an XML file under the application's App_Data folder. ReadConfiguration overwrites the
 * fields from the file, and WriteConfiguration replaces the file with a document built from them.
 * Both log any exception through LPWebFrontend.LogError and return false instead of throwing.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;

using LpWeb;

namespace LPWASInterface
{
	/// <summary>
	/// The SMTP settings for the site's mails, kept in App_Data/EmailSettings.xml.
	/// </summary>
	public class EmailSettings
	{
		public string Server = "";
		/// <summary>0 or less: the default port</summary>
		public int Port = -1;
		public string Account = "";
		public string Password = "";
		public string Sender = "";

		public static string ConfigFile
		{
			// When HttpRuntime.AppDomainAppPath is null, the path stays relative and resolves
			// against the process's current directory.
			get{return Path.Combine(HttpRuntime.AppDomainAppPath ?? "", "App_Data/EmailSettings.xml");}
		}

		public bool ReadConfiguration()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(ConfigFile);
				XmlElement e = doc.DocumentElement;
				Server		= e.GetAttribute("server");
				// A missing port attribute gives -1, the default port. A non-numeric value makes
				// Convert.ToInt32 throw, so the method returns false after Server has already been
				// overwritten.
				Port		= e.GetAttribute("port") == "" ? -1 : Convert.ToInt32(e.GetAttribute("port"));
				Account		= e.GetAttribute("account");
				Password	= e.GetAttribute("password");
				Sender		= e.GetAttribute("sender");
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Error reading the e-mail settings: ", ex);
				return false;
			}
			return true;
		}

		public bool WriteConfiguration()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement e = doc.CreateElement("emailsettings");
				e.SetAttribute("server", Server);
				e.SetAttribute("port", Port.ToString());
				e.SetAttribute("account", Account);
				e.SetAttribute("password", Password);
				e.SetAttribute("sender", Sender);
				doc.AppendChild(e);
				doc.Save(ConfigFile);
			}
			catch(Exception ex)
			{
				LPWebFrontend.LogError("Error writing the e-mail settings: ", ex);
				return false;
			}
			return true;
		}
	}
}
