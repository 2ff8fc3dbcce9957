using System;
using System.Collections.Generic;
using System.Xml;
using PelteLin.NET;

namespace MelriRa
{
    /// <summary>
    /// A list of LPWASKeyDefinition. Usually refered to as AdditionalKeys.
    /// AdditionalKeys have a name, with it they are identified.
    /// They have one or more fields - an easy way to supply additional information 
    /// when calling AddKey or modifying Keys via the webservice. 
    /// The fields have a number. From them the
    /// AdditionalKeys are constructed and passed to the AddKey-Webservice or 
    /// modify Key-Functions. Every AdditionalKey-Field has a certain meaning,
    /// usually defined by the customer, but predefined in multiple systems. They
    /// might be currency or card type for payment modules, or any information needed
    /// </summary>
    public class LPWASKeyDefinitions : System.Collections.CollectionBase
    {

        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the KeyDefinition entries of one file; Delete and LPWASKeyDefinition.Save write
        /// the file at Path directly.
        /// </summary>
        private string sPath;
        public LPWASKeyDefinitions(string path, string language)
        {
            sPath = path;
            // The file is read during construction; load errors are not caught and reach the
            // caller.
            readFromXML(path, language);
        }

        public string Path
        {
            get { return sPath; }
            set { sPath = value; }
        }
        public LPWASKeyDefinition this[int index]
        {
            get { return List[index] as LPWASKeyDefinition; }
        }
        public LPWASKeyDefinition this[string name]
        {
            // Exact name match; the first match wins, and null means absent.
            get { for (int i = 0; i < Count; i++) if (this[i].Name == name) return this[i];
                return null;
            }
        }

        private void readFromXML(string path, string language)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);

            // KeyDefinition elements are taken from any depth in the document.
            XmlNodeList keyDefNodes = doc.GetElementsByTagName("KeyDefinition");
            for (int i = 0; i < keyDefNodes.Count; i++)
            {
                List.Add(new LPWASKeyDefinition(keyDefNodes.Item(i),language, this));
            }
        }

        /// <summary>
        /// quotes a value as an XPath string literal
        /// </summary>
        internal static string XPathLiteral(string value)
        {
            // Picks a quote the value does not contain; with both kinds it splits around single
            // quotes, e.g. a'b"c becomes concat('a',"'",'b"c'). Null gives ''.
            if (value == null) value = "";
            if (value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }


        /// <summary>
        /// deletes a keydefinition permanently from the file
        /// </summary>
        /// <param name="name">the keydefinitionname, nothing else identifies them</param>
        public bool Delete(string name)
        {
            bool retval = true;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.Load(sPath);

                XmlNode nAdditionalKeys = doc.SelectSingleNode("AdditionalKeys");
                // Matches on the Name child text; only the first match is removed, and the
                // in-memory list is left unchanged.
                XmlNode nKeyDefinition = nAdditionalKeys.SelectSingleNode("KeyDefinition[Name=" + XPathLiteral(name) + "]");
                nAdditionalKeys.RemoveChild(nKeyDefinition);
                doc.Save(sPath);
            }
            catch (Exception ex)
            {
                // Any failure, e.g. a missing file or no AdditionalKeys root, is logged and
                // reported as false.
                log.Error("LPWASKeyDefinitions.Delete caused an exception:", ex);
                retval = false;

            }
            return retval;
        }


    }
}
