using System;
using BrimeVik;
using PelteLin.NET;

namespace MelriRa
{
	/// <summary>
	/// Summary description for AccessListItems.
	/// </summary>
	public class AccessListItem : PelteLinObject
	{
        //Constructor - defines the list of fields
        public AccessListItem()
        {
        }
	}

    /// <summary>
    /// Collection class for tblAccessListItem rows, with AccessListItem as the item type.
    /// </summary>
    public class AccessListItems : PelteLinObjects
    {
        //Constructor - defines the list of fields
        public AccessListItems()
            : base( new AccessListItem().GetType() )
        {
            FieldDefs.Tablename = "tblAccessListItem";
            FieldDefs.add( "idAccessListItem", SWFieldDef.FT_INT, 4, false );
            FieldDefs.add( "idxAccessList", SWFieldDef.FT_INT, 1, false );
            FieldDefs.add( "Value", SWFieldDef.FT_STRING, 1, true, 50 );
            FieldDefs.add( "Created", 133, 1, true );
            FieldDefs.add( "CreatedBy", SWFieldDef.FT_STRING, 1, true, 40 );
            FieldDefs.add( "Modified", 133, 1, true );
            FieldDefs.add( "ModifiedBy", SWFieldDef.FT_STRING, 1, true, 40 );
        }

        /// <summary>
        /// check for existing values.
        /// if new, allowed, then add to list. Save must be triggered separately
        /// </summary>
        /// <param name="value"></param>
        public void AddValue( string value )
        {
            // The duplicate check ignores case, so "ABC" is not added when "abc" exists. The
            // stored value keeps its own case. A null value throws once the list has items; on an
            // empty list it is stored as is.
            bool exists = false;

            foreach ( AccessListItem ali in this )
            {
                if ( ali.getFieldByName( "Value" ).AsString.ToLower() == value.ToLower() )
                {
                    exists = true;
                    break;
                }
            }

            if ( !exists )
            {
                AccessListItem ali = new AccessListItem();
                ali.initObject( this );
                ali.getFieldByName( "Value" ).AsString = value;
                this.Add( ali );
            }
        }
    }

}
