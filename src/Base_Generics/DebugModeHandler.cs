namespace Scanalyzer.Base_Generics
{
    /// <summary>
    /// Reads the debug mode flag that the settings dialog stores.
    /// </summary>
    public static class DebugModeHandler
    {
        public static bool getDebugMode()
        {
            using (DataSaver ds = new DataSaver())
            {
                return ds.SetOrGetBool("EnableDebugMode", false);
            }
        }
    }
}
