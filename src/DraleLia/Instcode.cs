using System.Collections;
using PelteLin.NET;


namespace DraleLia
{
	/// <summary>
	/// derived from lpinstcodes - don't need everything here!!!
	/// </summary>
	public class Instcode : PelteLinObject
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
		public Instcode()
		{
			InitBlock();
		}

		private void InitBlock()
		{
		}


		/// <summary>
		/// indicate wether instcode code is one of a collection of codetypes
		/// </summary>
		/// <param name="alCheckInstCodeTypes">arraylist of ints to check</param>
		/// <returns>true if yes!</returns>
		public bool isCodeInArrayList (ArrayList alCheckInstCodeTypes)
		{
			// An empty list gives false; each element must be a boxed int or the cast throws.
			bool blRes = false;
			for (int i=0; i<alCheckInstCodeTypes.Count; i++)
			{
				// Code is read again for each element; the loop stops at the first match.
				if (getFieldByName("Code").AsInteger == (int) alCheckInstCodeTypes[i])
				{
					blRes = true;
					break;
				}
			}
			return blRes;
		}

		public bool isLocal()
		{
			return LPUtils.isInstcodeTypeLocal(getFieldByName("Code").AsInteger);
		}
		/// <summary>
		/// make all fields equal to another instcode object without checking
		/// </summary>
		/// <param name="icSrc">source instcode</param>
		public void assign(PelteLinObject icSrc)
		{
			// All eight fields are copied from any PelteLinObject carrying these names, the
			// idInstcode key and the Created and Modified stamps included.
			getFieldByName("idInstcode").AsInteger = icSrc.getFieldByName("idInstcode").AsInteger;
			getFieldByName("idxWASRequest").AsInteger = icSrc.getFieldByName("idxWASRequest").AsInteger;
			getFieldByName("Code").AsInteger= icSrc.getFieldByName("Code").AsInteger;
			getFieldByName("Instcode").AsString = icSrc.getFieldByName("Instcode").AsString;
			getFieldByName("Created").AsDate = icSrc.getFieldByName("Created").AsDate;
			getFieldByName("CreatedBy").AsString = icSrc.getFieldByName("CreatedBy").AsString;
			getFieldByName("Modified").AsDate = icSrc.getFieldByName("Modified").AsDate;
			getFieldByName("ModifiedBy").AsString = icSrc.getFieldByName("ModifiedBy").AsString;
		}
	}
}
