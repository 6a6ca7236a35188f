/*
 * Holds one report's definition: its ID, name, SQL text and the filter values chosen for it.
 * SetReportFilter turns those filters into readable lines on a J4L RReport area, writing into
 * items named Filter0 to Filter4. The item used for the field condition depends on whether a
 * customer-name filter is set. LPWASReportDataCollection keeps the reports in a list with lookup
 * by position or by ID.
 */
using System.Collections.Generic;
using System.Linq;
using J4L.RReport;

using System.Data.Odbc;
using log4net;
namespace LPWASInterface
{
    public class LPWASReportData
    {
        /// <summary>
        /// Set only through the constructor; the collection's string indexer matches on it.
        /// </summary>
        private string sID;
        private string sReportName;
        private string sSQL4Report;

        private string sRepFilterProject;
        private string sRepFilterEntryKey;
        private string sRepFilterFrom;
        private string sRepFilterTo;
        private string sRepFilterField;
        private string sRepFilterCondition;
        private string sRepFilterValue;
        private string sRepFilterCustomername;

        public string ID 
        { 
            get  { return sID; } 
        }
        public string ReportName
        {
            get { return sReportName; }
            set { sReportName = value; }
        }
        public string SQL4Report
        {
            get { return sSQL4Report; }
            set { sSQL4Report = value; }
        }

        public string RepFilterProject
        {
            get { return sRepFilterProject; }
            set { sRepFilterProject = value; }
        }
        public string RepFilterEntryKey
        {
            get { return sRepFilterEntryKey; }
            set { sRepFilterEntryKey = value; }
        }
        public string RepFilterFrom
        {
            get { return sRepFilterFrom; }
            set { sRepFilterFrom = value; }
        }
        public string RepFilterTo
        {
            get { return sRepFilterTo; }
            set { sRepFilterTo = value; }
        }
        public string RepFilterField
        {
            get { return sRepFilterField; }
            set { sRepFilterField = value; }
        }
        public string RepFilterCondition
        {
            get { return sRepFilterCondition; }
            set { sRepFilterCondition = value; }
        }
        public string RepFilterCustomername
        {
            get { return sRepFilterCustomername; }
            set { sRepFilterCustomername = value; }
        }
        public string RepFilterValue
        {
            get { return sRepFilterValue; }
            set { sRepFilterValue = value; }
        }

        #region Konstruktor
        public LPWASReportData(string Id)
        {
            sID = Id;
        }
        #endregion Konstruktor

        /// <summary>
        /// Filter values are compared with the empty string, so an unused filter must be set to
        /// empty; a null value counts as set. getItemByName's result is used without a check.
        /// </summary>
        public void SetReportFilter(RArea filter)
        {
            filter.getItemByName("Filter0").setruntimeValue("View: " + sRepFilterProject);

            if (sRepFilterEntryKey != "")
            {
                filter.getItemByName("Filter3").setruntimeValue("Key like " + sRepFilterEntryKey);
            }
            // With From F and no To, the line reads Interval: RequestTime from F to now. With only
            // To T, it reads from day one to T. With neither, Filter2 is left untouched.
            if (sRepFilterFrom != "")
            {
                string s = "Interval: RequestTime from " + sRepFilterFrom;
                if (sRepFilterTo != "")
                {
                    s += " to " + sRepFilterTo;
                }
                else
                {
                    s += " to now";
                }
                filter.getItemByName("Filter2").setruntimeValue(s);
            }
            else
            {
                if (sRepFilterTo != "")
                {
                    filter.getItemByName("Filter2").setruntimeValue("Interval: RequestTime from day one to " + sRepFilterTo);
                }
            }
            if (sRepFilterField != "")
            {
                string s = sRepFilterField;

                // = and like both read as equals, and <> and not like as not equals. Any other
                // condition adds no words, so field and quoted value are joined directly. Field
                // Hostname, condition <> and value x give Hostname not equals 'x'.
                if (sRepFilterCondition == "=" || sRepFilterCondition == "like")
                {
                    s += " equals ";
                }
                else
                {
                    if (sRepFilterCondition == "<>" || sRepFilterCondition == "not like")
                        s += " not equals "; 
                    else
                    {
                        if (sRepFilterCondition == "<")
                            s += " has to be smaller than "; 
                        else
                        {
                            if (sRepFilterCondition == ">")
                                s += " has to be bigger than "; 
                        }
                    }
                }
                s += "'" + sRepFilterValue + "'";
                // When a customer-name filter exists, Filter4 receives it below, so the field
                // condition moves to Filter1.
                if (sRepFilterCustomername != "")
                {
                    filter.getItemByName("Filter1").setruntimeValue(s);
                }
                else
                {
                    filter.getItemByName("Filter4").setruntimeValue(s);
                }
            }

            if (sRepFilterCustomername != "")
            {
                filter.getItemByName("Filter4").setruntimeValue("Customername like " + sRepFilterCustomername);
            }
        }
    }

    public class LPWASReportDataCollection : System.Collections.CollectionBase
    {
        public LPWASReportDataCollection()
        {
        }

        public LPWASReportData this[int index]
        {
            get { return List[index] as LPWASReportData; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Linear search by ID. Get returns the first match or null. Set replaces every matching
        /// entry and does nothing when none matches.
        /// </summary>
        public LPWASReportData this[string id]
        {
            get 
            { 
                for(int i=0; i<Count; i++)
                {
                    if(this[i].ID == id)
                        return List[i] as LPWASReportData;
                }
                return null;
            }
            set 
            { 
                for(int i=0; i<Count; i++)
                {
                    if(this[i].ID == id)
                        List[i] = value;
                }
            }
        }
        /// <summary>
        /// Report hinzufügen
        /// </summary>
        /// <param name="obj">Report</param>
        public void add(LPWASReportData obj)
        {
            // No duplicate check is made; with repeated IDs the string indexer finds the first
            // one.
            List.Add(obj);
        }
    }
}
