using System;
using System.Collections;
using System.Resources;
using System.Net.Mail;
using System.Net.NetworkInformation;

using log4net;
using PelteLin.NET;
using BrimeVik;
using MKLanguageCollection;
using DraleLia;


namespace MelriRa
{
	/// <summary>
	/// LpWAS Instcode Types.
	/// </summary>
	public class LPWASInstCodeType
	{
		/// <summary>
		/// One installation code type. IsCheckType marks a check type, which list items render with
		/// the CSS class CheckInstCode.
		/// </summary>
		private int iType;
		private bool bIsCheckType;

		public int Type
		{
			set
			{
				this.iType = value;
			}
			get
			{
				return this.iType;
			}
		}

		public bool IsCheckType
		{
			set
			{
				this.bIsCheckType = value;
			}
			get
			{
				return this.bIsCheckType;
			}
		}

		/// <summary>
		/// AsListItem
		/// </summary>
		public System.Web.UI.WebControls.ListItem AsListItem
		{
			get
			{
				System.Web.UI.WebControls.ListItem li; 
				// Text and value are both the type number.
				li = new System.Web.UI.WebControls.ListItem("" + this.Type, "" + this.Type);

                if (this.IsCheckType) {
                    li.Attributes.Add("class", "CheckInstCode");
                }

				return li;
			}
		}

        /// <summary>
        /// AsListItemWithoutValue
        /// </summary>
        public System.Web.UI.WebControls.ListItem AsListItemWithoutValue {
            get {
                // Same text as AsListItem, but with an empty value.
                System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem("" + this.Type, "");

                if (this.IsCheckType) {
                    li.Attributes.Add("class", "CheckInstCode");
                }

                return li;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LPWASInstCodeType(int type, bool isCheckType) {
			this.iType = type;
			this.bIsCheckType = isCheckType;
		}
	}

	/// <summary>
	/// Kollektion von Instcodetypes
	/// </summary>
	public class LPWASInstCodeTypes : System.Collections.CollectionBase
	{
		/// <summary>
		/// Indexer
		/// </summary>
		public LPWASInstCodeType this[int index]
		{
			get
			{
				return List[index] as LPWASInstCodeType;  
			}
			set
			{
				List[index] = value;
			}
		}
		
		public LPWASInstCodeTypes()
		{
		}

		/// <summary>
		/// Adds an instcode type to the collection.
		/// </summary>
		/// <param name="obj">The instcode type to be added.</param>
		public void Add(LPWASInstCodeType obj)
		{
			List.Add(obj);
		}

		/// <summary>
		/// Reads the Instcode types from Project and InstcodeBox object.
		/// </summary>
		/// <param name="prj">Project to read types from.</param>
		/// <param name="showCheckInstCodes">True if read check instcode types.</param>
		public void ReadInstCodeTypes(WebProject prj, bool showCheckInstCodes) {

            // Cleared first, so repeated calls rebuild the list instead of appending.
            // Convert.ToInt16 throws on values that are not numbers in Int16 range.
            Clear();

            // Read instcode types from project
            for (int i = 0; i < prj.InstCodes.Count; i++) {
                Add(new LPWASInstCodeType(Convert.ToInt16(prj.InstCodes[i]), false));
            }
            
            // Add Check instcode if necessary
            if (showCheckInstCodes) {
                for (int i = 0; i < prj.CheckInstCodes.Count; i++) {

                    // addNew becomes true when the check type is already listed; that entry is
                    // flagged instead of being added twice. Example: project codes 1, 2 and check
                    // codes 2, 5 give 1, 2 (check), 5 (check).
                    bool addNew = false;
                    // Check CheckInstcode
                    for (int k = 0; k < Count; k++) {
                        if (this[k].Type == Convert.ToInt16(prj.CheckInstCodes[i])) {
                            addNew = true;
                            this[k].IsCheckType = true;
                            break;
                        }
                    }

                    if (!addNew) {
                        Add(new LPWASInstCodeType(Convert.ToInt16(prj.CheckInstCodes[i]), true));
                    }
                }
            }
        }

       /// <summary>
        /// Clears the instcode type collection
        /// </summary>
        public void Clear() {
			List.Clear();
        }
	}
}
