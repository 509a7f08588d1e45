namespace Scanalyzer.Base_Generics
{
    public class BackgroundLoading
    {
        public delegate void RunFunction();
        private RunFunction function;
        public BackgroundLoading(RunFunction function) { this.function = function; }
        public void Start() { function(); }
    }
}
