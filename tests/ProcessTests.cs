/*
 * Tests the form's PST processing, removal and the private copy, scan and upload helpers. Each
 * test gets a fresh Form1 and empty database from TestSupport.OpenForm, then seeds Inventory rows
 * through Row. It then runs a click handler by reflection and waits for the background worker.
 * Last, it checks the database through Db, the files on disk and the form's controls. Private
 * helpers are called through Call, whose argument array also carries back the values of
 * by-reference parameters.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

namespace PSTMigrator.Tests
{
    public class ProcessTests
    {
        /// <summary>
        /// Mailbox lines with no "damaged item" line; b.pst adds one and its scan results are then
        /// expected to report errors.
        /// </summary>
        private static readonly string[] Clean = { "folder: Top", "message: receivedby=a@contoso.com" };

        /// <summary>
        /// Deletes any earlier folder of that name first, so each test starts from an empty
        /// directory under the shared work folder.
        /// </summary>
        private static string Folder(string name)
        {
            string path = Path.Combine(TestSupport.Work, name);
            if (Directory.Exists(path)) Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Both optional parts are appended after "PstPath", so each must begin with a comma:
        /// Row(p, ", \"ImportCompleted\"", ", 'True'") gives ("PstPath", "ImportCompleted") VALUES
        /// ('p', 'True').
        /// </summary>
        private static void Row(string path, string columns = "", string values = "") =>
            Db.Exec("INSERT INTO \"Inventory\" (\"PstPath\"" + columns + ") VALUES ('" + path + "'" + values + ")");

        [Test]
        public void ProcessPstsCopiesScansRenamesUploadsAndCleansUp()
        {
            var form = TestSupport.OpenForm();
            // The tool settings are bare names, so the form resolves them the way it starts any
            // program; the upload target follows from the account host and container in the SAS
            // URL.
            string src = Folder("process-src"), local = Folder("process-local");
            Program.settings.LocalProcessingFolder = local;
            Program.settings.ScanPSTExePath = "scanpst";
            Program.settings.AzCopyExePath = "azcopy";
            Program.settings.AzSasKey = "https://account.blob.core.windows.net/pst?sv=2024&sig=abc";
            TestSupport.Mailbox(Path.Combine(src, "a.pst"), Clean);
            TestSupport.Mailbox(Path.Combine(src, "b.pst"), "folder: Top", "damaged item", "message: sender=b@contoso.com");
            // "gone" gets a row but no file, and the row for licensed.pst also sets TopSentSMTP;
            // the assertions expect neither of them to be uploaded.
            TestSupport.Mailbox(Path.Combine(src, "licensed.pst"), Clean);
            // Paths as the Inventory writes them, with the system's own separator.
            foreach (string name in new[] { "a", "b", "gone" }) Row(Path.Combine(src, name + ".pst"));
            Row(Path.Combine(src, "licensed.pst"), ", \"TopSentSMTP\"", ", 'x@contoso.com'");
            // The query in textBox2 picks the rows to process; AzCopyCompleted IS NULL matches all
            // four seeded rows.
            TestSupport.Control<TextBox>(form, "textBox2").Text = "SELECT * FROM Inventory WHERE AzCopyCompleted IS NULL";

            TestSupport.Click(form, "button4_Click");
            // button4 starts backgroundWorker2, and WaitFor pumps messages until it has finished
            // every row.
            TestSupport.WaitFor(form, "backgroundWorker2");

            // Keyed by file name without extension: a, b, gone, licensed; columns 0 to 5 follow
            // the SELECT order, and flags come back as the strings "True" and "False".
            var rows = Db.Rows("SELECT \"PstPath\", \"SourceExists\", \"ScanPSTCompleted\", \"AZCopyCompleted\", \"AzCopyFileName\", \"SCANPSTResults\" FROM \"Inventory\" ORDER BY 1")
                .ToDictionary(r => Path.GetFileNameWithoutExtension((string)r[0]));
            // The upload directory set through the environment in TestSupport.Start, then the
            // URL's host and container as subfolders.
            string container = Path.Combine(TestSupport.Work, "azure", "account.blob.core.windows.net", "pst");
            foreach (string name in new[] { "a", "b" })
            {
                Assert.That(rows[name].Skip(2).Take(2), Is.EqualTo(new[] { "True", "True" }), name);
                // The uploaded name is the source name, an underscore, 32 lowercase hex digits and
                // ".pst", for example "a_" plus 32 hex digits plus ".pst".
                Assert.That((string)rows[name][4], Does.Match("^" + name + "_[0-9a-f]{32}\\.pst$"));
                // The uploaded blob starts with the mailbox header, so it is the mailbox copy
                // itself.
                Assert.That(File.ReadAllText(Path.Combine(container, (string)rows[name][4])), Does.StartWith("PST-MAILBOX"));
            }
            Assert.That(rows["b"][5], Does.Contain("Errors were found").And.Contain("No errors were found"), "b.pst is repaired, then rescanned");
            Assert.That(rows["gone"][1], Is.EqualTo("False"));
            Assert.That(rows["gone"][3], Is.Null);
            Assert.That(rows["licensed"][3], Is.Null);
            Assert.That(TestSupport.Control<RichTextBox>(form, "richTextBox2").Text, Does.Contain("License not found. " + Path.Combine(src, "licensed.pst")));
            // Working copies in the local processing folder must be removed once each file is
            // done.
            Assert.That(Directory.GetFiles(local), Is.Empty);
        }

        [Test]
        public void ProcessPressedWhileAStoppedWorkerFinishesLeavesItStopped()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            // Stop was pressed and the worker is still finishing its current file.
            typeof(Form1).GetField("bw2Running", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            Program.pstProcessing = false;

            // Answer must be set up before Click, because the dialog is modal and Click does not
            // return until it is closed.
            TestSupport.Answer(dialog => TestSupport.Press(dialog, "OK"));
            TestSupport.Click(form, "button4_Click");

            Assert.That(Program.pstProcessing, Is.False, "the stopped worker must not carry on");
            // The button keeps its idle caption, so no new run was started.
            Assert.That(TestSupport.Control<Button>(form, "button4").Text, Is.EqualTo("Process PSTs"));
        }

        [Test]
        public void RemovalDeletesImportedFilesOnlyAfterYes()
        {
            var form = TestSupport.OpenForm();
            string src = Folder("removal");
            foreach (string name in new[] { "a", "b" })
            {
                TestSupport.Mailbox(Path.Combine(src, name + ".pst"), Clean);
                Row(Path.Combine(src, name + ".pst"), ", \"ImportCompleted\"", ", 'True'");
            }
            TestSupport.Control<TextBox>(form, "textBox8").Text = "SELECT * FROM Inventory WHERE ImportCompleted = 'True'";

            // Answering No must leave both files and every DeletionCompleted value untouched; the
            // Yes run below must then delete both files.
            TestSupport.Answer(dialog => TestSupport.Press(dialog, "No"));
            TestSupport.Click(form, "button12_Click");
            TestSupport.WaitFor(form, "backgroundWorker3");
            Assert.That(Directory.GetFiles(src), Has.Length.EqualTo(2));
            Assert.That(Db.Rows("SELECT \"DeletionCompleted\" FROM \"Inventory\"").Select(r => r[0]), Is.All.Null);

            TestSupport.Answer(dialog => TestSupport.Press(dialog, "Yes"));
            TestSupport.Click(form, "button12_Click");
            TestSupport.WaitFor(form, "backgroundWorker3");
            Assert.That(Directory.GetFiles(src), Is.Empty);
            Assert.That(Db.Rows("SELECT \"DeletionCompleted\" FROM \"Inventory\"").Select(r => r[0]), Is.All.EqualTo("True"));
        }

        /// <summary>
        /// Calls a private instance method by name. Reflection writes ref and out results back into
        /// the args array, which the ScanPST and RunAzCopy tests read.
        /// </summary>
        private static object Call(Form1 form, string method, params object[] args) =>
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);

        [Test]
        public void CopyFileByRobocopyOrDotNetReportsFailures()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            string src = Folder("copy-src"), dest = Path.Combine(Folder("copy-dest"), "in");
            TestSupport.Mailbox(Path.Combine(src, "a.pst"), Clean);

            // Arguments are source path, destination folder, destination name, then two flags: the
            // first selects robocopy and the second selects a .NET move, as the messages below
            // show.
            Assert.That(Call(form, "CopyFile", src + "\\a.pst", dest, "a.pst", true, false), Is.True);
            Assert.That(File.Exists(Path.Combine(dest, "a.pst")), Is.True);
            Assert.That(Call(form, "CopyFile", src + "\\a.pst", dest, "a.pst", true, false), Is.True, "robocopy exit 0: already there");
            Assert.That(Call(form, "CopyFile", src + "-missing\\a.pst", dest, "a.pst", true, false), Is.False, "robocopy exit 16");
            // The source folder exists but holds no such file, so robocopy copies nothing and
            // CopyFile reports failure.
            Assert.That(Call(form, "CopyFile", src + "\\none.pst", dest, "none.pst", true, false), Is.False, "robocopy copied nothing");
            Assert.That(Call(form, "CopyFile", src + "\\a.pst", dest, "b.pst", false, true), Is.True);
            Assert.That(File.Exists(Path.Combine(dest, "b.pst")) && !File.Exists(Path.Combine(src, "a.pst")), Is.True, ".NET move");
            // The move above removed a.pst from the source, so the plain .NET copy now has nothing
            // to copy.
            Assert.That(Call(form, "CopyFile", src + "\\a.pst", dest, "a.pst", false, false), Is.False, "source gone");
        }

        [Test]
        public void ScanPstStopsAtTheRescanLimit()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            string file = Path.Combine(Folder("scan"), "bad.pst");
            File.WriteAllText(file, "no mailbox header");
            // The last element is the rescan limit of 3. Element 6 is the results text, filled in
            // through a by-reference parameter.
            var args = new object[] { file, "scanpst", "bad.pst", false, file + ".bak", true, "", 3 };

            Assert.That(Call(form, "ScanPST", args), Is.False);
            // A file without the mailbox header fails every pass, so the limit of 3 gives exactly
            // three "Errors were found" entries.
            Assert.That(Regex.Matches((string)args[6], "Errors were found").Count, Is.EqualTo(3));
            args[1] = Path.Combine(TestSupport.Work, "no-such-scanpst");
            // The same args are reused with a path that does not exist, so the tool cannot start.
            Assert.That(Call(form, "ScanPST", args), Is.False, "a tool that can't start");
        }

        [Test]
        public void RunAzCopyGivesTheExitCodeOfAFailedUpload()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            // The last element starts at 99 so the assertion sees the exit code RunAzCopy writes
            // back, not a leftover value.
            var args = new object[] { "azcopy", Path.Combine(TestSupport.Work, "missing.pst"), "https://account.blob.core.windows.net/pst?sig=x", 99 };

            // True means the process ran; uploading a missing file still makes it exit with code
            // 1.
            Assert.That(Call(form, "RunAzCopy", args), Is.True);
            Assert.That(args[3], Is.EqualTo(1));
            args[0] = Path.Combine(TestSupport.Work, "no-such-azcopy");
            Assert.That(Call(form, "RunAzCopy", args), Is.False);
        }
    }
}
