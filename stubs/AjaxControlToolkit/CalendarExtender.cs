// Stand-in for AjaxControlToolkit.CalendarExtender: holds the date format the pages set for the text box
// named by TargetControlID (where the user types the date in that format); it renders nothing itself.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class CalendarExtender : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        public string Format
        {
            get { return (string)ViewState["Format"] ?? "d"; }
            set { ViewState["Format"] = value; }
        }
    }
}
