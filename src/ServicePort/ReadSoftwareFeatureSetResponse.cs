/*
 * Derives the software feature set from a service port reply by combining two 16-bit words with a
 * bitwise OR.
 */
using System;
using Scanalyzer;

namespace Scanalyzer.TestPortCommandsNameSpace
{
    public class ReadSoftwareFeatureSetResponse : ServicePortResponse
    {
        public ReadSoftwareFeatureSetResponse(ByteMessage byteMessage) : base(byteMessage)
        { }

        public UInt16 FeatureSet
        {
            get
            {
                // The words at offsets 2 and 4 are merged bit by bit, so 0x0001 and 0x0100 give
                // 0x0101.
                UInt16 leastSignificant = GetUInt16(2);
                UInt16 mostSignificant = GetUInt16(4);
                return (UInt16)(leastSignificant | mostSignificant);
            }
        }
    }
}
