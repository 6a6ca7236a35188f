/*
 * Wraps one ASP.NET GridView so that its columns are built from a DataFields list and its cells
 * are rewritten while rows bind. The constructor turns on paging and sorting and hooks
 * OnRowDataBound and OnDataBound. GenerateColumns turns each DataField into a grid column by its
 * ControlType, in list order, so a field's list position matches its grid column. During each row
 * binding, cells are translated through the field's ManipulationData, image names become image
 * URLs, and links get a mailto target or a page index. OnRowDataBound marks image fields that
 * showed an image through DisplayImage, and OnDataBound, which runs after all rows, hides image
 * columns left unmarked.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace BrimeVik {
    /// <summary>
    /// Handles an ASP.net GridView in addition to DataManipulation.
    /// </summary>
    public class GridViewFrame {

        /// <summary>
        /// The grid this frame configures and listens to; it is set once, in the constructor.
        /// </summary>
        private GridView gv;
        /// <summary>
        /// Starts empty. On a fresh frame, GenerateColumns therefore clears any existing grid
        /// columns and adds none.
        /// </summary>
        private DataFields dfColumns = new DataFields();
        
        /// <summary>
        /// Gets or sets the data fields.
        /// </summary>
        /// <value>The data fields.</value>
        public DataFields DataFields {
            get { return this.dfColumns; }
            // Replacing the list does not touch the grid. GenerateColumns has to run again to
            // rebuild the columns.
            set { this.dfColumns = value; }
        }

        /// <summary>
        /// Gets the grid.
        /// </summary>
        /// <value>The grid.</value>
        public GridView Grid {
            get {
                return this.gv;
            }
        }

        /// <summary>
        /// Generates the columns based on the DataFields property, if there are any.
        /// </summary>
        public void GenerateColumns() {

            if (this.dfColumns != null) {
                // Equal counts are taken to mean the columns already match the list, so only
                // Visible is refreshed. A list of the same length but with other fields keeps the
                // old columns.
                if (this.gv.Columns.Count == dfColumns.Count) {
                    for (int i = 0; i < dfColumns.Count; i++)
                        this.gv.Columns[i].Visible = dfColumns.Get(i).VisibleInGrid;
                } else {
                    gv.Columns.Clear();
                    for (int i = 0; i < dfColumns.Count; i++) {
                        DataField col = dfColumns.Get(i);
                        // Control types without a case here, such as text field, dropdown list,
                        // lookup, calendar and label, become plain BoundFields.
                        switch (col.ControlType) {
                            case DataField.ControlType_Link:
                                // AsHyperLinkField reads the field's Parent for the URL fields and
                                // the format string, so the field must belong to a DataFields list
                                // through Add or Insert.
                                gv.Columns.Add(col.AsHyperLinkField);
                                break;

                            case DataField.ControlType_Email:
                                gv.Columns.Add(col.AsEmailField);
                                break;

                            case DataField.ControlType_Image:
                                gv.Columns.Add(col.AsImageField);
                                break;

                            case DataField.ControlType_CheckBox:
                                gv.Columns.Add(col.AsCheckBoxField);
                                break;

                            default:
                                gv.Columns.Add(col.AsBoundField);
                                break;
                        }
                    }
                    this.gv.AutoGenerateColumns = false;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewFrame"/> class.
        /// </summary>
        /// <param name="gridview">The gridview.</param>
        public GridViewFrame(GridView gridview) {
            this.gv = gridview;

            gv.AllowPaging = true;
            gv.AllowSorting = true;
            gv.AutoGenerateColumns = false;
            gv.PagerSettings.Mode = PagerButtons.NumericFirstLast;
            gv.PagerSettings.Position = PagerPosition.TopAndBottom;
            // Only RowDataBound and DataBound are attached here. OnSorting and OnPageIndexChanging
            // are public handlers that this constructor does not hook up.
            gv.RowDataBound += new GridViewRowEventHandler(this.OnRowDataBound);
            gv.DataBound += new EventHandler(this.OnDataBound);
        }

        /// <summary>
        /// Called when [sorting]. Sorts the grid by the given parameters.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewSortEventArgs"/> instance containing the event data.</param>
        public void OnSorting(object sender, GridViewSortEventArgs e) {
            // The expression is the field name, which every column builder except the check box
            // one sets as SortExpression.
            this.gv.Sort(e.SortExpression, e.SortDirection);
        }

        /// <summary>
        /// Called when [data bound]. Visualises some features, if the grid has no data.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnDataBound(object sender, EventArgs e) {
            // The data source must be a DataTable. Anything else leaves dt null, and the loop
            // below then throws.
            DataTable dt = gv.DataSource as DataTable;

            for (int i = dt.Columns.Count - 1; i >= 0; i--) {
                DataField dfield = this.DataFields.Get(dt.Columns[i].ColumnName);
                // OnRowDataBound sets DisplayImage when any row produced an image. An image column
                // with none is hidden, while a marked column is reset to false so the next binding
                // starts unmarked. Index is the field's place in the list, which is its grid
                // column once GenerateColumns has rebuilt the columns.
                if (dfield != null && dfield.IsImageField) {
                    if (!dfield.DisplayImage)
                        Grid.Columns[dfield.Index].Visible = false;
                    else
                        dfield.DisplayImage = false;
                }
            }

            // An empty table would render no rows, so one blank row is added. DataType can only be
            // changed while a column holds no data, so the switch to string happens before the row
            // is added, and every cell then takes "".
            if (dt.Rows.Count == 0) {
                for (int i = 0; i < dt.Columns.Count; i++)
                    dt.Columns[i].DataType = typeof(string);

                DataRow dr = dt.Rows.Add();
                for (int i = 0; i < dt.Columns.Count; i++)
                    dr[i] = "";

                // Rebinding raises DataBound again. The table now has one row, so this branch does
                // not run a second time.
                this.gv.DataBind();
            }
        }

        /// <summary>
        /// Called when [row data bound]. Maps the DataManipulation to the given grid and performs the data manipulation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewRowEventArgs"/> instance containing the event data.</param>
        public void OnRowDataBound(object sender, GridViewRowEventArgs e) {
            DataTable dt = gv.DataSource as DataTable;

            if (e.Row.RowType == DataControlRowType.DataRow) {
                DataField dfield;

                for (int i = 0; i < e.Row.Cells.Count; i++) {
                    // Cells are matched to fields by position, which holds when GenerateColumns
                    // built the grid's columns in list order.
                    if (i < dfColumns.Count)
                        dfield = this.dfColumns.Get(i);
                    else
                        dfield = this.dfColumns.Get(e.Row.DataItem.ToString());

                    // a cell of no field, e.g. an added command column, is left as it is
                    if (dfield == null)
                        continue;

                    if (dfield.Manipulate) {
                        if (dfield.IsImageField) {
                            for (int j = 0; j < e.Row.Cells[i].Controls.Count; j++) {
                                // Control.ToString returns the full type name, so only controls of
                                // exactly the Image type match. Only the first one is handled, and
                                // the break below ends the search, which also keeps the loop off
                                // any images added in the meantime.
                                if (e.Row.Cells[i].Controls[j].ToString() == "System.Web.UI.WebControls.Image") {
                                    // An empty URL means there is no value. The image control is
                                    // removed so no broken image shows, and DisplayImage is left
                                    // as it was.
                                    if ((e.Row.Cells[i].Controls[j] as Image).ImageUrl != "") {
                                        // imagename;imagename;...;imagename
                                        if ((e.Row.Cells[i].Controls[j] as Image).ImageUrl.IndexOf(";") != -1) {
                                            // Several names in one value give several images. With
                                            // ImageURL "img" (the getter adds the trailing "/")
                                            // and value "a;b", the existing image gets "img/" plus
                                            // the display value of "a", and a new Image for "b" is
                                            // appended to the cell.
                                            ArrayList images = String2ArrayList((e.Row.Cells[i].Controls[j] as Image).ImageUrl, ";");
                                            for (int k = 0; k < images.Count; k++) {
                                                if (k == 0) {
                                                    (e.Row.Cells[i].Controls[j] as Image).AlternateText = dfield.ManipulationData.DB2ImageText(images[k].ToString());
                                                    (e.Row.Cells[i].Controls[j] as Image).ImageUrl = dfield.ImageURL + dfield.ManipulationData.DB2DisplayValue(images[k].ToString(), "");
                                                } else {
                                                    Image image = new Image();
                                                    image.AlternateText = dfield.ManipulationData.DB2ImageText(images[k].ToString());
                                                    image.ImageUrl = dfield.ImageURL + dfield.ManipulationData.DB2DisplayValue(images[k].ToString(), "");
                                                    e.Row.Cells[i].Controls.Add(image);
                                                }
                                            }
                                            // Marks the column as having shown an image, so
                                            // OnDataBound keeps it visible.
                                            dfield.DisplayImage = true;
                                        } else {
                                            // imagename
                                            (e.Row.Cells[i].Controls[j] as Image).AlternateText = dfield.ManipulationData.DB2ImageText((e.Row.Cells[i].Controls[j] as Image).ImageUrl);
                                            (e.Row.Cells[i].Controls[j] as Image).ImageUrl = dfield.ImageURL + dfield.ManipulationData.DB2DisplayValue((e.Row.Cells[i].Controls[j] as Image).ImageUrl, "");
                                            dfield.DisplayImage = true;
                                        }
                                    } else {
                                        e.Row.Cells[i].Controls.RemoveAt(j);
                                    }                                    

                                    break;
                                }
                            }
                        } else {
                            // A depending value is translated with the help of a second value from
                            // the same source row (the row's DataItem; RowIndex counts from 0 on
                            // every page), in the column GetDepGridIndex picks.
                            if (dfield.ManipulationData.IsDepending) {
                                e.Row.Cells[i].Text = dfield.ManipulationData.DB2DisplayValue(e.Row.Cells[i].Text,
                                    ((DataRowView)e.Row.DataItem).Row.ItemArray.GetValue(
                                        dfield.ManipulationData.GetDepGridIndex(dt.Columns, e.Row.Cells[i].Text)).ToString());
                            } else {
                                // A value that does not depend on another column is translated
                                // from the cell text alone, with an empty second value.
                                e.Row.Cells[i].Text = dfield.ManipulationData.DB2DisplayValue(e.Row.Cells[i].Text, "");
                            }
                        }
                    } else if (dfield.IsEmailField) {
                        for (int j = 0; j < e.Row.Cells[i].Controls.Count; j++) {
                            // The link text is the field value, so the href becomes "mailto:"
                            // followed by the shown address.
                            if (e.Row.Cells[i].Controls[j].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[i].Controls[j] as HyperLink).NavigateUrl = "mailto:" + (e.Row.Cells[i].Controls[j] as HyperLink).Text;
                                break;
                            }
                        }
                    } else if (dfield.IsInfoBox) {
                        for (int j = 0; j < e.Row.Cells[i].Controls.Count; j++) {
                            // The info box check comes before the plain link check, so a link
                            // field with IsInfoBox gets the mouse handlers and the page index
                            // here. An email field is handled above and never reaches this branch.
                            if (e.Row.Cells[i].Controls[j].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[i].Controls[j] as HyperLink).Attributes.Add("onmouseover", "ShowInfoBox('InfoBoxPlaceholder', this)");
                                (e.Row.Cells[i].Controls[j] as HyperLink).Attributes.Add("onmouseout", "CloseInfoBox()");

                                (e.Row.Cells[i].Controls[j] as HyperLink).NavigateUrl += "&PI=" + Convert.ToString(this.gv.PageIndex);
                                break;
                            }
                        }
                    } else if (dfield.IsHyperLinkField) {
                        for (int j = 0; j < e.Row.Cells[i].Controls.Count; j++) {
                            // The page index is appended as a further query pair.
                            // "Detail.aspx?BrimeVikRF_Id=7" on page index 2 becomes
                            // "Detail.aspx?BrimeVikRF_Id=7&PI=2".
                            if (e.Row.Cells[i].Controls[j].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[i].Controls[j] as HyperLink).NavigateUrl += "&PI=" + Convert.ToString(this.gv.PageIndex);
                                break;
                            }
                        }
                    } else {
                        // do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Called when [page index changing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewPageEventArgs"/> instance containing the event data.</param>
        public void OnPageIndexChanging(object sender, GridViewPageEventArgs e) {
            // Rebinding runs the row and data-bound handlers again for the new page, using
            // whatever DataSource the grid holds.
            gv.PageIndex = e.NewPageIndex;
            gv.DataBind();
        }

        #region Helpers

        /// <summary>
        /// Converts a string to an ArrayList using a given seperator.
        /// </summary>
        /// <param name="sString">The string.</param>
        /// <param name="sSeperator">The seperator.</param>
        /// <returns></returns>
        private ArrayList String2ArrayList(string sString, string sSeperator) {
            // Walks the string one character at a time, comparing the next separator-length
            // characters with the separator; a match ends the current piece. "a;b" gives
            // ["a","b"], "a;;b" gives ["a","","b"], and ";a" gives ["","a"]. A trailing piece is
            // kept only when non-empty, so "a;" gives ["a"].
            ArrayList retval = new ArrayList();
            string s = "";
            string sTemp = "";

            for (int i = 0; i < sString.Length; i++) {
                sTemp = "";
                // Near the end, fewer characters remain than the separator is long. sTemp then
                // stays "" and cannot match a non-empty separator.
                if (i + sSeperator.Length <= sString.Length) {
                    for (int j = 0; j < sSeperator.Length; j++) {
                        sTemp += sString[i + j];
                    }
                }

                if (sTemp == sSeperator) {
                    retval.Add(s);
                    s = "";
                } else {
                    s += sString[i];
                }
            }

            if (s != "")
                retval.Add(s);

            return retval;
        }
        #endregion
    }
}
