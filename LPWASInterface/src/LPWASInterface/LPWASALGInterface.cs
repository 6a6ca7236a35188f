/*
 * Produces licence keys by writing an order XML file into the output directory and running the
 * project's external generator executable on it. For serial numbers and additional keys it also
 * writes a modified copy of the generator config. The three public entry points fill in defaults
 * and call GenerateKey with one of the key-type constants. GenerateKey first copies its parameters
 * into instance fields, which WriteOrderFile and WriteConfigFile read, so the writers depend on
 * that order. The last key text and key type stay in fields so GenerateEmailLink can describe the
 * most recent generation afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Xml;

using PelteLin.NET;
using MKLanguageCollection;
using LPWASInterface;

using J4L.RReport;

using System.Data.Odbc;
using log4net;
using System.Reflection;
using LpWeb;
namespace LPWASInterface
{
    /// <summary>
    /// Each GenerateKey call replaces the per-call fields below. All working files use fixed names
    /// inside the output directory given to the constructor.
    /// </summary>
    public class LPWASALGInterface
    {
	    #region defines
	    /// <summary>
	    /// Key types passed to GenerateKey. They choose the output file name, whether a config copy
	    /// is written, which order-file elements appear and which texts GenerateEmailLink uses.
	    /// </summary>
	    private const int KT_SerialNumber    = 0;
	    private const int KT_AdditionalKey   = 1;
        private const int KT_Service         = 2;
	    #endregion defines

        private LpWeb.WebProject wpProject;
        private string sOutputDirectory;
        private string sLanguage;
        /// <summary>
        /// Key text from the last text-file generation, with each HTML line break turned into CRLF.
        /// GenerateEmailLink reads it, and service generations leave it unchanged.
        /// </summary>
        private string sKeys;
        /// <summary>
        /// Path the generator is told to write keys to: algoutput.xml for service keys, lpwassn.txt
        /// otherwise.
        /// </summary>
        private string sKeyFile;
        private string sALG;
        private string sLog;
        /// <summary>
        /// sModuleId through sDemoversion, plus iAdditionalLicences, iInstCodeType and
        /// bForceOnlineCheck below, are copied from GenerateKey's arguments before the order and
        /// config files are written. The writers read these fields instead of taking parameters.
        /// </summary>
        private string sModuleId;
        private string sInstCode;
        private string sOrderId;
        private string sValidUntilDay;
        private string sRegistrationName;
        private string sAdditionalDays;
        private string sDemoversion;

        private int iAdditionalLicences;
        private int iInstCodeType;
        /// <summary>
        /// Key type of the most recent GenerateKey call. Before any call it is 0, which equals
        /// KT_SerialNumber. GenerateEmailLink treats every other value as an additional key.
        /// </summary>
        private int iLastType;
        private bool bForceOnlineCheck;

	    #region Konstruktor
	    public LPWASALGInterface(LpWeb.WebProject prj, string outputDirectory, string language)
	    {
            wpProject = prj;
		    // The fitted path is concatenated directly with bare file names in GenerateKey, e.g.
		    // the output directory followed by lpwasorder.xml.
		    sOutputDirectory = SWUtil.fitPath(outputDirectory);
		    sLanguage = language;
	    }
	    #endregion Konstruktor

        /// <returns>Returncode.  0 ==> all ok</returns>
        public int GenerateSerialNumber(string moduleId, string registrationName, string orderId, int additionalLicences, string additionalDays, ref string keys, ref string error)
        {
            LPWebFrontend.LogAction("called GenerateSerialNumber: " + moduleId + ", " + registrationName + ", " + additionalDays );
            // Serial numbers are read from the text key file, so GenerateKey never assigns this
            // ALGkeys object; it only fills the ref parameter.
            LpWeb.ALGkeys algkeys = new LpWeb.ALGkeys();
            // Serial numbers pass no validity day, no online check, install-code type 0 and an
            // empty install code. WriteOrderFile ignores the last two for this type and writes
            // CopyProtection -1 instead.
            return GenerateKey(moduleId, registrationName, orderId, additionalLicences, additionalDays, "", false, 0, "", "", ref keys, ref algkeys, ref error, KT_SerialNumber);
        }

        /// <returns>Returncode.  0 ==> all ok</returns>
        public int GenerateAdditionalKey(string moduleId, string registrationName, string orderId, int additionalLicences, string additionalDays, string validUntilDay, bool forceOnlineCheck, int instCodeType, string instCode, string demoversion, ref string keys, ref string error)
        {
            LPWebFrontend.LogAction("called GenerateAdditionalKey: " + moduleId + ", " + registrationName + ", " + additionalDays + ", " + validUntilDay + ", " + forceOnlineCheck + ", " + instCodeType + ", " + instCode);
            LpWeb.ALGkeys algkeys = new LpWeb.ALGkeys(); 
            // The key text comes back in keys, with an HTML line break after each line. A
            // non-empty demoversion is written into every module of the config copy.
            return GenerateKey(moduleId, registrationName, orderId, additionalLicences, additionalDays, validUntilDay, forceOnlineCheck, instCodeType, instCode, demoversion, ref keys, ref algkeys, ref error, KT_AdditionalKey);
        }

        /// <returns>Returncode.  0 ==> all ok</returns>
        public int GenerateKey4Service(string moduleId, string registrationName, int instCodeType, string instCode, ref LpWeb.ALGkeys algkeys, ref string error)
        {
            LPWebFrontend.LogAction("called GenerateAdditionalKey: " + moduleId + ", " + registrationName + ", " + instCodeType + ", " + instCode);
            // Service keys arrive in algkeys, read from the generator's XML output, so this string
            // only satisfies the ref parameter.
            string keys = "";
            // The registration name is also passed as orderId, but service orders carry no OrderID
            // element. Licences are 0 and days empty because the service Product element omits
            // Days.
            return GenerateKey(moduleId, registrationName, registrationName, 0, "", "", false, instCodeType, instCode, "", ref keys, ref algkeys, ref error, KT_Service);
        }

        /// <returns>Returncode.  0 ==> all ok</returns>
	    private int GenerateKey(string moduleId, string registrationName, string orderId, int additionalLicences, string additionalDays, string validUntilDay, bool forceOnlineCheck, int instCodeType, string instCode, string demoversion, ref string keys, ref LpWeb.ALGkeys algkeys, ref string error, int type)
	    {
            // Return codes: 0 for success. 3012 when the generator finished but its key file is
            // missing or unreadable. 3013 when the generator exited non-zero or an exception
            // occurred.
            // 3013 also when the order file could not be written.
            int iRetCode = 0;
            string sFileCommandLineArgument;

		    try
		    {
			    // The file writers called next read these fields rather than parameters, so these
			    // assignments must come before WriteOrderFile.
			    sModuleId = moduleId;
			    sRegistrationName = registrationName;
			    sOrderId = orderId;
			    sAdditionalDays = additionalDays;
			    sValidUntilDay = validUntilDay;
			    bForceOnlineCheck = forceOnlineCheck;
			    iInstCodeType = instCodeType;
			    sInstCode = instCode;
			    iLastType = type;
			    iAdditionalLicences = additionalLicences;
                sDemoversion = demoversion;

			    string sFileOrder = sOutputDirectory + "lpwasorder.xml";
			    if (WriteOrderFile(sFileOrder, type))
			    {
                    if (type == KT_Service)
				        sKeyFile = sOutputDirectory + "algoutput.xml";
                    else
				        sKeyFile = sOutputDirectory + "lpwassn.txt";

                    // Generator executable path: the project's generator folder joined with its
                    // application name.
                    sALG = SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorApp;
                    string sFileConfig = "";
                    if(type == KT_SerialNumber || type == KT_AdditionalKey)
                    {
                        // The config copy goes next to the order file in the output directory. A
                        // false result from WriteConfigFile is turned into an exception, so the
                        // catch below reports 3013 with this message.
                        sFileConfig = sFileOrder.Replace("lpwasorder.xml", "config-autogen.xml");
                        if (!WriteConfigFile(wpProject, sFileConfig, type))
                        {
                            throw new Exception("Unable to write config file!");
                        }
                    }
                    else
                    {
                        // Service keys use the project's generator config unchanged.
                        sFileConfig = SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorConfig;
                    }
				    sLog = sOutputDirectory + "lpwassn.log";
				    // Example for a service key with output directory D: -o Dlpwasorder.xml -c
				    // followed by generator folder plus config name, -xk Dalgoutput.xml -l
				    // Dlpwassn.log -xml yes, then the -tck value added below.
				    sFileCommandLineArgument = "-o " + sFileOrder + " -c " + sFileConfig + " -xk " + sKeyFile + " -l " + sLog;
                    if (type == KT_Service)
                        sFileCommandLineArgument = sFileCommandLineArgument + " -xml yes";
                    // The -tck value is derived from the current time through
                    // SWUtil.scrambleTimestamp and appended last, after the optional -xml flag.
                    sFileCommandLineArgument = sFileCommandLineArgument + " -tck " + SWUtil.scrambleTimestamp(DateTime.Now, "<TIMESTAMP_SCRAMBLE_KEY>", 5);

				    ProcessStartInfo startInfo = new ProcessStartInfo(sALG,sFileCommandLineArgument);				
				    startInfo.WindowStyle           = ProcessWindowStyle.Hidden;
				    // UseShellExecute must be false for RedirectStandardOutput to be allowed.
				    startInfo.UseShellExecute       = false; 
				    startInfo.RedirectStandardOutput= true;
                    // The generator runs with its own folder as working directory, not the web
                    // application's.
                    startInfo.WorkingDirectory = SWUtil.fitPath(wpProject.GeneratorPath);

				    Process myProcess = new Process();
				    myProcess.StartInfo = startInfo;
				    myProcess.Start();

				    // Standard output is read to the end before WaitForExit. This way the
				    // generator cannot stall on a full output pipe while this thread waits for it
				    // to exit.
				    string sResult = myProcess.StandardOutput.ReadToEnd();
				    myProcess.WaitForExit();

				    // Exit code 0 alone is not success: the key file must also exist, otherwise
				    // the result is 3012.
				    if (myProcess.ExitCode == 0)
				    {
                        if (File.Exists(sKeyFile))
					    {
						    iRetCode = 0;
                            LPWebFrontend.LogDebug("Reading ALG result...");

						    //-------------------------------------
						    LPWebFrontend.LogDebug("try to read keyfile '" + sKeyFile + "'");
                            if (type == KT_Service)
                            {
                                // A new ALGkeys replaces the caller's object even when reading
                                // fails, so on 3012 the caller receives this fresh object.
                                algkeys = new LpWeb.ALGkeys();
                                if (algkeys.readFromXML(sKeyFile) == 0)
                                {
                                    LPWebFrontend.LogDebug("ALG result successfully read.");
                                }
                                else
                                {
                                    LPWebFrontend.LogError("Can not read ALG results from file '" + sKeyFile + "'.");
                                    iRetCode = 3012;
                                }
                            }
                            else
                            {
                                // Each line of the key file is appended followed by an HTML line
                                // break, and empty lines contribute only the break. Lines A,
                                // empty, B give A, break, break, B, break. sKeys then holds the
                                // same text with CRLF separators.
                                StreamReader cSR = new StreamReader(sKeyFile, Encoding.UTF7);

                                keys = "";
                                string sLine = "";
                                while ((sLine = cSR.ReadLine()) != null)
                                {
                                    if (sLine != "")
                                        keys = keys + sLine.ToString();
                                    keys = keys + "<br/>";
                                }
                                cSR.Close();
                                //---- for copying by user -------
                                sKeys = keys.Replace("<br/>", "\r\n");
                            }
					    }
					    else
					    {
						    LPWebFrontend.LogWarn("No outputfile '" + sKeyFile + "' found!");
						    iRetCode = 3012;
					    }
				    }
				    else
				    {
					    // The error text is a localized prefix (text 329 for serial numbers, 330
					    // otherwise) followed by a description mapped from the generator's exit
					    // code. Any code outside 1 to 13 gives unknown error.
					    iRetCode = 3013;
                        if (type == KT_SerialNumber)
                            error = LanguageCollection.getTextForID(sLanguage, 329) + " ";
                        else
                            error = LanguageCollection.getTextForID(sLanguage, 330) + " ";
                        switch (myProcess.ExitCode)
					    {
						    case  1: error = error + "no product in product configuration"; break;
						    case  2: error = error + "product configuration could not be read. Check for a XML error"; break;
						    case  3: error = error + "no Modules for an project found"; break;
						    case  4: error = error + "loading of module failed"; break;
						    case  5: error = error + "inconsistent  product data"; break;
						    case  6: error = error + "inconsistent module data"; break;
						    case  7: error = error + "order file could not be read. Check for a XML error"; break;
						    case  8: error = error + "inconsistent order file"; break;
						    case  9: error = error + "order process failed"; break;
						    case 10: error = error + "writing of files failed"; break;
						    case 11: error = error + "licence expired. Perhaps no of projects exhausted or necessary rights to write to this folder are missing."; break;
						    case 12: error = error + "wrong count of arguments"; break;
                            case 13: error = error + "Licence too old"; break;
						    default: error = error + "unknown error"; break;
					    }
				    }
                    // Ends the process only if it is still running: first it asks the process to
                    // close its main window, and kills it if that request fails. Close then
                    // releases the Process resources.
                    if (!myProcess.HasExited)
                    {
                        if (!myProcess.CloseMainWindow())
                        {
                            myProcess.Kill();
                        }
                    }
                    myProcess.Close();
			    }
			    else
			    {
				    error = LanguageCollection.getTextForID(sLanguage, 300); //"Process of creating the order file failed"
				    iRetCode = 3013;
			    }
		    }
		    catch(Exception e)
		    {
			    // This includes the config-file failure thrown above, so its message reaches the
			    // caller in error.
			    error = "Error while generating a key: " + e.Message;
			    LPWebFrontend.LogError("Error while generating a key: ", e);
			    iRetCode = 3013;
		    }
		    return iRetCode;
	    }

        /// <summary>
        /// Loads the project's generator config and forces key-generation settings on every Product
        /// element and on the Module elements of its first Modules child. The result is saved to
        /// sNewConfig, and the source config is left as it was. The method reads sDemoversion and
        /// iAdditionalLicences, so it must run after GenerateKey sets them. Any exception is logged
        /// and turns into false.
        /// </summary>
        private bool WriteConfigFile(LpWeb.WebProject prj, string sNewConfig, int type)
        {
            // for generating a new serialnumber for an new project and a additional key for an existing project 
            string sFileConfig = SWUtil.fitPath(prj.GeneratorPath) + prj.GeneratorConfig;
            string sProjectId = "";
            bool bRet = true;
		    try
		    {
                XmlDocument docLicXML = new XmlDocument();
                // Without a resolver, loading does not fetch external DTDs or entities referenced
                // by the config.
                docLicXML.XmlResolver = null;
                docLicXML.Load(sFileConfig);
                XmlNodeList pProductNodeList = docLicXML.GetElementsByTagName("Product");
                if(pProductNodeList != null)
                {
                    XmlNode pNode;

                    for (int i=0; i< pProductNodeList.Count; i++)
                    {
                        // sProjectId only feeds the no-modules warning. A product without
                        // ProductID keeps the previous product's ID there.
                        pNode = pProductNodeList.Item(i).SelectSingleNode("ProductID");
                        if (pNode != null)
                            sProjectId = pNode.InnerText;
                    
                        //reset most product configs
                        pNode = pProductNodeList.Item(i).SelectSingleNode("LicenceFile");
                        // Each product-level setting follows the same pattern: overwrite the
                        // existing child's text, or append a new child with that value. Here
                        // licence files are turned off, activation keys on and copy protection set
                        // to 0.
                        if (pNode != null)  pNode.InnerText = "no";
                        else{ pNode = docLicXML.CreateNode(XmlNodeType.Element, "LicenceFile", ""); pNode.InnerText = "no"; pProductNodeList.Item(i).AppendChild(pNode);}

                        pNode = pProductNodeList.Item(i).SelectSingleNode("LicenceFileID");
                        if (pNode != null) pNode.InnerText = "no";
                        else { pNode = docLicXML.CreateNode(XmlNodeType.Element, "LicenceFileID", ""); pNode.InnerText = "no"; pProductNodeList.Item(i).AppendChild(pNode); }
                        
                        pNode = pProductNodeList.Item(i).SelectSingleNode("ActivationKey");
                        if (pNode != null) pNode.InnerText = "yes";
                        else { pNode = docLicXML.CreateNode(XmlNodeType.Element, "ActivationKey", ""); pNode.InnerText = "yes"; pProductNodeList.Item(i).AppendChild(pNode); }

                        pNode = pProductNodeList.Item(i).SelectSingleNode("CopyProtection");
                        if (pNode != null) pNode.InnerText = "0";
                        else { pNode = docLicXML.CreateNode(XmlNodeType.Element, "CopyProtection", ""); pNode.InnerText = "0"; pProductNodeList.Item(i).AppendChild(pNode); }

                        pNode = pProductNodeList.Item(i).SelectSingleNode("CreateCopyProtectionKey");
                        if (pNode != null) pNode.InnerText = "no";
                        else { pNode = docLicXML.CreateNode(XmlNodeType.Element, "CreateCopyProtectionKey", ""); pNode.InnerText = "no"; pProductNodeList.Item(i).AppendChild(pNode); }

                        //special handling for some parameters
                        pNode = pProductNodeList.Item(i).SelectSingleNode("Modules"); // only one tag "Modules" allowed
                        if (pNode != null)
                        {
                            // pNode is reused for each module setting from here on.
                            XmlNodeList pModuleNodeList = pNode.SelectNodes("Module");
                            for (int j = 0; j < pModuleNodeList.Count; j++)
                            {
                                // set modules for demoversion
                                pNode = pModuleNodeList.Item(j).SelectSingleNode("Demoversion");
                                if (pNode != null)
                                {
                                    // An empty demoversion removes the module's Demoversion
                                    // element, leaving the generator default. Any other value is
                                    // written into the element, which is added if missing.
                                    switch (sDemoversion)
                                    {
                                        case "":
                                            pModuleNodeList.Item(j).RemoveChild(pNode); // default value
                                            break;
                                        default:
                                            pNode.InnerText = sDemoversion;
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (sDemoversion)
                                    {
                                        case "":
                                            break;
                                        default:
                                            pNode = docLicXML.CreateNode(XmlNodeType.Element, "Demoversion", "");
                                            pNode.InnerText = sDemoversion;
                                            pModuleNodeList.Item(j).AppendChild(pNode);
                                            break;
                                    }
                                }

                                pNode = pModuleNodeList.Item(j).SelectSingleNode("WebActivation");
                                if (pNode != null)
                                {
                                    // Serial numbers set WebActivation to 1 at module level.
                                    // Additional keys drop the element, while their order file
                                    // carries WebActivation 3.
                                    if (type == KT_SerialNumber)
                                        pNode.InnerText = "1";
                                    else
                                        pModuleNodeList.Item(j).RemoveChild(pNode);
                                }
                                else
                                {
                                    if (type == KT_SerialNumber)
                                    {
                                        pNode = docLicXML.CreateNode(XmlNodeType.Element, "WebActivation", "");
                                        pNode.InnerText = "1";
                                        pModuleNodeList.Item(j).AppendChild(pNode);
                                    }
                                }

                                pNode = pModuleNodeList.Item(j).SelectSingleNode("LocalReuse");
                                if (pNode != null)
                                {
                                    // LocalReuse ends up yes for both key types that reach this
                                    // method.
                                    if (type == KT_SerialNumber)
                                        pNode.InnerText = "yes";
                                    else if (type == KT_AdditionalKey)
                                        pNode.InnerText = "yes";
                                }
                                else
                                {
                                    pNode = docLicXML.CreateNode(XmlNodeType.Element, "LocalReuse", "");
                                    if (type == KT_SerialNumber)
                                        pNode.InnerText = "yes";
                                    else if (type == KT_AdditionalKey)
                                        pNode.InnerText = "yes";
                                    pModuleNodeList.Item(j).AppendChild(pNode);
                                }

                                // Module-level ForceOnlineCheck is forced to no only for serial
                                // numbers. Additional keys keep the config's value, and their
                                // order file carries the caller's flag.
                                if (type != KT_AdditionalKey)
                                {
                                    pNode = pModuleNodeList.Item(j).SelectSingleNode("ForceOnlineCheck");
                                    if (pNode != null)
                                        pNode.InnerText = "no";
                                    else
                                    {
                                        pNode = docLicXML.CreateNode(XmlNodeType.Element, "ForceOnlineCheck", "");
                                        pNode.InnerText = "no";
                                        pModuleNodeList.Item(j).AppendChild(pNode);
                                    }
                                }

                                // Every module gets a single fixed-value key: CreateMultipleKeys
                                // no and FixedValue yes.
                                pNode = pModuleNodeList.Item(j).SelectSingleNode("CreateMultipleKeys");
                                if (pNode != null)
                                    pNode.InnerText = "no";
                                else
                                {
                                    pNode = docLicXML.CreateNode(XmlNodeType.Element, "CreateMultipleKeys", "");
                                    pNode.InnerText = "no";
                                    pModuleNodeList.Item(j).AppendChild(pNode);
                                }

                                pNode = pModuleNodeList.Item(j).SelectSingleNode("FixedValue");
                                if (pNode != null)
                                    pNode.InnerText = "yes";
                                else
                                {
                                    pNode = docLicXML.CreateNode(XmlNodeType.Element, "FixedValue", "");
                                    pNode.InnerText = "yes";
                                    pModuleNodeList.Item(j).AppendChild(pNode);
                                }

                                pNode = pModuleNodeList.Item(j).SelectSingleNode("Value");
                                if (pNode != null)
                                {
                                    // Value becomes the caller's licence count in every module
                                    // alike; additionalLicences 5 writes 5 into each module.
                                    if (type == KT_SerialNumber)
                                        pNode.InnerText = iAdditionalLicences.ToString();
                                    else if (type == KT_AdditionalKey)
                                        pNode.InnerText = iAdditionalLicences.ToString();
                                }
                                else
                                {
                                    pNode = docLicXML.CreateNode(XmlNodeType.Element, "Value", "");
                                    if (type == KT_SerialNumber)
                                        pNode.InnerText = iAdditionalLicences.ToString();
                                    else if (type == KT_AdditionalKey)
                                        pNode.InnerText = iAdditionalLicences.ToString();
                                    pModuleNodeList.Item(j).AppendChild(pNode);
                                }
                            }
                        } else 
                            LPWebFrontend.LogWarn("the product '" + sProjectId + "' has no modules!");
                    }
                    // Saved only after all products are processed, so an exception midway writes
                    // no new copy in this call.
                    docLicXML.Save(sNewConfig);
                } else {
                    throw new Exception("no products found in config file!");
                }
		    }
		    catch(Exception e)
		    {
			    LPWebFrontend.LogError("Error in LPWASALGInterface.WriteConfigFile: ", e);
                bRet = false;
		    }
            return bRet;
	    }

	    /// <summary>
	    /// write infomation to order.xml file
	    /// </summary>
	    private bool WriteOrderFile(string orderPath, int type)
	    {
            // Writes an LP-Order document with OrderInformation, Product and Registration sections
            // built from the per-call fields. Service orders leave OrderInformation empty and give
            // Product only Quantity and ProductID. Returns false after logging if building or
            // saving throws.
            bool bRet = true;
		    try
		    {
			    //------ create XML-File ---------
			    XmlDocument xmlDoc = new XmlDocument();
			    XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
			    XmlElement root    = xmlDoc.CreateElement("LP-Order");
			    // DocumentElement is still null here, so the declaration becomes the first node
			    // and the root is appended after it.
			    xmlDoc.InsertBefore(dec, xmlDoc.DocumentElement);
			    xmlDoc.AppendChild(root);

			    //--- OrderInformation ---------------
			    XmlElement element = xmlDoc.CreateElement("OrderInformation");
                if (type != KT_Service)
                {
			        NewXMLElement(xmlDoc, element, "OrderID", sOrderId);               // raus für service
			        // PurchaseDate uses the current culture's default date-time format.
			        NewXMLElement(xmlDoc, element, "PurchaseDate", DateTime.Now.ToString()); // raus für service
			        // KeyTextLanguage is localized text 331 in the caller's language.
			        NewXMLElement(xmlDoc, element, "KeyTextLanguage", LanguageCollection.getTextForID(sLanguage, 331));
			        NewXMLElement(xmlDoc, element, "NoOfKeys", "1");
			        NewXMLElement(xmlDoc, element, "KeyOutputStyle", "1");
                }
                root.AppendChild(element);

                //--- Produkt ------------------------
			    element = xmlDoc.CreateElement("Product");
			    NewXMLElement(xmlDoc, element, "Quantity", "1");
			    // ProductID is derived from the module id by LPWebFrontend.AcquireModuleID rather
			    // than written as given.
			    NewXMLElement(xmlDoc, element, "ProductID", LPWebFrontend.AcquireModuleID(sModuleId));
                if (type != KT_Service)
                {
                    // Empty days are written as 0.
                    if (sAdditionalDays != "")
                        NewXMLElement(xmlDoc, element, "Days", sAdditionalDays);
				    else
				        NewXMLElement(xmlDoc, element, "Days", "0");
                    NewXMLElement(xmlDoc, element, "AbsoluteDays", "no");

                    if (type == KT_AdditionalKey)
				    {
					    NewXMLElement(xmlDoc, element, "AbsoluteLics", "no");
					    // Ablaufdatum setzen auch wenn die Lizenz offline funzt.
					    if (sValidUntilDay != "")
						    NewXMLElement(xmlDoc, element, "ValidUntilDay", sValidUntilDay);
					    NewXMLElement(xmlDoc, element, "WebActivation", "3");
					    // The flag is written as bool.ToString output, True or False.
					    NewXMLElement(xmlDoc, element, "ForceOnlineCheck", bForceOnlineCheck.ToString());
				    }
				    else
				    {
					    NewXMLElement(xmlDoc, element, "AbsoluteLics", "yes");
					    NewXMLElement(xmlDoc, element, "WebActivation", "1");
					    // Serial numbers get an empty ForceOnlineCheck element.
					    NewXMLElement(xmlDoc, element, "ForceOnlineCheck", "");
				    }
                }
                root.AppendChild(element);
                //--- Registrierung ------------------
                element = xmlDoc.CreateElement("Registration");
                NewXMLElement(xmlDoc, element, "RegistrationName", sRegistrationName);
                // Serial numbers carry no installation code from the caller. They get
                // CopyProtection -1 and an installation code built by InstCodeString from an empty
                // string and 0.
                if (type == KT_SerialNumber)
                {
                    NewXMLElement(xmlDoc, element, "CopyProtection", "-1");
                    NewXMLElement(xmlDoc, element, "InstallationCode", LPWebFrontend.InstCodeString("", "0"));
                }
                else
                {
                    NewXMLElement(xmlDoc, element, "CopyProtection", iInstCodeType.ToString());
                    NewXMLElement(xmlDoc, element, "InstallationCode", sInstCode);
                }
                root.AppendChild(element);

			    xmlDoc.Save(orderPath);
            }
		    catch(Exception e)
		    {
                LPWebFrontend.LogError("Error while writing order file: ", e);
                bRet = false;
		    }
            return bRet;
	    }
	    /// <summary>
	    /// Erstelle neuen XML-Eintrag (<name>value</name>)
	    /// </summary>
	    private void NewXMLElement( XmlDocument xmlDoc, XmlElement parent, string name, string value )
	    {
		    // The element is appended before its text node. Exceptions are logged and swallowed,
		    // so the caller continues and the order file is still saved.
		    XmlElement element = xmlDoc.CreateElement(name);
		    try
		    {
			    XmlText text = xmlDoc.CreateTextNode(value);
			    parent.AppendChild(element);
			    element.AppendChild(text);
		    }
		    catch(Exception e)
		    {
			    LPWebFrontend.LogError("Error while creating XMLElement: ", e);
		    }
	    }
	    /// <summary>
	    /// check all files
	    /// </summary>
	    /// <returns>true if all files are present</returns>
	    private bool PrepareALGInfo()
	    {
		    // True only when both the generator executable and its config exist in the generator
		    // folder. The config is checked only if the executable exists.
		    bool bRetVal = true;
            if (!File.Exists(SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorApp))
                bRetVal = false;
            if (bRetVal && !File.Exists(SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorConfig))
                bRetVal = false;
            return bRetVal;
	    }

	    /// <summary>
	    /// Builds a mailto link for the last generation. The subject is the project ID with a
	    /// localized label. The body is a localized template with [GeneratedKey] replaced by sKeys.
	    /// </summary>
	    public string GenerateEmailLink()
	    {
		    //***** To *****
		    string mailTo = "the.customer@company.example";
		    //***** Subject ****
		    string projectInfo, mailText;
		    if (iLastType == KT_SerialNumber)
		    {
			    LPWebFrontend.LogAction("GenerateEmailLink after generating a serial number");
			    projectInfo = wpProject.ProjectID + ": " + LanguageCollection.getTextForID(sLanguage, 327); //SoftwareKey or serial number
			    mailText = LanguageCollection.getTextForID(sLanguage, 1002);
		    }
		    else
		    {
			    LPWebFrontend.LogAction("GenerateEmailLink after generating an additional key");
			    projectInfo = wpProject.ProjectID + ": " + LanguageCollection.getTextForID(sLanguage, 328); // Additional key
			    mailText = LanguageCollection.getTextForID(sLanguage, 1003);			
		    }
		    // sKeys is set only by text-file generations. Before one it is null, and
		    // string.Replace with a null replacement removes the placeholder.
		    mailText = mailText.Replace("[GeneratedKey]", sKeys);
		    mailText = LPWebFrontend.String2EmailBody(mailText);
            // Only the subject is percent-encoded here; the body was already converted by
            // String2EmailBody.
            return "mailto:" + mailTo + "?subject=" + Uri.EscapeDataString(projectInfo) + "&body=" + mailText;
	    }
    }
}
