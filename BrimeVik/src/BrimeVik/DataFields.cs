using System;
using System.Collections.Generic;
using System.Data;

namespace BrimeVik {
	/// <summary>
    /// Represents an inherited System.Collection.CollectionBase list of BrimeVik.DataField
	/// </summary>
	public class DataFields : System.Collections.CollectionBase {

		/// <summary>
		/// Adds a DataField object at the end of the Collection.
		/// </summary>
		/// <param name="obj">The DataField to be added.</param>
		public void Add(DataField obj) { 
			// Sets Parent and records the position as Index, which AsHyperLinkField and
			// GridViewFrame rely on.
			obj.Parent = this;
            obj.Index = base.Count;
			base.List.Add(obj); 
		}

        /// <summary>
        /// Gets a DataField at the given index.
        /// </summary>
        /// <param name="index">The target index of the collection.</param>
        /// <returns>A BrimeVik.DataField instance from the collection as its base class wants it.</returns>
        public DataField Get(int index) { return (DataField) base.List[index]; }

        /// <summary>
        /// Gets the DataField of the given datafield as string value. If there is no value to this date field, null will be returned.
        /// </summary>
        /// <param name="datafield">The datafield as string.</param>
        public DataField Get(string datafield) {
            // Matches case-insensitively and returns the first match, null if none.
            for (int i = 0; i < this.Count; i++) {
                if (this.Get(i).Field.ToLower() == datafield.ToLower()) {
                    return this.Get(i);
                }
            }

            return null;
        }

		/// <summary>
		/// Inserts a DataField at the specified position of the current DataFields list.
		/// </summary>
		/// <param name="index">The target index.</param>
		/// <param name="obj">The obj.</param>
		public void Insert(int index, DataField obj) {
			// Every field from index on is renumbered, so Index stays equal to position after the
			// shift.
			obj.Parent = this;
            obj.Index = index;
            base.List.Insert(index, obj);
            
            for (int i = index; i < base.Count; i++)
                this.Get(i).Index = i;
		}

        /// <summary>
        /// Gets a cloned version of this instance.
        /// </summary>
        /// <value>The clone.</value>
        public DataFields Clone {
            get {
                // A new list holding the same DataField objects, not copies. Add re-points each
                // field's Parent and Index to the new list.
                DataFields newDfs = new DataFields();
                for (int i = 0; i < this.Count; i++)
                    newDfs.Add(this.Get(i));
                return newDfs;
            }
        }

        /// <summary>
        /// Gets the data fields requested as an string array list.
        /// </summary>
        /// <value>The data fields requested as an string array list.</value>
        public string[] DataNavigateUrlFields {
            get {
                // Counted first so the array has exactly one slot per requested field, then filled
                // in list order.
                int reqs = 0;
                for (int i = 0; i < this.Count; i++) {
                    if (this.Get(i).Requested)
                        reqs++;
                }
                
                string[] nu = new string[reqs];
                reqs = 0;
                for (int i = 0; i < this.Count; i++) {
                    if (this.Get(i).Requested){
                        nu.SetValue(this.Get(i).Field, reqs);
                        reqs++;
                    }
                }
                return nu;
            }
        }

        /// <summary>
        /// Gets the requested fields as CSV.
        /// </summary>
        /// <returns>A string of fields seperated by commata.</returns>
        public string GetRequestedFieldsAsCSV() {
            // E.g. "Id,Name"; "" when no field is requested.
            string s = "";
            for (int i = 0; i < this.Count; i++) {
                if (this.Get(i).Requested) {
                    if (s.Length > 0)
                        s += ",";
                    s += this.Get(i).Field;
                }
            }

            return s;
        }

        /// <summary>
        /// Removes all columns, which are not represented in the DataFields from the given DataTable.
        /// </summary>
        /// <param name="dt">The DataTable.</param>
		/// <param name="removeInvisibles">if set to <c>true</c> columns of fields not visible in the grid are removed too.</param>
		public void FormatDataTable(DataTable dt, bool removeInvisibles) {            
            // Runs backwards so RemoveAt does not shift columns not yet checked. A column stays
            // when its Caption equals a field's name or caption. With removeInvisibles, only a
            // visible such field keeps it.
            for (int i = dt.Columns.Count - 1; i >= 0; i--) {
                bool found = false;
                for (int j = 0; j < this.Count; j++) {
                    if (dt.Columns[i].Caption == this.Get(j).Field || dt.Columns[i].Caption == this.Get(j).Caption) {
                        if (removeInvisibles) {
                            if (this.Get(j).VisibleInGrid) {
                                found = true;
                                break;
                            }
                        } else {
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                    dt.Columns.RemoveAt(i);
            }
        }

        /// <summary>
        /// Changes every column's caption to its right specified DataField's caption in a given DataTable.
        /// </summary>
        /// <param name="dt">The DataTable.</param>
        public void ManipulateDataTable(DataTable dt) {
            int depID;
            string displayValue;

            // Runs backwards for the same reason. A manipulated column is replaced by a new string
            // column appended at the end, so A, B, C with A and C manipulated end as B,
            // C_Manipulated, A_Manipulated. Fields are found by column caption.
            for (int i = dt.Columns.Count - 1; i >= 0; i--) {
                DataField df = this.Get(dt.Columns[i].Caption);

                if (df != null) {
                    if (df.Manipulate) {
                        DataColumn newcol = new DataColumn(dt.Columns[i].ColumnName + "_Manipulated", typeof(string));
                        newcol.Caption = dt.Columns[i].Caption;
                        dt.Columns.Add(newcol);
                        for (int j = 0; j < dt.Rows.Count; j++) {
                            depID = df.ManipulationData.GetDepGridIndex(dt.Columns, dt.Rows[j].ItemArray.GetValue(i).ToString());
                            displayValue = df.ManipulationData.DB2DisplayValue(
                                dt.Rows[j].ItemArray.GetValue(i).ToString(),
                                dt.Rows[j].ItemArray.GetValue(depID).ToString());
                            // The new column is last, so Count - 1 addresses it.
                            dt.Rows[j][dt.Columns.Count - 1] = displayValue;
                        }

                        // The original is removed only after its values were read into the new
                        // column.
                        dt.Columns.RemoveAt(i);
                        dt.Columns[dt.Columns.Count - 1].Caption = df.Caption;
                    } else {
                        dt.Columns[i].Caption = df.Caption;
                    }
                } else {
                    // do nothing
                }
            }
        }
	}

}
