using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace ZaldeTro {
    /// <summary>
    /// Translates the raw DB values of one field into display values: a code into its text, a
    /// date into the given format, or a value into an image file name with an alternate text.
    /// </summary>
    public class ManipulationField {

        /// <summary>
        /// Holds per DB value (matched case-insensitively) its display value and its image text.
        /// </summary>
        private Hashtable htMappings = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private string sDataField;
        private string sFieldCaption;
        private string sDependingField;
        private string sDateFormat;

        #region Properties

        /// <summary>
        /// Gets or sets the DB-Field.
        /// </summary>
        /// <value>The field.</value>
        public string DataField {
            get { return this.sDataField; }
            set { this.sDataField = value; }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string FieldCaption {
            get { return this.sFieldCaption; }
            set { this.sFieldCaption = value; }
        }

        /// <summary>
        /// Gets or sets the date format. When set, values without a mapping are read as dates
        /// (style 120 text or the current culture's text) and written in this .NET format with
        /// the invariant culture, so "dd/MM/yyyy" keeps its slashes.
        /// </summary>
        /// <value>The date format, or null for none.</value>
        public string DateFormat {
            get { return this.sDateFormat; }
            set { this.sDateFormat = value; }
        }

        /// <summary>
        /// Gets the number of mappings, a date format counting as one, so DataField.Manipulate
        /// holds for a date translator too.
        /// </summary>
        /// <value>The count.</value>
        public int Count {
            get { return this.htMappings.Count + (String.IsNullOrEmpty(this.sDateFormat) ? 0 : 1); }
        }

        /// <summary>
        /// Gets a value indicating whether the display value also depends on a second column.
        /// </summary>
        /// <value><c>true</c> if a depending field is set; otherwise, <c>false</c>.</value>
        public bool IsDepending {
            get { return !String.IsNullOrEmpty(this.sDependingField); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ManipulationField"/> class without mappings.
        /// </summary>
        /// <param name="dataField">The DB field.</param>
        /// <param name="caption">The caption.</param>
        public ManipulationField(string dataField, string caption) : this(dataField, caption, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManipulationField"/> class without mappings.
        /// </summary>
        /// <param name="dataField">The DB field.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="dependingField">The field (column name or caption) whose value of the same row is shown beside this one when it translates differently, e.g. tblHistory_Result for Result.</param>
        public ManipulationField(string dataField, string caption, string dependingField) {
            this.sDataField = dataField;
            this.sFieldCaption = caption;
            this.sDependingField = dependingField;
        }

        /// <summary>
        /// Adds or replaces the mapping of a DB value.
        /// </summary>
        /// <param name="dbValue">The DB value as text.</param>
        /// <param name="displayValue">The display text, or the image file name of an image column.</param>
        public void Add(string dbValue, string displayValue) {
            this.Add(dbValue, displayValue, displayValue);
        }

        /// <summary>
        /// Adds or replaces the mapping of a DB value.
        /// </summary>
        /// <param name="dbValue">The DB value as text.</param>
        /// <param name="displayValue">The display text, or the image file name of an image column.</param>
        /// <param name="imageText">The image's alternate text.</param>
        public void Add(string dbValue, string displayValue, string imageText) {
            this.htMappings[dbValue] = new string[] { displayValue, imageText };
        }

        /// <summary>
        /// Gets the display value of a DB value. A value with no mapping, and no date if a date
        /// format is set, is returned as it is. For a depending field the translated depending
        /// value is appended as " / text" when it is not empty and differs.
        /// </summary>
        /// <param name="dbValue">The DB value.</param>
        /// <param name="dependingValue">The value of the depending field in the same row, or "".</param>
        /// <returns>The display value.</returns>
        public string DB2DisplayValue(string dbValue, string dependingValue) {
            string s = this.Translate(dbValue);
            if (this.IsDepending && !String.IsNullOrEmpty(dependingValue)) {
                string dep = this.Translate(dependingValue);
                if (dep != s)
                    s += " / " + dep;
            }

            return s;
        }

        /// <summary>
        /// Gets the alternate text of an image value; the DB value itself if it has no mapping.
        /// </summary>
        /// <param name="dbValue">The DB value.</param>
        /// <returns>The image text.</returns>
        public string DB2ImageText(string dbValue) {
            string[] m = (dbValue != null) ? (string[])this.htMappings[dbValue.Trim()] : null;
            if (m != null)
                return m[1];
            return dbValue;
        }

        /// <summary>
        /// Gets the index of the depending column, found by column name or caption, else that of
        /// this field's own column, else 0, so the result always addresses a column.
        /// </summary>
        /// <param name="cols">The columns of the source table.</param>
        /// <param name="value">The value to be translated; not needed to find the column.</param>
        /// <returns>A column index.</returns>
        public int GetDepGridIndex(DataColumnCollection cols, string value) {
            int i = this.IsDepending ? IndexOf(cols, this.sDependingField) : -1;
            if (i == -1)
                i = IndexOf(cols, this.sDataField);

            return Math.Max(i, 0);
        }

        #region Helpers

        /// <summary>
        /// Translates one value through the mappings or the date format.
        /// </summary>
        private string Translate(string dbValue) {
            string[] m;
            DateTime dt;

            if (dbValue == null)
                return "";
            m = (string[])this.htMappings[dbValue.Trim()];
            if (m != null)
                return m[0];
            if (!String.IsNullOrEmpty(this.sDateFormat)
                && (DateTime.TryParseExact(dbValue.Trim(), new string[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                    || DateTime.TryParse(dbValue, out dt)))
                return dt.ToString(this.sDateFormat, CultureInfo.InvariantCulture);

            return dbValue;
        }

        /// <summary>
        /// Gets the index of the column named or captioned as the field (case-insensitive), or -1.
        /// </summary>
        private static int IndexOf(DataColumnCollection cols, string field) {
            for (int i = 0; field != null && i < cols.Count; i++) {
                if (String.Equals(cols[i].ColumnName, field, StringComparison.OrdinalIgnoreCase)
                    || String.Equals(cols[i].Caption, field, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }
        #endregion
    }
}
