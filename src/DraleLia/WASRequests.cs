/*
 * Defines two collections on the PelteLinObjects base. WASRequests maps tblWASRequest and
 * ToAcknowledges maps tblToAcknowledge; each registers its columns through FieldDefs in its
 * constructor. WASRequests loads detail data for each member, moves active history rows of its
 * requests from Active 1 to 2 while recording the first such history in a ToAcknowledge, and
 * filters itself in place against a given request. ToAcknowledges runs a rollback on every member
 * and reports the first non-zero result.
 */
using System.Collections;
using System.Reflection;

using PelteLin.NET;
using log4net;

namespace DraleLia
{
    public class WASRequests : PelteLinObjects
    {
        /// <summary>
        /// A throwaway WASRequest supplies the element type to the base. Each new collection then
        /// registers the full column list for tblWASRequest, with the numeric arguments passed to
        /// FieldDefs unchanged.
        /// </summary>
        public WASRequests()
            : base(((WASRequest)new WASRequest()).GetType())
        {
            this.InitBlock();

            if (log.IsDebugEnabled)
            {
                log.Debug("Activations is instantiated");
            }

            this.FieldDefs.Tablename = "tblWASRequest";
          	this.FieldDefs.@add("idWASRequest", 3, 4, false);
            this.FieldDefs.@add("Projectname", 200, 1, true, 50);
          	this.FieldDefs.@add("LicenceID", 200, 1, true, 255);
           	this.FieldDefs.@add("eMail", 200, 1, true, 255);
           	this.FieldDefs.@add("TheKey", 200, 1, true, 255);
          	this.FieldDefs.@add("FileVersion", 3, 1, true);
          	this.FieldDefs.@add("FileDate", 135, 1, true);
            this.FieldDefs.@add("LPVersion", 200, 1, true, 50);
           	this.FieldDefs.@add("Customername", 200, 1, true, 255);
           	this.FieldDefs.@add("OEMname", 200, 1, true, 255);
          	this.FieldDefs.@add("RunNo", 3, 1, true);
          	this.FieldDefs.@add("ModuleID", 200, 1, true, 50);
          	this.FieldDefs.@add("IPAddress", 200, 1, true, 50);
          	this.FieldDefs.@add("RequestTime", 135, 1, true);
          	this.FieldDefs.@add("Ticket", 200, 1, true, 255);
          	this.FieldDefs.@add("Requesttype", 3, 1, true);
          	this.FieldDefs.@add("Result", 3, 1, true);
          	this.FieldDefs.@add("Hostname", 200, 1, true, 255);
          	this.FieldDefs.@add("Domain", 200, 1, true, 255);
          	this.FieldDefs.@add("Username", 200, 1, true, 255);
          	this.FieldDefs.@add("OS", 200, 1, true, 255);
          	this.FieldDefs.@add("LVSName", 200, 1, true, 255);
          	this.FieldDefs.@add("Code", 200, 1, true, 255);
          	this.FieldDefs.@add("Downloadmode", 3, 1, true);
          	this.FieldDefs.@add("Reseller", 200, 1, true, 255);
          	this.FieldDefs.@add("AppVersion", 200, 1, true, 255);
          	this.FieldDefs.@add("Additional", 200, 1, true);
			this.FieldDefs.@add("CallerType", 200, 1, true, 50);
            this.FieldDefs.@add("IsReactivation", 11, 1, true);
            this.FieldDefs.@add("SystemID", 200, 1, true, 100);
            this.FieldDefs.@add("UsedInstcodeType", 3, 1, true);
            this.FieldDefs.@add("Downloaded", 11, 1, true);
            this.FieldDefs.@add("Uploaded", 11, 1, true);
            this.FieldDefs.@add("Created", 135, 1, true);
            this.FieldDefs.@add("CreatedBy", 200, 1, true, 40);
            this.FieldDefs.@add("Modified", 135, 1, true);
            this.FieldDefs.@add("ModifiedBy", 200, 1, true, 40);
            this.FieldDefs.@add("idxHistory", 3, 32, false);
        }

        private void InitBlock()
        {
        }

        /// <summary>
        /// Stops at the first element whose readAllData fails, logs once and returns false. An
        /// empty collection returns true.
        /// </summary>
        public bool readAllData(SJDBProperty dbp)
        {
            bool swr;

            swr = true;
            for (int i = 0; i < Count; i++)
            {
                swr = swr && ((WASRequest)this[i]).readAllData(dbp);
                if (!swr)
                {
                    log.Error("WASRequests.readAllData failed.");
                    swr = false;
                    break;
                }
            }
            return swr;
        }

        /// <summary>
        /// For each request, loads the tblHistory rows linked by its idWASRequest and changes every
        /// row with Active 1 to 2. Returns 0, or 3008 once any store has failed.
        /// </summary>
        public int deactivateHistories(SJDBProperty dbp, ToAcknowledge ack)
        {
            int iretval = 0;
            
            // ack's idxHistory starts at 0, so a value of 0 afterwards means no active history row
            // was found.
            ack.getFieldByName("idxHistory").AsInteger = 0;
            for (int i = 0; i < Count; i++)
            {
                Histories hists = new Histories();
                // A request whose histories cannot be read is skipped without changing the return
                // value.
                if (hists.readCollFromDB(dbp, "select * from tblHistory where idxWASRequest = " + ((WASRequest)this[i]).getFieldByName("idWASRequest").AsInteger))
                {
                    foreach (History obj in hists)
                    {
                        if (obj.getFieldByName("Active").AsInteger == 1)
                        {
                            if (ack.getFieldByName("idxHistory").AsInteger == 0)
                            {
                                // Only the first active row met across all requests is recorded,
                                // and it is recorded before its store is attempted.
                                ack.getFieldByName("idxHistory").AsInteger = obj.getFieldByName("idHistory").AsInteger;
                            }
                            obj.getFieldByName("Active").AsInteger = 2;
                            // The whole history collection is stored after each single change. On
                            // failure the break leaves only this request's loop; later requests
                            // are still processed and 3008 is kept.
                            if (!hists.storeCollInDB(dbp))
                            {
                                iretval = 3008;
                                break;
                            }
                        }
                    }
                }
            }
            return iretval;
        }

        /// <summary>
        /// Keeps non-matching elements when notContained is false and only matching ones when it is
        /// true, by removing each element whose match result differs from notContained. Returns
        /// true in every case.
        /// </summary>
        public bool filterForThisWASRequest(WASRequest act, ArrayList alCheckInstCodeTypes, int iMinIdenticalInstcodes, bool notContained, bool ignoreLocalInstCodes)
        {
            bool swr;

            swr = true;
            // Walking from the end keeps the indices of elements not yet visited valid while
            // RemoveAt shifts the later ones down.
            for (int i = Count - 1; i >= 0; i--)
            {
                bool found;
                found = ((WASRequest)this[i]).matches(act, alCheckInstCodeTypes, iMinIdenticalInstcodes, ignoreLocalInstCodes);
                if (found != notContained)
                {
                    RemoveAt(i);
                }
            }
            return (swr);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }

    public class ToAcknowledges : PelteLinObjects
    {
        public ToAcknowledges()
            : base(((ToAcknowledge)new ToAcknowledge()).GetType())
        {
            this.InitBlock();

            if (log.IsDebugEnabled)
            {
                log.Debug("ToAcknowledges is instantiated");
            }

            this.FieldDefs.Tablename = "tblToAcknowledge";
          	this.FieldDefs.@add("idToAcknowledge", 3, 4, false);
           	this.FieldDefs.@add("idxWASRequest", 3, 1, false);
           	this.FieldDefs.@add("idxWASActivation", 3, 1, false);
           	this.FieldDefs.@add("idxHistory", 3, 1, false);
          	this.FieldDefs.@add("AckType", 3, 1, false);
            this.FieldDefs.@add("Ticket", 200, 1, true, 255);
            this.FieldDefs.@add("Created", 135, 1, true);
            this.FieldDefs.@add("CreatedBy", 200, 1, true, 40);
            this.FieldDefs.@add("Modified", 135, 1, true);
            this.FieldDefs.@add("ModifiedBy", 200, 1, true, 40);
        }

        private void InitBlock()
        {
        }

        /// <summary>
        /// Rolls back every element, even after a failure, and returns the first non-zero code. For
        /// example, results 0, 5, 7 give 5; all zeros or an empty collection give 0.
        /// </summary>
        public int doAllRollbacks(SJDBProperty dbp)
        {
            int iretval = 0;
            int itemp;

            foreach (ToAcknowledge toack in this)
            {
                itemp = toack.doRollback(dbp);
                if (iretval == 0)
                {
                    iretval = itemp;
                }
            }
            return (iretval);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
