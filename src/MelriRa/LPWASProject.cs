/*
 * Maps rows of tblProject, with fields idProject, ProjectId and Projectname, onto LPWASProject
 * records held in a PelteLinObjects collection, which is given the LPWASProject type through its
 * base constructor. The typed indexer only casts what the base collection holds, so an item of
 * another type reads as null. GetByProjectId scans the loaded items in order and returns the first
 * whose ProjectId matches case-insensitively, or null when none does.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BrimeVik;
using PelteLin.NET;
using log4net;
using DraleLia;

namespace MelriRa
{
	public class LPWASProject : PelteLinObject
	{
        public LPWASProject()
        {
        }
	}

    public class LPWASProjects : PelteLinObjects
    {
        public new LPWASProject this[int index]
        {
            get
            {
                return base[index] as LPWASProject;
            }
            set
            {
                base[index] = value;
            }
        }

        public LPWASProjects()
            : base( new LPWASProject().GetType() )
        {
            FieldDefs.Tablename = "tblProject";
            FieldDefs.add( "idProject", SWFieldDef.FT_INT, 4, false );
            FieldDefs.add( "ProjectId", SWFieldDef.FT_STRING, 1, true, 255 );
            FieldDefs.add( "Projectname", SWFieldDef.FT_STRING, 1, true, 50 );
        }

        public LPWASProject GetByProjectId( string id )
        {
            foreach ( LPWASProject actualProject in this )
            {
                if ( actualProject.getFieldByName( "ProjectId" ).AsString.ToLower() == id.ToLower() )
                {
                    return actualProject;
                }
            }
            return null;
        }
    }
}
