/*
 * Holds the settings of one report. These are a fixed ID given only to the constructor, a name, an
 * SQL text, and filter values for project, entry key, from and to bounds and customer name, plus a
 * field, condition and value triple. All of them are plain strings with no validation or
 * conversion. Apart from ID each has a read-write property, and any field never set stays null.
 */
namespace MelriRa
{
	/// <summary>
	/// Settings of a report and its filters.
	/// </summary>
	public class LPWASReportData
	{
		/// <summary>
		/// Set only by the constructor and read-only afterwards; the collection's string indexer
		/// matches reports by this value.
		/// </summary>
		private string   sID;
        private string   sReportName;
        /// <summary>
        /// Report SQL kept as text; this class neither checks nor runs it.
        /// </summary>
        private string   sSQL4Report;
        private string   sRepFilterProject;
        private string   sRepFilterEntryKey;
        private string   sRepFilterFrom;
        private string   sRepFilterTo;
        private string   sRepFilterField;
        private string   sRepFilterCondition;
        private string   sRepFilterValue;
        private string   sRepFilterCustomername;

public string ID
{
	get
	{ 
    	return this.sID;
	}
}

public string ReportName
{
	set
	{
		this.sReportName = value;
	}

	get
	{
    	return this.sReportName;
	}
}

public string SQL4Report
{
	set
	{
		this.sSQL4Report = value;
	}

	get
	{
    	return this.sSQL4Report;
	}
}

        public string RepFilterProject
        {
            set
            {
                this.sRepFilterProject = value;
            }

            get
            {
                return this.sRepFilterProject;
            }
        }

        public string RepFilterEntryKey
        {
            set
            {
                this.sRepFilterEntryKey = value;
            }

            get
            {
                return this.sRepFilterEntryKey;
            }
        }

        public string RepFilterFrom
        {
            set
            {
                this.sRepFilterFrom = value;
            }

            get
            {
                return this.sRepFilterFrom;
            }
        }

        public string RepFilterTo
        {
            set
            {
                this.sRepFilterTo = value;
            }

            get
            {
                return this.sRepFilterTo;
            }
        }

        public string RepFilterField
        {
            set
            {
                this.sRepFilterField = value;
            }

            get
            {
                return this.sRepFilterField;
            }
        }

        public string RepFilterCondition
        {
            set
            {
                this.sRepFilterCondition = value;
            }

            get
            {
                return this.sRepFilterCondition;
            }
        }

        public string RepFilterCustomername
        {
            set
            {
                this.sRepFilterCustomername = value;
            }

            get
            {
                return this.sRepFilterCustomername;
            }
        }

        public string RepFilterValue
        {
            set
            {
                this.sRepFilterValue = value;
            }

            get
            {
                return this.sRepFilterValue;
            }
        }

/// <summary>
/// Only the ID is set here, and a null Id is stored as given.
/// </summary>
public   LPWASReportData(string Id)
		{
			this.sID     = Id;
		}
	}
}
