/*
 * Checks Form1's database work against a PostgreSQL test database: building the tables, importing
 * a results CSV, and running SQL Server style statements through SqlConnection and SqlCommand.
 * Each test starts with TestSupport.OpenForm, which empties the schema and, unless told otherwise,
 * builds the tables. The test then calls a handler by reflection, closes the form and reads the
 * outcome through Db. Db queries with Npgsql directly, so it sees the tables as PostgreSQL stores
 * them.
 */
extern alias framework;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

namespace PSTMigrator.Tests
{
    public class SqlTests
    {
        /// <summary>
        /// Returns the column names of the named table as information_schema reports them. The rows
        /// come in no set order, so the asserts below compare them as sets with Is.EquivalentTo.
        /// </summary>
        private static string[] Columns(string table) =>
            Db.Rows("SELECT column_name FROM information_schema.columns WHERE table_name = '" + table + "'").Select(r => (string)r[0]).ToArray();

        [Test]
        public void SetupTablesCreatesEveryTableOnceAndAddsMissingColumns()
        {
            var form = TestSupport.OpenForm();
            // Drops one Inventory column and clears every ColumnFound flag, so the second setup
            // run has to notice the gap on a table that already exists and add the column back.
            Db.Exec("ALTER TABLE \"Inventory\" DROP COLUMN \"LikelyCorrupted\"");
            foreach (var c in Program.invTableColumns) c.ColumnFound = false;

            // OpenForm already ran this handler once; running it again on existing tables must
            // leave each table with exactly its listed columns, with none duplicated and none
            // missing.
            TestSupport.Click(form, "SetupTables_Click");
            form.Close();

            Assert.That(Columns("Inventory"), Is.EquivalentTo(Program.invTableColumns.Select(c => c.ColumnName)));
            Assert.That(Columns("SearchPath"), Is.EquivalentTo(Program.spTableColumns.Select(c => c.ColumnName)));
            Assert.That(Columns("PurviewResults"), Is.EquivalentTo(Program.prTableColumns.Select(c => c.ColumnName)));
            Assert.That(Columns("ExcludedPaths"), Is.EquivalentTo(Program.excludedColumns.Select(c => c.ColumnName)));
            // Takes the first PstPath column found; the expected pair means it is varchar with a
            // length limit of 1024.
            Assert.That(Db.Rows("SELECT data_type, character_maximum_length FROM information_schema.columns WHERE column_name = 'PstPath'")[0],
                Is.EqualTo(new object[] { "character varying", 1024 }));
        }

        [Test]
        public void ImportResultsUpdatesInventoryAndPurviewResults()
        {
            var form = TestSupport.OpenForm();
            // Two inventory rows are keyed by their upload file names, and a results row already
            // exists for b_2.pst, so the import must insert one results row and update the other.
            Db.Exec("INSERT INTO \"Inventory\" (\"PstPath\", \"AzCopyFileName\") VALUES ('a.pst', 'a_1.pst'), ('b.pst', 'b_2.pst')");
            Db.Exec("INSERT INTO \"PurviewResults\" (\"PSTFilename\", \"ImportStatus\") VALUES ('b_2.pst', 'Queued')");
            string csv = Path.Combine(TestSupport.Work, "results.csv");
            // The second data row has a quoted error text that contains a comma, so the import has
            // to honour CSV quoting rather than split on every comma.
            File.WriteAllLines(csv, new[]
            {
                "PST Filename,Target Mailbox,Import Status,Error,Total Items,Item Imported,Target Folder,Skipped Item Count,Last Failure,Total Item Size,Imported Item Size",
                "a_1.pst,ann@contoso.com,Completed,None,10,10,Imported,0,01/02/2026 03:04:05,2048,2048",
                "b_2.pst,bob@contoso.com,Failed,\"Mailbox full, quota\",5,2,Imported,3,01/03/2026 03:04:05,1024,512",
            });
            // The import handler reads the CSV path from this text box.
            TestSupport.Control<System.Windows.Forms.TextBox>(form, "textBox7").Text = csv;

            TestSupport.Click(form, "button8_Click");
            form.Close();

            var inventory = Db.Rows("SELECT \"PstPath\", \"ImportCompleted\", \"ImportResults\" FROM \"Inventory\" ORDER BY 1");
            // A Completed row gives ImportCompleted the text True and the bare status; a failure
            // keeps False and joins status and error with " - ", with the error's quotes kept.
            Assert.That(inventory[0], Is.EqualTo(new object[] { "a.pst", "True", "Completed" }));
            Assert.That(inventory[1], Is.EqualTo(new object[] { "b.pst", "False", "Failed - \"Mailbox full, quota\"" }));
            var results = Db.Rows("SELECT \"PSTFilename\", \"ImportStatus\", \"TotalItems\", \"SkippedItemCount\" FROM \"PurviewResults\" ORDER BY 1");
            Assert.That(results, Has.Count.EqualTo(2));
            // Counts come back as 64-bit integers, so the expected values are longs.
            Assert.That(results[0], Is.EqualTo(new object[] { "a_1.pst", "Completed", 10L, 0L }));
            Assert.That(results[1], Is.EqualTo(new object[] { "b_2.pst", "Failed", 5L, 3L }), "the existing row is updated");
        }

        // Rules of the T-SQL rewrite that the jobs rest on, through the stand-in's own commands.
        [Test]
        public void RewriteRulesRunOnPostgres()
        {
            TestSupport.OpenForm(setupTables: false);
            var settings = Program.settings;
            // Port 5432, together with the PostgreSQL types asserted below, shows that this
            // SqlConnection reaches the test database; the settings' database name also fills the
            // bracketed three-part table names.
            var connection = new SqlConnection("Trusted_Connection=yes;Server=localhost,5432;database=" + settings.DBName + ";connection timeout=0");
            connection.Open();
            Action<string> run = sql => new SqlCommand(sql, connection).ExecuteNonQuery();

            // A guarded CREATE TABLE in SQL Server form, whose nvarchar(20), nvarchar(MAX),
            // datetime and bigint columns must come out as character varying, text, timestamp
            // without time zone and bigint.
            run("IF  NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + settings.DBName + "].[dbo].[T1]') AND type in (N'U')) BEGIN CREATE TABLE ["
                + settings.DBName + "].[dbo].[T1](  [Name][nvarchar](20) NULL ,  [Body][nvarchar](MAX) NULL ,  [Seen][datetime] NULL ,  [Big][bigint] NULL ) END");
            run("ALTER TABLE [" + settings.DBName + "].[dbo].[T1] ADD Flag bit");
            // Adding Flag a second time must neither fail nor create another column; the assert
            // finds a single Flag, typed boolean from bit.
            run("ALTER TABLE [" + settings.DBName + "].[dbo].[T1] ADD Flag bit");
            Assert.That(Db.Rows("SELECT column_name, data_type FROM information_schema.columns WHERE table_name = 'T1' ORDER BY ordinal_position").Select(r => r[0] + " " + r[1]),
                Is.EqualTo(new[] { "Name character varying", "Body text", "Seen timestamp without time zone", "Big bigint", "Flag boolean" }));

            // An upsert with doubled quotes inside N'' and '' literals, a lower-case column name
            // in WHERE, and GETDATE(). The first run takes the INSERT branch with Big set to 1,
            // and the second finds the row and raises Big to 2.
            string upsert = "IF NOT EXISTS(SELECT * FROM T1 WHERE name = N'it''s') INSERT INTO T1(Name, Big, Seen) VALUES ('it''s', 1, GETDATE()) ELSE UPDATE T1 SET Big = Big + 1 WHERE Name = 'it''s'";
            run(upsert);
            run(upsert);
            // "x" sorts after "it's", so the ordered TOP 1 read returns "it's" and must stop
            // before reaching "x".
            run("IF NOT EXISTS(SELECT * FROM T1 WHERE Name = 'x') INSERT INTO T1(Name) VALUES ('x')");
            var reader = new SqlCommand("SELECT TOP 1 Name, Big FROM [T1] ORDER BY Name", connection).ExecuteReader();
            Assert.That(reader.Read(), Is.True);
            Assert.That(reader.GetFieldValue<string>(reader.GetOrdinal("Name")), Is.EqualTo("it's"));
            Assert.That(reader["Big"], Is.EqualTo(2L), "the ELSE branch updates");
            Assert.That(reader.Read(), Is.False, "TOP 1 limits the rows");
            reader.Close();

            // A blank command text raises InvalidOperationException on ExecuteReader, and a query
            // on a table that does not exist must surface as an exception.
            Assert.Throws<InvalidOperationException>(() => new SqlCommand(" ", connection).ExecuteReader());
            Assert.That(() => run("SELECT * FROM Missing"), Throws.Exception);
            connection.Close();
        }
    }
}
