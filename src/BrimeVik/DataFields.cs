using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;

namespace BrimeVik
{
	/// <summary>
	/// Ordered list of DataField objects. Each field's Parent and Index refer to the collection it
	/// was last added to or inserted into.
	/// </summary>
	public class DataFields : CollectionBase
    {
        /// <summary>
        /// Access by index
        /// </summary>
        public DataField this[Int32 index]
        {
            get { return (DataField)this.List[index]; }
            set { this.List[index] = value; }
        }


        /// <summary>
        /// Access by name
        /// </summary>
        public DataField this[string datafield]
        {
            get 
            {
                // The name comparison ignores case. Returns null when no field matches.
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Field.ToLower() == datafield.ToLower())
                    {
                        return this[i];
                    }
                }
                return null;
            }
            set 
            {
                // Every field with a matching name is replaced. The new field's Parent and Index
                // are not set here.
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Field.ToLower() == datafield.ToLower())
                    {
                        this.List[i] = value;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the complete Navigate URL string thingy thingy -literally all the fields which have "Request" set to true 
        /// </summary>
        public string[] DataNavigateUrlFields
        {
            // First pass counts the requested fields to size the array, second pass fills it in
            // collection order. With no requested fields an empty array is returned.
            get 
            {
                Int32 j = 0;
                for (Int32 i = 0; i < this.Count; i++)
                {
                    if (this[i].Requested)
                    {
                        j++;
                    }
                }
                string[] sReturn = new string[j];

                j = 0;
                for (Int32 i = 0; i < this.Count; i++)
                {
                    if (this[i].Requested)
                    {
                        sReturn.SetValue(this[i].Field, j);
                        j++;
                    }
                }
                return sReturn;
            }
        }

        /// <summary>
        /// Returns a new collection holding the same fields
        /// </summary>
        public DataFields Clone
        {
            // The new collection holds the same DataField instances, not copies. Add re-points
            // each field's Parent and Index to the new collection, so the fields no longer refer
            // to this one.
            get 
            {
                DataFields dfsReturn = new DataFields();
                for (Int32 i = 0; i < this.Count; i++)
                {
                    dfsReturn.Add(this[i]);
                }

                return dfsReturn;
            }
        }

        /// <summary>
        /// Adds a new DataField
        /// </summary>
        public void Add(DataField obj)
        {
            // Index is taken before the add, so it equals the position the field ends up at.
            obj.Parent = this;
            obj.Index = this.Count;
            this.List.Add(obj);
        }

        /// <summary>
        /// Inserts a new DataField at position (remaining ones will be moved by 1)
        /// </summary>
        public void Insert(Int32 index, DataField obj)
        {
            obj.Parent = this;
            obj.Index = index;
            this.List.Insert(index, obj);
            // Reindexing is necessary!
            for (int i = index; i < this.Count; i++)
            {
                this[i].Index = i;
            }
        }


        /// <summary>
        /// Gets all fields that should be requested as CSV (for SQL statement)
        /// </summary>
        public string GetRequestedFieldsAsCSV()
        {
            // Field names are joined with "," and no spaces, in collection order. Returns "" when
            // nothing is requested.
            string sReturn = "";
            for (Int32 i = 0; i < this.Count; i++)
            {
                if (this[i].Requested)
                {
                    if (sReturn.Length > 0)
                    {
                        sReturn += ",";
                    }
                    sReturn += this[i].Field;
                }
            }
            return sReturn;
        }


        /// <summary>
        /// Removes columns from the data set if they are not defined as datafields
        /// </summary>
        /// <param name="dt">The dataset you want to filter</param>
        /// <param name="removeInvisibles">If true, only the visible fields will be returned</param>
        public void FormatDataTable(DataTable dt, bool removeInvisibles)
        {
            bool bFound;
            // Walks backwards so RemoveAt does not shift columns that are still to be checked.
            for (Int32 i = dt.Columns.Count - 1; i >= 0; i--)
            {
                bFound = false;
                for (Int32 j = 0; j < this.Count; j++)
                {
                    // A column is kept if its Caption equals either the Field or the Caption of
                    // some datafield. ADO.NET returns the ColumnName as Caption when no caption
                    // was set.
                    if (dt.Columns[i].Caption == this[j].Field || dt.Columns[i].Caption == this[j].Caption)
                    {
                        if (removeInvisibles)
                        {
                            // A match on an invisible field does not stop the search. A later
                            // visible field with the same name can still keep the column.
                            if (this[j].VisibleInGrid)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        else
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
                if (!bFound)
                {
                    dt.Columns.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes/Modifies the values of those fields, which have a manipulation attached
        /// </summary>
        /// <param name="dt">The dataset you want to manipulate</param>
        public void ManipulateDataTable(DataTable dt)
        {

            DataField dfMe;
            DataColumn dcMe;
            Int32 iDependencyColumn;
            // Walks backwards because each manipulated column is removed and a new one is appended
            // at the end. Columns below j keep their positions, and the appended columns are never
            // visited again.
            for (Int32 j = dt.Columns.Count - 1; j >= 0; j--)
            {
                // The lookup is by column Caption and ignores case. Columns without a datafield
                // are left untouched.
                dfMe = this[dt.Columns[j].Caption];
                if (dfMe != null)
                {
                    if (dfMe.Manipulate)
                    {
                        // Adding a column
                        dcMe = new DataColumn(dt.Columns[j].ColumnName + "_Manipulated", typeof(string));
                        dcMe.Caption = dt.Columns[j].Caption;
                        dt.Columns.Add(dcMe);

                        // Manipulate each row
                        for (Int32 i = 0; i < dt.Rows.Count; i++)
                        {
                            // The raw value is read by its original position j, which is still
                            // valid because the new column was appended after it. A DBNull value
                            // becomes "".
                            iDependencyColumn = dfMe.ManipulationData.GetDepGridIndex(
                                dt.Columns,
                                dt.Rows[i].ItemArray.GetValue(j).ToString());
                            // -1 means there is no dependency column, so "" is passed as the
                            // second value.
                            if (iDependencyColumn != -1)
                            {
                                string sAdditionalInfo = dfMe.ManipulationData.DB2DisplayValue(
                                    dt.Rows[i].ItemArray.GetValue(j).ToString(),
                                    dt.Rows[i].ItemArray.GetValue(iDependencyColumn).ToString());

                                dt.Rows[i][dt.Columns.Count - 1] = sAdditionalInfo; // The manipulated column will always be the last one
                            }
                            else
                            {
                                dt.Rows[i][dt.Columns.Count - 1] = dfMe.ManipulationData.DB2DisplayValue(
                                    dt.Rows[i].ItemArray.GetValue(j).ToString(), "");
                            }
                        }

                        // Removing the now-manipulated version of original column and change caption of the new column

                        dt.Columns.RemoveAt(j);
                        // After the removal, the manipulated column is still the last one and
                        // takes the datafield's caption.
                        dt.Columns[dt.Columns.Count - 1].Caption = dfMe.Caption;
                    }
                    else
                    {
                        // Columns that are not manipulated only get relabeled with the datafield
                        // caption.
                        dt.Columns[j].Caption = dfMe.Caption;
                    }
                }
            }
        }


        /// <summary>
        /// Fills a dropdownlist with values from the datafields collection 
        /// </summary>
        /// <param name="ddl">Dropdownlist to fill</param>
        /// <param name="onlyVisible">If true, only visible caption will be addded</param>
        /// <param name="addEmpty">If true, an empty value is placed at index 0</param>
        /// <param name="sort">If true, the dropdown box gets sorted by the captions</param>
        public void FillDropDownList(DropDownList ddl, bool onlyVisible, bool addEmpty, bool sort)
        {
            // Existing items are cleared first, so the optional empty entry always ends up at
            // index 0.
            ddl.Items.Clear();
            if (addEmpty)
            {
                ddl.Items.Add("");
            }

            if (sort)
            {
                ArrayList aCaptions = new ArrayList();
                for (Int32 i = 0; i < this.Count; i++)
                {
                    // && binds tighter than ||, so this reads as "visible, or not filtering on
                    // visibility".
                    if (onlyVisible && this[i].VisibleInGrid || !onlyVisible)
                    {
                        // Image fields and fields whose name starts with "id" or "tbl" (any case)
                        // are never listed. For example, "IdUser" and "tblOrders" are skipped.
                        if (this[i].ControlType != DataField.ControlType_Image
                            && !this[i].Field.ToLower().StartsWith("id")
                            && !this[i].Field.ToLower().StartsWith("tbl"))
                        {
                            aCaptions.Add(this[i].Caption);
                        }
                    }
                }
                // Captions are sorted with the default string comparison.
                aCaptions.Sort();

                foreach (string sCaption in aCaptions)
                {
                    foreach (DataField df in this)
                    {
                        // Each caption maps back to the first field with that caption. Two fields
                        // sharing a caption therefore add the first field twice.
                        if (sCaption == df.Caption)
                        {
                            ddl.Items.Add(df.AsListItem);
                            break;
                        }
                    }

                }
            }
            else
            {
                for (Int32 i = 0; i < this.Count; i++)
                {
                    if (onlyVisible && this[i].VisibleInGrid || !onlyVisible)
                    {
                        if (this[i].ControlType != DataField.ControlType_Image
                            && !this[i].Field.ToLower().StartsWith("id")
                            && !this[i].Field.ToLower().StartsWith("tbl"))
                        {
                            ddl.Items.Add(this[i].AsListItem);
                        }
                    }
                }
            }
        }
	}
}
