using System.Xml;
using PelteLin.NET;

namespace MelriRa
{
    /// <summary>
    /// A keydefinition field is the number of a license-key-list-field. It tells what information an AdditionalKEy shall hold as information.
    /// </summary>
    public class LPWASKeyDefinitionField
    {

        /// <summary>
        /// Fields created here start with ID and DefaultValue null and Visible false.
        /// </summary>
        public LPWASKeyDefinitionField()
        {
        }

        public LPWASKeyDefinitionField(XmlNode node)
        {
            // ID stays null when the element is absent or empty.
            if (node.SelectSingleNode("ID") != null && node.SelectSingleNode("ID").InnerText!="")
            {
                ID = node.SelectSingleNode("ID").InnerText;
            }
            // Visible defaults to true when absent or empty; otherwise only text that
            // SWUtil.isStrYes accepts turns it on.
            if (node.SelectSingleNode("Visible") != null && node.SelectSingleNode("Visible").InnerText != "")
            {
                Visible = SWUtil.isStrYes(node.SelectSingleNode("Visible").InnerText);
            }
            else
            {
                Visible = true;
            }

            // After reading from XML DefaultValue is never null; absent or empty gives an empty
            // string.
            if (node.SelectSingleNode("DefaultValue") != null && node.SelectSingleNode("DefaultValue").InnerText != "")
            {
                DefaultValue = node.SelectSingleNode("DefaultValue").InnerText;
            }
            else
            {
                DefaultValue = "";
            }
        }
        private string sID;
        private string sDefaultValue;
        private bool bVisible;
            


        /// <summary>
        /// the number of the field of the license key list
        /// </summary>
        public string ID
        {
            get { return sID; }
            set { sID = value; }
        }

        /// <summary>
        /// an optional defaultvalue. The field might be prefilled always with it.
        /// </summary>
        public string DefaultValue
        {
            get { return sDefaultValue; }
            set { sDefaultValue = value; }
        }

        public bool Visible
        {
            get { return bVisible; }
            set { bVisible = value; }
        }
    }
}
