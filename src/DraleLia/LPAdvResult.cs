using System.Xml.Serialization;

namespace DraleLia
{
	/// <summary>
	/// Includes the information which will be shown in the dialog's information area
	/// at first called generator dialog for satis inserted in lp webservices environment
	/// </summary>
	public class LPAdvResult : LPResult
	{
		/// <summary>
		/// Every string here starts as "" rather than null, so a field that was never filled in
		/// reads as empty.
		/// </summary>
		private string sNextValidation = "";
	
		/* If valid licenses for LPU and LPOU exists the date of next online validation will be put here */
		public string NextValidation
		{
			get {return sNextValidation;}
			set {sNextValidation = value;}
		}

		private string sEndValidation = "";
	
		/* If valid licenses for LPU and LPOU exists the date of end online validation will be put here */
		public string EndValidation
		{
			get {return sEndValidation;}
			set {sEndValidation = value;}
		}

		private string sLicData = "";

		/* If valid licenses exists the licData will be 
		 * returned here. As string to ease the implementation 
		 */
		public string licData
		{
			get {return sLicData;}
			set {sLicData = value;}
		}

		private string sAdditional = "";

		/*
		 * Additional information sent to the client
		 *
		 */
		public string Additional
		{
			get {return sAdditional;}
			set {sAdditional = value;}
		}

		/// <summary>
		/// This is an upcast, not a copy. The caller gets this same object, derived fields
		/// included.
		/// </summary>
		public LPResult ToLPResult()
		{
			return (LPResult)this;
		}
	}
}
