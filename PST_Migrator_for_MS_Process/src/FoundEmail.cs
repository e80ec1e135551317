/*
 * Holds an address string paired with a count of how often it was found; they start as an empty
 * string and zero.
 */
namespace PST_Migrator_for_MS_Process {
    internal class FoundEmail {
        public string Email {
            get { return email; }
            set { email = value; }
        }
        public int FoundCount {
            get { return foundCount; }
            set { foundCount = value; }
        }


        private string email = "";
        private int foundCount = 0;
    }
}
