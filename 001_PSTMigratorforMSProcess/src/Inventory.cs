/*
 * Tracks one inventoried archive file by path, with the addresses found in it. Each stage (scan,
 * copy, upload, import and deletion) has a completed flag and a timestamp. Sizes are held as
 * float, and FileName derives the bare name from FilePath instead of storing it.
 */
using System;
using System.IO;

namespace PST_Migrator_for_MS_Process;

public class Inventory
{
    public string FilePath { get; set; }
    /// <summary>
    /// For example, D:\Old\mail.pst gives mail.pst, and a null FilePath gives null.
    /// </summary>
    public string FileName()
    {
        return Path.GetFileName(FilePath);
    }
    public string FoundSMTP { get; set; }
    public string FoundX500 { get; set; }

    public bool PasswordProtected { get; set; }
    public bool ScanPSTCompleted { get; set; }

    public DateTime ScanPSTTimeStamp { get; set; }
    public bool AzCopyCompleted { get; set; }
    public DateTime AzCopyTimeStamp { get; set; }
    public bool FileUploaded { get; set; }
    public DateTime FileUploadedTimeStamp { get; set; }
    public bool ImportCompleted { get; set; }
    public DateTime ImportCompletedTimeStamp { get; set; }
    public bool DeletionCompleted { get; set; }
    public DateTime DeletionCompletedTimeStamp { get; set; }
    // ReSharper disable once InconsistentNaming
    public DateTime FileTimeStamp { get; set; }
    // ReSharper disable once InconsistentNaming
    public float InitialFileSize { get; set; }
    // ReSharper disable once InconsistentNaming
    public float LastFileSize { get; set; }
}
