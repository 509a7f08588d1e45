/*
 * Logs the whole settings tree depth first from the root group, each value as its group path, name
 * and text, with the security key's value masked.
 */
namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// Writes every settings group, value name and value into the log, the security key masked.
    /// </summary>
    public class RegistryPrinter
    {
        private Logger Log = new Logger("RegistryPrinter");

        public void PrintRegistry()
        {
            Log.Log("Settings under HKCU\\{0}:", DataSaver.RootPath);
            using (DataSaver root = new DataSaver())
            {
                PrintGroup(root, "");
            }
        }

        private void PrintGroup(DataSaver group, string path)
        {
            foreach (string name in group.GetValues())
            {
                // The name test ignores case, so the key is masked however its name is cased.
                string value = string.Compare(name, SecurityHandler.KeyName, true) == 0 ? "********" : group.GetString(name, "");
                Log.Log("{0}\\{1} = {2}", path, name, value);
            }
            foreach (string sub in group.GetSubs())
            {
                using (DataSaver child = group.GetSub(sub))
                {
                    // Paths start empty at the root and gain a backslash per level, e.g.
                    // "\Scanners\8300".
                    PrintGroup(child, path + "\\" + sub);
                }
            }
        }
    }
}
