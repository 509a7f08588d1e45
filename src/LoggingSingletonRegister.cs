namespace Scanalyzer
{
    public class LoggingSingletonRegister
    {
        public static void RegisterLogger(Logger logger) { }
        public static LoggingSingletonRegister GetLoggingSingletonRegister() { return null; }
        public void Clear() { }
        public static void Unload() { }
        public static void Load() { }
    }
}
