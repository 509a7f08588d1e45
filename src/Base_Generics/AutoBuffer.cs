namespace Scanalyzer.Base_Generics
{
    public class AutoBuffer
    {
        public AutoBuffer(int capacity) { }
    }
}
