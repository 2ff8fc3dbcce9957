/*
 * Configures a PelteLinObjects base for table tblAnswer: the base constructor gets the Answer
 * type, then the constructor sets the table name and registers ten columns, from idAnswer to
 * ModifiedBy, in the order shown.
 */
using PelteLin.NET;

using log4net;

namespace DraleLia
{
	/// <summary>
	/// Represents a class containing all properties of tblAnswer
	/// </summary>
	public class Answers : PelteLinObjects
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public Answers():base((new Answer()).GetType())
		{
			InitBlock();
			
			if (log.IsDebugEnabled) { log.Debug("Answers is instantiated"); }
			
			this.FieldDefs.Tablename = "tblAnswer";
			this.FieldDefs.add("idAnswer",3,4,false);
			this.FieldDefs.add("idxWASRequest",3,1,false);
			// Only the string columns Sentkey, CreatedBy and ModifiedBy pass a fifth argument, 255
			// or 40.
			this.FieldDefs.add("Sentkey",200,1,true,255);
			this.FieldDefs.add("Keytype",3,1,true);
			this.FieldDefs.add("IsAcknowledged",11,1,true);
			this.FieldDefs.add("SetInstcodeType",3,1,true);
			this.FieldDefs.add("Created",135,1,true);
			this.FieldDefs.add("CreatedBy",200,1,true,40);
			this.FieldDefs.add("Modified",135,1,true);
			this.FieldDefs.add("ModifiedBy",200,1,true,40);
		}

		private void InitBlock()
		{

		}
	}
}
