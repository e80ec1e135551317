/*
 * Tracks one file being processed: its path, sizes, timestamps, the most frequent sent and
 * received addresses with their counts, stage flags and free-form notes. Two derived hashes each
 * XOR the hash codes of two strings. Notes only grow, because assigning to Notes merges the new
 * text into the existing text. The private helpers and the path helpers catch exceptions and
 * return a fallback instead of throwing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PST_Migrator_for_MS_Process {
    public class OBRARO_PST_Track {
        public string Path {
            get { return path; }
            set { path = value; }
        }
        public float FoldersDiscovered {
            get { return foldersDiscovered; }
            set { foldersDiscovered = value; }
        }
        public bool DisconnectReadable {
            get { return disconnectReadable; }
            set { disconnectReadable = value; }
        }
        public float DisconnectedElementCount {
            get { return disconnectedElementCount; }
            set { disconnectedElementCount = value; }
        }
        public bool DisconnectedElementCountReached {
            get { return disconnectedElementCountReached; }
            set { disconnectedElementCountReached = value; }
        }
        public DateTime ModifiedTimeStamp {
            get { return modifiedTimeStamp; }
            set { modifiedTimeStamp = value; }
        }
        public long InitialFileSize {
            get { return initialFileSize; }
            set { initialFileSize = value; }
        }
        public long LastFileSize {
            get { return lastFileSize; }
            set {
                lastFileSize = value;
                // While the initial size is still zero, each assignment also sets it. Setting 0,
                // then 500, then 650 leaves the initial size at 500 and the last size at 650.
                // Unlike the inventory record, sizes here are long rather than float.
                if (initialFileSize == 0) {
                    initialFileSize = value;
                }
            }
        }
        public string Notes {
            get { return notes; }
            // Setting "A", then "B", then "A" again leaves "A & B". Assigning null leaves the
            // notes unchanged, because Contains throws and the catch returns the current text.
            set { notes = NotesUpdate(notes, value); }
        }
        public string TopReceivedSMTP {
            get { return topReceivedSMTP; }
            set {
                topReceivedSMTP = value;
            }
        }
        public int TopReceivedSMTPCount {
            get { return topReceivedSMTPCount; }
            set { topReceivedSMTPCount = value; }
        }
        public string TopReceivedNonSMTP {
            get { return topReceivedNonSMTP; }
            set {
                topReceivedNonSMTP = value;
            }
        }
        public int TopReceivedNonSMTPCount {
            get { return topReceivedNonSMTPCount; }
            set { topReceivedNonSMTPCount = value; }
        }
        public string TopSentSMTP {
            get { return topSentSMTP; }
            set {
                topSentSMTP = value;
            }
        }
        public int TopSentSMTPCount {
            get { return topSentSMTPCount; }
            set { topSentSMTPCount = value; }
        }
        public string TopSentNonSMTP {
            get { return topSentNonSMTP; }
            set {
                topSentNonSMTP = value;
            }
        }
        public int TopSentNonSMTPCount {
            get { return topSentNonSMTPCount; }
            set { topSentNonSMTPCount = value; }
        }
        public bool PasswordProtected {
            get { return passwordProtected; }
            set { passwordProtected = value; }
        }
        public bool SourceExists {
            get { return sourceExists; }
            set { sourceExists = value; }
        }
        /// <summary>
        /// Combines the file name with the last size as text, so the value changes whenever the
        /// size changes. String hash codes can differ between runtimes, so treat these values as
        /// in-memory keys.
        /// </summary>
        public int NameSizeHash {
            get {
                return GetHash(FileName(), lastFileSize.ToString());
            }
        }
        public int SizeModifiedHash {
            get {
                // Uses the initial size, so only a new modified time changes it once the first
                // size is set. DateTime.ToString follows the current culture's format.
                return GetHash(initialFileSize.ToString(), ModifiedTimeStamp.ToString());
            }
        }
        /// <summary>
        /// The path starts as null, so FileName and FolderName return an empty string until Path is
        /// set.
        /// </summary>
        private string path;
        private bool disconnectReadable;
        private DateTime modifiedTimeStamp;

        /// <summary>
        /// Appends text with " &amp; " unless it already occurs. The test is for a substring, so
        /// adding "Copy" does nothing when "Copy failed" is already present, and an empty string is
        /// never added.
        /// </summary>
        static string NotesUpdate(string current, string addText) {
            try {
                if (current.Contains(addText)) {
                    // do nothing. it's already present
                }
                else {
                    if (current == "") {
                        current = addText;
                    }
                    else {
                        current = current + " & " + addText;
                    }
                }
                return current;
            }
            catch {
                return current;
            }
        }

        /// <summary>
        /// A null argument throws inside the try, and the result is then 0. That is the same value
        /// as any pair whose two hash codes are equal.
        /// </summary>
        static int GetHash(string a, string b) {
            try {
                return a.GetHashCode() ^ b.GetHashCode();
            }
            catch {
                return 0;
            }
        }
        /// <summary>
        /// Splits on both backslash and forward slash, while FolderName splits on backslash only.
        /// For "share/x/y.pst" this returns "y.pst", but FolderName returns the whole path.
        /// </summary>
        public string FileName() {
            try {
                string[] parts = Regex.Split(path, @"[\\/]");
                if (parts.Count() > 1) {
                    return parts.Last();
                }
                else {
                    return path;
                }
            }
            catch {
                return "";
            }
        }

        /// <summary>
        /// Rejoins every part but the last with backslashes; for example "C:\a\b.pst" gives "C:\a",
        /// and "\\server\share\b.pst" keeps its leading backslashes. A path with no backslash is
        /// returned whole.
        /// </summary>
        public string FolderName() {
            try {
                string a = null;
                string[] parts = Regex.Split(path, Regex.Escape("\\"));
                if (parts.Count() > 1) {
                    foreach (string s in parts.SkipLast(1)) {
                        // The null check marks the first part. A leading empty part turns a into
                        // "", and each later part then adds a backslash, which is how a UNC prefix
                        // survives.
                        if (a == null) {
                            a += s;
                        }
                        else {
                            a += "\\" + s;
                        }
                    }
                    return a;
                }
                else {
                    return path;
                }
            }
            catch {
                return "";
            }
        }
        private float foldersDiscovered = 0;
        private float disconnectedElementCount = 0;
        private bool disconnectedElementCountReached = false;
        public DateTime CreatedTimeStamp {
            get { return createdTimeStamp; }
            set { createdTimeStamp = value; }
        }

        public DateTime LastAccessTimeStamp {
            get { return lastAccessTimeStamp; }
            set { lastAccessTimeStamp = value; }
        }

        public DateTime NewestDataModifiedTimeStamp {
            get { return newestDataModifiedTimeStamp; }
            set { newestDataModifiedTimeStamp = value; }
        }

        public string ScanPSTResults {
            get { return scanPSTResults; }
            set {
                scanPSTResults = value;
            }
        }

        public bool ScanPSTCompleted {
            get { return scanPSTCompleted; }
            set { scanPSTCompleted = value; }
        }
        public bool AzCopyCompleted {
            get { return azCopyCompleted; }
            set { azCopyCompleted = value; }
        }
        public string AzCopyFileName {
            get { return azCopyFileName; }
            set { azCopyFileName = value; }
        }
        public bool ImportCompleted {
            get { return importCompleted; }
            set { importCompleted = value; }
        }
        public bool DeletionCompleted {
            get { return deletionCompleted; }
            set { deletionCompleted = value; }
        }
        public bool LikelyCorrupted {
            get { return likelyCorrupted; }
            set { likelyCorrupted = value; }
        }
        private long initialFileSize = 0;
        private long lastFileSize = 0;
        private string notes = "";
        private string topReceivedSMTP = "";
        private int topReceivedSMTPCount = 0;
        private string topReceivedNonSMTP = "";
        private int topReceivedNonSMTPCount = 0;
        private string topSentSMTP = "";
        private int topSentSMTPCount = 0;
        private string topSentNonSMTP = "";
        private int topSentNonSMTPCount = 0;
        private bool passwordProtected = false;
        private bool sourceExists = false;
        /// <summary>
        /// These fields have no initializers, so they start as DateTime.MinValue, false or null.
        /// ScanPSTResults and AzCopyFileName can therefore return null, unlike the other string
        /// properties, which start as empty strings.
        /// </summary>
        DateTime createdTimeStamp;
        DateTime lastAccessTimeStamp;
        DateTime newestDataModifiedTimeStamp;
        string scanPSTResults;
        bool scanPSTCompleted;
        bool azCopyCompleted;
        string azCopyFileName;
        bool importCompleted;
        bool deletionCompleted;
        bool likelyCorrupted;
    }
}
