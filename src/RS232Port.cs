using System;
namespace Scanalyzer
{
    public class RS232Port : IDisposable
    {
        public RS232Port(string portName) { }
        public bool DTR { set { } }
        public bool RTS { set { } }
        public int PassBaud { set { } }
        public void DoSpecialOperations() { }
        public void Dispose() { }
    }
}
