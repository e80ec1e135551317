/*
 * Event handlers and helpers for the main form. The results import reads a CSV, maps its header
 * row to column positions, and for each data row updates the matching Inventory record and inserts
 * or updates a PurviewResults record. Other handlers start or stop the PST removal worker through
 * the shared Program.pstRemovalRunning flag and bw3Running field, export the report query to a new
 * Excel workbook, and load, save or pick files for textBox9, textBox7 and textBox4.
 * ExcludedPathsLoad fills the shared Program.excludedPaths list from the database, and FolderName
 * trims a path to its parent folder.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {
        #region UI Events

        /// <summary>
        /// Imports the results CSV named in textBox7 over one SQL connection. The first non-empty
        /// line is the header and every later non-empty line is a data row. Each row is written
        /// with two separate statements, so a failure in one does not stop the other.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            try
            {

                Program.WriteLogEntry(Program.settings.LogFilePath, "Starting import of results file.", "", 10);
                // The whole file is read into memory. A missing or locked file throws here, and
                // the outer catch logs it, so no connection is opened.
                List<string> lines = File.ReadAllLines(textBox7.Text).ToList();

                List<SqlColumn> columns = new List<SqlColumn>();

                SQL sql = new SQL(Program.settings.DBServer, Program.settings.DBName);
                sql.ODB_OpenConnection();

                int linecounter = 1;

                // Splits only on commas that have an even number of double quotes after them,
                // which means commas outside quoted fields. For a,"b,c",d the result is a, "b,c"
                // and d, and the quotes are kept in the values.
                Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                // nextupdate never changes, so only the line where linecounter is 1 is read as the
                // header and every later counted line is read as data.
                int nextupdate = 1;

                foreach (string line in lines)
                {
                    // Empty lines are skipped before the counter is touched, so a blank first line
                    // does not push the header down.
                    if (line.Length > 0)
                    {
                        try
                        {
                            if (linecounter >= nextupdate)
                            {
                                if (linecounter == nextupdate)
                                {
                                    // Apostrophes are doubled before splitting so that each value
                                    // can sit inside a single-quoted SQL literal. Header names get
                                    // the same doubling, and later lookups match them by exact
                                    // text.
                                    string[] splits = CSVParser.Split(line.Replace("'", "''"));

                                    int index = 0;

                                    foreach (string split in splits)
                                    {
                                        // Records each header name with its position. Later
                                        // lookups use First(), so the first of two duplicate names
                                        // wins. If a required name is missing, First() throws and
                                        // the per-line catch logs that row and skips it.
                                        SqlColumn column = new SqlColumn();
                                        column.ColumnName = split;
                                        column.Index = index;
                                        columns.Add(column);
                                        index++;
                                    }
                                }
                                else
                                {
                                    // A data row is split the same way as the header, and each
                                    // field is found by its header's index. A row with fewer
                                    // fields than the header throws on indexing and is logged and
                                    // skipped.
                                    var splits = CSVParser.Split(line.Replace("'", "''"));
                                    var status = splits[columns.Where(a => a.ColumnName == "Import Status").First().Index].ToString();
                                    bool importCompleted = false;
                                    // The check is a case-sensitive substring test, so any status
                                    // that contains Completed sets the flag to true.
                                    if (splits[columns.Where(a => a.ColumnName == "Import Status").First().Index].ToString().Contains("Completed"))
                                    {
                                        importCompleted = true;
                                    }

                                    // The result text is the status, with the Error field appended
                                    // unless that field contains None. Status Failed with error
                                    // Timeout gives "Failed - Timeout", while Failed with None
                                    // gives "Failed".
                                    string error = status;
                                    if (!splits[columns.Where(a => a.ColumnName == "Error").First().Index].ToString().Contains("None"))
                                    {
                                        error = error + " - " + splits[columns.Where(a => a.ColumnName == "Error").First().Index].ToString();
                                    }

                                    // Updates every Inventory row whose AzCopyFileName equals the
                                    // PST Filename field. The boolean is written as True or False,
                                    // and both timestamps use the current culture's DateTime text.
                                    var updateQry = "UPDATE Inventory SET [ImportCompleted] = '" + importCompleted.ToString()
                                        + "', [ImportCompletedTimeStamp] = '" + DateTime.Now.ToString()
                                        + "', [ImportResults] = '" + error
                                        + "', [RecordModified] = '" + DateTime.Now.ToString() + "'  WHERE [AzCopyFileName] = '" + splits[columns.Where(a => a.ColumnName == "PST Filename").First().Index].ToString() + "'";

                                    // A failed Inventory update is logged together with its full
                                    // statement, and processing carries on to the PurviewResults
                                    // statement for the same row.
                                    try
                                    {
                                        sql.Ex_NonQuery(updateQry);
                                    }
                                    catch (Exception updex)
                                    {
                                        Program.WriteLogEntry(Program.settings.LogFilePath, "Error updating data.", updex.Message, 0);
                                        Program.WriteLogEntry(Program.settings.LogFilePath, "Update Command", updateQry, 0);
                                    }

                                    // Inserts or updates in one batch, keyed on PSTFileName. If no
                                    // row exists a new one is inserted, otherwise every other
                                    // column is overwritten. All values, counts and sizes
                                    // included, are sent as quoted strings. The Item Imported
                                    // header feeds the ItemImported column.
                                    var resultsQry = "IF NOT EXISTS(SELECT * FROM PurviewResults WHERE PSTFileName = '" +
                                splits[columns.Where(a => a.ColumnName == "PST Filename").First().Index].ToString() + "') INSERT INTO PurviewResults (PSTFileName, TargetMailbox, " +
                                    "ImportStatus, Error, TotalItems, ItemImported, TargetFolder, SkippedItemCount, LastFailure, TotalItemSize, ImportedItemSize, RecordModified" +
                                    ") VALUES ('" +
                                splits[columns.Where(a => a.ColumnName == "PST Filename").First().Index].ToString() + "', '" +
                                splits[columns.Where(a => a.ColumnName == "Target Mailbox").First().Index].ToString() + "', '" +
                                 splits[columns.Where(a => a.ColumnName == "Import Status").First().Index].ToString() + "', '" +
                                 splits[columns.Where(a => a.ColumnName == "Error").First().Index].ToString() + "', '" +
                                 splits[columns.Where(a => a.ColumnName == "Total Items").First().Index].ToString() + "', '" +
                                 splits[columns.Where(a => a.ColumnName == "Item Imported").First().Index].ToString() + "', '" +
                                 splits[columns.Where(a => a.ColumnName == "Target Folder").First().Index].ToString() + "', '" +
                                  splits[columns.Where(a => a.ColumnName == "Skipped Item Count").First().Index].ToString() + "', '" +
                                   splits[columns.Where(a => a.ColumnName == "Last Failure").First().Index].ToString() + "', '" +
                                    splits[columns.Where(a => a.ColumnName == "Total Item Size").First().Index].ToString() + "', '" +
                                     splits[columns.Where(a => a.ColumnName == "Imported Item Size").First().Index].ToString() + "', '" +
                                     DateTime.Now.ToString() +
                                "') ELSE UPDATE PurviewResults SET TargetMailbox = '" +
                                splits[columns.Where(a => a.ColumnName == "Target Mailbox").First().Index].ToString()
                                + "', ImportStatus = '" + splits[columns.Where(a => a.ColumnName == "Import Status").First().Index].ToString()
                                + "', Error = '" + splits[columns.Where(a => a.ColumnName == "Error").First().Index].ToString()
                                + "', TotalItems = '" + splits[columns.Where(a => a.ColumnName == "Total Items").First().Index].ToString()
                                + "', ItemImported = '" + splits[columns.Where(a => a.ColumnName == "Item Imported").First().Index].ToString()
                                + "', TargetFolder = '" + splits[columns.Where(a => a.ColumnName == "Target Folder").First().Index].ToString()
                                + "', SkippedItemCount = '" + splits[columns.Where(a => a.ColumnName == "Skipped Item Count").First().Index].ToString()
                                + "', LastFailure = '" + splits[columns.Where(a => a.ColumnName == "Last Failure").First().Index].ToString()
                                + "', TotalItemSize = '" + splits[columns.Where(a => a.ColumnName == "Total Item Size").First().Index].ToString()
                                + "', ImportedItemSize = '" + splits[columns.Where(a => a.ColumnName == "Imported Item Size").First().Index].ToString()
                                + "', RecordModified = '" + DateTime.Now.ToString()
                                + "'" +
                                 " WHERE PSTFileName = '" + splits[columns.Where(a => a.ColumnName == "PST Filename").First().Index].ToString() + "'";

                                    try
                                    {
                                        sql.Ex_NonQuery(resultsQry);
                                    }
                                    catch (Exception rex)
                                    {

                                        Program.WriteLogEntry(Program.settings.LogFilePath, "Error updating Purview Results.", rex.Message, 0);
                                        Program.WriteLogEntry(Program.settings.LogFilePath, "Update Command", resultsQry, 0);
                                    }


                                }

                            }
                            // This is reached only when the line succeeded. A failed data line
                            // leaves the counter unchanged, but it is already past 1, so later
                            // rows still take the data branch.
                            linecounter++;
                        }
                        catch (Exception ex)
                        {
                            // Catches per line, so one bad row is logged and the rest of the file
                            // is still processed.
                            Program.WriteLogEntry(Program.settings.LogFilePath, "Error processing line.", ex.Message, 0);

                        }

                    }
                }

                // Reached after every line has been tried. Per-line errors are caught inside the
                // loop and do not reach this point.
                sql.ODB_CloseConnection();

            }
            catch (Exception ex)
            {
                // Logs failures in reading the file or opening the connection, with their stack
                // trace.
                Program.WriteLogEntry(Program.settings.LogFilePath, "Error processing file.", ex.Message + " - " + ex.StackTrace, 7);
            }

        }

        /// <summary>
        /// Empty handler, so the panel keeps its default painting.
        /// </summary>
        private void tableLayoutPanel4_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Lets the user pick the results CSV. The path is kept in settings and shown in textBox7,
        /// which the import reads.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            string file = "";
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
              
                // Shows the dialog again until a non-blank file name is returned. Cancel or Abort
                // leaves the loop with file still empty, and any other result shows the dialog
                // again.
                while (file.Length < 2)
                {
                    if (file.Length > 3) break;

                    DialogResult result = openFileDialog.ShowDialog(); // Show the dialog.
                    if (result == DialogResult.OK && !String.IsNullOrWhiteSpace(openFileDialog.FileName)) // Test result.
                    {
                        file = openFileDialog.FileName;

                    }

                    if ((result == DialogResult.Cancel) | (result == DialogResult.Abort)) break;
                }
            }
            // An empty file means the user cancelled, so the stored path and textBox7 stay
            // unchanged.
            if (file != "")
            {
                Program.settings.LastResultsFile = file;
                this.textBox7.Text = Program.settings.LastResultsFile;
            }
        }


        /// <summary>
        /// Calls the base class first. Settings are written only for closes other than a Windows
        /// shutdown or an Application.Exit call.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.WindowsShutDown) return;
            if (e.CloseReason == CloseReason.ApplicationExitCall) return;

            // Any error in writing settings is swallowed, so it cannot stop the form from closing.
            try
            {


                Program.WriteRegSettings();
            }
            catch
            {

            }
        }

        /// <summary>
        /// The button text works as the on/off state. The lines of textBox8 are joined with spaces
        /// into one statement and stored in settings before either branch runs.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)
        {
            string sqlStatement = "";
            foreach (string line in this.textBox8.Lines)
            {
                sqlStatement = sqlStatement + line + " ";
            }
            Program.settings.RemovalSQL = sqlStatement;

            if (button12.Text == "Remove Processed PSTs")
            {
                button12.ForeColor = Color.Black;
                button12.Text = "Stop Processing";
                // Keeps the original colour so that either stop path can restore it.
                lastButton12Color = button12.BackColor;
                button12.BackColor = Color.Red;

                // bw3Running blocks a second start while backgroundWorker3 is still busy. In that
                // case the button is put back to its idle look and the user is told to wait.
                if (!bw3Running)
                {
                    // The shared flag is set before the worker starts, so it is already true when
                    // the worker begins.
                    Program.pstRemovalRunning = true;
                    backgroundWorker3.RunWorkerAsync();
                }
                else
                {
                    this.button12.Text = "Remove Processed PSTs";
                    this.button12.BackColor = lastButton12Color;
                    MessageBox.Show("Background worker still working.  Wait for current work to complete before running again.");
                }
            }
            else if (button12.Text == "Stop Processing")
            {
                // Stopping only clears the shared flag and restores the button. The worker is not
                // cancelled directly from here.
                button12.Text = "Remove Processed PSTs";
                button12.BackColor = lastButton12Color;
                Program.pstRemovalRunning = false;
            }
        }

        /// <summary>
        /// Empty handler.
        /// </summary>
        private void label5_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs the report query from textBox9 and writes the results into a new, visible Excel
        /// workbook one cell at a time. Progress lines go to richTextBox5 through Invoke.
        /// </summary>
        private void button13_Click(object sender, EventArgs e)
        {
            SQL sql = null;
            try
            {
                this.Invoke(new Action(() => { this.richTextBox5.Clear(); this.richTextBox5.AppendText("Starting report creation.\r\n"); }));
                Excel.Application excel;
                Excel.Workbook workbook;
                Excel.Worksheet worksheet;
                // The lines are joined with spaces, so each line break becomes a space in the
                // saved ReportSQL.
                string sqlS = "";
                foreach (string line in this.textBox9.Lines)
                {
                    sqlS = sqlS + line + " ";
                }
                Program.settings.ReportSQL = sqlS;

                this.Invoke(new Action(() => { this.richTextBox5.AppendText("Connecting to SQL server.\r\n"); }));
                sql = new SQL(Program.settings.DBServer, Program.settings.DBName);
                sql.ODB_OpenConnection();

                // The reader stays open on this connection while Excel is filled row by row.
                SqlDataReader reader = sql.EX_Query(Program.settings.ReportSQL);

                this.Invoke(new Action(() => { this.richTextBox5.AppendText("Opening Excel.\r\n"); }));
                // Excel is made visible and the workbook is left open and unsaved for the user, so
                // nothing here closes or saves it.
                excel = new Excel.ApplicationClass();
                workbook = excel.Workbooks.Add(System.Type.Missing);
                excel.Visible = true;
                excel.WindowState = Microsoft.Office.Interop.Excel.XlWindowState.xlNormal;

                worksheet = (Excel.Worksheet)workbook.ActiveSheet;
                worksheet.get_Range("A1", System.Type.Missing).Activate();

                this.Invoke(new Action(() => { this.richTextBox5.AppendText("Creating header row.\r\n"); }));
                // Print headers (again based on query)
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Writes each field name across row 1, moving the active cell one column right
                    // after each write.
                    excel.ActiveCell.Value = reader.GetName(i).ToString();
                    excel.ActiveCell.Offset[0, 1].Select();
                }

                // Go to A2
                worksheet.get_Range("A2", System.Type.Missing).Activate();

                int process = 0;

                this.Invoke(new Action(() => { this.richTextBox5.AppendText("Writing data.\r\n"); }));
                // Read data and print
                while (reader.Read())
                {
                    // process counts the cells written in the current row so that the active cell
                    // can return to column A.
                    process = 0;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        excel.ActiveCell.Value = reader[i];
                        excel.ActiveCell.Offset[0, 1].Select();
                        process += 1;
                    }
                    // Moves down one row and back by the number of fields. With 3 fields, writing
                    // leaves the cursor at column D, and Offset[1,-3] moves it to column A of the
                    // next row.
                    excel.ActiveCell.Offset[1, -process].Select();
                }


                this.Invoke(new Action(() => { this.richTextBox5.AppendText("Finished Report.\r\n"); }));

            }
            catch (Exception ex)
            {
                // An error is logged only. richTextBox5 keeps its last progress line and shows no
                // failure message.
                Program.WriteLogEntry(Program.settings.LogFilePath, "Error running report.", ex.Message, 0);
            }
            finally
            {
                // Closing the connection also closes the report's reader, after a run or an error.
                sql?.ODB_CloseConnection();
            }

        }

        /// <summary>
        /// Empty handler, so the panel keeps its default painting.
        /// </summary>
        private void tableLayoutPanel10_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Loads the chosen file's text into textBox9 as the report query. Settings are not changed
        /// until the report runs.
        /// </summary>
        private void button16_Click(object sender, EventArgs e)
        {
            string file = "";
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                
                // Uses the same dialog loop as the results picker: it repeats until a non-blank
                // name is chosen, and Cancel or Abort stops it.
                while (file.Length < 2)
                {
                    if (file.Length > 3) break;

                    DialogResult result = openFileDialog.ShowDialog(); // Show the dialog.
                    if (result == DialogResult.OK && !String.IsNullOrWhiteSpace(openFileDialog.FileName)) // Test result.
                    {
                        file = openFileDialog.FileName;
                    }

                    if ((result == DialogResult.Cancel) | (result == DialogResult.Abort)) break;
                }
            }
            if (file != "")
            {
                this.textBox9.Text = File.ReadAllText(file);
            }

        }

        /// <summary>
        /// Empty handler.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Saves the text of textBox9 to the chosen path. File.WriteAllText replaces any existing
        /// file.
        /// </summary>
        private void button15_Click(object sender, EventArgs e)
        {
            string file = "";
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
             
                while (file.Length < 2)
                {
                    if (file.Length > 3) break;

                    DialogResult result = saveFileDialog.ShowDialog(); // Show the dialog.
                    if (result == DialogResult.OK && !String.IsNullOrWhiteSpace(saveFileDialog.FileName)) // Test result.
                    {
                        file = saveFileDialog.FileName;
                    }

                    if ((result == DialogResult.Cancel) | (result == DialogResult.Abort)) break;
                }
            }
            if (file != "")
            {
                File.WriteAllText(file, this.textBox9.Text);
            }
        }
        #endregion

        /// <summary>
        /// Uses a save dialog only to choose a path. The path is stored as LastImportFilePath and
        /// shown in textBox4, and no file is written here.
        /// </summary>
        private void button14_Click_1(object sender, EventArgs e)
        {
            string file = "";
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                while (file.Length < 2)
                {
                    if (file.Length > 3) break;

                    DialogResult result = saveFileDialog.ShowDialog(); // Show the dialog.
                    if (result == DialogResult.OK && !String.IsNullOrWhiteSpace(saveFileDialog.FileName)) // Test result.
                    {
                        file = saveFileDialog.FileName;
                    }



                    if ((result == DialogResult.Cancel) | (result == DialogResult.Abort)) break;
                }
            }
            if (file != "")
            {
                Program.settings.LastImportFilePath = file;
                this.textBox4.Text = Program.settings.LastImportFilePath;
            }
        }
        /// <summary>
        /// Adds the first column of every ExcludedPaths row to Program.excludedPaths. Existing
        /// entries are kept, so calling this again only adds new ones. Errors go to the inventory
        /// log rather than the main log.
        /// </summary>
        private void ExcludedPathsLoad()
        {
            try
            {
                SQL sql = new SQL(Program.settings.DBServer, Program.settings.DBName);
                sql.ODB_OpenConnection();

                string excludedPathQry = "Select * from ExcludedPaths";

                SqlDataReader reader = sql.EX_Query(excludedPathQry);

                while (reader.Read())
                {
                    string excludedpath = reader.GetValue(0).ToString();

                    // Duplicates are checked without regard to case, so C:\Temp and c:\temp end up
                    // as one entry.
                    if (!Program.excludedPaths.Contains(excludedpath, StringComparer.OrdinalIgnoreCase))
                    {
                        Program.excludedPaths.Add(excludedpath);
                    }
                }


                // The reader is closed before its connection.
                reader.Close();

                sql.ODB_CloseConnection();
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error loading excluded paths.", ex.Message + " - " + ex.StackTrace, 7);
            }
        }

        /// <summary>
        /// Returns the parent folder by dropping the last backslash segment: C:\a\b.pst gives C:\a.
        /// A path with no backslash is returned unchanged, and a path shorter than two characters
        /// or null returns an empty string through the catch.
        /// </summary>
        private static string FolderName(string path)
        {
            try
            {
                string line = "";
                string[] splits = Regex.Split(path, Regex.Escape("\\"));
                // A UNC path splits into two empty leading parts, so the double backslash is added
                // back here. For \\srv\share\f.pst the loop rebuilds \\srv\share.
                if (path.Substring(0, 2) == @"\\")
                {
                    line = line + @"\\";
                }
                if (splits.Count() > 1)
                {
                    foreach (string split in splits.SkipLast(1))
                    {
                        // While line is still empty or just the UNC prefix, a part is appended
                        // without a separator. This stops the empty UNC parts from adding extra
                        // backslashes.
                        if (line == "" || line == @"\\")
                        {
                            line = line + split;
                        }
                        else
                        {
                            line = String.Join(@"\", line, split);
                        }
                    }

                    return line;
                }
                else
                {
                    return path;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose. The three background workers are
            // disposed whether or not disposing is true, before the base class cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            backgroundWorker1.Dispose();
            backgroundWorker2.Dispose();
            backgroundWorker3.Dispose();
            base.Dispose(disposing);

        }
    }
}
