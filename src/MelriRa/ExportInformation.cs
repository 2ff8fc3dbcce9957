/*
 * Holds an export request: its data fields, a grid type name and a query string, all settable.
 */
using System.Web.UI.WebControls;
using BrimeVik;

namespace MelriRa
{
    public class ExportInformation
    {
        public DataFields DataFields
        {
            get;
            set;
        }

        public string GridType
        {
            get;
            set;
        }

        public string Query
        {
            get;
            set;
        }
    }
}
