namespace Scanalyzer
{
    public static class Program
    {
        [System.STAThread]
        static void Main() { }
        public static void SendErrorReport() { }
    }
}
