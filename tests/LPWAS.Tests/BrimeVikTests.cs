/*
 * Checks with xUnit how DataField entries become GridView columns, how cell values are translated
 * for display, and how user input is validated. Each grid test wraps a fresh GridView in a
 * GridViewFrame, adds fields and calls GenerateColumns, then inspects the columns or binds a
 * DataTable. The helpers YesNo and Result build fresh ManipulationField lookups that several tests
 * share: YesNo maps values to images, while Result maps codes to text and names a depending
 * column. The last two tests call ManipulationField and clValidate on their own, without a grid.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using BrimeVik;
using DraveMex;
using Xunit;
using ZaldeTro;

namespace LPWAS.Tests {
    /// <summary>BrimeVik's grid columns and value translation, ZaldeTro.ManipulationField, DraveMex.clValidate.</summary>
    public class BrimeVikTests {
        /// <summary>
        /// With an empty name the lookup is not depending. DB2DisplayValue gives the image file and
        /// DB2ImageText the text, as the ManipulationField test checks.
        /// </summary>
        static ManipulationField YesNo() {
            ManipulationField mf = new ManipulationField("", "");
            mf.Add("True", "yes.gif", "Yes");
            mf.Add("False", "no.gif", "No");
            return mf;
        }

        /// <summary>
        /// The third argument names the depending column. DB2DisplayValue joins this value's text
        /// with the depending value's, so 0 with 9 gives "OK / 9", while equal values give the text
        /// once.
        /// </summary>
        static ManipulationField Result() {
            ManipulationField mf = new ManipulationField("Result", "Result", "tblHistory_Result");
            mf.Add("0", "OK");
            mf.Add("3", "Locked");
            return mf;
        }

        [Fact]
        public void GenerateColumnsMapsControlTypesAndVisibility() {
            GridViewFrame gvf = new GridViewFrame(new GridView());
            gvf.DataFields.Add(new DataField("idUser", "idUser", DataControlFieldType.BoundField, TypeCode.Int32, false, true));
            gvf.DataFields.Add(new DataField("User", "Username", DataControlFieldType.HyperLinkField, TypeCode.String, true, false, "", "LPWASManageUser.aspx", false));
            gvf.DataFields.Add(new DataField("Mail", "eMail", DataField.fontsize.Small, TypeCode.String));
            gvf.DataFields.Add(new DataField("Name", "Name", DataField.fontsize.Normal, TypeCode.String));
            gvf.DataFields.Add(new DataField("Type", "Type", eGridFieldType.BOUND_FIELD, TypeCode.String));
            gvf.DataFields.Add(new DataField("Code", "Code", DataField.ControlType_Label, TypeCode.Int32));
            gvf.DataFields.Add(new DataField("Active", "IsActive", "img", YesNo()));
            gvf.DataFields.Add(new DataField("Addr", "Addr", DataField.ControlType_Email, TypeCode.String));
            gvf.DataFields.Add(new DataField("Flag", "Flag", DataField.ControlType_CheckBox, TypeCode.Boolean));
            // The constructor overload chooses the column type. The fontsize overloads,
            // BOUND_FIELD and ControlType_Label give BoundField; the img overload gives
            // ImageField; ControlType_Email gives HyperLinkField; ControlType_CheckBox gives
            // CheckBoxField.
            gvf.GenerateColumns();

            DataControlFieldCollection cols = gvf.Grid.Columns;
            Type[] types = new Type[cols.Count];
            for (int i = 0; i < types.Length; i++)
                types[i] = cols[i].GetType();
            Assert.Equal(new[] { typeof(BoundField), typeof(HyperLinkField), typeof(BoundField), typeof(BoundField), typeof(BoundField),
                typeof(BoundField), typeof(ImageField), typeof(HyperLinkField), typeof(CheckBoxField) }, types);
            // The booleans after the type code, false for idUser and true for User, show as the
            // Visible flags of columns 0 and 1.
            Assert.False(cols[0].Visible);
            Assert.True(cols[1].Visible);
            // Each requested field adds a BrimeVikRF_ query parameter with a numbered placeholder;
            // so far only idUser is requested.
            Assert.Equal("LPWASManageUser.aspx?BrimeVikRF_idUser={0}", ((HyperLinkField)cols[1]).DataNavigateUrlFormatString);
            Assert.Equal(new[] { "idUser" }, ((HyperLinkField)cols[1]).DataNavigateUrlFields);
            Assert.Equal(FontUnit.Small, cols[2].ItemStyle.Font.Size);
            Assert.True(cols[3].ItemStyle.Font.Size.IsEmpty);
            Assert.Equal("IsActive", ((ImageField)cols[6]).DataImageUrlField);

            // Same column count: the columns stay and only visibility follows the fields.
            DataControlField kept = cols[3];
            gvf.DataFields.Get(3).VisibleInGrid = false;
            gvf.GenerateColumns();
            Assert.Same(kept, gvf.Grid.Columns[3]);
            Assert.False(gvf.Grid.Columns[3].Visible);

            // The placeholders count the requested fields, the URL fields, not the list positions.
            DataField type = gvf.DataFields.Get(4);
            type.Requested = true;
            Assert.Equal(new[] { "idUser", "Type" }, gvf.DataFields.DataNavigateUrlFields);
            Assert.Equal("LPWASManageUser.aspx?BrimeVikRF_idUser={0}&BrimeVikRF_Type={1}", gvf.DataFields.Get(1).GetURL());
            // {VALUE} becomes this field's own placeholder, and since Type is the second requested
            // field it becomes {1}.
            type.NavigationURL = "{VALUE}";
            Assert.Equal("{1}", type.GetURL());
            Assert.Equal(SqlDbType.Float, new DataField("Amount", "Amount", DataField.fontsize.Normal, TypeCode.Double).SQLDataType);
            Assert.Equal(SqlDbType.BigInt, new DataField("Count", "Count", DataField.fontsize.Normal, TypeCode.Int64).SQLDataType);
        }

        [Fact]
        public void BindingTranslatesCellsAndHidesImageColumnsWithoutImages() {
            GridView gv = new GridView();
            GridViewFrame gvf = new GridViewFrame(gv);
            DataField result = new DataField("Result", "Result", DataField.fontsize.Normal, TypeCode.String);
            result.ManipulationData = Result();
            gvf.DataFields.Add(result);
            gvf.DataFields.Add(new DataField("Active", "IsActive", "img", YesNo()));
            gvf.DataFields.Add(new DataField("Other", "Other", "img", YesNo()));
            gvf.DataFields.Add(new DataField("tblHistory_Result", "tblHistory_Result", DataField.fontsize.Normal, TypeCode.String, false, false));
            gvf.GenerateColumns();
            // This column has no DataField behind it, and binding still has to work with it after
            // the generated ones.
            gv.Columns.Add(new ButtonField { Text = "Edit" });

            DataTable dt = new DataTable();
            dt.Columns.Add("Result");
            dt.Columns.Add("IsActive");
            dt.Columns.Add("Other");
            dt.Columns.Add("tblHistory_Result");
            // Row 0 pairs Result 0 with depending 3, giving "OK / Locked"; row 1 pairs 3 with 3,
            // giving just "Locked". Row 1's IsActive holds two values split by ';', each getting
            // its own image, and Other is empty in every row.
            dt.Rows.Add("0", "True", "", "3");
            dt.Rows.Add("3", "False;True", "", "3");
            gv.DataSource = dt;
            gv.DataBind();

            Assert.Equal("OK / Locked", gv.Rows[0].Cells[0].Text);
            Assert.Equal("Locked", gv.Rows[1].Cells[0].Text);
            // The img passed to the field constructor is prefixed to the file name from YesNo.
            Image img = (Image)gv.Rows[0].Cells[1].Controls[0];
            Assert.Equal("img/yes.gif", img.ImageUrl);
            Assert.Equal("Yes", img.AlternateText);
            Assert.Equal(2, gv.Rows[1].Cells[1].Controls.Count);
            Assert.Equal("img/no.gif", ((Image)gv.Rows[1].Cells[1].Controls[0]).ImageUrl);
            Assert.Equal("img/yes.gif", ((Image)gv.Rows[1].Cells[1].Controls[1]).ImageUrl);
            Assert.True(gv.Columns[1].Visible);
            // Other had no image in any row, so its column is hidden after binding, while Active
            // stays visible.
            Assert.False(gv.Columns[2].Visible);
        }

        [Fact]
        public void EmptyTableBindsOneEmptyRow() {
            GridView gv = new GridView();
            GridViewFrame gvf = new GridViewFrame(gv);
            gvf.DataFields.Add(new DataField("Id", "Id", DataControlFieldType.BoundField, TypeCode.Int32));
            gvf.GenerateColumns();
            DataTable dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            gv.DataSource = dt;
            // The empty table gets one row added to the DataTable itself, so the grid shows an
            // empty row rather than nothing.
            gv.DataBind();

            Assert.Equal(1, dt.Rows.Count);
            Assert.Single(gv.Rows);
        }

        [Fact]
        public void ManipulateDataTableReplacesTranslatedColumns() {
            DataFields dfs = new DataFields();
            DataField result = new DataField("Res", "Result", DataField.fontsize.Normal, TypeCode.String);
            result.ManipulationData = Result();
            dfs.Add(result);
            dfs.Add(new DataField("Name", "Name", DataField.fontsize.Normal, TypeCode.String));
            DataField hist = new DataField("tblHistory_Result", "tblHistory_Result", DataField.fontsize.Normal, TypeCode.String, false, false);
            hist.ManipulationData = Result();
            dfs.Add(hist);

            DataTable dt = new DataTable();
            dt.Columns.Add("Result", typeof(int));
            dt.Columns.Add("Name");
            dt.Columns.Add("tblHistory_Result", typeof(int));
            dt.Columns.Add("Extra");
            dt.Rows.Add(0, "a", 3, "x");
            dt.Rows.Add(3, "b", 3, "y");
            DataTable report = dt.Copy();

            // Translated columns are dropped and added at the end as name_Manipulated, here
            // tblHistory_Result before Result, with the field's display name as caption. Extra,
            // which is not listed, stays in place.
            dfs.ManipulateDataTable(dt);
            Assert.Equal(new[] { "Name", "Extra", "tblHistory_Result_Manipulated", "Result_Manipulated" },
                new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Columns[2].ColumnName, dt.Columns[3].ColumnName });
            Assert.Equal("Res", dt.Columns[3].Caption);
            // The depending column, already replaced, is found by its caption.
            Assert.Equal("OK / Locked", dt.Rows[0][3]);
            Assert.Equal("Locked", dt.Rows[1][3]);

            // As for a report: invisible and unlisted columns go first, the depending value is then missing.
            dfs.FormatDataTable(report, true);
            dfs.ManipulateDataTable(report);
            Assert.Equal(2, report.Columns.Count);
            // FormatDataTable with true drops Extra and the invisible tblHistory_Result, so Result
            // 0 is translated alone and its text lacks the "/ Locked" part.
            Assert.Equal("OK", report.Rows[0]["Result_Manipulated"]);
        }

        [Fact]
        public void ManipulationFieldTranslatesCodesDatesAndImages() {
            ManipulationField mf = new ManipulationField("x", "x");
            Assert.Equal(0, mf.Count);
            mf.DateFormat = "dd/MM/yyyy HH:mm";
            // Setting DateFormat counts as one entry, so Count goes from 0 to 1.
            Assert.Equal(1, mf.Count);
            // Both the ISO text and the current culture's DateTime text parse, and the format
            // drops the seconds.
            Assert.Equal("05/03/2024 14:07", mf.DB2DisplayValue("2024-03-05 14:07:09", ""));
            Assert.Equal("05/03/2024 14:07", mf.DB2DisplayValue(new DateTime(2024, 3, 5, 14, 7, 9).ToString(), ""));
            // Empty text and the HTML space come back unchanged.
            Assert.Equal("", mf.DB2DisplayValue("", ""));
            Assert.Equal("&nbsp;", mf.DB2DisplayValue("&nbsp;", ""));

            ManipulationField yn = YesNo();
            // The lookup ignores case: "true" finds the True entry and yields its image file.
            Assert.Equal("yes.gif", yn.DB2DisplayValue("true", ""));
            Assert.Equal("No", yn.DB2ImageText("False"));
            // A value without an entry comes back as given.
            Assert.Equal("7", yn.DB2DisplayValue("7", "True"));
            Assert.False(yn.IsDepending);

            ManipulationField res = Result();
            Assert.Equal("OK / 9", res.DB2DisplayValue("0", "9"));
            Assert.Equal("OK", res.DB2DisplayValue("0", "0"));
        }

        [Fact]
        public void ValidateCollectsErrorsUntilCleared() {
            clValidate v = new clValidate();
            Assert.True(v.IsUserInputValid("plain text", TypeCode.String));
            Assert.False(v.IsUserInputValid("O'Neil", TypeCode.String));
            Assert.False(v.IsUserInputValid("12", TypeCode.Int32));
            Assert.False(v.IsUserInputValid("70000", TypeCode.Int16));
            Assert.False(v.IsUserInputValid("-1", TypeCode.UInt32));
            // Messages are joined with <br />. The Int32 check of "12" adds none; it fails only
            // because earlier errors are still collected, as the pass after clearing shows.
            Assert.Equal("The input contains forbidden data(',&gt,&lt)!<br />The input is not a valid integer(16 bit)!<br />"
                + "The input is not a valid unsigned integer(32 bit)!", v.GetErrors(true));
            // GetErrors(true) cleared the collected errors, so the same input now passes.
            Assert.True(v.IsUserInputValid("12", TypeCode.Int32));
            Assert.False(v.IsUserInputValid("", TypeCode.DateTime));
            Assert.False(v.IsUserInputValid("<b>", TypeCode.Char));
            Assert.Equal("The input is not a valid date!<br />The input contains forbidden data(',&gt,&lt)!", v.GetErrors(false));

            // Here punctuation becomes %XX, spaces %20 and line breaks %0D%0A, while ä and ß
            // become the single bytes E4 and DF, so the encoding uses one byte per character, not
            // UTF-8.
            Assert.Equal("100%25%20sure%21%0D%0A%E4%DF", clValidate.ValidateEmailBody("100% sure!\r\näß"));
            Assert.Equal("Tom%20%26%20Jerry%0A", clValidate.ValidateEmailBody("Tom & Jerry\n"));
        }
    }
}
