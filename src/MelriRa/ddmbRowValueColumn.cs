/*
 * Plain data holders for an editable grid. A ddmbColumn describes a column's caption, width,
 * style, tag and control type. A ddmbRow holds one ddmbValue per cell, and each ddmbValue
 * remembers whether its text was edited. clLookup builds one text-box column for each new-address
 * field and one row of empty strings, then reads the cells back by index.
 */
using System;
using System.Data.SqlClient;

using DraleLia;
using PelteLin.NET;

namespace MelriRa
{
    public class ddmbRow
    {
        /// <summary>
        /// Holds the caller's array by reference. The constructor taking ddmbValue[] and the Values
        /// setter both store it without copying, so edits made through either reference are shared.
        /// </summary>
        private ddmbValue[] ddmbValues;

        public ddmbValue[] Values
        {
            get
            {
                return this.ddmbValues;
            }
            set
            {
                this.ddmbValues = value;
            }
        }

        /// <summary>
        /// A null array is stored as is, so Values then returns null and callers indexing into it
        /// will throw.
        /// </summary>
        public ddmbRow(ddmbValue[] values)
        {
            this.ddmbValues = values;
        }

        /// <summary>
        /// Every value starts unchanged; a null array throws.
        /// </summary>
        public ddmbRow(string[] values)
        {
            // Each string gets its own ddmbValue. A null entry therefore yields a value whose
            // first assignment is not marked changed (see the Value setter).
            ddmbValue[] newValues = new ddmbValue[values.Length];
            for (int i = 0; i < newValues.Length; i++)
            {
                newValues[i] = new ddmbValue(values[i]);
            }
            this.ddmbValues = newValues;
        }
    } // end of class ddmbRow

    public class ddmbValue
    {
        private string sValue;
        /// <summary>
        /// Written only by the Value setter after construction. It reports whether any assignment
        /// replaced a non-null value with a different one.
        /// </summary>
        private bool bChanged;

        public string Value
        {
            get
            {
                return this.sValue;
            }
            set
            {
                // A value that starts as null is not marked changed by its first assignment.
                // Changed never resets, even when the original value is restored.
                if (this.sValue != null && this.sValue != value)
                {
                    this.bChanged = true;
                }

                this.sValue = value;
            }
        }

        public bool Changed
        {
            get { return this.bChanged; }
        }

        public ddmbValue(string value)
        {
            this.sValue = value;
            this.bChanged = false;
        }
    } // end of class ddmbValue

    public class ddmbColumn
    {
        /// <summary>
        /// Type is a plain int; these are the named values, and the setter does not check against
        /// them.
        /// </summary>
        public const int Type_Label = 0;
        public const int Type_TextBox = 1;
        public const int Type_Image = 2;
        public const int Type_CheckBox = 3;

        private string sName;
        private string sHtmlWidth;
        private string sStyle;
        private string sTagInfo;
        private int iType;

        public string Name
        {
            get
            {
                return this.sName;
            }
            set 
            {
                this.sName = value;
            }
        }

        public string HtmlWidth
        {
            get
            {
                return this.sHtmlWidth;
            }
            set
            {
                this.sHtmlWidth = value;
            }
        }

        public string Style
        {
            get 
            {
                return this.sStyle;
            }
            set 
            {
                this.sStyle = value;
            }
        }

        public string TagInfo
        {
            get
            {
                return this.sTagInfo;
            }
            set
            {
                this.sTagInfo = value;
            }
        }

        public int Type
        {
            get
            {
                return this.iType;
            }
            set
            {
                this.iType = value;
            }
        }

        /// <summary>
        /// Every argument is stored as given with no checks. clLookup passes an empty width, style
        /// and tag info together with Type_TextBox.
        /// </summary>
        public ddmbColumn(string name, string width, int type, string style, string taginfo)
        {
            this.sName = name;
            this.sHtmlWidth = width;
            this.iType = type;
            this.sStyle = style;
            this.sTagInfo = taginfo;
        }
    } // end of class ddmbColumn
}
