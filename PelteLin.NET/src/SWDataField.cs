using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using log4net;
using System.Globalization;

namespace PelteLin.NET
{
	/// <summary>
	/// This class is the representation of a data field in a data record. It is used by the 
	/// SWDataFields class,which holds all the fields. It implements methods to read all 
	/// sorts of values from a data source and write all sorts of values to a data source.
	/// Besides that there is a comfortable access by methods for all supported datatypes.
	/// The field tries to keep track about all the read operations from other data sources
	/// (i.e. the database) and the changes to the fields value.<br/>
	/// To do this, it holds a value as the datatype (i.e. as long as int or a string) and the 
	/// second value in the original type to detect changes.
	/// </summary>

    public class SWDataField
    {
        private static log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        ///<summary>Datatype codes of the field definitions</summary>
        private const int DATATYPE_SMALLINT = 2;
        private const int DATATYPE_INTEGER = 3;
        private const int DATATYPE_SINGLE = 4;
        private const int DATATYPE_DOUBLE = 5;
        private const int DATATYPE_BOOLEAN = 11;
        private const int DATATYPE_TINYINT = 16;
        private const int DATATYPE_BIGINT = 20;
        private const int DATATYPE_CHAR = 129;
        private const int DATATYPE_WCHAR = 130;
        private const int DATATYPE_NUMERIC = 131;
        private const int DATATYPE_USERDEFINED = 132;
        private const int DATATYPE_DATE = 133;
        private const int DATATYPE_TIME = 134;
        private const int DATATYPE_DATETIME = 135;
        private const int DATATYPE_VARCHAR = 200;
        private const int DATATYPE_LONGVARCHAR = 201;

        ///<summary>Fieldtype codes of the field definitions</summary>
        private const int FIELDTYPE_NORMAL = 1;
        private const int FIELDTYPE_EXPORT = 2;
        private const int FIELDTYPE_JOINED = 4;
        private const int FIELDTYPE_FORCELOADED = 32;

        ///<summary>Function type codes of the field definitions</summary>
        private const int FKTTYPE_NONE = 0;
        private const int FKTTYPE_INVERT = 1;
        private const int FKTTYPE_ADD = 2;
        private const int FKTTYPE_CONCAT = 2;
        private const int FKTTYPE_OR = 2;
        private const int FKTTYPE_SUB = 3;
        private const int FKTTYPE_MUL = 4;
        private const int FKTTYPE_AND = 4;
        private const int FKTTYPE_DIV = 5;
        private const int FKTTYPE_XOR = 5;

        ///<summary>The correct index in the arrays of SWDataFields object fields</summary>
        private int fIndex = -1;

        ///<summary>The link to the collection of SWDataFields in which this resides</summary>
        private SWDataFields collection;

        ///<summary>Flag whether the field value is locked for writing</summary>
        private bool fWriteLocked = false;

        ///<summary>Field value given in a string type. The value holder stores the value
        ///in the datatype in which it was read from the DB or another source</summary>
        private string fStringValue = "";
        ///<summary>Field value given in an integer type. The value holder stores the value
        ///in the datatype in which it was read from the DB or another source</summary>
        private int fIntValue = 0;
        ///<summary>Field value given in a double type. The value holder stores the value
        ///in the datatype in which it was read from the DB or another source</summary>
        private double fDoubleValue = 0.0;
        ///<summary>Field value given in a date type. The value holder stores the value
        ///in the datatype in which it was read from the DB or another source</summary>
        private DateTime fDateValue = new DateTime(0);

        ///<summary>Null flag given  in a string type. The value holder stores the value
        ///in the datatype in which it was read from the DB or another source</summary>
        private bool fIsNull = true;

        ///<summary>Field value given in a string type for checking the create a different. 
        ///The value holder stores the value in the datatype in which it was read from
        ///the DB or another source</summary>
        private string fStringValueOrg = "";
        ///<summary>Field value given in an integer type for checking  the create a different. 
        ///The value holder stores the value in the datatype in which it was read from the 
        ///DB or another source</summary>
        private int fIntValueOrg = 0;
        ///<summary>Field value given in a double type for checking  the create a different. 
        ///The value holder stores the value in the datatype in which it was read from the 
        ///DB or another source</summary>
        private double fDoubleValueOrg = 0.0;
        ///<summary>Field value given in a date type for checking  the create a different. 
        ///The value holder stores the value in the datatype in which it was read from the 
        ///DB or another source</summary>
        private DateTime fDateValueOrg = new DateTime(0);

        ///<summary>Null flag for checking the create a different. 
        ///The value holder stores the value in the datatype in which it was read from the 
        ///DB or another source</summary>
        private bool fIsNullOrg = true;


        /// <summary>
        /// Constructor creates the data field and calls the method <code>init</code>
        /// to fill in the correct values.
        /// </summary>
        /// <param name="coll">The collection in which this object resides and which stores
        /// the field definitions</param>
        /// <param name="theIndex">The index into the value arrays of the collection</param>
        public SWDataField(SWDataFields coll, int theIndex)
        {
            collection = coll;
            fIndex = theIndex;
            init();
        }

#region getters and setters

        /// <summary>
        /// Public getter for the correct index in the arrays of <code>SWDataFields</code>
        /// object fields.
        /// </summary>
        /// <value>The index of the field for the array access.</value>
        public virtual int Index
        {
            get { return fIndex; }
        }

        /// <summary>
        /// Public getter and setter method for the value of <code>fStringValue</code> given
        /// back as a string, even if the datatype is not like that. This method also considers
        /// <code>fIsNull</code>. If the value is NULL, an empty string is given back.
        /// </summary>
        /// <returns>The value of the field value fStringValue as a string (always actual).</returns>
        /// <seealso cref="putAsString(string)"/>
        public virtual string AsString
        {
            get
            {
                // get the correct value
                string sTemp = _getAsString();
                // getter only, i.e. to read data, hence consider "Is Null" and KEEP ALL SIDE EFFECTS!
                if (fIsNull)
                    sTemp = "";
                return sTemp;
            }
            set
            {
                putAsString(value);
            }
        }

        /// <summary>
        /// Public getter method for the original value given back as a string, even if the datatype 
        /// is not like that. This method also considers <code>fIsNull</code>. If the value is NULL, 
        /// this is marked with a String "&lt;NULL>" or "!&lt;NULL>!" for unwanted NULL values. It is 
        /// recommended to copy this value object before using it!
        /// <br>This method can produce unwanted side effects, so that the fields orginal value is 
        /// changed incorrectly!</br>
        /// </summary>
        /// <returns>The original value of field value as a string (maybe non actual).</returns>
        public virtual string OrgValToLog
        {
            get
            {
                string sTemp = "";

                // The branch is chosen by the datatype code of this field's definition, so the
                // same stored values read differently depending on that code; a code without a
                // case here throws.
                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        sTemp = Convert.ToString(fIntValueOrg);
                        break;
                    case DATATYPE_BOOLEAN:
                        if (fIntValueOrg != 0)
                            sTemp = "true";
                        else
                            sTemp = "false";
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        sTemp = fStringValueOrg;
                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        sTemp = Convert.ToString(fDoubleValueOrg);
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        // A date with zero ticks is treated as empty here, the same way as the
                        // other date getters; the check against null never matches because
                        // DateTime is a value type.
                        if (fDateValueOrg.Equals(null) || fDateValueOrg.Ticks == 0)
                            sTemp = "";
                        else
                            sTemp = fDateValueOrg.ToString("r");
                        break;
                    case DATATYPE_LONGVARCHAR:
                        sTemp = fStringValueOrg;
                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("getOrgAsString: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                // The marker "!<NULL>!" only shows for string types whose original holder is null,
                // and it is overwritten by "<NULL>" whenever the original null flag is set, so the
                // null flag wins over every stored value.
                if (sTemp == null)
                    sTemp = "!<NULL>!";
                if (fIsNullOrg)
                    sTemp = "<NULL>";
                return sTemp;
            }
        }


        /// <summary>
        /// Public getter method for the value given back as a string, even if the datatype 
        /// is not like that. This method also considers <code>fIsNull</code>. If the value is NULL, 
        /// this is marked with a String "&lt;NULL&gt;" or "!&lt;NULL&gt;!" for unwanted NULL values. 
        /// <br>This method can produce unwanted side effects, so that the fields orginal value is 
        /// changed incorrectly!
        /// </br>
        /// </summary>
        /// <returns>The value of field value as a string (maybe non actual).</returns>
        public virtual string ValToLog
        {
            get
            {
                // get the correct original value
                string sTemp = _getAsString();

                if (sTemp == null)
                    sTemp = "!<NULL>!";
                if (fIsNull)
                    sTemp = "<NULL>";

                return sTemp;
            }
        }

        /// <summary>
        /// Public getter and setter method for the value of <code>fIntValue</code> given
        /// back as a integer, even if the datatype is not like that.
        /// </summary>
        /// <returns>The value of the field value <code>fIntValue</code> as a integer
        /// (always actual).</returns>
        /// <seealso cref="putAsInteger(int)"/>
        public virtual int AsInteger
        {
            get
            {
                int iTemp = 0;

                // Each getter reads from the holder that matches the definition's datatype, so a
                // value put through another setter of the same type family is found here.
                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        iTemp = fIntValue;
                        break;
                    case DATATYPE_BOOLEAN:
                        iTemp = fIntValue;
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        try
                        {
                            // Text that is not a whole number, or is outside the Int32 range,
                            // reads as 0 rather than throwing; for example "12.5" gives 0.
                            iTemp = Int32.Parse(fStringValue);
                        }
                        catch
                        {
                            iTemp = 0;
                        }
                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
                        iTemp = (int)fDoubleValue;
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        // Ticks are a 64 bit count, so the cast to int keeps only the low 32 bits;
                        // any real date gives a number unrelated to the date itself.
                        if (fDateValue != null)
                            iTemp = (int)fDateValue.Ticks;
                        else
                            iTemp = 0;
                        break;
                    case DATATYPE_LONGVARCHAR:
                        try
                        {
                            iTemp = Int32.Parse(fStringValue);
                        }
                        catch
                        {
                            iTemp = 0;
                        }
                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("getAsInteger: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                // A NULL field always reads as 0, whatever the holder still contains.
                if (fIsNull)
                    iTemp = 0;

                return iTemp;
            }

            set
            {
                putAsInteger(value);
            }
        }

        /// <summary>
        /// Public getter and setter method for the value of <code>fDoubleValue</code> given
        /// back as a integer, even if the datatype is not like that.
        /// </summary>
        /// <returns>The value of the field value <code>fDoubleValue</code> as a double (always 
        /// actual).
        /// </returns>
        /// <seealso cref="putAsDouble(double)"/>
        public virtual double AsDouble
        {
            get
            {
                double fTemp = 0.0;

                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        fTemp = fIntValue;
                        break;
                    case DATATYPE_BOOLEAN:
                        fTemp = fIntValue;
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        try
                        {
                            // The string is parsed with the current culture, so the decimal
                            // separator accepted here depends on the thread's culture settings.
                            fTemp = double.Parse(fStringValue);
                        }
                        catch
                        {
                            fTemp = 0.0;
                        }
                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        fTemp = fDoubleValue;
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        if (fDateValue != null)
                            fTemp = fDateValue.Ticks;
                        else
                            fTemp = 0.0;
                        break;
                    case DATATYPE_LONGVARCHAR:
                        try
                        {
                            fTemp = double.Parse(fStringValue);
                        }
                        catch
                        {
                            fTemp = 0.0;
                        }
                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("getAsFloat: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                if (fIsNull)
                    fTemp = 0.0;

                return fTemp;
            }

            set
            {
                putAsDouble(value);
            }
        }

        /// <summary>
        /// Public getter and setter method for the value of <code>fDateValue</code> given
        /// back as a date, even if the datatype is not like that.
        /// </summary>
        /// <value>The value of the field value <code>fDateValue</code> as a date (always actual).</value>
        /// <seealso cref="putAsDate(DateTime)"/>
        public virtual DateTime AsDate
        {
            get
            {
                DateTime dtTemp = new DateTime(0);

                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                    case DATATYPE_LONGVARCHAR:
                        try
                        {
                            // The loop makes at most two parse attempts with the same input; the
                            // first failure continues, the second gives the zero date and leaves
                            // the loop.
                            for (int attempt = 1; ; attempt++)
                            {
                                try
                                {
                                    // German culture is used so that texts such as "31.12.2020"
                                    // parse as day, month, year regardless of the thread culture.
                                    IFormatProvider formatDE = new System.Globalization.CultureInfo("de-DE", true);
                                    // NoCurrentDateDefault makes a time-only text fall on the
                                    // first day of year one instead of today's date.
                                    dtTemp = System.DateTime.Parse(fStringValue, formatDE, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                                    break;
                                }
                                catch
                                {
                                    if (attempt > 1)
                                    {
                                        dtTemp = new DateTime(0);
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            dtTemp = new DateTime(0);
                        }
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        dtTemp = fDateValue;
                        break;
                    default:
                        throw new PelteLinException("getAsDate: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                // A NULL field reads as the zero date, which the other getters and getQueryString
                // also treat as empty.
                if (fIsNull)
                    dtTemp = new DateTime(0);

                return dtTemp;
            }

            set
            {
                putAsDate(value);
            }
        }

        /// <summary>
        /// Public getter and setter for the value of <code>fStringValue</code> to get or set a
        /// boolean value.
        /// <p>If data type is not boolean any value which is not a number or is not the upper or lower 
        /// case character sequence "true", "t", "j", "ja", "wahr", "1" will result into a <tt>false</tt> 
        /// value. </p>
        /// </summary>
        /// <value> <tt>True</tt> if the field value is "true", "t", "yes", "j", or a number unequal 0, 	
        /// else <tt>false</tt>.
        /// </value>
        /// <returns>True if the field value is "true", "t", "yes", "j", or a number unequal 0, else false.
        /// </returns>
        public virtual bool AsBoolean
        {
            get
            {
                bool bTemp = false;

                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        if (fIntValue != 0)
                            bTemp = true;
                        else
                            bTemp = false;
                        break;
                    case DATATYPE_BOOLEAN:
                        if (fIntValue != 0)
                            bTemp = true;
                        else
                            bTemp = false;
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        // The comparison ignores case and surrounding blanks, so " Ja " and "TRUE"
                        // both give true; any other text, including "yes" or "2", gives false.
                        if (fStringValue.Trim().ToUpper().Equals("true".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("t".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("j".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("ja".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("wahr".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("1".ToUpper()))
                            bTemp = true;
                        else
                            bTemp = false;
                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        if (fDoubleValue != 0.0)
                            bTemp = true;
                        else
                            bTemp = false;
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        // Dates have no yes/no meaning here, so reading one as a boolean throws
                        // instead of guessing.
                        throw new PelteLinException("getAsBoolean: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                    case DATATYPE_LONGVARCHAR:
                        if (fStringValue.Trim().ToUpper().Equals("true".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("t".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("j".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("ja".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("wahr".ToUpper()) ||
                            fStringValue.Trim().ToUpper().Equals("1".ToUpper()))
                            bTemp = true;
                        else
                            bTemp = false;
                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("getAsBoolean: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                // A NULL field always reads as false.
                if (fIsNull)
                    bTemp = false;

                return bTemp;
            }

            set
            {
                putAsBoolean(value);
            }
        }

        /// <summary>
        /// Public getter method for the original fieldname for data source queries.
        /// </summary>
        /// <value>The fieldname (no alias!) of the original field fieldname for database queries.</value>
        /// <seealso cref="SWDataFieldDef.Fieldname"/>
        public virtual string FieldnameFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname;
            }
        }

        /// <summary>
        /// Public getter method for the original fieldtype of the field for operation descisions.
        /// </summary>
        /// <value> The fieldtype of this field to check if it is a field that should
        /// be read from the database or a joined field.
        /// </value> 
        /// <seealso cref="SWDataFieldDef.Fieldtype"/>
        public virtual int FieldtypeFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).Fieldtype;
            }
        }

        /// <summary>
        /// Public getter method for the original datatype of the field for operation descisions.
        /// </summary>
        /// <value>The datatype of the field for operation descisions.</value>
        /// <seealso cref="SWDataFieldDef.Datatype"/>
        public virtual int DatatypeFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).Datatype;
            }
        }

        /// <summary>
        /// Public getter method for the original order number of the field for database 
        /// queries.
        /// </summary>
        /// <value>The original order number of the field for database queries.</value>
        /// <seealso cref="SWDataFieldDef.Order"/>
        public virtual int OrderFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).Order;
            }
        }


        /// <summary>
        /// Public getter method for the original field locked flag for database queries.
        /// </summary>
        /// <value>The original field locked flag for database queries.</value>
        /// <seealso cref="SWDataFieldDef.ReadLocked"/>
        public virtual bool ReadLockedFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).ReadLocked;
            }
        }

        /// <summary>
        /// Public getter method for the original field locked flag for database queries.
        /// </summary>
        /// <value>The original field locked flag for database queries.</value>
        /// <seealso cref="SWDataFieldDef.WriteLocked"/>
        public virtual bool WriteLockedFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).WriteLocked;
            }
        }

        /// <summary>
        /// Public getter method for the original allow NULL flag for database queries.
        /// </summary>
        /// <value>The original field locked flag for database queries.</value>
        /// <seealso cref="SWDataFieldDef.AllowedNULL"/>
        public virtual bool AllowedNULLFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL;
            }
        }

        /// <summary>
        /// Public getter method for the original coded flag for database queries.
        /// </summary>
        /// <value>The original field coded flag for database queries.</value>
        /// <seealso cref="SWDataFieldDef.Coded"/>
        public virtual bool CodedFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).Coded;
            }
        }

        /// <summary>
        /// Public getter method for the original function type for data access and transformation.
        /// </summary>
        /// <value>The original field function type for data access and transformation.</value>
        /// <seealso cref="SWDataFieldDef.FktType"/>
        public virtual int FktTypeFromDef
        {
            get
            {
                return ((SWDataFieldDef)collection.MyDefs[Index]).FktType;
            }
        }

        /// <summary>
        /// Public setter and getter method for the field <code>fIsNull</code>.
        /// Sets the <code>null</code> attribute to true or false. 
        /// </summary>
        /// <value>isNull True or false if this field is null or not.</value>
        /// <returns>True if the field information is null, else false.</returns>
        public virtual bool Null
        {
            get
            {
                return fIsNull;
            }

            set
            {
                // Only the current flag changes; the original flag used by Changed stays as it
                // was.
                fIsNull = value;
            }
        }

        /// <summary>
        /// Getter method for the property <code>changed</code> to check if the value of this
        /// field has changed against the original value. Values these are compared in their
        /// original datatype.
        /// </summary>
        /// <returns>True or false if this field has changed or not.</returns>
        public virtual bool Changed
        {
            get
            {
                bool isChanged = false;

                // The comparison uses only the holder of the definition's datatype, so differences
                // in the other holders never count as a change.
                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        isChanged = (fIntValue != fIntValueOrg);
                        break;
                    case DATATYPE_BOOLEAN:
                        isChanged = (fIntValue != fIntValueOrg);
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        // Two null strings count as equal, and null against "" counts as a change.
                        if (fStringValue == null || fStringValueOrg == null)
                            isChanged = (fStringValue != null || fStringValueOrg != null);
                        else
                            isChanged = !fStringValue.Equals(fStringValueOrg);
                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        isChanged = (fDoubleValue != fDoubleValueOrg);
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        // DateTime is a value type, so the null checks never match and the ticks
                        // are always compared.
                        if (fDateValue == null || fDateValueOrg == null)
                            isChanged = (fDateValue != null || fDateValueOrg != null);
                        else
                            isChanged = (fDateValue.Ticks != fDateValueOrg.Ticks);
                        break;
                    case DATATYPE_LONGVARCHAR:
                        if (fStringValue == null || fStringValueOrg == null)
                            isChanged = (fStringValue != null || fStringValueOrg != null);
                        else
                            isChanged = !fStringValue.Equals(fStringValueOrg);
                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("isChanged: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */

                // also check if one of the fields changed to NULL or vice versa.
                if (fIsNull && fIsNullOrg)
                    isChanged = false;
                else if (fIsNull != fIsNullOrg)
                    isChanged = true;

                return isChanged;
            }
        }
#endregion

        /// <summary>
        /// Initialize-method to set default values for this field. 
        /// This method is called from the constructor.
        /// The behaviour of this method also depends on the value in the datatype from the
        /// field definition. The correct datatype is checked first and afterwards the 
        /// corresponding attribute is initialized. An exception is raised if the datatype 
        /// is unknown.  
        /// </summary>
        public virtual void init()
        {
            // Only the holder pair of the field's own datatype is reset; an unsupported datatype
            // makes the constructor throw.
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    fIntValue = 0;
                    fIntValueOrg = 0;
                    break;
                case DATATYPE_BOOLEAN:
                    fIntValue = 0;
                    fIntValueOrg = 0;
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    fStringValue = "";
                    fStringValueOrg = "";
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    fDoubleValue = 0.0;
                    fDoubleValueOrg = 0.0;
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    fDateValue = new DateTime(0);
                    fDateValueOrg = new DateTime(0);
                    break;
                case DATATYPE_LONGVARCHAR:
                    fStringValue = "";
                    fStringValueOrg = "";
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("init: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */
        }

        /// <summary>
        /// Looks for a field in a SqlDataSource.
        /// </summary>
        /// <param name="sName">the fieldname we are asking for</param>
        /// <param name="ds">the SqlDataReader to search in</param>
        /// <returns>true if the field was found, else false.</returns>
        private bool existsFieldInDS(String sName, SqlDataReader ds)
        {
            bool fieldFound = false;

            try
            {

                // The schema table lists the result columns; names are compared without case, so
                // "NAME" matches "name".
                DataTable dtSchema = ds.GetSchemaTable();

                for (int i = 0; i < dtSchema.Rows.Count; i++)
                {
                    if (System.Convert.ToString(dtSchema.Rows[i]["ColumnName"]).ToUpper().Equals(sName.ToUpper()))
                        fieldFound = true;
                }
            }
            catch (Exception e)
            {
                // An error while reading the schema is logged and reported as "field not found",
                // so the caller skips the field instead of failing.
                log.Error(("Error in SWDataField::existsFieldInDS:" + e.Message), e);
            }
            ;

            return fieldFound;
        }


        /// <summary>
        /// Method to read filled data from database into all the fields.
        /// This method is used by <code>SWDataRecord</code>.
        /// </summary>
        /// <param name="ds">The ResultSet from a execution of the database adapter.</param>
        /// <returns>True if read was successfull or false on an error</returns>
        ///  <seealso cref="SWDataRecord.readFromDatabase"/>
        public virtual bool readFromRecord(SqlDataReader ds)
        {
            bool isSuccess = true;

            try
            {
                // Only the listed field types are read; any other field type is skipped silently
                // and the holders keep their values.
                switch (((SWDataFieldDef)collection.MyDefs[Index]).Fieldtype)
                {
                    case FIELDTYPE_NORMAL:
                    case FIELDTYPE_EXPORT:
                    case FIELDTYPE_JOINED:
                    case FIELDTYPE_FORCELOADED:
                        // A read-locked field is never loaded, only logged with a warning, and the
                        // method still reports success.
                        if (!((SWDataFieldDef)collection.MyDefs[Index]).ReadLocked)
                        {
                            // I know, this is a performance flaw (checking this everytime we load
                            // a record)... Currently there is no other way to check the existence 
                            // of a particular collumn in a SqlDataReader.
                            bool loadField = true;
                            // Only force-loaded fields check that the column exists, so a missing
                            // column of any other field type reaches the reader and raises there.
                            if (((SWDataFieldDef)collection.MyDefs[Index]).Fieldtype ==
                                FIELDTYPE_FORCELOADED)
                            {
                                loadField = existsFieldInDS(((SWDataFieldDef)collection.MyDefs[Index]).Fieldname, ds);
                            }

                            if (loadField)
                            {

                                // The index comes from a case-insensitive name search; if no
                                // column matches, the search gives 0 and the first column is
                                // checked for NULL instead.
                                fIsNull = ds.IsDBNull(getIndexOfField(ds, ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname));

                                // The original null flag is set together with the current one, so
                                // a freshly read field never counts as changed.
                                fIsNullOrg = fIsNull;

                                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                                {
                                    case DATATYPE_SMALLINT:
                                    case DATATYPE_INTEGER:
                                    case DATATYPE_TINYINT:
                                    case DATATYPE_BIGINT:
                                        int iTemp;
                                        if (!fIsNull)
                                            iTemp = Convert.ToInt32(ds[((SWDataFieldDef)collection.MyDefs[Index]).Fieldname]);
                                        else
                                            iTemp = 0;

                                        // Function types combine the column value with what the
                                        // holder already holds, so the result depends on the order
                                        // in which fields sharing this holder are read; ADD,
                                        // CONCAT and OR share the same code, as do MUL with AND
                                        // and DIV with XOR.
                                        switch (((SWDataFieldDef)collection.MyDefs[Index]).FktType)
                                        {
                                            case FKTTYPE_NONE:
                                                fIntValue = iTemp;
                                                break;
                                            case FKTTYPE_MUL:
                                                fIntValue *= iTemp;
                                                break;
                                            case FKTTYPE_DIV:
                                                // A zero divisor sets the value to 0 and only logs
                                                // the error, so reading the record carries on.
                                                if (iTemp == 0)
                                                {
                                                    fIntValue = 0;
                                                    log.Error("Division by Zero!" + " Not raised.");
                                                }
                                                else
                                                    fIntValue /= iTemp;
                                                break;
                                            case FKTTYPE_ADD:
                                                fIntValue += iTemp;
                                                break;
                                            case FKTTYPE_SUB:
                                                fIntValue -= iTemp;
                                                break;
                                        } /* switch FktType */

                                        // The original is copied after the function type is
                                        // applied, so change tracking compares against the
                                        // combined value.
                                        fIntValueOrg = fIntValue;

                                        break;
                                    case DATATYPE_BOOLEAN:
                                        bool bTemp;
                                        if (!fIsNull)
                                            bTemp = Convert.ToBoolean(ds[((SWDataFieldDef)collection.MyDefs[Index]).Fieldname]);
                                        else
                                            bTemp = false;

                                        switch (((SWDataFieldDef)collection.MyDefs[Index]).FktType)
                                        {
                                            case FKTTYPE_INVERT:
                                                // Invert gives the opposite of the column value.
                                                bTemp = !bTemp;
                                                break;
                                            case FKTTYPE_AND:
                                                bTemp = ((fIntValue == 1) ? bTemp : false);
                                                break;
                                            case FKTTYPE_XOR:
                                                // The result is true only when the previous holder
                                                // state and the column value differ; for example
                                                // holder 1 and column false give true.
                                                bTemp = ((fIntValue == 1) == bTemp) ? false : true;
                                                break;
                                            case FKTTYPE_OR:
                                                bTemp = ((fIntValue == 1) ? true : bTemp);
                                                break;
                                            case FKTTYPE_NONE:
                                            default:
                                                break;
                                        } /* switch FktType */

                                        // Booleans are stored as 1 or 0 in the integer holder,
                                        // which the other boolean readers and getQueryString rely
                                        // on.
                                        if (bTemp == true)
                                            fIntValue = 1;
                                        else
                                            fIntValue = 0;

                                        fIntValueOrg = fIntValue;

                                        break;
                                    case DATATYPE_CHAR:
                                    case DATATYPE_VARCHAR:
                                    case DATATYPE_LONGVARCHAR:
                                        string sTemp;
                                        if (!fIsNull)
                                            sTemp = Convert.ToString(ds[((SWDataFieldDef)collection.MyDefs[Index]).Fieldname]);
                                        else
                                            sTemp = "";

                                        // Coded columns are unscrambled before trimming, so blanks
                                        // produced by the unscrambling are also removed.
                                        if (((SWDataFieldDef)collection.MyDefs[Index]).Coded)
                                            sTemp = SWsecurity.unscramble(sTemp);

                                        // Surrounding blanks are removed on every read, so values
                                        // padded to a fixed width compare equal after an update
                                        // without change.
                                        if (sTemp != null)
                                            sTemp = sTemp.Trim();

                                        // The string function type shares the code of ADD, so a
                                        // concatenating field appends to whatever the holder held
                                        // before this read.
                                        switch (((SWDataFieldDef)collection.MyDefs[Index]).FktType)
                                        {
                                            case FKTTYPE_NONE:
                                                fStringValue = sTemp;
                                                break;
                                            case FKTTYPE_CONCAT:
                                                fStringValue += sTemp;
                                                break;
                                        } /* switch FktType */

                                        fStringValueOrg = fStringValue;

                                        break;
                                    case DATATYPE_SINGLE:
                                    case DATATYPE_DOUBLE:
                                    case DATATYPE_NUMERIC:
                                        double fTemp;
                                        if (!fIsNull)
                                            fTemp = Convert.ToDouble(ds[((SWDataFieldDef)collection.MyDefs[Index]).Fieldname]);
                                        else
                                            fTemp = 0.0;
                                        switch (((SWDataFieldDef)collection.MyDefs[Index]).FktType)
                                        {
                                            case FKTTYPE_NONE:
                                                fDoubleValue = fTemp;
                                                break;
                                            case FKTTYPE_MUL:
                                                fDoubleValue *= fTemp;
                                                break;
                                            case FKTTYPE_DIV:
                                                if (fTemp == 0.0)
                                                {
                                                    fDoubleValue = 0.0;
                                                    log.Error("Division by Zero!" + " Not raised.");
                                                }
                                                else
                                                    fDoubleValue /= fTemp;
                                                break;
                                            case FKTTYPE_ADD:
                                                fDoubleValue += fTemp;
                                                break;
                                            case FKTTYPE_SUB:
                                                fDoubleValue -= fTemp;
                                                break;
                                        } /* switch FktType */

                                        fDoubleValueOrg = fDoubleValue;

                                        break;
                                    case DATATYPE_DATE:
                                    case DATATYPE_TIME:
                                    case DATATYPE_DATETIME:
                                        DateTime dtTemp;
                                        if (!fIsNull)
                                            dtTemp = Convert.ToDateTime(ds[((SWDataFieldDef)collection.MyDefs[Index]).Fieldname]);
                                        else
                                            dtTemp = new DateTime(1899, 12, 30);

                                        // Dates only support no function type; any other function
                                        // type leaves the previous holder value in place.
                                        switch (((SWDataFieldDef)collection.MyDefs[Index]).FktType)
                                        {
                                            case FKTTYPE_NONE:
                                                fDateValue = dtTemp;
                                                break;
                                        } /* switch FktType */

                                        fDateValueOrg = fDateValue;

                                        break;
                                    case DATATYPE_WCHAR:
                                    case DATATYPE_USERDEFINED:
                                    default:
                                        throw new PelteLinException("readFromRecord: Datatype of field " +
                                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                                            " is not supported yet.");
                                } /* switch datatype */
                            } // field is there
                            } else
                            {
                                log.Warn("Field " + ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname + " is read locked.");
                            }
                        break;
                } /* switch Fieldtype */
            }
            catch (Exception e)
            {
                log.Error(("SWDataField.readFromRecord(field " + ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname + ") error. Escalating..."));
                // The exception is logged with the field name and passed on to the caller.
                throw e;
            }

            return isSuccess;
        }


        /// <summary>
        /// Method to get a query-able String from the stored data with all necessary SQL commands.
        /// This Method is used by SWDataRecord.
        /// </summary>
        /// <returns>A SQL query part to form a SELECT or UPDATE query.</returns>
        /// <seealso cref="SWDataRecord.insertIntoDatabase"/>
        /// <seealso cref="SWDataRecord.updateIntoDatabase"/>
        public virtual string getQueryString(SJDBProperty dbp)
        {
            string sTemp = "";

            // A NULL field is written as the SQL keyword only when the definition allows NULL;
            // otherwise the stored holder value is written even though the field is NULL.
            if (fIsNull && ((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                sTemp = "NULL";
            else
            {
                switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
                {
                    case DATATYPE_SMALLINT:
                    case DATATYPE_INTEGER:
                    case DATATYPE_TINYINT:
                    case DATATYPE_BIGINT:
                        sTemp = Convert.ToString(fIntValue);
                        break;
                    case DATATYPE_BOOLEAN:
                        // The boolean literal comes from the database properties, so its spelling
                        // matches the target database.
                        sTemp = dbp.getSQLBoolean((fIntValue == 0) ? false : true);
                        break;
                    case DATATYPE_CHAR:
                    case DATATYPE_VARCHAR:
                        if (fStringValue == null)
                            if (((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                            {
                                sTemp = "NULL";
                                break;
                            }
                            else
                            {
                                sTemp = "''";
                                break;
                            }

                        // An empty string becomes NULL when NULL is allowed, so "" and NULL cannot
                        // be told apart after a write.
                        if (fStringValue.Equals("") && ((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                        {
                            sTemp = "NULL";
                            break;
                        }

                        // Coded values are scrambled without applying the field size, so the
                        // scrambled text may exceed the column width.
                        if (((SWDataFieldDef)collection.MyDefs[Index]).Coded)
                        {
                            sTemp = SWsecurity.scramble(fStringValue);
                        }
                        else
                        {
                            int size = ((SWDataFieldDef)collection.MyDefs[Index]).Fieldsize;
                            // A positive field size cuts the text to that length before quoting;
                            // for example size 3 turns "abcdef" into "abc".
                            if (size > 0 && size < fStringValue.Length)
                                sTemp = fStringValue.Substring(0, size);
                            else
                                sTemp = fStringValue;
                        }

                        // Each single quote is doubled to keep the literal valid; for example
                        // O'Neil becomes 'O''Neil'.
                        sTemp = "'" + sTemp.Replace("'", "''") + "'";

                        break;
                    case DATATYPE_SINGLE:
                    case DATATYPE_DOUBLE:
                    case DATATYPE_NUMERIC:
                        sTemp = dbp.getSQLDouble(fDoubleValue);
                        break;
                    case DATATYPE_DATE:
                    case DATATYPE_TIME:
                    case DATATYPE_DATETIME:
                        if (fDateValue.Equals(null))
                            if (((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                            {
                                sTemp = "NULL";
                                break;
                            }
                            else
                            {
                                sTemp = dbp.getSQLTimestamp(new DateTime(0));
                                break;
                            }

                        // A date of zero ticks is the empty date and becomes NULL when NULL is
                        // allowed; otherwise it is written as a timestamp literal.
                        if (fDateValue.Ticks == 0 && ((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                            sTemp = "NULL";
                        else
                            sTemp = dbp.getSQLTimestamp(fDateValue);
                        break;
                    case DATATYPE_LONGVARCHAR:
                        if (fStringValue == null)
                            if (((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                            {
                                sTemp = "NULL";
                                break;
                            }
                            else
                            {
                                sTemp = "''";
                                break;
                            }
                        if (fStringValue.Equals("") && ((SWDataFieldDef)collection.MyDefs[Index]).AllowedNULL)
                        {
                            sTemp = "NULL";
                            break;
                        }

                        // Long text is never cut to the field size and is never scrambled, unlike
                        // CHAR and VARCHAR.
                        sTemp = "'" + fStringValue.Replace("'", "''") + "'";

                        break;
                    case DATATYPE_WCHAR:
                    case DATATYPE_USERDEFINED:
                    default:
                        throw new PelteLinException("getQueryString: Datatype of field " +
                            ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                            " is not supported yet.");
                } /* switch datatype */
            }

            return sTemp;
        }


        /// <summary>
        /// Internal method to set <code>fIsNull</code>=false if the current value is
        /// not empty.
        /// </summary>
        private void setNotNullIfValueIsNotNull()
        {
            // This only clears the null flag and never sets it; a value of 0, "", or a zero date
            // leaves the flag as it was.
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    if (fIntValue != 0)
                        fIsNull = false;
                    break;
                case DATATYPE_BOOLEAN:
                    if (fIntValue != 0)
                        fIsNull = false;
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    if (fStringValue != null && !fStringValue.Equals(""))
                        fIsNull = false;
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    if (fDoubleValue != 0.0)
                        fIsNull = false;
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    if (fDateValue != null && fDateValue.Ticks != 0)
                        fIsNull = false;
                    break;
                case DATATYPE_LONGVARCHAR:
                    if (fStringValue != null && !fStringValue.Equals(""))
                        fIsNull = false;
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("getQueryString: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */
        }

#region Attribute set and get Operations
        /// <summary>
        /// Internal getter method for the value of <code>fStringValue</code> given
        /// back as a string, even if the datatype is not like that.
        /// </summary>
        /// <returns>The value of the field value <code>fStringValue</code> as a 
        /// string (always actual).
        /// </returns>
        /// <seealso cref="AsString"/>
        private string _getAsString()
        {
            string sTemp = "";

            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    sTemp = Convert.ToString(fIntValue);
                    break;
                case DATATYPE_BOOLEAN:
                    if (fIntValue != 0)
                        sTemp = "true";
                    else
                        sTemp = "false";
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    sTemp = fStringValue;
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    sTemp = Convert.ToString(fDoubleValue);
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    // The string form of a date uses the fixed pattern "yyyy-MM-dd HH:mm:ss", and
                    // a zero date gives an empty string.
                    if (fDateValue.Equals(null) || fDateValue.Ticks == 0)
                        sTemp = "";
                    else
                        sTemp = fDateValue.ToString("yyyy-MM-dd HH:mm:ss");
                    break;
                case DATATYPE_LONGVARCHAR:
                    sTemp = fStringValue;
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("getAsString: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            return sTemp;
        }

        /// <summary>
        /// Method to set the value of <code>sVal</code> into the <code>fStringValue</code>, 
        /// even if the datatype is not like that. 
        /// <p>This method also sets a flag which shows that this value is 
        /// not NULL.</p>
        /// </summary>
        /// <param name="sVal">The value to be set.</param>
        /// <seealso cref="AsString"/>
        public virtual void putAsString(string sVal)
        {
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    try
                    {
                        // A text that is not an integer falls back to the yes/no words, so "on"
                        // gives 1 and any other non-number gives 0.
                        fIntValue = Int32.Parse(sVal);
                    }
                    catch
                    {
                        // A null argument makes Trim throw inside this catch, so the exception
                        // reaches the caller.
                        if (sVal.Trim().ToUpper().Equals("true".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("t".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("j".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("ja".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("wahr".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("on".ToUpper()) ||
                            sVal.Trim().ToUpper().Equals("1".ToUpper()))
                            fIntValue = 1;
                        else
                            fIntValue = 0;
                    }
                    break;
                case DATATYPE_BOOLEAN:
                    // Unlike AsBoolean, "on" is also accepted as true here.
                    if (sVal.Trim().ToUpper().Equals("true".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("t".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("j".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("ja".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("wahr".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("on".ToUpper()) ||
                        sVal.Trim().ToUpper().Equals("1".ToUpper()))
                        fIntValue = 1;
                    else
                        fIntValue = 0;
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    fStringValue = sVal;
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    try
                    {
                        // Unparsable text sets the double to 0 without an error.
                        fDoubleValue = double.Parse(sVal);
                    }
                    catch
                    {
                        fDoubleValue = 0.0;
                    }
                    break;

                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    if (fDateValue.Equals(null))
                        fDateValue = new DateTime(0);
                    // The date is taken from SWUtil.parseISO, so date strings must be in the form
                    // that method accepts.
                    fDateValue = SWUtil.parseISO(sVal);
                    break;
                case DATATYPE_LONGVARCHAR:
                    fStringValue = sVal;
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("putAsString: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            // Putting a value can only clear the NULL flag; putting 0 or "" into a NULL field
            // leaves it NULL.
            setNotNullIfValueIsNotNull();
        }

        /// <summary>
        /// Method to set the value of <code>fStringValue</code>, even if the datatype is not 
        /// like that. This method also sets the <code>null</code> attribut to 
        /// <code>true</code> or <code>false</code>.
        /// </summary>
        /// <param name="sVal">The value to be written to the string value holder.</param>
        /// <param name="isNull">True or false if this field is null or not (not checked).</param>
        /// <seealso cref="AsString"/>
        public virtual void putAsString(string sVal, bool isNull)
        {
            putAsString(sVal);
            // The explicit flag is set after the put so that it overrides the flag the put may
            // have cleared.
            this.Null = isNull;
        }

        /// <summary>
        /// Method to set the value of <code>iVal</code> into <code>fIntValue</code> to set an 
        /// integer value.
        /// <p>This method also sets a flag which shows that this value is not NULL.</p>
        /// </summary>
        /// <param name="iVal">The integer to be set as the field value.</param>
        /// <seealso cref="AsInteger"/>
        public virtual void putAsInteger(int iVal)
        {
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    fIntValue = iVal;
                    break;
                case DATATYPE_BOOLEAN:
                    fIntValue = iVal;
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    fStringValue = Convert.ToString(iVal);
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    fDoubleValue = iVal;
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    // The integer is taken as a tick count, so a value of 1 is 100 nanoseconds
                    // after the start of year one, not a day or a second.
                    fDateValue = new DateTime(iVal);
                    break;
                case DATATYPE_LONGVARCHAR:
                    fStringValue = Convert.ToString(iVal);
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("putAsInteger: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            setNotNullIfValueIsNotNull();
        }

        /// <summary>
        /// Method to set the value of <code>iVal</code> into <code>fIntValue</code>, even if the 
        /// datatype is not like that. This method also sets the <code>null</code> attribut to 
        /// <code>true</code> or <code>false</code>.
        /// </summary>
        /// <param name="iVal">The integer value to be written to the integer value holder.</param>
        /// <param name="isNull">True or false if this field is null or not.</param>
        /// <seealso cref="AsInteger"/>
        public virtual void putAsInteger(int iVal, bool isNull)
        {
            putAsInteger(iVal);
            this.Null = isNull;
        }

        /// <summary>
        /// Method to set the value of <code>fVal</code> into <code>fDoubleValue</code>, even if 
        /// the datatype is not like that.
        /// <p>This method also sets a flag which shows that this value is not NULL.</p>
        /// </summary>
        /// <param name="fVal">The double value to be set as the field value.</param>
        /// <seealso cref="AsDouble"/>
        public virtual void putAsDouble(double fVal)
        {
            log.Debug("###putAsDouble(" + fVal + ")");
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    fIntValue = (int)fVal;
                    log.Debug("### -- in int: " + fIntValue);
                    break;
                case DATATYPE_BOOLEAN:
                    fIntValue = (int)fVal;
                    log.Debug("### -- in bool: " + fIntValue);
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    // The conversion uses the current culture, so the decimal separator in the
                    // stored text depends on it.
                    fStringValue = fVal.ToString();
                    log.Debug("### -- in string: " + fStringValue);
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    fDoubleValue = fVal;
                    log.Debug("### -- in double: " + fDoubleValue);
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    // Date fields ignore a double; the value is only logged and the holder is left
                    // as it was.
                    log.Debug("### -- in date: !");
                    break;
                case DATATYPE_LONGVARCHAR:
                    fStringValue = fVal.ToString();
                    log.Debug("### -- in string: " + fStringValue);
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("putAsFloat: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            log.Debug("### -- now goto setNotNullIfValueIsNotNull");
            setNotNullIfValueIsNotNull();
        }


        /// <summary>
        /// Method to set the value of <code>fVal</code> to <code>fDoubleValue</code>, even if 
        /// the datatype is not like that. This method also sets the <code>null</code> attribut 
        /// to <code>true</code> or <code>false</code>.
        /// </summary>
        /// <param name="fVal">The double value to be set as the field value.</param>
        /// <param name="isNull">True or false if this field is null or not.</param>
        /// <seealso cref="AsDouble"/>
        public virtual void putAsDouble(double fVal, bool isNull)
        {
            putAsDouble(fVal);
            this.Null = isNull;
        }

        /// <summary>
        /// Method to set the value of <code>dtVal</code> into <code>fDateValue</code>, even if 
        /// the datatype is not like that.
        /// <p>This method also sets a flag which shows that this value is 
        /// not NULL.</p>
        /// </summary>
        /// <param name="dtVal">The date value to be set as the field value.</param>
        /// <seealso cref="AsDate"/>
        public virtual void putAsDate(DateTime dtVal)
        {
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    if (!dtVal.Equals(null))
                        fStringValue = dtVal.ToString("r");
                    else
                        fStringValue = "";
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    fDateValue = dtVal;
                    break;
                case DATATYPE_LONGVARCHAR:
                    if (!dtVal.Equals(null))
                        fStringValue = dtVal.ToString("r");
                    else
                        fStringValue = "";
                    break;
                default:
                    throw new PelteLinException("putAsDate: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            setNotNullIfValueIsNotNull();
        }

        /// <summary>
        /// Method to set the value of <code>dtVal</code> into <code>fDateValue</code> to set an 
        /// date value, even if the datatype is not like that. 
        /// This method also sets the <code>null</code> attribut to <code>true</code> or 
        /// <code>false</code>.
        /// </summary>
        /// <param name="dtVal">The date value to be set as the field value.</param>
        /// <param name="isNull">True or false if this field is null or not.</param>
        /// <seealso cref="AsDate"/>
        public virtual void putAsDate(DateTime dtVal, bool isNull)
        {
            putAsDate(dtVal);
            this.Null = isNull;
        }

        /// <summary>
        /// Method to set the value of <code>bVal</code> into <code>fStringValue</code> to set a boolean 
        /// value.
        /// If datatype isn't a boolean type then the method tries to set 1 or 0 in case of integer 
        /// or "true" or "false" in case of string.
        /// </summary>
        /// <param name="bVal">The boolean value to be set as the field value.</param>
        /// <seealso cref="AsBoolean"/>
        public virtual void putAsBoolean(bool bVal)
        {
            switch (((SWDataFieldDef)collection.MyDefs[Index]).Datatype)
            {
                case DATATYPE_SMALLINT:
                case DATATYPE_INTEGER:
                case DATATYPE_TINYINT:
                case DATATYPE_BIGINT:
                    if (bVal)
                        fIntValue = 1;
                    else
                        fIntValue = 0;
                    break;
                case DATATYPE_BOOLEAN:
                    if (bVal)
                        fIntValue = 1;
                    else
                        fIntValue = 0;
                    break;
                case DATATYPE_CHAR:
                case DATATYPE_VARCHAR:
                    if (bVal)
                        fStringValue = "true";
                    else
                        fStringValue = "false";
                    break;
                case DATATYPE_SINGLE:
                case DATATYPE_DOUBLE:
                case DATATYPE_NUMERIC:
                    if (bVal)
                        fDoubleValue = 1.0;
                    else
                        fDoubleValue = 0.0;
                    break;
                case DATATYPE_DATE:
                case DATATYPE_TIME:
                case DATATYPE_DATETIME:
                    throw new PelteLinException("putAsBoolean: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
                case DATATYPE_LONGVARCHAR:
                    if (bVal)
                        fStringValue = "true";
                    else
                        fStringValue = "false";
                    break;
                case DATATYPE_WCHAR:
                case DATATYPE_USERDEFINED:
                default:
                    throw new PelteLinException("putAsBoolean: Datatype of field " +
                        ((SWDataFieldDef)collection.MyDefs[Index]).Fieldname +
                        " is not supported yet.");
            } /* switch datatype */

            setNotNullIfValueIsNotNull();
        }

        /// <summary>
        /// Method to set the value of <code>bVal</code> into <code>fStringValue</code>, even if 
        /// the datatype is not like that. This method also sets the <code>null</code> attribut 
        /// to <code>true</code> or <code>false</code>.
        /// </summary>
        /// <param name="bVal">The boolean value to be set as the field value.</param>
        /// <param name="isNull">True or false if this field is null or not.</param>
        /// <seealso cref="AsBoolean"/>
        public virtual void putAsBoolean(bool bVal, bool isNull)
        {
            putAsBoolean(bVal);
            this.Null = isNull;
        }
#endregion
        /* end of putAsXXXX methods */

        /// <summary>
        /// Method to set the field value to the original field value.
        /// </summary>
        public virtual void resetDataToOrg()
        {
            // All holders and the null flag are restored together, so the field counts as
            // unchanged afterwards.
            fStringValue = fStringValueOrg;
            fIntValue = fIntValueOrg;
            fDoubleValue = fDoubleValueOrg;
            fDateValue = fDateValueOrg;
            fIsNull = fIsNullOrg;
        }

        /// <summary>
        /// Method to set the original field value to the current field value.
        /// </summary>
        public virtual void setOrgData()
        {
            // After this copy Changed gives false until the next put.
            fStringValueOrg = fStringValue;
            fIntValueOrg = fIntValue;
            fDoubleValueOrg = fDoubleValue;
            fDateValueOrg = fDateValue;
            fIsNullOrg = fIsNull;
        }

        /// <summary>
        /// Returns the position of the first column whose name matches without case; if none
        /// matches it returns 0, the first column.
        /// </summary>
        public int getIndexOfField(SqlDataReader ds, string fieldname)
        {
            int idx = 0;

            for (int i = 0; i < ds.FieldCount; i++)
            {
                if (ds.GetName(i).ToLower().Equals(fieldname.ToLower()))
                {
                    idx = i;
                    break;
                }
            }

            return idx;
        }
    }
}
