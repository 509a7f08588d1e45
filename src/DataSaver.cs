using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Scanalyzer
{
    /// <summary>
    /// The program's settings: a group of named values under the current user's key
    /// Software\Velrara\Scanalyzer, or a group below it ("FileBase", "Scanners\8300", ...).
    /// Every change is written through at once, so a DataSaver need not be disposed to keep it.
    /// </summary>
    public class DataSaver : IDisposable
    {
        public const string RootPath = @"Software\Velrara\Scanalyzer";

        private RegistryKey key;

        public DataSaver()
            : this("")
        {
        }

        public DataSaver(string subKey)
            : this(Registry.CurrentUser.CreateSubKey((RootPath + "\\" + subKey).TrimEnd('\\')))
        {
        }

        private DataSaver(RegistryKey key)
        {
            this.key = key;
        }

        /// <summary>
        /// The key is flushed, not closed: under Mono closing one handle on a group also breaks
        /// every other handle open on it.
        /// </summary>
        public void Dispose()
        {
            key.Flush();
        }

        /// <summary>
        /// Returns the stored flag; an absent one is stored with the default first.
        /// </summary>
        public bool SetOrGetBool(string name, bool defaultValue)
        {
            if (key.GetValue(name) == null)
            {
                SetBool(name, defaultValue);
            }
            return GetInt(name, 0) != 0;
        }

        public void SetBool(string name, bool value)
        {
            key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            key.Flush();
        }

        public int GetInt(string name, int defaultValue)
        {
            object value = key.GetValue(name);
            return value == null ? defaultValue : Convert.ToInt32(value);
        }

        public void SetInt(string name, int value)
        {
            key.SetValue(name, value, RegistryValueKind.DWord);
            key.Flush();
        }

        public string GetString(string name, string defaultValue)
        {
            object value = key.GetValue(name);
            return value == null ? defaultValue : value.ToString();
        }

        public void SetString(string name, string value)
        {
            key.SetValue(name, value);
            key.Flush();
        }

        /// <summary>
        /// Deletes one value of a group below this one; true when it was there.
        /// </summary>
        public bool DelRegKeyValues(string keyPath, string valueName)
        {
            using (RegistryKey sub = key.OpenSubKey(keyPath.TrimEnd('\\'), true))
            {
                if (sub == null || sub.GetValue(valueName) == null)
                {
                    return false;
                }
                sub.DeleteValue(valueName);
                sub.Flush();
                return true;
            }
        }

        public DataSaver GetSub(string name)
        {
            return new DataSaver(key.CreateSubKey(name));
        }

        public List<string> GetSubs()
        {
            return new List<string>(key.GetSubKeyNames());
        }

        public string[] GetValues()
        {
            return key.GetValueNames();
        }

        public void DelValue(string name)
        {
            key.DeleteValue(name, false);
            key.Flush();
        }
    }
}
