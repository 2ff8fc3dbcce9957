using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using log4net;
using PelteLin.NET;
using BrimeVik;
using MKLanguageCollection;
using AjaxControlToolkit;
using MelriRa;
using System.ServiceModel;
using Microsoft.VisualBasic;

/// <summary>
/// used to send some key specific information to the client so that an additional key could depend on 
/// the attributes of a basic key
/// </summary>
public class CreateAdditionalKeyInfo
{
    /// <summary>
    /// The three lists stay null until a caller assigns them through these properties; this class
    /// never creates, fills or checks them.
    /// </summary>
    public CreateAdditionalKeyInfo()
    {
    }

    private DropDownList ddlProjects;

    public DropDownList Projects
    {
        get { return ddlProjects; }
        set { ddlProjects = value; }
    }

    private DropDownList ddlModules;

    public DropDownList Modules
    {
        get { return ddlModules; }
        set { ddlModules = value; }
    }

    private DropDownList ddlInstCodeTypes;

    public DropDownList InstCodeTypes
    {
        get { return ddlInstCodeTypes; }
        set { ddlInstCodeTypes = value; }
    }
}
