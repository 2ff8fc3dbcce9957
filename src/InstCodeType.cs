using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using log4net;

/// <summary>
/// this class holds data for one entry in the dropdownlist selecting
/// the kind of installation code
/// </summary>
public class InstCodeType
{
	/// <summary>
	/// Neither argument is checked, so null or empty values are stored as given; both can be
	/// replaced later through the setters.
	/// </summary>
	public InstCodeType(string ic, string desc)
	{
        this.sId = ic;
        this.sDescription = desc;
    }

    private string sId;
    public string Id
    {
        get
        {
            return sId;
        }
        set
        {
            sId = value;
        }
    }

    private string sDescription;
    public string Description
    {
        get
        {
            return sDescription;
        }
        set
        {
            sDescription = value;
        }
    }
}
