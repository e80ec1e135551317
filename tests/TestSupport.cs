/*
 * Shared test plumbing. A one-time setup creates a temporary work folder, points two environment
 * variables into it and loads the program's column lists by reflection, and the teardown deletes
 * the folder. The assembly attribute runs tests on an STA thread, which Windows Forms needs.
 * OpenForm gives each test a clean start: it closes old forms, resets static state, replaces the
 * settings and drops the database schema, then shows a new Form1. The other helpers reach private
 * handlers and fields by reflection and pump the message loop while a worker runs or a dialog is
 * answered. Db queries the test database through Npgsql, opening a short-lived connection for each
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

[assembly: Apartment(ApartmentState.STA)]

namespace PSTMigrator.Tests
{
    /// <summary>Settings for the test database and a work folder, the column lists as Main loads them.</summary>
    [SetUpFixture]
    public class TestSupport
    {
        /// <summary>
        /// The temporary folder for this run, set in Start; NewSettings builds its log paths on it,
        /// so it must be set before NewSettings is called.
        /// </summary>
        public static string Work;

        [OneTimeSetUp]
        public void Start()
        {
            // The GUID in the name keeps separate runs from sharing a folder.
            Work = Path.Combine(Path.GetTempPath(), "pstmigrator-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Work);
            // Both folders sit inside Work, so the teardown's recursive delete removes them too.
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_DIR", Path.Combine(Work, "excel"));
            Environment.SetEnvironmentVariable("AZCOPY_STANDIN_DIR", Path.Combine(Work, "azure"));
            // LoadColumnList is private and static; it fills the Program column lists that the
            // SqlTests asserts compare against.
            typeof(Program).GetMethod("LoadColumnList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [OneTimeTearDown]
        public void End() => Directory.Delete(Work, true);

        /// <summary>
        /// PST_TEST_DB overrides the database name, with pstmigrator_test as the default. Db.Open
        /// calls this too, so the form and the direct queries use the same database.
        /// </summary>
        public static Settings NewSettings() => new Settings
        {
            DBServer = "localhost",
            DBName = Environment.GetEnvironmentVariable("PST_TEST_DB") ?? "pstmigrator_test",
            LogFilePath = Path.Combine(Work, "log.tsv"),
            InvLogFilePath = Path.Combine(Work, "inventory-log.tsv"),
            UploadLogFilePath = Path.Combine(Work, "upload-log.tsv"),
        };

        /// <summary>Fresh settings and an empty database, then a shown Form1.</summary>
        public static Form1 OpenForm(bool setupTables = true)
        {
            // ToList copies the open forms first, because closing a form changes
            // Application.OpenForms during the loop.
            foreach (Form1 open in Application.OpenForms.OfType<Form1>().ToList()) open.Close();
            // A worker that ended by an exception leaves its static running flag set; each test starts clear.
            foreach (string flag in new[] { "bw1Running", "bw2Running", "bw3Running" })
                typeof(Form1).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Program.excludedPaths.Clear();
            Program.settings = NewSettings();
            // Dropping the public schema with CASCADE removes every table left by earlier tests,
            // so the new Form1 starts with an empty database.
            Db.Exec("DROP SCHEMA public CASCADE; CREATE SCHEMA public");
            var form = new Form1();
            form.Show();
            // Tests that build their own tables, or check setup themselves, pass false.
            if (setupTables) Click(form, "SetupTables_Click");
            return form;
        }

        /// <summary>
        /// Calls a private instance handler with a null sender and EventArgs.Empty, as a click
        /// would but without the control. Any exception the handler throws comes back wrapped in
        /// TargetInvocationException.
        /// </summary>
        public static void Click(Form1 form, string handler) =>
            typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

        /// <summary>
        /// Reads a private field of the form by name and casts it; a wrong name makes GetField
        /// return null, and the call then fails with NullReferenceException.
        /// </summary>
        public static T Control<T>(Form1 form, string name) =>
            (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>A mailbox file in the PST reader stand-in's form, last written two days ago.</summary>
        public static string Mailbox(string path, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { "PST-MAILBOX" }.Concat(lines));
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-2));
            return path;
        }

        /// <summary>Runs the message loop until the worker is done.</summary>
        public static void WaitFor(Form1 form, string worker)
        {
            var bw = Control<System.ComponentModel.BackgroundWorker>(form, worker);
            // Waits at most two minutes. DoEvents lets the worker's progress and completion events
            // run on this thread, which a plain sleep would block.
            DateTime end = DateTime.Now.AddMinutes(2);
            while (bw.IsBusy && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            // One more DoEvents after the loop handles events posted as the worker finished,
            // before the assert checks it.
            Application.DoEvents();
            Assert.That(bw.IsBusy, Is.False, worker + " did not finish");
        }

        /// <summary>Answers the next dialog that opens (a message box or file dialog) with the action.</summary>
        public static void Answer(Action<Form> action)
        {
            // Must be called before the step that opens the dialog. A modal dialog blocks the
            // caller, and only this timer, ticking inside the dialog's own message loop, can act
            // on it.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Takes the first visible open form that is not a Form1, so any other visible form
                // counts as the dialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is Form1) && f.Visible);
                if (dialog == null) return;
                timer.Stop();
                action(dialog);
            };
            timer.Start();
        }

        /// <summary>Clicks the dialog's button whose text (without the access key) is given.</summary>
        public static void Press(Form dialog, string text) =>
            All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();

        /// <summary>
        /// Walks the control tree depth first, each control followed by its children, so buttons
        /// nested in panels are found too.
        /// </summary>
        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    public static class Db
    {
        /// <summary>
        /// Connects to localhost with the credentials from PGUSER and PGPASSWORD; each Exec or Rows
        /// call opens and disposes its own connection.
        /// </summary>
        private static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = "localhost", Database = TestSupport.NewSettings().DBName,
                Username = Environment.GetEnvironmentVariable("PGUSER"), Password = Environment.GetEnvironmentVariable("PGPASSWORD"),
            }.ConnectionString);
            connection.Open();
            return connection;
        }

        public static void Exec(string sql)
        {
            using (var connection = Open()) using (var cmd = new NpgsqlCommand(sql, connection)) cmd.ExecuteNonQuery();
        }

        public static List<object[]> Rows(string sql)
        {
            var rows = new List<object[]>();
            using (var connection = Open())
            using (var cmd = new NpgsqlCommand(sql, connection))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    // GetValues fills the array in column order, and DBNull values become null so
                    // the asserts can compare plain arrays.
                    rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                }
            return rows;
        }
    }
}
