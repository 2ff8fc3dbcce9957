using System;

namespace BrimeVik
{
    /// <summary>
    /// Names the grid column kinds of GridViewFrame.GenerateColumns by DataField's control types.
    /// </summary>
    public static class ControlType
    {
        public const Int32 HyperLinkField = DataField.ControlType_Link;
        public const Int32 EmailField = DataField.ControlType_Email;
        public const Int32 ImageField = DataField.ControlType_Image;
        public const Int32 ImageJSField = DataField.ControlType_ImageJS;
        public const Int32 ImageLinkField = DataField.ControlType_ImageLink;
        public const Int32 CheckBoxField = DataField.ControlType_CheckBox;
    }

    /// <summary>
    /// Column kinds of the licence view grids: plain data or a link, as DataField control types.
    /// </summary>
    public enum ColumnType
    {
        TYPE_COL_DATA = DataField.ControlType_Label,
        TYPE_COL_LINK = DataField.ControlType_Link
    }

    /// <summary>
    /// Parameter kinds of a DataField, as DataField control types.
    /// </summary>
    public static class ParameterType
    {
        public const Int32 Textual = DataField.ControlType_Textfield;
    }
}
