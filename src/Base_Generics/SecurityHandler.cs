namespace Scanalyzer.Base_Generics
{
    public static class SecurityHandler
    {
        public static bool userHasSecureStatus { get; set; }
        public static bool SecurityLevelInRegistry { get; set; }
        public static string SecurityKeyTextValueInRegistry { get; set; }
        public static bool IsValidKey() { return false; }
        public static string GetUnprocessedComputerToken() { return ""; }
    }
}
