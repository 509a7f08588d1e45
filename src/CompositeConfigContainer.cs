/*
 * Holds three settable configuration containers, named active, factory and user, together as one
 * object.
 */
namespace Scanalyzer
{
    public class CompositeConfigContainer
    {
        public ConfigurationContainer Active { get; set; }
        public ConfigurationContainer Factory { get; set; }
        public ConfigurationContainer User { get; set; }
    }
}
