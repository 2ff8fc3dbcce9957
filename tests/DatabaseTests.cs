/*
 * Checks the schema and its stored procedures through the two routes the program takes.
 * SJDBProperty handles statements, reads, identities and transactions, while a plain SqlCommand
 * runs procedures. Each test makes its own rows, mostly under unique names. Procedure results are
 * taken from the first column of the first row the procedure returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PelteLin.NET;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The SQL Server stand-in and the schema, through SJDBProperty/SJQuery and SqlCommand as the code uses them.</summary>
    public class DatabaseTests
    {
        private static SJDBProperty Open()
        {
            var dbp = new SJDBProperty("", Db.ConnectionString);
            Assert.True(dbp.open("", ""));
            return dbp;
        }

        [Fact]
        public void StatementsReadsAndIdentityRunThroughSJDBProperty()
        {
            SJDBProperty dbp = Open();
            string name = Db.Unique("shop");
            // addInsertStmtIDphrase appends a phrase that makes the insert return its identity,
            // and getInt then reads it from the column named id.
            int id = dbp.getInt("INSERT INTO tblShop (Name, Active) VALUES (N'" + name + "', 1)" + dbp.addInsertStmtIDphrase(), "id");
            Assert.True(id > 0);
            Assert.Equal(id, dbp.getInt("select idShop from tblShop where Name = N'" + name + "'", "idShop"));
            // The new row has no Description, so isnull sets it to none; a row that already had
            // one would keep it.
            Assert.True(dbp.execQuery("update tblShop set Description = isnull(Description, N'none') where idShop = " + id));
            Assert.Equal("none", dbp.getStr("select Description from tblShop where idShop = " + id, "Description"));
            dbp.close();
        }

        [Fact]
        public void TransactionCommitsOrRollsBack()
        {
            SJDBProperty dbp = Open();
            string kept = Db.Unique("kept"), dropped = Db.Unique("dropped");
            Assert.True(dbp.startTransaction());
            dbp.execQuery("INSERT INTO tblShop (Name, Active) VALUES (N'" + kept + "', 0)");
            Assert.True(dbp.commit());
            Assert.True(dbp.startTransaction());
            dbp.execQuery("INSERT INTO tblShop (Name, Active) VALUES (N'" + dropped + "', 0)");
            Assert.True(dbp.rollback());
            Assert.True(dbp.existsRecord("select * from tblShop where Name = N'" + kept + "'"));
            Assert.False(dbp.existsRecord("select * from tblShop where Name = N'" + dropped + "'"));
            dbp.close();
        }

        /// <summary>
        /// Runs a stored procedure whose parameters come as alternating name and value strings. For
        /// example, ("idLicValueSet", "5", "Partname", "Colour") makes two parameters. The result
        /// is the first column of its first result row.
        /// </summary>
        private static object CallProcedure(string name, params string[] nameValuePairs)
        {
            using (var con = new SqlConnection(Db.ConnectionString))
            using (var cmd = new SqlCommand(name, con) { CommandType = CommandType.StoredProcedure })
            {
                for (int i = 0; i < nameValuePairs.Length; i += 2)
                    cmd.Parameters.AddWithValue(nameValuePairs[i], nameValuePairs[i + 1]);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void ConfigurationItemIsInsertedOnceAndRefusedTwice()
        {
            string set = Convert.ToString(Db.Scalar("INSERT INTO tblLicValueSet (LVSName) VALUES (@n);SELECT @@IDENTITY AS id", "@n", "test"));
            // Result codes are 0 for the first insert, -3 when that part name already exists in
            // the set, and -2 for a set id that does not exist.
            Assert.Equal(0, Convert.ToInt32(CallProcedure("spInsertNewConfigurationItem", "idLicValueSet", set, "Partname", "Colour")));
            Assert.Equal(-3, Convert.ToInt32(CallProcedure("spInsertNewConfigurationItem", "idLicValueSet", set, "Partname", "Colour")));
            Assert.Equal(-2, Convert.ToInt32(CallProcedure("spInsertNewConfigurationItem", "idLicValueSet", "-1", "Partname", "Colour")));
        }

        [Fact]
        public void LicenceFileIsCopiedToAnotherKey()
        {
            string key = Db.Unique("KEY-");
            int act = Convert.ToInt32(Db.Scalar("INSERT INTO tblWASActivation (Projectname, ModuleID, Entrykey) VALUES (N'P', N'1', @k);SELECT @@IDENTITY AS id", "@k", key));
            int set = Convert.ToInt32(Db.Scalar("INSERT INTO tblLicValueSet (LVSName) VALUES (N'lic');SELECT @@IDENTITY AS id"));
            // The copy answers the id of the new value set, which is newer than the source. Its
            // link row in tblLVSActivation points at the activation holding the given key.
            int newSet = Convert.ToInt32(CallProcedure("lpCopyLicenseFile", "idLicValueSet", set.ToString(), "Entrykey", key));
            Assert.True(newSet > set);
            Assert.Equal(act, Convert.ToInt32(Db.Scalar("select idxWASActivation from tblLVSActivation where idxLicValueSet = @s", "@s", newSet)));
            // An unknown key gives 0, and leaving out idLicValueSet gives -2.
            Assert.Equal(0, Convert.ToInt32(CallProcedure("lpCopyLicenseFile", "idLicValueSet", set.ToString(), "Entrykey", "no such key")));
            Assert.Equal(-2, Convert.ToInt32(CallProcedure("lpCopyLicenseFile", "Entrykey", key)));
        }

        [Fact]
        public void ErrorsReachTheCallerAsSqlException()
        {
            var ex = Assert.Throws<SqlException>(() => Open().execQuery("select * from tblNoSuchTable"));
            // 208 is SQL Server's error number for an invalid object name, so the error reaches
            // the caller unchanged as a SqlException.
            Assert.Equal(208, ex.Number);
        }
    }
}
