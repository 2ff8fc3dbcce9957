/*
 * Maps field names to external names. lpFieldMap holds one Fieldname/MappedTo pair, read from XML
 * child elements or set directly, and lpFieldMaps keeps a list of them with lookup in both
 * directions. Lookups scan the list in order and return the first exact, case-sensitive match.
 * Init adds nine default pairs only for field names not already present, so pairs added earlier
 * take precedence.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml;
using log4net;


namespace DraleLia
{
    public class lpFieldMap
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------


        private	String sFieldname;
        /// <summary>
        /// Both strings start empty rather than null, so a map that is never filled fails
        /// CheckData's comparisons with "".
        /// </summary>
        private	String sMappedTo;


        public lpFieldMap()
        {
            sFieldname = "";
            sMappedTo = "";
        }


        public String Fieldname
        {
            get { return sFieldname; }
            set { sFieldname = value; }
        }


        public String MappedTo
        {
            get { return sMappedTo; }
            set { sMappedTo = value; }
        }



        public int ReadFromNodeList(XmlNode item)
        {
            int _stat = lpConnConst.lpcNoError;

            try
            {
                // SelectSingleNode with a bare name selects a child element of item; if the
                // element is missing, the field is left empty instead of raising an error.
                XmlNode node = item.SelectSingleNode("Fieldname");
                if (node != null)
                {
                    sFieldname = node.InnerText;
                }
                else
                {
                    //-- This is okay
                    sFieldname = "";
                }


                node = item.SelectSingleNode("MappedTo");
                if (node != null)
                {
                    sMappedTo = node.InnerText;
                }
                else
                {
                    //-- This is okay
                    sMappedTo = "";
                }

                // After both reads the result comes from CheckData, so a map missing either
                // element returns lpcProductData.
                _stat = CheckData();
            }
            catch (Exception e)
            {
                log.Error("lpFieldMap.ReadFromNodeList failed with: ", e);
            }

            return _stat;
        }


        public int CheckData()
        {
            int _stat = lpConnConst.lpcNoError;

            // Both fields must be non-empty; one empty field or both give the same code,
            // lpcProductData.
            if (sFieldname == "") 
                _stat = lpConnConst.lpcProductData;
            if (sMappedTo == "") 
                _stat = lpConnConst.lpcProductData;

            return _stat;
        }


        public void LogMe(int idx)
        {
            log.Debug("cmcmcmcmcm  content of Fieldmapping " + idx + ":");
            log.Debug("  Fieldname    = " + sFieldname);
            log.Debug("  MappedTo     = " + sMappedTo);
            log.Debug("  -------------------------------------------");
        }
    }



    public class lpFieldMaps : CollectionBase
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------


        public lpFieldMap this[int index]
        {
            get { return List[index] as lpFieldMap; }
            set { List[index] = value; }
        }


        public void Add( lpFieldMap obj )
        {
            List.Add( obj );
        }




        public String GetMappingFor(String sFieldname)
        {
            // A name with no map returns the text "unknown" instead of null, so callers cannot
            // tell a missing map from one mapped to "unknown".
            String sRetVal = "unknown";

            lpFieldMap fm = GetFieldMapByName(sFieldname);
            if (fm != null)
            {
                sRetVal = fm.MappedTo;
            }

            log.Debug("GetMappingFor('" + sFieldname + "') returns '" + sRetVal + "'" );

            return sRetVal;
        }



        public lpFieldMap GetFieldMapByName(String sFieldname)
        {
            for (int idx = 0; idx < Count; idx++)
            {
                // String == compares values, case-sensitively; when names repeat, the earliest
                // entry wins.
                if( this[idx].Fieldname == sFieldname ) return this[idx];
            }

            return null;
        }



        public lpFieldMap GetFieldMapByMapping(String sMapping)
        {
            for (int idx = 0; idx < Count; idx++)
            {
                // Reverse lookup; when several fields map to the same name, the first of them is
                // returned.
                if( this[idx].MappedTo == sMapping ) return this[idx];
            }

            return null;
        }



        public void AddFieldMapIfNotExists(String sFieldname, String sMappedTo)
        {
            // Only the field name is checked, so an existing entry keeps its own mapping even if
            // it differs from sMappedTo.
            if (GetFieldMapByName(sFieldname) == null)
            {
                lpFieldMap fm = new lpFieldMap();
                fm.Fieldname = sFieldname;
                fm.MappedTo = sMappedTo;

                Add(fm);
            }
        }



        public void Init()
        {
            // Example: if OrderID is already mapped to another name, it keeps that mapping and
            // only missing names get defaults. Calling Init a second time adds nothing.
            AddFieldMapIfNotExists("OrderID", "PURCHASE_ID");
            AddFieldMapIfNotExists("RegistrationName1", "REG_NAME");
            AddFieldMapIfNotExists("RegistrationName2", "COMPANY");
            AddFieldMapIfNotExists("RegistrationName3", "LASTNAME");
            AddFieldMapIfNotExists("RegistrationName4", "EMAIL");
            AddFieldMapIfNotExists("Manufacturer", "RESELLER");
            AddFieldMapIfNotExists("InstallationCode", "ADDITIONAL1");
            AddFieldMapIfNotExists("ProductID", "PRODUCT_ID");
            AddFieldMapIfNotExists("Quantity", "QUANTITY");
        }


        public void LogAll()
        {
            log.Debug("MMMMMMMM All Fieldmappings:");
            log.Debug(Count + " Fieldmappings...");

            for (int i = 0; i < Count; i++)
            {
                this[i].LogMe(i);
            }
        }

    }
}
