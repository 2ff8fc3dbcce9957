/*
 * Typed list of lpConnProduct entries built on CollectionBase, which supplies Count and removal;
 * this class adds typed indexing and Add.
 */
using System.Collections;
using System.Data.SqlClient;
using System.Data.Odbc;
using log4net;


namespace DraleLia
{
    public class lpConnConfig : CollectionBase
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------


        public lpConnProduct this[int index]
        {
            // The as cast yields null for any stored item that is not an lpConnProduct.
            get { return List[index] as lpConnProduct; }
            set { List[index] = value; }
        }


        public void Add( lpConnProduct obj )
        {
            List.Add( obj );
        }
    }
}
