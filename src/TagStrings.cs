using System.Collections.Generic;
namespace Scanalyzer
{
    public class TagStrings
    {
        public string type;
        public string name;
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public Dictionary<string, List<string>> GeneralAndSubCategories = new Dictionary<string, List<string>>();
        public TagStrings(System.Xml.XmlReader reader, List<string> tagStringTable) { }
    }
}
