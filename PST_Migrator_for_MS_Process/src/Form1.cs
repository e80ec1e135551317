/*
 * Builds a PST inventory by walking folders and files, reading each qualifying PST mailbox and
 * upserting one row per file path into the Inventory table. ProcessDir and ProcessFile fill an
 * OBRARO_PST_Track from file-system data, call GetEmailFromPST to add mailbox data, then send an
 * IF NOT EXISTS INSERT / ELSE UPDATE keyed on PstPath through the shared SQL object.
 * GetEmailFromPST scans folders through ProcessEmailFolder, which counts addresses into FoundEmail
 * lists and tracks the newest modification time through CheckNewestData. GetTopAddr then reduces
 * each list to its most frequent address. Program.excludedPaths, Program.settings,
 * Program.invRunning and Program.pstProcessing are shared with the rest of the program.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using pst;
using System.Linq;


namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Walks a directory tree depth first: it inventories the PST files of this directory, then
        /// recurses into each child directory with the same SQL object. Returns false on every
        /// path, so callers learn of failures only through the inventory log.
        /// </summary>
        private bool ProcessDir(string path, ref SQL oSQL)
        {
            try
            {
                // Program.invRunning is read only on entry to each directory, so clearing it stops
                // descent into further directories, but the files of a directory already being
                // processed are still finished.
                if (Program.invRunning)
                {
                    // Exclusion is an exact, case-insensitive full-path match rather than a prefix
                    // test; an excluded directory is never opened, so its whole subtree is skipped
                    // along with it.
                    if (!Program.excludedPaths.Contains(path, StringComparer.OrdinalIgnoreCase))
                    {
                        DirectoryInfo di = new DirectoryInfo(path);
                        // A three-letter extension pattern in a Windows search can also return
                        // longer extensions such as ".pst1", which is why the extension is checked
                        // again below.
                        IEnumerable<FileInfo> files = di.GetFiles("*.pst");
                        foreach (FileInfo fi in files)
                        {
                            try
                            {
                                // Individual files can be excluded by their full path, compared
                                // case-insensitively like the directories.
                                if (!Program.excludedPaths.Contains(fi.FullName, StringComparer.OrdinalIgnoreCase))
                                {
                                    // FileInfo.Extension includes the dot, so a length of 4 with
                                    // the upper-case test below keeps only files ending exactly in
                                    // ".pst" in any casing.
                                    if (fi.Extension.Length == 4)
                                    {
                                        if (fi.Extension.ToUpper() == ".PST")
                                        {
                                            // Invoke runs the append on the UI thread and waits
                                            // for it, so the log box can be updated while this
                                            // walk runs on another thread.
                                            this.Invoke((Action)(() =>
                                            {
                                                richTextBox1.AppendText("Processing PST - " + fi.FullName + "\r\n");
                                            }));
                                            Program.WriteLogEntry(Program.settings.InvLogFilePath, "Processing PST", fi.FullName);
                                            // The tracking record starts with what the file system
                                            // reports; mailbox fields are added only if the file
                                            // passes the size and age test below.
                                            OBRARO_PST_Track pstTrack = new OBRARO_PST_Track();
                                            pstTrack.SourceExists = true;
                                            pstTrack.Path = fi.FullName;
                                            pstTrack.LastFileSize = fi.Length;
                                            pstTrack.CreatedTimeStamp = fi.CreationTime;
                                            pstTrack.ModifiedTimeStamp = fi.LastWriteTime;
                                            pstTrack.LastAccessTimeStamp = fi.LastAccessTime;
                                            // Both conditions must hold: the size must be strictly
                                            // greater than MinFileSizeInv, and the last write at
                                            // least 24 hours old. With MinFileSizeInv = 1024, a
                                            // 1024-byte file, or a large file written an hour ago,
                                            // is not opened.
                                            if ((fi.Length > Program.settings.MinFileSizeInv) && (fi.LastWriteTime <= DateTime.Now.AddDays(-1)))
                                            {
                                                // pstTrack is filled in place; GetEmailFromPST
                                                // catches its own errors, so a file that cannot be
                                                // read still reaches the database write below.
                                                GetEmailFromPST(fi.FullName, ref pstTrack);
                                            }
                                            else
                                            {
                                                // Skipped files are only logged here; they still get
                                                // an Inventory row carrying the file-system values.
                                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "File too small to inventory or modified timestamp too new.", fi.FullName + " - " + fi.Length.ToString());
                                            }
                                            // One batch either inserts a new row or updates the
                                            // row with the same PstPath, so rescanning a path
                                            // never adds a second row. Every text value has its
                                            // single quotes doubled to fit inside a T-SQL string
                                            // literal, for example O'Neil becomes O''Neil.
                                            // Numbers, flags and dates are written as their
                                            // ToString text in quotes. FileName is set only when
                                            // the row is inserted.
                                            string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pstTrack.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, FileName, SourceExists, TopSentSMTP, TopSentOther, TopReceivedSMTP, TopReceivedOther, PasswordProtected, ModifiedTimeStamp, NewestDataModifiedTimeStamp, InitialFileSize, LastFileSize, DisconnectedElementCount, CreatedTimeStamp, LastAccessTimeStamp, LikelyCorrupted, RecordModified) VALUES ('" + pstTrack.Path.Replace("'", "''") + "', '" + pstTrack.FileName().Replace("'", "''") + "', '" + pstTrack.SourceExists.ToString() + "', '" + pstTrack.TopSentSMTP.Replace("'", "''") + "', '" + pstTrack.TopSentNonSMTP.Replace("'", "''") + "', '" + pstTrack.TopReceivedSMTP.Replace("'", "''") + "', '" + pstTrack.TopReceivedNonSMTP.Replace("'", "''") + "', '" + pstTrack.PasswordProtected.ToString() + "', '" + pstTrack.ModifiedTimeStamp.ToString() + "', '" + pstTrack.NewestDataModifiedTimeStamp.ToString() + "', '" + pstTrack.InitialFileSize.ToString() + "', '" + pstTrack.LastFileSize.ToString() + "', '" + pstTrack.DisconnectedElementCount.ToString() + "', '" + pstTrack.CreatedTimeStamp.ToString() + "', '" + pstTrack.LastAccessTimeStamp.ToString() + "', '" + pstTrack.LikelyCorrupted.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET SourceExists = '" + pstTrack.SourceExists.ToString() + "', TopSentSMTP = '" + pstTrack.TopSentSMTP.Replace("'", "''") + "', TopSentOther = '" + pstTrack.TopSentNonSMTP.Replace("'", "''") + "', TopReceivedSMTP = '" + pstTrack.TopReceivedSMTP.Replace("'", "''") + "', TopReceivedOther = '" + pstTrack.TopReceivedNonSMTP.Replace("'", "''") + "', PasswordProtected = '" + pstTrack.PasswordProtected.ToString() + "', ModifiedTimeStamp = '" + pstTrack.ModifiedTimeStamp.ToString() + "', NewestDataModifiedTimeStamp = '" + pstTrack.NewestDataModifiedTimeStamp.ToString() + "', InitialFileSize = '" + pstTrack.InitialFileSize.ToString() + "', LastFileSize = '" + pstTrack.LastFileSize.ToString() + "', DisconnectedElementCount = '" + pstTrack.DisconnectedElementCount.ToString() + "', CreatedTimeStamp = '" + pstTrack.CreatedTimeStamp.ToString() + "', LastAccessTimeStamp = '" + pstTrack.LastAccessTimeStamp.ToString() + "', LikelyCorrupted = '" + pstTrack.LikelyCorrupted.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pstTrack.Path.Replace("'", "''") + "'";
                                            // With verbose logging the full statement text is
                                            // written to the inventory log.
                                            if (Program.settings.VerboseLog)
                                            {
                                                Program.WriteLogEntry(Program.settings.InvLogFilePath, sqlQry, "");
                                            }
                                            // The statement runs once per file, so a failure here
                                            // is caught by the per-file handler and the loop moves
                                            // on to the next file.
                                            oSQL.Ex_NonQuery(sqlQry);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is logged and the loop continues with the
                                // remaining files of the directory.
                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing file.", ex.Message);
                            }
                        }
                        // Child directories are listed only after every file of this directory has
                        // been handled, which gives the depth-first, files-first order.
                        DirectoryInfo[] directories = di.GetDirectories("*.*");
                        foreach (DirectoryInfo childDi in directories)
                        {
                            if (childDi.FullName.Length >= 1)
                            {
                                // The same SQL object is passed down through every level of the
                                // recursion.
                                ProcessDir(childDi.FullName, ref oSQL);
                            }
                        }
                    }
                    else
                    {
                        Program.WriteLogEntry(Program.settings.InvLogFilePath, "Path excluded", path);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure to list this directory, such as denied access, is logged and its whole
                // subtree is skipped; the caller's loop then continues with the next sibling.
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing directory.", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Inventories one PST path with the same steps as the per-file body of ProcessDir, but it
        /// does not check Program.invRunning. It returns false on every path.
        /// </summary>
        private bool ProcessFile(string path, ref SQL oSQL)
        {
            try
            {
                try
                {
                    // The given path is matched against the exclusion list exactly and
                    // case-insensitively, as in ProcessDir.
                    if (!Program.excludedPaths.Contains(path, StringComparer.OrdinalIgnoreCase))
                    {
                        FileInfo fi = new FileInfo(path);
                        // Any path not ending exactly in ".pst" is passed over without a log
                        // entry.
                        if (fi.Extension.Length == 4)
                        {
                            if (fi.Extension.ToUpper() == ".PST")
                            {
                                this.Invoke((Action)(() =>
                                {
                                    richTextBox1.AppendText("Processing PST - " + fi.FullName + "\r\n");
                                }));
                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Processing PST", fi.FullName);
                                OBRARO_PST_Track pstTrack = new OBRARO_PST_Track();
                                pstTrack.SourceExists = true;
                                pstTrack.Path = fi.FullName;
                                pstTrack.LastFileSize = fi.Length;
                                pstTrack.CreatedTimeStamp = fi.CreationTime;
                                pstTrack.ModifiedTimeStamp = fi.LastWriteTime;
                                pstTrack.LastAccessTimeStamp = fi.LastAccessTime;
                                // Uses the same strictly-greater size test and one-day age test as
                                // ProcessDir.
                                if ((fi.Length > Program.settings.MinFileSizeInv) && (fi.LastWriteTime <= DateTime.Now.AddDays(-1)))
                                {
                                    GetEmailFromPST(fi.FullName, ref pstTrack);
                                }
                                else
                                {
                                    // Unlike the directory walk, this entry also records the
                                    // last-write time, which shows which of the two conditions
                                    // caused the skip.
                                    Program.WriteLogEntry(Program.settings.InvLogFilePath, "File too small to inventory or modified timestamp too new.", fi.FullName + " - " + fi.Length.ToString() + " - " + fi.LastWriteTime.ToString());
                                }
                                // Same upsert as in ProcessDir, except that this statement neither
                                // inserts nor updates NewestDataModifiedTimeStamp.
                                string sqlQry = "IF NOT EXISTS(SELECT * FROM Inventory WHERE PstPath = '" + pstTrack.Path.Replace("'", "''") + "') INSERT INTO Inventory(PstPath, FileName, SourceExists, TopSentSMTP, TopSentOther, TopReceivedSMTP, TopReceivedOther, PasswordProtected, ModifiedTimeStamp, InitialFileSize, LastFileSize, DisconnectedElementCount, CreatedTimeStamp, LastAccessTimeStamp, LikelyCorrupted, RecordModified) VALUES ('" + pstTrack.Path.Replace("'", "''") + "', '" + pstTrack.FileName().Replace("'", "''") + "', '" + pstTrack.SourceExists.ToString() + "', '" + pstTrack.TopSentSMTP.Replace("'", "''") + "', '" + pstTrack.TopSentNonSMTP.Replace("'", "''") + "', '" + pstTrack.TopReceivedSMTP.Replace("'", "''") + "', '" + pstTrack.TopReceivedNonSMTP.Replace("'", "''") + "', '" + pstTrack.PasswordProtected.ToString() + "', '" + pstTrack.ModifiedTimeStamp.ToString() + "', '" + pstTrack.InitialFileSize.ToString() + "', '" + pstTrack.LastFileSize.ToString() + "', '" + pstTrack.DisconnectedElementCount.ToString() + "', '" + pstTrack.CreatedTimeStamp.ToString() + "', '" + pstTrack.LastAccessTimeStamp.ToString() + "', '" + pstTrack.LikelyCorrupted.ToString() + "', '" + DateTime.Now.ToString() + "') ELSE UPDATE Inventory SET SourceExists = '" + pstTrack.SourceExists.ToString() + "', TopSentSMTP = '" + pstTrack.TopSentSMTP.Replace("'", "''") + "', TopSentOther = '" + pstTrack.TopSentNonSMTP.Replace("'", "''") + "', TopReceivedSMTP = '" + pstTrack.TopReceivedSMTP.Replace("'", "''") + "', TopReceivedOther = '" + pstTrack.TopReceivedNonSMTP.Replace("'", "''") + "', PasswordProtected = '" + pstTrack.PasswordProtected.ToString() + "', ModifiedTimeStamp = '" + pstTrack.ModifiedTimeStamp.ToString() + "', InitialFileSize = '" + pstTrack.InitialFileSize.ToString() + "', LastFileSize = '" + pstTrack.LastFileSize.ToString() + "', DisconnectedElementCount = '" + pstTrack.DisconnectedElementCount.ToString() + "', CreatedTimeStamp = '" + pstTrack.CreatedTimeStamp.ToString() + "', LastAccessTimeStamp = '" + pstTrack.LastAccessTimeStamp.ToString() + "', LikelyCorrupted = '" + pstTrack.LikelyCorrupted.ToString() + "', RecordModified = '" + DateTime.Now.ToString() + "'  WHERE PstPath = '" + pstTrack.Path.Replace("'", "''") + "'";
                                if (Program.settings.VerboseLog)
                                {
                                    Program.WriteLogEntry(Program.settings.InvLogFilePath, sqlQry, "");
                                }
                                oSQL.Ex_NonQuery(sqlQry);
                            }
                        }
                    }
                    else
                    {
                        Program.WriteLogEntry(Program.settings.InvLogFilePath, "Path excluded", path);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure for this path, including in the database call, is logged as a
                    // file error.
                    Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing file.", ex.Message);
                }
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing directory.", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Opens the PST exclusively and scans Sent Items first, then the root folder, then the
        /// other top-level folders. It keeps sent and received addresses in separate SMTP and
        /// non-SMTP count lists. At the end it stores the top address of each list, the message
        /// total and the newest modification time in pstTrack. It returns false in all cases;
        /// failures appear only in the log and in LikelyCorrupted.
        /// </summary>
        private static bool GetEmailFromPST(string path, ref OBRARO_PST_Track pstTrack)
        {
            Stream pstStream = null;
            try
            {
                // These two flags are shared by every ProcessEmailFolder call. Once either is set,
                // every later folder pass is skipped.
                bool countExceededSMTP = false;
                bool countExceededNonSMTP = false;
                // Starts at DateTime.MinValue, so the first message that carries a modification
                // time always replaces it.
                DateTime newestDataModifiedTimeStamp = DateTime.MinValue;
                // Sent addresses go into the first pair of lists and received or account addresses
                // into the second pair, each split into SMTP and non-SMTP.
                List<FoundEmail> foundEmails = new List<FoundEmail>();
                List<FoundEmail> receivedEmails = new List<FoundEmail>();
                List<FoundEmail> foundEmailsNonSMTP = new List<FoundEmail>();
                List<FoundEmail> receivedEmailsNonSMTP = new List<FoundEmail>();
                // FileShare.None refuses the open while another process holds the file, and blocks
                // other access while it is read; that failure is caught and logged below.
                pstStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
                PSTFile pstFile = PSTFile.Open(pstStream);
                // Process PSTs
                try
                {
                    //Pull Password Value
                    pst.utilities.BinaryData pstPassObject = pstFile.MessageStore.GetProperty(MAPIProperties.PidTagPstPassword).Value.Value;
                    // Convert Value to BinaryData
                    byte[] newByteArr = BitConverter.GetBytes(0);
                    // The stored password property bytes are compared as hex text with the bytes
                    // of the integer 0; any difference marks the file as protected. If the
                    // property cannot be read, the error is logged and PasswordProtected is left
                    // unchanged.
                    if (BitConverter.ToString((byte[])pstPassObject) != BitConverter.ToString((byte[])pst.utilities.BinaryData.OfValue(newByteArr)))
                    {
                        pstTrack.PasswordProtected = true;
                    }
                    else
                    {
                        pstTrack.PasswordProtected = false;
                    }
                }
                catch (Exception ex)
                {
                    Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error checking password of PST.", ex.Message);
                }
                // The flag is raised before the root folder is read and cleared right after. If
                // GetRootMailboxFolder throws, control jumps to the outer catch and the record
                // keeps LikelyCorrupted = true.
                pstTrack.LikelyCorrupted = true;
                var subFolder = pstFile.GetRootMailboxFolder();
                pstTrack.LikelyCorrupted = false;
                int disconnectedElementCount = 0;
                // The first pass looks only for the top-level folder named Sent Items and scans it
                // and all its subfolders as sent mail.
                foreach (pst.Folder folder in subFolder.GetSubFolders())
                {
                    //Process Sent Items first for faster log on frequent bad addresses
                    if (folder.GetProperty(MAPIProperties.PidTagDisplayName).HasValue && !countExceededSMTP && !countExceededNonSMTP)
                    {
                        // The display name is upper-cased before the comparison, so "Sent Items"
                        // matches in any casing.
                        if (folder.GetProperty(MAPIProperties.PidTagDisplayName).Value.Value.ToUnicode().ToUpper() == "SENT ITEMS")
                        {
                            ProcessEmailFolder(folder, true, ref countExceededSMTP, ref countExceededNonSMTP, ref disconnectedElementCount, true, ref foundEmails, ref foundEmailsNonSMTP, ref newestDataModifiedTimeStamp);
                        }
                    }
                }
                //Process Root Folder
                if (subFolder.GetProperty(MAPIProperties.PidTagDisplayName).HasValue && !countExceededSMTP && !countExceededNonSMTP)
                {
                    // The root folder's own messages are scanned with subfolder search off; its
                    // subfolders are handled by the loop below.
                    ProcessEmailFolder(subFolder, false, ref countExceededSMTP, ref countExceededNonSMTP, ref disconnectedElementCount, false, ref receivedEmails, ref receivedEmailsNonSMTP, ref newestDataModifiedTimeStamp);
                }
                //Process root subfolders
                foreach (pst.Folder folder in subFolder.GetSubFolders())
                {
                    // The third pass scans every other named top-level folder and its subfolders
                    // as received mail, stopping as soon as either count flag is set.
                    if (folder.GetProperty(MAPIProperties.PidTagDisplayName).HasValue && !countExceededSMTP && !countExceededNonSMTP)
                    {
                        // Each top-level folder name is also written to the console.
                        Console.WriteLine(folder.GetProperty(MAPIProperties.PidTagDisplayName).Value.Value.ToUnicode());
                        if (folder.GetProperty(MAPIProperties.PidTagDisplayName).Value.Value.ToUnicode().ToUpper() == "SENT ITEMS")
                        {
                            // Skip Processing - Sent Items already processed
                        }
                        else
                        {
                            ProcessEmailFolder(folder, false, ref countExceededSMTP, ref countExceededNonSMTP, ref disconnectedElementCount, true, ref receivedEmails, ref receivedEmailsNonSMTP, ref newestDataModifiedTimeStamp);
                        }
                    }
                }
                // The stream is closed once all folders are read, so the file is released before
                // the address totals are computed.
                pstStream.Close();
                pstFile = null;
                pstStream.Dispose();
                // The count includes every message visited in all three passes, whether or not it
                // carried any address.
                pstTrack.DisconnectedElementCount = disconnectedElementCount;
                string topSentAddr = "";
                int topSentAddrCount = 0;
                // Each GetTopAddr call starts from "" and 0, so an empty list stores an empty
                // address with count 0.
                GetTopAddr(foundEmails, ref topSentAddr, ref topSentAddrCount);
                pstTrack.TopSentSMTP = topSentAddr;
                pstTrack.TopSentSMTPCount = topSentAddrCount;
                pstTrack.NewestDataModifiedTimeStamp = newestDataModifiedTimeStamp;
                string topRecAddr = "";
                int topRecAddrCount = 0;
                // The received top address comes from both the account-name and the received-by
                // checks, which share the same lists.
                GetTopAddr(receivedEmails, ref topRecAddr, ref topRecAddrCount);
                pstTrack.TopReceivedSMTP = topRecAddr;
                pstTrack.TopReceivedSMTPCount = topRecAddrCount;
                string topSentAddrNonSMTP = "";
                int topSentAddrCountNonSMTP = 0;
                GetTopAddr(foundEmailsNonSMTP, ref topSentAddrNonSMTP, ref topSentAddrCountNonSMTP);
                pstTrack.TopSentNonSMTP = topSentAddrNonSMTP;
                pstTrack.TopSentNonSMTPCount = topSentAddrCountNonSMTP;
                string topRecAddrNonSMTP = "";
                int topRecAddrCountNonSMTP = 0;
                GetTopAddr(receivedEmailsNonSMTP, ref topRecAddrNonSMTP, ref topRecAddrCountNonSMTP);
                pstTrack.TopReceivedNonSMTP = topRecAddrNonSMTP;
                pstTrack.TopReceivedNonSMTPCount = topRecAddrCountNonSMTP;
            }
            catch (Exception ex)
            {
                // A file that fails to read after the open is closed here, so it stays unlocked.
                pstStream?.Close();
                // A failure before the totals are stored leaves the address and count fields of
                // pstTrack as they were.
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error reading PST for addressing.", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Scans one folder's messages and, when searchSubs is set, all of its subfolders
        /// recursively, adding addresses to the two lists passed in. For sent items it reads the
        /// sender address; otherwise it reads the internet account name and the received-by
        /// address. Each address goes to the SMTP list if it contains "@", and to the non-SMTP list
        /// if it contains neither "@" nor "Microsoft Exchange". Every error is logged and does not
        /// reach the caller.
        /// </summary>
        private static void ProcessEmailFolder(pst.Folder fold, bool isSentItems, ref bool countExceededSMTP, ref bool countExceededNonSMTP, ref int elementCount, bool searchSubs, ref List<FoundEmail> foundSMTPList, ref List<FoundEmail> foundNonSMTPList, ref DateTime newestDataModifiedTimeStamp)
        {
            
            try
            {
                // Once either count flag is set, this and every later call return without reading
                // anything.
                if (fold != null && !countExceededSMTP && !countExceededNonSMTP)
                {
                    try
                    {
                        // If listing the messages fails, the error is logged and the subfolder
                        // search below still runs.
                        foreach (pst.Message msg in fold.GetMessagesList())
                        {
                            // The counter goes up before any property is read, so messages whose
                            // properties fail to read are still counted.
                            elementCount++;
                            try
                            {
                                if (msg.GetProperty(MAPIProperties.PidTagLastModificationTime).HasValue)
                                {
                                    // The property value is handed over as raw bytes, which
                                    // CheckNewestData decodes as a FILETIME.
                                    CheckNewestData((byte[])msg.GetProperty(MAPIProperties.PidTagLastModificationTime).Value.Value, ref newestDataModifiedTimeStamp);
                                }
                                // Check Sender Address in Sent Items (but only for SMTP)
                                if (isSentItems)
                                {
                                    // Sent messages contribute only their sender address; messages
                                    // without one add nothing to either list.
                                    if (msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).HasValue)
                                    {
                                        // Any value containing "@" is treated as an SMTP address,
                                        // whatever else it contains.
                                        if (msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode().Contains("@"))
                                        {
                                            try
                                            {
                                                var foundEmail = foundSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (foundEmail != null)
                                                {
                                                    // Once an address reaches the limit its count stops
                                                    // growing. With ItemExitCountSMTP = 3, the fourth
                                                    // sighting of the same address sets the flag only if
                                                    // the newest timestamp seen so far is later than
                                                    // NewestDataExitDate; otherwise the sighting is
                                                    // dropped and the count stays at 3.
                                                    if (foundEmail.FoundCount >= Program.settings.ItemExitCountSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        // The newest timestamp includes the current message,
                                                        // because CheckNewestData ran first for it.
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededSMTP = true;
                                                            // Returning here also skips this folder's
                                                            // subfolders; the callers check the flag before each
                                                            // further folder, so the whole PST scan ends.
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Counts below the limit go up by one per message.
                                                        foundEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    // A new address starts with a count of 1.
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                // If the lookup or update throws, the address is
                                                // added as a new entry with a count of 1.
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundSMTPList.Add(newEmail);
                                            }
                                        }
                                        // A value without "@" goes to the non-SMTP list unless it
                                        // contains the text "Microsoft Exchange", in which case it
                                        // is ignored.
                                        if (!(msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode().Contains("@")) && !(msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode().Contains("Microsoft Exchange")))
                                        {
                                            try
                                            {
                                                // The non-SMTP list uses its own limit,
                                                // ItemExitCountNonSMTP, with the same date condition
                                                // before it sets its flag.
                                                var foundEmail = foundNonSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (foundEmail != null)
                                                {
                                                    if (foundEmail.FoundCount >= Program.settings.ItemExitCountNonSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededNonSMTP = true;
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        foundEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundNonSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidTagSenderEmailAddress).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundNonSMTPList.Add(newEmail);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Check Account Name of Sent messages in Other Folders
                                    if (msg.GetProperty(MAPIProperties.PidLidInternetAccountName).HasValue)
                                    {
                                        // Outside Sent Items, the internet account name recorded
                                        // on a message is counted in the lists passed in;
                                        // GetEmailFromPST passes the received lists for these
                                        // folders.
                                        if (msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode().Contains("@"))
                                        {
                                            try
                                            {
                                                // The same lookup, limit and date-condition rules as
                                                // the sender checks apply to the account name.
                                                var foundEmail = foundSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (foundEmail != null)
                                                {
                                                    if (foundEmail.FoundCount >= Program.settings.ItemExitCountSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededSMTP = true;
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        foundEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundSMTPList.Add(newEmail);
                                            }
                                        }
                                        // Account names without "@" are counted as non-SMTP unless
                                        // they mention "Microsoft Exchange".
                                        if (!(msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode().Contains("@")) && !(msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode().Contains("Microsoft Exchange")))
                                        {
                                            try
                                            {
                                                var foundEmail = foundNonSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (foundEmail != null)
                                                {
                                                    if (foundEmail.FoundCount >= Program.settings.ItemExitCountNonSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededNonSMTP = true;
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        foundEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundNonSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidLidInternetAccountName).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundNonSMTPList.Add(newEmail);
                                            }
                                        }
                                    }
                                    // Check Received Email Address in Other Folders (but only for SMTP)
                                    if (msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).HasValue)
                                    {
                                        // The received-by address is checked for every message,
                                        // after the account name, so one message can add to the
                                        // lists twice.
                                        if (msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode().Contains("@"))
                                        {
                                            try
                                            {
                                                // The lookup uses the same SMTP list as the account
                                                // name, so one address found through either property
                                                // builds a single count.
                                                var receivedEmail = foundSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (receivedEmail != null)
                                                {
                                                    if (receivedEmail.FoundCount >= Program.settings.ItemExitCountSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededSMTP = true;
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        receivedEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundSMTPList.Add(newEmail);
                                            }
                                        }
                                        // Received-by values without "@" follow the same non-SMTP
                                        // rule and exclusion as the other properties.
                                        if (!(msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode().Contains("@")) && !(msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode().Contains("Microsoft Exchange")))
                                        {
                                            try
                                            {
                                                var receivedEmail = foundNonSMTPList.Where(a => a.Email.ToString() == msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode()).FirstOrDefault();
                                                if (receivedEmail != null)
                                                {
                                                    if (receivedEmail.FoundCount >= Program.settings.ItemExitCountNonSMTP) // Assume accurace has been reached for this Email Address
                                                    {
                                                        if (newestDataModifiedTimeStamp > Program.settings.NewestDataExitDate)
                                                        {
                                                            countExceededNonSMTP = true;
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        receivedEmail.FoundCount++;
                                                    }
                                                }
                                                else
                                                {
                                                    FoundEmail newEmail = new FoundEmail();
                                                    newEmail.Email = msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode();
                                                    newEmail.FoundCount++;
                                                    foundNonSMTPList.Add(newEmail);
                                                }
                                            }
                                            catch
                                            {
                                                FoundEmail newEmail = new FoundEmail();
                                                newEmail.Email = msg.GetProperty(MAPIProperties.PidTagReceivedByEmailAddress).Value.Value.ToUnicode();
                                                newEmail.FoundCount++;
                                                foundNonSMTPList.Add(newEmail);
                                            }
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                // A failure on one message is logged and the loop moves on to the
                                // next message in the folder.
                                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error getting PST message.", ex.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing PST folder.", ex.Message);
                    }
                    try
                    {
                        // Search sub-folders
                        if (!countExceededSMTP && !countExceededNonSMTP && searchSubs)
                        {
                            // Each subfolder inherits isSentItems and searchSubs and shares the
                            // same counters, lists and timestamp.
                            foreach (pst.Folder subFolder in fold.GetSubFolders())
                            {
                                ProcessEmailFolder(subFolder, isSentItems, ref countExceededSMTP, ref countExceededNonSMTP, ref elementCount, searchSubs, ref foundSMTPList, ref foundNonSMTPList, ref newestDataModifiedTimeStamp);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while listing or recursing into subfolders is logged, and the
                        // remaining subfolders of this folder are skipped.
                        Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing PST subfolders.", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error processing MAPI subfolders.", ex.Message);
            }
        }

        /// <summary>
        /// Updates the Newest Data Modified DateTime when a data item with LastModificationTime is processed.
        /// </summary>
        /// <param name="binaryData">Byte array of LastModificationTime</param>
        /// <param name="newestDataModifiedTimeStamp">The newest data modified DateTime</param>
        private static void CheckNewestData(byte[] binaryData, ref DateTime newestDataModifiedTimeStamp)
        {
            try
            {
                // Reads the first 8 bytes as a little-endian 64-bit FILETIME; an array shorter
                // than 8 bytes throws and is logged below.
                long ftValue = BitConverter.ToInt64(binaryData, 0); //Get the FileTime values.
                // FromFileTime returns local time and throws for negative or out-of-range values,
                // which the catch below logs.
                DateTime modificationTime = DateTime.FromFileTime(ftValue); //Convert back to DateTime.
                // Only a strictly later time replaces the stored value, so an equal time leaves it
                // unchanged.
                if (modificationTime > newestDataModifiedTimeStamp)
                {
                    newestDataModifiedTimeStamp = modificationTime; // Change Newest Data Modified DateTime if this data is newer.
                }
            }
            catch(Exception ex)
            {
                // A bad value leaves the stored timestamp unchanged.
                Program.WriteLogEntry(Program.settings.InvLogFilePath, "Error updating newest data modified.", ex.Message);
            }
        }

        /// <summary>
        /// Gets the address with the highest count in a list and sets the corresponding variables.
        /// </summary>
        /// <param name="searchList">Foound Email list to check for email addresses.</param>
        /// <param name="address">The email address with the highest count.</param>
        /// <param name="addrCount">The count corresponding with the email address.</param>
        private static bool GetTopAddr(List<FoundEmail> searchList, ref string address, ref int addrCount)
        {
            try
            {
                // An empty list clears both outputs; a null list throws and is cleared by the
                // catch.
                if (searchList.Count >= 1) // If we have anything to process
                {
                    bool topAddrProcessed = false;
                    int topAddrCount = 0;
                    foreach (var addrItem in searchList)
                    {
                        // The comparison is strictly greater, so on a tie the address listed first
                        // wins. For a:2, b:5, c:5 the result is b with 5.
                        if (addrItem.FoundCount > topAddrCount) // If this email address sent/received the most items, set new top values.
                        {
                            topAddrCount = addrItem.FoundCount;
                            address = addrItem.Email;
                            addrCount = addrItem.FoundCount;
                        }
                        topAddrProcessed = true;
                    }
                    if (!topAddrProcessed) // If we don't have a valid address.
                    {
                        address = "";
                        addrCount = 0;
                    }
                }
                else
                {
                    address = "";
                    addrCount = 0;
                }
            }
            catch
            {
                // Any failure resets the outputs to an empty address and a count of 0.
                address = "";
                addrCount = 0;
            }
            return false;
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Each line of the text box is followed by one space, so lines "C:\a" and "C:\b" give
            // "C:\a C:\b ".
            string pathList = "";
            foreach(string path in textBox2.Lines)
            {
                pathList += path + " ";
            }
            // The path list is stored in settings before the start or stop branch is chosen, so it
            // is updated on every click.
            Program.settings.ProcessPSTsSQL = pathList;
            // The button's caption is its state, so changing either caption text breaks the
            // toggle.
            if (this.button4.Text == "Process PSTs")
            {
                this.button4.ForeColor = Color.Black;
                this.button4.Text = "Stop Processing";
                // The original back colour is saved before the button turns red, so the stop
                // branch or the busy branch can restore it.
                lastButton4Color = this.button4.BackColor;
                this.button4.BackColor = Color.Red;
                // A worker that is still finishing an earlier run cannot be started again, so the
                // button is reverted, the run flag is left clear and the user is told to wait.
                if (!bw2Running)
                {
                    // The processing flag is set before the worker starts.
                    Program.pstProcessing = true;
                    this.backgroundWorker2.RunWorkerAsync();
                }
                else
                {
                    this.button4.Text = "Process PSTs";
                    this.button4.BackColor = lastButton4Color;
                    MessageBox.Show("Background worker still working.  Wait for current work to complete before running again.");
                }
            }
            else if (this.button4.Text == "Stop Processing")
            {
                this.button4.Text = "Process PSTs";
                this.button4.BackColor = lastButton4Color;
                // The stop branch only resets the button and clears Program.pstProcessing; nothing
                // here cancels the worker directly.
                Program.pstProcessing = false;
            }
        }
    }
}
