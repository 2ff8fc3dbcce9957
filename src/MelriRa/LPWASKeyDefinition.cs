/*
 * Represents one key definition: a name, a description and an ordered list of
 * LPWASKeyDefinitionField entries read from a "KeyDefinition" XML node. When a numeric LanguageID
 * is present, Name is replaced by the text that MKLanguageCollection returns for that ID in the
 * requested language. Save reloads the parent's file from Path, finds or creates the KeyDefinition
 * with the current Name, updates its Name, Description, LanguageID and each Field by ID, and
 * writes the whole file back. It returns false on any exception.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PelteLin.NET;
namespace MelriRa
{
    /// <summary>
    /// A LPWASKeyDefinition is a set of information. Together they represent
    /// an AdditionalKey. The information in a LPWASKeyDefinition is the key name ,
    /// the description and a list of fields. This is a list of LPWASKeyDefinitionField
    /// </summary>
    public class LPWASKeyDefinition : System.Collections.CollectionBase
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string sName;
        private string sDescription;
        private string sLanguageID;
        /// <summary>
        /// Save takes the file path from this parent, so a definition created without a parent
        /// cannot be saved.
        /// </summary>
        private LPWASKeyDefinitions kdParent;

        public LPWASKeyDefinition(LPWASKeyDefinitions parent)
        {

            kdParent = parent;
        }
        /// <summary>
        /// All reading happens in the constructor. A malformed node is not reported, and the
        /// definition simply keeps null values.
        /// </summary>
        public LPWASKeyDefinition(XmlNode node, string language, LPWASKeyDefinitions parent)
        {
            kdParent = parent;
            readFromXMLNode(node, language);
        }


        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }
        public string Description
        {
            get { return sDescription; }
            set { sDescription = value; }
        }
        public LPWASKeyDefinitionField this[int index]
        {
            get { return List[index] as LPWASKeyDefinitionField; }
        }
        public LPWASKeyDefinitionField this[string id]
        {
            get {
                // Linear scan by field ID; the first match wins, and the result is null when
                // nothing matches.
                for (int i = 0; i < Count; i++)
                    if (this[i].ID == id)
                        return this[i];
                return null; 
            }
        }
        public void Add(LPWASKeyDefinitionField field)
        {
            List.Add(field);
        }


        private void readFromXMLNode(XmlNode node, string language)
        {
            XmlNode nName = node.SelectSingleNode("Name");
            // An empty or missing element leaves the property unchanged, which is null for a new
            // object.
            if (nName != null && nName.InnerText != "")
            {
                Name = nName.InnerText;
            }
            nName = node.SelectSingleNode("Description");
            if (nName != null && nName.InnerText != "")
            {
                Description = nName.InnerText;
            }

            nName = node.SelectSingleNode("LanguageID");
            if (nName != null && nName.InnerText != "")
            {
                try
                {
                    // The raw text is kept before conversion, so Save writes it back even when it
                    // is not a number.
                    sLanguageID = nName.InnerText;
                    Int32 langID = Convert.ToInt32(nName.InnerText);
                    // On success Name holds the looked-up text. That text is what the parent's
                    // name indexer and Save's KeyDefinition lookup compare against.
                    this.Name = MKLanguageCollection.LanguageCollection.getTextForID(language, langID);
                }
                catch (Exception)
                { }

            }

            nName = node.SelectSingleNode("Fields");
            if (nName != null && nName.HasChildNodes)
            {
                XmlNodeList nFields = nName.ChildNodes;
                for (int i = 0; i<nFields.Count; i++)
                {
                    // Every child node of Fields becomes a field, whatever its name, in document
                    // order.
                    this.List.Add(new LPWASKeyDefinitionField(nFields.Item(i)));
                }
            }
        }

        /// <summary>
        /// save a key definition
        /// </summary>
        /// <returns>true when saved</returns>
        public bool Save()
        {
            bool retval = true;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // The file is re-read from disk, so other definitions in it are kept exactly as
                // stored, not as they are held in memory.
                doc.Load(kdParent.Path);

                XmlNode nAdditionalKeys = doc.SelectSingleNode("AdditionalKeys");
                // XPathLiteral quotes the name so that names containing apostrophes or double
                // quotes still form a valid predicate.
                XmlNode nKeyDefinition = nAdditionalKeys.SelectSingleNode("KeyDefinition[Name=" + LPWASKeyDefinitions.XPathLiteral(Name) + "]");

                if (nKeyDefinition == null)
                {
                    // A name that is not found adds a new KeyDefinition at the end, so renaming an
                    // existing definition and saving leaves the old entry in the file.
                    nKeyDefinition = doc.CreateNode(XmlNodeType.Element, "KeyDefinition", "");
                    nAdditionalKeys.AppendChild(nKeyDefinition);
                }

                WriteXML("Name", Name, nKeyDefinition, doc);
                WriteXML("Description", Description, nKeyDefinition, doc);
                WriteXML("LanguageID", sLanguageID, nKeyDefinition, doc);

                XmlNode nFields = nKeyDefinition.SelectSingleNode("Fields");
                if (nFields == null )
                {
                    nFields = doc.CreateNode(XmlNodeType.Element, "Fields", "");
                    nKeyDefinition.AppendChild(nFields);
                }

                // Fields are matched by ID and updated or appended. Field elements in the file
                // whose ID is no longer in the list are left in place.
                foreach (LPWASKeyDefinitionField field in List)
                {
                    XmlNode nField = nFields.SelectSingleNode("Field[ID=" + LPWASKeyDefinitions.XPathLiteral(field.ID) + "]");
                    if (nField == null )
                    {
                        nField = doc.CreateNode(XmlNodeType.Element, "Field", "");
                        nFields.AppendChild(nField);
                    }
                    WriteXML("ID", field.ID, nField, doc);
                    WriteXML("Visible", field.Visible.ToString(), nField, doc);
                    WriteXML("DefaultValue", field.DefaultValue, nField, doc);
                }

                // Any exception, such as a missing AdditionalKeys root or an unreadable file, is
                // logged and turns the result into false.
                doc.Save(kdParent.Path);
            }
            catch (Exception ex)
            {
                log.Error("LPWASKeyDefinition.Save caused an exception:", ex);
                retval = false;
            }
            return retval;
        }


        private void WriteXML(string field, string val, XmlNode parent, XmlDocument doc)
        {
            // parent[field] returns the first child element with that name, which is updated in
            // place; otherwise a new element is appended.
            XmlElement el = parent[field];
            if (el == null)
            {
                el = doc.CreateElement(field);
                parent.AppendChild(el);
            }

            el.InnerText = val;
        }
    }
}
