/*
 * Keeps the link table between a customer record and activations in step with that customer's
 * reference ids. For a given address mode, each reference id is matched in up to three places:
 * activations by reseller without a matching request reseller (mode "2" only), request customer or
 * reseller names, and licence values with a given token. When the collection is stored,
 * HandleMappings first inserts or deletes links according to each item's state. ReadDetails then
 * recounts the matches into NumberOfReferences, and only after that does the base store write the
 * rows.
 */
using System;
using System.Reflection;
using AjaxPro;
using PelteLin.NET;

namespace MelriRa
{
  public class CustomerInfoReferenceId : PelteLin.NET.PelteLinObject
  {
    /// <summary>
    /// Runs the delete or insert statements for one reference id inside a transaction it starts and
    /// commits itself; any failure throws into the catch, which rolls back and returns false. An
    /// empty reference id does nothing and returns true.
    /// </summary>
    private bool ChangeMapping(SJDBProperty dbp, string mode, bool delete, string referenceId)
    {
      try
      {
        if (!string.IsNullOrEmpty(referenceId))
        {
          // Single quotes are doubled because the id is pasted into N'...' literals below.
          referenceId = referenceId.Replace("'", "''");
          string comm = string.Empty;
          dbp.startTransaction();

          if (delete)
          {
            // Mode "2" adds a first source: activations whose Reseller equals the id and that have
            // either no history request or a request with a different reseller.
            if (mode == "2")
            {
              comm = "delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + getFieldByName("idxCustomerInfo").AsString + " " +
                "and idxWASActivation in ( " +
                "select A.idWASActivation from tblWASActivation A " +
                "left join tblHistory H on H.idxWASActivation = A.idWASActivation " +
                "left join tblWASRequest R on R.idWASRequest = H.idxWASRequest " +
                "where (R.idWASRequest is null or R.Reseller <> A.Reseller) " +
                "and A.Reseller = N'" + referenceId + "'" +
                ")";
              log.Debug("Delete wasactivation mappings with: " + comm);
              if (!dbp.execQuery(comm))
                throw new Exception("Delete wasactivation mappings failed!");
            }
            // Removes links found through requests, matching the Customername column in mode "1"
            // and the Reseller column otherwise.
            comm = "delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + getFieldByName("idxCustomerInfo").AsString + " " +
              "and idxWASActivation in ( " +
              "select A.idWASActivation from tblWASRequest R " +
              "inner join tblHistory H on H.idxWASRequest = R.idWASRequest " +
              "inner join tblWASActivation A on H.idxWASActivation = A.idWASActivation " +
              "where R." + (mode == "1" ? "Customername" : "Reseller") + " = N'" + referenceId + "'" +
              ")";
            log.Debug("Delete wasrequests mappings with: " + comm);
            if (!dbp.execQuery(comm))
              throw new Exception("Delete wasrequests mappings failed!");

            // Removes links found through licence values whose current or changed value equals the
            // id, with token 4 in mode "1" and 38 otherwise, reached via part, group and value set
            // to the activation link.
            comm = "delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + getFieldByName("idxCustomerInfo").AsString + " " +
              "and idxWASActivation in ( " +
              "select A.idxWASActivation from tblLicValue V " +
              "inner join tblLicValuePart P on P.idLicValuePart = V.idxLicValuePart " +
              "inner join tblLicValueGroup G on P.idxLicValueGroup = G.idLicValueGroup " +
              "inner join tblLicValueSet S on S.idLicValueSet = G.idxLicValueSet " +
              "inner join tblLVSActivation A on A.idxLicValueSet = S.idLicValueSet " +
              "where V.LVToken = " + (mode == "1" ? "4" : "38") + " " +
              "and (V.LVValue = N'" + referenceId + "' or V.LVChangeValue = N'" + referenceId + "')" +
              ")";
            log.Debug("Delete license files mappings with: " + comm);
            if (!dbp.execQuery(comm))
              throw new Exception("Delete license files mappings failed!");
          }
          else
          {
            // The insert branch uses the same three sources and conditions as the delete branch
            // above.
            if (mode == "2")
            {
              comm = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) " +
                "select " + getFieldByName("idxCustomerInfo").AsString + ", A.idWASActivation from tblWASActivation A " +
                "left join tblHistory H on H.idxWASActivation = A.idWASActivation " +
                "left join tblWASRequest R on R.idWASRequest = H.idxWASRequest " +
                "where (R.idWASRequest is null or R.Reseller <> A.Reseller) " +
                "and A.Reseller = N'" + referenceId + "'";
              log.Debug("Create wasactivation mappings with: " + comm);
              if (!dbp.execQuery(comm))
                throw new Exception("Create wasactivation mappings failed!");
            }
            comm = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) " +
              "select " + getFieldByName("idxCustomerInfo").AsString + ", A.idWASActivation from tblWASRequest R " +
              "inner join tblHistory H on H.idxWASRequest = R.idWASRequest " +
              "inner join tblWASActivation A on H.idxWASActivation = A.idWASActivation " +
              "where R." + (mode == "1" ? "Customername" : "Reseller") + " = N'" + referenceId + "'";
            log.Debug("Create wasrequests mappings with: " + comm);
            if (!dbp.execQuery(comm))
              throw new Exception("Create wasrequests mappings failed!");

            comm = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) " +
              "select " + getFieldByName("idxCustomerInfo").AsString + ", A.idxWASActivation from tblLicValue V " +
              "inner join tblLicValuePart P on P.idLicValuePart = V.idxLicValuePart " +
              "inner join tblLicValueGroup G on P.idxLicValueGroup = G.idLicValueGroup " +
              "inner join tblLicValueSet S on S.idLicValueSet = G.idxLicValueSet " +
              "inner join tblLVSActivation A on A.idxLicValueSet = S.idLicValueSet " +
              "where V.LVToken = " + (mode == "1" ? "4" : "38") + " " +
              "and (V.LVValue = N'" + referenceId + "' or V.LVChangeValue = N'" + referenceId + "')";
            log.Debug("Create license files mappings with: " + comm);
            if (!dbp.execQuery(comm))
              throw new Exception("Create license files mappings failed!");
          }
          dbp.commit();
        }
        return true;
      }
      catch (Exception ex)
      {
        dbp.rollback();
        log.Error("CustomerInfoReferenceIds.ChangeMapping caused an exception:", ex);
        return false;
      }
    }

    public bool CreateMappings(SJDBProperty dbp, string mode)
    {
      return ChangeMapping(dbp, mode, false, getFieldByName("ReferenceId").AsString);
    }

    public bool DeleteMappings(SJDBProperty dbp, string mode, bool useOrgVal)
    {
      // useOrgVal selects the ReferenceId value as originally loaded, so links made under the old
      // id can be removed after the field has been edited.
      return ChangeMapping(dbp, mode, true, useOrgVal ? getFieldByName("ReferenceId").getOrgString() : getFieldByName("ReferenceId").AsString);
    }

    private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }

  public class CustomerInfoReferenceIds : PelteLinObjects
  {
    /// <summary>
    /// Binds the collection to the CustomerInfoReferenceId item type and declares the table's
    /// fields, including NumberOfReferences, which ReadDetails fills.
    /// </summary>
    public CustomerInfoReferenceIds()
      : base(new CustomerInfoReferenceId().GetType())
    {
      FieldDefs.Tablename = "tblCustomerInfoReferenceId";
      FieldDefs.add("idCustomerInfoReferenceId", 3, 4, false);
      FieldDefs.add("idxCustomerInfo", 200, 2, false);
      FieldDefs.add("ReferenceId", 200, 1, false, 255);
      FieldDefs.add("Created", 133, 1, true);
      FieldDefs.add("CreatedBy", 200, 1, true, 40);
      FieldDefs.add("Modified", 133, 1, true);
      FieldDefs.add("ModifiedBy", 200, 1, true, 40);
      FieldDefs.add("NumberOfReferences", 3, 8, false);
    }

    /// <summary>
    /// Typed indexer; the getter yields null when the stored item is not a CustomerInfoReferenceId.
    /// </summary>
    public CustomerInfoReferenceId this[int index]
    {
      get { return base[index] as CustomerInfoReferenceId; }
      set { base[index] = value; }
    }

    private static string escapeSql(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// For each item, sums three counts. In mode "2" it counts activations with that reseller and
    /// no matching request reseller. It then counts requests whose Customername (mode "1") or
    /// Reseller matches, and licence values with token 4 or 38 whose value or changed value
    /// matches. For example, 1 + 2 + 3 gives 6, and any exception returns false.
    /// </summary>
    public bool ReadDetails(SJDBProperty dbp, string mode)
    {
      try
      {
        foreach (CustomerInfoReferenceId crefid in this)
        {
          int erg = 0;
          if (mode == "2")
          {
            erg += dbp.getInt("select count(*) as anz from tblWASActivation A " +
              "left join tblHistory H on H.idxWASActivation = A.idWASActivation " +
              "left join tblWASRequest R on R.idWASRequest = H.idxWASRequest " +
              "where (R.idWASRequest is null or R.Reseller <> A.Reseller) " +
              "and A.Reseller = N'" + escapeSql(crefid.getFieldByName("ReferenceId").AsString) + "'", "anz");
          }
          erg += dbp.getInt("select count(*) as anz from tblWASRequest R " +
            "where R." + (mode == "1" ? "Customername" : "Reseller") + " = N'" + escapeSql(crefid.getFieldByName("ReferenceId").AsString) + "'", "anz");
          erg += dbp.getInt("select count(*) as anz from tblLicValue " +
            "where LVToken = " + (mode == "1" ? "4" : "38") + " " +
            "and (LVValue = N'" + escapeSql(crefid.getFieldByName("ReferenceId").AsString) + "' or LVChangeValue = N'" + escapeSql(crefid.getFieldByName("ReferenceId").AsString) + "')", "anz");
          crefid.getFieldByName("NumberOfReferences").AsInteger = erg;
        }
        return true;
      }
      catch (Exception ex)
      {
        log.Error("CustomerInfoReferenceIds.ReadDetails caused an exception:", ex);
        return false;
      }
    }

    /// <summary>
    /// Before the base store writes rows, the AddressType of the first item's customer (1 when
    /// null) becomes the mode, and a mapping failure throws, which aborts the store. An empty
    /// collection skips both steps.
    /// </summary>
    public override bool storeCollInDB(SJDBProperty dbp)
    {
      string mode = string.Empty;
      if (Count > 0)
      {
        mode = dbp.getStr("select isnull(AddressType, 1) as AddressType from tblCustomerInfo " +
          "where idCustomerInfo = " + ((CustomerInfoReferenceId)this[0]).getFieldByName("idxCustomerInfo").AsString, "AddressType");
        if (!HandleMappings(dbp, mode))
          throw new Exception("Error while handling reference mappings!");
      }
      return base.storeCollInDB(dbp);
    }

    /// <summary>
    /// Per-item mapping failures are only logged and do not stop the loop; false comes only from an
    /// exception here or from ReadDetails.
    /// </summary>
    private bool HandleMappings(SJDBProperty dbp, string mode)
    {
      try
      {
        foreach (CustomerInfoReferenceId crefid in this)
        {
          // New items get links for their id, and items marked for deletion lose the links for
          // their current id.
          if (crefid.State == C_OS_INSERT)
          {
            if (crefid.CreateMappings(dbp, mode))
              log.Debug("Mappings created for " + crefid.getFieldByName("ReferenceId").AsString);
            else
              log.Error("Error while creating mappings for " + crefid.getFieldByName("ReferenceId").AsString);
          }
          else if (crefid.State == C_OS_DELETE)
          {
            if (crefid.DeleteMappings(dbp, mode, false))
              log.Debug("Mappings deleted for " + crefid.getFieldByName("ReferenceId").AsString);
            else
              log.Error("Error while deleting mappings for " + crefid.getFieldByName("ReferenceId").AsString);
          }
          else if (crefid.State == C_OS_UNMODIFIEDDIRECT)
          {
            // An unmodified item whose ReferenceId was edited moves its links: those for the
            // original id are removed first, then those for the new id are created.
            if (crefid.getFieldByName("ReferenceId").Changed)
            {
              if (crefid.DeleteMappings(dbp, mode, true))
                log.Debug("Mappings deleted for " + crefid.getFieldByName("ReferenceId").getOrgString());
              else
                log.Error("Error while deleting mappings for " + crefid.getFieldByName("ReferenceId").getOrgString());
              if (crefid.CreateMappings(dbp, mode))
                log.Debug("Mappings created for " + crefid.getFieldByName("ReferenceId").AsString);
              else
                log.Error("Error while creating mappings for " + crefid.getFieldByName("ReferenceId").AsString);
            }
          }
        }
        // Counts are refreshed after the mapping changes, so NumberOfReferences reflects them
        // before the rows are stored.
        return ReadDetails(dbp, mode);
      }
      catch (Exception ex)
      {
        log.Error("CustomerInfoReferenceIds.HandleMappings caused an exception:", ex);
        return false;
      }
    }

    private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
