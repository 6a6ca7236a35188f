using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

using LPWASInterface;
using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// The worker behind the SOAP service LpWs: one instance per application (Application["wsworker"]).
	/// </summary>
	public class WSWorker
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private WebProjects projects;
		private SJDBProperty dbp = new SJDBProperty();

		/// <summary>
		/// the key of the tickets, shared with the clients (LPRequest.checkRequest)
		/// </summary>
		private static string TicketKey
		{
			get{return ManualActivation.sKey1 + "TICKET_KEY_PART" + ManualActivation.sKey3;}
		}

		public WSWorker()
		{
			Refresh();
			log.Info("WSWorker created with " + projects.Count + " project(s)");
		}

		/// <summary>
		/// reads the projects configuration again; 0 on success, 1 when it could not be read
		/// </summary>
		public int Refresh()
		{
			try
			{
				projects = new WebProjects(WebProjects.ConfigFile);
			}
			catch(Exception ex)
			{
				log.Error("projects configuration could not be read: ", ex);
				if(projects == null)
					projects = new WebProjects();
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Checks the request, records it and acts by its type. Every recorded request gets a history
		/// row with its result; on success the answer carries the keys, the id of the tblToAcknowledge
		/// row (Ack) whose rollback undoes what the request did and a new ticket for Acknowledge.
		/// </summary>
		public LPResult ActivateModule(LPRequest request, string ip)
		{
			LPResult res = new LPResult();
			WebProjects prjs = projects;
			string msg = "";
			res.Returncode = request.checkRequest(ref msg, prjs);
			if(res.Returncode == 0)
			{
				WASRequest wasr = request.protocolRequest(dbp, ip, new WASRequests());
				if(wasr == null)
				{
					res.Returncode = (int)LpWebErrorCodes.LPW_ERR_Database;
					msg = "The request could not be stored";
				}
				else
				{
					int idRequest = wasr.getFieldByName("idWASRequest").AsInteger;
					try
					{
						res.Returncode = process(request, prjs.findProject(request.Projectname), idRequest, res, ref msg);
					}
					catch(Exception e)
					{
						log.Error("ActivateModule failed", e);
						res.Returncode = (int)LpWebErrorCodes.LPW_ERR_Unknown;
						msg = "Internal error";
					}
					execSQL(dbp, false, "UPDATE tblWASRequest SET Result = @r WHERE idWASRequest = @id", "@r", res.Returncode, "@id", idRequest);
				}
			}
			res.Errormessage = msg;
			return res;
		}

		/// <summary>
		/// Does what the request type asks (ToAcknowledge.doRollback undoes it):
		/// 1 GetNewActivation stores the activation of a new entry key (Tries 1); for a stored one it is
		///   a LockApplication.
		/// 2 LockApplication takes a try of the activation (Tries + 1).
		/// 3 RefreshActivation stores the activation of a new entry key; for a stored one it only writes
		///   history, as RefreshDemo.
		/// 4 RefreshDemo and 7 ActivationRequest need no activation and only write history.
		/// 5 ExternalActivation gives a try back (Tries - 1) and sets the activation's last active
		///   history row inactive; without a try to give back it changes nothing and answers no Ack.
		/// 6 RegisterRequest (a locked client asks to be unlocked) writes history for the activation.
		/// The activation of the entry key for project and module must not be locked (except for 5
		/// and 6) and, for a try, must have one left below MaxTries or the project's default. All but
		/// 5 and 6 get keys from the key generator for the first installation code of the project's
		/// types; with an activation whose CheckLicenceDays are above 0 the new web activation state
		/// is 3 (the client checks online again), else 2.
		/// </summary>
		/// <returns>0 or the LpWebErrorCodes value, msg set on failure</returns>
		private int process(LPRequest req, WebProject prj, int idRequest, LPResult res, ref string msg)
		{
			int code = 0;
			int type = req.Requesttype;
			int ackType = type;
			int idAct = 0, keyType = 0, tries = 0, maxTries = 0, checkDays = 0;
			bool locked = false;
			ALGkeys algkeys = new ALGkeys();

			if(type < (int)RequestType.GetNewActivation || type > (int)RequestType.ActivationRequest)
			{
				code = (int)LpWebErrorCodes.LPW_ERR_UnknownRequestType;
				msg = "Request type " + type + " is unknown";
			}
			if(code == 0 && prj.Modules[req.Modulename] == null)
			{
				code = (int)LpWebErrorCodes.LPW_ERR_UnknownModule;
				msg = "Module '" + req.Modulename + "' is not part of project '" + prj.ProjectID + "'";
			}
			if(code == 0 && type != (int)RequestType.RefreshDemo && type != (int)RequestType.ActivationRequest)
			{
				using(SqlConnection con = dbp.openConnection())
				using(SqlCommand cmd = command(con, "SELECT idWASActivation, Keytype, IsLocked, Tries, MaxTries, CheckLicenceDays FROM tblWASActivation " +
					"WHERE Projectname = @p AND ModuleID = @m AND Entrykey = @k ORDER BY idWASActivation", "@p", prj.ProjectID, "@m", req.Modulename, "@k", req.EntryKey))
				using(SqlDataReader rd = cmd.ExecuteReader())
				{
					if(rd.Read())
					{
						idAct = Convert.ToInt32(rd[0]);
						keyType = Convert.ToInt32(rd[1]);
						locked = Convert.ToBoolean(rd[2]);
						tries = Convert.ToInt32(rd[3]);
						maxTries = rd.IsDBNull(4) ? prj.getMaxTries(keyType) : Convert.ToInt32(rd[4]);
						checkDays = rd.IsDBNull(5) ? 0 : Convert.ToInt32(rd[5]);
					}
				}
				if(idAct == 0 && (req.EntryKey.Trim() == "" || (type != (int)RequestType.GetNewActivation && type != (int)RequestType.RefreshActivation)))
				{
					code = (int)LpWebErrorCodes.LPW_ERR_UnknownEntryKey;
					msg = "Entry key is unknown";
				}
				else if(idAct != 0 && type == (int)RequestType.GetNewActivation)
					ackType = (int)RequestType.LockApplication;
				else if(idAct != 0 && type == (int)RequestType.RefreshActivation)
					ackType = (int)RequestType.RefreshDemo;
			}
			if(code == 0 && locked && ackType != (int)RequestType.ExternalActivation && ackType != (int)RequestType.RegisterRequest)
			{
				code = (int)LpWebErrorCodes.LPW_ERR_Locked;
				msg = "Activation is locked";
			}
			if(code == 0 && ackType == (int)RequestType.LockApplication && tries >= maxTries)
			{
				code = (int)LpWebErrorCodes.LPW_ERR_TriesExhausted;
				msg = "No tries left (" + tries + " of " + maxTries + ")";
			}
			if(code == 0 && ackType != (int)RequestType.ExternalActivation && ackType != (int)RequestType.RegisterRequest)
			{
				int cp = -1;
				string instCode = req.getValidInstcode(prj.InstCodes, ref cp);
				if(instCode == "")
				{
					code = (int)LpWebErrorCodes.LPW_ERR_NoInstCode;
					msg = "No installation code of the types " + String.Join(";", prj.InstCodes.ToArray());
				}
				else
					code = generateKeys(prj, req.Modulename, req.Customername, cp, instCode, ref algkeys, ref msg);
			}

			// the activation
			int idAckHistory = 0;
			bool bUndo = ackType != (int)RequestType.ExternalActivation;
			if(code == 0 && (ackType == (int)RequestType.GetNewActivation || ackType == (int)RequestType.RefreshActivation))
			{
				idAct = Convert.ToInt32(execSQL(dbp, true, "INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, Tries, CreatedBy) " +
					"VALUES (@p, @m, 1, @k, 1, 'LPWAS'); SELECT SCOPE_IDENTITY()", "@p", prj.ProjectID, "@m", req.Modulename, "@k", req.EntryKey));
			}
			else if(code == 0 && ackType == (int)RequestType.LockApplication &&
				(int)execSQL(dbp, false, "UPDATE tblWASActivation SET Tries = Tries + 1 WHERE idWASActivation = @a AND Tries < @max", "@a", idAct, "@max", maxTries) == 0)
			{
				code = (int)LpWebErrorCodes.LPW_ERR_TriesExhausted;
				msg = "No tries left";
			}
			else if(code == 0 && ackType == (int)RequestType.ExternalActivation &&
				(int)execSQL(dbp, false, "UPDATE tblWASActivation SET Tries = Tries - 1 WHERE idWASActivation = @a AND Tries > 0", "@a", idAct) > 0)
			{
				bUndo = true;
				object h = execSQL(dbp, true, "SELECT max(idHistory) FROM tblHistory WHERE idxWASActivation = @a AND Active = 1", "@a", idAct);
				idAckHistory = (h is DBNull) ? 0 : Convert.ToInt32(h);
				execSQL(dbp, false, "UPDATE tblHistory SET Active = 0 WHERE idHistory = @h", "@h", idAckHistory);
			}

			// the history of the request, which the admin pages join with it
			bool active = (code == 0 && ackType != (int)RequestType.ExternalActivation);
			int idHistory = Convert.ToInt32(execSQL(dbp, true, "INSERT INTO tblHistory (idxWASRequest, idxWASActivation, Result, Active) " +
				"VALUES (@r, @a, @res, @act); SELECT SCOPE_IDENTITY()", "@r", idRequest, "@a", idAct == 0 ? null : (object)idAct, "@res", code, "@act", active));
			if(code != 0)
				return code;

			foreach(ALGkey k in algkeys)
				execSQL(dbp, false, "INSERT INTO tblAnswer (idxWASRequest, SentKey) VALUES (@r, @k)", "@r", idRequest, "@k", k.Key);

			if(bUndo)
			{
				ToAcknowledges acks = new ToAcknowledges();
				ToAcknowledge ack = new ToAcknowledge();
				ack.initObject(acks);
				acks.Add(ack);
				ack.getFieldByName("AckType").AsInteger = ackType;
				ack.getFieldByName("idxHistory").AsInteger = ackType == (int)RequestType.ExternalActivation ? idAckHistory : idHistory;
				ack.getFieldByName("idxWASActivation").AsInteger = idAct;
				ack.getFieldByName("idxWASRequest").AsInteger = idRequest;
				if(!acks.storeCollInDB(dbp))
				{
					msg = "The acknowledgement could not be stored";
					return (int)LpWebErrorCodes.LPW_ERR_Database;
				}
				res.Ack = ack.getFieldByName("idToAcknowledge").AsInteger;
			}
			res.Keys = algkeys.ToString();
			res.Ticket = SWUtil.getTicket(TicketKey);
			res.NewWebActivationState = checkDays > 0 ? 3 : 2;
			return code;
		}

		/// <summary>
		/// has the key generator make the keys of a module in a folder of its own, removed afterwards
		/// </summary>
		private int generateKeys(WebProject prj, string moduleID, string registrationName, int instCodeType, string instCode, ref ALGkeys algkeys, ref string msg)
		{
			string dir = Path.Combine(Path.GetTempPath(), "lpwas-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				LPWASALGInterface alg = new LPWASALGInterface(prj, dir, LPWebFrontend.DefaultLanguage);
				int code = alg.GenerateKey4Service(moduleID, registrationName, instCodeType, instCode, ref algkeys, ref msg);
				if(code != 0 && msg == "")
					msg = "The key generator gave no keys";
				return code;
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Takes the client's answer to the result with id ackID. A refused answer (ok false) is undone
		/// (ToAcknowledge.doRollback), which needs a valid ticket of the request's project; the row is
		/// removed either way. ackID -1 (no answer to acknowledge) gives 0.
		/// </summary>
		public int Acknowledge(string ip, string ticket, int ackID, bool ok)
		{
			if(ackID == -1)
				return (int)LpWebErrorCodes.LPW_ERR_Success;
			ToAcknowledges acks = new ToAcknowledges();
			if(acks.loadCollFromDB(dbp, "idToAcknowledge = @id", new SqlParameter("@id", ackID)) == 0)
			{
				log.Warn("Acknowledge from " + ip + ": " + ackID + " is unknown");
				return (int)LpWebErrorCodes.LPW_ERR_UnknownAck;
			}
			ToAcknowledge ack = (ToAcknowledge)acks[0];
			if(!ok)
			{
				WebProject prj = projects.findProject(Convert.ToString(execSQL(dbp, true, "SELECT Projectname FROM tblWASRequest WHERE idWASRequest = @r",
					"@r", ack.getFieldByName("idxWASRequest").AsInteger)));
				if(prj == null || !SWUtil.isTicketValid(ticket, TicketKey, prj.TicketValidMinutes))
				{
					log.Warn("Acknowledge from " + ip + ": ticket is invalid");
					return (int)LpWebErrorCodes.LPW_ERR_AccessDenied;
				}
				int code = ack.doRollback(dbp);
				if(code != 0)
					return code;
			}
			return ack.removeMe(dbp);
		}

		/// <summary>
		/// checks a project's module: the configuration, the key generator with a test key, the database
		/// </summary>
		/// <returns>"OK" or the problems found, separated by "; "</returns>
		public string TestConfiguration(string project, string moduleID)
		{
			WebProject prj = projects.findProject(project);
			if(prj == null)
				return "Project '" + project + "' could not be found";
			ArrayList errors = new ArrayList();
			if(prj.Modules[moduleID] == null)
				errors.Add("Module '" + moduleID + "' is not part of the project");
			else
			{
				ALGkeys algkeys = new ALGkeys();
				string msg = "";
				if(generateKeys(prj, moduleID, "TestConfiguration", 1, "TEST", ref algkeys, ref msg) != 0)
					errors.Add(msg);
			}
			try
			{
				execSQL(dbp, true, "SELECT count(*) FROM tblWASActivation WHERE Projectname = @p", "@p", project);
			}
			catch(Exception e)
			{
				errors.Add("Database: " + e.Message);
			}
			return errors.Count == 0 ? "OK" : String.Join("; ", errors.ToArray());
		}

		/// <summary>
		/// the version of the service; fullInfo adds the runtime and the projects
		/// </summary>
		public string Version(bool fullInfo)
		{
			string v = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			if(fullInfo)
			{
				v = "LPWAS " + v + ", runtime " + Environment.Version + ", projects:";
				foreach(WebProject p in projects)
					v += " " + p.ProjectID;
			}
			return v;
		}

		/// <summary>
		/// stores the customer's address for the last activation of his entry key in the project,
		/// replacing one sent before
		/// </summary>
		/// <returns>0, or the code of the ticket check or LPW_ERR_UnknownEntryKey</returns>
		public int SendCustomerinfo(LPCustomerinfo cust)
		{
			LPRequest req = new LPRequest();
			req.Projectname = cust.Projectname ?? "";
			req.Ticket = cust.Ticket;
			string msg = "";
			int code = req.checkRequest(ref msg, projects);
			if(code != 0)
				return code;
			object idAct = execSQL(dbp, true, "SELECT max(idWASActivation) FROM tblWASActivation WHERE Projectname = @p AND Entrykey = @k",
				"@p", cust.Projectname, "@k", cust.EntryKey);
			if(idAct is DBNull)
				return (int)LpWebErrorCodes.LPW_ERR_UnknownEntryKey;

			string cols = "idxWASActivation", vals = "@idxWASActivation";
			ArrayList args = new ArrayList {"@idxWASActivation", idAct};
			foreach(PropertyInfo p in typeof(LPCustomerinfo).GetProperties())
			{
				if(p.Name == "Ticket")
					continue;
				cols += ", " + p.Name;
				vals += ", @" + p.Name;
				args.Add("@" + p.Name);
				args.Add(p.GetValue(cust, null));
			}
			execSQL(dbp, false, "DELETE FROM tblCustomerInfo WHERE idxWASActivation = @a", "@a", idAct);
			execSQL(dbp, false, "INSERT INTO tblCustomerInfo (" + cols + ") VALUES (" + vals + ")", args.ToArray());
			return code;
		}

		/// <summary>
		/// runs a statement with parameters given as name and value in turn (null is NULL)
		/// </summary>
		/// <returns>the first value of the first row (scalar), else the number of rows affected</returns>
		internal static object execSQL(SJDBProperty dbp, bool scalar, string sql, params object[] nameValues)
		{
			using(SqlConnection con = dbp.openConnection())
			using(SqlCommand cmd = command(con, sql, nameValues))
			{
				return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
			}
		}

		private static SqlCommand command(SqlConnection con, string sql, params object[] nameValues)
		{
			SqlCommand cmd = new SqlCommand(sql, con);
			for(int i = 0; i < nameValues.Length; i += 2)
				cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
			return cmd;
		}
	}
}
