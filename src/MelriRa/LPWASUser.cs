/*
 * Wraps a user row together with the projects and access lists linked to it, and answers project
 * access questions. The two Read methods fill the in-memory collections from the database by
 * joining on the row's idUser. CanAccessProject and GetProjectByProjectId therefore only see
 * projects after ReadUserProjects or AddProject. TimeoutSessionIfNec tracks the time of the last
 * action and sends a stale session to the login page.
 */
using System;
using System.Reflection;
using log4net;
using PelteLin.NET;
using System.Web.SessionState;
using System.Web;

namespace MelriRa
{
    public class LPWASUser : PelteLinObject
    {
        private LPWASProjectUsers projects = new LPWASProjectUsers();
        private AccessLists accessLists = new AccessLists();
        /// <summary>
        /// MinValue marks that no action has been recorded yet.
        /// </summary>
        private DateTime dtLastAction = DateTime.MinValue;

        public LPWASProjectUsers Projects
        {
            get { return projects; }
            set { projects = value; }
        }

        public AccessLists AccessLists
        {
            get { return accessLists; }
            set { accessLists = value; }
        }

        public string DateFormatForConversion
        {
            // Lowercases Y and D but leaves M alone, so DD.MM.YYYY becomes dd.MM.yyyy, as in .NET
            // custom formats, where MM is the month.
            get
            {
                return getFieldByName("DateFormat")
                       .AsString
                       .Replace("Y", "y")
                       .Replace("D","d");
            }
        }

        public LPWASUser()
        {

        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public bool ReadUserProjects(SJDBProperty dbp)
        {
            bool rc = true;
            try
            {
                // Reads the project-user rows together with each project's ProjectId and
                // Projectname. Exceptions are logged and rethrown, so false can only come from
                // readCollFromDB.
                string stmt = "select PU.*, P.ProjectId, P.Projectname from tblProject P " +
                              "inner join tblProjectUser PU on PU.idxProject = P.idProject " +
                              "inner join tblUser U on U.idUser = PU.idxUser " +
                              "where U.idUser = " + getFieldByName("idUser").AsString;
                rc = projects.readCollFromDB(dbp, stmt);
            }
            catch (Exception e)
            {
                log.Error("LPWASUser.ReadUserProjects causes an exception: ", e);
                throw;
            }
            
            return rc;
        }

        public bool ReadAccessLists(SJDBProperty dbp)
        {
            bool rc = true;
            try
            {
                // Loads every access list linked to this user through tblUserAccessList; like
                // ReadUserProjects, it rethrows after logging.
                string stmt = "select AL.* from tblAccessList AL " +
                              "inner join tblUserAccessList UAL on UAL.idxAccessList = AL.idAccessList " +
                              "inner join tblUser U on U.idUser = UAL.idxUser " +
                              "where U.idUser = " + getFieldByName("idUser").AsString;
                rc = accessLists.readCollFromDB(dbp, stmt);
            }
            catch (Exception e)
            {
                log.Error("LPWASUser.ReadAccessLists causes an exception: ", e);
                throw;
            }

            return rc;
        }

        public bool CanAccessProject(string projectId)
        {
            // Administrators and users flagged AllProjects pass without a loaded project list.
            if (getFieldByName("IsAdministrator").AsBoolean || getFieldByName("AllProjects").AsBoolean)
                return true;

            foreach (LPWASProjectUser prj in projects)
            {
                if (prj.getFieldByName("ProjectId").AsString == projectId)
                    return true;
            }
            return false;
        }

        public LPWASProjectUser GetProjectByProjectId(string projectId)
        {
            // Returns the first project whose ProjectId matches exactly (ordinal, case-sensitive),
            // or null.
            foreach (LPWASProjectUser prj in projects)
            {
                if (prj.getFieldByName("ProjectId").AsString == projectId)
                    return prj;
            }
            return null;
        }

		//get all from WebProject
		public bool AddProject(DraleLia.WebProject prj, SJDBProperty dbp)
			{
			// Only appends to the in-memory projects collection and stores nothing itself; any
			// exception is reported as false.
			bool rc = true;
			LPWASProjectUser project = new LPWASProjectUser();

			try
				{
				project.initObject((PelteLinObjects)projects);
				project.getFieldByName("idxUser").AsInteger = getFieldByName("idUser").AsInteger;
				// idxProject is looked up by ProjectId with single quotes doubled and a null ID
				// treated as empty; the N prefix makes the literal a Unicode string.
				project.getFieldByName("idxProject").AsInteger = dbp.getInt( "select idProject from tblProject where ProjectId = N'" + ( prj.ProjectID ?? "" ).Replace( "'", "''" ) + "'", "idProject" );
				project.getFieldByName("ProjectId").AsString = prj.ProjectID;

				// Only change the description of the prj, if it exists.
				// If nothing is set, the retrieveKEY tec command does not provide any description
				if( ! string.IsNullOrEmpty( prj.ProjectDescription ) )
					project.getFieldByName("Projectname").AsString = prj.ProjectDescription;

				projects.Add(project);
				}
			catch (Exception e)
				{
				log.Error("User.AddProject causes an exception: ", e);
				rc = false;
				}

			return rc;
			}
        public void TimeoutSessionIfNec(HttpSessionState session, HttpRequest request, HttpResponse response)
        {
            // The first call only records the time, so a session cannot time out before one action
            // has been seen.
            if (dtLastAction == DateTime.MinValue)
            {
                dtLastAction = DateTime.Now;
                return;
            }

            TimeSpan dt = DateTime.Now - dtLastAction;
            // A SessionTimeout of 0 or less turns the check off. With a timeout of 20 and 25
            // minutes since the last action, the current URL is saved under OriginURL and the user
            // is redirected to logout. The timestamp is not refreshed on that path.
            if (getFieldByName("SessionTimeout").AsInteger > 0 
                && dt.TotalMinutes >= getFieldByName("SessionTimeout").AsInteger)
            {
                session.Add("OriginURL", request.Url.OriginalString);
                response.Redirect("Login.aspx?doLogout=true");
                return;
            }

            dtLastAction = DateTime.Now;

        }
    }
}
