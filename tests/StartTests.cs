/*
 * Starts the application through its real entry point and checks the main form's tabs, its
 * settings grid, and that settings are read from and written back to the registry. It also checks
 * that the add-column button opens its form and that settings survive an XML round trip. Main runs
 * its own message loop and does not return while the form is open, so the startup test inspects
 * the form from a Windows Forms timer that ticks inside that loop.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

namespace PSTMigrator.Tests
{
    public class StartTests
    {
        [Test]
        public void ProgramStartsWithTabsAndSettingsGridAndSavesSettingsOnClose()
        {
            // Opening and closing a form gives fresh settings; a recognisable InventorySQL is then
            // written to the registry so the later assert can tell that Main loaded it.
            TestSupport.OpenForm(setupTables: false).Close();
            Program.settings.InventorySQL = "SELECT Path FROM SearchPath WHERE SearchCompleted IS NULL";
            Program.WriteRegSettings();
            string[] tabs = null;
            object gridObject = null;
            int[] reportButtonHeights = null;
            var timer = new Timer { Interval = 200 };
            // Polls every 200 ms until Main's Form1 is open, records what the asserts need,
            // changes ReportSQL and closes the form so that Main can return.
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                tabs = TestSupport.Control<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
                gridObject = TestSupport.Control<PropertyGrid>(form, "propertyGrid1").SelectedObject;
                reportButtonHeights = new[] { "button15", "button16" }.Select(b => TestSupport.Control<Button>(form, b).Height).ToArray();
                Program.settings.ReportSQL = "SELECT * FROM Inventory";
                form.Close();
            };
            timer.Start();

            // Main is private and static, so it is called by reflection; this call blocks until
            // the timer closes the form.
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            Assert.That(tabs, Is.EqualTo(new[] { "Welcome", "Settings", "Inventory", "Process PSTs", "Import", "Removal", "Reports" }));
            Assert.That(reportButtonHeights[1], Is.EqualTo(reportButtonHeights[0]), "Load report SQL as high as Save report SQL");
            Assert.That(gridObject, Is.SameAs(Program.settings));
            Assert.That(Program.settings.InventorySQL, Does.StartWith("SELECT Path"), "settings loaded from the registry");
            // Clearing the settings and calling LoadSettings reads them back, so finding the
            // ReportSQL value that was set just before closing shows that closing saved it.
            Program.settings = null;
            typeof(Program).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.That(Program.settings.ReportSQL, Is.EqualTo("SELECT * FROM Inventory"), "settings saved on close");
        }

        [Test]
        public void AddSqlColumnOpensTheColumnForm()
        {
            var form = TestSupport.OpenForm(setupTables: false);

            // The handler leaves the column form open; Single also fails if an earlier test left
            // another one open.
            TestSupport.Click(form, "Button1_Click");

            var columnForm = Application.OpenForms.OfType<AddSQLColumn>().Single();
            Assert.That(columnForm.dataGridView1.Columns.Cast<DataGridViewColumn>().Select(c => c.Name), Is.EqualTo(new[] { "ColumnName", "DataType", "ColumnLength" }));
            columnForm.Close();
        }

        [Test]
        public void SettingsRoundTripThroughXml()
        {
            var settings = TestSupport.NewSettings();
            // The SAS value holds ? and &, and XML must escape the &, so the round trip tests
            // escaping as well as a number and a flag.
            settings.AzSasKey = "https://account.blob.core.windows.net/container?sig=a&b";
            settings.ScanPSTRescanCount = 3;
            settings.UseRobocopy = true;
            var xml = new XML_Tasks();

            Settings back = xml.DeSerializeSettings(xml.SerializeObject(settings));

            Assert.That(back.AzSasKey, Is.EqualTo(settings.AzSasKey));
            Assert.That(back.ScanPSTRescanCount, Is.EqualTo(3));
            Assert.That(back.UseRobocopy, Is.True);
            Assert.That(back.DBName, Is.EqualTo(settings.DBName));
        }
    }
}
