/*
 * Carries one import outcome: the source file path, the result text, the target primary SMTP
 * address and the mailbox GUID. Each is a plain string property that starts as an empty string
 * rather than null.
 */
namespace PST_Migrator_for_MS_Process {
    public class ImportResult {
        public string PstPath {
            get { return pstPath; }
            set { pstPath = value; }
        }

        public string ImportResults {
            get { return importResults; }
            set { importResults = value; }
        }
        public string PrimarySMTP {
            get { return primarySMTP; }
            set { primarySMTP = value; }
        }
        public string MailboxGUID {
            get { return mailboxGUID; }
            set { mailboxGUID = value; }
        }

        private string pstPath = "";
        private string importResults = "";
        private string primarySMTP = "";
        private string mailboxGUID = "";
    }
}
