using System.Xml.Serialization;

namespace MelriRa {
  public class SearchInformation {

    /// <summary>
    /// Each field starts as an empty string, so a criterion left unset reads as "" rather than
    /// null, but the setters do not block an explicit null.
    /// </summary>
    private string sProjectname = "";
    /// <summary>
    /// Project name To filter the projects
    /// </summary>
    public string Projectname { get { return sProjectname; } set { sProjectname = value; } }

    private string sCustomername = "";
    /// <summary>
    /// Customername To filter the projects
    /// </summary>
    public string Customername { get { return sCustomername; } set { sCustomername = value; } }

    private string sKey = "";
    /// <summary>
    /// Key Number To filter the projects
    /// </summary>
    public string Key { get { return sKey; } set { sKey = value; } }

    /// <summary>
    /// The date bounds are kept as plain text and are never parsed or checked for order here.
    /// </summary>
    private string sDateFrom = "";
    /// <summary>
    /// Date From To filter the projects
    /// </summary>
    public string DateFrom { get { return sDateFrom; } set { sDateFrom = value; } }

    private string sDateTo = "";
    /// <summary>
    /// Date To To filter the projects
    /// </summary>
    public string DateTo { get { return sDateTo; } set { sDateTo = value; } }

    private string sSearchField = "";
    /// <summary>
    /// Search Field To filter the projects
    /// </summary>
    public string SearchField { get { return sSearchField; } set { sSearchField = value; } }

    private string sSearchCondition = "";
    /// <summary>
    /// Search Condition To filter the projects
    /// </summary>
    public string SearchCondition { get { return sSearchCondition; } set { sSearchCondition = value; } }

    private string sSearchValue = "";
    /// <summary>
    /// Search Value To filter the projects
    /// </summary>
    public string SearchValue { get { return sSearchValue; } set { sSearchValue = value; } }

    /// <summary>
    /// XmlSerializer can only create this type through a public parameterless constructor, so
    /// removing this one or adding another without keeping it would stop the type from
    /// deserializing.
    /// </summary>
    public SearchInformation() {

    }

  }
}
