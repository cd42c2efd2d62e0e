/*
 * Tests SqlClinet against a local stub that speaks the SQL Server protocol, shared by the whole
 * class through an xUnit class fixture. Each test that writes rows creates its own uniquely named
 * table, so the tests share one server without seeing each other's rows. Together they pin down
 * the keys returned by inserts, partial updates, and row mapping with nulls, enums and binary
 * data. They also cover IN-list expansion, DataSet mapping, stored procedures, transactions and
 * the keyword filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using GARTALIN.Client.Core.Utility;
using Xunit;

namespace VelmeZa.Tests
{
    /// <summary>
    /// Stored as text in the Kind column; the DataSet test shows that mapping accepts both the name
    /// and the number.
    /// </summary>
    public enum Kind { First = 1, Second = 2 }

    /// <summary>
    /// Every value property is nullable so an unset one stays null, which Update treats as a column
    /// to leave unchanged; Data maps to one binary column.
    /// </summary>
    public class Person
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
        public DateTime? CreateTime { get; set; }
        public bool? Vip { get; set; }
        public double? Score { get; set; }
        public long? Big { get; set; }
        public Kind? Kind { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed class SqlServerStub : IDisposable
    {
        /// <summary>
        /// Started once per fixture instance and stopped in Dispose.
        /// </summary>
        private readonly Stub stub = new Stub("tds_server.py", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

        public SqlConnection Connect()
        {
            // Encrypt=false keeps SqlClient from asking the stub for TLS. Each call returns a new,
            // unopened connection.
            return new SqlConnection("Server=127.0.0.1," + stub.Port + ";Database=test;User Id=sa;Password=x;Encrypt=false");
        }

        public void Dispose()
        {
            stub.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one SqlServerStub for all the tests in this class and disposes it after the
    /// last one.
    /// </summary>
    public class SqlClinetTests : IClassFixture<SqlServerStub>
    {
        private readonly SqlServerStub server;
        private readonly SqlClinet sql = new SqlClinet();

        public SqlClinetTests(SqlServerStub server)
        {
            this.server = server;
        }

        private string NewTable()
        {
            // The N format gives 32 hex digits without dashes, and the T prefix makes the name
            // start with a letter.
            string table = "T" + Guid.NewGuid().ToString("N");
            sql.ExecuteNonQuery(server.Connect(), "CREATE TABLE " + table + " (Id INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(50), Age INT, CreateTime DATETIME, Vip BIT, Score FLOAT, Big BIGINT, Kind NVARCHAR(20), Data VARBINARY(8000))");
            return table;
        }

        [Fact]
        public void InsertReturnsTheNewKeyInBothFormsAndInsertAInsertsWithoutOne()
        {
            string table = NewTable();
            // Insert returns the new identity as an int and Insert<long> as a long: 1, then 2.
            Assert.Equal(1, sql.Insert(server.Connect(), new Person { Name = "a", Age = 1 }, table, "Id"));
            Assert.Equal(2L, sql.Insert<long>(server.Connect(), new { Name = "b" }, table, "Id"));
            // InsertA only reports success; with a null key name, every property is inserted.
            Assert.True(sql.InsertA(server.Connect(), new { Name = "c", Age = 3 }, table, null));
            // Naming Id as the key leaves the Id of 99 out of the insert, so the identity gives 4,
            // as the next line's list of 1 to 4 checks.
            Assert.True(sql.InsertA(server.Connect(), new { Id = 99, Name = "d" }, table, "Id"));
            Assert.Equal(new long[] { 1, 2, 3, 4 }, sql.ExecuteDataSet(server.Connect(), "SELECT Id FROM " + table + " ORDER BY Id").Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])));

            // A byte[] property is one binary column.
            Assert.Equal(5, sql.Insert(server.Connect(), new Person { Name = "e", Data = new byte[] { 1, 2, 3 } }, table, "Id"));
            Assert.Equal(6L, sql.Insert<long>(server.Connect(), new { Data = new byte[] { 4, 5 } }, table, "Id"));
            Assert.True(sql.InsertA(server.Connect(), new { Id = 7, Data = new byte[] { 6, 7 } }, table, null));
            // Rows 5, 6 and 7 come back in order, with their byte arrays unchanged.
            Assert.Equal(new[] { new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, new byte[] { 6, 7 } }, sql.QueryList<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id > 4 ORDER BY Id").Select(p => p.Data));
        }

        [Fact]
        public void UpdateChangesTheKeyedRowAndLeavesNullPropertiesAlone()
        {
            string table = NewTable();
            int id = sql.Insert(server.Connect(), new Person { Name = "a", Age = 1, Vip = false }, table, "Id");
            // Only Age is set, so Name and Vip keep their values.
            Assert.True(sql.Update(server.Connect(), new Person { Id = id, Age = 2 }, table, "Id"));
            // The same kind of update, with the value typed as object and only Vip set.
            Assert.True(sql.Update(server.Connect(), (object)new { Id = id, Vip = true }, table, "Id"));
            // No row has this id, so Update returns false; its result tells whether a row was
            // changed.
            Assert.False(sql.Update(server.Connect(), new Person { Id = id + 1, Age = 5 }, table, "Id"));
            Person person = sql.Query<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id = @Id", new { Id = id });
            Assert.Equal("a", person.Name);
            Assert.Equal(2, person.Age);
            Assert.True(person.Vip);

            // Binary data is written through both the typed path and the object-typed path.
            Assert.True(sql.Update(server.Connect(), new Person { Id = id, Data = new byte[] { 1, 2 } }, table, "Id"));
            Assert.Equal(new byte[] { 1, 2 }, sql.Query<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id = @Id", new { Id = id }).Data);
            Assert.True(sql.Update(server.Connect(), (object)new { Id = id, Data = new byte[] { 3, 4, 5 } }, table, "Id"));
            Assert.Equal(new byte[] { 3, 4, 5 }, sql.Query<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id = @Id", new { Id = id }).Data);
        }

        [Fact]
        public void QueriesMapRowsExpandArraysAndGiveNullForNoRows()
        {
            string table = NewTable();
            DateTime time = new DateTime(2026, 1, 2, 3, 4, 5);
            // Big exceeds the int range, Score is fractional and Kind is written as text, so
            // reading the row back checks each conversion.
            sql.Insert(server.Connect(), new Person { Name = "张三", Age = 30, CreateTime = time, Vip = true, Score = 1.5, Big = 5000000000L, Kind = Kind.Second }, table, "Id");
            sql.Insert(server.Connect(), new Person { Name = "b" }, table, "Id");
            sql.Insert(server.Connect(), new Person { Name = "c" }, table, "Id");

            // The Ids array becomes an IN list of 1 and 3.
            List<Person> list = sql.QueryList<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id IN @Ids ORDER BY Id", new { Ids = new[] { 1, 3 } });
            Assert.Equal(new[] { "张三", "c" }, list.Select(p => p.Name));
            Person first = sql.Query<Person>(server.Connect(), "SELECT * FROM " + table + " WHERE Id = @Id", new { Id = 1 });
            Assert.Equal(time, first.CreateTime);
            Assert.Equal(5000000000L, first.Big);
            Assert.Equal(1.5, first.Score);
            Assert.Equal(Kind.Second, first.Kind);
            // The third row never set Age, so typed mapping gives null.
            Assert.Null(list[1].Age);

            List<object> records = sql.QueryList(server.Connect(), "SELECT Name, Age FROM " + table + " WHERE Name = @Name", new { Name = "b" });
            Assert.Equal("b", ((IDictionary<string, object>)records.Single())["Name"]);
            // Untyped rows keep DBNull.Value for a SQL NULL, unlike typed mapping.
            Assert.Equal(DBNull.Value, ((IDictionary<string, object>)records.Single())["Age"]);
            Assert.Equal(30, ((IDictionary<string, object>)sql.Query(server.Connect(), "SELECT Age FROM " + table + " WHERE Id = 1"))["Age"]);

            string none = "SELECT * FROM " + table + " WHERE Id = 42";
            // Every query form returns null, not an empty list, when no row matches.
            Assert.Null(sql.QueryList<Person>(server.Connect(), none));
            Assert.Null(sql.Query<Person>(server.Connect(), none));
            Assert.Null(sql.QueryList(server.Connect(), none));
            Assert.Null(sql.Query(server.Connect(), none));
        }

        [Fact]
        public void DataSetToListMapsColumnsIgnoringCaseWithNullsAndEnumText()
        {
            DataTable table = new DataTable();
            // The column names differ in case from the properties; Kind holds a name in one row
            // and a number in the other; Other has no matching property.
            table.Columns.Add("NAME", typeof(string));
            table.Columns.Add("age", typeof(int));
            table.Columns.Add("Kind", typeof(string));
            table.Columns.Add("Other", typeof(string));
            table.Rows.Add("a", DBNull.Value, "Second", "x");
            table.Rows.Add("b", 4, "1", "y");
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);

            List<Person> people = sql.DataSetToList<Person>(dataSet, 0);
            Assert.Equal(new[] { "a", "b" }, people.Select(p => p.Name));
            Assert.Equal(new int?[] { null, 4 }, people.Select(p => p.Age));
            Assert.Equal(new Kind?[] { Kind.Second, Kind.First }, people.Select(p => p.Kind));
            // The untyped form keeps the Other column that typed mapping ignores.
            Assert.Equal("x", ((IDictionary<string, object>)sql.DataSetToList(dataSet, 0)[0])["Other"]);
            // A table index of -1 and a DataSet with no tables both give null.
            Assert.Null(sql.DataSetToList<Person>(dataSet, -1));
            Assert.Null(sql.DataSetToList(new DataSet(), 0));
        }

        [Fact]
        public void ExecuteRunsTextAndStoredProcedures()
        {
            string table = NewTable();
            // The same @Name fills both value rows; the result is the count of affected rows.
            Assert.Equal(2, sql.ExecuteNonQuery(server.Connect(), "INSERT INTO " + table + "(Name, Age) VALUES(@Name, 1), (@Name, 2)", new { Name = "a" }));
            // ExecuteScalar without a type argument returns the count boxed as an object.
            Assert.Equal(2, sql.ExecuteScalar(server.Connect(), "SELECT COUNT(*) FROM " + table));
            Assert.Equal("a", sql.ExecuteScalar<string>(server.Connect(), "SELECT Name FROM " + table + " WHERE Age = @Age", new { Age = 2 }));
            // Two statements give two tables, and @Ages is expanded in the second one.
            DataSet twoSets = sql.ExecuteDataSet(server.Connect(), "SELECT Name FROM " + table + "; SELECT Age FROM " + table + " WHERE Age IN @Ages", new { Ages = new[] { 2 } });
            Assert.Equal(2, twoSets.Tables.Count);
            Assert.Equal(2, twoSets.Tables[1].Rows[0][0]);

            sql.ExecuteNonQuery(server.Connect(), "CREATE PROCEDURE Older" + table + " @Age INT AS SELECT Name, Age FROM " + table + " WHERE Age > @Age");
            // With CommandType.StoredProcedure, the text is a procedure name and @Age binds from
            // the object; only the row with Age 2 is older than 1.
            DataSet older = sql.ExecuteDataSet(server.Connect(), "Older" + table, new { Age = 1 }, null, CommandType.StoredProcedure);
            Assert.Equal(2, older.Tables[0].Rows[0]["Age"]);
            Assert.Equal(1, sql.ExecuteNonQuery(server.Connect(), "UPDATE " + table + " SET Name = 'b' WHERE Age = 2"));
            // Server errors come out as SqlException rather than being swallowed.
            Assert.Throws<SqlException>(() => sql.ExecuteNonQuery(server.Connect(), "SELEC nothing"));
        }

        [Fact]
        public void WithATransactionTheConnectionStaysOpenUntilTheCallerEndsIt()
        {
            string table = NewTable();
            // Rollback runs first, so the commit pass also starts from an empty table and sees a
            // count of 1 inside its transaction.
            foreach (bool commit in new[] { false, true })
            {
                using (SqlConnection connection = server.Connect())
                {
                    // The caller opens the connection and owns the transaction; each call is
                    // handed the transaction so that it runs inside it.
                    connection.Open();
                    SqlTransaction transaction = connection.BeginTransaction();
                    sql.Insert(connection, new Person { Name = "t" }, table, "Id", transaction);
                    // Passing a transaction leaves the connection open after the call.
                    Assert.Equal(ConnectionState.Open, connection.State);
                    Assert.Equal(1, sql.ExecuteScalar<int>(connection, "SELECT COUNT(*) FROM " + table, null, transaction));
                    if (commit)
                    {
                        transaction.Commit();
                    }
                    else
                    {
                        transaction.Rollback();
                    }
                }
                // A new connection outside the transaction sees 0 rows after the rollback and 1
                // after the commit.
                Assert.Equal(commit ? 1 : 0, sql.ExecuteScalar<int>(server.Connect(), "SELECT COUNT(*) FROM " + table));
            }
        }

        [Fact]
        public void SqlFilterCatchesKeywordsBesideASpace()
        {
            Assert.True(sql.SqlFilter("1 OR 1=1"));
            Assert.True(sql.SqlFilter("x;delete from t"));
            // This counts as a hit: a keyword next to a space matches even inside a word, here the
            // "or" at the end of Color.
            Assert.True(sql.SqlFilter("Color red"));
            // A keyword with no space beside it is not a hit, and neither is null.
            Assert.False(sql.SqlFilter("select"));
            Assert.False(sql.SqlFilter("张三"));
            Assert.False(sql.SqlFilter(null));
        }
    }
}
