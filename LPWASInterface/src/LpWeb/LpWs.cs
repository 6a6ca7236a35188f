using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Reflection;

using LpWeb;

namespace LpWeb
{
	/// <summary>
	/// The public SOAP interface. Each method reads the shared worker from Application["wsworker"],
	/// which Application_Start sets.
	/// </summary>
	[WebService 
		(
		 Namespace="http://www.licence-vendor.example/",
		 Description="LicenceProtector WebService",
		 Name="LicenceProtector-ASP.Net-WebService")]
	public class LpWs : System.Web.Services.WebService
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public LpWs()
		{
			// Debugging
			log.Debug("-------------------------------------- LP WAS "+System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()+" started..."); 
		}
		
		[WebMethod]
		public LPResult ActivateModule(LPRequest request)
		{
			LPResult res=null;
			try 	
			{ 
				// Caution: Public Interface - the client will call this method and expect a result, even 
				// at errors.
			
				// Debugging	
				log.Debug("ActivateModule called from " + Context.Request.UserHostAddress.ToString()+"...");
				
				// Processing order                
				WSWorker processOrder = (WSWorker)Application["wsworker"];

				// Call the service and track	
				res = processOrder.ActivateModule(request, Context.Request.UserHostAddress.ToString());
			} 	
			catch (Exception e) 	
			{ 
				// Debugging	
				log.Error("ActivateModule fails.", e);

				// Any exception is turned into a result carrying code 3999, so the client always
				// gets an answer.
				res = new LPResult();
				// Failure
				res.Returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;
			} 
			// Debugging	
			log.Debug("ActivateModule returns with code " + Convert.ToString(res.Returncode));
									
			return res;
		}

		[WebMethod]
		public int Acknowledge(string ticket, int ackID, bool ok)
		{
			// Stays 3999 only if no value is returned. With no try block here, an exception
			// reaches the client as a SOAP fault instead.
			int returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;

			// Caution: Public Interface - the client will call this method and expect a result, even 
			// at errors.
			
			// Debugging	
			log.Debug("Acknowledge("+ticket+", "+ackID+", "+Convert.ToString(ok)+") called from " + Context.Request.UserHostAddress.ToString()+"...");
				
			// Processing order                
			returncode = ((WSWorker)Application["wsworker"]).Acknowledge(Context.Request.UserHostAddress.ToString(), ticket, ackID, ok);

			// Debugging	
			log.Debug("Acknowledge returns with code " + Convert.ToString(returncode));
									
			return returncode;
		}

		[WebMethod]
		public int Refresh(string ticket)
		{
			int returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;

			// Caution: Public Interface - the client will call this method and expect a result, even 
			// at errors.

			// Debugging	
			log.Debug("Refresh called from " + Context.Request.UserHostAddress.ToString()+"...");
				
			// Processing order                
			returncode = ((WSWorker)Application["wsworker"]).Refresh();

			// Debugging	
			log.Debug("Refresh returns with code " + Convert.ToString(returncode));
									
			return returncode;
		}

		[WebMethod]
		public string TestConfiguration(string project, string moduleID)
		{
			string returncodestr = "No result";

			// Caution: Public Interface - the client will call this method and expect a result, even 
			// at errors.
			
			// Debugging	
			log.Debug("TestConfiguration("+project+", "+moduleID+") called from " + Context.Request.UserHostAddress.ToString()+"...");
				
			// Processing order   
			if(Application["wsworker"]!=null)
				returncodestr = ((WSWorker)Application["wsworker"]).TestConfiguration(project, moduleID);
			else
				returncodestr = "no worker object";

			// Debugging	
			log.Debug("TestConfiguration returns with '"+returncodestr+"'");
									
			return returncodestr;
		}

		[WebMethod]
		public string Version(bool fullInfo)
		{
			string returncodestr = "unknown";

			// Caution: Public Interface - the client will call this method and expect a result, even 
			// at errors.
			
			// Debugging	
			log.Debug("Version called from " + Context.Request.UserHostAddress.ToString()+"...");
				
			// Processing order                
			returncodestr = ((WSWorker)Application["wsworker"]).Version(fullInfo);

			// Debugging	
			log.Debug("Version returns with " + returncodestr);
									
			return returncodestr;
		}

		
		[ WebMethod ]
		public int SendCustomerinfo(LPCustomerinfo cust)
		{
			int returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;
			try 	
			{ 
				// Caution: Public Interface - the client will call this method and expect a result, even 
				// at errors.
			
				// Debugging	
				log.Debug("SendCustomerinfo called from " + Context.Request.UserHostAddress.ToString()+"...");
				
				// Processing order                
				returncode = ((WSWorker)Application["wsworker"]).SendCustomerinfo(cust);
			} 	
			catch (Exception e) 	
			{ 
				// Debugging	
				log.Error("SendCustomerinfo fails.", e);

				// Exceptions map to 3999, which is the same code as the initial value.
				returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;
			} 
			// Debugging	
			log.Debug("SendCustomerinfo returns with code " + Convert.ToString(returncode));
									
			return returncode;
		}
	}
}
