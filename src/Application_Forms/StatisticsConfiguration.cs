using System.Collections.Generic;
using System.Windows.Forms;
namespace Scanalyzer.Application_Forms
{
    public class StatisticsConfiguration : Form
    {
public StatisticsConfiguration(string scannerID) { } public List<StatsCommands> GetStats() { return new List<StatsCommands>(); }
    }
    public class StatsCommands
    {
        public string Name; public byte value; public string result;
    }
}
