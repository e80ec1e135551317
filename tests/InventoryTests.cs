/*
 * NUnit tests of the inventory run and of the rules in the private GetEmailFromPST. The full-run
 * test writes mailbox description files that PSTFile reads and lists search and excluded paths in
 * the database. It then clicks Run, calls TestSupport.WaitFor on backgroundWorker1, and checks the
 * Inventory rows and the SearchCompleted marks. Two more tests cover an empty path query and a Run
 * pressed while a stopped worker is still finishing. Read runs GetEmailFromPST by reflection on
 * one small mailbox, so the rule tests check only the OBRARO_PST_Track it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using PST_Migrator_for_MS_Process;

namespace PSTMigrator.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// Five messages in all. Sent Items has three senders: two SMTP, one not. Inbox and its
        /// subfolder Old hold one received address each. The newest modified time, 2024-05-06
        /// 07:08:09, is in Inbox, and the message in Old has none.
        /// </summary>
        private static readonly string[] Alice =
        {
            "folder: Top of Personal Folders",
            "folder: Top of Personal Folders/Sent Items",
            "message: sender=alice@contoso.com; modified=2024-03-01 10:00:00",
            "message: sender=alice@contoso.com; modified=2024-03-02 10:00:00",
            "message: sender=/O=CONTOSO/CN=ALICE; modified=2024-01-01 10:00:00",
            "folder: Top of Personal Folders/Inbox",
            "message: receivedby=alice@contoso.com; sender=bob@contoso.com; modified=2024-05-06 07:08:09",
            "folder: Top of Personal Folders/Inbox/Old",
            "message: receivedby=/O=CONTOSO/CN=ALICE",
        };

        [Test]
        public void InventoryWritesOneRowPerMailboxAndMarksSearchPathsComplete()
        {
            var form = TestSupport.OpenForm();
            Program.settings.MinFileSizeInv = 10;
            string root = Path.Combine(TestSupport.Work, "inventory", "root"), excluded = Path.Combine(TestSupport.Work, "inventory", "excluded");
            TestSupport.Mailbox(Path.Combine(root, "sub", "alice.pst"), Alice);
            // bob.pst sets a password, so its store's password property is not zero; it has a
            // single folder with one received address.
            TestSupport.Mailbox(Path.Combine(root, "sub", "bob.pst"), "password: secret", "folder: Top", "message: receivedby=bob@contoso.com");
            // This text lacks the PST-MAILBOX first line, so PSTFile throws when it is read, as
            // for a corrupt file; the file must still get a row, marked as likely corrupted.
            File.WriteAllText(Path.Combine(root, "broken.pst"), "!BDN this is no mailbox description");
            File.SetLastWriteTime(Path.Combine(root, "broken.pst"), DateTime.Now.AddDays(-2));
            string skipped = TestSupport.Mailbox(Path.Combine(root, "skipped.pst"), Alice);
            TestSupport.Mailbox(Path.Combine(excluded, "carol.pst"), Alice);
            Db.Exec("INSERT INTO \"SearchPath\" (\"Path\") VALUES ('" + root + "'), ('" + excluded + "')");
            // skipped.pst lies inside the searched root but is listed as excluded, as is the whole
            // second search path, so neither it nor carol.pst may give a row.
            Db.Exec("INSERT INTO \"ExcludedPaths\" (\"Path\") VALUES ('" + excluded + "'), ('" + skipped + "')");
            TestSupport.Control<TextBox>(form, "textBox1").Text = "SELECT Path FROM SearchPath\r\nWHERE SearchCompleted IS NULL";

            TestSupport.Click(form, "button3_Click");
            TestSupport.WaitFor(form, "backgroundWorker1");

            var rows = Db.Rows("SELECT \"FileName\", \"TopSentSMTP\", \"TopSentOther\", \"TopReceivedSMTP\", \"TopReceivedOther\", \"PasswordProtected\", \"LikelyCorrupted\", " +
                "\"DisconnectedElementCount\", \"NewestDataModifiedTimeStamp\", \"LastFileSize\" FROM \"Inventory\" ORDER BY \"PstPath\"");
            // Ordered by full path, broken.pst in the root sorts before the two files under sub.
            Assert.That(rows.Select(r => Path.GetFileName((string)r[0])), Is.EqualTo(new[] { "broken.pst", "alice.pst", "bob.pst" }));
            // The file name is compared with itself, so the eight values after it are what is
            // checked; the two flags come back as the strings "False" and "True".
            Assert.That(rows[1].Take(9), Is.EqualTo(new object[] { rows[1][0], "alice@contoso.com", "/O=CONTOSO/CN=ALICE", "alice@contoso.com", "/O=CONTOSO/CN=ALICE", "False", "False", 5L, new DateTime(2024, 5, 6, 7, 8, 9) }));
            Assert.That(rows[1][9], Is.EqualTo(new FileInfo(Path.Combine(root, "sub", "alice.pst")).Length));
            Assert.That(rows[2][5], Is.EqualTo("True"), "bob.pst has a password");
            Assert.That(rows[0][6], Is.EqualTo("True"), "broken.pst is likely corrupted");
            // The excluded search path keeps a null SearchCompleted, which the concatenation turns
            // into a trailing space, while the searched root is marked TRUE.
            Assert.That(Db.Rows("SELECT \"Path\", \"SearchCompleted\" FROM \"SearchPath\" ORDER BY 1").Select(r => r[0] + " " + r[1]),
                Is.EqualTo(new[] { excluded + " ", root + " TRUE" }));
            Assert.That(TestSupport.Control<RichTextBox>(form, "richTextBox1").Text, Does.Contain("Inventory completed."));
        }

        [Test]
        public void EmptyInventorySqlEndsTheRunWithoutRows()
        {
            var form = TestSupport.OpenForm();
            TestSupport.Control<TextBox>(form, "textBox1").Text = "";

            TestSupport.Click(form, "button3_Click");
            TestSupport.WaitFor(form, "backgroundWorker1");

            Assert.That(Db.Rows("SELECT * FROM \"Inventory\""), Is.Empty);
            Assert.That(TestSupport.Control<RichTextBox>(form, "richTextBox1").Text, Does.Contain("Getting paths to inventory.").And.Not.Contain("Inventory completed."));
        }

        [Test]
        public void RunPressedWhileAStoppedWorkerFinishesLeavesItStopped()
        {
            var form = TestSupport.OpenForm(setupTables: false);
            // Stop was pressed and the worker is still finishing its current path.
            typeof(Form1).GetField("bw1Running", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            // With the worker flag set and the run flag off, the click must neither start the run
            // again nor change the button from "Run Inventory".
            Program.invRunning = false;

            TestSupport.Answer(dialog => TestSupport.Press(dialog, "OK"));
            TestSupport.Click(form, "button3_Click");

            Assert.That(Program.invRunning, Is.False, "the stopped worker must not carry on");
            Assert.That(TestSupport.Control<Button>(form, "button3").Text, Is.EqualTo("Run Inventory"));
        }

        /// <summary>
        /// Each call writes its lines to a new file named by a fresh GUID, so no two reads share a
        /// mailbox. Reading the track back from args also covers a ref parameter, since reflection
        /// copies a by-reference argument's final value into the array.
        /// </summary>
        private static OBRARO_PST_Track Read(params string[] lines)
        {
            string path = TestSupport.Mailbox(Path.Combine(TestSupport.Work, "rules", Guid.NewGuid().ToString("N") + ".pst"), lines);
            var args = new object[] { path, new OBRARO_PST_Track() };
            typeof(Form1).GetMethod("GetEmailFromPST", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return (OBRARO_PST_Track)args[1];
        }

        [Test]
        public void TopAddressIsTheMostFrequentAndTheFirstOnATie()
        {
            Program.settings = TestSupport.NewSettings();
            // In Sent Items b@ appears twice and a@ once, so b@ wins with 2. The three non-SMTP
            // senders appear once each, so the first, X500-A, wins. The two receivedby values sit
            // in Sent Items and so count for nothing.
            var track = Read("folder: Top", "folder: Top/Sent Items",
                "message: sender=a@contoso.com", "message: sender=b@contoso.com", "message: sender=b@contoso.com",
                "message: sender=X500-A", "message: sender=X500-B", "message: sender=Microsoft Exchange Server",
                "message: receivedby=c@contoso.com", "message: receivedby=d@contoso.com");

            Assert.That(track.TopSentSMTP, Is.EqualTo("b@contoso.com"));
            Assert.That(track.TopSentSMTPCount, Is.EqualTo(2));
            Assert.That(track.TopSentNonSMTP, Is.EqualTo("X500-A"), "tie: the first one found");
            Assert.That(track.TopReceivedSMTP, Is.EqualTo(""), "Sent Items counts only senders");
        }

        [Test]
        public void ReceivedAddressesComeFromRootAndOtherFoldersAndNewestDateWins()
        {
            Program.settings = TestSupport.NewSettings();
            // Both me@ messages count, one in the root folder and one in Inbox, which gives 2.
            // CN=ME in Inbox/Deep is the only non-SMTP address. Of 2023 in the root, 2025 in Inbox
            // and 2024 in Deep, the 2025 date is newest. With no password line, the store's
            // password stays zero.
            var track = Read("folder: Top", "message: receivedby=me@contoso.com; modified=2023-01-01 00:00:00",
                "folder: Top/Inbox", "message: receivedby=me@contoso.com; modified=2025-02-03 04:05:06", "message: account=other@contoso.com",
                "folder: Top/Inbox/Deep", "message: receivedby=CN=ME; modified=2024-01-01 00:00:00");

            Assert.That(track.TopReceivedSMTP, Is.EqualTo("me@contoso.com"));
            Assert.That(track.TopReceivedSMTPCount, Is.EqualTo(2));
            Assert.That(track.TopReceivedNonSMTP, Is.EqualTo("CN=ME"));
            Assert.That(track.NewestDataModifiedTimeStamp, Is.EqualTo(new DateTime(2025, 2, 3, 4, 5, 6)));
            Assert.That(track.PasswordProtected, Is.False);
            Assert.That(track.LikelyCorrupted, Is.False);
        }

        [Test]
        public void UnreadableFileIsLikelyCorrupted()
        {
            Program.settings = TestSupport.NewSettings();
            // The folder line parses but the next one does not, and PSTFile keeps nothing from a
            // failed parse, so the whole file counts as corrupt and no address is found.
            var track = Read("folder: Top", "this line is damaged");
            Assert.That(track.LikelyCorrupted, Is.True);
            Assert.That(track.TopReceivedSMTP, Is.EqualTo(""));
        }
    }
}
