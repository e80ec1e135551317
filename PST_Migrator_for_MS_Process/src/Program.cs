/*
 * Starts the application. It loads settings from the registry as XML, builds fixed column
 * definitions for the inventory, search path, result and excluded-path tables, settles the three
 * log file paths, and saves the settings. It then runs the main form and saves the settings again
 * when the form closes. Static fields hold the shared settings, column lists and run-state flags.
 * Logging writes tab-separated lines and catches its own exceptions, and each bool helper returns
 * false on every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace PST_Migrator_for_MS_Process {
    static class Program {
        /// <summary>
        /// LoadSettings replaces this object when deserializing succeeds; if it fails, this default
        /// instance stays. The property grid edits this same object, and WriteRegSettings saves it.
        /// </summary>
        public static Settings settings = new Settings();

        /// <summary>
        /// LoadColumnList only appends to these lists, so it must run once per process; a second
        /// call would list every column twice.
        /// </summary>
        public static List<InventoryColumns> invTableColumns = new List<InventoryColumns>();
        public static List<SearchPathColumn> spTableColumns = new List<SearchPathColumn>();
        public static List<PurviewResultColumn> prTableColumns = new List<PurviewResultColumn>();
        public static List<ExcludedColumn> excludedColumns = new List<ExcludedColumn>();
        public static List<string> excludedPaths = new List<string>();

        /// <summary>
        /// These defaults apply when the saved setting is shorter than four characters, and Main
        /// then writes the default back into settings.
        /// </summary>
        private static string logFilePath = @"c:\users\public\log.tsv";
        private static string invLogFilePath = @"c:\users\public\inventory-log.tsv";
        private static string uploadLogFilePath = @"c:\users\public\upload-log.tsv";

        /// <summary>
        /// All settings are stored as one serialized XML string under this registry key and value
        /// name. It is read at start and written at start and at exit.
        /// </summary>
        static readonly string settingsRegPath = @"Software\OBRAROSoftware\PST_Migrator_for_MS_Process\Parameters";
        static readonly string settingsValueName = "SettingsXML";

        public static bool invRunning = false;
        public static bool pstProcessing = false;
        public static bool pstRemovalRunning = false;

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            // Settings must load before the log path checks, because those checks read paths from
            // the loaded settings. Any loading error goes to the default log path, since the
            // configured path is not known yet.
            LoadSettings();
            LoadColumnList();
            // A length of at least four counts as a configured path; "c:\x" is just long enough.
            // The old file is renamed with a timestamp. A shorter value is replaced by the
            // default, and that log is not renamed.
            if (settings.LogFilePath.Length >= 4) {
                logFilePath = settings.LogFilePath;
                RenameLastLog(logFilePath);
            }
            else {
                settings.LogFilePath = logFilePath;
            }
            if (settings.InvLogFilePath.Length >= 4) {
                invLogFilePath = settings.InvLogFilePath;
                RenameLastLog(invLogFilePath);
            }
            else {
                settings.InvLogFilePath = invLogFilePath;
            }
            if (settings.UploadLogFilePath.Length >= 4) {
                uploadLogFilePath = settings.UploadLogFilePath;
                RenameLastLog(uploadLogFilePath);
            }
            else {
                settings.UploadLogFilePath = uploadLogFilePath;
            }

            // Saves any defaults just filled in before the form opens.
            WriteRegSettings();

            string headerLine = "DateTimeStamp" + "\t" + "Message" + "\t" + "Data";
            // The "Header" message makes WriteLogEntry delete the file first, then write the
            // column line and the process name, version and location. With the default main log
            // path, the previous log is deleted rather than renamed.
            WriteLogEntry(logFilePath, "Header", headerLine, 0);
            // System DPI awareness is set by DpiAwareness in App.config (net48).
            Application.EnableVisualStyles();
            // This must be called before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // This call blocks until the main form closes. The WriteRegSettings call after it
            // saves any edits made through the property grid.
            Application.Run(new Form1());


            WriteRegSettings();
        }

        /// <summary>
        /// Reads the XML string from the registry and deserializes it into settings. Any exception
        /// is logged with error level 8, and the default Settings instance stays in place. It
        /// returns false whether or not loading worked.
        /// </summary>
        static bool LoadSettings() {
            Registry regTasks = new Registry();
            // The log path here is the static default, because settings have not been loaded yet.
            regTasks.LogFilePath = logFilePath;
            XML_Tasks xmlTasks = new XML_Tasks();
            try {
                settings = xmlTasks.DeSerializeSettings(regTasks.RegReadString(settingsRegPath, settingsValueName));
            }
            catch (Exception e) {
                WriteLogEntry(logFilePath, "Error loading settings.", e.Message, 8);
            }
            return false;
        }

        /// <summary>
        /// Appends the column definitions in a fixed order: inventory columns, then search path,
        /// result and excluded-path columns. Datetime and bigint inventory entries keep the default
        /// ColumnLength of "0", while the result columns set "0" explicitly.
        /// </summary>
        static bool LoadColumnList() {
            try {
                // these are the required columns to process
                InventoryColumns invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "1024";
                invColumns.ColumnName = "PstPath";
                invTableColumns.Add(invColumns);
                // A fresh instance is created before each Add. If one instance were reused, every
                // entry would be the same object and would show the last column's values.
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "256";
                invColumns.ColumnName = "FileName";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "SourceExists";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "256";
                invColumns.ColumnName = "TopSentSMTP";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "256";
                invColumns.ColumnName = "TopSentOther";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "256";
                invColumns.ColumnName = "TopReceivedSMTP";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "1024";
                invColumns.ColumnName = "TopReceivedOther";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "PasswordProtected";
                invTableColumns.Add(invColumns);
                // No length is set for datetime columns, so this entry keeps the default "0".
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "ModifiedTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "NewestDataModifiedTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "bigint";
                invColumns.ColumnName = "InitialFileSize";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "bigint";
                invColumns.ColumnName = "LastFileSize";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "bigint";
                invColumns.ColumnName = "DisconnectedElementCount";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "CreatedTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "LastAccessTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "ScanPSTCompleted";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "ScanPSTTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "AZCopyCompleted";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "AzCopyTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "ImportCompleted";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "ImportCompletedTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "DeletionCompleted";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "DeletionCompletedTimeStamp";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "datetime";
                invColumns.ColumnName = "RecordModified";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                // "MAX" fits because ColumnLength is a string rather than a number.
                invColumns.ColumnLength = "MAX";
                invColumns.ColumnName = "SCANPSTResults";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "MAX";
                invColumns.ColumnName = "ImportResults";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "1024";
                invColumns.ColumnName = "AzCopyFileName";
                invTableColumns.Add(invColumns);
                invColumns = new InventoryColumns();
                invColumns.ColumnClass = "nvarchar";
                invColumns.ColumnLength = "5";
                invColumns.ColumnName = "LikelyCorrupted";
                invTableColumns.Add(invColumns);

                // search path columns
                SearchPathColumn spColumns = new();
                spColumns.ColumnClass = "nvarchar";
                spColumns.ColumnLength = "1024";
                spColumns.ColumnName = "Path";
                spTableColumns.Add(spColumns);
                spColumns = new();
                spColumns.ColumnClass = "nvarchar";
                spColumns.ColumnLength = "5";
                spColumns.ColumnName = "SearchCompleted";
                spTableColumns.Add(spColumns);
                spColumns = new();
                spColumns.ColumnClass = "datetime";
                spColumns.ColumnName = "SearchCompletedTimeStamp";
                spTableColumns.Add(spColumns);

                // purview result columns
                PurviewResultColumn prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "1024";
                prColumns.ColumnName = "PSTFilename";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "1024";
                prColumns.ColumnName = "TargetMailbox";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "50";
                prColumns.ColumnName = "ImportStatus";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "50";
                prColumns.ColumnName = "Error";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "bigint";
                prColumns.ColumnLength = "0";
                prColumns.ColumnName = "TotalItems";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "bigint";
                prColumns.ColumnLength = "0";
                prColumns.ColumnName = "ItemImported";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "1024";
                prColumns.ColumnName = "TargetFolder";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "bigint";
                prColumns.ColumnLength = "0";
                prColumns.ColumnName = "SkippedItemCount";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "nvarchar";
                prColumns.ColumnLength = "1024";
                prColumns.ColumnName = "LastFailure";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "bigint";
                prColumns.ColumnLength = "0";
                prColumns.ColumnName = "TotalItemSize";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "bigint";
                prColumns.ColumnLength = "0";
                prColumns.ColumnName = "ImportedItemSize";
                prTableColumns.Add(prColumns);
                prColumns = new();
                prColumns.ColumnClass = "datetime";
                prColumns.ColumnName = "RecordModified";
                prTableColumns.Add(prColumns);

                // excluded processing paths columns
                ExcludedColumn eColumns = new();
                eColumns.ColumnClass = "nvarchar";
                eColumns.ColumnLength = "4000";
                eColumns.ColumnName = "Path";
                excludedColumns.Add(eColumns);
            }
            catch (Exception e) {
                // The message and stack trace are logged together. A failure part-way leaves the
                // lists holding only the entries added before it.
                WriteLogEntry(logFilePath, "Error loading column list.", e.Message + e.StackTrace, 4);
            }
            return false;
        }

        /// <summary>
        /// Serializes the whole settings object to XML and writes it to the same registry value
        /// that LoadSettings reads. Errors are logged with error level 4, and the method returns
        /// false either way.
        /// </summary>
        public static bool WriteRegSettings() {
            try {
                Registry regTasks = new Registry();
                regTasks.LogFilePath = logFilePath;
                XML_Tasks xmlTasks = new XML_Tasks();
                regTasks.RegWriteString(settingsRegPath, settingsValueName, xmlTasks.SerializeObject(settings));
            }
            catch (Exception e) {
                WriteLogEntry(logFilePath, "Error writing PST files registry information.", e.Message + e.StackTrace, 4);
            }
            return false;
        }

        /// <summary>
        /// Paths shorter than four characters are skipped silently. Any exception, such as a locked
        /// file or a null path or data, is caught and ignored, so logging never throws to the
        /// caller.
        /// </summary>
        public static bool WriteLogEntry(string path, string message, string data, int errorLevel = 0) {
            try {
                if (path.Length >= 4) {
                    if (message == "Header") {
                        // File.Delete does nothing when the file does not exist, so the first run
                        // needs no existence check.
                        File.Delete(path);
                    }
                    // File.AppendText creates the file if needed. The using block closes it after
                    // each entry, so every call writes its line to disk on its own.
                    using (StreamWriter sw = File.AppendText(path)) {
                        if (message == "Header") {
                            sw.WriteLine(data);
                            sw.WriteLine(DateTime.Now.ToString() + "\t" + "Running Process Name" + "\t" + Assembly.GetExecutingAssembly().GetName().Name);
                            sw.WriteLine(DateTime.Now.ToString() + "\t" + "Process Version" + "\t" + Assembly.GetExecutingAssembly().GetName().Version?.ToString());
                            sw.WriteLine(DateTime.Now.ToString() + "\t" + "Location" + "\t" + Assembly.GetExecutingAssembly().Location);
                        }
                        else {
                            // Removing tabs and line breaks keeps each entry on one row of three
                            // columns; for example, "a\tb\r\nc" is written as "abc".
                            sw.WriteLine(DateTime.Now.ToString() + "\t" + message + "\t" + data.Replace("\t", "").Replace("\n", "").Replace("\r", ""));
                        }
                    }
                }
            }
            catch {
            }
            return false;
        }

        /// <summary>
        /// Moves an existing log to name-MMddyyyyHHmmss.ext in the same folder. For example,
        /// log.tsv gets the month, day, four-digit year, hour, minute and second inserted after
        /// "log-".
        /// </summary>
        public static bool RenameLastLog(string logPath) {
            try {
                if (File.Exists(logPath)) {
                    // This local holds the folder and hides the static logFilePath only inside
                    // this block. The log calls in the else branch and the catch use the static
                    // main log path.
                    string logFilePath = Path.GetDirectoryName(logPath);
                    string logFileOnlyName = Path.GetFileNameWithoutExtension(logPath);
                    string logFileOnlyExt = Path.GetExtension(logPath);

                    // Fields are zero-padded, so different times give different names; for example
                    // 1/12 gives "0112" and 11/2 gives "1102". A name that already exists makes
                    // File.Move throw, and the log is not renamed.
                    string updatedFileName = logFilePath + @"\" + logFileOnlyName + "-" + DateTime.Now.Month.ToString("00")
                                                + DateTime.Now.Day.ToString("00") + DateTime.Now.Year.ToString() + DateTime.Now.Hour.ToString("00")
                                                + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second.ToString("00") + logFileOnlyExt;
                    File.Move(logPath, updatedFileName);
                } else {
                    // A missing file is normal when no earlier log exists; it is logged only when
                    // verbose logging is on.
                    if(settings.VerboseLog) WriteLogEntry(logFilePath, "File does not exist to rename.", logPath, 7);
                }
            }
            catch (Exception e) {
                WriteLogEntry(logFilePath, "Error renaming last log.", e.Message, 7);
            }

            return false;
        }
    }
}
