/*
 * Wraps Windows registry access for single named values. Each method opens a subkey under
 * HKEY_CURRENT_USER, or under HKEY_LOCAL_MACHINE in RegWriteStringHKLM, and CreateSubKey creates
 * that subkey if it is absent. The method then reads, writes or deletes one value and closes the
 * key. No method throws to its caller: each one catches the exception and passes the value name
 * and message to WriteLogEntry, which appends a tab-separated line to the file at LogFilePath.
 * Reads of a missing value return null, because GetValue yields null and the cast keeps it.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace PST_Migrator_for_MS_Process
{
    class Registry
    {
        /// <summary>
        /// Null until assigned. Until then WriteLogEntry fails on the null path inside its own
        /// catch, so errors are dropped.
        /// </summary>
        private string logFilePath;

        public string LogFilePath
        {
            get { return logFilePath; }
            set { logFilePath = value; }
        }

        /// <summary>
        /// Ref overload. On success the caller's array is replaced, with null if the value is
        /// missing. On failure it keeps whatever the caller passed in, unlike the ref string
        /// overload, which resets to "".
        /// </summary>
        public void RegReadStringArray(string strRegKey, string strRegValue, ref string[] strRegReturn)
        {
            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                // If the value exists but is not a multi-string, the cast throws
                // InvalidCastException and the catch logs it.
                strRegReturn = (string[])oKey.GetValue(strRegValue);
                oKey.Close();

            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error reading registry key - " + strRegValue, ex.Message);
            }
        }
        /// <summary>
        /// Returns null both when the value is missing and when reading fails, so only the log
        /// tells the two apart.
        /// </summary>
        public string[] RegReadStringArray(string strRegKey, string strRegValue)
        {
            string[] strRegReturn = null;

            try
                {
                    RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                    strRegReturn = (string[])oKey.GetValue(strRegValue);
                    oKey.Close();

                }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error reading registry key - " + strRegValue, ex.Message);
            }

            return strRegReturn;

        }
        /// <summary>
        /// Stores the array as REG_MULTI_SZ, overwriting any existing value of that name whatever
        /// its kind.
        /// </summary>
        public void RegWriteStringArray(string strRegKey, string strRegValue, string[] strRegWrite)
        {
            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                oKey.SetValue(strRegValue, strRegWrite, RegistryValueKind.MultiString);
                oKey.Close();


            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error writing registry key - " + strRegValue, ex.Message);
            }
        }
        /// <summary>
        /// A failure sets the ref argument to "", but a missing value still sets it to null.
        /// </summary>
        public void RegReadString(string strRegKey, string strRegValue, ref string strRegReturn)
        {
            try
                {
                    RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                    strRegReturn = (string)oKey.GetValue(strRegValue);
                    oKey.Close();
                }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error reading registry key - " + strRegValue, ex.Message);
                strRegReturn = "";
            }
        }
        /// <summary>
        /// Returns "" on an exception but null when the value does not exist, so callers may see
        /// either.
        /// </summary>
        public string RegReadString(string strRegKey, string strRegValue)
        {
            string strRegReturn = "";
            try
                {
                    RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                    strRegReturn = (string)oKey.GetValue(strRegValue);
                    oKey.Close();
                }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error reading registry key - " + strRegValue, ex.Message);
                return "";
            }

            return strRegReturn;
        }
        /// <summary>
        /// Same effect as RegWriteStringHKCU: a REG_SZ value under the current user's hive.
        /// </summary>
        public void RegWriteString(string strRegKey, string strRegValue, string strRegWrite)
        {
            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                oKey.SetValue(strRegValue, strRegWrite, RegistryValueKind.String);
                oKey.Close();


            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error writing registry key - " + strRegValue, ex.Message);
            }
        }
        /// <summary>
        /// Starts with a one-byte array. If opening the key fails, or the stored value is not
        /// binary and the cast throws before assignment, that single zero byte is returned. A
        /// missing value returns null instead.
        /// </summary>
        public byte[] RegReadBinary(string strRegKey, string strRegValue)
        {
            byte[] RegReturn = new byte[1];

            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                RegReturn = (byte[])(oKey.GetValue(strRegValue));
                oKey.Close();
                return RegReturn;
            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error reading registry key - " + strRegValue, ex.Message);
                return RegReturn;
            }
        }
        public void RegWriteBinary(string strRegKey, string strRegValue, byte[] RegWrite)
        {
            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                oKey.SetValue(strRegValue, RegWrite, RegistryValueKind.Binary);
                oKey.Close();


            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error writing registry key - " + strRegValue, ex.Message);
            }
        }
        public void RegWriteStringHKCU(string strRegKey, string strRegValue, string strRegWrite)
        {
            try
            {
                RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey);
                oKey.SetValue(strRegValue, strRegWrite, RegistryValueKind.String);
                oKey.Close();


            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error writing registry key - " + strRegValue, ex.Message);
            }
        }
        public void RegWriteStringHKLM(string strRegKey, string strRegValue, string strRegWrite)
        {
            try
            {
                // Writing under HKEY_LOCAL_MACHINE normally requires administrative rights.
                // Without them CreateSubKey throws and the error is only logged.
                RegistryKey oKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(strRegKey);
                oKey.SetValue(strRegValue, strRegWrite, RegistryValueKind.String);
                oKey.Close();


            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error writing registry key - " + strRegValue, ex.Message);
            }
        }

        /// <summary>
        /// DeleteValue throws when the value does not exist, so deleting a missing value produces a
        /// log entry. The key is closed either way.
        /// </summary>
        public void RegDeleteValue(string strRegKey, string strRegValue)
        {
            try
            {
                using (RegistryKey oKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey))
                {
                    oKey.DeleteValue(strRegValue);
                }
            }
            catch (Exception ex)
            {
                WriteLogEntry(logFilePath, "Error deleting registry key - " + strRegValue, ex.Message);
            }

        }

        /// <summary>
        /// Static, so it can log without an instance. The message "Header" deletes the existing
        /// file, writes data verbatim, then adds two timestamped lines naming the running assembly
        /// and its version. Any other message appends one line of timestamp, message and data,
        /// separated by tabs. Tabs and line breaks are removed from data so each entry stays on one
        /// line; for example "Access\r\ndenied" is written as "Accessdenied".
        /// </summary>
        public static void WriteLogEntry(string path, string message, string data)
        {
            try
            {
                // Paths shorter than four characters, including "", disable logging. A null path
                // throws here and the empty catch swallows it.
                if (path.Length >= 4)
                {
                    if (message == "Header")
                    {
                        File.Delete(path);
                    }

                    using (StreamWriter w = File.AppendText(path))
                    {
                        if (message == "Header")
                        {
                            w.WriteLine(data);
                            w.WriteLine(DateTime.Now.ToString() + "\tRunning Process Name\t" + Assembly.GetExecutingAssembly().GetName().Name);
                            // The ?. guards a null Version; concatenating null leaves the field
                            // empty.
                            w.WriteLine(DateTime.Now.ToString() + "\tProcess Version\t" + Assembly.GetExecutingAssembly().GetName().Version?.ToString());
                        }
                        else
                        {
                            w.WriteLine(DateTime.Now.ToString() + "\t" + message + "\t" + data.Replace("\t", "").Replace("\n", "").Replace("\r", ""));
                        }

                    }
                }
            }
            catch { }
        }


    }
}
