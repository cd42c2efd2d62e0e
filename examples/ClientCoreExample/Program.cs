/*
 * Console demo of the client core library, with two modes. Given an API address, it builds a
 * SoftLoad, which requests the software attributes from that address. It prints those attributes
 * and then calls LoadUpdate, which saves an accepted update to an XML file or reports a cancelled
 * one. Given "sql" and a connection string, it recreates a Person table and runs two inserts, a
 * partial update, a list query with an expanded array, a single-row query, a scalar count and the
 * keyword filter.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using GARTALIN.Client.Core.Business;
using GARTALIN.Client.Core.Empower;
using GARTALIN.Client.Core.Utility;

namespace ClientCoreExample
{
    public class Person
    {
        /// <summary>
        /// The properties are nullable so an object can leave columns unset; the tests show that
        /// Update leaves such columns unchanged.
        /// </summary>
        public int? Id { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
        public DateTime? CreateTime { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            // A lone "sql" with no connection string does not match here and is used as the API
            // address below.
            if (args.Length > 1 && args[0] == "sql")
            {
                Sql(args[1], args.Length > 2 ? args[2] : null);
                return;
            }
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ClientCoreExample <api address> [cancelled version] [update file]");
                Console.WriteLine("       ClientCoreExample sql <connection string> [text to check with SqlFilter]");
                return;
            }
            // The running program's own assembly file is opened and kept open for as long as the
            // SoftLoad is in use.
            using (FileStream fs = File.OpenRead(typeof(Program).Assembly.Location))
            {
                SoftLoad load = new SoftLoad(new CoreDat { ApiUrl = args[0] }, fs);
                SoftAttributeModel soft = load.SoftAttributeModel;
                Console.WriteLine("SAID: " + soft.SAID);
                Console.WriteLine("SoftName: " + soft.SoftName);
                Console.WriteLine("SoftNewVersion: " + soft.SoftNewVersion);
                Console.WriteLine("SoftTitle: " + soft.SoftTitle);
                Console.WriteLine("CreateTime: " + soft.CreateTime);
                Console.WriteLine("OfficialUrl: " + soft.OfficialUrl);
                // The default update file name is relative, so the file lands in the current
                // working directory.
                string updateFile = args.Length > 2 ? args[2] : "Update.xml";
                // The second argument names a version to treat as cancelled. The tests show that
                // LoadUpdate returns false and calls neither callback when there is no update, or
                // when the update has that version.
                bool started = load.LoadUpdate(args.Length > 1 ? args[1] : null,
                    update =>
                    {
                        new SoftUpdateXml().SetUpdateXml(updateFile, update);
                        Console.WriteLine("update " + update.UpdateVersion + " saved to " + updateFile);
                    },
                    version => Console.WriteLine("update " + version + " cancelled"));
                Console.WriteLine("LoadUpdate: " + started);
            }
        }

        static void Sql(string connectionString, string text)
        {
            // Each call below is handed a new, unopened connection, and no transaction.
            SqlClinet sql = new SqlClinet();
            sql.ExecuteNonQuery(new SqlConnection(connectionString), "DROP TABLE IF EXISTS Person");
            sql.ExecuteNonQuery(new SqlConnection(connectionString), "CREATE TABLE Person (Id INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(50), Age INT, CreateTime DATETIME)");
            int first = sql.Insert(new SqlConnection(connectionString), new Person { Name = "张三", Age = 30, CreateTime = DateTime.Now }, "Person", "Id");
            long second = sql.Insert<long>(new SqlConnection(connectionString), new { Name = "李四", Age = 25 }, "Person", "Id");
            Console.WriteLine("inserted: " + first + ", " + second);
            // Only Id and Age are set, so the row keeps its name and creation time and only Age
            // changes, to 31.
            sql.Update(new SqlConnection(connectionString), new Person { Id = first, Age = 31 }, "Person", "Id");
            // The Ids array is expanded into an IN list of the two new keys.
            foreach (Person person in sql.QueryList<Person>(new SqlConnection(connectionString), "SELECT * FROM Person WHERE Id IN @Ids ORDER BY Id", new { Ids = new[] { first, (int)second } }))
            {
                Console.WriteLine("QueryList: " + person.Id + " " + person.Name + " " + person.Age + " " + person.CreateTime);
            }
            // The untyped Query returns a row that can be read as a dictionary from column name to
            // value.
            IDictionary<string, object> row = (IDictionary<string, object>)sql.Query(new SqlConnection(connectionString), "SELECT Name, Age FROM Person WHERE Id = @Id", new { Id = second });
            Console.WriteLine("Query: " + row["Name"] + " " + row["Age"]);
            Console.WriteLine("count: " + sql.ExecuteScalar(new SqlConnection(connectionString), "SELECT COUNT(*) FROM Person"));
            Console.WriteLine("SqlFilter: " + sql.SqlFilter(text));
        }
    }
}
