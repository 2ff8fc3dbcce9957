/*
 * Exercises the PelteLin.NET table classes against the database through an AccessList held in an
 * AccessLists collection. The row is stored, read back through a fresh collection, partly updated,
 * blanked and deleted, and each step is checked with direct SQL. A second test stores the same
 * kind of row inside a transaction on the SJDBProperty, then rolls it back.
 */
using System;
using MelriRa;
using PelteLin.NET;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The data layer PelteLin.NET through a table class, as ManageUser stores a user's IP access list.</summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Reads one column of the access-list row straight from the database; ExecuteScalar gives
        /// null once the row no longer exists.
        /// </summary>
        private static object Column(string column, string id)
        {
            return Db.Scalar("select " + column + " from tblAccessList where idAccessList = @id", "@id", id);
        }

        [Fact]
        public void TableClassIsInsertedReadUpdatedAndDeleted()
        {
            var dbp = new SJDBProperty("", Db.ConnectionString);
            Assert.True(dbp.open("", ""));
            // The quote in the prefix checks that a name containing an apostrophe comes back
            // unchanged.
            string name = Db.Unique("acl'");
            var lists = new AccessLists();
            var list = new AccessList();
            list.initObject(lists);
            list.getFieldByName("Name").AsString = name;
            list.getFieldByName("isBlacklist").AsBoolean = true;
            list.getFieldByName("Internal").AsBoolean = false;
            list.getFieldByName("Type").AsInteger = AccessList.Type_IPAddress;
            list.AccessListItems.AddValue("127.0.0.*");
            lists.Add(list);
            Assert.True(lists.storeCollInDB(dbp));
            // Storing an inserted row fills its identity field, so the id is read back from the
            // object itself.
            string id = list.getFieldByName("idAccessList").AsString;
            Assert.True(int.Parse(id) > 0);

            var read = new AccessLists();
            Assert.True(read.readCollFromDB(dbp, "select * from tblAccessList where idAccessList = " + id));
            var back = (AccessList)read[0];
            Assert.Equal(name, back.getFieldByName("Name").AsString);
            Assert.True(back.getFieldByName("isBlacklist").AsBoolean);
            Assert.False(back.getFieldByName("Internal").AsBoolean);
            // The test never sets Created, so the store must fill it; the check only requires a
            // time within five minutes of now.
            Assert.True(Math.Abs((DateTime.Now - back.getFieldByName("Created").AsDate).TotalMinutes) < 5);
            Assert.True(back.ReadItems(dbp));
            Assert.Single(back.AccessListItems);

            // only the changed field is written: a change another user made to Name meanwhile stays
            Db.Scalar("update tblAccessList set Name = N'other' where idAccessList = @id", "@id", id);
            back.getFieldByName("Type").AsInteger = AccessList.Type_Project;
            Assert.True(read.storeCollInDB(dbp));
            Assert.Equal("other", Column("Name", id));
            Assert.Equal(AccessList.Type_Project, Convert.ToInt32(Column("Type", id)));

            // an empty string is stored as NULL and reads back empty
            back.getFieldByName("Name").AsString = "";
            Assert.True(read.storeCollInDB(dbp));
            Assert.Equal(DBNull.Value, Column("Name", id));

            // deleteMe only marks the object; the following store of its collection removes the
            // row.
            back.deleteMe();
            Assert.True(read.storeCollInDB(dbp));
            Assert.Null(Column("idAccessList", id));
            dbp.close();
        }

        [Fact]
        public void StoreInsideARolledBackTransactionLeavesNothing()
        {
            var dbp = new SJDBProperty("", Db.ConnectionString);
            Assert.True(dbp.open("", ""));
            string name = Db.Unique("acl");
            var lists = new AccessLists();
            var list = new AccessList();
            list.initObject(lists);
            list.getFieldByName("Name").AsString = name;
            lists.Add(list);
            // The transaction is opened on the same SJDBProperty the store then uses, so the
            // insert belongs to it and the rollback undoes it.
            Assert.True(dbp.startTransaction());
            Assert.True(lists.storeCollInDB(dbp));
            Assert.True(dbp.rollback());
            Assert.Null(Db.Scalar("select idAccessList from tblAccessList where Name = @n", "@n", name));
            dbp.close();
        }
    }
}
