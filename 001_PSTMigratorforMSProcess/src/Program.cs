/*
 * Keeps process-wide state: the loaded Settings, column lists for the inventory, search-path,
 * result and excluded tables, excluded paths and flags for the running stages. WriteRegSettings
 * copies chosen Settings values into current-user registry keys, one key per value. WriteLogEntry
 * formats a quoted CSV row and passes it to Registry.WriteLogEntry. RenameLastLog moves a finished
 * log aside under a unique name. All members are static, so settings must be assigned before
 * WriteRegSettings runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PST_Migrator_for_MS_Process;

internal static partial class Program
{
    /// <summary>
    /// Shared by every caller, and WriteRegSettings dereferences it with no null check.
    /// </summary>
    public static Settings settings;
    public static List<InventoryColumns> invTableColumns;
    public static List<SearchPathColumn> spTableColumns;
    public static List<PurviewResultColumn> prTableColumns;
    public static List<ExcludedColumn> excludedColumns;
    public static List<string> excludedPaths;

    public static bool invRunning;

    public static bool pstProcessing;
    public static bool pstRemovalRunning;

    /// <summary>
    /// Each value goes to its own subkey under Software through CreateSubKey, which creates missing
    /// keys. There is no try block, so any registry failure throws out of here; otherwise the
    /// method returns true.
    /// </summary>
    public static bool WriteRegSettings()
    {
        Registry clsRegistry = new Registry();
        clsRegistry.LogFilePath = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\SELRANEX_All_Source_Toolkit_OBRARO_PST");


        //Registry
        string strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_ImportMsgs";
        string strRegValue = "LogPath";
        string strRegSetting = settings.LogFilePath;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_ImportResults";
        strRegValue = "ResultsPath";
        strRegSetting = settings.LastResultsFile;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_ImportSQL";
        strRegValue = "ImportFilePath";
        strRegSetting = settings.LastImportFilePath;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_ReportSQL";
        strRegValue = "ReportSQLPath";
        strRegSetting = settings.LastReportFile;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_InvLogPath";
        strRegValue = "InvLogPath";
        strRegSetting = settings.InvLogFilePath;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_ProcessPSTsSQL";
        strRegValue = "ProcessPSTsSQLPath";
        strRegSetting = settings.ProcessPSTsSQL;
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_RoboCopyBW-LimitBW";
        strRegValue = "RoboCopyBW-LimitBW";
        // The flag is stored as the text 1 or 0, not as a registry DWORD.
        if(settings.RCLimitBandwidth)
            strRegSetting = "1";
        else
            strRegSetting = "0";
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_RoboCopyBW-Bps";
        strRegValue = "RoboCopyBW-Bps";
        // double.ToString uses the current culture, so 1.5 may be written as 1,5 on some systems.
        strRegSetting = settings.RCDesiredBandwidth.ToString();
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);

        strRegKey = @"Software\SELRANEX_All_Source_Toolkit_OBRARO_PST_RoboCopyBW-IPG";
        strRegValue = "RoboCopyBW-IPG";
        strRegSetting = settings.RCIPG.ToString();
        clsRegistry.RegWriteString(strRegKey, strRegValue, strRegSetting);


        return true;
    }

    /// <summary>
    /// Returns false only if building or appending the row throws; a skipped entry still returns
    /// true.
    /// </summary>
    public static bool WriteLogEntry(string path, string message, string data, int errorLevel)
    {
        try
        {
            string strResult;
            // Append CSV
            if (verboseLog == false && errorLevel == 2)
            {
            }
            else
            {
                // This branch runs when verboseLog is true or errorLevel is not 2, so level 2 rows
                // are written only in verbose mode. Registry.WriteLogEntry appends the row to its
                // own fixed CSV under LOCALAPPDATA, and path appears only inside the row.
                strResult = '"' + DateTime.Now.ToString() + '"' + ',' + '"' + path + '"' + ',' + '"' + message + '"' + ',' + '"' + data + '"' + ',' + '"' + errorLevel + '"';
                Registry.WriteLogEntry(path, strResult, "");
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false when the log is missing, or when creating the folder or moving the file fails.
    /// </summary>
    public static bool RenameLastLog(string logPath)
    {
        try
        {
            if (File.Exists(logPath) == false)
                return false;

            string pstCopyFileName = Path.GetRandomFileName();
            // The name is the eight-digit local date, an underscore, a random 8.3 name from
            // GetRandomFileName and .csv, which makes collisions on the same day unlikely.
            pstCopyFileName = DateTime.Now.ToString("yyyyMMdd") + "_" + pstCopyFileName + ".csv";

            string pstCopyPath = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\SELRANEX_All_Source_Toolkit_OBRARO_PST\ProcessedLogs");

            if (Directory.Exists(pstCopyPath) == false)
                Directory.CreateDirectory(pstCopyPath);
            pstCopyPath = Path.Combine(pstCopyPath, pstCopyFileName);
            // This File.Move overload does not overwrite, so an existing target throws and the
            // method returns false.
            File.Move(logPath, pstCopyPath);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
