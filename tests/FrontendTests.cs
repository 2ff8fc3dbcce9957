/*
 * Calls DraleLiaFrontend directly, without HTTP, the way the pages call it. SQL built for the
 * activation grid is run against the database, the string helpers get sample input, and the
 * project combo is filled for an in-memory user. The grid test seeds three keys under a unique
 * prefix so that only its own rows match the search clause.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using DraleLia;
using MelriRa;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>Rules of the session front end (MelriRa.DraleLiaFrontend) the grids and forms rest on, called as the pages call them.</summary>
    public class FrontendTests
    {
        /// <summary>
        /// Runs the built SQL and collects Entrykey in the order the rows arrive, so the sort is
        /// checked by list order.
        /// </summary>
        private static List<string> Entrykeys(string sql)
        {
            var keys = new List<string>();
            using (var con = new SqlConnection(Db.ConnectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                con.Open();
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        keys.Add(r["Entrykey"].ToString());
            }
            return keys;
        }

        [Fact]
        public void KeyGridSearchesSortsAndKeepsTheSortOnPaging()
        {
            string prefix = Db.Unique("GRID-");
            foreach (string key in new[] { "B", "C", "A" })
                Db.Scalar("INSERT INTO tblWASActivation (Projectname, ModuleID, Entrykey, Keytype) VALUES (N'P', N'1', @k, 2)", "@k", prefix + key);
            var fe = new DraleLiaFrontend();
            string search = " AND vA.Entrykey like N'" + prefix + "%'";

            // Header click: ascending; the same header again: descending; a page change keeps it.
            var asc = Entrykeys(fe.IntegrateSearchNSortInSQL(fe.ActivationsSQL("", "", "", ""), search, "Entrykey", false, "ma_a", "vA"));
            Assert.Equal(new[] { prefix + "A", prefix + "B", prefix + "C" }, asc);
            var desc = Entrykeys(fe.IntegrateSearchNSortInSQL(fe.ActivationsSQL("", "", "", ""), search, "Entrykey", false, "ma_a", "vA"));
            Assert.Equal(new[] { prefix + "C", prefix + "B", prefix + "A" }, desc);
            Assert.Equal(desc, Entrykeys(fe.IntegrateSearchNSortInSQL(fe.ActivationsSQL("", "", "", ""), search, "Entrykey", true, "ma_a", "vA")));
        }

        [Fact]
        public void ValidateStringDropsQuotesAndTags()
        {
            // The leading blank is trimmed and every single quote removed, so " x' OR '1'='1 --"
            // becomes "x OR 1=1 --". Angle brackets are dropped the same way, while semicolons
            // stay.
            Assert.Equal("x OR 1=1 --", DraleLiaFrontend.ValidateString(" x' OR '1'='1 --"));
            Assert.Equal("scriptalert(1)/script", DraleLiaFrontend.ValidateString("<script>alert(1)</script>"));
            Assert.Equal("0A1B2C3D;;", DraleLiaFrontend.ValidateString("0A1B2C3D;;"));
            Assert.False(DraleLiaFrontend.IsValidString("pass'word"));
            Assert.True(DraleLiaFrontend.IsValidString(""));
        }

        [Fact]
        public void ModuleIdAndKeyAreTakenFromComboTextAndGeneratorOutput()
        {
            Assert.Equal("DEMO01", DraleLiaFrontend.AcquireModuleID("DEMO01 (Demo Module)"));
            Assert.Equal("DEMO01", DraleLiaFrontend.AcquireModuleID("DEMO01"));
            // The key is expected as the text between the first and second <br/>, with the server
            // line before it dropped.
            Assert.Equal("ABCDE-12345", DraleLiaFrontend.AcquireKey("Server: 127.0.0.1<br/>ABCDE-12345<br/><br/>"));
        }

        [Fact]
        public void ProjectComboListsOnlyTheUsersProjects()
        {
            string mine = Db.Unique("P"), other = Db.Unique("P");
            // The projects go into the shared static configuration list under unique ids, so they
            // cannot clash with the configured ones.
            ASConfiguration.Projects.Add(new WebProject { ProjectID = mine, ProjectDescription = "Mine" });
            ASConfiguration.Projects.Add(new WebProject { ProjectID = other, ProjectDescription = "Other" });
            var user = new LPWASUser();
            user.initObject(new LPWASUsers());
            var project = new LPWASProjectUser();
            project.initObject(user.Projects);
            project.getFieldByName("ProjectId").AsString = mine;
            user.Projects.Add(project);

            var ddl = new DropDownList();
            Assert.Equal("", new DraleLiaFrontend().FillProjectCombo(ddl, true, false, false, false, user));
            // The user holds one project, yet two items are expected; the test pins only that its
            // own project is listed and the other is not.
            Assert.Equal(2, ddl.Items.Count);
            Assert.NotNull(ddl.Items.FindByValue(mine));
            Assert.Null(ddl.Items.FindByValue(other));
        }
    }
}
