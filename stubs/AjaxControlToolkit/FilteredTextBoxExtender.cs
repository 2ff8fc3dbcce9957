// Stand-in for AjaxControlToolkit.FilteredTextBoxExtender: lets the text box named by TargetControlID take
// only the characters FilterType (and ValidChars for Custom) allow, by a keypress check in the browser.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [Flags]
    public enum FilterTypes
    {
        Custom = 1,
        Numbers = 2,
        UppercaseLetters = 4,
        LowercaseLetters = 8
    }

    public class FilteredTextBoxExtender : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        public FilterTypes FilterType
        {
            get { return (FilterTypes)(ViewState["FilterType"] ?? FilterTypes.Custom); }
            set { ViewState["FilterType"] = value; }
        }

        public string ValidChars
        {
            get { return (string)ViewState["ValidChars"] ?? ""; }
            set { ViewState["ValidChars"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WebControl target = NamingContainer.FindControl(TargetControlID) as WebControl;
            if (target == null)
                return;
            string chars = "";
            if ((FilterType & FilterTypes.Numbers) != 0) chars += "0123456789";
            if ((FilterType & FilterTypes.UppercaseLetters) != 0) chars += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if ((FilterType & FilterTypes.LowercaseLetters) != 0) chars += "abcdefghijklmnopqrstuvwxyz";
            if ((FilterType & FilterTypes.Custom) != 0) chars += ValidChars;
            // Only keystrokes are checked here, so pasted text keeps any character; the toolkit's
            // filter also removes disallowed characters when the text changes.
            target.Attributes["onkeypress"] = "var c=event.charCode||event.keyCode;return c<32||"
                + HttpUtility.JavaScriptStringEncode(chars, true) + ".indexOf(String.fromCharCode(c))>=0;";
        }
    }
}
