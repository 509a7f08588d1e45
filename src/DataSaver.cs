using System;
using System.Collections.Generic;
namespace Scanalyzer
{
    public class DataSaver : IDisposable
    {
        public DataSaver() { }
        public DataSaver(string subKey) { }
        public void Dispose() { }
        public bool SetOrGetBool(string name, bool defaultValue) { return defaultValue; }
        public void SetBool(string name, bool value) { }
        public int GetInt(string name, int defaultValue) { return defaultValue; }
        public string GetString(string name, string defaultValue) { return defaultValue; }
        public void SetString(string name, string value) { }
        public bool DelRegKeyValues(string keyPath, string valueName) { return false; }
        public DataSaver GetSub(string name) { return this; }
        public List<string> GetSubs() { return new List<string>(); }
        public string[] GetValues() { return new string[0]; }
        public void DelValue(string name) { }
    }
}
