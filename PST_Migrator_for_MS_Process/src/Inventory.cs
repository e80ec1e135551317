/*
 * Models one inventory record for a file: its path, the addresses found in it, a password flag,
 * and a completed flag with a timestamp for each processing stage, plus file sizes. Stage
 * timestamps start at DateTime.MinValue, so that value means no time has been recorded for the
 * stage. Setting LastFileSize also fills InitialFileSize while it is still zero, which keeps the
 * first nonzero size seen.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PST_Migrator_for_MS_Process {
    public class Inventory {
        public string FilePath {
            get { return filePath; }
            set { filePath = value; }
        }
        /// <summary>
        /// Returns the part after the last backslash, so "C:\a\b.pst" gives "b.pst". A path with
        /// only forward slashes, or with no separator, comes back whole. A trailing backslash gives
        /// an empty last part, and any exception gives an empty string.
        /// </summary>
        public string FileName() {
            try {
                // Regex.Escape turns the single backslash into an escaped pattern, so the split
                // matches a literal backslash; a lone backslash would not be a valid pattern.
                string[] parts = Regex.Split(filePath, Regex.Escape("\\"));
                if (parts.Count() > 1) {
                    return parts.Last();
                }
                else {
                    return filePath;
                }
            }
            catch {
                return "";
            }
        }
        public string FoundSMTP {
            get { return foundSMTP; }
            set { foundSMTP = value; }
        }
        public string FoundX500 {
            get { return foundX500; }
            set { foundX500 = value; }
        }
        public bool PasswordProtected {
            get { return passwordProtected; }
            set { passwordProtected = value; }
        }
        public bool ScanPSTCompleted {
            get { return scanPSTCompleted; }
            set { scanPSTCompleted = value; }
        }
        public DateTime ScanPSTTimeStamp {
            get { return scanPSTTimeStamp; }
            set { scanPSTTimeStamp = value; }
        }
        public bool AzCopyCompleted {
            get { return azCopyCompleted; }
            set { azCopyCompleted = value; }
        }
        public DateTime AzCopyTimeStamp {
            get { return azCopyTimeStamp; }
            set { azCopyTimeStamp = value; }
        }
        public bool FileUploaded {
            get { return fileUploaded; }
            set { fileUploaded = value; }
        }
        public DateTime FileUploadedTimeStamp {
            get { return fileUploadedTimeStamp; }
            set { fileUploadedTimeStamp = value; }
        }
        public bool ImportCompleted {
            get { return importCompleted; }
            set { importCompleted = value; }
        }
        public DateTime ImportCompletedTimeStamp {
            get { return importCompletedTimeStamp; }
            set { importCompletedTimeStamp = value; }
        }
        public bool DeletionCompleted {
            get { return deletionCompleted; }
            set { deletionCompleted = value; }
        }
        public DateTime DeletionCompletedTimeStamp {
            get { return deletionCompletedTimeStamp; }
            set { deletionCompletedTimeStamp = value; }
        }
        public DateTime FileTimeStamp {
            get { return fileTimeStamp; }
            set { fileTimeStamp = value; }
        }
        public float InitialFileSize {
            get { return initialFileSize; }
            set { initialFileSize = value; }
        }
        public float LastFileSize {
            get { return lastFileSize; }
            set {
                lastFileSize = value;
                // Zero counts as unset. Setting 0, then 500, then 650 leaves the initial size at
                // 500 and the last size at 650.
                if (initialFileSize == 0) {
                    initialFileSize = value;
                }
            }
        }
        private string filePath = "";
        private string foundSMTP = "";
        private string foundX500 = "";
        private bool passwordProtected = false;
        private bool scanPSTCompleted = false;
        private DateTime scanPSTTimeStamp = DateTime.MinValue;
        private bool azCopyCompleted = false;
        private DateTime azCopyTimeStamp = DateTime.MinValue;
        private bool fileUploaded = false;
        private DateTime fileUploadedTimeStamp = DateTime.MinValue;
        private bool importCompleted = false;
        private DateTime importCompletedTimeStamp = DateTime.MinValue;
        private bool deletionCompleted = false;
        private DateTime deletionCompletedTimeStamp = DateTime.MinValue;
        /// <summary>
        /// This field has no initializer, but it still starts at DateTime.MinValue because that is
        /// the default value of DateTime.
        /// </summary>
        private DateTime fileTimeStamp;
        private float initialFileSize = 0;
        private float lastFileSize = 0;
    }
}
