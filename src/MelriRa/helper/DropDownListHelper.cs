using System;
using System.Web.UI.WebControls;
using log4net;

namespace MelriRa.helper
{
    
    
    public class  DropDownListHelper
    {
        


        /// <summary>
        /// Sorts by Text using culture-sensitive comparison. Array.Sort is unstable, so items with
        /// equal text may change order. The same ListItem objects are re-added, keeping their
        /// values and selection.
        /// </summary>
        public static void  SortDDL(ref DropDownList ddl)
        {
            //===Declare  Variables
            ListItem[] objTempcopy = new ListItem[ddl.Items.Count];

            //Make a full copy of the list items
            ddl.Items.CopyTo(objTempcopy, 0);

            //Empty the drop down list
            ddl.Items.Clear();

            //Sort the items by their text
            Array.Sort(objTempcopy, delegate(ListItem x, ListItem y)
                            { return x.Text.CompareTo(y.Text); });

            //Bind the sorted list to the drop down list
            ddl.Items.AddRange(objTempcopy);
        }
      
    }
}
