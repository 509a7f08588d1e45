using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Scanalyzer
{
    /// <summary>
    /// The text of one &lt;tagitem&gt; of the master settings file, read whole: its attributes,
    /// enumeration values, categories, master value and defaults per interface name. Hex values are
    /// kept as upper-case hex of exactly twice the tag's length in digits.
    /// </summary>
    public class TagStrings
    {
        public string id;
        public string name;
        public string type;
        public string length;
        public string products;
        public string scale;
        public string access;
        public string desc;
        public string min;
        public string max;
        public string master;

        /// <summary>
        /// Display name to hex value, in file order.
        /// </summary>
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        /// <summary>
        /// Category to its sub-categories (empty when the tag sits in the category itself).
        /// </summary>
        public Dictionary<string, List<string>> GeneralAndSubCategories = new Dictionary<string, List<string>>();

        /// <summary>
        /// Interface name to default hex value; the key "" holds the default for every interface.
        /// </summary>
        public Dictionary<string, string> Defaults = new Dictionary<string, string>();

        private static Logger Log = new Logger("TagStrings");

        /// <summary>
        /// Reads the element the reader is on, end tag included, and leaves the reader on the node
        /// after it. A default for an interface that the file's interface table does not list is
        /// left out.
        /// </summary>
        public TagStrings(XmlReader reader, List<string> tagStringTable)
        {
            XElement x = (XElement)XNode.ReadFrom(reader);
            id = (string)x.Attribute("id");
            name = (string)x.Attribute("name");
            type = (string)x.Attribute("type");
            length = (string)x.Attribute("length");
            products = (string)x.Attribute("products");
            scale = (string)x.Attribute("scale");
            access = (string)x.Attribute("access");
            desc = (string)x.Attribute("desc") ?? "";
            min = (string)x.Attribute("min");
            max = (string)x.Attribute("max");
            foreach (XElement e in x.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "category":
                        List<string> subs = new List<string>();
                        foreach (XElement s in e.Elements("sub"))
                        {
                            subs.Add(s.Value.Trim());
                        }
                        GeneralAndSubCategories[(string)e.Attribute("name")] = subs;
                        break;
                    case "value":
                        Values[(string)e.Attribute("name")] = Hex(e.Value);
                        break;
                    case "master":
                        master = Hex(e.Value);
                        break;
                    case "default":
                        string inf = (string)e.Attribute("interface") ?? "";
                        if (inf != "" && !tagStringTable.Contains(inf))
                        {
                            Log.Error("Tag {0}: default for unknown interface {1} ignored", name, inf);
                        }
                        else
                        {
                            Defaults[inf] = Hex(e.Value);
                        }
                        break;
                }
            }
        }

        private string Hex(string s)
        {
            return s.Replace("0x", "").Replace(" ", "").Trim().ToUpper().PadLeft(2 * int.Parse(length), '0');
        }
    }
}
