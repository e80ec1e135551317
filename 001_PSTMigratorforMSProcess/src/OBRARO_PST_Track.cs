/*
 * Carries what is learned about one archive file during inventory and processing: sizes,
 * timestamps, folder and element counts, top received and sent addresses with counts, and stage
 * flags. FileName and FolderName split Path on demand. The two hash properties are recomputed on
 * every read from Path, size and modified time, so changing those fields changes the hashes.
 */
using System.IO;

namespace PST_Migrator_for_MS_Process;

public class OBRARO_PST_Track
{
    // ReSharper disable once InconsistentNaming
    public string Path { get; set; }
    public float FoldersDiscovered { get; set; }
    public bool DisconnectReadable { get; set; }
    // ReSharper disable once InconsistentNaming
    public float DisconnectedElementCount { get; set; }
    public bool DisconnectedElementCountReached { get; set; }
    // ReSharper disable once InconsistentNaming
    public System.DateTime ModifiedTimeStamp { get; set; }
    // ReSharper disable once InconsistentNaming
    public long InitialFileSize { get; set; }
    // ReSharper disable once InconsistentNaming
    public long LastFileSize { get; set; }
    // ReSharper disable once InconsistentNaming
    public string Notes { get; set; }
    // ReSharper disable once InconsistentNaming
    public string TopReceivedSMTP { get; set; }
    // ReSharper disable once InconsistentNaming
    public int TopReceivedSMTPCount { get; set; }
    // ReSharper disable once InconsistentNaming
    public string TopReceivedNonSMTP { get; set; }
    // ReSharper disable once InconsistentNaming
    public int TopReceivedNonSMTPCount { get; set; }
    // ReSharper disable once InconsistentNaming
    public string TopSentSMTP { get; set; }
    // ReSharper disable once InconsistentNaming
    public int TopSentSMTPCount { get; set; }
    // ReSharper disable once InconsistentNaming
    public string TopSentNonSMTP { get; set; }
    // ReSharper disable once InconsistentNaming
    public int TopSentNonSMTPCount { get; set; }
    // ReSharper disable once InconsistentNaming
    public bool PasswordProtected { get; set; }
    // ReSharper disable once InconsistentNaming
    public bool SourceExists { get; set; }
    /// <summary>
    /// For example, C:\Mail\Archive\old.pst gives old.pst.
    /// </summary>
    public string FileName()
    {
        return System.IO.Path.GetFileName(Path);
    }
    /// <summary>
    /// Returns only the last folder, so C:\Mail\Archive\old.pst gives Archive. A file at a drive
    /// root gives the root itself, and a null Path throws because GetDirectoryName yields null.
    /// </summary>
    public string FolderName()
    {
        return new DirectoryInfo(System.IO.Path.GetDirectoryName(Path)).Name;
    }
    // ReSharper disable once InconsistentNaming
    public int NameSizeHash
    {
        get
        {
            // String hash codes are randomized per process in .NET 5, so this value matches only
            // within one run. The int sum wraps silently on overflow in the default unchecked
            // context.
            int hashCode = Path.GetHashCode() + LastFileSize.GetHashCode();
            return hashCode;
        }
    }
    // ReSharper disable once InconsistentNaming
    public int SizeModifiedHash
    {
        get
        {
            // The long and DateTime hash codes depend only on the values, so unlike NameSizeHash
            // this stays the same across runs; the sum wraps on overflow.
            int hashCode = LastFileSize.GetHashCode() + ModifiedTimeStamp.GetHashCode();
            return hashCode;
        }
    }
    // ReSharper disable once InconsistentNaming
    public System.DateTime CreatedTimeStamp { get; set; }
    // ReSharper disable once InconsistentNaming
    public System.DateTime LastAccessTimeStamp { get; set; }
    public string ScanPSTResults { get; set; }
    public bool ScanPSTCompleted { get; set; }
    public bool AzCopyCompleted { get; set; }

    public string AzCopyFileName { get; set; }
    public bool ImportCompleted { get; set; }
    public bool DeletionCompleted { get; set; }

    public bool LikelyCorrupted { get; set; }
}
