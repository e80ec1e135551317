/*
 * Runs two long jobs on background workers. The first reads PST inventory rows from SQL Server and
 * moves each PST through its stages: local copy, ScanPST, rename, AzCopy upload and cleanup,
 * writing each finished stage back to the Inventory table. The second reads rows picked for
 * removal, asks the user to confirm, and then deletes the source PST files, recording each
 * deletion. Both jobs read the whole result set into a list and close the reader before any update
 * statement runs. Each job checks its stop flag on every row and every item, and sends all UI work
 * through Invoke. Per-stage flags loaded from the database decide which stages run, so a later run
 * carries on where a PST stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {
        /*
        ***********************************************************************************
         * Process PSTs
        ***********************************************************************************
        */


        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e) //Processing PSTs
        {
            // Marks this worker as busy. It is cleared again on each way out of the method: at a
            // break on a stop request and at the end.
            bw2Running = true;

            // Called before any log entry of this run is written.
            Program.RenameLastLog(Program.settings.UploadLogFilePath);

            // If the stop flag is already false, no database work is done. The button reset and
            // the completion message at the end of the method still run.
            if (Program.pstProcessing)
            {
                // *** Load excluded paths file ***
                ExcludedPathsLoad();

                //Open connection to SQL
                SQL sql = new SQL(Program.settings.DBServer, Program.settings.DBName);

                //Update user
                Invoke(new Action(() => { richTextBox2.Clear(); richTextBox2.AppendText("Getting PSTs to process.\r\n"); }));
                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Getting PSTs to process.", "", 0);

                //Open connection to the ODBC source.
                sql.ODB_OpenConnection();

                // The query text comes from settings. Its result must have the columns read below:
                // PstPath, PasswordProtected, ScanPSTCompleted, AzCopyCompleted, AzCopyFileName,
                // TopSentSMTP, TopReceivedSMTP, ImportCompleted and DeletionCompleted. If a column
                // is missing, GetOrdinal throws inside the try, so every row is logged as a read
                // error and skipped.
                SqlDataReader reader = sql.EX_Query(Program.settings.ProcessPSTsSQL);

                // Rows are kept in memory so the reader can be closed before the per-file stages
                // send their own statements through the same SQL object.
                List<OBRARO_PST_Track> psts = new List<OBRARO_PST_Track>();
                while (reader.Read())
                {
                    try
                    {
                        // Checked on each row. On a stop request the list keeps only the rows read
                        // so far. The processing loop below also sees the flag as false and stops
                        // at its first item.
                        if (Program.pstProcessing)
                        {
                            OBRARO_PST_Track pst = new OBRARO_PST_Track();

                            //Check each entry for excluded paths.
                            //Get the PST file location.
                            pst.Path = reader.GetFieldValue<string>(reader.GetOrdinal("PstPath"));

                            // Flags are stored as text. Only the exact, case-sensitive string
                            // "True" sets the flag: NULL, "true", "TRUE" or "1" all give false.
                            if (!reader.IsDBNull(reader.GetOrdinal("PasswordProtected")) && reader.GetFieldValue<string>(reader.GetOrdinal("PasswordProtected")) == "True")
                            {
                                pst.PasswordProtected = true;
                            }
                            else
                            {
                                pst.PasswordProtected = false;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("ScanPSTCompleted")) && reader.GetFieldValue<string>(reader.GetOrdinal("ScanPSTCompleted")) == "True")
                            {
                                pst.ScanPSTCompleted = true;
                            }
                            else
                            {
                                pst.ScanPSTCompleted = false;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("AzCopyCompleted")) && reader.GetFieldValue<string>(reader.GetOrdinal("AzCopyCompleted")) == "True")
                            {
                                pst.AzCopyCompleted = true;
                            }
                            else
                            {
                                pst.AzCopyCompleted = false;
                            }

                            // The optional text columns are assigned only when they are not NULL.
                            // Otherwise the property keeps whatever value a new OBRARO_PST_Track
                            // starts with.
                            if (!reader.IsDBNull(reader.GetOrdinal("AzCopyFileName")))
                            {
                                pst.AzCopyFileName = reader.GetFieldValue<string>(reader.GetOrdinal("AzCopyFileName"));
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("TopSentSMTP")))
                            {
                                pst.TopSentSMTP = reader.GetFieldValue<string>(reader.GetOrdinal("TopSentSMTP"));
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("TopReceivedSMTP")))
                            {
                                pst.TopReceivedSMTP = reader.GetFieldValue<string>(reader.GetOrdinal("TopReceivedSMTP"));
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("ImportCompleted")) && reader.GetFieldValue<string>(reader.GetOrdinal("ImportCompleted")) == "True")
                            {
                                pst.ImportCompleted = true;
                            }
                            else
                            {
                                pst.ImportCompleted = false;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("DeletionCompleted")) && reader.GetFieldValue<string>(reader.GetOrdinal("DeletionCompleted")) == "True")
                            {
                                pst.DeletionCompleted = true;
                            }
                            else
                            {
                                pst.DeletionCompleted = false;
                            }

                            // Compares the whole path string against each excluded entry, ignoring
                            // case. For example, an entry "\\SRV\share\a.pst" matches
                            // "\\srv\Share\A.PST", but an entry naming only a folder matches none
                            // of the files inside it.
                            if (!Program.excludedPaths.Contains(pst.Path, StringComparer.OrdinalIgnoreCase)) //Ignore case on exclusions.
                            {
                                psts.Add(pst);
                            }
                            else
                            {
                                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Path excluded", pst.Path, 0);
                            }
                        }
                        else
                        {
                            bw2Running = false;
                            break;
                        }
                    }
                    catch (Exception eReadResult)
                    {
                        // A row that throws, for example because PstPath is NULL, is logged and
                        // dropped. Reading goes on with the next row.
                        Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error reading SQL data.", eReadResult.Message, 0);
                    }
                }

                // The reader is closed here, before any update statement runs in the loop below.
                reader.Close();

                if (psts.Count >= 1)
                {
                    foreach (OBRARO_PST_Track pst in psts)
                    {
                        if (Program.pstProcessing)
                        {
                            // Repeats the same whole-path, case-insensitive test that was used
                            // while reading.
                            if (!Program.excludedPaths.Contains(pst.Path, StringComparer.OrdinalIgnoreCase)) //Ignore case on exclusions.
                            {
                                // Invoke waits for the UI thread, so the status line is shown
                                // before work on this PST starts.
                                Invoke(new Action(() =>
                                {
                                    // Once the status box grows past richTextMax, it is emptied
                                    // and a notice is written, rather than trimming old lines.
                                    if (richTextBox2.TextLength > richTextMax)
                                    {
                                        richTextBox2.Clear();
                                        richTextBox2.AppendText("Status window cleared due to reaching maximum length.\r\n");
                                    }

                                    richTextBox2.AppendText("Processing PST " + pst.Path + "\r\n");
                                }));

                                // The license gate uses the non-short-circuit |, so both
                                // CheckRegistration calls always run. The third term lets an
                                // "enterprise" license, in any case, through when TopReceivedSMTP
                                // has at most two characters and TopSentSMTP has no more than two.
                                // For example, Enterprise with "" and "" passes. With any other
                                // license type, && skips the Length checks.
                                if (CheckRegistration(pst.TopReceivedSMTP) | CheckRegistration(pst.TopSentSMTP) | (Program.settings.LicenseType.ToUpper() == "ENTERPRISE" && pst.TopReceivedSMTP.Length <= 2 && !(pst.TopSentSMTP.Length > 2)))
                                {
                                    // A missing source is recorded, but the PST is not skipped
                                    // here. The stages below still run, each with its own
                                    // conditions.
                                    if (!System.IO.File.Exists(pst.Path))
                                    {

                                        //Update SQL with SourceExists = False.
                                        pst.SourceExists = false;

                                        // An upsert keyed on PstPath: insert the row if it is
                                        // absent, otherwise update it. Single quotes are doubled
                                        // for the SQL literal, so O'Neil.pst becomes O''Neil.pst.
                                        // bool.ToString writes "True" or "False", the same text
                                        // the reader tests for. DateTime.Now.ToString uses the
                                        // current culture's format.
                                        string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, SourceExists, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + pst.SourceExists.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET SourceExists = '" + pst.SourceExists.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                        if (Program.settings.VerboseLog)
                                        {
                                            Program.WriteLogEntry(Program.settings.UploadLogFilePath, sqlQry, "", 0);
                                        }

                                        sql.Ex_NonQuery(sqlQry);

                                        Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Setting SourceExists to false.", pst.Path, 0);

                                        Invoke(new Action(() =>
                                        {
                                            richTextBox2.AppendText("Source file no longer exists. " + pst.Path + "\r\n");
                                        }));
                                    }

                                    //If local file does not exist and ScanPst showed completed set to false.
                                    if (!System.IO.File.Exists(Program.settings.LocalProcessingFolder + "\\" + pst.FileName()) & pst.ScanPSTCompleted == true)
                                    {
                                        // Runs when the database says ScanPST finished but the
                                        // working copy is gone from the processing folder. The
                                        // non-short-circuit & means File.Exists always runs.
                                        // Setting the flag false in both the database and memory
                                        // makes the scan stage below run again after a fresh copy
                                        // in this same pass.
                                        string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, ScanPSTCompleted, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + false.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET ScanPSTCompleted = '" + false.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                        if (Program.settings.VerboseLog)
                                        {
                                            Program.WriteLogEntry(Program.settings.UploadLogFilePath, sqlQry, "", 0);
                                        }

                                        sql.Ex_NonQuery(sqlQry);

                                        pst.ScanPSTCompleted = false;

                                        Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Resetting ScanPSTCompleted", pst.Path, 0);
                                    }

                                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Processing PST", pst.Path, 0);

                                    //Copy the file.
                                    bool CopyCompleted = false;

                                    // The copy runs only while AzCopy, import and deletion are all
                                    // unmarked. It runs even if the scan is already done. When the
                                    // copy is skipped, CopyCompleted stays false, and every later
                                    // stage in this pass is skipped because each one requires it.
                                    if (pst.AzCopyCompleted == false && pst.ImportCompleted == false && pst.DeletionCompleted == false)
                                    {
                                        //If item copy is needed and the other items are not completed this should be ok.
                                        if (Program.settings.UseRobocopy)
                                        {
                                            // The two calls differ only in the fourth argument,
                                            // which is taken from the UseRobocopy setting.
                                            CopyCompleted = CopyFile(pst.Path, Program.settings.LocalProcessingFolder, pst.FileName(), true, false);
                                        }
                                        else
                                        {
                                            CopyCompleted = CopyFile(pst.Path, Program.settings.LocalProcessingFolder, pst.FileName(), false, false);
                                        }
                                    }
                                    else
                                    {
                                        CopyCompleted = false;
                                    }


                                    //If processing succeeded and scanpst is not completed run scanpst.
                                    if (CopyCompleted == true && pst.ScanPSTCompleted == false && pst.AzCopyCompleted == false && pst.ImportCompleted == false && pst.DeletionCompleted == false)
                                    {
                                        // Scans only a fresh copy whose scan flag is still false.
                                        // The scan counts as passed only when ScanPST returns
                                        // true.
                                        try
                                        {
                                            // ScanPST fills this through the ref argument. The
                                            // rescan count from settings is passed last.
                                            string SpResults = "";

                                            // The backup path swaps the file's extension, in any
                                            // case, for ".bak", so "box.pst" gets "box.bak" beside it
                                            // in the processing folder.
                                            bool ScanCompleted = ScanPST(Program.settings.LocalProcessingFolder + "\\" + pst.FileName(), Program.settings.ScanPSTExePath, pst.FileName(), false, Program.settings.LocalProcessingFolder + "\\" + System.IO.Path.ChangeExtension(pst.FileName(), ".bak"), true, ref SpResults, Program.settings.ScanPSTRescanCount);

                                            // Quotes are doubled once, here. The doubled text is
                                            // what gets stored in pst.ScanPSTResults and in the
                                            // verbose log, so both SQL branches can embed it as it
                                            // is.
                                            SpResults = SpResults.Replace("'", "''");

                                            pst.ScanPSTResults = SpResults;

                                            if (Program.settings.VerboseLog)
                                            {
                                                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "SpResults", SpResults, 0);
                                            }

                                            // On a failed scan nothing is written and
                                            // ScanPSTCompleted stays false. The AzCopy stage below
                                            // is then skipped, and the next run copies and scans
                                            // again.
                                            if (ScanCompleted == true)
                                            {
                                                pst.ScanPSTCompleted = ScanCompleted;

                                                // Both branches store the results and a timestamp.
                                                // The literal "True" gives the same text that
                                                // bool.ToString would.
                                                string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, ScanPSTCompleted, ScanPSTTimeStamp, ScanPSTResults, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + "True" + "', '" + DateTime.Now.ToString() + "', '" + SpResults + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET ScanPSTCompleted = '" + "True" + "', ScanPSTTimeStamp = '" + DateTime.Now.ToString() + "', ScanPSTResults = '" + pst.ScanPSTResults + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                                if (Program.settings.VerboseLog)
                                                {
                                                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, sqlQry, "", 0);
                                                }

                                                sql.Ex_NonQuery(sqlQry);
                                            }
                                        }
                                        catch (Exception eScan)
                                        {
                                            // If the exception comes from the database write,
                                            // pst.ScanPSTCompleted has already been set true in
                                            // memory. In that case the AzCopy stage below still
                                            // runs in this pass.
                                            Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error running ScanPST.", pst.Path + " - " + eScan.Message, 6);
                                            Invoke(new Action(() =>
                                            {
                                                richTextBox2.AppendText("Error running ScanPST. " + pst.Path + "\r\n");
                                            }));
                                        }
                                    }

                                    //If previous steps were completed run AzCopy.
                                    if (CopyCompleted == true && pst.ScanPSTCompleted == true && pst.AzCopyCompleted == false && pst.ImportCompleted == false && pst.DeletionCompleted == false)
                                    {
                                        // Runs when the copy succeeded in this pass, the scan is
                                        // done, and no later stage is marked. A name of three
                                        // characters or fewer is not used. The file then keeps its
                                        // FileName() name, and the upload uses the AzCopyFileName
                                        // loaded from the database.
                                        string AzNewFileName = CreateFileName(pst);
                                        string sqlQry;


                                        if (AzNewFileName.Length > 3)
                                        {
                                            //If the renaming fails warn the user 
                                            try
                                            {
                                                // The new name is set before the move. So even when
                                                // the move is refused or throws, the upload below
                                                // targets the new name.
                                                pst.AzCopyFileName = AzNewFileName;

                                                // An existing file with the target name is never
                                                // overwritten. A level-9 log entry is written
                                                // instead, and AzCopy is then pointed at that
                                                // existing file.
                                                if (!System.IO.File.Exists(Program.settings.LocalProcessingFolder + "\\" + pst.AzCopyFileName))
                                                {
                                                    System.IO.File.Move(Program.settings.LocalProcessingFolder + "\\" + pst.FileName(), Program.settings.LocalProcessingFolder + "\\" + pst.AzCopyFileName);
                                                }
                                                else
                                                {
                                                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Could not rename file.  File already exists.", Program.settings.LocalProcessingFolder + "\\" + pst.AzCopyFileName, 9);
                                                }
                                            }
                                            catch (Exception eRename)
                                            {
                                                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error renaming file.", eRename.Message, 6);
                                                Invoke(new Action(() =>
                                                {
                                                    richTextBox2.AppendText("Error renaming file. " + pst.Path + "\r\n");
                                                }));
                                            }
                                        }


                                        // Starts at a nonzero value. Unless RunAzCopy sets it to 0
                                        // through the ref argument, the success check below fails.
                                        int exitCode = 99;
                                        bool AzCompleted = RunAzCopy(Program.settings.AzCopyExePath, Program.settings.LocalProcessingFolder + "\\" + pst.AzCopyFileName, Program.settings.AzSasKey, ref exitCode);

                                        // Success needs both the true return value and exit code
                                        // 0.
                                        if (AzCompleted == true && exitCode == 0)
                                        {
                                            pst.AzCopyCompleted = AzCompleted;


                                            // AzCopyFileName has its quotes doubled too. The
                                            // verbose entry for this statement goes to
                                            // LogFilePath, not to the upload log used by the rest
                                            // of this worker.
                                            sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, AZCopyCompleted, AzCopyTimeStamp, AzCopyFileName, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + pst.AzCopyCompleted.ToString() + "', '" + DateTime.Now.ToString() + "', '" + pst.AzCopyFileName.Replace("'", "''") + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET AZCopyCompleted = '" + pst.AzCopyCompleted.ToString() + "', AzCopyTimeStamp = '" + DateTime.Now.ToString() + "', AzCopyFileName = '" + pst.AzCopyFileName.Replace("'", "''") + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                            if (Program.settings.VerboseLog)
                                            {
                                                Program.WriteLogEntry(Program.settings.LogFilePath, sqlQry, "", 0);
                                            }

                                            sql.Ex_NonQuery(sqlQry);
                                        }
                                        else
                                        {
                                            // Nothing is written on failure, so AzCopyCompleted
                                            // stays false and cleanup is skipped. The next run
                                            // copies again, skips the scan because it is marked
                                            // done, and retries the upload.
                                            Invoke(new Action(() =>
                                            {
                                                richTextBox2.AppendText("Error running AzCopy. " + pst.Path + "\r\n");
                                            }));
                                        }
                                    }

                                    //Cleanup processing folder and clean out excess files.
                                    if (CopyCompleted == true && pst.ScanPSTCompleted == true && pst.AzCopyCompleted == true)
                                    {
                                        // Reached only when all three stages are true in this
                                        // pass. A PST whose upload was finished in an earlier run
                                        // never gets here, because its copy is skipped.
                                        Invoke(new Action(() =>
                                        {
                                            richTextBox2.AppendText("Cleaning-up temp files. " + pst.Path + "\r\n");
                                        }));

                                        // The whole processing folder is passed, not just this
                                        // PST's files.
                                        CleanupProcessingFolder(Program.settings.LocalProcessingFolder);
                                    }
                                }
                                else
                                {
                                    Invoke(new Action(() =>
                                    {
                                        richTextBox2.AppendText("License not found. " + pst.Path + "\r\n");
                                        // This log entry is written from inside the UI-thread
                                        // action, together with the status text.
                                        Program.WriteLogEntry(Program.settings.UploadLogFilePath, "License not found. ", pst.Path, 0);
                                    }));
                                }
                            }
                            else
                            {
                                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Path excluded", pst.Path, 0);
                            }
                        }
                        else
                        {
                            bw2Running = false;
                            break;
                        }
                    }
                }

                // Resets the shared flag once the loop ends, whether it ran out or broke on a stop
                // request. The connection is closed only after every update of the run.
                Program.pstProcessing = false;
                sql.ODB_CloseConnection();
            }

            // Reached whether or not any processing ran.
            bw2Running = false;

            Invoke(new Action(() =>
            {
                // The button is restored only if it still shows the stop caption. The check runs
                // on the UI thread.
                if (button4.Text == "Stop Processing")
                {
                    button4.Text = "Process PSTs";
                    button4.BackColor = Color.Transparent;
                    Program.pstProcessing = false;
                }
            }));

            Invoke(new Action(() =>
            {
                richTextBox2.AppendText("PST Processing completed.\r\n");
            }));

            // The completion entry is written even when the run was stopped early or processed
            // nothing.
            Program.WriteLogEntry(Program.settings.UploadLogFilePath, "PST processing completed", "", 0);
        }

        /// <summary>
        /// This handler has an empty body, so the worker's completion event has no effect here.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body. All finishing work for this worker is done at the end of
        /// backgroundWorker2_DoWork.
        /// </summary>
        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body. Progress events from this worker change nothing.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body. The processing job reports status through richTextBox2 instead.
        /// </summary>
        private void backgroundWorker2_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /*
        ***********************************************************************************
         * Remove Older PSTs
        ***********************************************************************************
         */

        private void backgroundWorker3_DoWork(object sender, DoWorkEventArgs e) //Remove Imported PSTs
        {
            // Same flag handling as the processing worker: cleared at a break on a stop request
            // and again at the end.
            bw3Running = true;
            // Same structure as the processing worker, except that its entries go to LogFilePath.
            if (Program.pstRemovalRunning)
            {
                //Open connection to SQL
                SQL sql = new SQL(Program.settings.DBServer, Program.settings.DBName);

                //Update user
                Invoke(new Action(() => { richTextBox4.Clear(); richTextBox4.AppendText("Getting files to remove.\r\n"); }));
                Program.WriteLogEntry(Program.settings.LogFilePath, "Getting files to remove.", "", 0);

                //Open connection to the ODBC source.
                sql.ODB_OpenConnection();

                // The removal query must return PstPath, ImportCompleted, TopSentSMTP and
                // TopReceivedSMTP. GetOrdinal throws for a missing column, and the catch below
                // logs that row and skips it.
                SqlDataReader reader = sql.EX_Query(Program.settings.RemovalSQL);

                List<OBRARO_PST_Track> psts = new List<OBRARO_PST_Track>();

                while (reader.Read())
                {
                    // On a stop request the reading ends, and the list keeps only the rows read so
                    // far.
                    if (Program.pstRemovalRunning)
                    {
                        try
                        {
                            OBRARO_PST_Track pst = new OBRARO_PST_Track();

                            //Get the PST file location.
                            pst.Path = reader.GetFieldValue<string>(reader.GetOrdinal("PstPath"));

                            if (!reader.IsDBNull(reader.GetOrdinal("ImportCompleted")) && reader.GetFieldValue<string>(reader.GetOrdinal("ImportCompleted")) == "True")
                            {
                                pst.ImportCompleted = true;
                            }
                            else
                            {
                                pst.ImportCompleted = false;
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("TopSentSMTP")))
                            {
                                pst.TopSentSMTP = reader.GetFieldValue<string>(reader.GetOrdinal("TopSentSMTP"));
                            }

                            if (!reader.IsDBNull(reader.GetOrdinal("TopReceivedSMTP")))
                            {
                                pst.TopReceivedSMTP = reader.GetFieldValue<string>(reader.GetOrdinal("TopReceivedSMTP"));
                            }

                            psts.Add(pst);
                        }
                        catch (Exception eReadResult)
                        {
                            Program.WriteLogEntry(Program.settings.LogFilePath, "Error reading results.", eReadResult.Message, 0);
                        }
                    }
                    else
                    {
                        bw3Running = false;
                        break;
                    }
                }

                reader.Close();

                // Both values are set before the dialog. adminCheck is changed only inside the
                // UI-thread action below.
                bool adminCheck = false;
                string loggedInUser = "";

                try
                {
                    // If reading the user name throws, the name stays empty, and the approval
                    // message then shows "()".
                    loggedInUser = Environment.UserName;
                }
                catch
                {
                    loggedInUser = "";
                }

                // The dialog is shown even when the list is empty, for example "You are about to
                // delete 0 PSTs". Invoke blocks until the dialog closes, so adminCheck is settled
                // before the test below. The nested Invoke calls already run on the UI thread, so
                // they execute at once.
                Invoke(new Action(() => {DialogResult dialogResult = MessageBox.Show("You are about to delete " + psts.Count.ToString() + " PSTs.  Are you certain they are ready to delete?", "Delete Imported PSTs", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if(dialogResult == DialogResult.Yes)
                    {
                        adminCheck = true;

                        Invoke(new Action(() =>
                        {
                            richTextBox4.AppendText("Administrator (" + loggedInUser + ") approved deletion - " + DateTime.Now.ToString() +"\r\n");
                            Program.WriteLogEntry(Program.settings.LogFilePath, "Administrator (" + loggedInUser + ") approved deletion - ", "", 0);
                        }));

                    }
                    else if(dialogResult == DialogResult.No)
                    {
                        adminCheck = false;

                        Invoke(new Action(() =>
                        {
                            richTextBox4.AppendText("Administrator (" + loggedInUser + ") denied deletion - " + DateTime.Now.ToString() + "\r\n");
                            Program.WriteLogEntry(Program.settings.LogFilePath, "Administrator (" + loggedInUser + ") denied deletion", "", 0);

                        }));
                    }
                }));

                // Both conditions must hold, and & evaluates both. After a "No", no file is
                // touched, but the flag reset and the completion message below still run.
                if (psts.Count >= 1 & adminCheck)
                {
                    foreach (OBRARO_PST_Track pst in psts)
                    {
                        if (Program.pstRemovalRunning)
                        {
                            // The status box follows the same rule as in processing: it is emptied
                            // once its length passes richTextMax.
                            Invoke(new Action(() => { 

                                if(richTextBox4.TextLength > richTextMax)
                                {
                                    richTextBox4.Clear();
                                    richTextBox4.AppendText("Status window cleared due to reaching maximum length.\r\n");
                                }

                                richTextBox4.AppendText("Processing PST " + pst.Path + "\r\n"); }));

                            // Uses the same license gate as processing, with both
                            // CheckRegistration calls always evaluated.
                            if (CheckRegistration(pst.TopReceivedSMTP) | CheckRegistration(pst.TopSentSMTP) | (Program.settings.LicenseType.ToUpper() == "ENTERPRISE" && pst.TopReceivedSMTP.Length <= 2 && !(pst.TopSentSMTP.Length > 2)))
                            {
                                if(!System.IO.File.Exists(pst.Path))
                                {

                                    //Update SQL with SourceExists = False.
                                    pst.SourceExists = false;

                                    // Uses the same upsert pattern keyed on PstPath. Only
                                    // SourceExists and RecordModified change.
                                    string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, SourceExists, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + pst.SourceExists.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET SourceExists = '" + pst.SourceExists.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                    if (Program.settings.VerboseLog)
                                    {
                                        Program.WriteLogEntry(Program.settings.LogFilePath, sqlQry, "", 0);
                                    }

                                    sql.Ex_NonQuery(sqlQry);

                                    Program.WriteLogEntry(Program.settings.LogFilePath, "Setting SourceExists to false.", pst.Path, 0);

                                    Invoke(new Action(() =>
                                    {
                                        richTextBox4.AppendText("Source file no longer exists. " + pst.Path + "\r\n");
                                    }));
                                }

                                // Deletes the original source file at pst.Path, not a local copy.
                                // A file that is already missing was handled just above, so this
                                // test fails and nothing more happens for that PST.
                                if(System.IO.File.Exists(pst.Path) & pst.DeletionCompleted == false)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(pst.Path);

                                        // DeletionCompleted is written only after a second
                                        // existence check shows the file is really gone.
                                        if(!System.IO.File.Exists(pst.Path))
                                        {
                                            pst.DeletionCompleted = true;

                                            string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pst.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, DeletionCompleted, DeletionCompletedTimeStamp, RecordModified) VALUES ('" + pst.Path.Replace("'", "''") + "', '" + pst.DeletionCompleted.ToString() + "', '" + DateTime.Now.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET DeletionCompleted = '" + pst.DeletionCompleted.ToString() + "', DeletionCompletedTimeStamp = '" + DateTime.Now.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pst.Path.Replace("'", "''") + "'";

                                            if (Program.settings.VerboseLog)
                                            {
                                                Program.WriteLogEntry(Program.settings.LogFilePath, sqlQry, "", 0);
                                            }

                                            sql.Ex_NonQuery(sqlQry);

                                            Program.WriteLogEntry(Program.settings.LogFilePath, "Removal completed.", pst.Path, 0);

                                        }
                                    }
                                    catch (Exception eFileDelete)
                                    {
                                        // A delete that throws, for example on a locked or
                                        // read-only file, is logged and leaves the database
                                        // unchanged for that PST.
                                        Program.WriteLogEntry(Program.settings.LogFilePath, "Error deleting file. " + pst.Path, eFileDelete.Message, 0);
                                    }
                                }
                            }
                            else
                            {
                                Invoke(new Action(() => { richTextBox4.AppendText("License not found. " + pst.Path + "\r\n"); }));
                            }
                        }
                        else
                        {
                            bw3Running = false;
                            break;
                        }
                    }
                }

                // Resets the shared flag after a full pass, after a stop, or after a denied
                // confirmation. The connection closes only after every update.
                Program.pstRemovalRunning = false;
                sql.ODB_CloseConnection();
            }

            bw3Running = false;

            Invoke(new Action(() =>
            {
                // Same button restore as processing, applied to button12 and the removal flag.
                if (button12.Text == "Stop Processing")
                {
                    button12.Text = "Remove Processed PSTs";
                    button12.BackColor = Color.Transparent;
                    Program.pstRemovalRunning = false;
                }
            }));

            Invoke(new Action(() =>
            {
                richTextBox4.AppendText("Removal processing completed.\r\n");
            }));
            // The completion entry is written even when deletion was denied.
            Program.WriteLogEntry(Program.settings.LogFilePath, "Removal processing completed.", "", 0);
            // Forces a full garbage collection at the end of every removal run.
            GC.Collect();
        }

        private void backgroundWorker3_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
        }

        /// <summary>
        /// Empty body. The removal job reports status through richTextBox4 instead.
        /// </summary>
        private void backgroundWorker3_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
    }
}
