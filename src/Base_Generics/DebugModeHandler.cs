namespace Scanalyzer.Base_Generics
{
    public static class DebugModeHandler
    {
        public static bool getDebugMode() { return false; }
    }
}
