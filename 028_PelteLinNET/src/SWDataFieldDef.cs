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
        public const int DOUBLE = 5;
        public const int BOOLEAN = 11;
        public const int DATETIME = 135;
        public const int VARCHAR = 200;

        /// <summary>
        /// Constructor for a normal column, readable and writable, without function type.
        /// </summary>
        /// <param name="fieldname">The column name.</param>
        /// <param name="datatype">The ADO datatype code, i.e. <code>INTEGER</code>.</param>
        /// <param name="fieldsize">The text length that is written at most (0 = no limit).</param>
        /// <param name="allowedNULL">Whether the column takes NULL.</param>
        public SWDataFieldDef(string fieldname, int datatype, int fieldsize = 0, bool allowedNULL = true)
        {
            Fieldname = fieldname;
            Datatype = datatype;
            Fieldsize = fieldsize;
            AllowedNULL = allowedNULL;
        }

        ///<summary>The column name (no alias)</summary>
        public string Fieldname { get; set; }
        ///<summary>The ADO datatype code</summary>
        public int Datatype { get; set; }
        ///<summary>1 normal, 2 export, 4 joined, 32 force-loaded</summary>
        public int Fieldtype { get; set; } = 1;
        ///<summary>The function type applied when the field is read (0 = none)</summary>
        public int FktType { get; set; }
        ///<summary>The order number of the field</summary>
        public int Order { get; set; }
        ///<summary>A read-locked field is not read from the database</summary>
        public bool ReadLocked { get; set; }
        ///<summary>A write-locked field is not written to the database</summary>
        public bool WriteLocked { get; set; }
        ///<summary>Whether the column takes NULL</summary>
        public bool AllowedNULL { get; set; }
        ///<summary>A coded text is stored scrambled</summary>
        public bool Coded { get; set; }
        ///<summary>The text length that is written at most (0 = no limit)</summary>
        public int Fieldsize { get; set; }
    }
}
