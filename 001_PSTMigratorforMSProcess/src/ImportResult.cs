/*
 * Holds one archive file's import outcome together with its target address and mailbox GUID.
 */
namespace PST_Migrator_for_MS_Process;

public class ImportResult
{
    public string PstPath { get; set; }
    public string ImportResults { get; set; }
    public string PrimarySMTP { get; set; }
    public string MailboxGUID { get; set; }
}
