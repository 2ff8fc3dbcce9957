/*
 * Moves licence value sets between an encrypted transport string and the database for one
 * activation. buildObjectsFromTransportstring decodes an upload, loads or creates the matching
 * value set and activation link in the instance fields, and applies the tokens to them.
 * storeUploadedLic must then run on the same instance to write those collections, optionally
 * inside its own transaction. downloadLic uses its own collection to turn a stored value set back
 * into a transport string, gated by checkForDownload.
 */
using System;
using System.Collections;
using System.Reflection;
using PelteLin.NET;
using AjaxPro;
using BrimeVik.DraleLia.MK;

namespace DraleLia
{
  public class LicUploader
  {
    /// <summary>
    /// The activation link and value set that buildObjectsFromTransportstring picks or creates and
    /// that storeUploadedLic writes; both stay null until a build reaches them.
    /// </summary>
    private LVSActivation lvsa;
    private LicValueSet lvs;

    private LicValueSets licvaluesets = new LicValueSets();
    private LVSActivations lvsactivations = new LVSActivations();

    public LicUploader()
    {
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside an N'...' literal in the concatenated SQL;
    /// null passes through unchanged.
    /// </summary>
    private static string escapeSql(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    public int buildObjectsFromTransportstring(SJDBProperty dbp, string lvsname, string lic, int idWASActivation, int sourcetype, string code, bool bMultipleLVS, string lvsDefaultName, bool overwriteServerChanges)
    {
      int result = (int)FEStatus.SUCCESS;
      try
      {
        // Undoes downloadLic's encoding in reverse order (decrypt, then decode) and splits the
        // text into tokens at each NUL character.
        string ltLic = PelteLin.NET.PelteLin64.decryptBase64(lic, "");
        ltLic = PelteLin.NET.PelteLin64.decode64(ltLic);
        string[] tokens = ltLic.Split(new string[] { clsVB.Chr(0) }, StringSplitOptions.None);
        ArrayList ltLicTokes = new ArrayList();
        ltLicTokes.AddRange(tokens);
        // check for Unicodestring
        if (ltLicTokes.Count > 0 && ltLicTokes[0].ToString() == "$##$ID4##$$#$")
        {
          // The marker token is dropped, and every remaining token is converted from its hex form
          // with Hex4StringToString.
          ltLicTokes.RemoveAt(0);
          for (int i = 0; i < ltLicTokes.Count; i++)
          {
            ltLicTokes[i] = SWUtil.Hex4StringToString(ltLicTokes[i].ToString());
          }
        }
        // A shared FROM/WHERE tail, so both selects below return value sets and activation links
        // for the same activation; with bMultipleLVS the name narrows them to one value set.
        string comm = "from tblLVSActivation a inner join tblLicValueSet v on a.idxLicValueSet = v.idLicValueSet where a.idxWASActivation = " + idWASActivation + " ";
        if (bMultipleLVS)
          comm = comm + "and v.LVSName = N'" + escapeSql(lvsname) + "'";
        if (licvaluesets.readCollFromDB(dbp, "select v.* " + comm))
        {
          if (licvaluesets.Count > 0)
          {
            if (lvsactivations.readCollFromDB(dbp, "select a.* " + comm))
            {
              if (lvsactivations.Count == 0)
              {
                result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
                log.Error("Internal Error: LVSActivation not found");
              }
              else
              {
                lvsa = (LVSActivation)lvsactivations[0];
                lvs = (LicValueSet)licvaluesets[0];
                if (!lvs.readAllData(dbp))
                {
                  log.Error("Can not load LicValueSet for changing");
                  result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
                }
              }
            }
            else
            {
              log.Error("Can not read LVSActivation");
              result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
            }
          }
          else
          {
            // No value set exists yet for this activation, so a new value set and activation link
            // are created and added to the instance collections for storeUploadedLic to insert.
            lvsa = new LVSActivation();
            lvsa.initObject(lvsactivations);
            lvsactivations.Add(lvsa);
            lvs = new LicValueSet();
            lvs.initObject(licvaluesets);
            licvaluesets.Add(lvs);
            // An empty name falls back to the default. In single-set mode a CRM source always
            // takes the default name, and other sources take it only when it is not "default"; for
            // example, name "A" with default "default" from a non-CRM source keeps "A".
            if (lvsname.Equals(""))
              lvsname = lvsDefaultName;
            if (!bMultipleLVS)
            {
              if (sourcetype == (int)SourceType.srcTrsCRM)
                lvsname = lvsDefaultName;
              else
              {
                if (!lvsDefaultName.Equals("default"))
                  lvsname = lvsDefaultName;
              }
            }
            lvs.getFieldByName(LicValueSet.C_FN_LVSName).AsString = lvsname;
            lvs.getFieldByName("Sourcetype").AsInteger = sourcetype;
          }
        }
        else
        {
          log.Error("Can not read LicValueSet");
          result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
        }
        if (result == (int)FEStatus.SUCCESS)
        {
          // Runs for both found and new value sets. The code is re-encrypted for storage and all
          // existing values are tagged. The tagged values are deleted only after
          // applyTransportData returns SUCCESS; on any other result the deletion is skipped.
          lvs.getFieldByName("code").AsString = encodeForUpload(code);
          lvs.tagAllLicValues();
          result = lvs.applyTransportData(ltLicTokes, overwriteServerChanges);
          if (result == (int)FEStatus.SUCCESS)
          {
            lvs.deleteTaggedLicValues();
          }
          else
          {
            log.Error("Applying transport data failed with error " + result);
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("buildObjectsFromTransportstring failed", ex);
        result = (int)FEStatus.ERROR_FATAL;
      }
      return result;
    }

    public int storeUploadedLic(SJDBProperty dbp, bool useOwnTransaction, int idWASActivation, WASActivations wasacts, bool storeTheNewActivation)
    {
      int result = (int)FEStatus.ERROR_FATAL;
      try
      {
        try
        {
          if (useOwnTransaction)
            dbp.startTransaction();
          if (!licvaluesets.storeCollInDB(dbp))
          {
            // can not happen because all is done insert/update by storeObjectInDB
            log.Error("Saving of LicValueSets failed.");
            result = (int)FEStatus.ERROR_ACT_DB_WRITE;
          }
          else
          {
            bool allStoredOK = true;
            foreach (LicValueSet lvs in licvaluesets)
            {
              // The && short-circuits, so after the first failed storeAllData the later sets are
              // not stored, although removeEmpties still runs for each set.
              allStoredOK = allStoredOK && lvs.storeAllData(dbp);
              lvs.removeEmpties(dbp);
            }
            if (allStoredOK)
            {
              if (storeTheNewActivation)
              {
                // When a new WAS activation is stored, the id of its first element becomes the
                // link's activation id; a failed store throws and ends as ERROR_ACT_DB_WRITE.
                if (!wasacts.storeCollInDB(dbp))
                  throw new Exception("Can not store a new activation");
                lvsa.getFieldByName("idxWASActivation").AsInteger = ((WASActivation)wasacts[0]).getFieldByName("idWASActivation").AsInteger;
              }
              else
              {
                lvsa.getFieldByName("idxWASActivation").AsInteger = idWASActivation;
              }
              // Links the activation to lvs, the value set chosen during the build, after the
              // value sets have been stored.
              lvsa.getFieldByName("idxLicValueSet").AsInteger = lvs.getFieldByName(LicValueSet.C_FN_LicValueSetID).AsInteger;
              if (lvsactivations.storeCollInDB(dbp))
                result = (int)FEStatus.SUCCESS;
              else
              {
                // can not happen because all is done insert/update by storeObjectInDB
                log.Error("Saving of LVSActivations failed.");
                result = (int)FEStatus.ERROR_ACT_DB_WRITE;
              }
            }
            else
            {
              log.Error("Saving of LicValueSets data failed.");
              result = (int)FEStatus.ERROR_ACT_DB_WRITE;
            }
          }
        }
        catch (Exception ex)
        {
          log.Error("Error storing data", ex);
          result = (int)FEStatus.ERROR_ACT_DB_WRITE;
        }
        // The result starts as ERROR_FATAL, and only a successful store of the activation links
        // sets SUCCESS. Commit or rollback runs here, after the inner catch, so a thrown store
        // error still rolls back the method's own transaction.
        if (useOwnTransaction)
        {
          if (result == (int)FEStatus.SUCCESS)
            dbp.commit();
          else
            dbp.rollback();
        }
      }
      catch (Exception ex)
      {
        log.Error("storeUploadedLic failed", ex);
        result = (int)FEStatus.ERROR_FATAL;
      }
      return result;
    }

    public int downloadLic(SJDBProperty dbp, string lvsname, int idWASActivation, int sourcetype, bool full, bool useUnicode, string code, ref string lic, bool bMultipleLVS, ref int idLVS)
    {
      int result = (int)FEStatus.ERROR_FATAL;
      // idLVS is reset before anything can fail, so callers see 0 unless a transport string is
      // produced.
      idLVS = 0;
      int type = 0;
      if (full)
        type = (int)TransportType.trpFull;
      else
        type = (int)TransportType.trpIncremental;
      LicValueSets licvaluesets = new LicValueSets();
      string fullComm;
      // In multiple-set mode the query is narrowed by source type and, when a name is given, by
      // name; otherwise every value set linked to the activation qualifies and only the first row
      // is used.
      if (bMultipleLVS)
      {
        fullComm = "select v.* from tblLVSActivation a inner join tblLicValueSet v on a.idxLicValueSet = v.idLicValueSet where v.sourcetype = " + sourcetype + " and a.idxWASActivation = " + idWASActivation + " ";
        if (!lvsname.Equals(""))
          fullComm = fullComm + "and v.LVSName = N'" + escapeSql(lvsname) + "'";
      }
      else
      {
        fullComm = "select v.* from tblLVSActivation a inner join tblLicValueSet v on a.idxLicValueSet = v.idLicValueSet where a.idxWASActivation = " + idWASActivation + " ";
      }
      if (licvaluesets.readCollFromDB(dbp, fullComm))
      {
        if (licvaluesets.Count > 0)
        {
          if (checkForDownload(code, ((LicValueSet)licvaluesets[0]).getFieldByName("code").AsString))
          {
            if (((LicValueSet)licvaluesets[0]).readAllData(dbp))
            {
              // Builds the transport text, strips Unicode characters, then base64-encodes it and
              // encrypts it with a fixed key.
              lic = ((LicValueSet)licvaluesets[0]).getTransportData(type, useUnicode);
              lic = SWUtil.removeUnicodeChars(lic);
              lic = PelteLin64.encode64(lic);
              lic = PelteLin64.encryptBase64(lic, "TRANSPORT_KEY_PLACEHOLDER");
              result = (int)FEStatus.SUCCESS;
              idLVS = ((LicValueSet)licvaluesets[0]).getFieldByName("idLicValueSet").AsInteger;
            }
            else
            {
              result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
              log.Error("Error reading data for LicValueSet");
            }
          }
          else
          {
            result = (int)FEStatus.ERROR_VALIDATE_CODE_FAILED;
            log.Error("Security code for the LVS does not match");
          }
        }
        else
        {
          result = (int)FEStatus.WARN_NO_LIC_INFO_AVAILABLE;
          log.Debug("No LicValueSets for this Activation found");
        }
      }
      else
      {
        result = (int)FEStatus.ERROR_PASSIVATION_DB_READ;
        log.Error("Error reading LicValueSets for download");
      }
      return result;
    }

    /// <summary>
    /// Returns an empty code unchanged; otherwise it decrypts the incoming code and re-encrypts it
    /// with the fixed code key, which is the form kept in the value set's code field.
    /// </summary>
    private string encodeForUpload(string code)
    {
      string result = code;
      if (!code.Equals(""))
      {
        result = PelteLin.NET.PelteLin64.decryptBase64(result, "");
        result = PelteLin.NET.PelteLin64.encryptBase64(result, "CODE_KEY_PLACEHOLDER");
      }
      return result;
    }

    public bool checkForDownload(string code, string codeLVS)
    {
      bool result = false;
      if (codeLVS.Equals(""))
      {
        // nothing is given in LVS so everyone can download it
        result = true;
      }
      else
      {
        // The caller's code is re-encrypted, and only its first codeLVS.Length characters are
        // compared; for example, a stored code of length 10 is checked against the first 10 of 24
        // encrypted characters.
        string encode = encodeForUpload(code);
        string encodesub = encode;
        if (codeLVS.Length < encode.Length)
          encodesub = encode.Substring(0, codeLVS.Length);
        if (codeLVS.Equals(encodesub))
          result = true;
        else
          result = false;
      }
      return result;
    }

    /// <summary>
    /// Returns the id of the first value set in the instance collection, or 0 when that collection
    /// is empty.
    /// </summary>
    public int getIDofLicValueSet()
    {
      int result = 0;
      if (licvaluesets.Count > 0)
        result = ((LicValueSet)licvaluesets[0]).getFieldByName("idLicValueSet").AsInteger;
      return result;
    }

    private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
