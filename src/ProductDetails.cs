using System.Xml;

namespace Scanalyzer
{
    /// <summary>
    /// One &lt;product type mask&gt; entry of the master settings file: the scanner type and the hex
    /// mask that selects its tags.
    /// </summary>
    public class ProductDetails
    {
        public string Type;
        public string Mask;

        public ProductDetails(XmlReader reader)
        {
            Type = reader.GetAttribute("type");
            Mask = reader.GetAttribute("mask");
        }
    }
}
