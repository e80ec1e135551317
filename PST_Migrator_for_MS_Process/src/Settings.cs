/*
 * Holds the program's user-editable options as public properties. Category, Description and Editor
 * attributes give a property grid its group headings, help text and file or folder pickers.
 * XML_Tasks.DeSerializeSettings rebuilds this class with XmlSerializer, which needs the implicit
 * public parameterless constructor and public read/write properties, so every public property here
 * is saved and loaded. Field initializers supply the value for any property missing from the XML.
 * Only ScanPSTRescanCount checks its input; every other setter stores what it is given.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace PST_Migrator_for_MS_Process
{
    public class Settings
    {

        #region Global Settings
        /// <summary>
        /// SQL.Ex_NonQuery reads this through Program.settings and passes it to
        /// Program.WriteLogEntry when a statement fails.
        /// </summary>
        [Category("Global")]
        [Description("Enter path or use file picker to select the file where activities are logged.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogFilePath
        {
            get { return logFilePath; }
            set { logFilePath = value; }
        }
        private string logFilePath = "";

        [Category("Global")]
        [Description("Enter path or use file picker to select the file where inventory activities are logged.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string InvLogFilePath
        {
            get { return invLogFilePath; }
            set { invLogFilePath = value; }
        }
        private string invLogFilePath = "";

        [Category("Global")]
        [Description("Enter path or use file picker to select the file where upload activities are logged.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string UploadLogFilePath
        {
            get { return uploadLogFilePath; }
            set { uploadLogFilePath = value; }
        }
        private string uploadLogFilePath = "";

        /// <summary>
        /// Off by default; the setter stores the flag without side effects.
        /// </summary>
        [Category("Global")]
        [Description("Select whether or not to log more information.")]
        public bool VerboseLog
        {
            get { return verboseLog; }
            set { verboseLog = value; }
        }
        private bool verboseLog = false;


        #endregion Global Settings


        #region SQL Settings
        /// <summary>
        /// Server and database names of the kind the SQL class constructor takes; both default to
        /// "".
        /// </summary>
        [Category("SQL")]
        [Description("Enter name of SQL database server name.")]
        public string DBServer
        {
            get { return dBServer; }
            set { dBServer = value; }
        }
        private string dBServer = "";

        [Category("SQL")]
        [Description("Enter name of SQL database name.  Default is PSTInfo.")]
        public string DBName
        {
            get { return dBName; }
            set { dBName = value; }
        }
        private string dBName = "";


        #endregion SQL Settings


        #region Inventory Settings

        /// <summary>
        /// The description's example of 100 matches the default: inventory of a PST stops once any
        /// single SMTP address has been counted 100 times.
        /// </summary>
        [Category("Inventory")]
        [Description("Enter count of SMTP addresses that allows inventory of PST to exit before processing the entire PST.  Example: Setting to 100 means that once one SMTP address has been found 100 times, the PST inventory will exit.")]
        public int ItemExitCountSMTP
        {
            get { return itemExitCountSMTP; }
            set { itemExitCountSMTP = value; }
        }
        private int itemExitCountSMTP = 100;

        /// <summary>
        /// Defaults to DateTime.MinValue, the earliest date DateTime can hold.
        /// </summary>
        [Category("Inventory")]
        [Description("The newest data inventory value is used to determine the age of data in PSTs. This setting will allow the inventory process to exit before processing the entire PST once the newest data modified found exceeds this value.")]
        public DateTime NewestDataExitDate
        {
            get { return newestDataExitDate; }
            set { newestDataExitDate = value; }
        }
        private DateTime newestDataExitDate = DateTime.MinValue;

        /// <summary>
        /// The bound is exclusive per the description. With the default 271360, a file of exactly
        /// 271360 is skipped and one of 271361 is inventoried.
        /// </summary>
        [Category("Inventory")]
        [Description("Enter the minimum file size to inventory.  Files inventoried will need to be greater than value.  Most empty PSTs are 271360. ")]
        public Int64 MinFileSizeInv
        {
            get { return minFileSizeInv; }
            set { minFileSizeInv = value; }
        }
        private Int64 minFileSizeInv = 271360L;

        /// <summary>
        /// Same early-exit rule as ItemExitCountSMTP, applied to non-SMTP addresses, with a default
        /// of 2000.
        /// </summary>
        [Category("Inventory")]
        [Description("Enter count of non SMTP (x500s) addresses that allows inventory of PST to exit before processing the entire PST.  Recommended to set to twice the ItemExitCountSMTP number.  Example: Setting to 200 means that once one address has been found 200 times, the PST inventory will exit.")]
        public int ItemExitCountNonSMTP
        {
            get { return itemExitCountNonSMTP; }
            set { itemExitCountNonSMTP = value; }
        }
        private int itemExitCountNonSMTP = 2000;


        #endregion Inventory Settings


        #region Export Settings
        /// <summary>
        /// FolderNameEditor makes the picker choose a folder rather than a file. The grid groups by
        /// Category, so this appears under Global; regions exist only in source.
        /// </summary>
        [Category("Global")]
        [Description("Enter path or use file picker to select the folder where files will be temporarily stored.")]
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LocalProcessingFolder
        {
            get { return localProcessingFolder; }
            set { localProcessingFolder = value; }
        }
        private string localProcessingFolder = "";
        #endregion Export Settings



        #region UpLoad Settings
        [Category("ScanPST")]
        [Description("Enter path or use file picker to select the location of scanpst.exe")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ScanPSTExePath
        {
            get { return scanPSTExePath; }
            set { scanPSTExePath = value; }
        }
        private string scanPSTExePath = "";

        /// <summary>
        /// The setter caps values above 20 at 20 and stores anything else unchanged: 25 becomes 20,
        /// 7 stays 7, and 0 or negative values pass through. XmlSerializer assigns through this
        /// setter, so the cap also applies to values loaded from XML.
        /// </summary>
        [Category("ScanPST")]
        [Description("Enter number of ScanPST rescans.  Program default is 10.  Maximum is 20.")]
        public int ScanPSTRescanCount
        {
            get { return scanPSTRescanCount; }
            set
            {
                if (value <= 20)
                {
                    scanPSTRescanCount = value;
                }
                else
                {
                    scanPSTRescanCount = 20;
                }
            }
        }
        /// <summary>
        /// The initializer bypasses the setter and sets 20, the highest value the setter allows.
        /// </summary>
        private int scanPSTRescanCount = 20;

        [Category("AzCopy")]
        [Description("Enter path or use file picker to select the location of azcopy.exe.  Download link: https://learn.microsoft.com/en-us/azure/storage/common/storage-use-azcopy-v10")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string AzCopyExePath
        {
            get { return azCopyExePath; }
            set { azCopyExePath = value; }
        }
        private string azCopyExePath = "";


        /// <summary>
        /// An ordinary string property, so SerializeObject writes it into the XML along with the
        /// other settings.
        /// </summary>
        [Category("AzCopy")]
        [Description("Enter SAS key used to upload file to Azure.")]
        public string AzSasKey
        {
            get { return azSasKey; }
            set { azSasKey = value; }
        }
        private string azSasKey = "";

        #endregion Upload Settings

        #region Report Settings

        /// <summary>
        /// The text is stored verbatim. Category places it under Inventory although it sits in the
        /// Report region.
        /// </summary>
        [Category("Inventory")]
        [Description("Enter the SQL query to use to find the search paths to be inventoried.")]
        public string InventorySQL
        {
            get { return inventorySQL; }
            set { inventorySQL = value; }
        }
        private string inventorySQL = "";

        [Category("Reports")]
        [Description("Enter the SQL query to use in Excel report.")]
        public string ReportSQL
        {
            get { return reportSQL; }
            set { reportSQL = value; }
        }
        private string reportSQL = "";

        [Category("Process PSTs")]
        [Description("Enter the SQL query to use to find the inventoried PSTs that are ready to process.")]
        public string ProcessPSTsSQL
        {
            get { return processPSTsSQL; }
            set { processPSTsSQL = value; }
        }
        private string processPSTsSQL = "";

        #endregion Report Settings

        #region RoboCopy Settings
        /// <summary>
        /// In Kbps. The description's example of 100 Mbps is 100 × 1024 = 102400 Kbps.
        /// </summary>
        [Category("RoboCopy")]
        [Description("Enter the amount of available bandwidth at the lowest point in Kbps.  For instance, if you have a 1 Gbps link but the PSTs are remote with a 100 Mbps connection, use 102400.")]
        public double RCAvailableBandwidth
        {
            get { return rcAvailableBandwidth; }
            set { rcAvailableBandwidth = value; }
        }
        private double rcAvailableBandwidth = 0d;

        /// <summary>
        /// Uses the same Kbps unit as RCAvailableBandwidth, and both default to 0.
        /// </summary>
        [Category("RoboCopy")]
        [Description("Enter the amount of desired bandwidth to use in Kbps.")]
        public double RCDesiredBandwidth
        {
            get { return rcDesiredBandwidth; }
            set { rcDesiredBandwidth = value; }
        }
        private double rcDesiredBandwidth = 0d;

        [Category("RoboCopy")]
        [Description("Setting used to determine if bandwidth is limited.")]
        public bool RCLimitBandwidth
        {
            get { return rcLimitBandwidth; }
            set { rcLimitBandwidth = value; }
        }
        private bool rcLimitBandwidth = false;

        /// <summary>
        /// The setter stores whatever is assigned; this class does no calculation of its own.
        /// </summary>
        [Category("RoboCopy")]
        [Description("Do not set value.  It will be calculated.")]
        public double RCIPG
        {
            get { return rcIPG; }
            set { rcIPG = value; }
        }
        private double rcIPG = 0d;

        [Category("RoboCopy")]
        [Description("When enabled the copy operations will be run using RoboCopy which allows for limiting bandwidth and also restartable copies.")]
        public bool UseRobocopy
        {
            get { return useRobocopy; }
            set { useRobocopy = value; }
        }
        private bool useRobocopy = false;

        [Category("RoboCopy")]
        [Description("Use this setting to add command line parameters to RoboCopy.")]
        public string RoboCopyOptions
        {
            get { return roboCopyOptions; }
            set { roboCopyOptions = value; }
        }
        /// <summary>
        /// Default robocopy flags: /z restartable mode, /j unbuffered I/O, /R:2 two retries on a
        /// failed copy, /W:3 three seconds between retries.
        /// </summary>
        private string roboCopyOptions = "/z /j /R:2 /W:3";

        #endregion RoboCopy Settings

        #region Imports
        [Category("Import")]
        [Description("Enter path or use file picker to select the location of the file to use the current import file.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LastImportFilePath
        {
            get { return lastImportFilePath; }
            set { lastImportFilePath = value; }
        }
        private string lastImportFilePath = "";

        [Category("Reports")]
        [Description("Enter path or use file picker to select the location of the file to use the current reports query.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LastReportFile
        {
            get { return lastReportFile; }
            set { lastReportFile = value; }
        }
        private string lastReportFile = "";

        [Category("Import")]
        [Description("Enter path or use file picker to select the location of the results file.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LastResultsFile
        {
            get { return lastResultsFile; }
            set { lastResultsFile = value; }
        }
        private string lastResultsFile = "";

        [Category("Import")]
        [Description("Enter the SQL query to use to build the import file.")]
        public string ImportSQL
        {
            get { return importSQL; }
            set { importSQL = value; }
        }
        private string importSQL = "";

        [Category("Removal")]
        [Description("Enter the SQL query to use to remove imported PSTs.")]
        public string RemovalSQL
        {
            get { return removalSQL; }
            set { removalSQL = value; }
        }
        private string removalSQL = "";

        [Category("Import")]
        [Description("Select whether or not to use archive mailbox.")]
        public bool IsArchive
        {
            get { return isArchive; }
            set { isArchive = value; }
        }
        private bool isArchive = false;

        [Category("Import")]
        [Description("Select whether or not to use PST Name as part of folder structure.")]
        public bool UsePSTName
        {
            get { return usePSTName; }
            set { usePSTName = value; }
        }
        private bool usePSTName = false;

        /// <summary>
        /// "" means the default root named Imported. A value starting with /, such as
        /// /ImportedPSTs, merges into the mailbox's own folders.
        /// </summary>
        [Category("Import")]
        [Description("Set the target root folder. Leave blank to use default of Imported.  Use / to merge with mailbox folders. Example: /ImportedPSTs")]
        public string TargetRootFolder
        {
            get { return targetRootFolder; }
            set { targetRootFolder = value; }
        }
        private string targetRootFolder = "";

        /// <summary>
        /// Optional, and left "" when the PSTs need no code page.
        /// </summary>
        [Category("Import")]
        [Description("Optional value used for importing PSTs created in double byte characters.  Reference: https://learn.microsoft.com/en-us/microsoft-365/compliance/use-network-upload-to-import-pst-files?view=o365-worldwide")]
        public string ContentCodePage
        {
            get { return contentCodePage; }
            set { contentCodePage = value; }
        }
        private string contentCodePage = "";
        #endregion Imports





        #region Licensing
        /// <summary>
        /// Any string is accepted; the setter does not check for the listed types.
        /// </summary>
        [Category("Licensing")]
        [Description("Enter the license type. Valid entries are Enterprise, Personal, or Demo.")]
        public string LicenseType
        {
            get { return licenseType; }
            set { licenseType = value; }
        }
        private string licenseType = "Enterprise";   //Available are: Demo, Personal, Enterprise.  Default is enterprise.

        [Category("Licensing")]
        [Description("Enter path or use for license file.")]
        [Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LicenseFilePath
        {
            get { return licenseFilePath; }
            set { licenseFilePath = value; }
        }
        private string licenseFilePath = "";
        #endregion Licensing





    }
}
