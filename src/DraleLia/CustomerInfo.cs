/*
 * Looks up one customer or reseller record by company name or reference id, opening the connection
 * only when the caller has not already done so. When several records match, a second query ranks
 * the candidates by how many activation links each one has, and the best-ranked record is
 * returned. Errors are logged and give null.
 */
using System;
using System.Linq;
using PelteLin.NET;
using MKLanguageCollection;


namespace DraleLia
{
    public class CustomerInfo : PelteLinObject
    {
        #region Members
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Address type values stored in tblCustomerInfo.AddressType. ReadByName treats a null
        /// column as 1, the customer type.
        /// </summary>
        public const int ADDRESSTYPE_CUSTOMER = 1;
        public const int ADDRESSTYPE_RESELLER = 2;
        #endregion

        #region Properties
        public MelriRa.CustomerInfoReferenceIds CustomerInfoReferenceIds { get; set; }
        #endregion



        #region CTOR / DTOR
        public CustomerInfo()
        {
            InitBlock();

            CustomerInfoReferenceIds = new MelriRa.CustomerInfoReferenceIds();
        }

        void InitBlock()
        {
        }
        #endregion

        /// <summary>
        /// Returns the matching record, or null when nothing matches, the query fails or an
        /// exception is logged. The name is compared with LIKE and no wildcards are added, so it
        /// matches as written unless it carries its own % or _ characters.
        /// </summary>
        public static CustomerInfo ReadByName(SJDBProperty dbp, string name, int addressType)
        {
            bool SJDBNotOpen = false;
            try
            {
                log.Debug("CustomerInfo.ReadByName called for: " + name);
                // Doubles single quotes so the name stays inside the N'...' literal. A null name
                // becomes an empty pattern.
                string sqlName = (name ?? string.Empty).Replace("'", "''");
                string sSQL = "select CI.* from tblCustomerInfo CI left join tblCustomerInfoReferenceId CIR on CIR.idxCustomerInfo = CI.idCustomerInfo where isnull(CI.AddressType, 1) = " + addressType + " and (CI.CompanyName like N'" + sqlName + "' or CIR.ReferenceId like N'" + sqlName + "')";

                // Only a connection opened here is closed in the finally block. A connection the
                // caller already opened is left open.
                if (!dbp.Open)
                {
                    dbp.open("", "");
                    SJDBNotOpen = true;
                }
                CustomerInfos myCIs = new CustomerInfos();
                if (myCIs.readCollFromDB(dbp, sSQL) == true)
                {
                    // read the exact result
                    if (myCIs.Count > 0)
                    {
                        if (myCIs.Count == 1)
                        {
                            return myCIs[0] as CustomerInfo;
                        }
                        else
                        {
                            // search for the matching entry with the most links to cost usage information otherwise take the first one
                            string sIDs = string.Empty;
                            // Builds a comma list of candidate ids for the IN clause below:
                            // records 5 and 9 give "5, 9". The left join can return one record
                            // once for each matching reference id, so the list may repeat an id.
                            foreach (CustomerInfo ci in myCIs)
                            {
                                sIDs += (string.IsNullOrEmpty(sIDs) ? string.Empty : ", ") + ci.getFieldByName("idCustomerInfo").AsString;
                            }
                            sSQL = "select CI.idCustomerInfo, count(CIW.idxCustomerInfo) as NumberOfLinks from tblCustomerInfo CI inner join tblCustomerInfoWASActivation CIW on CIW.idxCustomerInfo = CI.idCustomerInfo where CI.idCustomerInfo in (" + sIDs + ") group by CI.idCustomerInfo order by NumberOfLinks desc";

                            log.Debug("There are " + myCIs.Count + " hits. Search the one with the most links with query: " + sSQL);
                            try
                            {
                                int iIDCustomerInfo = dbp.getInt(sSQL, "idCustomerInfo");

                                // If no candidate carries the id read from the ranking query, the
                                // loop ends and the method falls through to return null.
                                foreach (CustomerInfo ci in myCIs)
                                {
                                    if (ci.getFieldByName("idCustomerInfo").AsInteger == iIDCustomerInfo)
                                    {
                                        return ci;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failing ranking query falls back to the first hit.
                                return myCIs[0] as CustomerInfo;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Unable to read customer information with query: " + sSQL);
                }
            }
            catch (Exception ex)
            {
                log.Error("CustomerInfo.ReadByName caused an exception:", ex);
            }
            finally
            {
                if (SJDBNotOpen) dbp.close();
            }
            return null;
        }
    }
}
