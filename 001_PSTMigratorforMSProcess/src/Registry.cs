/*
 * Wraps current-user registry access for string, string-array and binary values, plus one
 * append-only log writer. The class name hides Microsoft.Win32.Registry, so every call spells out
 * the full namespace. Read methods open keys read-only and return null, or leave the ref argument
 * unchanged, when the key is missing. Write methods use CreateSubKey, which opens or creates a
 * writable key, and only RegWriteStringHKLM touches the local machine hive.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PST_Migrator_for_MS_Process;

internal class Registry
{
    /// <summary>
    /// A missing key leaves the caller's array as it was, a missing value sets it to null, and a
    /// value of another type throws InvalidCastException.
    /// </summary>
    public void RegReadStringArray(string strRegKey, string strRegValue, ref string[] strRegReturn)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey))
        {
            if ((subKey != null)) strRegReturn = (string[])subKey.GetValue(strRegValue);
        }
    }

    /// <summary>
    /// Returns null when either the key or the value is missing.
    /// </summary>
    public string[] RegReadStringArray(string strRegKey, string strRegValue)
    {
        string[] strRegReturn = null;
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey))
        {
            if ((subKey != null)) strRegReturn = (string[])subKey.GetValue(strRegValue);
        }

        return strRegReturn;
    }

    /// <summary>
    /// SetValue stores a string array as REG_MULTI_SZ.
    /// </summary>
    public void RegWriteStringArray(string strRegKey, string strRegValue, string[] strRegWrite)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey))
        {
            subKey.SetValue(strRegValue, strRegWrite);
        }
    }

    /// <summary>
    /// Follows the same missing-key, null and cast rules as the array reader, for a single string
    /// value.
    /// </summary>
    public void RegReadString(string strRegKey, string strRegValue, ref string strRegReturn)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey))
        {
            if ((subKey != null)) strRegReturn = (string)subKey.GetValue(strRegValue);
        }
    }

    public string RegReadString(string strRegKey, string strRegValue)
    {
        string strRegReturn = null;
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey))
        {
            if ((subKey != null)) strRegReturn = (string)subKey.GetValue(strRegValue);
        }

        return strRegReturn;
    }

    /// <summary>
    /// CreateSubKey builds any missing parent keys, and SetValue stores a string as REG_SZ.
    /// </summary>
    public void RegWriteString(string strRegKey, string strRegValue, string strRegWrite)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey))
        {
            subKey.SetValue(strRegValue, strRegWrite);
        }
    }

    public byte[] RegReadBinary(string strRegKey, string strRegValue)
    {
        byte[] RegRead = null;
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegKey))
        {
            if ((subKey != null)) RegRead = (byte[])subKey.GetValue(strRegValue);
        }

        return RegRead;
    }

    /// <summary>
    /// SetValue stores a byte array as REG_BINARY.
    /// </summary>
    public void RegWriteBinary(string strRegKey, string strRegValue, byte[] RegWrite)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey))
        {
            subKey.SetValue(strRegValue, RegWrite);
        }
    }

    public void RegWriteStringHKCU(string strRegKey, string strRegValue, string strRegWrite)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey))
        {
            subKey.SetValue(strRegValue, strRegWrite);
        }
    }
    /// <summary>
    /// Writing under HKEY_LOCAL_MACHINE normally needs administrator rights and throws without
    /// them.
    /// </summary>
    public void RegWriteStringHKLM(string strRegKey, string strRegValue, string strRegWrite)
    {
        using (RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(strRegKey))
        {
            subKey.SetValue(strRegValue, strRegWrite);
        }
    }

    /// <summary>
    /// Creates the key if it is absent, and DeleteValue throws ArgumentException when the value
    /// does not exist.
    /// </summary>
    public void RegDeleteValue(string strRegKey, string strRegValue)
    {
        using (RegistryKey writeKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegKey, true))
        {
            writeKey.DeleteValue(strRegValue);
        }
    }

    public string LogFilePath { get; set; }

    /// <summary>
    /// Only message is written, one line per call, to a fixed CSV in LOCALAPPDATA. The folder is
    /// created on first use, and File.AppendAllText creates the file.
    /// </summary>
    public static void WriteLogEntry(string path, string message, string data)
    {
        string strLogLocalFolder = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\SELRANEX_All_Source_Toolkit_OBRARO_PST");


        if (!Directory.Exists(strLogLocalFolder))
            Directory.CreateDirectory(strLogLocalFolder);
        string strLogFileName = Path.Combine(strLogLocalFolder, "SELRANEX_All_Source_Toolkit_OBRARO_PST.csv");
        File.AppendAllText(strLogFileName, message + Environment.NewLine);
    }
}
