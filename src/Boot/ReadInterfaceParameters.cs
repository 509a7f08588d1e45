/*
 * Boot command 0x3 with no payload.
 */
namespace Scanalyzer.Boot
{
    public class ReadInterfaceParameters : BootCommand
    {
        public ReadInterfaceParameters() : base(0x3, 0) { }
    }
}
