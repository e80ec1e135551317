using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PST_Migrator_for_MS_Process
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Copies the file into destFolder under fileName, by .NET or by robocopy with the
        /// RoboCopyOptions setting. Robocopy exit codes below 8 mean success. moveFile removes the
        /// source once the copy is there.
        /// </summary>
        private bool CopyFile(string source, string destFolder, string fileName, bool useRobocopy, bool moveFile)
        {
            try
            {
                Directory.CreateDirectory(destFolder);
                string dest = destFolder + "\\" + fileName;
                if (useRobocopy)
                {
                    string sourceFolder = source.Substring(0, source.Length - fileName.Length).TrimEnd('\\', '/');
                    int exitCode = RunTool("robocopy", "\"" + sourceFolder + "\" \"" + destFolder + "\" \"" + fileName + "\" " + Program.settings.RoboCopyOptions, out string output);
                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Robocopy exit code " + exitCode.ToString(), output, 0);
                    if (exitCode >= 8 || !File.Exists(dest)) return false;
                }
                else
                {
                    File.Copy(source, dest, true);
                }
                if (moveFile) File.Delete(source);
                return true;
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error copying file.", source + " - " + ex.Message, 6);
                return false;
            }
        }

        /// <summary>
        /// Runs scanpst on the file until it reports no errors, at most rescanCount times. Exit code
        /// 0 means the file is clean; the output of every pass is returned in results.
        /// </summary>
        private bool ScanPST(string file, string scanPstExePath, string fileName, bool noBackup, string backupPath, bool silent, ref string results, int rescanCount)
        {
            string args = "-file \"" + file + "\" -force" + (silent ? " -silent" : "") + (noBackup ? " -nobackup" : " -backupfile \"" + backupPath + "\"");
            for (int pass = 1; pass <= rescanCount; pass++)
            {
                try
                {
                    int exitCode = RunTool(scanPstExePath, args, out string output);
                    results = results + output;
                    if (exitCode == 0) return true;
                }
                catch (Exception ex)
                {
                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error running ScanPST.", fileName + " - " + ex.Message, 6);
                    return false;
                }
            }
            Program.WriteLogEntry(Program.settings.UploadLogFilePath, "ScanPST still finds errors after the rescan limit.", fileName, 6);
            return false;
        }

        /// <summary>
        /// The unique name the file is uploaded under, which Import results later matches.
        /// </summary>
        private string CreateFileName(OBRARO_PST_Track pst)
        {
            string name = pst.FileName();
            if (name.ToLower().EndsWith(".pst")) name = name.Substring(0, name.Length - 4);
            return name + "_" + Guid.NewGuid().ToString("N") + ".pst";
        }

        /// <summary>
        /// Uploads the file to the SAS URL with "azcopy copy"; false when azcopy can't be run.
        /// </summary>
        private bool RunAzCopy(string azCopyExePath, string file, string sasKey, ref int exitCode)
        {
            try
            {
                exitCode = RunTool(azCopyExePath, "copy \"" + file + "\" \"" + sasKey + "\"", out string output);
                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "AzCopy exit code " + exitCode.ToString(), output, 0);
                return true;
            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error running AzCopy.", ex.Message, 6);
                return false;
            }
        }

        /// <summary>
        /// Deletes the files the run left in the processing folder; the folder itself stays.
        /// </summary>
        private bool CleanupProcessingFolder(string folder)
        {
            bool cleaned = true;
            foreach (string file in Directory.GetFiles(folder))
            {
                try { File.Delete(file); }
                catch (Exception ex)
                {
                    cleaned = false;
                    Program.WriteLogEntry(Program.settings.UploadLogFilePath, "Error cleaning processing folder.", file + " - " + ex.Message, 6);
                }
            }
            return cleaned;
        }

        /// <summary>
        /// Licence check for an address. No registration can be had here, so it always refuses.
        /// </summary>
        private bool CheckRegistration(string smtpAddress)
        {
            return false;
        }

        private static int RunTool(string exePath, string arguments, out string output)
        {
            var start = new ProcessStartInfo(exePath, arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            using (Process tool = Process.Start(start))
            {
                output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                return tool.ExitCode;
            }
        }
    }
}
