/*
 * Sets up the database tables the migrator uses and runs the path inventory behind the main form.
 * The setup button saves settings and then builds four SQL Server tables, each from a column list
 * held on Program. For each table it issues a CREATE TABLE guarded by a sys.objects check, reads
 * INFORMATION_SCHEMA to flag the columns that already exist, and sends an ALTER TABLE ADD for each
 * column still unflagged. Another button copies path values from column A of a chosen spreadsheet
 * into SearchPath. The inventory button stores the query text in settings and starts
 * backgroundWorker1, which reads paths, skips excluded ones, passes each to ProcessFile or
 * ProcessDir and marks it complete in SearchPath. Program.invRunning and bw1Running are shared
 * between the UI thread and the worker, both to stop a run and to refuse a second one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// InitializeBackgroundWorker attaches the three workers' DoWork, RunWorkerCompleted and
        /// ProgressChanged handlers; backgroundWorker1 runs the inventory in this file.
        /// </summary>
        private BackgroundWorker backgroundWorker1;
        private BackgroundWorker backgroundWorker2;
        private BackgroundWorker backgroundWorker3;
        /// <summary>
        /// These hold a button's back colour from before a run turned it red, so a stop can put it
        /// back; button3_Click saves and restores lastButton3Color. Being static, each value is
        /// shared by every instance of the form.
        /// </summary>
        private static Color lastButton3Color;
        private static Color lastButton4Color;
        private static Color lastButton12Color;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage5;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button SetupTables;
        private Button button1;
        private Button button2;
        private Button button3;
        private TextBox textBox1;
        private Label label1;
        private RichTextBox richTextBox1;
        private TabPage tabPage4;
        private PropertyGrid propertyGrid1;
        private TableLayoutPanel tableLayoutPanel3;
        private Button button4;
        private Label label2;
        private TextBox textBox2;
        private RichTextBox richTextBox2;
        private Button button5;
        private TabPage tabPage6;
        private RichTextBox richTextBox3;
        private TabPage tabPage7;
        private TableLayoutPanel tableLayoutPanel4;
        private Label label3;
        private TextBox textBox3;
        private Button button6;
        private FileSystemWatcher fileSystemWatcher1;
        private TextBox textBox4;
        private OpenFileDialog openFileDialog1;
        private TableLayoutPanel tableLayoutPanel5;
        private TabPage tabPage8;
        private Button button8;
        private TableLayoutPanel tableLayoutPanel6;
        private TextBox textBox5;
        private Button button9;
        private TableLayoutPanel tableLayoutPanel8;
        private TextBox textBox7;
        private Button button11;
        private TableLayoutPanel tableLayoutPanel7;
        private TextBox textBox6;
        private Button button10;
        private TableLayoutPanel tableLayoutPanel9;
        private Label label4;
        private TextBox textBox8;
        private RichTextBox richTextBox4;
        private Button button12;
        private TableLayoutPanel tableLayoutPanel10;
        private Label label5;
        private TextBox textBox9;
        private Button button13;
        private RichTextBox richTextBox5;
        private Button button15;
        private TableLayoutPanel tableLayoutPanel12;
        private Button button16;
        private TableLayoutPanel tableLayoutPanel11;
        private TableLayoutPanel tableLayoutPanel13;
        private Button button14;
        private Button button7;
        private IContainer components = null;

        #region Constructor
        /// <summary>
        /// The constructor builds the designer controls, then the custom ones, then wires the
        /// worker events. If wiring throws, the message goes to the main log file and the form
        /// still opens.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            CustomInitializeComponent();

            try
            {   
                // The worker fields must already hold instances here, because adding a handler
                // through a null field throws.
                InitializeBackgroundWorker();
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.LogFilePath, "Error initializing background worker.", ex.Message, 0);
            }
        }
        #endregion

        #region PST Search Page Methods
        /// <summary>
        /// Settings are written through Program.WriteRegSettings, and then the four tables are
        /// built in turn, each on its own connection. Nothing here catches exceptions, so a failure
        /// in one builder ends the click and the tables after it are not built.
        /// </summary>
        private void SetupTables_Click(object sender, EventArgs e)
        {
            Program.WriteRegSettings();
            BuildInventoryTable();
            BuildSearchPathTable();
            BuildPurviewResultsTable();
            BuildExcludedPathsTable();
        }

        /// <summary>
        /// Show opens the column form modelessly, so this form stays usable while it is open.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            AddSQLColumn AddSQLColformInst = new AddSQLColumn();
            AddSQLColformInst.Show();
        }

        /// <summary>
        /// The user picks a workbook, which opens in a visible Excel window. The method then walks
        /// down from A1 of the active sheet and inserts each cell's text into SearchPath unless
        /// that exact path is already there. The walk stops at the first empty cell.
        /// </summary>
        private void Button2_Click(object sender, EventArgs e)
        {
            String filenm = "";
            using (OpenFileDialog inputxlsDialog = new OpenFileDialog())
            {
                // The dialog keeps reopening until a file name is chosen; Cancel or Abort leaves
                // filenm empty.
                while (filenm.Length < 2)
                {
                    if (filenm.Length > 3) { break; }
                    DialogResult result = inputxlsDialog.ShowDialog();
                    if (result == DialogResult.OK && !String.IsNullOrWhiteSpace(inputxlsDialog.FileName))
                    {
                        filenm = inputxlsDialog.FileName;
                    }
                    if (result == DialogResult.Abort | result == DialogResult.Cancel)
                    { break; }

                }

            }

            // A cancelled dialog leaves the empty string, so the click ends here without starting
            // Excel.
            if (filenm.Length > 2)
            {
                // Excel is driven through COM interop, and the sheet used is whichever sheet is
                // active once the workbook opens.
                Microsoft.Office.Interop.Excel.Application oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                Microsoft.Office.Interop.Excel.Workbook oWB;
                Microsoft.Office.Interop.Excel._Worksheet oSheet;


                //Open the Excel file
                oWB = oXL.Workbooks.Open(filenm, 0, false, 5, "", "", false, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "",
                                                                 true, false, 0, true, false, false);
                oXL.Visible = true;
                oXL.WindowState = Microsoft.Office.Interop.Excel.XlWindowState.xlNormal;
                oSheet = (Microsoft.Office.Interop.Excel._Worksheet)oWB.ActiveSheet;



                // Activating A1 makes it the ActiveCell that the loop reads and then moves down
                // one row at a time, so the paths must start at A1 and have no blank cell before
                // the last one.
                oSheet.get_Range("A1", Type.Missing).Activate();
                SQL SQLupd = new SQL(Program.settings.DBServer, Program.settings.DBName);
                try
                {
                    SQLupd.ODB_OpenConnection();

                    // REPLACESTRING appears twice, and Replace swaps both copies for the cell text
                    // with its single quotes doubled. For example, \\host\team's\box.pst becomes
                    // 'team''s' inside both the existence check and the insert.
                    string nsql = "IF NOT EXISTS(SELECT * FROM SearchPath WHERE Path = 'REPLACESTRING') INSERT INTO SearchPath(Path) VALUES ('REPLACESTRING')";
                    while (oXL.ActiveCell.get_Value(Missing.Value) != null)
                    {

                        // A failed insert is logged to the main log file, and the walk goes on to
                        // the next row.
                        try
                        {
                            SQLupd.Ex_NonQuery(nsql.Replace("REPLACESTRING", oXL.ActiveCell.get_Value(Missing.Value).ToString().Replace("'", "''")));
                        }
                        catch (Exception ex)
                        {
                            Program.WriteLogEntry(Program.settings.LogFilePath, "Error querying DB with data from sheet.", ex.Message, 0);
                        }
                        // Selecting the cell one row down makes it the ActiveCell that the while
                        // condition tests next.
                        oXL.ActiveCell.get_Offset(1, 0).Select();

                    }
                }
                finally
                {
                    // Excel is closed after every row has been read, and so is the SQL connection;
                    // an exception thrown outside the per-row catch closes both as well.
                    oXL.Quit();
                    SQLupd.ODB_CloseConnection();
                }
            }
        }

        /// <summary>
        /// dbo.Inventory is created in the configured database if no user table of that name
        /// exists, with one nullable column for each entry of Program.invTableColumns. Any listed
        /// column that the live table lacks is then added. The three builders after this one follow
        /// the same steps with their own table and column list.
        /// </summary>
        private static void BuildInventoryTable()
        {
            // The CREATE sits inside IF NOT EXISTS ... BEGIN, so the text built below has to
            // finish with ') END'. Type 'U' limits the existence match to user tables.
            string invsql = "IF  NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + Program.settings.DBName + "].[dbo].[Inventory]') AND type in (N'U')) BEGIN CREATE TABLE [" + Program.settings.DBName + "].[dbo].[Inventory]( ";
            foreach (InventoryColumns ic in Program.invTableColumns)
            {
                // Only nvarchar gets a length. For example, name Path, class nvarchar and length
                // 400 give [Path][nvarchar](400) NULL, while datetime or any other class gives
                // [Name][class] NULL.
                switch (ic.ColumnClass)
                {
                    case "nvarchar":
                        invsql = invsql + " [" + ic.ColumnName + "][" + ic.ColumnClass + "](" + ic.ColumnLength + ") NULL ";
                        break;

                    case "datetime":
                        invsql = invsql + " [" + ic.ColumnName + "][" + ic.ColumnClass + "] NULL ";
                        break;

                    default:
                        invsql = invsql + " [" + ic.ColumnName + "][" + ic.ColumnClass + "] NULL ";
                        break;
                }

                // The last entry closes both the column list and the IF block, and every other
                // entry is followed by a comma. Last() is compared by reference, so each entry
                // must be a distinct object.
                if (ic == Program.invTableColumns.Last())
                {
                    invsql = invsql + ") END";
                }
                else
                {
                    invsql = invsql + ", ";
                }
            }

            // A single connection carries the create, the column query and every ALTER, and it is
            // closed once the last ALTER has run.
            SQL SQLcon = new SQL(Program.settings.DBServer, Program.settings.DBName);
            SQLcon.ODB_OpenConnection();
            SQLcon.Ex_NonQuery(invsql);
            // This query runs after the create, so the check sees the table whether it was just
            // made or already existed. Only COLUMN_NAME is read from each row.
            string sqlcheckcols = "SELECT COLUMN_NAME,DATA_TYPE FROM [" + Program.settings.DBName + "].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Inventory' ";
            SqlDataReader columnResults = SQLcon.EX_Query(sqlcheckcols);
            while (columnResults.Read())
            {
                // Names are compared with ==, which is case-sensitive. A match sets ColumnFound on
                // the shared column object, and nothing in this method clears the flag, so a later
                // call still sees flags set by an earlier one.
                var icol = Program.invTableColumns.FirstOrDefault(q => q.ColumnName == columnResults.GetFieldValue<String>(0));
                if (icol != null) icol.ColumnFound = true;
            }
            // The reader is closed before any ALTER statement is sent on the same connection
            // object.
            columnResults.Close();
            // Where is lazy, so it is evaluated once by Any and again by the foreach. Nothing in
            // between changes ColumnFound, so both passes see the same set.
            var missingInvCols = Program.invTableColumns.Where(s => !s.ColumnFound);
            if (missingInvCols.Any())
            {
                foreach (var c in missingInvCols)
                {
                    string columnsql = "";
                    switch (c.ColumnClass)
                    {
                        case "nvarchar":
                            // For example, an nvarchar column named Owner with length 256 produces
                            // ADD Owner nvarchar(256 ), with the name unbracketed and no NULL
                            // clause, unlike the CREATE text.
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[Inventory] ADD " + c.ColumnName + " " + c.ColumnClass + "(" + c.ColumnLength + " )";
                            break;

                        case "datetime":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[Inventory] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;

                        default:
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[Inventory] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;
                    }
                    SQLcon.Ex_NonQuery(columnsql);
                }
            }
            SQLcon.ODB_CloseConnection();
        }

        /// <summary>
        /// This builder follows the steps of BuildInventoryTable for dbo.SearchPath and
        /// Program.spTableColumns. The inserts and updates in this file need Path, SearchCompleted
        /// and SearchCompletedTimeStamp to exist in this table.
        /// </summary>
        private static void BuildSearchPathTable()
        {
            string pathsql = "IF  NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + Program.settings.DBName + "].[dbo].[SearchPath]') AND type in (N'U')) BEGIN CREATE TABLE [" + Program.settings.DBName + "].[dbo].[SearchPath]( ";
            foreach (SearchPathColumn pc in Program.spTableColumns)
            {
                switch (pc.ColumnClass)
                {
                    case "nvarchar":
                        pathsql = pathsql + " [" + pc.ColumnName + "][" + pc.ColumnClass + "](" + pc.ColumnLength + ") NULL ";
                        break;

                    case "datetime":
                        pathsql = pathsql + " [" + pc.ColumnName + "][" + pc.ColumnClass + "] NULL ";
                        break;

                    default:
                        pathsql = pathsql + " [" + pc.ColumnName + "][" + pc.ColumnClass + "] NULL ";
                        break;
                }

                if (pc == Program.spTableColumns.Last())
                {
                    pathsql = pathsql + ") END";
                }
                else
                {
                    pathsql = pathsql + ", ";
                }
            }

            // As in the inventory builder, one connection covers the create, the check and the
            // ALTERs.
            SQL SQLcon = new SQL(Program.settings.DBServer, Program.settings.DBName);
            SQLcon.ODB_OpenConnection();
            SQLcon.Ex_NonQuery(pathsql);
            string sqlcheckcols = "SELECT COLUMN_NAME,DATA_TYPE FROM [" + Program.settings.DBName + "].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'SearchPath' ";
            SqlDataReader columnSPResults = SQLcon.EX_Query(sqlcheckcols);
            while (columnSPResults.Read())
            {
                var spcol = Program.spTableColumns.FirstOrDefault(q => q.ColumnName == columnSPResults.GetFieldValue<String>(0));
                if (spcol != null) spcol.ColumnFound = true;
            }
            columnSPResults.Close();


            // These are the listed SearchPath columns that no row of the INFORMATION_SCHEMA result
            // matched by name.
            var missingPathCols = Program.spTableColumns.Where(s => !s.ColumnFound);
            if (missingPathCols.Any())
            {
                foreach (var c in missingPathCols)
                {
                    string columnsql = "";
                    switch (c.ColumnClass)
                    {
                        case "nvarchar":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[SearchPath] ADD " + c.ColumnName + " " + c.ColumnClass + "(" + c.ColumnLength + " )";
                            break;

                        case "datetime":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[SearchPath] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;

                        default:
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[SearchPath] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;
                    }
                    SQLcon.Ex_NonQuery(columnsql);
                }
            }

            SQLcon.ODB_CloseConnection();
        }

        /// <summary>
        /// This builder follows the steps of BuildInventoryTable for dbo.PurviewResults and
        /// Program.prTableColumns.
        /// </summary>
        private static void BuildPurviewResultsTable()
        {
            string purviewsql = "IF  NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + Program.settings.DBName + "].[dbo].[PurviewResults]') AND type in (N'U')) BEGIN CREATE TABLE [" + Program.settings.DBName + "].[dbo].[PurviewResults]( ";
            foreach (PurviewResultColumn pr in Program.prTableColumns)
            {
                switch (pr.ColumnClass)
                {
                    case "nvarchar":
                        purviewsql = purviewsql + " [" + pr.ColumnName + "][" + pr.ColumnClass + "](" + pr.ColumnLength + ") NULL ";
                        break;

                    case "datetime":
                        purviewsql = purviewsql + " [" + pr.ColumnName + "][" + pr.ColumnClass + "] NULL ";
                        break;

                    default:
                        purviewsql = purviewsql + " [" + pr.ColumnName + "][" + pr.ColumnClass + "] NULL ";
                        break;
                }

                if (pr == Program.prTableColumns.Last())
                {
                    purviewsql = purviewsql + ") END";
                }
                else
                {
                    purviewsql = purviewsql + ", ";
                }
            }
            SQL SQLcon = new SQL(Program.settings.DBServer, Program.settings.DBName);
            SQLcon.ODB_OpenConnection();
            SQLcon.Ex_NonQuery(purviewsql);


            string sqlcheckcols = "SELECT COLUMN_NAME,DATA_TYPE FROM [" + Program.settings.DBName + "].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'PurviewResults' ";
            SqlDataReader columnPRResults = SQLcon.EX_Query(sqlcheckcols);
            while (columnPRResults.Read())
            {
                var prcol = Program.prTableColumns.FirstOrDefault(q => q.ColumnName == columnPRResults.GetFieldValue<String>(0));
                if (prcol != null) prcol.ColumnFound = true;
            }
            columnPRResults.Close();
            // These are the PurviewResults columns still unflagged after the name check above.
            var missingprcols = Program.prTableColumns.Where(s => !s.ColumnFound);
            if (missingprcols.Any())
            {
                foreach (var c in missingprcols)
                {
                    string columnsql = "";
                    switch (c.ColumnClass)
                    {
                        case "nvarchar":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[PurviewResults] ADD " + c.ColumnName + " " + c.ColumnClass + "(" + c.ColumnLength + " )";
                            break;

                        case "datetime":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[PurviewResults] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;

                        default:
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[PurviewResults] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;
                    }
                    SQLcon.Ex_NonQuery(columnsql);
                }
            }
            SQLcon.ODB_CloseConnection();
        }

        /// <summary>
        /// This builder follows the steps of BuildInventoryTable for dbo.ExcludedPaths and
        /// Program.excludedColumns.
        /// </summary>
        private static void BuildExcludedPathsTable()
        {
            string excludedsql = "IF  NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[" + Program.settings.DBName + "].[dbo].[ExcludedPaths]') AND type in (N'U')) BEGIN CREATE TABLE [" + Program.settings.DBName + "].[dbo].[ExcludedPaths]( ";
            foreach (ExcludedColumn ep in Program.excludedColumns)
            {
                switch (ep.ColumnClass)
                {
                    case "nvarchar":
                        excludedsql = excludedsql + " [" + ep.ColumnName + "][" + ep.ColumnClass + "](" + ep.ColumnLength + ") NULL ";
                        break;

                    case "datetime":
                        excludedsql = excludedsql + " [" + ep.ColumnName + "][" + ep.ColumnClass + "] NULL ";
                        break;

                    default:
                        excludedsql = excludedsql + " [" + ep.ColumnName + "][" + ep.ColumnClass + "] NULL ";
                        break;
                }

                if (ep == Program.excludedColumns.Last())
                {
                    excludedsql = excludedsql + ") END";
                }
                else
                {
                    excludedsql = excludedsql + ", ";
                }
            }
            SQL SQLcon = new SQL(Program.settings.DBServer, Program.settings.DBName);
            SQLcon.ODB_OpenConnection();
            SQLcon.Ex_NonQuery(excludedsql);


            string sqlcheckcols = "SELECT COLUMN_NAME,DATA_TYPE FROM [" + Program.settings.DBName + "].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'ExcludedPaths' ";
            SqlDataReader columnEPResults = SQLcon.EX_Query(sqlcheckcols);
            while (columnEPResults.Read())
            {
                var excol = Program.excludedColumns.FirstOrDefault(q => q.ColumnName == columnEPResults.GetFieldValue<String>(0));
                if (excol != null) excol.ColumnFound = true;
            }
            columnEPResults.Close();
            // These are the ExcludedPaths columns still unflagged after the name check above.
            var missingExcludedCols = Program.excludedColumns.Where(s => !s.ColumnFound);
            if (missingExcludedCols.Any())
            {
                foreach (var c in missingExcludedCols)
                {
                    string columnsql = "";
                    switch (c.ColumnClass)
                    {
                        case "nvarchar":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[ExcludedPaths] ADD " + c.ColumnName + " " + c.ColumnClass + "(" + c.ColumnLength + " )";
                            break;

                        case "datetime":
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[ExcludedPaths] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;

                        default:
                            columnsql = "ALTER TABLE [" + Program.settings.DBName + "].[dbo].[ExcludedPaths] ADD " + c.ColumnName + " " + c.ColumnClass;
                            break;
                    }
                    SQLcon.Ex_NonQuery(columnsql);
                }
            }
            SQLcon.ODB_CloseConnection();
        }

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The button works as a toggle driven by its caption. On every click, the text box lines
        /// are joined with a space and stored as Program.settings.InventorySQL, which the worker
        /// runs to get its paths. For example, the lines SELECT Path and FROM SearchPath become
        /// "SELECT Path FROM SearchPath ".
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            string gsql = "";
            // Because lines are joined with spaces rather than newlines, a -- comment on one line
            // also comments out every line after it.
            foreach (string line in textBox1.Lines)
            {
                gsql = gsql + line + " ";
            }

            Program.settings.InventorySQL = gsql;

            // The Run caption means idle, and a click starts a run. The Stop caption means a run
            // was requested, and a click asks it to end.
            if (button3.Text == "Run Inventory")
            {
                button3.ForeColor = Color.Black;
                button3.Text = "Stop Inventory";
                lastButton3Color = button3.BackColor;

                button3.BackColor = Color.Red;
                // A new run starts only once the previous worker has cleared bw1Running, and only
                // then is the run flag set, so a stopped worker that is still finishing its path
                // does not carry on. Otherwise the button is reset and the user is told to wait.
                if (!bw1Running)
                {
                    Program.invRunning = true;
                    backgroundWorker1.RunWorkerAsync();
                }
                else
                {
                    button3.Text = "Run Inventory";
                    button3.BackColor = lastButton3Color;
                    MessageBox.Show("Background worker still working.  Wait for current work to complete before running again.");
                }
            }
            else
            {
                // A stop only clears invRunning, and the worker acts on it at its next check. A
                // path whose processing ends after the stop is not marked complete in SearchPath.
                if (button3.Text == "Stop Inventory")
                {
                    button3.Text = "Run Inventory";
                    button3.BackColor = lastButton3Color;
                    Program.invRunning = false;
                }
            }
        }
        #endregion

        #region Inventory Process
        /// <summary>
        /// Each worker gets its three handlers here; calling this method twice would attach them
        /// twice, and each handler would then run twice per event.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            backgroundWorker2.DoWork += new DoWorkEventHandler(backgroundWorker2_DoWork);
            backgroundWorker2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker2_RunWorkerCompleted);
            backgroundWorker2.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker2_ProgressChanged);
            backgroundWorker3.DoWork += new DoWorkEventHandler(backgroundWorker3_DoWork);
            backgroundWorker3.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker3_RunWorkerCompleted);
            backgroundWorker3.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker3_ProgressChanged);


        }

        /// <summary>
        /// This runs on a worker thread. It loads the excluded paths and runs InventorySQL, keeping
        /// first-column values that are not excluded. Each kept value is then treated as a .PST
        /// file or a directory and recorded in SearchPath. Control updates go through Invoke, which
        /// blocks the worker until the UI thread has run them.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // The flag is set first, so a click during the run sees the worker as busy.
            bw1Running = true;
            // The rename runs before the flag check, so it happens even when invRunning is already
            // false.
            Program.RenameLastLog(Program.settings.InvLogFilePath);

            // If invRunning was cleared after RunWorkerAsync, the worker skips straight to
            // resetting the caption and logging completion.
            if (Program.invRunning)
            {

                ExcludedPathsLoad();
                SQL SQLcon = new SQL(Program.settings.DBServer, Program.settings.DBName);

                this.Invoke((Action)(() =>
                {
                    richTextBox1.Clear();
                    richTextBox1.AppendText("Getting paths to inventory.\r\n");
                }));

                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Getting paths to inventory", "", 0);
                SQLcon.ODB_OpenConnection();
                // Only column 0 of each row is read, whatever else the query returns. A NULL value
                // arrives as DBNull, whose ToString gives an empty string.
                SqlDataReader gs = SQLcon.EX_Query(Program.settings.InventorySQL);
                List<String> gp = new List<String>();

                // Paths are gathered into gp and the reader is closed before any path is
                // processed, so processing and the SearchPath writes happen with no reader open.
                while (gs.Read())
                {
                    if (Program.invRunning)
                    {
                        string gpath = gs.GetValue(0).ToString();
                        // Exclusion is an exact, case-insensitive match on the whole string. With
                        // C:\Mail excluded, c:\mail is dropped but C:\Mail\a.pst is kept by this
                        // test.
                        if (!Program.excludedPaths.Contains(gpath, StringComparer.OrdinalIgnoreCase))
                        {
                            gp.Add(gpath);
                        }
                        else
                        {
                            Program.WriteLogEntry(Program.settings.InvLogFilePath, "Path excluded", gpath, 0);
                        }
                    }
                    else
                    {
                        // A stop during reading ends collection early; the loop below checks
                        // invRunning for each path and so processes none of gp.
                        bw1Running = false;
                        break;
                    }
                }

                gs.Close();

                foreach (String s in gp)
                {
                    if (Program.invRunning)
                    {
                        this.Invoke((Action)(() =>
                        {
                            // richTextMax caps the status box; once the text is longer than that,
                            // the box is wiped with a notice before the next line is added.
                            if (richTextBox1.TextLength > richTextMax)
                            {
                                richTextBox1.Clear();
                                richTextBox1.AppendText("Status window cleared due to reaching maximum length.\r\n");
                            }

                            richTextBox1.AppendText("Processing path " + s + "\r\n");
                        }));
                        Program.WriteLogEntry(Program.settings.InvLogFilePath, "Processing path", s, 0);

                        // A path counts as a file when it has at least six characters and ends in
                        // .pst in any case. C:\x.PST has 8 characters and goes to ProcessFile,
                        // while a.pst has 5 and goes to ProcessDir.
                        if (s.Length >= 6 && s.Substring(s.Length - 4).ToUpper() == ".PST")
                        {
                            if (!Program.excludedPaths.Contains(s, StringComparer.OrdinalIgnoreCase))
                            {

                                // SQLcon is passed by ref, so the callee may replace the object
                                // later used for the SearchPath write and the final close.
                                ProcessFile(s, ref SQLcon);

                            }
                            else
                            {
                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Path excluded", s, 0);
                            }
                        }
                        else
                        {
                            if (!Program.excludedPaths.Contains(s, StringComparer.OrdinalIgnoreCase))
                            {

                                ProcessDir(s, ref SQLcon);
                            }
                            else
                            {
                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Path excluded", s, 0);
                            }
                        }

                        // A path is marked only if the run is still wanted once its processing has
                        // finished.
                        if (Program.invRunning)
                        {

                            // A new path is inserted as completed; an existing row is updated
                            // instead. Quotes are doubled in all three places the path appears.
                            // The timestamp comes from DateTime.Now.ToString(), so its text
                            // follows the machine's culture settings.
                            string sqlstring = "IF NOT EXISTS(SELECT * FROM SearchPath WHERE Path = '" + s.Replace("'", "''") + "') INSERT INTO SearchPath(Path, SearchCompleted, SearchCompletedTimeStamp) VALUES ('" + s.Replace("'", "''") + "', 'TRUE', '" + DateTime.Now.ToString() + "') ELSE UPDATE SearchPath SET SearchCompleted = 'TRUE', SearchCompletedTimeStamp = '" + DateTime.Now.ToString() + "' WHERE Path = '" + s.Replace("'", "''") + "'";

                            // With VerboseLog on, the full statement is written to the inventory
                            // log before it runs.
                            if (Program.settings.VerboseLog)
                            { Program.WriteLogEntry(Program.settings.InvLogFilePath, sqlstring, "", 0); }

                            SQLcon.Ex_NonQuery(sqlstring);
                        }

                    }

                }

                // The flag is cleared whether the list ran out or a stop cut the run short.
                Program.invRunning = false;
                SQLcon.ODB_CloseConnection();
            }

            // This flag is cleared on every path out of DoWork, including when no run was
            // requested.
            bw1Running = false;

            // If the run ended by itself, the caption still reads Stop and is reset here. The
            // colour becomes Transparent rather than the saved lastButton3Color.
            this.Invoke((Action)(() =>
            {
                if (button3.Text == "Stop Inventory")
                {
                    button3.Text = "Run Inventory";
                    button3.BackColor = Color.Transparent;
                    Program.invRunning = false;
                }
            }));

            this.Invoke((Action)(() =>
            {
                richTextBox1.AppendText("Inventory completed.\r\n");
            }));
            Program.WriteLogEntry(Program.settings.InvLogFilePath, "Inventory completed", "", 0);
            // A full garbage collection is forced once the run and its final messages are done.
            GC.Collect();

        }
        #endregion
    }
}
