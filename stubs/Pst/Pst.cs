// Stand-in for the PST reader library (namespace pst). It cannot read the binary PST format; it
// reads a plain-text mailbox description (see README), and any other file fails the way a
// corrupt PST does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using pst.utilities;

namespace pst
{
    /// <summary>
    /// Imitates the PST reader: a file opened from a stream is parsed on first use from text lines
    /// into a message store and a folder tree, whose folders, messages and properties the program
    /// reads.
    /// </summary>
    public enum MAPIProperties
    {
        PidTagDisplayName,
        PidTagLastModificationTime,
        PidTagSenderEmailAddress,
        PidLidInternetAccountName,
        PidTagReceivedByEmailAddress,
        PidTagPstPassword
    }

    public struct PropertyValue
    {
        public PropertyValue(BinaryData value) => Value = value;
        public BinaryData Value { get; }
    }

    public class PropertyContext
    {
        internal readonly Dictionary<MAPIProperties, BinaryData> Properties = new Dictionary<MAPIProperties, BinaryData>();

        public PropertyValue? GetProperty(MAPIProperties id) =>
            Properties.TryGetValue(id, out BinaryData value) ? new PropertyValue(value) : (PropertyValue?)null;
    }

    public class MessageStore : PropertyContext { }

    public class Message : PropertyContext { }

    public class Folder : PropertyContext
    {
        internal readonly List<Folder> SubFolders = new List<Folder>();
        internal readonly List<Message> Messages = new List<Message>();

        public IEnumerable<Folder> GetSubFolders() => SubFolders;

        public IEnumerable<Message> GetMessagesList() => Messages;
    }

    public class PSTFile
    {
        private readonly string[] lines;
        private MessageStore store;
        private Folder root;

        private PSTFile(string[] lines) => this.lines = lines;

        /// <summary>Reads the description from the stream, which stays open.</summary>
        public static PSTFile Open(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true))
                return new PSTFile(reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
        }

        public MessageStore MessageStore { get { Parse(); return store; } }

        public Folder GetRootMailboxFolder() { Parse(); return root; }

        private void Parse()
        {
            if (root != null) return;
            // Any file not in this text layout fails here, including a binary PST, which the real
            // library reads.
            if (lines.Length < 2 || lines[0] != "PST-MAILBOX")
                throw new InvalidDataException("The file is not a readable PST.");
            var newStore = new MessageStore();
            var folders = new Dictionary<string, Folder>();
            Folder current = null, newRoot = null;
            // A store without a password holds four zero bytes, as the program expects.
            newStore.Properties[MAPIProperties.PidTagPstPassword] = BinaryData.OfValue(BitConverter.GetBytes(0));
            foreach (string line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                string key = colon < 0 ? line : line.Substring(0, colon), value = colon < 0 ? "" : line.Substring(colon + 1).Trim();
                switch (key)
                {
                    case "password":
                        // The password is hashed with this loop, not with the CRC-32 that a real
                        // PST file keeps in this property, so hashes from real files will not
                        // match.
                        uint hash = 2166136261;
                        foreach (byte b in Encoding.UTF8.GetBytes(value)) hash = (hash ^ b) * 16777619;
                        newStore.Properties[MAPIProperties.PidTagPstPassword] = BinaryData.OfValue(BitConverter.GetBytes(hash));
                        break;
                    case "folder":
                        int slash = value.LastIndexOf('/');
                        current = new Folder();
                        current.Properties[MAPIProperties.PidTagDisplayName] = BinaryData.OfUnicode(value.Substring(slash + 1));
                        if (folders.Count == 0) newRoot = current;
                        else if (slash > 0 && folders.TryGetValue(value.Substring(0, slash), out Folder parent)) parent.SubFolders.Add(current);
                        else throw new InvalidDataException("Folder without parent: " + value);
                        folders[value] = current;
                        break;
                    case "message" when current != null:
                        current.Messages.Add(ReadMessage(value));
                        break;
                    default:
                        throw new InvalidDataException("Unreadable line: " + line);
                }
            }
            if (newRoot == null) throw new InvalidDataException("The file holds no folder.");
            store = newStore;
            root = newRoot;
        }

        /// <summary>"sender=a@b; account=...; receivedby=...; modified=2024-05-01 10:00:00".</summary>
        private static Message ReadMessage(string fields)
        {
            var message = new Message();
            foreach (string field in fields.Split(';').Where(f => f.Contains("=")))
            {
                string name = field.Substring(0, field.IndexOf('=')).Trim(), value = field.Substring(field.IndexOf('=') + 1).Trim();
                switch (name)
                {
                    case "sender": message.Properties[MAPIProperties.PidTagSenderEmailAddress] = BinaryData.OfUnicode(value); break;
                    case "account": message.Properties[MAPIProperties.PidLidInternetAccountName] = BinaryData.OfUnicode(value); break;
                    case "receivedby": message.Properties[MAPIProperties.PidTagReceivedByEmailAddress] = BinaryData.OfUnicode(value); break;
                    case "modified":
                        DateTime time = DateTime.ParseExact(value, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
                        message.Properties[MAPIProperties.PidTagLastModificationTime] = BinaryData.OfValue(BitConverter.GetBytes(time.ToFileTime()));
                        break;
                    default: throw new InvalidDataException("Unknown message field: " + name);
                }
            }
            return message;
        }
    }
}

namespace pst.utilities
{
    public class BinaryData
    {
        private readonly byte[] bytes;

        private BinaryData(byte[] bytes) => this.bytes = bytes;

        public static BinaryData OfValue(byte[] value) => new BinaryData((byte[])value.Clone());

        internal static BinaryData OfUnicode(string text) => new BinaryData(Encoding.Unicode.GetBytes(text));

        public string ToUnicode() => Encoding.Unicode.GetString(bytes);

        public static explicit operator byte[](BinaryData data) => (byte[])data.bytes.Clone();
    }
}
