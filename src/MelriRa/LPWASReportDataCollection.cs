/*
 * Typed list of report settings on CollectionBase, looked up by position or by report ID.
 */
using System.Collections;

namespace MelriRa
{
	/// <summary>
	/// Report data collection
	/// </summary>
    public class LPWASReportDataCollection : CollectionBase
    {
        public LPWASReportData this[int index]
        {
            get
            {
                return List[index] as LPWASReportData;
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Linear search by ID with ordinal string equality. The getter returns the first match or
        /// null. The setter replaces every entry with that ID and does nothing when none matches.
        /// </summary>
        public LPWASReportData this[string id]
        {
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == id)
                    {
                        return List[i] as LPWASReportData;
                    }
                }
                return null;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == id)
                    {
                        List[i] = value;
                    }
                }
            }
        }
        public void add(LPWASReportData obj)
        {
            List.Add(obj);
        }
    }
}
