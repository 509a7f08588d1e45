namespace Scanalyzer.Base_Generics
{
    public class RegistryPrinter
    {
        public void PrintRegistry() { }
    }
}
