/*
 * Settings for the whole tool, shown in a property grid. Category groups each entry, Description
 * gives its help text and Editor attaches a folder or file picker. XML_Tasks turns the object to
 * and from XML. Program.WriteRegSettings copies several paths, ProcessPSTsSQL and three RoboCopy
 * values to the registry. The class validates nothing, so ranges, defaults and allowed values
 * named in the descriptions are not enforced here.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace PST_Migrator_for_MS_Process;

public class Settings
{
    /// <summary>
    /// The attached editor is a folder browser. null! only silences nullable warnings, and the
    /// value still starts out null until it is set or deserialized.
    /// </summary>
    [Category("Global"), Description("Enter path or use file picker to select the file where activities are logged."),
     Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LogFilePath { get; set; } = null!;

    /// <summary>
    /// WriteRegSettings copies this value to the registry as InvLogPath.
    /// </summary>
    [Category("Global"), Description("Enter path or use file picker to select the file where inventory activities are logged."),
     Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string InvLogFilePath { get; set; }

    [Category("Global"), Description("Enter path or use file picker to select the file where upload activities are logged."),
     Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string UploadLogFilePath { get; set; } = null!;

    /// <summary>
    /// Program.WriteLogEntry checks its own verboseLog field, not this property, when it decides
    /// whether to drop level 2 rows.
    /// </summary>
    [Category("Global"), Description("Select whether or not to log more information.")]
    public bool VerboseLog { get; set; }

    [Category("SQL"), Description("Enter name of SQL database server name.")]
    public string DBServer { get; set; } = null!;

    /// <summary>
    /// The property has no initializer, so a fresh instance holds null rather than the default
    /// named in the description.
    /// </summary>
    [Category("SQL"), Description("Enter name of SQL database name.  Default is PSTInfo.")]
    public string DBName { get; set; } = null!;

    [Category("Inventory"), Description("Enter count of SMTP addresses that allows inventory of PST to exit before processing the entire PST.  Example: Setting to 100 means that once one SMTP address has been found 100 times, the PST inventory will exit.")]
    public int ItemExitCountSMTP { get; set; }

    /// <summary>
    /// Held as a long, so thresholds above the int range fit.
    /// </summary>
    [Category("Inventory"), Description("Enter the minimum file size to inventory.  Files inventoried will need to be greater than value.  Most empty PSTs are 271360. ")]
    // ReSharper disable once InconsistentNaming
    public long MinFileSizeInv { get; set; }

    [Category("Inventory"), Description("Enter count of non SMTP (x500s) addresses that allows inventory of PST to exit before processing the entire PST.  Recommended to set to twice the ItemExitCountSMTP number.  Example: Setting to 200 means that once one address has been found 200 times, the PST inventory will exit.")]
    public int ItemExitCountNonSMTP { get; set; }

    [Category("Global"), Description("Enter path or use file picker to select the folder where files will be temporarily stored."),
     Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LocalProcessingFolder { get; set; }


    [Category("ScanPST"), Description("Enter path or use file picker to select the location of scanpst.exe"),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string ScanPSTExePath { get; set; }

    /// <summary>
    /// The setter accepts any int; the stated default of 10 and maximum of 20 are not applied in
    /// this class.
    /// </summary>
    [Category("ScanPST"), Description("Enter number of ScanPST rescans.  Program default is 10.  Maximum is 20.")]
    public int ScanPSTRescanCount { get; set; }

    [Category("AzCopy"), Description("Enter path or use file picker to select the location of azcopy.exe.  Download link: https://learn.microsoft.com/en-us/azure/storage/common/storage-use-azcopy-v10"),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string AzCopyExePath { get; set; }

    /// <summary>
    /// As a public read/write property, this value is included whenever XML_Tasks serializes the
    /// settings.
    /// </summary>
    [Category("AzCopy"), Description("Enter SAS key used to upload file to Azure.")]
    public string AzSasKey { get; set; }

    [Category("Inventory"), Description("Enter the SQL query to use to find the search paths to be inventoried.")]
    public string InventorySQL { get; set; }

    [Category("Reports"), Description("Enter the SQL query to use in Excel report.")]
    public string ReportSQL { get; set; }

    [Category("Process PSTs"), Description("Enter the SQL query to use to find the inventoried PSTs that are ready to process.")]
    public string ProcessPSTsSQL { get; set; }

    /// <summary>
    /// The example 102400 is 100 Mbps times 1024 Kbps per Mbps.
    /// </summary>
    [Category("RoboCopy"), Description("Enter the amount of available bandwidth at the lowest point in Kbps.  For instance, if you have a 1 Gbps link but the PSTs are remote with a 100 Mbps connection, use 102400.")]
    public double RCAvailableBandwidth { get; set; }

    [Category("RoboCopy"), Description("Enter the amount of desired bandwidth to use in Kbps.")]
    public double RCDesiredBandwidth { get; set; }

    /// <summary>
    /// WriteRegSettings stores this flag as the text 1 or 0.
    /// </summary>
    [Category("RoboCopy"), Description("Setting used to determine if bandwidth is limited.")]
    public bool RCLimitBandwidth { get; set; }

    /// <summary>
    /// Although described as calculated, this is an ordinary settable property, and
    /// WriteRegSettings saves whatever it holds as text.
    /// </summary>
    [Category("RoboCopy"), Description("Do not set value.  It will be calculated.")]
    public double RCIPG { get; set; }

    [Category("RoboCopy"), Description("When enabled the copy operations will be run using RoboCopy which allows for limiting bandwidth and also restartable copies.")]
    public bool UseRobocopy { get; set; }

    [Category("RoboCopy"), Description("Use this setting to add command line parameters to RoboCopy.")]
    public string RoboCopyOptions { get; set; }


    /// <summary>
    /// WriteRegSettings saves this value to the registry as ImportFilePath.
    /// </summary>
    [Category("Import"), Description("Enter path or use file picker to select the location of the file to use the current import file."),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LastImportFilePath { get; set; }

    /// <summary>
    /// WriteRegSettings saves this value to the registry as ReportSQLPath.
    /// </summary>
    [Category("Reports"), Description("Enter path or use file picker to select the location of the file to use the current reports query."),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LastReportFile { get; set; }

    /// <summary>
    /// WriteRegSettings saves this value to the registry as ResultsPath.
    /// </summary>
    [Category("Import"), Description("Enter path or use file picker to select the location of the results file."),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LastResultsFile { get; set; }

    [Category("Import"), Description("Enter the SQL query to use to build the import file.")]
    public string ImportSQL { get; set; }

    [Category("Removal"), Description("Enter the SQL query to use to remove imported PSTs.")]
    public string RemovalSQL { get; set; }

    [Category("Import"), Description("Select whether or not to use archive mailbox.")]
    public bool IsArchive { get; set; }

    [Category("Import"), Description("Select whether or not to use PST Name as part of folder structure.")]
    public bool UsePSTName { get; set; }

    /// <summary>
    /// Free text; nothing in this class checks the leading slash.
    /// </summary>
    [Category("Import"), Description("Set the target root folder. Leave blank to use default of Imported.  Use / to merge with mailbox folders. Example: /ImportedPSTs")]
    public string TargetRootFolder { get; set; }

    [Category("Import"), Description("Optional value used for importing PSTs created in double byte characters.  Reference: https://learn.microsoft.com/en-us/microsoft-365/compliance/use-network-upload-to-import-pst-files?view=o365-worldwide")]
    public string ContentCodePage { get; set; }

    /// <summary>
    /// Free text; nothing in this class checks it against the three named values.
    /// </summary>
    [Category("Licensing"), Description("Enter the license type. Valid entries are Enterprise, Personal, or Demo.")]
    public string LicenseType { get; set; }

    [Category("Licensing"), Description("Enter path or use for license file."),
     Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string LicenseFilePath { get; set; }

}
