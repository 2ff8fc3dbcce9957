/*
 * Describes one database column for a grid: its field name, caption, control type, data type,
 * visibility, request flag, link and image settings, an optional value manipulation and three
 * table styles. When a DataFields collection adds an instance, it sets Parent and Index, and the
 * link-building members read back through Parent to the sibling fields. Each read of an As...
 * property builds a fresh ASP.NET grid column (bound, image, checkbox or hyperlink) from these
 * settings and copies the stored styles into it. GetURL and the parent's DataNavigateUrlFields
 * walk the requested fields in the same order, so each {k} placeholder binds to the k-th requested
 * field.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace BrimeVik
{
	public class DataField
	{
        /// <summary>
        /// Control type codes stored in ControlType. The property accepts any Int32, and the Is...
        /// properties below match only these exact values. The constructors that take an image path
        /// set the type to Image, ImageJS or ImageLink themselves.
        /// </summary>
        public const Int32 ControlType_Textfield = 1;
        public const Int32 ControlType_Dropdownlist = 2;
        public const Int32 ControlType_Calendar = 3;
        public const Int32 ControlType_Lookup = 4;
        public const Int32 ControlType_Label = 5;
        public const Int32 ControlType_Link = 6;
        public const Int32 ControlType_Image = 7;
        public const Int32 ControlType_Email = 8;
        public const Int32 ControlType_CheckBox = 9;
        public const Int32 ControlType_ImageLink = 10;
        public const Int32 ControlType_ImageJS = 11;

        private string sField;
        private string sCaption;
        private Int32 ctControlType;
        private TypeCode tcDataType;
        /// <summary>
        /// Read by DataFields.FormatDataTable and FillDropDownList when they are asked to drop
        /// hidden fields.
        /// </summary>
        private bool bVisibleInGrid;
        /// <summary>
        /// When true, the field is part of the parent's requested set: it appears in
        /// GetRequestedFieldsAsCSV and DataNavigateUrlFields, and GetURL turns it into a
        /// query-string parameter.
        /// </summary>
        private bool bRequested;
        private bool bInfoBox;
        private string sLookupSQL;
        private string sNavigationURL;
        private string sImageURL;
        /// <summary>
        /// The constructors and the ManipulationData setter dereference this object right after
        /// storing it, so after any successful construction or assignment it is not null.
        /// DataFields.ManipulateDataTable consults it through Manipulate.
        /// </summary>
        private ZaldeTro.ManipulationField mfManipulationData;
        /// <summary>
        /// Set by DataFields.Add and Insert and null until then. AsHyperLinkField, AsImageLinkField
        /// and GetURL dereference it, so the field must be added to a collection before those are
        /// read.
        /// </summary>
        private DataFields dfsParent;
        private bool bDisplayImage;
        private string sJSFunction;
        private bool bSortable;
        private TableItemStyle footerStyle;
        private TableItemStyle headerStyle;
        private TableItemStyle itemStyle;


        /// <summary>
        /// Name of the database field
        /// </summary>
        public string Field
        {
            get { return sField; }
            set { sField = value; }
        }

        /// <summary>
        /// Caption of the field
        /// </summary>
        public string Caption
        {
            get { return sCaption; }
            set { sCaption = value; }
        }

        /// <summary>
        /// Controltype of the field (textfield, dropdownlist, ...)
        /// </summary>
        public Int32 ControlType
        {
            get { return ctControlType; }
            set { ctControlType = value; }
        }

        /// <summary>
        /// DataType of the field
        /// </summary>
        public TypeCode DataType
        {
            get { return tcDataType; }
            set { tcDataType = value; }
        }

        /// <summary>
        /// Maps the stored TypeCode to a SqlDbType on each read. All signed integer codes map to
        /// Int, all unsigned ones to BigInt, and Double to Money. Any code not listed, such as
        /// Empty, Object, DBNull or Single, falls to Variant. Example: a field built with
        /// TypeCode.Int64 reports SqlDbType.Int.
        /// </summary>
        public SqlDbType SQLDataType
        {
            get 
            {
                SqlDbType sdReturn;
                switch (tcDataType)
                {
                    case TypeCode.Boolean:
                        sdReturn = SqlDbType.Bit;
                        break;
                    case TypeCode.Byte:
                        sdReturn = SqlDbType.VarBinary;
                        break;
                    case TypeCode.Char:
                        sdReturn = SqlDbType.Char;
                        break;
                    case TypeCode.DateTime:
                        sdReturn = SqlDbType.DateTime;
                        break;
                    case TypeCode.Decimal:
                        sdReturn = SqlDbType.Decimal;
                        break;
                    case TypeCode.Double:
                        sdReturn = SqlDbType.Money;
                        break;
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                        sdReturn = SqlDbType.Int;
                        break;
                    case TypeCode.SByte:
                        sdReturn = SqlDbType.Binary;
                        break;
                    case TypeCode.String:
                        sdReturn = SqlDbType.VarChar;
                        break;
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        sdReturn = SqlDbType.BigInt;
                        break;
                    default: // TypeCode.Empty
                        sdReturn = SqlDbType.Variant;
                        break;
                }
                return sdReturn;
            }
        }

        /// <summary>
        /// Defines whether a field is visible in the grid
        /// </summary>
        public bool VisibleInGrid
        {
            get { return bVisibleInGrid; }
            set { bVisibleInGrid = value; }
        }

        /// <summary>
        /// Defines whether a field has to be retrieved from the database (or wether there's another way of getting the information)
        /// </summary>
        public bool Requested
        {
            get { return bRequested; }
            set { bRequested = value; }
        }

        /// <summary>
        /// Defines wether a textfield should be displayed inline or within an infobox
        /// </summary>
        public bool IsInfoBox
        {
            get { return bInfoBox; }
            set { bInfoBox = value; }
        }

        /// <summary>
        /// SQL Statement that returns the Lookuptable if the Controltype is a Lookup (One field: ItemText, One Field: ItemValue)
        /// </summary>
        public string LookupSQL
        {
            get { return sLookupSQL; }
            set { sLookupSQL = value; }
        }

        /// <summary>
        /// URL to get to on HyperLink
        /// </summary>
        public string NavigationURL
        {
            get { return sNavigationURL; }
            set { sNavigationURL = value; }
        }

        /// <summary>
        /// URL to where the image resides
        /// </summary>
        public string ImageURL
        {
            get
            {
                // The first read appends a trailing slash to the stored value, so every later read
                // returns the same string and a file name can be concatenated directly. An empty
                // path becomes "/".
                if (!sImageURL.EndsWith("/"))
                {
                    sImageURL += "/";
                }
                return sImageURL;
            }
            set { sImageURL = value; }
        }

        /// <summary>
        /// The datafield collection this datafield is attached to
        /// </summary>
        public DataFields Parent
        {
            get { return dfsParent; }
            set { dfsParent = value; }
        }

        /// <summary>
        /// If determite, the DB value will be manipulated before displaying
        /// </summary>
        public ZaldeTro.ManipulationField ManipulationData
        {
            get { return mfManipulationData; }
            // Stamps the current Field and Caption onto the assigned object. They are copied once,
            // so later changes to Field or Caption do not reach it. Assigning null throws, because
            // the value is dereferenced.
            set
            {
                mfManipulationData = value;
                mfManipulationData.DataField = this.Field;
                mfManipulationData.FieldCaption = this.Caption;
            }
        }


        /// <summary>
        /// If true, this field should be manipulated before displaying
        /// </summary>
        public bool Manipulate
        {
            // True only when a manipulation object exists and holds at least one entry. The
            // default object that the plain constructors create from Field and Caption adds no
            // entries here, so DataFields.ManipulateDataTable keeps such columns as they are.
            get
            {
                if (mfManipulationData == null)
                {
                    return false;
                }
                else if (mfManipulationData.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }


        /// <summary>
        /// Returns true if this field is an emailfield (Format of Link: "mailto:{Value}")
        /// </summary>
        public bool IsEmailField
        {
            get 
            {
                // Each Is... property is a plain comparison of the stored control type against one
                // constant. Textfield, Dropdownlist, Calendar, Lookup, Label and CheckBox have no
                // such property.
                if (ctControlType == ControlType_Email)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true if this field is an imagefield
        /// </summary>
        public bool IsImageField
        {
            get 
            {
                if (ctControlType == ControlType_Image)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true if this field is an image with javascript field
        /// </summary>
        public bool IsImageJSField
        {
            get 
            {
                if (ctControlType == ControlType_ImageJS)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns true if this field is an imagelink field
        /// </summary>
        public bool IsImageLinkField
        {
            get 
            {
                if (ctControlType == ControlType_ImageLink)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true if this field is a hyperlinkfield
        /// </summary>
        public bool IsHyperLinkField
        {
            get 
            {
                if (ctControlType == ControlType_Link)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// If true: Display image, else: Wrap ImageURL around the value of the Field (e.g. [ImageURL]"/"[Value].jpg)
        /// </summary>
        public bool DisplayImage
        {
            get { return bDisplayImage; }
            set { bDisplayImage = value; }
        }

        /// <summary>
        /// Index within this datafields collection
        /// </summary>
        private Int32 iIndex = -1;
        /// <summary>
        /// Starts at -1 until the field is added. DataFields.Add sets it to the count before the
        /// addition, and Insert renumbers every field from the insertion point on, so that Index
        /// equals list position.
        /// </summary>
        public Int32 Index
        {
            get { return iIndex; }
            set { iIndex = value; }
        }


        /// <summary>
        /// Javascript function to call onMouseover
        /// </summary>
        public string JSFunction
        {
            get { return sJSFunction; }
            set { sJSFunction = value; }
        }

        /// <summary>
        /// Defines whether the column is sortable
        /// </summary>
        public bool Sortable
        {
            get { return bSortable; }
            set { bSortable = value; }
        }

        /// <summary>
        /// Style for the footer of the field
        /// </summary>
        public TableItemStyle FooterStyle
        {
            get { return footerStyle; }
            set { footerStyle = value; }
        }

        /// <summary>
        /// Style for the header of the field
        /// </summary>
        public TableItemStyle HeaderStyle
        {
            get { return headerStyle; }
            set { headerStyle = value; }
        }

        /// <summary>
        /// Style for the items of the field
        /// </summary>
        public TableItemStyle ItemStyle
        {
            get { return itemStyle; }
            set { itemStyle = value; }
        }

        /// <summary>
        /// Defaults: visible in the grid, not requested, shown inline rather than in an info box,
        /// and empty lookup, link and image strings. Caption and field are assigned before the
        /// manipulation object is created, because that object is built from Field and Caption.
        /// </summary>
        public DataField(string text, string field, Int32 type, TypeCode datatype, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = type;
            tcDataType = datatype;
            bVisibleInGrid = true;
            bRequested = false;
            bInfoBox = false;
            sLookupSQL = "";
            sNavigationURL = "";
            sImageURL = "";
            mfManipulationData = new ZaldeTro.ManipulationField(this.Field, this.Caption);
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }

        /// <summary>
        /// Same defaults as the first constructor, except that grid visibility and the request flag
        /// are chosen by the caller.
        /// </summary>
        public DataField(string text, string field, Int32 type, TypeCode datatype, bool visible, bool requested, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = type;
            tcDataType = datatype;
            bVisibleInGrid = visible;
            bRequested = requested;
            bInfoBox = false;
            sLookupSQL = "";
            sNavigationURL = "";
            sImageURL = "";
            mfManipulationData = new ZaldeTro.ManipulationField(this.Field, this.Caption);
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }

        /// <summary>
        /// Sets every plain option at once. The image path still starts empty, and a fresh
        /// manipulation object is built from the already assigned field and caption.
        /// </summary>
        public DataField(string text, string field, Int32 type, TypeCode datatype, bool visible, bool requested, string lookupSQL, string navigationURL, bool infoBox, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = type;
            tcDataType = datatype;
            bVisibleInGrid = visible;
            bRequested = requested;
            bInfoBox = infoBox;
            sLookupSQL = lookupSQL;
            sNavigationURL = navigationURL;
            sImageURL = "";
            mfManipulationData = new ZaldeTro.ManipulationField(this.Field, this.Caption);
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }

        /// <summary>
        /// Builds an Image column with String data. The passed manipulation maps the database value
        /// to an image name and is relabelled with this field's name and caption. It must not be
        /// null, and any labels it carried before are overwritten.
        /// </summary>
        public DataField(string text, string field, string imagePath, ZaldeTro.ManipulationField dbval2imagename, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = ControlType_Image;
            tcDataType = TypeCode.String;
            bVisibleInGrid = true;
            bRequested = false;
            bInfoBox = false;
            sLookupSQL = "";
            sNavigationURL = "";
            sImageURL = imagePath;
            mfManipulationData = dbval2imagename;
            mfManipulationData.DataField = this.Field;
            mfManipulationData.FieldCaption = this.Caption;
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }

        /// <summary>
        /// Like the Image constructor, but the type is ImageJS and the JavaScript function name is
        /// kept for mouse-over use.
        /// </summary>
        public DataField(string text, string field, string imagePath, ZaldeTro.ManipulationField dbval2imagename, string jsFunction, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = ControlType_ImageJS;
            tcDataType = TypeCode.String;
            bVisibleInGrid = true;
            bRequested = false;
            bInfoBox = false;
            sLookupSQL = "";
            sNavigationURL = "";
            sJSFunction = jsFunction;
            sImageURL = imagePath;
            mfManipulationData = dbval2imagename;
            mfManipulationData.DataField = this.Field;
            mfManipulationData.FieldCaption = this.Caption;
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }

        /// <summary>
        /// Unlike the other two image constructors, the navigation URL comes before the image path.
        /// Both are strings, so swapped arguments still compile.
        /// </summary>
        public DataField(string text, string field, string navigationURL, string imagePath, ZaldeTro.ManipulationField dbval2imagename, bool sortable)
        {
            sCaption = text;
            sField = field;
            ctControlType = ControlType_ImageLink;
            tcDataType = TypeCode.String;
            bVisibleInGrid = true;
            bRequested = false;
            bInfoBox = false;
            sLookupSQL = "";
            sNavigationURL = navigationURL;
            sImageURL = imagePath;
            mfManipulationData = dbval2imagename;
            mfManipulationData.DataField = this.Field;
            mfManipulationData.FieldCaption = this.Caption;
            bSortable = sortable;
            footerStyle = new TableItemStyle();
            headerStyle = new TableItemStyle();
            itemStyle = new TableItemStyle();
        }


        /// <summary>
        /// Returns this field as a normal field of the grid
        /// </summary>
        public BoundField AsBoundField
        {
            get
            {
                // A new column object is built on every read, so settings made on a returned
                // column are not kept by this field. DataField binds cells to the column value,
                // and HeaderText shows the caption.
                System.Web.UI.WebControls.BoundField bfReturn = new System.Web.UI.WebControls.BoundField();
                bfReturn.DataField = this.Field;
                bfReturn.HeaderText = this.Caption;
                // A sortable column uses its own field name as the sort expression, which the grid
                // hands back when the header is clicked.
                if (Sortable)
                {
                    bfReturn.SortExpression = this.Field;
                }
                else
                {
                    bfReturn.SortExpression = ""; // This also results in no hyperlink
                }
                // CopyFrom copies the stored styles' settings into the column's own style objects
                // instead of sharing them, so later edits to FooterStyle, HeaderStyle or ItemStyle
                // only affect columns built afterwards.
                bfReturn.FooterStyle.CopyFrom(this.footerStyle);
                bfReturn.HeaderStyle.CopyFrom(this.headerStyle);
                bfReturn.ItemStyle.CopyFrom(this.itemStyle);
                return bfReturn;
            }
        }

        /// <summary>
        /// Returns this field as an image field of the grid
        /// </summary>
        public System.Web.UI.WebControls.ImageField AsImageField
        {
            get
            {
                // The field value itself serves as the image URL through DataImageUrlField. The
                // caption doubles as header and alternate text.
                System.Web.UI.WebControls.ImageField ifReturn = new System.Web.UI.WebControls.ImageField();
                ifReturn.AlternateText = this.Caption;
                ifReturn.HeaderText = this.Caption;
                ifReturn.DataImageUrlField = this.Field;
                if (Sortable)
                {
                    ifReturn.SortExpression = this.Field;
                }
                else
                {
                    ifReturn.SortExpression = ""; // This also results in no hyperlink
                }
                ifReturn.FooterStyle.CopyFrom(this.footerStyle);
                ifReturn.HeaderStyle.CopyFrom(this.headerStyle);
                ifReturn.ItemStyle.CopyFrom(this.itemStyle);
                // Null values render as nothing instead of placeholder text.
                ifReturn.NullDisplayText = "";

                return ifReturn;
            }
        }

        /// <summary>
        /// Returns this field as an image field of the grid
        /// </summary>
        public System.Web.UI.WebControls.ImageField AsImageJSField
        {
            get
            {
                // Produces an image column configured the same way as AsImageField.
                System.Web.UI.WebControls.ImageField ifReturn = new System.Web.UI.WebControls.ImageField();
                ifReturn.AlternateText = this.Caption;
                ifReturn.HeaderText = this.Caption;
                ifReturn.DataImageUrlField = this.Field;
                if (Sortable)
                {
                    ifReturn.SortExpression = this.Field;
                }
                else
                {
                    ifReturn.SortExpression = ""; // This also results in no hyperlink
                }
                ifReturn.FooterStyle.CopyFrom(this.footerStyle);
                ifReturn.HeaderStyle.CopyFrom(this.headerStyle);
                ifReturn.ItemStyle.CopyFrom(this.itemStyle);
                ifReturn.NullDisplayText = "";

                return ifReturn;
            }
        }

        /// <summary>
        /// Returns this field as an image field of the grid to display a checkbox
        /// </summary>
        public System.Web.UI.WebControls.CheckBoxField AsCheckBoxField
        {
            get
            {
                // Binds the checked state to the field value. The header is left blank instead of
                // showing the caption.
                System.Web.UI.WebControls.CheckBoxField cfReturn = new System.Web.UI.WebControls.CheckBoxField();
                cfReturn.DataField = this.Field;
                cfReturn.HeaderText = "";
                if (Sortable)
                {
                    cfReturn.SortExpression = this.Field;
                }
                else
                {
                    cfReturn.SortExpression = ""; // This also results in no hyperlink
                }
                cfReturn.FooterStyle.CopyFrom(this.footerStyle);
                cfReturn.HeaderStyle.CopyFrom(this.headerStyle);
                cfReturn.ItemStyle.CopyFrom(this.itemStyle);
                return cfReturn;
            }
        }

        /// <summary>
        /// Returns this field as a hyperlink field in the grid
        /// </summary>
        public System.Web.UI.WebControls.HyperLinkField AsHyperLinkField
        {
            get
            {
                // The link text comes from this field, while the URL placeholders are filled from
                // the parent's requested fields in collection order.
                System.Web.UI.WebControls.HyperLinkField hlfReturn = new System.Web.UI.WebControls.HyperLinkField();
                hlfReturn.HeaderText = this.Caption;
                hlfReturn.DataTextField = this.Field;
                string[] sNavigationURLBlocks = this.Parent.DataNavigateUrlFields;
                hlfReturn.DataNavigateUrlFields = sNavigationURLBlocks;
                if (Sortable)
                {
                    hlfReturn.SortExpression = this.Field;
                }
                else
                {
                    hlfReturn.SortExpression = ""; // This also results in no hyperlink
                }
                hlfReturn.FooterStyle.CopyFrom(this.footerStyle);
                hlfReturn.HeaderStyle.CopyFrom(this.headerStyle);
                hlfReturn.ItemStyle.CopyFrom(this.itemStyle);
                // GetURL numbers its {k} placeholders over the same requested fields, so the k-th
                // entry of DataNavigateUrlFields fills {k}. Adding, removing or reordering
                // requested fields changes both together.
                hlfReturn.DataNavigateUrlFormatString = GetURL();

                return hlfReturn;
            }
        }

        /// <summary>
        /// Returns this field as an image in a hyperlink field in the grid
        /// </summary>
        public System.Web.UI.WebControls.HyperLinkField AsImageLinkField
        {
            get
            {
                // Wired the same way as AsHyperLinkField but with no header text. The visible text
                // is still the field value.
                System.Web.UI.WebControls.HyperLinkField hlfReturn = new System.Web.UI.WebControls.HyperLinkField();
                hlfReturn.DataTextField = this.Field;
                string[] sNavigationURLBlocks = this.Parent.DataNavigateUrlFields;
                hlfReturn.DataNavigateUrlFields = sNavigationURLBlocks;
                hlfReturn.DataNavigateUrlFormatString = this.GetURL();
                if (Sortable)
                {
                    hlfReturn.SortExpression = this.Field;
                }
                else
                {
                    hlfReturn.SortExpression = ""; // This also results in no hyperlink
                }
                hlfReturn.FooterStyle.CopyFrom(this.footerStyle);
                hlfReturn.HeaderStyle.CopyFrom(this.headerStyle);
                hlfReturn.ItemStyle.CopyFrom(this.itemStyle);

                return hlfReturn;
            }
        }

        /// <summary>
        /// Returns this field as a hyperlink field in the grid
        /// </summary>
        public System.Web.UI.WebControls.HyperLinkField AsEmailField
        {
            get
            {
                System.Web.UI.WebControls.HyperLinkField hlfReturn = new System.Web.UI.WebControls.HyperLinkField();
                hlfReturn.HeaderText = this.Caption;
                hlfReturn.DataTextField = this.Field;
                if (Sortable)
                {
                    hlfReturn.SortExpression = this.Field;
                }
                else
                {
                    hlfReturn.SortExpression = ""; // This also results in no hyperlink
                }
                hlfReturn.FooterStyle.CopyFrom(this.footerStyle);
                hlfReturn.HeaderStyle.CopyFrom(this.headerStyle);
                hlfReturn.ItemStyle.CopyFrom(this.itemStyle);
                // The navigate format string is the fixed prefix mailto:.
                hlfReturn.DataNavigateUrlFormatString = "mailto:";

                return hlfReturn;
            }
        }


        /// <summary>
        /// Returns this field as a listitem (value based on field, text based on caption)
        /// </summary>
        public ListItem AsListItem
        {
            get
            {
                // The text is the caption and the value is the field name.
                // DataFields.FillDropDownList adds these items, so a selected value gives back the
                // field name.
                return new ListItem(this.Caption, this.Field);
            }
        }


        /// <summary>
        /// Internal function to get the main string of the URL (e.g. for .../?BrimeVikRF_Name={0}&BrimeVikRF_Id={1} ... )
        /// </summary>
        public string GetURL()
        {
            // Has two modes. A NavigationURL of exactly {VALUE} makes the result a single
            // placeholder {i}, where i is this field's position among all fields of the parent,
            // matched case-sensitively by name. If no field matches, an empty string is returned.
            // Example: the third field of the collection gives {2}.
            Int32 i;
            if (sNavigationURL == "{VALUE}")
            {
                for (i = 0; i < this.Parent.Count; i++)
                {
                    if (this.Parent[i].Field == this.Field)
                    {
                        return "{" + i + "}";
                    }
                }
                return "";
            }
            else
            {
                // Otherwise, each requested field of the parent adds a BrimeVikRF_ parameter. Its
                // placeholder number k counts only requested fields, which matches the order of
                // DataNavigateUrlFields.
                string sReturn = "";
                Int32 k = 0;
                for (Int32 j = 0; j < this.Parent.Count; j++)
                {
                    if (this.Parent[j].Requested)
                    {
                        if (sReturn.Length > 0)
                        {
                            sReturn += "&";
                        }

                        // Example: with Name and Id requested, "page.aspx" becomes
                        // "page.aspx?BrimeVikRF_Name={0}&BrimeVikRF_Id={1}".
                        sReturn += "BrimeVikRF_" + this.Parent[j].Field + "={" + k + "}";
                        k++;
                    }
                }

                // Joins with & when the URL already has a query string, and with ? otherwise.
                // Example: page.aspx?mode=1 with Name and Id requested gives
                // page.aspx?mode=1&BrimeVikRF_Name={0}&BrimeVikRF_Id={1}. With nothing requested,
                // the result ends in a bare ? or &.
                if (sNavigationURL.IndexOf("?") != -1)
                {
                    return sNavigationURL + "&" + sReturn;
                }
                else
                {
                    return sNavigationURL + "?" + sReturn;
                }
            }
        }


    }
}
