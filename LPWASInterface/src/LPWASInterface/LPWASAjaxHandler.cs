/*
 * Provides two Ajax calls for a page. One stores a sidebar flag in the session. The other finds a
 * request or activation id in a page URL, reads that one row from the database and builds an
 * infobox file for it. The row goes through LPWASRequestInfo or LPWASActivationInfo: the
 * constructor copies columns into string fields by position, and WriteXMLFile writes them as HTML
 * table rows into the user's directory, returning the path from "pagecontent" on. The column order
 * of each SELECT must match the order in which the matching constructor reads. The session entries
 * "LPWebFrontend" and "UserDirectory" must be set before the infobox call.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.IO;

using BrimeVik;
using MKLanguageCollection;
using Ajax;
using LpWeb;
using PelteLin.NET;

namespace LPWASInterface
{
  /// <summary>
  /// Page subclass whose public methods carry AjaxMethod, so client script can call them. Each
  /// method declares the session access it needs: ReadWrite for the setter, Read for the infobox.
  /// </summary>
  public class LPWASAjaxHandler : Page
  {
    #region Methods

   /**
    * stores in the session whether the sidebar is to be shown
    * @param show 
    */
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void ShowSideBar(string show)
    {
      // Any exception is logged and swallowed, so the client gets no result either way.
      try
      {
        // The client's string is stored as given, without checking its value.
        Session["ShowLPWASSidebar"] = show;
      }
      catch (Exception ex)
      {
        LPWebFrontend.LogError("Error in ShowSideBar (Ajax): ", ex);
      }
    }

    /**
     * creates the XML file relevant for the infobox and returns the path to the relevant file  
    * @param url 
    * @param browser 
    * @return string
    */
    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string CreateXML4InfoBox(string url, string browser)
    {
      // Stays "" when no id is found, when any step throws, or when the writer reports no visible
      // fields. The client receives "" in each of these cases.
      string sRetFilename = "";
      string[] AUrlParameter;
      // "-1" marks "no id found" and is tested after the loop. It is a string sentinel, so an id
      // that is literally "-1" counts as none.
      string ActiveParameter = "-1";
      string sqlStatement;
	    string UserDirectory;
      // Chooses the query: 0 for a request id, 1 for an activation id, -1 while neither has been
      // seen.
      int number = -1;

      // Created before the try so the finally block can close it. It is opened only when an id was
      // found, and closing an unopened SqlConnection is allowed.
      SqlConnection dbconn = new SqlConnection(ConfigurationManager.AppSettings["DB"]);
      // A placeholder command, so the finally block has an object to dispose even when no query
      // runs.
      SqlCommand dbcmd = new SqlCommand();
      LPWASRequestInfo oLPWASRequestInfo;
      LPWASActivationInfo oLPWASActivationInfo;
      // Supplies the user's language and display-field lists to the writers.
      LPWebFrontend lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];

      try
      {
     	  // get the idWASRequest / idWASActivation from the url
        AUrlParameter = url.Split('?')[1].Split('&');
        // Takes the text between the first and second '?' and splits it on '&'. Example:
        // "x.aspx?a=1&BrimeVikRF_idWASActivation=7" gives ["a=1", "BrimeVikRF_idWASActivation=7"],
        // so the second pair wins with ActiveParameter "7" and number 1. A URL with no '?' throws
        // IndexOutOfRangeException, which is logged below, and the method returns "".
        for (int i = 0; i < AUrlParameter.Length; i++)
        {
          // A substring test, so the name matches anywhere in the pair, including inside a value.
          // Within one pair the request name is checked before the activation name, and the first
          // matching pair ends the loop.
          if (AUrlParameter[i].IndexOf("BrimeVikRF_idWASRequest") != -1 )
          {
            // Keeps only the text between the first and second '='. A pair with no '=' throws, and
            // "BrimeVikRF_idWASRequest=" yields an empty id rather than "-1".
            ActiveParameter = AUrlParameter[i].Split('=')[1];
            number = 0;
            break;
          }
          else if (AUrlParameter[i].IndexOf("BrimeVikRF_idWASActivation") != -1 )
          {
            // Same extraction as for the request id.
            ActiveParameter = AUrlParameter[i].Split('=')[1];
            number = 1;
            break;
          }
        }
          
          // an ID was found
          if (ActiveParameter != "-1")
          {
            // SELECT statement for a particular WASRequest
            if (number == 0)
            {
              // The 17 columns must stay in the order the LPWASRequestInfo constructor reads them,
              // with HResult last. The INNER JOIN means a request with no tblHistory row returns
              // no rows. The object then keeps empty fields, and the file is still written, named
              // "R.xml".
              sqlStatement = "SELECT R.idWASRequest, R.Projectname, R.LicenceId, R.eMail, R.TheKey, R.LPVersion, R.Customername, " +
                             "R.OEMName, R.RunNo, R.ModuleId, R.IPAddress, R.RequestTime, R.RequestType, R.Result, R.FileDate, R.FileVersion, " +
                             "H.Result AS HResult FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest = H.idxWASRequest " +
                             "WHERE R.idWASRequest = @id";

              // Open connection and execute command
              dbconn.Open();
              dbcmd = new SqlCommand(sqlStatement, dbconn);
              // The id goes in as a parameter, not as concatenated SQL. AddWithValue gives it a
              // string type here, since ActiveParameter is a string.
              dbcmd.Parameters.AddWithValue("@id", ActiveParameter);
              // The constructor reads at most the first row and closes the reader before the file
              // is written.
              oLPWASRequestInfo = new LPWASRequestInfo(dbcmd.ExecuteReader());
              
              // Write XML file for the infobox
              UserDirectory = Session["UserDirectory"].ToString();
              // UserDirectory must contain "pagecontent"; otherwise the Substring in WriteXMLFile
              // throws and the exception is logged here.
              sRetFilename = oLPWASRequestInfo.WriteXMLFile(lpwebfrontend, UserDirectory);
            }
            // SELECT statement for a particular WASActivation
            else if (number == 1)
            {
              // The 12 columns must match the read order of the LPWASActivationInfo constructor.
              sqlStatement = "SELECT A.idWASActivation, A.Projectname, A.ModuleId, A.KeyType, A.EntryKey, A.IsLocked, A.Tries, " +
                             "A.MaxTries, A.CheckLicenceDays, A.ExternalGroup, A.ExternalId, A.Notice FROM tblWASActivation A " +
                             "WHERE A.idWASActivation = @id";

              // Open connection and execute statement
              dbconn.Open();
              dbcmd = new SqlCommand(sqlStatement, dbconn);
              dbcmd.Parameters.AddWithValue("@id", ActiveParameter);
              // As for requests, the constructor consumes and closes the reader.
              oLPWASActivationInfo = new LPWASActivationInfo(dbcmd.ExecuteReader());
              
              // Write XML file for the infobox
              UserDirectory = Session["UserDirectory"].ToString();
              // Any exception from the writer, including its MaxTries lookup, lands in the catch
              // below and leaves the return value "".
              sRetFilename = oLPWASActivationInfo.WriteXMLFile(lpwebfrontend, UserDirectory);
            }
          }
      }
      catch (Exception e)
      {
        // Every failure ends here, from parsing the URL to writing the file. A failure inside
        // WriteXMLFile leaves sRetFilename at "", because the assignment never completes.
        LPWebFrontend.LogError("Error in CreateXML4INfoBox (Ajax): ", e);
      }
      finally
      {
        // Runs on every path, whether or not a query was executed or the connection was opened.
        dbcmd.Dispose();
        dbconn.Close();
	      dbconn.Dispose();
      }

      // send back the path to the XML file relative to "pagecontent"
      return sRetFilename;
    }
    #endregion
  }

/// <summary>
/// Holds one tblWASRequest row, joined with its history result, as display strings and writes it
/// out as an infobox file.
/// </summary>
public class LPWASRequestInfo
{
  #region Members
  /// <summary>
  /// Every field starts as "" and keeps that value when the column is NULL or the query returned no
  /// row.
  /// </summary>
  private string sIdWASRequest = "";
  private string sProjectname = "";
  private string sLicenceId = "";
  private string sEmail = "";
  private string sTheKey = "";
  private string sLPVersion = "";
  private string sCustomername = "";
  private string sOEMName = "";
  private string sRunNo = "";
  private string sModuleId = "";
  private string sIPAddress = "";
  private string sRequestTime = "";
  private string sRequestType = "";
  private string sResult = "";
  private string sFileDate = "";
  private string sFileVersion = "";
  private string sHistoryResult = "";
  #endregion Members

  #region Constructor
  /// <summary>
  /// Reads columns by position: i starts at -1 and ++i advances it before each check, so the reads
  /// cover indexes 0 to 16 in SELECT order. Adding or moving a column in the query shifts every
  /// later read. A typed getter such as GetInt32 throws InvalidCastException if the column has
  /// another type.
  /// </summary>
  public LPWASRequestInfo(SqlDataReader reader)
  {
    int i = -1;

    if(reader.IsClosed == false)
    {
      if(reader.HasRows)
      {
        // Only the first row is read. If the join returns several history rows for one request,
        // the later ones are ignored.
        reader.Read();

        // idWASRequest
        if(!reader.IsDBNull(++i))
        {
          sIdWASRequest = reader.GetInt32(i).ToString();
        }
        // Projectname 
        if(!reader.IsDBNull(++i))
        {
          sProjectname = reader.GetString(i);
        }
        // LicenceId 
        if(!reader.IsDBNull(++i))
        {
          sLicenceId = reader.GetString(i);
        }
        // eMail
        if(!reader.IsDBNull(++i))
        {
          sEmail = reader.GetString(i);
        }
        // TheKey
        if(!reader.IsDBNull(++i))
        {
          sTheKey = reader.GetString(i);
        }
        // LPVersion 
        if(!reader.IsDBNull(++i))
        {
          sLPVersion = reader.GetString(i);
        }
        // Customername 
        if(!reader.IsDBNull(++i))
        {
          sCustomername = reader.GetString(i);
        }
        // OEMName
        if(!reader.IsDBNull(++i))
        {
          sOEMName = reader.GetString(i);
        }
        // RunNo
        if(!reader.IsDBNull(++i))
        {
          sRunNo = reader.GetInt32(i).ToString();
        }
        // ModuleId
        if(!reader.IsDBNull(++i))
        {
          sModuleId = reader.GetString(i);
        }
        // IPAddress
        if(!reader.IsDBNull(++i))
        {
          sIPAddress = reader.GetString(i);
        }
        // RequestTime 
        if(!reader.IsDBNull(++i))
        {
          // DateTime.ToString uses the current culture, and Date.DB2DisplayValue receives that
          // text when the file is written.
          sRequestTime = reader.GetDateTime(i).ToString();
        }
        // RequestType 
        if(!reader.IsDBNull(++i))
        {
          sRequestType = reader.GetInt32(i).ToString();
        }
        // Result
        if(!reader.IsDBNull(++i))
        {
          sResult = reader.GetInt32(i).ToString();
        }
        // FileDate
        if(!reader.IsDBNull(++i))
        {
          sFileDate = reader.GetDateTime(i).ToString();
        }
        // FileVersion 
        if(!reader.IsDBNull(++i))
        {
          sFileVersion = reader.GetInt32(i).ToString();
        }
        // HResult 
        if(!reader.IsDBNull(++i))
        {
          // Index 16: the HResult alias from the joined tblHistory row.
          sHistoryResult = reader.GetInt32(i).ToString();
        }
      }
    }

    // Close reader in any case!!! 
    reader.Close();
  }
  #endregion Constructor

  #region Methods

  /// <summary>
  /// HtmlEncode escapes markup characters, and the Replace ensures an apostrophe becomes &amp;#39;,
  /// because the generated attributes use single quotes. Example: "O'Neil &amp; Co" becomes
  /// "O&amp;#39;Neil &amp;amp; Co".
  /// </summary>
  private static string EncodeText(string value)
  {
    return HttpUtility.HtmlEncode(value).Replace("'", "&#39;");
  }

  /**
   * writes a XML file containing the fields of a WASRequest 
   * @param lpwebfrontend 
   * @param path 
   * @return string
   */
  public string WriteXMLFile(LPWebFrontend lpwebfrontend, string path)
  {
    string sRetFilename;
    int countVisibleFields = 0;

    path += "R" + sIdWASRequest + ".xml";
    // That example returns "pagecontent/u1/R42.xml": everything from the first "pagecontent" on,
    // with backslashes turned to forward slashes.
    sRetFilename = path.Substring(path.IndexOf("pagecontent")).Replace('\\', '/');

    //create new file
    StreamWriter xmlsw = new StreamWriter(path, false);

    // StreamWriter opened with append false overwrites any earlier file for the same id. Its
    // default encoding is UTF-8, which matches this declaration.
    xmlsw.WriteLine("<?xml version='1.0' encoding='utf-8' ?>");
    xmlsw.WriteLine("<InfoBoxes>");
    xmlsw.WriteLine("<InfoBox>");
    xmlsw.WriteLine("<table class='InfoBoxTable'>");
    xmlsw.WriteLine("<thead class='InfoBoxHeader'>");
    // The header text comes from the language collection and is written without encoding.
    xmlsw.WriteLine("<tr><td colspan='2'>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>"); 
    xmlsw.WriteLine("</thead>");
    xmlsw.WriteLine("<tbody class='InfoBoxDetail'>");

    // A field is shown when the grid does not show it: its text ID is not in the user's list.
    // Project
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "85") == -1)
    {
      // Each shown field writes a label row and a separator row. The list is split on ';' again
      // for every field, and entries must match the ID text exactly.
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECT) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sProjectname) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Licence Id
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "44") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 44) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sLicenceId) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // EMail
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "45") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":</td>");
      // The same encoded address appears in the single-quoted href and in the link text.
      xmlsw.WriteLine("<td><a href='mailto:" + EncodeText(sEmail) + "'>" + EncodeText(sEmail) + "</a></td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Key
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "39") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sTheKey) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Version
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "97") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 97) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sLPVersion) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Customername
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "38") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.CUSTOMERNAME) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sCustomername) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // OEMName
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "98") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 98) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sOEMName) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // RunNo
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "99") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 99) + ":</td>");
      // Written unencoded, since it holds only digits or "".
      xmlsw.WriteLine("<td>" + sRunNo + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // ModuleId
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "46") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sModuleId) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // RequestTime
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "100") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 100) + ":</td>");
      // The culture-formatted DateTime string, or "" for NULL, is converted for display by the
      // frontend's date handler.
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.Date.DB2DisplayValue(sRequestTime, "") + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // RequestType
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "68") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 68) + ":</td>");
      // The integer code as text is turned into display text by the frontend.
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(sRequestType,"") + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }
 
    // FileDate
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "96") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 96) + ":</td>");
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.Date.DB2DisplayValue(sFileDate,"") + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // FileVersion
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "95") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 95) + ":</td>");
      // Written unencoded, since it holds only digits or "".
      xmlsw.WriteLine("<td>" + sFileVersion + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Result
    // if Result in Request and in History are not Same, show both 
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASRequest.Split(';'), "69") == -1)
    {
      // The last possible row, so no separator row follows it.
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.RESULT) + ":</td>");
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.RequestResult.DB2DisplayValue(sResult, sHistoryResult) + "</td>");
      xmlsw.WriteLine("</tr>");
      countVisibleFields++;
    }

    // Close open tags
    xmlsw.WriteLine("</tbody>");
    xmlsw.WriteLine("</table>");
    xmlsw.WriteLine("</InfoBox>");
    xmlsw.WriteLine("</InfoBoxes>");
    // Close flushes the buffered lines to the file and releases it.
    xmlsw.Close();

    // False Request
    if (countVisibleFields == 0)
    {
      // The file already exists at this point, but returning "" tells the client there is nothing
      // to show. Example: if all 13 field IDs are in the user's list, no row is written and no
      // path is returned.
      sRetFilename = "";
    }
    
    return sRetFilename;
  
    #endregion Methods
  }
}

/// <summary>
/// This mirrors LPWASRequestInfo for one tblWASActivation row. Its visibility checks use the user's
/// DisplayFieldsWASActivation list, the activation grid's columns.
/// </summary>
public class LPWASActivationInfo
{
 #region Members
  /// <summary>
  /// Like the request fields: "" by default, and still "" for a NULL column or when there is no
  /// row.
  /// </summary>
  private string sIdWASActivation = "";
  private string sProjectname = "";
  private string sModuleId = "";
  private string sKeyType = "";
  private string sEntrykey = "";
  private string sIsLocked = "";
  private string sTries = "";
  private string sMaxTries = "";
  private string sCheckLicenceDays = "";
  private string sExternalGroup = "";
  private string sExternalId = "";
  private string sNotice = "";
  #endregion Members
  
  #region Constructor
  /// <summary>
  /// Same positional scheme as LPWASRequestInfo, here covering indexes 0 to 11 in the SELECT's
  /// column order.
  /// </summary>
  public LPWASActivationInfo(SqlDataReader reader)
  {
    int i = -1;

    if(reader.IsClosed == false)
    {
      if(reader.HasRows)
      {
        reader.Read();

        // idWASActivation
        if(!reader.IsDBNull(++i))
        {
          sIdWASActivation = reader.GetInt32(i).ToString();
        }
        // Projectname 
        if(!reader.IsDBNull(++i))
        {
          sProjectname = reader.GetString(i);
        }
        // ModuleId 
        if(!reader.IsDBNull(++i))
        {
          sModuleId = reader.GetString(i);
        }
        // KeyType 
        if(!reader.IsDBNull(++i))
        {
          sKeyType = reader.GetInt32(i).ToString();
        }
        // EntryKey 
        if(!reader.IsDBNull(++i))
        {
          sEntrykey = reader.GetString(i);
        }
        // IsLocked 
        if(!reader.IsDBNull(++i))
        {
          // Boolean.ToString gives "True" or "False", and IsLocked.DB2DisplayValue receives that
          // text.
          sIsLocked = reader.GetBoolean(i).ToString();
        }
        // Tries 
        if(!reader.IsDBNull(++i))
        {
          sTries = reader.GetInt32(i).ToString();
        }
        // MaxTries 
        if(!reader.IsDBNull(++i))
        {
          sMaxTries = reader.GetInt32(i).ToString();
        }
        // CheckLicenceDays 
        if(!reader.IsDBNull(++i))
        {
          sCheckLicenceDays = reader.GetInt32(i).ToString();
        }
        // ExternalGroup 
        if(!reader.IsDBNull(++i))
        {
          sExternalGroup = reader.GetString(i);
        }
        // ExternalId
        if(!reader.IsDBNull(++i))
        {
          sExternalId = reader.GetString(i);
        }
        // Notice
        if(!reader.IsDBNull(++i))
        {
          sNotice = reader.GetString(i);
        }
      }
    }

    // Close reader in any case!!! 
    reader.Close();
  }
  #endregion Constructor

 #region Methods

  private static string EncodeText(string value)
  {
    return HttpUtility.HtmlEncode(value).Replace("'", "&#39;");
  }
  
  /**
   * writes a XML file containing the fields of a WASActivation 
   * @param lpwebfrontend 
   * @param path
   * @return string
   */
  public string WriteXMLFile(LPWebFrontend lpwebfrontend, string path)
  { 
    string sRetFilename;
    int countVisibleFields = 0;

    // The "A" prefix keeps activation files apart from request files in the same directory, so
    // activation 7 writes "A7.xml" and request 7 writes "R7.xml".
    path += "A" + sIdWASActivation + ".xml";
    sRetFilename = path.Substring(path.IndexOf("pagecontent")).Replace('\\', '/');

    // create new file
    StreamWriter xmlsw = new StreamWriter(path, false);

    xmlsw.WriteLine("<?xml version='1.0' encoding='utf-8' ?>");
    xmlsw.WriteLine("<InfoBoxes>");
    xmlsw.WriteLine("<InfoBox>");
    xmlsw.WriteLine("<table class='InfoBoxTable'>");
    xmlsw.WriteLine("<thead class='InfoBoxHeader'>");
    xmlsw.WriteLine("<tr><td colspan='2'>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>");
    xmlsw.WriteLine("</thead>");
    xmlsw.WriteLine("<tbody class='InfoBoxDetail'>");

    // A field is shown when the grid does not show it: its text ID is not in the user's list.
    // Project
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "85") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.PROJECT) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sProjectname) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // ModuleId
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "46") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sModuleId) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // KeyType
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "37") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 37) + ":</td>");
      // The integer key type as text is turned into display text by the frontend.
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(sKeyType,"") + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++; 
    }

    // EntryKey
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "39") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sEntrykey) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }
    
    // IsLocked
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "35") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, textIDs.ISLOCKED) + ":</td>");
      // Receives "True", "False", or "" when the column was NULL.
      xmlsw.WriteLine("<td>" + lpwebfrontend.DataManipulation.IsLocked.DB2DisplayValue(sIsLocked,"") + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Tries
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "70") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 70) + ":</td>");
      xmlsw.WriteLine("<td>" + sTries + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // MaxTries
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "36") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 36) + ":</td>");
      // An empty sMaxTries means the column was NULL, so the value is asked from the frontend
      // instead.
      if (sMaxTries != "")
      {
        xmlsw.WriteLine("<td>" + sMaxTries + "</td>");
      }
      else
      {
        // Looks the value up by project and key type. If KeyType was also NULL,
        // Convert.ToInt32("") throws FormatException, and the caller logs it and returns "".
        xmlsw.WriteLine("<td>" + lpwebfrontend.getMaxTries(sProjectname, Convert.ToInt32(sKeyType)) + "</td>");
      }
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // CheckLicenceDays
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "71") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 71) + ":</td>");
      // Written unencoded, since it holds only digits or "".
      xmlsw.WriteLine("<td>" + sCheckLicenceDays + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // ExternalGroup
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "87") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 87) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sExternalGroup) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // ExternalId
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "88") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 88) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sExternalId) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }

    // Notice
    if (Array.IndexOf(lpwebfrontend.userloggedin.DisplayFieldsWASActivation.Split(';'), "135") == -1)
    {
      xmlsw.WriteLine("<tr>");
      xmlsw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":</td>");
      xmlsw.WriteLine("<td>" + EncodeText(sNotice) + "</td>");
      xmlsw.WriteLine("</tr>");
      xmlsw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
      countVisibleFields++;
    }
    
    // Close open tags
    xmlsw.WriteLine("</tbody>");
    xmlsw.WriteLine("</table>");
    xmlsw.WriteLine("</InfoBox>");
    xmlsw.WriteLine("</InfoBoxes>");
    xmlsw.Close();

    // Request was invalid 
    if (countVisibleFields == 0)
    {
      // As for requests, the file remains on disk, but the empty return means the client shows no
      // infobox.
      sRetFilename = "";
    }

    return sRetFilename;
  }
 #endregion Methods
}
}
