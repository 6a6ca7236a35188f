using System;
using System.Web.UI.WebControls;
using System.Data;

namespace BrimeVik {
    /// <summary>
    /// Represents a row in an BrimeVik DataFields instance.
    /// </summary>
    public class DataField {

        #region Constants

        /// <summary>
        /// No action.
        /// </summary>
        public const int ControlType_Textfield = 1;

        /// <summary>
        /// Dropdownlist suppoted by DataLink
        /// </summary>
        public const int ControlType_Dropdownlist = 2;

        /// <summary>
        /// *not yet supported*
        /// </summary>
        public const int ControlType_Calendar = 3;

        /// <summary>
        /// A BoundField with right mapped Lookup Navigation.
        /// </summary>
        public const int ControlType_Lookup = 4;

        /// <summary>
        /// *not yet supported*
        /// </summary>
        public const int ControlType_Label = 5;

        /// <summary>
        /// A HyperlinkField with right mapped Navigation URL.
        /// </summary>
        public const int ControlType_Link = 6;

        /// <summary>
        /// A placeholder for an ImageField
        /// </summary>
        public const int ControlType_Image = 7;

        /// <summary>
        /// A desplayable HyperlinkFiled containing a mailto: href.
        /// </summary>
        public const int ControlType_Email = 8;
        
        /// <summary>
        /// A placeholder for a boolean condition to be displayed by a given image.
        /// </summary>
        public const int ControlType_CheckBox = 9;

        /// <summary>
        /// Item font size of a BoundField column.
        /// </summary>
        public enum fontsize {
            /// <summary>
            /// The grid's own font size.
            /// </summary>
            Normal,

            /// <summary>
            /// A smaller font (FontUnit.Small) for the column's items.
            /// </summary>
            Small
        }

        #endregion

        /// <summary>
        /// ControlType holds one of the ControlType_ constants. GridViewFrame.GenerateColumns
        /// treats only Link, Email, Image and CheckBox specially and shows every other value as a
        /// BoundField.
        /// </summary>
        private string sField;
        private string sCaption;
        private int ctControlType;
        private TypeCode tcDataType;
        private bool bVisibleInGrid;
        private bool bRequested;
        private bool bInfoBox;
        private string sLookupSQL;
        private string sNavigationURL;
        private string sImageURL;
        /// <summary>
        /// Translates raw DB values into display text or image names. Every constructor sets one.
        /// </summary>
        private ZaldeTro.ManipulationField mfManipulationData;
        private DataFields dfsParent;
        /// <summary>
        /// Set by GridViewFrame while rows bind and reset by it after each bind. True means at
        /// least one row of the current bind showed an image.
        /// </summary>
        private bool bDisplayImage;
        /// <summary>
        /// The item font size of a BoundField column; only the fontsize constructors set it.
        /// </summary>
        private fontsize fsFontSize = fontsize.Normal;


        #region Properties

        /// <summary>
        /// Gets or sets the DB-Field.
        /// </summary>
        /// <value>The field.</value>
        public string Field {
            get {
                return this.sField;
            }
            set {
                this.sField = value;
            }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption {
            get {
                return this.sCaption;
            }
            set {
                this.sCaption = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        /// <value>The type of the control.</value>
        public int ControlType {
            get {
                return this.ctControlType;
            }
            set {
                this.ctControlType = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        public TypeCode DataType {
            get {
                return this.tcDataType;
            }
            set {
                this.tcDataType = value;
            }
        }

        /// <summary>
        /// Gets the SQL data type converted from DataType.
        /// </summary>
        /// <value>The type of the SQL data.</value>
        public SqlDbType SQLDataType {
            // Unlisted type codes, e.g. Object or Single, map to Variant.
            get {
                switch (DataType) {
                    case TypeCode.Boolean: { return SqlDbType.Bit; }
                    case TypeCode.Byte: { return SqlDbType.VarBinary; }
                    case TypeCode.Char: { return SqlDbType.Char; }
                    case TypeCode.DateTime: { return SqlDbType.DateTime; }
                    case TypeCode.Decimal: { return SqlDbType.Decimal; }
                    case TypeCode.Double: { return SqlDbType.Float; }
                    case TypeCode.Int16:
                    case TypeCode.Int32: { return SqlDbType.Int; }
                    case TypeCode.SByte: { return SqlDbType.Binary; }
                    case TypeCode.String: { return SqlDbType.VarChar; }
                    case TypeCode.Int64:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64: { return SqlDbType.BigInt; }
                }

                return SqlDbType.Variant;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [visible in grid].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [visible in grid]; otherwise, <c>false</c>.
        /// </value>
        public bool VisibleInGrid {
            get {
                return this.bVisibleInGrid;
            }
            set {
                this.bVisibleInGrid = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataField"/> is requested.
        /// </summary>
        /// <value><c>true</c> if requested; otherwise, <c>false</c>.</value>
        public bool Requested {
            get {
                return this.bRequested;
            }
            set {
                this.bRequested = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is info box.
        /// </summary>
        /// <value><c>true</c> if this instance is info box; otherwise, <c>false</c>.</value>
        public bool IsInfoBox {
            get {
                return this.bInfoBox;
            }
            set {
                this.bInfoBox = value;
            }
        }

        /// <summary>
        /// Gets or sets the lookup SQL string.
        /// </summary>
        /// <value>The lookup SQL.</value>
        public string LookupSQL {
            get {
                return this.sLookupSQL;
            }
            set {
                this.sLookupSQL = value;
            }
        }

        /// <summary>
        /// Gets or sets the lookup navigation URL.
        /// </summary>
        /// <value>The navigation URL.</value>
        public string NavigationURL {
            get {
                return this.sNavigationURL;
            }
            set {
                this.sNavigationURL = value;
            }
        }

        /// <summary>
        /// Gets or sets the image URL.
        /// </summary>
        /// <value>The image URL.</value>
        public string ImageURL {
            get {
                // The getter normalizes and stores the value: "img" becomes "img/" and "" becomes
                // "/", so row images resolve to ImageURL plus the name.
                if (!this.sImageURL.EndsWith("/")) {
                    this.sImageURL += "/";
                }

                return this.sImageURL;
            }
            set {
                this.sImageURL = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public DataFields Parent {
            get { return dfsParent; }
            set { dfsParent = value; }
        }

        /// <summary>
        /// Gets or sets the manipulation data.
        /// </summary>
        /// <value>The manipulation data.</value>
        public ZaldeTro.ManipulationField ManipulationData {
            get {
                return this.mfManipulationData;
            }
            // The given object is kept, not copied, and its field name and caption are overwritten
            // with this field's current values. Later changes to Field or Caption are not passed
            // on. Null throws.
            set {
                this.mfManipulationData = value;
                this.mfManipulationData.DataField = this.Field;
                this.mfManipulationData.FieldCaption = this.Caption;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DataField"/> has data to be manipulated.
        /// </summary>
        /// <value><c>true</c> if manipulate; otherwise, <c>false</c>.</value>
        public bool Manipulate {
            // False with no manipulator or one without entries; GridViewFrame then leaves the cell
            // as bound.
            get {
                if (this.mfManipulationData == null)
                    return false;
                if (this.mfManipulationData.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is email field.
        /// </summary>
        /// <value><c>true</c> if this instance is email field; otherwise, <c>false</c>.</value>
        public bool IsEmailField {
            get {
                if (this.ctControlType == DataField.ControlType_Email)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is image field.
        /// </summary>
        /// <value><c>true</c> if this instance is image field; otherwise, <c>false</c>.</value>
        public bool IsImageField {
            get {
                if (this.ctControlType == DataField.ControlType_Image)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hyper link field.
        /// </summary>
        /// <value><c>true</c> if this instance is hyper link field; otherwise, <c>false</c>.</value>
        public bool IsHyperLinkField {
            get {
                if (this.ctControlType == DataField.ControlType_Link)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [display image].
        /// </summary>
        /// <value><c>true</c> if [display image]; otherwise, <c>false</c>.</value>
        public bool DisplayImage {
            get {
                return this.bDisplayImage;
            }
            set {
                this.bDisplayImage = value;
            }
        }

        /// <summary>
        /// Gets or sets this instance's Index.
        /// </summary>
        /// <value>The index.</value>
        public int Index {
            // Stays -1 until the field is added to a DataFields. Add and Insert keep it equal to
            // the position in that list, and GridViewFrame uses it as the grid column index.
            get { return this.iIndex; }
            set { this.iIndex = value; }
        }
        private int iIndex = -1;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        public DataField(string text, string field, int type, TypeCode datatype) {
            // Defaults: visible in grid, not requested, no info box, empty lookup SQL, navigation
            // and image URLs, and a fresh manipulator named after the field.
            this.sCaption = text;
            this.sField = field;
            this.ctControlType = type;
            this.tcDataType = datatype;
            this.bVisibleInGrid = true;
            this.bRequested = false;
            this.bInfoBox = false;
            this.sLookupSQL = "";
            this.sNavigationURL = "";
            this.sImageURL = "";
            this.mfManipulationData = new ZaldeTro.ManipulationField(this.sField, this.sCaption);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        public DataField(string text, string field, int type, TypeCode datatype, bool visible, bool requested) {
            this.sCaption = text;
            this.sField = field;
            this.ctControlType = type;
            this.tcDataType = datatype;
            this.bVisibleInGrid = visible;
            this.bRequested = requested;
            this.bInfoBox = false;
            this.sLookupSQL = "";
            this.sNavigationURL = "";
            this.sImageURL = "";
            this.mfManipulationData = new ZaldeTro.ManipulationField(this.sField, this.sCaption);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        /// <param name="lookupSQL">The lookup SQL.</param>
        /// <param name="navigationURL">The navigation URL.</param>
        /// <param name="infoBox">if set to <c>true</c> has an infobox.</param>
        public DataField(string text, string field, int type, TypeCode datatype, bool visible, bool requested, string lookupSQL, string navigationURL, bool infoBox) {
            this.sCaption = text;
            this.sField = field;
            this.ctControlType = type;
            this.tcDataType = datatype;
            this.bVisibleInGrid = visible;
            this.bRequested = requested;
            this.bInfoBox = infoBox;
            this.sLookupSQL = lookupSQL;
            this.sNavigationURL = navigationURL;
            this.sImageURL = "";
            this.mfManipulationData = new ZaldeTro.ManipulationField(this.sField, this.sCaption);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The grid header text.</param>
        /// <param name="field">The dabatase field name.</param>
        /// <param name="imagePath">The image path.</param>
        /// <param name="dbval2imagename">The database value to image name data manipulator object.</param>
        public DataField(string text, string field, string imagePath, ZaldeTro.ManipulationField dbval2imagename) {
            // Always an Image control holding String data. The passed manipulator is shared, not
            // copied, and relabelled with this field's name and caption.
            this.sCaption = text;
            this.sField = field;
            this.ctControlType = DataField.ControlType_Image;
            this.tcDataType = TypeCode.String;
            this.bVisibleInGrid = true;
            this.bRequested = false;
            this.bInfoBox = false;
            this.sLookupSQL = "";
            this.sNavigationURL = "";
            this.sImageURL = imagePath;
            this.mfManipulationData = dbval2imagename;
            this.mfManipulationData.DataField = this.sField;
            this.mfManipulationData.FieldCaption = this.sCaption;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class as a BoundField.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        public DataField(string text, string field, eGridFieldType type, TypeCode datatype)
            : this(text, field, (int)type, datatype) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class as a BoundField.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        public DataField(string text, string field, eGridFieldType type, TypeCode datatype, bool visible, bool requested)
            : this(text, field, (int)type, datatype, visible, requested) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        public DataField(string text, string field, DataControlFieldType type, TypeCode datatype)
            : this(text, field, (int)type, datatype) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        public DataField(string text, string field, DataControlFieldType type, TypeCode datatype, bool visible, bool requested)
            : this(text, field, (int)type, datatype, visible, requested) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="type">The type.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        /// <param name="lookupSQL">The lookup SQL.</param>
        /// <param name="navigationURL">The navigation URL.</param>
        /// <param name="infoBox">if set to <c>true</c> has an infobox.</param>
        public DataField(string text, string field, DataControlFieldType type, TypeCode datatype, bool visible, bool requested, string lookupSQL, string navigationURL, bool infoBox)
            : this(text, field, (int)type, datatype, visible, requested, lookupSQL, navigationURL, infoBox) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class as a BoundField with the given item font size.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="size">The item font size.</param>
        /// <param name="datatype">The datatype.</param>
        public DataField(string text, string field, fontsize size, TypeCode datatype)
            : this(text, field, size, datatype, true, false) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataField"/> class as a BoundField with the given item font size.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="field">The field.</param>
        /// <param name="size">The item font size.</param>
        /// <param name="datatype">The datatype.</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="requested">if set to <c>true</c> [requested].</param>
        public DataField(string text, string field, fontsize size, TypeCode datatype, bool visible, bool requested)
            : this(text, field, DataField.ControlType_Textfield, datatype, visible, requested) {
            this.fsFontSize = size;
        }

        /// <summary>
        /// Returns the DataField as an ASP.net BoundField instance.
        /// </summary>
        /// <value>As BoundField.</value>
        public BoundField AsBoundField {
            get {
                BoundField bf = new BoundField();
                bf.DataField = this.sField;
                bf.HeaderText = this.sCaption;
                bf.Visible = this.bVisibleInGrid;
                // The field name doubles as sort expression, which OnSorting passes to
                // GridView.Sort.
                bf.SortExpression = this.sField;
                if (this.fsFontSize == fontsize.Small)
                    bf.ItemStyle.Font.Size = FontUnit.Small;

                return bf;
            }
        }

        /// <summary>
        /// Returns the DataField as an ASP.net ImageField instance.
        /// </summary>
        /// <value>As ImageField.</value>
        public ImageField AsImageField {
            get {
                ImageField imf = new ImageField();
                // The image URL is bound straight from the DB value; OnRowDataBound later prefixes
                // ImageURL and maps the name.
                imf.AlternateText = "";
                imf.HeaderText = this.sCaption;
                imf.Visible = this.bVisibleInGrid;
                imf.DataImageUrlField = this.sField;
                imf.SortExpression = this.sField;
                imf.NullDisplayText = "";

                return imf;
            }
        }

        /// <summary>
        /// Returns the DataField as an ASP.net CheckBoxField instance.
        /// </summary>
        /// <value>As CheckBoxField.</value>
        public CheckBoxField AsCheckBoxField {
            get {
                CheckBoxField chkf = new CheckBoxField();
                chkf.DataField = this.sField;
                // The caption goes beside the check box and the header is left empty.
                chkf.HeaderText = "";
                chkf.Text = this.sCaption;
                chkf.Visible = this.bVisibleInGrid;

                return chkf;
            }
        }

        /// <summary>
        /// Returns the DataField as an ASP.net HyperlinkField instance. including the correct navigation url.
        /// </summary>
        /// <value>As HyperLinkField.</value>
        public HyperLinkField AsHyperLinkField {
            get {
                // Parent must be set, i.e. the field added to a DataFields, before this is read.
                // The URL fields are the requested fields in list order, and GetURL supplies the
                // placeholders.
                HyperLinkField hlf = new HyperLinkField();
                hlf.HeaderText = this.sCaption;
                hlf.DataTextField = this.sField;
                hlf.DataNavigateUrlFields = this.dfsParent.DataNavigateUrlFields;
                hlf.Visible = this.bVisibleInGrid;
                hlf.SortExpression = this.sField;
                hlf.DataNavigateUrlFormatString = this.GetURL();

                return hlf;
            }
        }

        /// <summary>
        /// Returns the DataField as an ASP.net HyperlinkField instance including a "mailto:" as navigation url.
        /// </summary>
        /// <value>As HyperLinkField.</value>
        public HyperLinkField AsEmailField {
            get {
                HyperLinkField hlf = new HyperLinkField();
                hlf.HeaderText = this.sCaption;
                hlf.DataTextField = this.sField;
                hlf.Visible = this.bVisibleInGrid;
                hlf.SortExpression = this.sField;
                // Holds no placeholder; the address is appended per row in OnRowDataBound.
                hlf.DataNavigateUrlFormatString = "mailto:";

                return hlf;
            }
        }

        /// <summary>
        /// Returns the DataField as an ASP.net ListItem instance.
        /// </summary>
        /// <value>As ListItem.</value>
        public ListItem AsListItem {
            get {
                return new ListItem(this.Caption, this.Field);
            }
        }
        
        /// <summary>
        /// Gets the url to be displayed.
        /// </summary>
        /// <returns>An URL string.</returns>
        public string GetURL() {
            // "{VALUE}" yields just "{n}", where n is this field's position among the requested
            // fields of its parent list (the URL fields), or "" if it is not requested there.
            int n = 0;
            if (this.sNavigationURL == "{VALUE}") {
                for (int i = 0; i < this.dfsParent.Count; i++) {
                    if (this.dfsParent.Get(i).Field == this.Field && this.dfsParent.Get(i).Requested)
                        return "{" + n + "}";
                    if (this.dfsParent.Get(i).Requested)
                        n++;
                }

                return "";
            } else {
                // Otherwise each requested field adds a query pair. With NavigationURL
                // "Detail.aspx" and requested fields Id and Name at positions 0 and 1, the result
                // is "Detail.aspx?BrimeVikRF_Id={0}&BrimeVikRF_Name={1}", and so at any positions,
                // as the placeholders count the requested fields. With none requested it is
                // "Detail.aspx?".
                string s = "";

                for (int i = 0; i < this.dfsParent.Count; i++) {
                    if (this.dfsParent.Get(i).Requested) {
                        if (s.Length > 0)
                            s += "&";
                        s += "BrimeVikRF_" + this.dfsParent.Get(i).Field + "={" + n++ + "}";
                    }
                }

                return this.sNavigationURL + "?" + s;
            }
        }
    }
}
