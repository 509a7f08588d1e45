/*
 * Boot command 0x2 with no payload.
 */
namespace Scanalyzer.Boot
{
    public class ResetSystem : BootCommand
    {
        public ResetSystem() : base(0x2, 0) { }
    }
}
