/*
 * Declares the ShopArticle record with a per-type logger and the constants
 * SINGLEUSERLICENSE_ONEKEY (1) and SINGLEUSERLICENSE_MULTIPLEKEYS (2).
 */
using BrimeVik;
using PelteLin.NET;
using log4net;
using System.Reflection;

namespace MelriRa
{
    public class ShopArticle : PelteLinObject
    {
        private static ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        public const int SINGLEUSERLICENSE_ONEKEY = 1;
        public const int SINGLEUSERLICENSE_MULTIPLEKEYS = 2;

        public ShopArticle()
        {
        }
    }
}
