/*
 * Part of the main form. It creates the three background workers, binds the shared settings object
 * to the property grid, and copies saved query text and last-used paths into the text boxes. It
 * also writes report progress lines into one rich text box.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PST_Migrator_for_MS_Process {
    public partial class Form1 : Form {
        private void CustomInitializeComponent() {
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker2 = new BackgroundWorker();
            backgroundWorker3 = new BackgroundWorker();

            propertyGrid1.SelectedObject = Program.settings;
            if (textBox1.Text != Program.settings.InventorySQL && Program.settings.InventorySQL.Length > 5) { textBox1.Text = Program.settings.InventorySQL; };
            if (textBox2.Text != Program.settings.ProcessPSTsSQL && Program.settings.ProcessPSTsSQL.Length > 5) { textBox2.Text = Program.settings.ProcessPSTsSQL; };
            if (textBox8.Text != Program.settings.RemovalSQL && Program.settings.RemovalSQL.Length > 5) { textBox8.Text = Program.settings.RemovalSQL; };
            if (textBox9.Text != Program.settings.ReportSQL && Program.settings.ReportSQL.Length > 5) { textBox9.Text = Program.settings.ReportSQL; };
            richTextBox3.Rtf = Properties.Resources.Welcome;
            textBox4.Text = Program.settings.LastImportFilePath; textBox7.Text = Program.settings.LastResultsFile;
        }

        private static bool bw1Running = false; private static bool bw2Running = false; private static bool bw3Running = false;

        private static int richTextMax = 2040109464;

        /// <summary>
        /// The other Report methods only append, so call this first in each report run.
        /// </summary>
        private void ReportStarting() {
            // reset textbox before starting
            richTextBox5.Clear();
            richTextBox5.AppendText("Starting report creation.\r\n");
        }

        private void ReportConnecting() {
            richTextBox5.AppendText("Connecting to SQL server.\r\n");
        }

        private void ReportOpeningExcel() {
            richTextBox5.AppendText("Opening Excel.\r\n");
        }

        private void ReportCreatingHeader() {
            richTextBox5.AppendText("Creating header row.\r\n");
        }

        private void ReportWritingData() {
            richTextBox5.AppendText("Writing data.\r\n");
        }

        private void ReportFinished() {
            richTextBox5.AppendText("Finished Report.\r\n");
        }


    }
}
