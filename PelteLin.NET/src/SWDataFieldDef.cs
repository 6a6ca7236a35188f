using System;

namespace PelteLin.NET
{
    /// <summary>
    /// The definition of one column of a table: its name, its datatype as an ADO type code and
    /// the flags that <code>SWDataField</code> reads. A collection holds one definition per
    /// column and shares it with the fields of all its objects.
    /// </summary>
    public class SWDataFieldDef
    {
        ///<summary>ADO datatype codes of the columns the tables use</summary>
        public const int INTEGER = 3;
        public const int DATETIME = 135;
        public const int VARCHAR = 200;

        ///<summary>The column name (no alias)</summary>
        private string fFieldname;
        ///<summary>The ADO datatype code</summary>
        private int fDatatype;
        ///<summary>1 normal, 2 export, 4 joined, 32 force-loaded</summary>
        private int fFieldtype = 1;
        ///<summary>The function type applied when the field is read (0 = none)</summary>
        private int fFktType;
        ///<summary>The order number of the field</summary>
        private int fOrder;
        ///<summary>A read-locked field is not read from the database</summary>
        private bool fReadLocked;
        ///<summary>A write-locked field is not written to the database</summary>
        private bool fWriteLocked;
        ///<summary>Whether the column takes NULL</summary>
        private bool fAllowedNULL;
        ///<summary>A coded text is stored scrambled</summary>
        private bool fCoded;
        ///<summary>The text length that is written at most (0 = no limit)</summary>
        private int fFieldsize;

        /// <summary>
        /// Constructor for a normal column, readable and writable, without function type,
        /// without a text length limit and taking NULL.
        /// </summary>
        /// <param name="fieldname">The column name.</param>
        /// <param name="datatype">The ADO datatype code, i.e. <code>INTEGER</code>.</param>
        public SWDataFieldDef(string fieldname, int datatype) : this(fieldname, datatype, 0, true)
        {
        }

        /// <summary>
        /// Constructor for a normal column, readable and writable, without function type and
        /// taking NULL.
        /// </summary>
        /// <param name="fieldname">The column name.</param>
        /// <param name="datatype">The ADO datatype code, i.e. <code>INTEGER</code>.</param>
        /// <param name="fieldsize">The text length that is written at most (0 = no limit).</param>
        public SWDataFieldDef(string fieldname, int datatype, int fieldsize) : this(fieldname, datatype, fieldsize, true)
        {
        }

        /// <summary>
        /// Constructor for a normal column, readable and writable, without function type.
        /// </summary>
        /// <param name="fieldname">The column name.</param>
        /// <param name="datatype">The ADO datatype code, i.e. <code>INTEGER</code>.</param>
        /// <param name="fieldsize">The text length that is written at most (0 = no limit).</param>
        /// <param name="allowedNULL">Whether the column takes NULL.</param>
        public SWDataFieldDef(string fieldname, int datatype, int fieldsize, bool allowedNULL)
        {
            fFieldname = fieldname;
            fDatatype = datatype;
            fFieldsize = fieldsize;
            fAllowedNULL = allowedNULL;
        }

        ///<summary>The column name (no alias)</summary>
        public string Fieldname
        {
            get { return fFieldname; }
            set { fFieldname = value; }
        }
        ///<summary>The ADO datatype code</summary>
        public int Datatype
        {
            get { return fDatatype; }
            set { fDatatype = value; }
        }
        ///<summary>1 normal, 2 export, 4 joined, 32 force-loaded</summary>
        public int Fieldtype
        {
            get { return fFieldtype; }
            set { fFieldtype = value; }
        }
        ///<summary>The function type applied when the field is read (0 = none)</summary>
        public int FktType
        {
            get { return fFktType; }
            set { fFktType = value; }
        }
        ///<summary>The order number of the field</summary>
        public int Order
        {
            get { return fOrder; }
            set { fOrder = value; }
        }
        ///<summary>A read-locked field is not read from the database</summary>
        public bool ReadLocked
        {
            get { return fReadLocked; }
            set { fReadLocked = value; }
        }
        ///<summary>A write-locked field is not written to the database</summary>
        public bool WriteLocked
        {
            get { return fWriteLocked; }
            set { fWriteLocked = value; }
        }
        ///<summary>Whether the column takes NULL</summary>
        public bool AllowedNULL
        {
            get { return fAllowedNULL; }
            set { fAllowedNULL = value; }
        }
        ///<summary>A coded text is stored scrambled</summary>
        public bool Coded
        {
            get { return fCoded; }
            set { fCoded = value; }
        }
        ///<summary>The text length that is written at most (0 = no limit)</summary>
        public int Fieldsize
        {
            get { return fFieldsize; }
            set { fFieldsize = value; }
        }
    }
}
