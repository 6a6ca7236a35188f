/*
 * LPResult carries the outcome of a licence web request: return code, error text, keys, ticket, an
 * acknowledgement value and the web-activation state afterwards. LPRequest holds the fields
 * received with such a request. checkRequest validates the project name and security ticket
 * against the configured web projects. protocolRequest records the request and its installation
 * codes in the database. getValidInstcode picks the first non-empty installation code from a
 * preferred list of code types, reading codes from one semicolon-separated string indexed from 1.
 */
using System;
using System.Collections;

using PelteLin.NET;
using LpWeb;

using System.Data.Odbc;
using log4net;
using System.Reflection;

namespace LpWeb
{
    public class LPResult
    {
        private string sErrormessage = "";
        private string sKeys         = "";
        private string sTicket       = "";
        private int iReturncode;
        /// <summary>
        /// Web-activation state starts at 2 and Ack at -1 until a caller sets them. Strings start
        /// empty, not null.
        /// </summary>
        private int iNewWebActivationState = 2;
        private int iAck = -1;

        #region Konstruktor
        public LPResult()
        {
        }
        #endregion Konstruktor

        // Properties -----------------------------
        /// <summary>
        /// Ticket 
        /// </summary>
        public string Ticket
        {
            get { return sTicket; }
            set { sTicket = value; }
        }
        /// <summary>
        /// Ack 
        /// </summary>
        public int Ack
        {
            get { return iAck; }
            set { iAck = value; }
        }
        /// <summary>
        /// Keys
        /// </summary>
        public string Keys
        {
            get { return sKeys; }
            set { sKeys = value; }
        }
        /// <summary>
        /// Fehlermeldung
        /// </summary>
        public string Errormessage
        {
            get { return sErrormessage; }
            set { sErrormessage = value; }
        }
        /// <summary>
        /// Returncode
        /// </summary>
        public int Returncode
        {
            get { return iReturncode; }
            set { iReturncode = value; }
        }
        /// <summary>
        /// Web-Activation state after request
        /// </summary>
        public int NewWebActivationState
        {
            get { return iNewWebActivationState; }
            set { iNewWebActivationState = value; }
        }

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    public class LPRequest
    {
        private string  sLicFileID      = "";
        /// <summary>
        /// Numbers start at -1, strings empty and dtLicFileDate at DateTime.MinValue, and
        /// protocolRequest records these values when nothing was set.
        /// </summary>
        private int     iLicFileVersion = -1;
        private DateTime dtLicFileDate;
        private string  sLPVersion      = "";
        private string  sEMailAdr       = "";
        private string  sCustomername   = "";
        private string  sEntryKey       = "";
        private string  sOEMName        = "";
        /// <summary>
        /// Semicolon-separated installation codes; position n holds the code for copy-protection
        /// type n.
        /// </summary>
        private string  sInstCodes      = "";
        private int     iRunNo          = -1;
        private string  sProjectname    = "";
        private string  sModulename     = "";

        private string sTicket = "";
        private int iRequesttype;

        #region Konstruktor
        public LPRequest()
        {
        }
        #endregion Konstruktor

        #region Properties
        /// <summary>
        /// Licensefile ID
        /// </summary>
        public string LPVersion
        {
            get { return sLPVersion; }
            set { sLPVersion = value; }
        }
        /// <summary>
        /// Licensefile ID
        /// </summary>
        public string LicFileID
        {
            get { return sLicFileID; }
            set { sLicFileID = value; }
        }
        /// <summary>
        /// Licensefile version
        /// </summary>
        public int LicFileVersion
        {
            get { return iLicFileVersion; }
            set { iLicFileVersion = value; }
        }
        /// <summary>
        /// Type of last Licensefile creation
        /// </summary>
        public int Requesttype
        {
            get { return iRequesttype; }
            set { iRequesttype = value; }
        }
        /// <summary>
        /// Nummer des Runs
        /// </summary>
        public int RunNo
        {
            get { return iRunNo; }
            set { iRunNo = value; }
        }
        /// <summary>
        /// Customername
        /// </summary>
        public string Customername
        {
            get { return sCustomername; }
            set { sCustomername = value; }
        }
        /// <summary>
        /// EMail-Address
        /// </summary>
        public string EMailAdr
        {
            get { return sEMailAdr; }
            set { sEMailAdr = value; }
        }
        /// <summary>
        /// Entry-Key
        /// </summary>
        public string EntryKey
        {
            get { return sEntryKey; }
            set { sEntryKey = value; }
        }
        /// <summary>
        /// Instcodes
        /// </summary>
        public string InstCodes
        {
            get { return sInstCodes; }
            set { sInstCodes = value; }
        }
        /// <summary>
        /// Module
        /// </summary>
        public string Modulename
        {
            get { return sModulename; }
            set { sModulename = value; }
        }
        /// <summary>
        /// Creation date of the licensefile
        /// </summary>
        public DateTime LicFileDate
        {
            get { return dtLicFileDate; }
            set { dtLicFileDate = value; }
        }
        /// <summary>
        /// OEM-Information including hostname
        /// </summary>
        public string OEMName
        {
            get { return sOEMName; }
            set { sOEMName = value; }
        }
        /// <summary>
        /// Projectname
        /// </summary>
        public string Projectname
        {
            get { return sProjectname; }
            set { sProjectname = value; }
        }
        /// <summary>
        /// Security ticket
        /// </summary>
        public string Ticket
        {
            get { return sTicket; }
            set { sTicket = value; }
        }

        #endregion Properties

        /// <summary>
        /// Returns 0 when valid. Otherwise the first failing check sets msg and the code: 3006 for
        /// an empty project name, 3011 for a project not in webprojs, 3014 for an invalid ticket.
        /// Later checks run only while the code is still 0, and Projectname must not be null
        /// because Equals is called on it.
        /// </summary>
        public int checkRequest(ref string msg, WebProjects webprojs)
        {
            int iRetCode = 0;
            log.Debug("called checkRequest...");
            if (iRetCode == 0 && Projectname.Equals(""))
            {
                log.Info("Projectname is empty");
                iRetCode = 3006;
                msg = "Projectname has to be set";
            }

            if (iRetCode == 0)
            {
                WebProject prj = webprojs.findProject(Projectname);
                if (prj == null)
                {
                    log.Warn("Projectname '" + Projectname + "' could not be found in config");
                    iRetCode = 3011;
                    msg = "Project '" + Projectname + "' could not be found";
                }
                else
                {
                    // The ticket is checked with a key assembled from ManualActivation's key
                    // parts, within the project's TicketValidMinutes window.
                    if (!SWUtil.isTicketValid(Ticket, ManualActivation.sKey1 + "TICKET_KEY_PART" + ManualActivation.sKey3, prj.TicketValidMinutes))
                    {
                        log.Warn("Ticket in WASRequest is invalid");
                        iRetCode = 3014;
                        msg = "Access denied";
                    }
                }
            }
            return iRetCode;
        }

        /// <summary>
        /// protocol an interface-request
        /// </summary>
        public WASRequest protocolRequest(SJDBProperty dbp, string ip, WASRequests reqs)
        {
            // Returns the recorded WASRequest, or null when storing fails or an exception occurs.
            WASRequest retWasr = null;
            log.Debug("called protocolRequest()...");
            try
            {
                // create WAS-Request as a new object
                WASRequest wasr = new WASRequest();
                // The new request is initialised against the collection and added to it before its
                // fields are filled, so the collection store below includes it.
                wasr.initObject(reqs);
                reqs.Add(wasr);

                wasr.getFieldByName("Projectname").AsString = Projectname;
                wasr.getFieldByName("LicenceID").AsString = LicFileID;
                wasr.getFieldByName("eMail").AsString = EMailAdr;
                wasr.getFieldByName("TheKey").AsString = EntryKey;
                wasr.getFieldByName("FileVersion").AsInteger = LicFileVersion;
                wasr.getFieldByName("FileDate").AsDate = LicFileDate;
                wasr.getFieldByName("LPVersion").AsString = LPVersion;
                wasr.getFieldByName("Customername").AsString = Customername;
                // OEMName packs OEM name and host name joined by the delimiter -+##.#; parts 1 and
                // 2 go to separate columns.
                wasr.getFieldByName("OEMname").AsString = SWUtil.getNthSubstrDelimitedBy(OEMName, "-+##.#", 1);
                wasr.getFieldByName("Hostname").AsString = SWUtil.getNthSubstrDelimitedBy(OEMName, "-+##.#", 2);
                wasr.getFieldByName("RunNo").AsInteger = RunNo;
                wasr.getFieldByName("ModuleID").AsString = Modulename;
                wasr.getFieldByName("IPAddress").AsString = ip;
                wasr.getFieldByName("RequestTime").AsDate = DateTime.Now;
                wasr.getFieldByName("Requesttype").AsInteger = Requesttype;
                // The stored Result starts as the database error code rather than a success value.
                wasr.getFieldByName("Result").AsInteger = (int)LpWebErrorCodes.LPW_ERR_Database;

                wasr.insertInstcodes(InstCodes);

                retWasr = wasr;
                // The collection is stored before the request's own data, and storeAllData runs
                // only after the collection store succeeds. wasr stays in reqs even when null is
                // returned.
                if (!reqs.storeCollInDB(dbp))
                {
                    log.Warn("WASRequest could not be stored.");
                    retWasr = null;
                }
                else
                {
                    if (!wasr.storeAllData(dbp))
                    {
                        log.Warn("WASRequest data could not be stored.");
                        retWasr = null;
                    }
                }
            }
            catch(Exception e)
            {
                log.Error("protocolRequest failed", e);
                retWasr = null;
            }
            return retWasr;
        }

        /// <summary>
        /// Tries the copy-protection types in list order and returns the first trimmed non-empty
        /// code, setting usedCopyProtection to that type. If none matches, it returns empty with
        /// -1. With InstCodes A;;C and types 2 then 3, type 2 is empty, so C is returned with type
        /// 3. List entries must be boxed ints for the cast.
        /// </summary>
        public string getValidInstcode(ArrayList alInstcodetypes, ref int usedCopyProtection)
        {
            string instco = "";
            usedCopyProtection = -1;
            for (int i = 0; i < alInstcodetypes.Count; i++)
            {
                int cp = (int)alInstcodetypes[i];
                instco = getInstcodeNo(cp).Trim();
                if (!instco.Equals(""))
                {
                    usedCopyProtection = cp;
                    break;
                }
            }
            return instco;
        }
        /// <summary>
        /// Returns instcode specified by given type or empty string
        /// </summary>
        /// <param name="type">index of instcode</param>
        /// <returns></returns>
        public string getInstcodeNo(int type)
        {
            string sRet = "";
            // Type is 1-based: with A;B, type 1 gives A and type 2 gives B. Type 0, negatives or 3
            // give empty.
            string[] saInstcodes = InstCodes.Split(';');
            if (type - 1 < saInstcodes.Length && type - 1 >= 0)
            {
                sRet = saInstcodes[type - 1];
            }
            log.Debug("getInstcodeNo(" + type + ") returns '" + sRet + "'.");
            return sRet;
        }

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
