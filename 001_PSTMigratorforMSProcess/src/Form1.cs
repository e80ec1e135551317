/*
 * Turns one tracked archive file into a CSV log row and decides how the main window closes.
 * WriteImportEntry reads the scan, upload, import and deletion fields of an OBRARO_PST_Track. It
 * formats the timestamps in round-trip form and hands one finished line to the two-string
 * WriteImportEntry overload. OnFormClosing raises ParsePST.should_stop first. It then uses timeOut
 * and the progress bar value to decide whether to ask the user before the form closes.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Windows.Forms;
using DisconnectedPST;
using Microsoft.Win32;

namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {

        #region scanPST

        /// <summary>
        /// The row is built in two passes: the status fields come first, then the identity fields
        /// are put in front and the two hash values are added at the end. Any exception is
        /// swallowed and reported as false, including the one from FolderName when Path is null.
        /// </summary>
        public static bool WriteImportEntry(string path, OBRARO_PST_Track p)
        {
            try
            {
                string strResult;
                // Adding a bool to a string gives "True", so the first status column always reads
                // True.
                strResult = true + @",";
                strResult = strResult + p.LastFileSize + @",";
                // Booleans are wrapped in double quotes, while sizes and counts are written bare.
                strResult = strResult + '"' + p.PasswordProtected + '"' + @",";
                strResult = strResult + '"' + p.SourceExists + '"' + @",";
                strResult = strResult + p.FoldersDiscovered + @",";
                strResult = strResult + p.DisconnectedElementCount + @",";
                strResult = strResult + '"' + p.DisconnectReadable + '"' + @",";
                strResult = strResult + '"' + p.DisconnectedElementCountReached + '"' + @",";
                strResult = strResult + NetCleanStr(p.Notes) + @",";
                strResult = strResult + NetCleanStr(p.TopReceivedSMTP) + @",";
                strResult = strResult + NetCleanStr(p.TopReceivedSMTPCount) + @",";
                strResult = strResult + NetCleanStr(p.TopReceivedNonSMTP) + @",";
                strResult = strResult + NetCleanStr(p.TopReceivedNonSMTPCount) + @",";
                strResult = strResult + NetCleanStr(p.TopSentSMTP) + @",";
                strResult = strResult + NetCleanStr(p.TopSentSMTPCount) + @",";
                strResult = strResult + NetCleanStr(p.TopSentNonSMTP) + @",";
                strResult = strResult + NetCleanStr(p.TopSentNonSMTPCount) + @",";
                strResult = strResult + '"' + p.ScanPSTResults + '"' + @",";
                strResult = strResult + '"' + p.ScanPSTCompleted + '"' + @",";
                strResult = strResult + '"' + p.AzCopyCompleted + '"' + @",";
                strResult = strResult + NetCleanStr(p.AzCopyFileName) + @",";
                strResult = strResult + '"' + p.ImportCompleted + '"' + @",";
                strResult = strResult + '"' + p.DeletionCompleted + '"' + @",";
                strResult = strResult + '"' + p.LikelyCorrupted + '"' + @",";
                // The "o" format keeps full tick precision and the Kind marker, so the text parses
                // back to the same DateTime.
                strResult = strResult + '"' + p.ModifiedTimeStamp.ToString("o") + '"' + @",";         //2014-12-04T21:49:18.3795188Z

                //Write entry
                strResult = '"' + DateTime.Now.ToString("o") + '"' + @"," + '"' + path + '"' + @"," + '"' + p.FileName() + '"' + @"," + '"' + p.FolderName() + '"' + @"," + '"' + p.CreatedTimeStamp.ToString("o") + '"' + @"," + '"' + p.LastAccessTimeStamp.ToString("o") + '"' + @"," + strResult + @"," + '"' + p.NameSizeHash + '"' + @"," + '"' + p.SizeModifiedHash + '"';
                // This method returns true only after the string overload has returned without
                // throwing.
                WriteImportEntry(path, strResult);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region KeyEvents

        /// <summary>
        /// Answering No at either prompt sets e.Cancel, so the form stays open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The stop flag is set before any prompt, so it stays set even when the user then
            // cancels the close.
            ParsePST.should_stop = true;
            Cursor.Current = Cursors.WaitCursor;

            // When timeOut is true, the form closes without asking anything.
            if (timeOut == true)
            {
            }
            else
            {
                Cursor.Current = Cursors.WaitCursor;

                // A non-zero progress bar is treated as a sign that interrogation is still under
                // way.
                if (progressBar1.Value != 0)
                {
                    // Yes returns without touching e.Cancel, so the close goes ahead.
                    if (MessageBox.Show("PST interrogation is still running, kill it?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        return;
                    }
                    else
                    {
                       e.Cancel = true; //CANCEL QUIT
                        // Only the cancelled paths restore the default cursor; the closing paths
                        // leave the wait cursor showing.
                        Cursor.Current = Cursors.Default;
                    }
                }
                else
                {
                    if (MessageBox.Show("Exit program?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                    }
                    else
                    {
                        e.Cancel = true; //CANCEL QUIT
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Components are disposed only when called through Dispose(), not from a finalizer, and
        /// then the base Form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
