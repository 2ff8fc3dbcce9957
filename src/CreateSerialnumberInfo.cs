using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Sammelklasse für die Steuerelemente des Business-Objektes CREATE_SERIALNUMBER
/// </summary>
public class CreateSerialnumberInfo
{
	#region Fields
	/// <summary>
	/// The class never creates these lists; callers assign the page's dropdowns, and the properties
	/// return whatever was last set, possibly null.
	/// </summary>
	private DropDownList ddlProjects;
	private DropDownList ddlModules;
	#endregion

	#region Properties
	/// <summary>
	/// Liefert oder setzt den Wert für das Steuerelement 'Projects'
	/// </summary>
	public DropDownList Projects
	{
		get { return this.ddlProjects; }
		set { this.ddlProjects = value; }
	}
	/// <summary>
	/// Liefert oder setzt den Wert für das Steuerelement 'Modules'
	/// </summary>
	public DropDownList Modules
	{
		get { return this.ddlModules; }
		set { this.ddlModules = value; }
	}

	#endregion
}
