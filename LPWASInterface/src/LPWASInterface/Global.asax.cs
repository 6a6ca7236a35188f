/*
 * Application and session event handlers of the web service. On start, log4net is configured from
 * the file SWUtil.getAppConfig gives for "LogConfig", and a new WSWorker is stored under the
 * application key "wsworker". Start also deletes user directories under
 * pagecontent/UserDirectories that were not accessed for a day. At session end, the directory
 * whose path the session keeps under "UserDirectory" is deleted.
 */
using System;
using System.Web;
using System.IO;
using System.Reflection;

using PelteLin.NET;

namespace LPWASInterface
{
	public class GlobalClass : System.Web.HttpApplication
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public LpWeb.WSWorker wsworker;
					
		private void Application_Start(object sender, EventArgs e)
		{
			try
			{
				string logConfigFileName	= SWUtil.getAppConfig("LogConfig", "log.config");
				FileInfo logFile			= new FileInfo(logConfigFileName);
				log4net.Config.XmlConfigurator.Configure(logFile);

				log.Debug("---------------------------------------"); 
				log.Debug("LicenceProtector WebService started..."); 
				log.Debug("creating WSWorker..."); 
			}
			catch(Exception ) 
			{
			}

			wsworker = new LpWeb.WSWorker();
			// Any earlier worker under the same key is replaced, so later readers of
			// Application["wsworker"] get this instance.
			if(Application["wsworker"] == null)
				Application.Add("wsworker", wsworker);
			else
				Application["wsworker"] = wsworker;

			// delete all user directories that are older than one day:

			try
			{
				string ud = Server.MapPath("pagecontent/UserDirectories/");
				
				System.IO.DirectoryInfo uDir = new System.IO.DirectoryInfo(ud);
				System.IO.DirectoryInfo[] uDirs = uDir.GetDirectories();
				
				if(uDirs.Length>0)
				{
					log.Debug("try to clear user directory...");
					for(int i=0; i<uDirs.Length; i++)
					{
						// A directory is kept when its last access is less than one day ago; every
						// other directory is deleted with its contents.
						if(uDirs[i].LastAccessTime > DateTime.Now.AddDays(-1))
						{
							continue;
						}
				
						// The recursive delete removes the directory's files and subdirectories. A
						// failure ends the loop through the outer catch, so the remaining
						// directories stay until the next start.
						System.IO.Directory.Delete(uDirs[i].FullName, true);
					}
				}
			}
			catch(Exception )
			{
			}
		}
		
		private void Application_End(object sender, EventArgs e)
		{

		}
		
		private void Application_Error(object sender, EventArgs e)
		{

		}

		private void Session_Start(object sender, EventArgs e)
		{
			log.Debug("Session in LicenceProtector WebService started..."); 
		}

		private void Session_End(object sender, EventArgs e)
		{
			log.Debug("Session in LicenceProtector WebService ends..."); 

			// delete the user directory
				
			try
			{
				// A session without a UserDirectory entry throws on ToString here, and the
				// exception is logged below.
				string ud = Session["UserDirectory"].ToString();
				
				if(System.IO.Directory.Exists(ud))
				{
					System.IO.Directory.Delete(ud, true);
				}
			}
			catch(Exception ex)
			{
				log.Error("Error in Session_End: ", ex);
			}
		}
	}
}
