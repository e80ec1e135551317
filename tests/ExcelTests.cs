/*
 * NUnit tests of importing search paths from a sheet, writing a report query's result into a new
 * workbook, and saving and loading the report SQL. Each test opens the form and sets up the
 * database or a file. It gives TestSupport.Answer the steps for a dialog before the click that
 * brings that dialog up, and then checks the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

namespace PSTMigrator.Tests
{
    public class ExcelTests
    {
        /// <summary>Types the file name into the next file dialog and presses its button.</summary>
        private static void ChooseFile(string path, string button) => TestSupport.Answer(dialog =>
        {
            // Takes the first control whose type is exactly ComboBox, not a derived one, and whose
            // style accepts typed text; the path is written there.
            TestSupport.All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            TestSupport.Press(dialog, button);
        });

        [Test]
        public void ImportSearchPathsAddsEachNewPathOnce()
        {
            var form = TestSupport.OpenForm();
            Db.Exec("INSERT INTO \"SearchPath\" (\"Path\") VALUES ('\\\\server\\share\\old')");
            string sheet = Path.Combine(TestSupport.Work, "paths.csv");
            File.WriteAllLines(sheet, new[] { "\\\\server\\share\\old", "\\\\server\\share\\new", "\"\\\\server\\O'Brien, Pat\"", "", "\\\\server\\after-gap" });

            ChooseFile(sheet, "Open");
            TestSupport.Click(form, "Button2_Click");

            // Three paths are expected. The quoted cell arrives unquoted with its comma and
            // apostrophe, and the old path appears once. The path after the blank fourth row is
            // missing, so the import ends at the first empty cell.
            Assert.That(Db.Rows("SELECT \"Path\" FROM \"SearchPath\" ORDER BY 1").Select(r => r[0]),
                Is.EqualTo(new[] { "\\\\server\\O'Brien, Pat", "\\\\server\\share\\new", "\\\\server\\share\\old" }));
        }

        [Test]
        public void ReportWritesHeaderAndRowsIntoTheWorkbook()
        {
            var form = TestSupport.OpenForm();
            Db.Exec("INSERT INTO \"Inventory\" (\"PstPath\", \"LastFileSize\") VALUES ('c:\\a.pst', 100), ('c:\\b, \"x\".pst', NULL)");
            string folder = Environment.GetEnvironmentVariable("EXCEL_STANDIN_DIR");
            // With the folder gone, Workbooks.Add finds no Book1.csv, so the report lands in
            // Book1.csv.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            TestSupport.Control<TextBox>(form, "textBox9").Text = "SELECT PstPath, LastFileSize\r\nFROM Inventory ORDER BY PstPath";

            TestSupport.Click(form, "button13_Click");

            // The header keeps the columns' created case because the bare names in the SQL are
            // quoted in that case. The second path holds a comma and quotes, so Worksheet.Save
            // writes it quoted with each quote doubled, and its NULL size leaves the field after
            // the last comma empty.
            Assert.That(File.ReadAllLines(Path.Combine(folder, "Book1.csv")),
                Is.EqualTo(new[] { "\"PstPath\",\"LastFileSize\"", "\"c:\\a.pst\",\"100\"", "\"c:\\b, \"\"x\"\".pst\"," }));
            Assert.That(TestSupport.Control<RichTextBox>(form, "richTextBox5").Text, Does.Contain("Finished Report."));
        }

        [Test]
        public void EmptyReportSqlWritesNoWorkbook()
        {
            var form = TestSupport.OpenForm();
            string folder = Environment.GetEnvironmentVariable("EXCEL_STANDIN_DIR");
            // Workbooks.Add creates this folder, so its absence after the click shows that no
            // workbook was made.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            TestSupport.Control<TextBox>(form, "textBox9").Text = "";

            TestSupport.Click(form, "button13_Click");

            Assert.That(Directory.Exists(folder), Is.False);
            Assert.That(TestSupport.Control<RichTextBox>(form, "richTextBox5").Text, Does.Not.Contain("Finished Report."));
        }

        [Test]
        public void ReportSqlSavesToAndLoadsFromAFileAndCancelKeepsIt()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            var sqlBox = TestSupport.Control<TextBox>(form, "textBox9");
            string file = Path.Combine(TestSupport.Work, "report.sql");
            sqlBox.Text = "SELECT * FROM Inventory";

            ChooseFile(file, "Save");
            TestSupport.Click(form, "button15_Click");
            sqlBox.Text = "changed";
            ChooseFile(file, "Open");
            TestSupport.Click(form, "button16_Click");
            Assert.That(sqlBox.Text, Is.EqualTo("SELECT * FROM Inventory"));

            // Cancelling the open dialog must leave the loaded text in place rather than clear or
            // replace it.
            TestSupport.Answer(dialog => TestSupport.Press(dialog, "Cancel"));
            TestSupport.Click(form, "button16_Click");
            Assert.That(sqlBox.Text, Is.EqualTo("SELECT * FROM Inventory"));
        }
    }
}
