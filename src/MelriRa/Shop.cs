/*
 * Declares the Shop record, which has its own per-type logger, and the Shops collection, which
 * binds Shop items to table tblShop with the fields idShop, Name, Description and Active.
 */
using System.Web;
using BrimeVik;
using PelteLin.NET;
using log4net;
using System.Reflection;

namespace MelriRa
{
	public class Shop : PelteLinObject
	{
        private static ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        public Shop()
        {
        }
	}

    public class Shops : PelteLinObjects
    {
        public Shops()
            : base( new Shop().GetType() )
        {
            FieldDefs.Tablename = "tblShop";
            FieldDefs.add("idShop",SWFieldDef.FT_INT,4,false);
            FieldDefs.add("Name",SWFieldDef.FT_STRING,1,false,50);
            FieldDefs.add("Description",SWFieldDef.FT_STRING,1,false,255);
            FieldDefs.add("Active",SWFieldDef.FT_BOOL,1,true);
        }
    }
}
