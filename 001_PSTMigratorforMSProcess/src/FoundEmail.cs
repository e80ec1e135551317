/*
 * Pairs an email address with how many times it was counted.
 */
namespace PST_Migrator_for_MS_Process;

internal class FoundEmail
{
    public string Email { get; set; }
    public int FoundCount { get; set; }
}
