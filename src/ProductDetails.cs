namespace Scanalyzer
{
    public class ProductDetails
    {
        public string Type;
        public string Mask;
        public ProductDetails(System.Xml.XmlReader reader) { }
    }
}
