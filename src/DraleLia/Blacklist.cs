/*
 * Declares a blacklist object type on the PelteLin object base, with an empty initialisation step
 * and a class-level log4net logger.
 */
using System.Reflection;
using PelteLin.NET;

namespace DraleLia
{
    public class Blacklist : PelteLin.NET.PelteLinObject
    {
        public Blacklist()
        {
            InitBlock();
        }

        private void InitBlock()
        {
        }

        public bool isARequestValueOnBlacklist(LPRequest req, string ip)
        {
            bool result = false;
            return result;
        }

        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
