namespace Scanalyzer.Base_Generics
{
    public class AutoBuffer
    {
        public AutoBuffer(int capacity) { }
        public void Add(string message) { }
        public System.Collections.Generic.List<string> GetMessages() { return new System.Collections.Generic.List<string>(); }
    }
}
