using System.Xml.Serialization;
  
namespace DraleLia
{
	/// <summary>
	/// Includes the information which will be shown in the dialog's information area
	/// at first called generator dialog for satis inserted in lp webservices environment
	/// </summary>
	public class LPAdvResultInitLic : LPAdvResult
	{
		/// <summary>
		/// Unlike the inherited strings, this field starts as null.
		/// </summary>
		private string sLicfileAsXMLstring;
	
		public string LicfileAsXMLstring
		{
			get {return sLicfileAsXMLstring;}
			set {sLicfileAsXMLstring = value;}
		}

		/// <summary>
		/// This is an upcast, so the same instance is returned.
		/// </summary>
		public LPAdvResult ToLPAdvResult()
		{
			return (LPAdvResult)this;
		}
	}
}
