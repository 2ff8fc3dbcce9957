/*
 * Translates stored database values into display text and back, for grid cells and drop-down
 * lists. A ManipulationField holds ordered ManipulationItem rules for one data column. Its
 * DB2DisplayValue takes the first item whose database, alternate or display value equals the
 * input, or whose database value is the wildcard {VALUE}, and asks that item for the text. An item
 * returns a fixed display value, or, when that value is a brace token, formats a date, time or hex
 * number or defers to a nested ManipulationField keyed by another column's value. Display2DBValue
 * reverses the mapping by substring search, Prepare4DDL lists pairs for a drop-down, and
 * ManipulationFields finds a field by its DataField.
 */
using System;
using System.Collections;
using System.Data;

namespace ZaldeTro {
    /// <summary>
    /// The brace tokens {DATETIME}, {DATE}, {TIME}, {DEPENDING} and {HEX2INTEGER} in DisplayValue
    /// make GetDisplayValue compute text instead of returning DisplayValue.
    /// </summary>
    public class ManipulationItem {
        private string sDatabaseValue;
        private string sAlternateDatabaseValue;
        private string sDisplayValue;
        private string sDateFormat;
        private ManipulationField mfDependingField;
        private string sDefaultValue;
        /// <summary>
        /// True only for items built by the depending constructor. ManipulationField.Add reads it
        /// to mark the whole field as depending.
        /// </summary>
        private bool bDepending;

        public string DatabaseValue {
            get {
                return sDatabaseValue;
            }
            set {
                sDatabaseValue = value;
            }
        }

        public string AlternateDatabaseValue {
            get {
                return sAlternateDatabaseValue;
            }
            set {
                sAlternateDatabaseValue = value;
            }
        }

        public string DisplayValue {
            get {
                return sDisplayValue;
            }
            set {
                sDisplayValue = value;
            }
        }

        public string DateFormat {
            get {
                return sDateFormat;
            }
            set {
                sDateFormat = value;
            }
        }

        /// <summary>
        /// Reads and writes the same field as DateFormat. The four-string constructor's last
        /// argument serves as either, and DB2ImageText reads it as image text.
        /// </summary>
        public string ImageText {
            get {
                return sDateFormat;
            }
            set {
                sDateFormat = value;
            }
        }

        public ManipulationField DependingField {
            get {
                return mfDependingField;
            }
            set {
                mfDependingField = value;
            }
        }

        public string DefaultValue {
            get {
                return sDefaultValue;
            }
            set {
                sDefaultValue = value;
            }
        }

        public bool IsDepending {
            get {
                return bDepending;
            }
        }

        /// <summary>
        /// An empty alternate value falls back to the display value. So an item with database value
        /// 1 and display Yes also matches the input Yes.
        /// </summary>
        public ManipulationItem(string dbvalue, string alternateDatabaseValue, string display) {
            sDatabaseValue = dbvalue;
            if (alternateDatabaseValue == "") {
                sAlternateDatabaseValue = display;
            } else {
                sAlternateDatabaseValue = alternateDatabaseValue;
            }
            sDisplayValue = display;
            sDateFormat = "";
            bDepending = false;
        }

        public ManipulationItem(string dbvalue, string alternateDatabaseValue, string display, string dateFormatOrImageText) {
            sDatabaseValue = dbvalue;
            if (alternateDatabaseValue == "") {
                sAlternateDatabaseValue = display;
            } else {
                sAlternateDatabaseValue = alternateDatabaseValue;
            }
            sDisplayValue = display;
            sDateFormat = dateFormatOrImageText;
            bDepending = false;
        }

        /// <summary>
        /// The alternate value falls back to defaultValue, and the text is taken from
        /// dependingField at display time.
        /// </summary>
        public ManipulationItem(string dbvalue, string alternateDatabaseValue, ManipulationField dependingField, string defaultValue) {
            sDatabaseValue = dbvalue;
            if (alternateDatabaseValue == "") {
                sAlternateDatabaseValue = defaultValue;
            } else {
                sAlternateDatabaseValue = alternateDatabaseValue;
            }
            sDisplayValue = "{DEPENDING}";
            mfDependingField = dependingField;
            sDefaultValue = defaultValue;
            bDepending = true;
        }

        /// <summary>
        /// Date and time tokens need a non-empty DateFormat and a value Convert.ToDateTime accepts.
        /// Otherwise, including on any exception, dbval comes back unchanged. {DATETIME} and {DATE}
        /// go through FormateDate with or without the time part, while {TIME} uses the .NET format
        /// string directly.
        /// </summary>
        public string GetDisplayValue(string dbval, string dependingValue) {
            if (sDisplayValue == "{DATETIME}") {
                try {
                    if (sDateFormat != "") {
                        return FormateDate(Convert.ToDateTime(dbval), sDateFormat, false);
                    } else {
                        return dbval;
                    }
                } catch (Exception) {
                    return dbval;
                }
            } else if (sDisplayValue == "{DATE}") {
                try {
                    if (sDateFormat != "") {
                        return FormateDate(Convert.ToDateTime(dbval), sDateFormat, true);
                    } else {
                        return dbval;
                    }
                } catch (Exception) {
                    return dbval;
                }
            } else if (sDisplayValue == "{TIME}") {
                try {
                    if (sDateFormat != "") {
                        return Convert.ToDateTime(dbval).ToString(sDateFormat);
                    } else {
                        return dbval;
                    }
                } catch (Exception) {
                    return dbval;
                }
            } else if (sDisplayValue == "{DEPENDING}") {
                // Passes true for bFromDepending, so an unknown dependingValue yields empty text
                // instead of itself. Empty text falls back to DefaultValue, and an empty default
                // falls back to dbval.
                string val = mfDependingField.DB2DisplayValue(dependingValue, "", true).Trim();
                if (string.IsNullOrEmpty(val)) {
                    if (string.IsNullOrEmpty(sDefaultValue)) {
                        return dbval;
                    } else {
                        return sDefaultValue;
                    }
                } else {
                    return val;
                }
            } else if (sDisplayValue == "{HEX2INTEGER}") {
                try {
                    // Parses base 16, so 1F gives 31. Invalid or overflowing input returns dbval.
                    return Convert.ToInt32(dbval, 16).ToString();
                } catch (Exception) {
                    return dbval;
                }
            } else {
                return DisplayValue;
            }
        }

        /// <summary>
        /// Matches by case-insensitive substring: display Active matches act, and an empty input
        /// matches every item. A depending item also tries its default value, then the nested
        /// field. With database value 5 and a nested field Type mapping 2 to Car, the input car
        /// gives 5,Type=2. An empty result means no match.
        /// </summary>
        public string GetDBValue(string displayval) {
            if (DisplayValue.ToLower().IndexOf(displayval.ToLower()) != -1) {
                return DatabaseValue;
            } else if (DisplayValue == "{DEPENDING}") {
                if (sDefaultValue.ToLower().IndexOf(displayval.ToLower()) != -1) {
                    return DatabaseValue;
                }
            }
            if (IsDepending) {
                string s = DependingField.Display2DBValue(displayval, true);
                if (s != "") {
                    return DatabaseValue + "," + s;
                } else {
                    return "";
                }
            } else {
                return "";
            }
        }

        /// <summary>
        /// Positions of DD (or TT), MM and YYYY (or JJJJ) in format set where the digits are read.
        /// With DD.MM.YYYY, two digits are read at offset 0, two at 3 and four at 6, and the date
        /// is rendered with toStringFormat. An empty date or format gives an empty string, and any
        /// parse or range failure returns date unchanged.
        /// </summary>
        public static string DecodeDate(string date, string format, string toStringFormat) {
            string ret = "";
            try {
                if (date != "" && format != "") {
                    int day, month, year;
                    day = Convert.ToInt32(date.Substring(format.Replace("TT", "DD").IndexOf("DD"), 2), 10);
                    month = Convert.ToInt32(date.Substring(format.IndexOf("MM"), 2), 10);
                    year = Convert.ToInt32(date.Substring(format.Replace("JJJJ", "YYYY").IndexOf("YYYY"), 4), 10);

                    ret = new DateTime(year, month, day).ToString(toStringFormat);
                }
            } catch (Exception) {
                ret = date;
            }
            return ret;
        }

        /// <summary>
        /// The separator is '.' if the format has one, else '-', else '/'. DD or TT emit a
        /// two-digit day, MM a two-digit month, and YYYY or JJJJ the full year, case-insensitively;
        /// day 5, month 3 and DD.MM.YYYY begin 05.03. Unless bDateOnly is set, a space and
        /// zero-padded 24-hour HH:mm:ss follow. An empty format gives an empty string.
        /// </summary>
        public static string FormateDate(DateTime dtVal, string Format, bool bDateOnly) {
            string temp = "";
            string seperator = "";
            if (Format != "") {
                ArrayList alFormat = new ArrayList();
                if (Format.IndexOf(".") != -1)
                    seperator = ".";
                else if (Format.IndexOf("-") != -1)
                    seperator = "-";
                else
                    seperator = "/";
                alFormat = String2ArrayList(Format, seperator);
                int i;
                for (i = 0; i < alFormat.Count; i++) {
                    if (temp != "")
                        temp += seperator;
                    if (alFormat[i].ToString().ToUpper() == "DD" || alFormat[i].ToString().ToUpper() == "TT") {
                        if (dtVal.Day < 10)
                            temp += "0" + dtVal.Day.ToString();
                        else
                            temp += dtVal.Day.ToString();

                    } else if (alFormat[i].ToString().ToUpper() == "MM") {
                        if (dtVal.Month < 10)
                            temp += "0" + dtVal.Month.ToString();
                        else
                            temp += dtVal.Month.ToString();
                    } else if (alFormat[i].ToString().ToUpper() == "YYYY" || alFormat[i].ToString().ToUpper() == "JJJJ") {
                        temp += dtVal.Year.ToString();
                    }
                }
                if (bDateOnly == false) {
                    string h, m, s;
                    h = dtVal.Hour.ToString();
                    m = dtVal.Minute.ToString();
                    s = dtVal.Second.ToString();
                    if (dtVal.Hour < 10) h = "0" + dtVal.Hour;
                    if (dtVal.Minute < 10) m = "0" + dtVal.Minute;
                    if (dtVal.Second < 10) s = "0" + dtVal.Second;
                    temp += " " + h + ":" + m + ":" + s;
                }
            }
            return temp;
        }

        /// <summary>
        /// Used by FormateDate to split the format into its parts. Consecutive separators yield
        /// empty tokens, and an empty last token is dropped.
        /// </summary>
        public static ArrayList String2ArrayList(string sString, string sSeperator) {
            ArrayList al = new ArrayList();
            string sToken = "";
            string sCheck = "";
            for (int i = 0; i < sString.Length; i++) {

                sCheck = "";
                if (i + sSeperator.Length < sString.Length) {
                    for (int j = 0; j < sSeperator.Length; j++) {
                        sCheck += sString[i + j];
                    }
                }
                if (sCheck == sSeperator) {
                    al.Add(sToken);
                    sToken = "";
                } else {
                    sToken += sString[i];
                }
            }
            if (sToken != "")
                al.Add(sToken);
            return al;
        }
    }

    /// <summary>
    /// Item order matters, because every lookup returns the first match.
    /// </summary>
    public class ManipulationField : CollectionBase {
        private string sDataField;
        private string sFieldCaption;
        private bool bDepending;

        public string DataField {
            get {
                return sDataField;
            }
            set {
                sDataField = value;
            }
        }

        public string FieldCaption {
            get {
                return sFieldCaption;
            }
            set {
                sFieldCaption = value;
            }
        }

        public ManipulationItem this[int index] {
            get {
                return (List[index] as ManipulationItem);
            }
            set {
                List[index] = value;
            }
        }

        /// <summary>
        /// Looks up by DatabaseValue, ignoring case, and returns the first match or null. The
        /// setter replaces every matching item and leaves IsDepending as it was.
        /// </summary>
        public ManipulationItem this[string dbvalue] {
            get {
                foreach (ManipulationItem dmi in this) {
                    if (dmi.DatabaseValue.ToLower() == dbvalue.ToLower()) {
                        return dmi;
                    }
                }
                return null;
            }
            set {
                for (int i = 0; i < Count; i++) {
                    if (this[i].DatabaseValue.ToLower() == dbvalue.ToLower()) {
                        this[i] = value;
                    }
                }
            }
        }

        public bool IsDepending {
            get {
                return bDepending;
            }
        }

        public ManipulationItem Get(int index) {
            return (List[index] as ManipulationItem);
        }

        public void Add(ManipulationItem item) {
            if (item.IsDepending) {
                bDepending = true;
            }
            List.Add(item);
        }

        public ManipulationField(string datafield, string caption) {
            sDataField = datafield;
            sFieldCaption = caption;
            bDepending = false;
        }

        /// <summary>
        /// Returns the nested field of the first depending item whose field maps dependingValue to
        /// something other than the input itself. Returns null if there is none.
        /// </summary>
        public ManipulationField DependingFieldForValue(string dependingValue) {
            for (int i = 0; i < Count; i++) {
                if (this.Get(i).DependingField != null) {
                    if (this.Get(i).DependingField.DB2DisplayValue(dependingValue, string.Empty) != dependingValue) {
                        return this.Get(i).DependingField;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as DependingFieldForValue, but returns the owning item's DatabaseValue, or
        /// an empty string if none matches.
        /// </summary>
        public string ValueFromDepending(string dependingValue) {
            for (int i = 0; i < Count; i++) {
                if (this.Get(i).DependingField != null) {
                    if (this.Get(i).DependingField.DB2DisplayValue(dependingValue, string.Empty) != dependingValue) {
                        return this.Get(i).DatabaseValue;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Trims the input and lets the field's own IsDepending decide what an unmatched value
        /// returns.
        /// </summary>
        public string DB2DisplayValue(string dbval, string dependingValue) {
            return DB2DisplayValue(dbval.Trim(), dependingValue, bDepending);
        }

        /// <summary>
        /// An item matches when its DatabaseValue equals the trimmed input, when its alternate or
        /// display value equals the input as given, or when its DatabaseValue is {VALUE}, which
        /// matches anything and hides later items. Item 1 to Yes maps 1 to Yes. With no match and
        /// bFromDepending set, the first non-empty text from a depending item is returned, else an
        /// empty string. Otherwise the input comes back unchanged, so 7 stays 7.
        /// </summary>
        public string DB2DisplayValue(string dbval, string dependingValue, bool bFromDepending) {
            for (int i = 0; i < Count; i++) {
                if (this.Get(i).DatabaseValue == dbval.Trim() || this.Get(i).AlternateDatabaseValue == dbval || this.Get(i).DisplayValue == dbval || this.Get(i).DatabaseValue == "{VALUE}") {
                    return this.Get(i).GetDisplayValue(dbval, dependingValue);
                }
            }
            if (bFromDepending) {
                for (int i = 0; i < Count; i++) {
                    if (this.Get(i).DependingField != null) {
                        string sVal = this.Get(i).GetDisplayValue(dbval, dependingValue);
                        if (string.IsNullOrEmpty(sVal) == false)
                            return sVal;
                    }
                }
                return "";
            } else {
                return dbval;
            }
        }

        /// <summary>
        /// Uses the DB2DisplayValue match rule without trimming and returns the ImageText slot, or
        /// an empty string if nothing matches.
        /// </summary>
        public string DB2ImageText(string dbval) {
            for (int i = 0; i < Count; i++) {
                if (this.Get(i).DatabaseValue == dbval || this.Get(i).AlternateDatabaseValue == dbval || this.Get(i).DisplayValue == dbval || this.Get(i).DatabaseValue == "{VALUE}") {
                    return (this.Get(i).ImageText);
                }
            }
            return "";
        }

        /// <summary>
        /// Scans columns in order and returns the first whose Caption equals the DataField of a
        /// matching depending item's nested field, or -1. DataColumn.Caption defaults to ColumnName
        /// when no caption is set.
        /// </summary>
        public int GetDepGridIndex(DataColumnCollection columns, string dbval) {
            for (int j = 0; j < columns.Count; j++) {
                for (int i = 0; i < Count; i++) {
                    if (this.Get(i).DatabaseValue == dbval || this.Get(i).AlternateDatabaseValue == dbval || this.Get(i).DisplayValue == dbval || this.Get(i).DatabaseValue == "{VALUE}") {
                        if (Get(i).IsDepending) {
                            if (columns[j].Caption == Get(i).DependingField.DataField) {
                                return j;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        public string Display2DBValue(string displayval) {
            return Display2DBValue(displayval, false);
        }

        /// <summary>
        /// Joins every item's non-empty GetDBValue result with commas, prefixing each with
        /// DataField= when depending. Because matching is by substring, items 1 Active and 2
        /// Inactive turn active into 1,2. With no match, the result is empty when depending and the
        /// input otherwise.
        /// </summary>
        public string Display2DBValue(string displayval, bool depending) {
            string temp = "";
            string s;
            for (int i = 0; i < Count; i++) {
                s = this.Get(i).GetDBValue(displayval);
                if (s != "") {
                    if (temp != "") {
                        temp += ",";
                    }
                    if (depending) {
                        temp += DataField + "=" + s;
                    } else {
                        temp += s;
                    }
                }
            }
            if (temp != "") {
                return temp;
            } else {
                if (depending) {
                    return "";
                }
                return displayval;
            }
        }

        /// <summary>
        /// Builds ';'-separated display-|-database pairs. When a display value repeats, the new
        /// database value is inserted in front with -,-, so items 1 and 2 both showing Yes give
        /// Yes-|-2-,-1. Whether a value is already present is tested with IndexOf on the whole
        /// accumulated string.
        /// </summary>
        public string Prepare4DDL() {
            string ret = "";
            for (int i = 0; i < Count; i++) {
                if (this[i].DisplayValue.StartsWith("{") && this[i].DisplayValue.EndsWith("}")) {
                    // Of the brace tokens, only {DEPENDING} contributes. The nested field's pairs
                    // are embedded, and this item's database value is attached to its DefaultValue
                    // entry or added as a new pair.
                    if (this[i].DisplayValue == "{DEPENDING}") {
                        if (!string.IsNullOrEmpty(ret)) {
                            ret += ";";
                        }
                        ret += this[i].DependingField.Prepare4DDL();
                        if (ret.IndexOf(this[i].DefaultValue) != -1) {
                            if (ret.IndexOf("-|-" + this[i].DatabaseValue)  == -1) {
                                ret = ret.Replace(this[i].DefaultValue + "-|-", this[i].DefaultValue + "-|-" + this[i].DatabaseValue + "-,-");
                            }
                        } else {
                            if (!string.IsNullOrEmpty(ret)) {
                                ret += ";";
                            }
                            ret += this[i].DefaultValue + "-|-" + this[i].DatabaseValue;
                        }
                    }
                } else {
                    if (ret.IndexOf(this[i].DisplayValue) != -1 || ret.IndexOf(this[i].DisplayValue + "-|-") != -1) {
                        if (ret.IndexOf("-|-" + this[i].DatabaseValue) == -1) {
                            ret = ret.Replace(this[i].DisplayValue + "-|-", this[i].DisplayValue + "-|-" + this[i].DatabaseValue + "-,-");
                        }
                    } else {
                        if (!string.IsNullOrEmpty(ret)) {
                            ret += ";";
                        }
                        ret += this[i].DisplayValue + "-|-" + this[i].DatabaseValue;
                    }
                }
            }
            if (!string.IsNullOrEmpty(ret)) {
                // Drops empty entries and sorts whole entries, so pairs end up ordered by their
                // leading display text.
                string[] s = ret.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                ArrayList al = new ArrayList();
                foreach (var item in s) {
                    al.Add(item);
                }
                al.Sort();
                ret = "";
                for (int i = 0; i < al.Count; i++) {
                    if (!string.IsNullOrEmpty(ret)) {
                        ret += ";";
                    }
                    ret += (al[i]).ToString();
                }
            }
            return ret;
        }
    }

    public class ManipulationFields : CollectionBase {
        public ManipulationField Get(int index) {
            return (List[index] as ManipulationField);
        }

        /// <summary>
        /// Compares DataField exactly, with case. It throws instead of returning null when nothing
        /// matches.
        /// </summary>
        public ManipulationField Get(string datafield) {
            for (int i = 0; i < Count; i++) {
                if (Get(i).DataField == datafield) {
                    return Get(i);
                }
            }
            throw new Exception("No ManipulationField found for datafield '" + datafield + "'");
        }

        public void Add(ManipulationField field) {
            List.Add(field);
        }
    }
}
